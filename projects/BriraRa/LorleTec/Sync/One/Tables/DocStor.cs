/*
 * Declares the sync handler for DocStor, which is filtered by the customer table Anag rather than
 * by Articoli. One constructor takes a group. The other takes only a session and chains to the
 * first with a null group. InitDataHolder joins each line to Anag on Az, AnaTipo to Tipo and
 * AnaCod to Cod, then applies Anag's init filter. GetPublishedColumns lists the columns sent,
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
    /// Document history (storico) of the customers the device receives: one row per document line.
    /// </summary>
    public class DocStor : TableFileOne
    {
        /// <summary>
        /// Anag is declared as the dependency because the joins and the filter below read that
        /// table.
        /// </summary>
        public DocStor(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, @"DocStor", new string[] { "Anag" })
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
            // The change-log read takes SysSyncData rows for this company and table with Id above
            // the previous sync id and at most the current maximum, in Id order. Its left joins
            // keep entries for lines that were deleted or whose customer is gone. The full
            // extract's inner join needs Az, AnaTipo and AnaCod all to match an Anag row. Because
            // AnaTipo and AnaCod are nullable, a line with either one null never matches and is
            // left out of a full extract.
            dataHolder.AddDataSelect(new DataSelectOne(name,
                "from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid left join Anag on Anag.Az = <TABLENAME>.Az and Anag.Tipo = <TABLENAME>.AnaTipo and Anag.Cod = <TABLENAME>.AnaCod where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id",
                "from <TABLENAME> inner join Anag on Anag.Az = <TABLENAME>.Az and Anag.Tipo = <TABLENAME>.AnaTipo and Anag.Cod = <TABLENAME>.AnaCod where <TABLENAME>.Az = <FILTER_PUBID>",
                Anag.GetSqlWhereInit(session))
            {
                PublishedColumns = GetPublishedColumns(name)
            });
        }

        /// <summary>
        /// Since schema version 5 the history is downloaded on its own, outside any group.
        /// </summary>
        public DocStor(SyncSessionBase session)
            : this(session, null)
        {
        }

        protected override string SqlSchema
        {
            get
            {
                // Az, Tipo, Anno, Serie and Nr identify a document and Riga its line, so there is
                // one row per line. Document-level fields such as RagSoc, Data, CodAge, CodDest,
                // the TesSco discounts and the totals sit on each line row beside the line fields
                // CodArt through Imp. Discount columns are decimal(8, 4) and amounts decimal(18,
                // 6).
                return @"
CREATE TABLE [DocStor](
	[Az] smallint NOT NULL,
	[Tipo] varchar(4) NOT NULL COLLATE NOCASE,
	[Anno] smallint NOT NULL,
	[Serie] varchar(2) NOT NULL COLLATE NOCASE,
	[Nr] int NOT NULL,
	[Riga] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[AnaTipo] varchar(1) NULL COLLATE NOCASE,
	[AnaCod] int NULL,
	[RagSoc] varchar(100) NULL COLLATE NOCASE,
	[Data] datetime NULL,
	[CodAge] varchar(5) NULL COLLATE NOCASE,
	[CodDest] varchar(5) NULL COLLATE NOCASE,
	[TesSco1] decimal(8, 4) NULL,
	[TesSco2] decimal(8, 4) NULL,
	[TesScoC] decimal(8, 4) NULL,
	[TotImp] decimal(18, 6) NULL,
	[TotIva] decimal(18, 6) NULL,
	[Totale] decimal(18, 6) NULL,
	[CodArt] varchar(20) NULL COLLATE NOCASE,
	[DesArt] varchar(150) NULL COLLATE NOCASE,
	[CodUm] varchar(3) NULL COLLATE NOCASE,
	[Qta] decimal(18, 6) NULL,
	[TipoOmag] tinyint NULL,
	[Prz] decimal(18, 6) NULL,
	[Sco1] decimal(8, 4) NULL,
	[Sco2] decimal(8, 4) NULL,
	[Sco3] decimal(8, 4) NULL,
	[Sco4] decimal(8, 4) NULL,
	[Sco5] decimal(8, 4) NULL,
	[Sco6] decimal(8, 4) NULL,
	[PrzNetto] decimal(18, 6) NULL,
	[Imp] decimal(18, 6) NULL,
CONSTRAINT PK_DocStor PRIMARY KEY(
	[Az],
	[Tipo],
	[Anno],
	[Serie],
	[Nr],
	[Riga]
)
)
";
            }
        }

        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            // Columns follow SqlSchema order. The first seven, the six key columns plus Guid, are
            // not nullable. Every decimal column, whether (8, 4) or (18, 6), is published as
            // Decimal, and the tinyint TipoOmag as Byte.
            return new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.Int16, false)
                .AddColumn("Tipo", StorageType.String, false)
                .AddColumn("Anno", StorageType.Int16, false)
                .AddColumn("Serie", StorageType.String, false)
                .AddColumn("Nr", StorageType.Int32, false)
                .AddColumn("Riga", StorageType.Int32, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, true)
                .AddColumn("VerRec", StorageType.Int64, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
                .AddColumn("AnaTipo", StorageType.String, true)
                .AddColumn("AnaCod", StorageType.Int32, true)
                .AddColumn("RagSoc", StorageType.String, true)
                .AddColumn("Data", StorageType.DateTime, true)
                .AddColumn("CodAge", StorageType.String, true)
                .AddColumn("CodDest", StorageType.String, true)
                .AddColumn("TesSco1", StorageType.Decimal, true)
                .AddColumn("TesSco2", StorageType.Decimal, true)
                .AddColumn("TesScoC", StorageType.Decimal, true)
                .AddColumn("TotImp", StorageType.Decimal, true)
                .AddColumn("TotIva", StorageType.Decimal, true)
                .AddColumn("Totale", StorageType.Decimal, true)
                .AddColumn("CodArt", StorageType.String, true)
                .AddColumn("DesArt", StorageType.String, true)
                .AddColumn("CodUm", StorageType.String, true)
                .AddColumn("Qta", StorageType.Decimal, true)
                .AddColumn("TipoOmag", StorageType.Byte, true)
                .AddColumn("Prz", StorageType.Decimal, true)
                .AddColumn("Sco1", StorageType.Decimal, true)
                .AddColumn("Sco2", StorageType.Decimal, true)
                .AddColumn("Sco3", StorageType.Decimal, true)
                .AddColumn("Sco4", StorageType.Decimal, true)
                .AddColumn("Sco5", StorageType.Decimal, true)
                .AddColumn("Sco6", StorageType.Decimal, true)
                .AddColumn("PrzNetto", StorageType.Decimal, true)
                .AddColumn("Imp", StorageType.Decimal, true)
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
