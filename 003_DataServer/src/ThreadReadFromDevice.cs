/*
 * Turns the byte stream from a device into Packet objects with a state machine that walks each
 * frame: a start byte, a two-byte size, a two-byte id, the payload and an end byte. Finished
 * packets, and any stray byte seen outside a frame, go into packetBuffer, and the linked write
 * thread is woken through its StopSleep. ReadPacketsThread is the thread entry point. The loop
 * runs until RequestStop clears running, and when no data is available it waits up to 1 ms on
 * pauseEvent, which StopSleep can set to end the wait early.
 */
using DataServer.Device;
using Shared;
using System;
using System.Collections.Concurrent;
using System.Threading;
using ThriftDataServer;

namespace DataServer
{
    class ThreadReadFromDevice
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Frame parts in the order they arrive; state moves through them one step per byte, except
        /// during payload, which may take several reads.
        /// </summary>
        private enum PacketPart { start, sizeLSB, sizeMSB, idLSB, idMSB, payload, end };
        private DeviceBase device;
        private bool running;
        /// <summary>
        /// Created unset; the idle wait blocks on it for at most 1 ms unless StopSleep sets it.
        /// </summary>
        private ManualResetEventSlim pauseEvent;
        private PacketPart state;
        /// <summary>
        /// Woken after each completed frame; it may be null, in which case no wake-up is sent.
        /// </summary>
        public ThreadWriteToStorage writeThread;
        /// <summary>
        /// Concurrent queue, so this thread can enqueue while another thread takes packets out.
        /// </summary>
        internal ConcurrentQueue<Packet> packetBuffer;

        internal ThreadReadFromDevice(DeviceBase device)
        {
            this.device = device;
            packetBuffer = new ConcurrentQueue<Packet>();
            pauseEvent = new ManualResetEventSlim(false);
        }

        public void StopSleep()
        {
            pauseEvent.Set();
        }

        /// <summary>
        /// Thread entry point: any exception is logged as fatal and then rethrown, so the thread
        /// still ends with the error.
        /// </summary>
        internal void ReadPacketsThread()
        {
            try
            {
                ReadPackets();
            }
            catch (Exception e)
            {
                logger.Fatal(e);
                throw (e);
            }
        }

        private void ReadPackets()
        {
            if (device.CanRead())
            {
                // Set here at start, so the loop keeps running until RequestStop later clears it.
                running = true;
                state = PacketPart.start;
                int size = 0;
                int id = 0;
                // Placeholder until the size bytes of a frame allocate the real payload buffer.
                byte[] payload = new byte[1];
                int offset = 0;

                do
                {
                    if (device.DataAvailable())
                    {
                        switch (state)
                        {
                            case PacketPart.start:
                                int d = device.ReadByte();
                                // Only byte 60 opens a frame; any other byte is passed on as its
                                // own packet with Id -1 and that single byte as data.
                                if (d == 60)
                                {
                                    state = PacketPart.sizeLSB;
                                }
                                else
                                {
                                    Packet packet = new Packet { Id = -1, Data = new byte[1] };
                                    packet.Data[0] = (byte)d;
                                    packetBuffer.Enqueue(packet);
                                }
                                break;

                            case PacketPart.sizeLSB:
                                // The size is sent low byte first, then high byte, as are the id
                                // bytes.
                                size = device.ReadByte();
                                state = PacketPart.sizeMSB;
                                break;

                            case PacketPart.sizeMSB:
                                size += device.ReadByte() << 8;
                                state = PacketPart.idLSB;
                                // The payload length is the size field minus 3: size bytes 0x0A
                                // 0x00 give 10 and a 7-byte payload; a value below 3 drops the
                                // frame and goes back to waiting for a start byte.
                                size -= 3;
                                if (size >= 0)
                                {
                                    payload = new byte[size];
                                }
                                else
                                {
                                    logger.Error("Negative size");
                                    state = PacketPart.start;
                                }
                                break;

                            case PacketPart.idLSB:
                                id = device.ReadByte();
                                state = PacketPart.idMSB;
                                break;

                            case PacketPart.idMSB:
                                id += device.ReadByte() << 8;
                                state = PacketPart.payload;
                                break;

                            case PacketPart.payload:
                                // Reads as many payload bytes as the device returns, resuming at
                                // offset on later passes until the full size has arrived; offset
                                // is reset for the next frame.
                                offset += device.Read(payload, offset, size - offset);
                                if (offset == size)
                                {
                                    state = PacketPart.end;
                                    offset = 0;
                                }
                                else if (offset > size)
                                {
                                    logger.Error("Read more bytes than we should have: readBytes={0} size={1}", offset, size);
                                }
                                break;

                            case PacketPart.end:
                                d = device.ReadByte();
                                // A missing end byte is logged with the frame's contents, but the
                                // frame is still queued.
                                if (d != 62)
                                {
                                    logger.Error("We haven't received an end character. Incorrect size in fw? ID={0} Size={1} Data={2}-{3}", id, size, BitConverter.ToString(payload), d.ToString("X"));
                                }

                                int numTimes = 1;
                                int newSize = payload.Length;
                                // Ids with a known record size may carry several records in one
                                // payload: an expected size of 12 with a 36-byte payload gives
                                // numTimes 3 and three 12-byte packets with the same id.
                                if (SharedConstants.MAP_PACKETID_SIZE.ContainsKey(id))
                                {
                                    int expSize = SharedConstants.MAP_PACKETID_SIZE[id];
                                    if (newSize < expSize)
                                    { // Should never happen..
                                        logger.Error("Payload is smaller than expected! {0} < {1} ID={2}", newSize, expSize, id);
                                    }
                                    else if (newSize % expSize != 0)
                                    { // Should never happen..
                                        logger.Error("Payload is larger than expected! {0} % {1} != 0 ID={2}", newSize, expSize, id);
                                    }
                                    newSize = expSize;
                                    numTimes = payload.Length / newSize;
                                }
                                else if (id != 27904 &&
                                    id != 28672 &&
                                    id != 28928 &&
                                    id != 25344 &&
                                    id != 16715 &&
                                    id != 26112 &&
                                    id != 65535 &&
                                    id != 19523 &&
                                    id != 19526 &&
                                    id != 17235)
                                {
                                    logger.Error("Size of ID {0} is unknown!", id);
                                }

                                if (numTimes == 1)
                                {
                                    // A single record keeps the payload array itself rather than a
                                    // copy.
                                    Packet packet = new Packet { Id = id, Data = payload };
                                    packetBuffer.Enqueue(packet);
                                }
                                else
                                {
                                    int offsetSplitPayload = 0;
                                    for (int i = 0; i < numTimes; ++i)
                                    {
                                        Packet packet = new Packet { Id = id, Data = new byte[newSize] };
                                        Buffer.BlockCopy(payload, offsetSplitPayload, packet.Data, 0, newSize);
                                        packetBuffer.Enqueue(packet);
                                        offsetSplitPayload += newSize;
                                    }
                                }
                                state = PacketPart.start;
                                // The field is read once into a local, so a change to writeThread
                                // from another thread between the null check and the call cannot
                                // take effect in between.
                                var tmpThread = writeThread;
                                if (tmpThread != null)
                                {
                                    tmpThread.StopSleep();
                                }
                                break;

                            default:
                                logger.Fatal("Shouldn't get here.. {0}", state);
                                break;
                        }
                    }
                    else
                    {
                        // With no data, waits at most 1 ms; if StopSleep set the event, it is
                        // reset so the next idle pass waits again.
                        if (pauseEvent.Wait(1))
                        {
                            pauseEvent.Reset();
                        }
                    }
                }
                while (running);
            }
            else
            {
                logger.Error("Cannot read from device");
            }
        }

        internal void RequestStop()
        {
            // The loop sees this only when it next checks its condition, after the current byte or
            // wait has finished.
            running = false;
        }
    }

}
