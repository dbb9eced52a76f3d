using System;
using System.Text;

namespace ThriftDataServer
{
  #if !SILVERLIGHT
  [Serializable]
  #endif
  public class DataSecureDeviceSettings : Thrift.Protocol.TBase
  {
    private string _SerialNumber;
    private Shared.TDeviceDriver _DriverType;
    private string _IP;
    private int _Port;
    private string _Password;
    private string _FtpUser;
    private string _FtpPassword;
    private int _FtpPort;
    private int _SlotId;
    private int _RackId;
    private string _SerialNumberPIP;
    private string _VersionApp;
    private string _DataSecureSerialNumber;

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

    public string DataSecureSerialNumber
    {
      get
      {
        return _DataSecureSerialNumber;
      }
      set
      {
        __isset.DataSecureSerialNumber = true;
        this._DataSecureSerialNumber = value;
      }
    }

    public Isset __isset;
    #if !SILVERLIGHT
    [Serializable]
    #endif
    public struct Isset {
      public bool SerialNumber;
      public bool DriverType;
      public bool IP;
      public bool Port;
      public bool Password;
      public bool FtpUser;
      public bool FtpPassword;
      public bool FtpPort;
      public bool SlotId;
      public bool RackId;
      public bool SerialNumberPIP;
      public bool VersionApp;
      public bool DataSecureSerialNumber;
    }

    public DataSecureDeviceSettings() {
    }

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
              if (field.Type == Thrift.Protocol.TType.I32) {
                DriverType = (Shared.TDeviceDriver)iprot.ReadI32();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == Thrift.Protocol.TType.String) {
                IP = iprot.ReadString();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 4:
              if (field.Type == Thrift.Protocol.TType.I32) {
                Port = iprot.ReadI32();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 5:
              if (field.Type == Thrift.Protocol.TType.String) {
                Password = iprot.ReadString();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 6:
              if (field.Type == Thrift.Protocol.TType.String) {
                FtpUser = iprot.ReadString();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 7:
              if (field.Type == Thrift.Protocol.TType.String) {
                FtpPassword = iprot.ReadString();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 8:
              if (field.Type == Thrift.Protocol.TType.I32) {
                FtpPort = iprot.ReadI32();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 9:
              if (field.Type == Thrift.Protocol.TType.I32) {
                SlotId = iprot.ReadI32();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 10:
              if (field.Type == Thrift.Protocol.TType.I32) {
                RackId = iprot.ReadI32();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 11:
              if (field.Type == Thrift.Protocol.TType.String) {
                SerialNumberPIP = iprot.ReadString();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 12:
              if (field.Type == Thrift.Protocol.TType.String) {
                VersionApp = iprot.ReadString();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 13:
              if (field.Type == Thrift.Protocol.TType.String) {
                DataSecureSerialNumber = iprot.ReadString();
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

    public void Write(Thrift.Protocol.TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("DataSecureDeviceSettings");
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
        if (__isset.DriverType) {
          field.Name = "DriverType";
          field.Type = Thrift.Protocol.TType.I32;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32((int)DriverType);
          oprot.WriteFieldEnd();
        }
        if (IP != null && __isset.IP) {
          field.Name = "IP";
          field.Type = Thrift.Protocol.TType.String;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(IP);
          oprot.WriteFieldEnd();
        }
        if (__isset.Port) {
          field.Name = "Port";
          field.Type = Thrift.Protocol.TType.I32;
          field.ID = 4;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(Port);
          oprot.WriteFieldEnd();
        }
        if (Password != null && __isset.Password) {
          field.Name = "Password";
          field.Type = Thrift.Protocol.TType.String;
          field.ID = 5;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(Password);
          oprot.WriteFieldEnd();
        }
        if (FtpUser != null && __isset.FtpUser) {
          field.Name = "FtpUser";
          field.Type = Thrift.Protocol.TType.String;
          field.ID = 6;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(FtpUser);
          oprot.WriteFieldEnd();
        }
        if (FtpPassword != null && __isset.FtpPassword) {
          field.Name = "FtpPassword";
          field.Type = Thrift.Protocol.TType.String;
          field.ID = 7;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(FtpPassword);
          oprot.WriteFieldEnd();
        }
        if (__isset.FtpPort) {
          field.Name = "FtpPort";
          field.Type = Thrift.Protocol.TType.I32;
          field.ID = 8;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(FtpPort);
          oprot.WriteFieldEnd();
        }
        if (__isset.SlotId) {
          field.Name = "SlotId";
          field.Type = Thrift.Protocol.TType.I32;
          field.ID = 9;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(SlotId);
          oprot.WriteFieldEnd();
        }
        if (__isset.RackId) {
          field.Name = "RackId";
          field.Type = Thrift.Protocol.TType.I32;
          field.ID = 10;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(RackId);
          oprot.WriteFieldEnd();
        }
        if (SerialNumberPIP != null && __isset.SerialNumberPIP) {
          field.Name = "SerialNumberPIP";
          field.Type = Thrift.Protocol.TType.String;
          field.ID = 11;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(SerialNumberPIP);
          oprot.WriteFieldEnd();
        }
        if (VersionApp != null && __isset.VersionApp) {
          field.Name = "VersionApp";
          field.Type = Thrift.Protocol.TType.String;
          field.ID = 12;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(VersionApp);
          oprot.WriteFieldEnd();
        }
        if (DataSecureSerialNumber != null && __isset.DataSecureSerialNumber) {
          field.Name = "DataSecureSerialNumber";
          field.Type = Thrift.Protocol.TType.String;
          field.ID = 13;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(DataSecureSerialNumber);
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
      StringBuilder __sb = new StringBuilder("DataSecureDeviceSettings(");
      bool __first = true;
      if (SerialNumber != null && __isset.SerialNumber) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("SerialNumber: ");
        __sb.Append(SerialNumber);
      }
      if (__isset.DriverType) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DriverType: ");
        __sb.Append(DriverType);
      }
      if (IP != null && __isset.IP) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("IP: ");
        __sb.Append(IP);
      }
      if (__isset.Port) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Port: ");
        __sb.Append(Port);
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
      if (__isset.FtpPort) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("FtpPort: ");
        __sb.Append(FtpPort);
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
      if (SerialNumberPIP != null && __isset.SerialNumberPIP) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("SerialNumberPIP: ");
        __sb.Append(SerialNumberPIP);
      }
      if (VersionApp != null && __isset.VersionApp) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("VersionApp: ");
        __sb.Append(VersionApp);
      }
      if (DataSecureSerialNumber != null && __isset.DataSecureSerialNumber) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DataSecureSerialNumber: ");
        __sb.Append(DataSecureSerialNumber);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
