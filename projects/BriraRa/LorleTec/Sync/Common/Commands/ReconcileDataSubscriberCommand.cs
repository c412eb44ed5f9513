using System;
using LorleTec.Core;

namespace LorleTec.Sync.Common.Commands
{
    /// <summary>
    /// Applica sul dispositivo le righe ricevute dal publisher, la cui copia vince sempre: la
    /// tabella può risolvere il conflitto per prima, poi valgono le regole qui sotto.
    /// </summary>
    public class ReconcileDataSubscriberCommand : ReconcileDataCommand
    {
        public ReconcileDataSubscriberCommand(SyncSessionBase session, string transactionId, TableFile tableFile)
            : base(session, transactionId, tableFile)
        {
        }

        /// <summary>
        /// Un inserimento che trova la riga già presente la aggiorna per Guid; un aggiornamento
        /// che non trova la versione attesa aggiorna per Guid e, se la riga non c'è, la inserisce;
        /// una cancellazione di una riga che non c'è è accettata. Al terzo tentativo sulla stessa
        /// riga il conflitto (codice 300) viene registrato e la riga lasciata com'è.
        /// </summary>
        protected override void ResolveRowConflict(ReconcileDataOperation operation, ReconcileRowContext context, Exception innerException)
        {
            if (tableFile != null && ((IReconcileData)tableFile).ResolveRowConflict(operation, context, innerException))
                return;

            resolveAttempt++;
            if (resolveAttempt > 2)
            {
                throw new SyncReconcileDataException(300,
                    Conversions.FormatEnum(typeof(ReconcileDataOperation), operation) + " aborted", context.Row, innerException);
            }

            switch (operation)
            {
                case ReconcileDataOperation.Init:
                case ReconcileDataOperation.Insert:
                    UpdateRow(context, WhereType.Guid);
                    break;

                case ReconcileDataOperation.Update:
                    if (innerException == null && resolveAttempt == 1)
                    {
                        UpdateRow(context, WhereType.Guid);
                    }
                    else
                    {
                        InsertRow(context);
                    }
                    break;

                case ReconcileDataOperation.Delete:
                    break;
            }
        }
    }
}
