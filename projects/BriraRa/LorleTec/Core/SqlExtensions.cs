using System;

namespace LorleTec.Core
{
    /// <summary>
    /// Letterali SQL in forma di estensione, oltre a quelle di Conversions: le conversioni sono
    /// quelle di Conversions.
    /// </summary>
    public static class SqlExtensions
    {
        /// <summary>
        /// Null dà nullValue (per esempio "null").
        /// </summary>
        public static string ToSql(this object data, string nullValue)
        {
            return Conversions.ToSql(data, nullValue);
        }

        /// <summary>
        /// Data e ora complete.
        /// </summary>
        public static string ToSql(this DateTime data)
        {
            return Conversions.ToSql(data);
        }

        public static string ToSqlDateOnly(this DateTime data)
        {
            return Conversions.ToSqlDateOnly(data);
        }
    }
}
