using System.IO;
using UnityEngine;
using Xunit;

// J11: the pause button stops play and opens the pause menu; its resume, quick save, restart checkpoint and
// quit each do what they say.
public class JB_PauseTests
{
	readonly string m_strPath;

	public JB_PauseTests()
	{
		FrameLoop.Reset();
		m_strPath = JB_Level.NewDataPath();
	}

	static GameObject Make(string strName, Transform parent)
	{
		GameObject go = new GameObject(strName);
		go.transform.parent = parent;
		return go;
	}

	static T Panel<T>(Transform parent, string strName, pauseMenuController menu, int nButtons) where T : MainMenuPanel
	{
		GameObject go = Make(strName, parent);
		Animator animator = go.AddComponent<Animator>();
		UIButtonKeys above = null;
		for (int i = 0; i < nButtons; i++)
		{
			GameObject button = Make("Button" + i, Make("Holder" + i, go.transform).transform);
			UIButtonKeys keys = button.AddComponent<UIButtonKeys>();
			keys.selectOnUp = above;
			above = keys;
			button.AddComponent<UIButtonOffset>();
			button.AddComponent<UIEventTrigger>();
			button.AddComponent<BoxCollider>();
			button.AddComponent<MainMenuButton>();
		}
		T panel = go.AddComponent<T>();
		panel.m_cAnimator = animator;
		panel.m_cMenuController = menu;
		return panel;
	}

	static JALVINOMenuLocalisation Text(Transform parent, string strName)
	{
		GameObject go = Make(strName, parent);
		go.AddComponent<UILabel>();
		return go.AddComponent<JALVINOMenuLocalisation>();
	}

	// The pause menu prefab as the boot scene's App holds it: its panels, the help pages and NGUI's camera.
	static GameObject PauseMenuPrefab()
	{
		GameObject root = FrameLoop.NewPrefab("PauseMenu");
		pauseMenuController menu = root.AddComponent<pauseMenuController>();
		menu.m_cCamera = root.AddComponent<Camera>();
		root.AddComponent<UICamera>();
		foreach (string strHelp in new string[] { "HelpWalkRun", "HelpJump", "HelpUse", "HelpCrouch", "HelpSneak", "HelpChant", "HelpThrow", "HelpGamespeak1", "HelpGamespeak2" })
		{
			Make(strHelp, root.transform);
		}
		menu.m_cBackgroundAnimator = Make("Background", root.transform).AddComponent<Animator>();
		menu.m_cColourTween = Make("Tint", root.transform).AddComponent<TweenColor>();
		menu.m_cMainPausePanel = Panel<MainMenuPanel>(root.transform, "Main", menu, 4);
		menu.m_cLoadGamePanel = Panel<MainMenuPanel>(root.transform, "Load", menu, 2);
		menu.m_cLoadQuickSaveButton = menu.m_cLoadGamePanel.GetComponentInChildren<MainMenuButton>();
		menu.m_cSettingsTopLevelPanel = Panel<MainMenuPanel>(root.transform, "Settings", menu, 3);
		SubSettingPanel sub = Panel<SubSettingPanel>(root.transform, "SubSettings", menu, 0);
		sub.m_cBannerAnimator = Make("Banner", sub.transform).AddComponent<Animator>();
		SubSettingMenu[] acPages = new SubSettingMenu[3];
		for (int i = 0; i < acPages.Length; i++)
		{
			GameObject page = Make("Page" + i, sub.transform);
			acPages[i] = page.AddComponent<SubSettingMenu>();
			acPages[i].m_cPanel = page.AddComponent<UIPanel>();
			acPages[i].m_cMenuFader = page.AddComponent<TweenAlpha>();
		}
		sub.m_cControlsMenu = acPages[0];
		sub.m_cGraphicsMenu = acPages[1];
		sub.m_cAudioMenu = acPages[2];
		menu.m_cSettingsSubLevelPanel = sub;
		ControllerLayoutPanel layout = Panel<ControllerLayoutPanel>(root.transform, "ControllerLayout", menu, 0);
		layout.m_cControllerLayoutOverlay = Make("Overlay", layout.transform).AddComponent<TweenColor>();
		layout.m_cLayout = Make("Layout", layout.transform);
		menu.m_cControllerLayout = layout;
		ConfirmationPanel confirm = Panel<ConfirmationPanel>(root.transform, "Confirmation", menu, 2);
		confirm.m_cOverlay = Make("Overlay", confirm.transform).AddComponent<TweenColor>();
		confirm.m_cActionLabel = Text(confirm.transform, "Action");
		confirm.m_cPromptLabel = Text(confirm.transform, "Prompt");
		confirm.m_cConfirmLabel = Text(confirm.transform, "Confirm");
		confirm.m_cCancleLabel = Text(confirm.transform, "Cancel");
		MainMenuButton[] acButtons = confirm.GetComponentsInChildren<MainMenuButton>();
		confirm.m_cContinueButton = acButtons[0];
		confirm.m_cCancelButton = acButtons[1];
		menu.m_cConfimationPanel = confirm;
		menu.m_cButtonLayout = Make("ButtonLayout", root.transform).transform;
		menu.m_subSettingsLable = Text(root.transform, "SubSettingsLabel");
		return root;
	}

	static pauseMenuController Pause()
	{
		Scenes.Press(KeyCode.P);
		Assert.Equal(App.eState.Paused, Scenes.AppState);
		pauseMenuController menu = App.getInstance().m_pauseMenu.GetComponent<pauseMenuController>();
		// It takes input once it has animated in.
		Assert.True(Scenes.RunUntil(() => !menu.AreControlsDisabled(), 60));
		return menu;
	}

	// The confirmation's accept, once it has shown and takes input.
	static void Accept(pauseMenuController menu)
	{
		Assert.True(Scenes.RunUntil(() => !menu.AreControlsDisabled(), 60));
		menu.m_cConfimationPanel.RecieveConfimation();
	}

	[Fact]
	public void PauseStopsPlayAndTheMenuResumesSavesRestartsAndQuits()
	{
		Abe abe = JB_Level.StartNewGame(() => JB_Level.Prop("Crate", 50, 4f));
		App.getInstance().m_pauseMenuPrefab = PauseMenuPrefab();
		App.getInstance().CheckPoint();
		Assert.True(Scenes.RunUntil(() => App.SaveLoadSystem.CanLoadCheckpoint(), 60));

		pauseMenuController menu = Pause();
		Assert.Equal(0f, Time.timeScale);
		Assert.False(abe.enabled);
		Assert.Same(menu.m_cMainPausePanel, menu.m_currentPanel);
		// Quick save from the menu, while paused.
		Assert.False(App.SaveLoadSystem.CanLoadQuickSave());
		menu.DoQuickSave();
		Assert.True(Scenes.RunUntil(() => App.SaveLoadSystem.CanLoadQuickSave(), 10));
		Assert.Equal(App.eState.Paused, Scenes.AppState);
		Assert.False(abe.enabled);
		// Back (the menu's cancel) resumes the game once the menu has animated out.
		Scenes.Press(KeyCode.Escape);
		Assert.True(Scenes.RunUntil(() => Scenes.AppState == App.eState.Playing, 60));
		Assert.Equal(1f, Time.timeScale);
		Assert.True(abe.enabled);
		Assert.Null(App.getInstance().m_pauseMenu);

		// Quick load: the quick save comes back, Abe where he stood for it.
		JB_Level.Find("Crate").GetComponent<ScriptedObject>().Active = false;
		abe.Teleport(new Vector3(7f, 0f, 0f), abe.transform.rotation);
		menu = Pause();
		menu.QuickLoadConfirmation();
		Accept(menu);
		Assert.True(Scenes.RunUntil(() => JB_Level.Find("Crate").activeSelf, 60));
		Assert.Equal(0f, abe.transform.position.x, 1);

		// Restart chapter: its first level loads again.
		menu = Pause();
		menu.RestartChapterConfirmation();
		Accept(menu);
		Assert.True(Scenes.RunUntil(() => Scenes.AppState == App.eState.Close, 90));
		Assert.True(JB_Level.PlayingIn(Scenes.FirstLevel, 600));

		// Restart checkpoint (the level's entry took one): the objects come back as they were there.
		Assert.True(Scenes.RunUntil(() => App.SaveLoadSystem.CanLoadCheckpoint(), 60));
		JB_Level.Find("Crate").GetComponent<ScriptedObject>().Active = false;
		menu = Pause();
		menu.RestartCheckpointConfirmation();
		Accept(menu);
		Assert.True(Scenes.RunUntil(() => JB_Level.Find("Crate").activeSelf, 60));

		// Quit: through its confirmation, back to the front end.
		menu = Pause();
		menu.QuitConfirmation();
		Accept(menu);
		Assert.True(Scenes.RunUntil(() => Application.loadedLevelName == Scenes.FrontEnd && Scenes.AppState == App.eState.FrontEnd, 600));
		Assert.Equal(1f, Time.timeScale);
	}
}

