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

        public event EventHandler<EvnoTix.SendTempEventArgs> SendTemp;

        public DeviceTempSetting(DeviceTempInfo tempinfo)
        {
            deviceTempInfo = tempinfo;
        }

        /// <summary>
        /// True when this setting takes its temperature from the device with this serial number.
        /// </summary>
        public bool SetNewTemp(string serialnumber, double temp)
        {
            return deviceTempInfo.TempControl && deviceTempInfo.TempExternal && deviceTempInfo.SourceSerialNumber == serialnumber;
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
