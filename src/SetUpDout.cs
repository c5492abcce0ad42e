/*
 * Reads a digital output definition text file into a DoDef, one field a line, through DefLine,
 * which trims each line and reads the end of the file as "". A file that is too short therefore
 * still loads, with "" in the fields it lacks. The method returns false when the file is missing
 * or when a read throws, and prints a message either way. It returns true once every field has
 * been read.
 */
using System;
using System.IO;

namespace CybeZo
{
    /// <summary>
    /// Class <c>SetUpDout</c> reads a digital output definition, one field a line
    /// </summary>
    public class SetUpDout
    {
        /// <summary>
        /// Method <c>ReadFile</c> reads the digital output definition from a file in the order
        /// of the DoDef fields: 10 lines, 12 cal mode outputs, 12 power up mode outputs and the 8
        /// sequence lines. An empty output reads as "2", leave unchanged.
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="doDef">Digital output definition object</param>
        public bool ReadFile(String fileName, DoDef doDef)
        {
            // s names the last step that finished, so the catch can report where reading stopped;
            // "Open file" covers a failure in the StreamReader constructor.
            string s = "Open file";
            StreamReader swFile = null;

            if (!File.Exists(fileName))
            {
                Console.WriteLine("ERROR: Opening digital output file definition " + fileName);
                return false;
            }
            try
            {
                swFile = new StreamReader(fileName);

                // Read digital output definition object
                doDef.sFileName = DefLine.Read(swFile);
                s = "Dout: Title " + doDef.sFileName;

                doDef.sDesc = DefLine.Read(swFile);
                s = "Dout: Description " + doDef.sDesc;

                doDef.sUseVac = DefLine.Read(swFile);
                s = "Dout: Use vacuum " + doDef.sUseVac;

                doDef.sVacChan = DefLine.Read(swFile);
                s = "Dout: Vacuum channel " + doDef.sVacChan;

                doDef.sCmdTarget = DefLine.Read(swFile);
                s = "Dout: Command target " + doDef.sCmdTarget;

                // ReadName turns "-" or a blank line into " ", the empty slot that means no
                // calibrator.
                doDef.sCalDef = DefLine.ReadName(swFile);
                s = "Dout: Calibrator " + doDef.sCalDef;

                doDef.sDevIpAdd = DefLine.Read(swFile);
                s = "Dout: Device IP " + doDef.sDevIpAdd;

                doDef.sDwellTime = DefLine.Read(swFile);
                s = "Dout: Dwell time " + doDef.sDwellTime;

                doDef.sUseDoutCalz = DefLine.Read(swFile);
                s = "Dout: Use dout calz " + doDef.sUseDoutCalz;

                doDef.sDoutCalz = DefLine.Read(swFile);
                s = "Dout: Dout calz " + doDef.sDoutCalz;

                // Each of the 12 outputs takes one line; a blank or missing line becomes "2",
                // leave unchanged, so a file that ends early still fills every slot.
                for (int i = 0; i < 12; i++)
                {
                    doDef.sCalModeDout[i] = DefLine.Read(swFile);
                    if (doDef.sCalModeDout[i] == "") doDef.sCalModeDout[i] = "2";
                }
                s = "Dout: Cal mode outputs";

                for (int i = 0; i < 12; i++)
                {
                    doDef.sPuModeDout[i] = DefLine.Read(swFile);
                    if (doDef.sPuModeDout[i] == "") doDef.sPuModeDout[i] = "2";
                }
                s = "Dout: Power up mode outputs";

                // Each sequence block is read in this order: sequence 1, sequence 2, dwell 1,
                // dwell 2; the power up block that follows uses the same order.
                doDef.sCalSeq1 = DefLine.Read(swFile);
                doDef.sCalSeq2 = DefLine.Read(swFile);
                doDef.sCalDwell1 = DefLine.Read(swFile);
                doDef.sCalDwell2 = DefLine.Read(swFile);
                s = "Dout: Cal sequences " + doDef.sCalSeq1 + " " + doDef.sCalSeq2;

                doDef.sPuSeq1 = DefLine.Read(swFile);
                doDef.sPuSeq2 = DefLine.Read(swFile);
                doDef.sPuDwell1 = DefLine.Read(swFile);
                doDef.sPuDwell2 = DefLine.Read(swFile);

                swFile.Close();
                Console.WriteLine("Dout: Done read file");
                return true;
            }
            catch
            {
                // free those resources
                if (swFile != null) swFile.Close();
                // For example, "just after line Dout: Dwell time 5" means the failure came while
                // reading the Use dout calz line or a later one.
                Console.WriteLine("ERROR: Opening file " + fileName + " just after line " + s);
                return false;
            }
        }
    }
}
