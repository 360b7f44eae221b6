using UnityEngine;

/// <summary>
/// The sky backdrop: altitude, cloud height and the zenith, horizon and cloud colours, pushed to
/// its material by SetMaterialProperties.
/// </summary>
public class SkyPlane : MonoBehaviour
{
	public float m_altitude;
	public float m_fCloudHeight;
	public Color m_zenithColor = Color.white;
	public Color m_horizonColor = Color.white;
	public Color m_cloudColor = Color.white;

	void Start()
	{
		SetMaterialProperties();
	}

	public void SetMaterialProperties()
	{
		Material cMaterial = renderer.material;
		cMaterial.SetFloat("_fAltitude", m_altitude);
		cMaterial.SetFloat("_fCloudHeight", m_fCloudHeight);
		cMaterial.SetColor("_cZenithColor", m_zenithColor);
		cMaterial.SetColor("_cHorizonColor", m_horizonColor);
		cMaterial.SetColor("_cCloudColor", m_cloudColor);
	}
}
