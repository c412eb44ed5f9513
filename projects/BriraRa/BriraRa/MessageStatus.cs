/*
 * Shows a borderless, always-on-top status panel over an owner form and later turns it into a
 * completion notice the user can close. The constructor builds the controls through InitUI, sizes
 * and places the panel from the owner, and shows it non-modally. Other threads push text through
 * UpdateMessage, which marshals the update onto the UI thread. Complete recolors the panel and
 * reveals the close button, whose click closes the form. Disposal re-shows the owner and brings it
 * to the front.
 */
using System;
using System.Windows.Forms;
using System.Media;
using System.Drawing;

namespace BriraRa
{
    /// <summary>
    /// MessageStatus dialog
    /// </summary>
    public class MessageStatus : Form
    {
        /// <summary>
        /// Form the panel is sized and centered against in InitUI and re-shown on disposal, so it
        /// must be set before InitUI runs.
        /// </summary>
        private Form owner = null;
        private Label labelMessage;
        private Label labelTitle;
        private Button buttonOk;

        /// <summary>
        /// Initialize a new instance of the MessageStatus class.
        /// </summary>
        /// <param name="owner">The owner form of this dialog</param>
        /// <param name="title">The title of the message</param>
        public MessageStatus(Form owner, string title)
        {
            InitializeComponent();

            // Must come before InitUI, which reads the owner's size and position. labelTitle only
            // exists after InitUI, so the title is assigned last.
            this.owner = owner;
            InitUI();
            labelTitle.Text = title;
            // Shown non-modally, so the constructor returns at once and the caller keeps running
            // while the panel stays up.
            Show();
        }

        /// <summary>
        /// Unlocks the owner form
        /// </summary>
        /// <param name="disposing">true for force disposing</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Any exception while restoring the owner is discarded so base disposal still
                // runs. DoEvents lets the owner repaint before disposal continues.
                try
                {
                    owner.Show();
                    owner.BringToFront();                    
                    Application.DoEvents();
                }
                catch
                {}
            }
            base.Dispose (disposing);
        }

        /// <summary>
        /// Called only from designer
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 120);
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Location = new Point(0, 0);
            this.MinimizeBox = false;
            this.Name = "MessageStatus";
            this.TopMost = true;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Initializes the UI
        /// </summary>
        protected void InitUI()
        {
            SuspendLayout();
            try
            {
                BackColor = Color.SteelBlue;

                float dpiX = 0;
                float dpiY = 0;
                // The sizes below are scaled by dpi/96, so at 192 DPI the 28-pixel title height
                // becomes 56 pixels.
                Shared.DisplayDPI(this, out dpiX, out dpiY);

                // Auto-scale dimensions are replaced only when both axes exceed the 96-DPI design
                // value set in InitializeComponent.
                if (dpiX > 96 && dpiY > 96)
                {
                    AutoScaleDimensions = new SizeF(dpiX, dpiY);
                }

                // Width matches the owner's client width, and height is the current client height
                // plus 12, so a 120-pixel client height gives 132.
                Size = new Size(owner.ClientSize.Width, ClientSize.Height + 12);
                // The left edge shifts by half the owner's frame width: an owner 240 wide with a
                // client width of 232 gives owner.Left + 4. Vertically the panel is centered on
                // the owner.
                Location = new Point(owner.Left + (owner.Width - owner.ClientSize.Width) / 2, owner.Top + (owner.Height - Height) / 2);

                labelTitle = new Label();
                labelTitle.Name = "labelTitle";
                labelTitle.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
                labelTitle.Font = new Font(labelTitle.Font.Name, 10, FontStyle.Bold);
                labelTitle.Size = new Size(ClientSize.Width, (int)(28 * (dpiY / 96)));
                labelTitle.ForeColor = Color.White;
                labelTitle.Location = new Point(8, 8);

                labelMessage = new Label();
                labelMessage.Name = "labelMessage";
                labelMessage.Anchor = (AnchorStyles.Top) | (AnchorStyles.Left) | (AnchorStyles.Right) | (AnchorStyles.Bottom);
                labelMessage.Font = new Font(labelMessage.Font.Name, 8, FontStyle.Bold);
                labelMessage.Size = new Size(ClientSize.Width, ClientSize.Height - 40);
                labelMessage.Location = new Point(0, (int)(42 * (dpiY / 96)));
                labelMessage.ForeColor = Color.White;

                buttonOk = new Button();
                buttonOk.Name = "labelOkButton";
                buttonOk.Text = "Chiudi";
                buttonOk.Anchor = (AnchorStyles.Bottom) | (AnchorStyles.Right);
                buttonOk.Font = new Font(labelTitle.Font.Name, labelTitle.Font.Size, labelTitle.Font.Style);
                buttonOk.Size = new Size((int)(80 * (dpiX / 96)), (int)(22 * (dpiY / 96)));
                buttonOk.Location = new Point((int)(ClientSize.Width - 92 * (dpiX / 96)), (int)(ClientSize.Height - 34 * (dpiY / 96)));
                buttonOk.BackColor = Color.White;
                // Stays hidden until Complete shows it, so the close button appears only after
                // completion.
                buttonOk.Visible = false;
                buttonOk.Click += new EventHandler(labelOk_Click);

                labelMessage.TextAlign = ContentAlignment.MiddleCenter;

                Controls.Add(labelTitle);
                Controls.Add(buttonOk);
                Controls.Add(labelMessage);
            }
            finally
            {
                ResumeLayout();
            }
        }

        private void labelOk_Click(object sender, EventArgs e)
        {
            // Closing a form shown with Show disposes it, which runs Dispose and re-shows the
            // owner.
            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        /// <summary>
        /// An inner event used for updating msg from other threads.
        /// </summary>
        class MessageEventArgs : EventArgs
        {
            public string Message { get; set; }
            public MessageEventArgs(string message)
            {
                Message = message;
            }
        }

        /// <summary>
        /// Updates the UI with the message
        /// </summary>
        /// <param name="mes">The new message</param>
        public void UpdateMessage(String mes)
        {
            // Invoke blocks the calling thread until DisplayMessage has run on the UI thread, so
            // the label is only touched by the thread that owns it.
            Invoke(new EventHandler<MessageEventArgs>(DisplayMessage), new object[] { this, new MessageEventArgs(mes) });
        }

        /// <summary>
        /// Displays the message in the UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DisplayMessage(object sender, MessageEventArgs e)
        {

            labelMessage.Text = e.Message;
            labelMessage.Refresh();
            // Refresh and DoEvents paint the new text before Invoke returns to the caller.
            Application.DoEvents();
        }

        public string Title { get { return labelTitle.Text; } set { labelTitle.Text = value; } }

        public void Complete(string title)
        {
            // Touches controls directly without Invoke, so it must be called on the UI thread.
            SystemSounds.Asterisk.Play();
            labelTitle.Text = title;
            labelMessage.Text = "";
            buttonOk.Visible = true;
            BackColor = Color.LightSeaGreen;
            // Gives the button text the new background color against its white face.
            buttonOk.ForeColor = BackColor;
        }
    }
}
