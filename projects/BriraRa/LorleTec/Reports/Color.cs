namespace LorleTec.Reports
{
	/// <summary>
	/// Colore ARGB (equivalente a System.Drawing.Color); Empty is all zeros, transparent black.
	/// </summary>
	public struct Color
	{
		private byte a, r, g, b;

		public byte A { get { return a; } }
		public byte R { get { return r; } }
		public byte G { get { return g; } }
		public byte B { get { return b; } }

		/// <summary>
		/// From a packed 0xAARRGGBB value, e.g. 0xFFFF0000 is opaque red.
		/// </summary>
		public static Color FromArgb(uint argb)
		{
			Color color = new Color();
			color.a = (byte)(argb >> 24);
			color.r = (byte)(argb >> 16);
			color.g = (byte)(argb >> 8);
			color.b = (byte)argb;
			return color;
		}
	}
}
