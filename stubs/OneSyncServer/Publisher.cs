// Stand-in for the head office "One" sync server (stubs/OneSyncServer): the publisher side of a
// sync transaction, run with the project's own engine (008) and publication (009) over the
// stand-in's database. A download reads the device's subscription (ReadPublisherSyncSubCommand),
// selects the rows of the group's tables (init, or the changes logged in SysSyncData since the id
// the device sent) and publishes them (ArchiveSchemaCommand, the tables' SendCommand phases,
// PublishArchiveCommand); an upload is checked, joined and unpacked (PrepareArchiveCommand), then
// reconciled table by table (ReceiveCommand phases: ReconcileData/DocsPublisherCommand,
// LockDocumentsCommand) in one database transaction, queued for the head office
// (UpdateSyncQueueTransactCommand) and recorded in the subscription (UpdateSyncSub(State)Command).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using LorleTec.Core.Extensions;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Sync.Common;
using LorleTec.Sync.Common.Commands;
using LorleTec.Sync.Common.Enums;

namespace OneSyncServer
{
    /// <summary>
    /// A transaction of a sync session: a download the server publishes or an upload it takes,
    /// with the session values it was begun with, which its commit needs again.
    /// </summary>
    public class SyncTransact
    {
        public string Id;
        public bool Upload;
        public TableFilesGroup Group;
        public TableFile Table;
        public bool IsInit;
        public long MaxSyncDataId;
        public DateTime DataSync;
        public bool Committed;

        public string SyncSubTabella
        {
            get { return Group != null ? Group.SyncSubTabella : Table.Name; }
        }

        public IEnumerable<TableFile> TableFiles
        {
            get { return Group != null ? (IEnumerable<TableFile>)Group.TableFiles.Values : new[] { Table }; }
        }
    }

    public static class Publisher
    {
        /// <summary>
        /// An upload records the device's last change taken in SysSyncSubState under the group's
        /// name with this suffix ("MobileUpload"): the group's own row ("Mobile") holds the last
        /// change sent to the device.
        /// </summary>
        const string UPLOAD_STATE = "Upload";

        static void Run(SyncCommandBase command)
        {
            if (command == null)
            {
                return;
            }
            using (command)
            {
                if (!command.Execute())
                {
                    throw new SyncCommandException(string.Format("{0} non riuscito", command.GetType().Name));
                }
            }
        }

        static string NewTransactionId()
        {
            // no '_': the part names are "<transaction>_<MD5>.compress_NN"
            return Guid.NewGuid().ToString("N");
        }

        static void Resolve(PublisherSession session, SyncTransact t, string groupName, string tableName)
        {
            if (!string.IsNullOrEmpty(groupName))
            {
                t.Group = session.PublicationNamesResolver.ResolveTableFilesGroup(session, groupName);
            }
            else
            {
                t.Table = session.PublicationNamesResolver.ResolveTableFile(session, tableName);
            }
        }

        static void ReadSubscription(PublisherSession session, SyncTransact t)
        {
            Run(t.Group != null ? new ReadPublisherSyncSubCommand(session, t.Id, t.Group) : new ReadPublisherSyncSubCommand(session, t.Id, t.Table));
        }

        static long MaxSyncDataId(PublisherSession session)
        {
            using (DbCommand cmd = session.CreateCommand("select coalesce(max(Id), 0) from SysSyncData"))
            {
                return Convert.ToInt64(cmd.ExecuteScalar());
            }
        }

        #region Download

        /// <summary>
        /// Publishes the rows of a group (or of one table) for the device into the session's Out
        /// folder and returns the transaction; files gets the part names the device asks for, without
        /// the transaction prefix. With no change to send, and no init, nothing is published.
        /// </summary>
        public static SyncTransact BeginDownload(PublisherSession session, string groupName, string tableName, bool isInit, long fromSyncDataId, out List<string> files)
        {
            SyncTransact t = new SyncTransact() { Id = NewTransactionId() };
            try
            {
                session.DataSelectCustomTagsCache.Clear();
                session.Subscribed = false;
                session.ForceInit = isInit;
                session.PrecSyncDataId = fromSyncDataId;
                session.DataSync = DateTime.Now;
                Resolve(session, t, groupName, tableName);
                ReadSubscription(session, t);
                session.MaxSyncDataId = MaxSyncDataId(session);

                Run(new PrepareFolderOutCommand(session, t.Id));
                string tmpOut = Path.Combine(session.SessionTmpPathOut, t.Id);
                int rows = 0;
                foreach (TableFile table in t.TableFiles)
                {
                    if (session.IsInit)
                    {
                        WriteSchemaScripts(table, tmpOut);
                        Run(new ArchiveSchemaCommand(session, t.Id, table));
                    }
                    Run(table.SendCommand(session, t.Id, SendPhase.Archive));
                    rows += table.TableStatistics.RecordSended;
                }
                foreach (TableFile table in t.TableFiles)
                {
                    Run(table.SendCommand(session, t.Id, SendPhase.AfterCommit));
                }
                if (session.IsInit || rows > 0)
                {
                    Run(new PublishArchiveCommand(session, t.Id));
                }

                files = Directory.GetFiles(session.SessionPathOut, t.Id + "_*.compress_??")
                    .Select(f => Path.GetFileName(f).Substring(t.Id.Length + 1))
                    .OrderBy(f => f.Substring(f.Length - 2), StringComparer.Ordinal)
                    .ToList();
                t.IsInit = session.IsInit;
                t.MaxSyncDataId = session.MaxSyncDataId;
                t.DataSync = session.DataSync;
                Program.Log("  {0} {1}: {2} righe{3}, {4} file, SysSyncData ({5}, {6}]", t.Group != null ? t.Group.Name : t.Table.Name, t.Id,
                    rows, t.IsInit ? " (init)" : "", files.Count, session.PrecSyncDataId, t.MaxSyncDataId);
                return t;
            }
            finally
            {
                session.ReleaseDatabase();
            }
        }

        /// <summary>
        /// The schema of each table the device creates on an init, one statement a file, for
        /// ArchiveSchemaCommand ("&lt;table&gt;.NN.sql").
        /// </summary>
        static void WriteSchemaScripts(TableFile table, string path)
        {
            int i = 0;
            foreach (DataSchema schema in table.DataSchemas.Values)
            {
                List<string> statements = new List<string>() { schema.TableDrop.Sql, schema.Table.Sql };
                statements.AddRange(schema.Triggers.Select(tr => tr.Sql));
                foreach (string sql in statements.Where(s => !string.IsNullOrEmpty(s)))
                {
                    File.WriteAllText(Path.Combine(path, string.Format("{0}.{1:00}.sql", table.Name, ++i)), sql.Trim());
                }
            }
        }

        /// <summary>
        /// The full path of a published part ("&lt;MD5&gt;.compress_NN"), or null.
        /// </summary>
        public static string DownloadFilePath(PublisherSession session, SyncTransact t, string fileName)
        {
            if (t.Upload || fileName != Path.GetFileName(fileName))
            {
                return null;
            }
            string path = Path.Combine(session.SessionPathOut, t.Id + "_" + fileName);
            return File.Exists(path) ? path : null;
        }

        static void CommitDownload(PublisherSession session, SyncTransact t)
        {
            session.ForceInit = t.IsInit;
            session.Subscribed = !t.IsInit;
            session.MaxSyncDataId = t.MaxSyncDataId;
            session.DataSync = t.DataSync;
            session.BeginTransaction();
            try
            {
                Run(t.Group != null ? new UpdateSyncSubCommand(session, t.Id, t.Group, SyncTransactionDirection.Send) : new UpdateSyncSubCommand(session, t.Id, t.Table, SyncTransactionDirection.Send));
                Run(t.Group != null ? new UpdateSyncSubStateCommand(session, t.Id, t.Group) : new UpdateSyncSubStateCommand(session, t.Id, t.Table));
                if (t.IsInit)
                {
                    // The device made its database anew: its change log starts again from 1.
                    using (DbCommand cmd = session.CreateCommand("update SysSyncSubState set UltSyncDataId = 0 where PartId = @PartId and Tabella = @Tabella"))
                    {
                        cmd.AddParameter("@PartId", DbType.String).Value = session.SubscriberPartId;
                        cmd.AddParameter("@Tabella", DbType.String).Value = t.SyncSubTabella + UPLOAD_STATE;
                        cmd.ExecuteNonQuery();
                    }
                }
                session.CommitTransaction();
            }
            catch
            {
                session.RollbackTransaction();
                throw;
            }
            Run(new CleanUpFolderOutCommand(session, t.Id));
        }

        #endregion

        #region Upload

        static TableFilesGroup UploadState(PublisherSession session, SyncTransact t)
        {
            return new TableFilesGroup(session, "UploadState", t.SyncSubTabella + UPLOAD_STATE);
        }

        /// <summary>
        /// Opens an upload of the device's changes up to toSyncDataId (its SysSyncData ids) and
        /// returns the id after which the device is to send: the last one an upload of this device
        /// committed, or 0 when the device's log starts lower than that (a new database).
        /// </summary>
        public static SyncTransact BeginUpload(PublisherSession session, string groupName, string tableName, long toSyncDataId, out long fromSyncDataId)
        {
            SyncTransact t = new SyncTransact() { Id = NewTransactionId(), Upload = true };
            try
            {
                session.Subscribed = false;
                session.ForceInit = false;
                session.PrecSyncDataId = 0;
                session.DataSync = DateTime.Now;
                Resolve(session, t, groupName, tableName);
                ReadSubscription(session, t);

                // only one transaction's parts may stand in the In folder
                if (Directory.Exists(session.SessionPathIn))
                {
                    Directory.Delete(session.SessionPathIn, true);
                }
                Run(new PrepareFolderInCommand(session, t.Id));

                fromSyncDataId = 0;
                using (DbCommand cmd = session.CreateCommand("select UltSyncDataId from SysSyncSubState where PartId = @PartId and Tabella = @Tabella"))
                {
                    cmd.AddParameter("@PartId", DbType.String).Value = session.SubscriberPartId;
                    cmd.AddParameter("@Tabella", DbType.String).Value = t.SyncSubTabella + UPLOAD_STATE;
                    object last = cmd.ExecuteScalar();
                    if (last != null && last != DBNull.Value && Convert.ToInt64(last) <= toSyncDataId)
                    {
                        fromSyncDataId = Convert.ToInt64(last);
                    }
                }

                t.IsInit = session.IsInit;
                t.MaxSyncDataId = toSyncDataId;
                t.DataSync = session.DataSync;
                return t;
            }
            finally
            {
                session.ReleaseDatabase();
            }
        }

        /// <summary>
        /// Keeps a part the device sent as "&lt;transaction&gt;_&lt;MD5&gt;.compress_NN"; false if the
        /// name is not a part's or the content does not give the MD5 of its name.
        /// </summary>
        public static bool SaveUploadFile(PublisherSession session, SyncTransact t, string fileName, byte[] content)
        {
            string[] parts = Path.GetFileNameWithoutExtension(fileName).Split('_');
            if (!t.Upload || t.Committed || fileName != Path.GetFileName(fileName) || parts.Length != 1
                || !Path.GetExtension(fileName).StartsWith(".compress_", StringComparison.Ordinal))
            {
                return false;
            }
            string md5;
            using (MD5 hash = MD5.Create())
            {
                md5 = string.Concat(hash.ComputeHash(content).Select(b => b.ToString("X2")));
            }
            if (string.Compare(md5, parts[0], true) != 0)
            {
                return false;
            }
            File.WriteAllBytes(Path.Combine(session.SessionPathIn, t.Id + "_" + fileName), content);
            return true;
        }

        static void CommitUpload(PublisherSession session, SyncTransact t)
        {
            session.ForceInit = false;
            session.Subscribed = !t.IsInit;
            session.MaxSyncDataId = t.MaxSyncDataId;
            session.DataSync = t.DataSync;
            bool hasData = Directory.GetFiles(session.SessionPathIn, t.Id + "_*.compress_??").Length > 0;
            if (hasData)
            {
                Run(new PrepareArchiveCommand(session, t.Id));
            }
            int rows = 0;
            int conflicts = 0;
            session.BeginTransaction();
            try
            {
                if (hasData)
                {
                    foreach (TableFile table in t.TableFiles)
                    {
                        Run(table.ReceiveCommand(session, t.Id, ReceivePhase.UnArchive));
                        Run(table.ReceiveCommand(session, t.Id, ReceivePhase.Reconcile));
                        rows += table.TableStatistics.RecordReceived;
                        conflicts += table.TableStatistics.RecordConficted;
                    }
                    foreach (TableFile table in t.TableFiles)
                    {
                        Run(table.ReceiveCommand(session, t.Id, ReceivePhase.AfterCommit));
                    }
                    QueueReceivedRows(session, t);
                    Run(new UpdateSyncQueueTransactCommand(session, t.Id));
                }
                Run(t.Group != null ? new UpdateSyncSubCommand(session, t.Id, t.Group, SyncTransactionDirection.Receive) : new UpdateSyncSubCommand(session, t.Id, t.Table, SyncTransactionDirection.Receive));
                Run(new UpdateSyncSubStateCommand(session, t.Id, UploadState(session, t)));
                session.CommitTransaction();
            }
            catch
            {
                session.RollbackTransaction();
                throw;
            }
            Program.Log("  {0} {1}: {2} righe ricevute, {3} in conflitto, SysSyncData del dispositivo fino a {4}", t.SyncSubTabella, t.Id, rows, conflicts, t.MaxSyncDataId);
            Run(new CleanUpTmpInCommand(session, t.Id));
            Directory.Delete(session.SessionPathIn, true);
        }

        /// <summary>
        /// What came from the device goes into SyncQueue for the head office, under "Mobile-&lt;agent&gt;";
        /// UpdateSyncQueueTransactCommand stamps it with the commit.
        /// </summary>
        static void QueueReceivedRows(PublisherSession session, SyncTransact t)
        {
            using (DbCommand cmd = session.CreateCommand("insert into SyncQueue (DbUidIns, Tabella, GuidRec, Oper, DataIns, Transact) values (@DbUidIns, @Tabella, @GuidRec, @Oper, @DataIns, null)"))
            {
                cmd.AddParameter("@DbUidIns", DbType.String).Value = "Mobile-" + session.DataPartId;
                cmd.AddParameter("@Tabella", DbType.String);
                cmd.AddParameter("@GuidRec", DbType.Guid);
                cmd.AddParameter("@Oper", DbType.Byte);
                cmd.AddParameter("@DataIns", DbType.DateTime).Value = DateTime.Now;
                foreach (TableFile table in t.TableFiles)
                {
                    foreach (DataSelect ds in table.DataHolder.DataSelects.Values.Where(s => s.HasData))
                    {
                        foreach (Row row in ds.DataTable.Rows)
                        {
                            byte oper = row.Field<byte>("SyncOper");
                            cmd.SetParameterValue("@Tabella", ds.Name);
                            cmd.SetParameterValue("@GuidRec", oper == (byte)ReconcileDataOperation.Insert ? row.Field<Guid>("Guid") : row.Field<Guid>("SyncGuidRec"));
                            cmd.SetParameterValue("@Oper", oper);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Commits a transaction once; a commit sent again (the device retries on a timeout)
        /// finds it done.
        /// </summary>
        public static void Commit(PublisherSession session, SyncTransact t)
        {
            if (t.Committed)
            {
                return;
            }
            try
            {
                if (t.Upload)
                {
                    CommitUpload(session, t);
                }
                else
                {
                    CommitDownload(session, t);
                }
                t.Committed = true;
            }
            finally
            {
                session.ReleaseDatabase();
            }
        }
    }
}
