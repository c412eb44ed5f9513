using System;
using System.Collections.Generic;
using System.IO;

namespace LorleTec.Sync.Common.Commands
{
    /// <summary>
    /// Mette dei file in un archivio (.archive). I file sono dati con percorso completo o relativo
    /// a sourcePath, e nell'archivio portano il percorso relativo a sourcePath.
    /// </summary>
    public class ArchiveFilesCommand : SyncCommandBase
    {
        protected string archivePath;
        protected string sourcePath;
        protected string[] files;
        protected bool skipMissingFiles;

        public ArchiveFilesCommand(string archivePath, string sourcePath, string[] files)
            : this(archivePath, sourcePath, files, false)
        {
        }

        /// <summary>
        /// Con skipMissingFiles un file che non c'è più viene saltato invece di far fallire
        /// l'archivio.
        /// </summary>
        public ArchiveFilesCommand(string archivePath, string sourcePath, string[] files, bool skipMissingFiles)
        {
            this.archivePath = archivePath;
            this.sourcePath = sourcePath;
            this.files = files;
            this.skipMissingFiles = skipMissingFiles;
        }

        protected override bool ExecuteCommand()
        {
            try
            {
                string basePath = Path.GetFullPath(sourcePath);
                if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    basePath += Path.DirectorySeparatorChar;
                }

                List<string> names = new List<string>();
                foreach (string file in files)
                {
                    string fullName = Path.GetFullPath(Path.Combine(sourcePath, file));
                    if (skipMissingFiles && !File.Exists(fullName))
                    {
                        continue;
                    }
                    names.Add(fullName.StartsWith(basePath) ? fullName.Substring(basePath.Length) : Path.GetFileName(fullName));
                }

                return new CompressFilesCommand(archivePath, sourcePath, names.ToArray()).Execute();
            }
            catch (SyncCommandException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SyncCommandException(ex.Message, ex);
            }
        }
    }
}
