using UnityEngine;

/// <summary>
/// Vignette on a camera while a directory is in use, centred on AbePosition (viewport 0..1) with
/// strength intensity. Added per use; it removes itself once m_bHasFinished is set.
/// </summary>
public class DirectoryFadeEffect : MonoBehaviour
{
	public float intensity = 0f;
	public Vector3 AbePosition = new Vector3(0.5f, 0.5f, 0f);
	public bool m_bHasFinished = false;

	void Update()
	{
		if (m_bHasFinished)
		{
			Destroy(this);
		}
	}
}
