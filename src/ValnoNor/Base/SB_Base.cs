using UnityEngine;

namespace ValnoNor.Base
{
	/// <summary>
	/// Root of the framework's behaviours, with logging that names the class.
	/// </summary>
	public class SB_Base : MonoBehaviour
	{
		protected virtual void Start()
		{
		}

		protected void log(object message)
		{
			Debug.Log("[" + GetType().Name + "] " + message);
		}

		protected void warn(object message)
		{
			Debug.LogWarning("[" + GetType().Name + "] " + message);
		}

		protected void error(object message)
		{
			Debug.LogError("[" + GetType().Name + "] " + message);
		}
	}
}
