/*
 * Corrects measured signals and converts them into calibrated values, with every method working on
 * shared instance state (ActiveRecord, ActiveFloatRecord, ActiveFraData, DevOptions,
 * Method.CalibrationData) that must be set before any call. Impedance calibration runs
 * CalibratePoint_Eis, then CalibratePoint, which packs configuration bits into the A array, then
 * EIScalibrate, which picks the enabled sections from a control mask and hands each one to
 * CorrectZ. CorrectZ looks its coefficients up in Method.CalibrationData.EIS through GetValueIndex
 * and GetValue, and the result is Z = Y / X. CalibratePoint_Old works through a separate chain of
 * corrections, each gated by one bit of a calibration word. The remaining helpers remove linear
 * drift, fill PeripheralGroup, and turn raw ADC words into voltages.
 */
using System;
using System.Numerics;
using NLog;
using ThriftDataServer;

namespace DataServer
{
    internal partial class PacketProcessorConfig
    {
        /// <summary>
        /// Removes linear drift from rows 1 and 2 of fra_osc_data over columns 0..31, leaving row 0
        /// untouched. Each row gets a line that starts at column 0's value and ends at a 33rd point
        /// extrapolated from the last step. Example: a row of 10, 11, ..., 41 gives d = 1, n = (41
        /// + 1 - 10) / 32 = 1 and k = 10, so every corrected value becomes 0.
        /// </summary>
        private void DriftCorrection()
        {
            // d is the last step, added to column 31 to extrapolate column 32; the slope n spreads
            // the rise from column 0 to that point over 32 intervals.
            double d = ActiveFraData.fra_osc_data[1, 31] - ActiveFraData.fra_osc_data[1, 30];
            double n = (ActiveFraData.fra_osc_data[1, 31] + d - ActiveFraData.fra_osc_data[1, 0]) / 32;
            double k = ActiveFraData.fra_osc_data[1, 0];
            for (var f = 0; f < 32; f++)
                ActiveFraData.fra_osc_data[1, f] = ActiveFraData.fra_osc_data[1, f] - (n*f + k);
            // Row 2 gets its own slope and offset, computed after row 1 is already corrected.
            d = ActiveFraData.fra_osc_data[2, 31] - ActiveFraData.fra_osc_data[2, 30];
            n = (ActiveFraData.fra_osc_data[2, 31] + d - ActiveFraData.fra_osc_data[2, 0]) / 32;
            k = ActiveFraData.fra_osc_data[2, 0];
            for (var f = 0; f < 32; f++)
                ActiveFraData.fra_osc_data[2, f] = ActiveFraData.fra_osc_data[2, f] - (n*f + k);
        }

        /// <summary>
        /// Writes PeripheralGroup only when all three nested conditions hold: not fast-scan
        /// sending, no T1 value on ActiveFrecord, and bit 0 of ActiveRecord.Flags set. Otherwise
        /// PeripheralGroup keeps whatever it held, including a stale Available flag.
        /// </summary>
        private void FillPeripheralGroup(double x)
        {
            if (!FSmode || !FastScan.Sending)
                if (!ActiveFrecord.T1.HasValue)
                    if ((ActiveRecord.Flags & 0x01) != 0)
                    {
                        PeripheralGroup.Available = true;
                        // The low six bits give a group number in the range 0..63.
                        PeripheralGroup.GroupNr = (byte)(ActiveRecord.Config1 & 0x3F);
                        PeripheralGroup.X = x;
                        // The raw words are converted by the channel-specific ADC routines, so the
                        // calibration status and device flags decide the scaling.
                        PeripheralGroup.Y1 = Get_ADC1(ActiveRecord.Data1);
                        PeripheralGroup.Y2 = Get_ADC2(ActiveRecord.Data2);
                        // With PdaUsed, both converted readings are shifted down by the same
                        // 2.048.
                        if (PdaUsed)
                        {
                            PeripheralGroup.Y1 -= 2.048;
                            PeripheralGroup.Y2 -= 2.048;
                        }
                    }
        }

        /// <summary>
        /// Float-record variant of FillPeripheralGroup with the same fast-scan and T1 gating. The
        /// record is accepted by DataType 1 or 7 rather than a flag bit, and Data1 and Data2 are
        /// copied as they are, with no ADC conversion and no PdaUsed offset.
        /// </summary>
        private void FillPeripheralGroupFloat(double x)
        {
            if (!FSmode || !FastScan.Sending)
            {
                if (!ActiveFrecord.T1.HasValue)
                {
                    if (ActiveFloatRecord.DataType == 1 || ActiveFloatRecord.DataType == 7)
                    {
                        PeripheralGroup.Available = true;
                        PeripheralGroup.GroupNr = (byte)(ActiveFloatRecord.Config1 & 0x3F);
                        PeripheralGroup.X = x;
                        PeripheralGroup.Y1 = ActiveFloatRecord.Data1;
                        PeripheralGroup.Y2 = ActiveFloatRecord.Data2;
                    }
                }
            }
        }

        /// <summary>
        /// Wraps CalibratePoint with the instance Detector and DeviceID, and returns only the
        /// corrected real and imaginary parts of Z through the ref arguments.
        /// </summary>
        private void CalibratePoint_Eis(double aXre, double aXim, double aYre, double aYim, double aGainX, double aGainY, double aFreq, int aControl, ushort aDummy, byte aCr, byte aBcr, byte aConfig2, ref double z1, ref double z2)
        {
            var settings = CalibratePoint(aXre, aXim, aYre, aYim, aGainX, aGainY, aFreq, aControl, aDummy, Detector, aCr, aBcr, aConfig2, DeviceID);
            z1 = settings.z1cor;
            z2 = settings.z2cor;
        }

        /// <summary>
        /// Packs the measurement and configuration bytes into a Rac_settings, runs EIScalibrate on
        /// it and returns it. The result carries z1cor and z2cor plus the corrected X and Y parts.
        /// </summary>
        private PacketProcessorData.Rac_settings CalibratePoint(double aXre, double aXim, double aYre, double aYim, double aGainX, double aGainY, double aFreq, int aControl, ushort aDummy, int aDetector, byte aCr, byte aBcr, byte aConfig2, PacketProcessorData.TGarteniaTestDeviceId deviceId)
        {
            // A has nine slots because CorrectZ indexes it by section number (0..7), with slot 8
            // holding the extra selector that section 6 uses.
            var settings = new PacketProcessorData.Rac_settings { gainx = aGainX, gainy = aGainY, fcontrol = aControl, fdummy = aDummy, freq = aFreq, Xre = aXre, Xim = aXim, Yre = aYre, Yim = aYim, deviceId = deviceId, A = new byte[9] };
            // configuration and build of A array
            settings.A[0] = (byte)(aConfig2 & 0x07);
            // A zero in the low three config bits is replaced by 5 when BCR bit 0 is set. Example:
            // aConfig2 = 0x00 with aBcr = 0x01 gives 5, while aConfig2 = 0x03 gives 3 whatever BCR
            // holds.
            if ((settings.A[0] == 0) && ((aBcr & 0x01) != 0))
                settings.A[0] = 5;
            settings.A[1] = (byte)(aConfig2 & 0x07);
            // Same rule for A[1], driven by BCR bit 1 instead of bit 0.
            if ((settings.A[1] == 0) && ((aBcr & 0x02) != 0))
                settings.A[1] = 5;
            // Bits 3 and 4 collapse to three settings: 0x00 gives 0, 0x08 gives 1, and both 0x10
            // and 0x18 give 2.
            if ((aConfig2 & 0x18) == 0x00)
                settings.A[2] = 0;
            else
                if ((aConfig2 & 0x18) == 0x08)
                    settings.A[2] = 1;
                else
                    settings.A[2] = 2;
            // Bits 5 and 6 map one-to-one onto 0..3: 0x00, 0x20, 0x40 and 0x60.
            if ((aConfig2 & 0x60) == 0x00)
                settings.A[8] = 0;
            else
                if ((aConfig2 & 0x60) == 0x20)
                    settings.A[8] = 1;
                else
                    if ((aConfig2 & 0x60) == 0x40)
                        settings.A[8] = 2;
                    else
                        settings.A[8] = 3;

            // Sections 2 and 3 share the same setting.
            settings.A[3] = settings.A[2];
            // Math.Round rounds halves to even, so a gain of 2.5 is stored as 2 and 3.5 as 4;
            // sections 4 and 5 read these slots.
            settings.A[4] = (byte)Math.Round(settings.gainx);
            settings.A[5] = (byte)Math.Round(settings.gainy);
            // aCr + 1 is computed as int and cast back, so aCr = 255 stores 0 in A[7].
            settings.A[6] = aCr;
            settings.A[7] = (byte)(aCr + 1);
            settings.fdetector = (ushort)aDetector;
            // EIScalibrate takes settings by ref and fills the corrected fields in place.
            EIScalibrate(ref settings);

            return settings;
        }

        /// <summary>
        /// Builds X and Y (measured or synthetic), applies each enabled correction section in a
        /// fixed order, then stores Z = Y / X. In measured mode the order is 4, 5, 0, 1, 2, 3, then
        /// 6, 7, 8 for detector 0. In simulation section 8 runs first instead of last, only when
        /// the detector is 0.
        /// </summary>
        private void EIScalibrate(ref PacketProcessorData.Rac_settings data)
        {
            Complex xmeas, ymeas;
            // Simulation needs a negative control word and a nonzero detector or dummy. In that
            // mode CorrectZ divides by each factor instead of multiplying.
            var sim = (data.fcontrol < 0) && ((data.fdetector != 0) || (data.fdummy != 0));

            if (sim)
            {
                // A nonzero detector gives a fixed Y of 1000 for the four listed device ids and
                // 2500 for all others. Otherwise Y is 10^fdummy, e.g. fdummy = 3 gives 1000.
                if (data.fdetector != 0)
                    if ((data.deviceId == PacketProcessorData.TGarteniaTestDeviceId.ITD_PStat)||(data.deviceId==PacketProcessorData.TGarteniaTestDeviceId.ITD_CStatIcs50)||
                        (data.deviceId==PacketProcessorData.TGarteniaTestDeviceId.ITD_CStat)||(data.deviceId == PacketProcessorData.TGarteniaTestDeviceId.ITD_CStatXre))
                        ymeas = new Complex(1000, 0);
                    else
                        ymeas = new Complex(2500, 0);
                else
                    ymeas = new Complex(Math.Pow(10, data.fdummy), 0);
                xmeas = new Complex(1, 0);
            }
            else
            {
                xmeas = new Complex(data.Xre, data.Xim);
                ymeas = new Complex(data.Yre, data.Yim);
            }

            // Each set bit of |fcontrol| turns a section off: bits 0..5 disable sections 4, 5, 0,
            // 1, 2, 3, and bits 6, 7, 8 disable sections 6, 7, 8. Example: fcontrol = -3 gives m =
            // 3, so sections 4 and 5 are skipped. The ushort cast keeps only the low 16 bits.
            var m = (ushort)Math.Abs(data.fcontrol);

            // At or above maxfreq_calib (after rounding) no section runs, and Z is the plain ratio
            // Y / X.
            if (Math.Round(data.freq) < maxfreq_calib)
            {
                if (((data.fdetector == 0) & sim) && ((m & 256) != 256))
                    CorrectZ(8, 0, data, ref xmeas, ref ymeas, sim);

                if ((m & 1) != 1)
                    CorrectZ(4, 0, data, ref xmeas, ref ymeas, sim);

                if ((m & 2) != 2)
                    CorrectZ(5, 0, data, ref xmeas, ref ymeas, sim);

                // Detector 6 forces setting 0 for section 0, and detector 7 does the same for
                // section 1. Otherwise the section uses its packed A slot.
                if ((m & 4) != 4)
                    if (data.fdetector == 6)
                        CorrectZ(0, 0, data, ref xmeas, ref ymeas, sim);
                    else
                        CorrectZ(0, data.A[0], data, ref xmeas, ref ymeas, sim);

                if ((m & 8) != 8)
                    if (data.fdetector == 7)
                        CorrectZ(1, 0, data, ref xmeas, ref ymeas, sim);
                    else
                        CorrectZ(1, data.A[1], data, ref xmeas, ref ymeas, sim);

                // Detectors 9 and 10 force setting 2 for sections 2 and 3 respectively.
                if ((m & 16) != 16)
                    if (data.fdetector == 9)
                        CorrectZ(2, 2, data, ref xmeas, ref ymeas, sim);
                    else
                        CorrectZ(2, data.A[2], data, ref xmeas, ref ymeas, sim);

                if ((m & 32) != 32)
                    if (data.fdetector == 10)
                        CorrectZ(3, 2, data, ref xmeas, ref ymeas, sim);
                    else
                        CorrectZ(3, data.A[3], data, ref xmeas, ref ymeas, sim);


                // Sections 6, 7 and the measured-mode section 8 apply only when no detector is
                // selected.
                if (data.fdetector == 0)
                {
                    if ((m & 64) != 64)
                        CorrectZ(6, data.A[6], data, ref xmeas, ref ymeas, sim);

                    if ((m & 128) != 128)
                        CorrectZ(7, 0, data, ref xmeas, ref ymeas, sim);

                    if ((!sim) && ((m & 256) != 256))
                        CorrectZ(8, 0, data, ref xmeas, ref ymeas, sim);
                }
            }

            // z1cor and z2cor are the real and imaginary parts of Y / X with no sign flip, unlike
            // Z2 in CalibratePoint_Old.
            Complex cZ = Complex.Divide(ymeas, xmeas);
            data.z1cor = cZ.Real;
            data.z2cor = cZ.Imaginary;

            data.Xre_cor = xmeas.Real;
            data.Xim_cor = xmeas.Imaginary;
            data.Yre_cor = ymeas.Real;
            data.Yim_cor = ymeas.Imaginary;
        }

        /// <summary>
        /// Fetches the coefficients val (K4 = 0) and val1 (K4 = 1) under K1 = 1, K2 = section and
        /// K3 = setting, and builds a complex factor. Even sections 0, 2, 4, 6 act on X and odd
        /// sections 1, 3, 5, 7 act on Y. Measured data is multiplied by the factor and simulated
        /// data divided, so simulation applies the inverse. Section 8 updates X and Y itself, and
        /// an unknown section changes nothing.
        /// </summary>
        private void CorrectZ(int section, int setting, PacketProcessorData.Rac_settings data, ref Complex xmeas, ref Complex ymeas, bool sim)
        {
            int setx = setting;

            // Section 6 is called with A[6] (= aCr), so its key uses aCr + 1. The case 6 body
            // still tests the original setting.
            if (section == 6)
                setx++;

            // Only the K4 = 0 entry is checked; a missing K4 = 1 entry reads as 0 through
            // GetValue.
            if (GetValueIndex(1, section, setx, 0) < 0)
                return;

            double val = GetValue(1, section, setx, 0);
            double val1 = GetValue(1, section, setx, 1);
            Complex imed;
            Complex pp;
            double negQ;

            switch (section)
            {
                case 0:
                    // With w = 2*pi*f the factor is 1 - val*w² + j*val1*w. Example: val = 0, val1
                    // = 1e-6, f = 1000 gives about 1 + j0.00628.
                    imed = new Complex(1 - val * Utils.Sqr(data.freq * 2 * Math.PI), val1 * data.freq * 2 * Math.PI);
                    break;

                case 1:
                    imed = new Complex(1 - val * Utils.Sqr(data.freq * 2 * Math.PI), val1 * data.freq * 2 * Math.PI);
                    break;

                // (1 + j*f*val1/val) / (j*f/val) simplifies to val1 - j*val/f, using plain f
                // rather than 2*pi*f. Example: val = 100, val1 = 1, f = 50 gives 1 - j2.
                case 2:
                    negQ = val1;
                    imed = new Complex(1, data.freq * negQ / val);
                    pp = new Complex(0, data.freq / val);
                    imed = Complex.Divide(imed, pp);
                    break;

                case 3:
                    negQ = val1;
                    imed = new Complex(1, data.freq * negQ / val);
                    pp = new Complex(0, data.freq / val);
                    imed = Complex.Divide(imed, pp);
                    break;

                // Same form as sections 0 and 1, but both coefficients are scaled by Utils.Power2
                // of the rounded gain byte stored in A[4] or A[5].
                case 4:
                    negQ = Utils.Power2(data.A[section]);
                    imed = new Complex(1 - negQ * val * Utils.Sqr(data.freq * 2 * Math.PI), negQ * val1 * data.freq * 2 * Math.PI);
                    break;

                case 5:
                    negQ = Utils.Power2(data.A[section]);
                    imed = new Complex(1 - negQ * val * Utils.Sqr(data.freq * 2 * Math.PI), negQ * val1 * data.freq * 2 * Math.PI);
                    break;

                case 6:
                    // This branch runs when setting is at least 7 and A[8] is nonzero. val and
                    // val1 are treated as the product and sum of two roots a0 and a1, and a0 is
                    // raised by 10^(setting-1) times a base value keyed K2 = 9, K3 = A[8]-1.
                    // Example: val = 2, val1 = 3 gives roots 2 and 1; setting 7 with base 1e-6
                    // gives b = 3, so val becomes 3 and val1 becomes 4.
                    if (setting - 1 >= 6 && data.A[8] >= 1)
                    {
                        double val_base = GetValue(1, 9, data.A[8] - 1, 0);
                        // Math.Sqrt returns NaN when val1² < 4*val, and the NaN then spreads
                        // through the factor.
                        negQ = Math.Sqrt(val1 * val1 - 4 * val);
                        double a0 = 0.5 * (val1 + negQ);
                        double a1 = 0.5 * (val1 - negQ);
                        double b = a0 + Math.Pow(10, setting - 1) * val_base;
                        val = b * a1;
                        val1 = b + a1;
                        imed = new Complex(1 - val * Utils.Sqr(data.freq * 2 * Math.PI), val1 * data.freq * 2 * Math.PI);
                    } 
                    else imed = new Complex(1 - val * Utils.Sqr(data.freq * 2 * Math.PI), val1 * data.freq * 2 * Math.PI);
                    break;
                case 7:
                    // Factor 1 + j*f/val, again with plain frequency.
                    imed = new Complex(1, data.freq / val);
                    break;
                // Coupling correction between X and Y using s0 = j*c0*w and s1 = j*c1*w. A nonzero
                // fdummy reads the coefficients from K3 = 3 and 4 instead of 0 and 1, and missing
                // entries read as 0.
                case 8:
                    Complex s0;
                    Complex s1;
                    if (data.fdummy != 0)
                    {
                        s0 = new Complex(0, GetValue(1, section, 3, 0) * data.freq * 2 * Math.PI);
                        s1 = new Complex(0, GetValue(1, section, 4, 0) * data.freq * 2 * Math.PI);
                    }
                    else
                    {
                        s0 = new Complex(0, GetValue(1, section, 0, 0) * data.freq * 2 * Math.PI);
                        s1 = new Complex(0, GetValue(1, section, 1, 0) * data.freq * 2 * Math.PI);
                    }
                    // The simulation branch is the exact inverse of the measured one. Measured
                    // does Y' = Y - s1*X, then X' = X - s0*Y'. Simulation does X = X' + s0*Y',
                    // then Y = Y' + s1*X, so the step order must stay reversed.
                    if (sim)
                    {
                        pp = Complex.Multiply(s0, ymeas);
                        xmeas = Complex.Add(xmeas, pp);
                        imed = Complex.Multiply(xmeas, s1);
                        ymeas = Complex.Add(ymeas, imed);
                    }
                    else
                    {
                        imed = Complex.Multiply(xmeas, s1);
                        ymeas = Complex.Subtract(ymeas, imed);
                        pp = Complex.Multiply(s0, ymeas);
                        xmeas = Complex.Subtract(xmeas, pp);
                    }
                    break;
                // An unknown section only logs; the second switch has no case for it, so X and Y
                // stay unchanged.
                default:
                    logger.Error("Unknown section {0}", section);
                    imed = Complex.Zero;
                    break;
            }

            // Applies the factor built above. Section 8 has already updated X and Y and matches
            // neither case list.
            switch (section)
            {
                case 0:
                case 2:
                case 4:
                case 6:
                    if (sim)
                        xmeas = Complex.Divide(xmeas, imed);
                    else
                        xmeas = Complex.Multiply(xmeas, imed);
                    break;
                default:
                    switch (section)
                    {
                        case 1:
                        case 3:
                        case 5:
                        case 7:
                            if (sim)
                                ymeas = Complex.Divide(ymeas, imed);
                            else
                                ymeas = Complex.Multiply(ymeas, imed);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns 0 when no entry matches, which looks the same as a stored 0. That is why
        /// CorrectZ checks GetValueIndex before reading.
        /// </summary>
        private double GetValue(int a1, int a2, int a3, int a4)
        {
            double result = 0;
            int valueIndex = GetValueIndex(a1, a2, a3, a4);
            if (valueIndex != -1)
                result = Method.CalibrationData.EIS[valueIndex].Value;

            return result;
        }

        /// <summary>
        /// Linear search comparing a1..a4 with K1..K4. With duplicate keys the first entry wins,
        /// and -1 means not found.
        /// </summary>
        private int GetValueIndex(int a1, int a2, int a3, int a4)
        {
            int result = -1;
            for (int i = 0; i < Method.CalibrationData.EIS.Count; i++)
            {
                if ((Method.CalibrationData.EIS[i].K1 == a1) && (Method.CalibrationData.EIS[i].K2 == a2) &&
                    (Method.CalibrationData.EIS[i].K3 == a3) && (Method.CalibrationData.EIS[i].K4 == a4))
                {
                    result = i;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Maps DevOptions to a test device id. Flags are tested in a fixed priority order, so a
        /// device with several flags gets the first match in its branch. The B_PIP flag picks which
        /// of the two chains is used, and each chain ends in a default id.
        /// </summary>
        private PacketProcessorData.TGarteniaTestDeviceId GetTestDeviceId()
        {
            PacketProcessorData.TGarteniaTestDeviceId result;
            if (DevOptions.HasFlag(DeviceOptions.B_PIP))
            {
                if (DevOptions.HasFlag(DeviceOptions.B_XP20))
                    result = PacketProcessorData.TGarteniaTestDeviceId.ITD_XP20;
                else
                    if (DevOptions.HasFlag(DeviceOptions.B_XP40))
                        result = PacketProcessorData.TGarteniaTestDeviceId.ITD_XP40;
                    else
                        if (DevOptions.HasFlag(DeviceOptions.B_Octo30))
                            result = PacketProcessorData.TGarteniaTestDeviceId.ITD_Octo30;
                        else
                            if (DevOptions.HasFlag(DeviceOptions.B_Octo200))
                                result = PacketProcessorData.TGarteniaTestDeviceId.ITD_Octo200;
                            else
                                if (DevOptions.HasFlag(DeviceOptions.B_Octo5000))
                                    result = PacketProcessorData.TGarteniaTestDeviceId.ITD_Octo5000;
                                else
                                    if (DevOptions.HasFlag(DeviceOptions.B_VertexOne))
                                        result = PacketProcessorData.TGarteniaTestDeviceId.ITD_VertexOne;
                                    else
                                        if (DevOptions.HasFlag(DeviceOptions.B_VertexC))
                                            result = PacketProcessorData.TGarteniaTestDeviceId.ITD_VertexC;
                                        else
                                            if (DevOptions.HasFlag(DeviceOptions.B_VtxOneAtmel))
                                                result = PacketProcessorData.TGarteniaTestDeviceId.ITD_VtxOneAtmel;
                                            else
                                                if (DevOptions.HasFlag(DeviceOptions.B_Smod10A))
                                                    result = PacketProcessorData.TGarteniaTestDeviceId.ITD_SMod10A;
                                                else
                                                    if (DevOptions.HasFlag(DeviceOptions.B_Smod10V5A))
                                                        result = PacketProcessorData.TGarteniaTestDeviceId.ITD_SMod10V5A;
                                                    else
                                                        if (DevOptions.HasFlag(DeviceOptions.B_Smod20V2_5A))
                                                            result = PacketProcessorData.TGarteniaTestDeviceId.ITD_SMod20V25A;
                                                        else
                                                            if (DevOptions.HasFlag(DeviceOptions.B_DModPip))
                                                                result = PacketProcessorData.TGarteniaTestDeviceId.ITD_DModPip;
                                                            else
                                                                if (DevOptions.HasFlag(DeviceOptions.B_QModule))
                                                                    result = PacketProcessorData.TGarteniaTestDeviceId.ITD_QStat;
                                                                else
                                                                    if (DevOptions.HasFlag(DeviceOptions.B_Vertex))
                                                                        result = PacketProcessorData.TGarteniaTestDeviceId.ITD_Vertex;
                                                                    else
                                                                        if (DevOptions.HasFlag(DeviceOptions.B_PocketStatPIP))
                                                                            result = PacketProcessorData.TGarteniaTestDeviceId.ITD_PStat;
                                                                        else
                                                                            result = PacketProcessorData.TGarteniaTestDeviceId.ITD_Pip;
            }
            else
                if (DevOptions.HasFlag(DeviceOptions.B_PocketStat))
                    result = PacketProcessorData.TGarteniaTestDeviceId.ITD_PStat;
                else
                    if (DevOptions.HasFlag(DeviceOptions.B_Vertex))
                        result = PacketProcessorData.TGarteniaTestDeviceId.ITD_Vertex;
                    else
                        if (DevOptions.HasFlag(DeviceOptions.B_Vertex10A))
                            result = PacketProcessorData.TGarteniaTestDeviceId.ITD_Vertex10A;
                        else
                            if (DevOptions.HasFlag(DeviceOptions.B_Multistat))
                                if (DevRecDevId == 7)
                                    result = PacketProcessorData.TGarteniaTestDeviceId.ITD_MStatD;
                                else
                                    result = PacketProcessorData.TGarteniaTestDeviceId.ITD_MStat;
                            else
                                if (DevOptions.HasFlag(DeviceOptions.B_Compactstat))
                                    if (DevOptions.HasFlag(DeviceOptions.B_XRE))
                                        result = PacketProcessorData.TGarteniaTestDeviceId.ITD_CStatXre;
                                    else
                                        if (DevOptions.HasFlag(DeviceOptions.B_ics50))
                                            result = PacketProcessorData.TGarteniaTestDeviceId.ITD_CStatIcs50;
                                        else
                                            result = PacketProcessorData.TGarteniaTestDeviceId.ITD_CStat;
                                else
                                    if (DevOptions.HasFlag(DeviceOptions.B_XRE))
                                        result = PacketProcessorData.TGarteniaTestDeviceId.ITD_IStatXre;
                                    else
                                        if (DevOptions.HasFlag(DeviceOptions.B_8MHz))
                                            result = PacketProcessorData.TGarteniaTestDeviceId.ITD_IStat8MHz;
                                        else result = PacketProcessorData.TGarteniaTestDeviceId.ITD_IStat;

            return result;
        }

        /// <summary>
        /// XOR toggles the bit rather than setting it, so a true state applied twice restores b and
        /// a false state changes nothing. Example: b = 5 with bit 0 gives 4.
        /// </summary>
        public void SetCaliBit(ref int b, int bitNumber, bool state)
        {
            if (state)
                b = b ^ (1 << bitNumber);
        }

        /// <summary>
        /// Calibration word = |CalibInt| cut to 16 bits. Each Cal_* check is true when its bit is
        /// clear, so a set bit turns that correction off. X and Y sums are corrected first, then Z
        /// is formed, then the front-end, Cp, Ls, LPF and HPF corrections adjust Z1 and Z2 in
        /// place.
        /// </summary>
        private void CalibratePoint_Old(ref double sumcosx, ref double sumsinx, ref double sumcosy, ref double sumsiny, double freq1, ref double Z1, ref double Z2, int CalibInt, bool PrimChannel)
        {
            var fcalword = (ushort)Math.Abs(CalibInt);
            if (Cal_logdacX(fcalword))
                Ac_correct_logdacX(ref sumcosx, ref sumsinx, freq1, ActiveRecord.GainX);
            if (Cal_logdacY(fcalword))
                Ac_correct_logdacY(ref sumcosy, ref sumsiny, freq1, ActiveRecord.GainY);

            // det is |X|². With both X sums at zero the double divisions give infinity or NaN
            // rather than throwing.
            double det = Utils.Sqr(sumcosx) + Utils.Sqr(sumsinx);

            // Z1 = Re(Y*conj X)/|X|² and Z2 = -Im(Y*conj X)/|X|², so Z2 is the negated imaginary
            // part of Y/X. Example: X = 1, Y = j gives Z1 = 0 and Z2 = -1.
            Z1 = (sumcosy * sumcosx + sumsiny * sumsinx) / det;
            Z2 = -(sumsiny * sumcosx - sumcosy * sumsinx) / det;

            // The CR value is capped at 11 before the front-end corrections use it.
            byte X0Config1 = ActiveRecord.CR;

            if (X0Config1 > 11)
                X0Config1 = 11;
            // Correct_for_frontend is called only when at least one front-end bit is enabled. The
            // separate CF, C10 and Cel corrections run when it returns false or when all three are
            // disabled; in that second case each of their own checks fails.
            if (!Cal_frontend(fcalword) || !Correct_for_frontend(X0Config1, freq1, ref Z1, ref Z2))
            {
                if (Cal_CapCF(fcalword))
                    Correct_for_CF(X0Config1, freq1, ref Z1, ref Z2);
                if (Cal_Cap10(fcalword))
                    Correct_for_C10(X0Config1, freq1, ref Z1, ref Z2);
                if (Cal_capCel(fcalword))
                    Correct_for_Cel(freq1, ref Z1, ref Z2);
            }
            // Cp and Ls corrections run whatever the front-end branch did.
            if (Cal_CapCp(fcalword))
                Correct_for_Cp(freq1, ref Z1, ref Z2);
            if (Cal_Ls(fcalword))
                Correct_for_Ls(X0Config1, freq1, ref Z1, ref Z2);

            // LPF gets BCR and the low three Config2 bits. HPF gets bits 3 and 4 unshifted (0, 8,
            // 16 or 24), unlike the 0..2 mapping used for A[2].
            if (Cal_LPF(fcalword))
                Correct_for_LPF(ActiveRecord.BCR, (byte)(ActiveRecord.Config2 & 0x07), freq1, ref Z1, ref Z2);
            if (Cal_HPF(fcalword))
                Correct_for_HPF((byte)(ActiveRecord.Config2 & 0x18), freq1, ref Z1, ref Z2);
        }

        /// <summary>
        /// True when B_Compactstat is set or the fourth serial-number character is 'A'. The
        /// non-short-circuit | always reads SerialNumber[3], which throws for a serial shorter than
        /// four characters.
        /// </summary>
        private bool GetDevLowCrs()
        {
            bool result = false;
            result |= DevOptions.HasFlag(DeviceOptions.B_Compactstat) |
                      (Method.DeviceRecord.SerialNumber[3] == 'A');
            return result;
        }

        /// <summary>
        /// Only the two listed booster types can return true: CR 10 and 11 give true unless
        /// GetDevLowCrs holds, CR 12..14 always give true, and any other CR gives false.
        /// </summary>
        private bool GetIsLowCurrCr(byte activeRecordCR)
        {
            bool result = false;
            if ((BoostType == TBoosterType.Btp_9_LCM_PocketStat) || (BoostType == TBoosterType.Btp_4_LCMODULE))
            {
                switch (activeRecordCR)
                {
                    case 10:
                        result = !GetDevLowCrs();
                        break;
                    case 11:
                        result = !GetDevLowCrs();
                        break;
                    case 12:
                        result = true;
                        break;
                    case 13:
                        result = true;
                        break;
                    case 14:
                        result = true;
                        break;

                }
            }
            return result;
        }

        /// <summary>
        /// Multiplies (re1, im1) by 1 - j*2*pi*f*gain*tlp. Since tlp = 1/(2*pi*LdacLpf), the
        /// imaginary term is -f*gain/LdacLpf. Example: f = 1000, gain 1, LdacLpf = 10000 gives 1 -
        /// j0.1.
        /// </summary>
        private void Ac_correct_logdacX(ref double re1, ref double im1, double freq, byte gain1)
        {
            double gain;
            double tlp = 1 / (2 * Math.PI * Method.CalibrationData.PGAx.LdacLpf);
            // The PGAgain table is read only for gain codes up to 11; higher codes use
            // Utils.PowerOf2 alone.
            if (gain1 > 11)
                gain = Utils.PowerOf2(gain1);
            else
                gain = Utils.PowerOf2(gain1) * Method.CalibrationData.PGAx.PGAgain[gain1];
            double realPart = 1;
            double imagPart = -2 * Math.PI * freq * gain * tlp;
            double temp1 = re1 * realPart - im1 * imagPart;
            double temp2 = im1 * realPart + re1 * imagPart;
            re1 = temp1;
            im1 = temp2;
        }

        /// <summary>
        /// Y-channel twin of Ac_correct_logdacX, using the PGAy low-pass and gain table.
        /// </summary>
        private void Ac_correct_logdacY(ref double re1, ref double im1, double freq, byte gain1)
        {
            double gain;
            double tlp = 1 / (2 * Math.PI * Method.CalibrationData.PGAy.LdacLpf);
            if (gain1 > 11)
                gain = Utils.PowerOf2(gain1);
            else
                gain = Utils.PowerOf2(gain1) * Method.CalibrationData.PGAy.PGAgain[gain1];
            double realPart = 1;
            double imagPart = -2 * Math.PI * freq * gain * tlp;
            double temp1 = re1 * realPart - im1 * imagPart;
            double temp2 = im1 * realPart + re1 * imagPart;
            re1 = temp1;
            im1 = temp2;
        }

        /// <summary>
        /// Converts a raw channel 1 word to a voltage. When Calstatus bit 0x02 is set, the stored
        /// An1gain and An1offset are applied directly. Otherwise the value comes from the PGAx ADC
        /// gain and offset, then is rescaled for devices with the wider output range.
        /// </summary>
        internal double Get_ADC1(int w1)
        {
            double result = 0;
            bool cal1done = false;
            if ((Method.CalibrationData.Calstatus & 2) != 0)
            {
                cal1done = true;
                result = w1 * Method.CalibrationData.An1gain + Method.CalibrationData.An1offset;
            }

            if (!cal1done)
            {
                double offsetadca1 = 2.048 - Method.CalibrationData.PGAx.ADCoffset * Method.CalibrationData.PGAx.ADCgain / 2;
                // The two constants multiply to exactly 0.5, so result = ADCgain*w1/2 + offset.
                // Example: ADCgain 1, offset term 2.048, w1 = 1000 gives 502.048.
                result = Method.CalibrationData.PGAx.ADCgain * 6553.6;
                result = result * w1 * 7.62939453125e-05;
                result += offsetadca1;
                if (GetDevAnOutRange10V())
                {
                    if (DevOptions.HasFlag(DeviceOptions.B_PipAtmelBasic) ||
                        DevOptions.HasFlag(DeviceOptions.B_PipAtmelHR))
                    {
                        // This branch drops the value computed above and scales the raw word
                        // directly: w1 = 32768 gives 0 and w1 = 0 gives -10.24.
                        offsetadca1 = 10.24;
                        result = w1 * (10.24 / (16.0 * 2 * 1024));
                        result -= offsetadca1;
                    }
                    else
                    {
                        // The reading is mirrored around 2.048 and scaled by -5: 2.048 maps to 0
                        // and 2.548 to -2.5.
                        result = -5 * (result - 2.048);
                        if ((!DevOptions.HasFlag(DeviceOptions.B_PIP)) &&
                            (!DevOptions.HasFlag(DeviceOptions.B_Vertex10A)) &&
                            DevOptions.HasFlag(DeviceOptions.B_Multistat) &&
                            (DevRecRevId < 3))
                        {
                            result = (result - 0.039) * 0.9923;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Channel 2 twin of Get_ADC1 using PGAy and An2gain/An2offset, gated by the same Calstatus
        /// bit 0x02.
        /// </summary>
        private double Get_ADC2(int w1)
        {
            double result = 0;
            bool cal2done = false;
            if ((Method.CalibrationData.Calstatus & 0x02) != 0)
            {
                cal2done = true;
                result = w1 * Method.CalibrationData.An2gain + Method.CalibrationData.An2offset;
            }

            if (!cal2done)
            {
                double offsetadca2 = 2.048 - Method.CalibrationData.PGAy.ADCoffset * Method.CalibrationData.PGAy.ADCgain / 2;
                result = Method.CalibrationData.PGAy.ADCgain * 6553.6;
                result = result * w1 * 7.62939453125e-05;
                result += offsetadca2;
                if (GetDevAnOutRange10V())
                {
                    if (
                        DevOptions.HasFlag(DeviceOptions.B_PipAtmelBasic) ||
                        DevOptions.HasFlag(DeviceOptions.B_PipAtmelHR))
                    {
                        offsetadca2 = 10.24;
                        result = w1 * (10.24 / (16.0 * 2 * 1024));
                        result -= offsetadca2;
                    }
                    else
                    {
                        result = -5 * (result - 2.048);
                        if ((!DevOptions.HasFlag(DeviceOptions.B_PIP)) &&
                            (!DevOptions.HasFlag(DeviceOptions.B_Vertex10A)) &&
                            DevOptions.HasFlag(DeviceOptions.B_Multistat) &&
                            (DevRecRevId < 3))
                            result = (result - 0.039) * 0.9923;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// True when any of the nine listed option flags is set, or B_Vertex with DevRecRevId above
        /// 4; the leading false has no effect.
        /// </summary>
        private bool GetDevAnOutRange10V()
        {
            return false ||
           (DevOptions.HasFlag(DeviceOptions.B_Multistat))
           || (DevOptions.HasFlag(DeviceOptions.B_Smod10A))
           || (DevOptions.HasFlag(DeviceOptions.B_Smod25A))
           || (DevOptions.HasFlag(DeviceOptions.B_PIP))
           || (DevOptions.HasFlag(DeviceOptions.B_Octo30))
           || (DevOptions.HasFlag(DeviceOptions.B_Octo200))
           || (DevOptions.HasFlag(DeviceOptions.B_Octo5000))
           || (DevOptions.HasFlag(DeviceOptions.B_Smod10V5A))
           || (DevOptions.HasFlag(DeviceOptions.B_Smod20V2_5A))
           || ((DevOptions.HasFlag(DeviceOptions.B_Vertex)) && (DevRecRevId > 4));
        }

        /// <summary>
        /// Joins an integer part with a 16-bit fraction: DataX = 3 and Data1 = 32768 give 3.5.
        /// </summary>
        private double GetDataX_h()
        {
            return (ActiveRecord.DataX + ActiveRecord.Data1 / 65536.0);
        }

        private double GetDataY_h()
        {
            return (ActiveRecord.DataY + ActiveRecord.Data2 / 65536.0);
        }

        /// <summary>
        /// Tests w1 against the mask stored at bset[p1], so the bit tested depends on that table.
        /// </summary>
        private bool GetWBit(ushort w1, byte p1)
        {
            return ((bset[p1] & w1) != 0);
        }

        /// <summary>
        /// Like the other Cal_* checks, returns true (correction enabled) when the bset mask for
        /// its index is clear in the word. The indices are 0 and 1 for the X and Y log DACs, 2 and
        /// 3 for LPF and HPF, 8, 9 and 10 for CF, Cel and C10, 11 for Ls and 12 for Cp.
        /// </summary>
        private bool Cal_CapCp(ushort fcalword)
        {
            return !GetWBit(fcalword, 12);
        }

        private bool Cal_logdacX(ushort fcalword)
        {
            return !GetWBit(fcalword, 0);
        }

        private bool Cal_logdacY(ushort fcalword)
        {
            return !GetWBit(fcalword, 1);
        }

        private bool Cal_LPF(ushort fcalword)
        {
            return !GetWBit(fcalword, 2);
        }

        private bool Cal_Ls(ushort fcalword)
        {
            return !GetWBit(fcalword, 11);
        }

        private bool Cal_CapCF(ushort fcalword)
        {
            return !GetWBit(fcalword, 8);
        }

        private bool Cal_capCel(ushort fcalword)
        {
            return !GetWBit(fcalword, 9);
        }

        private bool Cal_Cap10(ushort fcalword)
        {
            return !GetWBit(fcalword, 10);
        }

        /// <summary>
        /// Front-end correction counts as enabled if any one of CF, Cel or C10 is enabled.
        /// </summary>
        private bool Cal_frontend(ushort fcalword)
        {
            return Cal_CapCF(fcalword) || Cal_capCel(fcalword) || Cal_Cap10(fcalword);
        }

        private bool Cal_HPF(ushort fcalword)
        {
            return !GetWBit(fcalword, 3);
        }

        /// <summary>
        /// Doubles a ushort v1 times and returns it as a double: v1 = 3 gives 8. The unchecked
        /// ushort wraps, so v1 = 16 or more gives 0.
        /// </summary>
        private double Gain_factor(byte v1)
        {
            ushort gfactor = 1;
            for (int i = 0; i < v1; i++)
                gfactor *= 2;

            return (gfactor);
        }
    }

}
