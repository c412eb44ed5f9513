/*
 * Borderless print prompt pushed on the form stack with the proposed port as its only argument.
 * Populate checks that argument, stores it and shows it in the box. Stampa parses the box into
 * ComStampa and closes with OK, while No closes with Cancel and leaves the proposed port. Message
 * can replace the default question text.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using LorleTec.Core;
using BriraRa.controls;

namespace BriraRa
{
	/// <summary>
	/// Richiesta di stampa: mostra il messaggio e la porta di stampa, che si può cambiare.
	/// Argomento: la porta proposta (int). Dopo la chiusura ComStampa è la porta scelta.
	/// </summary>
	public class frmStampaDoc : FormStack
	{
		#region Field

		private Button cmdAnnulla;
		private Button cmdConferma;
		private Label labelMessage;
		private Label label1;
		private InputBox txtPorta;

		private int comStampa;

		#endregion

		public frmStampaDoc() : base()
		{
		}

		#region Overrides

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.cmdAnnulla = new System.Windows.Forms.Button();
			this.cmdConferma = new System.Windows.Forms.Button();
			this.labelMessage = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.txtPorta = new InputBox();
			// 
			// cmdAnnulla
			// 
			this.cmdAnnulla.Location = new System.Drawing.Point(104, 90);
			this.cmdAnnulla.Size = new System.Drawing.Size(88, 24);
			this.cmdAnnulla.Text = "No";
			this.cmdAnnulla.Click += new System.EventHandler(this.cmdAnnulla_Click);
			// 
			// cmdConferma
			// 
			this.cmdConferma.Location = new System.Drawing.Point(8, 90);
			this.cmdConferma.Size = new System.Drawing.Size(88, 24);
			this.cmdConferma.Text = "Stampa";
			this.cmdConferma.Click += new System.EventHandler(this.cmdConferma_Click);
			// 
			// labelMessage
			// 
			this.labelMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.labelMessage.Location = new System.Drawing.Point(8, 10);
			this.labelMessage.Size = new System.Drawing.Size(184, 36);
			this.labelMessage.Text = "Stampare?";
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.label1.Location = new System.Drawing.Point(8, 53);
			this.label1.Size = new System.Drawing.Size(115, 16);
			this.label1.Text = "Porta di stampa";
			// 
			// txtPorta
			// 
			this.txtPorta.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.txtPorta.Location = new System.Drawing.Point(129, 50);
			this.txtPorta.MaxLength = 3;
			this.txtPorta.Multiline = false;
			this.txtPorta.Numeric = true;
			this.txtPorta.PasswordChar = '\0';
			this.txtPorta.ReadOnly = false;
			this.txtPorta.ShowKeyboard = false;
			this.txtPorta.Size = new System.Drawing.Size(63, 23);
			// 
			// frmStampaDoc
			// 
			this.ClientSize = new System.Drawing.Size(200, 128);
			this.ControlBox = false;
			this.Controls.Add(this.labelMessage);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtPorta);
			this.Controls.Add(this.cmdConferma);
			this.Controls.Add(this.cmdAnnulla);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Text = "Stampa";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmStampaDoc_Paint);
		}

		public override void InitUI()
		{
			this.InitializeComponent();
			this.ClientSize = new System.Drawing.Size(200, 128);
			base.InitUI();
			Shared.CenterForm(this);
			this.txtPorta.ShowKeyboard = Shared.ShowKeyboardNumeric;
		}

		/// <summary>
		/// Un solo argomento: la porta di stampa proposta.
		/// </summary>
		public override void Populate()
		{
			// A missing argument array and a wrong count are both rejected before anything is
			// shown.
			if (this.args == null)
				throw new ArgumentException("Argomenti non assegnati");

			if (this.args.Length != 1)
				throw new ArgumentException("Numero parametri errato");

			// The argument must be a boxed int; any other type makes this cast throw
			// InvalidCastException.
			this.comStampa = (int)this.args[0];
			this.txtPorta.Text = this.comStampa.ToString();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Testo della domanda mostrata sopra la porta.
		/// </summary>
		public string Message
		{
			get { return this.labelMessage.Text; }
			set { this.labelMessage.Text = value; }
		}

		/// <summary>
		/// Porta di stampa: quella proposta, o quella indicata se si conferma la stampa.
		/// </summary>
		public int ComStampa
		{
			get { return this.comStampa; }
		}

		#endregion

		#region Events

		private void cmdConferma_Click(object sender, EventArgs e)
		{
			// The port box is read back only on confirmation, so edits are discarded when the user
			// answers No.
			this.comStampa = Conversions.ToInt(this.txtPorta.Text);
			base.DialogResult = DialogResult.OK;
		}

		private void cmdAnnulla_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
		}

		private void frmStampaDoc_Paint(object sender, PaintEventArgs e)
		{
			// la form non ha bordo: si disegna una cornice di un pixel
			Rectangle rect = base.ClientRectangle;
			// One pixel less in each direction keeps the right and bottom lines of the frame
			// inside the client area.
			rect.Height -= 1;
			rect.Width -= 1;
			Pen pen = new Pen(Color.Black);
			e.Graphics.DrawRectangle(pen, rect);
		}

		#endregion
	}
}
