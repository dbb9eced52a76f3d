/*
 * Enumerates instruments through the FTDI D2XX managed wrapper. It reads the device count, fetches
 * the device info list, and adds each node whose serial passes Utils.SerialNumberAllowed to the
 * caller's dictionary, keyed by the serial without its first two characters. A zero count or a
 * failing count call returns without logging; a failing list call is logged.
 */
using System;
using System.Collections.Concurrent;
using DataServerManager;
using FTD2XX_NET;
using NLog;
using Shared;
using ThriftDataServer;

namespace EvnoTix
{
    /// <summary>
    /// Finds the instruments on the FTDI driver; the DataServer opens them by index or by serial
    /// number without its first two characters.
    /// </summary>
    class UsbFtdiHelper
    {
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        public void GetDevices(ref ConcurrentDictionary<string, USBDeviceSettings> devices)
        {
            try
            {
                FTDI ftdi = new FTDI();
                uint count = 0;
                FTDI.FT_STATUS status = ftdi.GetNumberOfDevices(ref count);
                if (status != FTDI.FT_STATUS.FT_OK || count == 0)
                {
                    return;
                }
                // The array is sized by the count just read and filled by GetDeviceList.
                FTDI.FT_DEVICE_INFO_NODE[] list = new FTDI.FT_DEVICE_INFO_NODE[count];
                status = ftdi.GetDeviceList(list);
                if (status != FTDI.FT_STATUS.FT_OK)
                {
                    logger.Error("Failed to get the FTDI device list: {0}", status);
                    return;
                }
                for (int i = 0; i < list.Length; i++)
                {
                    FTDI.FT_DEVICE_INFO_NODE node = list[i];
                    // A node can be null or lack a serial; both cases are skipped before the
                    // prefix check.
                    if (node?.SerialNumber != null && Utils.SerialNumberAllowed(node.SerialNumber))
                    {
                        // Strip the first 'IV' or 'II' from the serial number
                        string serialNumber = node.SerialNumber.Substring(2);
                        if (!devices.ContainsKey(serialNumber))
                        {
                            // DeviceIndex is the node's position in the list, and existing keys
                            // are not replaced. The 32-bit ID holds the vendor id in its upper 16
                            // bits and the product id in its lower 16, so 0x12345678 gives VID
                            // 0x1234 and PID 0x5678.
                            devices.TryAdd(serialNumber, new USBDeviceSettings
                            {
                                DriverType = TDeviceDriver.Ddr_Ftdi,
                                DeviceIndex = i,
                                SerialNumberInternal = serialNumber,
                                SerialNumber = serialNumber,
                                SerialNumberPIP = serialNumber,
                                DeviceVid = (int)(node.ID >> 16),
                                DevicePid = (int)(node.ID & 0xFFFF),
                                Description = node.Description
                            });
                        }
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
