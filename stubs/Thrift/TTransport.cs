// Stand-in for the Apache Thrift C# runtime: the transport base class and the stream transport.
using System;
using System.IO;

namespace Thrift.Transport
{
    public class TTransportException : TException
    {
        public enum ExceptionType
        {
            Unknown,
            NotOpen,
            AlreadyOpen,
            TimedOut,
            EndOfFile,
            Interrupted
        }

        public ExceptionType Type { get; private set; }

        public TTransportException(ExceptionType type, string message = null, Exception inner = null) : base(message, inner)
        {
            Type = type;
        }
    }

    /// <summary>Byte channel under a protocol. Dispose is Close; both may be called any number of times.</summary>
    public abstract class TTransport : IDisposable
    {
        public abstract bool IsOpen { get; }

        public abstract void Open();

        public abstract void Close();

        public abstract int Read(byte[] buf, int off, int len);

        /// <summary>Reads exactly len bytes; the end of the input before that is an EndOfFile error.</summary>
        public int ReadAll(byte[] buf, int off, int len)
        {
            int got = 0;
            while (got < len)
            {
                int n = Read(buf, off + got, len - got);
                if (n <= 0)
                {
                    throw new TTransportException(TTransportException.ExceptionType.EndOfFile, "Cannot read, remote side has closed");
                }
                got += n;
            }
            return got;
        }

        public abstract void Write(byte[] buf, int off, int len);

        public virtual void Flush()
        {
        }

        public void Dispose()
        {
            Close();
        }
    }

    /// <summary>
    /// Transport over already open streams. Writes go to the output stream at once and reads take
    /// exactly what is asked from the input stream, so the stream positions always match what the
    /// protocol has consumed. Close closes both streams.
    /// </summary>
    public class TStreamTransport : TTransport
    {
        private Stream inputStream;
        private Stream outputStream;

        public TStreamTransport(Stream inputStream, Stream outputStream)
        {
            this.inputStream = inputStream;
            this.outputStream = outputStream;
        }

        public override bool IsOpen
        {
            get { return inputStream != null || outputStream != null; }
        }

        public override void Open()
        {
        }

        public override void Close()
        {
            inputStream?.Dispose();
            outputStream?.Dispose();
            inputStream = null;
            outputStream = null;
        }

        public override int Read(byte[] buf, int off, int len)
        {
            if (inputStream == null)
            {
                throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Cannot read from null inputstream");
            }
            return inputStream.Read(buf, off, len);
        }

        public override void Write(byte[] buf, int off, int len)
        {
            if (outputStream == null)
            {
                throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Cannot write to null outputstream");
            }
            outputStream.Write(buf, off, len);
        }

        public override void Flush()
        {
            if (outputStream == null)
            {
                throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Cannot flush null outputstream");
            }
            outputStream.Flush();
        }
    }
}
