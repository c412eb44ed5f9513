/*
 * Defines the ScadenAge table and limits its rows to the session's partition through the CodAge
 * column. InitDataHolder adds a SQL filter comparing CodAge with FILTER_PARTID together with the
 * Anag condition, and InPartitionData applies the matching in-memory test against
 * session.DataPartId once the base check passes.
 */
using System.Data.Common;
using LorleTec.Sync.Common;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Internal.Core.Data.DatabaseSchema;

namespace LorleTec.Sync.One.Tables
{
	public class ScadenAge : TableFileOne
	{
		#region Costruttori

		/// <summary>
		/// Costruttore della classe
		/// </summary>
		public ScadenAge(SyncSessionBase session, TableFilesGroup parentGroup)
			: base(session, parentGroup, "ScadenAge", new string[] { "Anag" })
		{
		}

		#endregion

		#region Metodi

		protected override void InitDataHolder(SyncSessionBase session)
		{
			string sqlFilterPart;
			string sqlInitData;
			string sqlInitDataWithoutSysSyncData;
			DataColumns publishedColumns;

			// CodAge is the only filter column declared below, even though the Anag condition is
			// appended to the filter too.
			sqlFilterPart = "<TABLENAME>.CodAge = <FILTER_PARTID> AND " + Anag.GetSqlWhereInit(session);
			// The left join keeps SysSyncData entries whose record is gone, returning them with
			// null table columns.
			sqlInitData = "from SysSyncData " +
						  "left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid " +
						  "left join Anag on Anag.Az = <TABLENAME>.Az and Anag.Tipo = <TABLENAME>.AnaTipo and Anag.Cod = <TABLENAME>.AnaCod " +
						  "where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id";
			sqlInitDataWithoutSysSyncData = "from <TABLENAME> " +
											"inner join Anag on Anag.Az = <TABLENAME>.Az and Anag.Tipo = <TABLENAME>.AnaTipo and Anag.Cod = <TABLENAME>.AnaCod " +
											"where <TABLENAME>.Az = <FILTER_PUBID>";

			publishedColumns = GetPublishedColumns("Scadenage");
			dataHolder.AddDataSelect(new DataSelectOne(name, sqlInitData, sqlInitDataWithoutSysSyncData, sqlFilterPart)
			{ PublishedColumns = publishedColumns, FilterColumns = publishedColumns.GetColumns(new string[] { "CodAge" }) });
		}

		/// <summary>
		/// Compares CodAge with session.DataPartId ignoring case, in line with the NOCASE collation
		/// on CodAge in SqlSchema; a row failing the base check is rejected before CodAge is read.
		/// </summary>
		protected override bool InPartitionData(string dataSelectName, IKeyValuePair dataRow, SyncSessionBase session)
		{
			string codAge;

			DataSelect dataSelect = DataHolder.DataSelects[dataSelectName];

			if (base.InPartitionData(dataSelectName, dataRow, session))
			{
				codAge = dataRow.Field<string>("CodAge");

				return (string.Compare(codAge, session.DataPartId, true) == 0);
			}
			else
				return false;
		}

		#endregion

		#region Properties

		/// <summary>
		/// CodAge is part of the primary key, so the same Az, AnaTipo, AnaCod, Anno, Serie and Num
		/// can appear once for each CodAge value.
		/// </summary>
		protected override string SqlSchema => @"
CREATE TABLE [ScadenAge](
	[Az] smallint NOT NULL,
	[AnaTipo] varchar(1) NOT NULL COLLATE NOCASE,
	[AnaCod] int NOT NULL,
	[Anno] smallint NOT NULL,
	[Serie] varchar(2) NOT NULL COLLATE NOCASE,
	[Num] int NOT NULL,
	[CodAge] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[RigaExt] int NULL,
CONSTRAINT PK_ScadenAge PRIMARY KEY(
	[Az],
	[AnaTipo],
	[AnaCod],
	[Anno],
	[Serie],
	[Num],
	[CodAge]
)
)
";

		/// <summary>
		/// Keep names, order, types and nullability in step with SqlSchema; only the eight NOT NULL
		/// columns are flagged false.
		/// </summary>
		protected DataColumns GetPublishedColumns(string dataSelect) => new DataColumns(dataSelect)
			.AddColumn("Az", StorageType.Int16, false)
			.AddColumn("AnaTipo", StorageType.AnsiString, false)
			.AddColumn("AnaCod", StorageType.Int32, false)
			.AddColumn("Anno", StorageType.Int16, false)
			.AddColumn("Serie", StorageType.AnsiString, false)
			.AddColumn("Num", StorageType.Int32, false)
			.AddColumn("CodAge", StorageType.AnsiString, false)
			.AddColumn("Guid", StorageType.Guid, false)
			.AddColumn("StaRec", StorageType.Byte, true)
			.AddColumn("VerRec", StorageType.Int64, true)
			.AddColumn("DataIns", StorageType.DateTime, true)
			.AddColumn("DataMod", StorageType.DateTime, true)
			.AddColumn("UidIns", StorageType.AnsiString, true)
			.AddColumn("UidMod", StorageType.AnsiString, true)
			.AddColumn("RigaExt", StorageType.Int32, true);

		protected override string[] SqlTriggersSysTrack => null;

		#endregion
	}
}
