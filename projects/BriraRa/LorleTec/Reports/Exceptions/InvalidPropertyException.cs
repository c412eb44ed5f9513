using System;

namespace LorleTec.Reports.Exceptions
{
	/// <summary>
	/// A field's XML holds an element that the field does not know.
	/// </summary>
	internal class InvalidPropertyException : Exception
	{
		public InvalidPropertyException(string property)
			: base(String.Format("Proprietà non valida: '{0}'", property))
		{
		}
	}
}
