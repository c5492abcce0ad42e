/*
 * A test window that opens a TCP connection to port 23 at the entered address, then repeatedly
 * sends the command text and reads the reply up to a '>' prompt, showing the latest reply and a
 * pass count. Connect must come before Start: without a connection the first read fails, returns
 * an empty string and the loop stops with an error. The loop runs on a worker thread, which reads
 * the command box and updates the text boxes only through Invoke, and it ends on Stop, on an empty
 * reply or on a reply lacking the prompt.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Threading;
using System.Timers;

namespace CybeZo
{
    public class LoopTest : Form
    {
   //************************************************************************
   //     Members
   //************************************************************************

        bool ConnOpen;
        /// <summary>
        /// Client and its stream are null until OpenConn succeeds and again after CloseConn; Snd
        /// checks the stream for null before writing.
        /// </summary>
        TcpClient t;
        NetworkStream s;
        /// <summary>
        /// Set by Stop and cleared by Start; Manager tests it only after a full pass.
        /// </summary>
        bool bExit;
        /// <summary>
        /// Reply of the current pass, written by the worker and read by UiUpdateResult; Invoke
        /// blocks the worker until it is shown, so the next pass cannot overwrite it first.
        /// </summary>
        string sReturn;
        int nLoopCnt;
        string sError;
        /// <summary>
        /// Not referenced in this class.
        /// </summary>
        char[] sc = {' '};
        Thread workThread;

        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private TextBox txtIpAddress;
        private Button btnStart;
        private Button btnStop;
        private Button btnConnect;
        private Label label2;
        private TextBox txtCommand;
        private Label label3;
        private TextBox txtLoopCnt;
        private TextBox txtReturn;
        private Label label4;
        private Label label5;
        private TextBox txtError;

   //************************************************************************
   //     LoopTest ctor
   //************************************************************************

        public LoopTest()
        {
            InitializeComponent();
        }



 //************************************************************************
 //     OpenConn
 //************************************************************************

        public bool OpenConn(string sIpAdd) 
        {
            try 
            {
                t = new TcpClient();
                // Connect blocks the caller, here the UI thread, until the connection succeeds or
                // fails.
                t.Connect(sIpAdd, 23);
                s = t.GetStream();
                ConnOpen = true;

                return (true);

            }
            catch
            {
                // Any failure, including an unreachable host, leaves ConnOpen false and returns
                // false, so the button keeps its Connect caption.
                t.Close();
                ConnOpen = false;
               return (false);
            }

        }

 //************************************************************************
 //     CloseConn
 //************************************************************************

        public void CloseConn() 
        {
            // The guard makes a second close, or a close before any connection, do nothing.
            if (ConnOpen)
            {
                s.Close();
                t.Close(); 
                s = null;
                t = null;
                ConnOpen = false;
            }
        }



 //************************************************************************
 //     btnConnect_Click
 //************************************************************************

        private void btnConnect_Click(object sender, EventArgs e)
        {
            // One button toggles: when connected it disconnects, otherwise it tries the address in
            // txtIpAddress and relabels itself only on success.
            if (ConnOpen)
            {
                CloseConn();
                btnConnect.Text = "Connect";
                this.Text = "No connection";
                return;
            }
            if (OpenConn(txtIpAddress.Text))
            {
                btnConnect.Text = "Disconnect";
                this.Text = "Connected to " + txtIpAddress.Text;
            }
        }

 //************************************************************************
 //     Snd
 //************************************************************************

        public void Snd(string SndStr, int delay)
        {
            Console.WriteLine("Sending " + SndStr);

            // Each command ends with a carriage return; ASCII encoding turns any character outside
            // its range into '?'.
            Byte[] sXferBytes = System.Text.Encoding.ASCII.GetBytes(SndStr + "\r");

            // With no open stream the command is dropped silently and no delay is taken.
            if (s != null)
            {
                s.Write(sXferBytes, 0, sXferBytes.Length);
                if (delay != 0)
                {
                    System.Threading.Thread.Sleep(delay); // delay...
                }
            }
        }

 //************************************************************************
 //     Rcv
 //************************************************************************

        public string Rcv()
        {
            string RcvStr = "";
            // Each Read takes at most 40000 bytes; a longer reply is gathered by the loop below.
            byte[] RcvBytes = new byte[40000];

            try
            {
                // A read that waits longer than 2000 ms throws; with s null the property access
                // throws instead, so an unconnected call returns an empty string.
                s.ReadTimeout = 2000;
                // Read returns 0 when the peer closes the connection, which also ends the loop
                // below.
                int i = s.Read(RcvBytes, 0, 40000);
                RcvStr = System.Text.Encoding.ASCII.GetString(RcvBytes, 0, i);
                // A reply split across packets is read on until its '>' prompt; a timeout then
                // returns the part that arrived.
                while (i > 0 && !RcvStr.Contains(">"))
                {
                    i = s.Read(RcvBytes, 0, 40000);
                    RcvStr += System.Text.Encoding.ASCII.GetString(RcvBytes, 0, i);
                }
                Console.WriteLine("Rcvd 0 " + RcvStr);
            }
            catch
            {
                return (RcvStr);
            }

            return (RcvStr);

        }


 //************************************************************************
 //     btnStart_Click
 //************************************************************************

        private void btnStart_Click(object sender, EventArgs e)
        {
            // The loop runs on a worker thread so the window keeps responding; a click while it
            // runs, and Stop has not ended it, starts no second one.
            if (workThread != null && workThread.IsAlive && !bExit)
            {
                return;
            }
            bExit = false;
            nLoopCnt = 0;

            workThread = new Thread(new ThreadStart(Manager));
            workThread.Start();

        }

 //************************************************************************
 //     btnStop_Click
 //************************************************************************

        private void btnStop_Click(object sender, EventArgs e)
        {
            // The flag alone would stop the loop after its current pass; Abort ends the worker
            // without waiting for that.
            bExit = true;

            if (workThread != null)
            {
                workThread.Abort();
            }


        }

 //************************************************************************
 //     Manager
 //************************************************************************

        public void Manager()
        {
            do
            {
                // Reads txtCommand on the UI thread on every pass; the 100 ms delay gives the
                // instrument time to answer before the read.
                Snd((string)this.Invoke(new Func<string>(delegate () { return txtCommand.Text; })), 100);
                sReturn = Rcv();

                // An empty reply means the read timed out with nothing, the connection closed, or
                // there was no stream; the error is shown and the worker ends.
                if (sReturn == "")
                {
                    sError = "Null return string";
                    UpdateError();
                    return;
                }


                // A reply cut short by the timeout lacks the prompt and also ends the loop.
                if (!sReturn.Contains(">"))
                {
                    sError = "No prompt found";
                    UpdateError();
                    return;
                }

                UpdateResult();

            } while (!bExit);
        }

 //************************************************************************
 //     UpdateResult
 //************************************************************************
          private void UpdateResult()
        {
            // Invoke runs the handler on the UI thread and waits for it to finish, since the
            // controls may only be touched from the thread that created them.
            this.Invoke(new EventHandler(UiUpdateResult));
        }


        private void UiUpdateResult(object o, EventArgs e)
        {
            txtReturn.Text = sReturn;

            // Changed only on the UI thread, both here and in btnStart_Click, so the worker never
            // updates it at the same time.
            nLoopCnt ++;

            txtLoopCnt.Text = nLoopCnt.ToString();;

        }

 //************************************************************************
 //     UpdateError
 //************************************************************************
        private void UpdateError()
        {
            // Same marshalling as UpdateResult, so the error text is set on the UI thread before
            // the worker returns.
            this.Invoke(new EventHandler(UiUpdateError));
        }


        private void UiUpdateError(object o, EventArgs e)
        {
            txtError.Text = sError;

        }

 //************************************************************************
 //     Dispose
 //************************************************************************

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

 //************************************************************************
 //     InitializeComponent
 //************************************************************************

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.txtIpAddress = new TextBox();
            this.btnStart = new Button();
            this.btnStop = new Button();
            this.btnConnect = new Button();
            this.label2 = new Label();
            this.txtCommand = new TextBox();
            this.label3 = new Label();
            this.txtLoopCnt = new TextBox();
            this.txtReturn = new TextBox();
            this.label4 = new Label();
            this.label5 = new Label();
            this.txtError = new TextBox();
            this.SuspendLayout();

            // label1
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 17);
            this.label1.Name = "label1";
            this.label1.Size = new Size(61, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "IP Address:";

            // txtIpAddress
            this.txtIpAddress.Location = new System.Drawing.Point(89, 15);
            this.txtIpAddress.Name = "txtIpAddress";
            this.txtIpAddress.Size = new Size(108, 20);
            this.txtIpAddress.TabIndex = 1;

            // btnStart
            this.btnStart.Location = new System.Drawing.Point(18, 284);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new Size(81, 26);
            this.btnStart.TabIndex = 2;
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new EventHandler(this.btnStart_Click);

            // btnStop
            this.btnStop.Location = new System.Drawing.Point(116, 284);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new Size(81, 26);
            this.btnStop.TabIndex = 3;
            this.btnStop.Text = "Stop";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new EventHandler(this.btnStop_Click);

            // btnConnect
            this.btnConnect.Location = new System.Drawing.Point(212, 10);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new Size(75, 28);
            this.btnConnect.TabIndex = 4;
            this.btnConnect.Text = "Connect";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new EventHandler(this.btnConnect_Click);

            // label2
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 52);
            this.label2.Name = "label2";
            this.label2.Size = new Size(57, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Command:";

            // txtCommand
            this.txtCommand.Location = new System.Drawing.Point(89, 49);
            this.txtCommand.Name = "txtCommand";
            this.txtCommand.Size = new Size(196, 20);
            this.txtCommand.TabIndex = 6;

            // label3
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 86);
            this.label3.Name = "label3";
            this.label3.Size = new Size(65, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Loop Count:";

            // txtLoopCnt
            this.txtLoopCnt.Location = new System.Drawing.Point(89, 83);
            this.txtLoopCnt.Name = "txtLoopCnt";
            this.txtLoopCnt.Size = new Size(73, 20);
            this.txtLoopCnt.TabIndex = 8;

            // txtReturn
            this.txtReturn.Location = new System.Drawing.Point(92, 117);
            this.txtReturn.Multiline = true;
            this.txtReturn.Name = "txtReturn";
            this.txtReturn.Size = new Size(192, 111);
            this.txtReturn.TabIndex = 9;

            // label4
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 120);
            this.label4.Name = "label4";
            this.label4.Size = new Size(42, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "Return:";

            // label5
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(15, 241);
            this.label5.Name = "label5";
            this.label5.Size = new Size(32, 13);
            this.label5.TabIndex = 11;
            this.label5.Text = "Error:";

            // txtError
            this.txtError.Location = new System.Drawing.Point(54, 238);
            this.txtError.Name = "txtError";
            this.txtError.Size = new Size(231, 20);
            this.txtError.TabIndex = 12;

            // LoopTest
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(306, 322);
            this.Controls.Add(this.txtError);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtReturn);
            this.Controls.Add(this.txtLoopCnt);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtCommand);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnConnect);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.txtIpAddress);
            this.Controls.Add(this.label1);
            this.Name = "LoopTest";
            this.Text = "LoopTest";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
