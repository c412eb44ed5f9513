using System;
using System.Collections.Generic;
using System.IO;

namespace LorleTec.Sync.Common.Commands
{
    /// <summary>
    /// Rende l'archivio dei dati di una tabella: legge le righe da inviare di ogni select,
    /// le scrive in "&lt;tabella&gt;.&lt;select&gt;.dat" e le mette in "&lt;tabella&gt;.data.archive"
    /// nella cartella temporanea di uscita della transazione.
    /// </summary>
    public class ArchiveDataCommand : SyncCommandBase
    {
        public ArchiveDataCommand(SyncSessionBase session, string transactionId, TableFile tableFile)
            : base(session, transactionId, tableFile)
        {
        }

        protected override bool ExecuteCommand()
        {
            try
            {
                string path = Path.Combine(session.SessionTmpPathOut, transactionId);
                tableFile.SelectData(session);

                List<string> files = new List<string>();
                foreach (DataSelect ds in tableFile.DataHolder.DataSelects.Values)
                {
                    string fileName = string.Format("{0}.{1}.dat", tableFile.Name, ds.Name);
                    tableFile.TableStatistics.RecordSended += ds.Save(Path.Combine(path, fileName));
                    files.Add(fileName);
                }

                return new ArchiveFilesCommand(Path.Combine(path, tableFile.Name + ".data.archive"), path, files.ToArray()).Execute();
            }
            catch (SyncCommandException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SyncCommandException(string.Format("{0}: {1}", tableFile.Name, ex.Message), ex);
            }
        }
    }
}
