/*
 * Publishes promotions as two tables: headers in PromoTes, keyed by company and code, and lines in
 * PromoRig, keyed by company, code and line number. InitDataSchemas gives both drop and create
 * scripts, and InitDataHolder registers one data select per table. Both selects share a filter
 * that keeps headers visible on mobile whose period overlaps the span from today to thirty days
 * ahead, and the line queries join the header, so lines travel with headers that pass.
 * InPartitionData repeats that header test for a single row. Both take the date from the clock
 * when they run, so the window moves forward day by day.
 */
using System;
using System.Linq;

using LorleTec.Internal.Core.Data;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Sync.Common;

using LorleTec.Sync.One.Tables;

namespace LorleTec.Sync.One.Units
{
    public class Promos : TableFileOne
    {
        /// <summary>
        /// La definizione dello schema della tabella nel linguaggio della realtà alla quale ci stiamo connettendo
        /// </summary>
        protected override void InitDataSchemas(SyncSessionBase session)
        {
            // Each schema is stored under its table name, and that name is the key used to set its
            // drop and create scripts.
            string tableName = "PromoTes";
            AddDataSchema(new DataSchema(tableName));
            dataSchemas[tableName].TableDrop.Sql = "DROP TABLE IF EXISTS PromoTes";
            dataSchemas[tableName].Table.Sql =
@"
CREATE TABLE [PromoTes](
	[Az] smallint NOT NULL,
	[Cod] varchar(50) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(150) NULL COLLATE NOCASE,
    [Tipo] tinyint NULL,
	[DaData] datetime NULL,
	[AData] datetime NULL,
	[VisMob] bit NULL,
    [Note] text NULL COLLATE NOCASE,
CONSTRAINT PK_PromoTes PRIMARY KEY(
	[Az],
	[Cod]
)
)
";

            // The line key adds Riga to the header key, so many lines share one Az and Cod; CodArt
            // is required on every line.
            tableName = "PromoRig";
            AddDataSchema(new DataSchema(tableName));
            dataSchemas[tableName].TableDrop.Sql = "DROP TABLE IF EXISTS PromoRig";
            dataSchemas[tableName].Table.Sql =
@"
CREATE TABLE [PromoRig](
	[Az] smallint NOT NULL,
	[Cod] varchar(50) NOT NULL COLLATE NOCASE,
	[Riga] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[CodArt] varchar(50) NOT NULL COLLATE NOCASE,
    [QtaMag] decimal(18, 6) NULL,
    [Prz] decimal(18, 6) NULL,
    [Sco1] decimal(8, 4) NULL,
	[Sco2] decimal(8, 4) NULL,
	[Sco3] decimal(8, 4) NULL,
	[Sco4] decimal(8, 4) NULL,
	[Sco5] decimal(8, 4) NULL,
	[Sco6] decimal(8, 4) NULL,
    [TipoOmag] tinyint NULL,
    [CodIva] varchar(5) NULL COLLATE NOCASE,
	[DaData] datetime NULL,
	[AData] datetime NULL,
    [Ord] int NULL,
CONSTRAINT PK_PromoRig PRIMARY KEY(
    [Az],
	[Cod],
	[Riga]
)
)
";
        }

        /// <summary>
        /// The name is compared ignoring case, and anything that is not PromoTes gets the line
        /// columns: "promotes" returns the header set, "PromoRig" or any other name returns the
        /// line set.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            if (String.Compare(dataSelect, "PromoTes", true) == 0)
            {
                return GetPublishedColumnsTes(dataSelect);
            }
            else
            {
                return GetPublishedColumnsRig(dataSelect);
            }
        }
        
        /// <summary>
        /// Note is published as Blob to carry the header's text column.
        /// </summary>
        protected DataColumns GetPublishedColumnsTes(string dataSelect)
        {
            return new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.SmallInt, false)
                .AddColumn("Cod", StorageType.Char, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.TinyInt, true)
                .AddColumn("VerRec", StorageType.BigInteger, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.Char, true)
                .AddColumn("UidMod", StorageType.Char, true)
                .AddColumn("Des", StorageType.Char, true)
                .AddColumn("Tipo", StorageType.TinyInt, true)
                .AddColumn("DaData", StorageType.DateTime, true)
                .AddColumn("AData", StorageType.DateTime, true)
                .AddColumn("VisMob", StorageType.Bit, true)
                .AddColumn("Note", StorageType.Blob, true);
        }
        /// <summary>
        /// Only Az, Cod, Riga and Guid are not nullable here, even though the schema also declares
        /// CodArt NOT NULL; CodIva comes last rather than in schema order.
        /// </summary>
        protected DataColumns GetPublishedColumnsRig(string dataSelect)
        {
            return new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.SmallInt, false)
                .AddColumn("Cod", StorageType.Char, false)
                .AddColumn("Riga", StorageType.Integer, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.TinyInt, true)
                .AddColumn("VerRec", StorageType.BigInteger, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.Char, true)
                .AddColumn("UidMod", StorageType.Char, true)
                .AddColumn("CodArt", StorageType.Char, true)
                .AddColumn("QtaMag", StorageType.Number, true)
                .AddColumn("Prz", StorageType.Number, true)
                .AddColumn("Sco1", StorageType.Number, true)
                .AddColumn("Sco2", StorageType.Number, true)
                .AddColumn("Sco3", StorageType.Number, true)
                .AddColumn("Sco4", StorageType.Number, true)
                .AddColumn("Sco5", StorageType.Number, true)
                .AddColumn("Sco6", StorageType.Number, true)
                .AddColumn("TipoOmag", StorageType.TinyInt, true)
                .AddColumn("DaData", StorageType.DateTime, true)
                .AddColumn("AData", StorageType.DateTime, true)
                .AddColumn("Ord", StorageType.Integer, true)
                .AddColumn("CodIva", StorageType.Char, true);
        }

        /// <summary>
        /// Null means no trigger scripts come from this class for either promotion table.
        /// </summary>
        protected override string[] SqlTriggersSysTrack
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Costruisce un oggetto da utilizzare per alimentare un DataSelect
        /// </summary>
        public Promos(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "Promos")
        {
        }
        protected override void InitDataHolder(SyncSessionBase session)
        {
            // Date drops the time of day, so the window starts at midnight today.
            DateTime tx = DateTime.Now; 
            DateTime t = tx.Date;

            // A header passes when its period overlaps today through today plus 30 days: ending on
            // or after today and starting no later than that last day. With today as day D, a
            // promotion from D+20 to D+40 passes and one ending on D-1 does not; a null VisMob
            // counts as 0 and is excluded. The clause names PromoTes directly, which also works in
            // the line queries because they join PromoTes.
            string sqlWherein = 
                String.Format("(PromoTes.AData >= {0} and PromoTes.DaData <= {1}) and coalesce(PromoTes.VisMob, 0) = 1", 
                    Core.Conversions.ToSql(t), 
                    Core.Conversions.ToSql(t.AddDays(30)));

            // The left joins keep log entries of deleted lines, whose own columns and header then
            // come back null.
            string sqlFromWhereSyncData = 
@"from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid left join PromoTes on PromoTes.Az = <TABLENAME>.Az AND PromoTes.Cod = <TABLENAME>.Cod where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id";
            
            // Full load skips lines whose header has a nonzero StaRec, a null StaRec being treated
            // as 0.
            string sqlFromWhere = 
@"from <TABLENAME> inner join PromoTes on PromoTes.Az = <TABLENAME>.Az AND PromoTes.Cod = <TABLENAME>.Cod where <TABLENAME>.Az = <FILTER_PUBID> and coalesce(PromoTes.StaRec, 0) = 0";

            DataColumns PublishedColumns = GetPublishedColumns("PromoTes");
            // The header select is built from its name and filter alone, without the explicit FROM
            // queries given to the line select.
            dataHolder.AddDataSelect(new DataSelectOne("PromoTes", sqlWherein)
            {
                PublishedColumns = PublishedColumns,
                FilterColumns = PublishedColumns.GetColumns("DaData", "AData", "VisMob")
            });

            // The line select shares sqlWherein, so lines follow the header filter, but it sets no
            // FilterColumns.
            dataHolder.AddDataSelect(new DataSelectOne("PromoRig", sqlFromWhereSyncData, sqlFromWhere, sqlWherein)
            {
                PublishedColumns = GetPublishedColumns("PromoRig")
            });
        }

        protected override bool InPartitionData(string dataSelectName, IKeyValuePair row, SyncSessionBase session)
        {
            if (String.Compare(dataSelectName, "PromoTes", true) == 0)
            {
                // The same overlap test as the SQL clause, applied to one header row with a fresh
                // read of today's date; VisMob must read as true.
                DateTime t = DateTime.Now.Date;
                return
                    base.InPartitionData(dataSelectName, row, session) &&
                    row.Field<DateTime>("AData") >= t &&
                    row.Field<DateTime>("DaData") <= t.AddDays(30) &&
                    row.Field<bool>("VisMob");
                
            }
            // Any other select, PromoRig included, gets only the base test.
            return base.InPartitionData(dataSelectName, row, session);
        }

        
    }
}
