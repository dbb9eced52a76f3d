/*
 * Loads the native method DLL from an x64 or x86 folder beside the entry assembly, chosen by
 * process bitness, before CreateComArray_Stream is first called.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using NLog;

namespace Gartenia
{
    internal static class MethodDll
    {
        private static readonly Logger logger;

        [DllImport("Kernel32", EntryPoint = "LoadLibrary", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr LoadLibrary(string dllToLoad);

        [DllImport("GarteniaMethodDll.dll", EntryPoint = "CreateComArray_Stream", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern void CreateComArray_Stream(int RecvCount, IntPtr RecvStart, ref int ResCount, IntPtr ResStart);

        /// <summary>
        /// Runs once before the first call on this class, so the module is already loaded when the
        /// P/Invoke, which names the DLL without a path, is bound.
        /// </summary>
        static MethodDll()
        {
            logger = LogManager.GetCurrentClassLogger();

            string path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            if (Environment.Is64BitProcess)
            {
                path += "\\x64\\";
            }
            else
            {
                path += "\\x86\\";
            }
            path += "GarteniaMethodDll.dll";

            // A load failure is only logged with the Win32 error code; no exception is raised
            // here.
            if (LoadLibrary(path) == IntPtr.Zero)
            {
                int error = Marshal.GetLastWin32Error();
                logger.Error("Failed to load {0} error {1}", path, error);
            }
        }
    }
}
