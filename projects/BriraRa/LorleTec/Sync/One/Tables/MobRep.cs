/*
 * Describes the MobRep table for sync. SqlSchema creates it with company and code as the key and a
 * text Layout column, and InitDataHolder registers a single data select that carries the columns
 * from GetPublishedColumns. No filter text or filter columns are given to the select, and
 * InPartitionData is not overridden, so this class adds no per-device row test.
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
    /// Mobile report layouts of the company.
    /// </summary>
    public class MobRep : TableFileOne
    {
        public MobRep(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, @"MobRep")
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
            // The select is named after the table, and that same name is passed to
            // GetPublishedColumns for the column set.
            dataHolder.AddDataSelect(new DataSelectOne(name) { PublishedColumns = GetPublishedColumns(name) });
        }

        protected override string SqlSchema
        {
            get
            {
                return @"
CREATE TABLE [MobRep](
	[Az] smallint NOT NULL,
	[Cod] varchar(20) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[Tipo] tinyint NULL,
	[Layout] text NULL COLLATE NOCASE,
CONSTRAINT PK_MobRep PRIMARY KEY(
	[Az],
	[Cod]
)
)
";
            }
        }

        /// <summary>
        /// The last argument is false for Az, Cod and Guid, the NOT NULL columns of SqlSchema, and
        /// true for the rest. Tipo is a Byte to match its tinyint column.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            return new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.Int16, false)
                .AddColumn("Cod", StorageType.String, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, true)
                .AddColumn("VerRec", StorageType.Int64, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
                .AddColumn("Des", StorageType.String, true)
                .AddColumn("Tipo", StorageType.Byte, true)
                .AddColumn("Layout", StorageType.String, true)
                ;
        }

        protected override string[] SqlTriggersSysTrack
        {
            get { return null; }
        }
    }
}
