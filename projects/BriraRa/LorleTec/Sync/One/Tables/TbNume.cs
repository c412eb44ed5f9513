/*
 * Defines the TbNume table for synchronization: its schema, the columns it publishes and the
 * queries that select its rows. InitDataHolder registers one data select whose queries join TbNume
 * to TbDocTipo on company and numbering code. It keeps only rows whose Anno is at least the
 * current year minus two, combined with TbDocTipo's init condition. InPartitionData applies the
 * same year cutoff to single rows, on top of the base check.
 */
using System;
using System.Linq;
using LorleTec.Core;
using LorleTec.Internal.Core;
using LorleTec.Internal.Core.Data;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Sync.Common;
using StorageType = LorleTec.Internal.Core.Data.DatabaseSchema.StorageType;

namespace LorleTec.Sync.One.Tables
{
    public class TbNume : TableFileOne
    {
        /// <summary>
        /// The primary key is company, code, year and series. Guid is unique on its own and is the
        /// key the change-log query joins on.
        /// </summary>
        protected override string SqlSchema
        {
            get
            {
                return
                @"
CREATE TABLE [TbNume](
	[Az] smallint NOT NULL,
	[Cod] varchar(3) NOT NULL COLLATE NOCASE,
	[Anno] smallint NOT NULL,
	[Serie] varchar(2) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Nr] int NULL,
	[Data] datetime NULL,
CONSTRAINT PK_TbNume PRIMARY KEY(
	[Az],
	[Cod],
	[Anno],
	[Serie]
)
)
";
            }
        }

        /// <summary>
        /// Columns follow the schema's order. The boolean matches each column's nullability: false
        /// for the NOT NULL columns, true for the nullable ones.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect)
            => new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.Int16, false)
                .AddColumn("Cod", StorageType.String, false)
                .AddColumn("Anno", StorageType.Int16, false)
                .AddColumn("Serie", StorageType.String, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Int8, true)
                .AddColumn("VerRec", StorageType.Int64, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
                .AddColumn("Nr", StorageType.Int32, true)
                .AddColumn("Data", StorageType.DateTime, true);
        public TbNume(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "TbNume", new[] { "TbDocTipo" })
        {

        }
        protected override void InitDataHolder(SyncSessionBase session)
        {
            // The cutoff keeps the current year and the two before it, three years in all.
            var filterAnno = string.Format("TbNume.Anno >= {0}", (DateTime.Now.Year - 2).ToSql());
            filterAnno += " and (" + TbDocTipo.SqlWhereInit() + ")";  // condizione in or, unione di tutti i filtri delle relazioni con TbDocTipo
            // The left join from SysSyncData keeps change-log entries even when no matching TbNume
            // row exists. Entries are limited to the window above the previous sync id and up to
            // the maximum id, in id order. Tokens in angle brackets are placeholders, not SQL.
            var sqlPart1 =
                @"from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid left join TbDocTipo on TbDocTipo.Az = <TABLENAME>.Az and TbDocTipo.CodNume = <TABLENAME>.Cod where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id";
            // The inner join selects only the company's numbering rows that some TbDocTipo row
            // references through CodNume.
            var sqlPart2 =
                @"from <TABLENAME> inner join TbDocTipo on TbDocTipo.Az = <TABLENAME>.Az and TbDocTipo.CodNume = <TABLENAME>.Cod where <TABLENAME>.Az = <FILTER_PUBID>";
            var publishedColumns = GetPublishedColumns("TbNume");

            dataHolder.AddDataSelect(new DataSelectOne(this.name, sqlPart1, sqlPart2, filterAnno)
            {
                PublishedColumns = publishedColumns,
                FilterColumns = publishedColumns.GetColumns(new[] { "Anno" })
            });
        }
        protected override bool InPartitionData(string dataSelectName, IKeyValuePair dataRow, SyncSessionBase session)
        {
            // The cutoff is computed from the clock on every call.
            return base.InPartitionData(dataSelectName, dataRow, session) && dataRow.Field<Int16>("Anno") >= DateTime.Now.Year - 2;
        }

    }
}
