/*
 * Applies complex corrections to impedance values split into real (Z1) and imaginary (Z2) parts,
 * using Method.CalibrationData, the device options, the booster type and the active range. It also
 * builds the Tsin/Tcos tables and uses them to pull frequency bins out of sampled FRA waveforms
 * for distortion and quality figures. Realtime FRA frames are turned into Rs/Cs results and queued
 * on IDFfra. InitFraTable must run before CalculateFraQuality or CalculateFRAKEY, because both
 * index Tsin and Tcos by sample position. Smaller helpers decode calibration blocks, little-endian
 * words and pulse-builder currents.
 */
using System;
using ThriftDataServer;
using NLog;

namespace DataServer
{
	partial class PacketProcessorConfig
	{
		/// <summary>
		/// Multiplies Z by 1/(1+jωCf), where Cf is Cfb scaled by range CR1. The booster exemption
		/// tests ActiveRecord.CR, not CR1. Example: if ωCf is 1, X1 is 2 and Z is multiplied by 0.5
		/// - 0.5j. A CR1 above 0x0B leaves Cf1 at 0, so the factor is exactly 1.
		/// </summary>
		private void Correct_for_CF(byte CR1, double freq1, ref double Z1, ref double Z2)
		{
			bool uit = true;
			// if extreme booster then no CF corrections should be done
			if ((BoostType == TBoosterType.Btp_9_LCM_PocketStat) || (BoostType == TBoosterType.Btp_4_LCMODULE))
			{
				// uit turns false only for the two booster types when the active range is 10, 11
				// or 12.
				uit = uit && (ActiveRecord.CR != 10);
				uit = uit && (ActiveRecord.CR != 11);
				uit = uit && (ActiveRecord.CR != 12);
			}
			if (uit)
			{
				var Cf1 = 0.0;
				switch (CR1)
				{
					case 0x00:
					case 0x01:
					case 0x02:
						Cf1 = 0;
						break;
					case 0x03:
						Cf1 = 100 * Method.CalibrationData.Cfb;
						break;
					case 0x04:
					case 0x05:
						Cf1 = 1000 * Method.CalibrationData.Cfb;
						break;
					case 0x06:
					case 0x07:
						Cf1 = 100000 * Method.CalibrationData.Cfb;
						break;
					case 0x08:
					case 0x09:
						Cf1 = 10000000 * Method.CalibrationData.Cfb;
						break;
					case 0x0A:
					case 0x0B:
						Cf1 = 1000000000 * Method.CalibrationData.Cfb;
						break;
				}
				// Without the Compactstat option, range 3 gets no capacitance correction.
				if ((DevOptions & DeviceOptions.B_Compactstat) == 0)
				{
					if (CR1 == 0x03)
					{
						Cf1 = 0;
					}
				}
				var X1 = 1 + Utils.Sqr(2 * Math.PI * freq1 * Cf1);
				var Tr = 1 / X1;
				var Ti = -2 * Math.PI * freq1 * Cf1 / X1;
				var tmp1 = Tr * Z1 - Ti * Z2;
				var tmp2 = Tr * Z2 + Ti * Z1;
				Z1 = tmp1;
				Z2 = tmp2;
			}
		}

		/// <summary>
		/// Subtracts the reactance 2πf·Ls_1 from the imaginary part. This happens only on devices
		/// without Compactstat and only for ranges 0 to 3.
		/// </summary>
		private void Correct_for_Ls(byte CR1, double freq1, ref double z1, ref double z2)
		{
			if ((DevOptions & DeviceOptions.B_Compactstat) != 0)
				return;
			if (CR1 > 3)
				return;
			z2 = z2 - 2 * Math.PI * freq1 * Method.CalibrationData.Ls_1;
		}

		/// <summary>
		/// Chooses one of three corrections. If any of the low three Calavail bits is set, the
		/// per-gain residual table is used. Otherwise, if LPF[1] differs from 100000, the LPF
		/// values are used as polynomial coefficients. Only when LPF[1] is 100000 are they treated
		/// as corner frequencies here, with config2 used directly as the index.
		/// </summary>
		private void Correct_for_LPF(byte Cpga, byte config2, double freq1, ref double Z1, ref double Z2)
		{
			if ((Method.CalibrationData.Calavail & 0x7) != 0)
			{
				Correct_for_Cresidual(Cpga, freq1, ref Z1, ref Z2);
				return;
			}
			if (Math.Abs(Method.CalibrationData.PGAx.LPF[1] - 100000.0) > 0.0001)
			{
				Correct_for_residual(freq1, ref Z1, ref Z2);
				return;
			}
			var theta = freq1 / Method.CalibrationData.PGAx.LPF[config2];
			var theta5 = freq1 / Method.CalibrationData.PGAy.LPF[config2];
			/* rcp multiply*/
			var Tr = (1 + theta * theta5) / (1 + Utils.Sqr(theta));
			var Ti = (theta5 - theta) / (1 + Utils.Sqr(theta));
			/* complex division */
			var tmp1 = Z1 * Tr - Z2 * Ti;
			var tmp2 = Z1 * Ti + Z2 * Tr;
			Z1 = tmp1;
			Z2 = tmp2;
		}

		/// <summary>
		/// Runs only when bit 0x10 of config2 is set. The factor is (θ5/θ)(1+jθ5)/(1+jθ).
		/// </summary>
		private void Correct_for_HPF(byte config2, double freq1, ref double Z1, ref double Z2)
		{
			double theta;
			double theta5;
			if ((config2 & 0x10) == 0)
			{
				return;
			}
			// With bit 0x08 set, both corners are 100, so θ equals θ5 and Tr works out to 1 with
			// Ti 0. Z is left unchanged.
			if ((config2 & 0x08) != 0)
			{
				theta = freq1 / 100;
				theta5 = freq1 / 100;
			}
			else
			{
				theta = freq1 / Method.CalibrationData.PGAx.HPF5;
				theta5 = freq1 / Method.CalibrationData.PGAy.HPF5;
			}
			/* rcp multiply*/
			var Tr = (1 + theta * theta5) / (1 + Utils.Sqr(theta));
			Tr = Tr * theta5 / theta;
			var Ti = (theta5 - theta) / (1 + Utils.Sqr(theta));
			Ti = Ti * theta5 / theta;
			/* complex division */
			var tmp1 = Z1 * Tr - Z2 * Ti;
			var tmp2 = Z1 * Ti + Z2 * Tr;
			Z1 = tmp1;
			Z2 = tmp2;
		}

		/// <summary>
		/// Divides Z by (1+jωc), where c is 1630·C10 and is ten times larger on odd ranges.
		/// Example: ωc = 1 gives X1 = 2, so Z is multiplied by 0.5 - 0.5j.
		/// </summary>
		private void Correct_for_C10(byte CR1, double freq1, ref double Z1, ref double Z2)
		{
			var c1 = 1630 * Method.CalibrationData.C10;
			if ((CR1 % 2) != 0)
				c1 *= 10;
			var X1 = 1 + Utils.Sqr(2 * Math.PI * freq1 * c1);
			var tmp1 = (Z1 + Z2 * 2 * Math.PI * freq1 * c1) / X1;
			var tmp2 = (Z2 - Z1 * 2 * Math.PI * freq1 * c1) / X1;
			Z1 = tmp1;
			Z2 = tmp2;
		}

		/// <summary>
		/// Multiplies Z by (1+jωcel), expanded directly as a complex product. cel is ten times
		/// larger with Compactstat.
		/// </summary>
		private void Correct_for_Cel(double freq1, ref double Z1, ref double Z2)
		{
			var cel = 1000 * Method.CalibrationData.Cel;
			if ((DevOptions & DeviceOptions.B_Compactstat) != 0)
			{
				cel *= 10;
			}
			var X1 = 2 * Math.PI * freq1 * cel;
			var tmp1 = Z1 - X1 * Z2;
			var tmp2 = Z2 + Z1 * X1;
			Z1 = tmp1;
			Z2 = tmp2;
		}

		/// <summary>
		/// Inverts Z to an admittance, subtracts ωCp from its imaginary part, and inverts back,
		/// which removes a parallel capacitance. Z equal to zero yields NaN or infinity. The
		/// booster exemption is the same as in Correct_for_CF.
		/// </summary>
		private void Correct_for_Cp(double freq1, ref double Z1, ref double Z2)
		{
			bool uit = true;
			// if extreme booster then no Cp corrections should be done
			if ((BoostType == TBoosterType.Btp_9_LCM_PocketStat) || (BoostType == TBoosterType.Btp_4_LCMODULE))
			{
				uit = uit && (ActiveRecord.CR != 10);
				uit = uit && (ActiveRecord.CR != 11);
				uit = uit && (ActiveRecord.CR != 12);
			}
			if (uit)
			{
				var Y2 = Z1 / (Utils.Sqr(Z1) + Utils.Sqr(Z2));
				var tmp2 = -Z2 / (Utils.Sqr(Z1) + Utils.Sqr(Z2));
				var omega = 2 * Math.PI * freq1 * Method.CalibrationData.Cp;
				tmp2 = tmp2 - omega;
				Z1 = Y2 / (Utils.Sqr(Y2) + Utils.Sqr(tmp2));
				Z2 = -tmp2 / (Utils.Sqr(Y2) + Utils.Sqr(tmp2));
			}
		}

		/// <summary>
		/// A value of 100000 in LPF[1] marks corner-frequency mode, and in that case nothing is
		/// done here. Otherwise T1 + jT2 = 1 + Σ LPFx[i]·f^(i+1) + jΣ LPFy[i]·f^(i+1), and Z is
		/// divided by it. Five entries are needed in each list.
		/// </summary>
		private void Correct_for_residual(double freq1, ref double Z1, ref double Z2)
		{
			if (Math.Abs(Method.CalibrationData.PGAx.LPF[1] - 100000.0) < 0.0001)
			{
				return;
			}

			var T1 = 1.0;
			var T2 = 0.0;
			var w1 = 1.0;

			for (int i = 0; i < 5; i++)
			{
				w1 *= freq1;
				T1 += Method.CalibrationData.PGAx.LPF[i] * w1;
				T2 += Method.CalibrationData.PGAy.LPF[i] * w1;
			}
			// tmp1 is the imaginary part of Z/T. The real part is then solved from Z1 = W1·T1 -
			// W2·T2, so T1 must not be zero.
			var tmp1 = (Z2 * T1 - T2 * Z1) / (Utils.Sqr(T1) + Utils.Sqr(T2));
			var tmp2 = (Z1 + T2 * tmp1) / T1;
			Z2 = tmp1;
			Z1 = tmp2;
		}

		/// <summary>
		/// The low two Calavail bits limit which residual tables may be used. With 0, nothing is
		/// corrected, so a Calavail whose only low bit is bit 2 leads Correct_for_LPF to make no
		/// change at all. With 1, table 0 is always used. With 2, only conf 3 keeps its own table.
		/// With 3, conf 0 to 3 keep theirs.
		/// </summary>
		private void Correct_for_Cresidual(ushort conf, double freq1, ref double Z1, ref double Z2)
		{
			ushort cresidual = (ushort)(conf & 0x7);

			var calav = Method.CalibrationData.Calavail & 0x3;
			switch (calav)
			{
				case 0:
					return;
				case 1:
					cresidual = 0;
					break;
				case 2:
					if (cresidual != 3)
						cresidual = 0;
					break;
				case 3:
					if (cresidual > 3)
						cresidual = 0;
					break;
			}
			byte sel;
			// Maps the gain code to a table slot: 1 goes to 2, 2 goes to 3, and 3 goes to 1.
			switch (cresidual)
			{
				case 0:
					sel = 0;
					break;
				case 1:
					sel = 2;
					break;
				case 2:
					sel = 3;
					break;
				case 3:
					sel = 1;
					break;
				case 4:
					sel = 4;
					break;
				default:
					sel = 0;
					break;
			}
			var T1a = 1.0;
			var T2a = 0.0;
			var wa = 1.0;

			for (int i = 0; i < 5; i++)
			{
				wa *= freq1;
				T1a += Method.CalibrationData.PGAresiduals[sel].Row[0].Column[i] * wa;
				T2a += Method.CalibrationData.PGAresiduals[sel].Row[1].Column[i] * wa;
			}
			var tmp1 = (Z2 * T1a - T2a * Z1) / (Utils.Sqr(T1a) + Utils.Sqr(T2a));
			var tmp2 = (Z1 + T2a * tmp1) / T1a;
			Z2 = tmp1;
			Z1 = tmp2;
		}

		/// <summary>
		/// Ranges 0 to 7 only. Bits 8 to 15 of Calavail form a per-range mask, tested against the
		/// bit that SetBit puts in for CR1. The result is true only when the correction is applied.
		/// </summary>
		private bool Correct_for_frontend(byte CR1, double freq1, ref double Z1, ref double Z2)
		{
			bool usedCF = false;
			var CRx = CR1;
			if (CR1 > 7)
				return usedCF;
			var option = (byte)(Method.CalibrationData.Calavail >> 8);
			byte option2 = 0;
			SetBit(ref option2, (byte)CR1, true);
			if ((option2 & option) == 0)
				return usedCF;
			usedCF = true;
			var T1 = 1.0;
			var T2 = 0.0;
			var w1 = 1.0;

			// The real part gets the even powers c0·f² + c1·f⁴, and the imaginary part gets d0·f +
			// d1·f². Z is then divided by T in the same way as in Correct_for_residual.
			for (int i = 0; i < 2; i++)
			{
				w1 *= freq1;
				T1 += Method.CalibrationData.CR_Cf[CRx].Row[0].Column[i] * w1 * w1;
				T2 += Method.CalibrationData.CR_Cf[CRx].Row[1].Column[i] * w1;
			}
			var tmp1 = (Z2 * T1 - T2 * Z1) / (Utils.Sqr(T1) + Utils.Sqr(T2));
			var tmp2 = (Z1 + T2 * tmp1) / T1;
			Z2 = tmp1;
			Z1 = tmp2;
			return usedCF;
		}

		/// <summary>
		/// Sets or clears bit p1 by way of the bset/bclr masks. The new value is stored in b1 and
		/// also returned.
		/// </summary>
		private byte SetBit(ref byte b1, byte p1, bool v1)
		{
			if (v1)
				b1 = (byte)(b1 | bset[p1]);
			else
				b1 = (byte)(b1 & bclr[p1]);
			return b1;
		}

		/// <summary>
		/// Returns the angle in degrees of z1 + j·z2 in the range -180 to 180. Note that the
		/// imaginary part is the first argument. Example: z1 = -1 and z2 = 1 give an atan magnitude
		/// of 45, which becomes 135. z1 = 0 with z2 &lt; 0 still returns 90.
		/// </summary>
		private double Calc_phase(double z2, double z1)
		{
			var Ph = 0.0;
			if (Math.Abs(z1) < 1e-20)
			{
				Ph = 90;
			}
			else
			{
				Ph = Math.Abs(Math.Atan(z2 / z1) * 180f / Math.PI);
			}
			if ((z1 > 0d) && (z2 < 0))
			{
				Ph = -Ph;
			}
			if ((z1 < 0d) && (z2 > 0d))
			{
				Ph = 180 - Ph;
			}
			if ((z1 < 0d) && (z2 < 0))
			{
				Ph = -180 + Ph;
			}
			return Ph;
		}

		/// <summary>
		/// Builds one full sine and cosine period over noFraItems points. Math.Sin(π) and
		/// Math.Cos(π/2) return tiny nonzero values, so those points are forced to exact zero.
		/// Example: with 32 points, indices 16, 8 and 24 are zeroed. noFraItems must be positive.
		/// </summary>
		private void InitFraTable(int noFraItems)
		{
			Tsin = new double[noFraItems];
			Tcos = new double[noFraItems];
			var Ts = 2 * Math.PI / noFraItems;
			for (int i = 0; i < noFraItems; i++)
			{
				Tsin[i] = Math.Sin(i * Ts);
				Tcos[i] = Math.Cos(i * Ts);
			}
			Tsin[noFraItems / 2] = 0.0;
			Tcos[noFraItems / 4] = 0.0;
			Tcos[noFraItems - noFraItems / 4] = 0.0;
		}

		/// <summary>
		/// Correlates row pField+1 with bins 1 to 5 by stepping the table index by i·k modulo
		/// numpoints. F3/I3 hold bin 2, F5/I5 bin 3, F7/I7 bin 4, and F9/I9 bin 5. The tables need
		/// at least numpoints entries.
		/// </summary>
		private void CalculateFraQuality(byte pField, int numpoints, out double TLE, out double THD, out double corrZ1, out double corrZ2)
		{
			double Fc = 0;
			double Ic = 0;
			double F3 = 0;
			double I3 = 0;
			double F5 = 0;
			double I5 = 0;
			double F7 = 0;
			double I7 = 0;
			double F9 = 0;
			double I9 = 0;
			TLE = 0;
			THD = 0;
			corrZ1 = 0;
			corrZ2 = 0;

			for (int i = 0; i < numpoints; i++)
			{
				var temp = ActiveFraData.fra_osc_data[pField + 1, i];
				Ic = Ic + Tsin[i % numpoints] * temp;
				F3 = F3 + Tsin[(i * 2) % numpoints] * temp;
				F5 = F5 + Tsin[(i * 3) % numpoints] * temp;
				F7 = F7 + Tsin[(i * 4) % numpoints] * temp;
				F9 = F9 + Tsin[(i * 5) % numpoints] * temp;
				Fc = Fc + Tcos[i % numpoints] * temp;
				I3 = I3 + Tcos[(i * 2) % numpoints] * temp;
				I5 = I5 + Tcos[(i * 3) % numpoints] * temp;
				I7 = I7 + Tcos[(i * 4) % numpoints] * temp;
				I9 = I9 + Tcos[(i * 5) % numpoints] * temp;
			}
			double HD1 = 0, HD2 = 0, HD3 = 0;
			HD1 = Utils.Sqr(F3);
			HD1 = HD1 + Utils.Sqr(F5);
			HD1 = HD1 + Utils.Sqr(F7);
			HD1 = HD1 + Utils.Sqr(F9);
			HD2 = Utils.Sqr(I3);
			HD2 = HD2 + Utils.Sqr(I5);
			HD2 = HD2 + Utils.Sqr(I7);
			HD2 = HD2 + Utils.Sqr(I9);
			HD3 = Utils.Sqr(Fc);
			HD3 = HD3 + Utils.Sqr(Ic);
			// THD is 100·sqrt(power in bins 2–5 / power in bin 1). A zero fundamental gives
			// infinity or NaN.
			THD = Math.Sqrt((HD1 + HD2) / HD3);
			THD = THD * 100;

			/* TLE calc */
			HD1 = (0);
			HD2 = (0);
			HD3 = (0);

			HD1 = HD1 + Utils.Sqr(Ic);
			HD1 = HD1 + Utils.Sqr(Fc);
			HD1 = Math.Sqrt(HD1);
			HD2 = HD2 + Utils.Sqr(F5);
			HD2 = HD2 + Utils.Sqr(I5);
			HD2 = Math.Sqrt(HD2);
			HD3 = HD3 + Utils.Sqr(F9);
			HD3 = HD3 + Utils.Sqr(I9);
			HD3 = Math.Sqrt(HD3);
			// Example: bin magnitudes of 10, 1 and 0 for bins 1, 3 and 5 give (3·1)/(10+3) ≈
			// 23.1%.
			TLE = (3 * HD2 + 5 * HD3) / (HD1 + 3 * HD2 + 5 * HD3);
			TLE = TLE * 100;

			HD1 = (0);
			HD2 = (0);
			HD1 = HD1 + Ic;
			HD1 = HD1 + 3 * F5;
			HD1 = HD1 + 5 * F9;
			HD2 = HD2 + Fc;
			HD2 = HD2 + 3 * I5;
			HD2 = HD2 + 5 * I9;
			// corrZ1 + j·corrZ2 is (Ic + jFc) divided by the weighted sum (Ic + 3F5 + 5F9) + j(Fc
			// + 3I5 + 5I9).
			corrZ1 = Ic * HD1 + Fc * HD2;
			corrZ1 = corrZ1 / (Utils.Sqr(HD1) + Utils.Sqr(HD2));
			corrZ2 = (Fc * HD1 - Ic * HD2);
			corrZ2 = corrZ2 / (Utils.Sqr(HD1) + Utils.Sqr(HD2));
		}

		/// <summary>
		/// Reads column p1 of ActiveFraRecord.fradata. Bin 1 uses Tsin[i] without a modulo, so the
		/// table must have numpoints entries. The mean divisor 32 and the variance divisor 16 are
		/// fixed, so the figures assume 32 samples.
		/// </summary>
		private void CalculateFRAKEY(byte p1, int numpoints, out double fsum, out double ohr)
		{
			double Fc = 0;
			double Ic = 0;
			double F3 = 0;
			double I3 = 0;
			double F5 = 0;
			double I5 = 0;
			double sum = 0;

			for (int i = 0; i < numpoints; i++)
			{

				sum = sum + ActiveFraRecord.fradata[i, p1];
				Ic = Ic + Tsin[i] * ActiveFraRecord.fradata[i, p1];
				Fc = Fc + Tcos[i] * ActiveFraRecord.fradata[i, p1];
				F3 = F3 + Tsin[(i * 2) % numpoints] * ActiveFraRecord.fradata[i, p1];
				I3 = I3 + Tcos[(i * 2) % numpoints] * ActiveFraRecord.fradata[i, p1];
				F5 = F5 + Tsin[(i * 3) % numpoints] * ActiveFraRecord.fradata[i, p1];
				I5 = I5 + Tcos[(i * 3) % numpoints] * ActiveFraRecord.fradata[i, p1];
			}
			try
			{
				fsum = 0;
				for (int i = 0; i < numpoints; i++)
				{
					fsum = fsum + Utils.Sqr(ActiveFraRecord.fradata[i, p1] - (sum / 32.0));
				}
				var s1 = Math.Sqrt(fsum / 16);
				if (s1 < 1E-16)
					s1 = 1E-16;
				// For a pure sine of amplitude A over 32 samples, the combined bin term is A and
				// s1 is sqrt(16A²/16) = A, so fsum comes out as 1.
				fsum = 2.0 * Math.Sqrt(Utils.Sqr(Ic / numpoints) + Utils.Sqr(Fc / numpoints) + Utils.Sqr(F3 / numpoints) + Utils.Sqr(I3 / numpoints)) / s1;
			}
			catch
			{
				fsum = 0;
			}
			try
			{
				var dd = Utils.Sqr(Ic) + Utils.Sqr(Fc);
				if (dd < 1E-10)
					dd = 1E-10;
				// ohr is the ratio of the bin 3 magnitude to the bin 1 magnitude. The bin 1 power
				// is clamped to at least 1e-10.
				ohr = Math.Sqrt(Utils.Sqr(F5) + Utils.Sqr(I5)) / Math.Sqrt(dd);
			}
			catch
			{
				ohr = 0;
			}
		}

		/// <summary>
		/// Reads a little-endian 16-bit word at cp and advances cp by 2.
		/// </summary>
		private ushort GetWord(ref byte[] data, ref ushort cp)
		{
			byte d = data[cp];
			byte c = data[(cp + 1)];
			cp += 2;
			return (ushort)(d + 256 * c);
		}

		/// <summary>
		/// Needs at least 8 values. F2 is the real part of (C2+jD2)/(A2+jB2), and G2 is the
		/// negative of its imaginary part. DataX and DataY are the means of the even-indexed and
		/// odd-indexed samples.
		/// </summary>
		internal void ProcessRealtimeFraFrame(ref ushort[] ActiveRtFraRecord)
		{
			// make output record.
			// x value for frequency
			// y
			// Rs
			// Cs
			double A2 = ActiveRtFraRecord[0] - ActiveRtFraRecord[4];
			double B2 = ActiveRtFraRecord[2] - ActiveRtFraRecord[6];
			double C2 = ActiveRtFraRecord[1] - ActiveRtFraRecord[5];
			double D2 = ActiveRtFraRecord[3] - ActiveRtFraRecord[7];
			var E2 = Utils.Sqr(A2) + Utils.Sqr(B2);
			if (Math.Abs(E2) < 1E-10)
				E2 = 1E-10;
			var F2 = (C2 * A2 + D2 * B2) / E2;
			var G2 = (C2 * B2 - D2 * A2) / E2;
			var H2 = (ActiveRtFraRecord[0] + ActiveRtFraRecord[2] + ActiveRtFraRecord[4] + ActiveRtFraRecord[6]) / 4.0;
			var I2 = (ActiveRtFraRecord[1] + ActiveRtFraRecord[3] + ActiveRtFraRecord[5] + ActiveRtFraRecord[7]) / 4.0;
			ActiveRecord.DataX = (ushort)Math.Round(H2);
			ActiveRecord.DataY = (ushort)Math.Round(I2);
			F2 = F2 * Zfactor();
			G2 = G2 * Zfactor();
			InductiveCorrection(ref G2);
			// Cs = -1/(2π·X·G2). Example: G2 = -1000 at X = 1 gives about 1.59e-4. E2 is clamped
			// away from zero.
			E2 = G2 * 2 * Math.PI * RsCsGroup.X;
			if (Math.Abs(E2) < 1E-10)
				E2 = 1E-10;
			RsCsGroup.Z2 = G2;
			RsCsGroup.Frequency = RsCsGroup.X;
			RsCsGroup.Cs = -1 / E2;
			RsCsGroup.Rs = F2;
			RsCsGroup.ScanMode=false;
			RsCsGroup.Available = true;
			PacketProcessorData.ResultFraRecord t = new PacketProcessorData.ResultFraRecord();
			t.fra_osc_data = new double[3, 32];
			// The Cr slot is set to -999, and the Rs and Cs values go into the Z1 and Z2 slots.
			t.fra_osc_data[0, PacketProcessorData.fi1_Cr] = -999.0;
			t.fra_osc_data[0, PacketProcessorData.fi1_Freq] = (double)RsCsGroup.X;
			t.fra_osc_data[0, PacketProcessorData.fi1_Z1] = RsCsGroup.Rs;
			t.fra_osc_data[0, PacketProcessorData.fi1_Z2] = RsCsGroup.Cs;
			t.np = 0;
			IDFfra.IDFFraData.Add(t);
			IDFfra.HasData = true;
		}

		/// <summary>
		/// Multiplies GetE and Calc_E for an input of 1.0, then divides by GetI at the active range
		/// and gain.
		/// </summary>
		private double Zfactor()
		{
			return 1.0 / GetI(1.0, ActiveRecord.CR, ActiveRecord.GainX) * (GetE(1.0, 0) * Calc_E(1.0, FErange));
		}

		/// <summary>
		/// Converts w1 with the current DAC formula when FGstat is set and with the potential
		/// formula otherwise. It also resets the per-step counters.
		/// </summary>
		internal double NextPot(int w1)
		{
			if (FGstat)
			{
				FE_Curr = Calc_pDacI((ushort)w1);
			}
			else
			{
				FE_Curr = Calc_pDacE((ushort)w1);
			}
			FPreCnt = 0;
			pointcount = 0;
			XYZcount = 0;
			Fracount = 0;
			IDFprogress.MeasValue = FE_Curr;
			return this.FE_Curr;
		}

		/// <summary>
		/// StartTimeUtc must be in UTC, because it is compared with DateTime.UtcNow.
		/// </summary>
		private double NumberOfSecondsSince(DateTime StartTimeUtc)
		{
			return (DateTime.UtcNow - StartTimeUtc).TotalSeconds;
		}

		private void ProcessPbuilder_data(byte cr1, ushort d1, ushort d2, ushort d3, ushort d4, ushort d5, ushort d6, ref double II, ref double I2)
		{
			var HPF100 = 0.0D;
			// HPF100 is used as an offset only when it is below 1.0. Otherwise the offset is 0.
			if (Method.CalibrationData.PGAx.HPF100 < 1.0D)
				HPF100 = Method.CalibrationData.PGAx.HPF100;
			var idata = new double[6];
			idata[0] = Icalc1(d1, HPF100, cr1);
			idata[1] = Icalc1(d2, HPF100, cr1);
			idata[2] = Icalc1(d3, HPF100, cr1);
			idata[3] = Icalc1(d4, HPF100, cr1);
			idata[4] = Icalc1(d5, HPF100, cr1);
			idata[5] = Icalc1(d6, HPF100, cr1);
			II = Pbuilder_result(idata);
			// II is the pulse-definition combination of the six currents, and I2 is the first
			// current.
			I2 = idata[0];
		}

		private double Icalc1(ushort Icode, double cx, byte cr1)
		{
			// Removes the ADC offset and gain, then the offset cx and the range offset. The result
			// is scaled to range CR1's full value and divided by that range's gain. cr1 indexes
			// both CR arrays.
			var r = ((Icode - Method.CalibrationData.PGAx.ADCoffset) * Method.CalibrationData.PGAx.ADCgain - cx - Method.CalibrationData.CR_offset[cr1]);
			return r * CRCodeToValue(cr1) / Method.CalibrationData.CR_gain[cr1];
		}

		private double Pbuilder_result(double[] d)
		{
			double R = 0;
			if (Method.Parameters.ContainsKey("PulseDefinition"))
			{
				// Uses Nlevels+1 levels. When called from ProcessPbuilder_data, d holds six
				// values, so Nlevels must be at most 5.
				var numValues = GetIntParam("PulseDefinition.Nlevels") + 1; // 0 based
				for (int i = 0; i < numValues; i++)
				{
					int xdata = GetIntParam($"PulseDefinition.Xdata{i}");

					// Codes 0 and 1 add or subtract a level, and codes 3 and 4 do so at half
					// weight. Any other code, 2 included, is logged and skipped. Without a
					// PulseDefinition, the result is 0.
					switch (xdata)
					{
						case 0:
							R += d[i];
							break;
						case 1:
							R -= d[i];
							break;
						case 3:
							R += d[i] / 2.0;
							break;
						case 4:
							R -= d[i] / 2.0;
							break;
						default:
							logger.Error("Unhandled xdata value: {0}", xdata);
							break;
					}
				}
			}
			return R;
		}

		/// <summary>
		/// Fields are read in a fixed order, and the helpers advance offset as they go, so the
		/// order must match the incoming layout. On an exception, the error is logged and a partly
		/// filled record is returned.
		/// </summary>
		private RPGAdata ProcessRPGAdata(ref byte[] data, ref int offset)
		{
			var rpga = new RPGAdata();
			try
			{
				rpga.BiasDAC = Utils.ToShort(ref data, ref offset);
				rpga.ADCoffset = Utils.Float6toDouble(ref data, ref offset, true);
				rpga.ADCgain = Utils.Float6toDouble(ref data, ref offset, true);
				rpga.PGAgain = Utils.ToListOfDoubles(ref data, 14, ref offset);
				rpga.HADCoffset = Utils.Float6toDouble(ref data, ref offset, true);
				rpga.HADCgain = Utils.Float6toDouble(ref data, ref offset, true);
				rpga.ShortedGain = Utils.Float6toDouble(ref data, ref offset, true);
				rpga.HPF100 = Utils.Float6toDouble(ref data, ref offset, true);
				rpga.HPF5 = Utils.Float6toDouble(ref data, ref offset, true);
				rpga.LPF = Utils.ToListOfDoubles(ref data, 5, ref offset);
				rpga.LdacLpf = Utils.Float6toDouble(ref data, ref offset, true);
			}
			catch (Exception e)
			{
				logger.Error(e, "Exception in ProcessRPGAdata:");
			}
			return rpga;
		}

		private void SetDWordData()
		{
			// Takes X and Y from the high-resolution getters, unlike the word and float variants
			// below.
			ActiveData.X = GetDataX_h();
			ActiveData.Y = GetDataY_h();
		}

		private void SetWordData()
		{
			ActiveData.X = ActiveRecord.DataX;
			ActiveData.Y = ActiveRecord.DataY;
		}

		private void SetFloatWordData()
		{
			ActiveData.X = ActiveFloatRecord.DataX;
			ActiveData.Y = ActiveFloatRecord.DataY;
		}


	}
}
