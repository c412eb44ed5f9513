/*
 * Three sync commands for the incoming side that work on folders keyed by the transaction id: one
 * deletes its temporary extract folder, one builds and runs a hash-check, join and uncompress
 * chain, and one deletes the session folder along with that extract folder. Each one wraps any
 * failure in a SyncCommandException that keeps the original as the inner exception.
 */
using System;
using System.IO;

namespace LorleTec.Sync.Common.Commands
{
    public class CleanUpTmpInCommand : SyncCommandBase
    {
        public CleanUpTmpInCommand(SyncSessionBase session, string transactionId)
            : base(session, transactionId)
        { }

        /// <summary>
        /// Returns true whether or not the folder existed, so running it twice is harmless.
        /// </summary>
        protected override bool ExecuteCommand()
        {
            try
            {
                string tmpFolderPath = Path.Combine(this.session.SessionTmpPathIn, this.transactionId);

                if (Directory.Exists(tmpFolderPath))
                {
                    // Recursive delete is needed because a non-recursive Directory.Delete throws
                    // on a folder that still has content.
                    Directory.Delete(tmpFolderPath, true);
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new SyncCommandException(ex.Message, ex);
            }
        }
    }

    public class PrepareArchiveCommand : SyncCommandBase
    {
        public PrepareArchiveCommand(SyncSessionBase session, string transactionId)
            : base(session, transactionId)
        { }

        protected override bool ExecuteCommand()
        {
            try
            {
                string sessionPath = this.session.SessionPathIn;
                string extractPath = Path.Combine(this.session.SessionTmpPathIn, this.transactionId);
                // With transactionId "T1", the joined file is SessionPathIn/T1.compress and
                // extraction goes to SessionTmpPathIn/T1.
                string compressFilePath = Path.Combine(sessionPath, this.transactionId + ".compress");

                CheckHashFilesCommand branch1 = new CheckHashFilesCommand(sessionPath, "*_*.compress_??");
                // The chain is linked as hash check, then join, then uncompress, so uncompressing
                // follows joining.
                SyncCommandBase next = branch1.SetNext(new JoinFileCommand(this.session, transactionId, compressFilePath));
                next.SetNext(new UnCompressFileCommand(this.session, this.transactionId, compressFilePath, extractPath));

                // Only the head is started, and its result becomes this command's result.
                return branch1.Execute();
            }
            catch (Exception ex)
            {
                throw new SyncCommandException(ex.Message, ex);
            }
        }
    }

    public class CleanUpFolderInCommand : SyncCommandBase
    {
        public CleanUpFolderInCommand(SyncSessionBase session, string transactionId)
            : base(session, transactionId)
        { }

        protected override bool ExecuteCommand()
        {
            try
            {
                // This uses SessionPath, not SessionPathIn, so the whole session folder is
                // removed.
                string sessionPath = session.SessionPath;
                string extractPath = Path.Combine(this.session.SessionTmpPathIn, this.transactionId);

                if (Directory.Exists(sessionPath))
                {
                    Directory.Delete(sessionPath, true);
                }
                if (Directory.Exists(extractPath))
                {
                    Directory.Delete(extractPath, true);
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new SyncCommandException(ex.Message, ex);
            }
        }
    }
}
