/*
 * Turns decoded instrument records into ActiveData points, result packets and IDF result records
 * for a running measurement. Integer, 24-bit, WE32 and float point records are loaded into the
 * active record by the Add* methods. ProcessFloatRecord or the word/dword conversions then turn
 * them into X/Y/Z, with flag bits 0x80 and 0x40 marking cycle and level boundaries. OCP, PRE and
 * EOC records go through AddRealRecord, which also sets the sign of the potential step from the
 * measured OCP. FRA packages fill ActiveFraRecord.fradata channel by channel, using the
 * WEX_Channel field as loop counter, and ProcessProgress supplies the level and cycle that
 * ProcessFloatRecord compares against. Counters such as pointcount, FLastCycle, ocp_value and the
 * Flast_Idc/Flast_Edc pair carry state from one call to the next.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DataServer
{
    partial class PacketProcessorConfig
    {
        /// <summary>
        /// Turns ActiveFloatRecord into ActiveData for the current scan type. It first brings the
        /// cycle and level counters up to date from the flag bits and the progress values, then
        /// derives time (x) or swept potential (y). Next it converts the raw data by measurement
        /// mode, and finally stores the last current and potential for later analog-input and FRA
        /// packets. pointcount is incremented once per call and restarts at each split boundary.
        /// </summary>
        internal void ProcessFloatRecord()
        {
            // extra_cycle starts at FLastCycle and grows by one per pass of the CV loop below;
            // when bit 0x80 is set in an analysis mode it later becomes FLastCycle.
            int extra_cycle = FLastCycle;
            double l_Idc = 0, l_Edc = 0;

            // Range caps: CR above 14 becomes 14 and BCR above 10 becomes 10 before any later step
            // reads them.
            if (ActiveFloatRecord.CR > 14) ActiveFloatRecord.CR = 14;
            if (ActiveFloatRecord.BCR > 10) ActiveFloatRecord.BCR = 10;

            if (Fe_scan == EscanType.time_sc && pointcount < 2) ActiveFloatRecord.Flags &= 0x7F; // actually CA
            if (Fe_scan == EscanType.cv_sc)
            {
                // The loop ends by its second pass. The first pass either finds FLastCycle already
                // at or past the progress cycle or, because extra_cycle then equals FLastCycle +
                // 1, sets FLastCycle to FCurrentCycle, which makes the next test stop it.
                int oldFCurrentCycle = FCurrentCycle;
                bool mustloop = true;
                do
                {
                    // On the last scan with ModLastCycle, dir_init is recomputed from the modified
                    // vertex and end. At level 0 it is true when the last vertex lies above E
                    // start (E start 0, vertex 0.8 gives true); at later levels it is true when
                    // the last end lies above that vertex. Bit 0x80 is then set or cleared to
                    // match.
                    if (FCurrentCycle == nScans && ModLastCycle)
                    {
                        double dVertex = GetDoubleParam("ModifyLastCycle.LastCycleVertex");
                        double dEnd = GetDoubleParam("ModifyLastCycle.LastCycleEnd");
                        double eStart = GetDoubleParam("E start");
                        bool vertexnearstart = (dVertex > eStart);
                        bool endnearvertex = (dEnd > dVertex);
                        if (FCurrentLevel == 0)
                        {
                            dir_init = vertexnearstart;
                        }
                        else
                        {
                            dir_init = endnearvertex;
                        }
                        if (dir_init) ActiveFloatRecord.Flags |= 0x80;
                        else ActiveFloatRecord.Flags &= 0x7F;
                    }
                    extra_cycle++;
                    if (FLastCycle >= oldFCurrentCycle)
                    {
                        mustloop = false;
                    }
                    else if (extra_cycle == FLastCycle + 1 || pointcount == 0) // loop if there are more than 1
                    {
                        // Catch-up to a new cycle: the flag follows dir_init, FLastCycle jumps to
                        // the progress cycle, the fast cycle count advances, and pointcount and
                        // FE_Curr restart from the scan start.
                        if (dir_init) ActiveFloatRecord.Flags |= 0x80;
                        else ActiveFloatRecord.Flags &= 0x7F;
                        FLastCycle = FCurrentCycle;
                        FFastCycle++;
                        pointcount = 0;
                        FE_Curr = FE_Start;
                        // From the second cycle on, a start lying outside the span of the two
                        // vertices makes the next cycle start from vertex 1. Example: start 0 with
                        // vertices 0.5 and 1.0 lies below both, so FE_Start becomes 0.5; with
                        // vertices 0.5 and -0.5 the start lies between them and is kept.
                        if (FLastCycle > 1)
                        { // check scancontinue
                            double E1; double E2;
                            // With FGstat the vertices come from the Ivertex parameters, otherwise
                            // from the Vertex ones.
                            if (FGstat)
                            {
                                E1 = GetDoubleParam("Ivertex 1");
                                E2 = GetDoubleParam("Ivertex 2");
                            }
                            else
                            {
                                E1 = GetDoubleParam("Vertex 1");
                                E2 = GetDoubleParam("Vertex 2");
                            }
                            double estart = FE_Start; // keep initial value of estart
                            // The OCP offset is added to the local start only when OCP adjustment
                            // is on and real E is recorded, or when it is off and E start is
                            // relative to OCP, and in each case only if that parameter exists.
                            if ((ocp_adjust && Method.Parameters.ContainsKey("Apply wrt OCP.Record real E") && GetBoolParam("Apply wrt OCP.Record real E"))
                                ||
                                (!ocp_adjust && Method.Parameters.ContainsKey("Apply wrt OCP.Estart wrt OCP") && GetBoolParam("Apply wrt OCP.Estart wrt OCP"))
                            ) estart += ocp_value;
                            // Vertices given relative to OCP are shifted by ocp_value, so the span
                            // test below compares start and vertices on the same reference.
                            if (GetBoolParam("Apply wrt OCP.Vtx/End wrt OCP")) { E1 += ocp_value; E2 += ocp_value; }
                            if ((estart < E1 && estart < E2) || (estart > E1 && estart > E2))
                            {
                                // Before E1 becomes the new start, the OCP offset is taken back
                                // off in the cases below. Without Vtx/End wrt OCP, ocp_adjust is
                                // switched off, which changes the start test above for later
                                // cycles.
                                if (GetBoolParam("Apply wrt OCP.Record real E"))
                                {
                                    if (ocp_adjust && GetBoolParam("Apply wrt OCP.Vtx/End wrt OCP")) E1 -= ocp_value;
                                    if (!GetBoolParam("Apply wrt OCP.Vtx/End wrt OCP")) ocp_adjust = false;
                                }
                                else if (!ocp_adjust) E1 -= ocp_value;
                                // FE_Curr was already reset to the old FE_Start above, so the new
                                // start reaches FE_Curr only where it is copied again, such as the
                                // analysis restart further down.
                                FE_Start = E1;
                            }
                        }
                    }
                } while (mustloop);

            }
            // A set 0x40 bit (with FSplitLevels) or 0x80 bit (with FSplitCycles) starts a new
            // segment. pointcount is folded into pointcountPrev and reset, so after the increment
            // below the first point of a segment has pointcount 1. FSplitLevels is tested first.
            // Without splitting, only time scans count levels.
            if (FSplitLevels)
            {
                if ((ActiveFloatRecord.Flags & 0x40) == 0x40)
                {
                    FLastLevel++;
                    pointcountPrev = pointcount + pointcountPrev;
                    pointcount = 0;
                }
            }
            else if (FSplitCycles)
            {
                if ((ActiveFloatRecord.Flags & 0x80) == 0x80)
                {
                    FLastCycle++;
                    pointcountPrev = pointcount + pointcountPrev;
                    pointcount = 0;
                }
            }
            else if (Fe_scan == EscanType.time_sc && (ActiveFloatRecord.Flags & 0x40) == 0x40) FLastLevel++;

            pointcount++;
            double x = 1;
            double y = 1;
            // For It, Et and IEt scans x is elapsed time: interval_time × pointcount + timeoffset,
            // e.g. 0.1 × 5 + 2 = 2.5. A fast scan that is not sending uses a fixed step of 0.002
            // instead, giving 2.01 for the same point.
            if (scanproperties.meas_mode == MeasurementType.It_scan
                    || scanproperties.meas_mode == MeasurementType.Et_scan
                    || scanproperties.meas_mode == MeasurementType.IEt_scan)
            {
                x = scanproperties.interval_time * pointcount;
                if (FastScan.Activated)
                {
                    if (FastScan.Sending) x = scanproperties.interval_time * pointcount;
                    else x = 0.002 * pointcount;
                }
                x = timeoffset + x;
            }
            else
            {
                // For potential scans, bit 0x80 with FIAnalysis > 0 restarts the sweep here:
                // FLastCycle takes extra_cycle, FE_Curr returns to FE_Start and pointcount becomes
                // 1. y is then computed from pointcount with the fast or the normal step.
                if ((ActiveFloatRecord.Flags & 0x80) == 0x80 && FIAnalysis > 0)
                {
                    FLastCycle = extra_cycle;
                    FE_Curr = FE_Start;
                    pointcount = 1;
                }
                if (FastScan.Activated) y = Calc_escan_float(pointcount, FE_StepFs);
                else y = Calc_escan_float(pointcount, FE_Step);
            }
            // only for Ana In
            if (ActiveFrecord.T1.HasValue)
            {
                // T1 is set by ProcessFraFloatPackageAnIn and cleared by AddFloatPoint. Here
                // ActiveData is written directly from the stored last current and potential, only
                // when PER_Chan_Sel is non-zero. In Cycliscan x becomes T1 × interval_time, e.g.
                // 250 × 0.01 = 2.5. This branch skips the mode switch, ocpmon and record_all steps
                // below.
                if (PER_Chan_Sel != 0)
                {
                    if (TechniqueCycliscan)
                        x = ActiveFrecord.T1.Value * scanproperties.interval_time;

                    l_Idc = Flast_Idc;
                    l_Edc = Flast_Edc;
                    ActiveData.X = x;
                    ActiveData.Y = l_Idc;
                    ActiveData.Z = l_Edc;
                }
            }
            else
                if (scanproperties.BiStat_applied)
                {
                    // BiStat data is converted by ConvertBI_data_float and placed against time for
                    // time modes and against the swept potential for all others.
                    ConvertBI_data_float(ref l_Idc, ref l_Edc);

                    if (scanproperties.meas_mode == MeasurementType.It_scan
                            || scanproperties.meas_mode == MeasurementType.Et_scan
                            || scanproperties.meas_mode == MeasurementType.IEt_scan)
                    {
                        SetXYZ_float(x, l_Idc, l_Edc);
                    }
            else
                    {
                        SetXYZ_float(y, l_Idc, l_Edc);
                    }
                }
            else
                    {
                        // The mode switch, ocpmon and record_all steps below belong only to this
                        // last branch (no T1, no BiStat), whatever the indentation suggests.
                        if (FIAnalysis > 0)
                        {
                            // FIAnalysis 4 takes current from DataY and potential from DataX
                            // scaled by psa_factor. Other analysis modes convert unless bit 0x04
                            // is set, which AddFloatPoint sets in QSmode, and then both values
                            // stay 0.
                            if (FIAnalysis == 4)
                            {
                                l_Idc = ActiveFloatRecord.DataY;
                                l_Edc = ActiveFloatRecord.DataX * psa_factor;
                            }
                            else
                            {
                                if ((ActiveFloatRecord.Flags & 0x04) != 0x04)
                                    ConvertEIanalysis_data_float(FIAnalysis, ref l_Idc, ref l_Edc);
                            }
                        }
                        else
                            ConvertEI_data_float(ref l_Idc, ref l_Edc);

                        if (FGstat)
                        {
                            // G scan, swap back
                            double tmp = l_Idc;
                            l_Idc = l_Edc;
                            l_Edc = tmp;
                        }
                // Axes by mode: time modes use x, EI and IE use the swept y, and dtdE plots
                // current against potential with Z fixed at 1. Rpt and any mode not listed leave
                // ActiveData as it was.
                switch (scanproperties.meas_mode)
                {
                    case MeasurementType.It_scan:
                    case MeasurementType.Et_scan:
                    case MeasurementType.IEt_scan:
                        SetXYZ_float(x, l_Idc, l_Edc);
                        break;
                    case MeasurementType.EI_scan:
                    case MeasurementType.IE_scan:
                        SetXYZ_float(y, l_Idc, l_Edc);
                        break;
                    case MeasurementType.dtdE_scan:
                        SetXYZ_float(l_Idc, l_Edc, 1.0);
                        break;
                    case MeasurementType.Rpt_scan:
                        break;
                }

                // if OCPmon, need the running slope calculated for the last calibration curve
                if (ocpmon)
                {
                    // The point is replaced by potential, current and seconds since lastsave, and
                    // y takes the current, so the EI/IE stores below see that value.
                    SetXYZ_float(l_Edc, l_Idc, NumberOfSecondsSince(lastsave));
                    y = l_Idc;
                }
        // record_all puts time-based x back for every scan type except LSV and CV, overriding the
        // choices above.
        if (record_all && Fe_scan!=EscanType.lsv_sc && Fe_scan!=EscanType.cv_sc)
                {
                    SetXYZ_float(x, l_Idc, l_Edc);
                }
            }
            // Nothing here is stored while a fast scan is sending. Otherwise the peripheral group
            // is filled at the current X, and the last current and potential are kept per mode. Et
            // stores the converted value in Flast_Edc, and IE stores it as potential with the
            // swept y as current. These values feed the T1 branch above on later calls.
            if (!FastScan.Sending)
            {
                FillPeripheralGroupFloat(ActiveData.X);
                switch (scanproperties.meas_mode)
                {
                    case MeasurementType.It_scan:
                    case MeasurementType.IEt_scan:
                        Flast_Idc = l_Idc;
                        break;
                    case MeasurementType.Et_scan:
                        Flast_Edc = l_Idc;
                        break;
                    case MeasurementType.EI_scan:
                        Flast_Edc = y;
                        Flast_Idc = l_Idc;
                        break;
                    case MeasurementType.IE_scan:
                        Flast_Edc = l_Idc; 
                        Flast_Idc = y;
                        break;
                    case MeasurementType.dtdE_scan:break;
                    case MeasurementType.RsCst_scan: break; // no peripheral/analoginput variables in rs sweep
                    case MeasurementType.Rpt_scan: break;
                }
            }
        }

        /// <summary>
        /// Handles one single-point packet. It reads potential e and current i as 32-bit floats at
        /// bytes 0 and 4, and CR, BCR, status and flags from bytes 12 to 15, so data needs at least
        /// 16 bytes. To result it appends a tag, three doubles for X, Y and Z, a second tag, and
        /// the four status bytes in the order flags, status, CR, BCR. It then mirrors these into
        /// ActiveRecord and adds an IDF point.
        /// </summary>
        internal void AddFloatRecord(Byte[] data,ref ByteQueue result)
        {
            double e = BitConverter.ToSingle(data, 0);
            double i = BitConverter.ToSingle(data, 4);
            double q = 0;
            double ee=1;

            // pointcount is advanced before x is computed, so the first point sits one interval
            // after timeoffset: with interval 0.5 and timeoffset 1, the third point has X = 2.5.
            pointcount++;
            Byte[] bb = new[] { (byte)PacketProcessorData.ResultData.EISingleData };
            result.Enqueue(bb, 0, 1);

            // Axes by mode: It and IEt give (time, e, i), Et gives (time, i, e), EI gives (i, e,
            // 0), and every other mode gives (e, i, 0).
            switch (scanproperties.meas_mode)
            {
                case MeasurementType.It_scan:
                case MeasurementType.IEt_scan:
                    #region It_scan
                    ee = scanproperties.interval_time * pointcount;
                    ee = timeoffset + ee;
                    SetXYZ(ee, e, i); 
                    #endregion
                    break;
                case MeasurementType.Et_scan:
                    #region Et_scan
                    ee = scanproperties.interval_time * pointcount;
                    ee = timeoffset + ee;
                    SetXYZ(ee, i, e); 
                    #endregion
                    break;
                case MeasurementType.EI_scan:
                    #region EI_scan
                    SetXYZ(i, e, q);
                    #endregion
                    break;
                case MeasurementType.IE_scan:
                case MeasurementType.dtdE_scan:
                case MeasurementType.RsCst_scan:
                default:
                    #region IE_scan
                    SetXYZ(e, i, q);
                    #endregion
                    break;
            }

            result.Enqueue(BitConverter.GetBytes(ActiveData.X), 0, 8);
            result.Enqueue(BitConverter.GetBytes(ActiveData.Y), 0, 8);
            result.Enqueue(BitConverter.GetBytes(ActiveData.Z), 0, 8);

            #region Record Update and copy to result
            Byte[] CR = new[] { data[12] };
            Byte[] BCR = new[] { data[13] };
            Byte[] status = new[] { data[14] };
            Byte[] flags = new[] { data[15] };
            bb = new[] { (byte)PacketProcessorData.ResultData.EIStatusFlags };
            result.Enqueue(bb, 0, 1);
            result.Enqueue(flags, 0, 1);
            result.Enqueue(status, 0, 1);
            result.Enqueue(CR, 0, 1);
            result.Enqueue(BCR, 0, 1);

            ActiveRecord.Flags = data[15];
            ActiveRecord.Status = data[14];
            ActiveRecord.CR = data[12];
            ActiveRecord.BCR = data[13];
            #endregion

            // XYZcount counts points added this way and is also the basis of the EOC x value in
            // AddRealRecord.
            XYZcount++;

            // to be used for idf results
            PacketProcessorData.IDFPointRecord idfrecord = new PacketProcessorData.IDFPointRecord()
            {
                T = GetRelativeTime(true),
                X = ActiveData.X,
                Y = ActiveData.Y,
                Z = ActiveData.Z,
                Q = ActiveFrecord.DataQ,
                Status = GetIDFPointStatus(false, false),
                WEXChannel=WEX_Channel
            };
            // IDFpoints collects one record per point; EndCycle adds its slope record to the same
            // list.
            IDFpoints.Add(idfrecord);
        }

        /// <summary>
        /// Converts ActiveRecord unless a fast scan is active, in which case it returns false and
        /// converts nothing. With bit 0x08 set, no conversion runs but true is still returned.
        /// Otherwise bit 0x02 chooses SetDWordData over SetWordData.
        /// </summary>
        internal bool AddRecord()
        {
            if (FastScan.Activated) return false;
            if ((ActiveRecord.Flags & 0x08) != 0x08)
            {
                if ((ActiveRecord.Flags & 0x02) != 0x02)
                {
                    SetWordData(); // 30/8/2012 we assume that on 32-16 UM boards/2 channel peripherals for now
                }
                else
                {
                    SetDWordData();
                }
            }

            return true;
        }

        /// <summary>
        /// Dispatches on ActiveRealRecord.Flags: 1 is OCP, 2 and 3 are PRE, 4 is EOC, and any other
        /// value changes nothing. The flag is returned so the caller can tell which kind was
        /// handled. OCP and PRE records each advance MethodTime by one second.
        /// </summary>
        internal Byte AddRealRecord()
        {
            switch (ActiveRealRecord.Flags)
            {
                case 1:
                    #region OCP
                    FOcpCnt++;
                    int k;
                    // k is the x spacing between OCP points: the monitor interval of whichever OCP
                    // option is enabled, otherwise 1.
                    if (Method.Parameters.ContainsKey("Apply wrt OCP") && GetBoolParam("Apply wrt OCP"))
                        k = GetIntParam("Apply wrt OCP.Monitor interval");
                    else if (Method.Parameters.ContainsKey("vs Eoc") && GetBoolParam("vs Eoc"))
                        k = GetIntParam("vs Eoc.Monitor interval");
                    else
                        k = 1;

                    // SVN 2866 only send data when x interval dt > 600s 
                    if (Method.Parameters.ContainsKey("Duration"))
                    {
                        // With a Duration parameter, x is seconds since FStartTime and Z is the
                        // monitoring cycle. A point counts as new when E moved more than 0.2e-3
                        // from the last kept value, more than 600 passed since it, the cycle
                        // changed, or fewer than six points were kept this cycle; otherwise
                        // IDFocp.Replace is set. FLast_T and FLast_E move only on kept points.
                        ActiveData.X = NumberOfSecondsSince(FStartTime);
                        ActiveData.Y = ActiveRealRecord.DataY;
                        ActiveData.Z = ocpmon_cycle;
                        // A new monitoring cycle restarts the six-point allowance.
                        if (ocpmon_cycle != last_cycle) ocpskipcount = 0;
                        if (Math.Abs(ActiveData.Y - FLast_E) > 0.2e-3
                            || ActiveData.X > FLast_T + 600
                            || ocpmon_cycle != last_cycle
                            || ocpskipcount < 6)
                        {
                            FLast_T = ActiveData.X;
                            FLast_E = ActiveData.Y;
                            last_cycle = ocpmon_cycle;
                            ocpskipcount++;
                        }
                        else IDFocp.Replace = true;
                    }
                    else
                    {
                        // Without Duration, x counts OCP records times k, e.g. the third record
                        // with a monitor interval of 5 gives 15.
                        ActiveData.X = FOcpCnt * k;
                        ActiveData.Y = ActiveRealRecord.DataY;
                        ActiveData.Z = ActiveRealRecord.DataX;
                    }
                    // to be used for idf results
                    IDFocp.T = ActiveData.X;
                    IDFocp.E = ActiveData.Y;
                    IDFocp.HasData = true;
                    MethodTime = MethodTime.AddSeconds(1);

                    // ocp_value is reused by ProcessFloatRecord for OCP-relative starts and
                    // vertices, and EndCycle sends it.
                    ocp_value = ActiveRealRecord.DataY;
                    // SVN 3038 if E interval is going to finish below precondE (and no wrtOCP) it needs to invert the steps
                    // will apply to Lsv, CV, NPV, DeltaNPV, and Corrosion vsEoc (3038b)
                    if (GetStringParam("Method") == "LinearSweep" && Method.Parameters.ContainsKey("Apply wrt OCP"))
                    {
                        // this applies just if OCP is measured before. SVN3019 only for LSV. otherwise reverse is wrong
                        double estart = GetDoubleParam("E start");
                        // For LinearSweep, the steps turn negative when the end lies below the
                        // start once the OCP offset is applied to only one of them. With the end
                        // relative to OCP, E start 0, E end 0.1 and OCP -0.3 give -0.2 < 0. When
                        // both or neither are relative, the sign is left as it was; this block
                        // never makes the steps positive.
                        double eend = GetDoubleParam("E end");
                        // we changed this on 10/2015 to keep consistency with ViewStudio
                        if (GetBoolParam("Apply wrt OCP.Vtx/End wrt OCP") && !GetBoolParam("Apply wrt OCP.Estart wrt OCP")
                                    && eend + ocp_value < estart
                            )
                        {
                            FE_Step = -Math.Abs(FE_Step);
                            FE_StepFs = -Math.Abs(FE_StepFs);
                        }
                        // we changed this on 10/2015 to keep consistency with ViewStudio
                        if (!GetBoolParam("Apply wrt OCP.Vtx/End wrt OCP") && GetBoolParam("Apply wrt OCP.Estart wrt OCP")
                                    && eend < estart + ocp_value
                            )
                        {
                            FE_Step = -Math.Abs(FE_Step);
                            FE_StepFs = -Math.Abs(FE_StepFs);
                        }

                    }
                    // For Corrosion versus Eoc with an absolute vertex/end and no I Vertex, the
                    // step sign follows E end against the OCP: positive when E end is above it,
                    // negative otherwise, for both normal and fast steps.
                    if (GetStringParam("Method") == "Corrosion" && Method.Parameters.ContainsKey("vs Eoc")
                                    && !GetBoolParam("vs Eoc.Vtx/End wrt OCP")
                                    && !Method.Parameters.ContainsKey("I Vertex"))
                    {
                        if (GetDoubleParam("E end") > ocp_value)
                        {
                            FE_Step = Math.Abs(FE_Step);
                            FE_StepFs = Math.Abs(FE_StepFs);
                        }
                        else
                        {
                            FE_Step = -Math.Abs(FE_Step);
                            FE_StepFs = -Math.Abs(FE_StepFs);
                        }
                    }
                    #endregion
                    break;
                case 2:
                case 3:
                    #region PRE
                    // FPreCnt numbers the PRE records and serves as x; FGstat swaps which raw
                    // value becomes Y and which becomes Z.
                    FPreCnt++;
                    if (FGstat)
                    {
                        ActiveData.X = FPreCnt;
                        ActiveData.Y = ActiveRealRecord.DataY;
                        ActiveData.Z = ActiveRealRecord.DataX;
                    }
                    else
                    {
                        ActiveData.X = FPreCnt;
                        ActiveData.Y = ActiveRealRecord.DataX;
                        ActiveData.Z = ActiveRealRecord.DataY;
                    }
                    // to be used for idf results
                    IDFpre.T = ActiveData.X;
                    IDFpre.Y = ActiveData.Y;
                    IDFpre.Z = ActiveData.Z;
                    IDFpre.HasData = true;
                    MethodTime = MethodTime.AddSeconds(1);
                    #endregion
                    break;
                case 4:
                    #region EOC
                    // EOC x is the point count plus one times the Eoc interval, e.g. XYZcount 9
                    // and interval 2 give 20; peripherals are filled at that x.
                    ActiveData.X = (XYZcount + 1) * GetDoubleParam("Eoc interval");
                    ActiveData.Y = ActiveRealRecord.DataY;
                    ActiveData.Z = ActiveRealRecord.DataX;
                    FillPeripheralGroup(ActiveData.X); 
                    #endregion
                    break;
                default:
                    break;
            }

            return ActiveRealRecord.Flags;
        }

        /// <summary>
        /// Loads a raw point into ActiveRecord, flips the 0x80 cycle bit at the sweep turning
        /// points and converts it; xx and yy keep only their low 16 bits.
        /// </summary>
        internal void AddPoint(int xx, int yy)
        {
            // During a sending CV fast scan, passing FTotCv points moves on to the next scan
            // number.
            if (FastScan.Sending && Fe_scan == EscanType.cv_sc && pointcount > FTotCv) Inc_cycle();

            ActiveRecord.DataX = (ushort)xx;
            ActiveRecord.DataY = (ushort)yy;
            // In FSmode the bit flips at FNaCv and at FNbCv whatever dir_init is, because the two
            // FNbCv tests are complementary. In HiSpeed the second flip comes one point later when
            // dir_init is false. If FNaCv equals FNbCv in FSmode, the two flips cancel.
            if (FSmode)
            {
                if (pointcount == FNaCv) ActiveRecord.Flags ^= 0x80;
                if (pointcount == FNbCv && dir_init) ActiveRecord.Flags ^= 0x80;
                if (pointcount == FNbCv && !dir_init) ActiveRecord.Flags ^= 0x80;
            }
            else if (HiSpeed)
            {
                if (pointcount == FNaCv) ActiveRecord.Flags ^= 0x80;
                if (pointcount == FNbCv && dir_init) ActiveRecord.Flags ^= 0x80;
                if (pointcount == FNbCv + 1 && !dir_init) ActiveRecord.Flags ^= 0x80;

            }

            if ((ActiveRecord.Flags & 0x02) != 0x02) SetWordData(); // 30/8/2012 we assume that on 32-16 UM boards/2 channel peripherals for now
            else SetDWordData();

            // QSmode marks the record with bit 0x04 only after the conversion above.
            if (QSmode) ActiveRecord.Flags |= 0x04;

        }
        /// <summary>
        /// T1 is always cleared first, so ProcessFloatRecord does not take its analog-input branch.
        /// In a fast scan false is returned without conversion. Otherwise the float data is
        /// converted, and QSmode sets bit 0x04, which makes ProcessFloatRecord skip the analysis
        /// conversion when FIAnalysis is other than 4.
        /// </summary>
        internal bool AddFloatPoint()
        {
            ActiveFrecord.T1 = null;
            if (FastScan.Activated)
                return false;
            else
                SetFloatWordData();
            if (QSmode) ActiveFloatRecord.Flags |= 0x04;
            return true;
        }

        /// <summary>
        /// Moves to the next scan number, stored across GainX (low byte) and GainY (high byte).
        /// </summary>
        private void Inc_cycle()
        {
            int nr = ActiveRecord.GainX + 256 * ActiveRecord.GainY + 1;
            StartNextScan(nr);
        }
        /// <summary>
        /// Splits nr into two bytes: nr = 300 gives GainX 44 and GainY 1, which Inc_cycle reads
        /// back as 44 + 256 + 1 = 301 on its next call. Bits above 16 are lost.
        /// </summary>
        internal void StartNextScan(int nr)
        {
            // Used in monitoring
            ActiveRecord.GainX = (byte)nr;
            ActiveRecord.GainY = (byte)(nr >> 8);
        }

        /// <summary>
        /// Splits 24-bit samples: the upper 16 bits go to DataX/DataY and the low 8 bits into the
        /// top byte of Data1/Data2, e.g. 0x123456 gives DataX 0x1234 and Data1 0x5600. Bit 0x02 is
        /// set so the DWord conversion runs; pointcount is not advanced here.
        /// </summary>
        internal void AddPoint24(int xx, int yy)
        {
            ActiveRecord.DataX = (ushort)(xx >> 8);
            ActiveRecord.DataY = (ushort)(yy >> 8);
            ActiveRecord.Data1 = (ushort)((xx & 0xff) << 8);
            ActiveRecord.Data2 = (ushort)((yy & 0xff) << 8);
            ActiveRecord.Flags |= 0x02;
            if (HiSpeed)
            {
                if (pointcount == FNaCv) ActiveRecord.Flags ^= 0x80;
                if (pointcount == FNbCv && dir_init) ActiveRecord.Flags ^= 0x80;
                if (pointcount == FNbCv + 1 && !dir_init) ActiveRecord.Flags ^= 0x80;
            }
            SetDWordData();
        }

        /// <summary>
        /// Sets We32dual and We32used, then converts with the word or dword routine chosen by bit
        /// 0x02, as AddPoint does.
        /// </summary>
        internal void AddWE32Record(bool dualpoint)
        {
            We32dual = dualpoint;
            We32used = true;

            if ((ActiveRecord.Flags & 0x02) != 0x02) SetWordData(); // We32 ON because !We32used is false
            else SetDWordData();
        }

        /// <summary>
        /// Float counterpart: same WE32 state, then float conversion without the fast-scan, T1 or
        /// QSmode handling of AddFloatPoint.
        /// </summary>
        internal void AddWE32RecordFloat(bool dualpoint)
        {
            We32dual = dualpoint;
            We32used = true;
            SetFloatWordData();
        }

        /// <summary>
        /// Closes an OCP monitoring cycle. The packet holds a tag, 4 bytes of ocpmon_cycle,
        /// ocp_value and the elapsed seconds, then tag 4 with seconds, 1/slope and CorrFactor ×
        /// slope. That is 1 + 4 + 8 + 8 + 1 + 24 = 46 bytes, the capacity given to the queue. A
        /// slope of 2 gives Y = 0.5.
        /// </summary>
        internal byte[] EndCycle()
        {
            ByteQueue result = new ByteQueue(1 + 4 + 8 + 8 + 1 + 24);
            double seconds = NumberOfSecondsSince(FStartTime);
            byte[] bb = new[] { (byte)PacketProcessorData.ResultData.EndCycle };
            result.Enqueue(bb, 0, 1);
            result.Enqueue(System.BitConverter.GetBytes(ocpmon_cycle), 0, 4);
            result.Enqueue(System.BitConverter.GetBytes(ocp_value), 0, 8);
            result.Enqueue(System.BitConverter.GetBytes(seconds), 0, 8);

            double slope = LinearSlope();

            // to be used for idf results
            PacketProcessorData.IDFPointRecord idfrecord = new PacketProcessorData.IDFPointRecord()
            {
                T = 0,
                X = seconds,
                Y = 1.0 / slope,
                Z = this.CorrFactor * slope,
                Q = null,
                Status=0,
                WEXChannel=WEX_Channel

            };
            IDFpoints.Add(idfrecord);

            bb = new[] { (byte)4 };
            result.Enqueue(bb, 0, 1);
            result.Enqueue(System.BitConverter.GetBytes(idfrecord.X), 0, 8);
            result.Enqueue(System.BitConverter.GetBytes(idfrecord.Y), 0, 8);
            result.Enqueue(System.BitConverter.GetBytes(idfrecord.Z), 0, 8);

            // to be used for idf results
            IDFlsv.Line = new List<Tuple<Double, Double>>(LinearSlopeLine);
            IDFlsv.HasData = true;
            LinearSlopeLine.Clear();

            // The cycle number is advanced only after it was sent, so the packet carries the
            // finished cycle; AddRealRecord's OCP thinning restarts when it sees the new number.
            ocpmon_cycle++;

            return result.ToByteArray();
        }

        /// <summary>
        /// Least-squares slope of Item2 against Item1: (n·Σxy − Σx·Σy) / (n·Σx² − (Σx)²). For
        /// (0,0), (1,2), (2,4): n = 3, Σx = 3, Σy = 6, Σxy = 10 and Σx² = 5, so (30 − 18) / (15 −
        /// 9) = 2. Fewer than two points or a zero result give 1e-18, so EndCycle's 1/slope stays
        /// finite.
        /// </summary>
        private double LinearSlope()
        {
            Double slope = 0.000000000000000001;
            int count = LinearSlopeLine.Count;
            if (count < 2) return (slope);
            double tx = 0, ty = 0, tsqry = 0, txy = 0, n = count;
            for (int i = 0; i < count; i++)
            {
                tx += LinearSlopeLine[i].Item1;
                ty += LinearSlopeLine[i].Item2;
                txy += LinearSlopeLine[i].Item1 * LinearSlopeLine[i].Item2;
                tsqry += LinearSlopeLine[i].Item1 * LinearSlopeLine[i].Item1;
            }
            double dm = n * tsqry - (tx * tx);
            // A near-zero denominator, as when all x are equal, is replaced by +1e-15 whatever its
            // sign.
            if (Math.Abs(dm) < 0.000000000000001) dm = 0.000000000000001;
            slope = ((n * txy) - (tx * ty)) / dm;
            if (slope == 0) slope = 0.000000000000000001;
            return (slope);
        }

        /// <summary>
        /// Reads an FRA frame with integer samples: seven header words from offset 2, then re/im
        /// Int32 pairs after 16 more bytes, stored as floats in fradata. In multisine mode with
        /// 1/(np_in_frame × interval) below 91, five records are built with the multifreqfactors;
        /// otherwise one. In RsCs scans the result is written only after the point record has been
        /// processed.
        /// </summary>
        internal void ProcessFraPackage(ref Byte[] data, ref ByteQueue result)
        {
            ActiveFraRecord.n_channels = 1;
            UInt16 offset = 2;
            ActiveFraRecord.np_in_frame = GetWord(ref data, ref offset);
            ActiveFraRecord.n_cycles = GetWord(ref data, ref offset);
            UInt16 dummy0 = GetWord(ref data, ref offset);
            UInt16 msg = GetWord(ref data, ref offset);
            UInt16 dummy1 = GetWord(ref data, ref offset);
            UInt16 level = GetWord(ref data, ref offset);
            UInt16 mode = GetWord(ref data, ref offset);
            RsCsGroup.ScanMode = (mode == 4);
            // Example: dummy0 = 80, dummy1 = 1 and msg = 0 give 80 × 0.125e-6 × 1 / 1 = 1e-5.
            double secinterval = dummy0 * 0.125e-6 * dummy1 / (1 + 2 * msg);
            ActiveFraRecord.interval = secinterval;
            offset += 16;
            // Gains above 14 are capped at 14.
            if (ActiveRecord.GainY > 14) ActiveRecord.GainY = 14;
            if (ActiveRecord.GainX > 14) ActiveRecord.GainX = 14;

            LevelNr = level;

            // fradata has at least 32 rows; rows left unread because the data ends early stay 0.
            ActiveFraRecord.fradata = new float[Math.Max(32, (int)ActiveFraRecord.np_in_frame), 2];
            int j;
            for (int i = 0; i < ActiveFraRecord.np_in_frame; i++)
            {
                if (offset + 8 > data.Length) break;
                Int32 reZ = BitConverter.ToInt32(data, offset);
                offset += 4;
                Int32 imZ = BitConverter.ToInt32(data, offset);
                offset += 4;
                ActiveFraRecord.fradata[i, 0] = reZ;
                ActiveFraRecord.fradata[i, 1] = imZ;
            }
            // E.g. 1000 points at an interval of 1e-4 give 1/0.1 = 10, which is below 91, so five
            // records are made.
            if (multisine && 1 / (ActiveFraRecord.np_in_frame * ActiveFraRecord.interval) < 91)
            {
                for (j = 0; j < 5; j++)
                {
                    AddFRArecord(multifreqfactors[j], false, true);
                    AddFRAResult(ref result);
                }
            }
            else
            {
                AddFRArecord(1, false, true);
                if (Fe_scan != EscanType.RsCs_sc) AddFRAResult(ref result);
            }
            if (Fe_scan == EscanType.RsCs_sc)
            {
                ActiveRecord.Flags &= 0xFE; // to avoid double addition in AddRecord
                AddRecord();
                ProcessRecord(); // needed for CR/BCR updating
                AddFRAResult(ref result);
            }
        }

        /// <summary>
        /// Float FRA frame at the given offset, with 4 channels when WE4Used and 1 otherwise.
        /// WEX_Channel is the loop variable, so code that reads it during the loop, such as IDF
        /// point records, sees the channel being processed. It is reset to 0 at the end.
        /// </summary>
        internal void ProcessFraFloatPackage(ref Byte[] data, ref ByteQueue result, UInt16 offset)
        {
            ActiveFraRecord.n_channels = (UInt16)(WE4Used ? 4 : 1);
            UInt16 fraoffset = (UInt16)(offset + 2);
            ActiveFraRecord.np_in_frame = GetWord(ref data, ref fraoffset);
            ActiveFraRecord.n_cycles = GetWord(ref data, ref fraoffset);
            UInt16 dummy0 = GetWord(ref data, ref fraoffset);
            UInt16 msg = GetWord(ref data, ref fraoffset);
            UInt16 dummy1 = GetWord(ref data, ref fraoffset);
            UInt16 level = GetWord(ref data, ref fraoffset);
            UInt16 mode = GetWord(ref data, ref fraoffset);
            RsCsGroup.ScanMode = (mode == 4);
            // DataY is stored as the last potential and DataX as the last current before the
            // channels are processed.
            Flast_Edc = ActiveFloatRecord.DataY;
            Flast_Idc = ActiveFloatRecord.DataX;

            double secinterval = dummy0 * 0.125e-6 * dummy1 / (1 + 2 * msg);
            ActiveFraRecord.interval = secinterval;
            fraoffset += 16;
            if (ActiveRecord.GainY > 14) ActiveRecord.GainY = 14;
            if (ActiveRecord.GainX > 14) ActiveRecord.GainX = 14;

            LevelNr = level;
            int detsign = 1;
            // Detector 5 negates the imaginary parts.
            if (Detector == 5) detsign = -1;
            for (WEX_Channel = 0; WEX_Channel < ActiveFraRecord.n_channels; WEX_Channel++)
            {
                // Channel c starts c × 8 bytes in. After each real value the offset moves 4; after
                // each imaginary value it moves 4 for one channel, or 4 × (np_in_frame /
                // n_channels − 1) for several. With 4 channels and 400 points, consecutive points
                // of one channel are 400 bytes apart; a single channel reads contiguous 8-byte
                // pairs.
                UInt16 chan_offset = (UInt16)(fraoffset + WEX_Channel * 8);
                int max_index = ActiveFraRecord.np_in_frame / ActiveFraRecord.n_channels;
                ActiveFraRecord.fradata = new float[Math.Max(32, max_index), 2];
                for (int i = 0; i < max_index; i++)
                {
                    if (chan_offset + 8 > data.Length) break;
                    float reZ = BitConverter.ToSingle(data, chan_offset);
                    chan_offset += 4;
                    float imZ = BitConverter.ToSingle(data, chan_offset);
                    chan_offset += (UInt16)(ActiveFraRecord.n_channels > 1 ? 4 * (ActiveFraRecord.np_in_frame / ActiveFraRecord.n_channels - 1) : 4);
                    ActiveFraRecord.fradata[i, 0] = reZ;
                    ActiveFraRecord.fradata[i, 1] = imZ * detsign;
                }
                if (multisine && 1 / (ActiveFraRecord.np_in_frame * ActiveFraRecord.interval) < 91)
                {
                    for (int j = 0; j < 5; j++)
                    {
                        AddFRArecord(multifreqfactors[j], true, true);
                        AddFRAResultFloat(ref result);
                    }
                }
                else
                {
                    // Outside multisine, the third argument of AddFRArecord is true only for
                    // channel 0.
                    AddFRArecord(1, true, (WEX_Channel == 0));
                    if (Fe_scan != EscanType.RsCs_sc) AddFRAResult(ref result);
                }
                if (Fe_scan == EscanType.RsCs_sc)
                {
                    ActiveRecord.Flags &= 0xFE; // to avoid double addition in AddRecord
                    // AddFloatPoint clears T1, so outside Cycliscan ProcessFloatRecord takes its
                    // normal conversion path.
                    if (!TechniqueCycliscan) AddFloatPoint();
                    ProcessFloatRecord(); // needed for updating CR/BCR and X/Y/Z... for RsCs should be done per channel
                    AddFRAResultFloat(ref result);
                }
            }
            WEX_Channel = 0;
        }

        /// <summary>
        /// Analog-input variant over TOTAL_Channels channels. The first WEX_Channels carry their
        /// own re/im pairs; the rest pair an imaginary value from the frame with real parts of the
        /// working-electrode data. In Cycliscan or MixedMode, Flast_Idc, Flast_Edc, DataQ and T1
        /// are read at fixed positions 2, 6, 22 and 26 of data, not relative to offset.
        /// </summary>
        internal void ProcessFraFloatPackageAnIn(ref Byte[] data, ref ByteQueue result, UInt16 offset)
        {
            ActiveFraRecord.n_channels = (UInt16)TOTAL_Channels;
            UInt16 fraoffset = (UInt16)(offset + 2);
            ActiveFraRecord.np_in_frame = GetWord(ref data, ref fraoffset);
            ActiveFraRecord.n_cycles = GetWord(ref data, ref fraoffset);
            UInt16 dummy0 = GetWord(ref data, ref fraoffset);
            UInt16 msg = GetWord(ref data, ref fraoffset);
            UInt16 dummy1 = GetWord(ref data, ref fraoffset);
            UInt16 level = GetWord(ref data, ref fraoffset);
            UInt16 mode = GetWord(ref data, ref fraoffset);
            RsCsGroup.ScanMode = (mode == 4);

            if (TechniqueCycliscan || MixedMode)
            {
                Flast_Idc = BitConverter.ToSingle(data, 2);
                Flast_Edc = BitConverter.ToSingle(data, 6);
                ActiveFrecord.DataQ = BitConverter.ToSingle(data, 22);
                // A set T1 sends ProcessFloatRecord into its analog-input branch; AddFloatPoint,
                // which would clear it, is skipped below in these modes.
                ActiveFrecord.T1 = BitConverter.ToUInt32(data, 26);
            }
            double secinterval = dummy0 * 0.125e-6 * dummy1 / (1 + 2 * msg);
            ActiveFraRecord.interval = secinterval;

            fraoffset += 16;
            if (ActiveRecord.GainY > 14) ActiveRecord.GainY = 14;
            if (ActiveRecord.GainX > 14) ActiveRecord.GainX = 14;

            LevelNr = level;
            float[,] fradata_RSCS = null;

            for (WEX_Channel = 0; WEX_Channel < TOTAL_Channels; WEX_Channel++)
            {
                // Working-electrode channels are read as in ProcessFraFloatPackage, with
                // n_channels set to 1; the last one read is kept in fradata_RSCS for the channels
                // after it.
                if (WEX_Channel < WEX_Channels)
                {
                    ActiveFraRecord.n_channels = 1;
                    UInt16 chan_offset = (UInt16)(fraoffset + WEX_Channel * 8);
                    int max_index = ActiveFraRecord.np_in_frame;
                    ActiveFraRecord.fradata = new float[max_index, 2];
                    for (int i = 0; i < max_index; i++)
                    {
                        if (chan_offset + 8 > data.Length) break;
                        float reZ = BitConverter.ToSingle(data, chan_offset);
                        chan_offset += 4;
                        float imZ = BitConverter.ToSingle(data, chan_offset);
                        chan_offset += (UInt16)(WEX_Channels > 1 ? 4 * (max_index - 1) : 4);
                        ActiveFraRecord.fradata[i, 0] = reZ;
                        ActiveFraRecord.fradata[i, 1] = imZ;
                    }
                    fradata_RSCS = ActiveFraRecord.fradata;
                }
                else
                {
                    // Other channels: imaginary values start at byte 320 plus 4 per channel past
                    // the electrodes, stepping by 4 × PER_Chan_Cal. Real values come from
                    // fradata_RSCS row ((WEX_Channel − 1) / 2) + i × (PER_Chan_Cal / 2), or are 1
                    // when no electrode data was read. With one electrode and PER_Chan_Cal 4,
                    // channel 3 reads offsets 328, 344, … and rows 1, 3, 5, …
                    ActiveFraRecord.n_channels = (UInt16)Math.Max(PER_Chan_Cal / 2, 1);
                    int max_index = ActiveFraRecord.np_in_frame / ActiveFraRecord.n_channels;
                    ActiveFraRecord.fradata = new float[max_index, 2];
                    UInt16 chan_offset = (UInt16)(((WEX_Channel - WEX_Channels) * 4));
                    UInt16 imG_offset = (UInt16)(320 + chan_offset);
                    for (int i = 0; i < max_index; i++)
                    {
                        int rscsIndex = ((WEX_Channel - 1) /2) + i * (PER_Chan_Cal / 2);
                        if (imG_offset + 4 > data.Length) break;
                        // Reading stops at the end of data or past the last electrode row.
                        if (fradata_RSCS != null && (rscsIndex < 0 || rscsIndex >= fradata_RSCS.GetLength(0))) break;
                        float reZ = fradata_RSCS != null ? fradata_RSCS[rscsIndex, 0] : 1;
                        float imZ = BitConverter.ToSingle(data, imG_offset);
                        imG_offset += (UInt16)(4 * PER_Chan_Cal);
                        ActiveFraRecord.fradata[i, 0] = reZ;
                        ActiveFraRecord.fradata[i, 1] = imZ;
                    }
                }

                if (multisine && 1 / (ActiveFraRecord.np_in_frame * ActiveFraRecord.interval) < 91)
                {
                    for (int j = 0; j < 5; j++)
                    {
                        AddFRArecord(multifreqfactors[j], true, true);
                        AddFRAResultFloat(ref result);
                    }
                }
                else
                {
                    AddFRArecord(1, true, WEX_Channel == 0);
                    if (Fe_scan != EscanType.RsCs_sc) AddFRAResult(ref result);
                }
                if (Fe_scan == EscanType.RsCs_sc)
                {
                    ActiveRecord.Flags &= 0xFE; // to avoid double addition in AddRecord
                    if (!TechniqueCycliscan && !MixedMode) AddFloatPoint();
                    ProcessFloatRecord(); // needed for updating CR/BCR and X/Y/Z... for RsCs should be done per channel
                    AddFRAResultFloat(ref result);
                }
            }
            WEX_Channel = 0;
        }

        /// <summary>
        /// Decodes six UInt16 progress values (level, cycle, time step, sequence index, sequence
        /// depth, user cycle) and returns a 20-byte copy of the packet. data is copied before the
        /// try block, so an array longer than 20 bytes throws to the caller. FCurrentLevel and
        /// FCurrentCycle are what ProcessFloatRecord compares its cycle counters with.
        /// </summary>
        internal byte[] ProcessProgress(byte[] data)
        {
            byte[] pp = new byte[20];
            data.CopyTo(pp, 0);
            try
            {
                UInt16 level = BitConverter.ToUInt16(data, 0);
                UInt16 cycle = BitConverter.ToUInt16(data, 2);
                UInt16 tstep = BitConverter.ToUInt16(data, 4);
                UInt16 sequenceIndex = BitConverter.ToUInt16(data, 6);
                UInt16 sequenceDepth = BitConverter.ToUInt16(data, 8);
                UInt16 userCycle = BitConverter.ToUInt16(data, 10);

                FCurrentLevel = level;
                FCurrentCycle = cycle;
                // Unless a fast scan is active and not sending, the progress goes to IDF. Bytes 12
                // to 19 of the reply then get the method clock (MethodTime plus relative time) as
                // century, two-digit year, month, day, hour, minute, second and hundredths; 567
                // ms, for example, gives 56.
                if (!FastScan.Activated || FastScan.Sending)
                {
                    // to be used for idf results
                    IDFprogress.Level = level;
                    IDFprogress.Cycle = cycle;
                    IDFprogress.TStep = tstep;
                    IDFprogress.SequenceIndex = sequenceIndex;
                    IDFprogress.SequenceDepth = sequenceDepth;
                    IDFprogress.UserCycle = userCycle;
                    IDFprogress.HasData = true;
                    IDFprogress.MuxChannel = CurrentMuxChannel;
                    PropagateProgress(IDFprogress, false);

                    DateTime t = MethodTime.AddSeconds(GetRelativeTime(false));
                    pp[12] = (byte)(t.Year / 100); //2
                    pp[13] = (byte)(t.Year % 100); //13
                    pp[14] = (byte)t.Month;
                    pp[15] = (byte)t.Day;
                    pp[16] = (byte)t.Hour;
                    pp[17] = (byte)t.Minute;
                    pp[18] = (byte)t.Second;
                    pp[19] = (byte)Math.Truncate((Single)t.Millisecond / 10);
                }
                // SVN2951
                if (TechniqueCycliscan)
                    CheckPCexec(level);
            }
            catch (Exception ex)
            { logger.Error(ex, "Exception in ProcessProgress"); }
            // Any exception inside the try block is logged and the copy is still returned; if it
            // arises before the timestamp is written, bytes 12 to 19 keep the input's values, or 0
            // where data was shorter.
            return (pp);
        }
    }
}
