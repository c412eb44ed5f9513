namespace LorleTec.Reports
{
	/// <summary>
	/// Point
	/// </summary>
	public struct Point
	{
		/// <summary>
		/// empty point
		/// </summary>
		public static readonly Point Empty = new Point(0, 0);

		private int x;
		/// <summary>
		/// asse X
		/// </summary>
		public int X 
		{ 
			get{return this.x;}
			set
			{
				this.x = value;
			}
		}

		private int y;
		/// <summary>
		/// asse Y
		/// </summary>
		public int Y
		{
			get{return this.y;}
			set
			{
				this.y = value;
			}
		}

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="x">asse X</param>
		/// <param name="y">asse Y</param>
		public Point(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}
}
