/*
 * Shows, in a borderless form, the tree of setup files that one test file depends on. Generate
 * reads the test file, then for each of the test's devices and channels the module file it names,
 * each module's port files, each port's negative and positive calibration files, and finally up to
 * two digital output definitions with their calibration files, adding a node for each under its
 * parent. A file's full path appears in the tree only the first time it is met; a repeated module
 * or port is still read, but its children are not walked again. The first file that fails to read
 * gets an error node, the tree is expanded and Generate returns.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace CybeZo
{
    /// <summary>
    /// The form holds only a label and the tree view; all content is built by Generate, which
    /// clears the tree first, so calling it again replaces the tree rather than adding to it.
    /// </summary>
    public class SetUpTree : System.Windows.Forms.Form
    {
        /// <summary>
        /// Directory of the test file with a trailing backslash, set by each Generate call; every
        /// file name read from the test, module, port and DOUT files is taken as relative to it.
        /// </summary>
        private string sBaseDir;

        /// <summary>
        /// Released in Dispose only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds the file tree; Generate clears it and adds one root test node, with every other
        /// node somewhere below that root.
        /// </summary>
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.Label label1;

        public SetUpTree()
        {
            // Creates and lays out the label and the tree view, which Generate needs, so the form
            // must be constructed before Generate is called.
            InitializeComponent();
        }

        /// <summary>
        /// Fills the caller's testDef from the test file. For each device and channel with a module
        /// name, it puts a freshly read ModDef into modDef[dev, ch], and every other slot of the 8
        /// by 8 array is left null. Port, calibration and DOUT definitions are read into objects
        /// local to this call, and only their file names survive, as tree nodes. Nothing is
        /// returned, so success or the first failure shows only in the tree.
        /// </summary>
        public void Generate(string sTestFileName, SetUpTest setUpTest, TestDef testDef, SetUpMod setUpMod, ModDef[,] modDef)
        {
            // New readers and a local port array are made on every call, so port, calibration and
            // DOUT data read here does not outlive the call.
            SetUpPort setUpPort = new SetUpPort();
            // One slot per device, module and port (8 × 8 × 64), indexed in the same way as the
            // loops below.
            PortDef[,,] portDef = new PortDef[8, 8, 64];
            SetUpCal setUpCal = new SetUpCal();
            SetUpDout setUpDout = new SetUpDout();
            DoDef doDef = new DoDef();

            // Passed by reference to the test, module, port and calibration readers. Before each
            // module, port and calibration read it is set to that file's path followed by the
            // device, channel and port numbers.
            string sErrorMsg = "";

            // Clearing first makes every call rebuild the tree from nothing.
            treeView1.Nodes.Clear();

            Console.WriteLine("SetUpTree Generate sTestFileName " + sTestFileName);

            // A missing test file ends the call with a single root node saying so. This happens
            // before modDef is cleared, so the caller's module definitions from an earlier call
            // stay in place.
            if (!File.Exists(sTestFileName))
            {
                treeView1.Nodes.Clear();
                TreeNode tn = new TreeNode();
                tn.Name = "tdNode";
                tn.Text = "TEST: Test file " + sTestFileName + " not found";
                treeView1.Nodes.Add(tn);
                return;
            }

            // Full paths already placed in the tree, one list per file kind. A name is added only
            // the first time it is seen. Each list holds as many names as the test can name: 8
            // devices × 8 modules, 64 ports a module and two calibration files a port.
            string[] sUsedModFileNames = new string[100];
            int nNumUsedMods = 0;

            string[] sUsedPortFileNames = new string[8 * 8 * 64];
            int nNumUsedPorts = 0;

            string[] sUsedCalFileNames = new string[8 * 8 * 64 * 2];
            int nNumUsedCals = 0;

            string[] sUsedDoDefFileNames = new string[10];
            int nNumUsedDoDefs = 0;

            // Clears every module slot in the caller's array, so after the call a non-null entry
            // means that module was read by this call.
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    modDef[i, j] = null;
                    for (int k = 0; k < 64; k++)
                    {
                        portDef[i, j, k] = null;
                    }
                }
            }

            // For a test file C:\Tests\run.tst the base is C:\Tests\, and a module named mod1.mdf
            // is then read from C:\Tests\mod1.mdf.
            sBaseDir = Path.GetDirectoryName(sTestFileName) + @"\";
            Console.WriteLine("Setup path is " + sBaseDir);

            Console.WriteLine("Reading Test " + sTestFileName);
            // The test file must be read before anything else, because the device count, module
            // names and DOUT names all come from testDef. On failure the tree holds only an error
            // root.
            if (!setUpTest.ReadFile(sTestFileName, testDef, ref sErrorMsg))
            {
                TreeNode tn = new TreeNode();
                tn.Name = "tdNode";
                tn.Text = "TEST: ERROR reading file " + sTestFileName;
                treeView1.Nodes.Add(tn);
                return;
            }
            // Root node; module and DOUT nodes hang from t.
            TreeNode t = new TreeNode();
            t.Name = "tdNode";
            t.Text = "TEST: " + sTestFileName;
            treeView1.Nodes.Add(t);

            // Walks only the first nNumDev devices, but always all 8 channels of each.
            for (int dev = 0; dev < testDef.nNumDev; dev++)
            {
                for (int ch = 0; ch < 8; ch++)
                {
                    // A module slot counts as empty when it is a single space or the empty string.
                    if (testDef.sModFileName[dev, ch] != " " && testDef.sModFileName[dev, ch] != "")
                    {
                        Console.WriteLine("Reading module " + sBaseDir + testDef.sModFileName[dev, ch] + " " + dev.ToString() + " " + ch.ToString());
                        sErrorMsg = sBaseDir + testDef.sModFileName[dev, ch] + " " + dev.ToString() + " " + ch.ToString();
                        modDef[dev, ch] = new ModDef();
                        string sMsg = "";
                        // The module is read before the duplicate check. A module file named by
                        // several channels is therefore parsed once per channel, and each modDef
                        // slot gets its own ModDef. A read failure stops the whole build with an
                        // error node under the root.
                        if (!setUpMod.ReadFile(sBaseDir + testDef.sModFileName[dev, ch], modDef[dev, ch], ref sErrorMsg, ref sMsg))
                        {
                            TreeNode tn = new TreeNode();
                            tn.Name = "mdNode";
                            tn.Text = "MODULE: ERROR reading file " + sBaseDir + testDef.sModFileName[dev, ch];
                            t.Nodes.Add(tn);
                            treeView1.ExpandAll();
                            return;
                        }
                        // Linear search of the paths listed so far. The comparison is on the
                        // joined full path and is case sensitive, so names that differ only in
                        // case count as different files.
                        bool bUnique = true;
                        for (int u = 0; u < nNumUsedMods; u++)
                        {
                            if (sUsedModFileNames[u] == sBaseDir + testDef.sModFileName[dev, ch])
                            {
                                bUnique = false;
                                Console.WriteLine("Not unique " + sBaseDir + testDef.sModFileName[dev, ch]);
                                break;
                            }
                        }
                        // Only a first-seen module gets a node and has its ports walked; for a
                        // repeat, its ports and their calibration files are not read again.
                        if (bUnique)
                        {
                            Console.WriteLine("Found unique " + sBaseDir + testDef.sModFileName[dev, ch]);

                            sUsedModFileNames[nNumUsedMods] = sBaseDir + testDef.sModFileName[dev, ch];
                            nNumUsedMods ++;

                            TreeNode tn = new TreeNode();
                            tn.Name = "mdNode";
                            tn.Text = "MODULE: " + sBaseDir + testDef.sModFileName[dev, ch];
                            t.Nodes.Add(tn);

                            // Up to 64 port slots per module; blank ones are skipped by the same
                            // single-space-or-empty rule.
                            for (int port = 0; port < 64; port++)
                            {
                                if (modDef[dev, ch].sPortFileNames[port] != " " && modDef[dev, ch].sPortFileNames[port] != "")
                                {
                                    Console.WriteLine("Reading port " + sBaseDir + modDef[dev, ch].sPortFileNames[port] + " " + dev.ToString() + " " + ch.ToString() + " " + port.ToString());
                                    sErrorMsg = sBaseDir + modDef[dev, ch].sPortFileNames[port] + " " + dev.ToString() + " " + ch.ToString() + " " + port.ToString();
                                    portDef[dev, ch, port] = new PortDef();
                                    // As with modules, the port file is read before the duplicate
                                    // check. A port file shared by several modules is parsed each
                                    // time, but it is listed, with its calibration files, only
                                    // under the first module that names it. A failure puts the
                                    // error node under the module node.
                                    if (!setUpPort.ReadFile(sBaseDir + modDef[dev, ch].sPortFileNames[port], portDef[dev, ch, port], ref sErrorMsg))
                                    {
                                        TreeNode tp = new TreeNode();
                                        tp.Name = "pdNode";
                                        tp.Text = "PORT: ERROR reading file " + sBaseDir + modDef[dev, ch].sPortFileNames[port];
                                        tn.Nodes.Add(tp);
                                        treeView1.ExpandAll();
                                        return;
                                    }
                                    bool bUniqueP = true;
                                    for (int u = 0; u < nNumUsedPorts; u++)
                                    {
                                        if (sUsedPortFileNames[u] == sBaseDir + modDef[dev, ch].sPortFileNames[port])
                                        {
                                            bUniqueP = false;
                                            break;
                                        }
                                    }
                                    if (bUniqueP)
                                    {
                                        Console.WriteLine("Found unique port " + sBaseDir + modDef[dev, ch].sPortFileNames[port]);

                                        sUsedPortFileNames[nNumUsedPorts] = sBaseDir + modDef[dev, ch].sPortFileNames[port];
                                        nNumUsedPorts ++;

                                        TreeNode tp = new TreeNode();
                                        tp.Name = "pdNode";
                                        tp.Text = "PORT: " + sBaseDir + modDef[dev, ch].sPortFileNames[port];
                                        tn.Nodes.Add(tp);

                                        // Negative and positive calibration files share one list.
                                        // A file used for both sides, or by several ports, is
                                        // listed once, under the first port and side that names
                                        // it.
                                        if (portDef[dev, ch, port].sNegCalFileName != " " && portDef[dev, ch, port].sNegCalFileName != "")
                                        {
                                            Console.WriteLine("Reading neg cal file " + sBaseDir + portDef[dev, ch, port].sNegCalFileName + " " + dev.ToString() + " " + ch.ToString() + " " + port.ToString());
                                            sErrorMsg = sBaseDir + portDef[dev, ch, port].sNegCalFileName + " " + dev.ToString() + " " + ch.ToString() + " " + port.ToString();
                                            CalDef calDef = new CalDef();
                                            // The calibration file is parsed into a throwaway
                                            // CalDef only to prove that it reads; a failure is
                                            // shown under the port node and ends the build.
                                            if (!setUpCal.ReadFile(sBaseDir + portDef[dev, ch, port].sNegCalFileName, calDef, ref sErrorMsg))
                                            {
                                                TreeNode tnc = new TreeNode();
                                                tnc.Name = "ncdNode";
                                                tnc.Text = "CAL: ERROR reading file " + sBaseDir + portDef[dev, ch, port].sNegCalFileName;
                                                tp.Nodes.Add(tnc);
                                                treeView1.ExpandAll();
                                                return;
                                            }
                                            bool bUniqueC = true;
                                            for (int u = 0; u < nNumUsedCals; u++)
                                            {
                                                if (sUsedCalFileNames[u] == sBaseDir + portDef[dev, ch, port].sNegCalFileName)
                                                {
                                                    bUniqueC = false;
                                                    break;
                                                }
                                            }
                                            if (bUniqueC)
                                            {
                                                Console.WriteLine("Found unique cal a " + sBaseDir + portDef[dev, ch, port].sNegCalFileName);

                                                sUsedCalFileNames[nNumUsedCals] = sBaseDir + portDef[dev, ch, port].sNegCalFileName;
                                                nNumUsedCals ++;

                                                TreeNode tnc = new TreeNode();
                                                tnc.Name = "ncdNode";
                                                tnc.Text = "CAL: " + sBaseDir + portDef[dev, ch, port].sNegCalFileName;
                                                tp.Nodes.Add(tnc);

                                            }
                                        }
                                        // Same steps as the negative file, with the node name
                                        // pcdNode instead of ncdNode.
                                        if (portDef[dev, ch, port].sPosCalFileName != " " && portDef[dev, ch, port].sPosCalFileName != "")
                                        {
                                            Console.WriteLine("Reading pos cal file " + sBaseDir + portDef[dev, ch, port].sPosCalFileName + " " + dev.ToString() + " " + ch.ToString() + " " + port.ToString());
                                            sErrorMsg = sBaseDir + portDef[dev, ch, port].sPosCalFileName + " " + dev.ToString() + " " + ch.ToString() + " " + port.ToString();
                                            CalDef calDef = new CalDef();
                                            if (!setUpCal.ReadFile(sBaseDir + portDef[dev, ch, port].sPosCalFileName, calDef, ref sErrorMsg))
                                            {
                                                TreeNode tpc = new TreeNode();
                                                tpc.Name = "pcdNode";
                                                tpc.Text = "CAL: ERROR reading file " + sBaseDir + portDef[dev, ch, port].sPosCalFileName;
                                                tp.Nodes.Add(tpc);
                                                treeView1.ExpandAll();
                                                return;
                                            }
                                            bool bUniqueC = true;
                                            for (int u = 0; u < nNumUsedCals; u++)
                                            {
                                                if (sUsedCalFileNames[u] == sBaseDir + portDef[dev, ch, port].sPosCalFileName)
                                                {
                                                    bUniqueC = false;
                                                    break;
                                                }
                                            }
                                            if (bUniqueC)
                                            {
                                                Console.WriteLine("Found unique cal b " + sBaseDir + portDef[dev, ch, port].sPosCalFileName);

                                                sUsedCalFileNames[nNumUsedCals] = sBaseDir + portDef[dev, ch, port].sPosCalFileName;
                                                nNumUsedCals ++;

                                                TreeNode tpc = new TreeNode();
                                                tpc.Name = "pcdNode";
                                                tpc.Text = "CAL: " + sBaseDir + portDef[dev, ch, port].sPosCalFileName;
                                                tp.Nodes.Add(tpc);

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The first digital output definition is handled only after all devices are walked, so
            // its node follows the module nodes under the root. Blank again means a single space
            // or the empty string.
            if (testDef.sDoDef != " " && testDef.sDoDef != "")
            {
                Console.WriteLine("Reading module " + sBaseDir + testDef.sDoDef);
                // Fills the one doDef object that both DOUT blocks share.
                if (!setUpDout.ReadFile(sBaseDir + testDef.sDoDef, doDef))
                {
                    TreeNode tn = new TreeNode();
                    tn.Name = "ddNode";
                    tn.Text = "DOUT: ERROR reading file " + sBaseDir + testDef.sDoDef;
                    t.Nodes.Add(tn);
                    treeView1.ExpandAll();
                    return;
                }
                bool bUnique = true;
                for (int u = 0; u < nNumUsedDoDefs; u++)
                {
                    if (sUsedDoDefFileNames[u] == sBaseDir + testDef.sDoDef)
                    {
                        bUnique = false;
                        Console.WriteLine("Not unique " + sBaseDir + testDef.sDoDef);
                        break;
                    }
                }
                if (bUnique)
                {
                    Console.WriteLine("Found unique " + sBaseDir + testDef.sDoDef);

                    sUsedDoDefFileNames[nNumUsedDoDefs] = sBaseDir + testDef.sDoDef;
                    nNumUsedDoDefs ++ ;

                    TreeNode tn = new TreeNode();
                    tn.Name = "ddNode";
                    tn.Text = "DOUT: " + sBaseDir + testDef.sDoDef;
                    t.Nodes.Add(tn);

                    // This calibration file is only listed, not opened. It shares the port
                    // calibration list, so a file already shown under a port is not shown again
                    // here.
                    if (doDef.sCalDef != " " && doDef.sCalDef != "")
                    {
                        Console.WriteLine("Reading do cal file " + sBaseDir + doDef.sCalDef);
                        sErrorMsg = sBaseDir + doDef.sCalDef;

                        bool bUniqueC = true;
                        for (int u = 0; u < nNumUsedCals; u++)
                        {
                            if (sUsedCalFileNames[u] == sBaseDir + doDef.sCalDef)
                            {
                                bUniqueC = false;
                                break;
                            }
                        }
                        if (bUniqueC)
                        {
                            Console.WriteLine("Found unique cal c " + sBaseDir + doDef.sCalDef);

                            sUsedCalFileNames[nNumUsedCals] = sBaseDir + doDef.sCalDef;
                            nNumUsedCals ++;

                            TreeNode tnc = new TreeNode();
                            tnc.Name = "cdNode";
                            tnc.Text = "CAL: " + sBaseDir + doDef.sCalDef;
                            tn.Nodes.Add(tnc);

                        }
                    }
                }
            }

            // The optional second DOUT definition is read into the same doDef as the first. Its
            // path is compared with the first one's, so naming the same file twice lists it once.
            if (testDef.sDoDef2 != " " && testDef.sDoDef2 != "")
            {
                Console.WriteLine("Reading 2 module " + sBaseDir + testDef.sDoDef2);
                sErrorMsg = sBaseDir + testDef.sDoDef2;

                if (!setUpDout.ReadFile(sBaseDir + testDef.sDoDef2, doDef))
                {
                    TreeNode tn = new TreeNode();
                    tn.Name = "ddNode";
                    tn.Text = "DOUT: ERROR reading file " + sBaseDir + testDef.sDoDef2;
                    t.Nodes.Add(tn);
                    treeView1.ExpandAll();
                    return;
                }
                bool bUnique = true;
                for (int u = 0; u < nNumUsedDoDefs; u++)
                {
                    if (sUsedDoDefFileNames[u] == sBaseDir + testDef.sDoDef2)
                    {
                        bUnique = false;
                        Console.WriteLine("Not unique " + sBaseDir + testDef.sDoDef2);
                        break;
                    }
                }
                if (bUnique)
                {
                    Console.WriteLine("Found 2 unique " + sBaseDir + testDef.sDoDef2);

                    sUsedDoDefFileNames[nNumUsedDoDefs] = sBaseDir + testDef.sDoDef2;
                    nNumUsedDoDefs++;

                    TreeNode tn = new TreeNode();
                    tn.Name = "ddNode";
                    tn.Text = "DOUT: " + sBaseDir + testDef.sDoDef2;
                    t.Nodes.Add(tn);

                    if (doDef.sCalDef != " " && doDef.sCalDef != "")
                    {
                        Console.WriteLine("Reading do cal file " + sBaseDir + doDef.sCalDef);
                        sErrorMsg = sBaseDir + doDef.sCalDef;

                        bool bUniqueC = true;
                        for (int u = 0; u < nNumUsedCals; u++)
                        {
                            if (sUsedCalFileNames[u] == sBaseDir + doDef.sCalDef)
                            {
                                bUniqueC = false;
                                break;
                            }
                        }
                        if (bUniqueC)
                        {
                            // In this block the calibration file must exist on disk before it is
                            // listed; a missing file adds an error node under the DOUT node and
                            // ends the build.
                            if (!File.Exists(sBaseDir + doDef.sCalDef))
                            {
                                Console.WriteLine("ERROR: Opening calibration file definition " + sBaseDir + doDef.sCalDef);
                                TreeNode tncErr = new TreeNode();
                                tncErr.Name = "cdNode";
                                tncErr.Text = "CAL: ERROR reading file " + sBaseDir + doDef.sCalDef;
                                tn.Nodes.Add(tncErr);
                                treeView1.ExpandAll();
                                return;
                            }
                            Console.WriteLine("Found unique cal d " + sBaseDir + doDef.sCalDef);

                            sUsedCalFileNames[nNumUsedCals] = sBaseDir + doDef.sCalDef;
                            nNumUsedCals ++;

                            TreeNode tnc = new TreeNode();
                            tnc.Name = "cdNode";
                            tnc.Text = "CAL: " + sBaseDir + doDef.sCalDef;
                            tn.Nodes.Add(tnc);

                        }
                    }
                }
            }
            
            // Reached only when every file has been read. Expanding is the only way the whole tree
            // becomes visible, because the plus/minus buttons are turned off in
            // InitializeComponent.
            treeView1.ExpandAll();
        }

        /// <summary>
        /// Standard form disposal: components are released only on an explicit dispose, and then
        /// the base Form releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.BackColor = System.Drawing.SystemColors.Control;
            this.treeView1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.treeView1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeView1.Location = new System.Drawing.Point(18, 44);
            this.treeView1.Margin = new System.Windows.Forms.Padding(4);
            this.treeView1.Name = "treeView1";
            this.treeView1.ShowPlusMinus = false;
            this.treeView1.Size = new System.Drawing.Size(715, 365);
            this.treeView1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(122, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "Active File Tree:";
            // 
            // SetUpTree
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(746, 425);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.treeView1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "SetUpTree";
            this.Text = "SetUpTree";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
