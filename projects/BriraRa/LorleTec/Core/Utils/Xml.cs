using System;
using System.Xml;
using System.Windows.Forms;

namespace LorleTec.Core.Utils
{
    /// <summary>
    /// Routines xml utilities
    /// </summary>
    public class Xml
    {
        /// <summary>
        /// Converts the characters &amp; &lt; &gt; " and ' to their xml entities
        /// </summary>
        /// <param name="value">String to escape</param>
        /// <returns>The escaped string</returns>
        public static string EscapeString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            // "&" must be replaced first, or the ampersands of the entities added later would be
            // escaped a second time.
            return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
        }

        /// <summary>
        /// Convert xml entities in normal form
        /// </summary>
        /// <param name="value">xml string to convert</param>
        /// <returns>normla form string</returns>
        public static string UnescapeXML(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            // "&amp;" is decoded first, so "&amp;lt;" becomes "&lt;" rather than "<"; input that
            // relies on the opposite order decodes differently.
            return value.Replace("&amp;", "&").Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'");
        }

        /// <summary>
        /// Write the value of an existing attribute of the node
        /// </summary>
        /// <param name="node">Node with the attribute to write</param>
        /// <param name="attribute">Attribute name</param>
        /// <param name="data">Attribute value</param>
        public static void WriteAttribute(XmlNode node, string attribute, string data)
        {
            // Only changes an attribute that already exists; a missing attribute is not created.
            XmlAttribute a = node.Attributes[attribute];
            if (a != null)
                a.Value = data;
        }
        
        /// <summary>
        /// Read a node value
        /// </summary>
        public static string ReadInnerText(XmlNode parent, string nodeName, string defaultValue)
        {
            XmlNode xmlNode = parent.SelectSingleNode(nodeName);
            if (xmlNode == null)
                return defaultValue;
            string value = xmlNode.InnerText;
            // An element that exists but is empty also yields defaultValue.
            if (string.IsNullOrEmpty(value))
                return defaultValue;
            return value;
        }

        /// <summary>
        /// Read a child node
        /// </summary>
        public static XmlNode SelectNode(XmlNode parent, string nodeName)
        {
            if (parent == null)
                return null;

            XmlNode node = parent.SelectSingleNode(nodeName);
            return node;
        }

        public static System.Xml.XmlNode EnsureNodeExists(System.Xml.XmlDocument document, string nodeName)
        {
            return EnsureNodeExists(document, null, nodeName);
        }

        public static System.Xml.XmlNode EnsureNodeExists(System.Xml.XmlDocument document, System.Xml.XmlNode parent, string nodeName)
        {
            System.Xml.XmlNode node = null;

            if (parent == null)
                node = document.SelectSingleNode(nodeName);
            else
                node = parent.SelectSingleNode(nodeName);

            if (node == null)
            {
                // The element is created with no namespace. With no parent it becomes the document
                // root, so this works only while the document has no root element yet.
                node = document.CreateNode(System.Xml.XmlNodeType.Element, nodeName, String.Empty);

                if (parent == null)
                    document.AppendChild(node);
                else
                    parent.AppendChild(node);
            }

            return node;
        }

        public static XmlAttribute EnsureAttributeExists(XmlDocument document, string attributeName)
        {
            return EnsureAttributeExists(document, document.DocumentElement, attributeName);
        }

        public static XmlAttribute EnsureAttributeExists(XmlDocument document, XmlNode node, string attributeName)
        {
            XmlAttribute attr = null;

            // With node null this reads the XmlDocument's own Attributes, which is null for a
            // document, so a null node throws.
            if (node == null)
                attr = document.Attributes[attributeName];
            else
                attr = node.Attributes[attributeName];

            if (attr == null)
            {
                attr = document.CreateAttribute(attributeName);

                if (node == null)
                    document.Attributes.Append(attr);
                else
                    node.Attributes.Append(attr);
            }

            return attr;
        }

        public static string ReadValue(XmlNode node, string entityName, string defaultValue)
        {
            if (node == null)
                return defaultValue;

            System.Xml.XmlNode entityNode = node.SelectSingleNode(entityName);
            if (entityNode == null || entityNode.InnerText == null)
                return defaultValue;

            // Unlike ReadInnerText, an empty element gives an empty string, not defaultValue, and
            // the value is trimmed.
            return entityNode.InnerText.Trim();
        }

        public static string ReadAttribute(XmlNode node, string attributeName, string defaultValue)
        {
            XmlAttribute attr = null;

            // Throws if node is null, unlike ReadValue.
            attr = node.Attributes[attributeName];

            if (attr == null)
                return defaultValue;
            return attr.Value;
        }

        public static bool ReadValueAsBool(XmlNode node, string entityName, bool defaultValue)
        {
            string s = LorleTec.Core.Utils.Xml.ReadValue(node, entityName, defaultValue ? bool.TrueString : bool.FalseString);
            return LorleTec.Core.Conversions.ToBool(s);
        }

        public static float ReadValueAsFloat(XmlNode node, string entityName, float defaultValue)
        {
            
            // The default goes through ToString and back through ToFloat, so both must use the
            // same culture for the decimal separator.
            string s = LorleTec.Core.Utils.Xml.ReadValue(node, entityName, defaultValue.ToString());
            return LorleTec.Core.Conversions.ToFloat(s);
        }

        public static void WriteValue(XmlDocument document, XmlNode node, string entityName, string innerText)
        {
            // Always appends a new element, even when one with the same name already exists.
            XmlNode textNode = document.CreateNode(XmlNodeType.Element, entityName, "");
            textNode.InnerText = innerText;
            node.AppendChild(textNode);
        }

        /// <summary>
        /// Extract the content of a tag
        /// </summary>
        /// <param name="data">The xml data to analize</param>
        /// <param name="tag">The tag to extract</param>
        /// <returns>his content or empty string</returns>
        public static string ExtractTag(string data, string tag)
        {
            string value = "";

            // Extract the result
            int startpos = data.IndexOf(string.Format("<{0}>", tag));
            if (startpos >= 0)
            {
                // Skips the "<" and ">" around the tag name: for tag "Res" the content starts 5
                // characters after the match.
                startpos += (tag.Length + 2);
                int endpos = data.IndexOf(string.Format("</{0}>", tag), startpos);
                if (endpos >= startpos)
                {
                    value = data.Substring(startpos, endpos - startpos);
                }
            }

            return value;
        }
    }
}
