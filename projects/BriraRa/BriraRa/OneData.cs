/*
 * Data access for a local document and master-data database. The class builds SQL text or commands
 * with positional parameters, filters most queries by the Az field or Shared.AZIENDA, and hands
 * them to one LocalStorage for execution. Reads of documents, master records, prices, discounts,
 * commissions, stock and balances return DataTables, scalars or ref/out values. Writes run through
 * commands or data adapters, some bound to a DbTransaction that the caller owns and must commit or
 * roll back. Price, discount, commission and assignment lookups share private workers that fill
 * prebuilt CommandCache commands; balance and stock totals add ProgrAnag/ProgrMag figures to their
 * Tmp tables, which CreateAllTables creates and the Clear methods zero.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using LorleTec.Core;
using LorleTec.Core.Config;
using BriraRa.Extensions;

namespace BriraRa
{
	/// <summary>
	/// Holds one LocalStorage and the Az value. Instances come either from the lazily created Data
	/// singleton or from the public constructor with an explicit storage. The static Decodifica and
	/// CreateTable methods work against the singleton or against a storage passed in.
	/// </summary>
	public class OneData
	{
		/// <summary>
		/// Gestore di memoria locale
		/// </summary>
		private LocalStorage localstorage;
		/// <summary>
		/// Copied from Shared.AZIENDA in the constructor and not reassigned anywhere in the class.
		/// It is the first key or filter in the instance methods' SQL. An instance already built
		/// does not see a later change to Shared.AZIENDA, while methods that read Shared.AZIENDA
		/// directly do see it.
		/// </summary>
		private short Az;

		//istanza della classe (Patter Singleton)
		private static OneData oneData;

		#region Operazioni comuni

					/// <summary>
			/// Restituisce la tabella TbStrBar
			/// </summary>
			public DataTable GetTbStrBar()
			{
				// Reads every TbStrBar row with no filter at all, not even Az, and names the
				// returned DataTable "TbStrBar".
				string sql = "SELECT Tipo, Sep, Defin, AnaTipo, AnaCod, CodDocTipo FROM TbStrBar";

				return localstorage.Execute(sql, "TbStrBar");
			}
		
			/// <summary>
			/// Restituisce la testata di un documento
			/// </summary>
			public DataTable GetDocTes(string tipo, short anno, string serie, int nr)
			{
				// The document key is Az, tipo, anno, serie and nr. Each value passes through
				// Conversions.ToSql before it is appended, and the clauses are joined with "and".
				// The same five-part condition is built again in GetDocRig, GetDocRigDet,
				// CheckDocument and SaveMobDoc.
				string where = "Az = " + Conversions.ToSql(Az) + " and tipo = " + Conversions.ToSql(tipo) + " and "; 
				where += "anno = " + Conversions.ToSql(anno) + " and serie = " + Conversions.ToSql(serie) + " and "; 
				where += "nr = " + Conversions.ToSql(nr);

				// Delegates to the overload that takes a where text, with an empty table name.
				// Both paths therefore select the same Documenti.FieldNames columns.
				return GetDocTes(where, "");
			}
		
			/// <summary>
			/// Restituisce la testata dei documenti
			/// </summary>
			public DataTable GetDocTes(string where, string tableName)
			{
				// The caller's where text is appended unchanged after "WHERE ", so it must be a
				// complete condition on DocTes columns. The resulting DataTable gets tableName as
				// its name.
				string sql = "SELECT " + Documenti.FieldNames + " FROM DocTes WHERE ";
				sql += where;

				return localstorage.Execute(sql, tableName);
			}
	
			/// <summary>
			/// Restituisce le righe di un documento
			/// </summary>
			public DataTable GetDocRig(string tipo, short anno, string serie, int nr)
			{
				// Builds the same five-part document key as GetDocTes, so the call returns every
				// row line of one document.
				string where = "Az = " + Conversions.ToSql(Az) + " and tipo = " + Conversions.ToSql(tipo) + " and "; 
				where += "anno = " + Conversions.ToSql(anno) + " and serie = " + Conversions.ToSql(serie) + " and "; 
				where += "nr = " + Conversions.ToSql(nr);
		
				return GetDocRig(where, "");
			}
	
			/// <summary>
			/// Restituisce le righe dei documenti
			/// </summary>
			public DataTable GetDocRig(string where, string tableName)
			{
				// The columns come from RigaDoc.FieldNames, the same list SaveMobDoc selects for
				// its row adapter. A table read here therefore lines up with that adapter's
				// columns.
				string sql = "SELECT " + RigaDoc.FieldNames + " FROM DocRig WHERE ";
				sql += where;

				return localstorage.Execute(sql, tableName);
			}
	
			/// <summary>
			/// Restituisce i dettagli delle righe di un documento
			/// </summary>
			public DataTable GetDocRigDet(string tipo, short anno, string serie, int nr)
			{
				// Same five-part key; returns the lot detail lines of one document.
				string where = "Az = " + Conversions.ToSql(Az) + " and tipo = " + Conversions.ToSql(tipo) + " and "; 
				where += "anno = " + Conversions.ToSql(anno) + " and serie = " + Conversions.ToSql(serie) + " and "; 
				where += "nr = " + Conversions.ToSql(nr);

				return GetDocRigDet(where, "");
			}
	
			/// <summary>
			/// Restituisce i dettagli delle righe dei documenti
			/// </summary>
			public DataTable GetDocRigDet(string where, string tableName)
			{
				// Detail lines use LottiDoc.FieldNames, the column list SaveMobDoc uses for
				// DocRigDet when gestLotti is non-zero.
				string sql = "SELECT " + LottiDoc.FieldNames + " FROM DocRigDet WHERE ";
				sql += where;

				return localstorage.Execute(sql, tableName);
			}
	
			/// <summary>
			/// Restituisce il numero massimo di riga di un documento
			/// </summary>
			public int GetDocRig_MaxRiga(string tipo, short anno, string serie, int nr)
			{
				// The variable named where holds the whole SELECT MAX(Riga) statement, limited to
				// one document. ExecuteScalarInt turns the single value into an int.
				string where = "SELECT MAX(Riga) FROM DocRig WHERE ";
				where += "Az = " + Conversions.ToSql(Az) + " and tipo = " + Conversions.ToSql(tipo) + " and "; 
				where += "anno = " + Conversions.ToSql(anno) + " and serie = " + Conversions.ToSql(serie) + " and "; 
				where += "nr = " + Conversions.ToSql(nr); 

				return localstorage.ExecuteScalarInt(where);
			}

			/// <summary>
			/// Controlla se il documento passato come parametro e' presente
			/// </summary>
			public bool CheckDocument(string tipo, int anno, string serie, int nr)
			{
				// Selects the Nr column of the matching header. The check then depends on that
				// value being non-zero.
				string sql = "SELECT nr FROM DocTes WHERE ";
				sql += "Az = " + Conversions.ToSql(Az) + " and tipo = " + Conversions.ToSql(tipo) + " and "; 
				sql += "anno = " + Conversions.ToSql(anno) + " and serie = " + Conversions.ToSql(serie) + " and "; 
				sql += "nr = " + Conversions.ToSql(nr);

				// ret is the Nr of the header that was found, so any non-zero value means present.
				// For example, document 15 returns 15 and gives true. A header whose Nr is 0 gives
				// the same false as no header.
				int ret = localstorage.ExecuteScalarInt(sql);
				if(ret == 0)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		
			/// <summary>
			/// Restituisce il massimo nr di un documento data tipo, anno e serie
			/// </summary>
			public int GetDocTes_MaxNr(string tipo, short anno, string serie)
			{
				// Highest Nr across every document of one tipo, anno and serie under Az, without
				// limiting to a single number.
				string where = "SELECT MAX(Nr) FROM DocTes WHERE ";
				where += "Az = " + Conversions.ToSql(Az) + " and tipo = " + Conversions.ToSql(tipo) + " and "; 
				where += "anno = " + Conversions.ToSql(anno) + " and serie = " + Conversions.ToSql(serie);

				return localstorage.ExecuteScalarInt(where);
			}

			/// <summary>
			/// Salva il documento passato come testata e righe
			/// </summary>
			public void SaveMobDoc(DbTransaction trans, string tipo, short anno, string serie, int nr, DataTable dttes, DataTable dtrig, DataTable dtLotti, int gestLotti)
			{
				// The catch only rethrows with "throw;", which keeps the original stack trace. No
				// rollback happens here, because trans belongs to the caller.
				try
				{
					// The header adapter's SELECT is limited to the document being saved.
					// GetAdapterCommand also receives trans, dttes' columns and
					// Documenti.PrimaryKeyTes.
					string sql = "SELECT " + Documenti.FieldNames + " FROM DocTes WHERE ";
					sql += "Az = " + Conversions.ToSql(Az) + " and tipo = " + Conversions.ToSql(tipo) + " and "; 
					sql += "anno = " + Conversions.ToSql(anno) + " and serie = " + Conversions.ToSql(serie) + " and "; 
					sql += "nr = " + Conversions.ToSql(nr);

					DbDataAdapter adtes = localstorage.GetAdapterCommand(sql, trans, dttes.Columns, Documenti.PrimaryKeyTes);
					// With AcceptChangesDuringUpdate false, each row keeps its RowState after
					// Update. Nothing counts as accepted until every adapter has run. If a later
					// Update throws, all three tables still hold their pending changes.
					adtes.AcceptChangesDuringUpdate = false;


					sql = "SELECT " + RigaDoc.FieldNames + " FROM DocRig WHERE ";
					sql += "Az = " + Conversions.ToSql(Az) + " and tipo = " + Conversions.ToSql(tipo) + " and "; 
					sql += "anno = " + Conversions.ToSql(anno) + " and serie = " + Conversions.ToSql(serie) + " and "; 
					sql += "nr = " + Conversions.ToSql(nr);

					// The row adapter is built from dtrig's columns and Documenti.PrimaryKeyRig,
					// on the same trans as the header adapter.
					DbDataAdapter adrig = localstorage.GetAdapterCommand(sql, trans, dtrig.Columns, Documenti.PrimaryKeyRig);
					adrig.AcceptChangesDuringUpdate = false;

					// Lot details are handled only when gestLotti is non-zero. Otherwise dtLotti
					// is never read, so it may be null in that case.
					if (gestLotti != 0)
					{
						sql = "SELECT " + LottiDoc.FieldNames + " FROM DocRigDet WHERE ";
						sql += "Az = " + Conversions.ToSql(Az) + " and tipo = " + Conversions.ToSql(tipo) + " and ";
						sql += "anno = " + Conversions.ToSql(anno) + " and serie = " + Conversions.ToSql(serie) + " and ";
						sql += "nr = " + Conversions.ToSql(nr);

						DbDataAdapter adapterLotti = localstorage.GetAdapterCommand(sql, trans, dtLotti.Columns, Documenti.PrimaryKeyRigdet);
						adapterLotti.AcceptChangesDuringUpdate = false;
						// The lots are written first, then the header, then the rows, all on the
						// same trans.
						adapterLotti.Update(dtLotti);
					}

					// The header is updated before the rows. Both run after the optional lot
					// update.
					adtes.Update(dttes);
					adrig.Update(dtrig);

					// Reached only if every Update succeeded. AcceptChanges marks modified and
					// added rows Unchanged and drops Deleted rows, so saving the same tables again
					// sends nothing.
					dttes.AcceptChanges();
					dtrig.AcceptChanges();
					// dtLotti is accepted under the same gestLotti condition that decided whether
					// it was written.
					if(gestLotti != 0) dtLotti.AcceptChanges();
				}
				catch(Exception)
				{
					throw;
				}
			}

			/// <summary>
			/// Cancella il documento passato come testata e righe
			/// </summary>
			public void DeleteMobDoc(DbTransaction trans, string tipo, short anno, string serie, int nr, int gestLotti)
			{
				// Three deletes run in order on trans: header, rows, then lot details. Each one
				// gets a fresh command from GetCommand(trans).
				DbCommand cmddel;
				// cancella testata
				cmddel = localstorage.GetCommand(trans);
				// The '?' placeholders are positional, so the AddParameter calls must follow Az,
				// Tipo, Anno, Serie, Nr. The "@pN" names only address the parameters for
				// SetParameterValue.
				cmddel.CommandText = "DELETE FROM DocTes WHERE Az=? and Tipo=? and Anno=? and Serie=? and Nr=?";
				cmddel.AddParameter("@p1", DbType.Int16);
				// Tipo is declared as a string of size 4 and Serie (@p4) as size 3. Anno and Az
				// are Int16 and Nr is Int32.
				cmddel.AddParameter("@p2", DbType.String, 4);
				cmddel.AddParameter("@p3", DbType.Int16);
				cmddel.AddParameter("@p4", DbType.String, 3);
				cmddel.AddParameter("@p5", DbType.Int32);
				cmddel.SetParameterValue("@p1", Az);
				cmddel.SetParameterValue("@p2", tipo);
				cmddel.SetParameterValue("@p3", anno);
				cmddel.SetParameterValue("@p4", serie);
				cmddel.SetParameterValue("@p5", nr);

				// The ExecuteNonQuery count is discarded, so an absent header raises no error and
				// the row delete still follows.
				cmddel.ExecuteNonQuery();

				// cancella righe
				cmddel = localstorage.GetCommand(trans);
				cmddel.CommandText = "DELETE FROM DocRig WHERE Az=? and Tipo=? and Anno=? and Serie=? and Nr=?";
				cmddel.AddParameter("@p1", DbType.Int16);
				cmddel.AddParameter("@p2", DbType.String, 4);
				cmddel.AddParameter("@p3", DbType.Int16);
				cmddel.AddParameter("@p4", DbType.String, 3);
				cmddel.AddParameter("@p5", DbType.Int32);
				cmddel.SetParameterValue("@p1", Az);
				cmddel.SetParameterValue("@p2", tipo);
				cmddel.SetParameterValue("@p3", anno);
				cmddel.SetParameterValue("@p4", serie);
				cmddel.SetParameterValue("@p5", nr);

				cmddel.ExecuteNonQuery();
				
				// DocRigDet rows are removed only when gestLotti is non-zero, matching the
				// condition SaveMobDoc uses for writing them.
				if (gestLotti != 0)
				{
					// cancella dettagli righe
					cmddel = localstorage.GetCommand(trans);
					cmddel.CommandText = "DELETE FROM DocRigDet WHERE Az=? and Tipo=? and Anno=? and Serie=? and Nr=?";
					cmddel.AddParameter("@p1", DbType.Int16);
					cmddel.AddParameter("@p2", DbType.String, 4);
					cmddel.AddParameter("@p3", DbType.Int16);
					cmddel.AddParameter("@p4", DbType.String, 3);
					cmddel.AddParameter("@p5", DbType.Int32);
					cmddel.SetParameterValue("@p1", Az);
					cmddel.SetParameterValue("@p2", tipo);
					cmddel.SetParameterValue("@p3", anno);
					cmddel.SetParameterValue("@p4", serie);
					cmddel.SetParameterValue("@p5", nr);

					cmddel.ExecuteNonQuery();
				}
			}
			
			/// <summary>
			/// Update the TbNume with the passed values
			/// </summary>
			public void UpdateTbNume(DbTransaction trans, string cod, short anno, string serie, int nr, DateTime data)
			{
				// Overwrites Nr and Data of the TbNume record identified by Az, Cod, Anno and
				// Serie. Nothing checks that nr is higher than the stored value.
				const string STMT = "UPDATE TbNume SET Nr=?, Data=?";
				const string WHERES = "Az=? AND Cod=? AND Anno=? AND Serie=?";
				string stmt = STMT;

				stmt += " WHERE " + WHERES;

				// The parameter order follows the statement text: the two SET values first, then
				// the four WHERE keys. Cod is sized 3 here.
				DbCommand cmd = localstorage.GetCommand(trans);
				cmd.AddParameter("@p1", DbType.Int32);
				cmd.AddParameter("@p2", DbType.DateTime);
				cmd.AddParameter("@p3", DbType.Int16);
				cmd.AddParameter("@p4", DbType.String, 3);
				cmd.AddParameter("@p5", DbType.Int16);
				cmd.AddParameter("@p6", DbType.String, 3);
				cmd.SetParameterValue("@p1", nr);
				cmd.SetParameterValue("@p2", data);
				cmd.SetParameterValue("@p3", Az);
				cmd.SetParameterValue("@p4", cod);
				cmd.SetParameterValue("@p5", anno);
				cmd.SetParameterValue("@p6", serie);

				cmd.CommandText = stmt;
				// If no TbNume row matches, the UPDATE affects zero rows and no error results; the
				// affected count is discarded.
				cmd.ExecuteNonQuery();
			}
		
			/// <summary>
			/// Modifica il fax e email dell'anagrafe passata come parametro
			/// </summary>
			/// <param name="tipo"></param>
			/// <param name="cod"></param>
			/// <param name="fax"></param>
			/// <param name="email"></param>
			public void UpdateAnagFaxEmail(string tipo, int cod, string fax, string email)
			{
				// Runs outside any transaction, because GetCommand is called without one.
				const string STMT = "UPDATE Anag SET Fax=?, Email=?";
				const string WHERES = "Az=? AND Tipo=? AND Cod=?";

				string stmt = STMT;

				stmt += " WHERE " + WHERES;

				DbCommand cmd = localstorage.GetCommand();
				// Fax is sized 18 and Email 50; Tipo (@p4) is a one-character string and Cod an
				// Int32.
				cmd.AddParameter("@p1", DbType.String, 18);
				cmd.AddParameter("@p2", DbType.String, 50);
				cmd.AddParameter("@p3", DbType.Int16);
				cmd.AddParameter("@p4", DbType.String, 1);
				cmd.AddParameter("@p5", DbType.Int32);

				cmd.SetParameterValue("@p1", fax);
				cmd.SetParameterValue("@p2", email);
				cmd.SetParameterValue("@p3", Az);
				cmd.SetParameterValue("@p4", tipo);
				cmd.SetParameterValue("@p5", cod);

				cmd.CommandText = stmt;
				cmd.ExecuteNonQuery();
			}
		
			/// <summary>
			/// Modifica lo stato record dell'anagrafe passata come parametro
			/// </summary>
			/// <param name="tipo"></param>
			/// <param name="cod"></param>
			/// <param name="staRec"></param>
			public void UpdateAnagStaRec(string tipo, int cod, byte staRec)
			{
				// Sets only StaRec, as a single byte, for the Anag row keyed by Az, Tipo and Cod,
				// outside any transaction.
				const string STMT = "UPDATE Anag SET StaRec=?";
				const string WHERES = "Az=? AND Tipo=? AND Cod=?";

				string stmt = STMT;

				stmt += " WHERE " + WHERES;

				DbCommand cmd = localstorage.GetCommand();
				cmd.AddParameter("@p1", DbType.Byte);
				cmd.AddParameter("@p2", DbType.Int16);
				cmd.AddParameter("@p3", DbType.String, 1);
				cmd.AddParameter("@p4", DbType.Int32);

				cmd.SetParameterValue("@p1", staRec);
				cmd.SetParameterValue("@p2", Az);
				cmd.SetParameterValue("@p3", tipo);
				cmd.SetParameterValue("@p4", cod);

				cmd.CommandText = stmt;
				cmd.ExecuteNonQuery();
			}

			/// <summary>
			/// Restituisce l'anagrafe passata come parametri
			/// </summary>
			/// <param name="tipo"></param>
			/// <param name="cod"></param>
			/// <returns></returns>
			public DataTable GetAnag(string tipo, int cod)
			{
				// The same column list appears in SaveAnag's SELECT. Keeping the two equal keeps a
				// table read here matched to the adapter that saves it.
				string sql = "SELECT Az, Tipo, Cod, Guid, DataIns, UidIns, RagSoc, Ind, Cap, Citta, Prov, CodFis, ParIva, Abi, Cab, MobAbiDes, MobCabDes, CodPag, Sco1, Sco2, CodList, CodPorto, CodVett, CodDest, CodCauTra, CodSped, CodIva, CodClsSco, CodAge, Tel, Fax, Cel, Contatto, Email, StaRap, TipoBlocco, Starec, TipoUm, AnaCodGrp, GiornoCons, Ces, CodDocTipo, CodDocPro, PercValReso, Note FROM Anag";
				sql += " WHERE Az = " + Conversions.ToSql(Az) + " AND Tipo = " + Conversions.ToSql(tipo) + " AND Cod = " + Conversions.ToSql(cod);
				return localstorage.Execute(sql);
			}
		
			/// <summary>
			/// Salva l'anagrafe
			/// </summary>
			/// <param name="tipo"></param>
			/// <param name="cod"></param>
			/// <param name="dt"></param>
			public void SaveAnag(string tipo, int cod, DataTable dt)
			{
				string sql = "SELECT Az, Tipo, Cod, Guid, DataIns, UidIns, RagSoc, Ind, Cap, Citta, Prov, CodFis, ParIva, Abi, Cab, MobAbiDes, MobCabDes, CodPag, Sco1, Sco2, CodList, CodPorto, CodVett, CodDest, CodCauTra, CodSped, CodIva, CodClsSco, CodAge, Tel, Fax, Cel, Contatto, Email, StaRap, TipoBlocco, Starec, TipoUm, AnaCodGrp, GiornoCons, Ces, CodDocTipo, CodDocPro, PercValReso, Note  FROM Anag";
				sql += " WHERE Az = " + Conversions.ToSql(Az) + " AND Tipo = " + Conversions.ToSql(tipo) + " AND Cod = " + Conversions.ToSql(cod);

				// The adapter is keyed on Az, Tipo and Cod and runs without a transaction.
				// AcceptChangesDuringUpdate is left at its default, so each row is accepted as it
				// is written.
				DbDataAdapter adapter = localstorage.GetAdapterCommand(sql, dt.Columns, new string[] { "Az", "Tipo", "Cod" });
				adapter.Update(dt);
			}
		
			/// <summary>
			/// Restituisce l'anagrafica delle destinazioni
			/// </summary>
			/// <param name="anatipo"></param>
			/// <param name="anacod"></param>
			/// <param name="cod"></param>
			/// <returns></returns>
			public DataTable GetAnagDest(string anatipo, int anacod, string cod)
			{
				// Reads the AnagDest row for Az, AnaTipo, AnaCod and the destination code. An
				// unmatched key gives an empty table.
				string sql = "SELECT Az, AnaTipo, AnaCod, Cod, RagSoc, Ind, Cap, Citta, Prov, Starec, AnaTipoCol, AnaCodCol, PercValReso FROM AnagDest";
				sql += " WHERE Az = " + Conversions.ToSql(Az) + " AND AnaTipo = " + Conversions.ToSql(anatipo) + " AND AnaCod = " + Conversions.ToSql(anacod) + " AND Cod = " + Conversions.ToSql(cod);
				return localstorage.Execute(sql);
			}

			/// <summary>
			/// Restituisce l'articolo 
			/// </summary>
			/// <param name="cod"></param>
			/// <returns></returns>
			public DataTable GetArticoli(string cod)
			{
				// Reads one Articoli row by Az and code.
				string sql = "SELECT Az, Cod, Des, CodUm, CodIva, CodClsSco, Esaur, Starec FROM Articoli";
				sql += " WHERE Az = " + Conversions.ToSql(Az) + " AND Cod = " + Conversions.ToSql(cod);
				return localstorage.Execute(sql);
			}

			/// <summary>
			/// Restituisce il lotto dell'articolo 
			/// </summary>
			/// <param name="codArt"></param>
			/// <param name="cod"></param>
			/// <returns></returns>
			public DataTable GetArticoliLotti(string codArt, string cod)
			{
				string sql = "SELECT Az, CodArt, Cod, Des, DataPrep, DataScad, CodAlt, Starec FROM ArticoliLotti";
				sql += " WHERE Az = " + Conversions.ToSql(Az);
				sql += " AND CodArt = " + Conversions.ToSql(codArt);
				// A code that is empty or only spaces adds no Cod filter, so every lot of the
				// article is returned. The one-argument overload relies on this.
				if (cod.Trim() != "")
				{
					sql += " AND Cod = " + Conversions.ToSql(cod);
				}
				return localstorage.Execute(sql);
			}

			/// <summary>
			/// Restituisce i lotti dell'articolo 
			/// </summary>
			/// <param name="codArt"></param>
			/// <returns></returns>
			public DataTable GetArticoliLotti(string codArt)
			{
				// Passing "" takes the unfiltered branch above and returns all lots of codArt.
				return GetArticoliLotti(codArt, "");
			}

		/// <summary>
		/// Restiuisce il codice del lotto dal codice alternativo
		/// </summary>
		/// <param name="codArt"></param>
		/// <param name="codAlt"></param>
		/// <returns></returns>
		public string GetCodLottoFromCodAlt(string codArt, string codAlt)
		{
			// Cambiando la Chiave Primaria di tale tabella e' possibile inserire articoli diversi con lo stesso codice lotto;
			// quindi aggiunta chiave articolo

			string sql = "SELECT Cod FROM ArticoliLotti";
			// Returns the Cod of the lot whose CodAlt matches within the article, exactly as
			// ExecuteScalarString yields it.
			sql += " WHERE Az = " + Conversions.ToSql(Az);
			sql += " AND CodArt = " + Conversions.ToSql(codArt);
			sql += " AND CodAlt = " + Conversions.ToSql(codAlt);

			return localstorage.ExecuteScalarString(sql);
		}

		/// <summary>
		/// Controlla che il lotto sia presente
		/// </summary>
		/// <param name="codArt"></param>
		/// <param name="codAlt"></param>
		/// <returns></returns>
		public bool CheckArticoliLotti(string codArt, string codAlt)
		{
			string sql = "SELECT Cod FROM ArticoliLotti";
			sql += " WHERE Az = " + Conversions.ToSql(Az);
			sql += " AND CodArt = " + Conversions.ToSql(codArt);
			// The argument named codAlt is compared with the Cod column here, not CodAlt. ExistRow
			// reports whether any row matches.
			sql += " AND Cod = " + Conversions.ToSql(codAlt);
			return localstorage.ExistRow(sql);
		}

		/// <summary>
		/// Restituisce la tabella TbNume
		/// </summary>
		public DataTable GetTbNume(string cod, short anno, string serie)
		{
			// Reads the numbering record for Az, cod, anno and serie; it includes Nr and Data, the
			// two fields UpdateTbNume writes.
			string sql = "SELECT Az, Cod, Anno, Serie, Starec, DataMod, UidMod, Nr, Data FROM TbNume";
			sql += " WHERE Az = " + Conversions.ToSql(Az) + " AND Cod = " + Conversions.ToSql(cod) + " AND Anno = " + Conversions.ToSql(anno) + " AND serie = " + Conversions.ToSql(serie);
			return localstorage.Execute(sql);
		}

		/// <summary>
		/// Restituisce il residuo di budget
		/// </summary>
		public bool GetBudget(string codage,
				string cod,
				DateTime data,
				ref decimal budget,
				ref decimal residuo)
		{
			// The WHERE keeps budgets whose DaData..AData span contains the date. ORDER BY AData
			// ASC, combined with reading only the first row, picks the span that ends earliest.
			string sql = "SELECT budget, residuo FROM Budget WHERE ";
			sql += "Az = ? AND ";
			sql += "CodAge = ? AND ";
			sql += "Cod = ? AND ";
			sql += "(DaData <= ? AND AData >= ?) ORDER BY AData ASC";

			try
			{
				DbCommand cmd = localstorage.GetCommand();
				cmd.CommandText = sql;
				cmd.AddParameter("@p1", DbType.Int16);
				cmd.AddParameter("@p2", DbType.String, 5);
				cmd.AddParameter("@p3", DbType.String, 5);
				cmd.AddParameter("@p4", DbType.DateTime);
				cmd.AddParameter("@p5", DbType.DateTime);

				cmd.SetParameterValue("@p1", Az);
				cmd.SetParameterValue("@p2", codage);
				cmd.SetParameterValue("@p3", cod);
				// data.Date drops the time of day and is bound to both bounds. For example, 15
				// March 14:30 becomes 15 March 00:00, so a budget from 1 to 31 March matches and
				// one starting 16 March does not.
				cmd.SetParameterValue("@p4", data.Date);
				cmd.SetParameterValue("@p5", data.Date);

				using (DbDataReader dr = cmd.ExecuteReader())
				{
					// budget and residuo change only on a hit. On false they keep whatever values
					// the caller passed in.
					if (dr.Read())
					{
						budget = Conversions.ToDecimal(dr, "budget");
						residuo = Conversions.ToDecimal(dr, "residuo");
						return true;
					}
					return false;
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Aggiorna il residuo di budget
		/// </summary>
		public void UpdateResiduoBudget(DbTransaction trans, string codage, string cod, decimal residuo)
		{
			// The WHERE has no date condition. Unlike GetBudget, which picks one period, this sets
			// residuo on every Budget row of Az, codage and cod.
			const string STMT = "UPDATE Budget SET residuo=?";
			const string WHERES = "Az=? AND CodAge=? AND Cod=?";

			string stmt = STMT;

			stmt += " WHERE " + WHERES;

			DbCommand cmd = localstorage.GetCommand(trans);
			cmd.AddParameter("@p1", DbType.Decimal);
			cmd.AddParameter("@p2", DbType.Int16);
			cmd.AddParameter("@p3", DbType.String, 5);
			cmd.AddParameter("@p4", DbType.String, 5);

			cmd.SetParameterValue("@p1", residuo);
			cmd.SetParameterValue("@p2", Az);
			cmd.SetParameterValue("@p3", codage);
			cmd.SetParameterValue("@p4", cod);

			cmd.CommandText = stmt;
			cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Restituisce la conversione di default di un articolo
		/// </summary>
		public string GetArticoliUmConv(string codArt, string codUm)
		{
			// The command object comes from CommandCache and is reused, so its parameter values
			// are overwritten on every call. This lookup binds Shared.AZIENDA, not Az.
			DbCommand cmdExecute = CommandCache.CommandArticoliUmConv;

			cmdExecute.Parameters["@p1"].Value = Shared.AZIENDA;
			cmdExecute.Parameters["@p2"].Value = codArt;
			cmdExecute.Parameters["@p3"].Value = codUm;
			
			return localstorage.ExecuteScalarString(cmdExecute);
		}

		/// <summary>
		/// Restituisce la conversione di default di un articolo
		/// </summary>
		public bool GetArticoliUmConvFromTipo(string codArt, byte tipo,
				out string codUm,
				out string conv)
		{
			try
			{
				// Uses the cached command for unit conversions by type; it binds Az, the article
				// and the type byte in that order.
				DbCommand cmd = CommandCache.CommandArticoliUmConvFromTipo;
				cmd.Parameters["@p1"].Value = Az;
				cmd.Parameters["@p2"].Value = codArt;
				cmd.Parameters["@p3"].Value = tipo;

				using (DbDataReader dr = localstorage.ExecuteReader(cmd))
				{
					if (dr.Read())
					{
						codUm = Conversions.ToString(dr, "CodUm");
						conv = Conversions.ToString(dr, "Conv");
						return true;
					}
					else
					{
						// The out parameters must be assigned on every path, so a miss returns
						// empty strings along with false.
						codUm = "";
						conv = "";
						return false;
					}
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Restituisce la toplist di un cliente
		/// </summary>
		public bool GetCatalogo(string cod,
				out string des,
				out DateTime dadata,
				out DateTime adata)
		{
			// Reads one catalogue header (CatalTes) by Az and code, with positional parameters
			// bound in the same order.
			string sql = "SELECT des, dadata, adata FROM CatalTes WHERE ";
			sql += "Az = ? AND ";
			sql += "Cod = ?";

			try
			{
				DbCommand cmd = localstorage.GetCommand();
				cmd.CommandText = sql;
				cmd.AddParameter("@p1", DbType.Int16);
				cmd.AddParameter("@p2", DbType.String, 5);

				cmd.SetParameterValue("@p1", Az);
				cmd.SetParameterValue("@p2", cod);
				using (DbDataReader dr = cmd.ExecuteReader())
				{
					if (dr.Read())
					{
						// Only the first matching row is read. A miss returns String.Empty and
						// DateTime.MinValue for both dates.
						des = Conversions.ToString(dr, "Des");
						dadata = Conversions.ToDate(dr, "DaData");
						adata = Conversions.ToDate(dr, "AData");
					
						return true;
					}
					else
					{
						des = String.Empty;
						dadata = DateTime.MinValue;
						adata = DateTime.MinValue;
					
						return false;
					}
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Restituisce il prezzo dell'articolo
		/// </summary>
		private bool GetPrz(string cod,
			string codart,
			string anatipo,
			int anacod,
			DateTime data,
			decimal qta,
			string codClsAna,
			string codClsArt,
			string codUm,
			ref decimal prz, out bool netto, out string codPromo)
		{
			// netto and codPromo are out parameters, so they are reset before the query. prz is
			// ref and changes only on a hit, so the caller's value survives a miss.
			netto = false;
			codPromo = "";

			try
			{
				// The cached price command uses named parameters. Every wrapper passes empty
				// strings or 0 for the keys its condition type does not use.
				DbCommand cmdExecute = CommandCache.CommandListini;
				cmdExecute.Parameters["@Az"].Value = Az;
				cmdExecute.Parameters["@Cod"].Value = cod;
				cmdExecute.Parameters["@CodArt"].Value = codart;
				cmdExecute.Parameters["@AnaTipo"].Value = anatipo;
				cmdExecute.Parameters["@AnaCod"].Value = anacod;
				// Only the date part of data is bound.
				cmdExecute.Parameters["@Data"].Value = data.Date;
				cmdExecute.Parameters["@Qta"].Value = qta;
				cmdExecute.Parameters["@CodClsAna"].Value = codClsAna;
				cmdExecute.Parameters["@CodClsArt"].Value = codClsArt;
				cmdExecute.Parameters["@CodUm"].Value = codUm;

				using (DbDataReader dr = localstorage.ExecuteReader(cmdExecute))
				{
					if (dr.Read())
					{
						// Only the first row is used; its price, net flag and promotion code
						// replace the outputs.
						prz = Conversions.ToDecimal(dr, "prz");
						netto = Conversions.ToBool(dr, "netto");
						codPromo = Conversions.ToString(dr, "codpromo");
						return true;
					}
					else
					{
						return false;
					}
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Restituisce il prezzo dell'articolo data la condizione di promozione raggruppamento merceologico
		/// </summary>
		public bool GetPrzGrMerc(string cod,
			string codGMerc,
			string codSGMerc,
			DateTime data,
			decimal qta,
			ref decimal prz)
		{

			try
			{
				DbCommand cmdExecute = CommandCache.CommandListiniGrp;
				// The date, the group code and the subgroup code are each bound to two parameters.
				// The quantity goes last, as @p9.
				cmdExecute.Parameters["@p1"].Value = Az;
				cmdExecute.Parameters["@p2"].Value = cod;
				cmdExecute.Parameters["@p3"].Value = data.Date;
				cmdExecute.Parameters["@p4"].Value = data.Date;
				cmdExecute.Parameters["@p5"].Value = codGMerc;
				cmdExecute.Parameters["@p6"].Value = codGMerc;
				cmdExecute.Parameters["@p7"].Value = codSGMerc;
				cmdExecute.Parameters["@p8"].Value = codSGMerc;
				cmdExecute.Parameters["@p9"].Value = qta;

				using (DbDataReader dr = localstorage.ExecuteReader(cmdExecute))
				{
					if (dr.Read())
					{
						prz = Conversions.ToDecimal(dr, "prz");
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			// Reached when the reader has no row; prz is left as it was.
			return false;
		}

		/// <summary>
		/// Restituisce il prezzo dell'articolo data la condizione di promozione cliente-articolo
		/// </summary>
		/// <param name="codart"></param>
		/// <param name="anatipo"></param>
		/// <param name="anacod"></param>
		/// <param name="data"></param>
		/// <param name="qta"></param>
		/// <param name="prz"></param>
		public bool GetPrzArtAna(string codart,
			string anatipo,
			int anacod,
			DateTime data,
			decimal qta,
			ref decimal prz, out bool netto, out string codPromo)
		{
			// Customer-article condition: the list code, both classes and the UM are left empty.
			return GetPrz(string.Empty, codart, anatipo, anacod, data, qta, "", "", "", ref prz, out netto, out codPromo);
		}
		
		/// <summary>
		/// Restituisce il prezzo dell'articolo data la condizione di promozione listino-articolo-um
		/// </summary>
		/// <param name="cod"></param>
		/// <param name="codart"></param>
		/// <param name="anatipo"></param>
		/// <param name="anacod"></param>
		/// <param name="data"></param>
		/// <param name="qta"></param>
		/// <param name="prz"></param>
		public bool GetPrzArtUm(string cod
			, string codart
			, DateTime data
			, decimal qta
			, string codUm
			, ref decimal prz, out bool netto, out string codPromo)
		{
			// List-article-UM condition: no customer, so anacod is 0 and both classes are empty.
			return GetPrz(cod, codart, string.Empty, 0, data, qta, "", "", codUm, ref prz, out netto, out codPromo);
		}

		/// <summary>
		/// Restituisce il prezzo dell'articolo data la condizione di promozione listino-articolo
		/// </summary>
		/// <param name="cod"></param>
		/// <param name="codart"></param>
		/// <param name="anatipo"></param>
		/// <param name="anacod"></param>
		/// <param name="data"></param>
		/// <param name="qta"></param>
		/// <param name="prz"></param>
		public bool GetPrzArt(string cod
				, string codart
				, DateTime data
				, decimal qta
				, ref decimal prz, out bool netto, out string codPromo)
		{
			// List-article condition: the same as GetPrzArtUm but with an empty UM.
			return GetPrz(cod, codart, string.Empty, 0, data, qta, "", "", "", ref prz, out netto, out codPromo);
		}
				
		/// <summary>
		/// Restituisce il prezzo dell'articolo data la condizione di promozione classe articolo-classe cliente
		/// </summary>
		/// <param name="cod"></param>
		/// <param name="codart"></param>
		/// <param name="data"></param>
		/// <param name="qta"></param>
		/// <param name="codClsAna"></param>
		/// <param name="codClsArt"></param>
		/// <param name="prz"></param>
		public bool GetPrzClsAnaClsArt(
				DateTime data,
				decimal qta,
				string codClsAna,
				string codClsArt,
				ref decimal prz, out bool netto, out string codPromo)
		{
			// Class-to-class condition: only codClsAna and codClsArt are set; article, list and
			// customer are empty.
			return GetPrz(string.Empty, string.Empty, string.Empty, 0, data, qta, codClsAna, codClsArt, "", ref prz, out netto, out codPromo);
		}

		/// <summary>
		/// Restituisce il prezzo dell'articolo data la condizione di promozione articolo-classe cliente
		/// </summary>
		/// <param name="codArt"></param>
		/// <param name="codclsana"></param>
		/// <param name="data"></param>
		/// <param name="qta"></param>
		/// <param name="prz"></param>
		public bool GetPrzClsAnaCodArt(
				string codArt,
				DateTime data,
				decimal qta,
				string codClsAna,
				ref decimal prz, out bool netto, out string codPromo)
		{
			// Article plus customer class: the list, customer and article class are empty.
			return GetPrz(string.Empty, codArt, string.Empty, 0, data, qta, codClsAna, string.Empty, "", ref prz, out netto, out codPromo);
		}

		/// <summary>
		/// Restituisce il prezzo dell'articolo data la condizione di promozione cliente-classe articolo
		/// </summary>
		/// <param name="anaTipo"></param>
		/// <param name="anaCod"></param>
		/// <param name="data"></param>
		/// <param name="qta"></param>
		/// <param name="codClsArt"></param>
		/// <param name="prz"></param>
		public bool GetPrzCodAnaClsArt(
				string anaTipo,
				int anaCod,
				DateTime data,
				decimal qta,
				string codClsArt,
				ref decimal prz, out bool netto, out string codPromo)
		{
			// Customer plus article class: the list, article and customer class are empty.
			return GetPrz(string.Empty, string.Empty, anaTipo, anaCod, data, qta, string.Empty, codClsArt, "", ref prz, out netto, out codPromo);
		}

		/// <summary>
		/// Restituisce lo sconto
		/// </summary>
		/// <param name="codart"></param>
		/// <param name="anatipo"></param>
		/// <param name="anacod"></param>
		/// <param name="cod"></param>
		/// <param name="codclsana"></param>
		/// <param name="codclsart"></param>
		/// <param name="data"></param>
		/// <param name="qta"></param>
		/// <param name="sco1"></param>
		/// <param name="sco2"></param>
		/// <param name="sco3"></param>
		/// <param name="sco4"></param>
		/// <param name="sco5"></param>
		/// <param name="sco6"></param>
		private bool GetSco(
				string codart,
				string anatipo,
				int anacod,
				string cod,
				string codclsana,
				string codclsart,
				DateTime data,
				decimal qta,
				ref decimal sco1,
				ref decimal sco2,
				ref decimal sco3,
				ref decimal sco4,
				ref decimal sco5,
				ref decimal sco6)
		{

			try
			{
				DbCommand cmdExecute = CommandCache.CommandSconti;
				// Ten parameters in a fixed order: Az, article, customer type, customer code,
				// list, customer class, article class, the date twice, then quantity.
				cmdExecute.Parameters["@p1"].Value = Az;
				cmdExecute.Parameters["@p2"].Value = codart;
				cmdExecute.Parameters["@p3"].Value = anatipo;
				cmdExecute.Parameters["@p4"].Value = anacod;
				cmdExecute.Parameters["@p5"].Value = cod;
				cmdExecute.Parameters["@p6"].Value = codclsana;
				cmdExecute.Parameters["@p7"].Value = codclsart;
				cmdExecute.Parameters["@p8"].Value = data.Date;
				cmdExecute.Parameters["@p9"].Value = data.Date;
				cmdExecute.Parameters["@p10"].Value = qta;

				bool found = false;
				using (DbDataReader dr = localstorage.ExecuteReader(cmdExecute))
				{
					while (dr.Read())
					{
						found = true;
						// The discounts are added to the caller's values rather than assigned, so
						// the caller sets the starting values. For example, two rows with sco1 5
						// and 3 add 8 in cumulative mode and only 5 otherwise.
						sco1 += Conversions.ToDecimal(dr, "sco1");
						sco2 += Conversions.ToDecimal(dr, "sco2");
						sco3 += Conversions.ToDecimal(dr, "sco3");
						sco4 += Conversions.ToDecimal(dr, "sco4");
						sco5 += Conversions.ToDecimal(dr, "sco5");
						sco6 += Conversions.ToDecimal(dr, "sco6");

						// When GesScontiCumulativa is false, the loop stops after the first row,
						// so only one condition contributes.
						if (OptionGlobal.GesScontiCumulativa == false)
							break;
					}
				}
				// found becomes true on the first row read, even if all six discounts in it are
				// zero.
				return found;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Restituisce lo sconto data la condizione di promozione raggruppamento merceolofico
		/// </summary>
		/// <param name="cod"></param>
		/// <param name="codGMerc"></param>
		/// <param name="codSGMerc"></param>
		/// <param name="data"></param>
		/// <param name="qta"></param>
		/// <param name="sco1"></param>
		/// <param name="sco2"></param>
		/// <param name="sco3"></param>
		/// <param name="sco4"></param>
		/// <param name="sco5"></param>
		/// <param name="sco6"></param>
		public bool GetScoGrMerc(
				string cod,
				string codGMerc,
				string codSGMerc,
				DateTime data,
				decimal qta,
				ref decimal sco1,
				ref decimal sco2,
				ref decimal sco3,
				ref decimal sco4,
				ref decimal sco5,
				ref decimal sco6)
		{

			try
			{
				DbCommand cmdExecute = CommandCache.CommandScontiGrp;
				// Same accumulating loop as GetSco, over the group command. Group and subgroup
				// codes are bound twice each, and the date twice.
				cmdExecute.Parameters["@p1"].Value = Az;
				cmdExecute.Parameters["@p2"].Value = cod;
				cmdExecute.Parameters["@p3"].Value = data.Date;
				cmdExecute.Parameters["@p4"].Value = data.Date;
				cmdExecute.Parameters["@p5"].Value = codGMerc;
				cmdExecute.Parameters["@p6"].Value = codGMerc;
				cmdExecute.Parameters["@p7"].Value = codSGMerc;
				cmdExecute.Parameters["@p8"].Value = codSGMerc;
				cmdExecute.Parameters["@p9"].Value = qta;

				bool found = false;
				using (DbDataReader dr = localstorage.ExecuteReader(cmdExecute))
				{
					while (dr.Read())
					{
						found = true;
						sco1 += Conversions.ToDecimal(dr, "sco1");
						sco2 += Conversions.ToDecimal(dr, "sco2");
						sco3 += Conversions.ToDecimal(dr, "sco3");
						sco4 += Conversions.ToDecimal(dr, "sco4");
						sco5 += Conversions.ToDecimal(dr, "sco5");
						sco6 += Conversions.ToDecimal(dr, "sco6");

						if (OptionGlobal.GesScontiCumulativa == false)
							break;
					}
				}
				return found;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Restituisce lo sconto data la condizione di promozione cliente-articolo
		/// </summary>
		/// <param name="codart"></param>
		/// <param name="anatipo"></param>
		/// <param name="anacod"></param>
		/// <param name="data"></param>
		/// <param name="qta"></param>
		/// <param name="sco1"></param>
		/// <param name="sco2"></param>
		/// <param name="sco3"></param>
		/// <param name="sco4"></param>
		/// <param name="sco5"></param>
		/// <param name="sco6"></param>
		public bool GetScoCliArt(
				string codart,
				string anatipo,
				int anacod,
				DateTime data,
				decimal qta,
				ref decimal sco1,
				ref decimal sco2,
				ref decimal sco3,
				ref decimal sco4,
				ref decimal sco5,
				ref decimal sco6)
		{
			// Without a customer code or an article, the method returns false before any query and
			// leaves the six refs untouched.
			if (anacod == 0 || string.IsNullOrEmpty(codart))
				return false;

			// Because GetSco adds, calling several GetSco wrappers with the same ref variables
			// sums their discounts.
			return GetSco(codart, anatipo, anacod, string.Empty, string.Empty, string.Empty, data, qta,
				ref sco1, ref sco2, ref sco3, ref sco4, ref sco5, ref sco6);
		}

		/// <summary>
		/// Restituisce lo sconto data la condizione di promozione classe articolo-classe cliente
		/// </summary>
		/// <param name="codart"></param>
		/// <param name="codclsana"></param>
		/// <param name="data"></param>
		/// <param name="qta"></param>
		/// <param name="sco1"></param>
		/// <param name="sco2"></param>
		/// <param name="sco3"></param>
		/// <param name="sco4"></param>
		/// <param name="sco5"></param>
		/// <param name="sco6"></param>
		public bool GetScoArtClsAna(
				string codart,
				string codclsana,
				DateTime data,
				decimal qta,
				ref decimal sco1,
				ref decimal sco2,
				ref decimal sco3,
				ref decimal sco4,
				ref decimal sco5,
				ref decimal sco6)
		{
			// Needs both the customer class and the article; otherwise it returns false with no
			// query.
			if (string.IsNullOrEmpty(codclsana) || string.IsNullOrEmpty(codart))
				return false;

			return GetSco(codart, string.Empty, 0, string.Empty, codclsana, string.Empty, data, qta,
				ref sco1, ref sco2, ref sco3, ref sco4, ref sco5, ref sco6);
		}

		/// <summary>
		/// Restituisce lo sconto data la condizione di promozione cliente-classe articoo
		/// </summary>
		/// <param name="anatipo"></param>
		/// <param name="anacod"></param>
		/// <param name="data"></param>
		/// <param name="qta"></param>
		/// <param name="codclsart"></param>
		/// <param name="sco1"></param>
		/// <param name="sco2"></param>
		/// <param name="sco3"></param>
		/// <param name="sco4"></param>
		/// <param name="sco5"></param>
		/// <param name="sco6"></param>
		public bool GetScoAnaClsArt(
				string anatipo,
				int anacod,
				string codclsart,
				DateTime data,
				decimal qta,
				ref decimal sco1,
				ref decimal sco2,
				ref decimal sco3,
				ref decimal sco4,
				ref decimal sco5,
				ref decimal sco6)
		{
			// Needs a non-zero customer code and an article class.
			if (anacod == 0 || string.IsNullOrEmpty(codclsart))
				return false;

			return GetSco(string.Empty, anatipo, anacod, string.Empty, string.Empty, codclsart, data, qta,
				ref sco1, ref sco2, ref sco3, ref sco4, ref sco5, ref sco6);
		}

		/// <summary>
		/// Restituisce lo sconto data la condizione di promozione classe articoo-classe articolo
		/// </summary>
		/// <param name="codclsart"></param>
		/// <param name="codclsana"></param>
		/// <param name="data"></param>	
		/// <param name="qta"></param>
		/// <param name="sco1"></param>
		/// <param name="sco2"></param>
		/// <param name="sco3"></param>
		/// <param name="sco4"></param>
		/// <param name="sco5"></param>
		/// <param name="sco6"></param>
		public bool GetScoClsArtClsAna(
				string codclsart,
				string codclsana,
				DateTime data,
				decimal qta,
				ref decimal sco1,
				ref decimal sco2,
				ref decimal sco3,
				ref decimal sco4,
				ref decimal sco5,
				ref decimal sco6)
		{
			// Needs both class codes.
			if (string.IsNullOrEmpty(codclsart) || string.IsNullOrEmpty(codclsana))
				return false;

			return GetSco(string.Empty, string.Empty, 0, string.Empty, codclsana, codclsart, data, qta,
				ref sco1, ref sco2, ref sco3, ref sco4, ref sco5, ref sco6);
		}

		/// <summary>
		/// Restituisce lo sconto data la condizione di promozione articolo
		/// </summary>
		/// <param name="codart"></param>
		/// <param name="data"></param>	
		/// <param name="qta"></param>
		/// <param name="sco1"></param>
		/// <param name="sco2"></param>
		/// <param name="sco3"></param>
		/// <param name="sco4"></param>
		/// <param name="sco5"></param>
		/// <param name="sco6"></param>
		public bool GetScoArt(
				string codart,
				DateTime data,
				decimal qta,
				ref decimal sco1,
				ref decimal sco2,
				ref decimal sco3,
				ref decimal sco4,
				ref decimal sco5,
				ref decimal sco6)
		{
			// An article alone is enough here; every other key is left empty.
			if (string.IsNullOrEmpty(codart))
				return false;

			return GetSco(codart, string.Empty, 0, string.Empty, string.Empty, string.Empty, data, qta,
				ref sco1, ref sco2, ref sco3, ref sco4, ref sco5, ref sco6);
		}

		/// <summary>
		/// Restituisce lo sconto data la condizione di promozione listino-articolo
		/// </summary>
		/// <param name="cod"></param>
		/// <param name="codart"></param>
		/// <param name="data"></param>
		/// <param name="qta"></param>
		/// <param name="sco1"></param>
		/// <param name="sco2"></param>
		/// <param name="sco3"></param>
		/// <param name="sco4"></param>
		/// <param name="sco5"></param>
		/// <param name="sco6"></param>
		public bool GetScoArt(
				string cod,
				string codart,
				DateTime data,
				decimal qta,
				ref decimal sco1,
				ref decimal sco2,
				ref decimal sco3,
				ref decimal sco4,
				ref decimal sco5,
				ref decimal sco6)
		{
			// This GetScoArt overload also needs the list code; it passes cod in the list
			// position.
			if (string.IsNullOrEmpty(cod) || string.IsNullOrEmpty(codart))
				return false;

			return GetSco(codart, string.Empty, 0, cod, string.Empty, string.Empty, data, qta,
				ref sco1, ref sco2, ref sco3, ref sco4, ref sco5, ref sco6);
		}

		/// <summary>
		/// Restituisce lo sconto data la condizione di promozione cliente
		/// </summary>
		/// <param name="anatipo"></param>
		/// <param name="anacod"></param>
		/// <param name="data"></param>	
		/// <param name="qta"></param>
		/// <param name="sco1"></param>
		/// <param name="sco2"></param>
		/// <param name="sco3"></param>
		/// <param name="sco4"></param>
		/// <param name="sco5"></param>
		/// <param name="sco6"></param>
		public bool GetScoAna(
				string anatipo,
				int anacod,
				DateTime data,
				decimal qta,
				ref decimal sco1,
				ref decimal sco2,
				ref decimal sco3,
				ref decimal sco4,
				ref decimal sco5,
				ref decimal sco6)
		{
			// Only the customer code is checked; anatipo is passed through as given.
			if (anacod == 0)
				return false;

			return GetSco(string.Empty, anatipo, anacod, string.Empty, string.Empty, string.Empty, data, qta,
				ref sco1, ref sco2, ref sco3, ref sco4, ref sco5, ref sco6);
		}

		/// <summary>
		/// Restituisce la provvigione
		/// </summary>
		/// <param name="codage"></param>
		/// <param name="codage2"></param>
		/// <param name="codart"></param>
		/// <param name="anatipo"></param>
		/// <param name="anacod"></param>
		/// <param name="codclsana"></param>
		/// <param name="codclsart"></param>
		/// <param name="data"></param>
		/// <param name="perc"></param>
		/// <param name="valore"></param>
		private bool GetProvv(
				string codage,
				string codage2,
				string codart,
				string anatipo,
				int anacod,
				string codclsana,
				string codclsart,
				DateTime data,
				ref decimal perc,
				ref decimal valore)
		{

			try
			{
				DbCommand cmdExecute = CommandCache.CommandProvv;
				// Ten parameters: Az, two agent codes, article, customer type and code, both
				// classes, then the date twice.
				cmdExecute.Parameters["@p1"].Value = Az;
				cmdExecute.Parameters["@p2"].Value = codage;
				cmdExecute.Parameters["@p3"].Value = codage2;
				cmdExecute.Parameters["@p4"].Value = codart;
				cmdExecute.Parameters["@p5"].Value = anatipo;
				cmdExecute.Parameters["@p6"].Value = anacod;
				cmdExecute.Parameters["@p7"].Value = codclsana;
				cmdExecute.Parameters["@p8"].Value = codclsart;
				cmdExecute.Parameters["@p9"].Value = data.Date;
				cmdExecute.Parameters["@p10"].Value = data.Date;

				bool found = false;
				using (DbDataReader dr = localstorage.ExecuteReader(cmdExecute))
				{
					// Unlike GetSco, only the first row is read, and perc and valore are assigned,
					// not added.
					if (dr.Read())
					{
						found = true;
						perc = Conversions.ToDecimal(dr, "perc");
						valore = Conversions.ToDecimal(dr, "valore");
					}
				}
				return found;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Restituisce la provvigione data la condizione di promozione cliente-articolo
		/// </summary>
		/// <param name="codage"></param>
		/// <param name="codart"></param>
		/// <param name="anatipo"></param>
		/// <param name="anacod"></param>
		/// <param name="data"></param>
		/// <param name="perc"></param>
		/// <param name="valore"></param>
		public bool GetProvvCliArt(
				string codage,
				string codart,
				string anatipo,
				int anacod,
				DateTime data,
				ref decimal perc,
				ref decimal valore)
		{
			// Without a customer code or an article, the method returns false with perc and valore
			// unchanged.
			if (anacod == 0 || string.IsNullOrEmpty(codart))
				return false;

			// codage2 is passed as "" by every wrapper except GetProvvAge.
			return GetProvv(codage, "", codart, anatipo, anacod, string.Empty, string.Empty, data, ref perc, ref valore);
		}

		/// <summary>
		/// Restituisce la provvigione data la condizione di promozione articolo-classe cliente
		/// </summary>
		/// <param name="codage"></param>
		/// <param name="codart"></param>
		/// <param name="codclsana"></param>
		/// <param name="data"></param>
		/// <param name="perc"></param>
		/// <param name="valore"></param>
		public bool GetProvvArtClsAna(
				string codage,
				string codart,
				string codclsana,
				DateTime data,
				ref decimal perc,
				ref decimal valore)
		{
			// Needs the customer class and the article.
			if (string.IsNullOrEmpty(codclsana) || string.IsNullOrEmpty(codart))
				return false;

			return GetProvv(codage, "", codart, string.Empty, 0, codclsana, string.Empty, data, ref perc, ref valore);
		}

		/// <summary>
		/// Restituisce la provvigione data la condizione di promozione cliente-classe articolo
		/// </summary>
		/// <param name="codage"></param>
		/// <param name="anatipo"></param>
		/// <param name="anacod"></param>
		/// <param name="codclsart"></param>
		/// <param name="data"></param>
		/// <param name="perc"></param>
		/// <param name="valore"></param>
		public bool GetProvvAnaClsArt(
				string codage,
				string anatipo,
				int anacod,
				string codclsart,
				DateTime data,
				ref decimal perc,
				ref decimal valore)
		{
			// Needs the customer code and the article class.
			if (anacod == 0 || string.IsNullOrEmpty(codclsart))
				return false;

			return GetProvv(codage, "", string.Empty, anatipo, anacod, string.Empty, codclsart, data, ref perc, ref valore);
		}

		/// <summary>
		/// Restituisce la provvigione data la condizione di promozione classe articolo-classe cliente
		/// </summary>
		/// <param name="codage"></param>
		/// <param name="codclsart"></param>
		/// <param name="codclsana"></param>
		/// <param name="data"></param>
		/// <param name="perc"></param>
		/// <param name="valore"></param>
		public bool GetProvvClsArtClsAna(
				string codage,
				string codclsart,
				string codclsana,
				DateTime data,
				ref decimal perc,
				ref decimal valore)
		{
			// Needs both classes.
			if (string.IsNullOrEmpty(codclsart) || string.IsNullOrEmpty(codclsana))
				return false;

			return GetProvv(codage, "", string.Empty, string.Empty, 0, codclsana, codclsart, data, ref perc, ref valore);
		}

		/// <summary>
		/// Restituisce la provvigione data la condizione di promozione articolo
		/// </summary>
		/// <param name="codage"></param>
		/// <param name="codart"></param>
		/// <param name="data"></param>
		/// <param name="perc"></param>
		/// <param name="valore"></param>
		public bool GetProvvArt(
				string codage,
				string codart,
				DateTime data,
				ref decimal perc,
				ref decimal valore)
		{
			// An article alone is enough for this condition.
			if (string.IsNullOrEmpty(codart))
				return false;

			return GetProvv(codage, "", codart, string.Empty, 0, string.Empty, string.Empty, data, ref perc, ref valore);
		}

		/// <summary>
		/// Restituisce la provvigione data la condizione di promozione cliente
		/// </summary>
		/// <param name="codage"></param>
		/// <param name="anatipo"></param>
		/// <param name="anacod"></param>
		/// <param name="data"></param>
		/// <param name="perc"></param>
		/// <param name="valore"></param>
		public bool GetProvvAna(
				string codage,
				string anatipo,
				int anacod,
				DateTime data,
				ref decimal perc,
				ref decimal valore)
		{
			// Only a zero customer code is rejected.
			if (anacod == 0)
				return false;

			return GetProvv(codage, "", string.Empty, anatipo, anacod, string.Empty, string.Empty, data, ref perc, ref valore);
		}

		/// <summary>
		/// Restituisce la provvigione data la condizione di promozione agente
		/// </summary>
		/// <param name="codage"></param>
		/// <param name="data"></param>
		/// <param name="perc"></param>
		/// <param name="valore"></param>
		public bool GetProvvAge(
				string codage,
				DateTime data,
				ref decimal perc,
				ref decimal valore)
		{
			// The only call that binds the agent code to both agent parameters; every other key is
			// empty.
			return GetProvv(codage, codage, string.Empty, string.Empty, 0, string.Empty, string.Empty, data, ref perc, ref valore);
		}

		/// <summary>
		/// Controlla se esistono record nella tabella ArticoliRiass 
		/// </summary>
		/// <param name="anaCodGrp"></param>
		/// <param name="anaCod"></param>
		/// <returns></returns>
		public bool GetArticoliRiassIsEnabled(int anaCodGrp, int anaCod)
		{
			// True when any ArticoliRiass row of Az matches either the group or the customer code.
			// LIMIT 1 stops the scan at the first match.
			string sql = "SELECT Az FROM ArticoliRiass WHERE ";
			sql += string.Format("Az = {0} AND ", Conversions.ToSql(Az));
			sql += string.Format("(AnaCodGrp = {0} OR ", Conversions.ToSql(anaCodGrp));
			sql += string.Format("AnaCod = {0}) ", Conversions.ToSql(anaCod));
			sql += " LIMIT 1";

			using(DbDataReader dr = localstorage.ExecuteReader(sql))
			{
				// The result of Read is the answer, and the using block disposes the reader on
				// return.
				return dr.Read();
			}
		}

		/// <summary>
		/// Restituisce il gruppo cessionario di un articolo 
		/// A differenza della vhost, non viene utilizzata la data poiche' la gestione attuale
		/// non supporta la diversificazione in base alla data.
		/// </summary>
		/// <param name="anaCodGrp"></param>
		/// <param name="anaCod"></param>
		/// <param name="codArt"></param>
		/// <param name="anaCodCes"></param>
		/// <param name="tipo"></param>
		/// <returns></returns>
		public bool GetArticoliRiassCliente(int anaCodGrp,
				int anaCod,
				string codArt,
				ref int anaCodCes,
				ref byte tipo,
				ref bool escl)
		{
			// Customer level: the group, the customer and the article; destination and merchandise
			// groups are left empty.
			return GetArticoliRiass(anaCodGrp, anaCod, "", codArt, "", "", ref anaCodCes, ref tipo, ref escl);
		}

		/// <summary>
		/// Restituisce il gruppo cessionario per il gruppo clienti passato come parametro
		/// </summary>
		/// <param name="anaCodGrp"></param>
		/// <param name="codArt"></param>
		/// <param name="anaCodCes"></param>
		/// <param name="tipo"></param>
		/// <returns></returns>
		public bool GetArticoliRiassGruppo(int anaCodGrp,
				string codArt,
				ref int anaCodCes,
				ref byte tipo,
				ref bool escl)
		{
			// Group level: customer code 0, only the group and the article.
			return GetArticoliRiass(anaCodGrp, 0, "", codArt, "", "", ref anaCodCes, ref tipo, ref escl);
		}

		/// <summary>
		/// Restituisce il gruppo cessionario del cliente-articolo passato come parametro
		/// </summary>
		/// <param name="anaCodGrp"></param>
		/// <param name="anaCod"></param>
		/// <param name="codDest"></param>
		/// <param name="codArt"></param>
		/// <param name="codGMerc"></param>
		/// <param name="codSGMerc"></param>
		/// <param name="anaCodCes"></param>
		/// <param name="tipo"></param>
		/// <returns></returns>
		private bool GetArticoliRiass(int anaCodGrp,
			int anaCod,
			string codDest,
			string codArt,
			string codGMerc,
			string codSGMerc, 
			ref int anaCodCes,
			ref byte tipo,
			ref bool escl)
		{
			try
			{
				DbCommand cmdExecute = CommandCache.CommandArticoliRiass;
				// Seven parameters bound in order: Az, group, customer, destination, article,
				// merchandise group, subgroup.
				cmdExecute.Parameters["@p1"].Value = Az;
				cmdExecute.Parameters["@p2"].Value = anaCodGrp;
				cmdExecute.Parameters["@p3"].Value = anaCod;
				cmdExecute.Parameters["@p4"].Value = codDest;
				cmdExecute.Parameters["@p5"].Value = codArt;
				cmdExecute.Parameters["@p6"].Value = codGMerc;
				cmdExecute.Parameters["@p7"].Value = codSGMerc;

				try
				{
					using (DbDataReader dr = localstorage.ExecuteReader(cmdExecute))
					{
						if (dr.Read())
						{
							// anaCodCes, tipo and escl are set only when a row is read; on false
							// they keep the caller's values.
							anaCodCes = Conversions.ToInt(dr, "AnaCodCes");
							tipo = Conversions.ToByte(dr, "tipo");
							escl = Conversions.ToBool(dr, "escl");
							return true;
						}
						else
						{
							return false;
						}
					}
				}
				catch (Exception ex)
				{
					throw ex;
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Restituisce i dati di anagrafe abbinato per le tipologie di vendita
		/// Utilizzato a fronte del codcliente dell'artcliente
		/// </summary>
		/// <param name="anaCodGrp"></param>
		/// <param name="anaCodCes"></param>
		/// <param name="tipoVend"></param>
		/// <param name="codList"></param>
		/// <returns></returns>
		public bool GetanaAbbGruppoCes(int anaCodGrp,
				int anaCodCes,
				ref byte tipoVend,
				ref string codList)
		{
			// tipoVend receives the Tipovend1 column and codList the CodList column; the TipoVend2
			// value goes to a local that is discarded.
			byte tipoVend2 = 0;

			return GetanaAbbTipoVend(anaCodGrp, anaCodCes, ref tipoVend, ref tipoVend2, ref codList);
		}

		/// <summary>
		/// Restituisce i dati di anagrafe abbinato per le tipologie di vendita
		/// Utilizzato a fronte del codcliente dell'artcliente
		/// </summary>
		/// <param name="anaCodGrp"></param>
		/// <param name="anaCodCes"></param>
		/// <param name="tipoVend"></param>
		/// <param name="codList"></param>
		/// <returns></returns>
		public bool GetanaAbbCes(int anaCodCes,
				ref byte tipoVend,
				ref string codList)
		{
			byte tipoVend2 = 0;

			string codList1 = "";

			// The caller's tipoVend is bound to the second slot, so it receives TipoVend2, while
			// Tipovend1 and CodList go to discarded locals. For a row with Tipovend1 1 and
			// TipoVend2 2, this returns 2, where GetanaAbbGruppoCes returns 1.
			return GetanaAbbTipoVend(0, anaCodCes, ref tipoVend2, ref tipoVend, ref codList1);
		}

		/// <summary>
		/// Restituisce la tipologia di vendita passata come prametro
		/// </summary>
		/// <param name="anaCodGrp"></param>
		/// <param name="tipoVend"></param>
		/// <param name="codList"></param>
		/// <returns></returns>
		public bool GetanaAbbGruppo(int anaCodGrp,
				ref byte tipoVend,
				ref string codList)
		{
			byte tipoVend2 = 0;

			string codList1 = "";

			// Same slot arrangement as GetanaAbbCes, but keyed by group with the ces code 0;
			// tipoVend receives TipoVend2.
			return GetanaAbbTipoVend(anaCodGrp, 0, ref tipoVend2, ref tipoVend, ref codList1);
		}

		/// <summary>
		/// Restituisce l'anagrafe abbinato per la tipologia di vendita
		/// </summary>
		/// <param name="anaCodGrp"></param>
		/// <param name="anaCodCes"></param>
		/// <param name="tipoVend1"></param>
		/// <param name="tipoVend2"></param>
		/// <param name="codList"></param>
		/// <returns></returns>
		private bool GetanaAbbTipoVend(int anaCodGrp,
				int anaCodCes,
				ref byte tipoVend1,
				ref byte tipoVend2,
				ref string codList)
		{

			try
			{
				DbCommand cmdExecute = CommandCache.CommandAnagAbb;
				// Only three keys: Az, group and ces. Both outputs come from the first row.
				cmdExecute.Parameters["@p1"].Value = Az;
				cmdExecute.Parameters["@p2"].Value = anaCodGrp;
				cmdExecute.Parameters["@p3"].Value = anaCodCes;

				try
				{
					using (DbDataReader dr = localstorage.ExecuteReader(cmdExecute))
					{
						if (dr.Read())
						{
							tipoVend1 = Conversions.ToByte(dr, "Tipovend1");
							tipoVend2 = Conversions.ToByte(dr, "TipoVend2");
							codList = Conversions.ToString(dr, "CodList");

							return true;
						}
						else
						{
							return false;
						}
					}
				}
				catch (Exception ex)
				{
					throw ex;
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Crea la tabella di appoggio per memorizzare la situazione contabile dei clienti
		/// </summary>
		public void PrintingTotalsCreateTable()
		{
			try
			{
				// controlla se la tabella e' gia' stata creata
				if (Shared.ExistTable(Data.ConnectionString, "TotInLinea"))
					return;

				DbCommand cmd = localstorage.GetCommand();
				// 26 columns: five key columns, five rate/taxable/tax triples and six totals. This
				// is the order PrintingTotalsInsertData writes its VALUES in.
				string stmt = "CREATE TABLE TotInLinea ( ";
				stmt += "Az smallint NOT NULL, ";
				stmt += "Tipo nvarchar(4) NOT NULL,";
				stmt += "Anno smallint NOT NULL ,";
				stmt += "Serie nvarchar(3) NOT NULL,";
				stmt += "Nr int NOT NULL ,";
				stmt += "AlIva1 money,";
				stmt += "Impon1 money,";
				stmt += "Impos1 money,";
				stmt += "AlIva2 money,";
				stmt += "Impon2 money,";
				stmt += "Impos2 money,";
				stmt += "AlIva3 money,";
				stmt += "Impon3 money,";
				stmt += "Impos3 money,";
				stmt += "AlIva4 money,";
				stmt += "Impon4 money,";
				stmt += "Impos4 money,";
				stmt += "AlIva5 money,";
				stmt += "Impon5 money,";
				stmt += "Impos5 money,";
				stmt += "TotFatSosp money,";
				stmt += "TotDocDaPag money,";
				stmt += "TotInsSosp money,";
				stmt += "TotDdtSosp money,";
				stmt += "TotPagFat money,";
				stmt += "TotPagIns money,";
				stmt += "CONSTRAINT PK_TotInLinea PRIMARY KEY";
				stmt += "(";
				stmt += "\tAz,";
				stmt += "\tTipo,";
				stmt += "\tAnno,";
				stmt += "\tSerie,";
				stmt += "\tNr";
				stmt += ") ";
				stmt += ") ";

				cmd.CommandText = stmt;
				cmd.ExecuteNonQuery();

			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		
		/// <summary>
		/// Rimuove i dati passati come parametro dalla tabella di appoggio TotInLinea
		/// </summary>
		public void PrintingTotalsDeleteData(short az,
				string tipo,
				short anno,
				string serie,
				int nr)
		{
			try
			{
				string sql = "DELETE FROM TotInLinea ";
				// Removes the single row for this key; az is a parameter here, not the Az field.
				sql += " WHERE az = " + Conversions.ToSql(az) + " and";
				sql += " tipo = " + Conversions.ToSql(tipo) + " and";
				sql += " anno = " + Conversions.ToSql(anno) + " and";
				sql += " serie = " + Conversions.ToSql(serie) + " and";
				sql += " nr = " + Conversions.ToSql(nr);

				DbCommand cmd = localstorage.GetCommand();
				cmd.CommandText = sql;
				cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		
		/// <summary>
		/// inserisce i dati nella tabella di appoggio TotInLinea
		/// </summary>
		public void PrintingTotalsInsertData(short az,
				string tipo,
				short anno,
				string serie,
				int nr,
				Hashtable castaliq,
				decimal totFat,
				decimal totDocDaPag,
				decimal totIns,
				decimal totDdtSosp,
				decimal totPagFat,
				decimal totPagIns)
		{
			try
			{
				// The value list is built first without the INSERT prefix, so its trailing comma
				// can be cut off before the prefix is added.
				string sql = "";

				sql += Conversions.ToSql(az) + ",";
				sql += Conversions.ToSql(tipo) + ",";
				sql += Conversions.ToSql(anno) + ",";
				sql += Conversions.ToSql(serie) + ",";
				sql += Conversions.ToSql(nr) + ",";

				decimal aliq, impon, impos;

				// Keys must be decimal rates and values decimal taxable amounts, or the casts
				// throw. The triples follow the Hashtable's enumeration order, not rate order.
				foreach (decimal key in castaliq.Keys)
				{
					impon = (decimal)castaliq[key];
					aliq = key; 
					// Tax is taxable times rate over 100. For example, key 22 with value 100 gives
					// 22, and key 10 with 50 gives 5.
					impos = impon * aliq / 100;

					sql += Conversions.ToSql(key) + ",";
					sql += Conversions.ToSql(impon) + ",";
					sql += Conversions.ToSql(impos) + ",";
				}

				// Pads the triples to five: with two rates in castaliq, three "0,0,0," groups are
				// added.
				for (int i = castaliq.Count; i < 5; i++)
				{
					sql += "0,0,0,";
				}

				// Substring drops the last comma; the statement then becomes INSERT INTO
				// TotInLinea VALUES ( followed by the key and rate values.
				sql = "INSERT INTO TotInLinea VALUES (" + sql.Substring(0, sql.Length - 1);

				sql += ",";
				// The six totals follow in table order: TotFatSosp, TotDocDaPag, TotInsSosp,
				// TotDdtSosp, TotPagFat, TotPagIns.
				sql += Conversions.ToSql(totFat) + ",";
				sql += Conversions.ToSql(totDocDaPag) + ",";
				sql += Conversions.ToSql(totIns) + ",";
				sql += Conversions.ToSql(totDdtSosp);

				sql += ",";
				sql += Conversions.ToSql(totPagFat) + ",";
				sql += Conversions.ToSql(totPagIns);

				sql += ")";

				DbCommand cmd = localstorage.GetCommand();
				cmd.CommandText = sql;
				cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		#endregion

			#region ArticoliFreq
			/// <summary>
			/// Controlla se l'articolo di riferimento e' presente in ArticoliFreq
			/// </summary>
			public bool ExistArticoliFreq(string anaTipo, int anaCod, string codDest, string codArt)
			{
				try
				{
					string sql = "SELECT Az FROM ArticoliFreq WHERE ";
					sql += "Az = " + Conversions.ToSql(Az);
					sql += " and AnaTipo = " + Conversions.ToSql(anaTipo);
					sql += " and AnaCod = " + Conversions.ToSql(anaCod);
					sql += " and CodDest = " + Conversions.ToSql(codDest);
					sql += " and CodArt = " + Conversions.ToSql(codArt);
					// Matches on Az, customer type and code, destination and article.
					return localstorage.ExistRow(sql);
				}
				catch (Exception ex)
				{
					// Errors are passed to Shared.HandleError with this as sender and not
					// rethrown. A failed query then returns false, the same as a missing row.
					Shared.HandleError(this, ex);
				}
				return false;
			}

			/// <summary>
			/// Torna la quantita' di articoli di riferimento dell'articolo 
			/// </summary>
			public decimal GetQtaArticoliFreq(string anaTipo, int anaCod, string codDest, string codArt)
			{
				try
				{
					string sql = "SELECT Qta FROM ArticoliFreq WHERE ";
					sql += "Az = " + Conversions.ToSql(Az);
					sql += " and AnaTipo = " + Conversions.ToSql(anaTipo);
					sql += " and AnaCod = " + Conversions.ToSql(anaCod);
					sql += " and CodDest = " + Conversions.ToSql(codDest);
					sql += " and CodArt = " + Conversions.ToSql(codArt);
					return localstorage.ExecuteScalarDecimal(sql);
				}
				catch (Exception ex)
				{
					Shared.HandleError(this, ex);
				}
				// Returned after a handled error, so a failure cannot be told apart from a stored
				// quantity of 0.
				return new decimal(0);
			}

			/// <summary>
			/// Aggiunge un articolo alla tabella articoliFreq
			/// </summary>
			public void InsertArticoliFreq(string anaTipo, int anaCod, string codDest, string codArt, decimal qta)
			{
				try
				{
					const string STMT = "INSERT INTO ArticoliFreq";
					const string FIELDS = " (Az, AnaTipo, AnaCod, CodDest, CodArt, Guid, Qta)";
					const string VALUES = " VALUES (?, ?, ?, ?, ?, ?, ?)";

					string stmt = STMT + FIELDS + VALUES;

					// Uses this class's GetCommand wrapper, so the insert runs outside any caller
					// transaction.
					DbCommand cmd = GetCommand();
					cmd.AddParameter("@p1", DbType.Int16);
					cmd.AddParameter("@p2", DbType.String, 1);
					cmd.AddParameter("@p3", DbType.Int32);
					cmd.AddParameter("@p4", DbType.String, 5);
					cmd.AddParameter("@p5", DbType.String, 20);
					cmd.AddParameter("@p6", DbType.Guid);
					cmd.AddParameter("@p7", DbType.Decimal);

					cmd.SetParameterValue("@p1", Az);
					cmd.SetParameterValue("@p2", anaTipo);
					cmd.SetParameterValue("@p3", anaCod);
					cmd.SetParameterValue("@p4", codDest);
					cmd.SetParameterValue("@p5", codArt);
					// Each insert gets a freshly generated Guid value.
					cmd.SetParameterValue("@p6", Guid.NewGuid());
					cmd.SetParameterValue("@p7", qta);

					cmd.CommandText = stmt;
					cmd.ExecuteNonQuery();
				}
				catch (Exception ex)
				{
					// Failures are handled, not rethrown, so the caller gets no signal that the
					// insert failed.
					Shared.HandleError(this, ex); 
				}
			}

			/// <summary>
			/// Aggiorna un articolo alla tabella articoliFreq
			/// </summary>
			public void UpdateQtaArticoliFreq(string anaTipo, int anaCod, string codDest, string codArt, decimal qta)
			{
				try
				{
					const string STMT = "UPDATE ArticoliFreq SET";
					const string FIELDS = " Qta=?";
					const string WHERES = " WHERE Az=? AND AnaTipo=? AND AnaCod=? AND CodDest=? AND CodArt=?";

					string stmt = STMT + FIELDS + WHERES;

					DbCommand cmd = GetCommand();
					// Qta is the first parameter, followed by the five WHERE keys in the
					// statement's order.
					cmd.AddParameter("@p1", DbType.Decimal);
					cmd.AddParameter("@p2", DbType.Int16);
					cmd.AddParameter("@p3", DbType.String, 1);
					cmd.AddParameter("@p4", DbType.Int32);
					cmd.AddParameter("@p5", DbType.String, 5);
					cmd.AddParameter("@p6", DbType.String, 20);

					cmd.SetParameterValue("@p1", qta);
					cmd.SetParameterValue("@p2", Az);
					cmd.SetParameterValue("@p3", anaTipo);
					cmd.SetParameterValue("@p4", anaCod);
					cmd.SetParameterValue("@p5", codDest);
					cmd.SetParameterValue("@p6", codArt);

					cmd.CommandText = stmt;
					cmd.ExecuteNonQuery();
				}
				catch (Exception ex)
				{
					Shared.HandleError(this, ex); 
				}
			}

			/// <summary>
			/// Cancella un articolo dalla tabella articoliFreq
			/// </summary>
			public void DeleteArticoliFreq(string anaTipo, int anaCod, string codDest, string codArt)
			{
				try
				{
					const string STMT = "DELETE FROM ArticoliFreq";
					const string WHERES = " WHERE Az=? AND AnaTipo=? AND AnaCod=? AND CodDest=? AND CodArt=?";

					string stmt = STMT + WHERES;

					DbCommand cmd = GetCommand();
					// Five key parameters, in the same order as the WHERE clause.
					cmd.AddParameter("@p1", DbType.Int16);
					cmd.AddParameter("@p2", DbType.String, 1);
					cmd.AddParameter("@p3", DbType.Int32);
					cmd.AddParameter("@p4", DbType.String, 5);
					cmd.AddParameter("@p5", DbType.String, 20);

					cmd.SetParameterValue("@p1", Az);
					cmd.SetParameterValue("@p2", anaTipo);
					cmd.SetParameterValue("@p3", anaCod);
					cmd.SetParameterValue("@p4", codDest);
					cmd.SetParameterValue("@p5", codArt);

					cmd.CommandText = stmt;
					cmd.ExecuteNonQuery();
				}
				catch (Exception ex)
				{
					Shared.HandleError(this, ex); 
				}
			}
			#endregion ArticoliFreq

			#region Impegni e pagamenti
			/// <summary>
			/// Torna quanto pagato dal cliente in base degli incassi fatturati
			/// </summary>
			/// <param name="anaTipo"></param>
			/// <param name="anaCod"></param>
			/// <returns></returns>
			public decimal GetTotImportoPagato(string anaTipo, int anaCod)
			{
				decimal result;

				// A null or empty type returns 0 before any query runs.
				if (anaTipo == null || anaTipo == "")
					return 0;

				// Sums payment amounts linked to each instalment; COALESCE makes the sum 0 when
				// nothing matches.
				string sql = "SELECT COALESCE(SUM(ScadenPag.ImpPag), 0) ";
				sql += "FROM Scaden LEFT JOIN ScadenPag ON ";
				sql += "Scaden.Az = ScadenPag.Az AND ";
				sql += "Scaden.AnaTipo = ScadenPag.AnaTipo AND ";
				sql += "Scaden.AnaCod = ScadenPag.AnaCod AND ";
				sql += "Scaden.Anno = ScadenPag.ScaAnno AND ";
				sql += "Scaden.Serie = ScadenPag.ScaSerie AND ";
				sql += "Scaden.Num = ScadenPag.ScaNum AND ";
				sql += "Scaden.Rata = ScadenPag.ScaRata WHERE";
				sql += " Scaden.Az = " + Conversions.ToSql(Shared.AZIENDA);
				if (!string.IsNullOrEmpty(anaTipo))
					sql += " AND Scaden.AnaTipo = " + Conversions.ToSql(anaTipo);
				// A zero customer code adds no code filter, so amounts for every code of that type
				// are summed.
				if (anaCod != 0)
					sql += " AND Scaden.AnaCod = " + Conversions.ToSql(anaCod);

				// Instalments with Saldo 'S' are excluded, with NULL treated as ''. Only Ins = 0
				// rows count.
				sql += " AND CoalEsce(Scaden.Saldo, '') <> 'S'";
				sql += " AND Scaden.Ins = 0";
				try
				{
					result = localstorage.ExecuteScalarDecimal(sql);;
					return result;
				}
				catch (Exception ex)
				{
					Shared.HandleError(this, ex);
					return 0.0m;
				}
			}
		
			/// <summary>
			/// Torna quanto fatturato da saldare (no insoluti, senza note di credito)
			/// </summary>
			/// <param name="anaTipo"></param>
			/// <param name="anaCod"></param>
			/// <returns></returns>
			public decimal GetTotImportoFatturato(string anaTipo, int anaCod)
			{
				decimal result;

				if (anaTipo == null || anaTipo == "")
					return 0;

				// Sum of Imp over open instalments with Ins = 0, using the same type and code
				// rules as GetTotImportoPagato.
				string sql = "SELECT COALESCE(SUM(Imp), 0) AS DaPag FROM Scaden WHERE";
				sql += " Scaden.Az = " + Conversions.ToSql(Shared.AZIENDA);
				if (!string.IsNullOrEmpty(anaTipo))
				   sql += " AND Scaden.AnaTipo = " + Conversions.ToSql(anaTipo);
				if (anaCod != 0)
				   sql += " AND Scaden.AnaCod = " + Conversions.ToSql(anaCod);
				sql += " AND CoalEsce(Scaden.Saldo, '') <> 'S'";
				sql += " AND Ins = 0";
				try
				{
					result = localstorage.ExecuteScalarDecimal(sql);
					return result;
				}
				catch (Exception ex)
				{
					Shared.HandleError(this, ex);
					return 0.0m;
				}
			}
		
			/// <summary>
			/// Torna quanto fatturato da saldare insoluto
			/// </summary>
			/// <param name="anaTipo"></param>
			/// <param name="anaCod"></param>
			/// <returns></returns>
			public decimal GetTotImportoFatturatoInsoluto(string anaTipo, int anaCod)
			{
				if (anaTipo == null || anaTipo == "")
					return 0;

				string sql = "SELECT COALESCE(SUM(Imp), 0) AS DaPag FROM Scaden WHERE";
				sql += " Scaden.Az = " + Conversions.ToSql(Shared.AZIENDA);
				if (!string.IsNullOrEmpty(anaTipo))
					sql += " AND Scaden.AnaTipo = " + Conversions.ToSql(anaTipo);
				if (anaCod != 0)
					sql += " AND Scaden.AnaCod = " + Conversions.ToSql(anaCod);
				sql += " AND CoalEsce(Scaden.Saldo, '') <> 'S'";
				// The Ins = 1 counterpart of GetTotImportoFatturato.
				sql += " AND Ins = 1";
				try
				{
					return localstorage.ExecuteScalarDecimal(sql);;
				}
				catch (Exception ex)
				{
					Shared.HandleError(this, ex);
					return 0.0m;
				}
			}

			/// <summary>
			/// Restituisce il totale dei documenti
			/// </summary>
			public decimal GetTotImportoDocumenti(string anaTipo, int anaCod, string codDest)
			{
				if (anaTipo == null || anaTipo == "") 
					return 0;

				string sql = "";
				sql += "SELECT ";
				// The balance is TotBVDaFat minus TotBVImpPag, with NULL counted as 0.
				sql += "COALESCE(ProgrAnag.TotBVDaFat, 0) - ";
				sql += "COALESCE(ProgrAnag.TotBVImpPag, 0)";
				sql += "FROM ProgrAnag ";
				sql += "WHERE ProgrAnag.Az = " + Conversions.ToSql(Shared.AZIENDA);
				if (!string.IsNullOrEmpty(anaTipo))
					sql += " AND ProgrAnag.AnaTipo = " + Conversions.ToSql(anaTipo);
				// codDest filters only when a customer code is given; with code 0 the destination
				// is ignored.
				if (anaCod != 0)
				{
					sql += " AND ProgrAnag.AnaCod = " + Conversions.ToSql(anaCod);
					sql += " AND ProgrAnag.CodDest = " + Conversions.ToSql(codDest);
				}
				try
				{
					decimal tot = localstorage.ExecuteScalarDecimal(sql);;

					// sommo le tabelle temporanee
					sql = sql.Replace("ProgrAnag", "ProgrAnagTmp");
					tot += localstorage.ExecuteScalarDecimal(sql);;

					// Subtracts ImpPag minus ImpAbb for ScadenPag rows whose SyncDis, ScaNum and
					// ScaRata are all 0 or NULL.
					sql = @"
					SELECT
						sum(COALESCE(ScadenPag.ImpPag, 0) - COALESCE(ScadenPag.ImpAbb, 0)) as TotPagSosp
					FROM ScadenPag WHERE 
					COALESCE(ScadenPag.SyncDis, 0) = 0
					and COALESCE(ScadenPag.ScaNum,0) = 0
					and COALESCE(ScadenPag.ScaRata,0) = 0";
					if (!string.IsNullOrEmpty(anaTipo))
						sql += " AND ScadenPag.AnaTipo = " + Conversions.ToSql(anaTipo);
					if (anaCod != 0)
					{
						sql += " AND ScadenPag.AnaCod = " + Conversions.ToSql(anaCod);
						sql += " AND COALESCE(ScadenPag.CodDest, '') = " + Conversions.ToSql(codDest);
					}
					sql += " group by ScadenPag.AnaTipo,ScadenPag.AnaCod,ScadenPag.CodDest";
					// For example, ProgrAnag 500-200 gives 300, the Tmp table adds 50 and the
					// payments subtract 30, so the result is 320.
					tot -= localstorage.ExecuteScalarDecimal(sql);;

					return tot;
				}
				catch (Exception ex)
				{
					Shared.HandleError(this, ex);
					return 0.0m;
				}
			}
		
			/// <summary>
			/// Restituisce il totale della fatture (no note di credito)
			/// </summary>
			public decimal GetTotFatDaPag(string anaTipo, int anaCod, bool ins) 
			{
				try
				{
					string sql = "SELECT COALESCE(SUM(Imp), 0) AS DaPag FROM Scaden WHERE";
					sql += " Az = " + Conversions.ToSql(Shared.AZIENDA);
					sql += " AND AnaTipo = " + Conversions.ToSql(anaTipo);
					sql += " AND AnaCod = " + Conversions.ToSql(anaCod);
					sql += " AND CoalEsce(Saldo, '') <> 'S'";
					// ins true matches Ins = true only; false also counts rows where Ins is NULL.
					if (ins)
						sql += " AND Ins = " + Conversions.ToSql(true);
					else
						sql += " AND (Ins = " + Conversions.ToSql(false) + " OR Ins IS NULL)";
					
					return localstorage.ExecuteScalarDecimal(sql);;
				}
				catch (Exception ex)
				{
					Shared.HandleError(this, ex);
				}
				return new decimal(0);
			}

		public decimal GetScadenRDScad(string anaTipo, int anaCod) 
		{
			// Uses the current date and time; the overload below keeps only the date part.
			return GetScadenRDScad(anaTipo, anaCod, DateTime.Now);
		}

			public decimal GetScadenRDScad(string anaTipo, int anaCod, DateTime data) 
			{
				try
				{
					string sql = "SELECT COALESCE(SUM(Imp), 0) AS DaPag FROM Scaden WHERE";
					sql += " Az = " + Conversions.ToSql(Shared.AZIENDA);
					sql += " AND AnaTipo = " + Conversions.ToSql(anaTipo);
					sql += " AND AnaCod = " + Conversions.ToSql(anaCod);
					sql += " AND CoalEsce(Saldo, '') <> 'S'";
					// Only Tipo 3 or 4 count, and DataScad must be strictly before the date. For
					// 10 May, an instalment due 9 May counts and one due 10 May does not.
					sql += " AND (Tipo = 3 OR Tipo = 4)";
					sql += " AND DataScad < " + Conversions.ToSqlDateOnly(data);
					
					return localstorage.ExecuteScalarDecimal(sql);;
				}
				catch (Exception ex)
				{
					Shared.HandleError(this, ex);
				}
				return new decimal(0);
			}
		#endregion Impegni e pagamenti

			#region Riepilogo
			public void GetTotRes(string anaTipo, int anaCod, string codDest, int meseRif, out decimal resTotFat, out decimal resTotBVDaFat, out decimal resUti)
			{
				// The out values are zeroed first, so they are assigned even when the queries
				// fail.
				resTotFat = new decimal(0);
				resTotBVDaFat = new decimal(0);
				resUti = new decimal(0);
				try
				{
					string sql = "SELECT ResTotFatPrec, ResTotBVDaFatPrec, ResUti FROM ProgrAnag";
					sql += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);
					sql += " AND AnaTipo = " + Conversions.ToSql(anaTipo);
					sql += " AND AnaCod = " + Conversions.ToSql(anaCod);
					sql += " AND CodDest = " + Conversions.ToSql(codDest);
					// Only the row whose ResMeseRif equals meseRif is read.
					sql += " AND ResMeseRif = " + Conversions.ToSql(meseRif);

					DbCommand cmd = localstorage.GetCommand();
					cmd.CommandText = sql;

					using (DbDataReader dr = localstorage.ExecuteReader(cmd))
					{
						if (dr.Read())
						{
							// Adding to zero copies the first row's values; later rows are not
							// read.
							resTotFat = resTotFat + Conversions.ToDecimal(dr, "ResTotFatPrec");
							resTotBVDaFat = resTotBVDaFat + Conversions.ToDecimal(dr, "ResTotBVDaFatPrec");
							resUti = resUti + Conversions.ToDecimal(dr, "ResUti");
						}
					}

					// Only "FROM ProgrAnag" is replaced, which is enough because the columns here
					// are unqualified.
					sql = sql.Replace("FROM ProgrAnag", "FROM ProgrAnagTmp");

					DbCommand cmdTmp = localstorage.GetCommand();
					cmdTmp.CommandText = sql;

					using (DbDataReader dr = localstorage.ExecuteReader(cmdTmp))
					{
						if (dr.Read())
						{
							// The temporary row's values are added on top of the main table's.
							resTotFat = resTotFat + Conversions.ToDecimal(dr, "ResTotFatPrec");
							resTotBVDaFat = resTotBVDaFat + Conversions.ToDecimal(dr, "ResTotBVDaFatPrec");
							resUti = resUti + Conversions.ToDecimal(dr, "ResUti");
						}
					}
				}
				catch (Exception ex)
				{
					// A failure in the second query leaves the sums from the first one in the
					// outputs.
					Shared.HandleError(this, ex);
				}
			}
		
			/// <summary>
			/// Torna gli importi pagati
			/// </summary>
			public decimal GetImpPagDoc(DateTime daDataPag, DateTime aDataPag) 
			{
				try
				{
					string sql = "SELECT COALESCE(SUM(ImpPag), 0) AS ImpPag FROM DocTes WHERE";
					sql += " Az = " + Conversions.ToSql(Shared.AZIENDA);
					// Both bounds are inclusive and are converted with ToSql, not ToSqlDateOnly.
					sql += " AND DataPag >= " + Conversions.ToSql(daDataPag);
					sql += " AND DataPag <= " + Conversions.ToSql(aDataPag);
					// Counts documents whose UidIns is the literal 'Mobile' or the current
					// SyncUidIns.
					sql += " AND (UidIns = 'Mobile' OR UidIns = " + Conversions.ToSql(Shared.GetCurrentParamAz.SyncUidIns) + ")";
					
					return localstorage.ExecuteScalarDecimal(sql);;
				}
				catch (Exception ex)
				{
					Shared.HandleError(this, ex);
				}
				return new decimal(0);
			}

			/// <summary>
			/// Torna gli importi pagati
			/// </summary>
			public decimal GetImpPagSca(DateTime daDataPag, DateTime aDataPag) 
			{
				try
				{
					// Every filter is on Pag columns; the LEFT JOIN to Scaden adds no condition.
					string sql = "SELECT COALESCE(SUM(Pag.ImpPag), 0) AS ImpPag FROM ScadenPag Pag LEFT JOIN Scaden Sca ON ";
					sql += "Pag.Az = Sca.Az AND Pag.Anno = Sca.Anno AND Pag.ScaSerie = Sca.Serie AND Pag.ScaNum = Sca.Num AND Pag.ScaRata = Sca.Rata";
					sql += " WHERE Pag.Az = " + Conversions.ToSql(Shared.AZIENDA);
					sql += " AND Pag.DataPag >= " + Conversions.ToSql(daDataPag);
					sql += " AND Pag.DataPag <= " + Conversions.ToSql(aDataPag);
					sql += " AND (Pag.UidIns = 'Mobile' OR Pag.UidIns = " + Conversions.ToSql(Shared.GetCurrentParamAz.SyncUidIns) + ")";
					
					return localstorage.ExecuteScalarDecimal(sql);;

				}
				catch (Exception ex)
				{
					Shared.HandleError(this, ex);
				}
				return new decimal(0);
			}
		#endregion Riepilogo

			#region Barcode
			/// <summary>
			/// Torna il codice dell'articolo a seguito della lettura di un barcode
			/// </summary>
			/// <param name="code"></param>
			/// <returns></returns>
			public string GetCodArtFromBarcode(string code)
			{
			DbCommand cmdExecute = CommandCache.CommandBarcode;
			// Barcode lookup through the cached command; an unmatched code yields whatever
			// ExecuteScalarString returns for no row.
			cmdExecute.Parameters["@p1"].Value = Shared.AZIENDA;
			cmdExecute.Parameters["@p2"].Value = code;

			return localstorage.ExecuteScalarString(cmdExecute);
			}
			#endregion Barcode

		#region UM
			/// <summary>
			/// Torna la lista delle unita' di misure sul file
			/// </summary>
			public ArrayList GetListUm(string codArt)
			{
				// Codes are added in reader order. On error the list read so far is returned, and
				// HandleError gets null as sender.
				ArrayList l = new ArrayList();
				try
				{
					DbCommand cmdExecute = CommandCache.CommandArticoliUmList;
					cmdExecute.Parameters["@p1"].Value = Shared.AZIENDA;
					cmdExecute.Parameters["@p2"].Value = codArt;

					using (DbDataReader dr = localstorage.ExecuteReader(cmdExecute))
					{
						while (dr.Read())
						{
							l.Add(Conversions.ToString(dr, "CodUm"));
						}
					}
				}
				catch (Exception ex)
				{
					Shared.HandleError(null, ex);
				}
				return l;
			}

			/// <summary>
			/// Torna l'unita' di misura di riferimento
			/// </summary>
			public string GetArticoliUm(string codArt, ArticoliUm.TipiUM tipo)
			{
				DbCommand cmdExecute = CommandCache.CommandArticoliUm;
				cmdExecute.Parameters["@Az"].Value = Shared.AZIENDA;
				cmdExecute.Parameters["@CodArt"].Value = codArt;
				// The enum is cast to byte to match the parameter.
				cmdExecute.Parameters["@Tipo"].Value = (byte)tipo;
			
				return localstorage.ExecuteScalarString(cmdExecute);
			}
		#endregion UM

			#region Mag
			/// <summary>
			/// Torna l'esistenza del prodotto passato 
			/// </summary>
			public bool GetEsisMag(int codMag, string codArt,
				out decimal esis,
				out decimal artEsisDisp,
				out decimal artQtaOA,
				out decimal artQtaOV)
			{
				// All four outputs start at 0, so a missing row leaves them at 0.
				esis = new decimal(0);
				artEsisDisp = new decimal(0);
				artQtaOA = new decimal(0);
				artQtaOV = new decimal(0);

				try
				{
					bool found = false;

					DbCommand cmdExecute = CommandCache.CommandProgrMag;
					// Only warehouse and article are bound; this command gets no Az value.
					cmdExecute.Parameters["@p1"].Value = codMag;
					cmdExecute.Parameters["@p2"].Value = codArt;

					using (DbDataReader dr = localstorage.ExecuteReader(cmdExecute))
					{
						if (dr.Read())
						{
							esis = Conversions.ToDecimal(dr, "Esis");
							artEsisDisp = Conversions.ToDecimal(dr, "ArtEsisDisp");
							artQtaOA = Conversions.ToDecimal(dr, "TotOrdAcq");
							artQtaOV = Conversions.ToDecimal(dr, "TotOrdVen");
							found = true;
						}
					}

					// cerco nel progmag temporaneo
					cmdExecute = CommandCache.CommandProgrMagTmp;
					cmdExecute.Parameters["@p1"].Value = codMag;
					cmdExecute.Parameters["@p2"].Value = codArt;

					using (DbDataReader dr = localstorage.ExecuteReader(cmdExecute))
					{
						if (dr.Read())
						{
							esis += Conversions.ToDecimal(dr, "Esis");
							artQtaOV += Conversions.ToDecimal(dr, "TotOrdVen");
							found = true;
						}
					}

					// True when either table had a row; artEsisDisp and artQtaOA come from the
					// main table only.
					return found;
				}
				catch (Exception ex)
				{
					throw ex;
				}
			}
		#endregion Mag

			#region Progrart
			/// <summary>
			/// Torna l'ultimo costo dell'articolo
			/// </summary>
			public bool GetProgArt(string codArt,
				out decimal costUlt, out decimal costMed, out DateTime dataArrMerce)
			{
				costUlt = new decimal(0);
				costMed = new decimal(0);
				// Shared.MIN_DATA stays in dataArrMerce when no row is found.
				dataArrMerce = Shared.MIN_DATA;

				try
				{
					bool found = false;

					DbCommand cmdExecute = CommandCache.CommandProgrArt;
					cmdExecute.Parameters["@p1"].Value = codArt;

					using (DbDataReader dr = localstorage.ExecuteReader(cmdExecute))
					{
						if (dr.Read())
						{
							costUlt = Conversions.ToDecimal(dr, "CostUlt");
							costMed = Conversions.ToDecimal(dr, "CostMed");
							// The arrival date is read from the OAPDataCons column.
							dataArrMerce = Conversions.ToDate(dr, "OAPDataCons");

							found = true;
						}
					}
					return found;
				}
				catch (Exception ex)
				{
					throw ex;
				}
			}
			#endregion Progrart

			#region Filesrig
			/// <summary>
			/// Reads the file name from the Url column of the first FilesRig match; it is "" on a
			/// miss.
			/// </summary>
			public bool GetNomeFile(string codArt, string codFiles, byte tipo, out string nomeFile)
			{
				nomeFile = "";
				try
				{
					bool found = false;

					DbCommand cmdExecute = CommandCache.CommandFilesRig;
					// The parameters are bound as codFiles, tipo, codArt, which is not the
					// method's argument order.
					cmdExecute.Parameters["@p1"].Value = codFiles;
					cmdExecute.Parameters["@p2"].Value = tipo;
					cmdExecute.Parameters["@p3"].Value = codArt;

					using (DbDataReader dr = localstorage.ExecuteReader(cmdExecute))
					{
						if (dr.Read())
						{
							nomeFile = Conversions.ToString(dr, "Url");
							found = true;
						}
					}
					return found;
				}
				catch (Exception ex)
				{
					throw ex;
				}
			}
			#endregion Filesrig

		/// <summary>
		/// Passes straight to RepairDatabase and rethrows any error.
		/// </summary>
		internal void Repair() 
		{
			try 
			{
				localstorage.RepairDatabase();
			} 
			catch (Exception ex) 
			{
				throw ex;
			}
		}

		#region Constructor
		/// <summary>
		/// Used only by the Data singleton. The storage comes from Shared.GetLocalStorage with the
		/// current PathDb.
		/// </summary>
		private OneData() : this (Shared.GetLocalStorage(Shared.GetCurrentParamAz.PathDb)) 
		{
		}

		/// <summary>
		/// Lets callers work on an explicit storage, as with the static CreateTable methods.
		/// </summary>
		public OneData(LocalStorage localstorage) 
		{
			this.localstorage = localstorage;

			Az = Shared.AZIENDA;

			// Crea il database
			if(Shared.DataProvider.EngineType == Shared.DbEngine.SQLite) 
			{
				try
				{
					// The directory of FileName must already exist; it is not created here.
					string path = System.IO.Path.GetDirectoryName(this.localstorage.FileName);
					if (!System.IO.Directory.Exists(path))
					{
						throw new Exception(string.Format("Database path not found: '{0}'", path));
					}
					// An existing file is kept, and a missing one is created.
					if (!System.IO.File.Exists(this.localstorage.FileName))
					{
						this.localstorage.CreateDatabase();
					}
				}
				catch(Exception ex)
				{
					// Any failure in the block, including a missing directory, calls
					// DeleteDatabase before rethrowing.
					this.localstorage.DeleteDatabase();
					throw ex;
				}
			}
		}
		#endregion Constructor

		#region Property
		public string ConnectionString 
		{
			get
			{
				return this.localstorage.ConnectionString;
			}
		}

		/// <summary>
		/// Built on first read and reused afterwards. The first access runs the private
		/// constructor, including the SQLite file creation.
		/// </summary>
		internal static OneData Data
		{
			// singleton pattern
		get{ if (oneData == null) oneData = new OneData (); return oneData; }	
		}
		#endregion Property

		#region LocalStorage methods
		public static string Decodifica(string sql)
		{
			// Runs the query against the singleton instance.
			return Decodifica(Data, sql);
		}

		public static string Decodifica(OneData data, string sql)
		{
			string ret;

			// Runs the caller's complete statement; an empty result is replaced by the
			// "<INESISTENTE>" text.
			ret = data.localstorage.ExecuteScalarString(sql);
			if (ret == "") ret = "<INESISTENTE>";

			return ret;
		}

		public static string Decodifica(string tbname, string keyname, string keyvalue)
		{
			string ret = "<INESISTENTE>";
		
			// A null or empty key returns "<INESISTENTE>" without querying.
			if (!string.IsNullOrEmpty(keyvalue))
			{
				OneData data = OneData.Data;
				// The table and key names are concatenated as they are. The query reads Des under
				// Shared.AZIENDA.
				string sql = "SELECT Des FROM " + tbname + " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND " + keyname + " = " + Conversions.ToSql(keyvalue);

				ret = data.localstorage.ExecuteScalarString(sql);
				if (ret == string.Empty) 
					ret = "<INESISTENTE>";
			}

			return ret;
		}

		public static string Decodifica(string tbname, string keyname, int keyvalue)
		{
			OneData data = OneData.Data;
			// The int key is appended with ToString rather than ToSql, and there is no empty-key
			// shortcut.
			string sql = "SELECT Des FROM " + tbname + " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND " + keyname + " = " + keyvalue.ToString();

			string ret = data.localstorage.ExecuteScalarString(sql);
			if (ret == string.Empty) ret = "<INESISTENTE>";

			return ret;
		}

		public static string Decodifica(OneData data, string tbname, string keyname, string keyvalue)
		{
			// Even with an explicit instance, the filter uses Shared.AZIENDA, not that instance's
			// Az.
			string sql = "SELECT Des FROM " + tbname + " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND " + keyname + " = " + Conversions.ToSql(keyvalue);

			string ret = data.localstorage.ExecuteScalarString(sql);
			if (ret == string.Empty) ret = "<INESISTENTE>";

			return ret;
		}

		public static string Decodifica(OneData data, string tbname, string keyname, int keyvalue)
		{
			string sql = "SELECT Des FROM " + tbname + " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND " + keyname + " = " + keyvalue.ToString();

			string ret = data.localstorage.ExecuteScalarString(sql);
			if (ret == string.Empty) ret = "<INESISTENTE>";

			return ret;
		}

		public void CloseConnection()
		{
			localstorage.Close();
		}
		
		public void DeleteDatabase()
		{
			localstorage.DeleteDatabase();
		}

		public DbTransaction BeginTransaction()
		{
			return localstorage.BeginTransaction();
		}

		/// <summary>
		/// This method and the ones that follow pass their arguments to localstorage unchanged; the
		/// overloads taking trans run inside that transaction.
		/// </summary>
		public int ExecuteNonQuery(string sql)
		{
			return localstorage.ExecuteNonQuery(sql);
		}
		public int ExecuteNonQuery(string sql, DbTransaction trans)
		{
			return localstorage.ExecuteNonQuery(sql, trans);
		}
		public DbDataReader ExecuteReader(string sql)
		{
			return localstorage.ExecuteReader(sql);
		}
		public DbDataReader ExecuteReader(DbCommand command)
		{
			return localstorage.ExecuteReader(command);
		}
		public string ExecuteScalarString(string sql)
		{
			return localstorage.ExecuteScalarString(sql);
		}
		public string ExecuteScalarString(string sql, DbTransaction trans)
		{
			return localstorage.ExecuteScalarString(sql, trans);
		}
		public int ExecuteScalarInt(string sql)
		{
			return localstorage.ExecuteScalarInt(sql) ;
		}
		public float ExecuteScalarFloat(string sql)
		{
			return localstorage.ExecuteScalarFloat(sql);
		}
		public decimal ExecuteScalarDecimal(string sql)
		{
			return localstorage.ExecuteScalarDecimal(sql) ;
		}
		public System.DateTime ExecuteScalarDateTime(string sql)
		{
			return localstorage.ExecuteScalarDateTime(sql);
		}
		public System.Data.DataTable ExecuteSchema(string sql)
		{
			return localstorage.ExecuteSchema(sql);
		}
		public System.Data.DataTable Execute(string sql)
		{
			return localstorage.Execute(sql) ;
		}
		public DbCommand GetCommand()
		{
			return localstorage.GetCommand() ;
		}
		public DbCommand CreateCommand()
		{
			// Passes null to localstorage.CreateCommand.
			return localstorage.CreateCommand(null);
		}
		public DbDataAdapter GetAdapter(string sql)
		{
			return localstorage.GetAdapter(sql) ;
		}
		#endregion LocalStorage methods
		#region Database Function

		/// <summary>
		/// Crea le strutture primie info per una temporanea
		/// </summary>
		/// <returns></returns>
		internal static void CreateAllTables(LocalStorage storage) 
		{
			// The wait cursor is shown around four CREATE TABLEs: ProgrAnagTmp, ProgrMagTmp,
			// ProgrRiordVTmp and ProgrRiordSTmp. None is preceded by an existence check.
			WaitCursor.Show(true);
			#region Tabelle di appoggio

			CreateTableProgrAnagTmp(storage);
			CreateTableProgrMagTmp(storage);
			CreateTableProgrRiordTmp(storage);

			#endregion

			WaitCursor.Show(false);
		}

		/// <summary>
		/// Crea le tabelle di sistema usate dalla sincronizzazione.
		/// </summary>
		private void CreateSystemTablesNo()
		{
			// The CREATE statements use SQLite syntax (AUTOINCREMENT, COLLATE NOCASE) and run
			// through this instance's ExecuteNonQuery.
			try
			{
				string sql;

				#region Tabelle principali temporanee

				// Storico dei conflitti su errori di sincronizzazione
				sql = "CREATE TABLE [SysSyncConflict](";
				sql += "[Id] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,";
				sql += "[SessionId] varchar(50) NOT NULL COLLATE NOCASE,";
				sql += "[SyncDataId] bigint NOT NULL,";
				sql += "[PartId] varchar(20) NULL COLLATE NOCASE,";
				sql += "[Tabella] varchar(20) NULL COLLATE NOCASE,";
				sql += "[DataIns] datetime NULL,";
				sql += "[ErrCod] int NULL,";
				sql += "[ErrMes] varchar(100) NULL COLLATE NOCASE,";
				sql += "[Dati] text NULL";
				sql += ")";
				ExecuteNonQuery(sql);

				// Storico dei dati inviati in sincronizzazione
				sql = "CREATE TABLE [SysSyncData] (";
				// The data log table is keyed by an autoincrement Id.
				sql += "[Id] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,";
				sql += "[PubId] smallint  NOT NULL,";
				sql += "[Tabella] varchar(20)  NOT NULL COLLATE NOCASE,";
				sql += "[GuidRec] uniqueidentifier NOT NULL,";
				sql += "[VerRec] bigint NULL,";
				sql += "[PrecVerRec] bigint NULL,";
				sql += "[DataIns] datetime NOT NULL,";
				sql += "[Oper] tinyint NOT NULL,";
				sql += "[Transact] int NULL,";
				sql += "[ConflictId] bigint NULL,";
				sql += "[Data] varchar(512) NULL COLLATE NOCASE";
				sql += ")";
				ExecuteNonQuery(sql);

				// Indici sul file temporaneo dati sincronizzazione
				ExecuteNonQuery("CREATE INDEX \"IX_SysSyncData_PubId\" on SysSyncData (PubId ASC)");
				ExecuteNonQuery("CREATE INDEX \"IX_SysSyncData_Tabella\" on SysSyncData (Tabella ASC)");
				ExecuteNonQuery("CREATE INDEX \"IX_SysSyncData_Oper\" on SysSyncData (Oper ASC)");
				// SysSyncSub is keyed by PartId alone.
				sql = "CREATE TABLE [SysSyncSub] (";
				sql += "[PartId] varchar(20) NOT NULL PRIMARY KEY COLLATE NOCASE,";
				sql += "[Guid] uniqueidentifier ROWGUIDCOL NOT NULL,";
				sql += "[StaRec] tinyint NULL,";
				sql += "[DataIns] datetime NULL,";
				sql += "[DataMod] datetime NULL,";
				sql += "[UidIns] varchar(20) NULL COLLATE NOCASE,";
				sql += "[UidMod] varchar(20) NULL COLLATE NOCASE,";
				sql += "[PubId] smallint NULL,";
				sql += "[DataScad] datetime NULL";
				sql += ")";
				ExecuteNonQuery(sql);

				sql = "CREATE TABLE [SysSyncSubState] (";
				sql += "[PartId] varchar(20) NOT NULL COLLATE NOCASE,";
				sql += "[Tabella] varchar(20) NOT NULL COLLATE NOCASE,";
				sql += "[Guid] uniqueidentifier ROWGUIDCOL NOT NULL,";
				sql += "[StaRec] tinyint NULL,";
				sql += "[DataIns] datetime NULL,";
				sql += "[DataMod] datetime NULL,";
				sql += "[UidIns] varchar(20) NULL COLLATE NOCASE,";
				sql += "[UidMod] varchar(20) NULL COLLATE NOCASE,";
				sql += "[UltSyncDataId] bigint NULL,";
				sql += "[UltDataSync] datetime NULL,";
				// The composite key allows one state row per PartId and Tabella pair.
				sql += "CONSTRAINT PK_SysSyncSubState PRIMARY KEY(";
				sql += "\t[PartId],";
				sql += "\t[Tabella]";
				sql += ")";
				sql += ")";
				ExecuteNonQuery(sql);
				#endregion Tabelle principali temporanee
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		#endregion Database Function
		#region Custom Function

			/// <summary>
			/// Torna il codice agente a partire dalla tabella di compatibilita'
			/// </summary>
			/// <returns></returns>
			public string GetCodAge()
			{
		   // Returns CodPadre from the TbAgentiRel row whose CodPadre equals its CodFiglio.
		   string sql = "SELECT CodPadre FROM TbAgentiRel WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND CodPadre = CodFiglio"; 

		   return ExecuteScalarString(sql);
			}
		#endregion Custom Function
		#region Functions Create Table Temporanee
		#region TABELLE DI APPOGGIO

		/// <summary>
		/// The primary key Az, AnaTipo, AnaCod, CodDest matches the filters in GetTotRes and
		/// GetTotImportoDocumenti.
		/// </summary>
		public static void CreateTableProgrAnagTmp(LocalStorage storage)
		{
			string sql = "CREATE TABLE ProgrAnagTmp (";
			sql += " Az smallint NOT NULL ,";
			sql += " AnaTipo nvarchar (1) NOT NULL,";
			sql += " AnaCod int NOT NULL,";
			sql += " CodDest nvarchar (10) NOT NULL,";
			sql += " TotBVDaFat numeric (18, 2) NULL,";
			sql += " TotBVImpPag numeric (18, 2) NULL,";
			sql += " TotEsp numeric (18, 2) NULL,";
			sql += " TotFatImpPag numeric (18, 2) NULL,";
			sql += " TotRDScadImpPag numeric (18, 2) NULL,";
			sql += " TotInsImpPag numeric (18, 2) NULL,";
			sql += " ResMeseRif int NULL,";
			sql += " ResTotFatPrec numeric (18, 2) NULL,";
			sql += " ResTotBVDaFatPrec numeric (18, 2) NULL,";
			sql += " ResTotFat numeric (18, 2) NULL,";
			sql += " ResTotBVDaFat numeric (18, 2) NULL,";
			sql += " ResUti numeric (18, 2) NULL,";
			sql += " CONSTRAINT PK_ProgrAnagTmp PRIMARY KEY(";
			sql += " Az, AnaTipo, AnaCod, CodDest))";

			storage.ExecuteNonQuery(sql);
		}

		/// <summary>
		/// Holds only Esis and TotOrdVen, the two values GetEsisMag adds from the temporary table.
		/// </summary>
		public static void CreateTableProgrMagTmp(LocalStorage storage)
		{
			string sql = "CREATE TABLE ProgrMagTmp (";
			sql += " Az smallint NOT NULL,";
			sql += " CodMag int NOT NULL,";
			sql += " CodArt nvarchar (20) NOT NULL,";
			sql += " Esis numeric(18, 6) NULL, ";
			sql += " TotOrdVen numeric(18, 6) NULL,";
			sql += " CONSTRAINT PK_ProgrMagTmp PRIMARY KEY(";
			sql += " Az, CodMag, CodArt))";

			storage.ExecuteNonQuery(sql);
		}
		
		/// <summary>
		/// Creates two tables of identical shape keyed by Az and CodArt, named ProgrRiordVTmp and
		/// ProgrRiordSTmp.
		/// </summary>
		public static void CreateTableProgrRiordTmp(LocalStorage storage)
		{
			string sql = "CREATE TABLE ProgrRiordVTmp (";
			sql += " Az smallint NOT NULL ,";
			sql += " CodArt nvarchar (20) NOT NULL,";
			sql += " Qta numeric(18, 6) NULL, ";
			sql += " Sel nvarchar (2) NULL,";
			sql += " CONSTRAINT PK_ProgrRiordVTmp PRIMARY KEY(";
			sql += " Az, CodArt))";

			storage.ExecuteNonQuery(sql);

			sql = "CREATE TABLE ProgrRiordSTmp (";
			sql += " Az smallint NOT NULL ,";
			sql += " CodArt nvarchar (20) NOT NULL,";
			sql += " Qta numeric(18, 6) NULL, ";
			sql += " Sel nvarchar (2) NULL,";
			sql += " CONSTRAINT PK_ProgrRiordSTmp PRIMARY KEY(";
			sql += " Az, CodArt))";

			storage.ExecuteNonQuery(sql);
		}

		#endregion TABELLE DI APPOGGIO

		#endregion Functions Create Table Temporanee

		#region SyncDispo
			#region Sync

			public void LockDocsModified()
			{
				// Moves every DocTes row of Shared.AZIENDA from SyncSta 1 to SyncSta 2 in one
				// statement.
				string stmt = "UPDATE DocTes SET SyncSta = 2";
				stmt += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA) + " AND SyncSta = 1"; 

				localstorage.ExecuteNonQuery(stmt);
			}
			#endregion Sync

			#region Tabelle di appoggio
			/// <summary>
			/// cancella il contenuto delle tabelle di appoggio
			/// </summary>
			public void ClearProgMagTmp()
			{
				// Zeroes the values rather than deleting rows, so the keys stay in place.
				string stmt = "UPDATE ProgrMagTmp SET Esis = 0, TotOrdVen = 0";
				stmt += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);
	
				localstorage.ExecuteNonQuery(stmt);
			}
		
			/// <summary>
			/// cancella il contenuto delle tabelle di appoggio
			/// </summary>
			public void ClearProgrAnagTmp()
			{
				// ResTotFatPrec, ResTotBVDaFatPrec and TotRDScadImpPag are not in the SET list and
				// keep their values.
				string stmt = "UPDATE ProgrAnagTmp SET TotBVDaFat = 0, TotBVImpPag = 0, TotFatImpPag = 0, TotInsImpPag = 0, TotEsp = 0,";
				stmt += " ResMeseRif = 0, ResTotFat = 0, ResTotBVDaFat = 0, ResUti = 0";
				stmt += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);

				localstorage.ExecuteNonQuery(stmt);
			}
			#endregion Tabelle di appoggio
		#endregion SyncDispo
	}
}
