/*
 * Describes one virtual table: its name, a version that starts at 1, its columns, a primary key
 * and further indexes. The constructor fills every collection so none starts null, and Dispose
 * only empties them.
 */
using System;

namespace LorleTec.Internal.Core.Data.DatabaseSchema
{
    /// <summary>
    /// Struttura di una tabella virtuale: nome, colonne, chiave primaria e indici.
    /// </summary>
    public class TableSchema : IDisposable
    {
        public TableSchema()
        {
            Version = 1;
            Columns = new ColumnCollection();
            // The primary key is its own Index named "PrimaryKey" and is not part of Indexes.
            PrimaryKey = new Index() { Name = "PrimaryKey" };
            Indexes = new IndexCollection();
        }

        public int Version { get; set; }

        public string Name { get; set; }

        public ColumnCollection Columns { get; private set; }

        public Index PrimaryKey { get; private set; }

        public IndexCollection Indexes { get; private set; }

        public void Dispose()
        {
            Columns.Clear();
            PrimaryKey.Columns.Clear();
            Indexes.Clear();
        }
    }
}
