/*
 * Supplies setting keys and their defaults, plus a store that layers values: defaults from the
 * two-column array first, then entries read from the XML file, then in-memory overrides. GetString
 * checks overrides before stored values and returns an empty string for an unknown key. SetValue
 * writes every stored value, but no override, back to the file.
 */
namespace BriraRa 
{
    public class SettingKeys
    {
        public const string ProfilePath = "ProfilePath";
    }

    public class SettingDefaults
    {
        /// <summary>
        /// Column 0 holds the key and column 1 its default; the Settings constructor walks the rows
        /// in order.
        /// </summary>
        public static string [,] Values = { 
            { SettingKeys.ProfilePath, "" }
        };
    }
}

namespace BriraRa
{
    using System.IO;
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// The program's own settings (e.g. ProfilePath), kept in Settings.xml in the application
    /// folder, which every program of the suite shares. An override holds for this run only.
    /// </summary>
    public class Settings
    {
        const string FileName = "Settings.xml";

        Dictionary<string, string> values = new Dictionary<string, string>();
        Dictionary<string, string> overrides = new Dictionary<string, string>();

        public Settings(string[,] defaults)
        {
            for (int i = 0; i < defaults.GetLength(0); i++)
                values[defaults[i, 0]] = defaults[i, 1];
            // The file is read only here; its entries replace defaults with the same key, and a
            // missing key or value attribute reads as an empty string.
            if (File.Exists(FilePath))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(FilePath);
                foreach (XmlElement el in doc.DocumentElement.SelectNodes("add"))
                    values[el.GetAttribute("key")] = el.GetAttribute("value");
            }
        }

        static string FilePath
        {
            get { return Path.Combine(Shared.ApplicationPath, FileName); }
        }

        public string GetString(string key)
        {
            string value;
            if (overrides.TryGetValue(key, out value) || values.TryGetValue(key, out value))
                return value;
            return string.Empty;
        }

        public void SetValue(string key, string value)
        {
            values[key] = value;
            // Dropping the override makes the new value visible at once through GetString.
            overrides.Remove(key);

            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("settings"));
            foreach (KeyValuePair<string, string> pair in values)
            {
                XmlElement el = doc.CreateElement("add");
                el.SetAttribute("key", pair.Key);
                el.SetAttribute("value", pair.Value);
                doc.DocumentElement.AppendChild(el);
            }
            doc.Save(FilePath);
        }

        public void SetValueOverride(string key, string value)
        {
            overrides[key] = value;
        }
    }
}
