/*
 * Supplies the SQLite side of the DataProvider abstraction. It provides SQL fragments (LIMIT,
 * last_insert_rowid, ifnull), creates connections, commands and data adapters, and classifies
 * exceptions by their message text. Each command made through CreateCommand is tracked in a list
 * of weak references. The command's Disposed event removes its entry, and ClosingDatabase detaches
 * the connection from every command still alive and then empties the list. Commands and adapters
 * built any other way are not tracked.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;

namespace BriraRa
{
    class DataProviderSQLite : DataProvider
    {
        public override Shared.DbEngine EngineType
        {
            get { return Shared.DbEngine.SQLite; }
        }

        public override string AddClauseLimit(int num, string sql)
        {
            // The clause is appended at the very end, so the statement must not already end with a
            // semicolon or another trailing clause. For example, (5, "SELECT * FROM T") gives
            // "SELECT * FROM T LIMIT 5".
            return sql + string.Format(" LIMIT {0}", num);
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
        /// Weak references let commands be collected even while listed. The list is shared by the
        /// three CreateCommand overloads, cmd_Disposed and ClosingDatabase.
        /// </summary>
        private List<WeakReference> commands = new List<WeakReference>();

        public override void ClosingDatabase()
        {
            SQLiteCommand command;
            // Entries whose command has already been collected are skipped here and dropped by the
            // Clear below.
            foreach (WeakReference reference in commands)
            {
                if (reference.IsAlive)
                {
                    command = (SQLiteCommand)reference.Target;
                    // Only the command's link to the connection is cleared. The command itself is
                    // not disposed.
                    command.Connection = null;
                }
            }
            commands.Clear();
        }

        public override DbConnection CreateConnection(string connectionString)
        {
            SQLiteConnection cn =
                new SQLiteConnection(connectionString);
             return cn;
        }

        public override DbCommand CreateCommand()
        {
            SQLiteCommand command = new SQLiteCommand();
            // Disposing the command raises this handler, which takes its entry back out of the
            // list.
            command.Disposed += new EventHandler(cmd_Disposed);
            commands.Add(new WeakReference(command));
            return command;
        }

        void cmd_Disposed(object sender, EventArgs e)
        {
            // Removing from the list inside foreach works only because the loop breaks straight
            // after. Continuing the enumeration after Remove would throw
            // InvalidOperationException. Entries already collected have a null Target and never
            // match.
            foreach (WeakReference reference in commands)
            {
                if (object.Equals(reference.Target, sender))
                {
                    commands.Remove(reference);
                    break;
                }
            }
        }

        public override DbCommand CreateCommand(DbConnection cn)
        {
            SQLiteCommand command = new SQLiteCommand((SQLiteConnection)cn);
            command.Disposed += new EventHandler(cmd_Disposed);
            commands.Add(new WeakReference(command));
            return command;
        }

        public override DbCommand CreateCommand(string commandText, DbConnection cn)
        {
                SQLiteCommand command = new SQLiteCommand(commandText, (SQLiteConnection)cn);
                command.Disposed += new EventHandler(cmd_Disposed);
                
                commands.Add(new WeakReference(command));

                return command;
        }

        public override DbDataAdapter CreateDataAdapter(string sql, DbConnection cn)
        {
            return new SQLiteDataAdapter(sql, (SQLiteConnection)cn);
        }

        public override DbDataAdapter CreateDataAdapter(DbCommand cmd)
        {
            return new SQLiteDataAdapter((SQLiteCommand)cmd);
        }

        public override bool CompactDatabase(string connectionString, string fileNameTo)
        {
            return false; 
        }

        public override bool CreateDatabase(string connectionString)
        {
            // Opening the connection is the whole creation step. True is returned once Open
            // succeeds; a failure surfaces as an exception, never as false.
            using (DbConnection cn = CreateConnection(connectionString))
            {
                cn.Open();
                return true;
            }
        }

        public override bool IsNoSuchTableException(Exception dbex)
        {
            // Detection is by message text, ignoring case, like IsDuplicateKeyException below.
            return dbex.Message.IndexOf("no such table", StringComparison.InvariantCultureIgnoreCase) != -1;
        }

        /// <summary>
        /// Detection relies on the engine's message text ("UNIQUE constraint failed"), compared
        /// ignoring case.
        /// </summary>
        public override bool IsDuplicateKeyException(Exception dbex)
        {
            return dbex.Message.IndexOf("UNIQUE constraint failed", StringComparison.InvariantCultureIgnoreCase) != -1;
        }
    }
}
