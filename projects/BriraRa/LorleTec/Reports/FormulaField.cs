/*
 * Text field whose value is a formula string from its XML definition, evaluated on each request
 * instead of read from storage; the output is the Text prefix plus the result.
 */
using System;
using System.Xml.Linq;

namespace LorleTec.Reports {
    internal class FormulaField : TextField {
        string formula = "";

        public FormulaField(Section parentsection)
            : base(parentsection) {
        }

        /// <summary>
        /// The storage and the null-conversion flag are ignored.
        /// </summary>
        protected override object GetValue(IStorage storage, bool convertNullToDefault) {
            return Shared.EvaluateFormula(this.formula);
        }

        protected override string FormatValue(object value) {
            string fv = "";

            // A null result gives an empty string, dropping the prefix; strings are appended as
            // they are, other values use base formatting.
            if (value != null)
                if (value.GetType() != typeof(string))
                    fv = this.Text + base.FormatValue(value);
                else
                    fv = this.Text + value.ToString();

            return fv;
        }

        protected override bool LoadProperty(XElement property) {
            var s = property.Name.LocalName.ToLower();

            switch (s) {
                case "formula":
                    this.formula = Shared.AttributeValue(property, "value");
                    break;
                default:
                    return base.LoadProperty(property);
            }

            return true;
        }
    }
}
