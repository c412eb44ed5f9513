/*
 * Defines how the event log table is synced and which rows a device receives. An SQL filter picks
 * rows whose Cod equals the partition id and whose SyncDis is unset or zero, and InPartitionData
 * repeats the same test in memory for rows already loaded. SqlSchema gives the table's CREATE
 * statement, and GetPublishedColumns lists the same columns with their storage types for the data
 * select.
 */
namespace LorleTec.Sync.One.Tables
{
    using System;
    using LorleTec.Internal.Core.Extensions;
    using LorleTec.Internal.Core.Data;
    using LorleTec.Internal.Core.Data.DatabaseSchema;
    using LorleTec.Internal.Core.Data.Virtual;
    using LorleTec.Sync.Common;

    /// <summary>
    /// Event log entries addressed to the agent of the device (Cod).
    /// </summary>
    public class EventLog : TableFileOne
    {
        public EventLog(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, @"EventLog")
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
            DataColumns publishedColumns = GetPublishedColumns(name);
            // The filter and FilterColumns name the same two columns. coalesce makes a NULL
            // SyncDis count as 0, so rows that were never flagged still go out.
            dataHolder.AddDataSelect(new DataSelectOne(name, "<TABLENAME>.Cod = <FILTER_PARTID> and coalesce(<TABLENAME>.SyncDis, 0) = 0")
            {
                PublishedColumns = publishedColumns,
                FilterColumns = publishedColumns.GetColumns("Cod", "SyncDis"),
            });
        }

        /// <summary>
        /// Must stay in step with the SQL filter in InitDataHolder. The base check runs first. Cod
        /// is then compared ignoring case, like the column's NOCASE collation, so a Cod of "ag01"
        /// passes for a partition id of "AG01". Last, a set SyncDis excludes the row.
        /// </summary>
        protected override bool InPartitionData(string dataSelectName, IKeyValuePair dataRow, SyncSessionBase session)
        {
            return base.InPartitionData(dataSelectName, dataRow, session)
                && string.Compare(dataRow.Field<string>("Cod"), session.DataPartId, true) == 0
                && !dataRow.Field<bool>("SyncDis");
        }

        protected override string SqlSchema
        {
            get
            {
                // The primary key is company, agent code and event number, and Guid is unique on
                // its own as well.
                return @"
CREATE TABLE [EventLog](
	[Az] smallint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[NrEvento] bigint NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[DataOra] datetime NULL,
	[Prov] varchar(3) NULL COLLATE NOCASE,
	[Classe] varchar(10) NULL COLLATE NOCASE,
	[Categoria] varchar(20) NULL COLLATE NOCASE,
	[Vers] tinyint NULL,
	[Messaggio] varchar(50) NULL COLLATE NOCASE,
	[Dettaglio] text NULL COLLATE NOCASE,
	[Dati] text NULL COLLATE NOCASE,
	[PartId] varchar(32) NULL COLLATE NOCASE,
	[SyncDis] bit NULL,
CONSTRAINT PK_EventLog PRIMARY KEY(
	[Az],
	[Cod],
	[NrEvento]
)
)
";
            }
        }

        /// <summary>
        /// Names and order follow the CREATE TABLE in SqlSchema. The last argument is false for Az,
        /// Cod, NrEvento and Guid, the NOT NULL columns, and true for every other column.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            return new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.Int16, false)
                .AddColumn("Cod", StorageType.String, false)
                .AddColumn("NrEvento", StorageType.Int64, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, true)
                .AddColumn("VerRec", StorageType.Int64, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
                .AddColumn("DataOra", StorageType.DateTime, true)
                .AddColumn("Prov", StorageType.String, true)
                .AddColumn("Classe", StorageType.String, true)
                .AddColumn("Categoria", StorageType.String, true)
                .AddColumn("Vers", StorageType.Byte, true)
                .AddColumn("Messaggio", StorageType.String, true)
                .AddColumn("Dettaglio", StorageType.String, true)
                .AddColumn("Dati", StorageType.String, true)
                .AddColumn("PartId", StorageType.String, true)
                .AddColumn("SyncDis", StorageType.Boolean, true)
                ;
        }

        /// <summary>
        /// Returns null instead of any trigger statements for this table.
        /// </summary>
        protected override string[] SqlTriggersSysTrack
        {
            get { return null; }
        }
    }
}
