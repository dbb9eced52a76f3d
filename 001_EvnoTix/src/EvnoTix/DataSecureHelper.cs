/*
 * Talks to a networked unit over TCP: it asks for the unit's status and the instruments it lists,
 * and sends short text commands on a second port; over SSH it runs two fixed shell commands on the
 * unit. GetDevices and SendCommand each connect, write one framed request, then run the same state
 * machine. That machine reads frames made of byte 2, a length byte, the payload, a checksum byte
 * and byte 3 until the peer closes or stays silent. Device payloads go through ProcessPayload into
 * the info object or the device dictionary; command replies go to ProcessCommandPayload. Both
 * paths share RetryConnectCounter and LocalIPAddresses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Text;
using ThriftDataServerManager;
using DataServerManager;
using NLog;
using Shared;
using System.Linq;
using Renci.SshNet;

namespace EvnoTix
{
    /// <summary>
    /// An instance carries state between calls: RetryConnectCounter counts connect failures across
    /// GetDevices and SendCommand. LocalIPAddresses is replaced at the start of each session. Calls
    /// on one instance therefore affect each other's retry count.
    /// </summary>
    internal class DataSecureHelper
    {
		static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Filled by GetDevices and SendCommand before any frame is read. ProcessMessageI reads it
        /// to keep only manifest entries with an empty client address or one of this host's IPv4
        /// addresses.
        /// </summary>
        private List<String> LocalIPAddresses { get; set; }
        /// <summary>
        /// Mirrors the two leading frame bytes, the start byte and the payload length. The receive
        /// loops read those bytes one at a time rather than through this struct.
        /// </summary>
        private struct TTcpHeader
        {
            public byte OpenChar;
            public byte Size;

            private TTcpHeader(byte o, byte s)
            {
                OpenChar = o;
                Size = s;
            }
        };
        /// <summary>
        /// Has no StructLayout attribute, so the default sequential layout places Magic at offset
        /// 0, Version at 4 and Command at 5, the same offsets as in the packed message structs.
        /// That lets ByteArrayToStructure read the leading fields of any payload.
        /// </summary>
        private struct TUdpPackHeader
        {
            public UInt32 Magic;
            public byte Version;
            public char Command;

            private TUdpPackHeader(UInt32 m, byte v, char c)
            {
                Magic = m;
                Version = v;
                Command = c;
            }
        };
        //
        //  packet part to receive
        //
        enum PacketPart
        {
            start,  // wait for the packet start
            length, // received the packet start, now waiting for the length
            payload, // received the packet length, waiting for the complete payload
            crc, // waiting for the checksum
            end // waiting for the end of packet
        }
        /// <summary>
        /// The *_LEN_MAX values are character limits. The ByValTStr fields below reserve one more
        /// byte for the terminating zero, so a 16-character limit becomes SizeConst 17 and
        /// HWVERSION_LEN_MAX 8 becomes 9.
        /// </summary>
        private const Int32 XSTAT_SERIAL_LEN_MAX = 16;
        private const Int32 WIVI_SERIAL_LEN_MAX = 16;
        private const Int32 IFNAMSIZ = 15;
        private const Int32 XSTATS_MAX = 64;
        private const Int32 WIVI_NAME_LEN_MAX = 16;
        private const Int32 XSTAT_ID_LEN_MAX = 16;
        private const Int32 MODEL_LEN_MAX = 16;
        private const Int32 HWVERSION_LEN_MAX = 8;
        private const Int32 APPVERSION_LEN_MAX = 16;
        private const Int32 UBOOTVERSION_LEN_MAX = 64;
        private const Int32 KERNELVERSION_LEN_MAX = 64;
        private const Int32 BOOTDEV_LEN_MAX = 16;
        private const Int32 DATETIME_LEN_MAX = 16;
        private const Int32 UPTIME_LEN_MAX = 32;
        private const Int32 LOADAVG_LEN_MAX = 48;
        private const Int32 INET_ADDRSTRLEN = 15;
        private const Int32 WIVI_FILENAME_LEN_MAX = 64;
        private const Int32 COMMAND_LEN_MAX = 50;
        private const Int32 WIVI_PASSWORD_LEN_MAX = 16;
        private const Int32 XSTAT_HWVERSION_LEN_MAX = 16;
        private const Int32 XSTAT_FWVERSION_LEN_MAX = 16;
        private const Int32 XSTAT_SLOT_LEN_MAX = 16;

        /// <summary>
        /// Together with ManifestVersion, it marks the packets of the device-list session. It is
        /// written into the password packet, and ProcessPayload requires it on every received
        /// payload.
        /// </summary>
        private const UInt32 ManifestMagic = 0x6D616E69; // 32 bit message identification in dec 1835101801

        //  structure of the communication message:
        //
        //   -----  TCP header  -------------------
        //  - start of packet (0x02)       - uint8  -
        //  - payload length               - uint8  -
        //
        // ----- general header part ---------------
        //  - magic number                 - uint32 -
        //  - version                      - uint8  -
        //  - command (char)               - uint8  -
        //
        // possible commands and the structures who follow:
        //
        //  'W' = TTcpPackWiviInfo structure
        //  'S' = TTcpPackWiviStats structure
        //  'P' = TTcpPackPasswordResponse structure
        //  'I' = TTcpPackManifestEntry structure
        //
        //   -----  TCP trailer  ------------------
        //  - checksum                     - uint8  -
        //  - end of packet (0x03)         - uint8  -

        private const byte ManifestVersion = 5;
        /// <summary>
        /// Counts the start byte and the length byte that precede each payload. With the checksum
        /// and end bytes, a frame is always four bytes longer than its payload.
        /// </summary>
        private const Int32 TCP_HEADER_SIZE = 2;

        /// <summary>
        /// Reinterprets the leading bytes of a payload as a struct of type T by pinning the array
        /// and marshalling from its address. Bytes beyond the marshalled size of T are ignored.
        /// </summary>
        private T ByteArrayToStructure<T>(byte[] bytes) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            // A payload shorter than T is copied into a zero-filled array of T's size, so missing
            // trailing fields read as zero. A 3-byte payload, for example, yields a Magic with a
            // zero high byte and a zero Command, which then fails the magic check.
            if (bytes.Length < size)
            {
                byte[] padded = new byte[size];
                Buffer.BlockCopy(bytes, 0, padded, 0, bytes.Length);
                bytes = padded;
            }
            // Pinning keeps the garbage collector from moving the array while PtrToStructure reads
            // it through a raw pointer; the handle is released right after the copy.
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            T stuff = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            handle.Free();
            return stuff;
        }

        /// <summary>
        /// The retry count starts at zero, so the second failed connect on a fresh instance reaches
        /// RetryConnectCounterMax.
        /// </summary>
        public DataSecureHelper()
        {
            RetryConnectCounter = 0;
        }

        /// <summary>
        /// Returns every IPv4 address that DNS reports for this machine's own host name, as dotted
        /// strings. IPv6 entries are skipped because the manifest client_ip field holds at most 15
        /// characters.
        /// </summary>
        private static List<string> GetLocalIPAddresses()
        {
            var ips = new List<string>();
            // Name resolution can throw; in both callers that exception lands in their catch block
            // and ends the session.
            var address = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
            foreach (IPAddress a in address)
                if (a.AddressFamily == AddressFamily.InterNetwork)
                    ips.Add(a.ToString());

            return ips;
        }

        /// <summary>
        /// With ConfVersion, it marks the command session. SendCommand writes it into the 'C'
        /// packet, and ProcessCommandPayload requires it on each reply.
        /// </summary>
        private const UInt32 ConfMagic = 0x636F6E66; // 32 bit message identification in dec 1668247142
        private const byte ConfVersion = 1;

        /// <summary>
        /// Packed to 57 bytes: 4 for Magic, 1 each for Version and Command, and 51 for the text.
        /// The framed packet is therefore 61 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct TTcpPackCommand
        {
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 Magic;
            [MarshalAs(UnmanagedType.U1)]
            public byte Version;
            [MarshalAs(UnmanagedType.U1)]
            public Char Command; // 'C'
            /// <summary>
            /// ByValTStr keeps room for a terminating zero, so at most 50 characters are sent,
            /// matching COMMAND_LEN_MAX. Longer command text is cut.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 51)]
            public string CommandText;
        }

        /// <summary>
        /// Packed size is 214 bytes, 6 header bytes, seven 17-byte strings, 4 + 2 + 2 bytes of
        /// numbers, then 16 and 65 bytes of strings. This fits the one-byte length field of a
        /// frame.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct TTcpPackManifestEntry
        {
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 Magic;
            [MarshalAs(UnmanagedType.U1)]
            public byte Version;
            [MarshalAs(UnmanagedType.U1)]
            public Char Command; // 'I'
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
            public string model;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
            public string instr_serial_nr;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
            public string pip_serial_nr;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
            public string hw_version;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
            public string fw_version;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
            public string id;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
            public string slot;
            /// <summary>
            /// Bits 0, 1 and 2 select the driver type in ProcessMessageI, with the lowest set bit
            /// winning.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 options;
            /// <summary>
            /// Becomes the Port of the device settings built in ProcessMessageI.
            /// </summary>
            [MarshalAs(UnmanagedType.U2)]
            public UInt16 port_base;
            [MarshalAs(UnmanagedType.U2)]
            public UInt16 ports;
            /// <summary>
            /// An empty value, or one equal to a local IPv4 address, lets the entry into the device
            /// dictionary; any other address drops it.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = INET_ADDRSTRLEN + 1)]
            public string client_ip;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = WIVI_FILENAME_LEN_MAX + 1)]
            public string logfilename;
        }

        /// <summary>
        /// Packed to 23 bytes, so the framed password packet is 27 bytes. It carries the lowercase
        /// command 'p', and the unit's answer arrives with an uppercase 'P'.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct TTcpPackPasswordInfo
        {
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 Magic;
            [MarshalAs(UnmanagedType.U1)]
            public byte Version;
            [MarshalAs(UnmanagedType.U1)]
            public Char Command; // 'p'
            /// <summary>
            /// With SizeConst 17, a password longer than 16 characters is cut to its first 16
            /// characters when marshalled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = WIVI_PASSWORD_LEN_MAX + 1)]
            public string Password;
        }

        /// <summary>
        /// Only 7 bytes long: the 6-byte common header plus the Authenticated byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct TTcpPackPasswordResponse
        {
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 Magic;
            [MarshalAs(UnmanagedType.U1)]
            public byte Version;
            [MarshalAs(UnmanagedType.U1)]
            public Char Command; // 'P'
            [MarshalAs(UnmanagedType.U1)]
            public byte Authenticated;
        }

        /// <summary>
        /// The failure count at which a failed connect clears the device list in GetDevices and
        /// sets the result to true again.
        /// </summary>
        private const Int32 RetryConnectCounterMax = 2;
        /// <summary>
        /// Set to zero after every successful connect in either session and raised by one per
        /// failed connect. The equality test against the maximum matches only on the failure that
        /// reaches it exactly, not on later ones.
        /// </summary>
        private Int32 RetryConnectCounter;
        /// <summary>
        /// Connects to Settings.IP and Settings.Port, sends the password if one is set, then
        /// collects every frame until the peer closes. Returns true when the peer closed, or on a
        /// failed connect. Returns false after five idle polls or on any exception.
        /// DataSecureInfoRetreived becomes true as soon as one complete payload has been handed on.
        /// </summary>
        public bool GetDevices(out Dictionary<string, ThriftDataServer.DataSecureDeviceSettings> devices, out DataSecureInfo info, out Boolean DataSecureInfoRetreived, DataSecureSettings Settings)
        {
            // Starts as true, so a failed connect that is below the retry limit also returns true,
            // with an empty device list.
            bool ok = true;
            DataSecureInfoRetreived = false;
            // The out values are assigned before the try block, so callers always receive a
            // non-null dictionary and info object, even when an exception is caught.
            devices = new Dictionary<string, ThriftDataServer.DataSecureDeviceSettings>();
            info = new DataSecureInfo();
            try
            {
                int ReceiveErrorCounter = 0;
                // Refreshed for each session, because ProcessMessageI filters manifest entries
                // against this list.
                LocalIPAddresses = GetLocalIPAddresses();
                using (TcpClient Client = new TcpClient())
                {
                    // BeginConnect starts the connect, and the wait handle gives it up to 2000 ms.
                    // EndConnect then completes the attempt and throws if it failed, which leads
                    // to the catch below.
                    IAsyncResult ar = Client.BeginConnect(Settings.IP, Settings.Port, null, null);
                    System.Threading.WaitHandle wh = ar.AsyncWaitHandle;
                    wh.WaitOne(2000);
                    // check if connection is made or not
                    Client.EndConnect(ar);

                    // A failed connect that does not throw is counted as a retry in the else
                    // branch.
                    if (Client.Connected)
                    {
                        // Connected. Reset retries counter
                        RetryConnectCounter = 0;
                        // Get the Stream
                        NetworkStream stream = Client.GetStream();

                        // send the password
                        if (!string.IsNullOrEmpty(Settings.Password))
                            SendPassword(ref stream, Settings.Password);

                        // Each loop pass handles one step of the frame: a single byte, or one Read
                        // call for the payload. A frame therefore takes several passes. Data that
                        // arrives mid-frame continues from the saved state.
                        PacketPart state = PacketPart.start;
                        Int32 length = 0;
                        Int32 cnt = 0;
                        // Replaced with a correctly sized array once the length byte is read.
                        byte[] buffer = new byte[1];
                        bool broken = false;
                        do
                        {
                            // Process an incoming packet
                            if (stream.DataAvailable)
                                switch (state)
                                {
                                    // Any byte other than 2 is consumed and discarded, so the
                                    // reader resynchronises on the next start byte.
                                    case PacketPart.start:
                                        switch (stream.ReadByte())
                                        {
                                            case 2:
                                                state = PacketPart.length;
                                                break;
                                        }
                                        break;

                                    // The length byte gives 0 to 255 payload bytes. ReadByte
                                    // returns -1 at end of stream, and the resulting negative
                                    // array size throws into the catch block.
                                    case PacketPart.length:
                                        length = stream.ReadByte();
                                        buffer = new byte[length];
                                        state = PacketPart.payload;
                                        break;

                                    case PacketPart.payload:
                                        // Read may return fewer bytes than asked, so cnt
                                        // accumulates across passes. For a 75-byte stats payload,
                                        // a first read of 40 leaves 35 for a later pass.
                                        cnt += stream.Read(buffer, cnt, (length - cnt));
                                        if (cnt == length)
                                        {
                                            // A zero-length payload also gets here.
                                            // ByteArrayToStructure then sees only zeros, and the
                                            // magic check fails.
                                            ProcessPayload(ref buffer, ref devices, ref info, Settings);

                                            cnt = 0;
                                            state = PacketPart.crc;
                                            // Set after any complete payload, including one later
                                            // rejected for a magic or version mismatch.
                                            DataSecureInfoRetreived = true;
                                        }
                                        break;

                                    case PacketPart.crc:
                                        // The checksum byte is consumed so the end byte lines up,
                                        // but its value is not compared.
                                        stream.ReadByte();

                                        state = PacketPart.end;
                                        break;

                                    case PacketPart.end:
                                        // A wrong end byte is only logged. The state still returns
                                        // to start, and the following bytes are scanned for a new
                                        // start byte.
                                        if (stream.ReadByte() != 3)
                                            logger.Error("Postamble not found");

                                        state = PacketPart.start;
                                        break;

                                    default:
                                        logger.Error("Unknown state {0}", state);
                                        continue;
                                }
                            else
                            {
                                // With no data waiting, the loop sleeps 200 ms per pass instead of
                                // spinning.
                                Thread.Sleep(200);
                                // CloseWait means the peer has closed its side of the connection.
                                // With nothing left to read, this is the normal end of the list.
                                if ((Client.GetState() == System.Net.NetworkInformation.TcpState.CloseWait) && (!stream.DataAvailable))
                                {
                                    broken = true;
                                    ok = true;
                                }
                                else
                                {
                                    // The counter is not reset when data arrives, so the fifth
                                    // idle poll of the whole session ends it, roughly a second of
                                    // idle time in total.
                                    ReceiveErrorCounter++;
                                    if (ReceiveErrorCounter == 5)
                                    {
                                        logger.Warn("Not receiving data from {0}", Settings.SerialNumber);
                                        broken = true;
                                        ok = false;
                                    }
                                }
                            }
                        } while (!broken);
                        // The stream is disposed here; the using block disposes the TcpClient
                        // itself.
                        if (stream != null)
                        {
                            stream.Dispose();
                        }
                    }
                    else
                    {
                        // A failed connect changes neither devices nor info beyond their fresh,
                        // empty state.
                        RetryConnectCounter++;
                        logger.Error("Failed to connect to {0} ({1}/{2})",
                            Settings.SerialNumber,
                            RetryConnectCounter,
                            RetryConnectCounterMax);
                        // Only the failure that brings the counter exactly to the maximum clears
                        // the list and sets ok again; later failures keep ok at its initial true.
                        if (RetryConnectCounter == RetryConnectCounterMax)
                        {
                            devices.Clear();
                            ok = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
				// Any exception, including a failed int.Parse or Substring in ProcessMessageI,
				// empties the device list and returns false. Info keeps whatever fields were set
				// before the failure.
				logger.Fatal(e, "Exception in GetDevices");
                devices.Clear();
                ok = false;
            }
            return ok;
        }

        /// <summary>
        /// Loads the key, opens an SSH session to host and port, and runs a copy command followed
        /// by a chmod command. It returns OK only if both commands finish within the timeout with
        /// exit status 0. Every failure path yields FAILED.
        /// </summary>
        public ThriftDataServer.RESULT RunUpdateCommands(String host, Int32 port)
        {
            ThriftDataServer.RESULT ret = ThriftDataServer.RESULT.OK;
            // Authentication is by the key alone, as root.
            String userName = "root";
            // The 5000 ms applies to each command separately, so the two commands can take up to
            // 10 seconds.
            Int32 timeout = 5000; // 5 seconds

            // read the privateKey
            PrivateKeyFile privateKey = null;
            try
            {
                // The key is PEM text in the file ds_key beside the program, so none is built into
                // it. A missing or unreadable key is logged, and the method returns FAILED without
                // opening an SSH connection.
                privateKey = new
                    PrivateKeyFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ds_key"));
            }
            catch (Exception e)
            {
                logger.Error("Error creating privateKey: {0}", e.Message);
                ret = ThriftDataServer.RESULT.FAILED;
            }
            // Both conditions guard the SSH work: a key load that threw leaves ret at FAILED and
            // privateKey null.
            if ((ret == ThriftDataServer.RESULT.OK) && (privateKey != null))
            {
                PrivateKeyFile[] privateKeys = { privateKey };
                // Public-key authentication is the only method offered to the server.
                List<AuthenticationMethod> methods = new List<AuthenticationMethod>(new AuthenticationMethod[]{		
                         // Try to authenticate with the private key
					    new PrivateKeyAuthenticationMethod(userName, privateKeys)
				    });
                // The client is only constructed here. Connect runs inside the try block, so a
                // refused connection or rejected key becomes FAILED.
                SshClient client = new SshClient(new ConnectionInfo(host, port, userName, methods.ToArray()));
                try
                {
                    client.Connect();

                    SshCommand command = client.CreateCommand("cp /home/gartenia/measurements/updates/wivi.sh /home/gartenia/bin/");
                    IAsyncResult asyncResult = command.BeginExecute();
                    // On timeout the exit status is not examined, because the next check requires
                    // ret to still be OK.
                    if (!asyncResult.AsyncWaitHandle.WaitOne(timeout))
                    {
                        ret = ThriftDataServer.RESULT.FAILED;
                        logger.Error("CP command time out");
                    }
                    if ((ret == ThriftDataServer.RESULT.OK) && (command.ExitStatus != 0))
                    {
                        ret = ThriftDataServer.RESULT.FAILED;
                        logger.Error("CP command result: {0}:{1}", command.ExitStatus, command.Result);
                    }

                    // chmod runs only after the copy has succeeded, so it never acts on a copy
                    // that failed.
                    if (ret == ThriftDataServer.RESULT.OK)
                    {
                        command = client.CreateCommand("chmod 755 /home/gartenia/bin/*");
                        asyncResult = command.BeginExecute();
                        if (!asyncResult.AsyncWaitHandle.WaitOne(timeout))
                        {
                            ret = ThriftDataServer.RESULT.FAILED;
                            logger.Error("CHMOD command time out");
                        }
                        if ((ret == ThriftDataServer.RESULT.OK) && (command.ExitStatus != 0))
                        {
                            ret = ThriftDataServer.RESULT.FAILED;
                            logger.Error("CHMOD command result: {0}:{1}", command.ExitStatus, command.Result);
                        }
                    }

                    // Disconnect is reached only when no exception occurred; the catch block
                    // returns without it.
                    client.Disconnect();
                }
                catch (Exception)
                {
                    // Any exception from connecting or running the commands becomes FAILED; no
                    // detail is logged.
                    ret = ThriftDataServer.RESULT.FAILED;
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds a 'p' packet with the manifest magic and version and writes it as one frame. The
        /// unit's reply comes back through the receive loop and ProcessMessageP. The stream is
        /// taken by ref but never reassigned.
        /// </summary>
        private void SendPassword(ref NetworkStream stream, string password)
        {
            // Pauses 5 ms after the connect before anything is written.
            Thread.Sleep(5);
            //
            //  send password packet
            //
            TTcpPackPasswordInfo pInfo = new TTcpPackPasswordInfo();

            pInfo.Magic = ManifestMagic;
            pInfo.Version = ManifestVersion;
            pInfo.Command = 'p';
            pInfo.Password = password;
            // If the stream cannot be written, nothing is sent. GetDevices still enters its
            // receive loop afterwards.
            if (stream.CanWrite)
            {
                // get the structure size
                int iSize = Marshal.SizeOf(pInfo);
                // allocate / define buffers
                byte[] read_Payload = new byte[iSize];
                // Marshalling through an unmanaged block turns the struct, with its fixed-width
                // strings, into the exact wire bytes; the block is freed right after the copy.
                IntPtr structPtr = Marshal.AllocHGlobal(iSize);

                // copy structure to allocated memory
                Marshal.StructureToPtr(pInfo, structPtr, true);
                // copy from allocated memory to memory buffer
                Marshal.Copy(structPtr, read_Payload, 0, iSize);
                // free the allocated memory
                Marshal.FreeHGlobal(structPtr);

                // construct the total packet length
                int Packetlen = iSize + 4;
                // For the 23-byte password payload, the frame is 27 bytes: start at 0, length at
                // 1, payload at 2 to 24, checksum at 25 and end byte at 26.
                var read_Packet = new byte[Packetlen];

                // put the packet together:
                read_Packet[0] = 2;					// Start of Packet
                // The cast keeps the low 8 bits, which is exact here because the payload is only
                // 23 bytes.
                read_Packet[1] = (byte)(iSize);         // Length of Payload
                read_Payload.CopyTo(read_Packet, 2); // Assign Payload
                // Checksum is called with offset 1 and count iSize + 1, which spans the length
                // byte and the whole payload; for the password packet that count is 24.
                read_Packet[Packetlen - 2] = DataServerManager.Utils.Checksum(read_Packet, 1, (byte)(read_Packet[1] + 1)); // calculate CRC (including packet Length)
                read_Packet[Packetlen - 1] = 3;					// End of Packet

                // send on the interface
                stream.Write(read_Packet, 0, Packetlen);
            }
            else
                logger.Error("Can't write");
        }

        /// <summary>
        /// Connects to Settings.IP and Settings.CfgPort, sends one 'C' packet holding Command, and
        /// reads reply frames until the peer closes. The return rules and the retry counter work as
        /// in GetDevices. No password is sent on this port.
        /// </summary>
        private bool SendCommand(DataSecureSettings Settings, String Command)
        {
            bool ok = true;
            try
            {
                int ReceiveErrorCounter = 0;
                LocalIPAddresses = GetLocalIPAddresses();
                using (TcpClient Client = new TcpClient())
                {
                    // Uses CfgPort, not the Port used by GetDevices.
                    IAsyncResult ar = Client.BeginConnect(Settings.IP, Settings.CfgPort, null, null);
                    System.Threading.WaitHandle wh = ar.AsyncWaitHandle;
                    wh.WaitOne(2000);
                    // check if connection is made or not
                    Client.EndConnect(ar);

                    if (Client.Connected)
                    {
                        // Connected. Reset retries counter
                        RetryConnectCounter = 0;
                        // Get the Stream
                        NetworkStream stream = Client.GetStream();

                        // Calls the overload that takes a stream; the command is written before
                        // any reply is awaited.
                        SendCommand(ref stream, Command);

                        // Same frame state machine as in GetDevices, but complete payloads go to
                        // ProcessCommandPayload, and no device or info data is filled.
                        PacketPart state = PacketPart.start;
                        Int32 length = 0;
                        Int32 cnt = 0;
                        byte[] buffer = new byte[1];
                        bool broken = false;
                        do
                        {
                            // Process an incoming packet
                            if (stream.DataAvailable)
                                switch (state)
                                {
                                    case PacketPart.start:
                                        switch (stream.ReadByte())
                                        {
                                            case 2:
                                                state = PacketPart.length;
                                                break;
                                        }
                                        break;

                                    case PacketPart.length:
                                        length = stream.ReadByte();
                                        buffer = new byte[length];
                                        state = PacketPart.payload;
                                        break;

                                    case PacketPart.payload:
                                        cnt += stream.Read(buffer, cnt, (length - cnt));
                                        if (cnt == length)
                                        {
                                            // Each complete reply is checked against ConfMagic and
                                            // ConfVersion; the returned close flag does not alter
                                            // the loop.
                                            ProcessCommandPayload(ref buffer);
                                            cnt = 0;
                                            state = PacketPart.crc;
                                        }
                                        break;

                                    case PacketPart.crc:
                                        stream.ReadByte();

                                        state = PacketPart.end;
                                        break;

                                    case PacketPart.end:
                                        if (stream.ReadByte() != 3)
                                            logger.Error("Postamble not found");

                                        state = PacketPart.start;
                                        break;

                                    default:
                                        logger.Error("Unknown state {0}", state);
                                        continue;
                                }
                            else
                            {
                                Thread.Sleep(200);
                                // As in GetDevices, the peer closing the connection ends the
                                // session with true, while five idle polls in total end it with
                                // false.
                                if ((Client.GetState() == System.Net.NetworkInformation.TcpState.CloseWait) && (!stream.DataAvailable))
                                {
                                    broken = true;
                                    ok = true;
                                }
                                else
                                {
                                    ReceiveErrorCounter++;
                                    if (ReceiveErrorCounter == 5)
                                    {
                                        logger.Warn("Not receiving data from {0}", Settings.SerialNumber);
                                        broken = true;
                                        ok = false;
                                    }
                                }
                            }
                        } while (!broken);
                        if (stream != null)
                        {
                            stream.Dispose();
                        }
                    }
                    else
                    {
                        // This failure also raises the counter that GetDevices uses, because the
                        // two sessions share it.
                        RetryConnectCounter++;
                        logger.Error("Failed to connect to {0} ({1}/{2})",
                            Settings.SerialNumber,
                            RetryConnectCounter,
                            RetryConnectCounterMax);
                        // As in GetDevices, only the attempt that reaches the limit returns true.
                        if (RetryConnectCounter == RetryConnectCounterMax)
                        {
                            ok = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
				// Any exception, including a negative length from ReadByte at end of stream,
				// returns false.
				logger.Fatal(e, "Exception in SendCommand");
                ok = false;
            }
            return ok;
        }

        /// <summary>
        /// Frames Command as a 57-byte 'C' payload with ConfMagic and ConfVersion and writes it in
        /// a single write. Nothing is sent if the stream is not writable.
        /// </summary>
        private void SendCommand(ref NetworkStream stream, string command)
        {
            //
            // send command packet
            //
            TTcpPackCommand pCommand = new TTcpPackCommand();

            pCommand.Magic = ConfMagic;
            pCommand.Version = ConfVersion;
            pCommand.Command = 'C';
            pCommand.CommandText = command;
            if (stream.CanWrite)
            {
                // get the structure size
                int iSize = Marshal.SizeOf(pCommand);
                // allocate / define buffers
                byte[] read_Payload = new byte[iSize];
                IntPtr structPtr = Marshal.AllocHGlobal(iSize);

                // copy structure to allocated memory
                Marshal.StructureToPtr(pCommand, structPtr, true);
                // copy from allocated memory to memory buffer
                Marshal.Copy(structPtr, read_Payload, 0, iSize);
                // free the allocated memory
                Marshal.FreeHGlobal(structPtr);

                // construct the total packet length
                int Packetlen = iSize + 4;
                // 57 payload bytes plus the four framing bytes give a 61-byte frame, with the
                // checksum at index 59 and byte 3 at index 60.
                var read_Packet = new byte[Packetlen];

                // put the packet together:
                read_Packet[0] = 2;					// Start of Packet
                read_Packet[1] = (byte)(iSize);         // Length of Payload
                read_Payload.CopyTo(read_Packet, 2); // Assign Payload
                // The checksum count here is 58: the length byte plus the 57 payload bytes.
                read_Packet[Packetlen - 2] = DataServerManager.Utils.Checksum(read_Packet, 1, (byte)(read_Packet[1] + 1)); // calculate CRC (including packet Length)
                read_Packet[Packetlen - 1] = 3;					// End of Packet

                // send on the interface
                stream.Write(read_Packet, 0, Packetlen);
            }
            else
                logger.Error("Can't write");
        }

        /// <summary>
        /// Sends the time as an "rtc time set" command on the command port. The resulting text is
        /// 32 characters, within the 50-character limit of the command field.
        /// </summary>
        public bool SetDateTime(DataSecureSettings Settings, DateTime dateTime)
        {
            // The value is formatted as given, with no time-zone conversion. In a custom format
            // string, ':' is replaced by the current culture's time separator.
            return SendCommand(Settings, "rtc time set " + dateTime.ToString("yyyy-MM-dd HH:mm:ss"));
        }
        /// <summary>
        /// Sends the text "restart" on the command port and returns SendCommand's result.
        /// </summary>
        public bool Restart(DataSecureSettings Settings)
        {
            return SendCommand(Settings, "restart");
        }

        /// <summary>
        /// Reads the common header of a complete payload and routes it by command letter: 'P', 'W',
        /// 'S' or 'I'. Payloads with another magic or version are logged and dropped. Only 'I'
        /// changes devices; 'W' and 'S' fill info.
        /// </summary>
        private void ProcessPayload(ref byte[] payload, ref Dictionary<string, ThriftDataServer.DataSecureDeviceSettings> devices, ref DataSecureInfo DataSecureInfo, DataSecureSettings Settings)
        {
            // Only the first bytes are read for the header, and the full payload is passed on to
            // the handler.
            TUdpPackHeader udpPackHeader = ByteArrayToStructure<TUdpPackHeader>(payload);

            // Both values must match; a payload with the right magic but another version is
            // rejected as a mismatch.
            if ((udpPackHeader.Magic == ManifestMagic) && (udpPackHeader.Version == ManifestVersion))
            {
                switch (udpPackHeader.Command)
                {
                    case 'P': // Password
                        ProcessMessageP(ref payload);
                        break;
                    case 'W': // Wivi
                        ProcessMessageW(ref payload, ref DataSecureInfo);
                        break;
                    case 'S': // Wivi Stats
                        ProcessMessageS(ref payload, ref DataSecureInfo, Settings.SerialNumber);
                        break;
                    case 'I': // Device
                        ProcessMessageI(ref payload, ref devices, Settings);
                        break;
                    // An unknown letter is logged and dropped, and the session keeps reading
                    // further frames.
                    default:
                        logger.Warn("Unknown udpPackHeader.Command: {0}", udpPackHeader.Command);
                        break;
                }
            }
            else
            {
                logger.Error("Magic and or version mismatch: {0} - {1}", udpPackHeader.Magic, udpPackHeader.Version);
            }
        }

        /// <summary>
        /// Returns true only for an 'r' reply with the command magic and version. 'R', unknown
        /// letters and mismatched headers return false.
        /// </summary>
        private bool ProcessCommandPayload(ref byte[] payload)
        {
            bool close = false;
            TUdpPackHeader udpPackHeader = ByteArrayToStructure<TUdpPackHeader>(payload);

            if ((udpPackHeader.Magic == ConfMagic) && (udpPackHeader.Version == ConfVersion))
            {
                switch (udpPackHeader.Command)
                {
                    case 'R':
                        close = false;
                        break;
                    case 'r':
                        close = true;
                        break;
                    default:
                        logger.Warn("Unknown udpPackHeader.Command: {0}", udpPackHeader.Command);
                        break;
                }
            }
            else
            {
                logger.Error("Magic and or version mismatch: {0} - {1}", udpPackHeader.Magic, udpPackHeader.Version);
            }
            return close;
        }

        /// <summary>
        /// Decodes a password reply into a TTcpPackPasswordResponse. The copy is limited to the
        /// smaller of the payload length and the 7-byte struct size, so a longer payload cannot
        /// overrun the unmanaged block.
        /// </summary>
        private void ProcessMessageP(ref byte[] buffer)
        {
            TTcpPackPasswordResponse packetData = new TTcpPackPasswordResponse();
            int Size = Marshal.SizeOf(packetData);
            IntPtr structPtr = Marshal.AllocHGlobal(Size);
            Marshal.Copy(buffer, 0, structPtr, Math.Min(buffer.Length, Size));
            packetData = (TTcpPackPasswordResponse)Marshal.PtrToStructure(structPtr, packetData.GetType());
            Marshal.FreeHGlobal(structPtr);
        }

        /// <summary>
        /// Packed size is 75 bytes: a 6-byte header, a 17-byte time string, six 4-byte counters,
        /// three 8-byte sizes and a 4-byte log-file count.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct TTcpPackWiviStats
        {
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 Magic;
            [MarshalAs(UnmanagedType.U1)]
            public byte Version;
            [MarshalAs(UnmanagedType.U1)]
            public Char Command; // 'S' for statistics
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
            public string DateTime;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 Uptime;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 LoadAverage_1min;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 LoadAverage_5min;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 LoadAverage_15min;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 MemoryTotal;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 MemoryAvailable;
            [MarshalAs(UnmanagedType.U8)]
            public UInt64 StorageTotal;
            [MarshalAs(UnmanagedType.U8)]
            public UInt64 StorageAvailable;
            [MarshalAs(UnmanagedType.U8)]
            public UInt64 SDCardCapacity;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 LogfileCount;
        }

        /// <summary>
        /// Decodes a statistics payload and copies every field into info, converting the unsigned
        /// wire values to the signed types of DataSecureInfo.
        /// </summary>
        private void ProcessMessageS(ref byte[] buffer, ref DataSecureInfo DataSecureInfo, string sn)
        {
            TTcpPackWiviStats packetData = new TTcpPackWiviStats();
            int Size = Marshal.SizeOf(packetData);
            IntPtr structPtr = Marshal.AllocHGlobal(Size);
            Marshal.Copy(buffer, 0, structPtr, Math.Min(buffer.Length, Size));
            packetData = (TTcpPackWiviStats)Marshal.PtrToStructure(structPtr, packetData.GetType());
            Marshal.FreeHGlobal(structPtr);

            // The time arrives as text of at most 16 characters and is stored unchanged.
            DataSecureInfo.DateTime = packetData.DateTime;
            DataSecureInfo.Uptime = (Int32)packetData.Uptime;
            DataSecureInfo.LoadAverage_1min = (Int32)packetData.LoadAverage_1min;
            DataSecureInfo.LoadAverage_5min = (Int32)packetData.LoadAverage_5min;
            DataSecureInfo.LoadAverage_15min = (Int32)packetData.LoadAverage_15min;
            DataSecureInfo.MemoryTotal = (Int32)packetData.MemoryTotal;
            DataSecureInfo.MemoryAvailable = (Int32)packetData.MemoryAvailable;
            DataSecureInfo.StorageTotal = (Int64)packetData.StorageTotal;
            DataSecureInfo.StorageAvailable = (Int64)packetData.StorageAvailable;
            DataSecureInfo.SDCardCapacity = (Int64)packetData.SDCardCapacity;
            DataSecureInfo.LogfileCount = (Int32)packetData.LogfileCount;
        }

        /// <summary>
        /// Turns one manifest entry into device settings. Connection details and FTP credentials
        /// come from the unit's settings; port, rack, slot, serial numbers and driver come from the
        /// entry. The entry is kept only if its client address is empty or local, and a serial
        /// number already present is logged and the first entry is kept.
        /// </summary>
        private void ProcessMessageI(ref byte[] buffer, ref Dictionary<string, ThriftDataServer.DataSecureDeviceSettings> devices, DataSecureSettings settings)
        {
            TTcpPackManifestEntry packetData = new TTcpPackManifestEntry();
            int Size = Marshal.SizeOf(packetData);
            IntPtr structPtr = Marshal.AllocHGlobal(Size);
            Marshal.Copy(buffer, 0, structPtr, Math.Min(buffer.Length, Size));
            packetData = (TTcpPackManifestEntry)Marshal.PtrToStructure(structPtr, packetData.GetType());
            Marshal.FreeHGlobal(structPtr);

            // Empty slot and id strings become 0, and other text goes through int.Parse, which
            // throws on non-digits. The instrument serial number loses its first two characters
            // ("XY1234" becomes "1234"). The PIP serial number is shortened the same way only if
            // it is longer than 2 characters, and otherwise becomes empty.
            ThriftDataServer.DataSecureDeviceSettings dataSecureDeviceSettings = new ThriftDataServer.DataSecureDeviceSettings
                                                                        {
                                                                            IP = settings.IP,
                                                                            Port = packetData.port_base,
                                                                            Password = settings.Password,
                                                                            FtpUser = settings.FtpUser,
                                                                            FtpPassword = settings.FtpPassword,
                                                                            FtpPort = settings.FtpPort,
                                                                            SlotId = (packetData.slot.Length > 0 ? int.Parse(packetData.slot) : 0),
                                                                            RackId = packetData.id.Length > 0 ? int.Parse(packetData.id) : 0,
                                                                            SerialNumber = packetData.instr_serial_nr.Substring(2),
                                                                            SerialNumberPIP = packetData.pip_serial_nr.Length > 2 ? packetData.pip_serial_nr.Substring(2) : "",
                                                                            DataSecureSerialNumber = settings.SerialNumber,
                                                                        };
            // Bits are tested in the order 0x01, 0x02, 0x04, so options 0x06 selects the LibUsb
            // driver. With none of the three bits set, DriverType keeps its default and only an
            // error is logged.
            if ((0x01U & packetData.options) == 0x01U)
                dataSecureDeviceSettings.DriverType = TDeviceDriver.Ddr_Ftdi;
            else if ((0x02U & packetData.options) == 0x02U)
                dataSecureDeviceSettings.DriverType = TDeviceDriver.Ddr_LibUsb;
            else if ((0x04U & packetData.options) == 0x04U)
                dataSecureDeviceSettings.DriverType = TDeviceDriver.Ddr_Atmel;
            else
                logger.Error("Device driver type not set");

            // filter
            if ((packetData.client_ip == "") || LocalIPAddresses.Contains(packetData.client_ip))
            {
                // skip if already added
                if (!devices.ContainsKey(dataSecureDeviceSettings.SerialNumber))
                    devices.Add(dataSecureDeviceSettings.SerialNumber, dataSecureDeviceSettings);
                else
                    logger.Error("Already added {0} ({1}-{2})", dataSecureDeviceSettings.SerialNumber, dataSecureDeviceSettings.RackId, dataSecureDeviceSettings.SlotId);
            }
        }

        /// <summary>
        /// Decodes a 'W' payload through the same bounded copy and marshalling as the other
        /// handlers. It copies model, hardware version, options, application, bootloader and kernel
        /// versions and boot device into info.
        /// </summary>
        private void ProcessMessageW(ref byte[] buffer, ref DataSecureInfo DataSecureInfo)
        {
            TTcpPackWiviInfo packetData = new TTcpPackWiviInfo();
            int Size = Marshal.SizeOf(packetData);
            IntPtr structPtr = Marshal.AllocHGlobal(Size);
            Marshal.Copy(buffer, 0, structPtr, Math.Min(buffer.Length, Size));
            packetData = (TTcpPackWiviInfo)Marshal.PtrToStructure(structPtr, packetData.GetType());
            Marshal.FreeHGlobal(structPtr);
            DataSecureInfo.Model = packetData.model;
            DataSecureInfo.VersionHw = packetData.hw_version;
            DataSecureInfo.Options = (Int32)packetData.options;
            DataSecureInfo.VersionHw = packetData.hw_version;
            DataSecureInfo.VersionApp = packetData.app_version;
            DataSecureInfo.VersionUBoot = packetData.uboot_version;
            DataSecureInfo.VersionKernel = packetData.kernel_version;
            DataSecureInfo.BootDevice = packetData.boot_device;
        }

        /// <summary>
        /// Packed size is 251 bytes, close to the 255 that the one-byte frame length allows.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct TTcpPackWiviInfo
        {
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 Magic;
            [MarshalAs(UnmanagedType.U1)]
            public byte Version;
            [MarshalAs(UnmanagedType.U1)]
            public Char Command; // 'W' for Wivi
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
            public string model;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
            public string wivi_serial_nr;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
            public string name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
            public string id;
            /// <summary>
            /// Stored in info as Int32 by ProcessMessageW.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 options;
            /// <summary>
            /// Sized HWVERSION_LEN_MAX + 1, so at most 8 characters are read.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string hw_version;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
            public string app_version;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
            public string uboot_version;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
            public string kernel_version;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
            public string boot_device;

        }
    }
}
