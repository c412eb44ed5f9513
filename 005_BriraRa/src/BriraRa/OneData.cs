/*
 * Wraps a LocalStorage and exposes one process-wide instance through Data, which is built on first
 * use from the database path that Shared returns. The static Decodifica overloads build a SELECT
 * Des query filtered on Shared.AZIENDA and one key column, and turn an empty result into
 * "<INESISTENTE>". The instance methods pass queries, commands and transactions straight to the
 * wrapped storage, so they share its single connection and reused command. The remaining methods
 * create or reset working and sync tables with fixed CREATE TABLE and UPDATE statements.
 * Compatibility walks a slash-separated path over XML child nodes.
 */
using System;
using System.Windows.Forms;
using System.IO;
using LorleTec.Core;
using System.Data;
using System.Data.Common;

namespace BriraRa
{
    /// <summary>
    /// For SQLite, the constructor checks that the database folder exists and creates the file when
    /// it is missing; other engines skip both checks.
    /// </summary>
    public class OneData
    {
        /// <summary>
        /// Every query, command and transaction of this class goes through this storage, which is
        /// set once in the constructor.
        /// </summary>
        private LocalStorage localstorage;
        private short Az;
        /// <summary>
        /// Cached instance returned by Data; it stays null until Data is first read.
        /// </summary>
        private static OneData oneData;

        #region COSTRUTTORE
        /// <summary>
        /// Used only by Data: it gets the storage from Shared for the database path of the current
        /// parameters and then runs the checks in the public constructor.
        /// </summary>
        private OneData() : this(Shared.GetLocalStorage(Shared.GetCurrentParamAz.PathDb))
        {

        }

        /// <summary>
        /// The folder must already exist, or the constructor throws; only the file itself is
        /// created here.
        /// </summary>
        public OneData(LocalStorage localstorage)
        {
            this.localstorage = localstorage;
            Az = Shared.AZIENDA;

            if (Shared.DataProvider.EngineType == Shared.DbEngine.SQLite)
            {
                // verifico se il path del DB è valido
                try
                {
                    // GetDirectoryName of "\Db\x.db" gives "\Db"; only this folder is checked at
                    // this point.
                    string folder = Path.GetDirectoryName(this.localstorage.FileName);
                    if (!Directory.Exists(folder))
                    {
                        throw new Exception(string.Format("Database path not found: '{0}'", folder));
                    }

                    // se non esiste il DB creo il database
                    if (!File.Exists(this.localstorage.FileName))
                    {
                        // LocalStorage.CreateDatabase closes the connection and removes any old
                        // file before it asks the provider to create the new one.
                        this.localstorage.CreateDatabase();
                    }
                }
                catch (Exception ex)
                {
                    // Runs on any failure, including the missing-folder case; DeleteDatabase
                    // deletes only when the file exists, so with a missing folder there is nothing
                    // to remove before the rethrow.
                    this.localstorage.DeleteDatabase();
                    throw ex;
                }
            }
        }
        #endregion

        #region Proprietà
        /// <summary>
        /// Rebuilt by LocalStorage on each read from its file name, the engine type and TempPath.
        /// </summary>
        public string ConnectionString
        {
            get { return this.localstorage.ConnectionString; }
        }
        #endregion

        #region Proprietà statiche
        /// <summary>
        /// The first read builds the instance through the private constructor, and later reads
        /// return that same object, so all static Decodifica calls without an explicit instance
        /// share one storage.
        /// </summary>
        internal static OneData Data
        {
            get
            {
                if (oneData == null)
                {
                    oneData = new OneData();
                }
                return oneData;
            }
        }
        #endregion

        #region Metodi statici
        /// <summary>
        /// Runs the caller's full query against the shared instance from Data.
        /// </summary>
        public static string Decodifica(string sql)
        {
            return Decodifica(Data, sql);
        }

        /// <summary>
        /// Reads the first column of the first row as a string. No rows, a NULL value and an empty
        /// value all come back from ExecuteScalarString as "", so all three become
        /// "&lt;INESISTENTE&gt;".
        /// </summary>
        public static string Decodifica(OneData data, string sql)
        {
            string str_return = data.localstorage.ExecuteScalarString(sql);
            if (str_return == "")
            {
                str_return = "<INESISTENTE>";
            }
            return str_return;
        }

        /// <summary>
        /// A null or empty key returns "&lt;INESISTENTE&gt;" without any query. Otherwise tbname
        /// "TbX", keyname "Cod" and keyvalue "A1" give SELECT Des FROM TbX WHERE Az = &lt;Az&gt;
        /// AND Cod = &lt;"A1" through Conversions.ToSql&gt;. The table and column names go into the
        /// SQL exactly as passed.
        /// </summary>
        public static string Decodifica(string tbname, string keyname, string keyvalue)
        {
            string str_return = "<INESISTENTE>";
            if (!string.IsNullOrEmpty(keyvalue))
            {
                OneData data = Data;
                string sql = "SELECT Des FROM " + tbname + " WHERE Az = " + Conversions.ToSql((int)Shared.AZIENDA) + " AND ";
                sql += keyname + " = " + Conversions.ToSql(keyvalue);
                str_return = data.localstorage.ExecuteScalarString(sql);
                if (str_return == string.Empty)
                {
                    str_return = "<INESISTENTE>";
                }
            }
            return str_return;
        }

        /// <summary>
        /// Integer key: it is written with ToString instead of Conversions.ToSql, and there is no
        /// empty-key shortcut. For example, keyname "Cod" with 15 gives "... AND Cod = 15", and 0
        /// is queried like any other value.
        /// </summary>
        public static string Decodifica(string tbname, string keyname, int keyvalue)
        {
            OneData data = Data;
            string sql = "SELECT Des FROM " + tbname + " WHERE Az = " + Conversions.ToSql((int)Shared.AZIENDA) + " AND ";
            sql += keyname + " = " + keyvalue.ToString();
            string str_return = data.localstorage.ExecuteScalarString(sql);
            if (str_return == string.Empty)
            {
                str_return = "<INESISTENTE>";
            }
            return str_return;
        }

        /// <summary>
        /// Same as the string-key overload, but against a given instance and without the
        /// null-or-empty check, so an empty key still goes through Conversions.ToSql and gets
        /// queried.
        /// </summary>
        public static string Decodifica(OneData data, string tbname, string keyname, string keyvalue)
        {
            string sql = "SELECT Des FROM " + tbname + " WHERE Az = " + Conversions.ToSql((int)Shared.AZIENDA) + " AND ";
            sql += keyname + " = " + Conversions.ToSql(keyvalue);
            string str_return = data.localstorage.ExecuteScalarString(sql);
            if (str_return == string.Empty)
            {
                str_return = "<INESISTENTE>";
            }
            return str_return;
        }

        /// <summary>
        /// Same as the integer-key overload, but against a given instance instead of Data.
        /// </summary>
        public static string Decodifica(OneData data, string tbname, string keyname, int keyvalue)
        {
            string sql = "SELECT Des FROM " + tbname + " WHERE Az = " + Conversions.ToSql((int)Shared.AZIENDA) + " AND ";
            sql += keyname + " = " + keyvalue.ToString();
            string str_return = data.localstorage.ExecuteScalarString(sql);
            if (str_return == string.Empty)
            {
                str_return = "<INESISTENTE>";
            }
            return str_return;
        }
        #endregion

        #region Metodi di istanza
        /// <summary>
        /// Closes and disposes the storage's shared command and connection; the next query opens a
        /// new connection through OpenConnection.
        /// </summary>
        public void CloseConnection()
        {
            localstorage.Close();
        }

        /// <summary>
        /// Closes the storage, then deletes the file with up to eleven timed attempts; nothing
        /// happens if the file is absent.
        /// </summary>
        public void DeleteDatabase()
        {
            localstorage.DeleteDatabase();
        }

        /// <summary>
        /// Opens the connection if needed. Pass the result to the overloads that take a
        /// DbTransaction so that their commands run inside it.
        /// </summary>
        public DbTransaction BeginTransaction()
        {
            return localstorage.BeginTransaction();
        }

        public int ExecuteNonQuery(string sql)
        {
            return localstorage.ExecuteNonQuery(sql);
        }
        /// <summary>
        /// Uses the storage's shared command with this transaction attached.
        /// </summary>
        public int ExecuteNonQuery(string sql, DbTransaction trans)
        {
            return localstorage.ExecuteNonQuery(sql, trans);
        }

        /// <summary>
        /// The reader comes from the storage's single shared command, which the next string-based
        /// call resets and reuses; the caller owns closing the reader.
        /// </summary>
        public DbDataReader ExecuteReader(string sql)
        {
            return localstorage.ExecuteReader(sql);
        }
        /// <summary>
        /// The caller's command is rebound to the storage's connection, which is opened first if
        /// needed.
        /// </summary>
        public DbDataReader ExecuteReader(DbCommand command)
        {
            return localstorage.ExecuteReader(command);
        }


        /// <summary>
        /// Returns "" for no rows or NULL, never null.
        /// </summary>
        public string ExecuteScalarString(string sql)
        {
            return localstorage.ExecuteScalarString(sql);
        }
        public string ExecuteScalarString(string sql, DbTransaction trans)
        {
            return localstorage.ExecuteScalarString(sql, trans);
        }

        /// <summary>
        /// Returns 0 for no rows or NULL, so a real zero cannot be told apart from a missing value.
        /// </summary>
        public int ExecuteScalarInt(string sql)
        {
            return localstorage.ExecuteScalarInt(sql);
        }

        public float ExecuteScalarFloat(string sql)
        {
            return localstorage.ExecuteScalarFloat(sql);
        }

        public decimal ExecuteScalarDecimal(string sql)
        {
            return localstorage.ExecuteScalarDecimal(sql);
        }

        /// <summary>
        /// Returns Shared.MIN_DATA for no rows or NULL.
        /// </summary>
        public DateTime ExecuteScalarDateTime(string sql)
        {
            return localstorage.ExecuteScalarDateTime(sql);
        }

        /// <summary>
        /// Returns only the column layout of the query, with no rows.
        /// </summary>
        public DataTable ExecuteSchema(string sql)
        {
            return localstorage.ExecuteSchema(sql);
        }

        public DataTable Execute(string sql)
        {
            return localstorage.Execute(sql);
        }

        /// <summary>
        /// Hands out the shared command after clearing its text, parameters and transaction.
        /// </summary>
        public DbCommand GetCommand()
        {
            return localstorage.GetCommand();
        }

        /// <summary>
        /// Unlike GetCommand, returns a new command on the open connection with no transaction,
        /// separate from the shared one.
        /// </summary>
        public DbCommand CreateCommand()
        {
            return localstorage.CreateCommand(null);
        }

        /// <summary>
        /// The adapter is bound to the storage's connection, which is opened first if needed; the
        /// caller disposes the adapter.
        /// </summary>
        public DbDataAdapter GetAdapter(string sql)
        {
            return localstorage.GetAdapter(sql);
        }
        #endregion

        #region Crea le tabelle di sistema
        /// <summary>
        /// Creates ProgrAnagTmp, ProgrMagTmp, ProgrRiordVTmp and ProgrRiordSTmp in that order while
        /// the wait cursor is shown. Each is a plain CREATE TABLE without IF NOT EXISTS, so the
        /// call fails on a database that already has any of them.
        /// </summary>
        internal static void CreateAllTables(LocalStorage storage)
        {
            WaitCursor.Show(true);
            CreateTableProgrAnagTmp(storage);
            CreateTableProgrMagTmp(storage);
            CreateTableProgrRiordTmp(storage);
            WaitCursor.Show(false);
        }

        /// <summary>
        /// Creates SysSyncConflict, then SysSyncData with its three indexes, then SysSyncSub and
        /// SysSyncSubState, all through this instance's storage. A failing statement stops the
        /// sequence, and the tables already made stay in place.
        /// </summary>
        private void CreateSystemTablesNo()
        {
            try
            {
                string sql = "CREATE TABLE [SysSyncConflict](";
                sql += "[Id] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,";
                sql += "[SessionId] varchar(50) NOT NULL COLLATE NOCASE,";
                sql += "[SyncDataId] bigint NOT NULL,";
                sql += "[PartId] varchar(20) NULL COLLATE NOCASE,";
                sql += "[Tabella] varchar(20) NULL COLLATE NOCASE,";
                sql += "[DataIns] datetime NULL,";
                sql += "[ErrCod] int NULL,";
                sql += "[ErrMes] varchar(100) NULL COLLATE NOCASE,";
                sql += "[Dati] text NULL";
                sql += ")";
                this.ExecuteNonQuery(sql);

                sql = "CREATE TABLE [SysSyncData] (";
                sql += "[Id] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,";
                sql += "[PubId] smallint  NOT NULL,";
                sql += "[Tabella] varchar(20)  NOT NULL COLLATE NOCASE,";
                sql += "[GuidRec] uniqueidentifier NOT NULL,";
                sql += "[VerRec] bigint NULL,";
                sql += "[PrecVerRec] bigint NULL,";
                sql += "[DataIns] datetime NOT NULL,";
                sql += "[Oper] tinyint NOT NULL,";
                sql += "[Transact] int NULL,";
                sql += "[ConflictId] bigint NULL,";
                sql += "[Data] varchar(512) NULL COLLATE NOCASE";
                sql += ")";
                this.ExecuteNonQuery(sql);

                // Single-column indexes on PubId, Tabella and Oper, the columns that SysSyncData
                // rows would be filtered by.
                this.ExecuteNonQuery("CREATE INDEX \"IX_SysSyncData_PubId\" on SysSyncData (PubId ASC)");
                this.ExecuteNonQuery("CREATE INDEX \"IX_SysSyncData_Tabella\" on SysSyncData (Tabella ASC)");
                this.ExecuteNonQuery("CREATE INDEX \"IX_SysSyncData_Oper\" on SysSyncData (Oper ASC)");

                sql = "CREATE TABLE [SysSyncSub] (";
                sql += "[PartId] varchar(20) NOT NULL PRIMARY KEY COLLATE NOCASE,";
                sql += "[Guid] uniqueidentifier ROWGUIDCOL NOT NULL,";
                sql += "[StaRec] tinyint NULL,";
                sql += "[DataIns] datetime NULL,";
                sql += "[DataMod] datetime NULL,";
                sql += "[UidIns] varchar(20) NULL COLLATE NOCASE,";
                sql += "[UidMod] varchar(20) NULL COLLATE NOCASE,";
                sql += "[PubId] smallint NULL,";
                sql += "[DataScad] datetime NULL";
                sql += ")";
                this.ExecuteNonQuery(sql);

                sql = "CREATE TABLE [SysSyncSubState] (";
                sql += "[PartId] varchar(20) NOT NULL COLLATE NOCASE,";
                sql += "[Tabella] varchar(20) NOT NULL COLLATE NOCASE,";
                sql += "[Guid] uniqueidentifier ROWGUIDCOL NOT NULL,";
                sql += "[StaRec] tinyint NULL,";
                sql += "[DataIns] datetime NULL,";
                sql += "[DataMod] datetime NULL,";
                sql += "[UidIns] varchar(20) NULL COLLATE NOCASE,";
                sql += "[UidMod] varchar(20) NULL COLLATE NOCASE,";
                sql += "[UltSyncDataId] bigint NULL,";
                sql += "[UltDataSync] datetime NULL,";
                // Composite key: there is at most one state row per pair of PartId and Tabella.
                sql += "CONSTRAINT PK_SysSyncSubState PRIMARY KEY(";
                sql += "\t[PartId],";
                sql += "\t[Tabella]";
                sql += ")";
                sql += ")";
                this.ExecuteNonQuery(sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns CodPadre from the TbAgentiRel row of the current Az where CodPadre equals
        /// CodFiglio. With no such row the result is "". With several, only the first row the
        /// engine returns is read.
        /// </summary>
        public string GetCodAge() 
        {
            string sql_sel = "SELECT CodPadre FROM TbAgentiRel";
            sql_sel += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);
            sql_sel += " AND CodPadre = CodFiglio";     

            return localstorage.ExecuteScalarString(sql_sel);
        }

        /// <summary>
        /// The key is Az, AnaTipo, AnaCod and CodDest, so each combination has one row; the amounts
        /// are numeric(18, 2).
        /// </summary>
        public static void CreateTableProgrAnagTmp(LocalStorage storage)
        {
            string sql = "CREATE TABLE ProgrAnagTmp (";
            sql += " Az smallint NOT NULL ,";
            sql += " AnaTipo nvarchar (1) NOT NULL,";
            sql += " AnaCod int NOT NULL,";
            sql += " CodDest nvarchar (10) NOT NULL,";
            sql += " TotBVDaFat numeric (18, 2) NULL,";
            sql += " TotBVImpPag numeric (18, 2) NULL,";
            sql += " TotEsp numeric (18, 2) NULL,";
            sql += " TotFatImpPag numeric (18, 2) NULL,";
            sql += " TotRDScadImpPag numeric (18, 2) NULL,";
            sql += " TotInsImpPag numeric (18, 2) NULL,";
            sql += " ResMeseRif int NULL,";
            sql += " ResTotFatPrec numeric (18, 2) NULL,";
            sql += " ResTotBVDaFatPrec numeric (18, 2) NULL,";
            sql += " ResTotFat numeric (18, 2) NULL,";
            sql += " ResTotBVDaFat numeric (18, 2) NULL,";
            sql += " ResUti numeric (18, 2) NULL,";
            sql += " CONSTRAINT PK_ProgrAnagTmp PRIMARY KEY(";
            sql += " Az, AnaTipo, AnaCod, CodDest))";
            storage.ExecuteNonQuery(sql);

        }
        /// <summary>
        /// The key is Az, CodMag and CodArt; the quantities keep six decimals.
        /// </summary>
        public static void CreateTableProgrMagTmp(LocalStorage storage)
        {
            string sql = "CREATE TABLE ProgrMagTmp (";
            sql += " Az smallint NOT NULL,";
            sql += " CodMag int NOT NULL,";
            sql += " CodArt nvarchar (20) NOT NULL,";
            sql += " Esis numeric(18, 6) NULL, ";
            sql += " TotOrdVen numeric(18, 6) NULL,";
            sql += " CONSTRAINT PK_ProgrMagTmp PRIMARY KEY(";
            sql += " Az, CodMag, CodArt))";
            storage.ExecuteNonQuery(sql);

        }
        /// <summary>
        /// Creates two tables with the same layout, ProgrRiordVTmp and ProgrRiordSTmp, each keyed
        /// on Az and CodArt. If the second CREATE fails, the first table stays.
        /// </summary>
        public static void CreateTableProgrRiordTmp(LocalStorage storage)
        {
            string sql = "CREATE TABLE ProgrRiordVTmp (";
            sql += " Az smallint NOT NULL ,";
            sql += " CodArt nvarchar (20) NOT NULL,";
            sql += " Qta numeric(18, 6) NULL, ";
            sql += " Sel nvarchar (2) NULL,";
            sql += " CONSTRAINT PK_ProgrRiordVTmp PRIMARY KEY(";
            sql += " Az, CodArt))";

            storage.ExecuteNonQuery(sql);

            sql = "CREATE TABLE ProgrRiordSTmp (";
            sql += " Az smallint NOT NULL ,";
            sql += " CodArt nvarchar (20) NOT NULL,";
            sql += " Qta numeric(18, 6) NULL, ";
            sql += " Sel nvarchar (2) NULL,";
            sql += " CONSTRAINT PK_ProgrRiordSTmp PRIMARY KEY(";
            sql += " Az, CodArt))";

            storage.ExecuteNonQuery(sql);
        }
        /// <summary>
        /// Moves the current Az's DocTes rows from SyncSta 1 to 2; rows in any other state are
        /// untouched, so a second run changes nothing more.
        /// </summary>
        public void LockDocsModified() 
        {
            //cambio status x documenti non trasferiti
            string sql_upd = "UPDATE DocTes SET SyncSta = 2";
            sql_upd += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);
            sql_upd += " AND SyncSta = 1";
            localstorage.ExecuteNonQuery(sql_upd);
        }
        /// <summary>
        /// Zeroes Esis and TotOrdVen for the current Az without deleting rows, so the keys and rows
        /// stay in place.
        /// </summary>
        public void ClearProgMagTmp() 
        {
            string sql_upd = "UPDATE ProgrMagTmp SET Esis = 0, TotOrdVen = 0";
            sql_upd += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);
            localstorage.ExecuteNonQuery(sql_upd);
        }
        /// <summary>
        /// Zeroes the listed totals for the current Az. TotRDScadImpPag, ResTotFatPrec and
        /// ResTotBVDaFatPrec are not in the SET list and keep their values.
        /// </summary>
        public void ClearProgrAnagTmp()
        {
            string sql_upd = "UPDATE ProgrAnagTmp SET TotBVDaFat = 0, TotBVImpPag = 0, TotFatImpPag = 0, TotInsImpPag = 0, TotEsp = 0,";
            sql_upd += " ResMeseRif = 0, ResTotFat = 0, ResTotBVDaFat = 0, ResUti = 0";
            sql_upd += " WHERE Az = " + Conversions.ToSql(Shared.AZIENDA);
            localstorage.ExecuteNonQuery(sql_upd);
        }
        #endregion
    }

    /// <summary>
    /// Holds only static helpers; the private constructor prevents instances.
    /// </summary>
    internal class Compatibility
    {
        private Compatibility()
        {
        }

        /// <summary>
        /// Walks the path one segment per level and compares child names without regard to case.
        /// The first matching child is followed and its result is returned as is, so a later
        /// sibling with the same name is never tried. For example, "a/B/c" matches a child named
        /// "A" and recurses with "B/c". If nothing matches at some level, the result is null.
        /// </summary>
        internal static System.Xml.XmlNode XmlSelectSingleNode(System.Xml.XmlNode node, string xpath)
        {
            // An empty xpath, or one with a leading '/', yields an empty first segment, and that
            // segment matches no named child.
            var parts = xpath.Split(new char[]{'/'});
            if (parts.Length > 0)
            {
                foreach(System.Xml.XmlNode subnode in node.ChildNodes)
                {
                    if (string.Compare(parts[0], subnode.Name, true) == 0)
                    {
                        if (parts.Length > 1)
                        {
                            // Rebuilds the rest of the path from index 1, so parts {"a","b","c"}
                            // give "b/c".
                            return XmlSelectSingleNode(subnode, string.Join("/", parts, 1, parts.Length - 1));
                        }
                        else
                        {
                            return subnode;
                        }
                    }
                }
            }
            return null;
        }
    }
}
