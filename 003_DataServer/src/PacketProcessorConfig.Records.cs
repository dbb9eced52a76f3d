/*
 * Converts between packet bytes and the shared record state of this packet processor. A
 * calibration record is serialized into a generic-request packet. Incoming DC, float, scale and
 * pulse records are parsed into shared fields such as ActiveFrecord, ActiveRecord,
 * ActiveFloatRecord, ActiveData and PeripheralGroup, and are then either written into a ByteQueue
 * as data types 4, 5 and 11 or passed on to FRA processing. NewScan resets the per-scan counters
 * and technique flags. ProcessRecord then turns each raw record into X/Y/Z points using those
 * counters, the cycle and level flags and the method parameters. Pulse records are scaled with
 * whatever offsets and scales the last scale record stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
#region using
using ThriftDataServer;
#endregion

namespace DataServer
{
    partial class PacketProcessorConfig
    {
        //•CalDataPage•15•Request for cal data page (from DS manual)
        #region CalDataPage
        internal ThriftDataServer.RESULT CalibrationDataToPacket(ref CalibrationData data, out ThriftDataServer.Packet p)
        {
            // Always OK: the packet is built without checking any field.

            p = new ThriftDataServer.Packet();

            // The calibration page travels inside a generic request rather than a packet type of
            // its own.
            p.Id = (int)PacketID.GENERIC_REQUEST;
            // Fixed payload size; every field written below must fit inside these bytes, after the
            // three header bytes.
            int Mlength = 1480;
            p.Data = new byte[Mlength + 3];

            p.Data[0] = 0x03;
            // The payload length is stored low byte first after the leading byte: 1480 is 0x05C8,
            // so Data[1] = 0xC8 and Data[2] = 0x05, for a 1483-byte buffer.
            p.Data[1] = (byte)(Mlength);
            p.Data[2] = (byte)(Mlength >> 8);
            // MyStart is passed by ref, so each write continues where the previous one ended; the
            // call order therefore fixes the byte layout, and inserting or reordering a call
            // shifts every later field.
            int MyStart = 3;
            Utils.ToBytes(data.Rsize, ref p, ref MyStart);
            Utils.ToBytes(data.R_id, ref p, ref MyStart);
            Utils.ToBytes(data.Config1, ref p, ref MyStart);
            Utils.ToBytes(data.Config2, ref p, ref MyStart);
            Utils.ToBytes(data.PGAx, ref p, ref MyStart);
            Utils.ToBytes(data.PGAy, ref p, ref MyStart);
            Utils.ToBytes(data.Pdac_offset_code, ref p, ref MyStart);
            Utils.ToBytes(data.Pdac_gain, ref p, ref MyStart);
            Utils.ToBytes(data.Electrometer_offset, ref p, ref MyStart);
            Utils.ToBytes(data.Electrometer_gain, ref p, ref MyStart);
            Utils.ToBytes(data.CA_offset, ref p, ref MyStart);
            Utils.ToBytes(data.CA_gain, ref p, ref MyStart);
            Utils.ToBytes(data.CR_offset, ref p, ref MyStart, 14);
            Utils.ToBytes(data.CR_gain, ref p, ref MyStart, 14);
            Utils.ToBytes(data.E_offset, ref p, ref MyStart, 4);
            Utils.ToBytes(data.Anoutoffset, ref p, ref MyStart);
            Utils.ToBytes(data.Anoutgain, ref p, ref MyStart);
            Utils.ToBytes(data.An1gain, ref p, ref MyStart);
            Utils.ToBytes(data.An2gain, ref p, ref MyStart);
            Utils.ToBytes(data.An1offset, ref p, ref MyStart);
            Utils.ToBytes(data.An2offset, ref p, ref MyStart);
            Utils.ToBytes(data.E_gain, ref p, ref MyStart, 10);
            Utils.ToBytes(data.Bistat_offset, ref p, ref MyStart, 11);
            Utils.ToBytes(data.Bistat_gain, ref p, ref MyStart, 11);
            Utils.ToBytes(data.Cfb, ref p, ref MyStart);
            Utils.ToBytes(data.Cp, ref p, ref MyStart);
            Utils.ToBytes(data.Ls10, ref p, ref MyStart);
            Utils.ToBytes(data.Ls_1, ref p, ref MyStart);
            Utils.ToBytes(data.Rfb, ref p, ref MyStart);
            Utils.ToBytes(data.Lcd_dac, ref p, ref MyStart);
            Utils.ToBytes(data.C10, ref p, ref MyStart);
            Utils.ToBytes(data.Cel, ref p, ref MyStart);
            Utils.ToBytes(data.Bistat_dacgain, ref p, ref MyStart);
            Utils.ToBytes(data.Ac_dacgain, ref p, ref MyStart);
            Utils.ToBytes(data.Bstr_offset, ref p, ref MyStart);
            Utils.ToBytes(data.Ac_dac, ref p, ref MyStart);
            Utils.ToBytes(data.Ac_dacAC, ref p, ref MyStart);
            Utils.ToBytes(data.Calstatus, ref p, ref MyStart);
            Utils.ToBytes(data.Dac_fine, ref p, ref MyStart);
            Utils.ToBytes(data.Adc1a, ref p, ref MyStart);
            Utils.ToBytes(data.Adc1b, ref p, ref MyStart);
            Utils.ToBytes(data.Adc2a, ref p, ref MyStart);
            Utils.ToBytes(data.Adc2b, ref p, ref MyStart);
            Utils.ToBytes(data.Bistat_dac, ref p, ref MyStart);
            Utils.ToBytes(data.Trimdacs, ref p, ref MyStart, 8);
            Utils.ToBytes(data.Fs_dac_offset, ref p, ref MyStart);
            Utils.ToBytes(data.Fs_dac_gain, ref p, ref MyStart);
            Utils.ToBytes(data.Pi_id, ref p, ref MyStart);
            Utils.ToBytes(data.Wdata1, ref p, ref MyStart, 28);
            Utils.ToBytes(data.Hdacoffset, ref p, ref MyStart);
            Utils.ToBytes(data.B1, ref p, ref MyStart);
            Utils.ToBytes(data.Fs_adc_Xoffset, ref p, ref MyStart);
            Utils.ToBytes(data.Fs_adc_Xgain, ref p, ref MyStart);
            Utils.ToBytes(data.Fs_adc_Yoffset, ref p, ref MyStart);
            Utils.ToBytes(data.Fs_adc_Ygain, ref p, ref MyStart);
            Utils.ToBytes(data.Fdata1, ref p, ref MyStart, 2);
            Utils.ToBytes(data.Calavail, ref p, ref MyStart);
            Utils.ToBytes(data.PGAresiduals, ref p, ref MyStart, 5, 2, 5);
            Utils.ToBytes(data.CR_Cf, ref p, ref MyStart, 8, 2, 2);

            return RESULT.OK;
        }
        #endregion

        #region Config
        internal void ParametersChanged()
        {
            // Parameter changes re-parse the method with false, while NewScan passes true at the
            // start of a scan.
            ParseMethod(false);
        }
        #endregion

        #region ***DCdata***
        /// <summary>
        /// Parses a fixed-layout DC record from its first bytes, updates the shared time and data
        /// fields, and then either forwards the bytes after offset 32 to FRA processing or emits DC
        /// data types into result.
        /// </summary>
        internal void ProcessDCdata(byte[] data, ref ByteQueue result)
        {
            // Packcode and timing go to ActiveFrecord, while flags, status and current range go to
            // ActiveRecord. Setting T1 here makes ProcessRecord skip its own E/I conversion for
            // this record.
            ActiveFrecord.Packcode = data[0];
            // The 0x08 flag bit is forced on for every DC record, whatever the device sent.
            ActiveRecord.Flags = (byte)(data[1] | 0x08);
            ActiveRecord.Status = data[2];
            ActiveRecord.CR = data[3];
            int MyStart = 4;
            ActiveFrecord.T1 = Utils.ToUInt(ref data, ref MyStart);
            ActiveFrecord.DataX = Utils.Float6toDouble(ref data, ref MyStart);
            ActiveFrecord.DataY = Utils.Float6toDouble(ref data, ref MyStart);
            ActiveFrecord.DataQ = Utils.Float6toDouble(ref data, ref MyStart);
            // Analog inputs arrive as signed shorts and are divided by 3000, so a raw 1500 becomes
            // 0.5.
            PeripheralGroup.Y1 = Utils.ToShort(ref data, ref MyStart) / 3000.0;
            PeripheralGroup.Y2 = Utils.ToShort(ref data, ref MyStart) / 3000.0;
            // These two bytes are read only to move MyStart past them; their values are discarded.
            Utils.ToByte(ref data, ref MyStart);
            Utils.ToByte(ref data, ref MyStart);

            // Time is the sample tick count times the scan interval, e.g. T1 = 250 with
            // interval_time 0.004 gives 1.0 s.
            ActiveData.X = ActiveFrecord.T1.Value * scanproperties.interval_time;
            ActiveData.Y = ActiveFrecord.DataX;
            ActiveData.Z = ActiveFrecord.DataY;
            PeripheralGroup.X = ActiveData.X;
            PeripheralGroup.GroupNr = 0;
            PeripheralGroup.Available = true;

            // Packcode 0x02 marks a record that carries FRA data after its 32-byte DC header.
            if (ActiveFrecord.Packcode == 0x02)
            {
                // Requires data to be at least 32 bytes long, or the copy length becomes negative
                // and the allocation throws.
                byte[] n = new byte[data.Length - 32];
                Buffer.BlockCopy(data, 32, n, 0, data.Length - 32);
                ProcessFraPackage(ref n, ref result);
            }
            else
            {
                // DC records carry no booster range, so BCR is cleared before types 4, 5 and 11
                // are appended.
                ActiveRecord.BCR = 0;
                AddDataType4(ref result, false);
                AddDataType5(ref result, false, false);
                AddDataType11(ref result);
            }
        }
        #endregion

        #region Process FData packets
        /// <summary>
        /// Both branches end in ProcessFraFloatPackage with offset 32. For CycliScan,
        /// ProcessDCFloatdata first updates the DC state and may raise the temperature event, and
        /// its processFraData = true forces the FRA step.
        /// </summary>
        internal void ProcessPacket115(byte[] data, ref ByteQueue result)
        {
            if (TechniqueCycliscan)
            {
                ProcessDCFloatdata(data, ref result, true);
            }
            else
            {
                ProcessFraFloatPackage(ref data, ref result, 32);
            }
        }

        /// <summary>
        /// Returns true only for module numbers 4 through 8 inclusive; e.g. 6 gives true and 3 or 9
        /// give false.
        /// </summary>
        internal bool pModule_TempControl(int PModule)
        {
            bool result = false;
            switch (PModule)
            {
                case 4:
                    result = true;
                    break;
                case 5:
                    result = true;
                    break;
                case 6:
                    result = true;
                    break;
                case 7:
                    result = true;
                    break;
                case 8:
                    result = true;
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Unlike ProcessDCdata, this reads nothing from data for the DC part: the values come from
        /// ActiveFloatRecord, which must already be filled, and data is used only when FRA
        /// processing is chosen.
        /// </summary>
        internal void ProcessDCFloatdata(byte[] data, ref ByteQueue result, bool processFraData)
        {
            ActiveFrecord.Packcode = ActiveFloatRecord.DataType;
            ActiveFrecord.T1 = ActiveFloatRecord.Time;
            ActiveFrecord.DataX = ActiveFloatRecord.DataX;
            ActiveFrecord.DataY = ActiveFloatRecord.DataY;
            ActiveFrecord.DataQ = ActiveFloatRecord.DataQ;
            // Float records carry the analog values already in final units, so no division by 3000
            // is applied here.
            PeripheralGroup.Y1 = ActiveFloatRecord.Data1;
            PeripheralGroup.Y2 = ActiveFloatRecord.Data2;

            // Same time derivation as the byte path: tick count times scan interval.
            ActiveData.X = ActiveFrecord.T1.Value * scanproperties.interval_time;
            ActiveData.Y = ActiveFrecord.DataX;
            ActiveData.Z = ActiveFrecord.DataY;
            PeripheralGroup.X = ActiveData.X;
            PeripheralGroup.GroupNr = 0;
            PeripheralGroup.Available = true;

            #region Check if BBpowered on and a PModule.TemperatureControl is used
            // The event is raised only for the Transients method with the CycliScan technique and
            // a BCcontrol.pModule value between 4 and 8; Mixed Mode and every other technique
            // leave isBooster false.
            bool isBooster = false;
            if (Method.Parameters.ContainsKey("Method") && GetStringParam("Method") == "Transients")
            {
                string techname = GetStringParam("Technique");
                if (techname == "Mixed Mode") { 
                    isBooster = false; 
                } else if (techname == "CycliScan" && Method.Parameters.ContainsKey("BCcontrol.pModule"))
                {
                    isBooster = pModule_TempControl(GetIntParam("BCcontrol.pModule"));
                }
            }
            if (isBooster)
            {
                // The second analog value is reported as the end result, rounded to the nearest
                // integer, e.g. 24.6 becomes 25.
                double pExeEndResult = PeripheralGroup.Y2;
                // Raise the event by using the () operator.
                PexeEndedEventArgs m = new() { pExeEndResult = (int)Math.Round(pExeEndResult) , TempSource = Shared.TDeviceTempSource.Dts_Analog};//if BBpowered on, then it's analog (4), then convert to Shared.TDeviceTempSource type
                PcExeEnded?.Invoke(this, m);
            }
            #endregion

            // FRA processing runs when the record type is 0x05 or when the caller forces it, as
            // ProcessPacket115 does for CycliScan.
            if (ActiveFrecord.Packcode == 0x05 | processFraData)
            {
                ProcessFraFloatPackage(ref data, ref result, 32);
            }
            else
            {
                // The float path clears BCR on ActiveFloatRecord and passes true to the type 4 and
                // 5 writers so that they read the float record.
                ActiveFloatRecord.BCR = 0;
                AddDataType4(ref result, false, true);
                AddDataType5(ref result, false, true);
                AddDataType11(ref result);
            }
        }
        #endregion

        #region Scale record
        /// <summary>
        /// Reads eight consecutive six-byte floats from offset 0, in offset-before-scale order;
        /// AddPulseRecord later uses these values to scale raw pulse samples.
        /// </summary>
        internal void ProcessScaleRecord(byte[] data)
        {
            int MyStart = 0;
            ActiveScaleRecord.OffX = Utils.Float6toDouble(ref data, ref MyStart);  //10
            ActiveScaleRecord.OffY = Utils.Float6toDouble(ref data, ref MyStart);  //16
            ActiveScaleRecord.ScaleX = Utils.Float6toDouble(ref data, ref MyStart); //22
            ActiveScaleRecord.ScaleY = Utils.Float6toDouble(ref data, ref MyStart); //28
            ActiveScaleRecord.OffA1 = Utils.Float6toDouble(ref data, ref MyStart);//34
            ActiveScaleRecord.OffA2 = Utils.Float6toDouble(ref data, ref MyStart);  //40
            ActiveScaleRecord.ScaleA1 = Utils.Float6toDouble(ref data, ref MyStart); //46
            ActiveScaleRecord.ScaleA2 = Utils.Float6toDouble(ref data, ref MyStart); //52
        }

        /// <summary>
        /// Reads eight floats, in scale-before-offset order, then eight single bytes; the layout is
        /// positional, so the field order must match the sender.
        /// </summary>
        internal void ProcessDataScaleRecord(byte[] data)
        {
            int MyStart = 0;
            ActiveDataScaleRecord.ScaleX = Utils.ToFloat(ref data, ref MyStart);
            ActiveDataScaleRecord.OffX = Utils.ToFloat(ref data, ref MyStart);
            ActiveDataScaleRecord.ScaleY = Utils.ToFloat(ref data, ref MyStart);
            ActiveDataScaleRecord.OffY = Utils.ToFloat(ref data, ref MyStart);
            ActiveDataScaleRecord.ScaleA1 = Utils.ToFloat(ref data, ref MyStart);
            ActiveDataScaleRecord.OffA1 = Utils.ToFloat(ref data, ref MyStart);
            ActiveDataScaleRecord.ScaleA2 = Utils.ToFloat(ref data, ref MyStart);
            ActiveDataScaleRecord.OffA2 = Utils.ToFloat(ref data, ref MyStart);
            ActiveDataScaleRecord.CR = data[MyStart++];
            ActiveDataScaleRecord.BCR = data[MyStart++];
            ActiveDataScaleRecord.GainX = data[MyStart++];
            ActiveDataScaleRecord.GainY = data[MyStart++];
            ActiveDataScaleRecord.Booster = data[MyStart++];
            ActiveDataScaleRecord.XSetting = data[MyStart++];
            ActiveDataScaleRecord.Res1 = data[MyStart++];
            // The last byte is read without advancing MyStart, since nothing follows it.
            ActiveDataScaleRecord.Res2 = data[MyStart];

            // Switches processing to this scaling record; NewScan resets the flag to false at
            // every new scan.
            UseScalingRecord = true;
        }
        #endregion

        #region Pulse record
        /// <summary>
        /// Decodes one pulse record into two data points that share one timestamp plus one
        /// peripheral group, and returns them as a fresh byte array instead of appending to a
        /// caller's queue.
        /// </summary>
        internal byte[] AddPulseRecord(byte[] data)
        {
            ByteQueue result = new ByteQueue(2048);
            int MyStart = 0;

            // The layout is one unsigned int time followed by six unsigned shorts, read in this
            // order.
            ActivePulseRecord.T = Utils.ToUInt(ref data, ref MyStart);
            ActivePulseRecord.X1 = Utils.ToUShort(ref data, ref MyStart);
            ActivePulseRecord.Y1 = Utils.ToUShort(ref data, ref MyStart);
            ActivePulseRecord.X2 = Utils.ToUShort(ref data, ref MyStart);
            ActivePulseRecord.Y2 = Utils.ToUShort(ref data, ref MyStart);
            ActivePulseRecord.A1 = Utils.ToUShort(ref data, ref MyStart);
            ActivePulseRecord.A2 = Utils.ToUShort(ref data, ref MyStart);

            // Clearing DataQ and Status keeps values from a previous record out of the emitted
            // points.
            ActiveFrecord.DataQ = null;
            ActiveRecord.Status = 0;

            ActiveData.X = ActivePulseRecord.T * scanproperties.interval_time; //time
            // Raw counts are shifted by the offset and then scaled, e.g. X1 = 2100 with OffX =
            // 2048 and ScaleX = 0.001 gives 0.052.
            ActiveData.Y = (ActivePulseRecord.X1 - ActiveScaleRecord.OffX) * ActiveScaleRecord.ScaleX;//X_1
            ActiveData.Z = (ActivePulseRecord.Y1 - ActiveScaleRecord.OffY) * ActiveScaleRecord.ScaleY;//Y_1
            AddDataType4(ref result, false);

            // ActiveData.X is left unchanged, so the second pair is stored at the same time as the
            // first.
            ActiveData.Y = (ActivePulseRecord.X2 - ActiveScaleRecord.OffX) * ActiveScaleRecord.ScaleX;//X_2
            ActiveData.Z = (ActivePulseRecord.Y2 - ActiveScaleRecord.OffY) * ActiveScaleRecord.ScaleY;//Y_2
            AddDataType4(ref result, false);

            // Analog channels get the same offset and scale treatment and are then divided by
            // 3000, matching the DC path.
            PeripheralGroup.Y1 = ((ActivePulseRecord.A1 - ActiveScaleRecord.OffA1) * ActiveScaleRecord.ScaleA1) / 3000.0;
            PeripheralGroup.Y2 = ((ActivePulseRecord.A2 - ActiveScaleRecord.OffA2) * ActiveScaleRecord.ScaleA2) / 3000.0;
            PeripheralGroup.X = ActiveData.X;
            PeripheralGroup.GroupNr = 0;
            PeripheralGroup.Available = true;

            AddDataType11(ref result);

            return result.ToByteArray();
        }
        #endregion

        #region functions and procedures
        /// <summary>
        /// Resets all per-scan counters, cycle and level trackers, channel settings and technique
        /// flags, then re-parses the method; it must run before the first record of a scan is
        /// processed.
        /// </summary>
        private void NewScan()
        {
            FStartTime = System.DateTime.UtcNow;
            lastsave = FStartTime;
            FFastCycle = 0;
            FLastCycle = -1;
            FCurrentCycle = 0;
            FCurrentLevel = 0;
            // FLastCycle starts at -1 and FLastLevel at 1; ProcessRecord increments them from
            // these values when cycle or level flags arrive.
            FLastLevel = 1;

            pointcount = 0;
            pointcountPrev = 0;
            XYZcount = 0;

            Fracount = 0;
            PreviousT = 0;
            PreviousQ = 0;

            // In chrono sequencing the time axis continues from the sequence start: a scan
            // beginning 12.5 s after SequenceStarttime gets timeoffset 12.5, which ProcessRecord
            // adds to every time value.
            if (ChronoSequencing)
            {
                var t = FStartTime - SequenceStarttime;
                timeoffset = t.TotalSeconds;
            }
            else
            {
                this.timeoffset = 0;
            }

            LastTime = timeoffset;
            TimeRecord.TimeStampByteArray[0] = 0;
            // Clearing T1 lets ProcessRecord do its own conversion until a DC record sets it
            // again.
            ActiveFrecord.T1 = null;
            ActiveFrecord.DataQ = null;

            ocpmon_cycle = 1;
            ocpmon = false;
            ocp_value = 0;
            HiSpeed = false;
            RsCsGroup.Available = false;
            RsCsGroup.X = GetDoubleParam("Frequency");
            PeripheralGroup.Available = false;
            FOcpCnt = 0;
            FPreCnt = 0;

            WE4Used = false;
            We32used = false;
            WEX_Channels = 1;
            PER_Chan_Sel = 0;
            PER_Chan_Cal = 0;
            SetupTrackers(1);

            TOTAL_Channels = 1;
            WEX_Channel = 0; //start with WEx=0
            We32dual = false;
            dir_init = false;
            UseScalingRecord = false;//use the legacy scale factors in the Advanced method
            ManualCycles = false;
            // The technique flags are read from the method parameters once per scan, not per
            // record.
            b_cycliscan = Method.Parameters.ContainsKey("BCcontrol");
            TechniqueCycliscan = GetStringParam("Technique") == "CycliScan";
            MixedMode = GetStringParam("Technique") == "Mixed Mode";
            record_all = Method.Parameters.ContainsKey("RecordBoth") && GetBoolParam("RecordBoth");//for Ipp the I_E are recorded here as well

            nScans = 0;
            ModLastCycle = false;
            
            // The method is parsed only after every reset above, so parsing with true starts from
            // clean state.
            ParseMethod(true);

            LinearSlopeLine = new List<Tuple<double, double>>();
            LinearSlopeLine.Clear();
        }
        /// <summary>
        /// With isFloat the float record value is returned as is; otherwise Config2 chooses between
        /// the normal conversion of DataX and the variant that uses GetDataX_h().
        /// </summary>
        internal double GetIdleCurrent(bool isFloat = false)
        {
            if (!isFloat)
            {
                if (ActiveRecord.Config2 == 0)
                {
                    return GetI(ActiveRecord.DataX, ActiveRecord.CR, 0);
                }
                else
                { 
                    return GetIh(GetDataX_h(), ActiveRecord.CR, 0);
                }
            }
            else
            {
               return ActiveFloatRecord.DataX;
            }
        }
        /// <summary>
        /// Same selection rule as GetIdleCurrent: the float record value, or a Config2-dependent
        /// conversion of the Y data with GainY.
        /// </summary>
        internal double GetIdlePotential(bool isFloat = false)
        {
            if (!isFloat)
            {
                if (ActiveRecord.Config2 == 0)
                    return GetE(ActiveRecord.DataY, ActiveRecord.GainY);//THIS takes Vval & Lastgain
                else
                    return GetEh(GetDataY_h(), ActiveRecord.GainY);//THIS takes Vval & Vscale
            }
            else
            {
                return ActiveFloatRecord.DataY;
            }
        }
        /// <summary>
        /// The float path returns ActiveFloatRecord.DataY, the same value GetIdlePotential returns
        /// for floats; the byte path converts with BCR.
        /// </summary>
        internal double GetIdleBCurrent(bool isFloat = false)
        {
            if (!isFloat)
            {
                if (ActiveRecord.Config2 == 0)
                    return GetbI(ActiveRecord.DataY, ActiveRecord.BCR);
                else
                    return GetbIh(GetDataY_h(), ActiveRecord.BCR, ActiveRecord.GainY);
            }
            else
            {
                return ActiveFloatRecord.DataY;
            }
        }

        /// <summary>
        /// Turns the current ActiveRecord into X/Y/Z points: it updates cycle, level and point
        /// counters from the record flags, computes the time or scan-potential axis, converts the
        /// raw data to E and I, and stores the last DC values for later use.
        /// </summary>
        internal void ProcessRecord()
        {
            // zi starts at the last known cycle; the CV loop and the Ipp reset below both use it.
            int zi = FLastCycle;
            int pd = 0;
            double E_Data = 0;
            double I_Data = 0;

            // Ranges are clamped to 14 and 10, so out-of-range values from the device select the
            // top range instead of being used as sent.
            if (ActiveRecord.CR > 14) ActiveRecord.CR = 14;
            if (ActiveRecord.BCR > 10) ActiveRecord.BCR = 10;

            // For time scans the cycle bit (0x80) is cleared on the first two points, so they
            // never count as a new cycle.
            if ((Fe_scan == EscanType.time_sc) && (pointcount < 2))
                ActiveRecord.Flags &= 0x7F;

            if (Fe_scan == EscanType.cv_sc)
            {
                // The device's cycle number is split over two bytes, e.g. GainX = 3 and GainY = 1
                // give 259.
                pd = (ActiveRecord.GainX + ActiveRecord.GainY * 256);
                // Advances FLastCycle one step per pass until it reaches pd, resetting the point
                // count and current potential at each step; the loop only ends through the break.
                for (; ; )
                {
                    zi++;
                    if (FLastCycle >= pd)
                        break;

                    if ((zi != (FLastCycle + 1)) && (pointcount != 0))
                        continue;
                    if (dir_init)
                        ActiveRecord.Flags |= 0x80;
                    else
                        ActiveRecord.Flags &= 0x7F;

                    FLastCycle = zi;
                    FFastCycle++;
                    pointcount = 0;

                    // The new cycle restarts at the stored start potential, before any vertex
                    // adjustment below.
                    FE_Curr = FE_Start;

                    // From the second cycle on, the start potential may be moved to vertex 1 (or
                    // Ivertex 1 in Gstat).
                    if (FLastCycle > 1)
                    {
                        double etemp, etemp2;

                        if (FGstat)	//Gstat
                        {
                            etemp = GetDoubleParam("Ivertex 1");//Scval.ip;
                            etemp2 = GetDoubleParam("Ivertex 2");//Scval.is;
                        }
                        else
                        {
                            etemp = GetDoubleParam("Vertex 1");//Scval.ep;
                            etemp2 = GetDoubleParam("Vertex 2");//Scval.es;
                        }

                        double estart = FE_Start;

                        // The start is moved by the OCP value either when OCP adjustment is on and
                        // real E is recorded, or when it is off and the start is defined with
                        // respect to OCP.
                        if ((ocp_adjust && GetBoolParam("Apply wrt OCP.Record real E"))
                            || (!ocp_adjust && GetBoolParam("Apply wrt OCP.Estart wrt OCP")))
                            estart += ocp_value;

                        if (GetBoolParam("Apply wrt OCP.Vtx/End wrt OCP"))
                        {
                            etemp += ocp_value;
                            etemp2 += ocp_value;
                        }

                        // Only a start lying outside the vertex span is replaced; e.g. start 0
                        // with vertices 0.5 and 1.0 lies below both, so later cycles start at 0.5,
                        // while a start of 0.7 lies between them and is kept.
                        if (!(estart < etemp && estart < etemp2 || estart > etemp && estart > etemp2))
                            continue;
                        else
                        {
                            // Before storing, the OCP offset is removed again or ocp_adjust is
                            // cleared, depending on how real E and the vertices are defined.
                            if (GetBoolParam("Apply wrt OCP.Record real E"))
                            {
                                if (ocp_adjust && GetBoolParam("Apply wrt OCP.Vtx/End wrt OCP"))
                                    etemp -= ocp_value;
                                if (!GetBoolParam("Apply wrt OCP.Vtx/End wrt OCP"))
                                    ocp_adjust = false;
                            }
                            else
                            {
                                if (!ocp_adjust)
                                    etemp -= ocp_value;
                            }
                            FE_Start = etemp;
                        }
                    }
                }
            }

            // Split levels take precedence over split cycles; a set bit 6 or bit 7 starts a new
            // level or cycle and restarts the point count.
            if (FSplitLevels)
            {
                if ((ActiveRecord.Flags & (1 << 6)) != 0)
                {
                    FLastLevel++;
                    pointcount = 0;
                }
            }
            else if (FSplitCycles)
            {
                if ((ActiveRecord.Flags & (1 << 7)) != 0)
                {
                    FLastCycle++;
                    pointcount = 0;
                }
            }
            else
            {
                // Without splitting, only time scans count levels, and the point count keeps
                // running across levels.
                if (((ActiveRecord.Flags & (1 << 6)) != 0) && (Fe_scan == EscanType.time_sc))
                    FLastLevel++;
            }

            // Incremented after any reset above, so the first point of a new cycle or level gets
            // pointcount 1.
            pointcount++;

            var xvalue = 1.0;//scantime / It scan
            var yvalue = 1.0;//scan rate / Et scan

            if (scanproperties.meas_mode == MeasurementType.It_scan || scanproperties.meas_mode == MeasurementType.Et_scan ||
                scanproperties.meas_mode == MeasurementType.IEt_scan)
            {
                // Time axis: e.g. interval_time 0.01, pointcount 50 and timeoffset 12.5 give 13.0
                // s.
                xvalue = scanproperties.interval_time * pointcount;
                if (FastScan.Activated)
                {
                    if (FastScan.Sending)
                        xvalue = scanproperties.interval_time * pointcount;
                    else
                        xvalue = 0.002 * pointcount; //tslice;
                }
                xvalue += timeoffset;
            }
            else
            {
                // In Ipp analysis a set cycle bit rewinds FLastCycle to zi, restarts the potential
                // at FE_Start and sets pointcount to 1, so the scan potential is recomputed from
                // its first step.
                if (((ActiveRecord.Flags & (1 << 7)) != 0) && (FIAnalysis > 0))
                {
                    //reset Energy value for cycle number after each cycle in Ipp method
                    FLastCycle = zi;
                    FE_Curr = FE_Start;
                    pointcount = 1;
                }

                // Sweep modes derive the axis from the point count and the step size, using the
                // fast-scan step when fast scan is active.
                if (FastScan.Activated)
                    yvalue = Calc_escan(pointcount, FE_StepFs);
                else
                    yvalue = Calc_escan(pointcount, FE_Step);
            }


           if (!ActiveFrecord.T1.HasValue)
            {
                if (scanproperties.BiStat_applied)
                {
                    ConvertBI_data(FastScan.Sending, ref E_Data, ref I_Data);
                    if (scanproperties.meas_mode == MeasurementType.It_scan || scanproperties.meas_mode == MeasurementType.Et_scan ||
                        scanproperties.meas_mode == MeasurementType.IEt_scan)
                        SetXYZ(xvalue, E_Data, I_Data);
                    else
                        SetXYZ(yvalue, E_Data, I_Data);
                }
                else
                {
                    // Analysis mode 4 converts E itself and scales DataX by psa_factor; with flag
                    // 0x04 the six D values go through the pulse-builder conversion; any other
                    // mode uses the generic analysis conversion.
                    if (FIAnalysis > 0)
                    {
                        if (FIAnalysis == 4) //E Analysis
                        {
                            ProcessE_data(ActiveRecord.DataY, ref E_Data);
                            E_Data = Calc_E(E_Data, FErange);//E_data;
                            I_Data = ActiveRecord.DataX * psa_factor;
                        }
                        else if ((ActiveRecord.Flags & 0x04) == 0x04) //extended E range on in Ipp method, then special calculation needed
                        {
                            ProcessPbuilder_data(ActiveRecord.CR, ActiveRecord.D1, ActiveRecord.D2, ActiveRecord.D3, ActiveRecord.D4, ActiveRecord.D5, ActiveRecord.D6, ref E_Data, ref I_Data);
                        }
                        else
                        {
                            ConvertEIanalysis_data(FIAnalysis, ref E_Data, ref I_Data);
                        }
                    }
                    else
                        ConvertEI_data(FastScan.Sending, ref E_Data, ref I_Data);

                    if (FGstat)//in Gstat E holds I and I holds E since we record as in Potentiostat method
                    {
                        var temp = E_Data;
                        E_Data = Calc_E(I_Data, FErange) / EmeasFactor();
                        I_Data = temp;
                    }

                    switch (scanproperties.meas_mode)
                    {
                        case MeasurementType.Et_scan:
                        case MeasurementType.It_scan:
                        case MeasurementType.IEt_scan:
                            SetXYZ(xvalue, E_Data, I_Data);
                            break;
                        case MeasurementType.EI_scan:
                        case MeasurementType.IE_scan:
                            SetXYZ(yvalue, E_Data, I_Data);
                            break;
                        case MeasurementType.dtdE_scan:
                            // For dtdE scans the converted values themselves form the axes, with a
                            // constant third value of 1.
                            SetXYZ(E_Data, I_Data, 1);
                            break;
                        case MeasurementType.FRA_scan: //no, will go to QData
                            break;
                        case MeasurementType.RsCst_scan: //no, will go to QData
                            break;
                        case MeasurementType.Rpt_scan:
                            //no, will go to QData
                            break;
                    }
                    // OCP monitoring adds a point whose third value is the number of seconds since
                    // lastsave, and makes the last E value the DC potential stored below.
                    if (ocpmon)
                    {
                        SetXYZ(I_Data, E_Data, NumberOfSecondsSince(lastsave));
                        yvalue = E_Data;
                    }
                    if ((record_all) && (Fe_scan != EscanType.lsv_sc) && (Fe_scan != EscanType.cv_sc))
                    {
                        I_Data = Calc_E(I_Data, FErange) / EmeasFactor();
                        SetXYZ(xvalue, E_Data, I_Data);
                    }
                }
            }
			// Skipped while fast-scan data is being sent, so the peripheral group and the last DC
			// values only change on normal records.
			if (!FastScan.Sending)
			{
				FillPeripheralGroup(ActiveData.X);
				switch (scanproperties.meas_mode)
				{
					case MeasurementType.Rpt_scan:
					case MeasurementType.RsCst_scan:
					case MeasurementType.FRA_scan:
					case MeasurementType.dtdE_scan: //just keep what is already stored
						break;
					// In EI scans the scan-axis value becomes the last DC potential and the first
					// converted value the last current; IE scans swap these roles.
					case MeasurementType.EI_scan:
						Flast_Edc = yvalue;
						Flast_Idc = E_Data;
						break;
					case MeasurementType.IE_scan:
						Flast_Edc = E_Data;
						Flast_Idc = yvalue;
						break;
					// Time scans update only the quantity they measure and leave the other stored
					// value unchanged.
					case MeasurementType.It_scan: //we only need these values as next ipp start values E is unchanged, we already have timestamp
					case MeasurementType.IEt_scan: //I
						Flast_Idc = E_Data;
						break;
					case MeasurementType.Et_scan: //E
						Flast_Edc = E_Data;
						break;
					default:
						break;
				}
			}
		}
		#endregion
	}
}
