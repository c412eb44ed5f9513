using System.Collections;
using System.Collections.Generic;

namespace LorleTec.Internal.Core.Data.Virtual
{
    /// <summary>
    /// Represents a base interface for all generic collections.
    /// </summary>
    public interface IRowCollection<Row> : IEnumerable<Row>, IEnumerable
    {
        /// <summary>
        /// It creates and adds a new row in the collection.
        /// </summary>
        /// <returns>New row instance added in the collection.</returns>
        Row New();

        /// <summary>
        /// It adds a row q to the current collection.
        /// </summary>
        /// <param name="row">A row instance to add.</param>
        void Add(Row row);

        /// <summary>
        /// Gets the number of rows in the current collection.
        /// </summary>
        int Count { get; }
    }
}
