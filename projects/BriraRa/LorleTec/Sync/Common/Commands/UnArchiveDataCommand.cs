/*
 * Receiving counterpart of ArchiveDataCommand: it extracts the table's archive into the
 * transaction's incoming folder. It then loads each select from its "<table>.<select>.dat" file
 * and adds the loaded row counts to RecordReceived.
 */
using System;
using System.IO;

namespace LorleTec.Sync.Common.Commands
{
    /// <summary>
    /// Estrae "&lt;tabella&gt;.data.archive" dalla cartella temporanea di entrata della
    /// transazione e legge nelle select le righe ricevute. Una select senza file resta vuota.
    /// </summary>
    public class UnArchiveDataCommand : SyncCommandBase
    {
        public UnArchiveDataCommand(SyncSessionBase session, string transactionId, TableFile tableFile)
            : base(session, transactionId, tableFile)
        {
        }

        protected override bool ExecuteCommand()
        {
            try
            {
                string path = Path.Combine(session.SessionTmpPathIn, transactionId);
                string archive = Path.Combine(path, tableFile.Name + ".data.archive");
                if (!new UnCompressFileCommand(session, transactionId, archive, path).Execute())
                {
                    // A failed extraction returns before any select is touched, so every select
                    // keeps what it already held.
                    return false;
                }

                foreach (DataSelect ds in tableFile.DataHolder.DataSelects.Values)
                {
                    string fileName = Path.Combine(path, string.Format("{0}.{1}.dat", tableFile.Name, ds.Name));
                    if (File.Exists(fileName))
                    {
                        tableFile.TableStatistics.RecordReceived += ds.Load(fileName);
                    }
                    else
                    {
                        // This drops whatever table the select already held.
                        ds.DataTable = null;
                    }
                }
                return true;
            }
            catch (SyncCommandException)
            {
                // An error that is already a SyncCommandException passes through unchanged so it
                // is not wrapped twice. Other errors get the table name in front of the message,
                // e.g. "T1: <message>".
                throw;
            }
            catch (Exception ex)
            {
                throw new SyncCommandException(string.Format("{0}: {1}", tableFile.Name, ex.Message), ex);
            }
        }
    }
}
