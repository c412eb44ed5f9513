/*
 * Rebuilds a file by concatenating, in name order, the files beside it whose names are "segment_"
 * plus its own name plus a two-character suffix. The segment files are only read, never deleted.
 */
using System;
using System.IO;
using System.Linq;

namespace LorleTec.Sync.Common.Commands
{
    /// <summary>
    /// Riunisce nel file compresso della transazione le parti già verificate
    /// ("segment_&lt;transazione&gt;.compress_NN", nella cartella del file), in ordine di numero.
    /// Senza parti non crea il file.
    /// </summary>
    public class JoinFileCommand : SyncCommandBase
    {
        protected string fileName;

        public JoinFileCommand(SyncSessionBase session, string transactionId, string fileName)
            : base(session, transactionId)
        {
            this.fileName = fileName;
        }

        protected override bool ExecuteCommand()
        {
            try
            {
                string folder = Path.GetDirectoryName(fileName);
                // With two-digit suffixes, ordinal sorting gives numeric order: _00, _01, ...,
                // _09, _10.
                string[] segments = Directory.GetFiles(folder, "segment_" + Path.GetFileName(fileName) + "_??")
                    .OrderBy(f => f, StringComparer.Ordinal).ToArray();
                if (segments.Length == 0)
                {
                    return true;
                }

                // File.Create replaces any existing target, so a rerun rewrites the whole file
                // instead of appending to it.
                using (FileStream target = File.Create(fileName))
                {
                    foreach (string segment in segments)
                    {
                        using (FileStream source = File.OpenRead(segment))
                        {
                            source.CopyTo(target);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // If a copy fails, the partly written target stays on disk.
                throw new SyncCommandException(ex.Message, ex);
            }
        }
    }
}
