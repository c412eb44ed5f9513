using System;
using System.Data.Common;
using System.Data.SQLite;
using LorleTec.Sync.Common;

namespace LorleTec.Sync.SQLite.Subscriber
{
    /// <summary>
    /// Sessione di sincronizzazione del dispositivo (subscriber) sul suo database SQLite.
    /// </summary>
    public class SyncSession : SyncSessionBase
    {
        public SyncSession(int proto, string id, string rootPath, string connectionString, PublicationMetadata meta, NamesResolverBase namesResolver)
            : base(proto, id, rootPath, connectionString, meta, namesResolver)
        {
        }

        public override DbConnection CreateConnection(string connectionString)
        {
            return new SQLiteConnection(connectionString);
        }

        public override DbCommand CreateCommand(string sql, DbConnection cn)
        {
            return new SQLiteCommand(sql, (SQLiteConnection)cn);
        }

        protected override DbCommand CreateCommand(string sql, DbConnection cn, DbTransaction trans)
        {
            return new SQLiteCommand(sql, (SQLiteConnection)cn, (SQLiteTransaction)trans);
        }

        public override SQLTypeEnum SQLType
        {
            get { return SQLTypeEnum.SQLite; }
        }

        public override bool IsDuplicateKeyException(Exception dbex)
        {
            return dbex.Message.IndexOf("UNIQUE constraint failed", StringComparison.InvariantCultureIgnoreCase) != -1;
        }

        public override bool IsInvalidColumnNameException(Exception dbex)
        {
            return dbex.Message.IndexOf("no such column", StringComparison.InvariantCultureIgnoreCase) != -1;
        }

        /// <summary>
        /// Chiude la connessione della sessione, così il file del database si può cancellare o
        /// aprire da un'altra connessione; la prossima istruzione la riapre. Una transazione
        /// ancora aperta viene annullata.
        /// </summary>
        public void ReleaseDatabase()
        {
            this.RollbackTransaction();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseDatabase();
            }
            base.Dispose(disposing);
        }
    }
}
