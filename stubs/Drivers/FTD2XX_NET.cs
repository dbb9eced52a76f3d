// Stand-in for the FTDI D2XX .NET wrapper (FTD2XX_NET): no FTDI device is attached, so opening fails and nothing is open.
namespace FTD2XX_NET
{
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK = 0,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INSUFFICIENT_RESOURCES,
            FT_INVALID_PARAMETER,
            FT_INVALID_BAUD_RATE,
            FT_DEVICE_NOT_OPENED_FOR_ERASE,
            FT_DEVICE_NOT_OPENED_FOR_WRITE,
            FT_FAILED_TO_WRITE_DEVICE,
            FT_EEPROM_READ_FAILED,
            FT_EEPROM_WRITE_FAILED,
            FT_EEPROM_ERASE_FAILED,
            FT_EEPROM_NOT_PRESENT,
            FT_EEPROM_NOT_PROGRAMMED,
            FT_INVALID_ARGS,
            FT_OTHER_ERROR
        }

        public class FT_DEVICE_INFO_NODE
        {
            public uint ID;
            public string SerialNumber;
            public string Description;
        }

        /// <summary>The number of attached FTDI devices: none.</summary>
        public FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            devcount = 0;
            return FT_STATUS.FT_OK;
        }

        /// <summary>Fills one node per attached device; with none attached there is nothing to fill.</summary>
        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
        {
            return FT_STATUS.FT_OK;
        }

        public bool IsOpen
        {
            // Always false here, while the FTDI wrapper reports true once an open has succeeded;
            // since no open succeeds in this stub, callers see the same result.
            get { return false; }
        }

        public FT_STATUS OpenByIndex(uint index)
        {
            // The index is ignored and nothing is opened, whereas the FTDI wrapper opens the
            // device at that position of the device list.
            return FT_STATUS.FT_DEVICE_NOT_FOUND;
        }

        public FT_STATUS OpenBySerialNumber(string serialnumber)
        {
            return FT_STATUS.FT_DEVICE_NOT_FOUND;
        }

        // Without an open device every call on the handle fails.
        public FT_STATUS Close() { return FT_STATUS.FT_INVALID_HANDLE; }
        public FT_STATUS GetModemStatus(ref byte ModemStatus) { ModemStatus = 0; return FT_STATUS.FT_INVALID_HANDLE; }
        public FT_STATUS GetRxBytesAvailable(ref uint RxQueue) { RxQueue = 0; return FT_STATUS.FT_INVALID_HANDLE; }
        public FT_STATUS Purge(uint purgemask) { return FT_STATUS.FT_INVALID_HANDLE; }
        public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead) { numBytesRead = 0; return FT_STATUS.FT_INVALID_HANDLE; }
        public FT_STATUS Read(out string dataBuffer, uint numBytesToRead, ref uint numBytesRead) { dataBuffer = string.Empty; numBytesRead = 0; return FT_STATUS.FT_INVALID_HANDLE; }
        public FT_STATUS ResetDevice() { return FT_STATUS.FT_INVALID_HANDLE; }
        public FT_STATUS SetBaudRate(uint BaudRate) { return FT_STATUS.FT_INVALID_HANDLE; }
        public FT_STATUS SetBitMode(byte Mask, byte BitMode) { return FT_STATUS.FT_INVALID_HANDLE; }
        public FT_STATUS SetDataCharacteristics(byte DataBits, byte StopBits, byte Parity) { return FT_STATUS.FT_INVALID_HANDLE; }
        public FT_STATUS SetDTR(bool Enable) { return FT_STATUS.FT_INVALID_HANDLE; }
        public FT_STATUS SetFlowControl(ushort FlowControl, byte Xon, byte Xoff) { return FT_STATUS.FT_INVALID_HANDLE; }
        public FT_STATUS SetLatency(byte Latency) { return FT_STATUS.FT_INVALID_HANDLE; }
        public FT_STATUS SetRTS(bool Enable) { return FT_STATUS.FT_INVALID_HANDLE; }
        public FT_STATUS SetTimeouts(uint ReadTimeout, uint WriteTimeout) { return FT_STATUS.FT_INVALID_HANDLE; }
        public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten) { numBytesWritten = 0; return FT_STATUS.FT_INVALID_HANDLE; }
        public FT_STATUS Write(string dataBuffer, int numBytesToWrite, ref uint numBytesWritten) { numBytesWritten = 0; return FT_STATUS.FT_INVALID_HANDLE; }
    }
}
