using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using NLog;
using Thrift.Protocol;
using Thrift.Transport;
using ThriftDataServer;
using ThriftDataServerManager;

namespace EvnoTix
{
    /// <summary>
    /// One DataServer.exe process serving one device on DeviceInfo.DataServerPort, started from
    /// this program's folder, and the calls the manager makes on it. Each call opens its own
    /// connection to the DataServer.
    /// </summary>
    class DataServerProcess
    {
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        // How long a started DataServer may take before it listens on its port.
        private const int StartTimeout = 30000;

        private readonly object ClientLock = new object();
        private Process process;
        private USBDeviceSettings usbSettings;
        private DataSecureDeviceSettings dataSecureSettings;

        public DeviceStatus Status;
        public DeviceInfo DeviceInfo;
        public string SerialNumberInternal;
        public bool DataSecureDevice;
        public int PID;

        // The last temperature this device reported, and the temperature of the device it takes
        // its temperature from.
        public double TempDeviceSend;
        public double TempToSend;

        public DataServerProcess(DeviceInfo deviceInfo, USBDeviceSettings settings)
        {
            DeviceInfo = deviceInfo;
            SerialNumberInternal = settings.SerialNumberInternal;
            DataSecureDevice = false;
            Status = new DeviceStatus() { Connection = ConnectionStatus.DISCONNECTED, Measuring = false, IsBatchMode = false };
            if (Start())
            {
                SendUSBDeviceSettings(settings);
                SendDisplaySerial();
            }
        }

        public DataServerProcess(DeviceInfo deviceInfo, DataSecureDeviceSettings settings)
        {
            DeviceInfo = deviceInfo;
            // A DataSecure device is known by its serial number on the box.
            SerialNumberInternal = settings.SerialNumber;
            DataSecureDevice = true;
            Status = new DeviceStatus() { Connection = ConnectionStatus.DISCONNECTED, Measuring = false, IsBatchMode = false };
            if (Start())
            {
                SendDataSecureDeviceSettings(settings);
                SendDisplaySerial();
            }
        }

        /// <summary>
        /// Starts "DataServer.exe port serial" and waits until it listens on its port.
        /// </summary>
        private bool Start()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(folder, "DataServer.exe"), DeviceInfo.DataServerPort + " " + DeviceInfo.SerialNumber)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                WorkingDirectory = folder
            };
            try
            {
                process = Process.Start(startInfo);
                PID = process.Id;
                logger.Info("Started DataServer for {0} on port {1}, PID {2}", DeviceInfo.SerialNumber, DeviceInfo.DataServerPort, PID);

                Stopwatch sw = Stopwatch.StartNew();
                while (sw.ElapsedMilliseconds < StartTimeout)
                {
                    if (process.HasExited)
                    {
                        logger.Error("DataServer for {0} ended with exit code {1}", DeviceInfo.SerialNumber, process.ExitCode);
                        return false;
                    }
                    using (TSocket socket = new TSocket(DeviceInfo.DataServerIP, DeviceInfo.DataServerPort))
                    {
                        try
                        {
                            socket.Open();
                            return true;
                        }
                        catch (TTransportException)
                        {
                            Thread.Sleep(100);
                        }
                    }
                }
                logger.Error("DataServer for {0} does not listen on port {1}", DeviceInfo.SerialNumber, DeviceInfo.DataServerPort);
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception starting the DataServer for {0}", DeviceInfo.SerialNumber);
            }
            return false;
        }

        private RESULT Call(string name, Func<DataServerService.Client, RESULT> call)
        {
            lock (ClientLock)
            {
                try
                {
                    using (TTransport transport = new TSocket(DeviceInfo.DataServerIP, DeviceInfo.DataServerPort))
                    using (TProtocol protocol = new TBinaryProtocol(transport))
                    using (DataServerService.Client client = new DataServerService.Client(protocol))
                    {
                        transport.Open();
                        RESULT result = call(client);
                        transport.Close();
                        return result;
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e, "{0} failed on the DataServer of {1}", name, DeviceInfo.SerialNumber);
                    return RESULT.FAILED;
                }
            }
        }

        public RESULT SendUSBDeviceSettings(USBDeviceSettings settings)
        {
            usbSettings = settings;
            return Call("SetUSBDeviceSettings", client => client.SetUSBDeviceSettings(settings));
        }

        public RESULT SendDataSecureDeviceSettings(DataSecureDeviceSettings settings)
        {
            dataSecureSettings = settings;
            return Call("SetDataSecureSettings", client => client.SetDataSecureSettings(settings));
        }

        public RESULT PreConnect()
        {
            return Call("PreConnect", client => client.PreConnect());
        }

        public RESULT RunMethod()
        {
            return Call("RunMethod", client => client.RunMethod());
        }

        public RESULT SendDeviceDisplaySerial(string displaySerial)
        {
            return Call("SetDeviceDisplaySerial", client => client.SetDeviceDisplaySerial(displaySerial));
        }

        /// <summary>
        /// Gives a DataServer that has its settings the device's display name, when it has one.
        /// </summary>
        private void SendDisplaySerial()
        {
            if (!string.IsNullOrEmpty(DeviceInfo.DisplaySerialNumber))
            {
                SendDeviceDisplaySerial(DeviceInfo.DisplaySerialNumber);
            }
        }

        /// <summary>
        /// Loads a stored file into the DataServer under the given project and file appendix.
        /// </summary>
        public RESULT LoadFile(string filename, string project, string appendix)
        {
            return Call("LoadFile", client =>
            {
                client.SetMeasProject(project);
                client.SetFileAppendix(appendix);
                return client.LoadFile(filename);
            });
        }

        /// <summary>
        /// Hands a temperature to the running measurement as an update packet (UpdateInfo), which
        /// the DataServer stores with the measurement: metadata "Temperature t" = time.
        /// </summary>
        public RESULT SendNewTempToDevice(double temp)
        {
            UpdateInfo info = new UpdateInfo
            {
                DateTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                UpdInfo = string.Format(CultureInfo.InvariantCulture, "Temperature {0}", temp)
            };
            using (MemoryStream memory = new MemoryStream())
            using (TStreamTransport transport = new TStreamTransport(memory, memory))
            using (TProtocol protocol = new TBinaryProtocol(transport))
            {
                info.Write(protocol);
                Packet packet = new Packet { Id = (int)DataServer.PacketID.UPDATE_PACKET, Data = memory.ToArray() };
                return Call("WritePacket", client => client.WritePacket(packet));
            }
        }

        /// <summary>
        /// Ends the DataServer: a terminating disconnect, and the process is killed if it has not
        /// ended 5 s later.
        /// </summary>
        public void Shutdown()
        {
            logger.Info("Shutdown DataServer of {0}", DeviceInfo.SerialNumber);
            Call("Disconnect", client => client.Disconnect(DisconnectOptions.TERMINATE));
            try
            {
                if (process != null && !process.WaitForExit(5000))
                {
                    logger.Warn("DataServer of {0} did not end, kill it", DeviceInfo.SerialNumber);
                    process.Kill();
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception ending the DataServer of {0}", DeviceInfo.SerialNumber);
            }
        }

        /// <summary>
        /// Ends the DataServer and starts a new one on the given port with the same settings.
        /// </summary>
        public bool Restart(int port)
        {
            Shutdown();
            DeviceInfo.DataServerPort = port;
            Status = new DeviceStatus() { Connection = ConnectionStatus.DISCONNECTED, Measuring = false, IsBatchMode = false };
            if (!Start())
            {
                return false;
            }
            RESULT result = DataSecureDevice ? SendDataSecureDeviceSettings(dataSecureSettings) : SendUSBDeviceSettings(usbSettings);
            SendDisplaySerial();
            return result == RESULT.OK;
        }
    }
}
