/*
 * Tests the front end's new-game paths through FrontEndTestBase's helpers: difficulty choice with
 * backing out, a Hard start in the first level, chapter select from a saved slot, and the debug
 * level list. Each test clicks buttons and presses keys as a player would, then waits for the menu
 * to accept input again before going on.
 */
using UnityEngine;
using Xunit;

// A new game by difficulty, chapter select and the debug level list.
public class NewGameTests : FrontEndTestBase
{
	[Fact]
	public void DifficultiesAreChosenAndBackedOutOfThenHardStartsZulag1()
	{
		ToFrontEnd();
		ModeSelectPanel mode = (ModeSelectPanel)Menu.m_modeSelect;
		App.DifficultyLevel eBefore = App.getInstance().m_eDifficultyLevel;
		// No save yet: Begin goes straight to the difficulties.
		Click(Menu.m_frontEnd.m_buttons[0]);
		Assert.Same(mode, Menu.m_currentPanel);
		// The panel is given 1.2 seconds after opening before its buttons are clicked, as at the
		// begin panel further down.
		Wait(1.2f);
		// Easy and Medium each swap their row for the player-count row, and Escape swaps back. The
		// check after the loop shows that choosing a difficulty without a player count leaves the
		// game's difficulty as it was.
		foreach (MainMenuButton difficulty in new MainMenuButton[] { mode.m_cEasyButton, mode.m_cMediumButton })
		{
			Click(difficulty);
			Assert.False(difficulty.transform.parent.gameObject.activeSelf);
			Assert.True(mode.m_c1PlayerButton.transform.parent.gameObject.activeSelf);
			Press(KeyCode.Escape);
			Assert.True(Scenes.RunUntil(() => !Menu.AreControlsDisabled(), 200));
			Assert.True(difficulty.transform.parent.gameObject.activeSelf);
			Assert.False(mode.m_c1PlayerButton.transform.parent.gameObject.activeSelf);
		}
		Assert.Equal(eBefore, App.getInstance().m_eDifficultyLevel);
		Click(mode.m_cHardButton);
		// Only the player-count click commits Hard and starts the game, with coop left off.
		Click(mode.m_c1PlayerButton);
		Assert.Equal(App.DifficultyLevel.Hard, App.getInstance().m_eDifficultyLevel);
		PassLoadScreen();
		Assert.Equal(Scenes.FirstLevel, Application.loadedLevelName);
		Assert.Equal(App.DifficultyLevel.Hard, App.getInstance().m_eDifficultyLevel);
		Assert.False(GlobalSettings.getSettingsData().m_bCoop);
	}

	[Fact]
	public void AStartedChapterLoadsItsFirstSceneALockedOneDoesNot()
	{
		PlaySaveAndRestart(1);
		Input.SetJoystickNames(new string[] { "pad" });
		Boot(false);
		Click(Menu.m_cSaveSlotSelection.m_cSaveSlotButton1);
		Assert.True(Scenes.RunUntil(() => Menu.m_currentPanel == Menu.m_frontEnd && !Menu.AreControlsDisabled(), 600));
		Click(Menu.m_frontEnd.m_buttons[0]);
		Assert.Same(Menu.m_begin, Menu.m_currentPanel);
		Wait(1.2f);
		// The third begin button leads to the level select panel.
		Click(Menu.m_begin.m_buttons[2]);
		Assert.True(Scenes.RunUntil(() => Menu.m_currentPanel == Menu.m_levelSelect && !Menu.AreControlsDisabled(), 300));

		// Stockyard Escape was never started: choosing it asks nothing.
		MainMenuButton stockyard = Menu.m_levelSelect.m_buttons[1];
		Assert.False(stockyard.m_bElementActive);
		Click(stockyard);
		// Clicking the inactive chapter opens no confirmation, while the first chapter asks for
		// one before it loads.
		Assert.False(Menu.m_bIsInConfirmation);
		Click(Menu.m_levelSelect.m_buttons[0]);
		Assert.True(Menu.m_bIsInConfirmation);
		Assert.True(Scenes.RunUntil(() => !Menu.AreControlsDisabled(), 200));
		Click(Menu.m_cConfimationPanel.m_cContinueButton);
		Assert.True(Scenes.RunUntil(() => Scenes.AppState == App.eState.Playing, 600));
		Assert.Equal(Scenes.FirstLevel, Application.loadedLevelName);
		// Continuing loads the first level with RuptureFarms as the current chapter.
		Assert.Equal(LevelList.Chapters.RuptureFarms, App.getInstance().m_eCurrentChapter);
	}

	[Fact]
	public void TheDebugLevelListBuildsAButtonPerSceneAndLoadsTheChosenOne()
	{
		ToFrontEnd();
		Press(KeyCode.F1);
		Assert.True(Scenes.RunUntil(() => Menu.m_currentPanel == Menu.m_levelSelectDebug && !Menu.AreControlsDisabled(), 200));
		FrameLoop.Step();
		ChapterSelectDebugButton[] levels = Menu.m_levelSelectDebug.GetComponentsInChildren<ChapterSelectDebugButton>();
		MainMenuChapterSelectList list = App.getInstance().GetComponent<MainMenuChapterSelectList>();
		// One debug button is built for each entry of the chapter select list on the App object.
		Assert.Equal(list.m_chapterSelectList.Count, levels.Length);
		// A level of a later chapter plays.
		ChapterSelectDebugButton stockyards = System.Array.Find(levels, b => b.m_sceneData.m_scene == LevelList.ScriptedEventLevels.Stockyards);
		Assert.Equal("Stockyards", stockyards.GetComponentInChildren<UILabel>().text);
		Click(stockyards);
		Assert.True(Scenes.RunUntil(() => Scenes.AppState == App.eState.Playing, 600));
		Assert.Equal("Stockyards", Application.loadedLevelName);
	}
}
