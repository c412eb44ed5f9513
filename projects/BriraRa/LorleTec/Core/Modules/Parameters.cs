using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

namespace LorleTec.Core.Modules
{
	/// <summary>
	/// A Parameter List.
	/// </summary>
	[Serializable]
	public class Parameters : List<Parameter>
	{
		/// <summary>
		/// An empty static instance of a 'Parameters' class.
		/// <para>Actually, 'Parameters.Empty' equals 'null'</para> 
		/// </summary>
		public static readonly Parameters Empty = null;

		/// <summary>
		/// Regular expression for Xml.
		/// </summary>
		private static Lazy<Regex> xmlCleanRegEx = new Lazy<Regex>(() => 
                new Regex("[^\\x09\\x0A\\x0D\\x20-\\uD7FF\\uE000-\\uFFFD\\uD800-\\uDFFF]", RegexOptions.Compiled));

		/// <summary>
		/// Initializes a new instance of the <see cref="Parameters"/> class.
		/// </summary>
		public Parameters():base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Parameters"/> class.
		/// </summary>
		public Parameters(Parameter parameter)
		{
			this.Add(parameter);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Parameters"/> class.
		/// </summary>
		public Parameters(Parameter[] parameters)
		{
			foreach (Parameter parameter in parameters)
				this.Add(parameter);
		}

		/// <summary>
		/// The indexer of the current instance
		/// </summary>
		/// <param name="name">The name of the parameter.</param>
		public Parameter this[string name]
		{
			get
			{
				Parameter parameter = null;

				foreach (Parameter item in this)
				{
					// Names are compared ignoring case, and the first match wins; a missing name
					// returns null instead of throwing.
					if (string.Compare(item.Name, name, true) == 0)
					{
						parameter = item;
						break;
					}
				}

				return parameter;
			}
		}

		/// <summary>
		/// Gets the value or the passed default value if the parameter value is null.
		/// </summary>
		/// <param name="name">The name of the parameter.</param>
		/// <param name="defaultValue">The defaultvalue.</param>
		/// <returns></returns>
		public object GetValueOrDefault(string name, object defaultValue)
		{
			try
			{
				Parameter parameter = this[name];
				// The default is used only when the parameter is absent; a parameter present with
				// a null value returns null.
				return parameter != null ? parameter.Value : defaultValue;
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("Parametro '{0}': {1}", name, ex.Message), ex);
			}
		}

		/// <summary>
		/// Gets the value of of the type specified.
		/// <para>If the parameter doesn't exist, 0/null is returned.</para>
		/// </summary>
		/// <typeparam name="T">Type of the value returned.</typeparam>
		/// <param name="name">The name of the parameter.</param>
		public T GetValueOrDefault<T>(string name)
		{
			// Missing names give default(T), for example 0 for int; a value of another type still
			// throws InvalidCastException.
			return GetValue<T>(name, default(T));
		}

		/// <summary>
		/// Gets the value of of the type specified
		/// </summary>
		/// <typeparam name="T">Type of the value returned.</typeparam>
		/// <param name="name">The name of the parameter.</param>
		/// <returns></returns>
		public T GetValue<T>(string name)
		{
			object value = null;

			try
			{
				Parameter parameter = this[name];
				
				if (parameter == null)
					throw new KeyNotFoundException(string.Format("Parametro '{0}' non presente", name));

				value = parameter.Value;

				// This is an unboxing cast, so a boxed int read as long throws; no numeric
				// conversion is done.
				return (T)value;
			}
			catch (InvalidCastException ice)
			{
				throw new InvalidCastException(
					string.Format("Parametro '{0}' (aspettato {1} - trovato {2}): {3}", name, typeof(T).Name, value == null ? "NULL" : value.GetType().Name, ice.Message), ice);
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("Parametro '{0}' ({1}): {2}", name, typeof(T).Name, ex.Message), ex);
			}
		}

		/// <summary>
		/// Gets the value or the passed default value if the parameter value is null.
		/// </summary>
		/// <typeparam name="T">Type of the value returned.</typeparam>
		/// <param name="name">The name of the parameter.</param>
		/// <param name="defaultValue">The defaultvalue.</param>
		/// <returns></returns>
		public T GetValue<T>(string name, T defaultValue)
		{
			object value = null;

			try
			{
				value = this.GetValueOrDefault(name, defaultValue);
				// A null value with a value type T fails the cast with a NullReferenceException,
				// which comes back wrapped in a plain Exception.
				return (T)value;
			}
			catch (InvalidCastException ice)
			{
				throw new InvalidCastException(
					string.Format("Parametro '{0}' (aspettato {1} - trovato {2}): {3}", name, typeof(T).Name, value == null ? "NULL" : value.GetType().Name, ice.Message), ice);
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("Parametro '{0}' ({1}): {2}", name, typeof(T).Name, ex.Message), ex);
			}
		}

		/// <summary>
		/// Adds the specified name.
		/// <para>If the parameter doesn't exist, it is created</para>
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public Parameters Add(string name, object value)
		{
			Parameter item = new Parameter(name, value);
			return this.Add(item);
		}

		/// <summary>
		/// Adds the specified parameter.
		/// <para>If already exists, it throws an exception</para>
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		/// <returns></returns>
		public new Parameters Add(Parameter parameter)
		{
			// Check if a parameter with the same key already exists
			if (this[parameter.Name] != null)
				throw new ArgumentException(string.Format("L'insieme contiene già un elemento di nome {0}", parameter.Name));

			base.Add(parameter);
			return this;
		}

		/// <summary>
		/// Adds or updates the specified name.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public Parameters AddOrUpdate(string name, object value)
		{
			// Check if a parameter with the same key already exists
			Parameter p = this[name];
			
			if (p == null)
				Add(name, value);
			else
				p.Value = value;

			return this;
		}

		/// <summary>
		/// Returns if the specified parameter name is contained in the instance.
		/// </summary>
		/// <param name="name">The name of the parameter.</param>
		/// <returns></returns>
		public bool ContainsKey(string name)
		{
			return this[name] != null;
		}

		/// <summary>
		/// Returns a <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
		/// </returns>
		public override string ToString()
		{
			string s = "";
			foreach (Parameter p in this)
				s += string.Format("{0} = '{1}',", p.Name, p.Value);

			s = s.TrimEnd(',');
			return s;
		}

		/// <summary>
		/// Creates a new instance filled with name/values specified pairs, like the follow
		/// <pre>
		///			Parameters par = Parameters.Create("param_name_1", p.ValueToSet1, "param_name_2", p.ValueToSet2);
		/// </pre>
		/// </summary>
		/// <param name="paramNameAndValues">Date da inserire nel dizionario.</param>
		public static Parameters Create(params object[] paramNameAndValues)
		{
			// Items alternate name, value; for example ("a", 1, "b", 2) gives two parameters, and
			// an odd count is rejected before anything is added.
			if (paramNameAndValues.Length % 2 != 0)
				throw new ArgumentException("i parametri devono essere nella forma di nome & valore");

			Parameters parameters = new Parameters();

			int index = 0;
			string chiave = null;

			foreach(object paramValue in paramNameAndValues)
			{
				if (index == 0)
				{ 
					// Chiave 
					chiave = (string)paramValue;
					index++;
				}
				else if(index == 1)
				{ 
					// Valore
					parameters.Add(new Parameter(chiave, paramValue));
					chiave = null;
					index = 0;
				}
			}

			return parameters;
		}

		/// <summary>
		/// Return Parameters from an Xml data.<p />
		/// If a parameter is missing an exception is thrown.
		/// </summary>
		/// <param name="xmlData">The Xml data.</param>
		/// <param name="paramNames">The parameters name to extract.</param>
		public static Parameters FromXml(string xmlData, params object[] paramNames)
		{
			return FromXml(xmlData, true, paramNames);
		}

		/// <summary>
		/// Return Parameters from an Xml data.
		/// </summary>
		/// <param name="xmlData">The Xml data.</param>
		/// <param name="throwMissingParams">
		/// If set to true and if a parameter is missing an exception is thrown.
		/// </param>
		public static Parameters FromXml(string xmlData, bool throwMissingParams, params object[] paramNames)
		{
			Parameters pars = new Parameters();

			try
			{
				using (MemoryStream ms = new MemoryStream(new System.Text.UTF8Encoding().GetBytes(xmlData)))
				{
					XmlDocument doc = new XmlDocument();
					// With no resolver, external entities and DTDs are not fetched while loading.
					doc.XmlResolver = null;
					doc.Load(ms);

					foreach (string key in paramNames )
					{
						// The XPath "//" picks the first element with this name at any depth, so a
						// nested element of the same name can be matched.
						XmlNode node = doc.SelectSingleNode("//" + key);
						object value = null;
						
						if (node == null && throwMissingParams)
							// Se obbligatorio lancio exception
							throw new ArgumentException(string.Format("Formattazione xml non corretta: chiave '{0}' mancante", key));
						
						if (node != null)
							value = node.InnerText;

						pars.Add(key, value);
					}
				}
			}
			catch (XmlException xmlex)
			{
				throw new ArgumentException(string.Format("Formattazione xml non corretta. {0}", xmlex.Message));
			}
			catch
			{
				throw;
			}

			return pars;
		}

		/// <summary>
		/// Gets an Xml string from the passed Parameters.
		/// </summary>
		public static string ToXml(string rootKey, Parameters pars)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlNode nodeRoot = xmlDoc.CreateElement(rootKey);
			ToXmlCore(xmlDoc, nodeRoot, pars);
			return nodeRoot.OuterXml;
		}

		/// <summary>
		/// As ToXml but with ricursion.
		/// </summary>
		private static void ToXmlCore(XmlDocument xmlDoc, XmlNode nodeRoot, Parameters pars)
		{
			foreach (Parameter it in pars)
			{
				XmlNode _node = xmlDoc.CreateElement(it.Name);
				nodeRoot.AppendChild(_node);

				if (it.Value == null)
				{
					// A null value becomes an empty element, so reading it back with FromXml
					// yields "" rather than null.
					_node.InnerText = "";
				}
				else if (it.Value.GetType() == typeof(Parameters))
				{
					// A nested Parameters value becomes child elements; only that exact type is
					// recognised, not subclasses.
					ToXmlCore(xmlDoc, _node, (Parameters)it.Value);
				}
				else
				{
					string tmp = it.Value.ToString();

					if (!string.IsNullOrEmpty(tmp))
						_node.InnerText = xmlCleanRegEx.Value.Replace(tmp, "");
					else
						_node.InnerText = tmp;
				}
			}
		}

		/// <summary>
		/// Removes the specified parameter name.
		/// </summary>
		/// <param name="parameterName">Name of the parameter.</param>
		public virtual void Remove(string parameterName)
		{
			foreach (Parameter lParametro in this)
				if (lParametro.Name == parameterName)
				{
					// The loop breaks right after removing, because changing the list would break
					// the enumerator; the match here is case-sensitive, unlike the indexer.
					this.Remove(lParametro);
					break;
				}
		}
	}
}
