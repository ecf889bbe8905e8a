using UnityEngine;

namespace ValnoNor.Utils
{
	/// <summary>
	/// A line of text on screen.
	/// </summary>
	public class SB_TextField : MonoBehaviour
	{
		public string text = string.Empty;
	}
}
