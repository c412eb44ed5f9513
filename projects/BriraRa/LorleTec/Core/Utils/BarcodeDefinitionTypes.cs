/*
 * Whether a barcode definition has a fixed or a variable length.
 */
namespace LorleTec.Core.Utils
{
	public enum BarcodeDefinitionTypes
	{
		FixedLength = 0,
		VariableLength = 1,
	}
}
