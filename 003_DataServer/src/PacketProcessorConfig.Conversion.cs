/*
 * Turns raw instrument readings (ADC codes, 24-bit samples or float records) into calibrated
 * current and potential values, and picks the index of the requested potential range. Every
 * conversion reads calibration offsets and gains from Method.CalibrationData, and most also read
 * the device, option and booster flags (DevOptions, PVDCOptions, BoostType, Booster, Booster2).
 * The current-range code is first remapped by LCcorrect and scaled by CRCodeToValue, and the
 * decade that LCcorrect removed is divided back out by LCadjust. The record-level converters read
 * ActiveRecord, ActiveData or ActiveFloatRecord, so those must be filled before they are called.
 * The WE32 routines loop the shared WEX_Channel field over each channel and store each result in
 * we32data.
 */
using System;
using System.Linq;
using System.Text;
using NLog;
using System.Collections.ObjectModel;
using FTD2XX_NET;
using LibUsbDotNet;
using LibUsbDotNet.LibUsb;
using LibUsbDotNet.Main;
using System.Data.SqlClient;

namespace DataServer {
    internal partial class PacketProcessorConfig {

        /// <summary>
        /// Returns the index of the "Potential range" method parameter within a list of range
        /// strings chosen from the option and booster flags. Returns 0 (the first entry) when the
        /// parameter is absent, and also when its text is not in the chosen list, after logging an
        /// error.
        /// </summary>
        private int GetPotentialRange() {
            int trg = 0;
            ReadOnlyCollection<string> potentialrangelist;
            // Base choice: the first matching branch of this chain picks the list, and
            // p_potentialrangestrings is the fallback when none match.
            if (PVDCOptions.HasFlag(DCOptions.EnvCompactStatPlus)) {
                potentialrangelist = p_hipotentialrangestrings;
            } else if (PVDCOptions.HasFlag(DCOptions.EnvEdoubler)) {
                if (DevOptions.HasFlag(DeviceOptions.B_XRE)) {
                    potentialrangelist = p_100Vpotentialrangestrings;
                } else {
                    potentialrangelist = p_hipotentialrangestrings;
                }
            } else if (PVDCOptions.HasFlag(DCOptions.EnvCompact8V) && !PVDCOptions.HasFlag(DCOptions.EnvCompactStatPlus)) {
                potentialrangelist = p_8Vpotentialrangestrings;
            } else if ((OptionsEnvXR20V()) && DevOptions.HasFlag(DeviceOptions.B_XRE)) {
                potentialrangelist = p_xrepotentialrangestrings;
            } else {
                potentialrangelist = p_potentialrangestrings;
            }

            // this ignores the actual specified "envoption" !!

            if ((PVDCOptions.HasFlag(DCOptions.CompactStatPlus2))) {
                potentialrangelist = p_potentialrangestrings;
            }

            if ((DevOptions.HasFlag(DeviceOptions.B_ics50)) && OptionsEnvXR20V()) {
                potentialrangelist = p_potentialrangestrings;
            }

            // Only these two IP types change the list; any other IPType keeps the list chosen so
            // far.
            switch (Method.DeviceRecord.IPType) {
                case (int)InstrumentDriver.DeviceSpecialIP.hasHighpowerGalvanostat:
                    potentialrangelist = p_potentialrangestrings;
                    break;
                case (int)InstrumentDriver.DeviceSpecialIP.hasHighpowerPotential: {
                        if (OptionsEnvXR20V())
                            potentialrangelist = p_100Vpotentialrangestrings;
                        else
                            potentialrangelist = p_potentialrangestrings;
                        break;
                    }
            }

            // boosters take over...
            if ((BoostType == TBoosterType.Btp_1_1A100V) && OptionsEnvXR20V()) { // 1A/100V booster should always use the 100V list
                potentialrangelist = p_100Vpotentialrangestrings;
            }
            if (BoostType == TBoosterType.Btp_3_5A20V) { // 5A/20V
                potentialrangelist = p_hipotentialrangestrings;
            }
            if ((BoostType == TBoosterType.Btp_11_400V) && OptionsEnvXR20V()) { // 1A/400V
                potentialrangelist = p_400Vpotentialrangestrings;// contains 400V range.
            }

            // Scaling runs after every selection rule, so it rescales whichever list won. The
            // parameter text below must then match the rescaled strings.
            if ((PVDCOptions.HasFlag(DCOptions.EnvE50))) {
                MultiplyStringNumbers(ref potentialrangelist, 1 / 50.0);
            }

            // Contains and IndexOf compare whole strings exactly, so a value that differs only in
            // spacing or case counts as missing and yields index 0.
            if (((Method.Parameters.ContainsKey("Potential range")) == true)) {
                var param = Method.Parameters["Potential range"];
                if (potentialrangelist.Contains(param)) {
                    trg = potentialrangelist.IndexOf(param);
                } else {
                    logger.Error("Potential range '{0}' does not exist!",param);
                }
            }
            return trg;

        }

        /// <summary>
        /// Rebuilds each entry from its number times v followed by its letters. All digits anywhere
        /// in the entry are joined into one integer and all letters into one suffix; every other
        /// character is dropped. For example, with v = 1/50, "100mV" becomes "2mV".
        /// </summary>
        private void MultiplyStringNumbers(ref ReadOnlyCollection<string> potentialrangelist, double v) {

            var collection = new Collection<string>();

            foreach (var pr in potentialrangelist) {
                // int.Parse throws a FormatException when an entry holds no digits, because the
                // joined string is then empty.
                int d = int.Parse(new string(pr.Where(c => Char.IsDigit(c)).ToArray()));
                string a = new string(pr.Where(c => Char.IsLetter(c)).ToArray());
                collection.Add(String.Format("{0:0.##}{1}", (d*v).ToString(),a));

            }


            // Assigned through ref, so the caller's variable now points at the new collection and
            // the original collection is left unchanged.
            potentialrangelist = new ReadOnlyCollection<string>(collection);

        }


        /// <summary>
        /// Maps a current-range code to a full-scale factor: a base mantissa divided by 10 once per
        /// step up to and including the (clamped) code, then multiplied by any booster factor.
        /// PocketStat LC modules treat codes 13 and 14 as special mantissas and clamp at 12; all
        /// other setups do this for codes 12 and 13 and clamp at 11.
        /// </summary>
        private double CRCodeToValue(byte b1) {
            double d;

            if (BoostType == TBoosterType.Btp_9_LCM_PocketStat) {
                if (b1 == 13) {
                    d = 125.0;
                } else if (b1 == 14) {
                    d = 15.625;
                } else {
                    d = 100;
                }

                // Codes above 12 keep their special mantissa but divide as if they were code 12.
                if (b1 > 12) {
                    b1 = 12;
                }
            } else {
                if (b1 == 12) {
                    d = 12.5;
                } else if (b1 == 13) {
                    d = 1.5625;
                } else {
                    d = 100;
                }

                // Codes above 11 keep their special mantissa but divide as if they were code 11.
                if (b1 > 11) {
                    b1 = 11;
                }
            }

            // After the clamp, b1 is at most 12, so this test always passes and d is divided by 10
            // exactly b1+1 times. For example, code 0 gives 100/10 = 10, and code 3 gives 100/10^4
            // = 0.01. Non-PocketStat code 12 gives 12.5/10^12.
            if (b1 <= 13) {
                for (int c = 0; c <= b1; c++) {
                    d = d / 10;
                }
            }

            // The Booster2 factor is applied before the booster-specific factors, so a 40A booster
            // at code 0 with Booster2 set ends up multiplied by 1.2 twice.
            if (Booster2) {
                d = d * 1.20;
            }

            if (BoostType == TBoosterType.Btp_5_40A10V)//40A booster
            {
                // b1 here is the clamped code, so only code 0 receives this extra factor.
                if (b1 == 0)//correct 1.2 (stacked boosters)
                    d = d * 1.20;
            }
            else if (BoostType == TBoosterType.Btp_6_100A)//100A booster
            {
                d = d * 5;
            }
            else if (BoostType == TBoosterType.Btp_7_MC16A)//16A MC booster
            {
                d = d * 8;
            }
            return d;
        }

        /// <summary>
        /// Bipotentiostat range factor: 0.01 divided by 10 once per code step, so code 2 gives
        /// 1e-4. Code 10 already reaches 1e-12, and every code of 11 or more is fixed at that same
        /// 1e-12.
        /// </summary>
        private double BCRCodeToValue(byte b1) {
            double c;
            c = 0.01;

            if (b1 < 11) {
                for (int d = 0; d < b1; d++) {
                    c = c / 10;
                }
            } else {
                c = 0.000000000001;
            }

            return c;
        }

        /// <summary>
        /// Converts a current ADC code to amperes: the PGA-corrected voltage minus the range offset
        /// (plus the booster offset when Booster is set), times the range factor, divided by the
        /// range gain. The calibration tables are indexed with the LC-corrected code, not with the
        /// code that was passed in.
        /// </summary>
        private double  GetI(double i1,byte cr1,byte g1)
        {
            double d = 0;
            byte cr2 = cr1;
            byte cr3 = LCcorrect(cr1);//correction for devices with non-polling i range
            // Corrected codes of 14 or more skip the conversion and leave d at 0, which also keeps
            // the index inside the calibration tables.
            if (cr3 < 14)
            { 
                cr1 = cr3;//3=200mA lc current range
                double crOff = Method.CalibrationData.CR_offset[cr1];
                if (Booster)
                    crOff += Method.CalibrationData.Bstr_offset;
                d = (GetVpgaX(i1, g1) - crOff) * CRCodeToValue(cr1) / Method.CalibrationData.CR_gain[cr1];//lc version
                if ((PVDCOptions.HasFlag(DCOptions.EnvWE32)) && (GetExtraOptions_HiSens32() > 0))
                {
                    d *= -1;//unsure about cell polarity? present in fpga firmware version 3.09
                }

            }
            // When LCcorrect lowered the code, the result is divided by 10 per code removed, so
            // the value reflects the requested range.
            if (cr3 < cr2)
            {
                LCadjust(ref d, cr2-cr3);
            }
            return d;
        }

        /// <summary>
        /// Same steps as GetI, but the voltage comes from GetVpgaXh, which uses the H ADC offset
        /// and gain.
        /// </summary>
        private double GetIh(double i1, byte cr1, byte g1)
        {
            double d = 0;
            byte cr2 = cr1;
            byte cr3 = LCcorrect(cr1);//correction for devices with non-polling i range
            if (cr3 < 14)
            {
                cr1 = cr3;//3=200mA lc current range
                double crOff = Method.CalibrationData.CR_offset[cr1];
                if (Booster)
                    crOff += Method.CalibrationData.Bstr_offset;
                d = (GetVpgaXh(i1,g1) - crOff) * CRCodeToValue(cr1) / Method.CalibrationData.CR_gain[cr1];//lc version
                if ((PVDCOptions.HasFlag(DCOptions.EnvWE32)) && (GetExtraOptions_HiSens32() > 0))
                {
                    d *= -1;//unsure about cell polarity? present in fpga firmware version 3.09
                }

            }
            if (cr3 < cr2)
            {
                LCadjust(ref d, cr2-cr3);
            }
            return d;
        }


        /// <summary>
        /// Bipotentiostat current from a raw code, converted with the Y-channel PGA at gain code 0.
        /// Codes of 11 or more return 0 without reading the Bistat tables.
        /// </summary>
        private double GetbI(ushort i1, byte cr1)//should it have gain argument?
        {
            double d = 0;
            if (cr1 < 11)
            {
                d = (GetVpgaY(i1, 0) - Method.CalibrationData.Bistat_offset[cr1]) * BCRCodeToValue(cr1) / Method.CalibrationData.Bistat_gain[cr1];
            }
            return d;
        }

        /// <summary>
        /// Overload for a value that is already a voltage, so it subtracts the offset directly
        /// without a PGA step; codes of 11 or more return 0.
        /// </summary>
        private double GetbI(double i1, byte cr1)//should it have gain argument?
        {
            double d = 0;
            if (cr1 < 11)
            {
                d = (i1 - Method.CalibrationData.Bistat_offset[cr1]) * BCRCodeToValue(cr1) / Method.CalibrationData.Bistat_gain[cr1];
            }
            return d;
        }
        /// <summary>
        /// Like the ushort GetbI but through the Y-channel H ADC calibration; it also passes gain
        /// code 0.
        /// </summary>
        private double GetbIh(double i1, byte cr1,byte g1)//should it have gain argument?
        {
            double d = 0;
            if (cr1 < 11)
            {
                d = (GetVpgaYh(i1, 0) - Method.CalibrationData.Bistat_offset[cr1]) * BCRCodeToValue(cr1) / Method.CalibrationData.Bistat_gain[cr1];
            }
            return d;
        }

        /// <summary>
        /// Electrometer potential: the Y-channel PGA voltage minus the electrometer offset, divided
        /// by the electrometer gain, then multiplied by EmeasFactor. By operator precedence the
        /// division happens before the multiplication.
        /// </summary>
        private double GetE(double e1, byte yg)
        {
            double e;
            e = (GetVpgaY(e1,yg) - Method.CalibrationData.Electrometer_offset) / Method.CalibrationData.Electrometer_gain * EmeasFactor();
            return e;
        }
        /// <summary>
        /// Same as GetE, but using the Y-channel H ADC offset and gain.
        /// </summary>
        private double GetEh(double e1, byte yg)
        {
            double e;
            e = (GetVpgaYh(e1, yg) - Method.CalibrationData.Electrometer_offset) / Method.CalibrationData.Electrometer_gain * EmeasFactor();
            return e;
        }

        /// <summary>
        /// ADC code to input voltage for the X (current) channel: subtract the ADC offset, apply
        /// the ADC gain, divide by PowerOf2 of the gain code, then correct with the per-gain PGA
        /// table. That table is read only for codes 0 to 11, so codes of 12 or more get no table
        /// correction.
        /// </summary>
        private double  GetVpgaX(double code, byte gg)
        {
            double v;
            v = (code-Method.CalibrationData.PGAx.ADCoffset) * Method.CalibrationData.PGAx.ADCgain/ Utils.PowerOf2(gg);
            if (gg < 12)
            {
                v *= Method.CalibrationData.PGAx.PGAgain[gg];
            }
            return v;
        }
        /// <summary>
        /// H ADC variant of GetVpgaX; only the offset and gain source differ.
        /// </summary>
        private double GetVpgaXh(double code, byte gg)
        {
            double v;
            v = (code - Method.CalibrationData.PGAx.HADCoffset) * Method.CalibrationData.PGAx.HADCgain/ Utils.PowerOf2(gg);
            if (gg < 12)
            {
                v *= Method.CalibrationData.PGAx.PGAgain[gg];
            }
            return v;
        }

        /// <summary>
        /// Y (potential) channel counterpart of GetVpgaX.
        /// </summary>
        private double  GetVpgaY(double code, byte gg)
        {
            double v;
            v = (code-Method.CalibrationData.PGAy.ADCoffset) * Method.CalibrationData.PGAy.ADCgain/ Utils.PowerOf2(gg);
            if (gg < 12)
            {
                v *= Method.CalibrationData.PGAy.PGAgain[gg];
            }
            return v;
        }
        /// <summary>
        /// H ADC variant of GetVpgaY.
        /// </summary>
        private  double GetVpgaYh(double code, byte gg)
        {
            double v;
            v = (code-Method.CalibrationData.PGAy.HADCoffset) * Method.CalibrationData.PGAy.HADCgain/ Utils.PowerOf2(gg);
            if (gg < 12)
            {
                v *= Method.CalibrationData.PGAy.PGAgain[gg];
            }
            return v;
        }


        /// <summary>
        /// Potential from a raw code with the standard Y ADC calibration only: no PGA table, no
        /// power-of-two division and no electrometer offset. The result goes into EE.
        /// </summary>
        private void ProcessE_data(ushort Ecode, ref double EE)
        {
            //we need data regarding the available e range:
            EE = (Ecode - Method.CalibrationData.PGAy.ADCoffset) * Method.CalibrationData.PGAy.ADCgain / Method.CalibrationData.Electrometer_gain;
            EE = EE*EmeasFactor();
        }

        /// <summary>
        /// Converts one raw current/potential code pair with an explicit current range, writing II
        /// and EE. It mirrors ConvertEI_data, but always uses the standard ADC calibration when fs
        /// is false, and clamps the range at 13 instead of 14.
        /// </summary>
        private void ProcessEI_data(bool fs, ushort Icode,ushort Ecode, byte cr1,ref double II,ref double EE)
        {
            byte cr = cr1;//in C++ version the record corrects the field...(that doesnt work for us anymore!?)
            cr1 = LCcorrect(cr1);//correction for devices with non-polling i range
            // The clamp can also lower the code. For example, raw code 15 with no LC remap becomes
            // 13, and the adjustment at the end then divides II by 100.
            if (cr1 > 13)//not sure about this, was in original code but cant remember why?
                cr1 = 13;
            // Fast-scan ADC path: the potential reading is negated and uses the separate Fs_adc
            // offset and gain instead of the PGA calibration.
            if (fs)
            {
                EE = -(Ecode - Method.CalibrationData.Fs_adc_Yoffset);
                EE = EE * Method.CalibrationData.Fs_adc_Ygain * 0.000125;
                EE = EE / Method.CalibrationData.Electrometer_gain;

            }
            else
            {
                //we need data regarding the available e range:
                EE = (Ecode - Method.CalibrationData.PGAy.ADCoffset) * Method.CalibrationData.PGAy.ADCgain / Method.CalibrationData.Electrometer_gain;
            }
            EE = EE * EmeasFactor();

            double i_off;
            if (Booster)
            {
                i_off = Method.CalibrationData.CR_offset[cr1] + Method.CalibrationData.Bstr_offset;
            }
            else
            {
                i_off = Method.CalibrationData.CR_offset[cr1];
            }
            // Both current paths subtract i_off after ADC scaling, then apply the range factor and
            // divide by the range gain, all at the clamped code.
            if (fs)
            {
                II = ((Icode - Method.CalibrationData.Fs_adc_Xoffset) * Method.CalibrationData.Fs_adc_Xgain * 0.000125 - i_off) * CRCodeToValue(cr1) / Method.CalibrationData.CR_gain[cr1];
            }
            else
            {
                II = ((Icode - Method.CalibrationData.PGAx.ADCoffset) * Method.CalibrationData.PGAx.ADCgain - i_off) * CRCodeToValue(cr1) / Method.CalibrationData.CR_gain[cr1];
            }
            if ((PVDCOptions.HasFlag(DCOptions.EnvWE32)) && (GetExtraOptions_HiSens32() > 0))
            {
                II *= -1;//unsure about cell polarity? present in fpga firmware version 3.09
            }
            // cr still holds the incoming code, so any drop caused by LCcorrect or by the clamp is
            // divided back out, one factor of 10 per step.
            if (cr1 < cr)
            {
                LCadjust(ref II, cr-cr1);
            }
        }
        /// <summary>
        /// Float-record variant: II is taken as already in amperes, so only the polarity flip and
        /// the LC decade adjustment are applied. EE is rescaled from the value passed in through EE
        /// itself.
        /// </summary>
        private void ProcessEI_data_float(bool fs, double I, double E, byte cr1, ref double II, ref double EE)
        {
            byte cr = cr1;
            cr1 = LCcorrect(cr1);//correction for devices with non-polling i range
            if (cr1 > 13)
                cr1 = 13;
            EE = EE / Method.CalibrationData.Electrometer_gain * EmeasFactor();
            II = I;
            if ((PVDCOptions.HasFlag(DCOptions.EnvWE32)) && (GetExtraOptions_HiSens32() > 0))
            {
                II *= -1;//unsure about cell polarity? present in fpga firmware version 3.09
            }
            if (cr1 < cr)
            {
                LCadjust(ref II, cr - cr1);
            }
        }
        /// <summary>
        /// Divides II by 10 to the power crd, built as an int. For example, crd = 3 divides by
        /// 1000; crd = 0 leaves II unchanged.
        /// </summary>
        private void LCadjust(ref double II, int crd)
        {
            int b = 1;
            for (int i=0;i<crd;i++)
            {
                b *= 10;
            }
            II = II / b;
        }

        /// <summary>
        /// Remaps current-range codes above a limit for LC boosters. The limit is 9, or 11 on
        /// Compactstat or 8MHz devices. LCMODULE lowers such codes by 3 (for example 10 becomes 7
        /// when the limit is 9); PocketStat LCM maps all of them to 4. Codes at or below the limit,
        /// and all other booster types, return unchanged.
        /// </summary>
        private byte LCcorrect(byte cr1)
        {
            byte cr2 = cr1;
            byte limit = 9;
            if ((DevOptions.HasFlag(DeviceOptions.B_Compactstat)) || (DevOptions.HasFlag(DeviceOptions.B_8MHz)))
                limit = 11;
            if ((BoostType == TBoosterType.Btp_4_LCMODULE) && (cr1 > limit))
            {
                cr2 = (byte)(cr1 - 3);
            }
            if ((BoostType == TBoosterType.Btp_9_LCM_PocketStat) && (cr1 > limit))
            {
                cr2 = 4;
            }
            return cr2;
        }

        /// <summary>
        /// Float data is already converted, so ActiveData X and Y are copied as they are.
        /// </summary>
        private void ConvertEI_data_float(ref double II, ref double EE)
        {
            II = ActiveData.X;
            EE = ActiveData.Y;
        }

        /// <summary>
        /// Converts the current record in ActiveRecord and ActiveData into II and EE. The ADC
        /// calibration set is chosen from the record flags, then the same offset, range and gain
        /// steps as ProcessEI_data are applied.
        /// </summary>
        private void ConvertEI_data(bool fs, ref double II, ref double EE)
        {
            double i_off;
            double x_ofs, x_gain, y_ofs, y_gain;
            byte cr = ActiveRecord.CR;
            byte cr0 = cr;
            cr = LCcorrect(cr);
            // Flag 0x0002 (set by SetX24Data) selects the H ADC calibration and is tested first,
            // so it wins when 0x0004 is set as well.
            if ((ActiveRecord.Flags & 0x0002) != 0)
            {
                x_ofs = Method.CalibrationData.PGAx.HADCoffset;
                x_gain = Method.CalibrationData.PGAx.HADCgain;

                y_ofs = Method.CalibrationData.PGAy.HADCoffset;
                y_gain = Method.CalibrationData.PGAy.HADCgain;

            } else if ((ActiveRecord.Flags & 0x0004) != 0)//QS ADC capture
            {
                x_ofs = Method.CalibrationData.PGAx.QSADCoffset();
                x_gain = Method.CalibrationData.PGAx.QSADCgain();

                y_ofs = Method.CalibrationData.PGAy.QSADCoffset();
                y_gain = Method.CalibrationData.PGAy.QSADCgain();
                
            } else {
                x_ofs = Method.CalibrationData.PGAx.ADCoffset;
                x_gain = Method.CalibrationData.PGAx.ADCgain;

                y_ofs = Method.CalibrationData.PGAy.ADCoffset;
                y_gain = Method.CalibrationData.PGAy.ADCgain;
                
            }
            // Clamped at 14 here, so the CR tables must hold at least 15 entries.
            if (cr > 14)
                cr = 14;
            // The fast-scan path uses the Fs_adc calibration and ignores the set chosen above.
            if (fs)
            {
                EE = -(ActiveData.Y - Method.CalibrationData.Fs_adc_Yoffset);
                EE = EE * Method.CalibrationData.Fs_adc_Ygain * 0.000125;
                EE = EE / Method.CalibrationData.Electrometer_gain;
                EE = EE * EmeasFactor();
            }
            else
            {
                //we need data regarding the available e range:
                EE = ((ActiveData.Y - y_ofs) * y_gain) / Method.CalibrationData.Electrometer_gain;
                EE = EE * EmeasFactor();
            }
            if (Booster)
            {
                i_off = Method.CalibrationData.CR_offset[cr] + Method.CalibrationData.Bstr_offset;
            }
            else
            {
                i_off = Method.CalibrationData.CR_offset[cr];
            }
            if (fs)
            {
                II = ((ActiveData.X - Method.CalibrationData.Fs_adc_Xoffset) * Method.CalibrationData.Fs_adc_Xgain * 0.000125 - i_off) * CRCodeToValue(cr) / Method.CalibrationData.CR_gain[cr];
            }
            else
            {
                II = ((ActiveData.X - x_ofs) * x_gain - i_off) * CRCodeToValue(cr) / Method.CalibrationData.CR_gain[cr];
            }
            if ((PVDCOptions.HasFlag(DCOptions.EnvWE32)) && (GetExtraOptions_HiSens32() > 0))
            {
                II *= -1;//unsure about cell polarity? present in fpga firmware version 3.09
            }
            // cr0 is the code before the LC remap and the clamp, so both reductions are
            // compensated by LCadjust.
            if (cr < cr0)
            {
                LCadjust(ref II, cr0-cr);
            }
        }


        /// <summary>
        /// Converts two current readings taken on the same range, X into II and Y into I2. Both use
        /// the PGAx calibration and subtract the same offsets, and ConvIAnalysis then combines them
        /// according to the analysis number. No LC remap is applied here.
        /// </summary>
        private void ConvertEIanalysis_data(int nr, ref double II, ref double I2)
        {
            double i_off;
            double hpf100;

            byte cr = ActiveRecord.CR;
            // The high-pass offset is subtracted only when the calibrated value is below 1.0;
            // otherwise 0 is used.
            if (Method.CalibrationData.PGAx.HPF100 < 1.0)
                hpf100 = Method.CalibrationData.PGAx.HPF100;
            else
                hpf100 = 0;
            
            if (cr > 14)
                cr = 14;
            if (Booster)
            {
                i_off = Method.CalibrationData.CR_offset[cr] + Method.CalibrationData.Bstr_offset;
            }
            else
            {
                i_off = Method.CalibrationData.CR_offset[cr];
            }
            II = ((ActiveData.X - Method.CalibrationData.PGAx.ADCoffset) * Method.CalibrationData.PGAx.ADCgain - hpf100 - i_off) * CRCodeToValue(cr) / Method.CalibrationData.CR_gain[cr];
            I2 = ((ActiveData.Y - Method.CalibrationData.PGAx.ADCoffset) * Method.CalibrationData.PGAx.ADCgain - hpf100 - i_off) * CRCodeToValue(cr) / Method.CalibrationData.CR_gain[cr];
            if ((PVDCOptions.HasFlag(DCOptions.EnvWE32)) && (GetExtraOptions_HiSens32() > 0))
            {
                II = -II;//unsure about cell polarity? present in fpga firmware version 3.09
                I2 = -I2;
            }

            // Both currents must already carry the same sign convention before they are combined.
            ConvIAnalysis(nr, ref II, ref I2);
        }
        /// <summary>
        /// Float-record counterpart of ConvertEIanalysis_data; the values are already in amperes.
        /// </summary>
        private void ConvertEIanalysis_data_float(int nr, ref double II, ref double I2)
        {
            II = ActiveFloatRecord.DataX;
            I2 = ActiveFloatRecord.DataY;
            if ((PVDCOptions.HasFlag(DCOptions.EnvWE32)) && (GetExtraOptions_HiSens32() > 0))
            {
                II = -II;//unsure about cell polarity? present in fpga firmware version 3.09
                I2 = -I2;
            }

            // Same combination as ConvIAnalysis. For example, with II = 1 and I2 = 3, case 1 gives
            // II = 2 and I2 = 1, and case 2 gives II = -2.
            switch (nr) {
                case 1:
                    double Itemp;
                    Itemp = II;
                    II = I2 - Itemp;
                    I2 = Itemp;
                    break;
                case 2:
                    II = II - I2;
                    break;
                case 6:
                    Itemp = II;
                    II = I2 - Itemp;
                    I2 = Itemp;
                    break;
            }
        }
        /// <summary>
        /// Converts the working-electrode current (X, range CR) and the bipotentiostat current (Y,
        /// range BCR) of the active record. The ADC calibration set is chosen from the flags in the
        /// same way as ConvertEI_data. No booster offset and no LC remap are applied.
        /// </summary>
        private void ConvertBI_data(bool fs, ref double II, ref double BI)
        {
            //PVDCOptions.Fsenv is this on?!

            //we have to account for i and e gain! 

            // fs = fs-adc available on board
            double x_ofs, x_gain, y_ofs, y_gain;
            byte cr = ActiveRecord.CR;
            byte b_cr = ActiveRecord.BCR;


            if ((ActiveRecord.Flags & 0x0002) != 0)
            {
                x_ofs = Method.CalibrationData.PGAx.HADCoffset;
                x_gain = Method.CalibrationData.PGAx.HADCgain;

                y_ofs = Method.CalibrationData.PGAy.HADCoffset;
                y_gain = Method.CalibrationData.PGAy.HADCgain;

            }
            else if ((ActiveRecord.Flags & 0x0004) != 0)//QS ADC capture
            {
                x_ofs = Method.CalibrationData.PGAx.QSADCoffset();
                x_gain = Method.CalibrationData.PGAx.QSADCgain();

                y_ofs = Method.CalibrationData.PGAy.QSADCoffset();
                y_gain = Method.CalibrationData.PGAy.QSADCgain();

            }
            else
            {
                x_ofs = Method.CalibrationData.PGAx.ADCoffset;
                x_gain = Method.CalibrationData.PGAx.ADCgain;

                y_ofs = Method.CalibrationData.PGAy.ADCoffset;
                y_gain = Method.CalibrationData.PGAy.ADCgain;

            }

            // Only the main range is clamped. b_cr indexes the Bistat tables directly, so those
            // tables must cover every BCR code the device sends.
            if (cr > 13)
                cr = 13;
            // The fast-scan path applies no range or Bistat offsets, only ADC offset, gain and
            // range scaling.
            if (fs)
            {
                II = (ActiveData.X - Method.CalibrationData.Fs_adc_Xoffset) * Method.CalibrationData.Fs_adc_Xgain * 0.000125 * CRCodeToValue(cr) / Method.CalibrationData.CR_gain[cr];
                BI = (ActiveData.Y - Method.CalibrationData.Fs_adc_Yoffset) * Method.CalibrationData.Fs_adc_Ygain * 0.000125 * BCRCodeToValue(b_cr) / Method.CalibrationData.Bistat_gain[b_cr];
            }
            else
            {
                BI = ((ActiveData.Y - y_ofs) * y_gain - Method.CalibrationData.Bistat_offset[b_cr]) * BCRCodeToValue(b_cr) / Method.CalibrationData.Bistat_gain[b_cr];
                II = ((ActiveData.X - x_ofs) * x_gain - Method.CalibrationData.CR_offset[cr]) * CRCodeToValue(cr) / Method.CalibrationData.CR_gain[cr];
            }
        }

        /// <summary>
        /// Float bipotentiostat values arrive converted; only the sign of BI changes. It is negated
        /// when the Devanathan mode parameter exists and reads true.
        /// </summary>
        private void ConvertBI_data_float(ref double II, ref double BI)
        {
            II = ActiveFloatRecord.DataX;
            BI = ActiveFloatRecord.DataY;
            // this is the right place to fix the BI sign issues in devanathan mode?
            if ((Method.Parameters.ContainsKey("BiStat.Devanathan mode")) && (GetBoolParam("BiStat.Devanathan mode")==true))
            {
                BI = -BI;
            }
            
        }

        /// <summary>
        /// Stores one converted sample. In WE32 mode only x1 is used: it becomes WE32_X and the
        /// per-channel currents are converted into we32data. Otherwise X, Y and Z go into
        /// ActiveData, but only while ActiveFrecord.T1 has no value.
        /// </summary>
        private void SetXYZ(double x1,double y1,double z1)
        {
            if (We32used)
            {
                // The 24-bit channel path is taken only in hi-res mode and with at most 32
                // channels; any other WE32 case uses the 16-bit conversion.
                if ((HiresMode) && (WEX_Channels <= 32))
                    SetWE32_24(x1);
                else
                    SetWE32(x1);
            }
            else
            {
                // When T1 already holds a value, ActiveData is left unchanged and the three inputs
                // are discarded.
                if (ActiveFrecord.T1.HasValue == false)
                {
                    ActiveData.X = x1;
                    ActiveData.Y = y1;
                    ActiveData.Z = z1;
                }
            }
        }

        /// <summary>
        /// Float-record counterpart of SetXYZ; WE32 data always goes through SetWE32_float.
        /// </summary>
        private void SetXYZ_float(double x1, double y1, double z1)
        {
            if (We32used)
            {
                    SetWE32_float(x1);
            }
            else
            {
                if (ActiveFrecord.T1.HasValue == false)
                {
                    ActiveData.X = x1;
                    ActiveData.Y = y1;
                    ActiveData.Z = z1;
                }

             }
        }

        /// <summary>
        /// Combines two currents by analysis number. Cases 1 and 6 are identical: II becomes I2
        /// minus the old II, and I2 takes the old II. Case 2 replaces II by II minus I2 and leaves
        /// I2 unchanged. Any other number leaves both as they are.
        /// </summary>
        private void ConvIAnalysis(int AnalysisNo, ref double II, ref double I2)
        {
            double Itemp;
            Itemp = 0;
            switch (AnalysisNo)
            {
                case 1:
                    Itemp = II;
                    II = I2 - Itemp;
                    I2 = Itemp;
                    break;
                case 2:
                    II = II - I2;
                    break;
                case 6:
                    Itemp = II;
                    II = I2 - Itemp;
                    I2 = Itemp;
                    break;
            }
        }


        /// <summary>
        /// Converts every WE32 channel from the raw scan record using the record's potential code
        /// and range, keeping only the current. The potential result E is discarded.
        /// </summary>
        private void SetWE32(double x1)
        { 
            double I = 0;
            double E = 0;

            WE32_X = x1;
            for (WEX_Channel = 0; WEX_Channel < WEX_Channels; WEX_Channel++)
            {
                // ActiveRecord.DataX is overwritten per channel, so after the loop it holds the
                // last channel's raw value.
                ActiveRecord.DataX = ScanWE32Record.data[WEX_Channel];
                ProcessEI_data(FastScan.Sending, ActiveRecord.DataX, ActiveRecord.DataY, ActiveRecord.CR, ref I, ref E);
                we32data[WEX_Channel] = I;
            }

            // Dual mode keeps a second bank at channel offsets +32, in both the source data and
            // we32data. Each channel k is then combined with k+32, so both arrays need at least 32
            // + WEX_Channels entries.
            if (We32dual)
            {
                for (WEX_Channel = 0; WEX_Channel < WEX_Channels; WEX_Channel++)
                {
                    ActiveRecord.DataX = ScanWE32Record.data[WEX_Channel + 32];
                    ProcessEI_data(FastScan.Sending, ActiveRecord.DataX, ActiveRecord.DataY, ActiveRecord.CR, ref I, ref E);
                    we32data[WEX_Channel + 32] = I;
                }
                for (WEX_Channel = 0; WEX_Channel < WEX_Channels; WEX_Channel++)
                {
                    {
                        ConvIAnalysis(FIAnalysis,ref we32data[WEX_Channel], ref we32data[WEX_Channel + 32]);
                    }
                }
            }
            // WEX_Channel is a shared field used as the loop counter, so it is reset to 0 for
            // other code that reads it.
            WEX_Channel = 0;
        }

        /// <summary>
        /// Same channel and bank layout as SetWE32, but through ProcessEI_data_float and
        /// ActiveFloatRecord.
        /// </summary>
        private void SetWE32_float(double x1)
        {
            double I = 0;
            double E = 0;

            WE32_X = x1;
            for (WEX_Channel = 0; WEX_Channel < WEX_Channels; WEX_Channel++)
            {
                ActiveFloatRecord.DataX = ScanWE32RecordFloat.data[WEX_Channel];
                ProcessEI_data_float(FastScan.Sending, ActiveFloatRecord.DataX, ActiveFloatRecord.DataY, ActiveFloatRecord.CR, ref I, ref E);
                we32data[WEX_Channel] = I;
            }
            if (We32dual)
            {
                for (WEX_Channel = 0; WEX_Channel < WEX_Channels; WEX_Channel++)
                {
                    ActiveFloatRecord.DataX = ScanWE32RecordFloat.data[WEX_Channel + 32];
                    ProcessEI_data_float(FastScan.Sending, ActiveFloatRecord.DataX, ActiveFloatRecord.DataY, ActiveFloatRecord.CR, ref I, ref E);
                    we32data[WEX_Channel + 32] = I;
                }
                for (WEX_Channel = 0; WEX_Channel < WEX_Channels; WEX_Channel++)
                {
                    {
                        ConvIAnalysis(FIAnalysis, ref we32data[WEX_Channel], ref we32data[WEX_Channel + 32]);
                    }
                }
            }
            WEX_Channel = 0;
        }
        /// <summary>
        /// 24-bit WE32 variant: each channel's three bytes are loaded into ActiveData.X and
        /// converted with ConvertEI_data, which therefore uses the active record's potential and
        /// range.
        /// </summary>
        private void SetWE32_24(double x1)
        { 
            double I=0;
            double E=0;
            SetDWordData();
            WE32_X = x1;
            for (WEX_Channel = 0; WEX_Channel < WEX_Channels; WEX_Channel++)
            {
                // Channels are packed as 3 consecutive bytes, so channel k starts at byte 3k.
                int p = WEX_Channel * 3;
                SetX24Data(Buffer.GetByte(ScanWE32Record24.data, p), Buffer.GetByte(ScanWE32Record24.data, p + 1), Buffer.GetByte(ScanWE32Record24.data, p + 2));
                ConvertEI_data(FastScan.Sending, ref I, ref E);
                we32data[WEX_Channel] = I;
            }

            if (We32dual)
            {
                for (WEX_Channel = 0; WEX_Channel < WEX_Channels; WEX_Channel++)
                {
                    // The second bank starts after 32 channel slots, at byte 96.
                    int p = (WEX_Channel + 32) * 3;
                    SetX24Data(Buffer.GetByte(ScanWE32Record24.data, p), Buffer.GetByte(ScanWE32Record24.data, p + 1), Buffer.GetByte(ScanWE32Record24.data, p + 2));
                    ConvertEI_data(FastScan.Sending, ref I, ref E);
                    we32data[WEX_Channel + 32] = I;
                }
                for (WEX_Channel = 0; WEX_Channel < WEX_Channels; WEX_Channel++)
                {
                        ConvIAnalysis(FIAnalysis, ref we32data[WEX_Channel], ref we32data[WEX_Channel + 32]);
                }
            }
            WEX_Channel = 0;

        }

        /// <summary>
        /// Builds the X value from three bytes, with b3 as the high byte and b1 as a 1/256
        /// fraction. For example, b1 = 128, b2 = 1 and b3 = 2 give 512 + 1 + 0.5 = 513.5. Setting
        /// flag 0x0002 makes ConvertEI_data use the H ADC calibration, and the flag stays set on
        /// ActiveRecord.
        /// </summary>
        private void SetX24Data(byte b1,byte b2,byte b3)
        {
            ActiveRecord.Flags |= 0x0002;
            ActiveData.X = b3 * 256 + b2 + b1 / 256.0;
        }

        /// <summary>
        /// Scales a voltage by the divisor for the potential range code of the device family, then
        /// applies EmeasFactor and removes the electrometer offset. Most divisors are a power of
        /// two divided by a PGAgain entry, so the measured PGA gain replaces the nominal one.
        /// </summary>
        private double Calc_E(double v1, int erange)
        {
            var e=v1;
            // The families are tested in this order, so a device that carries several of these
            // flags uses the first branch that matches.
            if ((DevOptions.HasFlag(DeviceOptions.B_Vertex)) || (DevOptions.HasFlag(DeviceOptions.B_Multistat)))
            {
                switch (erange)
                {
                    case 0:
                        e = v1;break;
                    case 1:
                        e = v1 / (2.0 / Method.CalibrationData.PGAy.PGAgain[1]);break;
                    case 2:
                        e = v1 / (8.0 / Method.CalibrationData.PGAy.PGAgain[3]);break;
                    case 3:
                        e = v1 / (16.0 / Method.CalibrationData.PGAy.PGAgain[4]);break;
                    case 4:
                        e = v1 / (64.0 / Method.CalibrationData.PGAy.PGAgain[6]);break;
                    case 5:
                        e = v1 / (256.0 / Method.CalibrationData.PGAy.PGAgain[8]);break;
                    case 6:
                        e = v1 / (1024.0 / Method.CalibrationData.PGAy.PGAgain[10]);break;
                    case 7:
                        e = v1 / (2048.0 / Method.CalibrationData.PGAy.PGAgain[11]);break;
                    case 8:
                        e = v1 / (8194.0 / Method.CalibrationData.PGAy.PGAgain[11]);break;
                    case 9:
                        e = v1 / (16383.0 / Method.CalibrationData.PGAy.PGAgain[11]); break;
                    // An unknown range code is logged and v1 is passed through unscaled to the
                    // final step.
                    default:
                        logger.Error("Invalid erange: {0}", erange);
                        break;
                }
            } else if ((DevOptions.HasFlag(DeviceOptions.B_ics60)) || (DevOptions.HasFlag(DeviceOptions.B_PocketStat)))
            {
                switch (erange) {
                    case 0:
                        e = v1; break;
                    case 1:
                        e = v1; break;
                    case 2:
                        e = v1 / (4.0 / Method.CalibrationData.PGAy.PGAgain[2]); break;
                    case 3:
                        e = v1 / (8.0 / Method.CalibrationData.PGAy.PGAgain[3]); break;
                    case 4:
                        e = v1 / (32.0 / Method.CalibrationData.PGAy.PGAgain[5]); break;
                    case 5:
                        e = v1 / (64.0 / Method.CalibrationData.PGAy.PGAgain[6]); break;
                    case 6:
                        e = v1 / (256.0 / Method.CalibrationData.PGAy.PGAgain[8]); break;
                    case 7:
                        e = v1 / (512.0 / Method.CalibrationData.PGAy.PGAgain[9]); break;
                    case 8:
                        e = v1 / (2048.0 / Method.CalibrationData.PGAy.PGAgain[11]); break;
                    case 9:
                        e = v1 / (8192.0 / Method.CalibrationData.PGAy.PGAgain[11]); break;
                    case 10:
                        e = v1 / (16383.0 / Method.CalibrationData.PGAy.PGAgain[11]); break;

                    default:
                        logger.Error("Invalid erange: {0}", erange);
                        break;
                }
            } else if (DevOptions.HasFlag(DeviceOptions.B_Compactstat)) {
                switch (erange) {
                    case 0:
                        e = v1; break;
                    case 1:
                        e = v1; break;
                    case 2:
                        e = v1 / 4.0; break;
                    case 3:
                        e = v1 / 10.0; break;
                    case 4:
                        e = v1 / 40.0; break;
                    case 5:
                        e = v1 / 100.0; break;
                    case 6:
                        e = v1 / 400.0; break;
                    case 7:
                        e = v1 / 1000.0; break;
                    case 8:
                        e = v1 / 4000.0; break;
                    case 9:
                        e = v1 / 10000.0; break;
                    default:
                        logger.Error("Invalid erange: {0}", erange);
                        break;
                }
            } else {
                // Every other device uses the same table as the Vertex/Multistat branch.
                switch (erange) {
                    case 0:
                        e = v1; break;
                    case 1:
                        e = v1 / (2.0 / Method.CalibrationData.PGAy.PGAgain[1]); break;
                    case 2:
                        e = v1 / (8.0 / Method.CalibrationData.PGAy.PGAgain[3]); break;
                    case 3:
                        e = v1 / (16.0 / Method.CalibrationData.PGAy.PGAgain[4]); break;
                    case 4:
                        e = v1 / (64.0 / Method.CalibrationData.PGAy.PGAgain[6]); break;
                    case 5:
                        e = v1 / (256.0 / Method.CalibrationData.PGAy.PGAgain[8]); break;
                    case 6:
                        e = v1 / (1024.0 / Method.CalibrationData.PGAy.PGAgain[10]); break;
                    case 7:
                        e = v1 / (2048.0 / Method.CalibrationData.PGAy.PGAgain[11]); break;
                    case 8:
                        e = v1 / (8194.0 / Method.CalibrationData.PGAy.PGAgain[11]); break;
                    case 9:
                        e = v1 / (16383.0 / Method.CalibrationData.PGAy.PGAgain[11]); break;
                    default:
                        logger.Error("Invalid erange: {0}", erange);
                        break;
                }
            }
            
            // The offset is divided by the gain before subtracting, so it is removed in output
            // units after EmeasFactor has been applied.
            e = e * EmeasFactor() - Method.CalibrationData.Electrometer_offset / Method.CalibrationData.Electrometer_gain;
            return e;
        }
    }
}
