// Stand-in for a customer's Mobile.CustomReport.dll, which can't be had: the layout a customer has
// made for their printer, which MobilePrint loads from the profile folder for custom_layout. This
// one is a short thermal layout over Mobile.Report's PrintTermBase: a document with its rows and
// totals, a payment receipt and a deposit slip. Copy the dll into the profile folder to use it.
using System;
using System.Data;
using Mobile.Report;
using Mobile.Report.Drivers;

namespace Mobile.CustomReport
{
    public class PrintCustomLayout : PrintTermBase
    {
        protected override void PrintDocCore(DataSet ds, string rowDatatableName, string subrowDatatableName, int PrintPort)
        {
            int y = Start(PrintPort);
            try
            {
                DataRow tes = DataUtils.MasterTableRow(ds, "DocTes");
                printerEngine.FontBold = true;
                printerEngine.DrawText(string.Format("{0} {1}/{2} del {3:dd/MM/yyyy}", Text(DataUtils.MasterTableRow(ds, "tbDocTipo"), "Des"),
                    Number(tes, "Nr"), Text(tes, "Serie"), tes["Data"]), 5, y);
                printerEngine.FontBold = false;
                y += 5;
                printerEngine.DrawText(Text(DataUtils.MasterTableRow(ds, "Anag"), "RagSoc"), 5, y);
                y += 6;
                foreach (DataRow row in ds.Tables[rowDatatableName].Rows)
                {
                    printerEngine.DrawText(Text(row, "CodArt"), 5, y);
                    DrawText(Text(row, "DesArt"), 25, y, 40);
                    RightAlign(printerEngine, Number(row, "Qta").ToString("##0.00") + " " + Text(row, "CodUm"), 80, y);
                    RightAlign(printerEngine, Number(row, "Imp"), 98, y);
                    y += 4;
                }
                printerEngine.DrawLine(5, y, 98, y);
                y += 2;
                DocTotali totali = new DocTotali(ds);
                printerEngine.FontBold = true;
                printerEngine.DrawText("Totale documento", 5, y);
                RightAlign(printerEngine, totali.TotDoc, 98, y);
                printerEngine.FontBold = false;
            }
            finally
            {
                End();
            }
        }

        protected override void PrintPagCore(DataSet ds, string rowDatatableName, int PrintPort)
        {
            int y = Start(PrintPort);
            try
            {
                DataRow pag = DataUtils.MasterTableRow(ds, rowDatatableName);
                printerEngine.DrawText(string.Format("Ricevuta pagamento {0} del {1:dd/MM/yyyy}", Number(pag, "Nr"), pag["DataPag"]), 5, y);
                y += 5;
                printerEngine.DrawText(Text(pag, "RagSoc"), 5, y);
                y += 6;
                decimal totale = 0;
                foreach (DataRow row in ds.Tables[rowDatatableName].Rows)
                {
                    printerEngine.DrawText(string.Format("Fatt. {0}/{1}", Number(row, "Num"), Text(row, "Serie")), 5, y);
                    RightAlign(printerEngine, Number(row, "ImpPag"), 98, y);
                    totale += Number(row, "ImpPag");
                    y += 4;
                }
                printerEngine.DrawText("Totale incassato", 5, y);
                RightAlign(printerEngine, totale, 98, y);
            }
            finally
            {
                End();
            }
        }

        protected override void PrintDiVersCore(DataSet ds, int PrintPort)
        {
            int y = Start(PrintPort);
            try
            {
                DataRow dv = DataUtils.MasterTableRow(ds, "DistintaVersamento");
                printerEngine.DrawText("Distinta di versamento " + Text(DataUtils.MasterTableRow(ds, "TbAgenti"), "Des"), 5, y);
                y += 5;
                printerEngine.DrawText("Totale versato", 5, y);
                RightAlign(printerEngine, Number(dv, "ImpPagDoc") + Number(dv, "ImpPagSca"), 98, y);
            }
            finally
            {
                End();
            }
        }

        /// <summary>
        /// Port 998 is the printer stored by the setup, any other a Zebra on COMn (999 on a file);
        /// then the company heading. Returns the next line.
        /// </summary>
        private int Start(int PrintPort)
        {
            if (PrintPort == 998)
                printerEngine.SetupPrinter("default", "default", "default");
            else
                printerEngine.SetupPrinter("ZEBRA", PrintPort == 999 ? "FILE" : "COM" + PrintPort, "19200");
            printerEngine.SetupPaperCustom(PaperOrientation.Portrait, 100, 200);
            printerEngine.StartDoc();
            printerEngine.FontSize = 10;
            printerEngine.DrawText(parametriAz.RagioneSociale, 5, 5);
            printerEngine.DrawText(parametriAz.Indirizzo + " " + parametriAz.Citta, 5, 9);
            return 16;
        }

        private static string Text(DataRow row, string column)
        {
            return row == null || row.IsNull(column) ? "" : Convert.ToString(row[column]);
        }

        private static decimal Number(DataRow row, string column)
        {
            return row == null || row.IsNull(column) ? 0 : Convert.ToDecimal(row[column]);
        }

        private void End()
        {
            printerEngine.EndDoc();
            printerEngine.ShutDown();
        }
    }
}
