/*
 * Prints a report through the PrinterCE library, taking printer, paper and margin settings from an
 * XML configuration. LoadProperties reads the "printer" and "paper" sections into this engine's
 * fields and into the report's page size, margins and orientation. It writes into report, so
 * report must already be assigned, as the three-argument constructor does. PrintReport then opens
 * the printer with those fields and renders pages one at a time through a Renderer until the
 * report says it has no more.
 */
using System;
using System.Xml.XPath;
using System.Xml.Linq;
using FieldSoftware.PrinterCE_NetCF;
using System.Linq;
using System.IO;

namespace LorleTec.Reports
{
	public class PrintEngineCEWindowsForms : PrintEngine
	{
		private string licenseKey;
		
		private PrinterCE_Base.ORIENTATION orientation;
		private PrinterCE_Base.PAPER_SELECTION paperSize;

		private PrinterCE_Base.PRINTER printer;
		private PrinterCE_Base.PORT port;
		private PrinterCE_Base.PORT_SPEED portSpeed;

		public PrintEngineCEWindowsForms(string licenseKey)
		{
			this.licenseKey = licenseKey;
		}

		public PrintEngineCEWindowsForms(string licenseKey, Report report, IStorage storage) : this(licenseKey)
		{
			this.report = report;
			this.storage = storage;
			this.licenseKey = licenseKey;
		}

		protected override void PrintReport(Engine.PrintJobContext context)
		{
			PrinterCE printerHandle = new PrinterCE(default(PrinterCE.EXCEPTION_LEVEL), licenseKey);

            // All three connection settings still at their default value means no "type" entry was
            // loaded, so the printer is chosen through SelectPrinter instead of being set up
            // directly.
            if (printer == default(PrinterCE.PRINTER) && port == default(PrinterCE.PORT) && portSpeed == default(PrinterCE.PORT_SPEED))
            {
                printerHandle.SelectPrinter(true);
            }
            else
            {
                printerHandle.SetupPrinter(printer, port, portSpeed, true);
            }

            // Millimetres match the report's page sizes and margins, for example A4 as 210 by 297.
            printerHandle.ScaleMode = PrinterCE.MEASUREMENT_UNITS.UNITS_MM;
            if (paperSize == PrinterCE.PAPER_SELECTION.CUSTOM_SIZE)
            {
                printerHandle.SetupPaperCustom(orientation, report.PageWidth, report.PageHeight, report.MarginLeft, report.MarginTop, report.MarginRight, report.MarginBottom);
            }
            else
            {
                printerHandle.SetupPaper(paperSize, orientation, report.MarginLeft, report.MarginTop, report.MarginRight, report.MarginBottom);
            }

			// Render returning true means another page follows: a page break is issued and
			// storage.PageNumber advances before the next pass. A fresh Renderer is built each
			// pass, and its constructor sets millimetres again.
			while (report.Render(new Renderer(printerHandle), storage))
			{
				printerHandle.NewPage();
				storage.PageNumber++;
			}

			// EndDoc finishes the document before ShutDown releases the printer handle.
			printerHandle.EndDoc();
			printerHandle.ShutDown();
		}

		protected override void LoadProperties(XElement node)
		{
			XElement r;
			// Both a "printer" and a "paper" section are required; a missing one throws before any
			// setting changes.
			r = node.Descendants("printer").FirstOrDefault();
			if (r == null)
			{
				throw new Exception("Sebbene il file specificato sia un documento XML valido, non è un file di configurazione valido");
			}

			foreach (XElement n in r.Descendants())
			{
				switch (n.Name.LocalName.ToLower())
				{
					case "draft":
						break;
					case "type":
						// The value holds three integers separated by semicolons, for printer,
						// port and speed. For example, "1;2;3" sets printer 1, port 2 and speed 3.
						// Extra fields are ignored, and a non-numeric field makes int.Parse throw.
						string[] data = n.Attributes("value").First().Value.Split(';');
						if (data.Length < 3)
						{
							throw new Exception("Parametri stamapnte mancanti o non validi");
						}
						this.printer = (PrinterCE.PRINTER)int.Parse(data[0]);
						this.port = (PrinterCE.PORT)int.Parse(data[1]);
						this.portSpeed = (PrinterCE.PORT_SPEED)int.Parse(data[2]);
						break;
				}
			}


			XElement pp = node.Descendants("paper").FirstOrDefault();
			if (pp == null)
			{
				throw new Exception("Sebbene il file specificato sia un documento XML valido, non è un file di configurazione valido");
			}
			string paperName = string.Empty;
			foreach (XElement n in pp.Descendants())
			{
				switch (n.Name.LocalName.ToLower())
				{
					case "size":
						paperName = n.Attributes("value").First().Value;
						if (paperName.ToLower() == "custom")
						{
							// custom settings
							paperSize = PrinterCE.PAPER_SELECTION.CUSTOM_SIZE;
							report.PaperName = "Custom";
							// The leading "0" turns an empty attribute into 0: "" parses as 0 and
							// "150" as 150. A missing attribute still throws from First().
							report.PageHeight = int.Parse("0" + n.Attributes("height").First().Value);
							report.PageWidth = int.Parse("0" + n.Attributes("width").First().Value);
							break;
						}

						// Named sizes set the page dimensions in millimetres, and any other name
						// throws.
						switch (paperName.ToLower())
						{
							// A4
							case "a4":
								paperSize = PrinterCE.PAPER_SELECTION.A4;
								report.PageHeight = 297;
								report.PageWidth = 210;
								break;
							// B5
							case "b5":
								paperSize = PrinterCE.PAPER_SELECTION.B5;
								report.PageHeight = 257;
								report.PageWidth = 182;
								break;
							// Legal
							case "legal":
								paperSize = PrinterCE.PAPER_SELECTION.LEGAL;
								report.PageHeight = 356;
								report.PageWidth = 216;
								break;
							// Letter
							case "letter":
								paperSize = PrinterCE.PAPER_SELECTION.LETTER;
								report.PageHeight = 279;
								report.PageWidth = 216;
								break;

							default:
								throw new Exception("Formato carta non supportato dalla stampante");
						}
						break;
					case "margin":
						// All four attributes must be present, each parsed with the same "0"
						// prefix as the custom size.
						report.MarginTop = int.Parse("0" + n.Attributes("top").First().Value);
						report.MarginBottom = int.Parse("0" + n.Attributes("bottom").First().Value);
						report.MarginLeft = int.Parse("0" + n.Attributes("left").First().Value);
						report.MarginRight = int.Parse("0" + n.Attributes("right").First().Value);
						break;
					case "landscape":
						report.Landscape = bool.Parse(n.Attributes("value").First().Value);
						break;
				}
			}
			// Orientation is decided after the loop, so the order of the elements does not matter.
			// Without a "landscape" element, the report's existing Landscape value is used.
			this.orientation = report.Landscape ? PrinterCE.ORIENTATION.ORIENT_LANDSCAPE : PrinterCE.ORIENTATION.ORIENT_PORTRAIT;
			return;
		}

		protected override TextReader CreateReportStream(Report report)
		{
			return File.OpenText(report.TemplateFile);
		}
	}
}
