using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CybeZo.Stubs;
using Xunit;

namespace CybeZo.Tests
{
    /// <summary>
    /// The program's own device, calibrator and run code against the stand-ins of
    /// stubs/bench.cfg.
    /// </summary>
    public class RunTests
    {
        // The calibrator at 127.0.0.1:5001: the bench's calibrator, but a test may answer some
        // commands itself (null: no reply).
        private static Func<string, string> calAnswer;

        public RunTests()
        {
            Stand.BenchUp();
            // calAnswer is null only before the first test, so Listen runs once. The lambda reads
            // calAnswer on every command, so later reassignments reach the running listener.
            if (calAnswer == null) Bench.Listen("127.0.0.1", 5001, s => calAnswer(s), false);
            // This comes after the null check, so it undoes any answer function a previous test
            // left behind.
            calAnswer = Bench.Calibrator;
        }

        private static string Log(string sDir, string sName)
        {
            return File.ReadAllText(Path.Combine(sDir, sName));
        }

        /// <summary>
        /// Builds a one-point positive calibration with a single channel: device 0, module 1, the
        /// given port and target pressure.
        /// </summary>
        private static CalPressPoint OnePoint(string sTarget, int nPort)
        {
            Channel channel = new Channel { DeviceNum = 0, ModuleNum = 1, PortNum = nPort };
            return new CalPressPoint { bPos = true, nNumPts = 1, point = new[] { new Point { TargetPress = sTarget, nNumChan = 1, channel = new[] { channel } } } };
        }

        [Fact]
        public void DeviceKeepsItsSettingsAndScansTheAppliedPressure()
        {
            string sDir = Stand.Copy("FieldRad"), sErrorMsg = "";
            FileSupport fileSupport = new FileSupport();
            fileSupport.SetBaseDir(sDir);
            ActionProgress prog = new ActionProgress();
            TestDef testDef = new TestDef();
            Assert.True(new SetUpTest().ReadFile(Path.Combine(sDir, "FieldRad.td"), testDef, ref sErrorMsg));
            Device[] dev = { new Device(fileSupport, prog) };
            // The device type and the first device address come from the test definition.
            Assert.True(dev[0].Open(testDef.sDevType, testDef.sIpAdd[0]));
            dev[0].GetListP(0, testDef, prog);
            // GetListP fills the module serial numbers from what the device reports.
            Assert.Equal("4102", testDef.sModSn[0, 1]);
            // The original settings are read before NewSettings changes them, so
            // ReplaceOriginalSettings can put them back later. The run uses PSI, and the device
            // returns to KPA afterwards.
            dev[0].GetOriginalSettings(testDef);
            dev[0].NewSettings(0, testDef);

            Calibrator calibrator = new Calibrator(fileSupport, prog, Path.Combine(sDir, "CalNet15.cd"), testDef, dev, new Unit(), true);
            CalPressPoint cpp = OnePoint("10", 2);
            calibrator.SetPress(cpp, 0);
            dev[0].GetData(0, 0, cpp, false, testDef, calibrator);
            // ActPress is a string, so it is converted and compared to three decimal places.
            Assert.Equal(10, Convert.ToSingle(cpp.point[0].ActPress), 3);
            // The stand-in's tables are off by 0.3 % until a calibration is saved.
            Assert.InRange(cpp.point[0].channel[0].fData, 9.99, 10.04);
            // The channel temperature must round to 25 at one decimal place.
            Assert.Equal(25, cpp.point[0].channel[0].fTemp, 1);

            Scanner rad = Stand.Scanner("127.0.0.5");
            Assert.Equal("PSI", rad.Value("UNITSCAN"));
            dev[0].ReplaceOriginalSettings(testDef);
            Assert.Equal(new[] { "KPA", "1", "0" }, new[] { rad.Value("UNITSCAN"), rad.Value("EU"), rad.Value("ZC") });
            calibrator.Close();
            dev[0].Close();
            // Every exchange in this run got its reply, so the log records no timeout.
            Assert.DoesNotContain("timeout", Log(sDir, "PressCalGen.log"));
        }

        /// <summary>
        /// An absolute SPC4000 measures the offset of a differential port, leaving out a read that
        /// timed out; a stability poll that times out counts as not stable.
        /// </summary>
        [Fact]
        public void CalibratorLeavesOutTheReadsThatTimeOut()
        {
            string sDir = Stand.Copy("FieldRad"), sErrorMsg = "";
            FileSupport fileSupport = new FileSupport();
            fileSupport.SetBaseDir(sDir);
            TestDef testDef = new TestDef();
            new SetUpTest().ReadFile(Path.Combine(sDir, "FieldRad.td"), testDef, ref sErrorMsg);
            string sCal = Path.Combine(sDir, "Peer.cd");
            File.WriteAllLines(sCal, new[] { "Peer.cd", "", "Automatic Absolute (SPC4000)", "3", "30", "Network", "", "", "1", "0.05", "False", "30", "127.0.0.1", "5001" });
            int nRp = 0;
            // The short-circuit increments nRp only on "3RP", so the first 3RP read gets no reply
            // and every later command goes to Bench.Calibrator.
            calAnswer = s => s == "3RP" && nRp++ == 0 ? null : Bench.Calibrator(s);
            Calibrator calibrator = new Calibrator(fileSupport, new ActionProgress(), sCal, testDef, new Device[8], new Unit(), true);
            CalPressPoint cpp = OnePoint("5", 2);
            calibrator.SetPress(cpp, 0);
            calibrator.Close();
            // The offset still equals the bench atmosphere to three places, so the read that got
            // no reply did not enter it.
            Assert.Equal(Bench.fAtm, cpp.point[0].fOffset, 3);
            // The differential pressure reached equals the 5 psi target.
            Assert.Equal(5, Bench.fDiffPress, 3);

            File.WriteAllLines(sCal, new[] { "Peer.cd", "", "Automatic Gauge (SPC4000)", "1", "15", "Network", "", "", "0", "0.05", "False", "15", "127.0.0.1", "5001" });
            int nStable = 0;
            // Only the first STABLE? poll goes unanswered.
            calAnswer = s => s == "STABLE?" && nStable++ == 0 ? null : Bench.Calibrator(s);
            calibrator = new Calibrator(fileSupport, new ActionProgress(), sCal, testDef, new Device[8], new Unit(), true);
            calibrator.SetPress(OnePoint("5", 2), 0);
            calibrator.Close();
            // nStable counts every STABLE? poll. A count of 5 to 20 shows polling went on after
            // the unanswered poll, and that it ended.
            Assert.InRange(nStable, 5, 20);
        }

        /// <summary>
        /// A device that closes its connection ends a read of more lines than it sent.
        /// </summary>
        [Fact]
        public void DeviceReadEndsWhenTheDeviceCloses()
        {
            // HELLO is answered with two lines, and the handler throws on BYE.
            Bench.Listen("127.0.0.8", 23, s => s == "BYE" ? throw new IOException() : "ONE\r\nTWO", false);
            FileSupport fileSupport = new FileSupport();
            fileSupport.SetBaseDir(Stand.Copy("data"));
            Device dev = new Device(fileSupport, new ActionProgress());
            Assert.True(dev.Open("DSA", "127.0.0.8"));
            // Both commands go out in one Snd, separated by a carriage return.
            dev.Snd("HELLO\rBYE", 0);
            string[] sLines = null;
            // Rcv runs on its own thread so that a read that never ends fails the Join after 10
            // seconds instead of hanging the test. IsBackground keeps a stuck thread from holding
            // the process open.
            Thread reader = new Thread(delegate () { sLines = dev.Rcv(10); }) { IsBackground = true };
            reader.Start();
            Assert.True(reader.Join(10000));
            // Only two lines arrive before the close, and the third slot of the ten is null.
            Assert.Equal(new[] { "ONE", "TWO", null }, sLines.Take(3));
            dev.Close();
        }

        /// <summary>
        /// An Ethernet CPM starts the calibration sequence; the blank dwell of the second sequence,
        /// which is not used, is not read.
        /// </summary>
        [Fact]
        public void ControlStartsTheSequenceOnTheCpm()
        {
            string sDir = Stand.Copy("data");
            FileSupport fileSupport = new FileSupport();
            fileSupport.SetBaseDir(sDir);
            DoDef doDef = new DoDef();
            new SetUpDout().ReadFile(Path.Combine(sDir, "Dout.dod"), doDef);
            // Sequence 2 is chosen with a zero dwell; the second sequence keeps the blank value
            // the file gives it.
            doDef.sCalSeq1 = "2";
            doDef.sCalDwell1 = "0";
            Assert.True(new Command(fileSupport, new ActionProgress()).Control(true, doDef, new TestDef(), new Device[8], new Unit(), sDir));
            Assert.Equal("START 2", Stand.Scanner("127.0.0.4").lstRcv.Last());
        }

        [Fact]
        public void GroupReportTakesMoreRowsThanAnInt16Counts()
        {
            string sFile = Path.Combine(Stand.Copy("data"), "Ar1.dat");
            // The file has 33000 data rows, one more header-free block than Int16.MaxValue (32767)
            // can count.
            File.WriteAllLines(sFile, new[] { "File Ar1.dat", "Type DSA", "Date 12/14/2026", "Time 10:00", "Name Ar1", "Range 15", "Points 1", "P 5" }
                .Concat(Enumerable.Repeat("1001 1 5.001 15 0.1", 33000)));
            List<string> lstFiles = new List<string> { sFile };
            Report report = new Report();
            GroupReport gr = report.MakeGroupReport(lstFiles);
            Assert.Equal(33000, gr.nNumPts);
            report.MakeGroupCsvFile(lstFiles, gr);
            // Every one of the 33000 rows for sensor 1001, channel 1 must appear in the CSV
            // written beside the .dat file.
            Assert.Equal(33000, File.ReadAllLines(Directory.GetFiles(Path.GetDirectoryName(sFile), "Ar*.CSV").Single()).Count(s => s.StartsWith("1001,1,")));
        }

        /// <summary>
        /// Main's run of the field calibration sample: reports, the field-cal engine's table
        /// uploaded and filled, and the save of the ticked device.
        /// </summary>
        [Fact]
        public void FieldCalibrationRunsFromStartToEnd()
        {
            string sDir = Stand.Copy("FieldRad");
            Scanner rad = Stand.Scanner("127.0.0.5");
            // The scanner is shared between tests, so its command count and save count are noted
            // first, and only what this run adds is checked.
            int nFrom = rad.lstRcv.Count, nSaves = rad.nSaves;
            Stand.Ui(delegate
            {
                Main main = new Main();
                main.Show();
                main.OpenTest(Path.Combine(sDir, "FieldRad.td"));
                Button btnStart = Stand.Find<Button>(main, "btnStart");
                btnStart.PerformClick();
                // The delegate runs until Start is enabled again, clicking Done on each SaveSelect
                // dialog that is open.
                Stand.Pump(() => btnStart.Enabled, 900, delegate
                {
                    foreach (SaveSelect saveSelect in Stand.Open<SaveSelect>()) Stand.Find<Button>(saveSelect, "btnDone").PerformClick();
                });
                main.Close();
            });

            string[] sAr = File.ReadAllLines(Directory.GetFiles(sDir, "Ar*.CSV").Single());
            string[] sVal = File.ReadAllLines(Directory.GetFiles(sDir, "Val*.CSV").Single());
            Assert.Equal("As Received Report", sAr[1]);
            // 16 ports at -5 and 5 psi, all within tolerance after the calibration.
            Assert.Equal(32, sVal.Skip(8).Count());
            // Each row must show serial 4101 or 4102, port 1 to 8, range 15, a target of ±5 and a
            // reading within ±5.0099.
            Assert.All(sVal.Skip(8), s => Assert.Matches("^410[12],[1-8],15.0000,-?5.0000,-?5.00[0-9]{2},", s));
            Assert.All(sVal.Skip(8), s => Assert.DoesNotContain("****", s));
            Assert.True(File.Exists(Path.Combine(sDir, "M4102_Val.CSV")));

            List<string> lstRcv = rad.lstRcv.Skip(nFrom).ToList();
            // This finds the INSERT line for point -10.00000 of channel 4102-8.
            int nInsert = lstRcv.FindIndex(s => s.StartsWith("INSERT") && s.Contains(" 4102-8 -10.00000 "));
            int nFill = lstRcv.IndexOf("FILL");
            // The range rejects -1, so the insert must have been sent, and it must come before
            // FILL.
            Assert.InRange(nInsert, 0, nFill);
            // The last SAVE or INSERT is a SAVE, so the save follows every insert.
            Assert.Equal("SAVE", lstRcv.Last(s => s == "SAVE" || s.StartsWith("INSERT")));
            // The run saves exactly once.
            Assert.Equal(nSaves + 1, rad.nSaves);
            Assert.DoesNotContain("timeout", Log(sDir, "PressCalGen.log"));
        }

        [Fact]
        public void RunStopsWithAMessageWhenADeviceDoesNotOpen()
        {
            string sDir = Stand.Copy("FieldRad");
            string sTest = Path.Combine(sDir, "FieldRad.td");
            // Only the device address is changed, to one the test expects not to open.
            File.WriteAllText(sTest, File.ReadAllText(sTest).Replace("127.0.0.5", "127.0.0.9"));
            Stand.Ui(delegate
            {
                Main main = new Main();
                main.Show();
                main.OpenTest(sTest);
                Button btnStart = Stand.Find<Button>(main, "btnStart");
                btnStart.PerformClick();
                string sShown = "";
                Stand.Pump(() => btnStart.Enabled, 60, delegate
                {
                    // The message box is found by its title and closed so that the run can end.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Text == "Calibration stopped").ToList())
                    {
                        sShown = f.Text;
                        f.Close();
                    }
                });
                Assert.Equal("Calibration stopped", sShown);
                // After the stop, Open Test is enabled again.
                Assert.True(Stand.Find<Button>(main, "btnOpenTest").Enabled);
                main.Close();
            });
            Assert.Contains("Could not open device 127.0.0.9", Log(sDir, "ErrorGen.log"));
            // The run stopped before any Zero step reached the calibration log.
            Assert.DoesNotContain("Zero", Log(sDir, "PressCalGen.log"));
        }

        /// <summary>
        /// A manual calibrator asks for the barometer and the reading in Main's dialogs and
        /// waits for Next on each.
        /// </summary>
        [Fact]
        public void ManualCalibratorTakesTheOperatorsReadings()
        {
            string sDir = Stand.Copy("ManualDsa"), sErrorMsg = "";
            FileSupport fileSupport = new FileSupport();
            fileSupport.SetBaseDir(sDir);
            TestDef testDef = new TestDef();
            new SetUpTest().ReadFile(Path.Combine(sDir, "ManualDsa.td"), testDef, ref sErrorMsg);
            // CalMan15.cd defines a manual calibrator.
            Calibrator calibrator = new Calibrator(fileSupport, new ActionProgress(), Path.Combine(sDir, "CalMan15.cd"), testDef, new Device[8], new Unit(), true);
            CalPressPoint cpp = OnePoint("10", 2);
            Stand.Ui(delegate
            {
                Main main = new Main();
                main.Show();
                // SetPressManCal blocks until Next is clicked, so it runs on a worker thread while
                // the UI thread pumps the dialogs.
                Thread worker = new Thread(delegate () { calibrator.SetPressManCal(main, cpp, 0, false); });
                worker.Start();
                string[] sReadings = { "14.7", "x", "24.69" };
                int nNext = 0;
                Stand.Pump(() => !worker.IsAlive, 20, delegate
                {
                    // The first reading goes to the barometer dialog, and later ones go to the
                    // pressure dialog.
                    Form dialog = nNext == 0 ? (Form)main.manGetBaro : main.manGetPress;
                    // The nNext limit stops input after the three prepared readings.
                    if (dialog.Visible && nNext < 3)
                    {
                        Stand.Find<TextBox>(dialog, "txtPress").Text = sReadings[nNext++];
                        Stand.Find<Button>(dialog, "btnNext").PerformClick();
                    }
                });
                // "x" is no reading: Next keeps the dialog and the run waiting.
                Assert.Equal(3, nNext);
                // The 10 psi gauge target plus the 14.7 barometer reading gives 24.700 to apply.
                // PortNum 2 is shown as Port 3.
                Assert.Contains("apply 24.700", Stand.Find<Label>(main.manGetPress, "labPoint").Text);
                Assert.Contains("Port 3", Stand.Find<Label>(main.manGetPress, "labPoint").Text);
                main.Close();
            });
            // The entered 24.69 minus the 14.7 barometer reading gives 9.99.
            Assert.Equal(9.99, Convert.ToSingle(cpp.point[0].ActPress), 2);
        }
    }
}
