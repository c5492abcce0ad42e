namespace CybeZo
{
    /// <summary>
    /// Holds the temperature points of a full calibration; only the first sNumPoints entries of
    /// sTempPoints are used.
    /// </summary>
    public class TempDef
    {
        public string sFileName;        //Name of the definition file.
        public string sDesc;            //Description of the temperatures.
        public string sNumPoints;       //Number of calibration temperatures (1-10).
        public string sValTempPoint;    //Temperature for as received and validation.
        public string[] sTempPoints = new string[10];   //Calibration temperatures.
    }
}
