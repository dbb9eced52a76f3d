using System;
using FTDI = FTD2XX_NET.FTDI;

namespace DataServer
{
    /// <summary>
    /// A serial link to one instrument as DeviceUSB uses it, in the form of the FTDI driver: every
    /// call returns an FTDI status. GetModemStatus reports the FTDI modem byte (0x10 CTS, 0x20 DSR);
    /// Read does not block beyond the driver timeout; SetBitMode drives the CBUS reset pin.
    /// </summary>
    interface USBDriverInterface
    {
        bool IsOpen { get; }

        FTDI.FT_STATUS Open(string serialnumber);
        FTDI.FT_STATUS Close();
        FTDI.FT_STATUS GetModemStatus(ref byte ModemStatus);
        FTDI.FT_STATUS GetRxBytesAvailable(ref uint numBytesAvailable);
        FTDI.FT_STATUS Purge(uint purgemask);
        FTDI.FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead);
        FTDI.FT_STATUS Read(out string dataBuffer, uint numBytesToRead, ref uint numBytesRead);
        FTDI.FT_STATUS ResetDevice();
        FTDI.FT_STATUS SetBaudRate(UInt32 BaudRate);
        FTDI.FT_STATUS SetBitMode(bool value);
        FTDI.FT_STATUS SetDataCharacteristics(byte DataBits, byte StopBits, byte Parity);
        FTDI.FT_STATUS SetDTR(bool Enable);
        FTDI.FT_STATUS SetFlowControl(UInt16 FlowControl, byte Xon, byte Xoff);
        FTDI.FT_STATUS SetLatencyTimer(byte latency);
        FTDI.FT_STATUS SetRTS(bool Enable);
        FTDI.FT_STATUS SetTimeouts(UInt32 ReadTimeout, UInt32 WriteTimeout);
        FTDI.FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten);
        FTDI.FT_STATUS Write(string dataBuffer, int numBytesToWrite, ref uint numBytesWritten);
    }
}
