using UnityEngine;

/// <summary>
/// A tree of the wood: its type (0, 1 or 2, matching the nut buttons) and the row it stands in.
/// </summary>
public class TreeData : MonoBehaviour
{
	public int type;
	public int layer;
}
