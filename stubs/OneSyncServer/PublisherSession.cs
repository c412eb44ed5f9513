// Stand-in for the head office "One" sync server (stubs/OneSyncServer): the publisher's sync
// session. The engine (008) treats a session that is not SQLite as the publisher, so this one
// reports SQL Server while it stores on the stand-in's own SQLite file; the few pieces of SQL
// Server that the engine's and the publication's SQL use are supplied here: getdate() as a SQLite
// function, and, because SQLite cannot take a function named IsNull (ISNULL is its postfix
// operator: a call is a syntax error) nor "select top N", those two are written in SQLite's form
// when a command is made. The project's SQL stays as it is in its source.
// The engine keeps its insert and update commands and runs them again after one failed on a
// duplicate key (ReconcileDataCommand); System.Data.SQLite 2.0.4 leaves such a failed statement
// unreset, and its next run fails with "bad parameter or other API misuse", so the session's
// commands reset their statement after a failure.
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Globalization;
using System.Text.RegularExpressions;
using LorleTec.Sync.Common;

namespace OneSyncServer
{
    public class PublisherSession : SyncSessionBase
    {
        static readonly Regex SelectTop = new Regex(@"^(\s*select\s+)top\s+(\d+)\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        static readonly Regex IsNullCall = new Regex(@"\bIsNull\s*\(", RegexOptions.IgnoreCase);

        public PublisherSession(int proto, string id, string rootPath, string connectionString)
            : base(proto, id, rootPath, connectionString, new LorleTec.Sync.One.PublicationMetadata(), new LorleTec.Sync.One.NamesResolver())
        {
        }

        public override SQLTypeEnum SQLType
        {
            get { return SQLTypeEnum.SQLServer; }
        }

        public override DbConnection CreateConnection(string connectionString)
        {
            return new SQLiteConnection(connectionString);
        }

        public override DbCommand CreateCommand(string sql, DbConnection cn)
        {
            return new ResettingCommand(new SQLiteCommand(ToSQLite(sql), (SQLiteConnection)cn));
        }

        protected override DbCommand CreateCommand(string sql, DbConnection cn, DbTransaction trans)
        {
            return new ResettingCommand(new SQLiteCommand(ToSQLite(sql), (SQLiteConnection)cn, (SQLiteTransaction)trans));
        }

        public override bool IsDuplicateKeyException(Exception dbex)
        {
            SQLiteException ex = dbex as SQLiteException;
            // the extended codes (unique, primary key) keep the primary code in their low byte
            return ex != null && ((int)ex.ResultCode & 0xff) == (int)SQLiteErrorCode.Constraint;
        }

        public override bool IsInvalidColumnNameException(Exception dbex)
        {
            return dbex is SQLiteException && dbex.Message.IndexOf("no such column", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Closes the session's connection between two requests.
        /// </summary>
        public void ReleaseDatabase()
        {
            CloseConnection();
        }

        static string ToSQLite(string sql)
        {
            if (sql == null)
            {
                return null;
            }
            sql = IsNullCall.Replace(sql, "ifnull(");
            return SelectTop.Replace(sql, "$1$3 limit $2");
        }

        /// <summary>
        /// A SQLiteCommand that resets its statement when a run fails, so that it can run again.
        /// </summary>
        class ResettingCommand : DbCommand
        {
            readonly SQLiteCommand inner;

            public ResettingCommand(SQLiteCommand inner)
            {
                this.inner = inner;
            }

            T Run<T>(Func<T> execute)
            {
                try
                {
                    return execute();
                }
                catch
                {
                    // the reset gives the failed step's error again: the original one is thrown
                    try { inner.Reset(); } catch { }
                    throw;
                }
            }

            public override int ExecuteNonQuery() { return Run(() => inner.ExecuteNonQuery()); }
            public override object ExecuteScalar() { return Run(() => inner.ExecuteScalar()); }
            protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return Run(() => inner.ExecuteReader(behavior)); }
            public override string CommandText { get { return inner.CommandText; } set { inner.CommandText = ToSQLite(value); } }
            public override int CommandTimeout { get { return inner.CommandTimeout; } set { inner.CommandTimeout = value; } }
            public override CommandType CommandType { get { return inner.CommandType; } set { inner.CommandType = value; } }
            public override UpdateRowSource UpdatedRowSource { get { return inner.UpdatedRowSource; } set { inner.UpdatedRowSource = value; } }
            public override bool DesignTimeVisible { get { return inner.DesignTimeVisible; } set { inner.DesignTimeVisible = value; } }
            protected override DbConnection DbConnection { get { return inner.Connection; } set { inner.Connection = (SQLiteConnection)value; } }
            protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }
            protected override DbTransaction DbTransaction { get { return inner.Transaction; } set { inner.Transaction = (SQLiteTransaction)value; } }
            public override void Cancel() { inner.Cancel(); }
            public override void Prepare() { inner.Prepare(); }
            protected override DbParameter CreateDbParameter() { return inner.CreateParameter(); }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    inner.Dispose();
                }
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// SQL Server's getdate(): the local date and time, in the form the engine writes dates.
        /// Registered once for every connection the process opens.
        /// </summary>
        [SQLiteFunction(Name = "getdate", Arguments = 0, FuncType = FunctionType.Scalar)]
        public class GetDate : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
        }

        public static void RegisterFunctions()
        {
            SQLiteFunction.RegisterFunction(typeof(GetDate));
        }
    }
}
