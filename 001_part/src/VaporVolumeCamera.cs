using UnityEngine;

public class VaporVolumeCamera : MonoBehaviour
{
	public Camera m_vaporCamera = null;
	public VaporVolume m_vaporVolume = null;

	//VaporVolumeCamera Script must be on the main camera
	void OnPreCull()
	{

		// The offscreen vapour pass runs only when the composite box is visible to some camera.
		if (m_vaporCamera != null && m_vaporVolume.cMeshRenderer.isVisible)
		{		
			m_vaporCamera.Render();
		}
	}
}
