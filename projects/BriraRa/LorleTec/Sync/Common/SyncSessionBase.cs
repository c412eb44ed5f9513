namespace LorleTec.Sync.Common
{
  using System;
  using System.CodeDom.Compiler;
  using System.Collections;
  using System.Collections.Generic;
  using System.Data;
  using System.Data.Common;
  using System.Text;
  using System.IO;
  using System.Runtime.CompilerServices;

  using LorleTec.Sync.Common.Diagnostic;
  using LorleTec.Core.Data;
  using LorleTec.Core.Utils;

  /// <summary>
  /// Classe base sessione di sincronizzazione
  /// <seealso cref="PublicationMetadata"/>
  /// </summary>
  public abstract class SyncSessionBase : IDisposable
  {
    #region Events

    public event EventHandler<DiagnosticEventArgs> DiagnosticMessageEvent;
    private EventHandler<OptionEventArgs> m_optionalValueEvent;

    public event EventHandler<OptionEventArgs> GetOptionValueEvent
    {
      // Add and remove lock on the instance, so handlers can be attached from other threads.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        this.m_optionalValueEvent += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        this.m_optionalValueEvent -= value;
      }
    }

    #endregion

    #region Constructor & Dispose
    /// <summary>
    /// Each session built this way gets a fresh Id and therefore its own SessionPath.
    /// </summary>
    public SyncSessionBase(int proto, string rootPath, string connectionString, PublicationMetadata meta, NamesResolverBase namesResolver)
      : this(proto, NewId(), rootPath, connectionString, meta, namesResolver)
    {
    }

    /// <summary>
    /// Restituisce un nuovo identificativo sessione.
    /// </summary>
    private static string NewId()
    {
      string s = Guid.NewGuid().ToString();
      // The GUID text is reduced to the decimal string of its XXHash. That string becomes the
      // session folder name under PartitionPath.
      return XXHash.CalculateHash(Encoding.ASCII.GetBytes(s)).ToString();
    }

    public IDictionary<string, string> DataSelectCustomTagsCache = new Dictionary<string, string>();

    public SyncSessionBase(int proto, string id, string rootPath, string connectionString, PublicationMetadata meta, NamesResolverBase namesResolver)
    {
      Proto = proto;
      Id = id;
      RootPath = rootPath;
      DbConnectionString = connectionString;

      // A new session starts unsubscribed, so IsInit is true until Subscribed is set.
      Subscribed = false;
      Az = 0;
      PubId = "";
      SubscriberPartId = "";
      DataPartId = "";
      ForceInit = false;
      PrecSyncDataId = 0;
      DataSync = DateTime.Now;
      // The expiry starts at the SQL minimum date, while DataSync starts at the current local
      // time.
      DataScadSync = SqlLiterals.SqlDateMin;
      dbConnection = null;
      dbTransaction = null;
      UseTransactionalReconciler = false;
      EventLogMessages = new List<EventLogMessage>();

      PublicationMetadata = meta;
      PublicationNamesResolver = namesResolver;
    }

    public abstract DbConnection CreateConnection(string connectionString);
    public abstract DbCommand CreateCommand(string sql, DbConnection cn);
    protected abstract DbCommand CreateCommand(string sql, DbConnection cn, DbTransaction trans);

    public enum SQLTypeEnum
    {
      SQLServer,
      SQLite,

    }

    /// <summary>
    /// Get SqlServer o Sqlite
    /// </summary>
    public abstract SQLTypeEnum SQLType { get; }

    /// <summary>
    /// Eccezione da gestire in inizializzazione se tabelle già esistenti
    /// </summary>
    public abstract bool IsDuplicateKeyException(Exception dbex);

    /// <summary>
    /// Eccezione da gestire in inizializzazione se tabelle già esistenti
    /// </summary>
    public abstract bool IsInvalidColumnNameException(Exception dbex);


    #endregion

    #region Property

    /// <summary>
    /// Proto in versione numerica  (3 per 3.0, tutti su 4 bytes)
    /// </summary>
    public int Proto { get; private set; }

    /// <summary>
    /// Identificativo sessione
    /// </summary>
    public string Id { get; private set; }

    /// <summary>
    /// Path della sessione.
    /// </summary>
    public string RootPath { get; private set; }

    /// <summary>
    /// Stringa di connessione al database
    /// </summary>
    public string DbConnectionString { get; private set; }

    /// <summary>
    /// Sessione aperta
    /// </summary>
    protected DbConnection dbConnection { get; set; }

    /// <summary>
    /// IDbTransaction nel caso di connessione in uso per transazione.
    /// </summary>
    protected DbTransaction dbTransaction { get; set; }

    /// <summary>
    /// Indica se. Se False, quando si può fare allora si pulisce chiamando Unsubscribe
    /// </summary>
    public bool Subscribed { get; set; }

    /// <summary>
    /// Indica l'EPOCH  di sincronizzazione dell'Azienda nel Client. Se 2.16 non restituisce AZ = 0 e qui è ininfluente
    /// </summary>
    public short Az { get; set; }

    /// <summary>
    /// Identificativo pubblicazione di riferimento
    /// </summary>
    public string PubId { get; set; }

    /// <summary>
    /// Se la versione della Pubblicazione ha delle modifiche di Schema rispetto al Database del Subscriber!
    /// DA 2.16 in adelante, indica la versione di schema nel Database del Subscriber
    /// </summary>
    public int SubscriberSchemaVer { get; set; }

    /// <summary>
    /// Se la versione della Pubblicazione ha delle modifiche di Schema rispetto al Database del Subscriber!
    /// DA 2.16 in adelante, indica la versione della Pubblicazione
    /// </summary>
    public int PublisherSchemaVer { get; set; }

    public PublicationMetadata PublicationMetadata { get; private set; }
    public NamesResolverBase PublicationNamesResolver { get; private set; }
    /// <summary>
    /// Credenziali
    /// </summary>
    public string Credentials { get; set; }

    /// <summary>
    /// Identificativo Device.
    /// </summary>
    public string DeviceId { get; set; }

    /// <summary>
    /// Partizione dello Schema di appartenenza
    /// </summary>
    public string SubscriberPartId { get; set; }
    internal string SubscriberUid
    {
      get
      {
        // The prefix "sync:" takes 5 characters, so at most the first 15 characters of DataPartId
        // survive the 20-character cut. A 30-character DataPartId gives "sync:" plus its first 15
        // characters, and two ids sharing those 15 characters give the same value.
        string s = String.Format("sync:{0}", this.DataPartId);
        if (s.Length > 20)
        {
          s = s.Substring(0, 20);
        }
        return s;
      }
    }
    /// <summary>
    /// Sync Part id del device in cui si lavora
    /// </summary>
    public string DataPartId { get; set; }

    /// <summary>
    /// *Non indispensabile* - User Agent con versione dll e Description
    /// </summary>
    public string UserAgent { get; set; }

    /// <summary>
    /// Indica se forzare l'inizializzazione della sessione, quindi cancella e riprepara la sessione.
    /// </summary>
    public virtual bool ForceInit { get; set; }

    /// <summary>
    /// Indica se la sessione è in inizializzazione (non sottoscritta o inizializzazione forzata).
    /// </summary>
    public bool IsInit
    {
      get
      {
        // A session counts as initialising when it is not yet subscribed or when re-initialisation
        // is forced.
        return !this.Subscribed || this.ForceInit;
      }
    }

    /// <summary>
    /// Ultimo sync data id per inizio
    /// </summary>
    public long PrecSyncDataId { get; set; }

    /// <summary>
    /// Ultimo sync data id per fine
    /// </summary>
    public long MaxSyncDataId { get; set; }

    /// <summary>
    /// Indica la data di sincronizzazione del Subscriber
    /// </summary>
    public DateTime DataSync { get; set; }

    /// <summary>
    /// Indica la data scadenza  di sincronizzazione del Subscriber
    /// </summary>
    public DateTime DataScadSync { get; set; }

    ///<summary>
    ///Version 3.5 Indica se utilizzare il reconciler transazionale o meno nella chiamata della fase 5.
    ///</summary>
    public bool UseTransactionalReconciler { get; set; }

    /// <summary>
    /// Messaggi di info per il Subscriber, possono essere letti alla fine della sincronizzazione
    /// </summary>
    public List<EventLogMessage> EventLogMessages { get; protected set; }


    #endregion

    #region Diagnostic
    public virtual void DiagnosticMessage(object sender, string message)
    {
      if (DiagnosticMessageEvent != null)
      {
        // The session is always the event sender, and the original sender travels inside the args.
        this.DiagnosticMessageEvent(this, new DiagnosticEventArgs(sender, message));
      }
    }
    public virtual string GetOptionValue(object sender, string optionName, string defaultValue)
    {
      string ret = defaultValue;
      if (m_optionalValueEvent != null)
      {
        var ea = new OptionEventArgs(optionName, defaultValue);
        // Handlers may overwrite Value. With no handler attached, the defaultValue is returned
        // unchanged.
        m_optionalValueEvent(this, ea);
        ret = ea.Value;
      }
      return ret;
    }
    #endregion

    // -------------------------------------------------------------------------
    #region Properties
    public string PartitionPath
    {
      get
      {
        string hh = XXHash.CalculateHash(Encoding.ASCII.GetBytes(this.SubscriberPartId)).ToString();
        // The folder is named from the Az epoch and the hash of SubscriberPartId, for example
        // "0-<hash>" when Az is 0. A null SubscriberPartId makes GetBytes throw, and the
        // constructor sets it to "" for that reason.
        return Path.Combine(RootPath, string.Format("{0}-{1}", this.Az, hh));
      }
    }
    public string SessionPath
    {
      get
      {
        return Path.Combine(PartitionPath, this.Id);
      }
    }
    private string SessionTmpPath
    {
      get
      {
        return Path.Combine(SessionPath, "tmp");
      }
    }
    public string SessionPathIn
    {
      get
      {
        return Path.Combine(SessionPath, "In");
      }
    }
    public string SessionPathOut
    {
      get
      {
        return Path.Combine(SessionPath, "Out");
      }
    }
    public string SessionTmpPathIn
    {
      get
      {
        return Path.Combine(this.SessionTmpPath, "In");
      }
    }
    public string SessionTmpPathOut
    {
      get
      {
        return Path.Combine(this.SessionTmpPath, "Out");
      }
    }


    // -------------------------------------------------------------------------
    #region Database item action
    /// <summary>
    /// Apre la sessione DB in questione se non aperta
    /// </summary>
    /// 
    protected virtual DbConnection OpenConnection()
    {
      if (dbConnection == null)
      {
        dbConnection = this.CreateConnection(DbConnectionString);
      }
      // Only a Closed connection is opened, so repeated calls reuse the same open connection.
      if (dbConnection.State == ConnectionState.Closed)
      {
        this.dbConnection.Open();
      }
      return this.dbConnection;
    }

    protected virtual void CloseConnection()
    {
      if (this.dbConnection != null)
      {
        // Close and Dispose errors are swallowed so the field is always cleared, and the next
        // OpenConnection builds a new connection.
        try { this.dbConnection.Close(); } catch { }
        try { this.dbConnection.Dispose(); } catch { }
        this.dbConnection = null;
      }
    }

    public DbCommand CreateCommand(string sql)
    {
      if (this.InTransaction)
      {
        // Inside a transaction the command must use the transaction's own connection, or the
        // provider rejects the command.
        return this.CreateCommand(sql, dbTransaction.Connection, this.dbTransaction);
      }
      else
      {
        // Outside a transaction the connection is created and opened on first use.
        return this.CreateCommand(sql, this.dbConnection ?? this.OpenConnection());
      }
    }

    /// <summary>
    /// Apre transazzione
    /// </summary>
    public virtual DbTransaction BeginTransaction()
    {
      this.OpenConnection();
      // An existing transaction is reused, so nested calls return the same transaction and never
      // start a second one.
      if (!this.InTransaction)
      {
        if (this.SQLType == SQLTypeEnum.SQLite)
        {
          // SQLite sessions use ReadCommitted and all other databases use ReadUncommitted.
          this.dbTransaction = this.dbConnection.BeginTransaction(IsolationLevel.ReadCommitted);
        }
        else
        {
          this.dbTransaction = this.dbConnection.BeginTransaction(IsolationLevel.ReadUncommitted);
        }
      }
      return this.dbTransaction;
    }

    /// <summary>
    /// Applica la transazzione
    /// </summary>
    public virtual void CommitTransaction()
    {
      if (this.InTransaction)
      {
        dbTransaction.Commit();
        // Dispose errors after a successful commit are ignored, so they cannot hide the commit.
        try { this.dbTransaction.Dispose(); }
        catch { }
       }
      // The transaction is cleared and the connection closed even when no transaction was active,
      // so every commit ends the connection.
      this.dbTransaction = null;
      this.CloseConnection();
    }

    /// <summary>
    /// Annulla la transazzione
    /// </summary>
    public virtual void RollbackTransaction()
    {
      if (this.InTransaction)
      {
        dbTransaction.Rollback();
        try { this.dbTransaction.Dispose(); }
        catch { }
      }
      // As with commit, the connection is always closed after a rollback.
      this.dbTransaction = null;
      this.CloseConnection();
    }

    /// <summary>
    /// Indica se in una transazione
    /// </summary>
    public bool InTransaction
    {
      get
      {
        return this.dbTransaction != null;
      }
    }
    #endregion
    #endregion
    #region IDisposable Members

    public bool Disposed { get { return this.disposed; } }

    /// <summary>
    /// Pulisce tutte le risorse utilizzate 
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    ~SyncSessionBase()
    {
      Dispose(false);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (!disposed)
      {
        // The flag makes repeated calls have no further effect, and the finalizer path touches no
        // managed objects.
        if (disposing)
        {
          if (this.dbTransaction != null)
          {
            try { this.dbTransaction.Dispose(); }
            catch { }
            this.dbTransaction = null;
          }
          this.CloseConnection();
        }
        disposed = true;
      }
    }

    private bool disposed = false;

    #endregion
  }

  // *************************************************************************
  /// <summary>
  /// Indica l'assenza di una tabella nel DB di riferimento
  /// </summary>
  public class SyncNoSuchTableException : SyncCommandException
  {
    /// <summary>
    /// Uses the message "No such table" when none is given.
    /// </summary>
    public SyncNoSuchTableException() : this("No such table") { }
    public SyncNoSuchTableException(string message) : base(message) { }
    public SyncNoSuchTableException(string message, Exception innerException) : base(message, innerException) { }
  }
}
