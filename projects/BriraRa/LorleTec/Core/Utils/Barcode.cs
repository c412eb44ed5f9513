/*
 * Holds the shared barcode structure set Codes and fills it. Initialize(DataTable) turns each row
 * with a non-empty Defin into an upper-cased CodeDefinition and collects a message for each row
 * that fails. If any row failed it throws them all together; otherwise the list replaces
 * Codes.Definitions through Initialize(IEnumerable). The obsolete stream overload reads
 * definitions from XML and appends them.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Data;

namespace LorleTec.Core.Utils
{
    /// <summary>
    /// Classe di utilità per la gestione dei codice a barre
    /// </summary>
    public class Barcode
    {
        /// <summary>
        /// Dati dei codici a barre
        /// </summary>
        public static CodeDefinitions Codes = new CodeDefinitions();

        /// <summary>
        /// Inizializza la struttura dei codici
        /// </summary>
        /// <param name="dt">Dati di sorgente</param>
        public static void Initialize(DataTable dt)
        {
            // Aggiunge i dati in Codes
            List<CodeDefinition> codes = new List<CodeDefinition>(dt.Rows.Count);
            // Errors are collected rather than thrown so that one exception reports every bad row.
            string errores = "";
            // CodUm is read only when the table has a column with that name, compared without
            // regard to case.
            bool hasCodUm = false;

            foreach (DataColumn c in dt.Columns) {
                if (string.Compare(c.ColumnName, "codum", true) == 0)
                {
                    hasCodUm = true;
                    break;
                }
            }

            foreach (DataRow row in dt.Rows)
            {
                // Declared outside the try so the catch can name the failing structure; it stays
                // empty if Defin itself could not be read.
                string code = "";

                try
                {
                    byte nTipo = Conversions.ToByte(row, "Tipo");
                    string sep = Conversions.ToString(row, "Sep");

                    code = Conversions.ToString(row, "Defin");
                    string sAnaTipo = Conversions.ToString(row, "AnaTipo");
                    int nAnaCod = Conversions.ToInt(row, "AnaCod");
                    string CodDocTipo = Conversions.ToString(row, "CodDocTipo");
                    string CodUm = "";

                    if (hasCodUm)
                        CodUm = Conversions.ToString(row, "CodUm");

                    // Rows with an empty Defin are skipped without an error.
                    if (!string.IsNullOrEmpty(code))
                    {
                        BarcodeDefinitionTypes tipo = BarcodeDefinitionTypes.FixedLength;

                        // Tipo 1 means variable length; any other value, 0 included, keeps fixed
                        // length.
                        if (nTipo == 1)
                        {
                            tipo = BarcodeDefinitionTypes.VariableLength;
                        }

                        codes.Add(new CodeDefinition(code.ToUpper(), tipo, sep, sAnaTipo, nAnaCod, CodDocTipo, CodUm));
                    }
                }
                catch (Exception ex)
                {
                    errores += string.Format("Struttura non valida {0}: {1}\r\n", code, ex.Message);
                }
            }

            // A single bad row discards the whole table, and Codes keeps its previous content.
            if (!string.IsNullOrEmpty(errores)) {
                throw new ArgumentException("Errori nelle strutture dei barcodes:\r\n" + errores);
            }

            LorleTec.Core.Utils.Barcode.Initialize(codes);
        }

        /// <summary>
        /// Conta il numero di caratteri specificati nella stringa
        /// </summary>
        internal static int CountChar(string data, char charToSearch)
        {
            // Null or empty input counts 0; otherwise each matching character counts, so "A.B.C"
            // with '.' gives 2.
            int charCount = 0;

            if (data != null && data != "")
            {
                for (int i = 0; i < data.Length; i++)
                {
                    if (data[i] == charToSearch)
                        charCount++;
                }
            }

            return charCount;
        }

        #region IL METODO VIENE MANTENUTO NEL CASO DI PROBLEMI CON LA TABELLA TbStrBar

        /// <summary>
        /// Initializza la classe con i dati letti da uno stream (file)
        /// </summary>
        /// <param name="reader">Stream dal quale leggere i dati</param>
        [Obsolete("Usare la tabella TbStrBar")]
        public static void Initialize(Stream reader)
        {
            using (XmlReader xmlReader = XmlReader.Create(reader))
            {
                // barcode elements before the opening barcode-defs tag are ignored.
                bool tagStartFound = false; //trovato il tag iniziale?

                while (xmlReader.Read())
                {
                    // Reading stops at the closing barcode-defs tag, so anything after it is not
                    // read.
                    if (xmlReader.NodeType == XmlNodeType.EndElement && string.Compare(xmlReader.Name, "barcode-defs", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        break; //finito
                    }
                    else if (xmlReader.NodeType == XmlNodeType.Element && string.Compare(xmlReader.Name, "barcode-defs", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        tagStartFound = true;
                    }
                    else if (xmlReader.NodeType == XmlNodeType.Element && string.Compare(xmlReader.Name, "barcode", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (tagStartFound)
                        {
                            // Attributes are read while the reader is still on the element; the content
                            // is read through a subtree so the reader stops on this barcode's end tag.
                            BarcodeDefinitionTypes tipo = BarcodeDefinitionTypes.FixedLength;
                            // Missing attributes default to fixed length and separator ".".
                            string sType = xmlReader.GetAttribute("type") ?? "fixed";
                            string sep = xmlReader.GetAttribute("separator") ?? ".";
                            string code;
                            using (XmlReader inner = xmlReader.ReadSubtree())
                            {
                                inner.MoveToContent();
                                // ReadInnerXml returns the raw content, so markup inside a barcode
                                // element becomes part of the code.
                                code = inner.ReadInnerXml();
                            }
                            // Only "variable", in any case, selects variable length; any other
                            // type value stays fixed.
                            if (string.Compare(sType, "variable", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                tipo = BarcodeDefinitionTypes.VariableLength;
                            }

                            // An empty code or an explicitly empty separator attribute skips the
                            // element.
                            if (!string.IsNullOrEmpty(code) && !string.IsNullOrEmpty(sep))
                            {
                                // Appended to the existing definitions, which this overload,
                                // unlike Initialize(IEnumerable), does not clear first.
                                Codes.Definitions.Add(new CodeDefinition(code.ToUpper(), tipo, sep));
                            }
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Inizializza la struttura dei codici
        /// </summary>
        /// <param name="codeDefinitions">Sorgente dati</param>
        public static void Initialize(IEnumerable<CodeDefinition> codeDefinitions)
        {
            // Existing definitions, including any appended earlier, are dropped before the new
            // ones are added.
            Codes.Definitions.Clear();

            Codes.Definitions.AddRange(codeDefinitions);
        }
    }
}
