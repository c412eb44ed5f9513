/*
 * Borderless dialog for a line's gift quantity. Populate resets both values to zero, then the
 * caller sets the properties, whose setters also write the formatted values into the boxes. OK
 * parses both boxes back into the fields and closes with DialogResult.OK. Annulla closes with
 * Cancel and leaves the fields at the values the caller set.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using LorleTec.Core;
using BriraRa.controls;

namespace BriraRa
{
	/// <summary>
	/// Omaggio della riga: quantità fissa o percentuale della quantità riga. Il chiamante imposta
	/// QtaOmag e PercQtaOmag dopo il push e le rilegge dopo DialogResult.OK.
	/// </summary>
	public class frmQtaOmag : FormStack
	{
		#region Field

		private Button cmdAnnulla;
		private Button cmdConferma;
		private Label label1;
		private Label label2;
		private InputBox txtQtaOmag;
		private InputBox txtPercQtaOmag;

		/// <summary>
		/// These fields change only through the property setters or on confirmation; typing in the
		/// boxes alone does not update them.
		/// </summary>
		private decimal qtaOmag;
		private decimal percQtaOmag;

		#endregion

		public frmQtaOmag() : base()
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
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.txtQtaOmag = new InputBox();
			this.txtPercQtaOmag = new InputBox();
			// 
			// cmdAnnulla
			// 
			this.cmdAnnulla.Location = new System.Drawing.Point(104, 90);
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
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.label1.Location = new System.Drawing.Point(8, 21);
			this.label1.Size = new System.Drawing.Size(96, 16);
			this.label1.Text = "Q.tà omaggio";
			// 
			// txtQtaOmag
			// 
			this.txtQtaOmag.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.txtQtaOmag.Location = new System.Drawing.Point(112, 18);
			this.txtQtaOmag.MaxLength = 15;
			this.txtQtaOmag.Multiline = false;
			this.txtQtaOmag.Numeric = true;
			this.txtQtaOmag.PasswordChar = '\0';
			this.txtQtaOmag.ReadOnly = false;
			this.txtQtaOmag.ShowKeyboard = false;
			this.txtQtaOmag.Size = new System.Drawing.Size(80, 23);
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.label2.Location = new System.Drawing.Point(8, 53);
			this.label2.Size = new System.Drawing.Size(96, 16);
			this.label2.Text = "% omaggio";
			// 
			// txtPercQtaOmag
			// 
			this.txtPercQtaOmag.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.txtPercQtaOmag.Location = new System.Drawing.Point(112, 50);
			this.txtPercQtaOmag.MaxLength = 8;
			this.txtPercQtaOmag.Multiline = false;
			this.txtPercQtaOmag.Numeric = true;
			this.txtPercQtaOmag.PasswordChar = '\0';
			this.txtPercQtaOmag.ReadOnly = false;
			this.txtPercQtaOmag.ShowKeyboard = false;
			this.txtPercQtaOmag.Size = new System.Drawing.Size(80, 23);
			// 
			// frmQtaOmag
			// 
			this.ClientSize = new System.Drawing.Size(200, 128);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtQtaOmag);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtPercQtaOmag);
			this.Controls.Add(this.cmdConferma);
			this.Controls.Add(this.cmdAnnulla);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Text = "Omaggio";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmQtaOmag_Paint);
		}

		public override void InitUI()
		{
			this.InitializeComponent();
			// The client size is applied again before centring, so Shared.CenterForm works on
			// 200x128.
			this.ClientSize = new System.Drawing.Size(200, 128);
			base.InitUI();
			Shared.CenterForm(this);
			this.txtQtaOmag.ShowKeyboard = Shared.ShowKeyboardNumeric;
			this.txtPercQtaOmag.ShowKeyboard = Shared.ShowKeyboardNumeric;
		}

		public override void Populate()
		{
			// i valori arrivano dalle proprietà, impostate dopo il push
			this.QtaOmag = 0;
			this.PercQtaOmag = 0;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Quantità omaggio fissa.
		/// </summary>
		public decimal QtaOmag
		{
			get { return this.qtaOmag; }
			set
			{
				this.qtaOmag = value;
				// The box shows the value in FORMAT_QTA, while the field keeps the exact decimal.
				this.txtQtaOmag.Text = value.ToString(FormatToVideo.FORMAT_QTA);
			}
		}

		/// <summary>
		/// Percentuale omaggio sulla quantità riga; se diversa da zero prevale sulla quantità fissa.
		/// </summary>
		public decimal PercQtaOmag
		{
			get { return this.percQtaOmag; }
			set
			{
				this.percQtaOmag = value;
				this.txtPercQtaOmag.Text = value.ToString(FormatToVideo.FORMAT_PERC);
			}
		}

		#endregion

		#region Events

		private void cmdConferma_Click(object sender, EventArgs e)
		{
			// i valori passano alle proprietà solo alla conferma
			this.qtaOmag = Conversions.ToDecimal(this.txtQtaOmag.Text);
			// An edited box is read only here, so a value typed and then cancelled never reaches
			// the properties.
			this.percQtaOmag = Conversions.ToDecimal(this.txtPercQtaOmag.Text);
			base.DialogResult = DialogResult.OK;
		}

		private void cmdAnnulla_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
		}

		private void frmQtaOmag_Paint(object sender, PaintEventArgs e)
		{
			// la form non ha bordo: si disegna una cornice di un pixel
			Rectangle rect = base.ClientRectangle;
			// Width and height shrink by one so the right and bottom edges fall inside the client
			// area; e.g. 200x128 draws from 0,0 to 199,127.
			rect.Height -= 1;
			rect.Width -= 1;
			Pen pen = new Pen(Color.Black);
			e.Graphics.DrawRectangle(pen, rect);
		}

		#endregion
	}
}
