/*
 * Flags enum of licensable modules, one bit each, so a license can combine several.
 */
namespace BriraRa.Constants
{
    [System.FlagsAttribute]
    public enum LicenseModules
    {
        OrderEntry    = 0x0001,
        TentataVendita  = 0x0002,
        Statistics = 0x0004,
        Crm = 0x0008,
        SuppTec = 0x0010,
        /// <summary>
        /// All sets all five bits: 0x01 + 0x02 + 0x04 + 0x08 + 0x10 = 0x1F.
        /// </summary>
        All           = OrderEntry | TentataVendita | Statistics | Crm | SuppTec
    }
}
