/*
 * Maps each Database.Column to how it is read. For SQL columns that is a table group, a SQL
 * expression and a unit. For columns derived from the two impedance parts it is a formula computed
 * in code. The static ColumnTable answers GetTable, GetField and the plain GetUnitString, and a
 * column absent from it gives an empty string rather than an exception. For the analog columns,
 * the connection-aware GetUnitString reads the measurement's method parameters through
 * Database.GetMethodParam. It first reads a flag that picks one of two unit parameters, then reads
 * that unit, and falls back to the static unit when the unit is empty. Labels follow the same flag
 * but have no fallback.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace CyvaLix
{
    internal static class ColumnInfo
    {
        /// <summary>
        /// Each entry gives a table group, a SQL expression and a unit, and many expressions
        /// compute rather than select. Capacity divides charge by 3600 to turn coulombs into
        /// ampere-hours. IFNULL turns a NULL result, such as SQLite's result for dividing by zero
        /// or by a missing active mass, into 0. Cs is -1/(Z2·2πf) in farads. OscilIndex maps ROWID
        /// 1 to 0, ROWID 32 to 1.0 and ROWID 33 back to 0, cycling in steps of 1/31. Entries with
        /// an empty expression, such as Potential, Current, ZAbs or Phase, give an empty string
        /// from GetField.
        /// </summary>
        private static readonly Dictionary<Database.Column, Database.SQLInfo> ColumnTable = new Dictionary<Database.Column, Database.SQLInfo>()
        {
            {Database.Column.Zero, new Database.SQLInfo("", "0", "") },
            {Database.Column.Default, new Database.SQLInfo("", "0", "") },
            {Database.Column.Time, new Database.SQLInfo("point", "p.t", "s") },
            {Database.Column.Potential, new Database.SQLInfo("point", "", "V") },
            {Database.Column.Current, new Database.SQLInfo("point", "", "A") },
            {Database.Column.Current2, new Database.SQLInfo("point", "", "A") },
            {Database.Column.Charge, new Database.SQLInfo("point", "p.q", "C") },
            {Database.Column.PointID, new Database.SQLInfo("point", "p.point_id", "") },

            {Database.Column.Analog1, new Database.SQLInfo("analog", "An1", "V") },
            {Database.Column.Analog2, new Database.SQLInfo("analog", "An2", "V") },
            {Database.Column.Temperature, new Database.SQLInfo("analog", "An2", "V") },

            {Database.Column.MeasurementPartID, new Database.SQLInfo("measurementpart", "part.measurementpart_id", "") },
            {Database.Column.Cycle, new Database.SQLInfo("measurementpart", "part.cycle", "") },
            {Database.Column.Level, new Database.SQLInfo("measurementpart", "part.level", "") },
            {Database.Column.Tstep, new Database.SQLInfo("measurementpart", "part.tstep", "") },
            {Database.Column.SequenceIndex, new Database.SQLInfo("measurementpart", "part.sequenceindex", "") },
            {Database.Column.SequenceDepth, new Database.SQLInfo("measurementpart", "part.sequencedepth", "") },
            {Database.Column.UserCycle, new Database.SQLInfo("measurementpart", "part.usercycle", "Cycle") },

            {Database.Column.OverloadE, new Database.SQLInfo("point_expanded_status", "p.eovl", "") },
            {Database.Column.OverloadI, new Database.SQLInfo("point_expanded_status", "p.iovl", "") },
            {Database.Column.Ext, new Database.SQLInfo("point_expanded_status", "p.ext", "") },
            {Database.Column.Flags, new Database.SQLInfo("point_expanded_status", "p.flags", "") },
            {Database.Column.CR, new Database.SQLInfo("point_expanded_status", "p.cr", "") },
            {Database.Column.BCR, new Database.SQLInfo("point_expanded_status", "p.bcr", "") },

            {Database.Column.Frequency, new Database.SQLInfo("pointfra", "pf.f", "Hz") },
            {Database.Column.Z1, new Database.SQLInfo("pointfra", "pf.z1", "Ohm") },
            {Database.Column.Z2, new Database.SQLInfo("pointfra", "pf.z2", "Ohm") },
            {Database.Column.Y1, new Database.SQLInfo("pointfra", "", "") },
            {Database.Column.Y2, new Database.SQLInfo("pointfra", "", "") },
            {Database.Column.ZAbs, new Database.SQLInfo("", "", "") },
            {Database.Column.Phase, new Database.SQLInfo("", "", "") },
            {Database.Column.DeviceStatus, new Database.SQLInfo("pointfra", "pf.devicestatus", "") },
            {Database.Column.GainX, new Database.SQLInfo("pointfra", "pf.gainx", "") },
            {Database.Column.GainY, new Database.SQLInfo("pointfra", "pf.gainy", "") },
            {Database.Column.Config2, new Database.SQLInfo("pointfra", "pf.config2", "") },
            {Database.Column.LastEDC, new Database.SQLInfo("pointfra", "pf.lastedc", "") },
            {Database.Column.LastIDC, new Database.SQLInfo("pointfra", "pf.lastidc", "") },
            {Database.Column.OCP, new Database.SQLInfo("pointfra", "pf.ocp", "") },
            {Database.Column.Date1, new Database.SQLInfo("pointfra", "pf.date1", "") },
            {Database.Column.Date2, new Database.SQLInfo("pointfra", "pf.date2", "") },
            {Database.Column.CosX, new Database.SQLInfo("pointfra", "pf.cosx", "") },
            {Database.Column.SinX, new Database.SQLInfo("pointfra", "pf.sinx", "") },
            {Database.Column.CosY, new Database.SQLInfo("pointfra", "pf.cosy", "") },
            {Database.Column.SinY, new Database.SQLInfo("pointfra", "pf.siny", "") },
            {Database.Column.Duration, new Database.SQLInfo("pointfra", "pf.duration", "s") },
            {Database.Column.Cos3x, new Database.SQLInfo("pointfra", "pf.cos3x", "") },
            {Database.Column.Sin3x, new Database.SQLInfo("pointfra", "pf.sin3x", "") },
            {Database.Column.Cos3y, new Database.SQLInfo("pointfra", "pf.cos3y", "") },
            {Database.Column.Sin3y, new Database.SQLInfo("pointfra", "pf.sin3y", "") },
            {Database.Column.Data1, new Database.SQLInfo("pointfra", "pf.data1", "") },
            {Database.Column.Data2, new Database.SQLInfo("pointfra", "pf.data2", "") },
            {Database.Column.FraQuality, new Database.SQLInfo("pointfra", "pf.fraquality", "") },
            {Database.Column.Ohr, new Database.SQLInfo("pointfra", "pf.ohr", "") },
            {Database.Column.Dummy, new Database.SQLInfo("pointfra", "pf.dummy", "") },
            {Database.Column.Rs, new Database.SQLInfo("pointfra", "pf.Z1", "Ohm") },
            {Database.Column.Cs, new Database.SQLInfo("pointfra", "-1/(pf.z2*pf.f*6.2831853071795862)", "F") },

            {Database.Column.OscilIndex, new Database.SQLInfo("pointdata", "((pd.ROWID-1)%32)/31.0", "") },
            {Database.Column.OscilCurrent, new Database.SQLInfo("pointdata", "pd.i", "A") },
            {Database.Column.OscilPotential, new Database.SQLInfo("pointdata", "pd.e", "V") },

            {Database.Column.Power, new Database.SQLInfo("calculated", "calc.power", "W") },
            {Database.Column.DQDE, new Database.SQLInfo("calculated", "calc.dQdE", "dE/dQ") },
            {Database.Column.EnergyEfficiency, new Database.SQLInfo("cycledata", "IFNULL(ABS(Ud/Uc*100),0)", "%") },
            {Database.Column.ChargeEfficiency, new Database.SQLInfo("cycledata", "IFNULL(Qd/Qc*100,0)", "%") },
            {Database.Column.Energy, new Database.SQLInfo("cycledata", "cd.U", "J") },
            {Database.Column.EnergyCharge, new Database.SQLInfo("cycledata", "cd.Uc", "J") },
            {Database.Column.EnergyDischarge, new Database.SQLInfo("cycledata", "cd.Ud", "J") },
            {Database.Column.Capacitance, new Database.SQLInfo("cycledata", "IFNULL(cd.Cd,0)", "F") },
            {Database.Column.Capacitance2, new Database.SQLInfo("cycledata", "IFNULL(IFNULL(cd.Qc,0)/IFNULL(cd.Ec,1),0)", "F") },
            {Database.Column.Qc, new Database.SQLInfo("cycledata", "IFNULL(cd.Qc,0)/3600", "Ah") },
            {Database.Column.Qd, new Database.SQLInfo("cycledata", "IFNULL(cd.Qd,0)/3600", "Ah") },
            {Database.Column.QcG, new Database.SQLInfo("cycledata", "IFNULL((IFNULL(cd.Qc,0)/3600)/bd.activemass,0)", "Ah/g") },
            {Database.Column.QdG, new Database.SQLInfo("cycledata", "IFNULL((IFNULL(cd.Qd,0)/3600)/bd.activemass,0)", "Ah/g") },
            {Database.Column.QcV, new Database.SQLInfo("cycledata", "IFNULL((IFNULL(cd.Qc,0)/3600)/(bd.activemass/bd.density),0)", "Ah/cm^3") },
            {Database.Column.QdV, new Database.SQLInfo("cycledata", "IFNULL((IFNULL(cd.Qd,0)/3600)/(bd.activemass/bd.density),0)", "Ah/cm^3") },
            {Database.Column.Capacity, new Database.SQLInfo("point", "IFNULL(p.q, 0)/3600", "Ah") },
            {Database.Column.CapacityWeight, new Database.SQLInfo("point", "IFNULL(p.q, 0)/3600", "Ah/g") },
            {Database.Column.CapacityVolume, new Database.SQLInfo("point", "IFNULL(p.q, 0)/3600", "Ah/cm^3") },

            {Database.Column.HarmonicsHarmonic, new Database.SQLInfo("harmonics", "har.harmonic", "") },
            {Database.Column.HarmonicsFrequency, new Database.SQLInfo("harmonics", "har.frequency", "Hz") },
            {Database.Column.HarmonicsEabs, new Database.SQLInfo("harmonics", "har.Eabs", "V") },
            {Database.Column.HarmonicsIabs, new Database.SQLInfo("harmonics", "har.Iabs", "I") },

            {Database.Column.AnalysisFitDataId, new Database.SQLInfo("analysis_FitData", "af.analysis_id", "") },
            {Database.Column.Fdn1, new Database.SQLInfo("analysis_FitData", "af.fdn_1", "Ohm") },
            {Database.Column.Fdn2, new Database.SQLInfo("analysis_FitData", "af.fdn_2", "Ohm") },
            {Database.Column.Fdn3, new Database.SQLInfo("analysis_FitData", "af.fdn_3", "Hz") },
            {Database.Column.FitParameter, new Database.SQLInfo("analysis_data", "", "") },

            {Database.Column.CorrosionTime, new Database.SQLInfo("point", "p.x", "s") },
            {Database.Column.CorrosionResistance, new Database.SQLInfo("point", "p.y", "Ohm") },
            {Database.Column.CorrosionRate, new Database.SQLInfo("point", "p.z", "Corrosion Rate") },
            {Database.Column.DtDeCorrosion, new Database.SQLInfo("point", "p.y", "Corrosion Rate") },
            {Database.Column.DtDe, new Database.SQLInfo("point", "p.x", "dt/dE") },


        };

        /// <summary>
        /// Columns whose value is computed in code from other columns rather than by SQL. Each
        /// entry lists its source columns, and the lambda receives their values in that same order.
        /// So for all four entries values[0] is Z1 and values[1] is Z2. ZAbs is the modulus, e.g.
        /// Z1 3 and Z2 4 give 5.
        /// </summary>
        public static readonly Dictionary<Database.Column, CalculationColumnInfo> CalculationColumnTable = new Dictionary<Database.Column, CalculationColumnInfo>()
        {
            {Database.Column.Y1, new CalculationColumnInfo(){ DesitnationColumn=Database.Column.Y1, SourceColums=new Database.Column[] { Database.Column.Z1, Database.Column.Z2 }, Calculation=values =>(values[0] / (Math.Sqrt(values[0]) + Math.Sqrt(values[1])))} }, //y1=z1/(SQRT(z1)+SQRT(z2)) where pred! zero divide
            {Database.Column.Y2, new CalculationColumnInfo(){ DesitnationColumn=Database.Column.Y2, SourceColums=new Database.Column[] { Database.Column.Z1, Database.Column.Z2 }, Calculation=values =>(values[1] / (Math.Sqrt(values[0]) + Math.Sqrt(values[1])))} },
            {Database.Column.ZAbs, new CalculationColumnInfo(){ DesitnationColumn=Database.Column.ZAbs, SourceColums=new Database.Column[] { Database.Column.Z1, Database.Column.Z2 }, Calculation=values =>(Math.Sqrt(Math.Pow(values[0],2)+ Math.Pow(values[1],2)))} },
            {Database.Column.Phase, new CalculationColumnInfo(){ DesitnationColumn=Database.Column.Phase, SourceColums=new Database.Column[] { Database.Column.Z1, Database.Column.Z2 }, Calculation=(values =>
            {
                // Phase in degrees of the point (Z1, Z2), built from temp = atan(|Z2/Z1|) and then
                // signed by quadrant. With Z1 1 and Z2 -1, temp is π/4 and the Z1 > 0 branch gives
                // -45. With Z1 -1 and Z2 1, the Z1 < 0 branch gives 180 - 45 = 135.
                var Vz1 = values[0];
                var Vz2 = values[1];
                var temp = 0.0;
                var Phase = 0.0;
                // atan is taken only when Z1 is nonzero. For Z1 0 the phase is ±π/2 by the sign of
                // Z2, e.g. Z2 -5 gives -π/2. Both the Z1 > 0 and Z1 < 0 blocks below skip, so -90
                // is returned.
                if (Vz1 != 0.0) { temp = Math.Atan(Math.Abs(Vz2 / Vz1) ); }
                else { Phase = Math.PI / 2 * Vz2 / Math.Abs(Vz2); }
                // On the Z2 = 0 axis a positive Z1 gives 0; otherwise π is set. For Z1 < 0,
                // however, the Z1 < 0 block below replaces π with temp - π, so Z1 -3 and Z2 0
                // return -180.
                if(Vz2 == 0)
                {
                    if(Vz1>0)
                    {
                        Phase = 0;
                    }
                    else
                    {
                        Phase = Math.PI;
                    }
                }
                if (Vz1 > 0)
                {
                    if(Vz2 > 0)
                    {
                        Phase = temp;
                    }
                    else
                    {
                        Phase = -temp;
                    }
                }
                if (Vz1 < 0)
                {
                    if (Vz2 > 0)
                    {
                        Phase = Math.PI - temp;
                    }
                    else
                    {
                        Phase = temp - Math.PI;
                    }
                }
                // Needed because with both parts 0 the Z1 = 0 branch divides 0 by 0 and gives NaN,
                // and the Z2 = 0 branch then sets π; this line forces the result to 0.
                if (Vz1 == 0 && Vz2 == 0) { Phase = 0; }
                // Converts radians to degrees, e.g. π/4 becomes 45.
                return (Phase * 180 / Math.PI);
            })
            }  },
        };
        /// <summary>
        /// Static unit only; a column absent from ColumnTable yields an empty string.
        /// </summary>
        public static string GetUnitString(Database.Column column)
        {
            return ColumnTable.ContainsKey(column) ? ColumnTable[column].Unit : "";
        }

        /// <summary>
        /// The three analog columns take their unit from this measurement's method parameters, and
        /// every other column uses the static table.
        /// </summary>
        public static string GetUnitString(Database.Column column, SQLiteConnection conn, int MeasID)
        {
            string result;
            switch (column)
            {
                case Database.Column.Analog1:                                       // take unit from method table parameters
                    result = GetAnalogUnitFromMethod(column, conn, MeasID);
                    break;
                case Database.Column.Analog2:                                       // Also covers also Temperature column!
                case Database.Column.Temperature:
                    result = GetAnalogUnitFromMethod(column, conn, MeasID);
                    break;
                // Gives the same result as the one-argument overload.
                default:
                    result = ColumnTable.ContainsKey(column) ? ColumnTable[column].Unit : "";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Table group for the column, or empty when the column is absent.
        /// </summary>
        public static string GetTable(Database.Column column)
        {
            return ColumnTable.ContainsKey(column) ? ColumnTable[column].Table : "";
        }

        /// <summary>
        /// SQL expression for the column; empty both for absent columns and for entries defined
        /// with an empty expression.
        /// </summary>
        public static string GetField(Database.Column column)
        {
            return ColumnTable.ContainsKey(column) ? ColumnTable[column].Field : "";
        }

        /// <summary>
        /// Uses a method parameter of this measurement as the unit, falling back to the static unit
        /// when the parameter reads empty, e.g. a blank unit for Analog1 yields V.
        /// </summary>
        private static string GetUnitFromMethod(Database.Column column, SQLiteConnection conn, int MeasID, string MethodParam)
        {
            var result = Database.GetMethodParam(conn, MeasID, MethodParam);
            if (result.Length == 0)
            {
                result = GetUnitString(column);
            }
            return result;
        }

        /// <summary>
        /// Unlike the unit lookup, returns the parameter exactly as read, with no fallback, so a
        /// label may be empty.
        /// </summary>
        private static string GetLabelFromMethod(Database.Column column, SQLiteConnection conn, int MeasID, string MethodParam)
        {
            var result = Database.GetMethodParam(conn, MeasID, MethodParam);
            return result;
        }

        /// <summary>
        /// Each analog input has a 'Plot 2' flag, and when it reads TRUE the second unit parameter
        /// is read instead of the first. Temperature reads Analog2's flag, matching its shared An2
        /// expression.
        /// </summary>
        private static string GetAnalogUnitFromMethod(Database.Column column, SQLiteConnection conn, int MeasID)
        {
            // The default 'false' keeps the first unit parameter when no flag is read for the
            // column.
            var useSecond = "false";
            var paramUnitName = @"Data Options.AnalogInputYUnit";
            switch (column)
            {
                // addapted to parameter names per method
                case Database.Column.Analog1:
                    useSecond = Database.GetMethodParam(conn, MeasID, "Data Options.AnalogInputData.Plot 2[1]");
                    break;
                case Database.Column.Analog2:
                case Database.Column.Temperature:   // also covers temparature column
                    useSecond = Database.GetMethodParam(conn, MeasID, "Data Options.AnalogInputData.Plot 2[2]");
                    break;
            }

            // ToUpper makes the match ignore case, so True and true also select the second unit
            // parameter.
            if (useSecond.ToUpper() == ("TRUE"))
            {
                paramUnitName = "Data Options.AnalogInputYUnit2";
            }

            // An empty chosen unit falls back to the static unit, which is V for all three analog
            // columns.
            return GetUnitFromMethod(column, conn, MeasID, paramUnitName);
        }

        /// <summary>
        /// Same flag logic as the unit lookup, but selecting between the two label parameters, e.g.
        /// Analog1 with its flag True reads AnalogInputYlabel2.
        /// </summary>
        internal static string GetAnalogLabelFromMethod(Database.Column column, SQLiteConnection conn, int MeasID)
        {
            var useSecond = "false";
            var paramLabelName = @"Data Options.AnalogInputYlabel";
            switch (column)
            {
                case Database.Column.Analog1:
                    useSecond = Database.GetMethodParam(conn, MeasID, "Data Options.AnalogInputData.Plot 2[1]");
                    break;
                case Database.Column.Analog2:
                case Database.Column.Temperature:   // also covers temparature column
                    useSecond = Database.GetMethodParam(conn, MeasID, "Data Options.AnalogInputData.Plot 2[2]");
                    break;
            }

            if (useSecond.ToUpper() == ("TRUE"))
            {
                paramLabelName = "Data Options.AnalogInputYlabel2";
            }

            return GetLabelFromMethod(column, conn, MeasID, paramLabelName);
        }
    }
}
