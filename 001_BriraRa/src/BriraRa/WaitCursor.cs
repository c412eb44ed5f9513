namespace BriraRa;

using System.Windows.Forms;

/// <summary>
/// Reference-counted busy cursor: nested Show(true) calls keep the hourglass until the same number
/// of Show(false) calls arrive.
/// </summary>
public class WaitCursor
{
    private static int count;

    private WaitCursor()
    {
    }

    /// <summary>
    /// Clears any unbalanced nesting, for example after an exception skipped a Show(false).
    /// </summary>
    public static void Reset()
    {
        count = 0;
        Cursor.Current = Cursors.Default;
    }

    /// <summary>
    /// Show hourglass mouse cursor
    /// </summary>
    /// <param name="value">
    /// If <see langword="true"/> show hourglass; after <see langword="false"/>
    /// parameter show normal mouse cursor.
    /// </param>
    public static void Show(bool value)
    {
        if (value)
        {
            // Only the first of several nested calls changes the cursor.
            if (WaitCursor.count == 0)
                Cursor.Current = Cursors.WaitCursor;
            WaitCursor.count += 1;
        }
        else
        {
            WaitCursor.count -= 1;
            // An extra Show(false) clamps the count at zero instead of going negative, so a later
            // Show(true) still shows the hourglass.
            if (WaitCursor.count <= 0)
            {
                WaitCursor.count = 0;
                Cursor.Current = Cursors.Default;
            }
        }
    }
}
