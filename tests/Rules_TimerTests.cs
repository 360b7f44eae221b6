using System.Linq;
using UnityEngine;
using Xunit;

// A game object's timer in the front end that the boot reaches, paused the way the game pauses.
public class Rules_TimerTests
{
	public Rules_TimerTests()
	{
		FrameLoop.Reset();
		Application.persistentDataPath = System.IO.Directory.CreateTempSubdirectory("rules").FullName;
		Scenes.BuildBoot();
		Assert.True(Scenes.RunUntil(Scenes.FrontEndShows, 600));
	}

	static void RunFor(float fSeconds)
	{
		for (float f = 0f; f < fSeconds - 0.001f; f += FrameLoop.DeltaTime)
		{
			FrameLoop.Step();
		}
	}

	static int Spawned()
	{
		return FrameLoop.AllGameObjects.Count(go => go.name == "Spawned(Clone)");
	}

	[Fact]
	public void ASpawnersTimerRunsItsLengthAndHoldsWhileTheGameIsPaused()
	{
		// A spawner whose wait is exactly 1 s.
		GameObject go = new GameObject("spawner");
		go.AddComponent<Spawner>().Spawned = FrameLoop.NewPrefab("Spawned");
		RandomSpawner cSpawner = go.AddComponent<RandomSpawner>();
		cSpawner.m_minSpawnTime = cSpawner.m_maxSpawnTime = 1f;
		FrameLoop.Step();

		RunFor(0.4f);
		App.getInstance().PauseGamePlay(App.PauseType.Player);
		RunFor(3f);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(0, Spawned());
		App.getInstance().UnPauseGamePlay();
		RunFor(0.5f);
		Assert.Equal(0, Spawned());
		RunFor(0.2f);
		Assert.Equal(1, Spawned());
	}
}
