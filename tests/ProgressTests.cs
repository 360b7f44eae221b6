using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Rescues and kills update the Mudokon tally and the status boards, completing a chapter records its
// time and flags, and trophies go to the achievement service.
public class ProgressTests : System.IDisposable
{
	public ProgressTests()
	{
		FrameLoop.Reset();
		TestLevel.NewDataPath();
		JBESocial.StandInSetSignedIn(true);
		JBESocial.StandInUnlockedAchievements.Clear();
	}

	public void Dispose()
	{
		JBESocial.StandInSetSignedIn(false);
		JBESocial.StandInUnlockedAchievements.Clear();
	}

	static Texture Line(int nLine)
	{
		return GameObject.Find("QuadText" + nLine).renderer.material.mainTexture;
	}

	[Fact]
	public void TallyBoardsChapterAndTrophiesFollowThePlay()
	{
		TestLevel.StartNewGame(() =>
		{
			GameObject board = new GameObject("StatusBoard");
			board.transform.position = new Vector3(0f, 2f, 2f);
			for (int i = 1; i <= 6; i++)
			{
				GameObject line = new GameObject("QuadText" + i);
				line.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Texture"));
				line.transform.parent = board.transform;
			}
			GameObject ad = new GameObject("QuadAd");
			ad.AddComponent<MeshRenderer>();
			ad.transform.parent = board.transform;
			StatusBoard cBoard = board.AddComponent<StatusBoard>();
			cBoard.m_ads = new Texture2D[] { new Texture2D(1, 1) };
			ScriptedEvent exit = TestLevel.Volume("Exit", 3f, ScriptedEvent.ScriptedEventMask.Abe);
			TestLevel.Output(exit, ScriptedEvent.ScriptedEventMethod.KillRemainingRFMuds);
			TestLevel.Output(exit, ScriptedEvent.ScriptedEventMethod.CompletedChapter);
		});
		App app = App.getInstance();
		Assert.True(app.GetChapterStarted(LevelList.Chapters.RuptureFarms));
		Assert.False(app.GetChapterCompleted(LevelList.Chapters.RuptureFarms));
		List<int> lstMuds = MudokonList.GetMudIDsForChapter(LevelList.Chapters.RuptureFarms);

		Texture cRescued = Line(6);
		app.rescueMudokon(lstMuds[0]);
		Assert.Equal(1, app.MudokonsRescued);
		Assert.NotSame(cRescued, Line(6));
		// A second rescue of the same Mudokon changes nothing.
		cRescued = Line(6);
		app.rescueMudokon(lstMuds[0]);
		Assert.Equal(1, app.MudokonsRescued);
		Assert.Same(cRescued, Line(6));

		Texture cKilled = Line(5);
		Assert.True(TestLevel.PlaceAbeUntil(3f, () => app.GetChapterCompleted(LevelList.Chapters.RuptureFarms), 30));
		// Every Mudokon of the chapter still there is killed; the rescued one stays rescued.
		Assert.Equal(lstMuds.Count - 1, app.MudokonsKilled);
		Assert.Equal(1, app.MudokonsRescued);
		Assert.NotSame(cKilled, Line(5));
		float fTime = app.GetBestChapterTime(LevelList.Chapters.RuptureFarms);
		Assert.True(fTime > 0f && fTime < 60f, "chapter time " + fTime);
		// Trophies are numbered from the first after AgainstAllOdds.
		Assert.Contains((int)App.Trophies.EscapeFartist - 1, JBESocial.StandInUnlockedAchievements);
	}
}
