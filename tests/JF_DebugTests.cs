using UnityEngine;
using Xunit;

// J45: the smoke test's level run, App's debug keys, the screenshot key and the front end's
// level-select cheat and debug level list. (Fly and keyboardInput: ToolsTests.)
public class JF_DebugTests
{
	public JF_DebugTests()
	{
		FrameLoop.Reset();
		Application.persistentDataPath = System.IO.Directory.CreateTempSubdirectory("jf").FullName;
		Scenes.BuildBoot();
		Assert.True(Scenes.RunUntil(Scenes.FrontEndShows, 600));
	}

	[Fact]
	public void DebugKeysScaleTimeToggleModesAndTakeScreenshots()
	{
		App app = App.getInstance();
		GameMode.Mode mode = app.m_gameMode;
		Scenes.Press(KeyCode.PageUp);
		Assert.Equal(1.05f, Time.timeScale, 4);
		Scenes.Press(KeyCode.PageDown);
		Scenes.Press(KeyCode.PageDown);
		Assert.Equal(0.95f, Time.timeScale, 4);
		Scenes.Press(KeyCode.F2);
		Assert.NotEqual(mode, app.m_gameMode);
		Scenes.Press(KeyCode.F2);
		Assert.Equal(mode, app.m_gameMode);
		Scenes.Press(KeyCode.F3);
		Assert.True(app.m_bReturnToZulag);

		Scenes.Press(KeyCode.Home);
		Assert.StartsWith("Screenshot ", Application.StandInScreenshotName);
		Assert.Equal(2, Application.StandInScreenshotSuperSize);
		// The camera's own screenshot script (updated after App's) takes its size from the inspector.
		screenshot shot = new GameObject("cam").AddComponent<screenshot>();
		shot.m_screenshotSize = 4;
		Input.SetKey(KeyCode.Home, true);
		FrameLoop.Step();
		Assert.Equal(4, Application.StandInScreenshotSuperSize);
	}

	[Fact]
	public void TheLevelSelectCheatUnlocksTheLevelsAndF1OpensTheDebugList()
	{
		App app = App.getInstance();
		app.m_bLevelSelectCheatActive = false;
		MainMenuController menu = app.m_cMainMenuController;
		menu.m_frontEnd.GetComponentsInChildren<MainMenuButton>()[3].SendMessage("OnClick");
		Assert.True(Scenes.RunUntil(() => menu.m_currentPanel == menu.m_cExtras, 300));

		// A wrong step starts the code again; the whole code unlocks every level.
		Scenes.Press(KeyCode.UpArrow);
		Scenes.Press(KeyCode.RightArrow);
		foreach (KeyCode key in new KeyCode[] { KeyCode.UpArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.RightArrow })
		{
			Scenes.Press(key);
			Assert.False(app.m_bLevelSelectCheatActive);
		}
		Scenes.Press(KeyCode.DownArrow);
		Assert.True(app.m_bLevelSelectCheatActive);

		Scenes.Press(KeyCode.F1);
		Assert.True(Scenes.RunUntil(() => menu.m_currentPanel == menu.m_levelSelectDebug, 300));
	}

	[Fact]
	public void TheSmokeTestLoadsItsLevelsInTurn()
	{
		SmokeTest smoke = App.getInstance().gameObject.AddComponent<SmokeTest>();
		smoke.m_bOn = true;
		smoke.m_fDelayTime = 2f;
		Assert.True(Scenes.RunUntil(() => Application.loadedLevelName == "Zulag1_p1", 600));
		Assert.True(InputManager.IgnorePlayerInput);
		Assert.True(Scenes.RunUntil(() => Application.loadedLevelName == "Zulag1_p2_1", 600));
		InputManager.IgnorePlayerInput = false;
	}
}
