/*
 * Reads a subscriber's subscription record for one table or table group and copies what it finds
 * onto the shared session: whether it is subscribed, the subscription expiry date and the last
 * synchronized data id. ExecuteCommand runs one query, and when a row comes back it marks the
 * session subscribed and hands the reader to the virtual LoadData. The base LoadData applies the
 * expiry and forced-init rules, and the publisher and subscriber subclasses then read the last id.
 * When the session already forces an initialization, nothing is read and the session keeps its
 * current values.
 */
using System;
using System.Data;
using LorleTec.Core;
using LorleTec.Core.Archive;
using LorleTec.Core.Data;
using LorleTec.Core.Extensions;
using LorleTec.Internal.Core.Data;

namespace LorleTec.Sync.Common.Commands
{
    public abstract class ReadSyncSubCommand : SyncCommandBase
    {
        public ReadSyncSubCommand(SyncSessionBase session, string transactionId, TableFilesGroup tableFilesGroup)
            : base(session, transactionId, tableFilesGroup)
        {
        }

        public ReadSyncSubCommand(SyncSessionBase session, string transactionId, TableFile tableFile)
            : base(session, transactionId, tableFile)
        {
        }

        #region implementazioni SyncCommandBase

        protected override bool ExecuteCommand()
        {
            try
            {
                if (!session.ForceInit)
                {
                    // A group is looked up by its own subscription table name, a single file by
                    // its file name.
                    string syncSubTable = tableFilesGroup == null ? tableFile.Name : tableFilesGroup.SyncSubTabella;

                    // The left join keeps the subscription row even when no state row exists for
                    // this table, in which case column 0 (UltSyncDataId) is null; column 1 is the
                    // expiry date.
                    string sqlCmd = string.Format(
                        "select ss.UltSyncDataId, s.DataScad from SysSyncSub s left join SysSyncSubState ss on s.PartId = ss.PartId and ss.Tabella = {2} where s.PubId = {0} and s.PartId = {1}",
                        ((int)session.Az).ToSql(),
                        session.SubscriberPartId.ToSql(),
                        syncSubTable.ToSql());
                    using (IDbCommand command = session.CreateCommand(sqlCmd))
                    using (IDataReader dr = command.ExecuteReader())
                    {
                        // No row means no subscription for this publisher and subscriber, and
                        // Subscribed is left as it was.
                        if (dr.Read())
                        {
                            session.Subscribed = true;
                            LoadData(dr);
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new SyncCommandException(ex.Message, ex);
            }
        }

        protected virtual void LoadData(IDataReader dr)
        {
            // A null expiry leaves whatever DataScadSync the session already held, and the
            // comparison below then uses that value.
            if (!dr.IsDBNull(1))
            {
                session.DataScadSync = dr.GetDateTime(1);
            }

            // An expiry before the current sync date cancels the subscription. With the expiry a
            // day before DataSync, Subscribed becomes false and PrecSyncDataId becomes 0.
            if (session.DataScadSync < session.DataSync || session.ForceInit)
            {
                session.Subscribed = false;
                session.PrecSyncDataId = 0;
            }
        }

        #endregion
    }

    public class ReadPublisherSyncSubCommand : ReadSyncSubCommand
    {
        public ReadPublisherSyncSubCommand(SyncSessionBase session, string transactionId, TableFilesGroup tableFilesGroup)
            : base(session, transactionId, tableFilesGroup)
        {
        }

        public ReadPublisherSyncSubCommand(SyncSessionBase session, string transactionId, TableFile tableFile)
            : base(session, transactionId, tableFile)
        {
        }

        protected override void LoadData(IDataReader dr)
        {
            base.LoadData(dr);

            // This runs after the base reset, so a non-null last id here replaces the zero the
            // base may have just set. With Proto other than 0, the id is not taken from this
            // query.
            if (session.Proto == 0 && !dr.IsDBNull(0))
            {
                session.PrecSyncDataId = dr.GetInt64(0);
            }

            if (!session.ForceInit)
            {
                // If the table or group reports that an initialization is required, the
                // subscription is treated as absent and ForceInit is raised, which later commands
                // on the same session see.
                bool isInitRequired = tableFilesGroup == null ? tableFile.IsInitRequired(session, transactionId) : tableFilesGroup.IsInitRequired(session, transactionId);
                if (isInitRequired)
                {
                    session.Subscribed = false;
                    session.PrecSyncDataId = 0;
                    session.ForceInit = true;
                }
            }
        }
    }

    public class ReadSubscriberSyncSubCommand : ReadSyncSubCommand
    {
        public ReadSubscriberSyncSubCommand(SyncSessionBase session, string transactionId, TableFilesGroup tableFilesGroup)
            : base(session, transactionId, tableFilesGroup)
        {
        }

        public ReadSubscriberSyncSubCommand(SyncSessionBase session, string transactionId, TableFile tableFile)
            : base(session, transactionId, tableFile)
        {
        }

        protected override void LoadData(IDataReader dr)
        {
            base.LoadData(dr);

            // Unlike the publisher, the subscriber takes the last id whatever Proto is. As there,
            // a non-null value overrides a zero set by the base.
            if (!dr.IsDBNull(0))
            {
                session.PrecSyncDataId = dr.GetInt64(0);
            }
        }
    }
}
