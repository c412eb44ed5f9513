/*
 * Shows a customer's open balances and records the collections the agent takes against them.
 * LoadDataThread reads the customer type and code from args and resets every total. InitUI builds
 * the controls and then runs Calculate followed by WriteFields. Calculate rebuilds the totals from
 * OneData and from the two selected Scaden lists, and WriteFields pushes them to the screen. Each
 * handler changes anaCod, codDest, impPag or a selection list and then repeats that
 * Calculate-then-WriteFields pair. DoSave writes all collections as ScadenPag rows under one
 * shared payment number and may then offer to print the payment.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using LorleTec.Core;
using BriraRa.controls;
using LorleTec.Core.Config;

namespace BriraRa
{
	/// <summary>
	/// Summary description for frmPagamenti.
	/// </summary>
	public class frmPagamenti : FormStack
	{
		#region controls
		
		private System.Windows.Forms.LinkLabel lnkAnaCod;
		private BriraRa.controls.InputBox txtAnaCod;
		private System.Windows.Forms.TextBox txtAnaCod_des;
		private System.Windows.Forms.TextBox txtCodDest_des;
		private BriraRa.controls.InputBox txtCodDest;
		private System.Windows.Forms.LinkLabel lnkCodDest;
		private System.Windows.Forms.TextBox txtTotDdt;
        private System.Windows.Forms.Label lblTotDoc;
		private System.Windows.Forms.Label lblTotFatt;
		private System.Windows.Forms.TextBox txtTotFat;
		private System.Windows.Forms.Label lblTotInsolute;
		private System.Windows.Forms.TextBox txtTotIns;
		private System.Windows.Forms.Label lblTotIncassato;
		private System.Windows.Forms.TextBox txtTotIncassato;
		private System.Windows.Forms.Label lblTotSospese;
		private System.Windows.Forms.TextBox txtTotSospesi;
        private TextBox txtImpPagIns;
        private TextBox txtImpPagFat;
        private Label lblAnticipo;
        private InputBox txtImpPag;
        private Button cmdSaldaDoc;
        private LinkLabel lnkImpPagFat;
        private LinkLabel lnkImpPagIns;
        private ToolBar toolBar1;
        private ToolBarButton btnSave;
        private ToolBarButton btnView;
        private ToolBarButton toolBarButton1;
        private ToolBarButton btnCanc;
		#endregion

        /// <summary>
        /// Each total starts at zero built with scale 1, i.e. 0.0, and Calculate overwrites it.
        /// </summary>
        private decimal totFat = new decimal(0, 0, 0, false, 1);
        private decimal totIns = new decimal(0, 0, 0, false, 1);
		private decimal totDdt = new decimal(0, 0, 0, false, 1);
        private decimal totSospesi = new decimal(0, 0, 0, false, 1);
        private decimal impPag = new decimal(0, 0, 0, false, 1);
		private decimal totIncassoFatture = new decimal(0, 0, 0, false, 1);	
		private decimal totIncassoInsoluto = new decimal(0, 0, 0, false, 1);	
		private decimal totIncassato = new decimal(0, 0, 0, false, 1);
		/// <summary>
		/// These hold the Scaden items picked in frmScaden for invoice and insolvent collections.
		/// ShowFormScaden replaces them wholesale, Scaden.GetTotIncasso sums them, and they are
		/// cleared after a save or when the customer or destination changes.
		/// </summary>
		private ArrayList incassoFatture = new ArrayList();
		private ArrayList incassoInsoluto = new ArrayList();
		private int anaCod;
		private String anaTipo;
		private String codDest;
		/// <summary>
		/// Evaluated once when the form is constructed; it gates the destination controls in InitUI
		/// and ValidateCod.
		/// </summary>
		private bool codDestEnabled = System.Convert.ToBoolean(Shared.Agenti.PrivDest);

		public frmPagamenti()
		{
		}

		/// <summary>
		/// Inizializza controlli e elementi gui
		/// </summary>
		public override void InitUI()
		{
			WaitCursor.Show(true);
			// InitializeComponent must run first, because every control touched below is created
			// there.
			InitializeComponent();
			lnkCodDest.Enabled = codDestEnabled;
			txtCodDest.Enabled = codDestEnabled;
			txtAnaCod.ShowKeyboard = Shared.ShowKeyboardNumeric;
			txtCodDest.ShowKeyboard = Shared.ShowKeyboardNumeric;
			txtImpPag.ShowKeyboard = Shared.ShowKeyboardNumeric;
			txtAnaCod.Numeric = true;
			txtImpPag.Numeric = true;
			Calculate();
			WriteFields();
			base.InitUI();
            if (OptionGlobal.SbloccaPagamenti == true)
            {
                txtImpPag.Focus();
            }
            else 
            {
                lblTotDoc.Visible = false;
                lblAnticipo.Visible = false;
                txtTotDdt.Visible = false;
                cmdSaldaDoc.Visible = false;
                // Setting Text fires txtImpPag_TextChanged, which parses "0" into impPag and
                // refreshes the totals, so the hidden advance contributes nothing.
                txtImpPag.Text = "0";
                txtImpPag.Visible = false;
            }
            
            btnSave.ImageIndex = Shared.ToolBarButton.FileSave;
            btnView.ImageIndex = Shared.ToolBarButton.Find;
			btnCanc.ImageIndex = Shared.ToolBarButton.Undo;

			WaitCursor.Show(false);
			WaitCursor.Show(false);
		}

		/// <summary>
		/// [eventuale] carica dei dati in un thread separato
		/// </summary>
		public override void LoadDataThread()
		{
			WaitCursor.Show(true);

			// args[0] is the customer type and args[1] the customer code; fewer than two entries
			// is rejected.
			if(args==null)
			{
				throw new ArgumentException("Argomenti non assegnati");
			}
			if(args.Length<2)
			{
				throw new ArgumentException("Numero parametri errato");
			}
			anaTipo = args[0].ToString();
			anaCod = Conversions.ToInt(args[1].ToString());
            // An empty type falls back to the customer type.
            if(anaTipo == "")
                anaTipo = Anag.TipoAna.Cliente;
			// Resetting the destination and every total stops values from a previous use of the
			// form from leaking into the next one.
			codDest = "";
            totFat = new decimal(0, 0, 0, false, 1);
            totIns = new decimal(0, 0, 0, false, 1);
            totDdt = new decimal(0, 0, 0, false, 1);
            totSospesi = new decimal(0, 0, 0, false, 1);
            impPag = new decimal(0, 0, 0, false, 1);
            totIncassoFatture = new decimal(0, 0, 0, false, 1);
            totIncassoInsoluto = new decimal(0, 0, 0, false, 1);
            totIncassato = new decimal(0, 0, 0, false, 1);

			WaitCursor.Show(false);
		}

		/// <summary>
		/// Ricarica il form
		/// </summary>
		public override void Populate()
		{
			// Clearing the selections first makes the recomputed totals reflect only stored data.
			incassoFatture.Clear();
			incassoInsoluto.Clear();
			Calculate();
			WriteFields();
		}

		/// <summary>
		/// Esegue calcoli importi doc.
		/// </summary>
		private void Calculate()
		{
			OneData data = OneData.Data;
			// A destination of "0" is treated as no destination; it only affects the document
			// total below.
			String destMerce = (codDest=="0" ? "" : codDest);
			// Open invoice balance is invoiced minus paid, e.g. 1000 invoiced and 400 paid gives
			// 600.
			totFat = data.GetTotImportoFatturato(anaTipo, anaCod) - data.GetTotImportoPagato(anaTipo, anaCod);
            totIns = data.GetTotImportoFatturatoInsoluto(anaTipo, anaCod);
            totDdt = data.GetTotImportoDocumenti(anaTipo, anaCod, destMerce);
            // With totFat 600 and totIns 150 this is 750; when SbloccaPagamenti is on and totDdt
            // is 200 it becomes 950.
            totSospesi = totFat + totIns;

            if (OptionGlobal.SbloccaPagamenti == true)
            {
                totSospesi = totSospesi + totDdt;
            }
            totIncassoFatture = Scaden.GetTotIncasso(incassoFatture);
			totIncassoInsoluto = Scaden.GetTotIncasso(incassoInsoluto);
            // E.g. advance 50, invoice selections 300 and insolvent selections 100 give 450.
            totIncassato = impPag + totIncassoFatture + totIncassoInsoluto;
		}

		/// <summary>
		/// Popola i controlli di definiti
		/// </summary>
		private void WriteFields()
		{
			txtAnaCod.Text = anaCod.ToString();
			txtAnaCod_des.Text = Anag.Decodifica(anaTipo, anaCod);
			txtCodDest.Text = codDest;
			txtCodDest_des.Text = AnagDest.Decodifica(anaTipo, anaCod, codDest);
			txtTotFat.Text = totFat.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtTotIns.Text = totIns.ToString(FormatToVideo.FORMAT_IMPORTO);
			txtTotDdt.Text = totDdt.ToString(FormatToVideo.FORMAT_IMPORTO);
            txtTotSospesi.Text = totSospesi.ToString(FormatToVideo.FORMAT_IMPORTO);
            txtImpPag.Text = impPag.ToString(FormatToVideo.FORMAT_IMPORTO);
            txtImpPagFat.Text = totIncassoFatture.ToString(FormatToVideo.FORMAT_IMPORTO);
            txtImpPagIns.Text = totIncassoInsoluto.ToString(FormatToVideo.FORMAT_IMPORTO);         
			txtTotIncassato.Text = totIncassato.ToString(FormatToVideo.FORMAT_IMPORTO);

            // Enabled depends only on PrivGeSca here, and every refresh ends in WriteFields, so
            // this is the state left on screen after ValidateCod's own assignments.
            lnkImpPagFat.Enabled = (Shared.Agenti.PrivGeSca == 0 ? false : true);
            lnkImpPagIns.Enabled = (Shared.Agenti.PrivGeSca == 0 ? false : true);

		}

		/// <summary>
		/// Aggiorna proprietà della classe coi dati di video
		/// </summary>
		private void ReadFields()
		{
			anaCod = Conversions.ToInt(txtAnaCod.Text);
			codDest = txtCodDest.Text;
            impPag = Conversions.ToDecimal(txtImpPag.Text);
		}

		/// <summary>
		/// Save su DB delle informazioni di una lista di pagamenti
		/// </summary>
		/// <param name="pagamenti"> La lista dei pagamenti da salvare</param>
		/// <param name="nr"> L'intero da utilizzare per il num documento pagamento </param>
		/// <param name="riga">Dove si trova la riga nella scadenza</param>
		/// <param name="anaCod">Il codice del cliente</param>
		/// <param name="anaTipo">Il tipo del cliente C = cliente. </param>
		/// <param name="codDest">Il codice di destinazione della merce</param>
		/// <param name="dateTime">La data corrente</param>
		/// <returns> il numero di righe salvate </returns>
		public static int DoSaveListaPagamenti( ArrayList pagamenti, int nr, int riga, int anaCod, String anaTipo, String codDest, DateTime dateTime)
		{
			// The counter is incremented before Insert, so it counts every item with a nonzero
			// amount to save, whatever Insert returns.
			int savedRows = 0;
			if (pagamenti.Count > 0)
			{
				WaitCursor.Show(true);
				try
				{
					bool result = true;
					// Riga is riga plus the list position, and positions with a zero amount are
					// skipped, so rows can have gaps: riga 1 with amounts only at positions 0 and
					// 2 gives rows 1 and 3.
					for (short i = 0; i < pagamenti.Count; i++)
					{
						Scaden unSca =  (Scaden)pagamenti[i];
						if (unSca.ImpPagToBeSaved != 0)
						{
							savedRows++;

						    ScadenPag newScaPag = new ScadenPag();
						    newScaPag.Az = Shared.AZIENDA;
                                                    // The item's own code is used only when the passed
                                                    // code is 0 and the item has one; type follows the
                                                    // same rule on empty strings.
                                                    newScaPag.AnaCod = (anaCod == 0 && unSca.AnaCod != 0 ? unSca.AnaCod : anaCod);
                            newScaPag.AnaTipo = (String.IsNullOrEmpty(anaTipo) && !String.IsNullOrEmpty(unSca.AnaTipo) ? unSca.AnaTipo : anaTipo );
                            newScaPag.Anno = (short)dateTime.Year;
							newScaPag.CodAge = Shared.Agenti.Cod;
							newScaPag.CodDest = codDest;
							newScaPag.DataIns = dateTime;
							newScaPag.DataPag = dateTime;
							newScaPag.ImpPag = unSca.ImpPagToBeSaved;
							newScaPag.ImpAbb = 0;
							newScaPag.PagDaCont = "S";
							// Marks the row as settling the deadline when paid plus already-paid
							// reaches the amount, e.g. Imp 100, ImpPag 60, ImpPagSum 40 gives "S";
							// 60 and 30 give "C".
							newScaPag.Saldo = ((unSca.ImpPag + unSca.ImpPagSum) >=  unSca.Imp) ? "S" : "C";
							newScaPag.ScaAnno = unSca.Anno;
							newScaPag.ScaNum = unSca.Num;
							newScaPag.ScaRata = unSca.Rata;
							newScaPag.ScaSerie = unSca.Serie;
							newScaPag.Segno = "D";
							newScaPag.StaRec = 0;
						    newScaPag.UidIns = Shared.GetCurrentParamAz.SyncUidIns;
						    newScaPag.Nr = nr;
							newScaPag.Riga = (short)(riga+i);

							bool res = newScaPag.Insert();
							result &= res;

							// Only rows that Insert accepted are recorded on the Scaden.
							if (res)
							{
								unSca.SavedScadenPag.Add(newScaPag);
							}
							
							unSca.Az = Shared.AZIENDA;
							unSca.AnaTipo = anaTipo;
							// A deadline whose residual is zero or negative is closed through
							// SaldaScad.
							if (unSca.Residuo <= 0)
							{
								unSca.SaldaScad();
							}
						}
					}
				}
				catch (Exception )
				{
					throw;
				}
				finally
				{
					// The cursor is restored even when an insert throws; the exception still
					// reaches the caller, which in this form is ToolbarManager.
					WaitCursor.Show(false);
				}
			}
			return savedRows;
		} 

		/// <summary>
		/// Save su DB delle informazioni
		/// </summary>
		private void DoSave()
		{
		
			DialogResult result = DialogResult.None;
            // Nothing is saved unless there is an advance or at least one selected item, and
            // ValidateData passes.
            Boolean bHasValues = (impPag != 0) || (incassoFatture.Count > 0) || (incassoInsoluto.Count > 0);
			if (bHasValues && ValidateData())
			{
				// The result becomes OK once validation passes, even if the user then answers No;
				// it is applied to DialogResult at the end.
				result = DialogResult.OK;

				DateTime dateTime = DateTime.Now;
				// Stays 0 when the user declines, which later skips the print prompt.
				int nrDocPag = 0;
			
				if (MessageBox.Show("Salvare informazioni?", "Business Mobile", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
				{
					// The counter is keyed by company, "SP", agent code and year. The next number
					// is read and then advanced, so every row of this save shares nrDocPag.
					TbNum tbNum = new TbNum(Shared.AZIENDA, "SP", Shared.Agenti.Cod, "", dateTime.Year);
					tbNum.Read();
				    nrDocPag = tbNum.Nr + 1;
				    tbNum.UpdateNextNr(Shared.GetCurrentParamAz.SyncUidIns);
				
					// Save di incasso Fatture
					DoSaveListaPagamenti(incassoFatture, nrDocPag, 1, anaCod, anaTipo, codDest, dateTime);
					// Save di incasso Insoluti
					DoSaveListaPagamenti(incassoInsoluto, nrDocPag, incassoFatture.Count+1, anaCod, anaTipo, codDest, dateTime);

                    // Rows are numbered invoices first from 1, then insolvents, then the advance.
                    // With 3 invoice items and 2 insolvents that gives rows 1–3, 4–5 and 6. The
                    // advance is written only when positive and is not tied to any deadline.
                    if (impPag > 0)
                    {
                        new ScadenPag(Shared.AZIENDA, (short)dateTime.Year, 
                             Shared.Agenti.Cod, nrDocPag, (short) (incassoFatture.Count + incassoInsoluto.Count + 1))
                        {
                            AnaCod = anaCod,
                            AnaTipo = anaTipo,
                            CodDest = codDest,
                            DataIns = dateTime,
                            DataPag = dateTime,
                            ImpPag = impPag,
                            ImpAbb = 0,
                            PagDaCont = "S",
                            Saldo =  "C",
                            Segno = "D",
                            StaRec = 0,
                            UidIns = Shared.GetCurrentParamAz.SyncUidIns
                        }.Insert();
                    }

					// After saving, the advance and selections are emptied so a second save does
					// not write them again.
					impPag = 0;
					incassoFatture.Clear();
					incassoInsoluto.Clear();
				}

				// Stampa pagamenti
            
				   int comStampa = Shared.Options.ReadValue("COM Bluetooth/IrDa", 0, "BriraRa", new string[] { "Globali" }).AsInt;
				try
				{

                    // The print prompt is shown only when the payment was saved and a report
                    // engine is configured.
                    if(nrDocPag != 0 && OptionGlobal.ReadReportEngine() != OptionGlobal.OpzReportEngine.Disable) 
                    {
                        DialogResult stampaPag;
                        // The chosen port is passed in, may be changed by the user, and is read
                        // back before the form is popped.
                        frmStampaDoc f = (frmStampaDoc)Shared.fs.PushForm(typeof(frmStampaDoc), comStampa);
                        f.Message = "Stampare il pagamento?";
                        stampaPag = f.ShowDialog();
                        comStampa = f.ComStampa;
                        Shared.fs.Pop();

                        if (stampaPag == DialogResult.OK)
                        { 
                            // The payment is identified by company, current year, agent code, the
                            // new number and row 0, and printed with the "pag" layout.
                            ScadenPag buonPagamento = new ScadenPag(Shared.AZIENDA, (short)DateTime.Now.Year,
                                          Shared.Agenti.Cod, nrDocPag, (short)0);
                            Global.Print(comStampa, 1, "pag", buonPagamento);
				        }
                    }
				}
				finally
				{
				}
			}
			// DialogResult is only assigned when validation passed; otherwise the form keeps its
			// current state.
			if (result != DialogResult.None)
			{
				this.DialogResult = result;
			}
		}

		/// <summary>
		/// Controlli prima del salvataggio su DB
		/// </summary>
		/// <returns></returns>
		private bool ValidateData()
		{
			// per la stampa dei buoni pagamento
			if(anaCod==0)
			{
				// The only rule checked is a nonzero customer code.
				MessageBox.Show("Inserire il codice cliente", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Inizializza variabili per abbandono documento
		/// </summary>
		private void DoCanc()
		{
			// Every total and both selection lists are zeroed before the form is cancelled.
			totDdt = 0;
			totFat = 0;
			totIncassato = 0;
			totIns = 0;
			impPag = 0;
			incassoFatture.Clear();
			incassoInsoluto.Clear();
            totSospesi = 0;
			this.DialogResult = DialogResult.Cancel;		
		}

		/// <summary>
		/// Mostra form scadenze In visualizzazione
		/// </summary>
		private void DoView()
		{
			byte saldo = 2;
			byte insoluti = 2;
			// readOnly is true, so the list passed is shown but never replaced.
			ShowFormScaden(saldo, insoluti, ref this.incassoInsoluto, true);
		}

		#region event handlers
        
        /// <summary>
        /// Option menu gestione
        /// </summary>
        private enum ButtonIdx
        {
            Save = 0,
            View = 1,
            /// <summary>
            /// Index 2 is the separator button, so Canc sits at 3 to match the toolbar's Buttons
            /// order.
            /// </summary>
            Canc = 3
        }

        /// <summary>
        /// Gestione toolbar
        /// </summary>
        /// <param name="idx"></param>
        private void ToolbarManager(int idx)
        {
			try
			{
				switch((ButtonIdx)idx)
				{
					case ButtonIdx.Save:
						DoSave();
						break;
					case ButtonIdx.View:
						DoView();
						break;
					case ButtonIdx.Canc:
						DoCanc();
						break;
				}
			}
			catch(Exception ex)
			{
				// Errors from saving or the child forms are reported here, and CanExit is set back
				// to true in every case.
				Shared.HandleError(this, ex);
			}
			finally
			{
				Shared.CanExit = true;
			}
		}

        /// <summary>
        /// Toolbar handler click
        /// </summary>
        private void toolBar1_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // The button's position in the collection is cast to ButtonIdx by ToolbarManager.
            ToolbarManager(toolBar1.Buttons.IndexOf(e.Button));
        }


		private void lnkAnaCod_Click(object sender, System.EventArgs e)
		{
			String anaTipo;
			int anaCod;
			// The zoom picks a type and code; the form's code and totals change only when it
			// returns true.
			bool result = Anag.Zoom(this.anaTipo, out anaTipo, out anaCod);
			if (result)
			{
				this.anaCod = anaCod;
				txtAnaCod.Text = this.anaCod.ToString();
				Calculate();
				WriteFields();
			}
		}

		private void lnkCodDest_Click(object sender, System.EventArgs e)
		{
            String codDest = AnagDest.Zoom(this.anaTipo, this.anaCod);
			// An empty string from the zoom means nothing was chosen.
			if (codDest!="")
			{
				this.codDest = codDest;
				txtCodDest.Text = codDest;
				Calculate();
				WriteFields();
			}
		}
        
		private void lnkImpPagFat_Click(object sender, System.EventArgs e)
		{
            byte saldo = 1; // solo aperte e sospese
			byte insoluti = 1;
			// On OK the invoice list is replaced with the new selection, and the totals are
			// recomputed either way.
			ShowFormScaden(saldo, insoluti, ref this.incassoFatture, false);
			Calculate();
			WriteFields();
		}

		private void lnkImpPagIns_Click(object sender, System.EventArgs e)
		{
			byte saldo = 1;
			byte insoluti = 0;
			// Same flow as invoices but for insolvent items, with insoluti 0.
			ShowFormScaden(saldo, insoluti, ref this.incassoInsoluto, false);
			Calculate();
			WriteFields();
		}

		private void ShowFormScaden(byte saldo, byte insoluti, ref System.Collections.ArrayList incassi, Boolean readOnly)
		{
			// A readOnly call maps to "unlocked" and an editable one to "locked".
			String locked = readOnly ? "unlocked" : "locked";
			frmScaden frmScad = (frmScaden)Shared.fs.PushForm(typeof(frmScaden), this.anaTipo, this.anaCod, saldo, insoluti, incassi, locked);
			// The child form is popped on both outcomes; only OK on an editable call replaces the
			// caller's list through the ref parameter.
			if ( frmScad.ShowDialog() == DialogResult.OK)
			{
				Shared.fs.Pop();
			    if(!readOnly)
			    {
                    incassi =  frmScad.SelectedScadenze;
			    }
			}
			else
			{
				Shared.fs.Pop();
			}
		}

		private void txtImpPag_TextChanged(object sender, System.EventArgs e)
		{
			// Every keystroke reparses the advance and refreshes all totals.
			impPag = Conversions.ToDecimal(txtImpPag.Text);	
			Calculate();
			WriteFields();		
		}


		private void cmdSaldaDoc_Click(object sender, System.EventArgs e)
		{
 			// The advance is taken from the displayed document total, so it matches txtTotDdt as
 			// formatted; setting txtImpPag.Text then fires TextChanged again.
 			impPag = Conversions.ToDecimal(txtTotDdt.Text);		
			txtImpPag.Text = impPag.ToString(FormatToVideo.FORMAT_IMPORTO);	
			Calculate();
			WriteFields();	
		}

		#endregion
 


		private void txtAnaCod_Validated(object sender, System.EventArgs e)
		{
			ValidateCod(sender);
		}

		
		private void ValidateCod (Object sender)
		{
			// Validated and keyboard-closed events of both inputs all come here, and the sender
			// picks which value is checked.
			if(sender.Equals(txtAnaCod))
			{
				// Work is done only when the code actually changed, so a repeated event does not
				// wipe the current selections and advance.
				if(anaCod != Conversions.ToInt(txtAnaCod.Text))
				{
					anaCod = Conversions.ToInt(txtAnaCod.Text);
					// With code 0 the destination field becomes read-only and leaves the tab
					// order.
					txtCodDest.ReadOnly = (anaCod==0);
					txtCodDest.TabStop = (anaCod==0 ? false : true);
					lnkCodDest.Enabled = (codDestEnabled && anaCod!=0);
					lnkImpPagFat.Enabled = (anaCod!=0 && Shared.Agenti.PrivGeSca != 0);
					lnkImpPagIns.Enabled = (anaCod!=0 && Shared.Agenti.PrivGeSca != 0);
					incassoFatture.Clear();
					incassoInsoluto.Clear();
					impPag = 0;
					Calculate();
					WriteFields();
				}
			}
			else if(sender.Equals(txtCodDest))
			{
				// Destination codes are compared as plain strings, and a change clears selections
				// and advance like a customer change.
				if(codDest != txtCodDest.Text)
				{
					codDest = txtCodDest.Text;
					incassoFatture.Clear();
					incassoInsoluto.Clear();
					impPag = 0;
					Calculate();
					WriteFields();
				}
			}
		}

		private void txt_ShowKeyboardClosed(object sender, bool CancelPressed)
		{
			ValidateCod(sender);
		}

		private void txtCodDest_ShowKeyboardClosed(object sender, bool CancelPressed)
		{
			ValidateCod(sender);
		}

		private void txtCodDest_Validated(object sender, System.EventArgs e)
		{
			ValidateCod(sender);
		}

        protected override ToolBar StandardToolBar
        {
            get
            {
                // Exposes this form's toolbar to the FormStack base.
                return toolBar1;
            }
        }

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lnkAnaCod = new System.Windows.Forms.LinkLabel();
            this.txtAnaCod = new BriraRa.controls.InputBox();
            this.txtAnaCod_des = new System.Windows.Forms.TextBox();
            this.txtCodDest_des = new System.Windows.Forms.TextBox();
            this.txtCodDest = new BriraRa.controls.InputBox();
            this.lnkCodDest = new System.Windows.Forms.LinkLabel();
            this.txtTotDdt = new System.Windows.Forms.TextBox();
            this.lblTotDoc = new System.Windows.Forms.Label();
            this.lblTotFatt = new System.Windows.Forms.Label();
            this.txtTotFat = new System.Windows.Forms.TextBox();
            this.lblTotInsolute = new System.Windows.Forms.Label();
            this.txtTotIns = new System.Windows.Forms.TextBox();
            this.lblTotIncassato = new System.Windows.Forms.Label();
            this.txtTotIncassato = new System.Windows.Forms.TextBox();
            this.lblTotSospese = new System.Windows.Forms.Label();
            this.txtTotSospesi = new System.Windows.Forms.TextBox();
            this.txtImpPagIns = new System.Windows.Forms.TextBox();
            this.txtImpPagFat = new System.Windows.Forms.TextBox();
            this.lblAnticipo = new System.Windows.Forms.Label();
            this.txtImpPag = new BriraRa.controls.InputBox();
            this.cmdSaldaDoc = new System.Windows.Forms.Button();
            this.lnkImpPagFat = new System.Windows.Forms.LinkLabel();
            this.lnkImpPagIns = new System.Windows.Forms.LinkLabel();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.btnSave = new System.Windows.Forms.ToolBarButton();
            this.btnView = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.btnCanc = new System.Windows.Forms.ToolBarButton();
            this.SuspendLayout();
            // 
            // lnkAnaCod
            // 
            this.lnkAnaCod.Location = new System.Drawing.Point(3, 0);
            this.lnkAnaCod.Name = "lnkAnaCod";
            this.lnkAnaCod.Size = new System.Drawing.Size(100, 20);
            this.lnkAnaCod.TabIndex = 0;
            this.lnkAnaCod.Text = "Cliente";
            this.lnkAnaCod.Click += new System.EventHandler(this.lnkAnaCod_Click);
            // 
            // txtAnaCod
            // 
            this.txtAnaCod.Location = new System.Drawing.Point(3, 17);
            this.txtAnaCod.Name = "txtAnaCod";
            this.txtAnaCod.Size = new System.Drawing.Size(76, 21);
            this.txtAnaCod.TabIndex = 1;
            this.txtAnaCod.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txt_ShowKeyboardClosed);
            this.txtAnaCod.Validated += new System.EventHandler(this.txtAnaCod_Validated);
            // 
            // txtAnaCod_des
            // 
            this.txtAnaCod_des.Location = new System.Drawing.Point(84, 17);
            this.txtAnaCod_des.Name = "txtAnaCod_des";
            this.txtAnaCod_des.Size = new System.Drawing.Size(156, 21);
            this.txtAnaCod_des.TabIndex = 2;
            // 
            // txtCodDest_des
            // 
            this.txtCodDest_des.Location = new System.Drawing.Point(84, 54);
            this.txtCodDest_des.Name = "txtCodDest_des";
            this.txtCodDest_des.Size = new System.Drawing.Size(156, 21);
            this.txtCodDest_des.TabIndex = 5;
            // 
            // txtCodDest
            // 
            this.txtCodDest.Location = new System.Drawing.Point(3, 54);
            this.txtCodDest.Name = "txtCodDest";
            this.txtCodDest.Size = new System.Drawing.Size(76, 21);
            this.txtCodDest.TabIndex = 4;
            this.txtCodDest.ShowKeyboardClosed += new BriraRa.controls.InputBox.ShowKeyboardClosedEventHandler(this.txtCodDest_ShowKeyboardClosed);
            this.txtCodDest.Validated += new System.EventHandler(this.txtCodDest_Validated);
            // 
            // lnkCodDest
            // 
            this.lnkCodDest.Location = new System.Drawing.Point(3, 41);
            this.lnkCodDest.Name = "lnkCodDest";
            this.lnkCodDest.Size = new System.Drawing.Size(100, 20);
            this.lnkCodDest.TabIndex = 3;
            this.lnkCodDest.Text = "Dest Merce";
            this.lnkCodDest.Click += new System.EventHandler(this.lnkCodDest_Click);
            // 
            // txtTotDdt
            // 
            this.txtTotDdt.Location = new System.Drawing.Point(10, 106);
            this.txtTotDdt.Name = "txtTotDdt";
            this.txtTotDdt.ReadOnly = true;
            this.txtTotDdt.Size = new System.Drawing.Size(84, 21);
            this.txtTotDdt.TabIndex = 6;
            // 
            // lblTotDoc
            // 
            this.lblTotDoc.Location = new System.Drawing.Point(10, 90);
            this.lblTotDoc.Name = "lblTotDoc";
            this.lblTotDoc.Size = new System.Drawing.Size(84, 14);
            this.lblTotDoc.Text = "Tot Doc.";
            // 
            // lblTotFatt
            // 
            this.lblTotFatt.Location = new System.Drawing.Point(10, 129);
            this.lblTotFatt.Name = "lblTotFatt";
            this.lblTotFatt.Size = new System.Drawing.Size(84, 14);
            this.lblTotFatt.Text = "Tot Fatture";
            // 
            // txtTotFat
            // 
            this.txtTotFat.Location = new System.Drawing.Point(10, 145);
            this.txtTotFat.Name = "txtTotFat";
            this.txtTotFat.ReadOnly = true;
            this.txtTotFat.Size = new System.Drawing.Size(84, 21);
            this.txtTotFat.TabIndex = 13;
            // 
            // lblTotInsolute
            // 
            this.lblTotInsolute.Location = new System.Drawing.Point(10, 168);
            this.lblTotInsolute.Name = "lblTotInsolute";
            this.lblTotInsolute.Size = new System.Drawing.Size(84, 14);
            this.lblTotInsolute.Text = "Tot Insoluti";
            // 
            // txtTotIns
            // 
            this.txtTotIns.Location = new System.Drawing.Point(10, 184);
            this.txtTotIns.Name = "txtTotIns";
            this.txtTotIns.ReadOnly = true;
            this.txtTotIns.Size = new System.Drawing.Size(84, 21);
            this.txtTotIns.TabIndex = 19;
            // 
            // lblTotIncassato
            // 
            this.lblTotIncassato.Location = new System.Drawing.Point(145, 226);
            this.lblTotIncassato.Name = "lblTotIncassato";
            this.lblTotIncassato.Size = new System.Drawing.Size(84, 14);
            this.lblTotIncassato.Text = "Tot Incassato";
            // 
            // txtTotIncassato
            // 
            this.txtTotIncassato.Location = new System.Drawing.Point(145, 243);
            this.txtTotIncassato.Name = "txtTotIncassato";
            this.txtTotIncassato.ReadOnly = true;
            this.txtTotIncassato.Size = new System.Drawing.Size(84, 21);
            this.txtTotIncassato.TabIndex = 26;
            // 
            // lblTotSospese
            // 
            this.lblTotSospese.Location = new System.Drawing.Point(10, 226);
            this.lblTotSospese.Name = "lblTotSospese";
            this.lblTotSospese.Size = new System.Drawing.Size(84, 14);
            this.lblTotSospese.Text = "Tot Sospesi";
            // 
            // txtTotSospesi
            // 
            this.txtTotSospesi.Location = new System.Drawing.Point(10, 243);
            this.txtTotSospesi.Name = "txtTotSospesi";
            this.txtTotSospesi.ReadOnly = true;
            this.txtTotSospesi.Size = new System.Drawing.Size(84, 21);
            this.txtTotSospesi.TabIndex = 25;
            // 
            // txtImpPagIns
            // 
            this.txtImpPagIns.Location = new System.Drawing.Point(145, 184);
            this.txtImpPagIns.Name = "txtImpPagIns";
            this.txtImpPagIns.ReadOnly = true;
            this.txtImpPagIns.Size = new System.Drawing.Size(84, 21);
            this.txtImpPagIns.TabIndex = 34;
            // 
            // txtImpPagFat
            // 
            this.txtImpPagFat.Location = new System.Drawing.Point(145, 145);
            this.txtImpPagFat.Name = "txtImpPagFat";
            this.txtImpPagFat.ReadOnly = true;
            this.txtImpPagFat.Size = new System.Drawing.Size(84, 21);
            this.txtImpPagFat.TabIndex = 33;
            // 
            // lblAnticipo
            // 
            this.lblAnticipo.Location = new System.Drawing.Point(145, 90);
            this.lblAnticipo.Name = "lblAnticipo";
            this.lblAnticipo.Size = new System.Drawing.Size(84, 14);
            this.lblAnticipo.Text = "Anticipo";
            // 
            // txtImpPag
            // 
            this.txtImpPag.Location = new System.Drawing.Point(145, 106);
            this.txtImpPag.Name = "txtImpPag";
            this.txtImpPag.Size = new System.Drawing.Size(84, 21);
            this.txtImpPag.TabIndex = 32;
            this.txtImpPag.TextChanged += new System.EventHandler(this.txtImpPag_TextChanged);
            // 
            // cmdSaldaDoc
            // 
            this.cmdSaldaDoc.Location = new System.Drawing.Point(114, 107);
            this.cmdSaldaDoc.Name = "cmdSaldaDoc";
            this.cmdSaldaDoc.Size = new System.Drawing.Size(25, 20);
            this.cmdSaldaDoc.TabIndex = 38;
            this.cmdSaldaDoc.Text = "S";
            this.cmdSaldaDoc.Click += new System.EventHandler(this.cmdSaldaDoc_Click);
            // 
            // lnkImpPagFat
            // 
            this.lnkImpPagFat.Location = new System.Drawing.Point(145, 129);
            this.lnkImpPagFat.Name = "lnkImpPagFat";
            this.lnkImpPagFat.Size = new System.Drawing.Size(84, 14);
            this.lnkImpPagFat.TabIndex = 39;
            this.lnkImpPagFat.Text = "Incasso Fatt.";
            this.lnkImpPagFat.Click += new System.EventHandler(this.lnkImpPagFat_Click);
            // 
            // lnkImpPagIns
            // 
            this.lnkImpPagIns.Location = new System.Drawing.Point(145, 168);
            this.lnkImpPagIns.Name = "lnkImpPagIns";
            this.lnkImpPagIns.Size = new System.Drawing.Size(84, 14);
            this.lnkImpPagIns.TabIndex = 40;
            this.lnkImpPagIns.Text = "Incasso Ins.";
            this.lnkImpPagIns.Click += new System.EventHandler(this.lnkImpPagIns_Click);
            // 
            // toolBar1
            // 
            this.toolBar1.Buttons.Add(this.btnSave);
            this.toolBar1.Buttons.Add(this.btnView);
            this.toolBar1.Buttons.Add(this.toolBarButton1);
            this.toolBar1.Buttons.Add(this.btnCanc);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // frmPagamenti
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.toolBar1);
            this.Controls.Add(this.lnkImpPagIns);
            this.Controls.Add(this.lnkImpPagFat);
            this.Controls.Add(this.cmdSaldaDoc);
            this.Controls.Add(this.txtImpPagIns);
            this.Controls.Add(this.txtImpPagFat);
            this.Controls.Add(this.lblAnticipo);
            this.Controls.Add(this.txtImpPag);
            this.Controls.Add(this.lblTotIncassato);
            this.Controls.Add(this.txtTotIncassato);
            this.Controls.Add(this.lblTotSospese);
            this.Controls.Add(this.txtTotSospesi);
            this.Controls.Add(this.lblTotInsolute);
            this.Controls.Add(this.txtTotIns);
            this.Controls.Add(this.lblTotFatt);
            this.Controls.Add(this.txtTotFat);
            this.Controls.Add(this.lblTotDoc);
            this.Controls.Add(this.txtTotDdt);
            this.Controls.Add(this.txtCodDest_des);
            this.Controls.Add(this.txtCodDest);
            this.Controls.Add(this.lnkCodDest);
            this.Controls.Add(this.txtAnaCod_des);
            this.Controls.Add(this.txtAnaCod);
            this.Controls.Add(this.lnkAnaCod);
            this.Name = "frmPagamenti";
            this.ResumeLayout(false);

		}
		#endregion

		
	}
}
