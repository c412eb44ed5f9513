/*
 * Declares the sync table for AnagGCons: its CREATE TABLE schema, its published columns, its
 * incremental and initial selects, and a per-row filter. InitDataHolder registers one
 * DataSelectOne whose queries join Anag and reuse Anag's initial where condition, so rows are tied
 * to the Anag records Anag itself publishes. InPartitionData then keeps only the rows whose StaRec
 * equals 0.
 */
using System;

using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Sync.Common;

namespace LorleTec.Sync.One.Tables
{
    /// <summary>
    /// Controparti supplementari
    /// </summary>
    public class AnagGCons : TableFileOne
    {
        public AnagGCons(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "AnagGCons", "Anag")
        {

        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
            // Initial rows must have a StaRec of null or 0 (coalesce maps null to 0) and must meet
            // Anag's initial condition. That condition is wrapped in parentheses so an 'or' inside
            // it cannot escape the outer 'and'.
            string whereClauseInit = "coalesce(AnagGCons.StaRec, 0) = 0 and (" + Anag.GetSqlWhereInit(session) + ")";
            // Incremental select: the change rows for AnagGCons within the sync id window. They
            // are left joined to the table and to Anag on company, type and code, so a change row
            // is still returned when no table or Anag row matches.
            string fromClause = "from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid left join Anag on Anag.Az = <TABLENAME>.Az and Anag.Tipo = <TABLENAME>.AnaTipo and Anag.Cod = <TABLENAME>.AnaCod where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id";
            // The initial select uses an inner join, so only rows with a matching Anag record are
            // loaded.
            string fromClauseInit = "from <TABLENAME> inner join Anag on Anag.Az = <TABLENAME>.Az and Anag.Tipo = <TABLENAME>.AnaTipo and Anag.Cod = <TABLENAME>.AnaCod where <TABLENAME>.Az = <FILTER_PUBID>";
            var publishedColumns = GetPublishedColumns("AnagGCons");
            // StaRec is the filter column, the same field that InPartitionData tests.
            dataHolder.AddDataSelect(new DataSelectOne(name, fromClause, fromClauseInit, whereClauseInit) { PublishedColumns = publishedColumns, FilterColumns = publishedColumns.GetColumns("StaRec")  });
        }

        protected override bool InPartitionData(string dataSelectName, IKeyValuePair dataRow, SyncSessionBase session)
        {
            // A row passes only when the base accepts it and its StaRec equals 0, the same rule
            // the initial where condition applies in SQL.
            return (base.InPartitionData(dataSelectName, dataRow, session) && 
                (dataRow.Field<byte>("StaRec") == 0)
            );
        }

        protected override string SqlSchema
        {
            get
            {
                // The primary key is the six code columns; Guid is unique and is the column the
                // sync selects join on.
                return @"
CREATE TABLE [AnagGCons](
	[Az] smallint NOT NULL,
	[AnaTipo] varchar(1) NOT NULL COLLATE NOCASE,
	[AnaCod] int NOT NULL,
	[CodDest] varchar(10) NOT NULL COLLATE NOCASE,
	[Cod1] tinyint NOT NULL,
	[Cod2] tinyint NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[CodGCons] varchar(5) NULL COLLATE NOCASE,
CONSTRAINT PK_AnagGCons PRIMARY KEY(
	[Az],
	[AnaTipo],
	[AnaCod],
	[CodDest],
	[Cod1],
	[Cod2]
)
)
";
            }

        }

        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            // Declares the same fourteen columns as SqlSchema, in the same order, and each
            // column's nullable flag matches its NOT NULL or NULL.
            return new DataColumns(dataSelect)
                .AddColumn("Az", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.INTEGER, false)
                .AddColumn("AnaTipo", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.TEXT, false)
                .AddColumn("AnaCod", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.INT, false)
                .AddColumn("CodDest", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.TEXT, false)
                .AddColumn("Cod1", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.TINYINT, false)
                .AddColumn("Cod2", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.TINYINT, false)
                .AddColumn("Guid", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.BLOB, false)
                .AddColumn("StaRec", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.TINYINT, true)
                .AddColumn("VerRec", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.BIGINT, true)
                .AddColumn("DataIns", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.DATETIME, true)
                .AddColumn("DataMod", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.DATETIME, true)
                .AddColumn("UidIns", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.TEXT, true)
                .AddColumn("UidMod", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.TEXT, true)
                .AddColumn("CodGCons", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.TEXT, true)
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
