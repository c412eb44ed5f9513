namespace LorleTec.Reports {
    /// <summary>
    /// allineamento del testo 
    /// </summary>
    public enum StringAlignment {
        /// <summary>
        /// Text is aligned towards the left
        /// </summary>
        Left,
        /// <summary>
        /// Text is aligned towards the right
        /// </summary>
        Right,
        /// <summary>
        /// Text is aligned to the center
        /// </summary>
        Center,
        /// <summary>
        /// Text is aligned to the top
        /// </summary>
        Top,
        /// <summary>
        /// Text is aligned towards the bottom
        /// </summary>
        Bottom,
        /// <summary>
        /// Near has no comment of its own; the list mixes horizontal and vertical alignments.
        /// </summary>
        Near,
    }

    /// <summary>
    /// defize lo stile del font 
    /// </summary>
    [System.Flags]
    public enum FontStyle {
        /// <summary>
        /// Regular is zero, so it only means the absence of all other styles.
        /// </summary>
        Regular = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        Strikeout = 8
    }
}
