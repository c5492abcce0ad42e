using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace CybeZo
{
    /// <summary>
    /// Dialog that tells the operator which pressure to apply with a manual calibrator and takes
    /// the reading. Next releases the run waiting in Main.WaitForNext.
    /// </summary>
    public class ManGetPress : Form
    {
        private EventWaitHandle evNext;
        private float fPress;

        private Label labPoint;
        private Label label1;
        private TextBox txtPress;
        private Button btnNext;

        public ManGetPress(EventWaitHandle pNext)
        {
            InitializeComponent();
            evNext = pNext;
        }

        /// <summary>
        /// Shows the 1-based point, the pressure to apply and the first channel of the point.
        /// Called from the run's worker thread.
        /// </summary>
        public void SetControls(int nPoint, float fTarget, int nDevice, int nModuleSn, int nPort, string sUnit)
        {
            MethodInvoker mi = delegate
            {
                labPoint.Text = "Point " + nPoint.ToString() + ": apply " + fTarget.ToString("F3") + "\n" +
                    "Device " + (nDevice + 1).ToString() + "  Module " + nModuleSn.ToString() + "  Port " + (nPort + 1).ToString() + "  Unit " + sUnit;
            };
            if (InvokeRequired)
            {
                Invoke(mi);
            }
            else
            {
                mi();
            }
        }

        /// <summary>
        /// The reading taken when Next was pressed.
        /// </summary>
        public float GetPress()
        {
            return fPress;
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            // The run goes on only with a number in the box.
            if (!float.TryParse(txtPress.Text, out fPress))
            {
                txtPress.SelectAll();
                return;
            }
            txtPress.Text = "";
            Hide();
            evNext.Set();
        }

        private void InitializeComponent()
        {
            this.labPoint = new Label();
            this.label1 = new Label();
            this.txtPress = new TextBox();
            this.btnNext = new Button();
            this.SuspendLayout();
            // 
            // labPoint
            // 
            this.labPoint.Location = new System.Drawing.Point(12, 10);
            this.labPoint.Size = new Size(360, 36);
            this.labPoint.Name = "labPoint";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 52);
            this.label1.Size = new Size(200, 18);
            this.label1.Name = "label1";
            this.label1.Text = "Calibrator reading:";
            // 
            // txtPress
            // 
            this.txtPress.Location = new System.Drawing.Point(12, 74);
            this.txtPress.Size = new Size(120, 20);
            this.txtPress.Name = "txtPress";
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(160, 72);
            this.btnNext.Size = new Size(75, 23);
            this.btnNext.Name = "btnNext";
            this.btnNext.Text = "Next";
            this.btnNext.Click += new EventHandler(this.btnNext_Click);
            // 
            // ManGetPress
            // 
            this.AcceptButton = this.btnNext;
            // No close box: only Next takes the dialog away, with a reading.
            this.ControlBox = false;
            this.ClientSize = new Size(380, 110);
            this.Controls.Add(this.labPoint);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtPress);
            this.Controls.Add(this.btnNext);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "ManGetPress";
            this.Text = "Manual Pressure";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
