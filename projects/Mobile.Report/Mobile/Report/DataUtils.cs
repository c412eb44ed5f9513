using System.Data;

namespace Mobile.Report
{
    public static class DataUtils
    {
        /// <summary>
        /// La riga di testata di una tabella del dataset: la prima. A missing or empty table gives
        /// null, which LorleTec.Core.Conversions reads as empty values.
        /// </summary>
        public static DataRow MasterTableRow(DataSet ds, string tableName)
        {
            DataTable table = ds.Tables[tableName];
            if (table == null || table.Rows.Count == 0)
                return null;
            return table.Rows[0];
        }
    }
}
