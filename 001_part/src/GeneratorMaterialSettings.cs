#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using System;

public class GeneratorMaterialSettings :ScriptedObject 
{

	public float m_fActiveGlowStrength = 2.0f;
	public float m_fInactiveGlowStrength = 0.5f;
	public Color m_cActiveColor = Color.white;
	public Color m_cInactiveColor = Color.white;
	public float m_fFadeDuration = 1.0f;
	public Renderer m_cRenderer;
	public Material m_cMaterial;

	[HideInInspector] public float m_fFadeTime;
	[HideInInspector] public bool m_bFadeStarted;
	[HideInInspector] public bool m_bFadeComplete;
	private Material m_cRendererMaterial;
	//-------------------------------------------------------------------------------------
	public void StartFade()
	{
		m_bFadeStarted = true;
	}

	//-------------------------------------------------------------------------------------
	public void UpdateFade()
	{
		if (m_bFadeStarted && !m_bFadeComplete)
		{
			m_fFadeTime += Time.deltaTime;

			float fRatio = Mathf.Clamp01(m_fFadeTime / m_fFadeDuration);
			
			m_cRendererMaterial.SetFloat("_GlowStrength", Mathf.Lerp(m_fActiveGlowStrength, m_fInactiveGlowStrength, fRatio));
			m_cRendererMaterial.SetColor("_Color", Color.Lerp(m_cActiveColor, m_cInactiveColor, fRatio));

			if (fRatio == 1.0f)
				m_bFadeComplete = true;
		}
	}

	//-------------------------------------------------------------------------------------
	public override void Start()
	{
		for (int i=0; i < m_cRenderer.materials.Length; i++)
		{
			if(m_cRenderer.materials[i].name.Contains(m_cMaterial.name))
			{
				m_cRendererMaterial = m_cRenderer.materials[i];
				break;
			}
		}

		base.Start();
	}

	//-------------------------------------------------------------------------------------
	public void Update()
	{
		UpdateFade();
	}
}
