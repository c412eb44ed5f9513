using System;

namespace LorleTec.Sync.Common.Diagnostic
{
    /// <summary>
    /// Messaggio diagnostico di una sessione: Sender è l'oggetto che lo ha prodotto.
    /// </summary>
    public class DiagnosticEventArgs : EventArgs
    {
        public DiagnosticEventArgs(object sender, string message)
        {
            Sender = sender;
            Message = message;
        }

        public object Sender { get; private set; }

        public string Message { get; private set; }
    }
}
