using System;
using System.Collections.Generic;
using LorleTec.Internal.Core.Data.DatabaseSchema;

namespace LorleTec.Internal.Core.Data.Virtual
{
    /// <summary>
    /// Represents a data provider interface which should be implemented by stream readers like text file stream readers. JSON reader etc.
    /// </summary>
    /// <remarks>
    /// This is the base interface to transfer any type of readers to the DataTable class to enum all rows as <code>foreach(Row row in dataTable.Rows)</code>. DataTable keeps track of row enumeration, memory management etc.
    /// Use this to implement any stream or text reader.
    /// </remarks>
    public interface IDataProvider : IDisposable
    {
        /// <summary> 
        /// Gets the schema of the current data provider.
        /// </summary>
		TableSchema Schema { get; }

        /// <summary> 
        /// Creates an enumerator interface to enum all rows.
        /// </summary>
        /// <param name="rowColl">A RowCollection.</param>
        /// <returns>Returns a new rows collection.</returns>
        IEnumerator<Row> CreateEnumerator(RowCollection rowColl);

        /// <summary> 
        /// Adds a row to the current table.
        /// </summary>
        /// <param name="row">A row to add.</param>
        void AddRow(Row row);

        /// <summary> 
        /// Gets the number of rows in the current data provider.
        /// </summary>
        int RowCount { get; }
    }
}
