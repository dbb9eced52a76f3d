using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using NLog;
using Shared;
using Thrift.Protocol;
using Thrift.Transport;
using FTDI = FTD2XX_NET.FTDI;

namespace DataServer
{
    /// <summary>
    /// The simulated instrument behind driver type Ddr_UsbDummy: a potentiostat with a resistor as
    /// its cell, answering on the driver calls the way DeviceUSB talks to a real one. It is idle
    /// (CTS set, DSR toggling on every query), answers the handshake with "Aa", the host record,
    /// the device record, hardware and calibration queries and the C/M commands with their
    /// lower-case replies, and keeps a simple console (prompt "C:\>") for raw text lines. A start
    /// packet runs the method of the last M packet on a thread: start record, integer data records
    /// (PacketProcessorData.MeasurementDataStruct, converted by the host with the calibration
    /// record below), cycle counters, end record and the end-of-measurement packet 0xFFFF. The raw
    /// byte 0x08 aborts a running method.
    /// </summary>
    internal class USBDriverDummy : USBDriverInterface
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// At least 678 (accepted by Connect) and below 969: the method starts with the plain 'R'
        /// packet and the data come as ADC codes, not as real values.
        /// </summary>
        private const short FirmwareVersion = 900;
        private const double CellResistance = 10000.0;
        /// <summary>ADC code of 0 V and volts per code, as written into the calibration record.</summary>
        private const double AdcZero = 32768, AdcStep = 1.0 / 3000;
        private const int CalibrationSize = 1480;

        private readonly object sync = new object();
        private readonly ByteQueue output = new ByteQueue(4096);
        private readonly List<byte> frame = new List<byte>();
        private readonly StringBuilder line = new StringBuilder();
        private bool open;
        private bool console;
        private byte lastRaw;
        private bool dsr;
        private string serial = "";
        private byte[] calibration = DefaultCalibration();
        private Dictionary<string, string> parameters = new Dictionary<string, string>();
        private short muxChannel;
        private Thread run;
        private readonly ManualResetEventSlim aborted = new ManualResetEventSlim(false);

        public bool IsOpen
        {
            get { return open; }
        }

        public FTDI.FT_STATUS Open(string serialnumber)
        {
            serial = serialnumber ?? "";
            open = true;
            return ResetDevice();
        }

        public FTDI.FT_STATUS Close()
        {
            Stop();
            open = false;
            return FTDI.FT_STATUS.FT_OK;
        }

        public FTDI.FT_STATUS GetModemStatus(ref byte ModemStatus)
        {
            dsr = !dsr;
            ModemStatus = (byte)(0x10 | (dsr ? 0x20 : 0));
            return open ? FTDI.FT_STATUS.FT_OK : FTDI.FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FTDI.FT_STATUS GetRxBytesAvailable(ref uint numBytesAvailable)
        {
            numBytesAvailable = (uint)output.Length;
            return open ? FTDI.FT_STATUS.FT_OK : FTDI.FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FTDI.FT_STATUS Purge(uint purgemask)
        {
            if ((purgemask & 1) != 0)
            {
                output.Clear();
            }
            return FTDI.FT_STATUS.FT_OK;
        }

        public FTDI.FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            numBytesRead = (uint)output.Dequeue(dataBuffer, 0, (int)Math.Min(numBytesToRead, (uint)dataBuffer.Length));
            return open ? FTDI.FT_STATUS.FT_OK : FTDI.FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FTDI.FT_STATUS Read(out string dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            byte[] data = new byte[numBytesToRead];
            FTDI.FT_STATUS status = Read(data, numBytesToRead, ref numBytesRead);
            dataBuffer = Encoding.ASCII.GetString(data, 0, (int)numBytesRead);
            return status;
        }

        public FTDI.FT_STATUS ResetDevice()
        {
            Stop();
            lock (sync)
            {
                output.Clear();
                frame.Clear();
                line.Clear();
                console = false;
            }
            return FTDI.FT_STATUS.FT_OK;
        }

        public FTDI.FT_STATUS SetBaudRate(UInt32 BaudRate) { return FTDI.FT_STATUS.FT_OK; }
        public FTDI.FT_STATUS SetBitMode(bool value) { return FTDI.FT_STATUS.FT_OK; }
        public FTDI.FT_STATUS SetDataCharacteristics(byte DataBits, byte StopBits, byte Parity) { return FTDI.FT_STATUS.FT_OK; }
        public FTDI.FT_STATUS SetDTR(bool Enable) { return FTDI.FT_STATUS.FT_OK; }
        public FTDI.FT_STATUS SetFlowControl(UInt16 FlowControl, byte Xon, byte Xoff) { return FTDI.FT_STATUS.FT_OK; }
        public FTDI.FT_STATUS SetLatencyTimer(byte latency) { return FTDI.FT_STATUS.FT_OK; }
        public FTDI.FT_STATUS SetRTS(bool Enable) { return FTDI.FT_STATUS.FT_OK; }
        public FTDI.FT_STATUS SetTimeouts(UInt32 ReadTimeout, UInt32 WriteTimeout) { return FTDI.FT_STATUS.FT_OK; }

        /// <summary>
        /// Every byte is taken in at once; replies are queued before this returns.
        /// </summary>
        public FTDI.FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            if (!open)
            {
                return FTDI.FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            lock (sync)
            {
                for (int i = 0; i < numBytesToWrite; i++)
                {
                    Receive(dataBuffer[i]);
                }
            }
            numBytesWritten = (uint)numBytesToWrite;
            return FTDI.FT_STATUS.FT_OK;
        }

        public FTDI.FT_STATUS Write(string dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            return Write(Encoding.ASCII.GetBytes(dataBuffer), numBytesToWrite, ref numBytesWritten);
        }

        /// <summary>
        /// Frames are 3C, size (payload + 3), id, payload, 3E. Bytes outside a frame are the
        /// handshake 'A', the abort 0x08, or console text, which a CR or LF or the wake-up bytes
        /// 'C' 0xFF switch on.
        /// </summary>
        private void Receive(byte b)
        {
            byte previous = lastRaw;
            lastRaw = frame.Count > 0 || b == 0x3C ? (byte)0 : b;
            if (frame.Count > 0 || (b == 0x3C && !console))
            {
                frame.Add(b);
                if (frame.Count >= 3 && frame.Count == frame[1] + (frame[2] << 8) + 3)
                {
                    byte[] payload = new byte[frame.Count - 6];
                    frame.CopyTo(5, payload, 0, payload.Length);
                    int id = frame[3] + (frame[4] << 8);
                    frame.Clear();
                    HandlePacket(id, payload);
                }
            }
            else if (previous == 'C' && b == 0xFF)
            {
                console = true;
                line.Clear();
                Send("\r\nC:\\>");
            }
            else if (b == 0x08)
            {
                aborted.Set();
            }
            else if (b == '\r' || b == '\n' || console)
            {
                console = true;
                if (b == '\n')
                {
                    string command = line.ToString().Trim();
                    line.Clear();
                    // "firmware" starts the instrument's firmware, which leaves the console.
                    console = command != "firmware";
                    Send(command + "\r\nC:\\>");
                }
                else if (b >= 0x20)
                {
                    line.Append((char)b);
                }
            }
            else if (b == 'A')
            {
                Send("Aa");
            }
        }

        private void HandlePacket(int id, byte[] data)
        {
            switch (id)
            {
                case (int)PacketID.GENERIC_REQUEST:
                    // 0x03 writes the calibration record: [03, length, record].
                    if (data.Length >= 3 + CalibrationSize && data[0] == 0x03)
                    {
                        Array.Copy(data, 3, calibration, 0, CalibrationSize);
                    }
                    Send(PacketID.DEVICE_RECORD, new byte[] { data[0] == 0x0F ? (byte)0 : data[0] });
                    break;
                case (int)PacketID.CHARS_IN:
                    Send(PacketID.CHARS_OUT, Query(data));
                    break;
                case (int)PacketID.WRITE_MEM:
                    if (data[0] == 0x31)
                    {
                        muxChannel = data[1];
                    }
                    Send(PacketID.C_RESPONSE, new byte[] { data[0] });
                    break;
                case (int)PacketID.RECEIVE_METHOD:
                    parameters = ReadMethod(data);
                    Send(PacketID.M_RESPONSE, new byte[] { 0 });
                    break;
                case (int)PacketID.START_RUN0:
                case (int)PacketID.START_RUN1:
                    Stop();
                    aborted.Reset();
                    Dictionary<string, string> method = parameters;
                    run = new Thread(() => RunMethod(method)) { IsBackground = true, Name = "USBDriverDummy " + serial };
                    run.Start();
                    break;
                case (int)PacketID.SET_MODE:
                    Stop();
                    break;
            }
        }

        /// <summary>
        /// CHARS_IN queries: byte 0 is the code, bytes 1 to 4 its arguments. The reply starts with
        /// the same code.
        /// </summary>
        private byte[] Query(byte[] data)
        {
            byte[] reply = new byte[Math.Max(data.Length, 9)];
            Array.Copy(data, reply, data.Length);
            switch (data[0])
            {
                case 0xDC:
                    // Device record: header (code), serial, sync id, device id, revision,
                    // firmware, record version (bit 7: clock needs no sync), PConfig2, PConfig1
                    // (bit 2: linear scan).
                    reply = new byte[31];
                    reply[0] = 0xDC;
                    Encoding.ASCII.GetBytes(("IV" + serial).PadRight(8).Substring(0, 8)).CopyTo(reply, 11);
                    BitConverter.GetBytes(1).CopyTo(reply, 19);
                    reply[24] = 1;
                    BitConverter.GetBytes(FirmwareVersion).CopyTo(reply, 25);
                    reply[27] = 0x81;
                    BitConverter.GetBytes((short)0x0004).CopyTo(reply, 29);
                    break;
                case 0x09:
                    // Hardware properties: DevRev, PConfig1, Config15 and IP type, PConfig.
                    reply = new byte[9];
                    reply[0] = 0x09;
                    BitConverter.GetBytes((short)0x0100).CopyTo(reply, 1);
                    BitConverter.GetBytes((short)0x0004).CopyTo(reply, 3);
                    break;
                case 0x2E:
                    Encoding.ASCII.GetBytes(("IV" + serial).PadRight(8).Substring(0, 8)).CopyTo(reply, 1);
                    break;
                case 0x7E:
                    // EEPROM byte: address 10 holds the device specification revision (1).
                    reply[1] = (byte)(data[1] == 10 && data[2] == 0 ? 1 : 0);
                    break;
                case 0xC8:
                    // Memory byte: 0x031F holds the PLD id (2, a standard potentiostat).
                    reply[1] = (byte)(data[1] == 0x1F && data[2] == 0x03 ? 2 : 0);
                    break;
                case 0xD4:
                    reply = new byte[11 + CalibrationSize];
                    reply[0] = 0xD4;
                    calibration.CopyTo(reply, 11);
                    break;
                case 0xDD:
                    // EIS calibration with no entries.
                    reply = new byte[13];
                    reply[0] = 0xDD;
                    break;
            }
            return reply;
        }

        /// <summary>
        /// The calibration record of this instrument: both ADCs read 0 V at code 32768 with 1/3000 V
        /// per code, all gains 1, no offsets. The fields are written in the record's order.
        /// </summary>
        private static byte[] DefaultCalibration()
        {
            byte[] record = new byte[CalibrationSize];
            int at = 0;
            Action<double, int> f6 = (value, count) =>
            {
                for (int i = 0; i < count; i++, at += 6)
                {
                    Utils.DoubleToFloat6(value).CopyTo(record, at);
                }
            };
            BitConverter.GetBytes((short)CalibrationSize).CopyTo(record, 0);
            at = 10;                                    // Rsize, R_id, Config1, Config2
            for (int pga = 0; pga < 2; pga++)           // PGAx, PGAy
            {
                at += 2;                                // BiasDAC
                f6(AdcZero, 1);
                f6(AdcStep, 1);
                f6(1, 14);                              // PGAgain
                f6(AdcZero, 1);                         // HADC offset and gain
                f6(AdcStep, 1);
                at += 3 * 6 + 5 * 6 + 6;                // ShortedGain, HPF100, HPF5, LPF[5], LdacLpf
            }
            at += 2;                                    // Pdac_offset_code
            f6(1, 1);                                   // Pdac_gain
            at += 6;                                    // Electrometer_offset
            f6(1, 1);                                   // Electrometer_gain
            at += 2 * 6 + 14 * 6;                       // CA offset and gain, CR_offset[14]
            f6(1, 14);                                  // CR_gain
            at += 4 * 6 + 6 * 6;                        // E_offset[4], analog out/in offsets and gains
            f6(1, 10);                                  // E_gain
            at += 11 * 6;                               // Bistat_offset
            f6(1, 11);                                  // Bistat_gain
            return record;
        }

        /// <summary>
        /// The M packet is [length, method] with the method in Thrift binary, as the method
        /// converter hands it on; only its parameters are used.
        /// </summary>
        private static Dictionary<string, string> ReadMethod(byte[] data)
        {
            var method = new ThriftDataServer.Method();
            try
            {
                using (var stream = new MemoryStream(data, 2, data.Length - 2))
                using (var transport = new TStreamTransport(stream, stream))
                using (var protocol = new TBinaryProtocol(transport))
                {
                    method.Read(protocol);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Unreadable method");
            }
            return method.Parameters ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// Potentials of the method, one list per cycle: a linear sweep from E start to E end, a
        /// cyclic voltammogram from E start over vertex 1 and vertex 2 back (N scans cycles), or
        /// for any other method a constant E start during Duration.
        /// </summary>
        private static List<List<double>> Potentials(Dictionary<string, string> p, double interval)
        {
            var cycles = new List<List<double>>();
            double start = Number(p, "E start", 0);
            double step = Math.Abs(Number(p, "E step", 0.01));
            string method;
            p.TryGetValue("Method", out method);
            if (method == "LinearSweep")
            {
                cycles.Add(Sweep(start, Number(p, "E end", start), step, true));
            }
            else if (method == "CyclicVoltammetry")
            {
                double v1 = Number(p, "Vertex 1", start), v2 = Number(p, "Vertex 2", start);
                for (int n = 0; n < Math.Max(1, (int)Number(p, "N scans", 1)); n++)
                {
                    // Later cycles start at vertex 1 when E start lies outside the vertices.
                    double s = n > 0 && (start - v1) * (start - v2) > 0 ? v1 : start;
                    var cycle = Sweep(s, v1, step, false);
                    cycle.AddRange(Sweep(v1, v2, step, false));
                    cycle.AddRange(Sweep(v2, s, step, false));
                    cycles.Add(cycle);
                }
            }
            else
            {
                int count = Math.Max(1, (int)Math.Round(Number(p, "Duration", 10 * interval) / interval));
                cycles.Add(new List<double>());
                for (int i = 0; i < count; i++)
                {
                    cycles[0].Add(start);
                }
            }
            return cycles;
        }

        private static List<double> Sweep(double from, double to, double step, bool includeEnd)
        {
            var points = new List<double>();
            int count = step > 0 ? (int)Math.Floor(Math.Abs(to - from) / step + 1e-9) : 0;
            for (int i = 0; i < count + (includeEnd ? 1 : 0); i++)
            {
                points.Add(from + Math.Sign(to - from) * i * step);
            }
            return points;
        }

        private static double Number(Dictionary<string, string> p, string key, double fallback)
        {
            string s;
            double d;
            return p.TryGetValue(key, out s) && double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? d : fallback;
        }

        /// <summary>
        /// Streams one measurement at the method's interval: start record, a cycle counter per
        /// cycle, one data record per point, end record, end of measurement. An abort ends it
        /// early with the end record and the end of measurement.
        /// </summary>
        private void RunMethod(Dictionary<string, string> p)
        {
            double step = Math.Abs(Number(p, "E step", 0.01));
            double interval = Number(p, "Interval time", p.ContainsKey("Scanrate") ? step / Number(p, "Scanrate", 0.1) : 0.1);
            if (interval <= 0)
            {
                interval = 0.1;
            }
            List<List<double>> cycles = Potentials(p, interval);
            bool cyclic = p.ContainsKey("Method") && p["Method"] == "CyclicVoltammetry";
            logger.Info("Dummy {0} runs {1} cycle(s), interval {2} s", serial, cycles.Count, interval);

            Send(PacketID.PEXE, TimeRecord(interval, step));
            Stopwatch clock = Stopwatch.StartNew();
            int n = 0;
            for (int c = 0; c < cycles.Count && !aborted.IsSet; c++)
            {
                Send(PacketID.ADC12_RESPONSE, new byte[] { (byte)(c + 1), (byte)((c + 1) >> 8), 0 });
                for (int i = 0; i < cycles[c].Count && !aborted.IsSet; i++)
                {
                    n++;
                    if (aborted.Wait((int)Math.Max(0, n * interval * 1000 - clock.ElapsedMilliseconds)))
                    {
                        break;
                    }
                    bool rising = i > 0 && cycles[c][i] > cycles[c][i - 1];
                    SendRecord(cycles[c][i], cyclic ? c + 1 : 0, cyclic && rising);
                }
            }
            if (aborted.IsSet)
            {
                logger.Info("Dummy {0} aborted after {1} points", serial, n);
            }
            Send(PacketID.PEXEND, TimeRecord(interval, step));
            Send(PacketID.EOM, new byte[] { 0xFF, 0xFF });
        }

        /// <summary>
        /// One data point of the resistor cell at potential e, in the 16 bytes of
        /// MeasurementDataStruct: current code, potential code, cycle (GainX, GainY), current
        /// range, status, flags (bit 7: rising potential), analog inputs at 0 V. The current range
        /// is the most sensitive one (full scale 100 / 10^(CR+1) A) that holds the current.
        /// </summary>
        private void SendRecord(double e, int cycle, bool rising)
        {
            double current = e / CellResistance;
            byte range = 9;
            while (range > 0 && Math.Abs(current) > 100 / Math.Pow(10, range + 1))
            {
                range--;
            }
            byte[] record = new byte[16];
            BitConverter.GetBytes(Code(current / (100 / Math.Pow(10, range + 1)))).CopyTo(record, 0);
            BitConverter.GetBytes(Code(e)).CopyTo(record, 2);
            record[4] = (byte)cycle;
            record[5] = (byte)(cycle >> 8);
            record[6] = range;
            record[9] = (byte)(rising ? 0x80 : 0);
            BitConverter.GetBytes(Code(0)).CopyTo(record, 12);
            BitConverter.GetBytes(Code(0)).CopyTo(record, 14);
            Send((PacketID)SharedConstants.DATA_RECORD, record);
        }

        private static ushort Code(double volts)
        {
            return (ushort)Math.Max(0, Math.Min(65535, Math.Round(AdcZero + volts / AdcStep)));
        }

        /// <summary>
        /// Start and end record: century, year, month, day, hour, minute, second, hundredths; mux
        /// channel; interval and potential step as 6-byte floats at 12 and 18.
        /// </summary>
        private byte[] TimeRecord(double interval, double step)
        {
            DateTime now = DateTime.Now;
            byte[] record = new byte[32];
            new byte[] { (byte)(now.Year / 100), (byte)(now.Year % 100), (byte)now.Month, (byte)now.Day,
                (byte)now.Hour, (byte)now.Minute, (byte)now.Second, (byte)(now.Millisecond / 10) }.CopyTo(record, 0);
            BitConverter.GetBytes(muxChannel).CopyTo(record, 8);
            Utils.DoubleToFloat6(interval).CopyTo(record, 12);
            Utils.DoubleToFloat6(step).CopyTo(record, 18);
            return record;
        }

        private void Stop()
        {
            Thread t = run;
            if (t != null && t != Thread.CurrentThread)
            {
                aborted.Set();
                t.Join();
            }
            run = null;
        }

        private void Send(string text)
        {
            byte[] b = Encoding.ASCII.GetBytes(text);
            output.Enqueue(b, 0, b.Length);
        }

        private void Send(PacketID id, byte[] payload)
        {
            byte[] b = new byte[payload.Length + 6];
            b[0] = 0x3C;
            b[1] = (byte)(payload.Length + 3);
            b[2] = (byte)((payload.Length + 3) >> 8);
            b[3] = (byte)id;
            b[4] = (byte)((int)id >> 8);
            payload.CopyTo(b, 5);
            b[b.Length - 1] = 0x3E;
            output.Enqueue(b, 0, b.Length);
        }
    }
}
