namespace LorleTec.Reports
{
	/// <summary>
	/// Report header, printed at the top of the first page only; no behaviour beyond the base section.
	/// </summary>
	internal class ReportHeader : Section
	{
		public ReportHeader(Report report) : base(report)
		{ }
	}
}
