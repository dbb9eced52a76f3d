/*
 * Adds tests to ManagerTests that run with the manager's window under an X server. MapState asks
 * xwininfo for the map state of each window whose name begins "EvnoTix v". The other tests use a
 * Dummy device to measure, then read the manager's index database and the measurement's metadata.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ThriftDataServer;
using Xunit;

namespace EvnoTix.Tests
{
    /// <summary>The window, the index and the device's name as the manager runs under Mono.</summary>
    public partial class ManagerTests
    {
        /// <summary>The X map state of the manager's window(s), as xwininfo tells it.</summary>
        private static string MapState()
        {
            // Lists the window tree, keeps the ids of windows whose name starts with "EvnoTix v",
            // and prints each window's Map State line; more than one such window gives several
            // lines and fails the equality checks.
            var xwininfo = Process.Start(new ProcessStartInfo("sh", "-c \"for w in $(xwininfo -root -tree | grep '\\\"EvnoTix v' | awk '{print $1}'); do xwininfo -id $w | grep 'Map State'; done\"")
                { UseShellExecute = false, RedirectStandardOutput = true });
            return xwininfo.StandardOutput.ReadToEnd().Trim();
        }

        [Fact]
        public void ShowGuiHidesAndShowsTheWindow()
        {
            manager.Run(c => c.ShowGUI(false));
            Manager.Poll(() => MapState() == "Map State: IsUnMapped");
            manager.Run(c => c.ShowGUI(true));
            Manager.Poll(() => MapState() == "Map State: IsViewable");
        }

        [Fact]
        public void IndexHoldsFileNameAndProjectFolderAndDropsTheRowOfAMovedFile()
        {
            using (var dummy = new Dummy(manager))
            {
                string project = "ProjV" + dummy.Serial;
                try
                {
                    dummy.Load(Dummy.Method("0.2", "_Project", project), true);
                    dummy.ReadUntil(0x4C43);
                    Assert.Equal(RESULT.OK, dummy.Call(c => c.Disconnect(DisconnectOptions.ABORT)));
                    string name = Path.GetFileName(dummy.Idf());
                    // Pairs the path and file of each index row for the serial, joined with ";",
                    // so a duplicate row also fails the check.
                    Func<string> indexed = () => string.Join(";", Manager.Rows(Path.Combine(Dummy.Measurements, "index.sqlite"),
                        "SELECT path, file FROM measurements WHERE serialnumber = '" + dummy.Serial + "'").Select(r => r[0] + "|" + r[1]));
                    // The project folder is not in the index at first; it appears only after
                    // UpdateFileStruct.
                    Manager.Poll(() => indexed() == "|" + name, 20000);

                    manager.Run(c => c.UpdateFileStruct(true));
                    Manager.Poll(() => indexed() == project + "|" + name, 20000);
                }
                finally
                {
                    Directory.Delete(Path.Combine(Dummy.Measurements, project), true);
                }
            }
        }

        [Fact]
        public void RestartedDataServerGetsTheDeviceName()
        {
            string names = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "channelnames.ini");
            // The old content, or "" when the file was missing, is written back in finally.
            string before = File.Exists(names) ? File.ReadAllText(names) : "";
            try
            {
                using (var dummy = new Dummy(manager))
                {
                    File.WriteAllLines(names, new[] { "[ChannelNames]", "; rack and slot of each serial", dummy.Serial + "=Rack 2 slot 7" });
                    // Waits until the manager has read the alias before the restart, so the new
                    // DataServer gets it.
                    Manager.Poll(() => manager.Call(c => c.GetDevices()).Single(d => d.SerialNumber == dummy.Serial).DisplaySerialNumber == "Rack 2 slot 7");
                    dummy.Port = manager.Call(c => c.RestartDataServer(dummy.Serial));

                    dummy.Load(Dummy.Method("0.2"), true);
                    dummy.ReadUntil(0x4C43);
                    Assert.Equal(RESULT.OK, dummy.Call(c => c.Disconnect(DisconnectOptions.ABORT)));
                    Assert.Equal("Rack 2 slot 7", Manager.Rows(dummy.Idf(), "SELECT value FROM metadata WHERE key = 'DeviceAlias'").Single()[0]);
                }
            }
            finally
            {
                File.WriteAllText(names, before);
            }
        }
    }
}
