namespace CybeZo
{
    /// <summary>
    /// Holds one port definition as read from a port file. Each pressure array has 9 points;
    /// "x" marks a point that is not used.
    /// </summary>
    public class PortDef
    {
        public string sFileName;        //Name of the definition file.
        public string sDesc;            //Description of the port.
        public string sType;            //Absolute, Gauge, Differential or True Differential Blank.
        public string sMaxPress;        //Full scale pressure.
        public string sTol;             //Tolerance in percent.
        public string sNegCalFileName;  //Calibrator for the negative points, " " for none.
        public string sPosCalFileName;  //Calibrator for the positive points, " " for none.
        public string[] sNegCal = new string[9];    //Negative calibration points.
        public string[] sNegVal = new string[9];    //Negative validation and as received points.
        public string[] sPosCal = new string[9];    //Positive calibration points.
        public string[] sPosVal = new string[9];    //Positive validation and as received points.
    }
}
