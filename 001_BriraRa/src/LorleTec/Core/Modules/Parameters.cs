using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Text.RegularExpressions;

namespace LorleTec.Core.Modules
{
    /// <summary>
    /// Lista dei parametri al metodo Esegui.
    /// </summary>
    [Serializable]
    public class Parameters : List<Parameter>
    {
        /// <summary>
        /// Costruttore di default
        /// </summary>
        public Parameters()
            : base()
        {
        }

        /// <summary>
        /// Costruttore che inizializza la lista con il parametro specificato
        /// </summary>
        /// <param name="parameter">Parametro da aggiungere</param>
        public Parameters(Parameter parameter)
            : base()
        {
            // Goes through Add, so a duplicate name throws.
            this.Add(parameter);
        }

        /// <summary>
        /// Costruttore che inizializza la lista con i parametri specificati
        /// </summary>
        /// <param name="parameters">Parametri da aggiungere</param>
        public Parameters(Parameter[] parameters)
            : base()
        {
            // Duplicate names, compared case-insensitively, throw on the second one.
            foreach (Parameter p in parameters)
            {
                this.Add(p);
            }
        }

        /// <summary>
        /// Restituisce il parametri dalla raccolta.
        /// Ricordarsi che "Z00FilDoc" restituisce "Z00FILDOC": il nome e' case-insensitive
        /// </summary>
        /// <param name="name">Nome (case-insensitive)</param>
        /// <returns>Parametro</returns>
        public Parameter this[string name]
        {
            // Linear search with case-insensitive comparison; returns null, not an exception, when
            // the name is absent.
            get
            {
                Parameter param = null;

                foreach (Parameter parameter in this)
                {
                    if (string.Compare(parameter.Name, name, true) == 0)
                    {
                        param = parameter;
                        break;
                    }
                }

                return param;
            }
        }

        /// <summary>
        /// Restituisce il valore di un parametro.
        /// Se non trova la chiave nell'insieme, restituisce "defaultValue".
        /// Ricordarsi che il nome e' case-insensitive
        /// </summary>
        /// <param name="name">Nome del parametro</param>
        /// <param name="defaultValue">Valore di default</param>
        /// <returns>Valore del parametro o "defaultValue" se non presente</returns>
        public object GetValueOrDefault(string name, object defaultValue)
        {
            try
            {
                Parameter param = this[name];

                if (param != null)
                    return param.Value;
                else
                    return defaultValue;
            }
            catch (Exception ex)
            {
                // Wraps any failure adding the parameter name to the message.
                throw new Exception(string.Format("Parametro '{0}': {1}", name, ex.Message), ex);
            }
        }

        /// <summary>
        /// Restituisce il valore di un parametro.
        /// Se non trova la chiave nell'insieme, restituisce default(T).
        /// Ricordarsi che il nome e' case-insensitive
        /// </summary>
        /// <typeparam name="T">Tipo di dato atteso</typeparam>
        /// <param name="name">Nome del parametro</param>
        /// <returns>Valore del parametro (o default(T) se non presente)</returns>
        public T GetValueOrDefault<T>(string name)
        {
            // A missing name gives default(T); a present value of another type still throws
            // InvalidCastException.
            return GetValue<T>(name, default(T));
        }

        /// <summary>
        /// Restituisce il valore di un parametro.
        /// </summary>
        /// <typeparam name="T">Tipo di dato atteso</typeparam>
        /// <param name="name">Nome del parametro</param>
        /// <returns>Valore del parametro o NULL se non presente</returns>
        public T GetValue<T>(string name)
        {
            // Kept outside the try so the cast error message can report the type actually found.
            object value = null;

            try
            {
                Parameter param = this[name];

                if (param == null)
                {
                    // Unlike the indexer, a missing name is an error here.
                    throw new KeyNotFoundException(string.Format("Parametro '{0}' non presente", name));
                }

                value = param.Value;

                // Unboxing cast: a boxed int read as long fails, no numeric conversion is done.
                return (T)value;
            }
            catch (InvalidCastException ex)
            {
                throw new InvalidCastException(
                    string.Format("Parametro '{0}' (aspettato {1} - trovato {2}): {3}", name, typeof(T).Name, value == null ? "NULL" : value.GetType().Name, ex.Message), ex);
            }
            catch (Exception ex)
            {
                // Also catches the KeyNotFoundException above, so callers see a plain Exception
                // with the original as inner.
                throw new Exception(string.Format("Parametro '{0}' ({1}): {2}", name, typeof(T).Name, ex.Message), ex);
            }
        }

        /// <summary>
        /// Restituisce il valore di un parametro.
        /// Se non trova la chiave nell'insieme, restituisce defaultValue.
        /// </summary>
        /// <typeparam name="T">Tipo di dato atteso</typeparam>
        /// <param name="name">Nome del parametro</param>
        /// <param name="defaultValue">Valore di default da restituire se la chiave non è trovata</param>
        /// <returns>Valore del parametro</returns>
        public T GetValue<T>(string name, T defaultValue)
        {
            object value = null;

            try
            {
                // The default is boxed and cast back, so it comes back unchanged when the name is
                // missing.
                value = this.GetValueOrDefault(name, defaultValue);
                return (T)value;
            }
            catch (InvalidCastException ex)
            {
                throw new InvalidCastException(
                    string.Format("Parametro '{0}' (aspettato {1} - trovato {2}): {3}", name, typeof(T).Name, value == null ? "NULL" : value.GetType().Name, ex.Message), ex);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Parametro '{0}' ({1}): {2}", name, typeof(T).Name, ex.Message), ex);
            }
        }

        /// <summary>
        /// Aggiunge un parametro con il nome e il valore specificato
        /// </summary>
        /// <param name="name">Nome</param>
        /// <param name="value">Valore</param>
        /// <returns>Istanza corrente</returns>
        public Parameters Add(string name, object value)
        {
            Parameter param = new Parameter(name, value);
            return Add(param);
        }

        /// <summary>
        /// Aggiunge il parametro specificato
        /// </summary>
        /// <param name="parameter">Parametro</param>
        /// <returns>Istanza corrente</returns>
        public Parameters Add(Parameter parameter)
        {
            // Names are unique case-insensitively: "Abc" and "ABC" cannot both be present.
            if (this[parameter.Name] != null)
            {
                throw new ArgumentException(string.Format("L'insieme contiene già un elemento di nome {0}", parameter.Name));
            }

            base.Add(parameter);

            return this;
        }

        /// <summary>
        /// Aggiunge uno o più parametri via via che vengono richiesti.
        /// Se la chiave è già presente, il valore viene aggiornato.
        /// </summary>
        /// <param name="name">Nome</param>
        /// <param name="value">Valore</param>
        /// <returns>Istanza corrente</returns>
        public Parameters AddOrUpdate(string name, object value)
        {
            // Updates in place on a case-insensitive match, keeping the existing name's spelling.
            Parameter param = this[name];

            if (param == null)
            {
                Add(name, value);
            }
            else
            {
                param.Value = value;
            }

            return this;
        }

        /// <summary>
        /// Controlla se il nome del parametro è presente. La comparazione non è case-sensitive
        /// </summary>
        /// <param name="name">Nome del parametro</param>
        public bool ContainsKey(string name)
        {
            return this[name] != null;
        }

        /// <summary>
        /// Override di ToString
        /// </summary>
        /// <returns>Stringa formattata nel formato: nome = valore, nome = valore, ...</returns>
        public override string ToString()
        {
            string s = "";

            foreach (Parameter parameter in this)
            {
                // Every entry ends with a comma; the last one is trimmed below. An empty list
                // gives "".
                s += string.Format("{0} = '{1}',", parameter.Name, parameter.Value);
            }

            s = s.TrimEnd(',');

            return s;
        }

        /// <summary>
        /// Crea un insieme di parametri.
        /// </summary>
        /// <param name="paramNameAndValues">Coppie (nome, valore) dei parametri da aggiungere all'insieme</param>
        /// <returns>Insieme di parametri</returns>
        public static Parameters Create(params object[] paramNameAndValues)
        {
            // Arguments alternate name, value; an odd count is rejected before anything is added.
            if (paramNameAndValues.Length % 2 != 0)
            {
                throw new ArgumentException("i parametri devono essere nella forma di nome & valore");
            }

            Parameters pars = new Parameters();
            int cycle = 0;
            string prevparam = null;

            foreach (object obj in paramNameAndValues)
            {
                if (cycle == 0)
                {
                    // Every even position must be a string, or the cast throws
                    // InvalidCastException.
                    prevparam = (string)obj;
                    cycle++;
                }
                else if (cycle == 1)
                {
                    // Duplicate names throw from Add.
                    pars.Add(new Parameter(prevparam, obj));
                    prevparam = null;
                    cycle = 0;
                }
            }

            return pars;
        }

        /// <summary>
        ///  Crea un insieme di parametri a partire da un XML.
        ///  Solleva ArgumentException se i nomi dei parametri non sono presenti nell'XML
        /// </summary>
        /// <param name="xmlData">XML di partenza</param>
        /// <param name="paramNames">Nomi dei parametri da leggere dall'XML</param>
        /// <returns>Insieme di parametri</returns>
        public static Parameters FromXml(string xmlData, params object[] paramNames)
        {
            return FromXml(xmlData, true, paramNames);
        }

        /// <summary>
        ///  Crea un insieme di parametri a partire da un XML.
        ///  Solleva ArgumentException se throwExceptionOnElementsNotFound = TRUE
        ///  e i nomi dei parametri non sono presenti nell'XML
        /// </summary>
        /// <param name="xmlData">XML di partenza</param>
        /// <param name="throwMissingParams">TRUE per sollevare ArgumentException se i nomi dei parametri non sono presenti nell'XML</param>
        /// <param name="paramNames">Nomi dei parametri da leggere dall'XML</param>
        /// <returns>Insieme di parametri</returns>
        public static Parameters FromXml(string xmlData, bool throwMissingParams, params object[] paramNames)
        {
            Parameters list = new Parameters();

            try
            {
                using (MemoryStream ms = new MemoryStream(new UTF8Encoding().GetBytes(xmlData)))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    // No resolver, so external entities and DTDs are not fetched while loading.
                    xmlDoc.XmlResolver = null;

                    xmlDoc.Load(ms);

                    foreach (string paramName in paramNames)
                    {
                        // Takes the first element with that name anywhere in the document; the
                        // name is used as an XPath fragment unescaped.
                        XmlNode xmlItm = xmlDoc.SelectSingleNode("//" + paramName);
                        object oValue = null;

                        if (xmlItm == null)
                        {
                            if (throwMissingParams)
                            {
                                throw new ArgumentException(string.Format("Formattazione xml non corretta: chiave '{0}' mancante", paramName));
                            }
                        }
                        
                        if (xmlItm != null)
                        {
                            oValue = xmlItm.InnerText;
                        }

                        // A missing element is still added, with a null value, when not throwing.
                        list.Add(paramName, oValue);
                    }
                }
            }
            catch (System.Xml.XmlException ex)
            {
                // Parse errors become ArgumentException without the original as inner.
                throw new ArgumentException(string.Format("Formattazione xml non corretta. {0}", ex.Message));
            }
            catch
            {
                throw;
            }

            return list;
        }

        /// <summary>
        /// Converte une lista di parametri in XML.
        /// I nomi dei parametri diventeranno i nomi dei nodi XML
        /// </summary>
        /// <param name="rootKey">Nome del nodo di root da aggiungere all'XML</param>
        /// <param name="pars">Parametri</param>
        /// <returns></returns>
        public static string ToXml(string rootKey, Parameters pars)
        {
            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
            System.Xml.XmlNode xmlRoot = xml.CreateElement(rootKey);

            ToXmlCore(xml, xmlRoot, pars);

            return xmlRoot.OuterXml;
        }

        /// <summary>
        /// Core di ToXml
        /// </summary>
        private static void ToXmlCore(System.Xml.XmlDocument xmlDoc, System.Xml.XmlNode nodeRoot, Parameters pars)
        {
            foreach (Parameter parameter in pars)
            {
                System.Xml.XmlNode nodeChild = xmlDoc.CreateElement(parameter.Name);

                nodeRoot.AppendChild(nodeChild);

                if (parameter.Value == null)
                {
                    // Null is written as an empty element.
                    nodeChild.InnerText = "";
                }
                else if (parameter.Value.GetType() == typeof(Parameters))
                {
                    ToXmlCore(xmlDoc, nodeChild, (Parameters)parameter.Value);
                }
                else
                {
                    string sValue = parameter.Value.ToString();

                    if (!string.IsNullOrEmpty(sValue))
                    {
                        // Characters outside the XML range are stripped; the rest is written as text.
                        nodeChild.InnerText = xmlCleanRegEx.Value.Replace(sValue, "");
                    }
                    else
                    {
                        nodeChild.InnerText = sValue;
                    }
                }
            }
        }

        /// <summary>
        /// Elimina un elemento nella lista.
        /// La ricerca è case-sensitive
        /// </summary>
        /// <param name="parameterName">Nome del parametro</param>
        public virtual void Remove(string parameterName)
        {
            // Unlike the indexer, the match here is case-sensitive; only the first match is
            // removed, and the loop stops right after so the enumerator is not reused.
            foreach (Parameter parameter in this)
            {
                if (parameter.Name == parameterName)
                {
                    Remove(parameter);
                    break;
                }
            }
        }

        /// <summary>
        /// Matches characters that XML does not allow; built once, on first use.
        /// </summary>
        private static Lazy<Regex> xmlCleanRegEx = new Lazy<Regex>(() => new Regex("[^\\x09\\x0A\\x0D\\x20-\\uD7FF\\uE000-\\uFFFD\\uD800-\\uDFFF]", RegexOptions.Compiled));

        public static readonly Parameters Empty = new Parameters();
    }
}
