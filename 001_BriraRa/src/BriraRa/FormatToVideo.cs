using LorleTec.Core;

namespace BriraRa
{
    /// <summary>
    /// Classe di utilit per la formattazione delle quantit a video e stampa
    /// </summary>
    internal class FormatToVideo
    {
        /// <summary>
        /// Formato percentuali
        /// </summary>
        public static string FORMAT_PERC = "#0.00;-#0.00";

        /// <summary>
        /// Formato importi
        /// </summary>
        public static string FORMAT_IMPORTO = "###,###,##0.00;-###,###,##0.00";

        /// <summary>
        /// Formato quantit
        /// </summary>
        public static string FORMAT_QTA = "###,###,##0.00##;-###,###,##0.00##";

        /// <summary>
        /// Formato prezzo
        /// </summary>
        public static string FORMAT_PREZZO = "###,###,##0.00##;-###,###,##0.00##";

        /// <summary>
        /// Formato magazzino
        /// </summary>
        public static string FORMAT_MAG = "##0";

        /// <summary>
        /// Formato dati/ora
        /// </summary>
        public static string FORMAT_DATETIME = "dd/MM/yyyy HH:mm:ss";

        /// <summary>
        /// Formato data
        /// </summary>
        public static string FORMAT_DATE = "dd/MM/yyyy";
    }
}
