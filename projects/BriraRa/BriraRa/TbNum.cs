/*
 * Keeps running numbers in the TbNum table. There is one row per key of Az, Tipo, Cod1, Cod2 and
 * Cod3, and it holds the last number used in Nr and the date of its last change in Data. KeyTbNum
 * reads a row by key and gives the next free number, while TbNum holds the loaded values and
 * writes them back. UpdateNextNr adds one to Nr and saves through Write, which tries Update first
 * and falls back to Insert when no row was changed. So a new TbNum on a key with no row stores 1
 * as its first number.
 */
using System;

using System.Data;
using System.Data.Common;

using LorleTec.Core;

namespace BriraRa
{
    public class KeyTbNum
    {
        public short    Az;
        public string   Tipo;
        public string   Cod1;
        public string   Cod2;
        public int      Cod3;

        public KeyTbNum() { }
      
        public KeyTbNum(short Az, string Tipo, string Cod1, string Cod2, int Cod3)
        {
            this.Az     = Az;
            this.Tipo   = Tipo;
            this.Cod1   = Cod1;
            this.Cod2   = Cod2;
            this.Cod3   = Cod3;
        }

        /// <summary>
        /// Returns one more than the stored Nr, or 1 when the key has no row; a stored Nr of 41
        /// gives 42. Nothing is written here, so the number isn't held until it is saved.
        /// </summary>
        public int GetNextNr()
        {
            TbNum tbNum = Get();
            if (tbNum == null)
                return 1;
            else
                return tbNum.Nr + 1;
        }

        #region Funzioni di classe - si riferiscono alla riga tbNum in corso (chiave)

        /// <summary>
        /// Builds the WHERE condition from all five key parts as literals through
        /// Conversions.ToSql; Get and Update both use it.
        /// </summary>
        public string GetSQLString()
        {
            string sql = "Az = " + Conversions.ToSql(Az) + " and ";
            sql += "Tipo = " + Conversions.ToSql(Tipo) + " and ";
            sql += "Cod1 = " + Conversions.ToSql(Cod1) + " and ";
            sql += "Cod2 = " + Conversions.ToSql(Cod2) + " and ";
            sql += "Cod3 = " + Conversions.ToSql(Cod3);

            return sql;
        }

        /// <summary>
        /// Loads the row for this key into a new TbNum, or returns null when there is none;
        /// exceptions reach the caller.
        /// </summary>
        public TbNum Get()
        {
            string selectList =
					  "StaRec, "
					+ "DataIns, "
					+ "DataMod, "
					+ "UidIns, "
					+ "UidMod, "
					+ "Nr, "
					+ "Data";
			string sql = "SELECT " + selectList + " FROM TbNum WHERE " + GetSQLString();

            try
            {
                using (DataTable dt = OneData.Data.Execute(sql))
                {
                    if (dt == null || dt.Rows.Count == 0)
                        return null;

                    DataRow dr = dt.Rows[0];

                    // Key values come from this instance, the other fields from the row.
                    TbNum tbNum = new TbNum(this.Az, this.Tipo, this.Cod1, this.Cod2, this.Cod3,
											Conversions.ToByte(dr, "StaRec")
											, Conversions.ToDate(dr, "DataIns")
											, Conversions.ToDate(dr, "DataMod")
											, Conversions.ToString(dr, "UidIns")
											, Conversions.ToString(dr, "UidMod")
											, Conversions.ToInt(dr, "Nr")
											, Conversions.ToDate(dr, "Data")
							);

                    return tbNum;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }

    public class TbNum : KeyTbNum
    {
        public byte     StaRec  = (byte)0;
        public DateTime DataIns = DateTime.MinValue;
        public DateTime DataMod = DateTime.MinValue;
        public string   UidIns;
        public string   UidMod;
        public int    Nr;
        public DateTime Data    = DateTime.MinValue;

        public TbNum(short Az, string Tipo, string Cod1, string Cod2, int Cod3) : base(Az, Tipo, Cod1, Cod2, Cod3) { }
        
        public TbNum(
			short   Az, 
			string  Tipo, 
			string  Cod1, 
			string  Cod2, 
			int     Cod3,
			

			byte    StaRec, 
			DateTime DataIns, 
			DateTime DataMod, 
			string UidIns, 
            string UidMod, 
			Int32 Nr, 
			DateTime Data
		) : base(Az, Tipo, Cod1, Cod2, Cod3)
        {
            this.StaRec     = StaRec;
            this.DataIns    = DataIns;
            this.DataMod    = DataMod;
            this.UidIns     = UidIns;
            this.UidMod     = UidMod;
			this.Nr  = Nr;
			this.Data  = Data;
        }
        
        #region Funzioni di classe - si riferiscono alla riga tbNum in corso (completa)

        /// <summary>
        /// Copies the stored values into this object and returns whether the row exists; when it
        /// doesn't, the fields keep their current values.
        /// </summary>
        public bool Read()
        {
            TbNum tbNum = Get();
            if (tbNum != null)
            {
                StaRec = tbNum.StaRec;
                DataIns    = tbNum.DataIns;
                DataMod    = tbNum.DataMod;
                UidIns = tbNum.UidIns;
                UidMod = tbNum.UidMod;
				Nr = tbNum.Nr;
				Data = tbNum.Data;
            }
            return tbNum != null;
        }

        /// <summary>
        /// Stamps Data with today's date and updates the row; when Update changes no row (or more
        /// than one), uid becomes the inserting user and a new row is inserted.
        /// </summary>
        public bool Write(string uid)
        {
            this.Data = DateTime.Now.Date;

            bool result = Update();

            if (!result)
            {
                UidIns = uid;
                result = Insert();
            }
            return result;
        }

        // Sul database mobile non c'e' il trigger che effettua gli update per la riga corrente
        // Quindi i campi di data e utente di modifica devono essere aggiornati a programma
        public bool Update()
        {
            // DataMod is set on the object before the statement runs, so it holds the new time
            // even when no row is updated.
            this.DataMod = DateTime.Now;

            string sql = "UPDATE TbNum SET ";
                    sql += "StaRec = " + Conversions.ToSql(this.StaRec) + ", ";
                    sql += "DataMod = " + Conversions.ToSql(this.DataMod) + ", ";
                    sql += "UidMod = " + Conversions.ToSql(this.UidMod) + ", ";
                    sql += "Nr = " + Conversions.ToSql(this.Nr) + ", ";
                    sql += "Data = " + Conversions.ToSql(this.Data) + " ";
            sql += "WHERE " + GetSQLString();

            try
            {
                // True only when exactly one row changed; Write relies on this to decide whether
                // to insert.
                return OneData.Data.ExecuteNonQuery(sql) == 1;                
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Inserts this object as a new row with DataIns set to now and a new Guid; DataMod and
        /// UidMod are not written.
        /// </summary>
        public bool Insert()
        {
            this.DataIns = DateTime.Now;

            string sql = "INSERT INTO TbNum ( ";
            sql += "Az, Tipo, Cod1, Cod2, Cod3, Guid, StaRec, DataIns, UidIns, Nr, Data ";
            sql += ") VALUES ( ";
            sql += Conversions.ToSql(this.Az) + ", ";
            sql += Conversions.ToSql(this.Tipo) + ", ";
            sql += Conversions.ToSql(this.Cod1) + ", ";
            sql += Conversions.ToSql(this.Cod2) + ", ";
            sql += Conversions.ToSql(this.Cod3) + ", ";
            sql += Conversions.ToSql(Guid.NewGuid()) + ", ";
            sql += Conversions.ToSql(this.StaRec) + ", ";
            sql += Conversions.ToSql(this.DataIns) + ", ";
            sql += Conversions.ToSql(this.UidIns) + ", ";
            sql += Conversions.ToSql(this.Nr) + ", ";
            sql += Conversions.ToSql(this.Data);
            sql += ")";

            try
            {
                return OneData.Data.ExecuteNonQuery(sql) == 1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }        

        /// <summary>
        /// Records uid as the changing user, adds one to Nr and saves. Nr is taken from this
        /// object, so it should already hold the stored number, as after Read or Get: a stored 41
        /// is written back as 42.
        /// </summary>
        public bool UpdateNextNr(string uid)
        {
            this.UidMod = uid;
			this.Nr++;
            return this.Write(uid);
        }
        #endregion
    }
}
