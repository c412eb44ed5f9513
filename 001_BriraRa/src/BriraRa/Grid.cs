/*
 * Turns user-entered filter text into SQL pieces. The column's .NET type decides how the text
 * becomes a SQL literal, a separate helper picks the comparison operator, and two helpers add or
 * strip square brackets around a field name. All methods are static and share no state.
 */
using LorleTec.Core;

namespace BriraRa
{
    public class Grid
    {
        /// <summary>
        /// For string and char, the LIKE wildcard is always appended and is prepended only when
        /// contiene is true, giving a "starts with" or a "contains" match. Any conversion exception
        /// is swallowed and an empty string is returned, so callers must treat "" as "no usable
        /// value".
        /// </summary>
        public static string BuildSqlBoxedValue(string data, System.Type type, bool contiene)
        {
            try
            {
                if (type == typeof(string) || type == typeof(char))
                {
                    return Conversions.ToSql((contiene ? LorleTec.Core.Data.SqlLiterals.SQL_WILDCARD_LIKE : "") + data +
                        LorleTec.Core.Data.SqlLiterals.SQL_WILDCARD_LIKE);
                }
                else if (type == typeof(System.DateTime))
                {
                    return Conversions.ToSqlDateOnly(Conversions.ToDate(data));
                }
                else if (type == typeof(bool))
                {
                    bool b = false;
                    // The text "1" is accepted as true before the general conversion; any other
                    // text goes through Conversions.ToBool.
                    if (data == "1")
                    {
                        b = true;
                    }
                    else
                    {
                        b = Conversions.ToBool(data);
                    }
                    return Conversions.ToSql(b);
                }
                else if (type == typeof(decimal))
                {
                    return Conversions.ToSql(Conversions.ToDecimal(data));
                }
                else if (type == typeof(float))
                {
                    return Conversions.ToSql(Conversions.ToFloat(data));
                }
                else if (type == typeof(int))
                {
                    return Conversions.ToSql(Conversions.ToInt(data));
                }
                // Types not listed above are converted as plain text, with no wildcards.
                return Conversions.ToSql(data);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Only string gets LIKE; every other type, including char, is compared with &gt;=.
        /// </summary>
        public static string BuildSqlOperator(System.Type type)
        {
            if (type == typeof(string))
            {
                return " LIKE ";
            }
            return " >= ";
        }

        public static string AddSquare(string field)
        {
            return "[" + field + "]";
        }

        /// <summary>
        /// This checks only that both brackets occur somewhere, then drops the first and last
        /// characters, e.g. "[Cod]" becomes "Cod".
        /// </summary>
        public static string DelSquare(string field)
        {
            if (field.IndexOf('[') == -1 || field.IndexOf(']') == -1)
            {
                return field;
            }
            return field.Substring(1, field.Length - 2);
        }
    }
}
