/*
 * Defines the Scaden table and which of its rows reach a client. The SQL filter built in
 * InitDataHolder and the in-memory check in InPartitionData apply one rule: SyncDis unset, and
 * either Saldo other than 'S', or Saldo 'S' with DataScad at most ten days past, Tipo below 3 and
 * Ins unset, on top of the Anag condition.
 */
using System;
using System.Data.Common;
using LorleTec.Sync.Common;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Core;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Internal.Core.Data.DatabaseSchema;

namespace LorleTec.Sync.One.Tables
{
	public class Scaden : TableFileOne
	{
		#region Costanti

		/// <summary>
		/// With today as day D, AddDays(-10) puts the cutoff at D-10: a DataScad on D-10 qualifies,
		/// one on D-11 does not.
		/// </summary>
		private const int DelayGG = -10;

		#endregion

		#region Properties

		protected override string SqlSchema => @"
CREATE TABLE [Scaden](
	[Az] smallint NOT NULL,
	[AnaTipo] varchar(1) NOT NULL COLLATE NOCASE,
	[AnaCod] int NOT NULL,
	[Anno] smallint NOT NULL,
	[Serie] varchar(2) NOT NULL COLLATE NOCASE,
	[Num] int NOT NULL,
	[Rata] smallint NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Tipo] tinyint NULL,
	[DataFat] datetime NULL,
	[TotFat] decimal(18, 2) NULL,
	[DataScad] datetime NULL,
	[Imp] decimal(18, 2) NULL,
	[Saldo] varchar(1) NULL COLLATE NOCASE,
	[Ins] bit NULL,
	[Aut] bit NULL,
    [SyncDis] bit NULL,
CONSTRAINT PK_Scaden PRIMARY KEY(
	[Az],
	[AnaTipo],
	[AnaCod],
	[Anno],
	[Serie],
	[Num],
	[Rata]
)
)
";

		/// <summary>
		/// Must stay aligned with SqlSchema in order, type and nullability; decimal(18,2) maps to
		/// Decimal and bit to Boolean.
		/// </summary>
		protected DataColumns GetPublishedColumns(string dataSelect) => new DataColumns(dataSelect)
			.AddColumn("Az", StorageType.Int16, false)
			.AddColumn("AnaTipo", StorageType.AnsiString, false)
			.AddColumn("AnaCod", StorageType.Int32, false)
			.AddColumn("Anno", StorageType.Int16, false)
			.AddColumn("Serie", StorageType.AnsiString, false)
			.AddColumn("Num", StorageType.Int32, false)
			.AddColumn("Rata", StorageType.Int16, false)
			.AddColumn("Guid", StorageType.Guid, false)
			.AddColumn("StaRec", StorageType.Byte, true)
			.AddColumn("VerRec", StorageType.Int64, true)
			.AddColumn("DataIns", StorageType.DateTime, true)
			.AddColumn("DataMod", StorageType.DateTime, true)
			.AddColumn("UidIns", StorageType.AnsiString, true)
			.AddColumn("UidMod", StorageType.AnsiString, true)
			.AddColumn("Tipo", StorageType.Byte, true)
			.AddColumn("DataFat", StorageType.DateTime, true)
			.AddColumn("TotFat", StorageType.Decimal, true)
			.AddColumn("DataScad", StorageType.DateTime, true)
			.AddColumn("Imp", StorageType.Decimal, true)
			.AddColumn("Saldo", StorageType.AnsiString, true)
			.AddColumn("Ins", StorageType.Boolean, true)
			.AddColumn("Aut", StorageType.Boolean, true)
			.AddColumn("SyncDis", StorageType.Boolean, true);

		protected override string[] SqlTriggersSysTrack => null;

		#endregion

		#region Costruttori

		/// <summary>
		/// Costruttore della classe
		/// </summary>
		public Scaden(SyncSessionBase session, TableFilesGroup parentGroup)
			: base(session, parentGroup, "Scaden", new string[] { "Anag" })
		{
		}

		#endregion

		#region Metodi

		protected override void InitDataHolder(SyncSessionBase session)
		{
			string saldoAperti;
			string sqlFilterPart;
			string sqlInitData;
			string sqlInitDataWithoutSysSyncData;
			DataColumns publishedColumns;

			// A null Saldo fails both branches, since SQL comparisons with NULL are never true,
			// matching the false InPartitionData gives a null Saldo; IsNull counts a null Ins as
			// 0.
			saldoAperti = "(<TABLENAME>.Saldo <> 'S' or (<TABLENAME>.Saldo = 'S' and <TABLENAME>.DataScad >= {0} and <TABLENAME>.Tipo < 3 AND IsNull(<TABLENAME>.Ins, 0) = 0))";
			// The cutoff is fixed when this runs, while InPartitionData takes today's date again
			// on each call.
			sqlFilterPart = string.Format(saldoAperti, DateTime.Now.Date.AddDays(DelayGG).ToSql());
			// The parentheses keep any OR inside the Anag condition from splitting the AND chain;
			// coalesce keeps rows whose SyncDis is null.
			sqlFilterPart += " and (" + Anag.GetSqlWhereInit(session) + ") and coalesce(<TABLENAME>.SyncDis, 0) = 0";
			sqlInitData = @"from SysSyncData " +
						  "left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid " +
						  "left join Anag on Anag.Az = <TABLENAME>.Az and Anag.Tipo = <TABLENAME>.AnaTipo and Anag.Cod = <TABLENAME>.AnaCod " +
						  "where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id";
			sqlInitDataWithoutSysSyncData = "from <TABLENAME> " +
											"inner join Anag on Anag.Az = <TABLENAME>.Az and Anag.Tipo = <TABLENAME>.AnaTipo and Anag.Cod = <TABLENAME>.AnaCod " +
											"where <TABLENAME>.Az = <FILTER_PUBID>";

			publishedColumns = GetPublishedColumns("Scaden");
			// FilterColumns names the filtered columns except Ins, which InPartitionData reads
			// only if the row carries it.
			dataHolder.AddDataSelect(new DataSelectOne(name, sqlInitData, sqlInitDataWithoutSysSyncData, sqlFilterPart)
			{
				PublishedColumns = publishedColumns, FilterColumns = publishedColumns.GetColumns(new string[] { "Saldo", "DataScad", "Tipo", "SyncDis" })
			});
		}

		/// <summary>
		/// Upper-casing Saldo makes 's' count as 'S'; a row failing the base check is rejected
		/// whatever its other columns hold.
		/// </summary>
		protected override bool InPartitionData(string dataSelectName, IKeyValuePair dataRow, SyncSessionBase session)
		{
			string saldo;
			bool ins = false;
			DateTime dataScadenza;
			DateTime dtOggi = DateTime.Now.Date;
			byte tipo;

			saldo = dataRow.Field<string>("Saldo")?.ToUpper();

			// Without an Ins column the row is treated as Ins false.
			if (dataRow.HasColumn("Ins"))
				ins = dataRow.Field<bool>("Ins");

			if (base.InPartitionData(dataSelectName, dataRow, session))
			{
				// Controllo se guid in syncdisable
				if (dataRow.Field<bool>("SyncDis"))
					return false;

				if (saldo != null && saldo != "S")
					return true;
				else if (saldo == "S")
				{
					dataScadenza = dataRow.Field<DateTime>("DataScad");
					tipo = dataRow.Field<byte>("Tipo");
					// Example: Saldo 'S', Tipo 2, Ins false and a DataScad twelve days ago fail
					// the date test, so the row is left out.
					return ((dataScadenza >= dtOggi.AddDays(DelayGG) && tipo < 3 && (ins == false)));
				}
				else
					return false;
			}
			else
				return false;
		}

		#endregion
	}
}
