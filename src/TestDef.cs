namespace CybeZo
{
    /// <summary>
    /// Holds one test setup as read from a test file. Per-controller arrays are sized for the
    /// 8-controller maximum, and only the first nNumDev entries are used.
    /// </summary>
    public class TestDef
    {
        public string sFileName;        //Name of the file the test is read from.
        public string sDesc;            //Description of this test.
        public int nNumDev;             //The number of controlers used in this test (1-8).
        public string sNumDev;
        public string[] sIpAdd = new string[8]; //The IP address of all controllers used in this test.
        public string[] sSerNum = new string[8];    //The serial number of the controllers.

        /// <summary>
        /// Indexed [controller, module slot]. A slot holding " " or "" means no module is fitted
        /// there.
        /// </summary>
        public string[,] sModFileName = new string[8, 8];   //The 8 modules of each controller.
        public string[,] sModSn = new string[8, 8];         //The serial number of each module.

        /// <summary>
        /// Indexed by controller. Set when any port on that controller is of type "Absolute".
        /// </summary>
        public bool[] bAbsInDevice = new bool[8];       //True if a device has absolute ports
        public string sDevType;         //The device type of thie test.
        public string sCalType;         //The type of calibration Manual Steps or Full Auto
        public string sDoDef;           //The digital output definition used in this test.
        public string sDoDef2;          //The optional extra digital output definition used in this test.
        public string sWaitForOk;       //Specifies if a popup will be shown to wait for the operator
        public string sUpLoadDwell;     //The dwell time during upload.
        public string sZcDwell;         //The dwell tume during autozero.
        public string sPeriod;          //The period beteen writing data to file.
        public string sAverage;         //The number of samples to average for temp and press readings.
        public string sCheckDnLoad;     //The time period to check for download pressure.
        public string sNumTemp;         //The number of temperture points to test.
        public string sNumPress;        //The number of pressure points to test.
        public string sCheckUpLoad;     //The time to check for upload pressure.
        /// <summary>
        /// Set during setup loading when any port in the test is of type "Absolute".
        /// </summary>
        public bool bAbsInTest;         //True if the test requires atmosheric pressure.
        /// <summary>
        /// Holds a positive calibration file name relative to the test file's folder, or "" when no
        /// barometer was found.
        /// </summary>
        public string sBaroFileName;    //The barometer file being used for atmospheric pressure.
        public float fLatestBaro;       //The barometer pressure of the latest test.

        public string sTempFileName;    //The reference thermometer file.
        public string sOvenFileName;    //The oven control file.

        public string sDesc2;           //Description of second part of test.

        public string[] sActiveCal = new string[8]; //The active calibration loaded into ports.

        public bool bNoCalZ;            //True if don't calibrate zero.
        public bool bSecOrderForDsa;    //True to do second order regression for dsa points in auto.
        public bool bIsDsa;             //True if the device is a DSA.
        /// <summary>
        /// Indexed by controller, like the other per-device arrays.
        /// </summary>
        public bool[] bCon = new bool[8];   //True if the device is connected.

        public TestDef()
        {
        }
    }
}
