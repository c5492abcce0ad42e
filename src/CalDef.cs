namespace CybeZo
{
    /// <summary>
    /// Holds one calibrator definition as read from a .cd file by SetUpCal. Every field is text,
    /// so the address, ranges and times stay unparsed until a caller converts them.
    /// </summary>
    public class CalDef
    {
        public string sFileName;        //Name of the definition file.
        public string sDesc;            //Description of the calibrator.
        public string sType;            //Calibrator type, one of the SetUpCal type list items.
        public string sCalAdd;          //Calibrator address 0-9.
        public string sNpr;             //Nominal pressure range.
        public string sComm;            //Communication interface: Serial, Device or Network.
        public string sComPort;         //Serial comm port number.
        public string sDeviceIp;        //IP address of the device the calibrator talks through.
        public string sDwellTime;       //Dwell time in seconds.
        public string sStab;            //Stability percentage.
        public string sTrapPress;       //True to trap pressure.
        public string sMmp;             //Max module pressure.
        public string sNetIp;           //IP address of a network calibrator.
        public string sNetPort;         //Network port of a network calibrator.
    }
}
