/*
 * Reads or deletes one ScadenPag row identified by its five key fields Az, Anno, CodAge, Nr and
 * Riga. GetSQLString turns the key into a WHERE condition, GetDT runs a fixed column list under
 * that condition through OneData.Data, and Get maps the first returned row into a ScadenPag.
 * Delete does not reuse that condition; it binds the same five values as positional command
 * parameters.
 */
using System;
using System.Data;
using System.Data.Common;
using LorleTec.Core;
using BriraRa.Extensions;

namespace BriraRa
{
    /// <summary>
    /// Chiave di ricerca per ScadenPag
    /// </summary>
    public class KeyScadenPag
    {
        /// <summary>
        /// Together these fields form the key of one payment row. Nr maps to the Nr column.
        /// </summary>
        public short Az;
        public short Anno;
        public string CodAge;
        public int Nr;
        public short Riga;

        /// <summary>
        /// Leaves the numeric key fields at zero and CodAge at null, so they must be assigned
        /// before GetSQLString, Get or Delete build a meaningful key.
        /// </summary>
        public KeyScadenPag()
        {
        }

        public KeyScadenPag(short Az, short Anno, string CodAge, int Nr, short Riga)
        {
            this.Az = Az;
            this.Anno = Anno;
            this.CodAge = CodAge;
            this.Nr = Nr;
            this.Riga = Riga;
        }

        /// <summary>
        /// Returns only the condition, without a leading WHERE, so GetDT can append it. Each value
        /// passes through Conversions.ToSql, which renders it as an SQL literal, and the five terms
        /// are joined with "and" in key order.
        /// </summary>
        public string GetSQLString()
        {
            string sql = "Az = " + Conversions.ToSql(Az) + " and ";
            sql += "Anno = " + Conversions.ToSql(Anno) + " and ";
            sql += "CodAge = " + Conversions.ToSql(CodAge) + " and ";
            sql += "Nr = " + Conversions.ToSql(Nr) + " and ";
            sql += "Riga = " + Conversions.ToSql(Riga);
            return sql;
        }

        /// <summary>
        /// Restituisce datatable
        /// </summary>
        public DataTable GetDT()
        {
            string fields = "";
            fields += "Az, Anno, CodAge, Nr, Riga, ";
            fields += "Guid, StaRec, DataIns, DataMod, UidIns, UidMod, ";
            fields += "AnaTipo, AnaCod, CodDest, ";
            fields += "Segno, DataPag, ImpPag, ImpAbb, Saldo, PagDaCont, ";
            fields += "ScaAnno, ScaSerie, ScaNum, ScaRata ";

            string sql = "SELECT " + fields + " FROM ScadenPag";
            sql += " WHERE " + GetSQLString();

            // The selected columns match the names that Get reads back from the row, so a column
            // renamed here must also be renamed in Get.
            return OneData.Data.Execute(sql);
        }

        /// <summary>
        /// Return ScadenPag
        /// </summary>
        public ScadenPag Get()
        {
            try
            {
                using (DataTable dt = GetDT())
                {
                    // No matching row gives null, the same result as a failure, so a caller cannot
                    // tell a missing row from an error.
                    if (dt == null || dt.Rows.Count == 0)
                        return null;

                    // Only the first row is read; with all five key fields in the condition at
                    // most one row is expected.
                    DataRow dr = dt.Rows[0];
                    // The key fields are copied from this object rather than read from the row,
                    // and every other value goes through a Conversions helper named after the
                    // target type.
                    ScadenPag item = new ScadenPag()
                    {
                        Az = this.Az,
                        Anno = this.Anno,
                        CodAge = this.CodAge,
                        Nr = this.Nr,
                        Riga = this.Riga,
                        StaRec = Conversions.ToByte(dr, "StaRec"),
                        DataIns = Conversions.ToDate(dr, "DataIns"),
                        DataMod = Conversions.ToDate(dr, "DataMod"),
                        UidIns = Conversions.ToString(dr, "UidIns"),
                        UidMod = Conversions.ToString(dr, "UidMod"),
                        AnaTipo = Conversions.ToString(dr, "AnaTipo"),
                        AnaCod = Conversions.ToInt(dr, "AnaCod"),
                        CodDest = Conversions.ToString(dr, "CodDest"),
                        Segno = Conversions.ToString(dr, "Segno"),
                        DataPag = Conversions.ToDate(dr, "DataPag"),
                        ImpPag = Conversions.ToDecimal(dr, "ImpPag"),
                        ImpAbb = Conversions.ToDecimal(dr, "ImpAbb"),
                        Saldo = Conversions.ToString(dr, "Saldo"),
                        PagDaCont = Conversions.ToString(dr, "PagDaCont"),
                        ScaAnno = Conversions.ToShort(dr, "ScaAnno"),
                        ScaSerie = Conversions.ToString(dr, "ScaSerie"),
                        ScaNum = Conversions.ToInt(dr, "ScaNum"),
                        ScaRata = Conversions.ToByte(dr, "ScaRata"),
                    };
                    return item;

                }
            }
            catch (Exception)
            {
                // Any exception from the query or a conversion is swallowed here and yields null,
                // unlike Delete, which reports its errors through Shared.HandleError.
                return null;
            }
        }

        /// <summary>
        /// Cancella la scadenza
        /// </summary>
        public bool Delete()
        {
            try
            {
                // Elimina
                string sql = "DELETE FROM ScadenPag WHERE ";
                // The ? placeholders are bound by position, so the AddParameter calls below must
                // stay in the same order as the columns here; the names @p1 to @p5 only serve to
                // set the values.
                sql += "Az=? AND Anno=? AND CodAge=? AND Nr=? AND Riga=? ";
                DbCommand cmd = OneData.Data.GetCommand();
                cmd.AddParameter("@p1", DbType.Int16);
                cmd.AddParameter("@p2", DbType.Int16);
                // CodAge is the only text parameter and is declared with a size of 5.
                cmd.AddParameter("@p3", DbType.String, 5);
                cmd.AddParameter("@p4", DbType.Int32);
                cmd.AddParameter("@p5", DbType.Int16);
                cmd.SetParameterValue("@p1", Az);
                cmd.SetParameterValue("@p2", Anno);
                cmd.SetParameterValue("@p3", CodAge);
                cmd.SetParameterValue("@p4", Nr);
                cmd.SetParameterValue("@p5", Riga);
                cmd.CommandText = sql;
                // Reports success only when exactly one row was removed; no match or more than one
                // affected row returns false.
                return cmd.ExecuteNonQuery() == 1;
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
                return false;
            }
        }
    }
}
