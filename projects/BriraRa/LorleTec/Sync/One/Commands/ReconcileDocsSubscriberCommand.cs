/*
 * Reconciles document rows on the subscriber side of a sync session. ReconcileData builds a
 * ReconcileDocs helper over the table file and passes ElabTransact as the callback that receives
 * lists of rows. ElabTransact reads each row's operation code and record identity, then hands
 * them, with the row's table selection and columns, to the inherited ReconcileRow. Any exception
 * during reconciliation is rethrown as a SyncCommandException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LorleTec.Internal.Core;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Sync.Common;
using LorleTec.Sync.Common.Commands;

namespace LorleTec.Sync.One.Commands
{
    public class ReconcileDocsSubscriberCommand : ReconcileDataSubscriberCommand
    {
        public ReconcileDocsSubscriberCommand(SyncSessionBase session, string transactionId, TableFile tableFile)
            : base(session, transactionId, tableFile)
        { }


        protected override bool ReconcileData()
        {
            try
            {
                ReconcileDocs reconcile = new ReconcileDocs(tableFile);
                // session.IsInit is forwarded unchanged, and the boolean returned by
                // ReconcileWithTransact becomes the result of ReconcileData.
                return reconcile.ReconcileWithTransact(new ReconcileDocs.ElabTransactDelegate(ElabTransact), session.IsInit);
            }
            catch (Exception e)
            {
                // The message is kept and the original exception becomes the inner exception, so
                // callers see only SyncCommandException.
                throw new SyncCommandException(e.Message, e);
            }
        }


        private void ElabTransact(System.Collections.Generic.List<ReconcileDocs.DataRowIndex> transactRows)
        {
            byte syncOper;
            Guid syncGuidRec;
            long? syncVerRec;
            long? syncPrecVerRec;
            DataSelect dataSelect;

            foreach (ReconcileDocs.DataRowIndex di in transactRows)
            {
                // Resets the inherited resolveAttempt field before each row, so no value left by
                // the previous row carries into this one.
                resolveAttempt = 0;
                syncOper = di.Row.Field<byte>("SyncOper");
                // Insert rows carry their identity in Guid and VerRec, and the previous
                // version is taken to equal the current one. Other operations read the
                // SyncGuidRec, SyncVerRec and SyncPrecVerRec columns instead.
                if (syncOper == (byte)ReconcileDataOperation.Insert)
                {
                    syncGuidRec = di.Row.Field<Guid>("Guid");
                    syncVerRec = di.Row.Field<long?>("VerRec");
                    syncPrecVerRec = syncVerRec;
                }
                else
                {
                    syncGuidRec = di.Row.Field<Guid>("SyncGuidRec");
                    syncVerRec = di.Row.Field<long?>("SyncVerRec");
                    syncPrecVerRec = di.Row.Field<long?>("SyncPrecVerRec");
                }

                dataSelect = this.tableFile.DataHolder.DataSelects[di.TableName];
                // A false result from ReconcileRow ends the loop and leaves the remaining rows of
                // this list unprocessed, while the method itself still returns normally.
                if (!ReconcileRow((ReconcileDataOperation)syncOper, new ReconcileRowContext(dataSelect, di.Columns, di.Row, syncGuidRec, syncPrecVerRec, syncVerRec)))
                    break;
            }
        }
    }
}
