/*
 * Describes the AnagAbb table for sync: its local schema, the columns it publishes, and the two
 * queries that pick rows to send. Both queries join each row to a single Anag customer row. Anag's
 * own initial filter is also handed to DataSelectOne as the where clause, so that filter applies
 * to the joined Anag row.
 */
namespace LorleTec.Sync.One.Tables {
    using global::LorleTec.Internal.Core.Data;
    using global::LorleTec.Internal.Core.Data.DatabaseSchema;
    using global::LorleTec.Sync.Common;
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Data;
    using global::System.Globalization;

    public class AnagAbb : TableFileOne {
        /// <summary>
        /// The key is the pair AnaCod1, AnaCod2 within an Az. Guid is unique on its own, and the
        /// sys query matches SysSyncData entries to rows by Az and Guid.
        /// </summary>
        protected override string SqlSchema { get {
            const string sql = @"
CREATE TABLE [AnagAbb](
	[Az] smallint NOT NULL,
	[AnaCod1] int NOT NULL,
	[AnaCod2] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,  
    [CodExtTras] varchar(10) NULL COLLATE NOCASE,
	[TipoVend1] tinyint NULL,
	[TipoVend2] tinyint NULL,
	[CodList] varchar(3) NULL COLLATE NOCASE,
CONSTRAINT PK_AnagAbb PRIMARY KEY(
	[Az],
	[AnaCod1],
	[AnaCod2]
)
)
";
            return sql;
        }}
        /// <summary>
        /// Lists the same fourteen columns as the schema, in the same order, with the nullable flag
        /// set exactly for the columns declared NULL there.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect) {
            return new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.SmallInt, false)
                .AddColumn("AnaCod1", StorageType.Int, false)
                .AddColumn("AnaCod2", StorageType.Int, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.TinyInt, true)
                .AddColumn("VerRec", StorageType.BigInt, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
                .AddColumn("CodExtTras", StorageType.String, true)
                .AddColumn("TipoVend1", StorageType.TinyInt, true)
                .AddColumn("TipoVend2", StorageType.TinyInt, true)
                .AddColumn("CodList", StorageType.String, true);
        }
        protected override string[] SqlTriggersSysTrack { get { return null;}}
        /// <summary>
        /// The name array lists Anag, the table whose rows and initial filter the queries below
        /// depend on.
        /// </summary>
        public AnagAbb(SyncSessionBase session, TableFilesGroup parentGroup) : base(session, parentGroup, "AnagAbb", new string[]{"Anag"}) {
        }
        protected override void InitDataHolder(SyncSessionBase session) {
            // One Anag row per pair, so a pair is never sent twice: AnaCod1 when it is a customer
            // passing the Anag filter, otherwise AnaCod2.
            string anagCod = "Anag.Cod = (case when exists (select 1 from Anag A2 where A2.Az = <TABLENAME>.Az and A2.Tipo = 'C' and A2.Cod = <TABLENAME>.AnaCod1 and " + Anag.GetSqlWhereInit(session).Replace("Anag.", "A2.") + ") then <TABLENAME>.AnaCod1 else <TABLENAME>.AnaCod2 end)";
            // sysSyncData insert/update/delete
            string sSqlSelectSys = "from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid left join Anag on Anag.Az = <TABLENAME>.Az and Anag.Tipo = 'C' and " + anagCod + " where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id";
            // rows
            string sSqlSelectRow = "from <TABLENAME> inner join Anag on Anag.Az = <TABLENAME>.Az and Anag.Tipo = 'C' and " + anagCod + " where <TABLENAME>.Az = <FILTER_PUBID>";
            // The sys query uses left joins, so a SysSyncData entry still yields a result row when
            // the AnagAbb row or its Anag match no longer exists. The row query's inner join drops
            // pairs that have no matching Anag customer.
            dataHolder.AddDataSelect(new DataSelectOne(name, sSqlSelectSys, sSqlSelectRow, Anag.GetSqlWhereInit(session)) {
                PublishedColumns = GetPublishedColumns("AnagAbb")
            });
        }
    }
}
