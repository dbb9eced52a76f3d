/*
 * Bit flags for extra data parts, combinable, e.g. OCP | OSC is 6.
 */
using System;

namespace CyvaLix
{
    [Flags]
    internal enum ExtraDataParts
    {
        NONE = 0,
        Pretreatment = 1,
        OCP = 2,
        OSC = 4,
        CorrosionRateMonitor = 8,
        MulitCycle = 16,
        BiPot = 32
    }
}
