/*
 * Holds a database file path, one lazily opened connection and one shared command that the
 * string-based execute methods reset and reuse on every call. OpenConnection creates the
 * connection through Shared.DataProvider when needed and reopens it when it is closed, so most
 * methods work in any order. Close disposes both objects, and the next call starts over. The typed
 * ExecuteScalar wrappers turn no rows or NULL into default values. The file operations (create,
 * delete, backup, restore, compact) close the connection before they touch the file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using LorleTec.Core;
using System.IO;

using System.Windows.Forms;

namespace BriraRa
{
    public class LocalStorage
    {
        /// <summary>
        /// Full path of the database file; it is fixed at construction and used for the connection
        /// string, backups and deletion.
        /// </summary>
        private string fileName;

        /// <summary>
        /// Goes into the connection string only for engines other than SQLite, and only when it is
        /// not empty.
        /// </summary>
        private string tempPath = string.Empty;

        /// <summary>
        /// Created on demand by OpenConnection and set back to null by Close.
        /// </summary>
        DbConnection cn;

        /// <summary>
        /// Shared command built by GetCommand; each use clears its text, parameters and
        /// transaction.
        /// </summary>
        DbCommand cmd;

        public LocalStorage(string filename) : this(filename, string.Empty)
        {
        }

        public LocalStorage(string filename, string temppath)
        {
            this.fileName = filename;
            this.tempPath = temppath;
        }

        public string FileName
        {
            get { return this.fileName; }
        }

        public string TempPath
        {
            get { return this.tempPath; }
            // A new value closes the connection, so the next open uses a connection string with
            // the new directory; setting the same value again does nothing.
            set
            {
                if (this.tempPath != value)
                {
                    this.tempPath = value; this.Close();
                }
            }
        }

        public string ConnectionString
        {
            // SQLite always gets the fixed options and ignores TempPath. Other engines add Temp
            // File Directory only when TempPath is set. For example, "\Db\x.sdf" with TempPath
            // "\Temp" gives "Data Source=\Db\x.sdf;Temp File Directory=\Temp".
            get
            {
                // Data Source=\Temp\nomefile.sdf;BinaryGUID=0;Journal Mode=Memory;Page Size=4096;Cache Size=4000;Temp File Directory=\Temp;
                string conn = "Data Source=" + this.fileName;
                if (Shared.DataProvider.EngineType == Shared.DbEngine.SQLite)
                {
                    conn += ";BinaryGUID=0;Journal Mode=Memory;Page Size=4096;Cache Size=4000;";
                }
                else if (this.tempPath != string.Empty)
                {
                    conn += ";Temp File Directory=" + this.tempPath;
                }
                return conn;
            }
        }

        public DbConnection Connection
        {
            get { return this.cn; }
        }

        public bool Exists
        {
            get { return System.IO.File.Exists(this.fileName); }
        }

        public bool ExistsBackup
        {
            get { return System.IO.File.Exists(this.BackupFileName); }
        }

        /// <summary>
        /// Any existing file is deleted first, so calling this on a filled database discards all of
        /// its data.
        /// </summary>
        public void CreateDatabase()
        {
            try
            {
                this.Close();
                this.DeleteDatabase();
                Shared.DataProvider.CreateDatabase(this.ConnectionString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Does nothing when the file is missing; otherwise it closes the connection and retries
        /// the delete.
        /// </summary>
        public void DeleteDatabase()
        {
            try
            {
                if (this.Exists)
                {
                    this.Close();

                    // Up to eleven attempts. The counter starts at 0, and when the attempt made at
                    // times == 10 fails, that error is rethrown. Each attempt first forces a
                    // collection, waits one second and lets pending finalizers run, so the worst
                    // case takes about eleven seconds.
                    for (int times = 0; ;)
                    {
                        GC.Collect();
                        System.Threading.Thread.Sleep(1000);
                        GC.WaitForPendingFinalizers();

                        try
                        {
                            File.Delete(this.fileName);
                            break;
                        }
                        catch
                        {
                            if (times == 10)
                            {
                                throw;
                            }
                            times++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The table name is concatenated as given. The DROP runs through the scalar path, so no
        /// result is used, and any error reaches the caller.
        /// </summary>
        public void DeleteTable(string tableName)
        {
            try
            {
                this.ExecuteScalarString("DROP TABLE " + tableName);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Releases the shared command's transaction and connection before closing and disposing
        /// the connection, and ignores errors from Dispose. With nothing open, the call does
        /// nothing.
        /// </summary>
        public void Close()
        {
            if (this.cmd != null)
            {
                if (this.cmd.Transaction != null)
                {
                    this.cmd.Transaction.Dispose();
                    this.cmd.Transaction = null;
                }
                this.cmd.Connection = null;
                try
                {
                    this.cmd.Dispose();
                }
                catch { }
                this.cmd = null;
            }

            if (this.cn != null)
            {
                if (this.cn.State != ConnectionState.Closed)
                {
                    // Gives the provider a step before the connection closes; it is skipped when
                    // the connection is already closed.
                    Shared.DataProvider.ClosingDatabase();
                    this.cn.Close();
                }
                try
                {
                    this.cn.Dispose();
                }
                catch { }
            }
            this.cn = null;
        }

        /// <summary>
        /// Same folder and name with ".bak" in place of the extension, so "\Db\x.db" gives
        /// "\Db\x.bak".
        /// </summary>
        public string BackupFileName
        {
            get
            {
                string path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(this.FileName), System.IO.Path.GetFileNameWithoutExtension(this.FileName)) + ".bak";
                return path;
            }
        }
        /// <summary>
        /// Keeps a single rolling backup: each call overwrites the same .bak file with the current
        /// database.
        /// </summary>
        public void BackupRotate()
        {
            this.Backup(this.BackupFileName, true);
        }

        /// <summary>
        /// Effettua un backup dello storage corrente
        /// </summary>
        public void Backup()
        {
            string nomefile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(this.FileName), System.IO.Path.GetFileNameWithoutExtension(this.FileName));
            // "\Db\x.db" gives "\Db\x_yyyyMMddHHmmss.db". Overwrite is off, so a second backup
            // within the same second fails and the copy error is thrown.
            nomefile = nomefile + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + System.IO.Path.GetExtension(this.FileName);
            this.Backup(nomefile, false);
        }

        /// <summary>
        /// Effettua un backup dello storage corrente
        /// </summary>
        /// <param name="toFileName">path completo del file di backup</param>
        public void Backup(string toFileName)
        {
            this.Backup(toFileName, true);
        }

        /// <summary>
        /// Does nothing if the database file is missing. The connection is closed before the copy,
        /// and the next query reopens it.
        /// </summary>
        public void Backup(string toFileName, bool allowOverwrite)
        {
            if (this.Exists)
            {
                this.Close();
                // Any copy error is passed on to the caller.
                File.Copy(this.FileName, toFileName, allowOverwrite);
            }
        }

        /// <summary>
        /// Does nothing when there is no .bak file; otherwise it closes the connection and replaces
        /// the live file.
        /// </summary>
        public void RestoreBackup()
        {
            if (this.ExistsBackup)
            {
                this.Close();
                // Overwrites the live file with the .bak copy. Errors are passed on, as in
                // Backup.
                File.Copy(this.BackupFileName, this.fileName, true);
            }
        }

        /// <summary>
        /// The transaction belongs to the shared connection; commands join it through
        /// GetCommand(trans) or the overloads that take one.
        /// </summary>
        public DbTransaction BeginTransaction()
        {
            this.OpenConnection();
            return this.cn.BeginTransaction();
        }

        /// <summary>
        /// Only a null result, meaning no rows, counts as absent. A row whose first column is NULL
        /// yields DBNull and so returns true.
        /// </summary>
        public bool ExistRow(string sql)
        {
            object ret = ExecuteScalar(sql, null);
            if (ret == null) return false;
            return true;
        }

        /// <summary>
        /// Probes the table with a query that can return no rows; any exception, such as a missing
        /// table, gives false. The name goes into the SQL as given.
        /// </summary>
        public bool ExistsTable(string tableName)
        {
            this.OpenConnection();

            try
            {
                using (DbCommand command = this.cn.CreateCommand())
                {
                    command.CommandText = string.Format("SELECT * FROM {0} WHERE 1=0", tableName);
                    // ExecuteReader(command) binds the command to the open connection before
                    // running it.
                    using (DbDataReader reader = this.ExecuteReader(command))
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
        /// All typed scalar methods follow this pattern: no rows or NULL gives the default value, a
        /// SqlTypes value is unwrapped, and anything else goes through Convert, which throws on
        /// text it cannot parse.
        /// </summary>
        public float ExecuteScalarFloat(string sql)
        {
            float val = 0;
            object obj = this.ExecuteScalar(sql, null);
            if (obj != null && obj != DBNull.Value)
            {
                if (obj.GetType() == typeof(SqlSingle))
                {
                    val = ((SqlSingle)obj).Value;
                }
                else
                {
                    val = Convert.ToSingle(obj);
                }
            }
            return val;
        }

        /// <summary>
        /// The default is 0, so a missing value and a stored zero give the same result.
        /// </summary>
        public decimal ExecuteScalarDecimal(string sql)
        {
            decimal val = 0;
            object obj = this.ExecuteScalar(sql, null);
            if (obj != null && obj != DBNull.Value)
            {
                if (obj.GetType() == typeof(SqlDecimal))
                {
                    val = ((SqlDecimal)obj).Value;
                }
                else
                {
                    val = Convert.ToDecimal(obj);
                }
            }
            return val;
        }

        /// <summary>
        /// Convert.ToInt32 rounds floating values to the nearest even integer, so 2.5 gives 2 and
        /// 3.5 gives 4; values outside the int range throw OverflowException.
        /// </summary>
        public int ExecuteScalarInt(string sql)
        {
            int val = 0;
            object obj = this.ExecuteScalar(sql, null);
            if (obj != null && obj != DBNull.Value)
            {
                if (obj.GetType() == typeof(SqlInt32))
                {
                    val = ((SqlInt32)obj).Value;
                }
                else
                {
                    val = Convert.ToInt32(obj);
                }
            }
            return val;
        }

        /// <summary>
        /// Values outside -32768 to 32767 make Convert.ToInt16 throw OverflowException.
        /// </summary>
        public short ExecuteScalarShort(string sql)
        {
            short val = 0;
            object obj = this.ExecuteScalar(sql, null);
            if (obj != null && obj != DBNull.Value)
            {
                if (obj.GetType() == typeof(SqlInt16))
                {
                    val = ((SqlInt16)obj).Value;
                }
                else
                {
                    val = Convert.ToInt16(obj);
                }
            }
            return val;
        }

        /// <summary>
        /// No rows or NULL gives Shared.MIN_DATA, not an exception.
        /// </summary>
        public DateTime ExecuteScalarDateTime(string sql)
        {
            DateTime val = Shared.MIN_DATA;
            object obj = this.ExecuteScalar(sql, null);
            if (obj != null && obj != DBNull.Value)
            {
                if (obj.GetType() == typeof(SqlDateTime))
                {
                    val = ((SqlDateTime)obj).Value;
                }
                else
                {
                    val = Convert.ToDateTime(obj);
                }
            }
            return val;
        }


        /// <summary>
        /// Runs on the shared command with the given transaction, or with none when trans is null.
        /// </summary>
        public string ExecuteScalarString(string sql, DbTransaction trans)
        {
            string val = string.Empty;
            object obj = this.ExecuteScalar(sql, trans);
            if (obj != null && obj != DBNull.Value)
            {
                if (obj.GetType() == typeof(SqlString))
                {
                    val = ((SqlString)obj).Value;
                }
                else
                {
                    val = Convert.ToString(obj);
                }
            }
            return val;
        }

        /// <summary>
        /// Runs a command that the caller built on the shared connection instead of using the
        /// shared command.
        /// </summary>
        public string ExecuteScalarString(DbCommand command)
        {
            string val = string.Empty;
            object obj = this.ExecuteScalar(command);
            if (obj != null && obj != DBNull.Value)
            {
                if (obj.GetType() == typeof(SqlString))
                {
                    val = ((SqlString)obj).Value;
                }
                else
                {
                    val = Convert.ToString(obj);
                }
            }
            return val;
        }

        public string ExecuteScalarString(string sql)
        {
            return this.ExecuteScalarString(sql, null);
        }

        public DataTable Execute(string sql)
        {
            return this.Execute(sql, "");
        }

        /// <summary>
        /// An empty tableName leaves the DataTable unnamed. The adapter is disposed after Fill, and
        /// the connection stays open.
        /// </summary>
        public DataTable Execute(string sql, string tableName)
        {
            DataTable dt = null;
            if (tableName == "")
                dt = new DataTable();
            else
                dt = new DataTable(tableName);

            try
            {
                using (DbDataAdapter adapter = this.GetAdapter(sql))
                {
                    adapter.Fill(dt);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Loads only the columns, types and keys that the source reports; no rows are read.
        /// </summary>
        public DataTable ExecuteSchema(string sql)
        {
            DataTable dt = new DataTable();

            try
            {
                using (DbDataAdapter adapter = this.GetAdapter(sql))
                {
                    adapter.FillSchema(dt, SchemaType.Source);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }

        /// <summary>
        /// The reader comes from the shared command; this method does not close it, so the caller
        /// owns it.
        /// </summary>
        public DbDataReader ExecuteReader(string sql)
        {
            DbDataReader reader = null;
            try
            {
                DbCommand command = this.GetCommand();
                command.CommandText = sql;
                reader = command.ExecuteReader();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return reader;
        }

        /// <summary>
        /// Rebinds the caller's command to this storage's connection, which is opened first if
        /// needed.
        /// </summary>
        public DbDataReader ExecuteReader(DbCommand command)
        {
            this.OpenConnection(); ;
            command.Connection = cn;
            return command.ExecuteReader();
        }

        /// <summary>
        /// Returns the affected-row count from the provider.
        /// </summary>
        public int ExecuteNonQuery(string sql, DbTransaction trans)
        {
            int ret = 0;
            try
            {
                DbCommand command = this.GetCommand(trans);
                command.CommandText = sql;
                ret = command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;
        }

        public int ExecuteNonQuery(string sql)
        {
            return this.ExecuteNonQuery(sql, null);
        }

        /// <summary>
        /// Returns null when the query has no rows and DBNull when the first column is NULL; the
        /// typed wrappers above rely on this difference.
        /// </summary>
        public object ExecuteScalar(string sql, DbTransaction trans)
        {
            object ret = null;
            try
            {
                DbCommand command = this.GetCommand(trans);
                command.CommandText = sql;
                ret = command.ExecuteScalar();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;
        }

        public object ExecuteScalar(DbCommand command)
        {
            this.OpenConnection();
            command.Connection = this.cn;
            return command.ExecuteScalar();
        }

        /// <summary>
        /// Creates the connection on first use and reopens it after it has been closed; an open
        /// connection is left as it is.
        /// </summary>
        public void OpenConnection()
        {
            if (cn == null)
            {
                cn = Shared.DataProvider.CreateConnection(ConnectionString);
            }
            if (cn.State == ConnectionState.Closed)
            {
                cn.Open();
            }
        }

        /// <summary>
        /// Builds a new command each time; only GetCommand stores one in the cmd field.
        /// </summary>
        public DbCommand CreateCommand(DbTransaction trans)
        {
            OpenConnection();
            DbCommand cmd = Shared.DataProvider.CreateCommand();
            cmd.Connection = this.cn;
            cmd.CommandType = CommandType.Text;
            if (trans != null)
            {
                cmd.Transaction = trans;
            }
            return cmd;
        }

        /// <summary>
        /// The command is built once and kept in cmd until Close. Every call gives back that same
        /// object, freshly reset.
        /// </summary>
        public DbCommand GetCommand(DbTransaction trans)
        {
            OpenConnection();

            if (this.cmd == null)
            {
                this.cmd = this.CreateCommand(trans);
            }
            // Rebinds a command whose connection was cleared, and restores text mode.
            if (cmd.Connection == null)
            {
                cmd.Connection = cn;
                cmd.CommandType = System.Data.CommandType.Text;
            }
            // Clearing the parameters and the text means that a command handed out earlier is
            // emptied by the next call.
            cmd.Parameters.Clear();
            cmd.CommandText = string.Empty;
            // A null trans clears any transaction that an earlier call attached to the shared
            // command.
            cmd.Transaction = trans;
            return cmd;
        }

        public DbCommand GetCommand()
        {
            return this.GetCommand(null);
        }

        /// <summary>
        /// Each call creates a new adapter on the shared connection.
        /// </summary>
        public DbDataAdapter GetAdapter(string sql)
        {
            OpenConnection();
            return Shared.DataProvider.CreateDataAdapter(sql, cn);
        }

        public DbDataAdapter GetAdapterCommand(string sql, DataColumnCollection columns, params string[] primaryKey)
        {
            return GetAdapterCommand(sql, null, columns, primaryKey);
        }

        /// <summary>
        /// Copies the column collection into an array for CommandBuilder. With a transaction, the
        /// adapter's InsertCommand, UpdateCommand and DeleteCommand are each bound to it after
        /// CommandBuilder runs.
        /// </summary>
        public DbDataAdapter GetAdapterCommand(string sql, DbTransaction tran, DataColumnCollection columns, params string[] primaryKey)
        {
            DbDataAdapter adapter = this.GetAdapter(sql);
            DataColumn[] cols = new DataColumn[columns.Count];
            columns.CopyTo(cols, 0);

            // The new object is not kept; only its effect on the adapter is used.
            new CommandBuilder(Shared.DataProvider, adapter, cols, primaryKey);

            if (tran != null)
            {
                adapter.InsertCommand.Transaction = tran;
                adapter.UpdateCommand.Transaction = tran;
                adapter.DeleteCommand.Transaction = tran;
            }
            return adapter;
        }

        /// <summary>
        /// Ripara (compatta) il database
        /// </summary>
        public void RepairDatabase()
        {
            this.Close();
            try
            {
                // The compacted copy goes into "\Temp" under the same file name, so "\Db\x.sdf"
                // gives "\Temp\x.sdf".
                string nomeTempDb = Path.Combine("\\Temp", Path.GetFileName(fileName));
                if (Shared.DataProvider.CompactDatabase(this.ConnectionString, nomeTempDb))
                {
                    // Picks a free name: "x.sdf.old" first, then "x.sdf.old.1", "x.sdf.old.2" and
                    // so on.
                    string oldFileName = this.fileName + ".old";
                    int i = 1;
                    while (File.Exists(oldFileName))
                    {
                        oldFileName = this.fileName + ".old." + i;
                        i++;
                    }
                    // The live file moves aside, the compacted file moves in, and only then is the
                    // old copy deleted. If the second Move fails, the original stays under
                    // oldFileName.
                    File.Move(this.fileName, oldFileName);
                    File.Move(nomeTempDb, this.fileName);
                    File.Delete(oldFileName);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Reopens the connection whether or not the compaction succeeded.
                this.OpenConnection();
            }
        }
    }
}
