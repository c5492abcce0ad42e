using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace CybeZo
{
    /// <summary>
    /// The manual barometer dialog with a line above that tells the operator which pressure to
    /// apply, and where.
    /// </summary>
    public class ManGetPress : ManGetBaro
    {
        private Label labPoint;

        public ManGetPress(EventWaitHandle pNext) : base(pNext)
        {
            this.labPoint = new Label();
            this.labPoint.Location = new System.Drawing.Point(12, 10);
            this.labPoint.Size = new Size(360, 36);
            this.labPoint.Name = "labPoint";
            this.Controls.Add(this.labPoint);
            this.label1.Text = "Calibrator reading:";
            this.Name = "ManGetPress";
            this.Text = "Manual Pressure";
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
    }
}
