using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using Shared;
using ThriftDataServer;
using ThriftDataServerManager;

namespace DataServer.Device
{
    /// <summary>
    /// An instrument in a DataSecure box, reached over TCP at the box's IP and the instrument's
    /// port, with the same packet framing as over USB. The box boots the instrument, so there are
    /// no modem lines and no console: connecting is the handshake, the device record and the
    /// calibration, as for the libusb device. Files go to the box over FTP; a record of a link that
    /// the box keeps is fetched from it and replayed (LoadFile).
    /// </summary>
    internal class DeviceDataSecure : DeviceBase
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private const int ConnectTimeout = 2000;    // ms

        private DataSecureDeviceSettings settings;
        private TcpClient client;
        private Stream stream;          // the box's socket, or a replayed record's instrument bytes
        private volatile int replayEnd; // of those bytes, how many the reading thread may take
        private bool PreviousDSR;

        public DeviceDataSecure(DataSecureDeviceSettings settings)
        {
            SerialNumber = settings.SerialNumber;
            Initialize();
            SetDataSecureSettings(settings);
        }

        public override RESULT SetDataSecureSettings(DataSecureDeviceSettings newSettings)
        {
            settings = newSettings;
            Atmel = settings.DriverType == TDeviceDriver.Ddr_Atmel || settings.DriverType == TDeviceDriver.Ddr_LibUsb;
            Processor.Config.DataSecureSn = settings.DataSecureSerialNumber ?? "";
            Processor.Config.DataSecureVers = settings.VersionApp ?? "";
            return RESULT.OK;
        }

        /// <summary>
        /// True when the box's application version (settings.VersionApp, "major.minor") is at least
        /// the one given.
        /// </summary>
        internal override bool CheckDataSecureVersion(int MajorVersion, int MinorVersion)
        {
            string[] parts = (settings.VersionApp ?? "").Split('.');
            int major, minor = 0;
            if (!int.TryParse(parts[0], out major) || (parts.Length > 1 && !int.TryParse(parts[1], out minor)))
            {
                return false;
            }
            return major > MajorVersion || (major == MajorVersion && minor >= MinorVersion);
        }

        public override RESULT Connect()
        {
            RESULT res = RESULT.FAILED;

            if (Status.Connection != ConnectionStatus.CONNECTED)
            {
                base.Connect();

                if (client == null)
                {
                    try
                    {
                        client = new TcpClient { NoDelay = true };
                        if (!client.ConnectAsync(settings.IP, settings.Port).Wait(ConnectTimeout))
                        {
                            throw new TimeoutException();
                        }
                        stream = client.GetStream();
                        res = RESULT.OK;
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Couldn't connect to {0}:{1}", settings.IP, settings.Port);
                        Close();
                    }

                    if (res == RESULT.OK)
                    {
                        // Idle samples stop before the handshake; what the instrument sent until
                        // then is dropped.
                        SetIdleSamples(false);
                        Thread.Sleep(100);
                        while (DataAvailable())
                        {
                            Read(new byte[client.Available], 0, client.Available);
                        }

                        StartReadFromDeviceThread();
                        StartWriteToStorageThread(true);
                        Storage = writeThread.GetStorage();

                        HandshakeState = 0;
                        WriteChar(0x41, false);
                        res = WaitForHandshake();
                        if (res == RESULT.OK)
                        {
                            DeviceRecord deviceRecord = GetDeviceRecord();
                            if (!deviceRecord.HasData)
                            {
                                logger.Error("DeviceRecord is empty, old/no fw?");
                                res = RESULT.REQUIRES_FIRMWARE_UPGRADE;
                            }
                            else
                            {
                                FirmwareVersion = deviceRecord.FirmwareVersion;
                                GetCalibrationData();
                                SetIdleSamples(true);
                            }
                        }
                    }
                }
                else
                {
                    res = ReConnect();
                }

                if (res == RESULT.FAILED || res == RESULT.REQUIRES_FIRMWARE_UPGRADE)
                {
                    Disconnect(DisconnectOptions.ABORT);
                }
            }

            return res;
        }

        /// <summary>
        /// Other than CONTINUE, the instrument is put in standby and the link is closed after the
        /// reading and storing threads have stopped.
        /// </summary>
        public override RESULT Disconnect(DisconnectOptions option)
        {
            if (option != DisconnectOptions.CONTINUE)
            {
                if (client != null)
                {
                    SendDisconnectPacket();
                }
                Status.Measuring = false;
                Status.IsBatchMode = false;
            }

            base.Disconnect(option);

            if (option != DisconnectOptions.CONTINUE)
            {
                Close();
            }
            return RESULT.OK;
        }

        private void Close()
        {
            stream?.Dispose();
            client?.Close();
            stream = null;
            client = null;
        }

        /// <summary>
        /// Line control (FAST_SCAN_MODE) has no wire to act on here; host-only packets are not
        /// sent.
        /// </summary>
        public override RESULT WritePacket(Packet p)
        {
            RESULT res = RESULT.OK;
            bool send = PacketHandlerWrite(ref p, ref res);
            if (res == RESULT.OK)
            {
                switch (p.Id)
                {
                    case -1:
                        send = false;
                        res = Write(p.Data);
                        break;
                    case (int)PacketID.FAST_SCAN_MODE:
                    case (int)PacketID.RMETHOD:
                    case (int)PacketID.UPDATE_PARAMETERS:
                    case 0x5057:
                        send = false;
                        break;
                    case (int)PacketID.UPDATE_PACKET:
                        AddUpdateInfo(p.Data);
                        send = false;
                        break;
                }
                if (send && res == RESULT.OK)
                {
                    res = Write(PackData(ref p));
                }
            }
            return res;
        }

        public override RESULT Write(byte[] data)
        {
            if (FileFromDs)
            {
                // a replayed record has no instrument to write to
                return RESULT.OK;
            }
            try
            {
                stream.Write(data, 0, data.Length);
                return RESULT.OK;
            }
            catch (Exception e)
            {
                logger.Error(e, "Failed to write {0} bytes", data.Length);
                return RESULT.FAILED;
            }
        }

        internal override int Read(byte[] buffer, int offset, int size)
        {
            try
            {
                return stream.Read(buffer, offset, Math.Min(size, Available()));
            }
            catch (Exception e)
            {
                logger.Error(e, "Failed to read");
                return 0;
            }
        }

        internal override int ReadByte()
        {
            try
            {
                return Math.Max(stream.ReadByte(), 0);
            }
            catch (Exception e)
            {
                logger.Error(e, "Failed to read a byte");
                return 0;
            }
        }

        internal override bool CanRead()
        {
            return client != null ? client.Connected : stream != null;
        }

        internal override bool DataAvailable()
        {
            try
            {
                return Available() > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private int Available()
        {
            if (client != null)
            {
                return client.Available;
            }
            return stream == null ? 0 : replayEnd - (int)stream.Position;
        }

        /// <summary>
        /// No modem lines over the network: CTS stays off and DSR changes on every query, so
        /// waits for a DSR change end at once.
        /// </summary>
        internal override RESULT GetModemStatus(out bool cts, out bool dsr)
        {
            cts = false;
            dsr = !PreviousDSR;
            PreviousDSR = dsr;
            return RESULT.OK;
        }

        /// <summary>A request for a file in the box's file folder.</summary>
        private FtpWebRequest FtpRequest(string filename, string method)
        {
            var request = (FtpWebRequest)WebRequest.Create(new Uri(string.Format("ftp://{0}:{1}/{2}", settings.IP, settings.FtpPort, Uri.EscapeDataString(filename))));
            request.Method = method;
            request.Credentials = new NetworkCredential(settings.FtpUser, settings.FtpPassword);
            return request;
        }

        /// <summary>
        /// Stores the file in the box's file folder over FTP.
        /// </summary>
        public override RESULT UploadFile(string filename, byte[] data)
        {
            try
            {
                FtpWebRequest request = FtpRequest(filename, WebRequestMethods.Ftp.UploadFile);
                request.ContentLength = data.Length;
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(data, 0, data.Length);
                }
                using (var response = (FtpWebResponse)request.GetResponse())
                {
                    logger.Info("Uploaded {0}: {1}", filename, response.StatusDescription);
                }
                return RESULT.OK;
            }
            catch (Exception e)
            {
                logger.Error(e, "Failed to upload {0}", filename);
                return RESULT.FAILED;
            }
        }

        /// <summary>
        /// A name the box lists (a record of an instrument link, see the box's stand-in) is fetched
        /// over FTP into the active folder and replayed as a live link: the instrument's bytes go
        /// through the reading and storing threads, and the host's packets in the record (the method,
        /// the start) through WritePacket, each once all that came before it is read. The
        /// DataServer's own files load as on any device.
        /// </summary>
        public override RESULT LoadFile(string filename)
        {
            if (filename.StartsWith(Config.MeasurementFilePrefix) || filename.StartsWith(Config.TestFilePrefix))
            {
                return base.LoadFile(filename);
            }
            byte[] record;
            try
            {
                using (var response = (FtpWebResponse)FtpRequest(filename, WebRequestMethods.Ftp.DownloadFile).GetResponse())
                using (var memory = new MemoryStream())
                {
                    response.GetResponseStream().CopyTo(memory);
                    record = memory.ToArray();
                }
                File.WriteAllBytes(Config.ActiveMeasurementsPath + Path.GetFileName(filename), record);
            }
            catch (Exception e)
            {
                logger.Error(e, "Failed to fetch {0}", filename);
                return RESULT.FAILED;
            }
            FileFromDs = true;
            Task.Factory.StartNew(() => Replay(record));
            return RESULT.OK;
        }

        /// <summary>
        /// Entries of a record: a kind byte, a 4-byte little-endian length and that many bytes; 'I'
        /// bytes from the instrument, 'H' a host packet ([id: 2 bytes little-endian][data]).
        /// </summary>
        private void Replay(byte[] record)
        {
            var instrument = new MemoryStream();
            var host = new List<KeyValuePair<int, Packet>>();   // with the instrument bytes before it
            for (int i = 0, length; i + 5 <= record.Length; i += 5 + length)
            {
                length = BitConverter.ToInt32(record, i + 1);
                if (record[i] == 'I')
                {
                    instrument.Write(record, i + 5, length);
                }
                else
                {
                    host.Add(new KeyValuePair<int, Packet>((int)instrument.Length,
                        new Packet { Id = BitConverter.ToUInt16(record, i + 5), Data = record.Skip(i + 7).Take(length - 2).ToArray() }));
                }
            }
            replayEnd = 0;
            stream = new MemoryStream(instrument.ToArray(), false);
            base.Connect();
            StartReadFromDeviceThread();
            StartWriteToStorageThread(true);
            Storage = writeThread.GetStorage();
            foreach (var packet in host)
            {
                replayEnd = packet.Key;
                while (DataAvailable() || readThread.packetBuffer.Count > 0)
                {
                    Thread.Sleep(1);
                }
                WritePacket(packet.Value);
            }
            replayEnd = (int)instrument.Length;
        }
    }
}
