/*
 * Reads and looks up rows of table TbCauMag, always filtered on Az = Shared.AZIENDA. Static
 * helpers show a zoom picker dialog, decode a code to its description, fetch the Esis or
 * ValResoCli column for one code, and build a combo list. An instance holds one row in public
 * fields: Leggi fills them from the row whose Cod matches, and Azzera resets them when there is no
 * code or no row. Instances query through the OneData passed to the constructor, or through
 * OneData.Data by default.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using LorleTec.Core;
using static BriraRa.Zoom;

namespace BriraRa {
    public class TbCauMag {
        public string Cod;
        public string Des;
        public string DesSint;
        public string Esis;
        public bool EsisIni;
        public bool Inv;
        public bool VisMob;
        public string CodCauContr;
        public int CodMagContr;
        public string ValResoCli;
        public byte Starec;
        /// <summary>
        /// Connection used by Leggi; the parameterless constructor supplies OneData.Data.
        /// </summary>
        private OneData data;

        public TbCauMag() : this(OneData.Data) {
        }

        public TbCauMag(OneData data) {
            this.data = data;
        }

        /// <summary>
        /// Builds the grid profile, then pushes frmZoom onto Shared.fs with a query limited to the
        /// current Az and shows it modally. Returns the Cod of the chosen row, or an empty string
        /// when the dialog does not end with OK.
        /// </summary>
        public static string Zoom() {
            ProfileGrid profile = new ProfileGrid("TbCauMag");
            profile.AddField("Cod", "Codice", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.Visible)
                .AddField("Des", "Descrizione", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.Visible)
                .AddField("DesSint", "Des. sintetica")
                .AddField("Esis", "Mov. esist.")
                .AddField("EsisIni", "Mov. esist. ini")
                .AddField("Inv", "Inventario")
                .AddField("VisMob", "Vis. su combo")
                .AddField("CodCauContr", "Caus. controp.")
                .AddField("CodMagContr", "Mag. controp.")
                .AddField("ValResoCli", "Reso")
                .AddField("Starec", "Stato rec.");
            profile.DefaultSearchField = "Des";
            profile.SortField = "Des";

            string sqlSelect = "SELECT " + profile.GetFieldListForSqlSelect() + " FROM TbCauMag " +
                "WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);

            frmZoom frm = (frmZoom)Shared.fs.PushForm(typeof(frmZoom), profile, sqlSelect);
            frm.saveFunctionName = "TbCauMag";
            if(frm.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                System.Data.DataRow row = frm.GetSelectedValue();
                // The selected row is taken before popping; both exits call Pop, so every PushForm
                // here is matched.
                Shared.fs.Pop();
                return Conversions.ToString(row, "Cod");
            }
            Shared.fs.Pop();
            return string.Empty;
        }

        public static string Decodifica(OneData data, string cod) {
            // An empty code or "0" means no code: the marker is returned without querying.
            if(string.IsNullOrEmpty(cod) || cod == "0")
                return "<INESISTENTE>";

            return OneData.Decodifica(data, "TbCauMag", "Cod", cod);
        }

        public static string Decodifica(string cod) {
            return Decodifica(OneData.Data, cod);
        }

        /// <summary>
        /// Returns the Esis column for the code, running inside the caller's transaction.
        /// </summary>
        public static string GetSign(OneData data, DbTransaction trans, string cod) {
            return data.ExecuteScalarString("SELECT Esis FROM TbCauMag " +
                "WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " " +
                "AND Cod = " + Conversions.ToSql(cod), trans);
        }
         
        /// <summary>
        /// Same lookup pattern as GetSign but for ValResoCli and without a transaction.
        /// </summary>
        public static string GetValResoCli(OneData data, string cod) {
            return data.ExecuteScalarString("SELECT ValResoCli FROM TbCauMag " +
                "WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " " +
                "AND Cod = " + Conversions.ToSql(cod));
        }

        public bool Leggi(string cod) {
            // Sets the key and delegates; after a failed read with no exception, Azzera has
            // cleared Cod as well.
            this.Cod = cod;
            return Leggi();
        }

        public bool Leggi() {            
            // For example, Cod = "0" resets every field and returns false without touching the
            // database.
            if(string.IsNullOrEmpty(Cod) || Cod == "0") {
                Azzera();
                return false;
            }

            try {
                string sql;

                sql = "SELECT Cod, Des, DesSint, Esis, EsisIni, Inv, VisMob, ";
                sql += "CodCauContr, CodMagContr, ValResoCli, Starec FROM TbCauMag ";
                sql += "WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND Cod = " + Conversions.ToSql(Cod);
                System.Data.Common.DbDataReader reader = data.ExecuteReader(sql);                
                
                try {
                    // A missing row falls through to Azzera and the final return false.
                    if(reader.Read()) {
                        // Cod is replaced with the stored value, not kept as the caller passed it.
                        Cod = Conversions.ToString(reader, "Cod");                        
                        Des = Conversions.ToString(reader, "Des");
                        DesSint = Conversions.ToString(reader, "DesSint");
                        Esis = Conversions.ToString(reader, "Esis");
                        EsisIni = Conversions.ToBool(reader, "EsisIni");
                        Inv = Conversions.ToBool(reader, "Inv");
                        VisMob = Conversions.ToBool(reader, "VisMob");
                        CodCauContr = Conversions.ToString(reader, "CodCauContr");
                        CodMagContr = Conversions.ToInt(reader, "CodMagContr");
                        ValResoCli = Conversions.ToString(reader, "ValResoCli");
                        Starec = Conversions.ToByte(reader, "Starec");
                        return true;
                    } else
                        Azzera();
                } finally { if(reader != null) reader.Dispose(); }

            } catch(Exception ex) {
                // Errors are reported through HandleError and the method returns false; fields
                // already assigned before the failure keep their new values.
                Shared.HandleError(this, ex);
            }

            return false;
        }

        private void Azzera() {
            Cod = string.Empty;
            Des = string.Empty;
            DesSint = string.Empty;
            Esis = string.Empty;
            EsisIni = false;
            Inv = false;
            VisMob = false;
            CodCauContr = string.Empty;
            CodMagContr = 0;
            ValResoCli = string.Empty;
            // Starec resets to Shared.FlagStarec.Normale rather than to 0.
            Starec = Shared.FlagStarec.Normale;
        }

        /// <summary>
        /// Returns ComboBoxClass items for rows of the current Az with VisMob = 1, with DesSint as
        /// the display text. On error it reports through HandleError and returns the items read so
        /// far, possibly none.
        /// </summary>
        public static ArrayList GetListCau(OneData data) {
            System.Data.Common.DbDataReader reader = null;
            ArrayList list = new ArrayList();
            try {
                string sql = "SELECT Cod, DesSint FROM TbCauMag ";
                sql +=	 "WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND VisMob = 1";
                reader = data.ExecuteReader(sql);
                while(reader.Read()) {
                    Shared.ComboBoxClass c = new Shared.ComboBoxClass();
                    c.Cod = Conversions.ToString(reader, "Cod");
                    c.Des = Conversions.ToString(reader, "DesSint");
                    // A blank DesSint, such as "  ", falls back to showing the code.
                    if(c.Des.Trim() == String.Empty)
                        c.Des = c.Cod;
                    list.Add(c);
                }
            } catch(Exception ex) {
				Shared.HandleError(null, ex);
            } finally {
                if(reader != null && !reader.IsClosed)
                    reader.Close();
                // Runs on every exit, success or error, so the wait cursor is hidden after
                // loading.
                WaitCursor.Show(false);
            }
            return list;
        }
    }

}
