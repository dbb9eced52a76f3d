/*
 * Builds the main window with two detail lists and turns Windows device-change messages into calls
 * on the handler. Once the window handle exists, it registers for device-interface notifications.
 * WndProc then keeps only arrivals and complete removals of device interfaces, reads the interface
 * path from the message and passes it, with an arrived flag, to OnUSBDeviceChange. Handler is
 * assigned after construction and every use checks it for null, so messages that come before then
 * are ignored.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NLog;

namespace EvnoTix
{
    /// <summary>
    /// The manager's window: listView1 lists the data servers, listView2 the DataSecure boxes.
    /// USB arrivals and removals and the closing of the window go to the handler.
    /// </summary>
    class Form1 : Form
    {
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private const int DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 4;

        /// <summary>
        /// Sequential layout mirrors the Win32 broadcast header: three ints, the class GUID, then
        /// the first UTF-16 character of a null-terminated name that runs on past the end of the
        /// struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public short dbcc_name;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, ref DEV_BROADCAST_DEVICEINTERFACE filter, int flags);

        internal ListView listView1;
        internal ListView listView2;
        internal DataServerManagerHandler Handler;

        public Form1()
        {
            Text = "EvnoTix v" + Application.ProductVersion;
            Width = 760;
            Height = 420;

            listView1 = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            listView1.Columns.Add("Serial", 120);
            listView1.Columns.Add("Status", 110);
            listView1.Columns.Add("Measuring", 80);
            listView1.Columns.Add("Batchmode", 80);
            listView1.Columns.Add("DataSecure", 80);
            listView1.Columns.Add("PID", 70);
            listView1.Columns.Add("Port", 70);

            listView2 = new ListView { Dock = DockStyle.Bottom, Height = 130, View = View.Details, FullRowSelect = true };
            listView2.Columns.Add("DataSecure", 120);
            listView2.Columns.Add("IP", 110);
            listView2.Columns.Add("Model", 100);
            listView2.Columns.Add("Version", 80);
            listView2.Columns.Add("Uptime", 110);
            listView2.Columns.Add("Storage (MB)", 90);

            Controls.Add(listView1);
            Controls.Add(listView2);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Device interface arrivals (with their USB path) reach a window only once it has
            // asked for them.
            try
            {
                DEV_BROADCAST_DEVICEINTERFACE filter = new DEV_BROADCAST_DEVICEINTERFACE();
                // The filter has to carry its own size; with DEVICE_NOTIFY_ALL_INTERFACE_CLASSES
                // the class GUID in the filter is not used.
                filter.dbcc_size = Marshal.SizeOf(filter);
                filter.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
                RegisterDeviceNotification(Handle, ref filter, DEVICE_NOTIFY_ALL_INTERFACE_CLASSES);
            }
            catch (Exception ex)
            {
                logger.Warn("No USB device notifications on this system: {0}", ex.Message);
            }
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // base.WndProc runs first. LParam points to the broadcast header, and a zero pointer
            // carries no device data, so such messages are skipped.
            if (m.Msg == WM_DEVICECHANGE && Handler != null && m.LParam != IntPtr.Zero)
            {
                int change = m.WParam.ToInt32();
                // Offset 4 is dbcc_devicetype, right after the int dbcc_size, so only
                // device-interface broadcasts go on and other broadcast types are dropped.
                if ((change == DBT_DEVICEARRIVAL || change == DBT_DEVICEREMOVECOMPLETE) && Marshal.ReadInt32(m.LParam, 4) == DBT_DEVTYP_DEVICEINTERFACE)
                {
                    // The name begins at the dbcc_name offset and is read as a null-terminated
                    // Unicode string, because it extends past the fixed struct.
                    string name = Marshal.PtrToStringUni(m.LParam + (int)Marshal.OffsetOf(typeof(DEV_BROADCAST_DEVICEINTERFACE), "dbcc_name"));
                    Handler.OnUSBDeviceChange(change == DBT_DEVICEARRIVAL, name);
                }
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Runs after the base handling, and only when a handler has been attached.
            Handler?.ShutdownDataServers();
        }
    }
}
