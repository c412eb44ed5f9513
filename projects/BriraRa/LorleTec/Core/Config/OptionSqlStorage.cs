using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace LorleTec.Core.Config
{
    /// <summary>
    /// Gestore di archivi Opzioni (OptionStorage) applicazione 
    /// </summary>
    public class OptionSqlStorage: IOptionStorage
    {
        /// <summary>
        /// Connection passed by ref to the storage, which may supply or open it; the bool each open
        /// returns decides whether this call closes it.
        /// </summary>
        private IDbConnection cn;
        private IStorage storage;
        private string loginName;
		private string ambito;
		private OptionCache cache;

        /// <summary>
        /// Costruttore predefinito
        /// </summary>
        /// <param name="storage">IStorage</param>
        /// <param name="loginName">la login dell'utente (privilegi)</param>
        /// <param name="ambito">ambito dell'opzione (null se non previsto)</param>
        public OptionSqlStorage(IStorage storage, string loginName, string ambito)
        {
            this.storage = storage;
            this.loginName = loginName;
			this.ambito = ambito;
			// The cache size comes from the storage, so the storage must be non-null here.
			cache = new OptionCache( storage.CachePreferredSize );
        }

        /// <summary>
        /// Costruttore predefinito
        /// </summary>
        /// <param name="storage">IStorage</param>
        public OptionSqlStorage(IStorage storage, string loginName): this(storage, loginName, "")
        {
        }

        /// <summary>
        /// Apre archivio opzioni
        /// </summary>
        public void Open()
        {
			// Only resizes the existing cache; entries already cached are kept.
			cache.Capacity = storage.CachePreferredSize;
        }

        /// <summary>
        /// Chiude archivio opzioni
        /// </summary>
        public void Close()
        {
            ClearCache();
        }

        /// <summary>
        /// Chiude archivio opzioni
        /// </summary>
        public void ClearCache()
        {
			// Replaces the cache instead of clearing it, also picking up the storage's current
			// preferred size.
			cache = new OptionCache( storage.CachePreferredSize );
        }

        /// <summary>
		/// Legge array di opzioni
        /// </summary>
		/// <param name="category">rappresentazione struttura gerarchica delle categorie di opzioni e loro ID (null se non prevista)</param>
		/// <param name="keys">gerarchia di categorie opzioni</param>
        /// <returns>array di opzioni e loro nome</returns>
        public StorageOptionValue[] ReadValuesUnprivileged(string category, params string[] keys)
        {
            return ReadValueUnprivileged(null, category, keys);
        }

        /// <summary>
        /// Legge array di opzioni con chiave,username o area particolare
        /// </summary>
        /// <param name="name">nome opzione</param>
        /// <param name="category">categoria opzione principale</param>
		/// <param name="keys">gerarchia di categorie opzioni (dalla più esterna a quella più interna)</param>
        /// <returns>array di opzioni e loro nome</returns>
        public StorageOptionValue[] ReadValues(string name, string category, params string[] keys)
        {
            // Despite the name, this is the scoped variant; the flag is passed but the query below
            // does not use it.
            return ReadValueUnprivileged(true, name, category, keys);
        }

        /// <summary>
        /// Legge array di opzioni witout security check
        /// </summary>
        /// <param name="name">nome opzione</param>
        /// <param name="category">categoria opzione principale</param>
		/// <param name="keys">gerarchia di categorie opzioni (dalla più esterna a quella più interna)</param>
        /// <returns>array di opzioni e loro nome</returns>
		public StorageOptionValue[] ReadValueUnprivileged(string name, string category, params string[] keys)
        {
            return ReadValueUnprivileged(false, name, category, keys);
        }

        /// <summary>
        /// Legge array di opzioni witout security check
        /// </summary>
		/// <param name="name">nome opzione</param>
		/// <param name="category">categoria opzione principale</param>
		/// <param name="keys">gerarchia di categorie opzioni (dalla più esterna a quella più interna)</param>
        /// <returns>array di opzioni e loro nome</returns>
		private StorageOptionValue[] ReadValueUnprivileged(bool scoped, string name, string category, params string[] keys)
        {
            try
            {
                // The signature covers name, category and keys only, so scoped and unscoped reads
                // of the same option share one cache entry.
                string cacheName = cache.GenerateSignature( name, category, keys );
                StorageOptionValue[] values = cache[cacheName] as StorageOptionValue[];
                if (values == null)
                {
                    List<StorageOptionValue> cacheValues = new List<StorageOptionValue>();
					bool connClose = storage.OpenConnection(ref cn);
                    try
                    {
                        // Full key is category.key1.key2.name; with category "A", keys {"B"} and
                        // name "C" it is "A.B.C". Empty keys still add a dot: "A..C".
                        string fullKeyName = category + "." + string.Join(".", keys) + "." + name;
						string sql = "SELECT Id, Nome, Tipo, Val, Username, Area FROM Opzioni WHERE (Fam = 'One' OR Fam is null)";
						// Only rows with no device are read; NULL and empty device are treated
						// alike.
						sql += " AND " + storage.FunctionIsNull( "Dispositivo",  "''" ) + " = ''";
						// Empty ambito matches rows whose Ambito is NULL or empty.
						sql += " AND " + storage.FunctionIsNull( "Ambito", "''" ) + " = " + Conversions.ToSql( ambito );	// null = vuoto = comportamento attuale
                        sql += " AND Nome = " + Conversions.ToSql(fullKeyName);
                        // Rows come back ordered from general to specific by area, company, device
                        // and user.
                        sql += " ORDER BY Area, Azienda, Dispositivo, Username";
                        using (IDataReader rd = storage.GetDataReader(sql, cn))
                        {
                            while (rd.Read())
                            {
                                cacheValues.Add(OptionValueFromDatareader(rd));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        storage.CloseConnection(connClose, cn);
                    }
                    values = cacheValues.ToArray();
                    // Empty results are not cached, so a missing option is queried again on every
                    // call.
                    if (values.Length > 0)
                    {
                        cache[cacheName] = values;
                    }
                }
                return values;
            }
			catch (Exception ex)
			{
				throw ex;
			}
        }

        /// <summary>
        /// Legge array di opzioni con chiave,username o area particolare
        /// </summary>
        /// <param name="name">nome opzione</param>
        /// <param name="username"> username dell'utente</param>
        /// <param name="area">area o arbitrio dell'utente</param>
        /// <param name="category">categoria opzione principale</param>
        /// <param name="keys">gerarchia di categorie opzioni (dalla più esterna a quella più interna)</param>
        /// <returns>array di opzioni e loro nome</returns>
        public StorageOptionValue[] ReadValue(string name, string username, string area, string category, params string[] keys)
        {
			// This open result decides whether this call closes the connection itself.
			bool connClose = storage.OpenConnection(ref cn);
			try
			{
			// Username and area are concatenated into the name part of the signature, so
			// ("ab","c") and ("a","bc") produce the same cache key.
			string cacheName = cache.GenerateSignature( name + username + area, category, keys );
            StorageOptionValue[] values = cache[cacheName] as StorageOptionValue[];
            if (values == null)
            {
                string fullKeyName = category + "." + string.Join(".", keys) + "." + name;
                values = ReadValue(username, area, fullKeyName);
                if (values != null)
                {
                    cache[cacheName] = values;
                }
            }
			return values;
			}
			finally
			{
				storage.CloseConnection(connClose, cn);
			}
        }

        /// <summary>
        /// Cancella categoria opzione
        /// </summary>
		/// <param name="id">id della categoria oppure,se previsto dal tipo di archivio, la descrizione della categoria (db compatibility)</param>
        public void DeleteCategory(object id)
        {
			string category = "";
			if (!(id is string))
			{
				bool connClose = storage.OpenConnection(ref cn);
				try
				{
					// Compatibility DB ALL
					string sql = "SELECT Id, Nome FROM Opzioni WHERE Id = " + Conversions.ToSql( id );
					using (IDataReader rd = storage.GetDataReader(sql, cn))
					{
						if ( rd.Read() )
						{
							category = rd.GetString( 1 );
						}
					}
				}
				catch ( Exception ex )
				{
					throw ex;
				}
				finally
				{
					storage.CloseConnection( connClose, cn );
				}
			}
			else 
			{
				category = (string) id;
			}
			// delete
			if ( !string.IsNullOrEmpty( category ) )
			{
			    DeleteKey( category, null );
			}
        }

        /// <summary>
        /// Restituisce caegorie di opzioni
        /// </summary>
        public StorageOptionCategory[] ReadCategories()
        {
            bool connClose = storage.OpenConnection(ref cn);
            try
            {
                List<StorageOptionCategory> cats = new List<StorageOptionCategory>();
                string sql = "SELECT Id, Nome FROM Opzioni ORDER BY Nome, Id ASC";
                using (IDataReader rd = storage.GetDataReader(sql, cn))
                {
                    string lastCat = null;
                    while (rd.Read())
                    {
                        string cat = rd.GetString(1);
                        if (lastCat == null || cat != lastCat)
                        {
                            StorageOptionCategory sc = new StorageOptionCategory();
                            sc.Id = rd.GetInt64(0);
                            sc.Name = cat;
                            cats.Add(sc);
                            lastCat = cat;
                        }
                    }
                }
                return cats.ToArray();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                storage.CloseConnection(connClose, cn);
            }
        }

		/// <summary>
		/// Legge tutti i valori con una determinata chiave
		/// </summary>
		/// <param name="username">username dell'utente</param>
		/// <param name="area">area o arbitrio dell'utente</param>
		/// <param name="fullKeyName">chiave del valore di opzione</param>
		private StorageOptionValue[] ReadValue(string username, string area, string fullKeyName)
		{
			bool connClose = storage.OpenConnection(ref cn);
            try
            {
                List<StorageOptionValue> values = new List<StorageOptionValue>();
                // Matches four cases: exact user and area, user with no area, area with no user,
                // and the global row.
                string sql = "SELECT Id, Nome, Tipo, Val, Username, Area, Azienda, Dispositivo FROM Opzioni WHERE Nome = " + Conversions.ToSql(fullKeyName);
				sql += " AND " + storage.FunctionIsNull( "Ambito", "''" ) + " = " + Conversions.ToSql( ambito );	// null = vuoto = comportamento attuale
				sql += " AND ( ";																					// INIZIO PARENTESI AND (
				sql += " (" + storage.FunctionIsNull( "Username", "''" ) + " = " + Conversions.ToSql(username);		// Username = ?
				sql += " AND " + storage.FunctionIsNull( "Area", "''" ) + " = " + Conversions.ToSql(area) + ")";		// e Area = ?
				sql += " OR (" +   storage.FunctionIsNull( "Username", "''" ) + " = " + Conversions.ToSql(username);	// oppure Username = ?
				sql += " AND " +   storage.FunctionIsNull( "Area", "''" ) + " = '')";									// e Area è vuota
				sql += " OR (" +   storage.FunctionIsNull( "Username", "''" ) + " = ''";									// oppure Username è vuota
				sql += " AND " +   storage.FunctionIsNull( "Area", "''" ) + " = " + Conversions.ToSql(area) + ")";		// e Area = ?
				sql += " OR (" +   storage.FunctionIsNull( "Username", "''" ) + " = '' AND " + storage.FunctionIsNull( "Area", "''" ) + " = '') )";	// oppure Username e Area sono vuote   // FINE PARENTESI AND )
                // DESC puts user-specific and area-specific rows before empty ones, so the most
                // specific value comes first.
                sql += " ORDER BY Username DESC, Area DESC";
                using (IDataReader rd = storage.GetDataReader(sql, cn))
                {
                    while (rd.Read())
                    {
                        // This object is filled but never added; the list receives a fresh object
                        // from the reader.
                        StorageOptionValue so = new StorageOptionValue();
                        so.KeyId = rd.GetInt64(0);
                        so.Name = GetKeyName(rd.GetString(1));
                        // The select list must include Username and Area because
                        // OptionValueFromDatareader reads them by name.
                        values.Add(OptionValueFromDatareader(rd));
                    }
                }
                return values.ToArray();
			}
			catch ( Exception ex )
			{
				throw ex;
			}
			finally
			{
				storage.CloseConnection(connClose, cn);
			}
		}

		/// <summary>
		/// Legge un valore di opzione scegliendolo tra quelli  di un utente oppure tra quelli privilegiati del sistema
		/// </summary>
		/// <param name="username">username utente</param>
		/// <param name="area">area o arbitrio</param>
		/// <param name="fullKeyName">chiave del valore privilegiato</param>
		private StorageOptionValue ReadValuePrivileged(string username, string area, string fullKeyName)
		{
			bool connClose = storage.OpenConnection(ref cn);
            try
            {
                StorageOptionValue value = null;
                // Area, Azienda and Username are selected because OptionValueFromDatareader reads
                // them by name.
                string sql = "SELECT Id, Nome, Tipo, Val, Area, Azienda, Dispositivo, Username FROM Opzioni WHERE (Fam = 'One' OR Fam is null)";
                sql += " AND " + storage.FunctionIsNull( "Dispositivo",  "''" ) + " = ''";
				sql += " AND " + storage.FunctionIsNull( "Ambito",  "''" ) + " = " + Conversions.ToSql( ambito );		// null = vuoto = comportamento attuale
                sql += " AND Nome = " + Conversions.ToSql( fullKeyName );
                // With a limit of 1 the single row kept is the most specific: a user row wins over
                // device, area and company rows.
                sql += " ORDER BY Username DESC, Dispositivo DESC, Area DESC, Azienda DESC";
                sql = storage.AddClauseLimit( 1, sql );
                using (IDataReader rd = storage.GetDataReader(sql, cn))
                {
                    if (rd.Read())
                    {
                        value = OptionValueFromDatareader(rd);
                    }
                }
                return value;
            }
			catch ( Exception ex )
			{
				throw ex;
			}
			finally
			{
				storage.CloseConnection(connClose, cn);
			}
		}

        /// <summary>
        /// Legge array di opzioni con chiave,username o area particolare
        /// </summary>
        /// <param name="name">nome opzione</param>
        /// <param name="username"> username dell'utente</param>
        /// <param name="area">area o arbitrio dell'utente</param>
        /// <param name="category">categoria opzione principale</param>
        /// <param name="keys">gerarchia di categorie opzioni (dalla più esterna a quella più interna)</param>
        /// <returns>array di opzioni e loro nome</returns>
        public StorageOptionValue ReadValuePrivileged(string name, string username, string area, string category, params string[] keys)
        {
			// This open result decides whether this call closes the connection itself.
			bool connClose = storage.OpenConnection(ref cn);
			try
			{
			string cacheName = cache.GenerateSignature( name + username + area, category, keys );
            // Values are cached as single objects here, but as arrays by the read methods; a name
            // that collides in the cache comes back null through the other cast.
            StorageOptionValue value = cache[cacheName] as StorageOptionValue;
            if (value == null)
            {
                string fullKeyName = category + "." + string.Join(".", keys) + "." + name;
                value = ReadValuePrivileged(username, area, fullKeyName);
                if (value != null)
                {
                    cache[cacheName] = value;
                }
            }
            return value;
			}
			finally
			{
				storage.CloseConnection(connClose, cn);
			}
        }

        /// <summary>
        /// Scrive opzione
        /// </summary>
        /// <param name="value">valore opzione</param>
		/// <param name="category">rappresentazione struttura gerarchica delle categorie di opzioni e loro ID (null se non prevista)</param>
		/// <param name="keys">gerarchia di categorie opzioni</param>
        public long WriteValue( StorageOptionValue value, string category, params string[] keys )
		{
			bool connClose = storage.OpenConnection( ref cn );
            try
            {
                string nome = "";
				string sql;
                // Builds category.keys.name, with a leading dot when category is empty. When
                // keys is null the name part is omitted and nome is just the category.
                if ( !string.IsNullOrEmpty( category ) )
                {
                    nome = category;
				}
                if ( keys != null )
                {
					nome += ".";
					nome += string.Join( ".", keys ) + "." + value.Name;
				}
				// trova
                string wcond = storage.FunctionIsNull( "Username",   "''" ) + " = " + Conversions.ToSql( value.Username );	// username
                // This condition is reused for the UPDATE and for re-reading the Id, so the update
                // changes exactly the rows it just looked for.
                wcond += " AND (Fam = 'One' OR Fam is null)";
                wcond += " AND " +   storage.FunctionIsNull( "Dispositivo",   "''" ) + " = ''";	//opzioni di rete 
				wcond += " AND " +   storage.FunctionIsNull( "Ambito",   "''" ) + " = " + Conversions.ToSql( ambito );		// null = vuoto = comportamento attuale
				wcond += " AND " +   storage.FunctionIsNull( "Area",       "''" ) + " = " + Conversions.ToSql( value.Area );	// area arbitrio 
                wcond += " AND Nome = " + Conversions.ToSql( nome );
                // Only rows with Azienda = 1 match; inserts always write 1, so they are found
                // again on the next write.
                wcond += " AND " +   storage.FunctionIsNull( "Azienda",   "0" ) + " = 1";
                sql = storage.AddClauseLimit( 1, "SELECT Id FROM Opzioni WHERE " + wcond );
                bool trovato = false;
                using ( IDataReader rd = storage.GetDataReader( sql, cn ) )
                {
                    trovato = rd.Read();
                }
                // write
                DateTime now = DateTime.Now;
                // Insert or update depends on a prior SELECT; a concurrent writer between the two
                // statements can create a duplicate row.
                if ( !trovato )
                {
                    sql = "INSERT INTO Opzioni (Id, Guid, StaRec, DataIns, DataMod, UidIns, UidMod, Fam, Nome, Area, Azienda, Dispositivo, Username, Ambito, Tipo, Val) VALUES (" ;
                    // The Id comes from string hash codes, so two different names can produce the
                    // same Id.
                    sql += Conversions.ToSql( CalculateNewId( ambito, nome ) );
                    sql += "," + Conversions.ToSql( Guid.NewGuid() );
                    sql += ",0";
                    sql += "," + Conversions.ToSql( now ); 
                    sql += "," + Conversions.ToSql( now ); 
                    sql += "," + Conversions.ToSql( loginName ); 
                    sql += "," + Conversions.ToSql( loginName ); 
                    // Fam is written as NULL, which the read filters accept as equivalent to
                    // 'One'.
                    sql += "," + Conversions.ToSql( (string) null ); 
                    sql += "," + Conversions.ToSql( nome ); 
                    sql += "," + Conversions.ToSql( value.Area ); 
                    sql += ",1"; 
                    // Device is written empty, so the row counts as a network option for the
                    // device filter.
                    sql += ",''";
                    sql += "," + Conversions.ToSql( value.Username ); 
                    sql += "," + Conversions.ToSql( ambito );
                    // The type is stored as its numeric value ("d" format), matching the GetByte
                    // read in OptionValueFromDatareader.
                    sql += "," + Conversions.ToSql( Conversions.FormatEnum(typeof(ValueTypes), value.Type, "d") ); 
                    sql += "," + Conversions.ToSql( EncodeValue( value.Value, value.Type ) ) + ")"; 
                }
                else
                {
                    sql = "UPDATE Opzioni SET ";
                    sql += "DataMod = " + Conversions.ToSql( now ); 
                    sql += ",UidMod = " + Conversions.ToSql( loginName ); 
                    sql += ",Tipo = " + Conversions.ToSql( Conversions.FormatEnum(typeof(ValueTypes), value.Type, "d") ); 
                    sql += ",Val = " + Conversions.ToSql( EncodeValue( value.Value, value.Type ) ); 
                    sql += " WHERE " + wcond;
                }
                using ( IDbCommand cmd = storage.GetDbCommand( sql, cn ) )
                {
                    cmd.ExecuteNonQuery();
                    // Every cached value is dropped after any write, because one key can appear
                    // under many signatures.
                    cache.Clear();
                    // After an UPDATE the Id is re-selected using the same condition; after an
                    // INSERT the last row id is used instead.
                    if ( sql.StartsWith("UPDATE", StringComparison.CurrentCultureIgnoreCase) ) {
                        cmd.CommandText = "SELECT Id FROM Opzioni WHERE " + wcond;
                    } else {
                        cmd.CommandText = "SELECT " + storage.FunctionLastRowId();
                    }
                    object result = cmd.ExecuteScalar();
                    return Convert.ToInt64( result );
                }
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				storage.CloseConnection(connClose, cn);
			}
		}

        /// <summary>
        /// Legge struttura delle chiavi
        /// </summary>
        /// <param name="category">categoria opzioni</param>
        /// <returns>albero struttura delle chiavi</returns>
        public StorageOptionKey[] ReadKeys(string category)
        {
			try {
				return ReadKeys( category, null );
			}
			catch ( Exception ex ) {
				throw ex;
			}
        }

        /// <summary>
        /// Legge struttura delle chiavi
        /// </summary>
        /// <param name="parentKey">categoria opzioni di secondo livello</param>
        /// <param name="category">categoria opzioni</param>
        /// <returns>albero struttura delle chiavi</returns>
        public StorageOptionKey[] ReadKeys(string category, params string[] parentKey)
        {
			bool connClose = storage.OpenConnection(ref cn);
            try
            {
                // Only keys below this prefix are returned: "Cat.Parent.%" excludes the row named
                // exactly "Cat.Parent".
                string fullKeyName = category;
                if (parentKey != null)
                {
                    fullKeyName += "." + string.Join(".", parentKey);
                }
                string sql = "SELECT * FROM Opzioni WHERE ";
                sql += storage.FunctionIsNull("Dispositivo", "''") + " = '' AND ";
				sql += storage.FunctionIsNull( "Ambito", "''" ) + " = " + Conversions.ToSql( ambito ) + " AND ";		// null = vuoto = comportamento attuale
				sql += "(Fam = 'One' OR Fam is null) AND ";
				sql += "(Nome LIKE " + Conversions.ToSql(fullKeyName + ".%") + ") ";
                sql += "ORDER BY Nome";
                Dictionary<StorageOptionKey, List<StorageOptionKey>> keysCount = new Dictionary<StorageOptionKey, List<StorageOptionKey>>();
                List<StorageOptionKey> rootChilds = new List<StorageOptionKey>();
				using (IDataReader rd = storage.GetDataReader(sql, cn)) {
					StorageOptionKey parent = null;
					string parentName = null;
					while (rd.Read()) {
						string optionName = rd.GetString(rd.GetOrdinal("Nome"));
						// Strips the prefix plus its dot; "Cat.A.B.x" with prefix "Cat" gives
						// {"A","B","x"}.
						string[] replaceStrings = optionName.Remove(0, fullKeyName.Length + 1).Split( '.' );
						// Single-segment names are leaf values directly under the prefix and
						// produce no key node.
						if ( replaceStrings.Length > 1 ) {
							StorageOptionKey current = null;
							string pName = GetParentFullKeyName(optionName);
							// Rows are sorted by Nome, so consecutive rows with the same parent
							// reuse the last-built branch instead of creating it again.
							if ( parentName == null || parentName != pName ) {
								for ( int i = 0; i < replaceStrings.Length - 1; i++ ) {
                                    current = FindKeyNode( i == 0 ? rootChilds : keysCount[parent], replaceStrings[i], keysCount );
                                    if ( current == null ) {
                                    current = new StorageOptionKey();
                                    current.Name = replaceStrings[i];
                                    if ( i == 0 ) {
                                        rootChilds.Add( current );
                                    } else {
                                        // Intermediate segments not yet seen under this parent
                                        // are added; existing ones are reused.
                                        keysCount[parent].Add( current );
                                    }
									// Nodes are dictionary keys by reference; Childs is filled
									// only after the reader finishes.
									keysCount.Add( current, new List<StorageOptionKey>() );
                                    }
									parent = current;
								}
								parentName = pName;
							}
							current = new StorageOptionKey();
							current.Name = replaceStrings[replaceStrings.Length - 1];
							// The last segment becomes a leaf under the deepest node built for
							// this row.
							if ( parent != null )
                                keysCount[parent].Add( current );
						}
					}
				}
				foreach ( KeyValuePair<StorageOptionKey, List<StorageOptionKey>> pair in keysCount )
					pair.Key.Childs = pair.Value.ToArray();
				return rootChilds.ToArray();
            }
			catch ( Exception ex )
			{
				throw ex;
			}
			finally
			{
				storage.CloseConnection(connClose, cn);
			}
        }

		private StorageOptionKey FindKeyNode( List<StorageOptionKey> nodes, string name, Dictionary<StorageOptionKey, List<StorageOptionKey>> keysCount )
		{
			foreach ( StorageOptionKey node in nodes )
			{
				if ( node.Name == name && keysCount.ContainsKey( node ) )
				{
					return node;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the text before the last dot.
		/// </summary>
		private string GetKeyFullName(string optionName) {
			if (string.IsNullOrEmpty(optionName)) {
				throw new ArgumentNullException("optionName", "Nome opzione vuoto o null (GetKeyFullName)");
			} else {
				int ind = optionName.LastIndexOf('.');
				if (ind != -1) {
                    return optionName.Substring(0, ind);
                } else {
                    return optionName;
                }
			}
		}

		/// <summary>
		/// Returns the part after the last dot, or the whole string when it has no dot: "A.B.C"
		/// gives "C".
		/// </summary>
		private string GetKeyName(string keyName)
		{
			if (string.IsNullOrEmpty(keyName))
			{
				throw new ArgumentNullException("keyName", "Nome chiave opzione vuoto o null (GetKeyName)");
			}
			else
			{
				int ind = keyName.LastIndexOf('.');
				if (ind != -1)
				{
					return keyName.Substring(ind+1, keyName.Length - (ind+1));
				}
				else
				{
					return keyName;
				}
			}
		}

		/// <summary>
		/// Returns null when there is no dot, otherwise the text before the last dot.
		/// </summary>
		private string GetParentFullKeyName( string keyName )
		{
			if ( string.IsNullOrEmpty( keyName ) )
			{
				throw new ArgumentNullException( "keyName", "Nome chiave opzione vuoto o null (GetParentKeyName)" );
			}
			else
			{
				int ind = keyName.LastIndexOf('.');
				if (ind != -1)
				{
					return keyName.Substring(0, ind);
				}
				else
				{
					return null;
				}
			}
		}

        /// <summary>
        /// scrive struttura delle chiavi
        /// </summary>
        /// <param name="category">categoria delle opzioni</param>
        /// <param name="keys">gerarchia (albero) delle categorie di secondo livello</param>
        public long WriteKeys(string category, params string[] keys)
        {
            // not used price, creato a livello di valore
            return 0;
        }

        /// <summary>
        /// cancella una o più opzioni
        /// </summary>
        /// <param name="name">nome opzione</param>
        /// <param name="username">username utente</param>
        /// <param name="area">aeary dell'utente</param>
        /// <param name="category">categoria opzione principale</param>
        /// <param name="keys">gerarchia di categorie opzioni (dalla più esterna a quella più interna)</param>
        public void DeleteValue(string name, string username, string area, string category, params string[] keys)
        {
            string fullKeyName = category + "." + string.Join(".", keys) + "." + name;
            string sql = "DELETE FROM Opzioni WHERE ";
            sql += storage.FunctionIsNull("Dispositivo", "''") + " = '' AND ";
			sql += storage.FunctionIsNull( "Ambito", "''" ) + " = " + Conversions.ToSql( ambito ) + " AND ";		// null = vuoto = comportamento attuale
			sql += "(Fam = 'One' OR Fam is null) AND Nome = " + Conversions.ToSql(fullKeyName);
            // An empty username or area does not narrow the delete, so all users or areas for the
            // key are deleted.
            if (!string.IsNullOrEmpty(username))
            {
                sql += " AND Username = " + Conversions.ToSql(username);
            }
            if (!string.IsNullOrEmpty(area))
            {
                sql += " AND Area = " + Conversions.ToSql(area);
            }
            ExecuteCommand(sql);
            cache.Clear();
        }

        public void DeleteValues(string name, string category, params string[] keys)
        {
            string fullKeyName = category + "." + string.Join(".", keys) + "." + name;
            string sql = "DELETE FROM Opzioni WHERE ";
            sql += storage.FunctionIsNull("Dispositivo", "''") + " = '' AND ";
			sql += storage.FunctionIsNull( "Ambito", "''" ) + " = " + Conversions.ToSql( ambito ) + " AND ";		// null = vuoto = comportamento attuale
			sql += "(Fam = 'One' OR Fam is null) AND Nome = " + Conversions.ToSql(fullKeyName);
            ExecuteCommand(sql);
            cache.Clear();
        }

		/// <summary>
		/// Deletes the key and everything below it; "A" also deletes "A.x" but not "AB". The cache
		/// is cleared afterwards.
		/// </summary>
		public void DeleteKey(string category, params string[] keys)
		{
			string key = category;
			if ( keys != null ) {
				key += "." + string.Join(".", keys);
			}
			string sql = "DELETE FROM Opzioni WHERE ";
			sql += storage.FunctionIsNull("Dispositivo", "''") + " = '' AND ";
			sql += storage.FunctionIsNull( "Ambito", "''" ) + " = " + Conversions.ToSql( ambito ) + " AND ";		// null = vuoto = comportamento attuale
			sql += "(Fam = 'One' OR Fam is null) AND ";
			sql += "(Nome = " + Conversions.ToSql(key) + " OR Nome LIKE " + Conversions.ToSql(key + ".%") + ")";
			ExecuteCommand(sql);
			cache.Clear();
		}

        private void ExecuteCommand(string sql)
        {
			bool connClose = storage.OpenConnection(ref cn);
            try
            {
                using (IDbCommand cmd = storage.GetDbCommand(sql, cn))
                {
                    cmd.ExecuteNonQuery();
                }
			}
			catch ( Exception ex )
			{
				throw ex;
			}
			finally
			{
				storage.CloseConnection(connClose, cn);
			}
        }

        /// <summary>
        /// Sum of two string hash codes, which can overflow into a negative value; hash codes also
        /// vary across runtimes, so Ids are not stable.
        /// </summary>
        private long CalculateNewId(string ambito, string nome)
        {
            // metodo che deve restituire un ID che sia il piu' unico possibile 
            int cur = 0;
            if (ambito != null) cur=ambito.GetHashCode();
            int newId = nome.GetHashCode();
            return cur+newId;
        }

        private string EncodeValue(object data, ValueTypes type)
        {
            string val = "";
            switch (type)
            {
                case ValueTypes.Boolean:
                    if (data is bool)
                    {
                        val = ((bool)data) ? "1" : "0";
                    }
                    break;
                case ValueTypes.DateTime:
                    if (data is DateTime)
                    {
                        // Only the date part is stored; the time of day is lost.
                        val = ((DateTime)data).ToString("yyyyMMdd");
                    }
                    break;
                case ValueTypes.Decimal:
                    if (data is decimal)
                    {
                        // The invariant culture keeps "." as the decimal separator so that
                        // DecodeValue parses the value back.
                        val = ((decimal)data).ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                    }
                    else if (data is double)
                    {
                        val = ((double)data).ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                    }
                    else if (data is float)
                    {
                        val = ((float)data).ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                    }
                    break;
                case ValueTypes.Number:
                    if (data is short)
                    {
                        // These integer values use the current culture; DecodeValue parses back as
                        // int, so long values beyond int range fail when read.
                        val = ((short)data).ToString();
                    }
                    else if (data is int)
                    {
                        val = ((int)data).ToString();
                    }
                    else if (data is long)
                    {
                        val = ((long)data).ToString();
                    }
                    else if (data is byte)
                    {
                        val = ((byte)data).ToString();
                    }
                    break;
                case ValueTypes.String:
                    if (data is string)
                    {
                        val = ((string)data);
                    }
                	break;
				case ValueTypes.Color:
					// Color is stored as its ARGB value, which DecodeValue reads back.
					return data != null ? ((System.Drawing.Color) data).ToArgb().ToString() : "";				
                case ValueTypes.Unknown:
                    if (data != null)
                    {
                        val = data.ToString();
                    }
                    break;
            }
            return val;
        }

		private object DecodeValue(string data, ValueTypes type)
        {
            object value = null;
            switch (type)
            {
                case ValueTypes.Boolean:
                    if (data != null)
                    {
                        // Any text other than "0" or "" counts as true.
                        value = ((data != "0" && data != "") ? 1 : 0) == 1;
                    }
                    break;
                case ValueTypes.DateTime:
                    // Expects exactly yyyyMMdd as written by EncodeValue; any other length yields
                    // null.
                    if (data != null && data.Length == 8)
                    {
                        int year = 0; int month = 0; int day = 0;
                        year = int.Parse(data.Substring(0, 4));
                        month = int.Parse(data.Substring(4, 2));
                        day = int.Parse(data.Substring(6, 2));
                        value = new DateTime(year, month, day);
                    }
					break;
				case ValueTypes.Decimal:
					if (data != null)
					{
						if (data != "")
						{
							value = decimal.Parse(data, System.Globalization.NumberFormatInfo.InvariantInfo);
						} else {
							// Empty text means zero for numbers, whereas null data stays null.
							value = 0m;
						}
					}
					break;
				case ValueTypes.Number:
					if (data != null)
					{
						if (data != "")
						{
							value = int.Parse(data);
						}
						else
						{
							value = 0;
						}
					}
					break;
				case ValueTypes.Color:
					if (data != null && data != "")
					{
						value = System.Drawing.Color.FromArgb(int.Parse(data));
					}
					break;
				case ValueTypes.Unknown:
				case ValueTypes.String:
					value = data;
					break;
				default:
					value = data;
					break;
            }
            return value;
        }

        private StorageOptionValue OptionValueFromDatareader(IDataReader rd)
        {
            StorageOptionValue so = new StorageOptionValue();
            int idx;
            idx = rd.GetOrdinal("Nome");
            so.Name = GetKeyName(rd.IsDBNull(idx) ? "" : rd.GetString(idx));
            // username
            idx = rd.GetOrdinal("Username");
            so.Username = rd.IsDBNull(idx) ? "" : rd.GetString(idx);
            // area
            idx = rd.GetOrdinal("Area");
            so.Area = rd.IsDBNull(idx) ? "" : rd.GetString(idx);
            // type
            idx = rd.GetOrdinal("Tipo");
            // Tipo is read as a byte, so the column must hold small integer type codes; NULL maps
            // to type value 0.
            so.Type = (ValueTypes)(rd.IsDBNull(idx) ? 0 : rd.GetByte(idx));
            // value
            idx = rd.GetOrdinal("Val");
			string data = (rd.IsDBNull(idx) ? null : rd.GetString(idx));
			so.Value = DecodeValue( data, so.Type );
            return so;
        }
    }
}
