using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Threading;
using System.Data.SqlTypes;
using System.IO;


namespace BriraRa
{
	/// <summary>
	/// Summary description for LocalStorage.
	/// </summary>
	public class LocalStorage
	{
		/// <summary>
		/// One connection and one reusable command per instance; Close releases both, and they are
		/// recreated lazily on next use.
		/// </summary>
		private string fileName;
		private string tempPath;
		private DbConnection cn = null;
		private DbCommand cmd = null;


		/// <summary>
		/// Costruttore per lo storage locale.
		/// </summary>
		/// <param name="filename">Path nome file</param>
		public LocalStorage(string filename) : this(filename, string.Empty)
		{}

		/// <summary>
		/// Costruttore per lo storage locale.
		/// </summary>
		/// <param name="filename">Path nome file</param>
		///<param name="temppath">Path per file temporanei.</param>
		public LocalStorage(string filename, string temppath)
		{
			this.fileName = filename;
			this.tempPath = temppath;
		}

		/// <summary>
		/// Path e nome file.
		/// </summary>
		public string FileName
		{
			get { return fileName; }
		}

		/// <summary>
		/// Path per file temporanei.
		/// </summary>
		public string TempPath
		{
			get { return tempPath; }
			// Changing the temp path closes the connection, because the path is part of the
			// connection string and takes effect only on the next open.
			set {
				if(tempPath != value)
				{
					tempPath = value;
					Close();
				}
			}
		}


		/// <summary>
		/// Stringa di connessione.
		/// </summary>
		public string ConnectionString
		{
			get { 
				string s = "Data Source=" + fileName;
                if (Shared.DataProvider.EngineType == Shared.DbEngine.SQLite)
                    s += ";BinaryGUID=0;Journal Mode=Memory;Page Size=4096;Cache Size=4000;";
                else
                {
                    if (tempPath != string.Empty)
                        s += ";Temp File Directory=" + tempPath;
                }
				return s;
			}
		}
		
		
		/// <summary>
		///Connessione.
		/// </summary>
		public DbConnection Connection
		{
			get { return cn; }
		}


		/// <summary>
		/// Indica l'esistenza del database locale.
		/// </summary>
		public bool Exists
		{
			get { return (File.Exists(fileName)); }
		}

		/// <summary>
		/// Indica l'esistenza del file di backup.
		/// </summary>
		public bool ExistsBackup
		{
			get { return File.Exists(BackupFileName); }
		}

		/// <summary>
		/// Nuovo database.
		/// </summary>
		public void CreateDatabase()
		{
            // The connection is closed before deleting, because an open connection holds the file.
            try
            {
                Close();
                DeleteDatabase();

                Shared.DataProvider.CreateDatabase(this.ConnectionString);

            }
            catch (Exception ex)
            {
                throw ex;
            }
		}


		/// <summary>
		/// Cancella il database se esiste.
		/// </summary>
		public void DeleteDatabase()
		{
			try
			{
				if (this.Exists)
				{
					Close();
                    // Deletion is retried up to 11 times, with a collection, a one second wait and
                    // pending finalizers between tries, so handles still held by unreleased
                    // objects can be freed; after the last failure the exception is rethrown.
                    int attempt = 0;
                    while (true)
                    {
                        // fai gc
                        GC.Collect();
                        Thread.Sleep(1000);
                        GC.WaitForPendingFinalizers();
                        try
                        {
                            File.Delete(fileName);
                            break;
                        }
                        catch
                        {
                            if (attempt == 10) throw;
                            attempt++;
                        }
                    }
				}
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}



		/// <summary>
		/// Cancella una tabella.
		/// </summary>
		public void DeleteTable(string tableName)
		{
			try
			{
				ExecuteScalarString("DROP TABLE " + tableName);
			}
			catch(Exception)
			{
				throw;
			}
		}


		/// <summary>
		/// Chiude la connessione.
		/// </summary>
		public void Close()
		{
			// The command is released before the connection so that no transaction or command
			// still refers to the connection when it closes.
			if(cmd!=null)
			{
				if(cmd.Transaction!=null)
				{
					cmd.Transaction.Dispose();
					cmd.Transaction = null;
				}
				cmd.Connection = null;
				try { cmd.Dispose(); }
				catch { }
				cmd = null;
			}

			if(cn!=null)
			{
				// The provider is told before an open connection closes; a connection that is
				// already closed skips this.
				if(cn.State != ConnectionState.Closed)
                {
                    Shared.DataProvider.ClosingDatabase();
					cn.Close();
                }
                try { cn.Dispose(); }
                catch { }
			}

			cn = null;
		}

		/// <summary>
		/// Nome file del backup database.
		/// </summary>
		public string BackupFileName
		{
			// Fixed backup name: the same folder and base name with a .bak extension, so data.sdf
			// gives data.bak.
			get { return System.IO.Path.Combine(Path.GetDirectoryName(FileName), 
				Path.GetFileNameWithoutExtension(FileName)) + ".bak"; }
		}

		/// <summary>
		/// Esegue un backup con nome fisso, sovrascrivendo quello precedente se esiste.
		/// </summary>
		public void BackupRotate()
		{
			// Always overwrites the single fixed backup file.
			Backup(BackupFileName);
		}

		/// <summary>
		/// Esegue un backup.
		/// </summary>
		public void Backup()
		{
			string newName;

			// Timestamped copy, for example data_20240101120000.sdf; overwrite is refused, so a
			// second backup within the same second fails.
			newName = System.IO.Path.Combine(Path.GetDirectoryName(FileName), 
				Path.GetFileNameWithoutExtension(FileName));
			newName += "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
			newName += Path.GetExtension(FileName);

			Backup(newName, false);
		}

		/// <summary>
		/// Esegue un backup
		/// </summary>
		/// <param name="toFileName">Nome file da creare</param>
		public void Backup(string toFileName)
		{
			Backup(toFileName, true);
		}


		/// <summary>
		/// Esegue un backup
		/// </summary>
		/// <param name="toFileName">Nome file da creare</param>
		/// <param name="allowOverwrite">indica se consentire la sovrascrittura</param>
		public void Backup(string toFileName, bool allowOverwrite)
		{
			// The connection is closed so the file can be copied whole. Copy errors are passed
			// on to the caller.
			if(Exists) {
				Close();
				File.Copy(FileName, toFileName, allowOverwrite);
			}
		}

		/// <summary>
		/// Overwrites the live database with the .bak file when one exists; copy errors are
		/// passed on to the caller, and the connection is left closed.
		/// </summary>
		public void RestoreBackup()
		{
			if (ExistsBackup)
			{
				Close();
				File.Copy(BackupFileName, fileName, true);
			}
		}

		/// <summary>
		/// Avvia una transazione.
		/// </summary>
		/// <returns></returns>
		public DbTransaction BeginTransaction()
		{
			OpenConnection();
			return cn.BeginTransaction();
		}


		/// <summary>
		/// Dato l'sql restituisce l'esistenza di una riga.
		/// </summary>
		public bool ExistRow(string sql)
		{
			// An existence query returns either no row (null) or a value; any value, including
			// DBNull, counts as a row.
			object obj = ExecuteScalar(sql, null);
			if(obj == null) // Exist sql returns null or a record
				return false;
			return true;
		}


		/// <summary>
		/// Indica se esiste la tabella.
		/// </summary>
		public bool ExistsTable(string tableName)
		{
			// Existence is probed with a query that returns no rows; any failure, not only a
			// missing table, is reported as false.
			OpenConnection();
			try
			{
				using (DbCommand command = cn.CreateCommand())
				{
					command.CommandText = string.Format("SELECT * FROM {0} WHERE 1=0", tableName);
					using (DbDataReader reader = ExecuteReader(command))
					{
						reader.Read();
					}
				}

				return true;
			}
			catch
			{
				return false;
			}
		}


		/// <summary>
		/// Esegue una query scalare e ne restituisce il risultato come single.
		/// </summary>
		/// <param name="sql">query da eseguire</param> 
		/// <returns>valore singolo</returns>
		public float ExecuteScalarFloat(string sql)
		{
			// Null and DBNull both give 0, so a missing value cannot be told apart from a stored
			// zero. The same applies to the other scalar helpers below.
			float single = 0;
			object obj = ExecuteScalar(sql, null);
			if(obj != null && (obj != DBNull.Value))
			{
				if(obj.GetType() == typeof(SqlSingle))
					single = ((SqlSingle)obj).Value;
				else
					single = Convert.ToSingle(obj);
			}
			return single;
		}




		/// <summary>
		/// Esegue una query scalare e ne restituisce il risultato come decimal.
		/// </summary>
		/// <param name="sql">query da eseguire</param> 
		/// <returns>valore singolo</returns>
		public decimal ExecuteScalarDecimal(string sql)
		{
			decimal d = 0;
			object obj = ExecuteScalar(sql, null);
			if(obj != null && (obj != DBNull.Value))
			{
				if(obj.GetType() == typeof(SqlDecimal))
					d = ((SqlDecimal)obj).Value;
				else
					d = Convert.ToDecimal(obj);
			}
			return d;
		}


		/// <summary>
		/// Esegue una query scalare e ne restituisce il risultato come integer.
		/// </summary>
		/// <param name="sql">query da eseguire</param> 
		/// <returns>valore integer</returns>
		public int ExecuteScalarInt(string sql)
		{
			int i = 0;
			object obj = ExecuteScalar(sql, null);
			if(obj != null && (obj != DBNull.Value))
			{
				if(obj.GetType() == typeof(SqlInt32))
					i = ((SqlInt32)obj).Value;
				else
					i = Convert.ToInt32(obj);
			}
			return i;
		}

		/// <summary>
		/// Esegue una query scalare e ne restituisce il risultato come short.
		/// </summary>
		/// <param name="sql">query da eseguire</param> 
		/// <returns>valore short</returns>
		public short ExecuteScalarShort(string sql)
		{
			short i = 0;
			object obj = ExecuteScalar(sql, null);
			if(obj != null && (obj != DBNull.Value))
			{
				if(obj.GetType() == typeof(SqlInt16))
					i = ((SqlInt16)obj).Value;
				else
					i = Convert.ToInt16(obj);
			}
			return i;
		}


		/// <summary>
		/// Esegue una query scalare e ne restituisce il risultato come DateTime.
		/// </summary>
		/// <param name="sql">query da eseguire</param> 
		public DateTime ExecuteScalarDateTime(string sql)
		{
			// Null and DBNull give Shared.MIN_DATA instead of throwing.
			DateTime d = Shared.MIN_DATA;
			object obj = ExecuteScalar(sql, null);
			if(obj != null)
			{
				if(obj != DBNull.Value)
				{
					if(obj.GetType() == typeof(SqlDateTime))
						d = ((SqlDateTime)obj).Value;
					else
						d = Convert.ToDateTime(obj);
				}
			}
			return d;
		}

		/// <summary>
		/// Esegue una query scalare e ne restituisce il risultato come String
		/// </summary>
		/// <param name="sql">query da eseguire</param>
		/// <param name="trans">transazione</param>
		/// <returns>valore singolo</returns>
		public string ExecuteScalarString(string sql, DbTransaction trans)
		{
			string s = string.Empty;
			object obj = ExecuteScalar(sql, trans);
			if(obj != null && (obj != DBNull.Value))
			{
				if(obj.GetType() == typeof(SqlString))
					s = ((SqlString)obj).Value;
				else
					s = Convert.ToString(obj);
			}
			return s;
		}

		/// <summary>
		/// Esegue una query scalare e ne restituisce il risultato come String.
		/// </summary>
		/// <param name="command">comando da eseguire</param>
		/// <returns>valore stringa</returns>
		public string ExecuteScalarString(DbCommand command)
		{
			string s = string.Empty;
			object obj = ExecuteScalar(command);
			if(obj != null && (obj != DBNull.Value))
			{
				if(obj.GetType() == typeof(SqlString))
					s = ((SqlString)obj).Value;
				else
					s = Convert.ToString(obj);
			}
			return s;
		}


		/// <summary>
		/// Esegue una query scalare e ne restituisce il risultato come String.
		/// </summary>
		/// <param name="sql">query da eseguire</param> 
		/// <returns>valore stringa</returns>
		public string ExecuteScalarString(string sql)
		{
			return ExecuteScalarString(sql, null);
		}


		/// <summary>
		/// Esegue una query scalare e ne restituisce il risultato come DataTable.
		/// </summary>
		/// <param name="sql">query da eseguire</param> 
		public DataTable Execute(string sql)
		{
			return Execute(sql, "");
		}


		/// <summary>
		/// Esegue una query scalare e ne restituisce il risultato come DataTable.
		/// </summary>
		/// <param name="sql">query da eseguire</param>
		/// <param name="tableName">nome da dare alla tabella</param>
		public DataTable Execute(string sql, string tableName)
		{
			DataTable table = null;
            if (tableName == "")
            {
                table = new DataTable();
            }
            else
            {
                table = new DataTable(tableName);
            }
			try
			{
				using(DbDataAdapter adapter = GetAdapter(sql))
				{
					adapter.Fill(table);
				}
			}
			catch(Exception ex)
			{
				throw ex;
			}
			return table;
		}

		/// <summary>
		/// Esegue una query per ritornare solo lo schema.
		/// </summary>
		/// <param name="sql">query da eseguire</param> 
		public DataTable ExecuteSchema(string sql)
		{
			DataTable table = new DataTable();
			try
			{
				using(DbDataAdapter adapter = GetAdapter(sql))
				{
					adapter.FillSchema(table, SchemaType.Source);
				}
			}
			catch(Exception ex)
			{
				throw ex;
			}
			return table;
		}




		/// <summary>
		/// Esegue una query e ne restituisce il reader.
		/// </summary>
		/// <param name="sql"></param>
		/// <returns></returns>
		public DbDataReader ExecuteReader(string sql)
		{
			DbDataReader reader = null;
			try
			{
				// Uses the shared command, so the reader must be closed before that command is
				// used again.
				DbCommand cmd = GetCommand();
				cmd.CommandText = sql;
				reader = cmd.ExecuteReader();
			}
			catch(Exception ex)
			{
				throw ex;
			}
			return reader;
		}

		/// <summary>
		/// Esegue una query e ne restituisce il reader.
		/// </summary>
		public DbDataReader ExecuteReader(DbCommand command)
		{
			OpenConnection();
			command.Connection = cn;
			return command.ExecuteReader();
		}








		/// <summary>
		/// Esegue una sql statements come non query.
		/// </summary>
		/// <param name="sql">query da eseguire</param>
		/// <param name="trans">transazione</param>
		/// <returns></returns>
		public int ExecuteNonQuery(string sql, DbTransaction trans)
		{
			int recCount = 0;
			try
			{
				DbCommand cmd = GetCommand(trans);
				cmd.CommandText = sql;
				recCount = cmd.ExecuteNonQuery();
			}
			catch(Exception ex)
			{
				throw ex;
			}
			return recCount;
		}

		/// <summary>
		/// Esegue una sql statements come non query.
		/// </summary>
		public int ExecuteNonQuery(string sql)
		{
			return ExecuteNonQuery(sql, null);
		}



		/// <summary>
		/// Esegue una query scalare.
		/// </summary>
		public object ExecuteScalar(string sql, DbTransaction trans)
		{
			object result = null;
			try
			{
				DbCommand cmd = GetCommand(trans);
				cmd.CommandText = sql;
				result = cmd.ExecuteScalar();
			}
			catch(Exception ex)
			{
				throw ex;
			}
			return result;
		}


		/// <summary>
		/// Esegue una query scalare.
		/// </summary>
		/// <param name="command">comando da eseguire</param>
		public object ExecuteScalar(DbCommand command)
		{
			OpenConnection();
			command.Connection = cn;
			return command.ExecuteScalar();
		}


		/// <summary>
		/// Apre la connessione al database locale.
		/// </summary>
		public void OpenConnection()
		{
			// The connection is created lazily and reopened if it was closed; callers may call
			// this freely before every operation.
			if(cn==null)
				cn = Shared.DataProvider.CreateConnection(this.ConnectionString);
			if(cn.State == ConnectionState.Closed)
				cn.Open();
		}

	
		/// <summary>
		/// Crea e restituisce un nuovo comando
		/// </summary>
		/// <param name="trans">Transazione</param>
		public DbCommand CreateCommand(DbTransaction trans)
		{
			OpenConnection();
            DbCommand cmd = Shared.DataProvider.CreateCommand();
			cmd.Connection = cn;
			cmd.CommandType = CommandType.Text;
			if(trans != null)
				cmd.Transaction = trans;
			return cmd;
		}


		
		/// <summary>
		/// Restituisce il comando impostando la connessione, il commandtype e l'eventuale transazione.
		/// </summary>
		/// <param name="trans">Transazione</param>
		/// <returns></returns>
		public DbCommand GetCommand(DbTransaction trans)
		{
			OpenConnection();
			// The cached command is reused: its parameters and text are cleared on each call, and
			// its connection is restored if Close or another path had detached it.
			if(cmd==null)
				cmd = this.CreateCommand(trans);
			if(cmd.Connection == null)
			{
				cmd.Connection = cn;
				cmd.CommandType = System.Data.CommandType.Text;
			}
			cmd.Parameters.Clear();
			cmd.CommandText = string.Empty;
			// The given transaction, or none when null, replaces any transaction already set on
			// the cached command.
			cmd.Transaction = trans;
			return cmd;
		}

		/// <summary>
		/// Restituisce il comando impostando la connessione, il commandtype e l'eventuale transazione.
		/// </summary>
		public DbCommand GetCommand()
		{
			return GetCommand(null);
		}

		/// <summary>
		/// Crea e restituisce un dataadapter associato a un comando (!!!sono a mano le statements)
		/// </summary>
		/// <param name="sql">sql</param>
		/// <returns></returns>
		public DbDataAdapter GetAdapter(string sql)
		{
			OpenConnection();
            return Shared.DataProvider.CreateDataAdapter(sql, cn);
		}


		/// <summary>
		/// Crea e restituisce un dataadapter associato a un comando completo di builder.
		/// </summary>
		public DbDataAdapter GetAdapterCommand(string sql,
			DataColumnCollection columns, params string[] primaryKey)
		{
			return GetAdapterCommand(sql, null, columns, primaryKey);
		}


		/// <summary>
		/// Crea e restituisce un dataadapter associato a un comando completo di builder.
		/// </summary>
		/// <param name="sql">sql</param>
		/// <param name="columns">Collection colonne</param>
		/// <param name="primaryKey">Chiave primaria</param>
		/// <returns></returns>
		public DbDataAdapter GetAdapterCommand(string sql,
			DbTransaction tran, DataColumnCollection columns, params string[] primaryKey)
		{
			DbDataAdapter adapter = GetAdapter(sql);
			// All columns of the table are passed to the command builder; the key names select
			// which of them form the primary key.
			DataColumn[] primkey = new DataColumn[columns.Count];
			columns.CopyTo(primkey, 0); 

            new CommandBuilder(Shared.DataProvider, adapter, primkey, primaryKey);

			// The builder is expected to have filled in the insert, update and delete commands;
			// the transaction is attached to each of them.
			if(tran != null)
			{
				adapter.InsertCommand.Transaction = tran;
				adapter.UpdateCommand.Transaction = tran;
				adapter.DeleteCommand.Transaction = tran;
			}

			return adapter;
		}


		/// <summary>
		/// Riparazione sql server ce.
		/// </summary>
		public void RepairDatabase()
		{
			// Compacts into \Temp and, only when compaction succeeds, swaps the result in: the old
			// file is renamed to a free .old, .old.1 ... name, the new file is moved into place,
			// and the old one is deleted. The connection is reopened in every case.
			Close();
			try
			{
				// nome destinazione
				string destName = System.IO.Path.Combine("\\Temp", System.IO.Path.GetFileName(fileName));

                if (Shared.DataProvider.CompactDatabase(this.ConnectionString, destName))
                {
                    // rinomina il vecchio con estensione .old, se c'è .old.1, se c'è...
                    string oldFileName = fileName + ".old";
                    int a = 1;
                    // The .old suffix number goes up until an unused name is found, so an earlier
                    // leftover never blocks the move.
                    while (File.Exists(oldFileName))
                    {
                        oldFileName = fileName + ".old." + a;
                        a++;
                    }
                    // adesso lo rinomina
                    File.Move(fileName, oldFileName);
                    // mette a posto il file nuovo
                    File.Move(destName, fileName);
                    // cancella quello vecchio
                    File.Delete(oldFileName);
                }
			}
			catch (Exception) {
				// lo riapre comunque
				throw;
			}
			finally
			{
				OpenConnection();
			}
		}

	}
}
