using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BriraRa;
using LorleTec.Core.Config;
using Xunit;

namespace BusinessMobile.Tests
{
    /// <summary>
    /// The document editor as the menu opens it (frmDoc over Documenti) on a device brought down
    /// from the sync stand-in, agent A1. Customer 2 buys on price list 2 with 10% off ART002.
    /// </summary>
    public sealed class DocumentTests : IDisposable
    {
        readonly Device device = new Device();
        readonly List<string> dialogs = new List<string>();
        volatile bool running = true;
        readonly Documenti.KeyDoc key = new Documenti.KeyDoc { Az = 1, Tipo = "OV", Anno = (short)DateTime.Now.Year, Serie = "A", Nr = 1 };

        public DocumentTests()
        {
            Shared.CommandOptions.args = new[] { "-nosplash", "-uitest" };
            Shared.fs = new FormsStack();
            OneData data = OneData.Data;
            data.ExecuteNonQuery("INSERT INTO Provv (Az, CodAge, CodArt, AnaTipo, AnaCod, CodClsAna, CodClsArt, CodPromo, DaData, AData, Guid, Perc, Valore) " +
                "VALUES (1, 'A1', 'ART002', 'C', 2, '', '', '', '2000-01-01 00:00:00', '2200-12-31 00:00:00', 'c0000000-0000-0000-0000-000000000001', 5, 0)");
            data.ExecuteNonQuery("UPDATE Articoli SET GesLotti = 1 WHERE Cod = 'ART003'");
            data.ExecuteNonQuery("INSERT INTO ArticoliLotti (Az, CodArt, Cod, Guid) VALUES (1, 'ART003', 'L001', 'c0000000-0000-0000-0000-000000000002'), (1, 'ART003', 'L002', 'c0000000-0000-0000-0000-000000000003')");
            data.ExecuteNonQuery("INSERT INTO TbStrBar (Az, Cod, Guid, Tipo, Sep, Defin) VALUES (1, 1, 'c0000000-0000-0000-0000-000000000004', 1, ';', 'B;Q'), (1, 2, 'c0000000-0000-0000-0000-000000000005', 1, ';', 'A;L;Q')");
            Shared.Options.WriteValue(new OptionValue(OptionGlobal.CATEGORY, "Gestione Lotti", 1), OptionGlobal.CHIAVE_GLOBALE);
            Shared.Options.WriteValue(new OptionValue(OptionGlobal.CATEGORY, "Blocco OTP", "B"), OptionGlobal.CHIAVE_GLOBALE);
            Documenti.OptionsInitialized = false;
            RigaDoc.OptionsInitialized = false;
            Global.Initialize();

            // answers every dialog as the agent would: yes or OK, and no one-time code
            Thread closer = new Thread(() =>
            {
                while (running)
                {
                    try
                    {
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !(f is frmDoc)).ToArray())
                            f.BeginInvoke((Action)(() =>
                            {
                                Control[] all = All(f).ToArray();
                                FieldInfo message = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                                lock (dialogs) dialogs.Add(f.GetType().Name + ": " + (message != null ? message.GetValue(f) : string.Join(" | ", all.Select(c => c.Text).Where(t => t != ""))));
                                Button button = (f is frmPassword ? new[] { "Annulla" } : new[] { "Yes", "OK" }).Select(t => all.OfType<Button>().FirstOrDefault(b => b.Text == t)).FirstOrDefault(b => b != null);
                                if (button != null) button.PerformClick(); else if (f.Modal) f.DialogResult = DialogResult.OK; else f.Close();
                            }));
                    }
                    catch (InvalidOperationException) { }
                    Thread.Sleep(200);
                }
            });
            closer.IsBackground = true;
            closer.Start();
        }

        public void Dispose()
        {
            running = false;
            device.Dispose();
        }

        static IEnumerable<Control> All(Control c)
        {
            foreach (Control x in c.Controls)
            {
                yield return x;
                foreach (Control y in All(x)) yield return y;
            }
        }

        static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        static void Call(object o, string name, params object[] args)
        {
            o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
        }

        /// <summary>
        /// Types into a field of the form and leaves it, as the agent does.
        /// </summary>
        static void Type(frmDoc f, string field, string text, string validate)
        {
            Control c = (Control)Field(f, field);
            c.Text = text;
            Call(f, validate, c);
        }

        static void Row(frmDoc f, string codArt, string qta)
        {
            Type(f, "txtCodArt", codArt, "ValidateRig");
            Type(f, "txtQta", qta, "ValidateRig");
            Call(f, "ToolbarManagerRighe", 1);
        }

        /// <summary>
        /// Nuovo doc for customer 2, as frmMain opens it with no customer chosen.
        /// </summary>
        frmDoc NewDoc()
        {
            frmDoc f = (frmDoc)Shared.fs.Push(typeof(frmDoc), key, "", 0, true);
            // the agent's choice to scan article codes (a scanner ends with Enter)
            ((CheckBox)Field(f, "chkTastiera")).Checked = true;
            Type(f, "txtAnaCod", "2", "ValidateTes");
            return f;
        }

        static Documenti Doc(frmDoc f)
        {
            return (Documenti)Field(f, "doc");
        }

        List<string> Dialogs(string form)
        {
            lock (dialogs) return dialogs.Where(d => d.StartsWith(form + ":")).ToList();
        }

        [Fact]
        public void ANewDocumentGetsPricesDiscountsAndTotalsAndIsSavedAndReadBack()
        {
            frmDoc f = NewDoc();
            Documenti doc = Doc(f);
            Assert.Equal("2", doc.CodList);
            Row(f, "ART002", "10");
            Row(f, "ART001", "6");
            // a row with no article is refused
            Call(f, "ToolbarManagerRighe", 1);
            Assert.Contains(Dialogs("MessageBoxForm"), d => d.Contains("Articolo '' inesistente"));

            doc.RowMoveFirst();
            Assert.Equal(new object[] { 0.79m, 10m, 7.11m, 5m }, new object[] { doc.ClsRiga.Prz, doc.ClsRiga.Sco1, doc.ClsRiga.Imp, doc.ClsRiga.Prov1 });
            doc.RicalcolaTotali();
            Assert.Equal(new[] { 9.39m, 0.78m, 10.17m }, new[] { doc.TotImp, doc.TotIva, doc.TotDoc });

            Call(f, "ToolbarManager", 0);
            Assert.Equal(1, OneData.Data.ExecuteScalarInt("SELECT Nr FROM TbNume WHERE Cod = 'OV' AND Serie = 'A'"));

            // Apri doc after a new start
            Shared.fs = new FormsStack();
            frmDoc reopened = (frmDoc)Shared.fs.Push(typeof(frmDoc), key, "", 0, false);
            Documenti read = Doc(reopened);
            read.RicalcolaTotali();
            Assert.Equal(new object[] { 2, "B30", 10.17m }, new object[] { read.AnaCod, read.CodPag, read.TotDoc });
            read.RowMoveFirst();
            Assert.Equal(new object[] { "ART002", 10m, 7.11m }, new object[] { read.ClsRiga.CodArt, read.ClsRiga.Qta, read.ClsRiga.Imp });

            // an article ticked in the search (its row starts with Sel) shows its code in the grid
            Call(reopened, "AddRowsFromZoomArt", (object)OneData.Data.Execute("SELECT 'SI' AS Sel, Cod, 1 AS Qta FROM Articoli WHERE Cod = 'ART004'").Select());
            Assert.Equal("ART004", ((DataGrid)Field(reopened, "dataGridEx"))[2, 0]);

            // Elimina with an unsaved row and new totals takes back only what was saved
            Row(reopened, "ART001", "6");
            read.RicalcolaTotali();
            read.DeleteDoc();
            Assert.Equal(0, OneData.Data.ExecuteScalarInt("SELECT count(*) FROM DocTes"));
            Assert.Equal(0m, OneData.Data.ExecuteScalarDecimal("SELECT coalesce(sum(TotEsp), 0) FROM ProgrAnagTmp"));
            Assert.Empty(Dialogs("frmError"));
        }

        [Fact]
        public void AUnitOfMeasureFormulaGivesTheStockQuantityThatIsPriced()
        {
            frmDoc f = NewDoc();
            Type(f, "txtCodArt", "ART001", "ValidateRig");
            ComboBox um = (ComboBox)Field(f, "cmbCodUm");
            um.SelectedItem = "CF";
            Call(f, "ValidateRig", um);
            Type(f, "txtQta", "2", "ValidateRig");
            RigaDoc riga = Doc(f).ClsRiga;
            Assert.Equal(new object[] { "CF", 2m, 12m, 4.56m }, new object[] { riga.CodUm, riga.Qta, riga.QtaMag, riga.Imp });
        }

        [Fact]
        public void ABarcodeLineResolvesToItsArticleAndQuantity()
        {
            frmDoc f = NewDoc();
            Control code = (Control)Field(f, "txtCodArt");
            code.Text = "8001234567890;6";
            Call(f, "txtCodArt_KeyDown", code, new KeyEventArgs(Keys.Enter));
            Documenti doc = Doc(f);
            doc.RowMoveFirst();
            Assert.Equal(new object[] { "ART001", 6m, 2.28m }, new object[] { doc.ClsRiga.CodArt, doc.ClsRiga.Qta, doc.ClsRiga.Imp });
            // a GS1-128 code that begins with a shipping container code (AI 00)
            LorleTec.Core.Utils.CodeDefinitions gs1 = new LorleTec.Core.Utils.CodeDefinitions();
            Assert.True(gs1.ParseBarcode("00380123456789012345" + "10L001", "C", 0, "OV", false));
            Assert.Equal("L001", gs1.Lotto);
        }

        [Fact]
        public void TheLotsCoverTheRowQuantity()
        {
            frmDoc f = NewDoc();
            Control code = (Control)Field(f, "txtCodArt");
            code.Text = "ART003;L001;3";
            Call(f, "txtCodArt_KeyDown", code, new KeyEventArgs(Keys.Enter));
            Documenti doc = Doc(f);
            doc.RowMoveFirst();
            Assert.Equal(3m, doc.ClsRiga.Qta);

            // a second lot in frmLotti, confirmed
            frmLotti lotti = (frmLotti)Shared.fs.PushForm(typeof(frmLotti), doc, "", 0m, 0m);
            ((Control)Field(lotti, "txtLotto")).Text = "L002";
            ((Control)Field(lotti, "txtQta")).Text = "1";
            ((Control)Field(lotti, "txtQtaMag")).Text = "1";
            Call(lotti, "ToolbarManager", 4);
            Call(lotti, "ToolbarManager", 0);
            Shared.fs.Pop();
            Assert.Equal(4m, doc.ClsRiga.Qta);

            Call(f, "ToolbarManager", 0);
            Assert.Equal(4m, OneData.Data.ExecuteScalarDecimal("SELECT Qta FROM DocRig WHERE CodArt = 'ART003'"));
            Assert.Equal("L001=3,L002=1", OneData.Data.ExecuteScalarString("SELECT group_concat(CodLotto || '=' || Qta) FROM (SELECT CodLotto, Qta FROM DocRigDet ORDER BY SubRiga)"));

            // deleting the saved row and saving again deletes its stored lots
            doc.RowMoveFirst();
            doc.DeleteRow();
            Row(f, "ART001", "6");
            Call(f, "ToolbarManager", 0);
            Assert.Equal("ART001", OneData.Data.ExecuteScalarString("SELECT group_concat(CodArt) FROM DocRig"));
            Assert.Equal(0, OneData.Data.ExecuteScalarInt("SELECT count(*) FROM DocRigDet"));
            // saving and closing leave the lots alone
            Assert.Empty(Dialogs("frmLotti"));
            Assert.Empty(Dialogs("frmError"));
        }

        [Fact]
        public void ABlockedCustomerNeedsTheOneTimeCode()
        {
            OneData.Data.ExecuteNonQuery("UPDATE Anag SET StaRec = 2 WHERE Cod = 4");
            frmDoc f = (frmDoc)Shared.fs.Push(typeof(frmDoc), key, "", 0, true);
            int forms = Shared.fs.Count;
            Type(f, "txtAnaCod", "4", "ValidateTes");
            Assert.Single(Dialogs("frmPassword"));
            Assert.Equal(0, Doc(f).AnaCod);
            Assert.Equal(forms, Shared.fs.Count);
            // a code given twenty minutes ago is still within the half hour it is valid for
            Assert.True(LorleTec.Core.Utils.OTP.CheckPassword(LorleTec.Core.Utils.OTP.GeneratePassword(DateTime.Now.AddMinutes(-20))));
            // blocked after another customer: that customer and its payment terms stay
            Type(f, "txtAnaCod", "1", "ValidateTes");
            Type(f, "txtAnaCod", "4", "ValidateTes");
            Assert.Equal(new object[] { 1, "RD" }, new object[] { Doc(f).AnaCod, Doc(f).CodPag });
        }

        [Fact]
        public void ExportThenImportGivesBackTheDocument()
        {
            frmDoc f = NewDoc();
            Row(f, "ART002", "10");
            Call(f, "ToolbarManager", 0);
            string saved = OneData.Data.ExecuteScalarString("SELECT Guid || ' ' || Totale FROM DocTes");

            frmImpExp impExp = (frmImpExp)Shared.fs.PushForm(typeof(frmImpExp));
            Call(impExp, "cmdEsporta_Click", impExp, EventArgs.Empty);
            Assert.True(File.Exists(Path.Combine(device.Dir, "MobDoc.xml")));
            // as after INIT database
            OneData.Data.ExecuteNonQuery("DELETE FROM DocTes");
            OneData.Data.ExecuteNonQuery("DELETE FROM DocRig");
            Call(impExp, "cmdImporta_Click", impExp, EventArgs.Empty);
            Shared.fs.Pop();

            Assert.Equal(saved, OneData.Data.ExecuteScalarString("SELECT Guid || ' ' || Totale FROM DocTes"));
            Assert.Equal("ART002 10", OneData.Data.ExecuteScalarString("SELECT CodArt || ' ' || Qta FROM DocRig"));
            Assert.Empty(Dialogs("frmError"));
        }
    }
}
