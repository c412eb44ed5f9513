using System;

namespace LorleTec.Core.Net.SocketServer
{
    /// <summary>
    /// Cambiamento di stato dell'avanzamento
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Numero totale
        /// </summary>
        public long Count { get; private set; }

        /// <summary>
        /// Numero di elementi elaborati
        /// </summary>
        public long Received { get; private set; }

        /// <summary>
        /// Received out of Count items have been processed; no ratio is computed here, so a Count
        /// of 0 is left to the consumer.
        /// </summary>
        public ProgressEventArgs(long count, long received)
        {
            Count = count;
            Received = received;
        }
    }
}
