using System;
using System.Collections.Generic;
using System.Collections;


namespace LorleTec.Core.Config
{
	#region Classe generica Options.

	/// <summary>
	/// Classe generale gestione opzioni.
	/// </summary>
	public class Options
		{

		/// <summary>
		/// Nome utente.
		/// Identifica l'utente a cui associare l'opzione (NEW dal 15/12/05)
		/// </summary>
		public string Username
			{
			get { return username; }
			set
				{ 
				if( username != value )
					{
					username = value;
					storage.ClearCache();
					}
				}
			}
		private string username = "";

		/// <summary>
		/// Area.
		/// Identifica l'area a cui associare l'opzione (NEW dal 15/12/05)
		/// </summary>
		public string Area
			{
			get { return area; }
			set
				{ 
				if( area != value )
					{
					area = value;
					storage.ClearCache();
					}
				}
			}
		private string area = "";

		/// <summary>
		/// Gestore di memorizzazione opzioni.
		/// </summary>
		public IOptionStorage Storage
			{
			get { return storage; }
			}
		private IOptionStorage storage;
		
		/// <summary>
		/// Inizializza una nuova istanza della classe.
		/// </summary>
		/// <param name="storage"></param>
		public Options( IOptionStorage storage )
			{
			this.storage = storage;
			}

		/// <summary>
		/// Inizializza una nuova istanza della classe.
		/// </summary>
		/// <param name="storage"></param>
		/// <param name="username"></param>
		/// <param name="area"></param>
		public Options( IOptionStorage storage, string username, string area ) : this( storage )
			{
			this.username = username.ToLower();
			this.area = area.ToLower();
			}

		/// <summary>
		/// Legge un'opzione.
		/// </summary>
		/// <param name="option">Opzione da leggere (Es. OptionIndirizzo.Categoria)</param>
		/// <param name="defaultValue">Se specificato e l'opzione non è trovata verrà creata con questo valore</param>
		/// <returns></returns>
		public OptionValue ReadValue(string option, object defaultValue)
			{
			string name, category;
			string[] keys;

			// decomprimo option in name e category
			ParseStringOption(option, out name, out category, out keys);

			// lettura opzione
			return ReadValue(name, defaultValue, category, keys);
			} // ReadValue


		/// <summary>
		/// Legge un valore di opzione.
		/// </summary>
		/// <param name="name">Nome opzione</param>
		/// <param name="defaultValue">Se specificato e l'opzione non è trovata verrà creata con questo valore</param>
		/// <param name="category">Categoria (opzionale)</param>
		/// <param name="keys">Chiavi (opzionale)</param>
		/// <returns></returns>
		public OptionValue ReadValue(string name, object defaultValue, string category, params string[] keys)
			{
			try
				{
				if( storage == null ) throw new Exception( "Option storage component non configurato" );

				// LEGGO IN %IA
				if( keys.Length == 1 && keys[0].IndexOf('.') != -1 )
					{
					// correggo il formato della chiave (usa il . come separatore)
					keys = keys[0].Split('.');
					}
				// lettura %ia
				StorageOptionValue[] values = storage.ReadValue(name, username, area, category, keys);

				// solo se trovata eseguo la conversione
				StorageOptionValue value = null;
				if( values != null && values.Length > 0 )
					{
					bool[] compliedUsernameArea = { true, true, true, true };
					foreach( StorageOptionValue currValue in values )
						{

						// gestisco i valori di default per username e area
						string compareUsername = (string.IsNullOrEmpty(currValue.Username) ? "" : currValue.Username.ToLower());
						string compareArea = (string.IsNullOrEmpty(currValue.Area) ? "" : currValue.Area.ToLower());

						if( string.Compare(compareUsername, username, true ) == 0 && string.Compare(compareArea, area, true ) == 0 )
							{
							//	# 1 : username e area specificati	
							value = currValue;
							break;
							}
						else if(
							compliedUsernameArea[1] &&
							string.Compare(compareUsername, username, true ) == 0 && compareArea == ""
							)
							{
							//	# 2 : solo username specificato				
							value = currValue;
							compliedUsernameArea[1] = false;	// forzo il break successivo
							compliedUsernameArea[2] = false;	// forzo il break successivo
							compliedUsernameArea[3] = false;	// forzo il break successivo
							}
						else if(
							compliedUsernameArea[2] &&
							compareUsername == "" && string.Compare(compareArea, area, true ) == 0
							)
							{
							//	# 3 : solo area specificato						
							value = currValue;
							compliedUsernameArea[2] = false;	// forzo il break successivo
							compliedUsernameArea[3] = false;	// forzo il break successivo
							}
						else
							{
							if(
								compliedUsernameArea[3] &&
								compareUsername == "" && compareArea == ""
								)
								{
								//	# 4 : dati generici (username e area a vuoto)	
								value = currValue;
								compliedUsernameArea[3] = false;	// forzo il break successivo
								}
							}
						} // foreach
					} // if

				if( value == null )
					{
					// ritorna il valore di default (se specificato)
					if( defaultValue != null )
						{
						return new OptionValue( category, name, defaultValue );
						}
					else
						{
						return null;
						}
					} // if

				// ritorno opzione
				return new OptionValue( category, value );
				}
			catch(Exception err)
				{
				throw err;
				}
			} // ReadValue



		/// <summary>
		/// Funziona in tutto analoga a ReadValue, tuttavia l'ordinamento dello scoping rimane hard coded SEMPRE
		/// e non derivante dall'ordinamento ottenuto dalla query SQL... informazioni aggiuntive a commento del codice.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="defaultValue"></param>
		/// <param name="category"></param>
		/// <param name="keys"></param>
		/// <returns></returns>
		public IList<OptionValue> ReadValuesScoped(string name, object defaultValue, string category, params string[] keys)
			{
			try
				{
				if( storage == null ) throw new Exception( "Option storage component non configurato" );

				// LEGGO IN %IA
				if( keys.Length == 1 && keys[0].IndexOf('.') != -1 )
					{
					// correggo il formato della chiave (usa il . come separatore)
					keys = keys[0].Split('.');
					}
				// lettura %ia
				StorageOptionValue[] values = storage.ReadValue(name, username, area, category, keys);


				// solo se trovata eseguo la conversione
				List<OptionValue> valori = new List<OptionValue>( values == null ? 0 : values.Length );
				bool defaultValueFound = false;

				if( values != null && values.Length > 0 )
					{
					foreach( StorageOptionValue sValue in values )
						{
						valori.Add( new OptionValue( category, sValue ) );
						if( string.IsNullOrEmpty( sValue.Area ) && string.IsNullOrEmpty( sValue.Username ) )
							defaultValueFound = true;
						}
					} // if					

				//Aggiungo valore di default se non c'era, l'opzione non esiste oppure eccame qua ;)
				if( ! defaultValueFound && defaultValue != null )
					{
					valori.Add( new OptionValue( category, name, defaultValue ) );
					}
					
				// ridefinizione dell'ordine (Area.Username) alla quale MI aspetto che il chiamante assegni la priorità
				// interessa solo il caso generico in cui un Area e User sono presenti (SEMPRE E COMUNQUE).
				// La chiamata può avvenire PER:
				// (1)  Area SENZA user O User SENZA area ==> in tal caso cade su "default"
				// (2) Area E User
				// (3) Area E User SENZA opzione specifica ==> qua devo con la seconda query onorare l'area o il user ma non entrambi
				valori.Sort(
					new Comparison<OptionValue>(
						(OptionValue a, OptionValue b ) =>
							{
							// Entrambi i campi pieni...
							if(
								! string.IsNullOrEmpty( a.Username ) && ! string.IsNullOrEmpty( b.Username ) &&
								! string.IsNullOrEmpty( a.Area ) && ! string.IsNullOrEmpty( b.Area )
								)
								{
								// E' ancora ammesso per alcune eccezioni...
								// @@@ IMPORTANTE..... a tal proposito Vedi codice AreaDettaglioExt, gestione PV
								int comp = string.Compare( a.Username, b.Username, true );
								if( comp == 0 ) comp = string.Compare( a.Area, b.Area, true );
								return comp;
								}
							else
								{
								// o ordino per Area o per Username
								if( ! string.IsNullOrEmpty( a.Area ) && ! string.IsNullOrEmpty( b.Area ) )
									return string.Compare( a.Area, b.Area, true );
								else
									{
									// a ha area, b NO... quindi a pesa di più!
									if( ! string.IsNullOrEmpty( a.Area ) && string.IsNullOrEmpty( b.Area ) ) 
										return -1;
									else
										{
										// b ha area, a NO... quindi b pesa di più!
										if( string.IsNullOrEmpty( a.Area ) && ! string.IsNullOrEmpty( b.Area ) ) 
											return 1;
										else
											{
											// Usa Username (o uno a caso come in questo caso)
											// execuse me... ma qua ci si arriva in due condizioni:
											//  (a) mi hanno chiamato un OptionValue mal formato (username fullfill ed area vuoto)
											//		NECESSARIO? no
											//  (b) Non c'è nulla su DB per le TbOpzioni SE stiamo cercando qualcosa elativo all'area,
											//			a stà punctata bisogna farci una pezza...
											// Effettuo far il sort per Username o sulla sbirulina qualunque...
											int comp = string.IsNullOrEmpty( a.Username ).CompareTo( string.IsNullOrEmpty( b.Username ) );
											if( comp == 0 ) comp = string.Compare( a.Username, b.Username, true );
											if( comp == 0 ) comp = string.Compare( a.Area, b.Area, true );
											return comp;
											}
										}
									}
								}
							} ) );
					
				// INFO IMPORTANTE:
				// L'ORDINAMENTO E LA PRIORITA' DEL DATO DISCENDE DALL'ORDINAMENTO DELL'ARRAYLIST
				return valori;
				}
			catch(Exception err)
				{
				throw err;
				}
			} // ReadValuesScoped



		/// <summary>
		/// Legge un'opzione passando username, area, etc.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="username"></param>
		/// <param name="area"></param>
		/// <param name="defaultValue"></param>
		/// <param name="category"></param>
		/// <param name="keys"></param>
		/// <returns></returns>
		public OptionValue ReadValue(string name, string username, string area, object defaultValue, string category, params string[] keys)
			{
			try
				{
				if( storage == null ) throw new Exception( "Option storage component non configurato" );

				StorageOptionValue value = storage.ReadValuePrivileged(name, username, area, category, keys);

				if( value == null )
					{
					// ritorna il valore di default (se specificato)
					if( defaultValue != null )
						return new OptionValue( category, name, defaultValue );
					else
						return null;
					} // if

				return new OptionValue( category, value );
				}
			catch(Exception err)
				{
				throw err;
				}
			} // ReadValue



		/// <summary>
		/// Retorna tutti gli OptionValues data una categoria ed una chiave, senza considerare Area ed Account.
		/// </summary>
		/// <param name="category"></param>
		/// <param name="keys"></param>
		/// <returns></returns>
		public OptionValues ReadValues(string category, params string[] keys)
			{
			try
				{
				if( storage == null ) throw new Exception( "Option storage component non configurato" );

				StorageOptionValue[] values = storage.ReadValues( null, category, keys);
				
				OptionValues options = new OptionValues();
				foreach(StorageOptionValue value in values)
					{
					options.Add( new OptionValue( category, value) );
					}
				return options;
				}
			catch(Exception err)
				{
				throw err;
				}
			} // ReadValues



		/// <summary>
		/// Leggi le categorie degli option.
		/// </summary>
		public OptionCategories Categories
			{
			get
				{
				try
					{
					if( storage == null ) throw new Exception( "Option storage component non configurato" );

					StorageOptionCategory[] sCategories = storage.ReadCategories();

					OptionCategories categories = new OptionCategories( sCategories );

					return categories;
					}
				catch(Exception err)
					{
					throw err;
					}
				}
			} // OptionCategories



		/// <summary>
		/// Leggi le chiavi di option.
		/// </summary>
		/// <param name="category"></param>
		/// <returns></returns>
		public OptionKeys ReadKeys( string category )
			{
			return ReadKeys( category, null );
			}



		/// <summary>
		/// Leggi le chiavi di option di un nodo padre.
		/// </summary>
		/// <param name="category"></param>
		/// <param name="parentKey"></param>
		/// <returns></returns>
		public OptionKeys ReadKeys(string category, params string[] parentKey)
			{
			try
				{
				if( storage == null ) throw new Exception( "Option storage component non configurato" );

				StorageOptionKey[] sKeys;
				if( parentKey == null )
					{
					sKeys = storage.ReadKeys( category );
					}
				else
					{
					sKeys = storage.ReadKeys( category, parentKey );
					}

				OptionKeys keys = new OptionKeys( sKeys );

				return keys;
				}
			catch(Exception err)
				{
				throw err;
				}
			} // ReadKeys
		


		/// <summary>
		/// Esiste l'opzione?
		/// </summary>
		/// <param name="name"></param>
		/// <param name="category"></param>
		/// <param name="keys"></param>
		/// <returns></returns>
		public bool ValueExists(string name, string category, params string[] keys)
			{
			try
				{
				OptionValue value = ReadValue( name, null, category, keys );

				return (value != null);
				}
			catch(Exception err)
				{
				throw err;
				}
			} // ValueExists



		/// <summary>
		/// Scrive un'opzione.
		/// </summary>
		/// <param name="optionValue"></param>
		/// <param name="option">Opzione da leggere (Es. OptionIndirizzo.Categoria)</param>
		public void WriteValue(string optionValue, string option)
			{
			WriteGeneric( optionValue, option );
			} // WriteValue

		public void WriteValue(bool optionValue, string option)
			{
			WriteGeneric( optionValue, option );
			} // WriteValue

		public void WriteValue(int optionValue, string option)
			{
			WriteGeneric( optionValue, option );
			} // WriteValue

		public void WriteValue(short optionValue, string option)
			{
			WriteGeneric( optionValue, option );
			} // WriteValue

		public void WriteValue(float optionValue, string option)
			{
			WriteGeneric( optionValue, option );
			} // WriteValue

		public void WriteValue(double optionValue, string option)
			{
			WriteGeneric( optionValue, option );
			} // WriteValue

		public void WriteValue(DateTime optionValue, string option)
			{
			WriteGeneric( optionValue, option );
			} // WriteValue

		public void WriteValue(decimal optionValue, string option)
			{
			WriteGeneric( optionValue, option );
			} // WriteValue

		public void WriteValue(System.Drawing.Color optionValue, string option)
			{
			WriteGeneric( optionValue, option );
			} // WriteValue
		
		/// <summary>
		/// Scrittura generica (di tutti i tipi)
		/// </summary>
		/// <param name="optionValue"></param>
		/// <param name="option"></param>
		private void WriteGeneric(object optionValue, string option)
			{
			string name, category;
			string[] keys;

			// decomprimo option in name e category
			ParseStringOption(option, out name, out category, out keys);

			// Write Value
			OptionValue value = new OptionValue( category, name, optionValue );
			value.Area = "";
			value.Username = "";
			
			WriteValue( value, keys );
			} // WriteGeneric



		/// <summary>
		/// Decomprimi la stringa option in name, category e keys.
		/// </summary>
		/// <param name="option"></param>
		/// <param name="name"></param>
		/// <param name="category"></param>
		/// <param name="keys"></param>
		private void ParseStringOption(string option, out string name, out string category, out string[] keys)
			{
			string[] values = option.Split('.');

			category = values[0];
			name = values[values.Length - 1];

			keys = new string[ values.Length - 2 ];
			for( int i=1;i<values.Length-1;i++) keys[i-1] = values[i];
			} // ParseStringOption



		/// <summary>
		/// Scrive un'opzione.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="keys">Chiavi (opzionale)</param>
		public void WriteValue(OptionValue value, params string[] keys)
			{
			try
				{
				if( storage == null ) throw new Exception( "Option storage component non configurato" );

				StorageOptionValue sValue = new StorageOptionValue();
				sValue.Name = value.Name;
				sValue.Type = value.Type;
				sValue.Value = value.Data;
				sValue.Username = value.Username;
				sValue.Area = value.Area;

				storage.WriteValue( sValue, value.Category, keys );
				storage.ClearCache();
				}
			catch(Exception err)
				{
				throw err;
				}
			} // WriteValue



		/// <summary>
		/// Cancella un'opzione.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="keys"></param>
		public void DeleteValue(OptionValue value, params string[] keys)
			{
			try
				{
				if( storage == null ) throw new Exception( "Option storage component non configurato" );

				DeleteValue( value.Name, value.Username, value.Area, value.Category, keys );
				}
			catch(Exception err)
				{
				throw err;
				}
			} // DeleteValue



		/// <summary>
		/// Cancella un'opzione.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="username"></param>
		/// <param name="area"></param>
		/// <param name="category"></param>
		/// <param name="keys"></param>
		public void DeleteValue(string name, string username, string area, string category, params string[] keys)
			{
			try
				{
				if( storage == null ) throw new Exception( "Option storage component non configurato" );

				// cancello opzione
				storage.DeleteValue( name, username, area, category, keys );
				storage.ClearCache();
				}
			catch(Exception err)
				{
				throw err;
				}
			} // DeleteValue


		/// <summary>
		/// Cancella opzioni.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="category"></param>
		/// <param name="keys"></param>
		public void DeleteValues(string name, string category, params string[] keys)
			{
			try
				{
				if( storage == null ) throw new Exception( "Option storage component non configurato" );

				// cancello opzione
				storage.DeleteValues( name, category, keys );
				storage.ClearCache();
				}
			catch(Exception err)
				{
				throw err;
				}
			} // DeleteValues


		/// <summary>
		/// Cancella la struttura di opzioni.
		/// </summary>
		/// <param name="category"></param>
		/// <param name="keys"></param>
		public void DeleteKey(string category, params string[] keys)
			{
			try
				{
				if( storage == null ) throw new Exception( "Option storage component non configurato" );

				// cancello opzione
				storage.DeleteKey( category, keys );
				storage.ClearCache();
				}
			catch(Exception err)
				{
				throw err;
				}
			} // DeleteKey



		/// <summary>
		/// Cancella una categoria di opzioni.
		/// </summary>
		/// <param name="id"></param>
		public void DeleteCategory(object id)
			{
			try
				{
				if( storage == null ) throw new Exception( "Option storage component non configurato" );

				storage.DeleteCategory(id);
				storage.ClearCache();
				}
			catch(Exception err)
				{
				throw err;
				}
			} // DeleteCategory



		/// <summary>
		/// Cancella una categoria di opzioni.
		/// </summary>
		/// <param name="category"></param>
		public void DeleteCategory(OptionCategory category)
			{
			try
				{
				if( storage == null ) throw new Exception( "Option storage component non configurato" );

				storage.DeleteCategory( (string)category.Id );
				storage.ClearCache();
				}
			catch(Exception err)
				{
				throw err;
				}
			} // DeleteCategory
		
		} // Options
	
	#endregion


	#region Classe OptionKeys

	/// <summary>
	/// Specifica la raccolta di chiave di opzioni.
	/// </summary>
	public class OptionKeys : Hashtable
		{

		/// <summary>
		/// Inizializza una nuova istanza della classe.
		/// </summary>
		public OptionKeys()
			{
			}
		

		/// <summary>
		/// Inizializza una nuova istanza della classe.
		/// </summary>
		/// <param name="keys"></param>
		public OptionKeys(StorageOptionKey[] keys) : this(keys, null)
			{
			}
		

		/// <summary>
		/// Inizializza una nuova istanza della classe.
		/// </summary>
		/// <param name="keys"></param>
		/// <param name="parent"></param>
		public OptionKeys(StorageOptionKey[] keys, OptionKey parent)
			{
			if( keys != null )
				{
				try
					{
					foreach(StorageOptionKey subKey in keys)
						{
						OptionKey opKey = new OptionKey(subKey);
						this.Add(opKey.Name, opKey);

						opKey.Description = subKey.Description;
						opKey.Parent = parent;

						// imposto le chiavi figlie
						if( subKey.Childs != null )
							opKey.Childs = new OptionKeys( subKey.Childs, opKey );
						} // foreach
					}
				catch(Exception err)
					{
					throw err;
					}
				} // if
			} // OptionKeys constructor (StorageOptionKey[] keys, OptionKey parent)





		/// <summary>
		/// Ottiene la chiave per il nome specificato.
		/// </summary>
		public OptionKey this[string key]
			{
			get { return (OptionKey)base[key]; }
			set { base[key] = value; }
			}
		
		/// <summary>
		/// Aggiunge una chiave di opzione.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public void Add(string key, OptionKey value)
			{
			base.Add(key, value);
			} // Add
		

		/// <summary>
		/// Verifica se una chiave esiste.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public bool Contains(string key)
			{
			return base.Contains(key);
			} // Contains
		
		/// <summary>
		/// Rimuove una chiave.
		/// </summary>
		/// <param name="key"></param>
		public void Remove(string key)
			{
			base.Remove(key);
			} // Remove
		
		} // OptionKeys
	
	#endregion


	#region Classe OptionCategories

	/// <summary>
	/// Specifica la raccolta di categorie.
	/// </summary>
	public class OptionCategories : Hashtable
		{

		/// <summary>
		/// Inizializza una nuova istanza della classe.
		/// </summary>
		public OptionCategories()
			{
			} // OptionCategories


		/// <summary>
		/// Inizializza una nuova istanza della classe.
		/// </summary>
		/// <param name="categories"></param>
		public OptionCategories(StorageOptionCategory[] categories)
			{
			if( categories != null )
				{
				try
					{
					foreach(StorageOptionCategory sCategory in categories)
						{
						OptionCategory category = new OptionCategory(sCategory);
						this.Add(category.Id, category);
						}
					}
				catch(Exception err)
					{
					throw err;
					}
				} // if
			} // OptionCategories constructor (StorageOptionCategory[] categories)





		/// <summary>
		/// Ottiene la categoria identificata dal nome specificato
		/// </summary>
		public OptionCategory this[string key]
			{
			get { return (OptionCategory)base[key]; }
			set { base[key] = value; }
			}
		
		/// <summary>
		/// Aggiunge una chiave.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public void Add(string key, OptionCategory value)
			{
			base.Add(key, value);
			} // Add
		

		/// <summary>
		/// Verifica se una chiave esiste.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public bool Contains(string key)
			{
			return base.Contains(key);
			} // Contains
		
		/// <summary>
		/// Rimuove una chiave.
		/// </summary>
		/// <param name="key"></param>
		public void Remove(string key)
			{
			base.Remove(key);
			} // Remove
		
		} // OptionCategories
	
	#endregion
	
	
	#region Classe OptionCategory

	/// <summary>
	/// Specifica una categoria.
	/// </summary>
	public class OptionCategory
		{

		/// <summary>
		/// Identificativo.
		/// </summary>
		public object Id
			{
			get { return id; }
			}


		/// <summary>
		/// Nome della categoria.
		/// </summary>
		public string Name
			{
			get { return name; }
			set { name = value; }
			}

		
		private object id;
		

		private string name = "";

		/// <summary>
		/// Descrizione categoria.
		/// </summary>
		public string Description
			{
			get { return (string.IsNullOrEmpty(des) ? name : des); }
			set { if( des != value ) des = value; }
			}
		
		private string des;

		/// <summary>
		/// Inizializza una nuova istanza della classe.
		/// </summary>
		/// <param name="category"></param>
		public OptionCategory(StorageOptionCategory category)
			{
			id = category.Id;
			Name = category.Name;
			} // OptionCategory constructor (StorageOptionCategory category)
		} // OptionCategory
	
	#endregion
	}
