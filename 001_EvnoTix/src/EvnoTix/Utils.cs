using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace DataServerManager
{
    static class Utils
    {
        /// <summary>
        /// Check byte of a DataSecure frame: the XOR of count bytes from start (the length byte
        /// and the payload).
        /// </summary>
        public static byte Checksum(byte[] data, int start, byte count)
        {
            byte check = 0;
            for (int i = start; i < start + count; i++)
            {
                check ^= data[i];
            }
            return check;
        }

        /// <summary>
        /// Only the maker's instruments are taken: their USB serial starts with "IV" or "II".
        /// </summary>
        public static bool SerialNumberAllowed(string usbSerial)
        {
            return usbSerial.StartsWith("IV") || usbSerial.StartsWith("II");
        }

        /// <summary>
        /// The TCP state of the client's connection as the system sees it (CloseWait once the peer
        /// has closed its side); Unknown when the connection is not listed.
        /// </summary>
        public static TcpState GetState(this TcpClient tcpClient)
        {
            var connection = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
                .FirstOrDefault(c => c.LocalEndPoint.Equals(tcpClient.Client.LocalEndPoint) && c.RemoteEndPoint.Equals(tcpClient.Client.RemoteEndPoint));
            return connection != null ? connection.State : TcpState.Unknown;
        }
    }
}
