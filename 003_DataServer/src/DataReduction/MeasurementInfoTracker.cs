/*
 * Decides, point by point, how each measurement point is kept, while tracking the running Y and Z
 * extremes of the current measurement. ProcessRecord is called once per point. It widens the
 * ranges and checks whether the step from the previous point reaches a fraction of those ranges.
 * It may then revise the state of the previous point before it picks the state of the current one.
 * The previous point's part ID, Y, Z and ID are kept between calls, so results depend on call
 * order. Reset starts a new measurement, and DoubleThreshold loosens the step limit.
 */
using System;

namespace DataServer.DataReduction
{
    public class MeasurementInfoTracker
    {
        /// <summary>
        /// State given to a point. NewMeasurement means no point has been seen since the last
        /// Reset; the other values give the reason a point is saved.
        /// </summary>
        public enum RecordSaveState
        {
            SavedForProgress = 0,
            SavedForCycle = 1,
            SavedForLimit = 2,
            NewMeasurement = 3,
        }

        /// <summary>
        /// Holds the previous point's part ID, Y and Z, written by CopyPoint; only these three
        /// fields are updated.
        /// </summary>
        private PacketProcessorData.IDFPointRecord LastPoint;
        private int LastPointID;
        private double _MaxY;
        private double _MaxZ;
        private double _MinY;
        private double _MinZ;
        /// <summary>
        /// Fraction of the current range that a single step must reach to trigger a limit. It
        /// starts at 0.1 after Reset and is raised by DoubleThreshold.
        /// </summary>
        private double Threshhold;

        public double RangeZ;
        public double RangeY;

        /// <summary>
        /// State chosen for the most recently processed point; the next ProcessRecord call reports
        /// it back for that point.
        /// </summary>
        public RecordSaveState state = RecordSaveState.NewMeasurement;

        public double MaxY
        {
            get { return _MaxY; }
        }

        public double MaxZ
        {
            get { return _MaxZ; }
        }

        public double MinY
        {
            get { return _MinY; }
        }

        public double MinZ
        {
            get { return _MinZ; }
        }

        public ulong PointCount { get; set; }

        /// <summary>
        /// Counts points like PointCount, but ResetPurgeCount can clear it on its own.
        /// </summary>
        public ulong PurgeCount { get; private set; }

        public MeasurementInfoTracker()
        {
            LastPoint = default(PacketProcessorData.IDFPointRecord);
            Reset();
        }

        public void Reset()
        {
            LastPointID = 0;
            _MaxY = 0.0;
            _MaxZ = 0.0;
            _MinY = 0.0;
            _MinZ = 0.0;
            Threshhold = 0.1;
            state = RecordSaveState.NewMeasurement;
            PointCount = 0;
            ResetPurgeCount();
        }

        public void ResetPurgeCount()
        {
            PurgeCount = 0;
        }

        public InfoTrackerResult ProcessRecord(PacketProcessorData.IDFPointRecord CurrentPoint, int PointID)
        {
            // The result describes the previous point, not CurrentPoint: its ID and the state it
            // was given. update stays false unless the switch below revises that state.
            InfoTrackerResult result = new InfoTrackerResult { newState = state, PointID = LastPointID, update = false };
            PointCount++;
            PurgeCount++;
            // Both calls read state before it is reassigned below, so on the first point after
            // Reset the ranges start at that point and no limit is reported.
            UpdateRanges(CurrentPoint);
            bool limitTriggered = CheckLimits(CurrentPoint);

            switch (state)
            {
                case RecordSaveState.SavedForProgress:
                    // A point saved only for progress is upgraded to SavedForCycle when the new
                    // point has a different part ID, or to SavedForLimit when the new point's step
                    // crosses the limit.
                    if (CurrentPoint.MeasurementPartID == LastPoint.MeasurementPartID)
                    {
                        if (limitTriggered)
                        {
                            result.update = true;
                            result.newState = RecordSaveState.SavedForLimit;
                        }
                    }
                    else
                    {
                        result.update = true;
                        result.newState = RecordSaveState.SavedForCycle;
                    }
                    break;
                default:
                    break;
            }

            state = GetNextState(CurrentPoint, limitTriggered);
            // Must come after CheckLimits and GetNextState, which both compare against the
            // previous point.
            CopyPoint(CurrentPoint, PointID);
            return result;
        }

        public void DoubleThreshold()
        {
            // Each call doubles the fraction, capped at 0.99: 0.1, 0.2, 0.4, 0.8, then 0.99.
            Threshhold = Math.Min(0.99, Threshhold * 2.0);
        }

        private void CopyPoint(PacketProcessorData.IDFPointRecord currentPoint, int PointID)
        {
            LastPointID = PointID;
            LastPoint.MeasurementPartID = currentPoint.MeasurementPartID;
            LastPoint.Y = currentPoint.Y;
            LastPoint.Z = currentPoint.Z;
        }

        private RecordSaveState GetNextState(PacketProcessorData.IDFPointRecord CurrentPoint, bool LimitTriggered)
        {
            // The order of checks sets priority: the first point and a part change both give
            // SavedForCycle ahead of a limit trigger, and any other point is kept for progress.
            RecordSaveState nextState = RecordSaveState.SavedForProgress;
            if (state == RecordSaveState.NewMeasurement)
            {
                nextState = RecordSaveState.SavedForCycle;
            }
            else if (CurrentPoint.MeasurementPartID != LastPoint.MeasurementPartID)
            {
                nextState = RecordSaveState.SavedForCycle;
            }
            else if (LimitTriggered)
            {
                nextState = RecordSaveState.SavedForLimit;
            }
            return nextState;
        }

        private void UpdateRanges(PacketProcessorData.IDFPointRecord CurrentPoint)
        {
            if (state == RecordSaveState.NewMeasurement)
            {
                _MaxY = CurrentPoint.Y;
                _MaxZ = CurrentPoint.Z;
                _MinY = CurrentPoint.Y;
                _MinZ = CurrentPoint.Z;
                RangeY = 0.0;
                RangeZ = 0.0;
                return;
            }

            _MaxY = Math.Max(CurrentPoint.Y, _MaxY);
            _MaxZ = Math.Max(CurrentPoint.Z, _MaxZ);
            _MinY = Math.Min(CurrentPoint.Y, _MinY);
            _MinZ = Math.Min(CurrentPoint.Z, _MinZ);
            // The ranges already include the current point, and the limit check that follows uses
            // them.
            RangeY = Math.Abs(_MaxY - _MinY);
            RangeZ = Math.Abs(_MaxZ - _MinZ);
        }

        private bool CheckLimits(PacketProcessorData.IDFPointRecord CurrentPoint)
        {
            bool triggered = false;
            if (state != RecordSaveState.NewMeasurement)
            {
                double limitY = Threshhold * RangeY;
                double limitZ = Threshhold * RangeZ;
                double deltaY = CurrentPoint.Y - LastPoint.Y;
                double deltaZ = CurrentPoint.Z - LastPoint.Z;
                // Example: with Threshhold 0.1 and RangeY 10, limitY is 1, so a Y step of 1.5 in
                // either direction triggers; a step on either axis alone is enough.
                bool overY = Math.Abs(deltaY) >= limitY;
                bool overZ = Math.Abs(deltaZ) >= limitZ;
                triggered = overY | overZ;
            }
            return triggered;
        }
    }
}
