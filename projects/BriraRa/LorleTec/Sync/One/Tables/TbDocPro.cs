/*
 * Describes a document-type table keyed by Az and Cod, and the columns it publishes. A row belongs
 * to a partition when its CodClsDocPro equals the value resolved from
 * <TBAGENTI_PARTID>.CodClsDocPro for the session, or when the row has no class at all.
 * InitDataHolder expresses this as SQL, and InPartitionData checks one row by resolving the same
 * tag expression to SQL text and comparing it as a whole with the row's quoted value. No sys-track
 * trigger statements are supplied.
 */
using LorleTec.Internal.Core.Extensions;

namespace LorleTec.Sync.One.Tables
{
	public class TbDocPro : TableFileOne
	{
		public TbDocPro(LorleTec.Sync.Common.SyncSessionBase session, LorleTec.Sync.Common.TableFilesGroup parentGroup)
			: base(session, parentGroup, "TbDocPro")
		{

		}

		protected override void InitDataHolder(LorleTec.Sync.Common.SyncSessionBase session)
		{
			// coalesce treats NULL and the empty string alike. A row with no class therefore
			// passes this condition for every partition, while a row with a class passes only for
			// a partition whose resolved class matches.
			string sqlWhereText = "(<TBAGENTI_PARTID>.CodClsDocPro = <TABLENAME>.CodClsDocPro or coalesce(<TABLENAME>.CodClsDocPro, '') = '')";
			LorleTec.Sync.Common.DataColumns publishedColumns = GetPublishedColumns("TbDocPro");
			// FilterColumns holds only CodClsDocPro, the one column of this table the where text
			// reads.
			this.dataHolder.AddDataSelect(new DataSelectOne(this.name, sqlWhereText)
			{
				PublishedColumns = publishedColumns,
				FilterColumns = publishedColumns.GetColumns(new string[] { "CodClsDocPro" })
			});
		}

		protected override bool InPartitionData(string dataSelectName, LorleTec.Internal.Core.Data.Virtual.IKeyValuePair dataRow, LorleTec.Sync.Common.SyncSessionBase session)
		{
			LorleTec.Sync.Common.DataSelect dataSelect = this.DataHolder.DataSelects[dataSelectName];
			// The whole tag expression, including the column suffix, is resolved to SQL text. That
			// text is then compared as a complete string, not searched as a list.
			string clsDocFilter = dataSelect.RetrieveCustomTagsSqlValue("<TBAGENTI_PARTID>.CodClsDocPro", session);
			// This can be null or empty, because the schema allows NULL here.
			string clsDocValue = dataRow.Field<string>("CodClsDocPro");

			// The base check runs first. For example, if the filter resolves to 'CL1' and the row
			// holds cl1, then 'cl1' equals it when case is ignored and the row is kept. A null or
			// empty value is caught by IsNullOrEmpty, because wrapping null in quotes gives '' and
			// would not match the filter.
			return base.InPartitionData(dataSelectName, dataRow, session) && (string.Compare(clsDocFilter, "'" + clsDocValue + "'", true) == 0 || string.IsNullOrEmpty(clsDocValue));
		}

		/// <summary>
		/// Only Az and Cod form the key. CodClsDocPro, which drives the partition, is nullable, and
		/// that is why the empty-class case exists.
		/// </summary>
		protected override string SqlSchema
		{
			get
			{
				var text = @"
CREATE TABLE [TbDocPro](
	[Az] smallint NOT NULL,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[DocTipo] char(2) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[CodCau] varchar(5) NULL COLLATE NOCASE,
	[CodMag] int NULL,
	[CodMagContr] int NULL,
	[CodExt] varchar(5) NULL COLLATE NOCASE,
	[AnaTipo] varchar(1) NULL COLLATE NOCASE,
	[AnaCod] int NULL,
	[CodCauTra] varchar(5) NULL COLLATE NOCASE,
	[CodClsDocPro] varchar(5) NULL COLLATE NOCASE,
	[CodPag] varchar(5) NULL COLLATE NOCASE,
	[StamPrz] bit NULL,
	[StamTot] bit NULL,
	[StamSitCF] bit NULL,
CONSTRAINT PK_TbDocPro PRIMARY KEY(
	[Az],
	[Cod]
)
)
";
				return text;
			}
		}

		/// <summary>
		/// There are twenty-three entries in schema order, with storage types matching the SQL
		/// types: bit columns map to Boolean and char(2) maps to String. Everything after Guid is
		/// flagged nullable, as in the schema.
		/// </summary>
		protected LorleTec.Sync.Common.DataColumns GetPublishedColumns(string dataSelect)
		{
			LorleTec.Sync.Common.DataColumns texts = new LorleTec.Sync.Common.DataColumns(dataSelect);
			return texts
				.AddColumn("Az", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Int16, false)
				.AddColumn("Cod", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String, false)
				.AddColumn("Guid", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Guid, false)
				.AddColumn("StaRec", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Byte, true)
				.AddColumn("VerRec", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Long, true)
				.AddColumn("DataIns", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.DateTime, true)
				.AddColumn("DataMod", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.DateTime, true)
				.AddColumn("UidIns", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String, true)
				.AddColumn("UidMod", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String, true)
				.AddColumn("DocTipo", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String, true)
				.AddColumn("Des", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String, true)
				.AddColumn("CodCau", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String, true)
				.AddColumn("CodMag", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Int32, true)
				.AddColumn("CodMagContr", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Int32, true)
				.AddColumn("CodExt", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String, true)
				.AddColumn("AnaTipo", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String, true)
				.AddColumn("AnaCod", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Int32, true)
				.AddColumn("CodCauTra", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String, true)
				.AddColumn("CodClsDocPro", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String, true)
				.AddColumn("CodPag", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.String, true)
				.AddColumn("StamPrz", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Boolean, true)
				.AddColumn("StamTot", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Boolean, true)
				.AddColumn("StamSitCF", LorleTec.Internal.Core.Data.DatabaseSchema.StorageType.Boolean, true)
				;
		}

		/// <summary>
		/// Returning null gives this table no sys-track trigger statements.
		/// </summary>
		protected override string[] SqlTriggersSysTrack => null;
	}

}
