/*
 * Abstract base for a connected instrument served through the data server's service interfaces:
 * subclasses supply the raw transport (packet and byte writes, reads, modem status), and this
 * class adds connection state, measurement storage and device queries on top. PacketHandlerWrite
 * checks each outgoing packet and can drop or redirect commands such as run start, method storage
 * or batch start, while PacketHandlerStore decides for each received packet whether it is stored
 * or consumed as a reply. Request methods set a reply counter to 0, write a request, poll
 * WaitForState until PacketHandlerStore advances the counter, then set it back to -1 for idle.
 * Live data goes from a read thread to a write thread into raw storage, and WriteToIDF mirrors
 * processed records into the StorageIDF database, which is closed at end of measurement or batch.
 * Initialize must run first, since it creates the Processor and Status used everywhere else.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using Thrift.Transport;
using Thrift.Protocol;
using NLog;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using ThriftDataServer;
using ThriftDataServerManager;
using Shared;

namespace DataServer.Device
{
    public abstract class DeviceBase : ThriftDataServer.DataServerService.Iface, ThriftDataServer.DataServerService.ISync
    {
        static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly DeviceNameHelper deviceNameHelperMethod = new DeviceNameHelper();
        private readonly DeviceSettingsDtoMapper deviceSettingsDtoMapper = new DeviceSettingsDtoMapper();
        /// <summary>
        /// Path of the temporary file that StoreMethod writes the last method packet to and
        /// StartNewMeasurement reads back; Initialize builds it from the active measurements
        /// folder, the file prefix and the serial number.
        /// </summary>
        private String MethodFilename;
        /// <summary>
        /// Whether the method file may be deleted at the next end of measurement in WriteToIDF.
        /// StoreMethod clears it when a method file already exists, so the first EOM after that
        /// only sets it again and the following EOM deletes the file.
        /// </summary>
        private bool MethodFilename_Del = false;
        /// <summary>
        /// Reply counter for SynchronizeDateTime: -1 is idle, 0 means a time or date packet was
        /// just sent, and a C_RESPONSE moves it to 1.
        /// </summary>
        private int DateTimeState;
        /// <summary>
        /// Counts the device record exchange: 0 after the host record is sent, 1 once the
        /// DEVICE_RECORD reply arrives, then 2 and 3 as the two CHARS_OUT replies are kept in
        /// DeviceRecordPacket and HardwarePropertiesPacket. SetCalibrationData also waits on it
        /// reaching 1.
        /// </summary>
        private int DeviceRecordState;
        private Packet DeviceRecordPacket = null;
        private Packet HardwarePropertiesPacket = null;
        /// <summary>
        /// Counter for Send4byteQuery; while it is 0 the next CHARS_OUT packet becomes QueryResult
        /// and the counter moves to 1.
        /// </summary>
        internal int QueryState;
        internal Packet QueryResult
        {
            get;
            set;
        }
        internal String SerialNumber
        {
            get;
            set;
        }
        internal String DisplaySerialNumber
        {
            get;
            set;
        }
        /// <summary>
        /// Current manual cycle number; PacketHandlerStore inserts a progress packet with it on
        /// each flagged 0x70 packet and increments it afterwards, and EOM resets it to 1.
        /// </summary>
        internal ushort ManualCycle;
        /// <summary>
        /// Set by PacketHandlerStore when the C and M response packets arrive; callers can poll
        /// them with WaitForResponse.
        /// </summary>
        internal bool ReceivedCresponse;
        internal bool ReceivedMresponse;
        /// <summary>
        /// Counts the calibration exchange: 0 after the request, 1 once its CHARS_OUT reply is kept
        /// in CalibrationDataPacket, 2 once the EIS reply is kept in EISCalibrationDataPacket.
        /// </summary>
        private int CalibrationDataState;
        private Packet CalibrationDataPacket = null;
        private Packet EISCalibrationDataPacket = null;
        /// <summary>
        /// Fast scan driver created by StartNewMeasurement in fast scan mode; AbortFastScan ends
        /// the wait loops in the EOM handler early and is set when the driver fails to initialize
        /// or an ABORT_FS stop arrives.
        /// </summary>
        private FastScanDriver FSDriver = null;
        private bool AbortFastScan = false;
        internal DeviceStatus Status
        {
            get;
            set;
        }
        internal event EventHandler<DeviceStatusEventArgs> StatusChanged;
        internal event EventHandler<MeasurementAddedEventArgs> OnMeasurementAdded;
        /// <summary>
        /// Temperature logging settings taken from AddDeviceTempLogInfo; SetDeviceTemperature_
        /// forwards a reading only when control is on, the source is not external and the reported
        /// source equals TempSource.
        /// </summary>
        public bool TempControl = false;
        public bool TempExternal = false;
        public TDeviceTempSource TempSource = TDeviceTempSource.NONE;
        /// <summary>
        /// Selects between the two device families for queries, firmware thresholds and reported
        /// device type; Initialize sets it to false.
        /// </summary>
        protected bool Atmel;
        internal PacketProcessor Processor;
        internal StorageDatabase StorageIDF
        {
            get;
            set;
        }
        /// <summary>
        /// Set when the abort character 0x08 is written and cleared again when START_RUN0 begins a
        /// new run.
        /// </summary>
        internal bool AbortPackage;
        /// <summary>
        /// Counts firmware-version replies whose first byte is 'A' or 'a'; WaitForHandshake needs
        /// it to reach 2, and GetDeviceRecord only queries the device when it is exactly 2.
        /// </summary>
        protected int HandshakeState
        {
            get;
            set;
        }
        internal BatchAbortCode BatchAbortCode
        {
            get;
            set;
        }
        /// <summary>
        /// When set, writing the abort character also turns off Processor.ProcessData.
        /// </summary>
        internal bool FileFromDs;
        /// <summary>
        /// Suppresses the standby packet in SendDisconnectPacket; Connect clears it on every
        /// connect.
        /// </summary>
        internal bool SkipDisconnectPacket
        {
            get;
            set;
        }
        /// <summary>
        /// Compared against the thresholds in UseTPackage; GetDeviceRecord sets it to 0 when the
        /// handshake never reached 2.
        /// </summary>
        internal short FirmwareVersion
        {
            get;
            set;
        }
        /// <summary>
        /// Each Thread runs the loop of its wrapper object (ReadPacketsThread,
        /// ProcessAndStorePacketsThread); the wrappers are kept to request stops, pause, resume and
        /// switch storage.
        /// </summary>
        protected Thread readThreadBase = null;
        internal ThreadReadFromDevice readThread = null;
        private Thread writeThreadBase = null;
        internal ThreadWriteToStorage writeThread = null;
        /// <summary>
        /// Storage the client is currently reading through ReadPacket and ReadSuperPacket;
        /// CheckForEndOfStorage deletes and clears it once fully read.
        /// </summary>
        internal IStorageInterface Storage;
        /// <summary>
        /// Id returned by IDFStoreMethod for the current measurement and sent out with
        /// OnMeasurementAdded.
        /// </summary>
        internal int MeasurementID;
        /// <summary>
        /// Task running StartNewBatchMethod for the batch received last.
        /// </summary>
        internal Task BatchTask = null;

        /// <summary>
        /// Transport primitives each concrete device supplies; every other member reaches the
        /// hardware only through these.
        /// </summary>
        public abstract RESULT WritePacket(Packet p);
        public abstract RESULT Write(byte[] data);
        internal abstract int Read(byte[] buffer, int offset, int size);
        internal abstract int ReadByte();
        internal abstract bool CanRead();
        internal abstract bool DataAvailable();
        internal abstract RESULT GetModemStatus(out bool cts, out bool dsr);

        /// <summary>
        /// Default pre-connect step connects directly; subclasses can put work before Connect by
        /// overriding it.
        /// </summary>
        public virtual RESULT PreConnect()
        {
            return Connect();
        }
        /// <summary>
        /// Marks the device connected and raises the status event, and clears SkipDisconnectPacket
        /// so the next disconnect sends the standby packet again.
        /// </summary>
        public virtual RESULT Connect()
        {
            Status.Connection = ConnectionStatus.CONNECTED;
            OnStatusChanged();
            SkipDisconnectPacket = false;
            return RESULT.OK;
        }
        /// <summary>
        /// Records whether the requested test-mode float setting differs from the current one
        /// before connecting, so a GetDeviceRecord call made during Connect sees the changed flag
        /// and fetches a new record; the flag is cleared after Connect returns. Example: current
        /// false and requested true make the flag true for the duration of Connect.
        /// </summary>
        public RESULT ConnectTest(bool measuredFloats)
        {
            Processor.Config.TestModeMeasuredFloatingPointsChanged = !(Processor.Config.TestModeMeasuredFloatingPoints == measuredFloats);
            Processor.Config.TestModeMeasuredFloatingPoints = measuredFloats;
            RESULT ret = Connect();
            Processor.Config.TestModeMeasuredFloatingPointsChanged = false;
            return ret;
        }
        /// <summary>
        /// Restores reading after a client reconnects. Without a batch, a missing Storage is
        /// replaced by new temporary storage handed to the write thread, otherwise the existing
        /// reader is reopened; with a batch, the index is replayed into the write queue and Storage
        /// becomes the write thread's current storage. Returns MEASURING while a measurement or
        /// batch is active, otherwise OK.
        /// </summary>
        public virtual RESULT ReConnect()
        {
            if (Processor.BatchStorage == null)
            {
                if (Storage == null)
                {
                    IStorageInterface newStorage = CreateNewStorage(false);
                    writeThread.SwitchStorage(newStorage);
                }
                else
                {
                    Storage.OpenReader(true);
                }
            }
            else
            {
                OpenBatchStorage();
                Storage = writeThread.GetStorage();
            }

            RESULT ret;
            if (Status.Measuring || Processor.BatchStorage != null)
            {
                ret = RESULT.MEASURING;
            }
            else
            {
                ret = RESULT.OK;
            }

            Status.Connection = ConnectionStatus.CONNECTED;
            OnStatusChanged();
            return ret;
        }
        /// <summary>
        /// ABORT during a measurement marks the processed database as aborted and stamps its end
        /// time. TERMINATE skips the status event. Every option except CONTINUE stops and joins the
        /// write thread and then the read thread, then calls Delete on the read storage and the
        /// processed database and removes the batch index and method files; CONTINUE only closes
        /// the reader so a later ReConnect can reopen it.
        /// </summary>
        public virtual RESULT Disconnect(DisconnectOptions option)
        {
            if (option == DisconnectOptions.ABORT && Status.Measuring && StorageIDF != null)
            {
                StorageIDF.MethodAborted = true;
                StorageIDF.IDFUpdateEndTime(DateTime.Now);
            }

            Status.Connection = ConnectionStatus.DISCONNECTED;
            if (option != DisconnectOptions.TERMINATE)
            {
                OnStatusChanged();
            }
            if (option != DisconnectOptions.CONTINUE)
            {
                // The batch index file name is taken before the threads stop, and the file is
                // removed only after both threads are joined and the storages deleted.
                String batchStorageFilename = "";
                if (Processor.BatchStorage != null)
                {
                    batchStorageFilename = Processor.BatchStorage.Filename;
                    BatchAbortCode = BatchAbortCode.Batch;
                }

                if (writeThread != null)
                {
                    writeThread.RequestStop();
                    // LoadFile can create the write thread without starting it, and Thread.Join
                    // throws on a thread that was never started.
                    if (writeThreadBase.ThreadState != ThreadState.Unstarted)
                    {
                        writeThreadBase.Join();
                    }
                    writeThread = null;
                }

                if (readThread != null)
                {
                    readThread.RequestStop();
                    readThreadBase.Join();
                    readThread = null;
                }

                if (Storage != null)
                {
                    Storage.Delete();
                    Storage = null;
                }
                if (StorageIDF != null)
                {
                    StorageIDF.Delete();
                    StorageIDF = null;
                }
                if (batchStorageFilename != "")
                {
                    DeleteFile(batchStorageFilename);
                }
                // The method file goes as well, so the next StoreMethod starts without an existing
                // file.
                Utils.Delete(MethodFilename);
            }
            else
            {
                // CONTINUE keeps threads and storage alive and only releases the reader.
                Storage?.CloseReader();
            }
            return RESULT.OK;
        }

        /// <summary>
        /// Returns 0 when no storage is open for reading.
        /// </summary>
        public virtual long GetAvailableBytes()
        {
            if (Storage != null)
            {
                return Storage.GetAvailableBytes();
            }
            return 0;
        }
        /// <summary>
        /// Reads the next packet for the client, taking the write thread's storage when none is
        /// open; with no storage at all the returned packet stays empty. CheckForEndOfStorage then
        /// deletes and clears a fully read storage, so the next call picks up whatever the write
        /// thread holds next.
        /// </summary>
        public virtual Packet ReadPacket()
        {
            Packet p = new Packet();
            if (Storage == null)
            {
                Storage = writeThread?.GetStorage();
            }
            Storage?.ReadPacket(ref p);
            CheckForEndOfStorage();
            return p;
        }
        /// <summary>
        /// Same flow as ReadPacket, but reads through the storage's ReadSuperPacket.
        /// </summary>
        public virtual Packet ReadSuperPacket()
        {
            Packet p = new Packet();
            if (Storage == null)
            {
                Storage = writeThread?.GetStorage();
            }
            Storage?.ReadSuperPacket(ref p);
            CheckForEndOfStorage();
            return p;
        }
        /// <summary>
        /// Base devices accept no USB commands.
        /// </summary>
        public virtual RESULT ExecuteUSBDeviceCommand(String command)
        {
            return RESULT.FAILED;
        }
        /// <summary>
        /// Reopens a saved file for the client. Names with the measurement prefix must resolve
        /// inside the active measurements folder and exist; names with the test prefix are replayed
        /// on a background task by LoadRawData; any other name is ignored and still returns OK.
        /// </summary>
        public virtual RESULT LoadFile(String filename)
        {
            RESULT ret = RESULT.OK;
            if (filename.StartsWith(Config.MeasurementFilePrefix))
            {
                if (IsInsideFolder(Config.ActiveMeasurementsPath, Config.ActiveMeasurementsPath + filename) &&
                    File.Exists(Config.ActiveMeasurementsPath + filename))
                {
                    // With no read thread the file becomes Storage directly; database files open
                    // as StorageDatabase and all others as StorageFile.
                    if (readThread == null)
                    {
                        //Open storage
                        if (filename.EndsWith(Config.PostFixDatabase))
                        {
                            Storage = new StorageDatabase(filename);
                        }
                        else
                        {
                            Storage = new StorageFile(filename);
                        }

                        //Check type
                        if (filename.EndsWith(Config.PostFixBatchIndexDB))
                        {
                            // OpenBatchStorage needs a write thread, so one is created here
                            // without starting it. BatchStorage is set only for the replay and
                            // cleared again so that later calls to CreateNewStorage do not treat
                            // new storage as a batch log.
                            StartWriteToStorageThread(false);
                            Processor.BatchStorage = (StorageDatabase)Storage;
                            OpenBatchStorage();
                            Storage = writeThread.GetStorage();
                            Processor.BatchStorage = null;
                        }
                        else
                        {
                            // A plain measurement file gets an end-of-measurement marker if it
                            // lacks one, so its end can be detected while reading.
                            Storage.OpenReader(true);
                            CheckForEndOfMeasurement(ref Storage);
                        }
                    }
                    else
                    {
                        // With a read thread running, the file is queued in the write thread
                        // instead of replacing Storage, and the write thread then switches to new
                        // temporary storage through SwitchStorage.
                        IStorageInterface newStorage;
                        if (filename.EndsWith(Config.PostFixDatabase))
                        {
                            newStorage = new StorageDatabase(filename);
                        }
                        else
                        {
                            newStorage = new StorageFile(filename);
                        }

                        if (filename.EndsWith(Config.PostFixBatchIndexDB))
                        {
                            Processor.BatchStorage = (StorageDatabase)newStorage;
                            OpenBatchStorage();
                            Processor.BatchStorage = null;
                        }
                        else
                        {
                            newStorage.OpenReader(true);
                            CheckForEndOfMeasurement(ref newStorage);
                            writeThread.EnqueueStorage(newStorage);
                        }

                        IStorageInterface s = CreateNewStorage(false);
                        writeThread.SwitchStorage(s);
                    }
                }
                else
                {
                    logger.Warn("File {0} does not exist", filename);
                    ret = RESULT.FAILED;
                }
            }
            else if (filename.StartsWith(Config.TestFilePrefix))
            {
                // Only the folder is checked here; the file is opened later by LoadRawData.
                if (IsInsideFolder(Config.ActiveMeasurementsPath, Config.ActiveMeasurementsPath + filename))
                {
                    Task.Factory.StartNew(() => { LoadRawData(filename); });
                }
                else
                {
                    logger.Warn("File {0} is not in the measurement folder", filename);
                    ret = RESULT.FAILED;
                }
            }

            return ret;
        }
        /// <summary>
        /// Replays a raw data file as if it came from the device: the read thread is asked to stop,
        /// the write thread gets new measurement storage, and each packet of the file is pushed
        /// into the read thread's packet buffer. Does nothing without a read thread, and logs
        /// exceptions instead of throwing since it runs on a background task.
        /// </summary>
        private void LoadRawData(String filename)
        {
            try
            {
                if (readThread != null)
                {
                    readThread.RequestStop();

                    StorageDatabase storage = new StorageDatabase(filename);
                    storage.OpenReader(true);
                    IStorageInterface newStorage = CreateNewStorage(true);
                    writeThread.SwitchStorage(newStorage);
                    while (!storage.End(true))
                    {
                        Packet p = new Packet();
                        storage.ReadPacket(ref p);
                        readThread.packetBuffer.Enqueue(p);
                    }
                    storage.CloseReader();
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in LoadRawData: ");
            }
        }
        /// <summary>
        /// Appends two packets to a storage lacking an end of measurement: an EOM packet with data
        /// 0xff, 0xff, then a packet of id 0x4c43 carrying the storage's own file name in ASCII.
        /// Each is converted by Processor.RawToData before being written, and the writer is opened
        /// and closed around them.
        /// </summary>
        private void CheckForEndOfMeasurement(ref IStorageInterface s)
        {
            if (!s.HasEndOfMeasurement())
            {
                s.OpenWriter();
                Packet packet = new Packet
                {
                    Id = (int)PacketID.EOM,
                    Data = new byte[] { 0xff, 0xff }
                };
                byte[] pData = Processor.RawToData(ref packet);
                s.Write(ref packet, pData);

                packet = new Packet
                {
                    Id = 0x4c43,
                    Data = System.Text.Encoding.ASCII.GetBytes(s.Filename)
                };
                pData = Processor.RawToData(ref packet);
                s.Write(ref packet, pData);
                s.CloseWriter();
            }
        }
        /// <summary>
        /// Mirrors processed state into the processed database after a packet with the given id was
        /// handled: pending progress records for each channel, then each collected point with its
        /// data reduction and FRA entry, then LSV and analog data, and finally work for the id
        /// itself such as start and end times, method storage or closing the file. Does nothing
        /// when no processed database is open.
        /// </summary>
        internal void WriteToIDF(int id, ref byte[] processedData)
        {
            if (StorageIDF != null)
            {
                int k;

                for (k = 0; k < Processor.Config.TOTAL_Channels; k++)
                {
                    PacketProcessorData.IDFProgressRecord progress_record = Processor.Config.IDFprogressList.ProgressRecord[k];
                    // Every record with data is stored; the flag passed is true only for records
                    // in DefaultInserted state, and afterwards each stored record moves to
                    // RunningProgress.
                    if (progress_record.HasData)
                    {
                        StorageIDF.IDFStoreProgress(ref Processor.Config.IDFprogressList.ProgressRecord[k], (Processor.Config.IDFprogressList.ProgressRecord[k].RecordState == PacketProcessorData.ProgressRecordState.DefaultInserted));
                        Processor.Config.IDFprogressList.ProgressRecord[k].RecordState = PacketProcessorData.ProgressRecordState.RunningProgress;
                    }
                }

                if (Processor.Config.IDFpoints.Count > 0)
                {
                    for (int i = 0; i < Processor.Config.IDFpoints.Count; i++)
                    {
                        PacketProcessorData.IDFPointRecord point_record = Processor.Config.IDFpoints[i];

                        // A point whose channel still has a New progress record gets that record
                        // stored first, so the point can take its MeasurementPartID.
                        if (Processor.Config.IDFprogressList.ProgressRecord[point_record.WEXChannel].RecordState == PacketProcessorData.ProgressRecordState.New)
                        {
                            StorageIDF.IDFStoreProgress(ref Processor.Config.IDFprogressList.ProgressRecord[point_record.WEXChannel], false);
                            Processor.Config.IDFprogressList.ProgressRecord[point_record.WEXChannel].RecordState = PacketProcessorData.ProgressRecordState.DefaultInserted;
                        }
                        point_record.MeasurementPartID = Processor.Config.IDFprogressList.ProgressRecord[point_record.WEXChannel].MeasurementPartID;

                        StorageIDF.IDFStorePoint(point_record);
                        StorageIDF.IDFProcessDataReduction(point_record, Processor.Config.MeasTrackerList.MeasurementInfoTracker[point_record.WEXChannel]);
                        // FRA data is paired with points by index, so the i-th FRA entry is stored
                        // with the i-th point only while such an entry exists.
                        if (Processor.Config.IDFfra.HasData && i < Processor.Config.IDFfra.IDFFraData.Count)
                        {
                            StorageIDF.IDFStoreFRA(Processor.Config.IDFfra.IDFFraData[i]);
                        }
                    }
                }

                if (Processor.Config.IDFlsv.HasData)
                {
                    StorageIDF.IDFStoreLSV(Processor.Config.IDFlsv);
                }

                if (Processor.Config.IDFanalog.HasData)
                {
                    StorageIDF.IDFStoreAnalog(Processor.Config.IDFanalog);
                }

                switch (id)
                {
                    case (int)PacketID.OFF_DATA:
                    case (int)PacketID.PRE_DATA:
                        // OCP data takes precedence; pre data is stored only when no OCP data is
                        // present.
                        if (Processor.Config.IDFocp.HasData)
                        {
                            StorageIDF.IDFStoreOcp(Processor.Config.IDFocp);
                        }
                        else if (Processor.Config.IDFpre.HasData)
                        {
                            StorageIDF.IDFStorePre(Processor.Config.IDFpre);
                        }
                        break;
                    case (int)PacketID.PEXE:
                        // Start time comes from StartRecord; during a batch the NotContentIndexed
                        // attribute is set on the file here and is cleared on the RMETHOD and
                        // CloseIDF paths.
                        DateTime startTime = GetDateTime(Processor.Config.StartRecord);
                        StorageIDF.IDFUpdateStartTime(startTime);
                        StorageIDF.IDFUpdateStepAndInterval(Processor.Config.FE_Step, Processor.Config.scanproperties.interval_time);
                        if (Processor.BatchStorage != null)
                        {
                            FileAttributes attributes = File.GetAttributes(StorageIDF.Filepath);
                            attributes = attributes | FileAttributes.NotContentIndexed;
                            File.SetAttributes(StorageIDF.Filepath, attributes);
                        }
                        break;
                    case (int)PacketID.PEXEND:
                        DateTime endTime = GetDateTime(Processor.Config.EndRecord);
                        StorageIDF.IDFUpdateEndTime(endTime);
                        break;
                    case (int)PacketID.UPDATE_PACKET:
                        StorageIDF.ProcessUpdatePackage(ref processedData);
                        break;
                    case (int)PacketID.RMETHOD:
                        // Outside a batch the metadata is written for each measurement;
                        // StartNewBatchMethod writes the same entries once for a whole batch.
                        if (Processor.BatchStorage == null)
                        {
                            StorageIDF.InsertMetadata("DataSecure", this.Processor.Config.DataSecureSn);
                            StorageIDF.InsertMetadata("DataSecureVers", this.Processor.Config.DataSecureVers);
                            StorageIDF.InsertMetadata("DeviceAlias", this.DisplaySerialNumber);
                        }
                        // Storing the method yields MeasurementID, which the transaction timer
                        // start and the OnMeasurementAdded event follow.
                        MeasurementID = StorageIDF.IDFStoreMethod(ref Processor.Config.Method, ref processedData);
                        if (Processor.BatchStorage != null)
                        {
                            FileAttributes attributes = File.GetAttributes(StorageIDF.Filepath);
                            attributes = attributes & ~FileAttributes.NotContentIndexed;
                            File.SetAttributes(StorageIDF.Filepath, attributes);
                        }
                        StorageIDF.StartTransactionTimer();
                        _OnMeasurementAdded(this, new MeasurementAddedEventArgs
                        {
                            SerialNumber = SerialNumber,
                            FileName = StorageIDF.Filename,
                            Id = MeasurementID
                        });
                        break;
                    case (int)PacketID.EOM:
                        StorageIDF.StopTransactionTimer();
                        // Outside a batch the database is closed at each measurement's end; in a
                        // batch it stays open until EOB.
                        if (Processor.BatchStorage == null)
                        {
                            CloseIDF();
                        }
                        // The method file is deleted unless StoreMethod found an existing one, in
                        // which case only the flag is set again for the next EOM.
                        if (MethodFilename_Del)
                        {
                            Utils.Delete(MethodFilename);
                        }
                        else
                        {
                            MethodFilename_Del = true;
                        }
                        break;
                    case (int)PacketID.EOB:
                        CloseIDF();
                        break;
                }
            }
        }
        /// <summary>
        /// Closes the processed database writer. Normal runs have NotContentIndexed removed and
        /// rechecked; service runs have the file deleted from the measurements folder and IsService
        /// cleared. Either way StorageIDF and the file appendix are reset, so the next measurement
        /// creates a new database.
        /// </summary>
        private void CloseIDF()
        {
            StorageIDF.CloseWriter();
            if (!Status.IsService)
            {
                try
                {
                    FileAttributes attributes = File.GetAttributes(StorageIDF.Filepath);
                    attributes = attributes & ~FileAttributes.NotContentIndexed;
                    File.SetAttributes(StorageIDF.Filepath, attributes);
                    attributes = File.GetAttributes(StorageIDF.Filepath);
                    if (attributes.HasFlag(FileAttributes.NotContentIndexed))
                    {
                        logger.Error("Failed to remove attribute");
                    }
                }
                catch (Exception x)
                {
                    logger.Error(x, "Exception in setting attribute");
                }
            }
            else
            {
                DeleteFile(Config.MeasurementsPath + StorageIDF.Filename);
                Status.IsService = false;
            }
            StorageIDF = null;
            Config.MeasurementAppendix = String.Empty;
        }
        /// <summary>
        /// Rebuilds a timestamp from the 8-byte layout that FillCurrentDateTime writes: year is
        /// byte 0 times 100 plus byte 1, then month, day, hour, minute and second, with byte 7
        /// passed as the millisecond argument. Out-of-range bytes make the constructor throw, and
        /// then the current local time is returned after logging the raw bytes.
        /// </summary>
        private DateTime GetDateTime(PacketProcessorData.RmethodRecord record)
        {
            try
            {
                return new DateTime(record.TimeStampByteArray[0] * 100 + record.TimeStampByteArray[1], record.TimeStampByteArray[2], record.TimeStampByteArray[3], record.TimeStampByteArray[4], record.TimeStampByteArray[5], record.TimeStampByteArray[6], record.TimeStampByteArray[7]);
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in GetDateTime. Received {0}.", BitConverter.ToString(record.TimeStampByteArray));
                return DateTime.Now;
            }
        }
        /// <summary>
        /// Accepts either a bare name with the measurement prefix, resolved under the active
        /// measurements folder, or a full path starting with one of the two measurement folders;
        /// either must still resolve inside that folder after normalisation. Deleting a batch index
        /// also deletes each raw file it references. Other names return OK without deleting
        /// anything.
        /// </summary>
        public virtual RESULT DeleteFile(String filename)
        {
            RESULT ret = RESULT.OK;
            if (filename.StartsWith(Config.MeasurementFilePrefix))
            {
                if (!IsInsideFolder(Config.ActiveMeasurementsPath, Config.ActiveMeasurementsPath + filename))
                {
                    logger.Warn("File {0} is not in the measurement folder", filename);
                    return RESULT.FAILED;
                }
                if (filename.EndsWith(Config.PostFixBatchIndexDB) && File.Exists(Config.ActiveMeasurementsPath + filename))
                {
                    DeleteBatchStorageFiles(filename);
                }
                ret = Utils.Delete(Config.ActiveMeasurementsPath + filename);
            }
            else if (filename.StartsWith(Config.ActiveMeasurementsPath) ||
                    filename.StartsWith(Config.MeasurementsPath))
            {
                if ((filename.StartsWith(Config.ActiveMeasurementsPath) && IsInsideFolder(Config.ActiveMeasurementsPath, filename)) ||
                    (filename.StartsWith(Config.MeasurementsPath) && IsInsideFolder(Config.MeasurementsPath, filename)))
                {
                    ret = Utils.Delete(filename);
                }
                else
                {
                    logger.Warn("File {0} is not in the measurement folder", filename);
                    ret = RESULT.FAILED;
                }
            }
            return ret;
        }
        /// <summary>
        /// Normalises both paths with Path.GetFullPath and checks that the full path begins with
        /// the root plus a trailing separator, so ".." segments cannot leave the folder and a
        /// sibling sharing the prefix does not match. Example: root C:\data and path C:\data2\x
        /// compare C:\data\ against C:\data2\x and fail. The comparison ignores case, an empty base
        /// means the current directory, and invalid paths return false.
        /// </summary>
        private static bool IsInsideFolder(String baseFolder, String path)
        {
            try
            {
                String root = Path.GetFullPath(String.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    root += Path.DirectorySeparatorChar;
                }
                String full = Path.GetFullPath(path);
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception e)
            {
                logger.Warn(e, "Invalid path {0}", path);
                return false;
            }
        }
        /// <summary>
        /// Base devices accept uploads without storing anything.
        /// </summary>
        public virtual RESULT UploadFile(String filename, Byte[] data)
        {
            return RESULT.OK;
        }

        public virtual RESULT SetDataSecureSettings(DataSecureDeviceSettings settings)
        {
            throw new NotSupportedException();
        }
        public virtual RESULT SetUSBDeviceSettings(USBDeviceSettings settings)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Returns the cached device record, fetching a new one when none is cached, when the
        /// serial number starts with "P", or when the test-mode float setting just changed.
        /// Fetching needs the handshake count at exactly 2, reads the record and hardware
        /// properties, syncs date and time if the record asks for it, fills extra fields by direct
        /// queries, and resets the counter to -1. A failed or skipped fetch returns a record with
        /// HasData false and the current FirmwareVersion.
        /// </summary>
        public virtual DeviceRecord GetDeviceRecord()
        {
            if (Processor.Config.Method.DeviceRecord == null || SerialNumber.StartsWith("P") || Processor.Config.TestModeMeasuredFloatingPointsChanged)
            {
                RESULT r = RESULT.FAILED;
                if (HandshakeState == 2)
                {
                    DeviceRecordState = 0;
                    r = RetrieveDeviceRecord();
                    if (r == RESULT.OK)
                    {
                        r = Processor.Config.ProcessDeviceRecord(ref DeviceRecordPacket);
                        if (r == RESULT.OK)
                        {
                            if (Processor.Config.RequiresDateTimeSync)
                            {
                                SynchronizeDateTime();
                            }

                            GetPipType();
                            GetDeviceSpecRev();
                            GetPldID();

                            // The hardware properties result replaces r, so a failure here also
                            // yields a record with HasData false.
                            r = Processor.Config.ProcessHardwareProperties(ref HardwarePropertiesPacket);

                            GetIpType();
                        }
                    }
                    DeviceRecordState = -1;
                }
                else
                {
                    logger.Warn("Can't retrieve device record, firmware too old");
                    FirmwareVersion = 0;
                }

                if (r != RESULT.OK)
                {
                    return new DeviceRecord { HasData = false, FirmwareVersion = FirmwareVersion };
                }
            }

            return Processor.Config.Method.DeviceRecord;
        }

        /// <summary>
        /// Derives capabilities from PConfig1 of the cached device record, so GetDeviceRecord must
        /// have filled it. The 16-bit value becomes a BitArray where, on a little-endian host,
        /// index n is bit n. Example: PConfig1 0x0102 sets bits 1 and 8, giving IsBiStat and, with
        /// bit 9 clear, IsMultistat. ApplyRealValues holds for firmware 993 to 2099 and from 2170
        /// on.
        /// </summary>
        public virtual DeviceSettings GetDeviceSettings()
        {
            DeviceName deviceName = deviceNameHelperMethod.GetDeviceName(Processor.Config.Method.DeviceRecord, Atmel);

            BitArray bits = new BitArray(BitConverter.GetBytes((ushort)Processor.Config.Method.DeviceRecord.PConfig1));

            DeviceSettingsDto deviceSettingsDto = new DeviceSettingsDto(deviceName)
            {
                DeviceType = Atmel ? DeviceType.XStat : DeviceType.XStat2,
                IsMultistat = bits[8] && !bits[9],
                IsBiStat = bits[1],
                HasLinScan = bits[2],
                HasCoulometer = bits[3],
                HasHiSens = bits[4],
                Has20V = bits[5],
                IsFra = bits[6],
                HasXr = bits[7] && deviceName != DeviceName.CompactStat,
                IsPip = bits[15],
                ApplyRealValues = (Processor.Config.Method.DeviceRecord.FirmwareVersion >= 993 && Processor.Config.Method.DeviceRecord.FirmwareVersion < 2100) || Processor.Config.Method.DeviceRecord.FirmwareVersion >= 2170
            };

            return deviceSettingsDtoMapper.Map(deviceSettingsDto);
        }

        /// <summary>
        /// Atmel devices get a fixed value of 15; others read the byte at address 0x31F and keep
        /// its low four bits, so 0x3A gives 10.
        /// </summary>
        private void GetPldID()
        {
            int ID;
            if (Atmel)
            {
                ID = 15;
            }
            else
            {
                ID = Mpc_readbyte(0x31F) & 0x0f;
            }
            Processor.Config.Method.DeviceRecord.PldID = (SByte)(ID);
        }
        /// <summary>
        /// Only Atmel devices whose DevRev high byte is 2 are queried; the first reply byte is
        /// taken as IPType when the second equals 1, otherwise IPType is 0. Other devices keep the
        /// value already in the record.
        /// </summary>
        private void GetIpType()
        {
            if (Atmel && ((UInt16)(Processor.Config.Method.DeviceRecord.DevRev)).Hi() == 2)
            {
                Byte b1 = 0;
                Byte b2 = 0;
                Byte b3 = 0;
                Byte b4 = 0;

                Send4byteQuery(0x1A, ref b1, ref b2, ref b3, ref b4);
                //Check if IP is OK
                if ((SByte)b2 == 1)
                {
                    Processor.Config.Method.DeviceRecord.IPType = (SByte)b1;
                }
                else
                {
                    Processor.Config.Method.DeviceRecord.IPType = 0;
                }
            }
        }
        /// <summary>
        /// Reads EEPROM addresses 10 and 11 as low and high byte. Example: 3 and 1 give 3 + 1 * 256
        /// = 259. Results below 1 become 1.
        /// </summary>
        private void GetDeviceSpecRev()
        {
            int specrev = Mpc_readeeprom(10);
            specrev += Mpc_readeeprom(11) * 256;
            if (specrev < 1)
                specrev = 1;
            Processor.Config.Method.DeviceRecord.DeviceSpecRev = (Int16)specrev;
        }

        /// <summary>
        /// Base devices accept any DataSecure version; subclasses can restrict it.
        /// </summary>
        internal virtual Boolean CheckDataSecureVersion(int MajorVersion, int MinorVersion)
        {
            return true;
        }

        /// <summary>
        /// Only Atmel devices are queried: the reply gives major and minor version, then the type
        /// as high and low byte, so 0x01 and 0x2C give 300. Other devices get type and versions of
        /// 0.
        /// </summary>
        private void GetPipType()
        {
            int piptype = 0;
            SByte majorIPver = 0;
            SByte minorIPver = 0;

            if (Atmel)
            {
                Byte piptypeH = 0;
                Byte piptypeL = 0;
                Byte majorIPverByte = 0;
                Byte minorIPverByte = 0;
                Send4byteQuery(0x81, ref majorIPverByte, ref minorIPverByte, ref piptypeH, ref piptypeL);
                majorIPver = (SByte)(majorIPverByte);
                minorIPver = (SByte)(minorIPverByte);
                piptype = (piptypeH << 8) | (piptypeL);
            }

            Processor.Config.Method.DeviceRecord.PipType = (short)piptype;
            Processor.Config.Method.DeviceRecord.PcbMajor = majorIPver;
            Processor.Config.Method.DeviceRecord.PcbMinor = minorIPver;
        }

        /// <summary>
        /// Sends the EEPROM address as low and high byte with command 126 and returns the first
        /// reply byte. Send4byteQuery leaves the bytes as passed when no reply arrives, so then the
        /// low address byte itself is returned.
        /// </summary>
        private Byte Mpc_readeeprom(UInt16 addr)
        {
            Byte m1 = (addr).Lo();
            Byte m2 = (addr).Hi();
            Byte m3 = 0;
            Byte m4 = 0;

            Send4byteQuery(126, ref m1, ref m2, ref m3, ref m4);
            return m1;
        }

        /// <summary>
        /// Same query form as Mpc_readeeprom but with command 200, returning the first reply byte,
        /// or the low address byte when no reply arrives.
        /// </summary>
        private Byte Mpc_readbyte(UInt16 addr)
        {
            byte b1 = (addr).Lo();
            byte b2 = (addr).Hi();
            byte b3 = 0;
            byte b4 = 0;

            Send4byteQuery(200, ref b1, ref b2, ref b3, ref b4);
            return b1;
        }

        /// <summary>
        /// Sends a 9-byte CHARS_IN packet with the command in byte 0 and waits about 1.5 s for
        /// PacketHandlerStore to capture the next CHARS_OUT as QueryResult. On success the four
        /// bytes are replaced by reply bytes 1 to 4; otherwise they keep their input values.
        /// QueryState returns to -1 either way.
        /// </summary>
        private void Send4byteQuery(Byte c1, ref Byte b1, ref Byte b2, ref Byte b3, ref Byte b4)
        {
            Packet packet = new Packet
            {
                Id = (int)PacketID.CHARS_IN,
                Data = new byte[9]
            };

            packet.Data[0] = c1;
            // Each argument is written as a 16-bit value whose zero high byte is overwritten by
            // the next copy, so bytes 1 to 4 hold b1 to b4 and byte 5 stays zero.
            BitConverter.GetBytes((Int16)b1).CopyTo(packet.Data, 1);
            BitConverter.GetBytes((Int16)b2).CopyTo(packet.Data, 2);
            BitConverter.GetBytes((Int16)b3).CopyTo(packet.Data, 3);
            BitConverter.GetBytes((Int16)b4).CopyTo(packet.Data, 4);

            QueryState = 0;
            WritePacket(packet);
            RESULT res = WaitForState(ref QueryState, 1);
            QueryState = -1;

            if (res == RESULT.OK && QueryResult.Data.Length > 0)
            {
                b1 = QueryResult.Data[1];
                b2 = QueryResult.Data[2];
                b3 = QueryResult.Data[3];
                b4 = QueryResult.Data[4];
            }
        }

        /// <summary>
        /// Returns cached calibration data, fetching it only when none is cached. The EIS part is
        /// fetched too when the fetched data has a non-zero Pi_id, and the last step's result
        /// decides: any failure returns data with HasData false and leaves the counter reset to -1.
        /// </summary>
        public virtual CalibrationData GetCalibrationData()
        {
            if (Processor.Config.Method.CalibrationData == null)
            {
                CalibrationDataState = 0;
                RESULT r = RetrieveCalibrationData();
                if (r == RESULT.OK)
                {
                    r = Processor.Config.ProcessCalibrationData(ref CalibrationDataPacket);
                    if (Processor.Config.Method.CalibrationData.Pi_id != 0)
                    {
                        r = RetrieveEISCalibrationData();
                        if (r == RESULT.OK)
                        {
                            r = Processor.Config.ProcessEISCalibrationData(ref EISCalibrationDataPacket);
                        }
                    }
                }
                CalibrationDataState = -1;

                if (r != RESULT.OK)
                {
                    return new CalibrationData
                    {
                        HasData = false
                    };
                }
            }

            return Processor.Config.Method.CalibrationData;
        }

        /// <summary>
        /// Stores the settings that SetDeviceTemperature_ checks before forwarding a reading.
        /// </summary>
        public void AddDeviceTempLogInfo(DeviceTempLogInfo temploginfo)
        {
            TempControl = temploginfo.TempControl;
            TempExternal = temploginfo.TempExternal;
            TempSource = temploginfo.TempSource;
        }

        /// <summary>
        /// Converts the data to a packet; when applying, writes it and waits for DeviceRecordState
        /// to reach 1, which PacketHandlerStore does on a DEVICE_RECORD reply. On success the cache
        /// is replaced by data, so GetCalibrationData returns it without asking the device. Without
        /// ApplyToDevice only the cache is updated.
        /// </summary>
        public virtual RESULT SetCalibrationData(CalibrationData data, bool ApplyToDevice)
        {
            RESULT ret = Processor.Config.CalibrationDataToPacket(ref data, out Packet packet);
            if (ret == RESULT.OK)
            {
                DeviceRecordState = 0;
                if (ApplyToDevice)
                {
                    ret = WritePacket(packet);
                }
                else
                {
                    ret = RESULT.OK;
                }
                if (ret == RESULT.OK)
                {
                    // Only a record sent to the device is answered.
                    ret = ApplyToDevice ? WaitForState(ref DeviceRecordState, 1) : RESULT.OK;
                    DeviceRecordState = -1;
                    if (ret == RESULT.OK)
                    {
                        Processor.Config.Method.CalibrationData = data;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Creates both measurement folders, fixes the method file path from the serial number, so
        /// SerialNumber must already be set, resets each reply counter to idle, creates the
        /// Processor and subscribes to its temperature event, and raises an initial disconnected
        /// status.
        /// </summary>
        internal void Initialize()
        {
            if (!Directory.Exists(Config.MeasurementsPath))
            {
                Directory.CreateDirectory(Config.MeasurementsPath);
            }
            if (!Directory.Exists(Config.ActiveMeasurementsPath))
            {
                Directory.CreateDirectory(Config.ActiveMeasurementsPath);
            }

            MethodFilename = String.Format("{0}{1}_{2}_method.tmp", Config.ActiveMeasurementsPath, Config.MeasurementFilePrefix, SerialNumber);
            MethodFilename_Del = true;

            DateTimeState = -1;
            DeviceRecordState = -1;
            CalibrationDataState = -1;
            QueryState = -1;
            ManualCycle = 1;
            ReceivedCresponse = false;
            ReceivedMresponse = false;

            // Processor must exist before OnStatusChanged below, which writes the measuring flag
            // into Processor.Config.
            Processor = new PacketProcessor(SerialNumber);
            Processor.receiveTemp += OnReceiveTemp;

            FSDriver = null;
            AbortFastScan = false;

            Atmel = false;

            Status = new DeviceStatus
            {
                Connection = ConnectionStatus.DISCONNECTED,
                Measuring = false,
                IsBatchMode = false
            };

            OnStatusChanged();
        }

        /// <summary>
        /// Forwards a temperature reported by the Processor to SetDeviceTemperature_, which decides
        /// whether it is sent on.
        /// </summary>
        internal void OnReceiveTemp(object sender, PexeEndedEventArgs e)
        {
            SetDeviceTemperature_(e.pExeEndResult, e.TempSource);
        }
        /// <summary>
        /// Subclasses can widen what counts as the end of a measurement; the base only accepts EOM.
        /// </summary>
        internal virtual bool IsEndOfMeasurement(int id)
        {
            return id == (int)PacketID.EOM;
        }

        /// <summary>
        /// Updates request counters and flags from each received packet and returns false for
        /// packets consumed as replies so they are not stored. Since counters are compared against
        /// their expected step, a reply only counts while the matching request is pending.
        /// </summary>
        internal virtual bool PacketHandlerStore(ref Packet packet)
        {
            Boolean tostore = true;

            switch (packet.Id)
            {
                case (int)PacketID.GET_FW_VERSION:
                    // 'A' or 'a' counts as a handshake step; 'p' is held back only while a device
                    // record request is in progress.
                    if (packet.Data[0] == 'A' || packet.Data[0] == 'a')
                    {
                        tostore = false;
                        HandshakeState++;
                    }
                    if (packet.Data[0] == 'p')
                    {
                        if (DeviceRecordState == 0)
                        {
                            tostore = false;
                        }
                    }
                    break;
                // With manual cycles on, a packet whose first byte has the top bit set starts a
                // new cycle: a progress packet with the current number is inserted and the number
                // then advances.
                case 0x70:
                    if (Processor.Config.ManualCycles && ((packet.Data[0] & 0x80) != 0))
                    {
                        InsertProgressPacket(ManualCycle++);
                    }
                    break;
                case (int)PacketID.C_RESPONSE:
                    // A pending date or time write counts this response as its acknowledgement.
                    if (DateTimeState == 0)
                    {
                        DateTimeState++;
                    }

                    ReceivedCresponse = true;
                    break;
                case (int)PacketID.ADC12_RESPONSE:
                    // Three little-endian bytes form the cycle number, e.g. 0x10, 0x02, 0x00 give
                    // 16 + 512 = 528, cut to 16 bits for the progress packet.
                    int c = packet.Data[0] + packet.Data[1] * 256 + packet.Data[2] * 256 * 256;
                    InsertProgressPacket((ushort)c);
                    break;
                case (int)PacketID.M_RESPONSE:
                    ReceivedMresponse = true;
                    break;
                case (int)PacketID.DEVICE_RECORD:
                    if (DeviceRecordState == 0)
                    {
                        tostore = false;
                        DeviceRecordState++;
                    }
                    break;
                // One CHARS_OUT can satisfy several pending requests since the three counters are
                // checked independently; device record replies fill DeviceRecordPacket then
                // HardwarePropertiesPacket, calibration replies the normal then the EIS packet.
                case (int)PacketID.CHARS_OUT:
                    if (DeviceRecordState == 1)
                    {
                        tostore = false;
                        DeviceRecordPacket = packet;
                        DeviceRecordState++;
                    }
                    else if (DeviceRecordState == 2)
                    {
                        tostore = false;
                        HardwarePropertiesPacket = packet;
                        DeviceRecordState++;
                    }

                    if (CalibrationDataState == 0)
                    {
                        tostore = false;
                        CalibrationDataPacket = packet;
                        CalibrationDataState++;
                    }
                    else if (CalibrationDataState == 1)
                    {
                        tostore = false;
                        EISCalibrationDataPacket = packet;
                        CalibrationDataState++;
                    }

                    if (QueryState == 0)
                    {
                        tostore = false;
                        QueryResult = packet;
                        QueryState++;
                    }
                    break;
                case (int)PacketID.EOM:
                    // In fast scan mode, waits up to 1.5 s for the driver to stop being busy, then
                    // up to 25 s for data, polling every 100 ms and stopping early on abort. Each
                    // row of the returned two-column array becomes a FAST_SCAN_POINT packet,
                    // preceded by a progress packet with a new cycle number every FTotCv + 1 rows.
                    if (Processor.Config.FSmode && !AbortFastScan)
                    {
                        Boolean Wait = true;
                        CancellationTokenSource timeoutToken = Utils.CreateTimeoutToken(1500);
                        while (!timeoutToken.IsCancellationRequested && !AbortFastScan && Wait)
                        {
                            Thread.Sleep(100);
                            Wait = FSDriver.Busy();
                        }

                        if (!Wait)
                        {
                            Boolean Available = false;
                            timeoutToken = Utils.CreateTimeoutToken(25000);
                            while (!timeoutToken.IsCancellationRequested && !AbortFastScan && !Available)
                            {
                                Thread.Sleep(100);
                                Available = FSDriver.DataAvailable();
                            }

                            if (Available)
                            {
                                ushort[,] data;
                                FSDriver.GetData(out data);

                                if (data != null)
                                {
                                    ushort cycle = 0;
                                    // data.Length counts every element of the two-column array, so
                                    // half of it is the row count. Example: FTotCv 3 starts cycles
                                    // at rows 0, 4 and 8.
                                    for (int i = 0; i < data.Length / 2; i++)
                                    {
                                        if (i % (Processor.Config.FTotCv + 1) == 0)
                                        {
                                            cycle++;
                                            InsertProgressPacket(cycle);
                                        }
                                        Packet p = new Packet
                                        {
                                            Id = SharedConstants.FAST_SCAN_POINT,
                                            Data = new byte[8]
                                        };
                                        // The two columns go to bytes 0-1 and 2-3; the remaining
                                        // four bytes stay zero.
                                        BitConverter.GetBytes(data[i, 0]).CopyTo(p.Data, 0);
                                        BitConverter.GetBytes(data[i, 1]).CopyTo(p.Data, 2);

                                        writeThread.Write(ref p);
                                    }
                                }
                            }
                        }
                    }
                    // The final cycle gets its progress packet at EOM, then the cycle count resets
                    // and DTR is switched off for the next run.
                    if (Processor.Config.ManualCycles)
                    {
                        InsertProgressPacket(ManualCycle);
                    }
                    ManualCycle = 1;
                    SetDTR(false);
                    break;
            }
            return tostore;
        }
        /// <summary>
        /// TVAR packet carrying the current local time in FillCurrentDateTime's layout.
        /// </summary>
        private Packet BuildTPacket()
        {
            Packet packet = new Packet
            {
                Id = (int)PacketID.TVAR,
                Data = new byte[8]
            };

            //Put in timestamp
            FillCurrentDateTime(packet.Data, 0);

            return packet;
        }
        /// <summary>
        /// Writes 8 bytes: century, year within century, month, day, hour, minute, second and
        /// hundredths of a second, so 457 ms gives 45. Logs and writes nothing when fewer than 8
        /// bytes remain after StartIndex.
        /// </summary>
        internal void FillCurrentDateTime(byte[] Data, int StartIndex)
        {
            if ((Data.Length - StartIndex) < 8)
            {
                logger.Error("FillCurrentDateTime: Not enough space in Data with start index {0}", StartIndex);
                return;
            }

            DateTime now = DateTime.Now;

            Data[StartIndex] = (byte)(now.Year / 100);
            Data[StartIndex + 1] = (byte)(now.Year % 100);
            Data[StartIndex + 2] = (byte)(now.Month);
            Data[StartIndex + 3] = (byte)(now.Day);
            Data[StartIndex + 4] = (byte)(now.Hour);
            Data[StartIndex + 5] = (byte)(now.Minute);
            Data[StartIndex + 6] = (byte)(now.Second);
            Data[StartIndex + 7] = (byte)(Math.Truncate(now.Millisecond / 10f));

        }
        /// <summary>
        /// 12-byte ADC12_RESULT whose bytes 2-3 hold the cycle number and the rest zero; it goes
        /// through the write thread so it lands in order with the measured data.
        /// </summary>
        private void InsertProgressPacket(ushort cycle)
        {
            Packet p = new Packet
            {
                Id = (int)PacketID.ADC12_RESULT,
                Data = new byte[12]
            };

            BitConverter.GetBytes(cycle).CopyTo(p.Data, 2);

            writeThread.Write(ref p);
        }

        /// <summary>
        /// Checks packets on their way to the device. Returns false when the packet must not be
        /// sent, with r set to the result to report; r stays OK unless a case changes it.
        /// </summary>
        protected bool PacketHandlerWrite(ref Packet p, ref RESULT r)
        {
            bool write = true;
            r = RESULT.OK;

            switch (p.Id)
            {
                case (int)PacketID.WRITE_MEM:
                    // This write invalidates the cached device record, so the next GetDeviceRecord
                    // fetches it again.
                    if (p.Data[0] == 0x91 && p.Data[1] == 0x0F)
                    {
                        Processor.Config.Method.DeviceRecord = null;
                    }
                    break;
                case (int)PacketID.START_RUN1:
                    SetDTR(false);
                    StartNewMeasurement();
                    break;
                // Byte 1 flags a service run and is cleared before sending. When T packets apply,
                // the run start is replaced by a TVAR time packet and r is FAILED since the
                // original was not sent; otherwise DTR goes off and a new measurement starts.
                case (int)PacketID.START_RUN0:
                    AbortPackage = false;
                    Processor.ProcessData = true;
                    Status.IsService = (p.Data[1] == 1);
                    p.Data[1] = 0;

                    if (UseTPackage())
                    {
                        write = false;
                        r = RESULT.FAILED;
                        WritePacket(BuildTPacket());
                    }
                    else
                    {
                        SetDTR(false);
                        StartNewMeasurement();
                    }
                    break;
                case (int)PacketID.UPDATE_PACKET:
                    write = false;
                    break;
                case (int)PacketID.RMETHOD:
                    write = false;
                    StoreMethod(ref p);
                    break;
                case (int)PacketID.ABORT_BATCH:
                    write = false;
                    // Byte 0 holds the abort code; Line and Batch codes abort the running
                    // measurement, and only Batch also leaves batch mode.
                    BatchAbortCode = (BatchAbortCode)p.Data[0];
                    logger.Info("Aborting Batch code={0}", BatchAbortCode.ToString());
                    if (BatchAbortCode == BatchAbortCode.Line || BatchAbortCode == BatchAbortCode.Batch)
                    {
                        AbortMeasurement();
                    }
                    if (BatchAbortCode == BatchAbortCode.Batch)
                    {
                        Status.IsBatchMode = false;
                        OnStatusChanged();
                    }
                    break;
                case (int)PacketID.RECEIVE_BATCH:
                    write = false;
                    // The batch runs on its own task with the packet captured here, so this call
                    // returns without waiting.
                    Packet bm = p;
                    Status.IsBatchMode = true;
                    OnStatusChanged();
                    BatchTask = Task.Factory.StartNew(() => { StartNewBatchMethod(bm); });
                    break;
                case 0x4600:
                    // Also invalidates the cached device record.
                    Processor.Config.Method.DeviceRecord = null;
                    break;
                case (int)PacketID.GENERIC_REQUEST:
                    // Only requests whose first byte is 2 are handled here; the packet is still
                    // sent.
                    if (p.Data[0] == 2)
                    {
                        r = Processor.Config.ProcessPublicVariables(ref p);
                    }
                    break;
                case (int)PacketID.ABORT_FS:
                    if (Processor.Config.FSmode)
                    {
                        //Abort FastScan if user issues stop measurement
                        if (p.Data[0] == 1)
                        {
                            AbortFastScan = true;
                            FSDriver?.Abort();
                            FSDriver?.Deinitialize();
                        }
                    }
                    break;
                // Sent character by character through WriteChars instead of as a packet.
                case 0x5743:
                    write = false;
                    r = WriteChars(ref p);
                    break;
                case (int)PacketID.UPDATE_PARAMETERS:
                    write = false;
                    ChangeParameters(ref p);
                    break;
                case (int)PacketID.CLEAR_CALIBRATION:
                    write = false;
                    // The next GetCalibrationData fetches calibration data from the device again.
                    Processor.Config.Method.CalibrationData = null;
                    break;
                case 0x5744:
                    break;
            }
            return write;
        }

        /// <summary>
        /// Requires firmware from 0x086A (2154) on Atmel devices or from 0x03C9 (969) on others;
        /// with a DataSecure serial set, CheckDataSecureVersion(1, 56) must also pass.
        /// </summary>
        internal Boolean UseTPackage()
        {
            Boolean ret = (((Atmel) && (FirmwareVersion >= 0x086A)) ||
                          ((!Atmel) && (FirmwareVersion >= 0x03C9)));

            if (ret && Processor.Config.DataSecureSn != "")
            {
                ret = ret && CheckDataSecureVersion(1, 56);
            }
            return ret;
        }
        /// <summary>
        /// Decodes a Thrift binary ChangeParameters message from the packet data; only keys already
        /// present in the method's parameters are overwritten, unknown keys are logged, and
        /// ParametersChanged is called afterwards.
        /// </summary>
        private void ChangeParameters(ref Packet p)
        {
            var package = new ChangeParameters();

            try
            {
                using (var m = new MemoryStream(p.Data, 0, p.Data.Length))
                using (var transport = new TStreamTransport(m, m))
                using (var proto = new TBinaryProtocol(transport))
                {
                    transport.Open();
                    package.Read(proto);
                    transport.Close();
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception at ChangeParameters:");
            }

            foreach (var par in package.Parameters)
            {
                if (Processor.Config.Method.Parameters.ContainsKey(par.Key))
                {
                    Processor.Config.Method.Parameters[par.Key] = par.Value;
                }
                else
                {
                    logger.Warn("Unknown parameter: {0}", par.Key);
                }
            }

            Processor.Config.ParametersChanged();
        }

        /// <summary>
        /// With checkbusy, polls modem status every 100 ms until DSR changes from its first
        /// reading, giving up with a warning after 21 unchanged polls (about 2 s) and still
        /// writing. Character 0x08 is the abort control: before it is written, AbortPackage is set,
        /// file-fed processing stops and the processed database is marked as aborted.
        /// </summary>
        public virtual RESULT WriteChar(sbyte character, bool checkbusy)
        {
            RESULT r = RESULT.OK;
            if (checkbusy)
            {
                Boolean cts, dsr;

                r = GetModemStatus(out cts, out dsr);

                if (r == RESULT.OK)
                {
                    Boolean dsr_prev = dsr;
                    int retry = 0;
                    while (dsr_prev == dsr && r == RESULT.OK)
                    {
                        r = GetModemStatus(out Boolean cts_new, out dsr_prev);
                        if (r == RESULT.OK && dsr_prev == dsr)
                        {
                            retry++;
                            if (retry > 20)
                            {
                                logger.Warn("Timeout on get modem status");
                                break;
                            }
                            Thread.Sleep(100);
                        }
                    }
                }
            }

            if (r == RESULT.OK)
            {
                byte[] tmp = new byte[] { (byte)character };
                if (character == 0x8)
                {
                    //Control character to abort measurement
                    AbortPackage = true;
                    if (FileFromDs)
                    {
                        Processor.ProcessData = false;
                    }
                    if (StorageIDF != null)
                    {
                        StorageIDF.MethodAborted = true;
                    }
                }
                r = Write(tmp);
            }
            return r;
        }
        internal virtual void DisableKeepAliveTimer() { }
        internal virtual void EnableKeepAliveTimer() { }

        /// <summary>
        /// Sends a command and payload one character at a time: byte 0 is the command, bytes 1 and
        /// 2 a big-endian length, and the payload starts at byte 3. After the command it waits for
        /// DSR to toggle as WriteChar does. Example: 0x20, 0x00, 0x02, a, b sends all five bytes.
        /// The keep-alive timer is off for the whole exchange.
        /// </summary>
        public virtual RESULT WriteChars(ref Packet p)
        {
            DisableKeepAliveTimer();
            RESULT r;

            r = GetModemStatus(out Boolean cts, out Boolean dsr);

            if (r == RESULT.OK)
            {
                //Write command
                r = WriteChar((SByte)p.Data[0], false);

                if (r == RESULT.OK)
                {
                    Boolean dsr_prev = dsr;
                    int retry = 0;
                    while (dsr_prev == dsr && r == RESULT.OK)
                    {
                        r = GetModemStatus(out cts, out dsr_prev);
                        if (r == RESULT.OK && dsr_prev == dsr)
                        {
                            retry++;
                            if (retry > 20)
                            {
                                logger.Warn("Timeout on get modem status");
                                break;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    if (r == RESULT.OK)
                    {
                        int len = (p.Data[1] * 256) + p.Data[2];
                        // For command 0x81 on non-Atmel devices the two length bytes are not sent,
                        // though the payload still is.
                        if (!((p.Data[0] == 0x81) && !Atmel))
                        {
                            r = WriteChar((SByte)p.Data[1], false);
                            if (r == RESULT.OK)
                            {
                                r = WriteChar((SByte)p.Data[2], false);
                            }
                        }
                        if (r == RESULT.OK)
                        {
                            for (int i = 0; i < len; i++)
                            {
                                r = WriteChar((SByte)(p.Data[i + 3]), false);
                                if (r != RESULT.OK)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            EnableKeepAliveTimer();
            return r;
        }
        /// <summary>
        /// Unzips the packet data, passes it to the native CreateComArray_Stream call with an
        /// output buffer twice the input size, and wraps the output in a RECEIVE_METHOD packet with
        /// a 2-byte little-endian length prefix, so 300 bytes give 0x2C, 0x01. A zero output length
        /// returns an empty packet; exceptions are retried up to 10 times, 10 ms apart.
        /// </summary>
        internal Packet ConvertMT2M(ref Packet mt)
        {
            Packet m = new Packet();
            int retry = 0;
            const int max_retries = 10;
            byte[] newdata = Utils.UnZip(mt.Data);

            while (retry < max_retries)
            {
                try
                {
                    IntPtr comarray = Marshal.AllocHGlobal(newdata.Length);
                    Marshal.Copy(newdata, 0, comarray, newdata.Length);
                    IntPtr stream = Marshal.AllocHGlobal(newdata.Length * 2);
                    int stream_out = 0;
                    Gartenia.MethodDll.CreateComArray_Stream(newdata.Length, comarray, ref stream_out, stream);
                    if (stream_out != 0)
                    {
                        m.Id = (int)PacketID.RECEIVE_METHOD;
                        m.Data = new byte[stream_out + 2];
                        m.Data[0] = (byte)(stream_out);
                        m.Data[1] = (byte)(stream_out >> 8);
                        Marshal.Copy(stream, m.Data, 2, stream_out);
                        Marshal.FreeHGlobal(comarray);
                        Marshal.FreeHGlobal(stream);
                        retry = max_retries;
                    }
                    else
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    retry++;
                    logger.Error(e, "Exception in ConvertMT2M. Retry={0}", retry);
                    Thread.Sleep(10);
                }
            }

            return m;
        }
        /// <summary>
        /// Polls every 20 ms for about 3 s until two handshake replies have arrived. Returns OK at
        /// 2 or more, REQUIRES_FIRMWARE_UPGRADE when exactly one arrived, and FAILED when none did.
        /// </summary>
        protected RESULT WaitForHandshake()
        {
            RESULT r = RESULT.FAILED;

            int retry = 0;
            while (HandshakeState < 2)
            {
                retry++;
                Thread.Sleep(20);

                if (retry > 150)
                {
                    break;
                }
            }

            if (HandshakeState >= 2)
            {
                r = RESULT.OK;
            }
            else if (HandshakeState == 1)
            {
                r = RESULT.REQUIRES_FIRMWARE_UPGRADE;
            }

            return r;
        }
        /// <summary>
        /// WRITE_MEM packet with 0x34 in byte 0 and 1 or 0 in byte 1 for enable or disable.
        /// </summary>
        internal void SetIdleSamples(bool enable)
        {
            byte samples = enable ? (byte)0x01 : (byte)0x00;
            Packet packet = new Packet
            {
                Id = (int)PacketID.WRITE_MEM,
                Data = new byte[5] { 0x34, samples, 0, 0, 0 }
            };
            WritePacket(packet);
        }

        /// <summary>
        /// Starts the read thread once; later calls do nothing while it exists.
        /// </summary>
        protected void StartReadFromDeviceThread()
        {
            if (readThread == null)
            {
                readThread = new ThreadReadFromDevice(this);
                readThreadBase = new Thread(readThread.ReadPacketsThread);
                readThreadBase.Start();
            }
        }
        /// <summary>
        /// Creates the write thread once and links it to an existing read thread; start=false
        /// leaves it unstarted, as LoadFile needs for batch replay.
        /// </summary>
        protected void StartWriteToStorageThread(bool start = true)
        {
            if (writeThread == null)
            {
                writeThread = new ThreadWriteToStorage(this);
                writeThreadBase = new Thread(writeThread.ProcessAndStorePacketsThread);
                if (readThread != null)
                {
                    readThread.writeThread = writeThread;
                }
                if (start)
                {
                    writeThreadBase.Start();
                }
            }
        }
        /// <summary>
        /// Byte 4 is inverted: enable sends 0 and disable sends 1. A short pause follows each
        /// write.
        /// </summary>
        protected void SetDTR(bool enable)
        {
            Packet packet = new Packet
            {
                Id = (int)PacketID.FAST_SCAN_MODE,
                Data = new byte[] { (byte)IOControlCommand.SETDTR, 0, 0, 0, (byte)(enable ? 0 : 1) }
            };
            if (WritePacket(packet) != RESULT.OK)
            {
                logger.Error("Failed to enable SetDTR");
            }
            Thread.Sleep(10);
        }

        /// <summary>
        /// Asks the data server manager over a new Thrift socket for this device's status; each
        /// call opens and closes its own connection, and a failed open throws to the caller.
        /// </summary>
        public virtual DeviceStatus GetStatus()
        {
            DeviceStatus deviceStatus = new DeviceStatus
            {
                Measuring = false,
                Connection = ConnectionStatus.DISCONNECTED,
                IsBatchMode = false
            };
            using (var transport = new TSocket(Config.DSMServer, Config.DSMPort))
            using (var proto = new TBinaryProtocol(transport))
            using (var DSMclient = new ThriftDataServerManager.DataServerManagerService.Client(proto))
            {
                transport.Open();
                try
                {
                    deviceStatus = DSMclient.GetDeviceStatus(SerialNumber);
                }
                finally
                {
                    transport.Close();
                }
            }
            return deviceStatus;
        }

        /// <summary>
        /// Reads a status value from the data server manager over its own short-lived connection;
        /// -1 remains only if the call returns without assigning.
        /// </summary>
        public int GetStatusPar()
        {
            Int32 value = -1;

            using (var transport = new TSocket(Config.DSMServer, Config.DSMPort))
            using (var proto = new TBinaryProtocol(transport))
            using (var DSMclient = new ThriftDataServerManager.DataServerManagerService.Client(proto))
            {
                transport.Open();
                try
                {
                    value = DSMclient.GetStatusPar();
                }
                finally
                {
                    transport.Close();
                }
            }
            return value;
        }

        /// <summary>
        /// Sends a status value to the data server manager over its own short-lived connection.
        /// </summary>
        public void SetStatusPar(Int32 value)
        {
            using (var transport = new TSocket(Config.DSMServer, Config.DSMPort))
            using (var proto = new TBinaryProtocol(transport))
            using (var DSMclient = new ThriftDataServerManager.DataServerManagerService.Client(proto))
            {
                transport.Open();
                try
                {
                    DSMclient.SetStatusPar(value);
                }
                finally
                {
                    transport.Close();
                }
            }
        }

        /// <summary>
        /// Forwards the temperature to the data server manager only when control is on, the source
        /// is not external and the reading's source matches TempSource; otherwise it does nothing.
        /// </summary>
        public void SetDeviceTemperature_(Int32 value, TDeviceTempSource aTempSource)
        {
            if (TempControl && !TempExternal && TempSource == aTempSource)
            {
                using (var transport = new TSocket(Config.DSMServer, Config.DSMPort))
                using (var proto = new TBinaryProtocol(transport))
                using (var DSMclient = new ThriftDataServerManager.DataServerManagerService.Client(proto))
                {
                    transport.Open();
                    try
                    {
                        DSMclient.SetDeviceTemperature(SerialNumber, value);
                    }
                    finally
                    {
                        transport.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Besides raising the event, copies the measuring flag into Processor.Config so processing
        /// follows the device state.
        /// </summary>
        public virtual void OnStatusChanged()
        {
            DeviceStatusEventArgs args = new DeviceStatusEventArgs
            {
                SerialNumber = SerialNumber,
                DeviceStatus = Status
            };
            logger.Info("OnStatusChanged {0}-{1}-{2}-{3}", args.SerialNumber, args.DeviceStatus.Connection.ToString(),args.DeviceStatus.Measuring.ToString(), args.DeviceStatus.IsBatchMode.ToString() );
            Processor.Config.Measuring = Status.Measuring;
            StatusChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Frames a packet as 0x3c, 2-byte little-endian length, 2-byte little-endian id, data,
        /// 0x3e, with the length counting data plus 3. Example: id 0x1234 with two data bytes gives
        /// 3c 05 00 34 12 d0 d1 3e. A null Data gives a 6-byte frame.
        /// </summary>
        internal byte[] PackData(ref Packet p)
        {
            int len = p.Data != null ? p.Data.Length : 0;
            byte[] data = new byte[len + 6];
            len += 3;
            data[0] = 0x3c;
            data[1] = (byte)(len);
            data[2] = (byte)(len >> 8);
            data[3] = (byte)(p.Id);
            data[4] = (byte)(p.Id >> 8);
            if (p.Data != null)
            {
                p.Data.CopyTo(data, 5);
            }
            data[data.Length - 1] = 0x3e;
            return data;
        }
        /// <summary>
        /// Writes the method packet to the method file in Thrift compact form, replacing any
        /// earlier content; failures are only logged.
        /// </summary>
        internal void StoreMethod(ref Packet p)
        {
            //If method already existed, dont delete as method should be more important
            if (File.Exists(MethodFilename))
            {
                MethodFilename_Del = false;
            }
            try
            {
                using (FileStream m = new FileStream(MethodFilename, FileMode.Create, FileAccess.Write, FileShare.None))
                using (var transport = new TStreamTransport(m, m))
                using (var proto = new TCompactProtocol(transport))
                {
                    transport.Open();
                    p.Write(proto);
                    transport.Close();
                }
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in storing method");
            }
        }
        /// <summary>
        /// Reads the method file back into p; on failure p is left as it was and the error is
        /// logged.
        /// </summary>
        internal void RetrieveMethod(ref Packet p)
        {
            try
            {
                using (FileStream m = new FileStream(MethodFilename, FileMode.Open, FileAccess.Read, FileShare.None))
                using (var transport = new TStreamTransport(m, m))
                using (var proto = new TCompactProtocol(transport))
                {
                    transport.Open();
                    p.Read(proto);
                    transport.Close();
                }
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception in retrieving method");
            }
        }

        /// <summary>
        /// Marks the device measuring, creates raw and processed storage, reads the method back,
        /// and with the write thread paused switches it to the new storage and writes the method
        /// packet first so it leads the data. In fast scan mode it prepares the driver; a failed
        /// init sets AbortFastScan so the EOM handler skips its waits.
        /// </summary>
        private void StartNewMeasurement()
        {
            Status.Measuring = true;
            OnStatusChanged();

            IStorageInterface newStorage = CreateNewStorage(true);
            Packet p = new Packet();
            RetrieveMethod(ref p);
            Processor.Config.Atmel = Atmel;

            PauseWriteThread();
            writeThread.SwitchStorage(newStorage);
            writeThread.Write(ref p);
            writeThread.Resume();

            if (Processor.Config.FSmode)
            {
                AbortFastScan = false;
                if (FSDriver == null)
                {
                    FSDriver = new FastScanDriver(Processor);
                }
                if (!FSDriver.Initialize())
                {
                    AbortFastScan = true;
                }
            }
        }
        /// <summary>
        /// Requests a pause and waits until the thread leaves the Running state, so storage can be
        /// switched without the thread writing at the same time.
        /// </summary>
        protected void PauseWriteThread()
        {
            if (writeThread != null)
            {
                writeThread.Pause();
                while (writeThreadBase.ThreadState == ThreadState.Running)
                {
                    Thread.Sleep(10);
                }
            }
        }
        /// <summary>
        /// Puts the device in standby mode unless SkipDisconnectPacket is set.
        /// </summary>
        internal void SendDisconnectPacket()
        {
            if (!SkipDisconnectPacket)
            {
                Packet packet = new Packet { Id = (ushort)PacketID.SET_MODE, Data = new byte[] { (byte)Mode.STANDBY, 0, 0, 0, 0 } };
                WritePacket(packet);
            }
        }
        /// <summary>
        /// Turns a two-byte id into two characters, high byte first, so 0x4142 gives "AB".
        /// </summary>
        internal String Id2Str(int id)
        {
            char c1 = (char)(id >> 8);
            char c2 = (char)(id & 0xff);
            return c1.ToString() + c2.ToString();
        }

        /// <summary>
        /// Creates raw data storage for a measurement or temporary storage otherwise, flagged as a
        /// log when a batch index exists. A measurement with no processed database open gets one in
        /// the project subfolder. In batch mode the raw file name is recorded as a
        /// REFERENCE_RAW_FILE packet in the batch index and the processed database, which
        /// OpenBatchStorage and DeleteBatchStorageFiles read back.
        /// </summary>
        internal IStorageInterface CreateNewStorage(bool measurement)
        {
            Boolean islog = Processor.BatchStorage != null;
            StorageDatabase.StorageType t = measurement ? StorageDatabase.StorageType.RawData : StorageDatabase.StorageType.Temporary;
            StorageDatabase newStorage = new StorageDatabase(SerialNumber, t, islog);
            logger.Info(">CreateNewStorage {0}", newStorage.Filename);

            if (measurement)
            {
                if (StorageIDF == null)
                {
                    String SubFolder = Config.MeasurementProject + Path.DirectorySeparatorChar;
                    Directory.CreateDirectory(Config.MeasurementsPath + SubFolder);

                    String StorageIDFFilename = newStorage.Filename;
                    // The processed name is the raw name moved into the project subfolder with the
                    // processed-data suffix, e.g. prefix+name+raw suffix becomes
                    // project/prefix+name+processed suffix.
                    StorageIDFFilename = StorageIDFFilename.Replace(Config.MeasurementFilePrefix, SubFolder + Config.MeasurementFilePrefix);
                    StorageIDFFilename = StorageIDFFilename.Replace(Config.PostFixRawDataDB, Config.PostFixProcessedDataDB);
                    StorageIDF = new StorageDatabase(StorageIDFFilename);
                    StorageIDF.OpenWriter();
                }
            }
            if (islog)
            {
                Packet serverPacket = new Packet
                {
                    Id = (int)PacketID.REFERENCE_RAW_FILE,
                    Data = System.Text.Encoding.ASCII.GetBytes(newStorage.Filename)
                };
                
                Processor.BatchStorage?.Write(ref serverPacket, serverPacket.Data);
                StorageIDF.IDFStoreBatchPacket(serverPacket);
            }
            if (measurement)
            {
                newStorage.FilenameIDF = StorageIDF.Filename;
            }
            logger.Info("<CreateNewStorage {0}", newStorage.Filename);
            return newStorage;
        }
        /// <summary>
        /// Deletes and clears Storage once its reader reaches the end, so ReadPacket moves on to
        /// the write thread's next storage.
        /// </summary>
        private void CheckForEndOfStorage()
        {
            if (Storage != null)
            {
                if (Storage.End(true))
                {
                    Storage.Delete();
                    Storage = null;
                }
            }
        }

        /// <summary>
        /// Sends the host record and waits for the device record reply, then sends two CHARS_IN
        /// requests with command bytes 0xdc and 0x09, waiting for DeviceRecordState to reach 2 and
        /// then 3. The second request is sent regardless and its wait decides the result.
        /// </summary>
        private RESULT RetrieveDeviceRecord()
        {
            RESULT ret = SendHostRecord(true);

            if (ret == RESULT.OK)
            {
                Packet packet = new Packet
                {
                    Id = (int)PacketID.CHARS_IN,
                    Data = new byte[] { 0xdc, 0, 0, 0, 0, 0, 0, 0, 0 }
                };

                ret = WritePacket(packet);
                if (ret == RESULT.OK)
                {
                    ret = WaitForState(ref DeviceRecordState, 2);
                }

                packet.Data[0] = 0x09;
                ret = WritePacket(packet);
                if (ret == RESULT.OK)
                {
                    ret = WaitForState(ref DeviceRecordState, 3);
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds a 23-byte GENERIC_REQUEST: bytes 0-2 are 0x04, 0x14, 0x00, bytes 3-10 an
        /// 8-character ASCII name "IV" plus the serial, padded with spaces or cut, bytes 11-14 a
        /// zero option, byte 15 the config and byte 19 the value 2. Example: serial b12 gives
        /// "IVB12   " with config 0x05, or 0x15 with test-mode floats.
        /// </summary>
        private RESULT SendHostRecord(bool DoWaitForState = true)
        {
            //Send 20-byte host record, option data is 4 bytes, device responds with Device Record
            Packet packet = new Packet
            {
                Id = (int)PacketID.GENERIC_REQUEST,
                Data = new byte[23]
            };

            packet.Data[0] = 0x04;
            packet.Data[1] = 0x14;
            packet.Data[2] = 0x00;
            Byte ServerDeviceConfig = 0;
            string sn = SerialNumber;
            // Serials starting with "b" are sent in upper case with config 0x05; "B" gets 0x01 and
            // other serials 0.
            if (sn.StartsWith("b"))
            {
                ServerDeviceConfig = 0x05;
                sn = sn.ToUpper();
            }
            else if (sn.StartsWith("B"))
            {
                ServerDeviceConfig = 0x01;
            }

            if (Processor.Config.TestModeMeasuredFloatingPoints)
            {
                ServerDeviceConfig += 0x10;
            }

            sn = "IV" + sn;
            if (sn.Length < 8)
            {
                sn = sn.PadRight(8);
            }
            else if (sn.Length > 8)
            {
                sn = sn.Substring(0, 8);
            }
            Encoding.ASCII.GetBytes(sn).CopyTo(packet.Data, 3);
            BitConverter.GetBytes(0).CopyTo(packet.Data, 11);   //No option needed
            packet.Data[15] = ServerDeviceConfig;
            packet.Data[16] = 0;
            packet.Data[17] = 0;
            packet.Data[18] = 0;
            packet.Data[19] = 2;
            packet.Data[20] = 0;
            packet.Data[21] = 0;
            packet.Data[22] = 0;

            RESULT ret = WritePacket(packet);
            if (DoWaitForState && ret == RESULT.OK)
            {
                ret = WaitForState(ref DeviceRecordState, 1);
            }

            return ret;
        }

        /// <summary>
        /// Requests calibration data with command 0xd4 and waits for the first CHARS_OUT reply to
        /// be captured.
        /// </summary>
        private RESULT RetrieveCalibrationData()
        {
            RESULT ret;
            Packet packet = new Packet
            {
                Id = (int)PacketID.CHARS_IN,
                Data = new byte[] { 0xd4, 0, 0, 0, 0, 0, 0, 0, 0 }
            };
            ret = WritePacket(packet);

            if (ret == RESULT.OK)
            {
                ret = WaitForState(ref CalibrationDataState, 1);
            }

            return ret;
        }
        /// <summary>
        /// Requests EIS calibration data with command 0xdd; relies on CalibrationDataState already
        /// being 1 from the first request.
        /// </summary>
        private RESULT RetrieveEISCalibrationData()
        {
            RESULT ret;
            Packet packet = new Packet
            {
                Id = (int)PacketID.CHARS_IN,
                Data = new byte[] { 0xdd, 0, 0, 0, 0, 0, 0, 0, 0 }
            };
            ret = WritePacket(packet);

            if (ret == RESULT.OK)
            {
                ret = WaitForState(ref CalibrationDataState, 2);
            }

            return ret;
        }
        /// <summary>
        /// Polls every 10 ms and returns FAILED after 151 polls (about 1.5 s) if the counter is
        /// still below value. The counter is only read here; PacketHandlerStore advances it on
        /// another thread.
        /// </summary>
        internal RESULT WaitForState(ref int state, int value)
        {
            RESULT ret = RESULT.OK;

            int retry = 0;
            while (state < value)
            {
                retry++;
                Thread.Sleep(10);

                if (retry > 150)
                {
                    ret = RESULT.FAILED;
                    break;
                }
            }
            return ret;
        }
        /// <summary>
        /// Poll limit for WaitForResponse in 10 ms steps; the default gives about 1.5 s and
        /// subclasses can change it.
        /// </summary>
        internal virtual short WaitForResponsePeriod()
        {
            return 150;
        }
        /// <summary>
        /// Waits until the flag turns true or the poll limit is exceeded; the flag is not reset
        /// here.
        /// </summary>
        internal RESULT WaitForResponse(ref bool received)
        {
            RESULT res = RESULT.OK;

            int retry = 0;
            while (!received)
            {
                retry++;
                Thread.Sleep(10);

                if (retry > WaitForResponsePeriod())
                {
                    res = RESULT.FAILED;
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// Writes the time and then the date as two WRITE_MEM packets, each waiting for a
        /// C_RESPONSE to advance DateTimeState. Both come from one DateTime.Now snapshot, so the
        /// date matches the time sent; failures are only logged.
        /// </summary>
        private void SynchronizeDateTime()
        {
            //Set time
            DateTime now = DateTime.Now;
            DateTimeState = 0;
            Packet packetTime = new Packet
            {
                Id = (int)PacketID.WRITE_MEM,
                Data = new byte[5] { 0x8C, (byte)now.Hour, (byte)now.Minute, (byte)now.Second, 0x00 }
            };

            if (WritePacket(packetTime) != RESULT.OK)
            {
                logger.Error("Failed to send time packet");
            }
            else
            {
                WaitForState(ref DateTimeState, 1);
                DateTimeState = -1;
            }

            //Set date
            packetTime = new Packet
            {
                Id = (int)PacketID.WRITE_MEM,
                Data = new byte[5] { 0x8D, (byte)(now.Year / 100), (byte)(now.Year % 100), (byte)now.Month, (byte)(now.Day) }
            };

            DateTimeState = 0;
            if (WritePacket(packetTime) != RESULT.OK)
            {
                logger.Error("Failed to send date packet");
            }
            else
            {
                WaitForState(ref DateTimeState, 1);
            }
            DateTimeState = -1;
        }

        /// <summary>
        /// Runs on BatchTask: creates the batch index first so CreateNewStorage treats the new
        /// storage as a log and records it, writes the batch packet into that storage before the
        /// write thread takes it, stores the metadata once for the batch, and hands control to
        /// BatchMethodExecuter. Exceptions are logged only.
        /// </summary>
        private void StartNewBatchMethod(Packet bm)
        {
            try
            {
                Processor.BatchStorage = new StorageDatabase(SerialNumber, StorageDatabase.StorageType.BatchIndex, true);
                BatchAbortCode = BatchAbortCode.None;

                IStorageInterface newStorage = CreateNewStorage(true);
                newStorage.Write(ref bm, bm.Data);
                writeThread.SwitchStorage(newStorage);

                StorageIDF.InsertMetadata("DataSecure", this.Processor.Config.DataSecureSn);
                StorageIDF.InsertMetadata("DataSecureVers", this.Processor.Config.DataSecureVers);
                StorageIDF.InsertMetadata("DeviceAlias", this.DisplaySerialNumber);

                BatchMethodExecuter be = new BatchMethodExecuter(ref bm, this);
                be.Run();
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception at StartNewBatchMethod: " + e.Message);
            }
        }
        /// <summary>
        /// Needs BatchStorage and a write thread. Pauses the thread, clears its queue and rebuilds
        /// it from the batch index: each REFERENCE_RAW_FILE entry is queued in order, reusing the
        /// current storage (reopened for writing) when the name matches and opening other files by
        /// name. The thread resumes at the end.
        /// </summary>
        private void OpenBatchStorage()
        {
            PauseWriteThread();
            IStorageInterface currentStorage = writeThread.GetCurrentStorage();
            writeThread.ClearQueue();
            Processor.BatchStorage.OpenReader(true);
            long NumberOfRows = Processor.BatchStorage.GetNumberOfRows();
            for (long i = 0; i < NumberOfRows; i++)
            {
                Packet packet = new Packet();
                Processor.BatchStorage.ReadPacket(ref packet);
                if (packet.Id == (short)PacketID.REFERENCE_RAW_FILE)
                {
                    String Filename = Encoding.ASCII.GetString(packet.Data);
                    if (currentStorage != null && Filename.Equals(currentStorage.Filename))
                    {
                        writeThread.EnqueueStorage(currentStorage);
                        currentStorage.OpenWriter();
                    }
                    else
                    {
                        StorageDatabase newStorage = new StorageDatabase(Filename, true);
                        writeThread.EnqueueStorage(newStorage);
                    }
                }
            }
            Processor.BatchStorage.CloseReader();
            this.writeThread.Resume();
        }
        /// <summary>
        /// Reads the batch index and deletes each raw file it references, skipping names that
        /// resolve outside the active measurements folder; the index itself is removed by the
        /// caller.
        /// </summary>
        private void DeleteBatchStorageFiles(string filename)
        {
            StorageDatabase storage = new StorageDatabase(filename);
            storage.OpenReader(true);
            while (!storage.End(true))
            {
                Packet packet = new Packet();
                storage.ReadPacket(ref packet);
                if (packet.Id == (int)PacketID.REFERENCE_RAW_FILE)
                {
                    String indexedFile = Encoding.ASCII.GetString(packet.Data);
                    if (IsInsideFolder(Config.ActiveMeasurementsPath, Config.ActiveMeasurementsPath + indexedFile))
                    {
                        Utils.Delete(Config.ActiveMeasurementsPath + indexedFile);
                    }
                }
            }
            storage.CloseReader();
        }
        /// <summary>
        /// Sets DTR, then sends the abort character through WriteChar so its abort handling also
        /// applies.
        /// </summary>
        private void AbortMeasurement()
        {
            SetDTR(true);
            WriteChar(0x08, false);
        }
        private void _OnMeasurementAdded(object sender, MeasurementAddedEventArgs e)
        {
            OnMeasurementAdded?.Invoke(sender, e);
        }
        /// <summary>
        /// Runs the current method through a new MethodExecuter and returns its result.
        /// </summary>
        public RESULT RunMethod()
        {
            MethodExecuter Executer = new MethodExecuter(this);
            return Executer.ExecuteMethod();
        }

        /// <summary>
        /// Update data goes through the write thread like device data; PacketHandlerWrite never
        /// sends UPDATE_PACKET to the device.
        /// </summary>
        public RESULT AddUpdateInfo(byte[] data)
        {
            var updatePacket = new Packet
            {
                Id = (int)PacketID.UPDATE_PACKET,
                Data = data
            };

            writeThread.Write(ref updatePacket);

            return RESULT.OK;
        }
        /// <summary>
        /// Alias stored in the processed database metadata as DeviceAlias.
        /// </summary>
        public RESULT SetDeviceDisplaySerial(String displaySerial)
        {
            this.DisplaySerialNumber = displaySerial;
            return RESULT.OK;
        }
        /// <summary>
        /// Base devices do not support recovery.
        /// </summary>
        public virtual RESULT RunRecovery()
        {
            return RESULT.NOT_SUPPORTED;
        }
        public RESULT SetFileAppendix(String Appendix)
        {
            // Appendix for measurement file names; CloseIDF resets it after each processed
            // database.
            Config.MeasurementAppendix = Appendix;
            return RESULT.OK;
        }
        public RESULT SetMeasProject(String Project)
        {
            // Project name used by CreateNewStorage as the subfolder for new processed databases.
            Config.MeasurementProject = Project;
            return RESULT.OK;
        }
    }
}
