namespace LorleTec.Sync.One
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using LorleTec.Internal.Core.Extensions;
    using LorleTec.Internal.Core.Data;
    using LorleTec.Internal.Core.Data.Virtual;
    using LorleTec.Sync.Common;

    
    /// <summary>
    /// Base for the Brirara table files. It builds a schema from SqlSchema, puts the tracking
    /// triggers on every schema it registers, and decides partition membership by company and
    /// record status.
    /// </summary>
    public abstract class TableFileOne : TableFile
    {
        public TableFileOne(SyncSessionBase session, TableFilesGroup parentGroup, string name)
            : base(session, parentGroup, name)
        {
        }

        public TableFileOne(SyncSessionBase session, TableFilesGroup parentGroup, string name, params string[] depends)
            : base(session, parentGroup, name, depends)
        {
        }

        /// <summary>
        /// When SqlSchema is null nothing is registered here, so a subclass without SqlSchema must
        /// override this, as Catals does.
        /// </summary>
        protected override void InitDataSchemas(SyncSessionBase session)
        {
            if (SqlSchema != null)
            {
                //vi è sempre la tabella 'name'
                AddDataSchema(new DataSchema(name));

                dataSchemas[name].Table.Sql = SqlSchema;
                if (SqlSchemaDrop != null)
                {
                    dataSchemas[name].TableDrop.Sql = SqlSchemaDrop;
                }
            }
        }

        protected override void InitDataHolder(SyncSessionBase session)
		{
            dataHolder.AddDataSelect(new DataSelectOne(name));
        }

        /// <summary>
        /// The schema is registered under its table name, then gets one trigger per
        /// SqlTriggersSysTrack template. Null templates mean no triggers.
        /// </summary>
        protected void AddDataSchema(DataSchema ds)
        {
            dataSchemas.Add(ds.Table.Name, ds);

            // SqlTriggersSysTrack
            if (SqlTriggersSysTrack != null)
            {
                int i = 1;
                foreach (string sqlTrigger in SqlTriggersSysTrack)
                {
                    // {0} becomes the table name, so any other brace in a template must be doubled
                    // or Format throws.
                    string sql = string.Format(sqlTrigger, ds.Table.Name);
                    // Ids are numbered from 1 in template order, so a table T gets TrSysTrackT1 to
                    // TrSysTrackT3.
                    string id = string.Format("TrSysTrack{0}{1}", ds.Table.Name, i++);
                    dataSchemas[ds.Table.Name].AddTriggers(new DataSQL(id, sql));
                }
            }
        }

        /// <summary>
        /// Dato un datarow di questo table file ed una dataselect di appartenenza, confronto
        /// la partition data precedente del record (ricavata da SyncData) con quella corrente.
        /// </summary>
        /// <param name="dataSelectName"></param>
        /// <param name="dataRow"></param>
        /// <param name="session"></param>
        /// <returns></returns>
        public override TableFile.FilterPartitionDataResult GetPartitionDataStatus(
            string dataSelectName,
            IKeyValuePair dataRow,
            SyncSessionBase session)
        {
            byte oper = dataRow.Field<byte>("SyncOper");
            string data = dataRow.Field<string>("SyncData");

            // SyncData holds the row as it was before the change. InPreviousPartitionData treats a
            // null result as inside.
            IKeyValuePair rowBeforeChanges = UnPackPreviousPartitionData(dataSelectName, data);

            bool inPreviousPartitionData = InPreviousPartitionData(dataSelectName, rowBeforeChanges, session);
            bool inCurrentPartitionData = InCurrentPartitionData(dataSelectName, dataRow, session);

            // The outcome follows (previous, current): (in, in) gives ChangedInPd, (out, in)
            // AddedInPd, (in, out) DeletedInPd, and (out, out) NotChanged.
            if (inPreviousPartitionData
                && inCurrentPartitionData != false)
            {
                // Il record rimane nella stessa PD del publisher
                return FilterPartitionDataResult.ChangedInPd;
            }
            else if (inPreviousPartitionData == false
                && inCurrentPartitionData != false)
            {
                // Il record sta entrando in PD del publisher
                return FilterPartitionDataResult.AddedInPd; 
            }
            else if (inPreviousPartitionData                
                && inCurrentPartitionData == false)
            {
                // Il record sta uscendo dalla PD del publisher
                return FilterPartitionDataResult.DeletedInPd;
            }

            // Il record non è interessato alla sincronizzazione
            return FilterPartitionDataResult.NotChanged;
        }

        /// <summary>
        /// A missing previous image counts as inside, so such a row yields ChangedInPd or
        /// DeletedInPd, never AddedInPd.
        /// </summary>
        protected virtual bool InPreviousPartitionData(
            string dataSelectName,
            IKeyValuePair dataRow,
            SyncSessionBase session)
        {
            if (dataRow == null)
            {
                return true;
            }
            return InPartitionData(dataSelectName, dataRow, session);
        }

        /// <summary>
        /// A null row counts as inside. Otherwise the row must pass its own check, then the units
        /// check, then the dependencies check. Each later check runs only if the earlier ones
        /// passed.
        /// </summary>
        protected virtual bool InCurrentPartitionData(
            string dataSelectName,
            IKeyValuePair dataRow,
            SyncSessionBase session)
        {
            if (dataRow == null)
            {
                return true;
            }

            bool rowInPartitionData = InPartitionData(dataSelectName, dataRow, session);
            bool ok = false;
            bool depsInPartitionData = false;
            if (rowInPartitionData)
            {
                ok = InUnitsPartitionData(dataSelectName, dataRow, session);
                if (ok)
                {
                    depsInPartitionData = InDependenciesPartitionData(dataSelectName, dataRow, session);
                }
            }
            return (rowInPartitionData)
                ? (ok) ? depsInPartitionData : false
                : false;
        }

        /// <summary>
        /// Usato per tipo di record per i quali occorre fare controlli verso altre Dag
        /// </summary>
        /// <param name="dataSelectName"></param>
        /// <param name="dataRow"></param>
        /// <param name="session"></param>
        protected virtual bool InUnitsPartitionData(
            string dataSelectName,
            IKeyValuePair dataRow,
            SyncSessionBase session)
        {
            bool ok = true;

            // With a single select there is nothing to compare against. Otherwise the first entry
            // of DataSelects.Values is the reference, and a row of another select must also pass
            // that select's check, wrapped as a dependency.
            if (DataHolder.DataSelects.Count > 1)
            {
                DataSelect ds = DataHolder.DataSelects.Values.First();
                // The comparison ignores case, so evaluating the reference select itself skips the
                // extra check.
                if (string.Compare(ds.Name, dataSelectName, true) != 0)
                {
                    ok = InPartitionData(ds.Name, new DataRowDependency(dataRow, ds.Name), session);
                }
            }

            return ok;
        }

        /// <summary>
        /// Usato per analizzre le dipendeze di questa tabella, i row delle tabelle
        /// dipendenti saranno avvicinati a questo.
        /// </summary>
        /// <param name="dataSelectName"></param>
        /// <param name="dataRow"></param>
        /// <param name="session"></param>
        protected virtual bool InDependenciesPartitionData(
            string dataSelectName,
            IKeyValuePair dataRow,
            SyncSessionBase session)
        {
            // No dependencies means true. Each dependency is checked against its own first select,
            // stopping at the first failure. The foreach casts every element to TableFileOne, so
            // any other TableFile type throws InvalidCastException.
            bool ok = true;
            foreach (TableFileOne tvp in DependenciesTableFile)
            {
                string ds = tvp.DataHolder.DataSelects.Values.First().Name;
                ok = tvp.InPartitionData(ds, new DataRowDependency(dataRow, ds), session);
                if (!ok) break;
            }
            return ok;
        }

        /// <summary>
        /// A row with "az" must belong to session.Az. A row with "azienda" may belong to session.Az
        /// or to company 0. In both cases, where "starec" exists, only 0 and 5 pass. A
        /// DataRowDependency with neither column is judged by its wrapped row. Any other row
        /// passes.
        /// </summary>
        protected virtual bool InPartitionData(
            string dataSelectName, 
            IKeyValuePair row, 
            SyncSessionBase session)
        {
            bool ok = true;

            if (row.HasColumn("az"))
            {
                // Questo SyncFile riguarda una tabella principale

                ok = (row.Field<short>("az") == session.Az);

                if (ok && row.HasColumn("starec"))
                {
                    ok = (row.Field<byte>("starec") == (byte)0) || (row.Field<byte>("starec") == (byte)5);
                }
            }
            else if (row.HasColumn("azienda"))
            {
                // Questo SyncFile riguarda una tabella di Opzioni/TabTes/Utenti

                ok = (row.Field<short>("azienda") == (short)0) || (row.Field<short>("azienda") == session.Az);

                if (ok && row.HasColumn("starec"))
                {
                    ok = (row.Field<byte>("starec") == (byte)0) || (row.Field<byte>("starec") == (byte)5);
                }
            }
            else
            {
                // Questo SyncFile riguarda una tabella di riga che ha una dipendenza verso una tabella principale

                DataRowDependency drd = row as DataRowDependency;

                if (drd != null)
                {
                    ok = (drd.Row.Field<short>("az") == session.Az);
                    if (ok && drd.Row.HasColumn("starec"))
                    {
                        ok = (drd.Row.Field<byte>("starec") == (byte)0) || (drd.Row.Field<byte>("starec") == (byte)5);
                    }
                }
            }
            return ok;
        }


        /// <summary>
        /// Parse errors from LoadRowFromXml reach the caller of GetPartitionDataStatus unchanged.
        /// </summary>
        protected virtual IKeyValuePair UnPackPreviousPartitionData(string dataSelectName, string data)
        {
            IKeyValuePair row = null;

            try
            {
                row = LoadRowFromXml(data, dataSelectName);
            }
            catch
            {
                throw;
            }

            return row;
        }

        protected override IEnumerable<TableFile> GetDependenciesIterator()
        {
            List<TableFile> dependenciesIterator = new List<TableFile>();
            foreach (string name in depends)
            {
                dependenciesIterator.Add(session.PublicationNamesResolver.ResolveTableFile(session, name, this.RootGroup));
            }
            return dependenciesIterator;
        }
        
        protected virtual string SqlSchema
        {
            get { return null; }
        }

        /// <summary>
        /// The name is not bracketed, as in DROP TABLE IF EXISTS TbPaga.
        /// </summary>
        protected virtual string SqlSchemaDrop
        {
            get { return "DROP TABLE IF EXISTS " + name; }
        }
        /// <summary>
        /// The insert, update and delete triggers log to SysSyncData with Oper 1, 2 and 3. Each
        /// fires only when Opzioni has Val 'true', in any letter case, for the record's Az with Fam
        /// 'SYS' and Nome 'BriraRa.Tracking.Enable'. The table needs Az, Guid and VerRec columns.
        /// The update trigger raises VerRec by one, counting null as 0 (null becomes 1, 4 becomes
        /// 5), and logs the old value as PrecVerRec. Its own UPDATE does not fire it again while
        /// SQLite recursive triggers stay off, which is the default.
        /// </summary>
        protected virtual string[] SqlTriggersSysTrack
        {
            get
            {
                return new string[]
                {
                        "\r\n" +
                        "CREATE TRIGGER [TrSysTrack{0}I] \r\n" +
                        "AFTER INSERT ON [{0}] \r\n" +
                        "FOR EACH ROW \r\n" +
                        "WHEN (SELECT lower(Val) FROM Opzioni WHERE Azienda = new.Az AND Fam = 'SYS' AND Nome = 'BriraRa.Tracking.Enable') = 'true'\r\n" +
                        "BEGIN \r\n\r\n" +
                        "    INSERT INTO SysSyncData ([PubId],[Tabella],[GuidRec],[VerRec],[PrecVerRec],[DataIns],[Oper],[Transact],[Data])\r\n" +
                        "    VALUES (new.Az, '{0}', new.Guid, new.VerRec, null, datetime('now'), 1, null, null);\r\n\r\n" +
                        "END\r\n"
                        ,
                        
                        "\r\n" +
                        "CREATE TRIGGER [TrSysTrack{0}U]\r\n" +
                        "AFTER UPDATE ON [{0}]\r\n" +
                        "FOR EACH ROW \r\n" +
                        "WHEN (SELECT lower(Val) FROM Opzioni WHERE Azienda = new.Az AND Fam = 'SYS' AND Nome = 'BriraRa.Tracking.Enable') = 'true'\r\n" +
                        "BEGIN \r\n\r\n" +
                        "    INSERT INTO SysSyncData ([PubId],[Tabella],[GuidRec],[VerRec],[PrecVerRec],[DataIns],[Oper],[Transact],[Data])\r\n" +
                        "    VALUES (new.Az, '{0}', new.Guid, ifnull(new.VerRec, 0) + 1, old.VerRec, datetime('now'), 2, null, null);\r\n\r\n" +
                        "    UPDATE {0} SET VerRec = ifnull(new.VerRec, 0) + 1 WHERE Guid = new.Guid;\r\n\r\n" +
                        "END\r\n"
                        ,
                        
                        "\r\n" +
                        "CREATE TRIGGER [TrSysTrack{0}D]\r\n" +
                        "AFTER DELETE ON [{0}]\r\n" +
                        "FOR EACH ROW \r\n" +
                        "WHEN (SELECT lower(Val) FROM Opzioni WHERE Azienda = old.Az AND Fam = 'SYS' AND Nome = 'BriraRa.Tracking.Enable') = 'true'\r\n" +
                        "BEGIN \r\n\r\n" +
                        "    INSERT INTO SysSyncData ([PubId],[Tabella],[GuidRec],[VerRec],[PrecVerRec],[DataIns],[Oper],[Transact],[Data])\r\n" +
                        "    VALUES (old.Az, '{0}', old.Guid, null, old.VerRec, datetime('now'), 3, null, null);\r\n\r\n" +
                        "END\r\n"
                };
            }
        }
    }
}
