namespace LorleTec.Reports.Engine {
    /// <summary>
    /// Selects where output goes; PrintOptions defaults to Printer.
    /// </summary>
    public enum Destinations {
        Preview,
        Printer,
        /// <summary>
        /// MobilePrint's name for Preview.
        /// </summary>
        Screen = Preview
    }
}
