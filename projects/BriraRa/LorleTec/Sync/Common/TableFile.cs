using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Sync.Common.Commands;
using LorleTec.Sync.Common.Enums;

namespace LorleTec.Sync.Common
{
    /// <summary>
    /// Tabella (o unità di più tabelle) pubblicata: schemi, select dei dati, statistiche e regole
    /// di partizione. Le sottoclassi registrano schemi e select in InitDataSchemas e
    /// InitDataHolder, chiamati dal costruttore.
    /// </summary>
    public abstract class TableFile : IReconcileData
    {
        /// <summary>
        /// Esito del confronto tra la partizione del record prima e dopo la modifica.
        /// </summary>
        public enum FilterPartitionDataResult
        {
            /// <summary>Il record non interessa la partizione.</summary>
            NotChanged = 0,
            /// <summary>Il record resta nella partizione: la modifica si invia com'è.</summary>
            ChangedInPd = 1,
            /// <summary>Il record entra nella partizione: si invia come inserimento.</summary>
            AddedInPd = 2,
            /// <summary>Il record esce dalla partizione: si invia come cancellazione.</summary>
            DeletedInPd = 3
        }

        protected SyncSessionBase session;
        protected string name;
        protected string[] depends;
        protected DataHolder dataHolder;
        protected Dictionary<string, DataSchema> dataSchemas;

        private List<TableFile> dependenciesTableFile;

        public TableFile(SyncSessionBase session, TableFilesGroup parentGroup, string name, params string[] depends)
        {
            this.session = session;
            this.name = name;
            this.depends = depends ?? new string[0];
            ParentGroup = parentGroup;
            TableStatistics = new TableStatistics();
            dataHolder = new DataHolder();
            dataSchemas = new Dictionary<string, DataSchema>(StringComparer.OrdinalIgnoreCase);

            InitDataSchemas(session);
            InitDataHolder(session);
        }

        #region Properties

        public string Name { get { return name; } }

        public TableFilesGroup ParentGroup { get; private set; }

        /// <summary>
        /// Il gruppo più esterno a cui la tabella appartiene (null se non ha gruppo).
        /// </summary>
        public TableFilesGroup RootGroup
        {
            get
            {
                TableFilesGroup group = ParentGroup;
                while (group != null && group.ParentGroup != null)
                {
                    group = group.ParentGroup;
                }
                return group;
            }
        }

        public DataHolder DataHolder { get { return dataHolder; } }

        /// <summary>
        /// Schemi delle tabelle, nell'ordine in cui vanno creati.
        /// </summary>
        public Dictionary<string, DataSchema> DataSchemas { get { return dataSchemas; } }

        public TableStatistics TableStatistics { get; private set; }

        /// <summary>
        /// Le tabelle da cui questa dipende, risolte alla prima lettura.
        /// </summary>
        protected IEnumerable<TableFile> DependenciesTableFile
        {
            get
            {
                if (dependenciesTableFile == null)
                {
                    dependenciesTableFile = GetDependenciesIterator().ToList();
                }
                return dependenciesTableFile;
            }
        }

        #endregion

        #region Virtual & Abstract

        protected abstract void InitDataSchemas(SyncSessionBase session);

        protected abstract void InitDataHolder(SyncSessionBase session);

        protected abstract IEnumerable<TableFile> GetDependenciesIterator();

        /// <summary>
        /// Senza regole di partizione ogni modifica resta nella partizione.
        /// </summary>
        public virtual FilterPartitionDataResult GetPartitionDataStatus(string dataSelectName, IKeyValuePair dataRow, SyncSessionBase session)
        {
            return FilterPartitionDataResult.ChangedInPd;
        }

        /// <summary>
        /// Quando un record entra nella partizione la tabella può aggiungere i record collegati
        /// alle proprie select; restituisce true se lo ha fatto.
        /// </summary>
        public virtual bool AddReleatedPartitionData(string dataSelectName, IKeyValuePair rootDataRow, SyncSessionBase session)
        {
            return false;
        }

        /// <summary>
        /// Le colonne il cui valore precedente decide l'appartenenza alla partizione: quelle che
        /// SyncData porta per la select.
        /// </summary>
        public virtual DataColumns FiltersColumns(string dataSelectName)
        {
            DataColumns columns = DataHolder.DataSelects[dataSelectName].FilterColumns;
            return columns ?? new DataColumns(dataSelectName);
        }

        /// <summary>
        /// Una tabella può chiedere di reinizializzare la sottoscrizione (letto da
        /// ReadPublisherSyncSubCommand).
        /// </summary>
        public virtual bool IsInitRequired(SyncSessionBase session, string transactionId)
        {
            return false;
        }

        /// <summary>
        /// Il comando della tabella per una fase dell'invio; null se non c'è niente da fare.
        /// </summary>
        public virtual SyncCommandBase SendCommand(SyncSessionBase session, string transactionId, SendPhase phase)
        {
            switch (phase)
            {
                case SendPhase.Archive:
                    return new ArchiveDataCommand(session, transactionId, this);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Il comando della tabella per una fase della ricezione; null se non c'è niente da fare.
        /// Il database SQLite è quello del dispositivo (subscriber), gli altri del publisher.
        /// </summary>
        public virtual SyncCommandBase ReceiveCommand(SyncSessionBase session, string transactionId, ReceivePhase phase)
        {
            switch (phase)
            {
                case ReceivePhase.UnArchive:
                    return new UnArchiveDataCommand(session, transactionId, this);
                case ReceivePhase.Reconcile:
                    if (session.SQLType == SyncSessionBase.SQLTypeEnum.SQLite)
                    {
                        return new ReconcileDataSubscriberCommand(session, transactionId, this);
                    }
                    return new ReconcileDataPublisherCommand(session, transactionId, this);
                default:
                    return null;
            }
        }

        /// <summary>
        /// La tabella può risolvere da sé un conflitto; restituisce true se lo ha fatto.
        /// </summary>
        protected virtual bool ResolveRowConflict(ReconcileDataOperation operation, ReconcileRowContext context, Exception innerException)
        {
            return false;
        }

        bool IReconcileData.ResolveRowConflict(ReconcileDataOperation operation, ReconcileRowContext context, Exception innerException)
        {
            return ResolveRowConflict(operation, context, innerException);
        }

        #endregion

        #region Data

        /// <summary>
        /// Riempie le select con i dati da inviare e restituisce il numero di righe. Le tabelle
        /// di tutte le select sono create prima, perché una select può aggiungere righe
        /// collegate a un'altra (AddReleatedPartitionData).
        /// </summary>
        public virtual int SelectData(SyncSessionBase session)
        {
            foreach (DataSelect ds in DataHolder.DataSelects.Values)
            {
                ds.DataTable = new DataTable(new MemoryDataProvider(ds.GetTableSchema(session, this)));
            }
            foreach (DataSelect ds in DataHolder.DataSelects.Values)
            {
                ds.Fill(session, this);
            }
            return DataHolder.DataSelects.Values.Sum(ds => ds.RowsCount);
        }

        /// <summary>
        /// Le select con cui il risultato di dataSelect si può unire (join): la prima select di
        /// questa tabella e la prima di ogni tabella da cui dipende.
        /// </summary>
        internal IEnumerable<DataSelect> GetJoinableDataSelects(DataSelect dataSelect)
        {
            List<DataSelect> result = new List<DataSelect>();
            DataSelect first = DataHolder.DataSelects.Values.First();
            if (first != dataSelect)
            {
                result.Add(first);
            }
            foreach (TableFile dependency in DependenciesTableFile)
            {
                result.Add(dependency.DataHolder.DataSelects.Values.First());
            }
            return result;
        }

        /// <summary>
        /// La riga com'era prima della modifica, dall'XML di SysSyncData.Data: un elemento per
        /// colonna filtro della select (per esempio &lt;row&gt;&lt;VisMob&gt;1&lt;/VisMob&gt;&lt;/row&gt;),
        /// con i valori in formato invariante. Restituisce null se il dato manca o la select non
        /// ha colonne filtro; un elemento assente o vuoto vale null (le stringhe vuote restano "").
        /// </summary>
        public IKeyValuePair LoadRowFromXml(string data, string dataSelectName)
        {
            DataColumns filterColumns = FiltersColumns(dataSelectName);
            if (string.IsNullOrEmpty(data) || filterColumns.Columns.Count == 0)
            {
                return null;
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(data);

            TableSchema schema = filterColumns.ToTableSchema();
            DataTable table = new DataTable(new MemoryDataProvider(schema));
            Row row = table.Rows.New();
            int i = 0;
            foreach (Column column in schema.Columns)
            {
                XmlNode node = doc.DocumentElement.SelectSingleNode(column.Name);
                if (node != null)
                {
                    string text = node.InnerText;
                    if (column.ColumnType == typeof(string))
                    {
                        row.Values[i] = text;
                    }
                    else if (text != "")
                    {
                        row.Values[i] = column.StorageType == StorageType.Guid ? (object)new Guid(text) : column.StorageType.Parse(text);
                    }
                }
                i++;
            }
            table.Rows.Add(row);
            return row;
        }

        #endregion
    }
}
