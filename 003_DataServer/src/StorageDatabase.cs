/*
 * Stores measurement data in SQLite files of four kinds and reads it back. Temporary and raw-data
 * files hold one measurement table that Write appends to. Between an RMETHOD packet and an EOM
 * packet, a 200 ms timer groups those inserts into transactions. A separate reader connection
 * walks that table by the row count kept in Position, one packet or one framed super packet at a
 * time. Processed-data files get their schema from an embedded script and are filled by the IDF
 * methods. In them, IDFStoreMethod, IDFStoreProgress and IDFStorePoint set the IDs that later rows
 * attach to, and CloseWriter commits, checkpoints and checks the file before closing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Timers;
using DataServer.DataReduction;
using NLog;
using Thrift.Transport;
using Thrift.Protocol;
using ThriftDataServer;

namespace DataServer
{
    /// <summary>
    /// Holds at most one writer and one reader connection to the file at Filepath. The read methods
    /// and Write return without effect while their connection is null, so OpenWriter or OpenReader
    /// must run first. The second constructor calls OpenWriter itself.
    /// </summary>
    class StorageDatabase : StorageBase, IStorageInterface
    {
        /// <summary>
        /// Version of the database structure written to processed data files
        /// </summary>
        private const int DbVersion = 9;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The kind chosen at construction fixes the folder used by Initialize, the file postfix,
        /// the schema built by CreateTables, which commands CloseWriter disposes, and whether
        /// Delete removes the file.
        /// </summary>
        internal enum StorageType : int
        {
            Temporary = 0,
            RawData = 1,
            BatchIndex = 2,
            ProcessedData = 3
        }

        /// <summary>
        /// Reader and writer use separate connections to the same file; the writer runs in WAL
        /// journal mode, so the reader can see committed rows while writing goes on.
        /// </summary>
        private SQLiteConnection dbConnectionReader;
        private SQLiteConnection dbConnectionWriter;
        /// <summary>
        /// Number of measurement rows already handed out by the reader. Reads select rows by rowid
        /// relative to this count, so it doubles as the last rowid read and assumes rowids run 1,
        /// 2, 3 without gaps. OpenReader(true) and ResetReader set it back to 0.
        /// </summary>
        private long Position;

        /// <summary>
        /// Stamped from the clock at construction as yyyy-MM-dd and HH-mm-ss-fff, used in generated
        /// file names and written as metadata by OpenWriter. For an instance built on an existing
        /// file they hold the time the instance was made, not when the file was.
        /// </summary>
        private readonly String CreationDate;
        private readonly String CreationTime;

        private SQLiteCommand ReadMeasurementCountCommand;
        private SQLiteCommand ReadMeasurementCommand;
        private SQLiteParameter PositionParameter { get; set; }
        /// <summary>
        /// Prepared by CreateTables only for non-processed files; Write binds IdParameter,
        /// RawParameter and DataParameter and executes it once per packet.
        /// </summary>
        private SQLiteCommand InsertMeasurementCommand;
        private SQLiteParameter IdParameter { get; set; }
        private SQLiteParameter RawParameter { get; set; }
        private SQLiteParameter DataParameter { get; set; }

        /// <summary>
        /// Commands for processed-data files, prepared once in IDFCreateTables on the writer
        /// connection. Store methods only set parameter values and execute, and CloseWriter
        /// disposes them when the file is a ProcessedData file.
        /// </summary>
        private SQLiteCommand InsertMeasurementPartCommand;
        private SQLiteCommand UpdateMeasurementPartCommand;
        private SQLiteCommand InsertPointCommand;
        private SQLiteCommand InsertPointSmallCommand;
        private SQLiteCommand PurgePointSmallCommand;
        private SQLiteCommand UpdatePointSmallCommand;
        private SQLiteCommand InsertPointDataCommand;
        private SQLiteCommand InsertPointFraCommand;
        private SQLiteCommand InsertPreCommand;
        private SQLiteCommand InsertOcpCommand;
        private SQLiteCommand UpdateOcpCommand;
        private SQLiteCommand InsertAnalogCommand;

        /// <summary>
        /// Each property keeps one parameter of a prepared command so store calls set Value without
        /// rebuilding SQL. The Up and Purge variants belong to the update and delete commands; they
        /// share parameter names with the insert ones but are distinct objects and must be set
        /// separately.
        /// </summary>
        private SQLiteParameter ParameterPointPartID { get; set; }
        private SQLiteParameter ParameterPointT { get; set; }
        private SQLiteParameter ParameterPointX { get; set; }
        private SQLiteParameter ParameterPointY { get; set; }
        private SQLiteParameter ParameterPointZ { get; set; }
        private SQLiteParameter ParameterPointQ { get; set; }
        private SQLiteParameter ParameterPointStatus { get; set; }

        private SQLiteParameter ParameterPointDataPointID { get; set; }
        private SQLiteParameter ParameterPointDataI { get; set; }
        private SQLiteParameter ParameterPointDataE { get; set; }

        private SQLiteParameter ParameterPointFraPointID { get; set; }
        private SQLiteParameter ParameterPointFraF { get; set; }
        private SQLiteParameter ParameterPointFraCr { get; set; }
        private SQLiteParameter ParameterPointFraDeviceStatus { get; set; }
        private SQLiteParameter ParameterPointFraGainX { get; set; }
        private SQLiteParameter ParameterPointFraGainY { get; set; }
        private SQLiteParameter ParameterPointFraConfig2 { get; set; }
        private SQLiteParameter ParameterPointFraLastEdc { get; set; }
        private SQLiteParameter ParameterPointFraLastIdc { get; set; }
        private SQLiteParameter ParameterPointFraOcp { get; set; }
        private SQLiteParameter ParameterPointFraDate1 { get; set; }
        private SQLiteParameter ParameterPointFraDate2 { get; set; }
        private SQLiteParameter ParameterPointFraBcr { get; set; }
        private SQLiteParameter ParameterPointFraZ1 { get; set; }
        private SQLiteParameter ParameterPointFraZ2 { get; set; }
        private SQLiteParameter ParameterPointFraF15 { get; set; }
        private SQLiteParameter ParameterPointFraF16 { get; set; }
        private SQLiteParameter ParameterPointFraCosX { get; set; }
        private SQLiteParameter ParameterPointFraSinX { get; set; }
        private SQLiteParameter ParameterPointFraCosY { get; set; }
        private SQLiteParameter ParameterPointFraSinY { get; set; }
        private SQLiteParameter ParameterPointFraDuration { get; set; }
        private SQLiteParameter ParameterPointFraF22 { get; set; }
        private SQLiteParameter ParameterPointFraF23 { get; set; }
        private SQLiteParameter ParameterPointFraCos3x { get; set; }
        private SQLiteParameter ParameterPointFraSin3x { get; set; }
        private SQLiteParameter ParameterPointFraCos3y { get; set; }
        private SQLiteParameter ParameterPointFraSin3y { get; set; }
        private SQLiteParameter ParameterPointFraData1 { get; set; }
        private SQLiteParameter ParameterPointFraData2 { get; set; }
        private SQLiteParameter ParameterPointFraFraQuality { get; set; }
        private SQLiteParameter ParameterPointFraOhr { get; set; }
        private SQLiteParameter ParameterPointFraDummy { get; set; }

        private SQLiteParameter ParameterPointSmallPointID { get; set; }
        private SQLiteParameter ParameterPointSmallPurgePointID { get; set; }
        private SQLiteParameter ParameterPointSmallPurgeMeasurementID { get; set; }
        private SQLiteParameter ParameterPointSmallUpdatePointID { get; set; }
        private SQLiteParameter ParameterPointSmallMeasurementID { get; set; }
        private SQLiteParameter ParameterPointSmallReason { get; set; }
        private SQLiteParameter ParameterPointSmallUpdateReason { get; set; }

        private SQLiteParameter ParameterPreMeasurementID { get; set; }
        private SQLiteParameter ParameterPreMeasurementPartID { get; set; }
        private SQLiteParameter ParameterPreT { get; set; }
        private SQLiteParameter ParameterPreY { get; set; }
        private SQLiteParameter ParameterPreZ { get; set; }

        private SQLiteParameter ParameterOcpMeasurementID { get; set; }
        private SQLiteParameter ParameterOcpT { get; set; }
        private SQLiteParameter ParameterOcpE { get; set; }
        private SQLiteParameter ParameterOcpUpT { get; set; }
        private SQLiteParameter ParameterOcpUpE { get; set; }

        private SQLiteParameter ParameterAnalogPointID { get; set; }
        private SQLiteParameter ParameterAnalogChannel { get; set; }
        private SQLiteParameter ParameterAnalogE { get; set; }

        private SQLiteParameter ParameterPartMeasurementID { get; set; }
        private SQLiteParameter ParameterPartLevel { get; set; }
        private SQLiteParameter ParameterPartCycle { get; set; }
        private SQLiteParameter ParameterPartTStep { get; set; }
        private SQLiteParameter ParameterPartSeqIndex { get; set; }
        private SQLiteParameter ParameterPartSeqDepth { get; set; }
        private SQLiteParameter ParameterPartUserCycle { get; set; }
        private SQLiteParameter ParameterPartMuxChannel { get; set; }
        private SQLiteParameter ParameterPartWEXChannel { get; set; }
        private SQLiteParameter ParameterPartMeasValue { get; set; }

        private SQLiteParameter ParameterPartUpMeasurementPartID { get; set; }
        private SQLiteParameter ParameterPartUpLevel { get; set; }
        private SQLiteParameter ParameterPartUpCycle { get; set; }
        private SQLiteParameter ParameterPartUpTStep { get; set; }
        private SQLiteParameter ParameterPartUpSeqIndex { get; set; }
        private SQLiteParameter ParameterPartUpSeqDepth { get; set; }
        private SQLiteParameter ParameterPartUpUserCycle { get; set; }
        private SQLiteParameter ParameterPartUpMuxChannel { get; set; }
        private SQLiteParameter ParameterPartUpWEXChannel { get; set; }
        private SQLiteParameter ParameterPartUpMeasValue { get; set; }

        /// <summary>
        /// Transaction currently open on the writer connection, if any. TransactionStarted mirrors
        /// it and is read and changed only under TransactionLock by BeginTransaction and
        /// EndTransaction.
        /// </summary>
        private SQLiteTransaction Transaction;
        /// <summary>
        /// Fires every 200 ms once started; each tick commits the open transaction and begins a new
        /// one, so inserts made through Write while it runs are committed in batches.
        /// </summary>
        private Timer TransactionTimer;
        /// <summary>
        /// Serializes Write against the timer's commit and begin calls, which System.Timers.Timer
        /// raises on a thread-pool thread.
        /// </summary>
        private readonly Object TransactionLock = new Object();
        private bool TransactionStarted;
        /// <summary>
        /// Size limit, in bytes of queued output, at which ReadSuperPacket stops adding rows.
        /// Starts at 2000 and is passed by reference to InitSuperPackets in Initialize, which may
        /// change it.
        /// </summary>
        private int MaximumSuperPacketSize = 2000;

        /// <summary>
        /// IsPartOfBatch adds _Batch to generated names, suppresses the measurement appendix and
        /// keeps Delete from removing the file.
        /// </summary>
        private readonly bool IsPartOfBatch;
        private readonly StorageType Type;

        /// <summary>
        /// Rowid of the measurement row made by the latest IDFStoreMethod, 0 until then. Used as
        /// the measurement key for method, part, pretreatment, ocp and point_small rows and for the
        /// start and end time updates.
        /// </summary>
        private int MeasurementID;
        /// <summary>
        /// Rowid of the latest measurementpart inserted by IDFStoreProgress, starting at 1.
        /// MeasurementPartIDNew is set when a new measurement row gets a rowid other than 1 and is
        /// cleared by the next part insert; GetMeasurementPartID uses both to predict the part that
        /// pretreatment rows belong to.
        /// </summary>
        private int MeasurementPartID;
        private bool MeasurementPartIDNew;
        /// <summary>
        /// EachFreqEnabled comes from the method's Pretreat each freq parameter; EachFreqFirst is
        /// set by IDFStoreMethod when that parameter is present and cleared when the first part of
        /// the measurement is inserted.
        /// </summary>
        private bool EachFreqEnabled;
        private bool EachFreqFirst;
        /// <summary>
        /// Rowid of the last point inserted by IDFStorePoint. FRA, LSV, analog and data-reduction
        /// rows written afterwards attach to it, so IDFStorePoint has to run before them for each
        /// point; if it fails, they attach to the previous point.
        /// </summary>
        private int PointID;

        /// <summary>
        /// Constructs an instance for an existing file
        /// </summary>
        public StorageDatabase(string filename, bool partOfBatch = false)
        {
            // The first matching suffix wins, checked in the order raw data, temporary, processed
            // data, batch index; if one configured postfix ended with another, the earlier check
            // would take it.
            if (filename.EndsWith(Config.PostFixRawDataDB))
            {
                Type = StorageType.RawData;
            }
            else if (filename.EndsWith(Config.PostFixTempDB))
            {
                Type = StorageType.Temporary;
            }
            else if (filename.EndsWith(Config.PostFixProcessedDataDB))
            {
                Type = StorageType.ProcessedData;
            }
            else if (filename.EndsWith(Config.PostFixBatchIndexDB))
            {
                Type = StorageType.BatchIndex;
            }
            else
            {
                // An unknown suffix is logged and treated as raw data, so the file is looked for
                // under the active measurements folder and Delete may remove it.
                logger.Error("Unknown file extension!");
                Type = StorageType.RawData;
            }

            IsPartOfBatch = partOfBatch;
            DateTime now = DateTime.Now;
            CreationDate = now.ToString("yyyy-MM-dd");
            CreationTime = now.ToString("HH-mm-ss-fff");

            // Only sets paths, counters and the timer; neither connection is opened here, so the
            // caller has to call OpenReader or OpenWriter itself.
            Initialize(filename);
        }

        /// <summary>
        /// Constructs a new instance
        /// </summary>
        public StorageDatabase(String SerialNumber, StorageType type, bool partOfBatch)
        {
            // Builds a new file name from the serial number and the current time, then creates and
            // opens the file for writing.
            Type = type;
            IsPartOfBatch = partOfBatch;
            DateTime now = DateTime.Now;
            CreationDate = now.ToString("yyyy-MM-dd");
            CreationTime = now.ToString("HH-mm-ss-fff");

            String B = "";
            if (IsPartOfBatch)
            {
                B = "_Batch";
            }

            String prefix = Config.MeasurementFilePrefix;
            String postfix = Config.PostFixDatabase;
            String appendix = String.Empty;

            switch (Type)
            {
                case StorageType.Temporary:
                    postfix = Config.PostFixTempDB;
                    break;
                case StorageType.RawData:
                    postfix = Config.PostFixRawDataDB;
                    // Only a raw-data file outside a batch gets the configured measurement
                    // appendix, and only when that setting is non-empty.
                    if (!partOfBatch && Config.MeasurementAppendix != String.Empty)
                    {
                        appendix = "_" + Config.MeasurementAppendix;
                    }
                    break;
                case StorageType.BatchIndex:
                    postfix = Config.PostFixBatchIndexDB;
                    break;
                case StorageType.ProcessedData:
                    postfix = Config.PostFixProcessedDataDB;
                    break;
            }

            // The name is prefix, optional _Batch, serial, date, time, optional _appendix, a dot
            // and the kind's postfix. For a raw-data file outside a batch with serial S and
            // appendix A this gives prefix_S_date_time_A.postfix, which the first constructor
            // later recognises by its postfix.
            Filename = String.Format("{0}{1}_{2}_{3}_{4}{5}.{6}", prefix, B, SerialNumber, CreationDate, CreationTime, appendix, postfix);
            Initialize(Filename);
            // Opening the writer here creates the file and its tables at once; a failure is logged
            // inside OpenWriter and not rethrown.
            OpenWriter();
        }

        public void OpenWriter()
        {
            try
            {
                // CreateFile makes an empty file; when the file exists, the writer reuses it and
                // CREATE TABLE IF NOT EXISTS in CreateTables keeps its tables and rows.
                if (!File.Exists(Filepath))
                {
                    SQLiteConnection.CreateFile(Filepath);
                }

                // WAL journal mode lets the reader connection read while this one writes, and
                // Normal synchronization syncs less often than Full. The 1024-byte page size takes
                // effect only for a new, empty database.
                SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder
                {
                    Version = 3,
                    SyncMode = SynchronizationModes.Normal,
                    JournalMode = SQLiteJournalModeEnum.Wal,
                    DataSource = Filepath,
                    PageSize = 1024
                };
                dbConnectionWriter = new SQLiteConnection(builder.ConnectionString);
                dbConnectionWriter.Open();

                // Processed files are marked not-content-indexed so the Windows indexing service
                // skips them; other kinds keep their attributes.
                if (Type == StorageType.ProcessedData)
                {
                    FileAttributes attributes = File.GetAttributes(Filepath);
                    attributes |= FileAttributes.NotContentIndexed;
                    File.SetAttributes(Filepath, attributes);
                }

                // Tables must exist before metadata is inserted. Because metadata has no unique
                // key, opening a writer on an existing file appends another set of these four rows
                // rather than replacing them.
                CreateTables();
                InsertMetadata("SoftwareVersion", Assembly.GetExecutingAssembly().GetName().Version.ToString());
                if (Type == StorageType.ProcessedData)
                {
                    InsertMetadata("DatabaseVersion", DbVersion.ToString());
                }
                else
                {
                    InsertMetadata("DatabaseVersion", "1");
                }
                InsertMetadata("CreationDate", CreationDate);
                InsertMetadata("CreationTime", CreationTime);
            }
            catch (Exception e)
            {
                // Any failure here is only logged and the caller gets no signal; Write checks
                // dbConnectionWriter for null before using it.
                logger.Fatal(e, "Exception while opening writer");
            }
        }

        public void OpenReader(bool reset = true)
        {
            try
            {
                // The reader connection uses default journal and sync settings; WAL mode is stored
                // in the file itself by the writer.
                SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder
                {
                    Version = 3,
                    DataSource = Filepath
                };
                dbConnectionReader = new SQLiteConnection(builder.ConnectionString);
                dbConnectionReader.Open();

                // Passing false keeps Position, so a reopened reader continues after the rows
                // already read.
                if (reset)
                {
                    Position = 0;
                }

                ReadMeasurementCountCommand = new SQLiteCommand("SELECT max(rowid) FROM measurement", dbConnectionReader);
                // Each execution returns up to 200 rows after @position with id, the length of
                // data (0 for NULL through ifnull), data, the length of raw and raw, in that
                // column order, which ReadSuperPacket reads by index.
                ReadMeasurementCommand = new SQLiteCommand("SELECT id, ifnull(length(data), 0), data, ifnull(length(raw), 0), raw FROM measurement WHERE rowid > @position LIMIT 200", dbConnectionReader);
                PositionParameter = ReadMeasurementCommand.CreateParameter();
                PositionParameter.DbType = DbType.Int64;
                PositionParameter.ParameterName = "@position";
                ReadMeasurementCommand.Parameters.Add(PositionParameter);
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception while opening reader");
            }
        }

        public void Delete()
        {
            // Both connections are closed first so the file is no longer held open when it is
            // removed.
            CloseWriter();
            CloseReader();
            if (!IsPartOfBatch)
            {
                // Only standalone temporary and raw-data files are deleted; processed data, batch
                // index files and any file of a batch stay on disk.
                if (Type == StorageType.Temporary || Type == StorageType.RawData)
                {
                    Utils.Delete(Filepath);
                }
            }
        }

        public void CloseWriter()
        {
            if (dbConnectionWriter != null)
            {
                // Stopping the timer commits the open transaction, so the checkpoint that follows
                // includes the last batch of writes.
                StopTransactionTimer();
                // A FULL checkpoint copies the WAL into the main database file before closing;
                // quick_check then logs any damage it finds without stopping the close.
                WalCheckpoint(ref dbConnectionWriter);
                IntegrityCheck(ref dbConnectionWriter);

                // Commands are disposed according to the file's kind; the null-conditional calls
                // skip any that were never prepared.
                InsertMeasurementCommand?.Dispose();
                if (Type == StorageType.ProcessedData)
                {
                    InsertMeasurementPartCommand?.Dispose();
                    UpdateMeasurementPartCommand?.Dispose();
                    InsertPointCommand?.Dispose();
                    InsertPointDataCommand?.Dispose();
                    InsertPointFraCommand?.Dispose();
                    InsertPreCommand?.Dispose();
                    InsertOcpCommand?.Dispose();
                    UpdateOcpCommand?.Dispose();
                    InsertAnalogCommand?.Dispose();
                    InsertPointSmallCommand?.Dispose();
                    PurgePointSmallCommand?.Dispose();
                    UpdatePointSmallCommand?.Dispose();
                }

                dbConnectionWriter.Close();
                dbConnectionWriter.Dispose();
                dbConnectionWriter = null;
            }
            // Runs even when no writer was open. Forcing a collection and waiting for finalizers
            // lets SQLite objects that were not disposed release their file handles before Delete
            // removes the file.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        public void CloseReader()
        {
            if (dbConnectionReader != null)
            {
                // A second call does nothing, since the commands are disposed only inside the null
                // check on the connection.
                dbConnectionReader.Close();
                dbConnectionReader.Dispose();
                dbConnectionReader = null;
                ReadMeasurementCountCommand.Dispose();
                ReadMeasurementCommand.Dispose();
            }
        }

        public void ReadPacket(ref Packet packet)
        {
            if (dbConnectionReader != null)
            {
                try
                {
                    // Reads the single row whose rowid is Position + 1 and only its raw column.
                    // Example: with Position 4 it reads rowid 5 and, if found, Position becomes 5;
                    // when no such row exists nothing changes and the packet keeps its previous
                    // contents.
                    using (SQLiteCommand readCommand = new SQLiteCommand("SELECT id, ifnull(length(raw), 0), raw FROM measurement WHERE rowid == @position", dbConnectionReader))
                    {
                        readCommand.Parameters.Add("@position", DbType.Int64).Value = Position + 1;
                        using (SQLiteDataReader reader = readCommand.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                packet.Id = reader.GetInt32(0);
                                int length = reader.GetInt32(1);
                                // A NULL raw value gives length 0, so packet.Data becomes an empty
                                // array instead of null.
                                packet.Data = new byte[length];
                                if (length > 0)
                                {
                                    reader.GetBytes(2, 0, packet.Data, 0, packet.Data.Length);
                                }
                                Position++;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e, "Exception while reading packet");
                }
            }
        }

        public void ReadSuperPacket(ref Packet p)
        {
            if (dbConnectionReader != null)
            {
                try
                {
                    // Each row is framed as its id, the data length, the data bytes, the raw
                    // length and the raw bytes, the numbers going into 4-byte fields filled by
                    // EncodeFrameSize. Example: id 7, 10 data bytes and no raw gives 4 + 4 + 10 +
                    // 4 = 22 bytes.
                    ByteQueue queue = new ByteQueue(4096);
                    // Rows after Position are requested; because Position advances once per row
                    // queued, rows left unread after an early stop are picked up by the next call.
                    PositionParameter.Value = Position;
                    using (SQLiteDataReader reader = ReadMeasurementCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            byte[] buffer = new byte[4];
                            EncodeFrameSize(reader.GetInt32(0), buffer);
                            queue.Enqueue(buffer, 0, buffer.Length);

                            int length = reader.GetInt32(1);
                            EncodeFrameSize(length, buffer);
                            queue.Enqueue(buffer, 0, buffer.Length);
                            if (length > 0)
                            {
                                buffer = new byte[length];
                                reader.GetBytes(2, 0, buffer, 0, buffer.Length);
                                queue.Enqueue(buffer, 0, buffer.Length);
                            }

                            // buffer may now point at the data array, so a fresh 4-byte array is
                            // made for the raw length field.
                            buffer = new byte[4];
                            length = reader.GetInt32(3);
                            EncodeFrameSize(length, buffer);
                            queue.Enqueue(buffer, 0, buffer.Length);
                            if (length > 0)
                            {
                                buffer = new byte[length];
                                reader.GetBytes(4, 0, buffer, 0, buffer.Length);
                                queue.Enqueue(buffer, 0, buffer.Length);
                            }

                            Position++;
                            // The limit is checked after a whole row is queued, so the result can
                            // exceed MaximumSuperPacketSize by up to one row; with the query's row
                            // limit, a call returns at most 200 rows.
                            if (queue.Length >= MaximumSuperPacketSize)
                            {
                                break;
                            }
                        }
                    }
                    // The combined packet carries Id 0 and the whole queue as Data; when no rows
                    // follow Position, Data is an empty array. After an exception the packet is
                    // left as it was.
                    p.Id = 0;
                    p.Data = new byte[queue.Length];
                    queue.Dequeue(p.Data, 0, queue.Length);
                }
                catch (Exception e)
                {
                    logger.Error(e, "Exception while reading packet list");
                }
                finally
                {
                    // Reset runs in finally so the prepared command is ready to be rebound and
                    // executed by the next call even after an exception.
                    ReadMeasurementCommand.Reset();
                }
            }
        }

        public void Write(ref Packet rawPacket, byte[] processedData)
        {
            if (dbConnectionWriter != null)
            {
                // The insert runs under TransactionLock so it cannot interleave with the timer
                // committing or starting a transaction on the same connection. SQLite transactions
                // belong to the connection, so the insert joins whichever one is open.
                lock (TransactionLock)
                {
                    IdParameter.Value = rawPacket.Id;
                    RawParameter.Value = rawPacket.Data;
                    DataParameter.Value = processedData;
                    try
                    {
                        InsertMeasurementCommand.ExecuteNonQuery();
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Exception in Write:");
                        // Logs which inputs were null so a missing packet body can be told from a
                        // missing processed blob; the packet is then not stored.
                        logger.Error("rawpacket null={0} id={1} rawdata null={2} processed null={3}", rawPacket == null, rawPacket?.Id, rawPacket?.Data == null, processedData == null);
                    }
                }

                // The packet is stored before the timer changes. An RMETHOD packet starts the 200
                // ms commit timer and an EOM packet stops it and commits, so inserts between them
                // are grouped into transactions; other ids leave the timer as it is.
                if (rawPacket.Id == (int)PacketID.RMETHOD)
                {
                    StartTransactionTimer();
                }
                else if (rawPacket.Id == (int)PacketID.EOM)
                {
                    StopTransactionTimer();
                }
            }
        }

        public void ResetReader()
        {
            // Only rewinds Position; the reader connection and its prepared commands stay as they
            // are.
            Position = 0;
        }

        public bool AddInfoNew(string InfoStr)
        {
            // Stores InfoStr in both the data and raw columns of a measurement row under a fixed
            // id through the writer connection. Exceptions reach the caller, and the result is
            // true whenever the method returns.
            InsertMetadata_(21841.ToString(), InfoStr);
            return true;
        }

        public long GetAvailableBytes()
        {
            long available = 0;
            if (dbConnectionReader != null)
            {
                try
                {
                    // Returns a row count, the rows not yet read, as max(rowid) minus Position.
                    // Example: max rowid 150 with Position 120 gives 30; an empty table (NULL), a
                    // closed reader or an error gives 0.
                    object count = ReadMeasurementCountCommand.ExecuteScalar();
                    if (count != null && DBNull.Value != count)
                    {
                        available = Convert.ToInt64(count) - Position;
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e, "Exception in GetAvailableBytes():");
                }
            }
            return available;
        }

        public bool End(bool CheckWriter = true)
        {
            bool end = false;
            // While the writer is open and CheckWriter is true, the result is false because more
            // rows may still arrive. Otherwise a closed reader counts as the end, and an open one
            // is at the end when Position equals max(rowid). An empty table yields NULL and leaves
            // the result false.
            if (!CheckWriter || dbConnectionWriter == null)
            {
                if (dbConnectionReader == null)
                {
                    end = true;
                }
                else
                {
                    try
                    {
                        object count = ReadMeasurementCountCommand.ExecuteScalar();
                        if (count != null && DBNull.Value != count)
                        {
                            end = Convert.ToInt64(count) == Position;
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Exception in End():");
                    }
                }
            }
            return end;
        }

        public long GetNumberOfRows()
        {
            long rows = 0;
            try
            {
                // Needs OpenReader to have prepared the count command; otherwise the call fails
                // inside the try and 0 is returned. The count is max(rowid), the same figure End
                // compares with Position.
                object count = ReadMeasurementCountCommand.ExecuteScalar();
                if (count != null && DBNull.Value != count)
                {
                    rows = Convert.ToInt64(count);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in GetNumberOfRows");
            }
            return rows;
        }

        public bool HasEndOfMeasurement()
        {
            bool hasEnd = true;
            // Looks for any row whose id is the constant 65535 and returns whether one exists. It
            // uses the reader connection without a null check or try, so it needs an open reader
            // and passes exceptions to the caller.
            using (SQLiteCommand endCommand = new SQLiteCommand("SELECT id FROM measurement WHERE id == 65535", dbConnectionReader))
            {
                using (SQLiteDataReader reader = endCommand.ExecuteReader())
                {
                    if (!reader.HasRows)
                    {
                        hasEnd = false;
                    }
                }
            }
            return hasEnd;
        }

        internal void BeginTransaction()
        {
            lock (TransactionLock)
            {
                // Does nothing when a transaction is already open, so repeated calls do not nest.
                // A failure is logged and leaves TransactionStarted false, so the next timer tick
                // tries again.
                if (!TransactionStarted)
                {
                    try
                    {
                        Transaction = dbConnectionWriter.BeginTransaction();
                        TransactionStarted = true;
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "BeginTransaction failed");
                        TransactionStarted = false;
                    }
                }
            }
        }

        internal void EndTransaction()
        {
            lock (TransactionLock)
            {
                if (TransactionStarted)
                {
                    try
                    {
                        // Commit and dispose run only when a transaction was started. On failure
                        // the flag is cleared anyway so BeginTransaction can start a new one, and
                        // Transaction keeps the failed object until that call replaces it.
                        Transaction?.Commit();
                        Transaction?.Dispose();
                        Transaction = null;
                        TransactionStarted = false;
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "EndTransaction failed");
                        TransactionStarted = false;
                    }
                }
            }
        }

        internal void IDFStoreBatchMethod(BatchMethod batchMethod)
        {
            try
            {
                // Writes the batch method as key/value rows in one transaction: first its own
                // properties, then for each line a Line[n] row followed by its Properties[n] rows.
                // An exception skips Commit, and disposing the transaction rolls the partial rows
                // back.
                using (SQLiteTransaction tra = dbConnectionWriter.BeginTransaction())
                {
                    foreach (KeyValuePair<string, string> property in batchMethod.Properties)
                    {
                        using (SQLiteCommand batchCommand = new SQLiteCommand("INSERT INTO batchmethod (k, v) VALUES (@k, @v)", dbConnectionWriter, tra))
                        {
                            batchCommand.Parameters.Add("@k", DbType.String).Value = property.Key;
                            batchCommand.Parameters.Add("@v", DbType.String).Value = property.Value;
                            batchCommand.ExecuteNonQuery();
                            batchCommand.Parameters.Clear();
                        }
                    }

                    // Line numbers start at 1 and count every line, active or not. Example: a
                    // second line with action Measure, inactive, and property Cycles=3 gives
                    // (Line[2], Measure (disabled)) and (Properties[2], Cycles=3).
                    int lineNumber = 1;
                    foreach (BatchLine line in batchMethod.Lines)
                    {
                        string state = line.LineActive ? "enabled" : "disabled";
                        using (SQLiteCommand batchCommand = new SQLiteCommand("INSERT INTO batchmethod (k, v) VALUES (@k, @v)", dbConnectionWriter, tra))
                        {
                            batchCommand.Parameters.Add("@k", DbType.String).Value = String.Format("Line[{0}]", lineNumber);
                            batchCommand.Parameters.Add("@v", DbType.String).Value = String.Format("{0} ({1})", line.Action, state);
                            batchCommand.ExecuteNonQuery();
                            batchCommand.Parameters.Clear();
                        }
                        foreach (KeyValuePair<string, string> property in line.Properties)
                        {
                            using (SQLiteCommand batchCommand = new SQLiteCommand("INSERT INTO batchmethod (k, v) VALUES (@k, @v)", dbConnectionWriter, tra))
                            {
                                batchCommand.Parameters.Add("@k", DbType.String).Value = String.Format("Properties[{0}]", lineNumber);
                                batchCommand.Parameters.Add("@v", DbType.String).Value = property.Key + "=" + property.Value;
                                batchCommand.ExecuteNonQuery();
                                batchCommand.Parameters.Clear();
                            }
                        }
                        lineNumber++;
                    }
                    tra.Commit();
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in IDFStoreBatchMethod");
            }
        }

        internal void IDFStoreBatchProgress(string message)
        {
            try
            {
                // Appends one progress line as its own statement on the writer connection; it
                // joins the timer's transaction if one is open, otherwise SQLite commits it at
                // once.
                using (SQLiteCommand progressCommand = new SQLiteCommand("INSERT INTO batchprogress (line) VALUES (@line)", dbConnectionWriter))
                {
                    progressCommand.Parameters.Add("@line", DbType.String).Value = message;
                    progressCommand.ExecuteNonQuery();
                    progressCommand.Parameters.Clear();
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in IDFStoreBatchProgress");
            }
        }

        internal void IDFStoreBatchCom(Packet p)
        {
            using (SQLiteCommand packetCommand = new SQLiteCommand("INSERT INTO batchpackets (id, data) VALUES (@id, @data)", dbConnectionWriter))
            {
                // Stores the packet body under the fixed id 16977 rather than the packet's own Id.
                // Unlike IDFStoreBatchProgress, exceptions are not caught here and reach the
                // caller.
                packetCommand.Parameters.Add("@id", DbType.Int32).Value = 16977;
                packetCommand.Parameters.Add("@data", DbType.Binary).Value = p.Data;
                packetCommand.ExecuteNonQuery();
                packetCommand.Parameters.Clear();
            }
        }

        internal void IDFStoreBatchPacket(Packet p)
        {
            using (SQLiteCommand packetCommand = new SQLiteCommand("INSERT INTO batchpackets (id, data) VALUES (@id, @data)", dbConnectionWriter))
            {
                // Keeps the packet's own id and body; exceptions pass to the caller.
                packetCommand.Parameters.Add("@id", DbType.Int32).Value = p.Id;
                packetCommand.Parameters.Add("@data", DbType.Binary).Value = p.Data;
                packetCommand.ExecuteNonQuery();
                packetCommand.Parameters.Clear();
            }
        }

        internal int IDFStoreMethod(ref Method method, ref byte[] mt)
        {
            // The inserts for a new measurement share one transaction, so a failure in any of them
            // leaves no partial measurement. Order matters: IDFInsertNewMeasurement sets
            // MeasurementID, which the method, device record and public variable rows use.
            using (SQLiteTransaction tra = dbConnectionWriter.BeginTransaction())
            {
                try
                {
                    IDFInsertNewMeasurement(ref mt, tra);
                    IDFInsertMethodParameters(method.Parameters, tra);
                    IDFInsertDeviceRecord(method.DeviceRecord.ToString(), tra);
                    IDFInsertPublicVars(method.PublicVariables.ToString(), tra);
                    tra.Commit();

                    // These placeholders are filled in only after the commit, because
                    // IDFUpdateMethodParameters does not run inside this transaction and would not
                    // see uncommitted rows otherwise. A failure after the commit is only logged.
                    IDFUpdateMethodParameters("Report.Process data", ":DbFileName", Filename);
                    IDFUpdateMethodParameters("Report.Process data", ":DbFileMeasId", MeasurementID.ToString());

                    // Pretreat each freq counts as enabled only for the text TRUE in any letter
                    // case, and EachFreqFirst keeps GetMeasurementPartID from adding one before
                    // the first part is stored. A missing key disables the feature.
                    if (method.Parameters.ContainsKey("Pretreat each freq"))
                    {
                        EachFreqEnabled = method.Parameters["Pretreat each freq"].ToUpper() == "TRUE";
                        EachFreqFirst = true;
                    }
                    else
                    {
                        EachFreqEnabled = false;
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e, "Exception in insert");
                    // After the commit the transaction has no connection left to roll back.
                    if (tra.Connection != null)
                    {
                        tra.Rollback();
                    }
                }
            }
            // Returns MeasurementID even after a failure, when it holds either the rowid of the
            // rolled-back measurement row (if that insert had succeeded) or the previous
            // measurement's id.
            return MeasurementID;
        }

        internal void IDFStorePoint(PacketProcessorData.IDFPointRecord point)
        {
            try
            {
                // Point rows refer to the part ID carried in the record, not to MeasurementPartID,
                // so the caller decides which part the point belongs to.
                ParameterPointPartID.Value = point.MeasurementPartID;
                ParameterPointT.Value = point.T;
                ParameterPointX.Value = point.X;
                ParameterPointY.Value = point.Y;
                ParameterPointZ.Value = point.Z;
                ParameterPointQ.Value = point.Q;
                ParameterPointStatus.Value = point.Status;
                InsertPointCommand.ExecuteNonQuery();

                // last_insert_rowid is per connection, so this reads the rowid of the point just
                // inserted; the FROM clause repeats that value once per table row and
                // ExecuteScalar takes the first.
                using (SQLiteCommand lastinsertidCommand = new SQLiteCommand("SELECT last_insert_rowid() FROM point", dbConnectionWriter))
                {
                    PointID = Convert.ToInt32(lastinsertidCommand.ExecuteScalar());
                }
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in IDFStorePoint");
            }
        }

        internal void IDFProcessDataReduction(PacketProcessorData.IDFPointRecord point, MeasurementInfoTracker measInfotracker)
        {
            try
            {
                // The tracker decides whether an earlier point_small row changes its reason;
                // result.PointID and result.newState name the row and its new value.
                InfoTrackerResult result = measInfotracker.ProcessRecord(point, PointID);
                if (result.update)
                {
                    ParameterPointSmallUpdatePointID.Value = result.PointID;
                    ParameterPointSmallUpdateReason.Value = result.newState;
                    UpdatePointSmallCommand.ExecuteNonQuery();
                }

                // Purging runs only when the tracker counts more than 10000 points and more than
                // 1000 since its last purge. It deletes this measurement's reason-0 rows except
                // the current point and subtracts the deleted count. Example: 10500 points with
                // 900 deleted leaves 9600, and the purge count restarts.
                if (measInfotracker.PointCount > 10000ul && measInfotracker.PurgeCount > 1000ul)
                {
                    ParameterPointSmallPurgePointID.Value = PointID;
                    ParameterPointSmallPurgeMeasurementID.Value = MeasurementID;
                    measInfotracker.PointCount -= Convert.ToUInt32(PurgePointSmallCommand.ExecuteNonQuery());
                    measInfotracker.ResetPurgeCount();
                }

                // The current point is inserted after any purge, with the tracker's present state
                // as its reason, so the purge in the same call cannot remove it.
                ParameterPointSmallMeasurementID.Value = MeasurementID;
                ParameterPointSmallPointID.Value = PointID;
                ParameterPointSmallReason.Value = measInfotracker.state;
                InsertPointSmallCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in IDFProcessDataReduction");
            }
        }

        internal int GetMeasurementPartID()
        {
            // Predicts the part ID that pretreatment rows belong to, adding one for each pending
            // case. Example: MeasurementPartID 4, each-frequency pretreatment on after the first
            // part, and a new measurement awaiting its first part gives 6; with neither case it
            // returns 4.
            int partId = MeasurementPartID;
            if (EachFreqEnabled && !EachFreqFirst)
            {
                partId++;
            }
            if (MeasurementPartIDNew)
            {
                partId++;
            }
            return partId;
        }

        internal void IDFStorePre(PacketProcessorData.IDFPreRecord iDFpre)
        {
            try
            {
                ParameterPreMeasurementID.Value = MeasurementID;
                // The measurement ID is the current one, while the part ID comes from
                // GetMeasurementPartID and may name a part that IDFStoreProgress has not inserted
                // yet.
                ParameterPreMeasurementPartID.Value = GetMeasurementPartID();
                ParameterPreT.Value = iDFpre.T;
                ParameterPreY.Value = iDFpre.Y;
                ParameterPreZ.Value = iDFpre.Z;
                InsertPreCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in IDFStorePre");
            }
        }

        internal void IDFStoreOcp(PacketProcessorData.IDFOCPRecord iDFocp)
        {
            try
            {
                // Replace overwrites t and e of the ocp row with the highest rowid in the whole
                // table, whichever measurement it belongs to; otherwise a new row is added for
                // MeasurementID.
                if (iDFocp.Replace)
                {
                    ParameterOcpUpT.Value = iDFocp.T;
                    ParameterOcpUpE.Value = iDFocp.E;
                    UpdateOcpCommand.ExecuteNonQuery();
                }
                else
                {
                    ParameterOcpMeasurementID.Value = MeasurementID;
                    ParameterOcpT.Value = iDFocp.T;
                    ParameterOcpE.Value = iDFocp.E;
                    InsertOcpCommand.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in IDFStoreOcp");
            }
        }

        internal void IDFStoreAnalog(PacketProcessorData.IDFAnalogRecord IDFAnalog)
        {
            try
            {
                // Each record gives two rows for the current PointID, one per channel, with the
                // channel number bound as a byte.
                ParameterAnalogPointID.Value = PointID;
                ParameterAnalogChannel.Value = IDFAnalog.Channel1;
                ParameterAnalogE.Value = IDFAnalog.Y1;
                InsertAnalogCommand.ExecuteNonQuery();

                ParameterAnalogPointID.Value = PointID;
                ParameterAnalogChannel.Value = IDFAnalog.Channel2;
                ParameterAnalogE.Value = IDFAnalog.Y2;
                InsertAnalogCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in IDFStoreAnalog");
            }
        }

        internal string FormatReportDateTime(DateTime toFormatDateTime)
        {
            // Uses the current culture's short date and long time patterns, so the report text
            // differs between machines, unlike the fixed yyyy-MM-dd HH:mm:ss stored in the
            // measurement table.
            return toFormatDateTime.ToShortDateString() + " " + toFormatDateTime.ToLongTimeString();
        }

        internal void IDFUpdateStartTime(DateTime startime)
        {
            try
            {
                // Clears MethodAborted at the start of a scan; IDFUpdateEndTime reads it to choose
                // the end condition text.
                MethodAborted = false;
                using (SQLiteCommand startCommand = new SQLiteCommand("UPDATE measurement SET start_time = :starttime WHERE measurement_id=:id", dbConnectionWriter))
                {
                    startCommand.Parameters.Add("starttime", DbType.String).Value = startime.ToString("yyyy-MM-dd HH:mm:ss");
                    startCommand.Parameters.Add("id", DbType.Int32).Value = MeasurementID;
                    startCommand.ExecuteNonQuery();
                }
                // Replaces the :starttime placeholder in the Report.Process data method value with
                // the culture-formatted time.
                IDFUpdateMethodParameters("Report.Process data", ":starttime", FormatReportDateTime(startime));
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in IDFUpdateStartTime");
            }
        }

        internal void IDFUpdateStepAndInterval(double step, double interval)
        {
            try
            {
                // Numbers use five decimals in scientific form, so 0.001 becomes 1.00000E-3 and
                // 1234.5 becomes 1.23450E+3, before they replace the :step and :interval
                // placeholders.
                IDFUpdateMethodParameters("Report.Process data", ":step", step.ToString("0.00000E+0"));
                IDFUpdateMethodParameters("Report.Process data", ":interval", interval.ToString("0.00000E+0"));
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in IDFUpdateStepAndInterval");
            }
        }

        internal void IDFUpdateEndTime(DateTime endtime)
        {
            try
            {
                using (SQLiteCommand endCommand = new SQLiteCommand("UPDATE measurement SET end_time = :endtime WHERE measurement_id=:id", dbConnectionWriter))
                {
                    endCommand.Parameters.Add("endtime", DbType.String).Value = endtime.ToString("yyyy-MM-dd HH:mm:ss");
                    endCommand.Parameters.Add("id", DbType.Int32).Value = MeasurementID;
                    endCommand.ExecuteNonQuery();
                }
                IDFUpdateMethodParameters("Report.Process data", ":endtime", FormatReportDateTime(endtime));
                // The end condition reads Scan Aborted only if MethodAborted was set after
                // IDFUpdateStartTime cleared it.
                IDFUpdateMethodParameters("Report.Process data", ":endcondition", MethodAborted ? "Scan Aborted" : "Scan completed");
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in IDFUpdateEndTime");
            }
        }

        internal void IDFStoreFRA(PacketProcessorData.ResultFraRecord fradata)
        {
            // Length counts all elements of the two-dimensional array, so anything other than 96
            // values is rejected with a log entry and nothing is stored.
            if (fradata.fra_osc_data.Length != 96)
            {
                logger.Error("Incorrect size of fradata: {0}", fradata.fra_osc_data.Length);
                return;
            }
            try
            {
                // Rows 1 and 2 of the array give np i/e pairs, one pointdata row each for the
                // current PointID; row 0 then supplies the single pointfra row at the indexes
                // named in PacketProcessorData. If np reaches past the array, the rows already
                // inserted stay and the exception is logged.
                for (int i = 0; i < fradata.np; i++)
                {
                    ParameterPointDataPointID.Value = PointID;
                    ParameterPointDataI.Value = fradata.fra_osc_data[1, i];
                    ParameterPointDataE.Value = fradata.fra_osc_data[2, i];
                    InsertPointDataCommand.ExecuteNonQuery();
                }

                ParameterPointFraPointID.Value = PointID;
                ParameterPointFraF.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_Freq];
                ParameterPointFraCr.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_Cr];
                ParameterPointFraDeviceStatus.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_Status];
                ParameterPointFraGainX.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_gainx];
                ParameterPointFraGainY.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_gainy];
                ParameterPointFraConfig2.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_Config2];
                ParameterPointFraLastEdc.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_LastEdc];
                ParameterPointFraLastIdc.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_LastIdc];
                ParameterPointFraOcp.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_Ocp];
                ParameterPointFraDate1.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_Date1];
                ParameterPointFraDate2.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_Date2];
                ParameterPointFraBcr.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_Bcr];
                ParameterPointFraZ1.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_Z1];
                ParameterPointFraZ2.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_Z2];
                ParameterPointFraF15.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_15];
                ParameterPointFraF16.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_16];
                ParameterPointFraCosX.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_cosx];
                ParameterPointFraSinX.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_sinx];
                ParameterPointFraCosY.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_cosy];
                ParameterPointFraSinY.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_siny];
                ParameterPointFraDuration.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_Duration];
                ParameterPointFraF22.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_22];
                ParameterPointFraF23.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_23];
                ParameterPointFraCos3x.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_cos3x];
                ParameterPointFraSin3x.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_sin3x];
                ParameterPointFraCos3y.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_cos3y];
                ParameterPointFraSin3y.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_sin3y];
                ParameterPointFraData1.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_Data1];
                ParameterPointFraData2.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_Data2];
                ParameterPointFraFraQuality.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_FraQual];
                ParameterPointFraOhr.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_Ohr];
                ParameterPointFraDummy.Value = fradata.fra_osc_data[0, PacketProcessorData.fi1_Dummy];
                InsertPointFraCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in IDFStoreFRA");
                logger.Error("File {0}", dbConnectionWriter?.FileName);
            }
        }

        internal void IDFStoreLSV(PacketProcessorData.IDFLsvRecord lsv)
        {
            try
            {
                // Each tuple in Line becomes one pointdata row for the current PointID, Item1 as i
                // and Item2 as e; an empty Line stores nothing.
                for (int i = 0; i < lsv.Line.Count; i++)
                {
                    ParameterPointDataPointID.Value = PointID;
                    ParameterPointDataI.Value = lsv.Line[i].Item1;
                    ParameterPointDataE.Value = lsv.Line[i].Item2;
                    InsertPointDataCommand.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in IDFStoreLSV");
            }
        }

        internal void IDFStoreProgress(ref PacketProcessorData.IDFProgressRecord iDFprogress, bool UpdateRecord)
        {
            try
            {
                // UpdateRecord rewrites the part identified by the record's MeasurementPartID.
                // Otherwise a new part is inserted for MeasurementID and its rowid is written back
                // into the record, which is why the record is passed by ref.
                if (UpdateRecord)
                {
                    ParameterPartUpMeasurementPartID.Value = iDFprogress.MeasurementPartID;
                    ParameterPartUpLevel.Value = iDFprogress.Level;
                    ParameterPartUpCycle.Value = iDFprogress.Cycle;
                    ParameterPartUpTStep.Value = iDFprogress.TStep;
                    ParameterPartUpSeqIndex.Value = iDFprogress.SequenceIndex;
                    ParameterPartUpSeqDepth.Value = iDFprogress.SequenceDepth;
                    ParameterPartUpUserCycle.Value = iDFprogress.UserCycle;
                    ParameterPartUpMuxChannel.Value = iDFprogress.MuxChannel;
                    ParameterPartUpWEXChannel.Value = iDFprogress.WEXChannel;
                    ParameterPartUpMeasValue.Value = iDFprogress.MeasValue;
                    UpdateMeasurementPartCommand.ExecuteNonQuery();
                }
                else
                {
                    ParameterPartMeasurementID.Value = MeasurementID;
                    ParameterPartLevel.Value = iDFprogress.Level;
                    ParameterPartCycle.Value = iDFprogress.Cycle;
                    ParameterPartTStep.Value = iDFprogress.TStep;
                    ParameterPartSeqIndex.Value = iDFprogress.SequenceIndex;
                    ParameterPartSeqDepth.Value = iDFprogress.SequenceDepth;
                    ParameterPartUserCycle.Value = iDFprogress.UserCycle;
                    ParameterPartMuxChannel.Value = iDFprogress.MuxChannel;
                    ParameterPartWEXChannel.Value = iDFprogress.WEXChannel;
                    ParameterPartMeasValue.Value = iDFprogress.MeasValue;
                    InsertMeasurementPartCommand.ExecuteNonQuery();

                    // After an insert, MeasurementPartID tracks the new part and both look-ahead
                    // flags are cleared, so GetMeasurementPartID returns this ID, or this ID plus
                    // one when each-frequency pretreatment is on.
                    using (SQLiteCommand lastinsertidCommand = new SQLiteCommand("SELECT last_insert_rowid() FROM measurementpart", dbConnectionWriter))
                    {
                        iDFprogress.MeasurementPartID = Convert.ToInt32(lastinsertidCommand.ExecuteScalar());
                        MeasurementPartID = iDFprogress.MeasurementPartID;
                        MeasurementPartIDNew = false;
                        EachFreqFirst = false;
                    }
                }
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in IDFStoreProgress");
            }
        }

        internal void StartTransactionTimer()
        {
            // The first transaction opens at the first tick, 200 ms after Start; inserts before it
            // commit one by one.
            TransactionTimer.Start();
        }

        internal void StopTransactionTimer()
        {
            // Stopping also commits any open transaction, so data written since the last tick is
            // in the file before CloseWriter checkpoints.
            TransactionTimer.Stop();
            EndTransaction();
        }

        private void Initialize(string filename)
        {
            Filename = filename;
            // Processed files live under the measurements folder and every other kind under the
            // active measurements folder; Filepath is what OpenWriter, OpenReader and Delete use.
            if (Type == StorageType.ProcessedData)
            {
                Filepath = Config.MeasurementsPath + filename;
            }
            else
            {
                Filepath = Config.ActiveMeasurementsPath + filename;
            }

            // Per-measurement state starts fresh for each instance: no measurement yet, first part
            // ID 1, no current point.
            MeasurementID = 0;
            MeasurementPartID = 1;
            EachFreqEnabled = false;
            EachFreqFirst = false;
            PointID = 0;
            InitSuperPackets(ref MaximumSuperPacketSize);

            // The timer is created here but not started; Write starts it on an RMETHOD packet.
            // AutoReset keeps it firing every 200 ms until stopped.
            TransactionTimer = new Timer(200);
            TransactionTimer.Elapsed += OnTransactionEvent;
            TransactionTimer.AutoReset = true;
            TransactionStarted = false;
        }

        private void OnTransactionEvent(Object sender, ElapsedEventArgs e)
        {
            // Committing first and then opening a new transaction limits each batch to roughly one
            // timer interval of writes.
            EndTransaction();
            BeginTransaction();
        }

        private void WalCheckpoint(ref SQLiteConnection connection)
        {
            int result = -1;
            // A FULL checkpoint copies all committed WAL content into the main database file.
            string command = "PRAGMA wal_checkpoint(FULL);";
            try
            {
                using (SQLiteCommand walCheckpointCommand = new SQLiteCommand(command, connection))
                {
                    using (SQLiteDataReader reader = walCheckpointCommand.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // The first result column is 0 when the checkpoint completed and 1
                            // when it was blocked; a blocked checkpoint is only logged.
                            result = reader.GetInt32(0);
                            if (result != 0)
                            {
                                logger.Error("Wal check point failed ({0})", result);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in WalCheckpoint");
            }
        }

        private void IntegrityCheck(ref SQLiteConnection connection)
        {
            try
            {
                using (SQLiteCommand integrityCheckCommand = new SQLiteCommand("PRAGMA quick_check;", connection))
                {
                    string result = Convert.ToString(integrityCheckCommand.ExecuteScalar());
                    // quick_check returns the single text ok for a sound file; anything else, of
                    // which ExecuteScalar gives only the first line, is logged with the file name.
                    if (result == null || result != "ok")
                    {
                        logger.Error("Check failed {0}", Filename);
                        logger.Error(result);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in IntegrityCheck");
            }
        }

        internal void ProcessUpdatePackage(ref byte[] processedData)
        {
            UpdateInfo local_Update_Info = new UpdateInfo();
            try
            {
                // Deserializes an UpdateInfo structure from processedData with Thrift's binary
                // protocol over an in-memory stream.
                using (MemoryStream memory_Stream = new MemoryStream(processedData, 0, processedData.Length))
                {
                    using (TStreamTransport ipTransporter = new TStreamTransport(memory_Stream, memory_Stream))
                    {
                        using (TProtocol ipProt = new TBinaryProtocol(ipTransporter))
                        {
                            ipTransporter.Open();
                            local_Update_Info.Read(ipProt);
                            ipTransporter.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception at ChangeParameters:");
            }
            // Runs even after a failed read, writing whatever the new UpdateInfo then holds; its
            // UpdInfo field becomes the key and its DateTime field the value.
            InsertMetadata(local_Update_Info.UpdInfo, local_Update_Info.DateTime);
        }

        internal void InsertMetadata(string key, string value)
        {
            // Plain insert with no duplicate check; exceptions pass to the caller, and in
            // OpenWriter they are caught and logged.
            using (SQLiteCommand insertMetadataCommand =
                    new SQLiteCommand("INSERT INTO metadata (key, value) VALUES (@key, @value)", dbConnectionWriter))
            {
                insertMetadataCommand.Parameters.Add("@key", DbType.String).Value = key;
                insertMetadataCommand.Parameters.Add("@value", DbType.String).Value = value;
                insertMetadataCommand.ExecuteNonQuery();
            }
        }
        internal void InsertMetadata_(string key, string value)
        {
            // Writes to the measurement table, not metadata: key is bound as the id and value as
            // both data and raw, as AddInfoNew uses it.
            using (SQLiteCommand insertMetadataCommand =
                    new SQLiteCommand("INSERT INTO measurement (id, data, raw) VALUES (@paramId, @paramData, @paramRaw)", dbConnectionWriter))
            {
                insertMetadataCommand.Parameters.Add("@paramId", DbType.Int16).Value = key;
                insertMetadataCommand.Parameters.Add("@paramData", DbType.String).Value = value;
                insertMetadataCommand.Parameters.Add("@paramRaw", DbType.String).Value = value;
                insertMetadataCommand.ExecuteNonQuery();
            }
        }

        private void CreateTables()
        {
            // Processed files get the full IDF schema; every other kind gets one measurement table
            // with an id and two blobs, plus the insert Write uses. The metadata table is created
            // for every kind.
            if (Type == StorageType.ProcessedData)
            {
                IDFCreateTables();
            }
            else
            {
                using (SQLiteCommand integrityCheckCommand = new SQLiteCommand("CREATE TABLE IF NOT EXISTS measurement (id INTEGER, data BLOB, raw BLOB)", dbConnectionWriter))
                {
                    integrityCheckCommand.ExecuteNonQuery();
                }
                // Parameters are matched by name, so the order they are added in does not need to
                // follow the column list.
                InsertMeasurementCommand = new SQLiteCommand("INSERT INTO measurement (id, data, raw) VALUES (@paramId, @paramData, @paramRaw)", dbConnectionWriter);

                IdParameter = InsertMeasurementCommand.CreateParameter();
                IdParameter.DbType = DbType.Int32;
                IdParameter.ParameterName = "@paramId";
                InsertMeasurementCommand.Parameters.Add(IdParameter);

                DataParameter = InsertMeasurementCommand.CreateParameter();
                DataParameter.DbType = DbType.Binary;
                DataParameter.ParameterName = "@paramData";
                InsertMeasurementCommand.Parameters.Add(DataParameter);

                RawParameter = InsertMeasurementCommand.CreateParameter();
                RawParameter.DbType = DbType.Binary;
                RawParameter.ParameterName = "@paramRaw";
                InsertMeasurementCommand.Parameters.Add(RawParameter);
            }
            using (SQLiteCommand integrityCheckCommand = new SQLiteCommand("CREATE TABLE IF NOT EXISTS metadata (key TEXT, value TEXT)", dbConnectionWriter))
            {
                integrityCheckCommand.ExecuteNonQuery();
            }
        }

        private void IDFCreateTables()
        {
            try
            {
                // The schema comes from the embedded resource DataServer.db.sql, run as one
                // command; if it is missing or fails, the error is logged and the commands below
                // are still prepared.
                System.IO.StreamReader SQLStream = new System.IO.StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("DataServer.db.sql"));
                using (SQLiteCommand integrityCheckCommand = new SQLiteCommand(SQLStream.ReadToEnd(), dbConnectionWriter))
                {
                    integrityCheckCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Exception getting resource");
            }

            // point rows carry the part ID, t, x, y, z, q and a status value; their rowid becomes
            // PointID in IDFStorePoint.
            InsertPointCommand = new SQLiteCommand("INSERT INTO point (measurementpart_id, t, x, y, z, q, statusbyte) VALUES " +
                                                                       "(@paramPartID, @paramT, @paramX, @paramY, @paramZ, @paramQ, @paramStatus )", dbConnectionWriter);
            ParameterPointPartID = InsertPointCommand.CreateParameter();
            ParameterPointPartID.DbType = DbType.Int32;
            ParameterPointPartID.ParameterName = "@paramPartID";
            InsertPointCommand.Parameters.Add(ParameterPointPartID);
            ParameterPointT = InsertPointCommand.CreateParameter();
            ParameterPointT.DbType = DbType.Double;
            ParameterPointT.ParameterName = "@paramT";
            InsertPointCommand.Parameters.Add(ParameterPointT);
            ParameterPointX = InsertPointCommand.CreateParameter();
            ParameterPointX.DbType = DbType.Double;
            ParameterPointX.ParameterName = "@paramX";
            InsertPointCommand.Parameters.Add(ParameterPointX);
            ParameterPointY = InsertPointCommand.CreateParameter();
            ParameterPointY.DbType = DbType.Double;
            ParameterPointY.ParameterName = "@paramY";
            InsertPointCommand.Parameters.Add(ParameterPointY);
            ParameterPointZ = InsertPointCommand.CreateParameter();
            ParameterPointZ.DbType = DbType.Double;
            ParameterPointZ.ParameterName = "@paramZ";
            InsertPointCommand.Parameters.Add(ParameterPointZ);
            ParameterPointQ = InsertPointCommand.CreateParameter();
            ParameterPointQ.DbType = DbType.Double;
            ParameterPointQ.ParameterName = "@paramQ";
            InsertPointCommand.Parameters.Add(ParameterPointQ);
            ParameterPointStatus = InsertPointCommand.CreateParameter();
            ParameterPointStatus.DbType = DbType.UInt32;
            ParameterPointStatus.ParameterName = "@paramStatus";
            InsertPointCommand.Parameters.Add(ParameterPointStatus);

            // point_small rows link a point to its measurement with a reason code taken from the
            // data-reduction tracker.
            InsertPointSmallCommand = new SQLiteCommand("INSERT INTO point_small (point_id, measurement_id, reason) VALUES " +
                                                                              "(@paramPointID, @paramMeasurementID, @paramReason )", dbConnectionWriter);
            ParameterPointSmallPointID = InsertPointSmallCommand.CreateParameter();
            ParameterPointSmallPointID.DbType = DbType.Int32;
            ParameterPointSmallPointID.ParameterName = "@paramPointID";
            InsertPointSmallCommand.Parameters.Add(ParameterPointSmallPointID);
            ParameterPointSmallMeasurementID = InsertPointSmallCommand.CreateParameter();
            ParameterPointSmallMeasurementID.DbType = DbType.Int32;
            ParameterPointSmallMeasurementID.ParameterName = "@paramMeasurementID";
            InsertPointSmallCommand.Parameters.Add(ParameterPointSmallMeasurementID);
            ParameterPointSmallReason = InsertPointSmallCommand.CreateParameter();
            ParameterPointSmallReason.DbType = DbType.Int32;
            ParameterPointSmallReason.ParameterName = "@paramReason";
            InsertPointSmallCommand.Parameters.Add(ParameterPointSmallReason);

            // Deletes this measurement's point_small rows with reason 0 except the given point;
            // IDFProcessDataReduction uses the affected row count to lower the tracker's
            // PointCount.
            PurgePointSmallCommand = new SQLiteCommand("DELETE FROM point_small WHERE point_id <> @paramPointID AND reason = 0 AND measurement_id = @paramMeasurementID", dbConnectionWriter);
            ParameterPointSmallPurgePointID = PurgePointSmallCommand.CreateParameter();
            ParameterPointSmallPurgePointID.DbType = DbType.Int32;
            ParameterPointSmallPurgePointID.ParameterName = "@paramPointID";
            PurgePointSmallCommand.Parameters.Add(ParameterPointSmallPurgePointID);
            ParameterPointSmallPurgeMeasurementID = PurgePointSmallCommand.CreateParameter();
            ParameterPointSmallPurgeMeasurementID.DbType = DbType.Int32;
            ParameterPointSmallPurgeMeasurementID.ParameterName = "@paramMeasurementID";
            PurgePointSmallCommand.Parameters.Add(ParameterPointSmallPurgeMeasurementID);

            // Changes the reason of point_small rows found by point id when the tracker reports an
            // update.
            UpdatePointSmallCommand = new SQLiteCommand("UPDATE point_small SET reason = @paramReason WHERE point_id = @paramPointID", dbConnectionWriter);
            ParameterPointSmallUpdatePointID = UpdatePointSmallCommand.CreateParameter();
            ParameterPointSmallUpdatePointID.DbType = DbType.Int32;
            ParameterPointSmallUpdatePointID.ParameterName = "@paramPointID";
            UpdatePointSmallCommand.Parameters.Add(ParameterPointSmallUpdatePointID);
            ParameterPointSmallUpdateReason = UpdatePointSmallCommand.CreateParameter();
            ParameterPointSmallUpdateReason.DbType = DbType.Int32;
            ParameterPointSmallUpdateReason.ParameterName = "@paramReason";
            UpdatePointSmallCommand.Parameters.Add(ParameterPointSmallUpdateReason);

            // pointdata holds the i/e pairs of a point, written by IDFStoreFRA and IDFStoreLSV.
            InsertPointDataCommand = new SQLiteCommand("INSERT INTO pointdata (point_id, i, e) VALUES " +
                                                                           "(@paramPointDataPointId, @paramPointDataI, @paramPointDataE )", dbConnectionWriter);
            ParameterPointDataPointID = InsertPointDataCommand.CreateParameter();
            ParameterPointDataPointID.DbType = DbType.Int32;
            ParameterPointDataPointID.ParameterName = "@paramPointDataPointId";
            InsertPointDataCommand.Parameters.Add(ParameterPointDataPointID);
            ParameterPointDataI = InsertPointDataCommand.CreateParameter();
            ParameterPointDataI.DbType = DbType.Double;
            ParameterPointDataI.ParameterName = "@paramPointDataI";
            InsertPointDataCommand.Parameters.Add(ParameterPointDataI);
            ParameterPointDataE = InsertPointDataCommand.CreateParameter();
            ParameterPointDataE.DbType = DbType.Double;
            ParameterPointDataE.ParameterName = "@paramPointDataE";
            InsertPointDataCommand.Parameters.Add(ParameterPointDataE);

            // One column per value taken from row 0 of the FRA array in IDFStoreFRA; every
            // parameter is a double except the point id.
            InsertPointFraCommand = new SQLiteCommand("INSERT INTO pointfra (point_id,f,cr,devicestatus,gainx,gainy,config2,lastedc,lastidc,ocp,date1,date2,bcr,z1,z2,f15,f16,cosx,sinx,cosy,siny,duration,f22,f23,cos3x,sin3x,cos3y,sin3y,data1,data2,fraquality,ohr,dummy) VALUES " +
                                                                      "(@paramPointFraPointId,@paramPointFraF,@paramPointFraCr,@paramPointFraDeviceStatus,@paramPointFraGainX,@paramPointFraGainY,@paramPointFraConfig2,@paramPointFraLastEdc,@paramPointFraLastIdc,@paramPointFraOcp,@paramPointFraDate1,@paramPointFraDate2,@paramPointFraBcr,@paramPointFraZ1,@paramPointFraZ2,@paramPointFraF15,@paramPointFraF16,@paramPointFraCosX,@paramPointFraSinX,@paramPointFraCosY,@paramPointFraSinY,@paramPointFraDuration,@paramPointFraF22,@paramPointFraF23,@paramPointFraCos3x,@paramPointFraSin3x,@paramPointFraCos3y,@paramPointFraSin3y,@paramPointFraData1,@paramPointFraData2,@paramPointFraFraquality,@paramPointFraOhr,@paramPointFraDummy)", dbConnectionWriter);
            ParameterPointFraPointID = InsertPointFraCommand.CreateParameter();
            ParameterPointFraPointID.DbType = DbType.Int32;
            ParameterPointFraPointID.ParameterName = "@paramPointFraPointId";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraPointID);
            ParameterPointFraF = InsertPointFraCommand.CreateParameter();
            ParameterPointFraF.DbType = DbType.Double;
            ParameterPointFraF.ParameterName = "@paramPointFraF";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraF);
            ParameterPointFraCr = InsertPointFraCommand.CreateParameter();
            ParameterPointFraCr.DbType = DbType.Double;
            ParameterPointFraCr.ParameterName = "@paramPointFraCr";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraCr);
            ParameterPointFraDeviceStatus = InsertPointFraCommand.CreateParameter();
            ParameterPointFraDeviceStatus.DbType = DbType.Double;
            ParameterPointFraDeviceStatus.ParameterName = "@paramPointFraDeviceStatus";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraDeviceStatus);
            ParameterPointFraGainX = InsertPointFraCommand.CreateParameter();
            ParameterPointFraGainX.DbType = DbType.Double;
            ParameterPointFraGainX.ParameterName = "@paramPointFraGainX";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraGainX);
            ParameterPointFraGainY = InsertPointFraCommand.CreateParameter();
            ParameterPointFraGainY.DbType = DbType.Double;
            ParameterPointFraGainY.ParameterName = "@paramPointFraGainY";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraGainY);
            ParameterPointFraConfig2 = InsertPointFraCommand.CreateParameter();
            ParameterPointFraConfig2.DbType = DbType.Double;
            ParameterPointFraConfig2.ParameterName = "@paramPointFraConfig2";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraConfig2);
            ParameterPointFraLastEdc = InsertPointFraCommand.CreateParameter();
            ParameterPointFraLastEdc.DbType = DbType.Double;
            ParameterPointFraLastEdc.ParameterName = "@paramPointFraLastEdc";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraLastEdc);
            ParameterPointFraLastIdc = InsertPointFraCommand.CreateParameter();
            ParameterPointFraLastIdc.DbType = DbType.Double;
            ParameterPointFraLastIdc.ParameterName = "@paramPointFraLastIdc";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraLastIdc);
            ParameterPointFraOcp = InsertPointFraCommand.CreateParameter();
            ParameterPointFraOcp.DbType = DbType.Double;
            ParameterPointFraOcp.ParameterName = "@paramPointFraOcp";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraOcp);
            ParameterPointFraDate1 = InsertPointFraCommand.CreateParameter();
            ParameterPointFraDate1.DbType = DbType.Double;
            ParameterPointFraDate1.ParameterName = "@paramPointFraDate1";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraDate1);
            ParameterPointFraDate2 = InsertPointFraCommand.CreateParameter();
            ParameterPointFraDate2.DbType = DbType.Double;
            ParameterPointFraDate2.ParameterName = "@paramPointFraDate2";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraDate2);
            ParameterPointFraBcr = InsertPointFraCommand.CreateParameter();
            ParameterPointFraBcr.DbType = DbType.Double;
            ParameterPointFraBcr.ParameterName = "@paramPointFraBcr";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraBcr);
            ParameterPointFraZ1 = InsertPointFraCommand.CreateParameter();
            ParameterPointFraZ1.DbType = DbType.Double;
            ParameterPointFraZ1.ParameterName = "@paramPointFraZ1";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraZ1);
            ParameterPointFraZ2 = InsertPointFraCommand.CreateParameter();
            ParameterPointFraZ2.DbType = DbType.Double;
            ParameterPointFraZ2.ParameterName = "@paramPointFraZ2";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraZ2);
            ParameterPointFraF15 = InsertPointFraCommand.CreateParameter();
            ParameterPointFraF15.DbType = DbType.Double;
            ParameterPointFraF15.ParameterName = "@paramPointFraF15";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraF15);
            ParameterPointFraF16 = InsertPointFraCommand.CreateParameter();
            ParameterPointFraF16.DbType = DbType.Double;
            ParameterPointFraF16.ParameterName = "@paramPointFraF16";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraF16);
            ParameterPointFraCosX = InsertPointFraCommand.CreateParameter();
            ParameterPointFraCosX.DbType = DbType.Double;
            ParameterPointFraCosX.ParameterName = "@paramPointFraCosX";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraCosX);
            ParameterPointFraSinX = InsertPointFraCommand.CreateParameter();
            ParameterPointFraSinX.DbType = DbType.Double;
            ParameterPointFraSinX.ParameterName = "@paramPointFraSinX";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraSinX);
            ParameterPointFraCosY = InsertPointFraCommand.CreateParameter();
            ParameterPointFraCosY.DbType = DbType.Double;
            ParameterPointFraCosY.ParameterName = "@paramPointFraCosY";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraCosY);
            ParameterPointFraSinY = InsertPointFraCommand.CreateParameter();
            ParameterPointFraSinY.DbType = DbType.Double;
            ParameterPointFraSinY.ParameterName = "@paramPointFraSinY";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraSinY);
            ParameterPointFraDuration = InsertPointFraCommand.CreateParameter();
            ParameterPointFraDuration.DbType = DbType.Double;
            ParameterPointFraDuration.ParameterName = "@paramPointFraDuration";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraDuration);
            ParameterPointFraF22 = InsertPointFraCommand.CreateParameter();
            ParameterPointFraF22.DbType = DbType.Double;
            ParameterPointFraF22.ParameterName = "@paramPointFraF22";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraF22);
            ParameterPointFraF23 = InsertPointFraCommand.CreateParameter();
            ParameterPointFraF23.DbType = DbType.Double;
            ParameterPointFraF23.ParameterName = "@paramPointFraF23";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraF23);
            ParameterPointFraCos3x = InsertPointFraCommand.CreateParameter();
            ParameterPointFraCos3x.DbType = DbType.Double;
            ParameterPointFraCos3x.ParameterName = "@paramPointFraCos3x";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraCos3x);
            ParameterPointFraSin3x = InsertPointFraCommand.CreateParameter();
            ParameterPointFraSin3x.DbType = DbType.Double;
            ParameterPointFraSin3x.ParameterName = "@paramPointFraSin3x";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraSin3x);
            ParameterPointFraCos3y = InsertPointFraCommand.CreateParameter();
            ParameterPointFraCos3y.DbType = DbType.Double;
            ParameterPointFraCos3y.ParameterName = "@paramPointFraCos3y";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraCos3y);
            ParameterPointFraSin3y = InsertPointFraCommand.CreateParameter();
            ParameterPointFraSin3y.DbType = DbType.Double;
            ParameterPointFraSin3y.ParameterName = "@paramPointFraSin3y";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraSin3y);
            ParameterPointFraData1 = InsertPointFraCommand.CreateParameter();
            ParameterPointFraData1.DbType = DbType.Double;
            ParameterPointFraData1.ParameterName = "@paramPointFraData1";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraData1);
            ParameterPointFraData2 = InsertPointFraCommand.CreateParameter();
            ParameterPointFraData2.DbType = DbType.Double;
            ParameterPointFraData2.ParameterName = "@paramPointFraData2";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraData2);
            ParameterPointFraFraQuality = InsertPointFraCommand.CreateParameter();
            ParameterPointFraFraQuality.DbType = DbType.Double;
            ParameterPointFraFraQuality.ParameterName = "@paramPointFraFraquality";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraFraQuality);
            ParameterPointFraOhr = InsertPointFraCommand.CreateParameter();
            ParameterPointFraOhr.DbType = DbType.Double;
            ParameterPointFraOhr.ParameterName = "@paramPointFraOhr";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraOhr);
            ParameterPointFraDummy = InsertPointFraCommand.CreateParameter();
            ParameterPointFraDummy.DbType = DbType.Double;
            ParameterPointFraDummy.ParameterName = "@paramPointFraDummy";
            InsertPointFraCommand.Parameters.Add(ParameterPointFraDummy);

            // Pretreatment rows carry both the measurement ID and the predicted part ID from
            // GetMeasurementPartID.
            InsertPreCommand = new SQLiteCommand("INSERT INTO pretreatment (measurement_id, measurementpart_id, t, y, z) VALUES " +
                                                                 "(@paramPreMeasurementID, @paramPreMeasurementPartID, @paramPreT, @paramPreY, @paramPreZ)", dbConnectionWriter);
            ParameterPreMeasurementID = InsertPreCommand.CreateParameter();
            ParameterPreMeasurementID.DbType = DbType.Int32;
            ParameterPreMeasurementID.ParameterName = "@paramPreMeasurementID";
            InsertPreCommand.Parameters.Add(ParameterPreMeasurementID);
            ParameterPreMeasurementPartID = InsertPreCommand.CreateParameter();
            ParameterPreMeasurementPartID.DbType = DbType.Int32;
            ParameterPreMeasurementPartID.ParameterName = "@paramPreMeasurementPartID";
            InsertPreCommand.Parameters.Add(ParameterPreMeasurementPartID);
            ParameterPreT = InsertPreCommand.CreateParameter();
            ParameterPreT.DbType = DbType.Double;
            ParameterPreT.ParameterName = "@paramPreT";
            InsertPreCommand.Parameters.Add(ParameterPreT);
            ParameterPreY = InsertPreCommand.CreateParameter();
            ParameterPreY.DbType = DbType.Double;
            ParameterPreY.ParameterName = "@paramPreY";
            InsertPreCommand.Parameters.Add(ParameterPreY);
            ParameterPreZ = InsertPreCommand.CreateParameter();
            ParameterPreZ.DbType = DbType.Double;
            ParameterPreZ.ParameterName = "@paramPreZ";
            InsertPreCommand.Parameters.Add(ParameterPreZ);

            InsertOcpCommand = new SQLiteCommand("INSERT INTO ocp (measurement_id, t, e) VALUES " +
                                                                 "(@paramOcpMeasurementID, @paramOcpT, @paramOcpE)", dbConnectionWriter);
            ParameterOcpMeasurementID = InsertOcpCommand.CreateParameter();
            ParameterOcpMeasurementID.DbType = DbType.Int32;
            ParameterOcpMeasurementID.ParameterName = "@paramOcpMeasurementID";
            InsertOcpCommand.Parameters.Add(ParameterOcpMeasurementID);
            ParameterOcpT = InsertOcpCommand.CreateParameter();
            ParameterOcpT.DbType = DbType.Double;
            ParameterOcpT.ParameterName = "@paramOcpT";
            InsertOcpCommand.Parameters.Add(ParameterOcpT);
            ParameterOcpE = InsertOcpCommand.CreateParameter();
            ParameterOcpE.DbType = DbType.Double;
            ParameterOcpE.ParameterName = "@paramOcpE";
            InsertOcpCommand.Parameters.Add(ParameterOcpE);

            // The update targets the highest rowid in ocp without filtering by measurement.
            UpdateOcpCommand = new SQLiteCommand("UPDATE ocp SET t = @paramOcpT, e = @paramOcpE WHERE rowid = (SELECT MAX(rowid) FROM ocp)", dbConnectionWriter);
            ParameterOcpUpT = UpdateOcpCommand.CreateParameter();
            ParameterOcpUpT.DbType = DbType.Double;
            ParameterOcpUpT.ParameterName = "@paramOcpT";
            UpdateOcpCommand.Parameters.Add(ParameterOcpUpT);
            ParameterOcpUpE = UpdateOcpCommand.CreateParameter();
            ParameterOcpUpE.DbType = DbType.Double;
            ParameterOcpUpE.ParameterName = "@paramOcpE";
            UpdateOcpCommand.Parameters.Add(ParameterOcpUpE);

            InsertAnalogCommand = new SQLiteCommand("INSERT INTO analog (point_id, channel, e) VALUES " +
                                                                 "(@paramAnalogPointID, @paramAnalogChannel, @paramAnalogE)", dbConnectionWriter);
            ParameterAnalogPointID = InsertAnalogCommand.CreateParameter();
            ParameterAnalogPointID.DbType = DbType.Int32;
            ParameterAnalogPointID.ParameterName = "@paramAnalogPointID";
            InsertAnalogCommand.Parameters.Add(ParameterAnalogPointID);
            ParameterAnalogChannel = InsertAnalogCommand.CreateParameter();
            ParameterAnalogChannel.DbType = DbType.Byte;
            ParameterAnalogChannel.ParameterName = "@paramAnalogChannel";
            InsertAnalogCommand.Parameters.Add(ParameterAnalogChannel);
            ParameterAnalogE = InsertAnalogCommand.CreateParameter();
            ParameterAnalogE.DbType = DbType.Double;
            ParameterAnalogE.ParameterName = "@paramAnalogE";
            InsertAnalogCommand.Parameters.Add(ParameterAnalogE);

            // The insert stores the progress fields for a new part; the update below writes the
            // same fields to an existing part found by measurementpart_id.
            InsertMeasurementPartCommand = new SQLiteCommand("INSERT INTO measurementpart (measurement_id, level, cycle, tstep, sequenceindex, sequencedepth, usercycle, muxchannel, wexchannel, measvalue) VALUES " +
                                                                 "(@paramPartMeasurementID, @paramPartLevel, @paramPartCycle, @paramPartTStep, @paramPartSeqIndex, @paramPartSeqDepth, @paramPartUserCycle, @paramPartMuxChannel, @paramPartWEXChannel, @paramPartmeasvalue)", dbConnectionWriter);
            ParameterPartMeasurementID = InsertMeasurementPartCommand.CreateParameter();
            ParameterPartMeasurementID.DbType = DbType.Int32;
            ParameterPartMeasurementID.ParameterName = "@paramPartMeasurementID";
            InsertMeasurementPartCommand.Parameters.Add(ParameterPartMeasurementID);
            ParameterPartLevel = InsertMeasurementPartCommand.CreateParameter();
            ParameterPartLevel.DbType = DbType.Int32;
            ParameterPartLevel.ParameterName = "@paramPartLevel";
            InsertMeasurementPartCommand.Parameters.Add(ParameterPartLevel);
            ParameterPartCycle = InsertMeasurementPartCommand.CreateParameter();
            ParameterPartCycle.DbType = DbType.Int32;
            ParameterPartCycle.ParameterName = "@paramPartCycle";
            InsertMeasurementPartCommand.Parameters.Add(ParameterPartCycle);
            ParameterPartTStep = InsertMeasurementPartCommand.CreateParameter();
            ParameterPartTStep.DbType = DbType.Int32;
            ParameterPartTStep.ParameterName = "@paramPartTStep";
            InsertMeasurementPartCommand.Parameters.Add(ParameterPartTStep);
            ParameterPartSeqIndex = InsertMeasurementPartCommand.CreateParameter();
            ParameterPartSeqIndex.DbType = DbType.Int32;
            ParameterPartSeqIndex.ParameterName = "@paramPartSeqIndex";
            InsertMeasurementPartCommand.Parameters.Add(ParameterPartSeqIndex);
            ParameterPartSeqDepth = InsertMeasurementPartCommand.CreateParameter();
            ParameterPartSeqDepth.DbType = DbType.Int32;
            ParameterPartSeqDepth.ParameterName = "@paramPartSeqDepth";
            InsertMeasurementPartCommand.Parameters.Add(ParameterPartSeqDepth);
            ParameterPartUserCycle = InsertMeasurementPartCommand.CreateParameter();
            ParameterPartUserCycle.DbType = DbType.Int32;
            ParameterPartUserCycle.ParameterName = "@paramPartUserCycle";
            InsertMeasurementPartCommand.Parameters.Add(ParameterPartUserCycle);
            ParameterPartMuxChannel = InsertMeasurementPartCommand.CreateParameter();
            ParameterPartMuxChannel.DbType = DbType.Int32;
            ParameterPartMuxChannel.ParameterName = "@paramPartMuxChannel";
            InsertMeasurementPartCommand.Parameters.Add(ParameterPartMuxChannel);
            ParameterPartWEXChannel = InsertMeasurementPartCommand.CreateParameter();
            ParameterPartWEXChannel.DbType = DbType.Int32;
            ParameterPartWEXChannel.ParameterName = "@paramPartWEXChannel";
            InsertMeasurementPartCommand.Parameters.Add(ParameterPartWEXChannel);
            ParameterPartMeasValue = InsertMeasurementPartCommand.CreateParameter();
            ParameterPartMeasValue.DbType = DbType.Double;
            ParameterPartMeasValue.ParameterName = "@paramPartmeasvalue";
            InsertMeasurementPartCommand.Parameters.Add(ParameterPartMeasValue);

            // The update's parameters reuse the insert's names but are separate objects bound to
            // this command.
            UpdateMeasurementPartCommand = new SQLiteCommand("UPDATE measurementpart SET level = @paramPartLevel, cycle = @paramPartCycle, tstep = @paramPartTStep, sequenceindex = @paramPartSeqIndex, sequencedepth = @paramPartSeqDepth, usercycle = @paramPartUserCycle, muxchannel = @paramPartMuxChannel, wexchannel = @paramPartWEXChannel, measvalue = @paramPartmeasvalue" +
                                                                                             " WHERE measurementpart_id = @paramPartMeasurementPartID", dbConnectionWriter);
            ParameterPartUpMeasurementPartID = UpdateMeasurementPartCommand.CreateParameter();
            ParameterPartUpMeasurementPartID.DbType = DbType.Int32;
            ParameterPartUpMeasurementPartID.ParameterName = "@paramPartMeasurementPartID";
            UpdateMeasurementPartCommand.Parameters.Add(ParameterPartUpMeasurementPartID);
            ParameterPartUpLevel = UpdateMeasurementPartCommand.CreateParameter();
            ParameterPartUpLevel.DbType = DbType.Int32;
            ParameterPartUpLevel.ParameterName = "@paramPartLevel";
            UpdateMeasurementPartCommand.Parameters.Add(ParameterPartUpLevel);
            ParameterPartUpCycle = UpdateMeasurementPartCommand.CreateParameter();
            ParameterPartUpCycle.DbType = DbType.Int32;
            ParameterPartUpCycle.ParameterName = "@paramPartCycle";
            UpdateMeasurementPartCommand.Parameters.Add(ParameterPartUpCycle);
            ParameterPartUpTStep = UpdateMeasurementPartCommand.CreateParameter();
            ParameterPartUpTStep.DbType = DbType.Int32;
            ParameterPartUpTStep.ParameterName = "@paramPartTStep";
            UpdateMeasurementPartCommand.Parameters.Add(ParameterPartUpTStep);
            ParameterPartUpSeqIndex = UpdateMeasurementPartCommand.CreateParameter();
            ParameterPartUpSeqIndex.DbType = DbType.Int32;
            ParameterPartUpSeqIndex.ParameterName = "@paramPartSeqIndex";
            UpdateMeasurementPartCommand.Parameters.Add(ParameterPartUpSeqIndex);
            ParameterPartUpSeqDepth = UpdateMeasurementPartCommand.CreateParameter();
            ParameterPartUpSeqDepth.DbType = DbType.Int32;
            ParameterPartUpSeqDepth.ParameterName = "@paramPartSeqDepth";
            UpdateMeasurementPartCommand.Parameters.Add(ParameterPartUpSeqDepth);
            ParameterPartUpUserCycle = UpdateMeasurementPartCommand.CreateParameter();
            ParameterPartUpUserCycle.DbType = DbType.Int32;
            ParameterPartUpUserCycle.ParameterName = "@paramPartUserCycle";
            UpdateMeasurementPartCommand.Parameters.Add(ParameterPartUpUserCycle);
            ParameterPartUpMuxChannel = UpdateMeasurementPartCommand.CreateParameter();
            ParameterPartUpMuxChannel.DbType = DbType.Int32;
            ParameterPartUpMuxChannel.ParameterName = "@paramPartMuxChannel";
            UpdateMeasurementPartCommand.Parameters.Add(ParameterPartUpMuxChannel);
            ParameterPartUpWEXChannel = UpdateMeasurementPartCommand.CreateParameter();
            ParameterPartUpWEXChannel.DbType = DbType.Int32;
            ParameterPartUpWEXChannel.ParameterName = "@paramPartWEXChannel";
            UpdateMeasurementPartCommand.Parameters.Add(ParameterPartUpWEXChannel);
            ParameterPartUpMeasValue = UpdateMeasurementPartCommand.CreateParameter();
            ParameterPartUpMeasValue.DbType = DbType.Double;
            ParameterPartUpMeasValue.ParameterName = "@paramPartmeasvalue";
            UpdateMeasurementPartCommand.Parameters.Add(ParameterPartUpMeasValue);
        }

        private void IDFInsertNewMeasurement(ref byte[] mt, SQLiteTransaction tra)
        {
            // Inserts only the mt blob; start_time and end_time are filled later by
            // IDFUpdateStartTime and IDFUpdateEndTime.
            using (SQLiteCommand insertMethodCommand = new SQLiteCommand("INSERT INTO measurement (mt) VALUES (@mt)", dbConnectionWriter, tra))
            {
                insertMethodCommand.Parameters.Add("@mt", DbType.Binary).Value = mt;
                insertMethodCommand.ExecuteNonQuery();
                insertMethodCommand.Parameters.Clear();
            }

            // This query is not bound to the transaction, but last_insert_rowid is per connection
            // and so still returns the rowid just inserted.
            using (SQLiteCommand lastinsertidCommand = new SQLiteCommand("SELECT last_insert_rowid() FROM measurement", dbConnectionWriter))
            {
                MeasurementID = Convert.ToInt32(lastinsertidCommand.ExecuteScalar());
                // A measurement row whose rowid is not 1 sets MeasurementPartIDNew, so
                // pretreatment before its first part points one past the last part.
                if (MeasurementID != 1)
                { MeasurementPartIDNew = true; }
            }
        }

        private void IDFInsertMethodParameters(Dictionary<string, string> parameters, SQLiteTransaction tra)
        {
            // Rows are inserted sorted by key with the default string comparer, each as
            // (MeasurementID, key, value); placeholders such as :DbFileName in the values are
            // replaced later by IDFUpdateMethodParameters.
            foreach (KeyValuePair<string, string> element in parameters.OrderBy(key => key.Key))
            {
                using (SQLiteCommand methodCommand = new SQLiteCommand("INSERT INTO method (measurement_id, k, v) VALUES (@id, @k, @v)", dbConnectionWriter, tra))
                {
                    methodCommand.Parameters.Add("@id", DbType.Int32).Value = MeasurementID;
                    methodCommand.Parameters.Add("@k", DbType.String).Value = element.Key;
                    methodCommand.Parameters.Add("@v", DbType.String).Value = element.Value;
                    methodCommand.ExecuteNonQuery();
                    methodCommand.Parameters.Clear();
                }
            }
        }
        private void IDFUpdateMethodParameters(String Key, String Parameter, String Value)
        {
            // Replaces every occurrence of the placeholder in the value of the matching key for
            // the current measurement. Example: File :DbFileName becomes File run.db. Once
            // replaced the placeholder is gone, so a second call with it changes nothing;
            // exceptions reach the caller.
            using (SQLiteCommand updateMethodCommand = new SQLiteCommand("UPDATE method SET v = REPLACE(v, @p, @v) WHERE measurement_id = @id AND k = @k", dbConnectionWriter))
            {
                updateMethodCommand.Parameters.Add("@id", DbType.Int32).Value = MeasurementID;
                updateMethodCommand.Parameters.Add("@p", DbType.String).Value = Parameter;
                updateMethodCommand.Parameters.Add("@k", DbType.String).Value = Key;
                updateMethodCommand.Parameters.Add("@v", DbType.String).Value = Value;
                updateMethodCommand.ExecuteNonQuery();
                updateMethodCommand.Parameters.Clear();
            }
        }
        private void IDFInsertDeviceRecord(string devicerecord, SQLiteTransaction tra)
        {
            // Turns text of the form DeviceRecord(k1:v1, k2:v2) into rows by removing the prefix,
            // every closing parenthesis and every space, then splitting on commas and colons.
            // Example: DeviceRecord(Port:A 1, Fw:3) gives (Port, A1) and (Fw, 3); spaces inside
            // values are lost too.
            devicerecord = devicerecord.Replace("DeviceRecord(", "");
            devicerecord = devicerecord.Replace(")", "");
            devicerecord = devicerecord.Replace(" ", "");
            string[] devrecord = devicerecord.Split(',');
            using (SQLiteCommand methodCommand = new SQLiteCommand("INSERT INTO devicerecord (measurement_id, k, v) VALUES (@id, @k, @v)", dbConnectionWriter, tra))
            {
                foreach (string element in devrecord)
                {
                    // Only the text between the first and second colon is kept as the value, with
                    // NUL characters stripped. An element without a colon throws, which makes
                    // IDFStoreMethod roll back the measurement.
                    string[] entry = element.Split(':');
                    methodCommand.Parameters.Add("@id", DbType.Int32).Value = MeasurementID;
                    methodCommand.Parameters.Add("@k", DbType.String).Value = entry[0];
                    methodCommand.Parameters.Add("@v", DbType.String).Value = entry[1].Replace("\0",string.Empty);
                    methodCommand.ExecuteNonQuery();
                    methodCommand.Parameters.Clear();
                }
            }
        }
        private void IDFInsertPublicVars(string publicvars, SQLiteTransaction tra)
        {
            // Flattens PublicVariables text into key/value rows, using each AC or DC entry as a
            // prefix for the keys after it. Example: PublicVariables(AC:RFraPublicVar(f:1, g:2),
            // DC:RScanPublicVar(h:3)) becomes AC:-|f:1|g:2|DC:-|h:3, giving rows AC.f=1, AC.g=2
            // and DC.h=3.
            publicvars = publicvars.Replace("PublicVariables(", "");
            publicvars = publicvars.Replace("RFraPublicVar(", "-|");
            publicvars = publicvars.Replace("RScanPublicVar(", "-|");
            publicvars = publicvars.Replace(", ", "|");
            publicvars = publicvars.Replace(")", "");
            publicvars = publicvars.Replace(" ", "");
            string[] vars = publicvars.Split('|');
            using (SQLiteCommand methodCommand = new SQLiteCommand("INSERT INTO publicvars (measurement_id, k, v) VALUES (@id, @k, @v)", dbConnectionWriter, tra))
            {
                // Keys before the first AC or DC entry get no prefix; the AC and DC entries
                // themselves are not stored.
                string offset = "";
                foreach (string element in vars)
                {
                    string[] entry = element.Split(':');
                    // An element without a colon makes entry[1] throw, which rolls back the whole
                    // measurement in IDFStoreMethod.
                    if (entry[0] != "AC" && entry[0] != "DC")
                    {
                        methodCommand.Parameters.Add("@id", DbType.Int32).Value = MeasurementID;
                        methodCommand.Parameters.Add("@k", DbType.String).Value = offset + entry[0];
                        methodCommand.Parameters.Add("@v", DbType.String).Value = entry[1].Replace("\0", string.Empty);
                        methodCommand.ExecuteNonQuery();
                        methodCommand.Parameters.Clear();
                    }
                    else
                        offset = entry[0] + ".";
                }
            }
        }

    }
}
