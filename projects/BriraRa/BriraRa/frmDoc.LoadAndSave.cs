/*
 * Loads a sales document into this form, keeps the form in step with it while the user edits, and
 * saves it with any payments entered. InitUI prepares the toolbar, on-screen keyboards and
 * option-driven controls. LoadDataThread builds a Documenti from four arguments and reads it, then
 * Populate binds its row table to the grid. After that the Documenti raises events that this form
 * answers by refreshing text boxes, showing dialogs or moving the grid's binding position. Row
 * navigation runs both ways: the document asks the form to move the BindingManager, and the
 * BindingManager's CurrentChanged calls doc.CurrentRowChanged back. DoSave confirms, validates,
 * saves the document and then the payments, offers printing and closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using	LorleTec;
using	LorleTec.Core;
using	LorleTec.Core.Config;
namespace BriraRa
{
	public partial class frmDoc : FormStack
	{
		/// <summary>
		/// Hands the base FormStack the toolbar it manages as the form's standard one.
		/// </summary>
		protected override ToolBar StandardToolBar
		{
			get
			{
				return toolBar1;
			}
		}

		/// <summary>
		/// Target of ChangeFocusDelegate; through BeginInvoke it runs only after the current focus
		/// event has finished.
		/// </summary>
		private void changeFocus(Control ctl)
		{
			ctl.Focus();
		}

		public override void InitUI()
		{
			WaitCursor.Show(true);
			InitializeComponent();
			KeyDown+=new KeyEventHandler(frmDoc_KeyDown);

			base.InitUI();

			btnSave.ImageIndex = Shared.ToolBarButton.FileSave;
			btnCanc.ImageIndex = Shared.ToolBarButton.Undo;
			btnDel.ImageIndex = Shared.ToolBarButton.FileElimina;
			btnGrid.ImageIndex = Shared.ToolBarButton.Up;
			btnDetail.ImageIndex = Shared.ToolBarButton.Down;
			btnShrink.ImageIndex = Shared.ToolBarButton.Reload;
			btnZoomPlus.ImageIndex = Shared.ToolBarButton.ViewmagPlus;
			btnZoomMin.ImageIndex = Shared.ToolBarButton.ViewmagMinus;
			btnSetting.ImageIndex = Shared.ToolBarButton.MenuEdit;

			// On big screens the larger bitmaps are loaded, e.g. "filenew.bmp" becomes
			// "32_filenew.bmp".
			string prefix = "";
			if (Shared.IsBigScreen)
			{
				prefix = "32_";
			}

			btnNewRow.Image = ResourceManager.GetImage(prefix+"filenew.bmp");
			btnSaveRow.Image = ResourceManager.GetImage(prefix+"filesave.bmp");
			btnDelRow.Image = ResourceManager.GetImage(prefix+"button_cancel.bmp");
			btnZoomArtFreq.Image = ResourceManager.GetImage(prefix+"articolifreq.bmp");
			btnZoomArt.Image = ResourceManager.GetImage(prefix+"articoli.bmp");
			// doc must already be assigned here or this line throws. A nonzero OPT_GestioneRiass
			// shows the extra zoom button and narrows the description box to make room: with a
			// scale ratio of 2 the width is 372 instead of 416.
			if (doc.OPT_GestioneRiass != (short)0)
			{
				btnZoomArtRiass.Image = ResourceManager.GetImage(prefix+"articoliriass.bmp");
				btnZoomArtRiass.Enabled = true;
				btnZoomArtRiass.Visible = true;
				txtDesArt.Width=186 * Shared.DisplayScaleRatio;
			}
			else
			{
				btnZoomArtRiass.Visible = false;
				btnZoomArtRiass.Enabled = false;
				txtDesArt.Width=208 * Shared.DisplayScaleRatio;
			}
			btnZoomArtCat.Image = ResourceManager.GetImage(prefix+"catalogo.bmp");
			// All seven row buttons share the same Paint, MouseDown and MouseUp handlers, so a new
			// row button needs all three hooks.
			btnNewRow.Paint+=new PaintEventHandler(buttonRow_Paint);
			btnSaveRow.Paint+=new PaintEventHandler(buttonRow_Paint);
			btnDelRow.Paint+=new PaintEventHandler(buttonRow_Paint);
			btnZoomArt.Paint+=new PaintEventHandler(buttonRow_Paint);
			btnZoomArtFreq.Paint+=new PaintEventHandler(buttonRow_Paint);
			btnZoomArtRiass.Paint+=new PaintEventHandler(buttonRow_Paint);
			btnZoomArtCat.Paint+=new PaintEventHandler(buttonRow_Paint);
			btnNewRow.MouseDown+=new MouseEventHandler(buttonRow_MouseDown);
			btnSaveRow.MouseDown+=new MouseEventHandler(buttonRow_MouseDown);
			btnDelRow.MouseDown+=new MouseEventHandler(buttonRow_MouseDown);
			btnZoomArt.MouseDown+=new MouseEventHandler(buttonRow_MouseDown);
			btnZoomArtFreq.MouseDown+=new MouseEventHandler(buttonRow_MouseDown);
			btnZoomArtRiass.MouseDown+=new MouseEventHandler(buttonRow_MouseDown);
			btnZoomArtCat.MouseDown+=new MouseEventHandler(buttonRow_MouseDown);
			btnNewRow.MouseUp+=new MouseEventHandler(buttonRow_MouseUp);
			btnSaveRow.MouseUp+=new MouseEventHandler(buttonRow_MouseUp);
			btnDelRow.MouseUp+=new MouseEventHandler(buttonRow_MouseUp);
			btnZoomArt.MouseUp+=new MouseEventHandler(buttonRow_MouseUp);
			btnZoomArtFreq.MouseUp+=new MouseEventHandler(buttonRow_MouseUp);
			btnZoomArtRiass.MouseUp+=new MouseEventHandler(buttonRow_MouseUp);
			btnZoomArtCat.MouseUp+=new MouseEventHandler(buttonRow_MouseUp);

			txtCodDocPro.ShowKeyboard = Shared.ShowKeyboardAlpha;
			txtTarga.ShowKeyboard = Shared.ShowKeyboardAlpha;
			txtCodBudget.ShowKeyboard = Shared.ShowKeyboardAlpha;
			txtCodList.ShowKeyboard = Shared.ShowKeyboardAlpha;
			txtCodAge.ShowKeyboard = Shared.ShowKeyboardAlpha;
			txtCodDest.ShowKeyboard = Shared.ShowKeyboardAlpha;
			txtCodPorto.ShowKeyboard = Shared.ShowKeyboardAlpha;
			txtCodVett.ShowKeyboard = Shared.ShowKeyboardAlpha;
			txtCodCauTra.ShowKeyboard = Shared.ShowKeyboardAlpha;

			txtCodPag.ShowKeyboard = Shared.ShowKeyboardAlpha;
			txtTesNote.ShowKeyboard = Shared.ShowKeyboardAlpha;
			txtCodCauContr.ShowKeyboard = Shared.ShowKeyboardAlpha;
			txtCodCau.ShowKeyboard = Shared.ShowKeyboardAlpha;
			txtDesArt.ShowKeyboard = Shared.ShowKeyboardAlpha;
			txtCodArt.ShowKeyboard = Shared.ShowKeyboardAlpha;
			txtTesSco2.ShowKeyboard = Shared.ShowKeyboardNumeric;
			txtTesSco1.ShowKeyboard = Shared.ShowKeyboardNumeric;
			txtTesScoComm.ShowKeyboard = Shared.ShowKeyboardNumeric;
			txtAnaCod.ShowKeyboard = Shared.ShowKeyboardNumeric;
			txtImpOmag.ShowKeyboard = Shared.ShowKeyboardNumeric;
			txtCodIva.ShowKeyboard = Shared.ShowKeyboardAlpha;
			txtRigSco5.ShowKeyboard = Shared.ShowKeyboardNumeric;
			txtRigSco4.ShowKeyboard = Shared.ShowKeyboardNumeric;
			txtCodMagContr.ShowKeyboard = Shared.ShowKeyboardNumeric;
			txtCodMag.ShowKeyboard = Shared.ShowKeyboardNumeric;
			txtQtaMag.ShowKeyboard = Shared.ShowKeyboardNumeric;
			txtTotColli.ShowKeyboard = Shared.ShowKeyboardNumeric;
			txtRigSco3.ShowKeyboard =  Shared.ShowKeyboardNumeric;
			txtRigSco2.ShowKeyboard =  Shared.ShowKeyboardNumeric;
			txtRigSco1.ShowKeyboard =  Shared.ShowKeyboardNumeric;
			txtPrz.ShowKeyboard =  Shared.ShowKeyboardNumeric;
			txtQta.ShowKeyboard =  Shared.ShowKeyboardNumeric;
			txtAnaCodCes.ShowKeyboard = Shared.ShowKeyboardNumeric;
			txtImpPag.ShowKeyboard = Shared.ShowKeyboardNumeric;
			txtImpPagSosp.ShowKeyboard = Shared.ShowKeyboardNumeric;

			// These boxes are also marked Numeric, so numeric input rules apply as well as the
			// numeric keyboard.
			txtTesSco2.Numeric=true;
			txtTesSco1.Numeric=true;
			txtTesScoComm.Numeric=true;
			txtAnaCod.Numeric=true;
			txtImpOmag.Numeric=true;
			txtImpPag.Numeric=true;
			txtImpPagSosp.Numeric=true;
			txtRigSco5.Numeric=true;
			txtRigSco4.Numeric=true;
			txtCodMagContr.Numeric=true;
			txtCodMag.Numeric=true;
			txtQtaMag.Numeric=true;
			txtTotColli.Numeric=true;
			txtRigSco3.Numeric=true;
			txtRigSco2.Numeric=true;
			txtRigSco1.Numeric=true;
			txtPrz.Numeric=true;
			txtQta.Numeric=true;
			txtAnaCodCes.Numeric=true;

			// The checkbox can only be used when the global keyboard option is Enable or
			// OnlyAlphaNumeric. Its checked state comes from the saved "CodArtTast" preference,
			// default false, and when it is checked the article-code box shows no soft keyboard.
			if (OptionGlobal.ReadTastiera() == OptionGlobal.OpzTastiera.Enable || OptionGlobal.ReadTastiera() == OptionGlobal.OpzTastiera.OnlyAlphaNumeric)
			{
				chkTastiera.Enabled = true;
				chkTastiera.Checked = Shared.Options.ReadValue("CodArtTast", false, "BriraRa", "Preference").AsBool;
				txtCodArt.ShowKeyboard=!chkTastiera.Checked;
			}
			else
			{
				chkTastiera.Enabled = false;
			}

			// A checked box allows article codes of up to 200 characters, otherwise 20; when the
			// checkbox is disabled its designer state decides.
			if (chkTastiera.Checked)
				txtCodArt.MaxLength=200;
			else
				txtCodArt.MaxLength=20;

			GridState = PanelStates.Minimized;
			DetailState = PanelStates.Minimized;
			// The order of the added items fixes their indexes: Mittente 0, Destinatario 1,
			// Vettore 2.
			cmbCodSped.Items.Add("Mittente");
			cmbCodSped.Items.Add("Destinatario");
			cmbCodSped.Items.Add("Vettore");
			// Cleared first so repeated calls don't duplicate entries; the blank first item gives
			// index 0 as the no-gift choice.
			cmbTipoOmag.Items.Clear();
			cmbTipoOmag.Items.Add("");
			cmbTipoOmag.Items.Add("Omag");
			cmbTipoOmag.Items.Add("ScMe");
			cmbTipoOmag.Items.Add("ScMeNC");
			cmbTipoOmag.Items.Add("Om+IVA");
			dataGridEx.BringToFront();
			// The option defaults to "1", so automatic row saving after a barcode read is on
			// unless the option is set to 0.
			barcodeAutoRowSave = Shared.Options.ReadValue("CR salva riga","1","BriraRa","Globali").AsInt != 0; //Se il lettore inserisce un return a fine lettura ricorda di modificare al valore 0 nelle globali L'opzione
			// Budget entry is enabled only when the "Gestione Budget" option holds a non-empty
			// string.
			if (Shared.Options.ReadValue("Gestione Budget","","BriraRa","Globali").AsString == "")
			{
				lnkCodBudget.Enabled = false;
				txtCodBudget.Enabled = false;
			}
			else
			{
				lnkCodBudget.Enabled = true;
				txtCodBudget.Enabled = true;
			}
			// The no-invoice checkbox is shown only when "Abilita RSM" is nonzero; its default "0"
			// hides it.
			if (Shared.Options.ReadValue("Abilita RSM","0","BriraRa","Globali").AsInt == 0)
			{
				chkNoFat.Visible = false;
			}
			else
			{
				chkNoFat.Visible = true;
			}
			txtQtaMag.GotFocus+=new EventHandler(txtQtaMag_GotFocus);
			this.labelCodGCons.Visible = Documenti.GesCodGCons;
			WaitCursor.Show(false);
		}

		/// <summary>
		/// F9 is a shortcut for the row toolbar action with argument 1.
		/// </summary>
		private void frmDoc_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F9)
				this.ToolbarManagerRighe(1);
		}

		/// <summary>
		/// While showQtaKeyboard is set, leaving the article code posts a focus move to the
		/// quantity box in use: txtQtaMag when the main sales unit is used, otherwise txtQta.
		/// BeginInvoke delays the move until the current focus change has completed.
		/// </summary>
		private void txtCodArt_LostFocus(object sender, EventArgs e)
		{
			if(showQtaKeyboard)
			{
				if (OptionGlobal.UsaUMPricipaleVendita)
				{
					this.BeginInvoke(new ChangeFocusDelegate(changeFocus), new object[]{txtQtaMag});
				}
				else
				{
					this.BeginInvoke(new ChangeFocusDelegate(changeFocus), new object[]{txtQta});
				}
			}
		}

		private void txtQta_GotFocus(object sender, EventArgs e)
		{
			// The flag is cleared before the keyboard opens, so the keyboard is raised once per
			// time the flag is set.
			if(showQtaKeyboard)
			{
				showQtaKeyboard=false;
				txtQta.ActivateSoftKeyboard();
			}
		}

		private void txtQtaMag_GotFocus(object sender, EventArgs e)
		{
			if(showQtaKeyboard)
			{
				showQtaKeyboard=false;
				txtQtaMag.ActivateSoftKeyboard();
			}
		}

		

		/// <summary>
		/// Expects exactly four arguments in this order: a KeyDoc, the agent code string, the print
		/// COM port int and the add-new bool. A null or wrongly sized array throws
		/// ArgumentException, and a wrong element type throws on the cast; both go to the general
		/// handler.
		/// </summary>
		public override void LoadDataThread()
		{
			WaitCursor.Show(true);
			try
			{
				if (args == null)
					throw new ArgumentException("Argomenti non assegnati");

				if (args.Length != 4)
					throw new ArgumentException("Numero parametri errato");

				// Every handler is attached before Leggi, so events the document raises while
				// reading already reach this form.
				doc = new Documenti(data);
				doc.RowChanged += new Documenti.OnRowChanged(doc_RowChanged);
				doc.RowImpChanged +=new Documenti.OnRowImpChanged(doc_RowImpChanged);
				doc.TotChanged +=new Documenti.OnTotChanged(doc_TotChanged);
				doc.PagChanged +=new Documenti.OnPagChanged(doc_PagChanged);
				doc.ResoChanged +=new Documenti.OnResoChanged(doc_ResoChanged);
				doc.UserMessage +=new Documenti.OnUserMessage(doc_UserMessage);
				doc.UserQuestion +=new Documenti.OnUserQuestion(doc_UserQuestion);
				doc.UserPassword +=new Documenti.OnUserPassword(doc_UserPassword);
				doc.VisNoteCliente += new Documenti.OnVisNoteCliente(doc_VisNoteCliente);
				

				Documenti.KeyDoc kdoc = (Documenti.KeyDoc)args[0];
				string codAge = (string)args[1];
				int comStampa = (int)args[2];
				bool inAddNew = (bool)args[3];

				// The document key is copied field by field from the KeyDoc before reading.
				doc.Az = kdoc.Az;
				doc.Tipo = kdoc.Tipo;
				doc.Anno = kdoc.Anno;
				doc.Serie = kdoc.Serie;
				doc.Nr = kdoc.Nr;
				
				doc.Leggi(inAddNew, codAge, comStampa);
				
			}
			catch (Documenti.NotExistDocException)
			{
				// The three document exceptions get a plain message instead of the general error
				// handler.
				MessageBox.Show("Documento inesistente", "Business Mobile", 
					MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
			}
			catch (Documenti.ExistDocException)
			{
				MessageBox.Show("Documento esistente", "Business Mobile", 
					MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
			}
			catch (Documenti.LockDocException e)
			{
				MessageBox.Show(e.Message, "Business Mobile", 
					MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
			}
			catch (Exception e)
			{
				Shared.HandleError(this,e);
			}
			finally
			{
				WaitCursor.Show(false);
				// Runs in finally, so the base load step continues even when reading failed.
				base.LoadDataThread();
			}
		}

		public override void Populate()
		{
			WaitCursor.Show(true);
			try
			{
				// FieldChanged and HeaderChanged are attached only here, so changes raised during
				// Leggi don't reach these two handlers.
				doc.FieldChanged +=new Documenti.OnFieldChanged(doc_FieldChanged);
				doc.HeaderChanged +=new Documenti.OnHeaderChanged(doc_HeaderChanged);
				if (doc.OPT_GestioneLotti == 0) cmdLotti.Visible = false;
				else cmdLotti.Visible = true;
				if (doc.OPT_TipoRiordine == 0) btnZoomRiord.Visible = false;
				else btnZoomRiord.Visible = true;

				// The agent fields and the header controls are filled before the grid is bound.
				CampiAgente();

				Cls2MskTes();
				// Mono's DataGrid refuses to move its current row before its window exists.
				IntPtr gridHandle = dataGridEx.Handle;
				// The CurrentChanged hook goes on after DataSource is set, because BindingManager
				// resolves through doc.DtRighe in the binding context.
				dataGridEx.DataSource=doc.DtRighe;
				this.BindingManager.CurrentChanged +=new EventHandler(BindingManager_CurrentChanged);

				// The navigation events are attached before NewRow so that any move or position
				// request during NewRow reaches the BindingManager.
				doc.MoveRow +=new EventHandler<Documenti.RowEventArgs>(doc_MoveRow);
				doc.CurrentRow +=new EventHandler<Documenti.RowEventArgs>(doc_CurrentRowPosition);
				doc.RemoveCurrentRow +=new EventHandler<Documenti.RowEventArgs>(doc_RemoveCurrentRow);

				doc.NewRow();

				// FieldsMetadata is read as a flat list of pairs: items a, b, c, d give
				// AddField(a, b) and AddField(c, d), and an unpaired last item is ignored. A field
				// is visible when its name matches an entry of DefaultVisibleFields, ignoring
				// case.
				ProfileGrid pfGrid = new ProfileGrid(MAPP_NAME);
				string fieldName = null;
				foreach(string field in RigaDoc.FieldsMetadata)
				{
					if (fieldName == null)
						fieldName = field;
					else
					{
						bool visible = false;
						foreach(string s in RigaDoc.DefaultVisibleFields)
						{
							if (String.Compare(s,fieldName,true) == 0)
							{
								visible=true;
								break;
							}
						}

						pfGrid.AddField(fieldName, field,visible==false?ProfileGrid.FieldOptions.None:ProfileGrid.FieldOptions.Visible);
						fieldName = null;
					}
				}
				pfGrid.DontSort = true;
				ProfileGrid.Load(pfGrid);
				dataGridEx.Init(pfGrid);
				// Only a document that already exists can be deleted.
				btnDel.Enabled = !doc.IsNewDoc;
             // The settle button is hidden for the document types OV and OA.
             cmdSaldaDoc.Visible = doc.ClsTbDocTipo.DocTipo != "OV" && doc.ClsTbDocTipo.DocTipo != "OA";
				// The first tab opens when no customer is set, or when the customer has
				// destinations but none is chosen; otherwise the second tab opens.
				if (doc.AnaCod == 0 || (doc.AnaCod != 0 && doc.CodDest =="" && doc.ClsAnag.HasDestinazioni))
					tabControl1.SelectedIndex = 0;
				else
					tabControl1.SelectedIndex = 1;

            // For a new document with the "FA" auto flow on, the frequent-article zoom opens at
            // once. The warehouse is the row's when row warehouses are used, otherwise the
            // agent's, and a null result adds no rows.
            if (OptionGlobal.IsAutoFlowOn("FA") && this.doc.IsNewDoc)
            {
					DataRow[] dtr = ArticoliFreq.Zoom(doc.AnaTipo, doc.AnaCod, doc.CodDest, (OptionGlobal.UsaCodMagRiga ? this.riga.CodMag : Shared.Agenti.CodMag));
               if (dtr != null)
					{
						this.AddRowsFromZoomArtArtFreq(dtr);
					}
            }
			}
			catch (Exception e)
			{
				// Errors go back to the caller; the cursor is still reset in finally.
				throw e;
			}
			finally
			{
				WaitCursor.Show(false);
			}
		}

		/// <summary>
		/// The note form is pushed on the shared form stack, shown modally and popped afterwards.
		/// </summary>
		private void doc_VisNoteCliente(OptionGlobal.OpzVisNoteCli tipo,string nota, string anatipo, int anacod)
		{
			frmZoomNote frmNote = (frmZoomNote)Shared.fs.PushForm(typeof(frmZoomNote),
				new object[] {nota, TbNote.TipoNota.Cliente, anatipo, anacod});
			frmNote.ShowDialog();
			Shared.fs.Pop();
		}

		private void doc_UserQuestion(string message, out bool proceed)
		{
			// Only Yes lets the document proceed; any other answer counts as no.
			proceed = MessageBox.Show(message, "Business Mobile", MessageBoxButtons.YesNo, MessageBoxIcon.Question, 
				MessageBoxDefaultButton.Button1) == DialogResult.Yes;
		}

		private void doc_UserPassword(string message, out bool valid)
		{
			// The password counts as valid only when the dialog closes with OK; the form is popped
			// from the stack either way.
			frmPassword frmPwd = (frmPassword)Shared.fs.PushForm(typeof(frmPassword), 
				new object[] {message});

			valid = frmPwd.ShowDialog() == DialogResult.OK;
			Shared.fs.Pop();
		}

		private void doc_HeaderChanged()
		{
			Cls2MskTes();
		}

		private void doc_UserMessage(string message)
		{
			MessageBox.Show(message, "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Only these four field names are handled, matched in lower case. Any other name throws
		/// and is reported through HandleError rather than escaping to the document.
		/// </summary>
		private void doc_FieldChanged(string name, object value)
		{
			try
			{
				switch(name.ToLower())
				{
					case "anacod":
						txtAnaCod.Text = value.ToString();
						break;
					case "anacod_des":
						txtAnaCod_des.Text = value.ToString();
						break;
					case "desart":
						txtDesArt.Text = value.ToString();
						break;
					case "coddocpro":
						txtCodDocPro.Text = value.ToString();
						// A new document origin also refreshes its description and the transport
						// cause code and its decoded text.
						txtDesCodDocPro.Text = doc.ClsTbDocPro.Des;
						txtCodCauTra.Text = doc.CodCauTra;
						txtCodCauTra_des.Text = TbCauTra.Decodifica(data, doc.CodCauTra);
						break;
				default:
					throw new Exception("Nome campo non implementato: " + name);
				}
			}
			catch (Exception e)
			{
				Shared.HandleError(this, e);
			}
		}

		/// <summary>
		/// Looked up from the BindingContext on each access, so it always refers to the current
		/// binding of doc.DtRighe.
		/// </summary>
		System.Windows.Forms.BindingManagerBase BindingManager
		{
			get{return this.BindingContext[doc.DtRighe];}
		}

		private void BindingManager_CurrentChanged(object sender, System.EventArgs e)
		{
			doc.CurrentRowChanged();
		}

		/// <summary>
		/// Removes the row at the current position, not a row taken from the event.
		/// </summary>
		private void doc_RemoveCurrentRow(object sender, Documenti.RowEventArgs e)
		{
			this.BindingManager.RemoveAt(this.BindingManager.Position);
		}

		/// <summary>
		/// Positions are returned one-based: binding position 0 is reported as 1. With no current
		/// row the result is -1 and a null row.
		/// </summary>
		private void doc_CurrentRowPosition(object sender, Documenti.RowEventArgs e)
		{
			if (this.BindingManager.Position != -1)
			{
				e.CurrentPosition = this.BindingManager.Position + 1;
				e.CurrentDataRow = ((System.Data.DataRowView)this.BindingManager.Current).Row;
			}
			else
			{
				e.CurrentPosition = -1;
				e.CurrentDataRow = null;
			}
		}

		private void doc_MoveRow(object sender, Documenti.RowEventArgs e)
		{
			switch (e.Direction)
			{
				case Documenti.RowEventArgs.DirectionPosition.First:
					this.BindingManager.Position = 0;
					break;
				case Documenti.RowEventArgs.DirectionPosition.Next:
					this.BindingManager.Position += 1;
					break;
				case Documenti.RowEventArgs.DirectionPosition.Previous:
					this.BindingManager.Position -= 1;
					break;
				case Documenti.RowEventArgs.DirectionPosition.Last:
					// With an empty list Count - 1 is -1.
					this.BindingManager.Position = this.BindingManager.Count - 1;
					break;
				case Documenti.RowEventArgs.DirectionPosition.To:
					// Mono makes the first row added to an empty list current without raising
					// CurrentChanged, so the new row is joined here.
					if (this.BindingManager.Position == e.Position && doc.InAddNew)
						doc.CurrentRowChanged();
					else
						this.BindingManager.Position = e.Position;
					break;
			}
		}

		/// <summary>
		/// Keeps the current row for the other handlers, fills the row controls and shows e.g.
		/// "Riga 3 / 5". New and delete are blocked while a row is being added.
		/// </summary>
		private void doc_RowChanged(RigaDoc riga)
		{
			this.riga = riga;
			Cls2MskRig();
			lblRiga.Text = "Riga "+doc.RowPosition.ToString() + " / " + doc.RowCount.ToString();
			btnNewRow.Enabled = !doc.InAddNew;
			btnDelRow.Enabled = !doc.InAddNew;
			// With lot management on, a new row keeps quantities editable. An existing row with
			// lot rows makes both quantity boxes read-only and turns their keyboards off, since
			// its quantities come from the lots.
			if (doc.OPT_GestioneLotti != 0)
			{
				if (doc.InAddNew)
				{
					cmdLotti.Enabled = false;
					txtQta.ShowKeyboard = Shared.ShowKeyboardNumeric;
					txtQtaMag.ShowKeyboard = Shared.ShowKeyboardNumeric;
					txtQta.ReadOnly = false;
					txtQtaMag.ReadOnly = false;
				}
				else
				{
					// In manual lot mode the lot button works only for articles with lot
					// management; in the other modes it is always enabled.
					if (doc.OPT_GestioneLotti == Documenti.OPZ_LOTTI.Manuale)
						cmdLotti.Enabled = riga.ClsArticoli.GesLotti;
					else
						cmdLotti.Enabled = true;
					var existRowLotto = riga.ClsLotti.ExistRowLotti;
					txtQta.ShowKeyboard = !existRowLotto;
					txtQtaMag.ShowKeyboard = !existRowLotto;
					txtQta.ReadOnly = existRowLotto;
					txtQtaMag.ReadOnly = existRowLotto;
				}
			}
			// A blue note button shows that the row has a note.
			if (riga.Note == "")
				buttonNota.ForeColor = Color.Black;
			else
				buttonNota.ForeColor = Color.Blue;

			// The quantity link works only without kits, without lot management and on rows whose
			// TipoOmag is 0.
			lnkQta.Enabled = Documenti.GesKit == 0 && doc.OPT_GestioneLotti == 0 && riga.TipoOmag == 0;
		}

		private void doc_RowImpChanged()
		{
			txtImp.Text = riga.Imp.ToString(FormatToVideo.FORMAT_IMPORTO);
		}

		private void doc_TotChanged()
		{
			txtTotImp.Text = doc.TotImp.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtTotIva.Text = doc.TotIva.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtTotDoc.Text = doc.TotDoc.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtImpOmag.Text = doc.ImpOmag.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtTotOmag.Text = doc.TotOmag.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtBudget.Text = doc.BudgetTot.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtResiduo.Text = doc.BudgetResiduo.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtTotColli.Text = doc.TotColli.ToString();
		}

		private void doc_PagChanged()
		{
			txtTotDocDaPag.Text = doc.TotDocDaPag.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtTotDdtSosp.Text = doc.TotDdtSosp.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtTotFat.Text = doc.TotFatSosp.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtTotIns.Text = doc.TotInsSosp.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtTotSosp.Text = doc.TotSosp.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtImpPag.Text = doc.ImpPag.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtImpPagSosp.Text = doc.ImpPagSosp.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtImpPagFat.Text = doc.ImpPagFat.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtImpPagIns.Text = doc.ImpPagIns.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtTotPag.Text = doc.TotPag.ToString(FormatToVideo.FORMAT_IMPORTO);
			// Paying suspended invoices or unpaid items needs a customer, a nonzero suspended
			// total of that kind and a nonzero PrivGeSca privilege for the agent.
			lnkImpPagFat.Enabled = doc.AnaCod != 0 && doc.TotFatSosp != 0 && Shared.Agenti.PrivGeSca != 0;
			lnkImpPagIns.Enabled = doc.AnaCod != 0 && doc.TotInsSosp != 0 && Shared.Agenti.PrivGeSca != 0;
		}

		private void doc_ResoChanged()
		{
			txtResoMaxAmm.Text = doc.MaxResoAmmesso.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtResoDoc.Text = doc.TotReso.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtResoUsato.Text = doc.ResUti.ToString(FormatToVideo.FORMAT_IMPORTO);
		}

		/// <summary>
		/// Runs only when the payment total on screen is above zero. The agent's "SP" counter for
		/// the year gives the next number, e.g. 41 read gives 42. Invoice payments are numbered
		/// from 1, and unpaid-item payments continue after them: with 3 invoice payments they start
		/// at 4. The counter moves on only when at least one payment was saved.
		/// </summary>
		private void DoSavePagamenti(DateTime dateTime)
		{
			var IsSavable = LorleTec.Core.Conversions.ToDecimal(this.txtTotPag.Text) > 0;

			if (IsSavable)
			{
				TbNum cls = new TbNum(Shared.AZIENDA, "SP", Shared.Agenti.Cod, "", dateTime.Year);
				cls.Read();
				int nrSp = cls.Nr + 1;
				var scriniSospFatt = 0;
				var scriniIns = 0;
				
				scriniSospFatt = frmPagamenti.DoSaveListaPagamenti(doc.IncassoFatture, nrSp,1,doc.AnaCod,doc.AnaTipo,doc.CodDest,dateTime);
				scriniIns = frmPagamenti.DoSaveListaPagamenti(doc.IncassoInsoluto, nrSp, doc.IncassoFatture.Count + 1, doc.AnaCod, doc.AnaTipo, doc.CodDest, dateTime);

					
				
				if ((scriniSospFatt + scriniIns) > 0)
					cls.UpdateNextNr(Shared.GetCurrentParamAz.SyncUidIns); 
			}
		}

		private void DoSave()
		{
			if (MessageBox.Show("Salvare le modifiche apportate al documento", "Business Mobile",
				MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
			{
				// Only the date part of both pickers is kept.
				doc.Data = dtpData.Value.Date;
                doc.DataCons = dtpDataConsTes.Value.Date;
				// Focus moves away from the field being edited before the form is validated.
				tabControl1.Focus();
				// When validation fails nothing is saved and the form stays open.
				if (ValidateForm())
				{
					WaitCursor.Show(true);
					try
					{
						doc.SaveDoc();
						// Payments are saved only after SaveDoc returns. A lock exception from
						// SaveDoc skips them and leaves the form open without the print prompt.
						DoSavePagamenti(DateTime.Now);
					}
					catch (Documenti.LockDocException e)
					{
						WaitCursor.Show(false);
						MessageBox.Show(e.Message, "Business Mobile", 
							MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
						return;
						
					}
					catch (Exception ex)
					{
						// Other save errors go back to the caller and the form stays open.
						throw ex;
					}
					finally
					{
						WaitCursor.Show(false);
					}
					// The print port defaults to 0 and can be changed in the print dialog before
					// printing.
					int COMStampa = Shared.Options.ReadValue("COM Bluetooth/IrDa", 0, "BriraRa", "Globali").AsInt;
					// The print prompt is skipped when the document's send flag is already Stampa
					// or the report engine is disabled.
					if (doc.FlgInvio != Documenti.FlagInvio.Stampa && OptionGlobal.ReadReportEngine() != OptionGlobal.OpzReportEngine.Disable)
					{
						frmStampaDoc frm = (frmStampaDoc)Shared.fs.PushForm(typeof(frmStampaDoc), new object[] {COMStampa});
						frm.Message = "Stampare il documento?";
						DialogResult res = frm.ShowDialog();
						COMStampa = frm.ComStampa;
						Shared.fs.Pop();
						if (res == DialogResult.OK)
							doc.Stampa(COMStampa);
					}
					// Reached after every successful save, whether or not the document was
					// printed.
					this.Close();
				}
			}
		}
	}
}
