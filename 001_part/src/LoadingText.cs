using UnityEngine;

/// <summary>
/// Lines of text shown over the loading screen, faded in and out like LoadingScreen's overlay.
/// The lines are localisation keys. An alpha of 1 means fully shown; fadeDelta is the rate per
/// second and 0 means idle.
/// </summary>
public class LoadingText : MonoBehaviour
{
	public GUIStyle m_cTextStyle = new GUIStyle();
	public float m_fLineHeight = 40f;

	private string[] m_astrLines = new string[0];
	private float m_fCentreY = 0.5f;
	private Color m_cColour = Color.white;
	private float m_fLineSpacing = 1f;
	private float fadeDelta;
	private float fadeDelay;
	private float alpha = 0;

	void Update()
	{
		LoadingScreen.Fade(ref alpha, ref fadeDelta, ref fadeDelay);
	}

	/// <summary>
	/// Shows the lines as a block centred on fCentreY (a fraction of the screen height), each
	/// fLineSpacing line heights below the last. A duration of 0 completes the fade in one frame.
	/// </summary>
	public void FadeIn(string[] astrLines, float fDuration, float fDelay, float fCentreY, Color cColour, float fLineSpacing)
	{
		m_astrLines = astrLines;
		m_fCentreY = fCentreY;
		m_cColour = cColour;
		m_fLineSpacing = fLineSpacing;
		if (alpha < 1)
		{
			fadeDelta = 1 / fDuration;
			fadeDelay = fDelay;
		}
	}

	public void FadeOut(float fDuration, float fDelay)
	{
		if (alpha > 0)
		{
			fadeDelta = -1 / fDuration;
			fadeDelay = fDelay;
		}
	}

	/// <summary>
	/// True only when the text is at rest, fully shown or fully gone.
	/// </summary>
	public bool HasFaded()
	{
		return (alpha == 0 || alpha == 1) && fadeDelta == 0;
	}

	public bool shouldDraw()
	{
		return alpha > 0 && m_astrLines.Length > 0;
	}

	public void Draw()
	{
		GUI.color = new Color(m_cColour.r, m_cColour.g, m_cColour.b, m_cColour.a * alpha);
		m_cTextStyle.alignment = TextAnchor.MiddleCenter;

		float fStep = m_fLineHeight * m_fLineSpacing;
		float fTop = Screen.height * m_fCentreY - fStep * m_astrLines.Length * 0.5f;
		for (int i = 0; i < m_astrLines.Length; i++)
		{
			GUI.Label(new Rect(0, fTop + fStep * i, Screen.width, fStep), LanguageManager.GetText(m_astrLines[i]), m_cTextStyle);
		}
	}
}
