/*
 * Drives one pressure-measuring device over a plain-text TCP session on port 23, and prepares,
 * uploads and downloads its calibration tables. Open creates the client and stream that every
 * later call shares. Snd drains stale input, writes an ASCII command ended by a carriage return
 * and sleeps for a dwell; RcvToPrompt, Rcv and their variants split the reply on CR, LF, '>' and
 * ';' into a null-terminated array of lines. Non-DSA devices are read up to their '>' prompt after
 * most commands, while DSA devices get a single timed read when a reply is wanted and otherwise
 * have their replies drained by the next send. The class keeps state between calls:
 * GetOriginalSettings has to come before ReplaceOriginalSettings, and MakeMnB or MakeTempTable has
 * to come before WriteDsaListAndInsert, whose file UploadDsaMBandInsert then sends.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CybeZo
{
    /// <summary>
    /// One instance drives one connection at a time. The saved settings lists and the gain, offset
    /// and temperature-term arrays live here between calls, so the same instance has to be used
    /// from GetOriginalSettings through ReplaceOriginalSettings, and from MakeMnB or MakeTempTable
    /// through WriteDsaListAndInsert. Every method runs on the caller's thread and blocks through
    /// each dwell and read timeout.
    /// </summary>
    public class Device
    { 
        /// <summary>
        /// Open creates the client and stream, and every send and receive helper reuses them.
        /// Before a successful Open the stream is null; Snd and the receive helpers then end in
        /// their own catch blocks and log instead of throwing.
        /// </summary>
        System.Net.Sockets.TcpClient t;
        System.Net.Sockets.NetworkStream s;
        /// <summary>
        /// ConnOpen keeps Close from closing a stream twice, or closing one that Open never made.
        /// bDoRestore is set only at the end of GetOriginalSettings and is cleared by Open and
        /// Close, so ReplaceOriginalSettings replays nothing unless the settings were read on the
        /// current connection.
        /// </summary>
        bool ConnOpen, bDoRestore;
        /// <summary>
        /// The log sink and the progress display come from the constructor and are used without
        /// null checks.
        /// </summary>
        FileSupport fileSupport;
        ActionProgress prog;
        char[] sc = new char[] { ' ' };
        /// <summary>
        /// Each settings list holds one device command per slot and is read up to the first null
        /// slot, which marks the end. GetOriginalSettings replaces these arrays with the 10000-slot
        /// arrays the receive helpers return, so after it runs the capacity is that of the reply
        /// array, not 50.
        /// </summary>
        string[] sListS = new string[50];
        string[] sListSG1 = new string[50];
        string[] sListC = new string[50];
        string[] sListI = new string[50];
        string[] sListD = new string[50];
        string[] sListH = new string[50];
        string[] sListL = new string[50];
        string[] sListB = new string[50];
        string[] sListN = new string[50];
        /// <summary>
        /// sListG and sListO receive the per-channel "SET TEMPM" and "SET TEMPB" lines from MakeMnB
        /// in slots 0 to 15, and WriteDsaListAndInsert writes them out. GetOriginalSettings empties
        /// them.
        /// </summary>
        string[] sListG = new string[50];
        string[] sListO = new string[50];
        string[] sListA = new string[50];
        /// <summary>
        /// MakeTempTable fills this with one "SET TEMP" line per channel and temperature point, 16
        /// lines per point. Twelve temperature points (192 lines) is the most that still leaves a
        /// null end marker in the 200 slots.
        /// </summary>
        string[] sListTemp = new string[200];
        /// <summary>
        /// Holds the "LIST PTP" reply. It is read from the device and replayed to it only when the
        /// device type is "DSA-PTP".
        /// </summary>
        string[] sListPtp = new string[200];
        /// <summary>
        /// Per-channel gain and offset, parsed from the LIST G and LIST O replies in the DSA branch
        /// of GetTable and indexed by reply line. MakeInserts only logs them beside each port.
        /// </summary>
        float[] fGain = new float[50];
        float[] fOffset = new float[50];
        float[] fTempA = new float[16];
        /// <summary>
        /// Temperature gain (M) and offset (B) per channel, set by MakeMnB. A channel marked blank
        /// gets gain 32767 and offset 0.
        /// </summary>
        float[] fTempGain = new float[16];
        float[] fTempOffset = new float[16];

        /// <summary>
        /// Only stores the collaborators. Open has to succeed before any method that talks to the
        /// device.
        /// </summary>
        public Device(FileSupport pFs, ActionProgress pProg)
        {
            fileSupport = pFs;
            prog = pProg;
        }

        /// <summary>
        /// Opens the ethernet connection 
        /// </summary>
        /// <param name="sType"></param>
        /// <param name="sIpAdd"></param>
        /// <returns></returns>
        public Boolean Open(String sType, String sIpAdd)
        {
            // Cleared first, so lists saved on an earlier connection are not replayed on this one
            // until GetOriginalSettings runs again.
            bDoRestore = false;
            fileSupport.Log("DEV", "Open " + sType + " " + sIpAdd);
            try
            {
                // Connect on port 23
                t = new TcpClient();
                // Connect blocks until the connection is made, or throws, for example on a refused
                // connection or an address that cannot be resolved. Either way control goes to the
                // catch, and the method reports failure through its return value rather than an
                // exception.
                t.Connect(sIpAdd, 23);
                s = t.GetStream();
                ConnOpen = true;
                return true;
            }
            catch (Exception e)
            {
                fileSupport.ErrorLog("DEV", "Open " + sIpAdd + " Ex " + e.ToString());
                // The client was created before Connect, so it is never null here. With ConnOpen
                // false, a later Close leaves the stream alone.
                t.Close();
                ConnOpen = false;
                return false;
            }
        }

         /// <summary>
         /// Closes the ethernet connection
         /// </summary>
        public void Close()
        {
            // Close everything.
            if (ConnOpen == true)
            {
                fileSupport.Log("DEV", "Closed");
                // The stream is closed before its client. Both fields stay assigned, so the next
                // Open simply replaces them.
                s.Close();
                t.Close();
                ConnOpen = false;
            }
            // Runs even when nothing was open, so a closed device never has a restore pending.
            bDoRestore = false;
        }

        /// <summary>
        /// Downloads and saves current device settings, temporarily
        /// </summary>
        /// <param name="testDef"></param>
        public void GetOriginalSettings(TestDef testDef)
        {
            // Snapshots the device's current settings by sending LIST commands and storing the
            // reply lines, which ReplaceOriginalSettings later sends back unchanged. Non-DSA
            // devices are read up to the prompt after a 100 ms dwell. DSA devices get a 500 ms
            // dwell and one Rcv read, so only what has arrived by that read is captured; any later
            // part of a reply is drained and discarded by the next Snd.
            int k = 0;

            // Clear settings arrays
            for (k = 0; k < 50; k++)
            {
                // Lists not fetched on this call, such as H, L, B and N outside "Full
                // Calibration", must start empty, or WriteDsaListAndInsert would write lines left
                // over from an earlier device. sListG and sListO are cleared too, so afterwards
                // they hold only what MakeMnB writes.
                sListS[k] = null;
                sListSG1[k] = null;
                sListC[k] = null;
                sListI[k] = null;
                sListD[k] = null;
                sListH[k] = null;
                sListL[k] = null;
                sListB[k] = null;
                sListN[k] = null;
                sListG[k] = null;
                sListO[k] = null;
                sListPtp[k] = null;
            }
            if (testDef.bIsDsa == false)
            {
                // Each assignment replaces the whole array with the reply. A timed-out reply is an
                // array of nulls, which later reads as an empty list.
                Snd("LIST S", 100); sListS = RcvToPrompt();
                Snd("LIST SG 1", 100); sListSG1 = RcvToPrompt();
                Snd("LIST C", 100); sListC = RcvToPrompt();
                Snd("LIST I", 100); sListI = RcvToPrompt();
                Snd("LIST D", 100); sListD = RcvToPrompt();
            }
            else
            {
                Snd("LIST S", 500); sListS = Rcv();
                Snd("LIST C", 500); sListC = Rcv();
                Snd("LIST I", 500); sListI = Rcv();
                // The PTP list is fetched only for "DSA-PTP", the same condition under which
                // ReplaceOriginalSettings replays it.
                if (testDef.sDevType == "DSA-PTP")
                {
                    Snd("LIST PTP", 500); sListPtp = Rcv();
                }
                // H, L, B and N are fetched only for a full calibration, where
                // WriteDsaListAndInsert copies them into the data file. ReplaceOriginalSettings
                // never sends them back.
                if (testDef.sCalType == "Full Calibration")
                {               
                    Snd("LIST H", 500); sListH = Rcv();
                    Snd("LIST L", 500); sListL = Rcv();
                    Snd("LIST B", 500); sListB = Rcv();
                    Snd("LIST N", 500); sListN = Rcv();
                }
            }
            // Set even if some reads timed out, because the receive helpers log failures and
            // return empty arrays instead of throwing. A restore then simply sends fewer lines.
            bDoRestore = true;
        }

        /// <summary>
        /// Restores previously saved device settings
        /// </summary>
        /// <param name="testDef"></param>
        public void ReplaceOriginalSettings(TestDef testDef)
        {
            // Without a snapshot from the current connection, nothing is sent. On non-DSA devices
            // each line is followed by a read to the prompt, so replies never pile up. On a DSA
            // the lines are sent with a 100 ms dwell and no read, and their replies are drained by
            // the next Snd.
            if (bDoRestore)
            {
                if (testDef.bIsDsa == false)
                {
                    // Sent ahead of the saved lists, just as SetUp and GetData send it ahead of
                    // their own SET CHAN1 lines.
                    Snd("SET CHAN1 0", 100); RcvToPrompt();

                    int k = 0;
                    // Each loop stops at the first null, so an empty or timed-out list sends
                    // nothing. The lists go out in the order S, SG1, C, I, D, the same order in
                    // which they were read.
                    for (k = 0; sListS[k] != null; k++)
                        {
                            Snd(sListS[k], 100);
                            RcvToPrompt();
                        }
                    for (k = 0; sListSG1[k] != null; k++)
                    {
                        Snd(sListSG1[k], 100);
                        RcvToPrompt();
                    }
                    for (k = 0; sListC[k] != null; k++)
                        {
                            Snd(sListC[k], 100);
                            RcvToPrompt();
                        }
                    for (k = 0; sListI[k] != null; k++)
                        {
                            Snd(sListI[k], 100);
                            RcvToPrompt();
                        }
                    for (k = 0; sListD[k] != null; k++)
                        {
                            Snd(sListD[k], 100);
                            RcvToPrompt();
                        }
                }
                else
                {
                    int k = 0;
                    // Same replay, without reads. sListSG1 and sListD are not sent on this path,
                    // because GetOriginalSettings does not fetch them for DSA devices.
                    for (k = 0; sListS[k] != null; k++)
                        {
                            Snd(sListS[k], 100);
                        }
                    for (k = 0; sListC[k] != null; k++)
                        {
                            Snd(sListC[k], 100);
                        }
                    for (k = 0; sListI[k] != null; k++)
                        {
                            Snd(sListI[k], 100);
                        }
                    if (testDef.sDevType == "DSA-PTP")
                    {
                        for (k = 0; sListPtp[k] != null; k++)
                        {
                            Snd(sListPtp[k], 100);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets orig device to superuser if required
        /// </summary>
        /// <param name="devNum"></param>
        /// <param name="testDef"></param>
        public void SetSuper(int devNum, TestDef testDef)
        {
            //Get version
            string[] sDataLines = new string[10];
            // Only the "RAD" and "RSM" device types are affected. "RAD" logs in only when its
            // version parses to 5.0 or higher, "RSM" always logs in, and any other type sends
            // nothing.
            fileSupport.Log("DEV", "Cheking for RSM or RAD 5.xx version " + testDef.sIpAdd[devNum]);
            if (testDef.sDevType == "RAD")
            {
                fileSupport.Log("DEV", "RAD type " + testDef.sIpAdd[devNum]);
                // Zero dwell, so the read to the prompt starts at once and waits up to 4 s for
                // each byte.
                Snd("VER", 0);
                sDataLines = RcvToPrompt();
                float fVer = 0.0f;
                try
                {
                    // Takes four characters starting one before the first '.', so a reply line
                    // such as "VER 5.12" gives "5.12", which parses to 5.12. A line without a '.'
                    // makes the start index -2, and a missing reply makes the line null; both
                    // throw and fall back to 1.0, which skips the login. Convert.ToSingle follows
                    // the current culture, so a culture with a comma decimal separator reads the
                    // text differently.
                    fVer = Convert.ToSingle(sDataLines[0].Substring(sDataLines[0].IndexOf(".") - 1, 4));
                    fileSupport.Log("DEV", "RAD Version is " + fVer.ToString());
                }
                catch
                {
                    fileSupport.Log("DEV", "RAD Version not found, using 1.00");
                    fVer = 1.0f;
                }
                if (fVer >= 5.0)
                {
                    Snd("LOGIN SUPER", 100);
                    RcvToPrompt();
                }
            }
            if (testDef.sDevType == "RSM")
            {
                fileSupport.Log("DEV", "RSM type " + testDef.sIpAdd[devNum]);
                Snd("LOGIN SUPER", 100);
                RcvToPrompt();
            }
        }

        /// <summary>
        /// Sets various items on device
        /// </summary>
        /// <param name="devNum"></param>
        /// <param name="testDef"></param>
        public void NewSettings(int devNum, TestDef testDef)
        {
            // Puts the device into the scan configuration used for calibration, taking the period
            // and average from the test. On non-DSA devices each command is read to the prompt. On
            // a DSA only the STATUS reply is read; the replies to the other SET lines are drained
            // by the following Snd.
            fileSupport.Log("DEV", "New settings to device " + testDef.sIpAdd[devNum]);
            if (testDef.bIsDsa == false)
            {
                Snd("SET ECHO 0", 100); RcvToPrompt();
                Snd("SET PERIOD " + testDef.sPeriod, 100); RcvToPrompt();
                Snd("SET AVG1 " + testDef.sAverage, 100); RcvToPrompt();
                // The calibration average is set to the same value as the scan average.
                Snd("SET CALAVG " + testDef.sAverage, 100); RcvToPrompt();
                Snd("SET CALZDLY 15", 100); RcvToPrompt();
                Snd("SET FORMAT 0", 100); RcvToPrompt();
                Snd("SET FPS1 1", 100); RcvToPrompt();
                Snd("SET BIN 0", 100); RcvToPrompt();
                Snd("SET ADTRIG 0", 100); RcvToPrompt();
                Snd("SET SCANTRIG 0", 100); RcvToPrompt();
                Snd("SET MPBS 4", 100); RcvToPrompt();
                Snd("SET ZC 1", 100); RcvToPrompt();
                Snd("SET UNITSCAN PSI", 100); RcvToPrompt();
                Snd("SET CVTUNIT 1.00", 100); RcvToPrompt();
            }
            else
            {
                Snd("SET ECHO 0", 100);
                // Reading the STATUS reply here empties the stream; its content is not used.
                Snd("STATUS", 100);
                Rcv();
                if (testDef.sDevType == "DSA-PTP")
                {
                    // Only "DSA-PTP" devices get these two commands.
                    Snd("SET PTPEN 0", 100);
                    Snd("SET TIME 0", 100);
                }
                // Period and average are sent as the raw strings from the test definition, without
                // any checks.
                Snd("SET PERIOD " + testDef.sPeriod, 100);
                Snd("SET AVG " + testDef.sAverage, 100);
                Snd("SET FORMAT 0", 100);
                Snd("SET FPS 1", 100);
                Snd("SET BIN 0", 100);
                Snd("SET ZC 1", 100);
                Snd("SET XSCANTRIG 0", 100);
                Snd("SET UNITSCAN PSI", 100);
                Snd("SET CVTUNIT 1.00", 100);
            }

        }

        /// <summary>
        /// Reloads the master file and uploads it to the device
        /// for use as the "base" file for the temperature insert files 
        /// </summary>
        /// <param name="devNum"></param>
        /// <param name="testDef"></param>
        public void ReloadDsaMaster(int devNum, TestDef testDef, string sFileName)
        {
            // Only acts on a DSA whose first module slot has a file name. It sends every line of
            // sFileName to the device, waits the upload dwell after each and reads no replies.
            // Other device families and an empty slot get nothing.
            string fnam = "", line;
            System.IO.StreamReader file = null;
            int iDwell;

            if (testDef.bIsDsa == true)
            {
                fileSupport.Log("DEV", "Reloading the original master files " + testDef.sIpAdd[devNum]);
                prog.Title("Reloading original master files on " + testDef.sIpAdd[devNum]);
                prog.Position(5, 100);

                // A slot counts as present only when its file name is neither empty nor a single
                // space. Every per-module method here uses this same test.
                if (testDef.sModFileName[devNum, 0] != " " && testDef.sModFileName[devNum, 0] != "")
                {
                    fnam = sFileName;
                    fileSupport.Log("INFO", "Opening file " + fnam);
                    prog.Title("Reloading original master on " + testDef.sIpAdd[devNum]);
                    prog.IncPos(5);
                    try
                    {
                        file = System.IO.File.OpenText(fnam);
                        while ((line = file.ReadLine()) != null)
                        {
                            // Parsed again for every line, so a non-numeric dwell fails on the
                            // first line, after the file has been opened; the catch closes it.
                            iDwell = Convert.ToInt32(testDef.sUpLoadDwell);
                            // Replies are not read; each later Snd drains whatever has built up
                            // before it sends.
                            Snd(line, iDwell);
                        }
                        file.Close();
                    }
                    catch (Exception e)
                    {
                        fileSupport.ErrorLog("INFO", "Could not open file " + fnam + " Ex " + e.ToString());
                        if (file != null) file.Close();
                    }
                }
            }
        }

         /// <summary>
         /// Reloads the MPF file and uploads it to the enclosure
         /// for use as the "base" file for the temprtature insert files 
         /// </summary>
         /// <param name="devNum"></param>
         /// <param name="testDef"></param>
        public void ReloadMpf(int devNum, TestDef testDef)
        {
            int k;
            string sModSn;

            // Non-DSA only. For each of the 8 module slots with a file name, the slot's serial is
            // set to a temporary value and then back to the stored serial. Each step has a 10 s
            // dwell and a read to the prompt, and progress advances by 10 per module.
            if (testDef.bIsDsa == false)
            {
                fileSupport.Log("DEV", "Reloading the MPF files " + testDef.sIpAdd[devNum]);
                prog.Title("Reloading original MPF's on " + testDef.sIpAdd[devNum]);
                prog.Position(5, 100);
                for (k = 0; k < 8; k++)
                {
                    sModSn = testDef.sModSn[devNum, k];
                    if (testDef.sModFileName[devNum, k] != " " && testDef.sModFileName[devNum, k] != "")
                    {
                        prog.Status("For module " + sModSn);
                        // The temporary serial is the 1-based slot number times 1000. For slot
                        // index 2 this sends "SET SN3 3000", then "SET SN3 " followed by the
                        // stored serial.
                        Snd("SET SN" + (k+1).ToString() + " " + ((k+1)*1000).ToString(), 10000);
                        RcvToPrompt();
                        prog.IncPos(5);
                        Snd("SET SN"+(k+1).ToString()+" "+sModSn, 10000);
                        RcvToPrompt();
                        prog.IncPos(5);
                    }
                }
            }
        }

        /// <summary>
        /// Starts zero cal, used for PTP, continuonus mode
        /// </summary>
        /// <param name="devNum"></param>
        /// <param name="testDef"></param>
        public void StartZeroCal(int devNum, TestDef testDef)
        {
            // Starts the zero or barometric calibration without waiting for it: commands go out
            // with zero dwell and no read. EndZeroCal collects the non-DSA reply afterwards, so
            // the two must be called in that order on the same connection.
            string[] sDataLines = new string[10];
            // Get version number to see if version supports calb
            if (testDef.bIsDsa == true)
            {
                // On a DSA the version is read with the 2 s helper, which logs a timeout as an
                // ordinary message and returns an empty array. The parse below then falls back to
                // 1.0.
                Snd("VER", 0);
                sDataLines = RcvNoTimeOutError();
                float fVer = 0.0f;
                try
                {
                    fVer = Convert.ToSingle(sDataLines[0].Substring(sDataLines[0].IndexOf(".") - 1, 4));
                    fileSupport.Log("DEV", "Version is " + fVer.ToString());
                }
                catch
                {
                    fileSupport.Log("DEV", "Version not found, using 1.00");
                    fVer = 1.0f; 
                }
                // Devices flagged as absolute get CALB with the latest barometer reading; all
                // others get CALZ.
                if (testDef.bAbsInDevice[devNum] == true)
                {
                    fileSupport.Log("DEV", "Starting calb on device " + testDef.sIpAdd[devNum]);
                    // Convert.ToString formats the float in the current culture, so 14.7f becomes
                    // "14.7" where '.' is the decimal separator and "14,7" where a comma is.
                    Snd("CALB " + Convert.ToString(testDef.fLatestBaro), 0);
                }
                else
                {
                    fileSupport.Log("DEV", "Starting zero cal on device " + testDef.sIpAdd[devNum]);
                    Snd("CALZ", 0);
                }
            }
            else
            {
                fileSupport.Log("DEV", "Starting zero cal on device " + testDef.sIpAdd[devNum]);
                Snd("CALZ", 0);
            }
        }

        /// <summary>
        /// Ends zero cal
        /// </summary>
        /// <param name="devNum"></param>
        /// <param name="testDef"></param>
        public void EndZeroCal(int devNum, TestDef testDef)
        {
            fileSupport.Log("DEV", "Ending zero cal on device " + testDef.sIpAdd[devNum]);
            // For non-DSA devices the reply to CALZ is read here, up to the prompt. If the device
            // stays silent for more than 4 s between bytes, the read gives up and the reply is
            // lost. DSA replies are left in the stream for the next Snd to drain.
            if (testDef.bIsDsa == false)
            {
                RcvToPrompt(); // Discard but check more
            }
        }

        /// <summary>
        /// Runs the field cal engine for each module and waits for it to finish
        /// </summary>
        /// <param name="devNum"></param>
        /// <param name="testDef"></param>
        public bool CallFc(int devNum, TestDef testDef, string sBaseDir)
        {
            // Runs an external engine once per present module, with the module serial as the only
            // argument, and waits for each run to exit before starting the next. Non-DSA devices
            // walk all 8 slots with one executable; a DSA uses slot 0 with another. The first
            // exception returns false and skips the remaining modules. The engine's exit code is
            // not read, so true means only that each process could be started and waited on.
            string sModSn;
            int m = 0;
            if (testDef.bIsDsa == false)
            {
                for (m = 0; m < 8; m++)
                {
                    sModSn = testDef.sModSn[devNum, m];
                    prog.Status("For module " + sModSn);
                    if (testDef.sModFileName[devNum, m] != " " && testDef.sModFileName[devNum, m] != "")
                    {
                        try
                        {
                            // SetCurrentDirectory changes the working directory of the whole
                            // process, and it stays changed after this method returns. From here
                            // on, relative paths anywhere in the program resolve against sBaseDir.
                            // The engine inherits this directory and is started in it.
                            Directory.SetCurrentDirectory(sBaseDir);
                            fileSupport.Log("DEV", "Input data files and output files are expected at " + Directory.GetCurrentDirectory());
                            fileSupport.Log("DEV", "Calling field cal engine with module " + sModSn);
                            // The executable is looked up in the folder that holds this
                            // application, not in sBaseDir.
                            string sFC = Path.GetDirectoryName(Application.ExecutablePath) + @"\DsmFc051c.exe";
                            fileSupport.Log("DEV", "FC Engine is at " + sFC);
                            Process P = new Process();
                            P.StartInfo.FileName = sFC;
                            // The serial is passed unquoted, so a serial containing spaces would
                            // arrive as several arguments.
                            P.StartInfo.Arguments = sModSn;
                            P.Start();
                            // WaitForExit has no timeout, so an engine that never exits blocks
                            // this call.
                            P.WaitForExit();
                            fileSupport.Log("DEV", "Done with field cal engine with module " + sModSn);
                        }
                        catch (Exception ex)
                        {
                            fileSupport.ErrorLog("DEV", "Calling field cal engine " + sModSn + " Ex " + ex.ToString());
                            return false;
                        }
                    }
                }
            }
            else
            {
                sModSn = testDef.sModSn[devNum, 0];
                prog.Status("For module " + sModSn);
                if (testDef.sModFileName[devNum, 0] != " " && testDef.sModFileName[devNum, 0] != "")
                {
                    try
                    {
                        Directory.SetCurrentDirectory(sBaseDir);
                        fileSupport.Log("DEV", "Input data files and output files are expected at " + Directory.GetCurrentDirectory());
                        fileSupport.Log("DEV", "Calling field cal engine with module " + sModSn);
                        string sFC = Path.GetDirectoryName(Application.ExecutablePath) + @"\FieldCal56.exe";
                        fileSupport.Log("DEV", "FC Engine is at " + sFC);
                        Process P = new Process();
                        P.StartInfo.FileName = sFC;
                        P.StartInfo.Arguments = sModSn;
                        P.Start();
                        P.WaitForExit();
                        fileSupport.Log("DEV", "Done with field cal engine with module " + sModSn);
                    }
                    catch (Exception ex)
                    {
                        fileSupport.ErrorLog("DEV", "Calling field cal engine with module " + sModSn + " Ex " + ex.ToString());
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Gets list p
        /// </summary>
        /// <param name="devNum"></param>
        /// <param name="testDef"></param>
        public bool GetListP(int devNum, TestDef testDef, ActionProgress prog)
        {
            // Fills testDef.sModSn for one device. A non-DSA device is asked LIST P, and its reply
            // is parsed into 8 serials, with "000" for slots that do not parse. A DSA simply
            // copies the device serial into slot 0. The prog parameter hides the field of the same
            // name, and the method always returns true.
            string[] sDataLines = new string[500];
            string[] sModSn = new string[8];

            fileSupport.Log("DEV", "Starting GetList P for device " + devNum.ToString() + " " + testDef.sDevType);
            if (testDef.bIsDsa == false)
            {
                fileSupport.Log("DEV", "ENCL Type");
                prog.Position(5, 100);
                // Get number of modules and ports, set expectations
                Snd("LIST P", 1000); sDataLines = RcvToPrompt();
                prog.IncPos(5);
                prog.IncPos(5);
                ExtractModuleSerialNumber(sDataLines, sModSn);
                for (int k = 0; k < 8; k++)
                {
                    prog.IncPos(5);
                    testDef.sModSn[devNum, k] = sModSn[k];
                }
            }
            else
            {
                testDef.sModSn[devNum, 0] = testDef.sSerNum[devNum];
            }                      
            return true;
        }

        /// <summary>
        /// Makes M and B gain terms
        /// </summary>
        /// <param name="devNum"></param>
        /// <param name="testDef"></param>
        public bool MakeMnB(int devNum, StepGen stepGen, TestDef testDef, ActionProgress prog, string sBaseDir, bool[,] bDsaTdBlank)
        {
            // Builds a two-point temperature correction for each of the 16 channels of a DSA, from
            // the first and last temperature points. Pass one gathers the measured and target
            // temperature of each matching channel entry, per channel and temperature point. Pass
            // two fits them when first-order terms are wanted and stores the results as "SET
            // TEMPM" and "SET TEMPB" lines for WriteDsaListAndInsert. Nothing happens when slot 0
            // has no file name, and the result is always true.
            double[] M = new double[10];
            LeastSq lea = new LeastSq();
            int t = 0, r = 0, c = 0;
            int k1;
            // Rows are device channels 0 to 15 and columns are temperature points. Entries with no
            // matching table channel stay 0.
            float[,] fTemp = new float[16, stepGen.control.nNumTempPts];
            long[,] lTemp = new long[16, stepGen.control.nNumTempPts];
            float[,] ftenTemp = new float[16, stepGen.control.nNumTempPts];
            string sModNum;

            sModNum = testDef.sModSn[devNum, 0];
            prog.Status("For module " + sModNum);
            fileSupport.Log("DEV", "MnB for module " + sModNum.ToString());
            if (testDef.sModFileName[devNum, 0] != " " && testDef.sModFileName[devNum, 0] != "")
            {
                // Failures are caught per channel, so one bad table entry only leaves the
                // remaining points of that channel at 0.
                for (k1 = 0; k1 < 16; k1++)
                {
                    try
                    {
                        fileSupport.Log("DEV", "MnB Number of temp points " + stepGen.control.nNumTempPts.ToString());
                        for (t = 0; t < stepGen.control.nNumTempPts; t++)
                        {
                            fileSupport.Log("DEV", "Ranges, stepGen.control.tempPoint[t].nNumRangesPos" + stepGen.control.tempPoint[t].nNumRangesPos.ToString());
                            // Only pressure point 0 of each positive range is searched. When a
                            // channel appears in several ranges at the same temperature, the last
                            // range found wins.
                            for (r = 0; r < stepGen.control.tempPoint[t].nNumRangesPos; r++)
                            {
                                fileSupport.Log("DEV", "Table channels, stepGen.control.tempPoint[t].cppp[r].point[0].nNumChan " + stepGen.control.tempPoint[t].cppp[r].point[0].nNumChan.ToString());
                                for (c = 0; c < stepGen.control.tempPoint[t].cppp[r].point[0].nNumChan; c++)
                                {
                                    fileSupport.Log("DEV", "MnB Checking match for  Dev num=" + devNum.ToString() + " Device chan=" + k1.ToString() + " Temp=" + t.ToString() + " Range=" + r.ToString() + " Table chan=" + c.ToString() + " Table dev num=" +
                                        stepGen.control.tempPoint[t].cppp[r].point[0].channel[c].DeviceNum.ToString() + " Table module num=" + stepGen.control.tempPoint[t].cppp[r].point[0].channel[c].ModuleNum.ToString() + " Table port num=" +
                                        stepGen.control.tempPoint[t].cppp[r].point[0].channel[c].PortNum.ToString());
                                    // A match needs this device, module 0, and a port equal to the
                                    // channel index, since every DSA port is recorded as module 0.
                                    if (stepGen.control.tempPoint[t].cppp[r].point[0].channel[c].DeviceNum == devNum && stepGen.control.tempPoint[t].cppp[r].point[0].channel[c].ModuleNum == 0 &&
                                        stepGen.control.tempPoint[t].cppp[r].point[0].channel[c].PortNum == k1)
                                    {
                                        fileSupport.Log("DEV", "MnB Found match for  Dev num=" + devNum.ToString() + " Device chan=" + k1.ToString() + " Temp=" + t.ToString() + " Range=" + r.ToString() + " Table chan=" + c.ToString() + " Table dev num=" +
                                            stepGen.control.tempPoint[t].cppp[r].point[0].channel[c].DeviceNum.ToString() + " Table module num=" + stepGen.control.tempPoint[t].cppp[r].point[0].channel[c].ModuleNum.ToString() + " Table port num=" +
                                            stepGen.control.tempPoint[t].cppp[r].point[0].channel[c].PortNum.ToString());
                                        // The measured temperature is truncated toward zero
                                        // through long, so 1234.9 becomes 1234 and -3.7 becomes
                                        // -3, before being stored back as a float.
                                        lTemp[k1, t] = (long)stepGen.control.tempPoint[t].cppp[r].point[0].channel[c].fTemp;
                                        fTemp[k1, t] = lTemp[k1,t];
                                        // The point's target temperature is used as the fitted
                                        // value here; MakeTempTable uses the actual one instead.
                                        ftenTemp[k1, t] = stepGen.control.tempPoint[t].fTargetTemp;
                                        fileSupport.Log("DEV", "MnB Found match for  Dev num=" + devNum.ToString() + " Device chan=" + k1.ToString() + " Temp=" + t.ToString() + " Range=" + r.ToString() + " Table chan=" + c.ToString() +
                                            " Table dev num=" + stepGen.control.tempPoint[t].cppp[r].point[0].channel[c].DeviceNum.ToString() + " Table module num=" + stepGen.control.tempPoint[t].cppp[r].point[0].channel[c].ModuleNum.ToString()  + 
                                            " Table port num=" + stepGen.control.tempPoint[t].cppp[r].point[0].channel[c].PortNum.ToString() + " Counts " + lTemp[k1,t].ToString() + " Temp " + ftenTemp[k1,t].ToString());
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        fileSupport.Log("DEV", " Error report  Dev num=" + devNum.ToString() + " Device chan=" + k1.ToString() + " Temp=" + t.ToString() + " Range=" + r.ToString() + " Table chan=" + c.ToString());
                        fileSupport.Log("DEV", "Error filling temperature tables Ex " + ex.ToString());
                    }
                }

                // Compute M & B Terms
                if (testDef.bSecOrderForDsa == false)
                {
                    for (k1 = 0; k1 < 16; k1++)
                    {
                        float[] X = new float[2];
                        float[] Y = new float[2];
                        fileSupport.Log("DEV", "MnB LS fit working channel " + k1.ToString());
                        if (!bDsaTdBlank[devNum, k1])
                        {
                            try
                            {
                                // Only the first and last temperature points are used: X holds the
                                // measured values and Y the targets. With nNumTempPts of 0 the
                                // first index throws, and the catch below gives the defaults. With
                                // 1, both points are the same entry.
                                X[0] = fTemp[k1, 0];
                                Y[0] = ftenTemp[k1, 0];
                                X[1] = fTemp[k1, stepGen.control.nNumTempPts - 1];
                                Y[1] = ftenTemp[k1, stepGen.control.nNumTempPts - 1];
                                fileSupport.Log("DEV", "MnB LS fit  TC0 " + X[0].ToString() +
                                    " TV0 " + Y[0].ToString() +
                                    " TC1 " + X[1].ToString() +
                                    " TV1 " + Y[1].ToString());
                                // A failed fit leaves M as it was, so the channel gets the 1 and
                                // 0 defaults rather than the previous channel's terms.
                                if (lea.Calc(2, Y, X, 2, ref M) != 0)
                                {
                                    fileSupport.ErrorLog("DEV", "Least Squares fit, using 1 and 0 defaults");
                                    M[1] = 1.0;
                                    M[0] = 0.0;
                                }
                                // M[1] is stored as the gain and M[0] as the offset.
                                fTempGain[k1] = (float)M[1];
                                fTempOffset[k1] = (float)M[0];
                            }
                            catch (Exception e)
                            {
                                fileSupport.Log("DEV", "Failed to fit M and B terms, using 1 and 0 defaults  Ex " + e.ToString());
                                fTempGain[k1] = 1.0f;
                                fTempOffset[k1] = 0.0f;
                            }
                            fileSupport.Log("DEV", "LstSq Ndx " + k1.ToString() + " M Term " + fTempGain[k1].ToString() + " B Term " + fTempOffset[k1].ToString());
                            // For example, channel 3 with offset 0.5 and gain 1.2 gives "SET
                            // TEMPB3 0.5" and "SET TEMPM3 1.2". The float text follows the current
                            // culture.
                            sListO[k1] = "SET TEMPB" + k1.ToString() + " " + fTempOffset[k1].ToString();
                            sListG[k1] = "SET TEMPM" + k1.ToString() + " " + fTempGain[k1].ToString();
                        }
                        else
                        {
                            // A blank channel skips the fit, but its lines are still written, so
                            // every channel 0 to 15 has an M and a B line.
                            fTempGain[k1] = 32767;
                            fTempOffset[k1] = 0.0f;
                            sListO[k1] = "SET TEMPB" + k1.ToString() + " " + fTempOffset[k1].ToString();
                            sListG[k1] = "SET TEMPM" + k1.ToString() + " " + fTempGain[k1].ToString();
                            fileSupport.Log("DEV", "Found blank channel " + devNum.ToString() + " " + k1.ToString() + "  M Term " + fTempGain[k1].ToString() + " B Term " + fTempOffset[k1].ToString());
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Makes the temperature table
        /// </summary>
        /// <param name="devNum"></param>
        /// <param name="testDef"></param>
        public bool MakeTempTable(int devNum, StepGen stepGen, TestDef testDef, ActionProgress prog, bool[,] bDsaTdBlank)
        {
            // Builds the second-order temperature table for a DSA. For each channel and
            // temperature point it takes the measured temperature at the selected pressure point
            // and the point's fActualTemp. It writes them as "SET TEMP" lines into sListTemp, in
            // channel-major order, for WriteDsaListAndInsert. Nothing is built when slot 0 has no
            // file name, and the result is always true.
            int t = 0, r = 0, p = 0, c = 0;
            int k1, j = 0;

            // Cleared so that a table shorter than the last one still ends in a null, which is
            // where WriteDsaListAndInsert stops writing.
            for (int k3 = 0; k3 < 200; k3++)
            {
                sListTemp[k3] = null;
            }

            float[,] fTemp = new float[16, stepGen.control.nNumTempPts];
            long[,] lTemp = new long[16, stepGen.control.nNumTempPts];
            float[,] ftenTemp = new float[16, stepGen.control.nNumTempPts];
            string sModNum;

            sModNum = testDef.sModSn[devNum, 0];
            prog.Status("For module " + sModNum);
            fileSupport.Log("DEV", "TempTab for module " + sModNum.ToString());
            if (testDef.sModFileName[devNum, 0] != " " && testDef.sModFileName[devNum, 0] != "")
            {
                for (k1 = 0; k1 < 16; k1++)
                {
                    try
                    {
                        fileSupport.Log("DEV", "TempTab Number of temp points " + stepGen.control.nNumTempPts.ToString());
                        for (t = 0; t < stepGen.control.nNumTempPts; t++)
                        {
                            fileSupport.Log("DEV", "Ranges, stepGen.control.tempPoint[t].nNumRangesPos " + stepGen.control.tempPoint[t].nNumRangesPos.ToString());
                            for (r = 0; r < stepGen.control.tempPoint[t].nNumRangesPos; r++)
                            {
                                fileSupport.Log("DEV", "Pressure points, stepGen.control.tempPoint[t].cppp[r].nNumPts " + stepGen.control.tempPoint[t].cppp[r].nNumPts.ToString());
                                for (p = 0; p < stepGen.control.tempPoint[t].cppp[r].nNumPts; p++)
                                {
                                    fileSupport.Log("DEV", "Testing for zero PSI, stepGen.control.tempPoint[t].cppp[r].point[p].TargetPress " + stepGen.control.tempPoint[t].cppp[r].point[p].TargetPress);
                                    // A point is used when its target pressure converts to 0 in
                                    // gauge mode, or when it is the third point (index 2) in
                                    // absolute mode. A target pressure that does not convert
                                    // throws and abandons the rest of that channel.
                                    if ((Convert.ToSingle(stepGen.control.tempPoint[t].cppp[r].point[p].TargetPress) == 0.0f && stepGen.control.tempPoint[t].cppp[r].point[p].bAbs == false) ||
                                        (p == 2 && stepGen.control.tempPoint[t].cppp[r].point[p].bAbs == true))
                                    {
                                        {
                                            fileSupport.Log("DEV", "Table channels, stepGen.control.tempPoint[t].cppp[r].point[p].nNumChan " + stepGen.control.tempPoint[t].cppp[r].point[p].nNumChan.ToString());
                                            for (c = 0; c < stepGen.control.tempPoint[t].cppp[r].point[p].nNumChan; c++)
                                            {
                                                fileSupport.Log("DEV", "TempTab Checking match for  Dev num=" + devNum.ToString() + " Device chan=" + k1.ToString() + " Temp=" + t.ToString() + " Range=" + r.ToString() + " Point=" + p.ToString() + " Target Press " + stepGen.control.tempPoint[t].cppp[r].point[p].TargetPress +
                                                    " Table chan=" + c.ToString() + " Table dev num=" + stepGen.control.tempPoint[t].cppp[r].point[p].channel[c].DeviceNum.ToString() + " Table module num=" + stepGen.control.tempPoint[t].cppp[r].point[p].channel[c].ModuleNum.ToString() + " Table port num=" +
                                                    stepGen.control.tempPoint[t].cppp[r].point[p].channel[c].PortNum.ToString());
                                                if (stepGen.control.tempPoint[t].cppp[r].point[p].channel[c].DeviceNum == devNum && stepGen.control.tempPoint[t].cppp[r].point[p].channel[c].ModuleNum == 0 &&
                                                    stepGen.control.tempPoint[t].cppp[r].point[p].channel[c].PortNum == k1)
                                                {
                                                    fileSupport.Log("DEV", "TempTab Found match for  Dev num=" + devNum.ToString() + " Device chan=" + k1.ToString() + " Temp=" + t.ToString() + " Range=" + r.ToString() + " Point=" + p.ToString() + " Target Press " + stepGen.control.tempPoint[t].cppp[r].point[p].TargetPress +
                                                        " Table chan=" + c.ToString() + " Table dev num=" + stepGen.control.tempPoint[t].cppp[r].point[p].channel[c].DeviceNum.ToString() + " Table module num=" + stepGen.control.tempPoint[t].cppp[r].point[p].channel[c].ModuleNum.ToString() + " Table port num=" +
                                                        stepGen.control.tempPoint[t].cppp[r].point[p].channel[c].PortNum.ToString());
                                                    lTemp[k1, t] = (long)stepGen.control.tempPoint[t].cppp[r].point[p].channel[c].fTemp;
                                                    fTemp[k1, t] = lTemp[k1, t];
                                                    // Unlike MakeMnB, this records the point's actual
                                                    // temperature rather than its target.
                                                    ftenTemp[k1, t] = stepGen.control.tempPoint[t].fActualTemp;
                                                    fileSupport.Log("DEV", "TempTab Found match for  Dev num=" + devNum.ToString() + " Device chan=" + k1.ToString() + " Temp=" + t.ToString() + " Range=" + r.ToString() + " Point=" + p.ToString() + " Target Press " + stepGen.control.tempPoint[t].cppp[r].point[p].TargetPress +
                                                        " Table chan=" + c.ToString() +
                                                        " Table dev num=" + stepGen.control.tempPoint[t].cppp[r].point[p].channel[c].DeviceNum.ToString() + " Table module num=" + stepGen.control.tempPoint[t].cppp[r].point[p].channel[c].ModuleNum.ToString() +
                                                        " Table port num=" + stepGen.control.tempPoint[t].cppp[r].point[p].channel[c].PortNum.ToString() + " Counts " + lTemp[k1, t].ToString() + " Temp " + ftenTemp[k1, t].ToString());
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        fileSupport.Log("DEV", " Error report  Dev num=" + devNum.ToString() + " Device chan=" + k1.ToString() + " Temp=" + t.ToString() + " Range=" + r.ToString() +
                             " Point=" + p.ToString() + " Table chan=" + c.ToString());
                        fileSupport.Log("DEV", "Error filling temperature tables Ex " + ex.ToString());
                    }
                }

                // j runs over all 16 channels in turn, so channel k1 at point t lands in slot k1 ×
                // nNumTempPts + t.
                j = 0;
                for (k1 = 0; k1 < 16; k1++)
                {
                    fileSupport.Log("DEV", "TempTab working channel " + k1.ToString());
                    try
                    {
                        for (t = 0; t < stepGen.control.nNumTempPts; t++)
                        {
                            fileSupport.Log("DEV", "Summary TempTable C " + k1.ToString() + " T NDX " + t.ToString() + " TEMP " + ftenTemp[k1, t].ToString() +
                                " COUNTS " + fTemp[k1, t].ToString());
                            // Every channel and point gets a line, including ones with no match,
                            // which end in "0 0". For example, channel 2 at point 1 with
                            // temperature 25.3 and counts 1234.7 gives "SET TEMP 2 1 25.3 1234",
                            // with the counts truncated toward zero.
                            sListTemp[j] = "SET TEMP " + k1.ToString() + " " + t.ToString() + " " + ftenTemp[k1, t].ToString() + " " + Convert.ToString((long)fTemp[k1, t]);
                            j++;
                        }
                    }
                    catch (Exception ex)
                    {
                        fileSupport.Log("DEV", "Failed to handle TempTable  Ex " + ex.ToString());
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Writes to the file for the DSA24/28, the INSERT commands for each temperature
        /// </summary>
        /// <param name="devNum"></param>
        /// <param name="testDef"></param>
        /// <param name="stepGen"></param>
        /// <param name="baseDir"></param>
        /// <param name="bDsaTdBlank"></param>
        public bool WriteDsaListAndInsert(int devNum, TestDef testDef, StepGen stepGen, BaseDirs baseDir, bool[,] bDsaTdBlank)
        {
            // Writes the data file that UploadDsaMBandInsert later reads back and sends. The file
            // name is the module type from the definition file plus the device serial. The content
            // is: the C, G and O lists; the "SET TEMP" table in second-order mode; the H, L, B and
            // N lists; one INSERT line per measured module-0 point for every temperature point;
            // and one INSERT line per blank channel. Nothing is written when slot 0 has no file
            // name, and the result is always true.
            string fnam2, fdat;
            string sError = "", sMsg = "";

            fnam2 = baseDir.sBaseDefPath + @"\" + testDef.sModFileName[devNum, 0];
            if (testDef.sModFileName[devNum, 0] != " " && testDef.sModFileName[devNum, 0] != "")
            {
                SetUpMod sMod = new SetUpMod();
                ModDef mod = new ModDef();
                string sType = "";

                // The read result is only logged. The method goes on with whatever sType the
                // definition holds, even after a failed read.
                bool bRet = sMod.ReadFile(fnam2, mod, ref sError, ref sMsg);
                fileSupport.Log("DEV", "1 Num Temps msg " + sMsg + " Error msg " + sError + " Ret val " + bRet.ToString());
                // Convert.ToInt16 turns a null value into 0, but a non-numeric value throws here,
                // out of the method, before any file is created.
                fileSupport.Log("DEV", "Has69Temps " + mod.s69Temps + " int value " + Convert.ToInt16(mod.s69Temps));
                sType = mod.sType;
                fdat = baseDir.sBaseDataPath + @"\" + sType + "_" + testDef.sSerNum[devNum] + ".dat";
                fileSupport.Log("DEV", "WriteDsaListAndInsert Filename " + fdat);
                // StreamWriter replaces any earlier file of the same name.
                TextWriter writer = new StreamWriter(fdat);

                int k1;

                // Write range and offset lines
                for (k1 = 0; sListC[k1] != null; k1++)
                {
                    writer.WriteLine(sListC[k1]);
                }

                for (k1 = 0; sListG[k1] != null; k1++)
                {
                    writer.WriteLine(sListG[k1]);
                }

                for (k1 = 0; sListO[k1] != null; k1++)
                {
                    writer.WriteLine(sListO[k1]);
                }

                // Write temp lines if order is 2 
                if (testDef.bSecOrderForDsa == true)
                {
                    for (k1 = 0; sListTemp[k1] != null; k1++)
                    {
                        writer.WriteLine(sListTemp[k1]);
                    }
                }

                // write main file remainder
                for (k1 = 0; sListH[k1] != null; k1++)
                {
                    writer.WriteLine(sListH[k1]);
                }

                for (k1 = 0; sListL[k1] != null; k1++)
                {
                    writer.WriteLine(sListL[k1]);
                }

                for (k1 = 0; sListB[k1] != null; k1++)
                {
                    writer.WriteLine(sListB[k1]);
                }

                for (k1 = 0; sListN[k1] != null; k1++)
                {
                    writer.WriteLine(sListN[k1]);
                }

                int j8 = 0, j9 = 0, k2 = 0, c = 0;

                // Points are written temperature by temperature, negative ranges before positive
                // ones. Only channels of this device on module 0 are included, whatever their
                // port.
                for (j8 = 0; j8 < stepGen.control.nNumTempPts; j8++)   // for each temperature plane
                {
                    for (j9 = 0; j9 < stepGen.control.tempPoint[j8].nNumRangesNeg; j9++)  // for each range less than zero
                    {
                        for (k2 = 0; k2 < stepGen.control.tempPoint[j8].cppn[j9].nNumPts; k2++) // for each point to test step 1
                        {
                            for (c = 0; c < stepGen.control.tempPoint[j8].cppn[j9].point[k2].nNumChan; c++)
                            {
                                if (stepGen.control.tempPoint[j8].cppn[j9].point[k2].channel[c].DeviceNum == devNum && stepGen.control.tempPoint[j8].cppn[j9].point[k2].channel[c].ModuleNum == 0)  // if this device and module
                                {
                                    // Counts are truncated to int, the pressure is forced negative
                                    // whatever the sign of ActPress, and the temperature is the
                                    // target truncated to int. For example, target 24.9, port 3,
                                    // ActPress "2.5" and data 41234.6 give "INSERT 24 3 -2.50000
                                    // 41234 M". The "N5" format inserts group separators from a
                                    // thousand up, so 1234.5 prints as "1,234.50000" under an
                                    // English culture.
                                    int CountsNew = (int)(stepGen.control.tempPoint[j8].cppn[j9].point[k2].channel[c].fData);
                                    float fPressNew = -Math.Abs(Convert.ToSingle(stepGen.control.tempPoint[j8].cppn[j9].point[k2].ActPress));
                                    int iPortNew = (stepGen.control.tempPoint[j8].cppn[j9].point[k2].channel[c].PortNum);
                                    int iTempNew = (int)(stepGen.control.tempPoint[j8].fTargetTemp);
                                    sMsg = @"INSERT " + iTempNew.ToString() + " " + iPortNew.ToString() + " " + fPressNew.ToString("N5") + " " + CountsNew.ToString() + " M";
                                    fileSupport.Log("DEV", "Adding neg line to insert file " + sMsg);
                                    writer.WriteLine(sMsg);
                                }
                            }
                        }
                    }
                    for (j9 = 0; j9 < stepGen.control.tempPoint[j8].nNumRangesPos; j9++)  // for each range greater than zero
                    {
                        for (k2 = 0; k2 < stepGen.control.tempPoint[j8].cppp[j9].nNumPts; k2++) // for each point to test step 1
                        {
                            for (c = 0; c < stepGen.control.tempPoint[j8].cppp[j9].point[k2].nNumChan; c++)
                            {
                                if (stepGen.control.tempPoint[j8].cppp[j9].point[k2].channel[c].DeviceNum == devNum && stepGen.control.tempPoint[j8].cppp[j9].point[k2].channel[c].ModuleNum == 0)  // if this device and module
                                {
                                    int CountsNew = (int)(stepGen.control.tempPoint[j8].cppp[j9].point[k2].channel[c].fData);
                                    // Positive-range pressures keep whatever sign ActPress has.
                                    float fPressNew = Convert.ToSingle(stepGen.control.tempPoint[j8].cppp[j9].point[k2].ActPress);
                                    int iPortNew = (stepGen.control.tempPoint[j8].cppp[j9].point[k2].channel[c].PortNum);
                                    int iTempNew = (int)(stepGen.control.tempPoint[j8].fTargetTemp);
                                    sMsg = @"INSERT " + iTempNew.ToString() + " " + iPortNew.ToString() + " " + fPressNew.ToString("N5") + " " + CountsNew.ToString() + " M";
                                    fileSupport.Log("DEV", "Adding pos line to insert file " + sMsg);
                                    writer.WriteLine(sMsg);
                                }
                            }
                        }
                    }
                }

                for (k1 = 0; k1 < 16; k1++)
                {
                    if (bDsaTdBlank[devNum, k1])
                    {
                        // A blank channel gets a fixed line with temperature 0, pressure 0 and
                        // counts -32768; channel 5 gives "INSERT 0 5 0 -32768 M".
                        sMsg = @"INSERT 0 " + k1.ToString() + " 0 -32768 M";
                        fileSupport.Log("DEV", "Adding blank line to insert file " + sMsg);
                        writer.WriteLine(sMsg);
                    }
                }
                writer.Close();
            }
            return true;
        }

        /// <summary>
        /// Upload the M and B for the DSA devices
        /// </summary>
        /// <param name="devNum"></param>
        /// <param name="testDef"></param>
        public bool UploadDsaMBandInsert(int devNum, TestDef testDef, ActionProgress prog, BaseDirs baseDir)
        {
            // On a DSA, clears the master points, then sends the INSERT and SET TEMP lines of the
            // data file written by WriteDsaListAndInsert, waiting the upload dwell after each. The
            // dwell and the definition file are checked first, and a failure there returns false
            // before anything is sent. CALCTEMP (in second-order mode) and FILL with a 30 s dwell
            // follow for any device family, and the method then returns true.
            string fnam2, fdat, msg = "";
            System.IO.StreamReader file;
            int iDwell;
            string[] tokens = new string[1000];
            string sError = "", sMsg = "";
            bool bRet = false;

            fileSupport.Log("DEV", "Uploading INSERT, M and B or TEMP for device " + devNum.ToString() + " " + testDef.sDevType);

            fnam2 = baseDir.sBaseDefPath + @"\" + testDef.sModFileName[devNum, 0];
            if (testDef.bIsDsa == true)
            {
                SetUpMod sMod = new SetUpMod();
                ModDef mod = new ModDef();

                try
                {
                    iDwell = Convert.ToInt32(testDef.sUpLoadDwell);
                }
                catch (Exception e)
                {
                    fileSupport.ErrorLog("DEV", "Error converting upload dwell Ex " + e.ToString());
                    return false;
                }
                try
                {

                    bRet = sMod.ReadFile(fnam2, mod, ref sError, ref sMsg);
                    fileSupport.Log("DEV", "2 Num Temps msg " + sMsg + " Error msg " + sError + " Ret val " + bRet.ToString());
                    fileSupport.Log("DEV", "Has69Temps " + mod.s69Temps + " int value " + Convert.ToInt16(mod.s69Temps));
                }
                catch (Exception e)
                {
                    fileSupport.ErrorLog("DEV", "Error reading file " + fnam2 + " Ex " + e.ToString());
                    return false;
                }

                // The span deleted follows the definition's s69Temps value. Empty or missing gives
                // 0 to 59, 1 gives 0 to 69, 2 gives 0 to 59, any other number gives 0 to 72, and a
                // non-numeric value falls to the catch and gives 0 to 59. For 1, 2 and other
                // numbers, GetTable reads back the spans 69, 59 and 72.
                if (String.IsNullOrEmpty(mod.s69Temps))
                {
                    fileSupport.Log("DEV", "69 temps is null, using 59");
                    fileSupport.Log("DEV", "Sending DELETE 0 59");
                    Snd("DELETE 0 59", 2000);
                }
                else
                    try
                    {
                        if (Convert.ToInt16(mod.s69Temps) == 1)
                        {
                            fileSupport.Log("DEV", "Deleting 0 to 69 master points for device " + devNum.ToString() + " " + testDef.sDevType);
                            fileSupport.Log("DEV", "Sending DELETE 0 69");
                            Snd("DELETE 0 69", 2000);
                        }
                        else if (Convert.ToInt16(mod.s69Temps) == 2)
                        {
                            fileSupport.Log("DEV", "Deleting 0 to 59 master points for device " + devNum.ToString() + " " + testDef.sDevType);
                            fileSupport.Log("DEV", "Sending DELETE 0 59");
                            Snd("DELETE 0 59", 2000);
                        }
                        else
                        {
                            fileSupport.Log("DEV", "Deleting 0 to 72 master points for device " + devNum.ToString() + " " + testDef.sDevType);
                            fileSupport.Log("DEV", "Sending DELETE 0 72");
                            Snd("DELETE 0 72", 2000);
                        }
                    }
                    catch (Exception e)
                    {
                        fileSupport.Log("DEV", "Null string Ex " + e.ToString());
                        fileSupport.Log("DEV", "Sending DELETE 0 59");
                        Snd("DELETE 0 59", 2000);
                    }

                // When slot 0 has no file name the delete above has still been sent, but nothing
                // is uploaded.
                if (testDef.sModFileName[devNum, 0] != " " && testDef.sModFileName[devNum, 0] != "")
                {
                    fdat = baseDir.sBaseDataPath + @"\" + mod.sType + "_" + testDef.sSerNum[devNum] + ".dat";

                    fileSupport.Log("DEV", "Uploading Filename " + fdat);
                    try
                    {
                        file = System.IO.File.OpenText(fdat);
                    }
                    catch (Exception e)
                    {
                        fileSupport.ErrorLog("DEV", "Error opening file " + fdat + " Ex " + e.ToString());
                        return false;
                    }
                    msg = null;
                    while (true)
                    {
                        try
                        {
                            msg = file.ReadLine();
                            // Reading stops at end of file or at the first empty line, so lines
                            // after a blank line in the file are never sent.
                            if (String.IsNullOrEmpty(msg))
                            {
                                break;
                            }

                        }
                        catch (Exception e)
                        {
                            fileSupport.ErrorLog("DEV", "Error reading line file " + fdat + " Ex " + e.ToString());
                            file.Close();
                            return false;
                        }
                        fileSupport.Log("DEV", "Read line " + msg.ToString());
                        try
                        {
                            // Splitting on spaces and line characters gives the command word
                            // followed by its first argument.
                            tokens = msg.Split(new char[] { ' ', '\r', '\n', '>', ';' }, StringSplitOptions.RemoveEmptyEntries);
                            fileSupport.Log("DEV", "Number of tokens " + tokens.Length.ToString());
                        }
                        catch (Exception e)
                        {
                            fileSupport.ErrorLog("DEV", "Error splitting line Ex " + e.ToString());
                            continue;
                        }
                        // A line with only one token is neither an INSERT nor a SET line and is
                        // skipped.
                        if (tokens.Length > 1)
                        {
                            string cmd = tokens[0];
                            string ptr = tokens[1];
                            fileSupport.Log("DEV", "Cmd " + cmd + " P1 " + ptr);
                            try
                            {
                                // INSERT lines are sent whole, in file order, and the comparison
                                // ignores case.
                                if (cmd.Equals("INSERT", StringComparison.OrdinalIgnoreCase))
                                {
                                    fileSupport.Log("DEV", "Sending to DSA " + msg);
                                    Snd(msg, iDwell);
                                }
                                else if (cmd.Equals("SET", StringComparison.OrdinalIgnoreCase))
                                {
                                    // In either mode, the only SET lines sent are those whose
                                    // first argument starts with "TEMP", in any case. Whether
                                    // these are "SET TEMP" table lines or "SET TEMPM" and "SET
                                    // TEMPB" terms depends on what WriteDsaListAndInsert put into
                                    // the file. Every other line is skipped.
                                    if (testDef.bSecOrderForDsa == true)
                                    {
                                        // A first argument shorter than four characters, such as
                                        // "ZC" in "SET ZC 1", makes Substring throw; the catch
                                        // below logs it and the line is skipped.
                                        if (ptr.Substring(0, 4).Equals("TEMP", StringComparison.OrdinalIgnoreCase))
                                        {
                                            fileSupport.Log("DEV", "Sending temp segments to DSA " + msg);
                                            Snd(msg, iDwell);
                                        }
                                    }
                                    else if (ptr.Substring(0, 4).Equals("TEMP", StringComparison.OrdinalIgnoreCase))
                                    {
                                        // is has to be B, M
                                        fileSupport.Log("DEV", "Sending temp M and B to DSA " + msg);
                                        Snd(msg, iDwell);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                fileSupport.ErrorLog("DEV", "Error comparing line " + msg + " Ex " + e.ToString());
                            }
                        }
                    }
                    fileSupport.Log("DEV", "Closing file " + fdat);
                    file.Close();
                }
            }
            if (testDef.bSecOrderForDsa == true)
            {
                fileSupport.Log("DEV", "CALCTEMP");
                // CALCTEMP gets a 10 s dwell, and its reply is read and discarded.
                Snd("CALCTEMP 1", 10000); Rcv();
            }

            fileSupport.Log("DEV", "FILL");
            // FILL gets a 30 s dwell and no read; its reply is drained by the next Snd.
            Snd("FILL", 30000);

            return true;
        }

        /// <summary>
        /// Makes one Insert file for each ENCL port on up to 8 ENCL's
        /// </summary>
        /// <param name="devNum">device number</param>
        /// <param name="stepGen">temp paket</param>
        /// <param name="testDef">test data</param>
        /// <param name="prog">progress bar</param>
        /// <param name="sBaseDir">directory in use</param>
        public bool MakeInserts(int devNum, StepGen stepGen, TestDef testDef, ActionProgress prog, string sBaseDir)
        {
            string fnam2, msg = "";
            int k1, k2, k3, k4;

            if (!testDef.bIsDsa)
            {
                for (k1 = 0; k1 < 8; k1++)
                {
                    string sModNum = testDef.sModSn[devNum, k1];
                    prog.Status("For module " + sModNum);
                    if (testDef.sModFileName[devNum, k1] != " " && testDef.sModFileName[devNum, k1] != "")
                    {
                        fnam2 = sBaseDir + @"\I" + sModNum + ".txt";
                        try
                        {
                            // File.Delete does not throw for a missing file, so this catch only
                            // sees other failures, such as a missing directory or denied access.
                            // The StreamWriter below overwrites the file in any case.
                            File.Delete(fnam2);
                        }
                        catch (Exception e)
                        {
                            fileSupport.ErrorLog("DEV", "No log file existed  Ex " + e.ToString());
                        }
                        TextWriter writer = new StreamWriter(fnam2);

                        fileSupport.Log("DEV", "Creating insert file " + fnam2);
                        // based on the the temperature plane, write the insert lines for less than ZERO
                        for (k2 = 0; k2 < stepGen.control.tempPoint[0].nNumRangesNeg; k2++)  // for each range less than zero
                        {
                            for (k3 = 0; k3 < stepGen.control.tempPoint[0].cppn[k2].nNumPts; k3++) // for each point to test step 1
                            {
                                for (k4 = 0; k4 < stepGen.control.tempPoint[0].cppn[k2].point[k3].nNumChan; k4++)
                                {
                                    // Entries must belong to this device and to module k1; ports
                                    // of other modules go into their own files.
                                    if (stepGen.control.tempPoint[0].cppn[k2].point[k3].channel[k4].DeviceNum == devNum &&
                                        k1 == stepGen.control.tempPoint[0].cppn[k2].point[k3].channel[k4].ModuleNum)
                                    {
                                        int CountsNew = (int)(stepGen.control.tempPoint[0].cppn[k2].point[k3].channel[k4].fData);
                                        float fPressNew = -Math.Abs(Convert.ToSingle(stepGen.control.tempPoint[0].cppn[k2].point[k3].ActPress));
                                        // For example, measured temperature 24.5, port index 3 and
                                        // pressure 2.5 in a negative range give "INSERT 24.50 "
                                        // followed by the serial, then "-4 -2.50000 ", the counts
                                        // and " M".
                                        msg = @"INSERT " + stepGen.control.tempPoint[0].cppn[k2].point[k3].channel[k4].fTemp.ToString("N2") + " " + sModNum + "-" +
                                            (stepGen.control.tempPoint[0].cppn[k2].point[k3].channel[k4].PortNum + 1).ToString() + " " +
                                            fPressNew.ToString("N5") + " " + CountsNew.ToString() + " M";
                                        fileSupport.Log("DEV", "Adding neg line to insert file " + msg);
                                        writer.WriteLine(msg);
                                    }
                                }
                            }
                        }
                        // based on the the temperature plane, write the insert lines for greater than ZERO
                        for (k2 = 0; k2 < stepGen.control.tempPoint[0].nNumRangesPos; k2++)  // for each range greater than zero
                        {
                            for (k3 = 0; k3 < stepGen.control.tempPoint[0].cppp[k2].nNumPts; k3++) // for each point to test step 1
                            {
                                for (k4 = 0; k4 < stepGen.control.tempPoint[0].cppp[k2].point[k3].nNumChan; k4++)
                                {
                                    if (stepGen.control.tempPoint[0].cppp[k2].point[k3].channel[k4].DeviceNum == devNum &&
                                        k1 == stepGen.control.tempPoint[0].cppp[k2].point[k3].channel[k4].ModuleNum)
                                    {
                                        int CountsNew = (int)(stepGen.control.tempPoint[0].cppp[k2].point[k3].channel[k4].fData);
                                        // In this branch, positive-range pressures are forced
                                        // positive with Math.Abs.
                                        float fPressNew = Math.Abs(Convert.ToSingle(stepGen.control.tempPoint[0].cppp[k2].point[k3].ActPress));
                                        msg = @"INSERT " + stepGen.control.tempPoint[0].cppp[k2].point[k3].channel[k4].fTemp.ToString("N2") + " " + sModNum + "-" +
                                            (stepGen.control.tempPoint[0].cppp[k2].point[k3].channel[k4].PortNum + 1).ToString() + " " +
                                            fPressNew.ToString("N5") + " " + CountsNew.ToString() + " M";
                                        fileSupport.Log("DEV", "Adding pos line to insert file " + msg);
                                        writer.WriteLine(msg);
                                    }
                                }
                            }
                        }
                        fileSupport.Log("DEV", "Closing Insert file");
                        writer.Close();
                    }
                }
            }
            else
            {
                string sModNum = testDef.sModSn[devNum, 0];
                prog.Status("For module " + sModNum);
                if (testDef.sModFileName[devNum, 0] != " " && testDef.sModFileName[devNum, 0] != "")
                {
                    fnam2 = sBaseDir + @"\insert.txt";
                    try
                    {
                        File.Delete(fnam2);
                    }
                    catch (Exception e)
                    {
                        fileSupport.ErrorLog("DEV", "Could not creat insert.txt file  Ex " + e.ToString());
                    }
                    TextWriter writer = new StreamWriter(fnam2);

                    fileSupport.Log("DEV", "Creating insert file " + fnam2);
                    // based on the the temperature plane, write the insert lines for less than ZERO
                    for (k2 = 0; k2 < stepGen.control.tempPoint[0].nNumRangesNeg; k2++)  // for each range less than zero
                    {
                        for (k3 = 0; k3 < stepGen.control.tempPoint[0].cppn[k2].nNumPts; k3++) // for each point to test step 1
                        {
                            for (k4 = 0; k4 < stepGen.control.tempPoint[0].cppn[k2].point[k3].nNumChan; k4++)
                            {
                                if (stepGen.control.tempPoint[0].cppn[k2].point[k3].channel[k4].DeviceNum == devNum &&
                                    stepGen.control.tempPoint[0].cppn[k2].point[k3].channel[k4].ModuleNum == 0)
                                {
                                    int CountsNew = (int)(stepGen.control.tempPoint[0].cppn[k2].point[k3].channel[k4].fData);
                                    float fPressNew = -Math.Abs(Convert.ToSingle(stepGen.control.tempPoint[0].cppn[k2].point[k3].ActPress));
                                    int iPortNew = (stepGen.control.tempPoint[0].cppn[k2].point[k3].channel[k4].PortNum);

                                    // Gain and offset are only logged here. The port index must
                                    // stay below 50, the size of those arrays.
                                    fileSupport.Log("DEV", "Port " + iPortNew.ToString() + " Gain " + fGain[iPortNew].ToString() + " Offset " + fOffset[iPortNew].ToString());

                                    // The temperature is the channel's measured value truncated to
                                    // int, so 24.9 gives 24.
                                    int iTempNew = (int)(stepGen.control.tempPoint[0].cppn[k2].point[k3].channel[k4].fTemp);
                                    msg = @"INSERT " + iTempNew.ToString() + " " + iPortNew.ToString() + " " +
                                        fPressNew.ToString("N5") + " " + CountsNew.ToString() + " M";
                                    fileSupport.Log("DEV", "Adding neg line to insert file " + msg);
                                    writer.WriteLine(msg);
                                }
                            }
                        }
                    }
                    // based on the the temperature plane, write the insert lines for greater than ZERO
                    for (k2 = 0; k2 < stepGen.control.tempPoint[0].nNumRangesPos; k2++)  // for each range greater than zero
                    {
                        for (k3 = 0; k3 < stepGen.control.tempPoint[0].cppp[k2].nNumPts; k3++) // for each point to test step 1
                        {
                            for (k4 = 0; k4 < stepGen.control.tempPoint[0].cppp[k2].point[k3].nNumChan; k4++)
                            {
                                if (stepGen.control.tempPoint[0].cppp[k2].point[k3].channel[k4].DeviceNum == devNum &&
                                    stepGen.control.tempPoint[0].cppp[k2].point[k3].channel[k4].ModuleNum == 0)
                                {
                                    int CountsNew = (int)(stepGen.control.tempPoint[0].cppp[k2].point[k3].channel[k4].fData);
                                    // Unlike the non-DSA branch, positive-range pressures keep
                                    // their sign here.
                                    float fPressNew = Convert.ToSingle(stepGen.control.tempPoint[0].cppp[k2].point[k3].ActPress);
                                    int iPortNew = (stepGen.control.tempPoint[0].cppp[k2].point[k3].channel[k4].PortNum);

                                    fileSupport.Log("DEV", "Port " + iPortNew.ToString() + " Gain " + fGain[iPortNew].ToString() + " Offset " + fOffset[iPortNew].ToString());

                                    int iTempNew = (int)(stepGen.control.tempPoint[0].cppp[k2].point[k3].channel[k4].fTemp);
                                    msg = @"INSERT " + iTempNew.ToString() + " " + iPortNew.ToString() + " " +
                                        fPressNew.ToString("N5") + " " + CountsNew.ToString() + " M";
                                    fileSupport.Log("DEV", "Adding pos line to insert file " + msg);
                                    writer.WriteLine(msg);
                                }
                            }
                        }
                    }
                    fileSupport.Log("DEV", "Closing Insert file");
                    writer.Close();
                }
            }
            return true;
        }


        /// <summary>
        /// Creates MPF files for the ENCL
        /// </summary>
        /// <param name="devNum"></param>
        /// <param name="testDef"></param>
        /// <param name="prog"></param>
        /// <param name="sBaseDir"></param>
        public bool CreateMpfFile(int devNum, TestDef testDef, ActionProgress prog, string sBaseDir)
        {
            // For each present module of a non-DSA device, deletes and recreates an empty file
            // named M plus the serial, with extension .mpf. MakeFullInsertsOneTemp appends to this
            // file, so this has to run first for each new run. DSA devices get nothing, and the
            // result is always true.
            string fnam;
            int k2;

            if (!testDef.bIsDsa)
            {
                for (k2 = 0; k2 < 8; k2++)
                {
                    string sModNum = testDef.sModSn[devNum, k2];
                    prog.Status("For module " + sModNum);
                    if (testDef.sModFileName[devNum, k2] != " " && testDef.sModFileName[devNum, k2] != "")
                    {
                        fnam = sBaseDir + @"\M" + sModNum + ".mpf";
                        try
                        {
                            File.Delete(fnam);
                        }
                        catch (Exception e)
                        {
                            fileSupport.ErrorLog("DEV", "File " + fnam + " did not exist to delete  Ex " + e.ToString());
                        }
                        fileSupport.Log("DEV", "Creatng file " + fnam);
                        TextWriter writer = new StreamWriter(fnam);
                        // Closed at once, leaving a zero-length file.
                        writer.Close();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Makes one full insert file per module
        /// </summary>
        /// <param name="devNum"></param>
        /// <param name="t"></param>
        /// <param name="stepGen"></param>
        /// <param name="testDef"></param>
        /// <param name="prog"></param>
        /// <param name="sBaseDir"></param>
        public bool MakeFullInsertsOneTemp(int devNum, int t, StepGen stepGen, TestDef testDef, ActionProgress prog, string sBaseDir)
        {
            // Appends the INSERT lines of temperature point t to each present module's .mpf file
            // of a non-DSA device, creating the file if it is missing. Calling it once per
            // temperature point after CreateMpfFile builds the full file; calling it twice for one
            // point writes that point twice. Negative-range pressures are written negative and
            // positive-range ones positive, whatever the sign of ActPress.
            string fnam, msg = "";
            int k2, k3, k4;

            if (!testDef.bIsDsa)
            {
                for (k2 = 0; k2 < 8; k2++)
                {
                    string sModNum = testDef.sModSn[devNum, k2];
                    prog.Status("For module " + sModNum);
                    if (testDef.sModFileName[devNum, k2] != " " && testDef.sModFileName[devNum, k2] != "")
                    {
                        fnam = sBaseDir + @"\M" + sModNum + ".mpf";
                        // The second argument opens the file for appending instead of replacing
                        // it.
                        TextWriter writer = new StreamWriter(fnam, true);
                        fileSupport.Log("DEV", "Creating insert file " + fnam);
                        // based on the the temperature plane, write the insert lines for less than ZERO
                        for (k3 = 0; k3 < stepGen.control.tempPoint[t].nNumRangesNeg; k3++)  // for each range less than zero
                        {
                            for (k4 = 0; k4 < stepGen.control.tempPoint[t].cppn[k3].nNumPts; k4++) // for each point to test step 1
                            {
                                for (int k5 = 0; k5 < stepGen.control.tempPoint[t].cppn[k3].point[k4].nNumChan; k5++)
                                {
                                    if (stepGen.control.tempPoint[t].cppn[k3].point[k4].channel[k5].DeviceNum == devNum &&
                                        k2 == stepGen.control.tempPoint[t].cppn[k3].point[k4].channel[k5].ModuleNum)
                                    {
                                        int CountsNew = (int)(stepGen.control.tempPoint[t].cppn[k3].point[k4].channel[k5].fData);
                                        // These two steps give the same -|p| as the -Math.Abs form
                                        // in MakeInserts, so -2.5 and 2.5 both print as -2.50000.
                                        float fPressNew = Math.Abs(Convert.ToSingle(stepGen.control.tempPoint[t].cppn[k3].point[k4].ActPress));
                                        fPressNew = -fPressNew;
                                        msg = @"INSERT " + stepGen.control.tempPoint[t].cppn[k3].point[k4].channel[k5].fTemp.ToString("N2") + " " + sModNum + "-" +
                                            (stepGen.control.tempPoint[t].cppn[k3].point[k4].channel[k5].PortNum + 1).ToString() + " " +
                                            fPressNew.ToString("N5") + " " + CountsNew.ToString() + " M";
                                        fileSupport.Log("DEV", "Adding neg line to insert file " + msg);
                                        writer.WriteLine(msg);
                                    }
                                }
                            }
                        }
                        // based on the the temperature plane, write the insert lines for greater than ZERO
                        for (k3 = 0; k3 < stepGen.control.tempPoint[t].nNumRangesPos; k3++)  // for each range greater than zero
                        {
                            for (k4 = 0; k4 < stepGen.control.tempPoint[t].cppp[k3].nNumPts; k4++) // for each point to test step 1
                            {
                                for (int k5 = 0; k5 < stepGen.control.tempPoint[t].cppp[k3].point[k4].nNumChan; k5++)
                                {
                                    if (stepGen.control.tempPoint[t].cppp[k3].point[k4].channel[k5].DeviceNum == devNum &&
                                        k2 == stepGen.control.tempPoint[t].cppp[k3].point[k4].channel[k5].ModuleNum)
                                    {
                                        int CountsNew = (int)(stepGen.control.tempPoint[t].cppp[k3].point[k4].channel[k5].fData);
                                        float fPressNew = Math.Abs(Convert.ToSingle(stepGen.control.tempPoint[t].cppp[k3].point[k4].ActPress));
                                        msg = @"INSERT " + stepGen.control.tempPoint[t].cppp[k3].point[k4].channel[k5].fTemp.ToString("N2") + " " + sModNum + "-" +
                                            (stepGen.control.tempPoint[t].cppp[k3].point[k4].channel[k5].PortNum + 1).ToString() + " " +
                                            fPressNew.ToString("N5") + " " + CountsNew.ToString() + " M";
                                        fileSupport.Log("DEV", "Adding pos line to insert file " + msg);
                                        writer.WriteLine(msg);
                                    }
                                }
                            }
                        }
                        fileSupport.Log("DEV", "Closing Insert file");
                        writer.Close();
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Makes one full insert file per module
        /// </summary>
        /// <param name="devNum"></param>
        /// <param name="stepGen"></param>
        /// <param name="testDef"></param>
        /// <param name="prog"></param>
        /// <param name="sBaseDir"></param>
        public bool MakeFullInsertsTemp(int devNum, StepGen stepGen, TestDef testDef, ActionProgress prog, string sBaseDir)
        {
            // Rewrites each present module's .mpf file from scratch with the INSERT lines of every
            // temperature point in order, in the same format as MakeFullInsertsOneTemp. It
            // replaces anything that CreateMpfFile and MakeFullInsertsOneTemp made for the same
            // module.
            string fnam, msg = "";
            int k1, k2, k3, k4;

            if (!testDef.bIsDsa)
            {
                for (k2 = 0; k2 < 8; k2++)
                {
                    string sModNum = testDef.sModSn[devNum, k2];
                    prog.Status("For module " + sModNum);
                    if (testDef.sModFileName[devNum, k2] != " " && testDef.sModFileName[devNum, k2] != "")
                    {
                        fnam = sBaseDir + @"\M" + sModNum + ".mpf";
                        try
                        {
                            File.Delete(fnam);
                        }
                        catch (Exception e)
                        {
                            fileSupport.ErrorLog("DEV", "No log file existed  Ex " + e.ToString());
                        }
                        TextWriter writer = new StreamWriter(fnam);
                        fileSupport.Log("DEV", "Creating insert file " + fnam);
                        // Temperature points are written in table order, with negative ranges
                        // before positive ones within each point.
                        for (k1 = 0; k1 < stepGen.control.nNumTempPts; k1++)   // for each temperature plane
                        {
                            // based on the the temperature plane, write the insert lines for less than ZERO
                            for (k3 = 0; k3 < stepGen.control.tempPoint[k1].nNumRangesNeg; k3++)  // for each range less than zero
                            {
                                for (k4 = 0; k4 < stepGen.control.tempPoint[k1].cppn[k3].nNumPts; k4++) // for each point to test step 1
                                {
                                    for (int k5 = 0; k5 < stepGen.control.tempPoint[k1].cppn[k3].point[k4].nNumChan; k5++)
                                    {
                                        if (stepGen.control.tempPoint[k1].cppn[k3].point[k4].channel[k5].DeviceNum == devNum &&
                                            k2 == stepGen.control.tempPoint[k1].cppn[k3].point[k4].channel[k5].ModuleNum)
                                        {
                                            int CountsNew = (int)(stepGen.control.tempPoint[k1].cppn[k3].point[k4].channel[k5].fData);
                                            float fPressNew = Math.Abs(Convert.ToSingle(stepGen.control.tempPoint[k1].cppn[k3].point[k4].ActPress));
                                            fPressNew = -fPressNew;
                                            msg = @"INSERT " + stepGen.control.tempPoint[k1].cppn[k3].point[k4].channel[k5].fTemp.ToString("N2") + " " + sModNum + "-" +
                                                (stepGen.control.tempPoint[k1].cppn[k3].point[k4].channel[k5].PortNum + 1).ToString() + " " +
                                                fPressNew.ToString("N5") + " " + CountsNew.ToString() + " M";
                                            fileSupport.Log("DEV", "Adding neg line to insert file " + msg);
                                            writer.WriteLine(msg);
                                        }
                                    }
                                }
                            }
                            // based on the the temperature plane, write the insert lines for greater than ZERO
                            for (k3 = 0; k3 < stepGen.control.tempPoint[k1].nNumRangesPos; k3++)  // for each range greater than zero
                            {
                                for (k4 = 0; k4 < stepGen.control.tempPoint[k1].cppp[k3].nNumPts; k4++) // for each point to test step 1
                                {
                                    for (int k5 = 0; k5 < stepGen.control.tempPoint[k1].cppp[k3].point[k4].nNumChan; k5++)
                                    {
                                        if (stepGen.control.tempPoint[k1].cppp[k3].point[k4].channel[k5].DeviceNum == devNum &&
                                            k2 == stepGen.control.tempPoint[k1].cppp[k3].point[k4].channel[k5].ModuleNum)
                                        {
                                            int CountsNew = (int)(stepGen.control.tempPoint[k1].cppp[k3].point[k4].channel[k5].fData);
                                            float fPressNew = Math.Abs(Convert.ToSingle(stepGen.control.tempPoint[k1].cppp[k3].point[k4].ActPress));
                                            msg = @"INSERT " + stepGen.control.tempPoint[k1].cppp[k3].point[k4].channel[k5].fTemp.ToString("N2") + " " + sModNum + "-" +
                                                (stepGen.control.tempPoint[k1].cppp[k3].point[k4].channel[k5].PortNum + 1).ToString() + " " +
                                                fPressNew.ToString("N5") + " " + CountsNew.ToString() + " M";
                                            fileSupport.Log("DEV", "Adding pos line to insert file " + msg);
                                            writer.WriteLine(msg);
                                        }
                                    }
                                }
                            }
                        }
                        fileSupport.Log("DEV", "Closing Insert file");
                        writer.Close();
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Uploads the master or MPF files to the device and fills the table
        /// </summary>
        /// <param name="devNum">device number</param>
        /// <param name="testDef">test data</param>
        /// <param name="prog">progress bar</param>
        /// <param name="sBaseDir">directory in use</param>
        public bool SetTable(int devNum, TestDef testDef, ActionProgress prog, string sBaseDir)
        {
            // Sends the prepared tables back to the device. For a non-DSA device the serials come
            // fresh from LIST P, and each present module's M file (full calibration) or NM file is
            // sent line by line, each line followed by a read to the prompt. A DSA gets
            // newmast.txt line by line with no reads. FILL then goes out with a 30 s dwell. Any
            // exception, such as a missing file or a non-numeric dwell, closes the open file and
            // returns false.
            string[] sDataLines = new string[500];
            string[] sModSn = new string[8];
            string fnam, line;
            System.IO.StreamReader file = null;

            fileSupport.Log("DEV", "Starting SetTable for device " + devNum.ToString() + " " + testDef.sDevType);
            try
            {
                int j = 0;
                if (!testDef.bIsDsa)
                {
                    fileSupport.Log("DEV", "ENCL Type");
                    prog.Position(5, 100);
                    // Get number of modules and ports, set expectations
                    Snd("LIST P", 500); sDataLines = RcvToPrompt();
                    prog.IncPos(5);
                    // Serials for the file names come from this fresh LIST P reply rather than
                    // from testDef.sModSn. A module whose line does not parse gets "000", and its
                    // file is looked up under that name.
                    ExtractModuleSerialNumber(sDataLines, sModSn);
                    for (int k = 0; k < 8; k++)
                    {
                        if (testDef.sModFileName[devNum, k] != " " && testDef.sModFileName[devNum, k] != "")
                        {
                            // Build file names
                            if (testDef.sCalType == "Full Calibration")
                            {
                                // On the default case-insensitive Windows file system, M plus the
                                // serial with ".MPF" is the same file that the ".mpf" writers
                                // above create.
                                fnam = sBaseDir + @"\M" + sModSn[k] + ".MPF";
                            }
                            else
                            {
                                fnam = sBaseDir + @"\NM" + sModSn[k] + ".MPF";
                            }
                            fileSupport.Log("INFO", "Opening files " + k.ToString() + " " + fnam);

                            // Upload specified commands
                            prog.Status("Uploading to module " + sModSn[k]);
                            prog.IncPos(5);
                            file = System.IO.File.OpenText(fnam);
                            while ((line = file.ReadLine()) != null)
                            {
                                // The dwell is parsed for every line. A non-numeric dwell throws
                                // on the first line, and the catch at the end closes the file.
                                int iDwell = Convert.ToInt32(testDef.sUpLoadDwell);
                                Snd(line, iDwell);
                                RcvToPrompt();
                            }
                            file.Close();
                        }
                    }
                }
                else
                {
                    if (testDef.sModFileName[devNum, 0] != " " && testDef.sModFileName[devNum, 0] != "")
                    {                       
                        // Build file name
                        fnam = sBaseDir + @"\newmast.txt";
                        fileSupport.Log("INFO", "Opening file " + fnam);

                        // Upload specified commands
                        prog.Status("Uploading to module " + sModSn[0]);
                        prog.IncPos(5);
                        file = System.IO.File.OpenText(fnam);
                        while ((line = file.ReadLine()) != null)
                        {
                            int iDwell = Convert.ToInt32(testDef.sUpLoadDwell);
                            j++;
                            Snd(line, iDwell);
                            prog.IncPos(1);
                        }
                        file.Close();
                        // The check runs only when the flag is exactly the string "True". For
                        // example, sNumTemp "3" and sNumPress "10" expect 3 × 10 × 16 = 480 lines.
                        // A mismatch is only logged.
                        if (testDef.sCheckUpLoad == "True")
                        {
                            // A non-numeric count throws here, after the upload; the catch then
                            // returns false and FILL is not sent.
                            int nK = Convert.ToInt32(testDef.sNumTemp), nP = Convert.ToInt32(testDef.sNumPress);
                            if ((nK * nP * 16) != j)
                            {
                                fileSupport.ErrorLog("INFO", "Upload master lines did not match expected: Actual " + j.ToString() + " Expected " + (nK * nP * 16).ToString());
                            }
                        }
                    }
                }
                // Sent for both device families after the upload; only the non-DSA reply is read.
                Snd("FILL", 30000);
                if (testDef.bIsDsa == false)
                {
                    RcvToPrompt(); // Discard
                }
            }
            catch
            {
                if (file != null) file.Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Downloads the device tables and writes them to files
        /// </summary>
        /// <param name="devNum">device number</param>
        /// <param name="testDef"></param>
        /// <param name="prog">progress bar</param>
        /// <param name="sBaseDir">directory in use</param>
        /// <param name="sDefDir">definition file directory</param>
        public bool GetTable(int devNum, TestDef testDef, ActionProgress prog, string sBaseDir, string sDefDir)
        {
            // Downloads the device tables to files in sBaseDir, and always returns true. For a
            // non-DSA device, each present module gets an M file and an identical MBAK file. These
            // hold the LIST MI reply, the first lines of the LIST G and LIST O replies, and LIST M
            // 0 69 for each port. For a DSA, listc.txt collects the C, I, H, L, N and B lists,
            // each channel's gain and offset are kept in fGain and fOffset, and master.txt holds
            // the LIST M replies of all 16 channels.
            string[] sDataLines = new string[1000];
            string[] sDataLines2 = new string[500];
            string[] sDataLines3 = new string[500];
            string[] sDataLines4 = new string[500];
            string[] sDataLines5 = new string[500];
            string[] sModSn = new string[8];

            fileSupport.Log("DEV", "Starting GetTable for device " + devNum.ToString() + " " + testDef.sDevType);
            // Request list command from device
            string fnam, fbak;
            int k1;
            if (!testDef.bIsDsa)
            {
                fileSupport.Log("DEV", "RAD/DSM/Enclosure Type");
                prog.Position(5, 100);
                // Get number of modules and ports, set expectations
                Snd("LIST P", 500); sDataLines = RcvToPrompt();
                prog.IncPos(5);
                ExtractModuleSerialNumber(sDataLines, sModSn);
                for (k1 = 0; k1 < 8; k1++)
                {
                    if (testDef.sModFileName[devNum, k1] != " " && testDef.sModFileName[devNum, k1] != "")
                    {
                        prog.Status("For module " + sModSn[k1]);                        
                        Snd("LIST MI " + sModSn[k1], 100); sDataLines2 = RcvToPrompt();
                        prog.IncPos(5);
                        int iNumPorts = ExtractNumberOfPorts(sDataLines2);
                        fileSupport.Log("DEV", "Number of ports " + k1.ToString() + " " + iNumPorts.ToString());
                        fnam = sBaseDir + @"\M" + sModSn[k1] + ".MPF";
                        fbak = sBaseDir + @"\MBAK" + sModSn[k1] + ".MPF";
                        fileSupport.Log("INFO", "Creating files " + k1.ToString() + " " + fnam + " and " + fbak);
                        System.IO.TextWriter file = new System.IO.StreamWriter(fnam);
                        System.IO.TextWriter fileb = new System.IO.StreamWriter(fbak);
                        for (int k = 0; sDataLines2[k] != null; k++)
                        {
                            file.WriteLine(sDataLines2[k]);
                            fileb.WriteLine(sDataLines2[k]);
                        }
                        // Only the first line of the LIST G and LIST O replies is kept. An empty
                        // reply makes that line null, and WriteLine then writes just a line break.
                        Snd("LIST G " + sModSn[k1], 500); prog.IncPos(5); sDataLines4 = RcvToPrompt();
                        file.WriteLine(sDataLines4[0]);
                        fileb.WriteLine(sDataLines4[0]);

                        Snd("LIST O " + sModSn[k1], 500); prog.IncPos(5); sDataLines5 = RcvToPrompt();
                        file.WriteLine(sDataLines5[0]);
                        fileb.WriteLine(sDataLines5[0]);

                        for (int j = 0; j < iNumPorts; j++)
                        {
                            // Ports are counted from 1 here; for port index 0 the command is "LIST
                            // M 0 69 " followed by the serial and "-1".
                            Snd("LIST M 0 69 " + sModSn[k1] + "-" + (j + 1).ToString(), 500); prog.IncPos(5); sDataLines3 = RcvToPrompt();
                            for (int k = 0; sDataLines3[k] != null; k++)
                            {
                                file.WriteLine(sDataLines3[k]);
                                fileb.WriteLine(sDataLines3[k]);
                            }

                        }
                        file.Close();
                        fileb.Close();
                    }
                }
            }
            else
            { 
                fileSupport.Log("DEV", "DSA Type");
                prog.Position(5, 100);
                // Get number of modules and ports, set expectations
                sModSn[0] = testDef.sModSn[devNum, 0];
                int j = 0;
                if (testDef.sModFileName[devNum, 0] != " " && testDef.sModFileName[devNum, 0] != "")
                {
                    // Each DSA list gets one Rcv read after a 500 ms dwell, so only the part of
                    // the reply that has arrived by the time that read returns is saved.
                    Snd("LIST C", 500); sDataLines = Rcv(); prog.IncPos(5);
                    fnam = sBaseDir + @"\listc.txt";
                    fileSupport.Log("INFO", "Creating file " + fnam);
                    System.IO.TextWriter file = new System.IO.StreamWriter(fnam);
                    for (int k = 0; sDataLines[k] != null; k++)
                    {
                        file.WriteLine(sDataLines[k]);
                    }
                    Snd("LIST I", 500); sDataLines.Initialize(); sDataLines = Rcv(); prog.IncPos(5);
                    for (int k = 0; sDataLines[k] != null; k++)
                    {
                        file.WriteLine(sDataLines[k]);
                    }
                    Snd("LIST H", 500); sDataLines.Initialize(); sDataLines = Rcv(); prog.IncPos(5);
                    for (int k = 0; sDataLines[k] != null; k++)
                    {
                        file.WriteLine(sDataLines[k]);
                    }
                    Snd("LIST L", 500); sDataLines.Initialize(); sDataLines = Rcv(); prog.IncPos(5);
                    for (int k = 0; sDataLines[k] != null; k++)
                    {
                        file.WriteLine(sDataLines[k]);
                    }
                    Snd("LIST N", 500); sDataLines.Initialize(); sDataLines = Rcv(); prog.IncPos(5);
                    for (int k = 0; sDataLines[k] != null; k++)
                    {
                        file.WriteLine(sDataLines[k]);
                    }
                    Snd("LIST B", 500); sDataLines.Initialize(); sDataLines = Rcv(); prog.IncPos(5);
                    for (int k = 0; sDataLines[k] != null; k++)
                    {
                        file.WriteLine(sDataLines[k]);
                    }
                    file.Close();

                    // save initial gain and offsets for insert file just to make sure they match after ptp is over
                    Snd("LIST G", 500); sDataLines.Initialize(); sDataLines = Rcv(); prog.IncPos(5);
                    for (int k = 0; sDataLines[k] != null; k++)
                    {
                        char[] sc = new char[] { ' ' };
                        try
                        {
                            string[] tTok1 = sDataLines[k].Split(sc, StringSplitOptions.RemoveEmptyEntries);
                            // The gain is the third space-separated token, and the reply line
                            // index is used as the channel index. The reply must therefore list
                            // channels in order from its first line. A line that does not parse is
                            // logged and leaves the earlier value in place.
                            float fGainA = Convert.ToSingle(tTok1[2]);
                            fileSupport.Log("DEV", "Extract gain channel " + k.ToString() + " T " + fGainA.ToString());
                            fGain[k] = fGainA;
                        }
                        catch (Exception e)
                        {
                            fileSupport.ErrorLog("DEV", "Could not extract gain channel " + k.ToString() + " Ex " + e.ToString());
                        }
                    }
                    Snd("LIST O", 500); sDataLines.Initialize(); sDataLines = Rcv(); prog.IncPos(5);
                    for (int k = 0; sDataLines[k] != null; k++)
                    {
                        char[] sc = new char[] { ' ' };
                        try
                        {
                            float fOffsetA = Convert.ToSingle(sDataLines[k].Split(sc, StringSplitOptions.RemoveEmptyEntries)[2]);
                            fileSupport.Log("DEV", "Extract offset channel " + k.ToString() + " T " + fOffsetA.ToString());
                            fOffset[k] = fOffsetA;
                        }
                        catch (Exception e)
                        {
                            fileSupport.ErrorLog("DEV", "Could not extract offset channel " + k.ToString() + " Ex " + e.ToString());
                        }
                    }

                    fnam = sBaseDir + @"\master.txt";
                    fileSupport.Log("INFO", "Creating file " + fnam);
                    file = new System.IO.StreamWriter(fnam);
                    j = 0;
                    int nK = 0;
                    // read temp plane info and see how may planes there are
                    for (nK = 0; nK < 16; nK++)
                    {
                        // NumTempPlanes rereads the definition file on each call, up to twice per
                        // channel. A result of 1 lists points 0 to 69 with a 500 ms dwell, 2 lists
                        // 0 to 59 with a 20 s dwell, and any other result lists 0 to 72 with 500
                        // ms.
                        if (NumTempPlanes(devNum, testDef, sBaseDir, sDefDir) == 1)
                        {
                            // only those registers that have data will transmit data, others will return null
                            Snd("LIST M 0 69 " + nK.ToString(), 500);
                        } 
                        else if (NumTempPlanes(devNum, testDef, sBaseDir, sDefDir) == 2)
                        {
                            // only those registers that have data will transmit data, others will return null
                            Snd("LIST M 0 59 " + nK.ToString(), 20000);
                        }
                        else
                        {
                            // only those registers that have data will transmit data, others will return null
                            Snd("LIST M 0 72 " + nK.ToString(), 500);
                        }
                        prog.IncPos(5);
                        sDataLines = Rcv();
                        // Only registers that hold data send lines, so j ends up as the number of
                        // stored points across all channels.
                        for (int k = 0; sDataLines[k] != null; k++) // returns data only for valid registers
                        {
                            file.WriteLine(sDataLines[k]);
                            j++;
                            prog.IncPos(5);
                        }

                    }
                    file.Close();
                    if (testDef.sCheckDnLoad == "True")
                    {
                        // Not caught here: a non-numeric count throws out of GetTable after
                        // master.txt has been closed. With 3 temperatures and 10 pressures the
                        // expected total is 480.
                        int nK1 = Convert.ToInt32(testDef.sNumTemp), nP1 = Convert.ToInt32(testDef.sNumPress);
                        if ((nK1 * nP1 * 16) != j)
                        {
                            fileSupport.ErrorLog("INFO", "Download lines did not match expected: Actual " + j.ToString() + " Expected " + (nK1 * nP1 * 16).ToString());
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Extracts the model number from the response to the List G command
        /// </summary>
        /// <param name="DataLines">Data received in response to the List g command</param>
        public string ExtractModelNumber(string[] DataLines)
        {
            // Separates sting into parts using blanks
            char[] sc = new char[] { ' ' };

            // If there is no valid data, or the model number is missing, return "0000"
            try
            {
                // Returns the third space-separated token of the second reply line. A reply with
                // fewer lines or tokens, or a null line, falls back to "0000".
                return DataLines[1].Split(sc, StringSplitOptions.RemoveEmptyEntries)[2];
            }
            catch
            {
                return "0000"; // Define code for printing later on
            }
        }

        /// <summary>
        /// Extracts the module temperatures from the response to the temp EU command
        /// </summary>
        /// <param name="DataLines">Data received in response to the temp EU command</param>
        /// <param name="ModTemp">Temperature array</param>
        public void ExtractModuleTemp(string[] DataLines, float[] ModTemp)
        {
            // Separates sting into parts using blanks
            char[] sc = new char[] { ' ' };
            string[] Parts = new string[500];

            // If there is no valid data, or the module name is unsupported
            for (int k = 0; k < 8; k++)
            {
                try
                {
                    Parts = DataLines[k].Split(sc, StringSplitOptions.RemoveEmptyEntries);
                    ModTemp[k] = Convert.ToSingle(Parts[2]);
                }
                catch
                {
                    ModTemp[k] = 0.0f; // No module temperature if there is no valid module data or port data
                }
            }
        }

        /// <summary>
        /// Extracts the module serial numbers form a list p command
        /// </summary>
        /// <param name="DataLines">The data lines returned from the list p command</param>
        /// <param name="ModSn">THe serial number returned</param>
        public void ExtractModuleSerialNumber(string[] DataLines, string[] ModSn)
        {

            // Separates sting into parts using blanks
            char[] sc = new char[] { ' ' };
            string[] Parts = new string[500];

            for (int k = 1; k < 9; k++)
            {
                try
                {
                    Parts = DataLines[k].Split(sc, StringSplitOptions.RemoveEmptyEntries);
                    ModSn[k - 1] = Parts[2];
                }
                catch
                {
                    ModSn[k - 1] = "000"; // No serial number if there is no valid list p data
                }
            }
        }

        /// <summary>
        /// Extracts the number of ports reported in the response to a
        /// list m?i command
        /// </summary>
        /// <param name="DataLines">Received data</param>
        public int ExtractNumberOfPorts(string[] DataLines)
        {
            // Separates sting into parts using blanks
            char[] sc = new char[] { ' ' };

            // If there is no number of ports or secialized module, return 0
            try
            {
                // Takes line index 6 (the seventh line), third token, converted to int. Anything
                // missing or non-numeric gives 0.
                return Convert.ToInt32(DataLines[6].Split(sc, StringSplitOptions.RemoveEmptyEntries)[2]);
            }
            catch
            {
                return 0; // If importing data is invalid, return 0 as the numbre of ports
            }
        }

        /// <summary>
        /// Prepares the device for a scan collection step
        /// </summary>
        /// <param name="dev">Device number</param>
        /// <param name="pnt">Point number in the routine</param>
        /// <param name="calPressPoint"></param>
        /// <param name="bRaw"></param>
        /// <param name="testDef"></param>
        public int SetUp(int dev, int pnt, CalPressPoint calPressPoint, Boolean bRaw, TestDef testDef)
        {
            // Counts the channels of point pnt that belong to device dev; if there are none it
            // returns 0 and sends nothing. Otherwise it selects raw or engineering units and, on a
            // non-DSA device, rebuilds the scan channel list one module-port pair at a time. The
            // returned count is the number of channels for this device; GetData passes the same
            // count to ExtractScanData as the frame size.
            int iLocNum = 0; //number of ports being scanned
            string sIpAdd = testDef.sIpAdd[dev];

            // First determine if this is a test point for a channel on this device
            for (int k = 0; k < calPressPoint.point[pnt].nNumChan; k++) // Go thru all cahnnels for this pressure point
            {
                if (calPressPoint.point[pnt].channel[k].DeviceNum == dev) // See if this chanel is for this device
                {
                    iLocNum++; // Yes - indicate that a scan is to be executed
                }
            }
            if (iLocNum == 0)
            {
                return 0; // No ports to scan
            }

            prog.Title("Scanning"); prog.Position(5, 100);
            prog.Status("from device " + sIpAdd);
            if (bRaw)
            {
                // Raw mode sends SET EU 0, otherwise SET EU 1. Only non-DSA devices are read to
                // the prompt.
                Snd("SET EU 0", 100);
                if (testDef.bIsDsa == false)
                {
                    RcvToPrompt();
                }
            }
            else
            {
                Snd("SET EU 1", 100);
                if (testDef.bIsDsa == false)
                {
                    RcvToPrompt();
                }
            }
            prog.IncPos(5);

            // Ready device to send data
            if (testDef.bIsDsa == false)
            {
                // Sent before the per-channel SET CHAN1 lines, as in GetData and
                // ReplaceOriginalSettings.
                Snd("SET CHAN1 0", 100); RcvToPrompt();
                prog.IncPos(5);
                // Determine how many ports to scan
                iLocNum = 0;
                for (int k = 0; k < calPressPoint.point[pnt].nNumChan; k++) // Go thru all modules and determine which ones are for this scan step and this unit
                {
                    if (calPressPoint.point[pnt].channel[k].DeviceNum == dev) // See if this module is for this device
                    {
                        // Module and port are sent counted from 1, so module index 1 and port
                        // index 7 give "SET CHAN1 2-8".
                        string sCmd = @"SET CHAN1 " + (calPressPoint.point[pnt].channel[k].ModuleNum + 1).ToString() + "-" + (calPressPoint.point[pnt].channel[k].PortNum + 1).ToString();
                        iLocNum++; // Yes - indicate that this port is involved with a SCAN command
                        Snd(sCmd, 10); RcvToPrompt();
                    }
                }
            }
            return iLocNum;
        }

        /// <summary>
        /// Collects one frame of scan data
        /// </summary>
        /// <param name="dev">Device number</param>
        /// <param name="pnt">Point in stepping routine</param>
        /// <param name="calPressPoint">Calibration point information</param>
        /// <param name="bRaw">true if raw</param>
        /// <param name="testDef">test data</param>
        /// <param name="nFrameSize">Number of counts to log</param>
        public void GetOneFrame(int dev, int pnt, CalPressPoint calPressPoint, Boolean bRaw, TestDef testDef, int nFrameSize)
        {
            // Takes one SCAN with a 30 s dwell and one Rcv read, then parses the reply into
            // calPressPoint. Module temperatures are not queried here, so a non-DSA parse stores 0
            // as the temperature of every matched channel. Parse errors are not logged.
            float[] fModTemp = new float[8];
            string[] sDataLines = new string[500];

            // SCAN Data
            Snd("SCAN", 30000); sDataLines = Rcv(); // Temp wait for device not ready and retry/break

            // Extract SCAN data for each device
            if (testDef.bIsDsa == false)
            {
                ExtractScanData(dev, pnt, sDataLines, calPressPoint, nFrameSize, fModTemp, false);
            }
            else
            {
                ExtractDsaScanData(dev, pnt, sDataLines, calPressPoint, bRaw, false);
            }

            // Have changed this from being list specific to being device specific
            for (int k = 0; k < calPressPoint.point[pnt].nNumChan; k++) // Go thru all cahnnels for this pressure point
            {
                if (calPressPoint.point[pnt].channel[k].DeviceNum == dev)
                {
                    fileSupport.Log("DEV", "Step Table  Dev " + dev.ToString() + " Pnt " + pnt.ToString() + " D " + calPressPoint.point[pnt].channel[k].DeviceNum.ToString() + " M " + calPressPoint.point[pnt].channel[k].ModuleNum.ToString() +
                        " P " + calPressPoint.point[pnt].channel[k].PortNum.ToString() + " D " + calPressPoint.point[pnt].channel[k].fData.ToString() + " T " + calPressPoint.point[pnt].channel[k].fTemp.ToString());
                }
            }
            prog.IncPos(5);
        }

        /// <summary>
        /// gets the stabilized temperature and the actual devide counts along with the transducer temperature
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="pnt"></param>
        /// <param name="calPressPoint"></param>
        /// <param name="bRaw"></param>
        /// <param name="testDef"></param>
        /// <param name="onecal"></param>
        public void GetData(int dev, int pnt, CalPressPoint calPressPoint, Boolean bRaw, TestDef testDef, Calibrator onecal)
        {
            // Configures the device for point pnt as SetUp does, and also sets ZC to 0 for raw and
            // 1 for engineering units. It reads module temperatures on non-DSA devices and calls
            // the calibrator's GetPress unless the calibrator is manual. It then scans and stores
            // counts and temperatures in calPressPoint. A DSA outside full calibration is scanned
            // a second time to replace the temperatures. Returns at once when no channel of the
            // point belongs to this device.
            float[] fModTemp = new float[8];
            int iLocNum = 0; //number of ports being scanned
            string sIpAdd = testDef.sIpAdd[dev];
            string[] sDataLines = new string[500];

            // First determine if this is a test point for a channel on this device
            for (int k = 0; k < calPressPoint.point[pnt].nNumChan; k++) // Go thru all cahnnels for this pressure point
            {
                if (calPressPoint.point[pnt].channel[k].DeviceNum == dev) // See if this chanel is for this device
                {
                    iLocNum++; // Yes - indicate that a scan is to be executed
                }
            }
            if (iLocNum == 0)
            {
                fileSupport.Log("DEV", "Get data frame size zero");
                return; // No ports to scan
            }

            prog.Title("Scanning"); prog.Position(5, 100);
            prog.Status("from device " + sIpAdd);
            if (bRaw)
            {
                Snd("SET EU 0", 100);
                if (testDef.bIsDsa == false)
                {
                    RcvToPrompt();
                }
                Snd("SET ZC 0", 100);
                if (testDef.bIsDsa == false)
                {
                    RcvToPrompt();
                }
            }
            else
            {
                Snd("SET EU 1", 100);
                if (testDef.bIsDsa == false)
                {
                    RcvToPrompt();
                }
                Snd("SET ZC 1", 100);
                if (testDef.bIsDsa == false)
                {
                    RcvToPrompt();
                }
            }
            prog.IncPos(5);

            // Ready device to send data
            if (testDef.bIsDsa == false)
            {

                Snd("SET CHAN1 0", 100); RcvToPrompt();
                prog.IncPos(5);

                // Determine how many ports to scan
                iLocNum = 0;
                for (int k = 0; k < calPressPoint.point[pnt].nNumChan; k++) // Go thru all modules and determine which ones are for this scan step and this unit
                {
                    if (calPressPoint.point[pnt].channel[k].DeviceNum == dev) // See if this module is for this device
                    {
                        string sCmd = @"SET CHAN1 " + (calPressPoint.point[pnt].channel[k].ModuleNum + 1).ToString() + "-" + (calPressPoint.point[pnt].channel[k].PortNum + 1).ToString();
                        iLocNum++; // Yes - indicate that this port is involved with a SCAN command
                        Snd(sCmd, 10); RcvToPrompt();
                    }
                }

                // Get device/module temperature
                Snd("TEMP EU", 5000); sDataLines = RcvToPrompt();
                // Module temperatures from TEMP EU are kept in fModTemp by module index, and later
                // attached to each scanned channel of that module.
                ExtractModuleTemp(sDataLines, fModTemp);
            }

            // Get data
            prog.IncPos(5);

            if (!onecal.IsMan())
            {
                // Asking LS to set the press here breaks manual mode
                onecal.GetPress(calPressPoint, pnt);
            }

            // Wait for data from device
            if (testDef.bIsDsa == false)
            {
                // Start actual scan
                Snd("SCAN", 10000); sDataLines = RcvToPrompt();

                // Extract SCAN data for each device
                ExtractScanData(dev, pnt, sDataLines, calPressPoint, iLocNum, fModTemp, true);
            }
            else
            {
                // SCAN gets a 10 s dwell and one Rcv read.
                Snd("SCAN", 10000);
                System.Console.WriteLine("Waiting for SCAN return data");
                sDataLines = Rcv();
                ExtractDsaScanData(dev, pnt, sDataLines, calPressPoint, bRaw, true);

                // Collect extra temp data for source calibration on ptp'able units
                if (testDef.sCalType != "Full Calibration")
                {
                    fileSupport.Log("DEV", "Reading temperatures for field cal");

                    // The second scan runs in engineering units and only its temperatures are
                    // kept. Units are then set back with SET EU 0, whatever bRaw was.
                    Snd("SET EU 1", 100);
                    Snd("SCAN", 10000);
                    System.Console.WriteLine("Waiting for SCAN return temperature data");
                    sDataLines = Rcv();
                    ExtractDsaTempScanData(dev, pnt, sDataLines, calPressPoint, false, true);
                    System.Threading.Thread.Sleep(1000);
                    Snd("SET EU 0", 100);
                }
            }

            // Echo collected data
            for (int k = 0; k < calPressPoint.point[pnt].nNumChan; k++) // Go thru all cahnnels for this pressure point
            {
                if (calPressPoint.point[pnt].channel[k].DeviceNum == dev)
                {
                    fileSupport.Log("DEV", "Step Table  Dev " + dev.ToString() + " Pnt " + pnt.ToString() + " D " + calPressPoint.point[pnt].channel[k].DeviceNum.ToString() + " M " + calPressPoint.point[pnt].channel[k].ModuleNum.ToString() +
                        " P " + calPressPoint.point[pnt].channel[k].PortNum.ToString() + " D " + calPressPoint.point[pnt].channel[k].fData.ToString() + " T " + calPressPoint.point[pnt].channel[k].fTemp.ToString());
                }
            }
            prog.IncPos(5);

            // Every call that scanned ends with a fixed 1 s pause.
            System.Threading.Thread.Sleep(1000);
        }

        /// <summary>
        /// Extracts the temperatures from the list of ports on the DSA
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="pnt"></param>
        /// <param name="ScanDataLines"></param>
        /// <param name="cpp"></param>
        /// <param name="bRaw"></param>
        /// <param name="bLogError"></param>
        public void ExtractDsaTempScanData(int dev, int pnt, string[] ScanDataLines, CalPressPoint cpp, Boolean bRaw, Boolean bLogError)
        {
            char[] sc = new char[] { ' ' };
            string[] Parts = new string[500];
            float fData = 0.0f;
            int iPort = 0;
            float fTemp = 0.0f;

            // Now extract the data
            for (int k = 1; k < 17; k++) // For each useful data line - should expect one for each port - start with 1 becasue of prompt
            {
                int j = 0;
                try
                {
                    Parts = ScanDataLines[k].Split(sc, StringSplitOptions.RemoveEmptyEntries);
                    iPort = Convert.ToInt32(Parts[0]);
                    fData = Convert.ToSingle(Parts[1]); 
                    fTemp = Convert.ToSingle(Parts[2]);
                    fileSupport.Log("DEV", "Scan temp data P " + iPort.ToString() + " D " + fData.ToString() + " T " + fTemp.ToString());
                    for (j = 0; j < cpp.point[pnt].nNumChan; j++) // Go through list of ports to look for one that matches this scan data.
                    {
                        if (cpp.point[pnt].channel[j].DeviceNum == dev && cpp.point[pnt].channel[j].ModuleNum == 0 // DSA only
                            && cpp.point[pnt].channel[j].PortNum == iPort) // Look for matches
                        {
                            cpp.point[pnt].channel[j].fTemp = fTemp;
                            break;
                        }
                    }
                    // The loop leaves j equal to nNumChan only when no break happened, which is
                    // how a port without a channel is detected.
                    if (j == cpp.point[pnt].nNumChan)
                    {
                        fileSupport.ErrorLog("DEV", "Could not find place for temp data at port " + iPort.ToString());
                    }
                }
                catch(Exception e)
                {
                    if (bLogError)
                    {
                        fileSupport.ErrorLog("DEV", "Found bad scan temp data at port " + iPort.ToString() + " Ex " + e.ToString());
                    }                                    
                }       
            }
        }

        /// <summary>
        /// Parses the scan data to get the count values from the lines
        /// </summary>
        /// <param name="dev">Device number</param>
        /// <param name="pnt">Stepping point</param>
        /// <param name="ScanDataLines">List of lines received</param>
        /// <param name="cpp">Calibration information</param>
        /// <param name="nFrameSize">Amount of scan lines expected</param>
        /// <param name="fModTemp">array of module temps</param>
        /// <param name="bLogError"></param>
        public void ExtractScanData(int dev, int pnt, string[] ScanDataLines, CalPressPoint cpp, int nFrameSize, float[] fModTemp, Boolean bLogError)
        {
            char[] sc = new char[] { ' ' };
            string[] Parts = new string[500];
            float fData = 0.0f;
            int iMod = 0;
            int iPort = 0;

            // Now extract the data
            fileSupport.Log("DEV", "Frame size " + nFrameSize.ToString());
            for (int k = 0; k < nFrameSize; k++) // For each useful data line - should expect one for each port
            {
                int j = 0;
                fileSupport.Log("DEV", "Frame size " + nFrameSize.ToString() + " i " + k.ToString());
                try
                {
                    fileSupport.Log("DEV", "Line " + ScanDataLines[k]);
                    Parts = ScanDataLines[k].Split(sc, StringSplitOptions.RemoveEmptyEntries);
                    iMod = Convert.ToInt32(Parts[2]);
                    iPort = Convert.ToInt32(Parts[3]); 
                    fData = Convert.ToSingle(Parts[4]);
                    fileSupport.Log("DEV", "Scan data M " + iMod.ToString() + " P " + iPort.ToString() + " D " + fData.ToString());
                    for (j = 0; j < cpp.point[pnt].nNumChan; j++) // Go through list of ports to look for one that matches this scan data.
                    {
                        if (cpp.point[pnt].channel[j].DeviceNum == dev && cpp.point[pnt].channel[j].ModuleNum == iMod - 1 // 0-7
                            && cpp.point[pnt].channel[j].PortNum == iPort - 1) // Look for matches
                        {
                            cpp.point[pnt].channel[j].fData = fData;
                            // A module number outside 1 to 8 throws here, after the counts have
                            // already been stored. The catch then leaves that channel with its old
                            // temperature.
                            cpp.point[pnt].channel[j].fTemp = fModTemp[iMod-1]; 
                            break;
                        }
                    }
                    if (j == cpp.point[pnt].nNumChan)
                    {
                        fileSupport.ErrorLog("DEV", "Could not find place for data at mod " + iMod.ToString() + "port " + iPort.ToString());
                    }
                }
                catch (Exception e)
                {
                    if (bLogError)
                    {
                        fileSupport.ErrorLog("DEV", "Found bad scan data at mod " + iMod.ToString() + "port " + iPort.ToString() + " Ex " + e.ToString());
                    }
                }   
            }
        }

        public void ExtractDsaScanData(int dev, int pnt, string[] ScanDataLines, CalPressPoint cpp, Boolean bRaw, Boolean bLogError)
        {
            char[] sc = new char[] { ' ' };
            string[] Parts = new string[500];
            float fData = 0.0f;
            int iPort = 0;
            float fTemp = 0.0f;

            // Now extract the data
            for (int k = 1; k < 17; k++) // For each useful data line - should expect one for each port - start with 1 becasue of prompt
            {
                int j = 0;
                try
                {
                    Parts = ScanDataLines[k].Split(sc, StringSplitOptions.RemoveEmptyEntries);
                    iPort = Convert.ToInt32(Parts[0]);
                    fData = Convert.ToSingle(Parts[1]); 
                    fTemp = Convert.ToSingle(Parts[2]);
                    fileSupport.Log("DEV", "Scan data P " + iPort.ToString() + " D " + fData.ToString() + " T " + fTemp.ToString());
                    for (j = 0; j < cpp.point[pnt].nNumChan; j++) // Go through list of ports to look for one that matches this scan data.
                    {
                        if (cpp.point[pnt].channel[j].DeviceNum == dev && cpp.point[pnt].channel[j].ModuleNum == 0 // DSA only
                            && cpp.point[pnt].channel[j].PortNum == iPort) // Look for matches
                        {
                            cpp.point[pnt].channel[j].fData = fData; 
                            cpp.point[pnt].channel[j].fTemp = fTemp;
                            break;
                        }
                    }
                    if (j==cpp.point[pnt].nNumChan)
                    {
                        fileSupport.ErrorLog("DEV", "Could not find place for data at port " + iPort.ToString());
                    }
                }
                catch(Exception e)
                {
                    if (bLogError)
                    {
                        fileSupport.ErrorLog("DEV", "Found bad scan data at port " + iPort.ToString() + " Ex " + e.ToString());
                    }                                    
                }       
            }
        }

        /// <summary>
        /// Reboot the device
        /// </summary>
        /// <param name="devNum">Device number</param>
        public void Reboot(int devNum, TestDef testDef)
        {
            // REBOOT goes out with zero dwell and no read; nothing here waits for the device to
            // come back.
            fileSupport.Log("DEV", "Starting save on device " + testDef.sIpAdd[devNum]);
            Snd("REBOOT", 0);
        }

        /// <summary>
        /// Starts the save step
        /// </summary>
        /// <param name="devNum">Device number</param>
        public void StartSave(int devNum, TestDef testDef)
        {
            fileSupport.Log("DEV", "Starting save on device " + testDef.sIpAdd[devNum]);
            // SAVE goes out with zero dwell and no read. EndSave later reads the non-DSA reply, so
            // the two are called in that order.
            Snd("SAVE", 0);
        }

        /// <summary>
        /// Ends the save step
        /// </summary>
        /// <param name="devNum">Device number</param>
        public void EndSave(int devNum, TestDef testDef)
        {
            fileSupport.Log("DEV", "Ending save on device " + testDef.sIpAdd[devNum]);
            // If the device is silent for more than 4 s between bytes, this read gives up and logs
            // a timeout.
            if (testDef.bIsDsa == false)
            {
                RcvToPrompt(); // Discard but check more
            }
        }

        /// <summary>
        /// Sends the specified string
        /// </summary>
        /// <param name="SndStr">The string to be sent</param>
        /// <param name="delay">The milliseconds to wait before exit</param>
        public void Snd(string SndStr, int delay)
        {
            // Sends one command line. Bytes already waiting in the stream are read and logged one
            // by one, so a later read sees only what follows this command. The text plus a
            // carriage return is then written as ASCII, and the thread sleeps for delay
            // milliseconds. Errors are logged and swallowed, so callers cannot tell a failed send
            // from a good one.
            try
            {
                fileSupport.Log("DEV", "Clearing rcv data pre send " + SndStr);
				int k;
                // Only data already buffered is drained; bytes that arrive after this loop stay in
                // the stream for the next read.
                while (s.DataAvailable)
                {
					k = s.ReadByte();
                    fileSupport.Log("DEV", "Found char " + k.ToString());
					
                }
                fileSupport.Log("DEV", "Send " + SndStr);
				byte[] sndMsg;
				// Encoding.ASCII turns characters outside 0 to 127 into '?'.
				sndMsg = Encoding.ASCII.GetBytes((SndStr+"\r"));
                if (s != null)
                {
                    s.Write((sndMsg), 0, sndMsg.Length);
                    // A zero delay returns immediately after the write.
                    if (delay != 0)
                    {
                        System.Threading.Thread.Sleep(delay);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("DEV",("ERROR sending " + SndStr + " Ex "+ e.ToString()));
                fileSupport.Log("DEV", "ERROR sending " + SndStr + " Ex " + e.ToString());
            }
        }

        /// Recive data strings from open connection up to the prompt, return array of responses
        public string[] RcvToPrompt()
        {
			// Reads one byte at a time until the '>' prompt, with a 4 s timeout on each byte. It
			// then splits the bytes on CR, LF, '>' and ';' and packs the non-empty pieces into a
			// 10000-slot array whose first null marks the end: "OK\r\nA;B\r\n>" returns "OK", "A",
			// "B" and then nulls. Any failure, including a timeout before the prompt, discards
			// everything read and returns an array of nulls, which callers read as an empty reply.
			string[] RcvDataLines1 = new string[10000];
			string[] RcvDataLines2 = new string[10000];

            // Set stream parameters with Try/Catch
            byte[] buffer;
            int nchars, nWritePtr;
            try
            {
                s.ReadTimeout = 4000;

                nWritePtr = 0;
                buffer = new byte[40000];

                while (true)
                {
                    nchars = s.ReadByte();
                    // A '>' inside a reply line also ends the read, and the rest of that reply is
                    // left for the next Snd to drain.
                    if (nchars == '>')
                    {
                        fileSupport.Log("DEV", "Found prompt");
                        break;
                    }
                    // On a closed connection ReadByte returns -1, which is stored as 255, so the
                    // loop keeps going until the 40000-byte buffer overflows. That exception lands
                    // in the catch, and the result is empty.
                    buffer[nWritePtr++] = (byte)nchars;
                }

                // Split data into lines
                RcvDataLines1 = System.Text.Encoding.ASCII.GetString(buffer, 0, nWritePtr).
                    Split(new char[] { '\r', '\n', '>', ';' }, StringSplitOptions.RemoveEmptyEntries);
                int j = 0;
                for (int k3 = 0; k3 < RcvDataLines1.Length; k3++)
                {
                    if (RcvDataLines1[k3].Length != 0)
                    {
                        RcvDataLines2[j] = RcvDataLines1[k3];
                        fileSupport.Log("DEV", "Rcv " + RcvDataLines2[j]);
                        j++;
                    } 
                }
            }
            catch (Exception e)
            {
                fileSupport.ErrorLog("DEV", "Rcv timeout 1  Ex " + e.ToString());
            }

            return RcvDataLines2;
        }

        /// Recive data strings from open connection, return array of data strings
        public string[] Rcv()
        {
            // Does a single Read of up to 40000 bytes, waiting at most 4 s for the first byte and
            // returning whatever has arrived by then. A reply still being sent is therefore cut
            // short, and its tail is drained by the next Snd. Lines are split and packed as in
            // RcvToPrompt. A closed connection reads 0 bytes and gives an empty result; a timeout
            // is logged and also gives an empty result.
            string[] RcvDataLines1 = new string[10000];
            string[] RcvDataLines2 = new string[10000];

            // Set stream parameters with Try/Catch
            byte[] buffer;
            try
            {
                s.ReadTimeout = 4000;
                int iBufferSize = 40000; // Arbitrary buffer size
                buffer = new byte[iBufferSize];

                // Read Data
                int NumBytes = s.Read(buffer, 0, iBufferSize);

                // Split data into lines
                RcvDataLines1 = System.Text.Encoding.ASCII.GetString(buffer, 0, NumBytes).
                    Split(new char[] { '\r', '\n', '>', ';' }, StringSplitOptions.RemoveEmptyEntries);
                int j = 0;
                // More than 10000 lines makes the copy throw; the catch then returns the lines
                // copied so far.
                for (int k3 = 0; k3 < RcvDataLines1.Length; k3++)
                {
                    if (RcvDataLines1[k3].Length != 0)
                    {
                        RcvDataLines2[j] = RcvDataLines1[k3];
                        fileSupport.Log("DEV", "Rcv " + RcvDataLines2[j]);
                        j++;
                    }
                }
            }
            catch (Exception e)
            {
                fileSupport.ErrorLog("DEV", "Rcv timeout 2  Ex " + e.ToString());
            }

            return RcvDataLines2;
        }

        /// Recive data strings from open connection, return array of data strings. Assume 5.xx.
        public string[] RcvNoTimeOutError()
        {
            // The same single read as Rcv, but with a 2 s timeout, and a timeout is logged as an
            // ordinary message rather than an error. The 2 s timeout stays set on the stream until
            // another helper changes it.
            string[] RcvDataLines1 = new string[10000];
            string[] RcvDataLines2 = new string[10000];

            // Set stream parameters with Try/Catch
            byte[] buffer;
            try
            {
                s.ReadTimeout = 2000;
                int iBufferSize = 40000; // Arbitrary buffer size
                buffer = new byte[iBufferSize];

                // Read Data
                int NumBytes = s.Read(buffer, 0, iBufferSize);

                // Split data into lines
                RcvDataLines1 = System.Text.Encoding.ASCII.GetString(buffer, 0, NumBytes).
                    Split(new char[] { '\r', '\n', '>', ';' }, StringSplitOptions.RemoveEmptyEntries);
                int j = 0;
                for (int k3 = 0; k3 < RcvDataLines1.Length; k3++)
                {
                    if (RcvDataLines1[k3].Length != 0)
                    {
                        RcvDataLines2[j] = RcvDataLines1[k3];
                        fileSupport.Log("DEV", "Rcv " + RcvDataLines2[j]);
                        j++;
                    }
                }
            }
            catch
            {
                fileSupport.Log("DEV", "Rcv no time out error, must be 30xx model");
            }

            return RcvDataLines2;
        }

        /// <summary>
        /// Keeps reading until nLines non-empty lines have arrived or the connection is closed.
        /// Counts above 600 are refused with null so that RcvDataLines2 cannot overflow.
        /// </summary>
        public string[] Rcv(int nLines)
    {
        // Unlike the other helpers, this one sets no ReadTimeout, so each read uses whatever the
        // last helper left: 4 s, 2 s, or no limit after IsReady. Lines are counted across reads,
        // so a line split between two reads counts as two.
        string[] RcvDataLines1 = new string[600];
        string[] RcvDataLines2 = new string[600];
        int nTotLines = 0;

        if (nLines > 600)
        {
            fileSupport.ErrorLog("DEV", "Number of lines excedded 600");
            return null;
        }

        // Set stream parameters with Try/Catch
        byte[] buffer = new byte[4096];
        try
        {
            // One read can bring more lines than are still needed, so nTotLines may pass nLines.
            // With nLines at or near 600 the slot index can reach 600 and throw, and the catch
            // returns the 600 lines stored. When all 600 slots are full, no null end marker
            // remains.
            while (nTotLines < nLines)
            {
                int iBufferSize = 4096; // Arbitrary buffer size

                // Read Data; a closed connection reads 0 bytes and sends no more lines
                int NumBytes = s.Read(buffer, 0, iBufferSize);
                if (NumBytes == 0) break;

                // Split data into lines
                RcvDataLines1 = System.Text.Encoding.ASCII.GetString(buffer, 0, NumBytes).
                    Split(new char[] { '\r', '\n', '>', ';' });

                for (int k3 = 0; k3 < RcvDataLines1.Length; k3++)
                {
                    if (RcvDataLines1[k3].Length != 0)
                    {
                        RcvDataLines2[nTotLines] = RcvDataLines1[k3];
                        fileSupport.Log("DEV", "Rcv " + RcvDataLines1[k3]);
                        nTotLines++;
                    }
                }
            }
        }
        catch (Exception e)
        {
            fileSupport.ErrorLog("DEV", "Rcv timeout 3  Ex " + e.ToString());
        }

        return RcvDataLines2;
    }

    /// <summary>
    /// Reads the master file to see if there are one or two lines in the temperature planes
    /// </summary>
    /// <param name="nDev"></param>
    /// <param name="testDef"></param>
    /// <param name="sBaseDir"></param>
    /// <param name="sDefDir"></param>
    /// <returns></returns>
    public int NumTempPlanes(int nDev, TestDef testDef, string sBaseDir, string sDefDir)
        {
            // Reads the module's definition file from sDefDir and maps its s69Temps value to 1, 2
            // or 0, which GetTable turns into the LIST M spans 0 to 69, 0 to 59 and 0 to 72. The
            // value is preset to "2" before the read, so a file that leaves it unset yields 2. A
            // null value converts to 0, and a non-numeric value throws out of this method and out
            // of GetTable.
            string sError = "", sMsg = "";
            SetUpMod sMod = new SetUpMod();
            ModDef mod = new ModDef();
            mod.s69Temps = "2";

            // Open base definition file, for setup parameters
            bool bRet = sMod.ReadFile(sDefDir + @"\" + testDef.sModFileName[nDev,0], mod, ref sError, ref sMsg);
            fileSupport.Log("DEV", "3 Num Temps msg " + sMsg + " Error msg " + sError + " Ret val " + bRet.ToString());
            fileSupport.Log("DEV", "NumTempPlanes " + mod.s69Temps + " int value " + Convert.ToInt16(mod.s69Temps));
            if (Convert.ToInt16(mod.s69Temps) == 0)
            {
                return 0;
            }
            else if (Convert.ToInt16(mod.s69Temps) == 1)
            {
                return 1;
            }
            else if (Convert.ToInt16(mod.s69Temps) == 2)
            {
                return 2;
            }
            else
            {
                // Any other number reads the 0..72 span, as UploadDsaMBandInsert deletes it
                return 0;
            }
        }


        public bool TableTest(int devNum, string sFileName, TestDef testDef)
    {
        // Repeats a round trip 100 times. Each round deletes master points 0 to 59, uploads every
        // line of sFileName with the upload dwell, lists points 0 to 59 of all 16 channels into a
        // file named sFileName plus "1", and compares the line counts. The first round whose
        // counts differ shows a message box and returns false. Each round spends at least 16 × 20
        // s = 320 s in list dwells alone, so all 100 rounds take just under 9 hours at the least.
        string[] sDataLines = new string[10000];

        fileSupport.Log("DEV", "Starting TableTest for device " + devNum.ToString());
        for (int k3 = 0; k3 < 100; k3++)
        {
            fileSupport.Log("DEV", "Deleting all master points for device " + devNum.ToString());
            Snd("DELETE 0 59", 2000); // this bit is not good if NumTempPlanes is 1
            fileSupport.Log("DEV", "Uploading file todevice " + sFileName);
            string fnam, line;
            System.IO.StreamReader file;
            fnam = sFileName;
            fileSupport.Log("INFO", "Opening file " + fnam);
            // The dwell is read before the file is opened, so a bad dwell leaves no file open
            int iDwell = Convert.ToInt32(testDef.sUpLoadDwell);
            file = System.IO.File.OpenText(fnam);
            int j = 0;
            while ((line = file.ReadLine()) != null)
            {
                Snd(line, iDwell);
                // j counts the uploaded lines and is counted down for each line read back, so a
                // complete round trip leaves it at 0.
                j++;
            }
            file.Close();

            // write the read back table to a second file
            fnam = sFileName + "1";
            // File.Delete does nothing when the file does not exist.
            System.IO.File.Delete(fnam);
            fileSupport.Log("INFO", "Creating file " + fnam);
            fileSupport.Log("INFO", "Line count " + j.ToString());
            System.IO.TextWriter file2 = new System.IO.StreamWriter(fnam);
            for (int k1 = 0; k1 < 16; k1++)
            {
                sDataLines.Initialize();
                // Each channel's points come from one Rcv read after a 20 s dwell.
                Snd("LIST M 0 59 " + k1.ToString(), 20000); sDataLines = Rcv();
                for (int k = 0; sDataLines[k] != null; k++)
                {
                    file2.WriteLine(sDataLines[k]);
                    j--;
                }
            }
            file2.Close();
            fileSupport.Log("INFO", "Line count " + j.ToString() + " Loop " + k3.ToString());
            if (j != 0)
            {
                fileSupport.ErrorLog("INFO", "Line count " + j.ToString() + " Loop " + k3.ToString());
                // MessageBox.Show blocks until the user closes it, so this method has to run where
                // a message box can be shown and answered.
                MessageBox.Show("ERROR: Line count not zero " + j.ToString());
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Recive data strings with Ready string
    /// </summary>
    /// <returns></returns>
    public bool IsReady()
    {
        // Sends "Status" straight to the stream without Snd's drain, waits 1 s, and reads once, up
        // to 1000 bytes, with a 1 s timeout. It returns true if any space-separated token of the
        // reply equals "READY", ignoring case. Anything left unread from earlier commands is part
        // of what gets searched.
        string RcvData = string.Empty;
        string[] RcvDataLines = new string[1000];
        string[] Parts = new string[1000];

        bool bReady = false;

        fileSupport.Log("DEV", "Testing ready");
        try
        {
            byte[] sndMsg = Encoding.ASCII.GetBytes("Status\r");
            s.Write((sndMsg), 0, sndMsg.Length);
            fileSupport.Log("DEV", "Sent status");
            fileSupport.Log("DEV", "Time out is " + s.ReadTimeout);
            s.ReadTimeout = 1000;
            System.Threading.Thread.Sleep(1000);
            RcvData = string.Empty;
            byte[] buffer = new byte[1000];
            try
            {
                // Read Data
                int NumBytes = s.Read(buffer, 0, 1000);
                RcvData = System.Text.Encoding.ASCII.GetString(buffer, 0, NumBytes);
                fileSupport.Log("DEV", "Read " + RcvData);

                // Split data into lines
                RcvDataLines = RcvData.Split(new char[] { '\r', '\n', '>', ';' }, StringSplitOptions.RemoveEmptyEntries);
                fileSupport.Log("DEV", "Number of lines " + RcvDataLines.Length.ToString());
                for (int i = 0; i < RcvDataLines.Length; i++)
                {
                    fileSupport.Log("DEV", "Line " + i.ToString() + " " + RcvDataLines[i]);
                    if (RcvDataLines[i].Length != 0)
                    {
                        Parts = RcvDataLines[i].Split(new char[] { ' ', '\r', '\n', '>', ';' }, StringSplitOptions.RemoveEmptyEntries);
                        fileSupport.Log("DEV", "Number of tokens " + Parts.Length.ToString());
                        for (int j = 0; j < Parts.Length; j++)
                        {
                            if (Parts[j].Length != 0)
                            {
                                fileSupport.Log("DEV", "Comparing token " + j.ToString() + " " + Parts[j]);
                                if (Parts[j].ToUpper() == "READY")
                                {
                                    fileSupport.Log("DEV", "Found ready");
                                    bReady = true;
                                    // break only ends the token loop for the current line. The
                                    // remaining lines are still logged, and the result stays true.
                                    break;
                                }
                                fileSupport.Log("DEV", "Token is not a ready");
                            }
                        }
                    }
                }
            }
            catch
            {
                fileSupport.Log("DEV", "Stream timeout 1");
            }
        }
        catch
        {
            fileSupport.Log("DEV", "Stream timeout 2");
            // Do nothing, mask timeout
        }
        // The timeout is left at no limit. RcvToPrompt, Rcv and RcvNoTimeOutError set their own,
        // but Rcv(int) would then wait indefinitely for data.
        s.ReadTimeout = System.Threading.Timeout.Infinite;
        if (bReady == false)
        {
            return false;
        }
        return true;
    }

    }
}
