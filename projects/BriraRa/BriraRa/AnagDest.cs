/*
 * Represents one delivery destination row of the AnagDest table for a customer or supplier, plus
 * static lookups against the same table. Every query filters by the current company
 * Shared.AZIENDA, the owner's type and code, and usually the destination code, with values
 * formatted into the SQL by Conversions.ToSql. An instance is filled by Leggi from
 * OneData.GetAnagDest, or reset to empty values by Azzera when no row applies. Zoom shows a
 * searchable grid of the owner's destinations and returns the chosen code.
 */
namespace BriraRa
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Windows.Forms;
    using LorleTec.Core;
    using LorleTec.Core.Config;

    public class AnagDest
    {
        /// <summary>
        /// Field names double as column names: SQL text and row reads use nameof on them, so
        /// renaming a field changes the column the code queries.
        /// </summary>
        public short Az;
        public string AnaTipo;
        public int AnaCod;
        public string Cod;
        public string RagSoc;
        public string Ind;
        public string Cap;
        public string Citta;
        public string Prov;
        public string CodAge;
        public byte Starec;
        public string AnaTipoCol;
        public int AnaCodCol;

        private DataTable dt;
        private OneData data;

        /// <summary>
        /// Private, yet read from the row by Leggi and used by name as a column in Zoom and
        /// GetPercValReso.
        /// </summary>
        private decimal PercValReso;

        /// <summary>
        /// Works against OneData.Data.
        /// </summary>
        public AnagDest()
            : this(OneData.Data)
        {
        }

        /// <summary>
        /// Calls Azzera so that string fields start empty rather than null.
        /// </summary>
        public AnagDest(OneData data)
        {
            this.data = data;
            this.Azzera();
        }

        public AnagDest(OneData data, string anatipo, int anacod, string cod)
            : this(data)
        {
            this.Leggi(anatipo, anacod, cod);
        }

        /// <summary>
        /// Builds a grid over the owner's destinations, searchable on code, name and address fields
        /// and sorted by name, and shows it modally through the frmZoom form stack. Returns the Cod
        /// of the picked row, or an empty string if the dialog is not confirmed.
        /// </summary>
        public static string Zoom(string anatipo, int anacod)
        {
            ProfileGrid grid = new ProfileGrid("AnagDest");
            grid.AddField(nameof(Cod), "Cod. dest.", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField(nameof(RagSoc), "Ragione sociale", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField(nameof(Ind), "Indirizzo", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField(nameof(Cap), "CAP", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField(nameof(Citta), "Città", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField(nameof(Prov), "Prov.", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField("SiglaRic", "Nome commerciale", ProfileGrid.FieldOptions.Visible | ProfileGrid.FieldOptions.SearchField)
                .AddField(nameof(AnaTipo), "Tipo C/F")
                .AddField(nameof(AnaCod), "Cod. C/F")
                .AddField(nameof(CodAge), "Agente")
                .AddField(nameof(PercValReso), "% Reso")
                .AddField(nameof(Starec), "Stato rec.");

            grid.DefaultSearchField = nameof(RagSoc);

            grid.SortField = nameof(RagSoc);
            // The SELECT list comes from the grid's fields, so "SiglaRic", which has no matching
            // field here, must still exist as a column of AnagDest.
            string query = "SELECT " + grid.GetFieldListForSqlSelect() + " FROM " + nameof(AnagDest);
            query += " WHERE " + nameof(Az) + " = " + Conversions.ToSql(Shared.AZIENDA) + " AND " + nameof(AnaTipo) + " = " + Conversions.ToSql(anatipo) + " AND " + nameof(AnaCod) + " = " + Conversions.ToSql(anacod);

            // Shared.fs.Pop runs on both paths below, so the form pushed here is removed whether
            // or not a row is chosen.
            frmZoom zoom = (frmZoom)Shared.fs.PushForm(typeof(frmZoom), grid, query);
            zoom.saveFunctionName = nameof(AnagDest);

            if (zoom.ShowDialog() == DialogResult.OK)
            {
                DataRow row = zoom.GetSelectedValue();
                Shared.fs.Pop();
                return Conversions.ToString(row, nameof(Cod));
            }

            Shared.fs.Pop();
            return string.Empty;
        }

        public static bool HasDestinazioni(string anatipo, int anacod)
        {
            return HasDestinazioni(OneData.Data, anatipo, anacod);
        }

        /// <summary>
        /// True when at least one destination exists for the owner in the current company.
        /// </summary>
        public static bool HasDestinazioni(OneData data, string anatipo, int anacod)
        {
            string query = "SELECT count(*) FROM " + nameof(AnagDest);
            query += " WHERE " + nameof(Az) + " = " + Conversions.ToSql(Shared.AZIENDA) + " AND " + nameof(AnaTipo) + " = " + Conversions.ToSql(anatipo) + " AND " + nameof(AnaCod) + " = " + Conversions.ToSql(anacod);

            return data.ExecuteScalarInt(query) != 0;
        }

        public static string Decodifica(OneData data, string anatipo, int anacod, string cod)
        {
            // A zero owner code or an empty or "0" destination code returns "<INESISTENTE>"
            // without querying the database.
            if (anacod == 0 || cod == "" || cod == "0")
                return "<INESISTENTE>";

            string query = "SELECT " + nameof(RagSoc) + " FROM " + nameof(AnagDest);
            query += " WHERE " + nameof(Az) + " = " + Conversions.ToSql(Shared.AZIENDA) + " AND " + nameof(AnaTipo) + " = " + Conversions.ToSql(anatipo) + " AND " + nameof(AnaCod) + " = " + Conversions.ToSql(anacod) + " AND " + nameof(Cod) + " = " + Conversions.ToSql(cod);

            return OneData.Decodifica(data, query);
        }

        public static string Decodifica(string anatipo, int anacod, string cod)
        {
            return Decodifica(OneData.Data, anatipo, anacod, cod);
        }

        /// <summary>
        /// COALESCE turns a NULL percentage on the row into 0.
        /// </summary>
        public static decimal GetPercValReso(OneData data, string anatipo, int anacod, string cod)
        {
            return data.ExecuteScalarDecimal("SELECT COALESCE(" + nameof(PercValReso) + ", 0) FROM " + nameof(AnagDest) + " WHERE " + nameof(Az) + " = " + Conversions.ToSql(Shared.AZIENDA) +
                                  " AND " + nameof(AnaTipo) + " = " + Conversions.ToSql(anatipo) +
                                  " AND " + nameof(AnaCod) + " = " + Conversions.ToSql(anacod) +
                                  " AND " + nameof(Cod) + " = " + Conversions.ToSql(cod));
        }

        /// <summary>
        /// Loads the destination identified by owner type, owner code and destination code into the
        /// fields. The same empty-key guard as Decodifica applies, and both that case and a missing
        /// row reset the fields through Azzera.
        /// </summary>
        public void Leggi(string anatipo, int anacod, string cod)
        {
            try
            {
                if (anacod == 0 || cod == "" || cod == "0")
                {
                    this.Azzera();
                    return;
                }

                this.dt = data.GetAnagDest(anatipo, anacod, cod);
                if (dt.Rows.Count == 0)
                {
                    this.Azzera();
                    return;
                }

                DataRow row = null;

                // Only the first returned row is read.
                row = dt.Rows[0];
                this.Az = Conversions.ToShort(row, nameof(Az));
                this.AnaTipo = Conversions.ToString(row, nameof(AnaTipo));
                this.AnaCod = Conversions.ToInt(row, nameof(AnaCod));
                this.Cod = Conversions.ToString(row, nameof(Cod));
                this.RagSoc = Conversions.ToString(row, nameof(RagSoc));
                this.Ind = Conversions.ToString(row, nameof(Ind));
                this.Cap = Conversions.ToString(row, nameof(Cap));

                this.Citta = Conversions.ToString(row, nameof(Citta));
                this.Prov = Conversions.ToString(row, nameof(Prov));
                this.Starec = Conversions.ToByte(row, nameof(Starec));
                this.CodAge = Conversions.ToString(row, nameof(CodAge));
                this.AnaTipoCol = Conversions.ToString(row, nameof(AnaTipoCol));
                this.AnaCodCol = Conversions.ToInt(row, nameof(AnaCodCol));
                this.PercValReso = Conversions.ToDecimal(row, nameof(PercValReso));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Strings become empty instead of null, numbers 0, and the record state becomes
        /// Shared.FlagStarec.Normale.
        /// </summary>
        private void Azzera()
        {
            Az = 0;
            AnaTipo = string.Empty;
            AnaCod = 0;
            Cod = string.Empty;
            RagSoc = string.Empty;
            Ind = string.Empty;
            Cap = string.Empty;
            Citta = string.Empty;
            Prov = string.Empty;
            CodAge = string.Empty;
            Starec = Shared.FlagStarec.Normale;
            AnaTipoCol = "";
            AnaCodCol = 0;
            PercValReso = 0;
        }

        /// <summary>
        /// Returns the agent code stored on the destination, as converted by ExecuteScalarString.
        /// </summary>
        public static string GetCodAge(OneData data, string anaTipo, int anaCod, string cod)
        {
            string sql = "SELECT " + nameof(CodAge) + " FROM " + nameof(AnagDest);
            sql += " WHERE " + nameof(Az) + " = " + Conversions.ToSql(Shared.AZIENDA);
            sql += " AND " + nameof(AnaTipo) + " = " + Conversions.ToSql(anaTipo);
            sql += " AND " + nameof(AnaCod) + " = " + Conversions.ToSql(anaCod);
            sql += " AND " + nameof(Cod) + " = " + Conversions.ToSql(cod);

            return data.ExecuteScalarString(sql);
        }

        public static string GetCodAge(string anaTipo, int anaCod, string cod)
        {
            return GetCodAge(OneData.Data, anaTipo, anaCod, cod);
        }
    }
}
