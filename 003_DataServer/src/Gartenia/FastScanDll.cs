/*
 * Declares P/Invoke entry points into a native acquisition library; the class holds no state, and
 * every call goes straight through to unmanaged code. Most calls return an FS_STATUS code. Calls
 * that act on the card take the IntPtr handle that Fastscan_Open hands back. Data arrives as
 * separate native buffer pointers, which a different group of calls takes instead of the card
 * handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Gartenia
{
    /// <summary>
    /// The native library of the fast scan acquisition card.
    /// </summary>
    internal static class FastScanDll
    {
        /// <summary>
        /// DllImport resolves this name when a method is first called, so a missing library shows
        /// up only then, as a DllNotFoundException, not when the class loads.
        /// </summary>
        private const string Dll = "GarteniaFastScanDll.dll";

        /// <summary>
        /// The members take the implicit values 0, 1 and 2, so FS_OK is 0. A native code above 2
        /// still casts to this enum without error, so compare against FS_OK rather than switching
        /// over every name.
        /// </summary>
        internal enum FS_STATUS
        {
            FS_OK,
            FS_INVALID_ARGS,
            FS_OTHER_ERROR
        }

        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_GetDriverVersion(ref uint version);

        /// <summary>
        /// The handle written to the out parameter is the value every later handle parameter
        /// expects, up to Fastscan_Close.
        /// </summary>
        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_Open(uint index, out IntPtr handle);

        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_Close(IntPtr handle);

        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_GetFirmwareVersion(IntPtr handle, ref uint version);

        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_ClearLog(IntPtr handle);

        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_ResetDevice(IntPtr handle);

        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_GetDACWaveformMaxLength(IntPtr handle, ref uint maxSamples);

        /// <summary>Loads n 16-bit DAC codes.</summary>
        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_SetDACWaveformData(IntPtr handle, uint n, IntPtr data);

        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_SetDACOffset(IntPtr handle, ushort offset);

        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_SetIInputSettings(IntPtr handle, uint settings);

        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_SetEInputSettings(IntPtr handle, uint settings);

        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_SetDACFilter(IntPtr handle, uint filter);

        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_GetMaxSampleLimit(IntPtr handle, ref uint limit);

        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_SetSampleDuration(IntPtr handle, uint samples);

        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_GetDataBufferQueueCount(IntPtr handle, ref uint count);

        /// <summary>
        /// The buffer pointer returned here, not the card handle, is what Fastscan_GetDataStart,
        /// Fastscan_GetDataEnd and Fastscan_ReleaseDataBuffer take.
        /// </summary>
        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_GetNextDataBuffer(IntPtr handle, out IntPtr buffer);

        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_ReleaseDataBuffer(IntPtr buffer);

        /// <summary>
        /// Returns a raw pointer rather than a status, so a failure cannot be told apart through an
        /// FS_STATUS value.
        /// </summary>
        [DllImport(Dll)]
        public static extern IntPtr Fastscan_GetDataStart(IntPtr buffer);

        [DllImport(Dll)]
        public static extern IntPtr Fastscan_GetDataEnd(IntPtr buffer);

        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_Arm(IntPtr handle);

        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_UnArm(IntPtr handle);

        /// <summary>
        /// By default a ref bool is marshalled as a 4-byte Win32 BOOL, so the native side must
        /// write that size.
        /// </summary>
        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_IsArmed(IntPtr handle, ref bool armed);

        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_IsAcquiringData(IntPtr handle, ref bool busy);

        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_Abort(IntPtr handle);

        /// <summary>
        /// The frequency is passed by value as a 64-bit double.
        /// </summary>
        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_SetDDSFrequency(IntPtr handle, double frequency);

        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_SetDACDivisor(IntPtr handle, ushort divisor);

        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_SetADCDivisor(IntPtr handle, ushort divisor);

        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_SetAverageMode(IntPtr handle, uint mode);

        [DllImport(Dll)]
        public static extern FS_STATUS Fastscan_SetWindowModeParams(IntPtr handle, uint window, uint step);
    }
}
