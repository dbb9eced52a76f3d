/*
 * Numbers each instrument model and each device type, so that a value moves between these enums
 * and the Thrift ones by an integer cast rather than by matching names.
 */
namespace DataServer.Device
{
    /// <summary>
    /// Instrument models; the numbers equal those of ThriftDataServer.DeviceName, which
    /// DeviceSettingsDtoMapper casts to.
    /// </summary>
    public enum DeviceName
    {
        /// <summary>
        /// Zero is the default of any DeviceName field or array element that was never set, so a
        /// model that was not filled in reads as Unknown.
        /// </summary>
        Unknown = 0,
        CompactStat = 1,
        CompactStat2 = 2,
        DModule20V = 3,
        DModule2_5A = 4,
        DModule500mA1 = 5,
        DModule500mA10 = 6,
        DemoStat = 7,
        GarteniaStat = 8,
        GarteniaStat2 = 9,
        GarteniaStat20V = 10,
        GarteniaStatXR = 11,
        GarteniaStatXRE = 12,
        HE80 = 13,
        IviCycleC1000 = 14,
        IviCycleC3000 = 15,
        IviCycleD1000 = 16,
        IviCycleD3000 = 17,
        IviCyle200 = 18,
        IviCyle30 = 19,
        OctoStat200 = 20,
        OctoStat200DC = 21,
        OctoStat30 = 22,
        OctoStat5000 = 23,
        PipTestBoard = 24,
        PocketStat = 25,
        PocketStat2 = 26,
        PocketStatDC = 27,
        QModule = 28,
        QuadChannelDemoStat = 29,
        RegenCycler = 30,
        SModule10A = 31,
        SModule10V2_5A = 32,
        SModule10V5A = 33,
        SModule20A = 34,
        SModule20V2A = 35,
        SModule30V2A = 36,
        SModule50V1A = 37,
        Vertex100mA = 38,
        Vertex10A = 39,
        Vertex1A = 40,
        Vertex20A = 41,
        Vertex20V = 42,
        Vertex20V1A = 43,
        Vertex30V = 44,
        Vertex30V1A = 45,
        Vertex50V = 46,
        Vertex50V1A = 47,
        Vertex5A = 48,
        VertexC = 49,
        VertexIO = 50,
        VertexNo10nA = 51,
        VertexOne = 52,
        XP10 = 53,
        XP20 = 54,
        /// <summary>
        /// The values run without gaps from 0 to 55, so any integer in that range casts to a named
        /// model; a number outside it still casts, but names no member.
        /// </summary>
        XP40 = 55
    }

    /// <summary>
    /// Same numbers as ThriftDataServer.DeviceType.
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// Zero is the default, so a DeviceType that was never set reads as XStat.
        /// </summary>
        XStat = 0,
        XStat2 = 1
    }
}
