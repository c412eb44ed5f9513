/*
 * Publishes the Stat table and its two child tables, StatViste and StatVal, for sync, keeping only
 * rows whose agent code passes a filter. InitDataHolder registers one data select per table from
 * SQL fragments with placeholders such as <TABLENAME> and <TBAGENTIREL_CODFIGLIO_LIST>. The child
 * selects join back to Stat on Az and CodStat, so a child row is kept only if its parent Stat row
 * passes the same filter. InPartitionData adds an in-memory CodAge check against the session's
 * DataPartId. For a Stat row, AddReleatedPartitionData reads the matching StatViste and StatVal
 * rows from the database and stamps them with the parent's transaction and operation.
 * InitDataSchemas and the GetPublishedColumns methods describe the same three tables, once as SQL
 * and once as column lists, so the two must stay in step.
 */
using System;
using System.Linq;
using System.Data;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Sync.Common;
using System.Data.Common;
using LorleTec.Internal.Core.Extensions;
using LorleTec.Core;

namespace LorleTec.Sync.One.Units
{
    public class Stats : TableFileOne
    {
        public Stats(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, 
            "Stats"
            )
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
            // Base agent filter, reused by all three selects. A Stat row passes when CodAge is in
            // the substituted list or is null or empty, and StaRec is null or 0. For example,
            // CodAge '' with StaRec NULL passes, while a CodAge outside the list with StaRec 0 is
            // rejected.
            string sqlPartFilterAgents = @"(Stat.codage in <TBAGENTIREL_CODFIGLIO_LIST> or coalesce(Stat.codage, '') = '') and coalesce(Stat.StaRec, 0) = 0";

            // Tracking query tail for the child selects. It reads SysSyncData entries for this
            // PubId and table whose Id is above <FILTER_PRECSYNCDATAID> and at most
            // <FILTER_MAXSYNCDATAID>: with 100 and 150, Ids 101 through 150 in Id order. The left
            // joins keep an entry even when the child row or its Stat parent is gone; their
            // columns are then null, and every term of the agent filters still evaluates true
            // because each column is wrapped in coalesce.
            string sqlTableTracking = @"from SysSyncData left join <TABLENAME> " 
                + @"on SysSyncData.PubId = <TABLENAME>.Az "
                + @"and SysSyncData.GuidRec = <TABLENAME>.Guid "
                + @"left join Stat on Stat.Az = <TABLENAME>.Az AND Stat.Cod = <TABLENAME>.CodStat "
                + @"where SysSyncData.PubId = <FILTER_PUBID> "
                + @"and SysSyncData.Tabella = '<TABLENAME>' "
                + @"and SysSyncData.Id > <FILTER_PRECSYNCDATAID> "
                + @"and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id";


            // Partition query tail. It takes every child row of the publication's Az whose Stat
            // parent exists and has StaRec null or 0. Because of the inner join, children without
            // a Stat parent are dropped here, unlike in the tracking query.
            string sqlTableTrackingPartition = @"from <TABLENAME> inner join Stat on Stat.Az = <TABLENAME>.Az AND Stat.Cod = <TABLENAME>.CodStat "
                + @"where <TABLENAME>.Az = <FILTER_PUBID> and coalesce(Stat.StaRec, 0) = 0";


            // FilterColumns are taken by name from the same DataColumns. CodAge and StaRec are the
            // columns the agent filter reads.
            DataColumns publishedColumns = GetPublishedColumns("Stat");

            // The Stat select gets only its name and the base filter, with no tracking or
            // partition SQL of its own.
            dataHolder.AddDataSelect(
                new DataSelectOne("Stat", sqlPartFilterAgents)
                {                      
                    PublishedColumns = publishedColumns,
                    FilterColumns = publishedColumns.GetColumns(new string[] { "CodAge", "StaRec" })
                });

            //StatViste
            string sqlPartFilterAgentsViste = sqlPartFilterAgents + @" and (coalesce(StatViste.StaRec, 0) = 0 and (StatViste.codage in <TBAGENTIREL_CODFIGLIO_LIST> or coalesce(StatViste.codage, '') = ''))";
            // Reassigning the local variable does not affect the Stat select, which already holds
            // the earlier DataColumns reference through its property.
            publishedColumns = GetPublishedColumns("StatViste");
            // The StatViste filter requires the parent Stat row to pass the base filter, and the
            // StatViste row itself to have StaRec null or 0 and a CodAge that is in the list or
            // empty.
            dataHolder.AddDataSelect(
                new DataSelectOne("StatViste", sqlTableTracking, sqlTableTrackingPartition, sqlPartFilterAgentsViste)
                {
                    PublishedColumns = publishedColumns,
                    FilterColumns = publishedColumns.GetColumns(new string[] { "CodAge", "StaRec" })
                });

            //StatVal
            string sqlPartFilterAgentsVal = sqlPartFilterAgents + @" and (coalesce(StatVal.StaRec, 0) = 0 and (StatVal.codage in <TBAGENTIREL_CODFIGLIO_LIST> or coalesce(StatVal.codage, '') = ''))";
            // Same pattern for StatVal: new columns, and a filter that checks both the parent Stat
            // row and the StatVal row's own StaRec and CodAge.
            publishedColumns = GetPublishedColumns("StatVal");
            dataHolder.AddDataSelect(
                new DataSelectOne("StatVal", sqlTableTracking, sqlTableTrackingPartition, sqlPartFilterAgentsVal)
                {
                    PublishedColumns = publishedColumns,
                    FilterColumns = publishedColumns.GetColumns(new string[] { "CodAge", "StaRec" })
                });
        }

        /// <summary>
        /// A row is kept only if the base check accepts it and its CodAge is null, empty, or equal
        /// to session.DataPartId ignoring case. If the base check rejects the row, false is
        /// returned without reading CodAge. For example, with DataPartId "a01", CodAge "A01" or ""
        /// is kept and "B02" is dropped. The SQL filter accepts any code in the substituted list,
        /// whereas this check accepts only the session's own code.
        /// </summary>
        protected override bool InPartitionData(string dataSelectName, IKeyValuePair dataRow, SyncSessionBase session)
        {
            bool resp = base.InPartitionData(dataSelectName, dataRow, session);
            if(resp)
            {
                DataSelect dataSelect = DataHolder.DataSelects[dataSelectName];
                // All three selects publish CodAge, so this lookup applies whichever select the
                // row belongs to.
                string codage = dataRow.Field<string>("CodAge");
                return base.InPartitionData(dataSelectName, dataRow, session) && (string.IsNullOrEmpty(codage) || string.Compare(codage, session.DataPartId, true) == 0);
            }
            return resp;
        }

        /// <summary>
        /// The select name is compared ignoring case. For Stat, children are loaded in order,
        /// StatViste first and then StatVal, keyed by the root row's Az and Cod, and the method
        /// returns true. Child rows are loaded by key alone, without the StaRec or agent conditions
        /// used in the select SQL. Any other select name is passed to the base implementation.
        /// </summary>
        public override bool AddReleatedPartitionData(string dataSelectName, IKeyValuePair rootDataRow, SyncSessionBase session)
        {
            if (string.Compare(dataSelectName, "Stat", true) == 0)
            {
                // Az is read as short and Cod as int, matching the smallint and int columns of
                // Stat.
                short az = rootDataRow.Field<short>("Az");
                int cod = rootDataRow.Field<int>("Cod");
                AddRelatedRecords("StatViste", az, cod, rootDataRow, session);
                AddRelatedRecords("StatVal", az, cod, rootDataRow, session);
                return true;
            }
            else
                return base.AddReleatedPartitionData(dataSelectName, rootDataRow, session);
        }

        /// <summary>
        /// Opens its own connection from session.DbConnectionString, and the using block closes it
        /// when done. Every row with the given az and codstat is loaded into the named select's
        /// DataTable. SyncGuidRec and SyncVerRec are copied from the row's own Guid and VerRec, and
        /// SyncTransact and SyncOper from the root row, so each child carries its parent's
        /// transaction and operation values.
        /// </summary>
        private void AddRelatedRecords(string dataSelectName, short az, int cod, IKeyValuePair rootDataRow, SyncSessionBase session)
        {
            using (DbConnection conn = session.CreateConnection(session.DbConnectionString))
            {
                conn.Open();
                // The query selects the aliased system columns, then the select's published
                // columns inserted through the DataColumns string conversion. Az is widened to int
                // before ToSql, and the table name is the data select name, so the two names must
                // match.
                string sQry = string.Format("select {0}, {1} from {2} where az = {3} and codstat = {4}",
                    SystemColumns.GetInstance().ToSqlWithAlias(true),
                   DataHolder.DataSelects[dataSelectName].PublishedColumns,
                   dataSelectName,
                   ((int)az).ToSql(),
                   cod.ToSql());

                using (DbCommand cmd = session.CreateCommand(sQry, conn))
                using (DbDataReader dr = cmd.ExecuteReader(CommandBehavior.Default))
                {
                    LorleTec.Internal.Core.Data.Virtual.DataTable dataTable = DataHolder.DataSelects[dataSelectName].DataTable;
                    while (dr.Read())
                    {
                        // LoadRow does not add the row to the table. The sync fields are filled in
                        // first, and the row is added only afterwards.
                        Row row = dataTable.LoadRow(dr, false);
                        row.SetField<Guid>("SyncGuidRec", row.Field<Guid>("Guid"));
                        row.SetField<long>("SyncVerRec", row.Field<long>("VerRec"));
                        row.SetField<long>("SyncTransact", rootDataRow.Field<long>("SyncTransact"));
                        row.SetField<byte>("SyncOper", rootDataRow.Field<byte>("SyncOper"));
                        dataTable.Rows.Add(row);
                    }
                }
            }
        }

        /// <summary>
        /// For each table in order (Stat, StatViste, StatVal), a DataSchema keyed by the table name
        /// is registered with a DROP TABLE IF EXISTS and a CREATE TABLE. AddDataSchema has to run
        /// before dataSchemas[key] is indexed, because the indexer reads the entry that call adds.
        /// </summary>
        protected override void InitDataSchemas(SyncSessionBase session)
        {
            string keyDataSchema = "Stat";
            AddDataSchema(new DataSchema(keyDataSchema));

            dataSchemas[keyDataSchema].TableDrop.Sql = "DROP TABLE IF EXISTS Stat";
            // The primary key is (Az, Cod). The child tables refer to Cod through their CodStat
            // column, and CodAge is limited to 5 characters.
            dataSchemas[keyDataSchema].Table.Sql =
            @"
CREATE TABLE [Stat](
	[Az] smallint NOT NULL,
	[Cod] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[Note] varchar(200) NULL COLLATE NOCASE,
	[CodAge] varchar(5) NULL COLLATE NOCASE,
    [DataAgg] datetime NULL,
CONSTRAINT PK_Stat PRIMARY KEY(
	[Az],
	[Cod]
)
)
";
            //StatViste
            keyDataSchema = "StatViste";
            AddDataSchema(new DataSchema(keyDataSchema));

            dataSchemas[keyDataSchema].TableDrop.Sql = "DROP TABLE IF EXISTS StatViste";
            // The primary key is (Az, CodStat, Cod), with Cod a tinyint here. CodStat holds the
            // parent Stat.Cod, as used in the joins and in AddRelatedRecords.
            dataSchemas[keyDataSchema].Table.Sql =
            @"
CREATE TABLE [StatViste](
	[Az] smallint NOT NULL,
	[CodStat] int NOT NULL,
	[Cod] tinyint NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[Des] varchar(50) NULL COLLATE NOCASE,
	[Tipo] tinyint NULL,
    [CodAge] varchar(5) NULL COLLATE NOCASE,
	[Gruppo] varchar(50) NULL COLLATE NOCASE,
	[DefVal1] varchar(255) NULL COLLATE NOCASE,
	[DefVal2] varchar(255) NULL COLLATE NOCASE,
	[DefVal3] varchar(255) NULL COLLATE NOCASE,
	[DefVal4] varchar(255) NULL COLLATE NOCASE,
	[DefVal5] varchar(255) NULL COLLATE NOCASE,
	[DefVal6] varchar(255) NULL COLLATE NOCASE,
	[DefVal7] varchar(255) NULL COLLATE NOCASE,
	[DefVal8] varchar(255) NULL COLLATE NOCASE,
	[DefDim1] varchar(255) NULL COLLATE NOCASE,
	[DefDim2] varchar(255) NULL COLLATE NOCASE,
	[DefDim3] varchar(255) NULL COLLATE NOCASE,
	[DefDim4] varchar(255) NULL COLLATE NOCASE,
	[DefDim5] varchar(255) NULL COLLATE NOCASE,
	[DefDim6] varchar(255) NULL COLLATE NOCASE,
	[DefDim7] varchar(255) NULL COLLATE NOCASE,
	[DefDim8] varchar(255) NULL COLLATE NOCASE,
	[DefDim9] varchar(255) NULL COLLATE NOCASE,
	[DefDim10] varchar(255) NULL COLLATE NOCASE,
CONSTRAINT PK_StatViste PRIMARY KEY(
	[Az],
	[CodStat],
	[Cod]
)
)
";

            //StatVal
            keyDataSchema = "StatVal";
            AddDataSchema(new DataSchema(keyDataSchema));

            dataSchemas[keyDataSchema].TableDrop.Sql = "DROP TABLE IF EXISTS StatVal";
            // The primary key is (Az, CodStat, Riga). Val1 to Val8 are decimal(18, 6) here but
            // published as StorageType.Float.
            dataSchemas[keyDataSchema].Table.Sql =
            @"
CREATE TABLE [StatVal](
	[Az] smallint NOT NULL,
	[CodStat] int NOT NULL,
	[Riga] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
    [VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
    [CodAge] varchar(5) NULL COLLATE NOCASE,
    [CodStatVista] tinyint NULL,
	[Val1] decimal(18, 6) NULL,
	[Val2] decimal(18, 6) NULL,
	[Val3] decimal(18, 6) NULL,
	[Val4] decimal(18, 6) NULL,
	[Val5] decimal(18, 6) NULL,
	[Val6] decimal(18, 6) NULL,
	[Val7] decimal(18, 6) NULL,
	[Val8] decimal(18, 6) NULL,
	[ValDim1] varchar(50) NULL COLLATE NOCASE,
	[DesDim1] varchar(150) NULL COLLATE NOCASE,
	[ValDim2] varchar(50) NULL COLLATE NOCASE,
    [DesDim2] varchar(150) NULL COLLATE NOCASE,
	[ValDim3] varchar(50) NULL COLLATE NOCASE,
    [DesDim3] varchar(150) NULL COLLATE NOCASE,
	[ValDim4] varchar(50) NULL COLLATE NOCASE,
    [DesDim4] varchar(150) NULL COLLATE NOCASE,
	[ValDim5] varchar(50) NULL COLLATE NOCASE,
    [DesDim5] varchar(150) NULL COLLATE NOCASE,
	[ValDim6] varchar(50) NULL COLLATE NOCASE,
    [DesDim6] varchar(150) NULL COLLATE NOCASE,
	[ValDim7] varchar(50) NULL COLLATE NOCASE,
    [DesDim7] varchar(150) NULL COLLATE NOCASE,
	[ValDim8] varchar(50) NULL COLLATE NOCASE,
    [DesDim8] varchar(150) NULL COLLATE NOCASE,
	[ValDim9] varchar(50) NULL COLLATE NOCASE,
    [DesDim9] varchar(150) NULL COLLATE NOCASE,
	[ValDim10] varchar(50) NULL COLLATE NOCASE,
    [DesDim10] varchar(150) NULL COLLATE NOCASE,
CONSTRAINT PK_StatVal PRIMARY KEY(
    [Az],
	[CodStat],
	[Riga]
)
)
";
        }

        /// <summary>
        /// Picks the column list by name, ignoring case: "Stat" gives the Stat columns and
        /// "StatViste" or "statviste" the view columns. Any other name, including an unknown one,
        /// falls through to the StatVal columns.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            return string.Compare(dataSelect, "Stat", true) == 0 ? GetPublishedColumnsStat(dataSelect) :
                (string.Compare(dataSelect, "StatViste", true) == 0 ? GetPublishedColumnsViste(dataSelect) : GetPublishedColumnsVal(dataSelect));
        }

        /// <summary>
        /// Mirrors the Stat schema; only Az, Cod and Guid are not nullable.
        /// </summary>
        protected DataColumns GetPublishedColumnsStat(string dataSelect)
        {
            return new DataColumns(dataSelect)
            .AddColumn("Az", StorageType.SmallInt, false)
            .AddColumn("Cod", StorageType.Int, false)
            .AddColumn("Guid", StorageType.Guid, false)
            .AddColumn("StaRec", StorageType.TinyInt, true)
            .AddColumn("VerRec", StorageType.BigInt, true)
            .AddColumn("DataIns", StorageType.DateTime, true)
            .AddColumn("DataMod", StorageType.DateTime, true)
            .AddColumn("UidIns", StorageType.String, true)
            .AddColumn("UidMod", StorageType.String, true)
            .AddColumn("Des", StorageType.String, true)
            .AddColumn("Note", StorageType.String, true)
            .AddColumn("CodAge", StorageType.String, true)
            .AddColumn("DataAgg", StorageType.DateTime, true);
        }

        /// <summary>
        /// Not nullable: Az, CodStat, Cod and Guid. The order differs from the CREATE TABLE, where
        /// CodAge comes after Des and Tipo.
        /// </summary>
        protected DataColumns GetPublishedColumnsViste(string dataSelect)
        {
            return new DataColumns(dataSelect)
            .AddColumn("Az", StorageType.SmallInt, false)
            .AddColumn("CodStat", StorageType.Int, false)
            .AddColumn("Cod", StorageType.TinyInt, false)
            .AddColumn("Guid", StorageType.Guid, false)
            .AddColumn("StaRec", StorageType.TinyInt, true)
            .AddColumn("VerRec", StorageType.BigInt, true)
            .AddColumn("DataIns", StorageType.DateTime, true)
            .AddColumn("DataMod", StorageType.DateTime, true)
            .AddColumn("UidIns", StorageType.String, true)
            .AddColumn("UidMod", StorageType.String, true)
            .AddColumn("CodAge", StorageType.String, true)
            .AddColumn("Des", StorageType.String, true)
            .AddColumn("Tipo", StorageType.TinyInt, true)
            .AddColumn("Gruppo", StorageType.String, true)
            .AddColumn("DefVal1", StorageType.String, true)
            .AddColumn("DefVal2", StorageType.String, true)
            .AddColumn("DefVal3", StorageType.String, true)
            .AddColumn("DefVal4", StorageType.String, true)
            .AddColumn("DefVal5", StorageType.String, true)
            .AddColumn("DefVal6", StorageType.String, true)
            .AddColumn("DefVal7", StorageType.String, true)
            .AddColumn("DefVal8", StorageType.String, true)
            .AddColumn("DefDim1", StorageType.String, true)
            .AddColumn("DefDim2", StorageType.String, true)
            .AddColumn("DefDim3", StorageType.String, true)
            .AddColumn("DefDim4", StorageType.String, true)
            .AddColumn("DefDim5", StorageType.String, true)
            .AddColumn("DefDim6", StorageType.String, true)
            .AddColumn("DefDim7", StorageType.String, true)
            .AddColumn("DefDim8", StorageType.String, true)
            .AddColumn("DefDim9", StorageType.String, true)
            .AddColumn("DefDim10", StorageType.String, true);
        }

        /// <summary>
        /// Not nullable: Az, CodStat, Riga and Guid. ValDim and DesDim are published in pairs, 1
        /// through 10.
        /// </summary>
        protected DataColumns GetPublishedColumnsVal(string dataSelect)
        {
            return new DataColumns(dataSelect)
            .AddColumn("Az", StorageType.SmallInt, false)
            .AddColumn("CodStat", StorageType.Int, false)
            .AddColumn("Riga", StorageType.Int, false)
            .AddColumn("Guid", StorageType.Guid, false)
            .AddColumn("StaRec", StorageType.TinyInt, true)
            .AddColumn("VerRec", StorageType.BigInt, true)
            .AddColumn("DataIns", StorageType.DateTime, true)
            .AddColumn("DataMod", StorageType.DateTime, true)
            .AddColumn("UidIns", StorageType.String, true)
            .AddColumn("UidMod", StorageType.String, true)
            .AddColumn("CodAge", StorageType.String, true)
            .AddColumn("CodStatVista", StorageType.TinyInt, true)
            .AddColumn("Val1", StorageType.Float, true)
            .AddColumn("Val2", StorageType.Float, true)
            .AddColumn("Val3", StorageType.Float, true)
            .AddColumn("Val4", StorageType.Float, true)
            .AddColumn("Val5", StorageType.Float, true)
            .AddColumn("Val6", StorageType.Float, true)
            .AddColumn("Val7", StorageType.Float, true)
            .AddColumn("Val8", StorageType.Float, true)
            .AddColumn("ValDim1", StorageType.String, true)
            .AddColumn("DesDim1", StorageType.String, true)
            .AddColumn("ValDim2", StorageType.String, true)
            .AddColumn("DesDim2", StorageType.String, true)
            .AddColumn("ValDim3", StorageType.String, true)
            .AddColumn("DesDim3", StorageType.String, true)
            .AddColumn("ValDim4", StorageType.String, true)
            .AddColumn("DesDim4", StorageType.String, true)
            .AddColumn("ValDim5", StorageType.String, true)
            .AddColumn("DesDim5", StorageType.String, true)
            .AddColumn("ValDim6", StorageType.String, true)
            .AddColumn("DesDim6", StorageType.String, true)
            .AddColumn("ValDim7", StorageType.String, true)
            .AddColumn("DesDim7", StorageType.String, true)
            .AddColumn("ValDim8", StorageType.String, true)
            .AddColumn("DesDim8", StorageType.String, true)
            .AddColumn("ValDim9", StorageType.String, true)
            .AddColumn("DesDim9", StorageType.String, true)
            .AddColumn("ValDim10", StorageType.String, true)
            .AddColumn("DesDim10", StorageType.String, true);
        }

        protected override string[] SqlTriggersSysTrack
        {
            get
            {
                // Like TbStrBar, this class supplies no tracking trigger SQL.
                return null;
            }
        }
    }
}
