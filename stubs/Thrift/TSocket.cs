// Stand-in for the Apache Thrift C# runtime: TCP client and server sockets.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Thrift.Transport
{
    /// <summary>
    /// TCP client transport. Writes are collected until Flush and sent in one piece. Any failed
    /// read or write, or the peer closing, closes the socket, so IsOpen turns false and a later
    /// Open connects again.
    /// </summary>
    public class TSocket : TTransport
    {
        private readonly string host;
        private readonly int port;
        private TcpClient client;
        private Stream input;
        private NetworkStream output;
        private readonly MemoryStream writeBuffer = new MemoryStream();

        public TSocket(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        public TSocket(TcpClient client)
        {
            Attach(client);
        }

        public override bool IsOpen
        {
            get { return client != null && client.Connected; }
        }

        /// <summary>Connects to the first resolved address that answers, IPv4 addresses first.</summary>
        public override void Open()
        {
            if (IsOpen)
            {
                throw new TTransportException(TTransportException.ExceptionType.AlreadyOpen, "Socket already connected");
            }
            if (string.IsNullOrEmpty(host))
            {
                throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Cannot open null host");
            }
            // Thrift's TSocket refuses a port of zero or less with NotOpen before connecting. This
            // stub makes no port check and tries to connect anyway.
            Close();
            Exception last = null;
            try
            {
                IPAddress[] addresses = Dns.GetHostAddresses(host);
                foreach (IPAddress address in addresses.OrderBy(a => a.AddressFamily == AddressFamily.InterNetwork ? 0 : 1))
                {
                    TcpClient c = new TcpClient(address.AddressFamily);
                    try
                    {
                        c.Connect(address, port);
                        Attach(c);
                        return;
                    }
                    catch (SocketException e)
                    {
                        c.Close();
                        last = e;
                    }
                }
            }
            catch (SocketException e)
            {
                last = e;
            }
            throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Cannot connect to " + host + ":" + port, last);
        }

        private void Attach(TcpClient c)
        {
            client = c;
            client.NoDelay = true;
            output = client.GetStream();
            input = new BufferedStream(output);
            writeBuffer.SetLength(0);
        }

        public override void Close()
        {
            input?.Dispose();
            output?.Dispose();
            client?.Close();
            input = null;
            output = null;
            client = null;
            writeBuffer.SetLength(0);
        }

        public override int Read(byte[] buf, int off, int len)
        {
            CheckOpen();
            int n;
            try
            {
                n = input.Read(buf, off, len);
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
            {
                Close();
                throw new TTransportException(TTransportException.ExceptionType.Unknown, "Read failed: " + e.Message, e);
            }
            if (n <= 0)
            {
                Close();
            }
            return n;
        }

        public override void Write(byte[] buf, int off, int len)
        {
            CheckOpen();
            writeBuffer.Write(buf, off, len);
        }

        public override void Flush()
        {
            CheckOpen();
            try
            {
                output.Write(writeBuffer.GetBuffer(), 0, (int)writeBuffer.Length);
                writeBuffer.SetLength(0);
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
            {
                Close();
                throw new TTransportException(TTransportException.ExceptionType.Unknown, "Write failed: " + e.Message, e);
            }
        }

        private void CheckOpen()
        {
            if (client == null)
            {
                throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Socket is not open");
            }
        }
    }

    public abstract class TServerTransport
    {
        public abstract void Listen();

        public abstract TTransport Accept();

        public abstract void Close();
    }

    /// <summary>Server transport over a given listener; each accepted client becomes a TSocket.</summary>
    public class TServerSocket : TServerTransport
    {
        private readonly TcpListener listener;

        public TServerSocket(TcpListener listener)
        {
            this.listener = listener;
        }

        public override void Listen()
        {
            listener.Start();
        }

        public override TTransport Accept()
        {
            try
            {
                return new TSocket(listener.AcceptTcpClient());
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                throw new TTransportException(TTransportException.ExceptionType.Interrupted, "Accept failed: " + e.Message, e);
            }
        }

        public override void Close()
        {
            listener.Stop();
        }
    }
}
