using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CyvaLix;
using CyvaLix.DataTransform;
using CyvaLix.DataTransform.Interfaces;
using Xunit;
using static CyvaLix.Database;

namespace CyvaLixTests
{
    public class DatabaseTests
    {
        [Fact]
        public void OpenCheckAndClose_MissingFileFailsCleanly()
        {
            using (var db = new TestDb(open: false))
            {
                Assert.True(OpenDBHash(db.File, out db.Hash));
                Assert.True(DatabaseConnectionCheck(db.Hash));
                Assert.True(OpenDBHashNoInit(db.File, out int again));
                Assert.Equal(db.Hash, again);
                Assert.True(CloseDBHash(db.Hash));
                Assert.False(DatabaseConnectionCheck(db.Hash));
                Assert.True(OpenDBHashSingleID(db.File, 2, out db.Hash));
                Assert.True(DatabaseConnectionCheck(db.Hash));

                string missing = Path.Combine(db.Folder, "missing.idf.sqlite");
                Assert.False(OpenDBHash(missing, out int hash));
                Assert.Equal(-1, hash);
                Assert.False(File.Exists(missing));
            }
        }

        [Fact]
        public void VersionAndTestCalls()
        {
            Version version = typeof(Database).Assembly.GetName().Version;
            Assert.Equal("CyvaLix version " + version, Database.Version());
            Assert.Equal(version, GetVersionNumber());
            Assert.Equal(1, TestInteger());
            string text = "abc";
            TestString(ref text);
            Assert.Equal("abc test", text);
        }

        [Fact]
        public void StructureAndTimes()
        {
            using (var db = new TestDb())
            {
                int h = db.Hash;
                uint n = 0, m = 0;
                Assert.True(GetNumberOfMeasurementParts(h, 1, ref n)); Assert.Equal(2u, n);
                Assert.True(GetNumberOfCycles(h, 1, ref n)); Assert.Equal(2u, n);
                n = 12345;
                Assert.True(GetCyclesInMeasurement(h, 1, ref n)); Assert.Equal(2u, n);
                Assert.True(GetNumberOfUserCycles(h, 1, ref n)); Assert.Equal(1u, n);
                Assert.True(GetNumberOfTotalCycles(h, 1, ref n)); Assert.Equal(3u, n);
                Assert.True(GetNumberOfTasks(h, 1, ref n)); Assert.Equal(2u, n);
                Assert.True(GetNumberOfLevels(h, 1, ref n, ref m)); Assert.Equal(new[] { 2u, 2u }, new[] { n, m });
                Assert.True(GetUserCyclesPerCycle(h, 1, ref n)); Assert.Equal(1u, n);
                Assert.True(GetNumberOfPointsInMeasurement(h, 2, ref n)); Assert.Equal(13u, n);
                Assert.True(GetNumberOfPointsInMeasurementPart(h, 1, ref n)); Assert.Equal(2u, n);
                Assert.True(GetNumberOfChannelsInMeasurement(h, 1, ref n)); Assert.Equal(2u, n);
                Assert.True(GetFirstAndLastRowId(h, 2, ref n, ref m)); Assert.Equal(new[] { 5u, 17u }, new[] { n, m });
                Assert.Equal(new[] { 1, 2 }, GetMeasurementIDs(h));
                Assert.Equal(4, GetMaxPointId(h, 1));
                Assert.Equal(13, GetFraPointCount(h, 2));
                Assert.Equal(2, GetLatestTask(h, 1));

                TaskDistribution tasks = GetTaskDistribution(h, 1);
                Assert.Equal(1, tasks.Cycles);
                Assert.Equal(new[] { 1 }, tasks.ChargeTasksPerCycle[1]);
                Assert.Equal(new[] { 2 }, tasks.DisChargeTasksPerCycle[1]);

                DateTime start = default(DateTime);
                TimeSpan duration = default(TimeSpan);
                Assert.True(GetStartTime(h, 1, ref start));
                Assert.Equal(new DateTime(2024, 1, 31, 13, 5, 7), start);
                Assert.True(GetDuration(h, 1, ref duration));
                Assert.Equal(TimeSpan.FromSeconds(60), duration);

                int task = 0;
                Assert.Equal(DeviceState.EIS, GetLatestState(h, ref task));
                Assert.Equal(1, task);
                string info = "";
                Assert.True(GetGarteniaMethodInfo(h, 1, ref info));
                Assert.Equal("Z1;7;3.09;2024-01-31 13:05:07;2024-01-31 13:06:07;1.2.3", info);
            }
        }

        [Fact]
        public void ReadingData()
        {
            using (var db = new TestDb())
            {
                // The README's example: the points of measurement 1, then its latest state and point.
                int h = db.Hash;
                uint first = 0, last = 0;
                Assert.True(GetFirstAndLastRowId(h, 1, ref first, ref last));
                var points = new GarteniaPointData[last - first + 1];
                Assert.True(PointDataRead(h, PointDataType.PointData_XYZ, first, last, points, out uint length));
                Assert.Equal(4u, length);
                var meas = new GarteniaMeasData[1];
                Assert.True(MeasDataRead(h, 1, meas, 1));
                Assert.Equal(new[] { 2.0, 0.004, 0.4 }, new[] { meas[0].Time, meas[0].Current, meas[0].Potential });
                Assert.Equal(DeviceState.EIS, meas[0].LastStat);

                Assert.Equal(0.0, points[0].Q);
                Assert.Equal(new[] { 2, 2, 2 }, new[] { points[3].Level, points[3].Chan, points[3].MeasPart });
                Assert.Equal(1.5, points[3].MeasValue);
                var fraPoints = new GarteniaPointData[13];
                Assert.True(PointDataRead(h, PointDataType.PointData_FRA, 5, 17, fraPoints, out length));
                Assert.Equal(13u, length);
                Assert.Equal(1e5, fraPoints[0].Z);

                var fra = new GarteniaFraData[32];
                Assert.True(FraDataRead(h, 17, fra, 32));
                Assert.Equal(0.1, fra[0].Val, 9);
                Assert.Equal(TestDb.R0 + TestDb.R1 / (1 + Math.Pow(2 * Math.PI * 0.1 * 1e-3, 2)), fra[12].Val, 9);

                var page = new PointPagedData[2];
                int count = page.Length;
                Assert.True(GetPointPagedData(h, 1, 2, 2, 2, page, ref count));
                Assert.Equal(2, count);
                PointPagedData p = page[1];
                Assert.Equal(new object[] { 4u, 1, 1, 3, 0.5, 0.4, 0.004, "10mA", "New cycle" },
                    new object[] { p.PointID, p.EOvl, p.IOvl, p.retries, p.RelativeTime, p.Potential, p.Current, p.CurrentRange, p.StatusString });
                count = 2;
                Assert.True(GetPointUnpagedData(h, 1, 1, 2, page, ref count));
                Assert.Equal(new[] { "1mA", "New level" }, new[] { page[1].CurrentRange, page[1].StatusString });

                uint size = 0;
                Assert.True(AnalogDataCount(h, 1, 2, ref size)); Assert.Equal(4u, size);
                var analog = new GarteniaAnalogData[size];
                Assert.True(AnalogDataRead(h, 1, 2, analog, size));
                Assert.Equal(new object[] { 2, 2, 2.6, 1.0 }, new object[] { analog[3].pointid, analog[3].channel, analog[3].E, analog[3].X });
                Assert.True(OcpDataCount(h, 1, ref size)); Assert.Equal(2u, size);
                var ocp = new GarteniaOcpData[size];
                Assert.True(OcpDataRead(h, 1, ocp, size));
                Assert.Equal(new[] { 1.0, 0.21 }, new[] { ocp[1].T, ocp[1].E });
                Assert.True(PreDataCount(h, 1, ref size)); Assert.Equal(2u, size);
                var pre = new GarteniaPreData[size];
                Assert.True(PreDataRead(h, 1, pre, size));
                Assert.Equal(new[] { 1.0, 0.06, 0.002 }, new[] { pre[1].T, pre[1].Y, pre[1].Z });
                Assert.Equal(1, pre[1].MeasPart);
            }
        }

        [Fact]
        public void ReadingMethodParameters()
        {
            using (var db = new TestDb())
            {
                Assert.True(GetMethodParameterCount(db.Hash, 1, out int count));
                Assert.Equal(13, count);
                var parameters = new MethodParameter[count];
                Assert.True(GetMethodParameters(db.Hash, 1, parameters));
                Assert.Contains(parameters, x => x.Key == "Technique" && x.Value == "ChronoAmperometry");
                Assert.Equal("1\tCH1:\tCC" + Environment.NewLine, GetInfoMethodParametersForTask(db.Hash, 1, 1, new[] { "Tasks.Label", "Tasks.Mode" }));

                var keys = new MethodParameter[4];
                Assert.True(GetKeyMethodParameters(db.Hash, 2, keys, 2));
                Assert.Equal(new[] { "Frequencies.freq[1]", "Frequencies", "Frequencies.freq[13]", "Amplitude" }, keys.Select(x => x.Key));
                Assert.Equal(new[] { "100.00 kHz", "13", "100.00 mHz", "10.00 mV" }, keys.Select(x => x.Value.Replace(',', '.')));
            }
        }

        [Fact]
        public void AnalysisInIdfAndCalcFiles()
        {
            using (var db = new TestDb())
            {
                int h = db.Hash, fit = 0, meas = 0, part = 0, type = 0;
                uint rows = 0;
                string desc = "", k = "", v = "";
                uint id = AnalysisWrite(h, false, -1, 1, 0, 5, 1, 4, "peaks");
                Assert.Equal(1u, id);
                Assert.True(AnalysisDataWrite(h, false, (int)id, "Ip;Ep", "1e-3;0.25"));
                Assert.True(AnalysisRead(h, false, (int)id, ref fit, ref meas, ref part, ref type, ref rows, ref desc));
                Assert.Equal(new object[] { 1, 5, 2u, "peaks" }, new object[] { meas, type, rows, desc });
                Assert.True(AnalysisDataRead(h, false, (int)id, ref k, ref v));
                Assert.Equal("Ip;Ep|1e-3;0.25", k + "|" + v);
                Assert.True(AnalysisPeakCount(h, 1, ref rows)); Assert.Equal(2u, rows);
                Assert.True(AnalysisPeakRead(h, 1, ref k, ref v));
                Assert.Equal("Ep;Ip|0.25;1e-3", k + "|" + v);

                uint calcId = AnalysisWrite(h, true, 7, 2, 3, 1, 5, 17, "fit");
                Assert.Equal(1u, calcId);
                Assert.True(File.Exists(db.File.Replace(".idf", ".calc")));
                Assert.True(AnalysisDataWrite(h, true, (int)calcId, "Fit;Fit.Par[1];Fit.Value[1];Fit.Unit[1]", "1;R0;10.5;Ohm"));

                // Reopening reads the calc file and closes that connection; the calc calls open it again.
                CloseDBHash(h);
                Assert.True(OpenDBHash(db.File, out db.Hash));
                Assert.True(AnalysisRead(db.Hash, true, (int)calcId, ref fit, ref meas, ref part, ref type, ref rows, ref desc));
                Assert.Equal(new object[] { 7, 2, 3, 1, 4u, "fit" }, new object[] { fit, meas, part, type, rows, desc });
                FitParData par = GetFitParData(db.Hash)[1].Single();
                Assert.Equal(new object[] { "R0", 10.5, "Ohm" }, new object[] { par.Par, par.Value, par.Unit });
            }
        }

        [Fact]
        public void AnalysesReadOnlyTheirOwnRows()
        {
            using (var db = new TestDb())
            {
                int h = db.Hash;
                Assert.True(AnalysisDataWrite(h, true, 1, "Fit;Fit.Par[1];Fit.Value[1];Fit.Unit[1];Fit.Par[2];Fit.Value[2];Fit.Unit[2]", "2;R0;10;Ohm;R1;100;Ohm"));
                Assert.True(AnalysisDataWrite(h, true, 2, "Fit;Fit.Par[1];Fit.Value[1];Fit.Unit[1]", "1;L;0.002;H"));
                Assert.Equal(new[] { 2, 1 }, GetFitParData(h).Values.Select(x => x.Count));

                // A type 5 analysis without data still joins as one row with a NULL key.
                db.Exec("INSERT INTO analysis VALUES (1,1,'peaks',5),(2,1,'none',5); INSERT INTO analysis_data VALUES (1,'Ip','1e-3'),(1,'Ep','0.25')");
                string k = "", v = "";
                Assert.True(AnalysisPeakRead(h, 1, ref k, ref v));
                Assert.Equal("Ep;Ip|0.25;1e-3", k + "|" + v);
            }
        }

        [Fact]
        public void DrtThroughTheTool()
        {
            using (var db = new TestDb())
            {
                int h = db.Hash;
                uint drtId = 0, count = 0;
                Assert.True(DtrAnalyseCan(h));
                Assert.True(DtrAnalyseProcess(h, 2, 5, 17, "", ref drtId));
                Assert.Equal(1u, drtId);

                Assert.True(DrtDataRead_EisCount(h, drtId, ref count)); Assert.Equal(13u, count);
                var eis = new GarteniaDrtData_Eis[count];
                Assert.True(DrtDataRead_EisData(h, (int)drtId, 4, eis, count));
                Assert.All(eis, e => Assert.InRange(e.YAxis1, e.YAxis2 * 0.9, e.YAxis2 * 1.1));

                Assert.True(DrtDataRead_DrtCount(h, drtId, ref count)); Assert.Equal(61u, count);
                var drt = new GarteniaDrtData_Drt[count];
                Assert.True(DrtDataRead_DrtData(h, (int)drtId, 1, drt, count));
                Assert.InRange(drt.OrderBy(d => d.Yaxis).Last().Xaxis, 3e-4, 3e-3);
                Assert.InRange(double.Parse((string)db.Scalar("SELECT drt_R FROM drt_Analyse"), CultureInfo.InvariantCulture), 9.0, 11.0);

                Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(typeof(Database).Assembly.Location), "DRT_*"));
            }
        }

        [Fact]
        public void TransformsOnReadData()
        {
            Assert.Equal(DataTransformType._translin, GetDatatransformType("A + B*y"));
            Assert.Equal(DataTransformType._none, GetDatatransformType("A+B*y"));

            IDataTransformList list = CreateDatatransformList();
            IDataTransform linear = list.Add();
            linear.transformType = DataTransformType._translin;
            linear.A = 1; linear.B = 2; linear.y = Column.Analog1; linear.targetColumn = Column.Analog1;
            IDataTransform withX = list.Add();
            withX.transformType = GetDatatransformType("A + B*y + C*x");
            withX.y = Column.Analog1; withX.x = Column.Potential; withX.targetColumn = Column.Analog1;

            IDataTransformService service = GetAnalogDatatransformService("A + B*y");
            var columns = new[] { Column.Time, Column.Analog1 };
            service.CheckTransformListApplicable(list, columns);
            Assert.True(linear.applied);
            Assert.False(withX.applied);

            using (var db = new TestDb())
            {
                var analog = new GarteniaAnalogData[4];
                Assert.True(AnalogDataRead(db.Hash, 1, 2, analog, 4));
                Assert.Equal(1 + 2 * 2.6, service.ApplyTransForm(linear, new[] { analog[3].X, analog[3].E }, columns), 9);
                Assert.Equal(2.6, service.ApplyTransForm(CreateAnalogDatatransform(), analog[3].X, analog[3].E, 0));
            }
        }

        [Fact]
        public void UnknownHandleAndMissingRowsFailOrKeepValues()
        {
            uint n = 7, m = 7;
            Assert.False(GetNumberOfMeasurementParts(-1, 1, ref n));
            Assert.False(MeasDataRead(-1, 1, new GarteniaMeasData[1], 1));
            Assert.False(PointDataRead(-1, PointDataType.PointData_XYZ, 1, 4, new GarteniaPointData[4], out uint length));
            Assert.Empty(GetMeasurementIDs(-1));
            Assert.True(CloseDBHash(-1));
            using (var db = new TestDb())
            {
                // No parts in level 9: MAX gives NULL and leaves the value, COUNT gives 0.
                Assert.True(GetNumberOfUserCyclesInLevel(db.Hash, 1, 9, ref n, ref m));
                Assert.Equal(new[] { 0u, 7u }, new[] { n, m });
                // Reads stop at the array the caller gives: too small fails, a capacity caps.
                Assert.False(AnalogDataRead(db.Hash, 1, 2, new GarteniaAnalogData[2], 2));
                int count = 1;
                Assert.True(GetPointUnpagedData(db.Hash, 1, 1, 4, new PointPagedData[1], ref count));
                Assert.Equal(1, count);
            }
        }

        [Fact]
        public void PointAndAnalogReadsKeepRangeCapacityAndLevel()
        {
            using (var db = new TestDb())
            {
                db.Exec("UPDATE measurementpart SET level = 3 WHERE measurementpart_id = 1");
                var analog = new GarteniaAnalogData[2];
                Assert.True(AnalogDataRead(db.Hash, 1, 1, analog, 2));
                Assert.Equal(new[] { 3, 3 }, analog.Select(a => a.level));

                // Measurement 2 starts at point 5; measurement 1 keeps its first point.
                var page = new PointPagedData[4];
                int count = 4;
                Assert.True(GetPointUnpagedData(db.Hash, 2, 5, 6, page, ref count));
                Assert.Equal(new[] { 5u, 6u }, page.Take(count).Select(p => p.PointID));
                count = 4;
                Assert.True(GetPointPagedData(db.Hash, 1, 1, 2, 2, page, ref count));
                Assert.Equal(new[] { 1u, 2u, 3u, 4u }, page.Take(count).Select(p => p.PointID));
            }
        }

        [Fact]
        public void MissingTimesFallBackToMetadataAndPoints()
        {
            using (var db = new TestDb())
            {
                DateTime start = default(DateTime), end = default(DateTime);
                TimeSpan duration = default(TimeSpan);
                Assert.True(GetStartTime(db.Hash, 2, ref start));
                Assert.Equal(new DateTime(2024, 1, 31, 13, 5, 7), start);
                Assert.False(GetEndTime(db.Hash, 2, ref end));
                Assert.True(GetDuration(db.Hash, 2, ref duration));
                Assert.Equal(TimeSpan.FromSeconds(12), duration);
            }
        }

        [Fact]
        public void OlderFileVersionsReadTheOlderColumns()
        {
            using (var db = new TestDb(version: 6))
            {
                var points = new GarteniaPointData[4];
                Assert.True(PointDataRead(db.Hash, PointDataType.PointData_XYZ, 1, 4, points, out uint length));
                Assert.Equal(new object[] { 1, 0.0 }, new object[] { points[3].Chan, points[3].MeasValue });
                uint channels = 0;
                Assert.True(GetNumberOfChannelsInMeasurement(db.Hash, 1, ref channels));
                Assert.Equal(1u, channels);
            }
        }

        [Fact]
        public void TechniqueDecidesWhichColumnsArePotentialAndCurrent()
        {
            using (var db = new TestDb(open: false))
            {
                db.Exec("UPDATE method SET v = 'ChronoPotentiometry' WHERE measurement_id = 1 AND k = 'Technique'");
                Assert.True(OpenDBHash(db.File, out db.Hash));
                var meas = new GarteniaMeasData[1];
                Assert.True(MeasDataRead(db.Hash, 1, meas, 1));
                Assert.Equal(new[] { 0.004, 0.4 }, new[] { meas[0].Potential, meas[0].Current });

                // A BiStat chronoamperometry keeps the second current in z and has no potential.
                db.Exec("UPDATE method SET v = CASE k WHEN 'Technique' THEN 'ChronoAmperometry' ELSE 'true' END WHERE measurement_id = 1 AND k IN ('Technique', 'BiStat')");
                CloseDBHash(db.Hash);
                Assert.True(OpenDBHash(db.File, out db.Hash));
                Assert.True(MeasDataRead(db.Hash, 1, meas, 1));
                Assert.Equal(new[] { 0.0, 0.004 }, new[] { meas[0].Potential, meas[0].Current });
            }
        }
    }
}
