/*
 * A borderless modal dialog for editing a fax number and an e-mail address. Populate needs exactly
 * two arguments and fills the boxes from them, fax first. OK copies the texts into the public Fax
 * and EMail fields and sets DialogResult.OK. Annulla only sets Cancel, leaving those fields as
 * they were. The Paint handler draws a one-pixel black frame, the only outline the window has.
 */
using System;
using System.Windows.Forms;

using System.Drawing;
using BriraRa.controls;

namespace BriraRa
{
    public class frmAnaFaxEmail : FormStack
    {
        #region Field

        private Button cmdAnnulla;
        private Button cmdConferma;
        private InputBox txtEMail;
        private Label label2;
        private InputBox txtFax;
        private Label label1;

        /// <summary>
        /// Read by the caller after an OK close; both stay empty unless OK is pressed.
        /// </summary>
        public string EMail = string.Empty;
        public string Fax = string.Empty;

        #endregion

        #region Overrides

        protected override void Dispose( bool disposing )
        {
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.cmdAnnulla = new System.Windows.Forms.Button();
            this.cmdConferma = new System.Windows.Forms.Button();
            this.txtEMail = new InputBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtFax = new InputBox();
            this.label1 = new System.Windows.Forms.Label();
            // 
            // cmdAnnulla
            // 
            this.cmdAnnulla.Location = new System.Drawing.Point(104,90);
            this.cmdAnnulla.Size = new System.Drawing.Size(88, 24);
            this.cmdAnnulla.Text = "Annulla";
            this.cmdAnnulla.Click += new System.EventHandler(this.cmdAnnulla_Click);
            // 
            // cmdConferma
            // 
            this.cmdConferma.Location = new System.Drawing.Point(8, 90);
            this.cmdConferma.Size = new System.Drawing.Size(88, 24);
            this.cmdConferma.Text = "OK";
            this.cmdConferma.Click += new System.EventHandler(this.cmdConferma_Click);
            // 
            // txtEMail
            // 
            this.txtEMail.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.txtEMail.Location = new System.Drawing.Point(56, 50);
            this.txtEMail.MaxLength = 50;
            this.txtEMail.Multiline = false;
            this.txtEMail.Numeric = false;
            this.txtEMail.PasswordChar = '\0';
            this.txtEMail.ReadOnly = false;
            this.txtEMail.SelectionLength = 0;
            this.txtEMail.SelectionStart = 0;
            this.txtEMail.ShowKeyboard = false;
            this.txtEMail.Size = new System.Drawing.Size(136, 23);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.label2.Location = new System.Drawing.Point(8, 53);
            this.label2.Size = new System.Drawing.Size(56, 16);
            this.label2.Text = "E-Mail";
            // 
            // txtFax
            // 
            this.txtFax.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.txtFax.Location = new System.Drawing.Point(56, 18);
            this.txtFax.MaxLength = 18;
            this.txtFax.Multiline = false;
            this.txtFax.Numeric = false;
            this.txtFax.PasswordChar = '\0';
            this.txtFax.ReadOnly = false;
            this.txtFax.SelectionLength = 0;
            this.txtFax.SelectionStart = 0;
            this.txtFax.ShowKeyboard = false;
            this.txtFax.Size = new System.Drawing.Size(136, 23);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(8, 21);
            this.label1.Size = new System.Drawing.Size(40, 16);
            this.label1.Text = "Fax";
            // 
            // frmAnaFaxEmail
            // 
            this.ClientSize = new System.Drawing.Size(200, 128);
            this.ControlBox = false;
            this.Controls.Add(this.cmdAnnulla);
            this.Controls.Add(this.cmdConferma);
            this.Controls.Add(this.txtEMail);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtFax);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            // 
            // frmAnaFaxEmail
            // 
            this.Text = "Fax/E-mail";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmAnaFaxEmail_Paint);

        }

        public override void InitUI()
        {
            this.InitializeComponent();
            // The client size is set again after InitializeComponent, before base.InitUI and
            // centring.
            base.ClientSize = new System.Drawing.Size(200, 128);

            base.InitUI();
            Shared.CenterForm(this);
            this.txtEMail.ShowKeyboard = Shared.ShowKeyboardAlpha;
            this.txtFax.ShowKeyboard = Shared.ShowKeyboardAlpha;
            
        }

        public override void Populate()
        {
            // Both checks throw before any text is set, so a bad call leaves the boxes empty.
            if (this.args == null)
                throw new ArgumentException("Argomenti non assegnati");

            if (this.args.Length != 2)
                throw new ArgumentException("Numero parametri errato");

            this.txtFax.Text = this.args[0].ToString();
            this.txtEMail.Text = this.args[1].ToString();
        }
        #endregion

        #region Events

        private void cmdConferma_Click(object sender, EventArgs e)
        {
            this.Fax = this.txtFax.Text;
            this.EMail = this.txtEMail.Text;
            base.DialogResult = DialogResult.OK;
        }

        private void cmdAnnulla_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.Cancel;
        }

        private void frmAnaFaxEmail_Paint(object sender, PaintEventArgs e)
        {
            Rectangle rect = base.ClientRectangle;
            // Width and height are reduced by one so the right and bottom edges of the rectangle
            // fall inside the client area.
            rect.Height -= 1;
            rect.Width -= 1;
            Pen pen = new Pen(Color.Black);
            e.Graphics.DrawRectangle(pen, rect);
        }

        #endregion



    }
}
