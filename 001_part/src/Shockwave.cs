using UnityEngine;

/// <summary>
/// Source of a screen ripple: CreateShockwave starts one at the emitter on the camera's
/// ShockwaveRenderer.
/// </summary>
public class Shockwave : MonoBehaviour
{
	public Transform emitter;
	public float duration = 1f;

	void Awake()
	{
		if (emitter == null)
		{
			emitter = transform;
		}
	}

	public void CreateShockwave()
	{
		ShockwaveRenderer cRenderer = Object.FindObjectOfType(typeof(ShockwaveRenderer)) as ShockwaveRenderer;
		if (cRenderer != null)
		{
			cRenderer.AddShockwave(emitter.position, duration);
		}
	}
}
