/*
 * Declares the records the database code fills and passes around. Two sequentially laid-out
 * structs hold point and signal fields, and a struct holds task counts per cycle.
 * GarteniaDatabaseInfo bundles two SQLite connections with concurrent maps of per-measurement
 * state keyed by int. MeasurementData holds that state and turns its stored method and technique
 * strings into numeric ids, -1 when unknown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace CyvaLix
{
    // ReSharper disable once InconsistentNaming
    public static partial class Database
    {
        /// <summary>
        /// Sequential layout keeps the fields in declaration order in memory, and CharSet.Ansi
        /// marshals the string fields as ANSI strings when the struct crosses into native code.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct PointMetaData
        {
            public uint PointID;
            public double CR;
            public double BCR;
            public double Flags;
            public int EOvl;
            public int IOvl;
            public double Time;
            public int Ext;
            public double X;
            public double Current;
            public double Potential;
            public string CrString;
            public string StatusString;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct SignalViewData
        {
            public uint PointID;
            public double Frequency;
            public double Cr;
            public double Status;
            public double GainX;
            public double GainY;
            public double Config2;
            public double LastEDC;
            public double LastIDC;
            public double Ocp;
            public double Date1;
            public double Date2;
            public double BCR;
            public double Z1;
            public double Z2;
            public double F15;
            public double F16;
            public double CosX;
            public double SinX;
            public double CosY;
            public double SinY;
            public double Duration;
            public double F22;
            public double F23;
            public double Cos3x;
            public double Sin3x;
            public double Cos3y;
            public double Sin3y;
            public double Data1;
            public double Data2;
            public double FraQuality;
            public double Ohr;
            public double Dummy;
            public double Phase;
            public double Zabs;
            public string Date;
            public string CrString;
            public string StatusString;
        }
        public delegate void StringCallBack(string s);
        public struct TaskDistribution
        {
            public int StatusToken;
            public int Cycles;
            public int TotalTasks;
            public Dictionary<int, List<int>> TasksPerCycleDistribution;
            public Dictionary<int, List<int>> ChargeTasksPerCycle;
            public Dictionary<int, List<int>> DisChargeTasksPerCycle;
            public Dictionary<int, List<ImpedanceBreakdown>> ImpedanceDistribution;
            public Dictionary<int, List<ImpedanceBreakdown>> ImpedanceBreakdown;
        }
    }

    /// <summary>
    /// Holds the two SQLite connections and the per-measurement maps for one database; the
    /// concurrent dictionaries allow access from several threads.
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    internal class GarteniaDatabaseInfo
    {

        public SQLiteConnection DBConnection { get; set; }
        public SQLiteConnection DBConnectionCalc { get; set; }

        /// <summary>
        /// True only for more than one measurement entry; an empty map or a single entry gives
        /// false.
        /// </summary>
        public bool IsBatch => Measurement.Count > 1;
        public ConcurrentDictionary<int, MeasurementData> Measurement = new ConcurrentDictionary<int, MeasurementData>();
        public ConcurrentDictionary<int, CycliScanData> CycliScanTasks = new ConcurrentDictionary<int, CycliScanData>();
    }
    internal class CycliScanData
    {
        public string Action { get; set; }
        public string Mode { get; set; }
        public string Tech { get; set; }
    }
    internal class MixedModeStage
    {
        public bool EISScanI { get; set; }
        public bool EISScanE { get; set; }
        /// <summary>
        /// True when either the current-mode or the potential-mode EIS scan flag is set.
        /// </summary>
        public bool EISScan => EISScanE || EISScanI;
    }

    public class CycleData
    {
        public double Qc0 { get; set; }
        public double Qd0 { get; set; }
        public double Qc1 { get; set; }
        public double Qd1 { get; set; }
        public double Ec0 { get; set; }
        public double Ed0 { get; set; }
        public double Ec1 { get; set; }
        public double Ed1 { get; set; }
        public double U { get; set; }
        public int Pointid_c0 { get; set; }
        public int Pointid_c1 { get; set; }
        public int Pointid_d0 { get; set; }
        public int Pointid_d1 { get; set; }

    }

    /// <summary>
    /// Per-measurement state, including how far calculations have progressed by point, harmonic
    /// point and user cycle.
    /// </summary>
    internal class MeasurementData
    {
        public string Method { get; set; }
        public string Technique { get; set; }
        public Database.DataMeaningType DataMeaning { get; set; }
        public ExtraDataParts DataParts { get; set; }
        public int NumberOfAnalogInputs { get; set; }
        public bool Finished { get; set; }
        public int LastCalculatedPointID { get; set; }
        public int LastCalculatedHarmonicPointID { get; set; }
        public int LastCalculatedUserCycle { get; set; }
        public bool MultiChannel { get; set; }
        public ConcurrentDictionary<int, MixedModeStage> MixedModeStages = new ConcurrentDictionary<int, MixedModeStage>();
        /// <summary>
        /// Return the MethodId for this method string. See definition of Method enum in Database.cs
        /// </summary>
        public int MethodId
        {
            // Enum.TryParse accepts a matching member name, case-sensitively, and also any numeric
            // string, so "3" gives 3 whether or not such a member exists. A null or unmatched
            // string leaves -1.
            get
            {
                var result = -1;
                if (Enum.TryParse(Method, out Database.Method method))
                {
                    result = (int)method;
                }
                return result;
            }
        }
        public int TechniqueId
        {
            // -1 when the technique string is not a key of Database.TechniqueTable; otherwise that
            // entry's Id.
            get
            {
                var result = -1;
                if (Database.TechniqueTable.ContainsKey(Technique))
                {
                    result = Database.TechniqueTable[Technique].Id;
                }
                return result;
            }
        }
    }
}
