using UnityEngine;

/// <summary>
/// On a character: the point bees fly at when they attack it, instead of its root.
/// </summary>
public class Stingable : MonoBehaviour
{
	public Transform target;

	void Awake()
	{
		if (target == null)
		{
			target = transform;
		}
	}
}
