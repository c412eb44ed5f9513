/*
 * Command that sets Transact to the current server time on every SyncQueue row whose DbUidIns
 * matches this session's data part and whose Transact is still null. It returns true after the
 * update and turns any failure into a SyncCommandException.
 */
using LorleTec.Core;

namespace LorleTec.Sync.Common.Commands
{
    public class UpdateSyncQueueTransactCommand : SyncCommandBase
    {
        public UpdateSyncQueueTransactCommand(SyncSessionBase session, string transactionId) : base(session, transactionId)
        {
        }

        protected override bool ExecuteCommand()
        {
            try
            {
                // Rows that already have Transact set are skipped, so earlier stamps stay as they
                // are. A DataPartId of 7 matches DbUidIns 'Mobile-7'.
                var commandText = $"UPDATE SyncQueue SET Transact = getdate() WHERE DbUidIns = {("Mobile-" + session.DataPartId).ToSql()} AND Transact is null";
                using (var command = session.CreateCommand(commandText))
                {
                    command.ExecuteNonQuery();
                }

                return true;
            }
            catch (System.Exception ex)
            {
                throw new SyncCommandException(ex.Message, ex);
            }
        }
    }
}
