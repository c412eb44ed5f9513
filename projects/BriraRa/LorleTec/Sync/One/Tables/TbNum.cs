/*
 * Publishes the TbNum table without a filter condition. Its single data select is built from the
 * table name alone and sets no FilterColumns, and the class overrides neither InPartitionData nor
 * SqlTriggersSysTrack. The table is keyed by five columns, Az, Tipo, Cod1, Cod2 and Cod3, with
 * Guid unique on its own. SqlSchema and GetPublishedColumns describe the same fourteen columns.
 */
using System;
using LorleTec.Sync.Common;
using LorleTec.Sync.Common.Enums;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Internal.Core.Data.Virtual;

namespace LorleTec.Sync.One.Tables
{
    public class TbNum : TableFileOne 
    {
        public TbNum(SyncSessionBase session, TableFilesGroup parentGroup) :
            base(session, parentGroup, "TbNum")
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
            // No filter condition and no FilterColumns are given here. Row selection is left to
            // the base class and to DataSelectOne's defaults.
            this.dataHolder.AddDataSelect(
                new DataSelectOne(this.name)
                {
                    PublishedColumns = GetPublishedColumns("TbNum")
                });
        }

        #region SQL Statements

        override protected string SqlSchema
        {
            get
            {
                // Cod3 is the only integer column in the key, and the other four key columns are
                // text. Nr and Data may be null.
                return @"
CREATE TABLE [TbNum](
	[Az] smallint NOT NULL,
	[Tipo] varchar(2) NOT NULL COLLATE NOCASE,
	[Cod1] varchar(20) NOT NULL COLLATE NOCASE,
	[Cod2] varchar(2) NOT NULL COLLATE NOCASE,
	[Cod3] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Nr] int NULL,
	[Data] datetime NULL,
CONSTRAINT PK_TbNumMisc PRIMARY KEY(
	[Az],
	[Tipo],
	[Cod1],
	[Cod2],
	[Cod3]
)
)
";
            }
        }
        
        /// <summary>
        /// Cod3 is published as Int32 to match its int column, and the five key columns plus Guid
        /// are marked non-nullable.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            DataColumns ret = new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.Int16, false)
                .AddColumn("Tipo", StorageType.String, false)
                .AddColumn("Cod1", StorageType.String, false)
                .AddColumn("Cod2", StorageType.String, false)
                .AddColumn("Cod3", StorageType.Int32, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, true)
                .AddColumn("VerRec", StorageType.Int64, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
                .AddColumn("Nr", StorageType.Int32, true)
                .AddColumn("Data", StorageType.DateTime, true);

            return ret;
        }
        #endregion
    }
}
