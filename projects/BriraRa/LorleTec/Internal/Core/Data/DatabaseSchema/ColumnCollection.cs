using System;
using System.Collections;
using System.Collections.Generic;

namespace LorleTec.Internal.Core.Data.DatabaseSchema
{
    /// <summary>
    /// Colonne di uno schema nell'ordine di inserimento; la ricerca per nome ignora maiuscole e
    /// minuscole e restituisce null (o -1 per la posizione) se la colonna non c'è.
    /// </summary>
    public class ColumnCollection : IEnumerable<Column>
    {
        private List<Column> columns = new List<Column>();
        private Dictionary<string, int> indexes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        public int Count { get { return columns.Count; } }

        public Column this[int index] { get { return columns[index]; } }

        public Column this[string name]
        {
            get
            {
                int i = GetColumnIndex(name);
                return i < 0 ? null : columns[i];
            }
        }

        /// <summary>
        /// Un nome già presente lascia la posizione alla prima colonna con quel nome.
        /// </summary>
        public void Add(Column column)
        {
            columns.Add(column);
            if (!indexes.ContainsKey(column.Name))
            {
                indexes.Add(column.Name, columns.Count - 1);
            }
        }

        public int GetColumnIndex(string name)
        {
            int i;
            return name != null && indexes.TryGetValue(name, out i) ? i : -1;
        }

        public void Clear()
        {
            columns.Clear();
            indexes.Clear();
        }

        public IEnumerator<Column> GetEnumerator()
        {
            return columns.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
