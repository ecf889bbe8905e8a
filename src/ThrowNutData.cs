using UnityEngine;

/// <summary>
/// A thrown nut: the tree it flies to and its velocity.
/// </summary>
public class ThrowNutData : MonoBehaviour
{
	public GameObject target;
	public Vector2 velocity;
}
