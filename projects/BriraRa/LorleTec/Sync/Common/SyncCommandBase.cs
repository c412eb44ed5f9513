using System;

namespace LorleTec.Sync.Common
{
    /// <summary>
    /// Base dei comandi di sincronizzazione. Execute esegue il comando e, se riesce, quello
    /// impostato con SetNext, e così via lungo la catena: il primo che fallisce la ferma.
    /// </summary>
    public abstract class SyncCommandBase : ISyncCommand, IDisposable
    {
        protected SyncSessionBase session;
        protected string transactionId;
        protected TableFile tableFile;
        protected TableFilesGroup tableFilesGroup;

        private SyncCommandBase next;

        /// <summary>
        /// Avanzamento del comando, per i comandi che lo segnalano.
        /// </summary>
        public event EventHandler<ProgressEventArgs> Progress;

        protected SyncCommandBase()
        {
        }

        protected SyncCommandBase(SyncSessionBase session, string transactionId)
        {
            this.session = session;
            this.transactionId = transactionId;
        }

        protected SyncCommandBase(SyncSessionBase session, string transactionId, TableFile tableFile)
            : this(session, transactionId)
        {
            this.tableFile = tableFile;
        }

        protected SyncCommandBase(SyncSessionBase session, string transactionId, TableFilesGroup tableFilesGroup)
            : this(session, transactionId)
        {
            this.tableFilesGroup = tableFilesGroup;
        }

        /// <summary>
        /// Restituisce il comando passato, così la catena si costruisce un passo dopo l'altro.
        /// </summary>
        public SyncCommandBase SetNext(SyncCommandBase next)
        {
            this.next = next;
            return next;
        }

        public bool Execute()
        {
            bool result = ExecuteCommand();
            if (result && next != null)
            {
                result = next.Execute();
            }
            return result;
        }

        protected abstract bool ExecuteCommand();

        protected void RaiseProgressEvent(ProgressEventArgs e)
        {
            EventHandler<ProgressEventArgs> handler = Progress;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Libera anche i comandi che seguono nella catena.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && next != null)
            {
                next.Dispose();
                next = null;
            }
        }
    }
}
