/*
 * Mutable value type holding an integer position and size; Empty has every field zero. Being a
 * struct, each assignment yields an independent copy.
 */
namespace LorleTec.Reports
{
    public struct Rectangle
    {
	    public static readonly Rectangle Empty =
		    new Rectangle();

        private int x, y;
        private int width, height;

        public int X { get { return x; } set { x = value; } }
        public int Y { get { return y; } set { y = value; } }
        public int Width { get { return width; } set { width = value; } }
        public int Height { get { return height; } set { height = value; } }

        public Rectangle(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

    }
}
