/*
 * Handles the events of a document entry form and keeps the shared `doc` object in step with its
 * header and row controls. Validated and keyboard-closed events pass the sender to ValidateTes for
 * header fields or ValidateRig for row fields. Each validator copies the control's value into
 * `doc` and refreshes descriptions or totals. Zoom links open a lookup, write the chosen code into
 * the matching text box and then run the same validation, so picked and typed values take one
 * path. Article zooms add rows through doc.NewRow, the `riga` fields and doc.SaveRow; the
 * remaining handlers resize panels, draw pressed row buttons and save rows on Enter.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;

using Cursors   = System.Windows.Forms.Cursors;
using Control   = System.Windows.Forms.Control;

using LorleTec.Core;
using LorleTec.Core.Config;

namespace BriraRa
{
    public partial class frmDoc : FormStack
    {
        /// <summary>
        /// Finds the sender by comparing it with each header control in turn, and only the first
        /// match runs. A sender that matches no control changes nothing. An exception, such as a
        /// failed conversion, is passed to Shared.HandleError and not rethrown, so any assignments
        /// made earlier in that branch stay applied.
        /// </summary>
        private void ValidateTes(Object obj)
        {
            try
            {
                if (obj.Equals(txtAnaCod))
                {
                    // The customer is reassigned only when the code really changes, so validating
                    // the same code again does not refresh the label. The full date value from
                    // dtpData is copied here, while the dtpData branch below keeps only the date
                    // part.
                    if (doc.AnaCod != Conversions.ToInt(txtAnaCod.Text))
                    {
                        doc.Data = dtpData.Value;
                        doc.AnaCod = Conversions.ToInt(txtAnaCod.Text);
                        RefreshLabelCodGConsTes();
                    }
                }
                else if (obj.Equals(dtpData))
                {
                    // Value.Date drops the time of day, so 14:30 on a given day is stored as
                    // midnight of that day.
                    doc.Data = dtpData.Value.Date;
                    RefreshLabelCodGConsTes();
                }
                else if (obj.Equals(dtpDataConsTes))
                {
                    doc.DataCons = dtpDataConsTes.Value.Date;
                    RefreshLabelCodGConsTes();
                }
                else if (obj.Equals(txtCodDest))
                {
                    doc.CodDest = txtCodDest.Text;
                    // The destination description is looked up with the current AnaTipo and
                    // AnaCod, so the customer must already be set before a destination is
                    // validated.
                    txtCodDest_des.Text = AnagDest.Decodifica(this.data, doc.AnaTipo, doc.AnaCod, doc.CodDest);

                    #region Super-Agenti
                    // The agent is proposed only for new documents, and only when the "Gestione
                    // superagente" option reads empty. Because the value is uppercased and
                    // compared with an empty string, any non-empty setting turns the proposal off.
                    if (doc.IsNewDoc)
                    {
                        if (Shared.Options.ReadValue("Gestione superagente", "", "BriraRa", new string[] { "Globali" }).AsString.ToUpper() == string.Empty)
                        {
                            String CodAge = AnagDest.GetCodAge(this.data, doc.AnaTipo, doc.AnaCod, doc.CodDest);
                            // When the destination has an agent, it goes into txtCodAge and is
                            // validated recursively. That branch also clears the budget code.
                            if (CodAge != string.Empty)
                            {
                                txtCodAge.Text = CodAge;
                                ValidateTes(txtCodAge);
                            }
                        }
                    }
                    #endregion

                    // The label is refreshed after the agent step, so it reflects both the
                    // destination and any agent change.
                    RefreshLabelCodGConsTes();
                }
                else if (obj.Equals(txtTarga))
                {
                    doc.Targa = txtTarga.Text;
                }
                else if (obj.Equals(txtTesScoComm))
                {
                    // Discount fields are stored without calling RicalcolaTotali, unlike the
                    // amount fields further down.
                    doc.ScoComm = Conversions.ToDecimal(txtTesScoComm.Text);
                }
                else if (obj.Equals(txtTesSco1))
                {
                    doc.Sco1 = Conversions.ToDecimal(txtTesSco1.Text);
                }
                else if (obj.Equals(txtTesSco2))
                {
                    doc.Sco2 = Conversions.ToDecimal(txtTesSco2.Text);
                }
                else if (obj.Equals(txtCodList))
                {
                    // The notice appears only on a real change of the price list; rows already in
                    // the document keep what they had.
                    if (doc.CodList != txtCodList.Text)
                    {
                        doc.CodList = txtCodList.Text;
                        MessageBox.Show("Attenzione il cambio del listino non verrà propagato alle righe esistenti", "Business Mobile",
                            MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    }
                }
                else if (obj.Equals(chkNoFat))
                {
                    doc.NoFat = chkNoFat.Checked;
                }
                else if (obj.Equals(txtCodBudget))
                {
                    if (doc.CodBudget != txtCodBudget.Text)
                    {
                        // The previous code is kept so the notice is shown only when an existing
                        // non-empty budget is replaced. Setting the first budget is silent.
                        String Cod = doc.CodBudget;
                        doc.CodBudget = txtCodBudget.Text;
                        if (Cod != string.Empty)  //Segnalo la redistribuzione
                        {
                            MessageBox.Show("Attenzione il totale omaggi verrà attribuito solo al codice presente al momento del salvataggio", "Business Mobile",
                                MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                        }
                    }
                }
                else if (obj.Equals(txtCodAge))
                {
                    doc.CodAge = txtCodAge.Text;
                    txtCodAge_des.Text = TbAgenti.Decodifica(data, doc.CodAge);
                    // Changing the agent always clears the budget, because the budget zoom is
                    // filtered by doc.CodAge and an old budget may not belong to the new agent.
                    doc.CodBudget = string.Empty;
                    txtCodBudget.Text = doc.CodBudget;
                }
                else if (obj.Equals(txtCodPag))
                {
                    // The payment code is processed only when it changes, which avoids asking
                    // about the discount again on repeated validation.
                    if (doc.CodPag != txtCodPag.Text)
                    {
                        doc.CodPag = txtCodPag.Text;
                        txtCodPag_des.Text = TbPaga.Decodifica(data, doc.CodPag);

                        decimal Sco = TbPaga.GetSco(data, doc.CodPag);
                        // A discount is proposed when the payment's discount is non-zero and
                        // differs from doc.ScoComm. If the user answers Yes, it goes into ScoPag
                        // and its text box and the totals are recalculated; No leaves ScoPag as it
                        // was.
                        if (Sco != 0 && Sco != doc.ScoComm)
                        {
                            if (MessageBox.Show("Propongo il nuovo sconto pagamento", "Business Mobile",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                doc.ScoPag = Sco;
                                txtScoPag.Text = Sco.ToString();
                                doc.RicalcolaTotali();
                            }
                        }
                    }
                }
                else if (obj.Equals(txtScoPag))
                {
                    doc.ScoPag = Conversions.ToDecimal(txtScoPag.Text);
                }
                else if (obj.Equals(cmbCodSped))
                {
                    // The combo's position is stored directly as the code, so the order of the
                    // items decides which value is saved.
                    doc.CodSped = (byte)cmbCodSped.SelectedIndex;
                }
                else if (obj.Equals(txtCodCauTra))
                {
                    doc.CodCauTra = txtCodCauTra.Text;
                    txtCodCauTra_des.Text = TbCauTra.Decodifica(data, doc.CodCauTra);
                }
                else if (obj.Equals(txtCodVett))
                {
                    doc.CodVett = txtCodVett.Text;
                    txtCodVett_des.Text = TbVett.Decodifica(data, doc.CodVett);
                }
                else if (obj.Equals(txtCodPorto))
                {
                    doc.CodPorto = txtCodPorto.Text;
                    txtCodPorto_des.Text = TbPorto.Decodifica(data, doc.CodPorto);
                }
                else if (
                    obj.Equals(chkFlgInvioFax) || obj.Equals(chkFlgInvioEmail) || obj.Equals(chkFlgInvioStampa)
                    )
                {
                    #region Aggiorna FlgInvio
                    // All eight on/off combinations of the three checkboxes are listed, so exactly
                    // one branch always sets FlgInvio. For example, Stampa and Email checked with
                    // Fax unchecked gives StampaEmail.
                    if (chkFlgInvioStampa.Checked == false && chkFlgInvioFax.Checked == false && chkFlgInvioEmail.Checked == false)
                    {
                        doc.FlgInvio = Documenti.FlagInvio.Nessuno;
                    }
                    else if (chkFlgInvioStampa.Checked == false && chkFlgInvioFax.Checked == true && chkFlgInvioEmail.Checked == false)
                    {
                        doc.FlgInvio = Documenti.FlagInvio.Fax;
                    }
                    else if (chkFlgInvioStampa.Checked == false && chkFlgInvioFax.Checked == false && chkFlgInvioEmail.Checked == true)
                    {
                        doc.FlgInvio = Documenti.FlagInvio.EMail;
                    }
                    else if (chkFlgInvioStampa.Checked == false && chkFlgInvioFax.Checked == true && chkFlgInvioEmail.Checked == true)
                    {
                        doc.FlgInvio = Documenti.FlagInvio.FaxEmail;
                    }
                    else if (chkFlgInvioStampa.Checked == true && chkFlgInvioFax.Checked == false && chkFlgInvioEmail.Checked == false)
                    {
                        doc.FlgInvio = Documenti.FlagInvio.Stampa;
                    }
                    else if (chkFlgInvioStampa.Checked == true && chkFlgInvioFax.Checked == true && chkFlgInvioEmail.Checked == false)
                    {
                        doc.FlgInvio = Documenti.FlagInvio.StampaFax;
                    }
                    else if (chkFlgInvioStampa.Checked == true && chkFlgInvioFax.Checked == false && chkFlgInvioEmail.Checked == true)
                    {
                        doc.FlgInvio = Documenti.FlagInvio.StampaEmail;
                    }
                    else if (chkFlgInvioStampa.Checked == true && chkFlgInvioFax.Checked == true && chkFlgInvioEmail.Checked == true)
                    {
                        doc.FlgInvio = Documenti.FlagInvio.StampaFaxEmail;
                    }
                    #endregion
                }
                else if (obj.Equals(chkInvEmAge))
                {
                    doc.InvEmAge = chkInvEmAge.Checked;
                }
                else if (obj.Equals(txtImpOmag))
                {
                    // Amount fields recalculate the totals right away, because they change what
                    // remains to be paid.
                    doc.ImpOmag = Conversions.ToDecimal(txtImpOmag.Text);
                    doc.RicalcolaTotali();
                }
                else if (obj.Equals(txtImpPag))
                {
                    doc.ImpPag = Conversions.ToDecimal(txtImpPag.Text);
                    doc.RicalcolaTotali();
                }
                else if (obj.Equals(txtImpPagSosp))
                {
                    doc.ImpPagSosp = Conversions.ToDecimal(txtImpPagSosp.Text);
                    doc.RicalcolaTotali();
                }
                else if (obj.Equals(txtTesNote))
                {
                    doc.Note = txtTesNote.Text;
                }
                else if (obj.Equals(txtTotColli))
                {
                    doc.TotColli = Conversions.ToInt(txtTotColli.Text);
                }
                else if (obj.Equals(txtCodDocPro))
                {
                    // The code is trimmed so that stray spaces from typing or the zoom do not end
                    // up in the stored code.
                    doc.CodDocPro = txtCodDocPro.Text.Trim();
                }
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
        }

        private void txtTes_Validated(object sender, System.EventArgs e)
        {
            // Shared by the header text boxes, so every edited field goes through the single
            // dispatch in ValidateTes.
            ValidateTes(sender);
        }

        private void txtTes_ShowKeyboardClosed(object sender, bool CancelPressed)
        {
            // CancelPressed is not consulted, so the field is validated even when the keyboard was
            // closed with cancel.
            ValidateTes(sender);
        }

        /// <summary>
        /// Does the same for row fields, sending them to ValidateRig.
        /// </summary>
        private void txtRig_ShowKeyboardClosed(object sender, bool CancelPressed)
        {
            ValidateRig(sender);
        }

        private void lnkImpPag_Click(object sender, System.EventArgs e)
        {
            // The initial value 3 is overwritten in both branches. The link that was clicked
            // decides the pair passed to the due-date form and which collection list on `doc` gets
            // updated.
            Byte Saldo = 3;
            Byte Insoluti = 3;

            if (sender.Equals(lnkImpPagFat))
            {
                Saldo = 1;
                Insoluti = 2;
                ShowFormScaden(Saldo, Insoluti, ref doc.IncassoFatture);
            }
            else
            {
                Saldo = 2;
                Insoluti = 0;
                ShowFormScaden(Saldo, Insoluti, ref doc.IncassoInsoluto);
            }
            // Totals are recalculated whether the dialog was confirmed or not.
            doc.RicalcolaTotali();
        }

        private void ShowFormScaden(Byte Saldo, Byte Insoluti, ref ArrayList Incassi)
        {
            // The form is pushed onto the form stack and popped again right away, and the returned
            // instance is then shown modally.
            frmScaden frm = (frmScaden)Shared.fs.PushForm(typeof(frmScaden), doc.AnaTipo, doc.AnaCod, Saldo, Insoluti, Incassi, "unlocked");
            Shared.fs.Pop();
            // Because Incassi is passed by ref, on OK the caller's doc field is replaced with the
            // selected due dates. Cancel leaves the original list untouched.
            if (frm.ShowDialog() == DialogResult.OK) Incassi = frm.SelectedScadenze;
        }

        /// <summary>
        /// One handler serves every zoom link and button. Each lookup returns an empty string,
        /// zero, false or null when nothing was chosen, and in that case the field is left as it
        /// was. Otherwise the value goes into the text box and through the normal validator.
        /// </summary>
        private void lnkZoom_Click(object sender, System.EventArgs e)
        {
            try
            {
                String TipoAna = string.Empty;
                Int32 AnaCod = 0;

                if (sender.Equals(lnkAnaCod))
                {
                    if (Anag.Zoom(Anag.TipoAna.Cliente, out TipoAna, out AnaCod))
                    {
                        // AnaTipo has no text box, so it is set on doc directly before the code is
                        // validated.
                        doc.AnaTipo = TipoAna;
                        txtAnaCod.Text = AnaCod.ToString();
                        ValidateTes(txtAnaCod);
                    }
                }
                else if (sender.Equals(lnkGiroVisita))
                {
                    String codDest = string.Empty;
                    if (Anag.ZoomGiro(Anag.TipoAna.Cliente, out TipoAna, out AnaCod, out codDest))
                    {
                        doc.AnaTipo = TipoAna;
                        txtAnaCod.Text = AnaCod.ToString();
                        // The customer is validated before the destination, because decoding the
                        // destination needs the new AnaTipo and AnaCod.
                        ValidateTes(txtAnaCod);

                        txtCodDest.Text = codDest;
                        ValidateTes(txtCodDest);
                    }
                }
                else if (sender.Equals(lnkCodDest))
                {
                    // The destination lookup is limited to the current customer.
                    String Codice = AnagDest.Zoom(this.doc.AnaTipo, this.doc.AnaCod);
                    if (Codice != string.Empty)
                    {
                        txtCodDest.Text = Codice;
                        ValidateTes(txtCodDest);
                    }
                }
                else if (sender.Equals(lnkCodList))
                {
                    String Listino = TbListino.Zoom();
                    if (Listino != string.Empty)
                    {
                        txtCodList.Text = Listino;
                        ValidateTes(txtCodList);
                    }
                }
                else if (sender.Equals(lnkCodBudget))
                {
                    // The budget lookup is filtered by the current agent code.
                    String Budget = BriraRa.Budget.Zoom(this.doc.CodAge);
                    if (Budget != string.Empty)
                    {
                        txtCodBudget.Text = Budget;
                        ValidateTes(txtCodBudget);
                    }
                }
                else if (sender.Equals(lnkCodAge))
                {
                    String Codice = Zoom.TbAgenti();
                    if (Codice != string.Empty)
                    {
                        txtCodAge.Text = Codice;
                        ValidateTes(txtCodAge);
                    }
                }
                else if (sender.Equals(lnkCodPag))
                {
                    String Codice = TbPaga.Zoom();
                    if (Codice != string.Empty)
                    {
                        txtCodPag.Text = Codice;
                        ValidateTes(txtCodPag);
                    }
                }
                else if (sender.Equals(lnkCodCauTra))
                {
                    String Codice = TbCauTra.Zoom();
                    if (Codice != string.Empty)
                    {
                        txtCodCauTra.Text = Codice;
                        ValidateTes(txtCodCauTra);
                    }
                }
                else if (sender.Equals(lnkCodVett))
                {
                    String Codice = TbVett.Zoom();
                    if (Codice != string.Empty)
                    {
                        txtCodVett.Text = Codice;
                        ValidateTes(txtCodVett);
                    }
                }
                else if (sender.Equals(lnkCodPorto))
                {
                    String Codice = TbPorto.Zoom();
                    if (Codice != string.Empty)
                    {
                        txtCodPorto.Text = Codice;
                        ValidateTes(txtCodPorto);
                    }
                }
                else if (sender.Equals(lnkQta))
                {
                    // The form starts with the row's current gift values. It is popped from the
                    // stack on both OK and cancel.
                    frmQtaOmag frm = (frmQtaOmag)Shared.fs.PushForm(typeof(frmQtaOmag));
                    frm.QtaOmag = riga.QtaOmag;
                    frm.PercQtaOmag = riga.PercQtaOmag;
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        // A gift quantity larger than the row quantity is reset to zero. For
                        // example, Qta 5 with a gift of 7 shows the notice and stores 0, while the
                        // percentage is still copied.
                        if (frm.QtaOmag != 0 && riga.Qta < frm.QtaOmag)
                        {
                            MessageBox.Show("Attenzione la quantità omaggio non può superare la quantità riga.\r\nOmaggio non impostato.", "Business Mobile",
                                MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                            frm.QtaOmag = 0;
                        }

                        riga.QtaOmag = frm.QtaOmag;
                        riga.PercQtaOmag = frm.PercQtaOmag;
                    }
                    Shared.fs.Pop();
                }
                else if (sender.Equals(lnkPrezzo))
                {
                    bool Scontato = false;
                    decimal Prezzo = Listini.Zoom(this.doc.AnaTipo, this.doc.AnaCod, riga.CodArt, out Scontato);

                    // A price of zero means no choice was made.
                    if (Prezzo != 0)
                    {
                        txtPrz.Text = Prezzo.ToString();
                        // A price that is already discounted clears discounts 1 to 5 through their
                        // validators, and Sco6, which has no text box here, directly on the row.
                        // The price is validated last, after the discounts are reset.
                        if (Scontato)
                        {
                            #region Reset sconti se prezzo scontato
                            txtRigSco1.Text = "0";
                            txtRigSco2.Text = "0";
                            txtRigSco3.Text = "0";
                            txtRigSco4.Text = "0";
                            txtRigSco5.Text = "0";

                            ValidateRig(txtRigSco1);
                            ValidateRig(txtRigSco2);
                            ValidateRig(txtRigSco3);
                            ValidateRig(txtRigSco4);
                            ValidateRig(txtRigSco5);

                            riga.Sco6 = 0;
                            #endregion
                        }

                        ValidateRig(txtPrz);
                    }
                }
                else if (sender.Equals(lnkSconti))
                {
                    DataRow Row = Sconti.Zoom(this.doc.AnaTipo, this.doc.AnaCod, riga.CodArt);
                    if (Row != null)
                    {
                        // Only the first three discounts come from the picked row, so Sco4 and
                        // Sco5 on the row stay as they were.
                        txtRigSco1.Text = Conversions.ToDecimal(Row, "Sco1").ToString();
                        txtRigSco2.Text = Conversions.ToDecimal(Row, "Sco2").ToString();
                        txtRigSco3.Text = Conversions.ToDecimal(Row, "Sco3").ToString();

                        ValidateRig(txtRigSco1);
                        ValidateRig(txtRigSco2);
                        ValidateRig(txtRigSco3);
                    }
                }
                else if (sender.Equals(lnkIva))
                {
                    String Codice = TbIva.Zoom();
                    if (Codice != string.Empty)
                    {
                        txtCodIva.Text = Codice;
                        ValidateRig(txtCodIva);
                    }
                }
                else if (sender.Equals(lnkCodCaus))
                {
                    String Codice = TbCauMag.Zoom();
                    if (Codice != string.Empty)
                    {
                        txtCodCau.Text = Codice;
                        ValidateRig(txtCodCau);
                    }
                }
                else if (sender.Equals(lnkCodMag))
                {
                    Int32 CodMag = Zoom.TbMag();
                    // Warehouse code 0 means nothing was picked.
                    if (CodMag != 0)
                    {
                        txtCodMag.Text = CodMag.ToString();
                        ValidateRig(txtCodMag);
                    }
                }
                else if (sender.Equals(lnkCodCausContr))
                {
                    String Codice = TbCauMag.Zoom();
                    if (Codice != string.Empty)
                    {
                        txtCodCauContr.Text = Codice;
                        ValidateRig(txtCodCauContr);
                    }
                }
                else if (sender.Equals(lnkCodMagContr))
                {
                    Int32 CodMag = Zoom.TbMag();
                    if (CodMag != 0)
                    {
                        txtCodMagContr.Text = CodMag.ToString();
                        ValidateRig(txtCodMagContr);
                    }
                }
                else if (sender.Equals(lnkAnaCodCes))
                {
                    // The AnaCod local is reused here as the out target for the assignee code.
                    if (Anag.ZoomCessionariArticolo(riga.CodArt, out AnaCod))
                    {
                        txtAnaCodCes.Text = AnaCod.ToString();
                        ValidateRig(txtAnaCodCes);
                    }
                }
                #region Procedure di Zoom
                else if (sender.Equals(btnZoomArt))
                {
                    DataRow[] rowart;
                    // The article lookup uses the row's warehouse when OptionGlobal.UsaCodMagRiga
                    // is set, and the agent's warehouse otherwise. The frequent and restock zooms
                    // below do the same.
                    rowart = Articoli.Zoom(this.doc.AnaTipo, this.doc.AnaCod, (OptionGlobal.UsaCodMagRiga? riga.CodMag : Shared.Agenti.CodMag));
                    if (rowart != null) AddRowsFromZoomArt(rowart);
                }
                else if (sender.Equals(btnZoomArtFreq))
                {
                    DataRow[] rowart;
                    rowart = ArticoliFreq.Zoom(this.doc.AnaTipo, this.doc.AnaCod, this.doc.CodDest, (OptionGlobal.UsaCodMagRiga? riga.CodMag : Shared.Agenti.CodMag));
                    if (rowart != null) AddRowsFromZoomArtArtFreq(rowart);
                }
                else if (sender.Equals(btnZoomArtRiass) && (doc.OPT_GestioneRiass != 0))
                {
                    DataRow[] rowart;
                    // The restock lookup is keyed on the customer's group code (AnaCodGrp)
                    // together with the customer code.
                    rowart = ArticoliRiass.Zoom(doc.ClsAnag.AnaCodGrp, this.doc.AnaCod, (OptionGlobal.UsaCodMagRiga ? riga.CodMag : Shared.Agenti.CodMag));
                    if (rowart != null) AddRowsFromZoomRiass(rowart);
                }
                else if (sender.Equals(btnZoomArtCat))
                {
                    // The catalogue returns a table of article code mapped to quantity, or null
                    // when it is closed without a choice.
                    Hashtable rowart = Catalogo.Show();
                    if (rowart != null) AddRowsFromZoomCat(rowart);
                }
                else if (sender.Equals(lnkCodDocPro))
                {
                    String DesTemp = string.Empty;
                    // The description comes back through the out parameter and is shown directly.
                    // ValidateTes stores only the trimmed code.
                    String Codice = TbDocPro.Zoom(doc.ClsTbDocTipo.DocTipo, Shared.Agenti.CodClsDocPro, out DesTemp);
                    if (Codice != string.Empty)
                    {
                        txtCodDocPro.Text = Codice;
                        txtDesCodDocPro.Text = DesTemp;
                        ValidateTes(txtCodDocPro);
                    }
                }
                else if (sender.Equals(lnkNote))
                {
                    // Edits the document's footer note. The form is popped from the stack on both
                    // OK and cancel.
                    frmZoomNote frm = (frmZoomNote)Shared.fs.PushForm(typeof(frmZoomNote), doc.Note, TbNote.TipoNota.Piede, "", 0);
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        txtTesNote.Text = frm.GetValue();
                        ValidateTes(txtTesNote);
                        Shared.fs.Pop();
                    }
                    else
                    {
                        Shared.fs.Pop();
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
        }

        /// <summary>
        /// Passes ZoomTypes.Frequenti so that AddRowsFromZoom copies non-zero discounts from each
        /// row.
        /// </summary>
        private void AddRowsFromZoomArtArtFreq(DataRow[] rowart)
        {
            AddRowsFromZoom(rowart, ZoomTypes.Frequenti);
        }

        /// <summary>
        /// Passes ZoomTypes.Riassortimenti so that AddRowsFromZoom copies the assignee and group
        /// codes.
        /// </summary>
        private void AddRowsFromZoomRiass(DataRow[] rowart)
        {
            AddRowsFromZoom(rowart, ZoomTypes.Riassortimenti);
        }

        /// <summary>
        /// Adds one document row per catalogue entry. The keys must be strings and the values
        /// decimals, otherwise the casts throw. Rows follow the Hashtable's enumeration order,
        /// which has no guaranteed sequence.
        /// </summary>
        private void AddRowsFromZoomCat(Hashtable rowart)
        {
            WaitCursor.Show(true);
            // DoEvents lets the wait cursor appear before the loop takes over the UI thread.
            Application.DoEvents();

            String CodArt;
            Decimal Qta;

            foreach (String obj in rowart.Keys)
            {
                CodArt = obj;
                Qta = (Decimal) rowart[obj];

                doc.NewRow();
                riga.CodArt = CodArt;
                // A zero quantity becomes 1, so a picked article never produces an empty row.
                riga.Qta = (Qta == 0 ? 1 : Qta);

                // When NewRowOnZoom is 1 and exactly one article was picked, the row is not saved
                // and stays open for editing. In every other case each row is saved at once.
                if (!((OptionGlobal.NewRowOnZoom == 1) && (rowart != null) && (rowart.Keys.Count == 1)))
                {
                    if (!doc.SaveRow())
                    {
                        // A row that fails to save is discarded. Answering No stops the remaining
                        // articles, while rows already saved are kept.
                        doc.CancelAddNew();
                        if (MessageBox.Show(string.Format("Attenzione, per l'articolo {0}: {1}, non è stato inserito\r\nContinuo con gli altri?", riga.CodArt, riga.DesArt), "Business Mobile",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1) == DialogResult.No)
                        {
                            break;
                        }
                    }
                }

            }

            // These two calls run once, after all articles have been handled.
            dataGridEx.AutoSizeColumns();
            WaitCursor.Show(false);
        }

        private void AddRowsFromZoomArt(DataRow[] rowart)
        {
            AddRowsFromZoom(rowart, ZoomTypes.Articoli);
        }

        /// <summary>
        /// Returns the number of decimals allowed for whole-unit measures, compared without regard
        /// to case. Any other unit returns -1, which the caller treats as no rounding. For example,
        /// "PZ" gives 0 and "kg" gives -1.
        /// </summary>
        private int GetUMDecimals(String codUmDoc)
        {
            switch (codUmDoc.ToLower())
            {
                case "n.":
                case "nr":
                case "pz":
                case "cf":
                case "ca":
                    return 0;
                default:
                    return -1;
            }

        }

        /// <summary>
        /// Turns the rows picked from an article zoom into document rows. It reads Cod and Qta,
        /// merges or creates a row, adds the quantity, copies extra fields depending on zoomType,
        /// then saves using the same single-row and failure rules as the catalogue version.
        /// </summary>
        private void AddRowsFromZoom(DataRow[] rowart, ZoomTypes zoomType)
        {
            WaitCursor.Show(true);
            Application.DoEvents();


            foreach (DataRow row in rowart)
            {
                    String CodArt = Conversions.ToString(row, "Cod");
                    Decimal Qta = Conversions.ToDecimal(row, "Qta");

                    // A zero quantity counts as 1.
                    Qta = (Qta == 0 ? 1 : Qta);

                    bool AddressEdit = false;

                    // With the Accorpa option, doc.FindRow is tried first. When it returns true,
                    // no new row is created and the quantity below is added to the existing `riga`
                    // values.
                    if (OptionGlobal.DocArticoliDuplicati == OptionGlobal.OpzDocArtDuplicati.Accorpa)
                    {
                        // E' un nuovo articolo? No,allora lascia tutto intatto tranne la quantita
                        AddressEdit = doc.FindRow(CodArt);
                    }

                    // Crea solo se non acccorpato
                    if (!AddressEdit)
                    {
                        // A new row is created only when no existing row was merged.
                        doc.NewRow(false, false);
                        riga.CodArt = CodArt;
                    }

                if (OptionGlobal.UsaUMPricipaleVendita)
                {
                    // With the main sales unit option on, the quantity is added to QtaMag, and
                    // riga.Qta is then checked against the decimals its unit allows.
                    riga.QtaMag = riga.QtaMag + Qta;
                    int Decimals = GetUMDecimals(riga.CodUm);
                    if (Decimals >= 0)
                    {
                        // Math.Round on a decimal rounds half to even by default. For example, a
                        // Qta of 2.5 "pz" becomes 2 after the notice is shown.
                        decimal fixedQta = Math.Round(riga.Qta, Decimals);

                        if (riga.Qta != fixedQta)
                        {

                            MessageBox.Show(string.Format("Attenzione, per l'articolo\r\n{2}: {3},\r\nla quantità di {0}: {1}\r\nverrà arrotondata poichè non intera", riga.CodUm, riga.Qta, riga.CodArt, riga.DesArt), "Mobile",
                                MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);

                            riga.Qta = fixedQta;
                        }
                    }
                }
                else
                {
                    // Otherwise the quantity is added to Qta. For example, a merged row holding 3
                    // that receives 2 more ends with 5.
                    riga.Qta = riga.Qta + Qta;
                }



                    #region Lotti fissi se Riassortimento o Nuovi Frequenti
                    if (zoomType == ZoomTypes.Riassortimenti)
                    {
                        int Dir = Conversions.ToInt(row, "Dir");
                        int AnaCodCes = Conversions.ToInt(row, "AnaCodCes");
                        int AnaCodGrp = Conversions.ToInt(row, "AnaCodGrp");

                        // Restock rows bring their assignee and group codes onto the document row.
                        riga.AnaCodCes = AnaCodCes;
                        riga.AnaCodGrp = AnaCodGrp;
                    }
                    else if (zoomType == ZoomTypes.Frequenti)         //*** Popolazione Sconti da pro****
                    {
                        Decimal Sco1 = Conversions.ToDecimal(row, "Sco1");
                        Decimal Sco2 = Conversions.ToDecimal(row, "Sco2");
                        Decimal Sco3 = Conversions.ToDecimal(row, "Sco3");

                        // Only non-zero discounts are copied, so a zero in the frequent-items row
                        // does not overwrite a discount already on the row.
                        if (Sco1 != 0) riga.Sco1 = Sco1;
                        if (Sco2 != 0) riga.Sco2 = Sco2;
                        if (Sco3 != 0) riga.Sco3 = Sco3;
                    }
                    #endregion

                // This uses the same rule as the catalogue: a single picked article with
                // NewRowOnZoom at 1 stays unsaved for editing.
                if (!((OptionGlobal.NewRowOnZoom == 1) && (rowart != null) && (rowart.Length == 1)))
                {
                if (!doc.SaveRow())
                {
                    // A failed save discards the row, and answering No stops the remaining rows.
                    doc.CancelAddNew();
                    if (MessageBox.Show(string.Format("Attenzione l'articolo\r\n\r\n{0}:\r\n{1}\r\n\r\nnon è stato inserito\r\n\r\nContinuo con gli altri?", riga.CodArt, riga.DesArt), "Business Mobile",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1) == DialogResult.No)
                    {
                        break;
                    }
                }
                }
                


            }



            // The columns are resized and the wait cursor is cleared once, after all rows are
            // processed.
            dataGridEx.AutoSizeColumns();
            WaitCursor.Show(false);
        }

        /// <summary>
        /// Switches the grid between its minimized and maximized layouts. GRID_MIN and GRID_MAX are
        /// multiplied by Shared.DisplayScaleRatio, so a ratio of 2 doubles every coordinate. The
        /// grid is hidden while its bounds and z-order change.
        /// </summary>
        private void SwitchGridState()
        {
            if (this.GridState == PanelStates.Minimized)
            {
                GridState = PanelStates.Maximazed;
                this.dataGridEx.Visible = false;
                this.dataGridEx.Bounds = new Rectangle(GRID_MAX.X * Shared.DisplayScaleRatio, GRID_MAX.Y * Shared.DisplayScaleRatio, GRID_MAX.Width * Shared.DisplayScaleRatio, GRID_MAX.Height * Shared.DisplayScaleRatio);
                this.dataGridEx.BringToFront();
                this.dataGridEx.Visible = true;
                this.btnGrid.ImageIndex = Shared.ToolBarButton.Down;
                // The detail button is disabled while the grid is maximized, so the grid and the
                // detail panel cannot both be maximized at once.
                this.btnDetail.Enabled = false;
            }
            else
            {
                GridState = PanelStates.Minimized;
                this.dataGridEx.Visible = false;
                this.dataGridEx.Bounds = new Rectangle(GRID_MIN.X * Shared.DisplayScaleRatio, GRID_MIN.Y * Shared.DisplayScaleRatio, GRID_MIN.Width * Shared.DisplayScaleRatio, GRID_MIN.Height * Shared.DisplayScaleRatio);
                this.dataGridEx.SendToBack();
                this.dataGridEx.Visible = true;
                this.btnGrid.ImageIndex = Shared.ToolBarButton.Up;
                this.btnDetail.Enabled = true;
            }
        }

        /// <summary>
        /// Switches the detail panel between DETAIL_MIN and DETAIL_MAX, scaled by the display
        /// ratio. The grid button is disabled while the panel is maximized, matching the rule in
        /// SwitchGridState.
        /// </summary>
        private void SwitchDetailState()
        {
            if (this.DetailState == PanelStates.Minimized)
            {
                this.DetailState = PanelStates.Maximazed;
                this.pnlDetail.Height = DETAIL_MAX * Shared.DisplayScaleRatio;
                this.pnlDetail.BringToFront();
                this.btnDetail.ImageIndex = Shared.ToolBarButton.Up;
                this.btnGrid.Enabled = false;
            }
            else
            {
                this.DetailState = PanelStates.Minimized;
                this.pnlDetail.Height = DETAIL_MIN * Shared.DisplayScaleRatio;
                this.pnlDetail.SendToBack();
                this.btnDetail.ImageIndex = Shared.ToolBarButton.Down;
                this.btnGrid.Enabled = true;
            }
        }

        /// <summary>
        /// Draws a frame only on the picture box that is currently pressed. The width and height
        /// are reduced by one because DrawRectangle covers one pixel beyond them, and this keeps
        /// the right and bottom edges inside the client area.
        /// </summary>
        private void buttonRow_Paint(object sender, PaintEventArgs e)
        {
            if (sender.Equals(this.buttonRowClicked))
            {
                Rectangle rec = ((PictureBox)sender).ClientRectangle;
                rec.Height = rec.Height - 1;
                rec.Width = rec.Width - 1;

                Pen rosso = new Pen(Color.Black);
                e.Graphics.DrawRectangle(rosso, rec);
            }
        }

        private void buttonRow_MouseUp(object sender, MouseEventArgs e)
        {
            // MouseDown records the pressed box and MouseUp clears it. Each one invalidates the
            // box so that Paint adds or removes the frame.
            this.buttonRowClicked = null;
            ((PictureBox)sender).Invalidate();
        }

        private void buttonRow_MouseDown(object sender, MouseEventArgs e)
        {
            this.buttonRowClicked = (PictureBox)sender;
            ((PictureBox)sender).Invalidate();
        }

        private void txtCodArt_KeyDown(object sender, KeyEventArgs e)
        {
            // Acts only when the keyboard checkbox is disabled, or when it is checked and
            // barcodeAutoRowSave is set.
            if (!this.chkTastiera.Enabled || (this.chkTastiera.Checked && this.barcodeAutoRowSave))
            {
                // On Enter the quantity keyboard is suppressed, the article is validated and saved
                // only if a code resulted, and a new row is started.
                if (((e.KeyData == Keys.Enter) || (e.KeyData == (Keys.Return | Keys.NumPad0))))
                {
                    this.showQtaKeyboard = false;
                    ValidateRig(this.txtCodArt);
                    if (!String.IsNullOrEmpty(this.doc.ClsRiga.CodArt))
                        this.SaveRow();
                    this.doc.NewRow();
                    // Focus returns to the article box through BeginInvoke, so the change happens
                    // after the current key event has finished.
                    this.BeginInvoke(new ChangeFocusDelegate(this.changeFocus), this.txtCodArt);
                }
                else
                    this.showQtaKeyboard = true;
            }
        }

        /// <summary>
        /// Unlike the article box, Enter here saves the row without checking whether an article
        /// code is present.
        /// </summary>
        private void txtQta_KeyDown(object sender, KeyEventArgs e)
        {
            if (((e.KeyData == Keys.Enter) || (e.KeyData == (Keys.Return | Keys.NumPad0))))
            {
                ValidateRig(this.txtQta);
                this.SaveRow();
                this.doc.NewRow();
                this.BeginInvoke(new ChangeFocusDelegate(this.changeFocus), this.txtCodArt);
            }
        }

        private void txtQta_Click(object sender, System.EventArgs e)
        {
            // visualizzazione form lotto se:
            // ges lotti articolo = Si e modo di gestione = Libera
            // Gestione lotti articolo = Si, esiste almeno 1 lotto articolo e modo di gestione = Fissa
            // modo di gestione = Multipla
            if (doc.OPT_GestioneLotti == Documenti.OPZ_LOTTI.Manuale && doc.ClsRiga.ClsArticoli.GesLotti
                                || (doc.OPT_GestioneLotti == 2 && doc.ClsRiga.ClsLotti.ExistRowLotti)
                                || doc.OPT_GestioneLotti == Documenti.OPZ_LOTTI.Automatica)
            {
                ShowFormLotti();
            }
        }

        private void txtQtaMag_Click(object sender, System.EventArgs e)
        {
            // Uses the same three-way condition as txtQta_Click.
            if (doc.OPT_GestioneLotti == Documenti.OPZ_LOTTI.Manuale && doc.ClsRiga.ClsArticoli.GesLotti
                                || (doc.OPT_GestioneLotti == 2 && doc.ClsRiga.ClsLotti.ExistRowLotti)
                                || doc.OPT_GestioneLotti == Documenti.OPZ_LOTTI.Automatica)
            {
                ShowFormLotti();
            }
        }

        /// <summary>
        /// Edits the current row's note. The form is popped from the stack on both OK and cancel.
        /// </summary>
        private void buttonNota_Click(object sender, EventArgs e)
        {
            frmZoomNote frm = (frmZoomNote)Shared.fs.PushForm(typeof(frmZoomNote), riga.Note, TbNote.TipoNota.Riga, "", 0);
            if (frm.ShowDialog() == DialogResult.OK)
            {
                riga.Note = frm.GetValue();
                Shared.fs.Pop();
            }
            else
            {
                Shared.fs.Pop();
            }
        }

        private void buttonStorico_Click(object sender, System.EventArgs e)
        {
            // Opens the history for the current customer, destination and row article, limited by
            // the document's type, year and series.
            DocStor.Zoom(doc.AnaTipo, doc.AnaCod, doc.CodDest, doc.ClsRiga.CodArt, doc.Tipo, doc.Anno, doc.Serie);
        }

        private void btnZoomRiord_Click(object sender, System.EventArgs e)
        {
            // The reorder data is refreshed under the wait cursor before the lookup runs.
            WaitCursor.Show(true);
            ArticoliRiord.Aggiorna(data);
            WaitCursor.Show(false);

            DataRow[] rowart;
            rowart = ArticoliRiord.Zoom(this.doc.AnaTipo, this.doc.AnaCod, (OptionGlobal.OpzRiordTipo)this.doc.OPT_TipoRiordine);
            // Reorder picks are added as ordinary article rows.
            if (rowart != null) AddRowsFromZoomArt(rowart);
        }

        private void cmdSaldaDoc_Click(object sender, System.EventArgs e)
        {
            // Sets the paid amount to the full amount still due on the document, then recalculates
            // the totals.
            doc.ImpPag = doc.TotDocDaPag;
            doc.RicalcolaTotali();
        }

        private void cmdSaldaSospesi_Click(object sender, System.EventArgs e)
        {
            // Sets the suspended-payment amount to the total of suspended delivery notes, then
            // recalculates the totals.
            doc.ImpPagSosp = doc.TotDdtSosp;
            doc.RicalcolaTotali();
        }
    }
}
