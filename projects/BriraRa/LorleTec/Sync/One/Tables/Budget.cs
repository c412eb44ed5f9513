/*
 * Defines a synchronized table whose rows are keyed by Az, CodAge and Cod, and which carry
 * record-tracking columns plus budget amounts. The SQL schema creates the local table, and
 * GetPublishedColumns builds the matching column list. InitDataHolder registers a single data
 * select that filters rows by CodAge against a tag-driven list. InPartitionData then re-checks
 * each row against the same tag, so a row reaches the client only if its CodAge is in that list.
 */
using System;
using System.Linq;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Sync.Common;

namespace LorleTec.Sync.One.Tables
{
    /// <summary>
    /// Budget Table
    /// </summary>
    public class Budget : TableFileOne
    {
        /// <summary>
        /// The primary key spans Az, CodAge and Cod, while Guid is separately unique. The column
        /// names, order and nullability here line up with GetPublishedColumns.
        /// </summary>
        protected override string SqlSchema
        {
            get
            {
                return "\r\nCREATE TABLE [Budget](\r\n" +
                       "\t[Az] smallint NOT NULL,\r\n" +
                       "\t[CodAge] varchar(5) NOT NULL COLLATE NOCASE,\r\n" +
                       "\t[Cod] varchar(5) NOT NULL COLLATE NOCASE,\r\n" +
                       "\t[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,\r\n" +
                       "\t[StaRec] tinyint NULL,\r\n" +
                       "    [VerRec] bigint NULL,\r\n" +
                       "\t[DataIns] datetime NULL,\r\n" +
                       "\t[DataMod] datetime NULL,\r\n" +
                       "\t[UidIns] varchar(20) NULL COLLATE NOCASE,\r\n" +
                       "\t[UidMod] varchar(20) NULL COLLATE NOCASE,\r\n" +
                       "\t[Des] varchar(50) NULL COLLATE NOCASE,\r\n" +
                       "\t[DaData] datetime NULL,\r\n" +
                       "\t[AData] datetime NULL,\r\n" +
                       "\t[Budget] decimal(18, 2) NULL,\r\n" +
                       "\t[Residuo] decimal(18, 2) NULL,\r\n" +
                       "CONSTRAINT PK_Budget PRIMARY KEY(\r\n" +
                       "\t[Az],\r\n" +
                       "\t[CodAge],\r\n" +
                       "\t[Cod]\r\n" +
                       ")\r\n" +
                       ")\r\n";
            }
        }

        /// <summary>
        /// Publishes the same fifteen columns as the schema. Only Az, CodAge, Cod and Guid are
        /// marked non-nullable, matching their NOT NULL declarations.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            return new DataColumns(dataSelect)
                    .AddColumn("Az", StorageType.Int16, false)
                    .AddColumn("CodAge", StorageType.String, false)
                    .AddColumn("Cod", StorageType.String, false)
                    .AddColumn("Guid", StorageType.Guid, false)
                    .AddColumn("StaRec", StorageType.Int8, true)
                    .AddColumn("VerRec", StorageType.Int64, true)
                    .AddColumn("DataIns", StorageType.DateTime, true)
                    .AddColumn("DataMod", StorageType.DateTime, true)
                    .AddColumn("UidIns", StorageType.String, true)
                    .AddColumn("UidMod", StorageType.String, true)
                    .AddColumn("Des", StorageType.String, true)
                    .AddColumn("DaData", StorageType.DateTime, true)
                    .AddColumn("AData", StorageType.DateTime, true)
                    .AddColumn("Budget", StorageType.Decimal, true)
                    .AddColumn("Residuo", StorageType.Decimal, true)
                    ;
        }

        protected override string[] SqlTriggersSysTrack
        {
            get
            {
                // Supplies no tracking triggers for this table.
                return null;
            }
        }

        /// <summary>
        /// Costructor
        /// </summary>
        /// <param name="session"></param>
        /// <param name="parentGroup">Table's Group</param>
        public Budget(SyncSessionBase session, TableFilesGroup parentGroup) : base(session, parentGroup, "Budget") { }

        protected override void InitDataHolder(SyncSessionBase session)
        {
            // This tag is resolved again in InPartitionData, so the SQL filter and the per-row
            // check rely on the same list of CodAge values.
            var whereClause = "<TABLENAME>.CodAge in <TBAGENTIREL_CODFIGLIO_LIST>";
            var dataColumns = this.GetPublishedColumns("Budget");
            // The select is registered under this table's name. Only CodAge is passed as a filter
            // column, taken from the published set.
            this.dataHolder.AddDataSelect(new DataSelectOne(name, whereClause) { PublishedColumns = dataColumns, FilterColumns = dataColumns.GetColumns(new[] { "CodAge" }) });
        }

        protected override bool InPartitionData(string dataSelectName, IKeyValuePair dataRow, SyncSessionBase session)
        {
            //if output true then inject in Client.
            var refCodAge = dataRow.Field<string>("CodAge").ToUpper();
            // Both sides are uppercased so the match ignores case. For example, a CodAge of "ab1"
            // becomes "AB1", and it matches a tag value such as "('AB1','CD2')".
            var tagValue = this.DataHolder.DataSelects[dataSelectName].RetrieveCustomTagsSqlValue("<TBAGENTIREL_CODFIGLIO_LIST>", session).ToUpper();
            // Wrapping the code in quotes stops partial matches, so "AB" does not match inside
            // "'AB1'". The base rule must also hold for the row to be sent.
            return base.InPartitionData(dataSelectName, dataRow, session) && tagValue.Contains("'" + refCodAge + "'");
        }
    }

}
