/*
 * Renames every file in a folder that matches a wildcard filter so that its name carries the MD5
 * of its content, placed just before the last extension.
 */
using System;
using System.IO;
using LorleTec.Core.Utils;

namespace LorleTec.Sync.Common.Commands
{
    /// <summary>
    /// Aggiunge al nome di ogni file l'MD5 del contenuto: "T1.compress_00" diventa
    /// "T1_&lt;MD5&gt;.compress_00", il nome che CheckHashFilesCommand verifica alla ricezione.
    /// </summary>
    public class HashFilesCommand : SyncCommandBase
    {
        protected string sourcePath;
        protected string filter;

        public HashFilesCommand(string sourcePath, string filter)
        {
            this.sourcePath = sourcePath;
            this.filter = filter;
        }

        protected override bool ExecuteCommand()
        {
            try
            {
                // GetFiles lists the folder once before any rename, so files renamed here are not
                // hashed again in the same run.
                foreach (string file in Directory.GetFiles(sourcePath, filter))
                {
                    string hash = Crypto.ComputeMD5Hash(file);
                    string newName = string.Format("{0}_{1}{2}", Path.GetFileNameWithoutExtension(file), hash, Path.GetExtension(file));
                    File.Move(file, Path.Combine(sourcePath, newName));
                }
                return true;
            }
            catch (Exception ex)
            {
                // A failure partway through leaves the files already renamed as they are, and the
                // error is wrapped in SyncCommandException.
                throw new SyncCommandException(ex.Message, ex);
            }
        }
    }
}
