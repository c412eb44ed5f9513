/*
 * Publishes the TbSGMerc table, restricted to rows whose VisMob flag is set. InitDataHolder gives
 * its single data select the SQL condition on VisMob and names VisMob as the filter column.
 * InPartitionData applies the same test to one row after the base check. SqlSchema creates the
 * table keyed by Az, CodGru and Cod, and GetPublishedColumns lists its twelve columns.
 */
using System;
using LorleTec.Sync.Common;
using LorleTec.Sync.Common.Enums;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Internal.Core.Data.Virtual;

namespace LorleTec.Sync.One.Tables
{
    public class TbSGMerc : TableFileOne 
    {
        public TbSGMerc(SyncSessionBase session, TableFilesGroup parentGroup) :
            base(session, parentGroup, "TbSGMerc")
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
            DataColumns publishedColumns = GetPublishedColumns("TbSGMerc");

            this.dataHolder.AddDataSelect(
                new DataSelectOne(this.name, "coalesce(VisMob, 0) = 1")
                {
                    PublishedColumns = publishedColumns,
                    FilterColumns = publishedColumns.GetColumns("VisMob"),
                });
        }
        protected override bool InPartitionData(string dataSelectName, IKeyValuePair row, SyncSessionBase session)
        {
            // The && short-circuits, so VisMob is read only when the base check passes. This test
            // must agree with the SQL condition above.
            return base.InPartitionData(dataSelectName, row, session) && row.Field<bool>("VisMob");
        }

        #region SQL Statements

        override protected string SqlSchema
        {
            get
            {
                // VisMob is declared as a nullable bit, which is why the filter wraps it in
                // coalesce.
                return @"
CREATE TABLE [TbSGMerc](
	[Az] smallint NOT NULL,
	[CodGru] varchar(5) NOT NULL COLLATE NOCASE,
	[Cod] varchar(5) NOT NULL COLLATE NOCASE,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
    [VisMob] bit NULL,
CONSTRAINT PK_TbSGMerc PRIMARY KEY(
	[Az],
	[CodGru],
	[Cod]
)
)
";
            }
        }
        
        /// <summary>
        /// The twelve columns match the schema. Az, CodGru, Cod and Guid are marked non-nullable,
        /// and VisMob is published as Boolean.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            DataColumns ret = new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.Int16, false)
                .AddColumn("CodGru", StorageType.String, false)
                .AddColumn("Cod", StorageType.String, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, true)
                .AddColumn("VerRec", StorageType.Int64, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
                .AddColumn("Des", StorageType.String, true)
                .AddColumn("VisMob", StorageType.Boolean, true);

            return ret;
        }


        override protected string[] SqlTriggersSysTrack
        {
            get
            {
                return null;
            }
        }
        #endregion
    }
}
