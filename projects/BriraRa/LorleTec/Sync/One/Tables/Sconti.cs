/*
 * Describes the Sconti table for sync and keeps only discounts that are current or upcoming and
 * carry at least one nonzero Sco value. The rule is written twice: as a SQL condition in
 * InitDataHolder and as a C# check on single rows in InPartitionData, where HasSco tests the six
 * Sco columns. Unlike the other tables shown, no SysSyncData change-log query is built and no
 * other table is passed to the base constructor.
 */
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Sync.Common;
using System;
using LorleTec.Core;

namespace LorleTec.Sync.One.Tables
{
    public class Sconti : TableFileOne
    {
        public Sconti(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "Sconti")
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
            // Midnight of the current local day, so the window runs in whole days from today to
            // today plus 30.
            DateTime today = DateTime.Now.Date;

            // A row qualifies when it ends on or after today and starts no later than today plus
            // 30, or when it starts today or later with no upper limit, and it also has a nonzero
            // Sco value. With today as day 0, a discount from day -20 to day -1 fails both tests.
            // One from day -5 to day 10 passes the first test, and one starting on day 45 passes
            // the second.
            string sqlWhereAll =                 
                string.Format(@"((<TABLENAME>.AData >= {0} and <TABLENAME>.DaData <= {1}) or (<TABLENAME>.DaData >= {0})) and (<TABLENAME>.Sco1 <> 0 or <TABLENAME>.Sco2 <> 0 or <TABLENAME>.Sco3 <> 0 or <TABLENAME>.Sco4 <> 0 or <TABLENAME>.Sco5 <> 0 or <TABLENAME>.Sco6 <> 0)",
                    today.ToSql(), today.AddDays(30).ToSql());
            
            DataColumns publishedColumns = this.GetPublishedColumns("Sconti");
            // Only this one condition is passed, and DaData and AData, the two columns it reads,
            // are named as filter columns.
            this.dataHolder.AddDataSelect(new DataSelectOne(this.name, sqlWhereAll)
            {
                PublishedColumns = publishedColumns,
                FilterColumns = publishedColumns.GetColumns("DaData", "AData")
            });            
        }

        /// <summary>
        /// Applies the base check first, then the same date window as the SQL condition using a
        /// freshly read today, then HasSco. A row that fails any of these steps returns false.
        /// </summary>
        protected override bool InPartitionData(string dataSelectName, IKeyValuePair dataRow, SyncSessionBase session)
        {
            DateTime today = DateTime.Now.Date;

            if (base.InPartitionData(dataSelectName, dataRow, session) &&
                (((dataRow.Field<DateTime>("AData") >= today && dataRow.Field<DateTime>("DaData") <= today.AddDays(30)) ||
                (dataRow.Field<DateTime>("DaData") >= today))))
            {
                return this.HasSco(dataRow);
            }

            return false;
        }
        
        private bool HasSco(IKeyValuePair dataRow)
        {
            // Builds the names Sco1 to Sco6 from i and returns true at the first nonzero value. If
            // all six are zero, it returns false.
            for (int i = 0; i < 6; i++)
            {
                if (dataRow.Field<decimal>("Sco" + (i + 1).ToString()) != 0)
                {
                    return true;
                }
            }

            return false;
        }

        protected override string SqlSchema
        {
            get
            {
                // The primary key spans eleven columns, including both dates and AQta. Several
                // rows can therefore share the same codes and differ only by period or quantity.
                return
@"
CREATE TABLE [Sconti](
	[Az] smallint NOT NULL,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[AnaTipo] varchar(1) NOT NULL COLLATE NOCASE,
	[AnaCod] int NOT NULL,
	[Cod] varchar(3) NOT NULL COLLATE NOCASE,
	[CodPromo] varchar(5) NOT NULL COLLATE NOCASE,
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
	[Sco1] decimal(8, 4) NULL,
	[Sco2] decimal(8, 4) NULL,
	[Sco3] decimal(8, 4) NULL,
	[Sco4] decimal(8, 4) NULL,
	[Sco5] decimal(8, 4) NULL,
	[Sco6] decimal(8, 4) NULL,
CONSTRAINT PK_Sconti PRIMARY KEY(
	[Az],
	[CodArt],
	[AnaTipo],
	[AnaCod],
	[Cod],
	[CodPromo],
	[CodClsAna],
	[CodClsArt],
	[DaData],
	[AData],
	[AQta]
)
)
";
            }
        }

        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            // AnaCod, an int, is published as LongInt, and AQta and the six Sco columns as
            // Currency. The eleven key columns and Guid are non-nullable, matching the schema.
            return new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.Word, false)
                .AddColumn("CodArt", StorageType.AnsiString, false)
                .AddColumn("AnaTipo", StorageType.AnsiString, false)
                .AddColumn("AnaCod", StorageType.LongInt, false)
                .AddColumn("Cod", StorageType.AnsiString, false)
                .AddColumn("CodPromo", StorageType.AnsiString, false)
                .AddColumn("CodClsAna", StorageType.AnsiString, false)
                .AddColumn("CodClsArt", StorageType.AnsiString, false)
                .AddColumn("DaData", StorageType.DateTime, false)
                .AddColumn("AData", StorageType.DateTime, false)
                .AddColumn("AQta", StorageType.Currency, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, nullable: true)
                .AddColumn("VerRec", StorageType.LongInt, nullable: true)
                .AddColumn("DataIns", StorageType.DateTime, nullable: true)
                .AddColumn("DataMod", StorageType.DateTime, nullable: true)
                .AddColumn("UidIns", StorageType.AnsiString, nullable: true)
                .AddColumn("UidMod", StorageType.AnsiString, nullable: true)
                .AddColumn("Sco1", StorageType.Currency, nullable: true)
                .AddColumn("Sco2", StorageType.Currency, nullable: true)
                .AddColumn("Sco3", StorageType.Currency, nullable: true)
                .AddColumn("Sco4", StorageType.Currency, nullable: true)
                .AddColumn("Sco5", StorageType.Currency, nullable: true)
                .AddColumn("Sco6", StorageType.Currency, nullable: true);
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
