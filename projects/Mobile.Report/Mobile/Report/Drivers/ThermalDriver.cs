using System;
using System.IO;
using FieldSoftware.PrinterCE_NetCF;

namespace Mobile.Report.Drivers
{
    /// <summary>
    /// Il driver delle stampanti termiche: it drives PrinterCE, positions in millimetres. Printer,
    /// port and speed are given by name ("ZEBRA", "COM3", "19200"; "default" for the values stored
    /// by the printer setup). With the zpl driver the printer is driven as a Zebra whatever the
    /// stored printer is. With a debug writer nothing reaches the printer: what would be drawn is
    /// written there.
    /// </summary>
    public class ThermalDriver
    {
        private PrinterCE printer;
        private bool zpl;
        private TextWriter debug;

        public ThermalDriver(bool zpl, TextWriter debug)
        {
            this.zpl = zpl;
            this.debug = debug;
            printer = new PrinterCE();
            printer.ScaleMode = PrinterCE_Base.MEASUREMENT_UNITS.UNITS_MM;
        }

        public int FontSize
        {
            get { return printer.FontSize; }
            set { printer.FontSize = value; }
        }

        public bool FontBold
        {
            get { return printer.FontBold; }
            set { printer.FontBold = value; }
        }

        public bool FontItalic
        {
            get { return printer.FontItalic; }
            set { printer.FontItalic = value; }
        }

        /// <summary>
        /// Larghezza di un carattere in mm: the printer font is fixed pitch, 0.6 of its size.
        /// </summary>
        public double CharWidth
        {
            get { return FontSize * 0.6 * 25.4 / 72; }
        }

        public void SetupPrinter(string printerName, string port, string speed)
        {
            if (debug != null)
                return;
            PrinterCE_Base.PRINTER p = zpl ? PrinterCE_Base.PRINTER.ZEBRA : (PrinterCE_Base.PRINTER)Enum.Parse(typeof(PrinterCE_Base.PRINTER), printerName, true);
            printer.SetupPrinter(p,
                (PrinterCE_Base.PORT)Enum.Parse(typeof(PrinterCE_Base.PORT), port, true),
                (PrinterCE_Base.PORT_SPEED)Enum.Parse(typeof(PrinterCE_Base.PORT_SPEED), "S_" + speed, true));
        }

        /// <summary>
        /// La stampante scelta dall'utente (showDialog) o quella predefinita.
        /// </summary>
        public void SelectPrinter(bool showDialog)
        {
            if (debug == null)
                printer.SelectPrinter(showDialog);
        }

        public void SetupPaperCustom(PaperOrientation orientation, double width, double height)
        {
            printer.SetupPaperCustom(orientation == PaperOrientation.Landscape ? PrinterCE_Base.ORIENTATION.ORIENT_LANDSCAPE : PrinterCE_Base.ORIENTATION.ORIENT_PORTRAIT, width, height);
        }

        public void StartDoc()
        {
            if (debug == null)
                printer.StartDoc();
        }

        public void EndDoc()
        {
            if (debug == null)
                printer.EndDoc();
        }

        public void ShutDown()
        {
            if (debug == null)
                printer.ShutDown();
        }

        public void DrawText(string text, double x, double y)
        {
            if (debug != null)
                debug.WriteLine("{0},{1}: {2}", x, y, text);
            else
                printer.DrawText(text, x, y);
        }

        /// <summary>
        /// Testo allineato a destra: it ends at x.
        /// </summary>
        public void DrawTextRight(string text, double x, double y)
        {
            if (debug != null)
            {
                debug.WriteLine("{0},{1} right: {2}", x, y, text);
                return;
            }
            printer.JustifyHoriz = PrinterCE_Base.JUSTIFY_HORIZ.JUSTIFY_HORIZ_RIGHT;
            printer.DrawText(text, x, y);
            printer.JustifyHoriz = PrinterCE_Base.JUSTIFY_HORIZ.JUSTIFY_HORIZ_LEFT;
        }

        public void DrawLine(double x1, double y1, double x2, double y2)
        {
            if (debug != null)
                debug.WriteLine("{0},{1} - {2},{3}: line", x1, y1, x2, y2);
            else
                printer.DrawLine(x1, y1, x2, y2);
        }

        public void DrawPicture(string fileName, double x, double y)
        {
            if (debug != null)
                debug.WriteLine("{0},{1}: picture {2}", x, y, fileName);
            else
                printer.DrawPicture(fileName, x, y);
        }
    }
}
