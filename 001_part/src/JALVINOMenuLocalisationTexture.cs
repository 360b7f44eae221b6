/*
 * Shows a localised string as an image. It renders the string into a RenderTexture through
 * App.text2texture and assigns that texture to the sibling UITexture. Start builds the texture
 * once, and SetTexture can be called again to re-render it.
 */
using UnityEngine;

public class JALVINOMenuLocalisationTexture : MonoBehaviour 
{
	public 	string 		m_strLocalisationKey;
	private UITexture 		m_cTexture;
	public UnityEngine.Vector2 offset;
	public UnityEngine.Vector2  extra;
	public UnityEngine.Font font;
	public int fontSize;
	public UnityEngine.Color textColour;
	public UnityEngine.Color backgroundColour;
	private RenderTexture rt;
	
	// Use this for initialization
	void Start () 
	{
		m_cTexture = GetComponent<UITexture>();
		SetTexture();
	}
	
	public void SetTexture()
	{
		rt = App.text2texture.RenderString(Text2Texture.eIconSet.Normal,
                                           offset,
                                           extra,
                                           font,
                                           fontSize,
                                           textColour,
                                           backgroundColour,
                                           LanguageManager.GetText(m_strLocalisationKey)
                                           );
		m_cTexture.mainTexture = rt;
	}

	/// <summary>
	/// Releases the GPU memory of the last rendered texture and destroys it, because the render
	/// texture is a separate object that this component owns.
	/// </summary>
	void OnDestroy()
	{
		if (rt != null)
		{
			rt.Release();
			Destroy(rt);
		}
	}

}
