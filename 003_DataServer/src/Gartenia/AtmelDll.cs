using System;
using System.Runtime.InteropServices;
using FT_STATUS = FTD2XX_NET.FTDI.FT_STATUS;

namespace Gartenia
{
    /// <summary>
    /// The native driver library of the Atmel based instruments. It mirrors the FTDI D2XX calls, so
    /// results are FTDI status codes.
    /// </summary>
    internal static class AtmelDll
    {
        private const string Dll = "GarteniaAtmelDll.dll";

        /// <summary>
        /// Flag 0x80000000 returns the number of devices in a; flag 0x40000000 (index overload)
        /// writes the serial string of device index into buf. 0 means success.
        /// </summary>
        [DllImport(Dll)]
        public static extern int IV_ListDevices(ref IntPtr a, ref IntPtr b, uint flags);

        [DllImport(Dll)]
        public static extern int IV_ListDevices(int index, IntPtr buf, uint flags);

        [DllImport(Dll)]
        public static extern FT_STATUS IV_Open(uint index, out IntPtr handle);

        [DllImport(Dll)]
        public static extern FT_STATUS IV_Close(IntPtr handle);

        [DllImport(Dll)]
        public static extern FT_STATUS IV_GetModemStatus(IntPtr handle, ref uint modemStatus);

        [DllImport(Dll)]
        public static extern FT_STATUS IV_GetQueueStatus(IntPtr handle, ref uint rxBytes);

        [DllImport(Dll)]
        public static extern FT_STATUS IV_Purge(IntPtr handle, uint mask);

        [DllImport(Dll)]
        public static extern FT_STATUS IV_Read(IntPtr handle, IntPtr buffer, uint bytesToRead, out uint bytesRead);

        [DllImport(Dll)]
        public static extern FT_STATUS IV_Write(IntPtr handle, IntPtr buffer, uint bytesToWrite, out uint bytesWritten);

        [DllImport(Dll)]
        public static extern FT_STATUS IV_ResetDevice(IntPtr handle);

        [DllImport(Dll)]
        public static extern FT_STATUS IV_SetBaudRate(IntPtr handle, uint baudRate);

        [DllImport(Dll)]
        public static extern FT_STATUS IV_SetDtr(IntPtr handle);

        [DllImport(Dll)]
        public static extern FT_STATUS IV_ClrDtr(IntPtr handle);

        [DllImport(Dll)]
        public static extern FT_STATUS IV_SetRts(IntPtr handle);

        [DllImport(Dll)]
        public static extern FT_STATUS IV_ClrRts(IntPtr handle);

        [DllImport(Dll)]
        public static extern FT_STATUS IV_SetFlowControl(IntPtr handle, ushort flowControl, byte xon, byte xoff);

        [DllImport(Dll)]
        public static extern FT_STATUS IV_SetLatencyTimer(IntPtr handle, byte latency);

        [DllImport(Dll)]
        public static extern FT_STATUS IV_SetTimeouts(IntPtr handle, uint readTimeout, uint writeTimeout);
    }
}
