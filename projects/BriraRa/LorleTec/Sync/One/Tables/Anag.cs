/*
 * Publishes the Anag table to devices under one partition rule that is written twice: as an SQL
 * condition for the database select and as an in-memory test on a single row. InitDataHolder
 * registers one select that carries the published columns and two filter columns, CodAge and
 * StaRec, which are the only fields the in-memory test reads. IsChildAgent turns the SQL text of
 * the child-agent list back into codes, so both forms give the same answer. SqlSchema and
 * GetPublishedColumns describe the same columns in the same order and must be changed together.
 */
namespace LorleTec.Sync.One.Tables
{
    using System;
    using LorleTec.Internal.Core.Extensions;
    using LorleTec.Internal.Core.Data;
    using LorleTec.Internal.Core.Data.DatabaseSchema;
    using LorleTec.Internal.Core.Data.Virtual;
    using LorleTec.Sync.Common;

    /// <summary>
    /// Customers and suppliers. A device gets those of its agent, of the agents below it and those
    /// with no agent; the device sends back the customers it creates or changes.
    /// </summary>
    public class Anag : TableFileOne
    {
        public Anag(SyncSessionBase session, TableFilesGroup parentGroup)
            : base(session, parentGroup, @"Anag")
        {
        }

        protected override void InitDataHolder(SyncSessionBase session)
        {
            // The filter columns are picked out of this same set, so they share its names and
            // storage types. The pre-change row rebuilt by LoadRowFromXml holds only CodAge and
            // StaRec, so any new condition on another column in InPartitionData needs that column
            // added to FilterColumns too.
            DataColumns publishedColumns = GetPublishedColumns(name);
            // A single select named after the table, so it is also the first select that
            // GetJoinableDataSelects hands to the tables joined to Anag.
            dataHolder.AddDataSelect(new DataSelectOne(name, GetSqlWhereInit(session))
            {
                PublishedColumns = publishedColumns,
                FilterColumns = publishedColumns.GetColumns("CodAge", "StaRec"),
            });
        }

        /// <summary>
        /// Public and static so that the tables joined to Anag reuse the customer rule.
        /// </summary>
        public static string GetSqlWhereInit(SyncSessionBase session)
        {
            // A row is selected when StaRec is null or 0 and CodAge is the partition id, is in the
            // child-agent list, or is null or empty; any change here must be mirrored in
            // InPartitionData.
            return "coalesce(Anag.StaRec, 0) = 0 and (Anag.CodAge = <FILTER_PARTID> or Anag.CodAge in <TBAGENTIREL_CODFIGLIO_LIST> or coalesce(Anag.CodAge, '') = '')";
        }

        /// <summary>
        /// The in-memory version of GetSqlWhereInit: the agent's own customers, those of the agents
        /// below it and those with no agent.
        /// </summary>
        protected override bool InPartitionData(string dataSelectName, IKeyValuePair dataRow, SyncSessionBase session)
        {
            // Read once because it is tested up to three times below.
            string codAge = dataRow.Field<string>("CodAge");
            // The && and || operators short-circuit, so the child-agent list is resolved only when
            // CodAge is set and differs from the partition id; for example, with DataPartId A1 and
            // CodAge a1 the case-insensitive compare returns 0 and the list is never read.
            return base.InPartitionData(dataSelectName, dataRow, session)
                && dataRow.Field<byte>("StaRec") == 0
                && (string.IsNullOrEmpty(codAge)
                    || string.Compare(codAge, session.DataPartId, true) == 0
                    || IsChildAgent(base.DataHolder.DataSelects[dataSelectName].RetrieveCustomTagsSqlValue("<TBAGENTIREL_CODFIGLIO_LIST>", session), codAge));
        }

        /// <summary>
        /// The list comes as the SQL text "('A1', 'B2')"; the code is compared ignoring case.
        /// </summary>
        internal static bool IsChildAgent(string list, string codAge)
        {
            // Trim removes only the outer parentheses and Split breaks on commas, so "('A1',
            // 'b2')" gives "'A1'" and " 'b2'".
            foreach (string item in list.Trim('(', ')').Split(','))
            {
                // Spaces are trimmed before quotes, because otherwise a quote behind a space would
                // stay: " 'b2'" becomes "'b2'" and then "b2", which matches codAge B2.
                if (string.Compare(item.Trim().Trim('\''), codAge, true) == 0)
                {
                    return true;
                }
            }
            // An empty list "()" yields one empty item, which never matches here, because
            // InPartitionData accepts empty codes before making this call.
            return false;
        }

        /// <summary>
        /// This is the device-side table definition (COLLATE NOCASE, uniqueidentifier). The primary
        /// key is Az, Tipo, Cod and Guid is unique, while the NOCASE collation on CodAge matches
        /// the case-insensitive compares in InPartitionData and IsChildAgent.
        /// </summary>
        protected override string SqlSchema
        {
            get
            {
                return @"
CREATE TABLE [Anag](
	[Az] smallint NOT NULL,
	[Tipo] varchar(1) NOT NULL COLLATE NOCASE,
	[Cod] int NOT NULL,
	[Guid] uniqueidentifier UNIQUE NOT NULL COLLATE NOCASE,
	[StaRec] tinyint NULL,
	[VerRec] bigint NULL,
	[DataIns] datetime NULL,
	[DataMod] datetime NULL,
	[UidIns] varchar(20) NULL COLLATE NOCASE,
	[UidMod] varchar(20) NULL COLLATE NOCASE,
	[RagSoc] varchar(100) NULL COLLATE NOCASE,
	[Ind] varchar(100) NULL COLLATE NOCASE,
	[Cap] varchar(10) NULL COLLATE NOCASE,
	[Citta] varchar(50) NULL COLLATE NOCASE,
	[Prov] varchar(2) NULL COLLATE NOCASE,
	[SiglaRic] varchar(50) NULL COLLATE NOCASE,
	[CodFis] varchar(20) NULL COLLATE NOCASE,
	[ParIva] varchar(20) NULL COLLATE NOCASE,
	[Abi] int NULL,
	[Cab] int NULL,
	[MobAbiDes] varchar(50) NULL COLLATE NOCASE,
	[MobCabDes] varchar(50) NULL COLLATE NOCASE,
	[CodPag] varchar(5) NULL COLLATE NOCASE,
	[Sco1] decimal(8, 4) NULL,
	[Sco2] decimal(8, 4) NULL,
	[CodPorto] varchar(5) NULL COLLATE NOCASE,
	[CodVett] varchar(5) NULL COLLATE NOCASE,
	[CodDest] varchar(5) NULL COLLATE NOCASE,
	[CodCauTra] varchar(5) NULL COLLATE NOCASE,
	[CodSped] tinyint NULL,
	[CodIva] varchar(5) NULL COLLATE NOCASE,
	[CodClsSco] varchar(5) NULL COLLATE NOCASE,
	[CodClsAna] varchar(5) NULL COLLATE NOCASE,
	[CodList] varchar(3) NULL COLLATE NOCASE,
	[CodAge] varchar(5) NULL COLLATE NOCASE,
	[Tel] varchar(30) NULL COLLATE NOCASE,
	[Fax] varchar(30) NULL COLLATE NOCASE,
	[Cel] varchar(30) NULL COLLATE NOCASE,
	[Contatto] varchar(50) NULL COLLATE NOCASE,
	[Email] varchar(100) NULL COLLATE NOCASE,
	[AnaCodGrp] int NULL,
	[AnaCodCes] int NULL,
	[AnaTipoFat] varchar(1) NULL COLLATE NOCASE,
	[AnaCodFat] int NULL,
	[Rifat] bit NULL,
	[Ces] bit NULL,
	[GiornoCons] tinyint NULL,
	[StaRap] varchar(1) NULL COLLATE NOCASE,
	[TipoBlocco] varchar(1) NULL COLLATE NOCASE,
	[CodDocTipo] varchar(4) NULL COLLATE NOCASE,
	[CodDocPro] varchar(5) NULL COLLATE NOCASE,
	[PercValReso] decimal(8, 4) NULL,
	[TipoUm] tinyint NULL,
	[Note] text NULL COLLATE NOCASE,
CONSTRAINT PK_Anag PRIMARY KEY(
	[Az],
	[Tipo],
	[Cod]
)
)
";
            }
        }

        /// <summary>
        /// Lists the same columns as SqlSchema in the same order. The third argument is true
        /// exactly for the columns declared NULL there, and the storage types follow the SQL types,
        /// for example smallint to Int16, tinyint to Byte, bit to Boolean and decimal to Decimal.
        /// </summary>
        protected DataColumns GetPublishedColumns(string dataSelect)
        {
            return new DataColumns(dataSelect)
                .AddColumn("Az", StorageType.Int16, false)
                .AddColumn("Tipo", StorageType.String, false)
                .AddColumn("Cod", StorageType.Int32, false)
                .AddColumn("Guid", StorageType.Guid, false)
                .AddColumn("StaRec", StorageType.Byte, true)
                .AddColumn("VerRec", StorageType.Int64, true)
                .AddColumn("DataIns", StorageType.DateTime, true)
                .AddColumn("DataMod", StorageType.DateTime, true)
                .AddColumn("UidIns", StorageType.String, true)
                .AddColumn("UidMod", StorageType.String, true)
                .AddColumn("RagSoc", StorageType.String, true)
                .AddColumn("Ind", StorageType.String, true)
                .AddColumn("Cap", StorageType.String, true)
                .AddColumn("Citta", StorageType.String, true)
                .AddColumn("Prov", StorageType.String, true)
                .AddColumn("SiglaRic", StorageType.String, true)
                .AddColumn("CodFis", StorageType.String, true)
                .AddColumn("ParIva", StorageType.String, true)
                .AddColumn("Abi", StorageType.Int32, true)
                .AddColumn("Cab", StorageType.Int32, true)
                .AddColumn("MobAbiDes", StorageType.String, true)
                .AddColumn("MobCabDes", StorageType.String, true)
                .AddColumn("CodPag", StorageType.String, true)
                .AddColumn("Sco1", StorageType.Decimal, true)
                .AddColumn("Sco2", StorageType.Decimal, true)
                .AddColumn("CodPorto", StorageType.String, true)
                .AddColumn("CodVett", StorageType.String, true)
                .AddColumn("CodDest", StorageType.String, true)
                .AddColumn("CodCauTra", StorageType.String, true)
                .AddColumn("CodSped", StorageType.Byte, true)
                .AddColumn("CodIva", StorageType.String, true)
                .AddColumn("CodClsSco", StorageType.String, true)
                .AddColumn("CodClsAna", StorageType.String, true)
                .AddColumn("CodList", StorageType.String, true)
                .AddColumn("CodAge", StorageType.String, true)
                .AddColumn("Tel", StorageType.String, true)
                .AddColumn("Fax", StorageType.String, true)
                .AddColumn("Cel", StorageType.String, true)
                .AddColumn("Contatto", StorageType.String, true)
                .AddColumn("Email", StorageType.String, true)
                .AddColumn("AnaCodGrp", StorageType.Int32, true)
                .AddColumn("AnaCodCes", StorageType.Int32, true)
                .AddColumn("AnaTipoFat", StorageType.String, true)
                .AddColumn("AnaCodFat", StorageType.Int32, true)
                .AddColumn("Rifat", StorageType.Boolean, true)
                .AddColumn("Ces", StorageType.Boolean, true)
                .AddColumn("GiornoCons", StorageType.Byte, true)
                .AddColumn("StaRap", StorageType.String, true)
                .AddColumn("TipoBlocco", StorageType.String, true)
                .AddColumn("CodDocTipo", StorageType.String, true)
                .AddColumn("CodDocPro", StorageType.String, true)
                .AddColumn("PercValReso", StorageType.Decimal, true)
                .AddColumn("TipoUm", StorageType.Byte, true)
                .AddColumn("Note", StorageType.String, true)
                ;
        }
    }
}
