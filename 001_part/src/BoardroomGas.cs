/*
 * Shows the text a controller sends on a child screen and plays this unit's gas particles and
 * sounds. Each text update renders a new RenderTexture, puts it on the screen's material and frees
 * the one before. Start must run first, because it finds the screen's material.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Mechanical/BoardroomGas/BoardroomGas")]
public class BoardroomGas : MonoBehaviour
{
	public Font font;
	public int fontsize;
	public Vector2  offset;
	public Vector2 extra;
	public Color TextColor =Color.white;
	public Color BackgroundColor =Color.black;
	
	private Material m_mat;
	private GameObject m_screen;
	private ParticleSystem m_gas;
	private RenderTexture rt;
	private int minwidth = 128;

	// Use this for initialization
	void Start ()
	{
		m_screen = transform.FindChild("Gas_Timer_Screen").gameObject;
		m_mat = m_screen.renderer.material;

		UpdateText(string.Empty);

        m_gas = GetComponentInChildren<ParticleSystem>();
	}
	
	 public void UpdateText ( string strText )
	{
		// Frees the texture from the last call so that repeated updates, such as once per second
		// or per blink, do not pile up render textures.
		if(rt != null)
		{
			rt.Release();
			Object.Destroy(rt);
		}

		rt = App.text2texture.RenderString(Text2Texture.eIconSet.Normal, offset, extra, font, fontsize, TextColor, BackgroundColor, strText, TextAnchor.MiddleLeft, minwidth);

        m_mat.mainTexture = rt;
	}

	public void startGas() 
	{
	    // Does nothing if the particles are already playing, so a repeat call neither restarts the
	    // effect nor posts the sound again.
	    if (m_gas.isPlaying == false)
	    {	    
	        AkSoundEngine.PostEvent("Play_boardroom_gas_release", gameObject);

	        m_gas.Play();
	    }
	}
	
	public void PlayAlarmSound ()
	{
		AkSoundEngine.PostEvent("Play_boardroom_alarm_countdown",gameObject);
	}
	
	void OnDestroy()
	{
		if(rt != null)
		{
			rt.Release();
			Object.Destroy(rt);
		}
	}
}
