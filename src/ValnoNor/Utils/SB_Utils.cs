using System.Xml;
using UnityEngine;

namespace ValnoNor.Utils
{
	public class SB_Utils
	{
		/// <summary>
		/// The text of the config node at path whose attribute attr equals value, or an empty string.
		/// </summary>
		public static string GetNodeValueFromConfigXML(string path, string value, string attr)
		{
			XmlNode node = SB_Globals.CONFIG_XML.GetNode(path, attr, value);
			return node != null ? node.InnerText : string.Empty;
		}

		/// <summary>
		/// Distance in the plane of the screen.
		/// </summary>
		public static float GetDistance(Vector3 a, Vector3 b)
		{
			float dx = b.x - a.x;
			float dy = b.y - a.y;
			return Mathf.Sqrt(dx * dx + dy * dy);
		}

		/// <summary>
		/// The direction from one point to another, in radians.
		/// </summary>
		public static float GetAngle(Vector3 from, Vector3 to)
		{
			return (float)System.Math.Atan2(to.y - from.y, to.x - from.x);
		}

		/// <summary>
		/// A velocity of the given speed along an angle from GetAngle.
		/// </summary>
		public static Vector3 GetXY(float speed, float angle)
		{
			return new Vector3((float)System.Math.Cos(angle) * speed, (float)System.Math.Sin(angle) * speed, 0);
		}
	}
}
