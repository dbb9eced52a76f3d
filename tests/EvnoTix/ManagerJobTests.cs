/*
 * Integration tests that drive the data-server manager through its Thrift DataServerManagerService
 * client, with the `manager` fixture giving calls, the window and the handler. ClientDouble serves
 * the client callback service on a loopback port and queues each callback as a text line, so tests
 * can poll for the calls they expect. Dummy has the manager create a dummy device and finds its
 * serial by comparing GetAllDevices before and after. It then talks to that device's DataServer
 * directly to load methods, run them and read packets. Its Dispose ends the process, takes it off
 * the manager's list and deletes its files. The static Manager class adds helpers: polling with a
 * timeout, reading the window row on the UI thread, reading private handler fields, running SQLite
 * queries, and ending DataServer processes found through /proc.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Thrift;
using Thrift.Protocol;
using Thrift.Server;
using Thrift.Transport;
using ThriftDataServer;
using ThriftDataServerManager;
using Xunit;

namespace EvnoTix.Tests
{
    /// <summary>
    /// A registered client of the manager: serves DataServerClientService on a loopback port and
    /// records the callbacks ("Name arg,arg").
    /// </summary>
    public sealed class ClientDouble : DataServerClientService.Iface, IDisposable
    {
        /// <summary>
        /// Concurrent because the Thrift server calls in on pool threads while the test thread
        /// reads the queue through Has and Count.
        /// </summary>
        public readonly ConcurrentQueue<string> Calls = new ConcurrentQueue<string>();
        /// <summary>
        /// The port the operating system picked; tests pass it to RegisterAsClient so the manager
        /// knows where to call back.
        /// </summary>
        public readonly int Port;
        private readonly TServer server;

        public ClientDouble()
        {
            // Port 0 lets the operating system choose a free port, so no fixed port is needed.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The listener is started first so that LocalEndpoint already holds the assigned port
            // when it is read.
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The processor dispatches each incoming call to this instance's methods;
            // TServerSocket takes over the already started listener.
            server = new TThreadPoolServer(new DataServerClientService.Processor(this), new TServerSocket(listener));
            // Serve blocks, so it runs on a background thread that does not keep the test process
            // alive.
            new Thread(server.Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Records the serial and the DataServer port, e.g. serial Z41234 on port 41234 gives
        /// "DeviceAdded Z41234,41234".
        /// </summary>
        public void DeviceAdded(DeviceInfo deviceinfo, DeviceStatus devicestatus) { Calls.Enqueue("DeviceAdded " + deviceinfo.SerialNumber + "," + deviceinfo.DataServerPort); }
        public void DeviceRemoved(string serialnumber) { Calls.Enqueue("DeviceRemoved " + serialnumber); }
        public void MeasurementAdded(string serialnumber, string filename, int id) { Calls.Enqueue("MeasurementAdded " + serialnumber + "," + filename + "," + id); }
        /// <summary>
        /// Enum values are written by their names, so a test can match a prefix such as
        /// "SetDeviceStatus Z41234,CONNECTED".
        /// </summary>
        public void SetDeviceStatus(string serialnumber, DeviceStatus status) { Calls.Enqueue("SetDeviceStatus " + serialnumber + "," + status.Connection + "," + status.Measuring); }
        public void KeepAlive() { Calls.Enqueue("KeepAlive"); }

        public void Dispose()
        {
            // Stops the serving loop; callbacks the manager makes after this point are not
            // recorded.
            server.Stop();
        }

        /// <summary>
        /// Prefix match, so a test can check a call without knowing all its arguments; e.g.
        /// "MeasurementAdded Z41234," matches any file name and id.
        /// </summary>
        public bool Has(string call)
        {
            return Calls.Any(c => c.StartsWith(call));
        }
    }

    /// <summary>
    /// A dummy instrument made through the manager (CreateDummyDevice), a client of its DataServer,
    /// and the clean-up: the DataServer is ended (killed by its id if it stays), taken off the
    /// manager's list and its files are removed.
    /// </summary>
    public sealed class Dummy : IDisposable
    {
        /// <summary>
        /// Found below the test host's base directory; Idf, Dispose and the tests search it and its
        /// subfolders.
        /// </summary>
        public static readonly string Measurements = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataServer", "measurements");
        private readonly ManagerFixture manager;
        public readonly string Serial;
        /// <summary>
        /// Port and Pid can change: Refresh reads them again, and a test sets Port by hand after a
        /// restart.
        /// </summary>
        public int Port;
        public int Pid;

        public Dummy(ManagerFixture manager)
        {
            this.manager = manager;
            // The serials listed before creation, so the new device is the one serial missing from
            // this list.
            var known = manager.Call(c => c.GetAllDevices()).Select(d => d.SerialNumber).ToList();
            // Run discards any result of CreateDummyDevice, so the new serial is found by
            // difference on the next line.
            manager.Run(c => c.CreateDummyDevice());
            // Single fails the constructor if no new device or more than one new device appeared
            // between the two listings.
            Serial = manager.Call(c => c.GetAllDevices()).Single(d => !known.Contains(d.SerialNumber)).SerialNumber;
            Refresh();
        }

        /// <summary>Port and process id as the manager lists them.</summary>
        public void Refresh()
        {
            // Single throws if the serial is not listed or is listed more than once.
            Port = manager.Call(c => c.GetAllDevices()).Single(d => d.SerialNumber == Serial).DataServerPort;
            // The process id comes from the window row, not from the service; Row gives null for
            // an unlisted serial, and int.Parse throws on a missing or non-numeric value.
            Pid = int.Parse(manager.Row(Serial)["PID"]);
        }

        public T Call<T>(Func<DataServerService.Client, T> call)
        {
            // Each call opens a new connection; the using blocks close it afterwards, also when
            // the call throws.
            using (var transport = new TSocket("127.0.0.1", Port))
            using (var client = new DataServerService.Client(new TBinaryProtocol(transport)))
            {
                transport.Open();
                // The result is returned before the client is disposed, so the delegate must not
                // keep the client for later use.
                return call(client);
            }
        }

        /// <summary>
        /// Builds a fixed parameter set with the given Duration; `more` holds further key/value
        /// pairs in turn and must have an even length. For example, Method("0.2", "_Project", "P",
        /// "_Operator", "tester") adds those two keys.
        /// </summary>
        public static Dictionary<string, string> Method(string duration, params string[] more)
        {
            var p = new Dictionary<string, string> { { "Method", "Transients" }, { "Technique", "ChronoAmperometry" }, { "E start", "0.5" },
                { "Duration", duration }, { "Interval time", "0.1" }, { "Dconfig", "0" }, { "Current Range", "1mA" }, { "Title", "ManagerJobTests" } };
            for (int i = 0; i < more.Length; i += 2)
            {
                // The indexer is used instead of Add, so a pair can replace a default key as well
                // as add a new one.
                p[more[i]] = more[i + 1];
            }
            return p;
        }

        /// <summary>Connects, sends the public variables and the method (MT and M); run: starts it.</summary>
        public void Load(Dictionary<string, string> parameters, bool run)
        {
            // Each step asserts OK, so a step that fails stops the test at that step.
            Assert.Equal(RESULT.OK, Call(c => c.Connect()));
            // An 83-byte buffer that is zero except for its first byte.
            var publicVariables = new byte[83];
            publicVariables[0] = 2;
            Assert.Equal(RESULT.OK, Call(c => c.WritePacket(new Packet { Id = 0x5000, Data = publicVariables })));
            byte[] method;
            using (var memory = new MemoryStream())
            {
                // The Method struct is serialized with the Thrift binary protocol into memory; the
                // transport uses the same stream for input and output, but it is only written
                // here.
                new Method { Parameters = parameters }.Write(new TBinaryProtocol(new TStreamTransport(memory, memory)));
                method = memory.ToArray();
            }
            Assert.Equal(RESULT.OK, Call(c => c.WritePacket(new Packet { Id = 0x4D54, Data = method })));
            // The second packet puts the length of the same bytes in front of them as two bytes,
            // low byte first. For example, a 300-byte method (0x012C) gets 0x2C, 0x01. Bits above
            // 16 are dropped.
            byte[] m = new byte[] { (byte)method.Length, (byte)(method.Length >> 8) }.Concat(method).ToArray();
            Assert.Equal(RESULT.OK, Call(c => c.WritePacket(new Packet { Id = 0x4D00, Data = m })));
            // With run false the method is only loaded, so several devices can later be started
            // together through the manager's RunMethod.
            if (run)
            {
                Assert.Equal(RESULT.OK, Call(c => c.RunMethod()));
            }
        }

        /// <summary>Reads the stream until the packet with this id.</summary>
        public List<Packet> ReadUntil(int id)
        {
            return ReadUntil(Port, id);
        }

        /// <summary>
        /// Static so that it can also read from a DataServer that no Dummy owns, such as the one
        /// LoadFile starts.
        /// </summary>
        public static List<Packet> ReadUntil(int port, int id)
        {
            using (var transport = new TSocket("127.0.0.1", port))
            using (var client = new DataServerService.Client(new TBinaryProtocol(transport)))
            {
                transport.Open();
                var packets = new List<Packet>();
                // Stops once a packet with the wanted id has arrived or 30 s have passed. Earlier
                // packets are kept, so tests can inspect the whole stream up to that id.
                for (var clock = Stopwatch.StartNew(); !packets.Any(p => p.Id == id) && clock.ElapsedMilliseconds < 30000;)
                {
                    Packet p = client.ReadPacket();
                    // Null Data means no packet was waiting; the short sleep keeps the loop from
                    // calling the server without pause.
                    if (p.Data == null)
                    {
                        Thread.Sleep(20);
                    }
                    else
                    {
                        packets.Add(p);
                    }
                }
                // After a timeout this assertion fails the test instead of returning an incomplete
                // list.
                Assert.Contains(packets, p => p.Id == id);
                return packets;
            }
        }

        /// <summary>The single measurement file (idf) of this dummy.</summary>
        public string Idf()
        {
            // Subfolders are searched because a file can sit in a project folder; Single fails if
            // this serial has no idf file or more than one.
            return Directory.GetFiles(Measurements, "DataServer_" + Serial + "_*.idf.sqlite", SearchOption.AllDirectories).Single();
        }

        public void Dispose()
        {
            // The listing is read first because the DataServer may have been restarted on another
            // port, or may already have been taken off the list.
            DeviceInfo listed = manager.Call(c => c.GetAllDevices()).FirstOrDefault(d => d.SerialNumber == Serial);
            // If the device is no longer listed, the last known Port is used.
            Manager.Terminate(listed?.DataServerPort ?? Port, Serial);
            if (listed != null)
            {
                // what a DataServer reports when it ends: the manager drops it from its list
                manager.Run(c => c.SetDeviceStatus(Serial, new DeviceStatus { Connection = ConnectionStatus.TERMINATED }));
            }
            // Pooled SQLite connections can keep files open, so they are cleared before the
            // deletes below.
            SQLiteConnection.ClearAllPools();
            // Deletes every file of this serial under the measurements tree, whatever its suffix,
            // together with its log files, including any that match .log*.
            foreach (string file in Directory.GetFiles(Measurements, "DataServer_" + Serial + "_*", SearchOption.AllDirectories)
                .Concat(Directory.GetFiles(Path.Combine(Measurements, "..", "logs"), "DataServer_" + Serial + ".log*")))
            {
                File.Delete(file);
            }
        }
    }

    internal static class Manager
    {
        /// <summary>
        /// Wraps an Action as a function for the fixture's Call; the returned 0 is ignored.
        /// </summary>
        public static void Run(this ManagerFixture manager, Action<DataServerManagerService.Client> call)
        {
            manager.Call(c =>
            {
                call(c);
                return 0;
            });
        }

        /// <summary>The window's row of a data server: sub-item name → text (null when not listed).</summary>
        public static Dictionary<string, string> Row(this ManagerFixture manager, string serial)
        {
            // The ListView may only be read on its UI thread, so the query runs through
            // Form.Invoke. Skip(1) leaves out the first sub-item, which holds the item's own text,
            // the serial. The others are keyed by Name, e.g. "Port", "status", "measuring" and
            // "PID". With no matching row, FirstOrDefault gives null.
            return (Dictionary<string, string>)manager.Form.Invoke(new Func<Dictionary<string, string>>(() =>
                manager.Form.listView1.Items.Cast<ListViewItem>().Where(i => i.Text == serial)
                .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(1).ToDictionary(s => s.Name, s => s.Text)).FirstOrDefault()));
        }

        /// <summary>
        /// The condition is checked before the clock, so a condition that is already true returns
        /// at once. Otherwise it is checked again every 50 ms until timeoutMs has passed, and then
        /// the test fails with "timed out". Exceptions from the condition propagate.
        /// </summary>
        public static void Poll(Func<bool> condition, int timeoutMs = 15000)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.ElapsedMilliseconds < timeoutMs, "timed out");
                Thread.Sleep(50);
            }
        }

        /// <summary>True when the process has ended or ends within 5 s.</summary>
        public static bool Ended(int pid)
        {
            // GetProcessById throws ArgumentException when no process has this id, which counts as
            // ended.
            try
            {
                using (Process process = Process.GetProcessById(pid))
                {
                    // False here means the process was still running after 5 s.
                    return process.WaitForExit(5000);
                }
            }
            catch (ArgumentException)
            {
                return true;
            }
        }

        /// <summary>
        /// Ends the DataServer serving this port (serial as it was started); by its process id if
        /// it does not end by itself.
        /// </summary>
        public static void Terminate(int port, string serial)
        {
            // First asks the DataServer itself to terminate through its own service.
            try
            {
                using (var transport = new TSocket("127.0.0.1", port))
                using (var client = new DataServerService.Client(new TBinaryProtocol(transport)))
                {
                    transport.Open();
                    client.Disconnect(DisconnectOptions.TERMINATE);
                }
            }
            catch (Exception)
            {
                // not serving
            }
            // Linux /proc/<pid>/cmdline holds the arguments separated by NUL bytes, so this text
            // matches a process started with the executable, port and serial in that order. For
            // example, port 41234 and serial Z41234 must appear as the three consecutive arguments
            // "DataServer.exe", "41234" and "Z41234".
            string started = "DataServer.exe\0" + port + "\0" + serial + "\0";
            // Every entry under /proc is tried; entries that are not processes throw in
            // ReadAllText or int.Parse and are skipped by the catch.
            foreach (string folder in Directory.GetDirectories("/proc"))
            {
                try
                {
                    if (File.ReadAllText(Path.Combine(folder, "cmdline")).Contains(started))
                    {
                        int pid = int.Parse(Path.GetFileName(folder));
                        // Gives the process 5 s to end after the Disconnect request before it is
                        // killed.
                        if (!Ended(pid))
                        {
                            Process.GetProcessById(pid).Kill();
                        }
                    }
                }
                catch (Exception)
                {
                    // not a process, or it ended
                }
            }
        }

        public static object Field(this ManagerFixture manager, string name)
        {
            // Reads a private instance field of the handler by reflection; with an unknown name
            // GetField returns null and the GetValue call throws.
            return typeof(DataServerManagerHandler).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager.Handler);
        }

        public static List<object[]> Rows(string file, string sql)
        {
            using (var connection = new SQLiteConnection("Data Source=" + file))
            using (var command = new SQLiteCommand(sql, connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    var rows = new List<object[]>();
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                    return rows;
                }
            }
        }
    }

    /// <summary>The manager's jobs through a DataServerManagerService.Client against the served manager.</summary>
    public partial class ManagerTests
    {
        [Fact]
        public void DummyInstrumentIsListedWithItsPortAndItsStatusReachesListAndWindow()
        {
            using (var dummy = new Dummy(manager))
            {
                // GetDevices lists devices that are free to use; the new dummy is still
                // disconnected, so it is listed here.
                DeviceInfo listed = manager.Call(c => c.GetDevices()).Single(d => d.SerialNumber == dummy.Serial);
                // A dummy's serial is "Z" followed by its DataServer port, e.g. port 41234 gives
                // "Z41234".
                Assert.Equal("Z" + dummy.Port, dummy.Serial);
                Assert.Equal(Shared.TDeviceDriver.Ddr_UsbDummy, listed.DriverType);
                Assert.Equal("127.0.0.1", listed.DataServerIP);
                Assert.False(Process.GetProcessById(dummy.Pid).HasExited);
                Assert.Equal(dummy.Port.ToString(), manager.Row(dummy.Serial)["Port"]);
                Assert.Equal("DISCONNECTED", manager.Row(dummy.Serial)["status"]);

                // Its DataServer got the dummy settings: it connects to the simulated instrument, and
                // reports it; a connected device is in use and left out of GetDevices.
                Assert.Equal(RESULT.OK, dummy.Call(c => c.Connect()));
                // The status travels from the DataServer to the manager without the test waiting
                // on it, so both the service and the window row are polled.
                Manager.Poll(() => manager.Call(c => c.GetDeviceStatus(dummy.Serial)).Connection == ConnectionStatus.CONNECTED);
                Manager.Poll(() => manager.Row(dummy.Serial)["status"] == "CONNECTED");
                Assert.DoesNotContain(manager.Call(c => c.GetDevices()), d => d.SerialNumber == dummy.Serial);
                Assert.Contains(manager.Call(c => c.GetAllDevices()), d => d.SerialNumber == dummy.Serial);
                Assert.Equal(RESULT.OK, dummy.Call(c => c.Disconnect(DisconnectOptions.ABORT)));
                // After an ABORT disconnect the device is free again and returns to GetDevices.
                Manager.Poll(() => manager.Call(c => c.GetDevices()).Any(d => d.SerialNumber == dummy.Serial));

                // A status for a device the manager does not list is dropped.
                manager.Run(c => c.SetDeviceStatus("Q1", new DeviceStatus { Connection = ConnectionStatus.CONNECTED }));
                // For an unlisted serial GetDeviceStatus answers DISCONNECTED, not the status that
                // was just sent.
                Assert.Equal(ConnectionStatus.DISCONNECTED, manager.Call(c => c.GetDeviceStatus("Q1")).Connection);
                Assert.DoesNotContain(manager.Call(c => c.GetAllDevices()), d => d.SerialNumber == "Q1");
            }
        }

        [Fact]
        public void RegisteredClientIsCalledBackUntilItDeregisters()
        {
            // Taken from the handler so that its interval can be shortened below.
            var keepAlive = (System.Timers.Timer)manager.Field("DSClientAwakeTimer");
            using (var client = new ClientDouble())
            {
                // The same port is registered twice and later deregistered twice; after that, no
                // further callback may arrive.
                manager.Run(c => c.RegisterAsClient(client.Port));
                manager.Run(c => c.RegisterAsClient(client.Port));
                using (var dummy = new Dummy(manager))
                {
                    Manager.Poll(() => client.Has("DeviceAdded " + dummy.Serial + "," + dummy.Port));
                    // A 0.3 s method, started at once; its stream is read up to packet 0x4C43.
                    dummy.Load(Dummy.Method("0.3"), true);
                    dummy.ReadUntil(0x4C43);
                    Manager.Poll(() => client.Has("MeasurementAdded " + dummy.Serial + ","));
                    // the file below the measurements folder: with no project, a separator and its name
                    Assert.Matches("^MeasurementAdded " + dummy.Serial + ",/DataServer_" + dummy.Serial + "_[-0-9_]+\\.idf\\.sqlite,1$",
                        client.Calls.Single(c => c.StartsWith("MeasurementAdded")));
                    Manager.Poll(() => client.Has("SetDeviceStatus " + dummy.Serial + ",CONNECTED"));

                    // The keep-alive every 25 s, sped up here.
                    keepAlive.Interval = 200;
                    Manager.Poll(() => client.Has("KeepAlive"));
                    // Put back so that the short interval does not carry over to later tests on
                    // the same handler.
                    keepAlive.Interval = 25000;

                    manager.Run(c => c.DeRegisterAsClient(client.Port));
                    manager.Run(c => c.DeRegisterAsClient(client.Port));
                    // Counted after deregistering. The disconnect below changes the device status,
                    // and the 500 ms pause gives any late callback time to show up in the count.
                    int count = client.Calls.Count;
                    Assert.Equal(RESULT.OK, dummy.Call(c => c.Disconnect(DisconnectOptions.ABORT)));
                    Manager.Poll(() => manager.Call(c => c.GetDeviceStatus(dummy.Serial)).Connection == ConnectionStatus.DISCONNECTED);
                    Thread.Sleep(500);
                    Assert.Equal(count, client.Calls.Count);
                }
            }
        }

        [Fact]
        public void RunMethodStatusParRestartAndShutdown()
        {
            using (var client = new ClientDouble())
            using (var a = new Dummy(manager))
            using (var b = new Dummy(manager))
            {
                // Both dummies are loaded but not started, so the manager's RunMethod starts them.
                a.Load(Dummy.Method("30"), false);
                b.Load(Dummy.Method("30"), false);
                // "Q1" is not listed; the call still starts the two listed devices.
                manager.Run(c => c.RunMethod(new List<string> { a.Serial, b.Serial, "Q1" }));
                Manager.Poll(() => manager.Call(c => c.GetDeviceStatus(a.Serial)).Measuring && manager.Call(c => c.GetDeviceStatus(b.Serial)).Measuring);
                Assert.Equal("True", manager.Row(a.Serial)["measuring"]);
                // Shutdown(false) answers false while devices are measuring, and both stay listed.
                Assert.False(manager.Call(c => c.Shutdown(false)));
                Assert.Equal(2, manager.Call(c => c.GetAllDevices()).Count(d => d.SerialNumber == a.Serial || d.SerialNumber == b.Serial));
                foreach (var dummy in new[] { a, b })
                {
                    // Each DataServer gets WriteChar(8, false), and its stream is read up to
                    // packet 0x4C43 before the next one.
                    Assert.Equal(RESULT.OK, dummy.Call(c => c.WriteChar(8, false)));
                    dummy.ReadUntil(0x4C43);
                }

                manager.Run(c => c.SetStatusPar(7));
                Assert.Equal(7, manager.Call(c => c.GetStatusPar()));

                // A new DataServer on a new port, with the same settings.
                Assert.Equal(RESULT.OK, a.Call(c => c.Disconnect(DisconnectOptions.ABORT)));
                int oldPid = a.Pid, oldPort = a.Port;
                // RestartDataServer returns the new port; the old process must end.
                int port = manager.Call(c => c.RestartDataServer(a.Serial));
                Assert.NotEqual(oldPort, port);
                Assert.True(Manager.Ended(oldPid));
                Assert.Equal(port, manager.Call(c => c.GetAllDevices()).Single(d => d.SerialNumber == a.Serial).DataServerPort);
                // The Dummy is pointed to the new port by hand; Refresh further down reads the new
                // process id once the window row shows that port.
                a.Port = port;
                Assert.Equal(RESULT.OK, a.Call(c => c.Connect()));
                // The window shows the new server with the next status it gets.
                Manager.Poll(() => manager.Row(a.Serial)["Port"] == port.ToString());
                a.Refresh();
                // -1 is the answer for a serial that is not listed.
                Assert.Equal(-1, manager.Call(c => c.RestartDataServer("Q1")));

                // Forced, even with connected devices: every DataServer ends, clients hear of it, and
                // the program would exit (its 1 s exit timer is replaced so the test host stays).
                manager.Run(c => c.RegisterAsClient(client.Port));
                // The handler's ShutdownTimer is replaced by reflection before Shutdown(true), so
                // the shutdown starts this timer. Its Elapsed only sets the event, and waiting 5 s
                // covers the 1 s interval.
                var exit = new ManualResetEventSlim();
                var timer = new System.Timers.Timer(1000) { AutoReset = false };
                timer.Elapsed += (sender, e) => exit.Set();
                typeof(DataServerManagerHandler).GetField("ShutdownTimer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager.Handler, timer);
                Assert.True(manager.Call(c => c.Shutdown(true)));
                Assert.True(exit.Wait(5000));
                // After a forced shutdown the list is empty, both processes have ended, and the
                // registered client has received DeviceRemoved for each device.
                Assert.Empty(manager.Call(c => c.GetAllDevices()));
                Assert.True(Manager.Ended(a.Pid));
                Assert.True(Manager.Ended(b.Pid));
                Manager.Poll(() => client.Has("DeviceRemoved " + a.Serial) && client.Has("DeviceRemoved " + b.Serial));
                manager.Run(c => c.DeRegisterAsClient(client.Port));
            }
        }

        [Fact]
        public void TemperatureOfTheSourceGoesToTheRunningMeasurementOfTheDependentDevice()
        {
            using (var dependent = new Dummy(manager))
            {
                // The dependent takes its temperature from source serial "Z1".
                manager.Run(c => c.AddDeviceTempInfo(dependent.Serial, new DeviceTempInfo
                {
                    TempControl = true, TempExternal = true, TempSource = Shared.TDeviceTempSource.Dts_Package, SourceSerialNumber = "Z1"
                }));
                // Not measuring: nothing is sent.
                manager.Run(c => c.SetDeviceTemperature("Z1", 21.5));
                dependent.Load(Dummy.Method("30"), true);
                Manager.Poll(() => manager.Call(c => c.GetDeviceStatus(dependent.Serial)).Measuring);
                manager.Run(c => c.SetDeviceTemperature("Z1", 37.5));
                // Another device's temperature is not its own.
                manager.Run(c => c.SetDeviceTemperature("Z2", 50));
                Assert.Equal(RESULT.OK, dependent.Call(c => c.WriteChar(8, false)));
                dependent.ReadUntil(0x4C43);
                Assert.Equal(RESULT.OK, dependent.Call(c => c.Disconnect(DisconnectOptions.ABORT)));

                // Only 37.5 is stored: the value sent before measuring and the value from Z2 leave
                // no row. The key carries the value, and the stored value has the form yyyy-MM-dd
                // HH:mm:ss.
                var stored = Manager.Rows(dependent.Idf(), "SELECT key, value FROM metadata WHERE key LIKE 'Temperature%'");
                Assert.Equal("Temperature 37.5", stored.Single()[0]);
                Assert.Matches("^[0-9]{4}-[0-9]{2}-[0-9]{2} [0-9]{2}:[0-9]{2}:[0-9]{2}$", (string)stored.Single()[1]);
            }
        }

        [Fact]
        public void LocalFilesAreListedDeletedAndLoadedIntoATemporaryDataServer()
        {
            string active = Path.Combine(Dummy.Measurements, "active");
            using (var dummy = new Dummy(manager))
            {
                // A measurement nobody reads stays in the active folder.
                dummy.Load(Dummy.Method("0.2"), true);
                string raw = null;
                // Polls until a raw file of this serial is in the active folder and holds a
                // measurement row with id 65535. An SQLiteException while the file is still being
                // written counts as not ready yet.
                Manager.Poll(() =>
                {
                    raw = Directory.GetFiles(active, "DataServer_" + dummy.Serial + "_*.raw.sqlite").FirstOrDefault();
                    try
                    {
                        return raw != null && Manager.Rows(raw, "SELECT id FROM measurement WHERE id = 65535").Count == 1;
                    }
                    catch (SQLiteException)
                    {
                        return false;
                    }
                });
                Assert.Equal(RESULT.OK, dummy.Call(c => c.Disconnect(DisconnectOptions.ABORT)));
                // The copy follows the DataServer_ naming and is listed; the Test_ file does not
                // follow it and is not listed.
                string name = Path.GetFileName(raw), copy = "DataServer_" + dummy.Serial + "_copy.raw.sqlite", test = "Test_" + dummy.Serial + ".raw.sqlite";
                File.Copy(raw, Path.Combine(active, copy));
                File.Copy(raw, Path.Combine(active, test));

                List<string> files = manager.Call(c => c.GetFiles(""));
                Assert.Contains(name, files);
                Assert.Contains(copy, files);
                Assert.DoesNotContain(test, files);
                manager.Run(c => c.DeleteFile("", copy));
                Assert.False(File.Exists(Path.Combine(active, copy)));
                // Only what GetFiles lists is deleted.
                manager.Run(c => c.DeleteFile("", test));
                Assert.True(File.Exists(Path.Combine(active, test)));
                File.Delete(Path.Combine(active, test));

                // A stored file is replayed by a DataServer of its own, which is not listed.
                DeviceInfo loaded = manager.Call(c => c.LoadFile("", name, "", ""));
                try
                {
                    Assert.Equal("temp", loaded.SerialNumber);
                    Assert.DoesNotContain(manager.Call(c => c.GetAllDevices()), d => d.SerialNumber == "temp");
                    // The replay starts with a 0x4D54 packet and holds two 0x64 packets; the raw
                    // file is gone afterwards.
                    List<Packet> replay = Dummy.ReadUntil(loaded.DataServerPort, 0x4C43);
                    Assert.Equal(0x4D54, replay[0].Id);
                    Assert.Equal(2, replay.Count(p => p.Id == 0x64));
                    Manager.Poll(() => !File.Exists(raw));
                }
                finally
                {
                    // Runs even when an assertion fails, so that the temporary DataServer and its
                    // log do not outlive the test.
                    Manager.Terminate(loaded.DataServerPort, "temp");
                    File.Delete(Path.Combine(Dummy.Measurements, "..", "logs", "DataServer_temp.log"));
                }
            }
        }

        [Fact]
        public void IndexKeepsTheMeasurementsAndUpdateFileStructMovesThemIntoTheirProject()
        {
            string index = Path.Combine(Dummy.Measurements, "index.sqlite");
            using (var dummy = new Dummy(manager))
            {
                string project = "Project" + dummy.Serial;
                try
                {
                    // Adds the _Project and _Operator keys to the method parameters.
                    dummy.Load(Dummy.Method("0.2", "_Project", project, "_Operator", "tester"), true);
                    dummy.ReadUntil(0x4C43);
                    Assert.Equal(RESULT.OK, dummy.Call(c => c.Disconnect(DisconnectOptions.ABORT)));
                    // No project was set on the DataServer: the file is in the root folder. A copy names a
                    // project outside the measurements folder.
                    string idf = dummy.Idf(), name = Path.GetFileName(idf);
                    Assert.Equal(Dummy.Measurements, Path.GetDirectoryName(idf));
                    // The checkpoint writes the write-ahead log into the main file, so the copy
                    // made next holds all the data.
                    Manager.Rows(idf, "PRAGMA wal_checkpoint(TRUNCATE)");
                    string escape = Path.Combine(Dummy.Measurements, "DataServer_" + dummy.Serial + "_escape.idf.sqlite");
                    File.Copy(idf, escape);
                    // The copy's method table names a project path that leaves the measurements
                    // folder; the later asserts show that UpdateFileStruct does not move that
                    // file.
                    Manager.Rows(escape, "UPDATE method SET v = '../escape' WHERE k = '_Project'");

                    Func<List<object[]>> indexed = () =>
                    {
                        try
                        {
                            // Joins path and file into one column; while the index is missing or
                            // busy, the query throws and an empty list is returned.
                            return Manager.Rows(index, "SELECT path || '/' || file, measurement_id, device_alias, technique, title, project, operator FROM measurements WHERE serialnumber = '" + dummy.Serial + "'");
                        }
                        catch (SQLiteException)
                        {
                            return new List<object[]>();
                        }
                    };
                    // Two rows are expected: the DataServer's own file and the escape copy.
                    Manager.Poll(() => indexed().Count == 2, 20000);
                    object[] row = indexed().Single(r => ((string)r[0]).EndsWith(name));
                    // measurement_id is read back as a long, so 1L is compared.
                    Assert.Equal(new object[] { 1L, dummy.Serial, "ChronoAmperometry", "ManagerJobTests", project, "tester" }, row.Skip(1));

                    manager.Run(c => c.UpdateFileStruct(true));
                    Assert.False(File.Exists(idf));
                    Assert.True(File.Exists(Path.Combine(Dummy.Measurements, project, name)));
                    Assert.True(File.Exists(escape));

                    // An index of an older version is dropped and made anew; the next scan (on a new
                    // file) fills it, the moved file under its project folder.
                    Manager.Rows(index, "PRAGMA user_version = 3");
                    manager.Run(c => c.UpdateFileStruct(true));
                    // The rescan makes a new index at version 5.
                    Assert.Equal(5L, Manager.Rows(index, "PRAGMA user_version").Single()[0]);
                    File.Copy(escape, Path.Combine(Dummy.Measurements, "DataServer_" + dummy.Serial + "_again.idf.sqlite"));
                    // The new copy triggers a scan, giving three rows, with the moved file under
                    // its project folder.
                    Manager.Poll(() => indexed().Count == 3 && indexed().Any(r => ((string)r[0]).EndsWith(project + "/" + name)), 20000);

                    // An index that cannot be opened fails that rescan only: the next file change starts another.
                    File.WriteAllText(index, "not an index");
                    File.Copy(escape, Path.Combine(Dummy.Measurements, "DataServer_" + dummy.Serial + "_unindexed.idf.sqlite"));
                    // The pause lets the scan that fails on the broken index run before the index
                    // is deleted.
                    Thread.Sleep(4000);
                    File.Delete(index);
                    File.Copy(escape, Path.Combine(Dummy.Measurements, "DataServer_" + dummy.Serial + "_later.idf.sqlite"));
                    // Five rows: the moved file, escape, again, unindexed and later, all found by
                    // the scan that follows the delete.
                    Manager.Poll(() => indexed().Count == 5, 20000);
                }
                finally
                {
                    // Pools are cleared first so that no open connection keeps files in the
                    // project folder.
                    SQLiteConnection.ClearAllPools();
                    if (Directory.Exists(Path.Combine(Dummy.Measurements, project)))
                    {
                        Directory.Delete(Path.Combine(Dummy.Measurements, project), true);
                    }
                }
            }
        }

        [Fact]
        public void ChannelNamesRenameListedDevicesAndTheirDataServers()
        {
            string names = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "channelnames.ini");
            // The previous contents are kept and written back in finally; a missing file comes
            // back as an empty one.
            string before = File.Exists(names) ? File.ReadAllText(names) : "";
            try
            {
                using (var dummy = new Dummy(manager))
                {
                    Func<string> shown = () => manager.Call(c => c.GetDevices()).Single(d => d.SerialNumber == dummy.Serial).DisplaySerialNumber;
                    // An INI section [ChannelNames] with serial=name lines; the change reaches
                    // DisplaySerialNumber, which is polled.
                    File.WriteAllLines(names, new[] { "[ChannelNames]", dummy.Serial + "=Bench 7" });
                    Manager.Poll(() => shown() == "Bench 7");
                    // A names file that cannot be read: the devices go back to their serial numbers.
                    File.WriteAllLines(names, new[] { "[ChannelNames]", dummy.Serial });
                    Manager.Poll(() => shown() == dummy.Serial);
                    // A serial named twice (the second time in other letter case): the first name counts.
                    File.WriteAllLines(names, new[] { "[ChannelNames]", dummy.Serial + "=Bench 7", dummy.Serial.ToLower() + "=Bench 8" });
                    Manager.Poll(() => shown() == "Bench 7");

                    // The DataServer got the name: its measurement carries it.
                    dummy.Load(Dummy.Method("0.2"), true);
                    dummy.ReadUntil(0x4C43);
                    Assert.Equal(RESULT.OK, dummy.Call(c => c.Disconnect(DisconnectOptions.ABORT)));
                    // The DeviceAlias row in the measurement metadata holds the name the
                    // DataServer got from the manager.
                    Assert.Equal("Bench 7", Manager.Rows(dummy.Idf(), "SELECT value FROM metadata WHERE key = 'DeviceAlias'").Single()[0]);
                }
            }
            finally
            {
                File.WriteAllText(names, before);
            }
        }

        [Fact]
        public void GetDriverInfoAnswersFromTheDriversThisMachineHas()
        {
            // WMI's stand-in lists the kernel modules; names match without regard to case.
            string module = Path.GetFileName(Directory.GetDirectories("/sys/module").First());
            DriverInfo found = manager.Call(c => c.GetDriverInfo(module.ToUpperInvariant()));
            Assert.True(found.Installed);
            Assert.Contains(found.Properties, p => p.Name == "Name" && p.Value == module);

            // A name that is not found is not installed and has no properties; an empty name is
            // not installed either.
            DriverInfo missing = manager.Call(c => c.GetDriverInfo("FTDIBUS"));
            Assert.False(missing.Installed);
            Assert.Empty(missing.Properties);
            Assert.False(manager.Call(c => c.GetDriverInfo("")).Installed);
        }
    }
}
