/*
 * Holds a device name fixed at construction, plus a device type and capability flags that stay
 * settable and default to false.
 */
namespace DataServer.Device
{
    public class DeviceSettingsDto
    {
        public DeviceSettingsDto(DeviceName device)
        {
            DeviceName = device;
        }

        /// <summary>
        /// This property is get-only, so describing a different device needs a new instance.
        /// </summary>
        public DeviceName DeviceName { get; }

        public DeviceType DeviceType { get; set; }

        public bool IsPip { get; set; }
        public bool IsMultistat { get; set; }
        public bool IsBiStat { get; set; }
        public bool IsFra { get; set; }
        public bool HasLinScan { get; set; }
        public bool HasCoulometer { get; set; }
        public bool HasHiSens { get; set; }
        public bool Has20V { get; set; }
        public bool HasXr { get; set; }
        public bool ApplyRealValues { get; set; }
    }
}
