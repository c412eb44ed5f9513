/*
 * Reads records of the TbMag table for the current company (Shared.Shared.AZIENDA), looked up by
 * numeric code. An instance is loaded through Leggi(cod), which fills the public fields, or resets
 * them through Azzera when the code is 0 or no row matches. Static helpers return a record's
 * description, its Targa alone, or all records of a company as combo-box items. Each helper has an
 * overload that uses OneData.Data as the default connection.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Windows.Forms;
using LorleTec.Core.Data.ADO;
using Core = LorleTec.Core;

namespace BriraRa
{
    public class TbMag
    {
        /// <summary>
        /// Key of the record. Leggi also uses it as input, and it is set back to 0 when nothing is
        /// found.
        /// </summary>
        public int Cod;
        public string Des = default(string);
        public string Targa = default(string);
        public string PropSerie = default(string);
		public byte Starec;

		public TbMag()
		{}

		public bool Leggi(int cod)
		{
			Cod = cod;
			return Leggi();
		}

        /// <summary>
        /// Returns true only when a row was read. On an exception the error goes to HandleError and
        /// false is returned without calling Azzera, so the fields keep whatever values they had.
        /// </summary>
        private bool Leggi()
        {
            if (Cod == 0)
            {
                Azzera();
                return false;
            }
            try
            {
                string sSQL = "SELECT Cod, Des, Targa, PropSerie, Starec FROM TbMag ";
                // The company filter means the same Cod under another company never matches.
                sSQL += "WHERE Az = " + Core.Conversions.ToSql((int)Shared.Shared.AZIENDA);
                sSQL += " AND Cod = " + Core.Conversions.ToSql(Cod);
                using (DbDataReader dr = OneData.Data.ExecuteReader(sSQL))
                {
                    if (dr.Read())
                    {
                        Des = Core.Conversions.ToString(dr, "Des");
                        Targa = Core.Conversions.ToString(dr, "Targa");
                        PropSerie = Core.Conversions.ToString(dr, "PropSerie");
                        Starec = Core.Conversions.ToByte(dr, "Starec");
                        return true;
                    }
                    // No matching row: every field is reset so that values from an earlier read do
                    // not remain.
                    Azzera();
                }
            }
            catch (Exception ex)
            {
                Shared.Shared.HandleError(this, ex);
            }
            return false;

        }

        private void Azzera()
        {
            Cod = 0;
            Des = String.Empty;
            Targa = String.Empty;
            PropSerie = String.Empty;
            // Starec goes back to FlagStarec.Normale rather than to zero.
            Starec = Shared.Shared.FlagStarec.Normale;
        }

        /// <summary>
        /// Code 0 returns the marker text without querying. Any other code is looked up through
        /// OneData.Decodifica on table TBMAG, column Cod.
        /// </summary>
        public static string Decodifica(OneData data, int cod)
        {
            if (cod == 0)
            {
                return "<INESISTENTE>";
            }
            return OneData.Decodifica(data, "TBMAG", "Cod", cod);
        }

        public static string Decodifica(int cod)
        {
            return TbMag.Decodifica(OneData.Data, cod);
        }

        /// <summary>
        /// Code 0 returns an empty string without a query.
        /// </summary>
        public static string GetTarga(OneData data, int cod)
        {
            if (cod == 0)
            {
                return "";
            }
            string sSQL = "SELECT Targa FROM TbMag";
            sSQL += " WHERE Az = " + Core.Conversions.ToSql((int)Shared.Shared.AZIENDA);
            sSQL += " AND Cod = " + Core.Conversions.ToSql(cod);
            return data.ExecuteScalarString(sSQL);
        }

        public static string GetTarga(int cod)
        {
            return GetTarga(OneData.Data, cod);
        }

        public static ArrayList GetList(OneData data)
        {
            return GetList((int)Shared.Shared.AZIENDA, data);
        }

        /// <summary>
        /// Items come out ordered by Cod, with Cod stored as text. Des gets " [Targa]" appended
        /// when Targa is not empty, e.g. Des "Centrale" with Targa "AB123" becomes "Centrale
        /// [AB123]". On an error the items collected so far are still returned.
        /// </summary>
        public static ArrayList GetList(int az, OneData data)
        {
            ArrayList list = new ArrayList();
            try
            {
                string sSQL = "SELECT Cod, Des, Targa FROM TbMag ";
                sSQL += "WHERE Az = " + Core.Conversions.ToSql(az);
                sSQL += " ORDER BY Cod";
                using (DbDataReader dr = data.ExecuteReader(sSQL))
                {
                    while (dr.Read())
                    {
                        Shared.Shared.ComboBoxClass cmbItem = new Shared.Shared.ComboBoxClass();
                        cmbItem.Cod = Core.Conversions.ToInt(dr, "Cod").ToString();
                        string sTarga = Core.Conversions.ToString(dr, "Targa");
                        cmbItem.Des = Core.Conversions.ToString(dr, "Des") +
                            (sTarga != String.Empty ? " [" + sTarga + "]" : String.Empty);
                        list.Add(cmbItem);
                    }
                }
            }
            catch (Exception ex)
            {
                Shared.Shared.HandleError(null, ex);
            }
            return list;
        }
    }
}
