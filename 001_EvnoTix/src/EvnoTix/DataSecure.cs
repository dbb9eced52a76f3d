using System;
using System.Collections.Generic;
using System.Threading;
using ThriftDataServer;
using ThriftDataServerManager;
using NLog;
using Timer = System.Timers.Timer;

namespace EvnoTix
{
    /// <summary>
    /// Detect and initialize the DataSecure device for MWD.
    /// </summary>
    class DataSecure : IDisposable
    {
        /// <summary>
        /// The timer to retry searching for the DataSecure device when it is unavailable or lost.
        /// </summary>
        private readonly Timer GetDevicesTimer;
        
        /// <summary>
        /// Performs the searching, setting of the clock, retrieving information from
        /// the DataSecure device.
        /// </summary>
        private readonly DataSecureHelper Helper;

        /// <summary>
        /// The detected DataSecure devices
        /// </summary>
        private Dictionary<string, DataSecureDeviceSettings> DataSecureDevices;

        /// <summary>
        /// Indicates if a search action is busy to prevent the DataSecureDevices member
        /// from being replaced while in use.
        /// </summary>
        private bool Busy;

        /// <summary>
        /// The settings for the DataSecure device.
        /// </summary>
        internal DataSecureSettings Settings;

        /// <summary>
        /// The information for the DataSecureDevice. Is only available if the device is detected and valid.
        /// </summary>
        internal DataSecureInfo DataSecureInfo;

        private bool disposed = false;

        /// <summary>
        /// Initializes a new instance of the DataSecure class with the specified settings.
        /// </summary>
        /// <param name="settings">The settings for the DataSecure device.</param>
        public DataSecure(DataSecureSettings settings)
        {
            Settings = settings;
            DataSecureInfo = new DataSecureInfo();
            Helper = new DataSecureHelper();
            DataSecureDevices = new Dictionary<string, DataSecureDeviceSettings>();
            Busy = false;

            // Single-shot timer; OnGetDevicesEvent restarts it after each search, so searches
            // never overlap and run 5 seconds apart.
            GetDevicesTimer = new Timer(5000d);
            GetDevicesTimer.Elapsed += OnGetDevicesEvent;
            GetDevicesTimer.AutoReset = false;

            // The first search runs synchronously here, so DataSecureInfo may already be filled
            // before the clock check below.
            OnGetDevicesEvent(null, null);

            // Update the datetime on startup
            SetDataSecureTime();
        }

        /// <summary>
        /// Sets the time if the device was restarted.
        /// </summary>
        public void UpdateDataSecureTime()
        {
            // Update on restart
            if (DataSecureInfo.Uptime < 120)
            {
                SetDataSecureTime();
            }
        }

        /// <summary>
        /// Sets the time on the DataSecure device if the date is more than 12 hours different.
        /// </summary>
        /// <param name="UpdateValue">Force an update if true</param>
        /// <param name="InvalidDateTime">Sets an invalid time when true, used for testing</param>
        /// <returns>true if updated</returns>
        public bool SetDataSecureTime(bool UpdateValue = false, bool InvalidDateTime = false)
        {
            bool result = false;
            DateTime systemTime = DateTime.Now;
            // Converts the device-reported time as given; if the device was not found,
            // DataSecureInfo keeps its initial values.
            DateTime deviceTime = Convert.ToDateTime(DataSecureInfo.DateTime);

            // Only drift over 12 hours triggers a write, so small differences never cause a clock
            // change. For example, 13 hours of drift gives an update while 11 hours does not.
            if (Math.Abs((systemTime - deviceTime).TotalHours) > 12 || UpdateValue)
            {
                DateTime dt = systemTime;
                if (InvalidDateTime)
                {
                    // Offsets the time by 5 days and 5 hours, far past the 12-hour limit, so the
                    // next check corrects it.
                    dt = dt.AddDays(-5);
                    dt = dt.AddHours(-5);
                }

                result = Helper.SetDateTime(Settings, dt);
            }

            return result;
        }

        /// <summary>
        /// Clean up, dispose.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                GetDevicesTimer.Dispose();

                disposed = true;

                if (disposing)
                {
                    GC.SuppressFinalize(this);
                }
            }
        }

        public void Dispose()
        {
            GetDevicesTimer.Stop();
            // Prevent OnGetDevicesEvent from continuing in case it was running
            Busy = false;

            Dispose(true);
        }

        internal void GetDevices(out Dictionary<string, DataSecureDeviceSettings> result)
        {
            // Waits until a search is not replacing the dictionary, then hands out a copy, so
            // callers never share the live instance.
            while (Busy)
            {
                System.Threading.Thread.Sleep(10);
            }
            result = new Dictionary<string, DataSecureDeviceSettings>(DataSecureDevices);
        }

        internal DataSecureInfo GetDataSecureInfo()
        {
            while (Busy)
            {
                System.Threading.Thread.Sleep(10);
            }
            return DataSecureInfo;
        }

        private void OnGetDevicesEvent(object sender, System.Timers.ElapsedEventArgs e)
        {
            bool populateInfo = false;

            if (Helper.GetDevices(out var myResult, out var tmpInfo, out populateInfo, Settings))
            {
                // Busy is set only around the swap of results, not during the device search
                // itself.
                Busy = true;
                DataSecureDevices = new Dictionary<string, DataSecureDeviceSettings>(myResult);

                // DataSecureInfo is replaced only when the helper reports valid info; otherwise
                // the previous info is kept.
                if (populateInfo)
                {
                    DataSecureInfo = tmpInfo;
                }
                
                Busy = false;
            }
            else
            {
                // A failed search clears the device list, but DataSecureInfo keeps its last value.
                DataSecureDevices = new Dictionary<string, DataSecureDeviceSettings>();
            }

            // Rearms the single-shot timer for the next search.
            GetDevicesTimer.Start();
        }

        public bool RunUpdateCommand()
        {
            bool result = false;
            // No update is attempted without a configured IP; port 22 is used for the update
            // commands.
            if (Settings.IP.Length > 0)
            {
                result = Helper.RunUpdateCommands(Settings.IP, 22) == RESULT.OK;
            }

            return result;
        }

        public bool Restart()
        {
            return Helper.Restart(Settings);
        }

        static readonly Logger logger = LogManager.GetCurrentClassLogger();
    }
}
