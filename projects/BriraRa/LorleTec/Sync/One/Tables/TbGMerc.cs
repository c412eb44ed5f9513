/*
 * Publishes the TbGMerc table, keyed by Az and Cod, as a single data select that keeps only rows
 * whose VisMob is 1. The same test is repeated in InPartitionData, so a change to VisMob moves the
 * row into or out of the partition. The schema comes from SqlSchema through the inherited
 * InitDataSchemas, and no tracking triggers are added.
 */
namespace LorleTec.Sync.One.Tables
{
    using System;
    using LorleTec.Internal.Core.Extensions;
    using LorleTec.Internal.Core.Data;
    using LorleTec.Internal.Core.Data.DatabaseSchema;
    using LorleTec.Internal.Core.Data.Virtual;
    using LorleTec.Sync.Common;

    public class TbGMerc : TableFileOne
    {
        public TbGMerc(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, @"TbGMerc")
        { 
        }

        protected override void InitDataHolder(SyncSessionBase session)
		{
            DataColumns dc = GetPublishedColumns(@"TbGMerc");
            // The unqualified where clause uses coalesce to turn a null VisMob into 0, which
            // excludes the row. Being the only select, it makes the inherited InUnitsPartitionData
            // accept every row.
            dataHolder.AddDataSelect(new DataSelectOne(name, "coalesce(VisMob, 0) = 1") { PublishedColumns = dc, FilterColumns = dc.GetColumns("VisMob") });
		}

        protected override bool InPartitionData(string dataSelectName, IKeyValuePair row, SyncSessionBase session)
        {
            // Requires both the base company and StaRec test and a true VisMob; failing either one
            // counts the row as outside the partition.
            return base.InPartitionData(dataSelectName, row, session)
                && row.Field<bool>("VisMob");
        }

		protected override string SqlSchema
        {
            get
            {
                return @"
CREATE TABLE [TbGMerc](
	[Az] smallint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
    [VisMob] bit NULL,
CONSTRAINT PK_TbGMerc PRIMARY KEY(
	[Az],
	[Cod]
)
)
";
            }
        }

        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            // The third argument is false only for Az, Cod and Guid, matching their NOT NULL in
            // SqlSchema.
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
                .AddColumn("VisMob", StorageType.Boolean, true)
                ;
        }

        /// <summary>
        /// Null means AddDataSchema adds no TrSysTrack triggers for TbGMerc.
        /// </summary>
        protected override string[] SqlTriggersSysTrack
        {
            get { return null; }
        }
    }
}
