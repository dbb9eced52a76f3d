using System.Threading.Tasks;
using Thrift.Protocol;
using Thrift.Transport;

namespace EvnoTix
{
    /// <summary>
    /// A registered client: the connection back to its DataServerClientService and the client
    /// that calls it.
    /// </summary>
    class DataClientInfo
    {
        public TTransport transport;
        public TProtocol protocol;
        public DataServerClientThreadSafe client;
    }

    /// <summary>
    /// A status notification in progress for one serial number.
    /// </summary>
    class DataClientNotification
    {
        public Task notifyTask;
    }
}
