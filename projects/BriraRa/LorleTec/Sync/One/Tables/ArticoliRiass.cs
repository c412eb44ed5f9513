/*
 * Declares the sync handler for the ArticoliRiass table, which is tied to Articoli. The
 * constructor records that dependency. InitDataHolder registers one data select made of a
 * change-log read, a full extract and the Articoli init filter. Its column list comes from
 * GetPublishedColumns, which must agree with the device table built from SqlSchema.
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
    /// Assortments: the articles of a customer (AnaCod) or of a customer group (AnaCodGrp, with AnaCod 0),
    /// with the assignee (AnaCodCes) and the exclusion flag; only for the articles the device receives.
    /// The device matches a row on the destination and the goods group and subgroup too, '' for any.
    /// </summary>
    public class ArticoliRiass : TableFileOne
    {
        /// <summary>
        /// The dependency list names Articoli because both SQL fragments below join that table and
        /// the filter comes from it.
        /// </summary>
        public ArticoliRiass(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, @"ArticoliRiass", new string[] { "Articoli" })
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
            // The first fragment reads SysSyncData rows for this company and table whose Id is
            // above the previous sync id and at most the current maximum, in Id order. Its left
            // joins keep entries whose row or article is gone, so deletions still reach the
            // device. The full extract uses an inner join, which drops rows whose CodArt has no
            // article for the same Az.
            dataHolder.AddDataSelect(new DataSelectOne(name,
                "from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid left join Articoli on Articoli.Az = <TABLENAME>.Az and Articoli.Cod = <TABLENAME>.CodArt where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id",
                "from <TABLENAME> inner join Articoli on Articoli.Az = <TABLENAME>.Az and Articoli.Cod = <TABLENAME>.CodArt where <TABLENAME>.Az = <FILTER_PUBID>",
                Articoli.GetSqlWhereInit(session))
            {
                PublishedColumns = GetPublishedColumns(name)
            });
        }

        protected override string SqlSchema
        {
            get
            {
                // The eight-column key lets the same article appear once per combination of group,
                // customer, destination, goods group, subgroup and assignee. The unique Guid is
                // what the change log matches through GuidRec.
                return @"
CREATE TABLE [ArticoliRiass](
	[Az] smallint NOT NULL,
	[AnaCodGrp] int NOT NULL,
	[AnaCod] int NOT NULL,
	[CodDest] varchar(10) NOT NULL COLLATE NOCASE,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[CodGMerc] varchar(5) NOT NULL COLLATE NOCASE,
	[CodSGMerc] varchar(5) NOT NULL COLLATE NOCASE,
	[AnaCodCes] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Tipo] tinyint NULL,
	[Escl] bit NULL,
CONSTRAINT PK_ArticoliRiass PRIMARY KEY(
	[Az],
	[AnaCodGrp],
	[AnaCod],
	[CodDest],
	[CodArt],
	[CodGMerc],
	[CodSGMerc],
	[AnaCodCes]
)
)
";
            }
        }

        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            // Columns follow SqlSchema order. The first nine, the eight key columns plus Guid, are
            // not nullable. The bit column Escl goes out as Boolean and the tinyint Tipo as Byte.
            return new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.Int16, false)
                .AddColumn("AnaCodGrp", StorageType.Int32, false)
                .AddColumn("AnaCod", StorageType.Int32, false)
                .AddColumn("CodDest", StorageType.String, false)
                .AddColumn("CodArt", StorageType.String, false)
                .AddColumn("CodGMerc", StorageType.String, false)
                .AddColumn("CodSGMerc", StorageType.String, false)
                .AddColumn("AnaCodCes", StorageType.Int32, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, true)
                .AddColumn("VerRec", StorageType.Int64, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
                .AddColumn("Tipo", StorageType.Byte, true)
                .AddColumn("Escl", StorageType.Boolean, true)
                ;
        }

        /// <summary>
        /// With null templates, this table gets no tracking triggers.
        /// </summary>
        protected override string[] SqlTriggersSysTrack
        {
            get { return null; }
        }
    }
}
