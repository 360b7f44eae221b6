using UnityEngine;

/// <summary>
/// On a child camera: copies the parent camera's field of view and clip planes each frame, so it
/// sees what the parent sees.
/// </summary>
public class InheritCameraSettings : MonoBehaviour
{
	void LateUpdate()
	{
		if (transform.parent == null)
		{
			return;
		}
		Camera cParent = transform.parent.camera;
		if (cParent != null)
		{
			camera.fov = cParent.fov;
			camera.nearClipPlane = cParent.nearClipPlane;
			camera.farClipPlane = cParent.farClipPlane;
		}
	}
}
