/*
 * Publishes rows of the Opzioni table, keeping only options of family One or no family, whose name
 * starts with "BriraRa.", and whose Ambito is empty or names the agent of the device being synced.
 * The rule is written twice: as a SQL clause in InitDataHolder and as a row test in
 * InPartitionData, so the two must be changed together. Rows of company 0 are sent alongside those
 * of the current company. The schema also carries SQLite triggers that log inserts, updates and
 * deletes into SysSyncData while tracking is enabled for the company.
 */
using System;
using System.Linq;

using LorleTec.Internal.Core.Data;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Sync.Common;

namespace LorleTec.Sync.One.Tables
{
    public class Opzioni : TableFileOne
    {
        /// <summary>
        /// Costruisce un oggetto da utilizzare per alimentare un DataSelect
        /// </summary>
        public Opzioni(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, "Opzioni")
        {
        }
        protected override void InitDataHolder(SyncSessionBase session)
        {
            // The option must belong to family One or have none, its name must start with
            // "BriraRa.", and its Ambito must be empty or name this device's agent. <PARTID>
            // becomes the agent code, for example <tbagenti.cod>A12</tbagenti.cod>.
            String sqlWherein =
            "(<TABLENAME>.Fam is null OR <TABLENAME>.Fam = '' OR <TABLENAME>.Fam = 'One') and <TABLENAME>.Nome like 'BriraRa.%' and (<TABLENAME>.Ambito = '<tbagenti.cod><PARTID></tbagenti.cod>' OR <TABLENAME>.Ambito = '' OR <TABLENAME>.Ambito IS NULL)";

            // PubId 0 is accepted as well as the current company, so log entries for company-wide
            // options are also read; the join uses Azienda because this table has no Az column.
            String sqlFromWhereSyncData =
@"from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Azienda and SysSyncData.GuidRec = <TABLENAME>.Guid where (SysSyncData.PubId = <FILTER_PUBID> or SysSyncData.PubId = 0) and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id";

            // Full load takes the company's own options plus those with Azienda 0.
            String sqlFromWhere =
@"from <TABLENAME> where (<TABLENAME>.Azienda = <FILTER_PUBID> or <TABLENAME>.Azienda = 0)";

            // FilterColumns lists the three columns the filter reads, taken from the same
            // published set.
            DataColumns pubCols = GetPublishedColumns("Opzioni");
            dataHolder.AddDataSelect(new DataSelectOne(name, sqlFromWhereSyncData, sqlFromWhere, sqlWherein)
            {
                PublishedColumns = pubCols,
                FilterColumns = pubCols.GetColumns("Nome", "Ambito", "Fam")
            });
        }
        /// <summary>
        /// Row-level copy of sqlWherein, applied on top of the base test. All comparisons ignore
        /// case: with DataPartId A12, Ambito "&lt;tbagenti.cod&gt;a12&lt;/tbagenti.cod&gt;" passes,
        /// Fam "one" passes, and Nome "brirara.x" passes. A null Nome fails, while a null or empty
        /// Fam or Ambito passes.
        /// </summary>
        protected override bool InPartitionData(string dataSelectName, IKeyValuePair dataRow, SyncSessionBase session)
        {
            string nome = dataRow.Field<string>("Nome");
            string ambito = dataRow.Field<string>("Ambito");
            // Builds the same tagged value that <PARTID> produces in the SQL clause, so both
            // checks compare against one string.
            string partOpzAmb = String.Format("<tbagenti.cod>{0}</tbagenti.cod>", session.DataPartId);
            return base.InPartitionData(dataSelectName, dataRow, session) &&
                (String.IsNullOrEmpty(dataRow.Field<string>("Fam")) || String.Compare(dataRow.Field<string>("Fam"), "One", true) == 0) &&
                nome != null && nome.StartsWith("BriraRa.", StringComparison.CurrentCultureIgnoreCase) && (String.IsNullOrEmpty(ambito) || String.Compare(ambito, partOpzAmb, true) == 0);
        }
        /// <summary>
        /// Here Id is the primary key and Guid is not declared unique; the update trigger locates
        /// the row to bump by Guid.
        /// </summary>
        protected override string SqlSchema
        {
            get { 
            return @"                
CREATE TABLE [Opzioni](
	[Id] bigint NOT NULL PRIMARY KEY,
	[Guid] uniqueidentifier NOT NULL,
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Fam] varchar(3) NULL COLLATE NOCASE,
	[Nome] varchar(200) NULL COLLATE NOCASE,
	[Area] varchar(20) NULL COLLATE NOCASE,
	[Azienda] smallint NULL,
	[Dispositivo] varchar(50) NULL COLLATE NOCASE,
	[Username] varchar(20) NULL COLLATE NOCASE,
	[Ambito] varchar(200) NULL COLLATE NOCASE,
	[Tipo] tinyint NULL,
	[Val] varchar(4000) NULL COLLATE NOCASE
)
";
            }
        }
        /// <summary>
        /// {0} is replaced by the table name. Changes are logged only while the company has the SYS
        /// option BriraRa.Tracking.Enable set to 'true', in any letter case. Options of family
        /// 'sys' are never logged, so toggling tracking itself never creates change records. Oper
        /// is 1 for insert, 2 for update and 3 for delete.
        /// </summary>
        protected override string[] SqlTriggersSysTrack
        {
            // The {0} placeholder suggests each script is formatted with a table name before it is
            // run. When no BriraRa.Tracking.Enable row exists for the company, the subquery yields
            // null, the WHEN test is not true, and nothing is logged. The update trigger logs
            // VerRec + 1 with the old VerRec as PrecVerRec and writes the same value back to the
            // row: a row with null VerRec is logged as 1, and its next update as 2 with PrecVerRec
            // 1. A delete logs a null VerRec and the last VerRec as PrecVerRec.
            get
            {
                return new string[] { 
@"
CREATE TRIGGER [TrSysSync{0}I] 
AFTER INSERT ON [{0}] 
FOR EACH ROW 
WHEN lower(coalesce(new.Fam, '')) <> 'sys' and 
    (SELECT lower(Val) FROM Opzioni WHERE Azienda = new.Azienda AND Fam = 'SYS' AND Nome = 'BriraRa.Tracking.Enable') = 'true'
BEGIN 

    INSERT INTO SysSyncData ([PubId],[Tabella],[GuidRec],[VerRec],[PrecVerRec],[DataIns],[Oper],[Transact],[Data])
    VALUES (new.Azienda, '{0}', new.Guid, new.VerRec, null, datetime('now'), 1, null, null);

END
"
,
@"
CREATE TRIGGER [TrSysSync{0}U]
AFTER UPDATE ON [{0}]
FOR EACH ROW 
WHEN lower(coalesce(new.Fam, '')) <> 'sys' and
    (SELECT lower(Val) FROM Opzioni WHERE Azienda = new.Azienda AND Fam = 'SYS' AND Nome = 'BriraRa.Tracking.Enable') = 'true'
BEGIN 

    INSERT INTO SysSyncData ([PubId],[Tabella],[GuidRec],[VerRec],[PrecVerRec],[DataIns],[Oper],[Transact],[Data])
    VALUES (new.Azienda, '{0}', new.Guid, ifnull(new.VerRec, 0) + 1, old.VerRec, datetime('now'), 2, null, null);
    
    UPDATE {0} SET VerRec = ifnull(new.VerRec, 0) + 1 WHERE Guid = new.Guid;

END
"
,
@"
CREATE TRIGGER [TrSysSync{0}D]
AFTER DELETE ON [{0}]
FOR EACH ROW 
WHEN lower(coalesce(old.Fam, '')) <> 'sys' and
    (SELECT lower(Val) FROM Opzioni WHERE Azienda = old.Azienda AND Fam = 'SYS' AND Nome = 'BriraRa.Tracking.Enable') = 'true'
BEGIN 

    INSERT INTO SysSyncData ([PubId],[Tabella],[GuidRec],[VerRec],[PrecVerRec],[DataIns],[Oper],[Transact],[Data])
    VALUES (old.Azienda, '{0}', old.Guid, null, old.VerRec, datetime('now'), 3, null, null);

END
"
                };
            }
        }
        /// <summary>
        /// Column order follows the schema; only Id and Guid are marked not nullable, matching
        /// their NOT NULL declarations.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            return new DataColumns(dataSelect)
                .AddColumn("Id", StorageType.BigInteger, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.TinyInt, true)
                .AddColumn("VerRec", StorageType.BigInteger, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.Char, true)
                .AddColumn("UidMod", StorageType.Char, true)
                .AddColumn("Fam", StorageType.Char, true)
                .AddColumn("Nome", StorageType.Char, true)
                .AddColumn("Area", StorageType.Char, true)
                .AddColumn("Azienda", StorageType.SmallInt, true)
                .AddColumn("Dispositivo", StorageType.Char, true)
                .AddColumn("Username", StorageType.Char, true)
                .AddColumn("Ambito", StorageType.Char, true)
                .AddColumn("Tipo", StorageType.TinyInt, true)
                .AddColumn("Val", StorageType.Char, true);
        }
    }
}
