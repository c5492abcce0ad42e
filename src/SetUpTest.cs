/*
 * Fills a TestDef from a text file, one field a line in a fixed order, reading through
 * DefLine.Read and DefLine.ReadName. ReadFile first checks that the file exists, then reads the
 * test settings, then a block for each device. The string s is updated after each successful read,
 * so any exception leads to an error message naming the last field read. The method returns true
 * on success; on failure it sets sErrorMsg and returns false, and the fields read before the
 * failure stay in testDef.
 */
using System;
using System.IO;

namespace CybeZo
{
    /// <summary>
    /// Class <c>SetUpTest</c> reads a test definition, one field a line
    /// </summary>
    public class SetUpTest
    {
        /// <summary>
        /// Method <c>ReadFile</c> reads the test definition from a file. After the 21 test lines
        /// come 10 lines for each device: IP address, serial number and 8 module files. "-"
        /// names no file and is stored as " ". Devices past nNumDev are cleared.
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="testDef">Test definition object</param>
        /// <param name="sErrorMsg">String holding an error messgae</param>
        public bool ReadFile(String fileName, TestDef testDef, ref String sErrorMsg)
        {
            // The text before the first read, so an exception while opening the reader reports
            // "Open file".
            string s = "Open file";
            StreamReader swFile = null;

            // A missing file returns before testDef is touched.
            if (!File.Exists(fileName))
            {
                Console.WriteLine("ERROR: Opening test file definition " + fileName);
                sErrorMsg = "File " + fileName + " not found";
                return false;
            }
            try
            {
                swFile = new StreamReader(fileName);

                // Read test definition object
                testDef.sFileName = DefLine.Read(swFile);
                s = "Test: Title " + testDef.sFileName;

                testDef.sDesc = DefLine.Read(swFile);
                s = "Test: Description " + testDef.sDesc;

                testDef.sDesc2 = DefLine.Read(swFile);
                s = "Test: Description 2 " + testDef.sDesc2;

                testDef.sNumDev = DefLine.Read(swFile);
                // Non-numeric text makes Convert.ToInt32 throw, and the error then names the
                // second description line, since s has not moved on yet.
                testDef.nNumDev = Convert.ToInt32(testDef.sNumDev);
                // The device arrays hold 8 controllers.
                if (testDef.nNumDev < 1 || testDef.nNumDev > 8) throw new FormatException();
                s = "Test: Number of devices " + testDef.sNumDev;

                testDef.sDevType = DefLine.Read(swFile);
                // The test is case-sensitive, so a type starting "dsa" leaves bIsDsa false.
                testDef.bIsDsa = testDef.sDevType.StartsWith("DSA");
                s = "Test: Device type " + testDef.sDevType;

                testDef.sCalType = DefLine.Read(swFile);
                s = "Test: Calibration type " + testDef.sCalType;

                testDef.sTempFileName = DefLine.Read(swFile);
                s = "Test: Temperature file " + testDef.sTempFileName;

                testDef.sOvenFileName = DefLine.Read(swFile);
                s = "Test: Oven file " + testDef.sOvenFileName;

                testDef.sDoDef = DefLine.ReadName(swFile);
                s = "Test: Digital output file " + testDef.sDoDef;

                testDef.sDoDef2 = DefLine.ReadName(swFile);
                s = "Test: Second digital output file " + testDef.sDoDef2;

                testDef.sWaitForOk = DefLine.Read(swFile);
                s = "Test: Wait for ok " + testDef.sWaitForOk;

                testDef.sUpLoadDwell = DefLine.Read(swFile);
                s = "Test: Upload dwell " + testDef.sUpLoadDwell;

                testDef.sZcDwell = DefLine.Read(swFile);
                s = "Test: Zero cal dwell " + testDef.sZcDwell;

                testDef.sPeriod = DefLine.Read(swFile);
                s = "Test: Period " + testDef.sPeriod;

                testDef.sAverage = DefLine.Read(swFile);
                s = "Test: Average " + testDef.sAverage;

                testDef.sCheckUpLoad = DefLine.Read(swFile);
                s = "Test: Check upload " + testDef.sCheckUpLoad;

                testDef.sCheckDnLoad = DefLine.Read(swFile);
                s = "Test: Check download " + testDef.sCheckDnLoad;

                testDef.sNumTemp = DefLine.Read(swFile);
                s = "Test: Number of temperatures " + testDef.sNumTemp;

                testDef.sNumPress = DefLine.Read(swFile);
                s = "Test: Number of pressures " + testDef.sNumPress;

                // Convert.ToBoolean takes "true" or "false" in any case; other text such as "1" or
                // "yes" throws and ends the read.
                testDef.bNoCalZ = Convert.ToBoolean(DefLine.Read(swFile));
                s = "Test: No zero cal " + testDef.bNoCalZ.ToString();

                testDef.bSecOrderForDsa = Convert.ToBoolean(DefLine.Read(swFile));
                s = "Test: Second order for DSA " + testDef.bSecOrderForDsa.ToString();

                // All 8 slots are written on every read, so a TestDef reused after a file with
                // more devices keeps none of the old ones. For example, nNumDev 2 consumes 20
                // lines, and slots 2 to 7 get "", " " and false.
                for (int dev = 0; dev < 8; dev++)
                {
                    // Unused slots hold "" so that comparing every IP address stays safe.
                    testDef.sIpAdd[dev] = "";
                    testDef.sSerNum[dev] = "";
                    testDef.bCon[dev] = false;
                    if (dev < testDef.nNumDev)
                    {
                        // Each device's IP and serial lines come before its 8 module lines, so the
                        // file must interleave the devices and not group the fields.
                        testDef.sIpAdd[dev] = DefLine.Read(swFile);
                        testDef.sSerNum[dev] = DefLine.Read(swFile);
                    }
                    for (int mod = 0; mod < 8; mod++)
                    {
                        testDef.sModFileName[dev, mod] = " ";
                        // Module serials are cleared for every device, including read ones,
                        // because none are stored in this file.
                        testDef.sModSn[dev, mod] = "";
                        if (dev < testDef.nNumDev)
                        {
                            testDef.sModFileName[dev, mod] = DefLine.ReadName(swFile);
                        }
                    }
                    // When a device block fails, s still names the previous device, or the second
                    // order line for device 0.
                    s = "Test: Device " + dev.ToString() + " " + testDef.sIpAdd[dev];
                }

                // Any lines after the last device are neither read nor checked.
                swFile.Close();
                Console.WriteLine("Test: Done read file");
                return true;
            }
            catch
            {
                // free those resources
                if (swFile != null) swFile.Close();
                // The reader is closed first, so the file is released even when parsing fails
                // partway.
                sErrorMsg = "Opening file " + fileName + " just after line " + s;
                return false;
            }
        }
    }
}
