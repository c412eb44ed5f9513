/*
 * Describes the Listini table for sync and decides which rows belong on the device. A row is kept
 * when it is for a customer or has no party type, falls within a window that starts today, and its
 * TbListini entry is missing, blank, '0' or has VisMob = 1. The SQL where clause applies this when
 * selecting, and InPartitionData re-tests part of it row by row. Both take today's date anew on
 * each call.
 */
namespace LorleTec.Sync.One.Tables {
    using global::LorleTec.Core;
    using global::LorleTec.Internal.Core.Data;
    using global::LorleTec.Internal.Core.Data.DatabaseSchema;
    using global::LorleTec.Internal.Core.Data.Virtual;
    using global::LorleTec.Internal.Core.Extensions;
    using global::LorleTec.Sync.Common;
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Data;
    using global::System.Globalization;

    public class Listini : TableFileOne {
        /// <summary>
        /// Eleven columns form the key, so the same article and party can hold several prices that
        /// differ by unit, classes, validity dates or the quantity threshold AQta.
        /// </summary>
        protected override string SqlSchema { get {
            const string sql = @"
CREATE TABLE [Listini](
	[Az] smallint NOT NULL,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[AnaTipo] varchar(1) NOT NULL COLLATE NOCASE,
	[AnaCod] int NOT NULL,
	[Cod] varchar(3) NOT NULL COLLATE NOCASE,
	[CodUm] varchar(3) NOT NULL COLLATE NOCASE,
	[CodClsAna] varchar(5) NOT NULL COLLATE NOCASE,
	[CodClsArt] varchar(5) NOT NULL COLLATE NOCASE,
	[DaData] datetime NOT NULL,
	[AData] datetime NOT NULL,
	[AQta] decimal(18, 6) NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Prz] decimal(18, 6) NULL,
	[CodPromo] varchar(5) NULL COLLATE NOCASE,
	[Netto] bit NULL,
CONSTRAINT PK_Listini PRIMARY KEY(
    [Az],
	[CodArt],
	[AnaTipo],
	[AnaCod],
	[Cod],
	[CodUm],
	[CodClsAna],
	[CodClsArt],
	[DaData],
	[AData],
	[AQta]
)
)
";
            return sql;
        }}
        /// <summary>
        /// AQta and Prz are decimal in the schema but published as Float. The nullable flags follow
        /// the schema's NOT NULL columns.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect) {
            return new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.SmallInt, false)
                .AddColumn("CodArt", StorageType.String, false)
                .AddColumn("AnaTipo", StorageType.String, false)
                .AddColumn("AnaCod", StorageType.Int, false)
                .AddColumn("Cod", StorageType.String, false)
                .AddColumn("CodUm", StorageType.String, false)
                .AddColumn("CodClsAna", StorageType.String, false)
                .AddColumn("CodClsArt", StorageType.String, false)
                .AddColumn("DaData", StorageType.DateTime, false)
                .AddColumn("AData", StorageType.DateTime, false)
                .AddColumn("AQta", StorageType.Float, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.TinyInt, true)
                .AddColumn("VerRec", StorageType.BigInt, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
                .AddColumn("Prz", StorageType.Float, true)
                .AddColumn("CodPromo", StorageType.String, true)
                .AddColumn("Netto", StorageType.Bool, true);
        }
        protected override string[] SqlTriggersSysTrack { get { return null;}}
        /// <summary>
        /// TbListini is named as the table the queries join for the visibility test.
        /// </summary>
        public Listini(SyncSessionBase session, TableFilesGroup parentGroup) : base(session, parentGroup, "Listini", new string[]{"TbListini"}) {
        }
        protected override void InitDataHolder(SyncSessionBase session) {
            DateTime dtmLimit = DateTime.Now.Date;
            // The first date test keeps rows that overlap today through today plus 30 days, and
            // the second keeps any row starting today or later. For example, a row running from 10
            // days ago to yesterday fails both, while one starting 45 days ahead passes the
            // second. TbListini.Cod IS NULL covers rows with no TbListini match, since TbListini
            // is left joined.
            string whereMobile = string.Format("(<TABLENAME>.AnaTipo = 'C' OR <TABLENAME>.AnaTipo = '') AND ((<TABLENAME>.AData >= {0} AND <TABLENAME>.DaData <= {1}) OR (<TABLENAME>.DaData >= {0})) AND (TbListini.Cod IS NULL OR TbListini.Cod = '' OR TbListini.Cod = '0' OR coalesce(TbListini.VisMob, 0) = 1)", dtmLimit.ToSql(), dtmLimit.AddDays(30).ToSql());
            // sysSyncData insert/update/delete
            string sSqlSelectSys = "from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid left join TbListini on <TABLENAME>.Az = TbListini.Az and TbListini.Cod = <TABLENAME>.Cod where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id";
            // rows
            string sSqlSelectRow = "from <TABLENAME> left join TbListini on <TABLENAME>.Az = TbListini.Az and TbListini.Cod = <TABLENAME>.Cod where <TABLENAME>.Az = <FILTER_PUBID>";
            DataColumns dataColumns = GetPublishedColumns("Listini");
            // FilterColumns names the three row columns the where clause reads. TbListini fields
            // are not among them.
            dataHolder.AddDataSelect(new DataSelectOne(name, sSqlSelectSys, sSqlSelectRow, whereMobile) { PublishedColumns = dataColumns, FilterColumns = dataColumns.GetColumns(new string[]{"DaData", "AData", "AnaTipo"}) });
        }
        protected override bool InPartitionData(string dataSelectName, IKeyValuePair dataRow, SyncSessionBase session) {
            DateTime dtmLimit = DateTime.Now.Date;
            // Only AnaTipo and the dates are tested here. AnaTipo must equal C ignoring case, or
            // be empty, and AData or DaData must fall on or after today. There is no 30-day bound,
            // so a row starting 45 days ahead passes, and so does one ending today.
            return base.InPartitionData(dataSelectName, dataRow, session) && (string.Compare(dataRow.Field<string>("AnaTipo"), "C", true) == 0 || dataRow.Field<string>("AnaTipo") == "") && (dataRow.Field<DateTime>("AData") >= dtmLimit || dataRow.Field<DateTime>("DaData") >= dtmLimit);
        }
    }
}
