/*
 * Shows the current value of the report total whose name matches the field's Name.
 */
using System;
using System.Xml.Linq;

namespace LorleTec.Reports
{
    public class TotalField: ValueField
    {
        private Total total = null;

        public TotalField(Section parentSection) : base(parentSection)
        {
        }

        protected override void LoadField(XElement node)
        {
            base.LoadField(node);

            // Totals load before sections, so the total exists here; only a non-empty Name with no
            // match fails.
            total = parentSection.Report.GetTotal(Name);
            if (total == null && !String.IsNullOrEmpty(Name))
            {
                throw new ArgumentNullException(String.Format("Totale '{0}' non definito nel report", Name));
            }
        }

        protected override object GetValue(IStorage storage, bool convertNullToDefault)
        {
            return total.Value;
        }
    }
}
