/*
 * Holds a storage file's location, an abort flag and read counters, with helpers that let derived
 * classes take a superpacket size limit from a user environment variable and write a frame size as
 * four big-endian bytes.
 */
using System;
using System.Xml.Serialization;
using System.Timers;

using NLog;

namespace DataServer
{
	class StorageBase
	{
		#region Constants
		private const int ReadCounterTimerInterval = 10; // milliseconds
		#endregion

		#region Shared Properties
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		#endregion

		#region Public Properties
		public string Filepath { get; set; }
		public string Filename { get; set; }

		// Filename for IDF file, including path
		public string FilenameIDF { get; set; }

		public bool MethodAborted { get; set; }
		private int ReadCounter { get; set; }
		private int ReadBytesCounter { get; set; }
		#endregion

		#region Protected Methods
		/// <summary>
		/// The caller's value is kept when the variable is missing; int.Parse throws on text that
		/// is not a number.
		/// </summary>
		protected void InitSuperPackets(ref int MaximumSuperPacketSize)
		{
			string superpacketsize = Environment.GetEnvironmentVariable(
				"superpacketsize",
				EnvironmentVariableTarget.User);
			if (superpacketsize != null)
			{
				MaximumSuperPacketSize = int.Parse(superpacketsize);
			}
		}

		/// <summary>
		/// The most significant byte goes first, so 0x01020304 becomes 01 02 03 04; buf must hold
		/// at least four bytes.
		/// </summary>
		protected void EncodeFrameSize(int frameSize, byte[] buf)
		{
			buf[0] = (byte)(0xFF & (frameSize >> 24));
			buf[1] = (byte)(0xFF & (frameSize >> 16));
			buf[2] = (byte)(0xFF & (frameSize >> 8));
			buf[3] = (byte)(0xFF & frameSize);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Timer handler that sets both read counters back to zero.
		/// </summary>
		private void OnReadCounterEvent(object sender, ElapsedEventArgs e)
		{
			ReadCounter = 0;
			ReadBytesCounter = 0;
		}
		#endregion
	}
}
