/*
 * Section for the page header, adding nothing to the base Section behaviour.
 */
namespace LorleTec.Reports {
	internal class PageHeader : Section {

		public PageHeader(Report report) : base(report)
		{}
	}
}
