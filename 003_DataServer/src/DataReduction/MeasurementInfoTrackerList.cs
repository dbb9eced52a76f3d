namespace DataServer.DataReduction
{
    /// <summary>
    /// One tracker per parallel channel, indexed by the 0-based WEX channel.
    /// </summary>
    public class MeasurementInfoTrackerList
    {
        public MeasurementInfoTracker[] MeasurementInfoTracker;
    }
}
