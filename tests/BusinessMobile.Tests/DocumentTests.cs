using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BriraRa;
using LorleTec.Core.Config;
using Xunit;
using Xunit.Abstractions;

namespace BusinessMobile.Tests
{
    public class DocumentTests
    {
        readonly ITestOutputHelper output;
        public DocumentTests(ITestOutputHelper output) { this.output = output; }

        static object F(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, Array.ConvertAll(args, a => a.GetType() == typeof(frmDoc) ? typeof(object) : a.GetType()), null).Invoke(o, args);
        }

        static IEnumerable<Control> All(Control c)
        {
            foreach (Control x in c.Controls)
            {
                yield return x;
                foreach (Control y in All(x)) yield return y;
            }
        }

        List<string> seen = new List<string>();
        volatile bool running = true;

        void Closer()
        {
            Thread t = new Thread(() =>
            {
                while (running)
                {
                    try
                    {
                        foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                        {
                            if (f is frmDoc || f is frmMain || !f.Visible) continue;
                            f.BeginInvoke((Action)(() =>
                            {
                                string text = f.GetType().Name + ": " + string.Join(" | ", All(f).Select(c => c.Text).Where(s => !string.IsNullOrEmpty(s))) + "\n   STACK " + string.Join("\n   ", Environment.StackTrace.Split('\n').Where(l => l.Contains("BriraRa")).Take(8));
                                lock (seen) seen.Add(text);
                                Button yes = All(f).OfType<Button>().FirstOrDefault(b => b.Text == "Yes" || b.Text == "&Yes" || b.Text == "OK" || b.Text == "Ok");
                                if (yes != null) yes.PerformClick(); else f.Close();
                            }));
                        }
                    }
                    catch (Exception) { }
                    Thread.Sleep(300);
                }
            });
            t.IsBackground = true;
            t.Start();
        }

        [Fact]
        public void Explore()
        {
            using (Device device = new Device())
            {
                Closer();
                try
                {
                    Shared.CommandOptions.args = new[] { "-nosplash", "-uitest" };
                    Shared.fs = new FormsStack();
                    Shared.Options.WriteValue(new OptionValue(OptionGlobal.CATEGORY, "Gestione Lotti", 1), OptionGlobal.CHIAVE_GLOBALE);
                    OneData.Data.ExecuteNonQuery("UPDATE Articoli SET GesLotti = 1 WHERE Cod = 'ART003'");
                    OneData.Data.ExecuteNonQuery("INSERT INTO ArticoliLotti (Az, CodArt, Cod, Guid, Des) VALUES (1, 'ART003', 'L001', 'a1b2c3d4-0000-0000-0000-000000000001', 'Lotto 1')");
                    OneData.Data.ExecuteNonQuery("INSERT INTO ArticoliLotti (Az, CodArt, Cod, Guid, Des) VALUES (1, 'ART003', 'L002', 'a1b2c3d4-0000-0000-0000-000000000002', 'Lotto 2')");
                    OneData.Data.ExecuteNonQuery("INSERT INTO TbStrBar (Az, Cod, Guid, Tipo, Sep, Defin) VALUES (1, 1, 'a1b2c3d4-0000-0000-0000-000000000003', 1, ';', 'B;Q')");
                    OneData.Data.ExecuteNonQuery("INSERT INTO TbStrBar (Az, Cod, Guid, Tipo, Sep, Defin) VALUES (1, 2, 'a1b2c3d4-0000-0000-0000-000000000004', 1, ';', 'A;L;Q')");
                    OneData.Data.ExecuteNonQuery("CREATE TABLE ProgrArt (Az smallint, CodArt varchar(20), CostUlt decimal, CostMed decimal, OAPDataCons datetime)");
                    OneData.Data.ExecuteNonQuery("CREATE TABLE ProgrAnag (Az smallint, AnaTipo varchar(1), AnaCod int, CodDest varchar(10), TotBVDaFat decimal, TotBVImpPag decimal, ResMeseRif int, ResTotFatPrec decimal, ResTotBVDaFatPrec decimal, ResUti decimal, FidoRes decimal, FidoCon decimal)");
                    OneData.Data.ExecuteNonQuery("UPDATE Listini SET AQta = 999999");
                    OneData.Data.ExecuteNonQuery("UPDATE Sconti SET AQta = 999999 WHERE AQta = 0");
                    typeof(Documenti).GetField("OptionsInitialized").SetValue(null, false);
                    Global.Initialize();
                    Documenti.KeyDoc key = new Documenti.KeyDoc { Az = 1, Tipo = "OV", Anno = (short)DateTime.Now.Year, Serie = "A", Nr = 1 };
                    frmDoc f = (frmDoc)Shared.fs.Push(typeof(frmDoc), key, Global.Anag.Tipo, Global.Anag.Cod, true);
                    Control txtAnaCod = (Control)F(f, "txtAnaCod");
                    txtAnaCod.Text = "2";
                    Call(f, "ValidateTes", txtAnaCod);
                    Documenti doc = (Documenti)F(f, "doc");
                    output.WriteLine("riga null? " + (F(f, "riga") == null));
                    output.WriteLine("rows " + doc.DtRighe.Rows.Count + " inaddnew " + doc.InAddNew + " pos " + doc.RowPosition);
                    output.WriteLine("anag " + doc.ClsAnag.RagSoc + " list " + doc.CodList + " pag " + doc.CodPag);

                    Control txtCodArt = (Control)F(f, "txtCodArt"), txtQta = (Control)F(f, "txtQta");
                    txtCodArt.Text = "ART002";
                    Call(f, "ValidateRig", txtCodArt);
                    txtQta.Text = "10";
                    Call(f, "ValidateRig", txtQta);
                    RigaDoc r = doc.ClsRiga;
                    output.WriteLine("row: " + r.CodArt + " " + r.DesArt + " um " + r.CodUm + " qta " + r.Qta + " prz " + r.Prz + " sco " + r.Sco1 + " imp " + r.Imp + " iva " + r.CodIva + " prov " + r.Prov1);
                    Call(f, "ToolbarManagerRighe", 1);
                    output.WriteLine("after save rows " + doc.DtRighe.Rows.Count + " inaddnew " + doc.InAddNew);

                    txtCodArt.Text = "8001234567890;6";
                    Call(f, "ValidateRig", txtCodArt);
                    output.WriteLine("codes " + LorleTec.Core.Utils.Barcode.Codes.Definitions.Count + " art " + LorleTec.Core.Utils.Barcode.Codes.CodArt + " bc " + LorleTec.Core.Utils.Barcode.Codes.Barcode + " q " + LorleTec.Core.Utils.Barcode.Codes.Qta);
                    r = doc.ClsRiga;
                    output.WriteLine("bar row: " + r.CodArt + " " + r.DesArt + " um " + r.CodUm + " qta " + r.Qta + " qtamag " + r.QtaMag + " prz " + r.Prz + " imp " + r.Imp);
                    Call(f, "ToolbarManagerRighe", 1);

                    txtCodArt.Text = "ART003;L001;3";
                    Call(f, "ValidateRig", txtCodArt);
                    r = doc.ClsRiga;
                    output.WriteLine("lot row: " + r.CodArt + " qta " + r.Qta + " qtamag " + r.QtaMag + " lots " + r.ClsLotti.TotQtaLottiRiga + " prz " + r.Prz);
                    Call(f, "ToolbarManagerRighe", 1);
                    output.WriteLine("rows " + doc.DtRighe.Rows.Count + " lots " + doc.DtLotti.Rows.Count);

                    doc.RicalcolaTotali();
                    output.WriteLine("tot imp " + doc.TotImp + " iva " + doc.TotIva + " doc " + doc.TotDoc);
                    output.WriteLine("before save pos " + doc.RowPosition + "/" + doc.RowCount + " codart '" + txtCodArt.Text + "' riga " + doc.ClsRiga.CodArt + " focused " + f.ActiveControl?.Name);
                    Call(f, "ToolbarManager", 0);
                    output.WriteLine("saved: " + OneData.Data.ExecuteScalarInt("select count(*) from DocRig") + " rig, " + OneData.Data.ExecuteScalarInt("select count(*) from DocRigDet") + " det, nume " + OneData.Data.ExecuteScalarInt("select Nr from TbNume where Cod='OV' and Serie='A'"));
                    f.Dispose();
                }
                finally
                {
                    running = false;
                    lock (seen) foreach (string s in seen) output.WriteLine("DIALOG " + s);
                }
            }
        }
    }
}
