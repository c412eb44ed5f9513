namespace LorleTec.Reports
{
	/// <summary>
	/// Font di un campo: nome e dimensione in punti (lo stile non è usato da chi disegna)
	/// </summary>
	public class Font
	{
		private string name;
		private float size;

		public Font(string name, float size, FontStyle style)
		{
			this.name = name;
			this.size = size;
		}

		public string Name
		{
			get { return this.name; }
		}

		public float Size
		{
			get { return this.size; }
		}
	}
}
