using System;

namespace LorleTec.Core
{
    /// <summary>
    /// Letterali SQL in forma di estensione; le conversioni sono quelle di Conversions.
    /// </summary>
    public static class SqlExtensions
    {
        /// <summary>
        /// Un DateTime in un object passa per Conversions.ToSql(object) e perde l'ora.
        /// </summary>
        public static string ToSql(this object data)
        {
            return Conversions.ToSql(data);
        }

        public static string ToSql(this object data, string nullValue)
        {
            return Conversions.ToSql(data, nullValue);
        }

        public static string ToSql(this string data)
        {
            return Conversions.ToSql(data);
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
