/*
 * Holds one named configuration value together with its category, area, username and optional
 * schema, and exposes it through typed accessors. Setting Data re-derives Type from the runtime
 * type of the value. The storage constructor instead keeps the type read from storage.
 * DisplayValue and IsDefault defer to the schema when one is set. OptionCache is a separate
 * fixed-capacity string-keyed cache. It can record hits, misses and evictions in an optional
 * Statistics object.
 */
namespace LorleTec.Core.Config {
  using System;
  using System.Drawing;
  using System.Globalization;
  using LorleTec.Core;

  /// <summary>
  /// Descrizione relativa alla proprietà di un oggetto
  /// </summary>
  public class OptionValue {

    /// <summary>
    /// Empty is null, so a field initialised to Empty is simply null.
    /// </summary>
    public static readonly OptionValue Empty = null;

    public OptionValue Copy() {
      // The copy gets its type recomputed by FindType from data instead of copying the stored
      // type. Category is then restored by the initializer.
      return new OptionValue("",name,data)
      {
        Name = name,
        Username = username,
        Area = area,
        Category = category,
        Schema = Schema
      };
    }

    private object data = Empty;
    private string name;
    private ValueTypes type;
    private string username = "";
    private string area = "";
    private string category = "";
    private ISchemaType schema;

    /// <summary>
    /// Default constructor
    /// </summary>
    public OptionValue(string category, string name) {
      this.name = name;
      this.category = category;
    }
    /// <summary>
    /// Specialized constructor
    /// </summary>
    public OptionValue(string category, string name, object data) : this(category,name) {
      this.data = data;
      type = FindType(data);
    }

    public OptionValue(string category, StorageOptionValue data) : this(category, data.Name, data.Value) {
      // Overrides the type FindType inferred in the chained constructor with the one recorded in
      // storage.
      type = data.Type;
      username = data.Username;
      area = data.Area;
    }
    #region Properties

    public string Category { get { return category; } set { category = value; } }
    public ISchemaType Schema { get { return schema; } set { schema = value; } }
    public string Username { get { return username; } set { username = value; } }

    public string Area {
      get { return area; }
      set {
        area = value;
      }
    }
    public string Name {
      get { return name; }
      set { name = value; }
    }
    public string DisplayName {
      get {
        return Conversions.BeautifyString(name);
      }
    }

    public object Data {
      get { return data; }
      set {
        data = value;
        type = FindType( data );
      }
    }

    public string DisplayValue {
      get {
        // A schema takes full control of formatting. Otherwise null prints as "nessuno", dates use
        // a fixed day-first invariant pattern and booleans print as "Sì" or "No".
        if (Schema != null) { return Schema.DisplayValue(data); }
        if (data == null) return "nessuno";
        if (data == (object)Empty) return "non inizializzato";
        if (type == ValueTypes.DateTime) return ((DateTime)data).ToString("dd/MM/yyyy HH:mm:ss",DateTimeFormatInfo.InvariantInfo);
        if (type == ValueTypes.Boolean) {
          if (((bool)data) == false) return "No";
          else return "Sì";
        }
        return data.ToString();
      }
    }

    /// <summary>
    /// Null arguments count as empty, and comparisons ignore case. An option with Area "Sales" and
    /// no username matches ("sales","bob") by the second rule. An option with neither area nor
    /// username matches any call.
    /// </summary>
    public bool IsInScope(string area, string username) {
      string myarea = area ?? ""; string myuser = username ?? "";
      if ( string.Compare(Area??"",myarea,true) == 0 && string.Compare(Username??"",myuser,true) == 0)
        return true;
      if (string.IsNullOrEmpty(Username) == true && string.Compare(Area??"",myarea,true) == 0) 
        return true;
      if (string.IsNullOrEmpty(Username) == true && string.IsNullOrEmpty(Area) == true)
        return true;
      return false;
    }

    public bool IsDefault {
      get {
        if (Schema == null) return false;
        if (data == null) return (Schema.Default == null);
        // A boxed double never equals a boxed decimal, so the double is converted first. That lets
        // a value of 0.5 match a schema default of 0.5m.
        if (data.GetType() == typeof(double)) 
          return Convert.ToDecimal((double)data).Equals(Schema.Default);
        return data.Equals(Schema.Default);
      }
    }

    public ValueTypes Type {
      get { return type; }
    }
    #endregion Properties

    #region Data Access
    public string AsString {
      get { return this.Data.ToString(); }
      set { this.Data = value; }
    }
    public int AsInt {
      get {
        // Null or whitespace gives 0, and "true" or "false" in any case gives 1 or 0. Anything
        // else goes to int.Parse, so "3.5" throws FormatException.
        if (data == null || data.ToString().Trim() == string.Empty ) {
          return 0; }
        string value = this.Data.ToString().ToLower();
        if (value == "true") return 1;
        if (value == "false") return 0;
        return int.Parse(value);
      }
      set { this.Data = value; }
    }
    public double AsDouble {
      get { return double.Parse(this.Data.ToString()); }
      set { this.Data = value; }
    }

    public decimal AsDecimal {
      get { return decimal.Parse(this.Data.ToString()); }
      set { this.Data = value; }
    }

    public DateTime AsDateTime {
      get {
        return DateTime.Parse(this.Data.ToString());
      }
      set { this.Data = value; }
    }
    public bool AsBool {
      get { 
		  if (data.ToString().Trim() == string.Empty) return false;
		  return bool.Parse(this.Data.ToString());
	  }
      set { this.Data = value; }
    }
    public Color AsColor {
      get {  return (data==null) ? Color.Empty : (Color) data; }
      set { this.Data = value; }
    }
    #endregion data access

    #region Private Methods
    private ValueTypes FindType (object data) {
      try {
        ValueTypes rc = ValueTypes.Unknown;
        if (data == null) return ValueTypes.Unknown;

        // Matching is on the lowercased CLR type name. A float ("single") therefore maps to
        // Decimal, and an unlisted type such as char maps to Unknown.
        switch (data.GetType().Name.ToLower()) {
          case "int16" :
          case "int32" :
          case "int64" :
          case "uint16" :
          case "uint32" :
          case "uint64" :
          case "sbyte" :
          case "byte" : rc = ValueTypes.Number; break;
          case "string" : rc = ValueTypes.String; break;
          case "double" :
          case "single" :
          case "decimal" : rc = ValueTypes.Decimal; break;
          case "datetime" : rc = ValueTypes.DateTime; break;
          case "boolean" : rc = ValueTypes.Boolean; break;
          case "color"   : rc = ValueTypes.Color; break;
          default : rc = ValueTypes.Unknown; break;
        }
		return rc;
      } catch (Exception ex) {
        throw ex;
      }
    }
    #endregion Private Methods
  }

  /// <summary>
  /// A capacity of 0 disables the cache. Reads count a miss and return null, and writes are
  /// ignored. Statistics stays null until the caller assigns one.
  /// </summary>
  public class OptionCache {
    #region Cache Utility Class
    public class CacheStatistics {
      public int Hit,Miss,Evicted;
      public void Reset() {
        Hit = 0; Miss = 0; Evicted = 0;
      }
      public CacheStatistics() {
        Reset();
      }
    }
    public CacheStatistics Statistics;
    #endregion Cache Utility Class

    System.Collections.Hashtable cache;
    int capacity;

    public OptionCache(int capacity) {
      this.capacity = capacity;
      cache = new System.Collections.Hashtable(capacity);
    }
    
    public void Clear() {
      // With capacity 0 the table is left untouched, but the counters are still reset.
      if (capacity != 0) {
        cache.Clear();
      }
      if (Statistics != null) Statistics.Reset();
    }
    
    public int Capacity {
      get { return capacity; }
      set {
        capacity = value;
        // Replacing the table drops every cached entry.
        cache = new System.Collections.Hashtable(capacity);
        if (Statistics != null) Statistics.Reset();
      }
    }

    public string GenerateSignature(string key, string category, string[] elements) {
      // Parts are joined without separators, so key "a" with category "bc" gives the same
      // signature as key "ab" with category "c".
      string signature = key + category;
      foreach(string el in elements) {
        signature += el;
      }
      return signature;
    }

    public object this[string key] {
        get {
        // Both hits and misses are counted only when Statistics is assigned.
        if (capacity > 0 && cache.Contains(key) == true) {
          if (Statistics != null) Statistics.Hit++;
          return cache[key];
        }
        else {
          if (Statistics != null) Statistics.Miss++;
          return null;
        }
      }

        set {
        // Writing a key that is already cached leaves the old value in place.
        if (capacity > 0 && !cache.Contains(key)) {
          if (cache.Count == capacity) {
            // When full, the first key in hashtable enumeration order is removed. That order
            // follows hashing, not age or use.
            System.Collections.IEnumerator enumerator = cache.Keys.GetEnumerator();
            if (enumerator.MoveNext()) {
              cache.Remove((String)enumerator.Current);
              if (Statistics != null) Statistics.Evicted++;
            }
          }
          cache.Add(key, value);
        }
      }
    }
  }
}
