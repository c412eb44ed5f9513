/*
 * Describes the ScontiGrp table for sync: its schema, its published columns, and the date window
 * that decides which rows go to the device. The window is written twice, once as SQL for
 * DataSelectOne and once in InPartitionData for single rows, and both use the same bounds. Each
 * method takes today's date anew when called.
 */
namespace LorleTec.Sync.One.Tables {
    using global::LorleTec.Core;
    using global::LorleTec.Internal.Core.Data;
    using global::LorleTec.Internal.Core.Data.DatabaseSchema;
    using global::LorleTec.Internal.Core.Data.Virtual;
    using global::LorleTec.Internal.Core.Extensions;
    using global::LorleTec.Sync.Common;
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Data;
    using global::System.Globalization;

    public class ScontiGrp : TableFileOne {
        /// <summary>
        /// Unlike the other tables here, no name array is passed to the base constructor.
        /// </summary>
        public ScontiGrp(SyncSessionBase session, TableFilesGroup parentGroup) : base(session, parentGroup, "ScontiGrp") {
        }
        protected override void InitDataHolder(SyncSessionBase session) {
            DateTime dtmLimit = DateTime.Now.Date;
            // Keeps rows whose validity overlaps today through today plus 30 days. A row ending
            // yesterday fails, one starting 31 days ahead fails, and one running from last month
            // to next week passes.
            string whereMobile = String.Format("(<TABLENAME>.AData >= {0} and <TABLENAME>.DaData <= {1})", dtmLimit.ToSql(), dtmLimit.AddDays(30).ToSql());
            DataColumns dataColumns = GetPublishedColumns("ScontiGrp");
            // Only the name and the where clause are given. FilterColumns lists DaData and AData,
            // the columns that clause reads.
            dataHolder.AddDataSelect(new DataSelectOne(name, whereMobile) { PublishedColumns = dataColumns, FilterColumns = dataColumns.GetColumns(new string[]{"DaData", "AData"}) });
        }
        protected override bool InPartitionData(string dataSelectName, IKeyValuePair dataRow, SyncSessionBase session) {
            DateTime dtmLimit = DateTime.Now.Date;
            // Same bounds as the SQL filter, inclusive at both ends: AData equal to today passes,
            // and DaData equal to today plus 30 days passes.
            return base.InPartitionData(dataSelectName, dataRow, session) && dataRow.Field<DateTime>("AData") >= dtmLimit && dataRow.Field<DateTime>("DaData") <= dtmLimit.AddDays(30);
        }
        /// <summary>
        /// The key spans range bounds for the GMerc and SGMerc codes along with the dates and the
        /// quantity threshold AQta, so one Cod can hold many discount rows.
        /// </summary>
        protected override string SqlSchema { get {
            const string sql = @"
CREATE TABLE [ScontiGrp](
	[Az] smallint NOT NULL,
	[Cod] varchar(3) NOT NULL COLLATE NOCASE,
	[DaData] datetime NOT NULL,
	[AData] datetime NOT NULL,
	[AQta] decimal(18, 6) NOT NULL,
	[DaCodGMerc] varchar(5) NOT NULL COLLATE NOCASE,
	[ACodGMerc] varchar(5) NOT NULL COLLATE NOCASE,
	[DaCodSGMerc] varchar(5) NOT NULL COLLATE NOCASE,
	[ACodSGMerc] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Sco1] decimal(8, 4) NULL,
	[Sco2] decimal(8, 4) NULL,
	[Sco3] decimal(8, 4) NULL,
	[Sco4] decimal(8, 4) NULL,
	[Sco5] decimal(8, 4) NULL,
	[Sco6] decimal(8, 4) NULL,
	[CodPromo] varchar(5) NULL COLLATE NOCASE,
CONSTRAINT PK_ScontiGrp PRIMARY KEY(
	[Az],
	[Cod],
	[DaData],
	[AData],
	[AQta],
	[DaCodGMerc],
	[ACodGMerc],
	[DaCodSGMerc],
	[ACodSGMerc]
)
)
";
            return sql;
        }}
        /// <summary>
        /// AQta and the six discounts Sco1 to Sco6 are decimal in the schema but published as
        /// Float.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect) {
            return new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.SmallInt, false)
                .AddColumn("Cod", StorageType.String, false)
                .AddColumn("DaData", StorageType.DateTime, false)
                .AddColumn("AData", StorageType.DateTime, false)
                .AddColumn("AQta", StorageType.Float, false)
                .AddColumn("DaCodGMerc", StorageType.String, false)
                .AddColumn("ACodGMerc", StorageType.String, false)
                .AddColumn("DaCodSGMerc", StorageType.String, false)
                .AddColumn("ACodSGMerc", StorageType.String, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.TinyInt, true)
                .AddColumn("VerRec", StorageType.BigInt, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
                .AddColumn("Sco1", StorageType.Float, true)
                .AddColumn("Sco2", StorageType.Float, true)
                .AddColumn("Sco3", StorageType.Float, true)
                .AddColumn("Sco4", StorageType.Float, true)
                .AddColumn("Sco5", StorageType.Float, true)
                .AddColumn("Sco6", StorageType.Float, true)
                .AddColumn("CodPromo", StorageType.String, true);
        }
        /// <summary>
        /// Returns null, as the other tables in these files do.
        /// </summary>
        protected override string[] SqlTriggersSysTrack { get { return null;}}
    }
}
