/*
 * A Windows Forms dialogue edits one calibrator definition, a set of string fields held in a
 * CalDef object, and loads or stores it as a fourteen-line .cd text file. SetControls pushes a
 * CalDef into the controls, CopyControlToDef pulls the controls back into it, and WriteToFile and
 * ReadFile move it to and from disk in the same fixed line order. The change handlers set
 * bPromptForSave, while bInit is raised during SetControls so the interface-compatibility checks
 * stay silent while values are loaded. The Save and Close buttons first run DefinitionValidate,
 * and each time the form becomes visible it resets to empty defaults.
 */
namespace CybeZo
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// Class <c>SetUpCal</c> manages the form window to setup a calibrator
    /// </summary>

    public class SetUpCal : System.Windows.Forms.Form
    {
        /// <summary>
        /// True of changed made since last save
        /// </summary>
        private bool bPromptForSave;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Group to define calibrator
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox1;

        /// <summary>
        /// List of calibrators
        /// </summary>
        private System.Windows.Forms.ListBox lstType;

        /// <summary>
        /// Calibrator Type
        /// </summary>
        private System.Windows.Forms.Label label2;

        /// <summary>
        /// Description
        /// </summary>
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// Description field
        /// </summary>
        private System.Windows.Forms.TextBox txtDesc;

        /// <summary>
        /// Object to hold definition read from file or selected from dialogue field
        /// </summary>
        private CalDef calDef = new CalDef();

        /// <summary>
        /// Group box to define communication interface to calibrator
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox2;

        /// <summary>
        /// Label for list of nominal pressure ranges
        /// </summary>
        private System.Windows.Forms.Label label4;

        /// <summary>
        /// Address label
        /// </summary>
        private System.Windows.Forms.Label label3;

        /// <summary>
        /// Device IP address box
        /// </summary>
        private System.Windows.Forms.TextBox txtDeviceIp;

        /// <summary>
        /// Label for device IP address
        /// </summary>
        private System.Windows.Forms.Label label7;

        /// <summary>
        /// Text box to set calibrator communication port
        /// </summary>
        private System.Windows.Forms.TextBox txtCommPort;

        /// <summary>
        /// Comput port number
        /// </summary>
        private System.Windows.Forms.Label label6;

        /// <summary>
        /// List of communication interfaces
        /// </summary>
        private System.Windows.Forms.ListBox lstComm;

        /// <summary>
        /// Communication label
        /// </summary>
        private System.Windows.Forms.Label label5;

        /// <summary>
        /// Group box to define actions
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox3;

        /// <summary>
        /// Trap pressure check box
        /// </summary>
        private System.Windows.Forms.CheckBox chkTrap;

        /// <summary>
        /// Text box to hold stability percentage
        /// </summary>
        private System.Windows.Forms.TextBox txtStability;

        /// <summary>
        /// Label for stability box
        /// </summary>
        private System.Windows.Forms.Label label9;

        /// <summary>
        /// Field to hold dwell time
        /// </summary>
        private System.Windows.Forms.TextBox txtDwellTime;

        /// <summary>
        /// Label for dwell time
        /// </summary>
        private System.Windows.Forms.Label label8;

        /// <summary>
        /// Flag to prevent window from initialising as a change
        /// </summary>
        private bool bInit = true;

        /// <summary>
        /// Button to open a definition file for calibrator
        /// </summary>
        private System.Windows.Forms.Button btnOpen;

        /// <summary>
        /// Button to close form
        /// </summary>
        private System.Windows.Forms.Button btnClose;

        /// <summary>
        /// Button to cancel form
        /// </summary>
        private System.Windows.Forms.Button btnCancel;

        /// <summary>
        /// Address box
        /// </summary>
        private System.Windows.Forms.NumericUpDown numCalAdd;

        /// <summary>
        /// Field to hold a list of nominal pressure ranges
        /// </summary>
        private System.Windows.Forms.ListBox lstNPR;

        /// <summary>
        /// Button to save calibrator definition
        /// </summary>
        private System.Windows.Forms.Button btnSave;

        /// <summary>
        /// Max Module Pressure label and box, then the box and label pairs for the Network
        /// interface's port and IP address; lstComm_SelectedIndexChanged enables the network pair
        /// only when Network is chosen.
        /// </summary>
        private System.Windows.Forms.Label label10;
        private TextBox txtMmp;
        private TextBox txtNetPort;
        private Label label12;
        private TextBox txtNetIp;
        private Label label11;

        /// <summary>
        /// Constructor called when form opens
        /// </summary>
        public SetUpCal()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // fill the calibrator definition object with default
            SetDefault(calDef);
            // With every field empty this clears the three lists, sets the address to 0 and the
            // trap box to unchecked, and replaces the designer's default Max Module Pressure text
            // of 15 with an empty box.
            SetControls(calDef);
        }

        /// <summary>
        /// Method <c>SetDefault</c> fills in the 
        /// calibrator definition object with the default
        /// values
        /// </summary>
        /// <param name="calDef">Calibrator definition object</param>

        private void SetDefault(CalDef calDef)
        {
            // Fields are set to empty strings rather than null because SetControls compares the
            // address, trap pressure and the three list values against "" to decide whether to
            // clear a control or select a value.
            calDef.sFileName = "";
            calDef.sDesc = "";
            calDef.sType = "";
            calDef.sCalAdd = "";
            calDef.sNpr = "";
            calDef.sComm = "";
            calDef.sComPort = "";
            calDef.sDeviceIp = "";
            calDef.sDwellTime = "";
            calDef.sStab = "";
            calDef.sTrapPress = "";
            calDef.sMmp = "";
            calDef.sNetIp = "";
            calDef.sNetPort = "";
        }

        /// <summary>
        /// Method <c>SetControls</c> sets the controls on
        /// the form to the calibrator definition object
        /// </summary>
        /// <param name="calDef">Calibrator definition object</param>

        public void SetControls(CalDef calDef)
        {
            // read the file into the dialogue
            bInit = true;
            // The title shows sFileName: empty after defaults, and only the bare file name after
            // Open, since WriteToFile stores Path.GetFileName as the first line; btnSave_Click
            // later sets the title to the full chosen path.
            this.Text = calDef.sFileName;
            // Text box
            txtDesc.Text = calDef.sDesc;
            // Calibrator address
            if (calDef.sCalAdd == "")
            {
                numCalAdd.Value = Convert.ToDecimal(0);
            }
            else
            {
                // A non-empty address must parse as a 16-bit integer inside the control's 0 to 9
                // range; Convert.ToInt16 throws on non-numeric text and the Value setter throws
                // outside that range.
                numCalAdd.Value = Convert.ToInt16(calDef.sCalAdd);
            }
            if (calDef.sNpr == "")
            {
                // Switching the list to None and back to One leaves it with no selected item, so
                // an empty stored value shows as no choice.
                lstNPR.SelectionMode = SelectionMode.None;
                lstNPR.SelectionMode = SelectionMode.One;
            }
            else
            {
                // Probes indices 0 to 11, the twelve designer items, by selecting each and
                // comparing the displayed text; each probe fires lstNPR_SelectedIndexChanged and
                // so sets bPromptForSave. The loop stops on a match, leaving that item selected;
                // with no match the last item, index 11, stays selected.
                for (int i = 0; i < 12; i++)
                {
                    lstNPR.SelectedIndex = i;
                    if (lstNPR.Text == calDef.sNpr)
                    {
                        lstNPR.SelectedItem = i;
                        break;
                    }
                }
            }


            // The interface is selected before the type while bInit is true, so
            // lstComm_SelectedIndexChanged skips its calibrator-type checks, which would otherwise
            // test whatever type was selected before loading.
            if (calDef.sComm == "")
            {
                lstComm.SelectionMode = SelectionMode.None;
                lstComm.SelectionMode = SelectionMode.One;
            }
            else
            {
                // The bound 3 matches the Serial, Device and Network items; adding an interface to
                // the designer list needs this bound and the one in the repeat further down raised
                // as well.
                for (int i = 0; i < 3; i++)
                {
                    Console.WriteLine("Comm type index is " + i);
                    lstComm.SelectedIndex = i;
                    if (lstComm.Text == calDef.sComm)
                    {
                        Console.WriteLine("Selecting type index is " + i);
                        lstComm.SelectedItem = i;
                        break;
                    }
                }
            }
            // These three blocks run after the selection loop, so they override the Enabled states
            // that lstComm_SelectedIndexChanged set while probing. Every interface's text fields
            // are filled, so none keeps the text of an earlier definition.
            txtCommPort.Text = calDef.sComPort;
            txtDeviceIp.Text = calDef.sDeviceIp;
            txtNetIp.Text = calDef.sNetIp;
            txtNetPort.Text = calDef.sNetPort;
            if (calDef.sComm == "Serial")
            {
                txtDeviceIp.Enabled = false;
                txtCommPort.Enabled = true;

                txtNetIp.Enabled = false;
                txtNetPort.Enabled = false;
            }
            if (calDef.sComm == "Device")
            {
                txtDeviceIp.Enabled = true;
                txtCommPort.Enabled = false;

                txtNetIp.Enabled = false;
                txtNetPort.Enabled = false;
            }
            if (calDef.sComm == "Network")
            {
                txtDeviceIp.Enabled = false;
                txtCommPort.Enabled = false;

                txtNetIp.Enabled = true;
                txtNetPort.Enabled = true;
            }

            txtDwellTime.Text = calDef.sDwellTime;
            txtStability.Text = calDef.sStab;
            if (calDef.sTrapPress == "")
            {
                chkTrap.Checked = false;
            }
            else
            {
                // Expects the "True" or "False" text that CopyControlToDef writes from
                // chkTrap.Checked; any other non-empty text makes Convert.ToBoolean throw a
                // FormatException.
                chkTrap.Checked = System.Convert.ToBoolean(calDef.sTrapPress);
            }
            txtMmp.Text = calDef.sMmp;
            // Selecting a type fires lstType_SelectedIndexChanged, which enables or disables the
            // communication and action controls and clears the interface selection; the loop bound
            // 6 matches the six designer items.
            if (calDef.sType == "")
            {
                lstType.SelectionMode = SelectionMode.None;
                lstType.SelectionMode = SelectionMode.One;
            }
            else
            {
                for (int i = 0; i < 6; i++)
                {
                    lstType.SelectedIndex = i;
                    if (lstType.Text == calDef.sType)
                    {
                        lstType.SelectedItem = i;
                        break;
                    }
                }
            }
            // Repeats the interface selection because the type handler just cleared it; the last
            // handler call of this pass, for the matched entry, sets the Enabled states the
            // interface fields are left with.
            if (calDef.sComm == "")
            {
                lstComm.SelectionMode = SelectionMode.None;
                lstComm.SelectionMode = SelectionMode.One;
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    Console.WriteLine("Comm type index is " + i);
                    lstComm.SelectedIndex = i;
                    if (lstComm.Text == calDef.sComm)
                    {
                        Console.WriteLine("Selecting type index is " + i);
                        lstComm.SelectedItem = i;
                        break;
                    }
                }
            }

            // From here on the interface handler again refuses combinations the selected type does
            // not support.
            bInit = false;
        }

        /// <summary>
        /// Runs for user clicks and for every probe in SetControls. For Device and Network it
        /// checks the type only when bInit is false: SPC4000 types may not use Device, and only
        /// SPC4000 types may use Network. A refused choice shows a message and returns before any
        /// Enabled state changes, while the list itself keeps the new selection.
        /// </summary>
        private void lstComm_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Set changed
            bPromptForSave = true;

            // get selected comm value
            if (lstComm.Text == "Serial")
            {
                // show com port interface
                txtDeviceIp.Enabled = false;
                // Serial has no type check and is accepted for every calibrator type.
                txtCommPort.Enabled = true;

                label6.Enabled = true;
                label7.Enabled = false;

                txtNetIp.Enabled = false;
                txtNetPort.Enabled = false;

                label11.Enabled = false;
                label12.Enabled = false;
            }

            if (lstComm.Text == "Device")
            {
                if (bInit == false)
                    if ((lstType.Text == "Automatic Gauge (SPC4000)") || (lstType.Text == "Automatic Absolute (SPC4000)"))
                    {
                        MessageBox.Show("SPC4000 calibrators do not support device interface");
                        return;
                    }
                txtDeviceIp.Enabled = true;
                txtCommPort.Enabled = false;

                label6.Enabled = false;
                label7.Enabled = true;

                txtNetIp.Enabled = false;
                txtNetPort.Enabled = false;

                label11.Enabled = false;
                label12.Enabled = false;
            }

            if (lstComm.Text == "Network")
            {
                // Any type text other than the two SPC4000 entries, including an empty one or a
                // manual type, counts as unsupported here.
                if (bInit == false)
                    if ((lstType.Text != "Automatic Gauge (SPC4000)") && (lstType.Text != "Automatic Absolute (SPC4000)"))
                    {
                        MessageBox.Show("SPC3000 calibrators do not support network interface");
                        return;
                    }
                txtDeviceIp.Enabled = false;
                txtCommPort.Enabled = false;

                label6.Enabled = false;
                label7.Enabled = false;

                txtNetIp.Enabled = true;
                txtNetPort.Enabled = true;

                label11.Enabled = true;
                label12.Enabled = true;
            }
        }

        /// <summary>
        /// Method <c>btnCancel_Click</c> is called when Cancel button pressed.
        /// </summary>
        /// <param name="sender">Control causing event</param>
        /// <param name="e">Event information</param>

        // Cancel
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            // Closes without validation or a save prompt, so any unsaved edits are dropped.
            Close();
        }

        /// <summary>
        /// Method <c>EmptyFieldsDialog</c> puts up list of fields that
        /// should not be empty
        /// </summary>
        /// <param name="sFields">String array of fields empty</param>

        private void EmptyFieldsDialog(string[] sFields)
        {
            // Each name already ends in a newline from DefinitionValidate, so every bullet lands
            // on its own line.
            string displayMessage = "The following Calibrator Definition fields may not be empty:\n\n";
            foreach (string s in sFields)
            {
                displayMessage += "\t• " + s;
            }

            // Displays the MessageBox.
            MessageBox.Show(displayMessage, "Calibrator Definition Error",
                MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Method <c>DefinitionValidate</c> checks for fields
        /// that are missing
        /// </summary>

        private string[] DefinitionValidate()
        {
            // Builds a comma-separated list in which each missing name ends with "\n,"; the split
            // on ',' drops the empty piece after the last comma. With dwell time and Max Module
            // Pressure empty, "Dwell Time in Seconds\n,Max Module Pressure\n," becomes two
            // entries. Returns null, not an empty array, when nothing is missing, and both callers
            // test for null.
            string sReturn = "";
            char[] delimiters = { ',' };
            // Dwell time and stability count only while enabled, so manual types, whose handler
            // disables these boxes, may leave them blank.
            bool bDwellTimeEmpty = txtDwellTime.Enabled == true && txtDwellTime.Text == "";
            bool bStabilityEmpty = txtStability.Enabled == true && txtStability.Text == "";
            // Max Module Pressure is reported whenever it is empty, whether or not it is enabled.
            bool bMmpEmpty = txtMmp.Text == "";
            if (bDwellTimeEmpty) sReturn += "Dwell Time in Seconds\n,";
            if (bStabilityEmpty) sReturn += "Stability Percentage\n,";
            if (bMmpEmpty) sReturn += "Max Module Pressure\n,";
            if (sReturn != "") return sReturn.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
            else return null;
        }

        // Close
        private void btnClose_Click(object sender, System.EventArgs e)
        {
            // Validation runs before the save prompt, so empty required fields keep the window
            // open even when nothing changed; Cancel closes without them being filled.
            string[] sEmpty = DefinitionValidate();
            if (sEmpty != null) { EmptyFieldsDialog(sEmpty); return; }

            if (bPromptForSave) //Changes have been made since last file save
            {
                DialogResult result = MessageBox.Show("File has been changed, do you want to save it?", "Yes or No?",
                                                      MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                // Answering No skips the save and closes, dropping the changes.
                if (result == DialogResult.Yes)
                {
                    Save();
                    // A cancelled save dialog keeps the window and its changes open
                    if (bPromptForSave) return;
                }
            }
            Close();
        }

        /// <summary>
        /// Method <c>Save</c> opens file dialog to get file
        /// name, copies dialogue to the calibrator definition object
        /// and writes it to file
        /// </summary>


        public string Save()
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.Filter = "Calibrator Definition Files (*.cd)|*.cd";

            // If the dialog is cancelled, nothing is written, bPromptForSave stays set and the
            // empty FileName is returned.
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                Console.WriteLine("Selected file name is " + saveFileDialog1.FileName);

                // The controls are copied into calDef first because WriteToFile writes from
                // calDef, not from the controls.
                CopyControlToDef(saveFileDialog1.FileName);
                WriteToFile(saveFileDialog1.FileName);
                // Cleared only after the write returns; if WriteToFile throws, the flag stays set.
                bPromptForSave = false;
            }
            return (saveFileDialog1.FileName);
        }

        /// <summary>
        /// Method <c>CopyControlToDef</c> copies dialogue fields to calibrator definition object
        /// </summary>
        /// <param name="sFileName">File name</param>

        public void CopyControlToDef(string sFileName)
        {
            // Keeps the full path here, though WriteToFile writes only the file name part.
            // Unselected lists give empty text, the address is stored as the decimal's text such
            // as "3", and the trap box as "True" or "False".
            calDef.sFileName = sFileName;
            calDef.sDesc = txtDesc.Text;
            calDef.sType = lstType.Text;
            calDef.sCalAdd = numCalAdd.Value.ToString();
            calDef.sNpr = lstNPR.Text;
            calDef.sComm = lstComm.Text;
            calDef.sComPort = txtCommPort.Text;
            calDef.sDeviceIp = txtDeviceIp.Text;
            calDef.sDwellTime = txtDwellTime.Text;
            calDef.sStab = txtStability.Text;
            calDef.sTrapPress = chkTrap.Checked.ToString();
            calDef.sMmp = txtMmp.Text;
            calDef.sNetIp = txtNetIp.Text;
            calDef.sNetPort = txtNetPort.Text; 
        }

        /// <summary>
        /// Method <c>WriteToFile</c> writes the calibrator definition object
        /// to a file
        /// </summary>
        /// <param name="fileName">File name</param>

        public void WriteToFile(string fileName)
        {
            // File.OpenWrite does not truncate an existing file, so deleting it first keeps a
            // shorter definition from leaving old bytes at the end; Delete does nothing when the
            // file is absent.
            File.Delete(fileName);
            FileStream fsFile = File.OpenWrite(fileName);

            // Fourteen lines follow, the file name without its folder first; their order is the
            // file format, and ReadFile reads them back one for one in the same order.
            StreamWriter swFile = new StreamWriter(fsFile);

            // Write the calibrator definition
            swFile.WriteLine(Path.GetFileName(fileName));
            swFile.WriteLine(calDef.sDesc);
            swFile.WriteLine(calDef.sType);
            swFile.WriteLine(calDef.sCalAdd);
            swFile.WriteLine(calDef.sNpr);
            swFile.WriteLine(calDef.sComm);
            swFile.WriteLine(calDef.sComPort);
            swFile.WriteLine(calDef.sDeviceIp);
            swFile.WriteLine(calDef.sDwellTime);
            swFile.WriteLine(calDef.sStab);
            swFile.WriteLine(calDef.sTrapPress);
            swFile.WriteLine(calDef.sMmp);
            swFile.WriteLine(calDef.sNetIp);
            swFile.WriteLine(calDef.sNetPort);
            // close the file stream
            swFile.Close();
            // Closing the writer flushes it and closes fsFile as well, so this second Close finds
            // the stream already closed.
            fsFile.Close();
        }

        /// <summary>
        /// Method <c>btnSave_Click</c> is called when Save button pressed.
        /// </summary>
        /// <param name="sender">Control causing event</param>
        /// <param name="e">Event information</param>

        // Save the calibrator definition file
        private void btnSave_Click(object sender, System.EventArgs e)
        {
            string[] sEmpty = DefinitionValidate();
            if (sEmpty != null) { EmptyFieldsDialog(sEmpty); return; }

            string sFileName = Save();
            // An empty name means the save dialog was cancelled, so the title is left as it was;
            // otherwise it shows the full path.
            if (sFileName != "") this.Text = sFileName;
        }

        /// <summary>
        /// Method <c>btnOpen_Click</c> is called when Open button pressed.
        /// </summary>
        /// <param name="sender">Control causing event</param>
        /// <param name="e">Event information</param>

        // Open existing calibrator definition file
        private void btnOpen_Click(object sender, System.EventArgs e)
        {
            Open();
        }

        /// <summary>
        /// Method <c>Open</c> opens the file dialog to get a file name,
        /// reads the file and copies file to dialogue fields
        /// </summary>

        public void Open()
        {
            string sErrorMsg = "";
            OpenFileDialog openFileDialog1 = new OpenFileDialog { Filter = "Calibrator Definition Files (*.cd)|*.cd" };

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // ReadFile fills the form's own calDef; on failure SetControls is skipped, so the
                // controls keep their earlier values even though calDef may be partly overwritten,
                // and the next save copies every field from the controls again.
                if (ReadFile(openFileDialog1.FileName, calDef, ref sErrorMsg))
                {
                    SetControls(calDef);
                    // SetControls fires change handlers that set bPromptForSave, so the flag is
                    // cleared only after it, marking the just-loaded values as saved.
                    bPromptForSave = false;
                }
                else
                    MessageBox.Show("ERROR: Reading file " + sErrorMsg);
            }
        }

        /// <summary>
        /// Method <c>ReadFile</c> reads the calibrator definition from a file
        /// retrying to overcome a Windows bug
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="calDef">Calibrator definition object</param>
        /// <param name="sErrorMsg">String holding an error messgae</param>

        public bool ReadFile(String fileName, CalDef calDef, ref String sErrorMsg)
        {
            string sInput;
            string s = "Open file";
            System.IO.Stream myStream = null;
            System.IO.StreamReader swFile = null;
            short i = 0;

            // A missing file returns false without setting sErrorMsg, so Open shows its error
            // prefix with no detail.
            if (!File.Exists(fileName))
            {
                Console.WriteLine("ERROR: Opening calibration file definition " + fileName);
                return false;
            }
            // Each pass reopens the file and reads all fourteen lines; any exception, from opening
            // or from reading, closes what was opened and starts again with no delay.
            while (true)  // This is to get around odd windows bug file not opening first time
            {
                try
                {
                    myStream = File.OpenRead(fileName);
                    swFile = new System.IO.StreamReader(myStream);

                    // Read calibrator definition object
                    sInput = swFile.ReadLine();
                    // ReadLine returns null past the end of the stream, so a shorter file leaves
                    // the remaining fields null rather than failing.
                    calDef.sFileName = sInput;
                    // s records the last field read, so the final error message names where
                    // reading stopped.
                    s = "Cal: Title " + calDef.sFileName;

                    sInput = swFile.ReadLine();
                    calDef.sDesc = sInput;
                    s = "Cal: Description " + calDef.sDesc;

                    sInput = swFile.ReadLine();
                    calDef.sType = sInput;
                    s = "Cal: Calibrator Type " + calDef.sType;

                    sInput = swFile.ReadLine();
                    calDef.sCalAdd = sInput;
                    s = "Cal: Calibrator Address " + calDef.sCalAdd;

                    sInput = swFile.ReadLine();
                    calDef.sNpr = sInput;
                    s = "Cal: Nominal Pressure Range " + calDef.sNpr;

                    sInput = swFile.ReadLine();
                    calDef.sComm = sInput;
                    s = "Cal: Calibrator comm interface " + calDef.sComm;

                    sInput = swFile.ReadLine();
                    calDef.sComPort = sInput;
                    s = "Cal: Calibrator comm port " + calDef.sComPort;

                    sInput = swFile.ReadLine();
                    calDef.sDeviceIp = sInput;
                    s = "Cal: Calibrator comm device IP " + calDef.sDeviceIp;

                    sInput = swFile.ReadLine();
                    calDef.sDwellTime = sInput;
                    s = "Cal: Dwell Time " + calDef.sDwellTime;

                    sInput = swFile.ReadLine();
                    calDef.sStab = sInput;
                    s = "Cal: Stability threshold " + calDef.sStab;

                    sInput = swFile.ReadLine();
                    calDef.sTrapPress = sInput;
                    s = "Cal: Trap pressure " + calDef.sTrapPress;

                    sInput = swFile.ReadLine();
                    calDef.sMmp = sInput;
                    s = "Cal: Mmp " + calDef.sMmp;

                    sInput = swFile.ReadLine();
                    calDef.sNetIp = sInput;
                    s = "Cal: Network IP address " + calDef.sNetIp;

                    sInput = swFile.ReadLine();
                    calDef.sNetPort = sInput;
                    s = "Cal: Network Port " + calDef.sNetPort;

                    swFile.Close();
                    myStream.Close();
                    Console.WriteLine("Cal: Done read file");
                    return true;
                }
                catch
                {
                    // free those resources
                    if (swFile != null) swFile.Close();
                    if (myStream != null) myStream.Close();

                    // i++ compares before incrementing: failures see i values 0 to 11, and the
                    // twelfth failure, at i = 11, gives up, so at most twelve attempts are made.
                    if (i++ > 10)
                    {
                        sErrorMsg = "Opening file " + fileName + " just after line " + s;
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Method <c>lstType_SelectedIndexChanged</c> is called when Calibrator Type selected.
        /// </summary>
        /// <param name="sender">Control causing event</param>
        /// <param name="e">Event information</param>

        private void lstType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Set changed
            Console.WriteLine("Select type");
            bPromptForSave = true;

            // Manual types disable every communication and action control except Max Module
            // Pressure, which stays enabled; chkTrap's value is still saved while it is disabled.
            if ((lstType.Text == "Manual Gauge") || (lstType.Text == "Manual Absolute"))
            {
                label5.Enabled = false;
                label6.Enabled = false;
                label7.Enabled = false;
                label8.Enabled = false;
                label9.Enabled = false;
                label3.Enabled = false;
                label11.Enabled = false;
                label12.Enabled = false;

                lstComm.Enabled = false;
                txtCommPort.Enabled = false;
                txtDeviceIp.Enabled = false;
                chkTrap.Enabled = false;
                txtDwellTime.Enabled = false;
                numCalAdd.Enabled = false;
                txtStability.Enabled = false;
                txtNetIp.Enabled = false;
                txtNetPort.Enabled = false;
            }
            else
            {
                // For other types every interface field is enabled together; the cleared interface
                // selection below leaves them so until an interface is chosen, when
                // lstComm_SelectedIndexChanged narrows them to the chosen one.
                label5.Enabled = true;
                label6.Enabled = true;
                label7.Enabled = true;
                label8.Enabled = true;
                label9.Enabled = true;
                label3.Enabled = true;
                label11.Enabled = true;
                label12.Enabled = true;

                lstComm.Enabled = true;
                txtCommPort.Enabled = true;
                txtDeviceIp.Enabled = true;
                chkTrap.Enabled = true;
                txtDwellTime.Enabled = true;
                numCalAdd.Enabled = true;
                txtStability.Enabled = true;
                txtNetIp.Enabled = true;
                txtNetPort.Enabled = true;
            }
            // Collapse and expand the communications list
            lstComm.SelectionMode = SelectionMode.None;
            lstComm.SelectionMode = SelectionMode.One;
        }

        // Any change to the controls sets promptForSave
        private void txtDesc_TextChanged(object sender, System.EventArgs e)
        {
            // These handlers only mark the definition as changed; they also fire when SetControls
            // writes loaded values, which is why Open and setUpCal_Vis clear the flag afterwards.
            bPromptForSave = true;
        }
        private void numCalAdd_ValueChanged(object sender, System.EventArgs e)
        {
            bPromptForSave = true;
        }
        private void txtMmp_TextChanged(object sender, System.EventArgs e)
        {
            bPromptForSave = true;
        }
        private void lstNPR_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            bPromptForSave = true;
        }
        private void txtCommPort_TextChanged(object sender, System.EventArgs e)
        {
            bPromptForSave = true;
        }
        private void txtDeviceIp_TextChanged(object sender, System.EventArgs e)
        {
            bPromptForSave = true;
        }
        private void txtDwellTime_TextChanged(object sender, System.EventArgs e)
        {
            bPromptForSave = true;
        }
        private void txtStability_TextChanged(object sender, System.EventArgs e)
        {
            bPromptForSave = true;
        }
        private void chkTrap_CheckedChanged(object sender, System.EventArgs e)
        {
            bPromptForSave = true;
        }

        /// <summary>
        /// Method <c>setUpCal_Vis</c> is called when form made visable.
        /// </summary>
        /// <param name="sender">Control causing event</param>
        /// <param name="e">Event information</param>

        private void setUpCal_Vis(object sender, System.EventArgs e)
        {
            // VisibleChanged fires on both showing and hiding; only on showing does the form reset
            // to empty defaults, so a definition opened earlier is not kept between showings.
            if (this.Visible == true)
            {
                Console.WriteLine("Vis made visable");
                SetDefault(calDef);
                SetControls(calDef);
                // Cleared after SetControls because its selections and text writes set the flag
                // through the change handlers.
                bPromptForSave = false;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer's component container is disposed only on an explicit Dispose call, not
            // on the finalizer path.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Method <c>InitializeComponent</c> is required for the Windows Forms
        /// designer to support design-time behavior . Do not modify this method's contents
        /// with the code editor.
        /// </summary>
        [
            SuppressMessage("Microsoft.Maintainability",
            "CA1502:AvoidExcessiveComplexity",
            Justification = "To many combined field name and function")
        ]

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label10 = new System.Windows.Forms.Label();
            this.txtMmp = new System.Windows.Forms.TextBox();
            this.lstNPR = new System.Windows.Forms.ListBox();
            this.numCalAdd = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lstType = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtDesc = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.txtNetPort = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.txtNetIp = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.txtDeviceIp = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txtCommPort = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.lstComm = new System.Windows.Forms.ListBox();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.chkTrap = new System.Windows.Forms.CheckBox();
            this.txtStability = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.txtDwellTime = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.btnOpen = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numCalAdd)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.txtMmp);
            this.groupBox1.Controls.Add(this.lstNPR);
            this.groupBox1.Controls.Add(this.numCalAdd);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.lstType);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(26, 38);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(468, 270);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Characteristics";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(197, 123);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(112, 13);
            this.label10.TabIndex = 9;
            this.label10.Text = "Max Module Pressure:";
            // 
            // txtMmp
            // 
            this.txtMmp.Location = new System.Drawing.Point(318, 120);
            this.txtMmp.Name = "txtMmp";
            this.txtMmp.Size = new System.Drawing.Size(43, 20);
            this.txtMmp.TabIndex = 8;
            this.txtMmp.Text = "15";
            this.txtMmp.TextChanged += new System.EventHandler(this.txtMmp_TextChanged);
            // 
            // lstNPR
            // 
            this.lstNPR.FormattingEnabled = true;
            this.lstNPR.Items.AddRange(new object[] {
            "1",
            "2.5",
            "5",
            "15",
            "30",
            "50",
            "100",
            "200",
            "300",
            "500",
            "750",
            "850"});
            this.lstNPR.Location = new System.Drawing.Point(137, 123);
            this.lstNPR.Name = "lstNPR";
            this.lstNPR.Size = new System.Drawing.Size(45, 108);
            this.lstNPR.TabIndex = 7;
            this.lstNPR.SelectedIndexChanged += new System.EventHandler(this.lstNPR_SelectedIndexChanged);
            // 
            // numCalAdd
            // 
            this.numCalAdd.Location = new System.Drawing.Point(416, 15);
            this.numCalAdd.Maximum = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this.numCalAdd.Name = "numCalAdd";
            this.numCalAdd.Size = new System.Drawing.Size(34, 20);
            this.numCalAdd.TabIndex = 6;
            this.numCalAdd.ValueChanged += new System.EventHandler(this.numCalAdd_ValueChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 123);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(127, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "Nominal Pressure Range:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(315, 17);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(95, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Calibrator Address:";
            // 
            // lstType
            // 
            this.lstType.FormattingEnabled = true;
            this.lstType.Items.AddRange(new object[] {
            "Automatic Gauge / Differential (SPC3000)",
            "Automatic Absolute (SPC3000)",
            "Manual Gauge",
            "Manual Absolute",
            "Automatic Gauge (SPC4000)",
            "Automatic Absolute (SPC4000)"});
            this.lstType.Location = new System.Drawing.Point(93, 17);
            this.lstType.Name = "lstType";
            this.lstType.Size = new System.Drawing.Size(216, 82);
            this.lstType.TabIndex = 1;
            this.lstType.SelectedIndexChanged += new System.EventHandler(this.lstType_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 17);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(81, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Calibrator Type:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(24, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(63, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Description:";
            // 
            // txtDesc
            // 
            this.txtDesc.Location = new System.Drawing.Point(93, 12);
            this.txtDesc.Name = "txtDesc";
            this.txtDesc.Size = new System.Drawing.Size(401, 20);
            this.txtDesc.TabIndex = 2;
            this.txtDesc.TextChanged += new System.EventHandler(this.txtDesc_TextChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.txtNetPort);
            this.groupBox2.Controls.Add(this.label12);
            this.groupBox2.Controls.Add(this.txtNetIp);
            this.groupBox2.Controls.Add(this.label11);
            this.groupBox2.Controls.Add(this.txtDeviceIp);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.txtCommPort);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.lstComm);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Location = new System.Drawing.Point(27, 314);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(467, 132);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Communication";
            // 
            // txtNetPort
            // 
            this.txtNetPort.Location = new System.Drawing.Point(291, 102);
            this.txtNetPort.Name = "txtNetPort";
            this.txtNetPort.Size = new System.Drawing.Size(94, 20);
            this.txtNetPort.TabIndex = 9;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(187, 99);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(75, 13);
            this.label12.TabIndex = 8;
            this.label12.Text = "Network Port :";
            // 
            // txtNetIp
            // 
            this.txtNetIp.Location = new System.Drawing.Point(291, 72);
            this.txtNetIp.Name = "txtNetIp";
            this.txtNetIp.Size = new System.Drawing.Size(95, 20);
            this.txtNetIp.TabIndex = 7;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(187, 75);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(104, 13);
            this.label11.TabIndex = 6;
            this.label11.Text = "Network IP Address:";
            // 
            // txtDeviceIp
            // 
            this.txtDeviceIp.Location = new System.Drawing.Point(291, 43);
            this.txtDeviceIp.Name = "txtDeviceIp";
            this.txtDeviceIp.Size = new System.Drawing.Size(95, 20);
            this.txtDeviceIp.TabIndex = 5;
            this.txtDeviceIp.TextChanged += new System.EventHandler(this.txtDeviceIp_TextChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(187, 46);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(98, 13);
            this.label7.TabIndex = 4;
            this.label7.Text = "Device IP Address:";
            // 
            // txtCommPort
            // 
            this.txtCommPort.Location = new System.Drawing.Point(291, 17);
            this.txtCommPort.Name = "txtCommPort";
            this.txtCommPort.Size = new System.Drawing.Size(95, 20);
            this.txtCommPort.TabIndex = 3;
            this.txtCommPort.TextChanged += new System.EventHandler(this.txtCommPort_TextChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(187, 20);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(90, 13);
            this.label6.TabIndex = 2;
            this.label6.Text = "Serial Comm Port:";
            // 
            // lstComm
            // 
            this.lstComm.FormattingEnabled = true;
            this.lstComm.Items.AddRange(new object[] {
            "Serial",
            "Device",
            "Network"});
            this.lstComm.Location = new System.Drawing.Point(124, 19);
            this.lstComm.Name = "lstComm";
            this.lstComm.Size = new System.Drawing.Size(57, 43);
            this.lstComm.TabIndex = 1;
            this.lstComm.SelectedIndexChanged += new System.EventHandler(this.lstComm_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(15, 20);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(109, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "Communication Type:";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.chkTrap);
            this.groupBox3.Controls.Add(this.txtStability);
            this.groupBox3.Controls.Add(this.label9);
            this.groupBox3.Controls.Add(this.txtDwellTime);
            this.groupBox3.Controls.Add(this.label8);
            this.groupBox3.Location = new System.Drawing.Point(516, 38);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(219, 125);
            this.groupBox3.TabIndex = 4;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Action";
            // 
            // chkTrap
            // 
            this.chkTrap.AutoSize = true;
            this.chkTrap.Location = new System.Drawing.Point(22, 73);
            this.chkTrap.Name = "chkTrap";
            this.chkTrap.Size = new System.Drawing.Size(92, 17);
            this.chkTrap.TabIndex = 4;
            this.chkTrap.Text = "Trap Pressure";
            this.chkTrap.UseVisualStyleBackColor = true;
            this.chkTrap.CheckedChanged += new System.EventHandler(this.chkTrap_CheckedChanged);
            // 
            // txtStability
            // 
            this.txtStability.Location = new System.Drawing.Point(143, 47);
            this.txtStability.Name = "txtStability";
            this.txtStability.Size = new System.Drawing.Size(60, 20);
            this.txtStability.TabIndex = 3;
            this.txtStability.TextChanged += new System.EventHandler(this.txtStability_TextChanged);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(19, 50);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(104, 13);
            this.label9.TabIndex = 2;
            this.label9.Text = "Stability Percentage:";
            // 
            // txtDwellTime
            // 
            this.txtDwellTime.Location = new System.Drawing.Point(143, 17);
            this.txtDwellTime.Name = "txtDwellTime";
            this.txtDwellTime.Size = new System.Drawing.Size(60, 20);
            this.txtDwellTime.TabIndex = 1;
            this.txtDwellTime.TextChanged += new System.EventHandler(this.txtDwellTime_TextChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(19, 21);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(118, 13);
            this.label8.TabIndex = 0;
            this.label8.Text = "Dwell Time in Seconds:";
            // 
            // btnOpen
            // 
            this.btnOpen.Location = new System.Drawing.Point(29, 452);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(95, 22);
            this.btnOpen.TabIndex = 5;
            this.btnOpen.Text = "Open Definition";
            this.btnOpen.UseVisualStyleBackColor = true;
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(246, 452);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(97, 22);
            this.btnClose.TabIndex = 6;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(349, 452);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(97, 22);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(130, 452);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(97, 22);
            this.btnSave.TabIndex = 8;
            this.btnSave.Text = "Save Definition";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // SetUpCal
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(761, 481);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnOpen);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.txtDesc);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "SetUpCal";
            this.Text = "Calibrator Definition Setup";
            this.VisibleChanged += new System.EventHandler(this.setUpCal_Vis);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numCalAdd)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
