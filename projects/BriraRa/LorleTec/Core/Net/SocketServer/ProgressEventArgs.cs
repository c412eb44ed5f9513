using System;

namespace LorleTec.Core.Net.SocketServer
{
    /// <summary>
    /// Utilizzato per segnalare il progesso di invio o ricezione di messaggi
    /// </summary>
    public class ProgressEventArgs: EventArgs
    {
        /// <summary>
        /// Numero di byte inviati o ricevuti finora
        /// </summary>
        public long Count { get; private set; }
        /// <summary>
        /// Numero di byte totali previsti
        /// </summary>
        public long Received { get; private set; }

        /// <summary>
        /// Crea una nuova istanza
        /// </summary>
        /// <param name="count">Numero di byte inviati o ricevuti finora</param>
        /// <param name="received">Numero di byte totali previsti</param>
        public ProgressEventArgs(long count, long received)
        {
            this.Count = count;
            this.Received = received;
        }
    }
}
