/*
 * Publishes the ArticoliLotti table, whose rows are keyed by Az, CodArt and Cod, and names
 * Articoli in its constructor. InitDataHolder builds one data select from three SQL fragments: a
 * change query driven by SysSyncData, a full read of the table, and a filter that requires StaRec
 * and SyncDis to be zero and the joined article to pass the Articoli where clause. InPartitionData
 * repeats the StaRec and SyncDis test on a single row. GetPublishedColumns lists the same fifteen
 * columns that SqlSchema creates, with matching nullability.
 */
using System;
using LorleTec.Sync.Common;
using LorleTec.Sync.Common.Enums;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Internal.Core.Data.Virtual;

namespace LorleTec.Sync.One.Tables
{
    public class ArticoliLotti : TableFileOne 
    {
        public ArticoliLotti(SyncSessionBase session, TableFilesGroup parentGroup) :
            base(session, parentGroup, "ArticoliLotti", new string[] { "Articoli" })
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
            // coalesce makes a null StaRec or SyncDis count as 0, so those rows pass. The Articoli
            // clause sits in parentheses so that an "or" inside it cannot escape the surrounding
            // "and".
            string filterCondition = "coalesce(ArticoliLotti.Starec, 0) = 0 and coalesce(<TABLENAME>.SyncDis, 0) = 0 and (" + Articoli.GetSqlWhereInit(session) + ")";
            // Reads the tracking rows for this publication and table whose Id falls in the
            // half-open range after the previous sync id, up to and including the max id. For
            // example, previous 100 and max 150 selects ids 101 through 150. The left joins keep a
            // tracking row even when its lot or article row is missing, with those columns left
            // null. The rows are returned in tracking-id order.
            string sysTrackSql = "from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid left join Articoli on Articoli.Az = <TABLENAME>.Az and Articoli.Cod = <TABLENAME>.CodArt where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id";
            // The inner join leaves out any lot whose CodArt has no Articoli row for the same Az.
            string sqlOut = "from <TABLENAME> inner join Articoli on Articoli.Az = <TABLENAME>.Az and Articoli.Cod = <TABLENAME>.CodArt where <TABLENAME>.Az = <FILTER_PUBID>";
            DataColumns publishedColumns = GetPublishedColumns("ArticoliLotti");

            // FilterColumns names the two columns the filter condition reads, StaRec and SyncDis.
            this.dataHolder.AddDataSelect(
                new DataSelectOne(this.name, sysTrackSql, sqlOut, filterCondition)
                {
                    PublishedColumns = publishedColumns,
                    FilterColumns = publishedColumns.GetColumns("StaRec", "SyncDis"),
                });
        }
        /// <summary>
        /// The base check runs first. Because &amp;&amp; short-circuits, the two fields are read
        /// only when the base check passes.
        /// </summary>
        protected override bool InPartitionData(string dataSelectName, IKeyValuePair dataRow, SyncSessionBase session)
        {
            // Row-level version of the SQL filter. Field<T> reads a null StaRec or SyncDis as 0 or
            // false, the way coalesce treats it in SQL.
            return base.InPartitionData(dataSelectName, dataRow, session) && (dataRow.Field<byte>("StaRec") == 0 && !dataRow.Field<bool>("SyncDis"));
        }


        #region SQL Statements

        override protected string SqlSchema
        {
            get
            {
                // The primary key is Az, CodArt and Cod, and Guid is unique on its own. COLLATE
                // NOCASE makes text comparisons on these columns ignore case.
                return @"
CREATE TABLE [ArticoliLotti](
	[Az] smallint NOT NULL,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[Cod] varchar(20) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[DataPrep] datetime NULL,
	[DataScad] datetime NULL,
	[CodAlt] varchar(20) NULL COLLATE NOCASE,
    [SyncDis] bit NULL,
CONSTRAINT PK_ArticoliLotti PRIMARY KEY(
	[Az],
	[CodArt],
	[Cod]
)
)
";
            }
        }
        
        /// <summary>
        /// The nullable flag follows the schema. Only the three key columns and Guid are NOT NULL,
        /// and they are passed as false.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            DataColumns ret = new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.Int16, false)
                .AddColumn("CodArt", StorageType.String, false)
                .AddColumn("Cod", StorageType.String, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, true)
                .AddColumn("VerRec", StorageType.Int64, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
                .AddColumn("Des", StorageType.String, true)
                .AddColumn("DataPrep", StorageType.DateTime, true)
                .AddColumn("DataScad", StorageType.DateTime, true)
                .AddColumn("SyncDis", StorageType.Boolean, true)
                .AddColumn("CodAlt", StorageType.String, true);

            return ret;
        }


        override protected string[] SqlTriggersSysTrack
        {
            get
            {
                return null;
            }
        }
        #endregion
    }
}
