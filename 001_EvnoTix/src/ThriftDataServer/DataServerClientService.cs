/*
 * Thrift bindings for five void calls: DeviceAdded, DeviceRemoved, MeasurementAdded,
 * SetDeviceStatus and KeepAlive. Client writes each call as a message holding an args struct, then
 * blocks until it has read the matching result struct or a TApplicationException. Processor does
 * the reverse on the serving side: it reads the message name, finds the handler registered for it,
 * reads the args, calls an ISync implementation and writes a reply or an exception message with
 * the request's sequence id. Each args and result class tracks which fields are set, and only set,
 * non-null fields are written.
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
  public partial class DataServerClientService {
    /// <summary>
    /// All five operations return nothing, so a caller learns of a failure only through an
    /// exception.
    /// </summary>
    public interface ISync {
      void DeviceAdded(DeviceInfo deviceinfo, DeviceStatus devicestatus);
      void DeviceRemoved(string serialnumber);
      void MeasurementAdded(string serialnumber, string filename, int id);
      void SetDeviceStatus(string serialnumber, DeviceStatus status);
      void KeepAlive();
    }

    /// <summary>
    /// Iface adds no members; Client implements it and so also satisfies ISync.
    /// </summary>
    public interface Iface : ISync {
    }

    /// <summary>
    /// Handles one request at a time: each method writes its call and then reads its reply from the
    /// same protocols, so callers sharing one instance must not issue calls concurrently.
    /// </summary>
    public class Client : IDisposable, Iface {
      /// <summary>
      /// Uses the same protocol for reading and writing, as for a single socket.
      /// </summary>
      public Client(TProtocol prot) : this(prot, prot)
      {
      }

      public Client(TProtocol iprot, TProtocol oprot)
      {
        iprot_ = iprot;
        oprot_ = oprot;
      }

      protected TProtocol iprot_;
      protected TProtocol oprot_;
      /// <summary>
      /// Goes into every outgoing message header; no method of this class assigns it, so each
      /// message carries its initial value of 0, and the recv methods don't compare the reply's id
      /// with it.
      /// </summary>
      protected int seqid_;

      public TProtocol InputProtocol
      {
        get { return iprot_; }
      }
      public TProtocol OutputProtocol
      {
        get { return oprot_; }
      }


      #region " IDisposable Support "
      /// <summary>
      /// Keeps a second Dispose call from disposing the protocols again.
      /// </summary>
      private bool _IsDisposed;

      // IDisposable
      public void Dispose()
      {
        Dispose(true);
      }


      /// <summary>
      /// With disposing true, each non-null protocol is disposed; the flag is set even when
      /// disposing is false, so a later Dispose(true) then does nothing.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
        if (!_IsDisposed)
        {
          if (disposing)
          {
            if (iprot_ != null)
            {
              ((IDisposable)iprot_).Dispose();
            }
            if (oprot_ != null)
            {
              ((IDisposable)oprot_).Dispose();
            }
          }
        }
        _IsDisposed = true;
      }
      #endregion



      /// <summary>
      /// Returns only after the reply has been read; an exception message from the server is thrown
      /// here as TApplicationException, and transport errors from either step propagate.
      /// </summary>
      public void DeviceAdded(DeviceInfo deviceinfo, DeviceStatus devicestatus)
      {
        send_DeviceAdded(deviceinfo, devicestatus);
        recv_DeviceAdded();

      }
      /// <summary>
      /// Writes the header with the method name and Call type, then the args struct and the message
      /// end; Flush pushes any buffered bytes so the server sees the whole request before this side
      /// starts waiting.
      /// </summary>
      public void send_DeviceAdded(DeviceInfo deviceinfo, DeviceStatus devicestatus)
      {
        oprot_.WriteMessageBegin(new TMessage("DeviceAdded", TMessageType.Call, seqid_));
        DeviceAdded_args args = new DeviceAdded_args();
        args.Deviceinfo = deviceinfo;
        args.Devicestatus = devicestatus;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// If the reply is an exception message, the exception is read and the message ended before
      /// it is thrown, which leaves the stream at a message boundary. Otherwise the empty result
      /// struct is read; the reply's name and sequence id are not checked.
      /// </summary>
      public void recv_DeviceAdded()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        DeviceAdded_result result = new DeviceAdded_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }


      /// <summary>
      /// A null serial is not written, because the args Write skips null fields, so the server then
      /// reads an args struct with no field.
      /// </summary>
      public void DeviceRemoved(string serialnumber)
      {
        send_DeviceRemoved(serialnumber);
        recv_DeviceRemoved();

      }
      public void send_DeviceRemoved(string serialnumber)
      {
        // Same header and flush sequence as the other sends, with this method's name.
        oprot_.WriteMessageBegin(new TMessage("DeviceRemoved", TMessageType.Call, seqid_));
        DeviceRemoved_args args = new DeviceRemoved_args();
        args.Serialnumber = serialnumber;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public void recv_DeviceRemoved()
      {
        // Same reply handling as the other recv methods: an exception message is thrown, anything
        // else is consumed as an empty result.
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        DeviceRemoved_result result = new DeviceRemoved_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }


      /// <summary>
      /// Unlike the strings, the int id is always sent, because assigning it through the property
      /// marks it as set even when it is 0.
      /// </summary>
      public void MeasurementAdded(string serialnumber, string filename, int id)
      {
        send_MeasurementAdded(serialnumber, filename, id);
        recv_MeasurementAdded();

      }
      public void send_MeasurementAdded(string serialnumber, string filename, int id)
      {
        // The three values are assigned through properties, which sets their isset flags before
        // Write checks them.
        oprot_.WriteMessageBegin(new TMessage("MeasurementAdded", TMessageType.Call, seqid_));
        MeasurementAdded_args args = new MeasurementAdded_args();
        args.Serialnumber = serialnumber;
        args.Filename = filename;
        args.Id = id;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public void recv_MeasurementAdded()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        MeasurementAdded_result result = new MeasurementAdded_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }


      /// <summary>
      /// The status is nested as a struct and serialized by DeviceStatus.Write inside the args.
      /// </summary>
      public void SetDeviceStatus(string serialnumber, DeviceStatus status)
      {
        send_SetDeviceStatus(serialnumber, status);
        recv_SetDeviceStatus();

      }
      public void send_SetDeviceStatus(string serialnumber, DeviceStatus status)
      {
        oprot_.WriteMessageBegin(new TMessage("SetDeviceStatus", TMessageType.Call, seqid_));
        SetDeviceStatus_args args = new SetDeviceStatus_args();
        args.Serialnumber = serialnumber;
        args.Status = status;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public void recv_SetDeviceStatus()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        SetDeviceStatus_result result = new SetDeviceStatus_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }


      /// <summary>
      /// Carries no data; it completes only if a reply comes back, so any transport failure
      /// surfaces as an exception from this call.
      /// </summary>
      public void KeepAlive()
      {
        send_KeepAlive();
        recv_KeepAlive();

      }
      public void send_KeepAlive()
      {
        oprot_.WriteMessageBegin(new TMessage("KeepAlive", TMessageType.Call, seqid_));
        // The empty args struct is still written, as a struct begin, a Stop and an end, so the
        // receiver's Read finds the Stop at once.
        KeepAlive_args args = new KeepAlive_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public void recv_KeepAlive()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        KeepAlive_result result = new KeepAlive_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }

    }
    /// <summary>
    /// Serving side: each incoming message name is looked up in processMap_ and handled by the
    /// matching method, which reads the args, calls iface_ and writes the reply.
    /// </summary>
    public class Processor : TProcessor {
      /// <summary>
      /// Registers all five names, which have to match the names Client writes in its headers; for
      /// example "DeviceAdded" goes to DeviceAdded_Process.
      /// </summary>
      public Processor(ISync iface)
      {
        iface_ = iface;
        processMap_["DeviceAdded"] = DeviceAdded_Process;
        processMap_["DeviceRemoved"] = DeviceRemoved_Process;
        processMap_["MeasurementAdded"] = MeasurementAdded_Process;
        processMap_["SetDeviceStatus"] = SetDeviceStatus_Process;
        processMap_["KeepAlive"] = KeepAlive_Process;
      }

      /// <summary>
      /// Receives the request's sequence id so the reply can echo it back.
      /// </summary>
      protected delegate void ProcessFunction(int seqid, TProtocol iprot, TProtocol oprot);
      private ISync iface_;
      /// <summary>
      /// Protected, so a derived processor can add or replace entries.
      /// </summary>
      protected Dictionary<string, ProcessFunction> processMap_ = new Dictionary<string, ProcessFunction>();

      /// <summary>
      /// Returns true to keep serving the connection and false when an IOException ends it; any
      /// other exception, such as a rethrown TTransportException, propagates to the server loop.
      /// </summary>
      public bool Process(TProtocol iprot, TProtocol oprot)
      {
        try
        {
          TMessage msg = iprot.ReadMessageBegin();
          ProcessFunction fn;
          processMap_.TryGetValue(msg.Name, out fn);
          if (fn == null) {
            // For an unknown name such as "Foo", the whole args struct is skipped and the message
            // ended before replying with UnknownMethod and "Invalid method name: 'Foo'", so the
            // next message starts in the right place.
            TProtocolUtil.Skip(iprot, TType.Struct);
            iprot.ReadMessageEnd();
            TApplicationException x = new TApplicationException (TApplicationException.ExceptionType.UnknownMethod, "Invalid method name: '" + msg.Name + "'");
            oprot.WriteMessageBegin(new TMessage(msg.Name, TMessageType.Exception, msg.SeqID));
            x.Write(oprot);
            oprot.WriteMessageEnd();
            oprot.Transport.Flush();
            return true;
          }
          // The handler writes, ends and flushes its own reply.
          fn(msg.SeqID, iprot, oprot);
        }
        catch (IOException)
        {
          return false;
        }
        return true;
      }

      /// <summary>
      /// The args are read and the message ended before iface_ runs. The Reply header is written
      /// only after the call returns, so if it throws, nothing has been written yet and an
      /// exception header can go out instead.
      /// </summary>
      public void DeviceAdded_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        DeviceAdded_args args = new DeviceAdded_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        DeviceAdded_result result = new DeviceAdded_result();
        try
        {
          iface_.DeviceAdded(args.Deviceinfo, args.Devicestatus);
          oprot.WriteMessageBegin(new TMessage("DeviceAdded", TMessageType.Reply, seqid)); 
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          // A transport error is rethrown rather than answered, since the connection can't carry a
          // reply.
          throw;
        }
        catch (Exception ex)
        {
          // Other exceptions are printed to standard error, and the caller receives only a generic
          // InternalError with the text " Internal error.", none of the exception's details.
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError," Internal error.");
          oprot.WriteMessageBegin(new TMessage("DeviceAdded", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        // Ending and flushing are shared by the reply and the exception paths.
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void DeviceRemoved_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        DeviceRemoved_args args = new DeviceRemoved_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        DeviceRemoved_result result = new DeviceRemoved_result();
        try
        {
          // If the field was absent, Serialnumber is null and is passed on as is.
          iface_.DeviceRemoved(args.Serialnumber);
          oprot.WriteMessageBegin(new TMessage("DeviceRemoved", TMessageType.Reply, seqid)); 
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError," Internal error.");
          oprot.WriteMessageBegin(new TMessage("DeviceRemoved", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void MeasurementAdded_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        MeasurementAdded_args args = new MeasurementAdded_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        MeasurementAdded_result result = new MeasurementAdded_result();
        try
        {
          // A missing id reads as 0, and the isset flags are not consulted here, so a missing id
          // looks the same as a sent 0.
          iface_.MeasurementAdded(args.Serialnumber, args.Filename, args.Id);
          oprot.WriteMessageBegin(new TMessage("MeasurementAdded", TMessageType.Reply, seqid)); 
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError," Internal error.");
          oprot.WriteMessageBegin(new TMessage("MeasurementAdded", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void SetDeviceStatus_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        SetDeviceStatus_args args = new SetDeviceStatus_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        SetDeviceStatus_result result = new SetDeviceStatus_result();
        try
        {
          // Status is null when the request carried no struct in field 2.
          iface_.SetDeviceStatus(args.Serialnumber, args.Status);
          oprot.WriteMessageBegin(new TMessage("SetDeviceStatus", TMessageType.Reply, seqid)); 
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError," Internal error.");
          oprot.WriteMessageBegin(new TMessage("SetDeviceStatus", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void KeepAlive_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        KeepAlive_args args = new KeepAlive_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        KeepAlive_result result = new KeepAlive_result();
        try
        {
          // Nothing is read or returned; a completed reply shows the caller that this side is
          // answering.
          iface_.KeepAlive();
          oprot.WriteMessageBegin(new TMessage("KeepAlive", TMessageType.Reply, seqid)); 
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError," Internal error.");
          oprot.WriteMessageBegin(new TMessage("KeepAlive", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

    }


    [Serializable]
    public partial class DeviceAdded_args : TBase
    {
      /// <summary>
      /// Argument struct of DeviceAdded: field 1 holds the device info and field 2 its status, both
      /// nested structs.
      /// </summary>
      private DeviceInfo _deviceinfo;
      private DeviceStatus _devicestatus;

      public DeviceInfo Deviceinfo
      {
        get
        {
          return _deviceinfo;
        }
        // Assigning marks the field as set even for null, but Write and ToString also require a
        // non-null value.
        set
        {
          __isset.deviceinfo = true;
          this._deviceinfo = value;
        }
      }

      public DeviceStatus Devicestatus
      {
        get
        {
          return _devicestatus;
        }
        set
        {
          __isset.devicestatus = true;
          this._devicestatus = value;
        }
      }


      /// <summary>
      /// One flag per field, set by the property setters and therefore also by Read; Write and
      /// ToString send or show only flagged fields.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool deviceinfo;
        public bool devicestatus;
      }

      public DeviceAdded_args() {
      }

      public void Read (TProtocol iprot)
      {
        // Tracks nesting depth on the protocol; the finally block restores it even when reading
        // throws.
        iprot.IncrementRecursionDepth();
        try
        {
          TField field;
          iprot.ReadStructBegin();
          // Reads fields until the Stop marker, in any order. An unknown field ID or an unexpected
          // type is skipped, so extra fields from the peer are tolerated.
          while (true)
          {
            field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) { 
              break;
            }
            switch (field.ID)
            {
              case 1:
                // A field 1 of any type other than struct is skipped instead of being misread.
                if (field.Type == TType.Struct) {
                  Deviceinfo = new DeviceInfo();
                  Deviceinfo.Read(iprot);
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.Struct) {
                  Devicestatus = new DeviceStatus();
                  Devicestatus.Read(iprot);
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
          TStruct struc = new TStruct("DeviceAdded_args");
          oprot.WriteStructBegin(struc);
          // One TField object is reused, with its name, type and ID overwritten before each field
          // is written.
          TField field = new TField();
          if (Deviceinfo != null && __isset.deviceinfo) {
            field.Name = "deviceinfo";
            field.Type = TType.Struct;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            Deviceinfo.Write(oprot);
            oprot.WriteFieldEnd();
          }
          if (Devicestatus != null && __isset.devicestatus) {
            field.Name = "devicestatus";
            field.Type = TType.Struct;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            Devicestatus.Write(oprot);
            oprot.WriteFieldEnd();
          }
          // The Stop marker ends the struct on the wire; Read loops until it sees it.
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }

      /// <summary>
      /// Lists only set fields, with __first putting ", " between entries; with only Deviceinfo
      /// set, the result is "DeviceAdded_result("-style text such as "DeviceAdded_args(Deviceinfo:
      /// ...)".
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("DeviceAdded_args(");
        bool __first = true;
        if (Deviceinfo != null && __isset.deviceinfo) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Deviceinfo: ");
          __sb.Append(Deviceinfo);
        }
        if (Devicestatus != null && __isset.devicestatus) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Devicestatus: ");
          __sb.Append(Devicestatus);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class DeviceAdded_result : TBase
    {


      /// <summary>
      /// The result struct of a void call has no fields, so its Isset is empty.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public DeviceAdded_result() {
      }

      /// <summary>
      /// Reads an empty struct, skipping any field that arrives, so replies with extra fields still
      /// parse.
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
      /// Writes just a struct with the Stop marker; the TField is never used.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("DeviceAdded_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }

      /// <summary>
      /// Always yields "DeviceAdded_result()".
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("DeviceAdded_result(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class DeviceRemoved_args : TBase
    {
      /// <summary>
      /// Argument struct of DeviceRemoved: field 1 is the serial number string.
      /// </summary>
      private string _serialnumber;

      public string Serialnumber
      {
        get
        {
          return _serialnumber;
        }
        set
        {
          __isset.serialnumber = true;
          this._serialnumber = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool serialnumber;
      }

      public DeviceRemoved_args() {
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
                // Field 1 is accepted only as a string; any other type is skipped.
                if (field.Type == TType.String) {
                  Serialnumber = iprot.ReadString();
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
          TStruct struc = new TStruct("DeviceRemoved_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // A null or never-assigned serial leaves the struct with no fields, just the Stop
          // marker.
          if (Serialnumber != null && __isset.serialnumber) {
            field.Name = "serialnumber";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Serialnumber);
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
      /// For example, serial "1234" gives "DeviceRemoved_args(Serialnumber: 1234)"; with no serial,
      /// "DeviceRemoved_args()".
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("DeviceRemoved_args(");
        bool __first = true;
        if (Serialnumber != null && __isset.serialnumber) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Serialnumber: ");
          __sb.Append(Serialnumber);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class DeviceRemoved_result : TBase
    {


      /// <summary>
      /// Empty result of DeviceRemoved, read and written like the other void results.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public DeviceRemoved_result() {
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
          TStruct struc = new TStruct("DeviceRemoved_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }

      public override string ToString() {
        StringBuilder __sb = new StringBuilder("DeviceRemoved_result(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class MeasurementAdded_args : TBase
    {
      /// <summary>
      /// Argument struct of MeasurementAdded: field 1 serial string, field 2 file name string,
      /// field 3 the 32-bit id.
      /// </summary>
      private string _serialnumber;
      private string _filename;
      private int _id;

      public string Serialnumber
      {
        get
        {
          return _serialnumber;
        }
        set
        {
          __isset.serialnumber = true;
          this._serialnumber = value;
        }
      }

      public string Filename
      {
        get
        {
          return _filename;
        }
        set
        {
          __isset.filename = true;
          this._filename = value;
        }
      }

      public int Id
      {
        get
        {
          return _id;
        }
        // The isset flag is what decides whether Write sends the id, since an int can't be null.
        set
        {
          __isset.id = true;
          this._id = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool serialnumber;
        public bool filename;
        public bool id;
      }

      public MeasurementAdded_args() {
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
                  Serialnumber = iprot.ReadString();
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.String) {
                  Filename = iprot.ReadString();
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 3:
                // The id is accepted only as I32; any other type is skipped and leaves Id unset.
                if (field.Type == TType.I32) {
                  Id = iprot.ReadI32();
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
          TStruct struc = new TStruct("MeasurementAdded_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Serialnumber != null && __isset.serialnumber) {
            field.Name = "serialnumber";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Serialnumber);
            oprot.WriteFieldEnd();
          }
          if (Filename != null && __isset.filename) {
            field.Name = "filename";
            field.Type = TType.String;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Filename);
            oprot.WriteFieldEnd();
          }
          // The id has no null check and is written whenever its flag is set, including a value of
          // 0.
          if (__isset.id) {
            field.Name = "id";
            field.Type = TType.I32;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(Id);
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
        StringBuilder __sb = new StringBuilder("MeasurementAdded_args(");
        bool __first = true;
        if (Serialnumber != null && __isset.serialnumber) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Serialnumber: ");
          __sb.Append(Serialnumber);
        }
        if (Filename != null && __isset.filename) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Filename: ");
          __sb.Append(Filename);
        }
        // The id appears only when its flag is set, so an unset id is not shown as 0.
        if (__isset.id) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Id: ");
          __sb.Append(Id);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class MeasurementAdded_result : TBase
    {


      /// <summary>
      /// Empty result of MeasurementAdded; any fields in the reply are skipped.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public MeasurementAdded_result() {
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
          TStruct struc = new TStruct("MeasurementAdded_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }

      public override string ToString() {
        StringBuilder __sb = new StringBuilder("MeasurementAdded_result(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class SetDeviceStatus_args : TBase
    {
      /// <summary>
      /// Argument struct of SetDeviceStatus: field 1 the serial string, field 2 the DeviceStatus
      /// struct.
      /// </summary>
      private string _serialnumber;
      private DeviceStatus _status;

      public string Serialnumber
      {
        get
        {
          return _serialnumber;
        }
        set
        {
          __isset.serialnumber = true;
          this._serialnumber = value;
        }
      }

      public DeviceStatus Status
      {
        get
        {
          return _status;
        }
        set
        {
          __isset.status = true;
          this._status = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool serialnumber;
        public bool status;
      }

      public SetDeviceStatus_args() {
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
                  Serialnumber = iprot.ReadString();
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                // A new DeviceStatus is created and filled from the stream only when field 2 is a
                // struct.
                if (field.Type == TType.Struct) {
                  Status = new DeviceStatus();
                  Status.Read(iprot);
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
          TStruct struc = new TStruct("SetDeviceStatus_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Serialnumber != null && __isset.serialnumber) {
            field.Name = "serialnumber";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Serialnumber);
            oprot.WriteFieldEnd();
          }
          // The status is written as a nested struct through DeviceStatus.Write, between this
          // field's begin and end.
          if (Status != null && __isset.status) {
            field.Name = "status";
            field.Type = TType.Struct;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            Status.Write(oprot);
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
        StringBuilder __sb = new StringBuilder("SetDeviceStatus_args(");
        bool __first = true;
        if (Serialnumber != null && __isset.serialnumber) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Serialnumber: ");
          __sb.Append(Serialnumber);
        }
        if (Status != null && __isset.status) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Status: ");
          __sb.Append(Status);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class SetDeviceStatus_result : TBase
    {


      /// <summary>
      /// Empty result of SetDeviceStatus.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public SetDeviceStatus_result() {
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
          TStruct struc = new TStruct("SetDeviceStatus_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }

      public override string ToString() {
        StringBuilder __sb = new StringBuilder("SetDeviceStatus_result(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class KeepAlive_args : TBase
    {


      /// <summary>
      /// KeepAlive takes no arguments; Read still consumes a whole struct up to its Stop marker and
      /// skips any fields in it.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public KeepAlive_args() {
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
      /// Writes an empty struct: begin, Stop, end.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("KeepAlive_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }

      public override string ToString() {
        StringBuilder __sb = new StringBuilder("KeepAlive_args(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class KeepAlive_result : TBase
    {


      /// <summary>
      /// Empty result of KeepAlive; reading it to the Stop marker completes the call.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public KeepAlive_result() {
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
          TStruct struc = new TStruct("KeepAlive_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }

      /// <summary>
      /// Always yields "KeepAlive_result()".
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("KeepAlive_result(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }

  }
}
