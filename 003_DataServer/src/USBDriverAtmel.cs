/*
 * Implements USBDriverInterface on top of the native IV_ functions, returning FTDI.FT_STATUS
 * values. All calls go through one native handle: Open sets it and Close resets it to IntPtr.Zero,
 * and IsOpen only checks it. Reads and writes pass data through unmanaged buffers from
 * Marshal.AllocHGlobal that last for a single call. Settings with no native counterpart return
 * fixed statuses.
 */
using Gartenia;
using FTDI = FTD2XX_NET.FTDI;
using System;
using System.Runtime.InteropServices;

namespace DataServer {
    internal class USBDriverAtmel : USBDriverInterface
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Native device handle; IntPtr.Zero means closed.
        /// </summary>
        private IntPtr handle;
        public USBDriverAtmel() {
            handle = IntPtr.Zero;
        }

        public bool IsOpen {
            get {
                return handle != IntPtr.Zero;
            }
        }

        public FTDI.FT_STATUS Close() {
            // The handle is zeroed even when the native close fails, so IsOpen reports false
            // afterwards.
            var retval = AtmelDll.IV_Close(handle);
            handle = IntPtr.Zero;
            return retval;
        }

        public FTDI.FT_STATUS  GetModemStatus(ref byte  ModemStatus) {
            // On failure the out value is set to 0; on success the native 32-bit value is cast to
            // byte, which keeps only its low 8 bits.
            uint dll_ModemStatus = 0;
            var retval =  AtmelDll.IV_GetModemStatus(handle, ref dll_ModemStatus);
            if (retval == FTDI.FT_STATUS.FT_OK) {
                ModemStatus = (byte)dll_ModemStatus;
                return retval;
            }
            else {
                ModemStatus = 0;
                return retval;
            }
        }

        public FTDI.FT_STATUS GetRxBytesAvailable(ref uint numBytesAvailable) {
            // Same pattern as GetModemStatus: 0 is reported on any status other than FT_OK.
            uint dll_numBytesAvailable = 0;
            FTDI.FT_STATUS retval = AtmelDll.IV_GetQueueStatus(handle, ref dll_numBytesAvailable);
            if (retval == FTDI.FT_STATUS.FT_OK) {
                numBytesAvailable = dll_numBytesAvailable;
                return retval;
            }
            else {
                numBytesAvailable = 0;
                return retval;
            }
        }

        public FTDI.FT_STATUS Open(uint index) {
            return AtmelDll.IV_Open(index, out handle);
        }

        public FTDI.FT_STATUS Open(string serialnumber) {
            // Finds the device by serial number: the first list call leaves the device count in
            // dev, and each index's string is then fetched into a 10-byte unmanaged buffer. That
            // string is compared after dropping its first two characters, so a listed "XY0042"
            // matches serial "0042". The first match is opened by index; with no match, the result
            // stays FT_DEVICE_NOT_OPENED.
            FTDI.FT_STATUS retval = FTDI.FT_STATUS.FT_DEVICE_NOT_OPENED;
            IntPtr dev = IntPtr.Zero;
            IntPtr ptr = IntPtr.Zero;  // HAS TO BE ZERO!!
            int stat =  AtmelDll.IV_ListDevices(ref dev, ref ptr, 0x80000000);
            if (stat == 0) {
                for (int i = 0; i < dev.ToInt32(); i++) {

                    IntPtr buffer = Marshal.AllocHGlobal(10);
                    try {
                        stat =  AtmelDll.IV_ListDevices(i, buffer, 0x40000000);
                        if (stat == 0) {
                            string s = Marshal.PtrToStringAnsi(buffer);
                            if (serialnumber == s.Substring(2)) {
                                retval = AtmelDll.IV_Open((uint)i, out handle);
                                break;
                            }
                        }
                    }
                    finally {
                        // Runs on every iteration, including the break after a match.
                        Marshal.FreeHGlobal(buffer);
                    }
                }
            }
            else
            {
                // stat error
                logger.Fatal("Failed to get number of devices (result={0})",stat);
            }
            return retval;
        }

        public FTDI.FT_STATUS Purge(uint purgemask) {
            // The native result is discarded; FT_OK is returned every time.
            AtmelDll.IV_Purge(handle, purgemask);
            return FTDI.FT_STATUS.FT_OK;
        }

        public FTDI.FT_STATUS Read(out string dataBuffer, uint numBytesToRead, ref uint numBytesRead) {
            // The whole numBytesToRead-sized array is decoded as ASCII.
            Byte[] data = new byte[numBytesToRead];
            FTDI.FT_STATUS retval = Read(data, numBytesToRead, ref numBytesRead);
            dataBuffer = System.Text.Encoding.ASCII.GetString(data, 0, data.Length);
            return retval;
        }

        public FTDI.FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead) {
            // Only the numBytesRead bytes reported by the native call are copied back, so
            // dataBuffer must hold at least that many.
            IntPtr temp = Marshal.AllocHGlobal((int)numBytesToRead);
            FTDI.FT_STATUS ret = AtmelDll.IV_Read(handle, temp, numBytesToRead, out numBytesRead);
            Marshal.Copy(temp, dataBuffer, 0, (int)numBytesRead);
            Marshal.FreeHGlobal(temp);
            return ret;
        }

        public FTDI.FT_STATUS ResetDevice() {
            return AtmelDll.IV_ResetDevice(handle);
        }

        public FTDI.FT_STATUS SetBaudRate(uint BaudRate) {
            return AtmelDll.IV_SetBaudRate(handle, BaudRate);
        }

        public FTDI.FT_STATUS SetBitMode(bool value) {
            // Bit mode is not supported here; FT_OTHER_ERROR is returned every time.
            return FTDI.FT_STATUS.FT_OTHER_ERROR;
        }

        public FTDI.FT_STATUS SetDataCharacteristics(byte DataBits, byte StopBits, byte Parity) {
            // No atmel alternative
            return FTDI.FT_STATUS.FT_OK;
        }

        public FTDI.FT_STATUS SetDTR(bool Enable) {
            // True maps to the native set call and false to the clear call; SetRTS below follows
            // the same rule.
            if (Enable) {
                return AtmelDll.IV_SetDtr(handle);
            }
            else {
                return AtmelDll.IV_ClrDtr(handle);
            }
        }

        public FTDI.FT_STATUS SetFlowControl(ushort FlowControl, byte Xon, byte Xoff) {
            return AtmelDll.IV_SetFlowControl(handle, FlowControl, Xon, Xoff);
        }

        public FTDI.FT_STATUS SetLatencyTimer(byte latency) {
            return AtmelDll.IV_SetLatencyTimer(handle, latency);
        }

        public FTDI.FT_STATUS SetRTS(bool Enable) {
            if (Enable) {
                return AtmelDll.IV_SetRts(handle);
            }
            else {
                return AtmelDll.IV_ClrRts(handle);
            }
        }

        public FTDI.FT_STATUS SetTimeouts(uint ReadTimeout, uint WriteTimeout) {
            return  AtmelDll.IV_SetTimeouts(handle, ReadTimeout, WriteTimeout);
        }

        public FTDI.FT_STATUS Write(string dataBuffer, int numBytesToWrite, ref uint numBytesWritten) {
            // numBytesToWrite counts bytes of the ASCII encoding, which for ASCII text equals the
            // string length.
            byte[] data = System.Text.Encoding.ASCII.GetBytes(dataBuffer);
            return Write(data, numBytesToWrite, ref numBytesWritten);
        }

        public FTDI.FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten) {
            // numBytesToWrite bytes are copied into unmanaged memory, which is freed once the
            // native write returns.
            IntPtr temp = Marshal.AllocHGlobal(numBytesToWrite);
            Marshal.Copy(dataBuffer, 0, temp, numBytesToWrite);
            FTDI.FT_STATUS ret = AtmelDll.IV_Write(handle, temp, (uint)numBytesToWrite, out numBytesWritten);
            Marshal.FreeHGlobal(temp);
            return ret;
        }
    }
}
