/*
 * Decodes one device packet chosen by its id and returns the bytes that stand for it. For most ids
 * the packet bytes are copied into one of Config's active record fields, Config's processing steps
 * run, and Config writes tagged rows into a ByteQueue that is returned as an array. Some ids
 * return early with an array Config builds, or with the input data unchanged. Config keeps its
 * state between calls, so what one packet sets, such as the start record or scale settings, is
 * available to later packets.
 */
using System;
using NLog;
using Shared;
using ThriftDataServer;

namespace DataServer
{
    /// <summary>
    /// Turns the raw packets of one device into processed data. Each data record is decoded by
    /// Config and comes back as a row of tagged records (tag 4 X/Y/Z, 5 flags, 6 idle values, 7
    /// 32 channels, 8 FRA, 11 peripheral, 14 Rs/Cs, ...); Config's IDF buffers then hold what
    /// DeviceBase.WriteToIDF stores for this packet. Packets without a decoder pass through unchanged.
    /// </summary>
    internal class PacketProcessor
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Built once in the constructor and reused for every packet, so decoding state set by
        /// earlier packets carries into later ones.
        /// </summary>
        internal PacketProcessorConfig Config;

        /// <summary>
        /// The open batch index while a batch runs, otherwise null.
        /// </summary>
        internal StorageDatabase BatchStorage { get; set; }

        /// <summary>
        /// False after a measurement of a DataSecure file was aborted: packets then pass through
        /// without decoding until the next start.
        /// </summary>
        internal bool ProcessData { get; set; }

        internal TDeviceTempSource TempSource { get; set; }

        /// <summary>
        /// A temperature result (program exit code or analog reading) for the manager.
        /// </summary>
        internal event EventHandler<PexeEndedEventArgs> receiveTemp;

        /// <summary>
        /// Forwards Config's PcExeEnded as receiveTemp with this processor as sender, so
        /// subscribers never see the config object. Decoding is switched on from the start.
        /// </summary>
        internal PacketProcessor(string serialNumber)
        {
            Config = new PacketProcessorConfig(serialNumber);
            Config.PcExeEnded += (sender, e) => receiveTemp?.Invoke(this, e);
            ProcessData = true;
        }

        /// <summary>
        /// p is passed by ref because Config.ProcessMethod takes it by ref, and the p.Data returned
        /// for a method packet is whatever that call leaves there. Cases that break return the
        /// queued rows; the other cases return their own array.
        /// </summary>
        internal byte[] RawToData(ref Packet p)
        {
            // The reset runs before the pass-through check, so a packet that is not decoded leaves
            // no IDF data from the previous packet behind.
            Config.ResetIDFdata();
            if (!ProcessData || p.Data == null)
            {
                return p.Data;
            }

            // Collects the tagged rows that the AddDataType and similar calls write; its contents
            // become the return value for every case that breaks.
            ByteQueue result = new ByteQueue(256);
            byte[] d = p.Data;
            try
            {
                switch (p.Id)
                {
                    case (int)PacketID.RMETHOD:
                        Config.ProcessMethod(ref p);
                        return p.Data;
                    case (int)PacketID.PEXE:
                        // Copies at most 32 bytes into the start timestamp, and a shorter packet
                        // leaves the rest of that buffer as it was. The steps after it run in
                        // order, and AddStepAndInterval writes what ProcessStepAndInterval has
                        // just computed.
                        Buffer.BlockCopy(d, 0, Config.StartRecord.TimeStampByteArray, 0, Math.Min(d.Length, 32));
                        Config.SetMethodTimeAndOffset();
                        Config.SetCurrentMuxChannel();
                        Config.ProcessStepAndInterval();
                        Config.AddStepAndInterval(ref result);
                        break;
                    case (int)PacketID.PEXEND:
                        Buffer.BlockCopy(d, 0, Config.EndRecord.TimeStampByteArray, 0, Math.Min(d.Length, 32));
                        Config.CheckEndRecord();
                        Config.ApplyOffset(ref Config.EndRecord);
                        // Clone gives the caller a separate array, so later changes to
                        // Config.EndRecord's buffer do not show through the returned bytes.
                        return (byte[])Config.EndRecord.TimeStampByteArray.Clone();
                    case (int)PacketID.ADC12_RESULT:
                        return Config.ProcessProgress(d);
                    case (int)PacketID.OFF_DATA:
                    case (int)PacketID.PRE_DATA:
                        SetRealRecord(d);
                        byte kind = Config.AddRealRecord();
                        // Only Eoc records (kind 4) are points; OCP and pretreatment go to their own tables.
                        Config.AddDataType4(ref result, true, false, kind == 4);
                        Config.AddDataType5(ref result, true);
                        Config.AddDataType11(ref result);
                        break;
                    case SharedConstants.DATA_RECORD:
                        SetRecord(d);
                        // Rows are added only when AddRecord returns true. Otherwise the packet
                        // produces no rows, and the returned array holds nothing queued by this
                        // case.
                        if (Config.AddRecord())
                        {
                            Config.ProcessRecord();
                            Config.AddDataType4(ref result);
                            Config.AddDataType5(ref result);
                            Config.AddDataType11(ref result);
                        }
                        break;
                    case SharedConstants.FLOAT_RECORD:
                        SetFloatRecord(d);
                        if (Config.AddFloatPoint())
                        {
                            Config.ProcessFloatRecord();
                            Config.AddDataType4(ref result, false, true);
                            Config.AddDataType5(ref result, false, true);
                            Config.AddDataType11(ref result);
                        }
                        break;
                    case SharedConstants.IDLE_RECORD:
                        // Idle records skip AddRecord and ProcessRecord. They only set the boost
                        // type and add idle-value, gain and flag rows.
                        SetRecord(d);
                        Config.SetBoostType();
                        Config.AddDataType6(ref result);
                        Config.AddGainXY(ref result);
                        Config.AddDataType5(ref result);
                        break;
                    case SharedConstants.IDLE_FLOAT_RECORD:
                        SetFloatRecord(d);
                        Config.SetFloatBoostType();
                        Config.AddDataType6(ref result, true);
                        Config.AddDataType5(ref result, false, true);
                        break;
                    case SharedConstants.DC_RECORD:
                    case SharedConstants.DC_FRA_RECORD:
                        // DC packets are parsed by Config straight from the raw bytes. No active
                        // record is filled first.
                        Config.ProcessDCdata(d, ref result);
                        break;
                    case SharedConstants.DC_FLOAT_RECORD:
                        SetFloatRecord(d);
                        Config.ProcessDCFloatdata(d, ref result, false);
                        break;
                    case SharedConstants.FDATA_RECORD:
                        SetFloatRecord(d);
                        Config.ProcessPacket115(d, ref result);
                        break;
                    case SharedConstants.FRA_ANIN_RECORD:
                        SetFloatRecord(d);
                        // d is passed by ref, so Config may replace the array. The length logged
                        // by the catch block is then the length of that new array.
                        Config.ProcessFraFloatPackageAnIn(ref d, ref result, 32);
                        break;
                    case SharedConstants.EI_SINGLE_RECORD:
                        Config.AddFloatRecord(d, ref result);
                        break;
                    case SharedConstants.WE32_RECORD:
                    case SharedConstants.WE32_DUAL_RECORD:
                        SetRecord(d);
                        // The channel payload starts after the 16-byte header that SetRecord
                        // reads, and at most 192 bytes are copied. For example, a 100-byte packet
                        // copies 84 bytes. If the packet is shorter than 16 bytes, the count is
                        // negative, BlockCopy throws, and the catch block logs it.
                        Buffer.BlockCopy(d, 16, Config.ScanWE32Record.data, 0, Math.Min(d.Length - 16, 192));
                        // The dual flag is true only for the WE32_DUAL_RECORD id.
                        Config.AddWE32Record(p.Id == SharedConstants.WE32_DUAL_RECORD);
                        Config.ProcessRecord();
                        Config.AddDataType7(ref result);
                        Config.AddDataType5(ref result);
                        break;
                    case SharedConstants.WE32_24_RECORD:
                        SetRecord(d);
                        // The 24-bit variant uses the same 16-byte header with a payload of up to
                        // 288 bytes, and it is always added as not dual.
                        Buffer.BlockCopy(d, 16, Config.ScanWE32Record24.data, 0, Math.Min(d.Length - 16, 288));
                        Config.AddWE32Record(false);
                        Config.ProcessRecord();
                        Config.AddDataType7(ref result);
                        Config.AddDataType5(ref result);
                        break;
                    case SharedConstants.WE32_FLOAT_RECORD:
                        SetFloatRecord(d);
                        // The float variant's header is 32 bytes, the same span SetFloatRecord
                        // reads, and up to 512 payload bytes follow it.
                        Buffer.BlockCopy(d, 32, Config.ScanWE32RecordFloat.data, 0, Math.Min(d.Length - 32, 512));
                        Config.AddWE32RecordFloat(false);
                        Config.ProcessFloatRecord();
                        Config.AddDataType7(ref result, true);
                        Config.AddDataType5(ref result, false, true);
                        break;
                    case SharedConstants.PULSE_RECORD:
                        return Config.AddPulseRecord(d);
                    case SharedConstants.SCALE_RECORD:
                        Config.ProcessScaleRecord(d);
                        break;
                    case SharedConstants.DATA_SCALE_RECORD:
                        Config.ProcessDataScaleRecord(d);
                        break;
                    case SharedConstants.END_CYCLE_RECORD:
                        return Config.EndCycle();
                    case SharedConstants.NEXT_POT_RECORD:
                        // The first two bytes are passed on as a ushort.
                        Config.NextPot(BitConverter.ToUInt16(d, 0));
                        break;
                    case SharedConstants.RSCS_FRAME_RECORD:
                        ushort[] frame = new ushort[8];
                        // Up to 16 bytes fill the eight ushorts. With a 10-byte packet, frame[0]
                        // to frame[4] are filled and frame[5] to frame[7] stay zero.
                        Buffer.BlockCopy(d, 0, frame, 0, Math.Min(d.Length, 16));
                        Config.ProcessRealtimeFraFrame(ref frame);
                        Config.AddDataType14(ref result);
                        break;
                    case SharedConstants.FAST_SCAN_POINT:
                        // The two ushorts are read from bytes 0 to 1 and 2 to 3 of the packet.
                        Config.AddPoint(BitConverter.ToUInt16(d, 0), BitConverter.ToUInt16(d, 2));
                        Config.ProcessRecord();
                        Config.AddDataType4(ref result);
                        Config.AddDataType5(ref result);
                        break;
                    default:
                        // Ids this switch does not handle are returned exactly as they arrived.
                        return p.Data;
                }
            }
            catch (Exception e)
            {
                // After logging, control falls through to the return below. Rows queued before the
                // exception are still returned, so a failing packet can give partial output.
                logger.Error(e, "Exception in RawToData, id={0} length={1}", p.Id, d.Length);
            }
            return result.ToByteArray();
        }

        /// <summary>
        /// Copies at most 16 bytes into a zeroed buffer, so a shorter packet leaves the trailing
        /// bytes zero. The buffer is then reinterpreted through a pointer as MeasurementDataStruct,
        /// which means that struct must fit in 16 bytes.
        /// </summary>
        private unsafe void SetRecord(byte[] d)
        {
            byte[] record = new byte[16];
            Buffer.BlockCopy(d, 0, record, 0, Math.Min(d.Length, 16));
            fixed (byte* b = record)
            {
                Config.ActiveRecord = *(PacketProcessorData.MeasurementDataStruct*)b;
            }
        }

        /// <summary>
        /// Reads a packed 32-byte layout at fixed offsets, with floats at 2, 6, 10, 14 and 22 and
        /// the time at 26. There is no length check, so a packet shorter than 32 bytes throws here,
        /// and RawToData's catch block logs it.
        /// </summary>
        private void SetFloatRecord(byte[] d)
        {
            Config.ActiveFloatRecord.DataType = d[0];
            Config.ActiveFloatRecord.Flags = d[1];
            Config.ActiveFloatRecord.DataX = BitConverter.ToSingle(d, 2);
            Config.ActiveFloatRecord.DataY = BitConverter.ToSingle(d, 6);
            Config.ActiveFloatRecord.Data1 = BitConverter.ToSingle(d, 10);
            Config.ActiveFloatRecord.Data2 = BitConverter.ToSingle(d, 14);
            Config.ActiveFloatRecord.CR = d[18];
            Config.ActiveFloatRecord.BCR = d[19];
            Config.ActiveFloatRecord.Status = d[20];
            Config.ActiveFloatRecord.PackFlags = d[21];
            Config.ActiveFloatRecord.DataQ = BitConverter.ToSingle(d, 22);
            Config.ActiveFloatRecord.Time = BitConverter.ToUInt32(d, 26);
            Config.ActiveFloatRecord.Config1 = d[30];
            Config.ActiveFloatRecord.Config2 = d[31];
        }

        /// <summary>
        /// The two converted values advance offset, but CR, BCR, Status and Flags are read at fixed
        /// indices 12 to 15. This assumes the two values together take up bytes 0 to 11.
        /// </summary>
        private void SetRealRecord(byte[] d)
        {
            int offset = 0;
            Config.ActiveRealRecord.DataX = Utils.Float6toDouble(ref d, ref offset);
            Config.ActiveRealRecord.DataY = Utils.Float6toDouble(ref d, ref offset);
            Config.ActiveRealRecord.CR = d[12];
            Config.ActiveRealRecord.BCR = d[13];
            Config.ActiveRealRecord.Status = d[14];
            Config.ActiveRealRecord.Flags = d[15];
        }
    }
}
