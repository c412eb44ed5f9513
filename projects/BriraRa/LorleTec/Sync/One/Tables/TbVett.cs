/*
 * Declares the sync table for TbVett: its CREATE TABLE schema, its eleven published columns, and a
 * default DataSelectOne narrowed to rows with VisMob set. The initial load filters on VisMob in
 * SQL, and InPartitionData repeats the test for each row with no exceptions by code.
 */
using System;

using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Sync.Common;


namespace LorleTec.Sync.One.Tables
{
    /// <summary>
    /// Vettori, salvati in XML se modificati su mobile
    /// </summary>
    public class TbVett : TableFileOne
    {
        protected override string SqlSchema
        {
            get
            {
                // The primary key is company and code; VisMob is the nullable flag that both
                // filters read.
                return @"
CREATE TABLE [TbVett](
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
CONSTRAINT PK_TbVett PRIMARY KEY(
	[Az],
	[Cod]
)
)
";
            }

        }

        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            // The same eleven columns as SqlSchema, with the same order and nullability.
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


        public TbVett(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "TbVett")
        {         
        }

        protected override  void InitDataHolder(SyncSessionBase session)
        {
            var publishedColumns = GetPublishedColumns("TbVett");
            // A null VisMob counts as 0 for the initial load; VisMob is the only filter column.
            dataHolder.AddDataSelect(new DataSelectOne(name, "coalesce(VisMob, 0) = 1") { PublishedColumns = publishedColumns, FilterColumns = publishedColumns.GetColumns("VisMob") });
        }

        protected override bool InPartitionData(string dataSelectName, IKeyValuePair row, SyncSessionBase session)
        {
            // Rejects any row the base rejects, and any row whose VisMob is false.
            return (base.InPartitionData(dataSelectName, row, session) &&
                (row.Field<bool>("VisMob"))
            );
        }

    }
}
