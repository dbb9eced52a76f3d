/*
 * Defines two Thrift wire messages. Packet pairs an integer Id (field 1) with a byte payload
 * (field 2), and ChangeParameters carries a string-to-string map (field 1). Each property setter
 * stores the value and also raises a matching flag in __isset. Write emits only the flagged
 * fields, so presence rather than value decides what goes on the wire. Read walks the incoming
 * fields by numeric ID, assigns through the same setters so the flags come back on, and skips any
 * ID or type it does not expect. ToString repeats Write's presence checks to build a short debug
 * text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;

namespace ThriftDataServer
{
  [Serializable]
  public class Packet : TBase
  {
    private int _Id;
    private byte[] _Data;

    public int Id
    {
      get
      {
        return _Id;
      }
      set
      {
        __isset.Id = true;
        this._Id = value;
      }
    }

    public byte[] Data
    {
      get
      {
        return _Data;
      }
      set
      {
        __isset.Data = true;
        this._Data = value;
      }
    }


    /// <summary>
    /// Presence flags, all false on a new instance. Only the property setters raise them, and
    /// nothing in the class clears them, so a field stays flagged once set.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool Id;
      public bool Data;
    }

    public Packet() {
    }

    /// <summary>
    /// Fills the instance from the protocol until the Stop marker. Flags and values are not reset
    /// first, so reading into a reused object keeps earlier values for any field the stream omits.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        TField field;
        iprot.ReadStructBegin();
        while (true)
        {
          field = iprot.ReadFieldBegin();
          // Breaking here skips ReadFieldEnd, which is called only for real fields.
          if (field.Type == TType.Stop) { 
            break;
          }
          switch (field.ID)
          {
            case 1:
              // A field 1 that arrives with any type other than I32 is skipped whole, and Id and
              // its flag stay as they were.
              if (field.Type == TType.I32) {
                Id = iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              // Thrift sends binary payloads under the String type code, so that is the type
              // expected for field 2.
              if (field.Type == TType.String) {
                Data = iprot.ReadBinary();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            // Unknown IDs are skipped by their type, so a peer that sends extra fields does not
            // break reading.
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        // The recursion depth raised on entry is lowered here even when reading throws, so the
        // protocol's depth count stays balanced.
        iprot.DecrementRecursionDepth();
      }
    }

    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("Packet");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (__isset.Id) {
          field.Name = "Id";
          field.Type = TType.I32;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(Id);
          oprot.WriteFieldEnd();
        }
        // Data needs both a non-null reference and its flag. Assigning null still raises the flag
        // but writes nothing, so the peer sees the field as absent.
        if (Data != null && __isset.Data) {
          field.Name = "Data";
          field.Type = TType.String;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteBinary(Data);
          oprot.WriteFieldEnd();
        }
        // The Stop marker ends the field list, and a reader's loop relies on it to terminate.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Lists only flagged fields, with a comma between entries. Example: Id set to 5 and Data never
    /// set gives Packet(Id: 5).
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("Packet(");
      bool __first = true;
      if (__isset.Id) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Id: ");
        __sb.Append(Id);
      }
      if (Data != null && __isset.Data) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Data: ");
        // Appending a byte array prints its type name, not its bytes.
        __sb.Append(Data);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

  /// <summary>
  /// Message holding one optional map of string keys to string values under field ID 1.
  /// </summary>
  [Serializable]
  public class ChangeParameters : TBase
  {
    private Dictionary<string, string> _Parameters;

    public Dictionary<string, string> Parameters
    {
      get
      {
        return _Parameters;
      }
      set
      {
        __isset.Parameters = true;
        this._Parameters = value;
      }
    }


    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool Parameters;
    }

    public ChangeParameters() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        TField field;
        iprot.ReadStructBegin();
        while (true)
        {
          field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop) { 
            break;
          }
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Map) {
                {
                  // A fresh dictionary replaces any earlier one, so entries never merge across
                  // reads. An empty map on the wire still yields an empty dictionary with its flag
                  // raised.
                  Parameters = new Dictionary<string, string>();
                  TMap _map0 = iprot.ReadMapBegin();
                  for( int _i1 = 0; _i1 < _map0.Count; ++_i1)
                  {
                    string _key2;
                    string _val3;
                    _key2 = iprot.ReadString();
                    _val3 = iprot.ReadString();
                    // Indexer assignment means a repeated key keeps its last value instead of
                    // throwing, so the dictionary can end up with fewer entries than the count
                    // read.
                    Parameters[_key2] = _val3;
                  }
                  iprot.ReadMapEnd();
                }
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("ChangeParameters");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Parameters != null && __isset.Parameters) {
          field.Name = "Parameters";
          field.Type = TType.Map;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          {
            // The map header takes its count from Parameters before the pairs are written, so the
            // count and the pairs that follow must agree. Pairs go out in the dictionary's
            // enumeration order.
            oprot.WriteMapBegin(new TMap(TType.String, TType.String, Parameters.Count));
            foreach (string _iter4 in Parameters.Keys)
            {
              oprot.WriteString(_iter4);
              oprot.WriteString(Parameters[_iter4]);
            }
            oprot.WriteMapEnd();
          }
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ChangeParameters(");
      bool __first = true;
      if (Parameters != null && __isset.Parameters) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Parameters: ");
        // Like the byte array in Packet, a Dictionary appends its type name rather than its
        // entries.
        __sb.Append(Parameters);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
