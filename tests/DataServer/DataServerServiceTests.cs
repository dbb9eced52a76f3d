using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DataServer;
using Shared;
using Thrift.Protocol;
using Thrift.Server;
using Thrift.Transport;
using ThriftDataServer;
using Xunit;

namespace Tests.DataServer
{
    /// <summary>
    /// Serves the DataServer's Thrift processor on a loopback port the way Program.Main does, and
    /// talks to it through a DataServerService.Client. The server runs in an application domain
    /// whose entry assembly is DataServer.exe (Config places its folders beside it); Main, run there
    /// without arguments, returns at once. The domain is made once for the test run (under Mono a
    /// second domain crashes after one that loaded this assembly was unloaded); each test gets its
    /// own handler on its own port.
    /// </summary>
    public abstract class DataServerTestBase : IDisposable
    {
        private static TServer server;
        private static readonly Lazy<AppDomain> domain = new Lazy<AppDomain>(() =>
        {
            string folder = Path.GetDirectoryName(typeof(DataServerServiceTests).Assembly.Location);
            var d = AppDomain.CreateDomain("DataServer", null, new AppDomainSetup { ApplicationBase = folder });
            d.ExecuteAssembly(Path.Combine(folder, "DataServer.exe"), new string[0]);
            return d;
        });
        private readonly int port;

        protected DataServerTestBase()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            domain.Value.SetData("port", port);
            domain.Value.DoCallBack(StartServer);
        }

        private static void StartServer()
        {
            var processor = new DataServerService.Processor(new DataServerServiceHandler());
            int port = (int)AppDomain.CurrentDomain.GetData("port");
            server = new TThreadPoolServer(processor, new TServerSocket(new TcpListener(IPAddress.Loopback, port)));
            new Thread(server.Serve) { IsBackground = true }.Start();
        }

        private static void StopServer()
        {
            server.Stop();
        }

        public void Dispose()
        {
            domain.Value.DoCallBack(StopServer);
        }

        protected T Call<T>(Func<DataServerService.Client, T> call)
        {
            using (var transport = new TSocket("127.0.0.1", port))
            using (var client = new DataServerService.Client(new TBinaryProtocol(transport)))
            {
                for (int retry = 0; !transport.IsOpen; retry++)
                {
                    try
                    {
                        transport.Open();
                    }
                    catch (Exception) when (retry < 50)
                    {
                        Thread.Sleep(20);
                    }
                }
                return call(client);
            }
        }

        protected static USBDeviceSettings DummySettings(string serial)
        {
            return new USBDeviceSettings
            {
                SerialNumber = serial,
                SerialNumberInternal = serial,
                SerialNumberPIP = "",
                DriverType = TDeviceDriver.Ddr_UsbDummy,
                DeviceIndex = 0,
                Description = "dummy"
            };
        }
    }

    public class DataServerServiceTests : DataServerTestBase
    {
        [Fact]
        public void ConnectToSimulatedInstrumentGivesDeviceRecord()
        {
            Assert.Equal(RESULT.OK, Call(c => c.SetUSBDeviceSettings(DummySettings("Z1"))));
            Assert.Equal(RESULT.OK, Call(c => c.Connect()));

            DeviceRecord record = Call(c => c.GetDeviceRecord());
            Assert.True(record.HasData);
            Assert.Equal("IVZ1", record.SerialNumber);
            Assert.True(record.FirmwareVersion >= 678);

            Assert.Equal(RESULT.OK, Call(c => c.Disconnect(DisconnectOptions.ABORT)));
        }

        [Fact]
        public void InstrumentBootedOnStartupConnectsRightAfterItsSettings()
        {
            // A "Y" instrument is booted by a startup task; Connect waits for it instead of sharing the port.
            Assert.Equal(RESULT.OK, Call(c => c.SetUSBDeviceSettings(DummySettings("Y1"))));
            Assert.Equal(RESULT.OK, Call(c => c.Connect()));
            Assert.Equal("IVY1", Call(c => c.GetDeviceRecord()).SerialNumber);
            Assert.Equal(RESULT.OK, Call(c => c.Disconnect(DisconnectOptions.ABORT)));
        }
    }
}
