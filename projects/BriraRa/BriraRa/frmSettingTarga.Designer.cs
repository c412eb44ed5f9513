namespace BriraRa
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using BriraRa.controls;

	public class frmSettingTarga : FormStack
	{
		private bool passwordIsValid;
		private bool onlyPassword;
		private System.Windows.Forms.Button btnCanc;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Label labelMagazzino;
		private System.Windows.Forms.Label labelTarga;
		private System.Windows.Forms.Label labelPassword;
		private BriraRa.controls.InputBox txtPassword;
		private BriraRa.controls.InputBox txtTarga;
		private string passwordToMatch = "";

		public frmSettingTarga()
		{
			this.EnableCache = false;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
            this.btnCanc = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.labelMagazzino = new System.Windows.Forms.Label();
            this.txtTarga = new BriraRa.controls.InputBox();
            this.labelTarga = new System.Windows.Forms.Label();
            this.labelPassword = new System.Windows.Forms.Label();
            this.txtPassword = new BriraRa.controls.InputBox();
            this.SuspendLayout();
            // 
            // btnCanc
            // 
            this.btnCanc.Location = new System.Drawing.Point(113, 127);
            this.btnCanc.Name = "btnCanc";
            this.btnCanc.Size = new System.Drawing.Size(72, 25);
            this.btnCanc.TabIndex = 3;
            this.btnCanc.Text = "Annulla";
            this.btnCanc.Click += new System.EventHandler(this.btnCanc_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(19, 127);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(72, 25);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // labelMagazzino
            // 
            this.labelMagazzino.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
            this.labelMagazzino.Location = new System.Drawing.Point(19, 7);
            this.labelMagazzino.Name = "labelMagazzino";
            this.labelMagazzino.Size = new System.Drawing.Size(166, 16);
            this.labelMagazzino.Text = "Magazzino";
            this.labelMagazzino.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtTarga
            // 
            this.txtTarga.Location = new System.Drawing.Point(22, 99);
            this.txtTarga.MaxLength = 10;
            this.txtTarga.Name = "txtTarga";
            this.txtTarga.ShowKeyboard = true;
            this.txtTarga.Size = new System.Drawing.Size(163, 21);
            this.txtTarga.TabIndex = 1;
            this.txtTarga.Text = "AB123CD";
            // 
            // labelTarga
            // 
            this.labelTarga.Location = new System.Drawing.Point(22, 80);
            this.labelTarga.Name = "labelTarga";
            this.labelTarga.Size = new System.Drawing.Size(166, 16);
            this.labelTarga.Text = "Targa automezzo";
            // 
            // labelPassword
            // 
            this.labelPassword.Location = new System.Drawing.Point(22, 32);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new System.Drawing.Size(166, 16);
            this.labelPassword.Text = "Password";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(22, 51);
            this.txtPassword.MaxLength = 10;
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.ShowKeyboard = true;
            this.txtPassword.Size = new System.Drawing.Size(163, 21);
            this.txtPassword.TabIndex = 0;
            this.txtPassword.Text = "AB123CD";
            // 
            // frmSettingTarga
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(200, 160);
            this.ControlBox = false;
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.labelTarga);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.txtTarga);
            this.Controls.Add(this.labelMagazzino);
            this.Controls.Add(this.btnCanc);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MinimizeBox = false;
            this.Name = "frmSettingTarga";
            this.Text = "Dati Agente";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmSettaData_Paint);
            this.ResumeLayout(false);

		}

		#endregion

		public override void InitUI()
		{
			this.InitializeComponent();

			this.ClientSize = new Size(200, 160);
			base.InitUI();
			// put the form in the center of the screen
			Shared.CenterForm(this);
		}

		public override void LoadDataThread()
		{
			if (this.args == null)
			{
				throw new ArgumentException("Argomenti non assegnati");
			}

			if (this.args.Length != 1)
				throw new ArgumentException("Numero parametri errato");

			this.onlyPassword = (bool)this.args[0];
			base.LoadDataThread();
		}

		private void frmSettaData_Paint(Object sender, PaintEventArgs e)
		{
			Rectangle rec = this.ClientRectangle;
			rec.Height -= 1;
			rec.Width -= 1;

			Pen p = new Pen(Color.Black);
			e.Graphics.DrawRectangle(p, rec);
		}

		private void btnOK_Click(Object sender, EventArgs e)
		{
			this.passwordIsValid = this.ValidatePassword();
			if (this.passwordIsValid)
			{
				this.DialogResult = DialogResult.OK;
				return;
			}
			MessageBox.Show("Password non valida", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
		}

		private bool ValidatePassword()
		{
			bool valid = true;
			if (this.txtPassword.Enabled)
			{
				valid = LorleTec.Core.Utils.Crypto.EncodePassword(this.txtPassword.Text) == this.passwordToMatch;
			}
			return valid;
		}

		private void btnCanc_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		public string Targa
		{
			get { return this.txtTarga.Text; }
			set { this.txtTarga.Text = value; }
		}

		public string Magazzino
		{
			set { this.labelMagazzino.Text = value; }
		}

		public bool PasswordIsValid
		{
			get { return this.passwordIsValid; }
		}

		public string PasswordToMatch
		{
			set
			{
				this.passwordToMatch = value;
				this.txtPassword.Text = "";
				if (this.onlyPassword)
				{
					this.Text = "Login";
					this.txtTarga.Visible = false;
					this.labelTarga.Visible = false;
					this.labelMagazzino.Text = "Richiesta password";
				}
				else
				{
					this.Text = "Dati agente";
					this.txtPassword.Enabled = (!LorleTec.Core.Config.OptionGlobal.NoLogin && this.passwordToMatch != LorleTec.Core.Utils.Crypto.EmptyPassword && !string.IsNullOrEmpty(this.passwordToMatch));
					this.labelPassword.Enabled = this.txtPassword.Enabled;
				}
			}
		}
	}
}
