/*
 * Handles the document form's closing and the F5 lookups on its header and row fields, and keeps a
 * few fields in step with the current document `doc` and row `riga`. On closing, a dirty document
 * needs confirmation; then ClosingForm may store the keyboard preference and may open the customer
 * lookup. F5 on a known control opens its lookup. A result that is not empty or zero goes into the
 * control and then through ValidateTes or ValidateRig, and focus returns to that control. The
 * payment discount and delivery date handlers write straight to `doc` or `riga` and refresh totals
 * or labels.
 */
using System;
using System.Data;
using System.Windows.Forms;
using LorleTec.Core.Data;
using Conversions = LorleTec.Core.Conversions;
using LorleTec.Core.Config;
using BriraRa.controls;

namespace BriraRa
{
    public partial class frmDoc : FormStack
    {
        private delegate void ChangeFocusDelegate(Control ctl);

        private enum ZoomTypes
        {
            Articoli,
            Frequenti,
            Riassortimenti
        }

        private enum PanelStates
        {
            Maximazed,
            Minimized
        }

        private enum ButtonRowIdx
        {
            RowNew,
            RowSave,
            RowDel
        }

        /// <summary>
        /// The values are set by hand and have gaps (DocSave = 0, DocCanc = 3, DocDel = 5), so any
        /// new member needs its own explicit number.
        /// </summary>
        private enum ButtonIdx
        {
            DocSave = 0,
            DocCanc = 3,
            DocDel = 5,
            Grid = 7,
            Detail = 8,
            Shrink = 9,
            ZoomPlus = 10,
            ZoomMin = 11,
            Setting = 12
        }
        /// <summary>
        /// Mono validates every field when the form closes, where the device validates none: the
        /// article code would then start a new row and open the lots again.
        /// </summary>
        public override bool ValidateChildren()
        {
            return true;
        }

        private void frmDoc_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (doc.IsDirty)
            {
                // The default button is Button2, which is "No", so pressing Enter on the prompt
                // keeps the form open.
                if (MessageBox.Show("Uscire dal documento senza salvare?", "Business Mobile", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    // Cancelling stops the close and returns before ClosingForm, so neither the
                    // keyboard preference nor the customer lookup runs.
                    e.Cancel = true;
                    return;
                }
            }

            // This is reached for a clean document, or for a dirty one once the user confirms.
            ClosingForm();
        }

        private void ClosingForm()
        {
            // The checkbox state is stored only when the keyboard option is Enable or
            // OnlyAlphaNumeric; with any other value the saved preference is left as it was.
            if (OptionGlobal.ReadTastiera() == OptionGlobal.OpzTastiera.Enable
                || OptionGlobal.ReadTastiera() == OptionGlobal.OpzTastiera.OnlyAlphaNumeric)
            {
                Shared.Options.WriteValue(new OptionValue("BriraRa", "CodArtTast", chkTastiera.Checked), "Preference");
            }

            // When the "CC" automatic flow is on, closing opens the customer lookup again; its
            // result is not used here.
            if (OptionGlobal.IsAutoFlowOn("CC"))
                Anag.Zoom(Anag.TipoAna.Cliente);
        }

        private void txtControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Only F5 is handled; any other key passes through with no effect.
            if (e.KeyCode == System.Windows.Forms.Keys.F5)
            {
                // These defaults exist only to satisfy the out parameters; the customer and
                // assignee branches overwrite them.
                string tipo = String.Empty;
                int codice = 0;

                if (sender == txtAnaCod)
                {
                    // On a confirmed choice, the type is stored on the document before the code
                    // text is set, and this branch makes no ValidateTes call.
                    if (Anag.Zoom(Anag.TipoAna.Cliente, out tipo, out codice))
                    {
                        doc.AnaTipo = tipo;
                        txtAnaCod.Text = codice.ToString();
                    }
                }
                else if (sender == txtCodDest)
                {
                    // The destination list is limited to the customer type and code already on the
                    // document.
                    string codDest = AnagDest.Zoom(doc.AnaTipo, doc.AnaCod);
                    // An empty string means nothing was picked, so the field and the document stay
                    // unchanged; the header branches below follow the same pattern.
                    if (codDest != string.Empty)
                    {
                        txtCodDest.Text = codDest;
                        ValidateTes(txtCodDest);
                    }
                }
                else if (sender == txtCodList)
                {
                    string codList = TbListino.Zoom();
                    if (codList != string.Empty)
                    {
                        txtCodList.Text = codList;
                        ValidateTes(txtCodList);
                    }
                }
                else if (sender == txtCodBudget)
                {
                    // Budgets are offered for the agent code currently on the document.
                    string codBudget = Budget.Zoom(doc.CodAge);
                    if (codBudget != string.Empty)
                    {
                        txtCodBudget.Text = codBudget;
                        ValidateTes(txtCodBudget);
                    }
                }
                else if (sender == txtCodAge)
                {
                    string codAge = Zoom.TbAgenti();
                    if (codAge != string.Empty)
                    {
                        txtCodAge.Text = codAge;
                        ValidateTes(txtCodAge);
                    }
                }
                else if (sender == txtCodPag)
                {
                    string codPag = TbPaga.Zoom();
                    if (codPag != string.Empty)
                    {
                        txtCodPag.Text = codPag;
                        ValidateTes(txtCodPag);
                    }
                }
                else if (sender == txtCodCauTra)
                {
                    string codCauTra = TbCauTra.Zoom();
                    if (codCauTra != string.Empty)
                    {
                        txtCodCauTra.Text = codCauTra;
                        ValidateTes(txtCodCauTra);
                    }
                }
                else if (sender == txtCodVett)
                {
                    string codVett = TbVett.Zoom();
                    if (codVett != string.Empty)
                    {
                        txtCodVett.Text = codVett;
                        ValidateTes(txtCodVett);
                    }
                }
                else if (sender == txtCodPorto)
                {
                    string codPorto = TbPorto.Zoom();
                    if (codPorto != string.Empty)
                    {
                        txtCodPorto.Text = codPorto;
                        ValidateTes(txtCodPorto);
                    }
                }
                else if (sender == txtPrz)
                {
                    bool flgNoSco = false;
                    // The price lookup is keyed on the customer and the current row's article;
                    // flgNoSco reports whether the chosen price excludes discounts.
                    decimal prz = Listini.Zoom(doc.AnaTipo, doc.AnaCod, riga.CodArt, out flgNoSco);
                    // A zero price counts as "nothing picked", so a price of 0 can never be set
                    // through this lookup.
                    if (prz != 0)
                    {
                        riga.Prz = prz;
                        // When the price excludes discounts, all five discount boxes are set to
                        // "0" and each is validated, so the row's discounts are cleared along with
                        // the new price.
                        if (flgNoSco)
                        {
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
                        }
                    }
                }
                else if (sender == txtRigSco1 || sender == txtRigSco2 || sender == txtRigSco3)
                {
                    // F5 on any of the first three discount boxes opens the same lookup; a chosen
                    // row sets Sco1–Sco3 directly on `riga`, leaving Sco4 and Sco5 as they were.
                    DataRow dr = Sconti.Zoom(doc.AnaTipo, doc.AnaCod, riga.CodArt);
                    if (dr != null)
                    {
                        riga.Sco1 = Conversions.ToDecimal(dr, "Sco1");
                        riga.Sco2 = Conversions.ToDecimal(dr, "Sco2");
                        riga.Sco3 = Conversions.ToDecimal(dr, "Sco3");
                    }
                }
                else if (sender == txtCodCau)
                {
                    string codCau = TbCauMag.Zoom();
                    if (codCau != string.Empty)
                    {
                        txtCodCau.Text = codCau;
                        ValidateTes(txtCodCau);
                    }
                }
                else if (sender == txtCodMag)
                {
                    // Warehouse codes are integers, and 0 stands for no selection.
                    int codMag = Zoom.TbMag();
                    if (codMag != 0)
                    {
                        txtCodMag.Text = codMag.ToString();
                        ValidateTes(txtCodMag);
                    }
                }
                else if (sender == txtCodCauContr)
                {
                    // The counterpart cause uses the same cause lookup as txtCodCau; only the
                    // target field differs.
                    string codCauContr = TbCauMag.Zoom();
                    if (codCauContr != string.Empty)
                    {
                        txtCodCauContr.Text = codCauContr;
                        ValidateTes(txtCodCauContr);
                    }
                }
                else if (sender == txtCodMagContr)
                {
                    int codMagContr = Zoom.TbMag();
                    if (codMagContr != 0)
                    {
                        txtCodMagContr.Text = codMagContr.ToString();
                        ValidateTes(txtCodMagContr);
                    }
                }
                else if (sender == txtAnaCodCes)
                {
                    // Assignees are looked up for the current row's article, and the shared
                    // `codice` variable receives the chosen code.
                    if (Anag.ZoomCessionariArticolo(riga.CodArt, out codice))
                    {
                        txtAnaCodCes.Text = codice.ToString();
                        ValidateRig(txtAnaCodCes);
                    }
                }
                else if (sender == lnkCodDocPro)
                {
                    string descrDocPro;
                    // The lookup is filtered by document type and the agent's class code; on
                    // success the trimmed code goes on the document and the description is shown
                    // on the link.
                    string codDocPro = TbDocPro.Zoom(doc.Tipo, Shared.Agenti.CodClsDocPro, out descrDocPro);

                    // IsNullOrEmpty also treats a null result as no selection.
                    if ((!string.IsNullOrEmpty(codDocPro)))
                    {     
                        doc.CodDocPro = codDocPro.Trim();
                        lnkCodDocPro.Text = descrDocPro;                   
                    }
                }

                ((Control)sender).Focus();
            }
        }

        private void txtScoPag_TextChanged(object sender, EventArgs e)
        {
            // The null check lets the handler run harmlessly while no document is loaded yet.
            if (doc != null)
            {
                // Each change of text updates the payment discount and recalculates the totals at
                // once, so partly typed values are recalculated too.
                doc.ScoPag = Conversions.ToDecimal(txtScoPag.Text);
                doc.RicalcolaTotali();
            }
        }

        private void dtpDataCons_ValueChanged(object sender, EventArgs e)
        {
            // The picked date is copied to the current row before the label refresh, which reads
            // `riga`.
            riga.DataCons = dtpDataCons.Value;

            this.RefreshLabelCodGConsRig();
        }

        private void RefreshLabelCodGConsRig()
        {
            // An empty or null group code shows as "(F.G.)"; for example, a code "A1" shows as
            // "(A1)".
            labelCodGCons.Text = string.Format("({0})", string.IsNullOrEmpty(riga.CodGCons) ? "F.G." : riga.CodGCons);
        }

        private void RefreshLabelCodGConsTes()
        {
            // The header label changes only when group codes are managed (GesCodGCons); otherwise
            // it keeps its current text.
            if (Documenti.GesCodGCons)
            {
                string text = string.Format("Dat. Co. ({0})", string.IsNullOrEmpty(doc.CodGCons) ? "F.G." : doc.CodGCons);

                labelTesDataCons.Text = (text);
            }
        }
    }
}
