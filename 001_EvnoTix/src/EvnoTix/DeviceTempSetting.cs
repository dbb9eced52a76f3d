using System;
using ThriftDataServerManager;

namespace DataServerManager
{
    /// <summary>
    /// The temperature setting of one device (the key it is stored under in the handler): a device
    /// that controls its temperature from an external source takes the temperatures that the
    /// source device measures.
    /// </summary>
    class DeviceTempSetting
    {
        public DeviceTempInfo deviceTempInfo;
        // The device this setting belongs to: it gets the temperatures.
        public string SerialNumber;

        public event EventHandler<EvnoTix.SendTempEventArgs> SendTemp;

        public DeviceTempSetting(DeviceTempInfo tempinfo)
        {
            deviceTempInfo = tempinfo;
        }

        /// <summary>
        /// True when this setting takes its temperature from the device with this serial number;
        /// the temperature is then sent on to the device the setting belongs to (SendTemp).
        /// </summary>
        public bool SetNewTemp(string serialnumber, double temp)
        {
            bool dependent = deviceTempInfo.TempControl && deviceTempInfo.TempExternal && deviceTempInfo.SourceSerialNumber == serialnumber;
            if (dependent)
            {
                SendTemp?.Invoke(this, new EvnoTix.SendTempEventArgs { SerialNumber = SerialNumber, TempValue = temp });
            }
            return dependent;
        }
    }
}

namespace EvnoTix
{
    class SendTempEventArgs : EventArgs
    {
        public string SerialNumber { get; set; }
        public double TempValue { get; set; }
    }
}
