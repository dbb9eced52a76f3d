using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;

namespace CyvaLix
{
    public static partial class Database
    {
        #region connections and query helpers

        /// <summary>
        /// Tables of the calc database (*.calc.sqlite beside the idf file). They are created when
        /// GetCalcDBConnection finds no such file.
        /// </summary>
        private const string CalcDatabaseSchema = @"
            CREATE TABLE IF NOT EXISTS analysis (analysis_id INTEGER PRIMARY KEY, analysisfit_id INTEGER, measurement_id INTEGER, measurementpart_id INTEGER, description TEXT, type INTEGER, point_start INTEGER, point_end INTEGER);
            CREATE TABLE IF NOT EXISTS analysis_data (analysis_id INTEGER, k TEXT, v TEXT);
            CREATE TABLE IF NOT EXISTS calculated (point_id INTEGER, power REAL, dQdE REAL);
            CREATE TABLE IF NOT EXISTS harmonics (point_id INTEGER, harmonic INTEGER, frequency REAL, Eabs REAL, Iabs REAL);";

        /// <summary>
        /// The connection opened under dbHash, or null for an unknown or closed handle.
        /// </summary>
        private static SQLiteConnection GetConnection(int dbHash)
        {
            GarteniaDatabaseInfo info;
            return DbConnectionList.TryGetValue(dbHash, out info) ? info.DBConnection : null;
        }

        /// <summary>
        /// The connection to the calc database of the file opened under dbHash: the idf name with
        /// ".idf" replaced by ".calc". It is kept in DBConnectionCalc and opened again when a
        /// caller has closed it. A new file gets the calc tables.
        /// </summary>
        private static SQLiteConnection GetCalcDBConnection(int dbHash)
        {
            GarteniaDatabaseInfo info;
            if (!DbConnectionList.TryGetValue(dbHash, out info))
            {
                return null;
            }
            if (info.DBConnectionCalc == null || info.DBConnectionCalc.State != ConnectionState.Open)
            {
                string calcFile = info.DBConnection.FileName.Replace(".idf", ".calc");
                bool newFile = !File.Exists(calcFile);
                SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder
                {
                    Version = 3,
                    DataSource = calcFile
                };
                SQLiteConnection calcConnection = new SQLiteConnection(builder.ConnectionString);
                calcConnection.Open();
                if (newFile)
                {
                    using (SQLiteCommand command = new SQLiteCommand(CalcDatabaseSchema, calcConnection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
                info.DBConnectionCalc = calcConnection;
            }
            return info.DBConnectionCalc;
        }

        /// <summary>
        /// Runs a scalar query and stores the result, converted to uint, in value. A NULL result
        /// or no row leaves value unchanged and still counts as success; an unknown handle or a
        /// failing query gives false.
        /// </summary>
        private static bool ExecuteScalar(int dbHash, string sql, ref uint value, params SQLiteParameter[] parameters)
        {
            return ExecuteScalar(GetConnection(dbHash), sql, ref value, parameters);
        }

        /// <summary>
        /// ExecuteScalar on the calc database.
        /// </summary>
        private static bool ExecuteScalarCalc(int dbHash, string sql, ref uint value)
        {
            return ExecuteScalar(GetCalcDBConnection(dbHash), sql, ref value);
        }

        private static bool ExecuteScalar(SQLiteConnection connection, string sql, ref uint value, params SQLiteParameter[] parameters)
        {
            if (connection == null)
            {
                return false;
            }
            try
            {
                object result = RunQuery(connection, sql, parameters);
                if (result != null && result != DBNull.Value)
                {
                    value = Convert.ToUInt32(result, CultureInfo.InvariantCulture);
                }
                return true;
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in ExecuteScalar {0}", sql);
                return false;
            }
        }

        /// <summary>
        /// First column of the first row: null when there is no row, DBNull when the value is NULL.
        /// </summary>
        private static object RunQuery(SQLiteConnection connection, string sql, params SQLiteParameter[] parameters)
        {
            using (SQLiteCommand command = new SQLiteCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Hands the reader of the query to readAction, which reads the rows itself.
        /// </summary>
        private static void RunQueryReader(SQLiteConnection connection, string sql, Action<SQLiteDataReader> readAction)
        {
            using (SQLiteCommand command = new SQLiteCommand(sql, connection))
            {
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    readAction(reader);
                }
            }
        }

        /// <summary>
        /// The RunQuery result of each query, in order.
        /// </summary>
        private static List<object> RunQuerySet(SQLiteConnection connection, List<string> sqlList)
        {
            return sqlList.Select(sql => RunQuery(connection, sql)).ToList();
        }

        /// <summary>
        /// Hands the RunQuery result of each query, in order, to resultAction.
        /// </summary>
        private static void RunQuerySet(SQLiteConnection connection, List<string> sqlList, Action<object> resultAction)
        {
            foreach (string sql in sqlList)
            {
                resultAction(RunQuery(connection, sql));
            }
        }

        /// <summary>
        /// DatabaseHasTable, with a failing lookup (or no connection) logged and taken as false.
        /// </summary>
        private static bool ExistsTable(string table, SQLiteConnection connection)
        {
            bool exists = false;
            try
            {
                exists = DatabaseHasTable(connection, table);
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in ExistsTable");
            }
            return exists;
        }

        private static bool ExistsTable(string table, int dbHash)
        {
            return ExistsTable(table, GetConnection(dbHash));
        }

        /// <summary>
        /// True when the table exists and has a row of the measurement. The table name comes from
        /// the callers' own literals.
        /// </summary>
        private static bool TableHasData(SQLiteConnection connection, int measId, string table)
        {
            if (!ExistsTable(table, connection))
            {
                return false;
            }
            using (SQLiteCommand command = new SQLiteCommand(string.Format("SELECT 1 FROM {0} WHERE measurement_id = @id LIMIT 1", table), connection))
            {
                command.Parameters.Add("@id", DbType.Int32).Value = measId;
                return command.ExecuteScalar() != null;
            }
        }

        /// <summary>
        /// True when the table exists and has any row.
        /// </summary>
        private static bool TableHasData(SQLiteConnection connection, string table)
        {
            return ExistsTable(table, connection) && RunQuery(connection, string.Format("SELECT 1 FROM {0} LIMIT 1", table)) != null;
        }

        /// <summary>
        /// The DatabaseVersion entry of the metadata table, read as the manager's DataFileIndexer
        /// reads it. A missing entry converts to 0 and a failing lookup gives 0, so both take the
        /// paths for the oldest files.
        /// </summary>
        private static int GetDatabaseVersion(SQLiteConnection connection)
        {
            int dbver = 5;
            try
            {
                using (SQLiteCommand command = new SQLiteCommand("SELECT value FROM metadata WHERE UPPER(key) = UPPER('DatabaseVersion')", connection))
                {
                    dbver = Convert.ToInt32(command.ExecuteScalar(), CultureInfo.InvariantCulture);
                }
            }
            catch (Exception e)
            {
                dbver = 0;
                logger.Error(e, "Exception in GetDatabaseVersion");
            }
            return dbver;
        }

        /// <summary>
        /// An SQL string literal: the text in single quotes, inner quotes doubled.
        /// </summary>
        private static string Quoted(string text)
        {
            return "'" + text.Replace("'", "''") + "'";
        }

        /// <summary>
        /// The value of a method parameter of the measurement, or "" when the key is missing.
        /// </summary>
        internal static string GetMethodParam(SQLiteConnection connection, int measId, string key)
        {
            string value = "";
            try
            {
                using (SQLiteCommand command = new SQLiteCommand("SELECT v FROM method WHERE measurement_id = @id AND k = @k", connection))
                {
                    command.Parameters.Add("@id", DbType.Int32).Value = measId;
                    command.Parameters.Add("@k", DbType.String).Value = key;
                    object result = command.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        value = Convert.ToString(result, CultureInfo.InvariantCulture);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in GetMethodParam {0}", key);
            }
            return value;
        }

        #endregion

        #region measurement info

        /// <summary>
        /// Reads the info of every measurement that has method parameters.
        /// </summary>
        private static void InitDatabaseInfo(Int32 dbHash)
        {
            logger.ConditionalTrace("> InitDatabaseInfo {0}", dbHash);
            try
            {
                SQLiteConnection connection = GetConnection(dbHash);
                if (connection != null && DatabaseHasTable(connection, "method"))
                {
                    List<int> ids = new List<int>();
                    RunQueryReader(connection, "SELECT DISTINCT measurement_id FROM method ORDER BY measurement_id", reader =>
                    {
                        while (reader.Read())
                        {
                            ids.Add(reader.GetInt32(0));
                        }
                    });
                    foreach (int id in ids)
                    {
                        InitDatabaseInfo(dbHash, id);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "< InitDatabaseInfo {0}", dbHash);
            }
            logger.ConditionalTrace("< InitDatabaseInfo {0}", dbHash);
        }

        /// <summary>
        /// What the x, y and z columns of the point table hold, from the technique's axes in
        /// TechniqueTable. BiStat files keep the second working electrode's current in z. An
        /// unknown technique falls back by method.
        /// </summary>
        private static DataMeaningType TranslateDataMeaning(string method, string technique, bool biStat)
        {
            TechniqueInfo info;
            if (!TechniqueTable.TryGetValue(technique, out info))
            {
                if (method == Method.Impedance.ToString())
                    return DataMeaningType.XYZ_Z1_Z2_F;
                if (method == Method.Transients.ToString())
                    return DataMeaningType.XYZ_T_Im_Em;
                return DataMeaningType.XYZ_Ea_Im_Em;
            }
            switch (info.XYZ)
            {
                case "EI ":
                    if (technique == "Galvanostatic")
                        return DataMeaningType.XYZ_Ia_Em_Im;
                    if (technique == "AC Voltammetry")
                        return DataMeaningType.XYZ_Ea_Iac;
                    return biStat ? DataMeaningType.XYZ_Ea_Im_I2m : DataMeaningType.XYZ_Ea_Im_Em;
                case "tI ":
                    return biStat ? DataMeaningType.XYZ_T_Im_I2m : DataMeaningType.XYZ_T_Im_Em;
                case "tE ":
                    return technique == "Eoc monitor" ? DataMeaningType.XYZ_T_Em : DataMeaningType.XYZ_T_Em_Im;
                case "Ed ":
                    return DataMeaningType.XYZ_Ea_DtDe;
                case "tRC":
                    return DataMeaningType.XYZ_T_Rs_Cs;
                case "12f":
                    return DataMeaningType.XYZ_Z1_Z2_F;
                case "tRK":
                    return DataMeaningType.XYZ_T_Crate_Rp;
                default:
                    return DataMeaningType.XYZ_T_Im_Em;
            }
        }

        /// <summary>
        /// The data meaning of a measurement, reading its info first when it is not known yet.
        /// </summary>
        private static DataMeaningType GetDataMeaning(int dbHash, int measId)
        {
            GarteniaDatabaseInfo info;
            MeasurementData measurement;
            if (!DbConnectionList.TryGetValue(dbHash, out info))
            {
                return DataMeaningType.XYZ_Ea_Im_Em;
            }
            if (!info.Measurement.ContainsKey(measId))
            {
                InitDatabaseInfo(dbHash, measId);
            }
            return info.Measurement.TryGetValue(measId, out measurement) ? measurement.DataMeaning : DataMeaningType.XYZ_Ea_Im_Em;
        }

        /// <summary>
        /// SQL expression of the potential, on the point alias "p.": the measured potential where
        /// the point holds one, else the applied one, else 0.
        /// </summary>
        private static string GetE(DataMeaningType dataMeaning)
        {
            switch (dataMeaning)
            {
                case DataMeaningType.XYZ_Ea_Im_Em:
                case DataMeaningType.XYZ_T_Im_Em:
                    return "p.z";
                case DataMeaningType.XYZ_Ia_Em_Im:
                case DataMeaningType.XYZ_T_Em_Im:
                case DataMeaningType.XYZ_T_Em:
                    return "p.y";
                case DataMeaningType.XYZ_Ea_Im_I2m:
                case DataMeaningType.XYZ_Ea_Iac:
                case DataMeaningType.XYZ_Ea_DtDe:
                case DataMeaningType.XYZ_Ea_Im:
                    return "p.x";
                default:
                    return "0";
            }
        }

        /// <summary>
        /// SQL expression of the measured current, on the point alias "p.", or 0.
        /// </summary>
        private static string GetI(DataMeaningType dataMeaning)
        {
            switch (dataMeaning)
            {
                case DataMeaningType.XYZ_Ea_Im_Em:
                case DataMeaningType.XYZ_Ea_Im_I2m:
                case DataMeaningType.XYZ_T_Im_Em:
                case DataMeaningType.XYZ_T_Im_I2m:
                case DataMeaningType.XYZ_Ea_Iac:
                case DataMeaningType.XYZ_Ea_Im:
                    return "p.y";
                case DataMeaningType.XYZ_Ia_Em_Im:
                case DataMeaningType.XYZ_T_Em_Im:
                    return "p.z";
                default:
                    return "0";
            }
        }

        /// <summary>
        /// The key method parameters of a method and technique (ids of the Method enum and of
        /// TechniqueTable), with the unit each value is shown in. "Frequencies" must stay second:
        /// GetKeyMethodParameters puts its value into the "[N]" key of the last frequency.
        /// </summary>
        private static List<MethodParameterUnit> GetKeyMethodParameterNames(int methodId, int techniqueId)
        {
            List<MethodParameterUnit> list = new List<MethodParameterUnit>();
            Action<string, string> add = (name, unit) => list.Add(new MethodParameterUnit(name, unit, unit != ""));
            switch ((Method)methodId)
            {
                case Method.LinearSweep:
                    if (techniqueId == 3) // Galvanostatic
                    {
                        add("I start", "A"); add("I end", "A"); add("Iscanrate", "A/s"); add("I step", "A");
                    }
                    else
                    {
                        add("E start", "V"); add("E end", "V"); add("Scanrate", "V/s"); add("E step", "V");
                    }
                    add("Current Range", "");
                    break;
                case Method.CyclicVoltammetry:
                    if (techniqueId == 3) // Galvanostatic
                    {
                        add("I start", "A"); add("Ivertex 1", "A"); add("Ivertex 2", "A"); add("Iscanrate", "A/s");
                    }
                    else
                    {
                        add("E start", "V"); add("Vertex 1", "V"); add("Vertex 2", "V"); add("Scanrate", "V/s");
                    }
                    add("N scans", "");
                    break;
                case Method.Transients:
                    add(techniqueId == 1 ? "I_Levels" : "Levels", ""); // ChronoPotentiometry steps the current
                    add("Interval time", "s");
                    add("Current Range", "");
                    break;
                case Method.ElectroAnalysis:
                    add("E start", "V"); add("E end", "V"); add("E step", "V"); add("Amplitude", "V");
                    break;
                case Method.Impedance:
                    string frequencies = (techniqueId == 1 || techniqueId == 3) ? "I_Frequencies" : "Frequencies"; // Constant I, CurrentScan
                    add(frequencies + ".freq[1]", "Hz");
                    add(frequencies, "");
                    add(frequencies + ".freq[N]", "Hz");
                    add("Amplitude", frequencies == "I_Frequencies" ? "A" : "V");
                    break;
                case Method.Corrosion:
                    add("E start", "V"); add("E end", "V"); add("Scanrate", "V/s"); add("Data Options.Area", "cm2");
                    break;
                default:
                    add("Method", ""); add("Technique", "");
                    break;
            }
            return list;
        }

        private static readonly string[] CurrentRangeTexts =
        {
            "10A", "1A", "100mA", "10mA", "1mA", "100uA", "10uA", "1uA", "100nA", "10nA", "1nA", "100pA", "10pA", "1pA", "100fA", "10fA"
        };

        /// <summary>
        /// The text of a current range code as stored in point.statusbyte. For the 100 A and 16 A
        /// boosters (booster types 6 and 7) the DataServer stores range 0 as 0xFF and range 1 as 0;
        /// that is undone first, and range 0 is then the booster's own range.
        /// </summary>
        private static string GetCurrentRangeText(uint cr, int boostType)
        {
            if (boostType == 6 || boostType == 7)
            {
                if (cr == 0xFF)
                    return boostType == 6 ? "100A" : "16A";
                if (cr == 0)
                    cr = 1;
            }
            return cr < CurrentRangeTexts.Length ? CurrentRangeTexts[cr] : cr.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The set bits of a point's flags byte by name, comma separated; "" when none is set.
        /// </summary>
        private static string GetStatusString(int flags)
        {
            List<string> names = new List<string>();
            if ((flags & 0x02) == 0x02) names.Add("32 bit");
            if ((flags & 0x04) == 0x04) names.Add("Extended E range");
            if ((flags & 0x40) == 0x40) names.Add("New level");
            if ((flags & 0x80) == 0x80) names.Add("New cycle");
            return string.Join(", ", names);
        }

        private static bool IsCycliscanMethod(int dbHash, int measId)
        {
            MeasurementData measurement;
            return DbConnectionList[dbHash].Measurement.TryGetValue(measId, out measurement) && measurement.Technique == "CycliScan";
        }

        /// <summary>
        /// Fills CycliScanTasks with the loop action, mode and technique of each task.
        /// </summary>
        private static void GetCycliScanData(int dbHash, int measId)
        {
            GarteniaDatabaseInfo info = DbConnectionList[dbHash];
            int tasks;
            int.TryParse(GetMethodParam(info.DBConnection, measId, "Tasks"), out tasks);
            for (int i = 1; i <= tasks; i++)
            {
                info.CycliScanTasks[i] = new CycliScanData
                {
                    Action = GetMethodParam(info.DBConnection, measId, string.Format("Tasks.Loop[{0}]", i)),
                    Mode = GetMethodParam(info.DBConnection, measId, string.Format("Tasks.Mode[{0}]", i)),
                    Tech = GetMethodParam(info.DBConnection, measId, string.Format("Tasks.Tech[{0}]", i))
                };
            }
        }

        /// <summary>
        /// For a Mixed Mode measurement, marks each task (stage) that is an EIS scan, under current
        /// control (a mode starting with "I" or "Galvanostatic") or else under potential control.
        /// </summary>
        private static void GetMixedModeData(int dbHash, int measId)
        {
            GarteniaDatabaseInfo info = DbConnectionList[dbHash];
            MeasurementData measurement;
            if (!info.Measurement.TryGetValue(measId, out measurement) || measurement.Technique != "Mixed Mode")
            {
                return;
            }
            int tasks;
            int.TryParse(GetMethodParam(info.DBConnection, measId, "Tasks"), out tasks);
            for (int i = 1; i <= tasks; i++)
            {
                bool eis = GetMethodParam(info.DBConnection, measId, string.Format("Tasks.Tech[{0}]", i)).StartsWith("EIS");
                string mode = GetMethodParam(info.DBConnection, measId, string.Format("Tasks.Mode[{0}]", i));
                bool currentControl = mode.StartsWith("I") || mode.StartsWith("Galvanostatic");
                measurement.MixedModeStages[i] = new MixedModeStage { EISScanI = eis && currentControl, EISScanE = eis && !currentControl };
            }
        }

        #endregion

        #region XYZ reader

        /// <summary>
        /// Reads the x, y and z columns of a measurement's points, oldest first. The SQL of each
        /// column comes from ColumnInfo (Potential and Current from the data meaning); columns of
        /// CalculationColumnTable are computed from their source columns. part and partValue
        /// select the points (level, cycle, channel, or the charge/discharge tasks of a charge
        /// cycle); maxPoints above 0 keeps only the latest maxPoints points. No points yet is a
        /// pseudo success: true with an empty result. retVar is the number of points, retString
        /// the reason of a failure.
        /// </summary>
        private static bool GetDataXYZInternalNew(int dbHash, int measId, Column x, Column y, Column z, DataPart part, int maxPoints, int partValue, out GarteniaPoint[] result, out int retVar, out string retString)
        {
            logger.ConditionalTrace("> GetDataXYZInternalNew {0} {1} {2} {3}", measId, x, y, z);
            result = new GarteniaPoint[0];
            retVar = 0;
            retString = string.Empty;

            SQLiteConnection connection = GetConnection(dbHash);
            if (connection == null)
            {
                retString = "Database is not open";
                return false;
            }
            DataMeaningType dataMeaning = GetDataMeaning(dbHash, measId);

            // The columns read by SQL: calculated columns are replaced by their sources.
            List<Column> sqlColumns = new List<Column>();
            foreach (Column column in new[] { x, y, z })
            {
                CalculationColumnInfo calculation;
                if (ColumnInfo.CalculationColumnTable.TryGetValue(column, out calculation))
                    sqlColumns.AddRange(calculation.SourceColums);
                else
                    sqlColumns.Add(column);
            }
            sqlColumns = sqlColumns.Distinct().ToList();

            bool withFra = false;
            bool withOsc = false;
            List<string> fields = new List<string>();
            foreach (Column column in sqlColumns)
            {
                string table = ColumnInfo.GetTable(column);
                string field = ColumnInfo.GetField(column);
                if (column == Column.Potential)
                    field = GetE(dataMeaning);
                else if (column == Column.Current)
                    field = GetI(dataMeaning);
                else if (column == Column.Current2)
                    field = (dataMeaning == DataMeaningType.XYZ_Ea_Im_I2m || dataMeaning == DataMeaningType.XYZ_T_Im_I2m) ? "p.z" : "0";

                withFra |= table == "pointfra";
                withOsc |= table == "pointdata";
                if (field == "" || !(table == "" || table == "point" || table == "point_expanded_status" || table == "measurementpart" || table == "pointfra" || table == "pointdata"))
                {
                    retString = string.Format("Column {0} is not read from the measurement file", column);
                    logger.Error("GetDataXYZInternalNew: {0}", retString);
                    return false;
                }
                fields.Add(field);
            }

            string sql = "SELECT " + string.Join(", ", fields) +
                         " FROM point_expanded_status p INNER JOIN measurementpart part ON part.measurementpart_id = p.measurementpart_id" +
                         (withFra ? " INNER JOIN pointfra pf ON pf.point_id = p.point_id" : "") +
                         (withOsc ? " INNER JOIN pointdata pd ON pd.point_id = p.point_id" : "") +
                         " WHERE part.measurement_id = @measId";
            switch (part)
            {
                case DataPart.OnlyLevel:
                case DataPart.Level:
                    sql += " AND part.level = @partValue";
                    break;
                case DataPart.Cycle:
                    sql += " AND part.cycle = @partValue";
                    break;
                case DataPart.ByChannel:
                    sql += " AND part.wexchannel = @partValue";
                    break;
                case DataPart.CH:
                case DataPart.DCH:
                    sql += " AND part.usercycle = @partValue AND EXISTS (SELECT 1 FROM method m WHERE m.measurement_id = part.measurement_id AND m.k = 'Tasks.Label[' || part.level || ']' AND m.v LIKE @label)";
                    break;
            }
            sql += " ORDER BY p.point_id DESC" + (withOsc ? ", pd.ROWID DESC" : "") + " LIMIT @limit";

            List<GarteniaPoint> points = new List<GarteniaPoint>();
            try
            {
                using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                {
                    command.Parameters.Add("@measId", DbType.Int32).Value = measId;
                    command.Parameters.Add("@partValue", DbType.Int32).Value = partValue;
                    command.Parameters.Add("@label", DbType.String).Value = part == DataPart.CH ? "CH%" : "DCH%";
                    command.Parameters.Add("@limit", DbType.Int32).Value = maxPoints > 0 ? maxPoints : -1;
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        double[] values = new double[sqlColumns.Count];
                        Func<Column, double> valueOf = column =>
                        {
                            CalculationColumnInfo calculation;
                            if (ColumnInfo.CalculationColumnTable.TryGetValue(column, out calculation))
                                return calculation.Calculation(calculation.SourceColums.Select(source => values[sqlColumns.IndexOf(source)]).ToArray());
                            return values[sqlColumns.IndexOf(column)];
                        };
                        while (reader.Read())
                        {
                            for (int i = 0; i < values.Length; i++)
                            {
                                values[i] = reader.IsDBNull(i) ? 0.0 : Convert.ToDouble(reader.GetValue(i), CultureInfo.InvariantCulture);
                            }
                            points.Add(new GarteniaPoint { X = valueOf(x), Y = valueOf(y), Z = valueOf(z) });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                retString = e.Message;
                logger.Error(e, "Exception in GetDataXYZInternalNew");
                return false;
            }

            points.Reverse();
            result = points.ToArray();
            retVar = result.Length;
            if (result.Length == 0)
            {
                retString = "No data available yet";
            }
            logger.ConditionalTrace("< GetDataXYZInternalNew {0} points", retVar);
            return true;
        }

        #endregion
    }
}
