/*
 * Holds the text pieces and limits used when SQL is written as strings: the null keyword, bracket
 * field delimiters, 1 and 0 for booleans, LIKE wildcards, quote delimiters, the accepted date
 * range and the date formats.
 */
using System;

namespace LorleTec.Core.Data
{
    internal class SqlLiterals
    {
        public static String SQL_NULL = "null";
        public static String SQL_FLD_DELIM_BEG = "[";
        public static String SQL_FLD_DELIM_END = "]";
        public static String SQL_BOOL_TRUE = "1";
        public static String SQL_BOOL_FALSE = "0";
        public static String SQL_WILDCARD_LIKE = "%";
        public static String SQL_WILDCARD_CHAR_LIKE = "_";
        public static String SQL_STRING_DELIMITER = @"'";
        public static String SQL_DATETIME_DELIMITER = @"'";
        /// <summary>
        /// Two quotes in a row, which is how standard SQL writes a single quote inside a string
        /// literal.
        /// </summary>
        public static String SQL_DOUBLE_STRING_DELIMITER = SQL_STRING_DELIMITER + SQL_STRING_DELIMITER;

        public static DateTime SqlDateMin = new DateTime(1900, 1, 1, 0, 0, 0);
        public static DateTime SqlDateMax = new DateTime(2200, 12, 31, 23, 59, 0);

        public static String SQL_DATE_FORMAT = "yyyy-MM-dd 00:00:00";
        public static String SQL_DATETIME_FORMAT = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Both bounds are exclusive: 1900-01-01 00:00 and 2200-12-31 23:59 each return false.
        /// </summary>
        public static bool IsValidDate(DateTime date)
        {
            return (date > SqlDateMin && date < SqlDateMax);
        }
    }
}
