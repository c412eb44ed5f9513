/*
 * Exposes the columns of one table inside a flattened row whose column names carry the table name
 * as a prefix.
 */
using LorleTec.Internal.Core.Data.Virtual;

namespace LorleTec.Sync.Common
{
    public class DataRowDependency : IKeyValuePair
    {
        private IKeyValuePair row;
        private string tableName;

        public DataRowDependency(IKeyValuePair row, string tableName)
        {
            this.row = row;
            this.tableName = tableName;
        }

        public IKeyValuePair Row { get { return row; } }

        public object this[string columnName]
        {
            // Example: tableName 'Art' and column 'Cod' read 'Art_Cod' from the wrapped row.
            get { return row[tableName + "_" + columnName]; }
        }

        public bool HasColumn(string columnName)
        {
            return row.HasColumn(tableName + "_" + columnName);
        }
    }
}
