using System.Data;
using LorleTec.Core;

namespace Mobile.Report
{
    /// <summary>
    /// Totali e situazione contabile di un documento, from the DocTes and Totali tables that
    /// MobilePrint reads (Totali is the TotInLinea row the document wrote before printing).
    /// </summary>
    public class DocTotali
    {
        public decimal TotImp;
        public decimal TotIva;
        public decimal TotDoc;
        public decimal TotOmag;
        public decimal TotColli;
        /// <summary>Incassato sul documento.</summary>
        public decimal TotDocPag;
        /// <summary>Da pagare sul documento: totale meno omaggi.</summary>
        public decimal TotDocDaPag;
        /// <summary>Fatture in sospeso (fatturato meno pagato).</summary>
        public decimal SospFat;
        public decimal TotDdtSosp;
        /// <summary>Incassato sulle fatture in sospeso.</summary>
        public decimal TotPagSospFat;
        public decimal SaldoSospFat;
        /// <summary>Esposizione: documento, ddt, fatture e insoluti in sospeso.</summary>
        public decimal SospTot;
        /// <summary>Incassato in tutto: documento, fatture e insoluti.</summary>
        public decimal TotPag;
        public decimal Saldo;

        public DocTotali(DataSet ds)
        {
            DataRow tes = DataUtils.MasterTableRow(ds, "DocTes");
            DataRow tot = DataUtils.MasterTableRow(ds, "Totali");

            TotImp = Conversions.ToDecimal(tes, "TotImp");
            TotIva = Conversions.ToDecimal(tes, "TotIva");
            TotDoc = Conversions.ToDecimal(tes, "Totale");
            TotOmag = Conversions.ToDecimal(tes, "TotOmag");
            TotColli = Conversions.ToDecimal(tes, "TotColli");
            TotDocPag = Conversions.ToDecimal(tes, "ImpPag");

            TotDocDaPag = Conversions.ToDecimal(tot, "TotDocDaPag");
            SospFat = Conversions.ToDecimal(tot, "TotFatSosp");
            TotDdtSosp = Conversions.ToDecimal(tot, "TotDdtSosp");
            TotPagSospFat = Conversions.ToDecimal(tot, "TotPagFat");

            SaldoSospFat = SospFat - TotPagSospFat;
            SospTot = TotDocDaPag + TotDdtSosp + SospFat + Conversions.ToDecimal(tot, "TotInsSosp");
            TotPag = TotDocPag + TotPagSospFat + Conversions.ToDecimal(tot, "TotPagIns");
            Saldo = SospTot - TotPag;
        }
    }
}
