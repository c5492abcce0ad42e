using System;
using System.IO;

namespace CybeZo
{
    /// <summary>
    /// Class <c>SetUpTemp</c> reads a temperature definition, one field a line
    /// </summary>
    public class SetUpTemp
    {
        /// <summary>
        /// Method <c>ReadFile</c> reads the temperature definition from a file: title,
        /// description, number of calibration temperatures, the validation temperature and then
        /// one calibration temperature a line.
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="tempDef">Temperature definition object</param>
        /// <param name="sErrorMsg">String holding an error messgae</param>
        public bool ReadFile(String fileName, TempDef tempDef, ref String sErrorMsg)
        {
            string s = "Open file";
            StreamReader swFile = null;

            if (!File.Exists(fileName))
            {
                Console.WriteLine("ERROR: Opening temperature file definition " + fileName);
                sErrorMsg = "File " + fileName + " not found";
                return false;
            }
            try
            {
                swFile = new StreamReader(fileName);

                // Read temperature definition object
                tempDef.sFileName = DefLine.Read(swFile);
                s = "Temp: Title " + tempDef.sFileName;

                tempDef.sDesc = DefLine.Read(swFile);
                s = "Temp: Description " + tempDef.sDesc;

                tempDef.sNumPoints = DefLine.Read(swFile);
                int nNumPoints = Convert.ToInt32(tempDef.sNumPoints);
                if (nNumPoints < 1 || nNumPoints > tempDef.sTempPoints.Length) throw new FormatException();
                s = "Temp: Number of points " + tempDef.sNumPoints;

                tempDef.sValTempPoint = DefLine.Read(swFile);
                s = "Temp: Validation temperature " + tempDef.sValTempPoint;

                for (int t = 0; t < nNumPoints; t++)
                {
                    tempDef.sTempPoints[t] = DefLine.Read(swFile);
                    s = "Temp: Temperature " + t.ToString() + " " + tempDef.sTempPoints[t];
                }

                swFile.Close();
                Console.WriteLine("Temp: Done read file");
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
    }
}
