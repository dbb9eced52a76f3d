using System.Collections.Generic;

namespace Shared
{
    /// <summary>
    /// Ids and record sizes of the measurement stream that the device sends. ThreadReadFromDevice
    /// splits a frame of a listed id into records of the listed size; PacketProcessor.RawToData
    /// decodes each record. Multi-byte values are little-endian; "f6" is the device's 6-byte float
    /// (Utils.Float6toDouble).
    /// </summary>
    public static class SharedConstants
    {
        /// <summary>Data point, the 16 bytes of PacketProcessorData.MeasurementDataStruct.</summary>
        public const int DATA_RECORD = 0x64;
        /// <summary>
        /// Data point with real values, 32 bytes: type, flags, X (I) float32 @2, Y (E) float32 @6,
        /// Data1 float32 @10, Data2 float32 @14, CR @18, BCR @19, status @20, packflags @21,
        /// Q float32 @22, time (intervals) uint32 @26, config1 @30, config2 @31.
        /// </summary>
        public const int FLOAT_RECORD = 0x66;
        /// <summary>Idle sample between measurements, layout of DATA_RECORD (flags = booster type).</summary>
        public const int IDLE_RECORD = 0x69;
        /// <summary>Idle sample with real values, layout of FLOAT_RECORD (flags = booster type).</summary>
        public const int IDLE_FLOAT_RECORD = 0x6A;
        /// <summary>
        /// DC record with time, 32 bytes: packcode, flags, status, CR, time uint32 @4, X f6 @8,
        /// Y f6 @14, Q f6 @20, analog 1 int16 @26, analog 2 int16 @28, 2 spare bytes.
        /// </summary>
        public const int DC_RECORD = 0x63;
        /// <summary>DC record (packcode 2) followed by an FRA frame of 32 integer pairs: 320 bytes.</summary>
        public const int DC_FRA_RECORD = 0x43;
        /// <summary>DC record with real values (FLOAT_RECORD layout, type = packcode).</summary>
        public const int DC_FLOAT_RECORD = 0x6B;
        /// <summary>
        /// FLOAT_RECORD followed by an FRA frame at 32: 2 spare bytes, np, ncycles, clock divisor,
        /// msg, divisor, level, mode (uint16 each), 16 spare bytes, then np (32) float32 re/im pairs: 320 bytes.
        /// </summary>
        public const int FDATA_RECORD = 115;
        /// <summary>FDATA_RECORD with the peripheral imaginary parts from byte 320 on: 576 bytes.</summary>
        public const int FRA_ANIN_RECORD = 0x61;
        /// <summary>One E/I point in real values, 16 bytes: E float32, I float32, 4 spare, CR, BCR, status, flags.</summary>
        public const int EI_SINGLE_RECORD = 0x71;
        /// <summary>32 channel record: DATA_RECORD followed by 96 uint16 channel codes, 208 bytes.</summary>
        public const int WE32_RECORD = 0x77;
        /// <summary>WE32_RECORD where channel n + 32 holds the second point of channel n.</summary>
        public const int WE32_DUAL_RECORD = 0x57;
        /// <summary>32 channel record with 24 bit codes: DATA_RECORD followed by 96 x 3 bytes, 304 bytes.</summary>
        public const int WE32_24_RECORD = 0x78;
        /// <summary>32 channel record in real values: FLOAT_RECORD followed by 128 float32, 544 bytes.</summary>
        public const int WE32_FLOAT_RECORD = 0x58;
        /// <summary>Pulse record, 16 bytes: time uint32, X1, Y1, X2, Y2, A1, A2 uint16.</summary>
        public const int PULSE_RECORD = 0x75;
        /// <summary>Scale record for pulse data, 8 x f6: offX, offY, scaleX, scaleY, offA1, offA2, scaleA1, scaleA2.</summary>
        public const int SCALE_RECORD = 0x6C;
        /// <summary>Data scale record, 40 bytes: 8 float32 (scale/offset X, Y, A1, A2) and 8 setting bytes.</summary>
        public const int DATA_SCALE_RECORD = 0x4C;
        /// <summary>End of an OCP monitor cycle, 2 bytes (cycle number).</summary>
        public const int END_CYCLE_RECORD = 0x6E;
        /// <summary>Next potential step, 2 bytes: the DAC code.</summary>
        public const int NEXT_POT_RECORD = 0x76;
        /// <summary>Realtime Rs/Cs frame, 8 uint16.</summary>
        public const int RSCS_FRAME_RECORD = 0x52;
        /// <summary>Fast scan point made by the host from the fast scan card, 8 bytes: X, Y uint16.</summary>
        public const int FAST_SCAN_POINT = 0xF5;

        public static Dictionary<int, int> MAP_PACKETID_SIZE = new Dictionary<int, int>();

        static SharedConstants()
        {
            MAP_PACKETID_SIZE[(int)DataServer.PacketID.PEXE] = 32;
            MAP_PACKETID_SIZE[(int)DataServer.PacketID.PEXEND] = 32;
            MAP_PACKETID_SIZE[(int)DataServer.PacketID.OFF_DATA] = 16;
            MAP_PACKETID_SIZE[(int)DataServer.PacketID.PRE_DATA] = 16;
            MAP_PACKETID_SIZE[(int)DataServer.PacketID.ADC12_RESPONSE] = 3;
            MAP_PACKETID_SIZE[(int)DataServer.PacketID.ADC12_RESULT] = 12;
            MAP_PACKETID_SIZE[DATA_RECORD] = 16;
            MAP_PACKETID_SIZE[FLOAT_RECORD] = 32;
            MAP_PACKETID_SIZE[IDLE_RECORD] = 16;
            MAP_PACKETID_SIZE[IDLE_FLOAT_RECORD] = 32;
            MAP_PACKETID_SIZE[DC_RECORD] = 32;
            MAP_PACKETID_SIZE[DC_FRA_RECORD] = 320;
            MAP_PACKETID_SIZE[DC_FLOAT_RECORD] = 32;
            MAP_PACKETID_SIZE[FDATA_RECORD] = 320;
            MAP_PACKETID_SIZE[FRA_ANIN_RECORD] = 576;
            MAP_PACKETID_SIZE[EI_SINGLE_RECORD] = 16;
            MAP_PACKETID_SIZE[WE32_RECORD] = 208;
            MAP_PACKETID_SIZE[WE32_DUAL_RECORD] = 208;
            MAP_PACKETID_SIZE[WE32_24_RECORD] = 304;
            MAP_PACKETID_SIZE[WE32_FLOAT_RECORD] = 544;
            MAP_PACKETID_SIZE[PULSE_RECORD] = 16;
            MAP_PACKETID_SIZE[SCALE_RECORD] = 48;
            MAP_PACKETID_SIZE[DATA_SCALE_RECORD] = 40;
            MAP_PACKETID_SIZE[END_CYCLE_RECORD] = 2;
            MAP_PACKETID_SIZE[NEXT_POT_RECORD] = 2;
            MAP_PACKETID_SIZE[RSCS_FRAME_RECORD] = 16;
        }
    }
}
