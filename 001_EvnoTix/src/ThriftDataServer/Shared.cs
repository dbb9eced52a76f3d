/*
 * Declares two enums whose members carry explicit integer values counting up from zero.
 */
namespace Shared
{
  public enum TDeviceDriver
  {
    Ddr_Ftdi = 0,
    Ddr_Atmel = 1,
    Ddr_LibUsb = 2,
    Ddr_UsbDummy = 3,
    Ddr_UsbWifi = 4,
  }

  public enum TDeviceTempSource
  {
    NONE = 0,
    Dts_Analog = 1,
    Dts_Package = 2,
  }
}
