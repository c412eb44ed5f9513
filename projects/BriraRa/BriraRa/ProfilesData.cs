/*
 * Opens or builds the profiles database through its LocalStorage base. The constructor creates the
 * file and every table when the file is missing; otherwise it checks the stored schema version,
 * migrating it or backing the file up and rebuilding it on mismatch, and then looks up a temporary
 * path. The other methods read and write AzSettings, ConSettings and GridTemplate rows;
 * GridTemplate holds a ProfileGrid's column order, headers, widths and display options keyed by
 * Cod and ProcID. Table DDL is split by engine where SQL Server Compact and SQLite syntax differ,
 * and a code of -1 selects the row flagged def = 1.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using BriraRa.Extensions;
using LorleTec.Core;

namespace BriraRa
{
    /// <summary>
    /// Specializzazione di LocalStorage per il database Profili
    /// </summary>
    public class ProfilesData: LocalStorage
    {

        /// <summary>
        /// Used as the nvarchar length of the pathdb and pathcat columns in AzSettings.
        /// </summary>
        public const int MAX_PATH_LENGTH = 262;

        // Versione database
        const string DB_VER = "2.1";

        /// <summary>
        /// The order matters: tables can only be created after CreateDatabase, and GetTempPath
        /// needs the tables to exist, so it runs last.
        /// </summary>
        public ProfilesData(string filename)
            : base(filename)
        {
            try
            {
                if (!Exists)
                {
                    // CreateDatabase is followed by CreateAllTables here and again in the
                    // version-mismatch branch.
                    CreateDatabase();

                    // Crea tutte le tabelle una tantum
                    CreateAllTables();

                }
                else
                {
                    try
                    {
                        // Database esistente: controlla versione
                        CheckDbVersion();
                    }
                    catch (DbVersionException ex)
                    {
                        // A DbVersionException reaches this point only after CheckDbVersion has
                        // backed up the old file, so the settings it held survive in the backup
                        // while the database is rebuilt empty.
                        Shared.HandleError(this, ex);
                        CreateDatabase();

                        // Crea tutte le tabelle una tantum
                        CreateAllTables();

                    }
                }

                TempPath = GetTempPath();

            }
            catch (Exception ex)
            {
                // Any other failure removes the database file before rethrowing, so the next start
                // takes the !Exists path and builds it from scratch.
                DeleteDatabase();
                throw ex;
            }
        }

        /// <summary>
        /// Returns the configured temporary path, or an empty string when it is not set, not found
        /// or not an existing directory.
        /// </summary>
        string GetTempPath()
        {
            // On SQLite the OptionKeys and OptionValues tables queried below are not created by
            // CreateAllTables, so the lookup is skipped.
            if (Shared.DataProvider.EngineType == Shared.DbEngine.SQLite)
                return "";

            string tempPath = string.Empty;
            try
            {
                // The option lives under the top-level key named Globali (ParentId 0); its Id
                // becomes the KeyId filter of the second query.
                string sql = "SELECT Id FROM OptionKeys WHERE name = " + Conversions.ToSql("Globali") + " AND ParentId = 0";
                int idKey = ExecuteScalarInt(sql);
                sql = "SELECT Val FROM OptionValues WHERE name = " + Conversions.ToSql("Path SQLCE Temp Db");
                sql += " AND KeyId = " + Conversions.ToSql(idKey);
                // Only the global entry is wanted, which is stored with an empty Username and
                // Area.
                sql += " AND (Username = '' AND Area = '')";
                tempPath = ExecuteScalarString(sql);
                if (!Directory.Exists(tempPath))
                    tempPath = string.Empty;
            }
            catch (Exception) { }
            return tempPath;
        }

        #region Letture e update

        /// <summary>
        /// Returns a ComboBoxClass per AzSettings row, ordered by description, with Cod turned into
        /// a string. On error the rows read so far are returned after the error is reported, and
        /// the wait cursor is cleared in finally in every case.
        /// </summary>
        public ArrayList GetListAz()
        {
            WaitCursor.Show(true);

            ArrayList arList = new ArrayList();
            DbDataReader dbr = null;
            try
            {
                string sql = "SELECT cod, des FROM AzSettings ORDER BY des";
                dbr = ExecuteReader(sql);
                while (dbr.Read())
                {
                    Shared.ComboBoxClass item = new Shared.ComboBoxClass();
                    item.Cod = Conversions.ToInt(dbr, "Cod").ToString();
                    item.Des = Conversions.ToString(dbr, "Des");
                    arList.Add(item);
                }

            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
            finally
            {
                if (dbr != null && !dbr.IsClosed)
                    dbr.Close();
                WaitCursor.Show(false);
            }
            return arList;
        }

        /// <summary>
        /// Same as GetListAz but ordered by code. When the table is empty it returns a single
        /// placeholder entry with Cod -1, which GetParamCon treats as a request for the def = 1
        /// row.
        /// </summary>
        public ArrayList GetListCon()
        {
            WaitCursor.Show(true);
            ArrayList arList = new ArrayList();
            DbDataReader dbr = null;
            try
            {
                string sql = "SELECT cod, des FROM ConSettings ORDER BY cod";
                dbr = ExecuteReader(sql);
                while (dbr.Read())
                {
                    Shared.ComboBoxClass item = new Shared.ComboBoxClass();
                    item.Cod = Conversions.ToInt(dbr, "Cod").ToString();
                    item.Des = Conversions.ToString(dbr, "Des");
                    arList.Add(item);
                }

                if (arList.Count == 0)
                {
                    Shared.ComboBoxClass item = new Shared.ComboBoxClass();
                    item.Cod = "-1";
                    item.Des = "One Demo";
                    arList.Add(item);
                }

                return arList;
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
            finally
            {
                if (dbr != null && !dbr.IsClosed)
                    dbr.Close();
                WaitCursor.Show(false);
            }
            return arList;
        }

        /// <summary>
        /// With cod -1 the filter is def = 1, so the result may hold zero or several rows if no row
        /// or more than one row carries the flag; otherwise it selects by primary key.
        /// </summary>
        public DataTable GetParamAz(int cod)
        {
            string sql = "SELECT cod, des, codage, lastsync, Uid, Pwd, SqlServer, SqlAuth, SqlUid,";
            sql += " SqlPwd, DbSql, Publication, Subscriber, PathDb, PathCat, Def";
            if (cod == -1)
                sql += " FROM AzSettings WHERE def = 1";
            else
                sql += " FROM AzSettings WHERE cod = " + Conversions.ToSql(cod);
            return Execute(sql);
        }

        /// <summary>
        /// ConSettings rows belong to a company code, so codaz is always in the filter; cod -1
        /// picks the default row of that company instead of a specific one.
        /// </summary>
        public DataTable GetParamCon(int codaz, int cod)
        {
            string sql = "SELECT codaz, cod, des, iisserver, proxyserver, proxyuid, proxypwd, def";
            if (cod == -1)
                sql += " FROM ConSettings WHERE codaz = " + Conversions.ToSql(codaz) + " AND def = 1";
            else
                sql += " FROM ConSettings WHERE codaz = " + Conversions.ToSql(codaz) + " AND cod = " + Conversions.ToSql(cod);
            return Execute(sql);
        }

        /// <summary>
        /// Gives the next free code as the highest existing one plus one; with codes 1, 2 and 5 it
        /// returns 6, regardless of gaps.
        /// </summary>
        public int GetMaxParamAz()
        {
            string sql = "SELECT MAX(cod) AS maxcod FROM AzSettings";
            return ExecuteScalarInt(sql) + 1;
        }

        /// <summary>
        /// Same as GetMaxParamAz but counted only among the ConSettings rows of company codaz,
        /// because ConSettings has the two-column key (CodAz, Cod).
        /// </summary>
        public int GetMaxParamCon(int codaz)
        {
            string sql = "SELECT MAX(cod) AS maxcod FROM ConSettings WHERE codaz = " + Conversions.ToSql(codaz);
            return ExecuteScalarInt(sql) + 1;
        }

        /// <summary>
        /// The SELECT and the key column Cod let GetAdapterCommand build the adapter's commands;
        /// DbDataAdapter.Update then inserts, updates or deletes each row of dt according to its
        /// row state.
        /// </summary>
        public void SaveParamAz(int cod, DataTable dt)
        {
            string sql = "SELECT cod, des, codage, lastsync, Uid, Pwd, SqlServer, SqlAuth, SqlUid,";
            sql += " SqlPwd, DbSql, Publication, Subscriber, PathDb, PathCat, Def";
            sql += " FROM AzSettings WHERE cod = " + Conversions.ToSql(cod);
            DbDataAdapter adapter = GetAdapterCommand(sql, dt.Columns, new string[] { "Cod" });
            adapter.Update(dt);
        }

        /// <summary>
        /// Both CodAz and Cod are passed as key columns because they form the ConSettings primary
        /// key.
        /// </summary>
        public void SaveParamCon(int codaz, int cod, DataTable dt)
        {
            string sql = "SELECT codaz, cod, des, iisserver, proxyserver, proxyuid, proxypwd, def";
            sql += " FROM ConSettings WHERE codaz = " + Conversions.ToSql(codaz) + " AND cod = " + Conversions.ToSql(cod);
            DbDataAdapter adapter = GetAdapterCommand(sql, dt.Columns, new string[] { "CodAz", "Cod" });
            adapter.Update(dt);
        }

        /// <summary>
        /// Deleting the stored row restores the defaults: afterwards LoadGridTemplate finds nothing
        /// and leaves the profile unchanged, and the profile's Cod is not set from a row.
        /// </summary>
        public void DefaultTemplate(int cod, string procid)
        {
            try
            {
                ExecuteNonQuery("DELETE FROM GridTemplate WHERE cod = " + Conversions.ToSql(cod) +
                    " AND ProcID = " + Conversions.ToSql(procid));
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
        }

        /// <summary>
        /// When no row exists for cod and procid the profile is left untouched. Errors are reported
        /// through Shared.HandleError, not thrown, so a failure part-way through can leave the
        /// profile partly updated.
        /// </summary>
        public void LoadGridTemplate(int cod, string procid, ProfileGrid profile)
        {
            try
            {
                WaitCursor.Show(true);
                string sql = "SELECT cod, ProcID, SortField, FindField, ShowData, FontSize, Fields, CheckBox";
                sql += " FROM GridTemplate WHERE cod = " + Conversions.ToSql(cod) + " AND ProcID = " + Conversions.ToSql(procid);

                using (DbDataReader rdr = ExecuteReader(sql))
                {
                    if (rdr.Read())
                    {
                        profile.ProcID = procid;
                        profile.Cod = Conversions.ToInt(rdr, "Cod");
                        profile.SortField = Conversions.ToString(rdr, "SortField");
                        profile.DefaultSearchField = Conversions.ToString(rdr, "FindField");
                        profile.ShowData = Conversions.ToBool(rdr, "ShowData");
                        // FontSize is stored as a float column and read as a double, then narrowed
                        // to the single-precision value the profile holds.
                        profile.FontSize = Convert.ToSingle(Conversions.ToDouble(rdr, "FontSize"));

                        string fields = Conversions.ToString(rdr, "Fields");
                        if (!string.IsNullOrEmpty(fields))
                        {
                            // Fields is a comma-separated list in display order. An entry is
                            // either a plain field name or {name;header;width} with width
                            // optional, e.g. {Des;Descrizione;120} gives field Des, header
                            // Descrizione and width 120.
                            string[] splitted = fields.Split(new char[] { ',' });
                            for (int i = 0; i < splitted.Length; i++)
                            {
                                string field = splitted[i].Trim();
                                string headerText = null;
                                // Width -1 and a null header mean the entry carries no override,
                                // so the field keeps its current width and header text.
                                int width = -1;
                                if (field.StartsWith("{"))
                                {
                                    // Strips the surrounding braces; an entry in braces without a
                                    // ';' has no parts[1] and throws, which the outer catch
                                    // reports.
                                    headerText = field.Substring(1, field.Length - 2);
                                    string[] parts = headerText.Split(';');
                                    field = parts[0];
                                    headerText = parts[1];
                                    if (parts.Length > 2)
                                        Shared.TryParse(parts[2], out width);
                                }

                                int index = profile.AllFieldsIndexOf(field);
                                if (index >= 0)
                                {
                                    ProfileGrid.GridField gfield = (ProfileGrid.GridField)profile.AllFields[index];
                                    // Moves the field to position i so that AllFields ends up in
                                    // the stored order; names not found in AllFields are skipped.
                                    if (index != i)
                                    {
                                        profile.AllFields.Remove(gfield);
                                        profile.AllFields.Insert(i, gfield);
                                    }
                                    if (headerText != null)
                                        gfield.HeaderText = headerText;
                                    if (width >= 0)
                                        gfield.Width = width;

                                    gfield.Visible = true;
                                }
                            }

                            // I campi non presenti in elenco vengono nascosti
                            for (int i = splitted.Length; i < profile.AllFields.Count; i++)
                            {
                                ProfileGrid.GridField gfield = (ProfileGrid.GridField)profile.AllFields[i];
                                gfield.Visible = false;
                            }
                        }
                        profile.CheckBox = Conversions.ToBool(rdr, "CheckBox");
                    }
                }
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
            finally
            {
                WaitCursor.Show(false);
            }
        }


        /// <summary>
        /// Returns true when data equals any element of fields after trimming, ignoring case; an
        /// empty array gives false.
        /// </summary>
        private bool ArrayContains(string data, string[] fields)
        {
            foreach (string item in fields)
            {
                string field = item.Trim();
                if (String.Compare(data, field, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        public void SaveGridTemplate(int cod, ProfileGrid profgrid)
        {
            WaitCursor.Show(true);
            try
            {
                string sql;
                DbCommand cmd = GetCommand();
                // Cod 0 marks a profile with no stored row, because LoadGridTemplate sets Cod
                // only when a row exists and a successful insert sets it here. That case
                // inserts, and any other value updates.
                if (profgrid.Cod == 0)
                {
                    // The ? placeholders are positional, so the AddParameter and SetParameterValue
                    // calls must follow the column order of this INSERT.
                    sql = "INSERT INTO GridTemplate";
                    sql += " (Cod, ProcID, SortField, FindField, ShowData, FontSize, Fields, CheckBox)";
                    sql += " VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
                    cmd.AddParameter("@p1", DbType.Int32);
                    // The 20-character text parameters match the nvarchar(20) ProcID, SortField
                    // and FindField columns created in CreateAllTables.
                    cmd.AddParameter("@p2", DbType.String, 20);
                    cmd.AddParameter("@p3", DbType.String, 20);
                    cmd.AddParameter("@p4", DbType.String, 20);
                    cmd.AddParameter("@p5", DbType.Boolean);
                    cmd.AddParameter("@p6", DbType.Double);
                    cmd.AddParameter("@p7", DbType.String);
                    cmd.AddParameter("@p8", DbType.Boolean);
                    cmd.SetParameterValue("@p1", cod);
                    cmd.SetParameterValue("@p2", profgrid.ProcID);
                    cmd.SetParameterValue("@p3", profgrid.SortField);
                    cmd.SetParameterValue("@p4", profgrid.DefaultSearchField);
                    cmd.SetParameterValue("@p5", profgrid.ShowData);
                    cmd.SetParameterValue("@p6", profgrid.FontSize);
                    cmd.SetParameterValue("@p7", ProfileGrid.SerializeFields(profgrid.AllFields, ProfileGrid.FieldOptions.Visible));
                    cmd.SetParameterValue("@p8", profgrid.CheckBox);
                }
                else
                {
                    // Here the key values come last, because Cod and ProcID are the final two
                    // placeholders, after the SET columns.
                    sql = "UPDATE GridTemplate SET";
                    sql += " SortField=?, FindField=?, ShowData=?, FontSize=?, Fields=?, CheckBox=?";
                    sql += " WHERE Cod=? AND ProcID=?";
                    cmd.AddParameter("@p1", DbType.String, 20);
                    cmd.AddParameter("@p2", DbType.String, 20);
                    cmd.AddParameter("@p3", DbType.Boolean);
                    cmd.AddParameter("@p4", DbType.Double);
                    cmd.AddParameter("@p5", DbType.String);
                    cmd.AddParameter("@p6", DbType.Boolean);
                    cmd.AddParameter("@p7", DbType.Int32);
                    cmd.AddParameter("@p8", DbType.String, 20);
                    cmd.SetParameterValue("@p1", profgrid.SortField);
                    cmd.SetParameterValue("@p2", profgrid.DefaultSearchField);
                    cmd.SetParameterValue("@p3", profgrid.ShowData);
                    cmd.SetParameterValue("@p4", profgrid.FontSize);
                    cmd.SetParameterValue("@p5", ProfileGrid.SerializeFields(profgrid.AllFields, ProfileGrid.FieldOptions.Visible));
                    cmd.SetParameterValue("@p6", profgrid.CheckBox);
                    cmd.SetParameterValue("@p7", profgrid.Cod);
                    cmd.SetParameterValue("@p8", profgrid.ProcID);
                }

                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
                // After a successful insert the profile takes the code it was stored under, so the
                // next save takes the UPDATE branch; a failed insert throws before this line and
                // leaves Cod at 0.
                if (profgrid.Cod == 0)
                    profgrid.Cod = cod;
            }
            catch (Exception ex)
            {
                Shared.HandleError(this, ex);
            }
            // Placed after the try/catch instead of in finally; since the catch does not rethrow,
            // it runs on both success and failure.
            WaitCursor.Show(false);
        }

        #endregion Letture e update

        /// <summary>
        /// Crea il database completo di tutte le tabelle
        /// </summary>
        private void CreateAllTables()
        {
            WaitCursor.Show(true);
            try
            {
                string sql;

                // Tabella versione
                sql = "CREATE TABLE Version (";
                // SQL Server Compact declares the auto-numbered key with IDENTITY and a named
                // constraint; the other branch uses SQLite's INTEGER PRIMARY KEY AUTOINCREMENT.
                if (Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE)
                {
                    sql += "Id int IDENTITY (1, 1) NOT NULL, ";
                    sql += "Ver nvarchar (10) NULL, ";
                    sql += "CONSTRAINT PK_Version PRIMARY KEY(Id))";
                }
                else
                {
                    sql += "Id INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, ";
                    sql += "Ver nvarchar (10) NULL)";
                }
                ExecuteNonQuery(sql);
                // Tabella parametri accesso db AZIENDALE
                sql = "CREATE TABLE AzSettings (";
                sql += "Cod int NOT NULL, ";
                sql += "Des nvarchar(15) NULL, ";
                sql += "Lastsync datetime NULL, ";
                sql += "CodAge nvarchar(5) NULL, ";
                sql += "uid nvarchar(50) NULL, ";
                sql += "pwd nvarchar(50) NULL, ";
                sql += "sqlserver nvarchar(30) NULL, ";
                sql += "Sqlauth bit NULL, ";
                sql += "sqluid nvarchar(50) NULL, ";
                sql += "sqlpwd nvarchar(50) NULL, ";
                sql += "dbsql nvarchar(20) NULL, ";
                sql += "publication nvarchar(20) NULL, ";
                sql += "subscriber nvarchar(50) NULL, ";
                sql += "pathdb nvarchar(" + MAX_PATH_LENGTH + ") NULL, ";
                sql += "pathcat nvarchar(" + MAX_PATH_LENGTH + ") NULL, ";
                sql += "def bit NULL, ";
                sql += "CONSTRAINT PK_AzSettings PRIMARY KEY(Cod))";
                ExecuteNonQuery(sql);

                // Tabella parametri di connessione
                sql = "CREATE TABLE ConSettings (";
                sql += "CodAz int NOT NULL, ";
                sql += "Cod int NOT NULL, ";
                sql += "Des nvarchar(15) NULL, ";
                sql += "iisserver nvarchar(80) NULL, ";
                sql += "proxyserver nvarchar(30) NULL, ";
                sql += "proxyuid nvarchar(50) NULL, ";
                sql += "proxypwd nvarchar(50) NULL, ";
                sql += "def bit NULL, ";
                sql += "CONSTRAINT PK_ConSettings PRIMARY KEY(CodAz, Cod))";
                ExecuteNonQuery(sql);

                // Tabella impostazioni grid
                sql = "CREATE TABLE GridTemplate (";
                sql += "Cod int NOT NULL, ";
                sql += "ProcID nvarchar(20) NOT NULL, ";
                sql += "SortField nvarchar(20) NULL, ";
                sql += "FindField nvarchar(20) NULL, ";
                sql += "ShowData bit NULL, ";
                sql += "FontSize float NULL, ";
                sql += "Fields ntext NULL, ";
                sql += "InputFields ntext NULL, ";
                sql += "CheckBox bit NULL, ";
                sql += "CONSTRAINT PK_GridTemplate PRIMARY KEY(Cod, ProcID))";
                ExecuteNonQuery(sql);

                // OptionKeys and OptionValues exist only on SQL Server Compact, which is why
                // GetTempPath returns early on SQLite.
                if (Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE)
                {
                    sql = "CREATE TABLE OptionKeys (";
                    if (Shared.DataProvider.EngineType == Shared.DbEngine.SqlCE)
                    {
                        sql += "Id int IDENTITY (1, 1) NOT NULL, ";
                        sql += "Name nvarchar (20) NOT NULL, ";
                        sql += "ParentId int NULL, ";
                        sql += "CONSTRAINT PK_OptionKeys PRIMARY KEY(Id))";
                    }
                    else
                    {
                        sql += "Id INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, ";
                        sql += "Name nvarchar (20) NOT NULL , ";
                        sql += "ParentId int NULL)";
                    }
                    ExecuteNonQuery(sql);

                    sql = "CREATE TABLE OptionValues (";
                    sql += "KeyId int NOT NULL , ";
                    sql += "Name nvarchar (20) NOT NULL , ";
                    sql += "Area nvarchar (20) NOT NULL , ";
                    sql += "Username nvarchar (20) NOT NULL , ";
                    sql += "Type tinyint NULL , ";
                    sql += "Val nvarchar (50) NULL, ";
                    // The option key includes Area and Username, so one option name can hold
                    // separate values per area and user; empty strings mark the global value.
                    sql += "CONSTRAINT PK_OptionValues PRIMARY KEY(KeyId, Name, Area, Username))";
                    ExecuteNonQuery(sql);
                }

                // Valori di default
                ExecuteNonQuery("INSERT INTO Version (Ver) VALUES (" + Conversions.ToSql(DB_VER) + ")");

                WaitCursor.Show(false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region Migration

        /// <summary>
        /// Reads the stored version and compares it with DB_VER ignoring case. On a mismatch it
        /// tries a migration; if that is not possible, it backs up the file and rethrows
        /// DbVersionException, which the constructor answers by rebuilding the database. Any other
        /// exception, such as a failed read, propagates to the constructor, which deletes the file.
        /// </summary>
        private void CheckDbVersion()
        {
            string version = "0.0";
            try
            {
                try
                {
                    version = ExecuteScalarString("Select ver from Version where Id = 1");
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                if (String.Compare(version, DB_VER, true) != 0)
                {
                    if (!MigrateDbFrom(version))
                        throw new DbVersionException();
                }
            }
            catch (DbVersionException ex)
            {
                // Fa un backup del vecchio database Profili
                string destFilename = Path.Combine(Path.GetDirectoryName(FileName), Path.GetFileNameWithoutExtension(FileName));
                // The backup sits beside the original with the old version appended, e.g.
                // Profili.sdf at version 1.5 becomes Profili_V1.5.sdf.
                destFilename += "_V" + version + Path.GetExtension(FileName);
                Backup(destFilename);
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Esegue la migrazione del database Profili dalla versione passata per buona a quella attuale
        /// </summary>
        private bool MigrateDbFrom(string version)
        {
            // Only version 2.0 has a migration path; any other version returns false, which
            // CheckDbVersion turns into a DbVersionException.
            bool ok = false;
            try
            {
                if (String.Compare(version, "2.0", true) == 0)
                {
                    // CodAge va ad AzSettings
                    Execute("ALTER TABLE AzSettings ADD COLUMN CodAge nvarchar(5) NULL");
                    ok = true;
                }

                if (ok)
                {
                    // The version row is updated only after the schema change succeeded, so a
                    // failed migration keeps the old number and is tried again on the next start.
                    ExecuteNonQuery("UPDATE Version SET Ver = " + Conversions.ToSql(DB_VER));
                }

                return ok;
            }
            catch (Exception ex)
            {
                // Wrapping every failure as DbVersionException sends it to the backup-and-rebuild
                // path in CheckDbVersion instead of the constructor's delete path.
                throw new DbVersionException(ex);
            }
        }

        #endregion Migration

        /// <summary>
        /// Signals that the profiles database cannot be brought to DB_VER. Its fixed Italian
        /// message tells the user that the configuration parameters must be entered again, matching
        /// the rebuild that follows.
        /// </summary>
        class DbVersionException: Exception
        {
            const string errmes = "La versione del database Profili non risulta aggiornata.\r\nE' necessario inserire di nuovo i parametri di configurazione.";
            public DbVersionException()
                : base(errmes)
            {
            }

            public DbVersionException(Exception innerException)
                : base(errmes, innerException)
            {
            }
        }

    }


}
