using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Thrift.Protocol;
using Thrift.Server;
using Thrift.Transport;
using ThriftDataServer;
using ThriftDataServerManager;
using Xunit;

namespace EvnoTix.Tests
{
    /// <summary>
    /// The DataSecure box stand-in as stubs/datasecure/start runs it on a loopback address, on free ports; lines of its
    /// settings can be replaced (key=value).
    /// </summary>
    public sealed class DataSecureBox : IDisposable
    {
        public readonly string IP;
        public readonly int[] Ports;                // data, config, FTP, one per instrument
        public readonly string Files;               // the box's measurements folder (its FTP root)
        public readonly string Stubs;               // stubs/datasecure: the start script, settings and the test key
        private readonly Process process;
        /// <summary>
        /// A temp file made when the box is built; it holds the merged settings passed to the start
        /// script with -s and is deleted in Dispose.
        /// </summary>
        private readonly string ini = Path.GetTempFileName();

        public DataSecureBox(string ip, bool ssh, params string[] settings)
        {
            IP = ip;
            // Walks up from the test binaries folder until one holds All.slnx; if no ancestor
            // does, GetDirectoryName reaches null at the root and Path.Combine throws.
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "All.slnx")))
            {
                folder = Path.GetDirectoryName(folder);
            }
            Stubs = Path.Combine(folder, "stubs", "datasecure");
            // Each box.ini line is replaced by the first setting whose key plus '=' starts it, so
            // "password=secret" replaces the line beginning "password=". A setting whose key has
            // no line in box.ini is not added, and each setting must contain '=', since otherwise
            // its prefix is empty and matches every line.
            string[] lines = File.ReadAllLines(Path.Combine(Stubs, "box.ini"))
                .Select(l => settings.FirstOrDefault(s => l.StartsWith(s.Substring(0, s.IndexOf('=') + 1))) ?? l).ToArray();
            File.WriteAllLines(ini, lines);
            // Three fixed ports plus one for each instrument line that has a value, so a setting
            // such as "instrument2=" takes that instrument's port away.
            Ports = FreePorts(ip, 3 + lines.Count(l => l.StartsWith("instrument") && !l.EndsWith("=")));

            // The script gets the address, the settings file, --ssh when asked, then the ports in
            // the order of Ports.
            process = Process.Start(new ProcessStartInfo("bash", $"{Stubs}/start -a {ip} -s {ini} {(ssh ? "--ssh " : "")}{string.Join(" ", Ports)}")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            // Stderr is drained on a background thread so a full pipe cannot block the script.
            new Thread(() => process.StandardError.ReadToEnd()) { IsBackground = true }.Start();
            string line;
            // Reads stdout up to the line that begins "DataSecure box WVDS" and picks up Files
            // from an earlier "files:" line; if the script exits first, ReadLine gives null, the
            // loop ends and Files may stay null.
            while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("DataSecure box WVDS"))
            {
                if (line.StartsWith("DataSecure box files: "))
                    Files = line.Substring("DataSecure box files: ".Length);
            }
            // The rest of stdout is drained in the same way once the ready line is seen.
            new Thread(() => process.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
            try
            {
                // With SSH the manager's fixed port 22 must answer too; if Poll times out, the
                // catch ends the script and deletes the settings file before rethrowing.
                foreach (int port in ssh ? new[] { Ports[2], 22 } : new[] { Ports[2] })
                {
                    DataSecureTests.Poll(() => { try { using (new TcpClient(ip, port)) return true; } catch (SocketException) { return false; } });
                }
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public static int[] FreePorts(string ip, int count)
        {
            // Binding to port 0 lets the system choose. All listeners start before any stops, so
            // the count ports are distinct. Stopping frees them for the script, which binds them
            // later.
            var listeners = Enumerable.Range(0, count).Select(i => new TcpListener(IPAddress.Parse(ip), 0)).ToList();
            listeners.ForEach(l => l.Start());
            int[] ports = listeners.Select(l => ((IPEndPoint)l.LocalEndpoint).Port).ToArray();
            listeners.ForEach(l => l.Stop());
            return ports;
        }

        /// <summary>The settings a client gives the manager for this box; the password is left unset unless given.</summary>
        public DataSecureSettings Settings(string serial, string password = null)
        {
            // Data, config and FTP ports come from Ports[0], [1] and [2]; the FTP login is fixed
            // to what the stub box accepts.
            var settings = new DataSecureSettings
            {
                SerialNumber = serial, IP = IP, Port = Ports[0], CfgPort = Ports[1], FtpPort = Ports[2], FtpUser = "gartenia", FtpPassword = "datasecure"
            };
            if (password != null)
                settings.Password = password;
            return settings;
        }

        public void Dispose()
        {
            // TERM lets the start script end the FTP server, sshd and the box with it
            Process.Start("bash", "-c 'kill " + process.Id + "'").WaitForExit();
            // The wait is bounded to 10 s, and the settings file is deleted whether or not the
            // script has ended.
            process.WaitForExit(10000);
            File.Delete(ini);
        }
    }

    /// <summary>
    /// A served manager with one box added, on 127.0.0.2 where the box's sshd can take port 22 (the manager's fixed SSH
    /// port) without meeting a host's sshd.
    /// </summary>
    public sealed class DataSecureFixture : IDisposable
    {
        public const string Serial = "DS-A";
        public readonly ManagerFixture Manager;
        /// <summary>
        /// Built in a field initializer, before the constructor body, so a failing ManagerFixture
        /// can still dispose it in the catch.
        /// </summary>
        public readonly DataSecureBox Box = new DataSecureBox("127.0.0.2", true);
        public readonly Stopwatch Added;

        public DataSecureFixture()
        {
            try
            {
                Manager = new ManagerFixture();
                // Call needs a result, so the lambda returns a dummy 0.
                Manager.Call(c => { c.AddDataSecure(Box.Settings(Serial)); return 0; });
            }
            catch
            {
                Manager?.Dispose();
                Box.Dispose();
                throw;
            }
            // Started only after the box is registered; the measuring test sleeps until 6 s have
            // passed on it, past the manager's first 5 s poll.
            Added = Stopwatch.StartNew();
        }

        public void Dispose()
        {
            // The box is removed from the manager while both still run, then the box is stopped,
            // then the manager.
            Manager.Call(c => { c.RemoveDataSecure(Serial); return 0; });
            Box.Dispose();
            Manager.Dispose();
            // the files of the box instruments' DataServers (and of the one LoadFile started)
            string measurements = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataServer", "measurements");
            // Serials of every instrument the tests give a box (A1234, A1235 of the shared box,
            // B2001 and B3001 of the short-lived ones) plus the _temp_ files that LoadFile writes.
            foreach (string file in Directory.GetFiles(measurements, "DataServer_*", SearchOption.AllDirectories)
                .Where(f => new[] { "_A1234_", "_A1235_", "_B2001_", "_B3001_", "_temp_" }.Any(Path.GetFileName(f).Contains)))
            {
                File.Delete(file);
            }
        }
    }

    /// <summary>
    /// xUnit shares one DataSecureFixture across these tests, so they use the same manager and box
    /// and see files earlier tests left, such as updates/wivi.sh.
    /// </summary>
    public class DataSecureTests : IClassFixture<DataSecureFixture>
    {
        private static readonly string Measurements = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataServer", "measurements");
        private readonly DataSecureFixture fixture;
        private readonly ManagerFixture manager;
        private readonly DataSecureBox box;

        public DataSecureTests(DataSecureFixture fixture)
        {
            this.fixture = fixture;
            manager = fixture.Manager;
            box = fixture.Box;
        }

        [Fact]
        public void AddDataSecureListsItsInstrumentsWithTheirDataServersAndTheBoxInfo()
        {
            // The list is rebuilt on each 5 s poll and leaves out DataServers that a client holds connected.
            Func<List<DeviceInfo>> listed = () => manager.Call(c => c.GetDevices()).Where(d => d.SerialNumberDataSecure == DataSecureFixture.Serial).OrderBy(d => d.SlotId).ToList();
            // Waits until both instruments of DS-A have appeared after a poll.
            Poll(() => listed().Count == 2);
            List<DeviceInfo> devices = listed();
            // A1235 has no PIP serial, so its entry ends with the space before the empty field.
            Assert.Equal(new[] { "A1234 1/2 P0501", "A1235 1/3 " }, devices.Select(d => $"{d.SerialNumber} {d.RackId}/{d.SlotId} {d.SerialNumberPIP}"));
            Assert.All(devices, d => Assert.Equal(Shared.TDeviceDriver.Ddr_UsbWifi, d.DriverClass));
            // each has its own DataServer, connected to its instrument through the box
            Assert.Equal(new[] { "IVA1234", "IVA1235" }, devices.Select(d => DataServer(d.DataServerPort, c => c.GetDeviceRecord()).SerialNumber));

            DataSecureInfo info = manager.Call(c => c.GetDataSecureInfo(DataSecureFixture.Serial));
            // Model and versions are the values the stub box reports.
            Assert.Equal(new[] { "DS-2", "1.2", "1.60", "mmcblk0p1" }, new[] { info.Model, info.VersionHw, info.VersionApp, info.BootDevice });
            Assert.True(info.StorageTotal >= info.StorageAvailable && info.StorageAvailable > 0);
            Assert.Equal(7948206080, info.SDCardCapacity);

            string row = null;
            // The list view belongs to the UI thread that created it, so it is read through
            // Invoke; the first row's subitems are joined with spaces.
            manager.Form.Invoke(new Action(() => row = string.Join(" ", manager.Form.listView2.Items[0].SubItems.Cast<System.Windows.Forms.ListViewItem.ListViewSubItem>().Select(s => s.Text))));
            Assert.StartsWith("DS-A 127.0.0.2 DS-2 1.60", row);
        }

        [Fact]
        public void TimeSetAndRestartReachTheBoxAndRefusedCommandsComeBackFalse()
        {
            Assert.True(manager.Call(c => c.RunDataSecureUpdateDateTime(DataSecureFixture.Serial, true)));
            // After the call with true, the box clock is checked to read about 125 h behind local
            // time, within 0.1 h.
            DataSecureInfo info = InfoWhen(DataSecureFixture.Serial, i => Math.Abs((DateTime.Now - Convert.ToDateTime(i.DateTime)).TotalHours - 125) < 0.1);
            Assert.InRange((DateTime.Now - Convert.ToDateTime(info.DateTime)).TotalHours, 124.9, 125.1);
            Assert.True(manager.Call(c => c.RunDataSecureUpdateDateTime(DataSecureFixture.Serial, false)));
            Assert.True(manager.Call(c => c.RestartDataSecure(DataSecureFixture.Serial)));
            // A restart shows as an uptime under 120 s; the later call with false has by then
            // brought the box time back near local time.
            info = InfoWhen(DataSecureFixture.Serial, i => i.Uptime < 120);
            Assert.InRange(info.Uptime, 0, 119);
            Assert.InRange((DateTime.Now - Convert.ToDateTime(info.DateTime)).TotalMinutes, -0.5, 1.5);      // the box tells minutes

            // a box that takes the time but not a restart, and wants a password
            using (var locked = new DataSecureBox("127.0.0.1", false, "commands=rtc time set", "password=secret", "instrument1=CompactStat;IVB2001;;3.1;4.22;2;1;1", "instrument2="))
            {
                // With the wrong password the manager gets no info, so Model stays null.
                manager.Call(c => { c.AddDataSecure(locked.Settings("DS-L", "wrong")); return 0; });
                try
                {
                    Assert.Null(manager.Call(c => c.GetDataSecureInfo("DS-L")).Model);
                    // Adding the same serial again replaces its settings; InfoWhen waits for the
                    // next poll to use the right password.
                    manager.Call(c => { c.AddDataSecure(locked.Settings("DS-L", "secret")); return 0; });
                    Assert.Equal("DS-2", InfoWhen("DS-L", i => i.Model != null).Model);

                    // This box's allowed commands include the time set but not a restart, so only
                    // the restart comes back false.
                    Assert.False(manager.Call(c => c.RestartDataSecure("DS-L")));
                    Assert.True(manager.Call(c => c.RunDataSecureUpdateDateTime("DS-L", false)));
                    DataSecureSettings unreachable = locked.Settings("DS-L", "secret");
                    // A freshly freed port where nothing listens, so the config command cannot
                    // connect and returns false.
                    unreachable.CfgPort = DataSecureBox.FreePorts("127.0.0.1", 1)[0];
                    manager.Call(c => { c.AddDataSecure(unreachable); return 0; });
                    Assert.False(manager.Call(c => c.RunDataSecureUpdateDateTime("DS-L", false)));
                }
                finally
                {
                    // Runs before the using block stops the box, so the manager stops polling DS-L
                    // first.
                    manager.Call(c => { c.RemoveDataSecure("DS-L"); return 0; });
                }
            }
        }

        [Fact]
        public void FilesOnTheBoxAreListedDeletedUploadedAndLoadedIntoADataServer()
        {
            // A measurement of A1235 through the box, not read by a client: its raw file stays, and the box keeps a log
            // of the instrument's link.
            int port = Port("A1235");
            // Starts a three-point sweep on A1235. The poll below waits for its raw file in the
            // active folder to hold the row with id 65535.
            Start(port);
            string raw = null;
            Poll(() =>
            {
                try
                {
                    // The first match of the pattern is taken; a file still being set up throws
                    // SQLiteException, and the poll retries.
                    return (raw = Directory.GetFiles(Path.Combine(Measurements, "active"), "DataServer_A1235_*.raw.sqlite").FirstOrDefault()) != null
                        && global::Tests.DataServer.MeasurementJobTests.Rows(raw, "SELECT id FROM measurement WHERE id = 65535").Count == 1;
                }
                catch (SQLiteException)
                {
                    return false;       // the file is still being set up
                }
            });
            // Aborting with no client having read the stream leaves the raw file in place for
            // LoadFile later.
            Assert.Equal(RESULT.OK, DataServer(port, c => c.Disconnect(DisconnectOptions.ABORT)));
            // Written straight into the box folder, so the listing below can be checked to leave
            // it out.
            File.WriteAllText(Path.Combine(box.Files, "notes.txt"), "x");

            string log = null;
            // The box writes the A1235 link log asynchronously, so the poll waits for it to
            // appear.
            Poll(() => (log = Directory.GetFiles(box.Files, "A1235_*.log").Select(Path.GetFileName).LastOrDefault()) != null);
            List<string> files = manager.Call(c => c.GetFiles(DataSecureFixture.Serial));
            Assert.Contains(log, files);
            Assert.DoesNotContain("notes.txt", files);
            // The deletion happens on the box's FTP root, which the next assert checks directly.
            manager.Call(c => { c.DeleteFile(DataSecureFixture.Serial, log); return 0; });
            Assert.False(File.Exists(Path.Combine(box.Files, log)));

            Assert.True(manager.Call(c => c.UploadUpdateFile(DataSecureFixture.Serial, "wivi.sh", Encoding.ASCII.GetBytes("echo 1\n"))));
            // The second upload overwrites the first, so only "echo 2" remains.
            Assert.True(manager.Call(c => c.UploadUpdateFile(DataSecureFixture.Serial, "wivi.sh", Encoding.ASCII.GetBytes("echo 2\n"))));
            Assert.Equal("echo 2\n", File.ReadAllText(Path.Combine(box.Files, "updates", "wivi.sh")));
            // An unknown serial gives false rather than an exception.
            Assert.False(manager.Call(c => c.UploadUpdateFile("no such box", "wivi.sh", new byte[1])));

            // LoadFile starts a DataServer with the box's settings that replays the file to its reader.
            DeviceInfo loader = manager.Call(c => c.LoadFile(DataSecureFixture.Serial, Path.GetFileName(raw), "", ""));
            try
            {
                // Reads the loader's replay until the packet with id 0x4C43 arrives; the first
                // packet carries the id Start uses for the method.
                List<Packet> replay = ReadUntil(loader.DataServerPort, 0x4C43);
                Assert.Equal(0x4D54, replay[0].Id);
                Assert.Equal(3, replay.Count(p => p.Id == 0x64));
                // Once loaded, the raw file is no longer in the active folder.
                Assert.False(File.Exists(raw));
            }
            finally
            {
                // TERMINATE in finally stops the loader's DataServer even when an assert failed.
                DataServer(loader.DataServerPort, c => c.Disconnect(DisconnectOptions.TERMINATE));
            }
        }

        [Fact]
        public void UpdateCommandCopiesTheScriptAndMakesItRunnableOverSsh()
        {
            // The copy lands in a bin folder beside the box's files folder.
            string script = Path.Combine(box.Files, "updates", "wivi.sh"), copy = Path.Combine(box.Files, "..", "bin", "wivi.sh");
            string key = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ds_key");
            Directory.CreateDirectory(Path.GetDirectoryName(script));
            File.WriteAllText(script, "echo update\n");
            // No key is built into the manager: without the key file beside it there is no login.
            File.Delete(key);
            // No key file, so there is no login and the call fails.
            Assert.False(manager.Call(c => c.RunDataSecureUpdateCommand(DataSecureFixture.Serial)));
            // With the key present but the script deleted, the call must still fail.
            File.Copy(Path.Combine(box.Stubs, "ds_key"), key);
            File.Delete(script);
            Assert.False(manager.Call(c => c.RunDataSecureUpdateCommand(DataSecureFixture.Serial)));

            File.WriteAllText(script, "echo update\n");
            // With key and script both present, the copy must match the script and carry mode 755,
            // read back through stat -c %a.
            Assert.True(manager.Call(c => c.RunDataSecureUpdateCommand(DataSecureFixture.Serial)));
            Assert.Equal("echo update\n", File.ReadAllText(copy));
            var stat = Process.Start(new ProcessStartInfo("stat", "-c %a " + copy) { UseShellExecute = false, RedirectStandardOutput = true });
            Assert.Equal("755", stat.StandardOutput.ReadToEnd().Trim());
        }

        [Fact]
        public void DataServerOfABoxInstrumentMeasuresThroughTheBoxAndUploadsToIt()
        {
            // later polls resend the settings to the DataServers: they keep the box's version
            Thread.Sleep(Math.Max(0, 6000 - (int)fixture.Added.ElapsedMilliseconds));
            int port = Port("A1234");
            // Abort then Connect gives a fresh link; the box then shows exactly one .active file
            // for A1234.
            Assert.Equal(RESULT.OK, DataServer(port, c => c.Disconnect(DisconnectOptions.ABORT)));
            Assert.Equal(RESULT.OK, DataServer(port, c => c.Connect()));
            Assert.Equal("IVA1234", DataServer(port, c => c.GetDeviceRecord()).SerialNumber);
            Assert.Single(Directory.GetFiles(box.Files, "A1234_*.active"));

            Start(port);
            List<Packet> stream = ReadUntil(port, 0x4C43);
            Packet dataFile = stream.Single(p => p.Id == 0x4446);
            // The first 4 bytes of the packet data are skipped, and the rest is the ASCII path of
            // the idf under Measurements.
            string idf = Measurements + "/" + Encoding.ASCII.GetString(dataFile.Data, 4, dataFile.Data.Length - 4);
            List<object[]> points = global::Tests.DataServer.MeasurementJobTests.Rows(idf, "SELECT x, y FROM point ORDER BY point_id");
            // Rounding to 6 places absorbs floating error in the 0.1, 0.2, 0.3 steps of the sweep.
            Assert.Equal(new[] { 0.1, 0.2, 0.3 }, points.Select(p => Math.Round((double)p[0], 6)));
            // Each y equals x / 10000 to 9 places, the reply of the stub instrument.
            Assert.All(points, p => Assert.Equal((double)p[0] / 10000, (double)p[1], 9));
            // Ordered by key, DataSecure comes before DataSecureVers, giving the serial, then the
            // box's version.
            Assert.Equal(new object[] { "DS-A", "1.60" }, global::Tests.DataServer.MeasurementJobTests.Rows(idf, "SELECT value FROM metadata WHERE key IN ('DataSecure', 'DataSecureVers') ORDER BY key").Select(r => r[0]));

            // A DataServer upload ends up in the box's files folder.
            Assert.Equal(RESULT.OK, DataServer(port, c => c.UploadFile("A1234_notes.txt", Encoding.ASCII.GetBytes("cell 4"))));
            Assert.Equal("cell 4", File.ReadAllText(Path.Combine(box.Files, "A1234_notes.txt")));
            Assert.Equal(RESULT.OK, DataServer(port, c => c.Disconnect(DisconnectOptions.ABORT)));
        }

        [Fact]
        public void LoadFileReplaysTheBoxRecordOfAMeasurement()
        {
            int port = Port("A1234");
            Assert.Equal(RESULT.OK, DataServer(port, c => c.Disconnect(DisconnectOptions.ABORT)));
            Assert.Equal(RESULT.OK, DataServer(port, c => c.Connect()));
            // The log name comes from the active file before the measurement, as that file's name
            // with a .log extension.
            string record = Path.GetFileName(Path.ChangeExtension(Directory.GetFiles(box.Files, "A1234_*.active").Single(), ".log"));
            Start(port);
            string measured = Idf(ReadUntil(port, 0x4C43));
            Assert.Equal(RESULT.OK, DataServer(port, c => c.Disconnect(DisconnectOptions.ABORT)));
            // Waits until the manager lists the log, which the box writes asynchronously.
            Poll(() => manager.Call(c => c.GetFiles(DataSecureFixture.Serial)).Contains(record));

            // Loads the log into the "Replayed" folder with the "again" suffix, as the path check
            // below expects.
            DeviceInfo loader = manager.Call(c => c.LoadFile(DataSecureFixture.Serial, record, "Replayed", "again"));
            try
            {
                List<Packet> replay = ReadUntil(loader.DataServerPort, 0x4C43);
                // Keeps only these four ids, distinct, in first-seen order, so they must first
                // appear in this order.
                Assert.Equal(new[] { 0x4C40, 0x64, 0xFFFF, 0x4C43 }, replay.Select(p => p.Id).Where(new[] { 0x4C40, 0x64, 0xFFFF, 0x4C43 }.Contains).Distinct());
                string replayed = Idf(replay);
                Assert.Matches("/Replayed/DataServer_temp_[-0-9_]+_again\\.idf\\.sqlite$", replayed);
                Func<string, List<object[]>> points = idf => global::Tests.DataServer.MeasurementJobTests.Rows(idf, "SELECT t, x, y FROM point ORDER BY point_id");
                Assert.Equal(3, points(measured).Count);
                // The replay must give the same t, x and y points as the live measurement.
                Assert.Equal(points(measured), points(replayed));

                // A log name that does not exist makes LoadFile fail.
                Assert.Equal(RESULT.FAILED, DataServer(loader.DataServerPort, c => c.LoadFile("A1234_none.log")));
            }
            finally
            {
                DataServer(loader.DataServerPort, c => c.Disconnect(DisconnectOptions.TERMINATE));
                // Cleanup removes the replay folder and the log the box left in the active folder.
                if (Directory.Exists(Path.Combine(Measurements, "Replayed")))
                    Directory.Delete(Path.Combine(Measurements, "Replayed"), true);
                File.Delete(Path.Combine(Measurements, "active", record));
            }
        }

        /// <summary>The processed file (idf) that a measurement's stream names.</summary>
        private static string Idf(List<Packet> stream)
        {
            // Single throws if the stream names no data file or more than one.
            Packet dataFile = stream.Single(p => p.Id == 0x4446);
            return Measurements + "/" + Encoding.ASCII.GetString(dataFile.Data, 4, dataFile.Data.Length - 4);
        }

        [Fact]
        public void RemoveDataSecureShutsItsDataServersDownAndTellsTheClients()
        {
            var client = new ClientDouble();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // A Thrift pool server on a loopback port serves the double, so the manager's
            // callbacks reach this test.
            var server = new TThreadPoolServer(new DataServerClientService.Processor(client), new TServerSocket(listener));
            new Thread(server.Serve) { IsBackground = true }.Start();
            int clientPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            using (var other = new DataSecureBox("127.0.0.1", false, "instrument1=CompactStat;IVB3001;;3.1;4.22;3;1;1", "instrument2="))
            {
                manager.Call(c => { c.AddDataSecure(other.Settings("DS-R")); return 0; });
                manager.Call(c => { c.RegisterAsClient(clientPort); return 0; });
                try
                {
                    // With instrument2 emptied, DS-R has exactly one device.
                    DeviceInfo device = Assert.Single(manager.Call(c => c.GetAllDevices()).Where(d => d.SerialNumberDataSecure == "DS-R"));
                    Assert.Equal("B3001", device.SerialNumber);

                    manager.Call(c => { c.RemoveDataSecure("DS-R"); return 0; });
                    // DeviceRemoved is called back asynchronously, so the test polls for it.
                    Poll(() => client.Removed.Contains("B3001"));
                    Assert.DoesNotContain(manager.Call(c => c.GetAllDevices()), d => d.SerialNumberDataSecure == "DS-R");
                    // The removed DataServer's port no longer accepts connections.
                    Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", device.DataServerPort));
                    // The shared box's two devices are left untouched.
                    Assert.Equal(2, manager.Call(c => c.GetAllDevices()).Count(d => d.SerialNumberDataSecure == DataSecureFixture.Serial));
                }
                finally
                {
                    // Removing and deregistering again in finally leaves the manager clean even
                    // when an assert failed.
                    manager.Call(c => { c.RemoveDataSecure("DS-R"); c.DeRegisterAsClient(clientPort); return 0; });
                    server.Stop();
                }
            }
        }

        private class ClientDouble : DataServerClientService.Iface
        {
            public readonly List<string> Removed = new List<string>();
            public void DeviceAdded(DeviceInfo deviceinfo, DeviceStatus devicestatus) { }
            /// <summary>
            /// Thrift pool threads call this while the test thread polls Removed, so additions are
            /// locked.
            /// </summary>
            public void DeviceRemoved(string serialnumber) { lock (Removed) Removed.Add(serialnumber); }
            public void MeasurementAdded(string serialnumber, string filename, int id) { }
            public void SetDeviceStatus(string serialnumber, DeviceStatus status) { }
            public void KeepAlive() { }
        }

        /// <summary>Waits for the manager's 5 s poll to bring info that passes the check.</summary>
        private DataSecureInfo InfoWhen(string serial, Func<DataSecureInfo, bool> check)
        {
            DataSecureInfo info = null;
            // The info is assigned inside the check, so the last fetched value, the one that
            // passed, is returned.
            Poll(() => check(info = manager.Call(c => c.GetDataSecureInfo(serial))));
            return info;
        }

        private int Port(string serial)
        {
            // Single throws unless exactly one device has the serial.
            return manager.Call(c => c.GetAllDevices()).Single(d => d.SerialNumber == serial).DataServerPort;
        }

        private static T DataServer<T>(int port, Func<DataServerService.Client, T> call)
        {
            // Each call opens and closes its own connection to the DataServer on loopback.
            using (var transport = new TSocket("127.0.0.1", port))
            using (var client = new DataServerService.Client(new TBinaryProtocol(transport)))
            {
                transport.Open();
                return call(client);
            }
        }

        /// <summary>Public variables, the method (MT) of a sweep of three points, and RunMethod, as the measurement software sends them.</summary>
        private static void Start(int port)
        {
            // A fixed 83-byte buffer with only its first byte set.
            var publicVariables = new byte[83];
            publicVariables[0] = 2;
            Assert.Equal(RESULT.OK, DataServer(port, c => c.WritePacket(new Packet { Id = 0x5000, Data = publicVariables })));
            var parameters = new Dictionary<string, string>
            {
                { "Method", "LinearSweep" }, { "E start", "0.1" }, { "E end", "0.3" }, { "E step", "0.1" }, { "Interval time", "0.05" }, { "Dconfig", "0" }
            };
            using (var memory = new MemoryStream())
            {
                // The Method is serialized with Thrift's binary protocol into memory, and those
                // bytes become the packet data; the order is public variables, then method, then
                // RunMethod.
                new Method { Parameters = parameters }.Write(new TBinaryProtocol(new TStreamTransport(memory, memory)));
                Assert.Equal(RESULT.OK, DataServer(port, c => c.WritePacket(new Packet { Id = 0x4D54, Data = memory.ToArray() })));
            }
            Assert.Equal(RESULT.OK, DataServer(port, c => c.RunMethod()));
        }

        private static List<Packet> ReadUntil(int port, int id)
        {
            var packets = new List<Packet>();
            Poll(() =>
            {
                // Reads until a packet with null Data shows nothing is queued. Poll repeats this
                // and adds to the same list until the id is seen.
                for (Packet p; (p = DataServer(port, c => c.ReadPacket())).Data != null;)
                {
                    packets.Add(p);
                }
                return packets.Any(p => p.Id == id);
            });
            return packets;
        }

        internal static void Poll(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            // The check runs first, so a condition already true returns at once; otherwise it
            // fails with "timed out" after 10 s.
            while (!done())
            {
                Assert.True(clock.ElapsedMilliseconds < 10000, "timed out");
                Thread.Sleep(100);
            }
        }
    }
}
