/*
 * Resolves a slash-separated path of child names, matching each name case-insensitively and
 * recursing into the first match; returns null when any step matches nothing.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace BriraRa
{
	/// <summary>
	/// Compatibility for CompactFramework 2.0
	/// </summary>
	internal class Compatibility
	{

		internal static XmlNode XmlSelectSingleNode(XmlNode node, string xpath)
		{
			string[] xpathList = xpath.Split('/');
			if(xpathList.Length > 0)
			{
				foreach(XmlNode subNode in node.ChildNodes)
				{
					if(string.Compare(xpathList[0],subNode.Name,true) == 0)
					{
						if(xpathList.Length > 1)
						{
							// For "a/b/c", child a is matched, then "b/c" is resolved beneath it.
							return XmlSelectSingleNode(subNode, string.Join("/", xpathList, 1, xpathList.Length-1));
						}
						else
						{
							return subNode;
						}
					}
				}
			}

			return null;
		}

		private Compatibility() {}

	}
}
