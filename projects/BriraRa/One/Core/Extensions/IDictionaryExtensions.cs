using System;
using System.Collections.Generic;
using System.Xml;

namespace One.Core.Extensions
{
    public static class IDictionaryExtensions
    {
        /// <summary>
        /// Recupera il valore corrispondente alla chiave specificata in un Dictionary o la stringa vuota se l'elemento non è presente.
        /// </summary>
        /// <param name="dictionary">Dictionary di partenza</param>
        /// <param name="key">Chiave da ricercare</param>
        /// <returns>Il valore corrispondente alla chiave specificata</returns>
        public static string GetValueOrDefault(this IDictionary<string, string> dictionary, string key)
        {
            // A missing key returns "" rather than throwing.
            return GetValueOrDefault(dictionary, key, "");
        }

        /// <summary>
        /// Recupera il valore corrispondente alla chiave specificata in un Dictionary o un valore di default se l'elemento non è presente.
        /// </summary>
        /// <param name="dictionary">Dictionary di partenza</param>
        /// <param name="key">Chiave da ricercare</param>
        /// <param name="defaultValue">Valore di default</param>
        /// <returns>Il valore corrispondente alla chiave specificata</returns>
        public static string GetValueOrDefault(this IDictionary<string, string> dictionary, string key, string defaultValue)
        {
            string value;
            if (!dictionary.TryGetValue(key, out value))
                return defaultValue;
            else
                return value;
        }

        /// <summary>
        /// Esegue il parsing di un xml semplice (ovvero non annidato) o comunque contenenti chiavi non doppie;
        /// </summary>
        /// <param name="xml">Xml da analizzare</param>
        /// <param name="keyToExtract">Chiavi da estrarre dal xml</param>
        public static void ParseXml(this IDictionary<string, string> dictionary, string xml, params string[] keyToExtract)
        {
            // XmlResolver is set to null so no external entities or DTDs are loaded while parsing.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            foreach (var k in keyToExtract)
            {
                // Each key is an XPath taken relative to the root element, so a leading XML
                // declaration does not affect the lookup.
                XmlNode node = doc.DocumentElement.SelectSingleNode(k);
                if (node == null)
                    throw new ArgumentException(String.Format("Formattazione xml non corretta: chiave '{0}' mancante", k));
                // Add throws if the key is already in the dictionary, so each call expects keys
                // that are not there yet.
                dictionary.Add(k, node.InnerXml);
            }
        }
    }
}
