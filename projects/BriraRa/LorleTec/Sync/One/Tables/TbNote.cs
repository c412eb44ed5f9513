/*
 * Defines the TbNote table, whose rows carry a CodAge and may point to an Anag row through AnaTipo
 * and AnaCod. InitDataHolder builds a data select with separate incremental and full queries. Both
 * queries join Anag, so the where clause can reuse the Anag filter. InPartitionData checks a
 * single row only against the CodAge list.
 */
using System;
using System.Data;
using LorleTec.Sync.Common;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Extensions;

namespace LorleTec.Sync.One.Tables
{
	public class TbNote: TableFileOne
	{
		protected override string SqlSchema { get {
			// The key includes CodAge, so within one Az the same Tipo and Cod can exist once per
			// CodAge.
			return @"
CREATE TABLE [TbNote](
	[Az] smallint NOT NULL,
	[Tipo] tinyint NOT NULL,
	[Cod] int NOT NULL,
	[CodAge] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Nota] text NULL COLLATE NOCASE,
	[CodTipoDoc] varchar(2) NULL COLLATE NOCASE,
	[AnaTipo] varchar(1) NULL COLLATE NOCASE,
	[AnaCod] int NULL,
CONSTRAINT PK_TbNote PRIMARY KEY(
	[Az],
	[Tipo],
	[Cod],
    [CodAge]
)
)
";
		}}

		/// <summary>
		/// The third argument is false only for the four key columns and Guid, the schema's NOT
		/// NULL columns.
		/// </summary>
		protected DataColumns GetPublishedColumns(string dataSelect)
		{
			return new DataColumns(dataSelect)
				.AddColumn("Az", StorageType.Int16, false)
				.AddColumn("Tipo", StorageType.Byte, false)
				.AddColumn("Cod", StorageType.Int32, false)
				.AddColumn("CodAge", StorageType.String, false)
				.AddColumn("Guid", StorageType.Guid, false)
				.AddColumn("StaRec", StorageType.Byte, true)
				.AddColumn("VerRec", StorageType.Int64, true)
				.AddColumn("DataIns", StorageType.DateTime, true)
				.AddColumn("DataMod", StorageType.DateTime, true)
				.AddColumn("UidIns", StorageType.String, true)
				.AddColumn("UidMod", StorageType.String, true)
				.AddColumn("Nota", StorageType.Text, true)
				.AddColumn("CodTipoDoc", StorageType.String, true)
				.AddColumn("AnaTipo", StorageType.String, true)
				.AddColumn("AnaCod", StorageType.Int32, true);
		}

		protected override string[] SqlTriggersSysTrack { get { return null; } }

        /// <summary>
        /// Besides its own name, the base constructor receives Anag, the table that both selects
        /// join.
        /// </summary>
        public TbNote(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "TbNote", new string[] { "Anag" })
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
			// A note passes when its CodAge is in the resolved list, or when its linked Anag row
			// meets the Anag initial filter.
			string sqlWhere = @"(<TABLENAME>.CodAge in <TBAGENTIREL_CODFIGLIO_LIST> or (" + Anag.GetSqlWhereInit(session) + "))";

			// Incremental query: SysSyncData entries for this publisher and table whose ids fall
			// after <FILTER_PRECSYNCDATAID> and up to <FILTER_MAXSYNCDATAID>. They are joined to
			// the note by Az and Guid and returned in id order.
			string sqlSelectSubscriber = @"from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid left join Anag on Anag.Az = <TABLENAME>.Az and Anag.Tipo = <TABLENAME>.AnaTipo and Anag.Cod = <TABLENAME>.AnaCod where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id";
			// Full query: every note of the publisher's Az, with the same Anag join.
			string sqlSelectAll = @"from <TABLENAME> left join Anag on Anag.Az = <TABLENAME>.Az and Anag.Tipo = <TABLENAME>.AnaTipo and Anag.Cod = <TABLENAME>.AnaCod where <TABLENAME>.Az = <FILTER_PUBID>";


			var publishedColumns = GetPublishedColumns(this.name);
			dataHolder.AddDataSelect(new DataSelectOne(this.name, sqlSelectSubscriber, sqlSelectAll, sqlWhere)
			{
                PublishedColumns = publishedColumns,
                FilterColumns = publishedColumns.GetColumns("CodAge"),
			});
        }

        protected override bool InPartitionData(string dataSelectName, Internal.Core.Data.Virtual.IKeyValuePair dataRow, SyncSessionBase session)
        {
			// Both sides are upper-cased, so the match ignores case.
			string codAge = dataRow.Field<string>("CodAge").ToUpper();
			DataSelect dataSelect = base.DataHolder.DataSelects[dataSelectName];
			string list_CodFiglio = dataSelect.RetrieveCustomTagsSqlValue("<TBAGENTIREL_CODFIGLIO_LIST>", session).ToUpper();

			// Wrapping codAge in quotes prevents partial matches: A1 looks for 'A1', which is not
			// found inside ('A12').
			return base.InPartitionData(dataSelectName, dataRow, session)
				&& list_CodFiglio.Contains("'" + codAge + "'");
        }
    }
}
