namespace LorleTec.Reports {
    /// <summary>
    /// Tipologia di operazione effettuata
    /// </summary>
    public enum TotalOperations {
        /// <summary>
        /// Aggregate applied to a total field over its records.
        /// </summary>
        Sum,
        Count,
        Max,
        Min
    }
}
