using System;
using NLog;

namespace DataServer
{
    internal partial class PacketProcessorConfig
    {    
        #region Potential and current conversion methods
        //Method for calculating potential given a current E, p_dac_step and the measurement number

        private double Calc_escan(int n1, double Estep)
        {
            // The running potential FE_Curr is kept between calls, so CV points must be computed
            // in order with n1 counting up from 1.
            double res = 0;
            
            switch (Fe_scan)
            {
                case EscanType.lsv_sc:
                    //fastscan not included here because series sends a start E code
                    if (FastScan.Activated && !FastScan.Sending)
                    {
                        //in LSV with fastscan and 0.002 s digi time (multiplexed scans), E changes at the double rate and the number of scans is also double
                        res = FE_Start + (n1 - 1) * Estep*0.002/scanproperties.interval_time;
                    }
                    else
                    {
                        res = FE_Start + (n1 - 1) * Estep;
                    }
                    break;

                case EscanType.cv_sc:
                    // Bit 7 of the record flags picks the sweep direction: set adds Estep to the
                    // running potential, clear subtracts it.
                    if ((ActiveRecord.Flags & 128) != 0)
                        FE_Curr += Estep;
                    else
                        FE_Curr -= Estep;
                    // The first point resets the running potential to the start, so the step
                    // applied just above is thrown away and every scan begins exactly at FE_Start.
                    if (n1 == 1)
                    {
                        res = FE_Start;
                        FE_Curr = FE_Start;
                    }
                    else
                        res = FE_Curr;
                    break;

                case EscanType.no_sc:
                case EscanType.RsCs_sc:
                default:
                    res = 0;
                    break;
            }//switch fe_scan if

            // With OCP recording the open-circuit value is added back when the real potential is
            // recorded, and removed otherwise, giving a potential relative to OCP.
            if (ocp_adjust) //potential record with recording wrt ocp
            {
                // GetBoolParam returns false and logs a warning when a key is missing, so only one
                // of the two keys has to be present.
                if (GetBoolParam("Apply wrt OCP.Record real E") || GetBoolParam("vs Eoc.Record real E")) //Record real e
                    res += ocp_value;
                else
                    res -= ocp_value;
            }

            return res;
        }

        private double Calc_escan_float(int n1, double Estep)
        {
            double res = 0;

            switch (Fe_scan)
            {
                case EscanType.lsv_sc:
                    //fastscan not included here because series sends a start E code
                    if (FastScan.Activated && !FastScan.Sending)
                    {
                        //in LSV with fastscan and 0.002 s digi time (multiplexed scans), E changes at the double rate and the number of scans is also double
                        res = FE_Start + (n1 - 1) * Estep * 0.002 / scanproperties.interval_time;
                    }
                    else
                    {
                        res = FE_Start + (n1 - 1) * Estep;
                    }
                    break;

                case EscanType.cv_sc:
                    // This float variant reads the direction bit from ActiveFloatRecord and not
                    // ActiveRecord; otherwise the CV logic is the same as in Calc_escan.
                    if ((ActiveFloatRecord.Flags & 128) != 0)
                        FE_Curr += Estep;
                    else
                        FE_Curr -= Estep;
                    if (n1 == 1)
                    {
                        res = FE_Start;
                        FE_Curr = FE_Start;
                    }
                    else
                        res = FE_Curr;
                    break;

                case EscanType.no_sc:
                case EscanType.RsCs_sc:
                default:
                    res = 0;
                    break;
            }//switch fe_scan if

            if (ocp_adjust) //potential record with recording wrt ocp
            {
                // Each key is checked before it is read, so a missing key does not trigger the
                // warning logged by GetBoolParam.
                if (Method.Parameters.ContainsKey("Apply wrt OCP.Record real E") && GetBoolParam("Apply wrt OCP.Record real E") ||
                    Method.Parameters.ContainsKey("vs Eoc.Record real E") && GetBoolParam("vs Eoc.Record real E")) //Record real e
                    res += ocp_value;
                else
                    res -= ocp_value;
            }

            return res;
        }

        /// <summary>
        /// Rounds a potential step to the nearest step the DAC can output for this device and
        /// booster, and returns it in the same units. For example, with factor 8000 and res 1,
        /// 0.0013 gives Round(10.4)/8000 = 0.00125.
        /// </summary>
        private double EstepToCodeTrue(double E1, bool FastScan = false)
        {
            double towrite = 0;

            double res = 0;

            //SEND E FACTOR

            if (PVDCOptions.HasFlag(DCOptions.EnvE50)) //E with fU/X10 accuracy (uses E X 50)
                res = 50.0; //* up to 65.535
            else
                res = 1.0; //* up to 1310.70

            //ECSTAT WITH ENH_DACR it has a 16 fact more
            if (usehiresdac)
                res = res * 16.0;

            // Fast scan always uses the 8000 grid, whatever the booster, so its rounding can
            // differ from the normal path for the same E1.
            if (FastScan)
                //In specs it is 250 uV, 250 uV is added internally
                towrite = Math.Round(res * E1 * 8000) / 8000 / res;
            else
            {
                // The order of the branches sets the priority: booster types come first, then
                // special IP types, then PVD options. Moving a branch changes which factor wins
                // when several flags are set.
                if (DevOptions.HasFlag(DeviceOptions.B_Compactstat))
                {
                    if (BoostType == TBoosterType.Btp_1_1A100V) //The compactstat
                        towrite = Math.Round(res * E1 * 300) / 300 / res; //30V compliance. 

                    else if (BoostType == TBoosterType.Btp_11_400V) //The ECstat 10A, 40V, works more or less the same as the compactstat, and has the same criteria as the booster100
                        towrite = Math.Round(res * E1 * 75) / 75 / res; //40V compliance. Increased resolution: True

                    else if (Method.DeviceRecord.IPType == (int)InstrumentDriver.DeviceSpecialIP.hasIndependentPotentialBooster ||
                             Method.DeviceRecord.IPType == (int)InstrumentDriver.DeviceSpecialIP.hasHighpowerPotential ||
                             Method.DeviceRecord.IPType == (int)InstrumentDriver.DeviceSpecialIP.hasHighpowerGalvanostat) //high-power devices as compactstats
                        towrite = Math.Round(res * E1 * 8000 / EfacIP()) / (8000.0 / EfacIP()) / res;

                    else if (PVDCOptions.HasFlag(DCOptions.CompactStatPlus2))
                        towrite = Math.Round(res * E1 * 3000) / 3000 / res; //3000 for 3,33 uV

                    else if (PVDCOptions.HasFlag(DCOptions.EnvCompactStatPlus))
                        towrite = Math.Round(res * E1 * 1500) / 1500 / res; //1500 for 6,66 uV

                    else if (PVDCOptions.HasFlag(DCOptions.EnvCompact8V) && !PVDCOptions.HasFlag(DCOptions.EnvCompactStatPlus))
                        towrite = Math.Round(res * E1 * 4000) / 4000 / res; //4000 for 2,5 uV. 8V boosted device

                    else if (DevOptions.HasFlag(DeviceOptions.B_ics50) && OptionsEnvXR20V())
                        towrite = Math.Round(res * E1 * 3000) / 3000 / res;

                    else
                        towrite = Math.Round(res * E1 * 8000) / 8000 / res; //8000 for 1,25 uV

                    //hi-res mode with the boosters
                    if (((BoostType == TBoosterType.Btp_1_1A100V) || (BoostType == TBoosterType.Btp_11_400V)) && this.BoostHiRes)
                        towrite = Math.Round(res * E1 * 8000) / 8000 / res;

                } // if B_COMPACTSTAT
                else
                {
                    if (BoostType == TBoosterType.Btp_1_1A100V)  // if Booster_100
                        towrite = Math.Round(res * E1 * 300) / 300 / res; //30V compliance. A note: before T20 0.3 mV was set + fE50 = 0.15 mV

                    else if (BoostType == TBoosterType.Btp_3_5A20V) // if Booster_20 
                        towrite = Math.Round(res * E1 * 1500) / 1500 / res; //15 V compliance

                    else if (PVDCOptions.HasFlag(DCOptions.EnvEdoubler) || OptionsEnvXR20V())//if  hasOptionsEdbl it is called nowadays Env X R, the multiplier increasses the res further
                    {
                        if (DevOptions.HasFlag(DeviceOptions.B_XRE))
                        {
                            if (PVDCOptions.HasFlag(DCOptions.EnvEdoubler))
                                towrite = Math.Round(res * E1 * 300) / 300 / res;
                            else
                                towrite = Math.Round(res * E1 * 600) / 600 / res;
                        }
                        else
                            towrite = Math.Round(res * E1 * 1500, MidpointRounding.AwayFromZero) / 1500 / res;
                    } //EnvEdoubler can be used with XRE only as a modification
                    else
                        towrite = Math.Round(res * E1 * 3000) / 3000 / res; //XR20V or XR20V w/ e Doubler

                    // Hi-res mode on the 100 V and 400 V boosters overrides the factor picked
                    // above, so this check must stay after the chain.
                    if ((this.BoostType == TBoosterType.Btp_1_1A100V || this.BoostType == TBoosterType.Btp_11_400V) && this.BoostHiRes)
                        towrite = Math.Round(res * E1 * 3000) / 3000 / res; //put here again for the XRE mods (hi-res w e-double)

                } //If B_COMPACTSTAT
            } //if fastscan
            
            // A step that rounds to zero is replaced by a one-code step, so a scan can never stall
            // at a fixed potential.
            if (Math.Abs(towrite) < 0.000001)
            {
                // CodeToEstep does not apply the hi-res DAC factor of 16, so this fallback step is
                // coarser than the grid used above when usehiresdac is set.
                towrite = CodeToEstep(1);
            }
            return towrite;
        }

        //Method for calculating the value of p_dac_step given the number of codes to be sent
        private double CodeToEstep(int code1)
        {
            double towrite;

            // Unlike EstepToCodeTrue, PocketStat devices also take the compactstat divisors here.
            if (DevOptions.HasFlag(DeviceOptions.B_Compactstat) || DevOptions.HasFlag(DeviceOptions.B_PocketStat))
            {
                if (BoostType == TBoosterType.Btp_1_1A100V) 
                    towrite = code1 / 300.0;                

                else if (BoostType == TBoosterType.Btp_11_400V)               
                    towrite = code1 / 75.0;
                
                else if (Method.DeviceRecord.IPType == (int)InstrumentDriver.DeviceSpecialIP.hasIndependentPotentialBooster ||
                         Method.DeviceRecord.IPType == (int)InstrumentDriver.DeviceSpecialIP.hasHighpowerPotential ||
                         Method.DeviceRecord.IPType == (int)InstrumentDriver.DeviceSpecialIP.hasHighpowerGalvanostat) //high-power devices as compactstats
                    towrite = code1 / (8000.0 / EfacIP());
         
                else if (PVDCOptions.HasFlag(DCOptions.CompactStatPlus2))
                    towrite = code1 / 3000.0; //3000 for 3,33 uV
               
                else if (PVDCOptions.HasFlag(DCOptions.EnvCompactStatPlus))
                    towrite = code1 / 1500.0;

                else if (PVDCOptions.HasFlag(DCOptions.EnvCompact8V))
                    towrite = code1 / 4000.0;

                else if (DevOptions.HasFlag(DeviceOptions.B_ics50) && OptionsEnvXR20V())
                    towrite = code1 / 3000.0;
               
                else
                    towrite = code1 / 8000.0;

                if ((BoostType == TBoosterType.Btp_1_1A100V || BoostType == TBoosterType.Btp_11_400V) && this.BoostHiRes)
                    towrite = code1 / 8000.0;
            }else // if B_COMPACTSTAT
            {
                if (BoostType == TBoosterType.Btp_1_1A100V) //booster_100
                    towrite = code1 / 300.0; //30V compliance. NOTE: 0.3 mV (babybooster) before T20. 

                else if (BoostType == TBoosterType.Btp_3_5A20V)                
                    towrite = code1 / 1500.0; //15V compliance
                else if (BoostType == TBoosterType.Btp_11_400V)
                    towrite = code1 / 75.0; //75 for 13.33 uV
                else if (PVDCOptions.HasFlag(DCOptions.EnvEdoubler) || OptionsEnvXR20V())
                {
                    if (DevOptions.HasFlag(DeviceOptions.B_XRE))
                    {
                        if (PVDCOptions.HasFlag(DCOptions.EnvEdoubler))
                            towrite = code1 / 300.0;
                        else
                            towrite = code1 / 600.0;
                    }
                    else
                        towrite = code1 / 1500.0;
                }
                else
                    towrite = code1 / 3000.0;
                //if we use hi-res noise mode, we must use the hi-res e measurement code
                if ((this.BoostType == TBoosterType.Btp_1_1A100V || this.BoostType == TBoosterType.Btp_11_400V) && this.BoostHiRes)
                    towrite = code1 / 3000.0; 
            }// If B_COMPACTSTAT

            // The E50 option makes each code 50 times finer. For example, 1 code at 3000 gives
            // 1/3000/50 ≈ 6.67e-6.
            if (PVDCOptions.HasFlag(DCOptions.EnvE50))
                towrite = towrite / 50.0;

            return towrite;

        }

        /// <summary>
        /// Turns a 16-bit DAC code into a potential. 32768 is the zero point, so for example code
        /// 35768 at 3000 codes per unit gives 1.0.
        /// </summary>
        private double Calc_pDacE(ushort code1)
        {
            double res = 0;

            //to solve a bug in the atmel firmware, Atmel devices use the non-compactstat conversion
            if (DevOptions.HasFlag(DeviceOptions.B_Compactstat) && !Atmel)
            {
                    if (BoostType == TBoosterType.Btp_1_1A100V) // tb_booster_100
                        res = ((code1 - 32768) / 300.0); //30V compliance. A note: before T20 0.3 mV was set + fE50 = 0.15 mV

                    else if (BoostType == TBoosterType.Btp_11_400V) //if (ECstat_40V), low-res only (2 mV)
                        res = ((code1 - 32768) / 75.0); //40V compliance

                    else if (Method.DeviceRecord.IPType == (int)InstrumentDriver.DeviceSpecialIP.hasIndependentPotentialBooster ||
                             Method.DeviceRecord.IPType == (int)InstrumentDriver.DeviceSpecialIP.hasHighpowerPotential ||
                             Method.DeviceRecord.IPType == (int)InstrumentDriver.DeviceSpecialIP.hasHighpowerGalvanostat) //high-power devices as compactstats          
                        res = ((code1 - 32768) / (8000.0 / EfacIP()));

                    // Instruments with new PVD
                    else if (PVDCOptions.HasFlag(DCOptions.CompactStatPlus2))
                        res = ((code1 - 32768) / 3000.0); //3000 for 3,33 uV (CompactStat+2 has 20 V on unboosted mode!)
                   
                    else if (PVDCOptions.HasFlag(DCOptions.EnvCompactStatPlus))
                        res = ((code1 - 32768) / 1500.0); //1500 for 6,66 uV
                   
                    else if (PVDCOptions.HasFlag(DCOptions.EnvCompact8V) && !PVDCOptions.HasFlag(DCOptions.EnvCompactStatPlus))
                        res = ((code1 - 32768) / 4000.0); //4000 for 2,5uV, for 8 V boosted
                   
                    else if (DevOptions.HasFlag(DeviceOptions.B_ics50) && OptionsEnvXR20V())
                        res = ((code1 - 32768) / 3000.0);
                   
                    else
                        res = ((code1 - 32768) / 8000.0); //8000 for 1,25 uV

                    if ((BoostType == TBoosterType.Btp_1_1A100V || BoostType == TBoosterType.Btp_11_400V) && this.BoostHiRes)
                        res = ((code1 - 32768) / 8000.0);
            }//if (B_COMPACTSTAT)
            else
            {
                if (BoostType == TBoosterType.Btp_1_1A100V) // tb_booster_100
                    res = (code1 - 32768) / 300.0; //30V compliance. A note: before T20 0.3 mV was set + fE50 = 0.15 mV

                else if (BoostType == TBoosterType.Btp_3_5A20V) // tb_booster_20
                    res = (code1 - 32768) / 1500.0; //15 V compliance

                else if (BoostType == TBoosterType.Btp_11_400V) 
                    res = (code1 - 32768) / 75.0; //75 for 13.33 uV

                else if (PVDCOptions.HasFlag(DCOptions.EnvEdoubler) || OptionsEnvXR20V())
                {
                     if (DevOptions.HasFlag(DeviceOptions.B_XRE))
                         if (PVDCOptions.HasFlag(DCOptions.EnvEdoubler))
                             res = ((code1 - 32768) / 300.0);
                         else
                             res = ((code1 - 32768) / 600.0);
                     else
                         res = ((code1 - 32768) / 1500.0); //XR20V or XR20V w/ e Doubler
                } //EnvEdoubler can be used with XRE only as a modification
                else
                    res = ((code1 - 32768) / 3000.0); //3000 for 3,33 uV

                if ((this.BoostType == TBoosterType.Btp_1_1A100V || this.BoostType == TBoosterType.Btp_11_400V) && this.BoostHiRes)
                    //put here again for the XRE mods
                    res = (((code1 - 32768) / 3000.0));
            }// if (B_COMPACTSTAT)

            if (PVDCOptions.HasFlag(DCOptions.EnvE50))
                res = res / 50.0;

            return res;
        }

        //method for calculating current I in A
        private double Calc_pDacI(ushort value)
        {
            double res = 0;

            // The current range is resolved from ActiveRecord, so that record must be set before
            // this call.
            double CR = CRCodeToValue(ActiveRecord.CR);

            AdjustIfrac(ref CR);
            //check 200 / 2M range and calc gain
            if (ActiveRecord.CR < 14)
                CR = CR * Method.CalibrationData.CR_gain[ActiveRecord.CR];

            if (DevOptions.HasFlag(DeviceOptions.B_Compactstat))
                res = (((((double)value - 32768) / 8000.0) * CR));
            else
                res = (((((double)value - 32768) / 3000.0) * CR));

            return res;
        }
        private double Calc_pDacStepTrue(double v1)
        {
            return EstepToCodeTrue(v1,false);
        }
        private double Calc_pDacStepTrueFs(double v1)
        {
            return EstepToCodeTrue(v1,true);
        }
        private double Calc_pDacStepTrueI(double v1, byte curmax)
        {
            return IstepToCodeTrue(v1, curmax);
        }
        private double Calc_pDacStepTrueIFs(double v1, byte curmax)
        {
            return IstepToCodeTrue(v1, curmax, true);
        }

        /// <summary>
        /// Rounds a current step to the DAC grid for range code curmax and returns it in amps. The
        /// step is scaled to the range, clamped to ±4, has the gain applied, is rounded, and then
        /// the gain and range are divided back out.
        /// </summary>
        private double IstepToCodeTrue(double v1, byte curmax, bool FastScan = false)
        {
            double towrite = 0;
            // GarteniaSoft2 standardizes the range loop, where an iteration is performed in any case,
            // so v1 goes to 0

            double ifrac = v1 / CRCodeToValue(curmax);
            //In newer ECstat102 with HiResDAC mod 16x
            double ectstat102factor = 1.0;
            if (usehiresdac)
                ectstat102factor *= 16.0;
           
            AdjustIfrac(ref ifrac);
            
            // The gain is only multiplied in for codes below 14, but the divisors below always
            // index CR_gain[curmax]. Range codes must therefore be valid indexes into that table.
            if (curmax < 14)
                ifrac = ifrac * Method.CalibrationData.CR_gain[curmax];

            if (FastScan)
                towrite = Math.Round(ifrac * 8000 * ectstat102factor) * CRCodeToValue(curmax) / (8000 * Method.CalibrationData.CR_gain[curmax] * ectstat102factor);
            else
            {
                if (DevOptions.HasFlag(DeviceOptions.B_Compactstat))
                {
                    //no restriction on min, the device rounds it to the minimum current possible
                    //the minimum in compactstat, for example is (200 mA, high-noise) 158 uA / 8.44 uA in low-noise 
                    towrite = Math.Round(ifrac * 8000 * ectstat102factor) * CRCodeToValue(curmax) / (8000 * Method.CalibrationData.CR_gain[curmax] * ectstat102factor);
                }
                else
                { //GarteniaStat
                    // On non-compactstat devices the range fraction is raised to at least 0.0004.
                    // Negative steps are therefore lifted to this minimum too, not only small
                    // positive ones.
                    if (ifrac < 0.0004)
                        ifrac = 0.0004;//ICS (420 uA min for 200 mA - 210 uA for 2 A)
                    towrite = Math.Round(ifrac * 3000 * ectstat102factor) * CRCodeToValue(curmax) / (3000.0 * Method.CalibrationData.CR_gain[curmax] * ectstat102factor); //fE, fI 
                }
            }//if fastscan
            return towrite;
       }

        /// <summary>
        /// Clamps a range fraction to ±4. Values up to 4.01 in magnitude are left as they are, and
        /// only values beyond that snap to exactly ±4.
        /// </summary>
        private void AdjustIfrac(ref double ifrac)
        {
            if (ifrac > 4.01)
                ifrac = 4.0;
            else if (ifrac < -4.01)
                ifrac = -4.0;
        }

        // Method for calculation the crcode based on the CR value in the method
        private int CrCode(int v)
        {
            // Method range values start at 1 and device codes start at 0. Zero or negative values
            // map to code 0.
            int res = v - 1;
            if (res < 0)
                res = 0;
            return res;
        }


        /// <summary>
        /// A missing key returns an empty string and logs a warning instead of throwing.
        /// </summary>
        internal string GetStringParam(string key)
        {
            string value = "";

            if (Method.Parameters.ContainsKey(key))
                value = Method.Parameters[key];
            else
                logger.Warn("Did not find param {0}",key);

            return value;
        }

        internal int GetIntParam(string key)
        {
            int value = 0;

            // A missing key gives 0. A key that is present but not an integer makes int.Parse
            // throw.
            if (Method.Parameters.ContainsKey(key))
                value = int.Parse(Method.Parameters[key]);
            else
                logger.Warn("Did not find param {0}", key);

            return value;
        }

        internal double GetDoubleParam(string key)
        {
            double value = 0;

            if (Method.Parameters.ContainsKey(key))
                value = Utils.StringToDouble(Method.Parameters[key]);
            else
                logger.Warn("Did not find param {0}", key);

            return value;
        }

        internal bool GetBoolParam(string key)
        {
            bool value = false;

            // bool.Parse only accepts "True" or "False" (case-insensitive), so any other stored
            // text throws.
            if (Method.Parameters.ContainsKey(key))
                value = bool.Parse(Method.Parameters[key]);
            else
                logger.Warn("Did not find param {0}", key);

            return value;
        }

        /// <summary>
        /// Reads "Dconfig" directly from the parameters, so a missing key throws
        /// KeyNotFoundException instead of logging a warning.
        /// </summary>
        private void ParseDConfig()
        {
            //parse the DConfig param
            int temp = int.Parse(Method.Parameters["Dconfig"]);

            //first 3 bits have the instrument-related settings
            FGstat = ((temp & 0x01) == 0x01);
            SpeedMode = ((temp & 0x02) == 0x02);
            FSmode = ((temp & 0x04) == 0x04);

            TestModeFloatingPoints = GetWBit(((ushort)temp), 12);
            // The changed flag must be computed before the stored value is overwritten, because it
            // compares the new bit 3 with the previous state.
            bool testMode = GetWBit(((ushort)temp), 3);
            TestModeMeasuredFloatingPointsChanged = (testMode != TestModeMeasuredFloatingPoints);
            TestModeMeasuredFloatingPoints = testMode;

            // Fast-scan mode needs both bit 2 and the method Mode "FastScan". If Mode is anything
            // else, the bit is cleared so later code does not treat the method as a fast scan.
            if (FSmode)
            {

                if (GetStringParam("Mode") == "FastScan")
                    SetFastScanParameters();
                else
                    FSmode = false;
            }
        }

        /// <summary>
        /// Loads every fast-scan setting into FastScan. Current values are divided by the range
        /// value, which normalises them to range units like the potential values.
        /// </summary>
        private void SetFastScanParameters()
        {
            // With no "Current Range" key, range code 0 and a range value of 1 are used, so
            // current values pass through unscaled.
            byte curmax = 0;
            double currange = 1;
            if (Method.Parameters.ContainsKey("Current Range"))
            {
                curmax = GetCurrentRange(GetStringParam("Current Range"));
                currange = CRCodeToValue(curmax);
            }
            // GENERAL                
            if (Method.Parameters.ContainsKey("Iscanrate"))
                /* Scan rate is derived from the current step and the sample interval set*/
                FastScan.SetInterval(Calc_pDacStepTrueIFs(GetDoubleParam("I step"), curmax) / GetDoubleParam("Iscanrate"));
            else
                FastScan.SetInterval(GetIntervalTime());

            // Potential keys take priority over current keys when both are present.
            if (Method.Parameters.ContainsKey("E start"))
                FastScan.SetEStart(GetDoubleParam("E start"));
            else if (Method.Parameters.ContainsKey("I start"))
                FastScan.SetEStart(GetDoubleParam("I start") / currange);
            if (Method.Parameters.ContainsKey("E end"))
                FastScan.SetEEnd(GetDoubleParam("E end"));
            else if (Method.Parameters.ContainsKey("I end"))
                FastScan.SetEEnd(GetDoubleParam("I end") / currange);

            // FCLEVEN
            if (Method.Parameters.ContainsKey("Vertex 1"))
                FastScan.SetVertex1(GetDoubleParam("Vertex 1"));
            else if (Method.Parameters.ContainsKey("Ivertex 1"))
            {
                // The vertex currents also get the range gain, unlike start, end and levels, which
                // are only divided by the range.
                FastScan.SetVertex1(GetDoubleParam("Ivertex 1") * Method.CalibrationData.CR_gain[curmax] / currange);
            }
            if (Method.Parameters.ContainsKey("Vertex 2"))
                FastScan.SetVertex2(GetDoubleParam("Vertex 2"));
            else if (Method.Parameters.ContainsKey("Ivertex 2"))
            {
                FastScan.SetVertex2(GetDoubleParam("Ivertex 2") * Method.CalibrationData.CR_gain[curmax] / currange);
            }
            if (Method.Parameters.ContainsKey("E step"))
                FastScan.SetEStep(Calc_pDacStepTrueFs(GetDoubleParam("E step")));
            else if (Method.Parameters.ContainsKey("I step"))
                FastScan.SetEStep(Calc_pDacStepTrueIFs(GetDoubleParam("I step"),curmax) / currange);
            if (Method.Parameters.ContainsKey("N scans"))
                FastScan.SetNScans(GetIntParam("N scans"));


            // FCTRAN
            if (Method.Parameters.ContainsKey("Levels"))
            {
                // The level count must be set first, because the loop bound reads
                // FastScan.FLevels.
                FastScan.SetTransientLevels(GetIntParam("Levels"));
                for (int i = 1; i <= FastScan.FLevels; i++)
                {
                    FastScan.SetTransientLevelPoint(i, 1, GetDoubleParam("Levels.E[" + i + "]"));
                    // Level durations are stored as sample counts, so the interval must already be
                    // set above before this point.
                    FastScan.SetTransientLevelPoint(i, 0, GetDoubleParam("Levels.time[" + i + "]") / FastScan.FInterval);
                }
            }
            else if (Method.Parameters.ContainsKey("I_Levels"))
            {
                FastScan.SetTransientLevels(GetIntParam("I_Levels"));
                for (int i = 1; i <= FastScan.FLevels; i++)
                {
                    FastScan.SetTransientLevelPoint(i, 1, (GetDoubleParam("I_Levels.I[" + i + "]")/currange));
                    FastScan.SetTransientLevelPoint(i, 0, GetDoubleParam("I_Levels.time[" + i + "]") / FastScan.FInterval);
                }
            }

            //separeate the E zero on the transient content
            for (int i = 0; i < FastScan.FLevels; i++)
                FastScan.FlData[i, 1] = FastScan.FlData[i, 1] - FastScan.EStepToDAC(FastScan.FE0);

            // Sending the DAC data has to stay last, after every setting above has been filled in.
            FastScan.SetDacData(this.FastScanInvertSend());//invert the codes if they need it
        }

        // ACCESORIES
        //KLive
        private double EmeasFactor()
        {
            double res = 0;

            // In E for manual software (0.5mV reading step), X10 (5mV)
            //the value for fE for compactstat 2 (3.2 mV) has 64 level A/D
            if (PVDCOptions.HasFlag(DCOptions.EnvEdoubler))
                res = 2.0;
            else if (PVDCOptions.HasFlag(DCOptions.CompactStatPlus2))
                res = 64.0 / 24.0;
            else if (PVDCOptions.HasFlag(DCOptions.EnvCompactStatPlus))
                res = 128.0 / 24.0;
            else if (OptionsEnvXR20V())
            {
                if (DevOptions.HasFlag(DeviceOptions.B_ics50))
                    res = 2.5;
                else
                    res = 2.0;
            }
            else if (PVDCOptions.HasFlag(DCOptions.EnvCompact8V))
                res = 2.0;
            else
                res = 1.0;

            if (Method.DeviceRecord.IPType == (int)InstrumentDriver.DeviceSpecialIP.hasIndependentPotentialBooster ||
                    Method.DeviceRecord.IPType == (int)InstrumentDriver.DeviceSpecialIP.hasHighpowerPotential ||
                    Method.DeviceRecord.IPType == (int)InstrumentDriver.DeviceSpecialIP.hasHighpowerGalvanostat)
                res = EmeasIP();

            //Fastscan E measurements are 1.25 mV * 4 times and 0.3 mV * 4 times    

            //SendP_fE for booster_20 is 1.5 mV vs X8 (?), 4.8 mV vs X40, 96 mV vs X800
            //Booster_20 E boost (AU): X8, X40, X800
            //GarteniaEplus2.bas: fEbst = fE / E_Factor(iE) 
            //Booster20: 60 codes for 1.5 mV (FX10)  / Booster100 (FX1): 30 codes for 0.3 mV (F_DAC set somewhere else?)

            switch (BoostType)
            {
                case TBoosterType.Btp_1_1A100V:
                    if (OptionsEnvXR20V())
                        res = 10;
                    else
                        res = 1;
                    break;

                case TBoosterType.Btp_2_10A10V:

                case TBoosterType.Btp_5_40A10V:

                case TBoosterType.Btp_6_100A:

                case TBoosterType.Btp_7_MC16A:
                    if (OptionsEnvXR20V() && DevOptions.HasFlag(DeviceOptions.B_ics50))
                        res = 2.5;
                    else
                        res = 1;
                    break;

                case TBoosterType.Btp_3_5A20V:
                    res = 2;
                    break;

                case TBoosterType.Btp_11_400V:
                    if (OptionsEnvXR20V())
                        res = 40;
                    else
                        res = 1;
                    break;

                default:
                    break;
            } //End switch

            // On compactstats with the XR20V option, the 100 V and 400 V boosters override the
            // booster switch with 25 and 100.
            if (DevOptions.HasFlag(DeviceOptions.B_Compactstat))
            {
                if (BoostType == TBoosterType.Btp_1_1A100V && OptionsEnvXR20V())
                    res = 25;
                if (BoostType == TBoosterType.Btp_11_400V && OptionsEnvXR20V())
                    res = 100;
            }
            if (DevOptions.HasFlag(DeviceOptions.B_XRE))
            {
                if (OptionsEnvXR20V())
                    res = 5.0; //sendP_fE is 24 vs x8
                else
                {
                    if (PVDCOptions.HasFlag(DCOptions.EnvEdoubler))
                        res = 10.0; //sendP .E = 120 Codes vs. x4
                    else
                        res = 1;
                }
            }

            if (PVDCOptions.HasFlag(DCOptions.EnvE50))
                res = res / 50.0;
            return res;

        }

        /// <summary>
        /// Potential factor for the special IP types. Code 5 and unknown types give 1.0. The value
        /// divides the base grid of 8000, for example 16/3 gives 1500 codes per unit.
        /// </summary>
        private double EfacIP()  //specific mode factors
        {
            double res = 1.0;
           
            switch (this.Method.DeviceRecord.IPType)
            {
                case (int)InstrumentDriver.DeviceSpecialIP.hasIndependentPotential:
                    res = 1.0; //The max should be 20 V for 8V boosted?
                    break;

                case (int)InstrumentDriver.DeviceSpecialIP.hasIndependentPotentialBooster:
                    res = 16.0 / 3.0;
                    break;

                case (int)InstrumentDriver.DeviceSpecialIP.hasHighpowerPotential:
                    if (OptionsEnvXR20V())
                        res = 80.0 / 3.0;
                    else
                        res = 2.66666;
                    break;

                case (int)InstrumentDriver.DeviceSpecialIP.hasHighpowerGalvanostat:
                    if (OptionsEnvXR20V())
                        res = 160.0 / 3.0;
                    else
                        res = 2.66666;
                    break;

                case 5: 
                    res = 1.0;
                    break;
                default:
                    break;
            }

            return res;
        }

        private double EmeasIP()  //specific mode factors
        {
            double res = 1.0;

            switch (this.Method.DeviceRecord.IPType)
            {
                case (int)InstrumentDriver.DeviceSpecialIP.hasIndependentPotential:
                    res = 1;
                    break;

                case (int)InstrumentDriver.DeviceSpecialIP.hasIndependentPotentialBooster:
                    res = 5;
                    break;

                case (int)InstrumentDriver.DeviceSpecialIP.hasHighpowerPotential:
                    if (OptionsEnvXR20V())
                        res = 25;
                    else
                        res = 2.5;
                    break;

                case (int)InstrumentDriver.DeviceSpecialIP.hasHighpowerGalvanostat:
                    if (OptionsEnvXR20V())
                        res = 50;
                    else
                        res = 2.5;
                    break;

                case 5: 
                    res = 1;
                    break;
                default:
                    break;
            }

            return res;
        }

        /// <summary>
        /// The XR20V option counts only when the device type allows it and the PVD flag is set.
        /// </summary>
        private bool OptionsEnvXR20V()
        {
            bool res = false;
            if (GetOptionsEnvXR20VEnabled())
            {
                if (PVDCOptions.HasFlag(DCOptions.EnvXR20V))
                    res = true;
            }
            return res;
        }

        private bool GetOptionsEnvXR20VEnabled()
        {
            // this function is used to enable the default setting of the Env/XR20V bit in the BSU
            // which is a nasty bug in rev b firmware
            // The rule is that for CompactStats it's used except with the independent potential booster, and for everything else where it's relevant, it's always used
            bool res = false;
            if (DevOptions.HasFlag(DeviceOptions.B_Compactstat))
            {
                // all except 4a
                res = Method.DeviceRecord.IPType != (int)InstrumentDriver.DeviceSpecialIP.hasIndependentPotentialBooster;
            }
            else if (DevOptions.HasFlag(DeviceOptions.B_XRE) || (DevOptions.HasFlag(DeviceOptions.B_XR)))
            {
                res = true;
            }
            // The 100 V and 400 V boosters always allow the option, even on the compactstat with
            // the independent potential booster that is excluded above.
            if ((BoostType == PacketProcessorConfig.TBoosterType.Btp_1_1A100V) || (BoostType == PacketProcessorConfig.TBoosterType.Btp_11_400V))
                res = true;
            return res;
        }

        #endregion
    }
}
