namespace LorleTec.Core.Config;

using System;
using System.Collections.Generic;

/// <summary>
/// Classe che rappresenta una chiave di configurazione.
/// </summary>
/// <remarks>
/// Una chiave di configurazione può avere al suo interno altre chiavi e possiede una o più coppie chiave-valore.
/// </remarks>
public class OptionKey
{
    //Collezione delle chiavi figlie
    private OptionKeys childs;
    //Collezione dei valori di questa chiave
    private OptionValues values;
    //Chiave padre
    private OptionKey parent;

    private object id;
    private string des;
    private bool restartRequired;

    private string name = "";

    public object Id
    {
        get { return id; }
    }

    /// <summary>
    /// Nome identificativo della chiave; puo' essere una periferica o un gruppo di parametri.
    /// </summary>
    /// <value>
    /// Nome identificativo della chiave.
    /// </value>
    public String Name
    {
        get { return this.name; }
        set
        {
            // A renamed key drops its child keys; the next read of Childs starts from a new empty
            // collection.
            if (this.name != value) this.childs = null;
            this.name = value;
        }
    }

    /// <summary>
    /// Descrizione della chiave per colui che la maneggia; se vuota viene restituito il nome.
    /// </summary>
    /// <value>
    /// Testo di spiegazione della chiave.
    /// </value>
    public string Description
    {
        get
        {
            // An empty or null description falls back to the name, so callers always get a
            // readable label.
            if (string.IsNullOrEmpty(this.des)) return this.name;
            else return this.des;
        }
        set { this.des = value; }
    }

    /// <summary>
    /// Se <c>true</c> necessita di riavvio dell'applicazione eseguita al momento dell'update.
    /// </summary>
    /// <value>
    ///   <c>true</c> se è necessario il riavvio; <c>false</c> negli altri casi.
    /// </value>
    public bool RestartRequired
    {
        get { return this.restartRequired; }
        set { this.restartRequired = value; }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OptionKey"/> class.
    /// </summary>
    /// <param name="name">Name of the key.</param>
    public OptionKey(string name)
    {
        this.name = name;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OptionKey"/> class.
    /// </summary>
    /// <param name="key">The key.</param>
    public OptionKey(StorageOptionKey key)
        : this(key.Name)
    {
        this.id = key.Id;
    }

    /// <summary>
    /// Chiave parent (null se non esiste un padre)
    /// </summary>
    public OptionKey Parent
    {
        get { return this.parent; }
        set { this.parent = value; }
    }

    /// <summary>
    /// Chiavi figlie (dipendenti) di questa chiave attuale. Utilizzabile anche per verificare se la chiave corrente ha chiavi figlie
    /// </summary>
    public OptionKeys Childs
    {
        get
        {
            // Created on first read, so reading Childs never returns null.
            if (this.childs == null)
            {
                this.childs = new OptionKeys();
            }
            return this.childs;
        }
        set { this.childs = value; }
    }

    /// <summary>
    /// Values of this key
    /// </summary>
    public OptionValues Values
    {
        get
        {
            // Created on first read, like Childs.
            if (this.values == null)
            {
                this.values = new OptionValues();
            }
            return this.values;
        }
    }


    /// <summary>
    /// Returns an empty list, without creating the collection, when this key has no values yet.
    /// </summary>
    public List<OptionValue> GetDistinctScoped(string area, string username)
    {
        var result = new List<OptionValue>();
        if (this.values != null)
        {
            foreach (string name in this.values.Keys)
            {
                OptionValue ov = this.values.GetScoped(name, null, area, username);
                if (ov != null)
                    result.Add(ov);
            }
        }
        return result;
    }


    /// <summary>
    /// Returns the hierarchy gegenalogy of this key
    /// </summary>
    public string[] Genealogy
    {
        get
        {
            OptionKey key = this;
            List<string> list = new List<string>();
            // Walks up to the root and inserts at the front, so the array starts at the root and
            // ends with this key, e.g. { "Root", "Printer", "Port" }.
            while (key != null)
            {
                list.Insert(0, key.name);
                key = key.Parent;
            }
            return list.ToArray();
        }
    }
}
