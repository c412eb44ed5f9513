/*
 * Deletes a transaction's temporary outbound folder, named by the transaction id under the
 * session's outbound temp path, returning true and rethrowing any failure as a sync command
 * exception.
 */
using System;
using System.IO;

namespace LorleTec.Sync.Common.Commands
{
    public class CleanUpTmpOutCommand : SyncCommandBase
    {
        public CleanUpTmpOutCommand(SyncSessionBase session, string transactionId) : base(session, transactionId)
        {
        }

        protected override bool ExecuteCommand()
        {
            try
            {
                string tmpOutFolder = Path.Combine(session.SessionTmpPathOut, transactionId);
                // Skipping a missing folder lets a repeated cleanup succeed instead of throwing.
                if (Directory.Exists(tmpOutFolder))
                {
                    Directory.Delete(tmpOutFolder, true);
                }

                return true;

            }
            catch (Exception e)
            {
                throw new SyncCommandException(e.Message, e);
            }
        }
    }
}
