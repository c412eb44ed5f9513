using System;
using LorleTec.Core.Utils;

namespace LorleTec.Sync.Common.Commands
{
    /// <summary>
    /// Riesce se l'MD5 del file è quello atteso (confronto senza distinguere maiuscole e minuscole).
    /// </summary>
    public class CheckHashFileCommand : SyncCommandBase
    {
        protected string fileName;
        protected string hash;

        public CheckHashFileCommand(string fileName, string hash)
        {
            this.fileName = fileName;
            this.hash = hash;
        }

        protected override bool ExecuteCommand()
        {
            try
            {
                return string.Compare(Crypto.ComputeMD5Hash(fileName), hash, true) == 0;
            }
            catch (Exception ex)
            {
                throw new SyncCommandException(ex.Message, ex);
            }
        }
    }
}
