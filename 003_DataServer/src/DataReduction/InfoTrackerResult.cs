namespace DataServer.DataReduction
{
    /// <summary>
    /// What MeasurementInfoTracker.ProcessRecord decided about the previously stored point: when
    /// update is set, that point (PointID) is kept for the reason newState.
    /// </summary>
    public class InfoTrackerResult
    {
        public MeasurementInfoTracker.RecordSaveState newState;
        public int PointID;
        public bool update;
    }
}
