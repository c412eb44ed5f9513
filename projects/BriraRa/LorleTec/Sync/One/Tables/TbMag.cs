/*
 * Describes the TbMag sync table, keyed by company and code, and publishes only the rows whose
 * VisMob flag is set. InitDataHolder expresses this as a SQL where clause, and InPartitionData
 * checks the same flag on a single row. SqlSchema and GetPublishedColumns describe the same
 * seventeen columns.
 */
using System;
using LorleTec.Core;
using LorleTec.Internal.Core.Data;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Sync.Common;

namespace LorleTec.Sync.One.Tables
{
    public class TbMag: TableFileOne
    {
        public TbMag(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "TbMag")
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
            DataColumns dataSelectColumns = GetPublishedColumns("TbMag");

            // coalesce(VisMob, 0) = 1 treats a null VisMob as 0, so rows with no value are left
            // out along with rows set to 0. FilterColumns names VisMob as the one column this
            // filter reads.
            dataHolder.AddDataSelect(
                    new DataSelectOne(
                        Name, "coalesce(VisMob, 0) = 1"
                       ) { PublishedColumns = dataSelectColumns, FilterColumns = dataSelectColumns.GetColumns("VisMob") }
                );
        }

        /// <summary>
        /// Keeps the row only if the base test passes and VisMob is true, mirroring the SQL
        /// condition. A change to either check should be matched in the other.
        /// </summary>
        protected override bool InPartitionData(string dataSelectName, IKeyValuePair row, SyncSessionBase session)
        {
            return base.InPartitionData(dataSelectName, row, session) &&
                row.Field<bool>("VisMob");
        }

        protected override string SqlSchema
        {
            get
            {
                return @"
CREATE TABLE [TbMag](
	[Az] smallint NOT NULL,
	[Cod] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[Targa] varchar(10) NULL COLLATE NOCASE,
    [TVUltChius] datetime NULL,
	[PropSerie] varchar(2) NULL COLLATE NOCASE,
	[Tipo] tinyint NULL,
    [CicloXE] int NULL,
    [Disp] bit NULL,
    [VisMob] bit NULL,
CONSTRAINT PK_TbMag PRIMARY KEY(
	[Az],
	[Cod]
)
)
";
            }
        }

        /// <summary>
        /// Only Az, Cod and Guid are added with false as the third argument, the same three columns
        /// the schema declares NOT NULL.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            DataColumns result = new DataColumns(dataSelect);

            result.AddColumn("Az", StorageType.Whole, false);
            result.AddColumn("Cod", StorageType.Long, false);
            result.AddColumn("Guid", StorageType.UniqueIdentifier, false);
            result.AddColumn("StaRec", StorageType.Byte, true);
            result.AddColumn("VerRec", StorageType.BigInt, true);
            result.AddColumn("DataIns", StorageType.DateTime, true);
            result.AddColumn("DataMod", StorageType.DateTime, true);
            result.AddColumn("UidIns", StorageType.Text, true);
            result.AddColumn("UidMod", StorageType.Text, true);
            result.AddColumn("Des", StorageType.Text, true);
            result.AddColumn("Targa", StorageType.Text, true);
            result.AddColumn("PropSerie", StorageType.Text, true);
            result.AddColumn("TVUltChius", StorageType.DateTime, true);
            result.AddColumn("Tipo", StorageType.Byte, true);
            result.AddColumn("CicloXE", StorageType.Long, true);
            result.AddColumn("Disp", StorageType.Boolean, true);
            result.AddColumn("VisMob", StorageType.Boolean, true);

            return result;
        }

        /// <summary>
        /// Overrides the base property with null, so this table supplies no SysTrack trigger
        /// statements of its own.
        /// </summary>
        protected override string[] SqlTriggersSysTrack
        {
            get
            {
                return null;
            }
        }
    }
}
