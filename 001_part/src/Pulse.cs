using UnityEngine;

/// <summary>
/// A repeating pulse: pulseTimeRemaining counts down from pulseTime and starts again, so it rises
/// once a cycle. With destroy set, the object is destroyed when the current cycle ends.
/// </summary>
public class Pulse : MonoBehaviour
{
	public float pulseTime = 1f;
	public float pulseTimeRemaining = 1f;
	public bool destroy = false;

	void Update()
	{
		pulseTimeRemaining -= Time.deltaTime;
		if (pulseTimeRemaining <= 0f)
		{
			if (destroy)
			{
				Destroy(gameObject);
				return;
			}
			pulseTimeRemaining += pulseTime;
		}
	}
}
