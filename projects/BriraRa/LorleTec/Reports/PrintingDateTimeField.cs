/*
 * Text field that prints its own text followed by the time this field object was created,
 * formatted by the base field.
 */
using System;

using LorleTec.Reports.Exceptions;

namespace LorleTec.Reports
{
    /// <summary>
    /// Campo contenente la data e l'ora di stampa
    /// </summary>
	internal class PrintingDateTimeField : TextField
	{
		/// <summary>
		/// Captured once at construction, so every render of this instance shows the same time.
		/// </summary>
		private DateTime printDate = DateTime.Now;

		public PrintingDateTimeField(Section parentsection)
			: base(parentsection)
		{}

		protected override object GetValue(IStorage storage, bool convertNullToDefault)
		{
			return Text;
		}

		protected override string FormatValue(object value)
		{
			return (string)value + base.FormatValue(printDate);
		}
	}
}
