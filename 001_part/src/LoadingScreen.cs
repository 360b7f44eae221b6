/*
 * Draws a full-screen black overlay whose opacity moves toward 1 under FadeOut and toward 0 under
 * FadeIn, advancing one Fade step per Update by JAWTime.deltaTime. Draw uses GUI calls, so it must
 * be invoked from an OnGUI pass, normally after checking shouldDraw. Show and Hide separately
 * switch the loading graphic and hand the camera to the app.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour
{
	public Camera camera;
	public Transform graphic;
	private float fadeDelta;
	private float fadeDelay;
	private float alpha = 0;
	private bool bvisible = true;
	private Texture2D tex1x1;
	private GUIStyle backgroundstyle;
	
	// Use this for initialization
	void Start()
	{
		tex1x1 = new Texture2D(1, 1);
		tex1x1.SetPixel(0, 0, Color.black);
		tex1x1.Apply();
				
		backgroundstyle = new GUIStyle();
		backgroundstyle.normal.background = tex1x1;
		
		alpha = 0;
		fadeDelta = 0;
		// bvisible starts true, so this call actually deactivates the graphic.
		Hide();
	}
	
	// Update is called once per frame
	void Update()
	{
		Fade(ref alpha, ref fadeDelta, ref fadeDelay);
	}

	/// <summary>
	/// One frame of a fade; LoadingText's fade uses it too.
	/// </summary>
	public static void Fade(ref float alpha, ref float fadeDelta, ref float fadeDelay)
	{
		// A pending delay is spent first; alpha only starts moving once the delay reaches zero or
		// below.
		if (fadeDelay > 0)
		{
			fadeDelay -= JAWTime.deltaTime;
		}
		else
		{
			// For example, FadeOut(0.5) sets fadeDelta to 2, so at the 0.05 cap alpha climbs by
			// 0.1 per frame and clamps at 1 after ten frames, which also sets fadeDelta to 0 and
			// ends the fade.
			alpha += fadeDelta * JAWTime.deltaTime;
			
			if (alpha > 1)
			{
				alpha = 1f;
				fadeDelta = 0;
			}
			else if (alpha < 0)
			{
				alpha = 0;
				fadeDelta = 0;
			}
		}
	}

	public void Show()
	{
		if (bvisible == false)
		{
			App.getInstance().SetCamera(camera, null);
			graphic.gameObject.SetActive(true);
			bvisible = true;
		}
	}
	
	public void Hide()
	{
		if (bvisible == true)
		{
			graphic.gameObject.SetActive(false);
			bvisible = false;
		}
	}

	public void KillFade()
	{
		alpha = 0;
		fadeDelta = 0;
	}

	public void KillFadeOrFinishFadeIn()
	{
		// A fade toward black, or an idle overlay, is cleared at once, but a fade back toward 0
		// keeps running, only without its delay.
		if( fadeDelta >= 0 )
		{
			alpha = 0;
			fadeDelta = 0;
		}

		fadeDelay = 0;
	}

	public void SetFade(float v = 1f)
	{
		alpha = v;
		fadeDelay = 0;
	}
	
	public void FadeOut(float duration, float delay = 0, bool force = true)
	{
		if (alpha < 1)
		{
			// Without force, a fade that is already in progress is left alone.
			if (force || fadeDelta == 0)
			{
				fadeDelta = 1 / duration;
				fadeDelay = delay;
			}
		}
	}
	
	public void FadeIn(float duration, float delay = 0, bool force = true)
	{
		if (alpha > 0)
		{
			if (force || fadeDelta == 0)
			{
				fadeDelta = -1 / duration;
				fadeDelay = delay;
			}
		}
	}
	
	public bool HasFaded()
	{
		return (alpha == 0 || alpha == 1) && fadeDelta == 0;
	}

	public bool shouldDraw()
	{
		return alpha > 0;
	}

	public void Draw()
	{
		GUI.color = new Color(1, 1, 1, alpha);
		GUI.depth = -1000;

		GUI.Label(new Rect(-4, -4, Screen.width + 4, Screen.height + 4), tex1x1, backgroundstyle);
	}
}
