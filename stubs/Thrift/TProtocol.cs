// Stand-in for the Apache Thrift C# runtime: the protocol base class and TProtocolUtil.Skip.
using System;
using System.Text;
using Thrift.Transport;

namespace Thrift.Protocol
{
    /// <summary>
    /// Encodes Thrift values onto a transport. Disposing a protocol disposes its transport.
    /// The End methods that carry nothing on the wire are no-ops here.
    /// </summary>
    public abstract class TProtocol : IDisposable
    {
        private const int RecursionLimit = 64;

        protected TTransport trans;
        private int recursionDepth;
        private bool disposed;

        protected TProtocol(TTransport trans)
        {
            this.trans = trans;
        }

        public TTransport Transport
        {
            get { return trans; }
        }

        public void IncrementRecursionDepth()
        {
            if (++recursionDepth > RecursionLimit)
            {
                --recursionDepth;
                throw new TProtocolException(TProtocolException.DEPTH_LIMIT, "Depth limit exceeded");
            }
        }

        public void DecrementRecursionDepth()
        {
            --recursionDepth;
        }

        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                trans?.Dispose();
            }
        }

        public abstract void WriteMessageBegin(TMessage message);
        public virtual void WriteMessageEnd() { }
        public virtual void WriteStructBegin(TStruct struc) { }
        public virtual void WriteStructEnd() { }
        public abstract void WriteFieldBegin(TField field);
        public virtual void WriteFieldEnd() { }
        public abstract void WriteFieldStop();
        public abstract void WriteMapBegin(TMap map);
        public virtual void WriteMapEnd() { }
        /// <summary>
        /// This stub declares no WriteSetBegin or WriteSetEnd, unlike the Thrift runtime's
        /// TProtocol, so a set can only be read (ReadSetBegin) and never written through this
        /// class.
        /// </summary>
        public abstract void WriteListBegin(TList list);
        public virtual void WriteListEnd() { }
        public abstract void WriteBool(bool b);
        public abstract void WriteByte(sbyte b);
        public abstract void WriteI16(short i16);
        public abstract void WriteI32(int i32);
        public abstract void WriteI64(long i64);
        public abstract void WriteDouble(double d);
        public abstract void WriteBinary(byte[] b);

        public virtual void WriteString(string s)
        {
            WriteBinary(Encoding.UTF8.GetBytes(s));
        }

        public abstract TMessage ReadMessageBegin();
        public virtual void ReadMessageEnd() { }
        public virtual TStruct ReadStructBegin() { return new TStruct(); }
        public virtual void ReadStructEnd() { }
        public abstract TField ReadFieldBegin();
        public virtual void ReadFieldEnd() { }
        public abstract TMap ReadMapBegin();
        public virtual void ReadMapEnd() { }
        public abstract TList ReadListBegin();
        public virtual void ReadListEnd() { }
        public abstract TSet ReadSetBegin();
        public virtual void ReadSetEnd() { }
        public abstract bool ReadBool();
        public abstract sbyte ReadByte();
        public abstract short ReadI16();
        public abstract int ReadI32();
        public abstract long ReadI64();
        public abstract double ReadDouble();
        public abstract byte[] ReadBinary();

        public virtual string ReadString()
        {
            return Encoding.UTF8.GetString(ReadBinary());
        }

        protected static void CheckSize(int size)
        {
            if (size < 0)
            {
                throw new TProtocolException(TProtocolException.NEGATIVE_SIZE, "Negative length: " + size);
            }
        }
    }

    public static class TProtocolUtil
    {
        /// <summary>Reads and drops one value of the given type, nested containers included.</summary>
        public static void Skip(TProtocol prot, TType type)
        {
            prot.IncrementRecursionDepth();
            try
            {
                switch (type)
                {
                    case TType.Bool: prot.ReadBool(); break;
                    case TType.Byte: prot.ReadByte(); break;
                    case TType.I16: prot.ReadI16(); break;
                    case TType.I32: prot.ReadI32(); break;
                    case TType.I64: prot.ReadI64(); break;
                    case TType.Double: prot.ReadDouble(); break;
                    case TType.String: prot.ReadBinary(); break;
                    case TType.Struct:
                        prot.ReadStructBegin();
                        while (true)
                        {
                            TField field = prot.ReadFieldBegin();
                            if (field.Type == TType.Stop)
                            {
                                break;
                            }
                            Skip(prot, field.Type);
                            prot.ReadFieldEnd();
                        }
                        prot.ReadStructEnd();
                        break;
                    case TType.Map:
                        TMap map = prot.ReadMapBegin();
                        for (int i = 0; i < map.Count; i++)
                        {
                            Skip(prot, map.KeyType);
                            Skip(prot, map.ValueType);
                        }
                        prot.ReadMapEnd();
                        break;
                    case TType.Set:
                        TSet set = prot.ReadSetBegin();
                        for (int i = 0; i < set.Count; i++)
                        {
                            Skip(prot, set.ElementType);
                        }
                        prot.ReadSetEnd();
                        break;
                    case TType.List:
                        TList list = prot.ReadListBegin();
                        for (int i = 0; i < list.Count; i++)
                        {
                            Skip(prot, list.ElementType);
                        }
                        prot.ReadListEnd();
                        break;
                    default:
                        throw new TProtocolException(TProtocolException.INVALID_DATA, "Cannot skip type " + type);
                }
            }
            finally
            {
                prot.DecrementRecursionDepth();
            }
        }
    }
}
