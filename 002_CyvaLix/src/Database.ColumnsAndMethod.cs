/*
 * Declares the enums, technique lookup table and record types shared by the static Database class,
 * plus two routines that read from an SQLite connection. TechniqueTable maps a technique name to
 * the Column shown on each of the X, Y and Z axes, a three-character axis code and an id.
 * GetGarteniaMethodInfo and PointDataRead each turn a dbHash into a connection through
 * GetConnection and do nothing when that yields null. Both catch every exception, log it at Fatal
 * level and return the flag as it stood when the exception was thrown. Most records use sequential
 * layout with Pack = 1, so each field sits right after the previous one with no padding, and
 * PointDataRead fills a caller-supplied array of such records in place.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Data.SQLite;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using MathNet.Numerics.LinearRegression;
using Microsoft.SqlServer.Server;
using System.Linq;

/// <summary>
///	Database Access layer of Gartenia data files
///
/// </summary>
namespace CyvaLix
{
    public static partial class Database
    {
    #region dll enum definitions
    /// <summary>
    /// Values are numbered from 0 in declaration order (AnalysisFitDataId = 0, Analog1 = 1, and so
    /// on), so inserting or moving a name changes the number of every name after it wherever these
    /// values are stored or passed as integers. TechniqueTable uses Zero in axis slots.
    /// </summary>
    public enum Column
        {
            AnalysisFitDataId, Analog1, Analog2, BCR, Capacitance, Capacitance2, Charge, Config2, Cos3x, Cos3y, CosX, CosY,
            CR, Cs, Current, Current2, Cycle, Data1, Data2, Date1, Date2, Default, DeviceStatus, Dummy, Duration,
            EnergyEfficiency, Energy, EnergyCharge, EnergyDischarge, Ext, Flags, FraQuality, Frequency, GainX, GainY,
            HarmonicsHarmonic, HarmonicsFrequency, HarmonicsEabs, HarmonicsIabs, LastEDC, LastIDC, ChargeEfficiency, Level,
            MeasurementPartID, OCP, Ohr, OscilCurrent, OscilIndex, OscilPotential, OverloadE, OverloadI, PointID, Potential,
            Power, Qc, Qd, QcG, QdG, QcV, QdV, Rs, SequenceDepth, SequenceIndex, Sin3x, Sin3y, SinX, SinY, Temperature, Time,
            Tstep, UserCycle, Z1, Z2, Y1, Y2, ZAbs, Phase, Zero, Fdn1, Fdn2, Fdn3, FitParameter, CorrosionTime, CorrosionRate, CorrosionResistance,
            DtDe, DtDeCorrosion, Capacity, CapacityWeight, CapacityVolume, Analog, RST, DQDE
        };

        /// <summary>
        /// Fourteen values numbered 0 to 13 in declaration order; appending at the end keeps the
        /// numbers of the existing names.
        /// </summary>
        public enum DataMeaningType
        {
            XYZ_Ea_Im_Em, XYZ_Ea_Im_I2m, XYZ_Ia_Em_Im, XYZ_T_Im_Em, XYZ_T_Im_I2m, XYZ_T_Em_Im, XYZ_T_Rs_Cs, XYZ_F_Z1_Z2,
            XYZ_Ea_Iac, XYZ_Ea_DtDe, XYZ_Z1_Z2_F, XYZ_T_Em, XYZ_Ea_Im, XYZ_T_Crate_Rp
        }

        /// <summary>
        /// UserDefined is -1 and All is 0, and the rest count on from there: OnlyLevel = 1 up to
        /// OSC = 7.
        /// </summary>
        public enum DataPart
        {
            UserDefined = -1, All = 0, OnlyLevel, Cycle, Level, CH, DCH, ByChannel, OSC
        }

        /// <summary>
        /// Numbered 0 to 6 in declaration order, starting at PF_ALL = 0.
        /// </summary>
        public enum PointFilter
        {
            PF_ALL = 0, PF_FP_PART, PF_LP_PART, PF_FP_CYCLE, PF_LP_CYCLE, PF_LP_CH, PF_LP_DCH
        }

        /// <summary>
        /// None = 0, Mux = 1, Wex = 2; ChannelData carries one of these next to its channel list.
        /// </summary>
        public enum ChannelType
        {
            None=0, Mux, Wex
        }


		/// <summary>
		/// Each value is set explicitly, so moving a name within the list does not change its
		/// number.
		/// </summary>
		public enum Method			// must match the definition in TIMEXP.H
		  {LinearSweep = 0, CyclicVoltammetry = 1, Transients = 2, ElectroAnalysis = 3, Impedance = 4, Corrosion=5};
  
  /// <summary>
  /// Only Error is given a value, so the others follow as Idle = 1 through DisCharging = 6.
  /// GarteniaMeasData stores this enum as a 4-byte int.
  /// </summary>
  public enum DeviceState			// must match the definition in TIMEXP.H
  {Error=0, Idle, OVL, EIS, OCPorRest, Charging, DisCharging};
  #endregion

        /// <summary>
        /// Keys are compared case-sensitively, spaces included, so a lookup needs the exact text,
        /// for example "Tafel Plot" and not "tafel plot". Ids repeat across entries: "Standard",
        /// "ChronoAmperometry", "Constant E" and "Eoc monitor" all use 0, so an Id does not
        /// identify an entry on its own. The initializer calls Add for each pair, so a repeated key
        /// throws when the static fields are initialized, and every later use of Database then
        /// fails with a TypeInitializationException.
        /// </summary>
        internal static readonly Dictionary<string, TechniqueInfo> TechniqueTable = new Dictionary<string, TechniqueInfo>
            {
                {"Standard",                    new TechniqueInfo(Column.Potential, Column.Current,   Column.Zero,       "EI ", 0)},
                {"CurrentAveraging",            new TechniqueInfo(Column.Potential, Column.Current,   Column.Zero,       "EI ", 1)},
                {"TrueLinear",                  new TechniqueInfo(Column.Potential, Column.Current,   Column.Zero,       "EI ", 2)},
                {"Galvanostatic",               new TechniqueInfo(Column.Potential, Column.Current,   Column.Zero,       "EI ", 3)},
                {"ChronoAmperometry",           new TechniqueInfo(Column.Time, Column.Current,         Column.Zero,       "tI ", 0)},
                {"ChronoPotentiometry",         new TechniqueInfo(Column.Time, Column.Potential,       Column.Zero,       "tE ", 1)},
                {"Mixed Mode",                  new TechniqueInfo(Column.Time, Column.Current,         Column.Potential,  "tIE", 3)},
                {"Electrochemical Noise",       new TechniqueInfo(Column.Time, Column.Current,         Column.Potential,  "tIE", 3)},
                {"CycliScan",                   new TechniqueInfo(Column.Time, Column.Current,         Column.Potential,  "tIE", 4)},
                {"Amperometric Detection",      new TechniqueInfo(Column.Time, Column.Current,         Column.Zero,       "tI ", 0)},          // dupl !
                {"Differential Pulse",          new TechniqueInfo(Column.Potential, Column.Current,   Column.Zero,       "EI ", 1)},
                {"Square Wave",                 new TechniqueInfo(Column.Potential, Column.Current,   Column.Zero,       "EI ", 2)},
                {"AC Voltammetry",              new TechniqueInfo(Column.Potential, Column.Current,   Column.Zero,       "EI ", 3)},
                {"Potentiometric Stripping",    new TechniqueInfo(Column.Potential, Column.Zero,       Column.Zero,       "Ed ", 4)},
                {"AC Detection",                new TechniqueInfo(Column.Time, Column.Rs,              Column.Cs,         "tRC", 5)},
                {"Normal Pulse Voltammetry",    new TechniqueInfo(Column.Potential, Column.Current,   Column.Zero,       "EI ", 6)},
                {"Voltammetric Pulse Builder",  new TechniqueInfo(Column.Potential, Column.Current,   Column.Zero,       "EI ", 7)},
                {"Constant E",                  new TechniqueInfo(Column.Z1, Column.Z2,                Column.Frequency,  "12f", 0)},
                {"Constant I",                  new TechniqueInfo(Column.Z1, Column.Z2,                Column.Frequency,  "12f", 1)},
                {"PotentialScan",               new TechniqueInfo(Column.Z1, Column.Z2,                Column.Frequency,  "12f", 2)},
                {"CurrentScan",                 new TechniqueInfo(Column.Z1, Column.Z2,                Column.Frequency,  "12f", 3)},
                {"Eoc monitor",                 new TechniqueInfo(Column.Time, Column.Potential,       Column.Zero,       "tE ", 0)},
                {"Polarization Resistance",     new TechniqueInfo(Column.Potential, Column.Current,   Column.Zero,       "EI ", 1)},
                {"Tafel Plot",                  new TechniqueInfo(Column.Potential, Column.Current,   Column.Zero,       "EI ", 2)},
                {"Potentiodynamic",             new TechniqueInfo(Column.Potential, Column.Current,   Column.Zero,       "EI ", 3)},
                {"Cyclic Polarization",         new TechniqueInfo(Column.Potential, Column.Current,   Column.Zero,       "EI ", 4)},
                {"Galvanic Corrosion",          new TechniqueInfo(Column.Potential, Column.Current,   Column.Zero,       "EI ", 5)},
                {"Corrosion Rate Monitor",      new TechniqueInfo(Column.Time, Column.Zero,            Column.Zero,       "tRK", 6)}
            };


        /// <summary>
        /// Pairs a parameter name with its unit symbol. Format decides whether FormatValue scales
        /// numeric text with a metric prefix or only appends the unit.
        /// </summary>
        internal class MethodParameterUnit
        {
            internal string Name { get; set; }
            internal string Unit { get; set; }
            internal bool Format { get; set; }

            internal MethodParameterUnit(string name, string unit, bool format)
            {
                Name = name;
                Unit = unit;
                Format = format;
            }

            /// <summary>
            /// Text that parses as a double, with Format set, goes through ApplyFormatting. Other
            /// text is returned with " " and the unit appended, or unchanged when Unit is empty. A
            /// null value with an empty Unit returns "".
            /// </summary>
            internal string FormatValue(string value, uint decimalPlaces)
            {
                // Starts as "" so that an exception caught below makes the method return the empty
                // string instead of throwing.
                string s = "";
                try
                {
                    // Double.TryParse uses the current culture, so whether "1,5" parses, and as
                    // what number, depends on the culture of the calling thread.
                    if (Format && Double.TryParse(value, out var number))
                    {
                        s = ApplyFormatting(number, Unit, decimalPlaces);
                    }
                    else
                    {
                        // Example: value "3" with Unit "s" gives "3 s"; the same value with Unit
                        // "" gives "3".
                        if (Unit != "")
                            s = value + " " + Unit;
                        else
                            s = value ?? "";
                    }
                }
                catch (Exception) { }

                return s;
            }

            // Use groupWeight 1024 for bytes
            private string ApplyFormatting(double number, string unitSymbol, uint decimalPlaces, int groupWeight = 1000,
                string unitMultipliers = " kMGTPEZY", string unitDivider = " mµnpfazy")
            {
                // Picks a power of groupWeight for the magnitude, divides by it and prints the
                // scaled number followed by the prefix character and the unit. A zero keeps
                // exponent 0 because the logarithm of 0 is negative infinity. Example with "A" and
                // 2 decimals: 0.0042 has log base 1000 of about -0.79, which floors to -1 and
                // selects 'm', and 0.0042 / 1000^-1 = 4.2 prints "4.20 mA". For 1500000 the log is
                // about 2.06, which floors to 2 and selects 'M', giving "1.50 MA". The sign is
                // kept because only the logarithm uses the absolute value.
                int exponent = 0;

                // Get the group i.e. decimal (1000), if used SI or binary (1024)
                if (number != 0.0)
                {
                    // Taking the floor sends magnitudes from 1 up to just under 1000 to group 0,
                    // from 1000 to group 1, and from 0.001 up to just under 1 to group -1.
                    exponent = (int)Math.Floor(Math.Log(Math.Abs(number)) / Math.Log(groupWeight));
                }

                char? unitChar;
                if (exponent > 0)
                {
                    // Caps the index at the last prefix character (8, 'Y'). Example: 1e33 gives
                    // exponent 11, which is clamped to 8, so the printed number is 1e33 / 1e24 =
                    // 1e9 followed by Y.
                    exponent = Math.Min(exponent, unitMultipliers.Length - 1);

                    unitChar = unitMultipliers[exponent];
                }
                else
                {
                    // Handles exponent 0 as well as negative exponents. Index 0 of unitDivider is
                    // a space, so numbers between 1 and 999 get a space as their prefix, and 12.5
                    // with "V" and 2 decimals prints "12.50  V" with two spaces. Very small values
                    // are clamped at index 8 ('y').
                    exponent = -Math.Min(Math.Abs(exponent), unitDivider.Length - 1);
                    unitChar = unitDivider[-exponent];
                }

                // Divide the number by the 0^(exponent) to get the number according to the exponent wait
                number = number / Math.Pow(groupWeight, exponent);

                // Format the number omitting the ^(exponent) part
                string formated = string.Format(string.Format("{{0:F{0}}} {{1}}{{2}}", decimalPlaces)
                    , number, unitChar, unitSymbol);

                // The inner string.Format turns decimalPlaces into a pattern such as "{0:F2}
                // {1}{2}" (the doubled braces survive as single braces). The outer call then fills
                // in the scaled number, the prefix character and the unit symbol.
                return formated;
            }
        }

        /// <summary>
        /// With Pack = 1 the int is followed directly by 60 doubles in twenty groups of three, for
        /// 4 + 480 = 484 bytes. Any change to field order or type changes the byte layout that code
        /// reading these records as raw memory relies on.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FitResultRec
        {
            public int RowId;
            public double Fdn_1;
            public double Fdn_2;
            public double Fdn_3;

            public double Fdh_1;
            public double Fdh_2;
            public double Fdh_3;

            public double Z2M_1;
            public double Z2M_2;
            public double Z2M_3;

            public double Z2F_1;
            public double Z2F_2;
            public double Z2F_3;

            public double Z3M_1;
            public double Z3M_2;
            public double Z3M_3;

            public double Z3F_1;
            public double Z3F_2;
            public double Z3F_3;

            public double II1_1;
            public double II1_2;
            public double II1_3;

            public double II2_1;
            public double II2_2;
            public double II2_3;

            public double II3_1;
            public double II3_2;
            public double II3_3;

            public double IO1_1;
            public double IO1_2;
            public double IO1_3;

            public double IO2_1;
            public double IO2_2;
            public double IO2_3;

            public double IO3_1;
            public double IO3_2;
            public double IO3_3;

            public double IOR_1;
            public double IOR_2;
            public double IOR_3;

            public double VI1_1;
            public double VI1_2;
            public double VI1_3;

            public double VI2_1;
            public double VI2_2;
            public double VI2_3;

            public double VI3_1;
            public double VI3_2;
            public double VI3_3;

            public double VO1_1;
            public double VO1_2;
            public double VO1_3;

            public double VO2_1;
            public double VO2_2;
            public double VO2_3;

            public double VO3_1;
            public double VO3_2;
            public double VO3_3;

            public double VOR_1;
            public double VOR_2;
            public double VOR_3;
        }

        /// <summary>
        /// Mutable record with public setters and a parameterless constructor, so instances can be
        /// filled with object initializers. retries is a public field starting at 0, not a
        /// property.
        /// </summary>
        public class PointPagedData
        {
            public uint PointID { get; set; }
            public uint MeasId { get; set; }
            public uint Cycle { get; set; }
            public uint Task { get; set; }
            public double Flags { get; set; }
            public int EOvl { get; set; }
            public int IOvl { get; set; }
            public double Time { get; set; }
            public double RelativeTime { get; set; }
            public double Current { get; set; }
            public double Potential { get; set; }
            public double Frequency { get; set; }
            public double Z1 { get; set; }
            public double Z2 { get; set; }
            public string CurrentRange { get; set; }
            public string StatusString { get; set; }
            public int retries = 0;
            public PointPagedData() { }
        }

        /// <summary>
        /// Private, so only code inside Database can use it. Its string fields make it a
        /// non-blittable struct, unlike the packed numeric records.
        /// </summary>
        private struct FitDataResult
        {
            public String Par;
            public bool Fixed;
            public double Value;
            public double Error;
            public double Min;
            public double Max;
            public String Unit;
        }

        /// <summary>
        /// Public value/name/unit triple. Its strings are references, so a copy of the struct
        /// shares the same string instances.
        /// </summary>
        public struct FitParData
        {
                public double Value;
                public String Par;
                public String Unit;
        }

        /// <summary>
        /// Plain key/value pair. The parameterless constructor leaves both Key and Value null until
        /// they are set.
        /// </summary>
        public class MethodParameter
        {
            public string Key { get; set; }
            public string Value { get; set; }

            public MethodParameter() { }

            public MethodParameter(string key, string value)
            {
                Key = key;
                Value = value;
            }
        }

        #region internal database handling


        /// <summary>
        /// NLog logger named after the class. ConditionalTrace calls are marked
        /// Conditional("DEBUG"), so they and their argument expressions, such as res.ToString(),
        /// drop out of release builds. Fatal is always compiled.
        /// </summary>
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        // dbHash, Database-connection
        private static readonly ConcurrentDictionary<int, GarteniaDatabaseInfo> DbConnectionList = new ConcurrentDictionary<int, GarteniaDatabaseInfo>();
        #endregion

        #region public database function

        /// <summary>
        /// Builds one semicolon-separated string from three queries run in order: serial number,
        /// PConfig1 and firmware version from devicerecord, then the start and end time of
        /// measurement measId, then any SoftwareVersion rows from metadata. Each part is appended
        /// only when its query returns rows. If a part is missing, the later values move to earlier
        /// positions, so callers that split on ';' must handle a varying field count. The ref
        /// string is marshaled as a BSTR.
        /// </summary>
        public static bool GetGarteniaMethodInfo(int dbHash, int measId, [MarshalAs(UnmanagedType.BStr)] ref string valStr)
        {
            logger.ConditionalTrace("> GetGarteniaMethodInfo {0}", measId);
            // The caller's incoming text is discarded, so the result is "" whenever no connection
            // is found or the first query yields nothing.
            valStr = String.Empty;
            bool res = false;

            try
            {
                // A null connection skips every query and returns false with the empty string.
                SQLiteConnection conn = GetConnection(dbHash);
                if (conn != null)
                {
                    // The three aliases of devicerecord are cross-joined, each filtered to one
                    // key, so a row exists only when all three keys are present. If a key appears
                    // twice, the join yields one row for each combination of matching values.
                    string query = string.Empty;

                    query = "SELECT ";
                    query += "  DevRec_Sn.v as SN, ";
                    query += "  DevRec_Conf.v as PConfig1, ";
                    query += "  DevRec_Fw.v as FW ";
                    query += "FROM ";
                    query += "  devicerecord DevRec_Sn, ";
                    query += "  devicerecord DevRec_Conf, ";
                    query += "  devicerecord DevRec_Fw ";
                    query += "WHERE ";
                    query += "  DevRec_Sn.k = 'SerialNumber' ";
                    query += "AND ";

                    query += "  DevRec_Conf.k = 'PConfig1' ";
                    query += "AND ";

                    query += "  DevRec_Fw.k = 'FirmwareVersion' ";

                    using (SQLiteCommand command = new SQLiteCommand(query, conn))
                    {
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            // break keeps only the first row of the join. GetString throws on a
                            // NULL or non-text value, which sends control to the outer catch
                            // before res is set.
                            while (reader.Read())
                            {       // rest retun limited data, date-info required for light settings
                                valStr = valStr + reader.GetString(0);
                                valStr = valStr + ";";
                                valStr = valStr + reader.GetString(1);
                                valStr = valStr + ";";
                                valStr = valStr + reader.GetString(2);
                                break;
                            }
                            // Set even when no row came back, so true here means the query ran,
                            // not that device data was found. From this point on, an exception in
                            // a later query is logged while the method still returns true with the
                            // text gathered so far.
                            res = true;
                        }
                    }

                    // Selects by measurement_id. The time pair is appended once for each row
                    // returned, each pair led by its own ';'.
                    query = "SELECT ";
                    query += "  measurement.start_time, ";
                    query += "  measurement.end_time ";
                    query += "FROM ";
                    query += "  measurement ";
                    query += "WHERE ";
                    query += $"  measurement.measurement_id = {measId}";

                    using (SQLiteCommand command = new SQLiteCommand(query, conn))
                    {
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                valStr = valStr + ";";
                                DateTime date;
                                // A NULL start time, or one that GetDateTime cannot convert,
                                // becomes the current local time. Every row found therefore still
                                // contributes two date fields.
                                if (!reader.IsDBNull(0))
                                {
                                    try
                                    {
                                        date = reader.GetDateTime(0);
                                    }
                                    catch
                                    {
                                        date = DateTime.Now;
                                    }
                                }
                                else
                                {
                                    date = DateTime.Now;
                                }

                                valStr = valStr + ConvertDateTime(date);
                                valStr = valStr + ";";

                                // The end time follows the same rule as the start time: a NULL or
                                // unreadable value becomes the current local time.
                                if (!reader.IsDBNull(1))
                                {
                                    try
                                    {
                                        date = reader.GetDateTime(1);
                                    }
                                    catch (Exception)
                                    {
                                        date = DateTime.Now;
                                    }
                                }
                                else
                                {
                                    date = DateTime.Now;
                                }
                                valStr = valStr + ConvertDateTime(date);
                            }
                            res = true;
                        }
                    }

                    // Each SoftwareVersion row adds ";" and its value. When no such row exists,
                    // nothing is added and the string ends after the end time.
                    query = "SELECT ";
                    query += "  metadata.value ";
                    query += "FROM ";
                    query += "  metadata ";
                    query += "WHERE ";
                    query += $"  metadata.key = 'SoftwareVersion' ";

                    using (SQLiteCommand command = new SQLiteCommand(query, conn))
                    {
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {       // software is available in v6/v7
                                valStr = valStr + ";";
                                valStr = valStr + reader.GetString(0);
                            }
                            res = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logs and swallows the exception. The caller sees only the returned flag and
                // whatever valStr held when the exception was thrown.
                logger.Fatal(e, "Exception in GetGarteniaMethodInfo");
            }
            logger.ConditionalTrace("< GetGarteniaMethodInfo {0} string={1}", res.ToString(), valStr);
            return res;
        }

        /// <summary>
        /// The time is written in 24-hour form without fractions of a second. In .NET custom
        /// formats ':' is replaced by the current culture's time separator, while '-' is copied
        /// literally.
        /// </summary>
        public static string ConvertDateTime(DateTime dtString)
        {
            return dtString.ToString("yyyy-MM-dd HH:mm:ss");
        }

        #endregion


        #region new XYZ_Raw read
        /// <summary>
        /// Fills garteniaPointData with XYZ or impedance points whose point_id is in pStart..pEnd,
        /// both ends included, and returns the row count in length. SizeParamIndex 5 refers to
        /// length, the sixth parameter counting from zero.
        /// </summary>
        public static bool PointDataRead(int dbHash,
                                         PointDataType pointDataType,
                                         uint pStart,
                                         uint pEnd,
                                         [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 5)] GarteniaPointData[] garteniaPointData,
                                         out uint length)
        {
            // Chooses one of six queries by database version and point type. Version 9 and above
            // also selects measurementpart.measvalue. Versions 7 and 8 read wexchannel. Older
            // versions select the constant 1 as the channel. Rows are written from index 0 of the
            // caller's array. If the array is shorter than the number of rows, the write past its
            // end throws, the read ends with false, and length holds the count written before
            // that.
            logger.ConditionalTrace("> PointDataRead {0} {1} {2}", pointDataType, pStart, pEnd);
            length = 0;
            bool res = false;
            try
            {
                SQLiteConnection conn = GetConnection(dbHash);
                if (conn != null)
                {
                    // The version decides which columns the queries name and whether column 10 is
                    // read below, so both choices must use this same value.
                    int databaseVersion = GetDatabaseVersion(conn);

                    string query = "";

                    // For FRA reads, X, Y and Z are filled from pointfra's Z1, Z2 and f. The
                    // filter on point.point_id keeps only pointfra rows that have a matching point
                    // row.
                    if (databaseVersion >= 9)
                        {
                        if (pointDataType == PointDataType.PointData_XYZ)
                        {
                            query = "SELECT point.point_id, point.x, point.y, point.z, point.q, measurementpart.cycle, measurementpart.level, measurementpart.sequenceindex, measurementpart.wexchannel, measurementpart.measurementpart_id, measurementpart.measvalue ";
                            query += $"FROM point LEFT OUTER JOIN measurementpart ON measurementpart.measurementpart_id = point.measurementpart_id WHERE point.point_id >= {pStart} and point.point_id <= {pEnd}";
                        }
                        else
                        {
                            query = "SELECT pointfra.point_id, pointfra.Z1, pointfra.Z2, pointfra.f, point.q, measurementpart.cycle, measurementpart.level, measurementpart.sequenceindex, measurementpart.wexchannel, measurementpart.measurementpart_id, measurementpart.measvalue ";
                            query += $" FROM pointfra LEFT OUTER JOIN point ON point.point_id  = pointfra.point_id LEFT OUTER JOIN measurementpart ON measurementpart.measurementpart_id = point.measurementpart_id WHERE point.point_id >= {pStart} and point.point_id <= {pEnd}";
                        }
                    }
                    else if (databaseVersion >= 7)
                        {
                        if (pointDataType == PointDataType.PointData_XYZ)
                        {
                            query = "SELECT point.point_id, point.x, point.y, point.z, point.q, measurementpart.cycle, measurementpart.level, measurementpart.sequenceindex, measurementpart.wexchannel, measurementpart.measurementpart_id ";
                            query += $"FROM point LEFT OUTER JOIN measurementpart ON measurementpart.measurementpart_id = point.measurementpart_id WHERE point.point_id >= {pStart} and point.point_id <= {pEnd}";
                        }
                        else
                        {
                            query = "SELECT pointfra.point_id, pointfra.Z1, pointfra.Z2, pointfra.f, point.q, measurementpart.cycle, measurementpart.level, measurementpart.sequenceindex, measurementpart.wexchannel, measurementpart.measurementpart_id ";
                            query += $" FROM pointfra LEFT OUTER JOIN point ON point.point_id  = pointfra.point_id LEFT OUTER JOIN measurementpart ON measurementpart.measurementpart_id = point.measurementpart_id WHERE point.point_id >= {pStart} and point.point_id <= {pEnd}";
                        }
                    }
                    else
                        {
                        // Below version 7 the query selects the literal 1 in place of a channel
                        // column, so every point reads back on channel 1.
                        if (pointDataType == PointDataType.PointData_XYZ)
                            {
                            query = "SELECT point.point_id, point.x, point.y, point.z, point.q, measurementpart.cycle, measurementpart.level, measurementpart.sequenceindex,  1, measurementpart.measurementpart_id ";
                            query += $" FROM point LEFT OUTER JOIN measurementpart ON measurementpart.measurementpart_id = point.measurementpart_id WHERE point.point_id >= {pStart} and point.point_id <= {pEnd}";
                        }
                        else
                        {
                            query = "SELECT pointfra.point_id, pointfra.Z1, pointfra.Z2, pointfra.f, point.q, measurementpart.cycle, measurementpart.level, measurementpart.sequenceindex, 1, measurementpart.measurementpart_id ";
                            query += $" FROM pointfra LEFT OUTER JOIN point ON point.point_id  = pointfra.point_id LEFT OUTER JOIN measurementpart ON measurementpart.measurementpart_id = point.measurementpart_id WHERE point.point_id >= {pStart} and point.point_id <= {pEnd}";
                        }
                    }

                    using (SQLiteCommand command = new SQLiteCommand(query, conn))
                    {
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                garteniaPointData[length].id = reader.GetInt32(0);
                                garteniaPointData[length].X = reader.GetDouble(1);
                                garteniaPointData[length].Y = reader.GetDouble(2);
                                garteniaPointData[length].Z = reader.GetDouble(3);
                                // q may be NULL, and GetDouble would throw on it, so a NULL charge
                                // is stored as 0.
                                if (!reader.IsDBNull(4))
                                    garteniaPointData[length].Q = reader.GetDouble(4);
                                else
                                    garteniaPointData[length].Q = 0;
                                // These columns come from the LEFT OUTER JOIN. A point without a
                                // matching measurementpart row gives NULL here, GetInt32 throws on
                                // it, and the read ends with false.
                                garteniaPointData[length].Cycle = reader.GetInt32(5);
                                garteniaPointData[length].Level = reader.GetInt32(6);
                                garteniaPointData[length].SeqId = reader.GetInt32(7);
                                garteniaPointData[length].Chan = reader.GetInt32(8);
                                garteniaPointData[length].MeasPart = reader.GetInt32(9);
                                // Must match the version test that built the query: column 10
                                // exists only in the version 9 queries, and older files report a
                                // MeasValue of 0.0.
                                if (databaseVersion >= 9)
                                {
                                    garteniaPointData[length].MeasValue = reader.GetDouble(10);
                                }
                                else
                                {
                                    garteniaPointData[length].MeasValue = 0.0;
                                }
                                // length is both the next write index and the final row count, so
                                // it equals the number of rows read when the loop ends without
                                // error.
                                length++;
                            }
                        }
                    }

                    // Reached only after every row has been read, so true means the whole range
                    // was copied.
                    res = true;
                }
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in PointDataRead");
            }
            logger.ConditionalTrace("< PointDataRead {0}", res.ToString());
            return res;
        }
        #endregion

        #region helper
        public class AssemblyVersionAttribute
        {
        }
        #endregion

  #region public dll structs
  /// <summary>
  /// 32 bytes with Pack = 1: three doubles, one int and the int-sized DeviceState.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct GarteniaMeasData
  {
    public double Time;
    public double Potential;
    public double Current;
    public int currentTask;
    public DeviceState LastStat;
  }

  /// <summary>
  /// 28 bytes with Pack = 1: three doubles followed by the int.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct GarteniaPreData
  {
    public double T;
    public double Y;
    public double Z;
    public int MeasPart;
  }
    /// <summary>
    /// 20 bytes with Pack = 1. The int comes first here, unlike GarteniaPreData, where it comes
    /// last.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct GarteniaOcpData
    {
        public int PartId;
        public double T;
        public double E;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct GarteniaDrtData_Eis
            {
                // view4 EIS data (read/write) 
                public double Xaxis1;
                public double Xaxis2;
                public double YAxis1;
                public double YAxis2;
            };

            /// <summary>
            /// 16 bytes with Pack = 1: two doubles.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GarteniaDrtData_Drt
        {
            // view4+ DRT data
            // view5.03 new structure of 'DRT'
            public double Xaxis;
            public double Yaxis;
        };

        /// <summary>
        /// A single double, so an array of these has the same bytes as a double array.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct GarteniaFraData
        {
            public double Val;
        };

		/// <summary>
		/// A single byte with default sequential layout, so an array of these has the same bytes as
		/// a byte array.
		/// </summary>
		public struct GarteniaMtDataPackage	// SimplePackage
		{
			public byte Val;
		};

		/// <summary>
		/// Same layout as GarteniaMtDataPackage: one byte per element.
		/// </summary>
		public struct GarteniaAnaPackage	// SimplePackage
		{
			public byte Val;
		};

        /// <summary>
        /// 28 bytes with Pack = 1: an int followed by three doubles, the same layout as
        /// GarteniaFitResultKKPackage.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct GarteniaFitResultTimePackage
	{
		public int RowId;
		public double valX;
		public double valY;
		public double valZ;
	};

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct GarteniaFitResultKKPackage
    {
            public int RowId;
            public double valX;
            public double valY;
            public double valZ;
        };

  /// <summary>
  /// 32 bytes with Pack = 1: four ints followed by two doubles.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct GarteniaAnalogData
  {
    public int pointid;
    public int cycle;
    public int level;
    public int channel;
    public double X;
    public double E;
  }


  /// <summary>
  /// 64 bytes with Pack = 1. PointDataRead fills every field. For XYZ reads, X, Y and Z hold the
  /// point's x, y and z; for FRA reads they hold Z1, Z2 and the frequency. Chan is 1 for files
  /// below version 7, and MeasValue is 0 for files below version 9.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct GarteniaPointData
  {
    public int id;
    public double X;
    public double Y;
    public double Z;
    public double Q;
    public int Cycle;
    public int Level;
    public int SeqId;
    public int Chan;
    public int MeasPart;
    public double MeasValue;
    };
    #endregion
    #region public dll struct for CCV-Analysis (UI), ChargeDischarge (UI), also exposed to other xhc-application
    /// <summary>
    /// All four fields are doubles, including ID.
    /// </summary>
    public struct GarteniaPointId
    {
      public double ID;
      public double X;
      public double Y;
      public double Z;
  }

    /// <summary>
    /// emOverride = 0, emAppend = 1.
    /// </summary>
    public enum ExportMode {emOverride, emAppend};

  /// <summary>
  /// ImpedancePart is a bit set. For example, (ImpedancePart &amp; 4) != 0 tests bit 2 and
  /// (ImpedancePart &amp; 2) != 0 tests bit 1, so a value of 6 has both bits set.
  /// </summary>
  public struct ImpedanceBreakdown
  {
    public int ImpedancePart; // bit2: charging part, bit1: measured part, bit0: measurement to skip or measurement
    public int Level;
    public int chargeCycle;
  }

  /// <summary>
  /// UsedChannel is an array, so copying the struct copies only the reference, and both copies then
  /// see changes to the same elements.
  /// </summary>
  public struct ChannelData
  {
    public int[] UsedChannel;
    public ChannelType ChannelType;
  }

  /// <summary>
  /// Three ints that tie a measurement part to a span of point ids.
  /// </summary>
  public struct ImpedancePart
  {
    public int MeasurementPartId;
    public int PointIdStart;
    public int PointIdEnd;
  }

  /// <summary>
  /// Both dictionaries are references and are null in default(FitBreakdown), so they must be
  /// created before use.
  /// </summary>
  public struct FitBreakdown
  {
    public Dictionary<int, System.String> fitInfo;
    public Dictionary<int, List<int>> idsPerFitID;
  }

  /// <summary>
  /// Five doubles describing a fit; a default instance has all of them at 0.
  /// </summary>
  public struct FitQuality
  {
    public double R;
    public double RSquared;
    public double CoefficientOfDetermination;
    public double StandardError;
    public double PopulationStandardError;
  }

  /// <summary>
  /// Eight ints; a default instance has every index at 0.
  /// </summary>
  public struct CycleIndices
  {
    public int Cycle;
    public int Level;
    public int ChargeCycle;
    public int SequenceIndex;
    public int SequenceDepth;
    public int MuxChannel;
    public int WexChannel;
    public int PointID;
  }
  #endregion

    #region internal dll structs
    /// <summary>
    /// Table, field and unit are kept as plain strings set once in the constructor, with public
    /// setters for later changes.
    /// </summary>
    internal class SQLInfo
        {
            public string Table { get; set; }
            public string Field { get; set; }
            public string Unit { get; set; }

            public SQLInfo(string table, string field, string unit)
            {
                Table = table;
                Field = field;
                Unit = unit;
            }
        }
    /// <summary>
    /// Entries in TechniqueTable are shared, mutable instances, so setting X, Y, Z, XYZ or Id on
    /// one entry changes what every later lookup of that technique returns.
    /// </summary>
    internal class TechniqueInfo
        {
            public Column X { set; get; }
            public Column Y { set; get; }
            public Column Z { set; get; }
            public string XYZ { set; get; }
            public int Id { set; get; }
            public TechniqueInfo(Column x, Column y, Column z, string xyz, int id)
            {
                X = x;
                Y = y;
                Z = z;
                XYZ = xyz;
                Id = id;
            }
        };
    #endregion

    #region public dll structs E-Analyse

    /// <summary>
    /// Chooses the table PointDataRead reads: PointData_XYZ (0) reads point, and any other value,
    /// PointData_FRA (1) included, reads pointfra.
    /// </summary>
    public enum PointDataType
    {
        PointData_XYZ = 0,
        PointData_FRA = 1
    };

    public struct GarteniaPoint
    {
        public double X;
        public double Y;
        public double Z;
    };

    /// <summary>
    /// The arrays are references and are null in default(AnalysisData). The two FitQuality values
    /// are embedded structs, so copying the struct copies them.
    /// </summary>
    public struct AnalysisData
    {
            public GarteniaPoint[] dataAnalysis;
            public Double[] fittingParametersXY;
            public Double[] fittingParametersXZ;
            public FitQuality fitQualityY;
            public FitQuality fitQualityZ;
    }

    #endregion
    }
}
