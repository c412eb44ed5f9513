/*
 * Declares the sync table for TbListini using the default DataSelectOne clauses plus a VisMob
 * condition. The initial load takes only rows with VisMob set. InPartitionData applies the same
 * test to each row, but always lets through rows whose Cod is empty, missing or '0'.
 */
using System;

using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Sync.Common;


namespace LorleTec.Sync.One.Tables
{
    /// <summary>
    /// Listini, salvati in XML se modificati su mobile
    /// </summary>
    public class TbListini : TableFileOne
    {
        public TbListini(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "TbListini")
        {
        }

        protected override string SqlSchema
        {
            get
            {
                // The primary key is company and code; VisMob is the nullable flag that both
                // filters read.
                return @"
CREATE TABLE [TbListini](
	[Az] smallint NOT NULL,
	[Cod] varchar(3) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[Tipo] varchar(1) NULL COLLATE NOCASE,
	[Ivato] bit NULL,
	[Def] bit NULL,
    [VisMob] bit NULL,
CONSTRAINT PK_TbListini PRIMARY KEY(
	[Az],
	[Cod]
)
)
";
            }

        }

        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            // Fourteen columns matching SqlSchema; the bit columns are published as BOOLEAN.
            return new DataColumns(dataSelect)
                .AddColumn("Az", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.INTEGER, false)
                .AddColumn("Cod", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.TEXT, false)
                .AddColumn("Guid", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.BLOB, false)
                .AddColumn("StaRec", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.TINYINT, true)
                .AddColumn("VerRec", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.BIGINT, true)
                .AddColumn("DataIns", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.DATETIME, true)
                .AddColumn("DataMod", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.DATETIME, true)
                .AddColumn("UidIns", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.TEXT, true)
                .AddColumn("UidMod", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.TEXT, true)
                .AddColumn("Des", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.TEXT, true)
                .AddColumn("Tipo", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.TEXT, true)
                .AddColumn("Ivato", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.BOOLEAN, true)
                .AddColumn("Def", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.BOOLEAN, true)
                .AddColumn("VisMob", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.BOOLEAN, true)
            ;

        }

        protected override string[] SqlTriggersSysTrack
        {
            get
            {
                return null;
            }
        }


        protected override  void InitDataHolder(SyncSessionBase session)
        {
            var publishedColumns = GetPublishedColumns("TbListini");
            // A null VisMob counts as 0, so only rows set to 1 are loaded at first. Cod and VisMob
            // are the filter columns that InPartitionData reads.
            dataHolder.AddDataSelect(new DataSelectOne(name, "coalesce(VisMob, 0) = 1") { PublishedColumns = publishedColumns, FilterColumns = publishedColumns.GetColumns("Cod", "VisMob") });
        }

        protected override bool InPartitionData(string dataSelectName, IKeyValuePair row, SyncSessionBase session)
        {
            // Cod stays empty when the row has no Cod column or holds null there.
            string codListino = "";
            if (row.HasColumn("Cod")) codListino = row.Field<string>("Cod") ?? "";
            // Example: Cod 'A1' with VisMob false is rejected, while Cod '0' passes whatever
            // VisMob holds. Because || short-circuits, VisMob is read only for other codes.
            return (base.InPartitionData(dataSelectName, row, session) &&
                (codListino == "" || codListino == "0" || row.Field<bool>("VisMob")));
        }
    }
}
