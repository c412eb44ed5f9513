using System;
using System.Data;
using Mobile.Report.Drivers;

namespace Mobile.Report
{
    /// <summary>
    /// Base dei layout per stampanti termiche: the layout draws on printerEngine, a ThermalDriver
    /// made afresh for each print (it is shut down at the end of each). Port -1 is MobilePrint's
    /// debug port: what would be printed goes to standard error.
    /// </summary>
    public abstract class PrintTermBase : IReports
    {
        protected ThermalDriver printerEngine;
        protected ParametriAz parametriAz;
        /// <summary>La cartella del profilo (PrintParam.xml, Logo.bmp).</summary>
        protected string pathDbProfile;
        protected bool stampaPrezzi;
        private bool zpl;

        /// <summary>
        /// La scelta della stampante, memorizzata per le stampe sulla porta 998.
        /// </summary>
        public virtual void SetupPrinter()
        {
            printerEngine = new ThermalDriver(false, null);
            printerEngine.SelectPrinter(true);
            printerEngine.ShutDown();
        }

        public virtual void Initialize(string pathDbOne, string pathDbProfile, string driver)
        {
            this.pathDbProfile = pathDbProfile;
            parametriAz = new ParametriAz(pathDbProfile);
            zpl = string.Compare(driver, "driver:zpl", true) == 0;
        }

        public void PrintDoc(DataSet ds, string rowDatatableName, string subrowDatatableName, int PrintPort)
        {
            printerEngine = NewDriver(PrintPort);
            PrintDocCore(ds, rowDatatableName, subrowDatatableName, PrintPort);
        }

        public void PrintPag(DataSet ds, string rowDatatableName, int PrintPort)
        {
            printerEngine = NewDriver(PrintPort);
            PrintPagCore(ds, rowDatatableName, PrintPort);
        }

        public void PrintDiVers(DataSet ds, int PrintPort)
        {
            printerEngine = NewDriver(PrintPort);
            PrintDiVersCore(ds, PrintPort);
        }

        private ThermalDriver NewDriver(int PrintPort)
        {
            return new ThermalDriver(zpl, PrintPort == -1 ? Console.Error : null);
        }

        protected abstract void PrintDocCore(DataSet ds, string rowDatatableName, string subrowDatatableName, int PrintPort);

        protected abstract void PrintPagCore(DataSet ds, string rowDatatableName, int PrintPort);

        protected abstract void PrintDiVersCore(DataSet ds, int PrintPort);

        /// <summary>
        /// Testo allineato a destra su x.
        /// </summary>
        protected void RightAlign(ThermalDriver driver, string text, int x, int y)
        {
            driver.DrawTextRight(text, x, y);
        }

        /// <summary>
        /// Importo allineato a destra su x, e.g. 1,234.50.
        /// </summary>
        protected void RightAlign(ThermalDriver driver, decimal value, int x, int y)
        {
            driver.DrawTextRight(value.ToString("###,##0.00"), x, y);
        }

        protected void RightAlign(ThermalDriver driver, int value, int x, int y)
        {
            driver.DrawTextRight(value.ToString(), x, y);
        }

        /// <summary>
        /// Stampa quanto del testo sta nella larghezza data e restituisce i caratteri stampati.
        /// </summary>
        protected int DrawText(string text, int x, int y, int width)
        {
            int chars = Math.Min(text.Length, (int)(width / printerEngine.CharWidth));
            printerEngine.DrawText(text.Substring(0, chars), x, y);
            return chars;
        }
    }
}
