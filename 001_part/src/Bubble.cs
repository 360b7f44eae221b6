using UnityEngine;

/// <summary>
/// A spherical effect of a given radius, grown or shrunk by its owner up to maxRadius.
/// </summary>
public class Bubble : MonoBehaviour
{
	public float radius = 0f;
	public float maxRadius = 1f;
}
