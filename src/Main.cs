/*
 * Opens a test definition and, on Start, runs its calibration on a background thread. Run reads
 * every definition through StepGen.FillDefs, and SetUp opens the devices, the oven and the
 * barometer. Then, for each task chosen in the task list (as received, calibration, validation),
 * it rebuilds the step plan and lets RunPoints drive temperatures, ranges and points; calibration
 * ends with Upload, and the other two end with MakeReports. The definition fields, dev, stepGen,
 * command, doDef and oven are filled by Run and SetUp and read by the later steps. The worker
 * touches controls only through UiCall, and the two manual dialogs share evNext with WaitForNext
 * to block the worker until the operator presses Next.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace CybeZo
{
    /// <summary>
    /// Main window. It shows the task sequence (Nav), the file tree of the opened test
    /// (SetUpTree), the progress and calibrator panels, opens the calibrator editor and the loop
    /// test, and runs the calibration of the opened test on a worker thread.
    /// </summary>
    public class Main : Form
    {
        private TaskList taskList = new TaskList();
        private FileSupport fileSupport = new FileSupport();
        private BaseDirs baseDirs = new BaseDirs();
        private UniqueCals uniqueCals = new UniqueCals();
        private Report report = new Report();
        /// <summary>
        /// Created anew by each run; oven stays null unless the test is a full calibration, and the
        /// null checks in RunPoints and in Run's finally block rely on that.
        /// </summary>
        private StepGen stepGen;
        private Command command;
        private Oven oven;

        /// <summary>
        /// Readers handed to FillDefs and the tree; the Calibrators button opens its own SetUpCal
        /// and does not touch setUpCal.
        /// </summary>
        private SetUpTest setUpTest = new SetUpTest();
        private SetUpMod setUpMod = new SetUpMod();
        private SetUpPort setUpPort = new SetUpPort();
        private SetUpCal setUpCal = new SetUpCal();
        private SetUpTemp setUpTemp = new SetUpTemp();
        private SetUpDout setUpDout = new SetUpDout();

        private TestDef testDef = new TestDef();
        /// <summary>
        /// Sized for at most 8 devices, 8 by 8 modules and 64 ports a module; every device loop
        /// indexes dev up to testDef.nNumDev, so that count must not exceed 8.
        /// </summary>
        private ModDef[,] modDef = new ModDef[8, 8];
        private PortDef[,,] portDef = new PortDef[8, 8, 64];
        private TempDef tempDef = new TempDef();
        private DoDef doDef;
        private Device[] dev = new Device[8];
        /// <summary>
        /// Filled by stepGen.Fill through ref for each group and passed to the DSA upload steps.
        /// </summary>
        private bool[,] bDsaTdBlank = new bool[8, 16];

        /// <summary>
        /// "" means no test has been opened yet; btnStart_Click refuses to start in that case.
        /// </summary>
        private string sTestFileName = "";
        private Thread workThread;
        /// <summary>
        /// Set by the Next button of either manual dialog; WaitForNext waits on it.
        /// </summary>
        private AutoResetEvent evNext = new AutoResetEvent(false);

        public ManGetBaro manGetBaro;
        public ManGetPress manGetPress;

        private Nav nav;
        private SetUpTree setUpTree;
        private ActionProgress prog;
        private Unit unit;
        private SaveSelect saveSelect;
        private Button btnOpenTest;
        private Button btnStart;
        private Button btnSetUpCal;
        private Button btnLoopTest;

        public Main()
        {
            InitializeComponent();
            // Both dialogs get the same evNext, so Next on either one releases the single
            // WaitForNext caller.
            manGetBaro = new ManGetBaro(evNext);
            manGetPress = new ManGetPress(evNext);

            // Nav and SetUpTree are borderless forms shown inside this window.
            nav = new Nav(taskList);
            setUpTree = new SetUpTree();
            // A Form must have TopLevel off before it can be added to another control's Controls,
            // or WinForms throws.
            nav.TopLevel = false;
            nav.Location = new System.Drawing.Point(4, 36);
            setUpTree.TopLevel = false;
            setUpTree.Location = new System.Drawing.Point(280, 36);
            this.Controls.Add(nav);
            this.Controls.Add(setUpTree);
            // Child forms are hidden until shown, even after they are added to Controls.
            nav.Show();
            setUpTree.Show();
        }

        /// <summary>
        /// Method <c>OpenTest</c> makes sFileName the test to run and shows its file tree
        /// </summary>
        public void OpenTest(string sFileName)
        {
            // Only the path is kept here; the run rereads all definitions from it through FillDefs
            // when Start is pressed.
            sTestFileName = sFileName;
            this.Text = "CybeZo - " + sFileName;
            setUpTree.Generate(sFileName, setUpTest, testDef, setUpMod, modDef);
        }

        private void btnOpenTest_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog { Filter = "Test Definition Files (*.td)|*.td" };
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                OpenTest(openFileDialog1.FileName);
            }
        }

        private void btnSetUpCal_Click(object sender, EventArgs e)
        {
            // A new editor window opens on each click, independent of the running test.
            new SetUpCal().Show(this);
        }

        private void btnLoopTest_Click(object sender, EventArgs e)
        {
            new LoopTest().Show(this);
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            if (sTestFileName == "")
            {
                MessageBox.Show(this, "Open a test definition first", "CybeZo");
                return;
            }
            // Both buttons stay off while the worker uses sTestFileName and the shared
            // definitions; Run's finally block turns them back on.
            btnStart.Enabled = false;
            btnOpenTest.Enabled = false;
            workThread = new Thread(new ThreadStart(Run));
            // A background thread does not keep the process alive, so closing the window ends a
            // run in progress.
            workThread.IsBackground = true;
            workThread.Start();
        }

        //************************************************************************
        //     Manual calibrator, called from the run's worker thread
        //************************************************************************

        public void ShowManGetBaro()
        {
            // Shown modeless on the UI thread, so the worker goes on to WaitForNext instead of
            // blocking inside Show.
            UiCall(delegate { manGetBaro.Show(this); });
        }

        public void ShowManGetPress()
        {
            UiCall(delegate { manGetPress.Show(this); });
        }

        /// <summary>
        /// Blocks the run until the operator presses Next on the dialog shown.
        /// </summary>
        public void WaitForNext()
        {
            // An AutoResetEvent lets one Set release one wait and then resets; a Next pressed
            // before this call is kept and releases the next wait at once.
            evNext.WaitOne();
        }

        //************************************************************************
        //     The calibration run, on the worker thread
        //************************************************************************

        private void Run()
        {
            // The definitions, data and reports all live in the folder of the test file.
            string sDir = Path.GetDirectoryName(sTestFileName);
            // Starts at 0 so that, when FillDefs fails, the finally block has no devices to close.
            int nNumDev = 0;
            // Cleared so that the oven of an earlier run is neither used nor closed again.
            oven = null;
            try
            {
                HighLight("Start");
                // The log file is cleared and restarted in the test's folder, and both base paths
                // point to that same folder.
                fileSupport.SetBaseDir(sDir);
                fileSupport.DeleteLogFile();
                fileSupport.ErrorLogInit("MAIN", "Starting test " + sTestFileName);
                baseDirs.sBaseDataPath = sDir;
                baseDirs.sBaseDefPath = sDir;

                HighLight("SetUp");
                stepGen = new StepGen();
                stepGen.SetLogFile(fileSupport);
                stepGen.SetProg(prog);
                if (!stepGen.FillDefs(sTestFileName, setUpTest, testDef, setUpMod, modDef, setUpPort, portDef, setUpCal, setUpTemp,
                    tempDef, uniqueCals, ""))
                {
                    Stop("Could not read the set up files of " + sTestFileName);
                    return;
                }
                // Read only after FillDefs succeeds; devices SetUp never reached stay null, and
                // the finally block skips them.
                nNumDev = testDef.nNumDev;
                if (!SetUp(sDir))
                {
                    return;
                }

                // Groups always run in the order As Received, Calibration, Validation, and each
                // one rebuilds the step plan with Fill before its points run.
                if (taskList.bAsReceived)
                {
                    HighLight("AsReceived");
                    stepGen.Fill("Ar", testDef, tempDef, portDef, ref bDsaTdBlank);
                    if (!RunPoints("Ar", false, sDir)) return;
                    HighLight("ArReport");
                    MakeReports(true, sDir);
                }

                if (taskList.bCal)
                {
                    HighLight("Cal");
                    stepGen.Fill("Cal", testDef, tempDef, portDef, ref bDsaTdBlank);
                    nav.EnableTemp(oven != null);
                    if (!RunPoints("Cal", true, sDir)) return;
                    HighLight("Upload");
                    // Calibration data is uploaded right after the calibration points, before any
                    // validation runs on the new tables.
                    if (!Upload(sDir)) return;
                }

                if (taskList.bVal)
                {
                    HighLight("Val");
                    stepGen.Fill("Val", testDef, tempDef, portDef, ref bDsaTdBlank);
                    if (!RunPoints("Val", false, sDir)) return;
                    HighLight("ValReport");
                    MakeReports(false, sDir);
                }

                HighLight("SaveData");
                // Invoke waits until the modal dialog closes, so saveSelect.bSaveDev is set by the
                // time the loop below reads it.
                UiCall(delegate
                {
                    saveSelect = new SaveSelect();
                    saveSelect.SetConfig(testDef);
                    saveSelect.ShowDialog(this);
                });
                for (int d = 0; d < nNumDev; d++)
                {
                    // The original settings go back on every device, whether or not its data is
                    // saved.
                    dev[d].ReplaceOriginalSettings(testDef);
                    if (saveSelect.bSaveDev[d])
                    {
                        dev[d].StartSave(d, testDef);
                        dev[d].EndSave(d, testDef);
                    }
                }
                prog.Title("Calibration of " + testDef.sFileName + " done");
            }
            catch (Exception e)
            {
                // The whole exception goes to the error log, while the operator sees only its
                // message.
                fileSupport.ErrorLog("MAIN", "Run stopped Ex " + e.ToString());
                Stop("Run stopped: " + e.Message);
            }
            finally
            {
                // This block also runs after each early return taken through Stop, so devices,
                // oven and buttons are always restored.
                HighLight("End");
                for (int d = 0; d < nNumDev; d++)
                {
                    if (dev[d] != null) dev[d].Close();
                }
                if (oven != null) oven.Close();
                UiCall(delegate
                {
                    btnStart.Enabled = true;
                    btnOpenTest.Enabled = true;
                });
            }
        }

        /// <summary>
        /// Opens and sets up the devices, keeping the settings and tables they came with, opens
        /// the oven for a full calibration and reads the barometer when the test has absolute
        /// ports.
        /// </summary>
        private bool SetUp(string sDir)
        {
            doDef = new DoDef();
            // DefLine turns a "-" or empty name into " ", and that value means the test has no
            // digital output file.
            if (testDef.sDoDef != " " && !setUpDout.ReadFile(sDir + "\\" + testDef.sDoDef, doDef))
            {
                return Stop("Could not read the digital output file " + testDef.sDoDef);
            }
            command = new Command(fileSupport, prog);

            for (int d = 0; d < testDef.nNumDev; d++)
            {
                prog.Title("Setting up device " + testDef.sIpAdd[d]);
                dev[d] = new Device(fileSupport, prog);
                // bCon records the connection; the first failure stops the setup, and devices
                // opened before it are closed by Run's finally block.
                testDef.bCon[d] = dev[d].Open(testDef.sDevType, testDef.sIpAdd[d]);
                if (!testDef.bCon[d])
                {
                    return Stop("Could not open device " + testDef.sIpAdd[d]);
                }
                dev[d].SetSuper(d, testDef);
                dev[d].GetListP(d, testDef, prog);
                // The settings a device came with are read before NewSettings changes them, so
                // ReplaceOriginalSettings can restore them at the end of the run.
                dev[d].GetOriginalSettings(testDef);
                dev[d].NewSettings(d, testDef);
                dev[d].GetTable(d, testDef, prog, sDir, sDir);
            }

            if (testDef.sCalType == "Full Calibration")
            {
                // Without a full calibration oven stays null, and the runs do no temperature
                // control.
                oven = new Oven(fileSupport, prog, sDir + "\\" + testDef.sOvenFileName, testDef, dev, unit, sDir);
            }

            // Absolute ports are zeroed to the barometer (CALB) in each zero cal.
            if (testDef.bAbsInTest && testDef.sBaroFileName != "")
            {
                // This calibrator is opened only to take the barometer reading and is closed right
                // after.
                Calibrator baro = new Calibrator(fileSupport, prog, sDir + "\\" + testDef.sBaroFileName, testDef, dev, unit, true);
                if (baro.IsMan())
                {
                    // With a manual barometer the run waits for the operator to type a reading and
                    // press Next.
                    ShowManGetBaro();
                    WaitForNext();
                    testDef.fLatestBaro = manGetBaro.GetPress();
                }
                else
                {
                    testDef.fLatestBaro = baro.ReadBaro();
                }
                baro.Close();
                fileSupport.Log("MAIN", "Barometer " + testDef.fLatestBaro.ToString());
            }

            // Compared as text, so only exactly "True" makes the run wait for OK.
            if (testDef.sWaitForOk == "True")
            {
                UiCall(delegate { MessageBox.Show(this, "Press OK to start the calibration of " + testDef.sFileName, "CybeZo"); });
            }
            return true;
        }

        /// <summary>
        /// Runs every temperature, range and point of the step plan stepGen holds for sGroup
        /// ("Ar", "Cal" or "Val"). bRaw reads counts instead of engineering units.
        /// </summary>
        private bool RunPoints(string sGroup, bool bRaw, string sDir)
        {
            // For each temperature: oven to the target, control pressure on, optional zero cal,
            // negative ranges, positive ranges, control pressure off.
            for (int t = 0; t < stepGen.control.nNumTempPts; t++)
            {
                TempPoint tempPoint = stepGen.control.tempPoint[t];
                if (sGroup == "Cal")
                {
                    nav.SetTemp(t + 1, stepGen.control.nNumTempPts);
                }
                if (oven != null)
                {
                    // GoToTemp's result is stored in the plan as the temperature actually reached.
                    tempPoint.fActualTemp = oven.GoToTemp(tempPoint.fTargetTemp, 0);
                }

                HighLight(sGroup + "ControlPressureOn");
                // A failure stops the whole group; Run sees false and returns.
                if (!command.Control(true, doDef, testDef, dev, unit, sDir))
                {
                    return Stop("Could not switch the control pressure on");
                }

                // Calibration reads raw counts, so only As Received and Validation zero the
                // devices.
                if (sGroup != "Cal" && !testDef.bNoCalZ)
                {
                    HighLight(sGroup + "ZeroCal");
                    // All devices start zeroing before the single shared dwell, then all of them
                    // end it.
                    command.SetDoutCalZ(doDef, testDef, dev);
                    for (int d = 0; d < testDef.nNumDev; d++)
                    {
                        dev[d].StartZeroCal(d, testDef);
                    }
                    prog.Title("Zero cal");
                    // sZcDwell is in seconds, e.g. "30" gives a 30000 ms sleep; a value that is
                    // not a number throws, and Run's catch reports it.
                    prog.Delay(Convert.ToInt32(testDef.sZcDwell) * 1000);
                    for (int d = 0; d < testDef.nNumDev; d++)
                    {
                        dev[d].EndZeroCal(d, testDef);
                    }
                }

                // RunRanges returns nothing, so failures there only surface as exceptions caught
                // in Run.
                RunRanges(sGroup, "Neg", tempPoint.cppn, tempPoint.nNumRangesNeg, bRaw, sDir);
                RunRanges(sGroup, "Pos", tempPoint.cppp, tempPoint.nNumRangesPos, bRaw, sDir);

                HighLight(sGroup + "ControlPressureOff");
                command.Control(false, doDef, testDef, dev, unit, sDir);
            }
            return true;
        }

        private void RunRanges(string sGroup, string sNegPos, CalPressPoint[] cpp, int nNumRanges, bool bRaw, string sDir)
        {
            for (int r = 0; r < nNumRanges; r++)
            {
                HighLight(sGroup + "Range" + sNegPos, sGroup + "Range" + sNegPos + "Current");
                nav.SetRange(sGroup, sNegPos, r + 1, nNumRanges);
                // Each range gets its own calibrator from the file named in its CalPressPoint, and
                // it is closed once the range's points are done.
                Calibrator calibrator = new Calibrator(fileSupport, prog, sDir + "\\" + cpp[r].CalDefFileName, testDef, dev, unit, true);
                for (int p = 0; p < cpp[r].nNumPts; p++)
                {
                    HighLight(sGroup + "Point" + sNegPos, sGroup + "Point" + sNegPos + "Current");
                    nav.SetPoint(sGroup, sNegPos, p + 1, cpp[r].nNumPts);
                    if (calibrator.IsMan())
                    {
                        // A manual calibrator receives this window so it can use the manual
                        // dialogs and WaitForNext.
                        calibrator.SetPressManCal(this, cpp[r], p, bRaw);
                    }
                    else
                    {
                        calibrator.SetPress(cpp[r], p);
                    }
                    for (int d = 0; d < testDef.nNumDev; d++)
                    {
                        // At each point every device is read against the same calibrator setting.
                        dev[d].GetData(d, p, cpp[r], bRaw, testDef, calibrator);
                    }
                }
                calibrator.Close();
            }
        }

        /// <summary>
        /// Calculates the new tables from the calibration data, uploads them and fills them.
        /// </summary>
        private bool Upload(string sDir)
        {
            // The first device that fails stops the upload, and later devices keep their old
            // tables.
            for (int d = 0; d < testDef.nNumDev; d++)
            {
                bool bRet;
                prog.Title("Upload to device " + testDef.sIpAdd[d]);
                if (testDef.sCalType == "Full Calibration")
                {
                    if (testDef.bIsDsa)
                    {
                        dev[d].MakeMnB(d, stepGen, testDef, prog, sDir, bDsaTdBlank);
                        if (testDef.bSecOrderForDsa)
                        {
                            // The temperature table is built only when the test asks for second
                            // order on a DSA.
                            dev[d].MakeTempTable(d, stepGen, testDef, prog, bDsaTdBlank);
                        }
                        dev[d].WriteDsaListAndInsert(d, testDef, stepGen, baseDirs, bDsaTdBlank);
                        bRet = dev[d].UploadDsaMBandInsert(d, testDef, prog, baseDirs);
                    }
                    else
                    {
                        dev[d].MakeFullInsertsTemp(d, stepGen, testDef, prog, sDir);
                        bRet = dev[d].SetTable(d, testDef, prog, sDir);
                    }
                }
                else
                {
                    dev[d].MakeInserts(d, stepGen, testDef, prog, sDir);
                    // && skips SetTable when CallFc fails, and both cases count as a failed
                    // upload.
                    bRet = dev[d].CallFc(d, testDef, sDir) && dev[d].SetTable(d, testDef, prog, sDir);
                }
                if (!bRet)
                {
                    return Stop("Could not upload the new table to device " + testDef.sIpAdd[d]);
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the data file of each range and the group and module reports into sDir.
        /// </summary>
        private void MakeReports(bool bAr, string sDir)
        {
            List<string> lstFile = new List<string>();
            // Only the first temperature point's ranges are reported.
            TempPoint tempPoint = stepGen.control.tempPoint[0];
            // lstFile collects the files of both calls through ref, the negative ranges first, and
            // the group report is built from all of them.
            report.RunV2(tempPoint.cppn, tempPoint.nNumRangesNeg, testDef.sModSn, bAr, sDir, testDef.sDevType, ref lstFile);
            report.RunV2(tempPoint.cppp, tempPoint.nNumRangesPos, testDef.sModSn, bAr, sDir, testDef.sDevType, ref lstFile);
            GroupReport gr = report.MakeGroupReport(lstFile);
            // The group file sorts the error column of gr in place, so the module files go first.
            report.MakeModuleCsvFile(lstFile, gr);
            report.MakeGroupCsvFile(lstFile, gr);
        }

        /// <summary>
        /// Returns false so that callers can write return Stop(...); the worker waits until the
        /// operator closes the message box.
        /// </summary>
        private bool Stop(string sMsg)
        {
            fileSupport.ErrorLog("MAIN", sMsg);
            prog.Title(sMsg);
            UiCall(delegate { MessageBox.Show(this, sMsg, "Calibration stopped"); });
            return false;
        }

        // Nav.HighLight does not marshal to the UI thread itself.
        private void HighLight(string sItem)
        {
            UiCall(delegate { nav.HighLight(sItem); });
        }

        private void HighLight(string sItem1, string sItem2)
        {
            UiCall(delegate { nav.HighLight(sItem1, sItem2); });
        }

        /// <summary>
        /// Invoke is synchronous, so a worker call returns only after the UI thread has run mi; on
        /// the UI thread mi runs directly.
        /// </summary>
        private void UiCall(MethodInvoker mi)
        {
            if (InvokeRequired)
            {
                Invoke(mi);
            }
            else
            {
                mi();
            }
        }

        private void InitializeComponent()
        {
            this.btnOpenTest = new Button();
            this.btnStart = new Button();
            this.btnSetUpCal = new Button();
            this.btnLoopTest = new Button();
            this.prog = new ActionProgress();
            this.unit = new Unit();
            this.SuspendLayout();
            // 
            // btnOpenTest
            // 
            this.btnOpenTest.Location = new System.Drawing.Point(4, 6);
            this.btnOpenTest.Name = "btnOpenTest";
            this.btnOpenTest.Size = new Size(110, 24);
            this.btnOpenTest.Text = "Open Test";
            this.btnOpenTest.Click += new EventHandler(this.btnOpenTest_Click);
            // 
            // btnStart
            // 
            this.btnStart.Location = new System.Drawing.Point(120, 6);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new Size(110, 24);
            this.btnStart.Text = "Start";
            this.btnStart.Click += new EventHandler(this.btnStart_Click);
            // 
            // btnSetUpCal
            // 
            this.btnSetUpCal.Location = new System.Drawing.Point(236, 6);
            this.btnSetUpCal.Name = "btnSetUpCal";
            this.btnSetUpCal.Size = new Size(110, 24);
            this.btnSetUpCal.Text = "Calibrators";
            this.btnSetUpCal.Click += new EventHandler(this.btnSetUpCal_Click);
            // 
            // btnLoopTest
            // 
            this.btnLoopTest.Location = new System.Drawing.Point(352, 6);
            this.btnLoopTest.Name = "btnLoopTest";
            this.btnLoopTest.Size = new Size(110, 24);
            this.btnLoopTest.Text = "Loop Test";
            this.btnLoopTest.Click += new EventHandler(this.btnLoopTest_Click);
            // 
            // prog
            // 
            this.prog.Location = new System.Drawing.Point(290, 500);
            this.prog.Name = "prog";
            // 
            // unit
            // 
            this.unit.Location = new System.Drawing.Point(880, 500);
            this.unit.Name = "unit";
            // 
            // Main
            // 
            this.ClientSize = new Size(1110, 590);
            this.Controls.Add(this.btnOpenTest);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.btnSetUpCal);
            this.Controls.Add(this.btnLoopTest);
            this.Controls.Add(this.prog);
            this.Controls.Add(this.unit);
            this.Name = "Main";
            this.Text = "CybeZo";
            this.ResumeLayout(false);
        }
    }
}
