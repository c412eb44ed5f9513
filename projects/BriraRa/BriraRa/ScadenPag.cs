/*
 * Maps one ScadenPag table row onto public fields and writes it back to the database. Insert
 * builds a literal SQL string from the fields through Conversions.ToSql. Update sends a
 * parameterised command whose WHERE clause comes from the inherited GetSQLString, and Write simply
 * delegates to Update. The key fields Az, Anno, CodAge, Nr and Riga come from the base
 * KeyScadenPag and are set through the five-argument constructor. Both writes report success only
 * when exactly one row is affected.
 */
using System;
using static BriraRa.OneData;
using BriraRa;
using BriraRa.Extensions;
using LorleTec.Core;

namespace BriraRa
{
	/// <summary>
	/// DataRow's strongly-typed for ScadenPag
	/// </summary>
	public class ScadenPag : KeyScadenPag 
	{
		#region Fields
		/// <summary>Stato per singolo record</summary>
		public byte StaRec;

		/// <summary>Data di inserimento record</summary>
		public DateTime DataIns;

		/// <summary>Data di modifica record</summary>
		public DateTime DataMod;

		/// <summary>Utente di inserimento record</summary>
		public String UidIns;

		/// <summary>Utente di modifica record</summary>
		public String UidMod;

		/// <summary>Segno della partita</summary>
		public String Segno;

		/// <summary>Data del pagamento</summary>
		public DateTime DataPag;

		/// <summary>Importo del pagamento</summary>
		public decimal ImpPag;

		/// <summary>Importo abbuoni</summary>
		public decimal ImpAbb;

		public String Saldo;

		/// <summary>Flag per pagamenti dai quali poter attingere</summary>
		public String PagDaCont;

		/// <summary>
		/// Update binds AnaTipo, CodDest, Segno, Saldo and PagDaCont as strings of length 1, and
		/// ScaSerie as length 2.
		/// </summary>
		public String AnaTipo;

		public int AnaCod;

		public String CodDest;

		public short ScaAnno;

		public String ScaSerie;

		public int ScaNum;

		public short ScaRata;
		#endregion


		#region Constructors
		/// <summary>
		/// Fills only the key fields; every other field keeps its default (null strings, zero
		/// numbers, DateTime.MinValue) until the caller sets it.
		/// </summary>
		public ScadenPag(
			short Az, short Anno, 
			string CodAge, int Nr, short Riga) 
		{
			this.Az = Az;
			this.Anno = Anno;

			this.CodAge = CodAge;
			this.Nr = Nr;
			this.Riga = Riga;
		}


		/// <summary>
		/// Leaves the key unset, so it must be assigned before Insert or Update builds its
		/// statement.
		/// </summary>
		public ScadenPag() 
		{
		}
		#endregion
		

		#region Public Methods

		/// <summary>
		/// Scrive sul database i dati dell'entity
		/// </summary>
		public bool Write() {
			// Write never inserts: for a key not yet in the table, Update affects zero rows and
			// Write returns false, so new rows must go through Insert.
			return Update();
		}


		/// <summary>
		/// Ignores this instance's fields and returns whatever keyPag.Get produces.
		/// </summary>
		public ScadenPag Read(KeyScadenPag keyPag) 
		{
			return keyPag.Get();
		}


		/// <summary>
		/// Inserts a new row in the database
		/// </summary>
		public bool Insert() {

			// Inizializzazione variabili a livello di funzione
			string query = "INSERT INTO ScadenPag (";
			query += "Az, Anno, CodAge, Nr, Riga, ";
			query += "Guid, StaRec, DataIns, UidIns, ";
			query += "AnaTipo, AnaCod, CodDest, ";
			query += "Segno, DataPag, ImpPag, ImpAbb, Saldo, PagDaCont, ";
			query += "ScaAnno, ScaSerie, ScaNum, ScaRata ";
			query += ") VALUES( ";

			// The Az column takes Shared.AZIENDA, not this object's Az field; short values such as
			// Anno and Riga are widened to int before conversion.
			query += Conversions.ToSql(Convert.ToInt32(Shared.AZIENDA)) + ", ";
			query += Conversions.ToSql(Convert.ToInt32(Anno)) + ", ";
			query += Conversions.ToSql(CodAge) + ", ";
			query += Conversions.ToSql(Nr) + ", ";
			query += Conversions.ToSql(Convert.ToInt32(Riga)) + ", ";

			// A fresh Guid is generated on every call; DataMod and UidMod are not part of the
			// insert.
			query += Conversions.ToSql(Guid.NewGuid()) + ", ";
			query += Conversions.ToSql(StaRec) + ", ";
			query += Conversions.ToSql(DataIns) + ", ";
			query += Conversions.ToSql(UidIns) + ", ";
			query += Conversions.ToSql(AnaTipo) + ", ";
			query += Conversions.ToSql(AnaCod) + ", ";
			query += Conversions.ToSql(CodDest) + ", ";
			query += Conversions.ToSql(Segno) + ", ";
			query += Conversions.ToSql(DataPag) + ", ";
			query += Conversions.ToSql(ImpPag) + ", ";
			query += Conversions.ToSql(ImpAbb) + ", ";
			query += Conversions.ToSql(Saldo) + ", ";
			query += Conversions.ToSql(PagDaCont) + ", ";

			query += Conversions.ToSql(Convert.ToInt32(ScaAnno)) + ", ";
			query += Conversions.ToSql(ScaSerie) + ", ";
			query += Conversions.ToSql(ScaNum) + ", ";
			query += Conversions.ToSql(Convert.ToInt32(ScaRata)) + ")";
			// Fine Inizializzazione

			try {
				// True only when exactly one row was inserted; any other count yields false.
				return (1 == Data.ExecuteNonQuery(query));
			} catch (Exception exc) {
				throw exc;
			}
		}


		/// <summary>
		/// Updates values in DataBase
		/// </summary>
		public bool Update() {

			// Inizializzazione variabili a livello di funzione
			try {
				string query = "UPDATE ScadenPag SET ";
				// The key columns are not in the SET list, so Update never moves a row to another
				// key; the WHERE condition comes from the inherited key.
				query += "StaRec=?, DataMod=?, UidMod=?, ";
				query += "AnaTipo=?, AnaCod=?, CodDest=?, ";
				query += "Segno=?,  DataPag=?, ImpPag=?, ImpAbb=?, Saldo=?, PagDaCont=?, ";
				query += "ScaAnno=?, ScaSerie=?, ScaNum=?, ScaRata=? ";
				query += "WHERE " + GetSQLString();

				System.Data.Common.DbCommand myCommand = Data.GetCommand();

				// The ? markers are positional, so these parameters must be added in exactly the
				// order of the SET list; the names @p1 to @p16 only pair each AddParameter with
				// its SetParameterValue.
				myCommand.AddParameter("@p1", System.Data.DbType.Byte);
				myCommand.AddParameter("@p2", System.Data.DbType.DateTime);
				myCommand.AddParameter("@p3", System.Data.DbType.String, 20);
				myCommand.AddParameter("@p4", System.Data.DbType.String, 1);
				myCommand.AddParameter("@p5", System.Data.DbType.Int32);
				myCommand.AddParameter("@p6", System.Data.DbType.String, 1);
				myCommand.AddParameter("@p7", System.Data.DbType.String, 1);
				myCommand.AddParameter("@p8", System.Data.DbType.DateTime);
				myCommand.AddParameter("@p9", System.Data.DbType.Decimal);
				myCommand.AddParameter("@p10", System.Data.DbType.Decimal);
				myCommand.AddParameter("@p11", System.Data.DbType.String, 1);
				myCommand.AddParameter("@p12", System.Data.DbType.String, 1);
				myCommand.AddParameter("@p13", System.Data.DbType.Int16);
				myCommand.AddParameter("@p14", System.Data.DbType.String, 2);
				myCommand.AddParameter("@p15", System.Data.DbType.Int32);
				myCommand.AddParameter("@p16", System.Data.DbType.Int16);

				myCommand.SetParameterValue("@p1", StaRec);
				// DataMod is stamped with the current local time here; Update ignores the DataMod
				// field.
				myCommand.SetParameterValue("@p2", DateTime.Now);
				myCommand.SetParameterValue("@p3", UidMod);
				myCommand.SetParameterValue("@p4", AnaTipo);
				myCommand.SetParameterValue("@p5", AnaCod);
				myCommand.SetParameterValue("@p6", CodDest);
				myCommand.SetParameterValue("@p7", Segno);
				myCommand.SetParameterValue("@p8", DataPag);
				myCommand.SetParameterValue("@p9", ImpPag);
				myCommand.SetParameterValue("@p10", ImpAbb);
				myCommand.SetParameterValue("@p11", Saldo);
				myCommand.SetParameterValue("@p12", PagDaCont);
				myCommand.SetParameterValue("@p13", ScaAnno);
				myCommand.SetParameterValue("@p14", ScaSerie);
				myCommand.SetParameterValue("@p15", ScaNum);
				myCommand.SetParameterValue("@p16", ScaRata);

				myCommand.CommandText = query;

				// Esecuzione query
				return (1 == myCommand.ExecuteNonQuery());
			} catch (Exception exc) {
				throw exc;
			}
		}
		#endregion
	}
}
