/*
 * Section for the report footer, with no behaviour beyond the base Section.
 */
namespace LorleTec.Reports
{
  internal class ReportFooter : Section
  {
    public ReportFooter (Report report) : base(report)
      { }
  }
}
