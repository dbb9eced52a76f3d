/*
 * Enumerates instruments through a native driver library in two steps: one call returns the number
 * of devices, then each index is queried for its USB serial. Serials that pass
 * Utils.SerialNumberAllowed are added to the caller's dictionary under the serial without its
 * two-letter prefix, together with the index the DataServer opens them by. A non-zero status on
 * the count call, or any exception, is logged and leaves the dictionary as filled so far.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using DataServerManager;
using NLog;
using Shared;
using ThriftDataServer;

namespace EvnoTix
{
    /// <summary>
    /// Finds the instruments on the Atmel driver library; the DataServer opens them by index or by
    /// serial number without its first two characters.
    /// </summary>
    class UsbAtmelHelper
    {
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        private const uint LIST_NUMBER_ONLY = 0x80000000;
        private const uint LIST_BY_INDEX = 0x40000000;

        /// <summary>
        /// Two overloads bind the same native export with different argument shapes; the flag
        /// passed with each call selects count-only or by-index listing.
        /// </summary>
        [DllImport("GarteniaAtmelDll.dll")]
        private static extern int IV_ListDevices(ref IntPtr count, ref IntPtr unused, uint flags);

        [DllImport("GarteniaAtmelDll.dll")]
        private static extern int IV_ListDevices(int index, IntPtr buffer, uint flags);

        public void GetDevices(ref ConcurrentDictionary<string, USBDeviceSettings> devices)
        {
            try
            {
                IntPtr count = IntPtr.Zero;
                IntPtr unused = IntPtr.Zero;
                // The count comes back in the IntPtr and is read with ToInt32; a zero count skips
                // the loop.
                int stat = IV_ListDevices(ref count, ref unused, LIST_NUMBER_ONLY);
                if (stat != 0)
                {
                    logger.Error("Failed to get number of devices (result={0})", stat);
                    return;
                }
                for (int i = 0; i < count.ToInt32(); i++)
                {
                    // A fresh 10-byte native buffer is used for each index. The serial is read
                    // back from it as a null-terminated ANSI string, and the finally block frees
                    // it even if reading throws.
                    IntPtr buffer = Marshal.AllocHGlobal(10);
                    try
                    {
                        if (IV_ListDevices(i, buffer, LIST_BY_INDEX) == 0)
                        {
                            string usbSerial = Marshal.PtrToStringAnsi(buffer);
                            if (Utils.SerialNumberAllowed(usbSerial))
                            {
                                string serialNumber = usbSerial.Substring(2);
                                // An entry already present keeps its settings; for example, USB
                                // serial "IV1234" becomes key "1234".
                                if (!devices.ContainsKey(serialNumber))
                                {
                                    devices.TryAdd(serialNumber, new USBDeviceSettings
                                    {
                                        DriverType = TDeviceDriver.Ddr_Atmel,
                                        DeviceIndex = i,
                                        SerialNumberInternal = serialNumber,
                                        SerialNumber = serialNumber,
                                        SerialNumberPIP = serialNumber,
                                        DeviceVid = 0x03EB
                                    });
                                }
                            }
                        }
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(buffer);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Exception in GetDevices");
            }
        }
    }
}
