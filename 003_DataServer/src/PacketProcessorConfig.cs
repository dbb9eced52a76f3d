/*
 * Decodes configuration packets from an instrument into a shared Method object, and keeps the
 * booster, timing and scan state that later packet handling reads. Most Process methods take a
 * packet's byte array and check its expected length. They read fields in order through Utils while
 * an offset variable advances, then fill Method.DeviceRecord, Method.PublicVariables or
 * Method.CalibrationData and return RESULT.OK or RESULT.FAILED, logging the reason. The method
 * packet is different: it is unzipped and read as a Thrift binary structure. The start stamps set
 * MethodTime and RTCOffset, which ApplyOffset then adds to other record stamps.
 * ProcessEISCalibrationData appends to the list that ProcessCalibrationData creates, so
 * calibration data has to be processed first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ThriftDataServer;
using FTD2XX_NET;
using System.Linq;
using DataServer.DataReduction;
using Microsoft.Win32;
using Thrift.Protocol;
using Thrift.Transport;
using NLog;

/*=============================================================================*/
namespace DataServer {
    internal partial class PacketProcessorConfig {
        /*========================================================================*/

        #region local variables

        /*================*/

        // events

        internal event EventHandler<PexeEndedEventArgs> PcExeEnded;

        /*================*/

        //variables

        public bool Atmel;

        private bool FGstat;
        // bit2=speedmode
        // 0 = 2*390kohm, 1 = 39k ohm
        private bool SpeedMode;
        private bool HiSpeed;
        internal bool FSmode;
        private bool QSmode;
        private bool FSplitCycles;
        private bool FSplitLevels;
        // WE4 extra PNP control
        internal bool WE4Used;

        private bool TestModeFloatingPoints;

        internal bool TestModeMeasuredFloatingPoints = true;
        internal bool TestModeMeasuredFloatingPointsChanged;

        internal bool UseScalingRecord = false;

        private bool BoostHiRes;
        private bool We32used;
        private bool We32dual;
        // directional init specified
        private bool dir_init;
        // Cprecorder prevoltage used for ocp=false
        private bool ocp_adjust;
        // ocp monitoring specified
        private bool ocpmon;
        // use 2nd harmonic specified
        private bool harmonic2;
        // record all rc measurements
        private bool record_all;
        // FEmsine technique
        private bool femsine;
        // multisine specified
        private bool multisine;
        // high_res for dac
        private bool usehiresdac;
        //hi-res in hi-speed mode
        private bool HiresMode;
        // cycliscan specified
        private bool b_cycliscan;
        // Cycliscan technique
        private bool TechniqueCycliscan;
        // Mixed mode specified
        private bool MixedMode;

        private bool PdaUsed = false;
        private double psa_factor;
        private double ocp_value;
        private bool Fcorrectfordrift;

        // number fe points in trace
        internal int pointcount;
        internal int pointcountPrev;
        internal int Fracount;
        internal int XYZcount;

        internal double LastTime;
        private int last_cycle;
        private int FLastLevel;
        private int FLastCycle;
        private int FCurrentCycle;
        private int FCurrentLevel;
        private int FFastCycle;
        private int FOcpCnt;
        private int FPreCnt;
        private int ocpmon_cycle;
        private int ocpskipcount;

        // number of WEX channels used
        internal int WEX_Channels;
        // index for WEX channels  currently being measured
        private int WEX_Channel;

        // channel number
        internal int PER_Chan_Sel;
        internal int PER_Chan_Cal;
        internal int TOTAL_Channels;

        private int FDummyNr;

        private int CalibMethod;
        private int Detector;
        private int LevelNr;
        // version of injector
        private readonly string SerialNumber;

        // current channel on MUX8R2 in single channel mode
        internal short CurrentMuxChannel = 0;

        private int FNaCv;
        private int FNbCv;
        internal int FTotCv;
        private int FIAnalysis;

        private double FE_Start;
        internal double FE_Step;
        private double FE_StepFs;
        private double FE_Curr;
        internal bool ManualCycles;

        // various device packets
        private int nScans;
        /// <summary>
        /// Sized to 96 values, the same count as the UInt16 array of ScanWE32Record created in the
        /// constructor.
        /// </summary>
        internal double[] we32data = new double[96];
        internal double WE32_X;

        private bool ModLastCycle = false;
        private double timeoffset = 0;
        private double Flast_Edc;
        private double Flast_Idc;
        private double FLast_E;
        private double FLast_T;

        // FRA
        private double amplitude;
        private double CorrFactor;

        // single point recording
        internal List<double> ActualFreqs;

        private double[] Tsin;
        private double[] Tcos;

        private DateTime FStartTime;
        private DateTime lastsave;

        private List<Tuple<double, double>> LinearSlopeLine;

        internal DateTime SequenceStarttime;
        /// <summary>
        /// Start time of the method run, chosen by ResetMethodTime from the start-time record, the
        /// start record or the PC clock.
        /// </summary>
        internal DateTime MethodTime;

        /*================*/

        // local types

        private EscanType Fe_scan;

        #region Booster

        #region Booster properties

        /// <summary>
        /// Booster type the configuration works with. UpdateBoostType sets it from the "_BoostType"
        /// parameter, and outside a measurement it is copied from BoostTypeActual.
        /// </summary>
        internal TBoosterType BoostType { set; get; }
        /// <summary>
        /// Booster type last reported in a measurement record's Flags. SetBoostType and
        /// SetFloatBoostType update it even while measuring.
        /// </summary>
        internal TBoosterType BoostTypeActual { set; get; }

        /// <summary>
        /// Set by ProcessDeviceRecord: true when bit 7 of the record-version byte is clear.
        /// </summary>
        internal bool RequiresDateTimeSync { get; private set; }

        internal bool ChronoSequencing { set; get; }

        /// <summary>
        /// True only when no booster type is set and the EnvBooster DC option is on. Any other
        /// BoostType gives false, whatever the options say.
        /// </summary>
        private bool Booster {
            get {
                return (BoostType == TBoosterType.Btp_0_None) ? PVDCOptions.HasFlag(DCOptions.EnvBooster) : false;
            }
        }

        /// <summary>
        /// Needs the same conditions as Booster plus the EnvBooster2 option, so EnvBooster2 on its
        /// own gives false.
        /// </summary>
        private bool Booster2 {
            get {
                return (BoostType == TBoosterType.Btp_0_None) ? PVDCOptions.HasFlag(DCOptions.EnvBooster2) && Booster : false;
            }
        }

        /// <summary>
        /// The sbyte device fields are narrowed to byte, so a negative value such as -1 reads as
        /// 255.
        /// </summary>
        private byte DevRecDevId {
            get { return (byte)Method.DeviceRecord.DeviceID; }
        }
        private byte DevRecRevId {
            get { return (byte)Method.DeviceRecord.RevisionID; }
        }
        private byte DevRecRecordVs {
            get { return (byte)Method.DeviceRecord.RecordVersion; }
        }
        #endregion

        #region Booster enums

        #endregion

        #endregion

        public double PreviousT {
            get;
            private set;
        }

        public double? PreviousQ {
            get;
            private set;
        }

        public string DataSecureSn {
            get;
            internal set;
        }

        public string DataSecureVers {
            get;
            internal set;
        }

        private int FErange = 0;

        // current scan data and pulse settings to device
        internal Rscanproperties scanproperties;

        // Active data
        internal PacketProcessorData.ResultRecord ActiveData;
        internal PacketProcessorData.MeasurementDataStruct ActiveRecord;
        internal PacketProcessorData.RealMeasurementDataStruct ActiveRealRecord;
        internal PacketProcessorData.FloatMeasurementDataStruct ActiveFloatRecord;
        internal PacketProcessorData.Rfraframe ActiveFraRecord;
        internal PacketProcessorData.ResultFraRecord ActiveFraData;

        // RBC
        internal PacketProcessorData.RBCmeasuredataStruct ActiveFrecord;

        // scaling factors for data
        internal PacketProcessorData.RScalerecord ActiveScaleRecord;
        internal PacketProcessorData.RDataScaleRecord ActiveDataScaleRecord;

        // active pulse
        internal PacketProcessorData.RPulserecord ActivePulseRecord;

        // IDF
        internal PacketProcessorData.IDFPreRecord IDFpre;
        internal PacketProcessorData.IDFOCPRecord IDFocp;
        internal PacketProcessorData.IDFAnalogRecord IDFanalog;
        internal List<PacketProcessorData.IDFPointRecord> IDFpoints;
        internal PacketProcessorData.IDFFraRecord IDFfra;
        internal PacketProcessorData.IDFLsvRecord IDFlsv;
        internal PacketProcessorData.IDFProgressRecord IDFprogress;
        internal PacketProcessorData.IDFProgressList IDFprogressList;

        // Measurement Tracker for Datareduction
        internal MeasurementInfoTrackerList MeasTrackerList;

        // we32 data
        internal PacketProcessorData.RWE32measuredata ScanWE32Record;
        internal PacketProcessorData.RWE32measuredata ScanWE32Record24;
        internal PacketProcessorData.RWE32measuredataFloat ScanWE32RecordFloat;

        // we32 header
        internal PacketProcessorData.RRsCsGroup RsCsGroup;

        internal PacketProcessorData.RPeripheralGroup PeripheralGroup;

        // methodrecord start and end
        internal PacketProcessorData.RmethodRecord StartRecord;
        internal PacketProcessorData.RmethodRecord StartTimeRecord;
        internal PacketProcessorData.RmethodRecord EndRecord;
        internal PacketProcessorData.RmethodRecord TimeRecord;
        /// <summary>
        /// Difference between MethodTime and the start record's stamp, computed by
        /// SetMethodTimeAndOffset. ApplyOffset adds it to other stamps.
        /// </summary>
        internal TimeSpan RTCOffset;

        // FastCV configuration
        internal FastScanConfig FastScan;

        /// <summary>
        /// While true, SetBoostType and SetFloatBoostType keep BoostType fixed and update only
        /// BoostTypeActual.
        /// </summary>
        internal bool Measuring = false;

        // Method
        internal Method Method;
        /// <summary>
        /// DC option bits taken from Method.PublicVariables.DC.Options. The Booster and Booster2
        /// properties read them.
        /// </summary>
        internal DCOptions PVDCOptions;
        internal DeviceOptions DevOptions;

        #endregion local variables

        #region Test Mode for vcsp
        private PacketProcessorData.TGarteniaTestDeviceId DeviceID;

        #endregion Test Mode for vcsp

        /*========================================================================*/

        #region constructor

        public PacketProcessorConfig(string sn) {
            // serialnumber of instrument
            SerialNumber = sn;
            // The secure-data version reads "-1" until it is set elsewhere.
            DataSecureSn = "";
            DataSecureVers = "-1";

            // start datablocks
            ActiveRealRecord = new PacketProcessorData.RealMeasurementDataStruct();
            ActiveRecord = new PacketProcessorData.MeasurementDataStruct();
            ActiveData = new PacketProcessorData.ResultRecord();
            ActiveFraRecord = new PacketProcessorData.Rfraframe();
            ActiveFraData = new PacketProcessorData.ResultFraRecord();
            RsCsGroup = new PacketProcessorData.RRsCsGroup();
            PeripheralGroup = new PacketProcessorData.RPeripheralGroup();
            ActiveFrecord = new PacketProcessorData.RBCmeasuredataStruct();
            ActiveScaleRecord = new PacketProcessorData.RScalerecord();
            ActiveDataScaleRecord = new PacketProcessorData.RDataScaleRecord();
            ActivePulseRecord = new PacketProcessorData.RPulserecord();
            IDFpre = new PacketProcessorData.IDFPreRecord();
            IDFocp = new PacketProcessorData.IDFOCPRecord();
            IDFprogress = new PacketProcessorData.IDFProgressRecord();
            IDFanalog = new PacketProcessorData.IDFAnalogRecord();
            IDFpoints = new List<PacketProcessorData.IDFPointRecord>();
            IDFfra = new PacketProcessorData.IDFFraRecord();
            // Nested lists are created too, so IDFfra and IDFlsv can be appended to straight away.
            IDFfra.IDFFraData = new List<PacketProcessorData.ResultFraRecord>();
            IDFlsv = new PacketProcessorData.IDFLsvRecord();
            IDFlsv.Line = new List<Tuple<double, double>>();
            StartRecord = new PacketProcessorData.RmethodRecord();
            // Stamp layout used throughout: byte 0 is the century, byte 1 the year within it, then
            // month, day, hour, minute and second. Byte 7 is passed to DateTime as milliseconds
            // but is written as 0 by every method here, and bytes 8 and 9 are read by
            // SetCurrentMuxChannel.
            StartRecord.TimeStampByteArray = new byte[32];
            // MethodTime still has its default value here, year 1, so byte 0 is 0 and byte 1 is 1.
            // SetMethodTimeAndOffset treats a zero byte 0 as an empty stamp and refills it.
            StartRecord.TimeStampByteArray[0] = (byte)(MethodTime.Year / 100);
            StartRecord.TimeStampByteArray[1] = (byte)(MethodTime.Year % 100);
            StartRecord.TimeStampByteArray[2] = (byte)MethodTime.Month;
            StartRecord.TimeStampByteArray[3] = (byte)MethodTime.Day;
            StartRecord.TimeStampByteArray[4] = (byte)MethodTime.Hour;
            StartRecord.TimeStampByteArray[5] = (byte)MethodTime.Minute;
            StartRecord.TimeStampByteArray[6] = (byte)MethodTime.Second;
            StartRecord.TimeStampByteArray[7] = 0;
            // These stamps start all zero. ResetMethodTime treats a zero century byte as unset,
            // and an all-zero stamp cannot form a DateTime in CheckEndRecord because month 0 is
            // out of range.
            StartTimeRecord = new PacketProcessorData.RmethodRecord();
            StartTimeRecord.TimeStampByteArray = new byte[32];
            EndRecord = new PacketProcessorData.RmethodRecord();
            EndRecord.TimeStampByteArray = new byte[32];
            TimeRecord = new PacketProcessorData.RmethodRecord();
            TimeRecord.TimeStampByteArray = new byte[32];
            ScanWE32Record = new PacketProcessorData.RWE32measuredata();
            // Array lengths are fixed here: 96 and 144 UInt16 values and 128 floats.
            ScanWE32Record.data = new UInt16[96];
            ScanWE32Record24 = new PacketProcessorData.RWE32measuredata();
            ScanWE32Record24.data = new UInt16[144];
            ScanWE32RecordFloat = new PacketProcessorData.RWE32measuredataFloat();
            ScanWE32RecordFloat.data = new float[128];
            FastScan = new FastScanConfig();
            Method = new Method();
            // Both booster types start as none, so Booster and Booster2 follow the DC options
            // until a record or a parameter sets a type.
            BoostType = TBoosterType.Btp_0_None;
            BoostTypeActual = TBoosterType.Btp_0_None;
            CurrentMuxChannel = 0;
            ChronoSequencing = false;
            Measuring = false;
        }

        #region Trackers for parallel scanning

        /// <summary>
        /// Replaces the progress list and the tracker list with NumberNeeded fresh entries each, so
        /// earlier progress is discarded. Progress entries get WEXChannel numbers counted from 1:
        /// NumberNeeded 3 gives channels 1, 2 and 3, and 0 gives empty arrays.
        /// </summary>
        private void SetupTrackers(int NumberNeeded) {
            IDFprogressList = new PacketProcessorData.IDFProgressList();
            IDFprogressList.ProgressRecord = new PacketProcessorData.IDFProgressRecord[NumberNeeded];
            for (short n = 0; n < NumberNeeded; n++) {
                IDFprogressList.ProgressRecord[n] = new PacketProcessorData.IDFProgressRecord();
                IDFprogressList.ProgressRecord[n].WEXChannel = (short)(n + 1);
            }

            // The tracker array has the same length as the progress array built above.
            MeasTrackerList = new MeasurementInfoTrackerList();
            MeasTrackerList.MeasurementInfoTracker = new MeasurementInfoTracker[NumberNeeded];
            for (short n = 0; n < NumberNeeded; n++) {
                MeasTrackerList.MeasurementInfoTracker[n] = new MeasurementInfoTracker();
            }
        }
        #endregion Trackers for parallel scanning

        #endregion constructor

        /*========================================================================*/

        #region public procedures

        internal void SetMethodTimeAndOffset() {
            // MethodTime is refreshed first because both the fallback stamp and the offset below
            // are taken from it.
            ResetMethodTime();
            DateTime starttimeoffset; // from methodrecord or pc
            // A zero century byte means no start stamp was received. The start record is then
            // filled from MethodTime, and the offset becomes zero.
            if (StartRecord.TimeStampByteArray[0] <= 0) {
                StartRecord.TimeStampByteArray[0] = (byte)(MethodTime.Year / 100);
                StartRecord.TimeStampByteArray[1] = (byte)(MethodTime.Year % 100);
                StartRecord.TimeStampByteArray[2] = (byte)MethodTime.Month;
                StartRecord.TimeStampByteArray[3] = (byte)MethodTime.Day;
                StartRecord.TimeStampByteArray[4] = (byte)MethodTime.Hour;
                StartRecord.TimeStampByteArray[5] = (byte)MethodTime.Minute;
                StartRecord.TimeStampByteArray[6] = (byte)MethodTime.Second;
                StartRecord.TimeStampByteArray[7] = 0;
                starttimeoffset = MethodTime;
            } else {
                // With a start stamp present, the offset is MethodTime minus that stamp. If
                // MethodTime came from the start-time record (for example 10:00:05, with a start
                // stamp of 10:00:00), RTCOffset is 5 seconds; if it came from the start record
                // itself, the offset is zero.
                starttimeoffset = GetDateTime(StartRecord);
            }

            RTCOffset = MethodTime - starttimeoffset;
        }

        internal void SetCurrentMuxChannel() {
            // Reads bytes 8 and 9 of the start record's stamp, past the date and time bytes, as a
            // 16-bit value in the machine's byte order. On a little-endian machine, bytes 3 and 0
            // give channel 3.
            CurrentMuxChannel = BitConverter.ToInt16(StartRecord.TimeStampByteArray, 8);
        }

        /// <summary>
        /// Shifts a record's stamp in place by RTCOffset, moving it onto the same time base as
        /// MethodTime.
        /// </summary>
        internal void ApplyOffset(ref PacketProcessorData.RmethodRecord record) {
            DateTime t;
            try {
                // Byte 7 goes in as milliseconds. A month or day of 0, or any other out-of-range
                // field, throws and lands in the catch.
                t = new DateTime((record.TimeStampByteArray[0] * 100) + record.TimeStampByteArray[1], record.TimeStampByteArray[2], record.TimeStampByteArray[3], record.TimeStampByteArray[4], record.TimeStampByteArray[5], record.TimeStampByteArray[6], record.TimeStampByteArray[7]);
                // With the 5-second offset from the example above, 10:00:00 becomes 10:00:05. A
                // zero offset leaves t as decoded.
                if (RTCOffset.TotalSeconds != 0)
                    t = t.AddSeconds(RTCOffset.TotalSeconds);
            } catch (Exception) {
                // An unreadable stamp is replaced by the PC's current time, which is written back
                // below without the offset.
                t = DateTime.Now;
            }
            // Re-encoding writes whole seconds and clears byte 7, so milliseconds from the device
            // and any fractional part of the offset are dropped.
            record.TimeStampByteArray[0] = (byte)(t.Year / 100);
            record.TimeStampByteArray[1] = (byte)(t.Year % 100);
            record.TimeStampByteArray[2] = (byte)t.Month;
            record.TimeStampByteArray[3] = (byte)t.Day;
            record.TimeStampByteArray[4] = (byte)t.Hour;
            record.TimeStampByteArray[5] = (byte)t.Minute;
            record.TimeStampByteArray[6] = (byte)t.Second;
            record.TimeStampByteArray[7] = 0;
        }

        internal void ResetMethodTime() {
            // A separate start-time record takes priority when its century byte is set. Otherwise
            // the start record is used when its century byte is set, and an empty or unreadable
            // stamp falls back to the current PC time.
            if (StartTimeRecord.TimeStampByteArray[0] > 0) {
                MethodTime = GetDateTime(StartTimeRecord);
            } else if (StartRecord.TimeStampByteArray[0] > 0) {
                MethodTime = GetDateTime(StartRecord);
            } else {
                MethodTime = DateTime.Now;
            }
        }
        /// <summary>
        /// Leaves a valid end stamp unchanged and replaces only one that cannot form a DateTime,
        /// such as the all-zero array from the constructor.
        /// </summary>
        internal void CheckEndRecord() {
            DateTime t;
            try {
                t = new DateTime((EndRecord.TimeStampByteArray[0] * 100) + EndRecord.TimeStampByteArray[1], EndRecord.TimeStampByteArray[2], EndRecord.TimeStampByteArray[3], EndRecord.TimeStampByteArray[4], EndRecord.TimeStampByteArray[5], EndRecord.TimeStampByteArray[6], EndRecord.TimeStampByteArray[7]);
            } catch (Exception) {
                // The replacement end time is MethodTime plus the value of GetRelativeTime(false)
                // taken as seconds. A value of 90, for example, places the end 1 minute 30 seconds
                // after the start.
                t = MethodTime.AddSeconds(this.GetRelativeTime(false));
                // Written in the same byte layout with a zero millisecond byte, so a later decode
                // of EndRecord succeeds.
                EndRecord.TimeStampByteArray[0] = (byte)(t.Year / 100);
                EndRecord.TimeStampByteArray[1] = (byte)(t.Year % 100);
                EndRecord.TimeStampByteArray[2] = (byte)t.Month;
                EndRecord.TimeStampByteArray[3] = (byte)t.Day;
                EndRecord.TimeStampByteArray[4] = (byte)t.Hour;
                EndRecord.TimeStampByteArray[5] = (byte)t.Minute;
                EndRecord.TimeStampByteArray[6] = (byte)t.Second;
                EndRecord.TimeStampByteArray[7] = 0;
            }
        }


        /// <summary>
        /// Any failure in unzipping, reading or the follow-up processing is logged and reported as
        /// FAILED.
        /// </summary>
        internal RESULT ProcessMethod(ref Packet mt) {
            RESULT result = RESULT.OK;
            try {
                // The packet body is compressed. It is unzipped and then read with the Thrift
                // binary protocol from an in-memory stream that serves as both input and output of
                // the transport.
                byte[] decompressed = Utils.UnZip(mt.Data);
                using (var mem = new MemoryStream(decompressed, 0, decompressed.Length)) {
                    using (var trans = new TStreamTransport(mem, mem)) {
                        using (var iprot = new TBinaryProtocol(trans)) {
                            trans.Open();
                            // Reads into the same Method object that the other Process methods
                            // fill.
                            Method.Read(iprot);
                            trans.Close();
                        }
                    }
                }
                // Runs only after the read has completed without an exception.
                ProcessMethod();
            } catch (Exception e) {
                logger.Error(e, "Exception at ProcessMethod:");
                result = RESULT.FAILED;
            }
            return result;
        }

        /// <summary>
        /// Decodes the DC option bits from the current public variables, then refreshes device
        /// options, reloads the booster type and starts a new scan, in that order.
        /// </summary>
        internal void ProcessMethod() {
            // The short is cast through UInt16 so its 16 bits map straight onto the flag enum. In
            // the default unchecked context a negative value such as -32768 becomes 0x8000.
            PVDCOptions  = (DCOptions)(UInt16)Method.PublicVariables.DC.Options;
            RefreshDeviceOptions();
            // BoostType is overwritten from the "_BoostType" parameter here, replacing any value
            // SetBoostType copied from records.
            UpdateBoostType();
            NewScan();
        }

        /// <summary>
        /// Decodes a stamp in the shared byte layout, with the year being the century byte times
        /// 100 plus the year byte. Any invalid field returns the current PC time, so callers never
        /// see an exception but also cannot tell a bad stamp from a real one.
        /// </summary>
        private DateTime GetDateTime(PacketProcessorData.RmethodRecord record) {
            try {
                return new DateTime((record.TimeStampByteArray[0] * 100) + record.TimeStampByteArray[1], record.TimeStampByteArray[2], record.TimeStampByteArray[3], record.TimeStampByteArray[4], record.TimeStampByteArray[5], record.TimeStampByteArray[6], record.TimeStampByteArray[7]);
            } catch (Exception) {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Accepts only a 31-byte packet and rebuilds Method.DeviceRecord from it as a new object.
        /// Values that ProcessHardwareProperties wrote into an earlier record are not kept.
        /// </summary>
        internal RESULT ProcessDeviceRecord(ref Packet DeviceRecordPacket) {
            RESULT result = RESULT.FAILED;
            byte[] data = DeviceRecordPacket.Data;
            if (data.Length == 31) {
                try {
                    // Fields start at offset 11; the bytes before it are not read.
                    int iCntDevRec = 11;
                    // The serial number comes from the constructor argument with an "IV" prefix,
                    // not from the packet.
                    Method.DeviceRecord = new DeviceRecord() {
                        SerialNumber = "IV"+SerialNumber
                    };
                    // The 8-byte serial field in the packet is skipped, so reading continues at
                    // offset 19. Read at 4, 1, 1, 2, 1, 1 and 2 bytes, the remaining fields end
                    // exactly at byte 31.
                    iCntDevRec += 8;  // skip serial field
                    Method.DeviceRecord.SyncID = Utils.ToInt(ref data, ref iCntDevRec);
                    Method.DeviceRecord.DeviceID = Utils.ToSByte(ref data, ref iCntDevRec);
                    byte rev = Utils.ToByte(ref data, ref iCntDevRec);
                    // Revision bytes of 240 and above are stored as 0: 250 becomes 0, while 5
                    // stays 5.
                    if (rev >= 240)  // invalid revision
                        rev = 0;
                    Method.DeviceRecord.RevisionID = (sbyte)rev;
                    Method.DeviceRecord.FirmwareVersion = Utils.ToShort(ref data, ref iCntDevRec);
                    sbyte big = Utils.ToSByte(ref data, ref iCntDevRec);
                    // Bit 7 is a flag and is cleared from the version. 0x83 gives version 3 with
                    // no time sync needed, while 0x03 gives version 3 with RequiresDateTimeSync
                    // true.
                    Method.DeviceRecord.RecordVersion = (sbyte)((byte)big & ~(1 << 7));
                    RequiresDateTimeSync = ((byte)big & (1 << 7)) == 0;
                    Method.DeviceRecord.PConfig2 = Utils.ToSByte(ref data, ref iCntDevRec);
                    Method.DeviceRecord.PConfig1 = Utils.ToShort(ref data, ref iCntDevRec);
                    // The record is marked as filled only after every field has been read. An
                    // exception before this point leaves the result FAILED.
                    Method.DeviceRecord.HasData = true;
                    result = RESULT.OK;
                } catch (Exception e) {
                    logger.Error(e, "Exception at ProcessDeviceRecord:");
                }
            } else {
                logger.Error("DeviceRecord packet has an incorrect length: {0}", data.Length);
            }
            return result;
        }

        /// <summary>
        /// Writes into the existing Method.DeviceRecord rather than creating one, so
        /// ProcessDeviceRecord has to run first; if it runs later, its new record drops these
        /// values.
        /// </summary>
        internal RESULT ProcessHardwareProperties(ref Packet HardwareProperties) {
            RESULT result = RESULT.FAILED;
            byte[] data = HardwareProperties.Data;
            if (data.Length == 9) {
                try {
                    int loop2 = 0;
                    // Byte 0 is skipped, and four 16-bit fields from offset 1 fill the remaining 8
                    // bytes of the 9-byte packet.
                    loop2++;
                    Method.DeviceRecord.DevRev = Utils.ToShort(ref data, ref loop2);
                    Method.DeviceRecord.PConfig1 = Utils.ToShort(ref data, ref loop2);
                    // The low byte holds Config15. The high byte carries the IP type, or the PIP
                    // id and revision, depending on the cases below.
                    ushort cfg15and3Ptype = Utils.ToUShort(ref data, ref loop2);
                    ushort PConfig = Utils.ToUShort(ref data, ref loop2); // includes pip data
                    Method.DeviceRecord.Config15 = (sbyte)(cfg15and3Ptype & 0xFF);
                    // Defaults meaning no IP type and no PIP. They stay when neither case below
                    // matches.
                    Method.DeviceRecord.IPType = 0;
                    Method.DeviceRecord.PipID = -1;
                    Method.DeviceRecord.PipRevision = -1;

                    // Bit 15 of PConfig1 selects the layout. When it is clear and DevRev.Hi()
                    // equals 0x02, the whole high byte is taken as the IP type.
                    if (((ushort)Method.DeviceRecord.DevRev).Hi() == 0x02 && !(((ushort)Method.DeviceRecord.PConfig1 & 0x8000) == 0x8000)) {	//Extract Ip type for the V1.50 firmware: PC8 or LSV 1A
                        Method.DeviceRecord.IPType = (sbyte)(cfg15and3Ptype >> 8);
                    } else if (PConfig >= 703 && ((ushort)Method.DeviceRecord.PConfig1 & 0x8000) == 0x8000) {           //Extract Ip type, id and revision for the V2.00 firmware.
                        Method.DeviceRecord.PipID = (short)((cfg15and3Ptype >> 8) & 0x1F);
                        Method.DeviceRecord.PipRevision = (sbyte)((cfg15and3Ptype >> 8) >> 5);
                    }
                    // Device options are refreshed after the new hardware fields are in place.
                    RefreshDeviceOptions();
                    result = RESULT.OK;
                } catch (Exception e) {
                    logger.Error(e, "Exception at ProcessHardwareProperties:");
                }
            } else {
                logger.Error("HardwareProperties packet has an incorrect length: {0}", data.Length);
            }
            return result;
        }

        /// <summary>
        /// Starts from OK and fails only on a wrong length. The parsing has no try block, so an
        /// exception from Utils reaches the caller instead of being logged here.
        /// </summary>
        internal RESULT ProcessPublicVariables(ref Packet packet) {
            RESULT result = RESULT.OK;
            if (packet.Data.Length == 83) {
                byte[] data = packet.Data;
                // Fields start at offset 3. Taking each Float6 value as 6 bytes, the 2-byte and
                // 4-byte header fields, three AC shorts, eight Float6 values and ten DC shorts
                // fill bytes 3 to 82 exactly.
                int loop2 = 3;
                // Replaces the whole PublicVariables object, so the user-option and extra-option
                // getters read the newly received values.
                Method.PublicVariables = new PublicVariables {
                    RSize = Utils.ToShort(ref data, ref loop2),
                    R_id = Utils.ToInt(ref data, ref loop2),
                    AC = new RFraPublicVar()
                };
                Method.PublicVariables.AC.Options = Utils.ToShort(ref data, ref loop2);
                Method.PublicVariables.AC.Max_repeat = Utils.ToShort(ref data, ref loop2);
                Method.PublicVariables.AC.Max_gainrepeat = Utils.ToShort(ref data, ref loop2);
                Method.PublicVariables.AC.Max_ampE = Utils.Float6toDouble(ref data, ref loop2, true);
                Method.PublicVariables.AC.Stab_time = Utils.Float6toDouble(ref data, ref loop2, true);
                Method.PublicVariables.AC.Stab_mincls = Utils.Float6toDouble(ref data, ref loop2, true);
                Method.PublicVariables.AC.Dc_acqtime = Utils.Float6toDouble(ref data, ref loop2, true);
                Method.PublicVariables.AC.Premeas_time = Utils.Float6toDouble(ref data, ref loop2, true);
                Method.PublicVariables.AC.Premeas_mincls = Utils.Float6toDouble(ref data, ref loop2, true);
                Method.PublicVariables.AC.Meas_time = Utils.Float6toDouble(ref data, ref loop2, true);
                Method.PublicVariables.AC.Meas_mincls = Utils.Float6toDouble(ref data, ref loop2, true);
                Method.PublicVariables.DC = new RScanPublicVar {
                    Options = Utils.ToShort(ref data, ref loop2),
                    UserOptions = Utils.ToShort(ref data, ref loop2),
                    ICEclamp = Utils.ToShort(ref data, ref loop2),
                    Iunl = Utils.ToShort(ref data, ref loop2),
                    Emaxclamp = Utils.ToShort(ref data, ref loop2),
                    ECEmax = Utils.ToShort(ref data, ref loop2),
                    IWEmax = Utils.ToShort(ref data, ref loop2),
                    Ext1max = Utils.ToShort(ref data, ref loop2),
                    ExtraOptions = Utils.ToShort(ref data, ref loop2),
                    AlarmDisconnect = Utils.ToShort(ref data, ref loop2)
                };
                // The same 16-bit cast to flags as in ProcessMethod, so Booster and Booster2 see
                // the new options at once.
                PVDCOptions = (DCOptions)(UInt16)Method.PublicVariables.DC.Options;
                BoostHiRes = !PVDCOptions.HasFlag(DCOptions.EnvXR20V); // in case of HiRes already set.
            } else {
                logger.Error("Incorrect size of the public variables packet: {0}", packet.Data.Length);
                result = RESULT.FAILED;
            }
            return result;
        }

        /// <summary>
        /// Sets or clears one bit of a byte in place. Position 1 with true turns 0x00 into 0x02,
        /// and position 1 with false turns 0x03 into 0x01.
        /// </summary>
        private static void SetBit(ref byte aByte, int pos, bool value) {
            if (value) {
                aByte = (byte)(aByte | (1 << pos));
            } else {
                aByte = (byte)(aByte & ~(1 << pos));
            }
        }

        /// <summary>
        /// Packs bits 4 and 5 of DC.ExtraOptions, as read by GetWBit, into bits 0 and 1 of the
        /// result, giving 0 to 3. With bit 4 set and bit 5 clear, the result is 1.
        /// </summary>
        internal byte GetExtraOptions_HiSens32() {
            byte res = 0;
            SetBit(ref res, 0, GetWBit((ushort)Method.PublicVariables.DC.ExtraOptions, 4));
            SetBit(ref res, 1, GetWBit((ushort)Method.PublicVariables.DC.ExtraOptions, 5));
            return res;
        }

        /// <summary>
        /// Bit 1 of DC.UserOptions; Method.PublicVariables has to be filled before this is called.
        /// </summary>
        internal bool GetUserOptions_MEA() {
            return GetWBit((ushort)Method.PublicVariables.DC.UserOptions, 1);
        }

        /// <summary>
        /// Bit 6 of DC.UserOptions, with the same need for filled public variables.
        /// </summary>
        internal bool GetUserOptions_StackAnalyser() {
            return GetWBit((ushort)Method.PublicVariables.DC.UserOptions, 6);
        }

        /// <summary>
        /// Only a 1491-byte packet is decoded. It builds a fresh CalibrationData, so EIS entries
        /// added earlier are discarded and have to be processed again afterwards.
        /// </summary>
        internal RESULT ProcessCalibrationData(ref Packet CalibrationDataPacket) {
            RESULT result = RESULT.FAILED;
            byte[] data = CalibrationDataPacket.Data;
            if (data.Length == 1491) {
                try {
                    int loop2 = 11;
                    // Member initializers run in the order written, so each field is read at the
                    // offset left by the one above it. Moving or adding a field shifts every later
                    // read. EIS starts as an empty list here and is filled only by
                    // ProcessEISCalibrationData.
                    Method.CalibrationData = new CalibrationData {
                        Rsize = Utils.ToShort(ref data, ref loop2),
                        R_id = Utils.ToInt(ref data, ref loop2),

                        Config1 = Utils.ToShort(ref data, ref loop2),
                        Config2 = Utils.ToShort(ref data, ref loop2),
                        PGAx = ProcessRPGAdata(ref data, ref loop2),
                        PGAy = ProcessRPGAdata(ref data, ref loop2),
                        Pdac_offset_code = Utils.ToShort(ref data, ref loop2),
                        Pdac_gain = Utils.Float6toDouble(ref data, ref loop2, true),
                        Electrometer_offset = Utils.Float6toDouble(ref data, ref loop2, true),
                        Electrometer_gain = Utils.Float6toDouble(ref data, ref loop2, true),
                        CA_offset = Utils.Float6toDouble(ref data, ref loop2, true),
                        CA_gain = Utils.Float6toDouble(ref data, ref loop2, true),
                        CR_offset = Utils.ToListOfDoubles(ref data, 14, ref loop2),
                        CR_gain = Utils.ToListOfDoubles(ref data, 14, ref loop2),
                        E_offset = Utils.ToListOfDoubles(ref data, 4, ref loop2),
                        Anoutoffset = Utils.Float6toDouble(ref data, ref loop2, true),
                        Anoutgain = Utils.Float6toDouble(ref data, ref loop2, true),
                        An1gain = Utils.Float6toDouble(ref data, ref loop2, true),
                        An2gain = Utils.Float6toDouble(ref data, ref loop2, true),
                        An1offset = Utils.Float6toDouble(ref data, ref loop2, true),
                        An2offset = Utils.Float6toDouble(ref data, ref loop2, true),
                        E_gain = Utils.ToListOfDoubles(ref data, 10, ref loop2),

                        Bistat_offset = Utils.ToListOfDoubles(ref data, 11, ref loop2),
                        Bistat_gain = Utils.ToListOfDoubles(ref data, 11, ref loop2),
                        Cfb = Utils.Float6toDouble(ref data, ref loop2, true),
                        Cp = Utils.Float6toDouble(ref data, ref loop2, true),
                        Ls10 = Utils.Float6toDouble(ref data, ref loop2, true),
                        Ls_1 = Utils.Float6toDouble(ref data, ref loop2, true),
                        Rfb = Utils.Float6toDouble(ref data, ref loop2, true),

                        Lcd_dac = Utils.ToShort(ref data, ref loop2),
                        C10 = Utils.Float6toDouble(ref data, ref loop2, true),
                        Cel = Utils.Float6toDouble(ref data, ref loop2, true),
                        Bistat_dacgain = Utils.Float6toDouble(ref data, ref loop2, true),
                        Ac_dacgain = Utils.Float6toDouble(ref data, ref loop2, true),
                        Bstr_offset = Utils.Float6toDouble(ref data, ref loop2, true),

                        Ac_dac = Utils.ToShort(ref data, ref loop2),
                        Ac_dacAC = Utils.ToShort(ref data, ref loop2),
                        Calstatus = Utils.ToShort(ref data, ref loop2),
                        Dac_fine = Utils.ToShort(ref data, ref loop2),
                        Adc1a = Utils.ToShort(ref data, ref loop2),
                        Adc1b = Utils.ToShort(ref data, ref loop2),
                        Adc2a = Utils.ToShort(ref data, ref loop2),
                        Adc2b = Utils.ToShort(ref data, ref loop2),

                        Bistat_dac = Utils.ToShort(ref data, ref loop2),
                        Trimdacs = Utils.ToListOfShorts(ref data, 4 * 2, ref loop2),
                        Fs_dac_offset = Utils.ToShort(ref data, ref loop2),
                        Fs_dac_gain = Utils.ToShort(ref data, ref loop2),

                        Pi_id = Utils.ToShort(ref data, ref loop2),
                        Wdata1 = Utils.ToListOfShorts(ref data, 4 * 7, ref loop2),
                        Hdacoffset = Utils.ToSByte(ref data, ref loop2),
                        B1 = Utils.ToSByte(ref data, ref loop2),
                        Fs_adc_Xoffset = Utils.Float6toDouble(ref data, ref loop2, true),
                        Fs_adc_Xgain = Utils.Float6toDouble(ref data, ref loop2, true),
                        Fs_adc_Yoffset = Utils.Float6toDouble(ref data, ref loop2, true),
                        Fs_adc_Ygain = Utils.Float6toDouble(ref data, ref loop2, true),
                        Fdata1 = Utils.ToListOfDoubles(ref data, 2, ref loop2),
                        Calavail = Utils.ToShort(ref data, ref loop2),

                        PGAresiduals = Utils.ToMultiArray(ref data, 5, 2, 5, ref loop2),
                        CR_Cf = Utils.ToMultiArray(ref data, 8, 2, 2, ref loop2),
                        EIS = new List<EISEntry>(),

                        HasData = true
                    };
                    // Reached only when every field has been read. On an exception,
                    // Method.CalibrationData keeps its previous object, because it is assigned
                    // only after the initializer completes.
                    result = RESULT.OK;
                } catch (Exception e) {
                    logger.Error(e, "Exception at ProcessCalibrationData:");
                }
            } else {
                logger.Error("CalibrationData packet has an incorrect length: {0}", data.Length);
            }
            return result;
        }

        /// <summary>
        /// Copies the booster flags of the last integer measurement record into BoostTypeActual.
        /// BoostType follows only when no measurement is running, so a change reported mid-run
        /// reaches BoostType on a later call made once Measuring is false.
        /// </summary>
        internal void SetBoostType() {
            // Flags is compared as an int and cast straight to the enum, so any value becomes a
            // TBoosterType, whether named or not.
            if ((int)BoostTypeActual != ActiveRecord.Flags) {
                BoostTypeActual = (TBoosterType)ActiveRecord.Flags;
            }
            if (!Measuring && BoostTypeActual != BoostType) {
                BoostType = BoostTypeActual;
            }
        }

        /// <summary>
        /// Same rule as SetBoostType, using the flags of the float measurement record.
        /// </summary>
        internal void SetFloatBoostType() {
            if ((int)BoostTypeActual != ActiveFloatRecord.Flags) {
                BoostTypeActual = (TBoosterType)ActiveFloatRecord.Flags;
            }
            if (!Measuring && BoostTypeActual != BoostType) {
                BoostType = BoostTypeActual;
            }
        }

        /// <summary>
        /// Takes BoostType from the "_BoostType" method parameter through GetIntParam, regardless
        /// of Measuring, and leaves BoostTypeActual unchanged.
        /// </summary>
        internal void UpdateBoostType() {
            BoostType = (TBoosterType)GetIntParam("_BoostType");
        }

        /// <summary>
        /// Appends entries to Method.CalibrationData.EIS, so ProcessCalibrationData must have
        /// created that list; if it is missing, the exception is logged and the result is FAILED.
        /// Entries are appended, not replaced, so a repeated packet adds its entries again.
        /// </summary>
        internal RESULT ProcessEISCalibrationData(ref Packet EISCalibrationDataPacket) {
            RESULT result = RESULT.FAILED;
            try {
                byte[] data = EISCalibrationDataPacket.Data;
                // Entries begin at offset 13.
                int ptr = 13;
                // Each entry takes 8 bytes, four sbytes and a 4-byte float, and leftover bytes are
                // ignored: 50 bytes give (50 - 13) / 8 = 4 entries with 5 bytes unread. A packet
                // of 20 bytes or fewer gives a count of zero or less, so nothing is added and the
                // result is OK.
                int nEntries = (EISCalibrationDataPacket.Data.Length - ptr) / 8;
                for (int i = 0; i < nEntries; i++) {
                    EISEntry Entry = new EISEntry {
                        K1 = Utils.ToSByte(ref data, ref ptr),
                        K2 = Utils.ToSByte(ref data, ref ptr),
                        K3 = Utils.ToSByte(ref data, ref ptr),
                        K4 = Utils.ToSByte(ref data, ref ptr),
                        Value = Utils.ToFloat(ref data, ref ptr)
                    };
                    // If an exception stops the loop, entries already added stay in the list even
                    // though the result is FAILED.
                    Method.CalibrationData.EIS.Add(Entry);
                }
                result = RESULT.OK;
            } catch (Exception e) {
                logger.Error(e, "Exception at ProcessEISCalibrationData:");
            }
            return result;
        }

        #endregion public procedures
        /*========================================================================*/
    }
}
