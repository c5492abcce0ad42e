/*
 * Holds one set of settings as public string fields, and its constructor gives the two per-output
 * mode arrays twelve entries each, all set to "2".
 */
using System.Windows.Forms;

namespace CybeZo
{
    public class DoDef
    {
        public DoDef()
        {
            sCalModeDout = new string[12];
            sPuModeDout = new string[12];
            // Both arrays have exactly twelve slots, indexes 0 to 11, and each starts as "2"
            // rather than null, so readers can index them before any value is assigned.
            for (int i = 0; i < 12; i++)
            {
                sCalModeDout[i] = "2";
                sPuModeDout[i] = "2";
            }

        }
        public string sFileName;
        public string sDesc;
        public string sUseVac;
        public string sVacChan;
        public string sCmdTarget;
        public string sCalDef;
        public string sDevIpAdd;
        public string sDwellTime;
        public string sUseDoutCalz;
        public string sDoutCalz;
        public string[] sCalModeDout;
        public string[] sPuModeDout;
        public string sCalSeq1;
        public string sCalSeq2;
        public string sCalDwell1;
        public string sCalDwell2;
        public string sPuSeq1;
        public string sPuSeq2;
        public string sPuDwell1;
        public string sPuDwell2;
    }
}
