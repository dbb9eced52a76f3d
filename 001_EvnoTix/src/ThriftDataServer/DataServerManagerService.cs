/*
 * Implements both ends of a Thrift remote-call service for managing devices, measurement files,
 * data-secure settings and driver information. On the calling side, Client turns each ISync method
 * into a blocking round trip. A send_ method writes a Call message holding an _args struct and
 * flushes it, and the matching recv_ method reads the reply and unwraps the _result struct or
 * throws the server's exception. On the serving side, Processor wraps any ISync implementation.
 * Its Process reads one message header, looks the method name up in a dispatch table, and runs a
 * handler that decodes the arguments, calls the implementation and writes a Reply or Exception
 * message under the caller's sequence id. Each _args and _result class serializes itself field by
 * field and keeps an Isset struct recording which fields hold a value, so both sides must agree on
 * field IDs and wire types for values to survive the trip.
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
  public partial class DataServerManagerService {
    /// <summary>
    /// The full set of remote operations. Processor calls a server-side implementation of this
    /// interface, and Client implements it by sending calls over the wire. A change to any
    /// signature has to be matched in four places: the _args and _result classes, the Client
    /// send_/recv_ pair, the Processor handler, and its entry in the dispatch map.
    /// </summary>
    public interface ISync {
      void ShowGUI(bool show);
      void CreateDummyDevice();
      void AddDeviceTempInfo(string serialnumber, DeviceTempInfo tempinfo);
      void AddDataSecure(DataSecureSettings settings);
      void UpdateFileStruct(bool RootOnly);
      void RemoveDataSecure(string serialnumber);
      DataSecureInfo GetDataSecureInfo(string serialnumber);
      List<DeviceInfo> GetDevices();
      List<DeviceInfo> GetAllDevices();
      string GetMeasurementPath();
      void SetDeviceStatus(string serialnumber, DeviceStatus status);
      void MeasurementAdded(string serialnumber, string filename, int id);
      DeviceStatus GetDeviceStatus(string serialnumber);
      void RegisterAsClient(int portNo);
      void DeRegisterAsClient(int portNo);
      bool UploadUpdateFile(string serialnumber, string filename, byte[] data);
      List<string> GetFiles(string serialnumber);
      DeviceInfo LoadFile(string serialnumber, string filename, string project, string fileappendix);
      void DeleteFile(string serialnumber, string filename);
      bool Shutdown(bool force);
      void RunMethod(List<string> Devices);
      bool RunDataSecureUpdateCommand(string serialnumber);
      bool RunDataSecureUpdateDateTime(string serialnumber, bool InvalidDateTime);
      bool RestartDataSecure(string serialnumber);
      void SetStatusPar(int id);
      void SetDeviceTemperature(string serialnumber, double newtemp);
      int GetStatusPar();
      int RestartDataServer(string serialnumber);
      DriverInfo GetDriverInfo(string drivername);
    }

    /// <summary>
    /// Adds no members to ISync. Because Client implements this name, code written against Iface
    /// can be handed either a remote Client or a local in-process implementation without change.
    /// </summary>
    public interface Iface : ISync {
    }

    /// <summary>
    /// Proxy that performs each call as send_ followed by recv_ on the caller's thread, sharing the
    /// two protocol fields and taking no lock. One instance therefore supports one outstanding call
    /// at a time, and callers sharing an instance across threads must serialize their calls
    /// themselves.
    /// </summary>
    public class Client : IDisposable, Iface {
      /// <summary>
      /// Uses the same protocol object for writing calls and reading replies, which fits the case
      /// where one transport carries both directions.
      /// </summary>
      public Client(TProtocol prot) : this(prot, prot)
      {
      }

      /// <summary>
      /// Keeps separate protocols for reading replies and writing calls. Both are held for the
      /// Client's whole lifetime and released together by Dispose.
      /// </summary>
      public Client(TProtocol iprot, TProtocol oprot)
      {
        // Stored as given without a null check. A null protocol only fails later, at the first
        // send_ or recv_ that uses it.
        iprot_ = iprot;
        oprot_ = oprot;
      }

      protected TProtocol iprot_;
      protected TProtocol oprot_;
      /// <summary>
      /// Placed in the header of every outgoing call. It starts at 0 and this class only reads it.
      /// Being protected, a derived class can change it.
      /// </summary>
      protected int seqid_;

      /// <summary>
      /// Returns the exact object passed to the constructor. After the one-argument constructor,
      /// InputProtocol and OutputProtocol are the same instance.
      /// </summary>
      public TProtocol InputProtocol
      {
        get { return iprot_; }
      }
      /// <summary>
      /// Exposes the protocol that calls are written to, for example so its Transport can be
      /// reached from outside.
      /// </summary>
      public TProtocol OutputProtocol
      {
        get { return oprot_; }
      }


      #region " IDisposable Support "
      /// <summary>
      /// Set by Dispose(bool) so the protocols are released at most once per Client, however often
      /// Dispose is called.
      /// </summary>
      private bool _IsDisposed;

      // IDisposable
      public void Dispose()
      {
        // Passes true so the protocol objects themselves are disposed, not only the flag set.
        Dispose(true);
      }


      /// <summary>
      /// Dispose pattern. The disposing argument decides whether the two protocols are released,
      /// and the flag stops a second release. Subclasses that override this should call the base
      /// method so the protocols are still freed.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
        if (!_IsDisposed)
        {
          if (disposing)
          {
            // The null checks let a Client built with a null protocol be disposed without a
            // NullReferenceException.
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
        // Set outside the disposing branch. A call with disposing false still marks the object
        // disposed, so a later Dispose(true) releases nothing.
        _IsDisposed = true;
      }
      #endregion



      /// <summary>
      /// Returns only after the server has run ShowGUI and answered. A failure the server reports
      /// comes back as a TApplicationException thrown from recv_ShowGUI.
      /// </summary>
      public void ShowGUI(bool show)
      {
        send_ShowGUI(show);
        recv_ShowGUI();

      }
      public void send_ShowGUI(bool show)
      {
        // The message name must equal the key registered in Processor's dispatch map. Any other
        // name is answered with an UnknownMethod exception instead of being run.
        oprot_.WriteMessageBegin(new TMessage("ShowGUI", TMessageType.Call, seqid_));
        ShowGUI_args args = new ShowGUI_args();
        // Assigning through the property also sets __isset.show. Without it Write would leave out
        // field 1, and the server would read Show as its default, false.
        args.Show = show;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // Flushing pushes a buffered call onto the wire. Without it, recv_ would wait for the
        // reply to a call the server never received.
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reads exactly one reply message. A message typed Exception carries a TApplicationException
      /// written by the server in place of the result struct.
      /// </summary>
      public void recv_ShowGUI()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          // The exception message is closed before throwing so the protocol stays at a message
          // boundary for the next call.
          iprot_.ReadMessageEnd();
          throw x;
        }
        ShowGUI_result result = new ShowGUI_result();
        // The result has no fields. Reading it only consumes the body up to the stop marker, which
        // keeps the stream aligned.
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }


      /// <summary>
      /// The method takes no arguments, but an empty args struct is still written, because the
      /// server's handler always reads one before the message end.
      /// </summary>
      public void CreateDummyDevice()
      {
        send_CreateDummyDevice();
        recv_CreateDummyDevice();

      }
      public void send_CreateDummyDevice()
      {
        oprot_.WriteMessageBegin(new TMessage("CreateDummyDevice", TMessageType.Call, seqid_));
        // An empty struct on the wire is just a stop marker, which the server's
        // CreateDummyDevice_args.Read consumes.
        CreateDummyDevice_args args = new CreateDummyDevice_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public void recv_CreateDummyDevice()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        CreateDummyDevice_result result = new CreateDummyDevice_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }


      /// <summary>
      /// Sends the serial number and temperature info, then waits for an empty acknowledgement. A
      /// server-side failure arrives as a thrown TApplicationException.
      /// </summary>
      public void AddDeviceTempInfo(string serialnumber, DeviceTempInfo tempinfo)
      {
        send_AddDeviceTempInfo(serialnumber, tempinfo);
        recv_AddDeviceTempInfo();

      }
      public void send_AddDeviceTempInfo(string serialnumber, DeviceTempInfo tempinfo)
      {
        oprot_.WriteMessageBegin(new TMessage("AddDeviceTempInfo", TMessageType.Call, seqid_));
        AddDeviceTempInfo_args args = new AddDeviceTempInfo_args();
        // A null serialnumber or tempinfo is dropped by Write, so the server's implementation
        // receives null for that parameter.
        args.Serialnumber = serialnumber;
        args.Tempinfo = tempinfo;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public void recv_AddDeviceTempInfo()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        AddDeviceTempInfo_result result = new AddDeviceTempInfo_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }


      /// <summary>
      /// Sends one settings struct and waits for the acknowledgement. Nothing is returned on
      /// success.
      /// </summary>
      public void AddDataSecure(DataSecureSettings settings)
      {
        send_AddDataSecure(settings);
        recv_AddDataSecure();

      }
      public void send_AddDataSecure(DataSecureSettings settings)
      {
        oprot_.WriteMessageBegin(new TMessage("AddDataSecure", TMessageType.Call, seqid_));
        AddDataSecure_args args = new AddDataSecure_args();
        // Write skips Settings when it is null, so a null argument reaches the server as null.
        args.Settings = settings;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public void recv_AddDataSecure()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        AddDataSecure_result result = new AddDataSecure_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }


      /// <summary>
      /// The RootOnly flag is always transmitted, because a bool field is written whenever its set
      /// flag is on, including when it is false.
      /// </summary>
      public void UpdateFileStruct(bool RootOnly)
      {
        send_UpdateFileStruct(RootOnly);
        recv_UpdateFileStruct();

      }
      public void send_UpdateFileStruct(bool RootOnly)
      {
        oprot_.WriteMessageBegin(new TMessage("UpdateFileStruct", TMessageType.Call, seqid_));
        UpdateFileStruct_args args = new UpdateFileStruct_args();
        args.RootOnly = RootOnly;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public void recv_UpdateFileStruct()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        UpdateFileStruct_result result = new UpdateFileStruct_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }


      /// <summary>
      /// Returns after the server has processed the removal. The void result carries no
      /// confirmation beyond the absence of an exception.
      /// </summary>
      public void RemoveDataSecure(string serialnumber)
      {
        send_RemoveDataSecure(serialnumber);
        recv_RemoveDataSecure();

      }
      public void send_RemoveDataSecure(string serialnumber)
      {
        oprot_.WriteMessageBegin(new TMessage("RemoveDataSecure", TMessageType.Call, seqid_));
        RemoveDataSecure_args args = new RemoveDataSecure_args();
        args.Serialnumber = serialnumber;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public void recv_RemoveDataSecure()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        RemoveDataSecure_result result = new RemoveDataSecure_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }


      /// <summary>
      /// Returns the DataSecureInfo decoded from the reply. If the server implementation returned
      /// null, this throws MissingResult instead of returning null.
      /// </summary>
      public DataSecureInfo GetDataSecureInfo(string serialnumber)
      {
        send_GetDataSecureInfo(serialnumber);
        return recv_GetDataSecureInfo();

      }
      public void send_GetDataSecureInfo(string serialnumber)
      {
        oprot_.WriteMessageBegin(new TMessage("GetDataSecureInfo", TMessageType.Call, seqid_));
        GetDataSecureInfo_args args = new GetDataSecureInfo_args();
        args.Serialnumber = serialnumber;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public DataSecureInfo recv_GetDataSecureInfo()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        GetDataSecureInfo_result result = new GetDataSecureInfo_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // The server writes field 1 only when its value is non-null. A null return on the server
        // therefore leaves success unset here and falls through to the exception below.
        if (result.__isset.success) {
          return result.Success;
        }
        // MissingResult marks a reply that arrived without a value. A failure inside the server
        // implementation arrives earlier, as an Exception message.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "GetDataSecureInfo failed: unknown result");
      }


      /// <summary>
      /// The list comes back as sent. An empty list round-trips as an empty list, because the count
      /// 0 is still written, while a null list from the server ends in MissingResult.
      /// </summary>
      public List<DeviceInfo> GetDevices()
      {
        send_GetDevices();
        return recv_GetDevices();

      }
      public void send_GetDevices()
      {
        oprot_.WriteMessageBegin(new TMessage("GetDevices", TMessageType.Call, seqid_));
        GetDevices_args args = new GetDevices_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public List<DeviceInfo> recv_GetDevices()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        GetDevices_result result = new GetDevices_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // The success flag is set by the property setter inside GetDevices_result.Read, and only
        // when field 1 arrived with the List wire type.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "GetDevices failed: unknown result");
      }


      /// <summary>
      /// Same round trip as GetDevices, with its own message name and result type. The server
      /// implementation decides how the two lists differ.
      /// </summary>
      public List<DeviceInfo> GetAllDevices()
      {
        send_GetAllDevices();
        return recv_GetAllDevices();

      }
      public void send_GetAllDevices()
      {
        oprot_.WriteMessageBegin(new TMessage("GetAllDevices", TMessageType.Call, seqid_));
        GetAllDevices_args args = new GetAllDevices_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public List<DeviceInfo> recv_GetAllDevices()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        GetAllDevices_result result = new GetAllDevices_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // A reply whose field 1 has a type other than List is skipped by Read, leaving success
        // unset, so this path throws.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "GetAllDevices failed: unknown result");
      }


      /// <summary>
      /// An empty string is a valid result and is returned as is. Only a null path from the server
      /// produces MissingResult.
      /// </summary>
      public string GetMeasurementPath()
      {
        send_GetMeasurementPath();
        return recv_GetMeasurementPath();

      }
      public void send_GetMeasurementPath()
      {
        oprot_.WriteMessageBegin(new TMessage("GetMeasurementPath", TMessageType.Call, seqid_));
        GetMeasurementPath_args args = new GetMeasurementPath_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public string recv_GetMeasurementPath()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        GetMeasurementPath_result result = new GetMeasurementPath_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // The string result is set only when Read found field 1 with the String wire type.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "GetMeasurementPath failed: unknown result");
      }


      /// <summary>
      /// Both arguments are optional on the wire. A null serial number or status is simply omitted,
      /// and the server sees null.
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
        // DeviceStatus is serialized as a nested struct through its own Write method.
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
      /// Reports a new measurement file. The id is an int and is always sent once assigned, so 0 is
      /// transmitted like any other value.
      /// </summary>
      public void MeasurementAdded(string serialnumber, string filename, int id)
      {
        send_MeasurementAdded(serialnumber, filename, id);
        recv_MeasurementAdded();

      }
      public void send_MeasurementAdded(string serialnumber, string filename, int id)
      {
        oprot_.WriteMessageBegin(new TMessage("MeasurementAdded", TMessageType.Call, seqid_));
        MeasurementAdded_args args = new MeasurementAdded_args();
        args.Serialnumber = serialnumber;
        args.Filename = filename;
        // Setting Id also sets __isset.id, and that flag is all Write checks for this value-type
        // field.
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
      /// Returns the DeviceStatus struct decoded from the reply. A null status on the server leads
      /// to MissingResult here.
      /// </summary>
      public DeviceStatus GetDeviceStatus(string serialnumber)
      {
        send_GetDeviceStatus(serialnumber);
        return recv_GetDeviceStatus();

      }
      public void send_GetDeviceStatus(string serialnumber)
      {
        oprot_.WriteMessageBegin(new TMessage("GetDeviceStatus", TMessageType.Call, seqid_));
        GetDeviceStatus_args args = new GetDeviceStatus_args();
        args.Serialnumber = serialnumber;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public DeviceStatus recv_GetDeviceStatus()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        GetDeviceStatus_result result = new GetDeviceStatus_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // The result flag is set only when Read decoded field 1 as a Struct into a new
        // DeviceStatus.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "GetDeviceStatus failed: unknown result");
      }


      /// <summary>
      /// Sends the port number the caller gives. What the server does with it is left to the
      /// implementation behind Processor.
      /// </summary>
      public void RegisterAsClient(int portNo)
      {
        send_RegisterAsClient(portNo);
        recv_RegisterAsClient();

      }
      public void send_RegisterAsClient(int portNo)
      {
        oprot_.WriteMessageBegin(new TMessage("RegisterAsClient", TMessageType.Call, seqid_));
        RegisterAsClient_args args = new RegisterAsClient_args();
        // An int field is always sent once set, so a port of 0 is transmitted too.
        args.PortNo = portNo;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public void recv_RegisterAsClient()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        RegisterAsClient_result result = new RegisterAsClient_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }


      /// <summary>
      /// Mirrors RegisterAsClient with the same single int argument, under its own message name.
      /// </summary>
      public void DeRegisterAsClient(int portNo)
      {
        send_DeRegisterAsClient(portNo);
        recv_DeRegisterAsClient();

      }
      public void send_DeRegisterAsClient(int portNo)
      {
        oprot_.WriteMessageBegin(new TMessage("DeRegisterAsClient", TMessageType.Call, seqid_));
        DeRegisterAsClient_args args = new DeRegisterAsClient_args();
        args.PortNo = portNo;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public void recv_DeRegisterAsClient()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        DeRegisterAsClient_result result = new DeRegisterAsClient_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }


      /// <summary>
      /// Uploads the whole byte array in a single message, so the file's full contents must be held
      /// in memory on both sides. The bool reply is returned directly, and false is returned as
      /// false.
      /// </summary>
      public bool UploadUpdateFile(string serialnumber, string filename, byte[] data)
      {
        send_UploadUpdateFile(serialnumber, filename, data);
        return recv_UploadUpdateFile();

      }
      public void send_UploadUpdateFile(string serialnumber, string filename, byte[] data)
      {
        oprot_.WriteMessageBegin(new TMessage("UploadUpdateFile", TMessageType.Call, seqid_));
        UploadUpdateFile_args args = new UploadUpdateFile_args();
        args.Serialnumber = serialnumber;
        args.Filename = filename;
        // A null data array is left out of the message, and the server implementation then
        // receives null for data.
        args.Data = data;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public bool recv_UploadUpdateFile()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        UploadUpdateFile_result result = new UploadUpdateFile_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // Bool results are written by the server whenever set, so a false result still arrives
        // with success set and is returned rather than raising MissingResult.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "UploadUpdateFile failed: unknown result");
      }


      /// <summary>
      /// Returns the list of file names for the given serial number. An empty list is returned as
      /// empty, and a null list from the server raises MissingResult.
      /// </summary>
      public List<string> GetFiles(string serialnumber)
      {
        send_GetFiles(serialnumber);
        return recv_GetFiles();

      }
      public void send_GetFiles(string serialnumber)
      {
        oprot_.WriteMessageBegin(new TMessage("GetFiles", TMessageType.Call, seqid_));
        GetFiles_args args = new GetFiles_args();
        args.Serialnumber = serialnumber;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public List<string> recv_GetFiles()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        GetFiles_result result = new GetFiles_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "GetFiles failed: unknown result");
      }


      /// <summary>
      /// Sends four optional strings. Any that are null are omitted, and the server sees null for
      /// them. The returned DeviceInfo is decoded from the reply struct.
      /// </summary>
      public DeviceInfo LoadFile(string serialnumber, string filename, string project, string fileappendix)
      {
        send_LoadFile(serialnumber, filename, project, fileappendix);
        return recv_LoadFile();

      }
      public void send_LoadFile(string serialnumber, string filename, string project, string fileappendix)
      {
        oprot_.WriteMessageBegin(new TMessage("LoadFile", TMessageType.Call, seqid_));
        LoadFile_args args = new LoadFile_args();
        args.Serialnumber = serialnumber;
        args.Filename = filename;
        args.Project = project;
        args.Fileappendix = fileappendix;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public DeviceInfo recv_LoadFile()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        LoadFile_result result = new LoadFile_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // A null DeviceInfo from the server is never written, so it shows up here as
        // MissingResult.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "LoadFile failed: unknown result");
      }


      /// <summary>
      /// Void call. Success means only that the server's DeleteFile returned without throwing.
      /// </summary>
      public void DeleteFile(string serialnumber, string filename)
      {
        send_DeleteFile(serialnumber, filename);
        recv_DeleteFile();

      }
      public void send_DeleteFile(string serialnumber, string filename)
      {
        oprot_.WriteMessageBegin(new TMessage("DeleteFile", TMessageType.Call, seqid_));
        DeleteFile_args args = new DeleteFile_args();
        args.Serialnumber = serialnumber;
        args.Filename = filename;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public void recv_DeleteFile()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        DeleteFile_result result = new DeleteFile_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }


      /// <summary>
      /// Waits for the server's bool answer. The reply is written only after the server's Shutdown
      /// implementation returns, so this blocks for as long as that call takes.
      /// </summary>
      public bool Shutdown(bool force)
      {
        send_Shutdown(force);
        return recv_Shutdown();

      }
      public void send_Shutdown(bool force)
      {
        oprot_.WriteMessageBegin(new TMessage("Shutdown", TMessageType.Call, seqid_));
        Shutdown_args args = new Shutdown_args();
        // Setting Force marks it present, so both true and false reach the server explicitly.
        args.Force = force;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public bool recv_Shutdown()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        Shutdown_result result = new Shutdown_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "Shutdown failed: unknown result");
      }


      /// <summary>
      /// A null Devices list is omitted, and the server receives null. An empty list is sent with
      /// count 0 and arrives as an empty list.
      /// </summary>
      public void RunMethod(List<string> Devices)
      {
        send_RunMethod(Devices);
        recv_RunMethod();

      }
      public void send_RunMethod(List<string> Devices)
      {
        oprot_.WriteMessageBegin(new TMessage("RunMethod", TMessageType.Call, seqid_));
        RunMethod_args args = new RunMethod_args();
        args.Devices = Devices;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public void recv_RunMethod()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        RunMethod_result result = new RunMethod_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }


      /// <summary>
      /// Returns the server's bool verdict. Because bool results are always written once set, false
      /// is a real answer and never triggers MissingResult.
      /// </summary>
      public bool RunDataSecureUpdateCommand(string serialnumber)
      {
        send_RunDataSecureUpdateCommand(serialnumber);
        return recv_RunDataSecureUpdateCommand();

      }
      public void send_RunDataSecureUpdateCommand(string serialnumber)
      {
        oprot_.WriteMessageBegin(new TMessage("RunDataSecureUpdateCommand", TMessageType.Call, seqid_));
        RunDataSecureUpdateCommand_args args = new RunDataSecureUpdateCommand_args();
        args.Serialnumber = serialnumber;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public bool recv_RunDataSecureUpdateCommand()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        RunDataSecureUpdateCommand_result result = new RunDataSecureUpdateCommand_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "RunDataSecureUpdateCommand failed: unknown result");
      }


      /// <summary>
      /// Sends the serial number and the InvalidDateTime flag as fields 1 and 2. The flag is always
      /// transmitted, even when false.
      /// </summary>
      public bool RunDataSecureUpdateDateTime(string serialnumber, bool InvalidDateTime)
      {
        send_RunDataSecureUpdateDateTime(serialnumber, InvalidDateTime);
        return recv_RunDataSecureUpdateDateTime();

      }
      public void send_RunDataSecureUpdateDateTime(string serialnumber, bool InvalidDateTime)
      {
        oprot_.WriteMessageBegin(new TMessage("RunDataSecureUpdateDateTime", TMessageType.Call, seqid_));
        RunDataSecureUpdateDateTime_args args = new RunDataSecureUpdateDateTime_args();
        args.Serialnumber = serialnumber;
        args.InvalidDateTime = InvalidDateTime;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public bool recv_RunDataSecureUpdateDateTime()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        RunDataSecureUpdateDateTime_result result = new RunDataSecureUpdateDateTime_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "RunDataSecureUpdateDateTime failed: unknown result");
      }


      /// <summary>
      /// Blocks until the server has returned from its RestartDataSecure implementation, then
      /// returns its bool.
      /// </summary>
      public bool RestartDataSecure(string serialnumber)
      {
        send_RestartDataSecure(serialnumber);
        return recv_RestartDataSecure();

      }
      public void send_RestartDataSecure(string serialnumber)
      {
        oprot_.WriteMessageBegin(new TMessage("RestartDataSecure", TMessageType.Call, seqid_));
        RestartDataSecure_args args = new RestartDataSecure_args();
        args.Serialnumber = serialnumber;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public bool recv_RestartDataSecure()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        RestartDataSecure_result result = new RestartDataSecure_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "RestartDataSecure failed: unknown result");
      }


      /// <summary>
      /// Sends one int. The value-type field is written once set, so 0 is a valid id on the wire.
      /// </summary>
      public void SetStatusPar(int id)
      {
        send_SetStatusPar(id);
        recv_SetStatusPar();

      }
      public void send_SetStatusPar(int id)
      {
        oprot_.WriteMessageBegin(new TMessage("SetStatusPar", TMessageType.Call, seqid_));
        SetStatusPar_args args = new SetStatusPar_args();
        args.Id = id;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public void recv_SetStatusPar()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        SetStatusPar_result result = new SetStatusPar_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }


      /// <summary>
      /// The temperature travels as an 8-byte double, so the value reaches the server unchanged.
      /// </summary>
      public void SetDeviceTemperature(string serialnumber, double newtemp)
      {
        send_SetDeviceTemperature(serialnumber, newtemp);
        recv_SetDeviceTemperature();

      }
      public void send_SetDeviceTemperature(string serialnumber, double newtemp)
      {
        oprot_.WriteMessageBegin(new TMessage("SetDeviceTemperature", TMessageType.Call, seqid_));
        SetDeviceTemperature_args args = new SetDeviceTemperature_args();
        args.Serialnumber = serialnumber;
        args.Newtemp = newtemp;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public void recv_SetDeviceTemperature()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        SetDeviceTemperature_result result = new SetDeviceTemperature_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }


      /// <summary>
      /// An int result of 0 is still a real value. The server writes int results whenever set, so
      /// only a reply missing field 1 raises MissingResult.
      /// </summary>
      public int GetStatusPar()
      {
        send_GetStatusPar();
        return recv_GetStatusPar();

      }
      public void send_GetStatusPar()
      {
        oprot_.WriteMessageBegin(new TMessage("GetStatusPar", TMessageType.Call, seqid_));
        GetStatusPar_args args = new GetStatusPar_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public int recv_GetStatusPar()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        GetStatusPar_result result = new GetStatusPar_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "GetStatusPar failed: unknown result");
      }


      /// <summary>
      /// Returns the server's int result as is. This client attaches no meaning to particular
      /// values.
      /// </summary>
      public int RestartDataServer(string serialnumber)
      {
        send_RestartDataServer(serialnumber);
        return recv_RestartDataServer();

      }
      public void send_RestartDataServer(string serialnumber)
      {
        oprot_.WriteMessageBegin(new TMessage("RestartDataServer", TMessageType.Call, seqid_));
        RestartDataServer_args args = new RestartDataServer_args();
        args.Serialnumber = serialnumber;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public int recv_RestartDataServer()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        RestartDataServer_result result = new RestartDataServer_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "RestartDataServer failed: unknown result");
      }


      /// <summary>
      /// Looks up information for one driver by name. A null DriverInfo from the server raises
      /// MissingResult here instead of returning null.
      /// </summary>
      public DriverInfo GetDriverInfo(string drivername)
      {
        send_GetDriverInfo(drivername);
        return recv_GetDriverInfo();

      }
      public void send_GetDriverInfo(string drivername)
      {
        oprot_.WriteMessageBegin(new TMessage("GetDriverInfo", TMessageType.Call, seqid_));
        GetDriverInfo_args args = new GetDriverInfo_args();
        args.Drivername = drivername;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public DriverInfo recv_GetDriverInfo()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        GetDriverInfo_result result = new GetDriverInfo_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // Set only when the reply carried field 1 as a Struct, decoded into a new DriverInfo.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "GetDriverInfo failed: unknown result");
      }

    }
    /// <summary>
    /// Server-side dispatcher. It maps each method name to a handler, and the handler decodes the
    /// call, invokes iface_ and writes the reply under the request's sequence id.
    /// </summary>
    public class Processor : TProcessor {
      /// <summary>
      /// Each entry uses the exact name the Client writes into its message header. A method left
      /// out of this table is answered as unknown even if ISync declares it.
      /// </summary>
      public Processor(ISync iface)
      {
        iface_ = iface;
        processMap_["ShowGUI"] = ShowGUI_Process;
        processMap_["CreateDummyDevice"] = CreateDummyDevice_Process;
        processMap_["AddDeviceTempInfo"] = AddDeviceTempInfo_Process;
        processMap_["AddDataSecure"] = AddDataSecure_Process;
        processMap_["UpdateFileStruct"] = UpdateFileStruct_Process;
        processMap_["RemoveDataSecure"] = RemoveDataSecure_Process;
        processMap_["GetDataSecureInfo"] = GetDataSecureInfo_Process;
        processMap_["GetDevices"] = GetDevices_Process;
        processMap_["GetAllDevices"] = GetAllDevices_Process;
        processMap_["GetMeasurementPath"] = GetMeasurementPath_Process;
        processMap_["SetDeviceStatus"] = SetDeviceStatus_Process;
        processMap_["MeasurementAdded"] = MeasurementAdded_Process;
        processMap_["GetDeviceStatus"] = GetDeviceStatus_Process;
        processMap_["RegisterAsClient"] = RegisterAsClient_Process;
        processMap_["DeRegisterAsClient"] = DeRegisterAsClient_Process;
        processMap_["UploadUpdateFile"] = UploadUpdateFile_Process;
        processMap_["GetFiles"] = GetFiles_Process;
        processMap_["LoadFile"] = LoadFile_Process;
        processMap_["DeleteFile"] = DeleteFile_Process;
        processMap_["Shutdown"] = Shutdown_Process;
        processMap_["RunMethod"] = RunMethod_Process;
        processMap_["RunDataSecureUpdateCommand"] = RunDataSecureUpdateCommand_Process;
        processMap_["RunDataSecureUpdateDateTime"] = RunDataSecureUpdateDateTime_Process;
        processMap_["RestartDataSecure"] = RestartDataSecure_Process;
        processMap_["SetStatusPar"] = SetStatusPar_Process;
        processMap_["SetDeviceTemperature"] = SetDeviceTemperature_Process;
        processMap_["GetStatusPar"] = GetStatusPar_Process;
        processMap_["RestartDataServer"] = RestartDataServer_Process;
        processMap_["GetDriverInfo"] = GetDriverInfo_Process;
      }

      /// <summary>
      /// Handlers receive the sequence id from the already-read header, because Process has
      /// consumed ReadMessageBegin before dispatching.
      /// </summary>
      protected delegate void ProcessFunction(int seqid, TProtocol iprot, TProtocol oprot);
      /// <summary>
      /// The implementation that every handler calls. It is fixed at construction and never
      /// replaced.
      /// </summary>
      private ISync iface_;
      /// <summary>
      /// Filled in the constructor and only read by Process afterwards. Being protected, a subclass
      /// can add or override entries.
      /// </summary>
      protected Dictionary<string, ProcessFunction> processMap_ = new Dictionary<string, ProcessFunction>();

      /// <summary>
      /// Handles exactly one incoming message. It returns false only when an IOException escapes,
      /// and true in every other completed case, including unknown method names.
      /// </summary>
      public bool Process(TProtocol iprot, TProtocol oprot)
      {
        try
        {
          TMessage msg = iprot.ReadMessageBegin();
          ProcessFunction fn;
          // For an unknown name TryGetValue leaves fn null, which the branch below answers.
          processMap_.TryGetValue(msg.Name, out fn);
          if (fn == null) {
            // Skips the unread argument struct so the input stays aligned at the next message,
            // even though no handler parses it.
            TProtocolUtil.Skip(iprot, TType.Struct);
            iprot.ReadMessageEnd();
            TApplicationException x = new TApplicationException (TApplicationException.ExceptionType.UnknownMethod, "Invalid method name: '" + msg.Name + "'");
            // The error reply reuses the caller's method name and sequence id, so the client's
            // recv_ reads it as an Exception message and throws it.
            oprot.WriteMessageBegin(new TMessage(msg.Name, TMessageType.Exception, msg.SeqID));
            x.Write(oprot);
            oprot.WriteMessageEnd();
            oprot.Transport.Flush();
            // An unknown method still counts as handled, so the caller can keep processing further
            // messages on the same connection.
            return true;
          }
          // The handler does all the reading and writing for this message. An IOException raised
          // inside it lands in the catch below.
          fn(msg.SeqID, iprot, oprot);
        }
        catch (IOException)
        {
          return false;
        }
        return true;
      }

      /// <summary>
      /// Reads the arguments completely, including the message end, before the implementation runs,
      /// so the request is fully consumed whatever the implementation does.
      /// </summary>
      public void ShowGUI_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        ShowGUI_args args = new ShowGUI_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        // Created before the try so the success path can write it. For this void method it holds
        // no fields.
        ShowGUI_result result = new ShowGUI_result();
        try
        {
          iface_.ShowGUI(args.Show);
          // The Reply header is written only after iface_ returns. An exception from the
          // implementation is therefore answered with an Exception message instead of a Reply.
          oprot.WriteMessageBegin(new TMessage("ShowGUI", TMessageType.Reply, seqid)); 
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          // Transport failures are rethrown rather than answered, because the connection that
          // would carry the error reply is the thing failing.
          throw;
        }
        catch (Exception ex)
        {
          // Full details of the failure go only to standard error. The client receives a generic
          // InternalError without the original message.
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError," Internal error.");
          oprot.WriteMessageBegin(new TMessage("ShowGUI", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        // Shared by both paths. It closes whichever message was begun, Reply or Exception, and
        // flushes it to the client.
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void CreateDummyDevice_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        CreateDummyDevice_args args = new CreateDummyDevice_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        CreateDummyDevice_result result = new CreateDummyDevice_result();
        try
        {
          // The implementation runs only after the empty argument struct and message end have been
          // read.
          iface_.CreateDummyDevice();
          oprot.WriteMessageBegin(new TMessage("CreateDummyDevice", TMessageType.Reply, seqid)); 
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          // The exception text, including its stack trace, is written to standard error and not
          // sent to the client.
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError," Internal error.");
          oprot.WriteMessageBegin(new TMessage("CreateDummyDevice", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void AddDeviceTempInfo_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        AddDeviceTempInfo_args args = new AddDeviceTempInfo_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        AddDeviceTempInfo_result result = new AddDeviceTempInfo_result();
        try
        {
          // If the client omitted either argument, the implementation receives null for it,
          // because Read leaves an absent field at its default.
          iface_.AddDeviceTempInfo(args.Serialnumber, args.Tempinfo);
          oprot.WriteMessageBegin(new TMessage("AddDeviceTempInfo", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("AddDeviceTempInfo", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void AddDataSecure_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        AddDataSecure_args args = new AddDataSecure_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        AddDataSecure_result result = new AddDataSecure_result();
        try
        {
          // Settings is null here whenever the client sent no field 1 or sent it with the wrong
          // wire type.
          iface_.AddDataSecure(args.Settings);
          oprot.WriteMessageBegin(new TMessage("AddDataSecure", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("AddDataSecure", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void UpdateFileStruct_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        UpdateFileStruct_args args = new UpdateFileStruct_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        UpdateFileStruct_result result = new UpdateFileStruct_result();
        try
        {
          // RootOnly is false here both when the client sent false and when it sent nothing,
          // because the default of a bool is false.
          iface_.UpdateFileStruct(args.RootOnly);
          oprot.WriteMessageBegin(new TMessage("UpdateFileStruct", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("UpdateFileStruct", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void RemoveDataSecure_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        RemoveDataSecure_args args = new RemoveDataSecure_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        RemoveDataSecure_result result = new RemoveDataSecure_result();
        try
        {
          // The serial number may be null if the client left it out. The implementation is called
          // regardless.
          iface_.RemoveDataSecure(args.Serialnumber);
          oprot.WriteMessageBegin(new TMessage("RemoveDataSecure", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("RemoveDataSecure", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void GetDataSecureInfo_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        GetDataSecureInfo_args args = new GetDataSecureInfo_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        GetDataSecureInfo_result result = new GetDataSecureInfo_result();
        try
        {
          // Assigning Success marks it set even when the value is null. Write still omits a null
          // value, so the client then reports MissingResult.
          result.Success = iface_.GetDataSecureInfo(args.Serialnumber);
          oprot.WriteMessageBegin(new TMessage("GetDataSecureInfo", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("GetDataSecureInfo", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void GetDevices_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        GetDevices_args args = new GetDevices_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        GetDevices_result result = new GetDevices_result();
        try
        {
          // The list the implementation returns is written element by element. A null element
          // inside it would make result.Write throw after the Reply header has been started.
          result.Success = iface_.GetDevices();
          oprot.WriteMessageBegin(new TMessage("GetDevices", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("GetDevices", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void GetAllDevices_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        GetAllDevices_args args = new GetAllDevices_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        GetAllDevices_result result = new GetAllDevices_result();
        try
        {
          // Returned as is. An empty list is a valid reply and reaches the client as an empty
          // list.
          result.Success = iface_.GetAllDevices();
          oprot.WriteMessageBegin(new TMessage("GetAllDevices", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("GetAllDevices", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void GetMeasurementPath_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        GetMeasurementPath_args args = new GetMeasurementPath_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        GetMeasurementPath_result result = new GetMeasurementPath_result();
        try
        {
          // A null path is not written, so the client treats it as a missing result, while an
          // empty string is sent normally.
          result.Success = iface_.GetMeasurementPath();
          oprot.WriteMessageBegin(new TMessage("GetMeasurementPath", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("GetMeasurementPath", TMessageType.Exception, seqid));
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
          // Both arguments arrive exactly as decoded. Any field the client omitted is null here.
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

      public void MeasurementAdded_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        MeasurementAdded_args args = new MeasurementAdded_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        MeasurementAdded_result result = new MeasurementAdded_result();
        try
        {
          // Id is 0 either when the client sent 0 or when the field was absent. Only
          // args.__isset.id tells the two apart.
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

      public void GetDeviceStatus_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        GetDeviceStatus_args args = new GetDeviceStatus_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        GetDeviceStatus_result result = new GetDeviceStatus_result();
        try
        {
          // The status returned here is written as a nested struct. Returning null gives the
          // client MissingResult.
          result.Success = iface_.GetDeviceStatus(args.Serialnumber);
          oprot.WriteMessageBegin(new TMessage("GetDeviceStatus", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("GetDeviceStatus", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void RegisterAsClient_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        RegisterAsClient_args args = new RegisterAsClient_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        RegisterAsClient_result result = new RegisterAsClient_result();
        try
        {
          // PortNo defaults to 0 if the client left it out. The implementation cannot see the
          // difference without checking args.__isset.
          iface_.RegisterAsClient(args.PortNo);
          oprot.WriteMessageBegin(new TMessage("RegisterAsClient", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("RegisterAsClient", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void DeRegisterAsClient_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        DeRegisterAsClient_args args = new DeRegisterAsClient_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        DeRegisterAsClient_result result = new DeRegisterAsClient_result();
        try
        {
          // Called with the decoded port number after the full request has been read.
          iface_.DeRegisterAsClient(args.PortNo);
          oprot.WriteMessageBegin(new TMessage("DeRegisterAsClient", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("DeRegisterAsClient", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void UploadUpdateFile_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        UploadUpdateFile_args args = new UploadUpdateFile_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        UploadUpdateFile_result result = new UploadUpdateFile_result();
        try
        {
          // Data holds the entire uploaded byte array, already read into memory by args.Read
          // before this call.
          result.Success = iface_.UploadUpdateFile(args.Serialnumber, args.Filename, args.Data);
          oprot.WriteMessageBegin(new TMessage("UploadUpdateFile", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("UploadUpdateFile", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void GetFiles_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        GetFiles_args args = new GetFiles_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        GetFiles_result result = new GetFiles_result();
        try
        {
          // Each file name in the returned list is written as a string element. The list count
          // comes from Success.Count.
          result.Success = iface_.GetFiles(args.Serialnumber);
          oprot.WriteMessageBegin(new TMessage("GetFiles", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("GetFiles", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void LoadFile_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        LoadFile_args args = new LoadFile_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        LoadFile_result result = new LoadFile_result();
        try
        {
          // The four strings are passed in their wire order of field IDs 1 to 4. Any the client
          // left out are null.
          result.Success = iface_.LoadFile(args.Serialnumber, args.Filename, args.Project, args.Fileappendix);
          oprot.WriteMessageBegin(new TMessage("LoadFile", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("LoadFile", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void DeleteFile_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        DeleteFile_args args = new DeleteFile_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        DeleteFile_result result = new DeleteFile_result();
        try
        {
          // Runs the deletion with whatever serial number and file name arrived, null included.
          iface_.DeleteFile(args.Serialnumber, args.Filename);
          oprot.WriteMessageBegin(new TMessage("DeleteFile", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("DeleteFile", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void Shutdown_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        Shutdown_args args = new Shutdown_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        Shutdown_result result = new Shutdown_result();
        try
        {
          // The bool is sent back whether true or false, because value-type results are written
          // whenever set.
          result.Success = iface_.Shutdown(args.Force);
          oprot.WriteMessageBegin(new TMessage("Shutdown", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("Shutdown", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void RunMethod_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        RunMethod_args args = new RunMethod_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        RunMethod_result result = new RunMethod_result();
        try
        {
          // Devices is null when the client sent no list and empty when it sent zero elements, so
          // the implementation must handle both.
          iface_.RunMethod(args.Devices);
          oprot.WriteMessageBegin(new TMessage("RunMethod", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("RunMethod", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void RunDataSecureUpdateCommand_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        RunDataSecureUpdateCommand_args args = new RunDataSecureUpdateCommand_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        RunDataSecureUpdateCommand_result result = new RunDataSecureUpdateCommand_result();
        try
        {
          // The implementation's bool is stored in the result, which marks it set so Write always
          // sends it.
          result.Success = iface_.RunDataSecureUpdateCommand(args.Serialnumber);
          oprot.WriteMessageBegin(new TMessage("RunDataSecureUpdateCommand", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("RunDataSecureUpdateCommand", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void RunDataSecureUpdateDateTime_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        RunDataSecureUpdateDateTime_args args = new RunDataSecureUpdateDateTime_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        RunDataSecureUpdateDateTime_result result = new RunDataSecureUpdateDateTime_result();
        try
        {
          // InvalidDateTime is false when the client sent false or left the field out.
          // args.__isset.InvalidDateTime distinguishes the two.
          result.Success = iface_.RunDataSecureUpdateDateTime(args.Serialnumber, args.InvalidDateTime);
          oprot.WriteMessageBegin(new TMessage("RunDataSecureUpdateDateTime", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("RunDataSecureUpdateDateTime", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void RestartDataSecure_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        RestartDataSecure_args args = new RestartDataSecure_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        RestartDataSecure_result result = new RestartDataSecure_result();
        try
        {
          // The reply is written only after this returns, so the client waits for the whole
          // restart call to finish.
          result.Success = iface_.RestartDataSecure(args.Serialnumber);
          oprot.WriteMessageBegin(new TMessage("RestartDataSecure", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("RestartDataSecure", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void SetStatusPar_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        SetStatusPar_args args = new SetStatusPar_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        SetStatusPar_result result = new SetStatusPar_result();
        try
        {
          // Id defaults to 0 if absent from the request.
          iface_.SetStatusPar(args.Id);
          oprot.WriteMessageBegin(new TMessage("SetStatusPar", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("SetStatusPar", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void SetDeviceTemperature_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        SetDeviceTemperature_args args = new SetDeviceTemperature_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        SetDeviceTemperature_result result = new SetDeviceTemperature_result();
        try
        {
          // Newtemp is 0.0 when the client omitted it, since that is the default of a double.
          iface_.SetDeviceTemperature(args.Serialnumber, args.Newtemp);
          oprot.WriteMessageBegin(new TMessage("SetDeviceTemperature", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("SetDeviceTemperature", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void GetStatusPar_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        GetStatusPar_args args = new GetStatusPar_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        GetStatusPar_result result = new GetStatusPar_result();
        try
        {
          // The int returned here is always sent back, 0 included.
          result.Success = iface_.GetStatusPar();
          oprot.WriteMessageBegin(new TMessage("GetStatusPar", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("GetStatusPar", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void RestartDataServer_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        RestartDataServer_args args = new RestartDataServer_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        RestartDataServer_result result = new RestartDataServer_result();
        try
        {
          // Whatever int the implementation returns is passed straight to the client, which
          // returns it unchanged.
          result.Success = iface_.RestartDataServer(args.Serialnumber);
          oprot.WriteMessageBegin(new TMessage("RestartDataServer", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("RestartDataServer", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void GetDriverInfo_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        GetDriverInfo_args args = new GetDriverInfo_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        GetDriverInfo_result result = new GetDriverInfo_result();
        try
        {
          // A null DriverInfo is not serialized, so the client reports MissingResult for that
          // name.
          result.Success = iface_.GetDriverInfo(args.Drivername);
          oprot.WriteMessageBegin(new TMessage("GetDriverInfo", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("GetDriverInfo", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

    }


    [Serializable]
    public partial class ShowGUI_args : TBase
    {
      /// <summary>
      /// Defaults to false, which can be told apart from an explicit false only through
      /// __isset.show.
      /// </summary>
      private bool _show;

      public bool Show
      {
        get
        {
          return _show;
        }
        // Setting the property, even to false, marks the field present so Write will send it.
        // Nothing here clears the flag again.
        set
        {
          __isset.show = true;
          this._show = value;
        }
      }


      /// <summary>
      /// One flag per field, telling Write and ToString which fields to emit. Read sets the flags
      /// indirectly through the property setters.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool show;
      }

      public ShowGUI_args() {
      }

      /// <summary>
      /// Decodes fields in whatever order they arrive until the stop marker. Field 1 with the Bool
      /// type sets Show, and everything else is skipped, so a sender with extra fields still
      /// parses.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        // Paired with the decrement in finally, so the protocol's nesting count stays balanced
        // even when a read throws.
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
            // Dispatch is by numeric field ID, not by name, so renaming the field on either side
            // does not affect the wire.
            switch (field.ID)
            {
              case 1:
                // A field with the right ID but the wrong wire type is skipped, leaving Show at
                // its earlier value and still unset.
                if (field.Type == TType.Bool) {
                  Show = iprot.ReadBool();
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default: 
                // Unknown IDs are skipped whole, including nested structs, lists or strings, so
                // the rest of the struct is still read correctly.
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
      /// Emits only set fields, followed by the stop marker. An args object whose Show was never
      /// assigned goes out as an empty struct.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("ShowGUI_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.show) {
            field.Name = "show";
            field.Type = TType.Bool;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            // Writes the property value, which equals the backing field.
            oprot.WriteBool(Show);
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
      /// Lists only the set fields. After Show = true it yields "ShowGUI_args(Show: True)", and
      /// with nothing set just "ShowGUI_args()".
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("ShowGUI_args(");
        bool __first = true;
        if (__isset.show) {
          // __first is still true for the first set field, so no separator is added. The check
          // matters in structs with several fields.
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Show: ");
          __sb.Append(Show);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class ShowGUI_result : TBase
    {


      /// <summary>
      /// Result of a void method. With no fields, Isset is empty and both Read and Write deal only
      /// with the stop marker.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public ShowGUI_result() {
      }

      /// <summary>
      /// Skips every field it finds, so a reply carrying unexpected fields is consumed without
      /// error.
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

      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          // The struct name is passed to the protocol, but field content and order come only from
          // the writes that follow.
          TStruct struc = new TStruct("ShowGUI_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Only the stop marker is written, which is all the client's recv_ShowGUI expects to
          // read.
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }

      public override string ToString() {
        StringBuilder __sb = new StringBuilder("ShowGUI_result(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class CreateDummyDevice_args : TBase
    {


      /// <summary>
      /// No arguments, so there are no set flags to track.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public CreateDummyDevice_args() {
      }

      /// <summary>
      /// Any fields present are skipped. The loop ends at the stop marker the client always writes.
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
      /// Produces an empty struct, which still has to be sent because the server handler reads an
      /// args struct unconditionally.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("CreateDummyDevice_args");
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
      /// Always yields "CreateDummyDevice_args()".
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("CreateDummyDevice_args(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class CreateDummyDevice_result : TBase
    {


      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public CreateDummyDevice_result() {
      }

      /// <summary>
      /// Reads an empty reply body. Extra fields from a differing peer are skipped rather than
      /// rejected.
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
      /// Writes only the stop marker, the entire body of a void reply.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("CreateDummyDevice_result");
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
        StringBuilder __sb = new StringBuilder("CreateDummyDevice_result(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class AddDeviceTempInfo_args : TBase
    {
      /// <summary>
      /// Serial number sent as field 1. It stays null unless set or read.
      /// </summary>
      private string _serialnumber;
      /// <summary>
      /// Nested struct sent as field 2. Its content is handled by DeviceTempInfo's own Read and
      /// Write.
      /// </summary>
      private DeviceTempInfo _tempinfo;

      public string Serialnumber
      {
        get
        {
          return _serialnumber;
        }
        // Any assignment, null included, marks the field set. Write still skips it while the value
        // is null.
        set
        {
          __isset.serialnumber = true;
          this._serialnumber = value;
        }
      }

      public DeviceTempInfo Tempinfo
      {
        get
        {
          return _tempinfo;
        }
        // The setter stores the reference itself, so later changes to the same DeviceTempInfo
        // object are seen by Write.
        set
        {
          __isset.tempinfo = true;
          this._tempinfo = value;
        }
      }


      /// <summary>
      /// Two flags, one per argument. Both start false in a freshly constructed object.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool serialnumber;
        public bool tempinfo;
      }

      public AddDeviceTempInfo_args() {
      }

      /// <summary>
      /// Decodes field 1 as a string and field 2 as a nested struct, skipping anything else. If
      /// field 1 appears twice, the later value wins.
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
                  // ReadString returns the decoded text, and the setter marks Serialnumber as
                  // present.
                  Serialnumber = iprot.ReadString();
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.Struct) {
                  // A fresh DeviceTempInfo is created and filled from the nested struct, replacing
                  // any earlier value, and its own Read consumes the inner fields.
                  Tempinfo = new DeviceTempInfo();
                  Tempinfo.Read(iprot);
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
          TStruct struc = new TStruct("AddDeviceTempInfo_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Reference fields need both a non-null value and the set flag. Setting Serialnumber =
          // null marks it set, yet it is still omitted here.
          if (Serialnumber != null && __isset.serialnumber) {
            field.Name = "serialnumber";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Serialnumber);
            oprot.WriteFieldEnd();
          }
          // The nested struct is framed by a Struct field header and written through
          // DeviceTempInfo.Write.
          if (Tempinfo != null && __isset.tempinfo) {
            field.Name = "tempinfo";
            field.Type = TType.Struct;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            Tempinfo.Write(oprot);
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
      /// With Serialnumber "A1" and a Tempinfo set, this gives
      /// "AddDeviceTempInfo_args(Serialnumber: A1, Tempinfo: …)", where the second part comes from
      /// DeviceTempInfo's ToString.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("AddDeviceTempInfo_args(");
        bool __first = true;
        if (Serialnumber != null && __isset.serialnumber) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Serialnumber: ");
          __sb.Append(Serialnumber);
        }
        if (Tempinfo != null && __isset.tempinfo) {
          // From the second field on, __first is false and a comma separator is added.
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Tempinfo: ");
          __sb.Append(Tempinfo);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class AddDeviceTempInfo_result : TBase
    {


      /// <summary>
      /// Void result, so there are no flags and no fields.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public AddDeviceTempInfo_result() {
      }

      /// <summary>
      /// Consumes the empty reply body, skipping any unexpected fields.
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
      /// Writes just the stop marker as the acknowledgement body.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("AddDeviceTempInfo_result");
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
        StringBuilder __sb = new StringBuilder("AddDeviceTempInfo_result(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class AddDataSecure_args : TBase
    {
      /// <summary>
      /// The only argument, sent as a nested struct in field 1.
      /// </summary>
      private DataSecureSettings _settings;

      public DataSecureSettings Settings
      {
        get
        {
          return _settings;
        }
        set
        {
          __isset.settings = true;
          this._settings = value;
        }
      }


      /// <summary>
      /// Single flag for Settings. It is set by the setter during Read or by the Client before
      /// sending.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool settings;
      }

      public AddDataSecure_args() {
      }

      /// <summary>
      /// Field 1 must have the Struct wire type. Otherwise it is skipped and Settings stays null.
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
                if (field.Type == TType.Struct) {
                  // A new DataSecureSettings object is allocated for each read, so decoding never
                  // writes into an object the caller already holds.
                  Settings = new DataSecureSettings();
                  Settings.Read(iprot);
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
          TStruct struc = new TStruct("AddDataSecure_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Omitted when null even if flagged set. The server then passes null to AddDataSecure.
          if (Settings != null && __isset.settings) {
            field.Name = "settings";
            field.Type = TType.Struct;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            Settings.Write(oprot);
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
      /// The settings part of the output comes from DataSecureSettings' own ToString.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("AddDataSecure_args(");
        bool __first = true;
        if (Settings != null && __isset.settings) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Settings: ");
          __sb.Append(Settings);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class AddDataSecure_result : TBase
    {


      /// <summary>
      /// No return value, so the reply body is empty.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public AddDataSecure_result() {
      }

      /// <summary>
      /// Reads until the stop marker. Any field present is skipped.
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
      /// The acknowledgement body is just the stop marker.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("AddDataSecure_result");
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
        StringBuilder __sb = new StringBuilder("AddDataSecure_result(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class UpdateFileStruct_args : TBase
    {
      /// <summary>
      /// The name mirrors the wire field name "RootOnly". It defaults to false.
      /// </summary>
      private bool _RootOnly;

      public bool RootOnly
      {
        get
        {
          return _RootOnly;
        }
        set
        {
          // Setting the value marks it present, so Write sends false explicitly instead of
          // omitting it.
          __isset.RootOnly = true;
          this._RootOnly = value;
        }
      }


      /// <summary>
      /// The flag here lets a receiver tell an omitted RootOnly from an explicit false.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool RootOnly;
      }

      public UpdateFileStruct_args() {
      }

      /// <summary>
      /// Only field 1 with the Bool type is accepted. Anything else leaves RootOnly false and
      /// unset.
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
                  RootOnly = iprot.ReadBool();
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
          TStruct struc = new TStruct("UpdateFileStruct_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Value-type field: only the flag is checked, since a bool cannot be null.
          if (__isset.RootOnly) {
            field.Name = "RootOnly";
            field.Type = TType.Bool;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(RootOnly);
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
      /// After RootOnly = false the output is "UpdateFileStruct_args(RootOnly: False)", because
      /// bool formats as True or False.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("UpdateFileStruct_args(");
        bool __first = true;
        if (__isset.RootOnly) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("RootOnly: ");
          __sb.Append(RootOnly);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class UpdateFileStruct_result : TBase
    {


      /// <summary>
      /// Empty reply body for the void call.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public UpdateFileStruct_result() {
      }

      /// <summary>
      /// Skips whatever fields arrive until the stop marker.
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
      /// Writes an empty struct as the acknowledgement.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("UpdateFileStruct_result");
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
        StringBuilder __sb = new StringBuilder("UpdateFileStruct_result(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class RemoveDataSecure_args : TBase
    {
      /// <summary>
      /// Serial number of the entry to remove, sent as field 1.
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


      /// <summary>
      /// Single presence flag for the serial number.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool serialnumber;
      }

      public RemoveDataSecure_args() {
      }

      /// <summary>
      /// A string in field 1 sets Serialnumber. Mismatched types and unknown IDs are skipped.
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
          TStruct struc = new TStruct("RemoveDataSecure_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // A null serial number is not written, so the server sees the field as absent and reads
          // null.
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
      /// Yields "RemoveDataSecure_args()" when no serial number was set, or
      /// "RemoveDataSecure_args(Serialnumber: X)" otherwise.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("RemoveDataSecure_args(");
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
    public partial class RemoveDataSecure_result : TBase
    {


      /// <summary>
      /// Void result, so no fields are tracked.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public RemoveDataSecure_result() {
      }

      /// <summary>
      /// Consumes the empty reply body.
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
      /// Only the stop marker goes out.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("RemoveDataSecure_result");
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
        StringBuilder __sb = new StringBuilder("RemoveDataSecure_result(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class GetDataSecureInfo_args : TBase
    {
      /// <summary>
      /// Serial number to look up, sent as field 1.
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

      public GetDataSecureInfo_args() {
      }

      /// <summary>
      /// Decodes the single string field. Anything else in the struct is skipped.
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
          TStruct struc = new TStruct("GetDataSecureInfo_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Both the value and the flag must be present for the field to be sent.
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
      /// Lists the serial number only when it is non-null and flagged.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("GetDataSecureInfo_args(");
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
    public partial class GetDataSecureInfo_result : TBase
    {
      /// <summary>
      /// Holds the server's answer. It is read back by the Client only when __isset.success is
      /// true.
      /// </summary>
      private DataSecureInfo _success;

      public DataSecureInfo Success
      {
        get
        {
          return _success;
        }
        set
        {
          // The setter marks success even for null. Write's null check is what keeps a null result
          // off the wire.
          __isset.success = true;
          this._success = value;
        }
      }


      /// <summary>
      /// The flag the Client tests to decide between returning Success and throwing MissingResult.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public GetDataSecureInfo_result() {
      }

      /// <summary>
      /// Field 1 as a Struct becomes a new DataSecureInfo. A reply without it leaves success unset.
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
                if (field.Type == TType.Struct) {
                  // A new object is built for every reply, so results from different calls never
                  // share an instance.
                  Success = new DataSecureInfo();
                  Success.Read(iprot);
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
          TStruct struc = new TStruct("GetDataSecureInfo_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Null results are not written. The client then sees no field 1 and raises
          // MissingResult.
          if (Success != null && __isset.success) {
            field.Name = "success";
            field.Type = TType.Struct;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            Success.Write(oprot);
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
      /// Shows the nested result through DataSecureInfo's ToString when present.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("GetDataSecureInfo_result(");
        bool __first = true;
        if (Success != null && __isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class GetDevices_args : TBase
    {


      /// <summary>
      /// GetDevices takes no arguments.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public GetDevices_args() {
      }

      /// <summary>
      /// Reads an empty argument struct, skipping anything unexpected.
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
      /// An empty struct is still sent, because the server reads an args struct before the message
      /// end.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("GetDevices_args");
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
        StringBuilder __sb = new StringBuilder("GetDevices_args(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class GetDevices_result : TBase
    {
      /// <summary>
      /// The device list returned by the server, carried as field 1 of type List.
      /// </summary>
      private List<DeviceInfo> _success;

      public List<DeviceInfo> Success
      {
        get
        {
          return _success;
        }
        set
        {
          __isset.success = true;
          this._success = value;
        }
      }


      /// <summary>
      /// Tells the Client whether a list arrived. An empty list still counts as arrived.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public GetDevices_result() {
      }

      /// <summary>
      /// Accepts field 1 only with the List wire type. A different type is skipped and success
      /// stays unset.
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
                if (field.Type == TType.List) {
                  {
                    // A new list replaces any earlier one, so if field 1 appears twice, only the
                    // later list is kept.
                    Success = new List<DeviceInfo>();
                    // The list header gives the element count, and exactly that many DeviceInfo
                    // structs are read in order. A count of 0 yields an empty list.
                    TList _list0 = iprot.ReadListBegin();
                    for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                    {
                      DeviceInfo _elem2;
                      // Each element gets its own new DeviceInfo, filled by DeviceInfo.Read.
                      _elem2 = new DeviceInfo();
                      _elem2.Read(iprot);
                      Success.Add(_elem2);
                    }
                    // Closes the list before the field end. The order of these calls follows the
                    // protocol's nesting.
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
          TStruct struc = new TStruct("GetDevices_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Sends the list only when it is non-null. An empty list is sent with count 0 and is not
          // treated as missing.
          if (Success != null && __isset.success) {
            field.Name = "success";
            field.Type = TType.List;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            {
              // The element type is declared as Struct and the count as Success.Count. Every
              // element must be non-null, since each is written through its own Write.
              oprot.WriteListBegin(new TList(TType.Struct, Success.Count));
              foreach (DeviceInfo _iter3 in Success)
              {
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
      /// Appending a List uses List's own ToString, which gives its type name rather than the
      /// devices it holds.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("GetDevices_result(");
        bool __first = true;
        if (Success != null && __isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class GetAllDevices_args : TBase
    {


      /// <summary>
      /// GetAllDevices takes no arguments.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public GetAllDevices_args() {
      }

      /// <summary>
      /// Skips any fields until the stop marker.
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
      /// Writes an empty argument struct.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("GetAllDevices_args");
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
        StringBuilder __sb = new StringBuilder("GetAllDevices_args(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class GetAllDevices_result : TBase
    {
      /// <summary>
      /// The full device list from the server, encoded exactly like GetDevices_result.
      /// </summary>
      private List<DeviceInfo> _success;

      public List<DeviceInfo> Success
      {
        get
        {
          return _success;
        }
        set
        {
          __isset.success = true;
          this._success = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public GetAllDevices_result() {
      }

      /// <summary>
      /// Same decoding as GetDevices_result: a List in field 1 becomes the result, and anything
      /// else is skipped.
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
                if (field.Type == TType.List) {
                  {
                    Success = new List<DeviceInfo>();
                    // The element count from the list header controls the loop. With 3 elements,
                    // three DeviceInfo structs are read before ReadListEnd.
                    TList _list4 = iprot.ReadListBegin();
                    for( int _i5 = 0; _i5 < _list4.Count; ++_i5)
                    {
                      DeviceInfo _elem6;
                      _elem6 = new DeviceInfo();
                      _elem6.Read(iprot);
                      Success.Add(_elem6);
                    }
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
          TStruct struc = new TStruct("GetAllDevices_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // A null list is omitted and the client raises MissingResult, while an empty one is
          // written with count 0.
          if (Success != null && __isset.success) {
            field.Name = "success";
            field.Type = TType.List;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            {
              oprot.WriteListBegin(new TList(TType.Struct, Success.Count));
              foreach (DeviceInfo _iter7 in Success)
              {
                _iter7.Write(oprot);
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
      /// Like the other list results, the output shows the list's type name, not its elements.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("GetAllDevices_result(");
        bool __first = true;
        if (Success != null && __isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class GetMeasurementPath_args : TBase
    {


      /// <summary>
      /// No arguments.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public GetMeasurementPath_args() {
      }

      /// <summary>
      /// Reads an empty struct.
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
      /// Empty argument struct on the wire.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("GetMeasurementPath_args");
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
        StringBuilder __sb = new StringBuilder("GetMeasurementPath_args(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class GetMeasurementPath_result : TBase
    {
      /// <summary>
      /// The path string returned by the server, sent as field 1.
      /// </summary>
      private string _success;

      public string Success
      {
        get
        {
          return _success;
        }
        set
        {
          __isset.success = true;
          this._success = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public GetMeasurementPath_result() {
      }

      /// <summary>
      /// A string in field 1 becomes Success. A missing or mistyped field leaves it unset.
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
                  Success = iprot.ReadString();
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
          TStruct struc = new TStruct("GetMeasurementPath_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // An empty string is non-null and therefore sent. Only null is left out.
          if (Success != null && __isset.success) {
            field.Name = "success";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Success);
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
      /// With Success "data" the output is "GetMeasurementPath_result(Success: data)".
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("GetMeasurementPath_result(");
        bool __first = true;
        if (Success != null && __isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class SetDeviceStatus_args : TBase
    {
      /// <summary>
      /// Serial number of the device whose status is being set, field 1.
      /// </summary>
      private string _serialnumber;
      /// <summary>
      /// New status, sent as the nested struct in field 2.
      /// </summary>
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


      /// <summary>
      /// One flag per argument, both false until assigned.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool serialnumber;
        public bool status;
      }

      public SetDeviceStatus_args() {
      }

      /// <summary>
      /// Decodes the string in field 1 and the nested DeviceStatus in field 2, in whichever order
      /// they arrive.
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
                  Serialnumber = iprot.ReadString();
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.Struct) {
                  // A fresh DeviceStatus receives the decoded nested fields, so any earlier Status
                  // object is left untouched.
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
          // The status struct is written only when non-null and flagged. Its content comes from
          // DeviceStatus.Write.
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

      /// <summary>
      /// Both parts appear, comma-separated, when both are set. The status text comes from
      /// DeviceStatus' ToString.
      /// </summary>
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
      /// Void result, no fields.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public SetDeviceStatus_result() {
      }

      /// <summary>
      /// Consumes the empty acknowledgement.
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
      /// Writes only the stop marker.
      /// </summary>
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
    public partial class MeasurementAdded_args : TBase
    {
      /// <summary>
      /// Serial number of the device, field 1.
      /// </summary>
      private string _serialnumber;
      /// <summary>
      /// Name of the added measurement file, field 2.
      /// </summary>
      private string _filename;
      /// <summary>
      /// Numeric id sent as field 3, an I32. It defaults to 0.
      /// </summary>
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
        set
        {
          __isset.id = true;
          this._id = value;
        }
      }


      /// <summary>
      /// Three flags. Id's flag is the only way to tell an absent id from an explicit 0.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool serialnumber;
        public bool filename;
        public bool id;
      }

      public MeasurementAdded_args() {
      }

      /// <summary>
      /// Decodes two strings and one I32 by field ID. Each is accepted only with its expected wire
      /// type.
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
                if (field.Type == TType.I32) {
                  // ReadI32 fills the int. The setter marks it present even when the value is 0.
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
          // Value-type field: only the set flag decides, so Id = 0 is sent once assigned.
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

      /// <summary>
      /// With Serialnumber "S1", Filename "a.dat" and Id 7 this gives
      /// "MeasurementAdded_args(Serialnumber: S1, Filename: a.dat, Id: 7)".
      /// </summary>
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
        // Id is listed whenever its flag is set, without a null check, since an int cannot be
        // null.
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
      /// Void result, no fields.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public MeasurementAdded_result() {
      }

      /// <summary>
      /// Reads an empty reply body.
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
      /// The reply body for this void call is just the stop marker.
      /// </summary>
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
    public partial class GetDeviceStatus_args : TBase
    {
      /// <summary>
      /// Serial number whose status is requested, field 1.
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

      public GetDeviceStatus_args() {
      }

      /// <summary>
      /// Only a String-typed field 1 is accepted.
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
          TStruct struc = new TStruct("GetDeviceStatus_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Left out when null. The server then looks up a null serial number.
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
      /// Shows the serial number only when present.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("GetDeviceStatus_args(");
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
    public partial class GetDeviceStatus_result : TBase
    {
      /// <summary>
      /// Status struct returned by the server in field 1.
      /// </summary>
      private DeviceStatus _success;

      public DeviceStatus Success
      {
        get
        {
          return _success;
        }
        set
        {
          __isset.success = true;
          this._success = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public GetDeviceStatus_result() {
      }

      /// <summary>
      /// A Struct in field 1 is decoded into a new DeviceStatus, and anything else is skipped.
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
                if (field.Type == TType.Struct) {
                  Success = new DeviceStatus();
                  Success.Read(iprot);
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
          TStruct struc = new TStruct("GetDeviceStatus_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // A null status is not written, which the client reports as MissingResult.
          if (Success != null && __isset.success) {
            field.Name = "success";
            field.Type = TType.Struct;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            Success.Write(oprot);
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
      /// The nested status text comes from DeviceStatus' ToString.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("GetDeviceStatus_result(");
        bool __first = true;
        if (Success != null && __isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class RegisterAsClient_args : TBase
    {
      /// <summary>
      /// Port number as a 32-bit int, field 1.
      /// </summary>
      private int _portNo;

      public int PortNo
      {
        get
        {
          return _portNo;
        }
        set
        {
          __isset.portNo = true;
          this._portNo = value;
        }
      }


      /// <summary>
      /// The flag separates an omitted port from a port of 0.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool portNo;
      }

      public RegisterAsClient_args() {
      }

      /// <summary>
      /// Accepts field 1 only as I32. A different type leaves PortNo at 0 and unset.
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
                  PortNo = iprot.ReadI32();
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
          TStruct struc = new TStruct("RegisterAsClient_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Written whenever flagged, since an int cannot be null.
          if (__isset.portNo) {
            field.Name = "portNo";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(PortNo);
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
      /// After PortNo = 9090 this gives "RegisterAsClient_args(PortNo: 9090)".
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("RegisterAsClient_args(");
        bool __first = true;
        if (__isset.portNo) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("PortNo: ");
          __sb.Append(PortNo);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class RegisterAsClient_result : TBase
    {


      /// <summary>
      /// Void result, no fields.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public RegisterAsClient_result() {
      }

      /// <summary>
      /// Consumes the empty acknowledgement body.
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
      /// Sends only the stop marker.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("RegisterAsClient_result");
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
        StringBuilder __sb = new StringBuilder("RegisterAsClient_result(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class DeRegisterAsClient_args : TBase
    {
      /// <summary>
      /// Port number to deregister, same encoding as in RegisterAsClient_args.
      /// </summary>
      private int _portNo;

      public int PortNo
      {
        get
        {
          return _portNo;
        }
        set
        {
          __isset.portNo = true;
          this._portNo = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool portNo;
      }

      public DeRegisterAsClient_args() {
      }

      /// <summary>
      /// Decodes field 1 as an I32 and skips everything else.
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
                  PortNo = iprot.ReadI32();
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
          TStruct struc = new TStruct("DeRegisterAsClient_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Sent whenever the flag is set, including for port 0.
          if (__isset.portNo) {
            field.Name = "portNo";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(PortNo);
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
      /// Lists PortNo only after it has been assigned or read.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("DeRegisterAsClient_args(");
        bool __first = true;
        if (__isset.portNo) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("PortNo: ");
          __sb.Append(PortNo);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class DeRegisterAsClient_result : TBase
    {


      /// <summary>
      /// No return value.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public DeRegisterAsClient_result() {
      }

      /// <summary>
      /// Reads until the stop marker, ignoring content.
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
      /// Empty acknowledgement body.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("DeRegisterAsClient_result");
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
        StringBuilder __sb = new StringBuilder("DeRegisterAsClient_result(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class UploadUpdateFile_args : TBase
    {
      /// <summary>
      /// Target serial number, field 1.
      /// </summary>
      private string _serialnumber;
      /// <summary>
      /// File name, field 2.
      /// </summary>
      private string _filename;
      /// <summary>
      /// File contents as raw bytes, field 3.
      /// </summary>
      private byte[] _data;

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

      public byte[] Data
      {
        get
        {
          return _data;
        }
        set
        {
          __isset.data = true;
          this._data = value;
        }
      }


      /// <summary>
      /// One flag per argument. The byte array also needs a non-null value to be written.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool serialnumber;
        public bool filename;
        public bool data;
      }

      public UploadUpdateFile_args() {
      }

      /// <summary>
      /// Decodes two strings and one binary field. Binary data uses the same wire type as strings.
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
                if (field.Type == TType.String) {
                  // ReadBinary returns the raw bytes with no text decoding, so arbitrary file
                  // contents arrive intact.
                  Data = iprot.ReadBinary();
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
          TStruct struc = new TStruct("UploadUpdateFile_args");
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
          // The field is declared with the String wire type but written with WriteBinary, which
          // sends the bytes without text encoding.
          if (Data != null && __isset.data) {
            field.Name = "data";
            field.Type = TType.String;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            oprot.WriteBinary(Data);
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
        StringBuilder __sb = new StringBuilder("UploadUpdateFile_args(");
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
        // Appending a byte[] gives its type name, "System.Byte[]", so this output never shows the
        // file's bytes.
        if (Data != null && __isset.data) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Data: ");
          __sb.Append(Data);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class UploadUpdateFile_result : TBase
    {
      /// <summary>
      /// The server's bool answer. It defaults to false.
      /// </summary>
      private bool _success;

      public bool Success
      {
        get
        {
          return _success;
        }
        set
        {
          __isset.success = true;
          this._success = value;
        }
      }


      /// <summary>
      /// Set whenever a value is assigned or read, which the Client needs before it will return the
      /// bool.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public UploadUpdateFile_result() {
      }

      /// <summary>
      /// Field 1 must be Bool. Otherwise success stays unset and the Client throws MissingResult.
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
                  Success = iprot.ReadBool();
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
          TStruct struc = new TStruct("UploadUpdateFile_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // A bool result is written whenever set, so false is transmitted like true.
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.Bool;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Success);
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
      /// With Success false the output is "UploadUpdateFile_result(Success: False)".
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("UploadUpdateFile_result(");
        bool __first = true;
        if (__isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class GetFiles_args : TBase
    {
      /// <summary>
      /// Serial number whose files are listed, field 1.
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

      public GetFiles_args() {
      }

      /// <summary>
      /// Decodes the serial number string from field 1.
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
          TStruct struc = new TStruct("GetFiles_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Not written when null.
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
      /// Shows the serial number when present.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("GetFiles_args(");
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
    public partial class GetFiles_result : TBase
    {
      /// <summary>
      /// File names returned by the server, a list of strings in field 1.
      /// </summary>
      private List<string> _success;

      public List<string> Success
      {
        get
        {
          return _success;
        }
        set
        {
          __isset.success = true;
          this._success = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public GetFiles_result() {
      }

      /// <summary>
      /// A List in field 1 becomes Success. Each element is read as a string.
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
                if (field.Type == TType.List) {
                  {
                    // A new list is created per read, so a repeated field 1 replaces the earlier
                    // one.
                    Success = new List<string>();
                    TList _list8 = iprot.ReadListBegin();
                    // Loops exactly as many times as the list header says. For count 0 it reads
                    // nothing and leaves an empty list.
                    for( int _i9 = 0; _i9 < _list8.Count; ++_i9)
                    {
                      string _elem10;
                      _elem10 = iprot.ReadString();
                      Success.Add(_elem10);
                    }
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
          TStruct struc = new TStruct("GetFiles_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // An empty list is still written, with count 0. A null list is omitted and the client
          // raises MissingResult.
          if (Success != null && __isset.success) {
            field.Name = "success";
            field.Type = TType.List;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            {
              // The element type is declared as String and the count as Success.Count before the
              // names are written.
              oprot.WriteListBegin(new TList(TType.String, Success.Count));
              foreach (string _iter11 in Success)
              {
                oprot.WriteString(_iter11);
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
      /// The list part shows List's type name, not the file names.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("GetFiles_result(");
        bool __first = true;
        if (Success != null && __isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class LoadFile_args : TBase
    {
      /// <summary>
      /// Serial number, field 1.
      /// </summary>
      private string _serialnumber;
      /// <summary>
      /// File name, field 2.
      /// </summary>
      private string _filename;
      /// <summary>
      /// Project string, field 3.
      /// </summary>
      private string _project;
      /// <summary>
      /// Field 4. Its value is passed through unchanged.
      /// </summary>
      private string _fileappendix;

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

      public string Project
      {
        get
        {
          return _project;
        }
        set
        {
          __isset.project = true;
          this._project = value;
        }
      }

      public string Fileappendix
      {
        get
        {
          return _fileappendix;
        }
        set
        {
          __isset.fileappendix = true;
          this._fileappendix = value;
        }
      }


      /// <summary>
      /// Four independent flags. Any subset of the arguments can be present on the wire.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool serialnumber;
        public bool filename;
        public bool project;
        public bool fileappendix;
      }

      public LoadFile_args() {
      }

      /// <summary>
      /// Decodes up to four String fields by ID 1 to 4. The order on the wire does not matter.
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
                if (field.Type == TType.String) {
                  Project = iprot.ReadString();
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 4:
                if (field.Type == TType.String) {
                  Fileappendix = iprot.ReadString();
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
          TStruct struc = new TStruct("LoadFile_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Each of the four strings is written only when non-null and flagged, so a partly filled
          // args object sends only some fields.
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
          if (Project != null && __isset.project) {
            field.Name = "project";
            field.Type = TType.String;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Project);
            oprot.WriteFieldEnd();
          }
          if (Fileappendix != null && __isset.fileappendix) {
            field.Name = "fileappendix";
            field.Type = TType.String;
            field.ID = 4;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Fileappendix);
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
      /// With only Serialnumber "S1" and Filename "f" set, the output is
      /// "LoadFile_args(Serialnumber: S1, Filename: f)".
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("LoadFile_args(");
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
        if (Project != null && __isset.project) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Project: ");
          __sb.Append(Project);
        }
        if (Fileappendix != null && __isset.fileappendix) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Fileappendix: ");
          __sb.Append(Fileappendix);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class LoadFile_result : TBase
    {
      /// <summary>
      /// Device information returned by the server for the loaded file.
      /// </summary>
      private DeviceInfo _success;

      public DeviceInfo Success
      {
        get
        {
          return _success;
        }
        set
        {
          __isset.success = true;
          this._success = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public LoadFile_result() {
      }

      /// <summary>
      /// A Struct in field 1 is decoded into a new DeviceInfo.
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
                if (field.Type == TType.Struct) {
                  Success = new DeviceInfo();
                  Success.Read(iprot);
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
          TStruct struc = new TStruct("LoadFile_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // A null DeviceInfo is omitted, and the client then throws MissingResult.
          if (Success != null && __isset.success) {
            field.Name = "success";
            field.Type = TType.Struct;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            Success.Write(oprot);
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
      /// The nested part is produced by DeviceInfo's ToString.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("LoadFile_result(");
        bool __first = true;
        if (Success != null && __isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class DeleteFile_args : TBase
    {
      /// <summary>
      /// Serial number, field 1.
      /// </summary>
      private string _serialnumber;
      /// <summary>
      /// Name of the file to delete, field 2.
      /// </summary>
      private string _filename;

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


      /// <summary>
      /// Two flags. Either argument can be missing independently.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool serialnumber;
        public bool filename;
      }

      public DeleteFile_args() {
      }

      /// <summary>
      /// Decodes both strings by ID, skipping mismatched types and unknown IDs.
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
          TStruct struc = new TStruct("DeleteFile_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Serial number and file name are each written only when non-null.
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
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }

      /// <summary>
      /// Shows whichever of the two strings are set, comma-separated when both are.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("DeleteFile_args(");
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
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class DeleteFile_result : TBase
    {


      /// <summary>
      /// Void result.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public DeleteFile_result() {
      }

      /// <summary>
      /// Consumes the empty reply.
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
      /// The acknowledgement has no fields.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("DeleteFile_result");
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
        StringBuilder __sb = new StringBuilder("DeleteFile_result(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class Shutdown_args : TBase
    {
      /// <summary>
      /// The force flag. It defaults to false.
      /// </summary>
      private bool _force;

      public bool Force
      {
        get
        {
          return _force;
        }
        set
        {
          __isset.force = true;
          this._force = value;
        }
      }


      /// <summary>
      /// Lets the server see whether force was sent at all.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool force;
      }

      public Shutdown_args() {
      }

      /// <summary>
      /// Accepts field 1 only as Bool.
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
                  Force = iprot.ReadBool();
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
          TStruct struc = new TStruct("Shutdown_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Sent whenever flagged, so false is transmitted explicitly.
          if (__isset.force) {
            field.Name = "force";
            field.Type = TType.Bool;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Force);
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
      /// After Force = true this yields "Shutdown_args(Force: True)".
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("Shutdown_args(");
        bool __first = true;
        if (__isset.force) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Force: ");
          __sb.Append(Force);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class Shutdown_result : TBase
    {
      /// <summary>
      /// The server's bool answer to the shutdown request.
      /// </summary>
      private bool _success;

      public bool Success
      {
        get
        {
          return _success;
        }
        set
        {
          __isset.success = true;
          this._success = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public Shutdown_result() {
      }

      /// <summary>
      /// Reads field 1 as Bool into Success and marks it set.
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
                  Success = iprot.ReadBool();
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
          TStruct struc = new TStruct("Shutdown_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Written whenever set, so the client receives false as an answer, not as a missing
          // result.
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.Bool;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Success);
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
      /// Shows the answer as True or False when set.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("Shutdown_result(");
        bool __first = true;
        if (__isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class RunMethod_args : TBase
    {
      /// <summary>
      /// List of device strings, field 1. The name mirrors the wire field name "Devices".
      /// </summary>
      private List<string> _Devices;

      public List<string> Devices
      {
        get
        {
          return _Devices;
        }
        set
        {
          __isset.Devices = true;
          this._Devices = value;
        }
      }


      /// <summary>
      /// Presence flag for the list. It is set even when an empty list is assigned.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool Devices;
      }

      public RunMethod_args() {
      }

      /// <summary>
      /// A List in field 1 becomes Devices, with each element read as a string.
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
                if (field.Type == TType.List) {
                  {
                    // A fresh list per read, so duplicate fields keep only the last list.
                    Devices = new List<string>();
                    TList _list12 = iprot.ReadListBegin();
                    // Reads exactly the element count given in the list header.
                    for( int _i13 = 0; _i13 < _list12.Count; ++_i13)
                    {
                      string _elem14;
                      _elem14 = iprot.ReadString();
                      Devices.Add(_elem14);
                    }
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
          TStruct struc = new TStruct("RunMethod_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // A null list is not sent. An empty list is sent with count 0.
          if (Devices != null && __isset.Devices) {
            field.Name = "Devices";
            field.Type = TType.List;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            {
              // The element type is declared as String and the count as Devices.Count. The server
              // reads back exactly that many entries.
              oprot.WriteListBegin(new TList(TType.String, Devices.Count));
              foreach (string _iter15 in Devices)
              {
                oprot.WriteString(_iter15);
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
      /// Shows the list's type name, not the device strings.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("RunMethod_args(");
        bool __first = true;
        if (Devices != null && __isset.Devices) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Devices: ");
          __sb.Append(Devices);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class RunMethod_result : TBase
    {


      /// <summary>
      /// Void result.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public RunMethod_result() {
      }

      /// <summary>
      /// Reads an empty reply body.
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
      /// Only the stop marker is written.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("RunMethod_result");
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
        StringBuilder __sb = new StringBuilder("RunMethod_result(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class RunDataSecureUpdateCommand_args : TBase
    {
      /// <summary>
      /// Serial number, field 1.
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

      public RunDataSecureUpdateCommand_args() {
      }

      /// <summary>
      /// Decodes field 1 as a string.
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
          TStruct struc = new TStruct("RunDataSecureUpdateCommand_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Left out when null.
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
      /// Shows the serial number when present.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("RunDataSecureUpdateCommand_args(");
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
    public partial class RunDataSecureUpdateCommand_result : TBase
    {
      /// <summary>
      /// The server's bool answer.
      /// </summary>
      private bool _success;

      public bool Success
      {
        get
        {
          return _success;
        }
        set
        {
          __isset.success = true;
          this._success = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public RunDataSecureUpdateCommand_result() {
      }

      /// <summary>
      /// Reads a Bool in field 1 and skips anything else.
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
                  Success = iprot.ReadBool();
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
          TStruct struc = new TStruct("RunDataSecureUpdateCommand_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Written whenever set, so false reaches the client.
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.Bool;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Success);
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
      /// Prints the bool result when set.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("RunDataSecureUpdateCommand_result(");
        bool __first = true;
        if (__isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class RunDataSecureUpdateDateTime_args : TBase
    {
      /// <summary>
      /// Serial number, field 1.
      /// </summary>
      private string _serialnumber;
      /// <summary>
      /// Bool sent as field 2. It defaults to false.
      /// </summary>
      private bool _InvalidDateTime;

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

      public bool InvalidDateTime
      {
        get
        {
          return _InvalidDateTime;
        }
        set
        {
          __isset.InvalidDateTime = true;
          this._InvalidDateTime = value;
        }
      }


      /// <summary>
      /// Flags for both arguments. InvalidDateTime's flag separates absent from false.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool serialnumber;
        public bool InvalidDateTime;
      }

      public RunDataSecureUpdateDateTime_args() {
      }

      /// <summary>
      /// Decodes a String in field 1 and a Bool in field 2, in any order.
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
                  Serialnumber = iprot.ReadString();
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.Bool) {
                  InvalidDateTime = iprot.ReadBool();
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
          TStruct struc = new TStruct("RunDataSecureUpdateDateTime_args");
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
          // The bool is written whenever its flag is set, independent of Serialnumber.
          if (__isset.InvalidDateTime) {
            field.Name = "InvalidDateTime";
            field.Type = TType.Bool;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(InvalidDateTime);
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
      /// With Serialnumber "S1" and InvalidDateTime true this gives
      /// "RunDataSecureUpdateDateTime_args(Serialnumber: S1, InvalidDateTime: True)".
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("RunDataSecureUpdateDateTime_args(");
        bool __first = true;
        if (Serialnumber != null && __isset.serialnumber) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Serialnumber: ");
          __sb.Append(Serialnumber);
        }
        if (__isset.InvalidDateTime) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("InvalidDateTime: ");
          __sb.Append(InvalidDateTime);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class RunDataSecureUpdateDateTime_result : TBase
    {
      /// <summary>
      /// The server's bool answer.
      /// </summary>
      private bool _success;

      public bool Success
      {
        get
        {
          return _success;
        }
        set
        {
          __isset.success = true;
          this._success = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public RunDataSecureUpdateDateTime_result() {
      }

      /// <summary>
      /// Field 1 as Bool sets Success. A missing field makes the Client throw MissingResult.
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
                  Success = iprot.ReadBool();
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
          TStruct struc = new TStruct("RunDataSecureUpdateDateTime_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Sent whenever set, true or false.
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.Bool;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Success);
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
      /// Shows the result when set.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("RunDataSecureUpdateDateTime_result(");
        bool __first = true;
        if (__isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class RestartDataSecure_args : TBase
    {
      /// <summary>
      /// Serial number, field 1.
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

      public RestartDataSecure_args() {
      }

      /// <summary>
      /// Decodes the single string argument.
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
          TStruct struc = new TStruct("RestartDataSecure_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Not written when null.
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
      /// Prints the serial number when present.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("RestartDataSecure_args(");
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
    public partial class RestartDataSecure_result : TBase
    {
      /// <summary>
      /// The server's bool answer to the restart request.
      /// </summary>
      private bool _success;

      public bool Success
      {
        get
        {
          return _success;
        }
        set
        {
          __isset.success = true;
          this._success = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public RestartDataSecure_result() {
      }

      /// <summary>
      /// Reads a Bool in field 1 into Success.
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
                  Success = iprot.ReadBool();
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
          TStruct struc = new TStruct("RestartDataSecure_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // False is written like true once set.
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.Bool;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Success);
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
      /// Shows the result as True or False.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("RestartDataSecure_result(");
        bool __first = true;
        if (__isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class SetStatusPar_args : TBase
    {
      /// <summary>
      /// Int argument, field 1. It defaults to 0.
      /// </summary>
      private int _id;

      public int Id
      {
        get
        {
          return _id;
        }
        set
        {
          __isset.id = true;
          this._id = value;
        }
      }


      /// <summary>
      /// The flag distinguishes an omitted id from 0.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool id;
      }

      public SetStatusPar_args() {
      }

      /// <summary>
      /// Accepts field 1 only as I32.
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
          TStruct struc = new TStruct("SetStatusPar_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Written whenever flagged, 0 included.
          if (__isset.id) {
            field.Name = "id";
            field.Type = TType.I32;
            field.ID = 1;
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

      /// <summary>
      /// After Id = 3 this gives "SetStatusPar_args(Id: 3)".
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("SetStatusPar_args(");
        bool __first = true;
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
    public partial class SetStatusPar_result : TBase
    {


      /// <summary>
      /// Void result.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public SetStatusPar_result() {
      }

      /// <summary>
      /// Consumes the empty acknowledgement.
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
      /// Writes only the stop marker.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("SetStatusPar_result");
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
        StringBuilder __sb = new StringBuilder("SetStatusPar_result(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class SetDeviceTemperature_args : TBase
    {
      /// <summary>
      /// Serial number, field 1.
      /// </summary>
      private string _serialnumber;
      /// <summary>
      /// New temperature as a double, field 2.
      /// </summary>
      private double _newtemp;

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

      public double Newtemp
      {
        get
        {
          return _newtemp;
        }
        set
        {
          __isset.newtemp = true;
          this._newtemp = value;
        }
      }


      /// <summary>
      /// The flag on newtemp tells an absent value from 0.0.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool serialnumber;
        public bool newtemp;
      }

      public SetDeviceTemperature_args() {
      }

      /// <summary>
      /// Decodes a String in field 1 and a Double in field 2.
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
                  Serialnumber = iprot.ReadString();
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.Double) {
                  // ReadDouble returns the full 8-byte value, so no precision is lost in transit.
                  Newtemp = iprot.ReadDouble();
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
          TStruct struc = new TStruct("SetDeviceTemperature_args");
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
          // A double cannot be null, so only the flag decides whether it is sent.
          if (__isset.newtemp) {
            field.Name = "newtemp";
            field.Type = TType.Double;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteDouble(Newtemp);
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
      /// Newtemp is formatted with the current culture, so 21.5 may print as "21,5" on systems
      /// whose decimal separator is a comma.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("SetDeviceTemperature_args(");
        bool __first = true;
        if (Serialnumber != null && __isset.serialnumber) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Serialnumber: ");
          __sb.Append(Serialnumber);
        }
        if (__isset.newtemp) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Newtemp: ");
          __sb.Append(Newtemp);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class SetDeviceTemperature_result : TBase
    {


      /// <summary>
      /// Void result.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public SetDeviceTemperature_result() {
      }

      /// <summary>
      /// Reads an empty reply.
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
      /// The reply body is just the stop marker.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("SetDeviceTemperature_result");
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
        StringBuilder __sb = new StringBuilder("SetDeviceTemperature_result(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class GetStatusPar_args : TBase
    {


      /// <summary>
      /// GetStatusPar takes no arguments.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public GetStatusPar_args() {
      }

      /// <summary>
      /// Skips any fields until the stop marker.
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
      /// Writes an empty argument struct.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("GetStatusPar_args");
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
        StringBuilder __sb = new StringBuilder("GetStatusPar_args(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class GetStatusPar_result : TBase
    {
      /// <summary>
      /// The server's int answer. It defaults to 0.
      /// </summary>
      private int _success;

      public int Success
      {
        get
        {
          return _success;
        }
        set
        {
          __isset.success = true;
          this._success = value;
        }
      }


      /// <summary>
      /// The flag tells the Client whether a value arrived, since 0 alone cannot show that.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public GetStatusPar_result() {
      }

      /// <summary>
      /// Reads field 1 as I32. Any other type leaves the result unset.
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
                  Success = iprot.ReadI32();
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
          TStruct struc = new TStruct("GetStatusPar_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Written whenever set, so 0 is sent as a real value.
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(Success);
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
      /// After Success = 5 this gives "GetStatusPar_result(Success: 5)".
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("GetStatusPar_result(");
        bool __first = true;
        if (__isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class RestartDataServer_args : TBase
    {
      /// <summary>
      /// Serial number, field 1.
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

      public RestartDataServer_args() {
      }

      /// <summary>
      /// Decodes the single string argument.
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
          TStruct struc = new TStruct("RestartDataServer_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Left out when null. The server then receives null.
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
      /// Shows the serial number when present.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("RestartDataServer_args(");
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
    public partial class RestartDataServer_result : TBase
    {
      /// <summary>
      /// The server's int result, returned unchanged by the Client.
      /// </summary>
      private int _success;

      public int Success
      {
        get
        {
          return _success;
        }
        set
        {
          __isset.success = true;
          this._success = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public RestartDataServer_result() {
      }

      /// <summary>
      /// Reads a single I32 in field 1.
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
                  Success = iprot.ReadI32();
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
          TStruct struc = new TStruct("RestartDataServer_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Written whenever set, regardless of its value.
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(Success);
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
      /// Prints the int result when set.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("RestartDataServer_result(");
        bool __first = true;
        if (__isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class GetDriverInfo_args : TBase
    {
      /// <summary>
      /// Name of the driver to look up, field 1.
      /// </summary>
      private string _drivername;

      public string Drivername
      {
        get
        {
          return _drivername;
        }
        set
        {
          __isset.drivername = true;
          this._drivername = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool drivername;
      }

      public GetDriverInfo_args() {
      }

      /// <summary>
      /// Decodes the driver name from a String field 1.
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
                  Drivername = iprot.ReadString();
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
          TStruct struc = new TStruct("GetDriverInfo_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Not written when null. The server then looks up a null name.
          if (Drivername != null && __isset.drivername) {
            field.Name = "drivername";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Drivername);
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
      /// Shows the driver name when present.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("GetDriverInfo_args(");
        bool __first = true;
        if (Drivername != null && __isset.drivername) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Drivername: ");
          __sb.Append(Drivername);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class GetDriverInfo_result : TBase
    {
      /// <summary>
      /// Driver information returned by the server, a nested struct in field 1.
      /// </summary>
      private DriverInfo _success;

      public DriverInfo Success
      {
        get
        {
          return _success;
        }
        set
        {
          __isset.success = true;
          this._success = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public GetDriverInfo_result() {
      }

      /// <summary>
      /// A Struct in field 1 is decoded into a new DriverInfo, and anything else is skipped.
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
                if (field.Type == TType.Struct) {
                  Success = new DriverInfo();
                  Success.Read(iprot);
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
          TStruct struc = new TStruct("GetDriverInfo_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // A null DriverInfo is omitted, which the client reports as MissingResult.
          if (Success != null && __isset.success) {
            field.Name = "success";
            field.Type = TType.Struct;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            Success.Write(oprot);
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
      /// The nested part comes from DriverInfo's ToString.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("GetDriverInfo_result(");
        bool __first = true;
        if (Success != null && __isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

  }
}
