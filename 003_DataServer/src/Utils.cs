/*
 * Shared helpers: file delete and move with retries, small power functions, readers that pull
 * values out of a byte array at a moving offset, and writers that put them into a Packet's data.
 * They also cover a six-byte floating-point format used for doubles in both directions, number
 * parsing and formatting fixed to one culture, gzip packing, and a cancellation token that fires
 * after a delay. The byte readers and writers all take the offset by reference and advance it by
 * the width they use, so calls can be chained to walk a record field by field.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Threading;
using ThriftDataServer;

namespace DataServer
{
    static class Utils
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Fixed en-US culture, so parsing and formatting of numbers does not depend on the
        /// machine's regional settings.
        /// </summary>
        static internal CultureInfo DefaultCulture = new CultureInfo("en-US", true);

        /// <summary>
        /// Tries up to five times, sleeping 200 ms after each failed attempt, so a locked file gets
        /// about one second; returns FAILED only if every attempt threw.
        /// </summary>
        internal static RESULT Delete(String file)
        {
            RESULT r = RESULT.FAILED;
            int counter = 0;
            while (counter < 5 && (r == RESULT.FAILED))
            {
                try
                {
                    File.Delete(file);
                    r = RESULT.OK;
                }
                catch (Exception)
                {
                    counter++;
                    Thread.Sleep(200);
                }
            }
            return r;
        }

        /// <summary>
        /// Same retry scheme as Delete: five attempts, 200 ms apart, OK on the first success.
        /// </summary>
        internal static RESULT Move(String src, String dest)
        {
            RESULT r = RESULT.FAILED;
            int counter = 0;
            while (counter < 5 && (r == RESULT.FAILED))
            {
                try
                {
                    File.Move(src, dest);
                    r = RESULT.OK;
                }
                catch (Exception)
                {
                    counter++;
                    Thread.Sleep(200);
                }
            }
            return r;
        }

        internal static double Sqr(double v)
        {
            return (v * v);
        }

        /// <summary>
        /// Computes 2 to the power ee by repeated doubling; ee of zero or less returns 1.
        /// </summary>
        internal static double Power2(int ee)
        {
            double r = 1;
            for (int j = 0; j < ee; j++)
            {
                r *= 2;
            }
            return r;
        }

        /// <summary>
        /// Returns 2 to the power k for k from 0 to 15, for example 32768 for 15; for k of 16 or
        /// more the loop is skipped and 1 is returned, since the value would not fit in a ushort.
        /// </summary>
        internal static ushort PowerOf2(byte k)
        {
            ushort b = 1;
            if (k < 16)
            {
                for (int i = 0; i < k; ++i)
                {
                    b *= 2;
                }
            }
            return b;
        }

        /// <summary>
        /// These readers use the machine byte order as BitConverter does, throw if the array is too
        /// short from offset, and move offset past the bytes they read.
        /// </summary>
        internal static byte ToByte(ref byte[] data, ref int offset)
        {
            byte b = data[offset];
            offset += 1;
            return b;
        }

        internal static sbyte ToSByte(ref byte[] data, ref int offset)
        {
            sbyte b = (sbyte)data[offset];
            offset += 1;
            return b;
        }

        internal static short ToShort(ref byte[] data, ref int offset)
        {
            short s = BitConverter.ToInt16(data, offset);
            offset += 2;
            return s;
        }

        internal static ushort ToUShort(ref byte[] data, ref int offset)
        {
            ushort s = BitConverter.ToUInt16(data, offset);
            offset += 2;
            return s;
        }

        internal static int ToInt(ref byte[] data, ref int offset)
        {
            int s = BitConverter.ToInt32(data, offset);
            offset += 4;
            return s;
        }

        internal static uint ToUInt(ref byte[] data, ref int offset)
        {
            uint s = BitConverter.ToUInt32(data, offset);
            offset += 4;
            return s;
        }

        internal static float ToFloat(ref byte[] data, ref int offset)
        {
            float s = BitConverter.ToSingle(data, offset);
            offset += 4;
            return s;
        }

        /// <summary>
        /// Reads size six-byte values in a row, each narrowed to float precision on the way.
        /// </summary>
        internal static List<double> ToListOfDoubles(ref byte[] data, int size, ref int offset)
        {
            List<double> list = new List<double>(size);
            for (int i = 0; i < size; ++i)
            {
                list.Add(Float6toDouble(ref data, ref offset, true));
            }
            return list;
        }

        internal static List<short> ToListOfShorts(ref byte[] data, int size, ref int offset)
        {
            List<short> list = new List<short>(size);
            for (int i = 0; i < size; ++i)
            {
                list.Add(ToShort(ref data, ref offset));
            }
            return list;
        }

        /// <summary>
        /// Reads size arrays of rows by columns six-byte values, row by row, so the layout is
        /// size*rows*columns*6 bytes.
        /// </summary>
        internal static List<TArray> ToMultiArray(ref byte[] data, int size, int rows, int columns, ref int offset)
        {
            List<TArray> list = new List<TArray>(size);
            for (int i = 0; i < size; ++i)
            {
                TArray array = new TArray() { Row = new List<TRow>(rows) };
                for (int j = 0; j < rows; j++)
                {
                    TRow row = new TRow() { Column = new List<double>(columns) };
                    for (int k = 0; k < columns; k++)
                    {
                        row.Column.Add(Float6toDouble(ref data, ref offset));
                    }
                    array.Row.Add(row);
                }
                list.Add(array);
            }
            return list;
        }

        /// <summary>
        /// The writers copy into the existing dest.Data at offset, so the array must already be
        /// large enough, and each one advances offset by the bytes it wrote.
        /// </summary>
        internal static void ToBytes(sbyte src, ref Packet dest, ref int offset)
        {
            dest.Data[offset] = (byte)src;
            offset += 1;
        }

        internal static void ToBytes(short src, ref Packet dest, ref int offset)
        {
            // The cast to UInt16 keeps the same two bytes, so ToShort reads the value back
            // unchanged.
            BitConverter.GetBytes((UInt16)src).CopyTo(dest.Data, offset);
            offset += 2;
        }

        internal static void ToBytes(int src, ref Packet dest, ref int offset)
        {
            BitConverter.GetBytes(src).CopyTo(dest.Data, offset);
            offset += 4;
        }

        internal static void ToBytes(double src, ref Packet dest, ref int offset)
        {
            DoubleToFloat6(src).CopyTo(dest.Data, offset);
            offset += 6;
        }

        internal static void ToBytes(List<short> src, ref Packet dest, ref int offset, int size)
        {
            // A count mismatch is only logged; every element in the list is still written.
            if (src.Count != size)
            {
                logger.Error("Incorrect list size {0} != {1}", src.Count, size);
            }
            foreach (short s in src)
            {
                ToBytes(s, ref dest, ref offset);
            }
        }

        internal static void ToBytes(List<double> src, ref Packet dest, ref int offset, int size)
        {
            if (src.Count != size)
            {
                logger.Error("Incorrect list size {0} != {1}", src.Count, size);
            }
            foreach (double s in src)
            {
                DoubleToFloat6(s).CopyTo(dest.Data, offset);
                offset += 6;
            }
        }

        /// <summary>
        /// Writes in the order ToMultiArray reads, array by array, row by row, six bytes per value;
        /// wrong counts are logged but all values are written.
        /// </summary>
        internal static void ToBytes(List<TArray> src, ref Packet dest, ref int offset, int size, int rows, int columns)
        {
            if (src.Count != size)
            {
                logger.Error("Incorrect array size {0} != {1}", src.Count, size);
            }

            foreach (TArray array in src)
            {
                if (array.Row.Count != rows)
                {
                    logger.Error("Incorrect row size {0} != {1}", array.Row.Count, rows);
                }
                foreach (TRow row in array.Row)
                {
                    if (row.Column.Count != columns)
                    {
                        logger.Error("Incorrect column size {0} != {1}", row.Column.Count, columns);
                    }
                    foreach (double d in row.Column)
                    {
                        ToBytes(d, ref dest, ref offset);
                    }
                }
            }
        }

        /// <summary>
        /// The call order sets the byte layout of the record, with 14 values in PGAgain and 5 in
        /// LPF; any reader must take the fields in this same order.
        /// </summary>
        internal static void ToBytes(RPGAdata src, ref Packet dest, ref int offset)
        {
            ToBytes(src.BiasDAC, ref dest, ref offset);
            ToBytes(src.ADCoffset, ref dest, ref offset);
            ToBytes(src.ADCgain, ref dest, ref offset);
            ToBytes(src.PGAgain, ref dest, ref offset, 14);
            ToBytes(src.HADCoffset, ref dest, ref offset);
            ToBytes(src.HADCgain, ref dest, ref offset);
            ToBytes(src.ShortedGain, ref dest, ref offset);
            ToBytes(src.HPF100, ref dest, ref offset);
            ToBytes(src.HPF5, ref dest, ref offset);
            ToBytes(src.LPF, ref dest, ref offset, 5);
            ToBytes(src.LdacLpf, ref dest, ref offset);
        }

        /// <summary>
        /// Six-byte format: byte 0 holds the exponent, byte 5 bit 7 the sign, and the remaining 39
        /// bits the top of the double's 52-bit mantissa. The bits are shifted back into place with
        /// the lower mantissa bits set to zero; an exponent byte of 0 stands for 0.
        /// </summary>
        internal static double Float6toDouble(ref byte[] data, ref int offset, bool castToFloat = true)
        {
            byte[] tmp = new byte[6];
            Buffer.BlockCopy(data, offset, tmp, 0, 6);
            offset += 6;

            if (tmp[0] == 0)
            {
                return 0;
            }
            byte[] d = new byte[8];

            d[0] = 0;                                   // 1b
            d[1] = (byte)(tmp[1] << 5);                 // 2b + 3b
            d[2] = (byte)((tmp[1] >> 3) | tmp[2] << 5); // 5b + 6b
            d[3] = (byte)((tmp[2] >> 3) | tmp[3] << 5); // 8b + 1b
            d[4] = (byte)((tmp[3] >> 3) | tmp[4] << 5); // 2b + 3b
            d[5] = (byte)((tmp[4] >> 3) | (tmp[5] & 0b01111111) << 5); // 5b + 6b
            d[6] = (byte)((tmp[5] & 0b01111111) >> 3);  // 7b

            // Reverses the shift in DoubleToFloat6: for 1.0 the stored byte is 129, 129 + 894 =
            // 1023, which places 0x3F in d[7] and 0xF0 in d[6], the bit pattern of 1.0.
            ushort exp = (ushort)(tmp[0] + 894);
            d[6] = (byte)(d[6] | ((exp & 0b1111) << 4));    // 6b + 7b
            d[7] = (byte)(exp >> 4);                    // 3b + 4b
            d[7] = (byte)(d[7] | (tmp[5] & 0b10000000));    // 4b + sign

            // By default the result is rounded to float precision; pass false to keep the full
            // 39-bit mantissa as a double.
            if (castToFloat)
            {
                return (float)BitConverter.ToDouble(d, 0);
            }
            else
            {
                return BitConverter.ToDouble(d, 0);
            }
        }

        /// <summary>
        /// Takes the 11-bit exponent c from the double's top bytes and keeps the low eight bits of
        /// c minus 894 as byte 0, with the top 39 mantissa bits packed into bytes 5 down to 1. For
        /// 1.0, c is 1023, so byte 0 becomes 129 and all mantissa bits stay zero.
        /// </summary>
        internal static byte[] DoubleToFloat6(double d)
        {
            byte[] r = new byte[6];

            byte[] b = BitConverter.GetBytes(d);
            r[5] |= (byte)(b[7] & 0b10000000);
            ushort c = (ushort)((byte)(b[7] & 0b01111111) << 4);
            byte e = (byte)(b[6] & 0b11110000);
            e >>= 4;
            c |= e;
            // An exponent of zero, meaning zero or a subnormal value, leaves every byte zero
            // except the sign bit.
            if (c != 0)
            {
                byte f = (byte)(c - 1023);
                r[0] = (byte)(f + 129);
                r[5] |= (byte)((b[6] & 0b00001111) << 3);
                r[5] |= (byte)((b[5] & 0b11100000) >> 5);

                r[4] = (byte)((b[5] & 0b00011111) << 3);
                r[4] |= (byte)((b[4] & 0b11100000) >> 5);
                r[3] = (byte)((b[4] & 0b00011111) << 3);
                r[3] |= (byte)((b[3] & 0b11100000) >> 5);
                r[2] = (byte)((b[3] & 0b00011111) << 3);
                r[2] |= (byte)((b[2] & 0b11100000) >> 5);
                r[1] = (byte)((b[2] & 0b00011111) << 3);
                r[1] |= (byte)((b[1] & 0b11100000) >> 5);
            }
            return r;
        }

        internal static double StringToDouble(string s)
        {
            return Double.Parse(s, DefaultCulture);
        }

        internal static string DoubleToString(double d)
        {
            return d.ToString(DefaultCulture.NumberFormat);
        }

        internal static float StringToFloat(string s)
        {
            return float.Parse(s, DefaultCulture);
        }

        /// <summary>
        /// Gzip-compresses into a new array, unless the first byte is 0x1F or the second is 0x8B,
        /// in which case the input is returned as it is; the array must hold at least two bytes.
        /// </summary>
        internal static byte[] Zip(byte[] data)
        {
            if (data[0] != 0x1F && data[1] != 0x8B) // zip magic number: 1F 8B
            {
                MemoryStream memoryStream = new MemoryStream();
                // Leaving the using block flushes the gzip footer before ToArray; the true
                // argument keeps memoryStream open so it can still be read.
                using (GZipStream gzipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
                {
                    gzipStream.Write(data, 0, data.Length);
                }
                return memoryStream.ToArray();
            }
            return data;
        }

        internal static byte[] UnZip(byte[] data)
        {
            // Only input starting with both gzip magic bytes is decompressed; anything else is
            // returned unchanged, and the array must hold at least two bytes.
            if (data[0] == 0x1F && data[1] == 0x8B) // zip magic number: 1F 8B
            {
                MemoryStream memoryStreamIn = new MemoryStream(data);
                MemoryStream memoryStreamOut = new MemoryStream();
                using (GZipStream gzipStream = new GZipStream(memoryStreamIn, CompressionMode.Decompress, true))
                {
                    gzipStream.CopyTo(memoryStreamOut);
                }
                return memoryStreamOut.ToArray();
            }
            return data;
        }

        // https://stackoverflow.com/questions/15856475/the-operation-was-canceled-due-to-the-configured-timeout
        internal static CancellationTokenSource CreateTimeoutToken(int dueTime)
        {
            // dueTime is in milliseconds; -1 is allowed and means the timer never fires, so the
            // token is never cancelled.
            if (dueTime < -1) throw new ArgumentOutOfRangeException("dueTime");
            var cts = new CancellationTokenSource();
            // The timer fires once, disposes itself and cancels the token; if the caller has
            // already disposed the token source, the resulting ObjectDisposedException is ignored.
            var timer = new Timer(self =>
            {
                ((Timer)self).Dispose();
                try
                {
                    cts.Cancel();
                }
                catch (ObjectDisposedException)
                {
                }
            });
            timer.Change(dueTime, -1);
            return cts;
        }
    }
}
