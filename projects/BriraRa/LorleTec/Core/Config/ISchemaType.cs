/*
 * Describes an option type: its name, description, read-only default, restart flag and display
 * text.
 */
namespace LorleTec.Core.Config
{
	public interface ISchemaType
	{
		string Name {
			get;set;
		}
		
		string Description {
			get;set;
		}
		
		object Default {
			get;
		}
		
		bool RestartRequired {
			get;set;
		}
		
		string DisplayValue(object value);
	}
}
