/*
 * Defines the TbCauTra table and publishes only rows flagged VisMob, checking that flag both in
 * the SQL filter and on each row.
 */
using System;
using System.Data;
using LorleTec.Sync.Common;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Extensions;

namespace LorleTec.Sync.One.Tables
{
	public class TbCauTra: TableFileOne
	{
		/// <summary>
		/// Rows are keyed by Az and Cod, and Guid must also be unique; NOCASE makes text
		/// comparisons ignore case.
		/// </summary>
		protected override string SqlSchema { get {
			return @"
CREATE TABLE [TbCauTra](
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
    [VisMob] varchar(50) NULL COLLATE NOCASE,
CONSTRAINT PK_TbCauTra PRIMARY KEY(
	[Az],
	[Cod]
)
)
";
		}}

		/// <summary>
		/// The third argument is false only for Az, Cod and Guid, the schema's NOT NULL columns.
		/// </summary>
		protected DataColumns GetPublishedColumns(string dataSelect)
		{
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
				.AddColumn("VisMob", StorageType.Boolean, true);
		}

		/// <summary>
		/// No system-tracking trigger SQL is supplied.
		/// </summary>
		protected override string[] SqlTriggersSysTrack { get { return null; } }

        public TbCauTra(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "TbCauTra")
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
			var publishedColumns = GetPublishedColumns(this.name);
			// coalesce turns a null VisMob into 0, so rows without the flag are excluded; VisMob
			// is the only filter column.
			dataHolder.AddDataSelect(new DataSelectOne(this.name, @"coalesce(VisMob, 0) = 1")
            {
                PublishedColumns = publishedColumns,
                FilterColumns = publishedColumns.GetColumns("VisMob"),
            });
        }

		/// <summary>
		/// This is the in-memory counterpart of the SQL filter: a row must pass the base check and
		/// have VisMob true.
		/// </summary>
		protected override bool InPartitionData(string dataSelectName, Internal.Core.Data.Virtual.IKeyValuePair row, SyncSessionBase session)
		{
			return base.InPartitionData(dataSelectName, row, session)
				&& row.Field<bool>("VisMob");
		}
    }
}
