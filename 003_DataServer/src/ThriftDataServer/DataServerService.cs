/*
 * Implements a blocking remote-call protocol over Apache Thrift. The nested Client turns each call
 * into one request message and waits for one reply, and the nested Processor reads requests,
 * dispatches them by method name to an ISync implementation and writes the replies. Every call has
 * a pair of argument and result structs that serialize themselves field by field, writing only
 * fields marked as set and skipping unknown ones when reading. Client and Processor depend on the
 * same method-name strings and field ids, so a rename or renumbering must change both sides
 * together.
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
  public partial class DataServerService {
    /// <summary>
    /// Operations the Processor dispatches to and the Client implements. A server implementation
    /// must tolerate arguments that arrived unset, which reach it as null references, false or 0,
    /// because the argument structs never reject a missing field.
    /// </summary>
    public interface ISync {
      RESULT SetDataSecureSettings(DataSecureDeviceSettings settings);
      void AddDeviceTempLogInfo(DeviceTempLogInfo temploginfo);
      RESULT SetUSBDeviceSettings(USBDeviceSettings settings);
      RESULT ExecuteUSBDeviceCommand(string command);
      RESULT PreConnect();
      RESULT Connect();
      RESULT ConnectTest(bool measuredFloats);
      RESULT Disconnect(DisconnectOptions option);
      long GetAvailableBytes();
      Packet ReadPacket();
      Packet ReadSuperPacket();
      RESULT WritePacket(Packet p);
      RESULT WriteChar(sbyte character, bool checkbusy);
      RESULT LoadFile(string filename);
      RESULT DeleteFile(string filename);
      RESULT UploadFile(string filename, byte[] data);
      DeviceRecord GetDeviceRecord();
      DeviceSettings GetDeviceSettings();
      CalibrationData GetCalibrationData();
      RESULT SetCalibrationData(CalibrationData data, bool ApplyToDevice);
      RESULT RunMethod();
      RESULT SetDeviceDisplaySerial(string displaySerial);
      RESULT RunRecovery();
      RESULT SetFileAppendix(string Appendix);
      RESULT SetMeasProject(string Project);
    }

    /// <summary>
    /// Adds no members to ISync. Client implements this type, so a Client can be passed anywhere an
    /// ISync is expected.
    /// </summary>
    public interface Iface : ISync {
    }

    /// <summary>
    /// Synchronous proxy: each interface method writes one request on oprot_, flushes it, then
    /// blocks reading exactly one reply from iprot_. Nothing here takes a lock, so two threads
    /// sharing one Client would interleave their messages; calls on a Client must run one at a
    /// time.
    /// </summary>
    public class Client : IDisposable, Iface {
      /// <summary>
      /// Uses a single protocol object for both directions, for a transport that both reads and
      /// writes.
      /// </summary>
      public Client(TProtocol prot) : this(prot, prot)
      {
      }

      /// <summary>
      /// Keeps separate input and output protocols. This class never replaces them, so both must
      /// stay open for as long as the Client is used.
      /// </summary>
      public Client(TProtocol iprot, TProtocol oprot)
      {
        iprot_ = iprot;
        oprot_ = oprot;
      }

      /// <summary>
      /// Protocol that replies are read from; every recv_ method begins and ends exactly one
      /// message on it.
      /// </summary>
      protected TProtocol iprot_;
      /// <summary>
      /// Protocol that requests are written to; every send_ method flushes its transport after the
      /// message, so the request leaves before the reply is awaited.
      /// </summary>
      protected TProtocol oprot_;
      /// <summary>
      /// Sequence id written into every request header. This class never changes it, and the recv_
      /// methods do not compare it with the id in the reply, so replies are matched to requests
      /// only by their order on the connection.
      /// </summary>
      protected int seqid_;

      /// <summary>
      /// Exposes the stored input protocol, for example to reach its Transport.
      /// </summary>
      public TProtocol InputProtocol
      {
        get { return iprot_; }
      }
      /// <summary>
      /// Exposes the stored output protocol, for example to reach its Transport.
      /// </summary>
      public TProtocol OutputProtocol
      {
        get { return oprot_; }
      }


      #region " IDisposable Support "
      /// <summary>
      /// Set by the first Dispose(bool) call; later calls see it and release nothing.
      /// </summary>
      private bool _IsDisposed;

      // IDisposable
      public void Dispose()
      {
        // Public entry point; passes true so the protocols themselves are disposed.
        Dispose(true);
      }


      /// <summary>
      /// On the first call with disposing true, disposes the input protocol and then the output
      /// protocol. With the one-argument constructor both fields refer to the same object, so that
      /// object receives two Dispose calls.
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
        // Set on every path, including disposing false; after that, a later Dispose(true) releases
        // nothing.
        _IsDisposed = true;
      }
      #endregion



      /// <summary>
      /// Blocking round trip: writes the settings, then waits for the RESULT. An exception reply
      /// from the server, or a reply without a success field, is thrown as TApplicationException
      /// instead of being returned.
      /// </summary>
      public RESULT SetDataSecureSettings(DataSecureDeviceSettings settings)
      {
        send_SetDataSecureSettings(settings);
        return recv_SetDataSecureSettings();

      }
      /// <summary>
      /// Writes a Call message named SetDataSecureSettings whose argument struct carries settings
      /// as struct field 1. A null settings is left out of the struct, so the server's
      /// implementation receives null.
      /// </summary>
      public void send_SetDataSecureSettings(DataSecureDeviceSettings settings)
      {
        // The name written here must equal the key the Processor registers; any other name makes
        // the server answer with an UnknownMethod exception.
        oprot_.WriteMessageBegin(new TMessage("SetDataSecureSettings", TMessageType.Call, seqid_));
        // A fresh argument object per call; assigning the property also sets its isset flag, which
        // Write checks before writing the field.
        SetDataSecureSettings_args args = new SetDataSecureSettings_args();
        args.Settings = settings;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // Flushing pushes buffered bytes to the peer. Without it a buffered transport could keep
        // the request while recv_ blocks for a reply that the server never gets asked for.
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reads one reply message and turns it into a RESULT, throwing if the server sent an
      /// exception or left out the success value.
      /// </summary>
      public RESULT recv_SetDataSecureSettings()
      {
        // Reads the next message header; its name and sequence id are not checked against the
        // request that was sent.
        TMessage msg = iprot_.ReadMessageBegin();
        // An Exception-type message carries a TApplicationException, for example InternalError
        // when the server's implementation threw, or UnknownMethod when the name was not
        // registered.
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          // The message is ended before throwing so the input is left at the start of the next
          // message.
          iprot_.ReadMessageEnd();
          throw x;
        }
        SetDataSecureSettings_result result = new SetDataSecureSettings_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // The isset flag, not the value, decides success: a reply without field 1 leaves Success
        // at its default OK (0), yet the call throws MissingResult instead of reporting OK.
        if (result.__isset.success) {
          return result.Success;
        }
        // Reached when field 1 was absent or arrived with a type other than i32, since Read skips
        // it in both cases.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "SetDataSecureSettings failed: unknown result");
      }


      /// <summary>
      /// Returns nothing but still waits for the reply, so a server-side failure surfaces here as
      /// an exception and the next call starts reading at a message boundary.
      /// </summary>
      public void AddDeviceTempLogInfo(DeviceTempLogInfo temploginfo)
      {
        send_AddDeviceTempLogInfo(temploginfo);
        recv_AddDeviceTempLogInfo();

      }
      /// <summary>
      /// Writes temploginfo as struct field 1 of an AddDeviceTempLogInfo call; a null value is
      /// omitted and the server receives null.
      /// </summary>
      public void send_AddDeviceTempLogInfo(DeviceTempLogInfo temploginfo)
      {
        oprot_.WriteMessageBegin(new TMessage("AddDeviceTempLogInfo", TMessageType.Call, seqid_));
        AddDeviceTempLogInfo_args args = new AddDeviceTempLogInfo_args();
        args.Temploginfo = temploginfo;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Consumes the reply; an empty result struct counts as success, and only an Exception-type
      /// message makes this throw.
      /// </summary>
      public void recv_AddDeviceTempLogInfo()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        AddDeviceTempLogInfo_result result = new AddDeviceTempLogInfo_result();
        // The result struct has no fields, so reading only skips whatever fields are present up to
        // the stop marker.
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }


      /// <summary>
      /// Round trip for the USB settings; replies are handled as for every call that returns
      /// RESULT.
      /// </summary>
      public RESULT SetUSBDeviceSettings(USBDeviceSettings settings)
      {
        send_SetUSBDeviceSettings(settings);
        return recv_SetUSBDeviceSettings();

      }
      /// <summary>
      /// Writes settings as struct field 1 of a SetUSBDeviceSettings call; a null settings produces
      /// an empty argument struct.
      /// </summary>
      public void send_SetUSBDeviceSettings(USBDeviceSettings settings)
      {
        oprot_.WriteMessageBegin(new TMessage("SetUSBDeviceSettings", TMessageType.Call, seqid_));
        SetUSBDeviceSettings_args args = new SetUSBDeviceSettings_args();
        args.Settings = settings;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Returns the server's RESULT; throws TApplicationException on an exception reply or when
      /// field 1 is missing.
      /// </summary>
      public RESULT recv_SetUSBDeviceSettings()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        SetUSBDeviceSettings_result result = new SetUSBDeviceSettings_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // A success field of a non-i32 type was skipped while reading, so such a reply also ends
        // in MissingResult.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "SetUSBDeviceSettings failed: unknown result");
      }


      /// <summary>
      /// Sends a command string and returns the server's RESULT for it; the text is passed on
      /// unchanged as a Thrift string.
      /// </summary>
      public RESULT ExecuteUSBDeviceCommand(string command)
      {
        send_ExecuteUSBDeviceCommand(command);
        return recv_ExecuteUSBDeviceCommand();

      }
      /// <summary>
      /// Command is string field 1; a null command is not written, so the server's handler reads
      /// null.
      /// </summary>
      public void send_ExecuteUSBDeviceCommand(string command)
      {
        oprot_.WriteMessageBegin(new TMessage("ExecuteUSBDeviceCommand", TMessageType.Call, seqid_));
        ExecuteUSBDeviceCommand_args args = new ExecuteUSBDeviceCommand_args();
        args.Command = command;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Blocks for the reply to ExecuteUSBDeviceCommand and unpacks its RESULT, or throws as the
      /// other recv_ methods do.
      /// </summary>
      public RESULT recv_ExecuteUSBDeviceCommand()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        ExecuteUSBDeviceCommand_result result = new ExecuteUSBDeviceCommand_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "ExecuteUSBDeviceCommand failed: unknown result");
      }


      /// <summary>
      /// Call with no arguments; only a RESULT comes back.
      /// </summary>
      public RESULT PreConnect()
      {
        send_PreConnect();
        return recv_PreConnect();

      }
      /// <summary>
      /// Writes an empty argument struct: the struct begin, the stop marker and the struct end.
      /// </summary>
      public void send_PreConnect()
      {
        oprot_.WriteMessageBegin(new TMessage("PreConnect", TMessageType.Call, seqid_));
        PreConnect_args args = new PreConnect_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reads the PreConnect reply. Any RESULT value, FAILED included, is returned rather than
      /// thrown; only exception replies and missing results throw.
      /// </summary>
      public RESULT recv_PreConnect()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        PreConnect_result result = new PreConnect_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "PreConnect failed: unknown result");
      }


      /// <summary>
      /// No-argument call returning RESULT. A status such as FAILED is returned normally; only
      /// transport or application errors throw.
      /// </summary>
      public RESULT Connect()
      {
        send_Connect();
        return recv_Connect();

      }
      /// <summary>
      /// Empty argument struct sent under the name Connect.
      /// </summary>
      public void send_Connect()
      {
        oprot_.WriteMessageBegin(new TMessage("Connect", TMessageType.Call, seqid_));
        Connect_args args = new Connect_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reply reader for Connect, with the same exception-or-RESULT handling.
      /// </summary>
      public RESULT recv_Connect()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        Connect_result result = new Connect_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "Connect failed: unknown result");
      }


      /// <summary>
      /// Sends the measuredFloats flag and returns the server's RESULT.
      /// </summary>
      public RESULT ConnectTest(bool measuredFloats)
      {
        send_ConnectTest(measuredFloats);
        return recv_ConnectTest();

      }
      /// <summary>
      /// The flag is always assigned here, so bool field 1 is always written, false included.
      /// </summary>
      public void send_ConnectTest(bool measuredFloats)
      {
        oprot_.WriteMessageBegin(new TMessage("ConnectTest", TMessageType.Call, seqid_));
        ConnectTest_args args = new ConnectTest_args();
        // Assigning false still sets the isset flag. Without this assignment the field would be
        // omitted, and the server would read the default false anyway.
        args.MeasuredFloats = measuredFloats;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reply reader for ConnectTest.
      /// </summary>
      public RESULT recv_ConnectTest()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        ConnectTest_result result = new ConnectTest_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "ConnectTest failed: unknown result");
      }


      /// <summary>
      /// Sends one DisconnectOptions value and returns the server's RESULT.
      /// </summary>
      public RESULT Disconnect(DisconnectOptions option)
      {
        send_Disconnect(option);
        return recv_Disconnect();

      }
      /// <summary>
      /// The option travels as i32 field 1 holding the enum's number, for example TERMINATE as 2.
      /// </summary>
      public void send_Disconnect(DisconnectOptions option)
      {
        oprot_.WriteMessageBegin(new TMessage("Disconnect", TMessageType.Call, seqid_));
        Disconnect_args args = new Disconnect_args();
        // Always assigned, so even CONTINUE (0) is written explicitly rather than left to the
        // receiver's default.
        args.Option = option;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reply reader for Disconnect.
      /// </summary>
      public RESULT recv_Disconnect()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        Disconnect_result result = new Disconnect_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "Disconnect failed: unknown result");
      }


      /// <summary>
      /// Returns a 64-bit count from the server. The reply has no RESULT, so a failure can only
      /// show up as an exception.
      /// </summary>
      public long GetAvailableBytes()
      {
        send_GetAvailableBytes();
        return recv_GetAvailableBytes();

      }
      /// <summary>
      /// Empty argument struct named GetAvailableBytes.
      /// </summary>
      public void send_GetAvailableBytes()
      {
        oprot_.WriteMessageBegin(new TMessage("GetAvailableBytes", TMessageType.Call, seqid_));
        GetAvailableBytes_args args = new GetAvailableBytes_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reads a result whose field 1 is an i64; a reply without it throws MissingResult instead of
      /// returning 0.
      /// </summary>
      public long recv_GetAvailableBytes()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        GetAvailableBytes_result result = new GetAvailableBytes_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "GetAvailableBytes failed: unknown result");
      }


      /// <summary>
      /// Fetches one Packet. If the server's implementation returns null, the null is never
      /// written, so this call throws MissingResult.
      /// </summary>
      public Packet ReadPacket()
      {
        send_ReadPacket();
        return recv_ReadPacket();

      }
      /// <summary>
      /// Empty argument struct named ReadPacket.
      /// </summary>
      public void send_ReadPacket()
      {
        oprot_.WriteMessageBegin(new TMessage("ReadPacket", TMessageType.Call, seqid_));
        ReadPacket_args args = new ReadPacket_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Returns the Packet read from struct field 1 of the reply.
      /// </summary>
      public Packet recv_ReadPacket()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        ReadPacket_result result = new ReadPacket_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          // Success is a new Packet built by the result's Read, never an object shared with
          // earlier calls.
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "ReadPacket failed: unknown result");
      }


      /// <summary>
      /// Same reply shape as ReadPacket, but under its own method name and server handler; also
      /// returns a Packet.
      /// </summary>
      public Packet ReadSuperPacket()
      {
        send_ReadSuperPacket();
        return recv_ReadSuperPacket();

      }
      /// <summary>
      /// Empty argument struct named ReadSuperPacket.
      /// </summary>
      public void send_ReadSuperPacket()
      {
        oprot_.WriteMessageBegin(new TMessage("ReadSuperPacket", TMessageType.Call, seqid_));
        ReadSuperPacket_args args = new ReadSuperPacket_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Returns the Packet from field 1, or throws when the reply is an exception or lacks the
      /// field.
      /// </summary>
      public Packet recv_ReadSuperPacket()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        ReadSuperPacket_result result = new ReadSuperPacket_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "ReadSuperPacket failed: unknown result");
      }


      /// <summary>
      /// Sends a Packet and returns the server's RESULT.
      /// </summary>
      public RESULT WritePacket(Packet p)
      {
        send_WritePacket(p);
        return recv_WritePacket();

      }
      /// <summary>
      /// p is struct field 1; a null p leaves the argument struct empty and the server's handler
      /// receives null.
      /// </summary>
      public void send_WritePacket(Packet p)
      {
        oprot_.WriteMessageBegin(new TMessage("WritePacket", TMessageType.Call, seqid_));
        WritePacket_args args = new WritePacket_args();
        args.P = p;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reply reader for WritePacket.
      /// </summary>
      public RESULT recv_WritePacket()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        WritePacket_result result = new WritePacket_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "WritePacket failed: unknown result");
      }


      /// <summary>
      /// Sends one signed byte plus the checkbusy flag and returns the server's RESULT.
      /// </summary>
      public RESULT WriteChar(sbyte character, bool checkbusy)
      {
        send_WriteChar(character, checkbusy);
        return recv_WriteChar();

      }
      /// <summary>
      /// character goes out as Thrift byte field 1 (signed 8-bit, -128 to 127) and checkbusy as
      /// bool field 2; both are always assigned, so both are always written.
      /// </summary>
      public void send_WriteChar(sbyte character, bool checkbusy)
      {
        oprot_.WriteMessageBegin(new TMessage("WriteChar", TMessageType.Call, seqid_));
        WriteChar_args args = new WriteChar_args();
        args.Character = character;
        args.Checkbusy = checkbusy;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reply reader for WriteChar.
      /// </summary>
      public RESULT recv_WriteChar()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        WriteChar_result result = new WriteChar_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "WriteChar failed: unknown result");
      }


      /// <summary>
      /// Sends a file name and returns the server's RESULT; the name is passed as a plain string
      /// without any check here.
      /// </summary>
      public RESULT LoadFile(string filename)
      {
        send_LoadFile(filename);
        return recv_LoadFile();

      }
      /// <summary>
      /// filename is string field 1; null is omitted, so the server receives null.
      /// </summary>
      public void send_LoadFile(string filename)
      {
        oprot_.WriteMessageBegin(new TMessage("LoadFile", TMessageType.Call, seqid_));
        LoadFile_args args = new LoadFile_args();
        args.Filename = filename;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reply reader for LoadFile.
      /// </summary>
      public RESULT recv_LoadFile()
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
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "LoadFile failed: unknown result");
      }


      /// <summary>
      /// Sends a file name and returns the server's RESULT for the delete.
      /// </summary>
      public RESULT DeleteFile(string filename)
      {
        send_DeleteFile(filename);
        return recv_DeleteFile();

      }
      /// <summary>
      /// filename is string field 1 of the DeleteFile call; null is omitted.
      /// </summary>
      public void send_DeleteFile(string filename)
      {
        oprot_.WriteMessageBegin(new TMessage("DeleteFile", TMessageType.Call, seqid_));
        DeleteFile_args args = new DeleteFile_args();
        args.Filename = filename;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reply reader for DeleteFile.
      /// </summary>
      public RESULT recv_DeleteFile()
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
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "DeleteFile failed: unknown result");
      }


      /// <summary>
      /// Sends a file name and its whole content in one message. The entire array is written before
      /// the reply is read, so the content is held in memory in full on both ends.
      /// </summary>
      public RESULT UploadFile(string filename, byte[] data)
      {
        send_UploadFile(filename, data);
        return recv_UploadFile();

      }
      /// <summary>
      /// filename is string field 1 and data binary field 2; either is dropped from the message
      /// when null.
      /// </summary>
      public void send_UploadFile(string filename, byte[] data)
      {
        oprot_.WriteMessageBegin(new TMessage("UploadFile", TMessageType.Call, seqid_));
        UploadFile_args args = new UploadFile_args();
        args.Filename = filename;
        args.Data = data;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reply reader for UploadFile.
      /// </summary>
      public RESULT recv_UploadFile()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        UploadFile_result result = new UploadFile_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "UploadFile failed: unknown result");
      }


      /// <summary>
      /// Fetches a DeviceRecord; a null returned by the server's implementation arrives here as a
      /// MissingResult exception.
      /// </summary>
      public DeviceRecord GetDeviceRecord()
      {
        send_GetDeviceRecord();
        return recv_GetDeviceRecord();

      }
      /// <summary>
      /// Empty argument struct named GetDeviceRecord.
      /// </summary>
      public void send_GetDeviceRecord()
      {
        oprot_.WriteMessageBegin(new TMessage("GetDeviceRecord", TMessageType.Call, seqid_));
        GetDeviceRecord_args args = new GetDeviceRecord_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Returns the DeviceRecord read from struct field 1 of the reply.
      /// </summary>
      public DeviceRecord recv_GetDeviceRecord()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        GetDeviceRecord_result result = new GetDeviceRecord_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "GetDeviceRecord failed: unknown result");
      }


      /// <summary>
      /// Fetches a DeviceSettings object; as with the other struct-returning calls, a null on the
      /// server side becomes MissingResult here.
      /// </summary>
      public DeviceSettings GetDeviceSettings()
      {
        send_GetDeviceSettings();
        return recv_GetDeviceSettings();

      }
      /// <summary>
      /// Empty argument struct named GetDeviceSettings.
      /// </summary>
      public void send_GetDeviceSettings()
      {
        oprot_.WriteMessageBegin(new TMessage("GetDeviceSettings", TMessageType.Call, seqid_));
        GetDeviceSettings_args args = new GetDeviceSettings_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Returns the DeviceSettings read from struct field 1.
      /// </summary>
      public DeviceSettings recv_GetDeviceSettings()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        GetDeviceSettings_result result = new GetDeviceSettings_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "GetDeviceSettings failed: unknown result");
      }


      /// <summary>
      /// Fetches a CalibrationData object; a null on the server side becomes MissingResult here.
      /// </summary>
      public CalibrationData GetCalibrationData()
      {
        send_GetCalibrationData();
        return recv_GetCalibrationData();

      }
      /// <summary>
      /// Empty argument struct named GetCalibrationData.
      /// </summary>
      public void send_GetCalibrationData()
      {
        oprot_.WriteMessageBegin(new TMessage("GetCalibrationData", TMessageType.Call, seqid_));
        GetCalibrationData_args args = new GetCalibrationData_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Returns the CalibrationData read from struct field 1.
      /// </summary>
      public CalibrationData recv_GetCalibrationData()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        GetCalibrationData_result result = new GetCalibrationData_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "GetCalibrationData failed: unknown result");
      }


      /// <summary>
      /// Sends calibration data and the ApplyToDevice flag; returns the server's RESULT.
      /// </summary>
      public RESULT SetCalibrationData(CalibrationData data, bool ApplyToDevice)
      {
        send_SetCalibrationData(data, ApplyToDevice);
        return recv_SetCalibrationData();

      }
      /// <summary>
      /// data is struct field 1 and ApplyToDevice bool field 2. The flag is always assigned and
      /// always written; a null data is omitted.
      /// </summary>
      public void send_SetCalibrationData(CalibrationData data, bool ApplyToDevice)
      {
        oprot_.WriteMessageBegin(new TMessage("SetCalibrationData", TMessageType.Call, seqid_));
        SetCalibrationData_args args = new SetCalibrationData_args();
        args.Data = data;
        args.ApplyToDevice = ApplyToDevice;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reply reader for SetCalibrationData.
      /// </summary>
      public RESULT recv_SetCalibrationData()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        SetCalibrationData_result result = new SetCalibrationData_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "SetCalibrationData failed: unknown result");
      }


      /// <summary>
      /// No-argument call returning RESULT. The reply arrives only after the server's
      /// implementation returns, so this blocks for however long that takes.
      /// </summary>
      public RESULT RunMethod()
      {
        send_RunMethod();
        return recv_RunMethod();

      }
      /// <summary>
      /// Empty argument struct named RunMethod.
      /// </summary>
      public void send_RunMethod()
      {
        oprot_.WriteMessageBegin(new TMessage("RunMethod", TMessageType.Call, seqid_));
        RunMethod_args args = new RunMethod_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reply reader for RunMethod.
      /// </summary>
      public RESULT recv_RunMethod()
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
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "RunMethod failed: unknown result");
      }


      /// <summary>
      /// Sends the display serial string and returns the server's RESULT.
      /// </summary>
      public RESULT SetDeviceDisplaySerial(string displaySerial)
      {
        send_SetDeviceDisplaySerial(displaySerial);
        return recv_SetDeviceDisplaySerial();

      }
      /// <summary>
      /// displaySerial is string field 1; null is omitted.
      /// </summary>
      public void send_SetDeviceDisplaySerial(string displaySerial)
      {
        oprot_.WriteMessageBegin(new TMessage("SetDeviceDisplaySerial", TMessageType.Call, seqid_));
        SetDeviceDisplaySerial_args args = new SetDeviceDisplaySerial_args();
        args.DisplaySerial = displaySerial;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reply reader for SetDeviceDisplaySerial.
      /// </summary>
      public RESULT recv_SetDeviceDisplaySerial()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        SetDeviceDisplaySerial_result result = new SetDeviceDisplaySerial_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "SetDeviceDisplaySerial failed: unknown result");
      }


      /// <summary>
      /// No-argument call returning RESULT.
      /// </summary>
      public RESULT RunRecovery()
      {
        send_RunRecovery();
        return recv_RunRecovery();

      }
      /// <summary>
      /// Empty argument struct named RunRecovery.
      /// </summary>
      public void send_RunRecovery()
      {
        oprot_.WriteMessageBegin(new TMessage("RunRecovery", TMessageType.Call, seqid_));
        RunRecovery_args args = new RunRecovery_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reply reader for RunRecovery.
      /// </summary>
      public RESULT recv_RunRecovery()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        RunRecovery_result result = new RunRecovery_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "RunRecovery failed: unknown result");
      }


      /// <summary>
      /// Sends the Appendix string and returns the server's RESULT.
      /// </summary>
      public RESULT SetFileAppendix(string Appendix)
      {
        send_SetFileAppendix(Appendix);
        return recv_SetFileAppendix();

      }
      /// <summary>
      /// Appendix is string field 1 of the SetFileAppendix call; null is omitted.
      /// </summary>
      public void send_SetFileAppendix(string Appendix)
      {
        oprot_.WriteMessageBegin(new TMessage("SetFileAppendix", TMessageType.Call, seqid_));
        SetFileAppendix_args args = new SetFileAppendix_args();
        args.Appendix = Appendix;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reply reader for SetFileAppendix.
      /// </summary>
      public RESULT recv_SetFileAppendix()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        SetFileAppendix_result result = new SetFileAppendix_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "SetFileAppendix failed: unknown result");
      }


      /// <summary>
      /// Sends the Project string and returns the server's RESULT.
      /// </summary>
      public RESULT SetMeasProject(string Project)
      {
        send_SetMeasProject(Project);
        return recv_SetMeasProject();

      }
      /// <summary>
      /// Project is string field 1 of the SetMeasProject call; null is omitted.
      /// </summary>
      public void send_SetMeasProject(string Project)
      {
        oprot_.WriteMessageBegin(new TMessage("SetMeasProject", TMessageType.Call, seqid_));
        SetMeasProject_args args = new SetMeasProject_args();
        args.Project = Project;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reply reader for SetMeasProject, with the same exception-or-RESULT handling as the others.
      /// </summary>
      public RESULT recv_SetMeasProject()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        SetMeasProject_result result = new SetMeasProject_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "SetMeasProject failed: unknown result");
      }

    }
    /// <summary>
    /// Server-side dispatcher: each Process call reads one request from iprot and writes one reply
    /// to oprot, using the handler registered under the request's method name. One instance serves
    /// requests one after another, and the only state its handlers share is iface_ and the map.
    /// </summary>
    public class Processor : TProcessor {
      /// <summary>
      /// Registers one handler per ISync method; the string keys are the method names clients write
      /// into request headers.
      /// </summary>
      public Processor(ISync iface)
      {
        iface_ = iface;
        // Each key must match the name the Client writes for that call; a mismatch turns every
        // such call into an UnknownMethod exception reply.
        processMap_["SetDataSecureSettings"] = SetDataSecureSettings_Process;
        processMap_["AddDeviceTempLogInfo"] = AddDeviceTempLogInfo_Process;
        processMap_["SetUSBDeviceSettings"] = SetUSBDeviceSettings_Process;
        processMap_["ExecuteUSBDeviceCommand"] = ExecuteUSBDeviceCommand_Process;
        processMap_["PreConnect"] = PreConnect_Process;
        processMap_["Connect"] = Connect_Process;
        processMap_["ConnectTest"] = ConnectTest_Process;
        processMap_["Disconnect"] = Disconnect_Process;
        processMap_["GetAvailableBytes"] = GetAvailableBytes_Process;
        processMap_["ReadPacket"] = ReadPacket_Process;
        processMap_["ReadSuperPacket"] = ReadSuperPacket_Process;
        processMap_["WritePacket"] = WritePacket_Process;
        processMap_["WriteChar"] = WriteChar_Process;
        processMap_["LoadFile"] = LoadFile_Process;
        processMap_["DeleteFile"] = DeleteFile_Process;
        processMap_["UploadFile"] = UploadFile_Process;
        processMap_["GetDeviceRecord"] = GetDeviceRecord_Process;
        processMap_["GetDeviceSettings"] = GetDeviceSettings_Process;
        processMap_["GetCalibrationData"] = GetCalibrationData_Process;
        processMap_["SetCalibrationData"] = SetCalibrationData_Process;
        processMap_["RunMethod"] = RunMethod_Process;
        processMap_["SetDeviceDisplaySerial"] = SetDeviceDisplaySerial_Process;
        processMap_["RunRecovery"] = RunRecovery_Process;
        processMap_["SetFileAppendix"] = SetFileAppendix_Process;
        processMap_["SetMeasProject"] = SetMeasProject_Process;
      }

      /// <summary>
      /// Handler shape: the request's sequence id, the input positioned just after the message
      /// header, and the output for the reply.
      /// </summary>
      protected delegate void ProcessFunction(int seqid, TProtocol iprot, TProtocol oprot);
      /// <summary>
      /// Target of every dispatched call; assigned once, in the constructor.
      /// </summary>
      private ISync iface_;
      /// <summary>
      /// Name-to-handler table consulted on every request; being protected, it is reachable from
      /// subclasses.
      /// </summary>
      protected Dictionary<string, ProcessFunction> processMap_ = new Dictionary<string, ProcessFunction>();

      /// <summary>
      /// Handles one message. Returns true after a reply has been written, the unknown-method case
      /// included, and false only when an IOException escapes, which the caller can treat as the
      /// end of the connection. Any other exception propagates out.
      /// </summary>
      public bool Process(TProtocol iprot, TProtocol oprot)
      {
        try
        {
          // Reads the header; msg.Name selects the handler and msg.SeqID is copied into the reply.
          TMessage msg = iprot.ReadMessageBegin();
          ProcessFunction fn;
          // TryGetValue leaves fn null when the name is not in the map.
          processMap_.TryGetValue(msg.Name, out fn);
          if (fn == null) {
            // The unread arguments are skipped as one struct so the input stays aligned on the
            // next message.
            TProtocolUtil.Skip(iprot, TType.Struct);
            iprot.ReadMessageEnd();
            // The text includes the received name, so a request named Foo yields "Invalid method
            // name: 'Foo'".
            TApplicationException x = new TApplicationException (TApplicationException.ExceptionType.UnknownMethod, "Invalid method name: '" + msg.Name + "'");
            // The exception reply reuses the request's name and sequence id, so the caller's recv_
            // method reads it like any reply and throws it.
            oprot.WriteMessageBegin(new TMessage(msg.Name, TMessageType.Exception, msg.SeqID));
            x.Write(oprot);
            oprot.WriteMessageEnd();
            oprot.Transport.Flush();
            // The connection stays usable after an unknown method.
            return true;
          }
          // The handler reads the arguments, calls the implementation and writes and flushes the
          // whole reply itself.
          fn(msg.SeqID, iprot, oprot);
        }
        catch (IOException)
        {
          // I/O failure while reading or writing; reported as false instead of thrown.
          return false;
        }
        return true;
      }

      /// <summary>
      /// Serves one SetDataSecureSettings request: reads its arguments, calls the implementation,
      /// and replies with the RESULT or with an InternalError exception.
      /// </summary>
      public void SetDataSecureSettings_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        SetDataSecureSettings_args args = new SetDataSecureSettings_args();
        // Argument reading sits outside the try block, so a malformed argument struct throws out
        // of Process without any reply being written.
        args.Read(iprot);
        // The request message is finished before the implementation runs, leaving the input at the
        // next request.
        iprot.ReadMessageEnd();
        SetDataSecureSettings_result result = new SetDataSecureSettings_result();
        try
        {
          // Assigning Success sets its flag, so the reply always carries field 1 when the
          // implementation returns.
          result.Success = iface_.SetDataSecureSettings(args.Settings);
          // The Reply header is written only after the implementation returned, so an exception it
          // throws leaves no half-written reply.
          oprot.WriteMessageBegin(new TMessage("SetDataSecureSettings", TMessageType.Reply, seqid)); 
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          // Transport failures are rethrown because no reply can be delivered over a broken
          // connection.
          throw;
        }
        catch (Exception ex)
        {
          // The full exception goes to the server's standard error; the client gets only the
          // generic message below.
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          // The client sees ExceptionType.InternalError with this fixed text, never the original
          // exception's details.
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError," Internal error.");
          oprot.WriteMessageBegin(new TMessage("SetDataSecureSettings", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        // Runs after either path, closing whichever message was begun and sending it.
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      /// <summary>
      /// Serves AddDeviceTempLogInfo. The implementation returns nothing, so success is signalled
      /// by writing the empty result struct in a Reply message.
      /// </summary>
      public void AddDeviceTempLogInfo_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        AddDeviceTempLogInfo_args args = new AddDeviceTempLogInfo_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        AddDeviceTempLogInfo_result result = new AddDeviceTempLogInfo_result();
        try
        {
          // Temploginfo is null here when the client left out field 1 or sent it with another
          // type.
          iface_.AddDeviceTempLogInfo(args.Temploginfo);
          oprot.WriteMessageBegin(new TMessage("AddDeviceTempLogInfo", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("AddDeviceTempLogInfo", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      /// <summary>
      /// Serves SetUSBDeviceSettings with the same read, call, reply-or-InternalError sequence.
      /// </summary>
      public void SetUSBDeviceSettings_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        SetUSBDeviceSettings_args args = new SetUSBDeviceSettings_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        SetUSBDeviceSettings_result result = new SetUSBDeviceSettings_result();
        try
        {
          // args.Settings is null if field 1 was absent or arrived with a type other than struct.
          result.Success = iface_.SetUSBDeviceSettings(args.Settings);
          oprot.WriteMessageBegin(new TMessage("SetUSBDeviceSettings", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("SetUSBDeviceSettings", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      /// <summary>
      /// Serves ExecuteUSBDeviceCommand, passing the command string through to the implementation.
      /// </summary>
      public void ExecuteUSBDeviceCommand_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        ExecuteUSBDeviceCommand_args args = new ExecuteUSBDeviceCommand_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        ExecuteUSBDeviceCommand_result result = new ExecuteUSBDeviceCommand_result();
        try
        {
          // Command is passed on exactly as received, or null if field 1 was missing.
          result.Success = iface_.ExecuteUSBDeviceCommand(args.Command);
          oprot.WriteMessageBegin(new TMessage("ExecuteUSBDeviceCommand", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("ExecuteUSBDeviceCommand", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      /// <summary>
      /// Serves PreConnect; the empty argument struct is still read so the input stays aligned.
      /// </summary>
      public void PreConnect_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        PreConnect_args args = new PreConnect_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        PreConnect_result result = new PreConnect_result();
        try
        {
          // The implementation's RESULT is sent back as i32 field 1.
          result.Success = iface_.PreConnect();
          oprot.WriteMessageBegin(new TMessage("PreConnect", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("PreConnect", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      /// <summary>
      /// Serves Connect; an exception from the implementation becomes an InternalError reply
      /// instead of ending the connection.
      /// </summary>
      public void Connect_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        Connect_args args = new Connect_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        Connect_result result = new Connect_result();
        try
        {
          result.Success = iface_.Connect();
          oprot.WriteMessageBegin(new TMessage("Connect", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("Connect", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      /// <summary>
      /// Serves ConnectTest, handing the measuredFloats flag to the implementation.
      /// </summary>
      public void ConnectTest_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        ConnectTest_args args = new ConnectTest_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        ConnectTest_result result = new ConnectTest_result();
        try
        {
          // MeasuredFloats is false when the request lacked field 1, the same as an explicit
          // false.
          result.Success = iface_.ConnectTest(args.MeasuredFloats);
          oprot.WriteMessageBegin(new TMessage("ConnectTest", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("ConnectTest", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      /// <summary>
      /// Serves Disconnect, passing the option on to the implementation.
      /// </summary>
      public void Disconnect_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        Disconnect_args args = new Disconnect_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        Disconnect_result result = new Disconnect_result();
        try
        {
          // An absent option arrives as CONTINUE, the enum's 0; an integer outside 0 to 2 is cast
          // without a check and passed on as is.
          result.Success = iface_.Disconnect(args.Option);
          oprot.WriteMessageBegin(new TMessage("Disconnect", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("Disconnect", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      /// <summary>
      /// Serves GetAvailableBytes; the reply carries the count as an i64.
      /// </summary>
      public void GetAvailableBytes_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        GetAvailableBytes_args args = new GetAvailableBytes_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        GetAvailableBytes_result result = new GetAvailableBytes_result();
        try
        {
          // The full long range reaches the client because the value is written as i64.
          result.Success = iface_.GetAvailableBytes();
          oprot.WriteMessageBegin(new TMessage("GetAvailableBytes", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("GetAvailableBytes", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      /// <summary>
      /// Serves ReadPacket, sending back the Packet the implementation returns.
      /// </summary>
      public void ReadPacket_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        ReadPacket_args args = new ReadPacket_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        ReadPacket_result result = new ReadPacket_result();
        try
        {
          // If the implementation returns null, Success is flagged yet Write skips the null
          // struct, so the client's recv_ReadPacket throws MissingResult.
          result.Success = iface_.ReadPacket();
          oprot.WriteMessageBegin(new TMessage("ReadPacket", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("ReadPacket", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      /// <summary>
      /// Serves ReadSuperPacket, replying with a Packet like ReadPacket does.
      /// </summary>
      public void ReadSuperPacket_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        ReadSuperPacket_args args = new ReadSuperPacket_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        ReadSuperPacket_result result = new ReadSuperPacket_result();
        try
        {
          // A null Packet from the implementation ends on the client as MissingResult, as for
          // ReadPacket.
          result.Success = iface_.ReadSuperPacket();
          oprot.WriteMessageBegin(new TMessage("ReadSuperPacket", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("ReadSuperPacket", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      /// <summary>
      /// Serves WritePacket, handing the received Packet to the implementation.
      /// </summary>
      public void WritePacket_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        WritePacket_args args = new WritePacket_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        WritePacket_result result = new WritePacket_result();
        try
        {
          // args.P is null when the client sent no field 1.
          result.Success = iface_.WritePacket(args.P);
          oprot.WriteMessageBegin(new TMessage("WritePacket", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("WritePacket", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      /// <summary>
      /// Serves WriteChar, passing the byte and the checkbusy flag on.
      /// </summary>
      public void WriteChar_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        WriteChar_args args = new WriteChar_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        WriteChar_result result = new WriteChar_result();
        try
        {
          // Missing fields reach the implementation as their defaults, character 0 and checkbusy
          // false.
          result.Success = iface_.WriteChar(args.Character, args.Checkbusy);
          oprot.WriteMessageBegin(new TMessage("WriteChar", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("WriteChar", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      /// <summary>
      /// Serves LoadFile, passing the received file name on.
      /// </summary>
      public void LoadFile_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        LoadFile_args args = new LoadFile_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        LoadFile_result result = new LoadFile_result();
        try
        {
          // Filename is null when field 1 was absent; the implementation decides what that means.
          result.Success = iface_.LoadFile(args.Filename);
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

      /// <summary>
      /// Serves DeleteFile, passing the received file name on.
      /// </summary>
      public void DeleteFile_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        DeleteFile_args args = new DeleteFile_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        DeleteFile_result result = new DeleteFile_result();
        try
        {
          // Filename is null when field 1 was absent.
          result.Success = iface_.DeleteFile(args.Filename);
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

      /// <summary>
      /// Serves UploadFile; the whole file content has already been read into memory when the
      /// implementation is called.
      /// </summary>
      public void UploadFile_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        UploadFile_args args = new UploadFile_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        UploadFile_result result = new UploadFile_result();
        try
        {
          // Data is the complete uploaded content, or null if field 2 was absent; Filename
          // likewise for field 1.
          result.Success = iface_.UploadFile(args.Filename, args.Data);
          oprot.WriteMessageBegin(new TMessage("UploadFile", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("UploadFile", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      /// <summary>
      /// Serves GetDeviceRecord, returning the implementation's record as struct field 1.
      /// </summary>
      public void GetDeviceRecord_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        GetDeviceRecord_args args = new GetDeviceRecord_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        GetDeviceRecord_result result = new GetDeviceRecord_result();
        try
        {
          // A null record is flagged but not written, which the client reports as MissingResult.
          result.Success = iface_.GetDeviceRecord();
          oprot.WriteMessageBegin(new TMessage("GetDeviceRecord", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("GetDeviceRecord", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      /// <summary>
      /// Serves GetDeviceSettings, returning the implementation's settings as struct field 1.
      /// </summary>
      public void GetDeviceSettings_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        GetDeviceSettings_args args = new GetDeviceSettings_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        GetDeviceSettings_result result = new GetDeviceSettings_result();
        try
        {
          // A null return is flagged but not written, which the client reports as MissingResult.
          result.Success = iface_.GetDeviceSettings();
          oprot.WriteMessageBegin(new TMessage("GetDeviceSettings", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("GetDeviceSettings", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      /// <summary>
      /// Serves GetCalibrationData, returning the implementation's data as struct field 1.
      /// </summary>
      public void GetCalibrationData_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        GetCalibrationData_args args = new GetCalibrationData_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        GetCalibrationData_result result = new GetCalibrationData_result();
        try
        {
          // A null return is flagged but not written, which the client reports as MissingResult.
          result.Success = iface_.GetCalibrationData();
          oprot.WriteMessageBegin(new TMessage("GetCalibrationData", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("GetCalibrationData", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      /// <summary>
      /// Serves SetCalibrationData with its two arguments.
      /// </summary>
      public void SetCalibrationData_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        SetCalibrationData_args args = new SetCalibrationData_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        SetCalibrationData_result result = new SetCalibrationData_result();
        try
        {
          // ApplyToDevice defaults to false when field 2 is absent, and Data is null when field 1
          // is absent.
          result.Success = iface_.SetCalibrationData(args.Data, args.ApplyToDevice);
          oprot.WriteMessageBegin(new TMessage("SetCalibrationData", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("SetCalibrationData", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      /// <summary>
      /// Serves RunMethod; the reply is written only when the implementation returns, and the
      /// client blocks until then.
      /// </summary>
      public void RunMethod_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        RunMethod_args args = new RunMethod_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        RunMethod_result result = new RunMethod_result();
        try
        {
          // The RESULT goes back as i32 field 1.
          result.Success = iface_.RunMethod();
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

      /// <summary>
      /// Serves SetDeviceDisplaySerial, passing the received string on.
      /// </summary>
      public void SetDeviceDisplaySerial_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        SetDeviceDisplaySerial_args args = new SetDeviceDisplaySerial_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        SetDeviceDisplaySerial_result result = new SetDeviceDisplaySerial_result();
        try
        {
          // DisplaySerial is null when field 1 was absent.
          result.Success = iface_.SetDeviceDisplaySerial(args.DisplaySerial);
          oprot.WriteMessageBegin(new TMessage("SetDeviceDisplaySerial", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("SetDeviceDisplaySerial", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      /// <summary>
      /// Serves RunRecovery, a call with no arguments that returns RESULT.
      /// </summary>
      public void RunRecovery_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        RunRecovery_args args = new RunRecovery_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        RunRecovery_result result = new RunRecovery_result();
        try
        {
          // The RESULT goes back as i32 field 1; an exception becomes an InternalError reply.
          result.Success = iface_.RunRecovery();
          oprot.WriteMessageBegin(new TMessage("RunRecovery", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("RunRecovery", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      /// <summary>
      /// Serves SetFileAppendix, passing the received string on.
      /// </summary>
      public void SetFileAppendix_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        SetFileAppendix_args args = new SetFileAppendix_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        SetFileAppendix_result result = new SetFileAppendix_result();
        try
        {
          // Appendix is null when field 1 was absent.
          result.Success = iface_.SetFileAppendix(args.Appendix);
          oprot.WriteMessageBegin(new TMessage("SetFileAppendix", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("SetFileAppendix", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      /// <summary>
      /// Serves SetMeasProject, passing the received string on.
      /// </summary>
      public void SetMeasProject_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        SetMeasProject_args args = new SetMeasProject_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        SetMeasProject_result result = new SetMeasProject_result();
        try
        {
          // Project is null when field 1 was absent.
          result.Success = iface_.SetMeasProject(args.Project);
          oprot.WriteMessageBegin(new TMessage("SetMeasProject", TMessageType.Reply, seqid)); 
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
          oprot.WriteMessageBegin(new TMessage("SetMeasProject", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

    }


    [Serializable]
    public partial class SetDataSecureSettings_args : TBase
    {
      /// <summary>
      /// Argument struct of SetDataSecureSettings: one struct field, id 1. Read and write through
      /// the property so the isset flag stays in step with this field.
      /// </summary>
      private DataSecureDeviceSettings _settings;

      /// <summary>
      /// The setter marks the field present; assigning null also sets the flag, but Write leaves a
      /// null struct out anyway.
      /// </summary>
      public DataSecureDeviceSettings Settings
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
      /// Presence flags, one per field. The struct is public, so clearing a flag by hand removes
      /// the field from the next Write even when a value is stored.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool settings;
      }

      public SetDataSecureSettings_args() {
      }

      /// <summary>
      /// Fills this object from the next struct on the input, accepting fields in any order and
      /// skipping those it does not know.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        // Counts nesting on the protocol so it can limit recursion depth; the finally block undoes
        // the count even when reading throws.
        iprot.IncrementRecursionDepth();
        try
        {
          TField field;
          iprot.ReadStructBegin();
          while (true)
          {
            field = iprot.ReadFieldBegin();
            // A Stop field marks the end of the struct and is the only way out of the loop.
            if (field.Type == TType.Stop) { 
              break;
            }
            switch (field.ID)
            {
              // Field 1 is accepted only as a struct; the same id with another type is skipped,
              // leaving Settings null and unflagged.
              case 1:
                if (field.Type == TType.Struct) {
                  // A new settings object is created for each read and filled by its own Read, one
                  // nesting level deeper.
                  Settings = new DataSecureDeviceSettings();
                  Settings.Read(iprot);
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default: 
                // Unknown ids are skipped whole, so a peer may send extra fields without breaking
                // this reader.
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
      /// Writes only the fields that are flagged and non-null, followed by the stop marker the
      /// reader's loop waits for.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("SetDataSecureSettings_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Both checks count: the flag alone would pass after Settings = null, and the value
          // alone would be written after the flag was cleared.
          if (Settings != null && __isset.settings) {
            field.Name = "settings";
            field.Type = TType.Struct;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            Settings.Write(oprot);
            oprot.WriteFieldEnd();
          }
          // The stop marker is always written, so an empty struct is still valid on the wire.
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }

      /// <summary>
      /// Text for debugging that lists only flagged, non-null fields, e.g.
      /// "SetDataSecureSettings_args()" when nothing is set, otherwise the settings object's own
      /// text after "Settings: ".
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("SetDataSecureSettings_args(");
        bool __first = true;
        if (Settings != null && __isset.settings) {
          // __first is always true here since this is the only field, so no separator is added;
          // the check matters only in structs with several fields.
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
    public partial class SetDataSecureSettings_result : TBase
    {
      /// <summary>
      /// Result struct of SetDataSecureSettings. The value's default is 0 (OK), which is why
      /// readers consult __isset.success rather than the value.
      /// </summary>
      private RESULT _success;

      public RESULT Success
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

      public SetDataSecureSettings_result() {
      }

      /// <summary>
      /// Reads i32 field 1 into Success; when absent, the flag stays false and the client reports a
      /// missing result.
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
                  // The integer is cast straight to RESULT, so an unlisted number such as 9 is
                  // kept as is rather than rejected.
                  Success = (RESULT)iprot.ReadI32();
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
      /// Writes Success as i32 field 1 when flagged; a value type needs no null check.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("SetDataSecureSettings_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)Success);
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
      /// Shows "Success: " and the enum's name when flagged, otherwise just the empty parentheses.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("SetDataSecureSettings_result(");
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
    public partial class AddDeviceTempLogInfo_args : TBase
    {
      /// <summary>
      /// Argument struct of AddDeviceTempLogInfo: one struct field, id 1, read and written through
      /// the property.
      /// </summary>
      private DeviceTempLogInfo _temploginfo;

      /// <summary>
      /// Setting the property flags the field, null included; Write still omits a null value.
      /// </summary>
      public DeviceTempLogInfo Temploginfo
      {
        get
        {
          return _temploginfo;
        }
        set
        {
          __isset.temploginfo = true;
          this._temploginfo = value;
        }
      }


      /// <summary>
      /// One presence flag for temploginfo.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool temploginfo;
      }

      public AddDeviceTempLogInfo_args() {
      }

      /// <summary>
      /// Reads field 1 as a nested DeviceTempLogInfo; every other id or type is skipped.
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
                  // A new object per read, filled by its own Read.
                  Temploginfo = new DeviceTempLogInfo();
                  Temploginfo.Read(iprot);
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
      /// Writes temploginfo as struct field 1 when flagged and non-null, then the stop marker.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("AddDeviceTempLogInfo_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Temploginfo != null && __isset.temploginfo) {
            field.Name = "temploginfo";
            field.Type = TType.Struct;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            Temploginfo.Write(oprot);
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
      /// Lists Temploginfo only when it is flagged and non-null.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("AddDeviceTempLogInfo_args(");
        bool __first = true;
        if (Temploginfo != null && __isset.temploginfo) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Temploginfo: ");
          __sb.Append(Temploginfo);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class AddDeviceTempLogInfo_result : TBase
    {


      /// <summary>
      /// Result struct of a call that returns nothing; the Isset struct has no members.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public AddDeviceTempLogInfo_result() {
      }

      /// <summary>
      /// Reads no fields but still consumes any that are present, up to the stop marker, so the
      /// input stays aligned.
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
              // With no known ids, every field goes through the skip branch.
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
      /// Writes an empty struct; its arrival in a Reply message is the only success signal.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("AddDeviceTempLogInfo_result");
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
      /// Always prints the name with empty parentheses.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("AddDeviceTempLogInfo_result(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class SetUSBDeviceSettings_args : TBase
    {
      /// <summary>
      /// Argument struct of SetUSBDeviceSettings: one struct field, id 1.
      /// </summary>
      private USBDeviceSettings _settings;

      /// <summary>
      /// Setter flags the field even for null; Write skips null.
      /// </summary>
      public USBDeviceSettings Settings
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
      /// One presence flag for settings.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool settings;
      }

      public SetUSBDeviceSettings_args() {
      }

      /// <summary>
      /// Reads field 1 as a nested USBDeviceSettings; any other id or type is skipped.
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
                  // A new settings object per read, filled by its own Read.
                  Settings = new USBDeviceSettings();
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

      /// <summary>
      /// Writes settings as struct field 1 when flagged and non-null, then the stop marker.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("SetUSBDeviceSettings_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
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
      /// Lists Settings only when flagged and non-null.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("SetUSBDeviceSettings_args(");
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
    public partial class SetUSBDeviceSettings_result : TBase
    {
      /// <summary>
      /// Result struct of SetUSBDeviceSettings; default OK is ignored unless the flag is set.
      /// </summary>
      private RESULT _success;

      public RESULT Success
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

      public SetUSBDeviceSettings_result() {
      }

      /// <summary>
      /// Reads i32 field 1 into Success; absent or mistyped leaves the flag false.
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
                  // Cast without a range check, like the other RESULT reads.
                  Success = (RESULT)iprot.ReadI32();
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
      /// Writes i32 field 1 only when flagged.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("SetUSBDeviceSettings_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)Success);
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
      /// Shows the RESULT name when flagged.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("SetUSBDeviceSettings_result(");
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
    public partial class ExecuteUSBDeviceCommand_args : TBase
    {
      /// <summary>
      /// Argument struct of ExecuteUSBDeviceCommand: one string field, id 1.
      /// </summary>
      private string _command;

      /// <summary>
      /// Setter flags the field even for null; Write skips null.
      /// </summary>
      public string Command
      {
        get
        {
          return _command;
        }
        set
        {
          __isset.command = true;
          this._command = value;
        }
      }


      /// <summary>
      /// One presence flag for command.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool command;
      }

      public ExecuteUSBDeviceCommand_args() {
      }

      /// <summary>
      /// Reads the command text from string field 1; other ids and types are skipped.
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
                  // The decoded string is stored as received, with no trimming or validation.
                  Command = iprot.ReadString();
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
      /// Writes command as string field 1 when flagged and non-null.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("ExecuteUSBDeviceCommand_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Command != null && __isset.command) {
            field.Name = "command";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Command);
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
      /// Prints the raw command text when present.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("ExecuteUSBDeviceCommand_args(");
        bool __first = true;
        if (Command != null && __isset.command) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Command: ");
          __sb.Append(Command);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class ExecuteUSBDeviceCommand_result : TBase
    {
      /// <summary>
      /// Result struct of ExecuteUSBDeviceCommand; only the flag tells a sent OK from an absent
      /// field.
      /// </summary>
      private RESULT _success;

      public RESULT Success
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

      public ExecuteUSBDeviceCommand_result() {
      }

      /// <summary>
      /// Reads i32 field 1 into Success.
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
                  // Cast to RESULT without a range check.
                  Success = (RESULT)iprot.ReadI32();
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
      /// Writes i32 field 1 only when flagged.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("ExecuteUSBDeviceCommand_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)Success);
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
      /// Shows the RESULT name when flagged.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("ExecuteUSBDeviceCommand_result(");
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
    public partial class PreConnect_args : TBase
    {


      /// <summary>
      /// Argument struct of PreConnect with no fields; its Isset struct is empty.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public PreConnect_args() {
      }

      /// <summary>
      /// Reads nothing, but any fields present are consumed by the skip branch up to the stop
      /// marker.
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
              // Every id lands here, since no field is known.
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
      /// Writes an empty struct: begin, stop marker, end.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("PreConnect_args");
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
      /// Always prints the name with empty parentheses.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("PreConnect_args(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class PreConnect_result : TBase
    {
      /// <summary>
      /// Result struct of PreConnect, carrying one RESULT in field 1.
      /// </summary>
      private RESULT _success;

      public RESULT Success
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

      public PreConnect_result() {
      }

      /// <summary>
      /// Reads i32 field 1 into Success; any other field is skipped.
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
                  // Cast to RESULT without a range check.
                  Success = (RESULT)iprot.ReadI32();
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
      /// Writes i32 field 1 only when flagged.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("PreConnect_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)Success);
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
      /// Shows the RESULT name when flagged.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("PreConnect_result(");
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
    public partial class Connect_args : TBase
    {


      /// <summary>
      /// Argument struct of Connect with no fields.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public Connect_args() {
      }

      /// <summary>
      /// Consumes any fields present without storing them.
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
      /// Writes an empty struct.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("Connect_args");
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
      /// Always prints the name with empty parentheses.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("Connect_args(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class Connect_result : TBase
    {
      /// <summary>
      /// Result struct of Connect, carrying one RESULT in field 1.
      /// </summary>
      private RESULT _success;

      public RESULT Success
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

      public Connect_result() {
      }

      /// <summary>
      /// Reads i32 field 1 into Success; a missing field leaves the flag false.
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
                  // Cast to RESULT without a range check.
                  Success = (RESULT)iprot.ReadI32();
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
      /// Writes i32 field 1 only when flagged.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("Connect_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)Success);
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
      /// Shows the RESULT name when flagged.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("Connect_result(");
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
    public partial class ConnectTest_args : TBase
    {
      /// <summary>
      /// Argument struct of ConnectTest: one bool field, id 1. Unset and false read the same to the
      /// server's handler.
      /// </summary>
      private bool _measuredFloats;

      /// <summary>
      /// The setter flags the field for either value, so an assigned false is written explicitly.
      /// </summary>
      public bool MeasuredFloats
      {
        get
        {
          return _measuredFloats;
        }
        set
        {
          __isset.measuredFloats = true;
          this._measuredFloats = value;
        }
      }


      /// <summary>
      /// One presence flag for measuredFloats.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool measuredFloats;
      }

      public ConnectTest_args() {
      }

      /// <summary>
      /// Reads bool field 1; any other id or type is skipped and the value stays false.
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
                  // The read value replaces the default and sets the flag.
                  MeasuredFloats = iprot.ReadBool();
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
      /// Writes bool field 1 when flagged; as a value type it needs no null check.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("ConnectTest_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.measuredFloats) {
            field.Name = "measuredFloats";
            field.Type = TType.Bool;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(MeasuredFloats);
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
      /// Prints True or False when flagged, using bool's own text.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("ConnectTest_args(");
        bool __first = true;
        if (__isset.measuredFloats) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("MeasuredFloats: ");
          __sb.Append(MeasuredFloats);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class ConnectTest_result : TBase
    {
      /// <summary>
      /// Result struct of ConnectTest, carrying one RESULT in field 1.
      /// </summary>
      private RESULT _success;

      public RESULT Success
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

      public ConnectTest_result() {
      }

      /// <summary>
      /// Reads i32 field 1 into Success.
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
                  // Cast to RESULT without a range check.
                  Success = (RESULT)iprot.ReadI32();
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
      /// Writes i32 field 1 only when flagged.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("ConnectTest_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)Success);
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
      /// Shows the RESULT name when flagged.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("ConnectTest_result(");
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
    public partial class Disconnect_args : TBase
    {
      /// <summary>
      /// Argument struct of Disconnect: one enum field sent as i32, id 1. Unset reads as CONTINUE,
      /// the enum's 0.
      /// </summary>
      private DisconnectOptions _option;

      /// <summary>
      /// The setter flags the field for any value, CONTINUE included.
      /// </summary>
      public DisconnectOptions Option
      {
        get
        {
          return _option;
        }
        set
        {
          __isset.option = true;
          this._option = value;
        }
      }


      /// <summary>
      /// One presence flag for option.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool option;
      }

      public Disconnect_args() {
      }

      /// <summary>
      /// Reads i32 field 1 and casts it to DisconnectOptions; other ids and types are skipped.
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
                  // Cast without a range check: a received 7 is stored as an unnamed value 7.
                  Option = (DisconnectOptions)iprot.ReadI32();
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
      /// Writes the option when flagged.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("Disconnect_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.option) {
            field.Name = "option";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            // The enum's number is written as i32, for example ABORT as 1.
            oprot.WriteI32((int)Option);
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
      /// Shows the member name, or the bare number for an unnamed value.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("Disconnect_args(");
        bool __first = true;
        if (__isset.option) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Option: ");
          __sb.Append(Option);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class Disconnect_result : TBase
    {
      /// <summary>
      /// Result struct of Disconnect, carrying one RESULT in field 1.
      /// </summary>
      private RESULT _success;

      public RESULT Success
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

      public Disconnect_result() {
      }

      /// <summary>
      /// Reads i32 field 1 into Success.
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
                  // Cast to RESULT without a range check.
                  Success = (RESULT)iprot.ReadI32();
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
      /// Writes i32 field 1 only when flagged.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("Disconnect_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)Success);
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
      /// Shows the RESULT name when flagged.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("Disconnect_result(");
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
    public partial class GetAvailableBytes_args : TBase
    {


      /// <summary>
      /// Argument struct of GetAvailableBytes with no fields.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public GetAvailableBytes_args() {
      }

      /// <summary>
      /// Consumes any fields present without storing them.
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
      /// Writes an empty struct.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("GetAvailableBytes_args");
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
      /// Always prints the name with empty parentheses.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("GetAvailableBytes_args(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class GetAvailableBytes_result : TBase
    {
      /// <summary>
      /// Result struct of GetAvailableBytes: a 64-bit count whose default 0 is indistinguishable
      /// from a real 0 except through the flag.
      /// </summary>
      private long _success;

      public long Success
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

      public GetAvailableBytes_result() {
      }

      /// <summary>
      /// Reads i64 field 1 into Success; a field with the same id but another type is skipped.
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
                if (field.Type == TType.I64) {
                  // ReadI64 covers the full long range, so no narrowing happens.
                  Success = iprot.ReadI64();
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
      /// Writes Success as i64 field 1 when flagged.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("GetAvailableBytes_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.I64;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI64(Success);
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
      /// Prints the count in decimal when flagged.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("GetAvailableBytes_result(");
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
    public partial class ReadPacket_args : TBase
    {


      /// <summary>
      /// Argument struct of ReadPacket with no fields.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public ReadPacket_args() {
      }

      /// <summary>
      /// Consumes any fields present without storing them.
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
      /// Writes an empty struct.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("ReadPacket_args");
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
      /// Always prints the name with empty parentheses.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("ReadPacket_args(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class ReadPacket_result : TBase
    {
      /// <summary>
      /// Result struct of ReadPacket, carrying one Packet as struct field 1.
      /// </summary>
      private Packet _success;

      /// <summary>
      /// Setting Success to null still raises the flag, yet Write leaves the field out, so the
      /// reader sees no result.
      /// </summary>
      public Packet Success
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

      public ReadPacket_result() {
      }

      /// <summary>
      /// Reads struct field 1 into a new Packet; other ids and types are skipped.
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
                  // A fresh Packet per read, filled by its own Read one nesting level deeper.
                  Success = new Packet();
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

      /// <summary>
      /// Writes the Packet as struct field 1 when flagged and non-null.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("ReadPacket_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // This null check is what turns a null from the implementation into a missing result on
          // the client.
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
      /// Prints the Packet's own text when present.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("ReadPacket_result(");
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
    public partial class ReadSuperPacket_args : TBase
    {


      /// <summary>
      /// Argument struct of ReadSuperPacket with no fields.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public ReadSuperPacket_args() {
      }

      /// <summary>
      /// Consumes any fields present without storing them.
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
      /// Writes an empty struct.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("ReadSuperPacket_args");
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
      /// Always prints the name with empty parentheses.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("ReadSuperPacket_args(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class ReadSuperPacket_result : TBase
    {
      /// <summary>
      /// Result struct of ReadSuperPacket, carrying one Packet as struct field 1.
      /// </summary>
      private Packet _success;

      public Packet Success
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

      public ReadSuperPacket_result() {
      }

      /// <summary>
      /// Reads struct field 1 into a new Packet; other ids and types are skipped.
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
                  // A fresh Packet per read.
                  Success = new Packet();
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

      /// <summary>
      /// Writes the Packet as struct field 1 when flagged and non-null.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("ReadSuperPacket_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // A null Success is left out, which the client reports as MissingResult.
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
      /// Prints the Packet's own text when present.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("ReadSuperPacket_result(");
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
    public partial class WritePacket_args : TBase
    {
      /// <summary>
      /// Argument struct of WritePacket: one Packet, struct field 1.
      /// </summary>
      private Packet _p;

      /// <summary>
      /// Setter flags the field even for null; Write skips null.
      /// </summary>
      public Packet P
      {
        get
        {
          return _p;
        }
        set
        {
          __isset.p = true;
          this._p = value;
        }
      }


      /// <summary>
      /// One presence flag for p.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool p;
      }

      public WritePacket_args() {
      }

      /// <summary>
      /// Reads struct field 1 into a new Packet; other ids and types are skipped.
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
                  // A fresh Packet per read, filled by its own Read.
                  P = new Packet();
                  P.Read(iprot);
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
      /// Writes p as struct field 1 when flagged and non-null.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("WritePacket_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (P != null && __isset.p) {
            field.Name = "p";
            field.Type = TType.Struct;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            P.Write(oprot);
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
      /// Prints the Packet's own text when present.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("WritePacket_args(");
        bool __first = true;
        if (P != null && __isset.p) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("P: ");
          __sb.Append(P);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class WritePacket_result : TBase
    {
      /// <summary>
      /// Result struct of WritePacket, carrying one RESULT in field 1.
      /// </summary>
      private RESULT _success;

      public RESULT Success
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

      public WritePacket_result() {
      }

      /// <summary>
      /// Reads i32 field 1 into Success.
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
                  // Cast to RESULT without a range check.
                  Success = (RESULT)iprot.ReadI32();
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
      /// Writes i32 field 1 only when flagged.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("WritePacket_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)Success);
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
      /// Shows the RESULT name when flagged.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("WritePacket_result(");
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
    public partial class WriteChar_args : TBase
    {
      /// <summary>
      /// Argument struct of WriteChar: a signed byte as field 1 and a bool as field 2, each with
      /// its own flag.
      /// </summary>
      private sbyte _character;
      /// <summary>
      /// Default false is what the server sees when field 2 is not sent.
      /// </summary>
      private bool _checkbusy;

      /// <summary>
      /// Signed 8-bit, matching the Thrift byte type: a value such as 200 cannot be stored; the
      /// range is -128 to 127.
      /// </summary>
      public sbyte Character
      {
        get
        {
          return _character;
        }
        set
        {
          __isset.character = true;
          this._character = value;
        }
      }

      /// <summary>
      /// The setter flags the field for either value.
      /// </summary>
      public bool Checkbusy
      {
        get
        {
          return _checkbusy;
        }
        set
        {
          __isset.checkbusy = true;
          this._checkbusy = value;
        }
      }


      /// <summary>
      /// Two independent flags, so either field can be sent without the other.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool character;
        public bool checkbusy;
      }

      public WriteChar_args() {
      }

      /// <summary>
      /// Reads the two fields in whatever order they arrive; a field with the wrong type is skipped
      /// and keeps its default.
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
                if (field.Type == TType.Byte) {
                  // ReadByte yields an sbyte, stored without conversion.
                  Character = iprot.ReadByte();
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.Bool) {
                  // Field 2 is read only when its wire type is bool.
                  Checkbusy = iprot.ReadBool();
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
      /// Writes each flagged field in id order, then the stop marker.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("WriteChar_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // Byte field 1 needs no null check, being a value type.
          if (__isset.character) {
            field.Name = "character";
            field.Type = TType.Byte;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteByte(Character);
            oprot.WriteFieldEnd();
          }
          // Bool field 2 follows independently of field 1.
          if (__isset.checkbusy) {
            field.Name = "checkbusy";
            field.Type = TType.Bool;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Checkbusy);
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
      /// Lists the flagged fields separated by ", ".
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("WriteChar_args(");
        bool __first = true;
        if (__isset.character) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Character: ");
          __sb.Append(Character);
        }
        // Here __first decides the separator: with both set the text is "WriteChar_args(Character:
        // 65, Checkbusy: True)".
        if (__isset.checkbusy) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Checkbusy: ");
          __sb.Append(Checkbusy);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class WriteChar_result : TBase
    {
      /// <summary>
      /// Result struct of WriteChar, carrying one RESULT in field 1.
      /// </summary>
      private RESULT _success;

      public RESULT Success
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

      public WriteChar_result() {
      }

      /// <summary>
      /// Reads i32 field 1 into Success.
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
                  // Cast to RESULT without a range check.
                  Success = (RESULT)iprot.ReadI32();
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
      /// Writes i32 field 1 only when flagged.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("WriteChar_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)Success);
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
      /// Shows the RESULT name when flagged.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("WriteChar_result(");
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
    public partial class LoadFile_args : TBase
    {
      /// <summary>
      /// Argument struct of LoadFile: one string field, id 1.
      /// </summary>
      private string _filename;

      /// <summary>
      /// Setter flags the field even for null; Write skips null.
      /// </summary>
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
      /// One presence flag for filename.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool filename;
      }

      public LoadFile_args() {
      }

      /// <summary>
      /// Reads the name from string field 1; other ids and types are skipped.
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
                  // The name is stored as received, with no path checks here.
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

      /// <summary>
      /// Writes filename as string field 1 when flagged and non-null.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("LoadFile_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Filename != null && __isset.filename) {
            field.Name = "filename";
            field.Type = TType.String;
            field.ID = 1;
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
      /// Prints the name when present.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("LoadFile_args(");
        bool __first = true;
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
    public partial class LoadFile_result : TBase
    {
      /// <summary>
      /// Result struct of LoadFile, carrying one RESULT in field 1.
      /// </summary>
      private RESULT _success;

      public RESULT Success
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
      /// Reads i32 field 1 into Success.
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
                  // Cast to RESULT without a range check.
                  Success = (RESULT)iprot.ReadI32();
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
      /// Writes i32 field 1 only when flagged.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("LoadFile_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)Success);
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
      /// Shows the RESULT name when flagged.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("LoadFile_result(");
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
    public partial class DeleteFile_args : TBase
    {
      /// <summary>
      /// Argument struct of DeleteFile: one string field, id 1.
      /// </summary>
      private string _filename;

      /// <summary>
      /// Setter flags the field even for null; Write skips null.
      /// </summary>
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
      /// One presence flag for filename.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool filename;
      }

      public DeleteFile_args() {
      }

      /// <summary>
      /// Reads the name from string field 1; other ids and types are skipped.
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
                  // The name is stored as received, with no path checks here.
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

      /// <summary>
      /// Writes filename as string field 1 when flagged and non-null.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("DeleteFile_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Filename != null && __isset.filename) {
            field.Name = "filename";
            field.Type = TType.String;
            field.ID = 1;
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
      /// Prints the name when present.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("DeleteFile_args(");
        bool __first = true;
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
      /// Result struct of DeleteFile, carrying one RESULT in field 1.
      /// </summary>
      private RESULT _success;

      public RESULT Success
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

      public DeleteFile_result() {
      }

      /// <summary>
      /// Reads i32 field 1 into Success.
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
                  // Cast to RESULT without a range check.
                  Success = (RESULT)iprot.ReadI32();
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
      /// Writes i32 field 1 only when flagged.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("DeleteFile_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)Success);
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
      /// Shows the RESULT name when flagged.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("DeleteFile_result(");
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
    public partial class UploadFile_args : TBase
    {
      /// <summary>
      /// Argument struct of UploadFile: a file name as string field 1 and the content as binary
      /// field 2.
      /// </summary>
      private string _filename;
      /// <summary>
      /// Holds the whole content at once; nothing here splits it into parts.
      /// </summary>
      private byte[] _data;

      /// <summary>
      /// Setter flags the field even for null; Write skips null.
      /// </summary>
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
      /// The array is stored by reference, so changing it after assignment but before Write changes
      /// what is sent.
      /// </summary>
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
      /// Independent flags for the name and the content.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool filename;
        public bool data;
      }

      public UploadFile_args() {
      }

      /// <summary>
      /// Reads the two fields in any order; a field of the wrong type is skipped and stays null.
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
                  // The name is stored as received.
                  Filename = iprot.ReadString();
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                // Binary shares Thrift's string type code, so field 2 is checked against
                // TType.String.
                if (field.Type == TType.String) {
                  // ReadBinary returns the raw bytes, with no text decoding.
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

      /// <summary>
      /// Writes the flagged, non-null fields in id order, then the stop marker.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("UploadFile_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Filename != null && __isset.filename) {
            field.Name = "filename";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Filename);
            oprot.WriteFieldEnd();
          }
          // An empty array is not null, so a zero-length file is still sent as field 2.
          if (Data != null && __isset.data) {
            field.Name = "data";
            field.Type = TType.String;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            // Written as binary under the string type code, matching the reader above.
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

      /// <summary>
      /// Lists the flagged, non-null fields, separated by ", ".
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("UploadFile_args(");
        bool __first = true;
        if (Filename != null && __isset.filename) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Filename: ");
          __sb.Append(Filename);
        }
        if (Data != null && __isset.data) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Data: ");
          // Append receives the array as an object, so the text shows its type name, not its
          // bytes.
          __sb.Append(Data);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class UploadFile_result : TBase
    {
      /// <summary>
      /// Result struct of UploadFile, carrying one RESULT in field 1.
      /// </summary>
      private RESULT _success;

      public RESULT Success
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

      public UploadFile_result() {
      }

      /// <summary>
      /// Reads i32 field 1 into Success.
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
                  // Cast to RESULT without a range check.
                  Success = (RESULT)iprot.ReadI32();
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
      /// Writes i32 field 1 only when flagged.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("UploadFile_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)Success);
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
      /// Shows the RESULT name when flagged.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("UploadFile_result(");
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
    public partial class GetDeviceRecord_args : TBase
    {


      /// <summary>
      /// Argument struct of GetDeviceRecord with no fields.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public GetDeviceRecord_args() {
      }

      /// <summary>
      /// Consumes any fields present without storing them.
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
      /// Writes an empty struct.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("GetDeviceRecord_args");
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
      /// Always prints the name with empty parentheses.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("GetDeviceRecord_args(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class GetDeviceRecord_result : TBase
    {
      /// <summary>
      /// Result struct of GetDeviceRecord, carrying one DeviceRecord as struct field 1.
      /// </summary>
      private DeviceRecord _success;

      public DeviceRecord Success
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

      public GetDeviceRecord_result() {
      }

      /// <summary>
      /// Reads struct field 1 into a new DeviceRecord; other ids and types are skipped.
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
                  // A fresh record per read, filled by its own Read.
                  Success = new DeviceRecord();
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

      /// <summary>
      /// Writes the record as struct field 1 when flagged and non-null.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("GetDeviceRecord_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // A null Success is left out, which the client reports as MissingResult.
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
      /// Prints the record's own text when present.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("GetDeviceRecord_result(");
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
    public partial class GetDeviceSettings_args : TBase
    {


      /// <summary>
      /// Argument struct of GetDeviceSettings with no fields.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public GetDeviceSettings_args() {
      }

      /// <summary>
      /// Consumes any fields present without storing them.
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
      /// Writes an empty struct.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("GetDeviceSettings_args");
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
      /// Always prints the name with empty parentheses.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("GetDeviceSettings_args(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class GetDeviceSettings_result : TBase
    {
      /// <summary>
      /// Result struct of GetDeviceSettings, carrying one DeviceSettings as struct field 1.
      /// </summary>
      private DeviceSettings _success;

      public DeviceSettings Success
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

      public GetDeviceSettings_result() {
      }

      /// <summary>
      /// Reads struct field 1 into a new DeviceSettings; other ids and types are skipped.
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
                  // A fresh settings object per read.
                  Success = new DeviceSettings();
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

      /// <summary>
      /// Writes the settings as struct field 1 when flagged and non-null.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("GetDeviceSettings_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // A null Success is left out, which the client reports as MissingResult.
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
      /// Prints the settings' own text when present.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("GetDeviceSettings_result(");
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
    public partial class GetCalibrationData_args : TBase
    {


      /// <summary>
      /// Argument struct of GetCalibrationData with no fields.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public GetCalibrationData_args() {
      }

      /// <summary>
      /// Consumes any fields present without storing them.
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
      /// Writes an empty struct.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("GetCalibrationData_args");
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
      /// Always prints the name with empty parentheses.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("GetCalibrationData_args(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class GetCalibrationData_result : TBase
    {
      /// <summary>
      /// Result struct of GetCalibrationData, carrying one CalibrationData as struct field 1.
      /// </summary>
      private CalibrationData _success;

      public CalibrationData Success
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

      public GetCalibrationData_result() {
      }

      /// <summary>
      /// Reads struct field 1 into a new CalibrationData; other ids and types are skipped.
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
                  // A fresh object per read, filled by its own Read.
                  Success = new CalibrationData();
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

      /// <summary>
      /// Writes the data as struct field 1 when flagged and non-null.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("GetCalibrationData_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          // A null Success is left out, which the client reports as MissingResult.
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
      /// Prints the data's own text when present.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("GetCalibrationData_result(");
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
    public partial class SetCalibrationData_args : TBase
    {
      /// <summary>
      /// Argument struct of SetCalibrationData: the data as struct field 1 and ApplyToDevice as
      /// bool field 2.
      /// </summary>
      private CalibrationData _data;
      /// <summary>
      /// Default false is what the server sees when field 2 is absent.
      /// </summary>
      private bool _ApplyToDevice;

      /// <summary>
      /// Setter flags the field even for null; Write skips null.
      /// </summary>
      public CalibrationData Data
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
      /// The setter flags the field for either value, so an assigned false is written.
      /// </summary>
      public bool ApplyToDevice
      {
        get
        {
          return _ApplyToDevice;
        }
        set
        {
          __isset.ApplyToDevice = true;
          this._ApplyToDevice = value;
        }
      }


      /// <summary>
      /// Independent flags for data and ApplyToDevice.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool data;
        public bool ApplyToDevice;
      }

      public SetCalibrationData_args() {
      }

      /// <summary>
      /// Reads both fields in any order; a field with the wrong type is skipped and keeps its
      /// default.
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
                  // A fresh CalibrationData per read, filled by its own Read.
                  Data = new CalibrationData();
                  Data.Read(iprot);
                } else { 
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.Bool) {
                  // Field 2 is taken only when its wire type is bool.
                  ApplyToDevice = iprot.ReadBool();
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
      /// Writes the flagged fields in id order; data also needs to be non-null.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("SetCalibrationData_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Data != null && __isset.data) {
            field.Name = "data";
            field.Type = TType.Struct;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            Data.Write(oprot);
            oprot.WriteFieldEnd();
          }
          // The bool is written whenever flagged, independent of whether data was written.
          if (__isset.ApplyToDevice) {
            field.Name = "ApplyToDevice";
            field.Type = TType.Bool;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(ApplyToDevice);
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
      /// Lists the flagged fields separated by ", ".
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("SetCalibrationData_args(");
        bool __first = true;
        if (Data != null && __isset.data) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Data: ");
          __sb.Append(Data);
        }
        // With both fields set, the separator check adds ", " before "ApplyToDevice: ".
        if (__isset.ApplyToDevice) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("ApplyToDevice: ");
          __sb.Append(ApplyToDevice);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class SetCalibrationData_result : TBase
    {
      /// <summary>
      /// Result struct of SetCalibrationData, carrying one RESULT in field 1.
      /// </summary>
      private RESULT _success;

      public RESULT Success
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

      public SetCalibrationData_result() {
      }

      /// <summary>
      /// Reads i32 field 1 into Success.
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
                  // Cast to RESULT without a range check.
                  Success = (RESULT)iprot.ReadI32();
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
      /// Writes i32 field 1 only when flagged.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("SetCalibrationData_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)Success);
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
      /// Shows the RESULT name when flagged.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("SetCalibrationData_result(");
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
      /// Argument struct of RunMethod with no fields.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public RunMethod_args() {
      }

      /// <summary>
      /// Consumes any fields present without storing them.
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
      /// Writes an empty struct.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("RunMethod_args");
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
      /// Always prints the name with empty parentheses.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("RunMethod_args(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class RunMethod_result : TBase
    {
      /// <summary>
      /// Result struct of RunMethod, carrying one RESULT in field 1.
      /// </summary>
      private RESULT _success;

      public RESULT Success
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

      public RunMethod_result() {
      }

      /// <summary>
      /// Reads i32 field 1 into Success.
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
                  // Cast to RESULT without a range check.
                  Success = (RESULT)iprot.ReadI32();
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
      /// Writes i32 field 1 only when flagged.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("RunMethod_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)Success);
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
      /// Shows the RESULT name when flagged.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("RunMethod_result(");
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
    public partial class SetDeviceDisplaySerial_args : TBase
    {
      /// <summary>
      /// Argument struct of SetDeviceDisplaySerial: one string field, id 1.
      /// </summary>
      private string _displaySerial;

      /// <summary>
      /// Setter flags the field even for null; Write skips null.
      /// </summary>
      public string DisplaySerial
      {
        get
        {
          return _displaySerial;
        }
        set
        {
          __isset.displaySerial = true;
          this._displaySerial = value;
        }
      }


      /// <summary>
      /// One presence flag for displaySerial.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool displaySerial;
      }

      public SetDeviceDisplaySerial_args() {
      }

      /// <summary>
      /// Reads the serial text from string field 1; other ids and types are skipped.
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
                  // The text is stored as received, with no format check.
                  DisplaySerial = iprot.ReadString();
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
      /// Writes displaySerial as string field 1 when flagged and non-null.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("SetDeviceDisplaySerial_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (DisplaySerial != null && __isset.displaySerial) {
            field.Name = "displaySerial";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(DisplaySerial);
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
      /// Prints the serial text when present.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("SetDeviceDisplaySerial_args(");
        bool __first = true;
        if (DisplaySerial != null && __isset.displaySerial) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("DisplaySerial: ");
          __sb.Append(DisplaySerial);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class SetDeviceDisplaySerial_result : TBase
    {
      /// <summary>
      /// Result struct of SetDeviceDisplaySerial, carrying one RESULT in field 1.
      /// </summary>
      private RESULT _success;

      public RESULT Success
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

      public SetDeviceDisplaySerial_result() {
      }

      /// <summary>
      /// Reads i32 field 1 into Success.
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
                  // Cast to RESULT without a range check.
                  Success = (RESULT)iprot.ReadI32();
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
      /// Writes i32 field 1 only when flagged.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("SetDeviceDisplaySerial_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)Success);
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
      /// Shows the RESULT name when flagged.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("SetDeviceDisplaySerial_result(");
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
    public partial class RunRecovery_args : TBase
    {


      /// <summary>
      /// Argument struct of RunRecovery with no fields.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
      }

      public RunRecovery_args() {
      }

      /// <summary>
      /// Consumes any fields present without storing them.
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
      /// Writes an empty struct.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("RunRecovery_args");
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
      /// Always prints the name with empty parentheses.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("RunRecovery_args(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class RunRecovery_result : TBase
    {
      /// <summary>
      /// Result struct of RunRecovery, carrying one RESULT in field 1.
      /// </summary>
      private RESULT _success;

      public RESULT Success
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

      public RunRecovery_result() {
      }

      /// <summary>
      /// Reads i32 field 1 into Success.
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
                  // Cast to RESULT without a range check.
                  Success = (RESULT)iprot.ReadI32();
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
      /// Writes i32 field 1 only when flagged.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("RunRecovery_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)Success);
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
      /// Shows the RESULT name when flagged.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("RunRecovery_result(");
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
    public partial class SetFileAppendix_args : TBase
    {
      /// <summary>
      /// Argument struct of SetFileAppendix: one string field, id 1, whose wire name is "Appendix".
      /// </summary>
      private string _Appendix;

      /// <summary>
      /// Setter flags the field even for null; Write skips null.
      /// </summary>
      public string Appendix
      {
        get
        {
          return _Appendix;
        }
        set
        {
          __isset.Appendix = true;
          this._Appendix = value;
        }
      }


      /// <summary>
      /// One presence flag, named like the property.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool Appendix;
      }

      public SetFileAppendix_args() {
      }

      /// <summary>
      /// Reads the text from string field 1; other ids and types are skipped.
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
                  // Stored as received, with no check of its content.
                  Appendix = iprot.ReadString();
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
      /// Writes Appendix as string field 1 when flagged and non-null.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("SetFileAppendix_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Appendix != null && __isset.Appendix) {
            field.Name = "Appendix";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Appendix);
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
      /// Prints the text when present.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("SetFileAppendix_args(");
        bool __first = true;
        if (Appendix != null && __isset.Appendix) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Appendix: ");
          __sb.Append(Appendix);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class SetFileAppendix_result : TBase
    {
      /// <summary>
      /// Result struct of SetFileAppendix, carrying one RESULT in field 1.
      /// </summary>
      private RESULT _success;

      public RESULT Success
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

      public SetFileAppendix_result() {
      }

      /// <summary>
      /// Reads i32 field 1 into Success.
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
                  // Cast to RESULT without a range check.
                  Success = (RESULT)iprot.ReadI32();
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
      /// Writes i32 field 1 only when flagged.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("SetFileAppendix_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)Success);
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
      /// Shows the RESULT name when flagged.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("SetFileAppendix_result(");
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
    public partial class SetMeasProject_args : TBase
    {
      /// <summary>
      /// Argument struct of SetMeasProject: one string field, id 1, whose wire name is "Project".
      /// </summary>
      private string _Project;

      /// <summary>
      /// Setter flags the field even for null; Write skips null.
      /// </summary>
      public string Project
      {
        get
        {
          return _Project;
        }
        set
        {
          __isset.Project = true;
          this._Project = value;
        }
      }


      /// <summary>
      /// One presence flag, named like the property.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool Project;
      }

      public SetMeasProject_args() {
      }

      /// <summary>
      /// Reads the text from string field 1; other ids and types are skipped.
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
                  // Stored as received, with no check of its content.
                  Project = iprot.ReadString();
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
      /// Writes Project as string field 1 when flagged and non-null.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("SetMeasProject_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Project != null && __isset.Project) {
            field.Name = "Project";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Project);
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
      /// Prints the text when present.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("SetMeasProject_args(");
        bool __first = true;
        if (Project != null && __isset.Project) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Project: ");
          __sb.Append(Project);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }


    [Serializable]
    public partial class SetMeasProject_result : TBase
    {
      /// <summary>
      /// Result struct of SetMeasProject, carrying one RESULT in field 1; the last call pair in
      /// this service.
      /// </summary>
      private RESULT _success;

      public RESULT Success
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

      public SetMeasProject_result() {
      }

      /// <summary>
      /// Reads i32 field 1 into Success; absent or mistyped leaves the flag false, so the client
      /// throws MissingResult.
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
                  // Cast to RESULT without a range check.
                  Success = (RESULT)iprot.ReadI32();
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
      /// Writes i32 field 1 only when flagged, then the stop marker.
      /// </summary>
      public void Write(TProtocol oprot) {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("SetMeasProject_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "success";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)Success);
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
      /// Shows the RESULT name when flagged, otherwise empty parentheses.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("SetMeasProject_result(");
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

  }
}
