using UnityEngine;

/// <summary>
/// A quad that shows one line of text: the message is rendered into a texture by Text2Texture and
/// put on the quad's material, tinted by SetColor.
/// </summary>
public class TextPrint : MonoBehaviour
{
	public Font font;
	public int fontsize = 32;
	public Vector2 offset;
	public Vector2 extra;
	public Color TextColor = Color.white;
	public Color BackgroundColor = Color.black;

	private string m_strMessage = string.Empty;
	private RenderTexture rt;

	public void SetMessage(string strMessage)
	{
		m_strMessage = strMessage;
		ReInit();
	}

	public void SetColor(Color cColor)
	{
		renderer.material.color = cColor;
	}

	/// <summary>
	/// Renders the current message again into a new texture, releasing the old one first.
	/// </summary>
	public void ReInit()
	{
		ReleaseRenderTexture();
		rt = App.text2texture.RenderString(Text2Texture.eIconSet.Normal, offset, extra, font, fontsize, TextColor, BackgroundColor, m_strMessage);
		renderer.material.mainTexture = rt;
	}

	public void ReleaseRenderTexture()
	{
		if (rt != null)
		{
			rt.Release();
			Object.Destroy(rt);
			rt = null;
		}
	}

	void OnDestroy()
	{
		ReleaseRenderTexture();
	}
}
