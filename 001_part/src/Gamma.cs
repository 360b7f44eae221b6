/*
 * Applies gamma to the camera image. Each frame the GlobalSettings value is mapped onto
 * 0.625–2.25, and the image is blitted through a material built from the assigned shader, which
 * receives the value as _GammaPower.
 */
using UnityEngine;

public class Gamma : MonoBehaviour
{
	const float gammaMin = 0.625f;
	const float gammaDefault = 1;
	const float gammaMax = 2.25f;	
	public	Shader m_FXAAShader;
	private Material m_FXAAMaterial;

	private float gamma = 1;

	void Awake()
	{
		SetGamma();
	}
	
	void Start()
	{
		m_FXAAMaterial = new Material(m_FXAAShader);
	}
		
    /// <summary>
    /// The setting is inverted, then mapped piecewise linearly: m_fGamma 0.5 gives 0.625 + 0.375 ×
    /// 1 = 1.0, and m_fGamma 0 gives 1 + 1.25 × 1 = 2.25.
    /// </summary>
    void SetGamma()
    {
        float gammaSetting = 1.0f - GlobalSettings.getSettingsData().m_fGamma;

		if (gammaSetting <= 0.5f)
		{
            gamma = gammaMin + (0.250f + 0.125f) * (gammaSetting * 2.0f);
		}
		else
		{
            gamma = gammaDefault + (1.25f) * ((gammaSetting - 0.5f) * 2.0f);
		}
    }

    void Update()
    {
        SetGamma();
    }
	
	void OnRenderImage (RenderTexture source, RenderTexture destination) {
        m_FXAAMaterial.SetFloat ("_GammaPower", gamma);
		Graphics.Blit (source, destination, m_FXAAMaterial);        
	}

	void AutoDisable() {
		this.enabled = false;
	}
}
