namespace DataServer
{
    /// <summary>
    /// Packet ids of the device protocol. A frame is 3C, size (payload + 3, LE), id (LE), payload, 3E.
    /// Host commands carry an upper-case letter in the high byte, the device answers with the lower-case
    /// one (C_RESPONSE to WRITE_MEM, M_RESPONSE to RECEIVE_METHOD, DEVICE_RECORD to GENERIC_REQUEST,
    /// CHARS_OUT to CHARS_IN). Two-letter ids are host-only packets that never reach the device. The
    /// measurement stream the device sends uses single-byte ids; their record sizes are in
    /// Shared.SharedConstants.MAP_PACKETID_SIZE.
    /// </summary>
    public enum PacketID
    {
        /// <summary>A raw byte outside any frame (handshake replies 'A' and 'a').</summary>
        GET_FW_VERSION = -1,

        WRITE_MEM = 0x4300,
        C_RESPONSE = 0x6300,
        GENERIC_REQUEST = 0x5000,
        DEVICE_RECORD = 0x7000,
        CHARS_IN = 0x5100,
        CHARS_OUT = 0x7100,
        RECEIVE_METHOD = 0x4D00,
        M_RESPONSE = 0x6D00,
        START_RUN0 = 0x5200,
        /// <summary>The start packet with the PC date and time (the T packet).</summary>
        START_RUN1 = 0x5400,
        TVAR = START_RUN1,
        SET_MODE = 0x5300,
        /// <summary>Line control packet (DTR, RTS, handshake, CBUS), handled by the driver.</summary>
        FAST_SCAN_MODE = 0x494F,
        ABORT_FS = 0x4146,

        /// <summary>
        /// Start record of a measurement, 32 bytes: century, year, month, day, hour, minute,
        /// second, millisecond, mux channel int16 @8, interval f6 @12, step f6 @18 (0 = as set).
        /// </summary>
        PEXE = 0x65,
        /// <summary>End record of a measurement, 32 bytes, date and time as in PEXE.</summary>
        PEXEND = 0x7A,
        /// <summary>
        /// Open circuit record, 16 bytes: X f6, Y (E) f6, CR, BCR, status, flags (1 OCP, 2 and 3
        /// pretreatment, 4 Eoc point).
        /// </summary>
        OFF_DATA = 0x6F,
        /// <summary>Pretreatment record, 16 bytes, as OFF_DATA.</summary>
        PRE_DATA = 0x74,
        /// <summary>Cycle counter, 3 bytes.</summary>
        ADC12_RESPONSE = 0x79,
        /// <summary>
        /// Progress record, 12 bytes: level, cycle, step, sequence index, sequence depth, user
        /// cycle (uint16 each); the host makes one from each ADC12_RESPONSE.
        /// </summary>
        ADC12_RESULT = 0x67,
        EOM = 0xFFFF,

        RMETHOD = 0x4D54,
        UPDATE_PACKET = 0x5551,
        UPDATE_PARAMETERS = 0x5550,
        RECEIVE_BATCH = 0x424D,
        ABORT_BATCH = 0x4241,
        EOB = 0x4245,
        REFERENCE_RAW_FILE = 0x5246,
        CLEAR_CALIBRATION = 0x4343
    }

    public enum Mode
    {
        STANDBY = 0
    }

    /// <summary>
    /// Byte 0 of a FAST_SCAN_MODE packet; byte 4 is the value (1 = on).
    /// </summary>
    public enum IOControlCommand
    {
        SETDTR = 1,
        SETRTS = 2,
        GETOVR = 3,
        SETHANDSHAKE = 4,
        RESET = 5,
        SETCBUS = 6
    }

    /// <summary>
    /// Sent by the client as one byte in ABORT_BATCH; a higher code aborts more.
    /// </summary>
    public enum BatchAbortCode
    {
        None,
        Line,
        BatchAfterMeasurement,
        Batch
    }
}
