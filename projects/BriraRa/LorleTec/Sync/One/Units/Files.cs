/*
 * Sets up sync for a header table, FilesTes, and its row table, FilesRig, as one unit built on
 * TableFileOne. InitDataHolder registers one data select per table with SQL filters.
 * InPartitionData runs the same tests in memory on single rows, so the two must be kept in step.
 * InitDataSchemas supplies the SQLite DROP and CREATE text for both tables, and
 * GetPublishedColumns lists the columns each select carries. After commit, on both send and
 * receive, the unit hands control to a FilesUnitsCommand.
 */
using System;
using System.Linq;
using LorleTec.Core;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Sync.Common;
using LorleTec.Sync.Common.Enums;

namespace LorleTec.Sync.One.Units
{
    /// <summary>
    /// Sync unit for FilesTes and FilesRig. The header table is filtered by code only; rows must
    /// also match a type and name an article.
    /// </summary>
    public class Files : TableFileOne
    {
        #region Costanti

        /// <summary>
        /// COD_FILES is used in three places: the FilesTes SQL filter, the FilesRig SQL filter and
        /// both branches of InPartitionData. Changing it changes all of them together.
        /// </summary>
        protected const string COD_FILES = "";
        /// <summary>
        /// TIPO_FILES is compared with coalesce(FilesRig.Tipo, 0) in SQL and with the Tipo byte in
        /// InPartitionData.
        /// </summary>
        protected const short TIPO_FILES = 0;

        #endregion

        #region Methods

        /// <summary>
        /// Builds the unit with no parent group.
        /// </summary>
        public Files(SyncSessionBase session) : this(session, null) { }

        /// <summary>
        /// Passes the unit name "Files" and a one-element array naming Articoli to the base
        /// constructor.
        /// </summary>
        public Files(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "Files", new string[] { "Articoli" })
        {
        }

        /// <summary>
        /// Registers the FilesTes select before the FilesRig select. Each select gets its own
        /// published column set and filter columns.
        /// </summary>
        protected override void InitDataHolder(SyncSessionBase session)
        {
            // Conversions.ToSql renders the constant as an SQL literal, so the code value is not
            // pasted into the text unquoted.
            string filterForFilesTes = string.Format("FilesTes.Cod = {0}", Conversions.ToSql(COD_FILES));

            DataColumns publishedColumns;

            publishedColumns = GetPublishedColumns("FilesTes");
            // The header select filters on Cod alone, matching the single test in the SQL filter
            // above.
            this.dataHolder.AddDataSelect(new DataSelectOne("FilesTes", filterForFilesTes)
            {
                PublishedColumns = publishedColumns,
                FilterColumns = publishedColumns.GetColumns("Cod"),
            });

            // Because of coalesce, a NULL Tipo is treated as 0 and a NULL CodArt as ''. For
            // example, a row with Tipo NULL passes the type test only while TIPO_FILES is 0, and a
            // row with CodArt NULL is always excluded.
            string filterForFilesRig = string.Format("FilesRig.Cod = {0} and coalesce(FilesRig.Tipo, 0) = {1} and coalesce(FilesRig.CodArt, '') <> ''"
                , Conversions.ToSql(COD_FILES), Conversions.ToSql(TIPO_FILES));
            // The Articoli condition is wrapped in parentheses so that any OR inside it cannot
            // escape the ANDs before it.
            filterForFilesRig = filterForFilesRig + " and (" + Tables.Articoli.GetSqlWhereInit(session) + ")";
            // Reads change-log entries in SysSyncData for this table, above the previous sync id
            // and up to the maximum id, in log order. The left joins still yield a row when a
            // logged record no longer exists in the table. The angle-bracket tokens are not valid
            // SQL as written and must be replaced before this text runs.
            string selfJoin =
                  "from SysSyncData "
                + "left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid "
                + "left join FilesTes on FilesTes.Az = <TABLENAME>.Az AND FilesTes.Cod = <TABLENAME>.Cod "
                + "left join Articoli on Articoli.Az = <TABLENAME>.Az and Articoli.Cod = <TABLENAME>.CodArt "
                + "where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> "
                + "order by SysSyncData.id"
                ;
            // Reads the table directly for publication Az. Unlike the log query, the inner joins
            // drop any row with no matching FilesTes header or Articoli article. Both joins put
            // FilesTes and Articoli columns in scope for the filter.
            string whereFreeJoin =
                  "from <TABLENAME> "
                + "inner join FilesTes on FilesTes.Az = <TABLENAME>.Az AND FilesTes.Cod = <TABLENAME>.Cod " 
                + "inner join Articoli on Articoli.Az = <TABLENAME>.Az and Articoli.Cod = <TABLENAME>.CodArt " 
                + "where <TABLENAME>.Az = <FILTER_PUBID>";

            publishedColumns = GetPublishedColumns("FilesRig");
            // Filter columns Cod, Tipo and CodArt are the three row columns tested in
            // filterForFilesRig.
            this.dataHolder.AddDataSelect(new DataSelectOne("FilesRig", selfJoin, whereFreeJoin, filterForFilesRig)
            {
                PublishedColumns = publishedColumns,
                FilterColumns = publishedColumns.GetColumns("Cod", "Tipo", "CodArt"),
            });

        }

        /// <summary>
        /// Select names are compared case-insensitively, so "FilesTes" takes the first branch. Both
        /// branches require the base check to pass as well. Example: a FilesRig row with a matching
        /// Cod, Tipo 1 and CodArt "A1" fails unless TIPO_FILES is 1.
        /// </summary>
        protected override bool InPartitionData(string dataSelectName, Internal.Core.Data.Virtual.IKeyValuePair dataRow, SyncSessionBase session)
        {
            if (string.Compare(dataSelectName, "filestes", true) == 0)
            {
                return base.InPartitionData(dataSelectName, dataRow, session)
                     && string.Compare(dataRow.Field<string>("Cod"), COD_FILES, true) == 0;
            }
            else
            {
                return base.InPartitionData(dataSelectName, dataRow, session)
                    && (string.Compare(dataRow.Field<string>("Cod"), COD_FILES, true) == 0 && dataRow.Field<byte>("Tipo") == TIPO_FILES && !string.IsNullOrEmpty(dataRow.Field<string>("CodArt")));
            }
        }

        /// <summary>
        /// Header rows always count as inside the dependency partition. Row data defers to the base
        /// rule.
        /// </summary>
        protected override bool InDependenciesPartitionData(string dataSelectName, Internal.Core.Data.Virtual.IKeyValuePair dataRow, SyncSessionBase session)
        {
            if (string.Compare(dataSelectName, "filestes", true) == 0)
            {
                return true;
            }
            else
            {
                return base.InDependenciesPartitionData(dataSelectName, dataRow, session);
            }
        }

        /// <summary>
        /// FilesTes gets an empty column set, so it exposes no filter columns. Every other select
        /// uses the base columns.
        /// </summary>
        public override DataColumns FiltersColumns(string dataSelectName)
        {
            if (string.Compare(dataSelectName, "filestes", true) == 0)
            {
                return new DataColumns(dataSelectName);;
            }
            else
            {
                return base.FiltersColumns(dataSelectName);;
            }
        }

        /// <summary>
        /// In the AfterCommit phase, returns a new FilesUnitsCommand bound to this unit and
        /// transaction. Every other phase goes to the base.
        /// </summary>
        public override SyncCommandBase SendCommand(SyncSessionBase session, string transactionId, SendPhase phase)
        {
            SyncCommandBase ret = null;

            if (ret == null && phase == SendPhase.AfterCommit)
            {
                return new Commands.FilesUnitsCommand(session, transactionId, this);
            }

            return ret != null ? ret : base.SendCommand(session, transactionId, phase);
        }

        /// <summary>
        /// Mirrors SendCommand for the receive side: AfterCommit yields a FilesUnitsCommand, and
        /// other phases go to the base.
        /// </summary>
        public override SyncCommandBase ReceiveCommand(SyncSessionBase session, string transactionId, ReceivePhase phase)
        {
            SyncCommandBase ret = null;

            if (ret == null && phase == ReceivePhase.AfterCommit)
            {
                return new Commands.FilesUnitsCommand(session, transactionId, this);
            }

            return ret != null ? ret : base.ReceiveCommand(session, transactionId, phase);

        }
        
        #endregion

        #region Virtual & Abstract

        /// <summary>
        /// AddDataSchema must run before dataSchemas[tableName] is indexed. Each table is keyed by
        /// its name. The SQL uses SQLite forms (IF EXISTS, COLLATE NOCASE). The header key is (Az,
        /// Cod), and each table's Guid is unique.
        /// </summary>
        protected override void InitDataSchemas(SyncSessionBase session)
        {
            string tableName = "FilesTes";

            this.AddDataSchema(new DataSchema(tableName));

            this.dataSchemas[tableName].TableDrop.Sql = "DROP TABLE IF EXISTS FilesTes";
            this.dataSchemas[tableName].Table.Sql = @"
CREATE TABLE [FilesTes](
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
CONSTRAINT PK_FilesTes PRIMARY KEY(
	[Az],
	[Cod]
)
)
";

            // The same variable now points the second schema at FilesRig, whose key adds Id to
            // (Az, Cod).
            tableName = "FilesRig";

            this.AddDataSchema(new DataSchema(tableName));

            this.dataSchemas[tableName].TableDrop.Sql = "DROP TABLE IF EXISTS FilesRig";
            this.dataSchemas[tableName].Table.Sql = @"CREATE TABLE [FilesRig](
	[Az] smallint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Id] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
    [Des] varchar(50) NULL COLLATE NOCASE,
	[Tipo] tinyint NULL,
	[Url] varchar(500) NULL COLLATE NOCASE,
	[DocTipo] varchar(4) NULL COLLATE NOCASE,
	[DocAnno] smallint NULL,
	[DocSerie] varchar(2) NULL COLLATE NOCASE,
	[DocNr] int NULL,
	[DocRiga] int NULL,
	[DocVer] int NULL,
	[CodArt] varchar(20) NULL COLLATE NOCASE,
CONSTRAINT PK_FilesRig PRIMARY KEY(
	[Az],
	[Cod],
	[Id]
)
)
";
        }
        
        /// <summary>
        /// Case-insensitive dispatch. Any name other than "FilesTes" gets the row column set.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            if (string.Compare(dataSelect, "FilesTes", true) == 0)
            {
                return GetPublishedColumnsTes(dataSelect);
            }
            else
            {
                return GetPublishedColumnsRig(dataSelect);
            }
        }
        
        /// <summary>
        /// Same columns and order as the FilesTes CREATE TABLE. The third argument follows each
        /// column's NULL or NOT NULL there.
        /// </summary>
        protected DataColumns GetPublishedColumnsTes(string dataSelect)
        {
            return new DataColumns(dataSelect)
                        .AddColumn("Az", Internal.Core.Data.DatabaseSchema.StorageType.Int16, false)
                        .AddColumn("Cod", Internal.Core.Data.DatabaseSchema.StorageType.String, false)
                        .AddColumn("Guid", Internal.Core.Data.DatabaseSchema.StorageType.Guid, false)
                        .AddColumn("StaRec", Internal.Core.Data.DatabaseSchema.StorageType.Byte, true)
                        .AddColumn("VerRec", Internal.Core.Data.DatabaseSchema.StorageType.Int64, true)
                        .AddColumn("DataIns", Internal.Core.Data.DatabaseSchema.StorageType.DateTime, true)
                        .AddColumn("DataMod", Internal.Core.Data.DatabaseSchema.StorageType.DateTime, true)
                        .AddColumn("UidIns", Internal.Core.Data.DatabaseSchema.StorageType.String, true)
                        .AddColumn("UidMod", Internal.Core.Data.DatabaseSchema.StorageType.String, true)
                        .AddColumn("Des", Internal.Core.Data.DatabaseSchema.StorageType.String, true);
        }
        
        /// <summary>
        /// Same columns and order as the FilesRig CREATE TABLE, including Tipo and CodArt, which
        /// the row filters test.
        /// </summary>
        protected DataColumns GetPublishedColumnsRig(string dataSelect)
        {
            return new DataColumns(dataSelect)
                        .AddColumn("Az", Internal.Core.Data.DatabaseSchema.StorageType.Int16, false)
                        .AddColumn("Cod", Internal.Core.Data.DatabaseSchema.StorageType.String, false)
                        .AddColumn("Id", Internal.Core.Data.DatabaseSchema.StorageType.Int32, false)
                        .AddColumn("Guid", Internal.Core.Data.DatabaseSchema.StorageType.Guid, false)
                        .AddColumn("StaRec", Internal.Core.Data.DatabaseSchema.StorageType.Byte, true)
                        .AddColumn("VerRec", Internal.Core.Data.DatabaseSchema.StorageType.Int64, true)
                        .AddColumn("DataIns", Internal.Core.Data.DatabaseSchema.StorageType.DateTime, true)
                        .AddColumn("DataMod", Internal.Core.Data.DatabaseSchema.StorageType.DateTime, true)
                        .AddColumn("UidIns", Internal.Core.Data.DatabaseSchema.StorageType.String, true)
                        .AddColumn("UidMod", Internal.Core.Data.DatabaseSchema.StorageType.String, true)
                        .AddColumn("Des", Internal.Core.Data.DatabaseSchema.StorageType.String, true)
                        .AddColumn("Tipo", Internal.Core.Data.DatabaseSchema.StorageType.Byte, true)
                        .AddColumn("Url", Internal.Core.Data.DatabaseSchema.StorageType.String, false)
                        .AddColumn("DocTipo", Internal.Core.Data.DatabaseSchema.StorageType.String, true)
                        .AddColumn("DocAnno", Internal.Core.Data.DatabaseSchema.StorageType.Int16, true)
                        .AddColumn("DocSerie", Internal.Core.Data.DatabaseSchema.StorageType.String, true)
                        .AddColumn("DocNr", Internal.Core.Data.DatabaseSchema.StorageType.Int32, true)
                        .AddColumn("DocRiga", Internal.Core.Data.DatabaseSchema.StorageType.Int32, true)
                        .AddColumn("DocVer", Internal.Core.Data.DatabaseSchema.StorageType.Int32, true)
                        .AddColumn("CodArt", Internal.Core.Data.DatabaseSchema.StorageType.String, true);
        }
        
        #endregion
        
        #region Properties
        
        /// <summary>
        /// Yields null rather than an array of trigger SQL for this unit.
        /// </summary>
        protected override string[] SqlTriggersSysTrack => null;
        
        #endregion
    }
}
