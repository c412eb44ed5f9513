/*
 * Contract for an option store in which values are found by category and a key path (params keys),
 * and can also be scoped by name, username and area. Open and Close bracket access. Reads come in
 * privileged and unprivileged forms, and writes return a long. Categories and keys can be listed,
 * written and deleted, and ClearCache drops cached data.
 */
namespace LorleTec.Core.Config
{
	public interface IOptionStorage
	{
		void Open();
		void Close();
		
		StorageOptionValue[] ReadValuesUnprivileged(string category, params string[] keys);
		StorageOptionValue[] ReadValueUnprivileged(string name, string category, params string[] keys);
		/// <summary>
		/// The only value read that returns a single value rather than an array.
		/// </summary>
		StorageOptionValue ReadValuePrivileged(string name, string username, string area, string category, params string[] keys);
		StorageOptionValue[] ReadValue(string name, string username, string area, string category, params string[] keys);
		StorageOptionValue[] ReadValues(string name, string category, params string[] keys);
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
}
