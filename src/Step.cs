/*
 * Loads a test's setup definitions into objects supplied by the caller and notes which devices use
 * absolute-pressure ports. A Step must get its log through SetLogFile before SetProg or FillDefs
 * is called, because both write to the log at once. FillDefs reads the test file, the first DOUT
 * definition, then each named module, its port files and their calibration files, stopping at the
 * first failed read. It also records which absolute calibration file supplies barometric pressure.
 * The private Find helpers reread one calibration file relative to the directory FillDefs last
 * set, and bubbleSort orders a float array while keeping a parallel bool array in step.
 */
using System;

namespace CybeZo
{
    public class Step
    {
        /// <summary>
        /// Log sink; it is null until SetLogFile is called, and SetProg, FillDefs and FindCalAddr
        /// all log through it.
        /// </summary>
        private FileSupport fileSupport;
        private ActionProgress actionProgress;
        /// <summary>
        /// Test file directory with a trailing backslash, set only by FillDefs. The Find helpers
        /// join calibration names to it, so FillDefs must have run first.
        /// </summary>
        private string sBaseDir;

        /// <summary>
        /// An 8 by 8 array created with each Step; every entry is null until it is assigned.
        /// </summary>
        public string[,] ModSn = new string[8, 8];

        public Step()
        {

        }

        public void SetLogFile(FileSupport fs)
        {
            fileSupport = fs;
            fileSupport.Log("STEP", "Set log file");
        }

        /// <summary>
        /// Must follow SetLogFile, since the log call throws if fileSupport is still null.
        /// </summary>
        public void SetProg(ActionProgress prog)
        {
            actionProgress = prog;
            fileSupport.Log("STEP", "Set progress");
        }

        /// <summary>
        /// Fills testDef, doDef, modDef and portDef in place and returns true only if every file
        /// reads. On the first failure it returns false, leaving the objects partly filled. modDef
        /// and portDef slots are only ever assigned, never cleared, so slots not named by this test
        /// keep whatever they held. sErrorMgs is passed by value, so any text the readers write
        /// into it is not seen by the caller.
        /// </summary>
        public bool FillDefs(string sTestFileName, SetUpTest setUpTest, TestDef testDef, SetUpMod setUpMod, ModDef[,] modDef, SetUpPort setUpPort, PortDef[,,] portDef, SetUpCal setUpCal, SetUpDout setUpDout, DoDef doDef, string sErrorMgs)
        {
            // Whether an automatic absolute calibration has been seen yet. Until one has, the
            // first is taken whatever its range, so the starting 10000 is never compared against.
            bool bNotFoundYet = true;
            float fMinAbsCalRange = 10000.0f;

            sBaseDir = System.IO.Path.GetDirectoryName(sTestFileName) + @"\";
            fileSupport.Log("STEP", "Setup path is " + sBaseDir);

            // Reset before reading, so that a barometer file or absolute flags from an earlier
            // call do not carry over when this test has none.
            testDef.sBaroFileName = "";

            testDef.bAbsInTest = false;
            for (int dev = 0; dev < 8; dev++)
            {
                testDef.bAbsInDevice[dev] = false;
            }

            fileSupport.Log("FILE", "Reading Test" + sTestFileName);
            if (!setUpTest.ReadFile(sTestFileName, testDef, ref sErrorMgs))
            {
                return false;
            }

            fileSupport.Log("FILE", "Reading Dout " + sBaseDir + testDef.sDoDef);
            // The first DOUT file is read without a blank check, and before any module.
            if (!setUpDout.ReadFile(sBaseDir + testDef.sDoDef, doDef))
            {
                return false;
            }

            for (int dev = 0; dev < testDef.nNumDev; dev++)
            {
                for (int ch = 0; ch < 8; ch++)
                {
                    // Here only a single space marks an unused module, port or calibration slot.
                    if (testDef.sModFileName[dev, ch] != " ")
                    {
                        fileSupport.Log("FILE", "Reading module " + sBaseDir + testDef.sModFileName[dev, ch] + " " + dev.ToString() + " " + ch.ToString());
                        modDef[dev, ch] = new ModDef();
                        string sMsg = "";
                        if (!setUpMod.ReadFile(sBaseDir + testDef.sModFileName[dev, ch], modDef[dev, ch], ref sErrorMgs, ref sMsg))
                        {
                            return false;
                        }
                        for (int port = 0; port < 64; port++)
                        {
                            if (modDef[dev, ch].sPortFileNames[port] != " ")
                            {
                                fileSupport.Log("FILE", "Reading port " + sBaseDir + modDef[dev, ch].sPortFileNames[port] + " " + dev.ToString() +" "+ ch.ToString() + " " + port.ToString());
                                portDef[dev, ch, port] = new PortDef();
                                if (!setUpPort.ReadFile(sBaseDir + modDef[dev, ch].sPortFileNames[port], portDef[dev, ch, port], ref sErrorMgs))
                                {
                                    return false;
                                }
                                // Any port of type Absolute marks both the test and its device as
                                // needing atmospheric pressure.
                                if (portDef[dev, ch, port].sType == "Absolute")
                                {
                                    testDef.bAbsInTest = true;
                                    testDef.bAbsInDevice[dev] = true;
                                }
                                if (portDef[dev, ch, port].sNegCalFileName != " ")
                                {
                                    fileSupport.Log("FILE", "Reading neg cal file " + sBaseDir + portDef[dev, ch, port].sNegCalFileName + " " + dev.ToString() + " " + ch.ToString() + " " + port.ToString());
                                    CalDef calDef = new CalDef();
                                    // The negative calibration file is read only to confirm that
                                    // it loads; its contents are not kept.
                                    if (!setUpCal.ReadFile(sBaseDir + portDef[dev, ch, port].sNegCalFileName, calDef, ref sErrorMgs))
                                    {
                                        return false;
                                    }
                                }
                                if (portDef[dev, ch, port].sPosCalFileName != " ")
                                {
                                    fileSupport.Log("FILE", "Reading pos cal file " + sBaseDir + portDef[dev, ch, port].sPosCalFileName + " " + dev.ToString() + " " + ch.ToString() + " " + port.ToString());
                                    CalDef calDef = new CalDef();
                                    if (!setUpCal.ReadFile(sBaseDir + portDef[dev, ch, port].sPosCalFileName, calDef, ref sErrorMgs))
                                    {
                                        return false;
                                    }
                                    // The barometer choice depends on read order. A Manual
                                    // Absolute file always takes sBaroFileName, while an Automatic
                                    // Absolute file takes it only if it is the first automatic one
                                    // or its sNpr is below the smallest seen so far. Example:
                                    // automatic ranges 15 then 5 pick the second file; a later
                                    // manual file replaces it; a later automatic file with range
                                    // 10 does not, since 10 is not below 5.
                                    if (calDef.sType == "Manual Absolute")
                                    {
                                        testDef.sBaroFileName = portDef[dev, ch, port].sPosCalFileName;
                                    }
                                    if (calDef.sType == "Automatic Absolute")
                                    {
                                        if (bNotFoundYet == true)
                                        {
                                            fileSupport.Log("STEP", "First time abs cal range is " + calDef.sNpr + " Address " + calDef.sCalAdd);
                                            // Convert.ToSingle uses the current culture and throws
                                            // if sNpr is not a number.
                                            fMinAbsCalRange = Convert.ToSingle(calDef.sNpr);
                                            testDef.sBaroFileName = portDef[dev, ch, port].sPosCalFileName;
                                            bNotFoundYet = false;
                                        }
                                        else if (Convert.ToSingle(calDef.sNpr) < fMinAbsCalRange)
                                        {
                                            fileSupport.Log("STEP", "Lower abs cal range is " + calDef.sNpr + " Address " + calDef.sCalAdd);
                                            fMinAbsCalRange = Convert.ToSingle(calDef.sNpr);
                                            testDef.sBaroFileName = portDef[dev, ch, port].sPosCalFileName;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        private int FindCalAddr(string sCalDefFileName)
        {
            string sErrorMesg = "";
            CalDef calDef = new CalDef();
            SetUpCal setUpCal = new SetUpCal();
            fileSupport.Log("STEP", "FIND CAL ADDR " + sCalDefFileName);
            // Returns the file's sCalAdd as an integer, or -1 if the file cannot be read; a
            // non-numeric address makes Convert.ToInt32 throw.
            if (setUpCal.ReadFile(sBaseDir + sCalDefFileName, calDef, ref sErrorMesg))
            {
                fileSupport.Log("STEP", "CAL ADDR " + calDef.sCalAdd);
                return Convert.ToInt32(calDef.sCalAdd);
            }
            return -1;
        }

        /// <summary>
        /// Returns the raw sNpr text, or the text 0 when the calibration file cannot be read.
        /// </summary>
        private string FindCalNpr(string sCalDefFileName)
        {
            string sErrorMesg = "";
            CalDef calDef = new CalDef();
            SetUpCal setUpCal = new SetUpCal();
            if (setUpCal.ReadFile(sBaseDir + sCalDefFileName, calDef, ref sErrorMesg))
            {
                return calDef.sNpr;
            }
            return "0";
        }

        /// <summary>
        /// Returns the raw sMmp text, or the text 0 when the calibration file cannot be read.
        /// </summary>
        private string FindCalMmp(string sCalDefFileName)
        {
            string sErrorMesg = "";
            CalDef calDef = new CalDef();
            SetUpCal setUpCal = new SetUpCal();
            if (setUpCal.ReadFile(sBaseDir + sCalDefFileName, calDef, ref sErrorMesg))
            {
                return calDef.sMmp;
            }
            return "0";
        }

        

        //This is a straight forward bubble sort.
        void bubbleSort(float[] numbers, int array_size, bool[] tags)
        {
            // Each pass moves the largest of numbers[0..i] to index i, swapping tags alongside so
            // each flag stays with its value. Only strictly greater adjacent pairs swap, so equal
            // values keep their order. Example: numbers 3,1,2 with tags true,false,false become
            // 1,2,3 with false,false,true. array_size must not exceed either array's length, and 0
            // sorts nothing.
            for (int i = (array_size - 1); i >= 0; i--)
            {
                for (int j = 1; j <= i; j++)
                {
                    if (numbers[j - 1] > numbers[j])
                    {
                        float temp = numbers[j - 1];
                        bool bTemp = tags[j - 1];
                        numbers[j - 1] = numbers[j];
                        tags[j - 1] = tags[j];
                        numbers[j] = temp;
                        tags[j] = bTemp;
                    }
                }
            }
        }

    }
}
