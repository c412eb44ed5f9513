/*
 * Applies a table file's change rows to the local database and records the rows that cannot be
 * applied. ReconcileData walks every DataSelect row, reads its operation and key values into one
 * reused ReconcileRowContext, and ReconcileRow sends it to InsertRow, UpdateRow or DeleteRow.
 * Those methods run parameterized commands cached per DataSelect name, or one-off literal SQL for
 * primary-key updates. A duplicate key or a zero-row update or delete goes to the derived class's
 * ResolveRowConflict, and a SyncReconcileDataException is written to SysSyncConflict by
 * LogConflict. The cached commands are disposed when ExecuteCommand finishes, and again by
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using LorleTec.Core;
using LorleTec.Core.Extensions;
using LorleTec.Internal.Core.Data;
using LorleTec.Internal.Core.Data.DatabaseSchema;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Internal.Core.Extensions;
using DbType = System.Data.DbType;
using IDbCommand = System.Data.IDbCommand;
using IDbDataParameter = System.Data.IDbDataParameter;

namespace LorleTec.Sync.Common.Commands
{
    /// <summary>
    /// Base for reconcile commands. Derived classes supply only ResolveRowConflict, which receives
    /// every row that could not be applied directly.
    /// </summary>
    public abstract class ReconcileDataCommand : SyncCommandBase
    {
        /// <summary>
        /// Counts ResolveConflict calls for the current row. ReconcileData resets it before each
        /// row and counts the row as conflicted if it is non-zero afterwards.
        /// </summary>
        protected int resolveAttempt;

        /// <summary>
        /// Cached INSERT commands keyed by DataSelect name, built from the first row of each
        /// DataSelect and reused for the rest.
        /// </summary>
        protected Dictionary<string, System.Data.IDbCommand> insertCommands = new Dictionary<string, System.Data.IDbCommand>();

        /// <summary>
        /// Cached UPDATE and DELETE commands, keyed first by WhereType and then by DataSelect name.
        /// Only the inner dictionaries the constructor creates exist.
        /// </summary>
        protected Dictionary<WhereType, Dictionary<string, System.Data.IDbCommand>> updateCommands = new Dictionary<WhereType, Dictionary<string, System.Data.IDbCommand>>();
        protected Dictionary<WhereType, Dictionary<string, System.Data.IDbCommand>> deleteCommands = new Dictionary<WhereType, Dictionary<string, System.Data.IDbCommand>>();

        /// <summary>
        /// Static, so it is shared by every instance and filled once by the first GetDbType call.
        /// </summary>
        protected static Dictionary<System.Type, System.Data.DbType> typeMap;

        /// <summary>
        /// INSERT into SysSyncConflict, created lazily by LogConflictCommand and disposed in
        /// Dispose.
        /// </summary>
        System.Data.IDbCommand logConflictCommand;

        public ReconcileDataCommand(SyncSessionBase session, string transactionId, TableFile tableFile)
            : base(session, transactionId, tableFile)
        {
            // Only Guid and GuidAndVerRec get a cache. GetUpdateCommand and GetDeleteCommand throw
            // NotSupportedException for any WhereType missing here, so PK updates have to go
            // through one-off commands.
            updateCommands.Add(WhereType.Guid, new Dictionary<string, System.Data.IDbCommand>());
            updateCommands.Add(WhereType.GuidAndVerRec, new Dictionary<string, System.Data.IDbCommand>());

            deleteCommands.Add(WhereType.Guid, new Dictionary<string, System.Data.IDbCommand>());
            deleteCommands.Add(WhereType.GuidAndVerRec, new Dictionary<string, System.Data.IDbCommand>());
        }

        /// <summary>
        /// Called with a null innerException when an update or delete matched no row, and with the
        /// provider exception on a duplicate key. What the conflict resolves to is decided by the
        /// derived class.
        /// </summary>
        protected abstract void ResolveRowConflict(ReconcileDataOperation operation, ReconcileRowContext context, Exception innerException);

        /// <summary>
        /// Disposes every cached command after the reconcile pass, so prepared statements do not
        /// outlive the run. The outer dictionaries are emptied too, WhereType keys included.
        /// </summary>
        protected override bool ExecuteCommand()
        {
            var ret = ReconcileData();

            DisposeDbCommands(insertCommands);
            foreach (var kvp in this.updateCommands)
            {
                DisposeDbCommands(kvp.Value);
            }
            updateCommands.Clear();

            foreach (var kvp in this.deleteCommands)
            {
                DisposeDbCommands(kvp.Value);
            }
            deleteCommands.Clear();

            return ret;
        }

        /// <summary>
        /// Disposes each non-null command in the map and then clears it. A null or empty map is
        /// left untouched.
        /// </summary>
        private void DisposeDbCommands(IDictionary<string, System.Data.IDbCommand> commands)
        {
            if (commands != null && commands.Count > 0)
            {
                foreach (var kvp in commands)
                {
                    if (kvp.Value != null)
                    {
                        kvp.Value.Dispose();
                    }
                }
                commands.Clear();
            }
        }

        /// <summary>
        /// Returns true when there is nothing to apply. Any failure other than a
        /// SyncCommandException is wrapped in one, so callers see a single exception type.
        /// </summary>
        protected virtual bool ReconcileData()
        {
            try
            {
                if (tableFile.DataHolder.HasData == false)
                {
                    return true;
                }

                Stopwatch sw = new Stopwatch();
                sw.Start();

                foreach (DataSelect ds in tableFile.DataHolder.DataSelects.Values)
                {
                    if (ds.HasData)
                    {
                        int totalRows = ds.RowsCount;
                        int rowNum = 0;

                        // One context is reused for every row of the DataSelect. Only its per-row
                        // fields are overwritten below, and the column list is computed once.
                        ReconcileRowContext ctx = new ReconcileRowContext();
                        // Guid and VerRec are left out here because the command builders add them
                        // as their own parameters ahead of these columns.
                        var columns = ds.PublishedColumns.FilterGuidAndVerRec().ToArray();
                        ctx.Columns = columns;

                        foreach (Row row in ds.DataTable.Rows)
                        {
                            resolveAttempt = 0;
                            // The SyncOper byte selects the operation. Init rows take the else
                            // branch, so they read their keys from the Sync* columns like updates
                            // and deletes.
                            ReconcileDataOperation oper = (ReconcileDataOperation)row.Field<byte>("SyncOper");
                            Guid whereGuid;
                            long? whereVerRec;
                            long? precVerRec;
                            // An insert row carries its own Guid and VerRec. Its previous version
                            // is set to the same value because there is no earlier copy to match.
                            if (oper == ReconcileDataOperation.Insert)
                            {
                                whereGuid = row.Field<Guid>("Guid");
                                whereVerRec = row.Field<long?>("VerRec");
                                precVerRec = whereVerRec;
                            }
                            else
                            {
                                whereGuid = row.Field<Guid>("SyncGuidRec");
                                whereVerRec = row.Field<long?>("SyncVerRec");
                                precVerRec = row.Field<long?>("SyncPrecVerRec");
                            }

                            ctx.DataSelect = ds;
                            ctx.Row = row;
                            ctx.WhereGuid = whereGuid;
                            ctx.PrecVerRec = precVerRec;
                            ctx.VerRec = whereVerRec;

                            ReconcileRow(oper, ctx);

                            rowNum++;
                            // Reports progress every 1000 rows as a fraction. For example, with
                            // 4500 rows the reports are 1000/4500 ≈ 0.22, up to 4000/4500 ≈ 0.89,
                            // and no report is raised for the last 500 rows.
                            if (rowNum % 1000 == 0)
                            {
                                RaiseProgressEvent(new ProgressEventArgs((double)rowNum / totalRows));
                            }
                            // Only ResolveConflict raises resolveAttempt, so this counts rows that
                            // went through it at least once.
                            if (resolveAttempt != 0)
                            {
                                this.tableFile.TableStatistics.RecordConficted++;
                            }
                        }
                    }
                }

                sw.Stop();
                return true;
            }
            catch (SyncCommandException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SyncCommandException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns false after logging a SyncReconcileDataException so the loop moves on to the
        /// next row. Any other exception, SyncCommandException included, is wrapped with the
        /// DataSelect name, operation and Guid, which stops the whole pass.
        /// </summary>
        protected virtual bool ReconcileRow(ReconcileDataOperation operation, ReconcileRowContext context)
        {
            try
            {
                switch (operation)
                {
                    case ReconcileDataOperation.Init:
                        InsertRow(context, true);
                        break;
                    case ReconcileDataOperation.Insert:
                        InsertRow(context);
                        break;
                    case ReconcileDataOperation.Update:
                        UpdateRow(context);
                        break;
                    case ReconcileDataOperation.Delete:
                        DeleteRow(context);
                        break;
                }
                return true;
            }
            catch (SyncReconcileDataException exc)
            {
                LogConflict(exc);
                return false;
            }
            catch (Exception ex)
            {
                throw new SyncCommandException(string.Format("DataSelect:{0} Operation:{1} WhereGuid:{2}", context.DataSelect.Name, operation, context.WhereGuid), ex);
            }
        }

        /// <summary>
        /// Plain inserts report conflicts as Insert. Init rows call the overload with init true so
        /// that they report as Init.
        /// </summary>
        protected void InsertRow(ReconcileRowContext context)
        {
            InsertRow(context, false);
        }

        /// <summary>
        /// Builds the INSERT on first use per DataSelect: Guid, VerRec, then every context column,
        /// each with a parameter of the same name. Later rows only set parameter values, which
        /// assumes every row of a DataSelect shares the same Columns.
        /// </summary>
        protected void InsertRow(ReconcileRowContext context, bool init)
        {
            System.Data.IDbCommand cmd;
            if (!insertCommands.TryGetValue(context.DataSelect.Name, out cmd))
            {
                //STEP 1: preparo la stringa comando
                System.Text.StringBuilder sbCols = new StringBuilder();
                System.Text.StringBuilder sbParms = new StringBuilder();

                // The placeholder text is replaced by the generated statement before the command
                // is cached.
                cmd = session.CreateCommand("dummy sql");

                sbCols.Append("Guid");
                sbParms.Append("@Guid");
                cmd.AddParameter("@Guid", DbType.Guid);

                sbCols.Append(", VerRec");
                sbParms.Append(", @VerRec");
                cmd.AddParameter("@VerRec", DbType.Int64);

                string colName;
                foreach (var c in context.Columns)
                {
                    colName = c.NameWithoutTable;
                    sbCols.AppendFormat(", {0}", colName);
                    sbParms.Append(String.Format(", @{0}", colName));
                    // GetDbType throws if the column's .NET type has no entry in typeMap.
                    cmd.AddParameter("@" + colName, GetDbType(c.Type.ToNetType()));
                }
                string cmdString = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", context.DataSelect.Name, sbCols.ToString(), sbParms.ToString());
                cmd.CommandText = cmdString;
                insertCommands.Add(context.DataSelect.Name, cmd);
            }

            //STEP 2: imposto i valori dei parametri
            try
            {
                IDbDataParameter parm;

                parm = (IDbDataParameter)cmd.Parameters["@Guid"];
                parm.Value = context.WhereGuid;

                parm = (IDbDataParameter)cmd.Parameters["@VerRec"];
                parm.Value = context.VerRec.HasValue ? context.VerRec.Value : (object)DBNull.Value;

                SetCommandParametersValues(context, cmd);

                //STEP 3: ESEGUO l'ISERT
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // A command that failed is not run again: the SQLite provider leaves its statement
                // unreset, and the next row would fail with "bad parameter or other API misuse".
                insertCommands.Remove(context.DataSelect.Name);
                cmd.Dispose();

                // Only a duplicate key is treated as a row conflict. Every other failure
                // propagates to ReconcileRow, which wraps it and ends the pass.
                if (session.IsDuplicateKeyException(ex))
                {
                    ResolveRowConflict(init ? ReconcileDataOperation.Init : ReconcileDataOperation.Insert, context, ex);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// By default an update must match both the Guid and the version the row had before the
        /// change.
        /// </summary>
        protected void UpdateRow(ReconcileRowContext context)
        {
            UpdateRow(context, WhereType.GuidAndVerRec);
        }

        /// <summary>
        /// GuidAndVerRec and Guid reuse cached parameterized commands. PK builds literal SQL from
        /// the row values and disposes it afterwards. In every mode, affecting zero rows counts as
        /// a conflict.
        /// </summary>
        protected void UpdateRow(ReconcileRowContext context, WhereType whereType)
        {
            System.Data.IDbCommand cmd;
            bool disposeCmd = false;

            switch (whereType)
            {
                case WhereType.GuidAndVerRec:
                    cmd = GetUpdateCommand(context, whereType);

                    SetCommandParametersValues(context, cmd);

                    // @VerRec is the new version written to the row. @WhereVerRec is the previous
                    // version, which must still be present in the database for the update to
                    // apply.
                    cmd.SetParameterValue("@VerRec", context.VerRec.HasValue ? context.VerRec.Value : (object)DBNull.Value);
                    cmd.SetParameterValue("@WhereGuid", context.WhereGuid);
                    cmd.SetParameterValue("@WhereVerRec", context.PrecVerRec.HasValue ? context.PrecVerRec.Value : (object)DBNull.Value);
                    break;

                case WhereType.Guid:
                    cmd = GetUpdateCommand(context, whereType);

                    SetCommandParametersValues(context, cmd);

                    // Guid mode overwrites whatever version the row has, so only @VerRec and the
                    // Guid filter are set.
                    if (context.VerRec.HasValue)
                    {
                        cmd.SetParameterValue("@VerRec", context.VerRec.Value);
                    }
                    else
                    {
                        cmd.SetParameterValue("@VerRec", DBNull.Value);
                    }

                    cmd.SetParameterValue("@WhereGuid", context.WhereGuid);
                    break;

                case WhereType.PK:
                    System.Text.StringBuilder cmdString = new System.Text.StringBuilder();
                    //Preparo la strigna di comando

                    cmdString.AppendFormat("UPDATE {0} SET ", context.DataSelect.Name);
                    // The PK form also rewrites Guid from the incoming row, because the matching
                    // record is found by primary key and may carry a different Guid.
                    cmdString.AppendFormat("VerRec = {0}", context.VerRec.ToSql("null"));
                    cmdString.AppendFormat(", Guid = {0}", context.Row.Field<Guid>("Guid").ToSql());
                    string colName;
                    foreach (var c in context.Columns)
                    {
                        colName = c.NameWithoutTable;
                        // Nulls follow the same rule as SetCommandParametersValues: NULL for
                        // nullable columns, otherwise the type's default empty value, written as a
                        // literal.
                        if (IsSqlNullValue(context.Row, c) && c.Nullable)
                        {
                            cmdString.AppendFormat(", {0} = NULL", colName);
                        }
                        else if (IsSqlNullValue(context.Row, c) && !c.Nullable)
                        {
                            cmdString.AppendFormat(", {0} = {1}", colName, Conversions.GetDefaultEmptyValueForSql(c.Type.ToNetType()).ToSql("''"));
                        }
                        else
                        {
                            cmdString.AppendFormat(", {0} = {1}", colName, context.Row[colName].ToSql("''"));
                        }
                    }
                    // The WHERE clause compares every primary-key column of the row's schema to
                    // its literal value.
                    cmdString.AppendFormat(" WHERE {0}", GetWherePK(context.DataSelect.Name, context.Row));

                    cmd = session.CreateCommand(cmdString.ToString());
                    disposeCmd = true;
                    break;

                // Any other WhereType value is rejected before a command is run.
                default: throw new NotSupportedException(string.Format("WhereType {0} non supportata", whereType));
            }

            try
            {
                //ESEGUO l'UPDATE
                int rowsAffected = cmd.ExecuteNonQuery();
                // Zero affected rows means the Guid is missing or, in GuidAndVerRec mode, the
                // stored version no longer matches, so the derived class decides how to resolve
                // it.
                if (rowsAffected == 0)
                {
                    ResolveRowConflict(ReconcileDataOperation.Update, context, null);
                }
            }
            catch (Exception ex)
            {
                if (session.IsDuplicateKeyException(ex))
                {
                    ResolveRowConflict(ReconcileDataOperation.Update, context, ex);
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                // Only the one-off PK command is disposed here. Cached commands stay alive for the
                // next row.
                if (disposeCmd)
                {
                    cmd.Dispose();
                }
            }
        }

        /// <summary>
        /// Sets one parameter per context column. The row value is read through
        /// RowColumnIndexes[idx], so that array must follow the same order as Columns and have at
        /// least as many entries.
        /// </summary>
        private void SetCommandParametersValues(ReconcileRowContext context, System.Data.IDbCommand cmd)
        {
            int idx = 0;
            string colName;
            IDbDataParameter parm;

            foreach (var c in context.Columns)
            {
                colName = c.NameWithoutTable;

                parm = (IDbDataParameter)cmd.Parameters["@" + colName];
                // Missing, NULL and DateTime.MinValue values count as null. A nullable column gets
                // DBNull, while a non-nullable one gets the default empty value for its .NET type
                // so that the NOT NULL constraint holds.
                if (IsSqlNullValue(context.Row, c) && c.Nullable)
                {
                    parm.Value = DBNull.Value;
                }
                else if (IsSqlNullValue(context.Row, c) && !c.Nullable)
                {
                    parm.Value = Conversions.GetDefaultEmptyValueForSql(c.Type.ToNetType());
                }
                else
                {
                    parm.Value = context.Row.Values[context.RowColumnIndexes[idx]];
                }
                idx++;
            }
        }

        /// <summary>
        /// By default a delete must match the Guid and the previous version of the row.
        /// </summary>
        protected void DeleteRow(ReconcileRowContext context)
        {
            DeleteRow(context, WhereType.GuidAndVerRec);
        }

        /// <summary>
        /// Returns the cached DELETE for this DataSelect and WhereType, building it on first use.
        /// GuidAndVerRec adds a version condition, and Guid uses only the Guid filter.
        /// </summary>
        protected System.Data.IDbCommand GetDeleteCommand(ReconcileRowContext context, WhereType whereType)
        {
            string key = context.DataSelect.Name;
            Dictionary<string, System.Data.IDbCommand> commands;
            if (!deleteCommands.TryGetValue(whereType, out commands))
            {
                throw new NotSupportedException(string.Format("Impossibile cachare un comando di cancellazione di tipo {0}", whereType));
            }

            System.Data.IDbCommand cmd;
            if (!commands.TryGetValue(key, out cmd))
            {
                //STEP 1: preparo la stringa comando
                string commandText = "DELETE FROM " + key + " WHERE Guid = @Guid";

                cmd = session.CreateCommand("");
                cmd.AddParameter("@Guid", DbType.Guid);

                switch (whereType)
                {
                    case WhereType.GuidAndVerRec:
                        // A plain "VerRec = @VerRec" is never true in SQL when either side is
                        // NULL. The extra branch lets a NULL parameter match a NULL stored
                        // version.
                        commandText += " AND (VerRec = @VerRec OR (@VerRec IS NULL AND VerRec IS NULL))";
                        cmd.AddParameter("@VerRec", DbType.Int64);
                        break;
                }
                cmd.CommandText = commandText;
                commands.Add(key, cmd);
            }

            return cmd;
        }

        protected System.Data.IDbCommand GetUpdateCommand(ReconcileRowContext context, WhereType whereType)
        {
            string key = context.DataSelect.Name;
            Dictionary<string, System.Data.IDbCommand> commands;
            if (!updateCommands.TryGetValue(whereType, out commands))
            {
                // Reached for any WhereType without a cache dictionary, which includes PK.
                throw new NotSupportedException(string.Format("Impossibile cachare un comando di cancellazione di tipo {0}", whereType));
            }

            System.Data.IDbCommand cmd;
            if (!commands.TryGetValue(key, out cmd))
            {
                System.Text.StringBuilder strCmd = new StringBuilder();
                cmd = session.CreateCommand("");

                strCmd.AppendFormat("UPDATE {0} SET ", key);
                strCmd.Append("VerRec = @VerRec");
                cmd.AddParameter("@VerRec", DbType.Int64);
                string colName;
                foreach (var c in context.Columns)
                {
                    colName = c.NameWithoutTable;
                    strCmd.AppendFormat(string.Format(", {0} = @{0} ", colName));
                    cmd.AddParameter("@" + colName, GetDbType(c.Type.ToNetType()));
                }

                strCmd.Append(" WHERE Guid = @WhereGuid");
                cmd.AddParameter("@WhereGuid", DbType.Guid);

                switch (whereType)
                {
                    case WhereType.GuidAndVerRec:
                        // Same NULL-safe version match as the delete command, so rows whose stored
                        // VerRec is NULL can still be updated.
                        strCmd.Append(" AND (VerRec = @WhereVerRec OR (@WhereVerRec IS NULL AND VerRec IS NULL))");
                        cmd.AddParameter("@WhereVerRec", DbType.Int64);
                        break;
                }

                cmd.CommandText = strCmd.ToString();
                commands.Add(key, cmd);
            }

            return cmd;
        }

        /// <summary>
        /// Deletes a row by Guid, optionally also requiring the previous version. A zero-row result
        /// goes through ResolveConflict, which keeps count of attempts.
        /// </summary>
        protected void DeleteRow(ReconcileRowContext context, WhereType whereType)
        {
            System.Data.IDbCommand cmd;
            bool disposeCmd = false;
            switch (whereType)
            {
                case WhereType.GuidAndVerRec:
                    {
                        cmd = GetDeleteCommand(context, whereType);

                        //imposto i valori dei parametri
                        cmd.SetParameterValue("@Guid", context.WhereGuid);
                        // The delete matches the version the row had before the change, not a new
                        // one.
                        cmd.SetParameterValue("@VerRec", context.PrecVerRec.HasValue ? context.PrecVerRec.Value : (object)DBNull.Value);
                    }
                    break;
                case WhereType.Guid:
                    {
                        cmd = GetDeleteCommand(context, whereType);

                        //imposto i valori dei parametri
                        cmd.SetParameterValue("@Guid", context.WhereGuid);
                    }
                    break;
                default: throw new NotSupportedException(string.Format("WhereType {0} non supportata", whereType));
            }
            try
            {
                //ESEGUO la DELETE
                int rowsAffected = cmd.ExecuteNonQuery();
                // Unlike UpdateRow, this goes through ResolveConflict, so a third unresolved
                // attempt on the same row throws instead of retrying.
                if (rowsAffected == 0)
                {
                    ResolveConflict(ReconcileDataOperation.Delete, context, null);
                }
            }
            catch (Exception)
            {
                throw; //non posso fare qulcosa se l'eccezione è una Guid duplicata.
            }
            finally
            {
                if (disposeCmd)
                {
                    cmd.Dispose();
                }
            }
        }

        /// <summary>
        /// Caps attempts per row. The first and second calls reach ResolveRowConflict, while the
        /// third throws SyncReconcileDataException with code 300, which ReconcileRow catches and
        /// logs before moving on.
        /// </summary>
        protected void ResolveConflict(ReconcileDataOperation operation, ReconcileRowContext context, Exception innerException)
        {
            resolveAttempt++;
            if (resolveAttempt > 2)
            {
                throw new SyncReconcileDataException(300,
                    Conversions.FormatEnum(typeof(ReconcileDataOperation), operation) + " aborted", context.Row);
            }

            ResolveRowConflict(operation, context, innerException);
        }

        /// <summary>
        /// Created on first use and reused for every logged conflict until Dispose.
        /// </summary>
        private IDbCommand LogConflictCommand
        {
            get
            {
                if (this.logConflictCommand == null)
                {
                    string cmdString = "INSERT INTO SysSyncConflict " +
                                       "(SessionId, " +
                                       "SyncDataId, " +
                                       "PartId, " +
                                       "Tabella, " +
                                       "DataIns, " +
                                       "ErrCod, " +
                                       "ErrMes, " +
                                       "Dati)" +
                                       " VALUES (" +
                                       "@SessionId, " +
                                       "@SyncDataId, " +
                                       "@PartId, " +
                                       "@Tabella, " +
                                       "@DataIns, " +
                                       "@ErrCod, " +
                                       "@ErrMes, " +
                                       "@Dati)";

                    this.logConflictCommand = session.CreateCommand(cmdString);
                    this.logConflictCommand.AddParameter("@SessionId", DbType.AnsiString, 50);
                    this.logConflictCommand.AddParameter("@SyncDataId", DbType.Int64);
                    this.logConflictCommand.AddParameter("@PartId", DbType.AnsiString, 20);
                    this.logConflictCommand.AddParameter("@Tabella", DbType.AnsiString, 20);
                    this.logConflictCommand.AddParameter("@DataIns", DbType.DateTime);
                    this.logConflictCommand.AddParameter("@ErrCod", DbType.Int32);
                    this.logConflictCommand.AddParameter("@ErrMes", DbType.AnsiString, 255);
                    this.logConflictCommand.AddParameter("@Dati", DbType.String);
                }
                return this.logConflictCommand;
            }
        }

        protected virtual void LogConflict(SyncReconcileDataException exc)
        {
            long SyncDataId = exc.RawData.Field<long>("SyncId");
            string errmes = exc.ToString();
            if (errmes.Length > 255)
            {
                // For example, a 300-character message keeps characters 0 to 254.
                errmes = errmes.Substring(0, 255);
            }

            var cmd = LogConflictCommand;
            cmd.SetParameterValue("@SessionId", session.Id);
            cmd.SetParameterValue("@SyncDataId", SyncDataId);
            cmd.SetParameterValue("@PartId", session.SubscriberPartId);
            cmd.SetParameterValue("@Tabella", tableFile.Name);
            cmd.SetParameterValue("@DataIns", DateTime.Now);
            cmd.SetParameterValue("@ErrCod", exc.Code);
            cmd.SetParameterValue("@ErrMes", errmes);
            cmd.SetParameterValue("@Dati", exc.Data);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Builds the query with the Guid as a literal and returns true for any non-zero count.
        /// </summary>
        protected bool ExistsRecordByGuid(string table, Guid whereGuid)
        {
            string cmdString = string.Format("SELECT COUNT(*) FROM {0} WHERE Guid = {1}", table, whereGuid.ToSql());
            object retObj = null;
            using (var cmd = session.CreateCommand(cmdString))
            {
                retObj = cmd.ExecuteScalar();
            }

            return Convert.ToInt64(retObj) != 0;
        }

        /// <summary>
        /// Relies on GetGuidRecordByPK returning Guid.Empty when no record or no key is found.
        /// </summary>
        protected bool ExistsRecordByPK(string table, Row row)
        {
            return GetGuidRecordByPK(table, row) != Guid.Empty;
        }

        /// <summary>
        /// Looks up the stored Guid by the row's primary-key values. It returns Guid.Empty when the
        /// schema has no primary-key columns or the query returns no row.
        /// </summary>
        protected Guid GetGuidRecordByPK(string table, Row row)
        {
            Guid guid = Guid.Empty;
            List<Column> columns = row.Table.Schema.PrimaryKey.Columns.Select(c => c.Column).ToList();
            if (columns != null && columns.Count > 0)
            {
                string where = GetWhere(columns, row);
                string cmdString = string.Format("SELECT Guid FROM {0} WHERE {1}", table, where);
                object retObj = null;
                using (var cmd = session.CreateCommand(cmdString))
                {
                    retObj = cmd.ExecuteScalar();
                }
                if (retObj != null)
                {
                    guid = (Guid)retObj;
                }
            }
            return guid;
        }



        protected string GetWherePK(string table, Row row)
        {
            List<Column> columns = row.Table.Schema.PrimaryKey.Columns.Select(c => c.Column).ToList();
            return GetWhere(columns, row);
        }

        /// <summary>
        /// Joins "name = literal" pairs with AND and strips the trailing " AND ", which is 5
        /// characters. For example, "A = 1 AND B = 2 AND " becomes "A = 1 AND B = 2". An empty
        /// column list gives an empty string.
        /// </summary>
        protected string GetWhere(ICollection<Column> columns, Row row)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var column in columns)
            {
                sb.AppendFormat("{0} = {1} AND ", column.Name, row[column].ToSql());
            }
            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 5, 5);
            }

            return sb.ToString();
        }

        /// <summary>
        /// keyField is always appended, so the buffer is never empty and the trailing " AND " is
        /// always removed.
        /// </summary>
        protected string GetWhere(Row row, string keyField, params string[] keyFields)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0} = {1} AND ", keyField, row[keyField].ToSql());
            foreach (var field in keyFields)
            {
                sb.AppendFormat("{0} = {1} AND ", field, row[field].ToSql());
            }
            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 5, 5);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Adds a SysSyncData entry with literal SQL. getdate() sets the timestamp on the database
        /// side, the operation is stored as its byte value, and Transact and Data are left null.
        /// </summary>
        protected void InsertSyncData(string table, Guid guid, long? verRec, long? precVerRec, ReconcileDataOperation operation)
        {
            string cmdtext = string.Format("INSERT INTO SysSyncData (PubId, Tabella, GuidRec, VerRec, PrecVerRec, DataIns, Oper, Transact, Data) VALUES ({0}, {1}, {2}, {3}, {4}, getdate(), {5}, null, null)",
                                               ((int)session.Az).ToSql(),
                                               table.ToSql(),
                                               guid.ToSql(),
                                               verRec.ToSql("null"),
                                               precVerRec.ToSql("null"),
                                               ((byte)operation).ToSql());
            using (var cmd = session.CreateCommand(cmdtext))
            {
                cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Selects how update and delete commands find the target row. Only UpdateRow handles PK.
        /// </summary>
        protected enum WhereType
        {
            GuidAndVerRec = 0,
            Guid = 1,
            PK = 2
        }

        /// <summary>
        /// Maps a .NET type to the DbType used for command parameters. Nullable forms map like
        /// their underlying types, and object maps to String. Any other type makes the dictionary
        /// indexer throw KeyNotFoundException.
        /// </summary>
        protected System.Data.DbType GetDbType(Type type)
        {
            if (typeMap == null)
            {
                typeMap = new Dictionary<Type, System.Data.DbType>();

                typeMap[typeof(byte)] = System.Data.DbType.Byte;
                typeMap[typeof(sbyte)] = System.Data.DbType.SByte;
                typeMap[typeof(short)] = System.Data.DbType.Int16;
                typeMap[typeof(ushort)] = System.Data.DbType.UInt16;
                typeMap[typeof(int)] = System.Data.DbType.Int32;
                typeMap[typeof(uint)] = System.Data.DbType.UInt32;
                typeMap[typeof(long)] = System.Data.DbType.Int64;
                typeMap[typeof(ulong)] = System.Data.DbType.UInt64;
                typeMap[typeof(float)] = System.Data.DbType.Single;
                typeMap[typeof(double)] = System.Data.DbType.Double;
                typeMap[typeof(decimal)] = System.Data.DbType.Decimal;
                typeMap[typeof(bool)] = System.Data.DbType.Boolean;
                typeMap[typeof(string)] = System.Data.DbType.String;
                typeMap[typeof(char)] = System.Data.DbType.StringFixedLength;
                typeMap[typeof(Guid)] = System.Data.DbType.Guid;
                typeMap[typeof(DateTime)] = System.Data.DbType.DateTime;
                typeMap[typeof(byte[])] = System.Data.DbType.Binary;
                typeMap[typeof(byte?)] = System.Data.DbType.Byte;
                typeMap[typeof(sbyte?)] = System.Data.DbType.SByte;
                typeMap[typeof(short?)] = System.Data.DbType.Int16;
                typeMap[typeof(ushort?)] = System.Data.DbType.UInt16;
                typeMap[typeof(int?)] = System.Data.DbType.Int32;
                typeMap[typeof(uint?)] = System.Data.DbType.UInt32;
                typeMap[typeof(long?)] = System.Data.DbType.Int64;
                typeMap[typeof(ulong?)] = System.Data.DbType.UInt64;
                typeMap[typeof(float?)] = System.Data.DbType.Single;
                typeMap[typeof(double?)] = System.Data.DbType.Double;
                typeMap[typeof(decimal?)] = System.Data.DbType.Decimal;
                typeMap[typeof(bool?)] = System.Data.DbType.Boolean;
                typeMap[typeof(char?)] = System.Data.DbType.StringFixedLength;
                typeMap[typeof(Guid?)] = System.Data.DbType.Guid;
                typeMap[typeof(DateTime?)] = System.Data.DbType.DateTime;
                typeMap[typeof(object)] = System.Data.DbType.String;
            }

            return typeMap[type];
        }

        /// <summary>
        /// Treats a column as null when it is absent from the row's schema, holds NULL, or, for
        /// DateTime columns, holds DateTime.MinValue, which is how an unset date is stored in the
        /// row.
        /// </summary>
        protected bool IsSqlNullValue(Row row, DataColumn column)
        {
            string columnName = column.NameWithoutTable;
            if (row.Table.Schema.Columns[columnName] == null || row.IsNull(columnName))
            {
                return true;
            }

            if (column.Type.ToNetType() == typeof(DateTime) && row.Field<DateTime>(columnName) == DateTime.MinValue)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Base disposal runs first, then every cached command is disposed. After ExecuteCommand
        /// the dictionaries are already empty, so only the conflict-log command may still be left.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                //insertCommands
                foreach (var v in insertCommands)
                {
                    v.Value.Dispose();
                }
                insertCommands.Clear();

                //updateCommands
                foreach (var kvp in updateCommands)
                {
                    foreach (var v in kvp.Value)
                    {
                        v.Value.Dispose();
                    }
                }
                updateCommands.Clear();

                //deleteCommands
                foreach (var kvp in deleteCommands)
                {
                    foreach (var v in kvp.Value)
                    {
                        v.Value.Dispose();
                    }
                }
                deleteCommands.Clear();

                if (this.logConflictCommand != null)
                {
                    this.logConflictCommand.Dispose();
                    this.logConflictCommand = null;
                }
            }
        }
    }
}
