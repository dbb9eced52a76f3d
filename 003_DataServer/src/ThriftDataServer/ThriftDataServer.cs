/*
 * Defines two Thrift record types that carry data between Thrift peers: UpdateInfo with two string
 * fields, and USBDeviceSettings with eight string, integer and enum fields. Every property setter
 * raises a matching flag in the public __isset struct, and that flag decides whether Write emits
 * the field and whether ToString shows it. Read goes through the same setters, so after a read the
 * flags show which fields came off the wire. Read and Write match fields by numeric ID, not by
 * name or position. Both bump the protocol's recursion depth on entry and lower it in a finally
 * block, so the counter stays balanced even when reading or writing throws.
 */
namespace ThriftDataServer
{
  /// <summary>
  /// Updates management of the device
  /// </summary>
  [System.Serializable]
  public class UpdateInfo : Thrift.Protocol.TBase
  {
    /// <summary>
    /// Backing fields stay null until a setter or Read assigns them; ToString and Write read them
    /// through the properties.
    /// </summary>
    private string _DateTime;
    private string _UpdInfo;

    public string DateTime
    {
      get
      {
        return _DateTime;
      }
      set
      {
        // The flag is raised before the value is stored and stays raised even if the value is
        // null. Write and ToString still skip a null string, so assigning null hides the field
        // without clearing the flag.
        __isset.DateTime = true;
        this._DateTime = value;
      }
    }

    public string UpdInfo
    {
      get
      {
        return _UpdInfo;
      }
      set
      {
        __isset.UpdInfo = true;
        this._UpdInfo = value;
      }
    }


    /// <summary>
    /// Public and mutable, so callers can clear a flag directly to drop a field from output without
    /// touching its value. A new instance starts with every flag false, so writing it emits an
    /// empty struct.
    /// </summary>
    public Isset __isset;
    [System.Serializable]
    public struct Isset {
      public bool DateTime;
      public bool UpdInfo;
    }

    public UpdateInfo() {
    }

    /// <summary>
    /// Reads field headers until the Stop marker and dispatches on field ID. A known ID with the
    /// wrong wire type, or an unknown ID, is skipped over instead of failing the read. Fields
    /// missing from the input keep whatever value and flag the object already had, because nothing
    /// is reset first.
    /// </summary>
    public void Read (Thrift.Protocol.TProtocol iprot)
    {
      // The depth counter is raised before anything is read and lowered in the finally block, so
      // an exception from a malformed stream does not leave it raised.
      iprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TField field;
        iprot.ReadStructBegin();
        while (true)
        {
          field = iprot.ReadFieldBegin();
          if (field.Type == Thrift.Protocol.TType.Stop) { 
            break;
          }
          switch (field.ID)
          {
            case 1:
              if (field.Type == Thrift.Protocol.TType.String) {
                // Assigning through the property rather than the backing field is what marks the
                // field as present after a read.
                DateTime = iprot.ReadString();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == Thrift.Protocol.TType.String) {
                UpdInfo = iprot.ReadString();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          // Called for every field, including skipped ones, so the protocol stays aligned on the
          // next field header.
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
    /// A single TField instance is reused, and each block overwrites its name, type and ID before
    /// writing. Fields go out in ascending ID order, and only those that pass their presence check
    /// are written.
    /// </summary>
    public void Write(Thrift.Protocol.TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("UpdateInfo");
        oprot.WriteStructBegin(struc);
        Thrift.Protocol.TField field = new Thrift.Protocol.TField();
        // A string field needs both a raised flag and a non-null value. For example, after
        // DateTime = null the flag is true but no field 1 is written.
        if (DateTime != null && __isset.DateTime) {
          field.Name = "DateTime";
          field.Type = Thrift.Protocol.TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(DateTime);
          oprot.WriteFieldEnd();
        }
        if (UpdInfo != null && __isset.UpdInfo) {
          field.Name = "UpdInfo";
          field.Type = Thrift.Protocol.TType.String;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(UpdInfo);
          oprot.WriteFieldEnd();
        }
        // The Stop marker is what ends the reading loop in Read on the other side, so it must come
        // after the last field.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Uses the same presence tests as Write, so the text shows exactly the fields that would be
    /// serialized. For example, with only UpdInfo = "x" set, the result is "UpdateInfo(UpdInfo:
    /// x)". __first keeps the separator out of the first entry.
    /// </summary>
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("UpdateInfo(");
      bool __first = true;
      if (DateTime != null && __isset.DateTime) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DateTime: ");
        __sb.Append(DateTime);
      }
      if (UpdInfo != null && __isset.UpdInfo) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("UpdInfo: ");
        __sb.Append(UpdInfo);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

  /// <summary>
  /// To store USB parameters of the device
  /// </summary>
  [System.Serializable]
  public class USBDeviceSettings : Thrift.Protocol.TBase
  {
    private string _SerialNumber;
    private string _SerialNumberInternal;
    /// <summary>
    /// Travels on the wire as a 32-bit integer; Read casts it back and Write casts it out.
    /// </summary>
    private Shared.TDeviceDriver _DriverType;
    /// <summary>
    /// The integer fields default to 0, so only the flag tells an explicitly assigned 0 apart from
    /// an unassigned field.
    /// </summary>
    private int _DeviceIndex;
    private int _DeviceVid;
    private int _DevicePid;
    private string _SerialNumberPIP;
    private string _Description;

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

    public string SerialNumberInternal
    {
      get
      {
        return _SerialNumberInternal;
      }
      set
      {
        __isset.SerialNumberInternal = true;
        this._SerialNumberInternal = value;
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

    public int DeviceIndex
    {
      get
      {
        return _DeviceIndex;
      }
      set
      {
        __isset.DeviceIndex = true;
        this._DeviceIndex = value;
      }
    }

    public int DeviceVid
    {
      get
      {
        return _DeviceVid;
      }
      set
      {
        __isset.DeviceVid = true;
        this._DeviceVid = value;
      }
    }

    public int DevicePid
    {
      get
      {
        return _DevicePid;
      }
      set
      {
        __isset.DevicePid = true;
        this._DevicePid = value;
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


    /// <summary>
    /// Holds one flag per property, with the same meaning as in UpdateInfo: it is raised by the
    /// setter and checked by Write and ToString.
    /// </summary>
    public Isset __isset;
    [System.Serializable]
    public struct Isset {
      public bool SerialNumber;
      public bool SerialNumberInternal;
      public bool DriverType;
      public bool DeviceIndex;
      public bool DeviceVid;
      public bool DevicePid;
      public bool SerialNumberPIP;
      public bool Description;
    }

    public USBDeviceSettings() {
    }

    /// <summary>
    /// Works like UpdateInfo.Read over IDs 1 to 8: strings are expected at IDs 1, 2, 7 and 8, and
    /// I32 values at IDs 3 to 6.
    /// </summary>
    public void Read (Thrift.Protocol.TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TField field;
        iprot.ReadStructBegin();
        while (true)
        {
          field = iprot.ReadFieldBegin();
          if (field.Type == Thrift.Protocol.TType.Stop) { 
            break;
          }
          switch (field.ID)
          {
            case 1:
              if (field.Type == Thrift.Protocol.TType.String) {
                SerialNumber = iprot.ReadString();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == Thrift.Protocol.TType.String) {
                SerialNumberInternal = iprot.ReadString();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == Thrift.Protocol.TType.I32) {
                // The integer is cast without checking that it names a defined enum member, so any
                // value read is stored as is.
                DriverType = (Shared.TDeviceDriver)iprot.ReadI32();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 4:
              if (field.Type == Thrift.Protocol.TType.I32) {
                DeviceIndex = iprot.ReadI32();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 5:
              if (field.Type == Thrift.Protocol.TType.I32) {
                DeviceVid = iprot.ReadI32();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 6:
              if (field.Type == Thrift.Protocol.TType.I32) {
                DevicePid = iprot.ReadI32();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 7:
              if (field.Type == Thrift.Protocol.TType.String) {
                SerialNumberPIP = iprot.ReadString();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 8:
              if (field.Type == Thrift.Protocol.TType.String) {
                Description = iprot.ReadString();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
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
    /// Writes IDs 1 to 8 in order, and these must agree with the IDs and wire types Read expects.
    /// </summary>
    public void Write(Thrift.Protocol.TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("USBDeviceSettings");
        oprot.WriteStructBegin(struc);
        Thrift.Protocol.TField field = new Thrift.Protocol.TField();
        if (SerialNumber != null && __isset.SerialNumber) {
          field.Name = "SerialNumber";
          field.Type = Thrift.Protocol.TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(SerialNumber);
          oprot.WriteFieldEnd();
        }
        if (SerialNumberInternal != null && __isset.SerialNumberInternal) {
          field.Name = "SerialNumberInternal";
          field.Type = Thrift.Protocol.TType.String;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(SerialNumberInternal);
          oprot.WriteFieldEnd();
        }
        // Value-type fields cannot be null, so the flag alone decides. For example, once
        // DeviceIndex = 0 is assigned, field 4 is written with value 0.
        if (__isset.DriverType) {
          field.Name = "DriverType";
          field.Type = Thrift.Protocol.TType.I32;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32((int)DriverType);
          oprot.WriteFieldEnd();
        }
        if (__isset.DeviceIndex) {
          field.Name = "DeviceIndex";
          field.Type = Thrift.Protocol.TType.I32;
          field.ID = 4;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(DeviceIndex);
          oprot.WriteFieldEnd();
        }
        if (__isset.DeviceVid) {
          field.Name = "DeviceVid";
          field.Type = Thrift.Protocol.TType.I32;
          field.ID = 5;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(DeviceVid);
          oprot.WriteFieldEnd();
        }
        if (__isset.DevicePid) {
          field.Name = "DevicePid";
          field.Type = Thrift.Protocol.TType.I32;
          field.ID = 6;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(DevicePid);
          oprot.WriteFieldEnd();
        }
        if (SerialNumberPIP != null && __isset.SerialNumberPIP) {
          field.Name = "SerialNumberPIP";
          field.Type = Thrift.Protocol.TType.String;
          field.ID = 7;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(SerialNumberPIP);
          oprot.WriteFieldEnd();
        }
        if (Description != null && __isset.Description) {
          field.Name = "Description";
          field.Type = Thrift.Protocol.TType.String;
          field.ID = 8;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(Description);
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
    /// Builds the same comma-separated "Name: value" list as UpdateInfo.ToString, covering all
    /// eight fields in ID order.
    /// </summary>
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("USBDeviceSettings(");
      bool __first = true;
      if (SerialNumber != null && __isset.SerialNumber) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("SerialNumber: ");
        __sb.Append(SerialNumber);
      }
      if (SerialNumberInternal != null && __isset.SerialNumberInternal) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("SerialNumberInternal: ");
        __sb.Append(SerialNumberInternal);
      }
      if (__isset.DriverType) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DriverType: ");
        // The enum is appended through its own ToString, which gives the member name, or the bare
        // number when the value matches no member.
        __sb.Append(DriverType);
      }
      if (__isset.DeviceIndex) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DeviceIndex: ");
        __sb.Append(DeviceIndex);
      }
      if (__isset.DeviceVid) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DeviceVid: ");
        __sb.Append(DeviceVid);
      }
      if (__isset.DevicePid) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DevicePid: ");
        __sb.Append(DevicePid);
      }
      if (SerialNumberPIP != null && __isset.SerialNumberPIP) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("SerialNumberPIP: ");
        __sb.Append(SerialNumberPIP);
      }
      if (Description != null && __isset.Description) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Description: ");
        __sb.Append(Description);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
