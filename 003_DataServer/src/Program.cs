/*
 * Starts a Thrift thread-pool server on the loopback interface, at the port given as the first
 * argument, for the device serial number given as the second. Before serving, Main sets up a log
 * file for that serial number and fixes the decimal and group separators on Utils.DefaultCulture.
 * It also hooks console control events and power-mode changes. Both hooks call Disconnect on the
 * shared static dataServerServiceHandler, so they depend on Main having created it. Once Serve
 * returns or throws, Main detaches the power hook and calls TimeEndPeriod to match the earlier
 * TimeBeginPeriod.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;
using NLog;
using NLog.Config;
using NLog.Targets;
using Thrift.Server;
using ThriftDataServer;
using Thrift.Transport;
using System.Net;

namespace DataServer
{
    class Program
    {
        #region CtrlHandler

        /// <summary>
        /// These values are the Windows console control event codes that the handler routine
        /// receives.
        /// </summary>
        private enum CtrlType
        {
            CTRL_C_EVENT = 0,
            CTRL_BREAK_EVENT = 1,
            CTRL_CLOSE_EVENT = 2,
            CTRL_LOGOFF_EVENT = 5,
            CTRL_SHUTDOWN_EVENT = 6
        }

        /// <summary>
        /// Returning false from this handler lets Windows pass the event on to the next registered
        /// handler.
        /// </summary>
        private delegate bool EventHandler(CtrlType sig);
        private static DataServerServiceHandler dataServerServiceHandler;

        [DllImport("Kernel32")]
        private static extern bool SetConsoleCtrlHandler(EventHandler handler, bool add);


        /// <summary>
        /// Holding the delegate in a static field keeps it reachable, so the garbage collector
        /// cannot free it while Windows still holds a pointer to it.
        /// </summary>
        private static EventHandler _handler;

        /// <summary>
        /// Every signal leads to a TERMINATE disconnect and a false return, so default handling,
        /// such as ending the process, still follows.
        /// </summary>
        private static bool Handler(CtrlType sig)
        {
            switch (sig)
            {
                case CtrlType.CTRL_C_EVENT:
                case CtrlType.CTRL_BREAK_EVENT:
                case CtrlType.CTRL_CLOSE_EVENT:
                case CtrlType.CTRL_LOGOFF_EVENT:
                case CtrlType.CTRL_SHUTDOWN_EVENT:
                    break;
            }
            dataServerServiceHandler.Disconnect(DisconnectOptions.TERMINATE);
            return false;
        }
        #endregion

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private static PowerModeChangedEventHandler _powereventhandler;

        /// <summary>
        /// Only Suspend acts: a data-secure device disconnects with CONTINUE and any other device
        /// with ABORT; other modes are only logged.
        /// </summary>
        private static void HandlePowerModeChangedEvent(object sender, PowerModeChangedEventArgs e)
        {
            logger.Info("Power Event: {0}", e.Mode.ToString());
            if(e.Mode == PowerModes.Suspend)
            {
                if (dataServerServiceHandler.IsDataSecureDevice())
                {
                    dataServerServiceHandler.Disconnect(DisconnectOptions.CONTINUE);
                }
                else
                {
                    dataServerServiceHandler.Disconnect(DisconnectOptions.ABORT);
                }
            }
        }


        /// <summary>
        /// Returns 1 when there are fewer than two arguments and 2 when the port is not an integer;
        /// after startup it returns 0, even if the server threw.
        /// </summary>
        static int Main(string[] args)
        {
            int port = 9091;

            // Paired with TimeEndPeriod(1) before Main returns.
            WinAPI.TimeBeginPeriod(1);

            // 1. Port
            if (args.Length < 2)
            {
                return 1;
            }
            if (!Int32.TryParse(args[0], out port))
            {
                return 2;
            }

            // 2. Serialnumber
            String serialnumber = args[1];
            if (serialnumber == null)
            {
                return 3;
            }

            // Init Logging
            InitNLog(serialnumber);

            logger.Info("Start DataServer version {0} on port {1} for serialnumber {2}", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(), port, serialnumber);

            // Fixes formatting so that, for example, 1234.5 uses "." as the decimal mark and ","
            // between digit groups, whatever the machine locale.
            Utils.DefaultCulture.NumberFormat.NumberDecimalSeparator = ".";
            Utils.DefaultCulture.NumberFormat.NumberGroupSeparator = ",";

            _handler += Handler;
            SetConsoleCtrlHandler(_handler, true);
            
            _powereventhandler = HandlePowerModeChangedEvent;
            SystemEvents.PowerModeChanged += _powereventhandler;
            
            try
            {
                // Thread Pool Server:
                dataServerServiceHandler = new DataServerServiceHandler();
                DataServerService.Processor proc = new DataServerService.Processor(dataServerServiceHandler);
                // Listening on loopback means only processes on the same machine can connect.
                TServerTransport trans = new TServerSocket(new System.Net.Sockets.TcpListener(IPAddress.Loopback, port));
                TServer serv = new TThreadPoolServer(proc, trans);

                // Serve blocks, so the cleanup below runs only after the server stops or throws.
                serv.Serve();
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in DataServer");
            }

            SystemEvents.PowerModeChanged -= _powereventhandler;

            WinAPI.TimeEndPeriod(1);

            return 0;
        }

        /// <summary>
        /// Each serial number gets its own log file under the application base directory.
        /// </summary>
        private static void InitNLog(String serialnumber)
        {
            NLog.Config.LoggingConfiguration config = new NLog.Config.LoggingConfiguration();

            NLog.Targets.FileTarget fileTarget = new NLog.Targets.FileTarget();
            fileTarget.Layout = "${longdate}|${level:uppercase=true}|${processid}|${threadid}|${logger}|${message} ${exception:format=tostring}";
            fileTarget.FileName = "${basedir}/DataServer/logs/DataServer_" + serialnumber + ".log";
            fileTarget.ArchiveFileName = "${basedir}/DataServer/logs/DataServer_" + serialnumber + ".log.{#}.txt";
            // 5 * 1024 * 1024 bytes.
            fileTarget.ArchiveAboveSize = 5242880; // 5 MB
            fileTarget.MaxArchiveFiles = 2;
            // Archive names put a yyyyMMdd date and a sequence number in the {#} slot, and only
            // the newest two archives are kept.
            fileTarget.ArchiveNumbering = NLog.Targets.ArchiveNumberingMode.DateAndSequence;
            fileTarget.ArchiveDateFormat = "yyyyMMdd";

            fileTarget.ConcurrentWrites = false;
            // Suits a single writer process, since the file stays open and concurrent writes are
            // off.
            fileTarget.KeepFileOpen = true;

            config.AddTarget("logfile", fileTarget);

            // "*" with Trace sends every logger at every level to the file.
            NLog.Config.LoggingRule rule1 = new NLog.Config.LoggingRule("*", LogLevel.Trace, fileTarget);
            config.LoggingRules.Add(rule1);

            NLog.LogManager.Configuration = config;
        }
    }
}
