/*
 * Defines the TbGCons table and publishes all its columns with no row filter of its own, leaving
 * row selection to the base class.
 */
using System;
using LorleTec.Sync.Common;
using LorleTec.Internal.Core.Data.DatabaseSchema;

namespace LorleTec.Sync.One.Tables
{
	public class TbGCons: TableFileOne
	{
		/// <summary>
		/// Rows are keyed by Az and Cod, with Guid unique; NOCASE collation makes text comparisons
		/// ignore case.
		/// </summary>
		protected override string SqlSchema { get {
			return @"
CREATE TABLE [TbGCons](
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
CONSTRAINT PK_TbGCons PRIMARY KEY(
	[Az],
	[Cod]
)
)
";
		}}

		/// <summary>
		/// The third argument is false only for the three NOT NULL columns, matching the schema.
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
				.AddColumn("Des", StorageType.String, true);
		}

		/// <summary>
		/// No system-tracking trigger SQL is supplied.
		/// </summary>
		protected override string[] SqlTriggersSysTrack { get { return null; } }

        public TbGCons(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "TbGCons")
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
			// Only the name is given, so no where clause or filter columns are set here, and
			// InPartitionData is not overridden.
			dataHolder.AddDataSelect(new DataSelectOne(this.name)
            {
                PublishedColumns = GetPublishedColumns(this.name)
            });
        }
    }
}
