/*
 * Reads, updates, inserts and deletes single payment rows of the ScadenPag table. Each row is
 * identified by the five-part key Az, Anno, CodAge, Nr, Riga. KeyScadenPag holds only the key:
 * GetSQLString turns it into a WHERE condition of literal values, GetDT and Get load the matching
 * row into a new ScadenPag, and Delete removes it with a parameterized command. ScadenPag adds the
 * row's data fields and the write side, where Write goes only through Update, so a row must be
 * created with Insert before Write can change it. Every statement runs through the shared
 * OneData.Data connection.
 */
using System;

using System.Data;
using System.Data.Common;

using LorleTec.Core;

using BriraRa.Extensions;

namespace BriraRa
{
    /// <summary>
    /// Key of one ScadenPag row: the numeric parts start at 0 and CodAge at null until set, and
    /// every statement built from an instance matches on all five parts together.
    /// </summary>
    public class KeyScadenPag
    {
        public short Az = 0;
        public short Anno = 0;
        public string CodAge;
        public int Nr = 0;
        public short Riga = 0;

        public KeyScadenPag() { }
               
        public KeyScadenPag(short Az, short Anno, string CodAge, int Nr, short Riga)
        {
            this.Az     = Az;
            this.Anno   = Anno;
            this.CodAge = CodAge;
            this.Nr     = Nr;
            this.Riga   = Riga;
        }
                
        /// <summary>
        /// Each key part is rendered through Conversions.ToSql and joined with and; the text is
        /// used both by GetDT and by ScadenPag.Update, so changing it changes which rows both of
        /// them read and write.
        /// </summary>
        public string GetSQLString()
        {
            string sql = "Az = " + Conversions.ToSql(this.Az) + " and ";
            sql += "Anno = " + Conversions.ToSql(this.Anno) + " and ";
            sql += "CodAge = " + Conversions.ToSql(this.CodAge) + " and ";
            sql += "Nr = " + Conversions.ToSql(this.Nr) + " and ";
            sql += "Riga = " + Conversions.ToSql(this.Riga);
            return sql;
        }

        /// <summary>
        /// The key column is selected as Nr here, matching the WHERE condition built by GetSQLString
        /// which filters on Nr.
        /// </summary>
        public DataTable GetDT()
        {
            // Get reads the data columns by these names, so the list and the reads in Get have to
            // stay in step; Guid is selected but Get doesn't copy it.
            string fields = "";
            fields += "Az, Anno, CodAge, Nr, Riga, ";
            fields += "Guid, StaRec, DataIns, DataMod, UidIns, UidMod, ";
            fields += "AnaTipo, AnaCod, CodDest, ";
            fields += "Segno, DataPag, ImpPag, ImpAbb, Saldo, PagDaCont, ";
            fields += "ScaAnno, ScaSerie, ScaNum, ScaRata ";

			string sql = "SELECT " + fields + " FROM ScadenPag WHERE " + GetSQLString();
            return OneData.Data.Execute(sql);
        }

        /// <summary>
        /// Returns a new ScadenPag built from the first matching row, or null when no row matches.
        /// </summary>
        public ScadenPag Get()
        {
            try
            {
                using (DataTable dt = GetDT())
                {
                    if (dt == null || dt.Rows.Count == 0)
                        return null;

                    DataRow dr = dt.Rows[0];

                    // Key fields are copied from this instance rather than from the row.
                    ScadenPag pag = new ScadenPag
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
                        ScaRata = Conversions.ToByte(dr, "ScaRata")
                    };

                    return pag;
                }
            }
            catch (Exception)
            {
                // Any exception while loading is also turned into null, so a caller sees a
                // database error the same way as a missing row.
                return null;
            }
        }
        /// <summary>
        /// Returns true only when exactly one row was removed; on an exception the error is passed
        /// to Shared.HandleError and the result is false.
        /// </summary>
        public bool Delete()
        {
            try
            {
                string cmd = "DELETE FROM ScadenPag WHERE ";
                // The question marks are unnamed, so the parameters line up with them by the order
                // they are added: @p1 to @p5 must follow Az, Anno, CodAge, Nr, Riga as written
                // here.
                cmd += "Az=? AND Anno=? AND CodAge=? AND Nr=? AND Riga=? ";
                DbCommand command = OneData.Data.GetCommand();
                command.AddParameter("@p1", System.Data.DbType.Int16);
                command.AddParameter("@p2", System.Data.DbType.Int16);
                command.AddParameter("@p3", System.Data.DbType.String, 5);
                command.AddParameter("@p4", System.Data.DbType.Int32);
                command.AddParameter("@p5", System.Data.DbType.Int16);
                command.SetParameterValue("@p1", Az);
                command.SetParameterValue("@p2", Anno);
                command.SetParameterValue("@p3", CodAge);
                command.SetParameterValue("@p4", Nr);
                command.SetParameterValue("@p5", Riga);

                command.CommandText = cmd;
                return command.ExecuteNonQuery() == 1;
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
                return false;
            }
        }
    }

    /// <summary>
    /// One full ScadenPag row: the inherited key plus the audit fields, the account fields AnaTipo,
    /// AnaCod and CodDest, the payment fields and the four Sca fields.
    /// </summary>
    public class ScadenPag : KeyScadenPag
    {
        // TbScadenPag
        public byte StaRec = 0;
        /// <summary>
        /// Dates start at DateTime.MinValue until they are set or loaded.
        /// </summary>
        public DateTime DataIns = DateTime.MinValue;
        public DateTime DataMod = DateTime.MinValue;
        public string UidIns;
        public string UidMod;
        public string Segno;
        public DateTime DataPag = DateTime.MinValue;
        public decimal ImpPag = 0;
        public decimal ImpAbb = 0;
        public string Saldo;
        public string PagDaCont;

        public string AnaTipo;
        public int AnaCod = 0;
        public string CodDest;

        public short ScaAnno = 0;
        public string ScaSerie;
        public int ScaNum = 0;
        public short ScaRata = 0;
                
        public ScadenPag(short Az, short Anno, string CodAge, int Nr, short Riga) : base(Az, Anno, CodAge, Nr, Riga) { }
        public ScadenPag() { }

        
        /// <summary>
        /// Only updates an existing row and returns false when none matches the key; it never
        /// inserts.
        /// </summary>
        public bool Write()
        {
            return this.Update();
        }

        /// <summary>
        /// Ignores this instance and returns whatever keyPag.Get loads, which is null when the row
        /// is missing or the load fails.
        /// </summary>
        public ScadenPag Read(KeyScadenPag keyPag)
        {
            return keyPag.Get();
        }

        /// <summary>
        /// Writes the values as literals from Conversions.ToSql and returns true when exactly one
        /// row was inserted; DataMod and UidMod are not among the columns.
        /// </summary>
        public bool Insert()
        {
            string sql = "INSERT INTO ScadenPag (";
            sql += "Az, Anno, CodAge, Nr, Riga, ";
            sql += "Guid, StaRec, DataIns, UidIns, ";
            sql += "AnaTipo, AnaCod, CodDest, ";
            sql += "Segno, DataPag, ImpPag, ImpAbb, Saldo, PagDaCont, ";
            sql += "ScaAnno, ScaSerie, ScaNum, ScaRata ";

            sql += ") VALUES( ";
            // The Az column takes Shared.AZIENDA, not this instance's Az, so the stored row
            // belongs to the shared company whatever Az holds.
            sql += Conversions.ToSql(Shared.AZIENDA) + ", ";
            sql += Conversions.ToSql(this.Anno) + ", ";
            sql += Conversions.ToSql(this.CodAge) + ", ";
            sql += Conversions.ToSql(this.Nr) + ", ";
            sql += Conversions.ToSql(this.Riga) + ", ";
            // A new Guid is generated on every insert and is not kept in the object.
            sql += Conversions.ToSql(Guid.NewGuid()) + ", ";
            sql += Conversions.ToSql(this.StaRec) + ", ";
            sql += Conversions.ToSql(this.DataIns) + ", ";
            sql += Conversions.ToSql(this.UidIns) + ", ";

            sql += Conversions.ToSql(this.AnaTipo) + ", ";
            sql += Conversions.ToSql(this.AnaCod) + ", ";
            sql += Conversions.ToSql(this.CodDest) + ", ";

            sql += Conversions.ToSql(this.Segno) + ", ";
            sql += Conversions.ToSql(this.DataPag) + ", ";
            sql += Conversions.ToSql(this.ImpPag) + ", ";
            sql += Conversions.ToSql(this.ImpAbb) + ", ";
            sql += Conversions.ToSql(this.Saldo) + ", ";
            sql += Conversions.ToSql(this.PagDaCont) + ", ";
            sql += Conversions.ToSql(this.ScaAnno) + ", ";
            sql += Conversions.ToSql(this.ScaSerie) + ", ";
            sql += Conversions.ToSql(this.ScaNum) + ", ";
            sql += Conversions.ToSql(this.ScaRata) + ")";

            try
            {
                return OneData.Data.ExecuteNonQuery(sql) == 1;
            }
            catch (Exception ex)
            {
                // Errors reach the caller; Insert doesn't turn them into a result the way Get and
                // Delete do.
                throw ex;
            }
        }
        /// <summary>
        /// Rewrites every non-key column except the insert audit fields for the row matching this
        /// key; returns true only when exactly one row changed, and errors reach the caller.
        /// </summary>
        public bool Update()
        {            
            try
            {
                string cmd = "UPDATE ScadenPag SET ";
                cmd += "StaRec=?, DataMod=?, UidMod=?, ";
                cmd += "AnaTipo=?, AnaCod=?, CodDest=?, ";
                cmd += "Segno=?,  DataPag=?, ImpPag=?, ImpAbb=?, Saldo=?, PagDaCont=?, ";
                cmd += "ScaAnno=?, ScaSerie=?, ScaNum=?, ScaRata=? ";

                // The SET values are parameters, while the WHERE part is the literal condition
                // from GetSQLString, so only the sixteen placeholders before it take parameters.
                cmd += "WHERE " + GetSQLString();
                DbCommand command = OneData.Data.GetCommand();
                // Parameters are added in the order of the question marks, from @p1 for StaRec to
                // @p16 for ScaRata; a new column needs its parameter inserted at the same
                // position.
                command.AddParameter("@p1", System.Data.DbType.Byte);
                command.AddParameter("@p2", System.Data.DbType.DateTime);
                // The sizes set each string parameter's declared length: 20 for UidMod, 1 for the
                // single-character fields and 2 for ScaSerie.
                command.AddParameter("@p3", System.Data.DbType.String, 20);
                command.AddParameter("@p4", System.Data.DbType.String, 1);
                command.AddParameter("@p5", System.Data.DbType.Int32);
                command.AddParameter("@p6", System.Data.DbType.String, 1);
                command.AddParameter("@p7", System.Data.DbType.String, 1);
                command.AddParameter("@p8", System.Data.DbType.DateTime);

                command.AddParameter("@p9", System.Data.DbType.Decimal);
                command.AddParameter("@p10", System.Data.DbType.Decimal);
                command.AddParameter("@p11", System.Data.DbType.String, 1);
                command.AddParameter("@p12", System.Data.DbType.String, 1);

                command.AddParameter("@p13", System.Data.DbType.Int16);
                command.AddParameter("@p14", System.Data.DbType.String, 2);
                command.AddParameter("@p15", System.Data.DbType.Int32);
                command.AddParameter("@p16", System.Data.DbType.Int16);

                command.SetParameterValue("@p1", this.StaRec);
                // The table's DataMod gets the current time, while this object's DataMod field
                // keeps its old value.
                command.SetParameterValue("@p2", DateTime.Now);                
                command.SetParameterValue("@p3", this.UidMod);
                command.SetParameterValue("@p4", this.AnaTipo);
                command.SetParameterValue("@p5", AnaCod);
                command.SetParameterValue("@p6", CodDest);
                command.SetParameterValue("@p7", this.Segno);
                command.SetParameterValue("@p8", this.DataPag);
                command.SetParameterValue("@p9", this.ImpPag);
                command.SetParameterValue("@p10", this.ImpAbb);
                command.SetParameterValue("@p11", this.Saldo);
                command.SetParameterValue("@p12", this.PagDaCont);
                command.SetParameterValue("@p13", this.ScaAnno);
                command.SetParameterValue("@p14", this.ScaSerie);
                command.SetParameterValue("@p15", this.ScaNum);
                command.SetParameterValue("@p16", this.ScaRata);

                command.CommandText = cmd;
                return command.ExecuteNonQuery() == 1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
