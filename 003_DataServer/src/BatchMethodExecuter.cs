/*
 * Decodes a Thrift-encoded batch method from a packet and runs its lines one at a time against a
 * device. Line types include defining and running measurement methods, nested counted loops,
 * editing or loading method parameters, and direct commands such as waits, outputs and pauses that
 * depend on inputs. BatchMethodExecuter owns the cursor state (CurrentLine, CurrentLoop, Loops):
 * ExecuteLine advances it and LoopEnd lines rewind it, while Run repeats ExecuteLine until the
 * cursor reaches -1 or the abort code reaches BatchAfterMeasurement. DefineMethod leaves the built
 * MT and M packets in fields for a later ExecuteMethod line to send, so a define, load or edit
 * line must come before it. Low-level helpers pack a command byte and its operands into fixed-size
 * packets and, for queries, wait on the device's QueryState.
 */
using Shared;
using System;
using System.IO;
using System.Linq;
using Thrift.Transport;
using Thrift.Protocol;
using NLog;
using System.Collections.Generic;
using System.Threading;
using ThriftDataServer;
using ThriftDataServerManager;
using DataServer.Device;
using System.Diagnostics;

namespace DataServer {

    /// <summary>
    /// One open loop frame: the Loop line's properties, its cycle count, the line index to jump
    /// back to and the 1-based number of the current pass.
    /// </summary>
    internal class BatchLoop {
        internal Dictionary<string, string> Properties { get; set; }
        internal int LoopCycles { get; set; }
        internal int FirstLine { get; set; }
        internal int Index { get; set; }

        /// <summary>
        /// A missing key gives false; a present value other than "true" or "false" (in any case)
        /// makes bool.Parse throw, unlike the executer's GetBoolValue, which catches the error and
        /// logs it.
        /// </summary>
        internal bool GetBoolProperty(string key) {
            bool result = false;
            if (Properties.ContainsKey(key)) {
                result = bool.Parse(Properties[key]);
                }
            return result;
            }

        /// <summary>
        /// A missing key gives 0; non-numeric text makes int.Parse throw.
        /// </summary>
        internal int GetIntProperty(string key) {
            int result = 0;
            if (Properties.ContainsKey(key)) {
                result = int.Parse(Properties[key]);
                }
            return result;
            }

        /// <summary>
        /// A missing key gives the empty string, which LoopStart treats as meaning no mux sequence.
        /// </summary>
        internal string GetStrProperty(string key) {
            string result = string.Empty;
            if (Properties.ContainsKey(key)) {
                result = Properties[key];
                }
            return result;
            }
        }

    internal class BatchMethodExecuter {

        #region FIELDS
        /// <summary>
        /// Filled by the constructor from the incoming packet; its Lines and Properties drive Run.
        /// </summary>
        private readonly BatchMethod BatchMethod;
        /// <summary>
        /// A stack of nested loops. CurrentLoop is the index of the innermost frame and is -1 when
        /// no loop is open.
        /// </summary>
        private List<BatchLoop> Loops;
        /// <summary>
        /// Index of the next line to run. ExecuteLine sets it to -1 after the last line.
        /// </summary>
        private int CurrentLine;
        private int CurrentLoop;
        /// <summary>
        /// Number of Scheduler events so far, used to place each event at a multiple of the repeat
        /// time after BatchStartTimeUtc.
        /// </summary>
        private int BatchEventCount;
        private DateTime BatchStartTimeUtc;
        private readonly DeviceBase Device;
        /// <summary>
        /// MT holds the serialized method and M holds its converted form; both persist across
        /// lines, so ExecuteMethod sends whatever was defined last.
        /// </summary>
        private Packet MT;
        private Packet M;
        /// <summary>
        /// Built once here and sent each time the device has answered an M packet.
        /// </summary>
        private readonly Packet StartPacket;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region METHODS

        /// <summary>
        /// Reads bm.Data into BatchMethod with the Thrift binary protocol, then stores both the raw
        /// packet and the parsed method in IDF storage. Exceptions are only logged: a failed read
        /// skips both storage calls and leaves BatchMethod as far as it was filled.
        /// </summary>
        internal BatchMethodExecuter(ref Packet bm, DeviceBase deviceBase) {
            Device = deviceBase;
            BatchMethod = new BatchMethod();
            StartPacket = new Packet() {
                Id = (int)PacketID.START_RUN0,
                Data = new byte[2]
                };
            try {
                // The same MemoryStream serves as the transport's input and output; only reading
                // happens here.
                using (var memory = new MemoryStream(bm.Data, 0, bm.Data.Length))
                using (var transport = new TStreamTransport(memory, memory))
                using (var protocol = new TBinaryProtocol(transport)) {
                    transport.Open();
                    BatchMethod.Read(protocol);
                    transport.Close();
                    }
                Device.StorageIDF.IDFStoreBatchPacket(bm);
                Device.StorageIDF.IDFStoreBatchMethod(BatchMethod);
                }
            catch (Exception ex) {
                logger.Error(ex, "Exception at BatchMethodExecuter:");
                }
            }

        internal void SendStartPacket() {
            Device.WritePacket(StartPacket);
            }

        internal void Run() {
            // Lines run only when there is at least one line and a "Version" property; otherwise
            // only batch storage is closed. A missing ChronoSequencing key is logged and gives
            // false.
            if (BatchMethod.Lines.Count > 0 && BatchMethod.Properties.ContainsKey("Version")) {
                Dictionary<string, string> Properties = BatchMethod.Properties;
                Device.Processor.Config.ChronoSequencing = GetBoolValue(ref Properties,"ChronoSequencing");
                Device.BatchAbortCode = BatchAbortCode.None;
                // The cursor, loop stack and scheduler count are reset so that each Run starts
                // from the first line.
                CurrentLine = 0;
                CurrentLoop = -1;
                Loops = new List<BatchLoop>();
                BatchEventCount = 0;
                BatchStartTimeUtc = DateTime.UtcNow;
                Device.Processor.Config.CurrentMuxChannel = 0;
                Device.Processor.Config.SequenceStarttime = BatchStartTimeUtc;
                // Idle samples are off for the whole batch and are turned back on at the end only
                // if the device is still connected.
                Device.SetIdleSamples(false);
                // Lower abort codes such as Line don't end the batch; ExecuteLine clears the Line
                // code at the next line. The loop pauses 5 ms between lines.
                while (ExecuteLine() > 0 && Device.BatchAbortCode < BatchAbortCode.BatchAfterMeasurement)
                    Thread.Sleep(5);
                Device.Processor.Config.ChronoSequencing = false;
                if (Device.Status.Connection == ConnectionStatus.CONNECTED) {
                    Device.SetIdleSamples(true);
                    }
                }
            // Runs whether or not any line was executed.
            CloseBatchStorage();

            }

        private void CloseBatchStorage() {
            // The EOB packet carries the storage file name in ASCII and is built before
            // BatchStorage is set to null. It is then queued and stored, and each step is skipped
            // when its target is null.
            Packet bsClosedPacket = new Packet {
                Id = (int)PacketID.EOB,
                Data = System.Text.Encoding.ASCII.GetBytes(Device.Processor.BatchStorage.Filename),
                };
            Device.Processor.BatchStorage.CloseReader();
            Device.Processor.BatchStorage.CloseWriter();
            Device.Processor.BatchStorage = null;
            Device.readThread?.packetBuffer.Enqueue(bsClosedPacket);
            Device.StorageIDF?.IDFStoreBatchPacket(bsClosedPacket);
            }

        private void UpdateProgress(BatchLineAction action) {
            string loopNumbers = "";
            List<BatchLoopProgress> batchLoops = new List<BatchLoopProgress>();
            // Walks only the open frames, from the outermost to the innermost.
            for (int loopIndex = 0; loopIndex < CurrentLoop + 1; loopIndex++) {
                loopNumbers += " [" + Loops[loopIndex].Index + " of " + Loops[loopIndex].LoopCycles + "]";
                BatchLoopProgress loop = new BatchLoopProgress() {
                     Index=Loops[loopIndex].Index,
                     LoopCycles=Loops[loopIndex].LoopCycles
                    };
                batchLoops.Add(loop);
                }
            // Local time is used for display, while the scheduling code works in UTC.
            DateTime dt = DateTime.Now;
            BatchProgress progress = new BatchProgress() {
                LineNumber = CurrentLine,
                Action = action,
                DateTime = dt.ToString("yyyy-MM-dd HH:mm:ss"),
                Loop = batchLoops
                };
            string logString = string.Format("{0} Line {1}{2} = {3}", dt.ToString(), progress.LineNumber, loopNumbers, progress.Action);
            logger.Info(logString);
            Device.StorageIDF.IDFStoreBatchProgress(logString);
            Packet packet = new Packet {
                Id = 16976,
                };
            // If serialization fails, the error is logged and the progress packet is neither
            // queued nor stored; the text line has already been logged and stored.
            try {
                using (var memory = new MemoryStream())
                using (var transport = new TStreamTransport(memory, memory))
                using (var protocol = new TBinaryProtocol(transport)) {
                    progress.Write(protocol);
                    packet.Data = memory.ToArray();
                    Device.readThread.packetBuffer.Enqueue(packet);
                    Device.StorageIDF.IDFStoreBatchPacket(packet);
                    }
                }
            catch (Exception ex) {
                logger.Error(ex,"Failed to create BP packet");
                }
            }

        /// <summary>
        /// Takes the current line, advances the cursor and reports progress even for inactive
        /// lines, then dispatches on the action. Returns the next line index, or -1 once the cursor
        /// has passed the last line.
        /// </summary>
        private int ExecuteLine() {
            BatchLine line = BatchMethod.Lines[CurrentLine];
            CurrentLine++;
            UpdateProgress(line.Action);
            // A Line abort ends the waits of the line that was running, because they only continue
            // while the code is None. Clearing it here lets the following line run normally.
            if (Device.BatchAbortCode == BatchAbortCode.Line)
                Device.BatchAbortCode = BatchAbortCode.None;
            if (line.LineActive) {
                switch (line.Action) {
                    case BatchLineAction.Empty:
                        break;
                    case BatchLineAction.DefineMethod:
                        DefineMethod(line.Properties);
                        break;
                    case BatchLineAction.ExecuteMethod:
                        ExecuteMethod(line.Properties);
                        break;
                    case BatchLineAction.Loop:
                        // AddLoop records FirstLine as the already-advanced cursor, which is the
                        // line after the Loop line, so a repeat never runs the Loop line again or
                        // pushes a second frame.
                        AddLoop(line.Properties);
                        LoopStart();
                        break;
                    case BatchLineAction.LoopEnd:
                        // Needs an open frame from an earlier Loop line. With LoopCycles 3, Index
                        // goes 1, 2, 3; at the third LoopEnd it becomes 4, the frame is popped and
                        // execution continues past LoopEnd. Otherwise LoopStart reapplies the
                        // channel settings for the new Index and the cursor jumps back.
                        Loops[CurrentLoop].Index++;
                        if (Loops[CurrentLoop].Index > Loops[CurrentLoop].LoopCycles)
                            RemoveLoop();
                        else {
                            LoopStart();
                            CurrentLine = Loops[CurrentLoop].FirstLine;
                            }
                        break;
                    case BatchLineAction.DirectCommand:
                        DirectCommand(line.Properties);
                        break;
                    case BatchLineAction.EditMethod:
                        EditMethod(line.Properties);
                        break;
                    case BatchLineAction.LoadMethod:
                        LoadMethod(line.Properties);
                        break;
                    default:
                        logger.Error("This action is unknown");
                        break;
                    }
                }
            // Passing the end maps to -1 so Run stops. A LoopEnd on the last line that jumps back
            // has already reset CurrentLine, so it doesn't trigger this.
            if (CurrentLine == BatchMethod.Lines.Count)
                CurrentLine = -1;
            return CurrentLine;
            }

        /// <summary>
        /// Copies the line's properties into a new parameter dictionary, adds _BoostType and calls
        /// ProcessMethod. It then serializes the method as MT and converts it to M. Copying first
        /// means the caller's dictionary, including the live one EditMethod passes in, is never
        /// modified here.
        /// </summary>
        private void DefineMethod(Dictionary<string, string> properties) {
            Device.Processor.Config.Method.Parameters = new Dictionary<string, string>(properties);
            // "D" writes the enum's integer value as plain decimal text.
            Device.Processor.Config.Method.Parameters["_BoostType"] = ((int)Device.Processor.Config.BoostTypeActual).ToString("D");
            Device.Processor.Config.ProcessMethod();
            MT = new Packet() {
                Id = (int)PacketID.RMETHOD
                };
            // If serialization fails, the error is logged and MT keeps no Data. ConvertMT2M still
            // runs, and ExecuteMethod skips the line when the resulting M is null or has Id 0.
            try {
                using (var memory = new MemoryStream())
                using (var transport = new TStreamTransport(memory, memory))
                using (var protocol = new TBinaryProtocol(transport)) {
                    Device.Processor.Config.Method.Write(protocol);
                    MT.Data = memory.ToArray();
                    }
                }
            catch (Exception ex) {
                logger.Error(ex, "Failed to create MT packet");
                }
            M = Device.ConvertMT2M(ref MT);
            // Also store the last method
            Device.StorageIDF.IDFStoreBatchCom(M);
            }

        /// <summary>
        /// Sends ClearGraph first if the line asks for it, then runs a handshake: write MT; if that
        /// succeeds, write M and wait for the M response, then send the start packet. It then polls
        /// Measuring every 500 ms until the measurement ends, so this thread is blocked for the
        /// whole measurement.
        /// </summary>
        private void ExecuteMethod(Dictionary<string, string> properties) {
            if (GetBoolValue(ref properties, "ClearGraph"))
                SendBatchCommand(BatchCommand.ClearGraph);
            if (M == null || M.Id==0) { // Failed to create M packet, wait a moment and skip this line
                Thread.Sleep(500);
                return;
                }
            if (Device.WritePacket(MT)==RESULT.OK) {
                // The flag is cleared before M is written so that a response left over from an
                // earlier method can't satisfy the wait.
                Device.ReceivedMresponse=false;
                Device.WritePacket(M);
                if (Device.WaitForResponse(ref Device.ReceivedMresponse) == RESULT.OK) {
                    SendStartPacket();
                    while (Device.Status.Measuring)
                        Thread.Sleep(500);
                    }
                else
                    logger.Error("  ExecuteMethod: Did not receive the M response");
                }
            }

        /// <summary>
        /// Pushes a frame at CurrentLoop + 1 with Index starting at 1. A missing or non-numeric
        /// LoopCycles makes int.Parse throw, and the exception passes out through ExecuteLine and
        /// Run.
        /// </summary>
        private void AddLoop(Dictionary<string, string> properties) {
            CurrentLoop++;
            BatchLoop loop = new BatchLoop() {
                LoopCycles = int.Parse(properties["LoopCycles"]),
                FirstLine = CurrentLine,
                Index = 1,
                Properties = properties
                };
            Loops.Add(loop);
            }

        private void RemoveLoop() {
            // Frames are always added at the end and removed from the end, so CurrentLoop stays
            // the last index.
            Loops.RemoveAt(CurrentLoop);
            CurrentLoop--;
            }

        private void LoopStart() {
            // Runs on loop entry and on each repeat. The channel is Index plus MuxIndexOffset.
            // With a MuxSequence, that value picks a 1-based, wrapping entry: for "3,5,8" with
            // Index 4 and offset 0, (4 - 1) % 3 = 0 selects channel 3.
            if (Loops[CurrentLoop].GetBoolProperty("SetMuxToIndex") == true) {
                int value = Loops[CurrentLoop].Index;
                value += Loops[CurrentLoop].GetIntProperty("MuxIndexOffset");
                string muxSequence = Loops[CurrentLoop].GetStrProperty("MuxSequence");
                if (muxSequence != string.Empty) {
                    string[] muxChannels = new string[0];
                    bool foundMuxSequence = true;
                    try {
                        muxChannels = muxSequence.Split(new char[] { ',' });
                        }
                    catch (Exception) {
                        foundMuxSequence = false;
                        }
                    if (foundMuxSequence) {
                        int index = value;
                        try {
                            // A non-integer entry, or a value below 1 (which gives a negative
                            // remainder), throws here, and the catch falls back to the unmapped
                            // value.
                            value = int.Parse(muxChannels[(value - 1) % muxChannels.Length]);
                            }
                        catch {
                            value = index;
                            }
                        }
                    }
                // In a Multiplexed WE there is no Mux, instead there is a WE32 chip
                // The Mux Sequence property is used for choosing who is connected to the WE16 input and a loop can set the WE32 to different channels
                if (Device.Processor.Config.GetUserOptions_MEA()) {
                    SetWE32channel(value); 
                } else {
                    // The channel is narrowed to short here; SetMUXchannel narrows it further to a
                    // single byte.
                    Device.Processor.Config.CurrentMuxChannel = (short)value;
                    SetMUXchannel(Device.Processor.Config.CurrentMuxChannel);
                    }
                }
            // A separate mapping from the mux one: Index plus WE32IndexOffset is sent straight to
            // the WE32 channel.
            if (Loops[CurrentLoop].GetBoolProperty("SetWE32ToIndex") == true) {
                int value = Loops[CurrentLoop].Index;
                value += Loops[CurrentLoop].GetIntProperty("WE32IndexOffset");
                GetNewWE32Index(value);
                SetWE32channel(GetNewWE32Index(value));
                }
            }

        /// <summary>
        /// Returns CurrIndex unchanged.
        /// </summary>
        private int GetNewWE32Index(int CurrIndex) {
            return CurrIndex;
            }

        /// <summary>
        /// Builds the file path by plain concatenation, so the folder must end with a separator:
        /// "Methods/" plus "CV1" gives "Methods/CV1.imf". Nothing happens if the line has no
        /// Methodfile key.
        /// </summary>
        private void LoadMethod(Dictionary<string, string> properties) {
            string methodFolder = string.Empty;
            if (BatchMethod.Properties.ContainsKey("Method folder"))
                methodFolder = BatchMethod.Properties["Method folder"];
            if (properties.ContainsKey("Methodfile")) {
                string imfFilename = methodFolder + properties["Methodfile"] + ".imf";
                try {
                    // Each line is split at '=' and only the first two pieces are kept, so a value
                    // containing '=' is cut short. A line without '=' or a repeated key throws;
                    // the catch logs it and the current method stays as it was.
                    var dict = File.ReadAllLines(imfFilename)
                       .Select(line => line.Split('='))
                       .ToDictionary(split => split[0], split => split[1]);
                    string value;
                    // The batch's own operator, project and report settings override the file's
                    // values before the method is defined.
                    if (BatchMethod.Properties.TryGetValue("_Operator", out value))
                        dict["_Operator"] = value;
                    if (BatchMethod.Properties.TryGetValue("_Project", out value))
                        dict["_Project"] = value;
                    if (BatchMethod.Properties.TryGetValue("ReportData", out value))
                        dict["Report.Process data"] = value;
                    DefineMethod(dict);
                    }
                catch (Exception ex) {
                    logger.Error(ex, "Exception while loading method file");
                    }
                }
            }

        /// <summary>
        /// Changes one existing parameter and then redefines the method. IndexFromLoop counts
        /// outward from the innermost loop (0 is the innermost) and is clamped to the outermost
        /// loop. With multiplier 0.5, IndexFromLoop 0, innermost Index 3 and ValueText "1", the
        /// value becomes 2.5. With Incremental set, that 2.5 is added to the old value, so "10"
        /// becomes "12.5".
        /// </summary>
        private void EditMethod(Dictionary<string, string> properties) {
            try {
                if (properties.TryGetValue("Parameter", out string parameter)) {
                    if (Device.Processor.Config.Method.Parameters.ContainsKey(parameter)) {
                        if (properties.TryGetValue("ValueText", out string value)) {
                            if (GetBoolValue(ref properties, "AddIndexToValue")) { // Adds value = index_multiplier * loop_index + value
                                properties.TryGetValue("AddIndexToValue.IndexMultiplier", out string indexMultiplierStr);
                                double indexMultiplier = Utils.StringToDouble(indexMultiplierStr);
                                properties.TryGetValue("AddIndexToValue.IndexFromLoop", out string indexFromLoopStr);
                                int indexFrom = int.Parse(indexFromLoopStr);
                                indexFrom = CurrentLoop - indexFrom;
                                if (indexFrom < 0)
                                    indexFrom = 0;
                                // With no loops open the index counts as 1: CurrentLoop is -1, so
                                // indexFrom clamps to 0 and the Count check picks 1.
                                int index = Loops.Count > 0 ? Loops[indexFrom].Index : 1;
                                value = Utils.DoubleToString((indexMultiplier * index) + Utils.StringToFloat(value));
                                }
                            if (GetBoolValue(ref properties, "Incremental")) {
                                double increment = Utils.StringToFloat(value);
                                double oldvalue = Utils.StringToDouble(Device.Processor.Config.Method.Parameters[parameter]);
                                Device.Processor.Config.Method.Parameters[parameter] = Utils.DoubleToString(oldvalue + increment);
                                }
                            else
                                Device.Processor.Config.Method.Parameters[parameter] = value;
                            // Passes the live Parameters dictionary; DefineMethod copies it before
                            // replacing it.
                            DefineMethod(Device.Processor.Config.Method.Parameters);
                            }
                        }
                    else
                        logger.Error("Method doesn't have {0}", parameter);
                    }
                else
                    logger.Error("Parameter missing");
                }
            catch (Exception ex) {
                logger.Error(ex,"Exception in EditMethod");
                }
            }

        /// <summary>
        /// One line can combine several actions, and they always run in this order: scheduler wait,
        /// mux/WE32, DAC, digital outputs, status value, condition wait, external program, then
        /// timed wait. Every flag absent from the line is logged as an error and treated as false.
        /// An exception at any step skips the steps after it.
        /// </summary>
        private void DirectCommand(Dictionary<string, string> properties) {
            try {
                //*************** Scheduler ****************
                if (GetBoolValue(ref properties, "Scheduler")) {
                    // With a repeat time of 60, the first event waits until 60 s after batch start
                    // and the second until 120 s, however long the lines in between took. A time
                    // already past means no wait, and any abort code other than None ends the wait
                    // early.
                    BatchEventCount++;
                    int repeatTime= GetIntValue(ref properties, "Scheduler.Repeat time");
                    DateTime time = BatchStartTimeUtc.AddSeconds(BatchEventCount * repeatTime);
                    while (DateTime.UtcNow < time && Device.BatchAbortCode == BatchAbortCode.None)
                        Thread.Sleep(100);
                    }

                //*************** MUX and WE32 ***************

                if (GetBoolValue(ref properties, "SetMuxChannel")) {
                    int val = int.Parse(properties["SetMuxChannel.channel"]);
                    if (Device.Processor.Config.GetUserOptions_MEA()) {
                        SetWE32channel(val);
                    } else {
                        Device.Processor.Config.CurrentMuxChannel = (short)val;
                        SetMUXchannel(Device.Processor.Config.CurrentMuxChannel);
                        }
                    }
                if (GetBoolValue(ref properties, "SetWE32Channel")) {
                    int val = int.Parse(properties["SetWE32Channel.channel"]);
                    SetWE32channel(val);
                    }

                //*************** DAC and DIG***************

                if (GetBoolValue(ref properties, "SetDAC")) {
                    // A "_SetDAC.DAC n" key takes precedence and is sent as a raw 16-bit word,
                    // with 0 as the second word; a failed parse sends 0. Otherwise the float from
                    // "SetDAC.DAC n" is sent as its four bytes split into two words.
                    if (properties.ContainsKey("_SetDAC.DAC 1")) {
                        ushort eval = 0;
                        ushort.TryParse(properties["_SetDAC.DAC 1"], out eval);
                        SetOutput1_((short)eval, 0);
                        }
                    else {
                        float val = Utils.StringToFloat(properties["SetDAC.DAC 1"]);
                        SetOutput1(val);
                        }
                    if (properties.ContainsKey("_SetDAC.DAC 2")) {
                        ushort eval = 0;
                        ushort.TryParse(properties["_SetDAC.DAC 2"], out eval);
                        SetOutput2_((short)eval, 0);
                        }
                    else {
                        float val = Utils.StringToFloat(properties["SetDAC.DAC 2"]);
                        SetOutput2(val);
                        }
                    }
                if (GetBoolValue(ref properties, "SetDigOut")) {
                    // All three outputs are written, so a missing sub-key turns that output off.
                    Set_digout(1, GetBoolValue(ref properties, "SetDigOut.DigOut 1"));
                    Set_digout(2, GetBoolValue(ref properties, "SetDigOut.DigOut 2"));
                    Set_digout(3, GetBoolValue(ref properties, "SetDigOut.DigOut 3"));
                    }
                if (GetBoolValue(ref properties, "SetStatusPar")) {
                    int val = GetIntValue(ref properties, "SetStatusPar.Value");
                    Device.SetStatusPar(val);
                    }

                //*************** WaitFor (measurement conditions) ***************

                bool waitDigin= GetBoolValue(ref properties, "WaitForDigin1");
                // A doWait flag starts true for a condition that wasn't requested, so it never
                // holds the loop back; for a requested one it tracks whether its timeout is still
                // ahead. Because waiting is only ever ANDed, the loop ends as soon as any
                // requested condition is met or any of their timeouts passes.
                bool doWaitDigin = !waitDigin;
                bool waitAn1 = GetBoolValue(ref properties, "WaitForAn1");
                bool doWaitAn1 = !waitAn1;
                bool waitAn2 = GetBoolValue(ref properties, "WaitForAn2");
                bool doWaitAn2 = !waitAn2;
                bool waitStatusPar = GetBoolValue(ref properties, "WaitForStatusPar");
                bool doWaitStatusPar = !waitStatusPar;
                // The poll interval is the smallest one requested: 100 ms for the digital input,
                // 10 ms for analog inputs and 200 ms for the status value.
                int sleepTime = 200;
                bool hi = true;
                DateTime timeOutDigin = DateTime.UtcNow;
                if (waitDigin) {
                    int timeOut = GetIntValue(ref properties, "WaitForDigin1.TimeOut");
                    timeOutDigin = DateTime.UtcNow.AddSeconds(timeOut);
                    sleepTime = Math.Min(sleepTime, 100);
                    hi = GetBoolValue(ref properties, "WaitForDigin1.WaitForHi");
                    }
                double valLimitAn1 = 0;
                DateTime timeOutAn1 = DateTime.UtcNow;
                if (waitAn1) {
                    int timeOut = GetIntValue(ref properties, "WaitForAn1.TimeOut");
                    timeOutAn1 = DateTime.UtcNow.AddSeconds(timeOut);
                    sleepTime = Math.Min(sleepTime, 10);
                    valLimitAn1 = Utils.StringToDouble(properties["WaitForAn1.Until An1>"]);
                    }
                double valLimitAn2 = 0;
                DateTime timeOutAn2 = DateTime.UtcNow;
                if (waitAn2) {
                    int timeOut = GetIntValue(ref properties, "WaitForAn2.TimeOut");
                    timeOutAn2 = DateTime.UtcNow.AddSeconds(timeOut);
                    sleepTime = Math.Min(sleepTime, 10);
                    valLimitAn2 = Utils.StringToDouble(properties["WaitForAn2.Until An2>"]);
                    }
                int valStatusPar = 0;
                DateTime timeOutStatusPar = DateTime.UtcNow;
                if (waitStatusPar) {
                    int timeOut = GetIntValue(ref properties, "WaitForStatusPar.TimeOut");
                    timeOutStatusPar = DateTime.UtcNow.AddSeconds(timeOut);
                    sleepTime = Math.Min(sleepTime, 200);
                    valStatusPar = GetIntValue(ref properties, "WaitForStatusPar.Value");
                    }
                bool waiting = true;
                // A timeout of 0 has already passed at the first check, so the condition is tested
                // once after a single sleep. Example: WaitForAn1 with limit 2.5 and timeout 30
                // polls every 10 ms until An1 is above 2.5 or 30 s have passed.
                if (waitDigin | waitAn1 | waitAn2 | waitStatusPar) {
                    if (waitAn1 | waitAn2) {
                        // Channel pair 1 is selected with a 100 ms pause before analog polling and
                        // set back to 0 after the loop.
                        SetChannelPair(1);
                        Thread.Sleep(100);
                        }
                    do {
                        Thread.Sleep(sleepTime);
                        if (waitDigin) {
                            doWaitDigin = DateTime.UtcNow < timeOutDigin;
                            // Waits while the input differs from the level asked for by WaitForHi.
                            waiting = waiting && (GetDigitalInput_1() != hi);
                            }
                        if (waitAn1 | waitAn2) {
                            GetAnalogInputs(out float val1, out float val2);
                            if (waitAn1) {
                                doWaitAn1 = DateTime.UtcNow < timeOutAn1;
                                waiting = waiting && val1 <= valLimitAn1;
                                }
                            if (waitAn2) {
                                doWaitAn2 = DateTime.UtcNow < timeOutAn2;
                                waiting = waiting && val2 <= valLimitAn2;
                                }
                            }
                        if (waitStatusPar) {
                            doWaitStatusPar = DateTime.UtcNow < timeOutStatusPar;
                            waiting = waiting && (Device.GetStatusPar() != valStatusPar);
                            }
                        // "timeout"
                        waiting = waiting && doWaitStatusPar;
                        waiting = waiting && doWaitDigin;
                        waiting = waiting && doWaitAn1;
                        waiting = waiting && doWaitAn2;
                        }   // =true, while status OK
                    while (waiting && Device.BatchAbortCode == BatchAbortCode.None);
                    if (waitAn1 | waitAn2) {
                        SetChannelPair(0);
                        }
                    }

                //*************** ExecuteProgram (by OS) ***************
                if (GetBoolValue(ref properties, "ExecuteProgram")) {
                    // All three keys must be present, or the lookup throws and the remaining steps
                    // of the line are skipped. The path is prefixed by plain concatenation.
                    string program = properties["ExecuteProgram.Program Name"];
                    string args = properties["ExecuteProgram.Command Line"];
                    string path = properties["ExecuteProgram.Path"];
                    bool wait = GetBoolValue(ref properties, "ExecuteProgram.WaitUntilFinished");
                    RunExtern(program, args, path, wait);
                    }

                //*************** Wait ***************

                int seconds = GetIntValue(ref properties, "Wait");
                // The three amounts add up: Wait 30 with WaitMinutes 1 waits 90 s. Idle samples
                // are on during the wait and turned off again in the finally block. The one-second
                // poll means an abort takes up to a second to take effect.
                int minutes = GetIntValue(ref properties, "WaitMinutes");
                int hours = GetIntValue(ref properties, "WaitHours");
                if (seconds != 0 || minutes != 0 || hours != 0) {
                    DateTime time = DateTime.UtcNow;
                    time = time.AddSeconds(seconds);
                    time = time.AddMinutes(minutes);
                    DateTime finalTime = time.AddHours(hours);
                    Device.SetIdleSamples(true);
                    try {
                        while (DateTime.UtcNow < finalTime && Device.BatchAbortCode == BatchAbortCode.None)
                            Thread.Sleep(1000);
                        }
                    finally {
                        Device.SetIdleSamples(false);
                        }
                    }
                }
            // End of try
            catch (Exception ex) {
                logger.Error(ex, "Exception in DirectCommand");
                }
            }
    
        //*************** Utility methods (select, etc.) ***************

        private bool GetBoolValue(ref Dictionary<string, string> properties, string key) {
            // A missing key is logged as an error and gives false; text that isn't a bool is
            // logged as fatal and also gives false.
            bool result = false;
            try {
                if (properties.TryGetValue(key, out string value))
                    result = bool.Parse(value);
                else
                    logger.Error("Property {0} not found", key);
                }
            catch (Exception ex) {
                logger.Fatal(ex, "Exception in GetBoolValue:");
                }
            return result;
            }

        private int GetIntValue(ref Dictionary<string, string> properties, string key) {
            // A missing key is logged; unparsable text gives 0 without a log entry, since TryParse
            // sets result to 0.
            int result = 0;
            try {
                if (properties.TryGetValue(key, out string value))
                    int.TryParse(value, out result);
                else
                    logger.Error("Property {0} not found", key);
                }
            catch (Exception ex) {
                logger.Fatal(ex, "Exception in GetIntValue:");
                }
            return result;
            }

        private void SetWE32channel(int channel) {
            // The channel is cut to 16 bits and sent as a word command with 0 as the second word.
            Send2wordCommand(135, (short)channel, 0);
            }

        private void SetMUXchannel(int channel) {
            // Only the low byte of channel is sent. The direct form waits for the C response.
            Send4byteCommand(49, (byte)channel, 0, 0, 0, true);
            }

        private void SetOutput1(float value) {
            // BitConverter uses the machine's byte order; on little-endian hardware 1.0f
            // (0x3F800000) gives w1 = 0x0000 and w2 = 0x3F80.
            var bytes = BitConverter.GetBytes(value);
            short w1 = BitConverter.ToInt16(bytes, 0);
            short w2 = BitConverter.ToInt16(bytes, 2); ;
            SetOutput1_(w1, w2);
            }

        private void SetOutput1_(short w1, short w2) {
            Send2wordCommand(55, w1, w2);
            }

        private void SetOutput2(float value) {
            var bytes = BitConverter.GetBytes(value);
            short w1 = BitConverter.ToInt16(bytes, 0);
            short w2 = BitConverter.ToInt16(bytes, 2); ;
            SetOutput2_(w1, w2);
            }

        private void SetOutput2_(short w1, short w2) {
            Send2wordCommand(56, w1, w2);
            }

        private void Set_digout(int nr, bool b1) {
            // nr goes in the first operand byte and the flag as 0 or 1 in the second.
            Send4byteCommand(57, (byte)nr, Convert.ToByte(b1), 0, 0);
            }

        private void SetChannelPair(byte b1) {
            Send4byteCommand(35, b1, 0, 0, 0);
            }

        private void GetAnalogInputs(out float w1, out float w2) {
            // Zeros are sent as operands and stay the result if the query fails.
            w1 = 0;
            w2 = 0;
            Send2floatQuery(106, ref w1, ref w2);
            }

        private bool GetDigitalInput_1() {
            bool bool1 = false;
            bool bool2 = false;
            bool bool3 = false;
            bool bool4 = false;
            Send4boolQuery(17, ref bool1, ref bool2, ref bool3, ref bool4);
            // Only the first of the four returned flags is used.
            return bool1;
            }

        private void RunExtern(string program, string command, string path, bool waitUntilFinished) {
            // Starts the program with the given command line, prefixing path directly. When
            // waitUntilFinished is set, this blocks with no time limit.
            string startpath = program;
            if (path.Length > 0)
                startpath = path + program;
            ProcessStartInfo psi = new ProcessStartInfo(startpath, command);
            Process prc = new Process();

            prc.Exited += new EventHandler(CheckPCexec_Exited);
            prc.EnableRaisingEvents = true;
            prc.StartInfo = psi;
            prc.Start();

            if (waitUntilFinished)
                prc.WaitForExit();
            }

        private void CheckPCexec_Exited(object sender, EventArgs e) {
            // Runs when the started process exits, whether or not the caller waited, and may run
            // on a different thread.
            Device.Processor.TempSource = TDeviceTempSource.Dts_Package;
            }

        private void Send2wordQuery(byte c1, ref short w1, ref short w2) {
            Packet P = new Packet() {
                Id = (int)PacketID.CHARS_IN,
                Data = new byte[2 + 2 + 2 + 2]
                };
            P.Data[0] = c1;
            BitConverter.GetBytes(w1).CopyTo(P.Data, 1);
            BitConverter.GetBytes(w2).CopyTo(P.Data, 3);
            Device.QueryState = 0;
            Device.WritePacket(P);
            RESULT retval = Device.WaitForState(ref Device.QueryState, 1);
            Device.QueryState = -1;
            if (retval == RESULT.OK && Device.QueryResult.Data.Length != 0) {
                w1 = BitConverter.ToInt16(Device.QueryResult.Data, 1);
                w2 = BitConverter.ToInt16(Device.QueryResult.Data, 3);
                }
            }

        /// <summary>
        /// Query handshake: QueryState is set to 0, the packet is written, and the code waits for
        /// QueryState to become 1 before resetting it to -1. The two floats are read back from the
        /// reply at offsets 1 and 5, the same offsets they were sent at; on failure the ref
        /// arguments keep their input values.
        /// </summary>
        private void Send2floatQuery(byte c1, ref float w1, ref float w2) {
            Packet P = new Packet { Id = (int)PacketID.CHARS_IN, Data = new byte[10] };
            P.Data[0] = c1;
            BitConverter.GetBytes(w1).CopyTo(P.Data,1);
            BitConverter.GetBytes(w2).CopyTo(P.Data, 5);
            Device.QueryState = 0;
            Device.WritePacket(P);
            RESULT retval = Device.WaitForState(ref Device.QueryState, 1);
            Device.QueryState = -1;
            if (retval == RESULT.OK && Device.QueryResult.Data.Length != 0) {
                w1 = BitConverter.ToSingle(Device.QueryResult.Data, 1);
                w2 = BitConverter.ToSingle(Device.QueryResult.Data, 5);
                }
            }

        private void Send4boolQuery(byte c1, ref bool b1, ref bool b2, ref bool b3, ref bool b4) {
            // Same query handshake, with one byte per flag at offsets 1 to 4.
            Packet P = new Packet() {
                Id = (int)PacketID.CHARS_IN,
                Data = new byte[8]
                };
            P.Data[0] = c1;
            BitConverter.GetBytes(b1).CopyTo(P.Data, 1);
            BitConverter.GetBytes(b2).CopyTo(P.Data, 2);
            BitConverter.GetBytes(b3).CopyTo(P.Data, 3);
            BitConverter.GetBytes(b4).CopyTo(P.Data, 4);
            Device.QueryState = 0;
            Device.WritePacket(P);
            RESULT retval = Device.WaitForState(ref Device.QueryState, 1);
            Device.QueryState = -1;
            if (retval == RESULT.OK && Device.QueryResult.Data.Length != 0) {
                b1 = BitConverter.ToBoolean(Device.QueryResult.Data, 1);
                b2 = BitConverter.ToBoolean(Device.QueryResult.Data, 2);
                b3 = BitConverter.ToBoolean(Device.QueryResult.Data, 3);
                b4 = BitConverter.ToBoolean(Device.QueryResult.Data, 4);
                }
            }

        private void Send2wordCommand(byte c1, short w1, short w2) {
            // Sent without waiting for a response. w1 occupies bytes 1-2 and w2 bytes 3-4; the
            // rest of the 16-byte buffer stays zero.
            Packet P = new Packet() {
                Id = 16896,
                Data = new byte[16] };
            P.Data[0] = c1;
            BitConverter.GetBytes(w1).CopyTo(P.Data, 1);
            BitConverter.GetBytes(w2).CopyTo(P.Data, 3);
            Device.WritePacket(P);
            }

        private void Send4byteCommand(byte c1, byte b1, byte b2, byte b3, byte b4, bool direct=false) {
            Packet P = new Packet() {
                Id = direct? 17152 : 16896,
                Data = new byte[16]
                };
            P.Data[0] = c1;
            P.Data[1] = b1;
            P.Data[2] = b2;
            P.Data[3] = b3;
            P.Data[4] = b4;
            Device.ReceivedCresponse = false;
            Device.WritePacket(P);
            if (direct) {
                Device.WaitForResponse(ref Device.ReceivedCresponse);
                Device.ReceivedCresponse = false;
                }
            }

        private void SendBatchCommand(BatchCommand cmd) {
            // Not written to the device: it is queued to the read thread's packet buffer and
            // stored in IDF, the same way as progress packets.
            Packet P = new Packet() {
                Id = 16963,
            Data = new byte[] { (byte)cmd }
            };
            Device.readThread.packetBuffer.Enqueue(P);
            Device.StorageIDF.IDFStoreBatchPacket(P);
            }
        # endregion METHODS
        }

    }
