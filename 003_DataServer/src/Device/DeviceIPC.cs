/*
 * Talks to a USB device through LibUsbDotNet, finding it by the serial string "IV" plus
 * SettingsNumberPIP, reading from endpoint 1 and writing to endpoint 2. Incoming endpoint data is
 * pushed by an event handler into a byte queue, which Read and ReadByte drain and which wakes the
 * read thread. Outgoing packets pass through base packet handling, then PackData and Write, which
 * follows transfers that fill whole packets with a zero-length packet. Connect opens the device,
 * starts the read and storage threads, handshakes, then reads the device record and calibration.
 * ExecuteUSBDeviceCommand runs the same open sequence, sends one command and closes the device
 * again, while Disconnect sends a disconnect packet and releases the device.
 */
using System;
using System.Threading;
using LibUsbDotNet;
using LibUsbDotNet.Main;
using System.Linq;

using ThriftDataServer;
using Shared;

namespace DataServer.Device
{
    internal class DeviceIPC : DeviceBase
    {
        /// <summary>
        /// Holds the settings given at construction; its SerialNumberPIP builds the serial string
        /// used to find the device each time it is opened.
        /// </summary>
        private readonly USBDeviceSettings settings;
        /// <summary>
        /// Null whenever no device is open; CanRead and both open paths test it, and every close
        /// path sets it back to null.
        /// </summary>
        private UsbDevice MyUsbDevice;
        private UsbEndpointReader reader;
        private UsbEndpointWriter writer;
        /// <summary>
        /// Timeout used for every endpoint write, including the trailing zero-length packet.
        /// </summary>
        private const int WriteTimeout = 200;        // ms
        /// <summary>
        /// Filled by OnRxEndPointData on the LibUsbDotNet event and drained by Read and ReadByte,
        /// so it connects the USB event to the base class read loop.
        /// </summary>
        private readonly ByteQueue DataBuffer;
        /// <summary>
        /// Last DSR value reported by GetModemStatus, which flips it on every call.
        /// </summary>
        private bool PreviousDSR;

        public DeviceIPC(USBDeviceSettings settings)
        {
            this.settings = settings;
            this.SerialNumber = settings.SerialNumber;
            this.DataBuffer = new ByteQueue(2048);
            this.PreviousDSR = false;

            // Only the libusb driver type initializes the device and sets Atmel; any other type is
            // logged and leaves the object uninitialized.
            if (settings.DriverType == TDeviceDriver.Ddr_LibUsb)
            {
                Initialize();
                this.Atmel = true;
            }
            else
            {
                logger.Fatal("Unknown driver type: {0}", settings.DriverType.ToString());
            }
        }

        /// <summary>
        /// Ignores the new settings and always reports OK.
        /// </summary>
        public override RESULT SetUSBDeviceSettings(USBDeviceSettings newSettings)
        {
            return RESULT.OK;
        }

        /// <summary>
        /// Acts only when not yet connected, and leaves the device closed again afterwards, so it
        /// is a one-shot connect, send and close rather than a lasting connection.
        /// </summary>
        public override RESULT ExecuteUSBDeviceCommand(string commands)
        {
            RESULT res = RESULT.OK;

            if (this.Status.Connection != ThriftDataServerManager.ConnectionStatus.CONNECTED)
            {
                base.Connect();

                if (this.MyUsbDevice == null)
                {
                    // Looks the device up first with a serial-number finder, then falls back to
                    // opening every registered device and comparing its serial string.
                    UsbDeviceFinder MyUsbFinder = new UsbDeviceFinder("IV" + settings.SerialNumberPIP);
                    this.MyUsbDevice = UsbDevice.OpenUsbDevice(MyUsbFinder);

                    if (this.MyUsbDevice == null)
                    {
                        foreach (UsbRegistry usbRegistry in UsbDevice.AllDevices)
                        {
                            UsbDevice device;
                            bool opened = usbRegistry.Open(out device);
                            if (opened && device.Info.SerialString == "IV" + settings.SerialNumberPIP)
                            {
                                this.MyUsbDevice = device;
                                break;
                            }
                        }
                    }

                    if (this.MyUsbDevice == null)
                    {
                        res = RESULT.FAILED;
                        logger.Fatal("Device not found");
                    }
                    else
                    {
                        // If this is a "whole" usb device (libusb-win32, linux libusb)
                        // it will have an IUsbDevice interface. If not (WinUSB) the 
                        // variable will be null indicating this is an interface of a 
                        // device.
                        IUsbDevice wholeUsbDevice = this.MyUsbDevice as IUsbDevice;
                        // Only a whole device gets configuration 1, interface 0 and alternate
                        // setting 1; each failure marks the result FAILED, but the later steps
                        // still run.
                        if (!ReferenceEquals(wholeUsbDevice, null))
                        {
                            res = RESULT.OK;
                            if (!wholeUsbDevice.SetConfiguration(1))
                            {
                                logger.Error("Failed to set configuration");
                                res = RESULT.FAILED;
                            }
                            bool claimed = wholeUsbDevice.ClaimInterface(0);
                            if (!claimed)
                            {
                                logger.Error("Failed to claim interface");
                                res = RESULT.FAILED;
                            }
                            wholeUsbDevice.SetAltInterface(1);
                            if (!claimed)
                            {
                                logger.Error("Failed to set alternate interface");
                                res = RESULT.FAILED;
                            }
                        }
                        // Endpoints and threads are set up only when configuration succeeded, or,
                        // for a device without IUsbDevice, because res kept its initial OK.
                        if (res == RESULT.OK)
                        {
                            // open read endpoint 1.
                            this.reader = this.MyUsbDevice.OpenEndpointReader(ReadEndpointID.Ep01);
                            // Sizes each read to one endpoint packet as reported by the
                            // descriptor.
                            this.reader.ReadBufferSize = this.reader.EndpointInfo.Descriptor.MaxPacketSize;

                            // open write endpoint 2
                            this.writer = this.MyUsbDevice.OpenEndpointWriter(WriteEndpointID.Ep02);

                            // The handler is attached before DataReceivedEnabled is set, so the
                            // first packets the reader delivers reach DataBuffer.
                            this.reader.DataReceived += (OnRxEndPointData);
                            this.reader.DataReceivedEnabled = true;

                            // Drops bytes left from an earlier session before the read thread
                            // starts parsing.
                            this.DataBuffer.Clear();

                            StartReadFromDeviceThread();
                            StartWriteToStorageThread(start: true);

                            // Depends on StartWriteToStorageThread having created writeThread just
                            // above.
                            this.Storage = this.writeThread.GetStorage();

                            // Commands are sent only after a successful handshake.
                            res = StartHandshake();
                            if (res == RESULT.OK)
                            {
                                res = SendCommands(commands);
                            }
                        }
                    }
                }
                else
                {
                    // An existing device object is reused through the base reconnect path instead
                    // of being searched for again.
                    res = base.ReConnect();
                }

                // Closes the device after the command whether sending succeeded or not, and a
                // failed close overrides the result with FAILED.
                if (this.MyUsbDevice != null && this.MyUsbDevice.IsOpen)
                {
                    if (!this.MyUsbDevice.Close())
                    {
                        logger.Fatal("Couldn't close USB device");
                        res = RESULT.FAILED;
                    }
                    this.MyUsbDevice = null;
                    UsbDevice.Exit();
                }

                // Detaches the receive handler so the closed reader no longer feeds DataBuffer.
                if (this.reader != null)
                {
                    this.reader.DataReceivedEnabled = false;
                    this.reader.DataReceived -= OnRxEndPointData;
                }
            }
            return res;
        }

        /// <summary>
        /// Maps a command string, which must end in CRLF, to one opcode byte in a five-byte
        /// payload. For example "ResetStatus\r\n" gives {0xD4,0,0,0,0} with the restart step
        /// enabled. An unknown string returns FAILED and sends nothing.
        /// </summary>
        private RESULT SendCommands(string commands)
        {
            byte[] cmdData = new byte[5];
            RESULT res = RESULT.OK;
            bool restartFirmare = true;

            switch (commands)
            {
                case "SetSambaBoot\r\n":
                    cmdData[0] = (byte)0xD2;
                    // SetSambaBoot is the only command that skips the WRITE_MEM step below.
                    restartFirmare = false;
                    break;
                case "RevertFactoryFw\r\n":
                    cmdData[0] = (byte)0xD3;
                    break;
                case "ResetStatus\r\n":
                    cmdData[0] = (byte)0xD4;
                    break;
                case "RevertFactorySet\r\n":
                    cmdData[0] = (byte)0xD5;
                    break;
                default:
                    res = RESULT.FAILED;
                    break;
            }

            if (res == RESULT.OK)
            {
                // Packet 0x4200 goes through WritePacket, which applies base handling and packing,
                // and then the raw command bytes are written directly as well.
                Packet p = new Packet
                {
                    Id = 0x4200,
                    Data = cmdData,
                };

                WritePacket(p);

                res = Write(cmdData);
            }

            // Runs only if the command write succeeded and the command did not clear
            // restartFirmare.
            if (res == RESULT.OK && restartFirmare == true)
            {
                Packet p;

                p = new Packet
                {
                    Id = (int)PacketID.WRITE_MEM,
                    Data = new byte[] { 0x8F, 0x00, 0x00, 0x00, 0x00 },
                };

                WritePacket(p);

                res = Write(cmdData);
            }

            return res;
        }

        public override RESULT Connect()
        {
            // Starts as FAILED, so a device without IUsbDevice never has its endpoints opened
            // here; only a successful whole-device configuration sets res to OK.
            RESULT res = RESULT.FAILED;

            if (this.Status.Connection != ThriftDataServerManager.ConnectionStatus.CONNECTED)
            {
                base.Connect();

                if (this.MyUsbDevice == null)
                {
                    UsbDeviceFinder MyUsbFinder = new UsbDeviceFinder("IV" + settings.SerialNumberPIP);
                    this.MyUsbDevice = UsbDevice.OpenUsbDevice(MyUsbFinder);

                    if (this.MyUsbDevice == null)
                    {
                        foreach (UsbRegistry usbRegistry in UsbDevice.AllDevices)
                        {
                            UsbDevice device;
                            bool opened = usbRegistry.Open(out device);
                            if (opened && device.Info.SerialString == "IV" + settings.SerialNumberPIP)
                            {
                                this.MyUsbDevice = device;
                                break;
                            }
                        }
                    }

                    if (this.MyUsbDevice == null)
                    {
                        res = RESULT.FAILED;
                        logger.Fatal("Device not found");
                    }
                    else
                    {
                        // If this is a "whole" usb device (libusb-win32, linux libusb)
                        // it will have an IUsbDevice interface. If not (WinUSB) the 
                        // variable will be null indicating this is an interface of a 
                        // device.
                        IUsbDevice wholeUsbDevice = this.MyUsbDevice as IUsbDevice;
                        // For a whole device, configuration 1, interface 0 and alternate setting 1
                        // are applied, and any failure leaves res FAILED.
                        if (!ReferenceEquals(wholeUsbDevice, null))
                        {
                            res = RESULT.OK;
                            if (!wholeUsbDevice.SetConfiguration(1))
                            {
                                logger.Error("Failed to set configuration");
                                res = RESULT.FAILED;
                            }
                            bool claimed = wholeUsbDevice.ClaimInterface(0);
                            if (!claimed)
                            {
                                logger.Error("Failed to claim interface");
                                res = RESULT.FAILED;
                            }
                            wholeUsbDevice.SetAltInterface(1);
                            if (!claimed)
                            {
                                logger.Error("Failed to set alternate interface");
                                res = RESULT.FAILED;
                            }
                        }
                        if (res == RESULT.OK)
                        {
                            // open read endpoint 1.
                            this.reader = this.MyUsbDevice.OpenEndpointReader(ReadEndpointID.Ep01);
                            this.reader.ReadBufferSize = this.reader.EndpointInfo.Descriptor.MaxPacketSize;

                            // open write endpoint 2
                            this.writer = this.MyUsbDevice.OpenEndpointWriter(WriteEndpointID.Ep02);

                            this.reader.DataReceived += (OnRxEndPointData);
                            this.reader.DataReceivedEnabled = true;

                            // Idle samples are switched off while connecting and back on only
                            // after calibration succeeds. Bytes that arrive during the 100 ms
                            // pause are discarded by the Clear that follows.
                            SetIdleSamples(false);
                            Thread.Sleep(100);

                            this.DataBuffer.Clear();

                            // The read thread and the storage thread must be running before the
                            // handshake, because the handshake reply arrives through DataBuffer.
                            StartReadFromDeviceThread();
                            StartWriteToStorageThread(start: true);

                            this.Storage = this.writeThread.GetStorage();

                            res = StartHandshake();
                            if (res == RESULT.OK)
                            {
                                // An empty device record returns REQUIRES_FIRMWARE_UPGRADE;
                                // otherwise the firmware version is stored, calibration is read
                                // and idle samples are re-enabled.
                                DeviceRecord devicerecord = GetDeviceRecord();
                                if (!devicerecord.HasData)
                                {
                                    logger.Error("DeviceRecord is empty, old/no fw?");
                                    res = RESULT.REQUIRES_FIRMWARE_UPGRADE;
                                }
                                else
                                {
                                    this.FirmwareVersion = devicerecord.FirmwareVersion;
                                    GetCalibrationData();
                                    SetIdleSamples(true);
                                }
                            }
                        }
                    }
                }
                else
                {
                    res = base.ReConnect();
                }

                // Both failure results abort the connection, which closes the device and detaches
                // the handler through Disconnect.
                if (res == RESULT.FAILED || res == RESULT.REQUIRES_FIRMWARE_UPGRADE)
                {
                    Disconnect(DisconnectOptions.ABORT);
                }
            }

            return res;
        }

        /// <summary>
        /// Resets HandshakeState before sending the opening byte, so WaitForHandshake waits for a
        /// fresh reply rather than one left from an earlier attempt.
        /// </summary>
        private RESULT StartHandshake()
        {
            HandshakeState = 0;
            WriteChar(0x41, false);
            return WaitForHandshake();
        }

        /// <summary>
        /// CONTINUE skips all USB teardown and only reaches the base disconnect. Every other option
        /// sends the disconnect packet while the writer is still usable, then disposes the writer,
        /// releases interface 0 and closes the device.
        /// </summary>
        public override RESULT Disconnect(DisconnectOptions option)
        {
            RESULT res = RESULT.OK;

            if (option != DisconnectOptions.CONTINUE)
            {
                if (this.MyUsbDevice != null && this.MyUsbDevice.IsOpen)
                {
                    SendDisconnectPacket();
                    
                    this.writer.Dispose();
                    
                    IUsbDevice wholeUsbDevice = this.MyUsbDevice as IUsbDevice;
                    wholeUsbDevice.ReleaseInterface(0);
                    wholeUsbDevice.Close();
                    
                    if (!this.MyUsbDevice.Close())
                    {
                        logger.Fatal("Couldn't close USB device");
                        res = RESULT.FAILED;
                    }
                    this.MyUsbDevice = null;
                    UsbDevice.Exit();
                }

                // Measuring and batch flags are cleared for every option except CONTINUE, even
                // when no device was open.
                this.Status.Measuring = false;
                this.Status.IsBatchMode = false;

                if (this.reader != null)
                {
                    this.reader.DataReceivedEnabled = false;
                    this.reader.DataReceived -= OnRxEndPointData;
                }
            }

            // Runs for every option, after the USB resources are released.
            base.Disconnect(option);
            return res;
        }

        #region WritePacket

        /// <summary>
        /// Interpret and pass packet to device. May veto when device validation fails.
        /// </summary>
        public override RESULT WritePacket(Packet p)
        {
            RESULT res = RESULT.OK;
            // PacketHandlerWrite may rewrite the packet and the result, and its return value
            // decides whether the packet is packed and written below.
            bool handled = PacketHandlerWrite(ref p, ref res);
            if (res == RESULT.OK)
            {
                try
                {
                    switch (p.Id)
                    {
                        // Id -1 writes the raw payload straight to the endpoint with no packing,
                        // then suppresses the normal write.
                        case -1:
                            int bytesWritten;
                            this.writer.Write(p.Data, WriteTimeout, out bytesWritten);
                            handled = false;
                            break;
                        // These ids are consumed here and never sent to the device.
                        case (int)PacketID.FAST_SCAN_MODE:
                        case (int)PacketID.RMETHOD:
                        case 0x5057:
                        case (int)PacketID.UPDATE_PARAMETERS:
                            handled = false;
                            break;
                        // Update packets are recorded through AddUpdateInfo instead of being sent.
                        case (int)PacketID.UPDATE_PACKET:
                            AddUpdateInfo(p.Data);
                            handled = false;
                            break;
                        default:
                            break;
                    }
                    // Packets that reach the default case keep the handled value from
                    // PacketHandlerWrite.
                    if (handled && res == RESULT.OK)
                    {
                        res = WriteData(ref p);
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e, "Exception in WritePacket");
                    res = RESULT.FAILED;
                }
            }
            return res;
        }

        /// <summary>
        /// Packs the packet into its wire bytes and sends them through Write, and turns any
        /// exception into FAILED.
        /// </summary>
        private RESULT WriteData(ref Packet p)
        {
            RESULT res;
            try
            {
                byte[] d = PackData(ref p);

                res = Write(d);
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in WritePacket");
                res = RESULT.FAILED;
            }
            return res;
        }

        /// <summary>
        /// Directly write chars from packet to device. Does not do packet handling!
        /// </summary>
        public override RESULT WriteChars(ref Packet p)
        {
            // Pauses the keep-alive timer around the raw write and resumes it afterwards.
            DisableKeepAliveTimer();
            RESULT res = Write(p.Data);
            EnableKeepAliveTimer();
            return res;
        }

        public override RESULT Write(byte[] data)
        {
            RESULT res = RESULT.OK;
            int size;
            // Sends the whole buffer in one call; size receives the byte count actually
            // transferred.
            ErrorCode ec = this.writer.Write(data, WriteTimeout, out size);
            // With a 64-byte max packet size, a 128-byte write leaves 128 % 64 = 0 and gets a
            // zero-length packet, while 100 bytes leaves 36 and does not. A transfer of 0 bytes
            // also gives 0, and in that case ec is replaced by the error code of the zero-length
            // write.
            if ((size % this.writer.EndpointInfo.Descriptor.MaxPacketSize) == 0)
            {
                // A transfer that fills whole packets is completed by a zero length packet
                int sent;
                ec = this.writer.Write(new byte[0], 0, 0, WriteTimeout, out sent);
            }
            if (ec != ErrorCode.None)
            {
                logger.Fatal("Failed to write data, error={0}", ec.ToString());
                res = RESULT.FAILED;
            }
            // A short write counts as a failure even when no error code was reported.
            if (size != data.Length)
            {
                logger.Fatal("Wrote {0} instead of {1} bytes", size, data.Length);
                res = RESULT.FAILED;
            }
            return res;
        }

        #endregion

        #region ReadFromDevice

        /// <summary>
        /// Returns how many bytes were actually dequeued, which can be fewer than size when the
        /// queue holds less.
        /// </summary>
        internal override int Read(byte[] buffer, int offset, int size)
        {
            return DataBuffer.Dequeue(buffer, offset, size);
        }

        /// <summary>
        /// Logs when the queue had no byte to give, and still returns the first element of the
        /// one-byte array.
        /// </summary>
        internal override int ReadByte()
        {
            byte[] data = new byte[1];
            int count = DataBuffer.Dequeue(data, 0, 1);
            if (count != 1)
            {
                logger.Error("Failed to ReadByte {0}", count);
            }
            return data[0];
        }

        /// <summary>
        /// Reports readability from whether a device object is held, not from whether data is
        /// queued.
        /// </summary>
        internal override bool CanRead()
        {
            return this.MyUsbDevice != null;
        }

        /// <summary>
        /// True when OnRxEndPointData has queued bytes that Read has not yet taken.
        /// </summary>
        internal override bool DataAvailable()
        {
            return DataBuffer.Length > 0;
        }

        internal override bool PacketHandlerStore(ref Packet packet)
        {
            return base.PacketHandlerStore(ref packet);
        }

        #endregion

        /// <summary>
        /// No modem lines exist on this device: CTS is always false, and DSR alternates starting
        /// from true, so calls return true, false, true and so on.
        /// </summary>
        internal override RESULT GetModemStatus(out bool cts, out bool dsr)
        {
            cts = false;
            dsr = !PreviousDSR;
            PreviousDSR = dsr;
            return RESULT.OK;
        }

        /// <summary>
        /// Runs on LibUsbDotNet's receive event, queues exactly e.Count bytes from the event
        /// buffer, then wakes the read thread so it does not wait out its sleep.
        /// </summary>
        private void OnRxEndPointData(object sender, EndpointDataEventArgs e)
        {
            DataBuffer.Enqueue(e.Buffer, 0, e.Count);
            if (readThread != null)
            {
                readThread.StopSleep();
            }
        }

        /// <summary>
        /// One NLog logger for the class, shared by all instances.
        /// </summary>
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
