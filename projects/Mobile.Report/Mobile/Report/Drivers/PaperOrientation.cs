/*
 * Orientation of custom paper that ThermalDriver maps onto PrinterCE's orientations.
 */
namespace Mobile.Report.Drivers
{
    public enum PaperOrientation
    {
        Portrait,
        Landscape
    }
}
