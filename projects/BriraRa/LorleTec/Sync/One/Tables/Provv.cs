/*
 * Describes a table with a ten-column primary key and the columns it publishes. A row is synced
 * only if its CodAge appears in the list that the <TBAGENTIREL_CODFIGLIO_LIST> tag resolves to for
 * the session, and its DaData–AData period overlaps the next 30 days. InitDataHolder states this
 * once as SQL text. InPartitionData repeats it for a single row: it fetches the same tag's
 * resolved SQL text from the data select and searches it for the row's quoted agent code. No
 * sys-track trigger statements are supplied.
 */
using System;
using LorleTec.Core;
using LorleTec.Internal.Core.Extensions;

namespace LorleTec.Sync.One.Tables
{

    public class Provv : TableFileOne
    {
		/// <summary>
		/// All ten key columns are NOT NULL. Guid is also unique on its own. Perc and Valore are
		/// the only nullable columns outside the audit fields.
		/// </summary>
		protected override string SqlSchema {
			get {
				string text = @"
CREATE TABLE [Provv](
	[Az] smallint NOT NULL,
	[CodAge] varchar(5) NOT NULL COLLATE NOCASE,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[AnaTipo] varchar(1) NOT NULL COLLATE NOCASE,
	[AnaCod] int NOT NULL,
	[CodClsAna] varchar(5) NOT NULL COLLATE NOCASE,
	[CodClsArt] varchar(5) NOT NULL COLLATE NOCASE,
	[CodPromo] varchar(5) NOT NULL COLLATE NOCASE,
	[DaData] datetime NOT NULL,
	[AData] datetime NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Perc] decimal(8, 4) NULL,
	[Valore] decimal(18, 6) NULL,
CONSTRAINT PK_Provv PRIMARY KEY(
	[Az],
	[CodAge],
	[CodArt],
	[AnaTipo],
	[AnaCod],
	[CodClsAna],
	[CodClsArt],
	[CodPromo],
	[DaData],
	[AData]
)
)
";
				return text;
			}
		}

		/// <summary>
		/// The entries follow the schema columns by name and type. The nullable flag is true for
		/// StaRec through Valore, the eight columns the schema declares NULL.
		/// </summary>
		protected LorleTec.Sync.Common.DataColumns GetPublishedColumns (string dataSelect)
		{
			return new LorleTec.Sync.Common.DataColumns(dataSelect)
                    .AddColumn("Az", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Int16,false)
                    .AddColumn("CodAge", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String,false)
                    .AddColumn("CodArt", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String,false)
                    .AddColumn("AnaTipo", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String,false)
                    .AddColumn("AnaCod", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Int32,false)
                    .AddColumn("CodClsAna", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String,false)
                    .AddColumn("CodClsArt", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String,false)
                    .AddColumn("CodPromo", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String,false)
                    .AddColumn("DaData", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.DateTime,false)
                    .AddColumn("AData", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.DateTime,false)
                    .AddColumn("Guid", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Guid,false)
                    .AddColumn("StaRec", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Byte,true)
                    .AddColumn("VerRec", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Long,true)
                    .AddColumn("DataIns", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.DateTime,true)
                    .AddColumn("DataMod", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.DateTime,true)
                    .AddColumn("UidIns", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String,true)
                    .AddColumn("UidMod", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String,true)
                    .AddColumn("Perc", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Numeric,true)
                    .AddColumn("Valore", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Numeric,true);
		}

		/// <summary>
		/// Returning null gives this table no sys-track trigger statements.
		/// </summary>
		protected override string[] SqlTriggersSysTrack{
			get{
				return null;
			}
		}

		public Provv(LorleTec.Sync.Common.SyncSessionBase session, LorleTec.Sync.Common.TableFilesGroup parentGroup)
			: base(session, parentGroup, "Provv")
		{

		}

		protected override void InitDataHolder(LorleTec.Sync.Common.SyncSessionBase session)
		{
            // Date strips the time, so both bounds fall on local midnights.
            var today = DateTime.Now.Date;

			// This combines agent-list membership with the 30-day overlap. For example, if today
			// is 1 June, a row needs AData on or after 1 June and DaData on or before 1 July.
			string sqlWhereText = string.Format("<TABLENAME>.CodAge in <TBAGENTIREL_CODFIGLIO_LIST> and <TABLENAME>.AData >= {0} and <TABLENAME>.DaData <= {1}",
                Conversions.ToSql(today),
                Conversions.ToSql(today.AddDays(30)));

			var publishedColumns = GetPublishedColumns("Provv");
			// FilterColumns lists the three columns the where text depends on: the agent code and
			// both dates.
			this.dataHolder.AddDataSelect(new DataSelectOne(this.name, sqlWhereText)
			{
				PublishedColumns = publishedColumns,
				FilterColumns = publishedColumns.GetColumns(new string[] { "CodAge", "DaData", "AData" })
			});
		}

		protected override bool InPartitionData(string dataSelectName, LorleTec.Internal.Core.Data.Virtual.IKeyValuePair dataRow, LorleTec.Sync.Common.SyncSessionBase session)
		{
            // Today is recomputed on each call, so across midnight this check can run one day
            // ahead of the SQL text built in InitDataHolder.
            var today = DateTime.Now.Date;

			// The code is uppercased so the search below ignores case. CodAge is NOT NULL in the
			// schema, so ToUpper has a value to work on.
			var codAge = dataRow.Field<string>("CodAge").ToUpper();

			var dataSelect = this.DataHolder.DataSelects[dataSelectName];
			// This asks the data select to resolve the tag for this session and returns its SQL
			// text. The text is uppercased to match the uppercased code.
			var agentCodesFilter = dataSelect.RetrieveCustomTagsSqlValue("<TBAGENTIREL_CODFIGLIO_LIST>", session).ToUpper();

			// The search looks for the code wrapped in single quotes, so a partial code cannot
			// match inside a longer one. For example, if the resolved text is ('A01','B02'), then
			// code a01 becomes 'A01' and is found, while code A0 becomes 'A0' and is not.
			return base.InPartitionData(dataSelectName, dataRow, session)
                    && agentCodesFilter.Contains("'" + codAge + "'")
                    && dataRow.Field<DateTime>("AData") >= today
                    && dataRow.Field<DateTime>("DaData") <= today.AddDays(30);
		}
    }

}
