/*
 * Contracts for the configuration layer and its database access. IOptionStorage is the full store
 * over categories, keys and values, IOptions is a read-only view of it, ISchemaType describes one
 * option's type, default and display text, and IStorage hides database-specific connection
 * handling and SQL dialect.
 */
using System;
using System.Data;

namespace LorleTec.Core.Config
{
	/// <summary>
	/// Values live in a category and are selected by the trailing keys arguments; the ReadKeys
	/// overload takes a parent key in the same form. Reads return arrays, apart from
	/// ReadValuePrivileged, which returns a single value.
	/// </summary>
	public interface IOptionStorage
	{
		void Open();
		void Close();
		StorageOptionValue[] ReadValuesUnprivileged(string category, params string[] keys);
		StorageOptionValue[] ReadValueUnprivileged(string name, string category, params string[] keys);
		StorageOptionValue ReadValuePrivileged(string name, string username, string area, string category, params string[] keys);
		StorageOptionValue[] ReadValue(string name, string username, string area, string category, params string[] keys);
		StorageOptionValue[] ReadValues(string name, string category, params string[] keys);
		/// <summary>
		/// Returns a long, as WriteKeys does.
		/// </summary>
		long WriteValue(StorageOptionValue value, string category, params string[] keys);
		void DeleteValue(string name, string username, string area, string category, params string[] keys);
		void DeleteValues(string name, string category, params string[] keys);
		StorageOptionCategory[] ReadCategories();
		void DeleteCategory(object id);
		StorageOptionKey[] ReadKeys(string category);
		StorageOptionKey[] ReadKeys(string category, params string[] parentKey);
		long WriteKeys(string category, params string[] keys);
		void DeleteKey(string category, params string[] keys);
		void ClearCache();
	}

	public interface IOptions
	{
		StorageOptionValue[] Read(string name, string username, string area, string category, params string[] keys);
	}

	public interface ISchemaType
	{
		string Name { get; set; }
		string Description { get; set; }
		object Default { get; }
		bool RestartRequired { get; set; }
		string DisplayValue(object value);
	}

	/// <summary>
	/// OpenConnection takes the connection by ref and returns a bool, and CloseConnection receives
	/// a bool named connOpen together with the connection.
	/// </summary>
	public interface IStorage
	{
		bool OpenConnection(ref IDbConnection cn);
		void CloseConnection(bool connOpen, IDbConnection cn);
		IDataReader GetDataReader(string command, IDbConnection cn);
		IDbCommand GetDbCommand(string command, IDbConnection cn);
		int CachePreferredSize { get; }
		/// <summary>
		/// These members build SQL text, so callers can compose queries without knowing the
		/// provider's syntax for row limits, the last inserted id or null replacement.
		/// </summary>
		string AddClauseLimit(int num, string sql);
		string FunctionLastRowId();
		string FunctionIsNull(string val1, string val2);
	}

	public enum ValueTypes
	{
		Unknown = 0,
		String = 1,
		Number = 2,
		Decimal = 3,
		DateTime = 4,
		Boolean = 5,
		Color = 6,
		Custom = 7,
	}
}
