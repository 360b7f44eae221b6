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

