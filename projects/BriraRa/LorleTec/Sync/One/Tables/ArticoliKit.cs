/*
 * Describes the ArticoliKit table for sync: its create statement, the columns it publishes and the
 * queries that pick its rows. InitDataHolder registers one data select, built from two SQL
 * fragments and the published column list. Both fragments tie each row to its parent article
 * through Az and CodPadre.
 */
using System;
using System.Linq;
using LorleTec.Sync.Common;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Data;

namespace LorleTec.Sync.One.Tables
{
    public class ArticoliKit : TableFileOne
    {
        protected override string SqlSchema 
        {
            get 
            {                
                // The primary key is Az, CodPadre and Riga, and Guid must also be unique.
                // GetPublishedColumns has to stay in step with these columns and with their NOT
                // NULL settings.
                return
@"
CREATE TABLE [ArticoliKit](
	[Az] smallint NOT NULL,
	[CodPadre] varchar(20) NOT NULL COLLATE NOCASE,
	[Riga] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[CodFiglio] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[CodUm] varchar(3) NULL COLLATE NOCASE,
	[Qta] decimal(18, 6) NULL,
	[CodExt] varchar(10) NULL COLLATE NOCASE,
CONSTRAINT PK_ArticoliKit PRIMARY KEY(
	[Az],
	[CodPadre],
	[Riga]
)
)
";
            }
        }
                
        protected DataColumns GetPublishedColumns(string dataSelect)
        {            
            // Each column's nullable flag matches NOT NULL in the schema. Az, a smallint, is
            // published as Word, and Qta, a decimal(18, 6), is published as Currency.
            return new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.Word, false)
                .AddColumn("CodPadre", StorageType.AnsiString, false)
                .AddColumn("Riga", StorageType.Integer, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, nullable: true)
                .AddColumn("VerRec", StorageType.LongInt, nullable: true)
                .AddColumn("DataIns", StorageType.DateTime, nullable: true)
                .AddColumn("DataMod", StorageType.DateTime, nullable: true)
                .AddColumn("UidIns", StorageType.AnsiString, nullable: true)
                .AddColumn("UidMod", StorageType.AnsiString, nullable: true)
                .AddColumn("CodFiglio", StorageType.AnsiString, nullable: true)
                .AddColumn("Des", StorageType.AnsiString, nullable: true)
                .AddColumn("CodUm", StorageType.AnsiString, nullable: true)
                .AddColumn("Qta", StorageType.Currency, nullable: true)
                .AddColumn("CodExt", StorageType.AnsiString, nullable: true);
        }        

        protected override string[] SqlTriggersSysTrack
        {
            get { return null; }
        }

        /// <summary>
        /// This (session, parentGroup) signature is the shape NamesResolver matches when it builds
        /// a table from its class name.
        /// </summary>
        public ArticoliKit(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "ArticoliKit", new string[] { "Articoli" })
        { 
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {            
            // Starts from SysSyncData entries for this table whose Id is above
            // <FILTER_PRECSYNCDATAID> and at most <FILTER_MAXSYNCDATAID>, in id order. The left
            // joins keep an entry even when no matching kit row or parent article exists, leaving
            // those columns null.
            string sqlWhereInit = "from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid left join Articoli on Articoli.Az = <TABLENAME>.Az and Articoli.Cod = <TABLENAME>.CodPadre where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id";
            // The inner join leaves kit rows whose parent article is missing out of the full
            // selection. string.Format gets no arguments here and returns the text unchanged.
            string sqlWhereAll = string.Format("from <TABLENAME> inner join Articoli on Articoli.Az = <TABLENAME>.Az and Articoli.Cod = <TABLENAME>.CodPadre where <TABLENAME>.Az = <FILTER_PUBID>");
            this.dataHolder.AddDataSelect(new DataSelectOne(this.name, sqlWhereInit, sqlWhereAll, Articoli.GetSqlWhereInit(session)) { PublishedColumns = this.GetPublishedColumns("ArticoliKit") });
        }        
    }
}
