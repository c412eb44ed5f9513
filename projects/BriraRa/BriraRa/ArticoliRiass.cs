/*
 * Lets the user pick articles for a customer's reassignment rules, and works out which rule type
 * applies to one article. Zoom builds two queries over the same column list. The first reads rule
 * rows in articoliriass for the customer or its group. The second reads every article of the
 * company with blank rule columns. Both go to frmZoomRiass, which is pushed on the shared form
 * stack and popped once the dialog closes. GetTipo asks OneData for a customer-level rule, falls
 * back to a group-level one, and turns the stored byte into FlagTipo, with the exclusion flag
 * taking precedence.
 */
using System;
using System.Windows.Forms;
using System.Data;

using LorleTec.Core;

using LorleTec.Core.Config;

namespace BriraRa
{
    public class ArticoliRiass
    {
        /// <summary>
        /// Values line up with the byte tipo read in GetTipo; Inesistente (99) is what GetTipo
        /// yields when neither lookup finds a rule.
        /// </summary>
        public enum FlagTipo
        {
            Default = 0,
            Proposto = 1,
            Obbligatorio = 2,
            Escluso = 3,
            Inesistente = 99
        }

        /// <summary>
        /// Private constructor: the class is used only through its static members.
        /// </summary>
        private ArticoliRiass()
        {

        }

        /// <summary>
        /// Returns the rows picked in frmZoomRiass when it closes with OK, or null otherwise;
        /// codmag chooses the warehouse whose stock is summed into EsisTot.
        /// </summary>
        public static DataRow[] Zoom(int anaCodGrp, int anaCod, int codmag)
        {
            // dec is the decimal count for quantities; every quantity column is cast or rounded to
            // it, e.g. dec = 2 gives numeric(18,2) on SQL CE and round(x, 2) elsewhere.
            int dec = OptionGlobal.ReadDecQta();

            string sql2 = "";

            // SQL CE takes CONVERT/COALESCE and the other engine round/ifnull; both branches emit
            // the same columns in the same order so the grid fields match either way.
            if (Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE)
            {
                sql2 = "'' AS Sel, a.Cod, a.Des, a.DesAna, a.CodUm, CONVERT(numeric(18," + dec.ToString() + "), 0) AS Qta, CONVERT(numeric(18," + dec.ToString() + "), QtaConf) AS QtaConf,";
                // EsisTot adds ProgrSta and ProgrMagTmp stock for codmag, a missing row counting
                // as 0: 10 in ProgrSta and no ProgrMagTmp row gives 10.
                sql2 += " a.CodIva, a.CodGMerc, a.CodSGMerc, a.CodRagr1, a.CodClsSco, a.Esaur, a.GesLotti, a.GesKit, a.GesMatr, CONVERT(numeric(18," + dec.ToString() + "), COALESCE(p.Esis, 0) + COALESCE(t.Esis, 0)) AS EsisTot, a.CodGMerc, a.CodSGMerc, a.Starec,";
            }
            else
            {
                sql2 = "'' AS Sel, a.Cod, a.Des, a.DesAna, a.CodUm, round(0, " + dec.ToString() + ") AS Qta, round(QtaConf, " + dec.ToString() + ") AS QtaConf,";
                sql2 += " a.CodIva, a.CodGMerc, a.CodSGMerc, a.CodRagr1, a.CodClsSco, a.Esaur, a.GesLotti, a.GesKit, a.GesMatr, round(ifnull(p.Esis, 0) + ifnull(t.Esis, 0), " + dec.ToString() + ") AS EsisTot, a.CodGMerc, a.CodSGMerc, a.Starec,";

            }

            // WHEN order matters: 'G' is a group rule with no customer, 'D' a group rule tied to a
            // customer; both need AnaCodCes = 0, so any rule with AnaCodCes set falls through to
            // 'C'. Dir = 0 marks rows read from the rule table.
            sql2 += " CASE WHEN r.CodArt IS NOT NULL AND r.AnaCodCes = 0 AND r.AnaCodGrp <> 0 AND AnaCod = 0 THEN 'G'"; //generico di gruppo
            sql2 += " WHEN r.CodArt IS NOT NULL AND r.AnaCodCes = 0 AND r.AnaCodGrp <> 0 AND AnaCod <> 0 THEN 'D'"; //deroga
            sql2 += " WHEN r.AnaCodCes <> 0 THEN 'C'"; //cessione
            sql2 += " ELSE '' END AS FlagCes, r.AnaCodCes, COALESCE(ces.ragsoc, '') AS RagsocCes, r.AnaCodGrp, r.Tipo AS TipoRiass, r.Escl, 0 AS Dir";


            // Articoli is left-joined, but the WHERE on a.Az drops any rule whose article has no
            // Articoli row, since a.Az is then NULL.
            string sql = "SELECT " + sql2 + " FROM articoliriass r";
            sql += " LEFT JOIN Articoli a ON a.az = r.az and a.cod = r.codart";
            sql += " LEFT JOIN ProgrSta p ON a.Az = p.Az AND a.Cod = p.CodArt AND p.CodMag = " + Conversions.ToSql(codmag);
            sql += " LEFT JOIN ProgrMagTmp t ON a.Az = t.Az AND a.Cod = t.CodArt AND t.CodMag = " + Conversions.ToSql(codmag);
            // Only anag rows of tipo 'C' are matched for the cessionario name; with no match
            // RagsocCes comes back as ''.
            sql += " LEFT JOIN anag ces ON r.az = ces.az and ces.tipo = 'C' and r.AnaCodCes = ces.cod";

            //Aggiungiamo il filtro Azienda
            sql += " WHERE a.Az = " + Conversions.ToSql(Shared.AZIENDA);

            // Keeps rules for this customer plus the group's generic rules: anaCod 15, anaCodGrp 3
            // selects rows with AnaCod 15 and rows with AnaCodGrp 3 and AnaCod 0.
            sql += " AND (r.AnaCod = " + Conversions.ToSql(anaCod);
            sql += " OR (r.AnaCodGrp = " + Conversions.ToSql(anaCodGrp);
            sql += " AND AnaCod = 0))";


            // sql3 lists all company articles with the rule columns fixed to blank or zero and Dir
            // = 1, so the form can tell them from the rule rows of sql.
            string sql2_2 = "";
            if (Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE)
            {
                sql2_2 = "'' AS Sel, Cod, Des, DesAna, CodUm, CONVERT(numeric(18," + dec.ToString() + "), 0) AS Qta, CONVERT(numeric(18," + dec.ToString() + "), QtaConf) AS QtaConf, CodIva, CodGMerc, CodSGMerc, CodRagr1, CodClsSco, Esaur, GesLotti, GesKit, a.GesMatr, CONVERT(numeric(18," + dec.ToString() + "), COALESCE(p.Esis, 0) + COALESCE(t.Esis, 0)) AS EsisTot, a.CodGMerc, a.CodSGMerc, a.Starec,";
                // On SQL CE Escl is cast to bit; the other branch uses a plain 0.
                sql2_2 += " '' AS FlagCes, 0 AS AnaCodCes, '' AS RagsocCes, 0 AS AnaCodGrp, 0 AS TipoRiass, CONVERT(bit, 0) AS Escl, 1 AS Dir";
            }
            else
            {
                sql2_2 = "'' AS Sel, Cod, Des, DesAna, CodUm, round(0, " + dec.ToString() + ") AS Qta, round(QtaConf, " + dec.ToString() + ") AS QtaConf, CodIva, CodGMerc, CodSGMerc, CodRagr1, CodClsSco, Esaur, GesLotti, GesKit, a.GesMatr, round(ifnull(p.Esis, 0) + ifnull(t.Esis, 0), " + dec.ToString() + ") AS EsisTot, a.CodGMerc, a.CodSGMerc, a.Starec,";
                sql2_2 += " '' AS FlagCes, 0 AS AnaCodCes, '' AS RagsocCes, 0 AS AnaCodGrp, 0 AS TipoRiass, 0 AS Escl, 1 AS Dir";

            }

            string sql3 = "SELECT " + sql2_2 + " FROM Articoli a";
            sql3 += " LEFT JOIN ProgrSta p ON a.Az = p.Az AND a.Cod = p.CodArt AND p.CodMag = " + Conversions.ToSql(codmag);
            sql3 += " LEFT JOIN ProgrMagTmp t ON a.Az = t.Az AND a.Cod = t.CodArt AND t.CodMag = " + Conversions.ToSql(codmag);

            //Aggiungiamo il filtro Azienda
            sql3 += " WHERE a.Az = " + Conversions.ToSql(Shared.AZIENDA);

            // Fields flagged Visible appear as grid columns and SearchField ones can be searched;
            // Qta gets every option.
            ProfileGrid zf = new ProfileGrid("ArticoliRiass");

            //Elenco campi
            zf.AddField("Sel", "Sel", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("a.Cod", "Codice", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("Des", "Descrizione", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("CodUm", "UM", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("Qta", "Q.tà", ProfileGrid.FieldOptions.All)
                .AddField("QtaConf", "Q.tà conf.", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("FlagCes", "Cess.", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("RagsocCes", "Cessionario", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("TipoRiass", "Tipo riass.", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("DesAna", "Des. analitica")
                .AddField("AnaCodGrp", "Gruppo")
                .AddField("TipoRiass", "Tipo riass.")
                .AddField("CodIva", "Iva")
                .AddField("CodGMerc", "Gruppo merc.")
                .AddField("CodSGMerc", "Sottog. merc.")
                .AddField("CodRagr1", "Raggr. 1")
                .AddField("CodClsSco", "Classe sconto")
                .AddField("Starec", "Stato rec.");


            // Search and sort use the qualified name a.Cod, the same name registered for the code
            // field above.
            zf.DefaultSearchField = "a.Cod";
            zf.SortField = "a.Cod";
            zf.ShowData = false;
            zf.CheckBox = true;

            // Both queries and the grid profile go to the pushed form; each exit path below calls
            // Pop so the stack stays balanced.
            frmZoomRiass zoom = (frmZoomRiass)Shared.fs.PushForm(typeof(frmZoomRiass), zf, sql, sql3);

            if (zoom.ShowDialog() == DialogResult.OK)
            {
                // The selection is read before Pop removes the form from the stack.
                System.Data.DataRow[] ret = zoom.ReturnValue;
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
        /// Tries the customer-level rule first and the group-level rule only when that fails;
        /// anaCodCes is filled by whichever lookup succeeds.
        /// </summary>
        public static FlagTipo GetTipo(OneData data, int anaCodGrp, int anaCod, string codDest, string codArt, string codGMerc, string codSGMerc, ref int anaCodCes)
        {
                        
            // Starts at 99, FlagTipo.Inesistente.
            byte tipo = 99;
            bool escl = false;

            try
            {
               
                if (!data.GetArticoliRiassCliente(anaCodGrp, anaCod, codArt, ref anaCodCes, ref tipo, ref escl))
                {
                    // When both lookups fail, tipo is forced back to 99 whatever a lookup may have
                    // written.
                    if (!data.GetArticoliRiassGruppo(anaCodGrp, codArt, ref anaCodCes, ref tipo, ref escl))
                        tipo = 99;

                }

                // An excluded rule returns Escluso whatever its tipo; otherwise the byte is cast
                // straight to FlagTipo.
                if (escl)
                    return FlagTipo.Escluso;
                else
                    return (FlagTipo)tipo;
              

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        
    }
}
