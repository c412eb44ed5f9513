/*
 * Kinds of report section, from header through detail to footer, Undefined first.
 */
namespace LorleTec.Reports {
    /// <summary>
    /// Sezione del report
    /// </summary>
    public enum SectionType {
        Undefined,
        Report_Header,
        Page_Header,
        Group_Header,
        Detail,
        Group_Footer,
        Report_Footer,
        Page_Footer
    }
}
