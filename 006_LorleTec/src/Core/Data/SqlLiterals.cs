/*
 * Shared static SQL text pieces (null keyword, field brackets, 1/0 booleans, LIKE wildcards, quote
 * delimiters, date formats) and a date range; IsValidDate tests a date against that range.
 */
using System;
using System.Data.Common;

namespace LorleTec.Core.Data
{
	internal class SqlLiterals
	{
		public static string SQL_NULL = "null";

		public static string SQL_FLD_DELIM_BEG = "[";

		public static string SQL_FLD_DELIM_END = "]";

		public static string SQL_BOOL_TRUE = "1";

		public static string SQL_BOOL_FALSE = "0";

		public static string SQL_WILDCARD_LIKE = "%";

		public static string SQL_WILDCARD_CHAR_LIKE = "_";

		public static string SQL_STRING_DELIMITER = "'";

		public static string SQL_DATETIME_DELIMITER = "'";

		/// <summary>
		/// Built from the single delimiter, so it is always that delimiter written twice.
		/// </summary>
		public static string SQL_DOUBLE_STRING_DELIMITER = SQL_STRING_DELIMITER + SQL_STRING_DELIMITER;

		public static DateTime SqlDateMin = new DateTime(1900, 1, 1, 0, 0, 0);

		public static DateTime SqlDateMax = new DateTime(2200, 12, 31, 23, 59, 0);

		/// <summary>
		/// The time part is literal zeros, so any DateTime formats as midnight.
		/// </summary>
		public static string SQL_DATE_FORMAT = "yyyy-MM-dd 00:00:00";

		public static string SQL_DATETIME_FORMAT = "yyyy-MM-dd HH:mm:ss";

		public static bool IsValidDate(DateTime date)
		{
			// Both bounds are exclusive, so SqlDateMin itself returns false.
			if (SqlDateMin < date && date < SqlDateMax)
				return true;
			else
				return false;
		}
	}
}
