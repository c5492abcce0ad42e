using System;
using System.IO;

namespace CybeZo
{
    /// <summary>
    /// Class <c>SetUpOven</c> reads an oven definition, one field a line
    /// </summary>
    public class SetUpOven
    {
        /// <summary>
        /// Method <c>ReadFile</c> reads the oven definition from a file in the order of the
        /// OvenDef fields. The end of line is written as CR, LF or CRLF, since the characters
        /// themselves cannot stand on a line.
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="ovenDef">Oven definition object</param>
        public bool ReadFile(String fileName, OvenDef ovenDef)
        {
            string s = "Open file";
            StreamReader swFile = null;

            if (!File.Exists(fileName))
            {
                Console.WriteLine("ERROR: Opening oven file definition " + fileName);
                return false;
            }
            try
            {
                swFile = new StreamReader(fileName);

                // Read oven definition object
                ovenDef.sFileName = DefLine.Read(swFile);
                s = "Oven: Title " + ovenDef.sFileName;

                ovenDef.sDesc = DefLine.Read(swFile);
                ovenDef.sPort = DefLine.Read(swFile);
                ovenDef.sCalFileName = DefLine.Read(swFile);
                s = "Oven: Calibrator " + ovenDef.sCalFileName;

                ovenDef.sOvenOn = DefLine.Read(swFile);
                ovenDef.sOvenOff = DefLine.Read(swFile);
                ovenDef.sReadTemp = DefLine.Read(swFile);
                ovenDef.sSetTemp = DefLine.Read(swFile);
                ovenDef.sReadSetPoint = DefLine.Read(swFile);
                ovenDef.sReadStatus = DefLine.Read(swFile);
                s = "Oven: Commands " + ovenDef.sReadTemp + " " + ovenDef.sSetTemp;

                ovenDef.sEol = DefLine.Read(swFile).Replace("CR", "\r").Replace("LF", "\n");
                ovenDef.sType = DefLine.Read(swFile);
                ovenDef.sComm = DefLine.Read(swFile);
                s = "Oven: Type " + ovenDef.sType + " " + ovenDef.sComm;

                ovenDef.sNetIp = DefLine.Read(swFile);
                ovenDef.sNetPort = DefLine.Read(swFile);
                s = "Oven: Network " + ovenDef.sNetIp + " " + ovenDef.sNetPort;

                ovenDef.sOvenStart = DefLine.Read(swFile);
                ovenDef.sOvenStop = DefLine.Read(swFile);
                ovenDef.sModBus = DefLine.Read(swFile);

                swFile.Close();
                Console.WriteLine("Oven: Done read file");
                return true;
            }
            catch
            {
                // free those resources
                if (swFile != null) swFile.Close();
                Console.WriteLine("ERROR: Opening file " + fileName + " just after line " + s);
                return false;
            }
        }
    }
}
