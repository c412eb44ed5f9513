/*
 * Static helpers that convert between strings, database values, SQL literal text and byte
 * encodings. Most string parsers are lenient: they use the current culture and return 0, false,
 * DateTime.MinValue or a caller-supplied default instead of throwing, though a few let specific
 * exceptions through. ChangeType sends string input through those same parsers. ToDateForSql and
 * GetDefaultEmptyValueForSql keep dates at or above SqlLiterals.SqlDateMin. The ToSql family
 * builds literal text from SqlLiterals constants with invariant formatting, and the IDataReader
 * and DataRow readers turn database nulls into empty values; no state is shared beyond the culture
 * read on each call.
 */
namespace LorleTec.Core
{
    using System;
    using System.Data;
    using System.Globalization;
    using System.Text;
    using System.IO;
    using LorleTec.Core.Data;

    /// <summary>
    /// Several members are extension methods on string, object, Int32, IDataReader and DataRow, so
    /// calls such as text.ToInt() or reader.ToDate("col") bind here wherever this namespace is
    /// imported.
    /// </summary>
    internal static class Conversions
    {
        /// <summary>
        /// Gets the type's empty value from GetDefaultEmptyValue and, for DateTime, raises it to
        /// SqlLiterals.SqlDateMin when lower, since that empty value is default(DateTime), i.e.
        /// DateTime.MinValue. A type GetDefaultEmptyValue does not support throws ArgumentException
        /// from there.
        /// </summary>
        internal static object GetDefaultEmptyValueForSql(Type type)
        {
            object value = GetDefaultEmptyValue(type);

            if (typeof(DateTime).IsAssignableFrom(type))
            {
                // The unboxing is valid because GetDefaultEmptyValue returns a boxed DateTime for
                // this type.
                DateTime dtValue = (DateTime)value;
                if (dtValue < SqlLiterals.SqlDateMin)
                {
                    value = SqlLiterals.SqlDateMin;
                }
            }

            return value;
        }


        /// <summary>
        /// Esegue la conversione di un tipo in un altro.
        /// </summary>
        /// <remarks>
        /// <para>La conversione supporta anche tipi nullable. Nel caso sia previsto un valore null per 
        /// il tipo nullable viene restituito o null o un valore default per il tipo nullable stesso.</para>
        /// </remarks>
        /// <returns>Il valore convertito nel tipo specificato.</returns>
        public static T ChangeType<T>(object value)
        {
            // String input bound for a non-string T goes through the lenient ToX parsers, so most
            // malformed text gives 0, false or DateTime.MinValue instead of the exception
            // Convert.ChangeType would raise; every other input goes through Convert.ChangeType
            // against the non-nullable form of T.
            try
            {
                // verifica preventiva stringa per evitare invalidcast
                if (value != null && value != System.DBNull.Value && value.GetType() == typeof(string) && typeof(T) != typeof(string))
                {
                    // Unwrapping Nullable<T> lets int and int? share a branch; the boxed int
                    // produced there unboxes into int? at the final cast.
                    Type st = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);

                    if (st == typeof(DateTime))
                        return (T)(object)Conversions.ToDate(value.ToString());

                    // Accepts both words and numbers: "true" passes ToBool; "1" fails bool.Parse
                    // but ToInt gives 1, so true; "abc" fails both and gives false.
                    if (st == typeof(bool))
                        return (T)(object)(Conversions.ToBool(value.ToString()) || Conversions.ToInt(value.ToString()) != 0);

                    if (st == typeof(decimal))
                        return (T)(object)Conversions.ToDecimal(value.ToString());

                    // ToByte does not catch OverflowException, so text such as "300" reaches the
                    // caller as an exception rather than 0.
                    if (st == typeof(byte))
                        return (T)(object)Conversions.ToByte(value.ToString());

                    if (st == typeof(short))
                        return (T)(object)Conversions.ToShort(value.ToString());

                    if (st == typeof(int))
                        return (T)(object)Conversions.ToInt(value.ToString());

                    if (st == typeof(long))
                        return (T)(object)Conversions.ToLong(value.ToString());

                    if (st == typeof(float))
                        return (T)(object)Conversions.ToFloat(value.ToString());

                    if (st == typeof(double))
                        return (T)(object)Conversions.ToDouble(value.ToString());

                    // new Guid(string) throws FormatException on malformed text, and the catch
                    // below passes it on.
                    if (st == typeof(Guid))
                        return (T)(object)new Guid(value.ToString());

                    // Any other target is a direct cast of the string, which succeeds only when T
                    // can hold a string reference, such as object.
                    return (T)value;
                }

                Type tt = typeof(T);
                tt = Nullable.GetUnderlyingType(tt) ?? tt;

                // Gestione valori a null o dbnull per stringa vuota o valore di default
                if (tt == typeof(string))
                {
                    // For a string target, null and DBNull both become "" rather than null.
                    if (value == null || value == DBNull.Value)
                    {
                        value = System.Convert.ChangeType("", tt);
                        return (T)value;
                    }
                }

                // A byte[] bound for Guid is read as the Guid's raw bytes; new Guid requires
                // exactly 16 of them.
                if (tt == typeof(Guid) && value != null && value.GetType() == typeof(byte[]))
                {
                    // se è un guid vuol dire che è un rowguid e vogliamo passare alla conversione anche se equivale al valore di default di T
                    value = System.Convert.ChangeType(new Guid((byte[])value), tt);
                }
                else
                {
                    // altrimenti assegniamo il valore di default se troviamo valori a null o dbnull
                    value = value == null || value == DBNull.Value ? default(T) : System.Convert.ChangeType(value, tt);
                }

                return (T)value;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Maps each listed primitive and its nullable form to a boxed zero, false,
        /// default(DateTime), an empty Guid or "". Only non-nullable Guid is listed, so Guid?
        /// throws ArgumentException like any other unlisted type. Used by
        /// GetDefaultEmptyValueForSql and ToNullable.
        /// </summary>
        public static object GetDefaultEmptyValue(Type type)
        {
            if (type == typeof(int) || type == typeof(int?))
                return Convert.ToInt32(0);

            if (type == typeof(long) || type == typeof(long?))
                return Convert.ToInt64(0);

            if (type == typeof(byte) || type == typeof(byte?))
                return Convert.ToByte(0);

            if (type == typeof(short) || type == typeof(short?))
                return Convert.ToInt16(0);

            if (type == typeof(DateTime) || type == typeof(DateTime?))
                return Convert.ToDateTime(default(DateTime));

            if (type == typeof(decimal) || type == typeof(decimal?))
                return Convert.ToDecimal(0);

            if (type == typeof(float) || type == typeof(float?))
                return Convert.ToSingle(0);

            if (type == typeof(double) || type == typeof(double?))
                return Convert.ToDouble(0);

            if (type == typeof(bool) || type == typeof(bool?))
                return Convert.ToBoolean(false);

            if (type == typeof(Guid))
                return default(Guid);

            if (type == typeof(string))
                return "";

            throw new ArgumentException(type.ToString() + " is not a supported type");
        }

        public static string EmptyIfNull(string data)
        {
            if (data != null)
                return data;

            return "";
        }

        /// <summary>
        /// Encodes as UTF-16 little-endian without a byte order mark, two bytes per character;
        /// ToString(byte[]) reverses it.
        /// </summary>
        public static byte[] ToByteArray(string s)
        {
            return new UnicodeEncoding().GetBytes(s);
        }

        /// <summary>
        /// Writes each byte as two uppercase hex digits, e.g. {0x0A, 0xFF} gives "0AFF"; the output
        /// is twice the input length.
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:X2}", b);
            return hex.ToString();
        }

        /// <summary>
        /// Checks the even length and every character before allocating, then converts each pair
        /// with HexToByte; "0aFF" gives {0x0A, 0xFF} because both checks accept either case. An odd
        /// length or a non-hex character throws ArgumentException, and null throws on reading
        /// Length.
        /// </summary>
        public static byte[] HexStringToBytes(string hexString)
        {
            if (hexString.Length % 2 != 0) throw new ArgumentException("Lunghezza HexString non valida");

            // Controllo se la stringa è valida
            for (int i = 0; i < hexString.Length; i++)
                if (!IsHexDigit(hexString[i]))
                    throw new ArgumentException("HexString non valida");

            int noOfByteEntries = hexString.Length / 2;
            byte[] preparedByteArray = new byte[noOfByteEntries];
            string hexValue;

            // c indexes the string at twice the output index j, so pair j starts at character 2j.
            int c = 0;

            for (int j = 0; j < preparedByteArray.Length; j++)
            {
                hexValue = new string(new char[] { hexString[c], hexString[c + 1] });
                preparedByteArray[j] = HexToByte(hexValue);
                c = c + 2;
            }

            return preparedByteArray;
        }

        /// <summary>
        /// Produces the same uppercase two-digits-per-byte text as ByteArrayToString, built by
        /// string concatenation.
        /// </summary>
        public static string ToHexString(byte[] bytes)
        {
            string hexString = "";

            for (int i = 0; i < bytes.Length; i++)
            {

                hexString += bytes[i].ToString("X2");
            }

            return hexString;

        }

        /// <summary>
        /// After upper-casing, accepts the six code points starting at 'A' and the ten starting at
        /// '0', i.e. 0-9, A-F and a-f.
        /// </summary>
        public static bool IsHexDigit(Char c)
        {
            int numChar;
            int numA = Convert.ToInt32('A');
            int num1 = Convert.ToInt32('0');
            c = char.ToUpper(c);
            numChar = Convert.ToInt32(c);
            if (numChar >= numA && numChar < (numA + 6))
                return true;
            if (numChar >= num1 && numChar < (num1 + 10))
                return true;
            return false;
        }

        /// <summary>
        /// Accepts one or two hex digits, so "A" gives 10; byte.Parse with HexNumber allows no sign
        /// or prefix, and "1G" throws FormatException.
        /// </summary>
        public static byte HexToByte(string hex)
        {

            if (hex.Length > 2 || hex.Length <= 0)
                throw new ArgumentException("Lunghezza hex non valida");

            byte newByte = byte.Parse(hex, System.Globalization.NumberStyles.HexNumber);
            return newByte;
        }

        /// <summary>
        /// Reverses ToByteArray, reading the bytes as UTF-16 little-endian.
        /// </summary>
        public static string ToString(byte[] b)
        {
            return (new UnicodeEncoding()).GetString(b, 0, b.Length);
        }

        public static string ToString(object b)
        {
            // Null becomes "" rather than null, so callers can concatenate the result directly.
            if (b == null) return "";
            return b.ToString();
        }

        #region Conversioni da stringhe

        /// <summary>
        /// int.Parse uses the current culture; null, empty, non-numeric or out-of-range text all
        /// return 0, so a 0 result cannot be told apart from a failed parse.
        /// </summary>
        public static int ToInt(this string data)
        {
            try
            {
                return int.Parse(data);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Goes through the object's ToString, so a boxed 42L gives 42, while a boxed 3.5 gives 0
        /// because its text is not an integer string.
        /// </summary>
        public static int ToInt(object data)
        {
            if (data == null) return 0;
            return ToInt(data.ToString());
        }

        /// <summary>
        /// Same lenient rule as ToInt, over the Int64 range.
        /// </summary>
        public static long ToLong(string data)
        {
            try
            {
                return long.Parse(data);
            }
            catch
            {
                return 0;
            }
        }

        public static long ToLong(object data)
        {
            if (data == null) return 0;
            return ToLong(data.ToString());
        }

        /// <summary>
        /// Only FormatException and InvalidCastException map to 0: null throws
        /// ArgumentNullException and an out-of-range value such as "300" throws OverflowException
        /// to the caller.
        /// </summary>
        public static byte ToByte(string data)
        {
            try
            {
                return byte.Parse(data);
            }
            catch (FormatException)
            {
                return 0;
            }
            catch (InvalidCastException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Same lenient rule as ToInt, over the Int16 range; "40000" returns 0.
        /// </summary>
        public static short ToShort(this string data)
        {
            try
            {
                return short.Parse(data);
            }
            catch
            {
                return 0;
            }
        }

        public static short ToShort(object data)
        {
            if (data == null) return 0;
            return ToShort(data.ToString());
        }

        /// <summary>
        /// Normalises current-culture text to invariant form before parsing: group separators are
        /// removed and the decimal separator is swapped for ".". Under Italian culture "1.234,5"
        /// becomes "1234.5", i.e. 1234.5. Only FormatException and InvalidCastException return 0;
        /// null input throws from Replace.
        /// </summary>
        public static double ToDouble(string data)
        {
            try
            {
                data = data.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator, "").Replace(CurrentNumberDecimalSeparator, InvariantNumberDecimalSeparator);
                return double.Parse(data, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return 0.0;
            }
            catch (InvalidCastException)
            {
                return 0;
            }
        }

        public static float ToFloat(string data)
        {
            try
            {
                return float.Parse(data);
            }
            catch
            {
                return 0.0f;
            }
        }

        public static decimal ToDecimal(this string data)
        {
            try
            {
                if (string.IsNullOrEmpty(data)) return 0;
                data = data.Replace(CurrentNumberDecimalSeparator, InvariantNumberDecimalSeparator);
                int index = data.LastIndexOf(InvariantNumberDecimalSeparator);
                // index > 0 leaves a separator in first position alone, so ".5" is parsed
                // unchanged.
                if (index > 0)
                    data = data.Substring(0, index).Replace(InvariantNumberDecimalSeparator, "") + InvariantNumberDecimalSeparator + data.Substring(index + 1, data.Length - (index + 1));
                return decimal.Parse(data, CultureInfo.InvariantCulture.NumberFormat);
            }
            catch (InvalidCastException)
            {
                return 0;
            }
        }

        /// <summary>
        /// "0", null and "" give false; bool.Parse accepts "true" or "false" in any case with
        /// surrounding whitespace; anything else, including "1", is caught and gives false.
        /// </summary>
        public static bool ToBool(string data)
        {
            try
            {
                if (data == "0" || data == null || data == "") return false;
                return bool.Parse(data);
            }
            catch
            {
                return false;
            }
        }

        public static DateTime ToDate(string data)
        {
            return ToDate(data, DateTime.MinValue);
        }

        /// <summary>
        /// Parses with SqlLiterals.SqlDateMin as the failure value, then replaces a result equal to
        /// default(DateTime) with the fixed database default below, and raises any other result
        /// earlier than SqlDateMin to SqlDateMin.
        /// </summary>
        public static DateTime ToDateForSql(string data)
        {
            var result = ToDate(data, SqlLiterals.SqlDateMin);
            if (result == default(DateTime))
            {
                // data di default per il database
                result = new DateTime(2001, 01, 01);
            }
            else if (result < SqlLiterals.SqlDateMin)
            {
                // se non valida il database la passa alla data min per sqlserver
                result = SqlLiterals.SqlDateMin;
            }
            return result;
        }

        /// <summary>
        /// Rewrites two compact all-digit forms into slash-separated text, then calls
        /// DateTime.Parse in the current culture; other lengths are passed to it unchanged. Any
        /// failure, such as null, non-digits or an impossible day, returns minData.
        /// </summary>
        public static DateTime ToDate(string data, DateTime minData)
        {
            try
            {
                // ">=8 && <= 10" data formattata secondo la cultura corrente prima data poi mese poi year (formato italiano)
                // un formato fisso del genere è giusto fare il parse della data e passarla alla convert per ottenere la date nel
                // formato universale (<anno><mese><giorno> per i dbms)
                if (data.Length == 8)
                {
                    // Compares the first four digits with the last four: in yyyyMMdd the year
                    // normally exceeds MMdd, which is at most 1231, giving yyyy/MM/dd; otherwise
                    // the text is taken as ddMMyyyy and becomes dd/MM/yyyy, whose day/month order
                    // is then read by the current culture.
                    short a = short.Parse(data.Substring(0, 4));
                    short b = short.Parse(data.Substring(4, 4));
                    if (a > b)
                    {
                        // se l'anno precede il mese sicuramente ci troviamo in situazioni con: anno mese giorno (che viene tradotto in server.date universale).
                        data = data.Substring(0, 4) + "/" + data.Substring(4, 2) + "/" + data.Substring(6, 2);
                    }
                    else
                    {
                        // altrimenti viene assunto di dover ricorrere alla specifica sistema ovvero giorno mese anno
                        // (se fossimo in america il formato avrebbe dovuto essere: mese giorno anno)
                        data = data.Substring(0, 2) + "/" + data.Substring(2, 2) + "/" + data.Substring(4, 4);
                    }
                }
                else if (data.Length == 6)
                {
                    // Six digits are treated as yyMMdd and reordered to dd/MM/yy.
                    data = data.Substring(4, 2) + "/" + data.Substring(2, 2) + "/" + data.Substring(0, 2);
                }

                return DateTime.Parse(data);
            }
            catch
            {
                return minData;
            }
        }

        public static DateTime ToTimeForSql(string data)
        {
            return ToTime(data, SqlLiterals.SqlDateMin);
        }

        /// <summary>
        /// Questo metodo effettua il parsing di una stringa con contenente un Time (hh.mm.ss oppure hhmmss)
        /// </summary>
        public static DateTime ToTime(string data)
        {
            return ToTime(data, DateTime.MinValue);
        }

        /// <summary>
        /// Takes the calendar date from minDate and the time of day from data: length 8 is hh?mm?ss
        /// with any characters at positions 2 and 5 ("08.30.15" gives 8:30:15), 6 is hhmmss, 5 is
        /// hh?mm and 4 is hhmm with seconds 0. Any other length gives midnight of minDate's day.
        /// Null, non-digits or an out-of-range part such as hour 25 return minDate unchanged, time
        /// included.
        /// </summary>
        public static DateTime ToTime(string data, DateTime minDate)
        {
            try
            {
                short hour = 0;
                short minute = 0;
                short second = 0;
                DateTime result = minDate;

                if (data.Length == 8)
                {
                    hour = short.Parse(data.Substring(0, 2));
                    minute = short.Parse(data.Substring(3, 2));
                    second = short.Parse(data.Substring(6, 2));
                }
                else if (data.Length == 6)
                {
                    hour = short.Parse(data.Substring(0, 2));
                    minute = short.Parse(data.Substring(2, 2));
                    second = short.Parse(data.Substring(4, 2));
                }
                else if (data.Length == 5)
                {
                    hour = short.Parse(data.Substring(0, 2));
                    minute = short.Parse(data.Substring(3, 2));
                    // Assumo che 0
                }
                else if (data.Length == 4)
                {
                    hour = short.Parse(data.Substring(0, 2));
                    minute = short.Parse(data.Substring(2, 2));
                    // Assumo che 0
                }

                result = new DateTime(minDate.Year, minDate.Month, minDate.Day, hour, minute, second);

                return result;
            }
            catch
            {
                return minDate;
            }
        }

        /// <summary>
        /// Reads the fractional part as hundredths of an hour, truncated to whole minutes: 1.5
        /// gives "50", 50*60/100 = 30, so 1 h 30 min; 2.33 gives 33*60/100 = 19 min. The split uses
        /// the current decimal separator, matching value.ToString(); with no fraction the result is
        /// whole hours.
        /// </summary>
        public static TimeSpan ToTimeSpanCent(float value, TimeSpan defaultValue)
        {
            try
            {
                string[] tokenized = value.ToString().Split(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0]);

                int minuteAsCent = 0;
                if (tokenized.Length == 2)
                    minuteAsCent = (int.Parse(tokenized[1].PadRight(2, '0').Substring(0, 2)) * 60) / 100;

                return new TimeSpan(int.Parse(tokenized[0]), minuteAsCent, 0);
            }
            catch (InvalidCastException)
            {
                // se non valido genero un'eccezione da propagare all'utente (il cast non va fatto perchè il formato non è esatto <valore><punto><ore>)
                throw;
            }
            catch (Exception)
            {
                // Se non riesco a fare il cast passo il default
                return defaultValue;
            }
        }



        #endregion

        #region Conversioni in stringhe SQL

        /// <summary>
        /// Uses "''" (an empty SQL string literal) for null and date-only DateTimes. This binds by
        /// static type, so a variable typed string picks ToSql(string) instead, where null gives
        /// SqlLiterals.SQL_NULL rather than "''".
        /// </summary>
        public static string ToSql(this object data)
        {
            return ToSql(data, "''", true);
        }

        public static string ToSql(object data, string nullValue)
        {
            return ToSql(data, nullValue, true);
        }

        /// <summary>
        /// Converte un'oggetto in una stringa Sql.
        /// </summary>
        /// <param name="data">Oggetto da convertire.</param>
        /// <param name="nullValue">Valore da tornare in caso non riesca a convertire.</param>
        /// <returns>L'oggetto convertito in una stringa SQL o <paramref name="nullValue"/> in caso di fallimento.</returns>
        public static string ToSql(object data, string nullValue, bool dateOnly)
        {
            // Dispatches on the runtime type to the typed overloads below. Null, a type with no
            // branch (the InvalidCastException at the end) or any exception from an overload
            // returns nullValue; a DateTime loses its time of day when dateOnly is true.
            if (data == null)
            {
                return nullValue;
            }

            try
            {
                // Boxing a nullable stores the underlying value, so an int? argument arrives here
                // as int and takes the int branch.
                Type t = data.GetType();

                if (t == typeof(string) || t == typeof(char))
                    return ToSql((string)data);

                else if (t == typeof(DateTime))
                {
                    if (dateOnly)
                        return ToSqlDateOnly((DateTime)data);

                    return ToSql((DateTime)data);
                }

                else if (t == typeof(bool))
                    return ToSql((bool)data);

                else if (t == typeof(decimal))
                    return ToSql((decimal)data);

                else if (t == typeof(float))
                    return ToSql((float)data);

                else if (t == typeof(double))
                    return ToSql((double)data);

                else if (t == typeof(int))
                    return ToSql((int)data);

                else if (t == typeof(long))
                    return ToSql((long)data);

                else if (t == typeof(short))
                    return ToSql((short)data);

                else if (t == typeof(byte))
                    return ToSql((byte)data);

                else if (t == typeof(ushort))
                    return ToSql((ushort)data);

                else if (t == typeof(uint))
                    return ToSql((uint)data);

                else if (t == typeof(ulong))
                    return ToSql((ulong)data);

                else if (t == typeof(Guid))
                    return ToSql((Guid)data);

                throw new InvalidCastException(string.Format("ToSql: conversione dal tipo {0} non supportata (valore {1}).", t.Name, data));
            }
            catch
            {
                return nullValue;
            }
        }

        /// <summary>
        /// Wraps the text in SQL_STRING_DELIMITER after replacing each delimiter inside it with
        /// SQL_DOUBLE_STRING_DELIMITER, so an embedded delimiter becomes part of the literal
        /// instead of ending it; null gives SqlLiterals.SQL_NULL unquoted.
        /// </summary>
        public static string ToSql(this string data)
        {
            if (data == null)
                return SqlLiterals.SQL_NULL;

            return SqlLiterals.SQL_STRING_DELIMITER + data.Replace(SqlLiterals.SQL_STRING_DELIMITER, SqlLiterals.SQL_DOUBLE_STRING_DELIMITER) + SqlLiterals.SQL_STRING_DELIMITER;
        }

        /// <summary>
        /// Applies the same delimiter doubling without adding the surrounding delimiters, which the
        /// caller supplies.
        /// </summary>
        public static string ToSql(string data, bool NoLiterals)
        {
            if (data == null)
                return SqlLiterals.SQL_NULL;

            return data.Replace(SqlLiterals.SQL_STRING_DELIMITER, SqlLiterals.SQL_DOUBLE_STRING_DELIMITER);
        }

        /// <summary>
        /// Truncates to midnight via Date and formats with SQL_DATE_FORMAT and invariant info, so
        /// the current culture cannot change separators or names in the output.
        /// </summary>
        public static string ToSqlDateOnly(DateTime data)
        {
            return SqlLiterals.SQL_DATETIME_DELIMITER + data.Date.ToString(SqlLiterals.SQL_DATE_FORMAT, DateTimeFormatInfo.InvariantInfo) + SqlLiterals.SQL_DATETIME_DELIMITER;
        }

        /// <summary>
        /// Keeps the time of day, formatted with SQL_DATETIME_FORMAT under invariant info.
        /// </summary>
        public static string ToSql(DateTime data)
        {
            return SqlLiterals.SQL_DATETIME_DELIMITER + data.ToString(SqlLiterals.SQL_DATETIME_FORMAT, DateTimeFormatInfo.InvariantInfo) + SqlLiterals.SQL_DATETIME_DELIMITER;
        }

        /// <summary>
        /// Also receives short values from ToSql(object): there is no Int16 overload, so a short
        /// widens implicitly to this Int32 one.
        /// </summary>
        public static string ToSql(this Int32 data)
        {
            return data.ToString();
        }

        public static string ToSql(Int64 data)
        {
            return data.ToString();
        }

        /// <summary>
        /// Invariant formatting keeps "." as the decimal point whatever the current culture, e.g.
        /// 1234.5m gives "1234.5" even under Italian culture; the float and double overloads follow
        /// the same rule.
        /// </summary>
        public static string ToSql(decimal data)
        {
            return data.ToString(NumberFormatInfo.InvariantInfo);
        }

        public static string ToSql(float data)
        {
            return data.ToString(NumberFormatInfo.InvariantInfo);
        }

        public static string ToSql(double data)
        {
            return data.ToString(NumberFormatInfo.InvariantInfo);
        }

        public static string ToSql(byte data)
        {
            return data.ToString();
        }

        public static string ToSql(ushort data)
        {
            return data.ToString();
        }

        public static string ToSql(uint data)
        {
            return data.ToString();
        }

        public static string ToSql(ulong data)
        {
            return data.ToString();
        }

        /// <summary>
        /// Booleans become the SqlLiterals true and false constants, not the words True or False.
        /// </summary>
        public static string ToSql(bool data)
        {
            return data ? SqlLiterals.SQL_BOOL_TRUE : SqlLiterals.SQL_BOOL_FALSE;
        }

        /// <summary>
        /// The Guid's default text form is quoted and escaped through ToSql(string).
        /// </summary>
        public static string ToSql(Guid data)
        {
            return ToSql(data.ToString());
        }

        #endregion

        #region Controlli

        /// <summary>
        /// Parses with the current culture; null and malformed text are both caught and give false.
        /// The Is* checks below follow the same pattern for their own types.
        /// </summary>
        public static bool IsDate(string data)
        {
            try
            {
                DateTime date;
                date = DateTime.Parse(data);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool IsInt(string data)
        {
            try
            {
                int number = int.Parse(data);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool IsLong(string data)
        {
            try
            {
                long number;
                number = long.Parse(data);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool IsDouble(string data)
        {
            try
            {
                double number;
                number = double.Parse(data);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool IsFloat(string data)
        {
            try
            {
                float number;
                number = float.Parse(data);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static string CurrentNumberDecimalSeparator
        {
            get { return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator; }
        }

        public static string InvariantNumberDecimalSeparator
        {
            get { return CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator; }
        }
        #endregion

        #region Conversioni codifica dati da database
        /// <summary>
        /// Decodes hex pairs as DecodeData does, but null or empty input returns null. An odd
        /// length throws ArgumentException and a non-hex pair throws FormatException from
        /// Convert.ToByte.
        /// </summary>
        public static byte[] DecodeStringToByteArray(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }

            if (data.Length % 2 != 0)
            {
                throw new ArgumentException("Lunghezza stringa non valida: " + data.Length);
            }
            byte[] result = new byte[data.Length / 2];
            int count = 0;

            for (int j = 0; j < data.Length; j++)
            {
                // Only even j start a pair, and count tracks the output index j/2.
                if (j % 2 == 0)
                {
                    result[count++] = System.Convert.ToByte(data.Substring(j, 2), 16);
                }
            }
            return result;
        }

        /// <summary>
        /// The inverse of EncodeData. For example "0AFF" gives {0x0A, 0xFF}. Null or empty throws,
        /// unlike DecodeStringToByteArray. A non-hex pair throws FormatException.
        /// </summary>
        public static byte[] DecodeData(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                throw new ArgumentNullException("data");
            }
            if (data.Length % 2 != 0)
            {
                throw new ArgumentException("Lunghezza data non valida: " + data.Length);
            }
            byte[] result = new byte[data.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = System.Convert.ToByte(data.Substring(i * 2, 2), 16);
            }
            return result;
        }

        /// <summary>
        /// Inverse of DecodeData, two uppercase hex digits per byte; an empty array gives "", which
        /// DecodeData would reject.
        /// </summary>
        public static string EncodeData(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            StringBuilder sb = new StringBuilder(data.Length * 2);
            for (int i = 0; i < data.Length; i++)
            {
                sb.AppendFormat("{0:X2}", data[i]);
            }
            return sb.ToString();
        }
        #endregion

        #region Conversioni da dati presenti su DB

        /// <summary>
        /// A direct unbox needs the exact stored type: a boxed int read as FromDb&lt;long&gt;
        /// throws InvalidCastException. Null and DBNull give default(T).
        /// </summary>
        public static T FromDb<T>(object dbvalue)
        {
            if (dbvalue == null || dbvalue == DBNull.Value)
                return default(T);

            return (T)dbvalue;
        }

        #region Conversioni da DataReader

        // As with the DataRow overloads below, a database null gives the type's empty value;
        // a missing column throws.
        static object Value(IDataReader dr, string colname)
        {
            object value = dr[colname];
            return value == DBNull.Value ? null : value;
        }

        /// <summary>
        /// The IDataReader readers catch nothing: a Convert failure such as FormatException or
        /// InvalidCastException reaches the caller, unlike the DataRow readers below.
        /// </summary>
        public static int ToInt(this IDataReader dr, string colname)
        {
            object value = Value(dr, colname);
            return value == null ? 0 : System.Convert.ToInt32(value);
        }

        public static short ToShort(this IDataReader dr, string colname)
        {
            object value = Value(dr, colname);
            return value == null ? (short)0 : System.Convert.ToInt16(value);
        }

        public static byte ToByte(this IDataReader dr, string colname)
        {
            object value = Value(dr, colname);
            return value == null ? (byte)0 : System.Convert.ToByte(value);
        }

        public static decimal ToDecimal(this IDataReader dr, string colname)
        {
            object value = Value(dr, colname);
            return value == null ? 0 : System.Convert.ToDecimal(value);
        }

        public static double ToDouble(this IDataReader dr, string colname)
        {
            object value = Value(dr, colname);
            return value == null ? 0.0 : System.Convert.ToDouble(value);
        }

        public static bool ToBool(this IDataReader dr, string colname)
        {
            object value = Value(dr, colname);
            return value == null ? false : System.Convert.ToBoolean(value);
        }

        public static DateTime ToDate(this IDataReader dr, string colname)
        {
            object value = Value(dr, colname);
            return value == null ? DateTime.MinValue : System.Convert.ToDateTime(value);
        }

        /// <summary>
        /// Null yields String.Empty; other values use Convert.ToString with the current culture.
        /// </summary>
        public static string ToString(this IDataReader dr, string colname)
        {
            object value = Value(dr, colname);
            return value == null ? String.Empty : System.Convert.ToString(value);
        }

        #endregion

        /// <summary>
        /// The DataRow readers check IsNull first, then convert. Only InvalidCastException and
        /// NullReferenceException (for example a null row) give 0; a FormatException from text such
        /// as "abc", or an OverflowException, reaches the caller.
        /// </summary>
        public static int ToInt(DataRow dr, string colname)
        {
            try
            {
                return dr.IsNull(colname) ? 0 : System.Convert.ToInt32(dr[colname]);
            }
            catch (InvalidCastException) { return 0; }
            catch (NullReferenceException) { return 0; }
        }

        /// <summary>
        /// Reads the requested row version, e.g. DataRowVersion.Original for the value before
        /// edits; IsNull and the indexer use the same version.
        /// </summary>
        public static int ToInt(DataRow dr, DataColumn column, DataRowVersion version)
        {
            try
            {
                return dr.IsNull(column, version) ? 0 : System.Convert.ToInt32(dr[column.ColumnName, version]);
            }
            catch (InvalidCastException) { return 0; }
            catch (NullReferenceException) { return 0; }
        }

        public static long ToLong(DataRow dr, string colname)
        {
            try
            {
                return dr.IsNull(colname) ? 0 : System.Convert.ToInt64(dr[colname]);
            }
            catch (InvalidCastException) { return 0; }
            catch (NullReferenceException) { return 0; }
        }

        public static byte ToByte(DataRow dr, string colname)
        {
            try
            {
                return dr.IsNull(colname) ? (byte)0 : System.Convert.ToByte(dr[colname]);
            }
            catch (InvalidCastException) { return 0; }
            catch (NullReferenceException) { return 0; }
        }

        /// <summary>
        /// Uses a direct unbox, not Convert, so only a stored Guid is returned; a string or byte[]
        /// value raises InvalidCastException and gives Guid.Empty.
        /// </summary>
        public static Guid ToGuid(DataRow dr, string colname)
        {
            try
            {
                return dr.IsNull(colname) ? Guid.Empty : (Guid)dr[colname];
            }
            catch (InvalidCastException) { return Guid.Empty; }
            catch (NullReferenceException) { return Guid.Empty; }
        }

        public static short ToShort(DataRow dr, string colname)
        {
            try
            {
                return dr.IsNull(colname) ? (short)0 : System.Convert.ToInt16(dr[colname]);
            }
            catch (InvalidCastException) { return 0; }
            catch (NullReferenceException) { return 0; }
        }
        public static short ToShort(DataRow dr, DataColumn column, DataRowVersion version)
        {
            try
            {
                return dr.IsNull(column, version) ? (short)0 : System.Convert.ToInt16(dr[column.ColumnName, version]);
            }
            catch (InvalidCastException) { return 0; }
            catch (NullReferenceException) { return 0; }
        }
        public static double ToDouble(DataRow dr, string colname)
        {
            try
            {
                return dr.IsNull(colname) ? 0.0 : System.Convert.ToDouble(dr[colname]);
            }
            catch (InvalidCastException) { return 0; }
            catch (NullReferenceException) { return 0; }
        }

        public static float ToFloat(DataRow dr, string colname)
        {
            try
            {
                return dr.IsNull(colname) ? 0.0f : System.Convert.ToSingle(dr[colname]);
            }
            catch (InvalidCastException) { return 0; }
            catch (NullReferenceException) { return 0; }
        }

        public static decimal ToDecimal(DataRow dr, string colname)
        {
            try
            {
                return dr.IsNull(colname) ? 0 : System.Convert.ToDecimal(dr[colname]);
            }
            catch (InvalidCastException) { return 0; }
            catch (NullReferenceException) { return 0; }
        }

        public static decimal ToDecimal(DataRow dr, DataColumn column, DataRowVersion version)
        {
            try
            {
                return dr.IsNull(column, version) ? 0 : System.Convert.ToDecimal(dr[column.ColumnName, version]);
            }
            catch (InvalidCastException) { return 0; }
            catch (NullReferenceException) { return 0; }
        }

        public static bool ToBool(DataRow dr, string colname)
        {
            try
            {
                return dr.IsNull(colname) ? false : System.Convert.ToBoolean(dr[colname]);
            }
            catch (InvalidCastException) { return false; }
            catch (NullReferenceException) { return false; }
        }
        public static DateTime ToDate(DataRow dr, string colname)
        {
            return ToDate(dr, colname, DateTime.MinValue);
        }

        /// <summary>
        /// dataMin is returned both for a database null and for an invalid cast.
        /// </summary>
        public static DateTime ToDate(DataRow dr, string colname, DateTime dataMin)
        {
            try
            {
                return dr.IsNull(colname) ? dataMin : System.Convert.ToDateTime(dr[colname]);
            }
            catch (InvalidCastException) { return dataMin; }
            catch (NullReferenceException) { return dataMin; }
        }

        /// <summary>
        /// SqlDateMin replaces only a null or an invalid cast; a stored date earlier than
        /// SqlDateMin is returned as is, unlike ToDateForSql(string).
        /// </summary>
        public static DateTime ToDateForSql(DataRow dr, string colname)
        {
            return ToDate(dr, colname, SqlLiterals.SqlDateMin);
        }

        public static string ToString(this DataRow dr, string colname)
        {
            try
            {
                return dr.IsNull(colname) ? String.Empty : System.Convert.ToString(dr[colname]);
            }
            catch (InvalidCastException) { return String.Empty; }
            catch (NullReferenceException) { return String.Empty; }
        }
        public static string ToString(DataRow dr, DataColumn column, DataRowVersion version)
        {
            try
            {
                return dr.IsNull(column, version) ? String.Empty : System.Convert.ToString(dr[column.ColumnName, version]);
            }
            catch (InvalidCastException) { return String.Empty; }
            catch (NullReferenceException) { return String.Empty; }
        }

        /// <summary>
        /// Null gives an empty Nullable; otherwise the value is unboxed directly, so it must be
        /// stored as exactly T. On InvalidCastException a non-null empty value from
        /// GetDefaultEmptyValue is returned, e.g. a long column read as int gives 0, not null; a T
        /// that GetDefaultEmptyValue lacks, such as char, then throws ArgumentException.
        /// </summary>
        public static Nullable<T> ToNullable<T>(DataRow dr, string colname) where T : struct
        {
            Nullable<T> retVal = default(Nullable<T>);
            try
            {
                if (dr.IsNull(colname))
                {
                    retVal = default(Nullable<T>);
                }
                else
                {
                    return new Nullable<T>((T)dr[colname]);
                }
            }
            catch (InvalidCastException)
            {
                // Eccezione causata da cast invalido restituisco anche un valore di default
                return new Nullable<T>((T)GetDefaultEmptyValue(typeof(T)));
            }
            catch
            {
                throw;
            }

            return retVal;
        }

        public static TimeSpan ToTimeSpan(DataRow dr, string colname)
        {
            return ToTimeSpan(dr, colname, TimeSpan.Zero);
        }

        /// <summary>
        /// Effettua il parsing di una stringa nel riporta il time span corrente.
        /// </summary>
        /// <exception cref="System.InvalidCastException">Restituisce un'eccezione nel caso in cui la stringa non sia compatibile con il formato <literal>NN:NN</literal>.</exception>
        public static TimeSpan ToTimeSpan(DataRow dr, string colname, TimeSpan defaultValue)
        {
            // formato: NN:NN
            try
            {
                // Builds hours and minutes from the column text. Separators are tried in the order
                // '.', ',', ':' and the first one present splits the text: "8.30" and "8:30" both
                // give 8 h 30 min, and minutes over 59 carry into hours, so "1:90" is 2 h 30 min.
                // Text with no separator counts as whole hours only if it is an integer below 24,
                // so "0830" parses as 830 and throws InvalidCastException.
                if (dr.IsNull(colname))
                {
                    return defaultValue;
                }
                string s = dr[colname].ToString();
                // la tokenizzazione supporta questi formati:
                // 1) NN.NN
                // 2) NN,NN
                // 3) NN:NN
                // 4) NN
                // 5) NNNN

                // tokenizza la stringa in min e secs
                char[] checkSeparators = new char[] { '.', ',', ':' };
                string[] tokenized = null;

                for (int j = 0; j < checkSeparators.Length; j++)
                {
                    if (s.IndexOf(checkSeparators[j]) != -1)
                    {
                        tokenized = s.Split(checkSeparators[j]); // taglia a metà la stringa
                        break;
                    }
                }

                // separatore topografico non specificato -> dobbiamo verificare che non sia un numero compreso tra 0 e 23
                int t;
                if (tokenized == null)
                {
                    t = 0;
                    if (TryParseInt(s, out t) && t < 24)
                    {
                        // trattiamo la stringa come se fosse hh con mm = 0
                        tokenized = new string[] { s, "0" };
                    }
                }

                // Se ancora non sono riuscito a convertire instoriamo un eccezione specifica.
                if (tokenized == null || tokenized.Length != 2)
                {
                    // This InvalidCastException is the one failure that propagates, since the
                    // catch below rethrows it; it also covers text with more than one separator,
                    // such as "1.2.3".
                    throw new InvalidCastException(string.Format("Conversione timestamp non supportata per la colonna {0}: {1}", colname, s));
                }

                // A non-numeric token such as "a" in "a:30" throws FormatException, which the
                // general catch turns into defaultValue.
                return new TimeSpan(int.Parse(tokenized[0]), int.Parse(tokenized[1]), 0);
            }
            catch (InvalidCastException)
            {
                // se non valido genero un'eccezione da propagare all'utente (il cast non va fatto perchè il formato non è esatto <valore><punto><ore>)
                throw;
            }
            catch (Exception)
            {
                // Se non riesco a fare il cast passo il default
                return defaultValue;
            }
        }

        public static TimeSpan ToTimeSpanCent(DataRow dr, string colname)
        {
            return ToTimeSpanCent(dr, colname, TimeSpan.Zero);
        }

        public static TimeSpan ToTimeSpanCent(DataRow dr, string colname, TimeSpan defaultValue)
        {
            // formato: NN:NN
            try
            {
                // Tokenises and fails exactly as ToTimeSpan does, but the part after the separator
                // is read as hundredths of an hour: "7.50" becomes 7.5, i.e. 7 h 30 min, while
                // "7:30" becomes 7.3, i.e. 7 h 18 min. A bare "8" becomes 8.0, i.e. 8 h.
                if (dr.IsNull(colname))
                {
                    return defaultValue;
                }

                string s = dr[colname].ToString();

                // la tokenizzazione supporta questi formati:
                // 1) NN.NN
                // 2) NN,NN
                // 3) NN:NN
                // 4) NN
                // 5) NNNN

                // tokenizza la stringa in min e secs
                char[] checkSeparators = new char[] { '.', ',', ':' };
                string[] tokenized = null;

                for (int j = 0; j < checkSeparators.Length; j++)
                {
                    if (s.IndexOf(checkSeparators[j]) != -1)
                    {
                        tokenized = s.Split(checkSeparators[j]); // taglia a metà la stringa
                        break;
                    }
                }

                // separatore topografico non specificato -> dobbiamo verificare che non sia un numero compreso tra 0 e 23
                int t;
                if (tokenized == null)
                {
                    t = 0;
                    if (TryParseInt(s, out t) && t < 24)
                    {
                        // trattiamo la stringa come se fosse hh con mm = 0
                        tokenized = new string[] { s, "0" };
                    }
                }

                // Se ancora non sono riuscito a convertire instoriamo un eccezione specifica.
                if (tokenized == null || tokenized.Length != 2)
                {
                    throw new InvalidCastException(string.Format("Conversione timestamp non supportata per la colonna {0}: {1}", colname, s));
                }

                // Rebuilds the number with the current decimal separator so that float.Parse,
                // which also uses the current culture, reads it back; the float overload then
                // splits it again into hours and hundredths.
                return ToTimeSpanCent(float.Parse(tokenized[0] + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + tokenized[1]), defaultValue);
            }
            catch (InvalidCastException)
            {
                // se non valido genero un'eccezione da propagare all'utente (il cast non va fatto perchè il formato non è esatto <valore><punto><ore>)
                throw;
            }
            catch (Exception)
            {
                // Se non riesco a fare il cast passo il default
                return defaultValue;
            }
        }

        /// <summary>
        /// Turns a file-style name into spaced words: "tbl_OrderLine.cs" drops the extension, then
        /// the "tbl_" prefix, then gains a space before "Line", giving "Order Line". The prefix is
        /// dropped only when the first underscore sits at index 0 to 5, and any later underscore
        /// becomes a space. Null or empty gives "".
        /// </summary>
        public static string BeautifyString(string value)
        {
            if (String.IsNullOrEmpty(value))
                return "";

            String strName = Path.GetFileNameWithoutExtension(value);
            int prefixLen = strName.IndexOf('_');
            if (prefixLen >= 0 && prefixLen <= 5)
                strName = strName.Substring(prefixLen + 1);
            strName = strName.Replace("_", " ");
            bool prevCharNotUpper = false;
            // prevCharNotUpper starts false, so the first character never gets a leading space,
            // and a run of capitals such as "XMLFile" stays together.
            StringBuilder sb = new StringBuilder(strName.Length);
            foreach (Char ch in strName)
            {
                bool isUpper = char.IsUpper(ch);
                if (isUpper)
                {
                    if (prevCharNotUpper)
                        sb.Append(' ');
                }
                sb.Append(ch);
                prevCharNotUpper = !isUpper;
            }
            strName = sb.ToString();
            return strName;
        }

        public static string FormatEnum(Type enumType, object value)
        {
            return FormatEnum(enumType, value, "G");
        }

        /// <summary>
        /// Returns the value's underlying number as decimal digits via UInt64, e.g. a member whose
        /// value is 3 gives "3".
        /// </summary>
        public static string FormatEnum(Type enumType, object value, string format)
        {
            // Nel caso di target Compact Framework non è prevista un'implementazione del Get. Implemento in maniera alternativa.
            return Convert.ToUInt64(value).ToString();
        }

        /// <summary>
        /// Exception-based TryParse in the current culture: null, non-numeric or out-of-range text
        /// returns false and sets result to 0.
        /// </summary>
        public static bool TryParseInt(string s, out int result)
        {
            try
            {
                result = int.Parse(s);
                return true;
            }
            catch (Exception)
            {
                result = 0;
                return false;
            }
        }

        /// <summary>
        /// Effettua un tentativo per la conversione di una stringa in un oggetto DateTime
        /// </summary>
        /// <param name="s"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool TryParseDateTime(string s, out DateTime result)
        {
            // Parses in the current culture; any failure, null included, returns false with result
            // set to default(DateTime).
            try
            {
                result = DateTime.Parse(s);
                return true;
            }
            catch
            {
                result = default(DateTime);
                return false;
            }
        }
        #endregion
    }
}
