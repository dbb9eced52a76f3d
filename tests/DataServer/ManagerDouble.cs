using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Thrift.Server;
using Thrift.Transport;
using ThriftDataServerManager;

namespace Tests.DataServer
{
    /// <summary>
    /// Test double of the manager: serves DataServerManagerService on 127.0.0.1:9090 (Config.DSMPort)
    /// and records the calls a DataServer makes ("Name arg,arg"); GetStatusPar answers StatusPar.
    /// </summary>
    public sealed class ManagerDouble : DataServerManagerService.Iface, IDisposable
    {
        public readonly ConcurrentQueue<string> Calls = new ConcurrentQueue<string>();
        public volatile int StatusPar = -1;
        private readonly TServer server;

        public ManagerDouble()
        {
            var transport = new TServerSocket(new TcpListener(IPAddress.Loopback, 9090));
            transport.Listen();
            server = new TThreadPoolServer(new DataServerManagerService.Processor(this), transport);
            new Thread(server.Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            server.Stop();
        }

        /// <summary>Waits up to timeoutMs for a recorded call that starts with prefix.</summary>
        public string WaitFor(string prefix, int timeoutMs = 15000)
        {
            var clock = Stopwatch.StartNew();
            string call;
            while ((call = Calls.FirstOrDefault(c => c.StartsWith(prefix))) == null && clock.ElapsedMilliseconds < timeoutMs)
            {
                Thread.Sleep(20);
            }
            return call;
        }

        private void Record(string call)
        {
            Calls.Enqueue(call);
        }

        public void SetDeviceStatus(string serialnumber, DeviceStatus status) { Record("SetDeviceStatus " + serialnumber + "," + status.Connection + "," + status.Measuring + "," + status.IsBatchMode); }
        public void MeasurementAdded(string serialnumber, string filename, int id) { Record("MeasurementAdded " + serialnumber + "," + filename + "," + id); }
        public DeviceStatus GetDeviceStatus(string serialnumber) { Record("GetDeviceStatus " + serialnumber); return new DeviceStatus(); }
        public void SetStatusPar(int id) { Record("SetStatusPar " + id); StatusPar = id; }
        public int GetStatusPar() { Record("GetStatusPar " + StatusPar); return StatusPar; }
        public void SetDeviceTemperature(string serialnumber, double newtemp) { Record("SetDeviceTemperature " + serialnumber + "," + newtemp); }

        public void ShowGUI(bool show) { }
        public void CreateDummyDevice() { }
        public void AddDeviceTempInfo(string serialnumber, DeviceTempInfo tempinfo) { }
        public void AddDataSecure(DataSecureSettings settings) { }
        public void UpdateFileStruct(bool RootOnly) { }
        public void RemoveDataSecure(string serialnumber) { }
        public DataSecureInfo GetDataSecureInfo(string serialnumber) { return new DataSecureInfo(); }
        public List<DeviceInfo> GetDevices() { return new List<DeviceInfo>(); }
        public List<DeviceInfo> GetAllDevices() { return new List<DeviceInfo>(); }
        public string GetMeasurementPath() { return ""; }
        public void RegisterAsClient(int portNo) { }
        public void DeRegisterAsClient(int portNo) { }
        public bool UploadUpdateFile(string serialnumber, string filename, byte[] data) { return false; }
        public List<string> GetFiles(string serialnumber) { return new List<string>(); }
        public DeviceInfo LoadFile(string serialnumber, string filename, string project, string fileappendix) { return new DeviceInfo(); }
        public void DeleteFile(string serialnumber, string filename) { }
        public bool Shutdown(bool force) { return false; }
        public void RunMethod(List<string> Devices) { }
        public bool RunDataSecureUpdateCommand(string serialnumber) { return false; }
        public bool RunDataSecureUpdateDateTime(string serialnumber, bool InvalidDateTime) { return false; }
        public bool RestartDataSecure(string serialnumber) { return false; }
        public int RestartDataServer(string serialnumber) { return 0; }
        public DriverInfo GetDriverInfo(string drivername) { return new DriverInfo(); }
    }
}
