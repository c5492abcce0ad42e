/*
 * Drives one pressure calibrator over the transport that calDef.sComm selects. That is a serial
 * port, a direct TCP connection, or a device path that wraps each command in "CALCMD". The device
 * path uses either a Device object from the caller or its own telnet connection. The constructor
 * loads the definition file and opens the transport, then Open sends a first SM3N command. Manual
 * types only register the calibrator with the unit and open nothing. The pressure steps (SetZero,
 * SetPress, WaitForStable, GetPress, ReadBaro) are pairs of Snd and Rcv calls. SetPress stores a
 * per-point offset that AdjustTarget and GetPress later read, so SetPress must run before GetPress
 * for the same point, and point 0 must run before points that copy its offset. Close releases only
 * what Open opened.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Net.Sockets;
using System.IO.Ports;

namespace CybeZo
{
    /// <summary>
    /// One instance serves one calibrator definition. Only the fields for the transport named by
    /// calDef.sComm are set, and the others keep their defaults.
    /// </summary>
    public class Calibrator
    {
        /// <summary>
        /// Set only on the "Serial" transport. bPortOpen tells Close whether there is anything to
        /// close.
        /// </summary>
        SerialPort sp;
        private string ComPort;
        private bool bPortOpen;
        private Device dev;
        FileSupport fileSupport;
        CalDef calDef;
        /// <summary>
        /// sCalNum comes from calDef.sCalAdd and is put in front of commands. sZcDwell is the
        /// number of seconds to wait after a zero.
        /// </summary>
        string sCalNum, sZcDwell;
        ActionProgress prog;
        /// <summary>
        /// t and s are shared by the "Network" transport and the loner telnet connection. ConnOpen
        /// records whether they were connected.
        /// </summary>
        private TcpClient t;
        private NetworkStream s;
        private bool ConnOpen;
        /// <summary>
        /// True when the device path found no matching Device and opened its own connection. Snd
        /// and Rcv then use SndDev and RcvDev instead of dev.
        /// </summary>
        private bool bLonerOpen;
        /// <summary>
        /// The bool from Open is not kept. A failed open shows only as false transport flags and an
        /// error log entry.
        /// </summary>
        public Calibrator(FileSupport pFs, ActionProgress pProg, string sCalDefFileName, TestDef testDef, Device[] pdev, Unit unit, bool bInit)
        {
            prog = pProg;
            fileSupport = pFs;
            fileSupport.Log("CAL", "Constructor " + sCalDefFileName);
            calDef = new CalDef();
            Open(sCalDefFileName, testDef, pdev, unit, bInit); // Open the resource
        }

        /// <summary>
        /// The definition is loaded first because every branch below reads calDef. Manual types
        /// pass sMmp to unit.SetCalibrator, and automatic types pass sNpr. Each automatic transport
        /// that opens sends SM3N and reads the reply. The method returns false only when creating
        /// the serial port or a TCP connection throws.
        /// </summary>
        private bool Open(string sCalDefFileName, TestDef testDef, Device[] pdev, Unit unit, bool bInit)
        {
            fileSupport.Log("CAL", "Opened " + sCalDefFileName);
            bLonerOpen = false;
            sZcDwell = testDef.sZcDwell;
            LoadCalDef(sCalDefFileName); //Load the calDef file
            sCalNum = calDef.sCalAdd;
            
            if (IsMan())
            {
                fileSupport.Log("CAL", "Using manual calibrator");
                fileSupport.Log("CAL", "Setting unit panel " + calDef.sMmp);
                // Convert.ToInt32 throws if sCalAdd is not a whole number, and no handler here
                // catches it.
                unit.SetCalibrator(Convert.ToInt32(sCalNum), calDef.sMmp);
            }
            else
            {
                fileSupport.Log("CAL", "Using automatic calibrator Cal number " + sCalNum + " Npr " + calDef.sNpr);
                unit.SetCalibrator(Convert.ToInt32(sCalNum), calDef.sNpr);
                if (calDef.sComm == "Serial") //Open the serial port
                {
                    ComPort = "COM" + calDef.sComPort;
                    try
                    {
                        // Port settings are fixed at 9600 baud, no parity, 8 data bits and 1 stop
                        // bit. Only the port number comes from the definition.
                        sp = new SerialPort(ComPort, 9600, Parity.None, 8, StopBits.One);
                        sp.Open();
                        // Bytes left over from earlier traffic are dropped, so the SM3N reply read
                        // below is the first thing in the buffer.
                        sp.DiscardInBuffer();
                        sp.DiscardOutBuffer();
                        // Setting NewLine to "\r" makes sp.WriteLine in Snd end each command with
                        // a carriage return. The network path appends the same terminator by hand.
                        sp.NewLine = "\r";
                        bPortOpen = true;
                        fileSupport.Log("CAL", "Serial Opening " + ComPort);
                        Snd("SM3N", 2000, true); // Normalize the calibrator
                        Rcv();
                    }
                    catch (Exception e) //IO pot does not exist
                    {
                        bPortOpen = false;
                        fileSupport.ErrorLog("CAL", "Opening serial port " + ComPort + " Ex " + e.ToString());
                        return false;
                    }
                }
                else if (calDef.sComm == "Network")
                {
                    fileSupport.Log("CAL", "Open network" + calDef.sNetPort);
                    try
                    {
                        t = new TcpClient();
                        // The host and port come from the definition. Convert.ToInt32 on sNetPort
                        // runs inside the try, so a non-numeric port is caught and reported like a
                        // failed connection.
                        t.Connect(calDef.sNetIp, Convert.ToInt32(calDef.sNetPort));
                        s = t.GetStream();
                        ConnOpen = true;
                    }
                    catch (Exception e) //IO pot does not exist
                    {
                        fileSupport.ErrorLog("CAL", "Open " + calDef.sNetIp + " Ex " + e.ToString());
                        // The client is closed here as well, because a TcpClient is created even
                        // when Connect throws.
                        t.Close();
                        ConnOpen = false;
                        return false;
                    }
                    fileSupport.Log("CAL", "Opened network calibrator to " + calDef.sNetIp);
                    Snd("SM3N", 2000, true); // Normalize the calibrator
                    Rcv();
                }
                else
                {
                    // Find the device that is the calibrator by the IP address
                    // else if it is not on the device, open a telnet port, do the command and close it later
                    int nDevNdx = FindDevNdx(testDef, calDef.sDeviceIp);
                    if (nDevNdx == (-1))
                    {
                        if (!OpenDevice(calDef.sDeviceIp))
                        {
                            return false;
                        }
                        fileSupport.Log("CAL", "Opened loner to " + calDef.sDeviceIp);
                        bLonerOpen = true;
                    }
                    else
                    {
                        // This uses the caller's Device and leaves bLonerOpen false, so Close will
                        // not close it.
                        dev = pdev[nDevNdx];
                    }
                    Snd("SM3N", 2000, true); // Normalize the calibrator
                    Rcv();

                }
            }
            return true;
        }
        /// <summary>
        /// Connects to the telnet port, 23, and stores the connection in the same t and s fields
        /// the "Network" transport uses. It returns false and leaves ConnOpen false if the connect
        /// throws.
        /// </summary>
        private bool OpenDevice(string sIpAdd)
        {
            fileSupport.Log("CAL", "Open loner" + sIpAdd);
            try
            {
                t = new TcpClient();
                t.Connect(sIpAdd, 23);
                s = t.GetStream();
                ConnOpen = true;
                return true;
            }
            catch (Exception e)
            {
                fileSupport.ErrorLog("CAL", "Open " + sIpAdd + " Ex " + e.ToString());
                t.Close();
                ConnOpen = false;
                return false;
            }
        }
        /// <summary>
        /// Does nothing unless a connection is open. It clears ConnOpen and bLonerOpen together, so
        /// later Snd and Rcv calls fall back to dev.
        /// </summary>
        private void CloseDevice()
        {
            if (ConnOpen)
            {
                fileSupport.Log("CAL", "Closed");
                s.Close();
                t.Close();
                ConnOpen = false;
                bLonerOpen = false;
            }
        }
        /// <summary>
        /// Only the two exact strings "Manual Absolute" and "Manual Gauge" count as manual. Any
        /// other sType, including an unknown one, is treated as automatic.
        /// </summary>
        public bool IsMan()
        {
            if (calDef.sType == "Manual Absolute" || calDef.sType == "Manual Gauge")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// SetUpCal fills the existing calDef object in place. The message it returns in sMsg is
        /// not looked at.
        /// </summary>
        private void LoadCalDef(string sCalDefFileName) //Read the ini File
        {
            string sMsg="";
            SetUpCal setupCal = new SetUpCal();
            setupCal.ReadFile(sCalDefFileName, calDef, ref sMsg);
        } //End LoadIniFile

        /// <summary>
        /// Only the first 8 entries of testDef.sIpAdd are checked, using an exact string compare.
        /// For example, a match in entry 3 returns 3, and no match returns -1.
        /// </summary>
        private int FindDevNdx(TestDef testDef, string sIpAdd)
        {
            for (int i = 0; i < 8; i++)
            {
                fileSupport.Log("CAL", "IP Compare " + testDef.sIpAdd[i] + " " + sIpAdd);
                if (testDef.sIpAdd[i] == sIpAdd)
                {
                    return i;
                }
            }
            fileSupport.Log("CAL", "Did not file cal ip address in test def");
            return -1;
        }

        /// <summary>
        /// Manual calibrators have nothing to release. On the device path, only a loner connection
        /// is closed, and a Device passed in by the caller stays open.
        /// </summary>
        public void Close()
        {
            fileSupport.Log("CAL", "Closed");
            if (!IsMan())
            {
                if (calDef.sComm == "Serial")
                { 
                    if (bPortOpen)
                    {
                        fileSupport.Log("CAL", "Closing serial port");
                        sp.Close();
                        bPortOpen = false;
                    }
                }
                else if (calDef.sComm == "Network")
                {
                    if (ConnOpen)
                    {
                        fileSupport.Log("CAL", "Closed");
                        s.Close();
                        t.Close();
                        ConnOpen = false;
                    }
                }
                else  if (bLonerOpen)
                {
                    CloseDevice();
                }
            }
        }



        /// <summary>
        /// Same as SetZero for the SPC4000 gauge type. For the other automatic types it sends ZO
        /// and reads the reply without the sZcDwell wait.
        /// </summary>
        public void SetZeroNoDwell()
        {
            if (!IsMan())
            {
                if (calDef.sType == "Automatic Gauge (SPC4000)")
                {
                    // On the serial transport the delay argument is not used. There the Rcv that
                    // follows is what waits for the reply.
                    Snd("ZO", 500, true);
                    Rcv();
                    prog.Title("Zeroing calibrators");
                    prog.Delay(5000);

                    // Calibrator addresses 1 and 2 select channel A, and any other address selects
                    // channel B. These commands are sent without a prefix on the network path and
                    // are not followed by a Rcv. The serial path adds the prefix anyway.
                    if (Convert.ToInt16(calDef.sCalAdd) == 1 || Convert.ToInt16(calDef.sCalAdd) == 2)
                        Snd("CHAN A", 100, false);
                    else
                        Snd("CHAN B", 100, false);
                    Snd("MEASURE", 100, false);
                    // sZcDwell holds seconds. For example, "10" becomes a 10000 ms delay.
                    int nDwell = Convert.ToInt32(sZcDwell) * 1000;
                    prog.Delay(nDwell);
                }
                else
                {
                    Snd("ZO", 500, true);
                    Rcv();

                }
            }
        }

        /// <summary>
        /// The SPC4000 gauge type waits a fixed 5 s, selects the channel, starts MEASURE and then
        /// waits sZcDwell. The other automatic types wait only sZcDwell after ZO. SetPress and
        /// ReadBaro both call this before reading the offset, so its dwell adds to their run time.
        /// </summary>
        public void SetZero() //Zero the Calibrator
        {

            if (!IsMan())
            {

                if (calDef.sType == "Automatic Gauge (SPC4000)")
                {
                    Snd("ZO", 500, true);
                    Rcv();
                    prog.Title("Zeroing calibrators");
                    prog.Delay(5000);

                    if (Convert.ToInt16(calDef.sCalAdd) == 1 || Convert.ToInt16(calDef.sCalAdd) == 2)
                        Snd("CHAN A", 100, false);
                    else
                        Snd("CHAN B", 100, false);
                    Snd("MEASURE", 100, false);
                    int nDwell = Convert.ToInt32(sZcDwell) * 1000;
                    prog.Delay(nDwell);
                }
                else
                {
                    Snd("ZO", 500, true);
                    Rcv();
                    prog.Title("Zeroing calibrators");
                    int nDwell = Convert.ToInt32(sZcDwell)*1000;
                    prog.Delay(nDwell);
                }
            }
        }
        /// <summary>
        /// Polls STABLE? up to 240 times, sleeping 500 ms after each reply. It stops after 4 stable
        /// replies in a row, and any other reply resets the count to 0. For example, Y Y N Y Y Y Y
        /// stops on the seventh reply. Nothing is returned, and a timeout is only logged.
        /// </summary>
        public void WaitForStable()
        {
            if (!IsMan())
            {
                fileSupport.Log("CAL", "Waiting for Stable");
                prog.Title("Waiting for Stable");
                prog.Delay(5000);

                if (Convert.ToInt16(calDef.sCalAdd) == 1 || Convert.ToInt16(calDef.sCalAdd) == 2)
                    Snd("CHAN A", 100, false);
                else
                    Snd("CHAN B", 100, false);


                int nCheckStable = 0;
                int nStableTimout = 0;
                for (nStableTimout = 0; nStableTimout < 240; nStableTimout++)
                {
                    Snd("STABLE?", 100, false);
                    string[] sData = Rcv();
                    // A timed out read (null, or a null first line) counts as not stable.
                    string sStable = (sData == null || sData[0] == null) ? "" : sData[0];
                    fileSupport.Log("CAL", "Stable returned " + sStable);

                    // The match is a case-insensitive search for "Y" anywhere in the first line of
                    // the reply.
                    if (sStable.IndexOf("Y", StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        fileSupport.Log("CAL", "Cal is stable " + nCheckStable.ToString());
                        nCheckStable = nCheckStable + 1;
                        if (nCheckStable >= 4)
                        {
                            break;
                        }
                    }
                    else
                        nCheckStable = 0;
                    Thread.Sleep(500);
                }
                // A break leaves the counter below 240, so it equals 240 only when every poll has
                // run.
                if (nStableTimout == 240)
                {
                    fileSupport.Log("CAL", "Calibrator did not stabilize in 120 seconds");
                }
            }
        }
        /// <summary>
        /// True only for "Manual Absolute", and then when sMmp is 15 or less or when this is point
        /// 0. For example, sMmp 30 with p 2 gives false.
        /// </summary>
        private bool NeedBaro(int p)
        {
            fileSupport.Log("CAL", "Need Baro point " + p.ToString() + " " + calDef.sMmp + " " + calDef.sType);
            if (calDef.sType == "Manual Absolute")
            {
                if ((Convert.ToSingle(calDef.sMmp) <= 15.0) || ((Convert.ToSingle(calDef.sMmp) > 15.0) && (p == 0)))
                    return true;
                else
                    return false;

            }
            return false;
        }
        /// <summary>
        /// A zero target is returned unchanged. With an absolute calibrator, an absolute port uses
        /// |target|, a gauge port uses |offset + target| and any other port uses |offset +
        /// |target||. For example, offset 14.70 and target -5 give 9.70 for a gauge port and 19.70
        /// for a differential port. With a gauge calibrator, an absolute port is logged as an error
        /// and gives 0.
        /// </summary>
        private float AdjustTarget(CalPressPoint cpp, int p, bool bAbsCal)
        {
            float fTarget = Convert.ToSingle(cpp.point[p].TargetPress);
            if (fTarget != 0)
            {
                float fAdjust = cpp.point[p].fOffset;
                float fTgtAdj = 0;
                if (bAbsCal)
                {
                    if (cpp.point[p].bAbs == true)
                    {
                        fTgtAdj = Math.Abs(fTarget);
                        fileSupport.Log("CAL", "Abs cal Adj target pressure for abs port Adj Target Pressure " + fTgtAdj.ToString() + " Target pressure " + fTarget.ToString());
                    }
                    else if (cpp.point[p].bGauge)
                    {
                        fTgtAdj = Math.Abs(fAdjust + fTarget);
                        fileSupport.Log("CAL", "Abs cal Adj target pressure for gauge port Adj Target Pressure " + fTgtAdj.ToString() + " Offset " + fAdjust.ToString() + " Target pressure " + fTarget.ToString());
                    }
                    else
                    {
                        fTgtAdj = Math.Abs(fAdjust + Math.Abs(fTarget));
                        fileSupport.Log("CAL", "Abs cal Adj target pressure for diff port Adj Target Pressure " + fTgtAdj.ToString() + " Offset " + fAdjust.ToString() + " Target pressure " + fTarget.ToString());
                    }
                }
                else
                {
                    if (cpp.point[p].bAbs == true)
                    {
                        fileSupport.ErrorLog("CAL", "Cannot use a gauge calibrator for an absolute port ");
                    }
                    else
                    {
                        fTgtAdj = Math.Abs(fAdjust + Math.Abs(fTarget));
                        fileSupport.Log("CAL", "Gauge cal Adj target pressure for non abs port Adj Target Pressure " + fTgtAdj.ToString() + " Offset " + fAdjust.ToString() + " Target pressure " + fTarget.ToString());
                    }
                }
                return fTgtAdj;
            }
            else
                return fTarget;
        }

        /// <summary>
        /// Overwrites ActPress with the corrected reading as a string, and a zero target stores
        /// "0". With "Manual Absolute", a non-absolute port subtracts the baro value, so 29.70 -
        /// 14.70 gives 15.00, and an absolute port keeps the reading. With any other type, an
        /// absolute port gives 0 and a non-absolute port subtracts fBaroOrOffset.
        /// </summary>
        public void AdjustActual(CalPressPoint cpp, int p, float fActPress, float fBaroOrOffset)
        {
            float fTarg = 0;
            
            if (Convert.ToSingle(cpp.point[p].TargetPress) != 0)
            {
                if (calDef.sType == "Manual Absolute")
                {
                    if (cpp.point[p].bAbs == false)
                    {
                        fTarg = fActPress - fBaroOrOffset;
                        fileSupport.Log("CAL", "Non Abs port " + fTarg.ToString());
                    }
                    else
                    {
                        fTarg = fActPress;
                        fileSupport.Log("CAL", "Abs port " + fTarg.ToString());
                    }
                }
                else if (cpp.point[p].bAbs == true)
                {
                    fileSupport.ErrorLog("CAL", "Cannot use a gauge calibrator for an absolute port ");
                    fTarg = 0;
                }
                else
                {
                    fTarg = fActPress - fBaroOrOffset;
                }

            }
            else
                fTarg = 0;

            cpp.point[p].ActPress = fTarg.ToString();

            fileSupport.Log("CAL", "Pressure is " + cpp.point[p].ActPress);
        }

        /// <summary>
        /// Blocks the operator twice through pMain.WaitForNext: once for a baro or offset reading
        /// when one is needed, then for the applied pressure. The baro prompt follows the same sNpr
        /// threshold that SetPress uses for automatic calibrators.
        /// </summary>
        public void SetPressManCal(Main pMain, CalPressPoint cpp, int p, bool bCounts)
        {
  
            float fTgtAdj;
            fileSupport.Log("CAL", "Manual calibrator target pressure " + cpp.point[p].TargetPress.ToString());

            if (cpp.point[p].bAbs == false)  //Should be Gauge
            {
                fileSupport.Log("CAL", "Manual calibration port is not abs");
                if ((Convert.ToSingle(calDef.sNpr) <= 15.0) || ((Convert.ToSingle(calDef.sNpr) > 15.0) && (p == 0)))
                {
                    pMain.ShowManGetBaro();
                    pMain.WaitForNext();
                    cpp.point[p].fOffset = pMain.manGetBaro.GetPress();
                    fileSupport.Log("CAL", "Manual baro or offset is " + cpp.point[p].fOffset.ToString());
                }
                else
                {
                    // This copies point 0's offset, so point 0 must already have been set.
                    cpp.point[p].fOffset = cpp.point[0].fOffset; //for point that is not the first, uses the first point's baro
                }
                fileSupport.Log("CAL", "Manual offset pressure of " + cpp.point[p].fOffset.ToString());
            }
            else //IF cal is absolute
            {
                cpp.point[p].fOffset = 0; //No offset needed for absolute port in manual calibration, set offset to zero.
                fileSupport.Log("CAL", "Manual calibration, abs sensor not getting offset, baro offset is " + cpp.point[p].fOffset.ToString());
            }

            // Only "Manual Absolute" counts as an absolute calibrator for the target adjustment.
            fTgtAdj = AdjustTarget(cpp, p, calDef.sType == "Manual Absolute");

            pMain.ShowManGetPress();
            string sUnit;
            if (bCounts)
                sUnit = "Counts";
            else
                sUnit = "PSI";

            // The point number is shown one-based. The device, module and port shown are from the
            // point's first channel.
            pMain.manGetPress.SetControls(p+1, fTgtAdj, cpp.point[p].channel[0].DeviceNum, cpp.point[p].channel[0].ModuleSn, cpp.point[p].channel[0].PortNum, sUnit);

            fileSupport.Log("CAL", "Manual calibrator, waiting for next button");
            pMain.WaitForNext();
            fileSupport.Log("CAL", "Manual calibrator, got next button");
            // ActPress holds the raw manual reading only until AdjustActual replaces it with the
            // corrected value below.
            cpp.point[p].ActPress = pMain.manGetPress.GetPress().ToString();
            fileSupport.Log("CAL", "Manual press of " + cpp.point[p].ActPress ); 
            
            AdjustActual(cpp, p, Convert.ToSingle(cpp.point[p].ActPress), cpp.point[p].fOffset);
            fileSupport.Log("CAL", "Manual actual pressure is " + cpp.point[p].ActPress);
        }
        /// <summary>
        /// Automatic calibrators first get a baro or zero offset for the point, then receive a GN
        /// or GP command for the adjusted target and wait. The wait is either a fixed dwell or, for
        /// the SPC4000 gauge with a zero dwell, WaitForStable. A zero target re-zeroes the
        /// calibrator instead. Types outside the four listed keep whatever fOffset the point
        /// already has.
        /// </summary>
        public void SetPress(CalPressPoint cpp, int p)
        {
            float fZeroOffsetTotal = 0;
            float fActPress = 0;
            fileSupport.Log("CAL", "Target pressure " + cpp.point[p].TargetPress.ToString());

            fileSupport.Log("CAL", "Cal type is " + calDef.sType);
            if (calDef.sType == "Automatic Absolute (SPC3000)" ||
                calDef.sType == "Automatic Gauge / Differential (SPC3000)" ||
                calDef.sType  =="Automatic Gauge (SPC4000)" ||
                calDef.sType == "Automatic Absolute (SPC4000)")
            {
                // SPC3000 and absolute SPC4000 calibrators with full scale 15 or below re-measure
                // the offset at every point. The gauge SPC4000, and full scale above 15, measure
                // it only at point 0; later points copy point 0's offset, so point 0 must run
                // first.
                if ((Convert.ToSingle(calDef.sNpr) <= 15.0 && calDef.sType !="Automatic Gauge (SPC4000)" ) ||
                    (Convert.ToSingle(calDef.sNpr) > 15.0 && p == 0) ||
                    (calDef.sType=="Automatic Gauge (SPC4000)" && p==0))
                {
                    fileSupport.Log("CAL", "Getting baro or offset for cal type " + calDef.sType);
                    // The calibrator is zeroed first, including its dwell, so the five RP reads
                    // below measure the offset after the zero.
                    SetZero();
                    fZeroOffsetTotal = 0;
                    fActPress = 0;
                    int nGood = 0;
                    // The offset is the mean of 5 reads. Example: reads 14.69, 14.70, 14.71,
                    // 14.70, 14.70 give 14.70. A reply that cannot be parsed is left out of the
                    // mean.
                    for (int i = 0; i < 5; i++)
                    {
                        // The network path waits 200 ms after each RP, and the other transports
                        // pass 500 ms.
                        if (calDef.sComm == "Network")
                        {
                            Snd("RP", 200, true);
                        }
                        else
                        {
                            Snd("RP", 500, true);
                        }
                        string[] data = Rcv();
                        fActPress = ExtractPress(data);
                        if (!float.IsNaN(fActPress))
                        {
                            fZeroOffsetTotal = fZeroOffsetTotal + fActPress;
                            nGood++;
                        }
                        fileSupport.Log("CAL", "Zero offset pressure is " + fActPress.ToString("F3"));
                        prog.Title("Zero offset # " + (i + 1).ToString() + " pressure is " + fActPress.ToString("F3"));

                    }
                    cpp.point[p].fOffset = fZeroOffsetTotal / nGood;
                }
                else
                {
                    cpp.point[p].fOffset = cpp.point[0].fOffset;
                    fileSupport.Log("CAL", "Non zero point  Offset " + cpp.point[p].fOffset.ToString());
                }
                fileSupport.Log("CAL", "Using offset pressure of " + cpp.point[p].fOffset.ToString());

            }
            else
            {
                fileSupport.Log("CAL", "Not updating offset, Using offset pressure of " + cpp.point[p].fOffset.ToString());
            }

            if (Convert.ToSingle(cpp.point[p].TargetPress) != 0)
            {
                float fTgtAdj = AdjustTarget(cpp, p, calDef.sType == "Automatic Absolute (SPC3000)" || calDef.sType == "Automatic Absolute (SPC4000)");


                string sFormat;
                // Targets below 100 are sent with three decimals and larger ones with two. For
                // example, 14.7 is sent as "14.700" and 150 as "150.00".
                if (fTgtAdj < 100)
                    sFormat = "F3";
                else
                    sFormat = "F2";

                // bPos false sends GN and true sends GP. The sign of the value itself comes from
                // AdjustTarget, which always returns a non-negative number.
                if (cpp.bPos == false)
                {
                    Snd("GN " + fTgtAdj.ToString(sFormat), 1000, true);
                    Rcv();
                }
                else
                {
                    Snd("GP " + fTgtAdj.ToString(sFormat), 1000, true);
                    Rcv();
                }
                prog.Title("Waiting for pressure " + fTgtAdj.ToString("F3") + " (" + cpp.point[p].TargetPress + ")");
                // sDwellTime holds seconds. A value of 0 on the SPC4000 gauge type switches from a
                // fixed delay to polling for stability.
                int nDwell = Convert.ToInt32(calDef.sDwellTime) * 1000;
                if (nDwell == 0 && calDef.sType == "Automatic Gauge (SPC4000)")
                {
                    WaitForStable();
                }
                else
                {
                    prog.Delay(nDwell);
                }
            }
            else
            {
                // For a zero target the calibrator is re-zeroed instead of being given a pressure.
                SetZero();
            }
        }



        /// <summary>
        /// Takes 30 RP readings and fills only the first 30 slots of the array. Each reading has
        /// the point's offset removed by the same port rules as AdjustTarget. For example, a
        /// reading of 29.70 with offset 14.70 gives 15.00 on a non-absolute port. A zero target
        /// records 0 without sending RP. Avg then stores the mean in ActPress and sets bStabErr.
        /// </summary>
        public void GetPress(CalPressPoint cpp, int p)
        {
            float[] fPress = new float[60];
            fileSupport.Log("CAL", "Getting pressure " + cpp.point[p].TargetPress.ToString());
            int nSampLen = 30;
            for (int i = 0; i < nSampLen; i++)
            {
                if (Convert.ToSingle(cpp.point[p].TargetPress) != 0)
                {
                    if (calDef.sComm == "Network")
                    {
                        Snd("RP", 200, true);
                    }
                    else
                    {
                        Snd("RP", 500, true);
                    }
                    string[] data = Rcv();
                    // An unparsable reply gives NaN, which stays NaN after the offset is
                    // subtracted and is then left out by Avg.
                    fPress[i] = ExtractPress(data);
                    if (calDef.sType == "Automatic Absolute (SPC3000)" || calDef.sType == "Automatic Absolute (SPC4000)")
                    {
                        if (cpp.point[p].bAbs == true)
                        {
                            if (cpp.point[p].bGauge == true)
                            {
                                fPress[i] = fPress[i] - cpp.point[p].fOffset;
                                fileSupport.Log("CAL", "Gauge port " + fPress[i].ToString());
                            }
                            else
                            {
                                fPress[i] = fPress[i];
                                fileSupport.Log("CAL", "Abs port " + fPress[i].ToString());
                            }
                        }
                        else
                        {
                            fPress[i] = fPress[i]- cpp.point[p].fOffset;
                            fileSupport.Log("CAL", "Non Abs port " + fPress[i].ToString());
                        }
                    }
                    else
                    {
                        if (cpp.point[p].bAbs == true)
                        {
                            fileSupport.ErrorLog("CAL", "Cannot use a gauge calibrator for an absolute port ");
                            fPress[i] = 0;
                        }
                        else
                        {
                            fPress[i] = fPress[i]  - cpp.point[p].fOffset;
                            fileSupport.Log("CAL", "Non Abs port RP Gauge cal command Corrected press " + fPress[i].ToString() + " Offset " + cpp.point[p].fOffset.ToString());
                        }
                    }
                }
                else
                    fPress[i] = 0;
                fileSupport.Log("CAL", "Sample pressure is " + fPress[i].ToString() + " S " + i.ToString() + " P " + p.ToString());
                prog.Title("Cal sample # " + (i + 1).ToString() + " pressure is " + fPress[i].ToString("N3"));
            }
            cpp.point[p].ActPress = Avg(Convert.ToSingle(cpp.point[p].TargetPress),  fPress, nSampLen, ref cpp.point[p].bStabErr).ToString();
            fileSupport.Log("CAL", "GetPress Avg pressure is " + cpp.point[p].ActPress);
        }

        /// <summary>
        /// Returns the first space-separated token of the first line as a float. It returns NaN,
        /// and logs the error, when the reply is null or empty, or when the token is not a number.
        /// </summary>
        private float ExtractPress(string[] DataLines)
        {
            string[] words;
            char[] delimiterChars = { ' ' };
            try
            {
                // The first number before a space is taken. For example, "14.700 PSI" gives 14.7.
                // A null array, a null first line or an empty line all throw here and reach the
                // catch.
                words = DataLines[0].Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
                float fPress = Convert.ToSingle(words[0]);
                return (fPress);
            }
            catch
            {
                fileSupport.ErrorLog("CAL", "No pressure in the calibrator's reply");
                return float.NaN;
            }
        }

        /// <summary>
        /// The limits are the mean plus or minus (full scale × stab% / 100). Example: 100 × 0.05 /
        /// 100 = 0.05, so a mean of 50 gives 49.95 to 50.05. Samples outside the limits are only
        /// logged and set bError. Samples that could not be read (NaN) are left out of the mean.
        /// </summary>
        private float Avg(float fTgtPress, float[] fSamples,int nSampLen, ref bool bError)
        {
            float fAvg = 0;
            int nGood = 0;
            bError = false;
            for (int i = 0; i < nSampLen; i++)
            {
                if (!float.IsNaN(fSamples[i]))
                {
                    fAvg = fAvg + fSamples[i];
                    nGood++;
                }
            }
            // Only non-NaN samples are summed and counted, so the mean is over the readings that
            // parsed.
            fAvg = fAvg / nGood;
            float fStbl = Convert.ToSingle(calDef.sNpr) * Convert.ToSingle(calDef.sStab) / 100;
            float fHiLimit = fAvg + Math.Abs(fStbl);
            float fLoLimit = fAvg - Math.Abs(fStbl);
            // NaN samples fail both comparisons, so they are never reported as outside the limits.
            for (int i = 0; i < nSampLen; i++)
            {
                if (fSamples[i] > fHiLimit)
                {
                    bError = true;
                    fileSupport.ErrorLog("CAL", "Sample above limit  Sample " + i.ToString() + " Data " + fSamples[i].ToString()  + " Hi Limit " + fHiLimit.ToString() + " Target " + fTgtPress.ToString() + " Avg Press " + fAvg.ToString() + " StabPress " + fStbl.ToString());
                }
                if (fSamples[i] < fLoLimit)
                {
                    bError = true;
                    fileSupport.ErrorLog("CAL", "Sample below limit  Sample " + i.ToString() + " Data " + fSamples[i].ToString() + " Lo Limit " + fLoLimit.ToString() + " Target " + fTgtPress.ToString() + " Avg Press " + fAvg.ToString() + " StabPress " + fStbl.ToString());
                }
            }
            return fAvg;
        }

        /// <summary>
        /// Runs a full SetZero, including its dwell, then takes a single RP reading. The result can
        /// be NaN if the reply does not parse. "Manual Absolute" returns 0 without sending
        /// anything.
        /// </summary>
        public float ReadBaro()
        {
            float fBaro;
            if (calDef.sType == "Manual Absolute")
            {
                fileSupport.Log("CAL", "ERROR Should not have called manual baro pressure");
                fBaro = 0;
            }
            else
            {
                SetZero();
                Snd("RP", 500, true);
                string[] data = Rcv();
                fBaro = ExtractPress(data);
            }
            return fBaro;
        }

        /// <summary>
        /// On the device path the command is always wrapped as "CALCMD " + sCalNum + command,
        /// whatever bPrefix says; for example, sCalNum "2" and "ZO" give "CALCMD 2ZO". The network
        /// path adds the prefix only when bPrefix is set. The serial path always adds it and does
        /// not use delay. Only the serial path can return false.
        /// </summary>
        public bool Snd(string SndStr, int delay, bool bPrefix)
        {
            String sSend;

            if (calDef.sComm == "Device") // Send the setup command to all the modules
            {
                sSend = "CALCMD " + sCalNum + SndStr;
                fileSupport.Log("CAL", "Sending to device " + sSend);
                if (!bLonerOpen)
                {
                    dev.Snd(sSend, delay);
                }
                else
                {
                    SndDev(sSend, delay);
                }
                return (true);
            }
            if (calDef.sComm == "Network")
            {
                if (bPrefix)
                {
                    sSend = sCalNum + SndStr;
                }
                else
                {
                    sSend = SndStr;
                }
                // Clear connection
                fileSupport.Log("CAL", "Clearing rcv data pre send " + sSend);
                // Bytes still waiting on the stream are read and dropped, so the next Rcv sees
                // only the reply to this command.
                while (s.DataAvailable)
                {
                    int nChar = s.ReadByte();
                    fileSupport.Log("CAL", "Found char " + nChar.ToString());

                }

                fileSupport.Log("CAL", "Send " + sSend);
                // The network path appends "\r" by hand, matching the serial NewLine.
                Byte[] data = System.Text.Encoding.ASCII.GetBytes(sSend + "\r");

                try
                {
                    if (s != null)
                    {
                        s.Write(data, 0, data.Length);
                        if (delay != 0)
                            Thread.Sleep(delay);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("CAL ERROR sending " + SndStr + " Ex " + e.ToString());
                    fileSupport.Log("CAL", "ERROR sending " + SndStr + " Ex " + e.ToString());
                }


                return (true);
            }
            //Else IS a SERIAL PORT
            try
            {
                sSend = sCalNum + SndStr;
                fileSupport.Log("CAL", "Sending to serial port " + sSend);
                sp.WriteLine(sSend);

                return (true);
            }
            catch (Exception e) //IO pot does not exist
            {
                fileSupport.ErrorLog("CAL", "Sending to serial port  Ex " + e.ToString());
                return false;
            }
        }
        /// <summary>
        /// Asks for a fixed number of lines, capped at 100. The device path hands the count to
        /// dev.Rcv or RcvDev. The serial branch calls ReadLine once per line, with each line ending
        /// at the "\r" set in Open. Any exception drops the lines read so far and returns null.
        /// </summary>
        private string[] Rcv(int nNumLines)
        {
                string[] sLine = new string[100];
                if (nNumLines > 100)
                {
                    nNumLines = 100;
                    fileSupport.ErrorLog("CAL","Cannot read more than 100 lines");
                }
                if (calDef.sComm == "Device")
                {
                    try
                    {
                        if (!bLonerOpen)
                        {
                            sLine = dev.Rcv(nNumLines);
                        }
                        else
                        {
                            sLine = RcvDev(nNumLines);
                        }
                        return (sLine);
                    }
                    catch (Exception e) //IO pot does not exist
                    {
                        fileSupport.ErrorLog("CAL", "On receive  Ex " + e.ToString());
                        return null;
                    }
                }
                try
                {
                    for (int i=0; i<nNumLines; i++)
                    {
                        sLine[i] = sp.ReadLine();
                    }

                    return (sLine);
                }
                catch (Exception e) //IO pot does not exist
                {
                    fileSupport.ErrorLog("CAL", "Reading from serial port  Ex " + e.ToString());
                    return null;
                }

        }
        /// <summary>
        /// Every transport splits the reply on CR, LF, '&gt;' and ';', drops empty pieces and packs
        /// the rest from index 0, leaving later slots null. For example, "14.700\r&gt;" gives
        /// "14.700" followed by nulls. A network timeout returns the all-null array. A serial
        /// timeout returns null. Callers therefore check both cases.
        /// </summary>
        public string[] Rcv()
        {
            string sLine = string.Empty;
            string[] sLines = new string[600];
            string[] sSplits = new string[600];
            int nLines = 0;
            if (calDef.sComm == "Device")
            {
                try
                {
                    if (!bLonerOpen)
                    {
                        sLines = dev.Rcv();
                    }
                    else
                    {
                         sLines = RcvDev();
                    }
                    return (sLines);
                }
                catch (Exception e) //IO pot does not exist
                {
                    fileSupport.ErrorLog("CAL", "On receive  Ex " + e.ToString());
                    return null;
                }
            }
            else
            {
                if (calDef.sComm == "Network")
                {
                    byte[] bytes = new Byte[4000];
                    try
                    {
                        // A single Read with a 4 s timeout returns whatever has arrived, which can
                        // be only part of a reply. Anything left over is picked up by the next
                        // call or dropped by Snd before the next send.
                        s.ReadTimeout = 4000;
                        Int32 i = s.Read(bytes, 0, 4000);

                        sLine = System.Text.Encoding.ASCII.GetString(bytes, 0, i);
                        sSplits = sLine.Split('\r', '\n', '>',';');

                        nLines = 0;
                        for (int j = 0; j < sSplits.Length; j++)
                        {
                            if (sSplits[j].Length == 0)
                            {
                                continue;
                            }
                            else
                            {
                                sLines[nLines] = sSplits[j];
                                fileSupport.Log("CAL", "Rcv " + sLines[nLines]);
                                nLines++;
                            }

                        }
                    }
                    catch (Exception e) //  IO time out
                    {
                        fileSupport.ErrorLog("CAL", "Rcv timeout  Ex " + e.ToString());
                    }
                    return (sLines);
                }
                else
                {

                    try
                    {
                        sp.ReadTimeout = 2000;
                        // ReadTo waits up to 2 s for the '>' prompt and returns the text before it
                        // without the '>' itself.
                        sLine = sp.ReadTo(">");
                        fileSupport.Log("CAL", "Read Str " + sLine);
                        sSplits = sLine.Split('\r','\n','>',';');

                        nLines = 0;
                        for (int i = 0; i < sSplits.Length; i++)
                        {
                            if (sSplits[i].Length == 0)
                            {
                                continue;
                            }
                            else
                            {
                                sLines[nLines] = sSplits[i];
                                fileSupport.Log("CAL", "Rcv " + sSplits[i]);
                                nLines++;
                            }

                        }
                        return sLines;
                    }
                    catch (Exception e) //IO pot does not exist
                    {
                        fileSupport.ErrorLog("CAL", "On serial receive  Ex " + e.ToString());
                        return null;
                    }
                }
            }
        }
        /// <summary>
        /// Writes to the loner telnet connection with "\r" appended. Unlike the network branch of
        /// Snd, it adds no prefix and does not drop pending input first.
        /// </summary>
        private void SndDev(string SndStr, int delay)
        {
            fileSupport.Log("DEV", "Send " + SndStr);
            Byte[] data = System.Text.Encoding.ASCII.GetBytes(SndStr + "\r");
            try
            {
                if (s != null)
                {
                    s.Write(data, 0, data.Length);
                    if (delay != 0)
                        Thread.Sleep(delay);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("DEV ERROR sending " + SndStr + " Ex " + e.ToString());
                fileSupport.Log("DEV", "ERROR sending " + SndStr + " Ex " + e.ToString());
            }
        }
        /// <summary>
        /// Makes one read of up to 40000 bytes with a 2 s timeout and splits it the same way as
        /// Rcv. A timeout is logged and returns an array of nulls.
        /// </summary>
        private string[] RcvDev()
        {
            string sRcv;
            string[] sLines = new string[10000];
            string[] sSplits = new string[10000];
            int nLines = 0;

            sRcv = string.Empty;
            byte[] bytes = new Byte[40000];
            try
            {
                s.ReadTimeout = 2000;
                Int32 i = s.Read(bytes, 0, 40000);

                sRcv = System.Text.Encoding.ASCII.GetString(bytes, 0, i);
                sSplits = sRcv.Split('\r', '\n', '>', ';');

                nLines = 0;
                for (int j = 0; j < sSplits.Length; j++)
                {
                    if (sSplits[j].Length == 0)
                    {
                        continue;
                    }
                    else
                    {
                        sLines[nLines] = sSplits[j];
                        fileSupport.Log("DEV", "Rcv " + sLines[nLines]);
                        nLines++;
                    }

                }

            }
            catch (Exception e) //  IO time out
            {
                fileSupport.ErrorLog("DEV", "Rcv timeout  Ex " + e.ToString());
            }
            return (sLines);
        }

        /// <summary>
        /// Keeps reading until it has at least nLines pieces. One read can go past nLines, and more
        /// than 600 pieces would overflow the array. A timeout or a closed connection returns the
        /// lines gathered so far.
        /// </summary>
        private string[] RcvDev(int nLines)
        {
            string sRcv;
            string[] sLine = new string[600];
            string[] sSplits = new string[600];
            int nLine = 0;

            sRcv = string.Empty;
            // A request for more than 600 lines returns null without reading anything.
            if (nLines > 600)
            {
                fileSupport.ErrorLog("DEV", "Number of lines excedded 600");
                return (null);
            }
            byte[] bytes = new Byte[4096];
            try
            {
                // The line count is checked only between reads. For example, asking for 2 lines
                // when a read gives 3 pieces returns all 3.
                while (nLine < nLines)
                {
                    s.ReadTimeout = 2000;
                    Int32 i = s.Read(bytes, 0, 4096);
                    // A closed connection reads 0 bytes and sends no more lines
                    if (i == 0) break;

                    sSplits = System.Text.Encoding.ASCII.GetString(bytes, 0, i).Split('\r', '\n', '>', ';');
                    for (int k = 0; k < sSplits.Length; k++)
                    {
                        if (sSplits[k].Length == 0)
                        {
                            continue;
                        }
                        else
                        {
                            sLine[nLine] = sSplits[k];
                            fileSupport.Log("DEV", "Rcv " + sSplits[k]);
                            nLine++;
                        }
                    }
                }

            }
            catch (Exception e) //  IO time out
            {
                fileSupport.ErrorLog("DEV", "Rcv timeout  Ex " + e.ToString());
            }
            return (sLine);
        }

    }
}
