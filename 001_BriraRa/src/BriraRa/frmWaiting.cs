/*
 * A borderless waiting form that watches the Process passed in args[0]. A one-second timer polls
 * it until it exits or two minutes pass, then sets DialogResult to OK or Abort. While it waits,
 * Shared.Shared.CanExit is kept false, and the tick that ends the wait sets it back to true.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;

namespace BriraRa
{
    public class frmWaiting : FormStack
    {
        private System.Windows.Forms.Label labelMessage;
        private System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
        private Process process;
        private long tOut;

        public frmWaiting()
        {
            EnableCache = false;
            // Cleared for the whole wait; t_Tick restores it when the process ends or the time
            // runs out.
            Shared.Shared.CanExit = false;
        }

        public override void InitUI()
        {
            InitializeComponent();
            ClientSize = new Size(200, 80);
            base.InitUI();
            Shared.Shared.CenterForm(this);
        }

        public override void Populate()
        {
            // args[0] must be the Process; args[1], if present, replaces the default message.
            if (args == null)
            {
                throw new System.ArgumentException("Argomenti non assegnati");
            }
            process = (Process)args[0];
            if (args.Length > 1)
            {
                labelMessage.Text = args[1].ToString();
            }
            else
            {
                labelMessage.Text = "Attendere...";
            }
            t.Tick += new EventHandler(t_Tick);
            t.Interval = 1000;
            // DateTime ticks are 100 ns: 2 × 60 × 1000 ms × 10000 ticks/ms = 1,200,000,000 ticks,
            // i.e. two minutes from now.
            tOut = DateTime.Now.Ticks + (2 * 60 * 1000 * 10000L);
            t.Enabled = true;
        }

        void t_Tick(object sender, EventArgs e)
        {
            long t = DateTime.Now.Ticks;
            // Each tick also blocks for up to 100 ms waiting for the process to exit.
            process.WaitForExit(100);
            if (process.HasExited || t > tOut) {
                this.t.Enabled = false;
                Shared.Shared.CanExit = true;
                // If the process has exited, the result is OK even when the timeout was also
                // reached.
                if (process.HasExited)
                { 
                    DialogResult = System.Windows.Forms.DialogResult.OK;
                }
                else
                {
                    DialogResult = System.Windows.Forms.DialogResult.Abort;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region InitializeComponent
        private void InitializeComponent()
        {
            this.labelMessage = new System.Windows.Forms.Label();
            this.labelMessage.Location = new System.Drawing.Point(13, 29);
            this.labelMessage.Size = new System.Drawing.Size(172, 20);
            this.labelMessage.Text = "Waiting...";
            this.ClientSize = new System.Drawing.Size(200, 80);
            this.ControlBox = false;
            this.Controls.Add(this.labelMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MinimizeBox = false;
            this.Paint += new PaintEventHandler(frmWainting_Paint);
        }

        void frmWainting_Paint(object sender, PaintEventArgs e)
        {
            Rectangle r = ClientRectangle;
            // Shrinking the rectangle by one pixel keeps the right and bottom border lines inside
            // the client area.
            r.Height -= 1;
            r.Width -= 1;
            Pen p = new Pen(Color.Black);
            e.Graphics.DrawRectangle(p, r);
        }
        #endregion
    }
}
