/*
 * Declares the column storage types, the ascending or descending order of an index column, and a
 * column contract that exposes only a name. Each alias name shares the value of one of the
 * seventeen base types. Because aliases are equal values, a comparison on StorageType cannot tell
 * an alias from its base, so Bit and Boolean take the same path through any check.
 */
using System;

namespace LorleTec.Internal.Core.Data.DatabaseSchema
{
    /// <summary>
    /// Table column types.
    /// </summary>
    public enum StorageType
    {
        /// <summary>
        /// Values 0 to 16 are the only distinct values; every alias name below maps onto one of
        /// them.
        /// </summary>
        AnsiChar        = 0,
        AnsiString      = 1,
        AnsiLongText    = 2,
        Char            = 3,
        LongText        = 4,
        String          = 5,
        Boolean         = 6,
        Int8            = 7,
        Int16           = 8,
        Int32           = 9,
        Int64           = 10,
        Single          = 11,
        Double          = 12,
        Decimal         = 13,
        DateTime        = 14,
        Binary          = 15,
        Guid            = 16,

        // Other names the tables use for the same types, chosen from the columns they describe.
        Byte            = Int8,
        /// <summary>
        /// Aliases add no new values, so turning an aliased value back into a name may yield any
        /// name that shares the value rather than the one written in code.
        /// </summary>
        TinyInt         = Int8,
        TINYINT         = Int8,
        SmallInt        = Int16,
        Whole           = Int16,
        Word            = Int16,
        INTEGER         = Int16,
        Int             = Int32,
        INT             = Int32,
        Integer         = Int32,
        Long            = Int64,
        LongInt         = Int64,
        BigInt          = Int64,
        BIGINT          = Int64,
        BigInteger      = Int64,
        Bit             = Boolean,
        Bool            = Boolean,
        BOOLEAN         = Boolean,
        Flag            = Boolean,
        Currency        = Decimal,
        Number          = Decimal,
        Numeric         = Decimal,
        Float           = Double,
        DATETIME        = DateTime,
        Text            = String,
        TEXT            = String,
        VarChar         = String,
        Blob            = LongText,
        BLOB            = Guid,
        UniqueIdentifier = Guid,
    }

    /// <summary>
    /// Column sort order
    /// </summary>
    public enum Order
    {
        /// <summary>
        /// The text serializer writes only Desc; Asc is the default and leaves no mark in its
        /// output.
        /// </summary>
        Asc         = 0,
        Desc        = 1
    }

    /// <summary>
    /// Base interface representing a table column.
    /// </summary>
    public interface IColumn
    {
        /// <summary>
        /// Gets the column name.
        /// </summary>
        string Name { get; }
    }
}
