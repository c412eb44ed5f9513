/*
 * Shows the text followed by the current page number, already formatted by the base FormatValue
 * inside GetValue; the override here only casts, so rendering doesn't format twice.
 */
using LorleTec.Reports;

namespace LorleTec.Reports {
    class PageNumberField : TextField {

		public PageNumberField(Section parentsection) : base(parentsection)
		{}


		protected override object GetValue(IStorage storage, bool convertNullToDefault) 
{
			return 	Text + base.FormatValue(storage.PageNumber);
	}


	protected override string FormatValue(object value)
	{ 
		return (string)value;
	}
}
}
