/*
 * Serves the DataServerService Thrift interface for one device. The device is created by the first
 * settings call, and later requests are forwarded to it. When no device exists, the guarded calls
 * log an error and return FAILED or an empty value. Connect and ConnectTest start a one-shot
 * 60-second watchdog, and each packet read restarts it, so a client that stops reading is
 * disconnected with CONTINUE. A later read then restores the connected state unless a termination
 * is pending. Status changes and new measurements are pushed to the DataServerManager over a new
 * Thrift socket per attempt, and status updates are chained so they go out in the order raised.
 */
using NLog;
using System;
using System.Threading.Tasks;
using ThriftDataServer;
using ThriftDataServerManager;
using Thrift.Protocol;
using Thrift.Transport;
using System.Timers;

namespace DataServer {
    internal class DataServerServiceHandler : DataServerService.Iface, DataServerService.ISync {
        /// <summary>
        /// Created by the first SetDataSecureSettings or SetUSBDeviceSettings call; later settings
        /// calls update this device instead of replacing it, so its event subscriptions are
        /// attached only once.
        /// </summary>
        private Device.DeviceBase device;
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Started by Connect, ConnectTest and RestoreConnection, restarted by each packet read,
        /// and stopped, disposed and set to null by Disconnect.
        /// </summary>
        private System.Timers.Timer WatchDog;
        /// <summary>
        /// Non-null once a TERMINATE disconnect has run; RestoreConnection takes its presence to
        /// mean an exit is pending and then does not reconnect.
        /// </summary>
        private System.Timers.Timer ShutdownTimer;

        /// <summary>
        /// Tail of the chain of status-update sends; each new update continues from it, so sends
        /// run one after another in the order the events arrived.
        /// </summary>
        private Task StatusUpdateTask;

        public RESULT SetDataSecureSettings(DataSecureDeviceSettings settings) {
            if (device == null) {
                device = new Device.DeviceDataSecure(settings);
                device.StatusChanged += OnStatusChanged;
                device.OnMeasurementAdded += OnMeasurementAdded;
                // The device raised its first status before these handlers were attached.
                device.OnStatusChanged();
            }
            else
            {
                device.SetDataSecureSettings(settings);
            }
            return RESULT.OK;
        }

        /// <summary>
        /// Requires that a settings call has already created the device.
        /// </summary>
        public void AddDeviceTempLogInfo( DeviceTempLogInfo temploginfo ) {
            device.AddDeviceTempLogInfo(temploginfo);
        }

        public RESULT SetUSBDeviceSettings(USBDeviceSettings settings) {
            if (device == null) {
                // The driver type picks the device class: Ftdi, Atmel and UsbDummy get DeviceUSB,
                // and LibUsb gets DeviceIPC.
                switch (settings.DriverType) {
                    case Shared.TDeviceDriver.Ddr_Ftdi:
                    case Shared.TDeviceDriver.Ddr_Atmel:
                    case Shared.TDeviceDriver.Ddr_UsbDummy:
                        device = new Device.DeviceUSB(settings);
                        device.StatusChanged += OnStatusChanged;
                        device.OnMeasurementAdded += OnMeasurementAdded;
                        break;
                    case Shared.TDeviceDriver.Ddr_LibUsb:
                        device = new Device.DeviceIPC(settings);
                        device.StatusChanged += OnStatusChanged;
                        device.OnMeasurementAdded += OnMeasurementAdded;
                        break;
                    // Any other driver type leaves device null, so the null-conditional call below
                    // is skipped and later requests report the device as uninitialized.
                    default:
                        logger.Fatal("SetUSBDeviceSettings should not be called with this type: {0}",settings.DriverType.ToString());
                        break;
                }
                // The device raised its first status before these handlers were attached.
                device?.OnStatusChanged();
            }
            else {
                device.SetUSBDeviceSettings(settings);
            }
            return RESULT.OK;
        }

        public RESULT ExecuteUSBDeviceCommand(string command) {
            RESULT result = RESULT.FAILED;
            // The command runs only when a device exists and is disconnected; a connected device
            // is refused and the result stays FAILED.
            if (device == null || device.Status.Connection == ConnectionStatus.DISCONNECTED) {
                if (device != null) {
                    result = device.ExecuteUSBDeviceCommand(command);
                }
                else
                {
                    logger.Error("Device is uninitialized");
                }
            }
            else {
                logger.Error("ExecuteUSBDeviceCommand can only be executed when disconnected");
            }
            return result;
        }

        public RESULT PreConnect() {
            logger.Info("PreConnect");
            RESULT result = RESULT.FAILED;
            if (device != null) {
                result = device.PreConnect();
            }
            else {
                logger.Error("Device is uninitialized");
            }
            return result;
        }

        public RESULT Connect()
        {
            logger.Info("Connect");
            RESULT result = RESULT.FAILED;
            if (device != null) {
                logger.Info("Connect {0}", device.SerialNumber);
                result = device.Connect();
                // The watchdog starts whatever Connect returned; from then on the client has 60
                // seconds between packet reads before it is disconnected.
                CreateWatchDog();
            }
            else {
                logger.Error("Device is uninitialized");
            }
            return result;
        }

        public RESULT ConnectTest(bool measuredFloats)
        {
            logger.Info("ConnectTest measuredFloats={0}", measuredFloats);
            RESULT result = RESULT.FAILED;
            if (device != null) {
                result = device.ConnectTest(measuredFloats);
                CreateWatchDog();
            }
            else {
                logger.Error("Device is uninitialized");
            }
            return result;
        }

        private void CreateWatchDog() {
            if (WatchDog == null) {
                // Fires once after 60 000 ms because AutoReset is false; the same timer object is
                // reused until Disconnect disposes it.
                WatchDog = new System.Timers.Timer(60 * 1000);
                WatchDog.Elapsed += OnWatchDogEvent;
                WatchDog.AutoReset = false;
            }
            WatchDog.Start();
        }

        public RESULT Disconnect(DisconnectOptions option) {
            logger.Info("Disconnect option={0}", option.ToString());
            RESULT result = RESULT.FAILED;
            // The watchdog is torn down before the device disconnects, and the null makes
            // ResetWatchDog a no-op until the next connect.
            if (WatchDog != null) {
                WatchDog.Stop();
                WatchDog.Close();
                WatchDog.Dispose();
                WatchDog = null;
            }
            if (device != null)
            {
                logger.Info("Disconnect {0}",device.SerialNumber);
                result = device.Disconnect(option);
            }
            else {
                logger.Error("Device is uninitialized");
            }

            // The exit is scheduled even when no device exists; Environment.Exit then runs on a
            // timer thread about 100 ms later, outside this call.
            if (option == DisconnectOptions.TERMINATE) {
                if (ShutdownTimer == null) {
                    ShutdownTimer = new System.Timers.Timer(100);
                    ShutdownTimer.Elapsed += OnShutdownEvent;
                    ShutdownTimer.AutoReset = false;
                }
                ShutdownTimer.Start();
                logger.Info("Starting terminating timer {0}",device?.SerialNumber);
            }
            return result;
        }

        /// <summary>
        /// A result of 0 is given both when nothing is available and when there is no device.
        /// </summary>
        public long GetAvailableBytes() {
            if (device != null) {
                return device.GetAvailableBytes();
            }
            logger.Error("Device is uninitialized");
            return 0L;
        }
        
        public Packet ReadPacket() {
            // Each read restarts the watchdog countdown, even when there is no device.
            ResetWatchDog();
            if (device != null) {
                // A client that reads after being disconnected, for example by the watchdog, gets
                // its connection restored before the packet is fetched.
                if (device.Status.Connection == ConnectionStatus.DISCONNECTED) {
                    RestoreConnection();
                }
                return device.ReadPacket();
            }
            else {
                logger.Error("Device is uninitialized");
                return new Packet();
            }
        }

        /// <summary>
        /// Same watchdog and reconnect handling as ReadPacket.
        /// </summary>
        public Packet ReadSuperPacket() {
            ResetWatchDog();
            if (device != null) {
                if (device.Status.Connection == ConnectionStatus.DISCONNECTED) {
                    RestoreConnection();
                }
                return device.ReadSuperPacket();
            }
            else {
                logger.Error("Device is uninitialized");
                return new Packet();
            }
        }

        /// <summary>
        /// Reverses a CONTINUE disconnect: marks the device CONNECTED, announces the change,
        /// reopens the storage reader with false and restarts the watchdog. Once ShutdownTimer
        /// exists, the process exit is already scheduled, so nothing is restored.
        /// </summary>
        private void RestoreConnection()
        {
            if (ShutdownTimer != null)
            {
                logger.Warn("Reading packet while client was disconnected. Connection is not restored as the server is to be TERMINATED");
            }
            else {
                logger.Warn("Reading packet while client was disconnected, restoring connection state");
                device.Status.Connection = ConnectionStatus.CONNECTED;
                device.OnStatusChanged();
                device.Storage?.OpenReader(false);
                CreateWatchDog();
            }
        }

        public RESULT WritePacket(Packet p) {
            RESULT result = RESULT.FAILED;
            if (device != null) {
                result = device.WritePacket(p);
            }
            else {
                logger.Error("Device is uninitialized");
            }
            return result;
        }

        public RESULT WriteChar(sbyte character, bool checkbusy) {
            RESULT result = RESULT.FAILED;
            if (device != null) {
                result = device.WriteChar(character, checkbusy);
            }
            else {
                logger.Error("Device is uninitialized");
            }
            return result;
        }

        public RESULT LoadFile(string filename) {
            RESULT result = RESULT.FAILED;
            if (device != null) {
                result = device.LoadFile(filename);
            }
            else {
                logger.Error("Device is uninitialized");
            }
            return result;
        }

        public RESULT DeleteFile(string filename) {
            RESULT result = RESULT.FAILED;
            if (device != null) {
                result = device.DeleteFile(filename);
            }
            else {
                logger.Error("Device is uninitialized");
            }
            return result;
        }

        public RESULT UploadFile(string filename, byte[] data) {
            RESULT result = RESULT.FAILED;
            if (device != null) {
                result = device.UploadFile(filename,data);
            }
            else {
                logger.Error("Device is uninitialized");
            }
            return result;
        }

        public DeviceRecord GetDeviceRecord() {
            if (device != null) {
                return device.GetDeviceRecord();
            }
            else {
                logger.Error("Device is uninitialized");
                // With no device, a default-constructed record is returned rather than null; the
                // two getters below do the same.
                return new DeviceRecord();
            }
        }

        public DeviceSettings GetDeviceSettings() {
            if (device != null) {
                return device.GetDeviceSettings();
            }
            else {
                logger.Error("Device is uninitalised");
                return new DeviceSettings();
            }
        }

        public CalibrationData GetCalibrationData() {
            if (device != null) {
                return device.GetCalibrationData();
            }
            else {
                logger.Error("Device is uninitialized");
                return new CalibrationData();
            }
        }

        public RESULT SetCalibrationData(CalibrationData data, bool ApplyToDevice) {
            RESULT result = RESULT.FAILED;
            if (device != null) {
                result = device.SetCalibrationData(data, ApplyToDevice);
            }
            else {
                logger.Error("Device is uninitialized");
            }
            return result;
        }

        /// <summary>
        /// Sends one status to the DataServerManager, making up to 10 attempts. A failed attempt is
        /// logged and followed by a 50 ms sleep. If the manager stays unreachable, the loop runs
        /// retry 0 to 9 and gives up after about 500 ms of sleeps plus connect time, and the caller
        /// is not told.
        /// </summary>
        private void SendStatusUpdate(DeviceStatusEventArgs e) {
            Boolean tryagain = true;
            int retry = 0;
            while (tryagain && retry < 10) {
                try {
                    using (TTransport transport = new TSocket(Config.DSMServer, Config.DSMPort)) {
                        using (TProtocol protocol = new TBinaryProtocol(transport)) {
                            using (DataServerManagerService.Client client = new DataServerManagerService.Client(protocol)) {
                                transport.Open();
                                // The finally closes the transport whether SetDeviceStatus
                                // succeeds or throws; a throw still reaches the outer catch and
                                // another attempt.
                                try {
                                    client.SetDeviceStatus(e.SerialNumber, e.DeviceStatus);
                                    tryagain = false;
                                }
                                finally {
                                    transport.Close();
                                }
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    logger.Fatal(ex, "Exception while connecting to DataServerManager. Retry={0}", retry);
                    System.Threading.Thread.Sleep(50);
                }
                retry++;
            }
        }

        /// <summary>
        /// The send runs on a task, so the code raising the event does not wait on network retries.
        /// Continuing from the previous task keeps updates in order, and SendStatusUpdate catches
        /// its own exceptions, so one failed send does not break the chain.
        /// </summary>
        private void OnStatusChanged(object sender, DeviceStatusEventArgs e) {
            if (StatusUpdateTask == null) {
                StatusUpdateTask = Task.Factory.StartNew(() => SendStatusUpdate(e));
            }
            else {
                StatusUpdateTask = StatusUpdateTask.ContinueWith(antecedent => SendStatusUpdate(e));
            }
        }

        /// <summary>
        /// Unlike status updates, each measurement notice gets its own independent task, so two
        /// notices have no guaranteed order relative to each other. Retries follow
        /// SendStatusUpdate: up to 10 attempts, 50 ms apart after a failure.
        /// </summary>
        private static void OnMeasurementAdded(object sender, MeasurementAddedEventArgs e) {
            logger.Info("OnMeasurementAdded {0}-{1}-{2}",e.SerialNumber,e.FileName,e.Id.ToString());
            Task.Factory.StartNew(() =>
            {
                var retry = 0;
                var tryagain = true;
                while (tryagain && retry < 10) {
                    try {
                        using (TTransport transport = new TSocket(Config.DSMServer, Config.DSMPort)) {
                            using (TProtocol protocol = new TBinaryProtocol(transport)) {
                                using (DataServerManagerService.Client client = new DataServerManagerService.Client(protocol)) {
                                    transport.Open();
                                    try {
                                        client.MeasurementAdded(e.SerialNumber, e.FileName, e.Id);
                                        tryagain = false;
                                    }
                                    finally {
                                        transport.Close();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex) {
                        logger.Fatal(ex, "Exception while connecting to DataServerManager. Retry={0}", retry);
                        System.Threading.Thread.Sleep(50);
                    }
                    retry++;
                }
            });
        }
        internal Boolean IsDataSecureDevice() {
            return device.Processor.Config.DataSecureSn != "";
        }
        /// <summary>
        /// Runs on a timer thread 60 s after the last start or restart. It disconnects with
        /// CONTINUE, not TERMINATE, so a later read can restore the connection.
        /// </summary>
        private void OnWatchDogEvent(object sender, ElapsedEventArgs e) {
            logger.Info("OnWatchDogEvent");
            Disconnect(DisconnectOptions.CONTINUE);
        }
        /// <summary>
        /// Ends the process with exit code 1 once the 100 ms delay set by a TERMINATE disconnect
        /// has passed.
        /// </summary>
        private void OnShutdownEvent(object sender, ElapsedEventArgs e) {
            Environment.Exit(1);
        }
        /// <summary>
        /// Stop followed by Start begins a fresh 60 s interval; nothing happens when no watchdog
        /// exists, which is the case before a connect or after Disconnect.
        /// </summary>
        private void ResetWatchDog() {
            if (WatchDog != null) {
                WatchDog.Stop();
                WatchDog.Start();
            }
        }

        /// <summary>
        /// This and the following pass-through calls need a settings call to have created the
        /// device first.
        /// </summary>
        public RESULT RunMethod() {
            return device.RunMethod();
        }
        public RESULT SetDeviceDisplaySerial(string displaySerial) {
            device.DisplaySerialNumber = displaySerial;
            return RESULT.OK;
        }

        public RESULT RunRecovery() {
            return device.RunRecovery();
        }

        public RESULT SetFileAppendix(string Appendix) {
            return device.SetFileAppendix( Appendix);
        }

        public RESULT SetMeasProject(string Project) {
            return device.SetMeasProject(Project);
        }
    }
}
