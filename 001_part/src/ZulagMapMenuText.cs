/*
 * Flashes a menu text by swapping its main and glow textures between bright and dull sets each
 * time a timer of m_fFlashTime expires. Start and OnEnable both reset to bright and restart the
 * timer, so every enabling begins with a full bright period.
 */
using UnityEngine;

public class ZulagMapMenuText : MonoBehaviour
{
	public Texture m_texBrightTexture;
	public Texture m_texDullTexture;
	public Texture m_texBrightGlow;
    public Texture m_texDullGlow;

	[HideInInspector] public float m_fFlashTime;
	[HideInInspector] public bool m_bPlayTextFlashSound;
	bool m_bIsBright;

	/// <summary>
	/// Taken from TimerManager when the component is created, and restarted after every swap so the
	/// flashing repeats.
	/// </summary>
	Timer m_cFlashTimer = TimerManager.GetTimer(false);

	// Use this for initialization
	void Start ()
	{
		renderer.material.mainTexture = m_texBrightTexture;
        renderer.material.SetTexture("_GlowTex", m_texBrightGlow);
		m_bIsBright = true;
		m_cFlashTimer.Start(m_fFlashTime);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(m_cFlashTimer.State == Timer.TimerState.Expired)
		{
			ChangeMenuTexture();
			m_cFlashTimer.Start(m_fFlashTime);
		}
	}

	void ChangeMenuTexture()
	{
		if(m_bIsBright)
		{
			renderer.material.mainTexture = m_texDullTexture;
			renderer.material.SetTexture("_GlowTex", m_texDullGlow);
			m_bIsBright = false;

			// The sound plays only on the change to dull, so once per full flash cycle.
			if(m_bPlayTextFlashSound)
				AkSoundEngine.PostEvent("Play_directory_text_flash",gameObject);
		}
		else
		{
			renderer.material.mainTexture = m_texBrightTexture;
            renderer.material.SetTexture("_GlowTex", m_texBrightGlow);
			m_bIsBright = true;
		}
	}

	void OnEnable()
	{
		renderer.material.mainTexture = m_texBrightTexture;
		renderer.material.SetTexture("_GlowTex", m_texBrightGlow);
		m_bIsBright = true;
		m_cFlashTimer.Start(m_fFlashTime);
	}
}
