using UnityEngine;
using Xunit;

// The extras: movie player, credits, leaderboards and the console's online services.
public class ExtrasTests : FrontEndTestBase
{
	static bool Shows(MainMenuPanel panel)
	{
		return Scenes.AppState == App.eState.FrontEnd && Menu.m_currentPanel == panel && !Menu.AreControlsDisabled();
	}

	[Fact]
	public void AWatchedMoviePlaysAndReturnsAnUnwatchedOneIsLockedAndCreditsPlay()
	{
		GlobalSettings.getSettingsData().m_lstPlayerWatchedMovie[(int)Movie.eMovies.AbeMoon] = true;
		Input.SetJoystickNames(new string[] { "pad" });
		ToFrontEnd(false);
		Click(Menu.m_frontEnd.m_buttons[3]);
		Wait(1.2f);
		Click(Menu.m_cExtras.m_buttons[1]);
		Assert.True(Scenes.RunUntil(() => Shows(Menu.m_cMoviePlayer), 300));

		// RFIntro has not been watched: pressing it plays nothing.
		MainMenuButton[] movies = Menu.m_cMoviePlayer.m_buttons;
		Assert.False(movies[0].m_bElementActive);
		Assert.True(movies[3].m_bElementActive);
		Click(movies[0]);
		Wait(2f);
		Assert.True(Shows(Menu.m_cMoviePlayer));

		Click(movies[3]);
		Assert.True(Scenes.RunUntil(() => Scenes.AppState == App.eState.Movie, 300));
		Assert.True(Scenes.RunUntil(() => Shows(Menu.m_cMoviePlayer), 900));

		Press(KeyCode.Escape);
		Assert.True(Scenes.RunUntil(() => Shows(Menu.m_cExtras), 300));
		Click(Menu.m_cExtras.m_buttons[4]);
		// The face climbs out before the credits: its clip, art that is not here, is played through.
		Menu.m_abe.GetComponent<Animator>().CrossFade("Abe Face Climb Out", 0f, 0, 1f);
		Assert.True(Scenes.RunUntil(() => Scenes.AppState == App.eState.Movie, 300));
		Assert.True(Scenes.RunUntil(() => Shows(Menu.m_cExtras), 900));
		Assert.Same(Menu.m_cExtras.m_buttons[4].gameObject, UICamera.selectedObject);
	}

	// The best records are statics that stay until the game's load reads over them, so a chapter
	// finished by an earlier test keeps its time. The game's own load (LeaderBoardDataHandler.IO)
	// reads here what a settings file from before any finished chapter holds: nothing queued, and
	// every board at the no-time-yet value with no mudokons.
	static void LoadNoLeaderBoardRecords()
	{
		int nNone = 0;
		float fNoTime = 3.599999e+06f;
		int nBoards = 3 * (int)LeaderBoardDataHandler.Category.Last;
		IOStream.Open(IOStream.IOMethod.Write, 0);
		IOStream.IOFileHeader(0u, 1);
		IOStream.IO(ref nNone);
		for (int i = 0; i < nBoards; i++)
		{
			IOStream.IO(ref fNoTime);
			IOStream.IO(ref nNone);
			IOStream.IO(ref fNoTime);
			IOStream.IO(ref nNone);
		}
		for (int i = 0; i < nBoards; i++)
		{
			IOStream.IO(ref nNone);
		}
		byte[] abRecords = IOStream.GetIOStreamBuffer();
		IOStream.Close();
		IOStream.Open(IOStream.IOMethod.Read, 0, abRecords);
		IOStream.IOFileHeader(0u, 1);
		LeaderBoardDataHandler.IO();
		IOStream.Close();
	}

	[Fact]
	public void SignedOutTheLeaderBoardUploadsTheBestScoreAndShowsTheLoginErrorThatCannotBeCancelled()
	{
		// Only the upload service is signed in (the test's own call); the boards' own check says signed out.
		MELNOVELSocial.StandInSetSignedIn(true);
		MELNOVELSocial.StandInLeaderboardScores.Clear();
		Scenes.BuildBoot();
		LoadNoLeaderBoardRecords();
		App.getInstance().m_bLoadFrontEndAtLeaderBoard = true;
		LeaderBoardDataHandler.UpdateLeaderBoardHandler(LeaderBoardDataHandler.Category.ChapterTime1RuptureFarms, App.getInstance().m_eDifficultyLevel, 300f, 5, 250f, 4);
		Assert.True(Scenes.RunUntil(() => Menu != null && Menu.m_bIsInConfirmation && !Menu.AreControlsDisabled(), 600));
		MELNOVELSocial.StandInSetSignedIn(false);
		Assert.Equal(250.0, MELNOVELSocial.StandInLeaderboardScores[(int)LeaderBoardDataHandler.Category.ChapterTime1RuptureFarms], 3);

		ConfirmationPanel confirm = Menu.m_cConfimationPanel;
		Assert.Same(confirm, Menu.m_currentPanel);
		Assert.False(confirm.m_cCancelButton.transform.parent.gameObject.activeSelf);
		// Paging keys are the board's, not the dialog's.
		string strCategory = Menu.m_cLeaderBoard.m_cCategoryLabel.text;
		Press(KeyCode.X);
		Assert.Equal(strCategory, Menu.m_cLeaderBoard.m_cCategoryLabel.text);

		Click(confirm.m_cContinueButton);
		Assert.True(Scenes.RunUntil(() => Shows(Menu.m_frontEnd), 300));
		Assert.False(Menu.m_cLeaderBoard.gameObject.activeSelf);
	}

	[Fact]
	public void ConsoleOnlineClassesRefuseSignedOut()
	{
		GameObject ps3 = new GameObject("PS3");
		ps3.AddComponent<PS3NP>();
		PS3Leaderboards boards = ps3.AddComponent<PS3Leaderboards>();
		PS3Tus tus = ps3.AddComponent<PS3Tus>();
		FrameLoop.Step();

		Assert.False(boards.RegisterScore(7, 4200, null));
		Assert.False(tus.TusGetData(null));
		boards.SignIn();
		FrameLoop.Step();
		Assert.False(boards.IsSignedIn());
	}
}
