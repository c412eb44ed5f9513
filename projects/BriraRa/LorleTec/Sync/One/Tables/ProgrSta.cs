/*
 * Defines a synchronized table of stock and order totals per company, warehouse and article, keyed
 * by Az, CodMag and CodArt. The schema string creates the local table. InitDataHolder registers
 * one data select with two query forms and a shared where filter. InPartitionData rechecks each
 * row during initialization, so only rows with a nonzero quantity reach the base partition check.
 * SqlTriggersSysTrack returns null for this table.
 */
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Sync.Common;

namespace LorleTec.Sync.One.Tables
{
    public class ProgrSta : TableFileOne
    {
        #region Sql
  
		/// <summary>
		/// Guid is UNIQUE alongside the composite primary key, and text columns use NOCASE
		/// collation, so comparisons on them ignore case.
		/// </summary>
		protected override string SqlSchema
		{
			get
			{
                const string result = @"
CREATE TABLE [ProgrSta](
	[Az] smallint NOT NULL,
	[CodMag] int NOT NULL,
	[CodArt] varchar(20) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Esis] decimal(18, 6) NULL,
	[TotOrdVen] decimal(18, 6) NULL,
	[TotOrdAcq] decimal(18, 6) NULL,
	[ArtEsisDisp] decimal(18, 6) NULL,
CONSTRAINT PK_ProgrSta PRIMARY KEY(
	[Az],
	[CodMag],
	[CodArt]
)
)
";
                return result;
            }
        }

        /// <summary>
        /// Type and nullability follow the schema: the four key and identity columns are
        /// non-nullable and the rest are nullable. The dataSelect argument is handed to DataColumns
        /// unchanged.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            return new DataColumns(dataSelect)    
                .AddColumn("Az", StorageType.Int16, false)
                .AddColumn("CodMag", StorageType.Int32, false)
                .AddColumn("CodArt", StorageType.String, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, true)
                .AddColumn("VerRec", StorageType.Int64, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
				.AddColumn("Esis", StorageType.Decimal, true)
				.AddColumn("TotOrdVen", StorageType.Decimal, true)
				.AddColumn("TotOrdAcq", StorageType.Decimal, true)
				.AddColumn("ArtEsisDisp", StorageType.Decimal, true)
				;
        }
        
        protected override string[] SqlTriggersSysTrack
        {
            get { return null; }
        }

        #endregion Sql

        #region Constructors

    	/// <summary>
    	/// Delegates to the two-argument constructor with a null parent group.
    	/// </summary>
    	public ProgrSta(SyncSessionBase session)
			: this(session, null)
        {
        }

		/// <summary>
		/// Besides the table name, passes Articoli and TbMag, the two tables that the queries below
		/// join.
		/// </summary>
		public ProgrSta(SyncSessionBase session, TableFilesGroup parentGroup)
			: base(session, parentGroup, "ProgrSta", "Articoli", "TbMag")
		{
		}

		#endregion Constructors

        #region Overridden properties

		protected override void InitDataHolder(SyncSessionBase session)
		{
			string whereCondition = "";
			// A row qualifies when any of the four quantities is nonzero, its warehouse has VisMob
			// equal to 1 (a null VisMob counts as 0), and it matches the article condition built
			// by Articoli.
			whereCondition += "(<TABLENAME>.Esis <> 0 or <TABLENAME>.TotOrdVen <> 0 or <TABLENAME>.TotOrdAcq <> 0 or <TABLENAME>.ArtEsisDisp <> 0) ";
		    whereCondition += "and coalesce(TbMag.VisMob, 0) = 1 ";
		    whereCondition += "and (" + Articoli.GetSqlWhereInit(session) + ")";

            string dataSelectJoinView_M;
            string dataSelectJoinView_A;

		    // This form starts from SysSyncData and left joins outward, so tracking entries with
		    // ids above the previous sync id and up to the maximum are read in id order even when
		    // no matching ProgrSta row exists.
		    dataSelectJoinView_M = "from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid";
		    dataSelectJoinView_M += " left join Articoli on Articoli.Az = <TABLENAME>.Az and Articoli.Cod = <TABLENAME>.CodArt left join TbMag on TbMag.Az = <TABLENAME>.Az and TbMag.Cod = <TABLENAME>.CodMag";
		    dataSelectJoinView_M += " where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID>";
		    dataSelectJoinView_M += " order by SysSyncData.id";

		    // This form reads the table directly with inner joins, so rows without a matching
		    // article or warehouse are dropped.
		    dataSelectJoinView_A = "from <TABLENAME>";
		    dataSelectJoinView_A += " inner join Articoli on Articoli.Az = <TABLENAME>.Az and Articoli.Cod = <TABLENAME>.CodArt";
		    dataSelectJoinView_A += " inner join TbMag on TbMag.Az = <TABLENAME>.Az and TbMag.Cod = <TABLENAME>.CodMag";
		    dataSelectJoinView_A += " where <TABLENAME>.Az = <FILTER_PUBID>";

		    DataColumns publishedColumns = GetPublishedColumns("ProgrSta");
            // The four quantity columns are passed as the filter columns.
            dataHolder.AddDataSelect(new DataSelectOne(name, dataSelectJoinView_M, dataSelectJoinView_A, whereCondition) 
            {
                PublishedColumns = publishedColumns,
                FilterColumns = publishedColumns.GetColumns("Esis", "TotOrdVen", "TotOrdAcq", "ArtEsisDisp"),
            });
		}

        protected override bool InPartitionData(string dataSelectName, IKeyValuePair dataRow, SyncSessionBase session)
        {
		    // Outside initialization the test is simply true. During initialization the inner
		    // !session.IsInit is always false, so a row passes only if a quantity is nonzero. For
		    // example, Esis 0 with TotOrdVen 5 passes, while all four at 0 is rejected.
		    bool regTestInizializzazione = ((session.IsInit) 
                                    ? (!session.IsInit || (dataRow.Field<decimal>("Esis") != 0 || dataRow.Field<decimal>("TotOrdVen") != 0 || dataRow.Field<decimal>("TotOrdAcq") != 0 || dataRow.Field<decimal>("ArtEsisDisp") != 0)) 
                                    : true);

		    return (regTestInizializzazione && base.InPartitionData(dataSelectName, dataRow, session));
		}
	
		#endregion Overridden properties
    }
}
