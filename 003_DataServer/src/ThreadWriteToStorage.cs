/*
 * Runs a consumer loop that drains the device's read-thread packet buffer and lets the device's
 * store handler accept or reject each packet. Accepted packets are written to the current storage
 * and to the device's IDF output. A storage is put on storageQueue when it becomes current, and
 * callers take storages in that order through Peek and GetStorage. At an end of measurement or an
 * EOB packet, the loop requests a new storage through SwitchStorage, and the swap takes effect at
 * the start of the next Write. Pause, Resume, StopSleep and RequestStop steer the loop from other
 * threads through two events and a flag.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using ThriftDataServer;
using ThriftDataServerManager;

namespace DataServer {
    internal class ThreadWriteToStorage
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly Device.DeviceBase device;
        /// <summary>
        /// Set to true when the loop starts and to false by RequestStop; the loop checks it once
        /// per iteration.
        /// </summary>
        private bool running;
        /// <summary>
        /// The storage being written. It is null after an end with no client and no batch storage,
        /// and writes are then skipped until a new storage is switched in.
        /// </summary>
        private IStorageInterface currentStorage;
        /// <summary>
        /// A storage waiting to replace currentStorage at the next Write; null when no switch is
        /// pending.
        /// </summary>
        private IStorageInterface nextStorage;

        /// <summary>
        /// Filled by this thread and drained by the client-facing methods below; a plain Queue has
        /// no locking of its own, so every use locks it.
        /// </summary>
        internal Queue<IStorageInterface> storageQueue;

        /// <summary>
        /// Starts set; Pause resets it, which blocks the loop at the top of its next iteration.
        /// </summary>
        private ManualResetEventSlim pauseEvent;
        /// <summary>
        /// Lets StopSleep cut short the 1 ms idle wait and the 10 ms polls while an EOB storage
        /// finishes.
        /// </summary>
        private ManualResetEventSlim sleepEvent;

        internal ThreadWriteToStorage(Device.DeviceBase device) {
            this.device = device;
            device.OnMeasurementAdded += OnMeasurementAdded;

            running = false;
            pauseEvent = new ManualResetEventSlim(true);
            sleepEvent = new ManualResetEventSlim(false);
            storageQueue = new Queue<IStorageInterface>();

            // If creating the first storage throws, the error is logged and currentStorage stays
            // null, so nothing is stored until a storage is switched in.
            try {
                currentStorage = device.CreateNewStorage(false);
                EnqueueStorage(currentStorage);
                nextStorage = null;
            }
            catch (Exception ex) {
                logger.Error(ex, "Exception in ThreadReadFromDevice");
            }
        }

        internal void OnMeasurementAdded(object sender, MeasurementAddedEventArgs e) {
            SendLogfileOpened(e.FileName);
        }

        internal void StopSleep() {
            sleepEvent.Set();
        }

        /// <summary>
        /// Thread entry point: a failure is logged as fatal and rethrown, which ends the thread.
        /// </summary>
        internal void ProcessAndStorePacketsThread() {
            try {
                ProcessAndStorePackets();
            }
            catch (Exception ex) {
                logger.Fatal(ex);
                throw ex;
            }
        }

        private void ProcessAndStorePackets() {
            running = true;

            while (running) {
                // Blocks here while paused; RequestStop sets this event so a paused loop can wake
                // and see running is false.
                pauseEvent.Wait();
                if (device.readThread.packetBuffer.Count > 0) {
                    Packet packet;
                    if (device.readThread.packetBuffer.TryDequeue(out packet)) {
                        if (device.PacketHandlerStore(ref packet)) {
                            // The data-filename packet is written just before the EOM packet, so
                            // it lands in the same storage ahead of it.
                            if (packet.Id == (int)PacketID.EOM) { //IDF_HEADER
                                SendDataFilename();
                            }

                            Write(ref packet);
                            
                            // After an end with no client connected there is no file left to close.
                            if (device.IsEndOfMeasurement(packet.Id) && currentStorage != null) {
                                SendLogfileClosed();
                                currentStorage.CloseWriter();

                                // With no client connected and no batch storage, the finished
                                // storage is dropped and the queue emptied instead of a new file
                                // being started.
                                if (device.Status.Connection == ConnectionStatus.DISCONNECTED && device.Processor.BatchStorage == null) {
                                    currentStorage.CloseReader();
                                    currentStorage = null;
                                    device.Storage = null;
                                    lock (storageQueue) {
                                        storageQueue.Clear();
                                    }
                                }
                                else {
                                    // Otherwise a fresh storage is queued to become current at the
                                    // next Write.
                                    IStorageInterface newStorage = device.CreateNewStorage(false);
                                    SwitchStorage(newStorage);
                                }

                                device.Status.Measuring = false;
                                device.OnStatusChanged();
                            }

                            // After SwitchStorage, currentStorage still names the finishing
                            // storage until the next Write, so the wait and the closes below act
                            // on the old file.
                            if (packet.Id == (int)PacketID.EOB) { //dsRecoveryEndID
                                IStorageInterface newStorage = device.CreateNewStorage(false);
                                SwitchStorage(newStorage);

                                // Polls End(false) every 10 ms, or sooner after StopSleep, until
                                // it returns true; the outer check skips the loop when it is
                                // already done.
                                if (!currentStorage.End(false)) {
                                    while (!currentStorage.End(false)) {
                                        sleepEvent.Wait(10);
                                    }
                                }
                                currentStorage.CloseReader();
                                currentStorage.CloseWriter();

                                // When no client is connected, the file named by the packet data,
                                // read as ASCII, is deleted through the device.
                                if (device.Status.Connection != ConnectionStatus.CONNECTED)
                                {
                                    String filename = System.Text.Encoding.ASCII.GetString(packet.Data);
                                    device.DeleteFile(filename);
                                }

                                device.Status.IsBatchMode = false;
                                device.OnStatusChanged();
                            }
                        }
                    }
                }
                else if (sleepEvent.Wait(1)) // wake up if sleepEvent
                {
                    // StopSleep set the event during the 1 ms idle wait; resetting it lets the
                    // next idle wait block again.
                    sleepEvent.Reset();
                }
            }
            currentStorage?.CloseWriter();
        }

        internal void RequestStop() {
            // Unsubscribes first, then wakes a paused loop, then clears running; the loop finishes
            // its current iteration before it stops.
            device.OnMeasurementAdded -= OnMeasurementAdded;
            pauseEvent.Set();
            running = false;
        }

        internal void Pause() {
            pauseEvent.Reset();
        }
        internal void Resume() {
            pauseEvent.Set();
        }

        private void SendDataFilename() {
            if (currentStorage == null) {
                return;
            }
            // For a 10-character name, Data is 14 bytes: the measurement ID bytes start at offset
            // 0 and the name at offset 4. Nothing is sent when there is no current storage.
            var fname = System.Text.Encoding.ASCII.GetBytes(currentStorage.FilenameIDF);
            var packet = new Packet {
                Id = 0x4446,                                  //2 byte ID
                Data = new byte[4 + fname.Length]             //4 byte MID + N byte ASCII string (filename)
            };
            BitConverter.GetBytes(device.MeasurementID).CopyTo(packet.Data, 0);
            fname.CopyTo(packet.Data, 4);
            Write(ref packet);
        }
        private void SendLogfileClosed() {
            // Reads the current storage's Filename, so it needs a non-null currentStorage; the
            // loop calls it only inside its non-null check and before CloseWriter.
            var packet = new Packet {
                Id = 0x4c43,                                                // 2 byte ID
                Data = System.Text.Encoding.ASCII.GetBytes(currentStorage.Filename)  // ASCII string (filename)
            };
            Write(ref packet);
        }
        private void SendLogfileOpened(string fileName) {
            // Goes through Write, so the marker reaches whichever storage is current after any
            // pending switch is applied.
            var packet = new Packet {
                Id = 0x4c40,                                                // 2 byte ID
                Data = System.Text.Encoding.ASCII.GetBytes(fileName)  // ASCII string (filename)
            };
            Write(ref packet);
        }

        internal void Write(ref Packet p) {
            // A pending switch is applied first: the old writer is closed, and the new storage
            // becomes current and is enqueued, so the first packet after an end opens the new
            // file.
            if (nextStorage != null) {
                currentStorage?.CloseWriter();
                currentStorage = nextStorage;
                nextStorage = null;
                EnqueueStorage(currentStorage);
            }
            var rawdata = device.Processor.RawToData(ref p);            
            currentStorage?.Write(ref p,rawdata);

            device.WriteToIDF(p.Id, ref rawdata);

            // An EOM with no connected client deletes the current storage after the packet has
            // been written to it and to the IDF.
            if (p.Id == (int)PacketID.EOM && device.Status.Connection != ConnectionStatus.CONNECTED) {
                currentStorage?.Delete();
            }
        }

        internal void SwitchStorage(IStorageInterface storage) {
            nextStorage = storage;
        }

        internal String Peek() {
            lock (storageQueue) {
                if (storageQueue.Count > 0) {
                    return storageQueue.Peek().Filename;
                }
                else {
                    return "";
                }
            }
        }
        internal IStorageInterface GetStorage() {
            lock (storageQueue) {
                if (storageQueue.Count > 0) {
                    // The head's reader is opened with true before the storage is removed, so the
                    // caller receives it ready to read; null is returned when the queue is empty.
                    storageQueue.Peek().OpenReader(true);
                    return storageQueue.Dequeue();
                }
                else {
                    return null;
                }
            }
        }
        internal int GetStorageQueueCount() {
            lock (storageQueue) {
                return storageQueue.Count;
            }
        }

        internal void EnqueueStorage(IStorageInterface s) {
            try {
                lock (storageQueue) {
                    storageQueue.Enqueue(s);
                }
            }
            catch (Exception ex) {
                logger.Fatal(ex, "Exception in EnqueueStorage");
                logger.Fatal("StackTrace", ex.StackTrace);
            }
        }

        internal void ClearQueue() {
            // Closes the writer of each queued storage as it is removed; currentStorage and
            // nextStorage stay as they are.
            lock (storageQueue) {
                while (storageQueue.Count > 0) {
                    storageQueue.Dequeue().CloseWriter();
                }
            }
        }

        internal IStorageInterface GetCurrentStorage() {
            return this.currentStorage;
        }
    }
}
