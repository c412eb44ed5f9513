/*
 * Describes the agents table for sync with the device's SQLite database: its CREATE TABLE text,
 * the columns published to the sync engine and the one data select that reads it. The constructor
 * passes the table name to TableFileOne. InitDataHolder registers one select under that name, with
 * the columns built by GetPublishedColumns. SqlSchema and GetPublishedColumns must stay in step.
 * No dependency tables, custom SQL or tracking triggers are declared.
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
    /// Agents of the company with their privileges, warehouse and article classes; every agent is sent
    /// because the device lists them and the agent tags of the selects read this table.
    /// </summary>
    public class TbAgenti : TableFileOne
    {
        /// <summary>
        /// Only the table name goes to the base and no dependency array is passed, unlike TbNume,
        /// whose constructor names TbDocTipo for the joins in its queries.
        /// </summary>
        public TbAgenti(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, @"TbAgenti")
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
            // The select gets only the table name, with none of the SQL fragments, filter text or
            // FilterColumns that TbNume supplies, so this class adds no year or other row
            // condition.
            dataHolder.AddDataSelect(new DataSelectOne(name) { PublishedColumns = GetPublishedColumns(name) });
        }

        protected override string SqlSchema
        {
            get
            {
                // SQLite DDL: COLLATE NOCASE makes text comparisons on these columns, Cod and Guid
                // included, ignore case. Rows are keyed by Az plus Cod, and Guid must also be
                // unique and not null. SQLite does not enforce the varchar lengths.
                return @"
CREATE TABLE [TbAgenti](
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
	[UserName] varchar(50) NULL COLLATE NOCASE,
	[Password] varchar(100) NULL COLLATE NOCASE,
	[PropSerie] varchar(2) NULL COLLATE NOCASE,
	[PropCodCatal] varchar(5) NULL COLLATE NOCASE,
	[PrivPag] tinyint NULL,
	[PrivPorto] tinyint NULL,
	[PrivVett] tinyint NULL,
	[PrivDest] tinyint NULL,
	[PrivAge] tinyint NULL,
	[PrivList] tinyint NULL,
	[PrivSped] tinyint NULL,
	[PrivCauTra] tinyint NULL,
	[PrivPrz] tinyint NULL,
	[PrivSco] tinyint NULL,
	[PrivIva] tinyint NULL,
	[PrivCauMag] tinyint NULL,
	[PrivMag] tinyint NULL,
	[PrivOmag] tinyint NULL,
	[PrivGeAnagra] tinyint NULL,
	[PrivGeArticoli] tinyint NULL,
	[PrivGeSca] tinyint NULL,
	[PrivDoc] tinyint NULL,
	[CodMag] int NULL,
	[GiorniDoc] smallint NULL,
	[CodClsArt] varchar(100) NULL COLLATE NOCASE,
	[CodClsDocPro] varchar(100) NULL COLLATE NOCASE,
	[PrivTipiDoc] varchar(100) NULL COLLATE NOCASE,
CONSTRAINT PK_TbAgenti PRIMARY KEY(
	[Az],
	[Cod]
)
)
";
            }
        }

        /// <summary>
        /// The select name labels the column set; InitDataHolder passes the table name.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            // Must list the DDL columns in the same order, with matching types and nullability:
            // smallint maps to Int16, tinyint to Byte, bigint to Int64, int to Int32,
            // uniqueidentifier to Guid, datetime to DateTime and varchar to String. The last
            // argument is true exactly where the DDL says NULL, so only Az, Cod and Guid pass
            // false. Adding a column means editing both places.
            return new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.Int16, false)
                .AddColumn("Cod", StorageType.String, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, true)
                .AddColumn("VerRec", StorageType.Int64, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
                .AddColumn("Des", StorageType.String, true)
                .AddColumn("UserName", StorageType.String, true)
                .AddColumn("Password", StorageType.String, true)
                .AddColumn("PropSerie", StorageType.String, true)
                .AddColumn("PropCodCatal", StorageType.String, true)
                .AddColumn("PrivPag", StorageType.Byte, true)
                .AddColumn("PrivPorto", StorageType.Byte, true)
                .AddColumn("PrivVett", StorageType.Byte, true)
                .AddColumn("PrivDest", StorageType.Byte, true)
                .AddColumn("PrivAge", StorageType.Byte, true)
                .AddColumn("PrivList", StorageType.Byte, true)
                .AddColumn("PrivSped", StorageType.Byte, true)
                .AddColumn("PrivCauTra", StorageType.Byte, true)
                .AddColumn("PrivPrz", StorageType.Byte, true)
                .AddColumn("PrivSco", StorageType.Byte, true)
                .AddColumn("PrivIva", StorageType.Byte, true)
                .AddColumn("PrivCauMag", StorageType.Byte, true)
                .AddColumn("PrivMag", StorageType.Byte, true)
                .AddColumn("PrivOmag", StorageType.Byte, true)
                .AddColumn("PrivGeAnagra", StorageType.Byte, true)
                .AddColumn("PrivGeArticoli", StorageType.Byte, true)
                .AddColumn("PrivGeSca", StorageType.Byte, true)
                .AddColumn("PrivDoc", StorageType.Byte, true)
                .AddColumn("CodMag", StorageType.Int32, true)
                .AddColumn("GiorniDoc", StorageType.Int16, true)
                .AddColumn("CodClsArt", StorageType.String, true)
                .AddColumn("CodClsDocPro", StorageType.String, true)
                .AddColumn("PrivTipiDoc", StorageType.String, true)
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
