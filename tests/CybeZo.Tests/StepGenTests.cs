using System;
using System.IO;
using System.Linq;
using CybeZo.Stubs;
using Xunit;

namespace CybeZo.Tests
{
    /// <summary>
    /// The step plan StepGen makes of the set-up in data/: two DSA units, each with a
    /// differential and a gauge port on one calibrator, and two temperatures.
    /// </summary>
    public class StepGenTests
    {
        private readonly TestDef testDef = new TestDef();
        private readonly TempDef tempDef = new TempDef();
        private readonly PortDef[,,] portDef = new PortDef[8, 8, 64];
        private readonly StepGen stepGen = new StepGen();
        private readonly string sDir = Stand.Copy("data");
        private readonly FileSupport fileSupport = new FileSupport();
        private readonly ActionProgress prog = new ActionProgress();
        private bool[,] bDsaTdBlank = new bool[8, 16];

        public StepGenTests()
        {
            fileSupport.SetBaseDir(sDir);
            stepGen.SetLogFile(fileSupport);
            stepGen.SetProg(prog);
            Assert.True(stepGen.FillDefs(Path.Combine(sDir, "Test.td"), new SetUpTest(), testDef, new SetUpMod(), new ModDef[8, 8],
                new SetUpPort(), portDef, new SetUpCal(), new SetUpTemp(), tempDef, new UniqueCals(), ""));
        }

        private static string[] Targets(CalPressPoint cpp)
        {
            return cpp.point.Select(p => p.TargetPress).ToArray();
        }

        [Fact]
        public void FillPlansTheRangesAndPointsOfEachStage()
        {
            Assert.True(testDef.bAbsInTest);
            Assert.Equal("", testDef.sBaroFileName);

            stepGen.Fill("Cal", testDef, tempDef, portDef, ref bDsaTdBlank);
            Assert.Equal(new float[] { 10, 40 }, stepGen.control.tempPoint.Select(t => t.fTargetTemp));
            TempPoint tempPoint = stepGen.control.tempPoint[1];
            Assert.Equal("Cal.cd", tempPoint.cppn.Single().CalDefFileName);
            Assert.Equal(new[] { "-10" }, Targets(tempPoint.cppn[0]));
            Assert.Equal(new[] { "2.5", "5", "10" }, Targets(tempPoint.cppp.Single()));
            // 10 psi is a point of both ports of both units.
            Assert.Equal(new[] { "0 0", "0 1", "1 0", "1 1" }, tempPoint.cppp[0].point[2].channel.Select(c => c.DeviceNum + " " + c.PortNum));

            stepGen.Fill("Val", testDef, tempDef, portDef, ref bDsaTdBlank);
            Assert.Equal(25, stepGen.control.tempPoint.Single().fTargetTemp);
            Assert.Equal(new[] { "-5" }, Targets(stepGen.control.tempPoint[0].cppn[0]));
            Assert.Equal(new[] { "7.5" }, Targets(stepGen.control.tempPoint[0].cppp[0]));
        }

        /// <summary>
        /// The gauge port's 2.5 psi is found after the differential port's 5 and 10 and sorts
        /// first; its gauge flag must go with it.
        /// </summary>
        [Fact]
        public void GaugeFlagsStayWithTheirPressuresWhenSorted()
        {
            stepGen.Fill("Cal", testDef, tempDef, portDef, ref bDsaTdBlank);
            Assert.Equal(new[] { true, false, false }, stepGen.control.tempPoint[0].cppp[0].point.Select(p => p.bGauge));
        }
    
        /// <summary>
        /// The table file a DSA full calibration uploads: each channel's counts-to-temperature
        /// line from its point 0 counts, then the inserts of every temperature with the negative
        /// points written negative.
        /// </summary>
        [Fact]
        public void DsaTableFileHoldsTheTemperatureFitAndTheInserts()
        {
            testDef.bSecOrderForDsa = false;
            stepGen.Fill("Cal", testDef, tempDef, portDef, ref bDsaTdBlank);
            foreach (TempPoint tempPoint in stepGen.control.tempPoint)
            {
                foreach (Point point in tempPoint.cppn.Concat(tempPoint.cppp).SelectMany(cpp => cpp.point))
                {
                    point.ActPress = point.TargetPress.TrimStart('-');
                    foreach (Channel channel in point.channel)
                    {
                        channel.fData = 1000 + 1000 * Convert.ToSingle(point.TargetPress);
                        channel.fTemp = 8000 + 100 * tempPoint.fTargetTemp;
                    }
                }
            }
            Device device = new Device(fileSupport, prog);
            device.MakeMnB(1, stepGen, testDef, prog, sDir, bDsaTdBlank);
            device.WriteDsaListAndInsert(1, testDef, stepGen, new BaseDirs { sBaseDataPath = sDir, sBaseDefPath = sDir }, bDsaTdBlank);

            string[] sLines = File.ReadAllLines(Path.Combine(sDir, "DSA3217_1002.dat"));
            Func<string, float> value = sName => Convert.ToSingle(sLines.Single(s => s.StartsWith("SET " + sName + " ")).Split(' ')[2]);
            Assert.Equal(100, value("TEMPM1"), 2);
            Assert.Equal(8000, value("TEMPB1"), 1);
            Assert.Equal(new[] { "INSERT 10 0 -10.00000 -9000 M", "INSERT 10 1 2.50000 3500 M", "INSERT 40 0 10.00000 11000 M" },
                sLines.Where(s => s == "INSERT 10 0 -10.00000 -9000 M" || s == "INSERT 10 1 2.50000 3500 M" || s == "INSERT 40 0 10.00000 11000 M"));
            Assert.Equal(2 * 5, sLines.Count(s => s.StartsWith("INSERT")));

            // With channel 0's reading in place of channel 1's, channel 1's fit fails and it gets
            // the 1 and 0 defaults, not channel 0's terms.
            foreach (Channel channel in stepGen.control.tempPoint.SelectMany(t => t.cppp[0].point[0].channel).Where(c => c.DeviceNum == 1)) channel.PortNum = 0;
            device.MakeMnB(1, stepGen, testDef, prog, sDir, bDsaTdBlank);
            device.WriteDsaListAndInsert(1, testDef, stepGen, new BaseDirs { sBaseDataPath = sDir, sBaseDefPath = sDir }, bDsaTdBlank);
            sLines = File.ReadAllLines(Path.Combine(sDir, "DSA3217_1002.dat"));
            Assert.Equal(new float[] { 100, 1, 0 }, new[] { value("TEMPM0"), value("TEMPM1"), value("TEMPB1") });
        }

        /// <summary>
        /// The upload sends the table file's INSERT and TEMP lines, skips a line of one word, and
        /// fills the table.
        /// </summary>
        [Fact]
        public void DsaUploadSkipsALineOfOneWord()
        {
            Stand.BenchUp();
            File.WriteAllLines(Path.Combine(sDir, "DSA3217_1002.dat"), new[] { "SET TEMPM0 100", "INSERT 10 0 -10.00000 -9000 M", "CALCTEMP", "INSERT 40 0 10.00000 11000 M" });
            testDef.sUpLoadDwell = "0";
            testDef.bSecOrderForDsa = false;
            Device device = new Device(fileSupport, prog);
            Assert.True(device.Open(testDef.sDevType, testDef.sIpAdd[1]));
            Scanner dsa = Stand.Scanner("127.0.0.3");
            int nFrom = dsa.lstRcv.Count;
            Assert.True(device.UploadDsaMBandInsert(1, testDef, prog, new BaseDirs { sBaseDataPath = sDir, sBaseDefPath = sDir }));
            device.Close();
            Assert.Equal(new[] { "SET TEMPM0 100", "INSERT 10 0 -10.00000 -9000 M", "INSERT 40 0 10.00000 11000 M", "FILL" }, dsa.lstRcv.Skip(nFrom).Where(s => !s.StartsWith("DELETE")));
        }
    }
}
