/*
 * Turns arrays of stored option records into lookup tables: OptionKeys holds OptionKey entries
 * keyed by Name and rebuilds each child array as a nested OptionKeys, while OptionCategories holds
 * OptionCategory entries keyed by Id. Both extend Hashtable and add typed indexers and Add,
 * Contains and Remove overloads. A missing key read through the indexer returns null.
 */
using System;
using System.Collections;

namespace LorleTec.Core.Config
{
  /// <summary>
  /// Classe per usare l'object OptionKey come chiave in una Collection
  /// esempio:
  /// Dim opts As OptionKeys = oOpt.ReadKeys("FORMULA")
  /// If Not opts("FORMULA_REPORT") Is Nothing Then
  ///  Call MessageBox.Show(opts("FORMULA_REPORT").Name)
  /// End If
  /// </summary>
  public class OptionKeys : Hashtable
  {
    public OptionKeys() : base() { }

    public OptionKeys(StorageOptionKey[] keys)
      : this(keys, null)
    {
    }

    /// <summary>
    /// A null keys array gives an empty table. Each entry's Parent is the given parent, which is
    /// null at the top level.
    /// </summary>
    public OptionKeys(StorageOptionKey[] keys, OptionKey parent)
    {
      if (keys != null)
      {
        try
        {
          foreach (StorageOptionKey key in keys)
          {
            OptionKey value = new OptionKey(key);
            // The entry is added before its other fields are set. A repeated Name makes
            // Hashtable.Add throw, and the exception is rethrown.
            this.Add(value.Name, value);
            value.Description = key.Description;
            value.Parent = parent;
            // Recurses with the new entry as parent, so nesting of any depth becomes a tree. When
            // Childs is null, value.Childs is left untouched.
            if (key.Childs != null)
              value.Childs = new OptionKeys(key.Childs, value);
          }
        }
        catch (Exception ex)
        {
          throw ex;
        }
      }
    }

    /// <summary>
    /// Fornisce la key name di un object Key
    /// aggiunto alla collection
    /// </summary>
    /// <param name="key"></param>
    public OptionKey this[string key]
    {
      get
      {
        return ((OptionKey)(base[key]));
      }
      set
      {
        base[key] = value;
      }
    }

    public void Add(string key, OptionKey value)
    {
      base.Add(key, value);
    }

    public bool Contains(string key)
    {
      return base.Contains(key);
    }

    public void Remove(string key)
    {
      base.Remove(key);
    }
  }

  public class OptionCategories : Hashtable
  {
    public OptionCategories()
      : base()
    {
    }

    public OptionCategories(StorageOptionCategory[] categories)
    {
      if (categories != null)
      {
        try
        {
          foreach (StorageOptionCategory category in categories)
          {
            OptionCategory value = new OptionCategory(category);
            // The key is the Id object, so the string indexer finds an entry only when that Id
            // equals the string passed.
            this.Add(value.Id, value);
          }
        }
        catch (Exception ex)
        {
          throw ex;
        }
      }
    }

    /// <summary>
    /// Fornisce la key name di un object Key
    /// aggiunto alla collection
    /// </summary>
    /// <param name="key"></param>
    public OptionCategory this[string key]
    {
      get
      {
        return ((OptionCategory)(base[key]));
      }
      set
      {
        base[key] = value;
      }
    }

    public void Add(string key, OptionCategory value)
    {
      base.Add(key, value);
    }

    public bool Contains(string key)
    {
      return base.Contains(key);
    }

    public void Remove(string key)
    {
      base.Remove(key);
    }
  }

  public class OptionCategory
  {
    private readonly object id;
    public object Id
    {
      get { return id; }
    }

    private string name = "";
    public string Name
    {
      get { return name; }
      set { name = value; }
    }

    private string des;
    public string Description
    {
      get
      {
        // Falls back to Name when no description is set. For example, des "" and name "A" return
        // "A".
        if (string.IsNullOrEmpty(des))
          return name;
        else
          return des;
      }
      set
      {
        if (des != value)
        {
          des = value;
        }
      }
    }

    public OptionCategory(StorageOptionCategory category)
    {
      // Only Id and Name are copied, so Description returns Name until it is assigned.
      id = category.Id;
      Name = category.Name;
    }
  }
}
