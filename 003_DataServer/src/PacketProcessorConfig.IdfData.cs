/*
 * Builds the typed records that go into an outgoing ByteQueue, and collects the matching IDF
 * point, progress, analog and FRA results on this object. Each Add method writes a one-byte
 * datatype tag and then fixed-width values taken from the active device records. Several of them
 * also change shared state: XYZcount, LastTime, PreviousQ/PreviousT, WEX_Channel and the IDFpoints
 * list. AddFRArecord turns a raw FRA frame into a calibrated point, allocates
 * ActiveFraData.fra_osc_data (which AddDataType8 later writes out) and may set RsCsGroup.Available
 * (which AddDataType14 reads). ResetIDFdata clears the collectors, and other helpers launch task
 * programs and derive step and interval values from the start record.
 */
using System;
using System.Diagnostics;
using System.Collections.Concurrent;
using NLog;
using Vector = System.Tuple<double, double>;

namespace DataServer
{
	partial class PacketProcessorConfig
	{
		/// <summary>
		/// Check if a program has to be started
		/// </summary>
		/// <param name="task"></param>
		private void CheckPCexec(ushort task)
		{
			// Any exception, such as a program that cannot be started, is logged and swallowed,
			// and the option checks that remain are skipped.
			try
			{
				// Checks Tasks.Option1[task] through Option4[task]. The match with "pc exec" is
				// exact and case-sensitive, and each matching option starts the program again, so
				// two matching options start two processes.
				for (int i = 1; i <= 4; i++)
				{
					var option = string.Format("Tasks.Option{0}[{1}]", i, task);
					if (this.GetStringParam(option).Equals("pc exec"))
					{
						var program = this.GetStringParam(string.Format("Tasks.pc exec[{0}]", task));
						var process = new System.Diagnostics.Process();
						process.Exited += new EventHandler(this.CheckPCexec_Exited);
						// Without EnableRaisingEvents the Exited handler would never run, so no
						// exit code would be reported.
						process.EnableRaisingEvents = true;
						process.StartInfo.FileName = program;
						process.Start();
					}
				}
			}
			catch (Exception e)
			{
				logger.Error(e, "Exception in CheckPCexec");
			}
		}

		/// <summary>
		/// If a process has finished, an event will be done
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CheckPCexec_Exited(object sender, EventArgs e)
		{
			// The sender is the Process started in CheckPCexec, and its ExitCode can be read
			// because the process has already exited.
			var proc = (Process)sender;

			var PcExeEnd = new PexeEndedEventArgs
			{
				pExeEndResult = proc.ExitCode,
				TempSource = Shared.TDeviceTempSource.Dts_Package
			};

			// With no subscribers the event is skipped and the exit code is dropped.
			this.PcExeEnded?.Invoke(this, PcExeEnd);
		}

		/// <summary>
		/// Add Step and Interval time to data packet
		/// </summary>
		/// <param name="result"></param>
		internal void AddStepAndInterval(ref ByteQueue result)
		{
			// Writes 25 bytes: tag 4, then step, interval and mux channel as 8-byte doubles. This
			// is the same tag and size that AddDataType4 uses for X, Y and Z.
			var resultByte = new byte[1];
			const int Type = 4;

			// Add the datatype
			resultByte[0] = Type;
			result.Enqueue(resultByte, 0, 1);
			result.Enqueue(BitConverter.GetBytes(this.FE_Step), 0, 8);
			result.Enqueue(BitConverter.GetBytes(scanproperties.interval_time), 0, 8);
			result.Enqueue(BitConverter.GetBytes((double)CurrentMuxChannel), 0, 8);
		}

		/// <summary>
		/// Add coordinates to X - Y - Z to data packet
		/// </summary>
		/// <param name="result"></param>
		internal void AddDataType4(ref ByteQueue result, bool real = false, bool isFloat = false, bool AddPoint = true)
		{
			// The layout is tag 4 plus X, Y and Z as doubles (25 bytes). When the device supplied
			// a charge, a tag-3 record with Q as a double (9 bytes) follows.
			var resultByte = new byte[1];
			// Add the datatype
			const int Type = 4;
			resultByte[0] = Type;
			result.Enqueue(resultByte, 0, 1);
			result.Enqueue(BitConverter.GetBytes(this.ActiveData.X), 0, 8);
			result.Enqueue(BitConverter.GetBytes(this.ActiveData.Y), 0, 8);
			result.Enqueue(BitConverter.GetBytes(this.ActiveData.Z), 0, 8);

			// Add Q to scanpoint
			if (this.ActiveFrecord.DataQ != null)
			{
				resultByte[0] = 3;
				result.Enqueue(resultByte, 0, 1);
				result.Enqueue(BitConverter.GetBytes(this.ActiveFrecord.DataQ.Value), 0, 8);
			}

			// Add point to IDF
			if (AddPoint)
			{
				// XYZcount is incremented before any of the branches below, so it also counts
				// points that never reach IDFpoints, such as corrosion points or fast-scan points
				// that are not being sent. AddFRArecord derives its point index from this counter.
				this.XYZcount++;
			}

			// In Corrosion Rate Monitor mode, points go to LinearSlopeLine instead of IDFpoints,
			// and only until IDFocp has data.
			if (this.GetStringParam("Technique") == "Corrosion Rate Monitor")
			{
				if (!this.IDFocp.HasData)
					this.LinearSlopeLine.Add(new Tuple<double, double>(this.ActiveData.X, this.ActiveData.Y));
			}
			else
			{
				// While a fast scan is active but not sending, the bytes are still queued, but no
				// IDF point is stored.
				if (!this.FastScan.Activated || this.FastScan.Sending)
				{
					if (AddPoint)
					{
						// GetRelativeTime(true) advances LastTime, so every stored point moves the
						// synthesized clock forward by one step.
						var record = new PacketProcessorData.IDFPointRecord
						{
							T = this.GetRelativeTime(true),
							X = this.ActiveData.X,
							Y = this.ActiveData.Y,
							Z = this.ActiveData.Z,
							Q = this.ActiveFrecord.DataQ,
							Status = this.GetIDFPointStatus(real, isFloat),
							WEXChannel = this.WEX_Channel,
						};

						// When the device gave no Q, charge is integrated here. IE_scan integrates
						// Z, while It, EI and IEt scans integrate Y. Any other mode, or cycliscan,
						// leaves Q null.
						if (record.Q == null && !b_cycliscan)
						{
							switch (this.scanproperties.meas_mode)
							{
								case PacketProcessorConfig.MeasurementType.IE_scan:
									record.Q = this.CalculateQ(record.T, record.Z);
									break;
								case PacketProcessorConfig.MeasurementType.It_scan:
								case PacketProcessorConfig.MeasurementType.EI_scan:
								case PacketProcessorConfig.MeasurementType.IEt_scan:
									record.Q = this.CalculateQ(record.T, record.Y);
									break;
							}
						}

						this.IDFpoints.Add(record);
					}
				}
			}
		}

		/// <summary>
		/// Used for calculating the Q value for an element
		/// </summary>
		private double? CalculateQ(double T, double I)
		{
			// Integrates with a rectangle rule: Q = PreviousQ + (T - PreviousT) * I. For example,
			// PreviousQ 0, PreviousT 1.0, T 1.5 and I 0.002 give 0.001, which becomes the new
			// PreviousQ. If PreviousQ is null, the lifted addition returns null and keeps storing
			// null.
			double Dt = T - this.PreviousT;

			double? result = this.PreviousQ + (Dt * I);

			this.PreviousQ = result;
			this.PreviousT = T;

			return result;
		}

		/// <summary>
		/// Return a value based on real or float values
		/// </summary>
		/// <param name="real"></param>
		/// <param name="isFloat"></param>
		/// <returns></returns>
		private uint GetIDFPointStatus(bool real, bool isFloat)
		{
			uint result;
			// The record chosen follows the same real, then float, then integer priority as the
			// packing below, so the remapped CR and the other bytes come from the same record.
			var CR = real ? this.ActiveRealRecord.CR : isFloat ? this.ActiveFloatRecord.CR : this.ActiveRecord.CR;

			// For these two booster types, CR 0 becomes 0xFF and CR 1 becomes 0, and other codes
			// pass through. Only the local copy changes, so the record keeps its raw CR.
			if (this.BoostType == TBoosterType.Btp_6_100A || this.BoostType == TBoosterType.Btp_7_MC16A)
			{
				if (CR == 0)
					CR = 0xFF;
				else if (CR == 1)
					CR = 0;

			}

			// Packs four fields into one uint as Status | Flags<<8 | CR<<16 | BCR<<24. For
			// example, Status 1, Flags 2, CR 3 and BCR 8 give 0x08030201.
			if (real)
				result = this.ActiveRealRecord.Status + ((uint)this.ActiveRealRecord.Flags << 8) + ((uint)CR << 16) + ((uint)this.ActiveRealRecord.BCR << 24);
			else if (isFloat)
				result = this.ActiveFloatRecord.Status + ((uint)this.ActiveFloatRecord.Flags << 8) + ((uint)CR << 16) + ((uint)this.ActiveFloatRecord.BCR << 24);
			else
				result = this.ActiveRecord.Status + ((uint)this.ActiveRecord.Flags << 8) + ((uint)CR << 16) + ((uint)this.ActiveRecord.BCR << 24);

			return result;
		}

		/// <summary>
		/// Add DataType 2 -- gain X and Y
		/// </summary>
		/// <param name="result"></param>
		internal void AddGainXY(ref ByteQueue result)
		{
			// Writes 3 bytes: tag 2, then the first byte of each Int16 gain. On little-endian
			// hosts that byte is the low byte, so only gain values up to 255 survive.
			var resultByte = new byte[1];
			// Add the datatype
			const int Type = 2;

			resultByte[0] = Type;
			result.Enqueue(resultByte, 0, 1);
			result.Enqueue(BitConverter.GetBytes((Int16)this.ActiveRecord.GainX), 0, 1);
			result.Enqueue(BitConverter.GetBytes((Int16)this.ActiveRecord.GainY), 0, 1);
		}

		/// <summary>
		/// Add DataType 5 : Data channels
		/// </summary>
		/// <param name="result"></param>
		internal void AddDataType5(ref ByteQueue result, bool real = false, bool isFloat = false)
		{
			// Writes 5 bytes: tag 5, then single bytes Flags, Status, CR and BCR. This order
			// differs from the Status-first packing in GetIDFPointStatus, and CR is written raw,
			// without the booster remap.
			var resultByte = new byte[1];
			// Add the datatype
			const int Type = 5;

			resultByte[0] = Type;
			result.Enqueue(resultByte, 0, 1);

			if (real)
			{
				result.Enqueue(BitConverter.GetBytes((short)this.ActiveRealRecord.Flags), 0, 1);
				result.Enqueue(BitConverter.GetBytes((short)this.ActiveRealRecord.Status), 0, 1);
				result.Enqueue(BitConverter.GetBytes((short)this.ActiveRealRecord.CR), 0, 1);
				result.Enqueue(BitConverter.GetBytes((short)this.ActiveRealRecord.BCR), 0, 1);
			}
			else if (isFloat)
			{
				result.Enqueue(BitConverter.GetBytes((short)this.ActiveFloatRecord.Flags), 0, 1);
				result.Enqueue(BitConverter.GetBytes((short)this.ActiveFloatRecord.Status), 0, 1);
				result.Enqueue(BitConverter.GetBytes((short)this.ActiveFloatRecord.CR), 0, 1);
				result.Enqueue(BitConverter.GetBytes((short)this.ActiveFloatRecord.BCR), 0, 1);
			}
			else
			{
				result.Enqueue(BitConverter.GetBytes((short)this.ActiveRecord.Flags), 0, 1);
				result.Enqueue(BitConverter.GetBytes((short)this.ActiveRecord.Status), 0, 1);
				result.Enqueue(BitConverter.GetBytes((short)this.ActiveRecord.CR), 0, 1);
				result.Enqueue(BitConverter.GetBytes((short)this.ActiveRecord.BCR), 0, 1);
			}
		}

		/// <summary>
		/// Add DataType 6 -- idle channels
		/// </summary>
		/// <param name="result"></param>
		internal void AddDataType6(ref ByteQueue result, bool isFloat = false)
		{
			// Each idle value is read once. Idc and Edc are cached in Flast_Idc and Flast_Edc,
			// which AddFRArecord later stores in the fi1_LastIdc and fi1_LastEdc slots, while Ibdc
			// is only written. The record is 25 bytes: tag 6 and three 8-byte values.
			var Idc = this.GetIdleCurrent(isFloat);
			var Edc = this.GetIdlePotential(isFloat);
			var Ibdc = this.GetIdleBCurrent(isFloat);
			this.Flast_Idc = Idc;
			this.Flast_Edc = Edc;

			var resultByte = new byte[1];
			// Add the datatype
			const int Type = 6;

			resultByte[0] = Type;
			result.Enqueue(resultByte, 0, 1);
			result.Enqueue(BitConverter.GetBytes(Idc), 0, 8);
			result.Enqueue(BitConverter.GetBytes(Edc), 0, 8);
			result.Enqueue(BitConverter.GetBytes(Ibdc), 0, 8);
		}

		/// <summary>
		/// Add datatype 7 -- 32 channel data record
		/// </summary>
		/// <param name="result"></param>
		internal void AddDataType7(ref ByteQueue result, bool isFloat = false)
		{
			// XYZcount rises by one per call, not once per channel, even though one IDF point is
			// stored for every channel.
			XYZcount++;

			var resultByte = new byte[1];
			const int Type = 7;
			resultByte[0] = Type;
			result.Enqueue(resultByte, 0, 1);
			// Every entry of we32data is written, whatever WEX_Channels is, so the record length
			// follows the array length.
			foreach (var value in this.we32data)
			{
				result.Enqueue(BitConverter.GetBytes(value), 0, 8);
			}

			// The status is computed once from the integer or float record and shared by every
			// channel record below.
			uint Status = this.GetIDFPointStatus(false, isFloat);
			// WEX_Channel is a shared field used here as the loop counter, and it is reset to 0 on
			// both sides of the loop. Code reading it while the loop runs sees the channel being
			// stored.
			this.WEX_Channel = 0;

			while (this.WEX_Channel < this.WEX_Channels)
			{
				var record = new PacketProcessorData.IDFPointRecord
				{
					T = this.GetRelativeTime(true),
					X = this.WE32_X,
					Y = this.we32data[this.WEX_Channel],
					Z = this.WEX_Channel + 1,
					Q = null,
					Status = Status,
					WEXChannel = this.WEX_Channel,
				};

				// In dual mode Z takes the second-half value at index channel + 32, which needs
				// we32data to hold at least WEX_Channels + 32 entries. Otherwise Z is the 1-based
				// channel number.
				if (We32dual)
					record.Z = we32data[WEX_Channel + 32];

				this.IDFpoints.Add(record);

				this.WEX_Channel++;
			}

			this.WEX_Channel = 0;
		}

		/// <summary>
		/// Add the FRA data to the output stream
		/// </summary>
		/// <param name="result"></param>
		internal void AddDataType8(ref ByteQueue result)
		{
			// Writes tag 8 and then all 3 × 32 doubles by row (769 bytes). The array must have the
			// 3 × 32 shape that AddFRArecord allocates.
			var resultByte = new byte[1];

			const int Type = 8;
			resultByte[0] = Type;
			result.Enqueue(resultByte, 0, 1);

			for (int I = 0; I < 3; I++)
				for (int J = 0; J < 32; J++)
					result.Enqueue(BitConverter.GetBytes(this.ActiveFraData.fra_osc_data[I, J]), 0, 8);

			this.IDFfra.HasData = true;
		}

		/// <summary>
		/// Add DataType 11 -- Peripheral group data
		/// </summary>
		/// <param name="result"></param>
		internal void AddDataType11(ref ByteQueue result)
		{
			// The Available flag makes each peripheral group result go out only once. The record
			// is tag 11, one byte of group number and X, Y1 and Y2 as doubles (26 bytes), and the
			// same values are copied into IDFanalog.
			if (this.PeripheralGroup.Available)
			{
				var resultByte = new byte[1];
				const int Type = 11;

				resultByte[0] = Type;
				result.Enqueue(resultByte, 0, 1);
				result.Enqueue(BitConverter.GetBytes((short)this.PeripheralGroup.GroupNr), 0, 1);
				result.Enqueue(BitConverter.GetBytes(this.PeripheralGroup.X), 0, 8);
				result.Enqueue(BitConverter.GetBytes(this.PeripheralGroup.Y1), 0, 8);
				result.Enqueue(BitConverter.GetBytes(this.PeripheralGroup.Y2), 0, 8);
				this.IDFanalog.Channel1 = this.PeripheralGroup.GetLineNo1();
				this.IDFanalog.Channel2 = this.PeripheralGroup.GetLineNo2();
				this.IDFanalog.Y1 = this.PeripheralGroup.Y1;
				this.IDFanalog.Y2 = this.PeripheralGroup.Y2;
				this.IDFanalog.HasData = true;
				this.PeripheralGroup.Available = false;
			}
		}

		/// <summary>
		/// Add DataType 14 -- Resistance - Capacitance record
		/// </summary>
		/// <param name="result"></param>
		internal void AddDataType14(ref ByteQueue result)
		{
			// AddFRArecord sets RsCsGroup.Available for Rs/Cs scans, and clearing it here sends
			// each result once. After the tag and the first byte of ScanMode come Rs, Cs, Z2 and
			// Frequency as 8-byte values and Level as 4 bytes.
			if (this.RsCsGroup.Available)
			{
				var resultByte = new byte[1];
				const int Type = 14;

				resultByte[0] = Type;
				result.Enqueue(resultByte, 0, 1);
				result.Enqueue(BitConverter.GetBytes(this.RsCsGroup.ScanMode), 0, 1);
				result.Enqueue(BitConverter.GetBytes(this.RsCsGroup.Rs), 0, 8);
				result.Enqueue(BitConverter.GetBytes(this.RsCsGroup.Cs), 0, 8);
				result.Enqueue(BitConverter.GetBytes(this.RsCsGroup.Z2), 0, 8);
				result.Enqueue(BitConverter.GetBytes(this.RsCsGroup.Frequency), 0, 8);
				result.Enqueue(BitConverter.GetBytes(RsCsGroup.Level), 0, 4);
				this.RsCsGroup.Available = false;
			}
		}

		/// <summary>
		/// Reset IDF data
		/// </summary>
		internal void ResetIDFdata()
		{
			// Clears the IDF collectors, but does not touch XYZcount, Fracount, LastTime or the
			// PreviousQ/PreviousT integration state.
			this.IDFpre.HasData = false;
			this.IDFpre.T = 0;
			this.IDFpre.Y = 0;
			this.IDFpre.Z = 0;

			this.IDFocp.HasData = false;
			this.IDFocp.Replace = false;
			this.IDFocp.T = 0;
			this.IDFocp.E = 0;

			this.IDFprogress.HasData = false;
			this.IDFprogress.SequenceDepth = 0;
			this.IDFprogress.SequenceIndex = 0;
			this.IDFprogress.Level = 0;
			this.IDFprogress.Cycle = 0;
			this.IDFprogress.UserCycle = 0;
			this.IDFprogress.TStep = 0;
			// Pushes the zeroed progress to every channel entry. newScan stays false, so each
			// entry keeps its RecordState.
			this.PropagateProgress(this.IDFprogress);

			this.IDFanalog.HasData = false;
			this.IDFanalog.Channel1 = 0;
			this.IDFanalog.Channel2 = 0;
			this.IDFanalog.Y1 = 0;
			this.IDFanalog.Y2 = 0;

			this.IDFpoints.Clear();

			this.IDFfra.HasData = false;
			this.IDFfra.IDFFraData.Clear();

			this.IDFlsv.HasData = false;
			this.IDFlsv.Line.Clear();
		}

		/// <summary>
		/// Update IDF IProgress records
		/// </summary>
		/// <param name="progressRecord"></param>
		internal void PropagateProgress(PacketProcessorData.IDFProgressRecord progressRecord, bool newScan = false)
		{
			// A missing or empty per-channel list means there is nothing to update.
			if (this.IDFprogressList.ProgressRecord == null || this.IDFprogressList.ProgressRecord.Length == 0)
				return;

			// Copies to the first min(TOTAL_Channels, list length) entries, so a short list never
			// goes out of bounds.
			for (int i = 0; i < this.TOTAL_Channels && i < this.IDFprogressList.ProgressRecord.Length; i++)
			{
				this.IDFprogressList.ProgressRecord[i].SequenceDepth = progressRecord.SequenceDepth;
				this.IDFprogressList.ProgressRecord[i].SequenceIndex = progressRecord.SequenceIndex;
				this.IDFprogressList.ProgressRecord[i].Level = progressRecord.Level;
				this.IDFprogressList.ProgressRecord[i].Cycle = progressRecord.Cycle;
				this.IDFprogressList.ProgressRecord[i].UserCycle = progressRecord.UserCycle;
				this.IDFprogressList.ProgressRecord[i].TStep = progressRecord.TStep;
				this.IDFprogressList.ProgressRecord[i].MuxChannel = progressRecord.MuxChannel;
				this.IDFprogressList.ProgressRecord[i].HasData = progressRecord.HasData;
				this.IDFprogressList.ProgressRecord[i].MeasValue = progressRecord.MeasValue;

				// Only a new scan resets RecordState to New, and otherwise the state of each entry
				// is kept.
				if (newScan)
					this.IDFprogressList.ProgressRecord[i].RecordState = PacketProcessorData.ProgressRecordState.New;
			}
		}

		/// <summary>
		/// Add the FRA result to the data packet
		/// </summary>
		/// <param name="result"></param>
		private void AddFRAResult(ref ByteQueue result)
		{
			// The packet order is tag 4 (plus tag 3 if Q exists), 5 and 8, then 11 and 14 only
			// when their groups are available. Status bytes come from ActiveRecord.
			AddDataType4(ref result, AddPoint: true);
			AddDataType5(ref result);
			this.AddDataType8(ref result);
			this.AddDataType11(ref result);
			this.AddDataType14(ref result);
		}

		/// <summary>
		/// Add the FRA result based on float values to the data packet
		/// </summary>
		/// <param name="result"></param>
		private void AddFRAResultFloat(ref ByteQueue result)
		{
			// This is the same sequence with isFloat set, so the status bytes come from
			// ActiveFloatRecord.
			AddDataType4(ref result, false, true, AddPoint: true);
			AddDataType5(ref result, false, true);
			this.AddDataType8(ref result);
			this.AddDataType11(ref result);
			this.AddDataType14(ref result);
		}

		/// <summary>
		/// Return if real values are used
		/// </summary>
		/// <returns></returns>
		internal bool ApplyRealValues()
		{
			// Either the device option or the floating-point test mode turns on the measured step
			// and interval path in ProcessStepAndInterval.
			return this.DevOptions.HasFlag(DeviceOptions.B_ApplyRealValues) || this.TestModeFloatingPoints;
		}

		/// <summary>
		/// Process the step and interval time
		/// </summary>
		internal void ProcessStepAndInterval()
		{
			//when step-mode is used we have to determine some extra parameters
			if (ApplyRealValues())
			{
				//interval time is taken from device (measured in device)
				int ArrayIndex = 12;
				// Two 6-byte floats are read from offset 12 of the start record. ArrayIndex is
				// passed by ref, so the step read starts wherever the interval read left it.
				double meas_Interval_time = Utils.Float6toDouble(ref StartRecord.TimeStampByteArray, ref ArrayIndex, true);
				// Zero means the device reported nothing, so the configured interval is kept. FS
				// mode also keeps it.
				if ((meas_Interval_time != 0) && (!this.FSmode))
					scanproperties.interval_time = meas_Interval_time;

				//meas_Step is taken from device
				double meas_Step = Utils.Float6toDouble(ref StartRecord.TimeStampByteArray, ref ArrayIndex, true);
				if (meas_Step != 0)
				{
					// Keeps a negative configured scan direction, whatever sign the device
					// reports.
					if (this.FE_Step < 0)
						meas_Step = -System.Math.Abs(meas_Step);
					this.FE_Step = this.FE_StepFs = meas_Step;
					if (this.Fe_scan == EscanType.cv_sc)
					{
						double vertex1, vertex2;
						// FGstat selects the current vertices, and otherwise the potential
						// vertices are used.
						if (this.FGstat)
						{
							vertex1 = this.GetDoubleParam("Ivertex 1");
							vertex2 = this.GetDoubleParam("Ivertex 2");
						}
						else
						{
							vertex1 = this.GetDoubleParam("Vertex 1");
							vertex2 = this.GetDoubleParam("Vertex 2");
						}
						// FNaCv counts points from the start to vertex 1, with QS mode needing one
						// point fewer. For example, start 0, vertex 1 at 0.5 and step 0.01 give 50
						// steps, so FNaCv is 51 in QS mode and 52 otherwise.
						if (this.QSmode)
							this.FNaCv = 1 + (int)System.Math.Abs(System.Math.Truncate((vertex1 - this.FE_Start) / this.FE_Step));
						else
							this.FNaCv = 2 + (int)System.Math.Abs(System.Math.Truncate((vertex1 - this.FE_Start) / this.FE_Step));
						// Adding 0.001 before truncating guards against quotients just below a
						// whole number; 0.3 / 0.1 evaluates to 2.9999999999999996 and would
						// otherwise truncate to 2. With vertex 2 at -0.5 this gives 100 steps, so
						// FNbCv is FNaCv + 100 and FTotCv is 201.
						this.FNbCv = this.FNaCv + (int)System.Math.Truncate(System.Math.Abs(-(vertex2 - vertex1) / this.FE_Step) + 0.001);
						this.FTotCv = 1 + 2 * (int)System.Math.Truncate(System.Math.Abs(-(vertex2 - vertex1) / this.FE_Step) + 0.001);
					}
				}
			}
		}

		/// <summary>
		/// Get the relative time, based on the start record and current record
		/// </summary>
		/// <param name="updateLastTime"></param>
		/// <returns></returns>
		private double GetRelativeTime(bool updateLastTime)
		{
			double result = 0;

			// Time comes from one of three sources, in order: a T1 sample index times the
			// interval, a time synthesized from the interval when the device timestamp's first
			// byte is 0, or the difference between the two device timestamps.
			if (this.ActiveFrecord.T1.HasValue)
			{
				result = this.ActiveFrecord.T1.Value * this.scanproperties.interval_time;
			}
			else
				if (this.TimeRecord.TimeStampByteArray[0] == 0)
			{
				// With data reduction on, time is pointcount × interval. Otherwise it builds up as
				// LastTime plus the interval, so LastTime 1.2 with interval 0.1 gives 1.3. Without
				// updateLastTime the current LastTime is returned unchanged.
				if (updateLastTime)
				{
					if (this.Method.Parameters.ContainsKey("Data reduction"))
					{
						if (this.GetBoolParam("Data reduction"))
							result = this.pointcount * this.scanproperties.interval_time;
						else
							result = this.LastTime + this.scanproperties.interval_time;
					}
					else
						result = this.LastTime + this.scanproperties.interval_time;
				}
				else
					result = this.LastTime;

				this.LastTime = result;
			}
			else
			{
				try
				{
					ResetMethodTime();

					// The year is byte 0 × 100 plus byte 1, followed by month, day, hour, minute,
					// second and millisecond. A byte out of range makes DateTime throw, and then
					// the result stays 0.
					DateTime start = new DateTime(
						this.StartRecord.TimeStampByteArray[0] * 100 + this.StartRecord.TimeStampByteArray[1],
						this.StartRecord.TimeStampByteArray[2],
						this.StartRecord.TimeStampByteArray[3],
						this.StartRecord.TimeStampByteArray[4],
						this.StartRecord.TimeStampByteArray[5],
						this.StartRecord.TimeStampByteArray[6],
						this.StartRecord.TimeStampByteArray[7]);

					DateTime current = new DateTime(
						this.TimeRecord.TimeStampByteArray[0] * 100 + this.TimeRecord.TimeStampByteArray[1],
						this.TimeRecord.TimeStampByteArray[2],
						this.TimeRecord.TimeStampByteArray[3],
						this.TimeRecord.TimeStampByteArray[4],
						this.TimeRecord.TimeStampByteArray[5],
						this.TimeRecord.TimeStampByteArray[6],
						this.TimeRecord.TimeStampByteArray[7]);

					System.TimeSpan duration = current - start;
					result = duration.TotalSeconds;
				}
				catch (Exception e)
				{
					logger.Error(e, "Exception in GetRelativeTime");
				}

			}

			return result;
		}

		/// <summary>
		/// When the parameter exists and is true, Z2 is forced to be non-positive: 3.2 becomes
		/// -3.2, and -1 is left alone.
		/// </summary>
		private void InductiveCorrection(ref double Z2)
		{
			var name = "Noise Reduction.Inductive correction";

			if (this.Method.Parameters.ContainsKey(name))
				if (this.GetBoolParam(name))
				{
					double n = -1.0 * System.Math.Abs(Z2);
					if (!n.Equals(Z2))
						Z2 = n;
				}
		}

		/// <summary>
		/// Make a fraData record from the data and add it to the IDF FRA data
		/// </summary>
		/// <param name="isFloat">use the FRA data values as they are</param>
		private void AddFRArecord(double multisinefactor, bool isFloat = false, bool PrimChannel = true)
		{
			// Columns are capped at 32 and vectextemp at 64. max_frame and pointsPerFrame above 32 would
			// index past fra_osc_data.
			ActiveFraData.fra_osc_data = new double[3, 32];
			double[,] vectextemp = new double[2, 64];

			double Calibe = 0.0;
			double Isample, Esample;
			double Iv = 0.0, Ev = 0.0;
			int pointsPerFrame;
			double fra_realint, fra_imagint;
			double fra_realintdis, fra_imagintdis;
			double fra_realint2, fra_imagint2, fra_reale2, fra_image2;
			double fra_realintpure, fra_imagintpure, fra_realintdispure, fra_imagintdispure;
			double scalefactor;
			double cycles, time, ampl;
			byte ExtraSelect;
			double sha;
			int S;
			int track;
			double shifttemp;
			PacketProcessorData.ResultFraRecord result;

			//add result so we know the number of results
			int count = this.XYZcount / this.ActiveFraRecord.n_channels + 1;
			// Only the primary channel advances Fracount, which selects the ActualFreqs entry
			// (Fracount - 1) for scans with no_sc.
			if (PrimChannel)
				this.Fracount++;

			// BCR bit value 8 scales the raw sums by 1/256 before conversion.
			if ((this.ActiveRecord.BCR & 8) != 0)
			{
				scalefactor = 1.0 / 256.0;
			}
			else
			{
				scalefactor = 1.0;
			}

			if (this.FGstat)
				ExtraSelect = 1;
			else
				ExtraSelect = 0;

			// determine number of frames
			int max_frame = this.ActiveFraRecord.np_in_frame / this.ActiveFraRecord.n_channels;

			InitFraTable(max_frame);

			// calculate keys int and float
			CalculateFRAKEY(ExtraSelect, max_frame, out double keyr, out double keyi);

			// Row 0 holds the cycle position, row 1 the current and row 2 the potential for each
			// frame. Non-float data is scaled, divided by n_cycles and converted through the hires
			// or normal I/E conversion. For example, np_in_frame 64 and 2 channels give 32 frames,
			// and frame 4 has a cycles value of 4 / 64 / 2 = 0.03125.
			for (int frame = 0; frame < max_frame; ++frame)
			{
				cycles = (double)frame / (double)this.ActiveFraRecord.np_in_frame / (double)this.ActiveFraRecord.n_channels;
				if (isFloat)
				{
					Isample = ActiveFraRecord.fradata[frame, 0];
					Esample = ActiveFraRecord.fradata[frame, 1];
				}
				else
				{
					if (this.HiresMode)
						Isample = this.GetIh(scalefactor * this.ActiveFraRecord.fradata[frame, 0] / this.ActiveFraRecord.n_cycles, this.ActiveRecord.CR, this.ActiveRecord.GainX);
					else
						Isample = this.GetI(scalefactor * this.ActiveFraRecord.fradata[frame, 0] / this.ActiveFraRecord.n_cycles, this.ActiveRecord.CR, this.ActiveRecord.GainX);

					if (this.HiresMode)
						Esample = this.GetEh(scalefactor * this.ActiveFraRecord.fradata[frame, 1] / this.ActiveFraRecord.n_cycles, this.ActiveRecord.GainY);
					else
						Esample = this.GetE(scalefactor * this.ActiveFraRecord.fradata[frame, 1] / this.ActiveFraRecord.n_cycles, this.ActiveRecord.GainY);
				}
				this.ActiveFraData.fra_osc_data[0, frame] = cycles;
				this.ActiveFraData.fra_osc_data[1, frame] = Isample;
				this.ActiveFraData.fra_osc_data[2, frame] = Esample;
			}

			pointsPerFrame = this.ActiveFraRecord.np_in_frame / this.ActiveFraRecord.n_channels;
			fra_realint = 0;
			fra_imagint = 0;
			fra_realintdis = 0.0;
			fra_imagintdis = 0.0;
			fra_realint2 = 0.0;
			fra_reale2 = 0;
			fra_imagint2 = 0.0;
			fra_image2 = 0.0;

			// Iexpected and Calibe are full-scale references. The loop below turns samples into
			// percentages of them, and the later loop turns them back. Compact and pocket device
			// options use 4.392 instead of 10.89, and Rs/Cs scans outside cycliscan convert
			// through Calc_E with FErange instead of the gain.
			double Iexpected = 4.0 * this.CRCodeToValue(this.ActiveRecord.CR) / Gain_factor(this.ActiveRecord.GainX);
			if (this.DevOptions.HasFlag(DeviceOptions.B_Compactstat) || this.DevOptions.HasFlag(DeviceOptions.B_PocketStat))
			{
				if (this.Fe_scan == EscanType.RsCs_sc && !TechniqueCycliscan)
					Calibe = Calc_E(4.392, FErange);
				else
					Calibe = 4.392 / Gain_factor(this.ActiveRecord.GainY);
			}
			else
				if (this.Fe_scan == EscanType.RsCs_sc && !TechniqueCycliscan)
				Calibe = Calc_E(10.89, FErange);
			else
				Calibe = 10.89 / Gain_factor(this.ActiveRecord.GainY);

			//drift correction, if selected
			if (this.Fcorrectfordrift)
				this.DriftCorrection();

			// The frequency follows from the frame length. For example, 32 points at 0.001 s give
			// 31.25 Hz. Scans with no_sc replace it below with ActualFreqs.
			double frq = 1.0 / (pointsPerFrame * this.ActiveFraRecord.interval);

			// Correlates current and potential with sin and cos at the fundamental, angle
			// 2π·frame/N, and at the third harmonic. Under 100 Hz femsine doubles both angles,
			// harmonic2 doubles only the current reference, and under 91 Hz multisine replaces
			// both with time × multisinefactor. The sums use each sample before the percent
			// scaling at the end of the same iteration.
			for (int frame = 0; frame < pointsPerFrame; frame++)
			{
				time = 6.283185307179586 * frame / pointsPerFrame;
				if (this.femsine && frq < 100.0)
				{
					time = 2.0 * time;
				}

				if (this.harmonic2)
					ampl = time * 2.0;
				else
					ampl = time;

				if (this.multisine && frq < 91.0)
				{
					ampl = time * multisinefactor;
					time = ampl;
				}

				fra_realint += this.ActiveFraData.fra_osc_data[1, frame] * Math.Sin(ampl); // for quadrature
				fra_imagint += this.ActiveFraData.fra_osc_data[2, frame] * Math.Sin(time);
				fra_realintdis += this.ActiveFraData.fra_osc_data[1, frame] * Math.Cos(ampl); // for quadrature output
				fra_imagintdis += this.ActiveFraData.fra_osc_data[2, frame] * Math.Cos(time);
				fra_realint2 += this.ActiveFraData.fra_osc_data[1, frame] * Math.Sin((3.0 * ampl)); // for k3 output
				fra_imagint2 += this.ActiveFraData.fra_osc_data[2, frame] * Math.Sin((3.0 * time));
				fra_reale2 += this.ActiveFraData.fra_osc_data[1, frame] * Math.Cos((3.0 * ampl));
				fra_image2 += this.ActiveFraData.fra_osc_data[2, frame] * Math.Cos((3.0 * time));
				this.ActiveFraData.fra_osc_data[1, frame] = (this.ActiveFraData.fra_osc_data[1, frame] * 100 / Iexpected);
				this.ActiveFraData.fra_osc_data[2, frame] = (this.ActiveFraData.fra_osc_data[2, frame] * 100 / Calibe);
			}

			// Searches for a phase offset: track first advances until the projection of the
			// potential's fundamental turns negative, then until it turns positive again. This
			// puts track at a rising zero crossing, capped at 32. shifttemp (N/2π) turns samples
			// into radians, so with N = 32, a track of 8 is π/2.
			track = 0;

			shifttemp = pointsPerFrame / 6.283185307179586;

			do
			{
				track++;
				sha = fra_imagintdis * Math.Cos((track / shifttemp)) + fra_imagint * Math.Sin((track / shifttemp));
			}
			while (sha >= 0.0 && track < 32);
			do
			{
				if (track < 32)
					track++;

				sha = fra_imagintdis * Math.Cos((track / shifttemp)) + fra_imagint * Math.Sin((track / shifttemp));
			}
			while (sha <= 0.0 && track != 32);

			// Rotates both waveforms left by track samples with wraparound. For example, with N =
			// 32 and a track of 5, frame 30 takes sample 3.
			for (int frame = 0; frame < pointsPerFrame; frame++)
			{
				S = (frame + track) % pointsPerFrame;
				vectextemp[0, frame] = this.ActiveFraData.fra_osc_data[1, S];
				vectextemp[1, frame] = this.ActiveFraData.fra_osc_data[2, S];
			}

			// BCR bits 1 and 2 divide the displayed current and potential waveforms by the shorted
			// gains of PGAx and PGAy, and each divisor stays 1 when its bit is clear.
			double fra_reale_shorted = 1;
			double fra_imagint_shorted = 1;
			//shorted calibration
			if ((this.ActiveRecord.BCR & 1) != 0)
				fra_reale_shorted = this.Method.CalibrationData.PGAx.ShortedGain;
			if ((this.ActiveRecord.BCR & 2) != 0)
				fra_imagint_shorted = this.Method.CalibrationData.PGAy.ShortedGain;

			for (int frame = 0; frame < pointsPerFrame; frame++)
			{
				this.ActiveFraData.fra_osc_data[1, frame] = vectextemp[0, frame] / fra_reale_shorted;
				this.ActiveFraData.fra_osc_data[2, frame] = vectextemp[1, frame] / fra_imagint_shorted;
			}

			if (this.Fe_scan == EscanType.no_sc)
			{
				// A missing frequency entry is logged and frq becomes 0, which then goes into
				// calibration and the stored point.
				if (Fracount - 1 < ActualFreqs.Count)
				{
					frq = ActualFreqs[Fracount - 1];
				}
				else
				{
					logger.Error("ActualFreqs[{0}] does not exist", Fracount -1);
					frq = 0.0;
				}
			}

			// correction shorted switches
			if (this.Method.DeviceRecord.FirmwareVersion > 166)
			{
				if ((this.ActiveRecord.BCR & 1) != 0)
				{
					fra_realint /= this.Method.CalibrationData.PGAx.ShortedGain;
					fra_realintdis /= this.Method.CalibrationData.PGAx.ShortedGain;
				}
				if ((this.ActiveRecord.BCR & 2) != 0)
				{
					fra_imagint /= this.Method.CalibrationData.PGAy.ShortedGain;
					fra_imagintdis /= this.Method.CalibrationData.PGAy.ShortedGain;
				}
				if ((this.ActiveRecord.BCR & 1) != 0)
				{
					fra_realint2 /= this.Method.CalibrationData.PGAx.ShortedGain;
					fra_reale2 /= this.Method.CalibrationData.PGAx.ShortedGain;
				}
				if ((this.ActiveRecord.BCR & 2) != 0)
				{
					fra_imagint2 /= this.Method.CalibrationData.PGAy.ShortedGain;
					fra_image2 /= this.Method.CalibrationData.PGAy.ShortedGain;
				}
			}

			fra_realintdispure = fra_realintdis;
			fra_realintpure = fra_realint;
			fra_imagintdispure = fra_imagintdis;
			fra_imagintpure = fra_imagint;

			// CaliMethodLoc is a local copy, so the CalibMethod field is not changed. Bits 8 to 12
			// are set from the low-current range, and a secondary channel also forces bits 1, 2, 3
			// and 9.
			bool isLowCurrCr = this.GetIsLowCurrCr(this.ActiveRecord.CR);

			int CaliMethodLoc = this.CalibMethod;
			this.SetCaliBit(ref CaliMethodLoc, 8, isLowCurrCr);
			this.SetCaliBit(ref CaliMethodLoc, 10, isLowCurrCr);
			this.SetCaliBit(ref CaliMethodLoc, 9, isLowCurrCr);
			this.SetCaliBit(ref CaliMethodLoc, 12, isLowCurrCr);
			this.SetCaliBit(ref CaliMethodLoc, 11, isLowCurrCr);

			if (!PrimChannel)
			{
				SetCaliBit(ref CaliMethodLoc, 1, true);
				SetCaliBit(ref CaliMethodLoc, 9, true);
				SetCaliBit(ref CaliMethodLoc, 3, true);
				SetCaliBit(ref CaliMethodLoc, 2, true);
			}

			// With an EIS calibration table, amplitudes are passed as 2·sum/N, which for a pure
			// sine of amplitude A over N samples gives back A. The sin terms are negated. Without
			// a table, the raw sums are handed to the older routine by ref. Both routines produce
			// Iv and Ev.
			if (this.Method.CalibrationData.EIS.Count > 0)
				this.CalibratePoint_Eis((2.0 * fra_realintdis / (double)(pointsPerFrame)), (-2.0 * fra_realint / (double)(pointsPerFrame)),
					(2.0 * fra_imagintdis / (double)(pointsPerFrame)), (-2.0 * fra_imagint / (double)(pointsPerFrame)),
					this.ActiveRecord.GainX, this.ActiveRecord.GainY,
					frq, CaliMethodLoc, (ushort)this.FDummyNr, this.ActiveRecord.CR, this.ActiveRecord.BCR, this.ActiveRecord.Config2,
					ref Iv, ref Ev);
			else
				CalibratePoint_Old(ref fra_realintdis, ref fra_realint, ref fra_imagintdis, ref fra_imagint,
					frq, ref Iv, ref Ev, CaliMethodLoc, PrimChannel);

			// detector correction
			if (this.Detector == 8)
			{
				// Detector 8 replaces the calibrated values with uncalibrated magnitudes,
				// sqrt(sin² + cos²)/N, of the two channels' sums.
				Iv = System.Math.Sqrt(Utils.Sqr(fra_imagint / (double)(pointsPerFrame))
					+ Utils.Sqr(fra_imagintdis / (double)(pointsPerFrame)));

				Ev = System.Math.Sqrt(Utils.Sqr(fra_realint / (double)(pointsPerFrame))
					+ Utils.Sqr(fra_realintdis / (double)(pointsPerFrame)));
			}

			// inductive correction, if selected
			this.InductiveCorrection(ref Ev);

			// An LSV scan stores potential, amplitude/|Z| and phase. A time scan stores (count -
			// 1) × interval, so count 3 at 0.5 s gives 1.0, along with Iv and 1/(-2π·Ev·f). An
			// Rs/Cs scan fills RsCsGroup for AddDataType14 without setting X, Y or Z. Any other
			// scan stores Iv, Ev and frequency.
			if (this.Fe_scan == EscanType.lsv_sc)
			{
				double Escan = this.Calc_escan(count, this.FE_Step);
				double Iscan = this.amplitude / System.Math.Sqrt(Utils.Sqr(Iv) + Utils.Sqr(Ev));
				double Phscan = this.Calc_phase(Ev, Iv);
				this.SetXYZ(Escan, Iscan, Phscan);
			}
			else if (this.Fe_scan == EscanType.time_sc)
			{
				double Tscan = (count - 1) * this.scanproperties.interval_time;
				double Iscan = (Iv);
				double Phscan = 1.0 / (-6.283185307179586 * Ev * frq);
				this.SetXYZ(Tscan, Iscan, Phscan);
			}
			else if (this.Fe_scan == EscanType.RsCs_sc)
			{
				this.RsCsGroup.Z2 = Ev;
				this.RsCsGroup.Rs = Iv;
				this.RsCsGroup.Cs = 1.0 / (-6.283185307179586 * Ev * frq);
				this.RsCsGroup.Frequency = frq;
				this.RsCsGroup.Level = this.LevelNr;
				this.RsCsGroup.PointNumber = 1;
				this.RsCsGroup.Available = true;
			}
			else
				this.SetXYZ(Iv, Ev, frq);

			double k3q = 2.0;
			double k3d = 2.0;

			// The peripheral time uses count × interval, one interval later than the time-scan X
			// value of (count - 1) × interval.
			this.FillPeripheralGroup(count * this.scanproperties.interval_time);

			// Turns the percentage waveforms back into physical units before the quality
			// calculation and storage.
			for (int frame = 0; frame < pointsPerFrame; frame++)
			{
				ActiveFraData.fra_osc_data[1, frame] = (ActiveFraData.fra_osc_data[1, frame] * Iexpected / 100);
				ActiveFraData.fra_osc_data[2, frame] = (ActiveFraData.fra_osc_data[2, frame] * Calibe / 100);
			}

			//data reduced FFT output results
			CalculateFraQuality(ExtraSelect, max_frame, out double Real_Imped, out double Imag_Imped, out double Q_factorI, out double Q_factorE);

			//for values to be stored directly in .IDS file Device valid struct
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_Freq] = frq;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_Cr] = this.ActiveRecord.CR;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_Status] = this.ActiveRecord.Status;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_gainx] = this.ActiveRecord.GainX;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_gainy] = this.ActiveRecord.GainY;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_Config2] = this.ActiveRecord.Config2;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_LastEdc] = this.Flast_Edc;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_LastIdc] = this.Flast_Idc;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_Ocp] = ocp_value;
			// The OLE date is split: the whole day number goes to fi1_Date1 and the day fraction ×
			// 10 to fi1_Date2, so a fraction of 0.25 is stored as 2.5.
			double now = System.DateTime.Now.ToOADate();
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_Date1] = System.Math.Truncate(now);
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_Date2] = (now - System.Math.Truncate(now)) * 10.0;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_Bcr] = this.ActiveRecord.BCR;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_Z1] = Iv;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_Z2] = Ev;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_15] = System.Math.Sqrt(Utils.Sqr(fra_realint / (double)(pointsPerFrame))
			   + Utils.Sqr(fra_realintdis / (double)(pointsPerFrame))) * k3q;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_16] = System.Math.Sqrt(Utils.Sqr(fra_imagint / (double)(pointsPerFrame))
			   + Utils.Sqr(fra_imagintdis / (double)(pointsPerFrame))) * k3d;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_cosx] = fra_realintdispure;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_sinx] = fra_realintpure;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_cosy] = fra_imagintdispure;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_siny] = fra_imagintpure;
			// Seconds elapsed since FStartTime, stored in the duration slot.
			double timepassed = this.NumberOfSecondsSince(this.FStartTime);
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_Duration] = timepassed;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_22] = this.ActiveRecord.Data1;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_23] = this.ActiveRecord.Data2;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_cos3x] = fra_reale2;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_sin3x] = fra_realint2;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_cos3y] = fra_image2;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_sin3y] = fra_imagint2;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_Data1] = this.ActiveRecord.Data1;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_Data2] = this.ActiveRecord.Data2;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_FraQual] = keyr;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_Ohr] = keyi;
			this.ActiveFraData.fra_osc_data[0, PacketProcessorData.fi1_Dummy] = FDummyNr;

			// fra_osc_data is allocated again at the start of each call, so this method never
			// writes into the array handed to an earlier result.
			result = new PacketProcessorData.ResultFraRecord
			{
				fra_osc_data = this.ActiveFraData.fra_osc_data,
				np = pointsPerFrame
			};
			this.IDFfra.IDFFraData.Add(result);
		}
	}
}
