/*
 * Borderless dialog that waits for a process given in args[0], with optional message text in
 * args[1], polling it once a second. It closes with OK once the process exits, or with Abort after
 * about two minutes. Shared.CanExit stays false from construction until then.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using BriraRa;

namespace BriraRa
{
	public class frmWaiting : FormStack {
		Label labelMessage;

		Process process;

    private Timer t = new Timer();
    private long tOut = 0;

		public frmWaiting() : base() {
			EnableCache = false;
			Shared.CanExit = false;
		}

		public override void InitUI() {
			InitializeComponent();
			this.ClientSize = new System.Drawing.Size(200, 80);
			base.InitUI();
			Shared.CenterForm(this);
		}
		public override void Populate() {

			if (args == null)
				throw new ArgumentException("Argomenti non assegnati");

			process = (Process)args[0];

			if (args.Length > 1)
				labelMessage.Text = args[1].ToString();
			else
				labelMessage.Text = "Attendere...";

      t.Tick += new EventHandler(t_Tick);
      t.Interval = 1000;
      // Ticks are 100 ns, so 120*1000*1000*10 = 1,200,000,000 ticks, or 120 seconds.
      tOut = DateTime.Now.Ticks + (120 * 1000 * 1000 * 10);
      t.Enabled = true;
		}

    void t_Tick(object sender, EventArgs e) {
      long now = DateTime.Now.Ticks;
      // Blocks the UI thread for up to 100 ms on each tick.
      process.WaitForExit(100);
      if (process.HasExited || now > tOut) {
        t.Enabled = false;
				Shared.CanExit = true;
				if (process.HasExited)
					DialogResult = DialogResult.OK;
				else
					DialogResult = DialogResult.Abort;
			}

    }

		protected override void Dispose( bool disposing ) {
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelMessage = new System.Windows.Forms.Label();
			// 
			// labelMessage
			// 
			this.labelMessage.Location = new System.Drawing.Point(13, 29);
			this.labelMessage.Size = new System.Drawing.Size(172, 20);
			this.labelMessage.Text = "Waiting...";

			// 
			// frmWatining
			// 
			this.ClientSize = new System.Drawing.Size(200, 80);
			this.ControlBox = false;
			this.Controls.Add(this.labelMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MinimizeBox = false;
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmWainting_Paint);
		}
		#endregion

		private void frmWainting_Paint(object sender, PaintEventArgs e) {
      Rectangle rect = ClientRectangle;
      // Shrinks by one pixel so the right and bottom border lines stay inside the client area.
      rect.Height -= 1;
      rect.Width -= 1;

      Pen bluePen = new Pen(Color.Black);
      e.Graphics.DrawRectangle(bluePen, rect);
		}
	}
}
