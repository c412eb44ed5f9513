/*
 * Packs one table's schema scripts for a transaction. It collects every file in the session's
 * outgoing temp folder for that transaction whose name is the table name followed by ".*.sql",
 * then archives them into a ".schema.archive" file in that same folder.
 */
using System;
using System.IO;

namespace LorleTec.Sync.Common.Commands {
  /// <summary>
  /// Rende l'archivio dello schema
  /// </summary>
  public class ArchiveSchemaCommand : SyncCommandBase {
    public ArchiveSchemaCommand(SyncSessionBase session, string transactionId, TableFile tableFile)
      : base(session, transactionId, tableFile) { }

    protected override bool ExecuteCommand() {
      try {
        string sourcePath = Path.Combine(session.SessionTmpPathOut, transactionId);
        string archivePath = Path.Combine(sourcePath, string.Format("{0}.schema.archive", tableFile.Name));
        var pkg = new ArchiveFilesCommand(archivePath, sourcePath, Directory.GetFiles(sourcePath, tableFile.Name + ".*.sql"));

        return pkg.Execute();
      }
      catch (Exception ex) {
        throw new SyncCommandException(ex.Message, ex);
      }
    }
  }
}
