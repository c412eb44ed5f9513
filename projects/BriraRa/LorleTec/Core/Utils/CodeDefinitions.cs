/*
 * Turns a scanned barcode string into item data (article code, lot, serial, quantity, unit, dates,
 * document reference) and stores it in the public fields of this instance. ParseBarcode strips
 * control characters and passes the text to ParseBarcodeUnescaped. That method resets the fields
 * with Defaults and first tries the caller's CodeDefinition list, which uses fixed-position or
 * separator layouts. If no definition fits, it resets again and parses GS1-128 application
 * identifiers using the GS1_128Segments table. Both paths write into the same fields and private
 * staging strings, so an instance holds only the result of its latest parse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LorleTec.Core.Utils
{
	/// <summary>
    /// Definisce le codifiche di barcodes utilizzabili da LorleTec
    /// Contiene inoltre tutti i metodi di interpretazione di ogni codifica
	/// </summary>
	public class CodeDefinitions
    {
        #region Dati

        /// <summary>
        /// Character code that GetSegmentLength stops at when it measures a variable-length
        /// segment. ParseBarcodeGS1_128 also accepts this value as the first character.
        /// </summary>
        private const int GS1_128_FNC1 = 29;

        /// <summary>
        /// Custom layouts supplied by the caller. ParseBarcodeStrPers scans them in list order and
        /// the first one that passes the filters and IsDefinitionValidFor wins. Defaults does not
        /// touch this list, so it persists across parses.
        /// </summary>
        public List<CodeDefinition> Definitions;

        /// <summary>
        /// La definizione di codifica utilizzata per decodificare il barcode
        /// </summary>
		public CodeDefinition UsedDefinition;

		/// <summary>
        /// Nel caso di codifica GS1-128, il barcode non viene cambiato durante la decodifica
        /// ma per convenienza è riportato in questa stringa
        /// </summary>
		public string Barcode, BarcodeGS128;
        /// <summary>
        /// The result fields from here on are reset by Defaults before each parse. They are filled
        /// either position by position by ParseString, token by token in the separator branch, or
        /// segment by segment by the GS1-128 parser.
        /// </summary>
        public string CodArt;
        public string Matricola;
        public string Lotto;
        public string UM;
        public decimal Qta;
        public int Colli;
        /// <summary>
        /// DateTime.MinValue in any of these dates means the barcode carried no valid value for it.
        /// Defaults sets it, and ParseBarcodeGS1_128Date writes it back on failure.
        /// </summary>
        public DateTime DataProd;
        public DateTime DataScad;
        public DateTime DataCons;
        public DateTime DataConfez;
        public DateTime DataVendCons;
        /// <summary>
        /// Document reference fields. The custom path fills the numeric ones from the docColAnno,
        /// docColNr and docColRiga staging strings only at the end of ParseBarcodeStrPers. The
        /// GS1-128 path never sets them.
        /// </summary>
        public string DocColTipo;
        public short DocColAnno;
        public string DocColSerie;
        public int DocColNr;
        public int DocColRiga;
        /// <summary>
        /// Indica che il codice contiene dati nello standard GS1-128
        /// </summary>
		public bool IsGS128;
        /// <summary>
        /// Raw text collected from positions marked 'K' in a fixed-length structure. Nothing shown
        /// here checks or converts it.
        /// </summary>
        public string Checksum;

        /// <summary>
        /// qType == 'Q'
        /// </summary>
        private string qtaInt;

        /// <summary>
        /// qType == 'D'
        /// </summary>
        private string qtaDec;
        /// <summary>
        /// Staging strings for the custom path. ParseString or the separator branch append or
        /// assign raw characters here, and ParseBarcodeStrPers converts them into the typed public
        /// fields only after all characters are placed. They must be "" (not null) at the start,
        /// which Defaults guarantees.
        /// </summary>
        private string docColAnno;
        private string docColNr;
        private string docColRiga;
        private string tmpColli;
        private string tmpDataProd;
        private string tmpDataScad;

        #endregion

        #region Costruttori e metodi

        /// <summary>
        /// One row per GS1-128 application identifier. Column 0 is the prefix, in lower case, with
        /// a trailing letter such as 'y' or 'n' standing for any fourth character. Column 1 is a
        /// description, and column 2 holds "F" or "V". Column 3 is the data length after the
        /// prefix, which the parser reads with int.Parse on every row it visits.
        /// </summary>
        private string[,] GS1_128Segments;

        /// <summary>
        /// Fills the identifier table and calls Defaults, so a new instance is ready for
        /// ParseBarcode without another call.
        /// </summary>
        public CodeDefinitions()
        {
            Definitions = new List<CodeDefinition>();

            // The first dimension must equal the number of rows assigned below. A larger size
            // would leave null prefixes that make the parser's prefix Length check throw, and a
            // smaller one would make the assignments throw.
            this.GS1_128Segments = new string[118, 4];

            // IMPORTANTE: Aggiungere sempre in coda; se ordinato non compatibile con vecchie DLL di LorleTec che leggono questo array come costanti
            this.GS1_128Segments[0, 0] = "00"; this.GS1_128Segments[0, 1] = "Serial Shipping Container Code (SSCC)"; this.GS1_128Segments[0, 2] = "F"; this.GS1_128Segments[0, 3] = "18";
            // Rows are tried in index order and the first row whose prefix matches ends the
            // search. A row appended later with a prefix that duplicates an earlier row is
            // therefore never reached.
            this.GS1_128Segments[1, 0] = "01"; this.GS1_128Segments[1, 1] = "Global Trade Item Number (GTIN)"; this.GS1_128Segments[1, 2] = "F"; this.GS1_128Segments[1, 3] = "14";
            this.GS1_128Segments[2, 0] = "02"; this.GS1_128Segments[2, 1] = "GTIN of Contained Trade Items"; this.GS1_128Segments[2, 2] = "F"; this.GS1_128Segments[2, 3] = "14";
            this.GS1_128Segments[3, 0] = "10"; this.GS1_128Segments[3, 1] = "Batch/Lot Number   variable, up to 20"; this.GS1_128Segments[3, 2] = "V"; this.GS1_128Segments[3, 3] = "20";
            this.GS1_128Segments[4, 0] = "11"; this.GS1_128Segments[4, 1] = "Production Date"; this.GS1_128Segments[4, 2] = "F"; this.GS1_128Segments[4, 3] = "6";
            this.GS1_128Segments[5, 0] = "12"; this.GS1_128Segments[5, 1] = "Due Date"; this.GS1_128Segments[5, 2] = "F"; this.GS1_128Segments[5, 3] = "6";
            this.GS1_128Segments[6, 0] = "13"; this.GS1_128Segments[6, 1] = "Packaging Date"; this.GS1_128Segments[6, 2] = "F"; this.GS1_128Segments[6, 3] = "6";
            this.GS1_128Segments[7, 0] = "15"; this.GS1_128Segments[7, 1] = "Sell by Date (Quality Control)"; this.GS1_128Segments[7, 2] = "F"; this.GS1_128Segments[7, 3] = "6";
            this.GS1_128Segments[8, 0] = "17"; this.GS1_128Segments[8, 1] = "Expiration Date"; this.GS1_128Segments[8, 2] = "F"; this.GS1_128Segments[8, 3] = "6";
            this.GS1_128Segments[9, 0] = "20"; this.GS1_128Segments[9, 1] = "Product Variant"; this.GS1_128Segments[9, 2] = "F"; this.GS1_128Segments[9, 3] = "2";
            this.GS1_128Segments[10, 0] = "30"; this.GS1_128Segments[10, 1] = "Count of items variable, up to 8"; this.GS1_128Segments[10, 2] = "V"; this.GS1_128Segments[10, 3] = "8";
            this.GS1_128Segments[11, 0] = "21"; this.GS1_128Segments[11, 1] = "Serial Number  variable, up to 20"; this.GS1_128Segments[11, 2] = "V"; this.GS1_128Segments[11, 3] = "20";
            this.GS1_128Segments[12, 0] = "22"; this.GS1_128Segments[12, 1] = "Secondary Data Fields variable, up to 29"; this.GS1_128Segments[12, 2] = "V"; this.GS1_128Segments[12, 3] = "29";
            this.GS1_128Segments[13, 0] = "37"; this.GS1_128Segments[13, 1] = "Number of Units Contained variable, up to 8"; this.GS1_128Segments[13, 2] = "V"; this.GS1_128Segments[13, 3] = "8";
            this.GS1_128Segments[14, 0] = "240"; this.GS1_128Segments[14, 1] = "Additional Product Identification variable, up to 30"; this.GS1_128Segments[14, 2] = "V"; this.GS1_128Segments[14, 3] = "30";
            this.GS1_128Segments[15, 0] = "241"; this.GS1_128Segments[15, 1] = "Customer Part Number variable, up to 30"; this.GS1_128Segments[15, 2] = "V"; this.GS1_128Segments[15, 3] = "30";
            this.GS1_128Segments[16, 0] = "242"; this.GS1_128Segments[16, 1] = "Made-to-Order Variation Number variable, up to 6"; this.GS1_128Segments[16, 2] = "V"; this.GS1_128Segments[16, 3] = "6";
            this.GS1_128Segments[17, 0] = "250"; this.GS1_128Segments[17, 1] = "Secondary Serial Number variable, up to 30"; this.GS1_128Segments[17, 2] = "V"; this.GS1_128Segments[17, 3] = "30";
            this.GS1_128Segments[18, 0] = "251"; this.GS1_128Segments[18, 1] = "Reference to Source Entity variable, up to 30"; this.GS1_128Segments[18, 2] = "V"; this.GS1_128Segments[18, 3] = "30";
            this.GS1_128Segments[19, 0] = "253"; this.GS1_128Segments[19, 1] = "Global Document Type Identifier variable, 13-17"; this.GS1_128Segments[19, 2] = "V"; this.GS1_128Segments[19, 3] = "17";
            this.GS1_128Segments[20, 0] = "254"; this.GS1_128Segments[20, 1] = "GLN Extension Component variable, up to 20"; this.GS1_128Segments[20, 2] = "V"; this.GS1_128Segments[20, 3] = "10";
            // The 'y' in "310y" is matched by letter test, not by equality, so any fourth
            // character after "310" selects this row. The parser treats that fourth character as
            // the number of decimals in the weight.
            this.GS1_128Segments[21, 0] = "310y"; this.GS1_128Segments[21, 1] = "Product Net Weight in kg"; this.GS1_128Segments[21, 2] = "F"; this.GS1_128Segments[21, 3] = "6";
            this.GS1_128Segments[22, 0] = "311y"; this.GS1_128Segments[22, 1] = "Product Length/1st Dimension, in meters"; this.GS1_128Segments[22, 2] = "F"; this.GS1_128Segments[22, 3] = "6";
            this.GS1_128Segments[23, 0] = "312y"; this.GS1_128Segments[23, 1] = "Product Width/Diameter/2nd Dimension, in meters"; this.GS1_128Segments[23, 2] = "F"; this.GS1_128Segments[23, 3] = "6";
            this.GS1_128Segments[24, 0] = "313y"; this.GS1_128Segments[24, 1] = "Product Depth/Thickness/Height/3rd Dimension, in meters"; this.GS1_128Segments[24, 2] = "F"; this.GS1_128Segments[24, 3] = "6";
            this.GS1_128Segments[25, 0] = "314y"; this.GS1_128Segments[25, 1] = "Product Area, in square meters"; this.GS1_128Segments[25, 2] = "F"; this.GS1_128Segments[25, 3] = "6";
            // The length text has leading spaces, which int.Parse accepts with its default integer
            // style, so this row still yields 6.
            this.GS1_128Segments[26, 0] = "315y"; this.GS1_128Segments[26, 1] = "Product Net Volume, in liters"; this.GS1_128Segments[26, 2] = "F"; this.GS1_128Segments[26, 3] = "   6";
            this.GS1_128Segments[27, 0] = "316y"; this.GS1_128Segments[27, 1] = "Product Net Volume, in cubic meters"; this.GS1_128Segments[27, 2] = "F"; this.GS1_128Segments[27, 3] = "6";
            this.GS1_128Segments[28, 0] = "320y"; this.GS1_128Segments[28, 1] = "Product Net Weight, in pounds"; this.GS1_128Segments[28, 2] = "F"; this.GS1_128Segments[28, 3] = "6";
            this.GS1_128Segments[29, 0] = "321y"; this.GS1_128Segments[29, 1] = "Product Length/1st Dimension, in inches"; this.GS1_128Segments[29, 2] = "F"; this.GS1_128Segments[29, 3] = "6";
            this.GS1_128Segments[30, 0] = "322y"; this.GS1_128Segments[30, 1] = "Product Length/1st Dimension, in feet"; this.GS1_128Segments[30, 2] = "F"; this.GS1_128Segments[30, 3] = "6";
            this.GS1_128Segments[31, 0] = "323y"; this.GS1_128Segments[31, 1] = "Product Length/1st Dimension, in yards"; this.GS1_128Segments[31, 2] = "F"; this.GS1_128Segments[31, 3] = "6";
            this.GS1_128Segments[32, 0] = "324y"; this.GS1_128Segments[32, 1] = "Product Width/Diameter/2nd Dimension, in inches"; this.GS1_128Segments[32, 2] = "F"; this.GS1_128Segments[32, 3] = "6";
            this.GS1_128Segments[33, 0] = "325y"; this.GS1_128Segments[33, 1] = "Product Width/Diameter/2nd Dimension, in feet"; this.GS1_128Segments[33, 2] = "F"; this.GS1_128Segments[33, 3] = "6";
            this.GS1_128Segments[34, 0] = "326y"; this.GS1_128Segments[34, 1] = "Product Width/Diameter/2nd Dimension, in yards"; this.GS1_128Segments[34, 2] = "F"; this.GS1_128Segments[34, 3] = "6";
            this.GS1_128Segments[35, 0] = "327y"; this.GS1_128Segments[35, 1] = "Product Depth/Thickness/Height/3rd Dimension, in inches"; this.GS1_128Segments[35, 2] = "F"; this.GS1_128Segments[35, 3] = "6";
            this.GS1_128Segments[36, 0] = "328y"; this.GS1_128Segments[36, 1] = "Product Depth/Thickness/Height/3rd Dimension, in feet"; this.GS1_128Segments[36, 2] = "F"; this.GS1_128Segments[36, 3] = "6";
            this.GS1_128Segments[37, 0] = "329y"; this.GS1_128Segments[37, 1] = "Product Depth/Thickness/3rd Dimension, in yards"; this.GS1_128Segments[37, 2] = "F"; this.GS1_128Segments[37, 3] = "6";
            this.GS1_128Segments[38, 0] = "330y"; this.GS1_128Segments[38, 1] = "Container Gross Weight (kg)"; this.GS1_128Segments[38, 2] = "F"; this.GS1_128Segments[38, 3] = "6";
            this.GS1_128Segments[39, 0] = "331y"; this.GS1_128Segments[39, 1] = "Container Length/1st Dimension (Meters)"; this.GS1_128Segments[39, 2] = "F"; this.GS1_128Segments[39, 3] = "6";
            this.GS1_128Segments[40, 0] = "332y"; this.GS1_128Segments[40, 1] = "Container Width/Diameter/2nd Dimension (Meters)"; this.GS1_128Segments[40, 2] = "F"; this.GS1_128Segments[40, 3] = "6";
            this.GS1_128Segments[41, 0] = "333y"; this.GS1_128Segments[41, 1] = "Container Depth/Thickness/3rd Dimension (Meters)"; this.GS1_128Segments[41, 2] = "F"; this.GS1_128Segments[41, 3] = "6";
            this.GS1_128Segments[42, 0] = "334y"; this.GS1_128Segments[42, 1] = "Container Area (Square Meters)"; this.GS1_128Segments[42, 2] = "F"; this.GS1_128Segments[42, 3] = "6";
            this.GS1_128Segments[43, 0] = "335y"; this.GS1_128Segments[43, 1] = "Container Gross Volume (Liters)"; this.GS1_128Segments[43, 2] = "F"; this.GS1_128Segments[43, 3] = "6";
            this.GS1_128Segments[44, 0] = "336y"; this.GS1_128Segments[44, 1] = "Container Gross Volume (Cubic Meters)"; this.GS1_128Segments[44, 2] = "F"; this.GS1_128Segments[44, 3] = "6";
            this.GS1_128Segments[45, 0] = "340y"; this.GS1_128Segments[45, 1] = "Container Gross Weight (Pounds)"; this.GS1_128Segments[45, 2] = "F"; this.GS1_128Segments[45, 3] = "6";
            this.GS1_128Segments[46, 0] = "341y"; this.GS1_128Segments[46, 1] = "Container Length/1st Dimension, in inches"; this.GS1_128Segments[46, 2] = "F"; this.GS1_128Segments[46, 3] = "6";
            this.GS1_128Segments[47, 0] = "342y"; this.GS1_128Segments[47, 1] = "Container Length/1st Dimension, in feet"; this.GS1_128Segments[47, 2] = "F"; this.GS1_128Segments[47, 3] = "6";
            this.GS1_128Segments[48, 0] = "343y"; this.GS1_128Segments[48, 1] = "Container Length/1st Dimension in, in yards"; this.GS1_128Segments[48, 2] = "F"; this.GS1_128Segments[48, 3] = "6";
            this.GS1_128Segments[49, 0] = "344y"; this.GS1_128Segments[49, 1] = "Container Width/Diameter/2nd Dimension, in inches"; this.GS1_128Segments[49, 2] = "F"; this.GS1_128Segments[49, 3] = "6";
            this.GS1_128Segments[50, 0] = "345y"; this.GS1_128Segments[50, 1] = "Container Width/Diameter/2nd Dimension, in feet"; this.GS1_128Segments[50, 2] = "F"; this.GS1_128Segments[50, 3] = "6";
            this.GS1_128Segments[51, 0] = "346y"; this.GS1_128Segments[51, 1] = "Container Width/Diameter/2nd Dimension, in yards"; this.GS1_128Segments[51, 2] = "F"; this.GS1_128Segments[51, 3] = "6";
            this.GS1_128Segments[52, 0] = "347y"; this.GS1_128Segments[52, 1] = "Container Depth/Thickness/Height/3rd Dimension, in inches"; this.GS1_128Segments[52, 2] = "F"; this.GS1_128Segments[52, 3] = "6";
            this.GS1_128Segments[53, 0] = "348y"; this.GS1_128Segments[53, 1] = "Container Depth/Thickness/Height/3rd Dimension, in feet"; this.GS1_128Segments[53, 2] = "F"; this.GS1_128Segments[53, 3] = "6";
            this.GS1_128Segments[54, 0] = "349y"; this.GS1_128Segments[54, 1] = "Container Depth/Thickness/Height/3rd Dimension, in yards"; this.GS1_128Segments[54, 2] = "F"; this.GS1_128Segments[54, 3] = "6";
            this.GS1_128Segments[55, 0] = "350y"; this.GS1_128Segments[55, 1] = "Product Area (Square Inches)"; this.GS1_128Segments[55, 2] = "F"; this.GS1_128Segments[55, 3] = "6";
            this.GS1_128Segments[56, 0] = "351y"; this.GS1_128Segments[56, 1] = "Product Area (Square Feet)"; this.GS1_128Segments[56, 2] = "F"; this.GS1_128Segments[56, 3] = "6";
            this.GS1_128Segments[57, 0] = "352y"; this.GS1_128Segments[57, 1] = "Product Area (Square Yards)"; this.GS1_128Segments[57, 2] = "F"; this.GS1_128Segments[57, 3] = "6";
            this.GS1_128Segments[58, 0] = "353y"; this.GS1_128Segments[58, 1] = "Container Area (Square Inches)"; this.GS1_128Segments[58, 2] = "F"; this.GS1_128Segments[58, 3] = "6";
            this.GS1_128Segments[59, 0] = "354y"; this.GS1_128Segments[59, 1] = "Container Area (Square Feet)"; this.GS1_128Segments[59, 2] = "F"; this.GS1_128Segments[59, 3] = "6";
            this.GS1_128Segments[60, 0] = "355y"; this.GS1_128Segments[60, 1] = "Container Area (Square Yards)"; this.GS1_128Segments[60, 2] = "F"; this.GS1_128Segments[60, 3] = "6";
            this.GS1_128Segments[61, 0] = "356y"; this.GS1_128Segments[61, 1] = "Net Weight (Troy Ounces)"; this.GS1_128Segments[61, 2] = "F"; this.GS1_128Segments[61, 3] = "6";
            this.GS1_128Segments[62, 0] = "357y"; this.GS1_128Segments[62, 1] = "Net Weight/Volume (Ounces)"; this.GS1_128Segments[62, 2] = "F"; this.GS1_128Segments[62, 3] = "6";
            this.GS1_128Segments[63, 0] = "360y"; this.GS1_128Segments[63, 1] = "Product Volume (Quarts)"; this.GS1_128Segments[63, 2] = "F"; this.GS1_128Segments[63, 3] = "6";
            this.GS1_128Segments[64, 0] = "361y"; this.GS1_128Segments[64, 1] = "Product Volume (Gallons)"; this.GS1_128Segments[64, 2] = "F"; this.GS1_128Segments[64, 3] = "6";
            this.GS1_128Segments[65, 0] = "362y"; this.GS1_128Segments[65, 1] = "Container Gross Volume (Quarts)"; this.GS1_128Segments[65, 2] = "F"; this.GS1_128Segments[65, 3] = "6";
            this.GS1_128Segments[66, 0] = "363y"; this.GS1_128Segments[66, 1] = "Container Gross Volume (U.S. Gallons)"; this.GS1_128Segments[66, 2] = "F"; this.GS1_128Segments[66, 3] = "6";
            this.GS1_128Segments[67, 0] = "364y"; this.GS1_128Segments[67, 1] = "Product Volume (Cubic Inches)"; this.GS1_128Segments[67, 2] = "F"; this.GS1_128Segments[67, 3] = "6";
            this.GS1_128Segments[68, 0] = "365y"; this.GS1_128Segments[68, 1] = "Product Volume (Cubic Feet)"; this.GS1_128Segments[68, 2] = "F"; this.GS1_128Segments[68, 3] = "6";
            this.GS1_128Segments[69, 0] = "366y"; this.GS1_128Segments[69, 1] = "Product Volume (Cubic Yards)"; this.GS1_128Segments[69, 2] = "F"; this.GS1_128Segments[69, 3] = "6";
            this.GS1_128Segments[70, 0] = "367y"; this.GS1_128Segments[70, 1] = "Container Gross Volume (Cubic Inches)"; this.GS1_128Segments[70, 2] = "F"; this.GS1_128Segments[70, 3] = "6";
            this.GS1_128Segments[71, 0] = "368y"; this.GS1_128Segments[71, 1] = "Container Gross Volume (Cubic Feet)"; this.GS1_128Segments[71, 2] = "F"; this.GS1_128Segments[71, 3] = "6";
            this.GS1_128Segments[72, 0] = "369y"; this.GS1_128Segments[72, 1] = "Container Gross Volume (Cubic Yards)"; this.GS1_128Segments[72, 2] = "F"; this.GS1_128Segments[72, 3] = "6";
            this.GS1_128Segments[73, 0] = "400"; this.GS1_128Segments[73, 1] = "Customer Purchase Order Number    variable, up to 30"; this.GS1_128Segments[73, 2] = "V"; this.GS1_128Segments[73, 3] = "30";
            this.GS1_128Segments[74, 0] = "401"; this.GS1_128Segments[74, 1] = "Consignment Number variable, up to 30"; this.GS1_128Segments[74, 2] = "V"; this.GS1_128Segments[74, 3] = "30";
            this.GS1_128Segments[75, 0] = "402"; this.GS1_128Segments[75, 1] = "Bill of Lading number"; this.GS1_128Segments[75, 2] = "F"; this.GS1_128Segments[75, 3] = "17";
            this.GS1_128Segments[76, 0] = "403"; this.GS1_128Segments[76, 1] = "Routing code  variable, up to 30"; this.GS1_128Segments[76, 2] = "V"; this.GS1_128Segments[76, 3] = "30";
            this.GS1_128Segments[77, 0] = "410"; this.GS1_128Segments[77, 1] = "Ship To/Deliver To Location Code (Global Location Number)"; this.GS1_128Segments[77, 2] = "F"; this.GS1_128Segments[77, 3] = "13";
            this.GS1_128Segments[78, 0] = "411"; this.GS1_128Segments[78, 1] = "Bill To/Invoice Location Code (Global Location Number)"; this.GS1_128Segments[78, 2] = "F"; this.GS1_128Segments[78, 3] = "13";
            this.GS1_128Segments[79, 0] = "412"; this.GS1_128Segments[79, 1] = "Purchase From Location Code (Global Location Number)"; this.GS1_128Segments[79, 2] = "F"; this.GS1_128Segments[79, 3] = "13";
            this.GS1_128Segments[80, 0] = "413"; this.GS1_128Segments[80, 1] = "Ship for, Deliver for, or Forward to Location Code (Global Location Number)"; this.GS1_128Segments[80, 2] = "F"; this.GS1_128Segments[80, 3] = "13";
            this.GS1_128Segments[81, 0] = "414"; this.GS1_128Segments[81, 1] = "Identification of a physical location (Global Location Number)"; this.GS1_128Segments[81, 2] = "F"; this.GS1_128Segments[81, 3] = "13";
            this.GS1_128Segments[82, 0] = "420"; this.GS1_128Segments[82, 1] = "Ship To/Deliver To Postal Code (Single Postal Authority)  variable, up to 20"; this.GS1_128Segments[82, 2] = "V"; this.GS1_128Segments[82, 3] = "20";
            this.GS1_128Segments[83, 0] = "421"; this.GS1_128Segments[83, 1] = "Ship To/Deliver To Postal Code (with ISO country code)    variable, 3-15"; this.GS1_128Segments[83, 2] = "V"; this.GS1_128Segments[83, 3] = "15";
            this.GS1_128Segments[84, 0] = "422"; this.GS1_128Segments[84, 1] = "Country of Origin (ISO country code)"; this.GS1_128Segments[84, 2] = "F"; this.GS1_128Segments[84, 3] = "3";
            this.GS1_128Segments[85, 0] = "423"; this.GS1_128Segments[85, 1] = "Country or countries of initial processing variable, 3-15"; this.GS1_128Segments[85, 2] = "V"; this.GS1_128Segments[85, 3] = "15";
            this.GS1_128Segments[86, 0] = "424"; this.GS1_128Segments[86, 1] = "Country of processing"; this.GS1_128Segments[86, 2] = "F"; this.GS1_128Segments[86, 3] = "3";
            this.GS1_128Segments[87, 0] = "425"; this.GS1_128Segments[87, 1] = "Country of disassembly"; this.GS1_128Segments[87, 2] = "F"; this.GS1_128Segments[87, 3] = "3";
            this.GS1_128Segments[88, 0] = "426"; this.GS1_128Segments[88, 1] = "Country of full process chain"; this.GS1_128Segments[88, 2] = "F"; this.GS1_128Segments[88, 3] = "3";
            this.GS1_128Segments[89, 0] = "7001"; this.GS1_128Segments[89, 1] = "NATO Stock Number (NSN)"; this.GS1_128Segments[89, 2] = "F"; this.GS1_128Segments[89, 3] = "13";
            this.GS1_128Segments[90, 0] = "7002"; this.GS1_128Segments[90, 1] = "UN/ECE Meat Carcasses and cuts classification    variable, up to 30"; this.GS1_128Segments[90, 2] = "F"; this.GS1_128Segments[90, 3] = "30";
            this.GS1_128Segments[91, 0] = "7003"; this.GS1_128Segments[91, 1] = "expiration date and time"; this.GS1_128Segments[91, 2] = "F"; this.GS1_128Segments[91, 3] = "10";
            this.GS1_128Segments[92, 0] = "7004"; this.GS1_128Segments[92, 1] = "Active Potency   variable, up to 4"; this.GS1_128Segments[92, 2] = "V"; this.GS1_128Segments[92, 3] = "4";
            // Like the 'y' rows, the trailing 'n' lets any fourth character after "703" match,
            // through the letter-based branch in ParseBarcodeGS1_128Segment.
            this.GS1_128Segments[93, 0] = "703n"; this.GS1_128Segments[93, 1] = "Processor approval (with ISO country code) -- n indicates sequence number of several processors  variable, 3-30"; this.GS1_128Segments[93, 2] = "V"; this.GS1_128Segments[93, 3] = "30";
            this.GS1_128Segments[94, 0] = "8001"; this.GS1_128Segments[94, 1] = "Roll Products - Width/Length/Core Diameter/Direction/Splices"; this.GS1_128Segments[94, 2] = "F"; this.GS1_128Segments[94, 3] = "14";
            this.GS1_128Segments[95, 0] = "8002"; this.GS1_128Segments[95, 1] = "Mobile phone identifier  variable, up to 20"; this.GS1_128Segments[95, 2] = "V"; this.GS1_128Segments[95, 3] = "20";
            this.GS1_128Segments[96, 0] = "8003"; this.GS1_128Segments[96, 1] = "Global Returnable Asset Identifier   variable, 14-30"; this.GS1_128Segments[96, 2] = "V"; this.GS1_128Segments[96, 3] = "30";
            this.GS1_128Segments[97, 0] = "8004"; this.GS1_128Segments[97, 1] = "Global Individual Asset Identifier   variable, up to 30"; this.GS1_128Segments[97, 2] = "V"; this.GS1_128Segments[97, 3] = "30";
            this.GS1_128Segments[98, 0] = "8005"; this.GS1_128Segments[98, 1] = "Price per Unit of Measure"; this.GS1_128Segments[98, 2] = "F"; this.GS1_128Segments[98, 3] = "6";
            this.GS1_128Segments[99, 0] = "8006"; this.GS1_128Segments[99, 1] = "identification of the components of an item"; this.GS1_128Segments[99, 2] = "F"; this.GS1_128Segments[99, 3] = "18";
            this.GS1_128Segments[100, 0] = "8007"; this.GS1_128Segments[100, 1] = "International Bank Account Number    variable, up to 30"; this.GS1_128Segments[100, 2] = "V"; this.GS1_128Segments[100, 3] = "30";
            this.GS1_128Segments[101, 0] = "8008"; this.GS1_128Segments[101, 1] = "Date/time of production  variable, 8-12"; this.GS1_128Segments[101, 2] = "V"; this.GS1_128Segments[101, 3] = "12";
            this.GS1_128Segments[102, 0] = "8018"; this.GS1_128Segments[102, 1] = "Global Service Relation Number"; this.GS1_128Segments[102, 2] = "F"; this.GS1_128Segments[102, 3] = "18";
            this.GS1_128Segments[103, 0] = "8020"; this.GS1_128Segments[103, 1] = "Payment slip reference number    variable, up to 25"; this.GS1_128Segments[103, 2] = "V"; this.GS1_128Segments[103, 3] = "25";
            this.GS1_128Segments[104, 0] = "8100"; this.GS1_128Segments[104, 1] = "Coupon Extended Code: Number System and Offer"; this.GS1_128Segments[104, 2] = "F"; this.GS1_128Segments[104, 3] = "6";
            this.GS1_128Segments[105, 0] = "8101"; this.GS1_128Segments[105, 1] = "Coupon Extended Code: Number System, Offer, End of Offer"; this.GS1_128Segments[105, 2] = "F"; this.GS1_128Segments[105, 3] = "10";
            this.GS1_128Segments[106, 0] = "8102"; this.GS1_128Segments[106, 1] = "Coupon Extended Code: Number System preceded by 0"; this.GS1_128Segments[106, 2] = "F"; this.GS1_128Segments[106, 3] = "2";
            this.GS1_128Segments[107, 0] = "8110"; this.GS1_128Segments[107, 1] = "Coupon code ID (North America)   variable, up to 30"; this.GS1_128Segments[107, 2] = "V"; this.GS1_128Segments[107, 3] = "30";
            // Two-digit prefixes from here on have no dedicated branch in the parser. Such a
            // segment is accepted only when it is the last one in the string and has exactly its
            // table length after the prefix.
            this.GS1_128Segments[108, 0] = "90"; this.GS1_128Segments[108, 1] = "Mutually Agreed Between Trading Partners   variable, up to 30"; this.GS1_128Segments[108, 2] = "V"; this.GS1_128Segments[108, 3] = "30";
            this.GS1_128Segments[109, 0] = "91"; this.GS1_128Segments[109, 1] = "Internal Company Codes variable, up to 30"; this.GS1_128Segments[109, 2] = "V"; this.GS1_128Segments[109, 3] = "30";
            this.GS1_128Segments[110, 0] = "92"; this.GS1_128Segments[110, 1] = "Internal Company Codes variable, up to 30"; this.GS1_128Segments[110, 2] = "V"; this.GS1_128Segments[110, 3] = "30";
            this.GS1_128Segments[111, 0] = "93"; this.GS1_128Segments[111, 1] = "Internal Company Codes variable, up to 30"; this.GS1_128Segments[111, 2] = "V"; this.GS1_128Segments[111, 3] = "30";
            this.GS1_128Segments[112, 0] = "94"; this.GS1_128Segments[112, 1] = "Internal Company Codes variable, up to 30"; this.GS1_128Segments[112, 2] = "V"; this.GS1_128Segments[112, 3] = "30";
            this.GS1_128Segments[113, 0] = "95"; this.GS1_128Segments[113, 1] = "Internal Company Codes variable, up to 30"; this.GS1_128Segments[113, 2] = "V"; this.GS1_128Segments[113, 3] = "30";
            this.GS1_128Segments[114, 0] = "96"; this.GS1_128Segments[114, 1] = "Internal Company Codes variable, up to 30"; this.GS1_128Segments[114, 2] = "V"; this.GS1_128Segments[114, 3] = "30";
            this.GS1_128Segments[115, 0] = "97"; this.GS1_128Segments[115, 1] = "Internal Company Codes variable, up to 30"; this.GS1_128Segments[115, 2] = "V"; this.GS1_128Segments[115, 3] = "30";
            this.GS1_128Segments[116, 0] = "98"; this.GS1_128Segments[116, 1] = "Internal Company Codes variable, up to 30"; this.GS1_128Segments[116, 2] = "V"; this.GS1_128Segments[116, 3] = "30";
            this.GS1_128Segments[117, 0] = "99"; this.GS1_128Segments[117, 1] = "Internal Company Codes variable, up to 30"; this.GS1_128Segments[117, 2] = "V"; this.GS1_128Segments[117, 3] = "30";

            // Puts every result and staging field into its empty state.
            this.Defaults();
        }

        #endregion

        #region Ricezione codice

        /// <summary>
        /// Inizializzazione per gestire un nuovo barcode
        /// </summary>
        public void Defaults()
        {
            // Cleared so that CodeDefinitionFound and CodUmDefinition do not report a layout from
            // a previous parse.
            UsedDefinition = null;

            // These four start as null rather than "". ParseString's += treats null as empty, and
            // the PadLeft trimming in ParseBarcodeStrPers only runs on non-null values.
            Barcode = null;
            CodArt = null;
            Matricola = null;
            Lotto = null;
            // UM starts as "" so that ParseBarcodeGS1_128 can test it with IsNullOrEmpty when it
            // falls back to Colli as quantity.
            UM = "";
            Qta = 0;
            Colli = 0;
            DocColTipo = "";
            DocColAnno = 0;
            DocColSerie = "";
            DocColNr = 0;
            DocColRiga = 0;
            IsGS128 = false;
            Checksum = "";
            BarcodeGS128 = "";

            // MinValue stands for a date that was not found.
            DataScad = DateTime.MinValue;
            DataCons = DateTime.MinValue;
            DataConfez = DateTime.MinValue;
            DataProd = DateTime.MinValue;
            DataVendCons = DateTime.MinValue;

            // Staging strings must be "" for the emptiness tests in ParseBarcodeStrPers, for
            // example qtaInt != "", to mean no data.
            qtaInt = "";
            qtaDec = "";
            docColAnno = "";
            docColNr = "";
            docColRiga = "";
            tmpColli = "";
            tmpDataProd = "";
            tmpDataScad = "";
        }

        /// <summary>
        /// Restituisce l'unità di misura associata alla codifica trovata
        /// </summary>
        public string CodUmDefinition
        {
            get
            {
                // Gives "" when no custom layout was used, which includes every successful GS1-128
                // parse.
                if (UsedDefinition == null)
                    return "";
                return UsedDefinition.CodUm;
            }
        }

        /// <summary>
        /// Indica che è stata trovata una codifica valida per descrivere la stringa immessa
        /// </summary>
        public bool CodeDefinitionFound
        {
            get
            {
                // True after either a custom layout matched or the GS1-128 parse succeeded.
                // IsGS128 is reset to false when a GS1 segment fails, so a failed GS1 attempt does
                // not count.
                return ((UsedDefinition != null) || (IsGS128));
            }
        }

        /// <summary>
        /// Copies each character of code into the field chosen by the letter at the same position
        /// in data. Letters not listed, such as a filler character, drop that character. For code
        /// "12345AB" with data "AAAAALL", CodArt becomes "12345" and Lotto becomes "AB".
        /// </summary>
        private void ParseString(string code, string data)
        {
            // The loop runs over code but indexes data, so data must be at least as long as code
            // or data[i] throws. The separator branch checks this before it calls.
            for (int i = 0; i < code.Length; i++)
            {
                switch (data[i])
                {
                    case 'A':
                        // Appending to a null CodArt gives a one-character string, because string
                        // concatenation treats null as empty.
                        CodArt += code[i];
                        break;
                    case 'B':
                        Barcode += code[i];
                        break;
                    case 'C':
                        tmpColli += code[i];
                        break;
                    case 'D':
                        qtaDec += code[i];
                        break;
                    case 'L':
                        Lotto += code[i];
                        break;
                    case 'M':
                        Matricola += code[i];
                        break;
                    case 'N':
                        docColNr += code[i];
                        break;
                    case 'O':
                        docColAnno += code[i];
                        break;
                    case 'P':
                        tmpDataProd += code[i];
                        break;
                    case 'Q':
                        qtaInt += code[i];
                        break;
                    case 'R':
                        docColRiga += code[i];
                        break;
                    case 'S':
                        DocColSerie += code[i];
                        break;
                    case 'T':
                        DocColTipo += code[i];
                        break;
                    case 'U':
                        UM += code[i];
                        break;
                    case 'Z':
                        tmpDataScad += code[i];
                        break;
                    case 'K': // Checksum
                        Checksum += code[i];
                        break;
                }
            }
        }

        /// <summary>
        /// Interpreta i barcode secondo le specifiche GS1-128
        /// settando this.CodArt, DataProd, Lotto, Matricola, etc
        /// </summary>
        /// <param name="code"></param>
        public bool ParseBarcodeGS1_128(string code)
        {
            // A null or empty input returns false without touching any field.
            if (string.IsNullOrEmpty(code))
                return false;

            // Lunghezza minima: 2 numeri + codice prefisso GTIN14 (GS1-128)
            if (code.Length < 13 || (code[0] != 29 && !char.IsNumber(code[0])))
                return false;

            // Barcode holds the whole input while segments are consumed from the local copy. It is
            // cleared again if any segment fails.
            Barcode = code;

            // Each call removes one segment from the front of code. The loop ends when the string
            // is fully consumed or at the first segment that is not accepted, which makes the
            // whole parse fail.
            while (!string.IsNullOrEmpty(code))
            {
                // IsGS128 tracks the result of the latest segment. After the loop it is true only
                // if every segment was accepted.
                IsGS128 = ParseBarcodeGS1_128Segment(ref code);
                if (!IsGS128)
                {
                    Barcode = null;
                    return false;
                }
            }

            // With no weight unit and no quantity but a count of items (prefix "30"), the count
            // becomes the quantity in pieces. For example, "3012" as the last segment gives Colli
            // 12, and therefore Qta 12 with UM "pz".
            if (string.IsNullOrEmpty(UM) && Qta == 0 && Colli != 0)
            {
                Qta = Colli;
                UM = "pz";
            }
            return true;
        }

        /// <summary>
        /// Reads one application identifier at the start of code, stores any field it maps to, and
        /// shortens code past that segment. Returns whether the segment was accepted. Worked
        /// example: "01" + "08001234567890" + "10LOT1". The first call sets CodArt from the GTIN
        /// and removes 16 characters. The second call finds "10", sets Lotto to "LOT1" and leaves
        /// code empty.
        /// </summary>
        private bool ParseBarcodeGS1_128Segment(ref string code)
        {
            try
            {
                // Two characters or fewer cannot hold a prefix plus data. A trailing fragment like
                // this rejects the whole barcode.
                if (code.Length <= 2)
                    return false;

                // Prefixes of two, three and four characters are taken up front. Each table row is
                // compared against the one that has its own length.
                string sPrefixCode = code.Substring(0, 2).ToLower();
                string sPrefixCode3 = "";
                if (code.Length >= 3)
                    sPrefixCode3 = code.Substring(0, 3).ToLower();
                string sPrefixCode4 = "";
                if (code.Length >= 4)
                    sPrefixCode4 = code.Substring(0, 4).ToLower();
                bool gs128CodeFound = false;
                string segPrefixCode, segCodeLength, qta;
                // The loop scans rows in table order and stops at the first row that matches. If
                // no row matches, gs128CodeFound stays false.
                for (int i = 0; i <= this.GS1_128Segments.GetUpperBound(0); i++)
                {
                    segPrefixCode = this.GS1_128Segments[i, 0];
                    // Fixed length from the table. The "10" and "30" branches replace it with the
                    // measured length so that the consume step below removes exactly what was
                    // read.
                    int iSegCodeLength = int.Parse(this.GS1_128Segments[i, 3]);

                    // A two-digit match always consumes the segment, even when it is not accepted.
                    // The caller then stops on the false result.
                    if (segPrefixCode.Length == 2 && segPrefixCode == sPrefixCode)
                    {
                        // Needs prefix plus 18 characters. A shorter remainder falls through to
                        // the exact-length test below.
                        if (segPrefixCode == "00" && code.Length >= 20) // SSCC: 2 + 18 digit (of which the first is 0)
                        {
                            // The extracted value is not kept, so this segment only advances past
                            // 20 characters.
                            gs128CodeFound = ParseBarcodeSSCC(code.Substring(2, 18), out string sscc);
                        }
                        else if (segPrefixCode == "01" && code.Length >= 16)
                        {
                            string gtin14 = code.Substring(2, 14);
                            // The "01" branch needs the prefix plus 14 GTIN characters.
                            // ParseBarcodeGTIN14 writes straight into CodArt and also sets
                            // BarcodeGS128.
                            gs128CodeFound = ParseBarcodeGTIN14(gtin14, out this.CodArt, out string companyPrefix);
                        }
                        else if (segPrefixCode == "10") // Lotto
                        {
                            // ParseBarcode strips every control character first, separators
                            // included. On that path the lot runs up to 20 characters or to the
                            // end of the string, so "10AB17..." takes more than "AB".
                            iSegCodeLength = GetSegmentLength(code, 2, iSegCodeLength);
                            this.Lotto = code.Substring(2, iSegCodeLength);
                            gs128CodeFound = true;
                        }
                        else if (segPrefixCode == "11" && code.Length >= 8) // Data prod
                        {
                            gs128CodeFound = ParseBarcodeGS1_128Date(code.Substring(2, 6), out this.DataProd);
                        }
                        else if (segPrefixCode == "12" && code.Length >= 8) // Data consegna
                        {
                            gs128CodeFound = ParseBarcodeGS1_128Date(code.Substring(2, 6), out this.DataCons);
                        }
                        else if (segPrefixCode == "13" && code.Length >= 8) // Data Confezionamento
                        {
                            gs128CodeFound = ParseBarcodeGS1_128Date(code.Substring(2, 6), out this.DataConfez);
                        }
                        else if (segPrefixCode == "15" && code.Length >= 8) // Data Consumo Preferenziale
                        {
                            gs128CodeFound = ParseBarcodeGS1_128Date(code.Substring(2, 6), out this.DataVendCons);
                        }
                        else if (segPrefixCode == "17" && code.Length >= 8) // Data scadenza
                        {
                            gs128CodeFound = ParseBarcodeGS1_128Date(code.Substring(2, 6), out this.DataScad);
                        }
                        else if (segPrefixCode == "30" && code.Length >= 3) // Quantità in Colli
                        {
                            // The measured length of up to 8 characters is converted with ToInt
                            // into Colli. ParseBarcodeGS1_128 later uses Colli as the quantity
                            // when no weight was found.
                            iSegCodeLength = GetSegmentLength(code, 2, iSegCodeLength);
                            this.Colli = code.Substring(2, iSegCodeLength).ToInt();
                            gs128CodeFound = true;
                        }
                        else if (code.Length == 2 + iSegCodeLength)
                            gs128CodeFound = true;

                        // Min keeps Substring inside the string when a fixed segment is shorter
                        // than its table length. That segment is then the last one, and the
                        // remainder becomes empty.
                        int len = System.Math.Min(2 + iSegCodeLength, code.Length);
                        code = code.Substring(len);
                        break;
                    }
                    else if (segPrefixCode.Length == 3 && segPrefixCode == sPrefixCode3)
                    {
                        // Three-digit identifiers have no field mapping. They are accepted only
                        // when the remaining string is exactly prefix plus table length, that is,
                        // when they are the final segment.
                        if (code.Length == 3 + iSegCodeLength)
                            gs128CodeFound = true;
                        int len = System.Math.Min(3 + iSegCodeLength, code.Length);
                        code = code.Substring(len);

                        break;
                    }
                    else if (segPrefixCode.Length == 4 && sPrefixCode4 != "")
                    {
                        // This branch handles rows whose fourth character is a letter. The
                        // three-digit prefix must match and at least 10 characters must remain (4
                        // for the prefix and 6 for the value of the 3xxy rows). If the remainder
                        // is shorter, the else-if below compares the literal "310y" with the
                        // scanned digits, so that row is skipped and the scan continues.
                        if (code.Length >= 10 &&  // Control decimal segment must be longer enough (01xxxxxxxxxxxxxxxxggggggehzz)
                            char.IsLetter(segPrefixCode[3]) &&  // Control decimal position identifier character (Part. 1/2)
                            segPrefixCode.StartsWith(sPrefixCode3))
                        {
                            // Only net weight in kilograms is stored. Other measure identifiers
                            // such as 311y to 369y are accepted and skipped without setting a
                            // field.
                            if (sPrefixCode3 == "310")
                            {
                                // The fourth digit is the count of decimals. A non-digit makes
                                // int.Parse throw, and the exception reaches the caller through
                                // the rethrow below.
                                int TotLen = int.Parse(sPrefixCode4[3].ToString());
                                this.UM = "kg";
                                // Example: "3102001250" gives qta "001250" and TotLen 2. The
                                // string becomes "0012" plus the current decimal separator plus
                                // "50", which ToDecimal converts into Qta. Decimal counts from 0
                                // to 6 work, while 7 to 9 give a negative Substring length and
                                // throw.
                                qta = code.Substring(4, 6);
                                this.Qta = (qta.Substring(0, qta.Length - TotLen) + Conversions.CurrentNumberDecimalSeparator +
                                    qta.Substring(qta.Length - TotLen)).ToDecimal();
                            }

                            // The segment is consumed and accepted even when it is not the last
                            // one, unlike the exact-length rules for the other rows.
                            int len = System.Math.Min(4 + iSegCodeLength, code.Length);
                            code = code.Substring(len);
                            gs128CodeFound = true;
                            break;
                        }
                        else if (segPrefixCode == sPrefixCode4)
                        {
                            // Fully numeric four-digit identifiers such as 7001 or 8001 follow the
                            // same final-segment-only rule as the three-digit ones.
                            if (code.Length == 4 + iSegCodeLength)
                                gs128CodeFound = true;
                            int len = System.Math.Min(4 + iSegCodeLength, code.Length);
                            code = code.Substring(len);

                            break;
                        }
                    }
                }

                // Stays false when no row matched or when the matched branch rejected its data,
                // for example an invalid date.
                return gs128CodeFound;
            }
            catch (Exception ex)
            {
                // Rethrows whatever Substring, int.Parse or the conversion helpers raised, so
                // ParseBarcodeGS1_128 and its callers see the exception instead of a false result.
                throw ex;
            }
        }

        /// <summary>
        /// Restituisce la lunghezza di un segmento, tenendo conto della lunghezza massima
        /// e della presenza del carattere di escape
        /// </summary>
        /// <param name="segment"></param>
        /// <param name="startChar"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        private int GetSegmentLength(string segment, int startChar, int maxLength)
        {
            // Counts characters from startChar until the separator character, maxLength, or the
            // end of the string, whichever comes first. For "10AB" followed by the separator and
            // "17...", with startChar 2 and maxLength 20, it returns 2. The separator itself is
            // not counted.
            int iSegCodeLength;
            for (iSegCodeLength = 0; iSegCodeLength < System.Math.Min(segment.Length - startChar, maxLength); iSegCodeLength++)
            {
                if (segment[iSegCodeLength + startChar] == GS1_128_FNC1)
                    break;
            }

            return iSegCodeLength;
        }

        /// <summary>
        /// Expects an 18-character segment and takes the 16 characters after the first one, leaving
        /// out the first and last characters. It reports success without checking the content.
        /// </summary>
        private bool ParseBarcodeSSCC(string segment, out string sscc)
        {
            sscc = segment.Substring(1, 16);
            return true;
        }

        /// <summary>
        /// Splits a 14-digit GTIN into company prefix and article code after dropping leading
        /// zeros. The result goes to the CodArt field through the caller's out argument, and the
        /// side field BarcodeGS128 is set here. It reports true for every length, but lengths
        /// outside 8, 12, 13 and 14 leave codArt empty.
        /// </summary>
        private bool ParseBarcodeGTIN14(string segment, out string codArt, out string companyPrefix)
        {
            // Tolgo eventuali zeri a sinistra (preceduti dall'indicatore di lunghezza '0')
            int i;
            // At most six leading zeros are removed, so the shortest remainder of a 14-character
            // input is 8 characters, the length handled by the 8 case.
            for (i = 0; i < 6; i++)
            {
                if (segment[i] != '0')
                    break;
            }
            BarcodeGS128 = segment.Substring(i, segment.Length - i);

            // Identifico il tipo di codice
            switch (BarcodeGS128.Length)
            {
                // Example: "08001234567890" loses one zero to give 13 characters "8001234567890".
                // The prefix is then "8001234" and codArt is the five characters "56789". The
                // final digit is not part of either.
                case 14: companyPrefix = BarcodeGS128.Substring(0, 8); codArt = BarcodeGS128.Substring(8, 5); break;
                case 13: companyPrefix = BarcodeGS128.Substring(0, 7); codArt = BarcodeGS128.Substring(7, 5); break;
                case 12: companyPrefix = BarcodeGS128.Substring(0, 6); codArt = BarcodeGS128.Substring(6, 5); break;
                case 8: companyPrefix = BarcodeGS128.Substring(0, 4); codArt = BarcodeGS128.Substring(4, 4); break;
                default: companyPrefix = ""; codArt = ""; break;
            }

            return true;
        }

        /// <summary>
        /// Reads six characters as two-digit year, month and day. Year values below 80 get 2000
        /// added and the others 1900. Month must be 1 to 12 and day 1 to 31, but a day past the end
        /// of a month reaches the DateTime constructor, which throws. That exception is caught and
        /// reported as false with MinValue. Text shorter than six characters or containing
        /// non-digits is handled the same way.
        /// </summary>
        private bool ParseBarcodeGS1_128Date(string yymmdd, out DateTime date)
        {
            bool parsed = false;
            try
            {
                int year = int.Parse(yymmdd.Substring(0, 2));
                int month = int.Parse(yymmdd.Substring(2, 2));
                int day = int.Parse(yymmdd.Substring(4, 2));
                // Pivot year: "79" becomes 2079 and "80" becomes 1980.
                if (year < 80)
                    year += 2000;
                else
                    year += 1900;
                if (month > 0 && month <= 12 && day > 0 && day <= 31)
                {
                    date = new DateTime(year, month, day);
                    parsed = true;
                }
                else
                    date = DateTime.MinValue;
            }
            catch (Exception)
            {
                // Every exception, including a too-short string or non-digit characters, ends as
                // MinValue with a false result. Callers that ignore the result still see MinValue
                // meaning no date.
                date = DateTime.MinValue;
            }

            return parsed;
        }

        /// <summary>
        /// Rimuove tutti i caratteri di controllo dal barcode (esiste il carattere FNC ...)
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string EscapeBarcode(string code)
        {
            // Null and empty input are returned unchanged, so ParseBarcode passes them on and
            // ParseBarcodeUnescaped returns false after Defaults.
            if (string.IsNullOrEmpty(code))
                return code;

            StringBuilder escapedBarcode = new StringBuilder();
            char ch;
            foreach (char item in code)
            {
                ch = item;
                // Every character for which char.IsControl is true is dropped, including CR, LF,
                // tab and the GS1 separator character. Field boundaries marked by a separator are
                // therefore lost before parsing.
                if (!char.IsControl(ch))
                    escapedBarcode.Append(ch);
            }

            return escapedBarcode.ToString();
        }

        /// <summary>
        /// Interpreta il barcode
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public bool ParseBarcode(string code, string anaTipo, int anaCod, string codDocTipo, bool throwErrors)
        {
            // The entry point for scanner input. Use ParseBarcodeUnescaped directly to keep
            // control characters, for example the separator that GetSegmentLength looks for.
            return this.ParseBarcodeUnescaped(this.EscapeBarcode(code), anaTipo, anaCod, codDocTipo, throwErrors);
        }

        public bool ParseBarcodeUnescaped(string code, string anaTipo, int anaCod, string codDocTipo, bool throwErrors)
        {
            // The reset comes before the empty check, so an empty input also clears the previous
            // result.
            this.Defaults();
            if (string.IsNullOrEmpty(code))
                return false;

            // Custom layouts take priority over GS1-128. If throwErrors is true and a separator
            // layout matches with the wrong token count, the exception leaves here and GS1-128 is
            // not tried.
            bool result = ParseBarcodeStrPers(code, anaTipo, anaCod, codDocTipo, throwErrors);
            if (result == false) // Se non decodificato con le codifiche personalizzate, si tenta il formato standard
            {
                // A second reset discards anything the custom attempt left behind, such as
                // UsedDefinition, before the GS1 parser runs.
                this.Defaults();
                result = this.ParseBarcodeGS1_128(code);
            }

            return result;
        }

        private bool ParseBarcodeStrPers(string code, string anaTipo, int anaCod, string codDocTipo, bool throwErrors)
        {
            // With no custom definitions the caller goes straight to GS1-128.
            if (Definitions.Count == 0)
                return false;

            foreach (CodeDefinition def in Definitions)
            {
                // An empty filter value matches any anaTipo. The comparison ignores case under the
                // current culture. The same pattern applies to FilterCodDocTipo below, and a
                // FilterAnaCod of 0 matches any anaCod.
                if (string.IsNullOrEmpty(def.FilterAnaTipo) || string.Compare(def.FilterAnaTipo, anaTipo, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    if (def.FilterAnaCod == 0 || def.FilterAnaCod == anaCod)
                    {
                        if (string.IsNullOrEmpty(def.FilterCodDocTipo) || string.Compare(def.FilterCodDocTipo, codDocTipo, StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            // The candidate is accepted only when the definition's own
                            // IsDefinitionValidFor check passes on the escaped code. The loop
                            // stops at the first accepted definition.
                            if (def.IsDefinitionValidFor(code))
                            {
                                this.UsedDefinition = def;
                                break;
                            }
                        }
                    }
                }
            }

            if (this.UsedDefinition != null)
            {
                // FixedLength means Structure is a letter mask with one letter per character of
                // code, read by ParseString.
                if (UsedDefinition.Type == BarcodeDefinitionTypes.FixedLength)
                {
                    this.ParseString(code, this.UsedDefinition.Structure);
                }
                else // Separator
                {
                    // Every character of Separator is a split point for both code and Structure,
                    // so the two are cut by the same rules and the tokens line up by index.
                    string[] codeValues = code.Split(this.UsedDefinition.Separator.ToCharArray());
                    string[] strutture = UsedDefinition.Structure.Split(this.UsedDefinition.Separator.ToCharArray());
                    // A token count mismatch either throws or returns false, depending on
                    // throwErrors. Returning false lets ParseBarcodeUnescaped fall back to
                    // GS1-128.
                    if (codeValues.Length != strutture.Length)
                    {
                        if (throwErrors)
                            throw new Exception("Attenzione, codice e struttura del barcode non corrispondono");
                        else
                            return false;
                    }
                    
                    // Example: Separator ";", Structure "A;Q;D" and code "ART1;12;50" give CodArt
                    // "ART1", qtaInt "12" and qtaDec "50". These later become Qta 12.50.
                    for (int i = 0; i < strutture.Length; i++)
                    {
                        switch (strutture[i])
                        {
                            case "A": this.CodArt = codeValues[i]; break;
                            case "B": this.Barcode = codeValues[i]; break;
                            case "L": this.Lotto = codeValues[i]; break;
                            case "M": this.Matricola = codeValues[i]; break;
                            case "N": this.docColNr = codeValues[i]; break;
                            case "O": this.docColAnno = codeValues[i]; break;
                            case "P": this.tmpDataProd = codeValues[i]; break;
                            case "R": this.docColRiga = codeValues[i]; break;
                            case "S": this.DocColSerie = codeValues[i].Trim(); break;
                            case "T": this.DocColTipo = codeValues[i]; break;
                            case "U": this.UM = codeValues[i]; break;
                            case "Z": this.tmpDataScad = codeValues[i]; break;
                            case "Q": this.qtaInt = codeValues[i]; break;
                            case "D": this.qtaDec = codeValues[i]; break;
                            // A multi-letter token is used only when it starts with Q or D. It is
                            // then read as a position mask, as in the "Qxxxxxxxxxcc" note below.
                            // Tokens starting with other letters are skipped.
                            default: if (strutture[i].StartsWith("Q") || strutture[i].StartsWith("D"))
                                {
                                    // Skip tmp qty definition variable parts that are name "Q" or "D". Example
                                    // "Qxxxxxxxxxcc"
                                    if (codeValues[i].Length <= strutture[i].Length)
                                    {
                                        // The length check keeps ParseString from indexing beyond
                                        // the mask. For mask "QQQDD" and value "01250", qtaInt
                                        // gets "012" and qtaDec gets "50". A value longer than its
                                        // mask is ignored.
                                        this.ParseString(codeValues[i], strutture[i]);
                                    }
                                }
                                break;
                        }
                    }
                }

                // Tolgo lo zero specificato dal campo PadLeft
                if (this.UsedDefinition.PadLeft != 0)
                {
                    // PadLeft is a character, and 0 means no padding. With '0', "000123" becomes
                    // "123". Surrounding whitespace is trimmed as well. Only CodArt, Barcode and
                    // Lotto are trimmed.
                    if (this.CodArt != null)
                        this.CodArt = this.CodArt.TrimStart(this.UsedDefinition.PadLeft).Trim();
                    if (this.Barcode != null)
                        this.Barcode = this.Barcode.TrimStart(this.UsedDefinition.PadLeft).Trim();
                    if (this.Lotto != null)
                        this.Lotto = this.Lotto.TrimStart(this.UsedDefinition.PadLeft).Trim();
                }
                // A missing integer part becomes "0", so a lone qtaDec of "5" gives "0.5".
                if (this.qtaInt != "" || this.qtaDec != "")
                {
                    if (this.qtaInt == "")
                        this.qtaInt = "0";
                    // The invariant culture makes "." the decimal point whatever the current
                    // culture. Non-numeric text makes decimal.Parse throw, and the exception is
                    // not caught here.
                    this.Qta = decimal.Parse(this.qtaInt
                        + "." + this.qtaDec, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                }
                // Custom dates use the same YYMMDD reading as GS1-128. An unreadable value leaves
                // MinValue, and the result flag is ignored.
                if (!string.IsNullOrEmpty(tmpDataProd))
                    this.ParseBarcodeGS1_128Date(tmpDataProd, out this.DataProd);
                if (!string.IsNullOrEmpty(tmpDataScad))
                    this.ParseBarcodeGS1_128Date(tmpDataScad, out this.DataScad);
                // Colli is filled only from 'K'-free fixed masks using 'C'. Text that int.Parse
                // rejects leaves Colli at 0 without an error.
                if (!string.IsNullOrEmpty(tmpColli))
                {
                    try
                    {
                        // The swallowed exception covers non-numeric text, empty results and
                        // values outside the int range.
                        this.Colli = int.Parse(tmpColli);
                    }
                    catch
                    {
                    }
                }

                // Each numeric document field is converted only when its staging string received
                // text. The shown code defines no fallback for text that ToShort or ToInt cannot
                // read.
                if (this.docColAnno != "")
                    this.DocColAnno = this.docColAnno.ToShort();
                if (this.docColNr != "")
                    this.DocColNr = this.docColNr.ToInt();
                if (this.docColRiga != "")
                    this.DocColRiga = this.docColRiga.ToInt();
                if (this.DocColSerie != "")
                    this.DocColSerie = this.DocColSerie.Trim();
                // Success depends only on a definition having matched, not on any particular field
                // being found.
                return true;
            }

            // No definition passed the filters and IsDefinitionValidFor, so UsedDefinition is
            // still null and the caller tries GS1-128.
            return false;
        }
        #endregion
    }
}
