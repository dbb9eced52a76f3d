/*
 * Wraps the generated Thrift client for the data server client service and forwards each call
 * unchanged while holding one lock. Callers on different threads therefore use the protocol
 * objects given to the constructor one call at a time instead of interleaving on them.
 */
using ThriftDataServerManager;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;

namespace EvnoTix
{
    // Wrapper that fixes the thread-safety problems of the thrift code.
    class DataServerClientThreadSafe : DataServerClientService.Iface, DataServerClientService.ISync
    {
        private DataServerClientService.Client client;
        /// <summary>
        /// Every method holds this lock until the forwarded client call returns, so one call's work
        /// on the protocol finishes before the next call starts.
        /// </summary>
        private readonly object ClientLock = new object();
        
        public DataServerClientThreadSafe(Thrift.Protocol.TProtocol prot)
        {
            client = new DataServerClientService.Client(prot);
        }

        public DataServerClientThreadSafe(Thrift.Protocol.TProtocol iprot, Thrift.Protocol.TProtocol oprot)
        {
            client = new DataServerClientService.Client(iprot, oprot);
        }
        public void DeviceAdded(DeviceInfo deviceinfo, DeviceStatus devicestatus)
        {
            lock (ClientLock)
            {
                client.DeviceAdded(deviceinfo, devicestatus);
            }
        }

        public void DeviceRemoved(string serialnumber)
        {
            lock (ClientLock)
            {
                client.DeviceRemoved(serialnumber);
            }
        }

        public void MeasurementAdded(string serialnumber, string filename, int id)
        {
            lock (ClientLock)
            {
                client.MeasurementAdded(serialnumber, filename, id);
            }
        }

        public void SetDeviceStatus(string serialnumber, DeviceStatus status)
        {
            lock (ClientLock)
            {
                client.SetDeviceStatus(serialnumber, status);
            }
        }

        public void KeepAlive()
        {
            lock (ClientLock)
            {
                client.KeepAlive();
            }
        }
    }
}
