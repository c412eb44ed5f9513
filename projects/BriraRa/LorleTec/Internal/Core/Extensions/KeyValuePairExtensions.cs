using System;
using System.Globalization;
using LorleTec.Internal.Core.Data.Virtual;

namespace LorleTec.Internal.Core.Extensions
{
    /// <summary>
    /// Lettura tipizzata dei valori di una riga virtuale.
    /// </summary>
    public static class KeyValuePairExtensions
    {
        /// <summary>
        /// Null e DBNull danno default(T): null per i nullable e le stringhe, 0, false o Guid.Empty
        /// per gli altri tipi. Gli altri valori sono convertiti nel tipo richiesto; un Guid si legge
        /// anche dai 16 byte o dal testo con cui i file dati lo portano.
        /// </summary>
        public static T Field<T>(this IKeyValuePair row, string columnName)
        {
            return ChangeType<T>(row[columnName]);
        }

        public static void SetField<T>(this Row row, string columnName, T value)
        {
            row[columnName] = value;
        }

        internal static T ChangeType<T>(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return default(T);
            }
            if (value is T)
            {
                return (T)value;
            }

            Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            object result;
            if (target == typeof(Guid))
            {
                byte[] bytes = value as byte[];
                result = bytes != null ? new Guid(bytes) : new Guid(value.ToString());
            }
            else if (target == typeof(bool) && value is string)
            {
                string s = ((string)value).Trim();
                result = s == "1" || string.Compare(s, "true", true) == 0;
            }
            else if (target.IsEnum)
            {
                result = Enum.ToObject(target, Convert.ChangeType(value, Enum.GetUnderlyingType(target), CultureInfo.InvariantCulture));
            }
            else if (target == typeof(string) && value is byte[])
            {
                result = BitConverter.ToString((byte[])value);
            }
            else
            {
                result = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            return (T)result;
        }
    }
}
