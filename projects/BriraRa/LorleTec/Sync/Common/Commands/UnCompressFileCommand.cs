/*
 * Extracts every entry of a zip archive into a destination folder using ZipStorer. Each entry's
 * target path is built from the destination folder: it is flattened to the bare file name when the
 * session protocol is 0 and keeps the archive's subfolders otherwise. EnsureInsideDestPath checks
 * that path before extraction. A missing archive is not an error, and the command simply returns
 * true.
 */
using System;
using System.Collections.Generic;
using LorleTec.Core;
using LorleTec.Core.Data;
using LorleTec.Core.Extensions;
using LorleTec.Internal.Core.Data;
using LorleTec.Core.Archive;
using System.IO;

namespace LorleTec.Sync.Common.Commands
{
    public class UnCompressFileCommand : SyncCommandBase
    {
        protected string zipFileName;
        protected string destPath;

        public UnCompressFileCommand(SyncSessionBase session, string transactionId, string zipFileName, string destPath) 
            : base(session, transactionId) 
        { 
            this.zipFileName = zipFileName;
            this.destPath = destPath;
        }

        #region implementazioni SyncCommandBase

        protected override bool ExecuteCommand()
        {
            try
            {
                if (File.Exists(zipFileName))
                {
                    using (ZipStorer zipper = ZipStorer.Open(zipFileName, FileAccess.Read))
                    {
                        List<ZipStorer.ZipFileEntry> dir = zipper.ReadCentralDir();

                        foreach (ZipStorer.ZipFileEntry entry in dir)
                        {
                            try
                            {
                                string fileName;
                                if (session.Proto == 0)
                                {
                                    fileName = Path.Combine(destPath, Path.GetFileName(entry.FilenameInZip));
                                }
                                else
                                {
                                    fileName = Path.Combine(destPath, entry.FilenameInZip);                                    
                                }

                                // The check runs before extracting, so an entry whose resolved
                                // path leaves destPath aborts the whole command without writing
                                // that file.
                                EnsureInsideDestPath(fileName);
                                zipper.ExtractFile(entry, fileName);
                            }
                            catch(Exception ex)
                            {
                                // Per-entry errors are wrapped with the entry name, and the outer
                                // handler then adds the command name in front of that message.
                                throw new Exception(string.Format("decompressione elemento {0} eccezione: {1}", entry.FilenameInZip, ex.Message), ex);
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new SyncCommandException(string.Format("UnCompressFileCommand: {0}", ex.Message), ex);
            }
        }

        #endregion

        /// <summary>
        /// Resolves both the base folder and the target to absolute paths and requires the target
        /// to start with the base; an empty destPath means the current directory. Example: destPath
        /// 'out' and entry '..\a.txt' resolve to a sibling of out, fail the prefix test and raise
        /// IOException.
        /// </summary>
        private void EnsureInsideDestPath(string fileName)
        {
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(destPath) ? "." : destPath);
            // The trailing separator stops a sibling such as 'out2' from passing a prefix test
            // against 'out'. The comparison ignores case.
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) && !baseFull.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                baseFull += Path.DirectorySeparatorChar;
            }

            string fullName = Path.GetFullPath(string.IsNullOrEmpty(destPath) ? Path.Combine(".", fileName) : fileName);
            if (!fullName.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException(string.Format("percorso {0} esterno alla cartella di destinazione", fileName));
            }
        }
    }
}
