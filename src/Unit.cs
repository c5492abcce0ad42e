using System;
using System.Drawing;
using System.Windows.Forms;

namespace CybeZo
{
    /// <summary>
    /// Panel that shows which calibrator address and range the run is using. It is told from the
    /// run's worker thread, so the change is marshalled to the UI thread.
    /// </summary>
    public class Unit : UserControl
    {
        private Label label1;
        private Label labCalibrator;

        public Unit()
        {
            InitializeComponent();
        }

        public void SetCalibrator(int nCal, string sRange)
        {
            MethodInvoker mi = delegate { labCalibrator.Text = "Address " + nCal.ToString() + "  Range " + sRange; };
            // Before the panel is shown there is no UI thread to go to.
            if (InvokeRequired)
            {
                Invoke(mi);
            }
            else
            {
                mi();
            }
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.labCalibrator = new Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 6);
            this.label1.Size = new Size(200, 18);
            this.label1.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold);
            this.label1.Name = "label1";
            this.label1.Text = "Calibrator in use:";
            // 
            // labCalibrator
            // 
            this.labCalibrator.Location = new System.Drawing.Point(8, 28);
            this.labCalibrator.Size = new Size(200, 18);
            this.labCalibrator.Name = "labCalibrator";
            this.labCalibrator.Text = "None";
            // 
            // Unit
            // 
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labCalibrator);
            this.Name = "Unit";
            this.Size = new Size(220, 76);
            this.ResumeLayout(false);
        }
    }
}
