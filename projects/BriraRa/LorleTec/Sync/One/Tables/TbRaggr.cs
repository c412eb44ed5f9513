/*
 * Defines the TbRaggr table and publishes only rows whose VisMob is set, filtering in SQL for
 * selection and again per row in InPartitionData.
 */
using System;
using System.Data;
using LorleTec.Sync.Common;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Extensions;

namespace LorleTec.Sync.One.Tables
{
	public class TbRaggr: TableFileOne
	{
		/// <summary>
		/// Rows are keyed by Az, Tipo and Cod, so the same Cod can appear once per Tipo; Guid must
		/// be unique.
		/// </summary>
		protected override string SqlSchema { get {
			return @"
CREATE TABLE [TbRaggr](
	[Az] smallint NOT NULL,
	[Tipo] tinyint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
    [VisMob] bit NULL,
    [CodCol] varchar(5) NULL COLLATE NOCASE,
    [Ord] int NULL,
CONSTRAINT PK_TbRaggr PRIMARY KEY(
	[Az],
	[Tipo],
	[Cod]
)
)
";
		}}

		/// <summary>
		/// The column order differs slightly from the schema, with CodCol before VisMob; the third
		/// argument is false only for the four NOT NULL columns.
		/// </summary>
		protected DataColumns GetPublishedColumns(string dataSelect)
		{
			return new DataColumns(dataSelect)
				.AddColumn("Az", StorageType.Int16, false)
				.AddColumn("Tipo", StorageType.Byte, false)
				.AddColumn("Cod", StorageType.String, false)
				.AddColumn("Guid", StorageType.Guid, false)
				.AddColumn("StaRec", StorageType.Byte, true)
				.AddColumn("VerRec", StorageType.Int64, true)
				.AddColumn("DataIns", StorageType.DateTime, true)
				.AddColumn("DataMod", StorageType.DateTime, true)
				.AddColumn("UidIns", StorageType.String, true)
				.AddColumn("UidMod", StorageType.String, true)
				.AddColumn("Des", StorageType.String, true)
				.AddColumn("CodCol", StorageType.String, true)
				.AddColumn("VisMob", StorageType.Boolean, true)
				.AddColumn("Ord", StorageType.Int32, true);
		}

		/// <summary>
		/// No system-tracking trigger SQL is supplied.
		/// </summary>
		protected override string[] SqlTriggersSysTrack { get { return null; } }

        public TbRaggr(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "TbRaggr")
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
			var publishedColumns = GetPublishedColumns(this.name);
			// coalesce maps a null VisMob to 0, so unflagged rows are left out; VisMob is the only
			// filter column.
			dataHolder.AddDataSelect(new DataSelectOne(this.name, @"coalesce(VisMob, 0) = 1")
            {
                PublishedColumns = publishedColumns,
                FilterColumns = publishedColumns.GetColumns("VisMob"),
            });
        }

		/// <summary>
		/// This repeats the SQL rule on one row: the row must pass the base check and have VisMob
		/// true.
		/// </summary>
		protected override bool InPartitionData(string dataSelectName, Internal.Core.Data.Virtual.IKeyValuePair row, SyncSessionBase session)
		{
			return base.InPartitionData(dataSelectName, row, session)
				&& row.Field<bool>("VisMob");
		}
    }
}
