/*
 * Settles row conflicts during publisher-side data reconciliation. The table file gets the first
 * chance to resolve each conflict; if it doesn't, the outcome depends on the operation. Insert and
 * init conflicts always throw. Updates and deletes are checked against the record's guid.
 */
using System;

namespace LorleTec.Sync.Common.Commands
{
  public class ReconcileDataPublisherCommand : ReconcileDataCommand
  {
    public ReconcileDataPublisherCommand(SyncSessionBase session, string transactionId, TableFile tableFile) : base(session, transactionId, tableFile)
    {
    }

    protected override void ResolveRowConflict(ReconcileDataOperation operation, ReconcileRowContext context, Exception innerException)
    {
      // If the table file's own handler returns true, the conflict is settled and none of the
      // default rules below run.
      if (tableFile != null && ((IReconcileData)tableFile).ResolveRowConflict(operation, context, innerException))
        return;

      switch (operation)
      {
        case  ReconcileDataOperation.Init:
        case  ReconcileDataOperation.Insert:
          throw new SyncReconcileDataException(100, "Insert failed", context.Row, innerException);

        case  ReconcileDataOperation.Update:
          // An update that reached this point without an exception is checked by guid. If the
          // record exists, the update is reported as failed; otherwise the row is logged as a
          // forced insert and inserted.
          if (innerException == null)
          {
            if (ExistsRecordByGuid(context.DataSelect.Name, context.WhereGuid))
            {
              throw new SyncReconcileDataException(200, "Update failed", context.Row);
            }
            
            LogConflict(new SyncReconcileDataException(1100, "Insert forced", context.Row));
            InsertRow(context);
          }
          else
          {
            throw new SyncReconcileDataException(100, "Insert failed", context.Row, innerException);
          }
          break;

        case  ReconcileDataOperation.Delete:
          // A delete is a conflict only if the record still exists by guid; a record that is
          // already gone is accepted silently.
          if (ExistsRecordByGuid(context.DataSelect.Name, context.WhereGuid))
          {
            throw new SyncReconcileDataException(200, "Delete failed", context.Row);
          }
          break;
      }
    }
  }
}
