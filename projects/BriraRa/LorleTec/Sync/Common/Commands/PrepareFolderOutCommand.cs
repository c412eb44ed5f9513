/*
 * Command that creates the session's outgoing folder and a temporary folder for this transaction
 * under the session's temporary out path. It reports success by returning true and turns any
 * failure into a SyncCommandException.
 */
using System;

namespace LorleTec.Sync.Common.Commands
{
    public class PrepareFolderOutCommand : SyncCommandBase
    {
        public PrepareFolderOutCommand(SyncSessionBase session, string transactionId) : base(session, transactionId)
        {
        }

        protected override bool ExecuteCommand()
        {
            string result;
            // Set to an empty string first, so the catch can still use it in its message if
            // combining the path throws.
            string tmpFilesPath = "";
            try
            {
                result = session.SessionPathOut;
                tmpFilesPath = System.IO.Path.Combine(session.SessionTmpPathOut, transactionId);

                // Directory.CreateDirectory does nothing for a folder that already exists, so
                // running this again for the same transaction does not fail.
                System.IO.Directory.CreateDirectory(result);
                System.IO.Directory.CreateDirectory(tmpFilesPath);
                return true;

            }
            catch (Exception ex)
            {
                throw new SyncCommandException(string.Format("PrepareFolderOutCommand error {0}: {1}", tmpFilesPath, ex.Message), ex);
            }
        }
    }
}
