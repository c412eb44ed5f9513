/*
 * Publishes two related tables, CatalTes and CatalRig, as one table file with a data select and a
 * schema for each. It builds both schemas itself instead of going through SqlSchema. Neither
 * select has a where clause, so membership rests on the inherited InPartitionData test of Az and
 * StaRec. With two selects registered, the inherited InUnitsPartitionData also checks a row of any
 * select other than the first in DataSelects against that first select, through DataRowDependency.
 */
namespace LorleTec.Sync.One.Units
{
    using System;
    using LorleTec.Internal.Core.Extensions;
    using LorleTec.Internal.Core.Data;
    using LorleTec.Internal.Core.Data.DatabaseSchema;
    using LorleTec.Internal.Core.Data.Virtual;
    using LorleTec.Sync.Common;

    public class Catals : TableFileOne
    {
        public Catals(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, @"Catals")
        { 
        }

        protected override void InitDataHolder(SyncSessionBase session)
		{
            // The select names double as the keys that GetPublishedColumns uses to choose the
            // column set.
            dataHolder.AddDataSelect(new DataSelectOne("CatalTes") { PublishedColumns = GetPublishedColumns("CatalTes") });
            dataHolder.AddDataSelect(new DataSelectOne("CatalRig") { PublishedColumns = GetPublishedColumns("CatalRig") });
		}

		/// <summary>
		/// Overrides the base without calling it, so SqlSchema stays null and is not used. Each
		/// table is registered through AddDataSchema before its SQL is set, because the SQL is
		/// assigned through the dataSchemas entry that this call creates.
		/// </summary>
		protected override void InitDataSchemas(SyncSessionBase session)
		{
            string table = @"CatalTes";
            AddDataSchema(new DataSchema(table));
            dataSchemas[table].TableDrop.Sql = @"DROP TABLE IF EXISTS CatalTes";
            dataSchemas[table].Table.Sql = @"
CREATE TABLE [CatalTes](
	[Az] smallint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[DaData] datetime NULL,
	[AData] datetime NULL,
CONSTRAINT PK_CatalTes PRIMARY KEY(
	[Az],
	[Cod]
)
)
";

            // CatalRig's primary key starts with Az and Cod, the whole key of CatalTes, and adds
            // Pag and CodArt.
            table = @"CatalRig";
            AddDataSchema(new DataSchema(table));
            dataSchemas[table].TableDrop.Sql = @"DROP TABLE IF EXISTS CatalRig";
            dataSchemas[table].Table.Sql = @"
CREATE TABLE [CatalRig](
	[Az] smallint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Pag] int NOT NULL,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Qta] decimal(18, 6) NULL,
CONSTRAINT PK_CatalRig PRIMARY KEY(
    [Az],
	[Cod],
	[Pag],
	[CodArt]
)
)
";
		}

        /// <summary>
        /// Compares names ignoring case. Any other name, including null, for which string.Compare
        /// returns a non-zero result, gets the CatalRig columns.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            if (string.Compare(dataSelect, "CatalTes", true) == 0)
            {
                return GetPublishedColumnsTes(dataSelect);
            }
            return GetPublishedColumnsRig(dataSelect);
        }

        protected DataColumns GetPublishedColumnsTes(string dataSelect)
        {
            // Az, Cod and Guid are the only non-nullable entries, as in the CatalTes SQL. DaData
            // and AData are published as DateTime.
            return new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.Int16, false)
                .AddColumn("Cod", StorageType.String, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, true)
                .AddColumn("VerRec", StorageType.Int64, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
                .AddColumn("Des", StorageType.String, true)
                .AddColumn("DaData", StorageType.DateTime, true)
                .AddColumn("AData", StorageType.DateTime, true)
                ;
        }

        protected DataColumns GetPublishedColumnsRig(string dataSelect)
        {
            // Non-nullable only for the four key columns and Guid, matching NOT NULL in the
            // CatalRig SQL. Qta, decimal(18, 6), is published as Double.
            return new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.Int16, false)
                .AddColumn("Cod", StorageType.String, false)
                .AddColumn("Pag", StorageType.Int32, false)
                .AddColumn("CodArt", StorageType.String, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, true)
                .AddColumn("VerRec", StorageType.Int64, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
                .AddColumn("Qta", StorageType.Double, true)
                ;
        }

        /// <summary>
        /// Null keeps AddDataSchema from adding TrSysTrack triggers to either table, so neither
        /// logs changes to SysSyncData.
        /// </summary>
        protected override string[] SqlTriggersSysTrack
        {
            get { return null; }
        }
    }
}
