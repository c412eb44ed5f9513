/*
 * Reads, writes and deletes module options through one IOptionStorage, and scopes each read to the
 * current lowercased username and area. Dotted strings such as category.key.name are split by
 * ParseStringOption into a category, intermediate keys and a name. The typed WriteValue overloads
 * pass through WriteGeneric into the OptionValue overload, and always write at the global level
 * with an empty user and area. ReadValue picks the single most specific stored value, while
 * ReadValuesScoped returns every stored level in a sorted list. Every write, every delete and
 * every real change of Username or Area calls ClearCache on the shared storage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing;
using System.Runtime.CompilerServices;
using LorleTec.Core.Config.Internal;

namespace LorleTec.Core.Config
{
  /// <summary>
  /// Classe per gestire le Opzioni standard di tutti i moduli LorleTec
  /// </summary>
  public class Options
  {
    /// <summary>
    /// Both scope fields start empty. ReadValue normalizes a stored entry with no user or area to
    /// that same empty value, so with no scope set the global entry is the exact match.
    /// </summary>
    private string username = "";
    private string area = "";

    /// <summary>
    /// Set once by the constructor and shared by every call. Each read, write and delete path
    /// checks it for null and throws before using it.
    /// </summary>
    private IOptionStorage storage;

    public string Username
    {
      get { return username; }
      set 
      {
        // Lowercasing keeps the comparisons in ReadValue exact. ClearCache runs only when the
        // lowercased value really differs, so assigning "ADMIN" after "admin" leaves the cache
        // intact.
        string lower = value == null ? null : value.ToLower();
        if (username != lower)
        {
          username = lower;
          storage.ClearCache();
        } 
      }
    }

    public string Area
    {
      get { return area; }
      set
      {
        // Same rule as Username: the value is lowercased, and the cache is cleared only on a real
        // change.
        string lower = value == null ? null : value.ToLower();
        if (area != lower)
        {
          area = lower;
          storage.ClearCache();
        }
      }
    }

    public IOptionStorage Storage
    {
      get { return storage; }
    }

    public Options(IOptionStorage storage)
    {
      this.storage = storage;
    }

    /// <summary>
    /// Lowercases both values the same way as the setters, but does not call ClearCache.
    /// </summary>
    public Options(IOptionStorage storage, string username, string area)
      : this(storage)
    {
      this.username = username.ToLower();
      this.area = area.ToLower();
    }

    /// <summary>
    /// Accepts the single dotted form. For example, "Grid.Layout.Width" becomes category Grid, key
    /// Layout and name Width, which then go through the scoped lookup below.
    /// </summary>
    public OptionValue ReadValue(string option, object defaultValue)
    {
      string name, category;
      string[] keys;
      ParseStringOption(option, out name, out category, out keys);

      return ReadValue(name, defaultValue, category, keys);
    }

    /// <summary>
    /// Legge un'opzione dall'archivio, restituendo sempre il risultato più specifico.
    /// Iniziando dal livello più specifico risale ad ogni passo la gerarchia delle foglie
    /// </summary>
    /// <param name="name">Nome dell'opzione</param>
    /// <param name="defaultValue">Valore di default nel caso l'opzione non fosse presente</param>
    /// <param name="category">Categoria opzione</param>
    /// <param name="keys">Chiave dell'opzione</param>
    /// <returns>Opzione letta dall'archivio</returns>
    public OptionValue ReadValue(string name, object defaultValue, string category, params string[] keys)
    {
      try
      {
        if (storage == null)
        {
          throw (new Exception("Option storage component non configurato"));
        }

        // A single key that holds dots is treated as a path, so "a.b" becomes the two keys a and
        // b.
        if (keys.Length == 1 && keys[0].IndexOf('.') != -1)
        {
          keys = keys[0].Split('.');
        }

        StorageOptionValue[] values = storage.ReadValue(name, username, area, category, keys);
        StorageOptionValue selectedValue = null;
        if ((values != null) && (values.Length > 0))
        {
          // Flags 1 to 3 mark the user-only, area-only and global levels that may still replace
          // the current pick. Taking a level switches off that level and every weaker one, so a
          // weaker match seen later cannot override a stronger pick, while a stronger one still
          // can. Example: with global, area-only and user-only entries in any order, the user-only
          // entry is returned. Within one level, the first match wins.
          bool[] testPreference = new bool[] { true, true, true, true };
          foreach (StorageOptionValue tempValue in values)
          {
            // Stored scope values are lowercased and null becomes empty, so they compare against
            // the lowercased fields.
            string tempUser = string.IsNullOrEmpty(tempValue.Username) ? "" : tempValue.Username.ToLower();
            string tempArea = string.IsNullOrEmpty(tempValue.Area) ? "" : tempValue.Area.ToLower();

            // An entry for exactly this user and area is the most specific possible and ends the
            // search at once.
            if (tempUser == username && tempArea == area)
            {
              selectedValue = tempValue;
              break;
            }

            if (testPreference[1] && string.Compare(tempUser, username, true) == 0 && string.Compare(tempArea, "", true) == 0) 
            {
              selectedValue = tempValue;
              testPreference[1] = false;
              testPreference[2] = false;
              testPreference[3] = false;
            }
            else if (testPreference[2] && string.Compare(tempUser, "", true) == 0 && string.Compare(tempArea, area, true) == 0)
            {
              selectedValue = tempValue;
              testPreference[2] = false;
              testPreference[3] = false;
            }
            else if (testPreference[3] && string.Compare(tempUser, "", true) == 0 && string.Compare(tempArea, "", true) == 0)
            {
              selectedValue = tempValue;
              testPreference[3] = false;
            }            
          }
        }

        // Nothing matched at any level. The caller's default is wrapped as an OptionValue, or null
        // is returned when no default was given; ValueExists relies on that null.
        if (selectedValue == null)
        {
          if (defaultValue != null)
            return new OptionValue(category, name, defaultValue);
          else
            return null;
        }

        return new OptionValue(category, selectedValue);
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    /// <summary>
    /// Legge un'opzione dall'archivio, restituendo tutti i valori trovati dal livello
    /// più specifico fino la top category
    /// </summary>
    /// <param name="name">Nome dell'opzione</param>
    /// <param name="defaultValue">Valore di default nel caso l'opzione non fosse presente</param>
    /// <param name="category">Categoria opzione</param>
    /// <param name="keys">Chiave dell'opzione</param>
    /// <returns>Opzione letta dall'archivio</returns>
    public IList<OptionValue> ReadValuesScoped(string name, object defaultValue, string category, params string[] keys)
    {
      try
      {
        if (storage == null)
        {
          throw (new Exception("Option storage component non configurato"));
        }

        if (keys.Length == 1 && keys[0].IndexOf('.') != -1)
        {
          keys = keys[0].Split('.');
        }

        StorageOptionValue[] values = storage.ReadValue(name, username, area, category, keys);
        List<OptionValue> returnValues = new List<OptionValue>(values == null ? 0 : values.Length);
        // Set when a global entry (no user and no area) is among the results. In that case the
        // default is not added, because a stored value already covers the lowest level.
        bool stop = false;
        if ((values != null) && (values.Length > 0))
        {
          foreach (StorageOptionValue value in values)
          {
            returnValues.Add(new OptionValue(category, value));
            if (string.IsNullOrEmpty(value.Area) && string.IsNullOrEmpty(value.Username))
            {
              stop = true;
            }
          }
        }

        if (!stop && defaultValue != null)
        {
          returnValues.Add(new OptionValue(category, name, defaultValue));
        }

        // Comparisons are case-insensitive. When both entries have a user and an area, they sort
        // by user, then area. When both have an area, they sort by area. An entry with an area
        // comes before one without. Among entries without an area, one with a user comes before
        // one without. Example: (u,a), (-,a), (u,-) and (-,-) come out as the two area entries
        // first, then (u,-), then the global entry.
        returnValues.Sort(delegate(OptionValue a, OptionValue b)
        {
          int comp;
          if (!string.IsNullOrEmpty(a.Username) &&
              !string.IsNullOrEmpty(b.Username) &&
              !string.IsNullOrEmpty(a.Area) &&
              !string.IsNullOrEmpty(b.Area))
          {
            comp = string.Compare(a.Username, b.Username, true);
            if (comp == 0)
            {
              comp = string.Compare(a.Area, b.Area, true);
            }
          }
          else
            if (!string.IsNullOrEmpty(a.Area) &&
                !string.IsNullOrEmpty(b.Area))
            {
              comp = string.Compare(a.Area, b.Area, true);
            }
            else
              if (!string.IsNullOrEmpty(a.Area) &&
                  string.IsNullOrEmpty(b.Area))
              {
                comp = -1;
              }
              else
                if (string.IsNullOrEmpty(a.Area) &&
                    !string.IsNullOrEmpty(b.Area))
                {
                  comp = 1;
                }
                else
                {
                  if (!string.IsNullOrEmpty(a.Username) && string.IsNullOrEmpty(b.Username))
                    comp = -1;
                  else if (string.IsNullOrEmpty(a.Username) && !string.IsNullOrEmpty(b.Username))
                    comp = 1;
                  else
                    comp = string.Compare(a.Username, b.Username, true);
                  if (comp == 0)
                  {
                    comp = string.Compare(a.Area, b.Area, true);
                  }
                }

          return comp;
        });

        return returnValues;
      }
      catch (Exception ex)
      {
        throw ex;
      }

    }

    /// <summary>
    /// Legge un'opzione dall'archivio per un utente per un'area
    /// </summary>
    /// <param name="name">Nome dell'opzione</param>
    /// <param name="defaultValue">Valore di default nel caso l'opzione non fosse presente</param>
    /// <param name="category">Categoria opzione</param>
    /// <param name="keys">Chiave dell'opzione</param>
    /// <returns>Opzione letta dall'archivio</returns>
    public OptionValue ReadValue(string name, string username, string area, object defaultValue, string category, params string[] keys)
    {
      try
      {
        if (storage == null)
        {
          throw (new Exception("Option storage component non configurato"));
        }

        // Unlike the other ReadValue overloads, the scope comes from the arguments and not from
        // the Username and Area fields. Keys are not split on dots, and the single value from the
        // privileged read is used with no preference pass.
        StorageOptionValue value = storage.ReadValuePrivileged(name,username, area, category, keys);
        if (value == null)
        {
          if (defaultValue != null)
            return new OptionValue(category, name, defaultValue);
          else
            return null;
        }

        return new OptionValue(category, value);
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    public OptionValues ReadValues(string category, params string[] keys)
    {
      try
      {
        if (storage == null)
        {
          throw (new Exception("Option storage component non configurato"));
        }

        // Null is passed as the storage's first argument. Every returned value is wrapped in
        // order, with none of the scope selection that ReadValue applies.
        StorageOptionValue[] values = storage.ReadValues(null, category, keys);
        OptionValues returnValues = new OptionValues();
        foreach (StorageOptionValue value in values)
        {
          returnValues.Add(new OptionValue(category, value));
        }

        return returnValues;
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    public OptionCategories Categories
    {
      get
      {
        try
        {
          if (storage == null)
          {
            throw (new Exception("Option storage component non configurato"));
          }

          // Each access of this property queries storage again; the result is not kept in this
          // class.
          StorageOptionCategory[] categories = storage.ReadCategories();
          OptionCategories returnValues = new OptionCategories(categories);

          return returnValues;
        }
        catch (Exception ex)
        {
          throw ex;
        }
      }
    }

    public OptionKeys ReadKeys(string category)
    {
      // Passes a null params array, which sends the call to the storage overload that takes no
      // parent key.
      return ReadKeys(category, null);
    }

    public OptionKeys ReadKeys(string category, params string[] parentKey)
    {
      try
      {
        if (storage == null)
        {
          throw (new Exception("Option storage component non configurato"));
        }

        StorageOptionKey[] keys;
        if (parentKey == null)
          keys = storage.ReadKeys(category);
        else
          keys = storage.ReadKeys(category, parentKey);

        OptionKeys returnValues = new OptionKeys(keys);

        return returnValues;
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    public bool ValueExists(string name, string category, params string[] keys)
    {
      try
      {
        // No default is passed, so true means an entry exists at some level visible to the current
        // user and area, not necessarily at the exact one.
        OptionValue value = ReadValue(name, null, category, keys);
        return (value != null);
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    public void WriteValue(string optionValue, string option)
    {
      WriteGeneric(optionValue, option);
    }

    public void WriteValue(bool optionValue, string option)
    {
      WriteGeneric(optionValue, option);
    }

    public void WriteValue(int optionValue, string option)
    {
      WriteGeneric(optionValue, option);
    }

    public void WriteValue(short optionValue, string option)
    {
      WriteGeneric(optionValue, option);
    }

    public void WriteValue(float optionValue, string option)
    {
      WriteGeneric(optionValue, option);
    }

    public void WriteValue(double optionValue, string option)
    {
      WriteGeneric(optionValue, option);
    }

    public void WriteValue(DateTime optionValue, string option)
    {
      WriteGeneric(optionValue, option);
    }

    public void WriteValue(decimal optionValue, string option)
    {
      WriteGeneric(optionValue, option);
    }

    public void WriteValue(Color optionValue, string option)
    {
      WriteGeneric(optionValue, option);
    }

    /// <summary>
    /// Typed writes always go to the global level because area and username are forced empty. A
    /// user-scoped or area-scoped value has to be written through WriteValue(OptionValue, ...).
    /// </summary>
    private void WriteGeneric(object optionValue, string option)
    {
      string name, category;
      string[] keys;
      ParseStringOption(option, out name, out category, out keys);
      OptionValue saveValue = new OptionValue(category, name, optionValue);
      saveValue.Area = "";
      saveValue.Username = "";

      WriteValue(saveValue, keys);
    }

    /// <summary>
    /// Splits on dots: the first part is the category, the last part is the name, and the parts in
    /// between become keys. Expects at least two parts; "Cat.Name" yields no keys.
    /// </summary>
    private void ParseStringOption(string option, out string name, out string category, out string[] keys)
    {
      string[] options = option.Split('.');
      category = options[0];
      name = options[options.Length - 1];
      keys = new string[options.Length - 2];
      for (int i = 1; i < options.Length - 1; i++)
      {
        keys[i - 1] = options[i];
      }
    }

    public void WriteValue(OptionValue value, params string[] keys)
    {
      try
      {
        if (storage == null)
        {
          throw (new Exception("Option storage component non configurato"));
        }
        // Copies the option into the storage shape. Data is stored as Value, and the category
        // travels separately together with the keys.
        StorageOptionValue storageValue = new StorageOptionValue();
        storageValue.Name = value.Name;
        storageValue.Type = value.Type;
        storageValue.Value = value.Data;
        storageValue.Username = value.Username;
        storageValue.Area = value.Area;
        storage.WriteValue(storageValue, value.Category, keys);
        // The cache is cleared only after a successful write. A failing write skips this step and
        // its exception propagates.
        storage.ClearCache();
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    public void DeleteValue(OptionValue value, params string[] keys)
    {
      try
      {
        if (storage == null)
        {
          throw (new Exception("Option storage component non configurato"));
        }
        // Delegates with the value's own user and area, so only the entry at that scope is
        // targeted. The overload below clears the cache.
        DeleteValue(value.Name, value.Username, value.Area, value.Category, keys);
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    public void DeleteValue(string name, string username, string area, string category, params string[] keys)
    {
      try
      {
        if (storage == null)
        {
          throw (new Exception("Option storage component non configurato"));
        }
        storage.DeleteValue(name, username, area, category, keys);
        storage.ClearCache();
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    /// <summary>
    /// Unlike DeleteValue, this takes no user or area, and passes only the name, category and keys
    /// to the storage.
    /// </summary>
    public void DeleteValues(string name, string category, params string[] keys)
    {
      try
      {
        if (storage == null)
        {
          throw (new Exception("Option storage component non configurato"));
        }
        storage.DeleteValues(name, category, keys);
        storage.ClearCache();
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    public void DeleteKey(string category, params string[] keys)
    {
      try
      {
        if (storage == null)
        {
          throw (new Exception("Option storage component non configurato"));
        }
        storage.DeleteKey(category, keys);
        storage.ClearCache();
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    public void DeleteCategory(object id)
    {
      try
      {
        if (storage == null)
        {
          throw (new Exception("Option storage component non configurato"));
        }
        storage.DeleteCategory(id);
        storage.ClearCache();
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    public void DeleteCategory(OptionCategory category)
    {
      try
      {
        if (storage == null)
        {
          throw (new Exception("Option storage component non configurato"));
        }
        // The category's Id is cast to string, so a non-string Id throws InvalidCastException. The
        // object overload above passes any id through unchanged.
        storage.DeleteCategory((string)category.Id);
        storage.ClearCache();
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }
  }
}
