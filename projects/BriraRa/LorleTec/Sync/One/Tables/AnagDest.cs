/*
 * Publishes AnagDest rows joined to their customer in Anag, so an address reaches a device only
 * together with a customer that satisfies Anag.GetSqlWhereInit. The class registers one select
 * with a change query and an initial query and sets no filter columns. SqlSchema and
 * GetPublishedColumns describe the same columns in the same order.
 */
namespace LorleTec.Sync.One.Tables
{
    using System;
    using LorleTec.Internal.Core.Extensions;
    using LorleTec.Internal.Core.Data;
    using LorleTec.Internal.Core.Data.DatabaseSchema;
    using LorleTec.Internal.Core.Data.Virtual;
    using LorleTec.Sync.Common;

    /// <summary>
    /// Delivery addresses of the customers the device receives (the Anag rule, through the join);
    /// the device sends back the addresses it creates or changes.
    /// </summary>
    public class AnagDest : TableFileOne
    {
        /// <summary>
        /// Names Anag as the dependency, which TableFile.GetJoinableDataSelects uses to offer the
        /// first Anag select for joins alongside this table's select.
        /// </summary>
        public AnagDest(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, @"AnagDest", new string[] { "Anag" })
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
            // The first query reads the change records in SysSyncData between the previous and the
            // maximum sync id, in id order, using left joins so that a record still comes through
            // when its address or customer row is gone. The second query, used for initialization,
            // uses an inner join, so only addresses with an existing customer are read.
            // Anag.GetSqlWhereInit supplies the customer condition, whose columns are reachable
            // through the Anag join. FilterColumns is not set, so FiltersColumns returns an empty
            // set and LoadRowFromXml returns null for this select.
            dataHolder.AddDataSelect(new DataSelectOne(name,
                "from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid left join Anag on Anag.Az = <TABLENAME>.Az and Anag.Tipo = <TABLENAME>.AnaTipo and Anag.Cod = <TABLENAME>.AnaCod where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id",
                "from <TABLENAME> inner join Anag on Anag.Az = <TABLENAME>.Az and Anag.Tipo = <TABLENAME>.AnaTipo and Anag.Cod = <TABLENAME>.AnaCod where <TABLENAME>.Az = <FILTER_PUBID>",
                Anag.GetSqlWhereInit(session))
            {
                PublishedColumns = GetPublishedColumns(name)
            });
        }

        /// <summary>
        /// The key extends the customer key with Cod, so one customer (Az, AnaTipo, AnaCod) can
        /// have many addresses; Guid is unique and is the column that SysSyncData.GuidRec joins on.
        /// </summary>
        protected override string SqlSchema
        {
            get
            {
                return @"
CREATE TABLE [AnagDest](
	[Az] smallint NOT NULL,
	[AnaTipo] varchar(1) NOT NULL COLLATE NOCASE,
	[AnaCod] int NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[RagSoc] varchar(100) NULL COLLATE NOCASE,
	[Ind] varchar(100) NULL COLLATE NOCASE,
	[Cap] varchar(10) NULL COLLATE NOCASE,
	[Citta] varchar(50) NULL COLLATE NOCASE,
	[Prov] varchar(2) NULL COLLATE NOCASE,
	[SiglaRic] varchar(50) NULL COLLATE NOCASE,
	[CodAge] varchar(5) NULL COLLATE NOCASE,
	[AnaTipoCol] varchar(1) NULL COLLATE NOCASE,
	[AnaCodCol] int NULL,
	[PercValReso] decimal(8, 4) NULL,
CONSTRAINT PK_AnagDest PRIMARY KEY(
	[Az],
	[AnaTipo],
	[AnaCod],
	[Cod]
)
)
";
            }
        }

        /// <summary>
        /// Mirrors SqlSchema column by column; only the four key columns and Guid are marked
        /// non-nullable, as in the schema.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            return new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.Int16, false)
                .AddColumn("AnaTipo", StorageType.String, false)
                .AddColumn("AnaCod", StorageType.Int32, false)
                .AddColumn("Cod", StorageType.String, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, true)
                .AddColumn("VerRec", StorageType.Int64, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
                .AddColumn("RagSoc", StorageType.String, true)
                .AddColumn("Ind", StorageType.String, true)
                .AddColumn("Cap", StorageType.String, true)
                .AddColumn("Citta", StorageType.String, true)
                .AddColumn("Prov", StorageType.String, true)
                .AddColumn("SiglaRic", StorageType.String, true)
                .AddColumn("CodAge", StorageType.String, true)
                .AddColumn("AnaTipoCol", StorageType.String, true)
                .AddColumn("AnaCodCol", StorageType.Int32, true)
                .AddColumn("PercValReso", StorageType.Decimal, true)
                ;
        }
    }
}
