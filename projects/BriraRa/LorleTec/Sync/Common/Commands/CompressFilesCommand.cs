/*
 * A sync command that writes the listed files into a new deflate-compressed zip archive. Each file
 * is found by combining sourcePath with its listed name, and that name is kept as the entry name.
 * Any exception is rethrown as a SyncCommandException that carries the original as its inner
 * exception.
 */
using LorleTec.Core.Archive;
using System;
using System.IO;

namespace LorleTec.Sync.Common.Commands
{
    public class CompressFilesCommand : SyncCommandBase
    {
        protected string zipFileName;
        protected string sourcePath;
        protected string[] sourceFilesName;

        public CompressFilesCommand(string zipFileName, string sourcePath, string[] sourceFilesName)
        {
            this.zipFileName            = zipFileName;
            this.sourcePath             = sourcePath;
            this.sourceFilesName        = sourceFilesName;
        }

        protected override bool ExecuteCommand()
        {
            try
            {
                string	completeFilePath;
                var     success             = true;

                // The archive is disposed at the end of the using block, before the method
                // returns. success is never set to false, so the method either returns true or
                // throws.
                using (var zip = ZipStorer.Create(zipFileName, ""))
                {
                    foreach (var item in sourceFilesName)
                    {
                        completeFilePath = Path.Combine(this.sourcePath, item);

                        zip.AddFile(ZipStorer.Compression.Deflate, completeFilePath, item, "");
                    }
                }

                return success;
            }
            catch (Exception ex)
            {
                throw new SyncCommandException(ex.Message, ex);
            }
        }
    }
}
