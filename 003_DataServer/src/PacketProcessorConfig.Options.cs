using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NLog;
using ThriftDataServer;

namespace DataServer
{
    partial class PacketProcessorConfig
    {

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        // E-chem servers rely strongly on informationf from the devrecord.
        // For enabling a service, one may rely on simple devrecord entries.
        // However, sometimes it is not so simple. Therefore, some services require a more detailed device description
        // that can be provided by this enum. This enum decodes and combines information derived
        // from the device record, Vid-Pid device identification code and serial numbers.

        [Flags]
        internal enum DeviceOptions : long
        {
            B_20V = 0x01L,
            B_8MHz = 0x02L,//Usbrs
            B_Bistat = 0x04L,
            B_Compactstat = 0x08L,//Usblc
            B_Coulometer = 0x10L,
            B_Dmodule = 0x20L,
            B_FRA = 0x40L,//Usbfra
            B_Hisens = 0x80L,//Usbhs
            B_ics50 = 0x100L,//Usbibs
            B_ics60 = 0x200L,
            B_isp41 = 0x400L,//embedded usb pstat is typically "flaky"
            B_PocketStat = 0x800L,//usblc 8V version
            B_Linscan = 0x1000L,//usb?
            B_Multistat = 0x2000L,//devopt_basic, use with pip
            B_Octo30 = 0x4000L,
            B_PIP = 0x8000L,//pstat with exchangeable plug & play module
            B_VertexC = 0x10000L,//retired 500 mA PIP attached to a Vertex mainboards. Select the device by i_power subsystem
            B_Vertex = 0x20000L,//Vertex USB device and PIP
            B_Vertex100mA = 0x40000L,//Vertex 100 mA
            B_Vertex10A = 0x80000L,
            B_Vertex20V = 0x100000L,//!Atmel Vertex 20V8mA booster PIP
            B_Vertex5A = 0x200000L,//Vertex usb 5 A booster or PIP
            B_VertexIO = 0x400000L,//Vertex digital I/0
            B_VertexOne = 0x800000L,//Vertex One USB or PIP
            B_XR = 0x1000000L,//xrusb booster or xr pip
            B_XRE = 0x2000000L,//EXR booster
            B_XRE45 = 0x4000000L,//45V EXR booster
            B_hADC = 0x8000000L,//high accuracy time resolution 1 us
            B_hDAC = 0x10000000L,
            B_Octo200 = 0x20000000L,
            B_Smod10A = 0x40000000L,
            B_Smod10V5A = 0x80000000L,
            B_Smod20V2_5A = 0x100000000L,//weaker booster PIP
            B_Smod30V = 0x200000000L,
            B_Octo5000 = 0x400000000L,//octobase5000 Ethernet unit
            B_quickscan = 0x1000000000L,//fast scanning electrodeless polarization there are 2 modes not all devices may be able to do it
            B_DModPip = 0x2000000000L,
            B_QModule = 0x4000000000L,
            B_VtxOneAtmel = 0x20000000000L,
            B_XP20 = 0x40000000000L,
            B_XP40 = 0x80000000000L,
            B_PocketStatPIP = 0x100000000000L,
            B_PipAtmelBasic = 0x200000000000L,//[ICStest] first gen Atmel
            B_PipAtmelHR = 0x400000000000L,//[ICStest] USB version pip1
            B_ApplyRealValues = 0x800000000000L,//Use real values instead of DAC bytes
            B_Smod25A = 0x1000000000000L
        }

        [Flags]
        internal enum DCOptions : ushort
        {
            Env60hz = 0x01,
            EnvAudioOff = 0x02,
            EnvEdoubler = 0x08,
            EnvCompactStatPlus = 0x10,
            EnvACinput = 0x20,
            EnvXR20V = 0x40,
            EnvBooster = 0x80,
            EnvBoosterKind = 0x100,
            EnvWE32 = 0x200,
            EnvType2 = 0x400,
            EnvCompact8V = 0x800,
            EnvE50 = 0x1000,
            EnvFastScan = 0x2000,
            EnvBoosterType2 = 0x4000,
            CompactStatPlus2 = EnvCompactStatPlus | EnvType2,
            EnvBooster2 = EnvBooster | EnvBoosterType2
        }

        private enum EscanType
        {
            no_sc,
            lsv_sc,
            cv_sc,
            time_sc,
            RsCs_sc
        }

        internal enum MeasurementType
        {
            EI_scan,
            IE_scan,
            It_scan,
            Et_scan,
            dtdE_scan,
            FRA_scan,
            RsCst_scan,
            IEt_scan,
            Rpt_scan
        }

        internal struct Rscanproperties
        {
            internal MeasurementType meas_mode;
            internal Boolean BiStat_applied;
            internal double interval_time;
        }

        private static readonly double maxfreq_calib = 3e6; // max frequency for left-right shift compensation fitting
        internal enum TBoosterType
        {
            Btp_0_None,
            Btp_1_1A100V,
            Btp_2_10A10V,
            Btp_3_5A20V,
            Btp_4_LCMODULE,
            Btp_5_40A10V,
            Btp_6_100A,
            Btp_7_MC16A,
            Btp_8_CeLink,
            Btp_9_LCM_PocketStat,
            Btp_10_IviCycleBooster,
            Btp_11_400V
        };
        private enum TPipVertexType { Pvt_One, Pvt_C };

        #region PacketProcessor
        private static readonly double[] multifreqfactors = { 9, 7, 5, 3, 1 };

        private static readonly ushort[] bset = { 0x01, 0x02, 0x04, 0x08, 0x10, 0x20, 0x40, 0x80,
                                                    0x100, 0x200, 0x400, 0x800, 0x1000, 0x2000, 0x4000, 0x8000};

        private static readonly byte[] bclr = { 0xFE, 0xFD, 0xFB, 0xF7, 0xEF, 0xDF, 0xBF, 0x7F };
        #endregion
        #region PacketProcessorCommon

        //dc potential range strings for various hardware

        private static readonly ReadOnlyCollection<string> p_8Vpotentialrangestrings = new ReadOnlyCollection<string>
        (new List<string> { "8V", "2V", "800mV", "200mV", "80mV", "20mv", "8mV", "2mV" });

        private static readonly ReadOnlyCollection<string> p_potentialrangestrings = new ReadOnlyCollection<string>
        (new List<string> { "10V", "4V", "1V", "400mV", "100mV", "40mV", "10mV", "4mV", "1mV" });

        private static readonly ReadOnlyCollection<string> p_hipotentialrangestrings = new ReadOnlyCollection<string>
        (new List<string> { "20V", "8V", "2V", "800mV", "200mV", "80mv", "20mV", "8mV", "2mV" });

        private static readonly ReadOnlyCollection<string> p_xrepotentialrangestrings = new ReadOnlyCollection<string>
        (new List<string> { "50V", "20V", "5V", "2V", "500mV", "200mv", "50mV", "20mV", "5mV" });

        private static readonly ReadOnlyCollection<string> p_100Vpotentialrangestrings = new ReadOnlyCollection<string>
        (new List<string> { "100V", "40V", "10V", "4V", "1V", "400mv", "100mV", "40mV", "10mV" });

        private static readonly ReadOnlyCollection<string> p_400Vpotentialrangestrings = new ReadOnlyCollection<string>
        (new List<string> { "400V", "160V", "40V", "16V", "4V", "1600mv", "400mV", "160mV", "40mV" });
        #endregion

        // PacketProcessorConfig.DeviceOptions.(InitializeDevOptions)
        private void RefreshDeviceOptions()
        {

        // Options are rebuilt from zero on every call; nothing from a previous device survives, so
        // every flag below must be derivable from the current record.
        DevOptions = 0;
        //adds A-D module detection for old electrometer for USB testing, directly using SerialNumber is probably wrong so saved it in deviceId
        if (SerialNumber.StartsWith("b") || SerialNumber.StartsWith("B") || DevRecDevId == 0x02)
            DevOptions |= DeviceOptions.B_Compactstat;
        else if (DevRecDevId == 0x07 || SerialNumber.StartsWith("D"))
            DevOptions |= DeviceOptions.B_Dmodule;

        // BitConverter.GetBytes on a ushort gives two little-endian bytes, so bit index 0..15 of
        // the BitArray matches bit 0..15 of PConfig1.
        BitArray bits1 = new BitArray(BitConverter.GetBytes((ushort)(Method.DeviceRecord.PConfig1)));
        // PConfig2 is cast to byte before widening, so only its low 8 bits can ever be tested;
        // bits2.Get(8) and above are always false.
        BitArray bits2 = new BitArray(BitConverter.GetBytes((short)(byte)(Method.DeviceRecord.PConfig2)));
        BitArray bits3 = new BitArray(BitConverter.GetBytes((short)(Method.DeviceRecord.Config15)));
        if (bits1.Get(1)) DevOptions |= DeviceOptions.B_Bistat;
        if (bits1.Get(2)) DevOptions |= DeviceOptions.B_Linscan;
        if (bits1.Get(3)) DevOptions |= DeviceOptions.B_Coulometer;
        if (bits1.Get(4)) DevOptions |= DeviceOptions.B_Hisens;

        if (bits1.Get(5)) DevOptions |= DeviceOptions.B_20V;
        if (bits1.Get(6)) DevOptions |= DeviceOptions.B_FRA;

        // XR is suppressed for compactstats because bit 7 of PConfig1 is read differently there;
        // the compactstat check above must run before this line.
        if (bits1.Get(7) && !DevOptions.HasFlag(DeviceOptions.B_Compactstat)) DevOptions |= DeviceOptions.B_XR;

        // Bits 8 and 9 together mean Vertex; bit 8 alone means Multistat. The two blocks are
        // mutually exclusive by construction.
        if (bits1.Get(8) && bits1.Get(9))
        {
            DevOptions |= DeviceOptions.B_Vertex;
            if (bits3.Get(0)) DevOptions |= DeviceOptions.B_Vertex100mA;
            if (bits3.Get(2)) DevOptions |= DeviceOptions.B_VertexIO;
        }
        if (bits1.Get(8) && !bits1.Get(9))
        {
            DevOptions |= DeviceOptions.B_Multistat;
            if (SerialNumber.StartsWith("V"))
            {
                DevOptions |= DeviceOptions.B_Vertex5A;
            }
        }

        // This adds Vertex5A or Vertex from the device id independently of the PConfig1 bits, so a
        // "V" serial can end up with both Multistat and Vertex5A.
        if (SerialNumber.StartsWith("V"))
        {
            if (DevRecDevId == 0x03)
            DevOptions |= DeviceOptions.B_Vertex5A;
            else if (DevRecDevId == 0x05)
            DevOptions |= DeviceOptions.B_Vertex;
        }
        // workaround for inconsistent vertex implementation.
        // In one vertex PIP it doesn't seem possible to read that the device has a definite Vertex20V booster, but the pip is evaluated with other tests
        if (DevOptions.HasFlag(DeviceOptions.B_Vertex5A))
        {
            // Must follow every place that sets B_Vertex5A, otherwise the 20V booster would be
            // missed for devices flagged only through the device id.
            if (DevRecRevId == 5 || Method.DeviceRecord.PipID == 5)
            {
                DevOptions |= DeviceOptions.B_Vertex20V;
            }
        }

        // fast scanning tests use these
        if (bits2.Get(4))
        {
            DevOptions |= DeviceOptions.B_quickscan;
        }

            // Bit 9 sets B_8MHz whether or not bit 8 is set, so every Vertex (bits 8 and 9) also
            // carries B_8MHz.
            if (bits1.Get(9)) DevOptions |= DeviceOptions.B_8MHz;

        if (bits1.Get(10)) DevOptions |= DeviceOptions.B_isp41;

        if (bits1.Get(11)) DevOptions |= DeviceOptions.B_ics50;

        if (bits1.Get(12))
        {
            DevOptions |= DeviceOptions.B_XRE;
            if (bits1.Get(13)) DevOptions |= DeviceOptions.B_XRE45;
        }
        // Bit 13 means ics60 only on compactstats; on other hardware the same bit is read as XRE45
        // in the block above.
        if (bits1.Get(13)) if (DevOptions.HasFlag(DeviceOptions.B_Compactstat)) DevOptions |= DeviceOptions.B_ics60;
        if (bits1.Get(14))
        {
            DevOptions |= DeviceOptions.B_PocketStat;
            // Setting B_Compactstat here comes after the XR and ics60 checks, so a pocketstat
            // never gets those through this flag.
            DevOptions |= DeviceOptions.B_Compactstat;  // pocketstat uses compactstat firmware
        }
        if (bits1.Get(15)) DevOptions |= DeviceOptions.B_PIP;
        if (Method.DeviceRecord.PipType == 2) DevOptions |= DeviceOptions.B_PipAtmelBasic;
        if (Method.DeviceRecord.PipType == 3) DevOptions |= DeviceOptions.B_PipAtmelHR;

        // When the firmware returns float values for the data instead of digital conversion results
        // there are firmware version windows to use
        if ((Method.DeviceRecord.FirmwareVersion >= 993 && Method.DeviceRecord.FirmwareVersion < 2100) ||
            (Method.DeviceRecord.FirmwareVersion >= 2170))
        {
            DevOptions |= DeviceOptions.B_ApplyRealValues;
        }

        // high accuracy DAC and adcs come with different firmwares
        var deviceRevNrHighByte = ((ushort)Method.DeviceRecord.DevRev).Hi();
        var deviceRevNrLowByte = ((ushort)Method.DeviceRecord.DevRev).Lo();
        // Boosters are decoded from PipID only when the device id is 0x03 and B_PIP (bit 15) has
        // already been set above.
        if (DevRecDevId == 0x03)
            if (DevOptions.HasFlag(DeviceOptions.B_PIP))
            {
                switch (Method.DeviceRecord.PipID)
                {
                    case 0x02: DevOptions |= DeviceOptions.B_Smod10A; break;
                    case 0x04: DevOptions |= DeviceOptions.B_Smod30V; break;
                    case 0x05: DevOptions |= DeviceOptions.B_Smod20V2_5A; break;
                    case 0x06: DevOptions |= DeviceOptions.B_Smod10V5A; break;
                    default: break;
                }

            }
        if (DevRecDevId == 0x06)
            if (DeviceTest_Pip(0x0C)) DevOptions |= DeviceOptions.B_PocketStatPIP;
        if (DevRecDevId == 0x07)
            if (DeviceTest_Pip(0x03)) DevOptions |= DeviceOptions.B_DModPip;
        if (DevRecDevId == 0x08)
        { DevOptions |= DeviceOptions.B_Vertex10A; DevOptions &= ~DeviceOptions.B_Vertex; }
        if (DevRecDevId == 0x0a)
            if (bits3.Get(0)) DevOptions |= DeviceOptions.B_Octo200; else DevOptions |= DeviceOptions.B_Octo30;
        if (DevRecDevId == 0x0b)
        {
            // GetVertexOneType never returns anything but One or C, so one of the two flags is
            // always set for device id 0x0b.
            if (GetVertexOneType(Method.DeviceRecord.PipRevision) == TPipVertexType.Pvt_One)
                DevOptions |= DeviceOptions.B_VertexOne;
            else if (GetVertexOneType(Method.DeviceRecord.PipRevision) == TPipVertexType.Pvt_C)
                DevOptions |= DeviceOptions.B_VertexC;
        }
        if (DevRecDevId == 0x0c)
            DevOptions |= DeviceOptions.B_QModule;
        if (DevRecDevId == 0x0d)
            DevOptions |= DeviceOptions.B_Octo5000;

        if (DevRecDevId == 0x0e)
            if (DeviceTest_Pip(0x0a)) DevOptions |= DeviceOptions.B_XP40;
        if (DevRecDevId == 0x0f)
            if (DeviceTest_Pip(0x0b)) DevOptions |= DeviceOptions.B_XP20;
        if (DevRecDevId == 0x10)
            if (DeviceTest_Pip(15)) DevOptions |= DeviceOptions.B_Smod25A;
	
        // Plug-in modules are treated as Multistat; this must run after all module flags are set.
        if (DevOptions.HasFlag(DeviceOptions.B_Smod10A) || DevOptions.HasFlag(DeviceOptions.B_Smod25A) || DevOptions.HasFlag(DeviceOptions.B_Smod10V5A) || DevOptions.HasFlag(DeviceOptions.B_Smod20V2_5A) || DevOptions.HasFlag(DeviceOptions.B_QModule) || DevOptions.HasFlag(DeviceOptions.B_DModPip))
            DevOptions |= DeviceOptions.B_Multistat;

        // Example: DevRev 0x0207 gives high byte 2, low byte 7, so hADC is set (low byte above 6)
        // and hDAC is set (low byte at least 2).
        if ((deviceRevNrHighByte == 0x2 && (deviceRevNrLowByte == 0x4 || deviceRevNrLowByte > 0x6)) || (deviceRevNrHighByte == 0x0 && deviceRevNrLowByte >= 11))
        {
            DevOptions |= DeviceOptions.B_hADC;
        }
        if ((deviceRevNrHighByte == 0x2  && deviceRevNrLowByte >= 0x2) || (deviceRevNrHighByte == 0x0 && deviceRevNrLowByte >= 11))
        {
            DevOptions |= DeviceOptions.B_hDAC;
        }
        // These revisions get both converters regardless of the two tests above.
        if ((deviceRevNrHighByte == 0x0 && deviceRevNrLowByte == 12) || (deviceRevNrHighByte == 0x4 && deviceRevNrLowByte == 0x4) || (deviceRevNrHighByte == 0x4 && deviceRevNrLowByte == 0x6))
        {
            DevOptions |= DeviceOptions.B_hADC;
            DevOptions |= DeviceOptions.B_hDAC;
        }

        // A low revision byte of 0xF0 or more always clears both high-accuracy flags, overriding
        // every rule above; keep this check last.
        if (deviceRevNrLowByte >= 0xF0)
        {
            DevOptions &= ~DeviceOptions.B_hADC;
            DevOptions &= ~DeviceOptions.B_hDAC;
        }

        // Runs after DevOptions is final, so the test device id sees the complete option set.
        DeviceID = GetTestDeviceId();
        }

        private bool DeviceTest_Pip(int pipID)
        {
            // True only if the device is a PIP and its PipID matches; with no PIP the id is
            // ignored.
            return DevOptions.HasFlag(DeviceOptions.B_PIP) && Method.DeviceRecord.PipID == pipID;
        }

        private TPipVertexType GetVertexOneType(sbyte revision)
        {
            // Unknown revisions are logged and fall back to Pvt_One.
            TPipVertexType pipType = TPipVertexType.Pvt_One;
            switch (revision)
            {
                case 0:
                case 1:
                case 2:
                case 4:
                case 6:
                    pipType = TPipVertexType.Pvt_One;
                    break;
                case 3:
                case 5:
                case 7:
                    pipType = TPipVertexType.Pvt_C;
                    break;
                default:
                    logger.Warn("Unknown revision: {0}" , revision);
                    break;
            }
            return pipType;
        }



        #region PacketProcessorCommon

        // PacketProcessorConfig.DeviceOptions.FastScanInvert
        // the invert method might change, therefore saved 
        private bool FastScanInvertSend()
        {
            // Regarding the magic "if this is Potentiostat/Vertex then xyz" comments:
            // in the Python interpreter in function ‘pstat_impedance_end_f_range’, the scan parameter CR is inverted before sending to the driver library, if the device is not a potentiostat or Vertex instrument.
            // In the driver library (packetprocessor.py, function ‘startscanfast’), the cr value has been inverted for some instruments
            // except for versions using iviumsoft.dll, which does the inverting before the call in the Python code.
            // COMPACTSTAT is considered _Potentiostat_ hardware in this regard and therefore gets NOT inverted during the Python code. Instead, it gets inverted here, unless the device has the ics50 device option.

            bool FastScanInvert = false;

            if (DevOptions.HasFlag(DeviceOptions.B_PocketStat)) FastScanInvert = false;
            else if (DevOptions.HasFlag(DeviceOptions.B_PocketStatPIP)) FastScanInvert = false;
            else if (DevOptions.HasFlag(DeviceOptions.B_Vertex)) FastScanInvert = false;
            else if (DevOptions.HasFlag(DeviceOptions.B_Vertex10A)) FastScanInvert = false;
            else if (DevOptions.HasFlag(DeviceOptions.B_Vertex20V)) FastScanInvert = false;
            else if (DevOptions.HasFlag(DeviceOptions.B_Vertex5A)) FastScanInvert = false;
            else if (DevOptions.HasFlag(DeviceOptions.B_Multistat)) FastScanInvert = false;
            else if (DevOptions.HasFlag(DeviceOptions.B_Compactstat)) FastScanInvert = !DevOptions.HasFlag(DeviceOptions.B_ics50);
            else FastScanInvert = !DevOptions.HasFlag(DeviceOptions.B_8MHz);

            return FastScanInvert;
        }

        #endregion
    }
}
