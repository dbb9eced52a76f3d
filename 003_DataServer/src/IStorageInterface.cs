using ThriftDataServer;

namespace DataServer
{
    /// <summary>
    /// One stored stream of packets (StorageDatabase or StorageFile): the write thread appends raw
    /// packets with their processed data while a client reads them through its own reader.
    /// </summary>
    interface IStorageInterface
    {
        string Filename { get; }
        /// <summary>The processed data (IDF) file of a measurement stream.</summary>
        string FilenameIDF { get; set; }

        void OpenWriter();
        void OpenReader(bool reset = true);
        void CloseWriter();
        void CloseReader();
        /// <summary>Closes the file and removes it when it is a transient one.</summary>
        void Delete();

        void Write(ref Packet rawPacket, byte[] processedData);
        void ReadPacket(ref Packet packet);
        void ReadSuperPacket(ref Packet p);
        long GetAvailableBytes();
        /// <summary>True when the reader has delivered everything (and, with CheckWriter, the writer is closed).</summary>
        bool End(bool CheckWriter = true);
        bool HasEndOfMeasurement();
    }
}
