using UnityEngine;

/// <summary>
/// On a camera: turns scene fog on or off for that camera's render only, restoring it afterwards.
/// </summary>
public class OverrideFogSettings : MonoBehaviour
{
	public bool fogEnabled = true;

	private bool m_bPreviousFog;

	void OnPreRender()
	{
		m_bPreviousFog = RenderSettings.fog;
		RenderSettings.fog = fogEnabled;
	}

	void OnPostRender()
	{
		RenderSettings.fog = m_bPreviousFog;
	}
}
