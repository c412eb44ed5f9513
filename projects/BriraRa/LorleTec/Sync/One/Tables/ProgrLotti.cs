/*
 * Defines the ProgrLotti sync table: its CREATE TABLE text, the matching list of published
 * columns, and the queries used to read it. InitDataHolder registers two queries: a package query
 * that reads change records from SysSyncData within an id range, and an init query that loads the
 * table in full. Both are joined to Articoli and TbMag. A row is kept only when Esis is positive,
 * which the filter string and InPartitionData both check.
 */
using System;

using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Sync.Common;

namespace LorleTec.Sync.One.Tables
{
    public class ProgrLotti : TableFileOne
    {
        #region Define Schema

        protected override string SqlSchema
        {
            get
            {
                // The primary key is the four-part key (Az, CodMag, CodArt, CodLotto), while Guid
                // is separately unique; Guid is the column the package query matches against
                // SysSyncData.GuidRec.
                return "\r\nCREATE TABLE [ProgrLotti](\r\n" +
                       "\t[Az] smallint NOT NULL,\r\n" +
                       "\t[CodMag] int NOT NULL,\r\n" +
                       "\t[CodArt] varchar(20) NOT NULL COLLATE NOCASE,\r\n" +
                       "\t[CodLotto] varchar(20) NOT NULL COLLATE NOCASE,\r\n" +
                       "\t[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,\r\n" +
                       "\t[StaRec] tinyint NULL,\r\n" +
                       "    [VerRec] bigint NULL,\r\n" +
                       "\t[DataIns] datetime NULL,\r\n" +
                       "\t[DataMod] datetime NULL,\r\n" +
                       "\t[UidIns] varchar(20) NULL COLLATE NOCASE,\r\n" +
                       "\t[UidMod] varchar(20) NULL COLLATE NOCASE,\r\n" +
                       "\t[Esis] decimal(18, 6) NULL,\r\n" +
                       "CONSTRAINT PK_ProgrLotti PRIMARY KEY(\r\n" +
                       "\t[Az],\r\n" +
                       "\t[CodMag],\r\n" +
                       "\t[CodArt],\r\n" +
                       "\t[CodLotto]\r\n" +
                       ")\r\n" +
                       ")\r\n";
            }
        }

        /// <summary>
        /// Mirrors SqlSchema column by column, with false for the NOT NULL columns, so the two must
        /// change together.
        /// </summary>
        protected DataColumns GetPublishedColumns( string dataSelect )
        {
            return new DataColumns( dataSelect )

                .AddColumn( "Az", StorageType.SmallInt, false )
                .AddColumn( "CodMag", StorageType.Int, false )
                .AddColumn( "CodArt", StorageType.VarChar, false )
                .AddColumn( "CodLotto", StorageType.VarChar, false )
                .AddColumn( "Guid", StorageType.Guid, false )
                .AddColumn( "StaRec", StorageType.TinyInt, true )
                .AddColumn( "VerRec", StorageType.BigInt, true )
                .AddColumn( "DataIns", StorageType.DateTime, true )
                .AddColumn( "DataMod", StorageType.DateTime, true )
                .AddColumn( "UidIns", StorageType.VarChar, true )
                .AddColumn( "UidMod", StorageType.VarChar, true )
                .AddColumn( "Esis", StorageType.Decimal, true );

        }
        /// <summary>
        /// Returns null, so this table supplies no trigger statements.
        /// </summary>
        protected override string[] SqlTriggersSysTrack { get { return null; } }

        #endregion

        #region Constructor

        /// <summary>
        /// Chains to the two-argument constructor with no parent group.
        /// </summary>
        public ProgrLotti( SyncSessionBase session )
            : this( session, null )
        {
        }

        /// <summary>
        /// Passes "Articoli" and "TbMag", the same tables the queries below join to.
        /// </summary>
        public ProgrLotti( SyncSessionBase session, TableFilesGroup parentGroup )
            : base( session, parentGroup, "ProgrLotti", "Articoli", "TbMag" )
        {
        }

        #endregion

        #region Inherits

        protected override void InitDataHolder( SyncSessionBase session )
        {
            // Combines the positive-Esis test with the where clause Articoli builds for the
            // session, so a lot with Esis 0 is filtered out even if its article qualifies.
            string filterSelect = "<TABLENAME>.Esis > 0 and (" + Articoli.GetSqlWhereInit( session ) + ")";

            // Left joins keep change records whose ProgrLotti row no longer exists, returning them
            // with null columns. Ordering by SysSyncData.id replays changes in sequence, and with
            // a previous id of 100 and a maximum of 250, records 101 through 250 are read.
            string sqlPackageSelect = "from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid " +
                                      "left join Articoli on Articoli.Az = <TABLENAME>.Az and Articoli.Cod = <TABLENAME>.CodArt " +
                                      "left join TbMag on TbMag.Az = <TABLENAME>.Az and TbMag.Cod = <TABLENAME>.CodMag " +
                                      "where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> " +
                                      "order by SysSyncData.id";

            // Inner joins here load only lots whose article and warehouse both exist for the same
            // Az.
            string sqlInitSelect = "from <TABLENAME> " +
                                   "inner join Articoli on Articoli.Az = <TABLENAME>.Az and Articoli.Cod = <TABLENAME>.CodArt " +
                                   "inner join TbMag on TbMag.Az = <TABLENAME>.Az and TbMag.Cod = <TABLENAME>.CodMag " +
                                   "where <TABLENAME>.Az = <FILTER_PUBID>";

            DataColumns columns = GetPublishedColumns( "ProgrLotti" );

            // FilterColumns holds just Esis, the column the filter string tests.
            dataHolder.AddDataSelect( new DataSelectOne( name, sqlPackageSelect, sqlInitSelect, filterSelect )
            {
                PublishedColumns = columns,
                FilterColumns = columns.GetColumns( "Esis" )
            } );
        }

        protected override bool InPartitionData( string dataSelectName, IKeyValuePair dataRow, SyncSessionBase session )
        {
            // A row needs both the base partition check and Esis above zero, so Esis of 0 or -2 is
            // rejected even when the base accepts it.
            return base.InPartitionData( dataSelectName, dataRow, session ) && dataRow.Field<decimal>( "Esis" ) > 0;
        }

        #endregion
    }
}
