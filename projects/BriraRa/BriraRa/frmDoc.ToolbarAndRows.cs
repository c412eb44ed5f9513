/*
 * Handles the document form's toolbar and row buttons, moves values between the document header,
 * the current row and the on-screen controls, and writes edited fields back into the row. Toolbar
 * and row-button clicks become enum indexes that ToolbarManager and ToolbarManagerRighe dispatch
 * to actions on doc. Cls2MskTes and Cls2MskRig copy the data into the controls. ValidateRig, run
 * from each row control's Validated event, copies the control's value back into riga and expands
 * scanned barcodes into article, quantity and lot data. These methods share doc, riga, data and
 * the inValidateRig re-entry flag.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using BriraRa.controls;
using LorleTec.Core.Data;
using LorleTec.Core.Config;
using static LorleTec.Core.Utils.Barcode;
using Conversions = LorleTec.Core.Conversions;

namespace BriraRa
{
    public partial class frmDoc : FormStack
    {
        /// <summary>
        /// Casts the button index to ButtonIdx and runs the matching action; an index with no
        /// matching case does nothing. The finally block sets Shared.CanExit to true after every
        /// call, including when the action throws.
        /// </summary>
        private void ToolbarManager(int idx)
        {
            try
            {
                switch ((ButtonIdx)idx)
                {
                    case ButtonIdx.DocSave: DoSave(); break;
                    case ButtonIdx.DocCanc: this.Close(); break;
                    case ButtonIdx.DocDel:
                        // The default button is Button2 (No), so pressing Enter does not delete.
                        // The form closes only after DeleteDoc returns; if DeleteDoc throws, the
                        // catch reports the error and the form stays open.
                        if (System.Windows.Forms.MessageBox.Show("Cancellare il documento?", "Business Mobile", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {
                            doc.DeleteDoc();
                            this.Close();
                        }
                        break;
                    case ButtonIdx.Grid: SwitchGridState(); break;
                    case ButtonIdx.Detail: SwitchDetailState(); break;
                    case ButtonIdx.Shrink: dataGridEx.AutoSizeColumns(); break;
                    case ButtonIdx.ZoomPlus: dataGridEx.ZoomFont(true); break;
                    case ButtonIdx.ZoomMin: dataGridEx.ZoomFont(false); break;
                    case ButtonIdx.Setting: dataGridEx.ShowTemplate(); break;

                }
            }
            catch (Exception ex)
            {
                // An exception from any action is handed to Shared.HandleError and does not leave
                // the click handler.
                Shared.HandleError(this, ex);
            }
            finally
            {
                Shared.CanExit = true;
            }


        }

        private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            // The button's position in toolBar1.Buttons is used as the ButtonIdx value, so the
            // toolbar's button order must match the enum order. Reordering the buttons changes
            // which action each one runs.
            ToolbarManager(this.toolBar1.Buttons.IndexOf(e.Button));
        }

        private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                // The header dates are copied into doc on every tab change, with the time dropped
                // by .Date. This runs before RicalcolaTotali, so totals are recalculated with the
                // dates currently shown in the pickers.
                doc.Data = this.dtpData.Value.Date;
                doc.DataCons = this.dtpDataConsTes.Value.Date;
                // Only the totals, payment and footer tabs trigger a recalculation. Moving to any
                // other tab only copies the dates.
                if (tabControl1.SelectedIndex == tabControl1.TabPages.IndexOf(this.tabTot)
                    || tabControl1.SelectedIndex == tabControl1.TabPages.IndexOf(this.tabPag)
                    || tabControl1.SelectedIndex == tabControl1.TabPages.IndexOf(this.tabFoot))
                {
                    doc.RicalcolaTotali();
                }
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
        }

        private void btnRow_Click(object sender, System.EventArgs e)
        {
            // A sender other than the three row buttons leaves idx at 0, and that value is passed
            // on unchanged.
            int idx = 0;

            if (sender.Equals(btnNewRow))
                idx = (int)ButtonRowIdx.RowNew;
            else if (sender.Equals(btnSaveRow))
                idx = (int)ButtonRowIdx.RowSave;
            else if (sender.Equals(btnDelRow))
                idx = (int)ButtonRowIdx.RowDel;

            ToolbarManagerRighe(idx);

        }

        private void SaveRow()
        {
            // Columns are auto-sized only when doc.SaveRow reports success.
            if (doc.SaveRow())
            {
                dataGridEx.AutoSizeColumns();
            }

            // Focus goes back to the article code field whether or not the save succeeded, ready
            // for the next entry. An exception from Focus is swallowed so it cannot abort the save
            // flow.
            try
            {
                this.txtCodArt.Focus();
            }
            catch
            {
            }
        }

        private void ToolbarManagerRighe(int idx)
        {
            try
            {
                switch ((ButtonRowIdx)idx)
                {
                    case ButtonRowIdx.RowNew: doc.NewRow(); break;
                    case ButtonRowIdx.RowSave:
                        // The row delivery date is copied from its picker first. Focus then moves
                        // to the grid, and DoEvents processes the pending messages. The control
                        // being edited loses focus and its Validated event (txtRig_Validated)
                        // writes its pending value into riga before SaveRow runs. Without this
                        // step, the last value typed could be left out of the saved row.
                        riga.DataCons = dtpDataCons.Value.Date;
                        this.dataGridEx.Focus();
                        Application.DoEvents();
                        SaveRow();
                        break;
                    case ButtonRowIdx.RowDel:
                        // As with document deletion, No is the default button, and the row is
                        // removed only after an explicit Yes.
                        if (System.Windows.Forms.MessageBox.Show("Eliminare la riga selezionata", "Business Mobile", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {
                            doc.DeleteRow();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }


        }

        /// <summary>
        /// Returns false when doc.Validate fails. When the sending flag is anything other than
        /// Nessuno or Stampa, the fax/email dialog opens prefilled from the customer record, and
        /// cancelling it also returns false. Every path that pushes the dialog pops it from
        /// Shared.fs before continuing.
        /// </summary>
        private bool ValidateForm()
        {
            if (!doc.Validate())
                return false;

            if (doc.FlgInvio != Documenti.FlagInvio.Nessuno &&
                doc.FlgInvio != Documenti.FlagInvio.Stampa)
            {

                frmAnaFaxEmail frmfe = (frmAnaFaxEmail)Shared.fs.PushForm(typeof(frmAnaFaxEmail), new object[] { doc.ClsAnag.Fax, doc.ClsAnag.Email });
                if (frmfe.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Fax and EMail are read from the dialog before Pop.
                    string fax = frmfe.Fax;
                    string email = frmfe.EMail;
                    Shared.fs.Pop();
                    if (string.Compare(doc.ClsAnag.Fax, fax, true) != 0 || string.Compare(doc.ClsAnag.Email, email, true) != 0)
                    {
                        WaitCursor.Show(true);
                        Application.DoEvents();
                        doc.ClsAnag.Fax = fax;
                        doc.ClsAnag.Email = email;
                        doc.ClsAnag.UpdateFaxEmail();
                        WaitCursor.Show(false);
                    }
                }
                else
                {
                    Shared.fs.Pop();
                    return false;
                }
            }
            return true;


        }

        private void LoadComboUm()
        {
            try
            {
                // The first entry is always the item's stock unit from ClsArticoli. The
                // alternative units from ArticoliUm.GetListUm are added only when the row's
                // article code is not blank, so a row without an article offers just that one
                // unit.
                this.cmbCodUm.Items.Clear();
                this.cmbCodUm.Items.Add(riga.ClsArticoli.CodUm);
                if (riga.CodArt.Trim() != string.Empty)
                {
                    foreach (string item in ArticoliUm.GetListUm(data, riga.CodArt))
                    {
                        this.cmbCodUm.Items.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
        }

        private void LoadComboCaus()
        {
            try
            {
                ArrayList arr = TbCauMag.GetListCau(data);
                // Metto la causale della riga in lista l'eseguibile potrebbe aver scaricato delle causali di magazzino 
                //                                non + valide per questa versione dell"App.
                if (!ListContains(arr, riga.CodCau))
                    arr.Add(new Shared.ComboBoxClass(riga.CodCau, TbCauMag.Decodifica(data, riga.CodCau)));

                // ValueMember is set before DataSource and DisplayMember after it. The list holds
                // Shared.ComboBoxClass items, so "Cod" is the row's causal code and "Des" its
                // description.
                this.cmbCaus.ValueMember = "Cod";
                this.cmbCaus.DataSource = arr;
                this.cmbCaus.DisplayMember = "Des";
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
        }

        /// <summary>
        /// Matches Cod against cod, ignoring case, so "VEN" matches "ven". A null list returns
        /// false. Every element must be a Shared.ComboBoxClass, because the foreach cast throws
        /// InvalidCastException on anything else.
        /// </summary>
        private bool ListContains(ArrayList list, string cod)
        {
            if (list != null)
            {
                foreach (Shared.ComboBoxClass cbox in list)
                {
                    if (string.Compare(cbox.Cod, cod, true) == 0)
                        return true;
                }
            }
            return false;
        }

        private void lnkFirma_Click(object sender, EventArgs e)
        {
        }

        private void CampiAgente()
        {

            // Reloads the current agent through Leggi, so the privilege flags below are fresh.
            // Each flag enables its link and text box together and goes through Convert.ToBoolean;
            // for a numeric flag, any nonzero value enables.
            Shared.Agenti.Leggi(Shared.Agenti.Cod);
            this.lnkCodCauTra.Enabled = Convert.ToBoolean(Shared.Agenti.PrivCauTra);
            this.txtCodCauTra.Enabled = Convert.ToBoolean(Shared.Agenti.PrivCauTra);

            this.lnkCodDest.Enabled = Convert.ToBoolean(Shared.Agenti.PrivDest);
            this.txtCodDest.Enabled = Convert.ToBoolean(Shared.Agenti.PrivDest);

            this.lnkCodList.Enabled = Convert.ToBoolean(Shared.Agenti.PrivList);
            this.txtCodList.Enabled = Convert.ToBoolean(Shared.Agenti.PrivList);

            this.lnkCodPag.Enabled = Convert.ToBoolean(Shared.Agenti.PrivPag);
            this.txtCodPag.Enabled = Convert.ToBoolean(Shared.Agenti.PrivPag);
            // The payment discount field follows the payment privilege, not the discount
            // privilege.
            this.txtScoPag.Enabled = Convert.ToBoolean(Shared.Agenti.PrivPag);

            this.lnkCodPorto.Enabled = Convert.ToBoolean(Shared.Agenti.PrivPorto);
            this.txtCodPorto.Enabled = Convert.ToBoolean(Shared.Agenti.PrivPorto);

            this.cmbCodSped.Enabled = Convert.ToBoolean(Shared.Agenti.PrivSped);

            this.lnkCodVett.Enabled = Convert.ToBoolean(Shared.Agenti.PrivVett);
            this.txtCodVett.Enabled = Convert.ToBoolean(Shared.Agenti.PrivVett);

            this.lnkCodAge.Enabled = Convert.ToBoolean(Shared.Agenti.PrivAge);
            this.txtCodAge.Enabled = Convert.ToBoolean(Shared.Agenti.PrivAge);

            // PrivSco controls the header discounts, the commercial discount, all five row
            // discounts, the discount link and the gift amount.
            this.txtTesSco1.Enabled = Convert.ToBoolean(Shared.Agenti.PrivSco);
            this.txtTesSco2.Enabled = Convert.ToBoolean(Shared.Agenti.PrivSco);
            this.txtTesScoComm.Enabled = Convert.ToBoolean(Shared.Agenti.PrivSco);

            this.lnkPrezzo.Enabled = Convert.ToBoolean(Shared.Agenti.PrivPrz);
            this.txtPrz.Enabled = Convert.ToBoolean(Shared.Agenti.PrivPrz);
            this.lnkSconti.Enabled = Convert.ToBoolean(Shared.Agenti.PrivSco);
            this.txtRigSco1.Enabled = Convert.ToBoolean(Shared.Agenti.PrivSco);
            this.txtRigSco2.Enabled = Convert.ToBoolean(Shared.Agenti.PrivSco);
            this.txtRigSco3.Enabled = Convert.ToBoolean(Shared.Agenti.PrivSco);
            this.txtRigSco4.Enabled = Convert.ToBoolean(Shared.Agenti.PrivSco);
            this.txtRigSco5.Enabled = Convert.ToBoolean(Shared.Agenti.PrivSco);

            // PrivCauMag controls both the main and the counterpart causal fields, and PrivMag
            // controls both warehouse fields.
            this.lnkCodCaus.Enabled = Convert.ToBoolean(Shared.Agenti.PrivCauMag);
            this.txtCodCau.Enabled = Convert.ToBoolean(Shared.Agenti.PrivCauMag);
            this.lnkCodCausContr.Enabled = Convert.ToBoolean(Shared.Agenti.PrivCauMag);
            this.txtCodCauContr.Enabled = Convert.ToBoolean(Shared.Agenti.PrivCauMag);
            this.lnkCodMag.Enabled = Convert.ToBoolean(Shared.Agenti.PrivMag);
            this.txtCodMag.Enabled = Convert.ToBoolean(Shared.Agenti.PrivMag);
            this.lnkCodMagContr.Enabled = Convert.ToBoolean(Shared.Agenti.PrivMag);
            this.txtCodMagContr.Enabled = Convert.ToBoolean(Shared.Agenti.PrivMag);

            this.lnkIva.Enabled = Convert.ToBoolean(Shared.Agenti.PrivIva);
            this.txtCodIva.Enabled = Convert.ToBoolean(Shared.Agenti.PrivIva);

            this.txtImpOmag.Enabled = Convert.ToBoolean(Shared.Agenti.PrivSco);

            this.cmbTipoOmag.Enabled = Convert.ToBoolean(Shared.Agenti.PrivOmag);

        }

        private void cmdLotti_Click(object sender, EventArgs e)
        {
            ShowFormLotti();
        }

        private void ShowFormLotti()
        {
            // The overloads default the lot code to "" and both quantities to 0.
            ShowFormLotti("", 0, 0);
        }

        private void ShowFormLotti(string propCodLotto)
        {
            ShowFormLotti(propCodLotto, 0, 0);
        }

        private void ShowFormLotti(string propCodLotto, decimal qta, decimal qtaMag)
        {
            try
            {
                // frmLotti receives doc, the lot code and both scanned quantities. On OK, when the
                // row has lot rows, txtQta becomes read-only with no keyboard, because the row
                // quantity then comes from the lot totals. With no lot rows, the field is editable
                // again. On cancel, only Pop runs and txtQta keeps its current state.
                frmLotti frmLotti = (frmLotti)Shared.fs.PushForm(typeof(frmLotti), new object[] { doc, propCodLotto, qta, qtaMag });
                if (frmLotti.ShowDialog() == DialogResult.OK)
                {
                    Shared.fs.Pop();
                    if (riga.ClsLotti.ExistRowLotti)
                    {
                        this.txtQta.ShowKeyboard = false;
                        this.txtQta.ReadOnly = true;
                    }
                    else
                    {
                        txtQta.ShowKeyboard = Shared.ShowKeyboardNumeric;
                        txtQta.ReadOnly = false;

                    }
                }
                else
                    Shared.fs.Pop();
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
        }


        private void chkTastiera_Click(object sender, EventArgs e)
        {
            // With the box checked, the on-screen keyboard is off and up to 200 characters are
            // accepted, which leaves room for long scanned strings. Unchecked, the keyboard is on
            // and the limit is 20. ValidateRig still cuts non-barcode input to 50 characters.
            this.txtCodArt.ShowKeyboard = !chkTastiera.Checked;
            if (chkTastiera.Checked)
                this.txtCodArt.MaxLength = 200;
            else
                this.txtCodArt.MaxLength = 20;
        }

        private void Cls2MskTes()
        {
            try
            {
                lblDesDoc.Text = doc.ClsTbDocTipo.Des;
                txtTipo.Text = doc.Tipo;
                txtAnno.Text = doc.Anno.ToString();
                txtSerie.Text = doc.Serie;
                txtNr.Text = doc.Nr.ToString();
                // DateTime.MinValue is replaced by SqlLiterals.SqlDateMin. DateTimePicker rejects
                // values below its MinDate, so assigning MinValue would throw.
                dtpData.Value = doc.Data == DateTime.MinValue ? SqlLiterals.SqlDateMin : doc.Data;
                dtpDataConsTes.Value = doc.DataCons == DateTime.MinValue ? SqlLiterals.SqlDateMin : doc.DataCons;
                txtAnaCod.Text = doc.AnaCod.ToString();
                txtAnaCod_des.Text = doc.ClsAnag.RagSoc;
                txtCodDocPro.Text = doc.CodDocPro;
                txtDesCodDocPro.Text = doc.ClsTbDocPro.Des;
                txtCodDest.Text = doc.CodDest;
                txtCodDest_des.Text = AnagDest.Decodifica(data, doc.AnaTipo, doc.AnaCod, doc.CodDest);
                txtTarga.Text = doc.Targa;
                txtTesScoComm.Text = doc.ScoComm.ToString(FormatToVideo.FORMAT_PERC);
                txtTesSco1.Text = doc.Sco1.ToString(FormatToVideo.FORMAT_PERC);
                txtTesSco2.Text = doc.Sco2.ToString(FormatToVideo.FORMAT_PERC);
                txtCodList.Text = doc.CodList;
                txtCodBudget.Text = doc.CodBudget;
                chkNoFat.Checked = doc.NoFat;
                txtAbiCab_des.Text = doc.AbiDes + "-" + doc.CabDes;
                txtCodAge.Text = doc.CodAge;
                txtCodAge_des.Text = TbAgenti.Decodifica(data, doc.CodAge);
                txtCodPag.Text = doc.CodPag;
                txtCodPag_des.Text = TbPaga.Decodifica(data, doc.CodPag);
                txtScoPag.Text = TbPaga.GetSco(data, doc.CodPag).ToString(FormatToVideo.FORMAT_PERC);
                txtCodCauTra.Text = doc.CodCauTra;
                txtCodCauTra_des.Text = TbCauTra.Decodifica(data, doc.CodCauTra);
                // The CodSped enum value is used as the combo position, so the enum values and the
                // combo items must stay in the same order. An out-of-range value throws
                // ArgumentOutOfRangeException, which the catch handles, and the header fields
                // after it are then not filled.
                cmbCodSped.SelectedIndex = (int)doc.CodSped;
                txtCodVett.Text = doc.CodVett;
                txtCodVett_des.Text = TbVett.Decodifica(data, doc.CodVett);
                txtCodPorto.Text = doc.CodPorto;
                txtCodPorto_des.Text = TbPorto.Decodifica(data, doc.CodPorto);
                // The combined FlagInvio value is split into three checkboxes. For example,
                // StampaFaxEmail checks fax, email and print, while FaxEmail checks fax and email
                // but not print.
                chkFlgInvioFax.Checked = doc.FlgInvio == Documenti.FlagInvio.Fax || doc.FlgInvio == Documenti.FlagInvio.FaxEmail || doc.FlgInvio == Documenti.FlagInvio.StampaFax || doc.FlgInvio == Documenti.FlagInvio.StampaFaxEmail;
                chkFlgInvioEmail.Checked = doc.FlgInvio == Documenti.FlagInvio.EMail || doc.FlgInvio == Documenti.FlagInvio.FaxEmail || doc.FlgInvio == Documenti.FlagInvio.StampaEmail || doc.FlgInvio == Documenti.FlagInvio.StampaFaxEmail;
                chkFlgInvioStampa.Checked = doc.FlgInvio == Documenti.FlagInvio.Stampa || doc.FlgInvio == Documenti.FlagInvio.StampaEmail || doc.FlgInvio == Documenti.FlagInvio.StampaFax || doc.FlgInvio == Documenti.FlagInvio.StampaFaxEmail;
                chkInvEmAge.Checked = doc.InvEmAge;
                doc_TotChanged();
                doc_PagChanged();
                txtTesNote.Text = doc.Note;
            }
            catch (Exception ex)
            {
                // A failure on any field stops the copy there, so later fields, including the
                // note, keep their previous text.
                Shared.HandleError(this, ex);
            }
        }

        private void Cls2MskRig()
        {
            try
            {
                // The unit list depends on the row's article, so it is rebuilt for every row.
                LoadComboUm();

                // The causal list is reloaded only when the row's causal is missing from the
                // current data source; LoadComboCaus then adds it. ListContains returns false for
                // a null DataSource, so the first call always loads the list. Both combos are
                // filled before SelectedItem and SelectedValue are set below.
                if (!ListContains((ArrayList)this.cmbCaus.DataSource, riga.CodCau))
                    LoadComboCaus();

                txtCodArt.Text = riga.CodArt;
                txtDesArt.Text = riga.DesArt;
                cmbCodUm.SelectedItem = riga.CodUm;
                txtQta.Text = riga.Qta.ToString(FormatToVideo.FORMAT_QTA);
                // The label shows the item's stock unit next to the stock quantity.
                lblUmMag.Text = "Qta " + riga.ClsArticoli.CodUm;
                txtQtaMag.Text = riga.QtaMag.ToString(FormatToVideo.FORMAT_QTA);
                txtPrz.Text = riga.Prz.ToString(FormatToVideo.FORMAT_PREZZO);
                txtRigSco1.Text = riga.Sco1.ToString(FormatToVideo.FORMAT_PERC);
                txtRigSco2.Text = riga.Sco2.ToString(FormatToVideo.FORMAT_PERC);
                txtRigSco3.Text = riga.Sco3.ToString(FormatToVideo.FORMAT_PERC);
                cmbTipoOmag.SelectedIndex = riga.TipoOmag;
                txtImp.Text = riga.Imp.ToString(FormatToVideo.FORMAT_IMPORTO);
                cmbCaus.SelectedValue = riga.CodCau;
                txtCodCau.Text = riga.CodCau;
                txtCodMag.Text = riga.CodMag.ToString(FormatToVideo.FORMAT_MAG);
                txtCodCauContr.Text = riga.CodCauContr;
                txtCodMagContr.Text = riga.CodMagContr.ToString(FormatToVideo.FORMAT_MAG);
                txtRigSco4.Text = riga.Sco4.ToString(FormatToVideo.FORMAT_PERC);
                txtRigSco5.Text = riga.Sco5.ToString(FormatToVideo.FORMAT_PERC);
                txtCodIva.Text = riga.CodIva;
                RefreshLabelCodGConsRig();
                txtAnaCodCes.Text = riga.AnaCodCes.ToString();
                dtpDataCons.Value = riga.DataCons == DateTime.MinValue ? SqlLiterals.SqlDateMin : riga.DataCons;

            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
        }

        /// <summary>
        /// Writes the value of the control obj into riga. The inValidateRig guard makes any
        /// re-entrant call return at once, since changing control text or riga fields can raise
        /// further validation while a call is running. The txtCodCau and cmbCaus branches both
        /// write riga.CodCau, so whichever control was validated last sets it.
        /// </summary>
        private void ValidateRig(object obj)
        {
            if (inValidateRig)
                return;
            inValidateRig = true;
            try
            {
                if (obj.Equals(txtCodArt))
                {
                    string codArt = txtCodArt.Text;
                    decimal scanQtaMag = 0;
                    decimal scanQta = 0;
                    // Se è un barcode e solleva output con codice articolo gestisco lotto e colli
                    if (Codes.ParseBarcode(txtCodArt.Text, doc.AnaTipo, doc.AnaCod, doc.Tipo, false))
                    {
                        // A GS1-128 string is looked up as a whole first. If GetCodArt returns the
                        // same string it was given, it is treated as not found and the parsed
                        // Codes.CodArt is used, when that is not empty.
                        if (!string.IsNullOrEmpty(Codes.BarcodeGS128))
                        {
                            codArt = doc.GetCodArt(Codes.BarcodeGS128);
                            // se non lo trovo a questo punto non lo troverò mai !!
                            if (string.Compare(Codes.BarcodeGS128, codArt) == 0 && !string.IsNullOrEmpty(Codes.CodArt))
                                codArt = Codes.CodArt;
                        }
                        else if (Codes.CodArt != null)
                            codArt = Codes.CodArt;
                        else if (!Equals(Codes.Barcode, ""))
                            codArt = doc.GetCodArt(Codes.Barcode);

                        // Only the barcode path sets scanQtaMag. Typed codes leave both scanned
                        // quantities at 0.
                        scanQtaMag = Codes.Qta;
                    }
                    else
                    {
                        // Typed input longer than 50 characters is cut to its first 50 before the
                        // lookup. A 60-character entry becomes its first 50 characters.
                        if (codArt.Length > 50)
                            codArt = codArt.Substring(0, 50);
                        codArt = doc.GetCodArt(codArt);
                    }

                    // CodArt is set before the unit comparison below, which reads riga.CodUm and
                    // riga.CodUmMag.
                    riga.CodArt = codArt;
                    // The scanned quantity is in the stock unit. If the document unit and the stock
                    // unit are the same (trimmed, case-insensitive), the document quantity equals
                    // it. Otherwise it is converted through the item's units.
                    if (string.Compare(riga.CodUm.Trim(), riga.CodUmMag.Trim(), true) == 0)
                        scanQta = scanQtaMag;
                    else
                        scanQta = ArticoliUm.ConvertToDoc(data, riga.CodArt, riga.CodUm, scanQtaMag, scanQtaMag);

                    // With the option for counting packages by barcode on, and the item's minimum
                    // order quantity equal to 1, each scan counts as 1 in the document unit. The
                    // stock quantity is not changed: a scan carrying Qta 12 gives scanQta 1 and
                    // scanQtaMag 12.
                    if (OptionGlobal.PropBarcodeColli && riga.ClsArticoli.QtaMinOrd == 1)
                        scanQta = 1;


                    // Gestisco in nuovo campo anche i lotti
                    if (doc.OPT_GestioneLotti == Documenti.OPZ_LOTTI.Automatica || (riga.ClsArticoli.GesLotti && doc.OPT_GestioneLotti == Documenti.OPZ_LOTTI.Manuale))
                    {
                        // The lot block runs in automatic lot mode, or in manual mode for items
                        // that manage lots. findArt can be true only when duplicates are merged
                        // (Accorpa). Otherwise a new row is started every time, and CodArt is set
                        // again on it so the new row carries the scanned article.
                        bool findArt = false;
                        if (OptionGlobal.DocArticoliDuplicati == OptionGlobal.OpzDocArtDuplicati.Accorpa)
                            findArt = doc.FindRow(codArt); // Verifico se esiste in lista
                        if (!findArt)
                        {
                            // Se non è una gestione con lotto in automatico apro un documento nuovo else aggongo lotto alla riga esistente
                            doc.NewRow();
                            riga.CodArt = codArt;
                        }
                        // With no lot code in the barcode, the lot form opens prefilled with the
                        // scanned quantities, except in automatic mode, where nothing more
                        // happens.
                        if (!string.IsNullOrEmpty(Codes.Lotto))
                        {
                            // Se esiste il lotto passo in edit altrimenti aggiungo una nuova riga
                            decimal qta = 0;
                            decimal qtaMag = 0;
                            // Il lotto viene letto dal barcode
                            if (!string.IsNullOrEmpty(Codes.Lotto))
                            {
                                // ricerco il lotto
                                if (!riga.ClsLotti.FindRow(Codes.Lotto))
                                {

                                    riga.ClsLotti.NewRow();
                                    riga.ClsLotti.CodLotto = Codes.Lotto;
                                }
                                else
                                {
                                    // lotto esistente ..memorizzo le quantita precendenti pre payload barcode
                                    qta = riga.ClsLotti.Qta;
                                    // The lot's existing quantities are kept so the scan adds to
                                    // them instead of replacing them.
                                    qtaMag = riga.ClsLotti.QtaMag;
                                }
                            }
                            else
                                riga.ClsLotti.NewRow();

                            // The lot's Qta is built from scanQta, and its QtaMag from scanQtaMag.
                            // Each is added to any quantity the lot already held, and a zero leaves
                            // that field unchanged.
                            if (scanQta != 0)
                                riga.ClsLotti.Qta = qta + scanQta;
                            if (scanQtaMag != 0)
                                riga.ClsLotti.QtaMag = qtaMag + scanQtaMag;

                            // For example, a lot holding Qta 5 and QtaMag 60, scanned with 1 and
                            // 12, is saved with 6 and 72.
                            riga.ClsLotti.SaveRow(false);

                            // The row quantities are replaced by the totals over all of the row's
                            // lots. Lots of 6 and 4 give a row Qta of 10.
                            riga.Qta = riga.ClsLotti.TotQtaLottiRiga;
                            riga.QtaMag = riga.ClsLotti.TotQtaMagLottiRiga;
                        }
                        else if (doc.OPT_GestioneLotti != Documenti.OPZ_LOTTI.Automatica)
                            ShowFormLotti(Codes.Lotto, scanQta, scanQtaMag);
                    }
                    else
                    {
                        // la qta mag deve essere assegnata prima del'assegnazione della quantita in doc!!!!
                        if (scanQtaMag != 0)
                        {
                            // Each scanned value is put into its text box, and the matching branch
                            // of this method is run with the guard briefly lowered, then raised
                            // again so the outer finally still clears it. A zero quantity leaves
                            // its field untouched, so a hand-typed code changes neither field.
                            txtQtaMag.Text = scanQtaMag.ToString(FormatToVideo.FORMAT_QTA);
                            inValidateRig = false;
                            ValidateRig(txtQtaMag);
                            inValidateRig = true;
                        }
                        if (scanQta != 0)
                        {
                            txtQta.Text = scanQta.ToString(FormatToVideo.FORMAT_QTA);
                            inValidateRig = false;
                            ValidateRig(txtQta);
                            inValidateRig = true;
                        }
                    }
                }
                else if (obj.Equals(txtDesArt))
                    riga.DesArt = txtDesArt.Text;
                else if (obj.Equals(cmbCodUm))
                    riga.CodUm = cmbCodUm.SelectedItem.ToString();
                else if (obj.Equals(txtQta))
                {
                    // If the gift quantity is set and is now greater than the row quantity, it is
                    // reset to 0 after a notice. With QtaOmag 3, typing 2 clears it. Typing 3
                    // keeps it.
                    riga.Qta = Conversions.ToDecimal(txtQta.Text);
                    if (riga.QtaOmag != 0 && riga.Qta < riga.QtaOmag)
                    {
                        System.Windows.Forms.MessageBox.Show("Attenzione la quantità omaggio non può superare la quantità riga.\r\nOmaggio non impostato.", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                        riga.QtaOmag = 0;
                    }
                }
                else if (obj.Equals(txtQtaMag))
                    riga.QtaMag = Conversions.ToDecimal(txtQtaMag.Text);
                else if (obj.Equals(txtPrz))
                {
                    decimal prz = Conversions.ToDecimal(txtPrz.Text);
                    // When kit handling is on both globally and for the item, a nonzero price is
                    // rejected. The text box is restored from riga.Prz and the row is not changed;
                    // a price of 0 is accepted.
                    if (Documenti.GesKit == 1 && riga.ClsArticoli.GesKit == 1 && prz != 0)
                    {
                        System.Windows.Forms.MessageBox.Show("Un articolo kit analitico deve avere il prezzo a 0.", "Business Mobile", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                        txtPrz.Text = riga.Prz.ToString(FormatToVideo.FORMAT_PREZZO);
                    }
                    else
                        riga.Prz = prz;
                }
                else if (obj.Equals(txtRigSco1))
                    riga.Sco1 = Conversions.ToDecimal(txtRigSco1.Text);
                else if (obj.Equals(txtRigSco2))
                    riga.Sco2 = Conversions.ToDecimal(txtRigSco2.Text);
                else if (obj.Equals(txtRigSco3))
                    riga.Sco3 = Conversions.ToDecimal(txtRigSco3.Text);
                else if (obj.Equals(cmbTipoOmag))
                    riga.TipoOmag = (byte)cmbTipoOmag.SelectedIndex;
                else if (obj.Equals(txtCodCau))
                    riga.CodCau = txtCodCau.Text;
                else if (obj.Equals(txtCodMag))
                    riga.CodMag = Conversions.ToInt(txtCodMag.Text);
                else if (obj.Equals(txtCodCauContr))
                    riga.CodCauContr = txtCodCauContr.Text;
                else if (obj.Equals(txtCodMagContr))
                    riga.CodMagContr = Conversions.ToInt(txtCodMagContr.Text);
                else if (obj.Equals(cmbCaus))
                    riga.CodCau = (string)cmbCaus.SelectedValue;
                else if (obj.Equals(txtRigSco4))
                    riga.Sco4 = Conversions.ToDecimal(txtRigSco4.Text);
                else if (obj.Equals(txtRigSco5))
                    riga.Sco5 = Conversions.ToDecimal(txtRigSco5.Text);
                else if (obj.Equals(txtCodIva))
                    riga.CodIva = txtCodIva.Text;
                else if (obj.Equals(dtpDataCons))
                    riga.DataCons = dtpDataCons.Value.Date;
                else if (obj.Equals(txtAnaCodCes))
                    riga.AnaCodCes = Conversions.ToInt(txtAnaCodCes.Text);

            }
            catch (Exception ex)
            {
                // A conversion that throws is reported here. The assignment is never reached, so
                // the row keeps its previous value for that field.
                Shared.HandleError(this, ex);
            }
            finally
            {
                // The guard is cleared even after an error, so the next control's validation is
                // not skipped.
                inValidateRig = false;
            }
        }

        private void txtRig_Validated(object sender, System.EventArgs e)
        {
            // One handler serves all the row controls, and the sender tells ValidateRig which
            // field to copy.
            ValidateRig(sender);
        }

    }

}
