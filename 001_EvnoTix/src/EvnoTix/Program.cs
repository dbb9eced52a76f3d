/*
 * Starts the manager: configures file logging, creates the window and its handler, serves the
 * handler over Thrift on the loopback address and runs one device search. It then runs the message
 * loop until the window closes and stops the server. The handler is created with the form and
 * assigned back to it before the server starts, so incoming calls and device messages both find
 * it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using NLog;
using Thrift.Server;
using Thrift.Transport;
using ThriftDataServerManager;

[assembly: InternalsVisibleTo("Tests")]

namespace EvnoTix
{
    static class Program
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        [STAThread]
        static void Main()
        {
            InitNLog();
            logger.Info("Start EvnoTix version {0}", Application.ProductVersion);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The window and its handle exist before any Thrift call can update it.
            Form1 form = new Form1();
            form.CreateControl();
            // Reading Handle forces the window handle to be created; the value itself is not used
            // afterwards.
            IntPtr handle = form.Handle;

            DataServerManagerHandler handler = new DataServerManagerHandler(form);
            form.Handler = handler;

            TServer server = StartServer(handler, DataServer.Config.DSMPort);

            // the first search for attached instruments
            handler.OnUSBDeviceChange(true, "");

            // Closing the window shuts the DataServers down (Form1).
            Application.Run(form);

            // Application.Run returns only after the window has closed, so the server stops after
            // OnFormClosing has asked the handler to end the DataServers.
            server.Stop();
            logger.Info("EvnoTix ended");
        }

        /// <summary>
        /// Serves the handler on localhost:port on a background thread.
        /// </summary>
        internal static TServer StartServer(DataServerManagerHandler handler, int port)
        {
            DataServerManagerService.Processor proc = new DataServerManagerService.Processor(handler);
            // Bound to IPAddress.Loopback, so only processes on this machine can connect.
            TServerTransport trans = new TServerSocket(new TcpListener(IPAddress.Loopback, port));
            TServer server = new TThreadPoolServer(proc, trans);
            Thread serverThread = new Thread(() =>
            {
                try
                {
                    server.Serve();
                }
                catch (Exception e)
                {
                    logger.Fatal(e, "Exception in DataServerManager service");
                }
            });
            // A background thread does not keep the process alive once Main returns; an exception
            // that ends Serve is logged as Fatal and the service is not restarted.
            serverThread.IsBackground = true;
            serverThread.Start();
            return server;
        }

        private static void InitNLog()
        {
            NLog.Config.LoggingConfiguration config = new NLog.Config.LoggingConfiguration();

            NLog.Targets.FileTarget fileTarget = new NLog.Targets.FileTarget();
            fileTarget.Layout = "${longdate}|${level:uppercase=true}|${processid}|${threadid}|${logger}|${message} ${exception:format=tostring}";
            fileTarget.FileName = "${basedir}/DataServer/logs/EvnoTix.log";
            fileTarget.ArchiveFileName = "${basedir}/DataServer/logs/EvnoTix.log.{#}.txt";
            // Above 5242880 bytes the log is archived; with MaxArchiveFiles 2 only the two newest
            // archives are kept, named by date and sequence.
            fileTarget.ArchiveAboveSize = 5242880; // 5 MB
            fileTarget.MaxArchiveFiles = 2;
            fileTarget.ArchiveNumbering = NLog.Targets.ArchiveNumberingMode.DateAndSequence;
            fileTarget.ArchiveDateFormat = "yyyyMMdd";
            fileTarget.ConcurrentWrites = false;
            fileTarget.KeepFileOpen = true;

            config.AddTarget("logfile", fileTarget);

            // One rule sends every logger at Trace level and above to the file.
            NLog.Config.LoggingRule rule1 = new NLog.Config.LoggingRule("*", LogLevel.Trace, fileTarget);
            config.LoggingRules.Add(rule1);

            NLog.LogManager.Configuration = config;
        }
    }
}
