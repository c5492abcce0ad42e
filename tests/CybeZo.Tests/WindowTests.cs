using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CybeZo.Tests
{
    /// <summary>
    /// The windows a user works with outside a run: the main window's tree, the calibrator
    /// editor, Nav's stage switches and the loop test.
    /// </summary>
    public class WindowTests
    {
        [Fact]
        public void OpeningATestShowsItsTreeAndTheFirstFileThatFails()
        {
            string sDir = Stand.Copy("FieldRad");
            Stand.Ui(delegate
            {
                Main main = new Main();
                main.Show();
                TreeView tree = Stand.Find<TreeView>(main, "treeView1");

                main.OpenTest(Path.Combine(sDir, "FieldRad.td"));
                TreeNode test = tree.Nodes.Cast<TreeNode>().Single();
                Assert.Equal("TEST: " + Path.Combine(sDir, "FieldRad.td"), test.Text);
                // Keeps each child's text up to and including its first space, so "MODULE: x.md"
                // becomes "MODULE: " and the order of the two modules and the DOUT node can be
                // checked without their paths.
                Assert.Equal(new[] { "MODULE: ", "MODULE: ", "DOUT: " }, test.Nodes.Cast<TreeNode>().Select(n => n.Text.Substring(0, n.Text.IndexOf(' ') + 1)));
                Assert.Equal(new[] { "PORT: " + sDir + "\\Diff15.pd", "PORT: " + sDir + "\\Gauge15.pd" }, test.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal("CAL: " + sDir + "\\CalNet15.cd", test.Nodes[0].Nodes[0].Nodes[0].Text);

                // With RadB.md gone, the failing module is the test node's last child, so the DOUT
                // node that followed it is no longer listed.
                File.Delete(Path.Combine(sDir, "RadB.md"));
                main.OpenTest(Path.Combine(sDir, "FieldRad.td"));
                Assert.Equal("MODULE: ERROR reading file " + sDir + "\\RadB.md", tree.Nodes[0].LastNode.Text);

                // 128 port files, each with two calibration files of its own, list more than 100
                // of each.
                string[] sPort = File.ReadAllLines(Path.Combine(sDir, "Diff15.pd"));
                for (int p = 0; p < 128; p++)
                {
                    sPort[5] = "N" + p + ".cd";
                    sPort[6] = "Q" + p + ".cd";
                    File.WriteAllLines(Path.Combine(sDir, "P" + p + ".pd"), sPort);
                    File.Copy(Path.Combine(sDir, "CalNet15.cd"), Path.Combine(sDir, sPort[5]));
                    File.Copy(Path.Combine(sDir, "CalNet15.cd"), Path.Combine(sDir, sPort[6]));
                }
                foreach (string sMod in new[] { "RadA.md", "RadB.md" })
                {
                    // RadA.md lists P0 to P63 and RadB.md lists P64 to P127, which also puts back
                    // the RadB.md deleted above.
                    int nFirst = sMod == "RadA.md" ? 0 : 64;
                    File.WriteAllLines(Path.Combine(sDir, sMod), new[] { sMod, "", "ZOC33", "64" }.Concat(Enumerable.Range(nFirst, 64).Select(p => "P" + p + ".pd")));
                }
                main.OpenTest(Path.Combine(sDir, "FieldRad.td"));
                // Only MODULE children are collected, so the DOUT node's children do not count
                // toward the 128 ports.
                TreeNode[] ports = tree.Nodes[0].Nodes.Cast<TreeNode>().Where(n => n.Text.StartsWith("MODULE")).SelectMany(n => n.Nodes.Cast<TreeNode>()).ToArray();
                Assert.Equal(128, ports.Length);
                Assert.Equal(256, ports.Sum(n => n.Nodes.Count));

                // A missing test file gives one root node that carries the message, not an
                // exception.
                main.OpenTest(Path.Combine(sDir, "None.td"));
                Assert.Equal("TEST: Test file " + Path.Combine(sDir, "None.td") + " not found", tree.Nodes.Cast<TreeNode>().Single().Text);
                main.Close();
            });
        }

        [Fact]
        public void CalibratorDefinitionSavesAndReadsBack()
        {
            string sFile = Path.Combine(Stand.Copy("FieldRad"), "CalNet15.cd");
            Stand.Ui(delegate
            {
                SetUpCal setUpCal = new SetUpCal();
                CalDef calDef = new CalDef(), copy = new CalDef();
                string sErrorMsg = "";
                Assert.True(setUpCal.ReadFile(sFile, calDef, ref sErrorMsg));
                setUpCal.SetControls(calDef);
                string sCopy = Path.Combine(Path.GetDirectoryName(sFile), "Copy.cd");
                // The definition is taken from the controls under the new path before writing,
                // which is why the read-back copy's sFileName is "Copy.cd".
                setUpCal.CopyControlToDef(sCopy);
                setUpCal.WriteToFile(sCopy);
                Assert.True(setUpCal.ReadFile(sCopy, copy, ref sErrorMsg));
                Assert.Equal("Copy.cd", copy.sFileName);
                // The first line is left out; every line after it must match, so the round trip
                // keeps the rest of the file as it was.
                Assert.Equal(File.ReadAllLines(sFile).Skip(1), File.ReadAllLines(sCopy).Skip(1));
                Assert.Equal(calDef.sNetIp + calDef.sNetPort + calDef.sType, copy.sNetIp + copy.sNetPort + copy.sType);
            });
        }

        /// <summary>
        /// Close is refused while required fields are empty, and goes through once they are
        /// filled (after the save question).
        /// </summary>
        [Fact]
        public void CalibratorEditorClosesOnlyWithTheRequiredFields()
        {
            Stand.Ui(delegate
            {
                SetUpCal setUpCal = new SetUpCal();
                setUpCal.Show();
                Button btnClose = Stand.Find<Button>(setUpCal, "btnClose");
                string sAsked = "";
                // Closes every visible form other than the editor and records its caption, which
                // is how each message box is dismissed from the Pump tick.
                Action answer = delegate
                {
                    foreach (Form f in Stand.Open<Form>().Where(f => f != setUpCal))
                    {
                        sAsked += f.Text + ";";
                        f.Close();
                    }
                };
                // Queued rather than called, so the modal dialog opens inside Pump's DoEvents loop
                // and the tick can close it; a direct PerformClick would block before Pump starts.
                setUpCal.BeginInvoke(new MethodInvoker(btnClose.PerformClick));
                Stand.Pump(() => sAsked != "", 10, answer);
                Assert.Equal("Calibrator Definition Error;", sAsked);
                Assert.True(setUpCal.Visible);

                Stand.Find<TextBox>(setUpCal, "txtMmp").Text = "15";
                Stand.Find<TextBox>(setUpCal, "txtDwellTime").Text = "1";
                Stand.Find<TextBox>(setUpCal, "txtStability").Text = "0.05";

                // Yes to the save question, then Cancel in the save dialog: the window stays open.
                sAsked = "";
                setUpCal.BeginInvoke(new MethodInvoker(btnClose.PerformClick));
                // The & of a mnemonic is stripped before matching; the first dialog gets Yes to
                // the save question and the save dialog gets Cancel, and Pump ends once a caption
                // containing "Save" is recorded.
                Stand.Pump(() => sAsked.Contains("Save"), 10, delegate
                {
                    foreach (Form f in Stand.Open<Form>().Where(f => f != setUpCal))
                    {
                        sAsked += f.Text + ";";
                        Button btnAnswer = f.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Yes" || b.Text.Replace("&", "") == "Cancel");
                        if (btnAnswer != null) btnAnswer.PerformClick(); else f.Close();
                    }
                });
                // Waits until the save dialog has closed and only the editor is left.
                Stand.Pump(() => Stand.Open<Form>().Length == 1, 10);
                Assert.True(setUpCal.Visible);

                sAsked = "";
                setUpCal.BeginInvoke(new MethodInvoker(btnClose.PerformClick));
                Stand.Pump(() => !setUpCal.Visible, 10, answer);
                // This time the question is only closed, without clicking any button, and the
                // editor still closes, having asked nothing else.
                Assert.Equal("Yes or No?;", sAsked);
            });
        }

        [Fact]
        public void NavClicksSwitchTheStagesOfTheTaskList()
        {
            Stand.Ui(delegate
            {
                TaskList taskList = new TaskList();
                Nav nav = new Nav(taskList);
                // After these three clicks all three flags read false; a further click on labCal
                // sets bCal alone.
                Stand.Click(Stand.Find<Label>(nav, "labAsReceived"));
                Stand.Click(Stand.Find<Label>(nav, "labCal"));
                Stand.Click(Stand.Find<Label>(nav, "labVal"));
                Assert.Equal(new[] { false, false, false }, new[] { taskList.bAsReceived, taskList.bCal, taskList.bVal });
                Stand.Click(Stand.Find<Label>(nav, "labCal"));
                Assert.Equal(new[] { false, true, false }, new[] { taskList.bAsReceived, taskList.bCal, taskList.bVal });
                // Compared as ARGB values because Color equality also compares names, which two
                // equal colours can differ in.
                Assert.Equal(SystemColors.GrayText.ToArgb(), Stand.Find<Label>(nav, "labValZeroCal").ForeColor.ToArgb());
            });
        }

        [Fact]
        public void LoopTestCountsRepliesAndShowsTheFirstError()
        {
            Stand.BenchUp();
            Stand.Ui(delegate
            {
                LoopTest loopTest = new LoopTest();
                loopTest.Show();
                TextBox txtLoopCnt = Stand.Find<TextBox>(loopTest, "txtLoopCnt");
                TextBox txtError = Stand.Find<TextBox>(loopTest, "txtError");
                int nCount = 0;

                // Never connected, the first pass gets nothing back.
                Stand.Find<Button>(loopTest, "btnStart").PerformClick();
                Stand.Pump(() => txtError.Text != "", 10);
                Assert.Equal("Null return string", txtError.Text);

                txtError.Text = "";
                Stand.Find<TextBox>(loopTest, "txtIpAddress").Text = "127.0.0.2";
                Stand.Find<Button>(loopTest, "btnConnect").PerformClick();
                Assert.Equal("Connected to 127.0.0.2", loopTest.Text);
                Stand.Find<TextBox>(loopTest, "txtCommand").Text = "STATUS";
                Stand.Find<Button>(loopTest, "btnStart").PerformClick();
                // TryParse keeps the wait going while the count box is empty or not yet a number;
                // three replies are enough.
                Stand.Pump(() => int.TryParse(txtLoopCnt.Text, out nCount) && nCount >= 3, 10);
                Stand.Find<Button>(loopTest, "btnStop").PerformClick();
                Assert.Equal("", txtError.Text);
                Assert.Contains("STATUS: READY", Stand.Find<TextBox>(loopTest, "txtReturn").Text);

                // After Disconnect, Start gets nothing back as before any Connect, and Connect works again.
                Stand.Find<Button>(loopTest, "btnConnect").PerformClick();
                Assert.Equal("No connection", loopTest.Text);
                Stand.Find<Button>(loopTest, "btnStart").PerformClick();
                Stand.Pump(() => txtError.Text != "", 10);
                Assert.Equal("Null return string", txtError.Text);
                Stand.Find<Button>(loopTest, "btnConnect").PerformClick();
                Assert.Equal("Connected to 127.0.0.2", loopTest.Text);
                loopTest.Close();
            });
        }
    }
}
