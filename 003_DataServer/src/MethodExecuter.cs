using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ThriftDataServer;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

using DataServer.Device;
using NLog;

namespace DataServer
{
  class MethodExecuter
  {
    static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();
    DeviceBase Device;
    Packet MT;
    Packet M;
    readonly Packet StartPacket;

    internal MethodExecuter(DataServer.Device.DeviceBase deviceBase)
    {
      Device = deviceBase;
      // Packets are switched to the T format before any method is built.
      Device.UseTPackage();
      StartPacket = new Packet
      {
        Id = (int)PacketID.START_RUN0,
        Data = new byte[2]
      };
    }

    private void DefineMethod(Dictionary<string, string> properties)
    {
      Device.Processor.Config.Method.Parameters = properties;
      
      // Set boost parameters
      Device.Processor.Config.Method.Parameters["_BoostType"] = Device.Processor.Config.BoostTypeActual.ToString("D");
      
      // Init standard method parameters for commonly used methods that depend on each other
      Device.Processor.Config.ProcessMethod();

      // The method is serialised with Thrift binary protocol into the MT packet payload.
      MT = new Packet() { Id = (int)PacketID.RMETHOD };	// Method packet to use with WriteMethod
      try
      {
        using (var output = new MemoryStream())
        {
          using (var outputTrans = new TStreamTransport(output, output))
          {
            using (var oprot = new TBinaryProtocol(outputTrans))
            {
              Device.Processor.Config.Method.Write(oprot);
              MT.Data = output.ToArray();
            }
          }
        }
      }
      catch (Exception ex)
      {
        logger.Error(ex, "Failed to create MT packet");
        throw;
      }
      // Conversion runs only once serialisation has succeeded.
      M = Device.ConvertMT2M(ref MT);	// Create equivalent M packet for the machine to use with WritePacket
	  }

    internal RESULT SendStartPacket()
    {
      return Device.WritePacket(StartPacket);
    }

    public RESULT ExecuteMethod()
    {
      // The stored method (MT) is defined again and its M packet is sent before the start command.
      Packet stored = new Packet();
      Device.RetrieveMethod(ref stored);
      if (Device.Processor.Config.ProcessMethod(ref stored) == RESULT.OK)
      {
        DefineMethod(Device.Processor.Config.Method.Parameters);
        Device.ReceivedMresponse = false;
        Device.WritePacket(M);
        Device.WaitForResponse(ref Device.ReceivedMresponse);
      }
      return SendStartPacket();
    }
  }
}
