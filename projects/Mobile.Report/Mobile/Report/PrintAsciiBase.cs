using System;
using System.Data;
using FieldSoftware.PrinterCE_NetCF;

namespace Mobile.Report
{
    /// <summary>
    /// Base dei layout per stampanti ad aghi (ascii) on preprinted forms: the layout sends text
    /// and commands through printerEngine, an AsciiCE made afresh for each print. A page is
    /// PAGE_LENGHT lines at 6 lines an inch, DETAIL_LENGHT of them for the document rows.
    /// </summary>
    public abstract class PrintAsciiBase : IReports
    {
        protected const int PAGE_LENGHT = 42;
        protected const int DETAIL_LENGHT = 20;

        /// <summary>ESC @: reset della stampante.</summary>
        protected const string CMD_INIT = "\x1B@";
        /// <summary>ESC C n: lunghezza pagina in righe.</summary>
        protected static readonly string CMD_PAGELENGHT = "\x1B" + "C" + (char)PAGE_LENGHT;
        /// <summary>SI: carattere compresso.</summary>
        protected const string CMD_COMPRESSO = "\x0F";

        protected AsciiCE printerEngine;
        protected ParametriAz parametriAz;
        protected bool stampaPrezzi;
        /// <summary>Stampa sulla porta di debug (-1): nothing reaches the printer.</summary>
        protected bool debugMode;

        /// <summary>
        /// Nothing to set up: an ascii printer is only a port.
        /// </summary>
        public virtual void SetupPrinter()
        {
        }

        public virtual void Initialize(string pathDbOne, string pathDbProfile, string driver)
        {
            parametriAz = new ParametriAz(pathDbProfile);
        }

        public void PrintDoc(DataSet ds, string rowDatatableName, string subrowDatatableName, int PrintPort)
        {
            printerEngine = new AsciiCE();
            PrintDocCore(ds, rowDatatableName, subrowDatatableName, PrintPort);
        }

        public void PrintPag(DataSet ds, string rowDatatableName, int PrintPort)
        {
            printerEngine = new AsciiCE();
            PrintPagCore(ds, rowDatatableName, PrintPort);
        }

        public void PrintDiVers(DataSet ds, int PrintPort)
        {
            printerEngine = new AsciiCE();
            PrintDiVersCore(ds, PrintPort);
        }

        protected abstract void PrintDocCore(DataSet ds, string rowDatatableName, string subrowDatatableName, int PrintPort);

        protected abstract void PrintPagCore(DataSet ds, string rowDatatableName, int PrintPort);

        protected abstract void PrintDiVersCore(DataSet ds, int PrintPort);

        protected void SendCommand(string command)
        {
            printerEngine.Text(command);
        }

        /// <summary>
        /// Avanza di n righe.
        /// </summary>
        protected void Avanza(int lines)
        {
            for (int i = 0; i < lines; i++)
                printerEngine.CrLf();
        }

        /// <summary>
        /// Salto pagina: al modulo successivo.
        /// </summary>
        protected void AvanzaPag()
        {
            printerEngine.FormFeed();
        }

        protected string Spazi(int n)
        {
            return new string(' ', n);
        }

        /// <summary>
        /// Il valore tagliato o riempito a length caratteri, allineato a sinistra (left) o a destra.
        /// </summary>
        protected string FormatField(string value, int length, bool left)
        {
            value = value ?? "";
            if (value.Length > length)
                value = value.Substring(0, length);
            return left ? value.PadRight(length) : value.PadLeft(length);
        }

        /// <summary>
        /// Due colonne: la prima larga width caratteri.
        /// </summary>
        protected string TwoColumns(string left, string right, int width)
        {
            return FormatField(left, width, true) + right;
        }
    }
}
