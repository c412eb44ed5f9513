/*
 * Static SQL helpers for the per-customer totals kept in ProgrAnag and ProgrAnagTmp, always
 * filtered by the current company Shared.AZIENDA, with values embedded through Conversions.ToSql.
 * ClearMobTot zeroes the running totals. UpdateMobTot and UpdateMobTotResi add one document's
 * amounts, writing inside the caller's transaction. GetFidoResiduo and UnlimitedFido read the
 * credit figures that those totals feed.
 */
using System;
using LorleTec.Core;
using System.Windows.Forms;

namespace BriraRa
{
    public class ProgrAnag
    {
        public static void ClearMobTot(LocalStorage localstorage)
        {
            // Zeroes the listed totals, ResMeseRif included, on every ProgrAnagTmp row of the
            // company, for all customers and destinations.
            string sqlUpd = "UPDATE ProgrAnagTmp SET TotBVDaFat = 0, TotBVImpPag = 0, TotFatImpPag = 0, TotInsImpPag = 0, TotEsp = 0,";
            sqlUpd += " ResMeseRif = 0, ResTotFatPrec = 0, ResTotBVDaFatPrec = 0, ResTotFat = 0, ResTotBVDaFat = 0, ResUti = 0";
            sqlUpd += " WHERE Az = " + LorleTec.Core.Conversions.ToSql(Shared.AZIENDA);
            localstorage.ExecuteNonQuery(sqlUpd);
        }

        public static decimal GetFidoResiduo(OneData data, string anaTipo, int anaCod, string codDest)
        {
            // Residual credit equals FidoRes plus TotBVImpPag, TotFatImpPag and TotInsImpPag,
            // minus TotEsp, summed over all rows matching company, AnaTipo and AnaCod. For
            // example, 1000 + 200 + 0 + 50 - 400 = 850.
            string sql = "SELECT COALESCE(SUM(pr.FidoRes), 0)";
            sql += " + COALESCE(SUM(prt.TotBVImpPag), 0) + COALESCE(SUM(prt.TotFatImpPag), 0) + COALESCE(SUM(prt.TotInsImpPag), 0)";
            sql += " - COALESCE(SUM(prt.TotEsp), 0)";
            sql += " FROM ProgrAnag pr";
            // The LEFT JOIN keeps ProgrAnag rows that have no temporary totals; COALESCE turns
            // their missing sums into 0.
            sql += " LEFT JOIN ProgrAnagTmp prt ON";
            sql += " pr.Az = prt.Az AND";
            sql += " pr.AnaTipo = prt.AnaTipo AND";
            sql += " pr.AnaCod = prt.AnaCod AND";
            sql += " pr.CodDest = prt.CodDest";
            sql += " WHERE pr.Az = " + LorleTec.Core.Conversions.ToSql(Shared.AZIENDA);
            sql += " AND pr.AnaTipo = " + LorleTec.Core.Conversions.ToSql(anaTipo);
            sql += " AND pr.AnaCod = " + LorleTec.Core.Conversions.ToSql(anaCod);
            return data.ExecuteScalarDecimal(sql);
        }

        public static bool UnlimitedFido(OneData data, string anaTipo, int anaCod, string codDest)
        {
            string sql = "SELECT COALESCE(pr.FidoCon, 0)";
            sql += " FROM ProgrAnag pr";
            sql += " WHERE pr.Az = " + LorleTec.Core.Conversions.ToSql(Shared.AZIENDA);
            sql += " AND pr.AnaTipo = " + LorleTec.Core.Conversions.ToSql(anaTipo);
            sql += " AND pr.AnaCod = " + LorleTec.Core.Conversions.ToSql(anaCod);
            // A FidoCon of 0, or NULL turned into 0, is read as unlimited credit; any other value
            // returns false.
            return data.ExecuteScalarDecimal(sql) == 0;
        }

        public static void UpdateMobTot(OneData data, System.Data.Common.DbTransaction trans, string docTipo, string anaTipo, int anaCod, string codDest,
            decimal totDocDaPag, decimal impPag)
        {
            // A document with nothing to pay and nothing paid writes nothing.
            if (totDocDaPag == 0 && impPag == 0)
                return;
            // Only BV and FV add totDocDaPag to TotBVDaFat, while every type adds it to TotEsp and
            // adds impPag to TotBVImpPag. For example, FV with 120 due and 20 paid gives +120,
            // +20, +120; another type gives +0, +20, +120.
            bool isFat = docTipo == "BV" || docTipo == "FV";
            // Destination "0" is stored as an empty code, both in the update filter and in the
            // insert below.
            string dest = codDest == "0" ? "" : codDest;
            // coalesce lets a NULL column start from 0 instead of leaving the sum NULL.
            string sql = "UPDATE ProgrAnagTmp SET TotBVDaFat = (coalesce(TotBVDaFat, 0) + " + LorleTec.Core.Conversions.ToSql(isFat ? totDocDaPag : 0) + ")," +
                                                " TotBVImpPag = (coalesce(TotBVImpPag, 0) + " + LorleTec.Core.Conversions.ToSql(impPag) + ")," +
                                                " TotEsp = (coalesce(TotEsp, 0) + " + LorleTec.Core.Conversions.ToSql(totDocDaPag) + ")";
            sql += " WHERE Az = " + LorleTec.Core.Conversions.ToSql(Shared.AZIENDA);
            sql += " AND AnaTipo = " + LorleTec.Core.Conversions.ToSql(anaTipo);
            sql += " AND AnaCod = " + LorleTec.Core.Conversions.ToSql(anaCod);
            sql += " AND CodDest = " + LorleTec.Core.Conversions.ToSql(dest);
            int nr = data.ExecuteNonQuery(sql, trans);
            // When no row matched this company, customer and destination, the same amounts are
            // inserted as its first values, with the listed Res fields at 0, in the same
            // transaction.
            if (nr == 0)
            {
                sql = "INSERT INTO ProgrAnagTmp (Az, AnaTipo, AnaCod, CodDest, TotBVDaFat, TotBVImpPag, TotEsp, ResMeseRif, ResTotFat, ResTotBVDaFat, ResUti)";
                sql += " VALUES(" + LorleTec.Core.Conversions.ToSql(Shared.AZIENDA) + ", ";
                sql += LorleTec.Core.Conversions.ToSql(anaTipo) + ", ";
                sql += LorleTec.Core.Conversions.ToSql(anaCod) + ", ";
                sql += LorleTec.Core.Conversions.ToSql(dest) + ", ";
                sql += LorleTec.Core.Conversions.ToSql(isFat ? totDocDaPag : 0) + ", ";
                sql += LorleTec.Core.Conversions.ToSql(impPag) + ", ";
                sql += LorleTec.Core.Conversions.ToSql(totDocDaPag) + ", ";
                sql += "0, 0, 0, 0)";
                data.ExecuteNonQuery(sql, trans);
            }
        }

        public static void UpdateMobTotResi(OneData data, System.Data.Common.DbTransaction trans, string docTipo, string anaTipo, int anaCod, string codDest,
                                    DateTime dataDoc, decimal totReso, decimal totImp)
        {
            // Nothing is written unless totImp is non-zero; a totReso alone is ignored.
            if (totImp == 0)
                return;
            // Destination "0" is stored as an empty code, as in UpdateMobTot.
            if (codDest == "0") codDest = "";
            bool isBV = docTipo == "BV";
            bool isFV = docTipo == "FV";
            int mese = dataDoc.Month;

            // ResMeseRif is the month that ResTotFat and ResTotBVDaFat currently accumulate; the
            // month before is kept in the Prec columns.
            string sql = "SELECT COALESCE(ResMeseRif, 0) FROM ProgrAnagTmp";
            sql += " WHERE Az = " + LorleTec.Core.Conversions.ToSql(Shared.AZIENDA);
            sql += " AND AnaTipo = " + LorleTec.Core.Conversions.ToSql(anaTipo);
            sql += " AND AnaCod = " + LorleTec.Core.Conversions.ToSql(anaCod);
            sql += " AND CodDest = " + LorleTec.Core.Conversions.ToSql(codDest);
            int meseRif = data.ExecuteScalarInt(sql);

            // A new month is a later month than ResMeseRif, except December against January, or
            // January against December. For example, ResMeseRif 3 and a May document roll over:
            // month-3 totals move to Prec and the current totals restart from this document.
            // ResMeseRif 0 rolls over for every month.
            if ((mese > meseRif && !(mese == 12 && meseRif == 1)) || (mese == 1 && meseRif == 12))
            {
                sql = "UPDATE ProgrAnagTmp SET";
                sql += " ResMeseRif = " + LorleTec.Core.Conversions.ToSql(mese) + ",";
                sql += " ResTotFatPrec = ResTotFat,";
                sql += " ResTotBVDaFatPrec = ResTotBVDaFat,";
                sql += " ResTotFat = " + LorleTec.Core.Conversions.ToSql(isFV ? totImp : 0) + ",";
                sql += " ResTotBVDaFat = " + LorleTec.Core.Conversions.ToSql(isBV ? totImp : 0) + ",";
                sql += " ResUti = " + LorleTec.Core.Conversions.ToSql(totReso);
                sql += " WHERE Az = " + LorleTec.Core.Conversions.ToSql(Shared.AZIENDA);
                sql += " AND AnaTipo = " + LorleTec.Core.Conversions.ToSql(anaTipo);
                sql += " AND AnaCod = " + LorleTec.Core.Conversions.ToSql(anaCod);
                sql += " AND CodDest = " + LorleTec.Core.Conversions.ToSql(codDest);
                data.ExecuteNonQuery(sql, trans);
            }
            else if (mese == meseRif)
            {
                // Same month: this document's amounts and totReso are added to the current totals.
                sql = "UPDATE ProgrAnagTmp SET";
                sql += " ResTotFat = (coalesce(ResTotFat, 0) + " + LorleTec.Core.Conversions.ToSql(isFV ? totImp : 0) + "),";
                sql += " ResTotBVDaFat = (coalesce(ResTotBVDaFat, 0) + " + LorleTec.Core.Conversions.ToSql(isBV ? totImp : 0) + "),";
                sql += " ResUti = (coalesce(ResUti, 0) + " + LorleTec.Core.Conversions.ToSql(totReso) + ")";
                sql += " WHERE Az = " + LorleTec.Core.Conversions.ToSql(Shared.AZIENDA);
                sql += " AND AnaTipo = " + LorleTec.Core.Conversions.ToSql(anaTipo);
                sql += " AND AnaCod = " + LorleTec.Core.Conversions.ToSql(anaCod);
                sql += " AND CodDest = " + LorleTec.Core.Conversions.ToSql(codDest);
                data.ExecuteNonQuery(sql, trans);
            }
            else if (mese == meseRif - 1 || (mese == 12 && meseRif == 1))
            {
                // The month just before ResMeseRif, including December against January, adds to
                // the Prec totals and leaves ResUti alone. Documents two or more months older,
                // such as February against May, match no branch and change nothing.
                sql = "UPDATE ProgrAnagTmp SET";
                sql += " ResTotFatPrec = (coalesce(ResTotFatPrec, 0) + " + LorleTec.Core.Conversions.ToSql(isFV ? totImp : 0) + "),";
                sql += " ResTotBVDaFatPrec = (coalesce(ResTotBVDaFatPrec, 0) + " + LorleTec.Core.Conversions.ToSql(isBV ? totImp : 0) + ")";
                sql += " WHERE Az = " + LorleTec.Core.Conversions.ToSql(Shared.AZIENDA);
                sql += " AND AnaTipo = " + LorleTec.Core.Conversions.ToSql(anaTipo);
                sql += " AND AnaCod = " + LorleTec.Core.Conversions.ToSql(anaCod);
                sql += " AND CodDest = " + LorleTec.Core.Conversions.ToSql(codDest);
                data.ExecuteNonQuery(sql, trans);
            }
        }
    }
}
