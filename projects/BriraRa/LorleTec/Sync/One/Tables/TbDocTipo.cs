/*
 * Publishes the TbDocTipo table as a single filtered data select, so only rows with VisMob set
 * reach the subscriber. The rule appears twice: as the SQL where clause from SqlWhereInit, used to
 * pick rows, and in InPartitionData, which the inherited GetPartitionDataStatus runs on a row's
 * previous and current values. A row whose VisMob goes from 1 to 0 is in the partition before and
 * out after, so it is reported as DeletedInPd. No tracking triggers are created for this table.
 */
namespace LorleTec.Sync.One.Tables
{
    using System;
    using LorleTec.Internal.Core.Extensions;
    using LorleTec.Internal.Core.Data;
    using LorleTec.Internal.Core.Data.DatabaseSchema;
    using LorleTec.Internal.Core.Data.Virtual;
    using LorleTec.Sync.Common;

    public class TbDocTipo : TableFileOne
    {
        public TbDocTipo(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, @"TbDocTipo")
        { 
        }

        /// <summary>
        /// Qualifies VisMob with the table name and wraps it in coalesce, so a null VisMob counts
        /// as 0 and the row is left out.
        /// </summary>
        public static string SqlWhereInit()
        {
            return "coalesce(TbDocTipo.VisMob, 0) = 1";
        }

        protected override void InitDataHolder(SyncSessionBase session)
		{
            DataColumns dc = GetPublishedColumns(@"TbDocTipo");
            // Replaces the unfiltered select the base class would add. Because only this one
            // select is registered, the inherited InUnitsPartitionData finds a single entry and
            // accepts every row.
            dataHolder.AddDataSelect(new DataSelectOne(name, SqlWhereInit()) { PublishedColumns = dc, FilterColumns = dc.GetColumns("VisMob") });
		}

        protected override bool InPartitionData(string dataSelectName, IKeyValuePair row, SyncSessionBase session)
        {
            // The row must pass the base test, which checks the session's Az and a StaRec of 0 or
            // 5 where those columns are present, and must also have VisMob true.
            return base.InPartitionData(dataSelectName, row, session)
                && row.Field<bool>("VisMob");
        }

		/// <summary>
		/// Returning a schema makes the inherited InitDataSchemas register a TbDocTipo table with
		/// this SQL and with the default DROP TABLE IF EXISTS TbDocTipo.
		/// </summary>
		protected override string SqlSchema
        {
            get
            {
                return @"
CREATE TABLE [TbDocTipo](
	[Az] smallint NOT NULL,
	[Cod] varchar(4) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[DesSint] varchar(15) NULL COLLATE NOCASE,
	[DocTipo] char(2) NULL COLLATE NOCASE,
	[CodNume] varchar(3) NULL COLLATE NOCASE,
	[IdIcona] tinyint NULL,
	[PropSerie] varchar(2) NULL COLLATE NOCASE,
	[CodCau] varchar(5) NULL COLLATE NOCASE,
	[CodMag] int NULL,
	[CodMagContr] int NULL,
	[AnaTipo] varchar(1) NULL COLLATE NOCASE,
	[AnaCod] int NULL,
	[FlgInvio] tinyint NULL,
	[InvEmAge] bit NULL,
	[NrCopie] tinyint NULL,
    [CodDocPro] varchar(5) NULL COLLATE NOCASE,
    [VisMob] bit NULL,
CONSTRAINT PK_TbDocTipo PRIMARY KEY(
	[Az],
	[Cod]
)
)
";
            }
        }

        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            // Storage types follow the SQL columns: smallint to Int16, bigint to Int64, tinyint to
            // Byte, bit to Boolean. The third argument is false exactly for Az, Cod and Guid, the
            // NOT NULL columns.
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
                .AddColumn("DocTipo", StorageType.String, true)
                .AddColumn("CodNume", StorageType.String, true)
                .AddColumn("IdIcona", StorageType.Byte, true)
                .AddColumn("PropSerie", StorageType.String, true)
                .AddColumn("CodCau", StorageType.String, true)
                .AddColumn("CodMag", StorageType.Int32, true)
                .AddColumn("CodMagContr", StorageType.Int32, true)
                .AddColumn("AnaTipo", StorageType.String, true)
                .AddColumn("AnaCod", StorageType.Int32, true)
                .AddColumn("FlgInvio", StorageType.Byte, true)
                .AddColumn("InvEmAge", StorageType.Boolean, true)
                .AddColumn("NrCopie", StorageType.Byte, true)
                .AddColumn("VisMob", StorageType.Boolean, true)
                .AddColumn("CodDocPro", StorageType.String, true)
                ;
        }

        /// <summary>
        /// Null makes AddDataSchema skip the TrSysTrack triggers, so changes to this table are not
        /// logged to SysSyncData.
        /// </summary>
        protected override string[] SqlTriggersSysTrack
        {
            get { return null; }
        }
    }
}
