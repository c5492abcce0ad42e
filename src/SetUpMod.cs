using System;
using System.IO;

namespace CybeZo
{
    /// <summary>
    /// Class <c>SetUpMod</c> reads a module definition, one field a line
    /// </summary>
    public class SetUpMod
    {
        /// <summary>
        /// Method <c>ReadFile</c> reads the module definition from a file: title, description,
        /// module type, number of ports, one port file a port ("-" for none) and the number of
        /// temperature planes. The last line may be missing, and then s69Temps keeps the value
        /// the caller set. sMsg tells which s69Temps is in use.
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="modDef">Module definition object</param>
        /// <param name="sErrorMsg">String holding an error messgae</param>
        /// <param name="sMsg">String holding the temperature plane setting</param>
        public bool ReadFile(String fileName, ModDef modDef, ref String sErrorMsg, ref String sMsg)
        {
            string s = "Open file";
            StreamReader swFile = null;

            if (!File.Exists(fileName))
            {
                Console.WriteLine("ERROR: Opening module file definition " + fileName);
                sErrorMsg = "File " + fileName + " not found";
                return false;
            }
            try
            {
                swFile = new StreamReader(fileName);

                // Read module definition object
                modDef.sFileName = DefLine.Read(swFile);
                s = "Mod: Title " + modDef.sFileName;

                modDef.sDesc = DefLine.Read(swFile);
                s = "Mod: Description " + modDef.sDesc;

                modDef.sType = DefLine.Read(swFile);
                s = "Mod: Module type " + modDef.sType;

                modDef.sNumPorts = DefLine.Read(swFile);
                int nNumPorts = Convert.ToInt32(modDef.sNumPorts);
                if (nNumPorts < 1 || nNumPorts > 64) throw new FormatException();
                s = "Mod: Number of ports " + modDef.sNumPorts;

                // Every slot is overwritten, so the "-" the constructor leaves is never read as a
                // port file.
                for (int port = 0; port < 64; port++)
                {
                    modDef.sPortFileNames[port] = " ";
                    if (port < nNumPorts)
                    {
                        modDef.sPortFileNames[port] = DefLine.ReadName(swFile);
                        s = "Mod: Port " + port.ToString() + " " + modDef.sPortFileNames[port];
                    }
                }

                string sInput = DefLine.Read(swFile);
                if (sInput != "") modDef.s69Temps = sInput;
                sMsg = "69Temps=" + modDef.s69Temps;

                swFile.Close();
                Console.WriteLine("Mod: Done read file");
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
