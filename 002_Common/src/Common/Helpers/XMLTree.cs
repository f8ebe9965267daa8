using System;
using System.Xml;

namespace Common.Helpers
{
	/// <summary>
	/// Looks up strings (resource names, offsets) in an XML document by a path of keys.
	/// The walk starts at the document element; a first key naming the document element itself is skipped.
	/// Each key (its ToString(), so strings, enums and Common.Wrappers.Int all work) selects the child element
	/// with that name or with that "id" attribute, e.g. &lt;Signal&gt;&lt;Type id="0"&gt;&lt;Proceed&gt;signal_0_proceed&lt;/Proceed&gt;.
	/// The result is the trimmed text of the last element reached, or null when the path leads nowhere.
	/// </summary>
	public class XMLTree
	{
		private XmlDocument doc;

		public XMLTree(XmlDocument doc)
		{
			this.doc = doc;
		}

		public string GetString(params object[] path)
		{
			XmlElement node = doc.DocumentElement;
			for (int i = 0; i < path.Length && node != null; i++)
			{
				string key = path[i].ToString();
				XmlElement child = Child(node, key);
				if (child == null && i == 0 && node.Name == key)
					continue;
				node = child;
			}
			return node == null ? null : node.InnerText.Trim();
		}

		private static XmlElement Child(XmlElement parent, string key)
		{
			foreach (XmlNode n in parent.ChildNodes)
			{
				XmlElement e = n as XmlElement;
				if (e != null && (e.Name == key || e.GetAttribute("id") == key))
					return e;
			}
			return null;
		}
	}
}
