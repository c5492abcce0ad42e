/*
 * Reads a test definition and the temperature, module, port and calibrator files it names, then
 * builds a nested step plan in control. The plan holds temperature points; each point holds
 * negative and positive calibrator ranges, each range holds sorted target pressures, and each
 * pressure holds the device/module/port channels that expect it. SetLogFile must come first
 * because every method logs through fileSupport, and SetProg must precede FillDefs, which uses
 * prog. FillDefs fills the caller's modDef/portDef tables and sets sBaseDir. Fill then scans
 * portDef through FindUniqueRanges, GetCalInfo, FindUniquePressures and FillChannels, which refill
 * shared scratch arrays on every call, and passes the finished plan to fileSupport.WriteStepGen.
 */
using System;
using System.IO;

namespace CybeZo
{
    public class StepGen
    {
        public StepGen()
        {
        }

        /// <summary>
        /// Set by SetLogFile. Every method logs through it, so it must be set before any other
        /// call.
        /// </summary>
        private FileSupport fileSupport;
        /// <summary>
        /// Progress reporter, used only by FillDefs for its title, status text and position.
        /// </summary>
        private ActionProgress prog;
        /// <summary>
        /// Folder of the test file with a trailing backslash. FillDefs sets it and GetCalInfo
        /// prefixes it to calibrator names, so FillDefs must run before Fill.
        /// </summary>
        private String sBaseDir;

        /// <summary>
        /// The plan that Fill rebuilds on each call: sType, nNumTempPts, bFieldCal and a fresh
        /// tempPoint array are assigned every time before it is written out.
        /// </summary>
        public Control control = new Control();

        /// <summary>
        /// Logs at once through the new object, so fs must not be null.
        /// </summary>
        public void SetLogFile(FileSupport fs)
        {
            fileSupport = fs;
            fileSupport.Log("STEP", "Set log file");
        }
        /// <summary>
        /// Logs through fileSupport, so SetLogFile has to be called first.
        /// </summary>
        public void SetProg(ActionProgress ap)
        {
            prog = ap;
            fileSupport.Log("STEP", "Set progress");
        }

        /// <summary>
        /// Fills the definition tables from the files named by the test file, in a fixed order: the
        /// test file, the temperature file (Full Calibration only), then for each device and module
        /// slot its module file, each of that module's port files, and each port's negative and
        /// positive calibrator files. Returns false as soon as any reader reports failure, which
        /// leaves the tables filled only up to that point; a non-numeric calibrator NPR throws out
        /// of the method instead. Also records absolute/gauge presence and picks the barometric
        /// calibrator file.
        /// </summary>
        public bool FillDefs(String sTestFileName, SetUpTest setUpTest, TestDef testDef, SetUpMod setUpMod, ModDef[,] modDef,
          SetUpPort setUpPort, PortDef[,,] portDef, SetUpCal setUpCal, SetUpTemp setUpTemp,
          TempDef tempDef, UniqueCals uniqueCals, String sErrorMsg)
        {
          int i, j, k;
          float minAbsRange;
          bool firstBaroCal;

          // The first automatic absolute calibrator found overwrites minAbsRange unconditionally,
          // so the starting 10000 is never used in a comparison.
          firstBaroCal=true;
          minAbsRange=10000.0F;

          // Emptied first so that repeated calls don't keep full paths from an earlier test.
          uniqueCals.Clear();

          prog.Title("Reading set up files");
          prog.Status("Initializing tables");
          sErrorMsg = "Initializing tables";
          prog.Position(1, 100);
          // Clears the fixed 8×8 module grid and 8×8×64 port grid, so both arrays need at least
          // those bounds. Slots that are not filled below stay null, and the later scans in Fill
          // use that to tell empty positions apart.
          for (i = 0; i < 8; i++)
          {
            for (j = 0; j < 8; j++)
            {
              modDef[i, j] = null;
              for (k = 0; k < 64; k++)
              {
                portDef[i, j, k] = null;
              }
            }
          }

          // Every other file name is relative to the test file's folder, and the backslash is
          // appended here so that names can be joined by plain concatenation.
          sBaseDir = Path.GetDirectoryName(sTestFileName)+ "\\";

          fileSupport.Log("SGEN", "Setup path is " + sBaseDir);

          // Stays empty unless a manual or automatic absolute calibrator is found below.
          testDef.sBaroFileName = "";
          Console.WriteLine("1 Setting baro file name to " + testDef.sBaroFileName);

          // Reset so that flags from an earlier call don't survive; only ports read below set them
          // again.
          testDef.bAbsInTest = false;
          for (i = 0; i < 8; i++) testDef.bAbsInDevice[i] = false;


          fileSupport.Log("SGEN", "Reading Test " + sTestFileName);
          sErrorMsg = sTestFileName;
          prog.Status("Reading Test " + sTestFileName);
          prog.IncPos(5);
          // Read first because the test definition supplies the calibration type, the temperature
          // file name, the device count and the module file names that everything after it uses.
          if (!setUpTest.ReadFile(sTestFileName, testDef, ref sErrorMsg)) return false;

          // For any other calibration type, tempDef is left as the caller passed it.
          if (testDef.sCalType == "Full Calibration")
          {
             fileSupport.Log("SGEN", "Reading Temp " + sBaseDir + testDef.sTempFileName);
             sErrorMsg = sBaseDir + testDef.sTempFileName;
             prog.Status("Reading Temp " + testDef.sTempFileName);
             prog.IncPos(5);
             if (!setUpTemp.ReadFile(sBaseDir + testDef.sTempFileName, tempDef, ref sErrorMsg)) return false;
          }


          //ReadModule loop
          for (i = 0; i < testDef.nNumDev; i++)
          {
            // Eight module slots per device, for testDef.nNumDev devices.
            for (j = 0; j < 8; j++)
            {
              // A single space or an empty string marks an unused slot, and that slot's modDef
              // entry stays null.
              if (testDef.sModFileName[i, j] != " " && testDef.sModFileName[i, j] != "")
              {
                fileSupport.Log("SGEN", "Reading module " + sBaseDir + testDef.sModFileName[i, j] + " " + i + " " + j);
                sErrorMsg = sBaseDir + testDef.sModFileName[i, j] + " " + i + " " + j;
                prog.Status("Reading Module " + testDef.sModFileName[i, j]);
                prog.IncPos(5);
                // Allocated before the read so that the reader fills this instance in place.
                modDef[i, j] = new ModDef();
                String sMsg="";
                bool bModRead = setUpMod.ReadFile(sBaseDir + testDef.sModFileName[i, j], modDef[i, j], ref sErrorMsg, ref sMsg);
                // Logged before the success check, so the module reader's message is kept even
                // when the read fails.
                fileSupport.Log("SGEN", "Num Temps "+sMsg);
                if (!bModRead) return false;
                //ReadPort loop
                for (k = 0; k < 64; k++)
                {
                  // Up to 64 port files per module. Blank names are skipped and leave their
                  // portDef entry null.
                  if (modDef[i, j].sPortFileNames[k] != " " && modDef[i, j].sPortFileNames[k] != "")
                  {
                    fileSupport.Log("SGEN", "Reading port " + sBaseDir + modDef[i, j].sPortFileNames[k] + " " + i + " " + j + " " + k);
                    sErrorMsg = sBaseDir + modDef[i, j].sPortFileNames[k]+" "+i+" "+j+" "+k;
                    prog.Status("Reading Port " + modDef[i, j].sPortFileNames[k]);
                    prog.IncPos(5);
                    portDef[i, j, k] = new PortDef();
                    // The PortDef is stored before reading, so a failed read leaves this partly
                    // read entry in the table.
                    if (!setUpPort.ReadFile(sBaseDir + modDef[i, j].sPortFileNames[k], portDef[i, j, k], ref sErrorMsg)) return false;

                    // Either type marks both the whole test and this device as needing an absolute
                    // reference.
                    if (portDef[i, j, k].sType == "Absolute" || portDef[i, j, k].sType == "Gauge")
                    {
                        testDef.bAbsInTest = true;
                        testDef.bAbsInDevice[i] = true;
                    }

                    //ReadNegCal
                    if (portDef[i, j, k].sNegCalFileName != " " && portDef[i, j, k].sNegCalFileName != "")
                    {
                      fileSupport.Log("SGEN", "Reading neg cal file " + sBaseDir + portDef[i, j, k].sNegCalFileName + " " + i + " " + j + " " + k);
                      sErrorMsg = sBaseDir + portDef[i, j, k].sNegCalFileName + " " + i + " " + j + " " + k;
                      prog.Status("Reading Neg Cal " + portDef[i, j, k].sNegCalFileName);
                      prog.IncPos(5);
                      // The negative calibrator is read only so that a bad file stops the load.
                      // Its contents are not kept; only its full path goes into uniqueCals.
                      CalDef cald = new CalDef();
                      if (!setUpCal.ReadFile(sBaseDir + portDef[i, j, k].sNegCalFileName, cald, ref sErrorMsg)) return false;
                      uniqueCals.Add(sBaseDir + portDef[i, j, k].sNegCalFileName);
                    }
                    

                    //ReadPosCal
                    if (portDef[i, j, k].sPosCalFileName != " " && portDef[i, j, k].sPosCalFileName != "")
                    {
                      fileSupport.Log("SGEN", "Reading pos cal file " + sBaseDir + portDef[i, j, k].sPosCalFileName + " " + i + " " + j + " " + k);
                      sErrorMsg = sBaseDir + portDef[i, j, k].sPosCalFileName + " " + i + " " + j + " " + k;
                      prog.Status("Reading Pos Cal " + portDef[i, j, k].sPosCalFileName);
                      prog.IncPos(5);
                      CalDef cald = new CalDef();
                      // Unlike the negative side, this CalDef is kept for the type and NPR checks
                      // below.
                      if (!setUpCal.ReadFile(sBaseDir + portDef[i, j, k].sPosCalFileName, cald, ref sErrorMsg)) return false;

                      // Stores the full path here, while sBaroFileName below keeps the bare
                      // relative name.
                      uniqueCals.Add(sBaseDir + portDef[i, j, k].sPosCalFileName);
 
                       Console.WriteLine("CALIBRATOR TYPE IS "+cald.sType);

                      // A manual absolute calibrator takes the baro file on every match. The last
                      // one in device, module, port order therefore wins, and it can also replace
                      // an earlier automatic choice.
                      if (cald.sType=="Manual Absolute")
                         {
                         testDef.sBaroFileName = portDef[i, j, k].sPosCalFileName;
                           Console.WriteLine("5 Setting baro file name to "+testDef.sBaroFileName);
                         }
                      // Among automatic absolute calibrators, the one with the smallest numeric
                      // NPR becomes the baro file. With NPR values 100, 30 and 50 met in that
                      // order, the first sets 100, 30 then replaces it, and 50 is ignored.
                      if (cald.sType == "Automatic Absolute (SPC3000)" || cald.sType == "Automatic Absolute (SPC4000)")
                      {
                         if (firstBaroCal)
                         {
                         fileSupport.Log("SGEN", "First time abs cal range is "+ cald.sNpr+" Address "+cald.sCalAdd);
                         // Convert.ToSingle throws on a non-numeric NPR, and nothing in this
                         // method catches it.
                         minAbsRange = Convert.ToSingle(cald.sNpr);
                         testDef.sBaroFileName = portDef[i, j, k].sPosCalFileName;
                         Console.WriteLine("3 Setting baro file name to "+testDef.sBaroFileName);
                         firstBaroCal=false;
                         }
                         else
                         {
                            Console.WriteLine("After first time "+Convert.ToSingle(cald.sNpr).ToString()+" "+minAbsRange.ToString());
                            // Strictly smaller, so a tie keeps the earlier calibrator.
                            if (Convert.ToSingle(cald.sNpr) < minAbsRange)
                            {
                            fileSupport.Log("SGEN", "Lower abs cal range is "+ cald.sNpr + " Address " + cald.sCalAdd);
                            minAbsRange = Convert.ToSingle(cald.sNpr);
                            testDef.sBaroFileName = portDef[i, j, k].sPosCalFileName;
                            Console.WriteLine("2 Setting baro file name to "+testDef.sBaroFileName);
                            }
                         }
                      }
                    }
                  }
                }
              }
            }
          }

         // Reached only when every named file was read, so the baro choice and the absolute flags
         // reflect all ports.
         return true;
      }



        //*********************************************************************
        //*****************    FILL  STEP GEN  ********************************
        //*********************************************************************
        public bool Fill(String sType, TestDef testDef, TempDef tempDef,
          PortDef[,,] portDef, ref bool[,]bDsaTdBlank)
    {
        //**************  find unique ranges  ***************
        int nMaxUCD = 20;
        // Builds control from the portDef grid. In "Cal" mode it uses the temperature file's
        // points and the ports' cal pressures; any other sType uses one temperature and the ports'
        // val pressures. A calibration type other than Full Calibration gives the field layout
        // with a single temperature point. The scratch arrays declared here are shared by every
        // range and pressure, and each helper refills them from index 0, so their contents are
        // copied into new objects right after each call. Returns true whenever it finishes.
        int nUCD = 0;
        String [] sUCD = new String [nMaxUCD];

        // These persist across ranges. GetCalInfo leaves them unchanged when a calibrator file
        // fails to read, so such a range gets the previous range's address, NPR and MMP, or 1,
        // "1", "1" if it is the first.
        int nCalAdd = 1;
        String sNpr = "1";
        String sMmp = "1";

        //*************  find unique pressures  **************
        int nMaxUPP=20;
        int nUPP=0;
        String[] sUPP = new String[nMaxUPP];
        bool[] bAbs = new bool[nMaxUPP];
        bool[] bGauge = new bool[nMaxUPP];

          //FillChannels
        int nMaxChan = 2048;
        int nChan = 0;
        // The 2048 slots bound the channels for a single pressure point; FillChannels returns
        // false once it has stored that many.
        int[] nDevices=new int[nMaxChan];
        int[] nModules=new int[nMaxChan];
        int[] nPorts=new int[nMaxChan];
        float[] fFsp = new float[nMaxChan];
        float[] fTol = new float[nMaxChan];

      control.sType = sType;

          int i,j;
          // Clears the 8×16 blank-port map before FillChannels marks True Differential Blank ports
          // in it.
          for (i=0;i<8;i++)
          {
              for (j=0;j<16;j++)
              {
                  bDsaTdBlank[i,j]=false;
              }
          }

      Console.WriteLine("--------------------------------Starting step gen fill");

      //Full Cal file
      if (testDef.sCalType == "Full Calibration")
      {
        if (sType == "Cal")
        {
          // Convert.ToInt32 throws if the temperature file's point count is not an integer.
          control.nNumTempPts = Convert.ToInt32(tempDef.sNumPoints);
        }
        else
        {
            // Every mode other than "Cal" runs one temperature point, taken from sValTempPoint
            // below.
            control.nNumTempPts = 1;
        }
        control.bFieldCal = false;
        control.tempPoint = new TempPoint[control.nNumTempPts];
        //***************  Temp point loop  ***************
              for (int tt=0;tt<control.nNumTempPts;tt++)
              {
                  control.tempPoint[tt]=new TempPoint();
                  if (sType == "Cal")
                    {
                    // tempDef.sTempPoints must hold at least nNumTempPts entries.
                    control.tempPoint[tt].fTargetTemp = Convert.ToSingle(tempDef.sTempPoints[tt]);
                    }
                  else
                    {
                        control.tempPoint[tt].fTargetTemp = Convert.ToSingle(tempDef.sValTempPoint);
                    }

            //*********** neg pressure loop *********************
                  FindUniqueRanges(ref nUCD, sUCD, nMaxUCD,false,portDef);
                  // Negative ranges are the distinct sNegCalFileName values of all non-blank
                  // ports, in the order first met. The arrays are sized to exactly this count.
                  control.tempPoint[tt].nNumRangesNeg = nUCD;
                  control.tempPoint[tt].cppn = new CalPressPoint[nUCD];
            for (int nn=0; nn<control.tempPoint[tt].nNumRangesNeg; ++nn)
            {
              control.tempPoint[tt].cppn[nn] = new CalPressPoint();
              control.tempPoint[tt].cppn[nn].CalDefFileName = sUCD[nn];
              //GetCalInfo
              GetCalInfo(sUCD[nn], ref nCalAdd, ref sNpr, ref sMmp);
              control.tempPoint[tt].cppn[nn].nCalAdd = nCalAdd;
              control.tempPoint[tt].cppn[nn].Npr = sNpr;
              control.tempPoint[tt].cppn[nn].Mmp = sMmp;
              control.tempPoint[tt].cppn[nn].bPos = false;


              //*********find unique pressures loop **************
                       Console.WriteLine("Starting find unique press");
              // Returns the pressures sorted ascending in pseudo-gauge order, with bAbs and bGauge
              // aligned to them.
              FindUniquePressures(sUCD[nn], ref nUPP, sUPP, bAbs, nMaxUPP,false,sType, portDef,bGauge);
                       Console.WriteLine("Ending find unique press");
              control.tempPoint[tt].cppn[nn].nNumPts = nUPP;
              control.tempPoint[tt].cppn[nn].point = new Point[nUPP];
              for (int mm=0; mm<nUPP; ++mm)
              {
                control.tempPoint[tt].cppn[nn].point[mm] = new Point();
                // TargetPress is the float-formatted string, so a file entry "10.0" appears here
                // as "10".
                control.tempPoint[tt].cppn[nn].point[mm].TargetPress = sUPP[mm];
                control.tempPoint[tt].cppn[nn].point[mm].bAbs = bAbs[mm];
                control.tempPoint[tt].cppn[nn].point[mm].bGauge=bGauge[mm];

                //********** FillChannels  ****************
                FillChannels(sUCD[nn],sUPP[mm],ref nChan,nDevices,nModules,nPorts,ref fFsp,ref fTol,ref bDsaTdBlank,nMaxChan,false,sType,portDef);
                // nChan and the channel buffers hold only this range and pressure, because
                // FillChannels restarts them at zero.
                control.tempPoint[tt].cppn[nn].point[mm].nNumChan = nChan;
                control.tempPoint[tt].cppn[nn].point[mm].channel = new Channel[nChan];
                for (int ll=0; ll<nChan; ++ll)
                {
                  control.tempPoint[tt].cppn[nn].point[mm].channel[ll] = new Channel();
                  control.tempPoint[tt].cppn[nn].point[mm].channel[ll].DeviceNum = nDevices[ll];
                  control.tempPoint[tt].cppn[nn].point[mm].channel[ll].ModuleNum = nModules[ll];
                  control.tempPoint[tt].cppn[nn].point[mm].channel[ll].PortNum = nPorts[ll];
                  // The device and module indices pick the serial text from testDef. TryParse sets
                  // ModuleSn to 0 when that text is not an integer.
                  int.TryParse(testDef.sModSn[nDevices[ll], nModules[ll]], out control.tempPoint[tt].cppn[nn].point[mm].channel[ll].ModuleSn);
                  control.tempPoint[tt].cppn[nn].point[mm].channel[ll].fFsp = fFsp[ll];
                  control.tempPoint[tt].cppn[nn].point[mm].channel[ll].fTol = fTol[ll];
                }
              }
            }


                //*********** positive pressure loop *********************
                  FindUniqueRanges(ref nUCD, sUCD, nMaxUCD,true,portDef);
                  // Same build as the negative loop, but from sPosCalFileName and with bPos true
                  // on each range.
                  control.tempPoint[tt].nNumRangesPos = nUCD;
                  control.tempPoint[tt].cppp = new CalPressPoint[nUCD];
            for (int nn=0; nn<control.tempPoint[tt].nNumRangesPos; ++nn)
            {
              control.tempPoint[tt].cppp[nn] = new CalPressPoint();
              control.tempPoint[tt].cppp[nn].CalDefFileName = sUCD[nn];
              //GetCalInfo
              GetCalInfo(sUCD[nn], ref nCalAdd, ref sNpr, ref sMmp);
              control.tempPoint[tt].cppp[nn].nCalAdd = nCalAdd;
              control.tempPoint[tt].cppp[nn].Npr = sNpr;
              control.tempPoint[tt].cppp[nn].Mmp = sMmp;
              control.tempPoint[tt].cppp[nn].bPos = true;

              //*********find unique pressures loop **************
              FindUniquePressures(sUCD[nn], ref nUPP, sUPP, bAbs, nMaxUPP,true,sType, portDef,bGauge);
              control.tempPoint[tt].cppp[nn].nNumPts = nUPP;
              control.tempPoint[tt].cppp[nn].point = new Point[nUPP];
              for (int mm=0; mm<nUPP; ++mm)
              {
                control.tempPoint[tt].cppp[nn].point[mm] = new Point();
                control.tempPoint[tt].cppp[nn].point[mm].TargetPress = sUPP[mm];
                control.tempPoint[tt].cppp[nn].point[mm].bAbs = bAbs[mm];
                control.tempPoint[tt].cppp[nn].point[mm].bGauge = bGauge[mm];

                //********** FillChannels  ****************
                FillChannels(sUCD[nn],sUPP[mm],ref nChan,nDevices,nModules,nPorts,ref fFsp,ref fTol,ref bDsaTdBlank,nMaxChan,true,sType,portDef);
                control.tempPoint[tt].cppp[nn].point[mm].nNumChan = nChan;
                control.tempPoint[tt].cppp[nn].point[mm].channel = new Channel[nChan];
                for (int ll=0; ll<nChan; ++ll)
                {
                  control.tempPoint[tt].cppp[nn].point[mm].channel[ll] = new Channel();
                  control.tempPoint[tt].cppp[nn].point[mm].channel[ll].DeviceNum = nDevices[ll];
                  control.tempPoint[tt].cppp[nn].point[mm].channel[ll].ModuleNum = nModules[ll];
                  control.tempPoint[tt].cppp[nn].point[mm].channel[ll].PortNum = nPorts[ll];
                  int.TryParse(testDef.sModSn[nDevices[ll], nModules[ll]], out control.tempPoint[tt].cppp[nn].point[mm].channel[ll].ModuleSn);
                  control.tempPoint[tt].cppp[nn].point[mm].channel[ll].fFsp = fFsp[ll];
                  control.tempPoint[tt].cppp[nn].point[mm].channel[ll].fTol = fTol[ll];
                }
              }
            }
              }

      }

      else    //****************** We are in Field mode
      {
        // Field mode builds one temperature point with no target temperature assigned, and
        // bFieldCal marks the plan as a field calibration. Pressures still follow sType in the
        // same way as above.
        control.nNumTempPts = 1;
        control.bFieldCal = true;
        control.tempPoint = new TempPoint[1];
        control.tempPoint[0] = new TempPoint();

                //*********** neg pressure loop *********************
              FindUniqueRanges(ref nUCD, sUCD, nMaxUCD,false,portDef);
              Console.WriteLine("Number of ranges "+nUCD.ToString());
              control.tempPoint[0].nNumRangesNeg = nUCD;
          control.tempPoint[0].cppn = new CalPressPoint[nUCD];
        for (int nn=0; nn<control.tempPoint[0].nNumRangesNeg; ++nn)
        {
          control.tempPoint[0].cppn[nn] = new CalPressPoint();
          control.tempPoint[0].cppn[nn].CalDefFileName = sUCD[nn];
                  Console.WriteLine("Calibrator n "+sUCD[nn]);
          //GetCalInfo
          GetCalInfo(sUCD[nn], ref nCalAdd, ref sNpr, ref sMmp);
          control.tempPoint[0].cppn[nn].nCalAdd = nCalAdd;
          control.tempPoint[0].cppn[nn].Npr = sNpr;
          control.tempPoint[0].cppn[nn].Mmp = sMmp;
          control.tempPoint[0].cppn[nn].bPos = false;

          //*********find unique pressures loop **************
          FindUniquePressures(sUCD[nn], ref nUPP, sUPP, bAbs, nMaxUPP,false,sType, portDef,bGauge);
          control.tempPoint[0].cppn[nn].nNumPts = nUPP;
          control.tempPoint[0].cppn[nn].point = new Point[nUPP];
          for (int mm=0; mm<nUPP; ++mm)
          {
            control.tempPoint[0].cppn[nn].point[mm] = new Point();
            control.tempPoint[0].cppn[nn].point[mm].TargetPress = sUPP[mm];
            control.tempPoint[0].cppn[nn].point[mm].bAbs = bAbs[mm];
            control.tempPoint[0].cppn[nn].point[mm].bGauge = bGauge[mm];

            //********** FillChannels  ****************
            FillChannels(sUCD[nn],sUPP[mm],ref nChan,nDevices,nModules,nPorts,ref fFsp,ref fTol,ref bDsaTdBlank,nMaxChan,false,sType,portDef);
            control.tempPoint[0].cppn[nn].point[mm].nNumChan = nChan;
            control.tempPoint[0].cppn[nn].point[mm].channel = new Channel[nChan];
            for (int ll=0; ll<nChan; ++ll)
            {
              control.tempPoint[0].cppn[nn].point[mm].channel[ll] = new Channel();
              control.tempPoint[0].cppn[nn].point[mm].channel[ll].DeviceNum = nDevices[ll];
              control.tempPoint[0].cppn[nn].point[mm].channel[ll].ModuleNum = nModules[ll];
              control.tempPoint[0].cppn[nn].point[mm].channel[ll].PortNum = nPorts[ll];
              int.TryParse(testDef.sModSn[nDevices[ll], nModules[ll]], out control.tempPoint[0].cppn[nn].point[mm].channel[ll].ModuleSn);
              control.tempPoint[0].cppn[nn].point[mm].channel[ll].fFsp = fFsp[ll];
              control.tempPoint[0].cppn[nn].point[mm].channel[ll].fTol = fTol[ll];
            }
          }
        }


                //*********** positive pressure loop *********************
              FindUniqueRanges(ref nUCD, sUCD, nMaxUCD,true,portDef);
              Console.WriteLine("Number of ranges "+nUCD.ToString());
              control.tempPoint[0].nNumRangesPos = nUCD;
          control.tempPoint[0].cppp = new CalPressPoint[nUCD];
        for (int nn=0; nn<control.tempPoint[0].nNumRangesPos; ++nn)
        {
          control.tempPoint[0].cppp[nn] = new CalPressPoint();
          control.tempPoint[0].cppp[nn].CalDefFileName = sUCD[nn];
                  Console.WriteLine("Calibrator p "+sUCD[nn]);
          //GetCalInfo
          GetCalInfo(sUCD[nn], ref nCalAdd, ref sNpr, ref sMmp);
          control.tempPoint[0].cppp[nn].nCalAdd = nCalAdd;
          control.tempPoint[0].cppp[nn].Npr = sNpr;
          control.tempPoint[0].cppp[nn].Mmp = sMmp;
          control.tempPoint[0].cppp[nn].bPos = true;

          //*********find unique pressures loop **************
          FindUniquePressures(sUCD[nn], ref nUPP, sUPP, bAbs, nMaxUPP,true,sType, portDef,bGauge);
          control.tempPoint[0].cppp[nn].nNumPts = nUPP;
          control.tempPoint[0].cppp[nn].point = new Point[nUPP];
          for (int mm=0; mm<nUPP; ++mm)
          {
            control.tempPoint[0].cppp[nn].point[mm] = new Point();
            control.tempPoint[0].cppp[nn].point[mm].TargetPress = sUPP[mm];
            control.tempPoint[0].cppp[nn].point[mm].bAbs = bAbs[mm];
            control.tempPoint[0].cppp[nn].point[mm].bGauge = bGauge[mm];

            //********** FillChannels  ****************
            FillChannels(sUCD[nn],sUPP[mm],ref nChan,nDevices,nModules,nPorts,ref fFsp,ref fTol,ref bDsaTdBlank,nMaxChan,true,sType,portDef);
            control.tempPoint[0].cppp[nn].point[mm].nNumChan = nChan;
            control.tempPoint[0].cppp[nn].point[mm].channel = new Channel[nChan];
            for (int ll=0; ll<nChan; ++ll)
            {
              control.tempPoint[0].cppp[nn].point[mm].channel[ll] = new Channel();
              control.tempPoint[0].cppp[nn].point[mm].channel[ll].DeviceNum = nDevices[ll];
              control.tempPoint[0].cppp[nn].point[mm].channel[ll].ModuleNum = nModules[ll];
              control.tempPoint[0].cppp[nn].point[mm].channel[ll].PortNum = nPorts[ll];
              int.TryParse(testDef.sModSn[nDevices[ll], nModules[ll]], out control.tempPoint[0].cppp[nn].point[mm].channel[ll].ModuleSn);
              control.tempPoint[0].cppp[nn].point[mm].channel[ll].fFsp = fFsp[ll];
              control.tempPoint[0].cppp[nn].point[mm].channel[ll].fTol = fTol[ll];
            }
          }
        }
      }
      
      // Written once, after both sides of every temperature point are complete.
      fileSupport.WriteStepGen(control, sType);

      return true;
    }

      //***************************************************************************
    //*********************  FIND UNIQUE RANGES   **********************************
    //***************************************************************************
    public bool FindUniqueRanges(ref int nUCD, String [] sUCD, int nMaxUCD, bool bPos, PortDef[,,] portDef)
    {
        // Collects into sUCD the distinct negative (bPos false) or positive calibrator file names
        // of every non-null port whose type is not "True Differential Blank", in device, module,
        // port order, and sets nUCD to their count.
        int count;
        int i,j,k;
        
	// Slot of the last stored name; once anything is stored, nUCD equals nIndex + 1.
	int nIndex = 0;
      sUCD.Initialize();
    nUCD = 0;
    // The first-entry test below relies on null entries, so names left from a previous call must
    // be cleared.
    for (i=0; i<nMaxUCD; i++) sUCD[i] = null;

	  fileSupport.Log("SGEN","Starting find unique ranges");

    //*************  device loop  *********************
      for (i=0; i<8; ++i)
      {
        //************  module loop  ******************
        for (j=0; j<8; ++j)
        {
          //************ port loop *******************
          for (k=0; k<64; ++k)
          {
            if (!bPos)        //********* negative side  *****************
            {
              
              if(portDef[i,j,k] != null && portDef[i,j,k].sType != "True Differential Blank")
              {
	              // True only before anything is stored, since slot 0 is filled first and nIndex
	              // moves only after that.
	              if (sUCD[nIndex] == null)	  //***  set first entry to first item
	              {
                      sUCD[nIndex] = portDef[i,j,k].sNegCalFileName;
                      nUCD = nUCD + 1;
                      // Stopping when the count reaches nMaxUCD means at most nMaxUCD − 1 names
                      // succeed. With 20 slots, the 20th distinct name is stored, nUCD becomes 20
                      // and the method returns false.
                      if (nUCD >= nMaxUCD)
	              {
			        fileSupport.ErrorLog("SGEN","Exceeded max number of calibration definitions of "+nMaxUCD.ToString());
                  
                  return false;
                     }
			        fileSupport.Log("SGEN","Unique cal def file names neg first "+nUCD +" "+i.ToString()+" "+j.ToString()+" "+k.ToString());
	              }
	              else	//***** set subsequent entries, otherwise ignore.
	              {
				     // Ordinary string equality over slots 0..nIndex. count ends at nIndex + 1
				     // only when no slot matched.
				     for (count=0; count<nIndex+1;count++)
				     {    if (sUCD[count] == portDef[i,j,k].sNegCalFileName)
						     {	break;}
			         } //***** check each possible match.  if count<=nIndex, match has been found.
			         if (count>nIndex)//***** found new value for unique cal def file
			         {
				     nIndex = nIndex + 1;
			        	fileSupport.Log("SGEN","Adding "+portDef[i,j,k].sNegCalFileName+" "+nIndex.ToString());
				     sUCD[nIndex] = portDef[i,j,k].sNegCalFileName;
				     nUCD = nUCD + 1;
                     if (nUCD >= nMaxUCD)
	                 {
				     fileSupport.ErrorLog("SGEN","Exceeded max number of calibration definitions of "+nMaxUCD.ToString());
				     return false;
                        }
			        fileSupport.Log("SGEN","Unique cal def file names neg subsequent "+nUCD +" "+i.ToString()+" "+j.ToString()+" "+k.ToString());
			         }
		          } //***** end else subsequent entry
                }  //**** end if 
            }
	        else	//**************** BEGIN POSITIVE SIDE  ******************
            {
              // Mirrors the negative branch, using sPosCalFileName.
              if (portDef[i,j,k] != null && portDef[i,j,k].sType != "True Differential Blank")
              {
	              if (sUCD[nIndex] == null)	  //***  set first entry to first item
	              {
                        sUCD[nIndex] = portDef[i,j,k].sPosCalFileName;
                        nUCD = nUCD + 1;
                        if (nUCD >= nMaxUCD)
	                   {
			            fileSupport.ErrorLog("SGEN","Exceeded max number of calibration definitions of "+nMaxUCD.ToString());
                     return false;
                      }
			         fileSupport.Log("SGEN","Unique cal def file names pos first "+nUCD+" "+i.ToString()+" "+j.ToString()+" "+k.ToString());
	              }
	              else	//***** set subsequent entries, otherwise ignore.
	              {
				     for (count=0;count<nIndex+1;count++)
				     {
					       if (sUCD[count] == portDef[i,j,k].sPosCalFileName)
						     break;//***** check each possible match.  if count<=nIndex, match has
						     //******* already been found.
			         }
					     if (count>nIndex)//***** found new value for unique cal def file
			        {
				      nIndex = nIndex + 1;
			        	   fileSupport.Log("SGEN","Adding "+portDef[i,j,k].sPosCalFileName+" "+nIndex.ToString());
				      sUCD[nIndex] = portDef[i,j,k].sPosCalFileName;
				      nUCD = nUCD + 1;
                   if (nUCD >= nMaxUCD)
	                      {
				        fileSupport.ErrorLog("SGEN","Exceeded max number of calibration definitions of "+nMaxUCD.ToString());
				        return false;
                        }
			              fileSupport.Log("SGEN","Unique cal def file names pos subsequent "+nUCD +" "+i.ToString()+" "+j.ToString()+" "+k.ToString());
			         }
		          }
                 }
            }
          }
        }
      }
      fileSupport.Log("SGEN","Number of unique cal files "+(nIndex+1).ToString());
      for (int ll=0; ll<nIndex+1; ++ll)
      {
       fileSupport.Log("SGEN","Unique Cal File Names "+ sUCD[ll]);
      }

      return true;
    }
    //*******************************************************************************
    //**********************  FIND UNIQUE PRESSURES  ********************************
    //*******************************************************************************

      private (bool, bool) PortTypeTest(string sType)
      {
          // Returns (absolute, gauge) for a port type; any type other than "Absolute" or "Gauge"
          // gives (false, false).
          if (sType == "Absolute")
          {
              return (true, false);
          }
          else if (sType == "Gauge")
          {
              return (false, true);
          }
          else
          {
              return (false, false);
          }
      }

    public bool FindUniquePressures(String sRange, ref int nUPP, String[] sUPP, bool[] bAbs, int nMaxUPP, bool bPos, String sType, PortDef[,,] portDef, bool[] bGauge)
	{
      // For one calibrator range, collects the distinct pressure strings listed by the ports that
      // use that range on the chosen side. It takes cal strings in "Cal" mode and val strings
      // otherwise, from nine candidate slots per port. Each stored pressure takes bAbs and bGauge
      // from the port that first listed it. The list is then sorted and rewritten from floats, and
      // nUPP receives the count. Returns false when more than nMaxUPP distinct values turn up.
      int nIndex=0;

      sUPP.Initialize();
      int i,j,k;
      int m;
      int p;
      float[] fUPP = new float[nMaxUPP];
      bool bFirstTime;
      bool bFoundOne;
      bool bCalMode = false;


      float procPress;


      // Clears every slot so that strings from the previous range can't leak into this one.
      for (i=0; i<nMaxUPP; i++) sUPP[i] = null;

      nUPP = 0;
      bFirstTime = true;
      bFoundOne = false;

      // Only "Cal" selects cal points; every other sType, named here or not, uses val points.
      if (sType == "Ar") bCalMode = false;
      if (sType == "Cal") bCalMode = true;
      if (sType == "Val") bCalMode = false;



	  fileSupport.Log("SGEN","Starting find unique pressures for "+sRange);
      fileSupport.Log("SGEN","Pos is "+bPos);
      fileSupport.Log("SGEN","Type is "+sType);

      //*************  device loop  *********************
      for (i=0; i<8; ++i)
      {
        //************  module loop  ******************
        for (j=0; j<8; ++j)
        {
          //************ port loop *******************
          for (k=0; k<64; ++k)
          {
            // Null slots and True Differential Blank ports contribute no pressures.
            if (portDef[i,j,k] != null)
            {
              if (portDef[i,j,k].sType != "True Differential Blank")
              {
              if (!bPos)        //********* negative side  *****************
              {
                if (sRange == portDef[i,j,k].sNegCalFileName)
                {
                  for(p=0; p<9; p++)
                  {
                  	// && binds tighter than ||, so this reads as (val is a number in val mode) or
                  	// (cal is a number in Cal mode). IsNumber runs on the val entry in both modes.
                  	if (IsNumber(portDef[i,j,k].sNegVal[p]) && bCalMode==false || IsNumber(portDef[i,j,k].sNegCal[p]) && bCalMode==true)
                    {
                      // Slot 0 is handled separately because the search below assumes it already
                      // holds a value.
                      if (bFirstTime)
                      {
                        (bAbs[0], bGauge[0]) = PortTypeTest(portDef[i,j,k].sType);
			                  fileSupport.Log("SGEN","bAbs="+bAbs[0].ToString()+", bGauge="+bGauge[0].ToString());

                        // `!bCalMode == true` applies the negation first, so this branch is val
                        // mode.
                        if (!bCalMode == true)
                        {
                          bFoundOne=true;
                          fileSupport.Log("SGEN","Adding first neg val pressure "+portDef[i,j,k].sNegVal[p]+" "+nIndex.ToString());
                          sUPP[0] = portDef[i,j,k].sNegVal[p];
                        }
                        else
                        {
                          bFoundOne=true;
			                     fileSupport.Log("SGEN","Adding first neg cal pressure "+portDef[i,j,k].sNegCal[p]+" "+nIndex.ToString());
                          sUPP[0] = portDef[i,j,k].sNegCal[p];
                        }
                        bFirstTime = false;
                      }
                      else
                      {
                        // Exact string comparison, so "10" and "10.0" count as different pressures
                        // at this stage.
                        for(m=0; m<nIndex+1; ++m)
                        {
                          if (!bCalMode==true)
                          {
                            if (sUPP[m] == portDef[i,j,k].sNegVal[p])
                            {
                              break;
                            }
                          }
                          else if (sUPP[m] == portDef[i,j,k].sNegCal[p])
                          {
                            break;
                          }
                        }
                        // m passes nIndex only when the loop found no equal string.
                        if (m>nIndex)
                        {
                          nIndex = nIndex + 1;
                          // This return happens before nUPP is set at the end, so the caller sees
                          // nUPP as 0 with sUPP only partly filled.
                          if (nIndex >= nMaxUPP) return false;
                          (bAbs[nIndex], bGauge[nIndex]) = PortTypeTest(portDef[i,j,k].sType);
			                fileSupport.Log("SGEN","bAbs="+bAbs[nIndex].ToString()+", bGauge="+bGauge[nIndex].ToString());
                        if (!bCalMode==true)
			                  {
			                  fileSupport.Log("SGEN","Adding neg val pressure "+portDef[i,j,k].sNegVal[p]+" "+nIndex.ToString());
                              sUPP[nIndex] = portDef[i,j,k].sNegVal[p];
			                    }
                        else
		                      {
		                        fileSupport.Log("SGEN","Adding neg cal pressure "+portDef[i,j,k].sNegCal[p]+" "+nIndex.ToString());
                              sUPP[nIndex] = portDef[i,j,k].sNegCal[p];
                            }
                        }
                      }
                    }
                  }
                }
              }
              else        //*********** positive side *********************
              {
                // Mirrors the negative side, using sPosCalFileName, sPosVal and sPosCal.
                if (sRange == portDef[i,j,k].sPosCalFileName)
                {
                  for (p=0; p<9; ++p)
                  {
                   if (IsNumber(portDef[i,j,k].sPosVal[p]) && bCalMode==false || IsNumber(portDef[i,j,k].sPosCal[p]) && bCalMode==true)
                    {
                      if (bFirstTime)
                      {
                      (bAbs[0], bGauge[0]) = PortTypeTest(portDef[i,j,k].sType);
			                  fileSupport.Log("SGEN","bAbs="+bAbs[0].ToString()+", bGauge="+bGauge[0].ToString());

                        if (!bCalMode==true)
                        {
                        bFoundOne=true;
 			                  fileSupport.Log("SGEN","Adding first pos val pressure "+portDef[i,j,k].sPosVal[p]+" "+nIndex.ToString());
                            sUPP[0] = portDef[i,j,k].sPosVal[p];
                        }
                        else
                        {
                        bFoundOne=true;
			                  fileSupport.Log("SGEN","Adding first pos cal pressure "+portDef[i,j,k].sPosCal[p]+" "+nIndex.ToString());
                            sUPP[0] = portDef[i,j,k].sPosCal[p];
                        }
                        bFirstTime = false;
                      }
                      else
                      {
                        for(m=0; m<nIndex+1; ++m)
                        {
                          if (!bCalMode==true)
                          {
                            if (sUPP[m] == portDef[i,j,k].sPosVal[p])
                            {
                              break;
                            }
                          }
                          else if (sUPP[m] == portDef[i,j,k].sPosCal[p])
                          {
                            break;
                          }
                        }
                        if (m>nIndex)
                        {
                          nIndex = nIndex + 1;
                          if (nIndex >= nMaxUPP) return false;
                          (bAbs[nIndex], bGauge[nIndex]) = PortTypeTest(portDef[i,j,k].sType);
			                fileSupport.Log("SGEN","bAbs="+bAbs[nIndex].ToString()+", bGauge="+bGauge[nIndex].ToString());
                        if (!bCalMode==true)
			                  {
			                  fileSupport.Log("SGEN","Adding pos val pressure "+portDef[i,j,k].sPosVal[p]+" "+nIndex.ToString());
                            sUPP[nIndex] = portDef[i,j,k].sPosVal[p];
                            }
                        else
                        {
		                            fileSupport.Log("SGEN","Adding pos cal pressure "+portDef[i,j,k].sPosCal[p]+" "+nIndex.ToString());
                            sUPP[nIndex] = portDef[i,j,k].sPosCal[p];
                            }
                        }
                      }
                    }
                  }
                }
              }
              }
            }
          }
        }
      }
//sort unique pressure array here  //***  ASCENDING SORT  ***

      if (bFoundOne == false)
      {
        // No matching entries means zero pressures, and sUPP stays all null.
        nUPP = 0;
      }
      else
      {
        nUPP = nIndex + 1;
      }
      for (i=0;i<nUPP;i++)
      {
      // A failed parse prints a message and leaves that slot at 0; IsNumber has already screened
      // these strings.
      try{fUPP[i] = Convert.ToSingle(sUPP[i]);}catch{Console.WriteLine("Not a single 1");}
      }

//Since the "absolute" points are really only "almost" sorted, we'll do something different.
//first, the 14.0 make these out of order.  since the dsa points are still in their
//order, subtracting 14.0 will let us generate a pseudo-gauge pressure that will keep
//things in order again.
//bubble sort should be faster on only "slightly" unsorted numbers, so we'll try it

//***  bubble sort algorithm  ***
      float[] pseudoP=new float[nMaxUPP];
      bool[] tags=new bool[nMaxUPP];

      // Worked example: with 5 gauge, 14.5 absolute and 10 gauge, the sort keys are 5, 0.5 and 10,
      // which gives the order 14.5, 5, 10.
      procPress=14.0F;

      for (p=0;p<nUPP;p++)
      {
      // tags starts as a copy of bAbs so that the absolute flags can travel through the sort.
      tags[p] = bAbs[p];

      if (tags[p] == true)
      pseudoP[p] = fUPP[p] - procPress;
      else
      pseudoP[p] = fUPP[p];
      }





      // The sort swaps tags and bGauge together with the values, so each bAbs and bGauge flag
      // stays with its own pressure.
      bubbleSort(pseudoP, nUPP, tags, bGauge);

      // Undoes the shift: absolute entries get 14.0 added back, which restores their values up to
      // float rounding.
      for (p=0;p<nUPP;p++)
      {
      bAbs[p] = tags[p];

      if (tags[p] == true)
      fUPP[p] = pseudoP[p] + procPress;
      else
      fUPP[p] = pseudoP[p];

      // The strings are regenerated with float.ToString, and the numeric match in FillChannels
      // tolerates that formatting.
      sUPP[p] = fUPP[p].ToString();
      }








      fileSupport.Log("SGEN","Range name "+sRange);
      fileSupport.Log("SGEN","Number of unique pressures "+nUPP.ToString());
      for (int ll=0;ll<nUPP;++ll)
      {
	    fileSupport.Log("SGEN","Ordered Unique Pressures "+ll.ToString()+" "+sUPP[ll]+ " Abs "+bAbs[ll].ToString());
      }

	  fileSupport.Log("SGEN","Ending find unique pressures for "+sRange);


    return true;
    }
    //*********************************************************************************
    //********************   FILL    CHANNELS      ************************************
    //*********************************************************************************
    public bool FillChannels(String sRange, String sPressPoint, ref int nChan, int[] nDevices, int[] nModules, int[] nPorts, ref
      float[] fFsp, ref float[] fTol, ref bool[,]bDsaTdBlank, int nMaxChan,bool bPos,String sType, PortDef[,,] portDef)
    {
        // Lists in nDevices, nModules, nPorts, fFsp and fTol every port on the range's side whose
        // pressure entry equals sPressPoint numerically, and sets nChan to the count. The entry is
        // the cal value in "Cal" mode and the val value otherwise. A port that lists the same
        // pressure in two of its nine slots yields two channels. Also marks True Differential
        // Blank ports in bDsaTdBlank, and returns false when the buffers fill up.
        int i,j,k;
        int p;
      bool bCalMode = false;


      // As in FindUniquePressures, only "Cal" selects cal points.
      if (sType == "Ar") bCalMode = false;
      if (sType == "Cal") bCalMode = true;
      if (sType == "Val") bCalMode = false;



      // Restarting at zero overwrites whatever the previous call stored.
      nChan = 0;
      //*************  device loop  *********************
      for (i=0; i<8; ++i)
      {
        //************  module loop  ******************
        for (j=0; j<8; ++j)
        {
          //************ port loop *******************
          for (k=0; k<64; ++k)
          {
            if (portDef[i,j,k] != null)
            {
              if (portDef[i,j,k].sType != "True Differential Blank")
              {
              if (!bPos)        //********* negative side  *****************
              {
                // Only ports whose negative calibrator file is this range are considered.
                if (sRange == portDef[i,j,k].sNegCalFileName)
                {

                  for(p=0; p<9; p++)   //*** test val pts ***
                  {
  
                    if(IsNumber(portDef[i,j,k].sNegVal[p]) && bCalMode == false)
                    {
                      // Compared as floats within ±0.0001 rather than as strings, because
                      // sPressPoint has been through float formatting. For example, an entry
                      // "10.0" matches the point "10".
                      const float epsilon = .0001f;
                      if (System.Convert.ToSingle(portDef[i,j,k].sNegVal[p]) <= System.Convert.ToSingle(sPressPoint) + epsilon &&
                          System.Convert.ToSingle(portDef[i,j,k].sNegVal[p]) >= System.Convert.ToSingle(sPressPoint) - epsilon )
                      {
                        nDevices[nChan] = i;
                        nModules[nChan] = j;
                        nPorts[nChan] = k;
                        // Both parses share one try, so if either the full-scale or the tolerance
                        // text fails to parse, both are set to 0.
                        try{fFsp[nChan] = Convert.ToSingle(portDef[i,j,k].sMaxPress);
                          fTol[nChan] = Convert.ToSingle(portDef[i,j,k].sTol);}
                                            	catch {fFsp[nChan] = 0.0F;fTol[nChan] = 0.0F; }
			                  fileSupport.Log("SGEN","Fsp4 "+sType +" chan is "+nChan.ToString()+" "+i.ToString()+" "+j.ToString()+" "+k.ToString()+" "+fFsp[nChan].ToString()+" "+fTol[nChan].ToString());
                        nChan = nChan + 1;
                        // Checked after storing, so the method stops with nChan equal to nMaxChan
                        // and returns false.
                        if (nChan >= nMaxChan)
                        {
                          return false;
                        }
                      }
                    }

                    // The cal entry is tested for being a number in every mode, but it is matched
                    // only in Cal mode.
                    if(IsNumber(portDef[i,j,k].sNegCal[p]))
                    {
                      if(bCalMode==true)  //  test cal points
                      {
                      const float epsilon = .0001f;
                      if (System.Convert.ToSingle(portDef[i,j,k].sNegCal[p]) <= System.Convert.ToSingle(sPressPoint) + epsilon &&
                          System.Convert.ToSingle(portDef[i,j,k].sNegCal[p]) >= System.Convert.ToSingle(sPressPoint) - epsilon )
                        {
                          nDevices[nChan] = i;
                          nModules[nChan] = j;
                         	nPorts[nChan] = k;
                          try{fFsp[nChan] = Convert.ToSingle(portDef[i,j,k].sMaxPress);
                          fTol[nChan] = Convert.ToSingle(portDef[i,j,k].sTol);}
                                            	catch {fFsp[nChan] = 0.0F;fTol[nChan] = 0.0F; }
			                  fileSupport.Log("SGEN","Fsp3 "+sType +" chan is "+nChan.ToString()+" "+i.ToString()+" "+j.ToString()+" "+k.ToString()+" "+fFsp[nChan].ToString()+" "+fTol[nChan].ToString());
                          nChan = nChan + 1;
                          if (nChan >= nMaxChan)
                          {
                            return false;
                          }
                        }
                      }
                    }
                  }
                }
              }
              else        //*********** positive side *********************
              {
                // Mirrors the negative side, using sPosCalFileName, sPosVal and sPosCal.
                if (sRange == portDef[i,j,k].sPosCalFileName)
                {

                  for (p=0; p<9; ++p)
                  {
                    if (IsNumber(portDef[i,j,k].sPosVal[p]) && bCalMode==false)
                    {
                      const float epsilon = .0001f;
                      if (System.Convert.ToSingle(portDef[i,j,k].sPosVal[p]) <= System.Convert.ToSingle(sPressPoint) + epsilon &&
                          System.Convert.ToSingle(portDef[i,j,k].sPosVal[p]) >= System.Convert.ToSingle(sPressPoint) - epsilon )
                      {
                        nDevices[nChan] = i;
                        nModules[nChan] = j;
                        nPorts[nChan] = k;
                        try{fFsp[nChan] = Convert.ToSingle(portDef[i,j,k].sMaxPress);
                          fTol[nChan] = Convert.ToSingle(portDef[i,j,k].sTol);}
                                            	catch {fFsp[nChan] = 0.0F;fTol[nChan] = 0.0F; }
			                  fileSupport.Log("SGEN","Fsp2 "+sType +" chan is "+nChan.ToString()+" "+i.ToString()+" "+j.ToString()+" "+k.ToString()+" "+fFsp[nChan].ToString()+" "+fTol[nChan].ToString());
                        nChan = nChan + 1;
                        if (nChan >= nMaxChan)
                        {
                          return false;
                        }
                      }
                    }

                    if (IsNumber(portDef[i,j,k].sPosCal[p]))
                    {
                      if(bCalMode==true)  //  test cal points
                      {
                      const float epsilon = .0001f;
                      if (System.Convert.ToSingle(portDef[i,j,k].sPosCal[p]) <= System.Convert.ToSingle(sPressPoint) + epsilon &&
                          System.Convert.ToSingle(portDef[i,j,k].sPosCal[p]) >= System.Convert.ToSingle(sPressPoint) - epsilon )
                        {
                          nDevices[nChan] = i;
                          nModules[nChan] = j;
                         	nPorts[nChan] = k;
                          try{fFsp[nChan] = Convert.ToSingle(portDef[i,j,k].sMaxPress);
                          fTol[nChan] = Convert.ToSingle(portDef[i,j,k].sTol);}
                                            	catch {fFsp[nChan] = 0.0F;fTol[nChan] = 0.0F; }
			                  fileSupport.Log("SGEN","Fsp1 "+sType +" chan is "+nChan.ToString()+" "+i.ToString()+" "+j.ToString()+" "+k.ToString()+" "+fFsp[nChan].ToString()+" "+fTol[nChan].ToString());
                          nChan = nChan + 1;
                          if (nChan >= nMaxChan)
                          {
                            return false;
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
              else
              {
                  // A blank port is recorded by device and port index only; the module index plays
                  // no part. The mark is set again on every call, with the same result.
                  fileSupport.Log("SGEN","Set blank to true for " + i.ToString() + " " + j.ToString() + " " + k.ToString());
                  bDsaTdBlank[i,k]=true;
              }
            }

          }
        }
      }
      return true;
    }
    private bool GetCalInfo(String sCalDefFileName, ref int nCalAdd, ref String sNpr, ref String sMmp)
    {
      // Reads a calibrator file named relative to sBaseDir with its own SetUpCal, and copies out
      // the address, NPR and MMP. On failure it returns false and leaves all three ref values as
      // they were.
      String sErrorMsg="";
      CalDef cald = new CalDef();
      SetUpCal setUpCal = new SetUpCal();
	  fileSupport.Log("SGEN","FIND CAL INFO "+sCalDefFileName);

      if (setUpCal.ReadFile(sBaseDir + sCalDefFileName, cald, ref sErrorMsg))
      {
	  fileSupport.Log("SGEN","CAL ADDR "+cald.sCalAdd+" NPR "+cald.sNpr+" MMP "+cald.sMmp);

        // Convert.ToInt32 throws when the address text is not an integer, and Fill does not catch
        // it.
        nCalAdd = Convert.ToInt32(cald.sCalAdd);
        sNpr = cald.sNpr;
        sMmp = cald.sMmp;
        return true;
      }
      return false;
    }

      public bool IsNumber(String s)
    {
        // s must not be null, since Equals is called on it. Empty strings and "x" are rejected
        // without parsing.
        if (s.Equals("") || s.Equals("x")) return false;
        try
        {
            // Convert.ToSingle parses with the current culture, so the decimal separator it
            // accepts depends on the machine's settings.
            System.Convert.ToSingle(s);
            return true;
        }
        catch(Exception e)
        {
            // Every rejected string is written to the console together with its exception.
            Console.WriteLine("DEBUG: {0}", e.ToString());
            Console.WriteLine("DEBUG: s= \"{0}\"", s);
            return false;
        }

    }

    private void bubbleSort(float [] numbers, int array_size, bool[] tags, bool[] tags2)
    {
      // Ascending bubble sort over the first array_size entries; pass i carries the largest
      // remaining value to position i. Only strictly greater neighbours swap, so equal values keep
      // their order. Example: [5, 0.5, 10] becomes [0.5, 5, 10] after the swap at j = 1, and the
      // later passes find nothing to move. With array_size 0 the outer loop doesn't run.
      int i, j;
      float temp;
      bool btemp;

      for (i = (array_size - 1); i >= 0; i--)
      {
	 for (j = 1; j <= i; j++)
	 {
	    if (numbers[j-1] > numbers[j])
	    {
	       temp = numbers[j-1];
           btemp = tags[j-1];
	       numbers[j-1] = numbers[j];
           tags[j-1] = tags[j];
	       numbers[j] = temp;
           tags[j] = btemp;
           btemp = tags2[j-1];
           tags2[j-1] = tags2[j];
           tags2[j] = btemp;
	    }
	 }
      }
    }
}

}
