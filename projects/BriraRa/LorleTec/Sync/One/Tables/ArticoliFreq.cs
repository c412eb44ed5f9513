/*
 * Describes the ArticoliFreq sync table. Its rows are keyed by company, customer type and code,
 * destination and article code. It also passes the names Articoli and Anag to the base class
 * alongside its own. InitDataHolder registers one data select built from a change-tracking query,
 * a full-selection query and a partition condition. SqlSchema and GetPublishedColumns describe the
 * same thirteen columns, one for the local table and one for the published set.
 */
using System;
using System.Linq;
using LorleTec.Core;
using LorleTec.Internal.Core.Data;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Sync.Common;

namespace LorleTec.Sync.One.Tables
{
    public class ArticoliFreq : TableFileOne
    {
        public ArticoliFreq(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "ArticoliFreq", "Articoli", "Anag")
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
            // A row is in the partition only when both the Articoli and the Anag initial where
            // clauses hold. Each clause is wrapped in parentheses so an 'or' inside one cannot
            // bind across the 'and'.
            string inPartition = 
                "( " + Articoli.GetSqlWhereInit(session) + 
                ") and (" + Anag.GetSqlWhereInit(session) + ")";

            // Change-tracking source: the SysSyncData rows for this table and publisher whose Id
            // lies in the range (previous, max], read in Id order. The left joins keep a tracking
            // row even when the ArticoliFreq row, its article or its Anag row no longer exists, as
            // after a delete.
            string trackChangeQuery =
"from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid " +
"left join Articoli on Articoli.Az = <TABLENAME>.Az and Articoli.Cod = <TABLENAME>.CodArt " +
"left join Anag on Anag.Az = <TABLENAME>.Az and Anag.Tipo = <TABLENAME>.AnaTipo and Anag.Cod = <TABLENAME>.AnaCod " +
"where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id";

            // Full selection for one company. The inner joins drop any row whose article or Anag
            // record is missing, so only rows that have both parents are published.
            string dataSelectQuery =
"from <TABLENAME> inner join Articoli on Articoli.Az = <TABLENAME>.Az and Articoli.Cod = <TABLENAME>.CodArt " +
"inner join Anag on Anag.Az = <TABLENAME>.Az and Anag.Tipo = <TABLENAME>.AnaTipo and Anag.Cod = <TABLENAME>.AnaCod " +
"where <TABLENAME>.Az = <FILTER_PUBID>";

            dataHolder.AddDataSelect(
                new DataSelectOne(Name, trackChangeQuery, dataSelectQuery, inPartition) 
                { PublishedColumns = GetPublishedColumns("ArticoliFreq") });
        }

        protected override string SqlSchema
        {
            get
            {
                return @"
CREATE TABLE [ArticoliFreq](
	[Az] smallint NOT NULL,
	[AnaTipo] varchar(1) NOT NULL COLLATE NOCASE,
	[AnaCod] int NOT NULL,
	[CodDest] varchar(10) NOT NULL COLLATE NOCASE,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Qta] decimal(18, 6) NULL,
CONSTRAINT PK_ArticoliFreq PRIMARY KEY(
    [Az],
	[AnaTipo],
	[AnaCod],
	[CodDest],
	[CodArt]
)
)
";
            }
        }


        /// <summary>
        /// The third argument is false for exactly the six columns the schema declares NOT NULL and
        /// true for all the others.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            DataColumns result = new DataColumns(dataSelect);

            result.AddColumn("Az", StorageType.Whole, false);
            result.AddColumn("AnaTipo", StorageType.Text, false);
            result.AddColumn("AnaCod", StorageType.Long, false);
            result.AddColumn("CodDest", StorageType.Text, false);
            result.AddColumn("CodArt", StorageType.Text, false);
            result.AddColumn("Guid", StorageType.UniqueIdentifier, false);
            result.AddColumn("StaRec", StorageType.Byte, true);
            result.AddColumn("VerRec", StorageType.BigInt, true);
            result.AddColumn("DataIns", StorageType.DateTime, true);
            result.AddColumn("DataMod", StorageType.DateTime, true);
            result.AddColumn("UidIns", StorageType.Text, true);
            result.AddColumn("UidMod", StorageType.Text, true);
            result.AddColumn("Qta", StorageType.Currency, true);
        
            return result;
        }


    }
}
