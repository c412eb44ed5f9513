namespace LorleTec.Internal.Core.Data.Virtual
{
    /// <summary>
    /// Represents a key-value pair.
    /// </summary>
    public interface IKeyValuePair
    {
        /// <summary>
        /// Returns a named column value defined in the current table schema.
        /// </summary>
        /// <param name="columnName">Column name.</param>
        /// <returns>Value in the specified column.</returns>
        object this[string columnName] { get; }

        /// <summary>
        /// Returns a flag specifying whether the current key-value has the specified column.
        /// </summary>
        /// <param name="columnName">Column name.</param>
        /// <returns>TRUE if the specified column exists, FALSE otherwise.</returns>
        bool HasColumn(string columnName);
    }
}
