/*
 * Reads option values by name, username, area, category and key path.
 */
namespace LorleTec.Core.Config
{
	public interface IOptions
	{
		StorageOptionValue[] Read(string name, string username, string area, string category, params string[] keys);
	}
}
