/*
 * Numeric format strings, each with its own negative section, plus day-first date and date-time
 * patterns.
 */
namespace BriraRa
{
    class FormatToVideo
    {
        public static string FORMAT_PERC = "#0.00;-#0.00";
		public static string FORMAT_IMPORTO = "###,###,##0.00;-###,###,##0.00";
		/// <summary>
		/// Two decimals always shown, two more only when nonzero: invariant culture formats 1234.5
		/// as 1,234.50.
		/// </summary>
		public static string FORMAT_QTA = "###,###,##0.00##;-###,###,##0.00##";
		public static string FORMAT_PREZZO = "###,###,##0.00##;-###,###,##0.00##";
		public static string FORMAT_MAG = "##0";
        public static string FORMAT_DATETIME = "dd/MM/yyyy HH:mm:ss";
        public static string FORMAT_DATE = "dd/MM/yyyy";
    }
}
