/*
 * Works through the form-stack sequence. InitUI builds the controls, LoadDataThread takes the
 * default data connection and reads the extended-data option, Populate clears every box and shows
 * or hides the third tab, and the OK button saves through SaveAnag. The payment code can be picked
 * through the zoom link or typed in, and its description is refreshed after validation or when the
 * keyboard closes. Errors raised while saving are caught in the toolbar handler and passed to
 * Shared.HandleError.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LorleTec.Core;
using LorleTec.Core.Config;
using BriraRa.controls;

namespace BriraRa
{
	/// <summary>
	/// Nuovo cliente immesso dal palmare: anagrafica di tipo Mobile con codice nuovo, salvata da
	/// Anag.Salva. Con l'opzione "Nuovo cliente esteso" si immettono anche ABI/CAB, pagamento e
	/// giorno di consegna.
	/// </summary>
	public class frmAnag : FormStack
	{
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton btnOK;
		private System.Windows.Forms.ToolBarButton btnCanc;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabGenerale;
		private System.Windows.Forms.TabPage tabContatti;
		private System.Windows.Forms.TabPage tabAltri;
		private System.Windows.Forms.Label lblRagSoc;
		private System.Windows.Forms.Label lblInd;
		private System.Windows.Forms.Label lblCap;
		private System.Windows.Forms.Label lblCitta;
		private System.Windows.Forms.Label lblProv;
		private System.Windows.Forms.Label lblCodFis;
		private System.Windows.Forms.Label lblParIva;
		private System.Windows.Forms.Label lblTel;
		private System.Windows.Forms.Label lblFax;
		private System.Windows.Forms.Label lblEmail;
		private System.Windows.Forms.Label lblContatto;
		private System.Windows.Forms.Label lblNote;
		private System.Windows.Forms.Label lblAbi;
		private System.Windows.Forms.Label lblCab;
		private System.Windows.Forms.Label lblGiornoCons;
		private System.Windows.Forms.LinkLabel lnkCodPag;
		private InputBox txtRagSoc;
		private InputBox txtInd;
		private InputBox txtCap;
		private InputBox txtCitta;
		private InputBox txtProv;
		private InputBox txtCodFis;
		private InputBox txtParIva;
		private InputBox txtTel;
		private InputBox txtFax;
		private InputBox txtEmail;
		private InputBox txtContatto;
		private InputBox txtNote;
		private InputBox txtAbi;
		private InputBox txtMobAbiDes;
		private InputBox txtCab;
		private InputBox txtMobCabDes;
		private InputBox txtCodPag;
		private InputBox txtCodPag_des;
		private InputBox txtGiornoCons;

		private OneData data;
		/// <summary>
		/// Set in LoadDataThread from the global option; only the value 1 enables the extended
		/// fields, both on screen and in SaveAnag.
		/// </summary>
		private bool datiEstesi;

		public frmAnag()
		{
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.btnOK = new System.Windows.Forms.ToolBarButton();
			this.btnCanc = new System.Windows.Forms.ToolBarButton();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabGenerale = new System.Windows.Forms.TabPage();
			this.tabContatti = new System.Windows.Forms.TabPage();
			this.tabAltri = new System.Windows.Forms.TabPage();
			this.lblRagSoc = new System.Windows.Forms.Label();
			this.lblInd = new System.Windows.Forms.Label();
			this.lblCap = new System.Windows.Forms.Label();
			this.lblCitta = new System.Windows.Forms.Label();
			this.lblProv = new System.Windows.Forms.Label();
			this.lblCodFis = new System.Windows.Forms.Label();
			this.lblParIva = new System.Windows.Forms.Label();
			this.lblTel = new System.Windows.Forms.Label();
			this.lblFax = new System.Windows.Forms.Label();
			this.lblEmail = new System.Windows.Forms.Label();
			this.lblContatto = new System.Windows.Forms.Label();
			this.lblNote = new System.Windows.Forms.Label();
			this.lblAbi = new System.Windows.Forms.Label();
			this.lblCab = new System.Windows.Forms.Label();
			this.lblGiornoCons = new System.Windows.Forms.Label();
			this.lnkCodPag = new System.Windows.Forms.LinkLabel();
			this.txtRagSoc = new InputBox();
			this.txtInd = new InputBox();
			this.txtCap = new InputBox();
			this.txtCitta = new InputBox();
			this.txtProv = new InputBox();
			this.txtCodFis = new InputBox();
			this.txtParIva = new InputBox();
			this.txtTel = new InputBox();
			this.txtFax = new InputBox();
			this.txtEmail = new InputBox();
			this.txtContatto = new InputBox();
			this.txtNote = new InputBox();
			this.txtAbi = new InputBox();
			this.txtMobAbiDes = new InputBox();
			this.txtCab = new InputBox();
			this.txtMobCabDes = new InputBox();
			this.txtCodPag = new InputBox();
			this.txtCodPag_des = new InputBox();
			this.txtGiornoCons = new InputBox();
			// 
			// toolBar1
			// 
			this.toolBar1.Buttons.Add(this.btnOK);
			this.toolBar1.Buttons.Add(this.btnCanc);
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// tabControl1
			// 
			this.tabControl1.TabPages.Add(this.tabGenerale);
			this.tabControl1.TabPages.Add(this.tabContatti);
			this.tabControl1.TabPages.Add(this.tabAltri);
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(240, 268);
			// 
			// tabGenerale
			// 
			this.tabGenerale.Controls.Add(this.lblRagSoc);
			this.tabGenerale.Controls.Add(this.txtRagSoc);
			this.tabGenerale.Controls.Add(this.lblInd);
			this.tabGenerale.Controls.Add(this.txtInd);
			this.tabGenerale.Controls.Add(this.lblCap);
			this.tabGenerale.Controls.Add(this.txtCap);
			this.tabGenerale.Controls.Add(this.lblProv);
			this.tabGenerale.Controls.Add(this.txtProv);
			this.tabGenerale.Controls.Add(this.lblCitta);
			this.tabGenerale.Controls.Add(this.txtCitta);
			this.tabGenerale.Controls.Add(this.lblCodFis);
			this.tabGenerale.Controls.Add(this.txtCodFis);
			this.tabGenerale.Controls.Add(this.lblParIva);
			this.tabGenerale.Controls.Add(this.txtParIva);
			this.tabGenerale.Location = new System.Drawing.Point(0, 0);
			this.tabGenerale.Size = new System.Drawing.Size(240, 245);
			this.tabGenerale.Text = "Generale";
			this.SetField(this.lblRagSoc, "Ragione sociale", this.txtRagSoc, 100, 8);
			this.SetField(this.lblInd, "Indirizzo", this.txtInd, 100, 48);
			// CAP e provincia sulla stessa riga
			this.SetField(this.lblCap, "CAP", this.txtCap, 10, 88);
			this.txtCap.Size = new System.Drawing.Size(100, 20);
			this.SetField(this.lblProv, "Prov.", this.txtProv, 2, 88);
			this.lblProv.Location = new System.Drawing.Point(126, 88);
			this.txtProv.Location = new System.Drawing.Point(126, 104);
			this.txtProv.Size = new System.Drawing.Size(40, 20);
			this.SetField(this.lblCitta, "Città", this.txtCitta, 50, 128);
			this.SetField(this.lblCodFis, "Codice fiscale", this.txtCodFis, 20, 168);
			this.SetField(this.lblParIva, "Partita IVA", this.txtParIva, 20, 208);
			// 
			// tabContatti
			// 
			this.tabContatti.Controls.Add(this.lblTel);
			this.tabContatti.Controls.Add(this.txtTel);
			this.tabContatti.Controls.Add(this.lblFax);
			this.tabContatti.Controls.Add(this.txtFax);
			this.tabContatti.Controls.Add(this.lblEmail);
			this.tabContatti.Controls.Add(this.txtEmail);
			this.tabContatti.Controls.Add(this.lblContatto);
			this.tabContatti.Controls.Add(this.txtContatto);
			this.tabContatti.Controls.Add(this.lblNote);
			this.tabContatti.Controls.Add(this.txtNote);
			this.tabContatti.Location = new System.Drawing.Point(0, 0);
			this.tabContatti.Size = new System.Drawing.Size(240, 245);
			this.tabContatti.Text = "Contatti";
			this.SetField(this.lblTel, "Telefono", this.txtTel, 30, 8);
			this.SetField(this.lblFax, "Fax", this.txtFax, 30, 48);
			this.SetField(this.lblEmail, "E-Mail", this.txtEmail, 100, 88);
			this.SetField(this.lblContatto, "Contatto", this.txtContatto, 50, 128);
			this.SetField(this.lblNote, "Note", this.txtNote, 0, 168);
			this.txtNote.Multiline = true;
			this.txtNote.Size = new System.Drawing.Size(224, 56);
			// 
			// tabAltri
			// 
			this.tabAltri.Controls.Add(this.lblAbi);
			this.tabAltri.Controls.Add(this.txtAbi);
			this.tabAltri.Controls.Add(this.txtMobAbiDes);
			this.tabAltri.Controls.Add(this.lblCab);
			this.tabAltri.Controls.Add(this.txtCab);
			this.tabAltri.Controls.Add(this.txtMobCabDes);
			this.tabAltri.Controls.Add(this.lnkCodPag);
			this.tabAltri.Controls.Add(this.txtCodPag);
			this.tabAltri.Controls.Add(this.txtCodPag_des);
			this.tabAltri.Controls.Add(this.lblGiornoCons);
			this.tabAltri.Controls.Add(this.txtGiornoCons);
			this.tabAltri.Location = new System.Drawing.Point(0, 0);
			this.tabAltri.Size = new System.Drawing.Size(240, 245);
			this.tabAltri.Text = "Altri dati";
			// codice a sinistra, descrizione a destra
			this.SetField(this.lblAbi, "ABI", this.txtAbi, 5, 8);
			this.txtAbi.Numeric = true;
			this.txtAbi.Size = new System.Drawing.Size(56, 20);
			this.SetField(null, null, this.txtMobAbiDes, 50, 8);
			this.txtMobAbiDes.Location = new System.Drawing.Point(66, 24);
			this.txtMobAbiDes.Size = new System.Drawing.Size(166, 20);
			this.SetField(this.lblCab, "CAB", this.txtCab, 5, 48);
			this.txtCab.Numeric = true;
			this.txtCab.Size = new System.Drawing.Size(56, 20);
			this.SetField(null, null, this.txtMobCabDes, 50, 48);
			this.txtMobCabDes.Location = new System.Drawing.Point(66, 64);
			this.txtMobCabDes.Size = new System.Drawing.Size(166, 20);
			this.lnkCodPag.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Underline);
			this.lnkCodPag.Location = new System.Drawing.Point(8, 88);
			this.lnkCodPag.Size = new System.Drawing.Size(120, 16);
			this.lnkCodPag.Text = "Pagamento";
			this.lnkCodPag.Click += new System.EventHandler(this.lnkCodPag_Click);
			this.SetField(null, null, this.txtCodPag, 5, 88);
			this.txtCodPag.Size = new System.Drawing.Size(56, 20);
			this.txtCodPag.ShowKeyboardClosed += new InputBox.ShowKeyboardClosedEventHandler(this.txtCodPag_ShowKeyboardClosed);
			this.txtCodPag.Validated += new System.EventHandler(this.txtCodPag_Validated);
			this.SetField(null, null, this.txtCodPag_des, 0, 88);
			this.txtCodPag_des.Location = new System.Drawing.Point(66, 104);
			this.txtCodPag_des.Size = new System.Drawing.Size(166, 20);
			this.txtCodPag_des.ReadOnly = true;
			this.SetField(this.lblGiornoCons, "Giorno consegna", this.txtGiornoCons, 3, 128);
			this.txtGiornoCons.Numeric = true;
			this.txtGiornoCons.Size = new System.Drawing.Size(56, 20);
			// 
			// frmAnag
			// 
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.toolBar1);
			this.Text = "Nuovo cliente";
		}

		/// <summary>
		/// Etichetta sopra e casella sotto, alla riga indicata; maxLength 0 = senza limite.
		/// </summary>
		private void SetField(Label label, string caption, InputBox box, int maxLength, int top)
		{
			// Without a label, only the box is placed, still 16 pixels below top, so the callers
			// move it afterwards.
			if (label != null)
			{
				label.Location = new System.Drawing.Point(8, top);
				label.Size = new System.Drawing.Size(224, 16);
				label.Text = caption;
			}
			box.Location = new System.Drawing.Point(8, top + 16);
			box.Size = new System.Drawing.Size(224, 20);
			// A maxLength of 0, as used for Note, leaves the box's own limit unchanged.
			if (maxLength > 0)
				box.MaxLength = maxLength;
		}

		protected override System.Windows.Forms.ToolBar StandardToolBar
		{
			get {return this.toolBar1;}
		}

		public override void InitUI()
		{
			WaitCursor.Show(true);

			InitializeComponent();

			this.Name = "frmAnag";

			base.InitUI();

			this.btnOK.ImageIndex = Shared.ToolBarButton.Apply;
			this.btnCanc.ImageIndex = Shared.ToolBarButton.Undo;

			// Keyboard type is chosen per box after the controls exist: numeric boxes (ABI, CAB,
			// delivery day) get the numeric keyboard, and every other InputBox gets the alphabetic
			// one.
			foreach (TabPage page in this.tabControl1.TabPages)
			{
				foreach (Control c in page.Controls)
				{
					InputBox box = c as InputBox;
					if (box != null)
						box.ShowKeyboard = box.Numeric ? Shared.ShowKeyboardNumeric : Shared.ShowKeyboardAlpha;
				}
			}

			WaitCursor.Show(false);
		}

		public override void LoadDataThread()
		{
			// nessun argomento
			if (args != null && args.Length != 0)
				throw new ArgumentException("Numero parametri errato");

			data = OneData.Data;

			// "Nuovo cliente esteso": ABI/CAB, cod. pagamento e giorno consegna
			datiEstesi = Shared.Options.ReadValue(OptionGlobal.KeyName.DATI_CLI_EXT, 0, OptionGlobal.CATEGORY, OptionGlobal.CHIAVE_GLOBALE).AsInt == 1;

			base.LoadDataThread();
		}

		public override void Populate()
		{
			// la form è riusata dalla cache: ogni apertura parte vuota
			foreach (TabPage page in new TabPage[] { this.tabGenerale, this.tabContatti, this.tabAltri })
			{
				foreach (Control c in page.Controls)
				{
					if (c is InputBox)
						c.Text = string.Empty;
				}
			}
			// The payment description is reset by decoding an empty code.
			this.txtCodPag_des.Text = TbPaga.Decodifica(data, string.Empty);

			// The tab is added or removed only when its presence differs from the option, so
			// repeated openings never add it twice. When it is re-added, it goes to the end of the
			// tab list.
			if (datiEstesi && !this.tabControl1.TabPages.Contains(this.tabAltri))
				this.tabControl1.TabPages.Add(this.tabAltri);
			else if (!datiEstesi && this.tabControl1.TabPages.Contains(this.tabAltri))
				this.tabControl1.TabPages.Remove(this.tabAltri);

			this.tabControl1.SelectedIndex = 0;
		}

		/// <summary>
		/// Salva il cliente con un nuovo codice Mobile. Leggi sul codice nuovo non trova righe ma
		/// prepara la tabella a cui Salva aggiunge la riga.
		/// </summary>
		private bool SaveAnag()
		{
			// The company name is the only required field; when it is blank, the first tab is
			// shown and nothing is saved.
			if (this.txtRagSoc.Text.Trim() == string.Empty)
			{
				MessageBox.Show("Inserire la ragione sociale", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				this.tabControl1.SelectedIndex = 0;
				return false;
			}

			WaitCursor.Show(true);
			try
			{
				Anag anag = new Anag(data);
				int cod;
				// il codice nasce dall'ora: se esiste già se ne prende un altro
				do
				{
					cod = Anag.GetNewMobileCod();
				}
				while (anag.Leggi(Anag.TipoAna.Mobile, cod));

				anag.Tipo = Anag.TipoAna.Mobile;
				anag.Cod = cod;
				anag.RagSoc = this.txtRagSoc.Text.Trim();
				anag.Ind = this.txtInd.Text.Trim();
				anag.Cap = this.txtCap.Text.Trim();
				anag.Citta = this.txtCitta.Text.Trim();
				anag.Prov = this.txtProv.Text.Trim();
				anag.CodFis = this.txtCodFis.Text.Trim();
				anag.ParIva = this.txtParIva.Text.Trim();
				anag.Tel = this.txtTel.Text.Trim();
				anag.Fax = this.txtFax.Text.Trim();
				anag.Email = this.txtEmail.Text.Trim();
				anag.Contatto = this.txtContatto.Text.Trim();
				anag.Note = this.txtNote.Text.Trim();
				// The new customer always belongs to the current agent.
				anag.CodAge = Shared.Agenti.Cod;
				// Without the extended option, ABI, CAB, payment and delivery day are not
				// assigned, even if their boxes hold text.
				if (datiEstesi)
				{
					anag.Abi = Conversions.ToInt(this.txtAbi.Text);
					anag.MobAbiDes = this.txtMobAbiDes.Text.Trim();
					anag.Cab = Conversions.ToInt(this.txtCab.Text);
					anag.MobCabDes = this.txtMobCabDes.Text.Trim();
					anag.CodPag = this.txtCodPag.Text.Trim();
					anag.GiornoCons = Conversions.ToByte(this.txtGiornoCons.Text);
				}
				anag.Salva();
			}
			finally
			{
				// The wait cursor is hidden even when Salva throws; the exception then reaches the
				// toolbar handler.
				WaitCursor.Show(false);
			}
			return true;
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			try
			{
				switch (this.toolBar1.Buttons.IndexOf(e.Button))
				{
					case 0: // OK
						// When SaveAnag returns false, DialogResult is not set and the form stays
						// open.
						if (this.SaveAnag())
							this.DialogResult = DialogResult.OK;
						break;
					case 1: // Annulla
						this.DialogResult = DialogResult.Cancel;
						break;
				}
			}
			catch (Exception ex)
			{
				Shared.HandleError(this, ex);
			}
		}

		private void lnkCodPag_Click(object sender, System.EventArgs e)
		{
			string cod = TbPaga.Zoom();
			// An empty result means the zoom was cancelled, so the current code and description
			// are kept.
			if (cod != string.Empty)
			{
				this.txtCodPag.Text = cod;
				this.txtCodPag_des.Text = TbPaga.Decodifica(data, cod);
			}
		}

		private void txtCodPag_Validated(object sender, System.EventArgs e)
		{
			this.txtCodPag_des.Text = TbPaga.Decodifica(data, this.txtCodPag.Text);
		}

		private void txtCodPag_ShowKeyboardClosed(object sender, bool CancelPressed)
		{
			// Cancelling the on-screen keyboard leaves the description unchanged.
			if (!CancelPressed)
				this.txtCodPag_des.Text = TbPaga.Decodifica(data, this.txtCodPag.Text);
		}
	}
}
