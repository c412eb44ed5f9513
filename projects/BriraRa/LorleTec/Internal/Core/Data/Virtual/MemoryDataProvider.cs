/*
 * Keeps a virtual table's rows in a list in memory. The schema is either passed in or built from a
 * data reader's columns. Rows go in through AddRow until Complete is called, after which adding
 * throws, and enumeration and RowCount read that same list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LorleTec.Internal.Core.Data.DatabaseSchema;

namespace LorleTec.Internal.Core.Data.Virtual
{
    /// <summary>
    /// Provider che tiene le righe in memoria, nell'ordine in cui sono aggiunte.
    /// </summary>
    public class MemoryDataProvider : DataProvider
    {
        private TableSchema schema;
        private List<Row> rows = new List<Row>();
        /// <summary>
        /// Complete sets this and nothing clears it, not even Dispose.
        /// </summary>
        private bool completed;

        public MemoryDataProvider(TableSchema schema)
        {
            this.schema = schema;
        }

        /// <summary>
        /// Lo schema è quello delle colonne del reader; un tipo che non ha StorageType è letto
        /// come stringa.
        /// </summary>
        public MemoryDataProvider(IDataReader reader, string tableName)
        {
            schema = new TableSchema();
            schema.Name = tableName;
            for (int i = 0; i < reader.FieldCount; i++)
            {
                StorageType type;
                try
                {
                    // A .NET field type that StorageTypeFactory rejects with NotSupportedException
                    // becomes a string column instead of failing the whole schema.
                    type = StorageTypeFactory.FromNetType(reader.GetFieldType(i));
                }
                catch (NotSupportedException)
                {
                    type = StorageType.String;
                }
                Column column = new Column(reader.GetName(i), type);
                // Every column built from a reader is marked nullable, which matches
                // DataTable.LoadRow turning DBNull into null.
                column.Nullable = true;
                schema.Columns.Add(column);
            }
        }

        public override TableSchema Schema { get { return schema; } }

        public override int RowCount { get { return rows.Count; } }

        public override void AddRow(Row row)
        {
            if (completed)
            {
                throw new InvalidOperationException("Impossibile chiamare AddRow una volta chiamato il metodo Completed");
            }
            rows.Add(row);
        }

        public override IEnumerator<Row> CreateEnumerator(RowCollection rowColl)
        {
            // rowColl is not used. The list's own enumerator is returned, so adding a row while it
            // is in use makes it throw.
            return rows.GetEnumerator();
        }

        public override void Complete()
        {
            completed = true;
        }

        public override bool Completed { get { return completed; } }

        public override void Dispose()
        {
            rows.Clear();
        }
    }
}
