using System;

namespace CybeZo
{
    /// <summary>
    /// Plain holder of one oven's settings with public fields and no logic, so any field may still
    /// be null when read. Serial and network fields sit side by side; which ones apply is left to
    /// the code that uses the object.
    /// </summary>
    public class OvenDef
    {
        #region Members

        /// <summary>
        /// The File Name of the DEF file
        /// </summary>
        public string sFileName;
        /// <summary>
        /// The Description of the Oven
        /// </summary>
        public string sDesc;
        /// <summary>
        /// The Port Number (COM3 Etc) 
        /// </summary>
        public string sPort;
        /// <summary>
        /// The Calibration File Name of the Oven
        /// </summary>
        public string sCalFileName;
        /// <summary>
        /// The Oven ON command.
        /// </summary>
        public string sOvenOn;
        /// <summary>
        /// The Oven OFF command.
        /// </summary>
        public string sOvenOff;
        /// <summary>
        /// The command to read the Oven temperature
        /// </summary>
        public string sReadTemp;
        /// <summary>
        /// the command to set the Oven temperature
        /// </summary>
        public string sSetTemp;
        /// <summary>
        /// The Command to read the oven set point
        /// </summary>
        public string sReadSetPoint;
        /// <summary>
        /// The command to read the oven status. Like the other command fields, it is stored as text
        /// without its line ending, which is held apart in sEol.
        /// </summary>
        public string sReadStatus;
        /// <summary>
        /// The End of Line characters
        /// </summary>
        public string sEol;
        /// <summary>
        /// The Type that this device is
        /// </summary>
        public string sType;
        /// <summary>
        /// Comment about this device
        /// </summary>
        public string sComm;
        /// <summary>
        /// IP address for NET devices
        /// </summary>
        public string sNetIp;
        /// <summary>
        /// Network port for NET devices
        /// </summary>
        public string sNetPort;
        /// <summary>
        /// Oven Start Command
        /// </summary>
        public string sOvenStart;
        /// <summary>
        /// Oven Stop Command
        /// </summary>
        public string sOvenStop;
        /// <summary>
        /// ModBus port
        /// </summary>
        public string sModBus;
        #endregion

    }
}
