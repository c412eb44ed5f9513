/*
 * Describes the ArticoliUm table for sync, whose rows are keyed by Az, CodArt and CodUm. Its data
 * select follows the same pattern as ArticoliKit, tying each row to its article through Az and
 * CodArt. The published columns mirror the create statement.
 */
using System;
using System.Linq;
using LorleTec.Sync.Common;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Data;

namespace LorleTec.Sync.One.Tables
{
    public class ArticoliUm : TableFileOne
    {
        public ArticoliUm(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "ArticoliUm", new string[] { "Articoli" })
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
            // Change-log query: SysSyncData entries for this table with Id above
            // <FILTER_PRECSYNCDATAID> and at most <FILTER_MAXSYNCDATAID>, ordered by id. The left
            // joins keep an entry whose row or article no longer matches, with nulls in those
            // columns.
            string sqlWhereInit = "from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid left join Articoli on Articoli.Az = <TABLENAME>.Az and Articoli.Cod = <TABLENAME>.CodArt where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id";
            // The full selection is limited to Az equal to <FILTER_PUBID>. The inner join drops
            // units whose CodArt has no matching row in Articoli.
            string sqlWhereAll = string.Format("from <TABLENAME> inner join Articoli on Articoli.Az = <TABLENAME>.Az and Articoli.Cod = <TABLENAME>.CodArt where <TABLENAME>.Az = <FILTER_PUBID>");
            this.dataHolder.AddDataSelect(new DataSelectOne(this.name, sqlWhereInit, sqlWhereAll, Articoli.GetSqlWhereInit(session)) { PublishedColumns = this.GetPublishedColumns("ArticoliUm") });
        }

        protected override string SqlSchema
        {
            get
            {
                // Az, CodArt and CodUm form the key, and Guid is unique as well. Any change here
                // needs the same change in GetPublishedColumns.
                return
@"
CREATE TABLE [ArticoliUm](
	[Az] smallint NOT NULL,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[CodUm] varchar(3) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Conv] varchar(80) NULL COLLATE NOCASE,
	[Tipo] tinyint NULL,
	[Ven] bit NULL,
CONSTRAINT PK_ArticoliUm PRIMARY KEY(
	[Az],
	[CodArt],
	[CodUm]
)
)
";
            }
        }

        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            // Ven, a bit column, is published as Flag, and Tipo, a tinyint, as Byte. Only the
            // three key columns and Guid are non-nullable, as in the schema.
            return new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.Word, false)
                .AddColumn("CodArt", StorageType.AnsiString, false)
                .AddColumn("CodUm", StorageType.AnsiString, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, nullable: true)
                .AddColumn("VerRec", StorageType.LongInt, nullable: true)
                .AddColumn("DataIns", StorageType.DateTime, nullable: true)
                .AddColumn("DataMod", StorageType.DateTime, nullable: true)
                .AddColumn("UidIns", StorageType.AnsiString, nullable: true)
                .AddColumn("UidMod", StorageType.AnsiString, nullable: true)
                .AddColumn("Conv", StorageType.AnsiString, nullable: true)
                .AddColumn("Tipo", StorageType.Byte, nullable: true)
                .AddColumn("Ven", StorageType.Flag, nullable: true);
        }

        protected override string[] SqlTriggersSysTrack
        {
            get { return null; }
        }                              
    }
}
