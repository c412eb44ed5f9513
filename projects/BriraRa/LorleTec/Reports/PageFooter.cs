/*
 * Page footer section that adds nothing to the base Section.
 */
namespace LorleTec.Reports {
    internal class PageFooter : Section {
        public PageFooter(Report report)
            : base(report) {
        }
    }
}
