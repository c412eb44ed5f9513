/*
 * Client-side synchronisation helper that talks to a server through MessageClient. It parses a
 * host:port address and wraps the text actions of a sync session: open, begin upload or download,
 * commit and close. It also moves data files in both directions with retries and verification. The
 * class never chains these calls itself, so the sequence is left to derived classes, and every
 * wrapper goes through the inherited SendTextAction or SendBinaryAction. Outgoing files are picked
 * from the session's out folder by transaction prefix and must be acknowledged by byte count,
 * while incoming files are fetched again until their MD5 matches the hash embedded in their name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net.Sockets;
using System.Xml;

using LorleTec.Core;
using LorleTec.Core.Net.SocketServer;
using LorleTec.Sync.Common;
using LorleTec.Sync.SQLite.Subscriber;

using One.Core;
using One.Sync;
using One.Common.SyncActions;
using ProgressEventArgs = LorleTec.Core.Net.SocketServer.ProgressEventArgs;

namespace BriraRa.Sync
{
    public abstract class SyncOneClient : OneClient
    {
        protected const int COMMAND_SLEEP = 100;
        /// <summary>
        /// Caps both the number of upload passes in UploadFiles and the number of download attempts
        /// in SaveFile, so each file is tried at most five times.
        /// </summary>
        protected const int MAX_FILE_RETRY = 5;

        /// <summary>
        /// Each event is raised only through its matching On* helper, which checks for subscribers
        /// first; several helpers are virtual so subclasses can add behaviour around the raise.
        /// </summary>
        public event EventHandler SyncStarted;
        public event EventHandler SyncDataUploadStarted;
        public event EventHandler SyncDataUploadTerminated;
        public event EventHandler SyncDataDownloadStarted;
        public event EventHandler SyncDataDownloadTerminated;
        public event EventHandler<SyncTerminatedEventArgs> SyncTerminated;
        public event EventHandler SyncSessionReadOnly;
        public event EventHandler<SyncSessionEventArgs> SyncSysTableCreated;

        protected SyncOptions syncOptions;

        public string ServerAddress { get; protected set; }
        public int ServerPort { get; protected set; }
        public string RemoteUrl { get; protected set; }

        protected void OnSyncStarted()
        {
            if (SyncStarted != null)
            {
                SyncStarted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// When non-empty, UpdateStatus uses this text as the message prefix instead of the default
        /// transfer wording.
        /// </summary>
        protected string downloadMessage = "";
        /// <summary>
        /// Splits the configured address on ':'. For example, "srv:9000" gives host "srv" and port
        /// 9000, a bare "srv" falls back to the inherited DEFAULT_SERVER_PORT, and anything with
        /// two or more colons is rejected.
        /// </summary>
        protected SyncOneClient(SyncOptions syncOptions)
        {
            this.syncOptions = syncOptions;
            // Risoluzione dell'indirizzo del server
            string[] serverAddressParams = syncOptions.ServerAddress.Split(':');
            // Zero parts cannot come from Split, so this effectively rejects addresses with more
            // than one colon.
            if (serverAddressParams.Length != 1 && serverAddressParams.Length != 2)
            {
                // indirizzo non valido
                throw new ArgumentException(string.Format("l'indirizzo {0} del server One non è valido (es. indirizzo:porta)", syncOptions.ServerAddress));
            }
            this.ServerAddress = serverAddressParams[0];

            // Risoluzione della porta del server
            if (serverAddressParams.Length == 2)
            {
                int port;
                // A port text that Conversions.TryParseInt cannot read aborts construction with
                // ArgumentException, so no half-configured client is returned.
                if (Conversions.TryParseInt(serverAddressParams[1], out port))
                {
                    this.ServerPort = port;
                }
                else
                {
                    throw new ArgumentException(string.Format("la porta '{0}' specificata non è valida", serverAddressParams[1]));
                }
            }
            else
            {
                this.ServerAddress = serverAddressParams[0];
                ServerPort = DEFAULT_SERVER_PORT;
            }
        }

    protected virtual void OnSessionReadOnly()
        {
            if (SyncSessionReadOnly != null)
            {
                SyncSessionReadOnly(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Opens a fresh connection for this one call and disposes it afterwards, delegating to the
        /// inherited Echo overload that takes a client.
        /// </summary>
        public virtual string Echo(string message)
        {
            using (MessageClient client = new MessageClient(ServerAddress, ServerPort))
            {
                return this.Echo(client, message);
            }
        }

        /// <summary>
        /// Measures the average round-trip time of three echo actions over one connection; timing
        /// starts only after the MessageClient has been constructed.
        /// </summary>
        public virtual double MessagePing()
        {
            try
            {
                System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                using (MessageClient client = new MessageClient(ServerAddress, ServerPort))
                {
                    sw.Start();
                            // Chiamata di prova all'azione eco
                            int attempt = 0;
                            // Each round sends a distinct text ("MOBILE PING: 0", "MOBILE PING:
                            // 1", "MOBILE PING: 2") so that a stale reply from an earlier round
                            // cannot pass the comparison.
                            for (attempt = 0; attempt < 3; attempt++)
                            {
                                string command = string.Format("MOBILE PING: {0}", attempt);
                                ActionResponseText echoResponse = SendTextAction(client,
                                                        "echo",
                                                        command,
                                                        5000);
                                string echo;
                                XmlDocument response = new XmlDocument();
                                response.LoadXml(echoResponse.Data);
                                // The reply is parsed as XML and its first node's inner text must
                                // equal the sent command exactly; an empty document yields null
                                // and so fails the check.
                                echo = response.FirstChild == null ? null : response.FirstChild.InnerText;
                                if (echo != command)
                                {
                                    throw new InvalidDataException(string.Format("Expected {0}, received {1}", command, echo));
                                }
                            }
                    sw.Stop();
                }
                // Integer division of the elapsed milliseconds happens before the conversion to
                // double, so 100 ms total returns 33, not 33.33.
                return sw.ElapsedMilliseconds / 3;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Asks the server whether the license for the given product line is active, sending the
        /// credentials and identifiers from syncOptions.
        /// </summary>
        public virtual bool IsLicenseActive(string productLine)
        {
            using (MessageClient client = new MessageClient(ServerAddress, ServerPort))
            {
                ActionResponseText echoResponse = SendTextAction(client,
                                        "license-info",
            string.Format("<parameters><credential>{0}</credential><az>{1}</az><pubid>{2}</pubid><partid>{3}</partid><product-line>{4}</product-line></parameters>",
                        syncOptions.Credentials, syncOptions.Azienda, syncOptions.PubbId, syncOptions.PartId, productLine),
                                        30000, 5);
                // If the reply has no <active> element, the empty default makes bool.Parse throw
                // FormatException instead of returning false.
                string value = XmlInnerTextSimple(echoResponse.Data, "active");
                bool result =  bool.Parse(value);
                return result;
            }
        }

        /// <summary>
        /// Convenience overload using a 30-second response timeout.
        /// </summary>
        protected virtual ActionResponseText SendSyncOpen(MessageClient client, SyncOptions syncOptions, string userAgent)
        {
            return SendSyncOpen(client, syncOptions, userAgent, 30000);
        }
        /// <summary>
        /// Opens a sync session by sending protocol, credentials, company, publication, partner,
        /// device, product line, subscriber schema version and user agent in one parameters block.
        /// </summary>
        protected virtual ActionResponseText SendSyncOpen(MessageClient client, SyncOptions syncOptions, string userAgent, int responseTimeout)
        {
            return SendTextAction(client,
                                    "sync-open",
                                    string.Format("<parameters><proto>{0}</proto><credential>{1}</credential><az>{2}</az><pubid>{3}</pubid><partid>{4}</partid><deviceid>{5}</deviceid><productline>{6}</productline><subscriberschemaver>{7}</subscriberschemaver><useragent>{8}</useragent></parameters>",
                                            syncOptions.Proto, syncOptions.Credentials, syncOptions.Azienda, syncOptions.PubbId, syncOptions.PartId, syncOptions.DeviceId, syncOptions.ProductLine, syncOptions.SubscriberSchemaVer, userAgent),
                                    responseTimeout, 3);
        }

        /// <summary>
        /// Closes the session identified by session.Id with a 30-second timeout; the overload below
        /// lets the caller choose the timeout.
        /// </summary>
        protected virtual ActionResponseText SendSyncClose(MessageClient client, SyncSession session)
        {
            return SendTextAction(client, "sync-close", string.Format("<parameters><session-id>{0}</session-id></parameters>", session.Id),
                        30000);
        }

        protected virtual ActionResponseText SendSyncClose(MessageClient client, SyncSession session, int responseTimeout)
        {
            return SendTextAction(client, "sync-close", string.Format("<parameters><session-id>{0}</session-id></parameters>", session.Id),
                        responseTimeout);
        }

        /// <summary>
        /// Commits the given transaction of the session, with a default 60-second timeout.
        /// </summary>
        protected virtual ActionResponseText SendSyncCommit(MessageClient client, SyncSession session, string transactionId)
        {
            return SendSyncCommit(client, session, transactionId, 60000);
        } 

        protected virtual ActionResponseText SendSyncCommit(MessageClient client, SyncSession session, string transactionId, int responseTimeout)
        {
            return SendTextAction(client, "sync-commit", string.Format("<parameters><session-id>{0}</session-id><transaction-id>{1}</transaction-id></parameters>", session.Id, transactionId),
                        responseTimeout, 3);
        }

        /// <summary>
        /// Convenience overload using a 10-second response timeout.
        /// </summary>
        protected virtual ActionResponseText SendSyncBeginUpload(MessageClient client, SyncSession session, TableFilesGroup uploadGroup)
        {
            return SendSyncBeginUpload(client, session, uploadGroup, 10000);
        }

        /// <summary>
        /// Starts an upload for a whole group. The table name is always sent empty, and
        /// session.MaxSyncDataId is passed as the upper bound of the data to send.
        /// </summary>
        protected virtual ActionResponseText SendSyncBeginUpload(MessageClient client, SyncSession session, TableFilesGroup uploadGroup, int responseTimeout)
        {
            string uploadTableName = ""; 
            return SendTextAction(client, "sync-begin-upload", string.Format("<parameters><session-id>{0}</session-id><group-name>{1}</group-name><table-name>{2}</table-name><to-sync-data-id>{3}</to-sync-data-id></parameters>",
                session.Id, uploadGroup.Name, uploadTableName, session.MaxSyncDataId),
                        responseTimeout, 5);
        }

        /// <summary>
        /// Per-table download: the group name is sent empty and the file's Name fills the
        /// table-name slot. The default timeout of 10*60*1000 ms is ten minutes.
        /// </summary>
        protected virtual ActionResponseText SendSyncBeginDownload(MessageClient client, SyncSession session, TableFile downloadFile)
        {
            return SendSyncBeginDownload(client, session, "", downloadFile.Name, 10*60*1000);
        }

        protected virtual ActionResponseText SendSyncBeginDownload(MessageClient client, SyncSession session, TableFile downloadFile, int responseTimeout)
        {
            return SendSyncBeginDownload(client, session, "", downloadFile.Name, responseTimeout);
        }

        /// <summary>
        /// Per-group download: the group name is sent and the table name is left empty, the inverse
        /// of the TableFile overloads.
        /// </summary>
        protected virtual ActionResponseText SendSyncBeginDownload(MessageClient client, SyncSession session, TableFilesGroup downloadGroup)
        {
            return SendSyncBeginDownload(client, session, downloadGroup.Name, "", 10 * 60 * 1000);
        }

        protected virtual ActionResponseText SendSyncBeginDownload(MessageClient client, SyncSession session, TableFilesGroup downloadGroup, int responseTimeout)
        {
            return SendSyncBeginDownload(client, session, downloadGroup.Name, "", responseTimeout);
        }

        private ActionResponseText SendSyncBeginDownload(MessageClient client, SyncSession session, string downloadGroupName, string downloadTableName)
        {
            return SendSyncBeginDownload(client, session, downloadGroupName, downloadTableName, 10 * 60 * 1000);
        }

        /// <summary>
        /// Every begin-download variant ends here. It sends session.IsInit and uses
        /// session.PrecSyncDataId as the lower bound of the data to receive.
        /// </summary>
        private ActionResponseText SendSyncBeginDownload(MessageClient client, SyncSession session, string downloadGroupName, string downloadTableName, int responseTimeout)
        {
            return SendTextAction(client, "sync-begin-download", string.Format("<parameters><session-id>{0}</session-id><is-init>{1}</is-init><group-name>{2}</group-name><table-name>{3}</table-name><from-sync-data-id>{4}</from-sync-data-id></parameters>",
                session.Id, session.IsInit, downloadGroupName, downloadTableName, session.PrecSyncDataId),
                        responseTimeout, 5);
        }

        protected virtual void OnSyncDataUploadTerminated()
        {
            if (SyncDataUploadTerminated != null)
            {
                SyncDataUploadTerminated(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Creates the four sync system tables and the SysSyncData indexes. The statements use
        /// plain CREATE TABLE without IF NOT EXISTS, so this must run only on storage that lacks
        /// them.
        /// </summary>
        protected virtual void CreateSystemTables(LocalStorage storage)
        {
            string createTableSql;

            createTableSql = "CREATE TABLE [SysSyncConflict](";
            createTableSql += "[Id] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,";
            createTableSql += "[SessionId] varchar(50) NOT NULL COLLATE NOCASE,";
            createTableSql += "[SyncDataId] bigint NOT NULL,";
            createTableSql += "[PartId] varchar(32) NULL COLLATE NOCASE,";
            createTableSql += "[Tabella] varchar(20) NULL COLLATE NOCASE,";
            createTableSql += "[DataIns] datetime NULL,";
            createTableSql += "[ErrCod] int NULL,";
            createTableSql += "[ErrMes] varchar(100) NULL COLLATE NOCASE,";
            createTableSql += "[Dati] text NULL";
            createTableSql += ")";
            storage.ExecuteNonQuery(createTableSql);

            createTableSql = "CREATE TABLE [SysSyncData] (";
            createTableSql += "[Id] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,";
            createTableSql += "[PubId] smallint  NOT NULL,";
            createTableSql += "[Tabella] varchar(20)  NOT NULL COLLATE NOCASE,";
            createTableSql += "[GuidRec] uniqueidentifier NOT NULL,";
            createTableSql += "[VerRec] bigint NULL,";
            createTableSql += "[PrecVerRec] bigint NULL,";
            createTableSql += "[DataIns] datetime NOT NULL,";
            createTableSql += "[Oper] tinyint NOT NULL,";
            createTableSql += "[Transact] int NULL,";
            createTableSql += "[ConflictId] bigint NULL,";
            createTableSql += "[Data] varchar(512) NULL COLLATE NOCASE";
            createTableSql += ")";
            storage.ExecuteNonQuery(createTableSql);
            // The indexes are created after SysSyncData because they reference that table.
            storage.ExecuteNonQuery("CREATE INDEX \"IX_SysSyncData_PubId\" on SysSyncData (PubId ASC)");
            storage.ExecuteNonQuery("CREATE INDEX \"IX_SysSyncData_Tabella\" on SysSyncData (Tabella ASC)");
            storage.ExecuteNonQuery("CREATE INDEX \"IX_SysSyncData_Oper\" on SysSyncData (Oper ASC)");

            createTableSql = "CREATE TABLE [SysSyncSub] (";
            createTableSql += "[PartId] varchar(32) NOT NULL PRIMARY KEY COLLATE NOCASE,";
            createTableSql += "[Guid] uniqueidentifier ROWGUIDCOL NOT NULL,";
            createTableSql += "[StaRec] tinyint NULL,";
            createTableSql += "[DataIns] datetime NULL,";
            createTableSql += "[DataMod] datetime NULL,";
            createTableSql += "[UidIns] varchar(20) NULL COLLATE NOCASE,";
            createTableSql += "[UidMod] varchar(20) NULL COLLATE NOCASE,";
            createTableSql += "[PubId] smallint NULL,";
            createTableSql += "[DataScad] datetime NULL"; 
            createTableSql += ")";
            storage.ExecuteNonQuery(createTableSql);

            // SysSyncSubState keys its rows by the pair PartId and Tabella, so there is one state
            // row per partner per table.
            createTableSql = "CREATE TABLE [SysSyncSubState] (";
            createTableSql += "[PartId] varchar(32) NOT NULL COLLATE NOCASE,";
            createTableSql += "[Tabella] varchar(20) NOT NULL COLLATE NOCASE,";
            createTableSql += "[Guid] uniqueidentifier ROWGUIDCOL NOT NULL,";
            createTableSql += "[StaRec] tinyint NULL,";
            createTableSql += "[DataIns] datetime NULL,";
            createTableSql += "[DataMod] datetime NULL,";
            createTableSql += "[UidIns] varchar(20) NULL COLLATE NOCASE,";
            createTableSql += "[UidMod] varchar(20) NULL COLLATE NOCASE,";
            createTableSql += "[UltSyncDataId] bigint NULL,";
            createTableSql += "[UltDataSync] datetime NULL,";
            createTableSql += "CONSTRAINT PK_SysSyncSubState PRIMARY KEY(";
            createTableSql += "\t[PartId],";
            createTableSql += "\t[Tabella]";
            createTableSql += ")";
            createTableSql += ")";
            storage.ExecuteNonQuery(createTableSql);
        }
    
        protected void OnSyncSysTableCreated(SyncSessionEventArgs e)
        {
            if (this.SyncSysTableCreated != null)
            {
               this.SyncSysTableCreated(this, e);
            }
        }

        protected virtual void OnSyncDataDownloadStarted()
        {
            if (SyncDataDownloadStarted != null)
            {
                SyncDataDownloadStarted(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Turns a progress report into a status line. For example, Received 256 of Count 1024
        /// gives 25% and "1 KB". A Count of zero yields NaN from the floating-point division rather
        /// than an exception.
        /// </summary>
        protected void UpdateStatus(ProgressEventArgs e)
        {
            double percent = Math.Round((double)e.Received / (double)e.Count * 100);
            double size;
            string sizeM;

            // Units are picked by total size: above 524288 bytes it shows MB (600000 shows as 0.57
            // MB), above 512 bytes it shows KB (2048 shows as 2 KB), otherwise plain bytes.
            if (e.Count > 512 * 1024) // se oltre 512 Kb..
            {
                sizeM = "MB";
                size = Math.Round((double)e.Count / 1048576, 2);
            }
            else if (e.Count > 512)
            {
                sizeM = "KB";
                size = Math.Round((double)e.Count / 1024, 2);
            }
            else
            {
                size = e.Count;
                sizeM = "B";
            }

            double dimM = Math.Round((double)e.Count / 1048576, 2);
            string message;
            if (String.IsNullOrEmpty(downloadMessage))
            {
                message = string.Format("Trasferimento in corso di {1} {2}: {0}%", percent, size, sizeM);
            }
            else
            {
                // The format arguments are percent, size, unit and prefix, so the custom prefix
                // ({3}) comes first in the output.
                message = string.Format("{3} {1} {2}: {0}%", percent, size, sizeM, this.downloadMessage);
            }
            OnUpdateStatus(message);
        }

        /// <summary>
        /// Counts conflict rows recorded for this session whose PartId equals the device id in
        /// syncOptions; both values are quoted through Conversions.ToSql before being put into the
        /// SQL text.
        /// </summary>
        protected virtual int CountConflictedRows(string sessionId)
        {
            string sql = string.Format("select count(*) from SysSyncConflict where SessionId = {0} and PartId = {1} " +
            "and ErrCod < 1000", // ignoro gli errori poveri, quelli con codici >= 1000
                Conversions.ToSql(sessionId), Conversions.ToSql(syncOptions.DeviceId));
            int ret = syncOptions.Storage.ExecuteScalarInt(sql);
            return ret;
        }

        protected string XmlInnerTextSimple(string data, string tag)
        {
            return XmlInnerTextSimple(data, tag, "");
        }

        /// <summary>
        /// Finds the first literal "&lt;tag&gt;" and returns the text up to the next
        /// "&lt;/tag&gt;". For "&lt;r&gt;&lt;active&gt;true&lt;/active&gt;&lt;/r&gt;" and tag
        /// "active", the start is 3+8=11, the end is 15, and the result is "true". Tags carrying
        /// attributes or written self-closing are not matched, and the default is returned.
        /// </summary>
        protected string XmlInnerTextSimple(string data, string tag, string defaultValue)
        {
            string result = defaultValue;
            int index = data.IndexOf(string.Format("<{0}>", tag));
            if (index >= 0)
            {
                index = index + tag.Length + 2;
                int indexEnd = data.IndexOf(string.Format("</{0}>", tag), index);
                // Guards against a missing closing tag, in which case IndexOf returns -1 and the
                // default is kept.
                if(indexEnd >= index) {
                    result =  data.Substring(index, indexEnd - index);
                }
            }
            return result;
        }

        /// <summary>
        /// Maps the sync action ids to Italian labels shown to the user; any other id falls back to
        /// the base class.
        /// </summary>
        protected override string GetActionIdTextForUser(string actionId)
        {
            switch (actionId)
            {
                case "sync-open": return "apertura sessione";
                case "sync-begin-download": return "preparazione ricezione";
                case "sync-download-file": return "ricezione file dati";
                case "sync-begin-upload": return "preparazione invio dati";
                case "sync-upload-file": return "invio file dati";
                case "sync-commit": return "completamento operazione";
                case "sync-close": return "chiusura sessione";
                case "create-xedocument": return "creazione documento xe";
                case "close-work-shift": return "fine turno";
                case "download-resource-files": return "ricezione file di supporto";
                default: return base.GetActionIdTextForUser(actionId);
            }
        }

        protected virtual void OnSyncDataUploadStarted()
        {
            if (SyncDataUploadStarted != null)
            {
                SyncDataUploadStarted(this, EventArgs.Empty);
            }
        }
        protected virtual void OnSyncDataDownloadTerminated()
        {
            if (SyncDataDownloadTerminated != null)
            {
                SyncDataDownloadTerminated(this, EventArgs.Empty);
            }
        }
        protected virtual void OnSyncTerminated(SyncTerminatedEventArgs e)
        {
            if (SyncTerminated != null)
            {
                SyncTerminated(this, e);
            }
        }

        /// <summary>
        /// Uploads every file in the session's out folder whose name starts with subTransactionId +
        /// "_". Each pass resends only the files the server did not acknowledge, for up to
        /// MAX_FILE_RETRY passes.
        /// </summary>
        protected virtual void UploadFiles(MessageClient client, SyncSessionBase session, string pubTransactionId, string subTransactionId)
            {

            List<string> files = new List<string>(Directory.GetFiles(session.SessionPathOut, subTransactionId + "_*"));
            // With no matching files the loop never runs and the method returns without error.
            for (int attempt = 0; files.Count != 0 && attempt < MAX_FILE_RETRY; attempt++) {
                
                // The status line appears only from the second pass, e.g. "(tentativo 2/5: 3
                // files)".
                if (attempt > 0)
                    {
                    OnUpdateStatus("(tentativo {0}/{1}: {2} files)",
                        (attempt + 1).ToString(), MAX_FILE_RETRY.ToString(), files.Count.ToString());                       
                    }
                files = UploadFiles(client, session, pubTransactionId, subTransactionId, files);
                }

            // Files still failing after the last pass abort the upload with a WarningException.
            if (files.Count != 0)
                {
                throw new WarningException(string.Format( "Uno o più files dati risultano corrotti durante l'invio al server, riprovare in un secondo momento"));
                }
            }
        
        /// <summary>
        /// Runs one pass over the given files and returns those that were not acknowledged. A
        /// refused announcement throws SyncNoDataException at once, which is not retried by the
        /// caller's loop.
        /// </summary>
        private List<string> UploadFiles(MessageClient client, SyncSessionBase session, string pubTransactionId, string subTransactionId, List<string> files)
        {
            List<string> errorFiles = new List<string>();
            int fileNum = 0;
            foreach (string fileName in files)
            {
                string name = fileName;
                // Strips the local prefix to get the remote name. For example, "T42_orders.dat"
                // with subTransactionId "T42" drops four characters and becomes "orders.dat".
                string linuxName = Path.GetFileName(name).Remove(0, subTransactionId.Length + 1);
                FileInfo fileInfo = new FileInfo(fileName);
                // Success means the reply echoes the exact byte count, e.g.
                // "<received>2048</received>" for a 2048-byte file.
                string check = string.Format("<received>{0}</received>", fileInfo.Length);
                fileNum++;
                OnUpdateStatus("invio file {0}/{1}...", fileNum.ToString(), files.Count.ToString());

                ActionResponseText uploadResponse = 
                    SendTextAction(client, "sync-upload-file", string.Format("<parameters><session-id>{0}</session-id><transaction-id>{1}</transaction-id><file-name>{2}</file-name><file-length>{3}</file-length></parameters>", 
                    session.Id, pubTransactionId, linuxName, fileInfo.Length), 30 * 1000);

                // The file bytes are streamed only after the server replies with "<startnow />" to
                // the announcement.
                if (uploadResponse.Data.Contains("<startnow />"))
                {
                    using (FileStream fs = File.OpenRead(name))
                    {
                        byte[] response = client.Send(fs);
                        // The server's final reply is decoded as UTF-16 (Encoding.Unicode) before
                        // the acknowledgement text is searched.
                        string finalResponse = Encoding.Unicode.GetString(response, 0, response.Length);
                        if (finalResponse.Contains(check))
                        {
                            OnUpdateStatus("invio file {0}/{1}", fileNum.ToString(), files.Count.ToString());
                        }
                        else if (finalResponse.Contains(string.Format("<status><code>{0}</code>", STATUS_CODE_ERR)))
                        {
                            errorFiles.Add(name);
                        }
                        else
                        {
                            errorFiles.Add(name);
                        }
                    }
                }
                else
                {
                    throw new SyncNoDataException(string.Format("Impossibile inviare il file {0}: {1}",
                        name, uploadResponse.Data));
                }
            }
            return errorFiles;
        }

        /// <summary>
        /// Saves the requested file as SessionPathIn/subTransactionId_fileName with checksum
        /// checking on. To pass, the file name without extension must be the MD5 hex and neither
        /// part may contain '_', e.g. "T42_&lt;hash&gt;.dat".
        /// </summary>
        protected virtual void DownloadFile(MessageClient client, SyncSessionBase session, string pubTransactionId, string subTransactionId, string fileName, int fileNum, int fileCount)
        {
            OnUpdateStatus("download del file {0}/{1}...", fileNum.ToString(), fileCount.ToString());
            string fullFileName = Path.Combine(session.SessionPathIn, subTransactionId + "_" + fileName);
            SaveFile(fullFileName, () =>
            {
                return SendBinaryAction(client, "sync-download-file",
                    string.Format("<parameters><session-id>{0}</session-id><transaction-id>{1}</transaction-id><file-name>{2}</file-name></parameters>",
                        session.Id, pubTransactionId, fileName), 30 * 1000, 3);
            });
            OnUpdateStatus("download file {0}/{1} terminato", fileNum.ToString(), fileCount.ToString());
        }

        /// <summary>
        /// Downloads the support files for this user and device as a single blob into a new
        /// temporary file, skipping the checksum check, and returns that path; the caller owns the
        /// temporary file.
        /// </summary>
        protected virtual string DownloadResourceFiles(MessageClient client)
        {
            OnUpdateStatus("download dei file di supporto...");
            string fullFileName = Path.GetTempFileName();
            string parameters = string.Format("<parameters><user-id>{0}</user-id><device-id>{1}</device-id><resource-type>*</resource-type></parameters>", 
                syncOptions.PartId, syncOptions.DeviceId);
            SaveFile(fullFileName, () => {
                return SendBinaryAction(client, "download-resource-files", 
                    parameters, 30 * 1000, 3);
            }, false);            
            OnUpdateStatus("download dei file di supporto terminato");
            return fullFileName;
        }
        
        protected void SaveFile<T>(string fileName, Func<T> sendBinaryAction) where T : ActionResponseBinary
        {
            SaveFile(fileName, sendBinaryAction, true);
        }
        
        /// <summary>
        /// Each attempt calls the delegate again for a fresh response and overwrites the file
        /// (FileMode.Create truncates it), then verifies it if requested. Exceptions from the
        /// delegate propagate immediately and are not retried.
        /// </summary>
        private void SaveFile<T>(string fileName, Func<T> sendBinaryAction, bool checkFileChecksum) where T : ActionResponseBinary
        {
            bool hasNoErrors = false;
            for (int attempt = 0; !hasNoErrors && attempt < MAX_FILE_RETRY; attempt ++)
            {
                if (attempt > 0)
                {
                    OnUpdateStatus("(tentativo {0}/{1}: {2})",
                        (attempt + 1).ToString(), MAX_FILE_RETRY.ToString(), Path.GetFileName(fileName));
                }
                T response = sendBinaryAction();
                using (BinaryWriter Writer = new BinaryWriter(File.Open(fileName, FileMode.Create, FileAccess.Write)))
                {
                    Writer.Write(response.Data);
                    Writer.Flush();
                }

                if (checkFileChecksum)
                {
                    hasNoErrors = CheckHashFile(fileName);
                }
                else
                {
                    hasNoErrors = true;
                }
            }
            // If every attempt produced a file whose hash did not match, the download fails with a
            // WarningException.
            if (!hasNoErrors)
            {
                throw new WarningException(string.Format("Uno o più files dati risultano corrotti durante la ricezione dal server, riprovare in un secondo momento"));
            }
        }

        /// <summary>
        /// Expects a name without extension of the form "&lt;prefix&gt;_&lt;md5hex&gt;"; any other
        /// number of '_'-separated parts leaves the expected hash empty, which never equals a
        /// computed hash, so the check fails.
        /// </summary>
        private bool CheckHashFile(string fileName)
        {
            string[] fileNameParts = Path.GetFileNameWithoutExtension(fileName).Split('_');
            string fileGuid = "";
            if (fileNameParts.Length == 2)
            {
                fileGuid = fileNameParts[1];
            }
            string fileHash = ComputeMD5Hash(fileName);

            // The comparison ignores case, so a lowercase hash in the name also matches.
            return (string.Compare(fileGuid, fileHash, true) == 0);
        }

        /// <summary>
        /// Returns the file's MD5 as 32 uppercase hex characters; each byte is formatted with "X"
        /// and padded, so 0x0A becomes "0A".
        /// </summary>
        private static string ComputeMD5Hash(string filename)
        {
            var md5 = System.Security.Cryptography.MD5.Create();
            StringBuilder sb = new StringBuilder();
            using (var stream = File.OpenRead(filename))
            {
                foreach (byte x in md5.ComputeHash(stream))
                {
                    sb.Append(x.ToString("X").PadLeft(2, '0'));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Extracts each zip entry under ResourceFilesPath, or under the current directory when
        /// that setting is empty. Entries whose resolved path falls outside that base are skipped,
        /// and missing directories are created first.
        /// </summary>
        private void UnpackResourceFiles(string pathIn)
        {
            using (LorleTec.Core.Archive.ZipStorer zipStorer = LorleTec.Core.Archive.ZipStorer.Open(
                pathIn, FileAccess.Read))
            {
                string basePath = Path.GetFullPath(string.IsNullOrEmpty(syncOptions.ResourceFilesPath) ? "." : syncOptions.ResourceFilesPath);
                foreach (LorleTec.Core.Archive.ZipStorer.ZipFileEntry entry in zipStorer.ReadCentralDir())
                {
                    string entryFile = Path.Combine(syncOptions.ResourceFilesPath, entry.FilenameInZip);
                    if (!IsInsideFolder(basePath, entryFile))
                    {
                        continue;
                    }
                    string directory = Path.GetDirectoryName(entryFile);
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                    zipStorer.ExtractFile(entry, entryFile);
                }
            }
        }

        /// <summary>
        /// Appends a trailing separator before the prefix test, so base "C:\res" accepts
        /// "C:\res\a.txt" but not "C:\res2\a.txt"; the match ignores case.
        /// </summary>
        private static bool IsInsideFolder(string fullBasePath, string path)
        {
            string fullPath = Path.GetFullPath(path);
            string prefix = fullBasePath.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? fullBasePath
                : fullBasePath + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }
    }
}
