/*
 * Copies a DeviceSettingsDto field by field into a new ThriftDataServer.DeviceSettings, casting
 * the two enum values across.
 */
using ThriftDataServer;

namespace DataServer.Device
{
    internal class DeviceSettingsDtoMapper
    {
        public DeviceSettings Map(DeviceSettingsDto deviceSettings)
        {
            // The enum casts convert by underlying number, not by member name, so both enum pairs
            // must share numbering. A value with no matching member still casts without error.
            return new DeviceSettings
            {
                DeviceName = (ThriftDataServer.DeviceName)deviceSettings.DeviceName,
                DeviceType = (ThriftDataServer.DeviceType)deviceSettings.DeviceType,
                IsPip = deviceSettings.IsPip,
                IsMultistat = deviceSettings.IsMultistat,
                IsBiStat = deviceSettings.IsBiStat,
                IsFra = deviceSettings.IsFra,
                HasLinScan = deviceSettings.HasLinScan,
                HasCoulometer = deviceSettings.HasCoulometer,
                HasHiSens = deviceSettings.HasHiSens,
                Has20V = deviceSettings.Has20V,
                HasXR = deviceSettings.HasXr,
                ApplyRealValues = deviceSettings.ApplyRealValues
            };
        }
    }
}
