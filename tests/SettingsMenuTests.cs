/*
 * Drives the settings pages through the FrontEndTestBase helpers: OpenPage goes from the front end
 * to one page, Stick nudges the horizontal axis for a frame, and Back presses Escape and waits for
 * the panel to change. The first test sets audio, graphics and control settings, checks
 * GlobalSettings and the sound engine's RTPC values, then leaves Settings and reads the file back
 * over fresh defaults. The second opens and closes the controller layout, then resizes the touch
 * layout and reads the saved scale back.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

// The settings pages and the touch button layout.
public class SettingsMenuTests : FrontEndTestBase
{
	static float TouchLayoutScale
	{
		// m_fTouchLayoutScale is a private static field of InputManager, so it is read by
		// reflection, with null as the instance.
		get { return (float)typeof(InputManager).GetField("m_fTouchLayoutScale", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
	}

	// Opens a settings page from the hub: Settings, then the page's button (0 controls, 1 graphics, 2 audio).
	static void OpenPage(int nPage)
	{
		Click(Menu.m_frontEnd.m_buttons[2]);
		Assert.Same(Menu.m_cSettingsTopLevelPanel, Menu.m_currentPanel);
		Wait(1.2f);
		Click(Menu.m_cSettingsTopLevelPanel.m_buttons[nPage]);
		Assert.Same(Menu.m_cSettingsSubLevelPanel, Menu.m_currentPanel);
		Wait(1.2f);
	}

	static void Stick(float x)
	{
		Input.SetAxis("Horizontal", x);
		FrameLoop.Step();
		// Zeroing the axis on the next frame makes each call one step of the selected slider, not
		// a held stick.
		Input.SetAxis("Horizontal", 0f);
		FrameLoop.Step();
	}

	static void Back()
	{
		Press(KeyCode.Escape);
		Wait(2.5f);
	}

	[Fact]
	public void SlidersAndTogglesSetTheSettingsWhichAreSavedOnLeaving()
	{
		ToFrontEnd();
		GlobalSettings.Data data = GlobalSettings.getSettingsData();
		OpenPage(2);
		AudioSubSettingMenu audio = Menu.m_cSettingsSubLevelPanel.m_cAudioMenu as AudioSubSettingMenu;
		Assert.True(audio.gameObject.activeInHierarchy);
		// The pad's stick steps the selected slider.
		UICamera.selectedObject = audio.m_cMasterVolumeSlider.gameObject;
		Stick(-1f);
		Stick(-1f);
		UICamera.selectedObject = audio.m_cMusicVolumeSlider.gameObject;
		Stick(-1f);
		Click(audio.m_cSubtitleToggle);
		// Master went down two steps to 0.8 and music one step to 0.9; the sound engine gets ten
		// times each, 8 and 9.
		Assert.Equal(0.8f, data.m_fMasterVolume, 3);
		Assert.Equal(8f, AkSoundEngine.StandInRTPCValues["master_audio_bus"], 3);
		Assert.Equal(9f, AkSoundEngine.StandInRTPCValues["music_bus"], 3);
		Assert.True(data.m_bSubtitles);

		Back();
		Assert.Same(Menu.m_cSettingsTopLevelPanel, Menu.m_currentPanel);
		Click(Menu.m_cSettingsTopLevelPanel.m_buttons[1]);
		Wait(1.2f);
		GraphicsSubSettingMenu graphics = Menu.m_cSettingsSubLevelPanel.m_cGraphicsMenu as GraphicsSubSettingMenu;
		UICamera.selectedObject = graphics.m_cGammaSlider.gameObject;
		Stick(1f);
		Click(graphics.m_cFogToggle);
		// One step up leaves gamma at 0.6.
		Assert.Equal(0.6f, data.m_fGamma, 3);
		Assert.False(data.m_bFog);
		// Without a pad (a touch screen) the resolution is taken when the drag ends, not at each step.
		UICamera.selectedObject = graphics.m_cResolutionSlider.gameObject;
		Stick(1f);
		// With no joystick name the step is not taken yet, so the resolution stays at 0.5.
		Assert.Equal(0.5f, data.m_fResolution);
		Input.SetJoystickNames(new string[] { "pad" });
		Stick(1f);
		// With a pad each step applies at once: the slider value maps onto 0.25 to 1, so 0.5 would
		// give 0.625, and Screen.width becomes the native width times that, truncated.
		Assert.Equal(Mathf.Lerp(0.25f, 1f, graphics.m_cResolutionSlider.value), data.m_fResolution, 3);
		Assert.True(data.m_fResolution > 0.5f);
		Assert.Equal((int)(GlobalSettings.GetNativeResolution().x * data.m_fResolution), Screen.width);

		Back();
		Click(Menu.m_cSettingsTopLevelPanel.m_buttons[0]);
		Wait(1.2f);
		ControlsSubSettingMenu controls = Menu.m_cSettingsSubLevelPanel.m_cControlsMenu as ControlsSubSettingMenu;
		Click(controls.m_cAnalogueRunToggle);
		Assert.True(data.m_bButtonToRun);

		// Out of the page, then out of Settings: the settings are written and read back as saved.
		Back();
		Back();
		Assert.Same(Menu.m_frontEnd, Menu.m_currentPanel);
		// Defaults replace the in-memory data before the read, so the values checked next come
		// only from the file written on leaving.
		GlobalSettings.setSettingsData(new GlobalSettings.Data());
		App.SaveLoadSystem.DeserializeSettingsData();
		data = GlobalSettings.getSettingsData();
		Assert.Equal(0.8f, data.m_fMasterVolume, 3);
		Assert.True(data.m_bSubtitles && !data.m_bFog && data.m_bButtonToRun);
		Assert.Equal(0.6f, data.m_fGamma, 3);
	}

	[Fact]
	public void ControllerLayoutOpensAndClosesAndTheTouchLayoutIsResizedAndSaved()
	{
		ToFrontEnd();
		OpenPage(0);
		ControlsSubSettingMenu controls = Menu.m_cSettingsSubLevelPanel.m_cControlsMenu as ControlsSubSettingMenu;

		Click(controls.m_cControllerLayoutButton.transform);
		Assert.Same(Menu.m_cControllerLayout, Menu.m_currentPanel);
		Assert.True(Scenes.RunUntil(() => !Menu.AreControlsDisabled(), 200));
		Assert.True(Menu.m_cControllerLayout.m_cLayout.activeSelf);
		Press(KeyCode.Escape);
		Assert.True(Scenes.RunUntil(() => !Menu.AreControlsDisabled(), 200));
		Assert.False(Menu.m_cControllerLayout.gameObject.activeSelf);
		Assert.Same(Menu.m_cSettingsSubLevelPanel, Menu.m_currentPanel);
		// Closing the layout hands the selection back to the button that opened it.
		Assert.Same(controls.m_cControllerLayoutButton, UICamera.selectedObject);

		Click(controls.transform.Find("ButtonLayout Holder/ButtonLayout"));
		Assert.True(Scenes.RunUntil(() => InputManager.IsEditingTouchLayout(), 200));
		MainMenuButton[] edit = Menu.m_cButtonLayout.GetComponentsInChildren<MainMenuButton>();
		// Larger is pressed past the largest size the layout allows.
		for (int i = 0; i < 7; i++)
		{
			Click(edit[0]);
		}
		Click(edit[1]);
		Assert.Equal(1.4f, TouchLayoutScale, 3);
		Press(KeyCode.Escape);
		Assert.False(InputManager.IsEditingTouchLayout());
		Assert.False(Menu.m_cButtonLayout.gameObject.activeSelf);
		// The layout is reset in memory first, so the 1.4 read back must come from the settings
		// saved when Escape closed the editor.
		InputManager.SetDefaultTouchLayout();
		App.SaveLoadSystem.DeserializeSettingsData();
		Assert.Equal(1.4f, TouchLayoutScale, 3);

		Wait(2f);
		Click(controls.transform.Find("ButtonLayout Holder/ButtonLayout"));
		Assert.True(Scenes.RunUntil(() => InputManager.IsEditingTouchLayout(), 200));
		Click(edit[2]);
		Click(edit[3]);
		// Two more presses bring the scale to 1; reading the settings again gives 1 with no Escape
		// between, so this change was saved too.
		Assert.Equal(1f, TouchLayoutScale, 3);
		App.SaveLoadSystem.DeserializeSettingsData();
		Assert.Equal(1f, TouchLayoutScale, 3);
	}
}
