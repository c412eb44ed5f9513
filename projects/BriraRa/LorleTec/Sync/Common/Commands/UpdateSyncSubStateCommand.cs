/*
 * Records the outcome of a sync for one table or table group by writing the highest synced data id
 * and the sync date to the subscriber's SysSyncSubState row. The subscription itself must already
 * exist in SysSyncSub, or the command fails. The state row is updated first and inserted only when
 * the update touched no rows. A first sync for a table therefore creates the row, and later ones
 * overwrite it.
 */
using System;
using System.Data;
using LorleTec.Core;
using LorleTec.Core.Data;
using LorleTec.Core.Extensions;
using LorleTec.Internal.Core.Data;

namespace LorleTec.Sync.Common.Commands
{
    public class UpdateSyncSubStateCommand : SyncCommandBase
    {
        public UpdateSyncSubStateCommand(SyncSessionBase session, string transactionId, TableFilesGroup tableFilesGroup)
            : base(session, transactionId, tableFilesGroup)
        {
        }

        public UpdateSyncSubStateCommand(SyncSessionBase session, string transactionId, TableFile tableFile)
            : base(session, transactionId, tableFile)
        {
        }

        #region implementazioni SyncCommandBase

        protected override bool ExecuteCommand()
        {
            try
            {
                string syncSubTable = tableFilesGroup == null ? tableFile.Name : tableFilesGroup.SyncSubTabella;
                // The error thrown here passes through the catch below and is wrapped again in a
                // SyncCommandException with the same message.
                if (!IsSubscribed())
                {
                    throw new SyncCommandException(string.Format("Sottoscrizione non trovata per {0} - {1}",
                        session.SubscriberPartId, syncSubTable));
                }

                string sqlCmd = "";
                int records = 0;

                // Both the update and the fallback insert store session.MaxSyncDataId as
                // UltSyncDataId, which ReadSyncSubCommand later reads back as the previous id, and
                // DataSync as UltDataSync.
                sqlCmd += string.Format("update SysSyncSubState set DataMod = {0}, UidMod = {1}, UltSyncDataId = {2}, UltDataSync = {3} ",
                    DateTime.Now.ToSql(),
                    session.SubscriberUid.ToSql(),
                    session.MaxSyncDataId.ToSql(),
                    session.DataSync.ToSql());

                sqlCmd += string.Format("where PartId = {0} and Tabella = {1}",
                    session.SubscriberPartId.ToSql(),
                    syncSubTable.ToSql());

                using (IDbCommand command = session.CreateCommand(sqlCmd))
                {
                    records = command.ExecuteNonQuery();
                }

                // Zero affected rows means there is no state row yet for this part id and table,
                // so the insert creates it with the same values. Example: the first sync of a
                // table with MaxSyncDataId 120 updates nothing, then inserts a row with
                // UltSyncDataId 120.
                if (records == 0)
                {
                    sqlCmd =
                        "insert into SysSyncSubState (PartId, Tabella, StaRec, DataIns, DataMod, UidIns, UidMod, UltSyncDataId, UltDataSync, Guid) values (@PartId, @Tabella, 0, @DataIns, @DataMod, @UidIns, @UidMod, @UltSyncDataId, @UltDataSync, @Guid)";
                    using (IDbCommand command = session.CreateCommand(sqlCmd))
                    {
                        command.AddParameter("@PartId", DbType.String).Value = session.SubscriberPartId;
                        command.AddParameter("@Tabella", DbType.String).Value = syncSubTable;
                        command.AddParameter("@DataIns", DbType.DateTime).Value = DateTime.Now;
                        command.AddParameter("@DataMod", DbType.DateTime).Value = DateTime.Now;
                        command.AddParameter("@UidIns", DbType.String).Value = session.SubscriberUid;
                        command.AddParameter("@UidMod", DbType.String).Value = session.SubscriberUid;
                        command.AddParameter("@UltSyncDataId", DbType.Int64).Value = session.MaxSyncDataId;
                        command.AddParameter("@UltDataSync", DbType.DateTime).Value = session.DataSync;
                        command.AddParameter("@Guid", DbType.Guid).Value = Guid.NewGuid();
                        command.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new SyncCommandException(ex.Message, ex);
            }
        }

        #endregion

        #region interne

        /// <summary>
        /// ExecuteScalar returns null only when no SysSyncSub row matches the part id, so any
        /// matched row counts as subscribed.
        /// </summary>
        private bool IsSubscribed()
        {
            string sqlCmd = string.Format("select coalesce(PartId, '') from SysSyncSub where PartId = {0}",
                session.SubscriberPartId.ToSql());

            using (IDbCommand command = session.CreateCommand(sqlCmd))
            {
                object result = command.ExecuteScalar();
                return result != null;
            }
        }

        #endregion
    }
}
