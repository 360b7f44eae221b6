using UnityEngine;
using Xunit;

// A movie started by a ScriptedEvent plays, shows its subtitles, can be skipped, sends MovieFinished to the level's events
// and is marked watched.
public class MovieTests : System.IDisposable
{
	readonly float m_fClipLength = MediaPlayerCtrl.StandInClipLength;

	public MovieTests()
	{
		FrameLoop.Reset();
		TestLevel.NewDataPath();
		GlobalSettings.setSettingsData(new GlobalSettings.Data());
		GlobalSettings.getSettingsData().m_bSubtitles = true;
	}

	public void Dispose()
	{
		MediaPlayerCtrl.StandInClipLength = m_fClipLength;
	}

	[Fact]
	public void AMovieFromAVolumePlaysIsSkippedAndTellsTheLevel()
	{
		TestLevel.StartNewGame(() =>
		{
			ScriptedEvent cinema = TestLevel.Volume("Cinema", 2f, ScriptedEvent.ScriptedEventMask.Abe);
			TestLevel.Output(cinema, ScriptedEvent.ScriptedEventMethod.PlayMovie, null, (byte)Movie.eMovies.ScrabScare);
			ScriptedObject sign = TestLevel.Prop("Sign", 60, 6f);
			ScriptedEvent after = TestLevel.Volume("AfterMovie", 8f, ScriptedEvent.ScriptedEventMask.Abe);
			after.ScriptedInputs[0].InputEvent = ScriptedEvent.ScriptedEventMethod.MovieFinished;
			TestLevel.Output(after, ScriptedEvent.ScriptedEventMethod.Deactivate, sign);
		});
		App app = App.getInstance();
		MediaPlayerCtrl.StandInClipLength = 10f;
		Assert.True(TestLevel.PlaceAbeUntil(2f, () => app.IsMoviePlaying(), 30));
		Assert.Equal(App.eState.Movie, Scenes.AppState);
		Assert.False(App.abe.enabled);
		// Its first second's subtitle line is rendered through Text2Texture.
		GUIText cText = app.GetComponentInChildren<GUIText>();
		Assert.True(Scenes.RunUntil(() => cText.text == LanguageManager.GetText("ScrabScare_00"), 10));

		// After its first second any button pauses it and shows the popup; back then skips it.
		Scenes.RunUntil(() => false, 40);
		Scenes.Press(KeyCode.Space);
		Assert.True(app.IsMoviePaused());
		Scenes.Press(KeyCode.Escape);
		Assert.False(app.IsMoviePlaying());
		Assert.True(Scenes.RunUntil(() => Scenes.AppState == App.eState.Playing, 30));
		Assert.False(TestLevel.Find("Sign").activeSelf);
		Assert.True(app.GetMovieWatched(Movie.eMovies.ScrabScare));
		Assert.True(App.abe.enabled);

		// The same movie is not played twice in one game.
		TestLevel.PlaceAbeUntil(-2f, () => true, 2);
		TestLevel.PlaceAbeUntil(2f, () => false, 10);
		Assert.Equal(App.eState.Playing, Scenes.AppState);
	}
}
