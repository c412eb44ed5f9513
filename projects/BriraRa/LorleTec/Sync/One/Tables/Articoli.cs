/*
 * Defines the Articoli table and which of its rows are published. InitDataHolder registers one
 * data select that sends every published column, limited by the SQL filter from GetSqlWhereInit,
 * and marks CodCls, StaRec, Tipo and VisMob as filter columns. InPartitionData applies the same
 * rules to one row in memory. The row must pass the base check, have StaRec 0 and have VisMob set.
 * When both the row's class and the resolved class list are filled, the class must also appear in
 * that list.
 */
using System;
using System.Data;
using LorleTec.Sync.Common;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Extensions;

namespace LorleTec.Sync.One.Tables
{
	public class Articoli: TableFileOne
	{
		/// <summary>
		/// Rows are keyed by Az plus Cod, and Guid must be unique; NOCASE collation makes text
		/// comparisons ignore case.
		/// </summary>
		protected override string SqlSchema { get {
			return @"
CREATE TABLE [Articoli](
	[Az] smallint NOT NULL,
	[Cod] varchar(20) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Tipo] tinyint NULL,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[DesAna] varchar(150) NULL COLLATE NOCASE,
	[DesEcr] varchar(15) NULL COLLATE NOCASE,
	[CodUm] varchar(3) NULL COLLATE NOCASE,
	[CodUmVen] varchar(3) NULL COLLATE NOCASE,
	[CodUmAcq] varchar(3) NULL COLLATE NOCASE,
	[CodUmPrzVen] varchar(3) NULL COLLATE NOCASE,
	[CodUmPrzAcq] varchar(3) NULL COLLATE NOCASE,
	[QtaConf] decimal(18, 6) NULL,
	[CodIva] varchar(5) NULL COLLATE NOCASE,
	[CodGMerc] varchar(5) NULL COLLATE NOCASE,
	[CodSGMerc] varchar(5) NULL COLLATE NOCASE,
	[CodRagr1] varchar(5) NULL COLLATE NOCASE,
	[CodRagr2] varchar(5) NULL COLLATE NOCASE,
	[CodRagr3] varchar(5) NULL COLLATE NOCASE,
	[CodRagr4] varchar(5) NULL COLLATE NOCASE,
	[CodRagr5] varchar(5) NULL COLLATE NOCASE,
	[CodClsSco] varchar(5) NULL COLLATE NOCASE,
	[CodClsProv] varchar(5) NULL COLLATE NOCASE,
	[CodClsRic] varchar(5) NULL COLLATE NOCASE,
	[Ubic1] varchar(20) NULL COLLATE NOCASE,
	[Ubic2] varchar(5) NULL COLLATE NOCASE,
	[Ubic3] varchar(5) NULL COLLATE NOCASE,
	[Esaur] bit NULL,
	[GesLotti] bit NULL,
	[GesKit] tinyint NULL,
	[GesMatr] tinyint NULL,
	[QtaScoMin] decimal(18, 6) NULL,
    [CodAlt] varchar(50) NULL COLLATE NOCASE,
	[CodCls] varchar(5) NULL COLLATE NOCASE,
	[QtaMinOrd] decimal(18, 6) NULL,
	[DepAli] varchar(1) NULL COLLATE NOCASE,
    [VisMob] bit NULL,
CONSTRAINT PK_Articoli PRIMARY KEY(
	[Az],
	[Cod]
)
)
";
		}}

		/// <summary>
		/// Columns follow the schema order; the third argument is false only for Az, Cod and Guid,
		/// the schema's NOT NULL columns.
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
				.AddColumn("Tipo", StorageType.Byte, true)
				.AddColumn("Des", StorageType.String, true)
				.AddColumn("DesAna", StorageType.String, true)
				.AddColumn("DesEcr", StorageType.String, true)
				.AddColumn("CodUm", StorageType.String, true)
				.AddColumn("CodUmVen", StorageType.String, true)
				.AddColumn("CodUmAcq", StorageType.String, true)
				.AddColumn("CodUmPrzVen", StorageType.String, true)
				.AddColumn("CodUmPrzAcq", StorageType.String, true)
				.AddColumn("QtaConf", StorageType.Decimal, true)
				.AddColumn("CodIva", StorageType.String, true)
				.AddColumn("CodGMerc", StorageType.String, true)
				.AddColumn("CodSGMerc", StorageType.String, true)
				.AddColumn("CodRagr1", StorageType.String, true)
				.AddColumn("CodRagr2", StorageType.String, true)
				.AddColumn("CodRagr3", StorageType.String, true)
				.AddColumn("CodRagr4", StorageType.String, true)
				.AddColumn("CodRagr5", StorageType.String, true)
				.AddColumn("CodClsSco", StorageType.String, true)
				.AddColumn("CodClsProv", StorageType.String, true)
				.AddColumn("CodClsRic", StorageType.String, true)
				.AddColumn("Ubic1", StorageType.String, true)
				.AddColumn("Ubic2", StorageType.String, true)
				.AddColumn("Ubic3", StorageType.String, true)
				.AddColumn("Esaur", StorageType.Boolean, true)
				.AddColumn("GesLotti", StorageType.Boolean, true)
				.AddColumn("GesKit", StorageType.Byte, true)
				.AddColumn("GesMatr", StorageType.Byte, true)
				.AddColumn("QtaScoMin", StorageType.Decimal, true)
				.AddColumn("CodAlt", StorageType.String, true)
				.AddColumn("CodCls", StorageType.String, true)
				.AddColumn("QtaMinOrd", StorageType.Decimal, true)
				.AddColumn("DepAli", StorageType.String, true)
				.AddColumn("VisMob", StorageType.Boolean, true);
		}

		/// <summary>
		/// No system-tracking trigger SQL is supplied for this table.
		/// </summary>
		protected override string[] SqlTriggersSysTrack { get { return null; } }

        public Articoli(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "Articoli")
        {
        }

		/// <summary>
		/// The session argument is not used. The angle-bracket tags are placeholders whose values
		/// the data select supplies, as InPartitionData does through RetrieveCustomTagsSqlValue. An
		/// item passes when StaRec is 0 or null, VisMob is 1, and one more condition holds:
		/// &lt;TBAGENTI_PARTID&gt;.CodClsArt is empty, or the item's CodCls is in the list, or the
		/// item has no CodCls.
		/// </summary>
		public static string GetSqlWhereInit(SyncSessionBase session)
		{
			string sqlWhere = @"coalesce(Articoli.StaRec, 0) = 0 and coalesce(Articoli.VisMob, 0) = 1 and (coalesce(<TBAGENTI_PARTID>.CodClsArt , '') = '' or  Articoli.CodCls IN <TBAGENTI_CODCLSART_LIST> or coalesce(Articoli.CodCls, '') = '')";
			return sqlWhere;
		}

        protected override void InitDataHolder(SyncSessionBase session)
        {
			// The same column set serves for publishing and for picking filter columns, so the
			// filter columns are always among the published ones.
			var publishedColumns = GetPublishedColumns(this.name);
			dataHolder.AddDataSelect(new DataSelectOne(this.name, Articoli.GetSqlWhereInit(session))
                {
                    PublishedColumns = publishedColumns,
                    FilterColumns = publishedColumns.GetColumns("CodCls", "StaRec", "Tipo", "VisMob"),
                });
        }

		protected override bool InPartitionData(string dataSelectName, Internal.Core.Data.Virtual.IKeyValuePair dataRow, SyncSessionBase session)
		{
			try
			{
				string codCls = dataRow.Field<string>("CodCls");
				DataSelect dataSelect = base.DataHolder.DataSelects[dataSelectName];
				// This is the same placeholder as in the SQL filter, resolved for this session to
				// list text such as ('A1','B2').
				string list_CodClsArt = dataSelect.RetrieveCustomTagsSqlValue("<TBAGENTI_CODCLSART_LIST>", session);

				// The class test below can only narrow this result, never widen it.
				var inPartitionData = base.InPartitionData(dataSelectName, dataRow, session) 
						&& dataRow.Field<byte>("StaRec") == 0			// Articoli cancellati
						&& dataRow.Field<bool>("VisMob");				// Visibile su mobile

				// The class test is skipped, and the row stays in, when CodCls is empty or "0" or
				// when the list is empty, '' or ('').
				if (inPartitionData
					&& !string.IsNullOrEmpty(codCls) && codCls != "0"		// Articolo senza classe merceologica, visibile da tutti
					&& !string.IsNullOrEmpty(list_CodClsArt) && list_CodClsArt != "''" && list_CodClsArt != "('')")  // Codice classe nel file dell'Agente
				{
					bool is_CodCls = false;
					// Example: ('A1', 'B2') loses its outer quote and parenthesis characters,
					// giving A1', 'B2. Splitting on comma, space and semicolon then yields A1', an
					// empty piece and 'B2.
					string[] array_CodCls = list_CodClsArt.Trim(new char[] { '\'', '(', ')' }).Split(new char[] { ',', ' ', ';' });
					for (int i = 0; i < array_CodCls.Length; i++)
					{
						string value2 = array_CodCls[i];
						// Empty pieces come from adjacent separators, such as a comma followed by
						// a space.
						if (string.IsNullOrEmpty(value2))
							continue;

						// Stripping the leftover quotes turns A1' into A1, which is compared to
						// CodCls ignoring case, so a1 matches.
						string myValue = value2.Trim(new char[] { '\'' });
						if(string.Compare(myValue, codCls, true) == 0)
						{
							is_CodCls = true;
							break;
						}
					}

					// A row whose class is missing from the list drops out, even though it passed
					// the earlier checks.
					inPartitionData &= is_CodCls;
				}

				return inPartitionData;
			}
			catch (Exception)
			{
				throw;
			}
		}
    }
}
