/*
 * Holds a module's description as plain strings; the constructor sets every text field to empty
 * and fills a fixed 64-slot port file name array with dashes.
 */
using System.Windows.Forms;

namespace CybeZo
{
    public class ModDef
    {
        public string sFileName;
        public string sDesc;
        public string sType;
        public string sNumPorts;
        public string s69Temps;
        public string[] sPortFileNames;

        public ModDef() // defaults, for initialization
        {
            sPortFileNames = new string[64];

            sFileName = "";
            sDesc = "";
            sType = "";
            sNumPorts = "";
            s69Temps = "";

            // Every one of the 64 slots starts as "-", so no slot is null before it is assigned.
            for (int n1 = 0; n1 < 64; n1++)
                sPortFileNames[n1] = "-";
        }


    }
}
