using System.Xml;
using UnityEngine;

namespace ValnoNor
{
	/// <summary>
	/// A config file from Resources, parsed.
	/// </summary>
	public class SB_ConfigXML : XmlDocument
	{
		public SB_ConfigXML(string resourceName)
		{
			TextAsset asset = (TextAsset)Resources.Load(resourceName, typeof(TextAsset));
			LoadXml(asset.text);
		}

		/// <summary>
		/// The first node at path whose attribute attr equals value, or null.
		/// </summary>
		public XmlNode GetNode(string path, string attr, string value)
		{
			foreach (XmlNode node in SelectNodes(path))
			{
				XmlNode attribute = node.Attributes.GetNamedItem(attr);
				if (attribute != null && attribute.Value == value)
				{
					return node;
				}
			}
			return null;
		}
	}
}
