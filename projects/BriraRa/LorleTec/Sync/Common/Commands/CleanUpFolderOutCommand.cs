/*
 * Recursively deletes the session's outgoing folder and this transaction's subfolder of the
 * temporary outgoing folder, returning true on success and rethrowing any failure as a
 * SyncCommandException.
 */
using System;
using System.IO;

namespace LorleTec.Sync.Common.Commands
{
    public class CleanUpFolderOutCommand : SyncCommandBase
    {
        public CleanUpFolderOutCommand(SyncSessionBase session, string transactionId) : base(session, transactionId)
        {
        }

        protected override bool ExecuteCommand()
        {
            try
            {
                string path1 = this.session.SessionPathOut;
                string path2 = System.IO.Path.Combine(this.session.SessionTmpPathOut, this.transactionId);

                // Checking existence first makes an already missing folder a no-op rather than an
                // error.
                if (System.IO.Directory.Exists(path1))
                {
                    System.IO.Directory.Delete(path1, true);
                }

                if (System.IO.Directory.Exists(path2))
                {
                    System.IO.Directory.Delete(path2, true);
                }

                return true;
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception.
                throw new SyncCommandException(ex.Message, ex);
            }
        }
    }
}
