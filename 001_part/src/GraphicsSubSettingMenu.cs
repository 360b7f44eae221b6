/*
 * Binds graphics options to the shared settings data and applies changes in render resolution.
 * Toggles and the gamma slider copy their values into the settings. The resolution slider's 0 to 1
 * range maps linearly onto a stored scale of 0.25 to 1. When the scale changes, a coroutine waits
 * for the end of the frame and then resizes the screen and the input system to native size times
 * scale. InitialiseMenu also records this menu as the static instance.
 */
using UnityEngine;
using System.Collections;

public class GraphicsSubSettingMenu : SubSettingMenu
{
    public UISlider m_cGammaSlider;
    public UISlider m_cResolutionSlider;
    public UIToggle m_cGlowsToggle;
    public UIToggle m_cBloomsToggle;
    public UIToggle m_cLensDirtToggle;
    public UIToggle m_cFogToggle;
    public UIToggle m_cVignettingToggle;
    public UIToggle m_cFXAAGammaToggle;
    public UIToggle m_cLightsToggle;

    /// <summary>
    /// This stays null until InitialiseMenu has run once, so getInstance returns null before then.
    /// </summary>
    private static GraphicsSubSettingMenu s_instance = null;
    
	public static GraphicsSubSettingMenu getInstance()
	{
		return s_instance;
	}

    public override void InitialiseMenu()
    {
        GlobalSettings.Data settingsData = GlobalSettings.getSettingsData();
        m_cGammaSlider.value = settingsData.m_fGamma;
        SetGamma();

        // This is the inverse of the Lerp in CommitResolution: a stored scale of 0.625 gives
        // (0.625 - 0.25) / 0.75 = 0.5 on the slider. No setter is called here, so opening the menu
        // does not resize the screen.
        m_cResolutionSlider.value = (GlobalSettings.getSettingsData().m_fResolution - 0.25f) / 0.75f;

        m_cGlowsToggle.value = settingsData.m_bGlows;
        SetGlowsToggle();

        m_cBloomsToggle.value = settingsData.m_bBlooms;
        SetBloomsToggle();

        m_cLensDirtToggle.value = settingsData.m_bLensDirt;
        SetLensDirtToggle();

        m_cFogToggle.value = settingsData.m_bFog;
        SetFogToggle();

        m_cVignettingToggle.value = settingsData.m_bVignetting;
        SetVignettingToggle();

        m_cFXAAGammaToggle.value = settingsData.m_bGraphicsFXAAGamma;
        SetFXAAGammaToggle();

        m_cLightsToggle.value = settingsData.m_bGraphicsLights;
        SetLightsToggle();

		s_instance = this;
    }

    public void SetGamma()
    {
        GlobalSettings.getSettingsData().m_fGamma = m_cGammaSlider.value;
    }

    private IEnumerator CommitScreenResolution()
    {
        // wait for the resolution change to be applied
        yield return new WaitForEndOfFrame();
        // The native resolution is read only after the frame has ended, and the new size is
        // derived from it.
        Vector2 nativeResolution = GlobalSettings.GetNativeResolution();
        PropagateResolution(nativeResolution);
    }

    /// <summary>
    /// A static method, so it can be called without a menu instance. Example: native 1920x1080 at
    /// scale 0.5 gives 960x540. The screen size is cast to int, which truncates fractions, and it
    /// is always set to fullscreen. InputManager gets the unrounded float size and then rebuilds
    /// its buttons.
    /// </summary>
    public static void PropagateResolution(Vector2 nativeResolution)
    {
        float fScale = GlobalSettings.getSettingsData().m_fResolution;
        float width = nativeResolution.x * fScale;
        float height = nativeResolution.y * fScale;

        Screen.SetResolution((int)width, (int)height, true);
        InputManager.SetResolution(width, height);
        InputManager.InitButtons();
    }

    public void CommitResolution()
    {
        // Slider 0 maps to 0.25 and slider 1 maps to 1.0; a slider at 0.5 gives 0.625.
        float fNewProgress = Mathf.Lerp(0.25f, 1.0f, m_cResolutionSlider.value);
        // An exact float comparison; the screen is resized only when the scale actually differs
        // from the stored one.
        if (fNewProgress != GlobalSettings.getSettingsData().m_fResolution)
        {
            GlobalSettings.getSettingsData().m_fResolution = fNewProgress;
            // The coroutine is started by its name as a string, so renaming CommitScreenResolution
            // would break this call.
            StartCoroutine("CommitScreenResolution");
        }
    }

    public static float GetScreenScaleFactor()
    {
        return GlobalSettings.getSettingsData().m_fResolution;
    }

    public void SetScreenResolution()
    {
        // only update the resolution if we have a gamepad connected.
        if (InputManager.IsGamepadConnected())
        {
            CommitResolution();
        }
    }

    public void SetGlowsToggle()
    {
        GlobalSettings.getSettingsData().m_bGlows = m_cGlowsToggle.value;
    }

    public void SetBloomsToggle()
    {
        GlobalSettings.getSettingsData().m_bBlooms = m_cBloomsToggle.value;
    }

    public void SetLensDirtToggle()
    {
        GlobalSettings.getSettingsData().m_bLensDirt = m_cLensDirtToggle.value;
    }

    public void SetFogToggle()
    {
        GlobalSettings.getSettingsData().m_bFog = m_cFogToggle.value;
    }

	public void SetVignettingToggle()
	{
		GlobalSettings.getSettingsData().m_bVignetting = m_cVignettingToggle.value;
	}

    public void SetFXAAGammaToggle()
    {
        GlobalSettings.getSettingsData().m_bGraphicsFXAAGamma = m_cFXAAGammaToggle.value;
    }

    public void SetLightsToggle()
    {
        GlobalSettings.getSettingsData().m_bGraphicsLights = m_cLightsToggle.value;
    }
}
