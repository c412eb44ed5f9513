namespace LorleTec.Sync.Common
{
    /// <summary>
    /// Contatori delle righe di una tabella in una sincronizzazione.
    /// </summary>
    public class TableStatistics
    {
        public int RecordSended { get; set; }

        public int RecordReceived { get; set; }

        public int RecordConficted { get; set; }
    }
}
