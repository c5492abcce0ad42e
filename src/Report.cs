/*
 * Turns calibration pressure-point data into report files and then into CSV summaries. Run and
 * RunV2 each write one .dat file per curve, naming it from the curve's polarity and the report
 * kind (Ar or Val), with one header line per pressure point followed by one line per channel
 * reading. MakeGroupReport reads the RunV2 files back into a GroupReport of parallel arrays,
 * adding delta, percent error and a pass flag for each reading. MakeGroupCsvFile writes every
 * reading ranked by error, and MakeModuleCsvFile writes one CSV per module ordered by channel and
 * applied pressure. Both CSV writers take the GroupReport from MakeGroupReport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace CybeZo
{

    /// <summary>
    /// Holds no state: each method works only on its arguments, so several calls can share one
    /// instance.
    /// </summary>
    public class Report
    {
        /// <summary>
        /// Writes one file per curve in cpp[0..cppLen) and launches the external analysis program
        /// after each one. modSn is indexed as [DeviceNum, ModuleNum] to find the serial string for
        /// each channel.
        /// </summary>
        public void Run(CalPressPoint[] cpp, int cppLen, string[,] modSn, bool bAr, string sDir)
        {
            Int32 d;
            string e;
            // d is zero-based, but the file number is d + 1, so the first curve writes Ar1P.dat or
            // Ar1N.dat.
            for (d = 0; d < cppLen; d++)
            {
                if (cpp[d].bPos)
                {
                    e = "P";
                }
                else
                {
                    e = "N";
                }
                String g;
                // bAr picks the Ar prefix, otherwise Val, so for example curve index 2 with bPos
                // false and bAr false gives sDir\Val3N.dat.
                if (bAr)
                {
                    g = sDir + "\\Ar" + (d + 1).ToString() + e + ".dat";
                }
                else
                {
                    g = sDir + "\\Val" + (d + 1).ToString() + e + ".dat";
                }
                // The old file is deleted first so that OpenWrite starts from an empty file;
                // OpenWrite alone overwrites in place and would leave the tail of a longer old
                // file behind.
                try
                {
                    File.Delete(g);
                }
                catch
                {
                    Console.WriteLine(g + " did not exist");
                }
                // Each curve overwrites the same per-user registry value, so after the loop it
                // holds the path of the last file written. A failure here is only logged and the
                // report is still written.
                try 
                {
                    Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\CybeZoNexus").SetValue("ReportFileName", g);
                }
                catch
                {
                    Console.WriteLine("Invalid report file to save");
                }
                // Unlike the delete and registry steps, this open is not guarded, so a bad sDir or
                // a locked file throws out of Run and later curves are skipped.
                Stream fs = File.OpenWrite(g);
                StreamWriter wr = new StreamWriter(fs);
                // The first line carries the curve's Mmp value as it converts to a string.
                wr.WriteLine("WRITE: <NPR> = " + cpp[d].Mmp);
                Int16 j;
                Int16 k;
                for (j = 0; j < cpp[d].nNumPts; j++)
                {
                    // A zero target writes a fixed ZERO line whatever the actual pressure was. Any
                    // other target writes ActPress, with a leading minus for a negative curve.
                    if (Convert.ToSingle(cpp[d].point[j].TargetPress) == 0)
                    {
                        wr.WriteLine("WRITE: <ZERO> = 0");
                    }
                    else
                    {
                        // The sign is added as text, so ActPress is written as stored and only
                        // gets the minus prefix when bPos is false.
                        if (cpp[d].bPos)
                        {
                            wr.WriteLine("WRITE: <PSID> = " + cpp[d].point[j].ActPress);
                        }
                        else
                        {
                            wr.WriteLine("WRITE: <PSID> = -" + cpp[d].point[j].ActPress);
                        }
                    }
                    // Each channel line holds two fixed leading fields, the module serial, the
                    // one-based port and the reading, for example PortNum 0 reading 12.5 on serial
                    // S gives "1 0 S 1 12.5".
                    for (k = 0; k < cpp[d].point[j].nNumChan; k++)
                    {
                        Int32 Dev = cpp[d].point[j].channel[k].DeviceNum;
                        Int32 Mod = cpp[d].point[j].channel[k].ModuleNum;
                        String Sn = modSn[Dev, Mod];
                        wr.WriteLine("1 0 " + Sn + " " + ((cpp[d].point[j].channel[k].PortNum) + 1).ToString() + " " + cpp[d].point[j].channel[k].fData.ToString());
                    }
                    // A line holding one space ends each point block.
                    wr.WriteLine(" ");
                }
                wr.Close();
                fs.Close();

  // Starts the analysis program from the same directory as this executable and blocks until it
  // exits, once for every curve. A missing program or a failed start is only logged.
  try
  {
                    System.Diagnostics.Process seqAnalysis = new System.Diagnostics.Process();
                    seqAnalysis.StartInfo.FileName = Path.GetDirectoryName(Application.ExecutablePath) + "\\Sequencer Analysis.exe";
                    seqAnalysis.Start();
                    seqAnalysis.WaitForExit();
  } 
  catch (Exception ex) 
  {
                    Console.WriteLine("Exception Occurred :{0},{1}",ex.Message,ex.StackTrace.ToString());
  }
            }

        }


        /// <summary>
        /// Writes one file per curve in the layout that MakeGroupReport reads, and adds each path
        /// to lstFile so the caller can pass that list straight to MakeGroupReport. The file number
        /// comes from the curve's definition file name instead of its position in the array.
        /// </summary>
        public void RunV2(CalPressPoint[] cpp, int cppLen, string[,] modSn, bool bAr, string sDir, string sType, ref List<string> lstFile)
        {
            Int32 d;
            for (d = 0; d < cppLen; d++)
            {
                string e;
                string g, filename;
                // startPoint is the one-based line number of the first channel line of the current
                // point. The seven header lines plus the first P line put it at 9, so adding or
                // removing a header line means changing this start.
                Int32 startPoint = 9;
                string[] fn = new string[10];

                if (cpp[d].bPos)
                {
                    e = "P";
                }
                else
                {
                    e = "N";
                }

                // Only the text before the first dot is kept, so a definition name such as 12.cal
                // with bPos true gives Ar12P.dat or Val12P.dat. An empty name or one made only of
                // dots leaves fn empty and fn[0] throws.
                fn = cpp[d].CalDefFileName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                if (bAr)
                {
                    filename = "Ar" + fn[0] + e + ".dat";
                    g = sDir + "\\" + filename;
                    lstFile.Add(g);
                }
                else
                {
                    filename = "Val" + fn[0] + e + ".dat";
                    g = sDir + "\\" + filename;
                    lstFile.Add(g);
                }
                // Deleting first keeps OpenWrite from leaving trailing bytes of a longer old file.
                try
                {
                    File.Delete(g);
                }
                catch
                {
                    Console.WriteLine(g + " did not exist");
                }
                try
                {
                    // The registry value ends up holding the last path written, and the paths also
                    // go to lstFile before the write, so a path is listed even if the open below
                    // throws.
                    Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\CybeZoNexus").SetValue("ReportFileName", g);
                }
                catch
                {
                    Console.WriteLine("Invalid report file to save");
                }
                Stream fs = File.OpenWrite(g);
                StreamWriter wr = new StreamWriter(fs);
                // The seven header lines are read back by MakeGroupReport in this exact order; it
                // takes the second token of File, Name, Range and Points, and stores the Type,
                // Date and Time lines whole.
                wr.WriteLine("File " + filename);
                wr.WriteLine("Type " + sType);
                wr.WriteLine("Date " + DateTime.Now.ToShortDateString());
                wr.WriteLine("Time " + DateTime.Now.ToShortTimeString());
                wr.WriteLine("Name " + cpp[d].CalDefFileName);
                wr.WriteLine("Range " + cpp[d].Mmp);
                wr.WriteLine("Points " + cpp[d].nNumPts.ToString());

                Int16 j;
                Int16 k;
                // Each point writes a P line with its pressure and the first and last line numbers
                // of its channel block, then one line per channel.
                for (j = 0; j < cpp[d].nNumPts; j++)
                {
                    if (Convert.ToSingle(cpp[d].point[j].TargetPress) == 0)
                    {
                        wr.WriteLine("P" + (j + 1) + " 0" + " " + startPoint + " " + (startPoint + cpp[d].point[j].nNumChan - 1));
                    }
                    else
                    {
                        // Negative curves get a textual minus before ActPress, so MakeGroupReport
                        // reads them back as negative applied pressures.
                        if (cpp[d].bPos)
                        {
                            wr.WriteLine("P" + (j + 1) + " " + cpp[d].point[j].ActPress + " " + startPoint + " " + (startPoint + cpp[d].point[j].nNumChan-1));
                        }
                        else
                        {
                            wr.WriteLine("P" + (j + 1) + " -" + cpp[d].point[j].ActPress + " " + startPoint + " " + (startPoint + cpp[d].point[j].nNumChan-1));
                        }
                    }
                    // Channel lines are serial, one-based port, reading, fFsp and fTol.
                    // MakeGroupReport parses the serial as a module number, so it must be a number
                    // that fits Int16.
                    for (k = 0; k < cpp[d].point[j].nNumChan; k++)
                    {
                        Int32 Dev = cpp[d].point[j].channel[k].DeviceNum;
                        Int32 Mod = cpp[d].point[j].channel[k].ModuleNum;
                        String Sn = modSn[Dev, Mod];
                        wr.WriteLine(Sn + " " + ((cpp[d].point[j].channel[k].PortNum) + 1).ToString() + " " + cpp[d].point[j].channel[k].fData.ToString() + " " + cpp[d].point[j].channel[k].fFsp.ToString() + " " + cpp[d].point[j].channel[k].fTol.ToString());
                    }
                    // Advancing by nNumChan + 1 skips this point's channel lines and the next P
                    // line.
                    startPoint = startPoint + cpp[d].point[j].nNumChan + 1;
                }
                wr.Close();
                fs.Close();
            }
        }

        /// <summary>
        /// /* generate the report from list of input files read to memory */
        /// </summary>
        /// <param name="lstFileNames"></param>
        /// <returns></returns>
        public GroupReport MakeGroupReport(List<string> lstFileNames)
        {
            // Reads every file in order into one GroupReport. The header fields are overwritten by
            // each file, so the returned report keeps the kind, device, date and time of the last
            // file.
            StreamReader rd;
            String line;
            string[] parsedLine = new string[10];
            // nGrPts is not reset between files, so the readings of all files are appended one
            // after another into the same arrays.
            Int64 nGrPts = 0;
            GroupReport gr = new GroupReport();
            for (Int16 i = 0; i < lstFileNames.Count; i++)
            {
                // The applied pressure carries over from the last P line to every channel line
                // below it. Channel lines before any P line get 0.
                Single fAppPress = 0;
                Single fRange = 0;
                Console.WriteLine("Working report from file " + lstFileNames[i].ToString());
                // On an open failure the user is told and the whole call returns null, dropping
                // readings from files already read.
                try
                {
                    rd = new StreamReader(File.OpenRead(lstFileNames[i].ToString()));
                }
                catch
                {
                    MessageBox.Show("Could not open " + lstFileNames[i].ToString());
                    return(null);
                }
                line = rd.ReadLine();                   //grab file name
                parsedLine = line.Split(new char[] {' ','\r','\n'},StringSplitOptions.RemoveEmptyEntries);
                // The second token of the File line is the file name, so a name starting with V,
                // as from the Val prefix, marks validation and anything else marks as-received.
                if (parsedLine[1][0] == 'V')
                {
                    gr.sReport = "Validation";
                }
                else
                {
                    gr.sReport = "As Received";
                }
                // The Type line is stored whole, including its label, as the device text.
                line = rd.ReadLine();                   //grab device
                gr.sDevice = line;
                line = rd.ReadLine();                   //grab date
                gr.sDate = line;
                line = rd.ReadLine();                   //grab time
                gr.sTime = line;
                line = rd.ReadLine();                   //grab name
                parsedLine = line.Split(new char[] { ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                String sName = parsedLine[1];
                // The Range line's number becomes the full-scale value that every reading of this
                // file is divided by for percent error.
                line = rd.ReadLine();                   //get ending psi
                parsedLine = line.Split(new char[] { ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                fRange = Convert.ToSingle(parsedLine[1]);
                line = rd.ReadLine();                   //grab points
                parsedLine = line.Split(new char[] { ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                String sPoints = parsedLine[1];

                // After the seven header lines, every remaining line is either a P line or a
                // channel line; an empty line leaves parsedLine empty and indexing it throws.
                while(!rd.EndOfStream)
                {
                    line = rd.ReadLine();               //read the app press line
                    parsedLine = line.Split(new char[] { ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    // Lines are told apart by their first character only: P starts a new pressure
                    // point and anything else is taken as a channel reading.
                    switch (parsedLine[0][0])
                    {
                        case 'P':                       //get the pressure
                            fAppPress = Convert.ToSingle(parsedLine[1]);
                            break;
                        // The channel line's first token is stored as the module number and the
                        // second as the channel; both must parse as Int16.
                        default:                        //get the remaining other data
                            gr.fAppPress[nGrPts] = fAppPress;
                            gr.nMod[nGrPts] = Convert.ToInt16(parsedLine[0]);
                            gr.nChan[nGrPts] = Convert.ToInt16(parsedLine[1]);
                            gr.fDevPress[nGrPts] = Convert.ToSingle(parsedLine[2]);
                            // Lines with fewer than five tokens throw on the index and land in the
                            // catch, so the reading is kept but marked as having no tolerance and
                            // always passes.
                            try
                            {
                                gr.fFsp[nGrPts] = Convert.ToSingle(parsedLine[3]);
                                gr.fTol[nGrPts] = Convert.ToSingle(parsedLine[4]);
                                gr.bHaveTol[nGrPts] = true;
                            }
                            catch
                            {
                                gr.fFsp[nGrPts] = 0;
                                gr.fTol[nGrPts] = 0;
                                gr.bHaveTol[nGrPts] = false;
                            }
                            gr.fRange[nGrPts] = fRange;
                            // The delta is signed so that a reading farther from zero than the
                            // applied pressure is positive on both polarities: applied 10 with
                            // device 10.2 gives 0.2, and applied -10 with device -10.2 also gives
                            // 0.2.
                            if (gr.fAppPress[nGrPts] >= 0)
                            {
                                gr.fDeltaPress[nGrPts] = gr.fDevPress[nGrPts] - gr.fAppPress[nGrPts];
                            }
                            else
                            {
                                gr.fDeltaPress[nGrPts] = gr.fAppPress[nGrPts] - gr.fDevPress[nGrPts];
                            }
                            // Percent error is relative to the file's range, not to the reading:
                            // delta 0.2 on range 100 gives 0.2 percent. A range of 0 gives an
                            // infinite or NaN value, since floating division does not throw.
                            gr.fPctErrAbs[nGrPts] = (Single)Math.Abs((gr.fDeltaPress[nGrPts] * 100.0) / gr.fRange[nGrPts]);
                            gr.fPctErr[nGrPts] = (Single)((gr.fDeltaPress[nGrPts] * 100.0) / gr.fRange[nGrPts]);
                            if (gr.bHaveTol[nGrPts])
                            {
                                Console.WriteLine("Report have tol " + nGrPts.ToString() + " " + gr.fPctErr[nGrPts].ToString() + " abs " + gr.fPctErrAbs[nGrPts].ToString() + " Fsp " + gr.fFsp[nGrPts].ToString() + " Tol " + gr.fTol[nGrPts].ToString() + " Mod " + gr.nMod[nGrPts].ToString() + " Chan " + gr.nChan[nGrPts].ToString());
                                // The check is strict, so an error exactly equal to the tolerance
                                // passes; with tolerance 0.25, an error of 0.3 fails and 0.25
                                // passes.
                                if (gr.fPctErrAbs[nGrPts] > gr.fTol[nGrPts])
                                {
                                    Console.WriteLine("OUT of Spec");
                                    gr.bPass[nGrPts] = false;
                                }
                                else
                                {
                                    Console.WriteLine("IN Spec");
                                    gr.bPass[nGrPts] = true;
                                }
                            }
                            else
                            {
                                gr.bPass[nGrPts] = true;
                            }
                            // nNdx starts as the identity, so later sorts can carry each reading's
                            // original position along with the sorted key.
                            gr.nNdx[nGrPts] = nGrPts;
                            nGrPts++;
                            break;
                    }

                }
                rd.Close();
            }            
            // Readings beyond the array capacity of GroupReport throw IndexOutOfRangeException
            // before reaching here.
            gr.nNumPts = nGrPts;
            return(gr);
            
        }

        /// <summary>
        /// Finds the failed reading with the largest absolute percent error among readings that
        /// have a tolerance. On true it returns that reading's channel, signed error and applied
        /// pressure; on false it zeroes nChan and fPctErr and leaves fpAppPress untouched.
        /// </summary>
        bool AnyFailed(ModuleReport pmr, ref Int16 nChan, ref Single fPctErr, ref Single fpAppPress)
        {
            Single fWorstErr = 0;
            Int64 nWorstChan = -1;
            
            for (long i = pmr.nNumPts, j = 0; j < i; j++)
            {
                // Comparing with strict less-than keeps the first reading found when two share the
                // same absolute error.
                if ((pmr.bHaveTol[j]) && (!pmr.bPass[j]) && (Math.Abs(fWorstErr) < pmr.fPctErrAbs[j]))
                {
                    fWorstErr = pmr.fPctErr[j];
                    nWorstChan = pmr.nChan[j];
                    fpAppPress = pmr.fAppPress[j];
                }
            }
            if (nWorstChan != -1)
            {
                nChan = (Int16)nWorstChan;
                fPctErr = fWorstErr;
                return (true);
            }
            else
            {
                nChan = 0;
                fPctErr = 0;
                return (false);
            }
            
        }

        /// <summary>
        /// Like AnyFailed but over every reading, pass or fail. When no reading has a nonzero
        /// absolute error, nChan comes back as -1, fPctErr as 0 and fpAppPress unchanged.
        /// </summary>
        void WorstError(ModuleReport pmr, ref Int16 nChan, ref Single fPctErr, ref Single fpAppPress)
        {
            Single fWorstErr = 0;
            Int64 nWorstChan = -1;

            for(long i = pmr.nNumPts, j = 0; j < i; j++)
            {
                if (Math.Abs(fWorstErr) < pmr.fPctErrAbs[j])
                {
                    fWorstErr = pmr.fPctErr[j];
                    nWorstChan = pmr.nChan[j];
                    fpAppPress = pmr.fAppPress[j];
                }
            }
            // The cast cannot overflow because the channel came from an Int16 array or is the -1
            // start.
            nChan = (Int16)nWorstChan;
            fPctErr = fWorstErr;

        }

        /// <summary>
        /// Writes one CSV next to the first input file listing every reading from largest to
        /// smallest absolute percent error. It reorders gr.fPctErrAbs and gr.nNdx in place, which
        /// later callers sharing gr will see.
        /// </summary>
        public void MakeGroupCsvFile(List<string> lstFileNames, GroupReport gr)
        {
            String[] parsedLine = new string[10];
            Boolean bVal = false;
            StreamWriter wr;

            if (gr.sReport == "Validation")
            {
                bVal = true;
            }
            else
            {
                bVal = false;
            }
            // The first five characters are skipped to drop the Date and Time labels written by
            // RunV2, and separators become underscores so the text can go in a file name, for
            // example h:mm becomes h_mm. Either string shorter than five characters throws.
            StringBuilder sbDate = new StringBuilder(gr.sDate, 5, (gr.sDate.Length - 5), 100);
            sbDate.Replace('/', '_');
            sbDate.Replace(' ', '_');
            StringBuilder sbTime = new StringBuilder(gr.sTime, 5, (gr.sTime.Length - 5), 100);
            sbTime.Replace('/', '_');
            sbTime.Replace(' ', '_');
            sbTime.Replace(':', '_');
            sbTime.Replace('\\', '_');

            // Sorting the absolute errors with nNdx as companion, then reversing both, leaves them
            // in descending order, while nNdx[i] points at the i-th worst reading in the other,
            // still unsorted, arrays.
            Array.Sort<Single,Int64>(gr.fPctErrAbs, gr.nNdx, 0, (int)gr.nNumPts);
            Array.Reverse(gr.fPctErrAbs, 0, (int)gr.nNumPts);
            Array.Reverse(gr.nNdx, 0, (int)gr.nNumPts);
            
            String sFileName = "";
            // The file name combines the report kind, date and time, so running again for the same
            // minute replaces the earlier file.
            if (bVal)
            {
                sFileName = Path.GetDirectoryName(lstFileNames[0].ToString()) + "/Val" + sbDate.ToString() + "_" + sbTime.ToString() + ".CSV";
            }
            else
            {
                sFileName = Path.GetDirectoryName(lstFileNames[0].ToString()) + "/Ar" + sbDate.ToString() + "_" + sbTime.ToString() + ".CSV";
            }
            
            // An existing file is removed so OpenWrite does not leave old trailing content; a
            // delete or open failure shows a message and writes nothing.
            try
            {
                if (File.Exists(sFileName))
                {
                    File.Delete(sFileName);
                }
            }
            catch
            {
                MessageBox.Show("Could not create " + sFileName);
                return;
            }
            Console.WriteLine("Writing to " + sFileName);
            try
            {
                wr = new StreamWriter(File.OpenWrite(sFileName));
            }
            catch
            {
                MessageBox.Show("Could not open " + sFileName);
                return;
            }
            wr.WriteLine("Lorrotia Corp.");
            wr.WriteLine(gr.sReport + " Report");
            wr.WriteLine(gr.sDevice);
            wr.WriteLine(gr.sDate);
            wr.WriteLine(gr.sTime);
            wr.WriteLine("");
            // These two lines form a two-row column header above the readings.
            wr.WriteLine(",,Max,Source,Device,,Percent");
            wr.WriteLine("Module,Chan,Pressure,Pressure,Pressure,Delta,Error");
            // Rows are read through gr.nNdx so that their order follows the descending error sort.
            // Each row holds module, channel, range, applied, device, delta, signed error and
            // tolerance.
            for (Int64 i = 0; i < gr.nNumPts; i++)
            {
                if (gr.bPass[gr.nNdx[i]])
                {
                    String line = "";
                    line = System.Convert.ToString(gr.nMod[gr.nNdx[i]]) + "," +
                    gr.nChan[gr.nNdx[i]] + "," +
                    gr.fRange[gr.nNdx[i]].ToString("F4") + "," +
                    gr.fAppPress[gr.nNdx[i]].ToString("F4") + "," +
                    gr.fDevPress[gr.nNdx[i]].ToString("F4") + "," +
                    gr.fDeltaPress[gr.nNdx[i]].ToString("F4") + "," +
                    gr.fPctErr[gr.nNdx[i]].ToString("F3") + "," +
                    gr.fTol[gr.nNdx[i]].ToString("F4");
                    wr.WriteLine(line);
                }
                else
                {
                    // A failing row is the same as a passing one plus a trailing column of
                    // asterisks.
                    String line = "";
                    line = System.Convert.ToString(gr.nMod[gr.nNdx[i]]) + "," +
                    gr.nChan[gr.nNdx[i]] + "," +
                    gr.fRange[gr.nNdx[i]].ToString("F4") + "," +
                    gr.fAppPress[gr.nNdx[i]].ToString("F4") + "," +
                    gr.fDevPress[gr.nNdx[i]].ToString("F4") + "," +
                    gr.fDeltaPress[gr.nNdx[i]].ToString("F4") + "," +
                    gr.fPctErr[gr.nNdx[i]].ToString("F3") + "," +
                    gr.fTol[gr.nNdx[i]].ToString("F4") + 
                    ",****";
                    wr.WriteLine(line);
                }
            }
            wr.Close();
            return;
        }

        /// <summary>
        /// Writes one CSV per module found in gr, each ordered by channel and then by applied
        /// pressure, with a pass or fail summary of the worst reading at the top. An open or delete
        /// failure on any module returns at once, skipping the remaining modules.
        /// </summary>
        public void MakeModuleCsvFile(List<string> lstFileNames, GroupReport gr)
        {
            Console.WriteLine("Starting make module files " + lstFileNames[0].ToString());
            Boolean bVal = false;
            StreamWriter wr;
            if (gr.sReport == "Validation")
            {
                bVal = true;
            }
            else
            {
                bVal = false;
            }
            // Modules are visited in the order they first appear in gr.
            List<Int16> ModuleList = new List<Int16>();
            gr.UniqueModules(gr, ref ModuleList);
            for (Int16 i = 0; i < ModuleList.Count; i++)
            {
                // mr collects this module's readings in their original order, with nNdx reset to
                // the identity as companion for the channel sort.
                ModuleReport mr = new ModuleReport();
                mr.nNumPts = 0;
                for (Int64 j = 0; j < gr.nNumPts; j++)
                {
                    if (ModuleList[i] == gr.nMod[j])
                    {
                        mr.nMod[mr.nNumPts] = gr.nMod[j];
                        mr.nChan[mr.nNumPts] = gr.nChan[j];
                        mr.fRange[mr.nNumPts] = gr.fRange[j];
                        mr.fAppPress[mr.nNumPts] = gr.fAppPress[j];
                        mr.fDevPress[mr.nNumPts] = gr.fDevPress[j];
                        mr.fDeltaPress[mr.nNumPts] = gr.fDeltaPress[j];
                        mr.fPctErr[mr.nNumPts] = gr.fPctErr[j];
                        mr.fPctErrAbs[mr.nNumPts] = gr.fPctErrAbs[j];
                        mr.fFsp[mr.nNumPts] = gr.fFsp[j];
                        mr.fTol[mr.nNumPts] = gr.fTol[j];
                        mr.bPass[mr.nNumPts] = gr.bPass[j];
                        mr.bHaveTol[mr.nNumPts] = gr.bHaveTol[j];
                        mr.nNdx[mr.nNumPts] = mr.nNumPts;
                        mr.nNumPts++;
                    }
                }
                // The channel array is sorted in place with nNdx carried along, so nChan is
                // already in order while every other array must be read through nNdx.
                Array.Sort<Int16, Int64>(mr.nChan, mr.nNdx, 0, (Int32)mr.nNumPts);
                ModuleReport sortedMr = new ModuleReport();
                sortedMr.nNumPts = mr.nNumPts;
                // This copies the other arrays into channel order; nChan is taken directly because
                // it is already sorted.
                for (Int64 nCount = 0; nCount < sortedMr.nNumPts; nCount++)
                {
                    sortedMr.nMod[nCount] = mr.nMod[mr.nNdx[nCount]];
                    sortedMr.nChan[nCount] = mr.nChan[nCount];
                    sortedMr.fRange[nCount] = mr.fRange[mr.nNdx[nCount]];
                    sortedMr.fAppPress[nCount] = mr.fAppPress[mr.nNdx[nCount]];
                    sortedMr.fDevPress[nCount] = mr.fDevPress[mr.nNdx[nCount]];
                    sortedMr.fDeltaPress[nCount] = mr.fDeltaPress[mr.nNdx[nCount]];
                    sortedMr.fPctErr[nCount] = mr.fPctErr[mr.nNdx[nCount]];
                    sortedMr.fPctErrAbs[nCount] = mr.fPctErrAbs[mr.nNdx[nCount]];
                    sortedMr.fFsp[nCount] = mr.fFsp[mr.nNdx[nCount]];
                    sortedMr.fTol[nCount] = mr.fTol[mr.nNdx[nCount]];
                    sortedMr.bPass[nCount] = mr.bPass[mr.nNdx[nCount]];
                    sortedMr.bHaveTol[nCount] = mr.bHaveTol[mr.nNdx[nCount]];
                    sortedMr.nNdx[nCount] = mr.nNdx[nCount];
                }
                // Copying back leaves mr fully in channel order, so the channel list below comes
                // out ascending.
                mr.nNumPts = sortedMr.nNumPts;
                for (int nCount = 0; nCount < sortedMr.nNumPts; nCount++)
                {
                    mr.nMod[nCount] = sortedMr.nMod[nCount];
                    mr.nChan[nCount] = sortedMr.nChan[nCount];
                    mr.fRange[nCount] = sortedMr.fRange[nCount];
                    mr.fAppPress[nCount] = sortedMr.fAppPress[nCount];
                    mr.fDevPress[nCount] = sortedMr.fDevPress[nCount];
                    mr.fDeltaPress[nCount] = sortedMr.fDeltaPress[nCount];
                    mr.fPctErr[nCount] = sortedMr.fPctErr[nCount];
                    mr.fPctErrAbs[nCount] = sortedMr.fPctErrAbs[nCount];
                    mr.fFsp[nCount] = sortedMr.fFsp[nCount];
                    mr.fTol[nCount] = sortedMr.fTol[nCount];
                    mr.bPass[nCount] = sortedMr.bPass[nCount];
                    mr.bHaveTol[nCount] = sortedMr.bHaveTol[nCount];
                    mr.nNdx[nCount] = sortedMr.nNdx[nCount];
                }

                // For each channel in ascending order, its readings are gathered into mchanmr,
                // sorted by applied pressure and appended to sortmr at offset mrNdx.
                List<Int16> ModuleChannelList = new List<Int16>();
                mr.UniqueChannels(mr, ref ModuleChannelList);
                ModuleReport sortmr = new ModuleReport();
                ModuleReport mchanmr = new ModuleReport();
                Int64 mrNdx = 0;

                for (Int16 j = 0; j < ModuleChannelList.Count; j++)
                {
                    // mchanmr is reused for every channel, so only its count and index are reset;
                    // older entries past nNumPts are ignored.
                    mchanmr.nNumPts = 0;
                    Int64 k;
                    for (k = 0; k < mr.nNumPts; k++)
                    {
                        if (ModuleChannelList[j] == mr.nChan[k])
                        {
                            mchanmr.nMod[mchanmr.nNumPts] = mr.nMod[k];
                            mchanmr.nChan[mchanmr.nNumPts] = mr.nChan[k];
                            mchanmr.fRange[mchanmr.nNumPts] = mr.fRange[k];
                            mchanmr.fAppPress[mchanmr.nNumPts] = mr.fAppPress[k];
                            mchanmr.fDevPress[mchanmr.nNumPts] = mr.fDevPress[k];
                            mchanmr.fDeltaPress[mchanmr.nNumPts] = mr.fDeltaPress[k];
                            mchanmr.fPctErr[mchanmr.nNumPts] = mr.fPctErr[k];
                            mchanmr.fPctErrAbs[mchanmr.nNumPts] = mr.fPctErrAbs[k];
                            mchanmr.fFsp[mchanmr.nNumPts] = mr.fFsp[k];
                            mchanmr.fTol[mchanmr.nNumPts] = mr.fTol[k];
                            mchanmr.bPass[mchanmr.nNumPts] = mr.bPass[k];
                            mchanmr.bHaveTol[mchanmr.nNumPts] = mr.bHaveTol[k];
                            mchanmr.nNdx[mchanmr.nNumPts] = mchanmr.nNumPts;
                            mchanmr.nNumPts++;
                        }
                    }
                    // As with the channel sort, fAppPress itself is sorted and nNdx tells where
                    // the other fields of each reading now sit.
                    Array.Sort<Single, Int64>(mchanmr.fAppPress, mchanmr.nNdx, 0, (Int32)mchanmr.nNumPts);
                    // l walks the sorted channel block while m is the next free row in sortmr.
                    // Trace: channel 1 with 3 readings fills rows 0 to 2, then mrNdx becomes 3 and
                    // channel 2 starts at row 3.
                    for (Int64 l = 0, m = mrNdx; m < (mchanmr.nNumPts + mrNdx); m++, l++)
                    {
                        sortmr.nMod[m] = mchanmr.nMod[mchanmr.nNdx[l]];
                        sortmr.nChan[m] = mchanmr.nChan[mchanmr.nNdx[l]];
                        sortmr.fRange[m] = mchanmr.fRange[mchanmr.nNdx[l]];
                        // The applied pressure is taken by position because that array is already
                        // sorted.
                        sortmr.fAppPress[m] = mchanmr.fAppPress[l];
                        sortmr.fDevPress[m] = mchanmr.fDevPress[mchanmr.nNdx[l]];
                        sortmr.fDeltaPress[m] = mchanmr.fDeltaPress[mchanmr.nNdx[l]];
                        sortmr.fPctErr[m] = mchanmr.fPctErr[mchanmr.nNdx[l]];
                        sortmr.fPctErrAbs[m] = mchanmr.fPctErrAbs[mchanmr.nNdx[l]];
                        sortmr.fFsp[m] = mchanmr.fFsp[mchanmr.nNdx[l]];
                        sortmr.fTol[m] = mchanmr.fTol[mchanmr.nNdx[l]];
                        sortmr.bPass[m] = mchanmr.bPass[mchanmr.nNdx[l]];
                        sortmr.bHaveTol[m] = mchanmr.bHaveTol[mchanmr.nNdx[l]];
                        sortmr.nNdx[m] = mchanmr.nNdx[l];
                    }
                    mrNdx += mchanmr.nNumPts;
                }
                // Every reading belongs to exactly one channel, so the appended rows total
                // mr.nNumPts.
                sortmr.nNumPts = mr.nNumPts;

                // The module number from the first reading names the file, for example module 7
                // gives M7_Val.CSV in the first input file's directory.
                String sFileName = "";
                if (bVal)
                {
                    sFileName = Path.GetDirectoryName(lstFileNames[0].ToString()) + "/M" + mr.nMod[0].ToString() + "_Val.CSV";
                }
                else
                {
                    sFileName = Path.GetDirectoryName(lstFileNames[0].ToString()) + "/M" + mr.nMod[0].ToString() + "_Ar.CSV";
                }

                try
                {
                    if (File.Exists(sFileName))
                    {
                        File.Delete(sFileName);
                    }
                }
                catch
                {
                    MessageBox.Show("Could not create " + sFileName);
                    return;
                }
                Console.WriteLine("Writing to " + sFileName);
                try
                {
                    wr = new StreamWriter(File.OpenWrite(sFileName));
                }
                catch
                {
                    MessageBox.Show("Could not open " + sFileName);
                    return;
                }
                wr.WriteLine("Lorrotia Corp.");
                wr.WriteLine(gr.sReport + " Report");
                Single pctErr = 0;
                Int16 nChan = 0;
                Single fpAppPress = 0;
                // A failing module reports its worst failed reading; otherwise the worst reading
                // of any kind is reported as the passing figure.
                if (AnyFailed(sortmr, ref nChan, ref pctErr, ref fpAppPress))
                {
                    wr.WriteLine(gr.sDate + ",,FAIL:," + pctErr.ToString("F3"));
                    wr.WriteLine(gr.sTime + ",,CHAN " + nChan.ToString() + "," + fpAppPress.ToString());
                }
                else
                {
                    WorstError(sortmr, ref nChan, ref pctErr, ref fpAppPress);
                    wr.WriteLine(gr.sDate + ",,PASSED:," + pctErr.ToString("F3"));
                    wr.WriteLine(gr.sTime + ",,CHAN " + nChan.ToString() + "," + fpAppPress.ToString());
                }
                wr.WriteLine("");
                wr.WriteLine(",,Max,Source,Device,,Percent");
                wr.WriteLine("Module,Chan,Pressure,Pressure,Pressure,Delta,Error,Tolerance,Failed");
                // Rows are written in sortmr's channel-then-pressure order, with the same fields
                // and fail marker as the group CSV.
                for (Int64 jj = 0; jj < sortmr.nNumPts; jj++)
                {
                    if (sortmr.bPass[jj])
                    {
                        String line = "";
                        line = System.Convert.ToString(sortmr.nMod[jj]) + "," +
                        sortmr.nChan[jj] + "," +
                        sortmr.fRange[jj].ToString("F4") + "," +
                        sortmr.fAppPress[jj].ToString("F4") + "," +
                        sortmr.fDevPress[jj].ToString("F4") + "," +
                        sortmr.fDeltaPress[jj].ToString("F4") + "," +
                        sortmr.fPctErr[jj].ToString("F3") + "," +
                        sortmr.fTol[jj].ToString("F4");
                        wr.WriteLine(line);
                    }
                    else
                    {
                        String line = "";
                        line = System.Convert.ToString(sortmr.nMod[jj]) + "," +
                        sortmr.nChan[jj] + "," +
                        sortmr.fRange[jj].ToString("F4") + "," +
                        sortmr.fAppPress[jj].ToString("F4") + "," +
                        sortmr.fDevPress[jj].ToString("F4") + "," +
                        sortmr.fDeltaPress[jj].ToString("F4") + "," +
                        sortmr.fPctErr[jj].ToString("F3") + "," +
                        sortmr.fTol[jj].ToString("F4") +
                        ",****";
                        wr.WriteLine(line);
                    }
                }
                wr.Close();
            }
            Console.WriteLine("Exit module csv file");
        }            
    }

    /// <summary>
    /// Holds one module's readings as parallel arrays, where index i in every array describes the
    /// same reading and only the first nNumPts entries are valid.
    /// </summary>
    public class ModuleReport
    {
        /// <summary>
        /// Fixed capacity; a module with more readings than this throws when copied into the
        /// arrays.
        /// </summary>
        const Int64 nMaxPts = 10000;

        /// <summary>
        /// Companion index for sorting: after a keyed sort it maps each sorted position back to the
        /// reading's position before the sort.
        /// </summary>
        public Int64[] nNdx = new Int64[nMaxPts];
        public Int16[] nMod = new Int16[nMaxPts];
        public Int16[] nChan = new Int16[nMaxPts];
        public Single[] fTol = new Single[nMaxPts];
        public Single[] fFsp = new Single[nMaxPts];
        public Boolean[] bHaveTol = new Boolean[nMaxPts];
        public Single[] fAppPress = new Single[nMaxPts];
        public Single[] fDevPress = new Single[nMaxPts];
        public Single[] fDeltaPress = new Single[nMaxPts];
        public Single[] fRange = new Single[nMaxPts];
        public Single[] fPctErrAbs = new Single[nMaxPts];
        public Single[] fPctErr = new Single[nMaxPts];
        public Boolean[] bPass = new Boolean[nMaxPts];
        public Int64 nNumPts;
        public String sReport;
        public String sDevice;
        public String sDate;
        public String sTime;
        public Int16 nNumChan;
        public Int16 nNumPress;

        /// <summary>
        /// Appends each distinct channel of mr to the list in first-seen order, skipping channels
        /// already in it, including ones the caller put there beforehand.
        /// </summary>
        public void UniqueChannels(ModuleReport mr, ref List<Int16> UniqueChanList)
        {
            for(Int64 i = 0; i < mr.nNumPts; i++)
            {
                if(!UniqueChanList.Contains(mr.nChan[i]))
                {
                    UniqueChanList.Add(mr.nChan[i]);
                }
            }
        }
    }

    /// <summary>
    /// Holds every reading from all input files as parallel arrays with the same layout as
    /// ModuleReport, but with a larger fixed capacity.
    /// </summary>
    public class GroupReport
    {
        /// <summary>
        /// Each instance allocates all thirteen arrays at this size up front, whatever the number
        /// of readings.
        /// </summary>
        const Int64 nMaxPts = 1000000;
        public Int64[] nNdx = new Int64[nMaxPts];
        public Int16[] nMod = new Int16[nMaxPts];
        public Int16[] nChan = new Int16[nMaxPts];
        public Single[] fTol = new Single[nMaxPts];
        public Single[] fFsp = new Single[nMaxPts];
        public Boolean[] bHaveTol = new Boolean[nMaxPts];
        public Single[] fAppPress = new Single[nMaxPts];
        public Single[] fDevPress = new Single[nMaxPts];
        public Single[] fDeltaPress = new Single[nMaxPts];
        public Single[] fRange = new Single[nMaxPts];
        public Single[] fPctErr = new Single[nMaxPts];
        public Single[] fPctErrAbs = new Single[nMaxPts];
        public Boolean[] bPass = new Boolean[nMaxPts];
        public Int64 nNumPts;
        public String sReport;
        public String sDevice;
        public String sDate;
        public String sTime;
        public Int16 nNumChan;
        public Int16 nNumPress;

        /// <summary>
        /// Appends each distinct module number in gr to the list in first-seen order, logging each
        /// new one; entries already in the list are kept and not added again.
        /// </summary>
        public void UniqueModules(GroupReport gr, ref List<Int16> UniqueModList)
        {
            Console.WriteLine("GR points " + gr.nNumPts.ToString());
            for (Int64 i = 0; i < gr.nNumPts; i++)
            {
                if(!UniqueModList.Contains(gr.nMod[i]))
                {
                    Console.WriteLine("New module " + gr.nMod[i].ToString());
                    UniqueModList.Add(gr.nMod[i]);
                }
            }
        }
    }
}
