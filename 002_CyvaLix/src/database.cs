using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using CyvaLix.DataTransform.Class;
using CyvaLix.DataTransform.Service;
using CyvaLix.DataTransform.Interfaces;
using System.IO;
using NLog;

namespace CyvaLix
{
    public static partial class Database
    {
        /// <summary>
        /// The config db connection
        /// </summary>
        static SQLiteConnection ConfigDBConnection = null;

        /// <summary>
        /// Gets the Count of the analog dataset
        /// </summary>
        /// <param name="dbHash">The database hash</param>
        /// <param name="pointid_S">first point</param>
        /// <param name="pointid_E">last point</param>
        /// <param name="querySize">The number of entries</param>
        /// <returns>true on success</returns>
        public static bool AnalogDataCount(Int32 dbHash, UInt32 pointid_S, UInt32 pointid_E, ref UInt32 querySize)
        {
            logger.ConditionalTrace("> AnalogDataCount");
            // Both bounds are inclusive, matching the range AnalogDataRead uses, so the count can
            // size its array. Example: points 10 to 14 give at most 5 rows.
            string myReadQuery = "SELECT Count(analog.point_id) from analog ";
            myReadQuery += "where ";
            myReadQuery += "analog.point_id >= " + pointid_S.ToString();
            myReadQuery += " and ";
            myReadQuery += "analog.point_id <= " + pointid_E.ToString();

            var Ret = ExecuteScalar(dbHash, myReadQuery, ref querySize);
            logger.ConditionalTrace("< AnalogDataCount {0} size={1}", Ret.ToString(), querySize);
            return Ret;
        }

        /// <summary>
        /// Gets the data of the analog dataset
        /// </summary>
        /// <param name="dbHash">The database hash</param>
        /// <param name="PointS">first point</param>
        /// <param name="PointE">last point</param>
        /// <param name="unmanagedArray">The pointer to the dataset</param>
        /// <param name="length">The number of entries in the dataset</param>
        /// <returns>true on success</returns>
        public static bool AnalogDataRead(int dbHash, int PointS, int PointE, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)] GarteniaAnalogData[] unmanagedArray, uint length)
        {
            logger.ConditionalTrace("> AnalogDataRead {0} - {1}", PointS, PointE);
            // The incoming length only sizes the array for marshalling. From here on it is the
            // write index, so rows fill the array from element 0 in the order the query returns
            // them.
            length = 0;
            bool res = false;
            try
            {
                SQLiteConnection dbConnection = GetConnection(dbHash);
                if (dbConnection != null)
                {
                    // Cycle and level reach each analog row through its point row.
                    // The column order here must match the reader indexes 0 to 5 below.
                    string myReadQuery = string.Format("SELECT analog.point_id, measurementpart.cycle, measurementpart.level, analog.channel, analog.e, point.x FROM analog LEFT OUTER JOIN point ON analog.point_id = point.point_id LEFT OUTER JOIN measurementpart ON measurementpart.measurementpart_id = point.measurementpart_id WHERE analog.Point_Id >= {0} and analog.Point_Id <= {1}", PointS, PointE);
                    using (SQLiteCommand myReadCommand = new SQLiteCommand(myReadQuery, dbConnection))
                    {
                        using (SQLiteDataReader myReadReader = myReadCommand.ExecuteReader())
                        {
                            // The array must hold at least one element per analog row in the
                            // range; AnalogDataCount with the same bounds gives that number. If
                            // more rows come back than the array holds, the indexing throws and
                            // the method returns false.
                            while (myReadReader.Read())
                            {
                                unmanagedArray[length].pointid = myReadReader.GetInt32(0);
                                unmanagedArray[length].cycle = myReadReader.GetInt32(1);
                                unmanagedArray[length].level = myReadReader.GetInt32(2);
                                unmanagedArray[length].channel = myReadReader.GetInt32(3);
                                unmanagedArray[length].E = myReadReader.GetDouble(4);
                                unmanagedArray[length].X = myReadReader.GetDouble(5);
                                length++;
                            }
                        }
                    }
                    // An empty point range still counts as success, with no elements written.
                    res = true;
                }
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in AnalogDataRead");
            }
            logger.ConditionalTrace("< AnalogDataRead {0}", res.ToString());
            return res;
        }

        /// <summary>
        /// Reads the analysis data
        /// </summary>
        /// <param name="dbHash">The database hash</param>
        /// <param name="CalcDb">true for calculated db otherwise raw db</param>
        /// <param name="anaId">The Analysis Id</param>
        /// <param name="FitId">The id of the AnalysisFit</param>
        /// <param name="measId">The id of the Measurement</param>
        /// <param name="partId">The id of the MeasurementPart</param>
        /// <param name="typeId">The id of the analysis type</param>
        /// <param name="RowCount">The amount of entries in the dataset</param>
        /// <param name="desc">The description of the Analysis</param>
        /// <returns>true on success</returns>
        public static bool AnalysisRead(Int32 dbHash, bool CalcDb, Int32 anaId, ref Int32 FitId, ref Int32 measId, ref Int32 partId, ref Int32 typeId, ref UInt32 RowCount, [MarshalAs(UnmanagedType.BStr)] ref String desc)
        {
            // CalcDb picks both the database and the table layout. Only the calculated analysis
            // table has fit and part ids.
            if (CalcDb)
                return AnalysisReadCalc(dbHash, anaId, ref FitId, ref measId, ref partId, ref typeId, ref RowCount, ref desc);
            else
                return AnalysisReadIdf(dbHash, anaId, ref FitId, ref measId, ref partId, ref typeId, ref RowCount, ref desc);
        }

        /// <summary>
        /// Reads the analysis data out of the iiidf database (not calculated)
        /// </summary>
        /// <param name="dbHash">The database hash</param>
        /// <param name="anaId">The Analysis Id</param>
        /// <param name="FitId">The id of the AnalysisFit</param>
        /// <param name="measId">The id of the Measurement</param>
        /// <param name="partId">The id of the MeasurementPart</param>
        /// <param name="typeId">The id of the analysis type</param>
        /// <param name="RowCount">The amount of entries in the dataset</param>
        /// <param name="desc">The description of the Analysis</param>
        /// <returns>true on success</returns>
        public static bool AnalysisReadIdf(Int32 dbHash, Int32 anaId, ref Int32 FitId, ref Int32 measId, ref Int32 partId, ref Int32 typeId, ref UInt32 RowCount, [MarshalAs(UnmanagedType.BStr)] ref String desc)
        {
            logger.ConditionalTrace("> AnalysisReadIdf {0}", anaId);
            bool res = false;
            try
            {
                SQLiteConnection dbConnection = GetConnection(dbHash);
                if (dbConnection != null)
                {
                    string myReadQuery = string.Format("SELECT analysis_id, measurement_id, description, type FROM analysis WHERE analysis_id={0}", anaId);
                    using (SQLiteCommand myReadCommand = new SQLiteCommand(myReadQuery, dbConnection))
                    {
                        using (SQLiteDataReader myReadReader = myReadCommand.ExecuteReader())
                        {
                            if (myReadReader.Read())
                            {
                                Int32 id = myReadReader.GetInt32(0);
                                // The raw analysis table has no fit or part columns, so both are
                                // reported as 0.
                                FitId = 0;
                                measId = myReadReader.GetInt32(1);
                                partId = 0;
                                desc = myReadReader.GetString(2);
                                typeId = myReadReader.GetInt32(3);
                                res = true;
                            }
                            // RowCount is set even when no analysis row matched, and it does not
                            // affect the return value.
                            ExecuteScalar(dbHash, string.Format("SELECT count(*) from analysis_data WHERE analysis_id = {0}", anaId), ref RowCount);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in AnalysisReadIdf");
            }
            logger.ConditionalTrace("< AnalysisReadIdf {0}", res.ToString());
            return res;
        }

        /// <summary>
        /// Reads the analysis data out of the calculated database (can be calculated or not)
        /// </summary>
        /// <param name="dbHash">The database hash</param>
        /// <param name="anaId">The Analysis Id</param>
        /// <param name="FitId">The id of the AnalysisFit</param>
        /// <param name="measId">The id of the Measurement</param>
        /// <param name="partId">The id of the MeasurementPart</param>
        /// <param name="typeId">The id of the analysis type</param>
        /// <param name="RowCount">The amount of entries in the dataset</param>
        /// <param name="desc">The description of the Analysis</param>
        /// <returns>true on success</returns>
        public static bool AnalysisReadCalc(Int32 dbHash, Int32 anaId, ref Int32 FitId, ref Int32 measId, ref Int32 partId, ref Int32 typeId, ref UInt32 RowCount, [MarshalAs(UnmanagedType.BStr)] ref String desc)
        {
            logger.ConditionalTrace("> AnalysisReadCalc {0}", anaId);
            bool res = false;
            try
            {
                SQLiteConnection dbConnection = GetCalcDBConnection(dbHash);
                if (dbConnection != null)
                {
                    string myReadQuery = string.Format("SELECT analysis_id, analysisfit_id, measurement_id, measurementpart_id, description, type FROM analysis WHERE analysis_id={0}", anaId);
                    using (SQLiteCommand myReadCommand = new SQLiteCommand(myReadQuery, dbConnection))
                    {
                        using (SQLiteDataReader myReadReader = myReadCommand.ExecuteReader())
                        {
                            if (myReadReader.Read())
                            {
                                Int32 id = myReadReader.GetInt32(0);
                                FitId = myReadReader.GetInt32(1);
                                measId = myReadReader.GetInt32(2);
                                partId = myReadReader.GetInt32(3);
                                desc = myReadReader.GetString(4);
                                typeId = myReadReader.GetInt32(5);
                                res = true;
                            }
                            // RowCount is set even when no analysis row matched, and it does not
                            // affect the return value.
                            ExecuteScalarCalc(dbHash, string.Format("SELECT count(*) from analysis_data WHERE analysis_id = {0}", anaId), ref RowCount);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in Calc");
            }
            logger.ConditionalTrace("< AnalysisReadCalc {0}", res.ToString());
            return res;
        }

        /// <summary>
        /// Writes the analysis data
        /// </summary>
        /// <param name="dbHash">The database hash</param>
        /// <param name="calcDb">true for calculated db otherwise raw db</param>
        /// <param name="anaId">The Analysis Id</param>
        /// <param name="measId">The id of the Measurement</param>
        /// <param name="partId">The id of the MeasurementPart</param>
        /// <param name="anaType">The id of the analysis type</param>
        /// <param name="pntS">The start point</param>
        /// <param name="pntE">The end point</param>
        /// <param name="desc">The description of the Analysis</param>
        /// <returns>The last auto id on success or 0</returns>
        public static UInt32 AnalysisWrite(Int32 dbHash, bool calcDb, Int32 anaId, Int32 measId, Int32 partId, Int32 anaType, Int32 pntS, Int32 pntE, [MarshalAs(UnmanagedType.BStr)] String desc)
        {
            if (calcDb)
                return AnalysisWriteCalc(dbHash, anaId, measId, partId, anaType, pntS, pntE, desc);
            else
                return AnalysisWriteIdf(dbHash, anaId, measId, partId, anaType, pntS, pntE, desc);
        }

        /// <summary>
        /// Writes the analysis data to the iiidf database
        /// </summary>
        /// <param name="dbHash">The database hash</param>
        /// <param name="anaId">The Analysis Id</param>
        /// <param name="measId">The id of the Measurement</param>
        /// <param name="partId">The id of the MeasurementPart</param>
        /// <param name="anaType">The id of the analysis type</param>
        /// <param name="pntS">The start point</param>
        /// <param name="pntE">The end point</param>
        /// <param name="desc">The description of the Analysis</param>
        /// <returns>The last auto id on success or 0</returns>
        public static UInt32 AnalysisWriteIdf(Int32 dbHash, Int32 anaId, Int32 measId, Int32 partId, Int32 anaType, Int32 pntS, Int32 pntE, [MarshalAs(UnmanagedType.BStr)] String desc)
        {
            logger.ConditionalTrace("> AnalysisWriteIdf {0}", anaId);
            UInt32 ret = 0;
            try
            {
                SQLiteConnection dbConnection = GetConnection(dbHash);
                if (dbConnection != null)
                {
                    string my_query = string.Empty;

                    // anaId -1 lets SQLite assign a new analysis_id. Any other value goes through
                    // INSERT OR REPLACE, which replaces the row that has the same analysis_id.
                    if (anaId == -1)
                    {
                        my_query = "INSERT INTO analysis(measurement_id,description,type) VALUES (@measurement_id,@description,@type)";
                    }
                    else
                    {
                        my_query = "INSERT OR REPLACE INTO analysis(analysis_id,measurement_id,description,type) VALUES (@analysis_id,@measurement_id,@description,@type)";
                    }

                    logger.ConditionalTrace("> AnalysisWriteIdf SQL {0}", my_query);
                    using (SQLiteCommand my_command = new SQLiteCommand(my_query, dbConnection))
                    {
                        if (anaId != -1)
                            my_command.Parameters.Add("@analysis_id", System.Data.DbType.Int32).Value = anaId;

                        my_command.Parameters.Add("@measurement_id", System.Data.DbType.Int32).Value = measId;
                        my_command.Parameters.Add("@description", System.Data.DbType.String).Value = desc;
                        my_command.Parameters.Add("@type", System.Data.DbType.String).Value = anaType;

                        my_command.ExecuteNonQuery();
                    }

                    // This takes the new row's id to be the highest analysis_id in the table.
                    if (anaId == -1)
                        ExecuteScalar(dbHash, "SELECT MAX(analysis_id) FROM analysis", ref ret);
                    else
                        ret = Convert.ToUInt32(anaId);
                }
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in AnalysisWriteIdf");
            }
            logger.ConditionalTrace("< AnalysisWriteIdf {0}", ret.ToString());
            return ret;
        }

        /// <summary>
        /// Writes the analysis data to the calculated database
        /// </summary>
        /// <param name="dbHash">The database hash</param>
        /// <param name="anaId">The Analysis Id</param>
        /// <param name="measId">The id of the Measurement</param>
        /// <param name="partId">The id of the MeasurementPart</param>
        /// <param name="anaType">The id of the analysis type</param>
        /// <param name="pntS">The start point</param>
        /// <param name="pntE">The end point</param>
        /// <param name="desc">The description of the Analysis</param>
        /// <returns>The last auto id on success or 0</returns>
        public static UInt32 AnalysisWriteCalc(Int32 dbHash, Int32 anaId, Int32 measId, Int32 partId, Int32 anaType, Int32 pntS, Int32 pntE, [MarshalAs(UnmanagedType.BStr)] String desc)
        {
            logger.ConditionalTrace("> AnalysisWriteCalc {0}", anaId);
            UInt32 ret = 0;
            try
            {
                SQLiteConnection dbConnection = GetCalcDBConnection(dbHash);
                if (dbConnection != null)
                {
                    // This always inserts a new row. anaId is stored as analysisfit_id, and the
                    // new analysis_id is read back as the table maximum.
                    string my_query = "INSERT INTO analysis(analysisfit_id,measurement_id,measurementpart_id,description,type,point_start,point_end) VALUES (@analysisfit_id,@measurement_id,@measurementpart_id,@description,@type,@point_start,@point_end)";
                    using (SQLiteCommand my_command = new SQLiteCommand(my_query, dbConnection))
                    {
                        my_command.Parameters.Add("@analysisfit_id", System.Data.DbType.Int32).Value = anaId;
                        my_command.Parameters.Add("@measurement_id", System.Data.DbType.Int32).Value = measId;
                        my_command.Parameters.Add("@measurementpart_id", System.Data.DbType.Int32).Value = partId;
                        my_command.Parameters.Add("@description", System.Data.DbType.String).Value = desc;
                        my_command.Parameters.Add("@type", System.Data.DbType.String).Value = anaType;
                        my_command.Parameters.Add("@point_start", System.Data.DbType.String).Value = pntS;
                        my_command.Parameters.Add("@point_end", System.Data.DbType.String).Value = pntE;

                        my_command.ExecuteNonQuery();
                    }
                    ExecuteScalarCalc(dbHash, "SELECT MAX(analysis_id) FROM analysis", ref ret);
                }
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in AnalysisWriteCalc");
            }
            logger.ConditionalTrace("< AnalysisWriteCalc {0}", ret.ToString());
            return ret;
        }

        /// <summary>
        /// Reads the analysis data
        /// </summary>
        /// <param name="dbHash">The database hash</param>
        /// <param name="CalcDb">true if the calculated database is meant</param>
        /// <param name="anaId">The Analysis id</param>
        /// <param name="valK">The key of the analysis</param>
        /// <param name="valV">The value of the analysis</param>
        /// <returns>true on success</returns>
        public static bool AnalysisDataRead(Int32 dbHash, bool CalcDb, Int32 anaId, [MarshalAs(UnmanagedType.BStr)] ref String valK, [MarshalAs(UnmanagedType.BStr)] ref String valV)
        {
            logger.ConditionalTrace("> AnalysisDataRead {0}", anaId);
            // This sets the culture of the calling thread, so it also applies to every later call
            // made on that thread.
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            bool res = false;
            try
            {
                SQLiteConnection dbConnection = null;
                if (CalcDb)
                    dbConnection = GetCalcDBConnection(dbHash);
                else
                    dbConnection = GetConnection(dbHash);

                if (dbConnection != null)
                {
                    string my_query = string.Format("SELECT k, v FROM analysis_data WHERE analysis_id={0}", anaId);
                    using (SQLiteCommand my_command = new SQLiteCommand(my_query, dbConnection))
                    {
                        using (SQLiteDataReader my_reader = my_command.ExecuteReader())
                        {
                            // Keys and values are joined with ';' in the order the rows come back.
                            // Example: rows (a,1) and (b,2) give "a;b" and "1;2". No rows gives
                            // two empty strings and still returns true.
                            valK = string.Empty;
                            valV = string.Empty;
                            while (my_reader.Read())
                            {
                                valK = valK + my_reader.GetString(0);
                                valK = valK + ";";
                                valV = valV + my_reader.GetString(1);
                                valV = valV + ";";
                            }
                            // TrimEnd strips every trailing ';', so empty entries at the end of
                            // the list vanish as well.
                            valK = valK.TrimEnd(new char[] { ';' });
                            valV = valV.TrimEnd(new char[] { ';' });
                            res = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in AnalysisDataRead");
            }

            logger.ConditionalTrace("< AnalysisDataRead {0} {1} {2}", res.ToString(), valK.ToString(), valV.ToString());
            return res;
        }

        /// <summary>
        /// Writes the analysis data
        /// </summary>
        /// <param name="dbHash">The database hash</param>
        /// <param name="CalcDb">true if the calculated database is meant</param>
        /// <param name="AnaId">The Analysis id</param>
        /// <param name="valK">The key of the analysis</param>
        /// <param name="valV">The value of the analysis</param>
        /// <returns>true on success</returns>
        public static bool AnalysisDataWrite(Int32 dbHash, bool CalcDb, Int32 AnaId, [MarshalAs(UnmanagedType.BStr)] string valK, [MarshalAs(UnmanagedType.BStr)] String valV)
        {
            logger.ConditionalTrace("> AnalysisDataWrite {0}", AnaId);
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            bool res = false;
            try
            {
                SQLiteConnection dbConnection = null;
                if (CalcDb)
                    dbConnection = GetCalcDBConnection(dbHash);
                else
                    dbConnection = GetConnection(dbHash);

                if (dbConnection != null)
                {
                    // The number of keys sets the number of rows to insert. A value list with
                    // fewer parts throws and the method returns false; extra values are ignored.
                    // An empty valK still splits into one empty key.
                    string[] split_valK = valK.Split(new char[] { ';' });
                    string[] split_valV = valV.Split(new char[] { ';' });

                    // Example: AnaId 5 with "a;b" and "1;2" builds VALUES (5,'a','1'),
                    // (5,'b','2'), with each key and value passed through Quoted.
                    string my_query = "INSERT INTO analysis_Data(analysis_id, k, v) VALUES ";
                    for (int i = 0; i < split_valK.Length; i++)
                    {
                        my_query = my_query + "(";
                        my_query = my_query + AnaId;
                        my_query = my_query + ",";
                        my_query = my_query + Quoted(split_valK[i]);
                        my_query = my_query + ",";
                        my_query = my_query + Quoted(split_valV[i]);
                        my_query = my_query + "), ";
                    }
                    // Whitespace is trimmed first so the final comma becomes the last character
                    // and can be removed.
                    my_query = my_query.TrimEnd();
                    my_query = my_query.TrimEnd(new char[] { ',' });

                    logger.ConditionalTrace("> AnalysisDataWrite {0}", my_query);
                    // All pairs go into one INSERT statement, so SQLite writes either all of them
                    // or none.
                    using (SQLiteCommand my_command = new SQLiteCommand(my_query, dbConnection))
                    {
                        my_command.ExecuteNonQuery();
                        res = true;
                    }
                }
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in AnalysisDataWrite");
            }
            logger.ConditionalTrace("< AnalysisDataWrite {0}", res.ToString());
            return res;
        }

        /// <summary>
        /// Gets the number of peak analysis datasets
        /// </summary>
        /// <param name="dbHash">The database hash</param>
        /// <param name="measId">The measurement id</param>
        /// <param name="querySize">The size of the dataset</param>
        /// <returns>true on success</returns>
        public static bool AnalysisPeakCount(Int32 dbHash, UInt32 measId, ref UInt32 querySize)
        {
            logger.ConditionalTrace("> AnalysisPeakCount");
            // With the LEFT OUTER JOIN this counts one row per analysis_data entry of each type 5
            // analysis, and one row for a type 5 analysis that has no data. The filter matches
            // AnalysisPeakRead.
            string myReadQuery = string.Format("SELECT Count(analysis.analysis_id) FROM analysis LEFT OUTER JOIN analysis_data ON analysis.analysis_id = analysis_data.analysis_id WHERE analysis.measurement_id = {0} AND analysis.type = 5", measId);

            var Ret = ExecuteScalar(dbHash, myReadQuery, ref querySize);
            logger.ConditionalTrace("< AnalysisPeakCount {0} size={1}", Ret.ToString(), querySize);
            return Ret;
        }

        /// <summary>
        /// Reads the analysis data
        /// </summary>
        /// <param name="dbHash">The database hash</param>
        /// <param name="measId">The id of the measurement</param>
        /// <param name="valK">The key names of the analysis</param>
        /// <param name="valV">The key values of the analysis</param>
        /// <returns>true on success</returns>
        public static bool AnalysisPeakRead(Int32 dbHash, Int32 measId, [MarshalAs(UnmanagedType.BStr)] ref String valK, [MarshalAs(UnmanagedType.BStr)] ref String valV)
        {
            logger.ConditionalTrace("> AnalysisPeakRead {0}", measId);
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            bool res = false;
            try
            {
                SQLiteConnection dbConnection = GetConnection(dbHash);
                if (dbConnection != null)
                {
                    // Key/value pairs from every type 5 analysis of the measurement are merged
                    // into one list, sorted by key.
                    string my_query = string.Format("SELECT analysis_data.K, analysis_data.V FROM analysis LEFT OUTER JOIN analysis_data ON analysis.analysis_id = analysis_data.analysis_id WHERE analysis.measurement_id = {0} AND analysis.type = 5 ORDER BY analysis_data.k", measId);
                    using (SQLiteCommand my_command = new SQLiteCommand(my_query, dbConnection))
                    {
                        using (SQLiteDataReader my_reader = my_command.ExecuteReader())
                        {
                            valK = string.Empty;
                            valV = string.Empty;
                            while (my_reader.Read())
                            {
                                if (my_reader.IsDBNull(0)) continue; // a type 5 analysis without data
                                valK = valK + my_reader.GetString(0);
                                valK = valK + ";";
                                valV = valV + my_reader.GetString(1);
                                valV = valV + ";";
                            }
                            valK = valK.TrimEnd(new char[] { ';' });
                            valV = valV.TrimEnd(new char[] { ';' });
                        }
                    }
                    // The read counts as a success even when no rows matched, and both strings are
                    // then empty.
                    res = true;
                }
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in AnalysisPeakRead");
            }

            logger.ConditionalTrace("< AnalysisPeakRead {0}", res.ToString());
            return res;
        }

        /// <summary>
        /// Opens a database and returns a hash to identify it in later calls
        /// </summary>
        /// <param name="filename">The filename of the DB.</param>
        /// <param name="DbHash">The output parameter for the hash to identify this connection.</param>
        /// <returns></returns>
        public static bool OpenDBHash([MarshalAs(UnmanagedType.BStr)]String filename, out Int32 DbHash)
        {
            // Opens the file and reads the info for all measurements.
            return OpenDB(filename, out DbHash, true);
        }

        /// <summary>
        /// Opens a database and returns a hash to identify it in later calls
        /// </summary>
        /// <param name="filename">The filename of the DB.</param>
        /// <param name="DbHash">The output parameter for the hash to identify this connection.</param>
        /// <returns></returns>
        public static bool OpenDBHashNoInit([MarshalAs(UnmanagedType.BStr)]String filename, out Int32 DbHash)
        {
            // Opens the file without reading any measurement info.
            return OpenDB(filename, out DbHash, false);
        }

        /// <summary>
        /// Opens a database and returns a hash to identify it in later calls
        /// This method only stores the info of one measurement in the measurements variable
        /// </summary>
        /// <param name="filename">The filename of the DB.</param>
        /// <param name="DbHash">The output parameter for the hash to identify this connection.</param>
        /// <returns></returns>
        public static bool OpenDBHashSingleID([MarshalAs(UnmanagedType.BStr)]String filename, Int32 measurementID, out Int32 DbHash)
        {
            // Opens the file and reads the info for the given measurement only.
            return OpenDB(filename, out DbHash, true, measurementID);
        }

        /// <summary>
        /// Checks if the database connection handle is open db
        /// </summary>
        public static bool DatabaseConnectionCheck(int DbHash)
        {
            // True only for handles returned by an open call and not yet passed to CloseDBHash.
            return DbConnectionList.ContainsKey(DbHash);
        }

        private static bool OpenDB(string filename, out Int32 DbHash, bool InitDb, int measurementID = -1)
        {
            logger.ConditionalTrace("> OpenDB {0} {1}", filename, measurementID);
            bool res = false;
            DbHash = -1;

            try
            {
                // A file counts as already open only if its path string matches exactly. The same
                // file named by another path string gets a second connection and handle.
                IEnumerable<Int32> existingEntryKey = DbConnectionList.Where(d => d.Value.DBConnection.FileName == filename).Select(d => d.Key);
                // For an already open file the existing handle is returned. InitDb and
                // measurementID are ignored, so no measurement info is read again.
                if (existingEntryKey.Count() == 1)
                {
                    logger.ConditionalTrace("Already open");
                    DbHash = existingEntryKey.Single();
                    res = true;
                }
                else if (existingEntryKey.Count() == 0)
                {
                    // SQLite leaves foreign keys off unless each connection enables them, so this
                    // setting is made on every open.
                    SQLiteConnectionStringBuilder _connectionStringBuilder = new SQLiteConnectionStringBuilder
                    {
                        Version = 3,
                        DataSource = filename,
                        ForeignKeys = true,
                        FailIfMissing = true
                    };

                    SQLiteConnection dbConnection = new SQLiteConnection(_connectionStringBuilder.ConnectionString);
                    dbConnection.Open();
                    // The handle is the connection object's hash code. Every other call uses it to
                    // find this entry in DbConnectionList.
                    DbHash = dbConnection.GetHashCode();

                    DbConnectionList.TryAdd(DbHash, new GarteniaDatabaseInfo()
                    {
                        DBConnection = dbConnection
                    });

                    // With InitDb false the connection is registered, but no measurement info is
                    // read.
                    if (InitDb)
                    {
                        // A measurementID of 0 or more reads only that measurement. The default -1
                        // uses the one-argument overload.
                        if (measurementID > -1)
                        {
                            InitDatabaseInfo(DbHash, measurementID);
                        }
                        else
                        {
                            InitDatabaseInfo(DbHash);
                        }
                    }
                    // The measurement-ID overload catches and logs its own errors, so a failure
                    // there does not make the open fail.
                    res = true;
                }
                else
                {
                    // Several entries for one file name make the open fail, and DbHash stays -1.
                    logger.Error("Found duplicate entries of {0}", filename);
                }
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in OpenDB");
            }
            logger.ConditionalTrace("< OpenDB {0}", res.ToString());
            return res;
        }

        /// <summary>
        /// Closes the specified database hash.
        /// </summary>
        /// <param name="DbHash">The DatabaseHash.</param>
        /// <returns>True if database has been closed, false otherwise</returns>
        public static bool CloseDBHash(Int32 DbHash)
        {
            logger.ConditionalTrace("> CloseDBHash");
            bool res = false;
            try
            {
                GarteniaDatabaseInfo obj;
                // An unknown or already closed handle still returns true.
                DbConnectionList.TryRemove(DbHash, out obj);
                if (obj != null)
                {
                    obj.DBConnection.Close();
                    obj.DBConnectionCalc?.Close();
                }
                res = true;
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in CloseDBHash");
            }

            logger.ConditionalTrace("< CloseDBHash {0}", res.ToString());
            return res;
        }

        private static void InitDatabaseInfo(Int32 dbHash, Int32 measurementID)
        {
            logger.ConditionalTrace("> InitDatabaseInfo with measurementID {0}", dbHash);
            try
            {
                // The ConcurrentDictionary indexer throws KeyNotFoundException for an unknown
                // handle. The catch below logs it, and the method returns without reading
                // anything.
                var curDBEntry = DbConnectionList[dbHash];
                // A file without a method table gets no measurement info at all.
                if (curDBEntry != null && DatabaseHasTable(curDBEntry.DBConnection, "method"))
                {
                    // MAX(CASE ...) pivots the key/value rows of the method table into one row per
                    // measurement. Without GROUP BY the aggregate yields a single row. A key that
                    // has no row comes back as '', because every row falls to the ELSE branch.
                    string myReadQuery = string.Format(@"SELECT m.measurement_id,
                                    MAX(CASE WHEN m.k = 'Method' THEN m.v ELSE '' END) AS 'Method',
	                                MAX(CASE WHEN m.k = 'Technique' THEN m.v ELSE '' END) AS 'Technique',
                                    MAX(CASE WHEN m.k = 'BiStat' THEN m.v ELSE '' END) AS 'BiStat'
                                FROM method m
                                WHERE m.measurement_id={0}", measurementID);
                    using (SQLiteCommand myReadCommand = new SQLiteCommand(myReadQuery, curDBEntry.DBConnection))
                    {
                        using (SQLiteDataReader myReadReader = myReadCommand.ExecuteReader())
                        {
                            while (myReadReader.Read())
                            {
                                Int32 MeasurementID = myReadReader.GetInt32(0);
                                string method = myReadReader.GetString(1);
                                string technique = myReadReader.GetString(2);
                                string bisStat = myReadReader.GetString(3);
                                // BiStat counts as set only for the exact lowercase string "true".
                                DataMeaningType dataMeaning = TranslateDataMeaning(method, technique, bisStat == "true");

                                // -1 in the LastCalculated fields means nothing has been
                                // calculated yet. DataParts starts at NONE so that GetDataPartsID
                                // can OR in its flags.
                                MeasurementData curMeasurement = new MeasurementData
                                {
                                    DataMeaning = dataMeaning,
                                    Method = method,
                                    Technique = technique,
                                    Finished = false,
                                    LastCalculatedPointID = -1,
                                    LastCalculatedHarmonicPointID = -1,
                                    LastCalculatedUserCycle = -1,
                                    DataParts = ExtraDataParts.NONE,
                                    NumberOfAnalogInputs = 0
                                };

                                // TryAdd keeps an entry that already exists for this measurement
                                // id and drops the new one.
                                curDBEntry.Measurement.TryAdd(MeasurementID, curMeasurement);
                            }
                        }
                    }

                    // This must run after the entry is added. GetDataPartsID returns early when
                    // the measurement is missing, and it reads Technique from the entry.
                    GetDataPartsID(dbHash, measurementID);

                    myReadQuery = string.Format("SELECT measurement_id, end_time FROM measurement WHERE measurement_id={0}", measurementID);
                    using (SQLiteCommand myReadCommand = new SQLiteCommand(myReadQuery, curDBEntry.DBConnection))
                    {
                        using (SQLiteDataReader myReadReader = myReadCommand.ExecuteReader())
                        {
                            while (myReadReader.Read())
                            {
                                Int32 measurementIDkey = myReadReader.GetInt32(0);
                                // A measurement counts as finished once end_time is not NULL.
                                bool finished = !myReadReader.IsDBNull(1);
                                // The indexer throws if a measurement row has no entry from the
                                // method query. The catch below then skips every later step of
                                // this method.
                                curDBEntry.Measurement[measurementIDkey].Finished = finished;
                            }
                        }
                    }

                    // The Count guard skips the CycliScan query when the method table gave no
                    // measurement.
                    if (curDBEntry.Measurement.Count > 0 && IsCycliscanMethod(dbHash, measurementID))
                    {
                        GetCycliScanData(dbHash, measurementID);
                    }

                    GetMixedModeData(dbHash, measurementID);

                    // check last calculated point
                    if (File.Exists(curDBEntry.DBConnection.FileName.Replace(".idf", ".calc")))
                    {
                        // This connection is closed at the end of this block, not kept with the
                        // entry.
                        SQLiteConnection calcDBConnection = GetCalcDBConnection(dbHash);
                        if (ExistsTable("calculated", calcDBConnection))
                        {
                            myReadQuery = "SELECT MAX(point_id) FROM calculated";

                            using (SQLiteCommand myReadCommand = new SQLiteCommand(myReadQuery, calcDBConnection))
                            {
                                object res = myReadCommand.ExecuteScalar();
                                if (res != null && res != System.DBNull.Value)
                                {
                                    Int32 lastCalculatedPoint = Convert.ToInt32(res);
                                    // MAX(point_id) of calculated is not filtered by measurement,
                                    // so every measurement in this entry gets the same value.
                                    foreach (var meas in curDBEntry.Measurement)
                                    {
                                        meas.Value.LastCalculatedPointID = lastCalculatedPoint;
                                    }
                                }
                            }
                        }

                        if (ExistsTable("harmonics", calcDBConnection))
                        {
                            myReadQuery = "SELECT MAX(point_id) FROM harmonics";

                            using (SQLiteCommand myReadCommand = new SQLiteCommand(myReadQuery, calcDBConnection))
                            {
                                object res = myReadCommand.ExecuteScalar();
                                if (res != null && res != System.DBNull.Value)
                                {
                                    Int32 lastCalculatedPoint = Convert.ToInt32(res);
                                    // The harmonics maximum goes only to the requested
                                    // measurement. The indexer throws if that measurement has no
                                    // entry.
                                    curDBEntry.Measurement[measurementID].LastCalculatedHarmonicPointID = lastCalculatedPoint;
                                }
                            }
                        }

                        calcDBConnection.Close();
                    }
                }
                else
                {
                    logger.ConditionalTrace("< InitDatabaseInfo NO INFO {0}", dbHash);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "< InitDatabaseInfo with measurementID {0}", dbHash);
            }

            logger.ConditionalTrace("< InitDatabaseInfo {0}", dbHash);
        }

        /// <summary>
        /// Determines the extra data parts like pretreatment, ocp, osc
        /// </summary>
        /// <param name="dbHash"></param>
        /// <param name="measurement_ID"></param>
        private static void GetDataPartsID(Int32 dbHash, Int32 measurement_ID)
        {
            logger.ConditionalTrace("> GetDataPartsID {0}", dbHash);
            // Without an entry for the measurement, no flags are set and NumberOfAnalogInputs is
            // left unchanged.
            if (!DbConnectionList[dbHash].Measurement.ContainsKey(measurement_ID))
                return;

            var curMeasurement = DbConnectionList[dbHash].Measurement[measurement_ID];
            if (TableHasData(DbConnectionList[dbHash].DBConnection, measurement_ID, "pretreatment"))
            {
                curMeasurement.DataParts |= ExtraDataParts.Pretreatment;
            }
            if (TableHasData(DbConnectionList[dbHash].DBConnection, measurement_ID, "ocp"))
            {
                curMeasurement.DataParts |= ExtraDataParts.OCP;
            }
            // This test looks at the pointdata table as a whole, not at rows of this measurement,
            // unlike the pretreatment and ocp tests above.
            if (TableHasData(DbConnectionList[dbHash].DBConnection, "pointdata"))
            {
                curMeasurement.DataParts |= ExtraDataParts.OSC;
            }
            if (curMeasurement.Technique == "Corrosion Rate Monitor")
            {
                curMeasurement.DataParts |= ExtraDataParts.CorrosionRateMonitor;
            }

            // MulitCycle is set when either the cycle or the usercycle maximum exceeds 1. Example:
            // cycle max 1 and usercycle max 3 sets the flag. maxCycle is reused for both queries.
            string myReadQuery = string.Format("SELECT MAX(cycle) FROM measurementpart WHERE measurement_id={0}", measurement_ID);
            UInt32 maxCycle = 0;
            if (ExecuteScalar(dbHash, myReadQuery, ref maxCycle))
            {
                if (maxCycle > 1)
                {
                    curMeasurement.DataParts |= ExtraDataParts.MulitCycle;
                }
            }

            myReadQuery = string.Format("SELECT MAX(usercycle) FROM measurementpart WHERE measurement_id={0}", measurement_ID);
            if (ExecuteScalar(dbHash, myReadQuery, ref maxCycle))
            {
                if (maxCycle > 1)
                {
                    curMeasurement.DataParts |= ExtraDataParts.MulitCycle;
                }
            }

            string BiPotData = GetMethodParam(DbConnectionList[dbHash].DBConnection, measurement_ID, "BiStat");
            if (BiPotData == "true")
            {
                curMeasurement.DataParts |= ExtraDataParts.BiPot;
            }

            string AnalogChannelCount = GetMethodParam(DbConnectionList[dbHash].DBConnection, measurement_ID, "Data Options.AnalogInputData");
            // An empty value, "0" or a value that is not an integer leaves NumberOfAnalogInputs at
            // 0.
            if (AnalogChannelCount.Length > 0 && AnalogChannelCount != "0")
            {
                Int32 AnalogChannelInt;
                if (Int32.TryParse(AnalogChannelCount, out AnalogChannelInt))
                {
                    curMeasurement.NumberOfAnalogInputs = AnalogChannelInt;
                }
            }

            try
            {
                // Any failure while counting channels is treated as a single-channel measurement.
                curMeasurement.MultiChannel = GetChannelCount(dbHash, curMeasurement, measurement_ID);
            }
            catch (Exception ex)
            {
                curMeasurement.MultiChannel = false;
                logger.Error(ex, "No channels founc");
            }
        }

        private static bool CheckWexChannel(int dbHash, int measurementID)
        {
            string myReadQuery = "SELECT 1 FROM pragma_table_info('measurementpart') WHERE name='wexchannel'";
            return RunQuery(GetConnection(dbHash), myReadQuery) != null;
        }

        private static bool CheckMuxChannel(int dbHash, int measurementID)
        {
            string myReadQuery = "SELECT 1 FROM pragma_table_info('measurementpart') WHERE name='muxchannel'";
            return RunQuery(GetConnection(dbHash), myReadQuery) != null;
        }

        private static bool GetChannelCount(int dbHash, MeasurementData measurement, int measurementID)
        {
            // determine number of channels
            try
            {
                UInt32 channelCount = 0;
                // wexchannel is tested first. muxchannel is counted only when there is at most one
                // distinct wexchannel. channelCount is reused by both counts.
                if (CheckWexChannel(dbHash, measurementID))
                {
                    string myReadQuery = string.Format("SELECT count(DISTINCT(wexchannel)) FROM measurementpart WHERE measurement_id={0}", measurementID);
                    ExecuteScalar(dbHash, myReadQuery, ref channelCount);
                    // Only more than one distinct channel counts as multi-channel. One channel or
                    // none gives false.
                    if (channelCount > 1)
                    {
                        return true;
                    }
                }
                if (CheckMuxChannel(dbHash, measurementID))
                {
                    string myReadQuery = string.Format("SELECT count(DISTINCT(muxchannel)) FROM measurementpart WHERE measurement_id={0}", measurementID);
                    ExecuteScalar(dbHash, myReadQuery, ref channelCount);
                    if (channelCount > 1)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "No channels founc");
                return false;
            }
        }

        /// <summary>
        /// Test if database has a table
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private static bool DatabaseHasTable(SQLiteConnection connection, string tableName)
        {
            // Only tables count, because of type='table'. The name must match a table name
            // exactly.
            string myReadQuery = "SELECT name FROM sqlite_master WHERE type='table' AND name=@name";
            bool res = false;
            using (SQLiteCommand myReadCommand = new SQLiteCommand(myReadQuery, connection))
            {
                myReadCommand.Parameters.Add("@name", System.Data.DbType.String).Value = tableName;
                using (SQLiteDataReader myReadReader = myReadCommand.ExecuteReader())
                {
                    if (myReadReader.Read())
                    {
                        res = true;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Create a new analog datatransform. 
        /// </summary>
        /// <returns></returns>
        public static IDataTransform CreateAnalogDatatransform()
        {
            return new AnalogDataTransform();
        }

        /// <summary>
        /// Create a new list of datatransforms.
        /// </summary>
        /// <returns></returns>
        public static IDataTransformList CreateDatatransformList()
        {
            return new DataTransformList<AnalogDataTransform>();
        }

        /// <summary>
        /// Get a Transform service  
        /// </summary>
        /// <param name="transformText"></param>
        /// <returns></returns>
        public static IDataTransformService GetAnalogDatatransformService([MarshalAs(UnmanagedType.BStr)] string transformText)
        {
            return new AnalogTransformService();
        }
    }
}
