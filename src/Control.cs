namespace CybeZo
{
    public class Control
    {
        public string sType;
        public bool bFieldCal;
        public int nNumTempPts;
        public TempPoint[] tempPoint;   // nNumTempPts number of TempPoint entities (below)
    }

    public class TempPoint
    {
        public float fTargetTemp;
        public float fActualTemp;
        public int nNumRangesNeg;
        /// <summary>
        /// Negative ranges are kept apart from positive ones in cppp; each entry's bPos should
        /// match the array holding it.
        /// </summary>
        public CalPressPoint[] cppn;    // nNumRangesNeg number of cpp entites (below)
        public int nNumRangesPos;
        public CalPressPoint[] cppp;// nNumRangesPos number of cpp entites (below)
    }

    public class CalPressPoint
    {
        public string CalDefFileName;        // reference to standard cal file
        public int nCalAdd;	 // address assigned on CalExe
        public bool bPos; //true is ranges are positive (false are negative)
        /// <summary>
        /// Pressure limits are kept as strings, so comparing or scaling them needs parsing first.
        /// </summary>
        public string Npr;     // min tested press in psi
        public string Mmp;     // max tested press in psi
        public int nNumPts;
        public Point[] point;   // nNumPts number of Point entities (below)
    }

    public class Point
    {
        public string ActPress;
        public string TargetPress;
        public float fOffset;
        public bool bAbs;
        public bool bGauge;
        public bool bStabErr;
        public int nNumChan;
        /// <summary>
        /// One entry per channel read at this pressure point, each tagged with its device, module
        /// and port.
        /// </summary>
        public Channel[] channel;   // nNumChan number of chan entites (below)
    }
    public class Channel
    {
        public int DeviceNum;
        public int ModuleSn;
        public int ModuleNum;
        public int PortNum;
        public float fData;
        public float fTemp;
        public string DataValue;
        public float fFsp;
        public float fTol;
    }
}
