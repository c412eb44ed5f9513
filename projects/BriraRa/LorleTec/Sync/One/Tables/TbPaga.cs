/*
 * Publishes the TbPaga table, keyed by Az and Cod, as a single data select limited to rows with
 * VisMob 1. The same condition is checked in InPartitionData, on top of the base company and
 * StaRec test, when the inherited GetPartitionDataStatus classifies a change. The schema comes
 * from SqlSchema, and the table gets no tracking triggers.
 */
namespace LorleTec.Sync.One.Tables
{
    using System;
    using LorleTec.Internal.Core.Extensions;
    using LorleTec.Internal.Core.Data;
    using LorleTec.Internal.Core.Data.DatabaseSchema;
    using LorleTec.Internal.Core.Data.Virtual;
    using LorleTec.Sync.Common;

    public class TbPaga : TableFileOne
    {
        public TbPaga(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, @"TbPaga")
        { 
        }

        protected override void InitDataHolder(SyncSessionBase session)
		{
            DataColumns dc = GetPublishedColumns(@"TbPaga");
            // coalesce maps a null VisMob to 0, so rows never flagged for mobile are not selected.
            // As the sole select, it makes the inherited InUnitsPartitionData return true.
            dataHolder.AddDataSelect(new DataSelectOne(name, "coalesce(VisMob, 0) = 1") { PublishedColumns = dc, FilterColumns = dc.GetColumns("VisMob") });
		}

        protected override bool InPartitionData(string dataSelectName, IKeyValuePair row, SyncSessionBase session)
        {
            // Keeps this check in step with the where clause; a row leaving VisMob 1 is in before
            // and out after, which yields DeletedInPd.
            return base.InPartitionData(dataSelectName, row, session)
                && row.Field<bool>("VisMob");
        }

		protected override string SqlSchema
        {
            get
            {
                // Sco is decimal(8, 4), so it holds values up to four decimal places; it is
                // published below as Double.
                return @"
CREATE TABLE [TbPaga](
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
    [Tipo] tinyint NULL,
	[Sco] decimal(8, 4) NULL,
    [VisMob] bit NULL,
CONSTRAINT PK_TbPaga PRIMARY KEY(
	[Az],
	[Cod]
)
)
";
            }
        }

        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            // Az, Cod and Guid are the only non-nullable entries, matching NOT NULL in SqlSchema.
            // Tipo tinyint maps to Byte.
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
                .AddColumn("Sco", StorageType.Double, true)
                .AddColumn("VisMob", StorageType.Boolean, true)
                ;
        }

        /// <summary>
        /// Null keeps AddDataSchema from adding tracking triggers to TbPaga.
        /// </summary>
        protected override string[] SqlTriggersSysTrack
        {
            get { return null; }
        }
    }
}
