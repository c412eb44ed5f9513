/*
 * Command that bundles a transaction's *.archive files from its temporary folder and moves the
 * results to the session's outgoing folder. It builds a chain of a compress step, then a split
 * step, then a hash step, and runs it with compress.Execute. Only if that returns true are the
 * resulting pieces moved, and that status is also the command's result.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;

namespace LorleTec.Sync.Common.Commands
{
    public class PublishArchiveCommand : SyncCommandBase
    {
        public PublishArchiveCommand(SyncSessionBase session, string transactionId) : base(session, transactionId)
        {
        }

        protected override bool ExecuteCommand()
        {
            try
            {
                var outPath = session.SessionPathOut;
                var tmpPublishPath = Path.Combine(session.SessionTmpPathOut, transactionId);

                // Only bare file names are passed on, relative to tmpPublishPath, which is also
                // given to the compress step.
                var fileList = Directory.GetFiles(tmpPublishPath, "*.archive")
                    .Select(f =>
                    {
                        f = Path.GetFileName(f);
                        return f;
                    }).ToArray();

                var compressFile = Path.Combine(tmpPublishPath, transactionId + ".compress");
                var compress = new CompressFilesCommand(compressFile, tmpPublishPath, fileList);

                // SetNext returns the command it was given, so the hash step is linked after the
                // split step, not after compress.
                var nextCommand = compress.SetNext(new SplitFileCommand(session, transactionId, compressFile));
                nextCommand.SetNext(new HashFilesCommand(tmpPublishPath, transactionId + ".compress_??"));
                var executeStatus = compress.Execute();

                if (executeStatus)
                {
                    // Only files named transactionId, then an underscore, then anything, ending in
                    // .compress_ and two characters are moved. For transaction T1,
                    // T1_a.compress_01 matches, but T1.compress does not.
                    foreach (string f in Directory.GetFiles(tmpPublishPath, transactionId + "_*.compress_??"))
                    {
                        var fileName = Path.GetFileName(f);
                        // File.Move throws if a file with that name is already in outPath, and the
                        // catch below turns that into a SyncCommandException.
                        @File.Move(f, Path.Combine(outPath, fileName));
                    }
                }

                return executeStatus;
            }
            catch (Exception ex)
            {
                throw new SyncCommandException(ex.Message, ex);
            }
        }
    }
}
