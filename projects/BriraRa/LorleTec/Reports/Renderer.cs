/*
 * Adapts the report's drawing calls to a PrinterCE handle in millimetre units. Colours are packed
 * into a System.Drawing.Color, text gets a font and justification before it is drawn, and image
 * bytes go through a temporary file because DrawPicture is given a file name.
 */
using System.IO;
using FieldSoftware.PrinterCE_NetCF;

namespace LorleTec.Reports
{
	internal class Renderer : IRender
	{
		private PrinterCE context;

		public Renderer(PrinterCE context)
		{
			this.context = context;
			this.context.ScaleMode = PrinterCE.MEASUREMENT_UNITS.UNITS_MM;
		}

		#region IRender Membri di

		public PrinterCE Context
		{
			get { return context; }
			set { context = value; }
		}

		public void DrawString(string s, Font font, Color color, Rectangle rect, StringAlignment alignment)
		{
			// Channels pack as ARGB: A 255, R 16, G 32, B 48 gives 0xFF102030.
			System.Drawing.Color pixelColor = System.Drawing.Color.FromArgb((color.A << 24) + (color.R << 16) + (color.G << 8) + color.B);
			context.ForeColor = pixelColor;

			context.FontName = font.Name;
			// Fractional sizes are truncated, so 10.7 becomes 10.
			context.FontSize = (int)font.Size;

			int x = rect.X;
			// Every alignment other than Center is drawn left-justified from rect.X.
			switch (alignment)
			{
				case StringAlignment.Center:
					context.JustifyHoriz = PrinterCE.JUSTIFY_HORIZ.JUSTIFY_HORIZ_CENTER;
					// PrinterCE centres the text on x, so x is the middle of the field.
					x = rect.X + rect.Width / 2;
					break;
				default:
					context.JustifyHoriz = PrinterCE.JUSTIFY_HORIZ.JUSTIFY_HORIZ_LEFT;
					break;
			}

			context.DrawText(s, x, rect.Y);
		}

		public void DrawLine(float width, Color color, Point pt1, Point pt2)
		{
			// A width of 0 keeps whatever DrawWidth an earlier call left on the shared handle.
			if (width != 0)
				context.DrawWidth = width;
			System.Drawing.Color pixelColor = System.Drawing.Color.FromArgb((color.A << 24) + (color.R << 16) + (color.G << 8) + color.B);
			context.DrawLine(pt1.X, pt1.Y, pt2.X, pt2.Y, pixelColor);
		}

		public void DrawRectangle(float width, Color color, Rectangle rect)
		{
			if (width != 0)
				context.DrawWidth = width;
			System.Drawing.Color pixelColor = System.Drawing.Color.FromArgb((color.A << 24) + (color.R << 16) + (color.G << 8) + color.B);
			// DrawRect takes two corners, so a rect at (10,20) sized 30 by 40 becomes (10,20) to
			// (40,60).
			context.DrawRect(rect.X, rect.Y, rect.X + rect.Width, rect.Y + rect.Height, pixelColor);
		}

		public void DrawImage(string filename, Rectangle destrect)
		{
			context.DrawPicture(filename, destrect.X, destrect.Y, destrect.Width, destrect.Height, false);
		}

		public void DrawImage(byte[] data, Rectangle destrect)
		{
			bool success = false;
			string tempFilename = Path.GetTempFileName();
			try
			{
				using (FileStream fs = File.OpenWrite(tempFilename))
				{
					using (BinaryWriter bw = new BinaryWriter(fs))
					{
						bw.Write(data, 0, data.Length);
						// success is set only after the whole buffer is written. If the write
						// throws, nothing is drawn and the exception propagates after cleanup.
						success = true;
					}
				}

				if (success)
					context.DrawPicture(tempFilename, destrect.X, destrect.Y, destrect.Width, destrect.Height, false);
			}
			finally
			{
				try
				{
					// The temp file is deleted whether or not drawing succeeded, and a failed
					// delete is ignored.
					File.Delete(tempFilename);
				}
				catch
				{ }
			}
		}

		#endregion
	}
}
