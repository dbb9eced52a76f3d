/*
 * Turns the string-keyed parameters of the current measurement method into the processor's scan
 * state: scan type, start and step values, vertex point counts, channel counts, current-range
 * codes, frequencies and the OCP adjustment flag. ParseMethod is the entry point. It runs
 * ParseDConfig, UpdateHiResSettings and UpdateMethodProperties in that order, then reads the
 * settings shared by all methods, then branches on the "Method" value and, inside each branch, on
 * "Technique". Small lookup helpers map display strings such as current ranges, dummy cells and
 * technique names to numeric codes; on an unknown string they log an error and return a default.
 * All results are stored in fields of the partial class, and GetIntervalTime returns the interval
 * computed here.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using ThriftDataServer;

namespace DataServer
{
    internal partial class PacketProcessorConfig
    {
        /// <summary>
        /// Rebuilds the scan state from Method.Parameters. Set reset to true to also move the
        /// current potential FE_Curr back to the start value; only the cyclic voltammetry branch
        /// reads reset. Fields that a branch does not assign keep their values from the previous
        /// call. For example, PER_Chan_Sel keeps its old value when "EISperipheral" is absent, and
        /// FNaCv keeps its old value for a linear sweep.
        /// </summary>
        private void ParseMethod(bool reset)
        {
           
            // Scratch value for the OCP section at the end of the method. That section reads the
            // "Estart wrt OCP" choice into it.
            bool temp;

            // Everything up to the method switch is inside this try. An exception at any point is
            // logged, the remaining assignments are skipped, and the OCP handling after the catch
            // still runs.
            try
            {
                // Order matters here: UpdateHiResSettings reads DevOptions after dconfig has been
                // read, and it rewrites the "Dconfig" parameter. UpdateMethodProperties sets the
                // measurement mode and interval time before the technique branches below run.
                ParseDConfig();
                UpdateHiResSettings();
                UpdateMethodProperties();
                // Second vertex (scan end) and first vertex of a cyclic scan. Only the cyclic
                // voltammetry and cyclic polarization branches assign them.
                double Fend_scan, Fvertex2_1;

                // Bit 1 (mask 0b10) of Mconfig selects multisine and bit 2 (mask 0b100) selects
                // femsine. For example, Mconfig = 6 sets both and Mconfig = 2 sets only multisine.
                // If the key is absent, both are cleared.
                if (Method.Parameters.ContainsKey("Mconfig"))
                {
                    multisine = (GetIntParam("Mconfig") & 0b10) == 0b10;
                    femsine = (GetIntParam("Mconfig") & 0b100) == 0b100;
                }
                else
                {
                    multisine = false;
                    femsine = false;
                }

                // Clears the top two bits of the record flags on every parse. The cyclic branches
                // later set or clear bit 7 (0x80) to carry the initial scan direction.
                ActiveRecord.Flags &= 0x3F;
                ActiveRecord.CR = GetCurrentRange(GetStringParam("Current Range"));
                // The BiStat range uses its own code table (GetCurrentRangeBiStat). It is only
                // read when BiStat is present and enabled. The Impedance branch later forces BCR
                // back to 0.
                if (Method.Parameters.ContainsKey("BiStat") && GetBoolParam("BiStat") == true)
                {
                    ActiveRecord.BCR = GetCurrentRangeBiStat(GetStringParam("BiStat.Current Range"));
                }
                // QuickScan mode changes the step scaling and the point-count formulas in the
                // sweep branches below.
                QSmode = (Method.Parameters.ContainsKey("QuickScan") && (GetBoolParam("QuickScan") == true));

                // An explicit "DummyCell" number takes priority. Without it, the "Connect to" name
                // is mapped through GetDummy. With neither key, dummy number 0 is used.
                if (Method.Parameters.ContainsKey("DummyCell"))
                {
                    FDummyNr = GetIntParam("DummyCell");
                }
                else
                {
                    if (Method.Parameters.ContainsKey("Connect to"))
                    {
                        FDummyNr = GetDummy(GetStringParam("Connect to"));
                    }
                    else { FDummyNr = 0; }
                }
                // Drift correction is only honoured when the "Noise Reduction" group exists and
                // its sub-key is true. Otherwise it stays false.
                Fcorrectfordrift = false;
                if (Method.Parameters.ContainsKey("Noise Reduction"))
                {
                    Fcorrectfordrift = (Method.Parameters.ContainsKey("Noise Reduction.Drift Correction") && (GetBoolParam("Noise Reduction.Drift Correction") == true));
                }
                PdaUsed = (Method.Parameters.ContainsKey("Modules.PDA") && (GetBoolParam("Modules.PDA") == true));

                // GetIntParam is called without a ContainsKey check, so both keys are expected in
                // every method parameter set.
                CalibMethod = GetIntParam("Calibration mode");
                Detector = GetIntParam("Detector config");

                byte currentrange;
                // Same code as ActiveRecord.CR. This local is passed to the galvanostatic step
                // conversions and to CRCodeToValue in the fast-scan path.
                currentrange = GetCurrentRange(GetStringParam("Current Range"));


                // Maps the peripheral text case-insensitively to a channel count of 1, 2, 4 or 8.
                // Any other text gives 0, which means no peripheral. For example, "2 Channels"
                // gives PER_Chan_Sel = 2, and "1 channel" gives PER_Chan_Sel = 1 with PER_Chan_Cal
                // = 2.
                if (Method.Parameters.ContainsKey("EISperipheral"))
                {
                    switch (GetStringParam("EISperipheral").ToLower())
                    {
                        case "1 channel": PER_Chan_Sel = 1; break;
                        case "2 channels": PER_Chan_Sel = 2; break;
                        case "4 channels": PER_Chan_Sel = 4; break;
                        case "8 channels": PER_Chan_Sel = 8; break;
                        default: PER_Chan_Sel = 0; break;
                    }

                    if (PER_Chan_Sel != 0)
                    {
                        //two phase lock-in requires 2 channels as minimum
                        PER_Chan_Cal = Math.Max(PER_Chan_Sel, 2);
                    }
                    else
                    {
                        PER_Chan_Cal = 0;
                    }
                }

                // Working-electrode channel count. With the WE32 option, WE4 wins (4 channels),
                // then "WE32 allchannels" supplies its own N, and otherwise 1 is used. Without the
                // option, only "Measure all WE" changes anything, and it sets 4. Otherwise
                // WEX_Channels keeps its value.
                if (PVDCOptions.HasFlag(DCOptions.EnvWE32))
                {
                    if (Method.Parameters.ContainsKey("WE4") && (GetBoolParam("WE4") == true))
                    {
                        WE4Used = (GetBoolParam("WE4") == true);
                        WEX_Channels = 4;
                    }
                    else if (Method.Parameters.ContainsKey("WE32 allchannels") && (GetBoolParam("WE32 allchannels") == true))
                    {
                        WEX_Channels = GetIntParam("WE32 allchannels.N channels");
                    }
                    else 
                    {
                        WEX_Channels = 1;
                    }
                }
                else 
                {
                    //keep WE4 compatible with VSP-300
                    if (GetBoolParam("Measure all WE"))
                    {
                        // Records that all four working electrodes are measured, in the same way
                        // as the WE4 path under the WE32 option.
                        WE4Used = (GetBoolParam("Measure all WE") == true);
                        WEX_Channels = 4;
                    }
                }

                // Total tracked channels are the working-electrode channels plus the peripheral
                // channels. For example, WEX_Channels = 4 and PER_Chan_Sel = 2 give 6.
                // SetupTrackers runs only when this sum differs from the current TOTAL_Channels,
                // so repeated parses with the same layout do not rebuild the trackers.
                if (PER_Chan_Sel != 0 || WEX_Channels != 0) {
                    int required_ch = WEX_Channels + PER_Chan_Sel;
                    if (required_ch != TOTAL_Channels)
                    {
                        //make sure the iem handles the correct amount of channels
                        SetupTrackers(required_ch);
                    }

                    // With a peripheral, the total is raised to at least 2, in line with the
                    // PER_Chan_Cal minimum above.
                    if (PER_Chan_Sel != 0) { TOTAL_Channels = Math.Max(required_ch, 2); }
                    else { TOTAL_Channels = required_ch; }
                }

                // Replaces ActualFreqs from the frequency keys. This runs before the method switch
                // whatever the method is.
                ParseFrequencies();

                // Reset to -1 so that only the ElectroAnalysis branch leaves a technique code
                // here.
                FIAnalysis = -1;
                FErange = GetPotentialRange();
                // Splitting levels also implies splitting cycles, so FSplitCycles is true whenever
                // FSplitLevels is.
                FSplitCycles = (Method.Parameters.ContainsKey("Cycles separate") && GetBoolParam("Cycles separate"));
                FSplitLevels = (Method.Parameters.ContainsKey("Levels separate") && GetBoolParam("Levels separate"));
                FSplitCycles = FSplitCycles || FSplitLevels;

                // Dispatches on the method name. Each branch sets Fe_scan and the start/step
                // values its scan needs. Unknown methods get no_sc with the other fields left as
                // they were.
                switch (Method.Parameters["Method"])
                {
                    case "LinearSweep":
                        Fe_scan = EscanType.lsv_sc;
                        if (FGstat)
                        {
                            FE_Start = GetDoubleParam("I start");
                            FE_Step = Math.Abs(Calc_pDacStepTrueI(GetDoubleParam("I step"), currentrange));
                            FE_StepFs = Math.Abs(Calc_pDacStepTrueIFs(GetDoubleParam("I step"), currentrange));
                            if (GetDoubleParam("I end") < FE_Start)
                            {
                                FE_Step = -Math.Abs(FE_Step);
                                FE_StepFs = -Math.Abs(FE_StepFs);
                            }
                            else
                            {
                                FE_Step = Math.Abs(FE_Step);
                                FE_StepFs = Math.Abs(FE_StepFs);
                            }

                            // In QuickScan the step and fast-scan step are multiplied by 1.125.
                            // For galvanostatic sweeps this happens only on instruments without
                            // the Compactstat option.
                            if (QSmode && !DevOptions.HasFlag(DeviceOptions.B_Compactstat))
                            {
                                FE_Step = FE_Step * (float)1.125;
                                FE_StepFs = FE_StepFs * (float)1.125;
                            }

                        }
                        else
                        {
                            FE_Start = GetDoubleParam("E start");
                            FE_Step = Calc_pDacStepTrue(GetDoubleParam("E step"));
                            FE_StepFs = Calc_pDacStepTrueFs(GetDoubleParam("E step"));
                            if (GetDoubleParam("E end") < FE_Start)
                            {
                                FE_Step = -Math.Abs(FE_Step);
                                FE_StepFs = -Math.Abs(FE_StepFs);
                            }
                            else
                            {
                                FE_Step = Math.Abs(FE_Step);
                                FE_StepFs = Math.Abs(FE_StepFs);
                            }

                            // The potentiostatic QuickScan scaling also applies on a Compactstat
                            // when OptionsEnvXR20V() is true, unlike the galvanostatic case above.
                            if (QSmode &&
                                (!DevOptions.HasFlag(DeviceOptions.B_Compactstat) || OptionsEnvXR20V()))
                            {
                                FE_Step = FE_Step * (float)1.125;
                                FE_StepFs = FE_StepFs * (float)1.125;
                            }
                        }
                        break;
                    case "CyclicVoltammetry":
                        Fe_scan = EscanType.cv_sc;
                        // The scan count and the last-cycle modification are only read on
                        // Atmel-based hardware. "ModifyLastCycle" is optional and leaves
                        // ModLastCycle unchanged when absent.
                        if (Atmel)
                        {
                            nScans = GetIntParam("N scans");
                            if (Method.Parameters.ContainsKey("ModifyLastCycle"))
                            {
                                ModLastCycle = GetBoolParam("ModifyLastCycle");
                            }
                        }

                        // Unlike a linear sweep, a cyclic scan keeps both steps positive. The
                        // direction comes from the vertices instead, through dir_init and bit 7 of
                        // the record flags.
                        if (FGstat)
                        {
                            FE_Start = GetDoubleParam("I start");
                            FE_Step = Math.Abs(Calc_pDacStepTrueI(GetDoubleParam("I step"), currentrange));
                            FE_StepFs = Math.Abs(Calc_pDacStepTrueIFs(GetDoubleParam("I step"), currentrange));
                            Fvertex2_1 = GetDoubleParam("Ivertex 1");
                            Fend_scan = GetDoubleParam("Ivertex 2");
                        }
                        else
                        {
                            FE_Start = GetDoubleParam("E start");
                            FE_Step = Math.Abs(Calc_pDacStepTrue(GetDoubleParam("E step")));
                            FE_StepFs = Math.Abs(Calc_pDacStepTrueFs(GetDoubleParam("E step")));
                            Fvertex2_1 = GetDoubleParam("Vertex 1");
                            Fend_scan = GetDoubleParam("Vertex 2");
                        }

                        FE_Step = Math.Abs(FE_Step);
                        FE_StepFs = Math.Abs(FE_StepFs);

                        // Only a reset parse moves the current potential back to the start. A
                        // non-reset parse keeps the scan position.
                        if (reset)
                        {
                            FE_Curr = FE_Start;
                        }

                        // In FastScan mode the vertex indices come from the FastScan table rather
                        // than from the method parameters. For galvanostatic scans the table
                        // values are scaled by the current-range value. FTotCv is taken as one
                        // less than the fast-scan DAC point count.
                        if (FSmode)
                        {
                            double fsStep, fsLevel1, fsLevel2;

                            if (FGstat)
                            {
                                fsStep = FastScan.FsStep * CRCodeToValue(currentrange);
                                fsLevel1 = FastScan.Vtx1_ * CRCodeToValue(currentrange);
                                fsLevel2 = FastScan.Vtx2_ * CRCodeToValue(currentrange);
                            }
                            else
                            {
                                fsStep = FastScan.FsStep;
                                fsLevel1 = FastScan.Vtx1_;
                                fsLevel2 = FastScan.Vtx2_;
                            }

                            // The index of the first vertex counts points from the start, and the
                            // second adds the points between the vertices, rounded to the nearest
                            // integer. For example, start 0, Vtx1_ 0.5, Vtx2_ -0.5 and FsStep 0.01
                            // give FNaCv = 51 and FNbCv = 151.
                            FNaCv = (Int32)Math.Round(Math.Abs(fsLevel1 - FE_Start) / fsStep) + 1;
                            FNbCv = FNaCv + (Int32)Math.Round(Math.Abs(fsLevel2 - fsLevel1) / fsStep);
                            FTotCv = FastScan.Fnp_dac - 1;
                        }
                        else
                        {
                            // Non-fast-scan QuickScan scales only FE_Step by 1.125, not FE_StepFs.
                            // On a Compactstat this happens only for potentiostatic scans when
                            // OptionsEnvXR20V() is true.
                            if (QSmode)
                            {
                                if (!DevOptions.HasFlag(DeviceOptions.B_Compactstat) ||
                                     (OptionsEnvXR20V() && !FGstat))//(Nonfastscan, non Gstat, envxr.)
                                {
                                    FE_Step = FE_Step * (float)1.125;
                                }
                            }
                            // Point counts use truncation. The vertex-to-vertex term adds 0.001
                            // first, so a quotient such as 99.9999 still counts as 100, while the
                            // start-to-vertex term does not. The QuickScan and normal formulas
                            // differ only in the offset of FNaCv (1 versus 2).
                            if (QSmode)
                            {
                                FNaCv = 1 + (Int32)Math.Abs(Math.Truncate((Fvertex2_1 - FE_Start) / FE_Step));
                                FNbCv = FNaCv + (Int32)Math.Truncate(Math.Abs(-(Fend_scan - Fvertex2_1) / FE_Step) + 0.001);
                                FTotCv = 1 + 2 * (Int32)Math.Truncate(Math.Abs(-(Fend_scan - Fvertex2_1) / FE_Step) + 0.001);
                            }
                            else
                            {
                                // Example with start 0, vertex 1 at 0.5, vertex 2 at -0.5 and a
                                // step of 0.01: FNaCv = 2 + 50 = 52, FNbCv = 52 + 100 = 152,
                                // FTotCv = 1 + 2 × 100 = 201. In QuickScan FNaCv would be 51 and
                                // FNbCv 151.
                                FNaCv = 2 + (Int32)Math.Abs(Math.Truncate((Fvertex2_1 - FE_Start) / FE_Step));
                                FNbCv = FNaCv + (Int32)Math.Truncate(Math.Abs(-(Fend_scan - Fvertex2_1) / FE_Step) + 0.001);
                                FTotCv = 1 + 2 * (Int32)Math.Truncate(Math.Abs(-(Fend_scan - Fvertex2_1) / FE_Step) + 0.001);
                            }
                        }
                        // The initial direction is true when the first vertex lies above the
                        // second. It is stored as bit 7 of the record flags, which is set here or
                        // explicitly cleared.
                        dir_init = (Fvertex2_1 > Fend_scan);

                        if (dir_init)
                        {
                            ActiveRecord.Flags |= 0x80;
                        }
                        else
                        {
                            ActiveRecord.Flags &= 0x7F;
                        }

                        // HiSpeed mode packs the scan count into two bytes, low byte in GainX and
                        // high byte in GainY. For example, 300 scans give GainX = 44 and GainY =
                        // 1.
                        if ((GetStringParam("Mode") == "HiSpeed"))
                        {
                            HiSpeed = true;
                            ActiveRecord.GainX = (byte)(GetIntParam("N scans") % 256);
                            ActiveRecord.GainY = (byte)(GetIntParam("N scans") / 256);
                        }
                        break;
                    case "Transients":
                        Fe_scan = EscanType.time_sc;
                        // Transients default to a time scan. Mixed Mode and CycliScan switch to
                        // RsCs_sc, and these two plus Electrochemical Noise turn on record_all.
                        // Other techniques only get time_sc.
                        switch (GetStringParam("Technique"))
                        {
                            case "Mixed Mode":
                                Fe_scan = EscanType.RsCs_sc;
                                record_all = true;
                                break;
                            case "Electrochemical Noise":
                                record_all = true;
                                break;
                            case "CycliScan":
                                Fe_scan = EscanType.RsCs_sc;
                                record_all = true;
                                break;
                        }
                        break;

                    case "ElectroAnalysis":// FI Analysis
                        Fe_scan = EscanType.no_sc;
                        // The technique code (see GetFIAnalysis) drives two switches. The first
                        // sets the scan type and start/step for the scanning techniques (codes 1,
                        // 2, 3, 6, 7) and a time scan for AC Detection (5). Amperometric Detection
                        // (0), Potentiometric Stripping (4) and unknown techniques (-1) stay at
                        // no_sc.
                        FIAnalysis = GetFIAnalysis();
                        switch (FIAnalysis)
                        {
                            case 1: //DP
                            case 2: // SWV
                            case 3: // ACV
                            case 6: // NPV
                            case 7: // Pulse builder
                                Fe_scan = EscanType.lsv_sc;
                                FE_Start = GetDoubleParam("E start");
                                FE_Step = Calc_pDacStepTrue(GetDoubleParam("E step"));
                                FE_StepFs = Calc_pDacStepTrueFs(GetDoubleParam("E step"));

                                if (GetDoubleParam("E end") < FE_Start)
                                {
                                    FE_Step = -Math.Abs(FE_Step);
                                    FE_StepFs = -Math.Abs(FE_StepFs);
                                }
                                else
                                {
                                    FE_Step = Math.Abs(FE_Step);
                                    FE_StepFs = Math.Abs(FE_StepFs);
                                }
                                break;
                            case 5: // AC Detection
                                Fe_scan = EscanType.time_sc;
                                break;
                        }
                        // The second switch reads technique-specific extras. Square Wave sets
                        // manual cycles, the AC techniques read amplitude and the second-harmonic
                        // flag, and Potentiometric Stripping computes psa_factor.
                        switch (FIAnalysis)
                        {
                            case 2: // SWV
                                {
                                    ManualCycles = true;
                                    break;
                                }
                            case 3: // ACV
                            case 5: // AC Detection
                                {
                                    amplitude = GetDoubleParam("Amplitude");
                                    harmonic2 = GetBoolParam("2nd harmonic");
                                    break;
                                }
                            case 4: // PSA
                                // psa_factor is 0.08192 divided by the absolute potential span.
                                // For example, E start 0.2 and E end -0.3 give a span of 0.5 and
                                // psa_factor 0.16384. Equal start and end values give a double
                                // division by zero, which yields infinity.
                                psa_factor = Math.Abs(GetDoubleParam("E start") - GetDoubleParam("E end"));
                                psa_factor = 0.08192 / psa_factor;
                                break;
                        }
                        break;

                    case "Impedance":
                        ActiveRecord.BCR = 0; // BiStat can be applied in combination with Impedance technique. Must be off for EIS.
                        Fe_scan = EscanType.no_sc;
                        switch (GetStringParam("Technique"))
                        {
                            case "Constant E":
                            case "Constant I":
                                FE_Step = Math.Abs(FE_Step);
                                FE_StepFs = Math.Abs(FE_StepFs);
                                break;
                            default:
                                FE_Start = GetDoubleParam("E start");
                                FE_Step = Calc_pDacStepTrue(GetDoubleParam("E step"));
                                FE_StepFs = Calc_pDacStepTrueFs(GetDoubleParam("E step"));
                                if (GetDoubleParam("E end") < FE_Start)
                                {
                                    FE_Step = -Math.Abs(FE_Step);
                                    FE_StepFs = -Math.Abs(FE_StepFs);
                                }

                                break;
                        }
                        break;

                    case "Corrosion":
                        Fe_scan = EscanType.no_sc;
                        // Corrosion defaults to no_sc. Sweep techniques use the linear-sweep step
                        // and sign rules. Cyclic Polarization runs as a cyclic scan. Eoc monitor
                        // and Galvanic Corrosion run as time scans that record all points.
                        switch (GetStringParam("Technique"))
                        {
                            case "Polarization Resistance":
                            case "Tafel Plot":
                            case "Potentiodynamic":
                            case "Corrosion Rate Monitor":
                                Fe_scan = EscanType.lsv_sc;
                                FE_Start = GetDoubleParam("E start");
                                FE_Step = Calc_pDacStepTrue(GetDoubleParam("E step"));
                                FE_StepFs = Calc_pDacStepTrueFs(GetDoubleParam("E step"));
                                if (GetDoubleParam("E end") < FE_Start)
                                {
                                    FE_Step = -Math.Abs(FE_Step);
                                    FE_StepFs = -Math.Abs(FE_StepFs);
                                }
                                else
                                {
                                    FE_Step = Math.Abs(FE_Step);
                                    FE_StepFs = Math.Abs(FE_StepFs);
                                }

                                // The rate monitor additionally enables OCP monitoring and
                                // computes CorrFactor from the data-option parameters.
                                if (GetStringParam("Technique") == "Corrosion Rate Monitor")
                                {
                                    ocpmon = true;
                                    Calc_corrfactor();
                                }
                                break;
                            case "Cyclic Polarization":
                                {
                                    Fe_scan = EscanType.cv_sc;
                                    FE_Start = GetDoubleParam("E start");
                                    FE_Step = Math.Abs(Calc_pDacStepTrue(GetDoubleParam("E step")));
                                    FE_StepFs = Math.Abs(Calc_pDacStepTrueFs(GetDoubleParam("E step")));
                                    Fvertex2_1 = GetDoubleParam("Vertex 1");
                                    // Cyclic polarization returns to the start potential, so the
                                    // start value serves as the second vertex. Its point counts
                                    // use the QuickScan-style formula with offset 1. FTotCv is not
                                    // set in this branch.
                                    Fend_scan = FE_Start; FE_Curr = FE_Start;
                                    FNaCv = (Int32)(1 + Math.Abs(Math.Truncate((Fvertex2_1 - FE_Start) / FE_Step)));
                                    FNbCv = (Int32)(FNaCv + Math.Truncate(Math.Abs(-(Fend_scan - Fvertex2_1) / FE_Step) + 0.001));
                                    dir_init = (Fvertex2_1 > Fend_scan);

                                    if (dir_init)
                                    {
                                        ActiveRecord.Flags |= 0x80;
                                    }
                                    else
                                    {
                                        ActiveRecord.Flags &= 0x7F;
                                    }
                                    break;
                                }
                            case "Eoc monitor":
                            case "Galvanic Corrosion":
                                Fe_scan = EscanType.time_sc;//So the SeqStep Potentials are not modified.
                                record_all = true;
                                break;
                        }
                        break;
                    default:
                        Fe_scan = EscanType.no_sc;
                        break;
                }
            }
            catch (Exception excep)
            {
                // After logging, execution falls through to the OCP handling. Fields that were set
                // before the exception keep their new values.
                logger.Error(excep, "Exception in ParseMethod");
            }

            // ocp_adjust is true when "Estart wrt OCP" and "Record real E" agree, both true or
            // both false, and false when they differ. For example, Estart wrt OCP true with Record
            // real E false gives false.
            temp = false;
            // The group is read only when present and enabled. Otherwise ocp_adjust is cleared
            // before the "vs Eoc" and "Repeat interval" checks can override it.
            if (Method.Parameters.ContainsKey("Apply wrt OCP") && (GetBoolParam("Apply wrt OCP") == true))
            {
                temp = (GetBoolParam("Apply wrt OCP.Estart wrt OCP") == true);
                if (GetBoolParam("Apply wrt OCP.Record real E") == true)
                {
                    ocp_adjust = temp;
                }
                else
                {
                    ocp_adjust = !temp;
                }
            }
            else
            {
                ocp_adjust = false;
            }
            // An enabled "vs Eoc" group overrides the result of "Apply wrt OCP" using the same
            // agreement rule.
            if (Method.Parameters.ContainsKey("vs Eoc") && (GetBoolParam("vs Eoc") == true))
            {
                temp = (GetBoolParam("vs Eoc.Estart wrt OCP") == true);
                if (GetBoolParam("vs Eoc.Record real E") == true)
                {
                    ocp_adjust = temp;
                }
                else
                {
                    ocp_adjust = !temp;
                }
            }
            // The mere presence of a repeat interval forces OCP adjustment on, whatever the two
            // groups above produced.
            if (Method.Parameters.ContainsKey("Repeat interval"))
            {
                ocp_adjust = true;
            }
        }

        /// <summary>
        /// Decides whether the high-resolution DAC and ADC modes can be used for this method and
        /// writes the DAC decision back into bit 9 of the "Dconfig" parameter. Both start from the
        /// device options and are then narrowed by the point interval, the method/technique and the
        /// analog inputs.
        /// </summary>
        private void UpdateHiResSettings()
        {
            // we do this here because it should come after the reading in of dconfig
            usehiresdac = DevOptions.HasFlag(DeviceOptions.B_hDAC);
            HiresMode = DevOptions.HasFlag(DeviceOptions.B_hADC);

            bool active = !SpeedMode;  // Hi speed mode if I-scan speed > 1A/s   (for 20A only)
            double dptrue = 1;

            // The point interval is taken from the last matching key: "Iscanrate" overrides
            // "Scanrate", which overrides "Interval time". With none of them the interval stays 1
            // and passes the rate check.
            if (Method.Parameters.ContainsKey("Interval time"))
            {
                dptrue = GetDoubleParam("Interval time");
            }

            // Potentiostatic interval: the E step divided by the scan rate, passed through
            // Calc_pDacStepTrue. For example, a step of 0.002 with a rate of 0.1 gives 0.02 before
            // conversion.
            if (Method.Parameters.ContainsKey("Scanrate"))
            {
                dptrue = Calc_pDacStepTrue(GetDoubleParam("E step") / GetDoubleParam("Scanrate"));
            }

            // Galvanostatic interval: the step converted for the selected current range, divided
            // by the current scan rate.
            if (Method.Parameters.ContainsKey("Iscanrate"))
            {
                byte range = GetCurrentRange(GetStringParam("Current Range"));
                dptrue = Calc_pDacStepTrueI(GetDoubleParam("I step"), range) / GetDoubleParam("Iscanrate");
            }

            // High-resolution modes need an interval of at least about 10 ms. For example, 0.02
            // passes and 0.005 does not.
            bool AllowHighRate = (dptrue > 0.009999); // add small margin beneath 10ms.

            active = active && AllowHighRate;

            bool AllowedDacMethods = true;

            // Any analog-input choice other than "none" disables the high-resolution ADC further
            // below. It does not affect the DAC.
            bool AnalogInputs = (Method.Parameters.ContainsKey("Analog inputs")) &&
                (GetStringParam("Analog inputs") != "none");

            string mtd = GetStringParam("Method");
            string tech = GetStringParam("Technique");

            // Method/technique pairs that exclude the stepped high-resolution DAC. ElectroAnalysis
            // and Corrosion always exclude it. Impedance and unknown methods allow it. Sweep and
            // transient methods exclude it only for the listed techniques.
            switch (mtd)
            {
                case "LinearSweep":
                case "CyclicVoltammetry":
                    if ((tech == "CurrentAveraging") || (tech == "TrueLinear"))
                    {
                        AllowedDacMethods = false;
                    }
                    break;
                case "Transients":
                    if ((tech == "Mixed Mode") || (tech == "Electrochemical Noise") || (tech == "CycliScan"))
                    {
                        AllowedDacMethods = false;
                    }
                    break;
                case "ElectroAnalysis":
                    AllowedDacMethods = false;
                    break;
                case "Impedance":
                    AllowedDacMethods = true;
                    break;
                case "Corrosion":
                    AllowedDacMethods = false;
                    break;
                default:
                    AllowedDacMethods = true;
                    break;
            }

            AllowedDacMethods = AllowedDacMethods && active;

            bool AllowScannedMethods;

            // TrueLinear sweeps are excluded above but get their own permission here, so the DAC
            // can still be used for them when the mode is active.
            AllowScannedMethods = ((mtd == "LinearSweep" || mtd == "CyclicVoltammetry") && (tech == "TrueLinear")) && active;

            // Final decisions. The DAC needs the device option and either permission. The ADC
            // needs the device option and the stepped-method permission, and no analog inputs.
            usehiresdac = usehiresdac && (AllowedDacMethods || AllowScannedMethods);
            HiresMode = (HiresMode && AllowedDacMethods) && !AnalogInputs;

            // BitVector32 with an int index treats it as a bit mask, so this sets or clears bit 9
            // of Dconfig. The parameter is written back as a decimal string. For example, Dconfig
            // 0 with the hi-res DAC on becomes "512".
            var vec = new BitVector32(GetIntParam("Dconfig"));
            vec[1 << 9] = usehiresdac;
            Method.Parameters["Dconfig"] = vec.Data.ToString();
        }

        /// <summary>
        /// Rebuilds ActualFreqs on every call. "Frequencies" takes priority over "I_Frequencies",
        /// which takes priority over a single "Frequency". With none of the keys the list is left
        /// empty.
        /// </summary>
        private void ParseFrequencies()
        {
            ActualFreqs = new List<double>();

            // The group value is the count, and the entries are read from 1-based keys. For
            // example, a count of 3 reads "Frequencies.freq[1]" to "Frequencies.freq[3]". A count
            // of 0 or less adds nothing.
            if (Method.Parameters.ContainsKey("Frequencies"))
            {
                int Nfreqs = GetIntParam("Frequencies");
                for (int idx = 1; idx <= Nfreqs; idx++)
                {
                    string param;

                    param = String.Format("Frequencies.freq[{0}]", idx);
                    ActualFreqs.Add(GetDoubleParam(param));
                }
            }
            else if (Method.Parameters.ContainsKey("I_Frequencies"))
            {
                // Same 1-based layout as above under the "I_Frequencies" prefix.
                int Nfreqs = GetIntParam("I_Frequencies");
                for (int idx = 1; idx <= Nfreqs; idx++)
                {
                    string param;

                    param = String.Format("I_Frequencies.freq[{0}]", idx);
                    ActualFreqs.Add(GetDoubleParam(param));
                }
            }
            else if (Method.Parameters.ContainsKey("Frequency"))
            {
                // A single-frequency method gives a one-element list.
                ActualFreqs.Add(GetDoubleParam("Frequency"));
            }
        }

        /// <summary>
        /// Maps a BiStat current-range label to its code. This table starts at 10 mA with code 0,
        /// so the same label gets a different code here than in GetCurrentRange (10 mA is 3 there).
        /// An unknown label is logged and returns 0, the same as "10mA".
        /// </summary>
        private byte GetCurrentRangeBiStat(string currentrange)
        {
            byte currentrangecode = 0;
            switch (currentrange)
        {
            case "10mA": currentrangecode = 0; break;
                case "1mA":  currentrangecode = 1; break;
                case "100uA":currentrangecode = 2; break;
                case "10uA": currentrangecode = 3; break;
                case "1uA":  currentrangecode = 4; break;
                case "100nA":currentrangecode = 5; break;
                case "10nA": currentrangecode = 6; break;
                case "1nA":  currentrangecode = 7; break;
                case "100pA":currentrangecode = 8; break;
                case "10pA": currentrangecode = 9; break;
                case "1pA":  currentrangecode = 10; break;
                default:
                    logger.Error("Invalid BiStat current range: {0}", currentrange);
                    break;
            }
            return currentrangecode;
        }

        /// <summary>
        /// Maps a current-range label to its range code, from 0 for the largest ranges to 15 for 10
        /// fA. "100A" and "10A" both give 0. An unknown label is logged and also returns 0, so it
        /// cannot be told apart from those two.
        /// </summary>
        private byte GetCurrentRange(string currentrange)
        {
            byte currentrangecode = 0;
            switch (currentrange)
            {
                case "100A":  currentrangecode = 0; break;
                case "10A":   currentrangecode = 0; break;
                case "1A":    currentrangecode = 1; break;
                case "100mA": currentrangecode = 2; break;
                case "10mA":  currentrangecode = 3; break;
                case "1mA":   currentrangecode = 4; break;
                case "100uA": currentrangecode = 5; break;
                case "10uA":  currentrangecode = 6; break;
                case "1uA":   currentrangecode = 7; break;
                case "100nA": currentrangecode = 8; break;
                case "10nA":  currentrangecode = 9; break;
                case "1nA":   currentrangecode = 10; break;
                case "100pA": currentrangecode = 11; break;
                case "10pA":  currentrangecode = 12; break;
                case "1pA":   currentrangecode = 13; break;
                case "100fA": currentrangecode = 14; break;
                case "10fA":  currentrangecode = 15; break;
                default:
                    logger.Error("Invalid current range: {0}", currentrange);
                    break;
            }
            return currentrangecode;
        }
        /// <summary>
        /// Maps a connection name to a dummy-cell number. "Cell-4EL", "dummy 4" and any unknown
        /// name all give 0, with only the unknown name logged.
        /// </summary>
        private int GetDummy(string dummy)
        {
            int dummynr = 0;
            switch (@dummy)
            {
                case "Cell-4EL": dummynr = 0; break;
                case "Cell-2EL": dummynr = 3; break;//2EL.
                case "dummy 1": dummynr = 5; break;
                case "dummy 2": dummynr = 7; break;
                case "dummy 3": dummynr = 100; break;
                case "dummy 4": dummynr = 0; break;
                default:
                    logger.Error("Unknown dummy {0}", dummy);
                    break;
            }
            return dummynr;
        }
        /// <summary>
        /// Computes the corrosion-rate factor from the area, equivalent weight, density and Tafel
        /// slopes as 3272 / ln(10) × EW × (Ba·Bc / (Ba + Bc)) / (Density × Area). For example, Ba =
        /// Bc = 0.12 makes the slope term 0.06. Called only for the Corrosion Rate Monitor
        /// technique.
        /// </summary>
        private void Calc_corrfactor()
        {
            double Area;
            double EW;
            double Density;
            double Ba;
            double Bc;

            Area = GetDoubleParam("Data Options.Area");
            EW = GetDoubleParam("Data Options.Equivalent Weight");
            Density = GetDoubleParam("Data Options.Density");
            Ba = GetDoubleParam("Data Options.Ba");
            Bc = GetDoubleParam("Data Options.Bc");
            // Zero density or area, or Ba = -Bc, gives a double division by zero, which produces
            // infinity or NaN rather than an exception.
            CorrFactor = 3272 / Math.Log(10.0) * EW * (Ba * Bc / (Ba + Bc)) / (Density * Area);

        }

        /// <summary>
        /// Converts the ElectroAnalysis technique name into the code used by ParseMethod's two
        /// switches. Codes are 0 to 7, and an unrecognised name returns -1.
        /// </summary>
        private int GetFIAnalysis()
        {
            int FIAnalysis = -1;
            switch (GetStringParam("Technique"))
            {
                case "Amperometric Detection":
                    FIAnalysis = 0;             // No E-scan
                    break;
                case "Differential Pulse":
                    FIAnalysis = 1;
                    break;
                case "Square Wave":
                    FIAnalysis = 2;
                    break;
                case "AC Voltammetry":
                    FIAnalysis = 3;
                    break;
                case "Potentiometric Stripping":
                    FIAnalysis = 4;             // No E-scan
                    break;
                case "AC Detection":
                    FIAnalysis = 5;
                    break;
                case "Normal Pulse Voltammetry":
                    FIAnalysis = 6;
                    break;
                case "Voltammetric Pulse Builder":
                    FIAnalysis = 7;
                    break;
            }
            return FIAnalysis;
        }

        /// <summary>
        /// Sets scanproperties.meas_mode from the method and technique, the BiStat flag, and the
        /// point interval time. A technique not listed in its method's switch leaves meas_mode at
        /// its previous value.
        /// </summary>
        private void UpdateMethodProperties()
        {
            string method, tech;
            method = GetStringParam("Method");
            tech = GetStringParam("Technique");
            // Linear and cyclic sweeps are I-versus-E scans only for the Galvanostatic technique,
            // and E-versus-I otherwise. Impedance is always an FRA scan, and the other methods map
            // each technique to its own mode.
            switch (method)
            {
                case "LinearSweep":
                case "CyclicVoltammetry":
                    if (tech == "Galvanostatic")
                    {
                        scanproperties.meas_mode = MeasurementType.IE_scan;
                    }
                    else
                    {
                        scanproperties.meas_mode = MeasurementType.EI_scan;
                    }
                    break;
                case "Transients":
                    switch (tech)
                    {
                        case "ChronoAmperometry":
                            scanproperties.meas_mode = MeasurementType.It_scan;
                            break;
                        case "ChronoPotentiometry":
                            scanproperties.meas_mode = MeasurementType.Et_scan;
                            break;
                        case "Mixed Mode":
                        case "Electrochemical Noise":
                        case "CycliScan":
                            scanproperties.meas_mode = MeasurementType.IEt_scan;
                            break;
                    }
                    break;
                case "ElectroAnalysis":
                    switch (tech)
                    {
                        case "Amperometric Detection":
                            scanproperties.meas_mode = MeasurementType.It_scan;
                            break;
                        case "Differential Pulse":
                            scanproperties.meas_mode = MeasurementType.EI_scan;
                            break;
                        case "Square Wave":
                            scanproperties.meas_mode = MeasurementType.EI_scan;
                            break;
                        case "AC Voltammetry":
                            scanproperties.meas_mode = MeasurementType.EI_scan;
                            break;
                        case "Potentiometric Stripping":
                            scanproperties.meas_mode = MeasurementType.dtdE_scan;
                            break;
                        case "AC Detection":
                            scanproperties.meas_mode = MeasurementType.RsCst_scan;
                            break;
                        case "Normal Pulse Voltammetry":
                        case "Voltammetric Pulse Builder":
                            scanproperties.meas_mode = MeasurementType.EI_scan;
                            break;
                    }
                    break;
                case "Impedance":
                    scanproperties.meas_mode = MeasurementType.FRA_scan;
                    break;
                case "Corrosion":
                    switch (tech)
                    {
                        case "Eoc monitor":
                            scanproperties.meas_mode = MeasurementType.Et_scan;
                            break;
                        case "Polarization Resistance":
                            scanproperties.meas_mode = MeasurementType.EI_scan;
                            break;
                        case "Galvanic Corrosion":
                            scanproperties.meas_mode = MeasurementType.IEt_scan;
                            break;
                        case "Tafel Plot":
                        case "Potentiodynamic":
                        case "Cyclic Polarization":
                        case "Corrosion Rate Monitor":
                            scanproperties.meas_mode = MeasurementType.EI_scan;
                            break;
                    }
                    break;
            }

            scanproperties.BiStat_applied = (Method.Parameters.ContainsKey("BiStat") && GetBoolParam("BiStat"));

            // check if eoc interval necessary to not send potential back after vertex

            if (Method.Parameters.ContainsKey("Eoc interval"))
            {
                // An explicit "Eoc interval" takes priority over "Interval time". When either is
                // present, no interval is derived from the scan rate.
                scanproperties.interval_time = GetDoubleParam("Eoc interval");
            }
            else if (Method.Parameters.ContainsKey("Interval time"))
            {
                scanproperties.interval_time = GetDoubleParam("Interval time");
            }
            else
            {
                // Only sweep methods derive an interval from the scan rate. Other methods return
                // here with interval_time unchanged.
                if (method != "LinearSweep" && method != "CyclicVoltammetry")
                {
                    return;
                }

                // The interval is the step divided by the scan rate. For example, E step 0.002
                // with Scanrate 0.1 gives 0.02 s. FastScan mode first converts the step through
                // the fast-scan DAC conversion, for current steps using the selected range. If
                // neither scan-rate key exists, interval_time is left unchanged.
                if (Method.Parameters.ContainsKey("Scanrate"))
                {
                    if (GetStringParam("Mode") == "FastScan")
                    {
                        scanproperties.interval_time = Calc_pDacStepTrueFs(GetDoubleParam("E step")) / GetDoubleParam("Scanrate");
                    }
                    else
                    {
                        scanproperties.interval_time = GetDoubleParam("E step") / GetDoubleParam("Scanrate");
                    }
                }
                else
                {
                    if (Method.Parameters.ContainsKey("Iscanrate"))
                    {
                        if (GetStringParam("Mode") == "FastScan")
                        {
                            scanproperties.interval_time = Calc_pDacStepTrueIFs(GetDoubleParam("I step"), GetCurrentRange(GetStringParam("Current Range"))) / GetDoubleParam("Iscanrate");
                        }
                        else
                        {
                            scanproperties.interval_time = GetDoubleParam("I step") / GetDoubleParam("Iscanrate");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the interval time most recently set by UpdateMethodProperties during
        /// ParseMethod. Before any parse, or for a method that set none, it is whatever
        /// scanproperties held before.
        /// </summary>
        internal double GetIntervalTime()
        {
            return scanproperties.interval_time;
        }
    }
}
