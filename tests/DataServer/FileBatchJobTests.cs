using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Shared;
using Thrift.Protocol;
using Thrift.Transport;
using ThriftDataServer;
using Xunit;

namespace Tests.DataServer
{
    /// <summary>
    /// Files, a batch, device commands and recovery through a
    /// DataServerService.Client against the simulated instrument.
    /// </summary>
    public class FileBatchJobTests : DataServerTestBase
    {
        private static readonly string Measurements = Path.Combine(Path.GetDirectoryName(typeof(FileBatchJobTests).Assembly.Location), "DataServer", "measurements");
        private static readonly string Active = Path.Combine(Measurements, "active");

        private static byte[] Binary(TBase t)
        {
            using (var memory = new MemoryStream())
            using (var protocol = new TBinaryProtocol(new TStreamTransport(memory, memory)))
            {
                t.Write(protocol);
                return memory.ToArray();
            }
        }

        private static long Scalar(string file, string sql)
        {
            using (var connection = new SQLiteConnection("Data Source=" + file))
            using (var command = new SQLiteCommand(sql, connection))
            {
                connection.Open();
                return Convert.ToInt64(command.ExecuteScalar());
            }
        }

        private static void RemoveFiles(string serial)
        {
            Directory.CreateDirectory(Measurements);
            foreach (string file in Directory.GetFiles(Measurements, "*_" + serial + "*", SearchOption.AllDirectories))
            {
                File.Delete(file);
            }
        }

        private static Dictionary<string, string> Method(string technique, string duration, params string[] more)
        {
            var p = new Dictionary<string, string> { { "Method", "Transients" }, { "Technique", technique }, { "E start", "0.5" },
                { "Duration", duration }, { "Interval time", "0.1" }, { "Dconfig", "0" }, { "Current Range", "1mA" } };
            for (int i = 0; i < more.Length; i += 2)
            {
                p[more[i]] = more[i + 1];
            }
            return p;
        }

        /// <summary>Connects the simulated instrument and sends the public variables.</summary>
        private void Connect(string serial)
        {
            RemoveFiles(serial);
            Assert.Equal(RESULT.OK, Call(c => c.SetUSBDeviceSettings(DummySettings(serial))));
            Assert.Equal(RESULT.OK, Call(c => c.Connect()));
            var publicVariables = new byte[83];
            publicVariables[0] = 2;
            Assert.Equal(RESULT.OK, Call(c => c.WritePacket(new Packet { Id = 0x5000, Data = publicVariables })));
        }

        /// <summary>Sends the method as MT and as the device's M packet, and starts it.</summary>
        private void Run(Dictionary<string, string> parameters)
        {
            byte[] method = Binary(new Method { Parameters = parameters });
            byte[] m = new byte[] { (byte)method.Length, (byte)(method.Length >> 8) }.Concat(method).ToArray();
            Assert.Equal(RESULT.OK, Call(c => c.WritePacket(new Packet { Id = 0x4D54, Data = method })));
            Assert.Equal(RESULT.OK, Call(c => c.WritePacket(new Packet { Id = 0x4D00, Data = m })));
            Assert.Equal(RESULT.OK, Call(c => c.RunMethod()));
        }

        /// <summary>Reads packets until one with the id arrives; onData sees each count of data records.</summary>
        private List<Packet> ReadUntil(int id, Action<int> onData = null)
        {
            return Call(c =>
            {
                var packets = new List<Packet>();
                var clock = Stopwatch.StartNew();
                while (!packets.Any(p => p.Id == id) && clock.ElapsedMilliseconds < 30000)
                {
                    Packet p = c.ReadPacket();
                    if (p.Data == null)
                    {
                        Thread.Sleep(20);
                        continue;
                    }
                    packets.Add(p);
                    if (p.Id == 0x64)
                    {
                        onData?.Invoke(packets.Count(q => q.Id == 0x64));
                    }
                }
                Assert.Contains(packets, p => p.Id == id);
                return packets;
            });
        }

        private static string Points(string idf)
        {
            using (var connection = new SQLiteConnection("Data Source=" + idf))
            using (var command = new SQLiteCommand("SELECT group_concat(t || ':' || y || ':' || z, ' ') FROM point", connection))
            {
                connection.Open();
                return (string)command.ExecuteScalar();
            }
        }

        [Fact]
        public void LoadFileReplaysStoredFileRefeedsTestFileAndDeleteFileTakesIndexedFiles()
        {
            Connect("Z6");
            Run(Method("ChronoAmperometry", "0.2"));
            string raw;
            var clock = Stopwatch.StartNew();
            while (true)
            {
                raw = Directory.GetFiles(Active, "DataServer_Z6_*.raw.sqlite").FirstOrDefault();
                try
                {
                    if (raw != null && Scalar(raw, "SELECT count(*) FROM measurement WHERE id = 65535") == 1)
                    {
                        break;
                    }
                }
                catch (SQLiteException)
                {
                    // The file is still being set up.
                }
                Assert.True(clock.ElapsedMilliseconds < 10000);
                Thread.Sleep(20);
            }
            // Not read by the client, the raw file stays behind after the disconnect.
            Assert.Equal(RESULT.OK, Call(c => c.Disconnect(DisconnectOptions.ABORT)));
            File.Copy(raw, Path.Combine(Active, "Test_Z6.raw.sqlite"), true);

            // A Test file is fed through the processor again: a new measurement file with the same points.
            Assert.Equal(RESULT.OK, Call(c => c.Connect()));
            Assert.Equal(RESULT.OK, Call(c => c.LoadFile("Test_Z6.raw.sqlite")));
            ReadUntil(0x4C43);
            string[] idf = Directory.GetFiles(Measurements, "DataServer_Z6_*.idf.sqlite").OrderBy(f => f).ToArray();
            Assert.Equal(2, idf.Length);
            Assert.Equal(2, Scalar(idf[1], "SELECT count(*) FROM point"));
            Assert.Equal(Points(idf[0]), Points(idf[1]));
            Assert.Equal(RESULT.OK, Call(c => c.Disconnect(DisconnectOptions.ABORT)));

            // A stored DataServer file is replayed to the reader, then removed.
            Assert.Equal(RESULT.FAILED, Call(c => c.LoadFile("DataServer_Z6_missing.raw.sqlite")));
            Assert.Equal(RESULT.OK, Call(c => c.LoadFile(Path.GetFileName(raw))));
            List<Packet> replay = ReadUntil(0x4C43);
            Assert.Equal(0x4D54, replay[0].Id);
            Assert.Equal(2, replay.Count(p => p.Id == 0x64));
            Assert.Equal(new[] { 0xFFFF, 0x4C43 }, replay.Skip(replay.Count - 2).Select(p => p.Id));
            Assert.False(File.Exists(raw));

            // An index file takes the files it lists along.
            string ibi = Path.Combine(Active, "DataServer_Batch_Z6_index.ibi.sqlite");
            using (var connection = new SQLiteConnection("Data Source=" + ibi))
            using (var command = new SQLiteCommand("CREATE TABLE measurement (id INTEGER, data BLOB, raw BLOB); INSERT INTO measurement VALUES (21062, @f, @f)", connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("@f", System.Text.Encoding.ASCII.GetBytes("Test_Z6.raw.sqlite"));
                command.ExecuteNonQuery();
            }
            Assert.Equal(RESULT.OK, Call(c => c.DeleteFile(Path.GetFileName(ibi))));
            Assert.False(File.Exists(ibi));
            Assert.False(File.Exists(Path.Combine(Active, "Test_Z6.raw.sqlite")));
            RemoveFiles("Z6");
        }

        [Fact]
        public void FileCallsRefuseNamesOutsideTheFolderAndMissingFiles()
        {
            Assert.Equal(RESULT.OK, Call(c => c.SetUSBDeviceSettings(DummySettings("Z5"))));
            Assert.Equal(RESULT.FAILED, Call(c => c.LoadFile("DataServer_/../../escape.raw.sqlite")));
            Assert.Equal(RESULT.FAILED, Call(c => c.LoadFile("Test_/../../escape.raw.sqlite")));
            Assert.Equal(RESULT.FAILED, Call(c => c.DeleteFile("DataServer_/../../escape.raw.sqlite")));
            // Deleting what is not there succeeds and leaves nothing behind.
            Assert.Equal(RESULT.OK, Call(c => c.DeleteFile("DataServer_Z5_none.raw.sqlite")));
            Assert.Equal(RESULT.OK, Call(c => c.DeleteFile("DataServer_Batch_Z5_none.ibi.sqlite")));
            Assert.False(File.Exists(Path.Combine(Active, "DataServer_Batch_Z5_none.ibi.sqlite")));
        }

        [Fact]
        public void BatchRunsItsLinesWritesIndexAndTablesAndEndsWithClosedPacket()
        {
            using (var manager = new ManagerDouble())
            {
                Connect("Z7");
                var none = new Dictionary<string, string>();
                var batch = new BatchMethod
                {
                    Properties = new Dictionary<string, string> { { "Version", "1" } },
                    Lines = new List<BatchLine>
                    {
                        new BatchLine { Action = BatchLineAction.DefineMethod, LineActive = true, Properties = Method("ChronoAmperometry", "0.2") },
                        new BatchLine { Action = BatchLineAction.Loop, LineActive = true, Properties = new Dictionary<string, string> { { "LoopCycles", "2" } } },
                        new BatchLine { Action = BatchLineAction.ExecuteMethod, LineActive = true, Properties = none },
                        new BatchLine { Action = BatchLineAction.DirectCommand, LineActive = true, Properties = new Dictionary<string, string> { { "SetStatusPar", "True" }, { "SetStatusPar.Value", "5" } } },
                        new BatchLine { Action = BatchLineAction.DirectCommand, LineActive = true, Properties = new Dictionary<string, string> { { "WaitForStatusPar", "True" }, { "WaitForStatusPar.Value", "5" }, { "WaitForStatusPar.TimeOut", "10" } } },
                        // The instrument's digital input is low, so this wait ends at once.
                        new BatchLine { Action = BatchLineAction.DirectCommand, LineActive = true, Properties = new Dictionary<string, string> { { "WaitForDigin1", "True" }, { "WaitForDigin1.WaitForHi", "False" }, { "WaitForDigin1.TimeOut", "30" } } },
                        new BatchLine { Action = BatchLineAction.LoopEnd, LineActive = true, Properties = none },
                    }
                };
                Assert.Equal(RESULT.OK, Call(c => c.WritePacket(new Packet { Id = 0x424D, Data = Binary(batch) })));
                List<Packet> packets = ReadUntil(0x4245);
                Assert.Equal(2, packets.Count(p => p.Id == 0xFFFF));
                Assert.Equal(12, packets.Count(p => p.Id == 0x4250));

                string ibi = Path.Combine(Active, System.Text.Encoding.ASCII.GetString(packets.Last().Data));
                Assert.Equal(5, Scalar(ibi, "SELECT count(*) FROM measurement WHERE id = 21062"));
                string idf = Directory.GetFiles(Measurements, "DataServer_Batch_Z7_*.idf.sqlite").Single();
                Assert.Equal(2, Scalar(idf, "SELECT count(*) FROM measurement"));
                Assert.Equal(4, Scalar(idf, "SELECT count(*) FROM point"));
                Assert.Equal(12, Scalar(idf, "SELECT count(*) FROM batchprogress"));
                Assert.Equal(1, Scalar(idf, "SELECT count(*) FROM batchmethod WHERE k = 'Version' AND v = '1'"));
                Assert.Equal(0x4245, Scalar(idf, "SELECT id FROM batchpackets ORDER BY rowid DESC LIMIT 1"));
                Assert.Equal(new[] { "SetStatusPar 5", "GetStatusPar 5", "SetStatusPar 5", "GetStatusPar 5" }, manager.Calls.Where(c => c.Contains("StatusPar")));

                Assert.Equal(RESULT.OK, Call(c => c.Disconnect(DisconnectOptions.ABORT)));
                Assert.Equal(RESULT.OK, Call(c => c.DeleteFile(Path.GetFileName(ibi))));
                Assert.Empty(Directory.GetFiles(Active, "DataServer_Batch_Z7_*"));
                RemoveFiles("Z7");
            }
        }

        [Fact]
        public void BatchWithoutVersionOnlyClosesTheBatch()
        {
            Connect("Z4");
            var batch = new BatchMethod
            {
                Properties = new Dictionary<string, string>(),
                Lines = new List<BatchLine> { new BatchLine { Action = BatchLineAction.ExecuteMethod, LineActive = true, Properties = new Dictionary<string, string>() } }
            };
            Assert.Equal(RESULT.OK, Call(c => c.WritePacket(new Packet { Id = 0x424D, Data = Binary(batch) })));
            List<Packet> packets = ReadUntil(0x4245);
            Assert.DoesNotContain(packets, p => p.Id == 0x4250 || p.Id == 0x4D54);
            Assert.Equal(0, Scalar(Directory.GetFiles(Measurements, "DataServer_Batch_Z4_*.idf.sqlite").Single(), "SELECT count(*) FROM measurement"));
            Assert.Equal(RESULT.OK, Call(c => c.Disconnect(DisconnectOptions.ABORT)));
            RemoveFiles("Z4");
        }

        [Fact]
        public void DeviceCommandsRecoveryParameterChangeAndTemperature()
        {
            // The temperature program of a CycliScan task: its exit code is the temperature.
            string program = Path.Combine(Path.GetTempPath(), "temperature" + Guid.NewGuid().ToString("N") + ".sh");
            File.WriteAllText(program, "#!/bin/sh\nexit 37\n");
            Process.Start("chmod", "+x " + program).WaitForExit();
            using (var manager = new ManagerDouble())
            {
                RemoveFiles("Z8");
                Assert.Equal(RESULT.OK, Call(c => c.SetUSBDeviceSettings(DummySettings("Z8"))));
                Assert.Equal(RESULT.OK, Call(c => c.ExecuteUSBDeviceCommand("dir\nver")));
                Connect("Z8");
                Assert.Equal(RESULT.FAILED, Call(c => c.ExecuteUSBDeviceCommand("dir")));
                Assert.Equal(RESULT.OK, Call(c => c.Disconnect(DisconnectOptions.ABORT)));
                Assert.Equal(RESULT.OK, Call(c => c.RunRecovery()));
                Assert.Equal(RESULT.OK, Call(c => c.Connect()));

                Call(c => { c.AddDeviceTempLogInfo(new DeviceTempLogInfo { TempControl = true, TempExternal = false, TempSource = TDeviceTempSource.Dts_Package }); return 0; });
                Run(Method("CycliScan", "1.0", "Tasks.Option1[0]", "pc exec", "Tasks.pc exec[0]", program));
                var change = new ChangeParameters { Parameters = new Dictionary<string, string> { { "Interval time", "0.2" }, { "No such parameter", "1" } } };
                ReadUntil(0xFFFF, n =>
                {
                    if (n == 3)
                    {
                        Assert.Equal(RESULT.OK, Call(c => c.WritePacket(new Packet { Id = 0x5550, Data = Binary(change) })));
                    }
                });
                Assert.Equal("SetDeviceTemperature Z8,37", manager.WaitFor("SetDeviceTemperature"));
                double[] t = Points(Directory.GetFiles(Measurements, "DataServer_Z8_*.idf.sqlite").Single()).Split(' ').Select(p => double.Parse(p.Split(':')[0], System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                Assert.Equal(10, t.Length);
                Assert.Equal(0.1, t[1] - t[0], 6);
                Assert.Equal(0.2, t[9] - t[8], 6);
                Assert.Equal(RESULT.OK, Call(c => c.Disconnect(DisconnectOptions.ABORT)));
            }
            File.Delete(program);
            RemoveFiles("Z8");
        }
    }
}
