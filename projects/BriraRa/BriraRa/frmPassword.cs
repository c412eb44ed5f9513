/*
 * Modal unlock-code dialog: a borderless form that shows the message passed as its only argument,
 * with a six-character password box and OK/Annulla buttons. InitUI must run first because it
 * creates the controls that Populate then fills. On OK the entered code is rejected if it is zero
 * or already stored in the OTP_Codes preference; otherwise OTP.CheckPassword checks it. An
 * accepted code is appended to that preference and the dialog closes with DialogResult.OK.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using LorleTec.Core;
using BriraRa.controls;
using LorleTec.Core.Utils;
using System.ComponentModel;
using LorleTec.Core.Config;

namespace BriraRa
{
  /// <summary>
	/// Descrizione di riepilogo per frmPassword.
	/// </summary>
	public class frmPassword : FormStack
	{
    private System.Windows.Forms.Button cmdAnnulla;
    private System.Windows.Forms.Button cmdConferma;
    private BriraRa.controls.InputBox txtPassword;
    private System.Windows.Forms.Label labelMessage;
    private Label label1;

		#region Dispose
		public frmPassword():base()
		{
			
		}

		/// <summary>
		/// Pulire le risorse in uso.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
		#endregion

		/// <summary>
		/// Metodo necessario per il supporto della finestra di progettazione. Non modificare
		/// con l'editor di codice.
		/// </summary>
		private void InitializeComponent()
		{
            this.cmdAnnulla = new System.Windows.Forms.Button();
            this.cmdConferma = new System.Windows.Forms.Button();
            this.txtPassword = new BriraRa.controls.InputBox();
            this.label1 = new System.Windows.Forms.Label();
            this.labelMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // cmdAnnulla
            // 
            this.cmdAnnulla.Location = new System.Drawing.Point(104, 90);
            this.cmdAnnulla.Name = "cmdAnnulla";
            this.cmdAnnulla.Size = new System.Drawing.Size(88, 24);
            this.cmdAnnulla.TabIndex = 0;
            this.cmdAnnulla.Text = "Annulla";
            this.cmdAnnulla.Click += new System.EventHandler(this.cmdAnnulla_Click);
            // 
            // cmdConferma
            // 
            this.cmdConferma.Location = new System.Drawing.Point(8, 90);
            this.cmdConferma.Name = "cmdConferma";
            this.cmdConferma.Size = new System.Drawing.Size(88, 24);
            this.cmdConferma.TabIndex = 1;
            this.cmdConferma.Text = "OK";
            this.cmdConferma.Click += new System.EventHandler(this.cmdConferma_Click);
            // 
            // txtPassword
            // 
            this.txtPassword.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.txtPassword.Location = new System.Drawing.Point(129, 50);
            this.txtPassword.MaxLength = 6;
            this.txtPassword.Multiline = false;
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Numeric = false;
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.ReadOnly = false;
            this.txtPassword.SelectionLength = 0;
            this.txtPassword.SelectionStart = 0;
            this.txtPassword.ShowKeyboard = false;
            this.txtPassword.Size = new System.Drawing.Size(63, 23);
            this.txtPassword.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(8, 53);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(115, 16);
            this.label1.Text = "Codice di sblocco";
            // 
            // labelMessage
            // 
            this.labelMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.labelMessage.Location = new System.Drawing.Point(8, 10);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(184, 36);
            this.labelMessage.Text = "Cliente con blocco fisso in anagrafica";
            // 
            // frmPassword
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(200, 128);
            this.ControlBox = false;
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.cmdAnnulla);
            this.Controls.Add(this.cmdConferma);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmPassword";
            this.Text = "Blocco cliente";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmPassword_Paint);
            this.ResumeLayout(false);

		}

    #region InitUI

    /// <summary>
    /// Builds the controls here rather than in the constructor. It then sets the 200×128 client
    /// size again before base.InitUI and centers the form.
    /// </summary>
    public override void InitUI()
    {
      this.InitializeComponent();
      this.ClientSize = new Size(200, 128);
      base.InitUI();

      Shared.CenterForm(this);

      this.txtPassword.ShowKeyboard = Shared.ShowKeyboardNumeric;
    }

    #endregion

    #region Populate

    /// <summary>
    /// Requires args to hold exactly one element; its string form replaces the default message
    /// text.
    /// </summary>
    public override void Populate()
    {
      if (this.args == null)
        throw new ArgumentException("Argomenti non assegnati");

      if (args.Length != 1)
        throw new ArgumentException("Numero parametri errato");

      this.labelMessage.Text = this.args[0].ToString();
    }

    #endregion

    private void cmdConferma_Click(object sender, EventArgs e)
    {
      int otp = this.txtPassword.Text.ToInt();

      // Zero is treated as no code entered; the message quotes MaxLength, which is 6.
      if (otp == 0)
      {
        MessageBox.Show(string.Format("Indicare il codice sblocco di {0} cifre", this.txtPassword.MaxLength), "Business Mobile");
        return;
      }

      // The reuse check runs before OTP.CheckPassword, so a previously accepted code is refused
      // with the same message as a wrong one.
      if (this.CheckUsedCode(otp))
      {
        MessageBox.Show("Codice non valido.\r\nVerificare che la data di sistema sia corretta e ritentare nuovamente.", "Business Mobile");
        return;
      }

      if (OTP.CheckPassword(otp))
      {
        // Recording the code before closing makes any later attempt with the same code fail the
        // reuse check.
        this.SaveLastCode(otp);
        this.DialogResult = DialogResult.OK;
      }
      else
        MessageBox.Show("Codice non valido.\r\nVerificare che la data di sistema sia corretta e ritentare nuovamente.", "Business Mobile");
    }

    private void cmdAnnulla_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
    }

    /// <summary>
    /// Salva il codice di sblocco corrente in precedenza utilizzato
    /// </summary>
    /// <param name="code"></param>
    private void SaveLastCode(int code)
    {
      string currentValues = Shared.Options.ReadValue("OTP_Codes", "", "BriraRa", "Preference").AsString;

      // Entries end with a space, so a six-digit code takes 7 characters. Eight entries make 56
      // characters, which is over 50; dropping the first 7 removes the oldest entry and keeps the
      // newest seven (49 characters).
      currentValues += code + " ";
      
      if (currentValues.Length > 50)
        currentValues = currentValues.Substring(7);

      Shared.Options.WriteValue(new OptionValue("BriraRa", "OTP_Codes", currentValues), "Preference");
    }

    /// <summary>
    /// Ritorna i valori salvati dei codici precedenti
    /// </summary>
    /// <returns></returns>
    private string[] ReadCodes()
    {
      string values = Shared.Options.ReadValue("OTP_Codes", "", "BriraRa", "Preference").AsString;
      // The trailing space leaves an empty last element in the result.
      return values.Split(' ');
    }

    /// <summary>
    /// Controlla se il codice fornito è stato in precedenza utilizzato
    /// </summary>
    /// <param name="newCode"></param>
    /// <returns></returns>
    private bool CheckUsedCode(int newCode)
    {
      string[] currentCodes = this.ReadCodes();

      foreach (string s in currentCodes)
        if (s.ToInt() == newCode)
          return true;

      return false;
    }

    private void frmPassword_Paint(object sender, PaintEventArgs e)
    {
      Rectangle rctb = this.ClientRectangle;
      // Shrinking by one pixel keeps the right and bottom edges of the black frame inside the
      // client area, since DrawRectangle covers Width+1 by Height+1 pixels. The form has no border
      // of its own.
      rctb.Height -= 1;
      rctb.Width -= 1;
      Pen pen = new Pen(Color.Black);
      e.Graphics.DrawRectangle(pen, rctb);
    }
	}
}
