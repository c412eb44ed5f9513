/*
 * SQLite-specific implementation of DataProvider. It supplies SQL fragments in SQLite syntax
 * (LIMIT, last_insert_rowid(), ifnull) and creates connections, commands and data adapters typed
 * for System.Data.SQLite. Every command it creates is recorded through a weak reference and drops
 * out of that record when it is disposed. ClosingDatabase walks the record to detach surviving
 * commands from their connection and then empties it, so it belongs after command use and before
 * the connection is replaced.
 */
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.Collections.Generic;

namespace BriraRa
{
    class DataProviderSQLite : DataProvider
    {
        /// <summary>
        /// Weak references keep a listed command collectable; an entry leaves the list when its
        /// command raises Disposed or when ClosingDatabase clears everything.
        /// </summary>
        private List<WeakReference> commands = new List<WeakReference>();
        public override Shared.DbEngine EngineType { get { return Shared.DbEngine.SQLite; } }

        #region overriden members

        public override string AddClauseLimit(int num, string sql)
        {
            // The clause is appended at the very end of the text, e.g. num 10 on "SELECT * FROM T"
            // gives "SELECT * FROM T LIMIT 10", so the statement must not already end in a clause
            // that cannot precede LIMIT.
            sql += string.Format(" LIMIT {0}", num);
            return sql;
        }

        public override string FunctionLastRowId()
        {
            return "last_insert_rowid()";
        }

        public override string FunctionIsNull(string val1, string val2)
        {
            return string.Format("ifnull({0}, {1})", val1, val2);
        }

        /// <summary>
        /// Disconnetti tutti i comandi prima, così da permettere poi
        /// la connessione ad altruo database
        /// </summary>
        public override void ClosingDatabase()
        {
            SQLiteCommand d;

            // Only commands not yet collected are touched; entries whose target is gone are simply
            // discarded by the Clear that follows.
            foreach (WeakReference wr in commands)
            {
                if (wr.IsAlive)
                {
                    d = ((SQLiteCommand)wr.Target);
                    d.Connection = null;
                }
            }
            commands.Clear();
        }

        public override System.Data.Common.DbConnection CreateConnection(string connectionString)
        {
            SQLiteConnection cn = new SQLiteConnection(connectionString);
            return cn;
        }

        public override System.Data.Common.DbCommand CreateCommand()
        {
            SQLiteCommand cmd = new SQLiteCommand();
            // Subscribing before tracking lets a disposed command remove its own entry through
            // cmd_Disposed; both other CreateCommand overloads repeat this pairing.
            cmd.Disposed += new EventHandler(cmd_Disposed);
            commands.Add(new WeakReference(cmd));
            return cmd;
        }

        void cmd_Disposed(object sender, EventArgs e)
        {
            foreach (WeakReference wr in commands)
            {
                // A collected entry has a null Target and never equals the sender; the break right
                // after Remove keeps the foreach from advancing over the list it just changed.
                if (object.Equals(wr.Target, sender))
                {
                    commands.Remove(wr);
                    break;
                }
            }
        }

        public override System.Data.Common.DbCommand CreateCommand(System.Data.Common.DbConnection cn)
        {
            SQLiteCommand cmd = new SQLiteCommand((SQLiteConnection)cn);
            cmd.Disposed += new EventHandler(cmd_Disposed);
            commands.Add(new WeakReference(cmd));
            return cmd;
        }

        public override System.Data.Common.DbCommand CreateCommand(string commandText, System.Data.Common.DbConnection cn)
        {
            SQLiteCommand cmd = new SQLiteCommand(commandText, (SQLiteConnection)cn);
            cmd.Disposed += new EventHandler(cmd_Disposed);
            commands.Add(new WeakReference(cmd));
            return cmd;
        }

        public override System.Data.Common.DbDataAdapter CreateDataAdapter(string sql, System.Data.Common.DbConnection cn)
        {
            return (DbDataAdapter)new SQLiteDataAdapter(sql, (SQLiteConnection)cn);
        }

        public override System.Data.Common.DbDataAdapter CreateDataAdapter(System.Data.Common.DbCommand cmd)
        {
            return (DbDataAdapter)new SQLiteDataAdapter((SQLiteCommand)cmd);
        }

        public override bool CompactDatabase(string connectionString, string fileNameTo)
        {
            // not implemented
            return false;
        }

        public override bool CreateDatabase(string connectionString)
        {
            // The result is true only when Open succeeds; any failure surfaces as an exception
            // rather than false. With System.Data.SQLite, opening a connection to a file path that
            // does not exist creates the file by default.
            using (System.Data.Common.DbConnection cn = this.CreateConnection(connectionString))
            {
                cn.Open();
                return true;
            }
        }

        public override bool IsNoSuchTableException(Exception dbex)
        {
            // Recognition is by a case-insensitive search of the exception message, not by an
            // error code.
            return (dbex.Message.IndexOf("no such table", StringComparison.CurrentCultureIgnoreCase) != -1);
        }

        #endregion
    }
}
