using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Sync.Common;

namespace LorleTec.Sync.One.Tables
{
    /// <summary>
    /// Progressivi dei clienti kept by the head office: DDT to invoice and paid, exposure, credit
    /// line and the monthly figures for returns, per customer and destination. The device reads
    /// them beside its own ProgrAnagTmp, which holds the same figures for what it did since the
    /// last upload. A device gets the rows of the customers it receives (the Anag rule, through the
    /// join).
    /// </summary>
    public class ProgrAnag : TableFileOne
    {
        #region Sql

		protected override string SqlSchema
		{
			get
			{
                // Key is company, customer and destination (empty for the customer itself), as in
                // the device's ProgrAnagTmp; Guid is separately unique because sync tracking rows
                // match on it (SysSyncData.GuidRec).
                const string result = @"
CREATE TABLE [ProgrAnag](
	[Az] smallint NOT NULL,
	[AnaTipo] varchar(1) NOT NULL COLLATE NOCASE,
	[AnaCod] int NOT NULL,
	[CodDest] varchar(10) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[TotBVDaFat] decimal(18, 2) NULL,
	[TotBVImpPag] decimal(18, 2) NULL,
	[TotEsp] decimal(18, 2) NULL,
	[TotFatImpPag] decimal(18, 2) NULL,
	[TotRDScadImpPag] decimal(18, 2) NULL,
	[TotInsImpPag] decimal(18, 2) NULL,
	[ResMeseRif] int NULL,
	[ResTotFatPrec] decimal(18, 2) NULL,
	[ResTotBVDaFatPrec] decimal(18, 2) NULL,
	[ResTotFat] decimal(18, 2) NULL,
	[ResTotBVDaFat] decimal(18, 2) NULL,
	[ResUti] decimal(18, 2) NULL,
	[FidoCon] decimal(18, 2) NULL,
	[FidoRes] decimal(18, 2) NULL,
CONSTRAINT PK_ProgrAnag PRIMARY KEY(
	[Az],
	[AnaTipo],
	[AnaCod],
	[CodDest]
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
                .AddColumn("AnaTipo", StorageType.String, false)
                .AddColumn("AnaCod", StorageType.Int32, false)
                .AddColumn("CodDest", StorageType.String, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, true)
                .AddColumn("VerRec", StorageType.Int64, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
				.AddColumn("TotBVDaFat", StorageType.Decimal, true)
				.AddColumn("TotBVImpPag", StorageType.Decimal, true)
				.AddColumn("TotEsp", StorageType.Decimal, true)
				.AddColumn("TotFatImpPag", StorageType.Decimal, true)
				.AddColumn("TotRDScadImpPag", StorageType.Decimal, true)
				.AddColumn("TotInsImpPag", StorageType.Decimal, true)
				.AddColumn("ResMeseRif", StorageType.Int32, true)
				.AddColumn("ResTotFatPrec", StorageType.Decimal, true)
				.AddColumn("ResTotBVDaFatPrec", StorageType.Decimal, true)
				.AddColumn("ResTotFat", StorageType.Decimal, true)
				.AddColumn("ResTotBVDaFat", StorageType.Decimal, true)
				.AddColumn("ResUti", StorageType.Decimal, true)
				.AddColumn("FidoCon", StorageType.Decimal, true)
				.AddColumn("FidoRes", StorageType.Decimal, true)
				;
        }

        protected override string[] SqlTriggersSysTrack
        {
            get { return null; }
        }

        #endregion Sql

        #region Constructors

    	public ProgrAnag(SyncSessionBase session)
			: this(session, null)
        {
        }

		public ProgrAnag(SyncSessionBase session, TableFilesGroup parentGroup)
			: base(session, parentGroup, "ProgrAnag", "Anag")
		{
		}

		#endregion Constructors

        #region Overridden properties

		protected override void InitDataHolder(SyncSessionBase session)
		{
		    // Change query: tracking entries after the previous sync id, up to and including the
		    // max id. The left join keeps entries whose row or customer no longer exists.
		    string dataSelectJoinView_M = "from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid";
		    dataSelectJoinView_M += " left join Anag on Anag.Az = <TABLENAME>.Az and Anag.Tipo = <TABLENAME>.AnaTipo and Anag.Cod = <TABLENAME>.AnaCod";
		    dataSelectJoinView_M += " where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID>";
		    dataSelectJoinView_M += " order by SysSyncData.id";

		    // Full query: the inner join drops rows whose customer has no matching record.
		    string dataSelectJoinView_A = "from <TABLENAME>";
		    dataSelectJoinView_A += " inner join Anag on Anag.Az = <TABLENAME>.Az and Anag.Tipo = <TABLENAME>.AnaTipo and Anag.Cod = <TABLENAME>.AnaCod";
		    dataSelectJoinView_A += " where <TABLENAME>.Az = <FILTER_PUBID>";

		    // The partition is the customer's: the Anag dependency judges the changed rows.
            dataHolder.AddDataSelect(new DataSelectOne(name, dataSelectJoinView_M, dataSelectJoinView_A, Anag.GetSqlWhereInit(session))
            {
                PublishedColumns = GetPublishedColumns("ProgrAnag"),
            });
		}

		#endregion Overridden properties
    }
}
