/*
 * Makes sure the session's inbound folder and this transaction's temporary inbound folder, named
 * by the transaction id, both exist, returning true and rethrowing any failure as a sync command
 * exception.
 */
using System;
using System.IO;

namespace LorleTec.Sync.Common.Commands
{
    public class PrepareFolderInCommand : SyncCommandBase
    {
        public PrepareFolderInCommand(SyncSessionBase session, string transactionId) : base(session, transactionId)
        {
        }

        protected override bool ExecuteCommand()
        {
            try
            {
                string sessionPathIn = session.SessionPathIn;
                string tmpInFolder = Path.Combine(session.SessionTmpPathIn, transactionId);
                // CreateDirectory leaves an existing folder alone and builds missing parents, so
                // repeat runs succeed.
                Directory.CreateDirectory(sessionPathIn);
                Directory.CreateDirectory(tmpInFolder);

                return true;

            }
            catch (Exception e)
            {
                throw new SyncCommandException(e.Message, e);
            }
        }
    }
}
