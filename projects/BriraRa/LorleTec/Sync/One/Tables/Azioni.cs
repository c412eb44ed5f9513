/*
 * Publishes the Azioni table, limited to the rows whose CodAge matches the session's data
 * partition id. InitDataHolder registers one data select built from that SQL condition, with
 * CodAge as its filter column, and InPartitionData applies the same comparison to a single row.
 * SqlSchema creates the table keyed by Az and Guid, and GetPublishedColumns lists its twelve
 * columns.
 */
using System;
using LorleTec.Sync.Common;
using LorleTec.Sync.Common.Enums;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Internal.Core.Data.Virtual;

namespace LorleTec.Sync.One.Tables
{
    public class Azioni : TableFileOne 
    {
        public Azioni(SyncSessionBase session, TableFilesGroup parentGroup) :
            base(session, parentGroup, "Azioni")
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
            // Keep this condition in step with InPartitionData, which tests the same column
            // against session.DataPartId.
            string filterCondition = "<TABLENAME>.CodAge = <FILTER_PARTID>";
            DataColumns publishedColumns = GetPublishedColumns("Azioni");

            this.dataHolder.AddDataSelect(
                new DataSelectOne(this.name, filterCondition)
                {
                    PublishedColumns = publishedColumns,
                    FilterColumns = publishedColumns.GetColumns("CodAge"),
                });
        }

        protected override bool InPartitionData(string dataSelectName, IKeyValuePair dataRow, SyncSessionBase session)
        {
            // The comparison ignores case, so "AG01" matches "ag01", in line with the NOCASE
            // collation on CodAge. A null CodAge compared with a non-null id gives a non-zero
            // result, so that row is excluded, as it is in SQL.
            return base.InPartitionData(dataSelectName, dataRow, session) && string.Compare(dataRow.Field<string>("CodAge"), session.DataPartId, true) == 0;
        }

        #region SQL Statements

        override protected string SqlSchema
        {
            get
            {
                // CodAge is nullable and holds at most five characters. The partition filter
                // depends on this column.
                return @"
CREATE TABLE [Azioni](
	[Az] smallint NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[CodAge] varchar(5) NULL COLLATE NOCASE,
	[Prio] tinyint NULL,
	[Com] varchar(10) NULL COLLATE NOCASE,
	[Param] text NULL COLLATE NOCASE,
CONSTRAINT PK_Azioni PRIMARY KEY(
	[Az],
	[Guid]
)
)
";
            }
        }
        
        /// <summary>
        /// The columns follow the schema's order, and only Az and Guid are marked non-nullable.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            DataColumns ret = new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.Int16, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, true)
                .AddColumn("VerRec", StorageType.Int64, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
                .AddColumn("CodAge", StorageType.String, true)
                .AddColumn("Prio", StorageType.Byte, true)
                .AddColumn("Com", StorageType.String, true)
                .AddColumn("Param", StorageType.Blob, true);

            return ret;
        }


        override protected string[] SqlTriggersSysTrack
        {
            get
            {
                return null;
            }
        }
        #endregion
    }
}
