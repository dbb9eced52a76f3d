/*
 * Controls the fast-scan acquisition card through the native wrapper, using the waveform and
 * settings in processor.Config.FastScan. Initialize opens the device, uploads the DAC waveform,
 * and sets inputs, timing and sample duration. It then empties leftover buffers and arms the
 * device, setting Activated only once arming is confirmed. Callers then poll Busy and
 * DataAvailable and call GetData, which copies one buffer into a points-by-2-channels array and
 * releases it. Deinitialize unarms and closes the device and clears handle and flags. A zero
 * handle means no open device; the polling, abort, read and close calls check it.
 */
using NLog;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace DataServer
{
  internal class FastScanDriver
  {
    /// <summary>
    /// Set by Open through its out parameter and reset to zero by Deinitialize.
    /// </summary>
    private IntPtr handle;
    private readonly PacketProcessor processor;
    private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

		internal FastScanDriver(PacketProcessor processor)
    {
      handle = IntPtr.Zero;
      this.processor = processor;
    }

    internal bool Initialize()
    {
      bool b = Open();
      if (b)
      {
        b = SetDACData();
        if (b)
        {
          Gartenia.FastScanDll.FS_STATUS status;

          status = Gartenia.FastScanDll.Fastscan_SetIInputSettings(handle, 0);
          status = Gartenia.FastScanDll.Fastscan_SetEInputSettings(handle, 0);
          status = Gartenia.FastScanDll.Fastscan_SetDACFilter(handle, 1);

          AdjustTiming();

          uint t1 = 0;
          status = Gartenia.FastScanDll.Fastscan_GetMaxSampleLimit(handle, ref t1);
          // Sample duration is FReqDatasize: waveform points times scans for a cyclic scan, or the
          // undivided total for a transient.
          uint t0 = (uint)processor.Config.FastScan.FReqDatasize;
          status = Gartenia.FastScanDll.Fastscan_SetSampleDuration(handle, t0);
          // Buffers left from a previous run are drained before arming, so GetData reads only data
          // from this run.
          PurgeBuffers();

          bool armed = false;
          status = Gartenia.FastScanDll.Fastscan_Arm(handle);
          // IsArmed is asked only if Arm succeeded. Otherwise armed stays false and Initialize
          // returns false.
          if (status == Gartenia.FastScanDll.FS_STATUS.FS_OK)
            status = Gartenia.FastScanDll.Fastscan_IsArmed(handle, ref armed);

          if ((armed == true) && (status == Gartenia.FastScanDll.FS_STATUS.FS_OK))
          {
            processor.Config.FastScan.Activated = true;
          }
          else
          {
            b = false;
          }
        }
      }
      return b;
    }

    private void PurgeBuffers()
    {
      uint count = 0;
      var status = Gartenia.FastScanDll.Fastscan_GetDataBufferQueueCount(handle, ref count);
      if (status == Gartenia.FastScanDll.FS_STATUS.FS_OK)
      {
        // The count is taken once, so buffers arriving during the loop stay queued.
        for (int i = 0; i < count; i++)
        {
          IntPtr dataPointer;
          status = Gartenia.FastScanDll.Fastscan_GetNextDataBuffer(handle, out dataPointer);
          if (status == Gartenia.FastScanDll.FS_STATUS.FS_OK)
          {
            status = Gartenia.FastScanDll.Fastscan_ReleaseDataBuffer(dataPointer);
            if (status != Gartenia.FastScanDll.FS_STATUS.FS_OK)
            {
              logger.Error("Fastscan_ReleaseDataBuffer failed: {0}", status);
            }

          }
          else
          {
            logger.Error("Fastscan_GetNextDataBuffer failed: {0}", status);
          }
        }
      }
      else
      {
        logger.Error("Fastscan_GetDataBufferQueueCount failed: {0}", status);
      }
    }
    private void AdjustTiming()
    {
      double d2s, f;
      int i = 1;

      // Doubles the rate from 1/FInterval until it reaches 250 kHz, tracking the factor in i. E.g.
      // FInterval 0.0001 s gives 10 kHz, which doubles five times to 320 kHz, so i = 32 and f =
      // 320000 Hz. The DAC divisor becomes FDacDivA*i and the ADC divisor 1.
      d2s = 1 / processor.Config.FastScan.FInterval;
      while (d2s < 250000.0)
      {
        d2s = 2 * d2s;
        i *= 2;
      }

      f = (double)i / processor.Config.FastScan.FInterval;
      Gartenia.FastScanDll.Fastscan_SetDDSFrequency(handle, f);
      Gartenia.FastScanDll.Fastscan_SetDACDivisor(handle, (ushort)(processor.Config.FastScan.FDacDivA * i));
      Gartenia.FastScanDll.Fastscan_SetADCDivisor(handle, 1);
      Gartenia.FastScanDll.Fastscan_SetDACOffset(handle, 32768);

      // The doubling factor i is passed on. When it is above 1, average mode 5 is set with i-1 as
      // the first window parameter.
      SetSkipFactor(i);
    }
    private void SetSkipFactor(int F)
    {
      if (F > 1)
      {
        Gartenia.FastScanDll.Fastscan_SetAverageMode(handle, 5);
        Gartenia.FastScanDll.Fastscan_SetWindowModeParams(handle, (uint)(F - 1), 1);
      }
      else
        Gartenia.FastScanDll.Fastscan_SetAverageMode(handle, 1);
    }
    internal bool Deinitialize()
    {
      // Starts as an error so the result is false when no device was open.
      var status = Gartenia.FastScanDll.FS_STATUS.FS_OTHER_ERROR;
      try
      {
        if (handle != IntPtr.Zero)
        {
          status = Gartenia.FastScanDll.Fastscan_UnArm(handle);
          if (status != Gartenia.FastScanDll.FS_STATUS.FS_OK)
          {
            logger.Error("Fastscan_UnArm failed: {0}", status);
          }

          // The result reflects Close; an UnArm failure is only logged.
          status = Gartenia.FastScanDll.Fastscan_Close(handle);
          if (status != Gartenia.FastScanDll.FS_STATUS.FS_OK)
          {
            logger.Error("Fastscan_Close failed: {0}", status);
          }
        }
      }
      catch (Exception e)
      {
        logger.Error(e, "Exception in Deinitialize: ");
      }
      // Handle and flags are cleared even after an exception or a failed close.
      handle = IntPtr.Zero;
      processor.Config.FastScan.Sending = false;
      processor.Config.FastScan.Activated = false;
      return (status == Gartenia.FastScanDll.FS_STATUS.FS_OK);
    }
    internal bool Busy()
    {
      // With no open device this reports busy.
      bool busy = true;
      if (handle != System.IntPtr.Zero)
      {
        var status = Gartenia.FastScanDll.Fastscan_IsAcquiringData(handle, ref busy);
        if (status != Gartenia.FastScanDll.FS_STATUS.FS_OK)
        {
          logger.Error("Fastscan_IsAcquiringData failed: {0}", status);
        }
      }
      return busy;
    }
    internal bool DataAvailable()
    {
      uint s = 0;
      if (handle != IntPtr.Zero)
      {
        var status = Gartenia.FastScanDll.Fastscan_GetDataBufferQueueCount(handle, ref s);
        if (status != Gartenia.FastScanDll.FS_STATUS.FS_OK)
        {
          logger.Error("Fastscan_GetDataBufferQueueCount failed: {0}", status);
        }
      }
      // False when no device is open.
      return (s > 0);
    }
    internal bool Abort()
    {
      var status = Gartenia.FastScanDll.FS_STATUS.FS_OTHER_ERROR;
      if (handle != IntPtr.Zero)
      {
        status = Gartenia.FastScanDll.Fastscan_Abort(handle);
        if (status != Gartenia.FastScanDll.FS_STATUS.FS_OK)
        {
          logger.Error("Fastscan_Abort failed: {0}", status);
        }
      }
      return (status == Gartenia.FastScanDll.FS_STATUS.FS_OK);
    }
    /// <summary>
    /// Always returns true; a null data marks no buffer, a failed copy or a failed release.
    /// </summary>
    internal bool GetData(out ushort[,] data)
    {
      data = null;
      Gartenia.FastScanDll.FS_STATUS status;

      if (handle != IntPtr.Zero)
      {
        IntPtr dataPointer;
        status = Gartenia.FastScanDll.Fastscan_GetNextDataBuffer(handle, out dataPointer);
        if (status != Gartenia.FastScanDll.FS_STATUS.FS_OK)
        {
          logger.Error("Fastscan_GetNextDataBuffer failed: {0}", status);
        }
        else
        {
          IntPtr dataStart = Gartenia.FastScanDll.Fastscan_GetDataStart(dataPointer);
          IntPtr dataEnd = Gartenia.FastScanDll.Fastscan_GetDataEnd(dataPointer);

          // The pointer difference is in bytes. E.g. 4000 bytes give 1000 points per channel, np
          // 2000 16-bit samples and nps 4000 bytes for BlockCopy.
          int ptsPerChannel = (dataEnd.ToInt32() - dataStart.ToInt32()) / 4;// 2 channels, 2 bytes per sample, so divide by 4
          int np = ptsPerChannel * 2;
          int nps = np * 2;

          // Marks that data is flowing and resets the processor's point count.
          processor.Config.FastScan.Sending = true;
          processor.Config.pointcount = 0;

          try
          {
            var buf = new Int16[np];
            Marshal.Copy(dataStart, buf, 0, np);

            var uiBuf = new UInt16[np];
            // Reinterprets the signed samples bit for bit as unsigned ones.
            System.Buffer.BlockCopy(buf, 0, uiBuf, 0, nps);

            data = new UInt16[ptsPerChannel, 2];
            for (int i = 0; i < ptsPerChannel; i++)
            {
              int j = i * 2;
              // Samples are interleaved: even positions go to channel 0, odd positions to channel
              // 1.
              data[i, 0] = CalcTransferDataPoint1(uiBuf[j]);
              data[i, 1] = CalcTransferDataPoint2(uiBuf[j + 1]);
            }
          }
          catch (Exception e)
          {
            logger.Error(e, "Failed to copy data: ");
            data = null;
          }

          // The buffer is released even if the copy failed, and a failed release also discards the
          // data.
          status = Gartenia.FastScanDll.Fastscan_ReleaseDataBuffer(dataPointer);
          if (status != Gartenia.FastScanDll.FS_STATUS.FS_OK)
          {
            logger.Error("Fastscan_ReleaseDataBuffer failed: {0}", status);
            data = null;
          }

        }
      }
      return true;
    }
    /// <summary>
    /// Calls are removed in non-DEBUG builds. The method writes raw interleaved and converted
    /// values to two files in the working directory, overwriting them; rawData needs 2*np entries.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    void WriteFastScanDataToFile(ref ushort[] rawData, ref ushort[,] data, int np)
    {
      string filename1 = "FastScanRec.csv";
      string filename2 = "FastScanConv.csv";

      using (StreamWriter file = new StreamWriter(filename1))
      {
        using (StreamWriter file1 = new StreamWriter(filename2))
        {
          for (int i = 0; i < np; i++)
          {
            int j = i * 2;
            file.WriteLine((i + 1) + ";" + rawData[j] + ";" + rawData[j + 1]);
            file1.WriteLine((i + 1) + ";" + data[i, 0] + ";" + data[i, 1]);
          }
        }
      }
    }
    private bool Open()
    {
      Gartenia.FastScanDll.FS_STATUS status;
      uint s = 0;
      status = Gartenia.FastScanDll.Fastscan_GetDriverVersion(ref s);
      // The driver-version status is overwritten here. After a successful open, the result comes
      // from ResetDevice's status.
      status = Gartenia.FastScanDll.Fastscan_Open(0, out handle);
      if (status != Gartenia.FastScanDll.FS_STATUS.FS_OK)
      {
        logger.Error("Fastscan_Open failed: {0}", status);
      }
      else
      {
        uint firmware = 0;
        status = Gartenia.FastScanDll.Fastscan_GetFirmwareVersion(handle, ref firmware);
        status = Gartenia.FastScanDll.Fastscan_ClearLog(handle);
        status = Gartenia.FastScanDll.Fastscan_ResetDevice(handle);
      }
      return (status == Gartenia.FastScanDll.FS_STATUS.FS_OK);
    }

    private bool SetDACData()
    {
      var status = Gartenia.FastScanDll.FS_STATUS.FS_OTHER_ERROR;
      try
      {
        uint maxsamples = 0;
        status = Gartenia.FastScanDll.Fastscan_GetDACWaveformMaxLength(handle, ref maxsamples);
        // Rejects waveforms longer than the device allows before any upload.
        if (processor.Config.FastScan.Fnp_dac > maxsamples)
        {
          logger.Error("DAC wave is too large: {0} > {1}", processor.Config.FastScan.Fnp_dac, maxsamples);
          status = Gartenia.FastScanDll.FS_STATUS.FS_INVALID_ARGS;
        }
        else
        {
          var sdata = new short[processor.Config.FastScan.Fnp_dac];
          var bytesdata = sdata.Length * 2;
          // Copies the first Fnp_dac codes bit for bit into signed shorts. They then go into an
          // unmanaged buffer that is freed after the upload.
          System.Buffer.BlockCopy(processor.Config.FastScan.FDacData, 0, sdata, 0, bytesdata);

          IntPtr pData = Marshal.AllocHGlobal(bytesdata);
          Marshal.Copy(sdata, 0, pData, sdata.Length);

          status = Gartenia.FastScanDll.Fastscan_SetDACWaveformData(handle, (uint)processor.Config.FastScan.Fnp_dac, pData);
          if (status == Gartenia.FastScanDll.FS_STATUS.FS_OK)
          {
            // Sets the same 32768 offset as AdjustTiming, only after the upload succeeded.
            status = Gartenia.FastScanDll.Fastscan_SetDACOffset(handle, 32768);
            if (status != Gartenia.FastScanDll.FS_STATUS.FS_OK)
            {
              logger.Error("Fastscan_SetDACOffset failed: {0}", status);
            }
          }
          else
          {
            logger.Error("Fastscan_SetDACWaveformData failed: {0}", status);
          }

          Marshal.FreeHGlobal(pData);
        }
      }
      catch (Exception e)
      {
        logger.Error(e, "Exception in SetDacData: ");
      }
      return (status == Gartenia.FastScanDll.FS_STATUS.FS_OK);
    }

    private UInt16 CalcTransferDataPoint1(UInt16 value)
    {
      ushort v = value;
      // Flipping the top bit maps signed samples to offset form: raw 0 gives 32768 and raw 65535
      // (-1) gives 32767. Channel 1 is then mirrored, so raw 100 gives 32868 and finally 32667.
      if (v > 32767)
        v -= 32768;
      else
        v += 32768;
      return (UInt16)(65535 - v);
    }

    private UInt16 CalcTransferDataPoint2(UInt16 value)
    {
      ushort v = value;
      if (v > 32767)
        v -= 32768;
      else
        v += 32768;
      // Channel 2 keeps the shifted value without mirroring.
      return v;
    }
  }
}
