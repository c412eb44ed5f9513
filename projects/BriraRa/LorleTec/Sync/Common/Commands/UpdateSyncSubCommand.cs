/*
 * Creates or refreshes a subscriber's subscription for one table or table group and leaves the
 * session marked subscribed. On SQL Server only, ExecuteCommand first probes whether SysSyncSub
 * has the UserAgent and DataPartId columns. It then asks IsSubscribed whether a SysSyncSub row
 * exists for the subscriber. An existing row is updated, with the expiry extended on receive and
 * the table's state row reset when the session is initializing. Otherwise a SysSyncSub row and a
 * SysSyncSubState row with last id 0 are inserted. Any failure is rethrown as
 * SyncCommandException.
 */
using System;
using System.Data;
using LorleTec.Core;
using LorleTec.Core.Data;
using LorleTec.Core.Extensions;
using LorleTec.Internal.Core.Data;

namespace LorleTec.Sync.Common.Commands
{
    public class UpdateSyncSubCommand : SyncCommandBase
    {
        /// <summary>
        /// Decides whether the update also extends an expired DataScad; only Receive does.
        /// </summary>
        private SyncTransactionDirection direction;

        public UpdateSyncSubCommand(SyncSessionBase session, string transactionId, TableFilesGroup tableFilesGroup, SyncTransactionDirection direction)
            : base(session, transactionId, tableFilesGroup)
        {
            this.direction = direction;
        }

        public UpdateSyncSubCommand(SyncSessionBase session, string transactionId, TableFile tableFile, SyncTransactionDirection direction)
            : base(session, transactionId, tableFile)
        {
            this.direction = direction;
        }

        #region implementazioni SyncCommandBase

        protected override bool ExecuteCommand()
        {
            try
            {
                string syncSubTable = tableFilesGroup == null ? tableFile.Name : tableFilesGroup.SyncSubTabella;
                string sqlCmd;
                // Stays false on other SQL types, so their statements never reference UserAgent or
                // DataPartId.
                var dataPartId = false;
                if (session.SQLType == SyncSessionBase.SQLTypeEnum.SQLServer)
                {
                    try
                    {
                        // A top 0 select returns no rows but still fails if either column is
                        // missing, which is how their presence is detected.
                        sqlCmd = "select top 0 UserAgent, DataPartId from SysSyncSub";
                        using (IDbCommand command = session.CreateCommand(sqlCmd))
                        {
                            command.ExecuteNonQuery();
                        }

                        dataPartId = true;
                    }
                    catch (Exception ex)
                    {
                        // Only an invalid-column error means the columns are absent; any other
                        // error propagates.
                        if (!session.IsInvalidColumnNameException(ex))
                        {
                            throw;
                        }
                    }
                }

                if (IsSubscribed())
                {
                    #region modifica

                    // The placeholders are filled below in a fixed order: {0} now, {1} subscriber
                    // uid, {2} the maximum SQL date, {3} part id, {4} today's date, {5} user
                    // agent, {6} data part id. Indexes the text does not use are ignored by
                    // string.Format.
                    sqlCmd = "update SysSyncSub set DataMod = {0}, UidMod = {1}";
                    if (direction == SyncTransactionDirection.Receive)
                    {
                        // On receive, an expiry earlier than today is pushed to the maximum date
                        // and a still-valid expiry is kept. An expiry of yesterday becomes
                        // SqlDateMax, while one next month stays as it is.
                        sqlCmd += " ,DataScad = case when DataScad < {4} then {2} else DataScad end";
                    }

                    if (dataPartId)
                    {
                        sqlCmd += " ,UserAgent = {5}, DataPartId = {6}";
                    }

                    sqlCmd += " where PartId = {3}";
                    sqlCmd = string.Format(sqlCmd,
                        DateTime.Now.ToSql(),
                        session.SubscriberUid.ToSql(),
                        SqlLiterals.SqlDateMax.ToSqlDateOnly(),
                        session.SubscriberPartId.ToSql(),
                        DateTime.Now.ToSqlDateOnly(),
                        session.UserAgent.ToSql(),
                        session.DataPartId.ToSql());

                    using (IDbCommand command = session.CreateCommand(sqlCmd))
                    {
                        command.ExecuteNonQuery();
                    }

                    // During initialization the table's last synced id is reset to 0 and its sync
                    // date set to DataSync. The statement changes nothing if no state row exists
                    // for this table.
                    if (session.IsInit)
                    {
                        sqlCmd = string.Format(
                            "update SysSyncSubState set DataMod = {0}, UidMod = {1}, UltSyncDataId = {2}, UltDataSync = {3} where PartId = {4} and Tabella = {5}",
                            DateTime.Now.ToSql(), 
                            session.SubscriberUid.ToSql(), 
                            0.ToSql(),
                            session.DataSync.ToSql(), 
                            session.SubscriberPartId.ToSql(), 
                            syncSubTable.ToSql());

                        using (IDbCommand command = session.CreateCommand(sqlCmd))
                        {
                            command.ExecuteNonQuery();
                        }
                    }

                    #endregion
                }
                else
                {
                    #region inserimento

                    // Both inserts use parameters rather than formatted text. The two branches
                    // differ only in the UserAgent and DataPartId columns, which are written only
                    // when the probe found them.
                    using (IDbCommand command = session.CreateCommand(""))
                    {
                        if (dataPartId)
                        {
                            command.CommandText = "insert into SysSyncSub (PubId, PartId, StaRec, DataIns, DataMod, UidIns, UidMod, DataScad, Guid, UserAgent, DataPartId) values (@PubId, @PartId, 0, @DataIns, @DataMod, @UidIns, @UidMod, @DataScad, @Guid, @UserAgent, @DataPartId)";
                            command.AddParameter("@PubId", DbType.Int16).Value = session.Az;
                            command.AddParameter("@PartId", DbType.String).Value = session.SubscriberPartId;
                            command.AddParameter("@DataIns", DbType.DateTime).Value = DateTime.Now;
                            command.AddParameter("@DataMod", DbType.DateTime).Value = DateTime.Now;
                            command.AddParameter("@UidIns", DbType.String).Value = session.SubscriberUid;
                            command.AddParameter("@UidMod", DbType.String).Value = session.SubscriberUid;
                            // A new subscription gets the maximum date as its expiry.
                            command.AddParameter("@DataScad", DbType.DateTime).Value = SqlLiterals.SqlDateMax.Date;
                            command.AddParameter("@Guid", DbType.Guid).Value = Guid.NewGuid();
                            // A null user agent is stored as an empty string.
                            command.AddParameter("@UserAgent", DbType.String).Value = session.UserAgent ?? "";
                            command.AddParameter("@DataPartId", DbType.String).Value = session.DataPartId;
                        }
                        else
                        {
                            command.CommandText =
                                "insert into SysSyncSub (PubId, PartId, StaRec, DataIns, DataMod, UidIns, UidMod, DataScad, Guid) values (@PubId, @PartId, 0, @DataIns, @DataMod, @UidIns, @UidMod, @DataScad, @Guid)";
                            command.AddParameter("@PubId", DbType.Int16).Value = session.Az;
                            command.AddParameter("@PartId", DbType.String).Value = session.SubscriberPartId;
                            command.AddParameter("@DataIns", DbType.DateTime).Value = DateTime.Now;
                            command.AddParameter("@DataMod", DbType.DateTime).Value = DateTime.Now;
                            command.AddParameter("@UidIns", DbType.String).Value = session.SubscriberUid;
                            command.AddParameter("@UidMod", DbType.String).Value = session.SubscriberUid;
                            command.AddParameter("@DataScad", DbType.DateTime).Value = SqlLiterals.SqlDateMax.Date;
                            command.AddParameter("@Guid", DbType.Guid).Value = Guid.NewGuid();
                        }

                        command.ExecuteNonQuery();
                    }

                    // The new subscription starts with a state row for this table at last id 0,
                    // stamped with DataSync.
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
                        command.AddParameter("@UltSyncDataId", DbType.Int64).Value = 0;
                        command.AddParameter("@UltDataSync", DbType.DateTime).Value = session.DataSync;
                        command.AddParameter("@Guid", DbType.Guid).Value = Guid.NewGuid();
                        command.ExecuteNonQuery();
                    }

                    #endregion
                }

                // Set on both paths only after their statements succeed; an exception skips it.
                session.Subscribed = true;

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
        /// ExecuteScalar yields null when no row matches, so any matched row, whatever its PartId
        /// value, counts as subscribed.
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
