/*
 * Describes the warehouse-reason table for the device's SQLite database in the same shape as
 * TbAgenti: CREATE TABLE text, published columns and one plain data select under the table name,
 * with no dependencies and no tracking triggers. The published column list must mirror the DDL
 * column by column.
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
    /// Warehouse reasons (causali di magazzino) with their stock sign and the counterpart reason and warehouse.
    /// </summary>
    public class TbCauMag : TableFileOne
    {
        /// <summary>
        /// No dependency array is passed to the base, as in TbAgenti.
        /// </summary>
        public TbCauMag(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, @"TbCauMag")
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
            // A select with only the name: no custom SQL, filter text or FilterColumns, so this
            // class adds no row condition.
            dataHolder.AddDataSelect(new DataSelectOne(name) { PublishedColumns = GetPublishedColumns(name) });
        }

        protected override string SqlSchema
        {
            get
            {
                // Keyed by Az plus Cod, with a unique, non-null Guid, as in TbAgenti. CodCauContr
                // has the same five-character length as Cod, and CodMagContr is an int like CodMag
                // in TbAgenti.
                return @"
CREATE TABLE [TbCauMag](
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
	[DesSint] varchar(15) NULL COLLATE NOCASE,
	[Esis] varchar(1) NULL COLLATE NOCASE,
	[EsisIni] bit NULL,
	[Inv] bit NULL,
	[VisMob] bit NULL,
	[CodCauContr] varchar(5) NULL COLLATE NOCASE,
	[CodMagContr] int NULL,
	[ValResoCli] varchar(1) NULL COLLATE NOCASE,
CONSTRAINT PK_TbCauMag PRIMARY KEY(
	[Az],
	[Cod]
)
)
";
            }
        }

        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            // Order, types and nullability follow the DDL: bit maps to Boolean, tinyint to Byte,
            // smallint to Int16 and int to Int32. The last argument is false only for the NOT NULL
            // columns Az, Cod and Guid.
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
                .AddColumn("DesSint", StorageType.String, true)
                .AddColumn("Esis", StorageType.String, true)
                .AddColumn("EsisIni", StorageType.Boolean, true)
                .AddColumn("Inv", StorageType.Boolean, true)
                .AddColumn("VisMob", StorageType.Boolean, true)
                .AddColumn("CodCauContr", StorageType.String, true)
                .AddColumn("CodMagContr", StorageType.Int32, true)
                .AddColumn("ValResoCli", StorageType.String, true)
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
