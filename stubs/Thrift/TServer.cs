// Stand-in for the Apache Thrift C# runtime: the server base class and the thread-per-connection server.
using System;
using System.Threading;
using Thrift.Protocol;
using Thrift.Transport;

namespace Thrift.Server
{
    public abstract class TServer
    {
        protected readonly TProcessor processor;
        protected readonly TServerTransport serverTransport;

        protected TServer(TProcessor processor, TServerTransport serverTransport)
        {
            this.processor = processor;
            this.serverTransport = serverTransport;
        }

        public abstract void Serve();

        public abstract void Stop();
    }

    /// <summary>
    /// Accepts connections until Stop and serves each one on its own background thread with the
    /// binary protocol. All connections share the one processor (and so its handler); a
    /// connection is served call after call until the peer closes it.
    /// </summary>
    public class TThreadPoolServer : TServer
    {
        private volatile bool stop;

        public TThreadPoolServer(TProcessor processor, TServerTransport serverTransport) : base(processor, serverTransport)
        {
        }

        public override void Serve()
        {
            serverTransport.Listen();
            while (!stop)
            {
                TTransport client;
                try
                {
                    client = serverTransport.Accept();
                }
                catch (TTransportException e)
                {
                    if (!stop)
                    {
                        Console.Error.WriteLine("TThreadPoolServer: " + e.Message);
                    }
                    continue;
                }
                Thread thread = new Thread(() => Execute(client));
                thread.IsBackground = true;
                thread.Start();
            }
            serverTransport.Close();
        }

        private void Execute(TTransport client)
        {
            TProtocol iprot = new TBinaryProtocol(client);
            TProtocol oprot = new TBinaryProtocol(client);
            try
            {
                while (processor.Process(iprot, oprot))
                {
                }
            }
            catch (TTransportException)
            {
                // the peer closed the connection
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("TThreadPoolServer: " + e);
            }
            finally
            {
                client.Close();
            }
        }

        public override void Stop()
        {
            stop = true;
            serverTransport.Close();
        }
    }
}
