/*
 * Describes a table with a nine-column key and the columns it publishes. It limits synced rows to
 * those whose DaData–AData period overlaps the next 30 days. The same window is written twice: as
 * SQL text built once in InitDataHolder, and as an in-memory test in InPartitionData that runs on
 * each row. Changing one without the other makes the SQL selection and the per-row partition check
 * disagree. No sys-track trigger statements are supplied.
 */
using System;
using LorleTec.Internal.Core.Extensions;

namespace LorleTec.Sync.One.Tables
{

    public class ListiniGrp : TableFileOne
    {
		/// <summary>
		/// The primary key spans all nine NOT NULL business columns, so two rows may differ only in
		/// quantity or group range. Guid is unique on its own as well, and NOCASE makes the text
		/// columns compare without regard to case.
		/// </summary>
		protected override string SqlSchema {
			get {
				var text = @"
CREATE TABLE [ListiniGrp](
	[Az] smallint NOT NULL,
	[Cod] varchar(3) NOT NULL COLLATE NOCASE,
	[DaData] datetime NOT NULL,
	[AData] datetime NOT NULL,
	[AQta] decimal(18, 6) NOT NULL,
	[DaCodGMerc] varchar(5) NOT NULL COLLATE NOCASE,
	[ACodGMerc] varchar(5) NOT NULL COLLATE NOCASE,
	[DaCodSGMerc] varchar(5) NOT NULL COLLATE NOCASE,
	[ACodSGMerc] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Prz] decimal(18, 6) NULL,
	[CodPromo] varchar(5) NULL COLLATE NOCASE,
CONSTRAINT PK_ListiniGrp PRIMARY KEY(
    [Az],
	[Cod],
	[DaData],
	[AData],
	[AQta],
	[DaCodGMerc],
	[ACodGMerc],
	[DaCodSGMerc],
	[ACodSGMerc]
)
)
";
				return text;
			}
		}

		/// <summary>
		/// The entries follow the CREATE TABLE columns by name and storage type. The final flag is
		/// true exactly where the schema allows NULL, which is StaRec through CodPromo.
		/// </summary>
		protected LorleTec.Sync.Common.DataColumns GetPublishedColumns (string dataSelect)
		{
			LorleTec.Sync.Common.DataColumns texts = new LorleTec.Sync.Common.DataColumns(dataSelect);
            return texts
				.AddColumn("Az", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Int16,false)
				.AddColumn("Cod", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String,false)
				.AddColumn("DaData", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.DateTime,false)
				.AddColumn("AData", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.DateTime,false)
				.AddColumn("AQta", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Numeric,false)
				.AddColumn("DaCodGMerc", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String,false)
				.AddColumn("ACodGMerc", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String,false)
				.AddColumn("DaCodSGMerc", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String,false)
				.AddColumn("ACodSGMerc", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String,false)
				.AddColumn("Guid", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Guid,false)
				.AddColumn("StaRec", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Byte,true)
				.AddColumn("VerRec", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Long,true)
				.AddColumn("DataIns", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.DateTime,true)
				.AddColumn("DataMod", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.DateTime,true)
				.AddColumn("UidIns", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String,true)
				.AddColumn("UidMod", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String,true)
				.AddColumn("Prz", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Numeric,true)
				.AddColumn("CodPromo", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String,true)
			;
		}

		/// <summary>
		/// Returning null gives this table no sys-track trigger statements.
		/// </summary>
		protected override string[] SqlTriggersSysTrack => null;

		public ListiniGrp(LorleTec.Sync.Common.SyncSessionBase session, LorleTec.Sync.Common.TableFilesGroup parentGroup)
			: base(session, parentGroup, "ListiniGrp")
		{

		}

		protected override void InitDataHolder(LorleTec.Sync.Common.SyncSessionBase session)
		{
            // Date drops the time part, so the window starts at local midnight today.
            var today = DateTime.Now.Date;

			// A row is kept when its period ends on or after today and starts no later than today
			// plus 30 days. For example, if today is 10 March, a row valid 1 Feb–15 Mar is kept,
			// and a row starting 20 April is dropped.
			string sqlWhereText = string.Format("(<TABLENAME>.AData >= {0} and <TABLENAME>.DaData <= {1})",
                LorleTec.Core.Conversions.ToSql(today),
                LorleTec.Core.Conversions.ToSql(today.AddDays(30)));
			var publishedColumns = GetPublishedColumns("ListiniGrp");
			// FilterColumns names the two date columns that the where text reads.
			this.dataHolder.AddDataSelect(new DataSelectOne(this.name, sqlWhereText){ PublishedColumns=publishedColumns,
                FilterColumns = publishedColumns.GetColumns(new string[] { "DaData" , "AData"}) });
		}

		protected override bool InPartitionData(string dataSelectName, LorleTec.Internal.Core.Data.Virtual.IKeyValuePair dataRow, LorleTec.Sync.Common.SyncSessionBase session)
		{
            // Today is computed again on every call instead of reusing the value from
            // InitDataHolder. If midnight passes between the two, the in-memory window is one day
            // later than the SQL window.
            var today = DateTime.Now.Date;

            // The base check runs first. The two date comparisons repeat the SQL where clause
            // exactly, including the inclusive bounds.
            return base.InPartitionData(dataSelectName, dataRow, session)
            && dataRow.Field<DateTime>("AData") >= today
            && dataRow.Field<DateTime>("DaData") <= today.AddDays(30);
        }
    }

}
