/*
 * Gives stock figures per warehouse for one article by combining ProgrSta with ProgrMagTmp, a
 * second table of stock and sales-order quantities. Zoom builds a query over both tables, shows it
 * in a frmZoom picker and returns the chosen warehouse code. GetEsisTot adds the two stock values
 * for one warehouse. UpdateMobEsis adds quantities to ProgrMagTmp, creating the row when it is
 * missing. All three filter on Shared.AZIENDA.
 */
using System.Windows.Forms;

using System.Data;
using System.Data.Common;

using LorleTec.Core;

namespace BriraRa
{
    public class ProgrMag
    {
        public static int Zoom(string codart)
        {
            // From here on codart holds the SQL literal, so it is concatenated as is and must not
            // be passed through ToSql again.
            codart = Conversions.ToSql(codart);

            // EsisTot and TotOrdVen add both tables with nulls counted as 0, so a ProgrSta Esis of
            // 10 and a ProgrMagTmp Esis of 3 give an EsisTot of 13; TotOrdAcq comes from ProgrSta
            // only.
            string select =
                "COALESCE(p.CodMag, t.CodMag) as CodMag, p.Esis, t.Esis as EsisMob, (COALESCE(p.Esis, 0) + COALESCE(t.Esis, 0)) as EsisTot,"
                + " (COALESCE(p.TotOrdVen, 0) + COALESCE(t.TotOrdVen, 0)) as TotOrdVen , p.TotOrdAcq as TotOrdAcq";

            string from =
                "SELECT "
                + select
                + " FROM Articoli a";

            // ProgrMagTmp is joined through ProgrSta, so its rows show up in this part only for
            // warehouses that also have a ProgrSta row for the article.
            from
                += " LEFT JOIN ProgrSta p ON"
                    + " a.Az = p.Az AND"
                    + " a.Cod = p.CodArt"

                    + " LEFT JOIN ProgrMagTmp t ON"
                    + " p.Az = t.Az "
                    + " AND p.CodArt = t.CodArt"
                    + " AND p.CodMag = t.CodMag";

            string optFilter =
                from
                + " WHERE "
                +       "a.Az = " + Conversions.ToSql(Shared.AZIENDA)
                +   " AND a.Cod = " + codart;

            // The second part adds the ProgrMagTmp warehouses that have no ProgrSta row, with Esis
            // and TotOrdAcq set to 0 and EsisTot taken from ProgrMagTmp alone.
            optFilter += " UNION ALL";
            optFilter += " SELECT CodMag, 0 as Esis, t2.Esis as EsisMob, t2.Esis as EsisTot,  COALESCE(t2.TotOrdVen, 0) As TotOrdVen, 0 As TotOrdAcq";
            optFilter += " FROM ProgrMagTmp t2";
            optFilter += " where Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND CodArt = " + codart + " AND CodMag NOT IN";
            optFilter += " (SELECT CodMag FROM ProgrSta WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND CodArt = " + codart + ")";

            ProfileGrid grd = new ProfileGrid("ProgrSta");
            grd.AddField("CodMag", "Magazzino", ProfileGrid.FieldOptions.Visible);
            grd.AddField("EsisTot", "Esis. totale", ProfileGrid.FieldOptions.Visible);
            grd.AddField("TotOrdVen", "Tot. impegni", ProfileGrid.FieldOptions.Visible);
            grd.AddField("TotOrdAcq", "Tot. ordini", ProfileGrid.FieldOptions.Visible);
            grd.DefaultSearchField = "CodMag";
            grd.SortField = "CodMag";
            grd.ShowData = true;

            // The form receives the grid layout and the full query as its filter.
            frmZoom frm = (frmZoom)Shared.fs.PushForm(typeof(frmZoom), grd, optFilter);

            frm.saveFunctionName = "ProgrMag";

            // The form is popped from Shared.fs in both branches; a cancelled dialog returns 0, a
            // value that UpdateMobEsis treats as no warehouse.
            if (frm.ShowDialog() == DialogResult.OK)
            {
                DataRow data = frm.GetSelectedValue();

                Shared.fs.Pop();
                return Conversions.ToInt(data, "CodMag");
            }
            else
            {
                Shared.fs.Pop();
                return 0;
            }
        }

        /// <summary>
        /// Sums the Esis of ProgrSta and of ProgrMagTmp for one warehouse, running both queries on
        /// the given connection; for example, 10 and 3 give 13.
        /// </summary>
        public static decimal GetEsisTot(OneData data, int codMag, string codArt)
        {
            string select =
                 "SELECT Esis FROM ProgrSta";
            select += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);
            select += " AND CodMag = " + Conversions.ToSql(codMag);
            select += " AND CodArt = " + Conversions.ToSql(codArt);
            decimal dES = data.ExecuteScalarDecimal(select);

            select =
                "SELECT Esis FROM ProgrMagTmp";
            select += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);
            select += " AND CodMag = " + Conversions.ToSql(codMag);
            select += " AND CodArt = " + Conversions.ToSql(codArt);
            decimal cES = data.ExecuteScalarDecimal(select);

            return dES + cES;
        }

        /// <summary>
        /// Adds qta to Esis and qtaOV to TotOrdVen of the article's ProgrMagTmp row within trans,
        /// and creates the row when none exists.
        /// </summary>
        public static void UpdateMobEsis(OneData data, DbTransaction trans, string codArt, int codMag, decimal qta, decimal qtaOV)
        {
            // Nothing is written without an article code, for warehouse 0, or when both amounts
            // are 0.
            if (codArt == null || codArt == "" || codMag == 0 || (qta == 0 && qtaOV == 0))
                return;

            string update = "UPDATE ProgrMagTmp SET";
            // Only nonzero amounts enter the SET list, with a comma only when both are present;
            // qta 5 and qtaOV 0 give just the Esis addition.
            if (qta != 0)
                update += " Esis = (coalesce(Esis, 0) + " + Conversions.ToSql(qta) + ")";
            if (qtaOV != 0)
            {
                if (qta != 0)
                    update += ",";

                update += " TotOrdVen = (coalesce(TotOrdVen, 0) + " + Conversions.ToSql(qtaOV) + ")";
            }
            update += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);
            update += " AND CodMag = " + Conversions.ToSql(codMag);
            update += " AND CodArt = " + Conversions.ToSql(codArt);

            int aggiorn = data.ExecuteNonQuery(update, trans);

            // No updated row means the warehouse has no ProgrMagTmp row for the article yet, so
            // one is created with the amounts as starting values, in the same transaction.
            if (aggiorn == 0)
            {
                string insert = "INSERT INTO ProgrMagTmp (Az, CodMag, CodArt, Esis, TotOrdVen)";
                insert += " VALUES(" + Conversions.ToSql(Shared.AZIENDA) + ", ";
                insert += Conversions.ToSql(codMag) + ", ";
                insert += Conversions.ToSql(codArt) + ", ";
                insert += Conversions.ToSql(qta) + ", ";
                insert += Conversions.ToSql(qtaOV) + ")";

                data.ExecuteNonQuery(insert, trans);
            }
        }
    }
}
