using System.IO;
using UnityEngine;
using Xunit;

// The pause button stops play and opens the pause menu; its resume, quick save, loads, restarts, settings
// and quit, pressed through the selection as a player does, each do what they say.
public class PauseTests
{
	readonly string m_strPath;

	public PauseTests()
	{
		FrameLoop.Reset();
		m_strPath = TestLevel.NewDataPath();
	}

	// Opens the pause menu; it takes input once it has animated in, with Resume selected.
	static pauseMenuController Pause()
	{
		Scenes.Press(KeyCode.P);
		Assert.Equal(App.eState.Paused, Scenes.AppState);
		pauseMenuController menu = App.getInstance().m_pauseMenu.GetComponent<pauseMenuController>();
		Assert.True(Scenes.RunUntil(() => !menu.AreControlsDisabled(), 60));
		Assert.Same(menu.m_cMainPausePanel.m_firstButton.gameObject, UICamera.selectedObject);
		return menu;
	}

	// The stick moves the selection down the shown panel's buttons (or steps a slider), once per push.
	static void Stick(string strAxis, float fValue, int nPushes)
	{
		for (int i = 0; i < nPushes; i++)
		{
			Input.SetAxis(strAxis, fValue);
			FrameLoop.Step();
			Input.SetAxis(strAxis, 0f);
			FrameLoop.Step();
		}
	}

	// The current panel has animated in and selected its first button.
	static bool Shown(pauseMenuController menu)
	{
		return !menu.AreControlsDisabled() && UICamera.selectedObject != null
			&& System.Array.IndexOf(menu.m_currentPanel.GetComponentsInChildren<Transform>(), UICamera.selectedObject.transform) >= 0;
	}

	// Once the panel is shown, the button that many below its first is pressed.
	static void Choose(pauseMenuController menu, int nDown)
	{
		Assert.True(Scenes.RunUntil(() => Shown(menu), 120));
		Stick("Vertical", -1f, nDown);
		Scenes.Press(KeyCode.Return);
	}

	[Fact]
	public void PauseStopsPlayAndTheMenuResumesSavesRestartsAndQuits()
	{
		Abe abe = TestLevel.StartNewGame(() => TestLevel.Prop("Crate", 50, 4f));
		App.getInstance().CheckPoint();
		Assert.True(Scenes.RunUntil(() => App.SaveLoadSystem.CanLoadCheckpoint(), 60));

		pauseMenuController menu = Pause();
		Assert.Equal(0f, Time.timeScale);
		Assert.False(abe.enabled);
		Assert.Same(menu.m_cMainPausePanel, menu.m_currentPanel);
		// Quick save (below Resume), while paused.
		Assert.False(App.SaveLoadSystem.CanLoadQuickSave());
		Choose(menu, 1);
		Assert.True(Scenes.RunUntil(() => App.SaveLoadSystem.CanLoadQuickSave(), 10));
		Assert.Equal(App.eState.Paused, Scenes.AppState);
		Assert.False(abe.enabled);
		// Back (the menu's cancel) resumes the game once the menu has animated out.
		Scenes.Press(KeyCode.Escape);
		Assert.True(Scenes.RunUntil(() => Scenes.AppState == App.eState.Playing, 60));
		Assert.Equal(1f, Time.timeScale);
		Assert.True(abe.enabled);
		Assert.Null(App.getInstance().m_pauseMenu);

		// Load, then quick load and its confirmation: the quick save comes back, Abe where he stood for it.
		TestLevel.Find("Crate").GetComponent<ScriptedObject>().Active = false;
		abe.Teleport(new Vector3(7f, 0f, 0f), abe.transform.rotation);
		menu = Pause();
		Choose(menu, 2);
		Choose(menu, 0);
		Choose(menu, 0);
		Assert.True(Scenes.RunUntil(() => TestLevel.Find("Crate").activeSelf, 60));
		Assert.Equal(0f, abe.transform.position.x, 1);

		// Restart chapter: its first level loads again.
		menu = Pause();
		Choose(menu, 2);
		Choose(menu, 2);
		Choose(menu, 0);
		Assert.True(Scenes.RunUntil(() => Scenes.AppState == App.eState.Close, 90));
		Assert.True(TestLevel.PlayingIn(Scenes.FirstLevel, 600));

		// Restart checkpoint (the level's entry took one): the objects come back as they were there. The new
		// chapter has no quick save, so Load's panel leaves its quick load out and selects Restart Checkpoint.
		Assert.True(Scenes.RunUntil(() => App.SaveLoadSystem.CanLoadCheckpoint(), 60));
		TestLevel.Find("Crate").GetComponent<ScriptedObject>().Active = false;
		menu = Pause();
		Choose(menu, 2);
		Choose(menu, 0);
		Choose(menu, 0);
		Assert.True(Scenes.RunUntil(() => TestLevel.Find("Crate").activeSelf, 60));

		// Settings, Audio: down from the page's first element past the master, effects and music volumes, the
		// stick turns the voice volume down a step from full.
		menu = Pause();
		Choose(menu, 3);
		Choose(menu, 2);
		Assert.True(Scenes.RunUntil(() => Shown(menu), 120));
		Stick("Vertical", -1f, 4);
		Stick("Horizontal", -1f, 1);
		Assert.Equal(0.9f, GlobalSettings.getSettingsData().m_fVoiceVolume, 3);

		// Back twice to the main panel, which selects Settings again; Quit below it, through its confirmation,
		// to the front end.
		Scenes.Press(KeyCode.Escape);
		Assert.True(Scenes.RunUntil(() => Shown(menu), 120));
		Scenes.Press(KeyCode.Escape);
		Choose(menu, 1);
		Choose(menu, 0);
		Assert.True(Scenes.RunUntil(() => Application.loadedLevelName == Scenes.FrontEnd && Scenes.AppState == App.eState.FrontEnd, 600));
		Assert.Equal(1f, Time.timeScale);
	}
}
