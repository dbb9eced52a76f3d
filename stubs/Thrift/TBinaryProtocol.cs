// Stand-in for the Apache Thrift C# runtime: the binary protocol (big-endian, strict message headers written, old ones accepted).
using System;
using Thrift.Transport;

namespace Thrift.Protocol
{
    /// <summary>
    /// Standard Thrift binary encoding. Every value goes straight to the transport; nothing is
    /// buffered and nothing is read beyond the value asked for.
    /// </summary>
    public class TBinaryProtocol : TProtocol
    {
        private const uint Version1 = 0x80010000;
        private const uint VersionMask = 0xffff0000;

        private readonly byte[] buf = new byte[8];

        /// <summary>
        /// The Thrift library's TBinaryProtocol also lets strictRead and strictWrite be set, with
        /// defaults of false and true; this class always keeps those defaults.
        /// </summary>
        public TBinaryProtocol(TTransport trans) : base(trans)
        {
        }

        public override void WriteMessageBegin(TMessage message)
        {
            WriteI32((int)(Version1 | (uint)message.Type));
            WriteString(message.Name);
            WriteI32(message.SeqID);
        }

        public override void WriteFieldBegin(TField field)
        {
            WriteByte((sbyte)field.Type);
            WriteI16(field.ID);
        }

        public override void WriteFieldStop()
        {
            WriteByte((sbyte)TType.Stop);
        }

        public override void WriteMapBegin(TMap map)
        {
            WriteByte((sbyte)map.KeyType);
            WriteByte((sbyte)map.ValueType);
            WriteI32(map.Count);
        }

        public override void WriteListBegin(TList list)
        {
            WriteByte((sbyte)list.ElementType);
            WriteI32(list.Count);
        }

        public override void WriteBool(bool b)
        {
            WriteByte(b ? (sbyte)1 : (sbyte)0);
        }

        public override void WriteByte(sbyte b)
        {
            buf[0] = (byte)b;
            trans.Write(buf, 0, 1);
        }

        public override void WriteI16(short i16)
        {
            WriteBigEndian(i16, 2);
        }

        public override void WriteI32(int i32)
        {
            WriteBigEndian(i32, 4);
        }

        public override void WriteI64(long i64)
        {
            WriteBigEndian(i64, 8);
        }

        public override void WriteDouble(double d)
        {
            WriteI64(BitConverter.DoubleToInt64Bits(d));
        }

        public override void WriteBinary(byte[] b)
        {
            WriteI32(b.Length);
            trans.Write(b, 0, b.Length);
        }

        public override TMessage ReadMessageBegin()
        {
            int size = ReadI32();
            if (size < 0)
            {
                if (((uint)size & VersionMask) != Version1)
                {
                    throw new TProtocolException(TProtocolException.BAD_VERSION, "Bad version in ReadMessageBegin: " + size);
                }
                string name = ReadString();
                return new TMessage(name, (TMessageType)(size & 0xff), ReadI32());
            }
            string oldName = System.Text.Encoding.UTF8.GetString(ReadBytes(size));
            TMessageType type = (TMessageType)ReadByte();
            return new TMessage(oldName, type, ReadI32());
        }

        public override TField ReadFieldBegin()
        {
            TType type = (TType)ReadByte();
            short id = type == TType.Stop ? (short)0 : ReadI16();
            return new TField(string.Empty, type, id);
        }

        public override TMap ReadMapBegin()
        {
            TType keyType = (TType)ReadByte();
            TType valueType = (TType)ReadByte();
            int count = ReadI32();
            CheckSize(count);
            return new TMap(keyType, valueType, count);
        }

        public override TList ReadListBegin()
        {
            TType elementType = (TType)ReadByte();
            int count = ReadI32();
            CheckSize(count);
            return new TList(elementType, count);
        }

        public override TSet ReadSetBegin()
        {
            TType elementType = (TType)ReadByte();
            int count = ReadI32();
            CheckSize(count);
            return new TSet(elementType, count);
        }

        public override bool ReadBool()
        {
            return ReadByte() == 1;
        }

        public override sbyte ReadByte()
        {
            trans.ReadAll(buf, 0, 1);
            return (sbyte)buf[0];
        }

        public override short ReadI16()
        {
            return (short)ReadBigEndian(2);
        }

        public override int ReadI32()
        {
            return (int)ReadBigEndian(4);
        }

        public override long ReadI64()
        {
            return ReadBigEndian(8);
        }

        public override double ReadDouble()
        {
            return BitConverter.Int64BitsToDouble(ReadI64());
        }

        public override byte[] ReadBinary()
        {
            return ReadBytes(ReadI32());
        }

        private byte[] ReadBytes(int size)
        {
            CheckSize(size);
            byte[] b = new byte[size];
            trans.ReadAll(b, 0, size);
            return b;
        }

        private void WriteBigEndian(long value, int size)
        {
            for (int i = size - 1; i >= 0; i--)
            {
                buf[i] = (byte)value;
                value >>= 8;
            }
            trans.Write(buf, 0, size);
        }

        private long ReadBigEndian(int size)
        {
            trans.ReadAll(buf, 0, size);
            long value = 0;
            for (int i = 0; i < size; i++)
            {
                value = (value << 8) | buf[i];
            }
            return value;
        }
    }
}
