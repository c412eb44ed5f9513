/*
 * Describes the Calend table for sync: its CREATE TABLE script, the matching published columns,
 * and one data select registered in InitDataHolder. That select pairs a query driven by
 * SysSyncData change rows with a direct read of the table, both joined to Anag, and its filter is
 * the condition from Anag.GetSqlWhereInit alone.
 */
using LorleTec.Internal.Core.Data;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Sync.Common;

namespace LorleTec.Sync.One.Tables
{
	public class Calend : TableFileOne
	{
		#region Properties

		/// <summary>
		/// The NOT NULL columns are the five key columns plus Guid, matching the entries flagged
		/// false in GetPublishedColumns.
		/// </summary>
		protected override string SqlSchema => @"
CREATE TABLE [Calend](
	[Az] smallint NOT NULL,
	[AnaTipo] varchar(1) NOT NULL COLLATE NOCASE,
	[AnaCod] int NOT NULL,
	[CodDest] varchar(10) NOT NULL COLLATE NOCASE,
	[CodAge] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[RecurLun] datetime NULL,
	[RecurMar] datetime NULL,
	[RecurMer] datetime NULL,
	[RecurGio] datetime NULL,
	[RecurVen] datetime NULL,
	[RecurSab] datetime NULL,
	[RecurDom] datetime NULL,
	[RecurOraInizio] datetime NULL,
	[RecurOraFine] datetime NULL,
CONSTRAINT PK_Calend PRIMARY KEY(
    [Az],
	[AnaTipo],
	[AnaCod],
	[CodDest],
	[CodAge]
)
)
";

		/// <summary>
		/// Mirrors SqlSchema in column order and nullability, mapping smallint to Int16, varchar to
		/// AnsiString, uniqueidentifier to Guid, tinyint to Byte, bigint to Int64 and datetime to
		/// DateTime; a column added or retyped in the schema needs the same change here.
		/// </summary>
		protected DataColumns GetPublishedColumns(string dataSelect) => new DataColumns(dataSelect)
			.AddColumn("Az", StorageType.Int16, false)
			.AddColumn("AnaTipo", StorageType.AnsiString, false)
			.AddColumn("AnaCod", StorageType.Int32, false)
			.AddColumn("CodDest", StorageType.AnsiString, false)
			.AddColumn("CodAge", StorageType.AnsiString, false)
			.AddColumn("Guid", StorageType.Guid, false)
			.AddColumn("StaRec", StorageType.Byte, true)
			.AddColumn("VerRec", StorageType.Int64, true)
			.AddColumn("DataIns", StorageType.DateTime, true)
			.AddColumn("DataMod", StorageType.DateTime, true)
			.AddColumn("UidIns", StorageType.AnsiString, true)
			.AddColumn("UidMod", StorageType.AnsiString, true)
			.AddColumn("RecurLun", StorageType.DateTime, true)
			.AddColumn("RecurMar", StorageType.DateTime, true)
			.AddColumn("RecurMer", StorageType.DateTime, true)
			.AddColumn("RecurGio", StorageType.DateTime, true)
			.AddColumn("RecurVen", StorageType.DateTime, true)
			.AddColumn("RecurSab", StorageType.DateTime, true)
			.AddColumn("RecurDom", StorageType.DateTime, true)
			.AddColumn("RecurOraInizio", StorageType.DateTime, true)
			.AddColumn("RecurOraFine", StorageType.DateTime, true);

		protected override string[] SqlTriggersSysTrack => null;

		#endregion

		#region Costruttori

		/// <summary>
		/// Costruttore della classe
		/// </summary>
		public Calend(SyncSessionBase session, TableFilesGroup parentGroup)
			: base(session, parentGroup, "Calend", new string[] { "Anag" })
		{
		}

		#endregion

		#region Metodi

		protected override void InitDataHolder(SyncSessionBase session)
		{
			// The change-row query left-joins the table, so a SysSyncData entry whose record is
			// gone still comes back, with null table columns; it takes only ids above
			// FILTER_PRECSYNCDATAID up to and including FILTER_MAXSYNCDATAID, in id order.
			string sqlInitData;
			string sqlInitDataWithoutSysSyncData;

			// Inizializzo i dei data select
			sqlInitData = @"from SysSyncData " +
						  "left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid " +
						  "left join Anag on Anag.Az = <TABLENAME>.Az and Anag.Tipo = <TABLENAME>.AnaTipo and Anag.Cod = <TABLENAME>.AnaCod " +
						  "where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id";
			// The inner join drops any Calend row with no Anag row matching on Az, Tipo and Cod.
			sqlInitDataWithoutSysSyncData = "from <TABLENAME> " +
											"inner join Anag on Anag.Az = <TABLENAME>.Az and Anag.Tipo = <TABLENAME>.AnaTipo and Anag.Cod = <TABLENAME>.AnaCod " +
											"where <TABLENAME>.Az = <FILTER_PUBID>";

			// Unlike Scaden and ScadenAge, no FilterColumns are set here.
			dataHolder.AddDataSelect(new DataSelectOne(name, sqlInitData, sqlInitDataWithoutSysSyncData, Anag.GetSqlWhereInit(session)) { PublishedColumns = GetPublishedColumns("Calend") });
		}
		#endregion
	}
}
