using System;
using System.Collections.Generic;
using System.Linq;
using LorleTec.Internal.Core.Data;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Core;
using LorleTec.Sync.Common;
using System.Data;
using LorleTec.Internal.Core.Extensions;
using System.Data.Common;
using LorleTec.Sync.Common.Commands;
using System.IO;
using LorleTec.Sync.Common.Enums;

namespace LorleTec.Sync.One.Commands
{
    /// <summary>
    /// comando di gestione della pubblicazione/sottoscrizione dei file degli articoli.
    /// </summary>
    public class FilesUnitsCommand: SyncCommandBase
    {
        public FilesUnitsCommand(SyncSessionBase session, string transactionId, TableFile tableFile)
            : base(session, transactionId, tableFile)
        {
        }

        protected override bool ExecuteCommand()
        {
            try
            {
                // The publisher (SQL Server) side packs the current files of each article into one
                // archive per code; any other provider is treated as the SQLite side, which writes
                // delete signals and unpacks those archives.
                if (session.SQLType == SyncSessionBase.SQLTypeEnum.SQLServer)
                {
                    string currTransactionPathOut = Path.Combine(session.SessionTmpPathOut, transactionId);

                    // leggo la tabella virtuale di sincronizzazione dei file
                    LorleTec.Internal.Core.Data.Virtual.DataTable filesRigVirtualTable = tableFile.DataHolder.DataSelects["FilesRig"].DataTable;

                    // se ci sono dati di sincronizzazione file
                    if ( filesRigVirtualTable.Rows.Count() > 0 )
                    {

                        // dizionario dei codart con la lista dei files di cui fare il backup
                        Dictionary<string, List<string>> codArt_fileUri = new Dictionary<string, List<string>>();

                        // scansiono tutta la tabella filesrig per prelevare gli url con i dati attuali
                        foreach ( Row drFilesRig in filesRigVirtualTable.Rows )
                        {
                            // prelevo i dati di sincrinizzazione dal row virtuale (DataTable)
                            byte syncOper = drFilesRig.Field<Byte>("SyncOper"); // ovviamente non serve il controllo null perché è un byte
                            // Code and url are lower-cased so the dictionary keys and list lookups
                            // ignore case; the archive name and the folder lookup then use the
                            // lower-case code.
                            string cod = drFilesRig.Field<string>("Cod").ToLower();
                            string url = drFilesRig.Field<string>("Url").ToLower();

                            // se non metto sempre il codart nel dizionario non vado a cancellare gli eventuali files quando codart non ha piu files
                            if ( !codArt_fileUri.ContainsKey(cod) )
                                codArt_fileUri.Add(cod, new List<string>());

                            // se il file è già nel dizionario (pubblicato in questa sync)...
                            bool codartFileFounded = codArt_fileUri[cod].Contains(url);

                            // se è presente ed è una cancellazione rimuovo il file dal dizionario
                            if ( codartFileFounded && syncOper == (byte)FileSyncOper.Delete )
                                codArt_fileUri[cod].Remove(url);

                            // altrimenti, se NON è presente ed e una modifica o inserimento, aggiungo il file al dizionario
                            else if ( !codartFileFounded && syncOper != (byte)FileSyncOper.Delete )
                                codArt_fileUri[cod].Add(url);
                        }

                        // Always true once a FilesRig row exists, since every row adds its code as
                        // a key, even when the final list is empty.
                        if ( codArt_fileUri.Count() > 0 )
                        {
                            // scorro l'intera lista dei codart per eseguire l'archiviazione dei files pubblicati per ogni codart
                            foreach ( string codArt in codArt_fileUri.Keys )
                            {
                                // se il codart ha ancora files, devo archiviare i files rimasti
                                // invece non è necessario invierli perché i files eventualmente eliminati sono gestiti separatamente
                                if ( codArt_fileUri[codArt].Count() > 0 )
                                {
                                    // A code whose list ended empty is skipped above, so no
                                    // archive is written for it and its path is never checked.
                                    string codArtPath = GetSourcePath(session.Az, codArt);
                                    // An empty or missing source folder aborts the whole command
                                    // rather than producing a partial archive.
                                    if ( codArtPath.Trim() == "" || !Directory.Exists(codArtPath) )
                                        throw new Exception(String.Format("Percorso files non valido o inesistente ({0}): '{1}'", codArt, codArtPath));

                                    //
                                    // ARCHIVIAZIONE DATI FILE
                                    //

                                    string currZipFile = Path.Combine(currTransactionPathOut, String.Format("{0}.Files-{1}.archive", tableFile.Name, codArt == "" ? "[blank]" : codArt));

                                    // One archive per code, named "<table>.Files-<code>.archive";
                                    // an empty code becomes "[blank]", which is the same name the
                                    // SQLite side looks for.
                                    ArchiveFilesCommand archiveFilesCmd = new ArchiveFilesCommand(currZipFile, codArtPath, codArt_fileUri[codArt].ToArray(), true);
                                    archiveFilesCmd.Execute();
                                }
                            }
                        }
                    }
                }

                // ---------------------------------------
                // AVVIO REPLICA - RIGENERAZIONE FILE FISICI ENTTY FILES
                // ---------------------------------------
                else    // SQLite
                {
                    // The archives are read from the temporary in-folder, while files and signals
                    // are written under the session's own Files folder for this transaction.
                    string currTransactionPathIn = Path.Combine(session.SessionTmpPathIn, transactionId);

                    // ci serve la dir Files della sessione
                    string sessionFilesPath = Path.Combine(Path.Combine(session.SessionPathIn, transactionId), "Files");

                    // leggo la tabella virtuale di sincronizzazione dei file
                    LorleTec.Internal.Core.Data.Virtual.DataTable filesRigVirtualTable = tableFile.DataHolder.DataSelects["FilesRig"].DataTable;

                    // se ci sono dati di sincronizzazione file
                    if ( filesRigVirtualTable.Rows.Count() > 0 )
                    {
                        // dizionario delle directory fisiche dei files (come se fossero nel FileSync)
                        Dictionary<string, string> codArt_sessionFileCodArtDir = new Dictionary<string, string>();

                        // One connection and one prepared command serve every row; only the Guid
                        // value changes per row.
                        using ( DbConnection dbConn = session.CreateConnection(session.DbConnectionString) )
                        {
                            dbConn.Open();

                            using ( DbCommand qCmd = dbConn.CreateCommand() )
                            {
                                // aggiungo il commandtext
                                qCmd.CommandText = "SELECT Url FROM FilesRig WHERE Guid = @Guid";

                                // aggiungo i parametri a PreparedCommand
                                DbParameter pGuid = qCmd.CreateParameter();
                                pGuid.ParameterName = "@Guid";
                                pGuid.DbType = DbType.Guid;
                                qCmd.Parameters.Add(pGuid);

                                // --> inizio scansione dati file
                                foreach ( Row drFilesRig in filesRigVirtualTable.Rows )
                                {
                                    // prelevo i dati di sincrinizzazione dal row virtuale (DataTable)
                                    byte syncOper = drFilesRig.Field<Byte>("SyncOper"); // ovviamente non serve il controllo null perché è un byte

                                    // prelevo la Cod e sostituisco il [blank] se è blank (mai nulla)
                                    string cod = drFilesRig.Field<string>("Cod").ToLower();
                                    // An empty code is mapped to "[blank]" so the folder and
                                    // archive name match what the publisher side wrote.
                                    if ( cod == "" )
                                        cod = "[blank]";

                                    // costruisco la directory di destinazione
                                    string codArtFileSessionDir = Path.Combine(sessionFilesPath, cod);

                                    // prelevo l'url, le "__" sono mandate già così dalla procedura di esportazione dati di sync
                                    string url = drFilesRig.Field<string>("Url").ToLower();
                                    // Stays empty when a delete or modify finds no stored url, so
                                    // no signal file is created for that row.
                                    string currFile = ""; // questo è il path cancellazione

                                    // aggiorno il dizionario per la successiva archiviazione
                                    // creo la directory di destinazione files
                                    if ( !codArt_sessionFileCodArtDir.ContainsKey(cod) )
                                    {
                                        // The folder is created the first time a code appears,
                                        // even for rows that only delete, so each code later gets
                                        // its unpack attempt.
                                        codArt_sessionFileCodArtDir.Add(cod, codArtFileSessionDir);
                                        if ( !Directory.Exists(codArtFileSessionDir) )
                                            Directory.CreateDirectory(codArtFileSessionDir);
                                    }

                                    //
                                    // MODIFICA O CANCELLAZIONE - creazione file signal per far cancellare il file
                                    // il file di solo signal ha come estensione l'url con _deleted in fondo che significa file inesistente
                                    // se il file contiene il signal solamente verrà inviato
                                    // NOTA BENE: quando c'è una modifica il file viene prima cancellato e poi reinviato, quindi è necessario
                                    //            gestire il caso in cui per sbaglio l'operazione sia di modifica ma il file non abbia di fatto
                                    //            la GUID (non avrebbe senso...)
                                    //
                                    if ( syncOper == (byte)FileSyncOper.Delete || syncOper == (byte)FileSyncOper.Modify )
                                    {
                                        // estraggo il guidrecord per poter trovare l'url fisico
                                        qCmd.Parameters["@Guid"].Value = drFilesRig.Field<Guid>("SyncGuidRec");

                                        // The url is read from the local FilesRig row by its Guid,
                                        // because the stored name may differ from the url in the
                                        // sync row.
                                        object qCmdRes = qCmd.ExecuteScalar();
                                        var urlFisico = (qCmdRes == DBNull.Value || qCmdRes == null ? "" : qCmdRes.ToString());

                                        // solo se non abbiamo la guid sul row della repliche non generiamo il file di signal
                                        if ( !string.IsNullOrEmpty(urlFisico) )
                                        {
                                            // genero il file _deleted che farà cancellare il files da HQ
                                            currFile = Path.Combine(codArtFileSessionDir, urlFisico + "_deleted");
                                            // The empty file itself is the signal; disposing it at
                                            // once releases the handle so later deletes or
                                            // unpacking can touch it.
                                            using ( File.Create(currFile) )
                                            {
                                            }
                                        }
                                    }

                                    //
                                    // INSERIMENTO - rimozione dell'eventuale file signal _deleted
                                    // il file di solo signal ha come estensione l'url con _deleted in fondo che significa file inesistente
                                    //
                                    if ( syncOper == (byte)FileSyncOper.New )
                                    {
                                        // A new file cancels any earlier "_deleted" signal for the
                                        // same url, so a delete followed by an insert within one
                                        // sync leaves the file present.
                                        currFile = Path.Combine(codArtFileSessionDir, url + "_deleted");
                                        if ( File.Exists(currFile) )
                                            File.Delete(currFile);
                                    }
                                }   // <-- fine scansione dati file
                            }
                        }

                        // scansiono codart to file reference per archiviare le directory codart/file
                        foreach ( KeyValuePair<string, string> codArtFileRif in codArt_sessionFileCodArtDir )
                        {
                            // file zip da scompattare
                            string unzipFile = Path.Combine(currTransactionPathIn, String.Format("{0}.Files-{1}.archive", tableFile.Name, codArtFileRif.Key));

                            // unzip
                            if ( File.Exists(unzipFile) )
                            {
                                // Codes with no archive, as when every file was deleted, are
                                // skipped and keep only their signal files.
                                UnCompressFileCommand unCompressFileCmd = new UnCompressFileCommand(session, transactionId, unzipFile, codArtFileRif.Value);
                                unCompressFileCmd.Execute();
                            }
                        }   // <-- fine scansione dizionario codart to files reference
                    }
                }

                // ok
                return true;
            }
            catch ( Exception ex )
            {
                // Every failure, including the invalid path above, reaches the caller as a
                // SyncCommandException with the original as inner exception.
                throw new SyncCommandException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Esegue una query per estrarre la scheda articoli.path dell'articoli selezionato
        /// </summary>
        protected string GetSourcePath(short az, string cod)
        {
            // coalesce turns a null Path into an empty string; a missing row makes ExecuteScalar
            // return null, which is also mapped to empty below.
            string sql = @"select coalesce(Path, '') as Path from FilesTes where Az = @Az and Cod = @Cod";

            DbCommand qCmd = session.CreateCommand(sql);

            DbParameter pAz = qCmd.CreateParameter();
            pAz.ParameterName = "@Az";
            pAz.Value = (int)az;
            qCmd.Parameters.Add(pAz);

            DbParameter pCod = qCmd.CreateParameter();
            pCod.ParameterName = "@Cod";
            // A null code is sent as DBNull, which never equals any Cod in SQL, so the result is
            // empty.
            pCod.Value = (object)cod ?? DBNull.Value;
            qCmd.Parameters.Add(pCod);

            object qRes = qCmd.ExecuteScalar();

            if ( qRes != null )
                return Conversions.ToString(qRes);
            else
                return "";
        }
    }
}
