using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Thrift.Protocol;
using Thrift.Server;
using Thrift.Transport;
using ThriftDataServerManager;
using Xunit;

namespace EvnoTix.Tests
{
    /// <summary>
    /// The manager as Program joins it: the window on its own UI thread, the handler, and the
    /// service on localhost:Config.DSMPort. Needs an X display (run the tests under xvfb-run).
    /// </summary>
    public sealed class ManagerFixture : IDisposable
    {
        internal Form1 Form;
        internal DataServerManagerHandler Handler;
        private readonly TServer server;

        static ManagerFixture()
        {
            // Config places its folders beside the entry assembly, which the test domain lacks:
            // DataServer.exe beside the tests becomes it (without arguments its Main returns at once).
            if (Assembly.GetEntryAssembly() == null)
            {
                AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataServer.exe"), new string[0]);
            }
        }

        public ManagerFixture()
        {
            var ready = new ManualResetEventSlim();
            var ui = new Thread(() =>
            {
                Form = new Form1();
                Form.CreateControl();
                IntPtr handle = Form.Handle;
                Handler = new DataServerManagerHandler(Form);
                Form.Handler = Handler;
                ready.Set();
                Application.Run(Form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            ready.Wait();
            WaitForFreePort(DataServer.Config.DSMPort);
            server = Program.StartServer(Handler, DataServer.Config.DSMPort);
        }

        /// <summary>
        /// While another test run's manager (or manager double) holds the port, this one cannot
        /// serve and the calls would reach that one: wait until the port is free.
        /// </summary>
        private static void WaitForFreePort(int port)
        {
            for (var clock = Stopwatch.StartNew(); ; Thread.Sleep(200))
            {
                var probe = new TcpListener(IPAddress.Loopback, port);
                try
                {
                    probe.Start();
                    probe.Stop();
                    return;
                }
                catch (SocketException) when (clock.ElapsedMilliseconds < 120000)
                {
                }
            }
        }

        /// <summary>Calls the served manager through a DataServerManagerService.Client.</summary>
        public T Call<T>(Func<DataServerManagerService.Client, T> call)
        {
            using (TTransport transport = new TSocket(DataServer.Config.DSMServer, DataServer.Config.DSMPort))
            using (TProtocol protocol = new TBinaryProtocol(transport))
            using (var client = new DataServerManagerService.Client(protocol))
            {
                for (int i = 0; !transport.IsOpen; i++)
                {
                    try
                    {
                        transport.Open();
                    }
                    catch (TTransportException) when (i < 50)
                    {
                        Thread.Sleep(100);
                    }
                }
                return call(client);
            }
        }

        public void Dispose()
        {
            server.Stop();
            Form.Invoke(new Action(Form.Close));
        }
    }

    public partial class ManagerTests : IClassFixture<ManagerFixture>
    {
        private readonly ManagerFixture manager;

        public ManagerTests(ManagerFixture manager)
        {
            this.manager = manager;
        }

        [Fact]
        public void ServedManagerAnswersMeasurementPathAndDevices()
        {
            Assert.Equal(DataServer.Config.MeasurementsPath, manager.Call(c => c.GetMeasurementPath()));
            Assert.Empty(manager.Call(c => c.GetDevices()));
        }
    }
}
