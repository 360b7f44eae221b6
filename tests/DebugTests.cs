using UnityEngine;
using Xunit;

// The smoke test's level run, App's debug keys, the screenshot key and the front end's
// level-select cheat and debug level list. (Fly and keyboardInput: ToolsTests.)
public class DebugTests
{
	public DebugTests()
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
		app.StartNewGame();
		Assert.True(Scenes.RunUntil(() => Scenes.AppState == App.eState.Playing, 600));
		Abe abe = App.abe;
		// F6 in a level with no Elum does nothing; with one, it puts him back behind Abe, on the spline, and idle.
		Vector3 vecStood = abe.transform.position;
		Scenes.Press(KeyCode.F6);
		Assert.Equal(vecStood, abe.transform.position);
		Elum elum = CreatureLevel.Creature<Elum>(4f, -90f, 1.6f);
		GameObject go = elum.gameObject;
		elum.m_cMountPoint = CreatureLevel.Kid("MountPoint", go).AddComponent<BezierSplineGOController>().transform;
		go.SetActive(true);
		Assert.True(Scenes.RunUntil(() => abe.m_cElum == elum, 30));
		Scenes.Press(KeyCode.F6);
		Assert.Equal(-1.5f, elum.transform.position.x, 2);
		Assert.Equal(0f, elum.transform.position.z, 2);
		Assert.Equal(0f, abe.transform.position.x, 2);
		Assert.Equal(JAWStateMachine.SMStates.ElumUnmountedFollowIdle, elum.m_eCurrentState);
		go.SetActive(false);

		// F4 drops a checkpoint not yet committed and respawns Abe at the committed one.
		app.CheckPoint();
		CreatureLevel.Step((int)(app.m_fComittCheckpointTime / FrameLoop.DeltaTime) + 5);
		abe.Teleport(new Vector3(3f, 0f, 0f), abe.transform.rotation);
		app.CheckPoint();
		CreatureLevel.Step(3);
		abe.Teleport(new Vector3(5f, 0f, 0f), abe.transform.rotation);
		AkSoundEngine.StandInPostedEvents.Clear();
		Scenes.Press(KeyCode.F4);
		Assert.Equal(0f, abe.transform.position.x, 2);
		Assert.Equal(JAWStateMachine.SMStates.AbeRespawnStart, abe.m_eCurrentState);
		Assert.Contains(new System.Collections.Generic.KeyValuePair<string, GameObject>("Stop_Abe_Chant_Loop", abe.gameObject), AkSoundEngine.StandInPostedEvents);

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
		// Each level plays before the next loads.
		Assert.True(Scenes.RunUntil(() => Application.loadedLevelName == "Zulag1_p1" && Scenes.AppState == App.eState.Playing, 600));
		Assert.True(InputManager.IgnorePlayerInput);
		Assert.True(Scenes.RunUntil(() => Application.loadedLevelName == "Zulag1_p2_1" && Scenes.AppState == App.eState.Playing, 600));
		InputManager.IgnorePlayerInput = false;
	}
}
