using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace CybeZo
{
    /// <summary>
    /// Dialog in which the operator types the barometer or offset reading of a manual
    /// calibrator. Next releases the run waiting in Main.WaitForNext.
    /// </summary>
    public class ManGetBaro : Form
    {
        private EventWaitHandle evNext;
        private float fPress;

        protected Label label1;
        private TextBox txtPress;
        private Button btnNext;

        public ManGetBaro(EventWaitHandle pNext)
        {
            InitializeComponent();
            evNext = pNext;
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
            this.label1 = new Label();
            this.txtPress = new TextBox();
            this.btnNext = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 52);
            this.label1.Size = new Size(300, 18);
            this.label1.Name = "label1";
            this.label1.Text = "Barometer or offset pressure reading:";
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
            // ManGetBaro
            // 
            this.AcceptButton = this.btnNext;
            // No close box: only Next takes the dialog away, with a reading.
            this.ControlBox = false;
            this.ClientSize = new Size(380, 130);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtPress);
            this.Controls.Add(this.btnNext);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "ManGetBaro";
            this.Text = "Manual Barometer";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
