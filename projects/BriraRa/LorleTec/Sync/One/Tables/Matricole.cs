/*
 * Describes the Matricole table to the sync layer: its SQLite-style creation script, the columns
 * it publishes with their storage types, and one data select that feeds its rows. The select reads
 * either new entries of the SysSyncData change log or the whole table, and in both cases joins
 * Articoli on company and article code. Rows are narrowed by the filter clause taken from
 * Articoli, so they go out only with articles that pass it. No tracking triggers are supplied for
 * this table.
 */
using System;
using System.Linq;

using LorleTec.Internal.Core.Data;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Sync.Common;

namespace LorleTec.Sync.One.Tables
{
    public class Matricole : TableFileOne
    {
        /// <summary>
        /// The key is (Az, CodMatr), and Guid is unique because the change-log query finds the row
        /// by company plus Guid.
        /// </summary>
        protected override string SqlSchema
        {
            get { 
            return @"
CREATE TABLE [Matricole](
	[Az] smallint NOT NULL,
	[CodMatr] varchar(20) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[CodArt] varchar(20) NULL COLLATE NOCASE,
	[UltAnaTipo] varchar(1) NULL COLLATE NOCASE,
	[UltAnaCod] int NULL,
	[RifDocTipo] varchar(4) NULL COLLATE NOCASE,
	[RifDocAnno] smallint NULL,
	[RifDocSerie] varchar(2) NULL COLLATE NOCASE,
	[RifDocNum] int NULL,
	[RifDocRiga] int NULL,
	[RifDocData] datetime NULL,
CONSTRAINT PK_Matricole PRIMARY KEY(
	[Az],
	[CodMatr]
)
)
";
            }
        }
        /// <summary>
        /// The third argument matches the schema's nullability: false for the three NOT NULL
        /// columns Az, CodMatr and Guid, true for the rest.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            return new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.SmallInt, false)
				.AddColumn("CodMatr", StorageType.Char, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.TinyInt, true)
                .AddColumn("VerRec", StorageType.BigInteger, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.Char, true)
                .AddColumn("UidMod", StorageType.Char, true)
                .AddColumn("CodArt", StorageType.Char, true)
				.AddColumn("UltAnaTipo", StorageType.Char, true)
				.AddColumn("UltAnaCod", StorageType.Integer, true)
				.AddColumn("RifDocTipo", StorageType.Char, true)
				.AddColumn("RifDocAnno", StorageType.SmallInt, true)
				.AddColumn("RifDocSerie", StorageType.Char, true)
				.AddColumn("RifDocNum", StorageType.Integer, true)
				.AddColumn("RifDocRiga", StorageType.Integer, true)
				.AddColumn("RifDocData", StorageType.DateTime, true);
        }
        /// <summary>
        /// Null means no trigger scripts come from this class, so this table's own changes are not
        /// logged into SysSyncData by triggers declared here.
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
        public Matricole(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "Matricole", new string[]{ "Articoli" })
        {
        }
        protected override void InitDataHolder(SyncSessionBase session)
        {
            // The left joins keep a log entry even when its row has been deleted, with null table
            // columns. Only entries in the window (previous, max] are read, in Id order, so that
            // changes are replayed in the order they were logged; for example previous 100 and max
            // 150 reads Ids 101 to 150.
            String sqlFromWhereSyncData =
@"from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid left join Articoli on Articoli.Az = <TABLENAME>.Az and Articoli.Cod = <TABLENAME>.CodArt where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id";
            // The inner join drops any Matricole row whose CodArt has no matching Articoli row in
            // the same company.
            String sqlFromWhere =
@"from <TABLENAME> inner join Articoli on Articoli.Az = <TABLENAME>.Az and Articoli.Cod = <TABLENAME>.CodArt where <TABLENAME>.Az = <FILTER_PUBID>";
            // The clause from Articoli can refer to Articoli columns because both queries above
            // join that table.
            String sqlWherein = Articoli.GetSqlWhereInit(session);

            // GetPublishedColumns gets the literal "Matricole" while the select itself takes its
            // name from the name field.
            dataHolder.AddDataSelect(new DataSelectOne(name, sqlFromWhereSyncData, sqlFromWhere, sqlWherein)
            {
                PublishedColumns = GetPublishedColumns("Matricole")
            });
        }
    }
}
