using System;
using System.IO;

namespace LorleTec.Sync.Common.Commands
{
    /// <summary>
    /// Divide il file compresso di una transazione in parti numerate nella stessa cartella:
    /// "&lt;file&gt;_00", "&lt;file&gt;_01", ... Le parti sono al più 100: oltre i 100 MB una parte
    /// diventa più grande di 1 MB.
    /// </summary>
    public class SplitFileCommand : SyncCommandBase
    {
        private const long PART_SIZE = 1024 * 1024;
        private const int MAX_PARTS = 100;

        protected string fileName;

        public SplitFileCommand(SyncSessionBase session, string transactionId, string fileName)
            : base(session, transactionId)
        {
            this.fileName = fileName;
        }

        protected override bool ExecuteCommand()
        {
            try
            {
                using (FileStream source = File.OpenRead(fileName))
                {
                    long partSize = Math.Max(PART_SIZE, (source.Length + MAX_PARTS - 1) / MAX_PARTS);
                    byte[] buffer = new byte[64 * 1024];
                    int part = 0;
                    // Anche un file vuoto dà una parte, così la transazione ha sempre un file.
                    do
                    {
                        using (FileStream target = File.Create(string.Format("{0}_{1:00}", fileName, part)))
                        {
                            long written = 0;
                            int read;
                            while (written < partSize && (read = source.Read(buffer, 0, (int)Math.Min(buffer.Length, partSize - written))) > 0)
                            {
                                target.Write(buffer, 0, read);
                                written += read;
                            }
                        }
                        part++;
                    }
                    while (source.Position < source.Length);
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
