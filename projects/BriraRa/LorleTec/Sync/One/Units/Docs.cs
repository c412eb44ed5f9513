/*
 * Configures the sales documents unit for sync. Its three tables (header DocTes, lines DocRig and
 * details DocRigDet) share one partition rule built by GetSqlWhereInit. The header select filters
 * on that rule directly, while lines and details are read through a join to their header on the
 * five-part document key, both for changes taken from SysSyncData and for a full load.
 * InPartitionData applies the same rule in memory to header rows. ReceiveCommand picks the
 * reconcile command by database type and a lock command after commit, while InitDataSchemas and
 * the GetPublishedColumns methods keep table layouts and published columns in step.
 */
using System;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Sync.Common;
using LorleTec.Sync.Common.Enums;
using LorleTec.Sync.One.Commands;
using LorleTec.Sync.One.Tables;

namespace LorleTec.Sync.One.Units
{
    /// <summary>
    /// Sales documents: header (DocTes), lines (DocRig) and lot details (DocRigDet). A document goes
    /// to the device of the agent that owns it (ReplUid); with the "docs.distribuzione.solopropri"
    /// option at "0" also the documents whose agent (CodAge) is the device's agent or one below it.
    /// Received documents are reconciled a device transaction at a time (ReconcileDocs*), and on
    /// the publisher the documents of agents with document privileges are then locked.
    /// </summary>
    public class Docs : TableFileOne
    {
        /// <summary>
        /// "Docs" names the unit; the three table names come from InitDataHolder and
        /// InitDataSchemas.
        /// </summary>
        public Docs(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "Docs")
        {
        }

        /// <summary>
        /// The lines and details join their header, so a line follows the partition of its document.
        /// </summary>
        protected override void InitDataHolder(SyncSessionBase session)
        {
            // One condition, computed once, serves all three selects. It refers to DocTes columns,
            // which is why the line and detail queries must join DocTes.
            string where = GetSqlWhereInit(session);
            // Joins on all five header key columns. The trailing space is needed because the text
            // is followed directly by "where" in both queries below.
            string joinTes = "DocTes on DocTes.Az = <TABLENAME>.Az and DocTes.Tipo = <TABLENAME>.Tipo and DocTes.Anno = <TABLENAME>.Anno and DocTes.Serie = <TABLENAME>.Serie and DocTes.Nr = <TABLENAME>.Nr ";
            // Change query: SysSyncData entries for the current table whose ids are after the
            // previous sync id, up to and including the max id, in id order. The left joins keep
            // an entry even when its line, or the line's header, no longer exists; the joined
            // columns then come back NULL.
            string fromSync = "from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid left join " + joinTes
                + "where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id";
            // Full query: the inner join leaves out any line or detail whose header is missing.
            string fromInit = "from <TABLENAME> inner join " + joinTes + "where <TABLENAME>.Az = <FILTER_PUBID>";

            DataColumns publishedColumns = GetPublishedColumnsDocTes("DocTes");
            // ReplUid, CodAge and StaRec are exactly the header columns that GetSqlWhereInit and
            // InPartitionData test.
            dataHolder.AddDataSelect(new DataSelectOne("DocTes", where)
            {
                PublishedColumns = publishedColumns,
                FilterColumns = publishedColumns.GetColumns("ReplUid", "CodAge", "StaRec"),
            });
            // DocRig and DocRigDet use identical query texts in which only <TABLENAME> varies, so
            // both follow their header's partition.
            dataHolder.AddDataSelect(new DataSelectOne("DocRig", fromSync, fromInit, where) { PublishedColumns = GetPublishedColumnsDocRig("DocRig") });
            dataHolder.AddDataSelect(new DataSelectOne("DocRigDet", fromSync, fromInit, where) { PublishedColumns = GetPublishedColumnsDocRigDet("DocRigDet") });
        }

        /// <summary>
        /// "1" is the default passed to GetOptionValue. Only the exact string "0" turns the
        /// own-documents restriction off, so "1" or "no" both keep it on.
        /// </summary>
        private static bool OnlyOwnDocuments(SyncSessionBase session)
        {
            return session.GetOptionValue(typeof(Docs), "docs.distribuzione.solopropri", "1") != "0";
        }

        /// <summary>
        /// Example with the option at "0": the result is "coalesce(DocTes.StaRec, 0) = 0 and
        /// (DocTes.ReplUid = &lt;FILTER_PARTID&gt; or DocTes.CodAge = &lt;FILTER_PARTID&gt; or
        /// DocTes.CodAge in &lt;TBAGENTIREL_CODFIGLIO_LIST&gt;)". Otherwise the parenthesis closes
        /// right after the ReplUid test.
        /// </summary>
        public static string GetSqlWhereInit(SyncSessionBase session)
        {
            // The parenthesis opened here keeps the optional ORs inside it, so the StaRec
            // condition applies to every branch. coalesce makes a NULL StaRec count as 0.
            string where = "coalesce(DocTes.StaRec, 0) = 0 and (DocTes.ReplUid = <FILTER_PARTID>";
            if (!OnlyOwnDocuments(session))
            {
                where += " or DocTes.CodAge = <FILTER_PARTID> or DocTes.CodAge in <TBAGENTIREL_CODFIGLIO_LIST>";
            }
            return where + ")";
        }

        /// <summary>
        /// The in-memory version of GetSqlWhereInit, for the header (lines reach it through
        /// InUnitsPartitionData).
        /// </summary>
        protected override bool InPartitionData(string dataSelectName, IKeyValuePair dataRow, SyncSessionBase session)
        {
            // The base test must pass before any document rule is applied.
            if (!base.InPartitionData(dataSelectName, dataRow, session))
            {
                return false;
            }
            // Only header rows are checked by this method; DocRig and DocRigDet rows return true
            // here.
            if (string.Compare(dataSelectName, "DocTes", true) != 0)
            {
                return true;
            }
            // Mirrors the coalesce(StaRec, 0) = 0 part of the SQL: any non-zero state excludes the
            // header.
            if (dataRow.Field<byte>("StaRec") != 0)
            {
                return false;
            }
            // Documents owned by the partition pass whatever the option says. This is plain string
            // equality, which is ordinal and case-sensitive, while CodAge below is compared
            // ignoring case.
            if (dataRow.Field<string>("ReplUid") == session.DataPartId)
            {
                return true;
            }
            string codAge = dataRow.Field<string>("CodAge");
            // Reached only for headers not owned by the partition. With the restriction on, they
            // fail. Otherwise CodAge must equal the partition id ignoring case, or be in the child
            // agent list. The list comes from resolving the same <TBAGENTIREL_CODFIGLIO_LIST> tag
            // the SQL uses, and it is resolved only when the tests before it have not decided.
            return !OnlyOwnDocuments(session)
                && (string.Compare(codAge, session.DataPartId, true) == 0
                    || Anag.IsChildAgent(DataHolder.DataSelects[dataSelectName].RetrieveCustomTagsSqlValue("<TBAGENTIREL_CODFIGLIO_LIST>", session), codAge));
        }

        /// <summary>
        /// Gives the command for each receive phase of this unit; phases other than the two handled
        /// here fall through to the base class.
        /// </summary>
        public override SyncCommandBase ReceiveCommand(SyncSessionBase session, string transactionId, ReceivePhase phase)
        {
            switch (phase)
            {
                case ReceivePhase.Reconcile:
                    // An SQLite session gets the subscriber reconcile command and any other
                    // database type gets the publisher one; both receive this unit and the
                    // transaction id.
                    if (session.SQLType == SyncSessionBase.SQLTypeEnum.SQLite)
                    {
                        return new ReconcileDocsSubscriberCommand(session, transactionId, this);
                    }
                    return new ReconcileDocsPublisherCommand(session, transactionId, this);
                case ReceivePhase.AfterCommit:
                    // After commit, the lock command is built from only the session and the
                    // transaction id, without this unit.
                    return new LockDocumentsCommand(session, transactionId);
                default:
                    return base.ReceiveCommand(session, transactionId, phase);
            }
        }

        /// <summary>
        /// Each table gets a drop statement and a create statement. The DocRig key extends the
        /// DocTes key with Riga, and DocRigDet adds SubRiga, so the first five key columns of every
        /// line and detail are the ones joinTes matches on.
        /// </summary>
        protected override void InitDataSchemas(SyncSessionBase session)
        {
            AddDataSchema(new DataSchema("DocTes"));
            // IF EXISTS lets the drop run even when the table is absent.
            dataSchemas["DocTes"].TableDrop.Sql = "DROP TABLE IF EXISTS DocTes";
            // Guid is unique beside the composite key because the change query matches
            // SysSyncData.GuidRec against it.
            dataSchemas["DocTes"].Table.Sql = @"
CREATE TABLE [DocTes](
	[Az] smallint NOT NULL,
	[Tipo] varchar(4) NOT NULL COLLATE NOCASE,
	[Anno] smallint NOT NULL,
	[Serie] varchar(2) NOT NULL COLLATE NOCASE,
	[Nr] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[DocTipo] char(2) NULL COLLATE NOCASE,
	[AnaTipo] varchar(1) NULL COLLATE NOCASE,
	[AnaCod] int NULL,
	[Data] datetime NULL,
	[Sco1] decimal(8, 4) NULL,
	[Sco2] decimal(8, 4) NULL,
	[ScoComm] decimal(8, 4) NULL,
	[ScoPag] decimal(8, 4) NULL,
	[CodBudget] varchar(20) NULL COLLATE NOCASE,
	[ImpPag] decimal(18, 6) NULL,
	[DataPag] datetime NULL,
	[ImpOmag] decimal(18, 6) NULL,
	[TotOmag] decimal(18, 6) NULL,
	[TotImp] decimal(18, 6) NULL,
	[TotIva] decimal(18, 6) NULL,
	[Totale] decimal(18, 6) NULL,
	[TotMarOp] decimal(18, 6) NULL,
	[Abi] int NULL,
	[Cab] int NULL,
	[AbiDes] varchar(50) NULL COLLATE NOCASE,
	[CabDes] varchar(50) NULL COLLATE NOCASE,
	[CodPag] varchar(5) NULL COLLATE NOCASE,
	[CodPorto] varchar(5) NULL COLLATE NOCASE,
	[CodVett] varchar(5) NULL COLLATE NOCASE,
	[CodDest] varchar(5) NULL COLLATE NOCASE,
	[CodAge] varchar(5) NULL COLLATE NOCASE,
	[CodList] varchar(3) NULL COLLATE NOCASE,
	[CodSped] tinyint NULL,
	[CodCauTra] varchar(5) NULL COLLATE NOCASE,
	[Targa] varchar(10) NULL COLLATE NOCASE,
	[DataCons] datetime NULL,
	[Note] text NULL COLLATE NOCASE,
	[FlgInvio] tinyint NULL,
	[InvEmAge] bit NULL,
	[NoFat] bit NULL,
	[Evas] bit NULL,
	[ReplUid] varchar(20) NULL COLLATE NOCASE,
	[SyncUid] varchar(20) NULL COLLATE NOCASE,
	[SyncSta] tinyint NULL,
	[TotReso] decimal(18, 6) NULL,
	[TotColli] decimal(18, 6) NULL,
	[CodDocPro] varchar(5) NULL COLLATE NOCASE,
	[StaDoc] tinyint NULL,
CONSTRAINT PK_DocTes PRIMARY KEY(
	[Az],
	[Tipo],
	[Anno],
	[Serie],
	[Nr]
)
)
";
            AddDataSchema(new DataSchema("DocRig"));
            dataSchemas["DocRig"].TableDrop.Sql = "DROP TABLE IF EXISTS DocRig";
            // Same five key columns as DocTes plus Riga; DocTipo and CodList are repeated from the
            // header on each line.
            dataSchemas["DocRig"].Table.Sql = @"
CREATE TABLE [DocRig](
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
	[DocTipo] char(2) NULL COLLATE NOCASE,
	[CodArt] varchar(20) NULL COLLATE NOCASE,
	[DesArt] varchar(150) NULL COLLATE NOCASE,
	[DesAna] varchar(150) NULL COLLATE NOCASE,
	[CodUm] varchar(3) NULL COLLATE NOCASE,
	[Qta] decimal(18, 6) NULL,
	[CodUmMag] varchar(3) NULL COLLATE NOCASE,
	[QtaMag] decimal(18, 6) NULL,
	[TipoOmag] tinyint NULL,
	[CodUmAnag] varchar(3) NULL COLLATE NOCASE,
	[QtaAnag] decimal(18, 6) NULL,
	[Prz] decimal(18, 6) NULL,
	[Sco1] decimal(8, 4) NULL,
	[Sco2] decimal(8, 4) NULL,
	[Sco3] decimal(8, 4) NULL,
	[Sco4] decimal(8, 4) NULL,
	[Sco5] decimal(8, 4) NULL,
	[Sco6] decimal(8, 4) NULL,
	[PrzNetto] decimal(18, 6) NULL,
	[PrzList] decimal(18, 6) NULL,
	[Imp] decimal(18, 6) NULL,
	[ImpAcq] decimal(18, 6) NULL,
	[Prov1] decimal(8, 4) NULL,
	[ProvVal1] decimal(18, 6) NULL,
	[TotProv1] decimal(18, 6) NULL,
	[CodIva] varchar(5) NULL COLLATE NOCASE,
	[CodGCons] varchar(5) NULL COLLATE NOCASE,
	[DataCons] datetime NULL,
	[CodCau] varchar(5) NULL COLLATE NOCASE,
	[CodMag] int NULL,
	[CodCauContr] varchar(5) NULL COLLATE NOCASE,
	[CodMagContr] int NULL,
	[Note] text NULL COLLATE NOCASE,
	[SyncUid] varchar(20) NULL COLLATE NOCASE,
	[AnaCodGrp] int NULL,
	[AnaCodCes] int NULL,
	[TipoVend] tinyint NULL,
	[GesMatr] tinyint NULL,
	[CodList] varchar(3) NULL COLLATE NOCASE,
	[PrzNettoStd] decimal(18, 6) NULL,
	[DepAli] varchar(1) NULL COLLATE NOCASE,
	[QtaOmag] decimal(18, 6) NULL,
	[PercQtaOmag] decimal(8, 4) NULL,
	[QtaEvas] decimal(18, 6) NULL,
	[Evas] bit NULL,
	[QtaPren] decimal(18, 6) NULL,
CONSTRAINT PK_DocRig PRIMARY KEY(
	[Az],
	[Tipo],
	[Anno],
	[Serie],
	[Nr],
	[Riga]
)
)
";
            AddDataSchema(new DataSchema("DocRigDet"));
            dataSchemas["DocRigDet"].TableDrop.Sql = "DROP TABLE IF EXISTS DocRigDet";
            // Detail rows add SubRiga to the line key, so one line can carry several rows, each
            // with its own CodLotto.
            dataSchemas["DocRigDet"].Table.Sql = @"
CREATE TABLE [DocRigDet](
	[Az] smallint NOT NULL,
	[Tipo] varchar(4) NOT NULL COLLATE NOCASE,
	[Anno] smallint NOT NULL,
	[Serie] varchar(2) NOT NULL COLLATE NOCASE,
	[Nr] int NOT NULL,
	[Riga] int NOT NULL,
	[SubRiga] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[CodLotto] varchar(20) NULL COLLATE NOCASE,
	[CodUm] varchar(3) NULL COLLATE NOCASE,
	[Qta] decimal(18, 6) NULL,
	[CodUmMag] varchar(3) NULL COLLATE NOCASE,
	[QtaMag] decimal(18, 6) NULL,
	[CodUmAnag] varchar(3) NULL COLLATE NOCASE,
	[QtaAnag] decimal(18, 6) NULL,
	[CodAlt] varchar(50) NULL COLLATE NOCASE,
CONSTRAINT PK_DocRigDet PRIMARY KEY(
	[Az],
	[Tipo],
	[Anno],
	[Serie],
	[Nr],
	[Riga],
	[SubRiga]
)
)
";
        }

        /// <summary>
        /// Names, order and types mirror the DocTes CREATE statement, and false marks the five key
        /// columns and Guid, the NOT NULL ones. Anno is Int16 and Nr is Int32, the types
        /// ReconcileDocs.DocsKey reads them with when it groups received rows per document.
        /// </summary>
        protected DataColumns GetPublishedColumnsDocTes(string dataSelect)
        {
            return new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.Int16, false)
                .AddColumn("Tipo", StorageType.String, false)
                .AddColumn("Anno", StorageType.Int16, false)
                .AddColumn("Serie", StorageType.String, false)
                .AddColumn("Nr", StorageType.Int32, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, true)
                .AddColumn("VerRec", StorageType.Int64, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
                .AddColumn("DocTipo", StorageType.String, true)
                .AddColumn("AnaTipo", StorageType.String, true)
                .AddColumn("AnaCod", StorageType.Int32, true)
                .AddColumn("Data", StorageType.DateTime, true)
                .AddColumn("Sco1", StorageType.Decimal, true)
                .AddColumn("Sco2", StorageType.Decimal, true)
                .AddColumn("ScoComm", StorageType.Decimal, true)
                .AddColumn("ScoPag", StorageType.Decimal, true)
                .AddColumn("CodBudget", StorageType.String, true)
                .AddColumn("ImpPag", StorageType.Decimal, true)
                .AddColumn("DataPag", StorageType.DateTime, true)
                .AddColumn("ImpOmag", StorageType.Decimal, true)
                .AddColumn("TotOmag", StorageType.Decimal, true)
                .AddColumn("TotImp", StorageType.Decimal, true)
                .AddColumn("TotIva", StorageType.Decimal, true)
                .AddColumn("Totale", StorageType.Decimal, true)
                .AddColumn("TotMarOp", StorageType.Decimal, true)
                .AddColumn("Abi", StorageType.Int32, true)
                .AddColumn("Cab", StorageType.Int32, true)
                .AddColumn("AbiDes", StorageType.String, true)
                .AddColumn("CabDes", StorageType.String, true)
                .AddColumn("CodPag", StorageType.String, true)
                .AddColumn("CodPorto", StorageType.String, true)
                .AddColumn("CodVett", StorageType.String, true)
                .AddColumn("CodDest", StorageType.String, true)
                .AddColumn("CodAge", StorageType.String, true)
                .AddColumn("CodList", StorageType.String, true)
                .AddColumn("CodSped", StorageType.Byte, true)
                .AddColumn("CodCauTra", StorageType.String, true)
                .AddColumn("Targa", StorageType.String, true)
                .AddColumn("DataCons", StorageType.DateTime, true)
                .AddColumn("Note", StorageType.String, true)
                .AddColumn("FlgInvio", StorageType.Byte, true)
                .AddColumn("InvEmAge", StorageType.Boolean, true)
                .AddColumn("NoFat", StorageType.Boolean, true)
                .AddColumn("Evas", StorageType.Boolean, true)
                .AddColumn("ReplUid", StorageType.String, true)
                .AddColumn("SyncUid", StorageType.String, true)
                .AddColumn("SyncSta", StorageType.Byte, true)
                .AddColumn("TotReso", StorageType.Decimal, true)
                .AddColumn("TotColli", StorageType.Decimal, true)
                .AddColumn("CodDocPro", StorageType.String, true)
                .AddColumn("StaDoc", StorageType.Byte, true)
                ;
        }

        /// <summary>
        /// The key columns, Riga and Guid are the non-nullable ones. QtaEvas, Evas and QtaPren
        /// close the list, just as they close the CREATE statement.
        /// </summary>
        protected DataColumns GetPublishedColumnsDocRig(string dataSelect)
        {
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
                .AddColumn("DocTipo", StorageType.String, true)
                .AddColumn("CodArt", StorageType.String, true)
                .AddColumn("DesArt", StorageType.String, true)
                .AddColumn("DesAna", StorageType.String, true)
                .AddColumn("CodUm", StorageType.String, true)
                .AddColumn("Qta", StorageType.Decimal, true)
                .AddColumn("CodUmMag", StorageType.String, true)
                .AddColumn("QtaMag", StorageType.Decimal, true)
                .AddColumn("TipoOmag", StorageType.Byte, true)
                .AddColumn("CodUmAnag", StorageType.String, true)
                .AddColumn("QtaAnag", StorageType.Decimal, true)
                .AddColumn("Prz", StorageType.Decimal, true)
                .AddColumn("Sco1", StorageType.Decimal, true)
                .AddColumn("Sco2", StorageType.Decimal, true)
                .AddColumn("Sco3", StorageType.Decimal, true)
                .AddColumn("Sco4", StorageType.Decimal, true)
                .AddColumn("Sco5", StorageType.Decimal, true)
                .AddColumn("Sco6", StorageType.Decimal, true)
                .AddColumn("PrzNetto", StorageType.Decimal, true)
                .AddColumn("PrzList", StorageType.Decimal, true)
                .AddColumn("Imp", StorageType.Decimal, true)
                .AddColumn("ImpAcq", StorageType.Decimal, true)
                .AddColumn("Prov1", StorageType.Decimal, true)
                .AddColumn("ProvVal1", StorageType.Decimal, true)
                .AddColumn("TotProv1", StorageType.Decimal, true)
                .AddColumn("CodIva", StorageType.String, true)
                .AddColumn("CodGCons", StorageType.String, true)
                .AddColumn("DataCons", StorageType.DateTime, true)
                .AddColumn("CodCau", StorageType.String, true)
                .AddColumn("CodMag", StorageType.Int32, true)
                .AddColumn("CodCauContr", StorageType.String, true)
                .AddColumn("CodMagContr", StorageType.Int32, true)
                .AddColumn("Note", StorageType.String, true)
                .AddColumn("SyncUid", StorageType.String, true)
                .AddColumn("AnaCodGrp", StorageType.Int32, true)
                .AddColumn("AnaCodCes", StorageType.Int32, true)
                .AddColumn("TipoVend", StorageType.Byte, true)
                .AddColumn("GesMatr", StorageType.Byte, true)
                .AddColumn("CodList", StorageType.String, true)
                .AddColumn("PrzNettoStd", StorageType.Decimal, true)
                .AddColumn("DepAli", StorageType.String, true)
                .AddColumn("QtaOmag", StorageType.Decimal, true)
                .AddColumn("PercQtaOmag", StorageType.Decimal, true)
                .AddColumn("QtaEvas", StorageType.Decimal, true)
                .AddColumn("Evas", StorageType.Boolean, true)
                .AddColumn("QtaPren", StorageType.Decimal, true)
                ;
        }

        /// <summary>
        /// The seven key columns and Guid are non-nullable, and the list ends with CodAlt, the last
        /// column of the DocRigDet table.
        /// </summary>
        protected DataColumns GetPublishedColumnsDocRigDet(string dataSelect)
        {
            return new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.Int16, false)
                .AddColumn("Tipo", StorageType.String, false)
                .AddColumn("Anno", StorageType.Int16, false)
                .AddColumn("Serie", StorageType.String, false)
                .AddColumn("Nr", StorageType.Int32, false)
                .AddColumn("Riga", StorageType.Int32, false)
                .AddColumn("SubRiga", StorageType.Int32, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, true)
                .AddColumn("VerRec", StorageType.Int64, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
                .AddColumn("CodLotto", StorageType.String, true)
                .AddColumn("CodUm", StorageType.String, true)
                .AddColumn("Qta", StorageType.Decimal, true)
                .AddColumn("CodUmMag", StorageType.String, true)
                .AddColumn("QtaMag", StorageType.Decimal, true)
                .AddColumn("CodUmAnag", StorageType.String, true)
                .AddColumn("QtaAnag", StorageType.Decimal, true)
                .AddColumn("CodAlt", StorageType.String, true)
                ;
        }
    }
}
