/*
 * Wraps a single FTD2XX_NET FTDI object behind USBDriverInterface. Each method forwards to the
 * matching FTDI call and returns its FT_STATUS unchanged, so callers must check the status
 * themselves. A device is attached by Open, by index or by serial number, and every later call
 * acts on that device until Close.
 */
using System;
using System.CodeDom;
using System.Net.Sockets;
using FTD2XX_NET;

namespace DataServer
{
    class USBDriverFTDI : USBDriverInterface
    {
        /// <summary>
        /// Created once in the constructor and reused across Open and Close cycles.
        /// </summary>
        FTDI device;

        public USBDriverFTDI()
        {
            device = new FTDI();   
        }

        public bool IsOpen
        {
            get { return device.IsOpen; }
        }

        public FTDI.FT_STATUS Open(uint index)
        {
            return device.OpenByIndex(index);
        }

        /// <summary>
        /// serialnumber ex: "9555" => "IV9555"
        /// </summary>
        /// <param name="serialnumber"></param>
        /// <returns></returns>
        public FTDI.FT_STATUS Open(string serialnumber)
        {
            // A null serial number still yields "IV", because C# string concatenation treats null
            // as empty.
            return device.OpenBySerialNumber("IV" + serialnumber);
        }

        public FTDI.FT_STATUS Close()
        {
            return device.Close();
        }

        public FTDI.FT_STATUS GetModemStatus(ref byte ModemStatus)
        {
            return device.GetModemStatus(ref ModemStatus);
        }

        public FTDI.FT_STATUS GetRxBytesAvailable(ref uint numBytesAvailable)
        {
            return device.GetRxBytesAvailable(ref numBytesAvailable);
        }

        /// <summary>
        /// The purge mask bits pass through unchanged, so callers choose which buffers to clear.
        /// </summary>
        public FTDI.FT_STATUS Purge(uint purgemask)
        {
            return device.Purge(purgemask);
        }

        public FTDI.FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            return device.Read(dataBuffer, numBytesToRead, ref numBytesRead);
        }

        /// <summary>
        /// Fills a string rather than a byte array; the count of bytes actually read comes back
        /// through numBytesRead.
        /// </summary>
        public FTDI.FT_STATUS Read(out string dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            return device.Read(out dataBuffer, numBytesToRead, ref numBytesRead);
        }

        public FTDI.FT_STATUS ResetDevice()
        {
            return device.ResetDevice();
        }

        public FTDI.FT_STATUS SetBaudRate(UInt32 BaudRate)
        {
            return device.SetBaudRate(BaudRate);
        }


        /// <summary>
        /// In CBUS bit-bang mode (0x20), the high nibble of the mask sets pin directions and the
        /// low nibble sets their levels. So true makes the four CBUS pins outputs driven high, and
        /// false makes them outputs driven low.
        /// </summary>
        public FTDI.FT_STATUS SetBitMode(bool value)
        {
            if (value)
                return device.SetBitMode(0xFF, 0x20);
            else
                return device.SetBitMode(0xF0, 0x20);
        }

        public FTDI.FT_STATUS SetDataCharacteristics(byte DataBits, byte StopBits, byte Parity)
        {
            return device.SetDataCharacteristics(DataBits, StopBits, Parity);
        }

        public FTDI.FT_STATUS SetDTR(bool Enable)
        {
            return device.SetDTR(Enable);
        }

        public FTDI.FT_STATUS SetFlowControl(UInt16 FlowControl, byte Xon, byte Xoff)
        {
            return device.SetFlowControl(FlowControl, Xon, Xoff);
        }

        /// <summary>
        /// Maps onto the library's SetLatency, which takes the latency value in milliseconds.
        /// </summary>
        public FTDI.FT_STATUS SetLatencyTimer(byte latency)
        {
            return device.SetLatency(latency);
        }

        public FTDI.FT_STATUS SetRTS(bool Enable)
        {
            return device.SetRTS(Enable);
        }

        public FTDI.FT_STATUS SetTimeouts(UInt32 ReadTimeout, UInt32 WriteTimeout)
        {
            return device.SetTimeouts(ReadTimeout, WriteTimeout);
        }

        /// <summary>
        /// The byte count here is an int, whereas Read takes a uint.
        /// </summary>
        public FTDI.FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            return device.Write(dataBuffer, numBytesToWrite, ref numBytesWritten);
        }

        public FTDI.FT_STATUS Write(String  dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            return device.Write(dataBuffer, numBytesToWrite, ref numBytesWritten);
        }
    }
}
