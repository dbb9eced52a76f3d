/*
 * Maps a device's serial number to a display name read from an INI file next to the program, and
 * watches that file so listeners can refresh names when it is written, created or renamed.
 * GetChannelName reads the section on each call and falls back to the serial number when there is
 * no entry, an empty entry or any error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NLog;
using ThriftDataServerManager;

namespace EvnoTix
{
    /// <summary>
    /// Display names of the devices, read from the [ChannelNames] section of channelnames.ini
    /// beside the program (SERIAL=name); a device without a name keeps its serial number. Changed
    /// is raised whenever the file changes.
    /// </summary>
    class ChannelNamer
    {
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();
        private const string Section = "ChannelNames";

        private readonly IniFile Names = new IniFile();
        private readonly FileSystemWatcher Watcher;

        public event EventHandler Changed;

        /// <summary>
        /// If opening the file or setting up the watcher throws, the error is logged and the object
        /// still works: names fall back to serials and Changed is never raised.
        /// </summary>
        public ChannelNamer()
        {
            string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "channelnames.ini");
            try
            {
                Names.OpenFile(fileName);
                Watcher = new FileSystemWatcher(Path.GetDirectoryName(fileName), Path.GetFileName(fileName));
                Watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.Size;
                Watcher.Changed += OnFileChanged;
                Watcher.Created += OnFileChanged;
                Watcher.Renamed += OnFileChanged;
                Watcher.EnableRaisingEvents = true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Exception in ChannelNamer");
            }
        }

        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public string GetChannelName(DeviceInfo device)
        {
            string name = device.SerialNumber;
            try
            {
                Dictionary<string, string> names = Names.ReadSection(Section);
                // The serial is upper-cased before the lookup, and an entry with an empty value
                // counts as no name.
                if (names.TryGetValue(device.SerialNumber.ToUpper(), out string channelName) && channelName.Length > 0)
                {
                    name = channelName;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Exception reading the channel names");
            }
            return name;
        }
    }
}
