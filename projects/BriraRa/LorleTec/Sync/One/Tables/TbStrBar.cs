/*
 * Describes the TbStrBar table to the sync framework: the SQL that creates it locally, the columns
 * it publishes, and one data select built from those columns. The constructor passes the table
 * name to TableFileOne. InitDataHolder registers the select using GetPublishedColumns, and
 * SqlSchema supplies the CREATE TABLE text. The column list and the schema describe the same
 * columns, so any change has to be made in both.
 */
using System;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Sync.Common;
using System.Data.Common;
using LorleTec.Internal.Core.Extensions;

namespace LorleTec.Sync.One.Tables
{
    public class TbStrBar: TableFileOne
    {
        public TbStrBar(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "TbStrBar")
        {
        }
        protected override void InitDataHolder(SyncSessionBase session)
        {
            // The select gets only its name and published columns. Unlike the Stats selects, it is
            // given no filter, tracking or partition SQL of its own.
            dataHolder.AddDataSelect(
                new DataSelectOne(name)
                {
                    PublishedColumns = GetPublishedColumns("TbStrBar")
                });
        }

        protected override string SqlSchema
        {
            get
            {
                // The primary key is (Az, Cod), and Guid is also UNIQUE. The text columns use
                // COLLATE NOCASE, so comparisons on them ignore case.
                string sqlSchema =
                @"
CREATE TABLE [TbStrBar](
	[Az] smallint NOT NULL,
	[Cod] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Tipo] tinyint NULL,
	[Sep] varchar(1) NULL COLLATE NOCASE,
	[Defin] varchar(50) NULL COLLATE NOCASE,
	[AnaTipo] varchar(1) NULL COLLATE NOCASE,
	[AnaCod] int NULL,
	[CodDocTipo] varchar(4) NULL COLLATE NOCASE,
	[CodUm] varchar(3) NULL COLLATE NOCASE,
CONSTRAINT PK_TbStrBar PRIMARY KEY(
	[Az],
	[Cod]
)
)
";
                return sqlSchema;
            }
        }

        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            // Columns follow the CREATE TABLE order. The nullable flag is false only for Az, Cod
            // and Guid, the NOT NULL columns of the schema.
            return new DataColumns(dataSelect)
            .AddColumn("Az", StorageType.SmallInt, false)
            .AddColumn("Cod", StorageType.Int, false)
            .AddColumn("Guid", StorageType.Guid, false)
            .AddColumn("StaRec", StorageType.TinyInt, true)
            .AddColumn("VerRec", StorageType.BigInt, true)
            .AddColumn("DataIns", StorageType.DateTime, true)
            .AddColumn("DataMod", StorageType.DateTime, true)
            .AddColumn("UidIns", StorageType.String, true)
            .AddColumn("UidMod", StorageType.String, true)
            .AddColumn("Tipo", StorageType.TinyInt, true)
            .AddColumn("Sep", StorageType.String, true)
            .AddColumn("Defin", StorageType.String, true)
            .AddColumn("AnaTipo", StorageType.String, true)
            .AddColumn("AnaCod", StorageType.Int, true)
            .AddColumn("CodDocTipo", StorageType.String, true)
            .AddColumn("CodUm", StorageType.String, true);
        }

        protected override string[] SqlTriggersSysTrack
        {
            get
            {
                // This table supplies no tracking trigger SQL.
                return null;
            }
        }
    }
}
