/*
 * Runs a device-side sync session against the server through a MessageClient, and sends a few
 * standalone actions: article availability, close of work shift and XE document creation. SyncAll
 * opens the session and reads licence and schema details. It may then upload local changes and
 * send the special actions. Next it downloads the main data group, then the progressive,
 * document-history, file and statistics groups, closes the session and unpacks any resource
 * archive. Each download releases the database, prepares a local transaction, begins the download
 * on the server and parses transaction-id, is-init and files. When there is anything to receive,
 * it fetches each file, applies it and commits locally, then commits on the server. The group
 * helpers change syncOptions.RequestInit and session.ForceInit for their own run and reset both in
 * finally, and the downloadMessage field passes the current file label to the progress handler.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Globalization;

using LorleTec.Core;
using One.Sync;
using One.Common;
using One.Common.SyncActions;
using LorleTec.Sync.SQLite.Subscriber;
using LorleTec.Sync.Common;
using One.Common.Constants;
using System.Net.Sockets;
using LorleTec.Core.Net.SocketServer;
using One.Core.Exceptions;
using One.Core;
using LorleTec.Sync.One.Groups;
using LorleTec.Sync.One.Tables;
using System.Data.SQLite;
using LorleTec.Sync.Common.Enums;
using System.Reflection;
using LorleTec.Core.Archive;
using System.IO;
using One.Core.Extensions;
using LorleTec.Core.Utils;
using LorleTec.Sync.One;
using ProgressEventArgs = LorleTec.Core.Net.SocketServer.ProgressEventArgs;

namespace BriraRa.Sync
{
    // DocStor is the publication's table, not BriraRa.DocStor (the device's lookup of it).
    using DocStor = LorleTec.Sync.One.Tables.DocStor;

    /// <summary>
    /// Adds the device's full sync sequence and a set of server actions on top of SyncOneClient.
    /// Each action sends a parameters XML that carries the credentials, company, publication id and
    /// partition id taken from syncOptions.
    /// </summary>
    public class SyncBriraRaClient : SyncOneClient
    {
        public SyncBriraRaClient(SyncOptions syncOptions)
            : base(syncOptions)
        {
        }

        /// <summary>
        /// Opens its own short-lived connection rather than using a sync session's client and sends
        /// a "disp-art" request with 30000 and 5 passed to SendTextAction. decimal.Parse reads the
        /// returned "value" element with the current culture, so the server's number format must
        /// match the device's; text that does not parse throws and no quantity is returned.
        /// </summary>
        public decimal SendDispArt(int codMag, string codArt)
        {
            decimal result = 0;

            using (MessageClient client = new MessageClient(ServerAddress, ServerPort))
            {
                // Values are placed into the XML text as they are, in this order: credentials,
                // company, publication, partition, warehouse code, article code.
                string buffer = string.Format("<parameters><credential>{0}</credential><az>{1}</az><pubid>{2}</pubid><partid>{3}</partid><codmag>{4}</codmag><codart>{5}</codart></parameters>",
                    syncOptions.Credentials, syncOptions.Azienda, syncOptions.PubbId, syncOptions.PartId, codMag, codArt);

                ActionResponseText response = this.SendTextAction(client, "disp-art", buffer, 30000, 5);
                string qta = XmlInnerTextSimple(response.Data, "value");
                result = decimal.Parse(qta);
            }

            return result;
        }

        /// <summary>
        /// Reads a text data file through a virtual DataTable and hands each row to the callback in
        /// file order. The provider is disposed when the loop ends, or when the callback throws.
        /// </summary>
        private void ImportTable(string fileName, Action<LorleTec.Internal.Core.Data.Virtual.Row> action)
        {
            using (var dataProvider = new LorleTec.Internal.Core.Data.Virtual.TextReaderDataProvider(fileName))
            {
                var sourceData = new LorleTec.Internal.Core.Data.Virtual.DataTable(dataProvider);

                foreach (var row in sourceData.Rows)
                {
                    action(row);
                }
            }
        }

        /// <summary>
        /// Performs one complete sync over a single connection and session: open, optional upload
        /// and special actions, download of the data groups, optional statistics, close, resource
        /// files, then deletion of the session's partition folder. Socket and IO failures are
        /// turned into user-facing exceptions at the end. OnSyncTerminated and the cleanup run only
        /// when no exception escapes.
        /// </summary>
        public void SyncAll()
        {
            // Kept outside the using blocks so that the partition folder of the session can still
            // be deleted after the session has been disposed.
            string sessionPath = "";
            #region Init
            SyncSessionInfo sessionInfo = new SyncSessionInfo();
            // Only a starting value: the download step replaces IsInit with the server's is-init
            // answer.
            sessionInfo.IsInit = syncOptions.RequestInit;
            // Checked before any connection is opened, so a missing partition id stops the sync
            // without contacting the server.
            if (string.IsNullOrEmpty(syncOptions.PartId))
            {
                throw new WarningException("Impostare il codice agente nelle opzioni prima di eseguire l'inizializzazione database.");
            }
            // File sync is switched off for this run before the session starts. Unless a handler
            // changes the option again, the file-group download further below does not run.
            this.syncOptions.SyncFiles = SyncFilesMode.SyncDisabled;
            try
            {
                // The storage's own connection is closed first. The session later reaches the
                // database through the connection string passed to it, and an init may delete the
                // database file.
                this.syncOptions.Storage.Close();

                this.OnUpdateStatus("connessione a {0}:{1}...", ServerAddress, ServerPort.ToString());
                this.OnSyncStarted();
                #endregion

                using (MessageClient client = new MessageClient(ServerAddress, ServerPort))
                {
                    client.AutoReconnect = true;
                    client.Reconnecting += (sender, e) =>
                    {
                        return;
                    };

                    int subscriber = 2;
                    Assembly thisAssembly = Assembly.GetExecutingAssembly();
                    string userAgent = Xml.EscapeString( string.Format("BriraRa/{0} ({1} {2})",
                        thisAssembly.GetName().Version.ToString(),
                        "Pocket PC Legacy",
                        "1.0"));

                    // The open reply supplies the session id, the licence and read-only flags, a
                    // server message, the publisher schema version and the licence module mask.
                    ActionResponseText sessionValues = this.SendSyncOpen(client, this.syncOptions, userAgent);
                    sessionInfo.SessionId = XmlInnerTextSimple(sessionValues.Data, "session-id");
                    sessionInfo.Licensed = Conversions.ToBool(XmlInnerTextSimple(sessionValues.Data, "licensed"));
                    sessionInfo.ReadOnly = Conversions.ToBool(XmlInnerTextSimple(sessionValues.Data, "read-only"));
                    sessionInfo.ServerMessage = XmlInnerTextSimple(sessionValues.Data, "message");
                    int publisherSchemaVer;
                    // A missing or non-numeric publisherschemaver becomes 0. The run then follows
                    // the below-5 paths: no progressive, document-history or statistics group
                    // syncs, and the download section also runs whenever statistics sync is
                    // enabled.
                    try
                    {
                        publisherSchemaVer = int.Parse(XmlInnerTextSimple(sessionValues.Data, "publisherschemaver"));
                    }
                    catch
                    {
                        publisherSchemaVer = 0;
                    }
                    sessionInfo.PublisherSchemaVer = publisherSchemaVer;
                    string hexModules = XmlInnerTextSimple(sessionValues.Data, "license-modules", "");
                    // Whatever the earlier assignments in either branch, the final mask is
                    // hexModules read as base 16; for example "1A" gives 26. An unlicensed session
                    // with no value gets 0. Text that is not hexadecimal throws FormatException
                    // and aborts the sync.
                    if (sessionInfo.Licensed)
                    {
                        if (string.IsNullOrEmpty(hexModules))
                        {
                            sessionInfo.LicenseModules = Conversions.ToInt(XmlInnerTextSimple(sessionValues.Data, "license-modules", 0x1F.ToString()));
                            hexModules = 0x1F.ToString();
                        }
                        sessionInfo.LicenseModules = Convert.ToInt32(hexModules, 16);
                    }
                    else
                    {
                        sessionInfo.LicenseModules = Conversions.ToInt(XmlInnerTextSimple(sessionValues.Data, "license-modules", "0"));
                        if (string.IsNullOrEmpty(hexModules))
                        {
                            sessionInfo.LicenseModules = 0;
                        }
                        else
                        {
                            sessionInfo.LicenseModules = Convert.ToInt32(hexModules, 16);
                        }
                    }
                    // A read-only session without an init request only raises the notification
                    // here. The session continues, but the upload and special-actions block below
                    // is skipped.
                    if ((!this.syncOptions.RequestInit) && sessionInfo.ReadOnly)
                    {
                        OnSessionReadOnly();
                    }

                    // The session carries the partition, schema versions and option hook that
                    // every group object and subscriber call below reads, so these properties are
                    // set before the SyncSubscriber is created.
                    using (SyncSession session = new SyncSession(subscriber, sessionInfo.SessionId, syncOptions.SyncTmpPath, this.syncOptions.Storage.ConnectionString, this.syncOptions.SubscriberPublicationMetadata, new LorleTec.Sync.One.NamesResolver()))
                    {
                        session.Az = this.syncOptions.Azienda;
                        session.SubscriberPartId = this.syncOptions.DeviceId;
                        session.SubscriberSchemaVer = this.syncOptions.SubscriberSchemaVer;
                        session.DataPartId = this.syncOptions.PartId;
                        session.PublisherSchemaVer = sessionInfo.PublisherSchemaVer;
                        // Lets the session ask this client for option values; see
                        // Session_GetOptionValueEvent. The handler is removed again at the end of
                        // the normal path.
                        session.GetOptionValueEvent += new EventHandler<OptionEventArgs>(Session_GetOptionValueEvent);

                        sessionPath = session.PartitionPath;

                        // Shared by both table handlers, this date throttles keep-alive echoes to
                        // roughly one a minute. Starting at DateTime.MinValue makes the first
                        // table event send one straight away.
                        DateTime nextEchoDate = DateTime.MinValue;
                        #region Events
                        SyncSubscriber subscriberWorker = new SyncSubscriber(session);
                        subscriberWorker.BeginTable += delegate(object sender, TableProgressEventArgs e)
                        {
                            this.OnUpdateStatus("elaborazione tabella '{0}'...", e.TableName);
                            if (DateTime.Now > nextEchoDate)
                            {
                                KeepAlive(client, session.Id, String.Format("{0} 0%", e.TableName));
                                nextEchoDate = DateTime.Now.AddMinutes(1);
                            }
                        };
                        subscriberWorker.ProgressTable += delegate(object sender, TableProgressEventArgs e)
                        {
                            // Progress is a fraction, so 0.456 becomes 46. An infinite value
                            // becomes -1, which is shown as an empty text in the status and as
                            // "N/A" in the keep-alive.
                            int progress = Double.IsInfinity(e.Progress) ? -1 : (int)Math.Round(e.Progress * 100);
                            this.OnUpdateStatus("elaborazione tabella '{0}' {1}...", e.TableName, progress == -1 ? "" : progress.ToString() + "%");
                            if (DateTime.Now > nextEchoDate)
                            {
                                KeepAlive(client, session.Id, String.Format("{0} {1}", e.TableName, progress == -1 ? "N/A" : progress.ToString() + "%"));
                                nextEchoDate = DateTime.Now.AddMinutes(1);
                            }
                        };
                        #endregion
                        if (!sessionInfo.ReadOnly)
                        {
                            // Upload happens only in Upload or Both mode and only for sessions
                            // that are not read-only.
                            if ((this.syncOptions.SyncDirection == SyncMode.Upload) || (this.syncOptions.SyncDirection == SyncMode.Both))
                            {
                                #region Invio
                                this.OnSyncDataUploadStarted();
                                try
                                {
                                    // A device whose database lacks TbAziende has nothing to send.
                                    // The exception is caught below and the upload is skipped
                                    // silently, as it is for SyncNoDataException.
                                    if (!syncOptions.Storage.ExistsTable("TbAziende"))
                                    {
                                        throw new SyncNoSuchTableException();
                                    }
                                    MobileUploadGroup uploadGroup = new MobileUploadGroup(session);
                                    // The local send transaction is prepared before the server is
                                    // told to begin the upload. The server's reply gives the
                                    // transaction-id used by the file upload and the commit, and
                                    // the from-sync-data-id.
                                    ISyncTransaction uploadTransaction = subscriberWorker.PrepareSend(uploadGroup);

                                    ActionResponseText uploadResponse = SendSyncBeginUpload(client, session, uploadGroup);
                                    Dictionary<string, string> uploadResponseDetails = new Dictionary<string, string>();
                                    uploadResponseDetails.ParseXml(uploadResponse.Data, new string[] { "transaction-id", "from-sync-data-id" });

                                    var uploadTransactionId = uploadResponseDetails.GetValueOrDefault("transaction-id", "").ToString();

                                    // A missing from-sync-data-id gives 0; a non-numeric one
                                    // throws and aborts the upload.
                                    session.PrecSyncDataId = Convert.ToInt64(uploadResponseDetails.GetValueOrDefault("from-sync-data-id", "0"));

                                    // From here to the local commit, any failure rolls back the
                                    // local send transaction and rethrows the error.
                                    subscriberWorker.BeginSend(uploadTransaction, uploadGroup);
                                    try
                                    {
                                        this.OnUpdateStatus("preparazione dati da inviare...");
                                        subscriberWorker.SendGroup(uploadTransaction);
                                        // Adds up the records sent by every table file of the
                                        // upload group for the session summary.
                                        sessionInfo.RecordSent = 0;
                                        foreach (TableFile uploadTable in uploadGroup.TableFiles.Values)
                                        {
                                            sessionInfo.RecordSent += uploadTable.TableStatistics.RecordSended;
                                        }

                                        // Both ids are passed on: the server transaction id and
                                        // the id of the local transaction.
                                        this.UploadFiles(client, session, uploadTransactionId, uploadTransaction.Id);

                                        // The server commit comes first, and the local send
                                        // transaction is committed only after the server has
                                        // accepted the upload.
                                        uploadResponse = SendSyncCommit(client, session, uploadTransactionId);
                                        subscriberWorker.Commit(uploadTransaction);
                                        // After an upload outside init, these three tables are
                                        // emptied by name.
                                        if (!session.IsInit)
                                        {
                                            subscriberWorker.DeleteAllData("syssyncdata", "ProgrMagTmp", "ProgrAnagTmp");
                                        }
                                        this.OnSyncDataUploadTerminated();
                                    }
                                    catch (Exception sendERR)
                                    {
                                        subscriberWorker.Rollback(uploadTransaction);
                                        throw;
                                    }
                                }
                                catch (SyncNoDataException)
                                {
                                }
                                catch (SyncNoSuchTableException)
                                {
                                }
                                catch (Exception ex)
                                {
                                    throw ex;
                                }
                                #endregion
                            }

                            #region Azioni speciali
                            // The special actions reuse the open connection and run only for
                            // sessions that are not read-only, after any upload.
                            if (syncOptions.CloseWorkShift)
                            {
                                this.OnUpdateStatus("fine turno...");
                                this.SendActionCloseWorkShift(client, syncOptions.CodMag, syncOptions.CodAge);
                            }
                            if (syncOptions.CreateXEDocument)
                            {
                                // A Carico document reports the identifier returned by the server,
                                // while a Scarico document ignores it. Any other type throws and
                                // aborts the sync before the download.
                                switch (syncOptions.XEType)
                                {
                                    case DocXETipo.Carico:
                                        this.OnUpdateStatus("generazione XE di carico...");
                                        string xedocId = this.SendActionCreateXEDocument(client,  DocXETipo.Carico, syncOptions.XEDocumentDate, syncOptions.CodAge, syncOptions.CodMag);
                                        this.OnUpdateStatus("creata XE " + xedocId);
                                        break;
                                    case DocXETipo.Scarico:
                                        this.OnUpdateStatus("generazione XE di scarico...");
                                        this.SendActionCreateXEDocument(client,  DocXETipo.Scarico, syncOptions.XEDocumentDate, syncOptions.CodAge, syncOptions.CodMag);
                                        break;
                                    default:
                                        throw new NotSupportedException(string.Format("Tipo documento XE non supportato: {0}", syncOptions.XEType));
                                }
                            }
                            #endregion
                        }
                        // The database is released before the download phase; each group helper
                        // does the same before preparing its transaction.
                        session.ReleaseDatabase();
                        // Besides Download and Both, the download section also runs for an older
                        // publisher while statistics sync is enabled. For example, Upload mode
                        // with PublisherSchemaVer 4 still downloads.
                        if ((this.syncOptions.SyncDirection == SyncMode.Download) || (this.syncOptions.SyncDirection == SyncMode.Both) ||  (session.PublisherSchemaVer < 5 && this.syncOptions.SyncStatistics != SyncFilesMode.SyncDisabled))
                        {
                            #region Ricezione
                            try
                            {
                                this.OnSyncDataDownloadStarted();
                                bool schemaUpdated = false;
                                // When the local schema is older than the publication metadata and
                                // the session can write, an init is forced. schemaUpdated then
                                // keeps the resource-files folder from being reset below.
                                if ((this.syncOptions.SubscriberSchemaVer < syncOptions.SubscriberPublicationMetadata.SchemaVer) && (!sessionInfo.ReadOnly))
                                {
                                    syncOptions.RequestInit = schemaUpdated = true;
                                }
                                // Sent to the server as the request; the server's is-init answer
                                // then decides the real mode.
                                session.ForceInit = this.syncOptions.RequestInit;

                                MobileDownloadGroup downloadGroup = new MobileDownloadGroup(session);
                                FilesGroup fileGroup = new FilesGroup(session);

                                // The local receive transaction is prepared before begin-download,
                                // as in every group sync.
                                ISyncTransaction downloadTransaction = subscriberWorker.PrepareReceive(downloadGroup);

                                ActionResponseText downloadResponse = SendSyncBeginDownload(client, session, downloadGroup);

                                Dictionary<string, string> downloadResponseDetails = new Dictionary<string, string>();
                                // is-init must be present and be "true" or "false" (case ignored),
                                // or bool.Parse throws and the download aborts. A missing
                                // to-sync-data-id gives 0.
                                downloadResponseDetails.ParseXml(downloadResponse.Data, new string[] { "transaction-id", "is-init", "files", "to-sync-data-id" });

                                var transactionId = downloadResponseDetails.GetValueOrDefault("transaction-id", "").ToString();
                                var isInit = bool.Parse(downloadResponseDetails.GetValueOrDefault("is-init", "").ToString());
                                var files = downloadResponseDetails.GetValueOrDefault("files", "").ToString();

                                session.MaxSyncDataId = Convert.ToInt64(downloadResponseDetails.GetValueOrDefault("to-sync-data-id", "0"));

                                // The server's is-init answer replaces both the session flag and
                                // the summary flag, whatever was requested.
                                session.ForceInit = sessionInfo.IsInit = isInit;
                                // On init the local database is deleted and the synced-files
                                // folder is emptied and created again. Unless the init came from
                                // the schema upgrade, the resource-files folder is reset too and a
                                // fresh resource download is flagged.
                                if (session.ForceInit)
                                {
                                    session.ReleaseDatabase();
                                    syncOptions.Storage.DeleteDatabase();
                                    Try.Execute(()=>
                                        {
                                            Directory.Delete(syncOptions.SyncFilesDestinationPath, true);
                                        });
                                    Try.Execute(() =>
                                    {
                                        Directory.CreateDirectory(syncOptions.SyncFilesDestinationPath);
                                    });
                                    if (!schemaUpdated)
                                    {
                                        Try.Execute(() =>
                                        {
                                            Directory.Delete(syncOptions.ResourceFilesPath, true);
                                        });
                                        Try.Execute(() =>
                                        {
                                            Directory.CreateDirectory(syncOptions.ResourceFilesPath);
                                        });
                                        syncOptions.DownloadResourceFiles = true;
                                    }
                                    // Creates tables for every group synced later, statistics,
                                    // progressives and DocStor included, so that their syncs can
                                    // run against the new empty database. The system tables
                                    // follow, then the notification.
                                    subscriberWorker.CreateSchema(downloadGroup, fileGroup, new StatisticsGroup(session), new ProgrGroup(session));
                                    subscriberWorker.CreateSchema(new DocStor(session));
                                    CreateSystemTables(syncOptions.Storage);
                                    this.OnSyncSysTableCreated(new SyncSessionEventArgs(client, session));
                                }

                                // With no files and no init, nothing is received locally, but the
                                // server transaction is still committed below.
                                if (files != "" || isInit)
                                {
                                    subscriberWorker.BeginReceive(downloadTransaction, downloadGroup);
                                    try
                                    {
                                        XmlDocument outputList = new XmlDocument();
                                        // The files value is a run of file-name elements, so it is
                                        // wrapped in a root element to parse it. For example, two
                                        // file-name entries lead to two downloads labelled "File
                                        // 1/2" and "File 2/2".
                                        outputList.Load(new MemoryStream(Encoding.UTF8.GetBytes(string.Format("<files>{0}</files>", files))));
                                        XmlNodeList outputFileList = outputList.SelectNodes("/files/file-name");
                                        int downloadProgress = 0;
                                        // The progress handler is attached only for the downloads.
                                        // It reads downloadMessage, which is set before each file.
                                        client.Progress += new EventHandler<ProgressEventArgs>(client_DowloadProgress);
                                        foreach (XmlNode f in outputFileList)
                                        {
                                            downloadProgress++;
                                            this.downloadMessage = string.Format("File {0}/{1}", downloadProgress, outputFileList.Count);
                                            DownloadFile(client, session, transactionId, downloadTransaction.Id, f.InnerText, downloadProgress, outputFileList.Count);
                                        }
                                        this.downloadMessage = "";
                                        client.Progress -= new EventHandler<ProgressEventArgs>(client_DowloadProgress);

                                        this.OnUpdateStatus("caricamento dati in mobile...");
                                        // Applies the downloaded files to the local tables.
                                        // RecordReceived is reset here, and the later groups add
                                        // to it.
                                        subscriberWorker.ReceiveGroup(downloadTransaction);
                                        sessionInfo.RecordReceived = 0;
                                        foreach (TableFile downloadTable in downloadGroup.TableFiles.Values)
                                        {
                                            sessionInfo.RecordReceived += downloadTable.TableStatistics.RecordReceived;
                                        }
                                        this.OnUpdateStatus("salvataggio dati in mobile...");
                                        subscriberWorker.Commit(downloadTransaction);
                                        this.OnSyncDataDownloadTerminated();
                                    }
                                    catch (Exception downloadERR)
                                    {
                                        try
                                        {
                                            subscriberWorker.Rollback(downloadTransaction);
                                        }
                                        catch (Exception exRoll)
                                        {
                                        }
                                        throw;
                                    }
                                }
                                // The server transaction is committed even when nothing was
                                // received locally.
                                downloadResponse = this.SendSyncCommit(client, session, transactionId);

                                // Newer publishers send progressives and document history as
                                // separate transactions, each with its own begin and commit.
                                if (sessionInfo.PublisherSchemaVer >= 5)
                                {
                                    this.SyncProgrGroup(client, session, subscriberWorker, sessionInfo);
                                    this.SyncDocStor(client, session, subscriberWorker, sessionInfo);
                                }
                                if (this.syncOptions.SyncFiles != SyncFilesMode.SyncDisabled)
                                {
                                    session.ReleaseDatabase();
                                    // Init is requested when the run requires one or when file
                                    // sync is set to ForceInit.
                                    session.ForceInit = syncOptions.RequestInit || (this.syncOptions.SyncFiles == SyncFilesMode.ForceInit);

                                    downloadTransaction = subscriberWorker.PrepareReceive(fileGroup);

                                    downloadResponse = SendSyncBeginDownload(client, session, fileGroup);

                                    downloadResponseDetails = new Dictionary<string, string>();
                                    downloadResponseDetails.ParseXml(downloadResponse.Data, new string[] { "transaction-id", "is-init", "files" });

                                    transactionId = downloadResponseDetails.GetValueOrDefault("transaction-id", "").ToString();
                                    isInit = bool.Parse(downloadResponseDetails.GetValueOrDefault("is-init", "").ToString());
                                    files = downloadResponseDetails.GetValueOrDefault("files", "").ToString();

                                    // The server's answer overwrites both the option and the
                                    // session flag for the rest of this run.
                                    syncOptions.RequestInit =
                                    session.ForceInit = isInit;
                                    if (files != "" || isInit)
                                    {
                                        subscriberWorker.BeginReceive(downloadTransaction, fileGroup);
                                        try
                                        {
                                            XmlDocument outputList = new XmlDocument();
                                            outputList.Load(new MemoryStream(Encoding.UTF8.GetBytes(string.Format("<files>{0}</files>", files))));
                                            XmlNodeList outputFileList = outputList.SelectNodes("/files/file-name");
                                            int downloadProgress = 0;
                                            client.Progress += new EventHandler<ProgressEventArgs>(client_DowloadProgress);
                                            foreach (XmlNode f in outputFileList)
                                            {
                                                downloadProgress++;
                                                this.downloadMessage = string.Format("File {0}/{1}", downloadProgress, outputFileList.Count);
                                                DownloadFile(client, session, transactionId, downloadTransaction.Id, f.InnerText, downloadProgress, outputFileList.Count);
                                            }
                                            this.downloadMessage = "";
                                            client.Progress -= new EventHandler<ProgressEventArgs>(client_DowloadProgress);

                                            this.OnUpdateStatus("caricamento files in mobile...");
                                            subscriberWorker.ReceiveGroup(downloadTransaction);
                                            foreach (TableFile downloadTable in fileGroup.TableFiles.Values)
                                            {
                                                sessionInfo.RecordReceived += downloadTable.TableStatistics.RecordReceived;
                                            }
                                            this.OnUpdateStatus("salvataggio catalogo in mobile...");
                                            // Copies the received files from the session's inbound
                                            // folder to the destination before the local commit,
                                            // so a copy failure rolls the file transaction back.
                                            this.UpdateFileImages(session.SessionPathIn, downloadTransaction.Id, syncOptions.SyncFilesDestinationPath, this.syncOptions.SyncFiles);
                                            this.OnUpdateStatus("salvataggio files in mobile...");
                                            subscriberWorker.Commit(downloadTransaction);
                                        }
                                        catch (Exception downloadERR)
                                        {
                                            subscriberWorker.Rollback(downloadTransaction);
                                            throw;
                                        }
                                    }
                                    downloadResponse = this.SendSyncCommit(client, session, transactionId);
                                }
                                // Conflicts are counted only after every download step above has
                                // finished.
                                sessionInfo.RecordConflict = this.CountConflictedRows(session.Id);
                            }
                            catch (SyncNoDataException)
                            {
                            }
                            catch (Exception ex)
                            {
                                throw;
                            }
                            #endregion
                        }
                        // Statistics sync runs for a publisher at schema 5 or above, even in
                        // read-only sessions and in Upload-only mode.
                        if (session.PublisherSchemaVer >= 5 && this.syncOptions.SyncStatistics != SyncFilesMode.SyncDisabled)
                        {
                            this.SyncStatsGroup(client, session, subscriberWorker, sessionInfo);
                        }
                        #region Chiusura sessione
                        // The session is closed before the resource download, which uses the same
                        // connection.
                        ActionResponseText closeResponse = this.SendSyncClose(client, session);
                        // The resource folder is emptied and created again even when nothing was
                        // downloaded. A SyncNoDataException leaves pathOut null, File.Exists(null)
                        // returns false, and nothing is unpacked.
                        if (syncOptions.DownloadResourceFiles)
                        {
                            string pathOut = null;
                            try
                            {
                                pathOut = this.DownloadResourceFiles(client);
                            }
                            catch (SyncNoDataException) { }
                            if (Directory.Exists(this.syncOptions.ResourceFilesPath))
                            {
                                Directory.Delete(this.syncOptions.ResourceFilesPath, true);
                            }
                            Directory.CreateDirectory(this.syncOptions.ResourceFilesPath);
                            if (File.Exists(pathOut))
                            {
                                UnpackResourceFiles(pathOut);
                                // The archive is deleted after unpacking; a failure to delete it
                                // is ignored.
                                try
                                {
                                    File.Delete(pathOut);
                                }
                                catch
                                {
                                }
                            }

                        }
                        session.GetOptionValueEvent -= new EventHandler<OptionEventArgs>(Session_GetOptionValueEvent);
                        #endregion
                    }
                }

                // Reached only when the whole session finished without an exception, so failed
                // runs raise no OnSyncTerminated.
                sessionInfo.EndTime = DateTime.Now;
                this.OnSyncTerminated(new SyncTerminatedEventArgs(sessionInfo));

                #region Cleanup
                if (Directory.Exists(sessionPath))
                {
                    Directory.Delete(sessionPath, true);
                }
                #endregion
            }
            catch (System.IO.IOException ioEx)
            {
                // An IO error caused by a socket error is reported as a lost connection. Any other
                // IO error is rethrown unchanged.
                if (ioEx.InnerException is SocketException)
                {
                    throw new WarningException("Connessione con il server persa. Riprovare.", ioEx);
                }
                else
                    throw;
            }
            catch (SocketException sox)
            {
                // The listed ErrorCode values are reported as ConnectionRefusedException with the
                // server address and port. Any other code becomes a plain Exception whose message
                // adds the code and the time elapsed since sessionInfo.StartTime.
                int errNumber = sox.ErrorCode;

                if (errNumber == 10061 || errNumber == 10054 || errNumber == 10065 || errNumber == 10051 || errNumber == 10060
                    || errNumber == 11001)
                {
                    throw new ConnectionRefusedException(this.ServerAddress, this.ServerPort, sox);
                }
                else
                {
                    throw new Exception(string.Format("{0} (SocketException.ErrorCode: {1}, tempo trascorso {2})", sox.Message, errNumber, DateTime.Now.Subtract(sessionInfo.StartTime)));
                }
            }
            catch 
            {
                throw;
            }
        }

        /// <summary>
        /// Answers one session option with "0". Any other option passes through with its value left
        /// as the session set it.
        /// </summary>
        void Session_GetOptionValueEvent(object sender, OptionEventArgs e)
        {
            if (e.OptionName == "docs.distribuzione.solopropri")
            {
                e.Value = "0";
            }
        }
        /// <summary>
        /// Downloads the progressive group in its own transaction. It saves session.ForceInit,
        /// requests init from syncOptions.RequestInit, and then lets the server's is-init set both
        /// flags. An init clears the group's data before receiving. SyncNoDataException is
        /// swallowed. In finally, both RequestInit and ForceInit are set to the saved session
        /// value. For example, if ForceInit was false and RequestInit was true on entry, both are
        /// false on return.
        /// </summary>
        void SyncProgrGroup(MessageClient client, SyncSession session, SyncSubscriber subscriber, SyncSessionInfo sessionInfo)
        {
            bool forceInit = session.ForceInit;
            try
            {
                session.ReleaseDatabase();

                session.ForceInit = this.syncOptions.RequestInit;

                ProgrGroup downloadGroup = new ProgrGroup(session);

                ISyncTransaction downloadTransaction = subscriber.PrepareReceive(downloadGroup);

                ActionResponseText downloadResponse = SendSyncBeginDownload(client, session, downloadGroup);

                Dictionary<string, string> downloadResponseDetails = new Dictionary<string, string>();
                downloadResponseDetails.ParseXml(downloadResponse.Data, new string[] { "transaction-id", "is-init", "files" });

                var transactionId = downloadResponseDetails.GetValueOrDefault("transaction-id", "").ToString();
                var isInit = bool.Parse(downloadResponseDetails.GetValueOrDefault("is-init", "").ToString());
                var files = downloadResponseDetails.GetValueOrDefault("files", "").ToString();

                syncOptions.RequestInit =
                session.ForceInit = isInit;

                // On init all the group's rows are deleted first, so the received snapshot
                // replaces them completely.
                if (isInit)
                {
                    subscriber.DeleteAllData(downloadGroup);
                }

                if (files != "" || isInit)
                {
                    subscriber.BeginReceive(downloadTransaction, downloadGroup);
                    try
                    {
                        XmlDocument outputList = new XmlDocument();
                        outputList.Load(new MemoryStream(Encoding.UTF8.GetBytes(string.Format("<files>{0}</files>", files))));
                        XmlNodeList outputFileList = outputList.SelectNodes("/files/file-name");
                        int downloadProgress = 0;
                        client.Progress += new EventHandler<ProgressEventArgs>(client_DowloadProgress);
                        foreach (XmlNode f in outputFileList)
                        {
                            downloadProgress++;
                            this.downloadMessage = string.Format("File {0}/{1}", downloadProgress, outputFileList.Count);
                            DownloadFile(client, session, transactionId, downloadTransaction.Id, f.InnerText, downloadProgress, outputFileList.Count);
                        }
                        this.downloadMessage = "";
                        client.Progress -= new EventHandler<ProgressEventArgs>(client_DowloadProgress);
                        // Same loop as the main download: a file count label for each file, then
                        // the files are applied and counted into RecordReceived.
                        this.OnUpdateStatus("caricamento progressivi in mobile...");
                        subscriber.ReceiveGroup(downloadTransaction);
                        foreach (TableFile downloadTable in downloadGroup.TableFiles.Values)
                        {
                            sessionInfo.RecordReceived += downloadTable.TableStatistics.RecordReceived;
                        }
                        this.OnUpdateStatus("salvataggio progressivi in mobile...");
                        subscriber.Commit(downloadTransaction);
                        this.OnSyncDataDownloadTerminated();
                    }
                    catch (Exception downloadERR)
                    {
                        try
                        {
                            subscriber.Rollback(downloadTransaction);
                        }
                        catch (Exception exRoll)
                        {
                        }
                        throw;
                    }
                }
                // The server transaction is committed even when there was nothing to receive.
                downloadResponse = this.SendSyncCommit(client, session, transactionId);

            }
            catch (SyncNoDataException)
            {
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                syncOptions.RequestInit =
                session.ForceInit = forceInit;
            }
        }
        /// <summary>
        /// Downloads the statistics group in the same way as SyncProgrGroup. Init is also requested
        /// when SyncStatistics is ForceInit. On init the three statistics tables are emptied by
        /// name, and the finally block sets both flags back to the saved session.ForceInit.
        /// </summary>
        void SyncStatsGroup(MessageClient client, SyncSession session, SyncSubscriber subscriber, SyncSessionInfo sessionInfo)
        {
            bool forceInit = session.ForceInit;
            try
            {
                session.ReleaseDatabase();

                session.ForceInit = this.syncOptions.RequestInit || (this.syncOptions.SyncStatistics == SyncFilesMode.ForceInit);

                StatisticsGroup downloadGroup = new StatisticsGroup(session);

                ISyncTransaction downloadTransaction = subscriber.PrepareReceive(downloadGroup);

                ActionResponseText downloadResponse = SendSyncBeginDownload(client, session, downloadGroup);

                Dictionary<string, string> downloadResponseDetails = new Dictionary<string, string>();
                downloadResponseDetails.ParseXml(downloadResponse.Data, new string[] { "transaction-id", "is-init", "files" });

                var transactionId = downloadResponseDetails.GetValueOrDefault("transaction-id", "").ToString();
                var isInit = bool.Parse(downloadResponseDetails.GetValueOrDefault("is-init", "").ToString());
                var files = downloadResponseDetails.GetValueOrDefault("files", "").ToString();

                syncOptions.RequestInit =
                session.ForceInit = isInit;

                if (isInit)
                {
                    // The tables are named one by one here rather than deleted through the group
                    // object.
                    subscriber.DeleteAllData("Stat", "StatViste", "StatVal");
                }

                if (files != "" || isInit)
                {
                    subscriber.BeginReceive(downloadTransaction, downloadGroup);
                    try
                    {
                        XmlDocument outputList = new XmlDocument();
                        outputList.Load(new MemoryStream(Encoding.UTF8.GetBytes(string.Format("<files>{0}</files>", files))));
                        XmlNodeList outputFileList = outputList.SelectNodes("/files/file-name");
                        int downloadProgress = 0;
                        client.Progress += new EventHandler<ProgressEventArgs>(client_DowloadProgress);
                        foreach (XmlNode f in outputFileList)
                        {
                            downloadProgress++;
                            this.downloadMessage = string.Format("File {0}/{1}", downloadProgress, outputFileList.Count);
                            DownloadFile(client, session, transactionId, downloadTransaction.Id, f.InnerText, downloadProgress, outputFileList.Count);
                        }
                        this.downloadMessage = "";
                        client.Progress -= new EventHandler<ProgressEventArgs>(client_DowloadProgress);
                        this.OnUpdateStatus("caricamento dati in mobile...");
                        subscriber.ReceiveGroup(downloadTransaction);
                        foreach (TableFile downloadTable in downloadGroup.TableFiles.Values)
                        {
                            sessionInfo.RecordReceived += downloadTable.TableStatistics.RecordReceived;
                        }
                        this.OnUpdateStatus("salvataggio dati in mobile...");
                        subscriber.Commit(downloadTransaction);
                        this.OnSyncDataDownloadTerminated();
                    }
                    catch (Exception downloadERR)
                    {
                        try
                        {
                            subscriber.Rollback(downloadTransaction);
                        }
                        catch (Exception exRoll)
                        {
                        }
                        throw;
                    }
                }
                downloadResponse = this.SendSyncCommit(client, session, transactionId);

            }
            catch (SyncNoDataException)
            {
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                syncOptions.RequestInit =
                session.ForceInit = forceInit;
            }
        }
        /// <summary>
        /// Downloads the DocStor table in the same way as the group helpers. Because it is a single
        /// table, it uses ReceiveTable and adds that table's own RecordReceived to the summary. On
        /// init it deletes all of the table's data first, and the finally block sets both flags
        /// back to the saved session.ForceInit.
        /// </summary>
        void SyncDocStor(MessageClient client, SyncSession session, SyncSubscriber subscriber, SyncSessionInfo sessionInfo)
        {
            bool forceInit = session.ForceInit;
            try
            {
                session.ReleaseDatabase();

                session.ForceInit = this.syncOptions.RequestInit;

                DocStor downloadFile = new DocStor(session);

                ISyncTransaction downloadTransaction = subscriber.PrepareReceive(downloadFile);

                ActionResponseText downloadResponse = SendSyncBeginDownload(client, session, downloadFile);

                Dictionary<string, string> downloadResponseDetails = new Dictionary<string, string>();
                downloadResponseDetails.ParseXml(downloadResponse.Data, new string[] { "transaction-id", "is-init", "files" });

                var transactionId = downloadResponseDetails.GetValueOrDefault("transaction-id", "").ToString();
                var isInit = bool.Parse(downloadResponseDetails.GetValueOrDefault("is-init", "").ToString());
                var files = downloadResponseDetails.GetValueOrDefault("files", "").ToString();

                syncOptions.RequestInit =
                session.ForceInit = isInit;

                if (isInit)
                {
                    subscriber.DeleteAllData(downloadFile);
                }

                if (files != "" || isInit)
                {
                    subscriber.BeginReceive(downloadTransaction, downloadFile);
                    try
                    {
                        XmlDocument outputList = new XmlDocument();
                        outputList.Load(new MemoryStream(Encoding.UTF8.GetBytes(string.Format("<files>{0}</files>", files))));
                        XmlNodeList outputFileList = outputList.SelectNodes("/files/file-name");
                        int downloadProgress = 0;
                        client.Progress += new EventHandler<ProgressEventArgs>(client_DowloadProgress);
                        foreach (XmlNode f in outputFileList)
                        {
                            downloadProgress++;
                            this.downloadMessage = string.Format("File {0}/{1}", downloadProgress, outputFileList.Count);
                            DownloadFile(client, session, transactionId, downloadTransaction.Id, f.InnerText, downloadProgress, outputFileList.Count);
                        }
                        this.downloadMessage = "";
                        client.Progress -= new EventHandler<ProgressEventArgs>(client_DowloadProgress);
                        this.OnUpdateStatus("caricamento storico doc. in mobile...");
                        subscriber.ReceiveTable(downloadTransaction);
                        sessionInfo.RecordReceived += downloadFile.TableStatistics.RecordReceived;

                        this.OnUpdateStatus("salvataggio storico doc. in mobile...");
                        subscriber.Commit(downloadTransaction);

                        this.OnSyncDataDownloadTerminated();
                    }
                    catch (Exception downloadERR)
                    {
                        try
                        {
                            subscriber.Rollback(downloadTransaction);
                        }
                        catch (Exception exRoll)
                        {
                        }
                        throw;
                    }
                }
                downloadResponse = this.SendSyncCommit(client, session, transactionId);

            }
            catch (SyncNoDataException)
            {
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                syncOptions.RequestInit =
                session.ForceInit = forceInit;
            }
        }

        /// <summary>
        /// Sends an echo on the client that raised the event. The sender must be a MessageClient,
        /// or the cast throws.
        /// </summary>
        void Client_Waiting(object sender, EventArgs e)
        {
            this.Echo((MessageClient)sender, "b:a");
        }

        /// <summary>
        /// Shows the percentage received and the total size in a readable unit: MB above 512 KiB,
        /// KB above 512 bytes, bytes otherwise. For example, Count 700000 and Received 350000 give
        /// 50% of 0.67 MB, and Count 600 shows as 0.59 KB.
        /// </summary>
        void client_DowloadProgress(object sender, ProgressEventArgs e)
        {
            double progress = Math.Round((double)(e.Received) / ((double)(e.Count)) * 100);

            double countOut;
            string suffix = "";
            if (e.Count > 1048576 / 2)
            {
                suffix = "MB";
                countOut = Math.Round(e.Count / 1048576.0, 2);
            }
            else if (e.Count > 1024 / 2)
            {
                suffix = "KB";
                countOut = Math.Round(e.Count / 1024.0, 2);
            }
            else
            {
                suffix = "B";
                countOut = e.Count;
            }

            string msg;
            if (string.IsNullOrEmpty(this.downloadMessage))
            {
                // Without a file label the generic transfer text is used. With one, it reads for
                // example "File 2/3 0.67 MB: 50%".
                msg = string.Format("Trasferimento in corso di {1} {2}: {0}%", progress, countOut, suffix);
            }
            else 
            {
                msg = string.Format("{3} {1} {2}: {0}%", progress, countOut, suffix, this.downloadMessage);
            }

            this.OnUpdateStatus(msg);
        }

        /// <summary>
        /// Extracts each archive entry that passes IsRelativeEntryName into ResourceFilesPath,
        /// creating the entry's subfolders first. Entries that fail the check are skipped without
        /// error.
        /// </summary>
        void UnpackResourceFiles(string pathIn)
        {
            using (ZipStorer zipFile = ZipStorer.Open(pathIn, FileAccess.Read))
            {
                foreach (ZipStorer.ZipFileEntry entry in zipFile.ReadCentralDir())
                {
                    if (!IsRelativeEntryName(entry.FilenameInZip))
                    {
                        continue;
                    }
                    string pathOut = Path.Combine(this.syncOptions.ResourceFilesPath, entry.FilenameInZip);
                    string dir = Path.GetDirectoryName(pathOut);
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    zipFile.ExtractFile(entry, pathOut);
                }
            }
        }

        /// <summary>
        /// Accepts only names that stay below the target folder. The name must be non-empty and not
        /// rooted, and no segment, split on either slash and trimmed, may be "..". For example,
        /// "img/a.png" passes, while "../a.png" and "img/ .. /a.png" fail.
        /// </summary>
        private static bool IsRelativeEntryName(string name)
        {
            if (string.IsNullOrEmpty(name) || Path.IsPathRooted(name))
            {
                return false;
            }
            foreach (string part in name.Split('/', '\\'))
            {
                if (part.Trim() == "..")
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Applies a received file set to destFolder. The source is pathIn/transactionId/Files, and
        /// each of its subfolders is handled as one segment. In ForceInit mode the destination's
        /// top-level files are removed first. In each segment, "_deleted" markers remove the
        /// matching destination file, and then the segment's folders and files are mirrored into
        /// destFolder, overwriting existing files.
        /// </summary>
        private void UpdateFileImages(string pathIn, string transactionId, string destFolder, SyncFilesMode syncFiles)
        {
            string path = Path.Combine(pathIn, transactionId);
            path = Path.Combine(path, "Files");
            //pulisco la cartella degli files
            if (Directory.Exists(destFolder))
            {
                // Only the files directly in destFolder are deleted; subfolders and their contents
                // stay. CreateDirectory on the existing folder has no effect.
                if (syncFiles == SyncFilesMode.ForceInit)
                {
                    foreach (string fn in Directory.GetFiles(destFolder))
                    {
                        File.Delete(fn);
                    }
                    Directory.CreateDirectory(destFolder);
                }
            }
            else
            {
                Directory.CreateDirectory(destFolder);
            }
            string destRoot;
            if (Directory.Exists(path))
            {
                foreach (string seg in Directory.GetDirectories(path))
                {
                    foreach (string df in Directory.GetFiles(seg, "*_deleted"))
                    {
                        //cancella file presente in destFolder
                        destRoot = Path.GetFileName(df);
                        // Strips the eight-character "_deleted" suffix; for example,
                        // "logo.png_deleted" deletes destFolder/logo.png, and then the marker
                        // itself is deleted.
                        destRoot = destRoot.Remove(destRoot.Length - 8, 8);
                        destRoot = Path.Combine(destFolder, destRoot);
                        if (File.Exists(destRoot))
                        {
                            File.Delete(destRoot);
                        }
                        File.Delete(df);
                    }

                    // Neither call recurses, so only the direct child folders and files of each
                    // segment are created or copied. Target paths come from replacing the segment
                    // path text with destFolder.
                    foreach (string d in Directory.GetDirectories(seg, "*"))
                    {
                        Directory.CreateDirectory(d.Replace(seg, destFolder));
                    }
                    foreach (string fn in Directory.GetFiles(seg, "*.*"))
                    {
                        File.Copy(fn, fn.Replace(seg, destFolder), true);
                    }
                }
            }
        }

        /// <summary>
        /// Sends a close-of-work-shift action that includes the device's clock in invariant
        /// "yyyy-MM-dd HH:mm:ss" format, with empty printer and report parameters. 60000 and 5 are
        /// passed to SendTextAction. The reply is not read, so success means only that
        /// SendTextAction did not throw.
        /// </summary>
        public void SendActionCloseWorkShift(MessageClient client, int codMag, string codAge)
        {
            string buffer = string.Format("<parameters><credential>{0}</credential><az>{1}</az><pubid>{2}</pubid><partid>{3}</partid><codmag>{4}</codmag><codage>{5}</codage><orapalmare>{6}</orapalmare><printer></printer><report-parameters></report-parameters></parameters>",
                syncOptions.Credentials, syncOptions.Azienda, syncOptions.PubbId, syncOptions.PartId, codMag, codAge, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss",CultureInfo.InvariantCulture));
            ActionResponseText response = this.SendTextAction(client, "close-work-shift", buffer, 60000, 5);
        }
        /// <summary>
        /// Asks the server to create an XE document. The type is sent as its numeric enum value and
        /// the date as the date part in "yyyyMMdd" format. The result is built from the reply's
        /// anno, nr and serie; for example, nr 12 and serie B give "anno &lt;anno&gt; nr 12/B".
        /// </summary>
        public string SendActionCreateXEDocument(MessageClient client, DocXETipo tipo , DateTime data,string codAge , int codMag)
        {
            string buffer = string.Format("<parameters><credential>{0}</credential><az>{1}</az><pubid>{2}</pubid><partid>{3}</partid><tipo>{4}</tipo><codmag>{5}</codmag><codage>{6}</codage><data>{7}</data><orapalmare>{8}</orapalmare></parameters>",
                syncOptions.Credentials, syncOptions.Azienda, syncOptions.PubbId, syncOptions.PartId, (int)tipo, codMag, codAge, data.Date.ToString("yyyyMMdd"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            
            ActionResponseText response = this.SendTextAction(client, "create-xedocument", buffer, 60000, 5);
            return string.Format("anno {0} nr {1}/{2}", XmlInnerTextSimple(response.Data, "anno"), XmlInnerTextSimple(response.Data, "nr"), XmlInnerTextSimple(response.Data, "serie")); 
        }
    }
}
