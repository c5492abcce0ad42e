using System;
using System.IO;

namespace CybeZo
{
    /// <summary>
    /// Class <c>SetUpPort</c> reads a port definition, one field a line
    /// </summary>
    public class SetUpPort
    {
        /// <summary>
        /// Method <c>ReadFile</c> reads the port definition from a file: title, description,
        /// port type, full scale, tolerance, negative and positive calibrator files ("-" for
        /// none), then 9 lines each of negative cal, negative val, positive cal and positive val
        /// points. An empty point reads as "x", no point.
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="portDef">Port definition object</param>
        /// <param name="sErrorMsg">String holding an error messgae</param>
        public bool ReadFile(String fileName, PortDef portDef, ref String sErrorMsg)
        {
            string s = "Open file";
            StreamReader swFile = null;

            if (!File.Exists(fileName))
            {
                Console.WriteLine("ERROR: Opening port file definition " + fileName);
                sErrorMsg = "File " + fileName + " not found";
                return false;
            }
            try
            {
                swFile = new StreamReader(fileName);

                // Read port definition object
                portDef.sFileName = DefLine.Read(swFile);
                s = "Port: Title " + portDef.sFileName;

                portDef.sDesc = DefLine.Read(swFile);
                s = "Port: Description " + portDef.sDesc;

                portDef.sType = DefLine.Read(swFile);
                s = "Port: Port type " + portDef.sType;

                portDef.sMaxPress = DefLine.Read(swFile);
                s = "Port: Max pressure " + portDef.sMaxPress;

                portDef.sTol = DefLine.Read(swFile);
                s = "Port: Tolerance " + portDef.sTol;

                portDef.sNegCalFileName = DefLine.ReadName(swFile);
                s = "Port: Negative calibrator " + portDef.sNegCalFileName;

                portDef.sPosCalFileName = DefLine.ReadName(swFile);
                s = "Port: Positive calibrator " + portDef.sPosCalFileName;

                ReadPoints(swFile, portDef.sNegCal);
                s = "Port: Negative cal points";

                ReadPoints(swFile, portDef.sNegVal);
                s = "Port: Negative val points";

                ReadPoints(swFile, portDef.sPosCal);
                s = "Port: Positive cal points";

                ReadPoints(swFile, portDef.sPosVal);
                s = "Port: Positive val points";

                swFile.Close();
                Console.WriteLine("Port: Done read file");
                return true;
            }
            catch
            {
                // free those resources
                if (swFile != null) swFile.Close();
                sErrorMsg = "Opening file " + fileName + " just after line " + s;
                return false;
            }
        }

        private void ReadPoints(StreamReader swFile, string[] sPoints)
        {
            for (int p = 0; p < 9; p++)
            {
                sPoints[p] = DefLine.Read(swFile);
                if (sPoints[p] == "") sPoints[p] = "x";
            }
        }
    }
}
