using UnityEngine;

/// <summary>
/// A camera hot spot in reach of the camera's focus, with the strength it pulls with this frame.
/// </summary>
public class HotSpotRef
{
	public CameraHotSpot HotSpot;
	public float Strength;
}
