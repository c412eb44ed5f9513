using System;
using LorleTec.Internal.Core.Data.DatabaseSchema;

namespace LorleTec.Internal.Core.Data.Virtual
{
    /// <summary>
    /// Riga di una tabella virtuale: un valore per colonna dello schema, nello stesso ordine.
    /// I nomi di colonna si cercano senza distinguere maiuscole e minuscole.
    /// </summary>
    public class Row : IKeyValuePair
    {
        public Row(DataTable table)
        {
            Table = table;
            Values = new object[table.Schema.Columns.Count];
        }

        public DataTable Table { get; private set; }

        public object[] Values { get; private set; }

        /// <summary>
        /// Origine della riga, per esempio il record di testo da cui è stata letta.
        /// </summary>
        public object SourceObject { get; set; }

        /// <summary>
        /// Una colonna che lo schema non ha dà ArgumentException.
        /// </summary>
        public object this[string columnName]
        {
            get { return Values[IndexOf(columnName)]; }
            set { Values[IndexOf(columnName)] = value; }
        }

        public object this[Column column]
        {
            get { return this[column.Name]; }
            set { this[column.Name] = value; }
        }

        public bool HasColumn(string columnName)
        {
            return Table.Schema.Columns.GetColumnIndex(columnName) >= 0;
        }

        public bool IsNull(string columnName)
        {
            object value = this[columnName];
            return value == null || value == DBNull.Value;
        }

        private int IndexOf(string columnName)
        {
            int i = Table.Schema.Columns.GetColumnIndex(columnName);
            if (i < 0)
            {
                throw new ArgumentException(string.Format("Colonna '{0}' inesistente nella tabella '{1}'", columnName, Table.Schema.Name));
            }
            return i;
        }
    }
}
