/*
 * Collects the columns of one table, keyed by qualified name, and renders them as comma-separated
 * SQL lists or as a TableSchema. The AddColumn overloads return this, so calls can be chained.
 * GetColumns returns a new DataColumns over a filtered dictionary that shares the same DataColumn
 * objects. SystemColumns preloads seven sync bookkeeping columns for table SysSyncData and is
 * created on the first GetInstance call, then reused.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using LorleTec.Core.Utils;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Data;
using LorleTec.Internal.Core.Data.Virtual;


namespace LorleTec.Sync.Common
{
    public class DataColumns
    {
        protected string tableName;
        protected IDictionary<string, DataColumn> columns;

        /// <summary>
        /// Keeps the given dictionary by reference, so later changes through either holder are seen
        /// by both.
        /// </summary>
        protected DataColumns(string tableName, IDictionary<string, DataColumn> columns)
        {
            this.tableName = tableName;
            this.columns = columns;
        }

        public DataColumns(string tableName)
            : this(tableName, new Dictionary<string, DataColumn>())
        {

        }

        /// <summary>
        /// Exposes the live dictionary, so callers can change this instance's columns directly.
        /// </summary>
        public IDictionary<string, DataColumn> Columns
        {
            get
            {
                return columns;
            }
        }

        /// <summary>
        /// Matches NameWithoutTable case-insensitively and ignores names that are not found. The
        /// keys keep their qualified form.
        /// </summary>
        public DataColumns GetColumns(params string[] fieldsString)
        {
            // ricreo una struttura di tipo .NET, al posto delle collection di
            // database di Progress
            IDictionary<string, DataColumn> cols = columns.Where(c => fieldsString.Contains(c.Value.NameWithoutTable, StringComparer.OrdinalIgnoreCase))
                               .ToDictionary(c => c.Key, c => c.Value);

            return new DataColumns(tableName, cols);
        }

        public DataColumns AddColumn(string name, StorageType type)
        {
            return AddColumn(name, type, true);
        }

        public DataColumns AddColumn(string name, StorageType type, bool nullable)
        {
            // Derives the default alias: table "Orders" and name "Id" give the qualified name
            // "Orders.Id" and the alias "Orders_Id".
            return AddColumn(name, tableName + "_" + name, type, nullable);
        }

        public DataColumns AddColumn(string name, string alias, StorageType type)
        {
            return AddColumn(name, alias, type, true);
        }

        public DataColumns AddColumn(string name, string alias, StorageType type, bool nullable)
        {
            DataColumn c = new DataColumn(tableName + "." + name, alias, type, nullable);
            // Dictionary.Add throws ArgumentException if a column with the same key is already
            // present.
            columns.Add(c.Name, c);
            return this;
        }

        public void AddColumns(DataColumns columns)
        {
            foreach (KeyValuePair<string, DataColumn> kv in columns.Columns)
            {
                // A duplicate key throws partway through, and the entries copied before it remain
                // added.
                this.columns.Add(kv.Key, kv.Value);
            }
        }

        public String ToSql()
        {
            StringBuilder sb = new StringBuilder(columns.Count);
            foreach (DataColumn c in columns.Values)
            {
                sb.AppendFormat("{0}, ", c.ToSql());
            }
            if (sb.Length > 0)
            {
                // Drops the trailing ", ": "a, b, " becomes "a, b". With no columns the result is
                // "".
                sb.Remove(sb.Length - 2, 2);
            }
            return sb.ToString();
        }

        public String ToSqlWithAlias()
        {
            return ToSqlWithAlias(false);
        }

        /// <summary>
        /// Passes the empty flag on to each column's own aliased rendering.
        /// </summary>
        public String ToSqlWithAlias(Boolean empty)
        {
            StringBuilder sb = new StringBuilder(columns.Count);
            foreach (DataColumn c in columns.Values)
            {
                sb.AppendFormat("{0}, ", c.ToSqlWithAlias(empty));
            }

            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 2, 2);
            }

            return sb.ToString();
        }

        public String[] ToArray()
        {
            return columns.Select(c => c.Value.NameWithoutTable).ToArray();
        }

        /// <summary>
        /// Columns from addedColumns come first and are named by Alias. This table's columns
        /// follow, named by NameWithoutTable, in dictionary enumeration order.
        /// </summary>
        public TableSchema ToTableSchema(params DataColumn[][] addedColumns)
        {
            TableSchema schema = new TableSchema();
            schema.Name = tableName;
            foreach (DataColumn[] cols in addedColumns)
            {
                foreach (DataColumn c in cols)
                {
                    schema.Columns.Add(new Column(c.Alias, c.Type));
                }
            }

            foreach (DataColumn c in columns.Values)
            {
                Column col = new Column(c.NameWithoutTable, c.Type);
                schema.Columns.Add(col);
            }

            return schema;
        }

        public override string ToString()
        {
            return ToSql();
        }

        public IEnumerable<DataColumn> FilterGuidAndVerRec()
        {
            // Excludes only the exact names "Guid" and "VerRec", ignoring case, so a column such
            // as "GuidRec" is kept.
            return columns.Where(c => string.Compare(c.Value.NameWithoutTable, "Guid", true) != 0 && string.Compare(c.Value.NameWithoutTable, "VerRec", true) != 0).Select(c => c.Value);
        }
    }

    public class SystemColumns : DataColumns
    {
        /// <summary>
        /// Shared across all callers and set on the first GetInstance call.
        /// </summary>
        protected static SystemColumns systemColumns;
        protected SystemColumns(string tableName)
            : base(tableName)
        {
            AddColumn("Id", "SyncId", StorageType.Int64);
            AddColumn("GuidRec", "SyncGuidRec", StorageType.Guid);
            AddColumn("VerRec", "SyncVerRec", StorageType.Int64);
            AddColumn("PrecVerRec", "SyncPrecVerRec", StorageType.Int64);
            AddColumn("Oper", "SyncOper", StorageType.Int8);
            AddColumn("Transact", "SyncTransact", StorageType.Int64);
            AddColumn("Data", "SyncData", StorageType.AnsiString);
        }
        /// <summary>
        /// Builds the instance lazily on first use and returns the same object afterwards.
        /// </summary>
        public static SystemColumns GetInstance()
        {
            if (systemColumns == null)
            {
                systemColumns = new SystemColumns("SysSyncData");
            }
            return systemColumns;
        }
    }
  
}
