/*
 * Supports reordering stock. Aggiorna empties and refills two per-company work tables.
 * ProgrRiordVTmp gets quantities sold over the configured number of days, and ProgrRiordSTmp gets
 * the shortfall below each article's minimum stock. Zoom then lists every company article,
 * preselected and with a proposed Qta taken from one of those tables according to tipoRiord. Its
 * proposals are only as current as the last Aggiorna run. Both methods read stock from the agent's
 * warehouse Shared.Agenti.CodMag.
 */
using System;
using System.Windows.Forms;
using System.Data;

using LorleTec.Core;

using LorleTec.Core.Config;

namespace BriraRa
{
    public class ArticoliRiord
    {
        /// <summary>
        /// Returns the rows chosen in frmZoomArt when it closes with OK, or null otherwise; anatipo
        /// and anacod are only passed on to the form.
        /// </summary>
        public static DataRow[] Zoom(string anatipo, int anacod, OptionGlobal.OpzRiordTipo tipoRiord)
        {
            int dec = OptionGlobal.ReadDecQta();
            
            string sql2 = "";

            // Sel and Qta come from ProgrRiordVTmp for Venduto, from ProgrRiordSTmp for
            // LottoMinimo, or are blank and zero otherwise; articles with no row in the chosen
            // table get '' and 0.
            if (Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE)
            {
                //impostazioni in linea
                if (tipoRiord == OptionGlobal.OpzRiordTipo.Venduto)
                    sql2 = "COALESCE(v.sel, '') AS Sel, CONVERT(numeric(18," + dec.ToString() + "), COALESCE(v.Qta, 0)) AS Qta, ";
                else if (tipoRiord == OptionGlobal.OpzRiordTipo.LottoMinimo)
                    sql2 = "COALESCE(s.sel, '') AS Sel, CONVERT(numeric(18," + dec.ToString() + "), COALESCE(s.Qta, 0)) AS Qta, ";
                else //Nessuna opzione impostata
                    sql2 += "'' AS Sel, CONVERT(numeric(18," + dec.ToString() + "), 0) AS Qta, ";

                // QtaVen always comes from ProgrRiordVTmp, whatever tipoRiord is; ArtEsisDisp adds
                // ProgrMagTmp's Esis to ProgrSta's ArtEsisDisp, and EsisMag sums the two Esis
                // values.
                sql2 += "Cod, Des, DesAna, CodUm, CONVERT(numeric(18," + dec.ToString() + "),  COALESCE(v.Qta, 0)) AS QtaVen, CONVERT(numeric(18," + dec.ToString() + "),  COALESCE(a.QtaScoMin, 0)) AS QtaScoMin, CONVERT(numeric(18," + dec.ToString() + "), COALESCE(p.Esis, 0) + COALESCE(t.Esis, 0)) AS EsisMag, CONVERT(numeric(18," + dec.ToString() + "), COALESCE(p.ArtEsisDisp, 0) + COALESCE(t.Esis, 0)) AS ArtEsisDisp, CONVERT(numeric(18," + dec.ToString() + "), QtaConf) AS QtaConf, CodIva, CodRagr1, CodClsSco, Esaur, a.CodGMerc, a.CodSGMerc, a.Starec";
            }
            else
            {
                //impostazioni in linea
                if (tipoRiord == OptionGlobal.OpzRiordTipo.Venduto)
                    sql2 = "ifnull(v.sel, '') AS Sel, round(ifnull(v.Qta, 0), " + dec.ToString() + ") AS Qta, ";
                else if (tipoRiord == OptionGlobal.OpzRiordTipo.LottoMinimo)
                    sql2 = "ifnull(s.sel, '') AS Sel, round(ifnull(s.Qta, 0), " + dec.ToString() + ") AS Qta, ";
                else //Nessuna opzione impostata
                    sql2 += "'' AS Sel, 0 AS Qta, ";

                // Same columns as the SQL CE branch, using round/ifnull and rounding to dec
                // decimals.
                sql2 += "Cod, Des, DesAna, CodUm, round(ifnull(v.Qta, 0), " + dec.ToString() + ") AS QtaVen, round(ifnull(a.QtaScoMin, 0), " + dec.ToString() + ") AS QtaScoMin, round(ifnull(p.Esis, 0) + ifnull(t.Esis, 0), " + dec.ToString() + ") AS EsisMag, round(ifnull(p.ArtEsisDisp, 0) + ifnull(t.Esis, 0), " + dec.ToString() + ") AS ArtEsisDisp, round(QtaConf, " + dec.ToString() + ") AS QtaConf, CodIva, CodRagr1, CodClsSco, Esaur, a.CodGMerc, a.CodSGMerc, a.Starec";
            }
            // Every article of the company is listed; the LEFT JOINs only add values, so articles
            // without reorder data still appear.
            string sql = "SELECT " + sql2 + " FROM Articoli a";
            sql += " LEFT JOIN ProgrRiordVTmp v ON a.Az = v.Az AND a.Cod = v.CodArt";
            sql += " LEFT JOIN ProgrRiordSTmp s ON a.Az = s.Az AND a.Cod = s.CodArt";
            // Stock comes from the agent's warehouse, the same one Aggiorna uses for the
            // minimum-stock shortfall.
            sql += " LEFT JOIN ProgrSta p ON a.Az = p.Az AND a.Cod = p.CodArt AND p.CodMag = " + Conversions.ToSql(Shared.Agenti.CodMag);
            sql += " LEFT JOIN ProgrMagTmp t ON a.Az = t.Az AND a.Cod = t.CodArt AND t.CodMag = " + Conversions.ToSql(Shared.Agenti.CodMag);

            //Aggiungiamo il filtro Azienda
            sql += " WHERE a.Az = " + Conversions.ToSql(Shared.AZIENDA);

            // Grid profile "ProgVen"; Visible fields become columns and SearchField ones are
            // searchable.
            ProfileGrid zf = new ProfileGrid("ProgVen");

            //Elenco campi
            zf.AddField("Sel", "Sel", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("Cod", "Codice", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("Des", "Descrizione", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("CodUm", "UM", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("Qta", "Q.tà", ProfileGrid.FieldOptions.All)
                .AddField("QtaScoMin", "Q.tà scorta min.", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("QtaVen", "Q.tà venduta", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("EsisMag", "Esistenza", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("Esaur", "In esaur.", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("DesAna", "Des. analitica")
                .AddField("ArtEsisDisp", "Disponibiltà")
                .AddField("QtaConf", "Q.tà conf.")
                .AddField("CodIva", "Iva")
                .AddField("CodGMerc", "Gruppo merc.")
                .AddField("CodSGMerc", "Sottog. merc.")
                .AddField("CodRagr1", "Raggr. 1")
                .AddField("CodClsSco", "Classe sconto")
                .AddField("Starec", "Stato rec.");


            zf.DefaultSearchField = "Cod";
			zf.SortField = "Cod";
            zf.ShowData = false;
            zf.CheckBox = true;

            // The query and the customer arguments go to the pushed form; both exits below call
            // Pop.
            frmZoomArt zoom = (frmZoomArt)Shared.fs.PushForm(typeof(frmZoomArt), zf, sql, anatipo, anacod);

            if (zoom.ShowDialog() == DialogResult.OK)
            {
                System.Data.DataRow[] ret = zoom.ReturnValues;
                Shared.fs.Pop();
                return ret;
            }
            else
            {
                Shared.fs.Pop();
                return null;
            }
        }

        /// <summary>
        /// Delete-then-insert per company: rerunning replaces the previous figures instead of
        /// adding a second row per article.
        /// </summary>
        public static void Aggiorna(OneData data)
        {
            // gg comes from the "Giorni riordino" option with default 0; at 0 the date window
            // below (today, today] is empty and no sales rows are inserted.
            int gg = Shared.Options.ReadValue("Giorni riordino", 0, "BriraRa", new string[] { "Globali" }).AsInt;
            string sql;

            //Cancelliamo i dati precedenti
            sql = "DELETE FROM ProgrRiordVTmp WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);
            data.ExecuteNonQuery(sql);
            sql = "DELETE FROM ProgrRiordSTmp WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);
            data.ExecuteNonQuery(sql);

            //->applicare la query di riordino
            //--- Riordino per venduto
            sql = "INSERT INTO ProgrRiordVTmp (Az, CodArt, Qta, Sel)";
            // One row per article with the summed QtaMag, marked 'SI' so Zoom shows it as
            // selected.
            sql += " SELECT tes.Az As Az, rig.CodArt As CodArt, sum(rig.QtaMag) As Qta, 'SI' As Sel";
            sql += " FROM DocRig rig";
            // Each line is matched to its header on az, tipo, anno, serie and nr, and to TbCauMag
            // through its codcau.
            sql += " INNER JOIN DocTes tes ON";
            sql += " rig.az = tes.az AND";
            sql += " rig.tipo = tes.tipo AND";
            sql += " rig.anno = tes.anno AND";
            sql += " rig.serie = tes.serie AND";
            sql += " rig.nr = tes.nr";
            sql += " INNER JOIN TbCauMag ON";
            sql += " rig.az = TbCauMag.az AND";
            sql += " rig.codcau = TbCauMag.Cod";
            sql += " WHERE tes.Az = " + Conversions.ToSql(Shared.AZIENDA);
            // Only BV or FV lines with an article, a TbCauMag.Esis of '-' and a positive QtaMag
            // count.
            sql += " AND (rig.DocTipo = 'BV' or rig.DocTipo = 'FV') AND coalesce(CodArt,'') <> '' AND coalesce(TbCauMag.Esis,'') = '-' AND coalesce(rig.QtaMag,0) > 0";
            // The window excludes the day gg days back and includes today: gg = 7 covers the seven
            // days ending today.
            sql += " AND (tes.Data > " + Conversions.ToSqlDateOnly(DateTime.Now.Date.AddDays(-gg)) + " AND tes.Data <= " + Conversions.ToSqlDateOnly(DateTime.Now.Date) + ")";
            // Header and line must both have starec 0 or NULL.
            sql += " AND coalesce(tes.starec,0) = 0 AND coalesce(rig.starec,0) = 0";
            sql += " GROUP BY tes.Az, rig.CodArt";

            data.ExecuteNonQuery(sql);

            //--- Riordino per lotto minimo
            sql = "INSERT INTO ProgrRiordSTmp (Az, CodArt, Qta, Sel)";
            // Qta is minimum stock minus current stock: QtaScoMin 20 with Esis 12 + 3 gives 5;
            // with stock 25 the result is -5 and the WHERE below drops it.
            sql += " SELECT a.az, a.cod,(COALESCE(QtaScoMin, 0) - (COALESCE(p.Esis, 0) + COALESCE(t.Esis, 0))) as Qta, 'SI' as Sel FROM Articoli a";
            sql += " LEFT JOIN ProgrSta p ON a.Az = p.Az AND a.Cod = p.CodArt AND p.CodMag = " + Conversions.ToSql(Shared.Agenti.CodMag);
            sql += " LEFT JOIN ProgrMagTmp t ON a.Az = t.Az AND a.Cod = t.CodArt AND t.CodMag = " + Conversions.ToSql(Shared.Agenti.CodMag);
            sql += " WHERE a.Az = " + Conversions.ToSql(Shared.AZIENDA);
            // The expression is repeated because a SELECT alias cannot be referenced in WHERE.
            sql += " AND (COALESCE(QtaScoMin, 0) - (COALESCE(p.Esis, 0) + COALESCE(t.Esis, 0))) > 0";

            data.ExecuteNonQuery(sql);
        }
    }
}
