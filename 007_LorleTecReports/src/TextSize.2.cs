namespace LorleTec.Reports
{
	/// <summary>
	/// dimensioni testo
	/// </summary>
	public struct TextSize
	{
		/// <summary>
		/// costruttore
		/// </summary>
		/// <param name="width">larghezza stringa</param>
		/// <param name="height">altezza stringa</param>
		/// <param name="visibles">numero caratteri visualizzabili</param>
		public TextSize(int width, int height, int visibles)
		{
			this.width = width;
			this.height = height;
			this.visibles = visibles;
		}

		private int width;
		public int Width {
			get{return this.width;}
			set
			{
				this.width = value;
			}
		}

		private int height;
		public int Height {
			get{return this.height;}
			set
			{
				this.height = value;
			}
		}

		private int visibles;
		public int Visibles {
			get{return this.visibles;}
			set
			{
				this.visibles = value;
			}
		}
	}
}
