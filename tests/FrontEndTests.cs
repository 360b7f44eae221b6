using System.IO;
using UnityEngine;
using Xunit;

// The front-end tests start the game from the host's scenes, each in a new save folder of its own (other
// runs of the suite may work at the same time), and work the front end with keys and NGUI clicks
// as a player does.
public abstract class FrontEndTestBase
{
	protected FrontEndTestBase()
	{
		FrameLoop.Reset();
		InputManager.isChantingInFE = false;
		InputManager.IgnorePlayerInput = false;
		GlobalSettings.setSettingsData(new GlobalSettings.Data());
		InputManager.EndEditingTouchLayout();
		InputManager.SetDefaultTouchLayout();
		Input.SetJoystickNames(new string[0]);
		MELNOVELSocial.StandInSetSignedIn(false);
		Application.persistentDataPath = Directory.CreateTempSubdirectory("frontend-").FullName;
	}

	protected static MainMenuController Menu
	{
		get { return App.getInstance().m_cMainMenuController; }
	}

	// Boots and steps until the menu has finished opening its first panel. bCheats: the App's
	// inspector flags that unlock every movie and chapter (on in the code's defaults).
	protected static void Boot(bool bCheats = true)
	{
		Scenes.BuildBoot();
		App.getInstance().m_bMoviePlayerCheatActive = bCheats;
		App.getInstance().m_bLevelSelectCheatActive = bCheats;
		// The face's animator controller is art that is not here. Its animator is put once in the idle
		// state that each of the face's lines ends in, so every line ends the frame after it starts.
		Assert.True(Scenes.RunUntil(() => Menu != null, 600));
		Menu.m_abe.GetComponent<Animator>().CrossFade("Abe Face Idle", 0f);
		Assert.True(Scenes.RunUntil(() => Menu != null && Menu.m_currentPanel != null && !Menu.AreControlsDisabled() && UICamera.selectedObject != null, 600));
	}

	protected static void ToFrontEnd(bool bCheats = true)
	{
		Boot(bCheats);
		Assert.Same(Menu.m_frontEnd, Menu.m_currentPanel);
	}

	protected static void Press(KeyCode key)
	{
		Input.SetKey(key, true);
		FrameLoop.Step();
		Input.SetKey(key, false);
		FrameLoop.Step();
	}

	// Selects the button and presses accept on it, as the pad or keyboard does through NGUI.
	protected static void Click(Component button)
	{
		UICamera.selectedObject = button.gameObject;
		Press(KeyCode.Return);
	}

	// From the hub with no save: Begin, the difficulty (0 easy, 1 medium, 2 hard), one player.
	protected static void NewGame(int nDifficulty)
	{
		ModeSelectPanel mode = (ModeSelectPanel)Menu.m_modeSelect;
		Click(Menu.m_frontEnd.m_buttons[0]);
		Wait(1.2f);
		Click(new MainMenuButton[] { mode.m_cEasyButton, mode.m_cMediumButton, mode.m_cHardButton }[nDifficulty]);
		Click(mode.m_c1PlayerButton);
		PassLoadScreen();
		Assert.Equal((App.DifficultyLevel)nDifficulty, App.getInstance().m_eDifficultyLevel);
	}

	// The load screen's help pages are tapped through; the last one asks the system's slowdown
	// dialog, whose OK the platform sends back to the menu's object by name. Steps until Abe plays.
	protected static void PassLoadScreen()
	{
		Wait(3f);
		MainMenuButton next = Menu.m_NewGameParent.GetComponentInChildren<MainMenuButton>();
		for (int i = 0; i < 9; i++)
		{
			Click(next);
		}
		GameObject.Find(Menu.name).SendMessage("AfterPerformanceDialog", "0");
		Assert.True(Scenes.RunUntil(() => Scenes.AppState == App.eState.Playing, 600));
	}

	// A new game saved at a checkpoint of the first level (the level's checkpoint event), then the
	// game is started again on the same save folder: the save slot picker opens.
	protected static void PlaySaveAndRestart(int nDifficulty)
	{
		ToFrontEnd();
		NewGame(nDifficulty);
		App.getInstance().gameObject.SendMessage("CheckPoint");
		Assert.True(Scenes.RunUntil(() => File.Exists(Path.Combine(Application.persistentDataPath, "SaveSlot1.NnT")), 300));
		string strPath = Application.persistentDataPath;
		FrameLoop.Reset();
		Application.persistentDataPath = strPath;
	}

	protected static void Wait(float fSeconds)
	{
		for (float f = 0f; f < fSeconds; f += FrameLoop.DeltaTime)
		{
			FrameLoop.Step();
		}
	}
}

// The front-end hub, talking Abe and the confirmation dialog.
public class FrontEndTests : FrontEndTestBase
{
	[Fact]
	public void PanelsFollowTheButtonsAndBackAndAbeAnswersGamespeakOnlyInItsPanel()
	{
		ToFrontEnd();
		AbeFace abe = Menu.m_abe;
		Assert.Equal(AbeFace.abeFaceStates.Idle, abe.m_eState);

		// A word said on the hub itself is not for Abe.
		Assert.False(Answers(KeyCode.Alpha3, null, AbeFace.abeFaceStates.Wait));

		Click(Menu.m_frontEnd.m_buttons[1]);
		Assert.Same(Menu.m_gameSpeak, Menu.m_currentPanel);
		Wait(1.2f);
		// A word key, then the panel's touch buttons Fart and Laugh: each line ends as soon as the
		// face's animator is back in idle, so the state is looked for within the next frames.
		Assert.True(Answers(KeyCode.Alpha3, null, AbeFace.abeFaceStates.Wait));
		Assert.True(Answers(KeyCode.Return, Menu.m_gameSpeak.m_buttons[5], AbeFace.abeFaceStates.Fart));
		Assert.True(Answers(KeyCode.Return, Menu.m_gameSpeak.m_buttons[7], AbeFace.abeFaceStates.Laugh));

		// Back leaves the panel and the hub selects the button that led to it.
		Press(KeyCode.Escape);
		Assert.True(Scenes.RunUntil(() => Menu.m_currentPanel == Menu.m_frontEnd && !Menu.AreControlsDisabled(), 200));
		Assert.False(abe.m_menuIsGamespeak);
		Assert.Same(Menu.m_frontEnd.m_buttons[1].gameObject, UICamera.selectedObject);

		Click(Menu.m_frontEnd.m_buttons[3]);
		Assert.Same(Menu.m_cExtras, Menu.m_currentPanel);
		Wait(1.2f);
		Press(KeyCode.Escape);
		Assert.True(Scenes.RunUntil(() => Menu.m_currentPanel == Menu.m_frontEnd && !Menu.AreControlsDisabled(), 200));
		Assert.Same(Menu.m_frontEnd.m_buttons[3].gameObject, UICamera.selectedObject);
	}

	static bool Answers(KeyCode key, Component button, AbeFace.abeFaceStates eLine)
	{
		Assert.True(Scenes.RunUntil(() => Menu.m_abe.m_eState == AbeFace.abeFaceStates.Idle, 100));
		if (button != null)
		{
			UICamera.selectedObject = button.gameObject;
		}
		Input.SetKey(key, true);
		bool bAnswered = Scenes.RunUntil(() => Menu.m_abe.m_eState == eLine, 3);
		Input.SetKey(key, false);
		return bAnswered;
	}

	[Fact]
	public void ConfirmationCancelReturnsToThePanelAndAcceptRunsTheAction()
	{
		ToFrontEnd();
		MainMenuButton exit = Menu.m_frontEnd.m_buttons[4];
		ConfirmationPanel confirm = Menu.m_cConfimationPanel;

		Click(exit);
		Assert.True(Menu.m_bIsInConfirmation);
		Assert.Same(confirm, Menu.m_currentPanel);
		Assert.True(confirm.m_cCancelButton.transform.parent.gameObject.activeSelf);
		Assert.True(Scenes.RunUntil(() => !Menu.AreControlsDisabled(), 200));

		Click(confirm.m_cCancelButton);
		Assert.False(Menu.m_bIsInConfirmation);
		Assert.Same(Menu.m_frontEnd, Menu.m_currentPanel);
		Assert.False(Application.StandInQuitRequested);

		Assert.True(Scenes.RunUntil(() => !Menu.AreControlsDisabled(), 200));
		Click(exit);
		Assert.True(Scenes.RunUntil(() => !Menu.AreControlsDisabled(), 200));
		Click(confirm.m_cContinueButton);
		Assert.True(Application.StandInQuitRequested);

		// A save-data bind error has its own message row, and it can only be acknowledged.
		confirm.SetConfirmation(ConfirmationPanel.ConfirmationType.PSP2BindError);
		Assert.Equal("jalvino_save_corrupt", confirm.m_cPromptLabel.m_strLocalisationKey);
		Assert.False(confirm.m_cCancelButton.transform.parent.gameObject.activeSelf);
	}
}
