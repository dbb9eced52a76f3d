/*
 * Runs a USB-attached instrument through a driver that reports FTD2XX status codes, using two
 * channels: a text command prompt that answers with C:\>, and a binary packet protocol. The
 * constructor picks a driver implementation for the configured driver type and starts a background
 * startup task. Connect, ExecuteUSBDeviceCommand and RunRecovery wait on that task before touching
 * the port. After every successful open the line is reset and configured, and the device's state
 * is read from its CTS and DSR lines. Prompt text is exchanged with hardware flow control switched
 * off, and RTS/CTS flow control is switched back on afterwards. Connect hands the open port to the
 * base class's reader and storage threads, while WritePacket, Read, ReadByte and DataAvailable are
 * the byte-level overrides of DeviceBase.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FTD2XX_NET;
using NLog;
using ThriftDataServer;
using ThriftDataServerManager;
using FT_STATUS = FTD2XX_NET.FTDI.FT_STATUS;

namespace DataServer.Device
{
    /// <summary>
    /// A DeviceBase whose transport is the driver field. The port is held open either for a whole
    /// connection, from Connect to Disconnect, or only around one text exchange. These two uses
    /// exclude each other through driver.IsOpen checks.
    /// </summary>
    class DeviceUSB :DeviceBase
    {
        /// <summary>
        /// Derived in GetUSBDeviceState from the CTS and DSR modem lines: neither line set is
        /// UPGRADE, CTS only is RUNNING, DSR only is STARTUP, and both set is IDLE.
        /// </summary>
        private enum USBDeviceState { UPGRADE, STARTUP, RUNNING, IDLE };

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Current settings: SerialNumberInternal is what Open passes to the driver, and DriverType
        /// decides whether SetUSBDeviceSettings builds a new driver.
        /// </summary>
        USBDeviceSettings settings;
        /// <summary>
        /// Chosen by CreateDriver; all port I/O goes through it, and its IsOpen flag is how this
        /// class tells whether a connection or command already holds the port.
        /// </summary>
        USBDriverInterface driver;
        /// <summary>
        /// Runs StartupBlueToothDevice once; every method that opens the port for itself waits on
        /// it first.
        /// </summary>
        Task startupTask;
        
        /// <summary>
        /// Startup runs on a background task so the constructor does not block; its RESULT is not
        /// observed here. Connect, the commands and the recovery wait for it, so that it does not
        /// open or close the port under them.
        /// </summary>
        public DeviceUSB(USBDeviceSettings newSettings) 
        {
            this.settings = newSettings;

            SerialNumber = newSettings.SerialNumber;
            Initialize();
            
            // The driver must exist before the startup task starts, because StartupBlueToothDevice
            // reads driver.IsOpen immediately.
            CreateDriver(newSettings.DriverType);

            startupTask = Task.Factory.StartNew(() =>
            {
                return StartupBlueToothDevice();
            }
            );
        }

        /// <summary>
        /// Replaces the driver field with a new instance for a known type. For any other type only
        /// a fatal log is written and the field keeps its previous value, which during construction
        /// is still unassigned.
        /// </summary>
        void CreateDriver(Shared.TDeviceDriver driverType)
        {
            switch (driverType)
            {
                case Shared.TDeviceDriver.Ddr_Ftdi:
                    driver = new USBDriverFTDI();
                    break;
                case Shared.TDeviceDriver.Ddr_Atmel:
                    driver = new USBDriverAtmel();
                    break;
                case Shared.TDeviceDriver.Ddr_UsbDummy:
                    driver = new USBDriverDummy();
                    break;
                default:
                    logger.Fatal("USBDevice should not be created with this DriverType: {0}", driverType.ToString());
                    break;
            }
        }

        RESULT StartupBlueToothDevice()
        {
            RESULT result = RESULT.OK;

            try
            {
                // Only serial numbers beginning with Y get this boot step, and only while nothing
                // else holds the port; for all others the task ends at once with OK.
                if (this.SerialNumber.StartsWith("Y") == true && driver.IsOpen == false) 
                {
                    result = Open();
                    if (result == RESULT.OK)
                    {
                        // The returned value reflects only whether Open succeeded, not
                        // StartFirmware's own result. The port is closed again either way so that
                        // Connect or a command can open it afresh.
                        StartFirmware();
                        Close();
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, for example from an unassigned driver, becomes FAILED instead of
                // faulting the task.
                logger.Error(e, "Exception in StartupBlueToothDevice: ");
                result = RESULT.FAILED;
            }

            return result;
        }

        public override RESULT SetUSBDeviceSettings(USBDeviceSettings newSettings)
        {
            // A new driver object is made only when the type changes; otherwise the existing
            // driver stays and only the stored settings change, which take effect at the next
            // Open.
            if (settings.DriverType != newSettings.DriverType)
            {
                CreateDriver(newSettings.DriverType);
            }

            this.settings = newSettings;
            return RESULT.OK;
        }

        public override RESULT ExecuteUSBDeviceCommand(string commands)
        {
            RESULT result;

            // Blocks until the startup boot sequence has finished, so the two never share the
            // port.
            startupTask.Wait();
            // The port is borrowed just for this command sequence and closed afterwards. If it is
            // already open, for example during a connection, the command is refused with FAILED.
            if (driver.IsOpen == false)
            {
                result = Open();

                if (result == RESULT.OK)
                {
                    result = SendCommands(commands);
                    // Close's result is not folded in; the caller sees SendCommands' result.
                    Close();
                }
            }
            else
            {
                logger.Error("Driver is already open, disconnect abort first");
                result = RESULT.FAILED;
            }

            return result;
        }

        /// <summary>
        /// Open the device.
        /// </summary>
        /// <returns></returns>
        RESULT Open()
        {
            // The device is located by SerialNumberInternal; DeviceIndex appears only in the error
            // log.
            FT_STATUS ftStatus = driver.Open(settings.SerialNumberInternal);
            RESULT result;

            if (ftStatus == FT_STATUS.FT_OK)
            {
                // An open counts as OK only if every line setting in SetDeviceParameters also
                // succeeds.
                result = SetDeviceParameters();
            }
            else
            {
                logger.Error("Couldn't open USB device sn={0}, index={1}, error={2}", settings.SerialNumberInternal, settings.DeviceIndex, ftStatus.ToString());
                result = RESULT.FAILED;
            }

            return result;
        }

        /// <summary>
        /// Returns FAILED on any non-OK driver status. Disconnect returns this result, while the
        /// other callers in this class ignore it.
        /// </summary>
        RESULT Close()
        {
            RESULT result = RESULT.OK;
            FT_STATUS ftStatus = driver.Close();

            if (ftStatus != FT_STATUS.FT_OK)
            {
                logger.Fatal("Couldn't close USB device, error={0}", ftStatus.ToString());
                result = RESULT.FAILED;
            }

            return result;
        }

        /// <summary>
        /// Talks to the device's prompt in this order: drain pending output, send a wake sequence,
        /// turn flow control off, confirm the prompt with a bare CRLF, then either pulse the reset
        /// pins or type each command line. RTS/CTS flow control is restored at the end.
        /// </summary>
        RESULT SendCommands(string commands)
        {
            uint BytesWritten = 0;

            /* wait for C:\>, if nothing comes, the device is already awake. */
            GetUSBDeviceState();
            // With an empty target text this returns as soon as any data arrives, or after 20
            // empty polls (about 2.2 s including the first sleep), so it clears pending output
            // without requiring a prompt.
            WaitForMessage();

            // so now try disconnect
            // wake it up
            byte[] data = new byte[6] { 67, 0xff, 0, 0, 0, 0 };
            // Write resends any unwritten tail, so all six bytes go out unless the driver reports
            // an error or writes nothing.
            RESULT result = Write(data);

            // If the wake bytes cannot be written, every prompt step is skipped and FAILED is
            // returned, with flow control still as Open configured it.
            if (result == RESULT.OK)
            {
                // wait for C:\>
                result = WaitForMessage();

                GetUSBDeviceState();
                // set handshake to 0
                FT_STATUS ftStatus = driver.SetFlowControl(0, 0x11, 0x13);

                if (ftStatus != FT_STATUS.FT_OK)
                {
                    logger.Fatal("Failed to set flow control, error={0}", ftStatus.ToString());
                    return RESULT.FAILED;
                }

                // send \r\n, check for C:\>
                string cr = "\r\n";
                ftStatus = driver.Write(cr, cr.Length, ref BytesWritten);

                if (ftStatus != FT_STATUS.FT_OK)
                {
                    logger.Error("Failed to write string, error={0}", ftStatus.ToString());
                    return RESULT.FAILED;
                }

                // The string overload reports the bytes actually written; any shortfall here is a
                // failure and is not resent, unlike the byte-array Write.
                if (cr.Length != BytesWritten)
                {
                    logger.Error("Wrote {0} instead of {1} bytes", BytesWritten, cr.Length);
                    return RESULT.FAILED;
                }

                // A short pause lets the device answer the CRLF; with no target text,
                // WaitForMessage accepts whatever arrives.
                Thread.Sleep(100);
                result = WaitForMessage();

                if (result == RESULT.OK)
                {
                    // The exact text ResetPocketStat is a keyword, handled by toggling pins
                    // instead of being typed at the prompt.
                    if (commands == "ResetPocketStat")
                    {
                        result = ResetPocketStat();
                    }
                    else
                    {
                        // write command(s)
                        string msg;
                        // Commands are split on line breaks and each line is sent with CRLF
                        // appended. An empty commands string yields no lines, so nothing is typed
                        // and the prompt check's result is returned.
                        StringReader sr = new StringReader(commands);

                        while ((msg = sr.ReadLine()) != null)
                        {
                            BytesWritten = 0;
                            string line = msg + "\r\n";
                            ftStatus = driver.Write(line, line.Length, ref BytesWritten);

                            if (ftStatus != FT_STATUS.FT_OK)
                            {
                                logger.Error("Failed to write string, error={0}", ftStatus.ToString());
                                return RESULT.FAILED;
                            }

                            if (BytesWritten != line.Length)
                            {
                                logger.Error("Number of written bytes is incorrect, wrote {0}, expected {1} bytes", BytesWritten, line.Length);
                                return RESULT.FAILED;
                            }

                            /* start executing and check when we're done */
                            Thread.Sleep(100);
                            // Waits until the line's own text shows up in the received output.
                            // Result is overwritten on each line, so only the last line's wait
                            // decides the returned value, and a failed wait does not stop later
                            // lines.
                            result = WaitForMessage(msg);
                        }
                    }
                }

                // set handshake to 0x0100
                ftStatus = driver.SetFlowControl(0x0100, 0x11, 0x13);

                // This restores the RTS/CTS setting that SetDeviceParameters chose, leaving the
                // port as Open configured it.
                if (ftStatus != FT_STATUS.FT_OK)
                {
                    logger.Fatal("Failed to set flow control, error={0}", ftStatus.ToString());
                    return RESULT.FAILED;
                }
            }

            return result;
        }

        /// <summary>
        /// Sets bitmode to true, DTR to true, bitmode to false.
        /// </summary>
        /// <returns></returns>
        RESULT ResetPocketStat()
        {
            FT_STATUS ftStatus;

            // Enable bit mode to control the CBUS pins.
            ftStatus = driver.SetBitMode(true);

            // Each step returns FAILED at the first error, so a failure after bit mode was enabled
            // leaves the later steps undone.
            if (ftStatus != FT_STATUS.FT_OK)
            {
                logger.Fatal("Failed to set bit mode to true, error={0}", ftStatus.ToString());
                return RESULT.FAILED;
            }

            // Lower resetpin.
            ftStatus = driver.SetDTR(true);

            if (ftStatus != FT_STATUS.FT_OK)
            {
                logger.Fatal("Failed to set DTR, error={0}", ftStatus.ToString());
                return RESULT.FAILED;
            }

            // Disable bit mode.
            ftStatus = driver.SetBitMode(false);

            if (ftStatus != FT_STATUS.FT_OK)
            {
                logger.Fatal("Failed to set bit mode to false, error={0}", ftStatus.ToString());
                return RESULT.FAILED;
            }

            return RESULT.OK;
        }

        /// <summary>
        /// When the device is already CONNECTED, the whole body is skipped and FAILED is returned,
        /// because result starts as FAILED.
        /// </summary>
        public override RESULT Connect()
        {
            RESULT result = RESULT.FAILED;

            // Waits for the startup boot so it cannot close the port that this method is about to
            // open.
            startupTask.Wait();
            if (Status.Connection != ConnectionStatus.CONNECTED)
            {
                // The base class is told about the connection before the port is opened; its
                // return value is not used here.
                base.Connect();

                // If the port is already open, the base class's ReConnect replaces the full
                // startup sequence below.
                if (driver.IsOpen == false)
                {
                    result = Open();
                    if (result == RESULT.OK)
                    {
                        // start device
                        result = StartDevice();
                        if (result == RESULT.OK)
                        {
                            // Idle samples stay off through the handshake and firmware checks, and
                            // are turned on again only once the firmware is accepted. The wait
                            // reads off pending prompt output before the reader thread starts
                            // taking bytes.
                            SetIdleSamples(false);
                            WaitForMessage();
                            StartReadFromDeviceThread();

                            // The reader and storage threads are started before the handshake, and
                            // Storage is taken from writeThread once StartWriteToStorageThread has
                            // run.
                            StartWriteToStorageThread(true);
                            this.Storage = writeThread.GetStorage();

                            // handshake
                            result = StartHandShake();

                            if (result == RESULT.OK)
                            {
                                // A record without data is treated as a firmware problem.
                                // Otherwise FirmwareVersion is stored, and versions below 678 are
                                // also rejected.
                                DeviceRecord deviceRecord = GetDeviceRecord();

                                if (deviceRecord.HasData == false)
                                {
                                    logger.Error("DeviceRecord is empty, something went wrong, old fw?");
                                    result = RESULT.REQUIRES_FIRMWARE_UPGRADE;
                                }
                                else
                                {
                                    FirmwareVersion = deviceRecord.FirmwareVersion;

                                    if (deviceRecord.FirmwareVersion < 678)
                                    {
                                        logger.Error("Firmware is too old ({0}), upgrade required.", deviceRecord.FirmwareVersion);
                                        result = RESULT.REQUIRES_FIRMWARE_UPGRADE;

                                        // Even on rejection, this one WRITE_MEM packet with these
                                        // bytes is still sent through WritePacket before the
                                        // abort.
                                        byte[] data = new byte[5] { 143, 0, 0, 0, 0 };
                                        Packet newPacket = new Packet() { Id = (int)PacketID.WRITE_MEM, Data = data };
                                        WritePacket(newPacket);
                                    }
                                    else
                                    {
                                        // Only firmware at version 678 or above gets its
                                        // calibration data read and idle samples re-enabled.
                                        GetCalibrationData();

                                        SetIdleSamples(true);
                                    }
                                }
                            }
                        }
                        else
                        {
                            logger.Error("Failed to set device parameters");
                        }
                    }
                }
                else
                {
                    result = base.ReConnect();
                }

                // Failure and a required upgrade both end in an abort disconnect, which closes the
                // port. REQUIRES_FIRMWARE_UPGRADE still reaches the caller, because the disconnect
                // result is not assigned.
                if (result == RESULT.FAILED || result == RESULT.REQUIRES_FIRMWARE_UPGRADE)
                {
                    Disconnect(DisconnectOptions.ABORT);
                }
            }

            return result;
        }

        /// <summary>
        /// CONTINUE only forwards to the base class, keeps the port open and returns OK. Any other
        /// option drops DTR, waits 200 ms, sends the disconnect packet while the port is still
        /// open, clears the measuring and batch flags, and closes the port after the base class has
        /// run.
        /// </summary>
        public override RESULT Disconnect(DisconnectOptions option)
        {
            RESULT result = RESULT.OK;

            if (option != DisconnectOptions.CONTINUE)
            {
                if (driver.IsOpen)
                {
                    FT_STATUS ftStatus;

                    // Set bit CTS off (DTR)
                    ftStatus = driver.SetDTR(false);

                    if (ftStatus != FT_STATUS.FT_OK)
                    {
                        logger.Fatal("Failed to set DTR, error={0}", ftStatus.ToString());
                        result = RESULT.FAILED;
                    }

                    Thread.Sleep(200);

                    SendDisconnectPacket();
                }

                Status.Measuring = false;
                Status.IsBatchMode = false;
            }

            base.Disconnect(option);

            if (option != DisconnectOptions.CONTINUE)
            {
                // The returned value becomes Close's result, so an earlier DTR failure shows only
                // in the log.
                result = Close();
            }

            return result;
        }


        /// <summary>
        /// PacketHandlerWrite in the base class may change the packet or set result, and its return
        /// value is the default for the flag. The switch then overrides the flag for particular
        /// ids, and only packets still flagged go through PackData and Write.
        /// </summary>
        public override RESULT WritePacket(Packet p)
        {
            RESULT result = RESULT.OK;
            bool encryptPacket = PacketHandlerWrite(ref p, ref result);

            if (result == RESULT.OK)
            {
                try
                {
                    switch (p.Id)
                    {
                        // Id -1 carries raw bytes, so Data is written as it is, without packing.
                        case -1:
                            {
                                encryptPacket = false;
                                result = Write(p.Data);
                                break;
                            }
                        // These packets are not sent; their Data is interpreted locally as an IO
                        // control command on the USB line.
                        case (int)PacketID.FAST_SCAN_MODE:
                            {
                                encryptPacket = false;
                                FT_STATUS ftStatus = HandleIOPacket(ref p);

                                if (ftStatus != FT_STATUS.FT_OK)
                                {
                                    logger.Fatal("Failed to HandleIOPacket, error={0}", ftStatus.ToString());
                                    result = RESULT.FAILED;
                                }
                                break;
                            }
                        // Always packed and sent, whatever PacketHandlerWrite returned.
                        case (int)PacketID.RECEIVE_METHOD:
                            {
                                encryptPacket = true;
                                break;
                            }
                        // Recorded through AddUpdateInfo and not sent.
                        case (int)PacketID.UPDATE_PACKET:
                            {
                                AddUpdateInfo(p.Data);
                                encryptPacket = false;
                                break;
                            }
                        // These ids, and 19796 below, are dropped here: no bytes are written and
                        // the current result, normally OK, is returned.
                        case 20567:
                        case 21840:
                            {
                                encryptPacket = false;
                                break;
                            }
                        case 19796:
                            {
                                encryptPacket = false;
                                break;
                            }
                    }

                    // for firmware on usb always encode, but only if previous operation went ok
                    if (encryptPacket && result == RESULT.OK)
                    {
                        result = WriteData(ref p);
                    }
                }
                catch (Exception e)
                {
                    // Exceptions, for example an IndexOutOfRangeException from Data shorter than
                    // five bytes in HandleIOPacket, become FAILED.
                    logger.Error(e, "Exception in WritePacket");
                    result = RESULT.FAILED;
                }
            }

            return result;
        }

        /// <summary>
        /// Serializes the packet with PackData and writes the bytes; an exception while packing is
        /// logged and reported as FAILED.
        /// </summary>
        private RESULT WriteData(ref Packet p)
        {
            RESULT result;

            try
            {
                byte[] data = PackData(ref p);
                result = Write(data);
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in WritePacket");
                result = RESULT.FAILED;
            }

            return result;
        }

        /// <summary>
        /// Writes the whole array, resending the unwritten tail recursively. For example, with 10
        /// bytes and 6 written, bytes 6 to 9 are copied into a 4-byte array and written. Each round
        /// must write at least one byte, so the recursion depth is at most the array length.
        /// </summary>
        public override RESULT Write(byte[] data)
        {
            RESULT result = RESULT.OK;
            UInt32 BytesWritten = 0;
            FT_STATUS ftStatus = driver.Write(data, data.Length, ref BytesWritten);

            if (ftStatus != FT_STATUS.FT_OK)
            {
                logger.Fatal("Failed to write data, error={0}", ftStatus.ToString());
                result = RESULT.FAILED;
            }

            // The remainder is retried only when the driver call itself succeeded; a write that
            // timed out with nothing written fails instead of being retried forever.
            if (BytesWritten < data.Length && result == RESULT.OK)
            {
                int remainingBytes = (int)(data.Length - BytesWritten);
                logger.Warn("Wrote {0} instead of {1} bytes, send remaining {2} bytes", BytesWritten, data.Length, remainingBytes);
                byte[] newData = new byte[remainingBytes];
                Buffer.BlockCopy(data, (int)BytesWritten, newData, 0, remainingBytes);
                result = BytesWritten == 0 ? RESULT.FAILED : Write(newData);
            }

            return result;
        }

        /// <summary>
        /// Reset and set device parameters.
        /// </summary>
        /// <returns></returns>
        private RESULT SetDeviceParameters()
        {
            // Reset device
            FT_STATUS ftStatus = driver.ResetDevice();

            // Every step returns FAILED at the first error, leaving the later settings unapplied;
            // Open reports that as a failed open.
            if (ftStatus != FT_STATUS.FT_OK)
            {
                logger.Fatal("Failed to reset device, error={0}", ftStatus.ToString());
                return RESULT.FAILED;
            }

            // Read and write timeouts of 1000 ms each bound how long a single driver Read or Write
            // call can block.
            ftStatus = driver.SetTimeouts(1000, 1000);

            if (ftStatus != FT_STATUS.FT_OK)
            {
                logger.Fatal("Failed to set timeouts, error={0}", ftStatus.ToString());
                return RESULT.FAILED;
            }

            // Set up device data parameters
            ftStatus = driver.SetBaudRate(115200);

            if (ftStatus != FT_STATUS.FT_OK)
            {
                logger.Fatal("Failed to set baudrate, error={0}", ftStatus.ToString());
                return RESULT.FAILED;
            }

            // data=8, stop=2, parity=none.
            ftStatus = driver.SetDataCharacteristics(8, 2, 0);

            if (ftStatus != FT_STATUS.FT_OK)
            {
                logger.Fatal("Failed to set data characteristics, error={0}", ftStatus.ToString());
                return RESULT.FAILED;
            }

            // RTS is raised before RTS/CTS flow control is turned on below.
            ftStatus = driver.SetRTS(true);

            if (ftStatus != FT_STATUS.FT_OK)
            {
                logger.Fatal("Failed to set RTS, error={0}", ftStatus.ToString());
                return RESULT.FAILED;
            }

            // 0x100 = RTS/CTS, 0x11 xon char, 0x13 xoff char
            ftStatus = driver.SetFlowControl(0x0100, 0x11, 0x13);

            if (ftStatus != FT_STATUS.FT_OK)
            {
                logger.Fatal("Failed to set flow control, error={0}", ftStatus.ToString());
                return RESULT.FAILED;
            }

            // 4 = 4mS
            ftStatus = driver.SetLatencyTimer(4);

            if (ftStatus != FT_STATUS.FT_OK)
            {
                logger.Fatal("Failed to set latency, error={0}", ftStatus.ToString());
                return RESULT.FAILED;
            }

            // Purge both Rx and Tx buffers
            driver.Purge(3);

            // The purge result is not checked; OK is returned once every setting above succeeded.
            return RESULT.OK;
        }

        /// <summary>
        /// Reads the modem status byte, where bit 0x10 is CTS and bit 0x20 is DSR. For example,
        /// 0x30 sets both outputs and 0x10 sets only cts. On a driver error both outputs stay false
        /// and FAILED is returned.
        /// </summary>
        internal override RESULT GetModemStatus(out bool cts, out bool dsr)
        {
            RESULT result = RESULT.OK;
            cts = false;
            dsr = false;

            Byte modemStatus = 0;
            FT_STATUS ftStatus = driver.GetModemStatus(ref modemStatus);

            if (ftStatus != FT_STATUS.FT_OK)
            {
                result = RESULT.FAILED;
                logger.Fatal("Failed to get modem status, error={0}", ftStatus.ToString());
            }
            else
            {
                if ((modemStatus & 0x10) == 0x10)
                {
                    cts = true;
                }

                if ((modemStatus & 0x20) == 0x20)
                {
                    dsr = true;
                }
            }

            return result;
        }

        /// <summary>
        /// When the status read fails, the UPGRADE default is returned, the same as both lines low.
        /// Pollers waiting for another state therefore keep polling through read errors.
        /// </summary>
        private USBDeviceState GetUSBDeviceState()
        {
            USBDeviceState state = USBDeviceState.UPGRADE;
            bool cts, dsr;

            if (GetModemStatus(out cts, out dsr) == RESULT.OK)
            {
                if (cts == false && dsr == false)
                {
                    state = USBDeviceState.UPGRADE;
                }
                else if (cts == true && dsr == false)
                {
                    state = USBDeviceState.RUNNING;
                }
                else if (cts == false && dsr == true)
                {
                    state = USBDeviceState.STARTUP;
                }
                else if (cts == true && dsr == true)
                {
                    state = USBDeviceState.IDLE;
                }
            }

            return state;
        }

        /// <summary>
        /// Polls the line state until it can proceed. UPGRADE is re-polled every 100 ms, and on the
        /// 31st such poll (about 3.1 s) output is drained and StartFirmware is tried anyway.
        /// STARTUP drains output and boots the firmware, while RUNNING and IDLE only drain output.
        /// DTR is raised only if result is still OK.
        /// </summary>
        private RESULT StartDevice()
        {
            bool done = false;
            RESULT result = RESULT.OK;
            int retry = 0;

            while (done == false)
            {
                USBDeviceState state = GetUSBDeviceState();

                switch (state)
                {
                    case USBDeviceState.UPGRADE:
                        {
                            Thread.Sleep(100);
                            retry++;

                            if (retry > 30)
                            {
                                logger.Warn("Instrument is stuck in UPGRADE state (OK for CS rev 5). Will try to start. Otherwise unplug and retry.");
                                // then wake up
                                WaitForMessage();
                                done = true;
                                result = StartFirmware();
                            }
                            break;
                        }
                    case USBDeviceState.STARTUP:
                        {
                            // wait for C:/>
                            WaitForMessage();
                            done = true;
                            result = StartFirmware();
                            break;
                        }
                    case USBDeviceState.RUNNING:
                    case USBDeviceState.IDLE:
                        {
                            // wait for C:/>
                            WaitForMessage();
                            done = true;
                            break;
                        }
                    default:
                        {
                            // For any other value done stays false, so the loop polls again at
                            // once.
                            logger.Fatal("Unknown state: {0}", state);
                            break;
                        }
                }
            }

            if (result == RESULT.OK)
            {
                // Set bit CTS on (DTR)
                FT_STATUS ftStatus = driver.SetDTR(true);

                if (ftStatus != FT_STATUS.FT_OK)
                {
                    logger.Fatal("Failed to set DTR, error={0}", ftStatus.ToString());
                    result = RESULT.FAILED;
                }
            }

            return result;
        }

        /// <summary>
        /// Resets HandshakeState, sends byte 65 and waits through WaitForHandshake; only a FAILED
        /// wait causes one resend. After an OK handshake a GENERIC_REQUEST packet with these four
        /// bytes is written, and its result is returned.
        /// </summary>
        private RESULT StartHandShake()
        {
            HandshakeState = 0;

            // send a handshake char;
            WriteChar(65, false);

            RESULT result = WaitForHandshake();
            if (result == RESULT.FAILED)
            {
                WriteChar(65, false);
                result = WaitForHandshake();
            }

            if (result == RESULT.OK)
            {
                byte[] data = new byte[4] { 15, 0x1, 0x0, 0x0 };
                Packet p = new Packet() { Id = (int)PacketID.GENERIC_REQUEST, Data = data };
                result = WritePacket(p);
            }

            return result;
        }

        /// <summary>
        /// Boots firmware from the prompt: flow control off, CRLF, wait for C:\&gt;, type firmware,
        /// then poll the lines every 100 ms until RUNNING or IDLE. It gives up with FAILED on the
        /// 41st non-ready poll (about 4.1 s) and otherwise restores RTS/CTS flow control.
        /// </summary>
        private RESULT StartFirmware()
        {
            // first set flow control to 0
            FT_STATUS ftStatus = driver.SetFlowControl(0, 0x11, 0x13);

            if (ftStatus != FT_STATUS.FT_OK)
            {
                logger.Fatal("Failed to set flow control, error={0}", ftStatus.ToString());
                return RESULT.FAILED;
            }

            UInt32 BytesWritten = 0;
            string cr = "\r\n";
            ftStatus = driver.Write(cr, cr.Length, ref BytesWritten);

            if (ftStatus != FT_STATUS.FT_OK)
            {
                logger.Error("Failed to write string, error={0}", ftStatus.ToString());
                return RESULT.FAILED;
            }

            if (cr.Length != BytesWritten)
            {
                logger.Error("Wrote {0} instead of {1} bytes", BytesWritten, cr.Length);
                return RESULT.FAILED;
            }

            // The firmware command is sent whether or not the prompt text was seen in this wait.
            WaitForMessage("C:\\>");

            string c = "firmware\r\n";
            BytesWritten = 0;
            ftStatus = driver.Write(c, c.Length, ref BytesWritten);

            if (ftStatus != FT_STATUS.FT_OK)
            {
                logger.Error("Failed to write string, error={0}", ftStatus.ToString());
                return RESULT.FAILED;
            }

            bool sleep = true;
            int retry = 0;
            while (sleep == true)
            {
                USBDeviceState state = GetUSBDeviceState();

                if (state == USBDeviceState.IDLE ||
                    state == USBDeviceState.RUNNING)
                {
                    sleep = false;
                }
                else
                {
                    Thread.Sleep(100);
                    retry++;

                    if (retry > 40)
                    {
                        logger.Warn("Booting failed. Unplug device and retry.");
                        return RESULT.FAILED;
                    }
                }
            }

            // handshake
            ftStatus = driver.SetFlowControl(0x0100, 0x11, 0x13);

            if (ftStatus != FT_STATUS.FT_OK)
            {
                logger.Fatal("Failed to set flow control, error={0}", ftStatus.ToString());
                return RESULT.FAILED;
            }

            return RESULT.OK;
        }

        /// <summary>
        /// Gathers available text into s until s contains waitmsg. Only empty polls count down: 20
        /// of them, 100 ms apart, after a first 200 ms sleep. A non-empty waitmsg not seen by then
        /// gives FAILED. An empty waitmsg is contained in any text, so the first data ends the wait
        /// with OK, and reaching zero then means nothing arrived, which also gives OK.
        /// </summary>
        private RESULT WaitForMessage(string waitmsg = "")
        {
            string s = "";
            bool done = false;
            int max = 20;

            // small sleep otherwise there's nothing in it
            Thread.Sleep(200);

            while (done == false)
            {
                // Get the number of bytes available to read
                UInt32 bytesAvailable = 0;
                FT_STATUS ftStatus = driver.GetRxBytesAvailable(ref bytesAvailable);

                if (ftStatus != FT_STATUS.FT_OK)
                {
                    logger.Error("  Failed to get number of bytes available to read (error {0})", ftStatus.ToString());
                    return RESULT.FAILED;
                }

                if (bytesAvailable > 0)
                {
                    UInt32 BytesRead = 0;
                    string t;

                    ftStatus = driver.Read(out t, bytesAvailable, ref BytesRead);

                    if (ftStatus != FT_STATUS.FT_OK)
                    {
                        logger.Error("  Failed to read data (error {0})", ftStatus.ToString());
                        return RESULT.FAILED;
                    }

                    s += t;

                    // The match runs on everything gathered so far, so a prompt split across two
                    // reads is still found.
                    if (s.Contains(waitmsg))
                    {
                        done = true;
                    }
                }
                else
                {
                    max--;
                    Thread.Sleep(100);
                }

                if (max == 0)
                {
                    if (waitmsg != "")
                    {
                        return RESULT.FAILED;
                    }
                    else
                    {
                        done = true;

                        if (s != waitmsg)
                        {
                            return RESULT.FAILED;
                        }
                    }
                }
            }

            return RESULT.OK;
        }

        /// <summary>
        /// Same wait as WaitForMessage, but with a caller-chosen poll interval and empty-poll
        /// budget; RunRecovery's 2000 and 1800 allow up to 3600 s of silence. Arriving data does
        /// not restore the budget, so the limit is on total silent time, not on consecutive
        /// silence.
        /// </summary>
        private RESULT WaitForMessageLong(string waitmsg, int interval, int max)
        {
            string s = "";
            bool done = false;

            // small sleep otherwise there's nothing in it
            Thread.Sleep(200);

            while (done == false)
            {
                // Get the number of bytes available to read
                UInt32 bytesAvailable = 0;
                FT_STATUS ftStatus = driver.GetRxBytesAvailable(ref bytesAvailable);

                if (ftStatus != FT_STATUS.FT_OK)
                {
                    logger.Error("Failed to get number of bytes available to read (error {0})", ftStatus.ToString());
                    return RESULT.FAILED;
                }

                if (bytesAvailable > 0)
                {
                    UInt32 BytesRead = 0;
                    string t;
                    ftStatus = driver.Read(out t, bytesAvailable, ref BytesRead);

                    if (ftStatus != FT_STATUS.FT_OK)
                    {
                        logger.Error("Failed to read data (error {0})", ftStatus.ToString());
                        return RESULT.FAILED;
                    }

                    s += t;

                    if (s.Contains(waitmsg))
                    {
                        done = true;
                    }
                }
                else
                {
                    max--;
                    Thread.Sleep(interval);
                }

                if (max == 0)
                {
                    if (waitmsg != "")
                    {
                        return RESULT.FAILED;
                    }
                    else
                    {
                        done = true;
                    }
                }
            }

            return RESULT.OK;
        }

        /// <summary>
        /// Data[0] selects the command and Data[4] == 1 is its on/off value, so Data needs at least
        /// five bytes. SETHANDSHAKE true selects 0x100 (RTS/CTS) and false turns flow control off.
        /// GETOVR and RESET return FT_OTHER_ERROR, which WritePacket reports as FAILED. An unknown
        /// command is only logged and returns FT_OK.
        /// </summary>
        FT_STATUS HandleIOPacket(ref Packet p)
        {
            FT_STATUS ftStatus = FT_STATUS.FT_OK;
            IOControlCommand command = (IOControlCommand)p.Data[0];
            bool val = p.Data[4] == 1;

            switch (command)
            {
                        case IOControlCommand.SETDTR:
                        {
                            ftStatus = driver.SetDTR(val);
                            break;
                        }
                        case IOControlCommand.SETRTS:
                        {
                            ftStatus = driver.SetRTS(val);
                            break;
                        }
                        case IOControlCommand.GETOVR:
                        {
                            logger.Warn("IO GETOVR is not implemented");
                            ftStatus = FT_STATUS.FT_OTHER_ERROR;
                            break;
                        }
                        case IOControlCommand.SETHANDSHAKE:
                        {
                            UInt16 handshake = val ? (UInt16)0x100 : (UInt16)0;
                            ftStatus = driver.SetFlowControl(handshake, 0x11, 0x13);

                            if (ftStatus != FT_STATUS.FT_OK)
                            {
                                logger.Fatal("Failed to set flow control, error={0}", ftStatus.ToString());
                            }
                            break;
                        }
                        case IOControlCommand.RESET:
                        {
                            logger.Warn("IO RESET is not implemented");
                            ftStatus = FT_STATUS.FT_OTHER_ERROR;
                            break;
                        }
                        case IOControlCommand.SETCBUS:
                        {
                            ftStatus = driver.SetBitMode(val);
                            break;
                        }
                        default:
                        {
                            logger.Error("Unknown IO command: {0}", command);
                            break;
                        }
            }

            return ftStatus;
        }

        /// <summary>
        /// Reads at most what is already buffered: with size 64 and 10 bytes available, 10 are read
        /// and copied to buffer at offset. The method returns 0 when nothing is buffered or a
        /// driver call fails, and copies nothing on a read error.
        /// </summary>
        internal override int Read(byte[] buffer, int offset, int size)
        {
            UInt32 bytesRead = 0;
            UInt32 bytesAvailable = 0;
            FT_STATUS ftStatus = driver.GetRxBytesAvailable(ref bytesAvailable);

            if (ftStatus == FT_STATUS.FT_OK)
            {
                UInt32 size2Read = Math.Min((UInt32)size, bytesAvailable);
                byte[] newData = new byte[size2Read];

                ftStatus = driver.Read(newData, size2Read, ref bytesRead);

                if (ftStatus != FT_STATUS.FT_OK)
                {
                    logger.Error("Failed to read, error: {0}", ftStatus.ToString());
                }
                else
                {
                    Buffer.BlockCopy(newData, 0, buffer, offset, (int)bytesRead);
                }
            }

            return (int)bytesRead;
        }

        /// <summary>
        /// Tries up to 100 times, 10 ms apart plus each driver read's own timeout, until one byte
        /// arrives. If none arrives it returns 0, the array's initial value.
        /// </summary>
        internal override int ReadByte()
        {
            int retry = 0;
            UInt32 BytesRead = 0;
            byte[] newData = new byte[1] {0};

            // try 100 times to get data
            while (BytesRead == 0 && retry < 100)
            {
                FT_STATUS ftStatus = driver.Read(newData, 1, ref BytesRead);

                if (ftStatus != FT_STATUS.FT_OK || BytesRead != 1)
                {
                    logger.Error("Failed to read byte, ftStatus={0}. Read {1} bytes instead of 1. Received {2}. Retry ({3}).", ftStatus.ToString(), BytesRead, newData[0], retry);
                    retry++;
                    Thread.Sleep(10);
                }
            }

            return newData[0];
        }

        /// <summary>
        /// Readable exactly while the port is open.
        /// </summary>
        internal override bool CanRead()
        {
            return driver.IsOpen;
        }

        /// <summary>
        /// Returns false when the port is closed or the count query fails, and true only for a
        /// non-zero buffered count.
        /// </summary>
        internal override bool DataAvailable()
        {
            UInt32 size2Read = 0;

            if (driver.IsOpen)
            {
                FT_STATUS ftStatus = driver.GetRxBytesAvailable(ref size2Read);

                if (ftStatus != FT_STATUS.FT_OK)
                {
                    logger.Error("Failed to get number of bytes available to read, error: {0}", ftStatus.ToString());
                }
            }

            return size2Read != 0;
        }

        internal override bool PacketHandlerStore(ref Packet packet)
        {
            return base.PacketHandlerStore(ref packet);
        }

        /// <summary>
        /// Deletes leftover *.CHK files, runs chkdsk /F from the prompt, then deletes them again.
        /// Flow control is off during the exchange, and RTS/CTS is restored afterwards.
        /// </summary>
        public override RESULT RunRecovery()
        {
            // A port opened here is closed again afterwards, as ExecuteUSBDeviceCommand does.
            startupTask.Wait();
            if (driver.IsOpen == false)
            {
                RESULT opened = Open();
                if (opened == RESULT.OK)
                {
                    // The recursive call finds the port open and runs the sequence below; its
                    // result is returned after the port is closed again.
                    opened = RunRecovery();
                    Close();
                }
                return opened;
            }

            // This point is reached only with the port open, so result starts as OK.
            RESULT result = driver.IsOpen ? RESULT.OK : Open();

            if (result == RESULT.OK)
            {
                // first set flow control to 0
                FT_STATUS ftStatus = driver.SetFlowControl(0, 0x11, 0x13);

                if (ftStatus != FT_STATUS.FT_OK)
                {
                    logger.Fatal("Failed to set flow control, error={0}", ftStatus.ToString());
                    return RESULT.FAILED;
                }

                UInt32 BytesWritten = 0;
                string cr = "\r\n";
                ftStatus = driver.Write(cr, cr.Length, ref BytesWritten);

                if (ftStatus != FT_STATUS.FT_OK)
                {
                    logger.Error("Failed to write string, error={0}", ftStatus.ToString());
                    return RESULT.FAILED;
                }

                if (cr.Length != BytesWritten)
                {
                    logger.Error("Wrote {0} instead of {1} bytes", BytesWritten, cr.Length);
                    return RESULT.FAILED;
                }

                // If the prompt does not answer the CRLF, the delete and chkdsk steps are skipped,
                // flow control is still restored, and FAILED is returned.
                result = WaitForMessage("C:\\>");

                if (result == RESULT.OK)
                {
                    // remove old lock file
                    string c = "del *.CHK\r\n";
                    BytesWritten = 0;
                    ftStatus = driver.Write(c, c.Length, ref BytesWritten);

                    if (ftStatus != FT_STATUS.FT_OK)
                    {
                        logger.Error("Failed to write string, error={0}", ftStatus.ToString());
                        return RESULT.FAILED;
                    }

                    if (c.Length != BytesWritten)
                    {
                        logger.Error("Wrote {0} instead of {1} bytes", BytesWritten, c.Length);
                        return RESULT.FAILED;
                    }

                    WaitForMessage("C:\\>");

                    // call chkdsk, it will have some visual output on the display
                    c = "freedos\\chkdsk /F\r\n";
                    BytesWritten = 0;
                    ftStatus = driver.Write(c, c.Length, ref BytesWritten);

                    if (ftStatus != FT_STATUS.FT_OK)
                    {
                        logger.Error("Failed to write string, error={0}", ftStatus.ToString());
                        return RESULT.FAILED;
                    }

                    if (c.Length != BytesWritten)
                    {
                        logger.Error("Wrote {0} instead of {1} bytes", BytesWritten, c.Length);
                        return RESULT.FAILED;
                    }
                    // checking the disk can take a long time, therefore wait some time.
                    result = WaitForMessageLong("C:\\>", 2000, 1800);

                    // The second delete runs only if the prompt came back within the long wait;
                    // otherwise FAILED is returned after flow control is restored.
                    if (result == RESULT.OK)
                    {
                        // remove old lock file again
                        c = "del *.CHK\r\n";
                        BytesWritten = 0;
                        ftStatus = driver.Write(c, c.Length, ref BytesWritten);

                        if (ftStatus != FT_STATUS.FT_OK)
                        {
                            logger.Error("Failed to write string, error={0}", ftStatus.ToString());
                            return RESULT.FAILED;
                        }


                        if (c.Length != BytesWritten)
                        {
                            logger.Error("Wrote {0} instead of {1} bytes", BytesWritten, c.Length);
                            return RESULT.FAILED;
                        }

                        WaitForMessage("C:\\>");
                    }
                }

                //handshake
                ftStatus = driver.SetFlowControl(0x0100, 0x11, 0x13);

                if (ftStatus != FT_STATUS.FT_OK)
                {
                    logger.Fatal("Failed to set flow control, error={0}", ftStatus.ToString());
                    return RESULT.FAILED;
                }
            }

            return result;
        }
    }
}
