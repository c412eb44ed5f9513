/*
 * Describes the ScadenPag sync table, whose rows are keyed by company, year, agent code, number
 * and line. It publishes only the rows that belong to the session's own agent. The same rule is
 * kept in two places: InitDataHolder gives the SQL where clause used to select rows, and
 * InPartitionData repeats the check for a single row in memory, so the two must change together.
 * SqlSchema and GetPublishedColumns list the same twenty-six columns in the same order.
 */
using System;
using LorleTec.Core;
using LorleTec.Internal.Core.Data;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Sync.Common;

namespace LorleTec.Sync.One.Tables
{
    public class ScadenPag : TableFileOne
    {
        public ScadenPag(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "ScadenPag")
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
            // Selects rows whose CodAge equals the partition id. Coalesce makes a null SyncDis
            // count as 0, so only rows explicitly flagged with SyncDis are left out.
            string dataSelectWhere = "<TABLENAME>.CodAge = <FILTER_PARTID> and coalesce(<TABLENAME>.SyncDis, 0) = 0";
            DataColumns dataSelectColumns = GetPublishedColumns("ScadenPag");

            // FilterColumns names CodAge and SyncDis, the two columns that the where clause and
            // InPartitionData read.
            dataHolder.AddDataSelect(
                    new DataSelectOne(
                        Name, dataSelectWhere
                       ) { PublishedColumns = dataSelectColumns, FilterColumns = dataSelectColumns.GetColumns("CodAge", "SyncDis") }
                );
        }

        /// <summary>
        /// A row is in the partition when the base test passes, CodAge matches session.DataPartId
        /// ignoring case, and SyncDis is false. Example: CodAge 'ab1' against DataPartId 'AB1'
        /// compares as 0, so the row is kept unless SyncDis is true.
        /// </summary>
        protected override bool InPartitionData(string dataSelectName, IKeyValuePair dataRow, SyncSessionBase session)
        {
            return base.InPartitionData(dataSelectName, dataRow, session) &&
                (String.Compare(dataRow.Field<string>("CodAge"), session.DataPartId, true) == 0 &&
                        !dataRow.Field<bool>("SyncDis"));
        }

        protected override string SqlSchema
        {
            get
            {
                // CodAge is part of the primary key, so the same year, number and line can exist
                // once for each agent.
                return @"
CREATE TABLE [ScadenPag](
	[Az] smallint NOT NULL,
	[Anno] smallint NOT NULL,
	[CodAge] varchar(5) NOT NULL COLLATE NOCASE,
	[Nr] int NOT NULL,
	[Riga] smallint NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[AnaTipo] varchar(1) NULL COLLATE NOCASE,
	[AnaCod] int NULL,
	[CodDest] varchar(10) NULL COLLATE NOCASE,
	[Segno] varchar(1) NULL COLLATE NOCASE,
	[DataPag] datetime NULL,
	[ImpPag] decimal(18, 2) NULL,
	[ImpAbb] decimal(18, 2) NULL,
	[Saldo] varchar(1) NULL COLLATE NOCASE,
	[PagDaCont] varchar(1) NULL COLLATE NOCASE,
	[ScaAnno] smallint NULL,
	[ScaSerie] varchar(2) NULL COLLATE NOCASE,
	[ScaNum] int NULL,
	[ScaRata] smallint NULL,
	[SyncDis] bit NULL,
CONSTRAINT PK_ScadenPag PRIMARY KEY(
	[Az],
	[Anno],
	[CodAge],
	[Nr],
	[Riga]
)
)
";
            }
        }

        /// <summary>
        /// The third argument is false for exactly the six columns declared NOT NULL in the schema.
        /// ImpPag and ImpAbb, which the schema declares as decimal(18, 2), are published as
        /// Currency.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            DataColumns result = new DataColumns(dataSelect);

            result.AddColumn("Az", StorageType.Whole, false);
            result.AddColumn("Anno", StorageType.Whole, false);
            result.AddColumn("CodAge", StorageType.Text, false);
            result.AddColumn("Nr", StorageType.Long, false);
            result.AddColumn("Riga", StorageType.Whole, false);
            result.AddColumn("Guid", StorageType.UniqueIdentifier, false);
            result.AddColumn("StaRec", StorageType.Byte, true);
            result.AddColumn("VerRec", StorageType.BigInt, true);
            result.AddColumn("DataIns", StorageType.DateTime, true);
            result.AddColumn("DataMod", StorageType.DateTime, true);
            result.AddColumn("UidIns", StorageType.Text, true);
            result.AddColumn("UidMod", StorageType.Text, true);
            result.AddColumn("AnaTipo", StorageType.Text, true);
            result.AddColumn("AnaCod", StorageType.Long, true);
            result.AddColumn("CodDest", StorageType.Text, true);
            result.AddColumn("Segno", StorageType.Text, true);
            result.AddColumn("DataPag", StorageType.DateTime, true);
            result.AddColumn("ImpPag", StorageType.Currency, true);
            result.AddColumn("ImpAbb", StorageType.Currency, true);
            result.AddColumn("Saldo", StorageType.Text, true);
            result.AddColumn("PagDaCont", StorageType.Text, true);
            result.AddColumn("ScaAnno", StorageType.Whole, true);
            result.AddColumn("ScaSerie", StorageType.Text, true);
            result.AddColumn("ScaNum", StorageType.Long, true);
            result.AddColumn("ScaRata", StorageType.Whole, true);
            result.AddColumn("SyncDis", StorageType.Boolean, true);

            return result;
        }
    }
}
