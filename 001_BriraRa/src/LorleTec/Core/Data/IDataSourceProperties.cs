/*
 * Settings for reaching a database: area, provider, server, catalog, and either credentials or
 * integrated security.
 */
namespace LorleTec.Core.Data
{
	public interface IDataSourceProperties
	{
		string Area { get; set; }
		DataSourceProvider Provider { get; set; }
		string Server { get; set; }
		string Catalog { get; set; }
		string DbUsername { get; set; }
		string DbPassword { get; set; }
		bool IntegratedSecurity { get; set; }
	}
}
