/*
 * Serves a Thrift device-manager service. It keeps one DataServerProcess per device serial number
 * in DataServers, fed by USB scans that OnUSBDeviceChange starts and by a repeating poll of
 * registered DataSecure units, and it shuts these processes down when their devices vanish.
 * Listener ports registered in DataClients receive device-added, removed, status and measurement
 * callbacks, each sent from a background task with retries; a listener that fails every retry is
 * dropped. UpdateDeviceInfoList rebuilds the device snapshot under a lock and refreshes the form's
 * two list views. Separate timers ping listeners, keep the machine awake while measuring, and end
 * the process after a shutdown request.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using NLog;
using ThriftDataServer;
using ThriftDataServerManager;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Thrift;
using Thrift.Server;
using Thrift.Protocol;
using Thrift.Transport;
using System.Runtime.InteropServices;

namespace EvnoTix
{
    /// <summary>
    /// Thrift service handler. DataServers and DataClients are concurrent dictionaries because
    /// timer callbacks, Parallel.ForEach bodies and notification tasks read and change them while
    /// incoming service calls do the same.
    /// </summary>
    class DataServerManagerHandler : DataServerManagerService.Iface, ThriftDataServerManager.DataServerManagerService.ISync

        {
            private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
            /// <summary>
            /// Snapshot of the devices whose connection is not CONNECTED. UpdateDeviceInfoList
            /// rebuilds it and GetDevices copies it out, both only while holding
            /// DeviceInfoListLock.
            /// </summary>
            private List<ThriftDataServerManager.DeviceInfo> DeviceInfoList;
            /// <summary>
            /// The lock is static, so every handler instance shares it even though each instance
            /// has its own list.
            /// </summary>
            private static readonly object DeviceInfoListLock = new object();
            /// <summary>
            /// DataSecure units keyed by serial number. While this map is non-empty, each scan
            /// rearms GetDevicesTimer. GetSettings falls back to an empty IP for any serial not in
            /// it.
            /// </summary>
            private Dictionary<string, DataSecure> DataSecures;
            /// <summary>
            /// Temperature link settings keyed by serial number; each is subscribed to onSendTemp
            /// when it is first added.
            /// </summary>
            private Dictionary<string, DataServerManager.DeviceTempSetting> DeviceTempSettings;
            private readonly DataFileIndexer Indexer;
            private ChannelNamer ChannelNamer;
            /// <summary>
            /// Serial numbers that already have a status broadcast queued or running.
            /// NotifyListenersDeviceStatusChanged uses it so that one serial never has two
            /// broadcasts in flight.
            /// </summary>
            private ConcurrentDictionary<string, DataClientNotification> StatusUpdateNotifyList;
            /// <summary>
            /// Filled by the USB helper classes through ref. RemoveDeviceFromList removes entries
            /// from it by internal serial number.
            /// </summary>
            private ConcurrentDictionary<string, ThriftDataServer.USBDeviceSettings> USBDevices;
            /// <summary>
            /// The running data server processes, keyed by the serial number each device is listed
            /// under.
            /// </summary>
            private ConcurrentDictionary<string, DataServerProcess> DataServers;
            /// <summary>
            /// Listener connections, keyed by the TCP port the listener passed to RegisterAsClient.
            /// </summary>
            private ConcurrentDictionary<int, DataClientInfo> DataClients;
            private Form1 form;
            /// <summary>
            /// Scan tasks are kept so that FindUSBDevices can wait for a running scan before it
            /// starts the next one. RemoveDevice also waits on AddDeviceTask.
            /// </summary>
            private Task ftdiTask;
            private Task atmelTask;
            private Task libUSBTask;
            private Task startDataServersTask;
            private Task AddDeviceTask;
            private System.Timers.Timer ShutdownTimer;
            private System.Timers.Timer GetDevicesTimer;
            private System.Timers.Timer KeepAwakeTimer;
            private System.Timers.Timer DSClientAwakeTimer;
            /// <summary>
            /// Set when an attach arrives while AddDeviceTask is still running. AddDevice checks it
            /// at its end and then rescans every vendor once.
            /// </summary>
            bool AddDevicePending;
            /// <summary>
            /// Counter for dummy devices. CreateDummyDevice reads it for rack and slot and then
            /// increments it.
            /// </summary>
            public int DummyId { get; private set; }

            /// <summary>
            /// Flag values for SetThreadExecutionState; this class passes only ES_CONTINUOUS and
            /// ES_SYSTEM_REQUIRED.
            /// </summary>
            [FlagsAttribute]
            public enum EXECUTION_STATE : uint
            {
                ES_AWAYMODE_REQUIRED = 0x00000040,
                ES_CONTINUOUS = 0x80000000,
                ES_DISPLAY_REQUIRED = 0x00000002,
                ES_SYSTEM_REQUIRED = 0x00000001

            }

            /// <summary>
            /// IsFTDIDriverInstalled uses this together with FreeLibrary to test whether the driver
            /// DLL can be loaded.
            /// </summary>
            [DllImport("Kernel32")]
            private static extern IntPtr LoadLibrary(string dllToLoad);

            [DllImport("Kernel32")]
            private static extern bool FreeLibrary(IntPtr hLibModule);


            [DllImport("Kernel32")]
            private static extern uint SetThreadExecutionState(
                EXECUTION_STATE esFlags);

            /// <summary>
            /// Read and written only through SetStatusPar and GetStatusPar; it stays -1 until a
            /// caller sets it.
            /// </summary>
            int statuspar = -1;
            /// <summary>
            /// Builds the empty maps and the timers. GetDevicesTimer is created one-shot and not
            /// started, so its first run comes from adding a DataSecure. The keep-awake timer and
            /// the listener ping timer start at once and fire every 45 s and every 25 s.
            /// </summary>
            public DataServerManagerHandler(Form1 form)
            {
                this.form = form;
                DeviceInfoList = new List<ThriftDataServerManager.DeviceInfo>(); ;
                DataSecures = new Dictionary<string, DataSecure>();
                DeviceTempSettings = new Dictionary<string, DataServerManager.DeviceTempSetting>();
                StatusUpdateNotifyList = new ConcurrentDictionary<string, DataClientNotification>();
                USBDevices = new ConcurrentDictionary<string, ThriftDataServer.USBDeviceSettings>();
                DataServers = new ConcurrentDictionary<string, DataServerProcess>();
                DataClients = new ConcurrentDictionary<int, DataClientInfo>();
                ChannelNamer = new ChannelNamer();
                // Renaming channels pushes the new display names to running data servers through
                // OnChannelNamesChanged.
                ChannelNamer.Changed += OnChannelNamesChanged;

                // Get devices timer
                GetDevicesTimer = new System.Timers.Timer(5000);
                GetDevicesTimer.Elapsed += OnGetDevicesEvent;
                // One-shot, so a slow scan cannot overlap the next one. OnGetDevicesEvent rearms
                // the timer after each scan while DataSecures is non-empty.
                GetDevicesTimer.AutoReset = false;

                // KeepAwake timer
                KeepAwakeTimer = new System.Timers.Timer(45000);
                KeepAwakeTimer.Elapsed += OnKeepAwakeEvent;
                KeepAwakeTimer.AutoReset = true;
                KeepAwakeTimer.Enabled = true;


                // DataClient keep-alive timer
                DSClientAwakeTimer = new System.Timers.Timer(25000);
                DSClientAwakeTimer.Elapsed += OnDSClientAwakeTimer;
                DSClientAwakeTimer.AutoReset = true;
                DSClientAwakeTimer.Enabled = true;

                AddDevicePending = false;

                DummyId = 0;
                Indexer = new DataFileIndexer();
            }
            /// <summary>
            /// Pings every listener in parallel, opening its transport first if it is closed, with
            /// up to three attempts 50 ms apart. Unlike the notify methods, a listener that fails
            /// all three attempts is only logged and stays registered.
            /// </summary>
            private void OnDSClientAwakeTimer(Object source, ElapsedEventArgs e)
            {
                Parallel.ForEach(DataClients, item =>
                {
                    DataClientInfo client = item.Value;
                    bool succes = false;
                    for (int count = 0; count < 3; count++)
                    {
                        try
                        {
                            if (!client.transport.IsOpen)
                            {
                                client.transport.Open();
                            }
                            client.client.KeepAlive();
                            succes = true;
                            // Setting the counter to 3 ends the retry loop after the first
                            // successful call.
                            count = 3;
                        }
                        catch (Exception)
                        {
                            System.Threading.Thread.Sleep(50);
                        }
                    }
                    if (!succes)
                    {
                        logger.Fatal("OnDSClientAwakeTimer: Listener {0} after 3 tries with no success, most likely incompatible version", item.Key);
                    }
                });
            }
        /// <summary>
        /// Form controls may only be changed on the UI thread, so a call arriving on a service
        /// thread goes through Invoke, which waits until the change is done.
        /// </summary>
        public void ShowGUI(bool show)
        {
            if (form.InvokeRequired)
            {
                MethodInvoker showInvoker = () =>
                {
                    form.ShowInTaskbar = show;
                    form.Visible = show;
                };
                form.Invoke(showInvoker);
            }
            else
            {
                form.ShowInTaskbar = show;
                form.Visible = show;
            }

        }

        /// <summary>
        /// Adds a local test device that has no hardware. The free port doubles as the serial
        /// suffix: port 51234 gives serial Z51234. The slot comes from DummyId % 8 + 1 and so runs
        /// 1 to 8; DummyId 9 gives slot 2 and rack 9.
        /// </summary>
        public void CreateDummyDevice()
        {
            int dsport = GetNewDataServerPort();
            string serialnumber = "Z" + dsport;
            ThriftDataServerManager.DeviceInfo device = new ThriftDataServerManager.DeviceInfo()
            {
                DataServerIP = "127.0.0.1",
                DataServerPort = dsport,
                DriverType = Shared.TDeviceDriver.Ddr_UsbDummy,
                SerialNumber = serialnumber,
                SerialNumberPIP = serialnumber,
                RackId = (int)Math.Floor((decimal)DummyId),
                SlotId = (DummyId % 8) + 1
            };
            DummyId++;

            ThriftDataServer.USBDeviceSettings settings = new ThriftDataServer.USBDeviceSettings()
            {
                DriverType = Shared.TDeviceDriver.Ddr_UsbDummy,
                SerialNumber = serialnumber,
                SerialNumberInternal = serialnumber

            };

            // Listeners are told from a background task, so this call does not wait on their
            // retries.
            DataServers.TryAdd(serialnumber, new DataServerProcess(device, settings));
            Task.Factory.StartNew(() =>
            {
                NotifyListenersDeviceAdded(device, GetDeviceStatus(serialnumber));
            });

            UpdateDeviceInfoList();


        }

        /// <summary>
        /// A repeated serial only replaces the temperature info of the existing setting, so the
        /// SendTemp handler stays subscribed once.
        /// </summary>
        public void AddDeviceTempInfo(string serialnumber, ThriftDataServerManager.DeviceTempInfo tempinfo)
        {
            if (DeviceTempSettings.ContainsKey(serialnumber))
            {
                logger.Warn("DeviceTempSetting with sn {0} was already added before, update the settings", serialnumber);
                DeviceTempSettings[serialnumber].deviceTempInfo = tempinfo;
            }
            else
            {
                DataServerManager.DeviceTempSetting tSetting = new DataServerManager.DeviceTempSetting(tempinfo);
                tSetting.SerialNumber = serialnumber;
                tSetting.SendTemp += onSendTemp;
                DeviceTempSettings.Add(serialnumber, tSetting);
            }
        }

        /// <summary>
        /// Handler for SendTemp from a DeviceTempSetting. The value reaches the device only when a
        /// data server exists for that serial and that server is measuring; otherwise the value is
        /// dropped.
        /// </summary>
        internal void onSendTemp(Object source, SendTempEventArgs e)
        {
            if (DataServers.ContainsKey(e.SerialNumber))
            {
                GetDeviceStatus(e.SerialNumber);
                if (DataServers[e.SerialNumber].Status.Measuring)
                {
                    DataServers[e.SerialNumber].SendNewTempToDevice(e.TempValue);
                }
            }
        }
        /// <summary>
        /// A new unit triggers a scan at once, on the calling thread, instead of waiting for the
        /// timer; that scan starts the data servers for the unit's devices and rearms the timer. A
        /// repeated serial only swaps the settings and waits for the next scheduled scan.
        /// </summary>
        public void AddDataSecure(ThriftDataServerManager.DataSecureSettings settings)
        {
            logger.Info("AddDataSecure {0} ip={1}", settings.SerialNumber, settings.IP);
            if (DataSecures.ContainsKey(settings.SerialNumber))
            {
                logger.Warn("DataSecure with sn {0} was already added before, update the settings", settings.SerialNumber);
                DataSecures[settings.SerialNumber].Settings = settings;
            }
            else
            {
                DataSecure ds = new DataSecure(settings);
                DataSecures.Add(settings.SerialNumber, ds);
                // Stopping first cancels a pending tick, so the next timed scan is counted from
                // the end of this one.
                GetDevicesTimer.Stop();
                OnGetDevicesEvent(null, null);
            }
        }

        public void UpdateFileStruct(bool RootOnly)
        {
            Indexer.UpdateFileStruct(RootOnly);
        }

        /// <summary>
        /// Disposes the unit and forgets it, then rescans at once so that
        /// RemoveDataServersWithoutDevice shuts down the data servers of its devices. Once no units
        /// are left, the timer stays stopped and polling ends.
        /// </summary>
        public void RemoveDataSecure(string serialnumber)
        {
            logger.Info("RemoveDataSecure {0}", serialnumber);
            if (DataSecures.ContainsKey(serialnumber))
            {
                DataSecures[serialnumber].Dispose();
                DataSecures.Remove(serialnumber);
                GetDevicesTimer.Stop();
                OnGetDevicesEvent(null, null);
            }
            if (DataSecures.Count == 0)
            {
                GetDevicesTimer.Stop();
            }
        }

        /// <summary>
        /// An unknown serial gets a new empty info object, not null.
        /// </summary>
        public ThriftDataServerManager.DataSecureInfo GetDataSecureInfo(string serialnumber)
        {
            ThriftDataServerManager.DataSecureInfo info;
            if (DataSecures.ContainsKey(serialnumber))
            {
                info = DataSecures[serialnumber].GetDataSecureInfo();
            }
            else
            {
                logger.Warn("Unknown datasecure");
                info = new ThriftDataServerManager.DataSecureInfo();
            }
            return info;
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while
        /// UpdateDeviceInfoList rebuilds the shared list. Devices with CONNECTED status are not in
        /// it; GetAllDevices includes those too.
        /// </summary>
        public List<ThriftDataServerManager.DeviceInfo> GetDevices()
        {
            List<ThriftDataServerManager.DeviceInfo> DeviceInfoListCopy;
            lock (DeviceInfoListLock)
            {
                DeviceInfoListCopy = new List<ThriftDataServerManager.DeviceInfo>(DeviceInfoList);
            }
            return DeviceInfoListCopy;
        }

        /// <summary>
        /// Reads DataServers directly, so it includes every running data server whatever its
        /// connection status.
        /// </summary>
        public List<ThriftDataServerManager.DeviceInfo> GetAllDevices()
        {
            List<ThriftDataServerManager.DeviceInfo> DeviceInfoListCopy = new List<ThriftDataServerManager.DeviceInfo>();
            foreach (var dataserver in DataServers)
            {
                DeviceInfoListCopy.Add(dataserver.Value.DeviceInfo);
            }
            return DeviceInfoListCopy;
        }

        public string GetMeasurementPath()
        {
            return DataServer.Config.MeasurementsPath;
        }

        /// <summary>
        /// Reads the status once and pushes it to every listener in parallel, with up to ten
        /// attempts 50 ms apart for each listener. A listener that fails all ten attempts is
        /// deregistered. The ping timer is paused during the broadcast and restarted afterwards.
        /// </summary>
        private void SendListenersDeviceStatusChanged(string serialnumber)
        {
            ThriftDataServerManager.DeviceStatus deviceStatus = GetDeviceStatus(serialnumber);
            DSClientAwakeTimer.Stop();
            Parallel.ForEach(DataClients, item =>
            {
                DataClientInfo client = item.Value;
                bool succes = false;
                for (int count = 0; count < 10; count++)
                {
                    try
                    {
                        if (!client.transport.IsOpen)
                        {
                            client.transport.Open();
                        }
                        client.client.SetDeviceStatus(serialnumber, deviceStatus);
                        succes = true;
                        count = 10;
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "SendListenersDeviceStatusChanged error");
                        System.Threading.Thread.Sleep(50);
                    }
                }
                if (!succes)
                {
                    logger.Fatal("SendListenersDeviceStatusChanged: Removing listener {0} after 10 tries with no success", item.Key);
                    DeRegisterAsClient(item.Key);

                }
            });
            DSClientAwakeTimer.Start();

        }

        /// <summary>
        /// Coalesces status broadcasts per serial: while one is queued or running, later calls for
        /// the same serial start nothing. The entry is removed in finally, so a broadcast that
        /// fails does not block later ones.
        /// </summary>
        private void NotifyListenersDeviceStatusChanged(string serialnumber)
        {
            // if no notification in queue
            if (!StatusUpdateNotifyList.ContainsKey(serialnumber))
            {
                DataClientNotification notification = new DataClientNotification();
                StatusUpdateNotifyList.TryAdd(serialnumber, notification);

                notification.notifyTask = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // for each listener

                        SendListenersDeviceStatusChanged(serialnumber);


                    }
                    finally
                    {
                        // remove measurement from notify list
                        DataClientNotification toRemove;
                        StatusUpdateNotifyList.TryRemove(serialnumber, out toRemove);
                    }
                });
            }
        }

        /// <summary>
        /// Uses the same ten-attempt rule as the status broadcast; a listener that never accepts
        /// the call loses its registration.
        /// </summary>
        private void NotifyListenersMeasurementAdded(string serialnumber, string fileName, int id)
        {
            DSClientAwakeTimer.Stop();
            Parallel.ForEach(DataClients, item =>
            {
                // measurement added, only once, no need to notify again
                bool succes = false;
                DataClientInfo client = item.Value;
                for (int count = 0; count < 10; count++)
                {
                    try
                    {
                        if (!client.transport.IsOpen)
                        {
                            client.transport.Open();
                        }

                        client.client.MeasurementAdded(serialnumber, fileName, id);
                        succes = true;
                        count = 10;
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "NotifyListenersMeasurementAdded exception");
                        System.Threading.Thread.Sleep(50);
                    }
                }
                if (!succes)
                {
                    logger.Fatal("NotifyListenersMeasurementAdded: Removing listener {0} after 10 tries with no success", item.Key);
                    DeRegisterAsClient(item.Key);
                }
            });
            DSClientAwakeTimer.Start();



        }

        /// <summary>
        /// Runs inside a background task whenever a data server is added. The status passed in was
        /// read before the task began sending.
        /// </summary>
        private void NotifyListenersDeviceAdded(ThriftDataServerManager.DeviceInfo deviceInfo, ThriftDataServerManager.DeviceStatus deviceStatus)
        {
            DSClientAwakeTimer.Stop();
            Parallel.ForEach(DataClients, item =>
            {
                bool succes = false;
                DataClientInfo client = item.Value;
                for (int count = 0; count < 10; count++)
                {
                    try
                    {
                        if (!client.transport.IsOpen)
                        {
                            client.transport.Open();
                        }

                        client.client.DeviceAdded(deviceInfo, deviceStatus);
                        succes = true;
                        count = 10;
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "NotifyListenersDeviceAdded exception");
                        System.Threading.Thread.Sleep(50);
                    }
                }
                if (!succes)
                {
                    logger.Fatal("NotifyListenersDeviceAdded: Removing listener {0} after 10 tries with no success", item.Key);
                    DeRegisterAsClient(item.Key);
                }
            });
            DSClientAwakeTimer.Start();

        }

        // Remove the device from all listeners
        private void NotifyListenersDeviceRemoved(string serialNumber)
        {
            DSClientAwakeTimer.Stop();
            Parallel.ForEach(DataClients, item =>
            {
                bool succes = false;
                DataClientInfo client = item.Value;
                for (int count = 0; count < 10; count++)
                {
                    try
                    {
                        if (!client.transport.IsOpen)
                        {
                            client.transport.Open();
                        }

                        client.client.DeviceRemoved(serialNumber);
                        succes = true;
                        count = 10;
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "NotifyListenersDeviceRemoved exception");
                        System.Threading.Thread.Sleep(50);
                    }
                }
                if (!succes)
                {
                    logger.Fatal("NotifyListenersDeviceRemoved: Removing listener {0} after 10 tries with no success", item.Key);
                    DeRegisterAsClient(item.Key);
                }
            });
            DSClientAwakeTimer.Start();

        }

        /// <summary>
        /// Status report coming from a data server. The device is looked up in listView1 on the UI
        /// thread, so a serial that has no row there is only logged. TERMINATED removes the server
        /// and its row. Any other status copies each changed field into the stored status and
        /// refreshes the view or the device list; listeners are then notified every time, even when
        /// nothing changed.
        /// </summary>
        public void SetDeviceStatus(string serialnumber, DeviceStatus status)
        {
            try
            {
                ListViewItem row = null;
                form.listView1.Invoke(new Action(() =>
                {
                    row = form.listView1.FindItemWithText(serialnumber);
                }));
                if (row != null && serialnumber.Length > 0)
                {

                    if (status.Connection == ConnectionStatus.TERMINATED)
                    {
                        if (DataServers.ContainsKey(serialnumber))
                        {
                            DataServerProcess toRemove;
                            DataServers.TryRemove(serialnumber, out toRemove);
                            row.Remove();
                            UpdateDeviceInfoList();
                        }
                    }
                    else
                    {
                        //check if measurement status is changed, then update the icon in server manager
                        if (DataServers[serialnumber].Status.Measuring != status.Measuring)
                        {
                            DataServers[serialnumber].Status.Measuring = status.Measuring;
                            UpdateUI();
                        }
                        // A connection change alters which devices GetDevices reports, so the
                        // whole device list is rebuilt, not just the view.
                        if (DataServers[serialnumber].Status.Connection != status.Connection)
                        {
                            DataServers[serialnumber].Status.Connection = status.Connection;
                            UpdateDeviceInfoList();
                        }
                        if (DataServers[serialnumber].Status.IsBatchMode != status.IsBatchMode)
                        {
                            DataServers[serialnumber].Status.IsBatchMode = status.IsBatchMode;
                            UpdateDeviceInfoList();
                        }
                        NotifyListenersDeviceStatusChanged(serialnumber);
                    }
                }
                else
                {
                    logger.Warn("SetDeviceStatus Device with serialnumber {0} is not present in the device list", serialnumber);
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and swallowed, so the caller never receives an error from
                // this call.
                logger.Error(e, "Exception in SetDeviceStatus:");
            }
        }

        /// <summary>
        /// Returns at once; listeners are told from a background task.
        /// </summary>
        public void MeasurementAdded(string serialnumber, string filename, int id)
        {
            logger.Info(string.Format("Measurement Added {0} {1} {2}", serialnumber, filename, id));
            Task.Factory.StartNew(() =>
            {
                NotifyListenersMeasurementAdded(serialnumber, filename, id);
            });
        }

        /// <summary>
        /// An unknown serial gets a fresh status: DISCONNECTED, not measuring, not in batch mode.
        /// </summary>
        public DeviceStatus GetDeviceStatus(string serialnumber)
        {
            if (DataServers.ContainsKey(serialnumber))
            {
                return DataServers[serialnumber].Status;
            }
            logger.Warn("GetDeviceStatus Device with serialnumber {0} is not present in the device list", serialnumber);
            return new DeviceStatus() { Measuring = false, Connection = ConnectionStatus.DISCONNECTED, IsBatchMode = false };
        }

        /// <summary>
        /// Opens no connection yet; it only builds a Thrift binary client over a socket to the
        /// configured manager host and the given port. The ping and notify loops open the transport
        /// on first use. A port that is already registered is ignored.
        /// </summary>
        public void RegisterAsClient(int portNo)
        {
            if (!DataClients.Keys.Contains(portNo))
            {
                DataClientInfo info = new DataClientInfo();
                info.transport = new TSocket(DataServer.Config.DSMServer, portNo);
                info.protocol = new TBinaryProtocol(info.transport);
                info.client = new DataServerClientThreadSafe(info.protocol);
                DataClients.TryAdd(portNo, info);
            }

        }

        /// <summary>
        /// Closes the transport after removing the entry. The notify loops also call this when a
        /// listener stops answering.
        /// </summary>
        public void DeRegisterAsClient(int portNo)
        {
            if (DataClients.Keys.Contains(portNo))
            {
                DataClientInfo clientInfo;
                DataClients.TryRemove(portNo, out clientInfo);
                clientInfo.transport.Close();
            }

        }

        /// <summary>
        /// Lists the FTP root, not directoryPath itself, and reports whether one listed name equals
        /// directoryPath exactly. Any WebException, such as a refused login, counts as the
        /// directory not existing.
        /// </summary>
        private bool FtpDirectoryExists(string directoryPath, string FtpIp, int FtpPort, string ftpUser, string ftpPassword)
        {

            bool IsExists = false;
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(string.Format("ftp://{0}:{1}/{2}", FtpIp, FtpPort, "")));
                request.Credentials = new NetworkCredential(ftpUser, ftpPassword);
                request.Method = WebRequestMethods.Ftp.ListDirectory;
                request.UseBinary = true;


                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream))
                {
                    while (!reader.EndOfStream)
                    {
                        if (reader.ReadLine() == directoryPath)
                        {
                            IsExists = true;
                            break;
                        }
                    }
                }

            }
            catch (WebException ex)
            {
                logger.Error(ex, "Exception while checking dir");
                IsExists = false;
            }

            return IsExists;

        }
        /// <summary>
        /// Sends a make-directory request for directoryPath under the root. The result is true
        /// unless a WebException is thrown.
        /// </summary>
        private bool FtpDirectoryCreate(string directoryPath, string FtpIp, int FtpPort, string ftpUser, string ftpPassword)
        {
            bool Created = true;
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(string.Format("ftp://{0}:{1}/{2}", FtpIp, FtpPort, directoryPath)));
                request.Credentials = new NetworkCredential(ftpUser, ftpPassword);
                request.Method = WebRequestMethods.Ftp.MakeDirectory;
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                logger.Error(ex, "Exception while creating dir");
                Created = false;
            }

            return Created;
        }

        /// <summary>
        /// Puts data into the updates folder on the DataSecure FTP server, first creating the
        /// folder if the root listing lacks it. The file name is escaped for the URL, so a space is
        /// sent as %20. Returns false for an unknown serial (empty IP), a failed folder step or any
        /// exception.
        /// </summary>
        public bool UploadUpdateFile(string serialnumber, string filename, byte[] data)
        {
            bool success = false;
            try
            {
                string updateDir = "updates";
                var s = GetSettings(serialnumber);
                if (s.IP.Length > 0)
                {
                    if (!FtpDirectoryExists(updateDir, s.IP, s.FtpPort, s.FtpUser, s.FtpPassword))
                        success = FtpDirectoryCreate(updateDir, s.IP, s.FtpPort, s.FtpUser, s.FtpPassword);
                    else
                        success = true;

                    if (success)
                    {
                        FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(string.Format("ftp://{0}:{1}/{2}/{3}", s.IP, s.FtpPort, updateDir, Uri.EscapeDataString(filename))));
                        request.Method = WebRequestMethods.Ftp.UploadFile;
                        request.Credentials = new NetworkCredential(s.FtpUser, s.FtpPassword);
                        request.ContentLength = data.Length;
                        Stream reqStream = request.GetRequestStream();
                        reqStream.Write(data, 0, data.Length);
                        reqStream.Close();
                        FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                        response.Close();
                    }

                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception while uploading file");
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Lists files from one of two sources. A DataSecure serial lists its FTP root and keeps
        /// names ending in log or active. Any other serial lists the local active measurements
        /// folder using the prefix_*.postfix pattern. Errors are logged and the method returns
        /// whatever it collected, which may be an empty list.
        /// </summary>
        public List<String> GetFiles(string serialnumber)
        {
            List<String> files = new List<String>();
            var s = GetSettings(serialnumber);
            if (s.IP.Length > 0)
            {
                FtpWebRequest listRequest = (FtpWebRequest)WebRequest.Create(string.Format("ftp://{0}:{1}", s.IP, s.FtpPort));
                listRequest.Method = WebRequestMethods.Ftp.ListDirectory;
                listRequest.Credentials = new NetworkCredential(s.FtpUser, s.FtpPassword);
                listRequest.UseBinary = true;
                try
                {
                    using (FtpWebResponse response = (FtpWebResponse)listRequest.GetResponse())
                    using (Stream stream = response.GetResponseStream())
                    using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.GetEncoding(28591)))
                    {
                        while (!reader.EndOfStream)
                        {
                            string line = reader.ReadLine();
                            if (line.EndsWith("log") || line.EndsWith("active"))
                            {
                                files.Add(line);
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Exception while getting files");
                }
            }
            else
            {
                try
                {
                    string measurementsFolder = DataServer.Config.ActiveMeasurementsPath;
                    if (Directory.Exists(measurementsFolder))
                    {
                        string extFilter = DataServer.Config.MeasurementFilePrefix + "_*." + DataServer.Config.PostFixDatabase;
                        // Only the file names are returned, without the folder.
                        files = new List<string>(Directory.GetFiles(measurementsFolder, extFilter).Select(Path.GetFileName));
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Exception while getting files");
                }

            }

            return files;
        }

        /// <summary>
        /// Starts a throwaway data server named temp on a fresh port and loads the file into it.
        /// The server is not entered in DataServers; the caller reaches it through the port in the
        /// returned DeviceInfo. The DataSecure access settings are copied when the serial is a
        /// known unit; otherwise the IP is empty.
        /// </summary>
        public ThriftDataServerManager.DeviceInfo LoadFile(string serialnumber, string filename, string project, string fileappendix)
        {
            ThriftDataServerManager.DeviceInfo mydevice = new ThriftDataServerManager.DeviceInfo();
            var s = GetSettings(serialnumber);
            mydevice.SerialNumber = "temp";
            mydevice.DataServerIP = DataServer.Config.DSMServer;
            mydevice.DataServerPort = GetNewDataServerPort();

            ThriftDataServer.DataSecureDeviceSettings settings = new ThriftDataServer.DataSecureDeviceSettings
            {
                SerialNumber = "temp",
                IP = s.IP,
                Port = s.Port,
                Password = s.Password,
                FtpUser = s.FtpUser,
                FtpPassword = s.FtpPassword,
                FtpPort = s.FtpPort,
                VersionApp = "0.0",

            };

            DataServerProcess tempDataServer = new DataServerProcess(mydevice, settings);
            tempDataServer.LoadFile(filename, project, fileappendix);
            return mydevice;



        }

        /// <summary>
        /// While a device is measuring or in batch mode, ES_CONTINUOUS keeps the system-required
        /// state in force for the calling thread. Otherwise ES_SYSTEM_REQUIRED alone resets the
        /// idle timer just once. KeepAwakeTimer runs this every 45 s.
        /// </summary>
        internal void ResetSleepTimer()
        {
            if (AreDevicesMeasuring())
            {
                SetThreadExecutionState(EXECUTION_STATE.ES_CONTINUOUS | EXECUTION_STATE.ES_SYSTEM_REQUIRED);
            }
            else
            {
                SetThreadExecutionState(EXECUTION_STATE.ES_SYSTEM_REQUIRED);
            }
        }

        /// <summary>
        /// True as soon as one data server reports measuring or batch mode.
        /// </summary>
        internal bool AreDevicesMeasuring()
        {
            return DataServers.Count(ds => ds.Value.Status.Measuring || ds.Value.Status.IsBatchMode) > 0;
        }

        /// <summary>
        /// A DataSecure serial is deleted over FTP. A local file is deleted only if its name
        /// appears in GetFiles for the same serial, so only files in the active folder that match
        /// the measurement pattern can be removed.
        /// </summary>
        public void DeleteFile(string serialnumber, string filename)
        {
            var s = GetSettings(serialnumber);
            if (s.IP.Length > 0)
            {
                FtpWebRequest reqDelete = (FtpWebRequest)WebRequest.Create(new Uri(string.Format("ftp://{0}:{1}/{2}", s.IP, s.FtpPort, Uri.EscapeDataString(filename))));
                reqDelete.Method = WebRequestMethods.Ftp.DeleteFile;
                reqDelete.Credentials = new NetworkCredential(s.FtpUser, s.FtpPassword);
                try
                {
                    FtpWebResponse response = (FtpWebResponse)reqDelete.GetResponse();
                    response.Close();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Exception while deleting file");
                }
            }
            else
            {
                if (GetFiles(serialnumber).Contains(filename))
                {
                    try
                    {
                        System.IO.File.Delete(DataServer.Config.ActiveMeasurementsPath + filename);
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Error while deleting");
                    }
                }
                else
                {
                    logger.Error("This file is not in the GetFiles list");
                }

            }
        }

        /// <summary>
        /// Without force, a single measuring or CONNECTED data server refuses the shutdown and
        /// nothing is stopped. Otherwise every data server is shut down and removed, and a one-shot
        /// 1 s timer ends the process, so this call can still return true to its caller first. The
        /// device poll is stopped in both cases.
        /// </summary>
        public bool Shutdown(bool force)
        {
            GetDevicesTimer.Stop();
            bool canShutdown = true;
            if (!force)
            {
                foreach (var ds in DataServers)
                {
                    if (ds.Value.Status.Measuring || ds.Value.Status.Connection == ConnectionStatus.CONNECTED)
                    {
                        canShutdown = false;
                    }
                }
            }
            if (canShutdown)
            {
                foreach (var ds in DataServers)
                {
                    RemoveDeviceFromList(ds.Key, ds.Value.SerialNumberInternal);
                }
                // The timer is kept and reused if Shutdown is called again, so only one exit timer
                // ever exists.
                if (ShutdownTimer == null)
                {
                    // Create a timer with 1 second interval.
                    ShutdownTimer = new System.Timers.Timer(1000);
                    // Hook up the Elapsed event for the timer. 
                    ShutdownTimer.Elapsed += OnShutdownEvent;
                    ShutdownTimer.AutoReset = false;
                }
                ShutdownTimer.Start();

            }
            return canShutdown;
        }

        // Specify what you want to happen when the Elapsed event is 
        // raised.
        private void OnShutdownEvent(Object source, ElapsedEventArgs e)
        {
            Environment.Exit(1);
        }

        // Specify what you want to happen when the keepwakeup timer event is 
        // raised.
        private void OnKeepAwakeEvent(Object source, ElapsedEventArgs e)
        {
            ResetSleepTimer();
        }

        // Specify what you want to happen when the checkdatasecure timer event is
        // raised.
        private void OnGetDevicesEvent(Object source, ElapsedEventArgs e)
        {
            // Collects the serials reported by all units in this scan. It is a bag because the
            // Parallel.ForEach bodies add to it at the same time.
            var dataSecureDevices = new ConcurrentBag<string>();
            // Cleared on any exception, so a scan that throws part-way never removes data servers
            // that were simply not reached. When DataSecures is empty it stays true and the bag
            // stays empty, so every DataSecure data server is removed.
            bool scanComplete = true;
            if (DataSecures.Count > 0)
            {
                try
                {

                    // Loop over all devices from all datasecures
                    foreach (var ds in DataSecures)
                    {
                        ds.Value.UpdateDataSecureTime();

                        // create new dataservers for the devices in the datasecure
                        Dictionary<string, ThriftDataServer.DataSecureDeviceSettings> devicelist;
                        ds.Value.GetDevices(out devicelist);
                        Parallel.ForEach(devicelist, dsdevice =>
                        {
                            dataSecureDevices.Add(dsdevice.Key);
                            // A device that already has a data server only gets its settings
                            // resent, including the unit's app version.
                            dsdevice.Value.VersionApp = ds.Value.DataSecureInfo.VersionApp;
                            if (DataServers.ContainsKey(dsdevice.Key))
                            {
                                DataServers[dsdevice.Key].SendDataSecureDeviceSettings(dsdevice.Value);
                            }
                            else
                            {
                                ThriftDataServerManager.DeviceInfo device = new ThriftDataServerManager.DeviceInfo();
                                device.SerialNumber = dsdevice.Key;
                                device.SerialNumberPIP = dsdevice.Value.SerialNumberPIP;            // serial number from the datakeeper on the electrode
                                device.SerialNumberDataSecure = ds.Key;                             // by definition, a datasecure device starts with the serial number of the datasecure
                                device.DriverClass = Shared.TDeviceDriver.Ddr_UsbWifi;
                                device.DriverType = dsdevice.Value.DriverType;
                                device.DataServerIP = DataServer.Config.DSMServer;                     // for now, let's start the dataservers locally
                                device.DataServerPort = GetNewDataServerPort();
                                device.SlotId = dsdevice.Value.SlotId;
                                device.RackId = dsdevice.Value.RackId;
                                device.DisplaySerialNumber = dsdevice.Key;

                                // A device in slot 0 keeps its raw serial as display name; any
                                // other slot gets a channel name.
                                if (device.SlotId != 0)
                                {
                                    device.DisplaySerialNumber = ChannelNamer.GetChannelName(device);
                                }

                                // The new process is pre-connected and announced to listeners only
                                // when TryAdd succeeds.
                                if (DataServers.TryAdd(dsdevice.Key, new DataServerProcess(device, dsdevice.Value)))
                                {
                                    logger.Info("Start datasecure dataserver " + dsdevice.Key);
                                    DataServers[dsdevice.Key].PreConnect();
                                    Task.Factory.StartNew(() =>
                                    {
                                        NotifyListenersDeviceAdded(device, GetDeviceStatus(dsdevice.Key));
                                    });
                                }
                            }


                        });
                    }
                }
                catch (Exception exc)
                {
                    logger.Error(exc, "Exception in OnGetDevicesEvent");
                    scanComplete = false;
                }
                // Rearmed only while units exist and only after the scan has finished, so each
                // poll starts at least 5 s after the previous one ended.
                GetDevicesTimer.Start();
            }

            if (scanComplete)
            {
                RemoveDataServersWithoutDevice(dataSecureDevices);
            }

            // Runs after every scan, even with no units, so removals show up in the list and the
            // views.
            UpdateDeviceInfoList();

        }

        /// <summary>
        /// CONNECTED devices are left out of the list. The views are refreshed through Invoke on
        /// the UI thread while the lock is still held.
        /// </summary>
        private void UpdateDeviceInfoList()
        {
            lock (DeviceInfoListLock)
            {
                DeviceInfoList.Clear();
                foreach (var ds in DataServers)
                {
                    if (ds.Value.Status.Connection != ConnectionStatus.CONNECTED)
                    {
                        DeviceInfoList.Add(ds.Value.DeviceInfo);
                    }
                }
                UpdateUI();
                UpdateUIDataSecure();
            }
        }

        /// <summary>
        /// Called on every USB attach or detach with the device name. Detach work runs in a
        /// background task because RemoveDevice may block until the attach scan ends.
        /// </summary>
        internal void OnUSBDeviceChange(bool added, string name)
        {
            if (added)
            {
                // Only one AddDevice task runs at a time. An attach that arrives while a task is
                // still running only sets AddDevicePending, and the running task rescans once more
                // at its end. A task that ended Faulted or Canceled also counts as finished, so
                // a later attach starts a new AddDevice task.
                if ((AddDeviceTask == null) || (AddDeviceTask?.IsCompleted == true))
                {
                    AddDevicePending = false;
                    AddDeviceTask = Task.Factory.StartNew(() =>
                    {
                        AddDevice(name);
                    });
                }
                else
                {
                    AddDevicePending = true;
                }

            }
            else
            {
                // wait for it
                Task.Factory.StartNew(() =>
                {
                    RemoveDevice(name);
                });
            }
        }

        /// <summary>
        /// Scans USB for the given name, starts data servers for the devices found, waits for that
        /// to finish, then rebuilds the device list. The rescan after a pending attach passes an
        /// empty name, which FindUSBDevices treats as a request to scan every vendor.
        /// </summary>
        private void AddDevice(string name)
        {

            FindUSBDevices(name.ToUpper());

            startDataServersTask = Task.Factory.StartNew(() =>
            {
                StartDataServers();
            });
            startDataServersTask.Wait();

            UpdateDeviceInfoList();

            // if another attach/detach was called while this function is running, call it again
            // only run again if the next event is an attach (all other calls will be handled in the main call)
            if (AddDevicePending)
            {
                AddDevicePending = false;
                AddDevice("");
            }

        }

        /// <summary>
        /// A USB device that already has a data server only gets its settings resent. A new device
        /// gets a DeviceInfo on a fresh loopback port, with slot and rack 0, and is announced to
        /// listeners in the background.
        /// </summary>
        private void StartDataServers()
        {
            logger.Info("> StartDataServers {0} USBDevices", USBDevices.Count);
            // Start a new dataserver process for each device
            // device may not be used twice of course (key is serialnumber)
            try
            {
                Parallel.ForEach(USBDevices, pair =>
                {


                    if (DataServers.ContainsKey(pair.Value.SerialNumber))
                    {
                        DataServers[pair.Value.SerialNumber].SendUSBDeviceSettings(pair.Value);
                    }
                    else
                    {
                        ThriftDataServerManager.DeviceInfo device = new ThriftDataServerManager.DeviceInfo();
                        device.SerialNumber = pair.Value.SerialNumber;
                        device.SerialNumberPIP = pair.Value.SerialNumberPIP;
                        device.SerialNumberDataSecure = "";
                        device.DriverClass = pair.Value.DriverType;
                        device.DriverType = pair.Value.DriverType;
                        device.DataServerIP = DataServer.Config.DSMServer;          // for now, let's start the dataservers locally
                        device.DataServerPort = GetNewDataServerPort();
                        device.SlotId = 0;
                        device.RackId = 0;
                        device.Pid = pair.Value.DevicePid;
                        device.Vid = pair.Value.DeviceVid;
                        device.Description = pair.Value.Description;
                        device.DisplaySerialNumber = pair.Value.SerialNumber;

                        // DSQxxx or DSdxxx devices have calibrated current ranges (only used for the DisplaySerialNumber at this point)
                        if ("DSQ".IndexOf(device.SerialNumber.ToUpper()[0]) >= 0)
                        {
                            // Only the first character is tested. Serial q12 upper-cases to Q,
                            // which is found at index 2, so it gets a channel name; A12 gives -1
                            // and keeps its serial.
                            device.DisplaySerialNumber = ChannelNamer.GetChannelName(device);
                        }

                        DataServers.TryAdd(pair.Value.SerialNumber, new DataServerProcess(device, pair.Value));

                        Task.Factory.StartNew(() =>
                        {
                            NotifyListenersDeviceAdded(device, GetDeviceStatus(pair.Value.SerialNumber));
                        });
                    }
                });
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in StartDataServers:");
            }
            logger.Info("< StartDataServers {0} DataServers", DataServers.Count);
        }

       

        /// <summary>
        /// Binds a listener to port 0 on the loopback address so the OS picks a free port, reads
        /// that port back and releases it at once.
        /// </summary>
        private int GetNewDataServerPort()
        {

            TcpListener tcpListener = new TcpListener(IPAddress.Loopback, 0);
            tcpListener.Start();
            int port = ((IPEndPoint)tcpListener.LocalEndpoint).Port;
            tcpListener.Stop();
            return port;
        }

        private void RemoveDevice(string name)
        {
            // A detach waits until the pending attach scan has finished, so the device is not
            // removed before it has been added to DataServers by that scan. Any finished state
            // of AddDeviceTask ends the wait.
            while (AddDeviceTask != null && !AddDeviceTask.IsCompleted)
            {
                System.Threading.Thread.Sleep(100);
            }

            // Stop dataserver for specific device
            bool removed = false;
            // Matching is by substring: the internal serial, with any trailing A or B dropped,
            // must occur in the device name. Internal X77A becomes X77, so a name containing X77
            // removes both X77A and X77B. DataSecure devices never match here.
            foreach (var dataserver in DataServers)
            {
                string PIP = dataserver.Value.SerialNumberInternal;
                // if dual PSTAT, the internal sn has an A or B appended on the end
                if (PIP.EndsWith("A") || PIP.EndsWith("B"))
                {
                    PIP = PIP.Substring(0, PIP.Length - 1);
                }
                if ((!dataserver.Value.DataSecureDevice) && (name.Contains(PIP)))
                {
                    RemoveDeviceFromList(dataserver.Key, dataserver.Value.SerialNumberInternal);
                    removed = true;
                }
            }
            // When nothing matched, the miss is only logged and the list is still rebuilt.
            if (!removed)
            {
                logger.Error("Couldn't find the USB device. Nr of USB devices={0}, nr of DataServers={1}", USBDevices.Count, DataServers.Count);
            }
            UpdateDeviceInfoList();

        }

        /// <summary>
        /// Shuts down and drops the data server under key, then drops the USB entry under the
        /// internal serial. Listeners hear of the removal only when at least one of the two entries
        /// was present.
        /// </summary>
        private void RemoveDeviceFromList(string key, string internalSn)
        {
            logger.Info("> RemoveDeviceFromList {0} {1}", key, internalSn);
            bool removed = false;
            if (DataServers.ContainsKey(key))
            {
                DataServers[key].Shutdown();
                DataServerProcess toremove;
                DataServers.TryRemove(key, out toremove);
                removed = true;
            }

            if (USBDevices.ContainsKey(internalSn))
            {
                ThriftDataServer.USBDeviceSettings toremove;
                USBDevices.TryRemove(internalSn, out toremove);
                removed = true;
            }


            if (!removed)
            {
                logger.Error("Failed to remove device {0}", key);
            }
            else
            {
                Task.Factory.StartNew(() =>
                {
                    NotifyListenersDeviceRemoved(key);
                });
            }
            logger.Info("< RemoveDeviceFromList {0} removed={1}", key, removed);
        }

        /// <summary>
        /// Iterates over a copy of DataServers so that removals during the loop do not change what
        /// is being iterated. Only DataSecure data servers absent from this scan's bag are shut
        /// down; USB devices are left alone.
        /// </summary>
        private void RemoveDataServersWithoutDevice(ConcurrentBag<string> dataSecureDevices)
        {

            try
            {
                Dictionary<string, DataServerProcess> tempDataServers = new Dictionary<string, DataServerProcess>(DataServers);
                foreach (var pair in tempDataServers)
                {
                    if (pair.Value.DataSecureDevice && !dataSecureDevices.Contains<string>(pair.Key))
                    {
                        // remove this dataserver
                        logger.Warn("Device {0} does not exist anymore, shutdown the DataServer", pair.Key);

                        // Not found, shutdown
                        DataServers[pair.Key].Shutdown();
                        DataServerProcess toremove;
                        DataServers.TryRemove(pair.Key, out toremove);

                        Task.Factory.StartNew(() =>
                        {
                            NotifyListenersDeviceRemoved(pair.Key);
                        });
                    }

                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in RemoveDataServersWithoutDevice");
            }
        }

        /*
         * Find all supported Gartenia devices
         */
        private void FindUSBDevices(string name)
        {
            // Wait until USB devices are enumerated
            if ((ftdiTask != null) && (ftdiTask.Status == TaskStatus.Running))
            {
                ftdiTask.Wait();
            }
            if ((atmelTask != null) && (atmelTask.Status == TaskStatus.Running))
            {
                atmelTask.Wait();
            }
            if ((libUSBTask != null) && (libUSBTask.Status == TaskStatus.Running))
            {
                libUSBTask.Wait();
            }
            if ((startDataServersTask != null) && (startDataServersTask.Status == TaskStatus.Running))
            {
                startDataServersTask.Wait();
            }

            // find all FTDI devices in parallel
            if ((name == "") || name.Contains("VID_0403"))
            {
                // The FTDI search is skipped when FTD2XX.DLL cannot be loaded. A name containing
                // IVD adds a 100 ms pause before the search.
                if (IsFTDIDriverInstalled())
                {
                    if (name.Contains("IVD"))
                    {
                        System.Threading.Thread.Sleep(100);
                    }

                    // Find FTDI usb devices
                    UsbFtdiHelper ftdi = new UsbFtdiHelper();
                    // The helpers run as parallel tasks and all write into USBDevices through ref.
                    // The waits at the end mean FindUSBDevices returns only after every started
                    // search has finished; waiting on a task left over from an earlier call
                    // returns at once.
                    ftdiTask = Task.Factory.StartNew(() =>
                    {
                        ftdi.GetDevices(ref USBDevices);
                    });
                }
            }

            // find all atmel chip devices in parallel
            if ((name == "") || name.Contains("VID_03EB"))
            {
                // Names containing VID_03EB start both this search and the libusb search.
                UsbAtmelHelper atmel = new UsbAtmelHelper();
                atmelTask = Task.Factory.StartNew(() =>
                {
                    atmel.GetDevices(ref USBDevices);
                });
            }

            // find all libusb devices in parallel
            if ((name == "") || name.Contains("VID_03EB"))
            {
                UsbLibHelper libusb = new UsbLibHelper();
                libUSBTask = Task.Factory.StartNew(() =>
                {
                    libusb.GetDevices(ref USBDevices);
                });
            }

            // wait for all searches to be finished
            ftdiTask?.Wait();
            atmelTask?.Wait();
            libUSBTask?.Wait();
        }

        /// <summary>
        /// Loads the DLL and frees it again only to show it can be found; nothing in it is called.
        /// </summary>
        internal bool IsFTDIDriverInstalled()
        {
            bool rslt = false;
            IntPtr hDll = LoadLibrary("FTD2XX.DLL");
            if (hDll != IntPtr.Zero)
            {
                rslt = true;
                FreeLibrary(hDll);
            }
            else
            {
                logger.Warn("FTDI driver is not installed");
            }
            return rslt;
        }

        /// <summary>
        /// Stops every data server in parallel but leaves DataServers and the views unchanged.
        /// </summary>
        internal void ShutdownDataServers()
        {
            Parallel.ForEach(DataServers, dataserver =>
            {
                dataserver.Value.Shutdown();
           });
        }


        /// <summary>
        /// Invoke blocks the calling thread until the UI thread has redrawn the list.
        /// </summary>
        private void UpdateUI() // this function is called from other threads
        {
            if (form.listView1.InvokeRequired)
            {
                form.listView1.Invoke(new MethodInvoker(delegate
                {
                    UpdateListBox1();
                }));
            }
            else
            {
                UpdateListBox1();
            }
        }

        private void UpdateUIDataSecure() // this function is called from other threads
        {
            if (form.listView2.InvokeRequired)
            {
                form.listView2.Invoke(new MethodInvoker(delegate
                {
                    UpdateListBox2();
                }));
            }
            else
            {
                UpdateListBox2();
            }
        }


        /// <summary>
        /// Rebuilds listView1 from DataServers with key, connection, measuring, batch mode,
        /// DataSecure flag, process id and port. SetDeviceStatus finds devices by these rows, so a
        /// data server missing from the view counts as unknown there. The form title shows the
        /// program version followed by the row count in brackets.
        /// </summary>
        private void UpdateListBox1()
        {
            // the main list
            form.listView1.Items.Clear();
            foreach (var dataserver in DataServers)
            {
                ListViewItem item = new ListViewItem(dataserver.Key);

                ListViewItem.ListViewSubItem subItem0 = new ListViewItem.ListViewSubItem { Name = "status", Text = dataserver.Value.Status.Connection.ToString() };
                item.SubItems.Add(subItem0);

                ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem { Name = "measuring", Text = dataserver.Value.Status.Measuring.ToString() };
                item.SubItems.Add(subItem);


                ListViewItem.ListViewSubItem subItem2 = new ListViewItem.ListViewSubItem { Name = "batchmode", Text = dataserver.Value.Status.IsBatchMode.ToString() };
                item.SubItems.Add(subItem2);

                ListViewItem.ListViewSubItem subItem1 = new ListViewItem.ListViewSubItem { Name = "DataSecure", Text = dataserver.Value.DataSecureDevice.ToString() };
                item.SubItems.Add(subItem1);

                subItem1 = new ListViewItem.ListViewSubItem { Name = "PID", Text = dataserver.Value.PID.ToString() };
                item.SubItems.Add(subItem1);

                subItem1 = new ListViewItem.ListViewSubItem { Name = "Port", Text = dataserver.Value.DeviceInfo.DataServerPort.ToString() };
                item.SubItems.Add(subItem1);

                form.listView1.Items.Add(item);


            }
            string version = Application.ProductVersion;
            form.Text = String.Format("EvnoTix v{0} [{1}]", version, form.listView1.Items.Count);
        }

        /// <summary>
        /// Uptime arrives in seconds and is shown as a TimeSpan, so 3725 becomes 01:02:05. Storage
        /// is divided by 1,000,000, so 2500000000 shows as 2500.
        /// </summary>
        private void UpdateListBox2()
        {
            // the datasecure list
            form.listView2.Items.Clear();
            foreach (var datasecure in DataSecures)
            {
                ListViewItem item = new ListViewItem(datasecure.Key);

                ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem { Name = "colIP", Text = datasecure.Value.Settings.IP };
                item.SubItems.Add(subItem);

                subItem = new ListViewItem.ListViewSubItem { Name = "colModel", Text = datasecure.Value.DataSecureInfo.Model };
                item.SubItems.Add(subItem);

                subItem = new ListViewItem.ListViewSubItem { Name = "colVersion", Text = datasecure.Value.DataSecureInfo.VersionApp };
                item.SubItems.Add(subItem);

                subItem = new ListViewItem.ListViewSubItem { Name = "colUptime", Text = TimeSpan.FromSeconds(datasecure.Value.DataSecureInfo.Uptime).ToString() };
                item.SubItems.Add(subItem);

                subItem = new ListViewItem.ListViewSubItem { Name = "colStorage", Text = (datasecure.Value.DataSecureInfo.StorageAvailable / 1000000).ToString() };
                item.SubItems.Add(subItem);

                form.listView2.Items.Add(item);
            }
        }


        /// <summary>
        /// An empty IP is the marker that callers use to take the local-file path instead of FTP.
        /// </summary>
        private DataSecureSettings GetSettings(String serialnumber)
        {
            if (DataSecures.ContainsKey(serialnumber))
            {
                return DataSecures[serialnumber].Settings;
            }
            else
            {
                return new DataSecureSettings { IP = "" };
            }

        }

        /// <summary>
        /// Unknown ids are skipped; the matching servers run their method in parallel.
        /// </summary>
        public void RunMethod(List<string> Devices)
        {
            Parallel.ForEach(Devices, deviceId =>
            {
                if (DataServers.TryGetValue(deviceId, out var dataServer))
                    dataServer?.RunMethod();
            });
        }

        /// <summary>
        /// Recomputes the channel name of each listed device and pushes only the names that changed
        /// to that device's data server. Devices left out of DeviceInfoList, such as CONNECTED
        /// ones, are not updated here.
        /// </summary>
        internal void OnChannelNamesChanged(object sender, EventArgs e)
        {
            foreach (var deviceInfo in DeviceInfoList)
            {
                var displayChannelName = ChannelNamer.GetChannelName(deviceInfo);
                if (!displayChannelName.Equals(deviceInfo.DisplaySerialNumber))
                {
                    deviceInfo.DisplaySerialNumber = displayChannelName;
                    DataServers[deviceInfo.SerialNumber].SendDeviceDisplaySerial(displayChannelName);
                }
            }
        }

        /// <summary>
        /// False when the serial is not a known unit, when the command reports failure, or when it
        /// throws.
        /// </summary>
        public bool RunDataSecureUpdateCommand(string serialnumber)
        {
            bool success = false;

            success = DataSecures.TryGetValue(serialnumber, out DataSecure dataSecure);
            if (success)
            {
                try
                {
                    success = dataSecure.RunUpdateCommand();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Exception while running datasecure update command");
                    success = false;
                }
            }
            return success;
        }

        /// <summary>
        /// The first argument to SetDataSecureTime is always true here; the caller's flag becomes
        /// the second argument. Failure rules are the same as for the update command.
        /// </summary>
        public bool RunDataSecureUpdateDateTime(string serialnumber, bool InvalidDateTime)
        {
            bool success = false;

            success = DataSecures.TryGetValue(serialnumber, out DataSecure dataSecure);
            if (success)
            {
                try
                {
                    success = dataSecure.SetDataSecureTime(true, InvalidDateTime);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Exception while running datasecure update DateTime command");
                    success = false;
                }
            }
            return success;
        }

        /// <summary>
        /// Returns the unit's own restart result; unknown serials and exceptions give false.
        /// </summary>
        public bool RestartDataSecure(string serialnumber)
        {
            bool success = false;

            success = DataSecures.TryGetValue(serialnumber, out DataSecure dataSecure);
            if (success)
            {
                try
                {
                    success = dataSecure.Restart();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Exception while restarting datasecure");
                    success = false;
                }
            }
            return success;
        }

        public void SetStatusPar(int id)
        {
            statuspar = id;
        }

        /// <summary>
        /// The temperature goes to TempDeviceSend on the device's own server, then to TempToSend on
        /// each server whose temp setting accepts it through SetNewTemp. A serial with no server of
        /// its own still reaches its linked devices.
        /// </summary>
        public void SetDeviceTemperature(string serialnumber, double newtemp)
        {
            // set temp for this device
            if (DataServers.TryGetValue(serialnumber, out var dataServerDevice))
            {
                dataServerDevice.TempDeviceSend = newtemp;
            }
            // set temp for all related devices
            foreach (var TempSetting in DeviceTempSettings)
            {
                if (TempSetting.Value.SetNewTemp(serialnumber, newtemp))
                {
                    // send temp to other device
                    if (DataServers.TryGetValue(TempSetting.Key, out var dataServerDeviceTemp))
                    {
                        dataServerDeviceTemp.TempToSend = newtemp;
                    }
                }
            }
        }

        public int GetStatusPar()
        {
            return statuspar;
        }

        /// <summary>
        /// Returns the new port, or -1 when the serial is unknown, when Restart throws, or when
        /// Restart returns false. In that last case the device is also removed through
        /// RemoveDevice, which matches the serial as a name and skips DataSecure devices.
        /// </summary>
        public int RestartDataServer(string serialnumber)
        {
            logger.Warn("RestartDataServer {0}", serialnumber);
            int port = -1;

            if (DataServers.TryGetValue(serialnumber, out var dataServer))
            {
               
                try
                {
                    port = GetNewDataServerPort();
                    if (!dataServer.Restart(port))
                    {
                        RemoveDevice(serialnumber);
                        port = -1;
                    }
                }
                catch (Exception)
                {
                    port = -1;
                }
            }
            return port;
        }

        /// <summary>
        /// Looks up a kernel driver by exact name through WMI Win32_SystemDriver. Backslashes and
        /// single quotes are escaped for the WQL string, so a'b becomes a\'b, and null becomes an
        /// empty name. Every property of each match is copied as text, and Name ends up as the
        /// matched object's text form. With no match, Installed stays false and the property list
        /// stays empty.
        /// </summary>
        public DriverInfo GetDriverInfo(string drivername)
        {
            DriverInfo driverinfo = new DriverInfo();
            driverinfo.Name = drivername;
            driverinfo.Installed = false;
            driverinfo.Properties = new List<DriverProperties>();
            string escapedName = (drivername ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
            var query = new System.Management.SelectQuery("Win32_SystemDriver")
            {
                Condition = "Name = '" + escapedName + "'"
            };
            var searcher = new System.Management.ManagementObjectSearcher(query);
            var moc = searcher.Get();
            if (moc.Count > 0)
            {
                driverinfo.Installed = true;
                Console.WriteLine("Driver exists.");
                foreach (var service in moc)
                {
                    driverinfo.Name = service.ToString();
                    // Now let's enumerate the service properties:
                    foreach (var p in service.Properties)
                    {
                        DriverProperties sp = new DriverProperties
                        {
                            Name = p.Name,
                            Value = p.Value?.ToString()
                        };
                        driverinfo.Properties.Add(sp);
                    }
                }
            }
            return driverinfo;
        }
    }
}
