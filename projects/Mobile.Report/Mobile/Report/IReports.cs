using System.Data;

namespace Mobile.Report
{
    /// <summary>
    /// A fixed print layout as MobilePrint drives it: Initialize once per print pass, then one
    /// Print call per copy. PrintAsciiBase and PrintTermBase implement it, and so does a
    /// customer's layout in Mobile.CustomReport.dll.
    /// </summary>
    public interface IReports
    {
        /// <summary>
        /// Setup della stampante (MobilePrint senza argomenti).
        /// </summary>
        void SetupPrinter();

        /// <summary>
        /// Prepares a print pass: the folders of One.db and of the profile, and the driver
        /// ("driver:zpl" or empty).
        /// </summary>
        void Initialize(string pathDbOne, string pathDbProfile, string driver);

        void PrintDoc(DataSet ds, string rowDatatableName, string subrowDatatableName, int PrintPort);

        void PrintPag(DataSet ds, string rowDatatableName, int PrintPort);

        void PrintDiVers(DataSet ds, int PrintPort);
    }
}
