/*
 * A width and height pair of doubles used to carry the measured size of a string; Empty is the
 * size with both dimensions at 0, useful as a starting or fallback value.
 */
namespace LorleTec.Reports
{
  /// <summary>
  /// Dimensione stringa (equivalente all'utilizzo di System.Drawing.SizeF)
  /// </summary>
  public struct TextSize
  {
    private double width;
    private double height;

    public double Width
    {
      get { return width; }
      set { width = value; }
    }

    public double Height
    {
      get { return height; }
      set { height = value; }
    }

    public TextSize(double width, double height)
    {
      this.width = width;
      this.height = height;
    }

    public static readonly TextSize Empty = new TextSize(0, 0);
  }
}
