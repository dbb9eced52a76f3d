namespace DataServer
{
    static class InstrumentDriver
    {
        /// <summary>
        /// Special independent-potential (IP) hardware, as reported in DeviceRecord.IPType.
        /// </summary>
        internal enum DeviceSpecialIP
        {
            hasIndependentPotential = 1,
            hasHighpowerGalvanostat = 2,
            hasHighpowerPotential = 3,
            hasIndependentPotentialBooster = 4
        }
    }
}
