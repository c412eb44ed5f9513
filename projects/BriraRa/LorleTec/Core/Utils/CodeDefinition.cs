/*
 * Describes a barcode layout and tests whether a barcode fits it. A VariableLength definition
 * matches when the barcode has as many separator characters as the structure. A FixedLength
 * definition builds a mask from the structure: digits and backslash-escaped characters are kept
 * literally, and any other character becomes '_'. A barcode matches when it has the same length
 * and agrees with every literal position, ignoring case. The filter properties and CodUm are only
 * stored.
 */
using System;

namespace LorleTec.Core.Utils
{
    public class CodeDefinition
    {
        public string Structure;
        public BarcodeDefinitionTypes Type;
        /// <summary>
        /// For FixedLength, this holds the first character of the separator; otherwise it stays
        /// '\0'.
        /// </summary>
        public char PadLeft;
        /// <summary>
        /// True once the mask holds at least one literal character; without one, a FixedLength
        /// definition never matches.
        /// </summary>
        private bool maskAssigned;
        /// <summary>
        /// Occurrences of the separator's first character in the structure as given, counted before
        /// backslashes are removed.
        /// </summary>
        private int separatorOccurenceCount;
        public string FilterAnaTipo { get; set; }
        public int FilterAnaCod { get; set; }
        public string FilterCodDocTipo { get; set; }
        public string CodUm { get; set; }

        public CodeDefinition(string structure, BarcodeDefinitionTypes type) : this(structure, type, "") { }

        public CodeDefinition(string structure, BarcodeDefinitionTypes type, string separator) :
            this(structure, type, separator, "", 0, "", "")
        { }

        public string Separator = "";
        private string mask = "";

        public CodeDefinition(string structure, BarcodeDefinitionTypes type, string separator, string filterAnaTipo, int filterAnaCod, string filterCodDocTipo, string codUm)
        {
            this.Structure = structure;
            this.Type = type;
            this.Separator = separator;
            if (type == BarcodeDefinitionTypes.VariableLength && string.IsNullOrEmpty(separator))
            {
                throw new System.Exception("Non e' possibile definire un barcode a lunghezza variabile con separatore vuoto");
            }
            if (!string.IsNullOrEmpty(separator))
            {
                separatorOccurenceCount = LorleTec.Core.Utils.Barcode.CountChar(structure, separator[0]);
            }
            if (type == BarcodeDefinitionTypes.FixedLength)
            {
                bool maskNextChar = false;
                foreach (char ch in structure)
                {
                    // An escaped character is copied literally even when it is not a digit, e.g.
                    // "\A" puts 'A' in the mask.
                    if (maskNextChar)
                    {
                        mask += ch;
                        maskNextChar = false;
                        if (!maskAssigned)
                        {
                            maskAssigned = true;
                        }
                        continue;
                    }
                    if (char.IsNumber(ch))
                    {
                        mask += ch;
                        if (!maskAssigned)
                        {
                            maskAssigned = true;
                        }
                    }
                    else if (ch == '\\')
                    {
                        maskNextChar = true;
                    }
                    else
                    {
                        // Any other character marks a position where the barcode may hold
                        // anything.
                        mask += '_';
                    }
                }
            }
            // A mask made only of '_' is discarded, so a FixedLength definition with no literal
            // positions never matches.
            if (!maskAssigned)
            {
                mask = "";
            }
            // Removing backslashes makes Structure as long as the mask, e.g. "12\AXXX" gives mask
            // "12A___" and Structure "12AXXX", both 6 long.
            this.Structure = this.Structure.Replace("\\", "");
            this.FilterAnaTipo = filterAnaTipo;
            this.FilterAnaCod = filterAnaCod;
            this.FilterCodDocTipo = filterCodDocTipo;
            this.CodUm = codUm;
            if (type == BarcodeDefinitionTypes.FixedLength)
            {
                if ((separator ?? "").Length > 0)
                {
                    PadLeft = separator[0];
                }
            }
        }

        public bool IsDefinitionValidFor(string barcode)
        {
            bool rv = false;
            if (Type == BarcodeDefinitionTypes.VariableLength)
            {
                // Separator[0] is available because the constructor rejects a VariableLength
                // definition with an empty separator.
                rv = LorleTec.Core.Utils.Barcode.CountChar(barcode, Separator[0]) == separatorOccurenceCount;
            }
            else
            {
                if (barcode.Length == Structure.Length && maskAssigned)
                {
                    string structBarcode = "";
                    for (int i = 0; i < barcode.Length; i++)
                    {
                        // '_' positions are copied as '_' and the other positions come from the
                        // barcode, so only literal positions are compared. E.g. mask "12A___" with
                        // barcode "12a999" yields "12a___", which equals the mask ignoring case.
                        if (this.mask[i] == '_')
                        {
                            structBarcode += '_';
                        }
                        else
                        {
                            structBarcode += barcode[i];
                        }
                    }
                    rv = string.Compare(this.mask, structBarcode, true) == 0;
                }
            }
            return rv;
        }
    }
}
