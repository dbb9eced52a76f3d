/*
 * Exposes native-callable readers over a SQLite measurement database, which is picked by an
 * integer hash. The readers fill caller-supplied arrays with point, OCP and pretreatment rows,
 * return counts and maxima of cycles, levels and parts, and rebuild the task layout from the
 * key/value method table. Most exports resolve the connection through GetConnection or
 * ExecuteScalar, build SQL with string.Format, fill ref or array arguments and report a bool.
 * Exceptions are logged instead of thrown. Paged point reads go through GetStartEndRowsForPage,
 * which turns page numbers into point_id bounds, and then through GetPointUnpagedData, which reads
 * that inclusive id range. The cycle and task helpers walk the 'Tasks.*[i]' keys in task order,
 * starting at index 1.
 */
using System;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Data.SQLite;
using System.Runtime.InteropServices;
using System.Globalization;
using NLog;
using System.Collections.Generic;
using System.Linq;

namespace CyvaLix
{
    public static partial class Database
    {
        /// <summary>
        /// Writes only element 0 of the caller's array, so the array needs at least one element.
        /// That element gets the latest state, the current task and the first point that
        /// GetDataXYZInternalNew returns for the Time, Current and Potential columns over all data
        /// parts. The result is the bool from GetDataXYZInternalNew, and an exception is only
        /// logged.
        /// </summary>
        [DllExport]
        public static bool MeasDataRead(int dbHash, int measId, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] GarteniaMeasData[] unmanagedArray, uint length)
        {
           
            logger.ConditionalTrace("> MeasDataRead {0}", measId);
            length = 0;

            bool bSuccess = false;

            try
            {
                // real measurement data, get the latest measurement state first

                int currentTask = 1;

                // currentTask starts at 1 and goes in by ref, so whatever GetLatestStateInternal
                // leaves in it is what gets copied into element 0.
                unmanagedArray[0].LastStat = GetLatestStateInternal(dbHash, ref currentTask);
                unmanagedArray[0].currentTask = currentTask;

                // don't filter on cycle/level/..
                GarteniaPoint[] result = new GarteniaPoint[0];

                int RetVar;
                string RetString;

                // get the data this returns a pseudo success if the data isn't available yet

                bSuccess = GetDataXYZInternalNew(dbHash, measId, Column.Time, Column.Current, Column.Potential, DataPart.All, 1, 0, out result, out RetVar, out RetString);

                if (bSuccess == true)
                {
                    // The X, Y and Z of the first returned point map to Time, Current and
                    // Potential, in the same order as the columns passed to GetDataXYZInternalNew.
                    unmanagedArray[0].Time = result[0].X;
                    unmanagedArray[0].Current = result[0].Y;
                    unmanagedArray[0].Potential = result[0].Z;
                }

            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in MeasDataRead");
            }

            logger.ConditionalTrace("< MeasDataRead {0}", bSuccess);
            return bSuccess;
        }

        

        /// <summary>
        /// Counts the ocp rows of one measurement into querySize through ExecuteScalar. That is the
        /// number of elements OcpDataRead will write for the same measurement.
        /// </summary>
        [DllExport]
        public static bool OcpDataCount(int dbHash, uint measId, ref uint querySize)
        {
            
            logger.ConditionalTrace("> OcpPreDataCount");

            string SQLQueryString = string.Format("SELECT Count(ocp.t) from ocp WHERE ocp.measurement_id = {0}", measId);
            bool success = ExecuteScalar(dbHash, SQLQueryString, ref querySize);

            logger.ConditionalTrace("< OcpDataCount {0} size={1}", success, querySize);
            return success;
        }

        /// <summary>
        /// Copies every ocp row of the measurement into the caller's array, starting at index 0.
        /// The array must hold at least as many elements as OcpDataCount reports. A shorter array
        /// raises an index exception after the earlier rows are already written, and the method
        /// then returns false. With zero rows it still returns true as long as a connection was
        /// found.
        /// </summary>
        [DllExport]
        public static bool OcpDataRead(int dbHash, int measId, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] GarteniaOcpData[] unmanagedArray, uint length)
        {
            
            logger.ConditionalTrace("> OcpDataRead {0}", measId);
            // length serves only as the local write index. It is passed by value, so the number of
            // rows reaches the caller through OcpDataCount, not through this parameter.
            length = 0;

            bool success = false;

            try
            {
                SQLiteConnection conn = GetConnection(dbHash);

                if (conn != null)
                {
                    string SQLQueryString = string.Format("SELECT ocp.measurement_id, ocp.t, ocp.e FROM ocp WHERE ocp.measurement_id = {0}", measId);

                    using (SQLiteCommand cmd = new SQLiteCommand(SQLQueryString, conn))
                    {
                        using (SQLiteDataReader sqlite_datareader = cmd.ExecuteReader())
                        {
                            while (sqlite_datareader.Read())
                            {
                                // The three columns are read by position in SELECT order:
                                // measurement_id into PartId, t into T and e into E.
                                unmanagedArray[length].PartId = sqlite_datareader.GetInt32(0);
                                unmanagedArray[length].T = sqlite_datareader.GetDouble(1);
                                unmanagedArray[length].E = sqlite_datareader.GetDouble(2);
                                length++;
                            }
                        }
                    }

                    success = true;
                }
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in OcpDataRead");
            }

            logger.ConditionalTrace("< OcpDataRead {0}", success);
            return success;
        }

        /// <summary>
        /// Turns a 1-based page number into the lowest and highest point_id on that page of the
        /// measurement's points, ordered by point_id. The inner query lists the first
        /// RowsPerPage*(PageNo-1) ids, the outer query skips those and takes the next RowsPerPage,
        /// and the min and max of that slice are returned. For example, RowsPerPage=100 and
        /// PageNo=3 skip 200 ids and report the bounds of the 201st through 300th. Page 1 skips
        /// nothing.
        /// </summary>
        private static void GetStartEndRowsForPage(SQLiteConnection conn, Int32 measurementId, uint PageNo, uint RowsPerPage, out int start, out int end)
        {
            // start and end stay 0 unless the reader yields a row.
            start = 0;
            end = 0;
            string SQLQueryString = string.Format(
                                @"SELECT min(point_id), max(point_id) 
                                From (select * from point p
                                LEFT JOIN measurementpart mp on p.measurementpart_id = mp.measurementpart_id
                                WHERE mp.measurement_id = {0}
                                and p.point_id not in (SELECT p.point_id
						                                From point p
						                                LEFT JOIN measurementpart mp on p.measurementpart_id = mp.measurementpart_id
						                                WHERE mp.measurement_id = {1} ORDER BY p.point_id
						                                Limit {2})
                                ORDER BY p.point_id
                                Limit {3})", measurementId, measurementId, RowsPerPage * (PageNo -1), RowsPerPage);

            using (SQLiteCommand cmd = new SQLiteCommand(SQLQueryString, conn))
            {
                using (SQLiteDataReader sqlite_datareader = cmd.ExecuteReader())
                {
                    if (sqlite_datareader.Read())
                    {
                        start = sqlite_datareader.GetInt32(0);
                        end = sqlite_datareader.GetInt32(1);
                    }
                }
            }
        }

        /// <summary>
        /// Reads all points from StartPage through EndPage as one contiguous point_id range. On
        /// entry, count gives the capacity of data. On return it holds the number of rows written.
        /// For example, with RowsPerPage=50 and pages 2 to 4, the range runs from the 51st to the
        /// 200th point of the measurement.
        /// </summary>
        [DllExport]
        public static bool GetPointPagedData(int dBHash, int measurementId, uint StartPage, uint EndPage, uint RowsPerPage, [In, Out, MarshalAs(UnmanagedType.LPArray)] PointPagedData[] data, ref int count)
        {
           
            logger.ConditionalTrace("> GetPointPagedData StartPage={0}, EndPage={1}, RowsPerPage={2}", StartPage, EndPage, RowsPerPage);

            bool success = false;

            try
            {
                SQLiteConnection conn = GetConnection(dBHash);

                if (conn != null)
                {
                    int start, end;
                    // If the pages arrive in reverse order they are swapped, so the range is
                    // always ascending from the lower page.
                    if (StartPage > EndPage) // Always favor Start Page vs End Page
                    {
                        uint temp = StartPage;
                        StartPage = EndPage;
                        EndPage = temp;
                    }
                    // This first lookup supplies both bounds. When only one page is asked for, its
                    // end bound is also the end of the range.
                    GetStartEndRowsForPage(conn, measurementId, StartPage, RowsPerPage, out start, out end);
                    if (StartPage != EndPage)
                    {
                        // Only the end of the last page matters here, so the start bound of this
                        // second lookup, newstart, is discarded.
                        GetStartEndRowsForPage(conn, measurementId, EndPage, RowsPerPage, out int newstart, out end);
                    }
                    // count still holds the caller's capacity at this point. GetPointUnpagedData
                    // uses it as the row limit and overwrites it with the number of rows written.
                    success = GetPointUnpagedData(dBHash, measurementId, start, end, data, ref count);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in GetPointMetadata");
            }

            logger.ConditionalTrace("< GetPointMetadata {0}", success);
            return success;
        }

        [DllExport]
        public static bool GetPointUnpagedData(int dBHash, int measurementId, int StartPoint, int EndPoint, [In, Out, MarshalAs(UnmanagedType.LPArray)] PointPagedData[] data, ref int count)
        {
            bool success = false;

            DataMeaningType dataMeaningType = GetDataMeaning(dBHash, measurementId);

            // GetE and GetI return column expressions written against the alias "p.". Every "p."
            // is rewritten to "pf." so the expressions fit the point_expanded_status alias used in
            // the query below.
            string eReplace = GetE(dataMeaningType).Replace("p.", "pf.");
            string iReplace = GetI(dataMeaningType).Replace("p.", "pf.");
            bool includeStartPoint = false;
            // The caller's capacity is saved in dataCount before count is reset and reused as the
            // write index.
            int dataCount = count;
            count = 0;

            try
            {
                SQLiteConnection conn = GetConnection(dBHash);

                if (conn != null)
                {
                    int firstData, v;
                    // Reversed bounds are swapped so the BETWEEN-style filter still matches rows.
                    if (StartPoint > EndPoint)
                    {
                        int temp = StartPoint;
                        StartPoint = EndPoint;
                        EndPoint = temp;
                    }

                    // Page 1 with one row per page yields the measurement's first point_id in
                    // firstData. The second bound, v, is not used.
                    GetStartEndRowsForPage(conn, measurementId, 1, 1, out firstData, out v);

                    if (StartPoint == firstData)
                    {
                        includeStartPoint = false;
                    }

                    // rel_time subtracts the previous row's t, in point_id order within the same
                    // measurement, from the current t. LAG defaults to 0, and window functions run
                    // after the WHERE filter. So the first row in the requested range reports its
                    // absolute t: with t values 0.5 and 1.0, rel_time comes out as 0.5 and 0.5. A
                    // point with no pointfra row gets 0 for f, z1 and z2 through IFNULL.
                    string SQLQueryString = string.Format(
                                                            @"SELECT
                                    pf.point_id,
                                    mp.measurement_id,
                                    mp.cycle,
                                    mp.level,
                                    pf.cr,
                                    pf.flags,
                                    pf.bcr,
                                    pf.eovl,
                                    pf.iovl,
                                    pf.t,
                                    pf.t - LAG(pf.t,1,0) OVER (partition by mp.measurement_id Order by pf.point_id ASC) rel_time,
                                    {0},
                                    {1},
									IFNULL(fra.f,0) [f],
									IFNULL(fra.z1,0) [z1],
									IFNULL(fra.z2,0) [z2]
                                    FROM point_expanded_status pf
                                    LEFT JOIN measurementpart mp ON pf.measurementpart_id = mp.measurementpart_id
                                    LEFT JOIN pointfra fra ON pf.point_id = fra.point_id
                                    WHERE pf.point_id >= {2} and pf.point_id <= {3}", eReplace, iReplace, StartPoint, EndPoint);

                    // The '_BoostType' method value chooses the current-range text. It defaults to
                    // 0 when the key is missing.
                    object ret = RunQuery(conn, "SELECT v FROM method WHERE k='_BoostType'");
                    int BoostType = 0;

                    if (ret != null)
                    {
                        BoostType = Convert.ToInt32(ret);
                    }

                    using (SQLiteCommand cmd = new SQLiteCommand(SQLQueryString, conn))
                    {
                        using (SQLiteDataReader sqlite_datareader = cmd.ExecuteReader())
                        {
                            if(includeStartPoint)
                            {
                                sqlite_datareader.Read();
                            }
                            // The loop stops when the reader runs out or when count reaches the
                            // caller's capacity. Read runs before the capacity test, so a full
                            // array leaves one row read but not stored.
                            for (; sqlite_datareader.Read() && count < dataCount; count++)
                            {
                                // i walks the columns in SELECT order. Any change to the SELECT
                                // list must be mirrored in the order of these reads.
                                int i = 0;
                                PointPagedData moreData = new PointPagedData();
                                moreData.PointID = (uint)(sqlite_datareader.GetInt32(i++));
                                moreData.MeasId = (uint)(sqlite_datareader.GetInt32(i++));
                                moreData.Cycle = (uint)(sqlite_datareader.GetInt32(i++));
                                // Task is filled from mp.level, the fourth selected column.
                                moreData.Task = (uint)(sqlite_datareader.GetInt32(i++));
                                // The raw cr value is kept here and only turned into text with
                                // BoostType after all columns are read.
                                int CurrentRange = sqlite_datareader.GetInt32(i++);
                                moreData.Flags = sqlite_datareader.GetDouble(i++);
                                // retries keeps bcr shifted right by 4, dropping the low four
                                // bits. For example, bcr 53 (0x35) gives 3.
                                moreData.retries = sqlite_datareader.GetInt32(i++) >> 4;
                                moreData.EOvl = sqlite_datareader.GetInt32(i++);
                                moreData.IOvl = sqlite_datareader.GetInt32(i++);
                                moreData.Time = sqlite_datareader.GetDouble(i++);
                                moreData.RelativeTime = sqlite_datareader.GetDouble(i++);
                                moreData.Potential = sqlite_datareader.GetDouble(i++);
                                moreData.Current = sqlite_datareader.GetDouble(i++);
                                moreData.Frequency = sqlite_datareader.GetDouble(i++);
                                moreData.Z1 = sqlite_datareader.GetDouble(i++);
                                moreData.Z2 = sqlite_datareader.GetDouble(i++);
                                moreData.CurrentRange = GetCurrentRangeText((uint)CurrentRange, BoostType);
                                // Flags is read as a double and truncated to int for
                                // GetStatusString.
                                moreData.StatusString = GetStatusString((int)moreData.Flags);
                                data[count] = moreData;
                            }
                            // An empty id range, or a capacity of 0, gives false even though the
                            // query itself succeeded.
                            success = count > 0;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in GetPointMetadata");
            }

            return success;
        }
        /// <summary>
        /// Counts the pretreatment rows of one measurement into querySize. That is the number of
        /// elements PreDataRead will write.
        /// </summary>
        [DllExport]
        public static bool PreDataCount(int dbHash, uint measId, ref uint querySize)
        {
            
            logger.ConditionalTrace("> PreDataCount");

            string SQLQueryString = string.Format("SELECT Count(pretreatment.t) from pretreatment WHERE pretreatment.measurement_id = {0}", measId);
            bool success = ExecuteScalar(dbHash, SQLQueryString, ref querySize);

            logger.ConditionalTrace("< PreDataCount {0} size={1}", success, querySize);
            return success;
        }

        /// <summary>
        /// Copies every pretreatment row of the measurement into the caller's array, starting at
        /// index 0. It follows the same capacity and length rules as OcpDataRead: the array must
        /// hold the PreDataCount number of elements, and an overflow is logged and returns false.
        /// </summary>
        [DllExport]
        public static bool PreDataRead(int dbHash, int measId, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] GarteniaPreData[] unmanagedArray, uint length)
        {
            
            logger.ConditionalTrace("> PreDataRead {0}", measId);
            length = 0;

            bool success = false;

            try
            {
                SQLiteConnection conn = GetConnection(dbHash);

                if (conn != null)
                {
                    int DBVer = GetDatabaseVersion(conn);
                    string SQLQueryString = "";

                    // Databases at version 8 or later supply measurementpart_id for MeasPart.
                    // Older ones get the constant 1, so every row reports part 1.
                    if (DBVer >= 8)
                    {
                        SQLQueryString = string.Format("SELECT pretreatment.t, pretreatment.y, pretreatment.z, pretreatment.measurementpart_id FROM pretreatment WHERE pretreatment.measurement_id = {0}", measId);
                    }
                    else
                    {
                        SQLQueryString = string.Format("SELECT pretreatment.t, pretreatment.y, pretreatment.z, 1 FROM pretreatment WHERE pretreatment.measurement_id = {0}", measId);
                    }

                    using (SQLiteCommand cmd = new SQLiteCommand(SQLQueryString, conn))
                    {
                        using (SQLiteDataReader sqlite_datareader = cmd.ExecuteReader())
                        {
                            while (sqlite_datareader.Read())
                            {
                                unmanagedArray[length].T = sqlite_datareader.GetDouble(0);
                                unmanagedArray[length].Y = sqlite_datareader.GetDouble(1);
                                unmanagedArray[length].Z = sqlite_datareader.GetDouble(2);
                                unmanagedArray[length].MeasPart = sqlite_datareader.GetInt32(3);

                                // Each row's T, Y and Z are traced separately, which makes trace
                                // logs grow with the number of rows read.
                                logger.ConditionalTrace("< PreDataRead {0}", unmanagedArray[length].T);
                                logger.ConditionalTrace("< PreDataRead {0}", unmanagedArray[length].Y);
                                logger.ConditionalTrace("< PreDataRead {0}", unmanagedArray[length].Z);

                                length++;
                            }
                        }
                    }

                    success = true;
                }
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in PreDataRead");
            }

            logger.ConditionalTrace("< PreDataRead {0}", success);
            return success;
        }

        /// <summary>
        /// Returns "&lt;assembly name&gt; version &lt;major.minor.build.revision&gt;" for the
        /// executing assembly.
        /// </summary>
        [DllExport]
        public static string Version()
        {
            logger.ConditionalTrace("> Version");
            string result = string.Format("{0} version {1}",
                System.Reflection.Assembly.GetExecutingAssembly().GetName().Name,
                System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
            logger.ConditionalTrace("< Version {0}", result);
            return result;
        }

        /// <summary>
        /// Returns the constant 1 without touching any database.
        /// </summary>
        [DllExport]
        public static int TestInteger()
        {
            logger.ConditionalTrace("> TestInteger");

            logger.ConditionalTrace("< TestInteger");
            return 1;
        }

        /// <summary>
        /// Appends " test" to the BSTR passed by ref, so "abc" comes back as "abc test".
        /// </summary>
        [DllExport]
        public static void TestString([MarshalAs(UnmanagedType.BStr)] ref string test)
        {
            logger.ConditionalTrace("> TestString {0}", test);

            test += " test";

            logger.ConditionalTrace("< TestString {0}", test);
        }

        /// <summary>
        /// Reports the highest point_id, usercycle and measurementpart_id across all measurements
        /// in the database as the point, user-cycle and part counts. With &amp;=, all three queries
        /// run even if an earlier one fails, and the result is true only if all succeed.
        /// </summary>
        [DllExport]
        public static bool GetNumberOf(int DbHash, ref uint points, ref uint usercycles, ref uint parts)
        {
            
            logger.ConditionalTrace("> GetNumberOf");

            bool success = ExecuteScalar(DbHash, "SELECT MAX(point_id) FROM point AS Np;", ref points);
            success &= ExecuteScalar(DbHash, "SELECT MAX(usercycle) FROM measurementpart AS Nc;", ref usercycles);
            success &= ExecuteScalar(DbHash, "SELECT MAX(measurementpart_id) FROM measurementpart AS Mp;", ref parts);

            logger.ConditionalTrace("< GetNumberOf {0} np={1} nuc={2} mp={3}", success, points, usercycles, parts);

            return success;
        }

        /// <summary>
        /// Same whole-database maxima as GetNumberOf, plus the highest cycle and the method's
        /// 'Cycles' value in totalCycles. Each query runs no matter how the others fare.
        /// </summary>
        [DllExport]
        public static bool GetNumberOfAllInfo(int DbHash, ref uint points, ref uint cycles, ref uint usercycles, ref uint totalCycles, ref uint parts )
        {

            logger.ConditionalTrace("> GetNumberOfAllInfo");

            bool success = ExecuteScalar(DbHash, "SELECT MAX(point_id) FROM point AS Np;", ref points);
            success &= ExecuteScalar(DbHash, "SELECT MAX(usercycle) FROM measurementpart AS Nc;", ref usercycles);
            success &= ExecuteScalar(DbHash, "SELECT MAX(cycle) FROM measurementpart AS Nc;", ref cycles);
            success &= ExecuteScalar(DbHash, "SELECT MAX(measurementpart_id) FROM measurementpart AS Mp;", ref parts);
            success &= GetNumberOfMethodCyclesInternal(DbHash, ref totalCycles);

            logger.ConditionalTrace("< GetNumberOf {0} np={1} nuc={2} nc={3} mp={4}", success, points, usercycles, cycles, parts);

            return success;
        }

        /// <summary>
        /// Highest usercycle among the parts of one measurement.
        /// </summary>
        [DllExport]
        public static bool GetNumberOfUserCycles(int DbHash, int measuremenId, ref uint cycles)
        {
            
            logger.ConditionalTrace("> GetNumberOfUserCycles {0}", measuremenId);

            string SQLQueryString = string.Format("SELECT MAX(usercycle) FROM measurementpart WHERE measurement_id={0}", measuremenId);
            bool success = ExecuteScalar(DbHash, SQLQueryString, ref cycles);

            logger.ConditionalTrace("< GetNumberOfUserCycles {0} cycles={1}", success, cycles);
            return success;
        }


        /// <summary>
        /// Returns the highest cycle number stored for the measurement, through GetNumberOfCycles.
        /// </summary>
        [DllExport]
        public static bool GetCyclesInMeasurement(int DbHash, int measuremenId, ref uint cycles)
        {
            return GetNumberOfCycles(DbHash, measuremenId, ref cycles);
        }

        /// <summary>
        /// skipTasks is true, so only the measurement's 'Cycles' method value is returned, without
        /// multiplying by loop cycles.
        /// </summary>
        [DllExport]
        public static bool GetNumberOfTotalCycles(int DbHash, int measuremenId, ref uint cycles)
        {
            return GetNumberOfTotalCyclesInternal (DbHash, measuremenId, ref cycles, true);
        }
        
        /// <summary>
        /// Reads the 'Tasks' method value without a measurement filter and ignores the success flag
        /// from ExecuteScalar. Callers treat a result of 0 or less as having no tasks.
        /// </summary>
        private static int GetNumberOfTasks (int DbHash)
        {
            uint tasks = 0;
           
            ExecuteScalar(DbHash, "SELECT v FROM method WHERE k='Tasks'", ref tasks);
            return (int)tasks;
        }


        /// <summary>
        /// Counts charge/discharge pairs among task labels 1..Tasks. A "CH1:" or "CH2:" label arms
        /// a flag, and a later "DCH1:" or "DCH2:" while the flag is armed counts one pair and
        /// clears it. For example, the labels CH1:, X, DCH1:, CH2:, DCH2: give 2. A discharge label
        /// with no charge before it counts nothing. On an exception the method returns false and
        /// leaves UserCyclesPerCycle as it was.
        /// </summary>
        [DllExport]
        public static bool GetUserCyclesPerCycle(int DbHash, int measurementId, ref uint UserCyclesPerCycle)
        {

            logger.ConditionalTrace("> GetUserCyclesPerCycle {0}", measurementId);

            bool ch1Path = false;
            int NrUserCyclesPerCycle = 0;

            try
            {
                SQLiteConnection conn = GetConnection(DbHash);
                int tasks = GetNumberOfTasks(DbHash);
                if (tasks > 0)
                {
                    for (int i = 1; i <= tasks; ++i)
                    {
                        // Labels are looked up by task index only, with no measurement_id filter.
                        object ret = RunQuery(conn, string.Format("SELECT v FROM method WHERE k='Tasks.Label[{0}]'", i));

                        if (ret != null)
                        {
                            if ((string)ret == "CH1:" || (string)ret == "CH2:")
                            {
                                ch1Path = true;
                            }
                          
                            if (ch1Path && ((string)ret == "DCH1:" || (string)ret == "DCH2:"))
                            {
                                ch1Path = false;
                                ++NrUserCyclesPerCycle;                               
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in GetUserCyclesPerCycle");
                return false;
            }

            UserCyclesPerCycle = (uint)NrUserCyclesPerCycle;
            logger.ConditionalTrace("> GetUserCyclesPerCycle {0}", UserCyclesPerCycle);

            return true; 
        }

        /// <summary>
        /// Collects fit parameters from the calculation database into a dictionary keyed by
        /// analysis_id, from 1 up to the highest id. The 'Fit' row gives the parameter count, and
        /// 'Fit.Par[i]', 'Fit.Value[i]' and 'Fit.Unit[i]' give each entry. If the analysis_data
        /// table does not exist, the dictionary comes back empty. After an exception, whatever was
        /// gathered so far is returned.
        /// </summary>
        [DllExport]
        public static Dictionary<int, List<FitParData>> GetFitParData(int DbHash)
        {
            SQLiteConnection conn = GetCalcDBConnection(DbHash);
            Dictionary<int, List<FitParData>> FitData = new Dictionary<int, List<FitParData>>();
            try
            {
                bool hasAnalysisData = false;
                string SQLQueryString = "SELECT name FROM sqlite_master WHERE type = 'table' AND name = 'analysis_data'";
                RunQueryReader(conn, SQLQueryString, delegate (SQLiteDataReader reader)
                {
                    // HasRows is true only when sqlite_master lists a table named analysis_data.
                    hasAnalysisData = reader.HasRows;
                });
                if (hasAnalysisData)
                {
                    object ret = RunQuery(conn, "SELECT max(analysis_id) FROM analysis_data");
                    if (ret != null)
                    {
                        for (int j = 1; j <= Convert.ToInt32(ret); ++j)
                        {
                            object ol = RunQuery(conn, String.Format("SELECT v FROM analysis_data WHERE k=\"Fit\" AND analysis_id={0}", j));
                            // The list is added before any parameters are read. An id with no
                            // 'Fit' row makes Convert.ToInt32(null) return 0, which leaves that id
                            // with an empty list.
                            FitData.Add(j, new List<FitParData>());
                            for (int i = 1; i <= Convert.ToInt32(ol); ++i)
                            {
                                List<string> sQueryString = new List<string>
                                {
                                    String.Format("SELECT v FROM analysis_data WHERE k=\"Fit.Par[{0}]\" AND analysis_id={1}", i, j),
                                    String.Format("SELECT v FROM analysis_data WHERE k=\"Fit.Value[{0}]\" AND analysis_id={1}", i, j),
                                    String.Format("SELECT v FROM analysis_data WHERE k=\"Fit.Unit[{0}]\" AND analysis_id={1}", i, j)

                                };
                                // RunQuerySet answers the queries in list order, so rs[0], rs[1]
                                // and rs[2] are the name, value and unit.
                                List<object> rs = RunQuerySet(conn, sQueryString);
                                FitParData f = new FitParData
                                {
                                    Par = (string)rs[0],
                                    Value = Convert.ToDouble((string)rs[1], CultureInfo.InvariantCulture),
                                    Unit = (string)rs[2]
                                };
                                FitData[j].Add(f);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in GetFitParData");
                return FitData;
            }
            return FitData;
        }
        /// <summary>
        /// Distinct measurement ids that have at least one measurementpart row. After an exception,
        /// the ids read so far are returned.
        /// </summary>
        [DllExport]
        public static List<int> GetMeasurementIDs(int dbHash)
        {
            string SQLQueryString = "SELECT DISTINCT(measurement_id) FROM measurementpart";
            List<int> ids = new List<int>();
            try
            {
                RunQueryReader(GetConnection(dbHash), SQLQueryString, delegate (SQLiteDataReader reader)
                    {
                        while (reader.Read())
                        {
                            ids.Add(reader.GetInt32(0));
                        }
                    });
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in GetMeasurementIDs");
                return ids;
            }
            return ids;
        }
        
        /// <summary>
        /// Walks tasks 1..Tasks for one measurement and groups task indices into cycles. A new
        /// cycle begins at a "CH1:" or "CH2:" label seen while not charging. Labeled tasks before
        /// the first such label land in cycle 0. Each labeled task goes into TasksPerCycle, and
        /// also into the charging list until a "DCH1:" or "DCH2:" label, then into the discharging
        /// list. Tasks whose Tech is "EIS" or "DC+AC" are numbered from 1 in order of occurrence
        /// and recorded both by that number and by cycle. Repeat loops are unrolled by jumping back
        /// to the LoopStart index.
        /// </summary>
        [DllExport]
        public static TaskDistribution GetTaskDistribution(int DbHash, int measurementId)
        {
            int tasksPerCycle = 0;
            int tasks = 0;
            int loopCycles = 0;
            int loopCycleswithEIS = 0;

            int ImpedanceCount = 1;

            bool graphCh1 = false;
            bool DgraphCh = false;

            bool loopActive = false;

            Dictionary<int, List<int>> TasksPerCycle = new Dictionary<int, List<int>>();
            Dictionary<int, List<int>> TasksPerCharging = new Dictionary<int, List<int>>();
            Dictionary<int, List<int>> TasksPerDisCharging = new Dictionary<int, List<int>>();
            Dictionary<int, List<ImpedanceBreakdown>> Impedance = new Dictionary<int, List<ImpedanceBreakdown>>();
            Dictionary<int, List<ImpedanceBreakdown>> ImpedancebyCycle = new Dictionary<int, List<ImpedanceBreakdown>>();

            try
            {                
                SQLiteConnection conn = GetConnection(DbHash);
         
                tasks = GetNumberOfTasks(DbHash);
                if (tasks > 0)
                {
                    for (int i = 1; i <= tasks; ++i)
                    {
                        // The Loop value is kept in ret and checked again at the end of the same
                        // iteration for "LoopEnd".
                        object ret = RunQuery(conn, string.Format("SELECT v FROM method WHERE k='Tasks.Loop[{0}]' AND measurement_id={1}", i, measurementId));

                        if (ret != null)
                        {
                            if (!loopActive)
                            {
                                // Requiring the index to lie past the last LoopStart stops the
                                // jump back to that start from re-entering the same loop.
                                if (loopCycleswithEIS < i)
                                {
                                    if ((string)ret == "LoopStart")
                                    {
                                        object ret2 = RunQuery(conn, string.Format("SELECT v FROM method WHERE k='Tasks.Cycles[{0}]' AND measurement_id={1}", i, measurementId));
                                        {
                                            loopActive = true;

                                            loopCycleswithEIS = i;
                                            // Tasks.Cycles must hold an integer string. A missing
                                            // or non-numeric value throws, and the partial result
                                            // is returned with StatusToken still 1.
                                            loopCycles = int.Parse((string)ret2);
                                        }

                                    }
                                }
                            }                               
                        }


                        object ret1 = RunQuery(conn, string.Format("SELECT v FROM method WHERE k='Tasks.Label[{0}]' AND measurement_id={1}", i, measurementId));
                        
                        if (ret1 != null)
                        {
                            // A charge label opens a new cycle only when not already charging, so
                            // two charge labels in a row stay in one cycle. Clearing DgraphCh here
                            // keeps this task out of the discharging list.
                            if (!graphCh1 && (((string)ret1 == "CH1:") || ((string)ret1 == "CH2:")))
                            {
                                graphCh1 = true;
                                DgraphCh = false;
                                tasksPerCycle++;
                            }

                            if (!TasksPerCycle.ContainsKey(tasksPerCycle))
                            {
                                TasksPerCycle.Add(tasksPerCycle, new List<int>());
                            }

                            TasksPerCycle[tasksPerCycle].Add(i);

                            if (DgraphCh)
                            {
                                // Once a discharge label has been seen, every later labeled task
                                // in the cycle is added to the discharging list for the key
                                // created at that label.
                                TasksPerDisCharging[tasksPerCycle].Add(i);
                            }

                            if (graphCh1)
                            {
                                // The discharge label itself is recorded here. From the next task
                                // on, DgraphCh routes tasks through the branch above.
                                if (((string)ret1 == "DCH1:") || ((string)ret1 == "DCH2:"))
                                {
                                    if (!TasksPerDisCharging.ContainsKey(tasksPerCycle))
                                    {
                                        TasksPerDisCharging.Add(tasksPerCycle, new List<int>());
                                    }

                                    TasksPerDisCharging[tasksPerCycle].Add(i);
                                    graphCh1 = false;
                                    DgraphCh = true;
                                }
                                else
                                {
                                    if (!TasksPerCharging.ContainsKey(tasksPerCycle))
                                    {
                                        TasksPerCharging.Add(tasksPerCycle, new List<int>());
                                    }

                                    TasksPerCharging[tasksPerCycle].Add(i);
                                }
                            }
                        }

                        object ret3 = RunQuery(conn, string.Format("SELECT v FROM method WHERE k='Tasks.Tech[{0}]' AND measurement_id={1}", i, measurementId));
                           
                        if (ret3 != null)
                        {
                            if (((string)ret3 == "EIS") || ((string)ret3 == "DC+AC"))
                            {
                                //set the Occurences
                                if (!Impedance.ContainsKey(ImpedanceCount))
                                {
                                    Impedance.Add(ImpedanceCount, new List<ImpedanceBreakdown>());
                                }

                                // Keyed by occurrence number: Level is the task index and
                                // chargeCycle is the cycle current when the task was met.
                                Impedance[ImpedanceCount].Add(new ImpedanceBreakdown { Level = i, chargeCycle = tasksPerCycle });

                                

                                //set the breakdown of the impedance count

                                if (!ImpedancebyCycle.ContainsKey(tasksPerCycle))
                                {
                                    ImpedancebyCycle.Add(tasksPerCycle, new List<ImpedanceBreakdown>());
                                }

                                // Keyed by cycle: each entry records the task index and its
                                // occurrence number, so both maps describe the same impedance
                                // tasks.
                                ImpedancebyCycle[tasksPerCycle].Add(new ImpedanceBreakdown { Level = i, ImpedancePart = ImpedanceCount });

                                ImpedanceCount++;                             
                            }
                        }


                        if (ret != null)
                        {
                            // Each LoopEnd uses up one pass. While passes remain, i is set one
                            // before the start index so that ++i lands on it. For example, with
                            // LoopStart at task 1 with Cycles 3 and LoopEnd at task 4, tasks 1..4
                            // are walked three times before task 5 is reached.
                            if (loopActive && ((string)ret == "LoopEnd"))
                            {
                                loopCycles--;

                                if (loopCycles <= 0)
                                {
                                    loopActive = false;
                                }
                                else
                                {
                                    i = loopCycleswithEIS - 1;
                                }
                                
                            }                          
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in TaskDistribution");
            }

            // StatusToken is always 1, even after a caught exception. Cycles equals the number of
            // charge starts found.
            TaskDistribution taskDistribution = new TaskDistribution()
            {
                StatusToken = 1,
                Cycles = tasksPerCycle,             
                TotalTasks = tasks,
                TasksPerCycleDistribution = TasksPerCycle,
                ChargeTasksPerCycle = TasksPerCharging,
                DisChargeTasksPerCycle = TasksPerDisCharging,
                ImpedanceDistribution = Impedance,
                ImpedanceBreakdown = ImpedancebyCycle,

            };

            return taskDistribution;
        }

        /// <summary>
        /// Returns the level of the measurementpart with the highest measurementpart_id for the
        /// measurement. An exception is logged and leaves 0.
        /// </summary>
        [DllExport]
        public static int GetLatestTask(int DbHash, int measurementId)
        {
            int task = 0;

            try
            {
                object o = RunQuery(GetConnection(DbHash), string.Format(@"SELECT level 
                        FROM measurementpart
                        WHERE measurement_id={0}
                        ORDER BY measurementpart_id DESC
                        LIMIT 1", measurementId));

                task = Convert.ToInt32(o);
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in GetLatestTask");
            }

            return task;
        }

        /// <summary>
        /// Returns the executing assembly's Version object, not the formatted string that Version()
        /// builds.
        /// </summary>
        [DllExport]
        public static Version GetVersionNumber()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
        }
        /// <summary>
        /// Reads the measurement's 'Cycles' method value. Unless skipTasks is set, it then adds up
        /// 'Tasks.Cycles[i]' over every task whose Loop value is "LoopStart", and multiplies cycles
        /// by that sum when no task's Loop value is "MultiCycle" or "onLimit". For example,
        /// Cycles=10 with loops of 3 and 2 gives 50. The returned success reflects only the first
        /// query.
        /// </summary>
        private static bool GetNumberOfTotalCyclesInternal(int DbHash, int measuremenId, ref uint cycles, bool skipTasks = false)
        {

            logger.ConditionalTrace("> GetNumberOfTotalUserCyclesInternal {0}", measuremenId);
            // retrieve the total cycle number considering the loops
            string SQLQueryString = string.Format("SELECT v FROM method WHERE measurement_id={0} AND k='Cycles'", measuremenId);
            bool success = ExecuteScalar(DbHash, SQLQueryString, ref cycles);                      
            if (!skipTasks)
            {
                // retrieve the loop entries
                uint tasks = 0;
                uint totalInnerLoopCycles = 0;
                bool containsNoLoops = true;
                ExecuteScalar(DbHash, "SELECT v FROM method WHERE k='Tasks'", ref tasks);
                if (tasks != 0)
                {
                    for (int i = 1; i <= (int)tasks; ++i)
			        {
                        // The loop keys are read straight from DbConnectionList without a
                        // measurement_id filter, unlike the 'Cycles' query above.
                        object ret = RunQuery(DbConnectionList[DbHash].DBConnection, string.Format("SELECT v FROM method WHERE k='Tasks.Loop[{0}]'", i));				        
                        if (ret != null)
                        {
                            if ((string)ret == "LoopStart")
					        {
                                uint innerLoopCycleCount = 0;
						        ExecuteScalar(DbHash, string.Format("SELECT v FROM method WHERE k='Tasks.Cycles[{0}]'", i), ref innerLoopCycleCount);
						        totalInnerLoopCycles += innerLoopCycleCount;					        
					        }
					        else if ((string)ret == "MultiCycle" || (string)ret == "onLimit")
					        {
						        containsNoLoops = false;
					        }
				        }
			        }          
			        // A sum of 0 (no LoopStart tasks) or any MultiCycle or onLimit task leaves
			        // cycles at the stored value.
			        if (totalInnerLoopCycles != 0)
			        {
				        if (containsNoLoops)
				        {
					        cycles = cycles * totalInnerLoopCycles;
				        }
			        }
                }
            }
            logger.ConditionalTrace("< GetNumberOfTotalUserCyclesInternal {0} cycles={1}", success, cycles);
            return success;
        }

        /// <summary>
        /// For one level of a measurement, maxcycle gets the highest usercycle and cyclecount gets
        /// the number of measurementpart rows. The result is true only if both queries succeed.
        /// </summary>
        [DllExport]
        public static bool GetNumberOfUserCyclesInLevel(int DbHash, int measuremenId, int level, ref uint cyclecount, ref uint maxcycle)
        {

            logger.ConditionalTrace("> GetNumberOfUserCyclesInLevel {0} {1}", measuremenId, level);

            string SQLQueryString = string.Format("SELECT MAX(usercycle) FROM measurementpart WHERE measurement_id={0} AND level={1}", measuremenId, level);
            bool success = ExecuteScalar(DbHash, SQLQueryString, ref maxcycle);

            SQLQueryString = string.Format("SELECT COUNT(*) FROM measurementpart WHERE measurement_id={0} AND level={1}", measuremenId, level);
            success &= ExecuteScalar(DbHash, SQLQueryString, ref cyclecount);

            logger.ConditionalTrace("< GetNumberOfUserCyclesInLevel {0} cyclecount={1}, maxcycle={2}", success, cyclecount, maxcycle);
            return success;
        }

        /// <summary>
        /// Highest cycle number among the measurement's parts.
        /// </summary>
        [DllExport]
        public static bool GetNumberOfCycles(int DbHash, int measuremenId, ref uint cycles)
        {

            logger.ConditionalTrace("> GetNumberOfUserCycles {0}", measuremenId);

            string SQLQueryString = string.Format("SELECT MAX(cycle) FROM measurementpart WHERE measurement_id={0}", measuremenId);
            bool success = ExecuteScalar(DbHash, SQLQueryString, ref cycles);

            logger.ConditionalTrace("< GetNumberOfUserCycles {0} cycles={1}", success, cycles);
            return success;
        }

        [DllExport]
        public static bool GetNumberOfMethodCycles(int DbHash, ref uint cycles)
        {
            return GetNumberOfMethodCyclesInternal(DbHash, ref cycles);
        }

        /// <summary>
        /// Reads the 'Cycles' method value with no measurement filter.
        /// </summary>
        private static bool GetNumberOfMethodCyclesInternal(int DbHash, ref uint cycles)
        {

            logger.ConditionalTrace("> GetNumberOfUserCycles");
            string SQLQueryString = string.Format("SELECT v FROM method WHERE k='Cycles'");
            bool success = ExecuteScalar(DbHash, SQLQueryString, ref cycles);

            logger.ConditionalTrace("< GetNumberOfUserCycles {0} cycles={1}", success, cycles);
            return success;
        }

        /// <summary>
        /// maxlevel is the highest level. levelcount counts every measurementpart row of the
        /// measurement, so two parts at the same level add 2.
        /// </summary>
        [DllExport]
        public static bool GetNumberOfLevels(int DbHash, int measuremenId, ref uint levelcount, ref uint maxlevel)
        {

            logger.ConditionalTrace("> GetNumberOfLevels {0}", measuremenId);

            string SQLQueryString = string.Format("SELECT MAX(level) FROM measurementpart WHERE measurement_id={0}", measuremenId);
            bool success = ExecuteScalar(DbHash, SQLQueryString, ref maxlevel);

            SQLQueryString = string.Format("SELECT COUNT(*) FROM measurementpart WHERE measurement_id={0}", measuremenId);
            success &= ExecuteScalar(DbHash, SQLQueryString, ref levelcount);

            logger.ConditionalTrace("< GetNumberOfLevels {0} cyclecount={1}, maxcycle={2}", success, levelcount, maxlevel);
            return success;
        }
    }
}
