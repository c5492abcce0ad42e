/*
 * Reads the sample definition files with each SetUp reader and checks the fields they fill. The
 * first test checks values that the files hold. The second checks what "-" names, empty fields,
 * missing lines and unused device slots read as, with values preset beforehand so a value the
 * reader leaves alone can be told apart. The third checks that a missing file or a device count
 * over eight makes ReadFile return false. Two tests rewrite Test.td or Mod.md in their sDir before
 * reading.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace CybeZo.Tests
{
    /// <summary>
    /// The SetUp readers on the small definition set in data/.
    /// </summary>
    public class ReaderTests
    {
        /// <summary>
        /// xUnit builds a new ReaderTests for each test, so this initializer calls Stand.Copy once
        /// per test.
        /// </summary>
        private readonly string sDir = Stand.Copy("data");

        [Fact]
        public void ReadersFillTheDefinitions()
        {
            string sErrorMsg = "", sMsg = "";
            TestDef testDef = new TestDef();
            Assert.True(new SetUpTest().ReadFile(Path.Combine(sDir, "Test.td"), testDef, ref sErrorMsg));
            // Test.td declares two devices, so index 1 in the arrays below is the second device.
            Assert.Equal(2, testDef.nNumDev);
            Assert.True(testDef.bIsDsa);
            Assert.True(testDef.bSecOrderForDsa);
            Assert.Equal("127.0.0.3", testDef.sIpAdd[1]);
            Assert.Equal("Mod.md", testDef.sModFileName[1, 0]);

            ModDef modDef = new ModDef();
            Assert.True(new SetUpMod().ReadFile(Path.Combine(sDir, "Mod.md"), modDef, ref sErrorMsg, ref sMsg));
            Assert.Equal("Gauge.pd", modDef.sPortFileNames[1]);
            Assert.Equal("1", modDef.s69Temps);

            PortDef portDef = new PortDef();
            Assert.True(new SetUpPort().ReadFile(Path.Combine(sDir, "Gauge.pd"), portDef, ref sErrorMsg));
            Assert.Equal("Gauge", portDef.sType);
            // sPosCal always has nine entries, and the positions the file leaves unused come back
            // as "x".
            Assert.Equal(new[] { "2.5", "10", "x", "x", "x", "x", "x", "x", "x" }, portDef.sPosCal);

            TempDef tempDef = new TempDef();
            Assert.True(new SetUpTemp().ReadFile(Path.Combine(sDir, "Temp.tmd"), tempDef, ref sErrorMsg));
            // Only the first two temperature points are compared; the validation temperature is a
            // separate field.
            Assert.Equal(new[] { "10", "40" }, new[] { tempDef.sTempPoints[0], tempDef.sTempPoints[1] });
            Assert.Equal("25", tempDef.sValTempPoint);

            DoDef doDef = new DoDef();
            Assert.True(new SetUpDout().ReadFile(Path.Combine(sDir, "Dout.dod"), doDef));
            Assert.Equal("Ethernet CPM", doDef.sCmdTarget);
            Assert.Equal("127.0.0.4", doDef.sDevIpAdd);

            OvenDef ovenDef = new OvenDef();
            Assert.True(new SetUpOven().ReadFile(Path.Combine(sDir, "Oven.ovd"), ovenDef));
            Assert.Equal("SETTEMP", ovenDef.sSetTemp);
            Assert.Equal("5025", ovenDef.sNetPort);
        }

        /// <summary>
        /// "-" and empty names, empty points and outputs, and the end of the file all read as
        /// the values the callers treat as empty; devices past nNumDev are cleared.
        /// </summary>
        [Fact]
        public void EmptyFieldsReadAsTheEmptyValues()
        {
            string sErrorMsg = "", sMsg = "";
            TestDef testDef = new TestDef();
            // A third device address is preset so the test can see the reader clear slot 2, which
            // lies past the file's two devices.
            testDef.sIpAdd[2] = "10.0.0.9";
            new SetUpTest().ReadFile(Path.Combine(sDir, "Test.td"), testDef, ref sErrorMsg);
            // Empty names read as a single space, while cleared slots and fields the file never
            // sets read as "".
            Assert.Equal(" ", testDef.sDoDef2);
            Assert.Equal(" ", testDef.sModFileName[0, 1]);
            Assert.Equal(" ", testDef.sModFileName[1, 7]);
            Assert.Equal("", testDef.sIpAdd[2]);
            // Module serial numbers are not in Test.td; RunTests shows Device.GetListP filling
            // them from the device.
            Assert.Equal("", testDef.sModSn[0, 0]);

            // Without its last line the module keeps the temperature planes preset.
            ModDef modDef = new ModDef();
            // The value is preset so the test can tell the reader kept it when the 69Temps line is
            // gone.
            modDef.s69Temps = "2";
            File.WriteAllLines(Path.Combine(sDir, "Mod.md"), File.ReadAllLines(Path.Combine(sDir, "Mod.md")).Take(7));
            new SetUpMod().ReadFile(Path.Combine(sDir, "Mod.md"), modDef, ref sErrorMsg, ref sMsg);
            Assert.Equal(" ", modDef.sPortFileNames[2]);
            Assert.Equal(" ", modDef.sPortFileNames[63]);
            Assert.Equal("2", modDef.s69Temps);
            // The reader reports the value it kept through sMsg.
            Assert.Equal("69Temps=2", sMsg);

            PortDef portDef = new PortDef();
            new SetUpPort().ReadFile(Path.Combine(sDir, "Diff.pd"), portDef, ref sErrorMsg);
            Assert.Equal("x", portDef.sPosVal[0]);

            DoDef doDef = new DoDef();
            new SetUpDout().ReadFile(Path.Combine(sDir, "Dout.dod"), doDef);
            Assert.Equal(" ", doDef.sCalDef);
            Assert.Equal(new[] { "1", "2", "0", "2" }, new[] { doDef.sCalModeDout[0], doDef.sCalModeDout[1], doDef.sCalModeDout[2], doDef.sPuModeDout[11] });
            // A calibration sequence the file leaves unset reads as "".
            Assert.Equal("", doDef.sCalSeq1);

            OvenDef ovenDef = new OvenDef();
            new SetUpOven().ReadFile(Path.Combine(sDir, "Oven.ovd"), ovenDef);
            Assert.Equal("\r\n", ovenDef.sEol);
        }

        [Fact]
        public void BadFilesFailWithTheirMessage()
        {
            string sErrorMsg = "";
            Assert.False(new SetUpTest().ReadFile(Path.Combine(sDir, "None.td"), new TestDef(), ref sErrorMsg));
            Assert.Contains("None.td", sErrorMsg);

            // Nine devices do not fit the eight device slots.
            string[] sLines = File.ReadAllLines(Path.Combine(sDir, "Test.td"));
            // The fourth line holds the device count, and 9 exceeds the eight device slots.
            sLines[3] = "9";
            File.WriteAllLines(Path.Combine(sDir, "Test.td"), sLines);
            Assert.False(new SetUpTest().ReadFile(Path.Combine(sDir, "Test.td"), new TestDef(), ref sErrorMsg));
            // sErrorMsg still holds the None.td message, so checking only its end passes whether
            // the reader replaces or appends.
            Assert.EndsWith("Description 2 ", sErrorMsg);

            // The Dout reader takes no message argument, so a missing file shows only as false.
            Assert.False(new SetUpDout().ReadFile(Path.Combine(sDir, "None.dod"), new DoDef()));
        }
    }
}
