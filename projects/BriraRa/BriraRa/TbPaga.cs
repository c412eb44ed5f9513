/*
 * Holds one TbPaga row of the current company in public fields and reads it by code. Static
 * helpers pick a code, describe it or read its Sco without needing an instance. Each instance
 * keeps the connection given at construction, which defaults to OneData.Data. Azzera sets the
 * fields to empty strings and zero at construction, and again when Leggi finds no row.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using LorleTec.Core;

namespace BriraRa
{
    public class TbPaga
    {
        public string Cod;
        public string Des;
        public byte Tipo;
        public decimal Sco;

        private OneData data;

        public TbPaga()
            : this(OneData.Data)
        {
        }

        public TbPaga(OneData data)
        {
            this.data = data;
            this.Azzera();
        }

        #region Static Methods

        /// <summary>
        /// Returns the Cod of the row picked in the dialog, or an empty string when it is not
        /// confirmed. The pushed form is popped on both paths.
        /// </summary>
        public static string Zoom()
        {
            ProfileGrid pg1 = ProfileGrid.SimpleTable("TbPaga");
            pg1.AddField("Sco", "Sco %");
            string sql = "SELECT " + pg1.GetFieldListForSqlSelect() + " FROM TbPaga WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);

            frmZoom f = (frmZoom)Shared.fs.PushForm(typeof(frmZoom), pg1, sql);
            f.saveFunctionName = "TbPaga";
            if (f.ShowDialog() == DialogResult.OK)
            {
                DataRow value = f.GetSelectedValue();
                Shared.fs.Pop();
                return Conversions.ToString(value, "Cod");
            }
            Shared.fs.Pop();
            return string.Empty;
        }

        public static string Decodifica(OneData data, string cod)
        {
            // An empty code or "0" counts as no code and skips the query.
            if (String.IsNullOrEmpty(cod) || cod == "0")
                return "<INESISTENTE>";

            return OneData.Decodifica(data, "TBPAGA", "Cod", cod);
        }

        public static string Decodifica(string cod)
        {
            return Decodifica(OneData.Data, cod);
        }

        public static decimal GetSco(OneData data, string cod)
        {
            // Follows the same no-code rule as Decodifica and returns 0 without a query.
            if (String.IsNullOrEmpty(cod) || cod == "0")
                return 0;

            string sql = "SELECT Sco FROM TbPaga";
            sql += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) +
                   " AND Cod = " + Conversions.ToSql(cod);

            return data.ExecuteScalarDecimal(sql);
        }

        public static decimal GetSco(string cod)
        {
            return GetSco(OneData.Data, cod);
        }

        #endregion

        #region General Methods

        public bool Leggi(string cod)
        {
            // Cod is overwritten first, so after a miss Azzera clears it rather than leaving the
            // requested code.
            this.Cod = cod;
            return this.Leggi();
        }

        public bool Leggi()
        {
            // With no code there is nothing to look up, so the fields are reset and the result is
            // false.
            if (String.IsNullOrEmpty(this.Cod))
            {
                this.Azzera();
                return false;
            }

            string sql;
            try
            {
                sql = "SELECT Cod, Des, Tipo, Sco FROM TbPaga ";
                sql += "WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND ";
                sql += "Cod = " + Conversions.ToSql(this.Cod);

                using (DbDataReader dr = this.data.ExecuteReader(sql))
                {
                    // On a hit every field, Cod included, is replaced by the stored values.
                    if (dr.Read())
                    {
                        this.Cod = Conversions.ToString(dr, "Cod");
                        this.Des = Conversions.ToString(dr, "Des");
                        this.Tipo = Conversions.ToByte(dr, "Tipo");
                        this.Sco = Conversions.ToDecimal(dr, "Sco");

                        return true;
                    }
                    else
                        this.Azzera();
                }
            }
            catch (Exception e)
            {
                // After an error the method falls through to return false without a reset, so the
                // fields may still hold values read before the failure.
                Shared.HandleError(this, e);
            }

            return false;
        }

        private void Azzera()
        {
            this.Cod = String.Empty;
            this.Des = String.Empty;
            this.Tipo = 0;
            this.Sco = 0;
        }

        #endregion
    }
}
