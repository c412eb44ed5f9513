/*
 * Finds an agent's commission, as a percentage and a value, by trying up to seven lookup kinds in
 * an order read from the options when the class is first used. GetProvv walks that order, calls
 * the matching OneData lookup for each entry and stops at the first one that reports a hit,
 * returning that entry's code. Zoom instead lets the user pick one row from the Provv table in a
 * modal zoom form, limited to the rows that could apply to the given agent, anagraphic record and
 * article.
 */
using System;
using System.Data;
using System.Windows.Forms;
using LorleTec.Core;

namespace BriraRa
{
    public class Provv
    {
        /// <summary>
        /// Reads the lookup order once per process, falling back to "1,2,3,4,5,6,7", so an option
        /// change only takes effect on the next start.
        /// </summary>
        static Provv()
        {
            string prov = Shared.Options.ReadValue("Gestione Provv.", "1,2,3,4,5,6,7", "BriraRa", "Globali").AsString;
            provvigioni = prov.Split(new char[] { ',' });
        }

        /// <summary>
        /// Entries are split on commas only and never trimmed, so a setting like "1, 2" yields "
        /// 2", which matches no case in GetProvv and is silently skipped.
        /// </summary>
        private static string[] provvigioni;

        public static DataRow Zoom(string codage, string anatipo, int anacod, string codart)
        {
            ProfileGrid grid = new ProfileGrid("Provv");
            grid
                .AddField("CodAge", "Agente", ProfileGrid.FieldOptions.None)
                .AddField("CodArt", "Articolo", ProfileGrid.FieldOptions.None)
                .AddField("AnaTipo", "Tipo anag.", ProfileGrid.FieldOptions.None)
                .AddField("AnaCod", "Cod. Anag", ProfileGrid.FieldOptions.None)
                .AddField("Perc", "Perc", ProfileGrid.FieldOptions.None)
                .AddField("Valore", "Valore", ProfileGrid.FieldOptions.None)
                .AddField("CodClsAna", "Cl. cliente", ProfileGrid.FieldOptions.None)
                .AddField("CodClsArt", "Cl. articolo", ProfileGrid.FieldOptions.None)
                .AddField("DaData", "Da data", ProfileGrid.FieldOptions.None)
                .AddField("AData", "A data", ProfileGrid.FieldOptions.None)
                .AddField("CodPromo", "Promozione")
                .AddField("Starec", "Stato rec.");
            grid.DefaultSearchField = "CodArt";
            grid.SortField = "CodArt";
            grid.ShowData = true;
            // Each row must belong to the current company and to the given agent or to no agent
            // (blank CodAge), and its anagraphic/article keys must fit one of four patterns. For
            // agent "A1", type "C", code 15 and article "X", those are C/15/X, blank/0/X,
            // C/15/blank and blank/0/blank. Date and class columns are shown but not filtered.
            string where = "SELECT " + grid.GetFieldListForSqlSelect() + " FROM Provv WHERE";
            where += " Az = " + ((int)Shared.AZIENDA).ToSql() + " AND ";
            where += " (CodAge = " + codage.ToSql() + " OR CodAge = '') AND ";
            where +=
                "   ((AnaTipo = " + anatipo.ToSql() + " AND AnaCod = " + anacod.ToSql() + " AND CodArt = " + codart.ToSql() + ")";
            where += " OR (AnaTipo = '' AND AnaCod = 0 AND CodArt <> '' AND CodArt = " + codart.ToSql() + ")";
            where += " OR (AnaTipo <> '' AND AnaCod <> 0 AND AnaTipo = " + anatipo.ToSql() + " AND AnaCod = " + anacod.ToSql() + " AND CodArt = '')";
            where += " OR (AnaTipo = '' AND AnaCod = 0 AND CodArt = ''))";

            // The grid and the finished SELECT text are handed to the zoom form as its constructor
            // arguments.
            frmZoom f = (frmZoom)Shared.fs.PushForm(typeof(frmZoom), new object[] { grid, where });
            f.saveFunctionName = "Provv";
            // The selected row is read before Pop, and both exit paths call Pop so every PushForm
            // is matched.
            if (f.ShowDialog() == DialogResult.OK)
            {
                DataRow row = f.GetSelectedValue();
                Shared.fs.Pop();
                return row;
            }

            Shared.fs.Pop();
            return null;
        }

        /// <summary>
        /// Convenience overload that runs the lookup against the shared OneData.Data instance.
        /// </summary>
        public static string GetProvv(
            string codage, string codart, string anatipo, int anacod, string codclsana, string codclsart,
            DateTime dataval, out decimal perc, out decimal valore
            )
        {
            return GetProvv(OneData.Data, codage,
                codart,
                anatipo,
                anacod,
                codclsana,
                codclsart,
                dataval,
                out perc,
                out valore);
        }

        /// <summary>
        /// Returns the code of the first configured lookup that succeeds, or "" when none does;
        /// perc and valore then hold whatever that lookup left in them.
        /// </summary>
        public static string GetProvv(
            OneData data,
            string codage, string codart, string anatipo, int anacod, string codclsana, string codclsart,
            DateTime dataval, out decimal perc, out decimal valore
            )
        {
            string tipo = "";
            try
            {
                // The outputs start at zero before the first lookup runs, since each lookup
                // receives them by ref.
                perc = 0M;
                valore = 0M;
                foreach (var p in provvigioni)
                {
                    switch (p)
                    {
                        case "1":
                            // Kind 1 uses agent, article and the anagraphic type and code; the
                            // later kinds swap these for the customer or article class or drop
                            // them, down to kind 7, which uses only the agent and the date.
                            if (data.GetProvvCliArt(
                                codage,
                                codart,
                                anatipo,
                                anacod,
                                dataval,
                                ref perc,
                                ref valore))
                                tipo = p;
                            break;
                        case "2":
                            if (data.GetProvvArtClsAna(codage,
                                codart,
                                codclsana,
                                dataval,
                                ref perc,
                                ref valore))
                                tipo = p;
                            break;
                        case "3":
                            if (data.GetProvvAnaClsArt(codage,
                                anatipo,
                                anacod,
                                codclsart,
                                dataval,
                                ref perc,
                                ref valore))
                                tipo = p;
                            break;
                        case "4":
                            if (data.GetProvvClsArtClsAna(codage,
                                codclsart,
                                codclsana,
                                dataval,
                                ref perc,
                                ref valore))
                                tipo = p;
                            break;
                        case "5":
                            if (data.GetProvvArt(codage,
                                codart,
                                dataval,
                                ref perc,
                                ref valore))
                                tipo = p;
                            break;
                        case "6":
                            if (data.GetProvvAna(codage,
                                anatipo,
                                anacod,
                                dataval,
                                ref perc,
                                ref valore))
                                tipo = p;
                            break;
                        case "7":
                            if (data.GetProvvAge(codage,
                                dataval,
                                ref perc,
                                ref valore))
                                tipo = p;
                            break;
                    }
                    // A non-empty tipo means a lookup matched, so later entries in the order are
                    // not tried; unknown entries leave tipo empty and the loop moves on.
                    if (!string.IsNullOrEmpty(tipo))
                        break;
                }
            }
            catch (Exception er)
            {
                throw er;
            }
            return tipo;
        }
    }
}
