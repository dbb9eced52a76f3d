/*
 * Stores device packets in a measurement file as a sequence of Thrift compact-protocol records and
 * reads them back, either one at a time or bundled into one framed super packet. The writer and
 * the reader each hold their own FileStream, transport and protocol over the same path. Both open
 * with shared read/write access, so reading can go on while the file is still being written. The
 * writer is opened by the serial-number constructor or by OpenWriter. OpenReader must run before
 * ReadPacket, ReadSuperPacket, ResetReader or CloseReader, and CloseReader sets the stream to null
 * so GetAvailableBytes, End and the read methods treat the file as closed.
 */
using Shared;
using System;
using System.IO;
using Thrift.Protocol;
using Thrift.Transport;
using ThriftDataServer;

namespace DataServer
{
    class StorageFile : StorageBase, IStorageInterface
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();


        private FileStream storageWriterStream;
        private TStreamTransport storageWriterTransport;
        private TCompactProtocol storageWriterProtocol;

        private FileStream storageReaderStream;
        private TStreamTransport storageReaderTransport;
        private TCompactProtocol storageReaderProtocol;

        /// <summary>
        /// Upper bound in bytes at which ReadSuperPacket stops adding records; it is passed by
        /// reference to InitSuperPackets in each constructor.
        /// </summary>
        private int MaximumSuperPacketSize = 2000;

        /// <summary>
        /// Opens an existing file by name without opening a writer; the path is the measurements
        /// path and the name joined as plain strings, so no separator is inserted between them.
        /// </summary>
        public StorageFile(string filename)
        {
            Filename = filename;
            Filepath = Config.MeasurementsPath + filename;
            InitSuperPackets(ref MaximumSuperPacketSize);
        }

        /// <summary>
        /// Creates a new file named from the prefix, the serial number and the current time to the
        /// millisecond, ending in .dat for a measurement and .tmp otherwise, and opens the writer
        /// straight away.
        /// </summary>
        public StorageFile(string SerialNumber, bool measurement)
        {
            Filename = String.Format("{0}_{1}_{2}.{3}", Config.MeasurementFilePrefix, SerialNumber, DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-fff"), measurement ? "dat" : "tmp");
            Filepath = Config.MeasurementsPath + Filename;
            InitSuperPackets(ref MaximumSuperPacketSize);
            OpenWriter();
        }

        public void OpenWriter()
        {
            // Creates the measurements folder if needed, since FileStream would fail on a missing
            // directory.
            Directory.CreateDirectory(Config.MeasurementsPath);
            try
            {
                // OpenOrCreate starts writing at position 0, so an existing file is overwritten
                // from the start rather than appended to; FileShare.ReadWrite lets OpenReader open
                // the same file meanwhile.
                storageWriterStream = new FileStream(Filepath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
                storageWriterTransport = new TStreamTransport(storageWriterStream, storageWriterStream);
                storageWriterProtocol = new TCompactProtocol(storageWriterTransport);
                storageWriterTransport.Open();
            }
            catch (Exception e)
            {
                // On failure the exception is only logged and the writer fields keep their
                // previous values.
                logger.Fatal(e, "Exception while opening writer");
            }
        }

        public void OpenReader(bool reset = true)
        {
            try
            {
                // FileMode.Open requires the file to exist already; a missing file ends in the
                // logged exception.
                storageReaderStream = new FileStream(Filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                storageReaderTransport = new TStreamTransport(storageReaderStream, storageReaderStream);
                storageReaderProtocol = new TCompactProtocol(storageReaderTransport);
                storageReaderTransport.Open();
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Exception while opening reader");
            }
        }

        /// <summary>
        /// Closes the reader first, so the reader must be open, then removes the file only when its
        /// name contains .tmp; .dat measurement files are left on disk.
        /// </summary>
        public void Delete()
        {
            CloseReader();
            if (Filename.Contains(".tmp"))
            {
                Utils.Delete(Filepath);
            }
        }

        public void CloseWriter()
        {
            storageWriterTransport.Close();
            storageWriterStream.Dispose();
        }

        public void CloseReader()
        {
            storageReaderTransport.Close();
            storageReaderStream.Dispose();
            // Setting null marks the reader as closed for ReadPacket, ReadSuperPacket,
            // GetAvailableBytes and End.
            storageReaderStream = null;
        }

        public void ReadPacket(ref Packet packet)
        {
            try
            {
                if (storageReaderStream != null)
                {
                    // Reads only when unread bytes remain; at end of file or with no reader the
                    // caller's packet is left unchanged.
                    if (storageReaderStream.Position < storageReaderStream.Length)
                    {
                        packet.Read(storageReaderProtocol);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception while reading");
            }
        }

        /// <summary>
        /// Packs as many stored packets as possible into one Packet with Id 0. Each one is framed
        /// with its id and length before its data. The data is given twice, where a row of the
        /// database storage has its processed and its raw data, so both are read alike. Stops once
        /// the buffer reaches MaximumSuperPacketSize, so the result can exceed the limit by one
        /// packet.
        /// </summary>
        public void ReadSuperPacket(ref Packet p)
        {
            try
            {
                if (storageReaderStream != null)
                {
                    ByteQueue queue = new ByteQueue(2048);
                    // Each record adds 12 bytes of framing plus twice its data length: with
                    // 100-byte packets, nine records give 1908 bytes and the tenth brings the
                    // total to 2120, which ends the loop.
                    while (storageReaderStream.Position < storageReaderStream.Length)
                    {
                        Packet packet = new Packet();
                        packet.Read(storageReaderProtocol);
                        int l = 0;
                        byte[] data = new byte[4];

                        EncodeFrameSize(packet.Id, data);
                        queue.Enqueue(data, 0, data.Length);
                        l += data.Length;

                        EncodeFrameSize(packet.Data.Length, data);
                        queue.Enqueue(data, 0, data.Length);
                        l += data.Length;

                        if (packet.Data.Length != 0)
                        {
                            queue.Enqueue(packet.Data, 0, packet.Data.Length);
                            l += packet.Data.Length;
                        }

                        EncodeFrameSize(packet.Data.Length, data);
                        queue.Enqueue(data, 0, data.Length);
                        l += data.Length;

                        if (packet.Data.Length != 0)
                        {
                            queue.Enqueue(packet.Data, 0, packet.Data.Length);
                            l += packet.Data.Length;
                        }

                        if (queue.Length >= MaximumSuperPacketSize)
                        {
                            break;
                        }
                    }
                    // Also runs when nothing was left to read, giving a packet with Id 0 and empty
                    // Data.
                    p.Id = 0;
                    p.Data = new byte[queue.Length];
                    queue.Dequeue(p.Data, 0, queue.Length);
                }

            }
            catch (Exception e)
            {
                logger.Error(e, "Exception while reading");
            }
        }

        /// <summary>
        /// Only rawPacket goes to the file; the flush after each packet pushes it to the stream so
        /// a reader on the same file can see it.
        /// </summary>
        public void Write(ref Packet rawPacket, byte[] processedData)
        {
            rawPacket.Write(storageWriterProtocol);
            storageWriterTransport.Flush();
        }

        public void ResetReader()
        {
            // Rewinds to the first record; needs an open reader.
            storageReaderStream.Position = 0;
        }

        public bool AddInfoNew(string InfoStr)
        {
            return true;
        }

        public long GetAvailableBytes()
        {
            if (storageReaderStream != null)
            {
                // Bytes not yet read, or 0 when the reader is closed.
                return storageReaderStream.Length - storageReaderStream.Position;
            }
            else
            {
                return 0;
            }
        }

        public bool End(bool CheckWriter = true)
        {
            // True only when a reader is open and positioned exactly at the end of the file.
            return storageReaderStream != null && storageReaderStream.Position == storageReaderStream.Length;
        }

        public bool HasEndOfMeasurement()
        {
            logger.Fatal("TODO, check for end of measurement packet (if needed for file..)");
            // Always reports true after logging.
            return true;
        }
    }
}
