/*
 * Generates parameterised INSERT, UPDATE and DELETE commands for a data adapter from a list of
 * DataColumns and the names of the primary-key columns, reading the table name from the adapter's
 * SELECT text. The constructor creates the three commands once from the DataProvider; when an
 * adapter is passed, the commands share its select connection and are installed on it immediately.
 * Each Get method clears and refills the same command object, so a second call returns that
 * instance rebuilt. Value parameters are given the Current row version and WHERE parameters the
 * Original version; each parameter's DbType comes from the shared type table.
 */
namespace BriraRa
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using System.Text;

    using BriraRa.Extensions;

    class CommandBuilder
    {
        /// <summary>
        /// Key column names, matched case-insensitively against Columns; a name with no matching
        /// column makes UPDATE and DELETE building throw.
        /// </summary>
        public string[] PrimaryKey { get; private set; }
        /// <summary>
        /// Every column here, key columns included, goes into both the INSERT column list and the
        /// UPDATE SET list.
        /// </summary>
        public DataColumn[] Columns { get; private set; }
        /// <summary>
        /// TableName reads this adapter's SelectCommand, so the Get methods fail with
        /// NullReferenceException while it is null.
        /// </summary>
        public DbDataAdapter DataAdapter { get; set; }

        protected static Dictionary<Type, DbType> typeMap;
        /// <summary>
        /// The three commands are created once per builder; the Get methods rewrite their text and
        /// parameters in place.
        /// </summary>
        protected DbCommand insertCommand;
        protected DbCommand updateCommand;
        protected DbCommand deleteCommand;

        #region .ctor()
        public CommandBuilder(DataProvider dataProvider, DataColumn[] columns, params string[] primaryKey)
            : this(dataProvider, (DbDataAdapter) null, columns, primaryKey)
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
        #endregion

        #region public DbCommand GetInsertCommand()
        public DbCommand GetInsertCommand()
        {
            // Clearing first keeps a repeat call from adding a second set of parameters.
            insertCommand.Parameters.Clear();

            StringBuilder columns = new StringBuilder();
            StringBuilder values = new StringBuilder();

            foreach (DataColumn dc in Columns)
            {
                columns.AppendFormat(", {0}", dc.ColumnName);
                values.Append(String.Format(", @{0}", dc.ColumnName));

                insertCommand.AddParameter("@" + dc.ColumnName, GetTypeMap(dc.DataType), 0, ParameterDirection.Input, 
                    dc.ColumnName, DataRowVersion.Current, false);
            }

            // Each column was added with a leading ", ", so the first two characters are dropped:
            // columns A and B give "A, B" and "@A, @B". An empty Columns array makes Substring
            // throw.
            String strColumns = columns.ToString().Substring(2);
            String strValues = values.ToString().Substring(2);

            String sql = String.Format("INSERT INTO {0} ({1}) VALUES ({2})", TableName, strColumns, strValues);
            insertCommand.CommandText = sql;
            return insertCommand;
        }
        #endregion

        #region public DbCommand GetUpdateCommand()
        public DbCommand GetUpdateCommand()
        {
            updateCommand.Parameters.Clear();

            StringBuilder columns = new StringBuilder();

            foreach (DataColumn dc in Columns)
            {
                columns.AppendFormat(String.Format(", {0} = @{0} ", dc.ColumnName));
                updateCommand.AddParameter("@" + dc.ColumnName, GetTypeMap(dc.DataType), 0, ParameterDirection.Input,
                     dc.ColumnName, DataRowVersion.Current, false);
            }

            // Each SET item is ", X = @X ", so columns A and B become "A = @A , B = @B " once the
            // leading comma and space are cut.
            String strColumns = columns.ToString().Substring(2);
            // The WHERE parameters are added after the SET parameters under separate @Where names,
            // so both can hold values for the same key column.
            String strWhere = AddWherePrimaryKey(updateCommand);

            String sql = String.Format("UPDATE {0} SET {1} WHERE {2}", TableName, strColumns, strWhere);
            updateCommand.CommandText = sql;
            return updateCommand;
        }
        #endregion

        #region public DbCommand GetDeleteCommand()
        public DbCommand GetDeleteCommand()
        {
            deleteCommand.Parameters.Clear();

            String strWhere = AddWherePrimaryKey(deleteCommand);
            String sql = String.Format("DELETE FROM {0} WHERE {1}", TableName, strWhere);

            deleteCommand.CommandText = sql;

            return deleteCommand;
        }
        #endregion

        #region public String TableName
        /// <summary>
        /// Takes the first word after the first uppercase "FROM " in the SELECT text: "SELECT *
        /// FROM T WHERE ..." gives T. A lowercase "from" is not found and throws.
        /// </summary>
        public String TableName
        {
            get
            {
                if (DataAdapter.SelectCommand == null)
                    throw new Exception("TableName not specified");

                String selectSql = DataAdapter.SelectCommand.CommandText;

                String srch = "FROM ";
                int startIdx = selectSql.IndexOf (srch);
                int endIdx = 0;

                if (startIdx == -1)
                    throw new Exception ("TableName not found in SelectCommand");

                startIdx += srch.Length;
                // The name ends at the first space, tab or line break, or at the end of the text
                // when none follows.
                endIdx = selectSql.IndexOfAny (new[] { ' ', '\t', '\r', '\n' }, startIdx);
                if (endIdx == -1)
                    endIdx = selectSql.Length;

                return selectSql.Substring(startIdx, endIdx - startIdx).Trim();
            }
        }
        #endregion

        #region protected String AddWherePrimaryKey(DbCommand command)
        protected String AddWherePrimaryKey(DbCommand command)
        {
            StringBuilder where = new StringBuilder();
            foreach (String c in PrimaryKey)
            {
                // The clause's left side keeps the key name as given, while the placeholder uses
                // the column's own spelling.
                DataColumn dc = Columns.FirstOrDefault(a => String.Compare(a.ColumnName, c, true) == 0);
                if (dc == null)
                    throw new Exception("PrimaryKey column not found in Columns list");
                where.AppendFormat("AND {0} = @Where{1} ", c, dc.ColumnName);
                // Passing DataRowVersion.Original ties the placeholder to the key value as loaded
                // rather than as edited.
                command.AddParameter ("@Where" + dc.ColumnName, GetTypeMap(dc.DataType), 0, ParameterDirection.Input, dc.ColumnName, DataRowVersion.Original, false);
            }
            // Each clause starts with "AND ", so four characters are cut: keys K1 and K2 give "K1
            // = @WhereK1 AND K2 = @WhereK2 ". An empty PrimaryKey makes Substring throw.
            return where.ToString().Substring(4);
        }
        #endregion

        #region protected DbType GetTypeMap(Type type)
        protected DbType GetTypeMap(Type type)
        {
            if (typeMap == null)
            {
                typeMap = new Dictionary<Type, DbType>
                {
                    {typeof(byte), DbType.Byte},
                    {typeof(sbyte), DbType.SByte},
                    {typeof(short), DbType.Int16},
                    {typeof(ushort), DbType.UInt16},
                    {typeof(int), DbType.Int32},
                    {typeof(uint), DbType.UInt32},
                    {typeof(long), DbType.Int64},
                    {typeof(ulong), DbType.UInt64},
                    {typeof(float), DbType.Single},
                    {typeof(double), DbType.Double},
                    {typeof(decimal), DbType.Decimal},
                    {typeof(bool), DbType.Boolean},
                    {typeof(string), DbType.String},
                    {typeof(char), DbType.StringFixedLength},
                    {typeof(Guid), DbType.Guid},
                    {typeof(DateTime), DbType.DateTime},
                    {typeof(byte[]), DbType.Binary},

                    {typeof(Nullable<byte>), DbType.Byte},
                    {typeof(Nullable<sbyte>), DbType.SByte},
                    {typeof(Nullable<short>), DbType.Int16},
                    {typeof(Nullable<ushort>), DbType.UInt16},
                    {typeof(Nullable<int>), DbType.Int32},
                    {typeof(Nullable<uint>), DbType.UInt32},
                    {typeof(Nullable<long>), DbType.Int64},
                    {typeof(Nullable<ulong>), DbType.UInt64},
                    {typeof(Nullable<float>), DbType.Single},
                    {typeof(Nullable<double>), DbType.Double},
                    {typeof(Nullable<decimal>), DbType.Decimal},
                    {typeof(Nullable<bool>), DbType.Boolean},
                    {typeof(Nullable<char>), DbType.StringFixedLength},
                    {typeof(Nullable<Guid>), DbType.Guid},
                    {typeof(Nullable<DateTime>), DbType.DateTime},
                };
            }

            // A type not listed, such as TimeSpan, throws KeyNotFoundException from the indexer.
            return typeMap[type];
        }
        #endregion
    }
}
