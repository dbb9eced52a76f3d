/*
 * Turns fast-scan settings into a waveform of 16-bit DAC codes in FDacData, where one code is
 * 0.125 mV and code 32768 is 0 V. The setters convert volts to codes and pick the mode as a side
 * effect: SetEEnd selects a linear sweep, SetVertex1 a cyclic scan and SetTransientLevels a
 * transient, so the last of these called wins. SetEStart must come before SetEEnd and the vertex
 * setters, because they subtract FE0. SetDacData then builds the waveform and sets Fnp_dac and
 * FReqDatasize for the driver.
 */
using Gartenia;
using NLog;
using System;
using System.Linq;

namespace DataServer
{
  internal class FastScanConfig
  {
    internal enum TFSmode { LSVscan = 0, CVscan, Transient };
    internal TFSmode FastScanMode
    {
      get;
      set;
    }
    internal int FDacDivA
    {
      get;
      set;
    }
    internal int FE_start
    {
      get;
      set;
    }
    internal int FE_end
    {
      get;
      set;
    }
    internal int FE_step
    {
      get;
      set;
    }
    internal double FsStep
    {
      // Step size in volts, e.g. FE_step 80 gives 0.01 V.
      get { return (double)(FE_step) * 0.000125; }
    }
    internal double FInterval
    {
      get;
      set;
    }
    internal int Fvtx1
    {
      get;
      set;
    }
    internal int Fvtx2
    {
      get;
      set;
    }
    internal int FNScans
    {
      get;
      set;
    }
    internal int Fnp_dac
    {
      get;
      private set;
    }
    internal int FReqDatasize
    {
      get;
      private set;
    }
    /// <summary>
    /// Holds at most 65536 points, so Fnp_dac must not exceed that.
    /// </summary>
    internal ushort[] FDacData = new ushort[dacmax];
    internal int FLevels
    {
      get;
      set;
    }
    /// <summary>
    /// One row per transient level, filled 1-based through SetTransientLevelPoint. Column 0 holds
    /// the level's point count and column 1 its DAC code.
    /// </summary>
    internal int[,] FlData = new int[256, 2];
    internal double FE0
    {
      get;
      set;
    }
    internal double Vtx1_
    {
      get;
      set;
    }
    internal double Vtx2_
    {
      get;
      set;
    }
    internal bool Activated
    {
      get;
      set;
    }
    internal bool Sending
    {
      get;
      set;
    }
    const int dacmax = 65536, maxadc = 16777216;
    static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

    internal FastScanConfig()
    {
      Activated = false;
      Sending = false;
    }
    internal int EToDAC(double v)
    {
      int f2DAC;
      // Maps -4.096..+4.096 V onto codes 0..65535 and clamps anything outside that range. For
      // example, 0 V gives 32768 and 1 V gives round(5.096/0.000125) = 40768.
      f2DAC = (int)Math.Round((v + 4.096) / 0.000125);
      if (f2DAC > 65535)
        f2DAC = 65535;
      if (f2DAC < 0)
        f2DAC = 0;
      return f2DAC;
    }
    internal int EStepToDAC(double v)
    {
      int f2DAC;

      // Converts a voltage difference to codes without offset or clamping, e.g. 0.2 V gives 1600.
      f2DAC = (int)Math.Round(v / 0.000125);
      return f2DAC;
    }
    internal void SetDacData(bool FastScanInvertSend)
    {
      switch (FastScanMode)
      {
        case TFSmode.CVscan:
          SetCV();
          break;
        case TFSmode.Transient:
          SetTransient();
          break;
        // LSVscan ends up here, so FDacData, Fnp_dac and FReqDatasize keep their earlier values.
        default:
          logger.Error("This mode is not supported: {0}", FastScanMode);
          break;
      }
      // Only the first Fnp_dac codes are reversed; the rest of the buffer is left as it is.
      if (FastScanInvertSend)
        Array.Reverse(FDacData, 0, Fnp_dac);
    }
    internal void SetInterval(double v)
    {
      FInterval = v;
    }
    internal void SetEStart(double v)
    {
      FE0 = v;
      // The start always sits at code 32768 whatever v is, and other potentials are stored
      // relative to FE0. E.g. FE0 0.2 V and a vertex at 0.5 V give 36768 - 1600 = 35168, which is
      // 2400 codes (0.3 V) above the start.
      FE_start = dacmax / 2;
    }
    internal void SetEEnd(double v)
    {
      FE_end = EToDAC(v);
      FE_end -= EStepToDAC(FE0);
      FastScanMode = TFSmode.LSVscan;
    }
    internal void SetVertex1(double v)
    {
      Fvtx1 = EToDAC(v);
      Fvtx1 -= EStepToDAC(FE0);
      FastScanMode = TFSmode.CVscan;
    }
    internal void SetVertex2(double v)
    {
      Fvtx2 = EToDAC(v);
      Fvtx2 -= EStepToDAC(FE0);
    }
    internal void SetEStep(double v)
    {
      FE_step = EStepToDAC(v);
    }
    internal void SetTransientLevels(int v)
    {
      FLevels = v;
      FastScanMode = TFSmode.Transient;
    }
    internal void SetTransientLevelPoint(int i, int ptype, double v)
    {
      if (ptype == 1)
      {
        // Index i is 1-based. ptype 1 stores a potential as a code; any other ptype stores the
        // rounded number in that column.
        FlData[i - 1, ptype] = EToDAC(v);
      }
      else
      {
        FlData[i - 1, ptype] = (int)Math.Round(v);
      }
      if ((i == 1) && (ptype == 1))
        FE0 = v;      //E1 is the E0, so need to set here
    }
    internal void SetNScans(int v)
    {
      FNScans = v;
    }
    private void SetCV()
    {
      int tp2, tp3;
      ushort DAC;
      int np1, np2, np3, i, istep;

      FDacDivA = 1;
      FE_step = Math.Abs(FE_step);

      if (Fvtx1 > Fvtx2)
      {
        // The vertex is snapped to a whole number of steps from the start, with integer division
        // before rounding. E.g. start 32768, vertices 35168 and 30768, step 80: tp2 35168, np1 31,
        // tp3 30768, np2 55, np3 24, 110 points in all.
        tp2 = (int)Math.Round(Math.Abs((Fvtx1 - FE_start) / FE_step) + 0.001) * FE_step + FE_start;
        np1 = (int)Math.Round(Math.Abs((double)((tp2 - FE_start) / FE_step))) + 1;
        tp3 = tp2 - ((int)Math.Round(Math.Abs((double)((tp2 - Fvtx2) / FE_step))) * FE_step);
        np2 = (int)Math.Round(Math.Abs((double)((tp2 - tp3) / FE_step)));
        np3 = (int)Math.Round(Math.Abs((double)((tp3 - FE_start) / FE_step))) - 1;
      }
      else
      {
        tp2 = (int)Math.Abs(Math.Round(Math.Abs((double)((Fvtx1 - FE_start) / FE_step)) + 0.001) * FE_step - FE_start);
        np1 = (int)Math.Round(Math.Abs((double)((tp2 - FE_start) / FE_step))) + 1;
        tp3 = tp2 + ((int)Math.Round(Math.Abs((double)((tp2 - Fvtx2) / FE_step))) * FE_step);
        np2 = (int)Math.Round(Math.Abs((double)((tp2 - tp3) / FE_step)));
        np3 = (int)Math.Round(Math.Abs((double)((tp3 - FE_start) / FE_step))) - 1;
      }
      this.SetVtx(tp2, tp3);

      DAC = (ushort)FE_start;
      i = 0;
      if (np1 > 0)
      {
        if (Fvtx1 < FE_start)
          istep = -FE_step;
        else
          istep = FE_step;
        FDacData[i] = DAC;
        i++;
        for (; i < np1; i++)
        {
          // Adding a negated step cast to ushort wraps modulo 65536, so it lowers DAC by the step.
          DAC += (ushort)istep;
          FDacData[i] = DAC;
        }
      }
      if (np2 > 0)
      {
        if (Fvtx2 < Fvtx1)
          istep = -FE_step;
        else
          istep = FE_step;
        DAC += (ushort)istep;
        FDacData[i] = DAC;
        i++;
        for (; i < (np1 + np2); i++)
        {
          DAC += (ushort)istep;
          FDacData[i] = DAC;
        }
      }
      if (np3 > 0)
      {
        if (FE_start < Fvtx2)
          istep = -FE_step;
        else
          istep = FE_step;
        DAC += (ushort)istep;
        FDacData[i] = DAC;
        i++;
        // Each pass may write two codes. The inner check stops at the segment end, so i still
        // finishes at np1+np2+np3.
        for (; i < (np1 + np2 + np3); i++)
        {
          DAC += (ushort)istep;
          FDacData[i] = DAC;
          if (i + 1 < (np1 + np2 + np3))
          {
            i++;
            DAC += (ushort)istep;
            FDacData[i] = DAC;
          }
        }
      }

      Fnp_dac = i;
      // Samples to acquire are one waveform per scan, e.g. 110 points × 3 scans = 330.
      FReqDatasize = Fnp_dac * FNScans;
    }
    private void SetTransient()
    {
      int il, idx, j;
      int tp1;
      tp1 = 0;
      for (il = 0; il < FLevels; il++)
      {
        tp1 = tp1 + FlData[il, 0];
      }
      if (tp1 > maxadc)
        tp1 = maxadc;
      FDacDivA = 1;
      j = tp1;
      // Halves the count until it fits the DAC buffer, doubling the divider each time: 200000
      // points give 50000 and FDacDivA 4. The cap of 256 matches the 16777216 maximum exactly.
      while (j > dacmax)
      {
        j = j / 2;
        FDacDivA = FDacDivA * 2;
      }
      if (FDacDivA > 256)
        FDacDivA = 256;
      idx = 0;
      for (il = 0; il < FLevels; il++)
      {
        // Each level is written count/FDacDivA times with integer division, so remainders are
        // dropped, while FReqDatasize keeps the undivided total.
        for (j = 0; j < (FlData[il, 0] / FDacDivA); j++)
        {
          FDacData[idx] = (ushort)FlData[il, 1];
          idx++;
        }
      }
      Fnp_dac = idx;
      FReqDatasize = tp1;
      FNScans = 1;
    }
    private void SetVtx(int Fvtx1_, int Fvtx2_)
    {
      // Converts codes back to volts and adds FE0: code 35168 gives 0.3 V, plus FE0 0.2 V makes
      // 0.5 V.
      Vtx1_ = DACToE(Fvtx1_) + FE0;
      Vtx2_ = DACToE(Fvtx2_) + FE0;
    }
    private double DACToE(int v1)
    {
      return (double)(v1) * 0.000125 - 4.096;
    }
  }
}
