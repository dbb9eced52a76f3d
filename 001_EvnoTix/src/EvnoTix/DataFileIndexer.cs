/*
 * Keeps an SQLite index of the measurement database files under the measurements folder in step
 * with what is on disk. A name watcher restarts a single-shot two-second timer on each create,
 * change or rename, so a burst of events ends in one OnUpdateIndexDB rescan; that rescan removes
 * index rows for files that are gone and upserts rows for files not yet fully indexed. Deletions
 * are also removed at once by name, and an attribute watcher reindexes a single file immediately.
 * Each handler opens its own index connection through OpenIndexDB, which creates or rebuilds the
 * schema, and releases it with CloseDB. UpdateFileStruct separately moves data files into
 * subfolders named after their project.
 */
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Data.SQLite;
using System.Diagnostics;
using System.Timers;

namespace EvnoTix
{
    /// <summary>
    /// Instance state is the two watchers and the debounce timer. Index access goes through
    /// connections opened per handler call; only the parallel loops inside one rescan or one
    /// UpdateFileStruct share a connection and transaction.
    /// </summary>
    class DataFileIndexer
    {
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Reports creations, deletions and renames of measurement files; its events are switched
        /// off while OnUpdateIndexDB runs.
        /// </summary>
        private FileSystemWatcher Watcher;
        /// <summary>
        /// A separate watcher for attribute changes only, wired to OnAttributeChange, which indexes
        /// the one file at once instead of waiting for the timer; it stays on during a rescan.
        /// </summary>
        private FileSystemWatcher WatcherAttributes;
        /// <summary>
        /// Single-shot debounce timer: every Changed, Created or Renamed event stops and restarts
        /// it, so OnUpdateIndexDB runs once, two seconds after the last event.
        /// </summary>
        private System.Timers.Timer UpdateIndexDBTimer;

        // Changing the ExecuteSQL part will result in locks on the database files, so better clean the index db before testing.
        const string SqlCmd = @"INSERT INTO measurements (
file, path, measurement_id, serialnumber, start_time, end_time, technique, method, title, project, operator, filesize, device_alias, muxchannel, wexchannels, dbver)
VALUES (@file, @path, @id, @serialnumber, @start_time, @end_time, @technique, @method, @title, @project, @operator, @filesize, @device_alias, @muxchannel, @wexchannels, @dbver)
ON CONFLICT(file, measurement_id) DO UPDATE SET start_time=@start_time, end_time=@end_time, filesize=@filesize, title=@title";

        /// <summary>
        /// Creates the folders, starts both watchers and starts the timer once, so a full rescan
        /// runs about two seconds after construction even if no file changes.
        /// </summary>
        public DataFileIndexer()
        {
            try
            {
                CreateDirectories();
                CreateFileWatcher();
                CreateAttributeWatcher();
                if (UpdateIndexDBTimer == null)
                {
                    UpdateIndexDBTimer = new System.Timers.Timer(2*1000); // 2 seconds, reset every time a new thing is added
                    UpdateIndexDBTimer.Elapsed += OnUpdateIndexDB;
                    // AutoReset false makes the timer fire once per Start; with it on, the rescan
                    // would repeat every two seconds whether or not anything changed.
                    UpdateIndexDBTimer.AutoReset = false;                       
                }
                UpdateIndexDBTimer.Start();
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the object can exist with the watchers
                // or the timer not set up; for example an error in CreateDirectories stops the
                // constructor before any watcher is created.
                logger.Fatal(ex, "Exception in DataFileIndexer");
            }
        }
        
        /// <summary>
        /// Both configured folders must exist before a watcher can be pointed at them or the index
        /// file created; OpenIndexDB calls this again before every open.
        /// </summary>
        private void CreateDirectories()
        {
            if (!Directory.Exists(DataServer.Config.MeasurementsPath))
            {
                Directory.CreateDirectory(DataServer.Config.MeasurementsPath);
            }
            if (!Directory.Exists(DataServer.Config.ActiveMeasurementsPath))
            {
                Directory.CreateDirectory(DataServer.Config.ActiveMeasurementsPath);
            }
        }
        private void CreateFileWatcher()
        {
            Watcher = new FileSystemWatcher();
            // The watcher takes its path literally: the full path, so that under Mono the
            // configured backslashes still name the measurements folder.
            Watcher.Path = Path.GetFullPath(DataServer.Config.MeasurementsPath);
            // Only file and folder name changes are reported, so writing into a file does not
            // restart the timer; attribute changes are left to the second watcher.
            Watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName;
            // Events are limited to files with the processed-data extension, e.g. "*.db" when
            // PostFixProcessedDataDB is "db".
            Watcher.Filter = "*." + DataServer.Config.PostFixProcessedDataDB;
            // Subfolders are watched too, since files can sit in project folders below the
            // measurements path.
            Watcher.IncludeSubdirectories = true;

            // Add event handlers.
            Watcher.Changed += OnChanged;
            // Created and Changed share one handler because both only restart the timer.
            Watcher.Created += OnChanged;
            // Deletions bypass the timer and delete index rows directly.
            Watcher.Deleted += OnDeleted;
            Watcher.Renamed += OnRenamed;

            // Begin watching.
            Watcher.EnableRaisingEvents = true;
        }

        private void CreateAttributeWatcher()
        {
            WatcherAttributes = new FileSystemWatcher();
            WatcherAttributes.Path = DataServer.Config.MeasurementsPath;
            WatcherAttributes.NotifyFilter = NotifyFilters.Attributes;
            WatcherAttributes.IncludeSubdirectories = true;
            WatcherAttributes.Filter = "*." + DataServer.Config.PostFixProcessedDataDB;
            WatcherAttributes.Changed += OnAttributeChange;
            WatcherAttributes.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Indexes one file right away in its own transaction. Because SqlCmd upserts on (file,
        /// measurement_id), reindexing a file that is already in the index updates its times, size
        /// and title instead of failing on the key.
        /// </summary>
        private void OnAttributeChange(object sender, FileSystemEventArgs e)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            try
            {
                // Opened inside the outer try so that a failure to open or create the index is
                // logged by the outer catch.
                SQLiteConnection dbConnection = OpenIndexDB();

                using (var tra = dbConnection.BeginTransaction())
                {
                    try
                    {
                        // after syncing a db a renamed event is triggered.
                        string shortFileName = RelativeName(e.FullPath);
                        AddMeasurement(e.FullPath, shortFileName, dbConnection, tra);
                        // Rows become visible only when this commit runs; an exception before it
                        // leaves the transaction uncommitted, and disposing it rolls the rows
                        // back.
                        tra.Commit();
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, "Exception:");
                    }
                }

                CloseDB(dbConnection);

            }
            catch (Exception ex)
            {
                logger.Error(ex, "Exception:");
            }
            sw.Stop();
        }
        
        /// <summary>
        /// Debounce: Stop then Start restarts the two-second countdown, e.g. events at 0 s and 1.5
        /// s give a single rescan at 3.5 s.
        /// </summary>
        private void OnChanged(Object source, FileSystemEventArgs e)
        {
            UpdateIndexDBTimer.Stop();
            UpdateIndexDBTimer.Start();
        }

        private void OnDeleted(Object source, FileSystemEventArgs e)
        {
            // e.Name is the path relative to the watched folder, as FileSystemWatcher reports it.
            DeleteFileFromDB(e.Name);
        }

        /// <summary>
        /// Removes in one statement the rows whose file column equals name, one row per
        /// measurement; errors are only logged.
        /// </summary>
        private void DeleteFileFromDB(string name)
        {
            try
            {
                SQLiteConnection dbConnection = OpenIndexDB();
                // Try to delete from db. If it doesn't happen then the OnUpdateIndexDB takes care of it.
                using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM measurements WHERE file=@file", dbConnection))
                {
                    cmd.Parameters.AddWithValue("@file", name);
                    cmd.ExecuteNonQuery();
                }
                CloseDB(dbConnection);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Exception");
            }
        }


        /// <summary>
        /// Renames are handled like creations: the rescan removes the rows of the old name, which
        /// is no longer on disk, and indexes the new name, which is not yet in the index.
        /// </summary>
        private void OnRenamed(Object source, RenamedEventArgs e)
        {
            UpdateIndexDBTimer.Stop();
            UpdateIndexDBTimer.Start();
        }
       
        /// <summary>
        /// Full reconciliation run by the timer on a thread-pool thread: read what the index holds,
        /// list the files on disk, delete rows of files that are gone, then index files that are
        /// missing or incomplete. Deletion comes first so that, after a rename, the old name's rows
        /// are gone before the new name is added.
        /// </summary>
        private void OnUpdateIndexDB(object sender, ElapsedEventArgs e)
        {
            logger.Info("> OnUpdateIndexDB");
            Stopwatch swAll = new Stopwatch();
            swAll.Start();

            Stopwatch sw = new Stopwatch();

            SQLiteConnection dbConnection = OpenIndexDB();
            // Raising events is switched off during the rescan so the scan's own file access does
            // not restart the timer; it is switched back on at the end even after errors. An index
            // that cannot be opened ends the rescan before, so file changes still start the next.
            Watcher.EnableRaisingEvents = false;

            // get the files in the index.db
            Dictionary<string, int> filesInDB = new Dictionary<string, int>();
            try
            {
                sw.Start();
                // GROUP BY file gives one row per file name. Min(length(start_time)) is the
                // shortest start-time text among that file's rows, e.g. rows of length 19 and 0
                // give 0, which marks the file as incomplete.
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT file, path, Min(length(start_time)) FROM measurements GROUP BY file", dbConnection))
                {
                    using (SQLiteDataReader db = cmd.ExecuteReader())
                    {
                        while (db.Read())
                        {
                            string file = db.GetString(0);
                            string path = db.IsDBNull(1) ? string.Empty : db.GetString(1);
                            // Root-folder files have an empty path, so their key is the bare name,
                            // e.g. "run.db"; files in a subfolder get keys such as "P1\run.db".
                            if (path != string.Empty)
                                file = path + Path.DirectorySeparatorChar + file;
                            filesInDB.Add(file, db.IsDBNull(1) ? 0 : db.GetInt32(2));
                        }
                    }
                }
                sw.Stop();
            }
            catch (Exception ex)
            {
                // If reading the index fails, filesInDB stays partial or empty, and every file
                // missing from it is indexed again below through the upsert.
                logger.Error(ex, "Exception:");
            }

            try
            {
                sw.Restart();
                // get files on disk
                string[] dbFiles = System.IO.Directory.GetFiles(DataServer.Config.MeasurementsPath, "*." + DataServer.Config.PostFixProcessedDataDB, System.IO.SearchOption.AllDirectories);
                HashSet<string> filesOnDisk = new HashSet<string>(dbFiles.Select(RelativeName));
                sw.Stop();

                // remove files from the db that are no longer on disk
                sw.Restart();
                // A ConcurrentBag because the parallel loop below adds to it from several threads;
                // filesInDB and filesOnDisk are only read there.
                var sqlDelete = new ConcurrentBag<string>();
                Parallel.ForEach(filesInDB, f =>
                {
                    // Keys are relative, so they are compared with the relative names of the files
                    // on disk.
                    if (!filesOnDisk.Contains(f.Key))
                    {
                        logger.Warn("{0} no longer exists, remove it from the index db", f.Key);

                        // Only the bare name is kept because the file column holds the name
                        // without its folder, which is stored in the path column.
                        sqlDelete.Add(Path.GetFileName(f.Key));
                    }
                });
                if (!sqlDelete.IsEmpty)
                {
                    using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM measurements WHERE file=@file;", dbConnection))
                    {
                        // One command is reused for every name, with only the parameter value
                        // changing between executions.
                        SQLiteParameter fileParam = cmd.Parameters.Add("@file", System.Data.DbType.String);
                        foreach (string name in sqlDelete)
                        {
                            fileParam.Value = name;
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                sw.Stop();

                // add files to the db
                sw.Restart();
                using (var tra = dbConnection.BeginTransaction())
                {
                    try
                    {
                        Parallel.ForEach(dbFiles, (db) =>
                        {
                            // The key relative to the folder matches the keys built from path and
                            // file above, e.g. "P1\run.db" for a file in the P1 subfolder.
                            string shortFileName = RelativeName(db);
                            // A file is indexed when it has no rows or when its shortest start
                            // time is 0 characters long; a file whose rows all have start times is
                            // skipped, even if its contents changed since.
                            bool fileNotInDB = !(filesInDB.ContainsKey(shortFileName) && filesInDB[shortFileName] > 0);
                            if (fileNotInDB)
                            {
                                AddMeasurement(db, shortFileName, dbConnection, tra);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, "Exception:");
                    }
                    finally
                    {
                        // Commit runs in finally, so rows written before a failure are kept even
                        // when the parallel loop throws; the catch above only logs.
                        tra.Commit();
                    }
                }
                sw.Stop();

                CloseDB(dbConnection);

            }
            catch (Exception ex)
            {
                logger.Error(ex, "Exception:");
            }
            swAll.Stop();

            Watcher.EnableRaisingEvents = true;
            logger.Info("< OnUpdateIndexDB took {0} ms", swAll.ElapsedMilliseconds);
        }

        /// <summary>
        /// Reads every measurement of one data file and upserts one index row per measurement into
        /// the caller's transaction. db is the full path that is opened; shortFileName is the name
        /// relative to the measurements folder and decides the stored file, path and project.
        /// Errors are logged and not rethrown, so one unreadable file does not end a rescan.
        /// </summary>
        private void AddMeasurement(string db, string shortFileName, SQLiteConnection dbConnection, SQLiteTransaction tra)
        {
            // Each data file gets its own connection, opened and closed inside this method and
            // separate from the index connection.
            SQLiteConnectionStringBuilder conn = new SQLiteConnectionStringBuilder
            {
                Version = 3,
                DataSource = db,
                SyncMode = SynchronizationModes.Normal,
                JournalMode = SQLiteJournalModeEnum.Truncate 
            };

            try
            {
                using (SQLiteConnection dbFileConnection = new SQLiteConnection(conn.ConnectionString))
                {
                    dbFileConnection.Open();
                    // Files without a measurement table, matched case-insensitively by
                    // ExistsTable, add no rows.
                    if (ExistsTable("measurement", dbFileConnection))
                    {
                        int nrMeasurements = GetNumberOfMeasurements(dbFileConnection);
                        int dbver = GetDatabaseVersion(dbFileConnection);
                        // Ids are taken as 1 through the row count, e.g. a count of 3 reads ids 1,
                        // 2 and 3.
                        for (int id = 1; id < nrMeasurements + 1; id++)
                        {
                            MeasurementData data;
                            // A measurement whose metadata query throws is skipped; the others
                            // still get rows.
                            if (GetMeasurementData(dbFileConnection, id, dbver, out data))
                            {
                                // The size is the length of the whole file on disk, so every
                                // measurement row of one file stores the same value.
                                data.filesize = new System.IO.FileInfo(db).Length;
                                // A new command per measurement joins the caller's transaction, so
                                // nothing written here is visible in the index until that
                                // transaction commits.
                                using (SQLiteCommand cmd = new SQLiteCommand(SqlCmd, dbConnection, tra))
                                {
                                    string op = data.op;
                                    string project = data.project;
                                    string file = shortFileName;
                                    // A relative name such as "A\B\x.db" (or "A/B/x.db") gives file
                                    // "x.db" and path and project "A\B" (joined with the system's
                                    // separator); the project stored in the file is only used for
                                    // files in the root folder.
                                    string[] tokens = shortFileName.Split('\\', '/');
                                    int Length = tokens.GetLength(0);
                                    string db_path = "";
                                    if (Length > 1)
                                    {
                                        file = tokens[Length - 1];
                                        project = string.Empty;
                                        for (int i = 0; i < Length - 1; i++)
                                        {
                                            if (project != string.Empty) project += Path.DirectorySeparatorChar;
                                            project += tokens[i];
                                        }
                                        db_path = project;
                                    }
                                    else
                                    {
                                        // For a file in the root folder the project stored in the
                                        // file is kept with its backslashes removed, e.g. "A\B"
                                        // becomes "AB".
                                        project = project.Replace("\\", "");
                                    }
                                
                                    cmd.Parameters.AddWithValue("@file", file);
                                    cmd.Parameters.AddWithValue("@path", db_path);
                                    cmd.Parameters.AddWithValue("@id", id);
                                    cmd.Parameters.AddWithValue("@serialnumber", data.serialnumber);
                                    cmd.Parameters.AddWithValue("@start_time", data.start_time);
                                    cmd.Parameters.AddWithValue("@end_time", data.end_time);
                                    cmd.Parameters.AddWithValue("@technique", data.technique);
                                    cmd.Parameters.AddWithValue("@method", data.method);
                                    cmd.Parameters.AddWithValue("@title", data.title);
                                    cmd.Parameters.AddWithValue("@project", project);
                                    cmd.Parameters.AddWithValue("@operator", op);
                                    cmd.Parameters.AddWithValue("@filesize", data.filesize);
                                    cmd.Parameters.AddWithValue("@device_alias", data.device_alias);
                                    cmd.Parameters.AddWithValue("@muxchannel", data.muxChannel);
                                    cmd.Parameters.AddWithValue("@wexchannels", data.wexChannels);
                                    cmd.Parameters.AddWithValue("@dbver", data.dbver);
                                    cmd.ExecuteNonQuery();                
                                }
                            }
                        }
                    }
                    dbFileConnection.Close();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Exception (file={0}):", shortFileName);
            }
        }

        /// <summary>
        /// The file's name relative to the measurements folder, e.g. "P1\run.db". Both paths are
        /// made full first: under Mono the paths of GetFiles and the watchers have '/' separators
        /// where MeasurementsPath has backslashes.
        /// </summary>
        private static string RelativeName(string path)
        {
            // Cuts the full measurements path off the front, so MeasurementsPath is expected to
            // end with a separator, e.g. "C:\data\" and "C:\data\P1\run.db" give "P1\run.db".
            return Path.GetFullPath(path).Substring(Path.GetFullPath(DataServer.Config.MeasurementsPath).Length);
        }

        /// <summary>
        /// Moves data files into subfolders named after their project. With RootOnly set, only
        /// files directly in the measurements folder are handled; otherwise files at every depth
        /// are. The transaction is committed in finally even if the parallel loop throws.
        /// </summary>
        public void UpdateFileStruct(bool RootOnly)
        {
            SQLiteConnection dbConnection = OpenIndexDB();

            SearchOption searchopts = SearchOption.TopDirectoryOnly;
            if (!RootOnly)
                searchopts = SearchOption.AllDirectories;
            string[] dbFiles = System.IO.Directory.GetFiles(DataServer.Config.MeasurementsPath, "*." + DataServer.Config.PostFixProcessedDataDB, searchopts);
            using (var tra = dbConnection.BeginTransaction())
            {
                try
                {
                    // Files are handled in parallel; UpdateFileStructFile catches its own errors,
                    // so one failing file does not stop the others.
                    Parallel.ForEach(dbFiles, (db) =>
                    {
                        string shortFileName = RelativeName(db);
                        UpdateFileStructFile(db, shortFileName, dbConnection, tra);
                    });
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "UpdateFileStruct Exception:");
                }
                finally
                {
                    tra.Commit();
                }
            }
            CloseDB(dbConnection);
        }

        /// <summary>
        /// Reads a file's project and moves the file into the measurements folder plus that
        /// project. The loop keeps the project of the last measurement that was read without an
        /// exception, so with several measurements the highest such id wins.
        /// </summary>
        private void UpdateFileStructFile(string db, string shortFileName, SQLiteConnection dbConnection, SQLiteTransaction tra)
        {
            logger.Info("> UpdateFileStructFile {0}", shortFileName);
            SQLiteConnectionStringBuilder conn = new SQLiteConnectionStringBuilder
            {
                Version = 3,
                DataSource = db,
                SyncMode = SynchronizationModes.Normal,
                JournalMode = SQLiteJournalModeEnum.Truncate
            };

            try
            {
                string Project = string.Empty;
                using (SQLiteConnection dbFileConnection = new SQLiteConnection(conn.ConnectionString))
                {
                    dbFileConnection.Open();
                    if (ExistsTable("measurement", dbFileConnection))
                    {
                        int nrMeasurements = GetNumberOfMeasurements(dbFileConnection);
                        int dbver = GetDatabaseVersion(dbFileConnection);
                        for (int id = 1; id < nrMeasurements + 1; id++)
                        {
                            MeasurementData data;
                            if (GetMeasurementData(dbFileConnection, id, dbver, out data))
                            {
                                Project = data.project;
                            }
                        }
                    }
                    dbFileConnection.Close();
                }
                // An empty project, or a file without a measurement table, leaves the file where
                // it is.
                if (Project != string.Empty)
                {
                    // Plain concatenation, so MeasurementsPath must end with a separator, e.g.
                    // "C:\data\" plus "P1" gives "C:\data\P1".
                    string NewFolder = DataServer.Config.MeasurementsPath + Project; // path string

                    // filename for copy
                    string NewFileName = NewFolder + Path.DirectorySeparatorChar + Path.GetFileName(db);
                    // A project such as "..\other" resolves outside the measurements folder and is
                    // refused, so a move can only go into a folder below it.
                    if (!IsInsideFolder(NewFileName, DataServer.Config.MeasurementsPath))
                    {
                        logger.Warn("Project {0} of file {1} lies outside the measurements folder, file not moved", Project, shortFileName);
                    }
                    else
                    {
                        Directory.CreateDirectory(NewFolder);
                        // File.Move throws when the target file already exists; the catch below
                        // logs it and the file stays where it was.
                        File.Move(db, NewFileName);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "UpdateFileStructFile Exception (file={0}):", shortFileName);
            }
            logger.Info("< UpdateFileStructFile");
        }

        /// <summary>
        /// True when path resolves to a location below folder. The appended separator stops a
        /// sibling with the same prefix from matching, e.g. "C:\data2\x" is not inside "C:\data".
        /// Case is ignored, and an empty folder means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            string fullPath = Path.GetFullPath(path);
            string baseFolder = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseFolder += Path.DirectorySeparatorChar;
            return fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns false both when the table is missing and when the query fails.
        /// </summary>
        static private bool ExistsTable(string table, SQLiteConnection connection)
        {
            bool ExistsTable = false;
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT name FROM sqlite_master WHERE type = 'table' AND upper(name) = upper(@table)", connection))
                {
                    cmd.Parameters.AddWithValue("@table", table);
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        ExistsTable = rdr.HasRows;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Exception in ExistsTable");
            }
            return ExistsTable;
        }

        /// <summary>
        /// Opens the index database, creating the folders, the file and the measurements table as
        /// needed, and rebuilds the table when its schema version is too old. The caller owns the
        /// open connection and releases it with CloseDB.
        /// </summary>
        private SQLiteConnection OpenIndexDB()
        {
            bool NewDB = false;
            CreateDirectories();
            if (!File.Exists(DataServer.Config.IDFindexDB))
            {
                SQLiteConnection.CreateFile(DataServer.Config.IDFindexDB);
                NewDB = true;
            }
            SQLiteConnectionStringBuilder conn = new SQLiteConnectionStringBuilder
            {
                Version = 3,
                DataSource = DataServer.Config.IDFindexDB,
                SyncMode = SynchronizationModes.Off,
                JournalMode = SQLiteJournalModeEnum.Truncate // journal set to truncate to prevent empty journal files
            };
            SQLiteConnection dbConnection = new SQLiteConnection(conn.ConnectionString);
            dbConnection.Open();

            // Check if the "measurements" table exists...
            try
            {
                bool TableExists = false;
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT name FROM sqlite_master WHERE type = 'table' AND name = 'measurements'", dbConnection))
                {
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        TableExists = rdr.HasRows;
                    }
                }
                // A file that exists but has no measurements table counts as new and gets the
                // schema below.
                NewDB |= !TableExists;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Exception in CheckTable looking for the measurements table in the index database");
            }

            if (NewDB == false)
            {
                int ver = 0;
                using (SQLiteCommand getver = new SQLiteCommand("PRAGMA user_version;", dbConnection))
                {
                    // user_version is the schema version written by the CREATE batch below,
                    // currently 5. Versions 0 to 3 and version 4 both lose the table, which is
                    // then recreated empty; the next rescan fills it again because every file
                    // counts as missing. Versions 5 and above are kept as they are.
                    ver = Convert.ToInt32(getver.ExecuteScalar());
                }

                // Upgrade DB if it contains the wrong schema
                if (ver <= 3)
                {
                    using (SQLiteCommand cmd = new SQLiteCommand("DROP TABLE measurements;", dbConnection))
                    {
                        logger.Info("Upgrading index DB to new version");
                        cmd.ExecuteNonQuery();
                        NewDB = true;
                    }
                }

                else if (ver <= 4)
                {
                    // Version 4 is treated the same way as versions 0 to 3.
                    using (SQLiteCommand cmd = new SQLiteCommand("DROP TABLE measurements;", dbConnection))
                    {
                        logger.Info("Upgrading index DB to new version");
                        cmd.ExecuteNonQuery();
                        NewDB = true;
                    }
                }
            }

            if (NewDB)
            {
                // Sets user_version to 5 and creates the table and its file index in one batch; IF
                // NOT EXISTS keeps it harmless when only the file was new. The primary key (file,
                // measurement_id) is the conflict target that SqlCmd's ON CONFLICT clause needs.
                using (SQLiteCommand cmd = new SQLiteCommand(@"PRAGMA user_version=5;
CREATE TABLE IF NOT EXISTS measurements (
file VARCHAR(255),
path VARCHAR(255),
measurement_id INTEGER,
serialnumber VARCHAR(255),
device_alias VARCHAR(255),
start_time VARCHAR(255),
end_time VARCHAR(255),
technique VARCHAR(255),
method VARCHAR(255),
title VARCHAR(255),
project VARCHAR(255),
operator VARCHAR(255),
filesize INTEGER,
muxchannel INTEGER,
wexchannels INTEGER,
dbver INTEGER,
PRIMARY KEY(file, measurement_id));
CREATE INDEX IF NOT EXISTS Idx_measurements_file ON measurements ( file );", dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }

            }
            return dbConnection;
        }

        /// <summary>
        /// Counterpart of OpenIndexDB: closes the connection and then disposes it.
        /// </summary>
        void CloseDB(SQLiteConnection dbConnection)
        {
            dbConnection.Close();
            dbConnection.Dispose();
        }

        /// <summary>
        /// Reads one measurement's row into data. ok becomes false only when an exception is
        /// thrown; an id with no row still returns true, with the fields left at their defaults.
        /// </summary>
        bool GetMeasurementData(SQLiteConnection db, int id, int dbver, out MeasurementData data)
        {
            bool ok = true;
            data = new MeasurementData();
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(GetMeasurementDataQuery(id, dbver), db))
                {
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        // DateTimes are turned into YYYY-MM-DD HH:MM:SS[.MMMMMMMMM string
                        if (rdr.Read())
                        {
                            data.start_time = rdr.GetString(0).Replace(".0000", "");
                            data.end_time = rdr.GetString(1).Replace(".0000", "");
                            data.technique = rdr.GetString(2);
                            data.method = rdr.GetString(3);
                            data.title = rdr.GetString(4);
                            data.project = rdr.GetString(5);
                            data.op = rdr.GetString(6);
                            // The first two characters of the serial number are dropped, e.g.
                            // "ABC123" becomes "C123".
                            data.serialnumber = rdr.GetString(7).Remove(0, 2);
                            // An empty alias falls back to the same shortened serial number.
                            data.device_alias = string.IsNullOrEmpty(rdr.GetString(8)) ? rdr.GetString(7).Remove(0, 2) : rdr.GetString(8);
                            // Both channel counts come from the query's last two columns, which
                            // are fixed at 0 for older database versions.
                            data.muxChannel = (short)rdr.GetInt32(9);
                            data.wexChannels = (short)rdr.GetInt32(10);
                            data.dbver = dbver;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ok = false;
                logger.Error(ex, "Exception db={0}:", db.FileName);
            }
            return ok;
        }

        /// <summary>
        /// Builds the metadata query for one id. Every variant returns the same eleven columns in
        /// the order GetMeasurementData reads them: start, end, technique, method, title, project,
        /// operator, serial number, device alias, muxchannel, wexchannels. Versions up to 5 return
        /// 0 for both counts, version 6 takes the largest muxchannel over the measurement's parts,
        /// and version 7 or later also the largest wexchannel.
        /// </summary>
        string GetMeasurementDataQuery(int id, int dbver)
        {
            // Previous databases contained a mix of the the metadata in the method tables and the actual
            // metadata tables. This meant that we had to take some data from the method and some from the metadata table
            if (dbver <= 5)
            {
                // The DeviceAlias row is joined without a measurement condition, so every
                // measurement of a file gets the file's single alias.
                return @"SELECT ifnull(a.start_time,''), ifnull(a.end_time,''), b.v, c.v, d.v, ifnull(e.v,''), ifnull(f.v,''), g.v, ifnull(h.value,''), 0 as muxchannel, 0 as wexchannels
FROM measurement a
LEFT OUTER JOIN method b ON a.measurement_id = b.measurement_id AND b.k = 'Technique'
LEFT OUTER JOIN method c ON a.measurement_id = c.measurement_id AND c.k = 'Method'
LEFT OUTER JOIN method d ON a.measurement_id = d.measurement_id AND d.k = 'Title'
LEFT OUTER JOIN method e ON a.measurement_id = e.measurement_id AND e.k = '_Project'
LEFT OUTER JOIN method f ON a.measurement_id = f.measurement_id AND f.k = '_Operator'
LEFT OUTER JOIN devicerecord g ON a.measurement_id = g.measurement_id AND g.k = 'SerialNumber'
LEFT OUTER JOIN metadata h ON h.key = 'DeviceAlias'
WHERE a.measurement_id = " + id;
            }

            // In database version 6 the metadata in the tables 'metadata' and 'measurementpart which where (probably accidentally) added in the 5th version. 
            // are moved to their rightful places.
            if (dbver < 7)
            {
                // Max collapses the join, which yields one row per measurement part, into a single
                // row per measurement.
                return @"SELECT ifnull(a.start_time,''), ifnull(a.end_time,''), b.v, c.v, d.v, ifnull(e.v,''), ifnull(f.v,''), g.v, ifnull(h.value,''), Max(ifnull(i.muxchannel,0)) as muxchannel, 0 as wexchannels
FROM measurement a
LEFT OUTER JOIN method b ON a.measurement_id = b.measurement_id AND b.k = 'Technique'
LEFT OUTER JOIN method c ON a.measurement_id = c.measurement_id AND c.k = 'Method'
LEFT OUTER JOIN method d ON a.measurement_id = d.measurement_id AND d.k = 'Title'
LEFT OUTER JOIN method e ON a.measurement_id = e.measurement_id AND e.k = '_Project'
LEFT OUTER JOIN method f ON a.measurement_id = f.measurement_id AND f.k = '_Operator'
LEFT OUTER JOIN devicerecord g ON a.measurement_id = g.measurement_id AND g.k = 'SerialNumber'
LEFT OUTER JOIN metadata h ON h.key = 'DeviceAlias'
LEFT OUTER JOIN measurementpart i ON a.measurement_id = i.measurement_id
WHERE a.measurement_id = " + id;
            }

            // New in version 7 (GarteniaSoft 3.2.2.1150). Added a wexchannel column.
            return @"SELECT ifnull(a.start_time,''), ifnull(a.end_time,''), b.v, c.v, d.v, ifnull(e.v,''), ifnull(f.v,''), g.v, ifnull(h.value,''), Max(ifnull(i.muxchannel,0)) as muxchannel, Max(ifnull(i.wexchannel,0)) as wexchannels
FROM measurement a
LEFT OUTER JOIN method b ON a.measurement_id = b.measurement_id AND b.k = 'Technique'
LEFT OUTER JOIN method c ON a.measurement_id = c.measurement_id AND c.k = 'Method'
LEFT OUTER JOIN method d ON a.measurement_id = d.measurement_id AND d.k = 'Title'
LEFT OUTER JOIN method e ON a.measurement_id = e.measurement_id AND e.k = '_Project'
LEFT OUTER JOIN method f ON a.measurement_id = f.measurement_id AND f.k = '_Operator'
LEFT OUTER JOIN devicerecord g ON a.measurement_id = g.measurement_id AND g.k = 'SerialNumber'
LEFT OUTER JOIN metadata h ON h.key = 'DeviceAlias'
LEFT OUTER JOIN measurementpart i ON a.measurement_id = i.measurement_id
WHERE a.measurement_id = " + id;
        }

        /// <summary>
        /// Returns 0 on error, so the id loops in AddMeasurement and UpdateFileStructFile then read
        /// nothing.
        /// </summary>
        int GetNumberOfMeasurements(SQLiteConnection db)
        {
            int nrMeasurements = 0;
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT count(*) FROM measurement", db))
                {
                    nrMeasurements = Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                nrMeasurements = 0;
                logger.Error(ex, "Exception db={0}:", db.FileName);
            }
            return nrMeasurements;
        }

        /// <summary>
        /// Reads DatabaseVersion from the file's metadata table. A missing row gives a null scalar,
        /// which Convert.ToInt32 turns into 0, and a query error sets 0 as well; both pick the
        /// oldest query branch, the same one as the default 5.
        /// </summary>
        int GetDatabaseVersion(SQLiteConnection db)
        {
            int dbver = 5; // assume version 5 by default.
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT value FROM metadata where UPPER(key) = UPPER('DatabaseVersion')", db))
                {
                    dbver = Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                dbver = 0;
                logger.Error(ex, "Exception db={0}:", db.FileName);
            }

            return dbver;
        }
    }


    /// <summary>
    /// One measurement's index row: filled by GetMeasurementData, given its filesize by
    /// AddMeasurement, and passed into the SqlCmd parameters.
    /// </summary>
    class MeasurementData
    {
        public string serialnumber;
        public string start_time;
        public string end_time;
        public string technique;
        public string method;
        public string title;
        public string project;
        public string op;
        public string device_alias;
        public long filesize;
        public short muxChannel;
        public short wexChannels;
        public int dbver;
    }   
}
