// Stand-in for the Apache Thrift C# runtime: the compact protocol (zigzag varints, field-id deltas, little-endian doubles).
using System;
using System.Collections.Generic;
using Thrift.Transport;

namespace Thrift.Protocol
{
    /// <summary>
    /// Standard Thrift compact encoding. Writes go straight to the transport and reads take one
    /// byte at a time for varints, so the stream is never read past the current value.
    /// </summary>
    public class TCompactProtocol : TProtocol
    {
        private const byte ProtocolId = 0x82;
        private const byte Version = 1;
        private const byte VersionMask = 0x1f;
        private const int TypeShift = 5;

        // Compact type codes; a bool field carries its value in the code (1 true, 2 false).
        private const byte CtStop = 0, CtTrue = 1, CtFalse = 2, CtByte = 3, CtI16 = 4, CtI32 = 5, CtI64 = 6,
            CtDouble = 7, CtBinary = 8, CtList = 9, CtSet = 10, CtMap = 11, CtStruct = 12;

        private readonly Stack<short> lastFieldStack = new Stack<short>();
        private short lastFieldId;
        private TField? pendingBoolField;
        private bool? pendingBoolValue;
        private readonly byte[] buf = new byte[10];

        public TCompactProtocol(TTransport trans) : base(trans)
        {
        }

        public override void WriteMessageBegin(TMessage message)
        {
            WriteRawByte(ProtocolId);
            WriteRawByte((byte)((Version & VersionMask) | (((int)message.Type << TypeShift) & 0xe0)));
            WriteVarint((uint)message.SeqID);
            WriteString(message.Name);
        }

        public override void WriteStructBegin(TStruct struc)
        {
            lastFieldStack.Push(lastFieldId);
            lastFieldId = 0;
        }

        public override void WriteStructEnd()
        {
            lastFieldId = lastFieldStack.Pop();
        }

        public override void WriteFieldBegin(TField field)
        {
            if (field.Type == TType.Bool)
            {
                pendingBoolField = field;   // written by WriteBool, with the value in the type code
            }
            else
            {
                WriteFieldHeader(field, ToCompactType(field.Type));
            }
        }

        private void WriteFieldHeader(TField field, byte compactType)
        {
            int delta = field.ID - lastFieldId;
            if (field.ID > lastFieldId && delta <= 15)
            {
                WriteRawByte((byte)((delta << 4) | compactType));
            }
            else
            {
                WriteRawByte(compactType);
                WriteI16(field.ID);
            }
            lastFieldId = field.ID;
        }

        public override void WriteFieldStop()
        {
            WriteRawByte(CtStop);
        }

        public override void WriteMapBegin(TMap map)
        {
            if (map.Count == 0)
            {
                WriteRawByte(0);
            }
            else
            {
                WriteVarint((uint)map.Count);
                WriteRawByte((byte)((ToCompactType(map.KeyType) << 4) | ToCompactType(map.ValueType)));
            }
        }

        /// <summary>
        /// Lists are the only collection header written here; the Thrift runtime's compact protocol
        /// also writes set headers the same way through WriteSetBegin, which this stub does not
        /// have, so sets can be read below but not written.
        /// </summary>
        public override void WriteListBegin(TList list)
        {
            WriteCollectionBegin(list.ElementType, list.Count);
        }

        private void WriteCollectionBegin(TType elementType, int count)
        {
            if (count <= 14)
            {
                WriteRawByte((byte)((count << 4) | ToCompactType(elementType)));
            }
            else
            {
                WriteRawByte((byte)(0xf0 | ToCompactType(elementType)));
                WriteVarint((uint)count);
            }
        }

        public override void WriteBool(bool b)
        {
            if (pendingBoolField.HasValue)
            {
                WriteFieldHeader(pendingBoolField.Value, b ? CtTrue : CtFalse);
                pendingBoolField = null;
            }
            else
            {
                WriteRawByte(b ? CtTrue : CtFalse);
            }
        }

        public override void WriteByte(sbyte b)
        {
            WriteRawByte((byte)b);
        }

        public override void WriteI16(short i16)
        {
            WriteVarint((uint)((i16 << 1) ^ (i16 >> 31)));
        }

        public override void WriteI32(int i32)
        {
            WriteVarint((uint)((i32 << 1) ^ (i32 >> 31)));
        }

        public override void WriteI64(long i64)
        {
            WriteVarint((ulong)((i64 << 1) ^ (i64 >> 63)));
        }

        public override void WriteDouble(double d)
        {
            long bits = BitConverter.DoubleToInt64Bits(d);
            for (int i = 0; i < 8; i++)
            {
                buf[i] = (byte)(bits >> (8 * i));
            }
            trans.Write(buf, 0, 8);
        }

        public override void WriteBinary(byte[] b)
        {
            WriteVarint((uint)b.Length);
            trans.Write(b, 0, b.Length);
        }

        public override TMessage ReadMessageBegin()
        {
            byte protocolId = ReadRawByte();
            if (protocolId != ProtocolId)
            {
                throw new TProtocolException(TProtocolException.BAD_VERSION, "Expected protocol id 0x82 but got 0x" + protocolId.ToString("x2"));
            }
            byte versionAndType = ReadRawByte();
            if ((versionAndType & VersionMask) != Version)
            {
                throw new TProtocolException(TProtocolException.BAD_VERSION, "Expected version 1 but got " + (versionAndType & VersionMask));
            }
            TMessageType type = (TMessageType)((versionAndType >> TypeShift) & 0x07);
            int seqid = (int)ReadVarint32();
            return new TMessage(ReadString(), type, seqid);
        }

        public override TStruct ReadStructBegin()
        {
            lastFieldStack.Push(lastFieldId);
            lastFieldId = 0;
            return new TStruct();
        }

        public override void ReadStructEnd()
        {
            lastFieldId = lastFieldStack.Pop();
        }

        public override TField ReadFieldBegin()
        {
            byte header = ReadRawByte();
            byte compactType = (byte)(header & 0x0f);
            if (compactType == CtStop)
            {
                return new TField(string.Empty, TType.Stop, 0);
            }
            int delta = header >> 4;
            short id = delta == 0 ? ReadI16() : (short)(lastFieldId + delta);
            if (compactType == CtTrue || compactType == CtFalse)
            {
                pendingBoolValue = compactType == CtTrue;
            }
            lastFieldId = id;
            return new TField(string.Empty, ToTType(compactType), id);
        }

        public override TMap ReadMapBegin()
        {
            int count = (int)ReadVarint32();
            CheckSize(count);
            byte types = count == 0 ? (byte)0 : ReadRawByte();
            return new TMap(ToTType((byte)(types >> 4)), ToTType((byte)(types & 0x0f)), count);
        }

        public override TList ReadListBegin()
        {
            TType elementType;
            int count = ReadCollectionBegin(out elementType);
            return new TList(elementType, count);
        }

        public override TSet ReadSetBegin()
        {
            TType elementType;
            int count = ReadCollectionBegin(out elementType);
            return new TSet(elementType, count);
        }

        private int ReadCollectionBegin(out TType elementType)
        {
            byte header = ReadRawByte();
            int count = header >> 4;
            if (count == 15)
            {
                count = (int)ReadVarint32();
                CheckSize(count);
            }
            elementType = ToTType((byte)(header & 0x0f));
            return count;
        }

        public override bool ReadBool()
        {
            if (pendingBoolValue.HasValue)
            {
                bool value = pendingBoolValue.Value;
                pendingBoolValue = null;
                return value;
            }
            return ReadRawByte() == CtTrue;
        }

        public override sbyte ReadByte()
        {
            return (sbyte)ReadRawByte();
        }

        public override short ReadI16()
        {
            return (short)ZigzagToInt(ReadVarint32());
        }

        public override int ReadI32()
        {
            return ZigzagToInt(ReadVarint32());
        }

        public override long ReadI64()
        {
            ulong n = ReadVarint64();
            return (long)(n >> 1) ^ -(long)(n & 1);
        }

        public override double ReadDouble()
        {
            trans.ReadAll(buf, 0, 8);
            long bits = 0;
            for (int i = 7; i >= 0; i--)
            {
                bits = (bits << 8) | buf[i];
            }
            return BitConverter.Int64BitsToDouble(bits);
        }

        public override byte[] ReadBinary()
        {
            int size = (int)ReadVarint32();
            CheckSize(size);
            byte[] b = new byte[size];
            trans.ReadAll(b, 0, size);
            return b;
        }

        private static int ZigzagToInt(uint n)
        {
            return (int)(n >> 1) ^ -(int)(n & 1);
        }

        private void WriteRawByte(byte b)
        {
            buf[0] = b;
            trans.Write(buf, 0, 1);
        }

        private byte ReadRawByte()
        {
            trans.ReadAll(buf, 0, 1);
            return buf[0];
        }

        private void WriteVarint(ulong n)
        {
            int len = 0;
            while (n > 0x7f)
            {
                buf[len++] = (byte)((n & 0x7f) | 0x80);
                n >>= 7;
            }
            buf[len++] = (byte)n;
            trans.Write(buf, 0, len);
        }

        private uint ReadVarint32()
        {
            return (uint)ReadVarint64();
        }

        private ulong ReadVarint64()
        {
            ulong result = 0;
            for (int shift = 0; shift < 64; shift += 7)
            {
                byte b = ReadRawByte();
                result |= (ulong)(b & 0x7f) << shift;
                if ((b & 0x80) == 0)
                {
                    return result;
                }
            }
            throw new TProtocolException(TProtocolException.INVALID_DATA, "Varint too long");
        }

        private static byte ToCompactType(TType type)
        {
            switch (type)
            {
                case TType.Stop: return CtStop;
                case TType.Bool: return CtTrue;
                case TType.Byte: return CtByte;
                case TType.I16: return CtI16;
                case TType.I32: return CtI32;
                case TType.I64: return CtI64;
                case TType.Double: return CtDouble;
                case TType.String: return CtBinary;
                case TType.List: return CtList;
                case TType.Set: return CtSet;
                case TType.Map: return CtMap;
                case TType.Struct: return CtStruct;
                default: throw new TProtocolException(TProtocolException.INVALID_DATA, "Unknown type " + type);
            }
        }

        private static TType ToTType(byte compactType)
        {
            switch (compactType)
            {
                case CtStop: return TType.Stop;
                case CtTrue:
                case CtFalse: return TType.Bool;
                case CtByte: return TType.Byte;
                case CtI16: return TType.I16;
                case CtI32: return TType.I32;
                case CtI64: return TType.I64;
                case CtDouble: return TType.Double;
                case CtBinary: return TType.String;
                case CtList: return TType.List;
                case CtSet: return TType.Set;
                case CtMap: return TType.Map;
                case CtStruct: return TType.Struct;
                default: throw new TProtocolException(TProtocolException.INVALID_DATA, "Unknown compact type " + compactType);
            }
        }
    }
}
