using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using LorleTec.Core;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Data.Serializer;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Internal.Core.Extensions;

namespace LorleTec.Sync.Common
{
    /// <summary>
    /// Select di una tabella pubblicata. fromClause legge le modifiche da SysSyncData,
    /// fromClauseInit tutte le righe per l'inizializzazione, a cui whereClauseInit aggiunge il
    /// filtro della partizione. I tag tra parentesi angolari sono sostituiti prima dell'esecuzione.
    /// DataTable contiene le righe inviate o ricevute.
    /// </summary>
    public class DataSelect
    {
        /// <summary>Nome della tabella della select.</summary>
        public const string TAG_TABLENAME = "<TABLENAME>";
        /// <summary>Azienda della sessione.</summary>
        public const string TAG_FILTER_PUBID = "<FILTER_PUBID>";
        /// <summary>Agente della sessione (DataPartId), come letterale SQL.</summary>
        public const string TAG_FILTER_PARTID = "<FILTER_PARTID>";
        /// <summary>Agente della sessione (DataPartId), senza apici, dentro un letterale.</summary>
        public const string TAG_PARTID = "<PARTID>";
        /// <summary>Ultimo Id di SysSyncData già sincronizzato (escluso).</summary>
        public const string TAG_FILTER_PRECSYNCDATAID = "<FILTER_PRECSYNCDATAID>";
        /// <summary>Ultimo Id di SysSyncData da sincronizzare (compreso).</summary>
        public const string TAG_FILTER_MAXSYNCDATAID = "<FILTER_MAXSYNCDATAID>";

        /// <summary>
        /// Le colonne di sistema di una riga d'inizializzazione: Oper 0 (Init), Guid e VerRec della
        /// riga stessa.
        /// </summary>
        private const string INIT_SYSTEM_COLUMNS = "0 as SyncId, <TABLENAME>.Guid as SyncGuidRec, <TABLENAME>.VerRec as SyncVerRec, <TABLENAME>.VerRec as SyncPrecVerRec, 0 as SyncOper, null as SyncTransact, null as SyncData";

        protected string fromClause;
        protected string fromClauseInit;
        protected string whereClauseInit;

        public DataSelect(string name, string fromClause, string fromClauseInit, string whereClauseInit)
        {
            Name = name;
            this.fromClause = fromClause;
            this.fromClauseInit = fromClauseInit;
            this.whereClauseInit = whereClauseInit;
        }

        public string Name { get; private set; }

        public DataColumns PublishedColumns { get; set; }

        public DataColumns FilterColumns { get; set; }

        public DataTable DataTable { get; set; }

        public int RowsCount
        {
            get { return DataTable == null ? 0 : DataTable.Rows.Count; }
        }

        public bool HasData
        {
            get { return RowsCount > 0; }
        }

        #region Select

        /// <summary>
        /// Lo schema delle righe: colonne di sistema (SyncId, SyncGuidRec, ...), colonne
        /// pubblicate e, fuori dall'inizializzazione, le colonne delle select unite nella
        /// fromClause, con il loro alias (per esempio Anag_Az).
        /// </summary>
        public TableSchema GetTableSchema(SyncSessionBase session, TableFile tableFile)
        {
            TableSchema schema = PublishedColumns.ToTableSchema(SystemColumns.GetInstance().Columns.Values.ToArray());
            if (!session.IsInit)
            {
                foreach (DataSelect joined in GetJoinedDataSelects(tableFile))
                {
                    foreach (DataColumn c in joined.PublishedColumns.Columns.Values)
                    {
                        schema.Columns.Add(new Column(c.Alias, c.Type));
                    }
                }
            }
            return schema;
        }

        public virtual string GetSelectSql(SyncSessionBase session, TableFile tableFile)
        {
            string sql;
            if (session.IsInit)
            {
                sql = string.Format("select {0}, {1} {2}", INIT_SYSTEM_COLUMNS, PublishedColumns.ToSql(), fromClauseInit);
                if (!string.IsNullOrEmpty(whereClauseInit))
                {
                    sql += " and (" + whereClauseInit + ")";
                }
            }
            else
            {
                sql = string.Format("select {0}, {1}", SystemColumns.GetInstance().ToSqlWithAlias(), PublishedColumns.ToSql());
                foreach (DataSelect joined in GetJoinedDataSelects(tableFile))
                {
                    sql += ", " + joined.PublishedColumns.ToSqlWithAlias();
                }
                sql += " " + fromClause;
            }

            sql = ReplaceSelectFilterTags(sql, session);
            return ReplaceSelectCustomTags(sql, session);
        }

        /// <summary>
        /// Le select di cui la fromClause delle modifiche fa la join ("join Anag ...").
        /// </summary>
        private IEnumerable<DataSelect> GetJoinedDataSelects(TableFile tableFile)
        {
            return tableFile.GetJoinableDataSelects(this)
                .Where(ds => ds.PublishedColumns != null && fromClause.IndexOf("join " + ds.Name + " ", StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Sostituisce i tag dei filtri con i valori della sessione.
        /// </summary>
        protected string ReplaceSelectFilterTags(string sql, SyncSessionBase session)
        {
            return sql.Replace(TAG_TABLENAME, Name)
                .Replace(TAG_FILTER_PUBID, Conversions.ToSql(session.Az))
                .Replace(TAG_FILTER_PARTID, Conversions.ToSql(session.DataPartId))
                .Replace(TAG_PARTID, Conversions.ToSql(session.DataPartId, true))
                .Replace(TAG_FILTER_PRECSYNCDATAID, Conversions.ToSql(session.PrecSyncDataId))
                .Replace(TAG_FILTER_MAXSYNCDATAID, Conversions.ToSql(session.MaxSyncDataId));
        }

        /// <summary>
        /// Tag propri della pubblicazione; la base non ne ha.
        /// </summary>
        public virtual string ReplaceSelectCustomTags(string sql, SyncSessionBase session)
        {
            return sql;
        }

        /// <summary>
        /// Il valore SQL di un tag proprio della pubblicazione; la base non ne ha.
        /// </summary>
        public virtual string RetrieveCustomTagsSqlValue(string tagKey, SyncSessionBase session)
        {
            return "";
        }

        /// <summary>
        /// Aggiunge a DataTable le righe della select. Per le modifiche lette dal publisher
        /// (database non SQLite) decide la partizione: una riga che non la riguarda è saltata, una
        /// che vi entra diventa un inserimento (con le righe collegate), una che ne esce una
        /// cancellazione. Per le modifiche lette dal dispositivo una riga inserita dopo l'ultimo
        /// invio va su solo con il suo inserimento, che porta i valori e il VerRec che ha ora, e per
        /// niente se non c'è più: le sue modifiche e cancellazioni seguenti non si inviano.
        /// Restituisce il numero di righe di DataTable.
        /// </summary>
        public virtual int Fill(SyncSessionBase session, TableFile tableFile)
        {
            if (DataTable == null)
            {
                DataTable = new DataTable(new MemoryDataProvider(GetTableSchema(session, tableFile)));
            }
            bool partition = !session.IsInit && session.SQLType != SyncSessionBase.SQLTypeEnum.SQLite;
            bool subscriberChanges = !session.IsInit && session.SQLType == SyncSessionBase.SQLTypeEnum.SQLite;
            HashSet<Guid> inserted = new HashSet<Guid>();

            using (DbCommand cmd = session.CreateCommand(GetSelectSql(session, tableFile)))
            using (DbDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    Row row = DataTable.LoadRow(reader);
                    if (subscriberChanges)
                    {
                        Guid guidRec = row.Field<Guid>("SyncGuidRec");
                        if (inserted.Contains(guidRec) || (row.Field<byte>("SyncOper") == (byte)ReconcileDataOperation.Insert && inserted.Add(guidRec) && row.IsNull("Guid")))
                        {
                            continue;
                        }
                    }
                    if (partition)
                    {
                        TableFile.FilterPartitionDataResult status = tableFile.GetPartitionDataStatus(Name, row, session);
                        if (status == TableFile.FilterPartitionDataResult.NotChanged)
                        {
                            continue;
                        }
                        if (status == TableFile.FilterPartitionDataResult.AddedInPd)
                        {
                            row["SyncOper"] = (byte)ReconcileDataOperation.Insert;
                            DataTable.Rows.Add(row);
                            tableFile.AddReleatedPartitionData(Name, row, session);
                            continue;
                        }
                        if (status == TableFile.FilterPartitionDataResult.DeletedInPd)
                        {
                            row["SyncOper"] = (byte)ReconcileDataOperation.Delete;
                        }
                    }
                    DataTable.Rows.Add(row);
                }
            }
            return RowsCount;
        }

        #endregion

        #region File

        /// <summary>
        /// Scrive DataTable nel file dati (TextFileSerializer), con il numero di righe
        /// nell'intestazione, e restituisce il numero di righe.
        /// </summary>
        public int Save(string fileName)
        {
            using (StreamWriter writer = new StreamWriter(fileName, false))
            {
                int rows = TextFileSerializer.Serialize(DataTable, writer);
                writer.Flush();
                TextFileSerializer.UpdateSchemaRowCount(writer, DataTable.Schema, rows);
                writer.Flush();
                return rows;
            }
        }

        /// <summary>
        /// Legge DataTable dal file dati e restituisce il numero di righe.
        /// </summary>
        public int Load(string fileName)
        {
            DataTable = new DataTable(new TextReaderDataProvider(fileName));
            return RowsCount;
        }

        #endregion
    }
}
