using System;
using System.Data;
using LorleTec.Internal.Core.Data.DatabaseSchema;

namespace LorleTec.Internal.Core.Data.Virtual
{
    /// <summary>
    /// Tabella virtuale: lo schema e le righe vengono dal provider (file di testo o memoria).
    /// </summary>
    public class DataTable
    {
        public DataTable(IDataProvider dataProvider)
        {
            DataProvider = dataProvider;
            Rows = new RowCollection(this);
        }

        public IDataProvider DataProvider { get; private set; }

        public TableSchema Schema { get { return DataProvider.Schema; } }

        public ColumnCollection Columns { get { return Schema.Columns; } }

        public RowCollection Rows { get; private set; }

        /// <summary>
        /// Crea una riga, non ancora aggiunta, con i valori del record corrente del reader
        /// presi per nome di colonna.
        /// </summary>
        public Row LoadRow(IDataRecord record)
        {
            return LoadRow(record, true);
        }

        /// <summary>
        /// Con byName false i valori sono presi per posizione: il record deve avere le colonne
        /// nell'ordine dello schema. DBNull diventa null.
        /// </summary>
        public Row LoadRow(IDataRecord record, bool byName)
        {
            Row row = Rows.New();
            int i = 0;
            foreach (Column column in Columns)
            {
                int ordinal = i;
                if (byName)
                {
                    ordinal = -1;
                    for (int f = 0; f < record.FieldCount; f++)
                    {
                        if (string.Compare(record.GetName(f), column.Name, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            ordinal = f;
                            break;
                        }
                    }
                }
                if (ordinal >= 0 && ordinal < record.FieldCount)
                {
                    object value = record.GetValue(ordinal);
                    row.Values[i] = value == DBNull.Value ? null : value;
                }
                i++;
            }
            return row;
        }
    }
}
