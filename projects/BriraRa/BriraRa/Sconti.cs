/*
 * Finds discount values for a sale line by trying lookup rules in a configured order, and lets the
 * user browse matching rows of the Sconti table. The static constructor reads a comma-separated
 * sequence of rule codes from the options once, defaulting to "1,2,3,4,5,6", and keeps it in a
 * static array shared by all calls. The public GetSco overloads supply the default connection and
 * the default sequence, or split a caller's sequence, and then hand over to the private worker.
 * The worker zeroes the six outputs and calls one OneData lookup per code, and each lookup fills
 * the six values by reference.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.Common;

using LorleTec.Core;
using LorleTec.Core.Config;

namespace BriraRa
{
    public class Sconti
    {
        
        /// <summary>
        /// Rule codes in the order they are tried. They are split on commas with no trimming, so an
        /// entry such as " 2" from "1, 2" matches no case in the worker and is passed over.
        /// </summary>
        private static string[] sconti;
        static Sconti()
        {
            string scontiDef = "1,2,3,4,5,6";
            string seq = Shared.Options.ReadValue("Gestione Sconti", scontiDef, "BriraRa", new string[] { "Globali" }).AsString;
            sconti = seq.Split(',');
        }

        /// <summary>
        /// Shows a dialog grid of Sconti rows for the current company that could apply to the given
        /// customer and article. It returns the selected row, or null when the dialog is not
        /// confirmed.
        /// </summary>
        public static DataRow Zoom(string anatipo, int anacod, string codart)
        {
            ProfileGrid pg = new ProfileGrid("Sconti");
            pg.AddField("Cod", "Codice", ProfileGrid.FieldOptions.None)
                .AddField("Sco1", "Sco% 1", ProfileGrid.FieldOptions.None)
                .AddField("Sco2", "Sco% 2", ProfileGrid.FieldOptions.None)
                .AddField("Sco3", "Sco% 3", ProfileGrid.FieldOptions.None)
                .AddField("CodClsAna", "Cl. cliente", ProfileGrid.FieldOptions.None)
                .AddField("CodClsArt", "Cl. articolo", ProfileGrid.FieldOptions.None)
                .AddField("DaData", "Da data", ProfileGrid.FieldOptions.None)
                .AddField("AData", "A data", ProfileGrid.FieldOptions.None)
                .AddField("AQta", "A Q.tà", ProfileGrid.FieldOptions.None)
                .AddField("Sco4", "Sco% 4")
                .AddField("Sco5", "Sco% 5")
                .AddField("Sco6", "Sco% 6")
                .AddField("Starec", "Stato rec.");

           
            pg.DefaultSearchField = "Cod";
            pg.SortField = "Cod";
            pg.ShowData = true;
            // The WHERE clause admits three kinds of row: an exact customer-plus-article match, an
            // article-only row whose customer fields are '' and 0, and a customer-only row whose
            // article is ''. For example, with anatipo "C", anacod 5 and codart "X", both a ("",
            // 0, "X") row and a ("C", 5, "") row are listed. With an empty codart the article-only
            // branch yields nothing, because it requires CodArt <> ''.
            string sql = "SELECT " + pg.GetFieldListForSqlSelect() + " FROM Sconti WHERE";
            sql += " Az = " + Conversions.ToSql(Shared.AZIENDA) + " "; 
            sql += "AND ((AnaTipo = " + Conversions.ToSql(anatipo) + " AND AnaCod = " + Conversions.ToSql(anacod);
            sql += " AND CodArt = " + Conversions.ToSql(codart) + ")";
            sql += " OR (AnaTipo = '' AND AnaCod = 0 AND CodArt <> ''";
            sql += " AND CodArt = " + Conversions.ToSql(codart) + ")";
            sql += " OR (AnaTipo <> '' AND AnaCod <> 0 ";
            sql += "AND AnaTipo = " + Conversions.ToSql(anatipo) + " AND AnaCod = " + Conversions.ToSql(anacod);
            sql += " AND CodArt = ''))";

            // Each PushForm here is matched by exactly one Pop below, whether the user confirms or
            // cancels.
            frmZoom f = (frmZoom)Shared.fs.PushForm(typeof(frmZoom), pg, sql);
            f.saveFunctionName = "Sconti";
            if (f.ShowDialog() == DialogResult.OK)
            {
                DataRow value = f.GetSelectedValue();
                Shared.fs.Pop();
                return value;
            }
            Shared.fs.Pop();

            return null;
        }

        /// <summary>
        /// Uses the shared OneData.Data connection and the configured default sequence.
        /// </summary>
        public static string GetSco(string cod, string codart, string anatipo, int anacod,
                        string codclsana, string codclsart, DateTime dataval, decimal qta,
                        string codGMerc, string codSGMerc,
                        out decimal sco1, out decimal sco2, out decimal sco3,
                        out decimal sco4, out decimal sco5, out decimal sco6)
        {
            return GetSco(OneData.Data, cod, codart, anatipo, anacod, codclsana, codclsart,
                        dataval, qta, codGMerc, codSGMerc, out sco1, out sco2, out sco3,
                        out sco4, out sco5, out sco6);
        }
        public static string GetSco(OneData data, string cod, string codart, string anatipo, int anacod,
                        string codclsana, string codclsart, DateTime dataval, decimal qta,
                        string codGMerc, string codSGMerc,
                        out decimal sco1, out decimal sco2, out decimal sco3,
                        out decimal sco4, out decimal sco5, out decimal sco6)
        {
            // sconti is a string array here, so this call goes straight to the private worker and
            // skips the splitting overload.
            return GetSco(data, sconti, cod, codart, anatipo, anacod, codclsana, codclsart, 
                        dataval, qta, codGMerc, codSGMerc, out sco1, out sco2, out sco3,
                        out sco4, out sco5, out sco6);
        }

        /// <summary>
        /// Takes a comma-separated sequence such as "5,1", which tries code 5 before code 1 for
        /// this call only. A null or empty sequence falls back to the configured one.
        /// </summary>
        public static string GetSco(OneData data, string seq_sconti, string cod, string codart, string anatipo, int anacod,
                        string codclsana, string codclsart, DateTime dataval, decimal qta,
                        string codGMerc, string codSGMerc,
                        out decimal sco1, out decimal sco2, out decimal sco3,
                        out decimal sco4, out decimal sco5, out decimal sco6)
        {
            string[] sconti;
            if (seq_sconti == null || seq_sconti == "") // se non ho un tipo, scelgo quello di default
                sconti = Sconti.sconti;
            else
                sconti = seq_sconti.Split(',');

            return GetSco(data, sconti, cod, codart, anatipo, anacod, codclsana, codclsart,
                        dataval, qta, codGMerc, codSGMerc, out sco1, out sco2, out sco3,
                        out sco4, out sco5, out sco6);
        }

        /// <summary>
        /// Returns the code of the rule that produced the discounts, or "" otherwise. A zero
        /// quantity returns "" and leaves all six outputs at 0.
        /// </summary>
        private static string GetSco(OneData data, string[] seq_sconti, string cod, string codart, string anatipo, int anacod,
                        string codclsana, string codclsart, DateTime dataval, decimal qta,
                        string codGMerc, string codSGMerc,
                        out decimal sco1, out decimal sco2, out decimal sco3,
                        out decimal sco4, out decimal sco5, out decimal sco6)
        {
            try
            {
                // Out parameters must be assigned on every path, and zero is also what remains
                // when no rule matches.
                sco1 = 0.0m;
                sco2 = 0.0m;
                sco3 = 0.0m;
                sco4 = 0.0m;
                sco5 = 0.0m;
                sco6 = 0.0m;

                if (qta != 0)
                {
                    string tipo_sco = "";
                    foreach (string s in seq_sconti)
                    {
                        // Any code other than "1" to "9" falls through the switch without a
                        // lookup.
                        switch (s)
                        {
                            case "1":
                                if (data.GetScoCliArt(codart, anatipo, anacod, dataval, qta, ref sco1, ref sco2, ref sco3, ref sco4, ref sco5, ref sco6))
                                    tipo_sco = s;
                                break;
                            case "2":
                                if (data.GetScoArtClsAna(codart, codclsana, dataval, qta, ref sco1, ref sco2, ref sco3, ref sco4, ref sco5, ref sco6))
                                    tipo_sco = s;
                                break;
                            case "3":
                                if (data.GetScoAnaClsArt(anatipo, anacod, codclsart, dataval, qta, ref sco1, ref sco2, ref sco3, ref sco4, ref sco5, ref sco6))
                                    tipo_sco = s;
                                break;
                            case "4":
                                if (data.GetScoClsArtClsAna(codclsart, codclsana, dataval, qta, ref sco1, ref sco2, ref sco3, ref sco4, ref sco5, ref sco6))
                                    tipo_sco = s;
                                break;
                            case "5":
                                if (data.GetScoArt(codart, dataval, qta, ref sco1, ref sco2, ref sco3, ref sco4, ref sco5, ref sco6))
                                    tipo_sco = s;
                                break;
                            case "6":
                                if (data.GetScoAna(anatipo, anacod, dataval, qta, ref sco1, ref sco2, ref sco3, ref sco4, ref sco5, ref sco6))
                                    tipo_sco = s;
                                break;
                            // Codes 7 and 8 call the same lookup; code 7 passes an empty first
                            // argument and code 8 passes cod.
                            case "7":
                                if (data.GetScoGrMerc("", codGMerc, codSGMerc, dataval, qta, ref sco1, ref sco2, ref sco3, ref sco4, ref sco5, ref sco6))
                                    tipo_sco = s;
                                break;
                            case "8":
                                if (data.GetScoGrMerc(cod, codGMerc, codSGMerc, dataval, qta, ref sco1, ref sco2, ref sco3, ref sco4, ref sco5, ref sco6))
                                    tipo_sco = s;
                                break;
                            // Unlike code 5, this call passes cod along with codart to GetScoArt.
                            case "9": // se lo sconto/promo è associato con un codart
                                if (data.GetScoArt(cod, codart, dataval, qta, ref sco1, ref sco2, ref sco3, ref sco4, ref sco5, ref sco6))
                                    tipo_sco = s;
                                break;
                        }

                        // Once tipo_sco is set it stays set. Without cumulative mode the first hit
                        // ends the search: with sequence "1,2,3" and a hit on rule 2, the method
                        // returns "2" and rule 3 is never tried. In cumulative mode every
                        // remaining code is still tried, and each lookup receives the values left
                        // by the earlier ones.
                        if (!String.IsNullOrEmpty(tipo_sco) && !OptionGlobal.GesScontiCumulativa)
                            return tipo_sco;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Reached when qta is zero or no rule hit. In cumulative mode it is also reached after
            // hits, so the result there is "" and the hits show only in the six outputs.
            return "";
        }
    }
}
