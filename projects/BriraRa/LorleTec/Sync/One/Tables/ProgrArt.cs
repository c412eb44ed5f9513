using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Sync.Common;

namespace LorleTec.Sync.One.Tables
{
    /// <summary>
    /// Progressivi degli articoli kept by the head office: last and average cost and the delivery
    /// date of the pending purchase order, per article. The device reads them for the purchase
    /// value of a document row. A device gets the rows of the articles it receives (the Articoli
    /// rule, through the join).
    /// </summary>
    public class ProgrArt : TableFileOne
    {
        #region Sql

		protected override string SqlSchema
		{
			get
			{
                // Key is company and article; Guid is separately unique because sync tracking rows
                // match on it (SysSyncData.GuidRec).
                const string result = @"
CREATE TABLE [ProgrArt](
	[Az] smallint NOT NULL,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[CostUlt] decimal(18, 6) NULL,
	[CostMed] decimal(18, 6) NULL,
	[OAPDataCons] datetime NULL,
CONSTRAINT PK_ProgrArt PRIMARY KEY(
	[Az],
	[CodArt]
)
)
";
                return result;
            }
        }

        /// <summary>
        /// The nullability flags mirror the NOT NULL and NULL columns in SqlSchema, so keep both
        /// lists in step.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            return new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.Int16, false)
                .AddColumn("CodArt", StorageType.String, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, true)
                .AddColumn("VerRec", StorageType.Int64, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
				.AddColumn("CostUlt", StorageType.Decimal, true)
				.AddColumn("CostMed", StorageType.Decimal, true)
				.AddColumn("OAPDataCons", StorageType.DateTime, true)
				;
        }

        protected override string[] SqlTriggersSysTrack
        {
            get { return null; }
        }

        #endregion Sql

        #region Constructors

    	public ProgrArt(SyncSessionBase session)
			: this(session, null)
        {
        }

		public ProgrArt(SyncSessionBase session, TableFilesGroup parentGroup)
			: base(session, parentGroup, "ProgrArt", "Articoli")
		{
		}

		#endregion Constructors

        #region Overridden properties

		protected override void InitDataHolder(SyncSessionBase session)
		{
		    // Change query: tracking entries after the previous sync id, up to and including the
		    // max id. The left join keeps entries whose row or article no longer exists.
		    string dataSelectJoinView_M = "from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid";
		    dataSelectJoinView_M += " left join Articoli on Articoli.Az = <TABLENAME>.Az and Articoli.Cod = <TABLENAME>.CodArt";
		    dataSelectJoinView_M += " where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID>";
		    dataSelectJoinView_M += " order by SysSyncData.id";

		    // Full query: the inner join drops rows whose article has no matching record.
		    string dataSelectJoinView_A = "from <TABLENAME>";
		    dataSelectJoinView_A += " inner join Articoli on Articoli.Az = <TABLENAME>.Az and Articoli.Cod = <TABLENAME>.CodArt";
		    dataSelectJoinView_A += " where <TABLENAME>.Az = <FILTER_PUBID>";

		    // The partition is the article's: the Articoli dependency judges the changed rows.
            dataHolder.AddDataSelect(new DataSelectOne(name, dataSelectJoinView_M, dataSelectJoinView_A, Articoli.GetSqlWhereInit(session))
            {
                PublishedColumns = GetPublishedColumns("ProgrArt"),
            });
		}

		#endregion Overridden properties
    }
}
