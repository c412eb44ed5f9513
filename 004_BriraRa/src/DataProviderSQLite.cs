/*
 * Implements the SQLite side of the DataProvider contract. It supplies SQLite SQL fragments and
 * creates System.Data.SQLite connections, commands and adapters. Each command it creates is
 * tracked by a weak reference, and that entry is dropped when the command is disposed. This lets
 * ClosingDatabase detach still-living commands from their connections.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data.Common;


namespace BriraRa
{
	internal class DataProviderSQLite : DataProvider
	{
		public DataProviderSQLite()
		{
		}

		public override Shared.DbEngine EngineType
		{
			get { return Shared.DbEngine.SQLite; }
		}

		public override string AddClauseLimit(int num, string sql)
		{
			// The clause is appended at the very end, so sql must not end with a semicolon: (10,
			// "SELECT Val FROM Opzioni") gives "SELECT Val FROM Opzioni LIMIT 10".
			return sql + string.Format(" LIMIT {0}", num);
		}

		public override string FunctionLastRowId()
		{
			return "last_insert_rowid()";
		}

		public override string FunctionIsNull(string val1, string val2)
		{
			// Both arguments are inserted as raw SQL text, so ("Qta", "0") gives "ifnull(Qta, 0)".
			return string.Format("ifnull({0}, {1})", val1, val2);
		}

		public override void ClosingDatabase()
		{
			SQLiteCommand cmd;
			// Weak references let commands be collected without being disposed, so dead entries
			// are skipped before the list is emptied.
			foreach (WeakReference weak in commands)
			{
				if (!weak.IsAlive)
				{
					continue;
				}
				cmd = (SQLiteCommand)weak.Target;
				cmd.Connection = null;
			}
			commands.Clear();
		}

		public override DbConnection CreateConnection(string connectionString)
		{
			DbConnection cn = new SQLiteConnection(connectionString);
			return (DbConnection)cn;
		}

		public override DbCommand CreateCommand()
		{
			SQLiteCommand cmd = new SQLiteCommand();
			cmd.Disposed += new EventHandler(cmd_Disposed);
			commands.Add(new WeakReference(cmd));
			return (DbCommand)cmd;
		}

		private void cmd_Disposed(object sender, EventArgs e)
		{
			foreach (WeakReference weak in commands)
			{
				// The break is required, because removing from the list inside foreach would make
				// the next iteration throw.
				if (object.Equals(weak.Target, sender))
				{
					commands.Remove(weak);
					break;
				}
			}
		}

		public override DbCommand CreateCommand(DbConnection cn)
		{
			SQLiteCommand cmd = new SQLiteCommand((SQLiteConnection)cn);
			cmd.Disposed += new EventHandler(cmd_Disposed);
			commands.Add(new WeakReference(cmd));
			return (DbCommand)cmd;
		}

		public override DbCommand CreateCommand(string commandText, DbConnection cn)
		{
			SQLiteCommand cmd = new SQLiteCommand(commandText, (SQLiteConnection)cn);
			cmd.Disposed += new EventHandler(cmd_Disposed);
			commands.Add(new WeakReference(cmd));
			return (DbCommand) cmd;
		}

		public override DbDataAdapter CreateDataAdapter(string sql, DbConnection cn)
		{
			return (DbDataAdapter) new SQLiteDataAdapter(sql, (SQLiteConnection)cn);
		}

		public override DbDataAdapter CreateDataAdapter(DbCommand cmd)
		{
			return (DbDataAdapter)new SQLiteDataAdapter((SQLiteCommand)cmd);
		}

		public override bool CompactDatabase(string connectionString, string fileNameTo)
		{
			return false;
		}

		public override bool CreateDatabase(string connectionString)
		{
			// By default, opening a System.Data.SQLite connection to a missing file creates that
			// file, and any failure in Open propagates to the caller.
			using (DbConnection cn = CreateConnection(connectionString))
			{
				cn.Open();
				return true;
			}
		}

		public override bool IsNoSuchTableException(Exception dbex)
		{
			// Does a case-insensitive search for the SQLite error text "no such table" in the
			// message.
			return (dbex.Message.IndexOf("no such table", StringComparison.OrdinalIgnoreCase) == -1) ? false : true;
		}

		private List<WeakReference> commands = new List<WeakReference>();
	}
}
