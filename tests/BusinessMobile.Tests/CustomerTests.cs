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

namespace BusinessMobile.Tests
{
    /// <summary>
    /// Clienti, Giro visite, Frequenti, Storico and Azienda from BusMobile's menu, and the customer
    /// search, on a device brought down from the sync stand-in: customers 1 Bar Centrale,
    /// 2 Ristorante Da Gino and 4 Supermercato Sole belong to agent A1 (van 11); A2 has van 12,
    /// plate EF456GH.
    /// </summary>
    public class CustomerTests
    {
        internal static object F(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        internal static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
        }

        /// <summary>
        /// Answers the modal forms that open while it runs, from its own thread as a user would: a
        /// form of a handled type gets its handler, a message box or any other form is noted and
        /// closed.
        /// </summary>
        sealed class User : IDisposable
        {
            public readonly List<string> Messages = new List<string>();
            public readonly List<Type> Forms = new List<Type>();
            readonly Dictionary<Type, Action<Form>> handlers = new Dictionary<Type, Action<Form>>();
            readonly HashSet<Form> busy = new HashSet<Form>();
            volatile bool running = true;
            Exception error;

            public User On<T>(Action<T> handler) where T : Form
            {
                handlers[typeof(T)] = f => handler((T)f);
                return this;
            }

            public User()
            {
                new Thread(() =>
                {
                    while (running)
                    {
                        Form[] open = Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToArray();
                        // a form answered before counts again once it has been closed
                        busy.IntersectWith(open);
                        foreach (Form f in open)
                        {
                            if (!busy.Add(f)) continue;
                            Action<Form> handler;
                            if (handlers.TryGetValue(f.GetType(), out handler))
                                f.BeginInvoke((Action)(() =>
                                {
                                    Forms.Add(f.GetType());
                                    // a failing step closes the form, so that the test ends
                                    try { handler(f); } catch (Exception e) { error = e; f.DialogResult = DialogResult.Cancel; }
                                }));
                            else if (f.GetType().Name == "MessageBoxForm")
                                f.BeginInvoke((Action)(() => { Messages.Add((string)F(f, "msgbox_text")); f.Close(); }));
                            else
                                // any other form, e.g. frmError, is noted and cancelled
                                f.BeginInvoke((Action)(() => { Messages.Add(f.GetType().Name); f.DialogResult = DialogResult.Cancel; }));
                        }
                        Thread.Sleep(100);
                    }
                }) { IsBackground = true }.Start();
            }

            public void Dispose()
            {
                running = false;
                if (error != null) throw new Exception("dialog step failed", error);
            }
        }

        /// <summary>
        /// BusMobile's menu after its start, with no customer chosen yet.
        /// </summary>
        internal static frmMain Menu()
        {
            typeof(Global).GetField("anag", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Shared.CommandOptions.args = new[] { "-nosplash", "-uitest" };
            Shared.fs = new FormsStack();
            frmMain main = new frmMain();
            StartupTests.Startup(main);
            return main;
        }

        static void Press(frmMain main, string key)
        {
            Call(main, "ShowMenuItem", key);
        }

        /// <summary>
        /// A search typed in a lookup's filter box; the rows it finds.
        /// </summary>
        static DataTable Search(Form zoom, string text)
        {
            ((Control)F(zoom, "txtFiltro")).Text = text;
            Call(zoom, "ToolbarManager", 3);
            return (DataTable)((BriraRa.controls.DataGrid)F(zoom, "dataGridEx")).DataSource;
        }

        /// <summary>
        /// Clienti with a search that finds the customer, then OK on the first row.
        /// </summary>
        static Action<frmZoom> Choose(string name)
        {
            return zoom =>
            {
                Search(zoom, name);
                Call(zoom, "ToolbarManager", 0);
            };
        }

        [Fact]
        public void ClientiTakesTheChosenCustomerAndGivesTheWarningsTheOptionAsksFor()
        {
            using (new Device())
            {
                frmMain main = Menu();
                using (User user = new User().On(Choose("Bar")))
                    Press(main, "CLIENTI");
                Assert.Equal(1, Global.Anag.Cod);
                Assert.StartsWith("Bar Centrale snc\r\nPiazza Garibaldi 1", ((Control)F(main, "txtDescli")).Text);

                OneData.Data.ExecuteNonQuery("UPDATE Anag SET StaRec = 2 WHERE Cod = 4");
                using (User user = new User().On(Choose("Super")))
                {
                    Press(main, "CLIENTI");
                    Assert.Equal(new[] { "Cliente con blocco fisso in anagrafica" }, user.Messages);
                }
                // the warning informs: the customer stays chosen
                Assert.Equal(4, Global.Anag.Cod);

                // unpaid invoices and the credit line warn only when the option asks for them
                OneData.Data.ExecuteNonQuery("UPDATE Scaden SET Ins = 1 WHERE AnaCod = 1");
                OneData.Data.ExecuteNonQuery("UPDATE ProgrAnag SET FidoRes = -10 WHERE AnaCod = 2");
                Shared.Options.WriteValue(new OptionValue(OptionGlobal.CATEGORY, "Blocco cliente", "IF"), OptionGlobal.CHIAVE_GLOBALE);
                using (User user = new User().On(Choose("Bar")))
                {
                    Press(main, "CLIENTI");
                    Assert.Equal(new[] { "Cliente con insoluti" }, user.Messages);
                }
                using (User user = new User().On(Choose("Ris")))
                {
                    Press(main, "CLIENTI");
                    Assert.Equal(new[] { "Cliente fuori fido concesso" }, user.Messages);
                }
                main.Dispose();
            }
        }

        [Fact]
        public void TheCustomerSearchNarrowsTheRows()
        {
            using (new Device())
            {
                Menu().Dispose();
                int[] found = null;
                using (new User().On<frmZoom>(zoom =>
                {
                    found = new[] { Search(zoom, "").Rows.Count, Search(zoom, "Ris").Rows.Count, Search(zoom, "Zzz").Rows.Count };
                    // OK with nothing found counts as cancel
                    Call(zoom, "ToolbarManager", 0);
                }))
                {
                    string tipo;
                    int cod;
                    Assert.False(Anag.Zoom(Anag.TipoAna.Cliente, out tipo, out cod));
                }
                Assert.Equal(new[] { 3, 1, 0 }, found);
            }
        }

        [Fact]
        public void GiroVisiteAddsANewCustomerAndFindsItByName()
        {
            using (new Device())
            {
                OneData.Data.ExecuteNonQuery("UPDATE TbAgenti SET PrivGeAnagra = 1 WHERE Cod = 'A1'");
                frmMain main = Menu();
                using (new User().On<frmZoomAnag>(zoom =>
                {
                    // the route's Info menu offers the new customer
                    ((ContextMenu)F(zoom, "mnuInfo")).MenuItems.Cast<MenuItem>().Single(m => m.Text == "Nuovo cliente").PerformClick();
                    // a customer with no visit days shows with "Mostra tutti"
                    ((CheckBox)F(zoom, "chkTutto")).Checked = true;
                    Search(zoom, "Pizz");
                    Call(zoom, "ToolbarManager", 0);
                }).On<frmAnag>(f =>
                {
                    ((Control)F(f, "txtRagSoc")).Text = "Pizzeria Nuova";
                    ((Control)F(f, "txtCitta")).Text = "Lodi";
                    Call(f, "toolBar1_ButtonClick", f, new ToolBarButtonClickEventArgs((ToolBarButton)F(f, "btnOK")));
                }))
                    Press(main, "GIROVISITE");
                Assert.Equal(Anag.TipoAna.Mobile, Global.Anag.Tipo);
                Assert.Equal("Pizzeria Nuova", Global.Anag.RagSoc);
                Assert.Equal("Lodi", Global.Anag.Citta);
                Assert.Equal("A1", Global.Anag.CodAge);
                main.Dispose();
            }
        }

        [Fact]
        public void StoricoListsTheCustomersLinesOfTheYear()
        {
            using (new Device())
            {
                frmMain main = Menu();
                int year = DateTime.Now.Year;
                OneData.Data.ExecuteNonQuery(string.Format("INSERT INTO DocStor (Az, Tipo, Anno, Serie, Nr, Riga, Guid, AnaTipo, AnaCod, Data, CodArt, Qta) VALUES " +
                    "(1, 'BV', {0}, 'A', 7, 1, 'c8000000-0000-0000-0000-000000000011', 'C', 2, '{0}-01-10 00:00:00', 'ART001', 6), " +
                    "(1, 'BV', {0}, 'A', 7, 2, 'c8000000-0000-0000-0000-000000000012', 'C', 2, '{0}-01-10 00:00:00', 'ART003', 1), " +
                    "(1, 'BV', {0}, 'A', 8, 1, 'c8000000-0000-0000-0000-000000000014', 'C', 1, '{0}-02-10 00:00:00', 'ART002', 4)", year));
                Global.Anag.Leggi("C", 2);
                List<string> rows = new List<string>();
                using (new User().On<frmZoomDocStor>(f =>
                {
                    Call(f, "ToolbarManager", 2);
                    foreach (DataRow r in ((DataTable)((BriraRa.controls.DataGrid)F(f, "dataGridEx")).DataSource).Rows)
                        rows.Add(r["Nr"] + "/" + r["Riga"] + " " + r["CodArt"]);
                    Call(f, "ToolbarManager", 0);
                }))
                    Press(main, "STORICO");
                // the seed's invoice of last year for customer 2 is left out
                Assert.Equal(new[] { "7/1 ART001", "7/2 ART003" }, rows);
                main.Dispose();
            }
        }

        [Fact]
        public void FrequentiFollowsTheOptionAbilitaRiass()
        {
            using (new Device())
            {
                frmMain main = Menu();
                OneData.Data.ExecuteNonQuery("UPDATE Anag SET AnaCodGrp = 10 WHERE Cod = 2");
                OneData.Data.ExecuteNonQuery("INSERT INTO ArticoliRiass (Az, AnaCodGrp, AnaCod, CodDest, CodGMerc, CodSGMerc, CodArt, AnaCodCes, Guid, Tipo, Escl) VALUES " +
                    "(1, 10, 0, '', '', '', 'ART003', 0, 'c8000000-0000-0000-0000-000000000003', 1, 0), (1, 10, 2, '', '', '', 'ART004', 0, 'c8000000-0000-0000-0000-000000000004', 2, 0)");
                Global.Anag.Leggi("C", 2);
                List<string> rows = new List<string>();
                Action<Form> look = zoom =>
                {
                    foreach (DataRow r in Search(zoom, "").Rows) rows.Add((string)r["Cod"]);
                    Call(zoom, "ToolbarManager", 1);
                };

                using (User user = new User().On<frmZoomArtFreq>(f => look(f)).On<frmZoomRiass>(f => look(f)))
                {
                    Press(main, "FREQUENTI");
                    Shared.Options.WriteValue(new OptionValue(OptionGlobal.CATEGORY, "Abilita Riass.", 1), OptionGlobal.CHIAVE_GLOBALE);
                    Press(main, "FREQUENTI");
                    Assert.Equal(new[] { typeof(frmZoomArtFreq), typeof(frmZoomRiass) }, user.Forms);
                }
                // the customer's frequent item from the seed, then the assortment of its group and its own
                Assert.Equal(new[] { "ART002", "ART003", "ART004" }, rows);

                // the customer code cleared: the search runs over every customer's frequent items
                rows.Clear();
                Shared.Options.WriteValue(new OptionValue(OptionGlobal.CATEGORY, "Abilita Riass.", 0), OptionGlobal.CHIAVE_GLOBALE);
                using (new User().On<frmZoomArtFreq>(f => { ((Control)F(f, "txtAnaCod")).Text = ""; look(f); }))
                    Press(main, "FREQUENTI");
                Assert.Equal(new[] { "ART001", "ART002", "ART003" }, rows);
                main.Dispose();
            }
        }

        [Fact]
        public void AziendaSetsTheAgentItsWarehouseAndPlate()
        {
            using (new Device())
            {
                frmMain main = Menu();
                using (new User().On<frmSelAzienda>(f =>
                {
                    ((ComboBox)F(f, "cmbAgente")).SelectedValue = "A2";
                    f.Close();
                }))
                    Press(main, "SELAZ");
                Assert.Equal("A2", Shared.Agenti.Cod);
                Assert.Equal(12, Shared.Magaz.Cod);
                Assert.Equal("EF456GH", Shared.Targa);
                main.Dispose();
            }
        }
    }
}
