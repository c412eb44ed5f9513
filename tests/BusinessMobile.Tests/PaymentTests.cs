/*
 * Checks payments and deposits on a freshly built device whose customer 2 owes two instalments of
 * 610, for 1220 in all. Each test opens a Device, whose Dispose empties Shared's caches. Pay and
 * Item go through the same open-items table that the forms use, so each saved payment is read back
 * as the screens would see it. Print switches the report engine to the thermal layout and captures
 * what the external print process writes, while a background thread stops that process once the
 * slip is complete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BriraRa;
using LorleTec.Core;
using LorleTec.Core.Config;
using Xunit;

namespace BusinessMobile.Tests
{
    /// <summary>
    /// Pagamenti and Versamenti on the seeded device: customer 2 (Ristorante Da Gino) owes the two
    /// instalments of invoice A/15, 610 each.
    /// </summary>
    public class PaymentTests
    {
        /// <summary>
        /// As frmScaden hands a pick to frmPagamenti: the amount typed on one instalment of the
        /// customer's open items, saved as payment nr at the given time.
        /// </summary>
        static void Pay(int anaCod, int rata, decimal imp, int nr, DateTime when)
        {
            Scaden scaden = new Scaden();
            DataTable dt = scaden.GetDataTable("C", anaCod);
            // Row lookup is by instalment number; indexing [0] throws if the customer has no such
            // instalment.
            DataRow row = dt.Select("Rata = " + rata)[0];
            row["ImpPag"] = imp;
            // Only rows marked "SI" are taken as picked, so MemPag passes this row with its typed
            // amount on to the save.
            row["Sel"] = "SI";
            // The save is expected to report 1, the single instalment picked.
            Assert.Equal(1, frmPagamenti.DoSaveListaPagamenti(scaden.MemPag(dt), nr, 1, anaCod, "C", "", when));
        }

        static DataRow Item(int anaCod, int rata)
        {
            // A new Scaden each time re-reads the stored items, so the values reflect payments
            // already saved.
            return new Scaden().GetDataTable("C", anaCod).Select("Rata = " + rata)[0];
        }

        [Fact]
        public void APartialPaymentLeavesTheRemainderOpen()
        {
            using (new Device())
            {
                // Incasso Fatt.: 810 collected, split over the two instalments of 610
                Shared.fs = new FormsStack();
                frmScaden scaden = (frmScaden)Shared.fs.Push(typeof(frmScaden), "C", 2, (byte)1, (byte)1, new System.Collections.ArrayList(), "locked");
                System.Windows.Forms.Control incassato = (System.Windows.Forms.Control)CustomerTests.F(scaden, "txtIncassato");
                incassato.Text = "810";
                // The typed amount is validated first so that the split works from 810 and not
                // from the empty field.
                CustomerTests.Call(scaden, "Validate", incassato);
                CustomerTests.Call(scaden, "buttonSplitImp_Click", null, EventArgs.Empty);
                // Worked figure: 810 goes 610 to the first instalment and 200 to the second,
                // leaving 1220 − 810 = 410. The expected text uses the same amount format as the
                // form, so the check does not depend on that format.
                Assert.Equal(410m.ToString(FormatToVideo.FORMAT_IMPORTO), ((System.Windows.Forms.Control)CustomerTests.F(scaden, "txtTotRes")).Text);
                Shared.fs.Pop();

                Pay(2, 1, 200, 1, DateTime.Now);
                DataRow item = Item(2, 1);
                // Imp − ImpPagSum gives 610 − 200 = 410 still owed, and Saldo "C" marks the item
                // as still open.
                Assert.Equal(410m, Conversions.ToDecimal(item, "Imp") - Conversions.ToDecimal(item, "ImpPagSum"));
                Assert.Equal("C", item["Saldo"]);
                // frmPagamenti's open invoices: 1220 less the 200 paid
                Assert.Equal(1020m, OneData.Data.GetTotImportoFatturato("C", 2) - OneData.Data.GetTotImportoPagato("C", 2));
            }
        }

        [Fact]
        public void AFullPaymentClosesTheItem()
        {
            using (new Device())
            {
                Pay(2, 2, 610, 1, DateTime.Now);
                // The stored row and the table read through Scaden must agree that the item is
                // closed ("S").
                Assert.Equal("S", OneData.Data.ExecuteScalarString("select Saldo from Scaden where AnaCod = 2 and Rata = 2"));
                Assert.Equal("S", Item(2, 2)["Saldo"]);
                // With instalment 2 settled, the invoiced total counts only the other instalment's
                // 610 and not 1220.
                Assert.Equal(610m, OneData.Data.GetTotImportoFatturato("C", 2));
            }
        }

        [Fact]
        public void TheDepositSumsOnlyTheDaysAsked()
        {
            using (new Device())
            {
                DateTime today = DateTime.Today;
                // Yesterday at 18:00 falls outside the range asked below, so its 100 must not be
                // counted.
                Pay(2, 1, 100, 1, today.AddDays(-1).AddHours(18));
                Pay(2, 2, 250, 2, today.AddHours(9));
                OneData.Data.ExecuteNonQuery("insert into DocTes (Az, Tipo, Anno, Serie, Nr, Guid, UidIns, ImpPag, DataPag) values " +
                    "(1, 'OV', 2024, 'A', 901, 'd901', 'Mobile', 40, " + Conversions.ToSql(today.AddDays(-1).AddHours(18)) + "), " +
                    "(1, 'OV', 2024, 'A', 902, 'd902', 'Mobile', 15, " + Conversions.ToSql(today.AddHours(9)) + ")");

                // The range runs from today at 00:00 to 23:59. It keeps the 250 instalment payment
                // and the 15 document payment, and leaves out yesterday's 100 and 40.
                DiVers versamenti = new DiVers(OneData.Data) { DaDataPag = today, ADataPag = today.AddDays(1).AddMinutes(-1) };
                versamenti.Read();
                Assert.Equal(250m, versamenti.ImpPagSca);
                Assert.Equal(15m, versamenti.ImpPagDoc);
            }
        }

        [Fact]
        public void ThePaymentPrintGivesMobilePrintTheReceiptKeys()
        {
            using (new Device())
            {
                Pay(2, 1, 200, 7, DateTime.Now);
                string printed = Print("pag", new ScadenPag(1, (short)DateTime.Now.Year, "A1", 7, 0));
                Assert.Contains("Bold LEFT #FF000000: Pagamento Nr. 7\n", printed);
                Assert.Contains("Bold LEFT #FF000000: Ristorante Da Gino\n", printed);
                Assert.Contains("Regular RIGHT #FF000000: 200.00\n", printed);
            }
        }

        [Fact]
        public void TheDepositSlipPrintGivesMobilePrintItsAmountsOnAnItalianDevice()
        {
            using (new Device())
            {
                Pay(2, 1, 300.25m, 1, DateTime.Now);
                DiVers versamenti = new DiVers(OneData.Data) { DaDataPag = DateTime.Today, ADataPag = DateTime.Now.AddMinutes(1) };
                versamenti.Read();
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                // Under it-IT the decimal separator is a comma, so the expected "300.25" shows
                // that the printed amount does not follow the thread culture. The finally block
                // restores the culture for later tests.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("it-IT");
                string printed;
                try
                {
                    printed = Print("divers", versamenti);
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                }
                Assert.Contains("Bold LEFT #FF000000: Mario Rossi\n", printed);
                Assert.Contains("Bold RIGHT #FF000000: 300.25\n", printed);
            }
        }

        /// <summary>
        /// Global.Print as the forms call it, thermal layout on port 7: MobilePrint.exe, started from
        /// the application folder, writes COM7.prn in the current folder; once the slip is out it is
        /// stopped at its "Ristampare?" question.
        /// </summary>
        static string Print(string template, object item)
        {
            Shared.fs = new FormsStack();
            Shared.Options.WriteValue(new OptionValue(OptionGlobal.CATEGORY, OptionGlobal.KeyName.REPORT_ENGINE, (int)OptionGlobal.OpzReportEngine.Termica), OptionGlobal.CHIAVE_GLOBALE);
            string output = Path.Combine(Environment.CurrentDirectory, "COM7.prn");
            File.Delete(output);
            // Shared's private table of started processes is read by reflection so the stopper
            // thread can find the print process and kill it.
            Dictionary<string, Process> started = (Dictionary<string, Process>)typeof(Shared).GetField("processInstances", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Thread stopper = new Thread(() =>
            {
                // Polls every 100 ms for up to 600 rounds, about 60 seconds, until the output
                // holds "end document". After that it stops the processes whether or not the text
                // appeared.
                for (int i = 0; i < 600 && !(File.Exists(output) && File.ReadAllText(output).Contains("end document")); i++)
                    Thread.Sleep(100);
                foreach (Process print in started.Values.ToArray())
                {
                    try
                    {
                        print.Kill();
                        // The first quoted argument is taken as the file handed to the print
                        // process and is deleted. The catch skips a process that has already
                        // exited.
                        File.Delete(print.StartInfo.Arguments.Split('"')[1]);
                    }
                    catch (InvalidOperationException) { }
                }
            });
            // As a background thread it cannot keep the test host alive if the print never
            // finishes.
            stopper.IsBackground = true;
            stopper.Start();
            Global.Print(7, 1, template, item);
            // The output is read only after Global.Print returns.
            return File.ReadAllText(output);
        }
    }
}
