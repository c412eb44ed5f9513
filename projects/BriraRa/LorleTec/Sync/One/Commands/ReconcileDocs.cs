using System;
using System.Collections.Generic;
using System.Linq;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Sync.Common;

namespace LorleTec.Sync.One.Commands
{
    /// <summary>
    /// Raccoglie le righe ricevute di tutte le select dei documenti (testate, righe, dettagli) e
    /// le passa a ElabTransact una transazione alla volta: le righe salvate insieme sul
    /// dispositivo (stesso SyncTransact), in ordine di SyncId. In inizializzazione le righe non
    /// hanno transazione e vanno un documento alla volta, nell'ordine delle select.
    /// </summary>
    public class ReconcileDocs
    {
        public delegate void ElabTransactDelegate(List<DataRowIndex> transactRows);

        /// <summary>
        /// Una riga ricevuta con la tabella da cui viene e le colonne da applicare (senza Guid e
        /// VerRec).
        /// </summary>
        public class DataRowIndex
        {
            public DataRowIndex(string tableName, IEnumerable<DataColumn> columns, Row row)
            {
                TableName = tableName;
                Columns = columns;
                Row = row;
            }

            public string TableName { get; private set; }

            public IEnumerable<DataColumn> Columns { get; private set; }

            public Row Row { get; private set; }
        }

        /// <summary>
        /// Uguaglianza per documento: Tipo, Anno, Serie e Nr della riga.
        /// </summary>
        public class DocsKey : IEqualityComparer<DataRowIndex>
        {
            public bool Equals(DataRowIndex x, DataRowIndex y)
            {
                return x.Row.Field<string>("Tipo") == y.Row.Field<string>("Tipo")
                    && x.Row.Field<short>("Anno") == y.Row.Field<short>("Anno")
                    && x.Row.Field<string>("Serie") == y.Row.Field<string>("Serie")
                    && x.Row.Field<int>("Nr") == y.Row.Field<int>("Nr");
            }

            public int GetHashCode(DataRowIndex obj)
            {
                return string.Format("{0}|{1}|{2}|{3}", obj.Row.Field<string>("Tipo"), obj.Row.Field<short>("Anno"),
                    obj.Row.Field<string>("Serie"), obj.Row.Field<int>("Nr")).GetHashCode();
            }
        }

        private TableFile tableFile;

        public ReconcileDocs(TableFile tableFile)
        {
            this.tableFile = tableFile;
        }

        public bool ReconcileWithTransact(ElabTransactDelegate elabTransact)
        {
            return ReconcileWithTransact(elabTransact, false);
        }

        public bool ReconcileWithTransact(ElabTransactDelegate elabTransact, bool isInit)
        {
            List<DataRowIndex> rows = new List<DataRowIndex>();
            foreach (DataSelect ds in tableFile.DataHolder.DataSelects.Values)
            {
                if (!ds.HasData)
                {
                    continue;
                }
                DataColumn[] columns = ds.PublishedColumns.FilterGuidAndVerRec().ToArray();
                foreach (Row row in ds.DataTable.Rows)
                {
                    rows.Add(new DataRowIndex(ds.Name, columns, row));
                }
            }

            if (isInit)
            {
                foreach (IGrouping<DataRowIndex, DataRowIndex> doc in rows.GroupBy(r => r, new DocsKey()))
                {
                    elabTransact(doc.ToList());
                }
            }
            else
            {
                // Le righe senza transazione restano ognuna per conto proprio.
                var transacts = rows
                    .OrderBy(r => r.Row.Field<long>("SyncId"))
                    .GroupBy(r => r.Row.Field<long?>("SyncTransact") ?? -r.Row.Field<long>("SyncId"))
                    .OrderBy(g => g.Min(r => r.Row.Field<long>("SyncId")));
                foreach (var transact in transacts)
                {
                    elabTransact(transact.ToList());
                }
            }
            return true;
        }
    }
}
