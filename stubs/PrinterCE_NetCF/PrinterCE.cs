// Stand-in for FieldSoftware's PrinterCE (page printer of the PrinterCE_NetCF SDK): it writes each
// page, text, line, rectangle and picture to the port's file, as PrinterCE_Base.cs describes.
using System;
using System.Drawing;
using System.IO;

namespace FieldSoftware.PrinterCE_NetCF
{
	/// <summary>
	/// Stand-in: a page printer writing what it would print to the file of its port.
	/// </summary>
	public class PrinterCE : PrinterCE_Base
	{
		private PRINTER printer;
		private PORT port;
		private PORT_SPEED portSpeed;
		private string paper = "";
		private int page;

		public PrinterCE()
		{
		}

		public PrinterCE(EXCEPTION_LEVEL exceptionLevel, string licenseKey) : base(exceptionLevel, licenseKey)
		{
		}

		public MEASUREMENT_UNITS ScaleMode { get; set; }

		public string FontName { get; set; } = "Courier New";

		public int FontSize { get; set; } = 10;

		public bool FontBold { get; set; }

		public bool FontItalic { get; set; }

		public Color ForeColor { get; set; } = Color.Black;

		public double DrawWidth { get; set; } = 0.2;

		public JUSTIFY_HORIZ JustifyHoriz { get; set; }

		/// <summary>
		/// There is no dialog here: the default printer is taken.
		/// </summary>
		public void SelectPrinter(bool showDialog)
		{
			SetupPrinter(PRINTER.DEFAULT, PORT.DEFAULT, PORT_SPEED.S_DEFAULT);
		}

		public void SetupPrinter(PRINTER printer, PORT port, PORT_SPEED portSpeed, bool highQuality = false)
		{
			this.printer = printer;
			this.port = port;
			this.portSpeed = portSpeed;
			outputFile = OutputFileFor(port.ToString());
		}

		public void SetupPaper(PAPER_SELECTION paperSize, ORIENTATION orientation, double marginLeft, double marginTop, double marginRight, double marginBottom)
		{
			paper = string.Format("paper={0} {1} margins={2},{3},{4},{5}", paperSize, orientation,
				Number(marginLeft), Number(marginTop), Number(marginRight), Number(marginBottom));
		}

		public void SetupPaperCustom(ORIENTATION orientation, double width, double height, double marginLeft = 0, double marginTop = 0, double marginRight = 0, double marginBottom = 0)
		{
			paper = string.Format("paper={0} {1}x{2} {3} margins={4},{5},{6},{7}", PAPER_SELECTION.CUSTOM_SIZE, Number(width), Number(height), orientation,
				Number(marginLeft), Number(marginTop), Number(marginRight), Number(marginBottom));
		}

		/// <summary>
		/// Opens the document; drawing opens it too when this was not called.
		/// </summary>
		public void StartDoc()
		{
			if (page > 0)
				return;
			if (outputFile == null)
				outputFile = OutputFileFor(port.ToString());
			page = 1;
			Write(string.Format("document printer={0} port={1} speed={2} {3} units={4}\npage 1\n", printer, port, portSpeed, paper, ScaleMode));
		}

		public void NewPage()
		{
			StartDoc();
			page++;
			Write("page " + page + "\n");
		}

		public void EndDoc()
		{
			if (page == 0)
				return;
			Write("end document, " + page + " pages\n");
			page = 0;
		}

		public override void ShutDown()
		{
			EndDoc();
			base.ShutDown();
		}

		public void DrawText(string text, double x, double y, double width = 0)
		{
			StartDoc();
			string style = (FontBold ? "Bold " : "") + (FontItalic ? "Italic " : "");
			Write(string.Format("text {0},{1}{2} \"{3}\" {4} {5}{6} {7}: {8}\n", Number(x), Number(y), width > 0 ? " w=" + Number(width) : "",
				FontName, FontSize, style == "" ? "Regular " : style, JustifyHoriz.ToString().Substring("JUSTIFY_HORIZ_".Length), ColorText(ForeColor),
				(text ?? "").Replace("\r", "").Replace("\n", "\\n")));
		}

		public void DrawLine(double x1, double y1, double x2, double y2, Color color = default(Color))
		{
			StartDoc();
			Write(string.Format("line {0},{1} {2},{3} {4} {5}\n", Number(x1), Number(y1), Number(x2), Number(y2), Number(DrawWidth), ColorText(color)));
		}

		public void DrawRect(double x1, double y1, double x2, double y2, Color color = default(Color))
		{
			StartDoc();
			Write(string.Format("rect {0},{1} {2},{3} {4} {5}\n", Number(x1), Number(y1), Number(x2), Number(y2), Number(DrawWidth), ColorText(color)));
		}

		/// <summary>
		/// A width or height of 0 means the picture's own size.
		/// </summary>
		public void DrawPicture(string fileName, double x, double y, double width = 0, double height = 0, bool keepAspectRatio = false)
		{
			long size = new FileInfo(fileName).Length;
			StartDoc();
			Write(string.Format("picture {0},{1} {2}x{3} \"{4}\" {5} bytes\n", Number(x), Number(y), Number(width), Number(height), fileName, size));
		}

		/// <summary>
		/// An empty colour stands for ForeColor.
		/// </summary>
		private string ColorText(Color color)
		{
			if (color.IsEmpty)
				color = ForeColor;
			return "#" + color.ToArgb().ToString("X8");
		}
	}
}
