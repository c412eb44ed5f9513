using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using LorleTec.Sync.Common;
using LorleTec.Sync.Common.Commands;
using LorleTec.Sync.Common.Enums;

namespace LorleTec.Sync.SQLite.Subscriber
{
    /// <summary>
    /// Motore di sincronizzazione del dispositivo. Invio: le modifiche registrate in SysSyncData
    /// (da PrecSyncDataId escluso a MaxSyncDataId compreso) sono lette con le select delle
    /// tabelle, archiviate e pubblicate nella cartella Out della sessione. Ricezione: i file
    /// scaricati in SessionPathIn ("&lt;transazione&gt;_&lt;MD5&gt;.compress_NN") sono verificati,
    /// uniti ed estratti, poi applicati al database in un'unica transazione con il tracciamento
    /// sospeso, e lo stato della sottoscrizione (SysSyncSub, SysSyncSubState) viene aggiornato.
    /// </summary>
    public class SyncSubscriber
    {
        private SyncSession session;

        /// <summary>
        /// Inizio dell'elaborazione di una tabella.
        /// </summary>
        public event EventHandler<TableProgressEventArgs> BeginTable;

        /// <summary>
        /// Avanzamento dell'elaborazione di una tabella.
        /// </summary>
        public event EventHandler<TableProgressEventArgs> ProgressTable;

        public SyncSubscriber(SyncSession session)
        {
            this.session = session;
        }

        #region Invio

        /// <summary>
        /// Fissa l'ultimo Id di SysSyncData da inviare (MaxSyncDataId); l'invio legge sempre le
        /// modifiche, mai tutte le righe, quindi la sessione conta come sottoscritta.
        /// </summary>
        public ISyncTransaction PrepareSend(TableFilesGroup group)
        {
            SyncTransaction transaction = new SyncTransaction(SyncTransactionDirection.Send, group, null);
            session.Subscribed = true;
            using (DbCommand cmd = session.CreateCommand("select coalesce(max(Id), 0) from SysSyncData"))
            {
                session.MaxSyncDataId = Convert.ToInt64(cmd.ExecuteScalar());
            }
            return transaction;
        }

        public void BeginSend(ISyncTransaction transaction, TableFilesGroup group)
        {
            SyncTransaction t = (SyncTransaction)transaction;
            t.Group = group;
            Execute(new PrepareFolderOutCommand(session, t.Id));
        }

        /// <summary>
        /// Archivia i dati di ogni tabella del gruppo e li pubblica, divisi in parti, nella
        /// cartella Out. Senza righe da inviare non pubblica niente: SyncNoDataException.
        /// </summary>
        public void SendGroup(ISyncTransaction transaction)
        {
            SyncTransaction t = (SyncTransaction)transaction;
            List<TableFile> tables = t.Group.TableFiles.Values.ToList();
            int records = 0;
            foreach (TableFile tableFile in tables)
            {
                OnBeginTable(tableFile.Name);
                ExecuteTableCommand(tableFile, tableFile.SendCommand(session, t.Id, SendPhase.Archive));
                records += tableFile.TableStatistics.RecordSended;
            }
            if (records == 0)
            {
                throw new SyncNoDataException("Nessun dato da inviare");
            }
            foreach (TableFile tableFile in tables)
            {
                ExecuteTableCommand(tableFile, tableFile.SendCommand(session, t.Id, SendPhase.AfterCommit));
            }
            Execute(new PublishArchiveCommand(session, t.Id));
        }

        #endregion

        #region Ricezione

        public ISyncTransaction PrepareReceive(TableFilesGroup group)
        {
            SyncTransaction transaction = new SyncTransaction(SyncTransactionDirection.Receive, group, null);
            ReadSyncSub(new ReadSubscriberSyncSubCommand(session, transaction.Id, group));
            return transaction;
        }

        public ISyncTransaction PrepareReceive(TableFile tableFile)
        {
            SyncTransaction transaction = new SyncTransaction(SyncTransactionDirection.Receive, null, tableFile);
            ReadSyncSub(new ReadSubscriberSyncSubCommand(session, transaction.Id, tableFile));
            return transaction;
        }

        /// <summary>
        /// Legge dallo stato della sottoscrizione l'Id da cui ricevere (PrecSyncDataId); un
        /// database senza tabelle di sincronizzazione non è sottoscritto.
        /// </summary>
        private void ReadSyncSub(ReadSyncSubCommand command)
        {
            session.Subscribed = false;
            session.PrecSyncDataId = 0;
            if (ExistsTable("SysSyncSub") && ExistsTable("SysSyncSubState"))
            {
                Execute(command);
            }
        }

        public void BeginReceive(ISyncTransaction transaction, TableFilesGroup group)
        {
            ((SyncTransaction)transaction).Group = group;
            Execute(new PrepareFolderInCommand(session, transaction.Id));
        }

        public void BeginReceive(ISyncTransaction transaction, TableFile tableFile)
        {
            ((SyncTransaction)transaction).TableFile = tableFile;
            Execute(new PrepareFolderInCommand(session, transaction.Id));
        }

        public void ReceiveGroup(ISyncTransaction transaction)
        {
            SyncTransaction t = (SyncTransaction)transaction;
            Receive(t, t.Group.TableFiles.Values.ToList(),
                new UpdateSyncSubCommand(session, t.Id, t.Group, SyncTransactionDirection.Receive),
                new UpdateSyncSubStateCommand(session, t.Id, t.Group));
        }

        public void ReceiveTable(ISyncTransaction transaction)
        {
            SyncTransaction t = (SyncTransaction)transaction;
            Receive(t, new List<TableFile>() { t.TableFile },
                new UpdateSyncSubCommand(session, t.Id, t.TableFile, SyncTransactionDirection.Receive),
                new UpdateSyncSubStateCommand(session, t.Id, t.TableFile));
        }

        /// <summary>
        /// Le parti scaricate sono verificate (MD5 nel nome), unite ed estratte; poi, nella
        /// transazione del database e con il tracciamento sospeso (i dati ricevuti non devono
        /// tornare al server), ogni tabella è letta e riconciliata, seguono le fasi finali delle
        /// tabelle e lo stato della sottoscrizione. Il commit lo fa Commit.
        /// </summary>
        private void Receive(SyncTransaction t, List<TableFile> tables, SyncCommandBase updateSyncSub, SyncCommandBase updateSyncSubState)
        {
            if (!new PrepareArchiveCommand(session, t.Id).Execute())
            {
                throw new SyncCommandException("Uno o più files dati ricevuti risultano corrotti");
            }
            session.BeginTransaction();
            Execute(new SuspendTrackingCommand(session, t.Id));
            foreach (TableFile tableFile in tables)
            {
                OnBeginTable(tableFile.Name);
                ExecuteTableCommand(tableFile, tableFile.ReceiveCommand(session, t.Id, ReceivePhase.UnArchive));
                ExecuteTableCommand(tableFile, tableFile.ReceiveCommand(session, t.Id, ReceivePhase.Reconcile));
            }
            foreach (TableFile tableFile in tables)
            {
                ExecuteTableCommand(tableFile, tableFile.ReceiveCommand(session, t.Id, ReceivePhase.AfterCommit));
            }
            Execute(updateSyncSub);
            Execute(updateSyncSubState);
            Execute(new ResumeTrackingCommand(session, t.Id));
        }

        #endregion

        #region Transazione

        /// <summary>
        /// Ricezione: conferma i dati ricevuti. In entrambe le direzioni pulisce le cartelle della
        /// transazione, così le parti di una transazione non restano per la successiva.
        /// </summary>
        public void Commit(ISyncTransaction transaction)
        {
            if (transaction.Direction == SyncTransactionDirection.Receive)
            {
                session.CommitTransaction();
            }
            CleanUp(transaction);
        }

        public void Rollback(ISyncTransaction transaction)
        {
            if (transaction.Direction == SyncTransactionDirection.Receive)
            {
                session.RollbackTransaction();
            }
            CleanUp(transaction);
        }

        private void CleanUp(ISyncTransaction transaction)
        {
            if (transaction.Direction == SyncTransactionDirection.Receive)
            {
                Execute(new CleanUpFolderInCommand(session, transaction.Id));
            }
            else
            {
                Execute(new CleanUpFolderOutCommand(session, transaction.Id));
            }
        }

        #endregion

        #region Schema e dati

        /// <summary>
        /// Crea (dopo averle eliminate) le tabelle dei gruppi, con i loro trigger di
        /// tracciamento.
        /// </summary>
        public void CreateSchema(params TableFilesGroup[] groups)
        {
            CreateSchema(groups.SelectMany(g => g.TableFiles.Values).ToArray());
        }

        public void CreateSchema(params TableFile[] tableFiles)
        {
            List<string> sqls = new List<string>();
            foreach (TableFile tableFile in tableFiles)
            {
                foreach (DataSchema schema in tableFile.DataSchemas.Values)
                {
                    sqls.Add(schema.TableDrop.Sql);
                    sqls.Add(schema.Table.Sql);
                    sqls.AddRange(schema.Triggers.Select(tr => tr.Sql));
                }
            }
            ExecuteInTransaction(sqls.Where(s => !string.IsNullOrEmpty(s)));
        }

        public void DeleteAllData(TableFilesGroup group)
        {
            DeleteAllData(group.TableFiles.Values.SelectMany(tf => tf.DataSchemas.Keys).ToArray());
        }

        public void DeleteAllData(TableFile tableFile)
        {
            DeleteAllData(tableFile.DataSchemas.Keys.ToArray());
        }

        public void DeleteAllData(params string[] tableNames)
        {
            ExecuteInTransaction(tableNames.Select(t => "delete from " + t));
        }

        #endregion

        #region Interne

        private void ExecuteInTransaction(IEnumerable<string> sqls)
        {
            session.BeginTransaction();
            try
            {
                foreach (string sql in sqls)
                {
                    using (DbCommand cmd = session.CreateCommand(sql))
                    {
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
        }

        private bool ExistsTable(string tableName)
        {
            using (DbCommand cmd = session.CreateCommand("select count(*) from sqlite_master where type = 'table' and name = @name"))
            {
                DbParameter p = cmd.CreateParameter();
                p.ParameterName = "@name";
                p.Value = tableName;
                cmd.Parameters.Add(p);
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Un comando che non riesce ferma la sincronizzazione.
        /// </summary>
        private void Execute(SyncCommandBase command)
        {
            using (command)
            {
                if (!command.Execute())
                {
                    throw new SyncCommandException(string.Format("{0} non riuscito", command.GetType().Name));
                }
            }
        }

        private void ExecuteTableCommand(TableFile tableFile, SyncCommandBase command)
        {
            if (command != null)
            {
                command.Progress += (sender, e) => OnProgressTable(tableFile.Name, e.Progress);
                Execute(command);
            }
        }

        private void OnBeginTable(string tableName)
        {
            if (BeginTable != null)
            {
                BeginTable(this, new TableProgressEventArgs(tableName, 0));
            }
        }

        private void OnProgressTable(string tableName, double progress)
        {
            if (ProgressTable != null)
            {
                ProgressTable(this, new TableProgressEventArgs(tableName, progress));
            }
        }

        /// <summary>
        /// Transazione di invio o ricezione: il suo Id dà il nome ai file ("&lt;Id&gt;_...") e
        /// non deve contenere '_' né '.'.
        /// </summary>
        private class SyncTransaction : ISyncTransaction
        {
            public SyncTransaction(SyncTransactionDirection direction, TableFilesGroup group, TableFile tableFile)
            {
                Id = Guid.NewGuid().ToString("N");
                Direction = direction;
                Group = group;
                TableFile = tableFile;
            }

            public string Id { get; private set; }

            public SyncTransactionDirection Direction { get; private set; }

            public TableFilesGroup Group { get; set; }

            public TableFile TableFile { get; set; }
        }

        /// <summary>
        /// Riattiva il tracciamento sospeso da SuspendTrackingCommand, prima del commit.
        /// </summary>
        private class ResumeTrackingCommand : SuspendTrackingCommand
        {
            public ResumeTrackingCommand(SyncSessionBase session, string transactionId) : base(session, transactionId)
            {
            }

            protected override string KeyValue
            {
                get { return "True"; }
            }
        }

        #endregion
    }
}
