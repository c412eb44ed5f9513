/*
 * Dialog for typing one text: OK and Annulla, also reached by Enter and Esc, close it with
 * DialogResult OK or Cancel.
 */
using System;
using System.Windows.Forms;

namespace BriraRa
{
	/// <summary>
	/// Inserimento di un testo: il titolo dice cosa inserire, OK restituisce TestoInput.
	/// </summary>
	public class frmTastEx : FormStack
	{
		private System.Windows.Forms.Button cmdAnnulla;
		private System.Windows.Forms.Button cmdConferma;
		private System.Windows.Forms.TextBox txtInput;

		public frmTastEx() : base()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.cmdAnnulla = new System.Windows.Forms.Button();
			this.cmdConferma = new System.Windows.Forms.Button();
			this.txtInput = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// txtInput
			// 
			this.txtInput.Location = new System.Drawing.Point(8, 16);
			this.txtInput.Name = "txtInput";
			this.txtInput.Size = new System.Drawing.Size(224, 21);
			this.txtInput.TabIndex = 0;
			// 
			// cmdConferma
			// 
			this.cmdConferma.Location = new System.Drawing.Point(8, 48);
			this.cmdConferma.Name = "cmdConferma";
			this.cmdConferma.Size = new System.Drawing.Size(88, 24);
			this.cmdConferma.TabIndex = 1;
			this.cmdConferma.Text = "OK";
			this.cmdConferma.DialogResult = DialogResult.OK;
			// 
			// cmdAnnulla
			// 
			this.cmdAnnulla.Location = new System.Drawing.Point(104, 48);
			this.cmdAnnulla.Name = "cmdAnnulla";
			this.cmdAnnulla.Size = new System.Drawing.Size(88, 24);
			this.cmdAnnulla.TabIndex = 2;
			this.cmdAnnulla.Text = "Annulla";
			this.cmdAnnulla.DialogResult = DialogResult.Cancel;
			// 
			// frmTastEx
			// 
			this.AcceptButton = this.cmdConferma;
			this.CancelButton = this.cmdAnnulla;
			this.ClientSize = new System.Drawing.Size(240, 84);
			this.Controls.Add(this.txtInput);
			this.Controls.Add(this.cmdConferma);
			this.Controls.Add(this.cmdAnnulla);
			this.Name = "frmTastEx";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Reads and writes the text box's own MaxLength.
		/// </summary>
		public int MaxLenght
		{
			get { return txtInput.MaxLength; }
			set { txtInput.MaxLength = value; }
		}

		public string TestoInput
		{
			get { return txtInput.Text; }
			set { txtInput.Text = value; }
		}
	}
}
