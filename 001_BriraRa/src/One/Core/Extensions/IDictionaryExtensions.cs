using System;
using System.Collections.Generic;
using System.Xml;

namespace One.Core.Extensions
{
    /// <summary>
    /// Classe di estensione per Dictionary
    /// </summary>
    public static class IDictionaryExtensions
    {
        /// <summary>
        /// Restituisce il valore associato ad una chiave,
        /// ritorna una stringa vuota se non viene trovato nessun valore
        /// </summary>
        public static string GetValueOrDefault(this IDictionary<string, string> dictionary, string key)
        {
            // A missing key gives an empty string, so absent and empty values look the same.
            return dictionary.GetValueOrDefault(key, "");

        }

        /// <summary>
        /// Restituisce il valore associato ad una chiave o un valore di default
        /// </summary>
        public static string GetValueOrDefault(this IDictionary<string, string> dictionary, string key, string defaultValue)
        {
            string result;
            return dictionary.TryGetValue(key, out result) ? result : defaultValue;
        }

        public static void ParseXml(this IDictionary<string, string> dictionary, string xml, params string[] keyToExtract)
        {
            XmlDocument document = new XmlDocument();
            // External entities and DTDs are not resolved while loading.
            document.XmlResolver = null;
            document.LoadXml(xml);
            foreach (var key in keyToExtract)
            {
                // Each key is an XPath relative to the document's root element; the inner XML is
                // kept as is.
                var node = document.DocumentElement.SelectSingleNode(key);
                if (node == null)
                    throw new ArgumentException(string.Format("Formattazione xml non corretta: chiave '{0}' mancante", key));

                // Add throws if the key is already in the dictionary, and keys added before a
                // missing key stay in it.
                dictionary.Add(key, node.InnerXml);
            }
        }
    }
}
