/*
 * Keeps a local profiles database that holds company settings, connection settings and grid
 * layouts for each procedure. The constructor must finish first: it builds the schema when the
 * file is missing, or checks the stored version against DB_VER and migrates it, and it rebuilds
 * the schema after backing up the old file when migration is impossible. After that, callers read
 * settings rows into DataTables or combo-box lists and write them back through data adapters that
 * the base LocalStorage builds. LoadGridTemplate and SaveGridTemplate move a ProfileGrid's sort,
 * search, font and column layout to and from one GridTemplate row keyed by code and procedure id.
 */
using System;
using System.Data.Common;
using LorleTec.Core;
using BriraRa.Extensions;

namespace BriraRa
{
	/// <summary>
	/// Summary description for ProfilesData.
	/// </summary>
	public class ProfilesData : LocalStorage
	{
		/// <summary>
		/// Used as the nvarchar width of the pathdb and pathcat columns when AzSettings is created.
		/// </summary>
		public const int MAX_PATH_LENGTH = 262;
		/// <summary>
		/// CreateAllTables writes this value into the Version table, and CheckDbVersion compares it
		/// case-insensitively. If it is changed, every existing file goes through MigrateDbFrom,
		/// and any version without a branch there is backed up and rebuilt.
		/// </summary>
		private const string DB_VER = "2.1";

		/// <summary>
		/// An existing file whose version cannot be brought to DB_VER is reported and then rebuilt
		/// with the same two calls used for a missing file. The temp path is read only after the
		/// schema is in place.
		/// </summary>
		public ProfilesData(string filename) : base(filename) {
			try {
				if (!this.Exists) {
					this.CreateDatabase();
					this.CreateAllTables();
				}
				else {
					try {
						// Before throwing DbVersionException, CheckDbVersion has already copied
						// the file to a "_V" backup.
						this.CheckDbVersion();
					}
					catch (DbVersionException ex) {
						Shared.HandleError(this, ex);
						this.CreateDatabase();
						this.CreateAllTables();
					}
				}

				// Carica il percorso dati temporanei globale
				this.TempPath = this.GetTempPath();
			}
			catch (Exception ex) {
				// Any failure while creating, checking or rebuilding calls DeleteDatabase, then
				// rethrows, so the caller still gets the exception.
				this.DeleteDatabase();
				throw ex;
			}
		}

		/// <summary>
		/// Runs two lookups: first the Id of the top-level option key (ParentId 0), then that key's
		/// value whose Username and Area are both empty. It returns an empty string on SQLite, when
		/// either query throws, and when the stored directory does not exist.
		/// </summary>
		string GetTempPath() {
			// Se database nel dispositivo, non ci sono percorsi applicabili
			if (Shared.DataProvider.EngineType == Shared.DbEngine.SQLite)
				return "";

			string path = string.Empty;
			try {
				string select = "SELECT Id FROM OptionKeys WHERE name = " + Conversions.ToSql("Globali") + " AND ParentId = 0";
				int keyid = this.ExecuteScalarInt(select);
				select = "SELECT Val FROM OptionValues" +
					" WHERE name = " + Conversions.ToSql("Path SQLCE Temp Db") +
					" AND KeyId = " + Conversions.ToSql(keyid) +
					" AND (Username = '' AND Area = '')";
				path = this.ExecuteScalarString(select);
				// A stored path that is missing on disk counts as unset.
				if (!System.IO.Directory.Exists(path))
					path = string.Empty;
			}
			catch (Exception) {
				// Errors are swallowed here, for example on engines where CreateAllTables did not
				// create the option tables, so the caller gets an empty path.
				;
			}
			return path;
		}



		/// <summary>
		/// Restituisce la lista delle aziende per _le impostazioni
		/// </summary>
		public System.Collections.ArrayList GetListAz() {
			// Each row becomes a ComboBoxClass whose Cod is the integer code as text. On an error,
			// HandleError reports it and the rows read so far are still returned.
			WaitCursor.Show(true);
			System.Collections.ArrayList al = new System.Collections.ArrayList();

			DbDataReader data = null;
			try	{
				string sql = "SELECT cod, des FROM AzSettings ORDER BY des";
				data = this.ExecuteReader(sql);
				while (data.Read()) {
					Shared.ComboBoxClass row = new Shared.ComboBoxClass();
					row.Cod = Conversions.ToInt(data, "Cod").ToString();
					row.Des = Conversions.ToString(data, "Des");
					al.Add(row);
				}
			}
			catch (Exception ex) {
				Shared.HandleError(this, ex);
			}
			finally	{
				// The reader is closed only if it is still open, and the wait cursor is cleared on
				// every path.
				if (data != null && data.IsClosed == false)
					data.Close();
				WaitCursor.Show(false);
			}
			return al;
		}

		/// <summary>
		/// Restituisce la lista delle connessioni per _le impostazioni
		/// </summary>
		public System.Collections.ArrayList GetListCon() {
			// When ConSettings has no rows, one demo entry with Cod "-1" is added. Passing -1 to
			// GetParamCon selects the connection marked def = 1 instead of a specific code.
			WaitCursor.Show(true);
			System.Collections.ArrayList al = new System.Collections.ArrayList();

			DbDataReader data = null;
			try	{
				string sql = "SELECT cod, des FROM ConSettings ORDER BY cod";
				data = this.ExecuteReader(sql);
				while (data.Read()) {
					Shared.ComboBoxClass row = new Shared.ComboBoxClass();
					row.Cod = Conversions.ToInt(data, "Cod").ToString();
					row.Des = Conversions.ToString(data, "Des");
					al.Add(row);
				}
				// Aggiunge una connessione dimostrativa
				if (al.Count == 0) {
					Shared.ComboBoxClass row = new Shared.ComboBoxClass();
					row.Cod = "-1";
					row.Des = "One Demo";
					al.Add(row);
				}
				// Returning inside the try still runs the finally block, which closes the reader
				// and clears the cursor.
				return al;
			}
			catch (Exception ex) {
				Shared.HandleError(this, ex);
			}
			finally	{
				if (data != null && data.IsClosed == false)
					data.Close();
				WaitCursor.Show(false);
			}
			return al;
		}

		/// <summary>
		/// Restituisce _le impostazioni per un Azienda locale
		/// </summary>
		public System.Data.DataTable GetParamAz(int cod) {
			// A cod of -1 selects the rows flagged def = 1 instead of a specific company code.
			string sql = "SELECT cod, des, codage, lastsync, Uid, Pwd, SqlServer, SqlAuth, SqlUid,";
			sql += " SqlPwd, DbSql, Publication, Subscriber, PathDb, PathCat, Def";
			if (cod == -1)
				sql += " FROM AzSettings WHERE def = 1";
			else
				sql += " FROM AzSettings WHERE cod = " + Conversions.ToSql(cod);
			return this.Execute(sql);
		}

		/// <summary>
		/// Restituisce _le impostazioni per una connessione di un'Azienda
		/// </summary>
		public System.Data.DataTable GetParamCon(int codaz, int cod) {
			// The lookup is scoped to one company (codaz). A cod of -1 selects that company's row
			// flagged def = 1.
			string sql = "SELECT codaz, cod, des, iisserver, proxyserver, proxyuid, proxypwd, def";
			if (cod == -1)
				sql += " FROM ConSettings WHERE codaz = " + Conversions.ToSql(codaz) + " AND def = 1";
			else
				sql += " FROM ConSettings WHERE codaz = " + Conversions.ToSql(codaz) + " AND cod = " + Conversions.ToSql(cod);
			return this.Execute(sql);
		}



		/// <summary>
		/// Restituisce il valore massimo del campo cod nella tabella AzSettings
		/// </summary>
		public int GetMaxParamAz() {
			// Despite the name, this returns MAX(cod) + 1, the next code to use. For existing
			// codes 1, 2 and 5 it returns 6.
			return this.ExecuteScalarInt("SELECT MAX(cod) AS maxcod FROM AzSettings") + 1;
		}

		/// <summary>
		/// Restituisce il valore massimo del campo cod nella tabella ConSettings di un'Azienda
		/// </summary>
		public int GetMaxParamCon(int codaz) {
			// Same as GetMaxParamAz but scoped to one company. For codaz 3 with codes 1 and 2 it
			// returns 3.
			return this.ExecuteScalarInt("SELECT MAX(cod) AS maxcod FROM ConSettings WHERE codaz = " + Conversions.ToSql(codaz)) + 1;
		}



		/// <summary>
		/// Salva _le impostazioni Azienda in un DataTable
		/// </summary>
		public void SaveParamAz(int cod, System.Data.DataTable dt) {
			string sql = "SELECT cod, des, codage, lastsync, Uid, Pwd, SqlServer, SqlAuth, SqlUid,";
			sql += " SqlPwd, DbSql, Publication, Subscriber, PathDb, PathCat, Def";
			sql += " FROM AzSettings WHERE cod = " + Conversions.ToSql(cod);
			// The adapter is built from this single-row select, the table's columns and the key
			// column Cod. Update then writes each row in dt according to its row state, so dt must
			// come from GetParamAz or have the same column names.
			System.Data.Common.DbDataAdapter data = this.GetAdapterCommand(sql, dt.Columns, new string[]{"Cod"});
			data.Update(dt);
		}

		/// <summary>
		/// Salva _le impostazioni Connessione in un DataTable per un'Azienda
		/// </summary>
		public void SaveParamCon(int codaz, int cod, System.Data.DataTable dt) {
			string sql = "SELECT codaz, cod, des, iisserver, proxyserver, proxyuid, proxypwd, def";
			sql += " FROM ConSettings WHERE codaz = " + Conversions.ToSql(codaz) + " AND cod = " + Conversions.ToSql(cod);
			// The key columns CodAz and Cod match the composite primary key of ConSettings.
			System.Data.Common.DbDataAdapter data = this.GetAdapterCommand(sql, dt.Columns, new string[]{"CodAz", "Cod"});
			data.Update(dt);
		}



		/// <summary>
		/// Restituisce il gridtemplate di default per un profilo di default
		/// </summary>
		public void DefaultTemplate(int cod, string procid) {
			// Deleting the saved row means the next LoadGridTemplate finds nothing and leaves the
			// profile as it was built in code. Errors are only reported.
			try {
				this.ExecuteNonQuery("DELETE FROM GridTemplate WHERE cod = " + Conversions.ToSql(cod) +
					" AND ProcID = " + Conversions.ToSql(procid));
			}
			catch (Exception ex) {
				Shared.HandleError(this, ex);
			}
		}

		/// <summary>
		/// Carica il gridtemplate di indice specificato nel profilo del programma
		/// </summary>
		public void LoadGridTemplate(int cod, string procid, ProfileGrid profile) {
			// If no row matches, the profile is left unchanged. The inner finally clears the
			// cursor before the outer catch reports an error, so callers never see an exception.
			try {
				WaitCursor.Show(true);
				try {
					string sql = "SELECT cod, ProcID, SortField, FindField, ShowData, FontSize, Fields, CheckBox";
					sql += " FROM GridTemplate WHERE cod = " + Conversions.ToSql(cod) +
						" AND ProcID = " + Conversions.ToSql(procid);
					using (System.Data.Common.DbDataReader data = this.ExecuteReader(sql)) {
						// Reads at most one row, since (Cod, ProcID) is the primary key of
						// GridTemplate.
						if (data.Read()) {
							// Serializza le colonne
							profile.ProcID = procid;
							profile.Cod = Conversions.ToInt(data, "Cod");
							profile.SortField = Conversions.ToString(data, "SortField");
							profile.DefaultSearchField = Conversions.ToString(data, "FindField");
							profile.ShowData = Conversions.ToBool(data, "ShowData");
							profile.FontSize = Convert.ToSingle(Conversions.ToDouble(data, "FontSize"));
							string colfields = Conversions.ToString(data, "Fields");
							// Fields is a comma-separated list. Each entry is either a plain field
							// name or {name;header;width}. Listed fields are moved to the position
							// they have in the list and made visible.
							if (! string.IsNullOrEmpty(colfields)) {
								string[] fields = colfields.Split(new char[] {','});
								for(int i = 0; i < fields.Length; i++) {
									string fieldname = fields[i].Trim();
									string headertext = null;
									int width = -1;
									if (fieldname.StartsWith("{")) {
										// The braces are stripped before splitting. For example,
										// "{Des;Descrizione;120}" gives name Des, header
										// Descrizione and width 120. Without a third part, width
										// stays -1 and the field's width is not changed.
										headertext = fieldname.Substring(1, fieldname.Length - 2);
										string[] flds = headertext.Split(new char[] {';'});
										fieldname = flds[0];
										headertext = flds[1];
										if (flds.Length > 2)
											Shared.TryParse(flds[2], out width);
									}
									
									// A name that is not in AllFields is skipped.
									int index = profile.AllFieldsIndexOf(fieldname);
									if (index >= 0) {
										ProfileGrid.GridField field = (ProfileGrid.GridField) profile.AllFields[index];
										// Example: with AllFields [Cod, Des, Targa] and Fields
										// "Des,Cod", i=0 moves Des to the front ([Des, Cod,
										// Targa]), and i=1 finds Cod already at 1.
										if (index != i) {
											profile.AllFields.Remove(field);
											profile.AllFields.Insert(i, field);
										}
										if (headertext != null)
											field.HeaderText = headertext;
										if (width >= 0)
											field.Width = width;
										field.Visible = true;
									}
								}
								// Every field past the number of listed entries is hidden. In the
								// example above, this hides Targa.
								for(int i = fields.Length; i < profile.AllFields.Count; i++) {
									ProfileGrid.GridField field = (ProfileGrid.GridField) profile.AllFields[i];
									field.Visible = false;
								}

							}

							profile.CheckBox = Conversions.ToBool(data, "CheckBox");
						}
					}
				}
				catch (Exception ex) {
					throw ex;
				}
				finally {
					WaitCursor.Show(false);
				}
			}
			catch (Exception ex) {
				Shared.HandleError(this, ex);
			}
		}

		/// <summary>
		/// Compares case-insensitively against each trimmed item, so " cod " matches "Cod".
		/// </summary>
		bool ArrayContains(string data, string[] fields) {
			foreach(string s in fields) {
				string item = s.Trim();
				if (string.Compare(data, item, true) == 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Salva il gridtemplate del profilo del programma
		/// </summary>
		public void SaveGridTemplate(int cod, ProfileGrid profgrid) {
			// Cod 0 on the profile means no row exists yet, so an INSERT uses the cod argument.
			// Otherwise an UPDATE targets the profile's own Cod and ProcID, and the cod argument
			// is ignored. The ? placeholders are bound in the order parameters are added, so each
			// Add order must match the column order in its SQL.
			WaitCursor.Show(true);
			try {
				string sql;
				DbCommand dbcmd = this.GetCommand();
				if (profgrid.Cod == 0) {
					sql = "INSERT INTO GridTemplate";
					sql += " (Cod, ProcID, SortField, FindField, ShowData, FontSize, Fields, CheckBox)";
					sql += " VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
					dbcmd.AddParameter("@p1", System.Data.DbType.Int32);
					dbcmd.AddParameter("@p2", System.Data.DbType.String, 20);
					dbcmd.AddParameter("@p3", System.Data.DbType.String, 20);
					dbcmd.AddParameter("@p4", System.Data.DbType.String, 20);
					dbcmd.AddParameter("@p5", System.Data.DbType.Boolean);
					dbcmd.AddParameter("@p6", System.Data.DbType.Double);
					dbcmd.AddParameter("@p7", System.Data.DbType.String);
					dbcmd.AddParameter("@p8", System.Data.DbType.Boolean);
					dbcmd.SetParameterValue("@p1", cod);
					dbcmd.SetParameterValue("@p2", profgrid.ProcID);
					dbcmd.SetParameterValue("@p3", profgrid.SortField);
					dbcmd.SetParameterValue("@p4", profgrid.DefaultSearchField);
					dbcmd.SetParameterValue("@p5", profgrid.ShowData);
					dbcmd.SetParameterValue("@p6", profgrid.FontSize);
					// Serializza le colonne
					dbcmd.SetParameterValue("@p7", ProfileGrid.SerializeFields(profgrid.AllFields, ProfileGrid.FieldOptions.Visible));
					dbcmd.SetParameterValue("@p8", profgrid.CheckBox);
				}
				else {
					sql = "UPDATE GridTemplate SET";
					sql += " SortField=?, FindField=?, ShowData=?, FontSize=?, Fields=?, CheckBox=?";
					sql += " WHERE Cod=? AND ProcID=?";
					dbcmd.AddParameter("@p1", System.Data.DbType.String, 20);
					dbcmd.AddParameter("@p2", System.Data.DbType.String, 20);
					dbcmd.AddParameter("@p3", System.Data.DbType.Boolean);
					dbcmd.AddParameter("@p4", System.Data.DbType.Double);
					dbcmd.AddParameter("@p5", System.Data.DbType.String);
					dbcmd.AddParameter("@p6", System.Data.DbType.Boolean);
					dbcmd.AddParameter("@p7", System.Data.DbType.Int32);
					dbcmd.AddParameter("@p8", System.Data.DbType.String, 20);
					dbcmd.SetParameterValue("@p1", profgrid.SortField);
					dbcmd.SetParameterValue("@p2", profgrid.DefaultSearchField);
					dbcmd.SetParameterValue("@p3", profgrid.ShowData);
					dbcmd.SetParameterValue("@p4", profgrid.FontSize);
					// Serializza le colonne
					dbcmd.SetParameterValue("@p5", ProfileGrid.SerializeFields(profgrid.AllFields, ProfileGrid.FieldOptions.Visible));
					dbcmd.SetParameterValue("@p6", profgrid.CheckBox);
					dbcmd.SetParameterValue("@p7", profgrid.Cod);
					dbcmd.SetParameterValue("@p8", profgrid.ProcID);
				}
				dbcmd.CommandText = sql;
				dbcmd.ExecuteNonQuery();
				// Storing the code after a successful insert makes the next save on this profile
				// an UPDATE. If the command throws, Cod stays 0.
				if (profgrid.Cod == 0)
					profgrid.Cod = cod;
			}
			catch (Exception ex) {
				Shared.HandleError(this, ex);
			}
			// Runs after the catch, so the cursor is cleared whether or not saving failed.
			WaitCursor.Show(false);
		}



		/// <summary>
		/// Crea le tabelle del database
		/// </summary>
		private void CreateAllTables() {
			// Creates Version, AzSettings, ConSettings and GridTemplate on every engine, and the
			// option tables only on SQL Server. The Version row is inserted last.
			WaitCursor.Show(true);
			try	{
				// Tabella versione
				string sql = "CREATE TABLE Version (";
				// Auto-increment syntax differs by engine. In both cases the first inserted
				// version row gets Id 1, which CheckDbVersion reads.
				if (Shared.DataProvider.EngineType == Shared.DbEngine.SqlServer) {
					sql += "Id int IDENTITY (1, 1) NOT NULL, ";
					sql += "Ver nvarchar (10) NULL, ";
					sql += "CONSTRAINT PK_Version PRIMARY KEY(Id))";
				}
				else {
					sql += "Id INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, ";
					sql += "Ver nvarchar (10) NULL)";
				}
				this.ExecuteNonQuery(sql);

				// Tabella AzSettings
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
				sql += "pathcat nvarchar("+ MAX_PATH_LENGTH + ") NULL, ";
				sql += "def bit NULL, ";
				sql += "CONSTRAINT PK_AzSettings PRIMARY KEY(Cod))";
				this.ExecuteNonQuery(sql);

				// Tabella ConSettings
				sql = "CREATE TABLE ConSettings (";
				sql += "CodAz int NOT NULL, ";
				sql += "Cod int NOT NULL, ";
				sql += "Des nvarchar(15) NULL, ";
				sql += "iisserver nvarchar(80) NULL, ";
				sql += "proxyserver nvarchar(30) NULL, ";
				sql += "proxyuid nvarchar(50) NULL, ";
				sql += "proxypwd nvarchar(50) NULL, ";
				sql += "def bit NULL, ";
				// The composite key lets each company number its connections from its own
				// sequence, as GetMaxParamCon does.
				sql += "CONSTRAINT PK_ConSettings PRIMARY KEY(CodAz, Cod))";
				this.ExecuteNonQuery(sql);

				// Tabella GridTemplate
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
				// The (Cod, ProcID) key allows one saved layout per code and procedure, matching
				// the WHERE clauses used to load, save and delete.
				sql += "CONSTRAINT PK_GridTemplate PRIMARY KEY(Cod, ProcID))";
				this.ExecuteNonQuery(sql);

				// Tabelle relative alla gestione delle opzioni
				// Sono valide solo con provider database SQLServer, non implementate per database locale
				if (Shared.DataProvider.EngineType == Shared.DbEngine.SqlServer) {
					// Tabella OptionKeys
					sql = "CREATE TABLE OptionKeys (";
					if (Shared.DataProvider.EngineType == Shared.DbEngine.SqlServer) {
						sql += "Id int IDENTITY (1, 1) NOT NULL, ";
						sql += "Name nvarchar (20) NOT NULL, ";
						sql += "ParentId int NULL, ";
						sql += "CONSTRAINT PK_OptionKeys PRIMARY KEY(Id))";
					}
					else {
						sql += "Id INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, ";
						sql += "Name nvarchar (20) NOT NULL , ";
						sql += "ParentId int NULL)";
					}
					this.ExecuteNonQuery(sql);

					// Tabella OptionValues
					sql = "CREATE TABLE OptionValues (";
					sql += "KeyId int NOT NULL , ";
					sql += "Name nvarchar (20) NOT NULL , ";
					sql += "Area nvarchar (20) NOT NULL , ";
					sql += "Username nvarchar (20) NOT NULL , ";
					sql += "Type tinyint NULL , ";
					sql += "Val nvarchar (50) NULL, ";
					// Because Area and Username are part of the key, GetTempPath's lookup with
					// both empty picks the single global value for a key name.
					sql += "CONSTRAINT PK_OptionValues PRIMARY KEY(KeyId, Name, Area, Username))";
					this.ExecuteNonQuery(sql);
				}

				// Versione database
				this.ExecuteNonQuery("INSERT INTO Version (Ver) VALUES (" + Conversions.ToSql(ProfilesData.DB_VER) + ")");

				WaitCursor.Show(false);
			}
			catch (Exception ex) {
				// The rethrown exception reaches the constructor, which calls DeleteDatabase.
				throw ex;
			}
		}

		/// <summary>
		/// Verifica la versione del database e conforma il database alla versione corrente
		/// </summary>
		private void CheckDbVersion() {
			// Starts as "0.0", so the backup name still has a version if the read fails.
			string version = "0.0";
			try {
				try {
					// Reads the row with Id 1, the one CreateAllTables inserted.
					version = this.ExecuteScalarString("Select ver from Version where Id = 1");
				}
				catch (Exception ex) {
					throw ex;
				}

				// Any case-insensitive mismatch, older or newer, goes to MigrateDbFrom.
				if (string.Compare(version, ProfilesData.DB_VER, true) != 0) {
					if (! this.MigrateDbFrom(version)) {
						// Se poi non è stato possibile ritornare alla versione in uso, esce con errore
						throw new DbVersionException();
					}
				}
			}
			catch (DbVersionException ex) {
				// Salva il database con l'attributo "_V" per le versioni precedenti
				string file = System.IO.Path.Combine(
					System.IO.Path.GetDirectoryName(this.FileName),
					System.IO.Path.GetFileNameWithoutExtension(this.FileName));
				// Example: for "\Data\profiles.sdf" at version "1.5", the backup is
				// "\Data\profiles_V1.5.sdf".
				file = file + "_V" + version +
					System.IO.Path.GetExtension(this.FileName);
				// The backup is taken before rethrowing, because the constructor then rebuilds the
				// schema.
				this.Backup(file);

				// Passa la eccezione al chiamante
				throw ex;
			}
			catch (Exception ex) {
				// Other errors, such as a failed version read, pass on without a backup.
				throw ex;
			}
		}

		/// <summary>
		/// Esegue le istruzioni sql necessarie per uniformare un database a versione non corrente
		/// </summary>
		private bool MigrateDbFrom(string version) {
			// Only version "2.0" has a migration: it adds CodAge to AzSettings and then sets the
			// stored version to DB_VER. Any other version returns false. Errors are wrapped as
			// DbVersionException, so the backup and rebuild path handles them too.
			bool isCorrectVersion = false;
			try {
				if (string.Compare(version, "2.0", true) == 0) {
					this.Execute("ALTER TABLE AzSettings ADD COLUMN CodAge nvarchar(5) NULL");
					isCorrectVersion = true;
				}

				if (isCorrectVersion)
					this.ExecuteNonQuery("UPDATE Version SET Ver = " + Conversions.ToSql(ProfilesData.DB_VER));
				return isCorrectVersion;
			}
			catch (Exception ex) {
				throw new DbVersionException(ex);
			}
		}

		#region Eccezioni
		/// <summary>
		/// A private type that lets the constructor tell a version failure, which it recovers from,
		/// from any other error, which it does not.
		/// </summary>
		private class DbVersionException : Exception
		{
			public DbVersionException() : base(errmes)
			{}

			public DbVersionException(Exception innerException) : base(errmes, innerException)
			{}

			const string errmes = "La versione del database Profili non risulta aggiornata.\r\nE' necessario inserire di nuovo i parametri di configurazione.";
		}
		#endregion

	}
}
