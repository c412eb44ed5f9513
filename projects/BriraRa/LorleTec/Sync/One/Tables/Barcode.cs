/*
 * Declares the sync handler for the Barcode table, in which each code points at an article through
 * CodArt. InitDataHolder registers one data select built from a change-log read, a full extract
 * joined to Articoli, and the Articoli init filter. GetPublishedColumns supplies its column list,
 * which must match SqlSchema.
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
    /// Barcodes of the articles the device receives (the Articoli rule, through the join).
    /// </summary>
    public class Barcode : TableFileOne
    {
        public Barcode(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, @"Barcode", new string[] { "Articoli" })
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
            // CodArt is nullable, so the full extract's inner join drops barcodes with no article
            // code as well as those whose article is missing for the same Az. The change-log read
            // uses left joins so that entries for deleted barcodes still come through.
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
                // The key is only Az and Code, so a code belongs to at most one article per
                // company, while several codes may share one CodArt.
                return @"
CREATE TABLE [Barcode](
	[Az] smallint NOT NULL,
	[Code] varchar(20) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[CodArt] varchar(20) NULL COLLATE NOCASE,
CONSTRAINT PK_Barcode PRIMARY KEY(
	[Az],
	[Code]
)
)
";
            }
        }

        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            // The ten columns follow schema order. Only Az, Code and Guid are not nullable.
            return new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.Int16, false)
                .AddColumn("Code", StorageType.String, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, true)
                .AddColumn("VerRec", StorageType.Int64, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
                .AddColumn("CodArt", StorageType.String, true)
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
