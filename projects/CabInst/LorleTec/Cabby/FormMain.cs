/*
 * Shows a small splash form that ticks once a second. After ten ticks it hides and installs each
 * cab in order on a background thread, using Shared.InstallCab. When the cabs are done it exits
 * the message loop, which returns control to Program.Run.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace LorleTec.Cabby
{
    public partial class FormMain : Form
    {
        delegate void InstallEndHandler();

        string[] cabFiles = null;
        Thread installThread = null;
        int timerCount = 0;

        public FormMain()
        {
            InitializeComponent();
            timerWait.Interval = 1000;
            timerWait.Enabled = true;
            labelTimer.Text = "";
            labelStatus.Text = "Preparazione in corso...";
            labelCabFile.Text = "";
            // the form places itself, in the middle of the screen
            this.StartPosition = FormStartPosition.Manual;
            // Centres the form in the primary screen's working area by hand.
            this.Location = new Point((Screen.PrimaryScreen.WorkingArea.Width - Width) / 2, (Screen.PrimaryScreen.WorkingArea.Height - Height) / 2);
        }

        public FormMain(string[] cabFiles) : this()
        {
            this.cabFiles = cabFiles;
        }

        private void timerWait_Tick(object sender, EventArgs e)
        {
            // The timer fires about every second, so installing starts roughly ten seconds after
            // the form appears. Until then, the dots cycle through ".", "..", "...".
            if (timerCount == 10)
            {
                labelStatus.Text = "Installazione del file:";
                // Turning the timer off first stops a later tick from starting a second install
                // thread.
                timerWait.Enabled = false;
                Hide();
                ThreadStart thStart = new ThreadStart(this.installFunction);
                installThread = new Thread(thStart);
                installThread.Start();
                Thread.Sleep(50);
                labelTimer.Text = "";
            }
            else
            {
                timerCount++;
                if (labelTimer.Text == "...") labelTimer.Text = ".";
                else labelTimer.Text += ".";
            }
        }
        private void installFunction()
        {
            foreach (string file in cabFiles)
                global::Cabby.Shared.InstallCab(file);

            // The worker thread must not touch the form directly, so the end of the install is
            // marshalled to the UI thread.
            BeginInvoke(new InstallEndHandler(OnInstallEnd));
        }
        private void OnInstallEnd()
        {
            // Gives the worker up to half a second to finish returning before the application
            // exits.
            installThread.Join(500);

            Application.Exit();
        }
    }
}
