/*
 * Reads TbMag table rows for the current company, Shared.AZIENDA. An instance holds one row in
 * public fields: Leggi(cod) stores the code, then the private Leggi queries by company and code
 * and fills the fields, or resets them through Azzera when the code is zero or no row matches.
 * Static helpers return the description or Targa of one code without an instance. GetList builds
 * an ArrayList of Shared.ComboBoxClass items ordered by Cod. Leggi and GetList catch exceptions
 * and pass them to Shared.HandleError instead of throwing.
 */
using System;
using System.Collections;
using System.Data.Common;
using LorleTec.Core;
using One.Common.Constants;
using BriraRa.Constants;

namespace BriraRa
{
    public class TbMag
    {
        // DB COLUMNS
        public int Cod;
        public string Des;
        public string Targa;
        public string PropSerie;
        public byte Starec;

        #region "Constructors"

        public TbMag()
        {
        }

        #endregion


        #region "Metodi operativi"

        /// <summary>
        /// Returns true only when a matching row was found and loaded.
        /// </summary>
        public bool Leggi(int cod)
        {
            // Imposta parametri
            Cod = cod;

            // Legge il magazzino dal database
            return this.Leggi();
        }

        /// <summary>
        /// Depends on Cod having been set first, because the query uses the current field value.
        /// </summary>
        private bool Leggi()
        {
            // Se il codice non è inserito
            if (this.Cod == 0)
            {
                // Azzera i dati presenti
                this.Azzera();
                // A zero code is never queried and counts as not found.
                return false;
            }

            try
            {
                // Compone query
                string sql = "SELECT Cod, Des, Targa, PropSerie, Starec FROM TbMag ";
                // The row is matched on both company and code, and Cod is not read back from the
                // row.
                sql += "WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND Cod = " + Conversions.ToSql(this.Cod);
                // Esegue la query
                using (DbDataReader rs = OneData.Data.ExecuteReader(sql))
                {
                    // Verifica se ci sono records da leggere
                    if (rs.Read())
                    {
                        // Legge i valori dei campi
                        Des = Conversions.ToString(rs, "Des");
                        Targa = Conversions.ToString(rs, "Targa");
                        PropSerie = Conversions.ToString(rs, "PropSerie");
                        Starec = Conversions.ToByte(rs, "Starec");
                        // Cod keeps the requested value, so after success it matches the loaded
                        // row.
                        return true;
                    }
                    // Non ha dati
                    this.Azzera();
                }
            }
            // Controlla eventuali errori
            catch (Exception ex)
            {
                // Visualizza messaggio di errore
                Shared.HandleError(this, ex);
            }
            // Reached when no row matches or an exception occurs. After an exception the other
            // fields keep their earlier values, while Cod already holds the new code.
            return false;
        }

        /// <summary>
        /// Also sets Cod to 0, so after a failed lookup the instance no longer holds the requested
        /// code.
        /// </summary>
        private void Azzera()
        {
            // Azzera tutti i valori dei campi
            this.Cod = 0;
            this.Des = string.Empty;
            this.Targa = string.Empty;
            this.PropSerie = string.Empty;
            this.Starec = Shared.FlagStarec.Normale;
        }

        #endregion


        #region "Decodifiche"

        public static string Decodifica(OneData data, int cod)
        {
            // A zero code returns the placeholder text without touching the database.
            if (cod == 0) return "<INESISTENTE>";
            // Table name and key column are passed to the shared OneData.Decodifica lookup.
            return OneData.Decodifica(data, "TBMAG", "Cod", cod);
        }
        /// <summary>
        /// Same lookup on the default OneData.Data connection.
        /// </summary>
        public static string Decodifica(int cod)
        {
            return TbMag.Decodifica(OneData.Data, cod);
        }
        public static string GetTarga(OneData data, int cod)
        {
            // A zero code gives an empty string without a query. Exceptions here are not caught,
            // unlike in Leggi.
            if (cod == 0) return "";
            // Compone SQL
            string sql = "SELECT Targa FROM TbMag";
            sql += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND Cod = " + Conversions.ToSql(cod);
            return data.ExecuteScalarString(sql);
        }
        public static string GetTarga(int cod)
        {
            return TbMag.GetTarga(OneData.Data, cod);
        }

        #endregion

        #region "Metodi delle liste"

        public static ArrayList GetList(OneData data)
        {
            // Lists the current company's rows.
            return TbMag.GetList(Shared.AZIENDA, data);
        }

        /// <summary>
        /// Taking az explicitly lets a caller list the rows of a company other than the current
        /// one.
        /// </summary>
        public static ArrayList GetList(int az, OneData data)
        {
            // Crea il risultato
            ArrayList risultato = new ArrayList();
            try
            {
                // Compone query
                string sql = "SELECT Cod, Des, Targa FROM TbMag ";
                sql += "WHERE Az = " + Conversions.ToSql(az);
                sql += " ORDER BY Cod";
                // Esegue la query
                using (DbDataReader rs = data.ExecuteReader(sql))
                {
                    while (rs.Read())
                    {
                        // Crea l'elemento del combobox
                        Shared.ComboBoxClass newCb = new Shared.ComboBoxClass();
                        // The combo item stores the code as text.
                        newCb.Cod = Conversions.ToInt(rs, "Cod").ToString();
                        string targa = Conversions.ToString(rs, "Targa");
                        // For example, Des "Van" with Targa "AB123" gives "Van [AB123]", and an
                        // empty Targa leaves just "Van".
                        newCb.Des = Conversions.ToString(rs, "Des") + (targa != string.Empty ? " [" + targa + "]" : string.Empty);

                        // Inserisce il record
                        risultato.Add(newCb);
                    }
                }
            }
            // Verifica eventuali anomalie
            catch (Exception ex)
            {
                // The owner is null because the method is static. The list returned still holds
                // the rows read before the failure.
                Shared.HandleError(null, ex);
            }
            return risultato;
        }

        #endregion
    }
}
