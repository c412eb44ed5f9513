/*
 * Lists the kinds of report field, with Undefined as the zero default value.
 */
namespace LorleTec.Reports {

    public enum FieldType {
        Undefined,
        Text,
        Data,
        Line,
        Rectangle,
        Picture,
        PageNumber,
        PrintingDateTime,
        Formula,
        Total,
        SubReport
    }
}
