/*
 * Drawing target for report output: aligned text in a rectangle, lines, rectangles, and images
 * given by file name or raw bytes.
 */
namespace LorleTec.Reports {
    public interface IRender {
        void DrawString(string s, Font font, Color color, Rectangle rect, StringAlignment alignment);
        void DrawLine(float width, Color color, Point pt1, Point pt2);
        void DrawRectangle(float width, Color color, Rectangle rect);
        void DrawImage(string filename, Rectangle destrect);
        void DrawImage(byte[] data, Rectangle destrect);
    }
}
