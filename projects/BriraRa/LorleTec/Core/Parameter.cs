/*
 * Holds a named value, optionally set at construction, and returns it cast to a requested type;
 * ToString shows the type name, name and value.
 */
using System;

namespace LorleTec.Core
{
	[Serializable]
	public class Parameter
	{
		public string Name;
		public object Value;

		public Parameter(string name)
		{
			this.Name = name;
		}

		public Parameter(string name, object value) : this(name)
		{
			this.Value = value;
		}

		public T GetValueAs<T>()
		{
			return (T)Value;
		}

		public override string ToString()
		{
			return String.Format("{{{0} '{1}' = {2}}}",
				GetType().FullName,
				Name,
				Value == null ? "null" : Value);
		}
	}
}
