/*
 * Generates the INSERT, UPDATE and DELETE commands a DbDataAdapter needs to write a DataTable
 * back, from a list of DataColumns and the names of the key columns. The table name is read from
 * the adapter's SelectCommand text, so an adapter must be set before any Get...Command call. When
 * the adapter is passed to the constructor, the three commands share its select connection and are
 * installed on it right away. Column names become both SQL identifiers and parameter names
 * (@Name), and GetTypeMap picks each parameter's DbType from the column's .NET type.
 */
namespace BriraRa
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using System.Text;
    using System.Collections.Generic;
    using BriraRa.Extensions;

    internal class CommandBuilder
    {
        /// <summary>
        /// Shared by every instance and filled on first use by GetTypeMap.
        /// </summary>
        protected static Dictionary<Type, DbType> typeMap;
        /// <summary>
        /// One command object per statement kind, created once in the constructor; each
        /// Get...Command call rebuilds its text and parameters in place and returns that same
        /// object.
        /// </summary>
        protected DbCommand insertCommand, updateCommand, deleteCommand;

        /// <summary>
        /// Key column names; each is matched to Columns without regard to case and used to build
        /// the WHERE clause of UPDATE and DELETE.
        /// </summary>
        public string[] PrimaryKey { get; private set; }

        public DataColumn[] Columns { get; private set; }

        public DbDataAdapter DataAdapter { get; set; }

        public CommandBuilder(DataProvider dataProvider, DataColumn[] columns, params string[] primaryKey)
            : this(dataProvider, null, columns, primaryKey)
        {
        }

        public CommandBuilder(DataProvider dataProvider, DbDataAdapter da, DataColumn[] columns, params string[] primaryKey)
        {
            insertCommand = dataProvider.CreateCommand();
            updateCommand = dataProvider.CreateCommand();
            deleteCommand = dataProvider.CreateCommand();
            Columns = columns;
            PrimaryKey = primaryKey;
            DataAdapter = da;

            // Without an adapter the commands get no connection here, and DataAdapter must be
            // assigned before TableName can be read.
            if (da != null)
            {
                DbConnection conn = da.SelectCommand.Connection;
                insertCommand.Connection = conn;
                updateCommand.Connection = conn;
                deleteCommand.Connection = conn;
                da.InsertCommand = GetInsertCommand();
                da.UpdateCommand = GetUpdateCommand();
                da.DeleteCommand = GetDeleteCommand();
            }
        }

        public DbCommand GetInsertCommand()
        {
            // Clearing first keeps repeated calls from piling up duplicate parameters. Every
            // column, key columns included, is inserted.
            insertCommand.Parameters.Clear();
            StringBuilder colList = new StringBuilder();
            StringBuilder valuesList = new StringBuilder();

            foreach (DataColumn column in Columns)
            {
                colList.AppendFormat(", {0}", column.ColumnName);
                valuesList.Append(string.Format(", @{0}", column.ColumnName));
                insertCommand.AddParameter("@" + column.ColumnName, GetTypeMap(column.DataType), 0, ParameterDirection.Input, column.ColumnName, DataRowVersion.Current);
            }

            // Each item was prefixed with ", ", so Substring(2) drops the leading one; with no
            // columns the builder is empty and Substring(2) throws ArgumentOutOfRangeException.
            // Columns Cod and Nome give "INSERT INTO T (Cod, Nome) VALUES (@Cod, @Nome)".
            string cols = colList.ToString().Substring(2);
            string values = valuesList.ToString().Substring(2);
            string sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", TableName, cols, values);

            insertCommand.CommandText = sql;
            return insertCommand;
        }

        public DbCommand GetUpdateCommand()
        {
            updateCommand.Parameters.Clear();
            StringBuilder colList = new StringBuilder();
            foreach (DataColumn column in Columns)
            {
                colList.AppendFormat(string.Format(", {0} = @{0} ", column.ColumnName));
                // SET values take the row's Current version while the WHERE parameters take
                // Original, so a row whose key was edited is still found by its old key.
                updateCommand.AddParameter("@" + column.ColumnName, GetTypeMap(column.DataType), 0, ParameterDirection.Input, column.ColumnName, DataRowVersion.Current);
            }

            // With columns Cod and Nome and key Cod: SET part "Cod = @Cod , Nome = @Nome ", WHERE
            // part "Cod = @WhereCod ".
            string cols = colList.ToString().Substring(2);
            string where = AddWherePrimaryKey(updateCommand);
            string sql = string.Format("UPDATE {0} SET {1} WHERE {2}", TableName, cols, where);

            updateCommand.CommandText = sql;
            return updateCommand;
        }

        public DbCommand GetDeleteCommand()
        {
            deleteCommand.Parameters.Clear();

            string where = AddWherePrimaryKey(deleteCommand);
            string sql = string.Format("DELETE FROM {0} WHERE {1}", TableName, where);

            deleteCommand.CommandText = sql;
            return deleteCommand;
        }

        /// <summary>
        /// Takes the word after the first "FROM " in the select text, up to the next space, tab or
        /// line break or the end of the text. The match is case-sensitive, so a lowercase "from"
        /// throws. For "SELECT a FROM Clienti WHERE x = 1" this gives "Clienti".
        /// </summary>
        public string TableName
        {
            get
            {
                if (DataAdapter.SelectCommand == null)
                {
                    throw new Exception("TableName not specified");
                }

                string sql = DataAdapter.SelectCommand.CommandText;
                string keyword = "FROM ";
                int pos = sql.IndexOf(keyword);
                int endPos = 0;

                if (pos == -1) throw new Exception("TableName not found in SelectCommand");

                pos += keyword.Length;
                endPos = sql.IndexOfAny(new[] { ' ', '\t', '\r', '\n' }, pos);
                if (endPos == -1) endPos = sql.Length;

                return sql.Substring(pos, endPos - pos).Trim();
            }
        }

        /// <summary>
        /// Adds one Original-version parameter per key; a key missing from Columns throws, and an
        /// empty PrimaryKey leaves an empty string for Substring(4), which then throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        protected string AddWherePrimaryKey(DbCommand command)
        {
            StringBuilder wherePart = new StringBuilder();
            foreach (string key in PrimaryKey)
            {
                // Key lookup ignores case. The column in the SQL text uses the key's spelling, while
                // the placeholder and the parameter both use the column's spelling. For key "cod"
                // and column "Cod", both are @WhereCod.
                DataColumn dc = Columns.FirstOrDefault(c => string.Compare(c.ColumnName, key, true) == 0);
                if (dc == null) throw new Exception("PrimaryKey column not found in Columns list");
                wherePart.AppendFormat("AND {0} = @Where{1} ", key, dc.ColumnName);
                command.AddParameter("@Where" + dc.ColumnName, GetTypeMap(dc.DataType), 0, ParameterDirection.Input, dc.ColumnName, DataRowVersion.Original);
            }
            // Substring(4) removes the leading "AND ".
            return wherePart.ToString().Substring(4);
        }

        protected DbType GetTypeMap(Type type)
        {
            // Built once; each nullable type maps to the same DbType as its underlying type.
            if (typeMap == null)
            {
                typeMap = new Dictionary<Type, DbType>();
                typeMap[typeof(System.Byte)] = DbType.Byte;
                typeMap[typeof(System.SByte)] = DbType.SByte;
                typeMap[typeof(System.Int16)] = DbType.Int16;
                typeMap[typeof(System.UInt16)] = DbType.UInt16;
                typeMap[typeof(System.Int32)] = DbType.Int32;
                typeMap[typeof(System.UInt32)] = DbType.UInt32;
                typeMap[typeof(System.Int64)] = DbType.Int64;
                typeMap[typeof(System.UInt64)] = DbType.UInt64;
                typeMap[typeof(System.Single)] = DbType.Single;
                typeMap[typeof(System.Double)] = DbType.Double;
                typeMap[typeof(System.Decimal)] = DbType.Decimal;
                typeMap[typeof(System.Boolean)] = DbType.Boolean;
                typeMap[typeof(System.String)] = DbType.String;
                typeMap[typeof(System.Char)] = DbType.StringFixedLength;
                typeMap[typeof(System.Guid)] = DbType.Guid;
                typeMap[typeof(System.DateTime)] = DbType.DateTime;
                typeMap[typeof(System.Byte[])] = DbType.Binary;
                typeMap[typeof(System.Byte?)] = DbType.Byte;
                typeMap[typeof(System.SByte?)] = DbType.SByte;
                typeMap[typeof(System.Int16?)] = DbType.Int16;
                typeMap[typeof(System.UInt16?)] = DbType.UInt16;
                typeMap[typeof(System.Int32?)] = DbType.Int32;
                typeMap[typeof(System.UInt32?)] = DbType.UInt32;
                typeMap[typeof(System.Int64?)] = DbType.Int64;
                typeMap[typeof(System.UInt64?)] = DbType.UInt64;
                typeMap[typeof(System.Single?)] = DbType.Single;
                typeMap[typeof(System.Double?)] = DbType.Double;
                typeMap[typeof(System.Decimal?)] = DbType.Decimal;
                typeMap[typeof(System.Boolean?)] = DbType.Boolean;
                typeMap[typeof(System.Char?)] = DbType.StringFixedLength;
                typeMap[typeof(System.Guid?)] = DbType.Guid;
                typeMap[typeof(System.DateTime?)] = DbType.DateTime;
            }

            // A type not in the map, such as TimeSpan, makes the indexer throw
            // KeyNotFoundException.
            return typeMap[type];
        }
    }
}
