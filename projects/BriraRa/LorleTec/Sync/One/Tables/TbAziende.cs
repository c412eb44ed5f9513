/*
 * Describes the TbAziende table for sync, which holds one row per Cod. Its data select compares
 * <FILTER_PUBID> with Cod, where the other tables here use Az, both in the change-log join and in
 * the full selection.
 */
using System;
using System.Linq;
using LorleTec.Sync.Common;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Data;

namespace LorleTec.Sync.One.Tables
{
    public class TbAziende : TableFileOne
    {
        public TbAziende(SyncSessionBase session, TableFilesGroup parentGroup)
            : base( session, parentGroup, "TbAziende")
        {            
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {            
            // Picks SysSyncData entries for this table with Id above <FILTER_PRECSYNCDATAID> and
            // at most <FILTER_MAXSYNCDATAID>, in id order. The left join keeps an entry even when
            // no row with that Cod and Guid exists.
            string sqlWhereInit = "from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Cod and SysSyncData.GuidRec = <TABLENAME>.Guid where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id";
            // Cod is the whole primary key, so this selects at most one row.
            string sqlWhereAll = "from <TABLENAME> where Cod = <FILTER_PUBID>";
            this.dataHolder.AddDataSelect(new DataSelectOne(this.name, sqlWhereInit, sqlWhereAll) { PublishedColumns = this.GetPublishedColumns("TbAziende") });
        }

        protected override string SqlSchema 
        {
            get
            {                
                return
@"CREATE TABLE [TbAziende](
	[Cod] smallint NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[PercMar] decimal(8, 4) NULL,
CONSTRAINT PK_TbAziende PRIMARY KEY(
	[Cod]
)
)
";
            }
        }

        protected override string[] SqlTriggersSysTrack
        {
            get { return null; }
        }

        protected DataColumns GetPublishedColumns(string dataSelect)
        {            
            // Cod, a smallint, is published as Word, and PercMar, a decimal(8, 4), as Currency.
            // Only Cod and Guid are non-nullable, as in the schema.
            return new DataColumns(dataSelect)
                .AddColumn("Cod", StorageType.Word, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, nullable: true)
                .AddColumn("VerRec", StorageType.LongInt, nullable: true)
                .AddColumn("DataIns", StorageType.DateTime, nullable: true)
                .AddColumn("DataMod", StorageType.DateTime, nullable: true)
                .AddColumn("UidIns", StorageType.AnsiString, nullable: true)
                .AddColumn("UidMod", StorageType.AnsiString, nullable: true)
                .AddColumn("Des", StorageType.AnsiString, nullable: true)
                .AddColumn("PercMar", StorageType.Currency, nullable: true);
        }
    }
}
