/*
 * Declares the sync table for ArticoliCliFor, which links an Anag record to an article code. Its
 * selects join both Articoli and Anag and combine their initial where conditions, so a row is
 * loaded at first only when its article and its Anag record both pass their own tables'
 * conditions. Unlike AnagGCons, it sets no filter columns and leaves InPartitionData to the base.
 */
using System;

using LorleTec.Internal.Core.Extensions;
using LorleTec.Sync.Common;

namespace LorleTec.Sync.One.Tables
{
    /// <summary>
    /// ArticoliCliFor salvato perché abbiamo bisogno del codice articolo CF
    /// </summary>
    public class ArticoliCliFor : TableFileOne
    {
        public ArticoliCliFor(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "ArticoliCliFor", "Articoli", "Anag")
        {

        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
            // Each condition is wrapped in parentheses before the 'and', so operators inside
            // either one cannot change how the two combine.
            string whereClauseInit = "( " + Anag.GetSqlWhereInit(session) + ") and " +
                "(" + Articoli.GetSqlWhereInit(session) + ")";
            // Incremental select: change rows within the sync id window, left joined to the table,
            // to Articoli on company and article code, and to Anag on company, type and code. A
            // change row is still returned when a join finds no match.
            string fromClause = "from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid left join Articoli on Articoli.Az = <TABLENAME>.Az and Articoli.Cod = <TABLENAME>.CodArt left join Anag on Anag.Az = <TABLENAME>.Az and Anag.Tipo = <TABLENAME>.AnaTipo and Anag.Cod = <TABLENAME>.AnaCod where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id";
            // The initial select inner joins both tables, so a row missing its article or its Anag
            // record is not loaded.
            string fromClauseInit = "from <TABLENAME> inner join Articoli on Articoli.Az = <TABLENAME>.Az and Articoli.Cod = <TABLENAME>.CodArt inner join Anag on Anag.Az = <TABLENAME>.Az and Anag.Tipo = <TABLENAME>.AnaTipo and Anag.Cod = <TABLENAME>.AnaCod where <TABLENAME>.Az = <FILTER_PUBID>";
            // Only PublishedColumns is set; no FilterColumns are given.
            dataHolder.AddDataSelect(new DataSelectOne(name, fromClause, fromClauseInit, whereClauseInit) { PublishedColumns = GetPublishedColumns("ArticoliCliFor")  });
        }



        protected override string SqlSchema
        {
            get
            {
                // The primary key is company, Anag type, Anag code and article code. CodArtCF is
                // the only column besides the key, Guid and the record state, version, timestamp
                // and user columns.
                return @"
CREATE TABLE [ArticoliCliFor](
	[Az] smallint NOT NULL,
	[AnaTipo] varchar(1) NOT NULL COLLATE NOCASE,
	[AnaCod] int NOT NULL,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[CodArtCF] varchar(20) NULL COLLATE NOCASE,
CONSTRAINT PK_ArticoliCliFor PRIMARY KEY(
	[Az],
	[AnaTipo],
	[AnaCod],
	[CodArt]
)
)
";
            }

        }

        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            // Twelve columns, matching SqlSchema in name, order and nullability.
            return new DataColumns(dataSelect)
                .AddColumn("Az", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.INTEGER, false)
                .AddColumn("AnaTipo", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.TEXT, false)
                .AddColumn("AnaCod", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.INT, false)
                .AddColumn("CodArt", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.TEXT, false)
                .AddColumn("Guid", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.BLOB, false)
                .AddColumn("StaRec", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.TINYINT, true)
                .AddColumn("VerRec", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.BIGINT, true)
                .AddColumn("DataIns", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.DATETIME, true)
                .AddColumn("DataMod", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.DATETIME, true)
                .AddColumn("UidIns", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.TEXT, true)
                .AddColumn("UidMod", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.TEXT, true)
                .AddColumn("CodArtCF", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.TEXT, true)
            ;
        }

        protected override string[] SqlTriggersSysTrack
        {
            get
            {
                return null;
            }
        }
    }
}
