using System;
using LorleTec.Core;
using LorleTec.Sync.Common;

namespace LorleTec.Sync.One.Commands
{
    public class LockDocumentsCommand : SyncCommandBase
    {
        public LockDocumentsCommand(SyncSessionBase session, string transactionId)
            : base(session, transactionId)
        {
        }

        protected override bool ExecuteCommand()
        {
            // On the device database (SQLite) nothing is locked, yet the command reports success.
            if (session.SQLType == SyncSessionBase.SQLTypeEnum.SQLite)
            {
                return true;
            }

            try
            {
                // Only state 1 moves to 2. Agents with NULL PrivDoc count as 0 and keep their
                // documents unlocked.
                const string SQL = "UPDATE DocTes SET SyncSta = 2 " +
                                    "WHERE Az = {0} AND SyncSta = 1 AND " +
                                    "EXISTS (SELECT * FROM TbAgenti " +
                                    "WHERE Az = DocTes.Az AND Cod = DocTes.ReplUid AND " +
                                    "(coalesce(PrivDoc, 0) = 1 OR coalesce(PrivDoc, 0) = 2))";

                var sql = string.Format(SQL, ((int)session.Az).ToSql());
                using (var cmd = session.CreateCommand(sql))
                {
                    cmd.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including from the update, reaches the caller as
                // SyncCommandException.
                throw new SyncCommandException(ex.Message, ex);
            }
        }
    }
}
