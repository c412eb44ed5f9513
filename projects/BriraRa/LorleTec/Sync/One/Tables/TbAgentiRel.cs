/*
 * Describes a table of parent/child agent code pairs. A row belongs to the session's partition
 * when either code equals the partition id. The SQL form compares both columns with the
 * <FILTER_PARTID> tag, and InPartitionData repeats the check in memory against session.DataPartId,
 * ignoring case.
 */
using LorleTec.Sync.Common;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Internal.Core.Data;
using DatabaseSchema = LorleTec.Internal.Core.Data.DatabaseSchema;

namespace LorleTec.Sync.One.Tables
{

    public class TbAgentiRel : TableFileOne
    {
		/// <summary>
		/// The key Az, CodPadre, CodFiglio allows each parent/child pair once per Az value.
		/// </summary>
		protected override string SqlSchema {
			get {
				string text = @"
CREATE TABLE [TbAgentiRel](
	[Az] smallint NOT NULL,
	[CodPadre] varchar(5) NOT NULL COLLATE NOCASE,
	[CodFiglio] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
CONSTRAINT PK_TbAgentiRel PRIMARY KEY(
	[Az],
	[CodPadre],
	[CodFiglio]
)
)
";
				return text;
			}
		}

		/// <summary>
		/// The entries mirror the schema. Only the six audit and status columns are flagged
		/// nullable.
		/// </summary>
		protected DataColumns GetPublishedColumns (string dataSelect)
		{
			return new LorleTec.Sync.Common.DataColumns(dataSelect)
                    .AddColumn("Az", DatabaseSchema.StorageType.Int16,false)
                    .AddColumn("CodPadre", DatabaseSchema.StorageType.String,false)
                    .AddColumn("CodFiglio", DatabaseSchema.StorageType.String,false)
                    .AddColumn("Guid", DatabaseSchema.StorageType.Guid,false)
                    .AddColumn("StaRec", DatabaseSchema.StorageType.Byte,true)
                    .AddColumn("VerRec", DatabaseSchema.StorageType.Long,true)
                    .AddColumn("DataIns", DatabaseSchema.StorageType.DateTime,true)
                    .AddColumn("DataMod", DatabaseSchema.StorageType.DateTime,true)
                    .AddColumn("UidIns", DatabaseSchema.StorageType.String,true)
                    .AddColumn("UidMod", DatabaseSchema.StorageType.String,true);
		}

		protected override string[] SqlTriggersSysTrack{
			get{
				return null;
			}
		}

		public TbAgentiRel(LorleTec.Sync.Common.SyncSessionBase session, LorleTec.Sync.Common.TableFilesGroup parentGroup)
			: base(session, parentGroup, "TbAgentiRel")
		{

		}

		protected override void InitDataHolder(LorleTec.Sync.Common.SyncSessionBase session)
		{
			// The OR keeps relations where the session's agent is on either side. For example,
			// with partition A01, both A01→B02 and X09→A01 are synced.
			string sqlWhereText = "(<TABLENAME>.CodPadre = <FILTER_PARTID> OR <TABLENAME>.CodFiglio = <FILTER_PARTID>)";
			DataColumns publishedColumns = GetPublishedColumns("TbAgentiRel");
			// FilterColumns lists both code columns because either one can satisfy the where text.
			this.dataHolder.AddDataSelect(new DataSelectOne(this.name, sqlWhereText){ PublishedColumns=publishedColumns,
                FilterColumns = publishedColumns.GetColumns(new string[] { "CodPadre", "CodFiglio" })});
		}

		protected override bool InPartitionData(string dataSelectName, LorleTec.Internal.Core.Data.Virtual.IKeyValuePair dataRow, LorleTec.Sync.Common.SyncSessionBase session)
		{
			// string.Compare with ignoreCase true makes "a01" match "A01". The base check must
			// also pass.
			return base.InPartitionData(dataSelectName, dataRow, session) && (string.Compare(dataRow.Field<string>("CodPadre"), session.DataPartId, true) == 0 || string.Compare(dataRow.Field<string>("CodFiglio"), session.DataPartId, true) == 0);
		}
    }

}
