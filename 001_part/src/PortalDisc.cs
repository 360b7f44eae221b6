/*
 * Gives the renderer a new material from the portal-disc shader in Awake, then in Start fills the
 * red channel of a 512 by 512 noise texture and binds it as noiseTexture.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Portal/Disc")]
public class PortalDisc : MonoBehaviour
{
	private NoiseTexture m_noiseTexture;

	// Private - MonoBehaviour

	private void Awake()
	{
		renderer.sharedMaterial = new Material(Shader.Find("JAW/FX/PortalDisc"));
	}

	private void Start()
	{
		m_noiseTexture = new NoiseTexture(512, 512);
		m_noiseTexture.Fill_R();

		renderer.enabled = true;
		
		renderer.sharedMaterial.SetTexture("noiseTexture", m_noiseTexture.texture);
	}
}
