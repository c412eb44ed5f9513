/*
 * Reference-counts nested wait-cursor requests. The wait cursor is set on the first Show(true),
 * and the default returns only when matching Show(false) calls bring the count back to zero.
 */
using System.Windows.Forms;

namespace BriraRa
{
    public class WaitCursor
    {
        private static int count = 0;

        private WaitCursor()
        {
        }

        public static void Reset()
        {
            count = 0;
            Cursor.Current = Cursors.Default;
        }

        public static void Show(bool value)
        {
            if (value)
            {
                if (count == 0)
                    Cursor.Current = Cursors.WaitCursor;
                count++;
            }
            else
            {
                count--;
                // Extra Show(false) calls clamp the count at zero instead of going negative.
                if (count <= 0)
                {
                    count = 0;
                    Cursor.Current = Cursors.Default;
                }
            }
        }
    }
}
