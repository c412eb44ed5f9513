using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Sync.Common;
using LorleTec.Sync.Common.Commands;
using LorleTec.Sync.One.Tables;
using LorleTec.Internal.Core.Data.Virtual;

namespace LorleTec.Sync.One.Commands
{
	/// <summary>
	/// Reconciles the sales documents sent by a client in the last transaction. When any row of a
	/// transaction fails, the whole document is pushed back to the client, either as a refresh or
	/// as a delete.
	/// </summary>
	public class ReconcileDocsPublisherCommand : ReconcileDataPublisherCommand
	{
		public ReconcileDocsPublisherCommand(SyncSessionBase session, string transactionId, TableFile tableFile)
			: base(session, transactionId, tableFile)
		{
		}

		/// <summary>
		/// Riconcilio i documenti dell'ultima transazione
		/// </summary>
		protected override bool ReconcileData()
		{
			try
			{
				var docs = new ReconcileDocs(tableFile);
				return docs.ReconcileWithTransact(ElabTransact);
			}
			catch (Exception ex)
			{
				// Con le eccezioni Sync non faccio il log dell'errore, tanto viene gestito in modo specifico nel motore di sync.
				throw new SyncCommandException(ex.Message, ex);
			}
		}
		
		#region Helper
		
		/// <summary>
		/// Rows are taken in transaction order. The first row that fails to reconcile stops the
		/// loop, so the document-wide refresh is generated only once per transaction.
		/// </summary>
		private void ElabTransact(List<ReconcileDocs.DataRowIndex> transactRows)
		{
			byte oper;
			Guid dataRowGuid;
			long? dataRowVerRec, dataRowSyncPrecVerRec;
			DataSelect dataSelect;

			foreach (var drI in transactRows)
			{
				// The resolve counter is reset for every row, so retries on one row do not carry
				// over to the next.
				resolveAttempt = 0;
				oper = drI.Row.Field<byte>("SyncOper");
				// For an insert, the row's own Guid and VerRec identify it, and the same version
				// is used as both the previous and the current one. Other operations use the Sync*
				// columns, which hold the version the client started from.
				if (oper == (byte)ReconcileDataOperation.Insert)
				{
					dataRowGuid = drI.Row.Field<Guid>("Guid");
					dataRowVerRec = dataRowSyncPrecVerRec = drI.Row.Field<long?>("VerRec");
				}
				else
				{
					dataRowGuid = drI.Row.Field<Guid>("SyncGuidRec");
					dataRowVerRec = drI.Row.Field<long?>("SyncVerRec");
					dataRowSyncPrecVerRec = drI.Row.Field<long?>("SyncPrecVerRec");
				}
				
				dataSelect = tableFile.DataHolder.DataSelects[drI.TableName];

				// The header, line and detail tables each have their own data select, so the table
				// name of the row chooses the schema and columns used.
				if (!ReconcileRow((ReconcileDataOperation)oper, new ReconcileRowContext(dataSelect, drI.Columns, drI.Row, dataRowGuid, dataRowSyncPrecVerRec, dataRowVerRec)))
				{
					// Creo un refresh di tutto il documento sul client nel caso abbia trovato problemi
					ForceClientToRefreshData(transactRows);
					break;
				}
			}
		}

		/// <summary>
		/// Rows are reduced to one per document key, because a single document can appear many
		/// times in the transaction, once per header, line or detail row.
		/// </summary>
		private void ForceClientToRefreshData(List<ReconcileDocs.DataRowIndex> transactRows)
		{
			// Lavoro solo sulla colonna del documento distinti che puÚ essere presente piu' di una volta!
			IEnumerable<ReconcileDocs.DataRowIndex> distinctRows = transactRows.Distinct(new ReconcileDocs.DocsKey());
			DataSet publisherDocs;
			Row docTesPubl;
			string replUid;
			Guid guidRow;
			long? verRec;
			string tipo;
			short anno;
			string serie;
			int nr;

			foreach (var drXT in distinctRows)
			{
				// Cerco il documento sul publisher
				publisherDocs = GetPublisherDocsByPK(drXT.Row);
				// Verifico se il doc. esiste sul publisher
				docTesPubl = (publisherDocs.Tables["DocTes"].Rows.Count() == 0) ? null : publisherDocs.Tables["DocTes"].Rows.FirstOrDefault();
				// Se esiste, per evitare di riaggiornare mille volte gli stessi dati, se il documento esiste sulla mia partizione, faccio la reconcilio di tutto il documento
				// facendo in modo di riscaricarlo sul client
				replUid = (docTesPubl == null) ? "" : docTesPubl.Field<string>("ReplUid");
				// Ownership is compared by exact, case-sensitive string equality with the session
				// partition id.
				if (replUid == session.DataPartId)
				{
					// Faccio il marker di tutte le righe per riscaricare il documento sul client
					// con una reconcilio minima e velocissima
					foreach (DataTable dataTable in publisherDocs.Tables.Values)
					{
						// Each publisher row is queued as an Update with its current VerRec as
						// both versions, so the client downloads the publisher copy again.
						foreach (Row row in dataTable.Rows)
						{
							guidRow = row.Field<Guid>("Guid");
							verRec = row.Field<long?>("VerRec");
							InsertSyncData(dataTable.Schema.Name, guidRow, verRec, verRec, ReconcileDataOperation.Update);

							LogConflict(new SyncReconcileDataException(2000, string.Format("Update '{0}'", dataTable.Schema.Name), drXT.Row));
						}
					}

					// Cerco le righe che non si sono riconciliate, suppongo di aver eliminato righe
					// A questo punto le segno come cancellate per forzare il riallineamento sul client
					foreach (var drTransact in transactRows.Where(r => string.Compare(r.TableName, "DocTes", true) != 0))
					{
						if (!ExistsRecordByPK(drTransact.TableName, drTransact.Row))
						{
							guidRow = drTransact.Row.Field<Guid>("Guid");
							verRec = drTransact.Row.Field<long?>("VerRec");
							InsertSyncData(drTransact.TableName, guidRow, verRec, verRec, ReconcileDataOperation.Delete);

							LogConflict(new SyncReconcileDataException(2000, string.Format("Delete '{0}'", drTransact.TableName), drTransact.Row));
						}
					}
				}
				else
				{
					// Faccio il marker di tutti i record
					tipo = drXT.Row.Field<string>("Tipo");
					// The document key is read from the transaction row, not from the publisher
					// row, so this branch also works when the publisher has no header.
					anno = drXT.Row.Field<short>("Anno");
					serie = drXT.Row.Field<string>("Serie");
					nr = drXT.Row.Field<int>("Nr");

					// Marco tutto il doc eliminato sul client
					IEnumerable<ReconcileDocs.DataRowIndex> rowsToDelete = transactRows.Where(r =>
						r.Row.Field<string>("Tipo") == tipo &&
						r.Row.Field<short>("Anno") == anno &&
						r.Row.Field<string>("Serie") == serie &&
						r.Row.Field<int>("Nr") == nr
					);
					foreach (var drDel in rowsToDelete)
					{
						guidRow = drDel.Row.Field<Guid>("Guid");
						verRec = drDel.Row.Field<long?>("VerRec");
						InsertSyncData(drDel.TableName, guidRow, verRec, verRec, ReconcileDataOperation.Delete);

						LogConflict(new SyncReconcileDataException(2000, string.Format("Delete not in partition '{0}'", drDel.TableName), drDel.Row));
					}
				}
			}
		}

		/// <summary>
		/// Loads the header, lines and line details of one document from the publisher. The same
		/// WHERE clause, on Az plus the four key columns, is used for all three tables.
		/// </summary>
		private DataSet GetPublisherDocsByPK(Row row)
		{
			DataSet dataSetDocsByPK = new DataSet();
			string where = GetWhere(row, "Az", new[] { "Tipo", "Anno", "Serie", "Nr" });

			// ReplUid is read only from DocTes and holds the partition that owns the document.
			string sql = string.Format("SELECT Tipo, Anno, Serie, Nr, Guid, VerRec, ReplUid FROM DocTes WHERE {0}", where);
			dataSetDocsByPK.Tables.Add("DocTes", GetPublisherDocsByPK("DocTes", sql));

			sql = string.Format("SELECT Tipo, Anno, Serie, Nr, Riga, Guid, VerRec FROM DocRig WHERE {0}", where);
			dataSetDocsByPK.Tables.Add("DocRig", GetPublisherDocsByPK("DocRig", sql));

			sql = string.Format("SELECT Tipo, Anno, Serie, Nr, Riga, SubRiga, Guid, VerRec FROM DocRigDet WHERE {0}", where);
			dataSetDocsByPK.Tables.Add("DocRigDet", GetPublisherDocsByPK("DocRigDet", sql));

			return dataSetDocsByPK;
		}

		/// <summary>
		/// Reads all rows of the query into an in-memory table named after the source table. If the
		/// query returns no rows, the table is empty rather than null.
		/// </summary>
		private DataTable GetPublisherDocsByPK(string tableName, string sql)
		{
			DataTable dataTab = null;
			using (DbCommand cmd = session.CreateCommand(sql))
			{
				using (DbDataReader dataReader = cmd.ExecuteReader())
				{
					dataTab = new DataTable(new MemoryDataProvider(dataReader, tableName));
					while (dataReader.Read())
					{
						Row dataRow = dataTab.LoadRow(dataReader);
						dataTab.Rows.Add(dataRow);
					}
				}
			}
			return dataTab;
		}

		#endregion
	}
}
