/*
 * Defines the records exchanged over Thrift: device identity and placement (DeviceInfo),
 * connection and measuring state (DeviceStatus), DataSecure settings and system figures,
 * temperature settings (DeviceTempInfo), and drivers with name/value properties. Every record
 * follows one pattern. Each property setter stores its value and raises a matching flag in the
 * public __isset struct. Write emits only flagged fields, in field-ID order, and ends with a stop
 * marker. Read walks field headers until that marker, assigns through the same setters so the
 * flags are raised again, and skips unknown or mistyped fields. DriverInfo is the only nesting:
 * its list field hands each element to DriverProperties.Read and Write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;

namespace ThriftDataServerManager
{
  /// <summary>
  /// These values travel as plain 32-bit integers. DeviceStatus.Write sends (int)Connection, and
  /// Read casts the received integer back, so the numbers are the wire contract and renumbering
  /// breaks exchange with peers using the current numbers. A received number outside 0..2 is cast
  /// without a check and kept as an unnamed enum value.
  /// </summary>
  public enum ConnectionStatus
  {
    CONNECTED = 0,
    DISCONNECTED = 1,
    TERMINATED = 2,
  }

  /// <summary>
  /// Holds thirteen optional fields with IDs 1 to 13: six strings, five ints and two
  /// Shared.TDeviceDriver enums. A fresh instance has every flag false, so writing it unchanged
  /// produces an empty struct containing only the stop marker.
  /// </summary>
  [Serializable]
  public class DeviceInfo : TBase
  {
    /// <summary>
    /// Backing fields. Assigning them directly bypasses the __isset flags, so Write and ToString
    /// would ignore the value; go through the properties.
    /// </summary>
    private string _SerialNumber;
    private string _SerialNumberPIP;
    private string _SerialNumberDataSecure;
    private string _DisplaySerialNumber;
    private string _DataServerIP;
    private string _Description;
    private int _DataServerPort;
    private int _SlotId;
    private int _RackId;
    private int _Pid;
    private int _Vid;
    private Shared.TDeviceDriver _DriverClass;
    private Shared.TDeviceDriver _DriverType;

    /// <summary>
    /// Every setter in this class raises its flag even when the value is null. Nothing in the class
    /// ever lowers a flag again, so once set it stays set unless a caller clears __isset directly.
    /// </summary>
    public string SerialNumber
    {
      get
      {
        return _SerialNumber;
      }
      set
      {
        __isset.SerialNumber = true;
        this._SerialNumber = value;
      }
    }

    public string SerialNumberPIP
    {
      get
      {
        return _SerialNumberPIP;
      }
      set
      {
        __isset.SerialNumberPIP = true;
        this._SerialNumberPIP = value;
      }
    }

    public string SerialNumberDataSecure
    {
      get
      {
        return _SerialNumberDataSecure;
      }
      set
      {
        __isset.SerialNumberDataSecure = true;
        this._SerialNumberDataSecure = value;
      }
    }

    public string DisplaySerialNumber
    {
      get
      {
        return _DisplaySerialNumber;
      }
      set
      {
        __isset.DisplaySerialNumber = true;
        this._DisplaySerialNumber = value;
      }
    }

    /// <summary>
    /// DataServerIP and DataServerPort are independent optional fields, so either can be sent or
    /// received without the other.
    /// </summary>
    public string DataServerIP
    {
      get
      {
        return _DataServerIP;
      }
      set
      {
        __isset.DataServerIP = true;
        this._DataServerIP = value;
      }
    }

    public string Description
    {
      get
      {
        return _Description;
      }
      set
      {
        __isset.Description = true;
        this._Description = value;
      }
    }

    public int DataServerPort
    {
      get
      {
        return _DataServerPort;
      }
      set
      {
        __isset.DataServerPort = true;
        this._DataServerPort = value;
      }
    }

    public int SlotId
    {
      get
      {
        return _SlotId;
      }
      set
      {
        __isset.SlotId = true;
        this._SlotId = value;
      }
    }

    public int RackId
    {
      get
      {
        return _RackId;
      }
      set
      {
        __isset.RackId = true;
        this._RackId = value;
      }
    }

    public int Pid
    {
      get
      {
        return _Pid;
      }
      set
      {
        __isset.Pid = true;
        this._Pid = value;
      }
    }

    public int Vid
    {
      get
      {
        return _Vid;
      }
      set
      {
        __isset.Vid = true;
        this._Vid = value;
      }
    }

    public Shared.TDeviceDriver DriverClass
    {
      get
      {
        return _DriverClass;
      }
      set
      {
        __isset.DriverClass = true;
        this._DriverClass = value;
      }
    }

    public Shared.TDeviceDriver DriverType
    {
      get
      {
        return _DriverType;
      }
      set
      {
        __isset.DriverType = true;
        this._DriverType = value;
      }
    }


    /// <summary>
    /// Public so callers can test whether a field was received or assigned. A caller can also clear
    /// a flag to drop a field from Write and ToString without touching the stored value. Being a
    /// struct, it sits inline in the object, and all its flags start false.
    /// </summary>
    public Isset __isset;
    /// <summary>
    /// Marked Serializable like the enclosing class, so the flags travel with the object under .NET
    /// serialisation as well as under Thrift.
    /// </summary>
    [Serializable]
    public struct Isset {
      public bool SerialNumber;
      public bool SerialNumberPIP;
      public bool SerialNumberDataSecure;
      public bool DisplaySerialNumber;
      public bool DataServerIP;
      public bool Description;
      public bool DataServerPort;
      public bool SlotId;
      public bool RackId;
      public bool Pid;
      public bool Vid;
      public bool DriverClass;
      public bool DriverType;
    }

    /// <summary>
    /// Leaves every field at its default (null, 0 or the zero enum) and every flag false. Values
    /// come in through the setters or through Read.
    /// </summary>
    public DeviceInfo() {
    }

    /// <summary>
    /// Fills this object from the protocol's next struct. Only fields present in the stream change;
    /// values already set on a reused instance stay, flags included. Reading into a fresh object is
    /// therefore the way to get exactly what was sent. If the protocol throws midway, the object is
    /// left partly filled.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      // Raises the protocol's nesting count for this struct. The finally block lowers it again, so
      // the count stays balanced even when a read throws.
      iprot.IncrementRecursionDepth();
      try
      {
        TField field;
        // Opens the struct before the first field header; the matching ReadStructEnd runs only
        // after the stop marker has been seen.
        iprot.ReadStructBegin();
        // Fields may arrive in any order and in any subset; the loop ends only on the stop marker
        // that Write emits last.
        while (true)
        {
          // Each header carries the field ID and wire type; a Stop header carries no value, so
          // nothing more is read for it.
          field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop) { 
            break;
          }
          // Each case checks the wire type as well as the ID. For example, field 1 sent as
          // anything but a string is skipped rather than misread, and SerialNumber stays unset.
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.String) {
                SerialNumber = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.String) {
                SerialNumberPIP = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == TType.String) {
                SerialNumberDataSecure = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 4:
              if (field.Type == TType.String) {
                DisplaySerialNumber = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 5:
              if (field.Type == TType.String) {
                DataServerIP = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 6:
              if (field.Type == TType.String) {
                Description = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 7:
              // DataServerPort, SlotId, RackId, Pid and Vid all travel as I32. No range check is
              // applied, so negative or out-of-range numbers are stored exactly as received.
              if (field.Type == TType.I32) {
                DataServerPort = iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 8:
              if (field.Type == TType.I32) {
                SlotId = iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 9:
              if (field.Type == TType.I32) {
                RackId = iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 10:
              if (field.Type == TType.I32) {
                Pid = iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 11:
              if (field.Type == TType.I32) {
                Vid = iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 12:
              if (field.Type == TType.I32) {
                // The integer is cast straight to the enum with no range check, so an unknown
                // number is still stored and its flag raised.
                DriverClass = (Shared.TDeviceDriver)iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 13:
              if (field.Type == TType.I32) {
                DriverType = (Shared.TDeviceDriver)iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            // IDs this class does not know are consumed and dropped, so the following fields still
            // line up; a peer can send extra fields without breaking this reader.
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          // Closes every field, skipped ones included, before the next header is read.
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        // Runs on both the normal and the exception path, undoing the increment made on entry.
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Serialises this object as one struct named DeviceInfo. Fields go out in ascending ID order,
    /// each guarded by its flag. The trailing stop marker is what lets Read's loop terminate on the
    /// other side.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        // Read never checks this struct name; matching between peers relies on field IDs and
        // types.
        TStruct struc = new TStruct("DeviceInfo");
        oprot.WriteStructBegin(struc);
        // A single TField is reused for every field. Name, Type and ID are overwritten before each
        // WriteFieldBegin, so any new block must set all three or it inherits the previous field's
        // values.
        TField field = new TField();
        // String fields need both a non-null value and a raised flag. Setting SerialNumber to null
        // raises the flag but still sends nothing, and the receiver then sees the field as unset.
        if (SerialNumber != null && __isset.SerialNumber) {
          field.Name = "SerialNumber";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(SerialNumber);
          oprot.WriteFieldEnd();
        }
        if (SerialNumberPIP != null && __isset.SerialNumberPIP) {
          field.Name = "SerialNumberPIP";
          field.Type = TType.String;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(SerialNumberPIP);
          oprot.WriteFieldEnd();
        }
        if (SerialNumberDataSecure != null && __isset.SerialNumberDataSecure) {
          field.Name = "SerialNumberDataSecure";
          field.Type = TType.String;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(SerialNumberDataSecure);
          oprot.WriteFieldEnd();
        }
        if (DisplaySerialNumber != null && __isset.DisplaySerialNumber) {
          field.Name = "DisplaySerialNumber";
          field.Type = TType.String;
          field.ID = 4;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(DisplaySerialNumber);
          oprot.WriteFieldEnd();
        }
        if (DataServerIP != null && __isset.DataServerIP) {
          field.Name = "DataServerIP";
          field.Type = TType.String;
          field.ID = 5;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(DataServerIP);
          oprot.WriteFieldEnd();
        }
        if (Description != null && __isset.Description) {
          field.Name = "Description";
          field.Type = TType.String;
          field.ID = 6;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(Description);
          oprot.WriteFieldEnd();
        }
        // Integer fields depend on the flag alone. An explicitly assigned 0 is sent, while a
        // never-assigned 0 is not, and the receiver can tell the two apart through its own flags.
        if (__isset.DataServerPort) {
          field.Name = "DataServerPort";
          field.Type = TType.I32;
          field.ID = 7;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(DataServerPort);
          oprot.WriteFieldEnd();
        }
        if (__isset.SlotId) {
          field.Name = "SlotId";
          field.Type = TType.I32;
          field.ID = 8;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(SlotId);
          oprot.WriteFieldEnd();
        }
        if (__isset.RackId) {
          field.Name = "RackId";
          field.Type = TType.I32;
          field.ID = 9;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(RackId);
          oprot.WriteFieldEnd();
        }
        if (__isset.Pid) {
          field.Name = "Pid";
          field.Type = TType.I32;
          field.ID = 10;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(Pid);
          oprot.WriteFieldEnd();
        }
        if (__isset.Vid) {
          field.Name = "Vid";
          field.Type = TType.I32;
          field.ID = 11;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(Vid);
          oprot.WriteFieldEnd();
        }
        if (__isset.DriverClass) {
          field.Name = "DriverClass";
          field.Type = TType.I32;
          field.ID = 12;
          oprot.WriteFieldBegin(field);
          // Enums go on the wire as their underlying int, matching the cast in Read.
          oprot.WriteI32((int)DriverClass);
          oprot.WriteFieldEnd();
        }
        if (__isset.DriverType) {
          field.Name = "DriverType";
          field.Type = TType.I32;
          field.ID = 13;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32((int)DriverType);
          oprot.WriteFieldEnd();
        }
        // Must follow every field and precede WriteStructEnd. Without it, Read on the other side
        // would keep consuming whatever bytes come next as further field headers.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Builds a one-line description listing only flagged fields, in ID order. With only SlotId = 3
    /// and Pid = 5 assigned, the result is DeviceInfo(SlotId: 3, Pid: 5); with nothing assigned, it
    /// is DeviceInfo().
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("DeviceInfo(");
      // Records whether any field has been appended yet, so ", " goes before every field except
      // the first.
      bool __first = true;
      // Uses the same null-and-flag test as Write, so the text lists exactly the fields that would
      // be sent.
      if (SerialNumber != null && __isset.SerialNumber) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("SerialNumber: ");
        __sb.Append(SerialNumber);
      }
      if (SerialNumberPIP != null && __isset.SerialNumberPIP) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("SerialNumberPIP: ");
        __sb.Append(SerialNumberPIP);
      }
      if (SerialNumberDataSecure != null && __isset.SerialNumberDataSecure) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("SerialNumberDataSecure: ");
        __sb.Append(SerialNumberDataSecure);
      }
      if (DisplaySerialNumber != null && __isset.DisplaySerialNumber) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DisplaySerialNumber: ");
        __sb.Append(DisplaySerialNumber);
      }
      if (DataServerIP != null && __isset.DataServerIP) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DataServerIP: ");
        __sb.Append(DataServerIP);
      }
      if (Description != null && __isset.Description) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Description: ");
        __sb.Append(Description);
      }
      if (__isset.DataServerPort) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DataServerPort: ");
        __sb.Append(DataServerPort);
      }
      if (__isset.SlotId) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("SlotId: ");
        __sb.Append(SlotId);
      }
      if (__isset.RackId) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("RackId: ");
        __sb.Append(RackId);
      }
      if (__isset.Pid) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Pid: ");
        __sb.Append(Pid);
      }
      if (__isset.Vid) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Vid: ");
        __sb.Append(Vid);
      }
      if (__isset.DriverClass) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DriverClass: ");
        // Appending an enum prints its member name, or the bare number when the value has no named
        // member, as can happen after Read's unchecked cast.
        __sb.Append(DriverClass);
      }
      if (__isset.DriverType) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DriverType: ");
        __sb.Append(DriverType);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

  /// <summary>
  /// Holds four optional fields: the connection state as ConnectionStatus (ID 1) and three booleans
  /// (IDs 2 to 4). All four are value types, so Write sends each one purely by its flag.
  /// </summary>
  [Serializable]
  public class DeviceStatus : TBase
  {
    private ConnectionStatus _Connection;
    private bool _Measuring;
    private bool _IsBatchMode;
    private bool _IsService;

    /// <summary>
    /// Assigning CONNECTED, which is 0 and the default, still raises the flag, so the field is
    /// sent. An instance that never had Connection assigned sends no field 1 at all.
    /// </summary>
    public ConnectionStatus Connection
    {
      get
      {
        return _Connection;
      }
      set
      {
        __isset.Connection = true;
        this._Connection = value;
      }
    }

    public bool Measuring
    {
      get
      {
        return _Measuring;
      }
      set
      {
        __isset.Measuring = true;
        this._Measuring = value;
      }
    }

    public bool IsBatchMode
    {
      get
      {
        return _IsBatchMode;
      }
      set
      {
        __isset.IsBatchMode = true;
        this._IsBatchMode = value;
      }
    }

    public bool IsService
    {
      get
      {
        return _IsService;
      }
      set
      {
        __isset.IsService = true;
        this._IsService = value;
      }
    }


    /// <summary>
    /// All flags start false. A receiver that reads Measuring as false cannot tell from the value
    /// alone whether false was sent or the field was absent; the flag is what distinguishes the
    /// two.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool Connection;
      public bool Measuring;
      public bool IsBatchMode;
      public bool IsService;
    }

    public DeviceStatus() {
    }

    /// <summary>
    /// Reads fields 1 to 4 until the stop marker. Unknown or mistyped fields are skipped, and
    /// fields not present keep whatever values this instance already held.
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
          if (field.Type == TType.Stop) { 
            break;
          }
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.I32) {
                // Cast without a range check, so a number outside 0..2 is stored as an unnamed
                // ConnectionStatus and its flag raised.
                Connection = (ConnectionStatus)iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              // Booleans are accepted only with the Bool wire type; any other type under ID 2 is
              // skipped, and Measuring stays unset.
              if (field.Type == TType.Bool) {
                Measuring = iprot.ReadBool();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == TType.Bool) {
                IsBatchMode = iprot.ReadBool();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 4:
              if (field.Type == TType.Bool) {
                IsService = iprot.ReadBool();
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

    /// <summary>
    /// Writes the struct named DeviceStatus with only the flagged fields in ID order, then the stop
    /// marker and the struct end.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("DeviceStatus");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (__isset.Connection) {
          field.Name = "Connection";
          field.Type = TType.I32;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          // Sent as the enum's underlying int, so CONNECTED goes out as 0, DISCONNECTED as 1 and
          // TERMINATED as 2.
          oprot.WriteI32((int)Connection);
          oprot.WriteFieldEnd();
        }
        if (__isset.Measuring) {
          field.Name = "Measuring";
          field.Type = TType.Bool;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteBool(Measuring);
          oprot.WriteFieldEnd();
        }
        if (__isset.IsBatchMode) {
          field.Name = "IsBatchMode";
          field.Type = TType.Bool;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          oprot.WriteBool(IsBatchMode);
          oprot.WriteFieldEnd();
        }
        if (__isset.IsService) {
          field.Name = "IsService";
          field.Type = TType.Bool;
          field.ID = 4;
          oprot.WriteFieldBegin(field);
          oprot.WriteBool(IsService);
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

    /// <summary>
    /// Bool and enum values print through their own ToString. For example, Connection = TERMINATED
    /// and Measuring = false give DeviceStatus(Connection: TERMINATED, Measuring: False).
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("DeviceStatus(");
      bool __first = true;
      if (__isset.Connection) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Connection: ");
        __sb.Append(Connection);
      }
      if (__isset.Measuring) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Measuring: ");
        __sb.Append(Measuring);
      }
      if (__isset.IsBatchMode) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("IsBatchMode: ");
        __sb.Append(IsBatchMode);
      }
      if (__isset.IsService) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("IsService: ");
        __sb.Append(IsService);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

  /// <summary>
  /// Holds eight optional fields: five strings (IDs 1 to 5) followed by three ints (IDs 6 to 8).
  /// The same flag, read and write rules apply as for the other records in this file.
  /// </summary>
  [Serializable]
  public class DataSecureSettings : TBase
  {
    private string _SerialNumber;
    private string _IP;
    private string _Password;
    private string _FtpUser;
    private string _FtpPassword;
    /// <summary>
    /// The three port numbers are independent 32-bit fields; nothing here checks their range or
    /// requires them to be sent together.
    /// </summary>
    private int _Port;
    private int _CfgPort;
    private int _FtpPort;

    public string SerialNumber
    {
      get
      {
        return _SerialNumber;
      }
      set
      {
        __isset.SerialNumber = true;
        this._SerialNumber = value;
      }
    }

    public string IP
    {
      get
      {
        return _IP;
      }
      set
      {
        __isset.IP = true;
        this._IP = value;
      }
    }

    public string Password
    {
      get
      {
        return _Password;
      }
      set
      {
        __isset.Password = true;
        this._Password = value;
      }
    }

    public string FtpUser
    {
      get
      {
        return _FtpUser;
      }
      set
      {
        __isset.FtpUser = true;
        this._FtpUser = value;
      }
    }

    public string FtpPassword
    {
      get
      {
        return _FtpPassword;
      }
      set
      {
        __isset.FtpPassword = true;
        this._FtpPassword = value;
      }
    }

    public int Port
    {
      get
      {
        return _Port;
      }
      set
      {
        __isset.Port = true;
        this._Port = value;
      }
    }

    public int CfgPort
    {
      get
      {
        return _CfgPort;
      }
      set
      {
        __isset.CfgPort = true;
        this._CfgPort = value;
      }
    }

    public int FtpPort
    {
      get
      {
        return _FtpPort;
      }
      set
      {
        __isset.FtpPort = true;
        this._FtpPort = value;
      }
    }


    /// <summary>
    /// One flag per property. While a flag is false, the property still returns its stored value,
    /// which is null or 0 unless a caller assigned it and then cleared the flag.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool SerialNumber;
      public bool IP;
      public bool Password;
      public bool FtpUser;
      public bool FtpPassword;
      public bool Port;
      public bool CfgPort;
      public bool FtpPort;
    }

    public DataSecureSettings() {
    }

    /// <summary>
    /// Reads IDs 1 to 8 until the stop marker. A mistyped or unknown field is skipped, and the
    /// matching flag stays as it was.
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
          if (field.Type == TType.Stop) { 
            break;
          }
          switch (field.ID)
          {
            case 1:
              // Each string case accepts only the String wire type, as in the other records.
              if (field.Type == TType.String) {
                SerialNumber = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.String) {
                IP = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == TType.String) {
                Password = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 4:
              if (field.Type == TType.String) {
                FtpUser = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 5:
              if (field.Type == TType.String) {
                FtpPassword = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 6:
              if (field.Type == TType.I32) {
                Port = iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 7:
              if (field.Type == TType.I32) {
                CfgPort = iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 8:
              if (field.Type == TType.I32) {
                FtpPort = iprot.ReadI32();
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

    /// <summary>
    /// Strings are sent only when non-null and flagged, and ports whenever flagged. Output order is
    /// fixed by ID regardless of the order in which the properties were assigned.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("DataSecureSettings");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (SerialNumber != null && __isset.SerialNumber) {
          field.Name = "SerialNumber";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(SerialNumber);
          oprot.WriteFieldEnd();
        }
        if (IP != null && __isset.IP) {
          field.Name = "IP";
          field.Type = TType.String;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(IP);
          oprot.WriteFieldEnd();
        }
        if (Password != null && __isset.Password) {
          field.Name = "Password";
          field.Type = TType.String;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(Password);
          oprot.WriteFieldEnd();
        }
        if (FtpUser != null && __isset.FtpUser) {
          field.Name = "FtpUser";
          field.Type = TType.String;
          field.ID = 4;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(FtpUser);
          oprot.WriteFieldEnd();
        }
        if (FtpPassword != null && __isset.FtpPassword) {
          field.Name = "FtpPassword";
          field.Type = TType.String;
          field.ID = 5;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(FtpPassword);
          oprot.WriteFieldEnd();
        }
        // Port, CfgPort and FtpPort are written as I32, the only type Read accepts for IDs 6 to 8.
        if (__isset.Port) {
          field.Name = "Port";
          field.Type = TType.I32;
          field.ID = 6;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(Port);
          oprot.WriteFieldEnd();
        }
        if (__isset.CfgPort) {
          field.Name = "CfgPort";
          field.Type = TType.I32;
          field.ID = 7;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(CfgPort);
          oprot.WriteFieldEnd();
        }
        if (__isset.FtpPort) {
          field.Name = "FtpPort";
          field.Type = TType.I32;
          field.ID = 8;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(FtpPort);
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

    /// <summary>
    /// Lists every flagged field, string values included, in ID order with ", " between entries. An
    /// object with no flags set prints DataSecureSettings().
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("DataSecureSettings(");
      bool __first = true;
      if (SerialNumber != null && __isset.SerialNumber) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("SerialNumber: ");
        __sb.Append(SerialNumber);
      }
      if (IP != null && __isset.IP) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("IP: ");
        __sb.Append(IP);
      }
      if (Password != null && __isset.Password) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Password: ");
        __sb.Append(Password);
      }
      if (FtpUser != null && __isset.FtpUser) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("FtpUser: ");
        __sb.Append(FtpUser);
      }
      if (FtpPassword != null && __isset.FtpPassword) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("FtpPassword: ");
        __sb.Append(FtpPassword);
      }
      if (__isset.Port) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Port: ");
        __sb.Append(Port);
      }
      if (__isset.CfgPort) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("CfgPort: ");
        __sb.Append(CfgPort);
      }
      if (__isset.FtpPort) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("FtpPort: ");
        __sb.Append(FtpPort);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

  /// <summary>
  /// Holds eighteen optional fields in three runs by wire type: seven strings (IDs 1 to 7), eight
  /// 32-bit ints (IDs 8 to 15) and three 64-bit longs (IDs 16 to 18). Read requires each field's
  /// exact type, so changing an int here to a long without changing the peer makes that field be
  /// skipped.
  /// </summary>
  [Serializable]
  public class DataSecureInfo : TBase
  {
    private string _DateTime;
    private string _Model;
    private string _VersionHw;
    private string _VersionApp;
    private string _VersionUBoot;
    private string _VersionKernel;
    private string _BootDevice;
    private int _Uptime;
    private int _LoadAverage_1min;
    private int _LoadAverage_5min;
    private int _LoadAverage_15min;
    private int _MemoryTotal;
    private int _MemoryAvailable;
    private int _LogfileCount;
    private int _Options;
    /// <summary>
    /// The three storage values are 64-bit and written with WriteI64, so they hold values beyond
    /// the 32-bit range that limits the int fields above.
    /// </summary>
    private long _StorageTotal;
    private long _StorageAvailable;
    private long _SDCardCapacity;

    /// <summary>
    /// Inside this class the simple name DateTime refers to this string property. Any code added
    /// here that needs the System.DateTime type must therefore name it with its namespace.
    /// </summary>
    public string DateTime
    {
      get
      {
        return _DateTime;
      }
      set
      {
        __isset.DateTime = true;
        this._DateTime = value;
      }
    }

    public string Model
    {
      get
      {
        return _Model;
      }
      set
      {
        __isset.Model = true;
        this._Model = value;
      }
    }

    public string VersionHw
    {
      get
      {
        return _VersionHw;
      }
      set
      {
        __isset.VersionHw = true;
        this._VersionHw = value;
      }
    }

    public string VersionApp
    {
      get
      {
        return _VersionApp;
      }
      set
      {
        __isset.VersionApp = true;
        this._VersionApp = value;
      }
    }

    public string VersionUBoot
    {
      get
      {
        return _VersionUBoot;
      }
      set
      {
        __isset.VersionUBoot = true;
        this._VersionUBoot = value;
      }
    }

    public string VersionKernel
    {
      get
      {
        return _VersionKernel;
      }
      set
      {
        __isset.VersionKernel = true;
        this._VersionKernel = value;
      }
    }

    public string BootDevice
    {
      get
      {
        return _BootDevice;
      }
      set
      {
        __isset.BootDevice = true;
        this._BootDevice = value;
      }
    }

    /// <summary>
    /// The int fields from Uptime to Options are plain I32 values passed through unchanged; no unit
    /// conversion or range check happens in this class.
    /// </summary>
    public int Uptime
    {
      get
      {
        return _Uptime;
      }
      set
      {
        __isset.Uptime = true;
        this._Uptime = value;
      }
    }

    public int LoadAverage_1min
    {
      get
      {
        return _LoadAverage_1min;
      }
      set
      {
        __isset.LoadAverage_1min = true;
        this._LoadAverage_1min = value;
      }
    }

    public int LoadAverage_5min
    {
      get
      {
        return _LoadAverage_5min;
      }
      set
      {
        __isset.LoadAverage_5min = true;
        this._LoadAverage_5min = value;
      }
    }

    public int LoadAverage_15min
    {
      get
      {
        return _LoadAverage_15min;
      }
      set
      {
        __isset.LoadAverage_15min = true;
        this._LoadAverage_15min = value;
      }
    }

    public int MemoryTotal
    {
      get
      {
        return _MemoryTotal;
      }
      set
      {
        __isset.MemoryTotal = true;
        this._MemoryTotal = value;
      }
    }

    public int MemoryAvailable
    {
      get
      {
        return _MemoryAvailable;
      }
      set
      {
        __isset.MemoryAvailable = true;
        this._MemoryAvailable = value;
      }
    }

    public int LogfileCount
    {
      get
      {
        return _LogfileCount;
      }
      set
      {
        __isset.LogfileCount = true;
        this._LogfileCount = value;
      }
    }

    public int Options
    {
      get
      {
        return _Options;
      }
      set
      {
        __isset.Options = true;
        this._Options = value;
      }
    }

    public long StorageTotal
    {
      get
      {
        return _StorageTotal;
      }
      set
      {
        __isset.StorageTotal = true;
        this._StorageTotal = value;
      }
    }

    public long StorageAvailable
    {
      get
      {
        return _StorageAvailable;
      }
      set
      {
        __isset.StorageAvailable = true;
        this._StorageAvailable = value;
      }
    }

    public long SDCardCapacity
    {
      get
      {
        return _SDCardCapacity;
      }
      set
      {
        __isset.SDCardCapacity = true;
        this._SDCardCapacity = value;
      }
    }


    /// <summary>
    /// One flag per field, eighteen in all, in the same order as the field IDs.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool DateTime;
      public bool Model;
      public bool VersionHw;
      public bool VersionApp;
      public bool VersionUBoot;
      public bool VersionKernel;
      public bool BootDevice;
      public bool Uptime;
      public bool LoadAverage_1min;
      public bool LoadAverage_5min;
      public bool LoadAverage_15min;
      public bool MemoryTotal;
      public bool MemoryAvailable;
      public bool LogfileCount;
      public bool Options;
      public bool StorageTotal;
      public bool StorageAvailable;
      public bool SDCardCapacity;
    }

    public DataSecureInfo() {
    }

    /// <summary>
    /// Walks the 18 known IDs until the stop marker. Each case accepts only its declared type
    /// (String, I32 or I64) and skips the value otherwise, leaving that field unset.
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
          if (field.Type == TType.Stop) { 
            break;
          }
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.String) {
                DateTime = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.String) {
                Model = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == TType.String) {
                VersionHw = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 4:
              if (field.Type == TType.String) {
                VersionApp = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 5:
              if (field.Type == TType.String) {
                VersionUBoot = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 6:
              if (field.Type == TType.String) {
                VersionKernel = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 7:
              if (field.Type == TType.String) {
                BootDevice = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 8:
              if (field.Type == TType.I32) {
                Uptime = iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 9:
              if (field.Type == TType.I32) {
                LoadAverage_1min = iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 10:
              if (field.Type == TType.I32) {
                LoadAverage_5min = iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 11:
              if (field.Type == TType.I32) {
                LoadAverage_15min = iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 12:
              if (field.Type == TType.I32) {
                MemoryTotal = iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 13:
              if (field.Type == TType.I32) {
                MemoryAvailable = iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 14:
              if (field.Type == TType.I32) {
                LogfileCount = iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 15:
              if (field.Type == TType.I32) {
                Options = iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 16:
              // Field 16 must arrive as I64. A peer that sends it as I32 has it skipped, and
              // StorageTotal keeps its previous value and flag.
              if (field.Type == TType.I64) {
                StorageTotal = iprot.ReadI64();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 17:
              if (field.Type == TType.I64) {
                StorageAvailable = iprot.ReadI64();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 18:
              if (field.Type == TType.I64) {
                SDCardCapacity = iprot.ReadI64();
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

    /// <summary>
    /// Emits the flagged fields in ID order; the seven strings additionally need non-null values to
    /// be sent.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("DataSecureInfo");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (DateTime != null && __isset.DateTime) {
          field.Name = "DateTime";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(DateTime);
          oprot.WriteFieldEnd();
        }
        if (Model != null && __isset.Model) {
          field.Name = "Model";
          field.Type = TType.String;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(Model);
          oprot.WriteFieldEnd();
        }
        if (VersionHw != null && __isset.VersionHw) {
          field.Name = "VersionHw";
          field.Type = TType.String;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(VersionHw);
          oprot.WriteFieldEnd();
        }
        if (VersionApp != null && __isset.VersionApp) {
          field.Name = "VersionApp";
          field.Type = TType.String;
          field.ID = 4;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(VersionApp);
          oprot.WriteFieldEnd();
        }
        if (VersionUBoot != null && __isset.VersionUBoot) {
          field.Name = "VersionUBoot";
          field.Type = TType.String;
          field.ID = 5;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(VersionUBoot);
          oprot.WriteFieldEnd();
        }
        if (VersionKernel != null && __isset.VersionKernel) {
          field.Name = "VersionKernel";
          field.Type = TType.String;
          field.ID = 6;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(VersionKernel);
          oprot.WriteFieldEnd();
        }
        if (BootDevice != null && __isset.BootDevice) {
          field.Name = "BootDevice";
          field.Type = TType.String;
          field.ID = 7;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(BootDevice);
          oprot.WriteFieldEnd();
        }
        if (__isset.Uptime) {
          field.Name = "Uptime";
          field.Type = TType.I32;
          field.ID = 8;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(Uptime);
          oprot.WriteFieldEnd();
        }
        if (__isset.LoadAverage_1min) {
          field.Name = "LoadAverage_1min";
          field.Type = TType.I32;
          field.ID = 9;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(LoadAverage_1min);
          oprot.WriteFieldEnd();
        }
        if (__isset.LoadAverage_5min) {
          field.Name = "LoadAverage_5min";
          field.Type = TType.I32;
          field.ID = 10;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(LoadAverage_5min);
          oprot.WriteFieldEnd();
        }
        if (__isset.LoadAverage_15min) {
          field.Name = "LoadAverage_15min";
          field.Type = TType.I32;
          field.ID = 11;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(LoadAverage_15min);
          oprot.WriteFieldEnd();
        }
        if (__isset.MemoryTotal) {
          field.Name = "MemoryTotal";
          field.Type = TType.I32;
          field.ID = 12;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(MemoryTotal);
          oprot.WriteFieldEnd();
        }
        if (__isset.MemoryAvailable) {
          field.Name = "MemoryAvailable";
          field.Type = TType.I32;
          field.ID = 13;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(MemoryAvailable);
          oprot.WriteFieldEnd();
        }
        if (__isset.LogfileCount) {
          field.Name = "LogfileCount";
          field.Type = TType.I32;
          field.ID = 14;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(LogfileCount);
          oprot.WriteFieldEnd();
        }
        if (__isset.Options) {
          field.Name = "Options";
          field.Type = TType.I32;
          field.ID = 15;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(Options);
          oprot.WriteFieldEnd();
        }
        // Written with WriteI64 to match the I64 check in Read; writing these as I32 would make a
        // reader built from this class skip them.
        if (__isset.StorageTotal) {
          field.Name = "StorageTotal";
          field.Type = TType.I64;
          field.ID = 16;
          oprot.WriteFieldBegin(field);
          oprot.WriteI64(StorageTotal);
          oprot.WriteFieldEnd();
        }
        if (__isset.StorageAvailable) {
          field.Name = "StorageAvailable";
          field.Type = TType.I64;
          field.ID = 17;
          oprot.WriteFieldBegin(field);
          oprot.WriteI64(StorageAvailable);
          oprot.WriteFieldEnd();
        }
        if (__isset.SDCardCapacity) {
          field.Name = "SDCardCapacity";
          field.Type = TType.I64;
          field.ID = 18;
          oprot.WriteFieldBegin(field);
          oprot.WriteI64(SDCardCapacity);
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

    /// <summary>
    /// Prints only flagged fields. With only Model = "X" and Uptime = 10 assigned, the result is
    /// DataSecureInfo(Model: X, Uptime: 10).
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("DataSecureInfo(");
      bool __first = true;
      if (DateTime != null && __isset.DateTime) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DateTime: ");
        __sb.Append(DateTime);
      }
      if (Model != null && __isset.Model) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Model: ");
        __sb.Append(Model);
      }
      if (VersionHw != null && __isset.VersionHw) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("VersionHw: ");
        __sb.Append(VersionHw);
      }
      if (VersionApp != null && __isset.VersionApp) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("VersionApp: ");
        __sb.Append(VersionApp);
      }
      if (VersionUBoot != null && __isset.VersionUBoot) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("VersionUBoot: ");
        __sb.Append(VersionUBoot);
      }
      if (VersionKernel != null && __isset.VersionKernel) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("VersionKernel: ");
        __sb.Append(VersionKernel);
      }
      if (BootDevice != null && __isset.BootDevice) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("BootDevice: ");
        __sb.Append(BootDevice);
      }
      if (__isset.Uptime) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Uptime: ");
        __sb.Append(Uptime);
      }
      if (__isset.LoadAverage_1min) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("LoadAverage_1min: ");
        __sb.Append(LoadAverage_1min);
      }
      if (__isset.LoadAverage_5min) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("LoadAverage_5min: ");
        __sb.Append(LoadAverage_5min);
      }
      if (__isset.LoadAverage_15min) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("LoadAverage_15min: ");
        __sb.Append(LoadAverage_15min);
      }
      if (__isset.MemoryTotal) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("MemoryTotal: ");
        __sb.Append(MemoryTotal);
      }
      if (__isset.MemoryAvailable) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("MemoryAvailable: ");
        __sb.Append(MemoryAvailable);
      }
      if (__isset.LogfileCount) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("LogfileCount: ");
        __sb.Append(LogfileCount);
      }
      if (__isset.Options) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Options: ");
        __sb.Append(Options);
      }
      if (__isset.StorageTotal) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("StorageTotal: ");
        __sb.Append(StorageTotal);
      }
      if (__isset.StorageAvailable) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("StorageAvailable: ");
        __sb.Append(StorageAvailable);
      }
      if (__isset.SDCardCapacity) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("SDCardCapacity: ");
        __sb.Append(SDCardCapacity);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

  /// <summary>
  /// Holds four optional fields with IDs 1 to 4: two booleans, a Shared.TDeviceTempSource enum and
  /// a string, with the string last.
  /// </summary>
  [Serializable]
  public class DeviceTempInfo : TBase
  {
    private bool _TempControl;
    private bool _TempExternal;
    private Shared.TDeviceTempSource _TempSource;
    private string _SourceSerialNumber;

    public bool TempControl
    {
      get
      {
        return _TempControl;
      }
      set
      {
        __isset.TempControl = true;
        this._TempControl = value;
      }
    }

    public bool TempExternal
    {
      get
      {
        return _TempExternal;
      }
      set
      {
        __isset.TempExternal = true;
        this._TempExternal = value;
      }
    }

    public Shared.TDeviceTempSource TempSource
    {
      get
      {
        return _TempSource;
      }
      set
      {
        __isset.TempSource = true;
        this._TempSource = value;
      }
    }

    public string SourceSerialNumber
    {
      get
      {
        return _SourceSerialNumber;
      }
      set
      {
        __isset.SourceSerialNumber = true;
        this._SourceSerialNumber = value;
      }
    }


    /// <summary>
    /// A flag is raised on assignment even when the value is false or the default enum, so explicit
    /// defaults are still sent.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool TempControl;
      public bool TempExternal;
      public bool TempSource;
      public bool SourceSerialNumber;
    }

    public DeviceTempInfo() {
    }

    /// <summary>
    /// Reads IDs 1 to 4 until the stop marker. TempSource arrives as an I32 and is cast to the
    /// enum, and mistyped fields are skipped.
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
          if (field.Type == TType.Stop) { 
            break;
          }
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Bool) {
                TempControl = iprot.ReadBool();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.Bool) {
                TempExternal = iprot.ReadBool();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == TType.I32) {
                // Any integer is accepted here and stored as is, with no check against the named
                // enum members.
                TempSource = (Shared.TDeviceTempSource)iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 4:
              if (field.Type == TType.String) {
                SourceSerialNumber = iprot.ReadString();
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

    /// <summary>
    /// The three value fields go out by flag alone; SourceSerialNumber also needs a non-null value.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("DeviceTempInfo");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (__isset.TempControl) {
          field.Name = "TempControl";
          field.Type = TType.Bool;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteBool(TempControl);
          oprot.WriteFieldEnd();
        }
        if (__isset.TempExternal) {
          field.Name = "TempExternal";
          field.Type = TType.Bool;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteBool(TempExternal);
          oprot.WriteFieldEnd();
        }
        if (__isset.TempSource) {
          field.Name = "TempSource";
          field.Type = TType.I32;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          // Sent as the enum's underlying int, mirroring the cast in Read.
          oprot.WriteI32((int)TempSource);
          oprot.WriteFieldEnd();
        }
        if (SourceSerialNumber != null && __isset.SourceSerialNumber) {
          field.Name = "SourceSerialNumber";
          field.Type = TType.String;
          field.ID = 4;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(SourceSerialNumber);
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

    /// <summary>
    /// With TempControl = true and SourceSerialNumber = "A1" assigned, the result is
    /// DeviceTempInfo(TempControl: True, SourceSerialNumber: A1).
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("DeviceTempInfo(");
      bool __first = true;
      if (__isset.TempControl) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("TempControl: ");
        __sb.Append(TempControl);
      }
      if (__isset.TempExternal) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("TempExternal: ");
        __sb.Append(TempExternal);
      }
      if (__isset.TempSource) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("TempSource: ");
        __sb.Append(TempSource);
      }
      if (SourceSerialNumber != null && __isset.SourceSerialNumber) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("SourceSerialNumber: ");
        __sb.Append(SourceSerialNumber);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

  /// <summary>
  /// Describes a named driver with an installed flag (IDs 1 and 2) and a list of DriverProperties
  /// (ID 3). The list is the only nested data in these records: Read and Write hand each element to
  /// DriverProperties.Read and Write on the same protocol.
  /// </summary>
  [Serializable]
  public class DriverInfo : TBase
  {
    private string _Name;
    private bool _Installed;
    private List<DriverProperties> _Properties;

    public string Name
    {
      get
      {
        return _Name;
      }
      set
      {
        __isset.Name = true;
        this._Name = value;
      }
    }

    public bool Installed
    {
      get
      {
        return _Installed;
      }
      set
      {
        __isset.Installed = true;
        this._Installed = value;
      }
    }

    /// <summary>
    /// The setter stores the list reference itself. Changes the caller later makes to that list
    /// therefore show up in the next Write or ToString.
    /// </summary>
    public List<DriverProperties> Properties
    {
      get
      {
        return _Properties;
      }
      set
      {
        __isset.Properties = true;
        this._Properties = value;
      }
    }


    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool Name;
      public bool Installed;
      public bool Properties;
    }

    public DriverInfo() {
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
              if (field.Type == TType.String) {
                Name = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.Bool) {
                Installed = iprot.ReadBool();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == TType.List) {
                {
                  // A new list replaces any earlier one, so reading twice into the same object
                  // keeps only the second list rather than appending to the first.
                  Properties = new List<DriverProperties>();
                  // The list header gives the element count, and the loop reads exactly that many
                  // structs. A count of 0 leaves an empty list that is still marked set, because
                  // the setter already ran.
                  TList _list0 = iprot.ReadListBegin();
                  for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                  {
                    DriverProperties _elem2;
                    // Each element is a fresh DriverProperties that reads its own struct,
                    // including its own stop marker, from the same protocol.
                    _elem2 = new DriverProperties();
                    _elem2.Read(iprot);
                    Properties.Add(_elem2);
                  }
                  // Closes the list before ReadFieldEnd closes field 3; the two calls must stay in
                  // this order.
                  iprot.ReadListEnd();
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
        TStruct struc = new TStruct("DriverInfo");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Name != null && __isset.Name) {
          field.Name = "Name";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(Name);
          oprot.WriteFieldEnd();
        }
        if (__isset.Installed) {
          field.Name = "Installed";
          field.Type = TType.Bool;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteBool(Installed);
          oprot.WriteFieldEnd();
        }
        // A non-null, flagged list is written even when empty, as a header with count 0. A null
        // list sends no field 3, so the receiver sees Properties unset rather than empty.
        if (Properties != null && __isset.Properties) {
          field.Name = "Properties";
          field.Type = TType.List;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          {
            // The header declares Struct elements and the current count, taken once here. The list
            // must not change while the loop runs, or the count would no longer match the elements
            // written.
            oprot.WriteListBegin(new TList(TType.Struct, Properties.Count));
            foreach (DriverProperties _iter3 in Properties)
            {
              // Each element writes its own struct begin, fields, stop marker and struct end,
              // which is what DriverProperties.Read expects for each element.
              _iter3.Write(oprot);
            }
            oprot.WriteListEnd();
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

    /// <summary>
    /// Name and Properties appear only when non-null and flagged, and Installed whenever its flag
    /// is set.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("DriverInfo(");
      bool __first = true;
      if (Name != null && __isset.Name) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Name: ");
        __sb.Append(Name);
      }
      if (__isset.Installed) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Installed: ");
        __sb.Append(Installed);
      }
      if (Properties != null && __isset.Properties) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Properties: ");
        __sb.Append(Properties);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

  /// <summary>
  /// Holds a single name/value string pair with IDs 1 and 2; instances appear as elements of
  /// DriverInfo.Properties.
  /// </summary>
  [Serializable]
  public class DriverProperties : TBase
  {
    private string _Name;
    private string _Value;

    public string Name
    {
      get
      {
        return _Name;
      }
      set
      {
        __isset.Name = true;
        this._Name = value;
      }
    }

    public string Value
    {
      get
      {
        return _Value;
      }
      set
      {
        __isset.Value = true;
        this._Value = value;
      }
    }


    /// <summary>
    /// Both flags start false. A pair read with only Name present keeps Value null and its flag
    /// false.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool Name;
      public bool Value;
    }

    public DriverProperties() {
    }

    /// <summary>
    /// Called once per list element by DriverInfo.Read. It consumes fields up to its own stop
    /// marker, leaving the protocol positioned at the next element or at the list end.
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
          if (field.Type == TType.Stop) { 
            break;
          }
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.String) {
                Name = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.String) {
                Value = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            // An unknown ID inside an element is skipped here, so the outer list loop stays
            // aligned.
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

    /// <summary>
    /// Called once per element by DriverInfo.Write. Its stop marker and struct end close each
    /// element so the reader can find where the next one starts.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("DriverProperties");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Name != null && __isset.Name) {
          field.Name = "Name";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(Name);
          oprot.WriteFieldEnd();
        }
        if (Value != null && __isset.Value) {
          field.Name = "Value";
          field.Type = TType.String;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(Value);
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

    /// <summary>
    /// With Name = "port" and Value = "5" assigned, the result is DriverProperties(Name: port,
    /// Value: 5); a null Value is omitted even if flagged.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("DriverProperties(");
      bool __first = true;
      if (Name != null && __isset.Name) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Name: ");
        __sb.Append(Name);
      }
      if (Value != null && __isset.Value) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Value: ");
        __sb.Append(Value);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
