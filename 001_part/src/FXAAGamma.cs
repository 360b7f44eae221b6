/*
 * Applies FXAA anti-aliasing as a full-screen pass and feeds the shader its edge settings plus a
 * gamma power that Update derives each frame from the global gamma setting. Start builds the
 * material from m_FXAAShader, so it must run before the first OnRenderImage. Without image-effect
 * support or shader level 2.0, the component disables itself.
 */
using UnityEngine;

[AddComponentMenu("Image Effects/FXAA with Gamma")]
public class FXAAGamma : MonoBehaviour {
	private const float gammaMin = 0.625f;
	private const float gammaDefault = 1f;
	private const float gammaMax = 2.25f;
	
	public Shader m_FXAAShader;
	private Material m_FXAAMaterial;
	
	public float edgeThresholdMin = 0.05f;
	public float edgeThreshold = 0.2f;
	public float edgeSharpness = 5f;
	
	public float gamma = gammaDefault;
	
	void Start () 
	{
		m_FXAAMaterial = new Material(m_FXAAShader);
	}
	
	void Update()
	{	
		if( !CheckSupport() )
			return;
		
		// The setting is inverted and then mapped piecewise onto 0.625–1.0–2.25. For example,
		// m_fGamma 1 gives 0.625 and 0.5 gives 1.0, while 0.2 gives gammaValue 0.8 and so 1 + 1.25
		// × 0.6 = 1.75.
		float gammaValue = 1.0f - GlobalSettings.getSettingsData().m_fGamma;
		if(gammaValue <= 0.50f)
		{
			gamma = gammaMin + (0.375f * (gammaValue * 2.0f));
		}
		else
		{
			gamma = gammaDefault + (1.25f * ((gammaValue - 0.5f) * 2.0f));
		}
	}

	void OnRenderImage (RenderTexture source, RenderTexture destination) 
	{
		m_FXAAMaterial.SetFloat ("_EdgeThresholdMin", edgeThresholdMin);
		m_FXAAMaterial.SetFloat ("_EdgeThreshold", edgeThreshold);
		m_FXAAMaterial.SetFloat ("_EdgeSharpness", edgeSharpness);
		m_FXAAMaterial.SetFloat ("_GammaPower", gamma);
		Graphics.Blit (source, destination, m_FXAAMaterial);
	}

	internal bool CheckSupport()
	{
		if (!SystemInfo.supportsImageEffects || SystemInfo.graphicsShaderLevel < 20)
		{
			AutoDisable();
			return false;  // Exit if image effects are not supported.
		}

		return true;
	}

	void AutoDisable()
	{
		enabled = false;
	}
}
