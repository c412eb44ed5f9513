/*
 * Presents a DataTable's rows as a collection without storing any rows itself. Enumerating, adding
 * and counting all go to the table's DataProvider. New only creates a Row bound to the table, so
 * the row is not counted or enumerated until it is passed to Add.
 */
using System.Collections;
using System.Collections.Generic;

namespace LorleTec.Internal.Core.Data.Virtual
{
    public class RowCollection : IRowCollection<Row>
    {
        private DataTable DataTable { get; set; }

        public RowCollection(DataTable table)
        {
            DataTable = table;
        }

        #region IRowCollection<Row> Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<Row> GetEnumerator()
        {
            return DataTable.DataProvider.CreateEnumerator(this);
        }

        public Row New()
        {
            return new Row(DataTable);
        }

        public void Add(Row row)
        {
            DataTable.DataProvider.AddRow(row);
        }
#pragma warning disable 109

        public int Count { get { return DataTable.DataProvider.RowCount; } }

#pragma warning restore 109
        #endregion
    }

}
