using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace CybeZo
{
    /// <summary>
    /// Panel that shows what the running step is doing: a title, a status line and a progress
    /// bar. It is told from the run's worker thread, so every change is marshalled to the UI
    /// thread.
    /// </summary>
    public class ActionProgress : UserControl
    {
        private Label labTitle;
        private Label labStatus;
        private ProgressBar progressBar;

        public ActionProgress()
        {
            InitializeComponent();
        }

        public void Title(string sTitle)
        {
            UiCall(delegate { labTitle.Text = sTitle; });
        }

        public void Status(string sStatus)
        {
            UiCall(delegate { labStatus.Text = sStatus; });
        }

        /// <summary>
        /// Sets the bar to pos of max; a position past the end shows a full bar.
        /// </summary>
        public void Position(int pos, int max)
        {
            UiCall(delegate
            {
                progressBar.Maximum = Math.Max(max, 1);
                progressBar.Value = Math.Min(Math.Max(pos, 0), progressBar.Maximum);
            });
        }

        public void IncPos(int nInc)
        {
            UiCall(delegate { progressBar.Value = Math.Min(progressBar.Value + nInc, progressBar.Maximum); });
        }

        /// <summary>
        /// Waits on the calling thread, so it is called from the worker thread only.
        /// </summary>
        public void Delay(int ms)
        {
            Thread.Sleep(ms);
        }

        private void UiCall(MethodInvoker mi)
        {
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
            this.labTitle = new Label();
            this.labStatus = new Label();
            this.progressBar = new ProgressBar();
            this.SuspendLayout();
            // 
            // labTitle
            // 
            this.labTitle.Location = new System.Drawing.Point(8, 6);
            this.labTitle.Size = new Size(560, 18);
            this.labTitle.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold);
            this.labTitle.Name = "labTitle";
            this.labTitle.Text = "Ready";
            // 
            // labStatus
            // 
            this.labStatus.Location = new System.Drawing.Point(8, 28);
            this.labStatus.Size = new Size(560, 18);
            this.labStatus.Name = "labStatus";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(8, 50);
            this.progressBar.Size = new Size(560, 18);
            this.progressBar.Name = "progressBar";
            // 
            // ActionProgress
            // 
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.labTitle);
            this.Controls.Add(this.labStatus);
            this.Controls.Add(this.progressBar);
            this.Name = "ActionProgress";
            this.Size = new Size(580, 76);
            this.ResumeLayout(false);
        }
    }
}
