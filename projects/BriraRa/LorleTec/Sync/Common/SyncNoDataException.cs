using System;

namespace LorleTec.Sync.Common
{
    /// <summary>
    /// Indica che non ci sono dati: nessuna risposta dal server o niente da inviare.
    /// </summary>
    public class SyncNoDataException : SyncCommandException
    {
        public SyncNoDataException() : this("No data") { }
        public SyncNoDataException(string message) : base(message) { }
        public SyncNoDataException(string message, Exception innerException) : base(message, innerException) { }
    }
}
