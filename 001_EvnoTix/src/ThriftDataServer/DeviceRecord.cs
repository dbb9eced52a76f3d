/*
 * Holds one device record as a Thrift struct and converts it to and from a Thrift protocol stream.
 * Each property setter stores its value and raises the matching flag in the public __isset struct.
 * Read walks the incoming fields by ID and assigns through those setters, so every field it
 * decodes is also flagged. Write and ToString then emit only the flagged fields, in ascending ID
 * order from 1 to 19. The __isset flags are the state shared by the setters, Read, Write and
 * ToString, and they decide which values go on the wire.
 */
using System;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace ThriftDataServer
{
  /// <summary>
  /// A property that was never assigned keeps its C# default (false, null or 0) and stays
  /// unflagged, so Write leaves it out. A receiver therefore cannot tell an absent field from one
  /// that was sent with its default value unless it checks __isset.
  /// </summary>
  [Serializable]
  public class DeviceRecord : TBase, TAbstractBase
  {
    /// <summary>
    /// Each backing field pairs with the Isset flag of the same name. Code that assigns a backing
    /// field directly skips the flag, and Write and ToString will then ignore that value.
    /// </summary>
    private bool _HasData;
    private string _SerialNumber;
    private int _SyncID;
    private sbyte _DeviceID;
    private sbyte _RevisionID;
    private short _FirmwareVersion;
    private sbyte _RecordVersion;
    private sbyte _PConfig2;
    private short _PConfig1;
    private sbyte _Config15;
    private sbyte _IPType;
    private short _DevRev;
    private sbyte _PipRevision;
    private short _PipID;
    private short _PipType;
    private short _DeviceSpecRev;
    private sbyte _PldID;
    private sbyte _PcbMajor;
    private sbyte _PcbMinor;

    /// <summary>
    /// Public and mutable. Setting a flag to false hides a field from Write and ToString without
    /// clearing the stored value. Setting a flag to true for a field that was never assigned makes
    /// Write send that field's default, such as 0 or false.
    /// </summary>
    public Isset __isset;

    /// <summary>
    /// Value type, so all flags start false. Copying __isset out of a record copies the flags, and
    /// changing that copy has no effect on the record.
    /// </summary>
    [Serializable]
    public struct Isset {
      public bool HasData;
      public bool SerialNumber;
      public bool SyncID;
      public bool DeviceID;
      public bool RevisionID;
      public bool FirmwareVersion;
      public bool RecordVersion;
      public bool PConfig2;
      public bool PConfig1;
      public bool Config15;
      public bool IPType;
      public bool DevRev;
      public bool PipRevision;
      public bool PipID;
      public bool PipType;
      public bool DeviceSpecRev;
      public bool PldID;
      public bool PcbMajor;
      public bool PcbMinor;
    }

    /// <summary>
    /// Leaves every flag false. Write on a fresh instance therefore emits only the struct framing
    /// and the stop marker.
    /// </summary>
    public DeviceRecord() {
    }

    public bool HasData
    {
      get
      {
        return _HasData;
      }
      set
      {
        // The flag is raised on every assignment, including one that stores a default value. For
        // example, HasData = false still causes field 1 to be written as false.
        __isset.HasData = true;
        this._HasData = value;
      }
    }

    public string SerialNumber
    {
      get
      {
        return _SerialNumber;
      }
      set
      {
        // A null assignment still raises the flag, but Write and ToString also require a non-null
        // value. A null SerialNumber is therefore never sent or printed.
        __isset.SerialNumber = true;
        this._SerialNumber = value;
      }
    }

    public int SyncID
    {
      get
      {
        return _SyncID;
      }
      set
      {
        __isset.SyncID = true;
        this._SyncID = value;
      }
    }

    public sbyte DeviceID
    {
      get
      {
        return _DeviceID;
      }
      set
      {
        __isset.DeviceID = true;
        this._DeviceID = value;
      }
    }

    public sbyte RevisionID
    {
      get
      {
        return _RevisionID;
      }
      set
      {
        __isset.RevisionID = true;
        this._RevisionID = value;
      }
    }

    public short FirmwareVersion
    {
      get
      {
        return _FirmwareVersion;
      }
      set
      {
        __isset.FirmwareVersion = true;
        this._FirmwareVersion = value;
      }
    }

    public sbyte RecordVersion
    {
      get
      {
        return _RecordVersion;
      }
      set
      {
        __isset.RecordVersion = true;
        this._RecordVersion = value;
      }
    }

    public sbyte PConfig2
    {
      get
      {
        return _PConfig2;
      }
      set
      {
        __isset.PConfig2 = true;
        this._PConfig2 = value;
      }
    }

    public short PConfig1
    {
      get
      {
        return _PConfig1;
      }
      set
      {
        __isset.PConfig1 = true;
        this._PConfig1 = value;
      }
    }

    public sbyte Config15
    {
      get
      {
        return _Config15;
      }
      set
      {
        __isset.Config15 = true;
        this._Config15 = value;
      }
    }

    public sbyte IPType
    {
      get
      {
        return _IPType;
      }
      set
      {
        __isset.IPType = true;
        this._IPType = value;
      }
    }

    public short DevRev
    {
      get
      {
        return _DevRev;
      }
      set
      {
        __isset.DevRev = true;
        this._DevRev = value;
      }
    }

    public sbyte PipRevision
    {
      get
      {
        return _PipRevision;
      }
      set
      {
        __isset.PipRevision = true;
        this._PipRevision = value;
      }
    }

    public short PipID
    {
      get
      {
        return _PipID;
      }
      set
      {
        __isset.PipID = true;
        this._PipID = value;
      }
    }

    public short PipType
    {
      get
      {
        return _PipType;
      }
      set
      {
        __isset.PipType = true;
        this._PipType = value;
      }
    }

    public short DeviceSpecRev
    {
      get
      {
        return _DeviceSpecRev;
      }
      set
      {
        __isset.DeviceSpecRev = true;
        this._DeviceSpecRev = value;
      }
    }

    public sbyte PldID
    {
      get
      {
        return _PldID;
      }
      set
      {
        __isset.PldID = true;
        this._PldID = value;
      }
    }

    public sbyte PcbMajor
    {
      get
      {
        return _PcbMajor;
      }
      set
      {
        __isset.PcbMajor = true;
        this._PcbMajor = value;
      }
    }

    public sbyte PcbMinor
    {
      get
      {
        return _PcbMinor;
      }
      set
      {
        __isset.PcbMinor = true;
        this._PcbMinor = value;
      }
    }

    /// <summary>
    /// Does not clear existing values or flags before reading. Fields missing from the input keep
    /// whatever the instance already held, so reading into a reused instance merges the old and new
    /// data. The recursion depth is raised on entry and lowered in the finally block, even when the
    /// protocol throws.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        TField field;
        iprot.ReadStructBegin();
        // Each pass reads one field header, which carries the field ID and its wire type. The loop
        // ends only at the Stop marker that Write emits after the last field.
        while (true)
        {
          field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop) { 
            break;
          }
          switch (field.ID)
          {
            case 1:
              // Each case decodes the value only if the wire type matches the declared type. On a
              // mismatch the whole value is skipped so the stream stays aligned for the next
              // header, and the property keeps its previous value and flag.
              if (field.Type == TType.Bool) {
                HasData = iprot.ReadBool();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.String) {
                // Goes through the setter, so SerialNumber is flagged as soon as it is read.
                SerialNumber = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == TType.I32) {
                // For example, if field 3 arrives typed as I64 instead of I32, the else branch
                // skips it and SyncID stays unchanged.
                SyncID = iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 4:
              if (field.Type == TType.Byte) {
                // The result is assigned straight to an sbyte property, so Thrift bytes are
                // signed. A wire byte of 0xFF becomes -1, and this covers all the byte-typed
                // fields that follow.
                DeviceID = iprot.ReadByte();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 5:
              if (field.Type == TType.Byte) {
                RevisionID = iprot.ReadByte();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 6:
              if (field.Type == TType.I16) {
                // I16 fields land in short properties with a range of -32768 to 32767, and there
                // is no further range check.
                FirmwareVersion = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 7:
              if (field.Type == TType.Byte) {
                RecordVersion = iprot.ReadByte();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 8:
              if (field.Type == TType.Byte) {
                PConfig2 = iprot.ReadByte();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 9:
              if (field.Type == TType.I16) {
                PConfig1 = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 10:
              if (field.Type == TType.Byte) {
                Config15 = iprot.ReadByte();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 11:
              if (field.Type == TType.Byte) {
                IPType = iprot.ReadByte();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 12:
              if (field.Type == TType.I16) {
                DevRev = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 13:
              if (field.Type == TType.Byte) {
                PipRevision = iprot.ReadByte();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 14:
              if (field.Type == TType.I16) {
                PipID = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 15:
              if (field.Type == TType.I16) {
                PipType = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 16:
              if (field.Type == TType.I16) {
                DeviceSpecRev = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 17:
              if (field.Type == TType.Byte) {
                PldID = iprot.ReadByte();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 18:
              if (field.Type == TType.Byte) {
                PcbMajor = iprot.ReadByte();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 19:
              if (field.Type == TType.Byte) {
                PcbMinor = iprot.ReadByte();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            // Unknown field IDs are skipped rather than rejected. A sender whose struct has extra
            // fields can still be read, and those extras are dropped.
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          // Called after every field, whether it was decoded, skipped for a type mismatch or
          // unknown, so the protocol's field bookkeeping stays balanced.
          iprot.ReadFieldEnd();
        }
        // Reached only after the Stop marker. A stream that ends early makes the protocol throw
        // inside the loop, and the finally block still restores the depth.
        iprot.ReadStructEnd();
      }
      finally
      {
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Writes the flagged fields in ascending ID order, matching the cases in Read. One TField
    /// instance is reused, with its Name, Type and ID overwritten before each WriteFieldBegin. The
    /// IDs and types here must stay in step with Read, or a round trip will skip the affected
    /// fields.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("DeviceRecord");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (__isset.HasData) {
          field.Name = "HasData";
          field.Type = TType.Bool;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteBool(HasData);
          oprot.WriteFieldEnd();
        }
        // Only this field also checks for null, because it is the only reference-typed value.
        // WriteString needs an actual string.
        if (SerialNumber != null && __isset.SerialNumber) {
          field.Name = "SerialNumber";
          field.Type = TType.String;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(SerialNumber);
          oprot.WriteFieldEnd();
        }
        // SyncID is the only 32-bit field. Changing its type on one side alone makes Read skip it
        // on the other side.
        if (__isset.SyncID) {
          field.Name = "SyncID";
          field.Type = TType.I32;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(SyncID);
          oprot.WriteFieldEnd();
        }
        if (__isset.DeviceID) {
          field.Name = "DeviceID";
          field.Type = TType.Byte;
          field.ID = 4;
          oprot.WriteFieldBegin(field);
          oprot.WriteByte(DeviceID);
          oprot.WriteFieldEnd();
        }
        if (__isset.RevisionID) {
          field.Name = "RevisionID";
          field.Type = TType.Byte;
          field.ID = 5;
          oprot.WriteFieldBegin(field);
          oprot.WriteByte(RevisionID);
          oprot.WriteFieldEnd();
        }
        if (__isset.FirmwareVersion) {
          field.Name = "FirmwareVersion";
          field.Type = TType.I16;
          field.ID = 6;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(FirmwareVersion);
          oprot.WriteFieldEnd();
        }
        if (__isset.RecordVersion) {
          field.Name = "RecordVersion";
          field.Type = TType.Byte;
          field.ID = 7;
          oprot.WriteFieldBegin(field);
          oprot.WriteByte(RecordVersion);
          oprot.WriteFieldEnd();
        }
        // The Thrift field names do not follow the field IDs: PConfig2 is ID 8 and PConfig1 is ID
        // 9. A matching Read depends on the ID and type, not on the name or position.
        if (__isset.PConfig2) {
          field.Name = "PConfig2";
          field.Type = TType.Byte;
          field.ID = 8;
          oprot.WriteFieldBegin(field);
          oprot.WriteByte(PConfig2);
          oprot.WriteFieldEnd();
        }
        if (__isset.PConfig1) {
          field.Name = "PConfig1";
          field.Type = TType.I16;
          field.ID = 9;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(PConfig1);
          oprot.WriteFieldEnd();
        }
        if (__isset.Config15) {
          field.Name = "Config15";
          field.Type = TType.Byte;
          field.ID = 10;
          oprot.WriteFieldBegin(field);
          oprot.WriteByte(Config15);
          oprot.WriteFieldEnd();
        }
        if (__isset.IPType) {
          field.Name = "IPType";
          field.Type = TType.Byte;
          field.ID = 11;
          oprot.WriteFieldBegin(field);
          oprot.WriteByte(IPType);
          oprot.WriteFieldEnd();
        }
        if (__isset.DevRev) {
          field.Name = "DevRev";
          field.Type = TType.I16;
          field.ID = 12;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(DevRev);
          oprot.WriteFieldEnd();
        }
        if (__isset.PipRevision) {
          field.Name = "PipRevision";
          field.Type = TType.Byte;
          field.ID = 13;
          oprot.WriteFieldBegin(field);
          oprot.WriteByte(PipRevision);
          oprot.WriteFieldEnd();
        }
        if (__isset.PipID) {
          field.Name = "PipID";
          field.Type = TType.I16;
          field.ID = 14;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(PipID);
          oprot.WriteFieldEnd();
        }
        if (__isset.PipType) {
          field.Name = "PipType";
          field.Type = TType.I16;
          field.ID = 15;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(PipType);
          oprot.WriteFieldEnd();
        }
        if (__isset.DeviceSpecRev) {
          field.Name = "DeviceSpecRev";
          field.Type = TType.I16;
          field.ID = 16;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(DeviceSpecRev);
          oprot.WriteFieldEnd();
        }
        if (__isset.PldID) {
          field.Name = "PldID";
          field.Type = TType.Byte;
          field.ID = 17;
          oprot.WriteFieldBegin(field);
          oprot.WriteByte(PldID);
          oprot.WriteFieldEnd();
        }
        if (__isset.PcbMajor) {
          field.Name = "PcbMajor";
          field.Type = TType.Byte;
          field.ID = 18;
          oprot.WriteFieldBegin(field);
          oprot.WriteByte(PcbMajor);
          oprot.WriteFieldEnd();
        }
        if (__isset.PcbMinor) {
          field.Name = "PcbMinor";
          field.Type = TType.Byte;
          field.ID = 19;
          oprot.WriteFieldBegin(field);
          oprot.WriteByte(PcbMinor);
          oprot.WriteFieldEnd();
        }
        // The stop marker ends the field list. Without it, Read on the other side would keep
        // reading headers past the struct.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        // Restores the depth raised at the start, even if a write throws partway through the
        // struct.
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Uses the same inclusion rules as Write, including the null check for SerialNumber, so the
    /// text shows exactly what would be sent. __first suppresses the separator before the first
    /// listed field. For example, with only SyncID = 7 and PcbMinor = 2 set, the result is
    /// "DeviceRecord(SyncID: 7, PcbMinor: 2)", and with nothing set it is "DeviceRecord()".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("DeviceRecord(");
      bool __first = true;
      if (__isset.HasData) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("HasData: ");
        // StringBuilder.Append(bool) writes "True" or "False", not the lowercase form.
        __sb.Append(HasData);
      }
      if (SerialNumber != null && __isset.SerialNumber) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("SerialNumber: ");
        __sb.Append(SerialNumber);
      }
      if (__isset.SyncID) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("SyncID: ");
        __sb.Append(SyncID);
      }
      if (__isset.DeviceID) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DeviceID: ");
        // Signed bytes print as signed numbers, so a stored 0xFF shows as -1.
        __sb.Append(DeviceID);
      }
      if (__isset.RevisionID) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("RevisionID: ");
        __sb.Append(RevisionID);
      }
      if (__isset.FirmwareVersion) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("FirmwareVersion: ");
        __sb.Append(FirmwareVersion);
      }
      if (__isset.RecordVersion) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("RecordVersion: ");
        __sb.Append(RecordVersion);
      }
      if (__isset.PConfig2) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("PConfig2: ");
        __sb.Append(PConfig2);
      }
      if (__isset.PConfig1) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("PConfig1: ");
        __sb.Append(PConfig1);
      }
      if (__isset.Config15) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Config15: ");
        __sb.Append(Config15);
      }
      if (__isset.IPType) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("IPType: ");
        __sb.Append(IPType);
      }
      if (__isset.DevRev) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DevRev: ");
        __sb.Append(DevRev);
      }
      if (__isset.PipRevision) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("PipRevision: ");
        __sb.Append(PipRevision);
      }
      if (__isset.PipID) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("PipID: ");
        __sb.Append(PipID);
      }
      if (__isset.PipType) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("PipType: ");
        __sb.Append(PipType);
      }
      if (__isset.DeviceSpecRev) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DeviceSpecRev: ");
        __sb.Append(DeviceSpecRev);
      }
      if (__isset.PldID) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("PldID: ");
        __sb.Append(PldID);
      }
      if (__isset.PcbMajor) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("PcbMajor: ");
        __sb.Append(PcbMajor);
      }
      if (__isset.PcbMinor) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("PcbMinor: ");
        __sb.Append(PcbMinor);
      }
      // The closing parenthesis is appended even when no field was listed.
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
