/*
 * Answers read-only questions about measurements stored in SQLite: counts of parts, tasks, points,
 * channels and method parameters, start and end times, durations, and boundary row or point ids.
 * Most public methods take a database hash, format the ids into a query string and pass it to
 * shared helpers of the partial class (ExecuteScalar, RunQuery, RunQueryReader, RunQuerySet) that
 * run it on the connection obtained through GetConnection. The time readers come in pairs, one
 * resolving the connection from the hash and one taking a connection directly, and both delegate
 * to a private Internal method so GetDurationInternal can reuse the start and end readers on one
 * connection. Results come back through ref or out parameters, or through caller-supplied arrays,
 * together with a bool success flag; the int-returning methods use -1 as their failure marker.
 * Entry and exit are traced with ">" and "<" prefixes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Data;
using System.Runtime.InteropServices;
using NLog;

namespace CyvaLix
{
    public static partial class Database
    {
        /// <summary>
        /// Retrieve the number of parts in a measurement
        /// </summary>
        /// <param name="DbHash"></param>
        /// <param name="measuremenId"></param>
        /// <param name="measurementparts"></param>
        /// <returns></returns>
        public static bool GetNumberOfMeasurementParts(int DbHash, int measuremenId, ref uint measurementparts)
        {
            // Counts measurementpart rows for the measurement. ExecuteScalar writes the count into
            // measurementparts and returns the success flag, and a measurement with no parts
            // counts as 0.
            logger.ConditionalTrace("> GetNumberOfMeasurementParts {0}", measuremenId);
            string sql = string.Format("SELECT count(*) FROM measurementpart WHERE measurement_id={0}", measuremenId);
            bool ret = ExecuteScalar(DbHash, sql, ref measurementparts);
            logger.ConditionalTrace("< GetNumberOfMeasurementParts {0} measurementparts={1}", ret.ToString(), measurementparts);

            return ret;
        }

        /// <summary>
        /// Retrieve the number of tasks in a measurement
        /// </summary>
        /// <param name="DbHash"></param>
        /// <param name="measuremenId"></param>
        /// <param name="tasks"></param>
        /// <returns></returns>
        public static bool GetNumberOfTasks(int DbHash, int measuremenId, ref uint tasks)
        {
            logger.ConditionalTrace("> GetNumberOfTasks {0}", measuremenId);
            // The task count is not derived from rows. It is the text value stored under key
            // 'Tasks' in the method key/value table, and ExecuteScalar must turn it into a uint.
            // What tasks holds when no such row exists depends on ExecuteScalar.
            string sql = string.Format("SELECT v FROM method WHERE measurement_id={0} AND k='Tasks'", measuremenId);
            bool ret = ExecuteScalar(DbHash, sql, ref tasks);
            logger.ConditionalTrace("< GetNumberOfTasks {0} tasks={1}", ret.ToString(), tasks);

            return ret;
        }

        /// <summary>
        /// Retrieve the start time of a measurement
        /// </summary>
        /// <param name="DbHash"></param>
        /// <param name="measuremenId"></param>
        /// <param name="startTime"></param>
        /// <returns></returns>
        public static bool GetStartTime(int DbHash, int measuremenId, ref DateTime startTime)
        {
            // Looks up the connection for DbHash, then shares its logic with
            // GetStartTimeConnection through GetStartTimeInternal.
            SQLiteConnection connection = GetConnection(DbHash);

            return GetStartTimeInternal(connection, measuremenId, ref startTime);
        }

        /// <summary>
        /// Retrieve the start time of a measurement
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="measuremenId"></param>
        /// <param name="startTime"></param>
        /// <returns></returns>
        public static bool GetStartTimeConnection(SQLiteConnection connection, int measuremenId, ref DateTime startTime)
        {
            // Variant for callers that already hold a connection. It returns exactly what the
            // hash-based GetStartTime would return for that connection.
            return GetStartTimeInternal(connection, measuremenId, ref startTime);
        }

        /// <summary>
        /// Reads measurement.start_time as text and parses it. When that column is NULL, the time
        /// is rebuilt from the CreationDate and CreationTime entries of the metadata table. Any
        /// exception (missing row, wrong column type, unparsable text) becomes a false return.
        /// startTime is assigned only after a successful parse, so on failure it keeps the caller's
        /// value.
        /// </summary>
        private static bool GetStartTimeInternal(SQLiteConnection connection, int measuremenId, ref DateTime startTime)
        {
            logger.ConditionalTrace("> GetStartTimeInternal {0}", measuremenId);
            bool ret = true;
            string sql = string.Format("SELECT start_time FROM measurement WHERE measurement_id={0}", measuremenId);
            try
            {
                object start = RunQuery(connection, sql);
                // A NULL start_time arrives as DBNull.Value, and only that case takes the metadata
                // fallback.
                if (start == DBNull.Value)
                {
                    string creationDate = (string)RunQuery(connection, "SELECT value FROM metadata WHERE key='CreationDate'");
                    string creationTime = (string)RunQuery(connection, "SELECT value FROM metadata WHERE key='CreationTime'");
                    // The stored time uses '-' as separator. It is turned into ':' and cut to its
                    // first 8 characters before being joined to the date with a space. For example
                    // "13-45-07-123" becomes "13:45:07:123" and then "13:45:07". If the time text
                    // is shorter than 8 characters, Substring throws and the catch below returns
                    // false.
                    startTime = DateTime.Parse(creationDate + " " + creationTime.Replace("-", ":").Substring(0, 8));
                }
                else
                {
                    // DateTime.Parse uses the current culture. The text must be in a form that
                    // culture accepts, otherwise the exception is caught and the method returns
                    // false.
                    startTime = DateTime.Parse((string)start);
                }
                logger.ConditionalTrace("< GetStartTimeInternal {0} tasks={1}", startTime.ToString(), startTime);
            }
            catch (Exception e)
            {
                // Reached for any exception above. Because startTime is only written after Parse
                // succeeds, GetDurationInternal can detect this failure by startTime still being
                // DateTime.MinValue.
                ret = false;
                logger.Error(e, "Exception in GetStartTimeInternal");
            }
            return ret;
        }

        /// <summary>
        /// Retrieve the end time of a measurement
        /// </summary>
        /// <param name="DbHash"></param>
        /// <param name="measuremenId"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public static bool GetEndTime(int DbHash, int measuremenId, ref DateTime endTime)
        {
            SQLiteConnection connection = GetConnection(DbHash);

            return GetEndTimeInternal(connection, measuremenId, ref endTime);
        }

        /// <summary>
        /// Retrieve the end time of a measurement
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="measuremenId"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public static bool GetEndTimeConnection(SQLiteConnection connection, int measuremenId, ref DateTime endTime)
        {
            return GetEndTimeInternal(connection, measuremenId, ref endTime);
        }

        /// <summary>
        /// Unlike the start time, the end time has no fallback. A NULL end_time returns false
        /// immediately and leaves endTime untouched. Parse or cast failures are caught and also
        /// return false.
        /// </summary>
        private static bool GetEndTimeInternal(SQLiteConnection connection, int measuremenId, ref DateTime endTime)
        {
            logger.ConditionalTrace("> GetEndTimeInternal {0}", measuremenId);
            bool ret = true;
            string sql = string.Format("SELECT end_time FROM measurement WHERE measurement_id={0}", measuremenId);
            try
            {
                object start = RunQuery(connection, sql);
                if (start == DBNull.Value)
                {
                    logger.ConditionalTrace("< GetEndTimeInternal failed to get time");
                    // This early return skips the exit trace below, so a NULL end time shows up in
                    // the log only through this message.
                    return false;
                }
                // Parsed with the current culture, the same way as the start time. The value is
                // assigned only on success, so endTime stays unchanged on every failure path.
                endTime = DateTime.Parse((string)start);
                ret = true;
                logger.ConditionalTrace("< GetEndTimeInternal {0} tasks={1}", endTime.ToString(), endTime);
            }
            catch (Exception e)
            {
                ret = false;
                logger.Error(e, "Exception in GetEndTimeInternal");
            }
            return ret;
        }

        /// <summary>
        /// Retrieve the duration of a measurement as a timespan
        /// </summary>
        /// <param name="DbHash"></param>
        /// <param name="measuremenId"></param>
        /// <param name="duration"></param>
        /// <returns></returns>
        public static bool GetDuration(int DbHash, int measuremenId, ref TimeSpan duration)
        {
            SQLiteConnection connection = GetConnection(DbHash);

            return GetDurationInternal(connection, measuremenId, ref duration);
        }

        /// <summary>
        /// Retrieve the duration of a measurement as a timespan
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="measuremenId"></param>
        /// <param name="duration"></param>
        /// <returns></returns>
        public static bool GetDurationConnection(SQLiteConnection connection, int measuremenId, ref TimeSpan duration)
        {
            return GetDurationInternal(connection, measuremenId, ref duration);
        }

        /// <summary>
        /// Computes end minus start when both timestamps could be read. Otherwise it falls back to
        /// the largest t of the measurement's last part, taken as seconds. For example, start
        /// 10:00:00 and end 10:02:30 gives 00:02:30. The bool results of the two Internal readers
        /// are ignored, and failure is detected by a DateTime still holding MinValue.
        /// </summary>
        public static bool GetDurationInternal(SQLiteConnection connection, int measuremenId, ref TimeSpan duration)
        {
            logger.ConditionalTrace("> GetDuration {0}", measuremenId);
            bool ret = true;
            try
            {
                // new DateTime() equals DateTime.MinValue. A failed read leaves the local at that
                // value, which is what the check below relies on.
                DateTime start = new DateTime();
                DateTime end = new DateTime();

                // Both readers run on the same connection. Their order does not matter, because
                // each only writes its own local.
                GetStartTimeInternal(connection, measuremenId, ref start);
                GetEndTimeInternal(connection, measuremenId, ref end);

                //Return as timespan 
                if ((end == DateTime.MinValue) || (start == DateTime.MinValue))
                {
                    // The subquery picks the highest measurementpart_id of the measurement, and
                    // max(t) is taken over the points of that part only. For example, if the last
                    // part's largest t is 125.5, the duration becomes 2 minutes 5.5 seconds.
                    string sqlDuration = string.Format("SELECT max(t) FROM point AS p INNER JOIN measurementpart AS mp ON p.measurementpart_id = mp.measurementpart_id WHERE p.measurementpart_id = (SELECT max(measurementpart_id) FROM measurementpart WHERE measurement_id={0})", measuremenId);
                    object duration2 = RunQuery(connection, sqlDuration);
                    // No points in the last part, or no parts at all, makes max(t) NULL. The
                    // method then returns false and duration is left unchanged.
                    if (duration2 == DBNull.Value)
                    {
                        return false;
                    }
                    double seconds = Convert.ToDouble(duration2);
                    duration = TimeSpan.FromSeconds(seconds);
                    // Returns early with success, so the exit trace below is not written for the
                    // fallback path.
                    return true;
                }
                else
                {
                    // Used only when both timestamps were read. Start may come from the metadata
                    // fallback while end comes from the measurement row.
                    duration = end - start;
                }
                logger.ConditionalTrace("< GetDuration {0} start={1} end={2}", duration, start, end);
            }
            catch (Exception e)
            {
                ret = false;
                logger.Error(e, "Exception in GetDuration");
            }
            return ret;
        }

        /// <summary>
        /// Retrieve the highest MeasurementId
        /// </summary>
        /// <param name="measuremenId"></param>
        /// <returns></returns>
        public static bool GetHighestMeasurementid(int DbHash, ref uint measuremenId)
        {
            logger.ConditionalTrace("> GetHighestMeasurementid");
            // Max over all measurements in the database. With an empty measurement table, the
            // aggregate is NULL, and what measuremenId receives then is up to ExecuteScalar.
            string sql = string.Format("SELECT Max(measurement_id) FROM measurement");
            bool ret = ExecuteScalar(DbHash, sql, ref measuremenId);
            logger.ConditionalTrace("< GetHighestMeasurementid {0} measurementid={1}", ret.ToString(), measuremenId);

            return ret;
        }

        /// <summary>
        /// Retrieve the last rowId which equals the last measurement point
        /// </summary>
        /// <param name="DbHash"></param>
        /// <param name="lastRow"></param>
        /// <returns></returns>
        public static bool GetLastRowId(int DbHash, ref uint lastRow)
        {
            logger.ConditionalTrace("> GetLastRowId");

            // Highest rowid of the whole point table, across all measurements, not filtered by
            // measurement.
            bool ret = ExecuteScalar(DbHash, "SELECT MAX(rowid) FROM point;", ref lastRow);
            logger.ConditionalTrace("< GetLastRowId {0} last={1}", ret.ToString(), lastRow);

            return ret;
        }

        /// <summary>
        /// Retrieves the first and last row id for a measurement
        /// </summary>
        /// <param name="dbHash"></param>
        /// <param name="measurementId"></param>
        /// <param name="firstRow"></param>
        /// <param name="lastRow"></param>
        /// <returns></returns>
        public static bool GetFirstAndLastRowId(int dbHash, int measurementId, ref uint firstRow, ref uint lastRow)
        {
            logger.ConditionalTrace("> GetFirstAndLastRowId {0}", measurementId);

            // The public method always asks for the full point table. The reduced point_small
            // branch is reachable only through the Internal method.
            bool ret = GetFirstAndLastRowIdInternal(dbHash, measurementId, ref firstRow, ref lastRow, false);

            logger.ConditionalTrace("< GetFirstAndLastRowId {0} first={1} last={2}", ret.ToString(), firstRow, lastRow);

            return ret;
        }

        /// <summary>
        /// Retrieves the first and last row id for a measurement
        /// </summary>
        /// <param name="dbHash"></param>
        /// <param name="measurementId"></param>
        /// <param name="firstRow"></param>
        /// <param name="lastRow"></param>
        /// <param name="reducedset"></param>
        /// <returns></returns>
        private static bool GetFirstAndLastRowIdInternal(int dbHash, int measurementId, ref uint firstRow, ref uint lastRow, bool reducedset)
        {
            // Two separate scalar queries fetch the lower and upper bound. ret is combined with
            // &=, so it is true only if both succeed, and the second query runs even when the
            // first failed.
            bool ret;

            if (reducedset)
            {
                // In the reduced set, the measurement of a point_small row is found by joining to
                // point on point_id. Because the WHERE tests a point column, point_small rows with
                // no matching point are excluded. The returned ids are point_small ROWIDs, not
                // point rowids.
                string sqlMin = string.Format("SELECT MIN(ps.ROWID) FROM point_small ps LEFT JOIN point p ON p.point_id = ps.point_id WHERE p.measurementpart_id IN (SELECT measurementpart_id FROM measurementpart WHERE measurement_id={0})", measurementId);
                ret = ExecuteScalar(dbHash, sqlMin, ref firstRow);
                sqlMin = string.Format("SELECT MAX(ps.ROWID) FROM point_small ps LEFT JOIN point p ON p.point_id = ps.point_id WHERE p.measurementpart_id IN (SELECT measurementpart_id FROM measurementpart WHERE measurement_id={0})", measurementId);
                ret &= ExecuteScalar(dbHash, sqlMin, ref lastRow);
            }
            else
            {
                // The bounds are rowids of point rows whose part belongs to the measurement, found
                // through the measurementpart subquery. A measurement with no points gives NULL
                // for both aggregates.
                string sqlMin = string.Format("SELECT MIN(rowid) FROM point WHERE measurementpart_id IN (SELECT measurementpart_id FROM measurementpart WHERE measurement_id={0})", measurementId);
                ret = ExecuteScalar(dbHash, sqlMin, ref firstRow);
                sqlMin = string.Format("SELECT MAX(rowid) FROM point WHERE measurementpart_id IN (SELECT measurementpart_id FROM measurementpart WHERE measurement_id={0})", measurementId);
                ret &= ExecuteScalar(dbHash, sqlMin, ref lastRow);
            }
            return ret;
        }

        /// <summary>
        /// Retrieve the number of points in a measurement part
        /// </summary>
        /// <param name="DbHash"></param>
        /// <param name="part"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        public static bool GetNumberOfPointsInPart(int DbHash, uint part, ref uint points)
        {
            logger.ConditionalTrace("> GetNumberOfPointsInPart {0}", part);
            // Here part is a measurementpart_id, compared directly against the point table, so the
            // count covers exactly one part.
            string sql = string.Format("SELECT count(*) FROM point AS np WHERE measurementpart_id={0}", part);
            bool ret = ExecuteScalar(DbHash, sql, ref points);
            logger.ConditionalTrace("< GetNumberOfPointsInPart {0} np={1}", ret.ToString(), points);

            return ret;
        }

        /// <summary>
        /// Retrieve the number of points in a measurement cycle
        /// </summary>
        /// <param name="DbHash"></param>
        /// <param name="cycle"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        public static bool GetNumberOfPointsInCycle(int DbHash, uint cycle, ref uint points)
        {
            logger.ConditionalTrace("> GetNumberOfPointsInCycle {0}", cycle);
            // cycle is matched against the measurementpart.usercycle column. The count includes
            // every part in the database with that value, whatever measurement it belongs to.
            string sql = string.Format("SELECT count(*) FROM point AS np WHERE measurementpart_id IN (SELECT measurementpart_id FROM measurementpart WHERE usercycle={0})", cycle);
            bool ret = ExecuteScalar(DbHash, sql, ref points);
            logger.ConditionalTrace("< GetNumberOfPointsInCycle {0} np={1}", ret.ToString(), points);

            return ret;
        }

        /// <summary>
        /// Retrieve the number of points in a measurement level
        /// </summary>
        /// <param name="DbHash"></param>
        /// <param name="level"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        public static bool GetNumberOfPointsInLevel(int DbHash, uint level, ref uint points)
        {
            logger.ConditionalTrace("> GetNumberOfPointsInLevel {0}", level);
            // Same pattern as the cycle count, but matched on measurementpart.level and, likewise,
            // not limited to one measurement.
            string sql = string.Format("SELECT count(*) FROM point AS np WHERE measurementpart_id IN (SELECT measurementpart_id FROM measurementpart WHERE level={0})", level);
            bool ret = ExecuteScalar(DbHash, sql, ref points);
            logger.ConditionalTrace("< GetNumberOfPointsInLevel {0} np={1}", ret.ToString(), points);

            return ret;
        }

        /// <summary>
        /// Retrieve the number of points in a measurement
        /// </summary>
        /// <param name="DbHash"></param>
        /// <param name="measurement"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        public static bool GetNumberOfPointsInMeasurement(int DbHash, uint measurement, ref uint points)
        {
            logger.ConditionalTrace("> GetNumberOfPointsInMeasurement {0}", measurement);
            // Counts points over all parts of the measurement through the measurementpart
            // subquery. This is the same query the full-set branch of
            // GetNumberOfPointsInMeasurementReduced uses.
            string sql = string.Format("SELECT count(*) FROM point AS np WHERE measurementpart_id IN (SELECT measurementpart_id FROM measurementpart WHERE measurement_id={0})", measurement);
            bool ret = ExecuteScalar(DbHash, sql, ref points);
            logger.ConditionalTrace("< GetNumberOfPointsInMeasurement {0} np={1}", ret.ToString(), points);

            return ret;
        }

        /// <summary>
        /// Retrieves the maximum point number in the last part of a measurement
        /// </summary>
        /// <param name="DbHash"></param>
        /// <param name="measurement_id"></param>
        /// <returns></returns>
        public static int GetMaxPointId(int DbHash, int measurement_id)
        {

            logger.ConditionalTrace("> GetMaxPointId {0}", measurement_id);
            // Only the part with the highest measurementpart_id of the measurement is searched, so
            // this is the largest point_id of the last part, not of the whole measurement.
            string sql = string.Format("SELECT max(point_id) FROM point WHERE measurementpart_id=(SELECT max(measurementpart_id) FROM measurementpart WHERE measurement_id={0})", measurement_id);
            uint points = 0;
            bool ret = false;
            try
            {
                // Exceptions from ExecuteScalar are caught here. Both an exception and a false
                // return end up as -1 to the caller.
                ret = ExecuteScalar(DbHash, sql, ref points);
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in GetMaxPointId");
                return -1;
            }
            logger.ConditionalTrace("< GetMaxPointId {0} np={1}", ret.ToString(), points);

            // -1 is the failure marker, so callers must test for it before using the value as an
            // id. On success the uint result is cast to int.
            return (ret) ? (int)points : -1;
        }

        /// <summary>
        /// Retrieves the number of points in a FRA measurement
        /// </summary>
        /// <param name="DbHash"></param>
        /// <param name="measurement_id"></param>
        /// <returns></returns>
        public static int GetFraPointCount(int DbHash, int measurement_id)
        {

            logger.ConditionalTrace("> GetMaxPointId {0}", measurement_id);
            // Counts pointfra rows whose point belongs to one of the measurement's parts. The
            // inner joins drop pointfra rows that have no matching point or part.
            string sql = "SELECT count(*) FROM pointfra as pf INNER JOIN point ON point.point_id = pf.point_id "
                + string.Format("INNER JOIN measurementpart mp ON point.measurementpart_id = mp.measurementpart_id WHERE mp.measurement_id = {0}", measurement_id);
            uint points = 0;
            bool ret = false;
            try
            {
                ret = ExecuteScalar(DbHash, sql, ref points);
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in GetMaxPointId");
                return -1;
            }
            logger.ConditionalTrace("< GetMaxPointId {0} np={1}", ret.ToString(), points);

            return (ret) ? (int)points : -1;
        }

        /// <summary>
        /// Retrieves the highest record number in a FRA measurement
        /// </summary>
        /// <param name="DbHash"></param>
        /// <param name="measurement_id"></param>
        /// <returns></returns>
        public static int GetHighestFraPoint(int DbHash, int measurement_id)
        {

            // Public entry point that only forwards to GetHighestFraPointInner.
            return GetHighestFraPointInner(DbHash, measurement_id);
        }

        /// <summary>
        /// Retrieves the highest record number in a FRA measurement
        /// </summary>
        /// <param name="DbHash"></param>
        /// <param name="measurement_id"></param>
        /// <returns></returns>
        private static int GetHighestFraPointInner(int DbHash, int measurement_id)
        {
            logger.ConditionalTrace("> GetHighestFraPointInner {0}", measurement_id);
            // Takes the highest pointfra ROWID, which is a row position in pointfra, over the
            // measurement's FRA rows. GetHighestFraPointIDInner uses the same joins but returns
            // the highest point_id instead.
            string sql = "SELECT max(pf.ROWID) FROM pointfra as pf INNER JOIN point ON point.point_id = pf.point_id "
                + string.Format("INNER JOIN measurementpart mp ON point.measurementpart_id = mp.measurementpart_id WHERE mp.measurement_id = {0}", measurement_id);
            uint points = 0;
            bool ret = false;
            try
            {
                ret = ExecuteScalar(DbHash, sql, ref points);
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in GetMaxPointId");
                return -1;
            }
            logger.ConditionalTrace("< GetHighestFraPointInner {0} np={1}", ret.ToString(), points);

            // -1 on exception or on a false ExecuteScalar, otherwise the ROWID cast to int.
            return (ret) ? (int)points : -1;
        }

        /// <summary>
        /// Retrieves the highest point id in a FRA measurement
        /// </summary>
        /// <param name="DbHash"></param>
        /// <param name="measurement_id"></param>
        /// <returns></returns>
        public static int GetHighestFraPointID(int DbHash, int measurement_id)
        {

            // Public entry point that only forwards to GetHighestFraPointIDInner.
            return GetHighestFraPointIDInner(DbHash, measurement_id);
        }

        /// <summary>
        /// Retrieves the highest point id in a FRA measurement
        /// </summary>
        /// <param name="DbHash"></param>
        /// <param name="measurement_id"></param>
        /// <returns></returns>
        private static int GetHighestFraPointIDInner(int DbHash, int measurement_id)
        {
            logger.ConditionalTrace("> GetHighestFraPointIDInner {0}", measurement_id);
            // Largest pointfra.point_id among the measurement's FRA rows. GetMaxFraPointId runs
            // the identical query, so both return the same value.
            string sql = "SELECT max(pf.point_id) FROM pointfra as pf INNER JOIN point ON point.point_id = pf.point_id "
                + string.Format("INNER JOIN measurementpart mp ON point.measurementpart_id = mp.measurementpart_id WHERE mp.measurement_id = {0}", measurement_id);
            uint points = 0;
            bool ret = false;
            try
            {
                ret = ExecuteScalar(DbHash, sql, ref points);
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in GetMaxPointId");
                return -1;
            }
            logger.ConditionalTrace("< GetHighestFraPointIDInner {0} np={1}", ret.ToString(), points);

            return (ret) ? (int)points : -1;
        }

        /// <summary>
        /// Retrieves the maximum point number of a FRA measurement. Point numbers are based on the pointfra.point_id field
        /// </summary>
        /// <param name="DbHash"></param>
        /// <param name="measurement_id"></param>
        /// <returns></returns>
        public static int GetMaxFraPointId(int DbHash, int measurement_id)
        {

            logger.ConditionalTrace("> GetMaxPointId {0}", measurement_id);
            // Same SQL text as GetHighestFraPointIDInner, with the same -1 convention on failure.
            string sql = "SELECT max(pf.point_id) FROM pointfra as pf INNER JOIN point ON point.point_id = pf.point_id "
                + string.Format("INNER JOIN measurementpart mp ON point.measurementpart_id = mp.measurementpart_id WHERE mp.measurement_id = {0}", measurement_id);
            uint points = 0;
            bool ret = false;
            try
            {
                ret = ExecuteScalar(DbHash, sql, ref points);
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in GetMaxPointId");
                return -1;
            }
            logger.ConditionalTrace("< GetMaxPointId {0} np={1}", ret.ToString(), points);

            return (ret) ? (int)points : -1;
        }

        /// <summary>
        /// Retrieve the number of points in a measurement
        /// </summary>
        /// <param name="DbHash"></param>
        /// <param name="measurement"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        public static bool GetNumberOfPointsInMeasurementReduced(int DbHash, uint measurement, ref uint points, bool reducedSet = false)
        {
            logger.ConditionalTrace("> GetNumberOfPointsInMeasurement {0}", measurement);
            string sql = "";
            // The reduced count is used only when the caller asks for it and the point_small table
            // exists. Otherwise the full point count is returned without any indication.
            // point_small is filtered here by its own measurement_id column, rather than through a
            // join to point.
            if (reducedSet && ExistsTable("point_small", DbHash))
            {
                sql = string.Format("SELECT count(*) FROM point_small WHERE measurement_id={0}", measurement);
            }
            else
            {
                sql = string.Format("SELECT count(*) FROM point AS np WHERE measurementpart_id IN (SELECT measurementpart_id FROM measurementpart WHERE measurement_id={0})", measurement);
            }
            // Both branches share this call, so ret says nothing about which table was counted.
            bool ret = ExecuteScalar(DbHash, sql, ref points);
            logger.ConditionalTrace("< GetNumberOfPointsInMeasurement {0} np={1}", ret.ToString(), points);

            return ret;
        }

        /// <summary>
        /// Retrieve the number of measurement parts
        /// </summary>
        /// <param name="DbHash"></param>
        /// <param name="measurement"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        public static bool GetNumberOfPointsInMeasurementPart(int DbHash, uint measurement, ref uint points)
        {
            logger.ConditionalTrace("> GetNumberOfPointsInMeasurementPart {0}", measurement);
            // Counts measurementpart rows of the measurement, not points. Unlike the other queries
            // in this file, the id is passed as an SQLiteParameter instead of being formatted into
            // the text.
            string sql = "SELECT count(*) FROM measurementpart WHERE measurement_id=@measurement";
            bool ret = ExecuteScalar(DbHash, sql, ref points, new SQLiteParameter("@measurement", measurement));
            logger.ConditionalTrace("< GetNumberOfPointsInMeasurementPart {0} np={1}", ret.ToString(), points);

            return ret;
        }


        /// <summary>
        /// Retrieve the number of channels in a measurement
        /// </summary>
        /// <param name="DbHash"></param>
        /// <param name="measurement"></param>
        /// <param name="channels"></param>
        /// <returns></returns>
        public static bool GetNumberOfChannelsInMeasurement(int DbHash, uint measurement, ref uint channels)
        {
            logger.ConditionalTrace("> GetNumberOfChannelsInMeasurement {0}", measurement);
            bool ret = false;
            // channels defaults to 1. It stays 1 when the connection is null (the method then
            // returns false) and when the schema version is below 7 (the method then returns
            // true).
            channels = 1;
            SQLiteConnection connection = GetConnection(DbHash);
            if (connection != null)
            {
                int version = GetDatabaseVersion(connection);
                // Only databases of version 7 or later are queried for the wexchannel column.
                // Older databases report one channel and success without running any query.
                if (version >= 7)
                {
                    // The largest wexchannel value among the measurement's parts is taken as the
                    // channel count. The subquery re-selects parts of the same table by
                    // measurement id.
                    string sql = string.Format("SELECT max(wexchannel) FROM measurementpart AS np WHERE measurementpart_id IN (SELECT measurementpart_id FROM measurementpart WHERE measurement_id={0})", measurement);
                    ret = ExecuteScalar(DbHash, sql, ref channels);
                    // Clamps the result so it is never below 1. A maximum of 0 yields 1, while a
                    // maximum of 3 stays 3.
                    channels = Math.Max(channels, 1);
                }
                else
                {
                    ret = true;
                }
                logger.ConditionalTrace("< GetNumberOfChannelsInMeasurement {0} np={1}", ret.ToString(), channels);
            }
            return ret;
        }

        /// <summary>
        /// Gets the method parameters of a measurement as stored in the database
        /// </summary>
        /// <param name="dBHash"></param>
        /// <param name="measurementId"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static bool GetMethodParameters(int dBHash, int measurementId, [In, Out, MarshalAs(UnmanagedType.LPArray)] MethodParameter[] parameters)
        {
            // Fills the caller's array with key/value pairs in the order the reader returns them.
            // The array is marshalled in and out for interop callers. It must have at least as
            // many slots as there are method rows for the measurement, which
            // GetMethodParameterCount reports for the same id. If it is too short, the
            // out-of-range write is caught and false is returned, with the earlier slots already
            // filled.
            logger.ConditionalTrace("> GetMethodParameters");
            bool ret = true;
            try {
                SQLiteConnection connection = GetConnection(dBHash);

                // Check if Table exists. Else return false
                string sql = "SELECT name FROM sqlite_master WHERE type='table' AND name='method'";
                // Checks sqlite_master for a table named method. A missing table returns false
                // without logging, before any row is read.
                object exists = RunQuery(connection, sql);

                // Return false if table doesn't exist 
                if (Convert.ToString(exists) != "method") return false;

                // Continue with getting method table
                string sqlSub = string.Format("SELECT k, v FROM method WHERE measurement_id = {0}", measurementId);

                using (var cmd = new SQLiteCommand(sqlSub, connection))
                {
                    int index = 0;
                    // No ORDER BY is given, so the order of the pairs in the array is the order
                    // SQLite happens to return them.
                    var reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // GetString expects text in both columns. A non-text key or value throws,
                        // and the catch below turns that into false.
                        parameters[index] = new MethodParameter
                        {
                            Key = reader.GetString(0),
                            Value = reader.GetString(1)
                        };
                        index++;
                    }
                }
            }
            catch(Exception e)
            {
                logger.Error(e, "Exception in GetMethodParameters");
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Gets the number of method parameters for the measurement
        /// </summary>
        /// <param name="dBHash"></param>
        /// <param name="measurementId"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static bool GetMethodParameterCount(int dBHash, int measurementId, out int count)
        {
            // Counts the same rows GetMethodParameters reads. This method does not check that the
            // method table exists, so a missing table throws, is caught, and yields false with
            // count 0.
            logger.ConditionalTrace("> GetMethodParameters");
            count = 0;
            bool ret = true;
            try
            {
                SQLiteConnection connection = GetConnection(dBHash);
                string sql = string.Format("SELECT count(*) FROM method WHERE measurement_id = {0}", measurementId);
                using (var cmd = new SQLiteCommand(sql, connection))
                {
                    // count(*) comes back as a 64-bit integer, and Convert.ToInt32 narrows it for
                    // the out parameter.
                    count = Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in GetMethodParameters");
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Builds one tab-separated line: the task number, then the value stored under key
        /// "name[task]" for each requested name. For example, names {"A","B"} with task 2 look up
        /// keys 'A[2]' and 'B[2]', and give "2\tvA\tvB" plus a newline when both exist. A value
        /// that comes back null or DBNull adds no column, so later values move left.
        /// </summary>
        public static string GetInfoMethodParametersForTask(int dBHash, int measurementId, int task, string[] parameters)
        {

            logger.ConditionalTrace("> GetInfoMethodParametersForTask");
            string result = string.Format("{0}", task);

            try
            {
                var connection = GetConnection(dBHash);
                // Single quotes in a name are doubled so the name stays inside the SQL string
                // literal. A null name is treated as an empty string.
                var sqlList = parameters.Select(x => string.Format("SELECT v FROM method WHERE measurement_id={0} AND k='{1}[{2}]'", measurementId, (x ?? "").Replace("'", "''"), task)).ToList();
                RunQuerySet(connection, sqlList, x =>
                    {
                        if (x != null && x != DBNull.Value)
                        {
                            result += "\t" + Convert.ToString(x);
                        }
                    });
                // The newline is appended only when every query completed. After an exception, the
                // returned text ends without it.
                result += Environment.NewLine;
            }
            catch(Exception e)
            {
                // Failures are logged only at trace level. The caller still receives the task
                // number and any values appended before the exception.
                logger.ConditionalTrace(e, "Exception in GetInfoMethodParametersForTask");
            }

            logger.ConditionalTrace("< GetInfoMethodParametersForTask");
            return result;
        }

        /// <summary>
        /// Retrieves the most import method parameters for a measurement
        /// </summary>
        /// <param name="dBHash"></param>
        /// <param name="measurementId"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static bool GetKeyMethodParameters(int dBHash, int measurementId, [In, Out, MarshalAs(UnmanagedType.LPArray)] MethodParameter[] parameters, uint decimalPlaces)
        {
            // Resolves which key parameters apply from the method and technique ids cached for the
            // measurement. It then reads each stored value and formats it to decimalPlaces.
            // parameters is input as well as output, because parameters[1] must already hold a
            // value before the call. Returns true only after every key has been written.
            logger.ConditionalTrace("> GetKeyMethodParameters");
            bool ret = false;
            try
            {
                SQLiteConnection connection = GetConnection(dBHash);
                if (connection != null)
                {
                    // DbConnectionList[dBHash].Measurement caches per-measurement data.
                    // InitDatabaseInfo is expected to add the entry on first use. If it does not,
                    // the lookup below throws and the method returns false.
                    if (!DbConnectionList[dBHash].Measurement.ContainsKey(measurementId))
                    {
                        InitDatabaseInfo(dBHash, measurementId);
                    }
                    MeasurementData md = DbConnectionList[dBHash].Measurement[measurementId];
                    List<MethodParameterUnit> list = GetKeyMethodParameterNames(md.MethodId, md.TechniqueId);

                    // The not so nice fix for the FRA frequency key(s) number

                    for (int i = 0; i < list.Count; i++)
                    {
                        // The "[N]" placeholder is replaced by the value in parameters[1]; for
                        // example a value of "45" gives "Frequencies.freq[45]". Because this loop
                        // overwrites parameters[i], from i = 2 on the value read here is the one
                        // written for list[1], not the caller's original.
                        if (list[i].Name == "Frequencies.freq[N]")
                        {
                            list[i].Name = "Frequencies.freq[" + parameters[1].Value + "]";
                        }
                        else if (list[i].Name == "I_Frequencies.freq[N]")
                        {
                            list[i].Name = "I_Frequencies.freq[" + parameters[1].Value + "]";
                        }

                        // GetMethodParam returns the raw stored text for the possibly rewritten
                        // key. FormatValue of that list entry then produces the display value with
                        // the requested number of decimal places.
                        string param = GetMethodParam(connection, measurementId, list[i].Name);
                        parameters[i] = new MethodParameter {Key = list[i].Name, Value = list[i].FormatValue(param, decimalPlaces)};
                    }
                    // Reached only if every entry was written. The array needs at least list.Count
                    // slots, otherwise the exception leaves earlier slots written and the method
                    // returns false.
                    ret = true;
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in GetKeyMethodParameters");
            }
            logger.ConditionalTrace("< GetKeyMethodParameters {0}", ret.ToString());
            return ret;
        }

        /// <summary>
        /// Reads cycle, level and usercycle from the measurement's last part, the one with the
        /// highest measurementpart_id. When the measurement has no parts, the reader yields no row,
        /// so all three become 0 and the method still returns true.
        /// </summary>
        public static bool GetMaxMethodSet(int dbHash, int measurementID, ref int cycle, ref int level, ref int usercycle)
        {
            bool ret = false;
            logger.ConditionalTrace("> GetMaxMethodSet");
            string sql;
            try {
                // The measurement id is formatted in twice, once for the outer filter and once for
                // the subquery that selects the last part.
                sql = string.Format("SELECT cycle, level, usercycle FROM measurementpart WHERE measurement_id ={0} " +
                                    "AND measurementpart_id=(SELECT max(measurementpart_id) FROM measurementpart WHERE measurement_id={1})",
                    measurementID, measurementID);
                // Locals are needed because C# does not allow ref parameters to be captured inside
                // the lambda passed to RunQueryReader.
                int queryCycle = 0, queryLevel = 0, queryUserCycle = 0;
                RunQueryReader(GetConnection(dbHash), sql, reader => {
                    // Only the first row is read. The subquery yields a single part id, so at most
                    // one row matches.
                    if (reader.Read())
                    {
                        // GetInt32 throws on NULL columns. That exception is caught below, and the
                        // method returns false with the caller's ref values unchanged.
                        queryCycle = reader.GetInt32(0);
                        queryLevel = reader.GetInt32(1);
                        queryUserCycle = reader.GetInt32(2);
                    }
                    
                });

                // The ref parameters are copied only after the query has completed, so a failure
                // never leaves them partly updated.
                cycle = queryCycle;
                level = queryLevel;
                usercycle = queryUserCycle;
                ret = true;
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in GetMaxMethodSet");
                return false;
            }
            // The exit trace is reached only on success, since the catch returns directly.
            logger.ConditionalTrace(string.Format("< GetMaxMethodSet cycle={0}, level={1}, charge cycle={2}", cycle, level, usercycle));
            return ret;
        }
    }
}
