/*
 * Writes timestamped, comma-separated log lines to files under one shared base directory, echoes
 * some of them to the console, and dumps a nested control structure to a text file. SetBaseDir
 * should run first: the directory is static, so one call sets it for every instance, and until
 * then the null base concatenates as empty and paths resolve against the working directory. Log,
 * ErrorLogInit and ErrorLog catch write failures and report them only to the console, while
 * DebugLog, CrashLog and WriteStepGen let exceptions reach the caller. ErrorLog also copies each
 * error into the main log.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.Timers;

namespace CybeZo
{
    public class FileSupport
    {
        /// <summary>
        /// Default file names, relative to sBaseDir; the setters below replace the main and error
        /// names, while the debug name has no setter and stays fixed.
        /// </summary>
        string fileName = "PressCalGen.log";
        string fileErrorName = "ErrorGen.log";
        string fileDebugLogName = "Debug.log";

        /// <summary>
        /// Error counter: ErrorLogInit resets it to 1 and ErrorLog adds one per call; it belongs to
        /// each instance, unlike the base directory.
        /// </summary>
        private int nErrCnt;
        /// <summary>
        /// Static, so shared by every instance; it holds the directory plus a trailing backslash
        /// once SetBaseDir has run, and is null before that.
        /// </summary>
        private static string sBaseDir;

        public void SetErrorFileName(string fn)
        {
            fileErrorName = fn;
        }

        public void SetLogFileName(string fn)
        {
            fileName = fn;
        }

//************************************************************************
//     SetBaseDir
//************************************************************************

        public void SetBaseDir(string sbd) 
        {
            // The separator is appended here so every path below is a plain concatenation of
            // sBaseDir and a file name; pass the directory without a trailing backslash.
            sBaseDir = sbd + "\\";
        }

//************************************************************************
//     Log
//************************************************************************

        public void Log(string sDevice, string sLogMsg) 
        {

            try
            {
                // Each record is date, time of day, device and message joined by commas and ended
                // with CRLF; AppendAllText opens, writes and closes the file on every call,
                // creating it if absent.
                System.IO.File.AppendAllText(sBaseDir + fileName, DateTime.Now.ToShortDateString() + "," + DateTime.Now.TimeOfDay.ToString() + "," + sDevice + "," + sLogMsg + "\r\n");
                Console.WriteLine("File " + fileName + " " + DateTime.Now.ToShortDateString() + "," + DateTime.Now.TimeOfDay.ToString() + "," + sDevice + "," + sLogMsg);
            }
            catch
            {
                // Any failure, such as a locked file or a missing directory, is swallowed after
                // this message, so a logging failure does not reach the caller.
                Console.WriteLine("Error writing to log file");
            }
        }

//************************************************************************
//     DebugLog
//************************************************************************

        public void DebugLog(string sDevice, string sLogMsg)
        {
            // Same record format as Log, but with no console echo and no catch, so an IO failure
            // propagates to the caller.
            System.IO.File.AppendAllText(sBaseDir + fileDebugLogName, DateTime.Now.ToShortDateString() + "," + DateTime.Now.TimeOfDay.ToString() + "," + sDevice + "," + sLogMsg + "\r\n");
        }

//************************************************************************
//     CrashLog
//************************************************************************

        public void CrashLog(string sDevice, string sLogMsg)
        {
            // Each call names its own file from the device and the current second, e.g. device P1
            // at 14:03:07 gives P1_crash_<yyMMdd>_140307.log; calls within the same second append
            // to one file.
            string sD = DateTime.Now.ToString("yyMMdd");
            string sT = DateTime.Now.ToString("HHmmss");
            System.IO.File.AppendAllText(sBaseDir + sDevice + "_crash_" + sD + "_" + sT + ".log", DateTime.Now.ToShortDateString() + ","
                                                                                             + DateTime.Now.TimeOfDay.ToString() + "," + sDevice + "," + sLogMsg + "\r\n");
        }

//************************************************************************
//     DeleteLogFile
//************************************************************************

        public void DeleteLogFile()
        {
            try
            {
                // File.Delete does not throw for an absent file; any exception it does throw is
                // caught and reported to the console.
                File.Delete(sBaseDir + fileName);
            }
            catch
            {
                Console.WriteLine("No log file existed");
            }
        }

//************************************************************************
//     ErrorLogInit
//************************************************************************

        public void ErrorLogInit(string sDevice, string sLogMsg) 
        {
            // Starts the count at 1 for this first error; unlike ErrorLog it writes only to the
            // error file, not to the main log.
            nErrCnt = 1;

            try
            {
                System.IO.File.AppendAllText(sBaseDir + fileErrorName, DateTime.Now.ToShortDateString() + "," + DateTime.Now.TimeOfDay.ToString() + ",ERROR," + sDevice + "," + sLogMsg + "\r\n");
                Console.WriteLine(DateTime.Now.ToShortDateString() + "," + DateTime.Now.TimeOfDay.ToString() + ",ERROR," + sDevice + "," + sLogMsg);
            }
            catch
            {
                Console.WriteLine("Error writing to error log file");
            }

        }

//************************************************************************
//     ErrorLog
//************************************************************************

        public void ErrorLog(string sDevice, string sLogMsg) 
        {
            // Counts on from whatever ErrorLogInit set; calling ErrorLog first starts from the
            // default 0, giving 1.
            nErrCnt++;

            try
            {
                // The record goes to both the error file and the main log, with an ERROR field
                // between time and device; if the first append throws, the second append and the
                // console line are skipped.
                System.IO.File.AppendAllText(sBaseDir + fileErrorName, DateTime.Now.ToShortDateString() + "," + DateTime.Now.TimeOfDay.ToString() + ",ERROR," + sDevice + "," + sLogMsg + "\r\n");
                System.IO.File.AppendAllText(sBaseDir + fileName, DateTime.Now.ToShortDateString() + "," + DateTime.Now.TimeOfDay.ToString() + ",ERROR," + sDevice + "," + sLogMsg + "\r\n");
                Console.WriteLine(DateTime.Now.ToShortDateString() + "," + DateTime.Now.TimeOfDay.ToString() + ",ERROR," + sDevice + "," + sLogMsg);
            }
            catch
            {
                Console.WriteLine("Error writing to error log file");
            }
        }

//************************************************************************
//     WriteStepGen
//************************************************************************

        public void WriteStepGen(Control control, string sType) 
        {
            // File.Create truncates an existing file, so each call replaces StepGen<sType>.log
            // instead of appending.
            Stream s = File.Create(sBaseDir + "StepGen" + sType + ".log");
            StreamWriter sw = new StreamWriter(s);
            sw.WriteLine("CONTROLSTART:");
            sw.WriteLine("Type " + control.sType + " FieldCal " + control.bFieldCal.ToString());
            sw.WriteLine("NumTempPts " + control.nNumTempPts.ToString());

            // The loops use the stored counts (nNumTempPts, nNumRangesNeg, nNumPts, nNumChan), not
            // array lengths, so each array must hold at least that many entries or an
            // IndexOutOfRangeException is thrown.
            for (int i = 0; i < control.nNumTempPts; i++)
            {
                sw.WriteLine(" " + i.ToString() + " TargetTemp   " + control.tempPoint[i].fTargetTemp.ToString());
                sw.WriteLine(" " + i.ToString() + " NumNegRanges " + control.tempPoint[i].nNumRangesNeg.ToString());

                // Negative ranges come from cppn; the positive block below repeats the same layout
                // from cppp, with one more leading space per nesting level (temperature, range,
                // point, channel).
                for (int j = 0; j < control.tempPoint[i].nNumRangesNeg; j++)
                {
                    sw.WriteLine("  " + j.ToString() + " NegCalDefFile " + control.tempPoint[i].cppn[j].CalDefFileName + " Pos " +
                                 control.tempPoint[i].cppn[j].bPos.ToString() + " MMP " + control.tempPoint[i].cppn[j].Mmp + " NPR " + control.tempPoint[i].cppn[j].Npr +
                                 " CalAdd " + control.tempPoint[i].cppn[j].nCalAdd.ToString());

                    sw.WriteLine("  " + j.ToString() + " NumPoints " + control.tempPoint[i].cppn[j].nNumPts.ToString());
                    for (int k=0; k<control.tempPoint[i].cppn[j].nNumPts; k++)
                    {
                        sw.WriteLine("   " + k.ToString() + " TargetPress " + control.tempPoint[i].cppn[j].point[k].TargetPress +
                                     " Abs " + control.tempPoint[i].cppn[j].point[k].bAbs + " Gauge " + control.tempPoint[i].cppn[j].point[k].bGauge);

                        sw.WriteLine("   " + k.ToString() + " NumChan " + control.tempPoint[i].cppn[j].point[k].nNumChan.ToString());            
                        for (int l=0; l<control.tempPoint[i].cppn[j].point[k].nNumChan; l++)
                        {
                            sw.WriteLine("    " + l.ToString() + " Device " + control.tempPoint[i].cppn[j].point[k].channel[l].DeviceNum.ToString() +
                                         " Module " + control.tempPoint[i].cppn[j].point[k].channel[l].ModuleNum.ToString() + " Port " +
                                         control.tempPoint[i].cppn[j].point[k].channel[l].PortNum.ToString());

                        }
                    }
                }

                sw.WriteLine(" " + i.ToString() + " NumPosRanges " + control.tempPoint[i].nNumRangesPos.ToString());

                for (int j = 0; j < control.tempPoint[i].nNumRangesPos; j++)
                {
                    sw.WriteLine("  " + j.ToString() + " PosCalDefFile " + control.tempPoint[i].cppp[j].CalDefFileName + " Pos " +
                                 control.tempPoint[i].cppp[j].bPos + " MMP " + control.tempPoint[i].cppp[j].Mmp + " NPR " + control.tempPoint[i].cppp[j].Npr +
                                 " CalAdd " + control.tempPoint[i].cppp[j].nCalAdd.ToString());

                    sw.WriteLine("  " + j.ToString() + " NumPoints " + control.tempPoint[i].cppp[j].nNumPts.ToString());
                    for (int k=0; k<control.tempPoint[i].cppp[j].nNumPts; k++)
                    {
                        sw.WriteLine("   " + k.ToString() + " TargetPress " + control.tempPoint[i].cppp[j].point[k].TargetPress +
                                     " Abs " + control.tempPoint[i].cppp[j].point[k].bAbs + " Gauge " + control.tempPoint[i].cppp[j].point[k].bGauge);

                        sw.WriteLine("   " + k.ToString() + " NumChan " + control.tempPoint[i].cppp[j].point[k].nNumChan.ToString());            
                        for (int l=0; l<control.tempPoint[i].cppp[j].point[k].nNumChan; l++)
                        {
                            sw.WriteLine("    " + l.ToString() + " Device " + control.tempPoint[i].cppp[j].point[k].channel[l].DeviceNum.ToString() +
                                         " Module " + control.tempPoint[i].cppp[j].point[k].channel[l].ModuleNum.ToString() + " Port " +
                                         control.tempPoint[i].cppp[j].point[k].channel[l].PortNum.ToString());

                        }
                    }
                }
            }

            // The writer is closed before the stream so its buffered text is flushed into the
            // file.
            sw.WriteLine("CONTROLEND:");
	        sw.Close();
            s.Close();
        }



    }
}
