using System;

namespace DataServer
{
    /// <summary>
    /// A first-in first-out queue of bytes in a ring buffer that grows as needed. All members lock,
    /// so one thread may enqueue while another dequeues.
    /// </summary>
    public class ByteQueue
    {
        private readonly object sync = new object();
        private byte[] buffer;
        private int head;
        private int count;

        public ByteQueue(int capacity)
        {
            buffer = new byte[Math.Max(capacity, 1)];
        }

        public int Length
        {
            get
            {
                lock (sync)
                {
                    return count;
                }
            }
        }

        public void Clear()
        {
            lock (sync)
            {
                head = 0;
                count = 0;
            }
        }

        public void Enqueue(byte[] buf, int offset, int size)
        {
            lock (sync)
            {
                if (count + size > buffer.Length)
                {
                    byte[] grown = new byte[Math.Max(buffer.Length * 2, count + size)];
                    CopyOut(grown, 0, count);
                    buffer = grown;
                    head = 0;
                }
                int tail = (head + count) % buffer.Length;
                int first = Math.Min(size, buffer.Length - tail);
                Buffer.BlockCopy(buf, offset, buffer, tail, first);
                Buffer.BlockCopy(buf, offset + first, buffer, 0, size - first);
                count += size;
            }
        }

        /// <summary>
        /// Copies up to size bytes into buf and removes them; returns how many were copied (0 when empty).
        /// </summary>
        public int Dequeue(byte[] buf, int offset, int size)
        {
            lock (sync)
            {
                int n = Math.Min(size, count);
                CopyOut(buf, offset, n);
                head = (head + n) % buffer.Length;
                count -= n;
                return n;
            }
        }

        /// <summary>
        /// The queued bytes, oldest first; the queue is left as it is.
        /// </summary>
        public byte[] ToByteArray()
        {
            lock (sync)
            {
                byte[] data = new byte[count];
                CopyOut(data, 0, count);
                return data;
            }
        }

        private void CopyOut(byte[] dest, int offset, int n)
        {
            int first = Math.Min(n, buffer.Length - head);
            Buffer.BlockCopy(buffer, head, dest, offset, first);
            Buffer.BlockCopy(buffer, 0, dest, offset + first, n - first);
        }
    }
}
