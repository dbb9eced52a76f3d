/*
 * Enumerates libusb devices and builds USBDeviceSettings entries for those whose serial string
 * Utils.SerialNumberAllowed accepts, keyed by the serial with its first two characters removed.
 * For serials that then start with "X", GetBoardSerialNumber opens the device's endpoints and
 * queries the board for its own serial number. It does this in a fixed order:
 * SetIdleSamples(false), clearing the buffer, StartHandshake, QuerySerialNumber, ReadSerialNumber,
 * then SetIdleSamples(true). Incoming bytes reach ReceivedDataBuffer through the OnRxEndPointData
 * event, and the query methods poll that buffer with sleeps. The reader, writer and buffer fields
 * are shared instance state, so only one query may run per instance at a time.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading;
using DataServer;
using DataServerManager;
using LibUsbDotNet;
using LibUsbDotNet.Main;
using NLog;
using Shared;
using ThriftDataServer;

namespace EvnoTix
{
    /// <summary>
    /// Provides access to the Gartenia device using libusb-1.0.
    /// </summary>
    class UsbLibHelper
    {
        /// <summary>
        /// Opened anew for each board query and used by every write and read helper below.
        /// </summary>
        private UsbEndpointReader reader;
        private UsbEndpointWriter writer;

        /// <summary>
        /// Besides the write timeout in milliseconds, this also serves as the sleep interval when
        /// polling for replies.
        /// </summary>
        private const int WriteTimeout = 200;
        /// <summary>
        /// Total wait in milliseconds for the reply in QuerySerialNumber, which is 10 polls of 200
        /// ms.
        /// </summary>
        private const int ReadTimeout = 2000;

        /// <summary>
        /// Filled asynchronously by OnRxEndPointData and drained by Read, and replaced at the start
        /// of every GetBoardSerialNumber call.
        /// </summary>
        private ByteQueue ReceivedDataBuffer;

        /// <summary>
        /// Gets all LibUsb serial ports and adds them to the list.
        /// </summary>
        /// <param name="devices">The list of serial ports.</param>
        public void GetDevices(ref ConcurrentDictionary<string, USBDeviceSettings> devices)
        {
            // An exception stops the enumeration, but entries already added stay in the
            // dictionary.
            try
            {
                foreach (UsbRegistry registry in UsbDevice.AllDevices)
                {
                    if (registry.Open(out var device))
                    {
                        if (device.Info.SerialString != null)
                        {
                            if (Utils.SerialNumberAllowed(device.Info.SerialString))
                            {
                                // Strip the first 'IV' or 'II' from the serial number
                                string serialNumber = device.Info.SerialString.Substring(2);

                                // Serials already in the dictionary are skipped, so repeated calls
                                // do not query the same board again.
                                if (!devices.ContainsKey(serialNumber))
                                {
                                    var usbSettings = new USBDeviceSettings
                                    {
                                        DriverType = TDeviceDriver.Ddr_LibUsb,
                                        DeviceIndex = 0,
                                        SerialNumberInternal = serialNumber,
                                        SerialNumberPIP = "",
                                        SerialNumber = serialNumber,
                                        DevicePid = device.Info.Descriptor.ProductID,
                                        DeviceVid = device.Info.Descriptor.VendorID,
                                        Description = device.Info.ProductString
                                    };

                                    // The test runs on the stripped serial, so a raw serial "IIX…"
                                    // becomes "X…" and triggers the board query.
                                    if (usbSettings.SerialNumber.StartsWith("X"))
                                    {
                                        usbSettings.SerialNumberPIP = usbSettings.SerialNumber;
                                        // GetBoardSerialNumber closes the device and sets the
                                        // caller's device variable to null through the ref
                                        // parameter.
                                        RESULT result = GetBoardSerialNumber(ref device, usbSettings.SerialNumber, out var boardSerialNumber);

                                        // On REQUIRES_FIRMWARE_UPGRADE no serial is read, so
                                        // boardSerialNumber still equals the stripped serial and
                                        // SerialNumber stays as it was.
                                        if (result == RESULT.OK || result == RESULT.REQUIRES_FIRMWARE_UPGRADE)
                                        {
                                            usbSettings.SerialNumber = boardSerialNumber;
                                        }
                                    }
                                    else
                                    {
                                        usbSettings.SerialNumberPIP = usbSettings.SerialNumber;
                                    }

                                    // Add the serial port to the list
                                    devices.TryAdd(serialNumber, usbSettings);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Exception in GetDevices");
            }
        }

        /// <summary>
        /// Returns the board serial in boardserialnumber, or pipsn when it cannot be read, and
        /// always closes the device before returning.
        /// </summary>
        private RESULT GetBoardSerialNumber(ref UsbDevice MyUsbDevice, string pipsn, out string boardserialnumber)
        {
            boardserialnumber = pipsn;
            RESULT result = RESULT.OK;

            // A fresh buffer (constructed with 2048) ensures no bytes from a previous device reach
            // this query.
            ReceivedDataBuffer = new ByteQueue(2 * 1024);

            try
            {
                // Configuration steps that fail only set FAILED and log; the remaining steps still
                // run, but the endpoints are not opened afterwards.
                if (MyUsbDevice is IUsbDevice wholeUsbDevice)
                {
                    // Select config #1; see ... .Configs to get a usb configuration instance.
                    if (!wholeUsbDevice.SetConfiguration(1))
                    {
                        logger.Error("Failed to set configuration");
                        result = RESULT.FAILED;
                    }

                    bool claimInterfaceResult = wholeUsbDevice.ClaimInterface(0);

                    if (!claimInterfaceResult)
                    {
                        logger.Error("Failed to claim interface");
                        result = RESULT.FAILED;
                    }

                    wholeUsbDevice.SetAltInterface(1);

                    if (!claimInterfaceResult)
                    {
                        logger.Error("Failed to set alternate interface");
                        result = RESULT.FAILED;
                    }
                }

                if (result == RESULT.OK && MyUsbDevice != null)
                {
                    // Open EndPoint Reader and Writer
                    reader = MyUsbDevice.OpenEndpointReader(ReadEndpointID.Ep01);
                    writer = MyUsbDevice.OpenEndpointWriter(WriteEndpointID.Ep02);
                    // From here on, received data arrives on the event thread and is queued for
                    // Read.
                    reader.DataReceived += OnRxEndPointData;
                    reader.DataReceivedEnabled = true;

                    SetIdleSamples(false);
                    // The 100 ms pause lets data still in flight arrive, and the Clear below
                    // discards it before the handshake.
                    Thread.Sleep(100);
                    ReceivedDataBuffer.Clear();

                    // The handshake, the query and the read each run only when the step before
                    // returned OK.
                    result = StartHandshake();

                    if (result == RESULT.OK)
                    {
                        result = QuerySerialNumber();

                        if (result == RESULT.OK)
                        {
                            ReadSerialNumber(ref boardserialnumber);
                        }
                    }

                    // Idle samples are re-enabled and the handler is detached even when the
                    // handshake or query failed.
                    SetIdleSamples(true);
                    reader.DataReceivedEnabled = false;
                    reader.DataReceived -= OnRxEndPointData;
                }
                else
                {
                    logger.Error("{0} not found", pipsn);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Exception in GetBoardSerialNumber");
            }
            finally
            {
                if ((MyUsbDevice != null) && MyUsbDevice.IsOpen)
                {
                    // If this is a "whole" usb device (libusb-win32, linux libusb-1.0)
                    // it exposes an IUsbDevice interface. If not (WinUSB) the 
                    // 'wholeUsbDevice' variable will be null indicating this is 
                    // an interface of a device; it does not require or support 
                    // configuration and interface selection.
                    if (MyUsbDevice is IUsbDevice wholeUsbDevice)
                    {
                        // Release interface #0.
                        wholeUsbDevice.ReleaseInterface(0);
                    }

                    MyUsbDevice.Close();
                }
                // Clearing the ref parameter also clears the caller's variable, so that device
                // object is not reused.
                MyUsbDevice = null;
            }

            return result;
        }

        private void OnRxEndPointData(object sender, EndpointDataEventArgs e)
        {
            // Copies only e.Count bytes, since the event buffer can be larger than the data
            // received.
            ReceivedDataBuffer.Enqueue(e.Buffer, 0, e.Count);
        }

        private int Read(byte[] buffer, int offset, int size)
        {
            return ReceivedDataBuffer.Dequeue(buffer, offset, size);
        }

        /// <summary>
        /// The flag is written into byte 6 of the frame; a failed write is only logged, so callers
        /// continue regardless.
        /// </summary>
        private void SetIdleSamples(bool enable)
        {
            var v = enable ? (byte)1 : (byte)0;

            var dataToSend = new byte[] { 0x3C, 0x08, 0x00, 0x00, 0x43, 0x34, v, 0x00, 0x00, 0x00, 0x3E };

            ErrorCode ec = writer.Write(dataToSend, WriteTimeout, out int bytesWritten);

            if (ec != ErrorCode.None || bytesWritten != dataToSend.Length)
            {
                logger.Error("Failed to write data, error={0}, bytesWritten={1}", ec.ToString(), bytesWritten);
            }
        }

        static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Sends a single 'A' and expects the two-byte reply "Aa".
        /// </summary>
        private RESULT StartHandshake()
        {
            WriteChar((sbyte)'A', false);
            return WaitForHandshake();
        }

        private RESULT WaitForHandshake()
        {
            RESULT result = RESULT.FAILED;

            int timeout = 0;

            // Polls every 20 ms and gives up after 101 sleeps, about 2 seconds.
            while (ReceivedDataBuffer.Length < 2)
            {
                timeout++;
                Thread.Sleep(20);

                if (timeout > 100)
                {
                    break;
                }
            }

            var buf = new byte[2];
            // The read happens even after a timeout; only an exact 'A' followed by 'a' yields OK.
            Read(buf, 0, 2);

            if (buf[0] == 'A' && buf[1] == 'a')
            {
                result = RESULT.OK;
            }

            return result;
        }

        /// <summary>
        /// Returns FAILED if the write reports an error or if anything other than exactly one byte
        /// was written.
        /// </summary>
        private RESULT WriteChar(sbyte character, bool checkbusy)
        {
            RESULT result = RESULT.OK;

            var dataToSend = new byte[1];
            dataToSend[0] = (byte)character;

            ErrorCode ec = writer.Write(dataToSend, WriteTimeout, out int bytesWritten);

            if (ec != ErrorCode.None)
            {
                logger.Fatal("Failed to write data, error={0}", ec.ToString());
                result = RESULT.FAILED;
            }

            if (bytesWritten != 1)
            {
                logger.Fatal("Wrote {0} instead of 1 byte", bytesWritten);
                result = RESULT.FAILED;
            }

            return result;
        }

        private RESULT QuerySerialNumber()
        {
            RESULT result = RESULT.FAILED;

            // Stale bytes are dropped so the first seven bytes read are the reply to this request.
            ReceivedDataBuffer.Clear();

            byte[] data = new byte[] { 0x3C, 0x07, 0x00, 0x00, 0x50, 0x0F, 0x01, 0x00, 0x00, 0x3E };

            ErrorCode ec = writer.Write(data, WriteTimeout, out int bytesWritten);

            if (ec == ErrorCode.None && bytesWritten == data.Length)
            {
                // Both accepted replies differ only at index 5: 0x00 continues with the serial
                // request, 0x0D means the device is in boot loader mode.
                byte[] expected = new byte[] { 0x3C, 0x04, 0x00, 0x00, 0x70, 0x00, 0x3E };
                byte[] expected2 = new byte[] { 0x3C, 0x04, 0x00, 0x00, 0x70, 0x0D, 0x3E };
                byte[] resp = new byte[expected.Length];
                int timeout = 0;

                // Example: when no reply arrives, timeout goes 200, 400 … 2000 after 10 sleeps,
                // the loop ends and the timeout branch is taken.
                while (ReceivedDataBuffer.Length < expected.Length && timeout < ReadTimeout)
                {
                    Thread.Sleep(WriteTimeout);
                    timeout += WriteTimeout;
                }

                if (timeout >= ReadTimeout)
                {
                    logger.Error("Timed out waiting for response in QuerySerialNumber");
                }
                else
                {
                    Read(resp, 0, expected.Length);

                    if (resp.SequenceEqual(expected)) 
                    {
                        // This second frame requests the serial; its reply is collected later by
                        // ReadSerialNumber, so success here only means it was written.
                        data = new byte[] { 0x3C, 0x0C, 0x00, 0x00, 0x51, 0x2E, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x3E };
                        ec = writer.Write(data, WriteTimeout, out int bytesWritten2);

                        if (ec == ErrorCode.None && bytesWritten2 == data.Length)
                        {
                            result = RESULT.OK;
                        }
                        else
                        {
                            logger.Error("Failed to write: result={0} bytes written={1}/{2}", ec.ToString(), bytesWritten2, data.Length);
                        }
                    }
                    else if (resp.SequenceEqual(expected2))
                    {
                        logger.Warn("Device is in boot loader mode and requires firmware");
                        result = RESULT.REQUIRES_FIRMWARE_UPGRADE;
                    }
                    else
                    {
                        // Logs the seven received bytes as hex to show what came back instead.
                        logger.Error("Failed to set in packet mode, received {0}", BitConverter.ToString(resp));
                    }
                }
            }
            else
            {
                logger.Error("Failed to write: result={0} bytes written={1}/{2}", ec.ToString(), bytesWritten, data.Length);
            }

            return result;
        }

        /// <summary>
        /// Polls up to 20 times at 200 ms (about 4 seconds) for a 15-byte frame and leaves result
        /// unchanged if none qualifies.
        /// </summary>
        private void ReadSerialNumber(ref string result)
        {
            for (uint i = 0; i < 20; i++)
            {
                if (ReceivedDataBuffer.Length >= 15)
                {
                    var buf = new byte[15];
                    Read(buf, 0, 15);

                    // Frames whose byte 0 is not '<' or byte 4 is not 'q' are discarded, and
                    // polling continues.
                    if (buf[0] == '<' && buf[4] == 'q')
                    {
                        // A byte 8 of 0xFF or 0x00 is treated as no serial, which ends the search
                        // and leaves the caller's value in place.
                        if (buf[8] == 0xFF || buf[8] == 0x00)
                        {
                            break;
                        }
                        else
                        {
                            // The received serial number contains an extra 'I', so 'II00001234'
                            result = Encoding.ASCII.GetString(buf, 6, 8).Substring(2);
                            return;
                        }
                    }
                }
                // Sleeps between polls both when the frame was discarded and when fewer than 15
                // bytes were queued.
                Thread.Sleep(WriteTimeout);
            }
        }
    }
}
