/*
 * Reads device state and DRT/FRA data from the SQLite database chosen by dbHash, and runs an
 * external DRT analysis. GetLatestStateInternal classifies the newest point from its status byte
 * and the task settings stored for its level. DtrAnalyseProcess exports impedance rows from
 * pointfra into a space-separated text file beside the executing assembly and runs pyDRTtools.exe
 * on it. It then records an analysis row in drt_Analyse, loads the tool's two CSV outputs into
 * drt_eis and drt_data, and deletes the temporary files. The Count and Read methods let a caller
 * size an array and fill it with plot coordinates derived from the stored results, and FraDataRead
 * copies one raw pointfra row.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using NLog;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using CyvaLix.DataTransform;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.Statistics;
using MathNet.Numerics;

namespace CyvaLix
{
        public static partial class Database
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible")]
            public static DataTransformType GetDatatransformType([MarshalAs(UnmanagedType.BStr)]string transformText)
            {
                // Parsing of the text is left entirely to DataTransformConfig; the string arrives
                // marshalled as a BSTR from native callers.
                return DataTransformConfig.GetTransformType(transformText);
            }

            /// <summary>
            /// Public entry that forwards unchanged to GetLatestStateInternal, so both set
            /// currentTask to the level of the newest point.
            /// </summary>
            public static DeviceState GetLatestState(Int32 dbHash, ref Int32 currentTask)
            {
                return GetLatestStateInternal(dbHash, ref currentTask);
            }




            /// <summary>
            /// Classifies the device from the single newest row of point, the one with the highest
            /// point_id. currentTask is reset to 0 first, so it stays 0 when there is no connection
            /// or no point. The result stays DeviceState.Error in those cases, and also when a row
            /// matches none of the label tests below.
            /// </summary>
            public static DeviceState GetLatestStateInternal(Int32 dbHash, ref Int32 currentTask)
            {
                DeviceState result = DeviceState.Error;
                currentTask = 0;
                SQLiteConnection conn = GetConnection(dbHash);
                if (conn == null)
                {
                    return result;
                }

                // Bits 32 and 4 of statusbyte are tested separately and returned as 0/1 columns.
                // The three method lookups build keys from the part's level, so level 3 looks up
                // 'Tasks.Label[3]'. A missing label defaults to 'CH' and a missing mode or tech
                // defaults to empty, so the string reads below get no NULL from those columns.
                string sql = @"SELECT 
	                        (p.statusbyte & 32) == 32 as eovl,
                            (p.statusbyte & 4) == 4 as iovl,
	                        IFNULL(m_label.v, 'CH') as label,
	                        IFNULL(m_mode.v, '') as mode,
                            IFNULL(m_tech.v, '') as tech,
                            mp.level
                        FROM 
	                        point p
	                    LEFT JOIN measurementpart mp ON mp.measurementpart_id = p.measurementpart_id
	                    LEFT JOIN method m_label ON m_label.k = 'Tasks.Label['||mp.level||']'
                        LEFT JOIN method m_mode ON m_mode.k = 'Tasks.Mode[' || mp.level || ']'
                        LEFT JOIN method m_tech ON m_tech.k = 'Tasks.Tech[' || mp.level || ']'
                        ORDER BY
                            p.point_id DESC
                        LIMIT 1";

                using (SQLiteCommand command = new SQLiteCommand(sql, conn))
                {
                    using (SQLiteDataReader sqliteReader = command.ExecuteReader())
                    {
                        if (sqliteReader.Read())
                        {
                            // Either overload bit on its own is enough, and it wins over every
                            // test that follows.
                            bool overload = (sqliteReader.GetInt32(0) == 1) || (sqliteReader.GetInt32(1) == 1);
                            string prefix = sqliteReader.GetString(2);
                            string mode = sqliteReader.GetString(3);
                            string tech = sqliteReader.GetString(4);
                            // currentTask takes the level of the measurement part that the newest
                            // point belongs to.
                            currentTask = sqliteReader.GetInt32(5);

                            // The tests run in priority order: overload, then an EIS technique,
                            // then an OCP mode or a label starting with N, then CH, then DCH. For
                            // example, label 'CH2' with tech 'EIS' gives EIS, not Charging.
                            if (overload)
                            {
                                result = DeviceState.OVL;
                            }
                            else if (tech.StartsWith("EIS"))
                            {
                                result = DeviceState.EIS;
                            }
                            else if (mode.StartsWith("OCP") || prefix.StartsWith("N"))
                            {
                                result = DeviceState.OCPorRest;
                            }
                            else if (prefix.StartsWith("CH"))
                            {
                                result = DeviceState.Charging;
                            }
                            else if (prefix.StartsWith("DCH"))
                            {
                                // A label such as 'DCH1' does not start with 'CH', so the Charging
                                // test above does not capture it.
                                result = DeviceState.DisCharging;
                            }
                        }
                        else
                        {
                            // The point table is empty, so the state stays Error and currentTask
                            // stays 0.
                            logger.Debug(@"No state information found: {0}", conn.FileName);
                        }
                    }
                }
                return result;
            }


            /// <summary>
            /// This is the name of the external analysis tool; GetDrtExePath looks for it next to
            /// the executing assembly.
            /// </summary>
            static string DrtExeName()
            {
                var exename = "pyDRTtools.exe";
                return exename;
            }
            static string DrtInput_FileName()
            {
                // The timestamp has one-second resolution, giving DRT_ followed by yyyyMMdd_HHmmss
                // and .txt. Two runs within the same second get the same name; DtrAnalyseProcess
                // deletes any existing file of that name before writing.
                var input  = string.Format("DRT_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".txt");
                return input;
            }
            static string DrtOutput_FileNameEIS(string fileName)
            {
                // The tool's output names are derived from the input name, so DRT_x.txt gives
                // DRT_x_EIS.csv. The input name must therefore be kept to find the results.
                var output = String.Format(Path.GetFileNameWithoutExtension(fileName) + "_" + "EIS" + ".csv");
                return output;
            }
            static string DrtOutput_FileNameDRT(string fileName)
            {
                // Companion output name: DRT_x.txt gives DRT_x_DRT.csv, which
                // DtrAnalyseProcess_FileDrt reads for L, R and the tau/gamma rows.
                var output = String.Format(Path.GetFileNameWithoutExtension(fileName) + "_" +"DRT" + ".csv");
                return output;
            }
            /// <summary>
            /// A single space separates the three columns written for each input row.
            /// </summary>
            static String DrtInput_Separator() { return " "; }

            /// <summary>
            /// Returns the path with a trailing separator, reusing whichever separator kind the
            /// path already contains.
            /// </summary>
            static string EnsureTerminatingDirectorySeparator(string path)
            {
                int len = path.Length;

                // If there are no characters in the path (relative to current directory)
                // then return ".\"
                if (len == 0) return "." + Path.DirectorySeparatorChar;

                char lastChar = path[len - 1];

                if ((lastChar == Path.DirectorySeparatorChar) || (lastChar == Path.AltDirectorySeparatorChar))
                {
                    // Path already has trailing directory separator (or is just a / root)
                    return path;
                }

                // Example: 'C:/data/app' ends in 'p' and its last separator is '/', so '/' is
                // appended to give 'C:/data/app/'. A path with no separator at all gets
                // DirectorySeparatorChar.
                int num = path.LastIndexOfAny(new char[2] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });

                if (num < 0) return path + Path.DirectorySeparatorChar;

                return path + path[num];
            }

            /// <summary>
            /// Builds the full path of the tool in the assembly's directory. Path.GetDirectoryName
            /// drops the file name and its trailing separator, and the helper adds the separator
            /// back before concatenation.
            /// </summary>
            static string GetDrtExePath()
            {
                var thisExecutingPath = Assembly.GetExecutingAssembly().Location;
                var thisExePath = EnsureTerminatingDirectorySeparator(Path.GetDirectoryName(thisExecutingPath));

                var exePath = thisExePath + DrtExeName();
                return exePath;
            }
            /// <summary>
            /// Puts every temporary input and output file in the tool's directory, which is also
            /// where the result files are looked for.
            /// </summary>
            static string GetDrtExePathFiles(string fileName)
            {
                var exePath = EnsureTerminatingDirectorySeparator(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                return exePath + fileName;
            }


            /// <summary>
            /// Writes four-decimal scientific notation, so 0.1159 becomes 1.1590E-01 and 1234.5
            /// becomes 1.2345E+03.
            /// </summary>
            static string FormatDrtInputValue( double value, NumberFormatInfo nfi) { return value.ToString("0.0000E+00", nfi); }
            /// <summary>
            /// Double.Parse with its default number styles accepts exponents such as 3.982e-05.
            /// Malformed text throws FormatException, which the row writers catch and log.
            /// </summary>
            static double ConvertToDouble(string input, NumberFormatInfo nfi) { return Double.Parse(input, nfi); }

            /// <summary>
            /// Fixes '.' as the decimal separator and ',' as the group separator, so file contents
            /// do not follow the machine culture. A comma decimal would clash with the
            /// comma-separated output files.
            /// </summary>
            static NumberFormatInfo GetNumberFormatInfo() {
                var formatInfo = new NumberFormatInfo();
                formatInfo.NumberGroupSeparator = ",";
                formatInfo.NumberDecimalSeparator = ".";
                return formatInfo;
            }

            // Check for the pyDRTtools executable
            static bool DtrAnalyseCan_()
            {
                // Only checks that the file exists, not that it can be started.
                var exePath = GetDrtExePath();
                if (File.Exists(exePath))
                    return true;
                return false;
            }

            /// <summary>
            /// Public probe that reports whether pyDRTtools.exe is present, with trace output on
            /// entry and exit.
            /// </summary>
            public static bool DtrAnalyseCan(Int32 dbHash)
            {
                logger.ConditionalTrace(@"> DtrAnalyseCan");

                var res = DtrAnalyseCan_();

                logger.ConditionalTrace(@"< DtrAnalyseCan {0}", res.ToString());
                return res;
            }

            /// <summary>
            /// Runs one full analysis for points startPoint to endPoint inclusive of measurementId.
            /// The return value only reflects the executable check: it is true even when the
            /// connection is null or a later step fails. drtId is set only after the tool has run,
            /// and DrtWrite sets it to 0 on failure.
            /// </summary>
            public static bool DtrAnalyseProcess(Int32 dbHash, Int32 measurementId, Int32 startPoint, Int32 endPoint, [MarshalAs(UnmanagedType.BStr)]string drtparams, ref uint drtId)
            {
                logger.ConditionalTrace(@"> DtrAnalyseProcess");

                var res = DtrAnalyseCan_();

                if (res)
                {
                    var conn = GetConnection(dbHash);
                    if (conn != null)
                    {
                        // Creates the three result tables if they are absent, before anything is
                        // inserted into them.
                        CreateDrtTables(conn);

                        var filename = DrtInput_FileName();

                        // Removes leftover files that carry this run's names, so that output from
                        // an earlier run with the same timestamp cannot be read as this run's
                        // result.
                        var file_eis = GetDrtExePathFiles(DrtOutput_FileNameEIS(filename));
                        if (File.Exists(file_eis))
                            File.Delete(file_eis);

                        var file_drt = GetDrtExePathFiles(DrtOutput_FileNameDRT(filename));
                        if (File.Exists(file_drt))
                            File.Delete(file_drt);

                        var filepath = GetDrtExePathFiles(filename);
                        if (File.Exists(filepath))
                            File.Delete(filepath);


                        // Continues only if the input file no longer exists after the delete
                        // above.
                        if (File.Exists(filepath) == false)
                        {
                            // Reads three impedance columns per point. The integer point_id bounds
                            // are formatted straight into the SQL, and both bounds are included.
                            var sql = @"SELECT pointfra.f, pointfra.Z1, pointfra.Z2 "; // 1-3
                            sql += string.Format(@" FROM pointfra WHERE pointfra.point_id >= {0} and pointfra.point_id <= {1}", startPoint, endPoint); 

                            using (SQLiteCommand command = new SQLiteCommand(sql, conn))
                            using (SQLiteDataReader sqliteReader = command.ExecuteReader())
                            {
                                var line = string.Empty;

                                var nfi = GetNumberFormatInfo();

                                // File.CreateText creates or overwrites the file. Each row is f,
                                // Z1 and Z2 in scientific notation separated by single spaces,
                                // such as '1.0000E+03 1.1590E-01 -9.4150E-04'. If no point
                                // matches, the file is left empty.
                                using (StreamWriter outputFile = File.CreateText(filepath))
                                {
                                    while (sqliteReader.Read())
                                    {
                                        // write one row of data
                                        line = FormatDrtInputValue(sqliteReader.GetDouble(0), nfi);
                                        line += DrtInput_Separator();
                                        line += FormatDrtInputValue(sqliteReader.GetDouble(1), nfi);
                                        line += DrtInput_Separator();
                                        line += FormatDrtInputValue(sqliteReader.GetDouble(2), nfi);
                                        outputFile.WriteLine(line);
                                    }
                                }
                            }

                            var exePath = GetDrtExePath();

                            // The input path is quoted so that a directory containing spaces stays
                            // one argument, and drtparams is appended verbatim as further
                            // arguments. WaitForExit has no timeout, so this call blocks until the
                            // tool ends.
                            var process = Process.Start(exePath, "\"" + filepath + "\" " + drtparams);
                            if (process != null)
                            {
                                if (!process.HasExited) { process.WaitForExit(); }
                            }

                            // The analysis row is inserted only after the tool has finished, with
                            // placeholder L and R values.
                            drtId = DrtWrite(dbHash, measurementId, startPoint, endPoint, drtparams);

                            var drt_L = string.Empty;
                            var drt_R = string.Empty;
                            // Parses both output files into drt_eis and drt_data under drtId and
                            // returns the L and R header values. If the tool wrote no files,
                            // nothing is inserted and both strings stay empty.
                            DtrAnalyseProcess_Files(conn, drtId, filename, ref drt_L, ref drt_R);

                            // Overwrites the '0' placeholders; when there is no DRT file, both
                            // become empty strings.
                            DrtUpdate(dbHash, drtId, drt_L, drt_R);
                        }

                        // Cleanup runs whether or not the analysis branch ran, so no input or
                        // output file of this run stays beside the tool.
                        file_eis = GetDrtExePathFiles(DrtOutput_FileNameEIS(filename));
                        if (File.Exists(file_eis))
                            File.Delete(file_eis);

                        file_drt = GetDrtExePathFiles(DrtOutput_FileNameDRT(filename));
                        if (File.Exists(file_drt))
                            File.Delete(file_drt);

                        filepath = GetDrtExePathFiles(filename);
                        if (File.Exists(filepath))
                            File.Delete(filepath);
                    }
                }

                logger.ConditionalTrace(@"< DtrAnalyseProcess {0}", res.ToString());
                return res;
            }

            /// <summary>
            /// IF NOT EXISTS makes repeated calls harmless. Any failure is logged and swallowed, so
            /// a missing table only shows up later, when an insert fails.
            /// </summary>
            private static void CreateDrtTables(SQLiteConnection conn)
            {
                logger.ConditionalTrace(@"> CreateDrtTables");

                try
                {
                    // drt_id is an INTEGER PRIMARY KEY and so is an alias for the SQLite rowid;
                    // DrtWrite can leave it out and have it assigned. drt_eis is keyed by (drt_id,
                    // f), so two output rows with the same frequency cannot both be stored.
                    // drt_data is keyed by (drt_id, drt_line). The cascades only take effect when
                    // the connection has foreign-key enforcement turned on.
                    string sql = @"CREATE TABLE IF NOT EXISTS drt_Analyse (
                                drt_id          integer NOT NULL,
                                
                                AnalyseDateTime varchar(255),    

                                measurement_id  integer NOT NULL,
                                point_s         integer NOT NULL, 
                                point_e         integer NOT NULL,
                                 
                                drt_params      varchar(255),   

                                drt_L           varchar(255),                   
                                drt_R           varchar(255),

                                PRIMARY KEY (drt_id) 
                            );

                            CREATE TABLE IF NOT EXISTS drt_eis (
                                drt_id          integer NOT NULL,
                                f               real NOT NULL,
                                Z_re            real, 
                                Z_im            real, 
                                mu_Z_re         real, 
                                mu_Z_im         real, 
                                Z_re_res        real, 
                                Z_im_res        real,

                                CONSTRAINT pk_drt_eis PRIMARY KEY ( drt_id, f ),
                                FOREIGN KEY ( drt_id ) REFERENCES drt_Analyse( drt_id ) ON DELETE CASCADE
                            );

                            CREATE TABLE IF NOT EXISTS drt_data(
                                drt_id          integer NOT NULL,
                                drt_line        integer,
                                tau             real, 
                                gamma           real,
                                CONSTRAINT pk_drt_data PRIMARY KEY ( drt_id, drt_line ),
                                FOREIGN KEY ( drt_id ) REFERENCES drt_Analyse( drt_id ) ON DELETE CASCADE
                            );";


                    SQLiteCommand command = new SQLiteCommand(sql, conn);
                    // System.Data.SQLite runs every statement in the batch; the scalar result is
                    // ignored.
                    command.ExecuteScalar();
                }
                catch (Exception exn) { logger.Error(exn, "Exception in CreateDrtTables"); }

                logger.ConditionalTrace(@"< CreateDrtTables");
            }


            /// <summary>
            /// Inserts the analysis row and returns its drt_id. It returns 0 when there is no
            /// connection or when any step throws.
            /// </summary>
            private static uint DrtWrite(Int32 dbHash, int measId, int point_s, int point_e, string drtparams)
            {
                logger.ConditionalTrace(@"> DrtWrite {0} point {1} - {2}", measId, point_s, point_e);

                uint result = 0;

                try
                {
                    SQLiteConnection conn = GetConnection(dbHash);
                    if (conn != null)
                    {
                        var analyseDateTime = ConvertDateTime(DateTime.Now);
                        var sql = @"INSERT INTO drt_Analyse(measurement_id, " +
                                         "AnalyseDateTime, " +
                                         "point_s, " +
                                         "point_e, " +
                                         "drt_params, " +
                                         "drt_L, " +
                                         "drt_R)" +
                                    "VALUES (" +
                                        "@measurement_id, " +
                                        "@AnalyseDateTime, " +
                                        "@point_s, " +
                                        "@point_e, " +
                                        "@drt_params, " +
                                        "@drt_L, " +
                                        "@drt_R)";



                        using (SQLiteCommand command = new SQLiteCommand(sql, conn))
                        {
                            command.Parameters.Add("@measurement_id", System.Data.DbType.Int32).Value = measId;
                            command.Parameters.Add("@AnalyseDateTime", System.Data.DbType.String).Value = analyseDateTime;
                            command.Parameters.Add("@point_s", System.Data.DbType.Int32).Value = point_s;
                            command.Parameters.Add("@point_e", System.Data.DbType.Int32).Value = point_e;
                            command.Parameters.Add("@drt_params", System.Data.DbType.String).Value = drtparams;
                            // The string '0' is a placeholder until DrtUpdate writes the values
                            // parsed from the DRT file.
                            command.Parameters.Add("@drt_L", System.Data.DbType.String).Value = "0";
                            command.Parameters.Add("@drt_R", System.Data.DbType.String).Value = "0";
                            command.ExecuteNonQuery();
                        }

                        // The new id is read as the largest drt_id. That is the inserted row as
                        // long as nothing else inserts into drt_Analyse in between.
                        ExecuteScalar(dbHash, "SELECT MAX(drt_id) FROM drt_Analyse", ref result);
                    }
                }
                catch (Exception exn) { logger.Fatal(exn, "Exception in DrtWrite"); }

                logger.ConditionalTrace(@"< DrtWrite {0}", result.ToString());
                return result;
            }

            /// <summary>
            /// Writes the parsed L and R strings onto an existing analysis row; errors are logged
            /// and not rethrown.
            /// </summary>
            private static void DrtUpdate(Int32 dbHash, uint drtId, string drt_L, string drt_R)
            {
                logger.ConditionalTrace(@"> DrtUpdate {0} drtId {1} - {2} - {3}", drtId, drt_L, drt_R);

                uint result = 0;

                try
                {
                    SQLiteConnection conn = GetConnection(dbHash);
                    if (conn != null)
                    {
                        var sql = @"UPDATE drt_Analyse SET drt_L = @drt_L, drt_R = @drt_R WHERE drt_id = @drt_id";

                        using (SQLiteCommand command = new SQLiteCommand(sql, conn))
                        {
                            command.Parameters.Add("@drt_L", System.Data.DbType.String).Value = drt_L;
                            command.Parameters.Add("@drt_R", System.Data.DbType.String).Value = drt_R;
                            command.Parameters.Add("@drt_id", System.Data.DbType.Int64).Value = drtId;
                            command.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception exn) { logger.Fatal(exn, "Exception in DrtUpdate"); }

                logger.ConditionalTrace(@"< DrtUpdate {0}", result.ToString());
            }

            /// <summary>
            /// Loads both tool outputs for one analysis; only the DRT file supplies the L and R
            /// values returned through the refs.
            /// </summary>
            private static void DtrAnalyseProcess_Files(SQLiteConnection conn, uint drtId, string baseFile, ref string drt_L, ref string drt_R)
            {
                logger.ConditionalTrace(@"> DtrAnalyseProcess_Files");

                DtrAnalyseProcess_FileEis(conn, drtId, baseFile);
                DtrAnalyseProcess_FileDrt(conn, drtId, baseFile, ref drt_L, ref drt_R);

                logger.ConditionalTrace(@"< DtrAnalyseProcess_Files");
            }

            private static void DtrAnalyseProcess_FileEis(SQLiteConnection conn, uint drtId, string baseFile)
            {
                // DRT results (EIS) Format
                //f, Z_re, Z_im, mu_Z_re, mu_Z_im, Z_re_res, Z_im_res !!HEADER LINE

                //0.022352,0.1159,-0.0009415,0.1157,-0.0009149,-0.04269,0.0001526
                //0.036087,0.1156,-0.0009269,0.1154,-0.0009016,-0.03137,0.0001512
                //0.060999,0.1151,-0.0009367,0.1148,-0.0009152,-0.03262,0.0001837
                //0.091866,0.1147,-0.001017,0.1145,-0.001014,-0.01938,3.982e-05
                //0.12063,0.1142,-0.0008765,0.1141,-0.0009001,-0.00967,-26.29e-06
                string fileEIS = GetDrtExePathFiles(DrtOutput_FileNameEIS(baseFile));
                logger.ConditionalTrace(@"> DtrAnalyseProcess_FileEis {0}", fileEIS);

                // A missing EIS file is silent: no rows are inserted and the analysis keeps no EIS
                // data.
                if (File.Exists(fileEIS))
                {
                    using (var reader = new StreamReader(fileEIS))
                    {
                        // Header
                        var header = reader.ReadLine();

                        // cnt is only passed on for trace output; drt_eis stores no row number,
                        // and rows are told apart by frequency.
                        var cnt = 1;
                        while (true)
                        {
                            var line = reader.ReadLine();
                            // Reading stops at end of file, at the first empty line, or at the
                            // first line without exactly seven comma-separated fields. Any lines
                            // after that point are ignored.
                            if ((line != null) && (line != string.Empty))
                            {
                                // Split csv 7 items
                                var delimiters = new char[] { ',' };
                                var items = line.Split(delimiters);
                                if (items.Length == 7)
                                {
                                    Drt_WriteEis(conn, drtId, cnt++, items);
                                }
                                else
                                    break;
                            }
                            else
                                break;
                        }
                    }
                }

                logger.ConditionalTrace(@"< DtrAnalyseProcess_FileEis");
            }

            /// <summary>
            /// Inserts one EIS row. A parse failure or a duplicate (drt_id, f) key is logged, and
            /// only this row is lost.
            /// </summary>
            private static void Drt_WriteEis(SQLiteConnection conn, uint drt_id, int cnt, string[] items)
            {
                logger.ConditionalTrace(@"> Drt_WriteEis {0}-{1}", drt_id, cnt);

                try
                {
                    var nfi = GetNumberFormatInfo();

                    var sql = @"INSERT INTO drt_eis(drt_id, " +
                                        "f, " +
                                        "Z_re, " +
                                        "Z_im, " +
                                        "mu_Z_re, " +
                                        "mu_Z_im, " +
                                        "Z_re_res, " +
                                        "Z_im_res) " +
                                "VALUES (" +
                                        "@drt_id, " +
                                        "@f, " +
                                        "@Z_re, " +
                                        "@Z_im, " +
                                        "@mu_Z_re, " +
                                        "@mu_Z_im, " +
                                        "@Z_re_res, " +
                                        "@Z_im_res)";

                    using (var command = new SQLiteCommand(sql, conn))
                    {
                        command.Parameters.Add("@drt_id", System.Data.DbType.Int32).Value = drt_id;
                        // Fields are taken by position, in the order of the header line: f, Z_re,
                        // Z_im, mu_Z_re, mu_Z_im, Z_re_res, Z_im_res.
                        command.Parameters.Add("@f", System.Data.DbType.Double).Value = ConvertToDouble(items[0], nfi);
                        command.Parameters.Add("@Z_re", System.Data.DbType.Double).Value = ConvertToDouble(items[1], nfi);
                        command.Parameters.Add("@Z_im", System.Data.DbType.Double).Value = ConvertToDouble(items[2], nfi);
                        command.Parameters.Add("@mu_Z_re", System.Data.DbType.Double).Value = ConvertToDouble(items[3], nfi);
                        command.Parameters.Add("@mu_Z_im", System.Data.DbType.Double).Value = ConvertToDouble(items[4], nfi);
                        command.Parameters.Add("@Z_re_res", System.Data.DbType.Double).Value = ConvertToDouble(items[5], nfi);
                        command.Parameters.Add("@Z_im_res", System.Data.DbType.Double).Value = ConvertToDouble(items[6], nfi);
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception exn) { logger.Fatal(exn, "Exception in Drt_WriteEis"); }

                logger.ConditionalTrace(@"< Drt_WriteEis");
            }

            /// <summary>
            /// Reads L and R from the first two lines and skips the tau/gamma header. It then
            /// stores each two-field line as a numbered drt_data row.
            /// </summary>
            private static void DtrAnalyseProcess_FileDrt(SQLiteConnection conn, uint drtId, string baseFile, ref string drt_L, ref string drt_R)
            {
                //DTR files (DRT) format
                //L,0.0004
                //R,0.0950
                //tau,gamma_Re
                //0.215443469003,0.02731091828
                //0.464158883361,0.002460242039
                //1,0.05798477125
                //449.304569720115,0.12210602

                string fileDRT = GetDrtExePathFiles(DrtOutput_FileNameDRT(baseFile));
                logger.ConditionalTrace(@"> DtrAnalyseProcess_FileDrt - {0}", fileDRT);

                if (File.Exists(fileDRT))
                {
                    using (var reader = new StreamReader(fileDRT))
                    {
                        // Header Result
                        drt_L = reader.ReadLine() ?? string.Empty;
                        // Replace removes every 'L,' in the line, so 'L,0.0004' yields '0.0004'. A
                        // file that ends early gives an empty string.
                        drt_L = drt_L.Replace("L,", string.Empty);

                        // Header Result
                        drt_R = reader.ReadLine() ?? string.Empty;
                        // R is handled the same way: 'R,0.0950' yields '0.0950'. Both values stay
                        // strings and are stored as text.
                        drt_R = drt_R.Replace("R,", string.Empty);

                        // Header Result tau, gamma
                        var sname = reader.ReadLine();

                        // cnt becomes drt_line, starting at 1, and gives the order in which
                        // DrtDataRead_DrtData returns the rows.
                        var cnt = 1;
                        while (true)
                        {
                            var line = reader.ReadLine();
                            // Stops at end of file, at an empty line, or at a line without exactly
                            // two comma-separated fields.
                            if ((line != null) && (line != string.Empty))
                            {
                                // Split csv 2 items
                                var delimiters = new char[] { ',' };
                                var items = line.Split(delimiters);
                                if (items.Length == 2)
                                {
                                    Drt_WriteDrt(conn, drtId, cnt++, items);
                                }
                                else
                                    break;
                            }
                            else
                                break;
                        }
                    }
                }

                logger.ConditionalTrace(@"< DtrAnalyseProcess_FileDrt");
            }

            /// <summary>
            /// Inserts one tau/gamma pair. A parse or key error is logged and the row is skipped;
            /// the caller has already advanced cnt, so drt_line numbering then has a gap.
            /// </summary>
            private static void Drt_WriteDrt(SQLiteConnection conn, uint drt_id, int cnt, string[] items)
            {
                logger.ConditionalTrace(@"> Drt_WriteDrt {0}-{1}", drt_id, cnt);

                try
                {
                    var nfi = GetNumberFormatInfo();

                    if (conn != null)
                    {
                        var sql = @"INSERT INTO drt_data(drt_id, drt_line, tau, gamma) VALUES (@drt_id, @drt_line, @tau, @gamma)";

                        using (SQLiteCommand command = new SQLiteCommand(sql, conn))
                        {
                            command.Parameters.Add("@drt_id", System.Data.DbType.Int32).Value = drt_id;
                            command.Parameters.Add("@drt_line", System.Data.DbType.Int32).Value = cnt;
                            command.Parameters.Add("@tau", System.Data.DbType.Double).Value = ConvertToDouble(items[0], nfi);
                            command.Parameters.Add("@gamma", System.Data.DbType.Double).Value = ConvertToDouble(items[1], nfi);
                            command.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception exn) { logger.Fatal(exn, "Exception in Drt_WriteDrt"); }

                logger.ConditionalTrace(@"< Drt_WriteDrt");
            }

            /// <summary>
            /// Returns the number of drt_data rows for drtId through querySize, so the caller can
            /// size the array for DrtDataRead_DrtData. The bool is whatever ExecuteScalar reports.
            /// </summary>
            public static bool DrtDataRead_DrtCount(Int32 dbHash, uint drtId, ref uint querySize)
            {
                logger.ConditionalTrace(@"> DrtDataRead_DrtCount {0}", drtId);

                var sql = string.Format(@"SELECT Count(drt_data.drt_id) from drt_data WHERE drt_data.drt_id = {0}", drtId);
                var result = ExecuteScalar(dbHash, sql, ref querySize);

                logger.ConditionalTrace(@"< DrtDataRead_DrtCount {0} size={1}", result.ToString(), querySize);
                return result;
            }

            /// <summary>
            /// Fills a caller-allocated array with one point per drt_data row. drtType 1 passes tau
            /// and gamma through unchanged; type 2 replaces X with |log10(tau) times gamma|; any
            /// other type behaves like 1. The array is marshalled in and back out, sized from the
            /// length argument for native callers.
            /// </summary>
            public static bool DrtDataRead_DrtData(Int32 dbHash,
                                                int drtId,
                                                uint drtType,
                                                [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4), Out, In] GarteniaDrtData_Drt[] unmanagedArray,
                                                uint length)
            {
                logger.ConditionalTrace(@"> DrtDataRead_DrtData {0}-{1}", drtId, drtType);

                // length is reused as the write index, starting from 0. Because it is a value
                // parameter, the number of rows written is not passed back. The array must hold at
                // least as many entries as DrtDataRead_DrtCount reports; an
                // IndexOutOfRangeException is caught below, and the method returns false.
                length = 0;
                var result = false;

                try
                {
                    SQLiteConnection conn = GetConnection(dbHash);
                    if (conn != null)
                    {
                        // Drt_data.drt_id, Drt_data.drt_line, Drt_data.tau, Drt_data.gamma

                        var sql = string.Format(@"SELECT drt_data.tau, drt_data.gamma FROM drt_data WHERE drt_data.drt_id = {0} ORDER BY drt_line", drtId);
                        // Rows come back ordered by drt_line, which is the line order of the
                        // tool's DRT file.
                        using (SQLiteCommand command = new SQLiteCommand(sql, conn))
                        using (SQLiteDataReader sqliteReader = command.ExecuteReader())
                        {
                            while (sqliteReader.Read())
                            {
                                double xAxisData = sqliteReader.GetDouble(0);
                                double yAxisData = sqliteReader.GetDouble(1);

                                logger.ConditionalTrace(@"  DrtDataRead_DrtData T{0}-G{1}", xAxisData, yAxisData);

                                if (drtType == 1) // Time
                                {
                                    unmanagedArray[length].Xaxis = xAxisData;
                                    unmanagedArray[length].Yaxis = yAxisData;
                                }
                                else if (drtType == 2) // Period
                                {
                                    // Example: tau 0.215443469003 and gamma 0.02731091828 give
                                    // log10(tau) of about -0.6667 and a product of about
                                    // -0.018207. Squaring and taking the root gives the absolute
                                    // value, so X is about 0.018207.
                                    var posthetaTime = Math.Log10(xAxisData) * yAxisData;
                                    var time = Math.Sqrt(Math.Pow(posthetaTime, 2));

                                    unmanagedArray[length].Xaxis = time;
                                    unmanagedArray[length].Yaxis = yAxisData;
                                }
                                else
                                {
                                    unmanagedArray[length].Xaxis = xAxisData;
                                    unmanagedArray[length].Yaxis = yAxisData;


                                }

                                length += 1;
                            }

                        }
                        // true as soon as the query has run, even when no rows matched.
                        result = true;
                    }
                }
                catch (Exception exn) { logger.Fatal(exn, "Exception in DrtDataRead_DrtData"); }

                logger.ConditionalTrace(@"< DrtDataRead_DrtData {0}", result.ToString());
                return result;
            }

            /// <summary>
            /// Counts the drt_eis rows for drtId through querySize, so the caller can size the
            /// array for DrtDataRead_EisData.
            /// </summary>
            public static bool DrtDataRead_EisCount(Int32 dbHash, uint drtId, ref uint querySize)
            {
                logger.ConditionalTrace(@"> DrtDataRead_EisCount {0}", drtId);

                var sql = string.Format(@"SELECT Count(drt_eis.drt_id) from drt_eis WHERE drt_eis.drt_id = {0}", drtId);
                var result = ExecuteScalar(dbHash, sql, ref querySize);

                logger.ConditionalTrace(@"< DrtDataRead_EisCount {0} size={1}", result.ToString(), querySize);
                return result;
            }

            /// <summary>
            /// Fills a caller-allocated array with one entry per drt_eis row, and drtType picks the
            /// plot. For types 2 to 7, X is the frequency on both series, series 1 holds the fitted
            /// mu_ values and series 2 the measured Z values. The Nyquist plot instead puts
            /// measured values in series 1 and fitted values in series 2. The query has no ORDER
            /// BY.
            /// </summary>
            public static bool DrtDataRead_EisData(Int32 dbHash,
                                                int drtId,
                                                uint drtType,
                                                [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4), Out, In] GarteniaDrtData_Eis[] unmanagedArray,
                                                uint length)
            {
                logger.ConditionalTrace(@"> DrtDataRead_EisData {0}-{1}", drtId, drtType);

                // length is the write index, starting from 0, and the count is not passed back.
                // The array must hold at least as many entries as DrtDataRead_EisCount reports;
                // otherwise the out-of-range exception is logged and false is returned.
                length = 0;
                var result = false;

                try
                {
                    SQLiteConnection conn = GetConnection(dbHash);
                    if (conn != null)
                    {
                        string sql = string.Format(@"SELECT drt_eis.f, drt_eis.Z_re, drt_eis.Z_im, drt_eis.mu_Z_re, drt_eis.mu_Z_im, drt_eis.Z_re_res, drt_eis.Z_im_res FROM drt_eis WHERE drt_eis.drt_id = {0}", drtId);
                        using (SQLiteCommand command = new SQLiteCommand(sql, conn))
                        using (SQLiteDataReader sqliteReader = command.ExecuteReader())
                        {
                            while (sqliteReader.Read())
                            {
                                double f = sqliteReader.GetDouble(0);
                                double Z_re = sqliteReader.GetDouble(1);
                                double Z_im = sqliteReader.GetDouble(2);
                                double mu_Z_re = sqliteReader.GetDouble(3);
                                double mu_Z_im = sqliteReader.GetDouble(4);
                                double Z_re_res = sqliteReader.GetDouble(5);
                                double Z_im_res = sqliteReader.GetDouble(6);

                                // Imaginary parts are negated so that negative Z_im values plot as
                                // positive, so -0.0009415 gives 0.0009415.
                                if (drtType == 1) // Nyquist
                                {
                                    unmanagedArray[length].Xaxis1 = Z_re;
                                    unmanagedArray[length].Xaxis2 = mu_Z_re;
                                    unmanagedArray[length].YAxis1 = (-1) * Z_im;
                                    unmanagedArray[length].YAxis2 = (-1) * mu_Z_im;
                                }
                                else if (drtType == 2) // Bode magnitude
                                {
                                    unmanagedArray[length].Xaxis1 = f;
                                    unmanagedArray[length].Xaxis2 = f;

                                    {
                                        double __X = Math.Pow(mu_Z_re, 2);
                                        double __Y = Math.Pow(mu_Z_im, 2);

                                        // |Z| is sqrt(re² + im²). For the fitted pair mu_Z_re
                                        // 0.1157 and mu_Z_im -0.0009149, this gives about 0.11570.
                                        var yaxis = Math.Sqrt(__X + __Y);

                                        unmanagedArray[length].YAxis1 = yaxis;
                                    }

                                    {
                                        double __X = Math.Pow(Z_re, 2);
                                        double __Y = Math.Pow(Z_im, 2);

                                        var yaxis = Math.Sqrt(__X + __Y);

                                        unmanagedArray[length].YAxis2 = yaxis;
                                    }

                                }
                                else if (drtType == 3) // Bode phase
                                {
                                    unmanagedArray[length].Xaxis1 = f;
                                    unmanagedArray[length].Xaxis2 = f;

                                    {
                                        // Math.Atan of im/re returns angles between -90 and 90
                                        // degrees, so the sign of the real part does not change
                                        // the quadrant. Z_re 0.1159 and Z_im -0.0009415 give a
                                        // ratio of about -0.008123, which is about -0.465 degrees.
                                        // A zero real part gives plus or minus 90 degrees.
                                        var devide = mu_Z_im / mu_Z_re;
                                        var yphase1 = Math.Atan(devide);
                                        var deg1 = yphase1 * 180 / Math.PI;

                                        unmanagedArray[length].YAxis1 = deg1;
                                    }

                                    {
                                        var devide = Z_im / Z_re;
                                        var yphase2 = Math.Atan(devide);
                                        var deg2 = yphase2 * 180 / Math.PI;

                                        unmanagedArray[length].YAxis2 = deg2;
                                    }

                                }
                                else if (drtType == 4) // Real impedance
                                {
                                    unmanagedArray[length].Xaxis1 = f;
                                    unmanagedArray[length].Xaxis2 = f;
                                    unmanagedArray[length].YAxis1 = mu_Z_re;
                                    unmanagedArray[length].YAxis2 = Z_re;
                                }
                                else if (drtType == 5) // Negative imaginary
                                {
                                    unmanagedArray[length].Xaxis1 = f;
                                    unmanagedArray[length].Xaxis2 = f;
                                    unmanagedArray[length].YAxis1 = mu_Z_im * (-1);
                                    unmanagedArray[length].YAxis2 = Z_im * (-1);
                                }
                                else if (drtType == 6) // Impedance residual (real)
                                {
                                    unmanagedArray[length].Xaxis1 = f;
                                    unmanagedArray[length].Xaxis2 = f;
                                    // The residual is fitted minus measured, so mu_Z_re 0.1157 and
                                    // Z_re 0.1159 give -0.0002. The second series is set to 0.
                                    unmanagedArray[length].YAxis1 = mu_Z_re - Z_re;
                                    unmanagedArray[length].YAxis2 = 0;
                                }
                                else if (drtType == 7) // Impedance residual (imaginary)
                                {
                                    unmanagedArray[length].Xaxis1 = f;
                                    unmanagedArray[length].Xaxis2 = f;
                                    unmanagedArray[length].YAxis1 = mu_Z_im - Z_im;
                                    unmanagedArray[length].YAxis2 = 0;
                                }

                                // Advances for every row, including drtType values outside 1 to 7;
                                // those leave the entry exactly as the caller passed it.
                                length += 1;
                            }
                        }
                        result = true;
                    }
                }
                catch (Exception exn) { logger.Fatal(exn, "Exception in DrtDataRead_EisData"); }

                logger.ConditionalTrace(@"< DrtDataRead_EisData {0}", result.ToString());
                return result;
            }

            /// <summary>
            /// Copies the 32 listed pointfra columns of one point into FraData[i].Val, in select
            /// order. At most min(length, 32) values are copied, and none when length is 0 or
            /// negative. Returns false when there is no connection or no row for pointid.
            /// </summary>
            public static bool FraDataRead(Int32 dbHash, uint pointid, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3), Out, In] GarteniaFraData[] FraData, Int32 length)
            {
                var result = false;


                SQLiteConnection conn = GetConnection(dbHash);
                if (conn != null)
                {
                    var sql = string.Format(@"select 
                                    f,
                                    cr,
                                    devicestatus,
                                    gainx,
                                    gainy,
                                    config2,
                                    lastedc,
                                    lastidc,
                                    ocp,
                                    date1,
                                    date2,
                                    bcr,
                                    z1,
                                    z2,
                                    f15,
                                    f16,
                                    cosx,
                                    sinx,
                                    cosy,
                                    siny,
                                    duration,
                                    f22,
                                    f23,
                                    cos3x,
                                    sin3x,
                                    cos3y,
                                    sin3y,
                                    data1,
                                    data2,
                                    fraquality,
                                    ohr,
                                    dummy
                                from 
                                    pointfra where point_id = {0}", pointid);
                    using (SQLiteCommand command = new SQLiteCommand(sql, conn))
                    using (SQLiteDataReader sqliteReader = command.ExecuteReader())
                    {
                        result = sqliteReader.Read();
                        if (result == true)
                        {
                            // Column i of the select maps to FraData[i]: index 0 is f, 12 is z1,
                            // 13 is z2 and 31 is dummy.
                            for (int i = 0; i < Math.Min(length, 32); i++)
                            {
                                FraData[i].Val = sqliteReader.GetDouble(i);
                            }
                        }
                    }
                }
                return result;
            }
        }
}
