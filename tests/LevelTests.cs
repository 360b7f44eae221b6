/*
 * Tests level changes during play, driven frame by frame until a condition holds. TestLevel
 * registers scene builders and starts a game, and SecondLevel adds a destination level holding one
 * entry point. One test follows a switch through each App state and then back, two place Abe in
 * StreamVolumes and watch StreamManager load and drop sub-scenes and their lightmaps, and one
 * checks which sections SubLevelManager loads for an entry point. The constructor resets the frame
 * loop and takes a new data path for every test.
 */
using UnityEngine;
using Xunit;

// Level switching through Close, Loading, FinaliseLoading and FadeIn to the asked entry point, a level
// found again as it was left, and the sub-scenes StreamManager and SubLevelManager load.
public class LevelTests
{
	public LevelTests()
	{
		FrameLoop.Reset();
		TestLevel.NewDataPath();
	}

	/// <summary>
	/// Registers a level whose builder makes one EntryPoint with the given id at x, plus whatever
	/// extras adds to the same scene.
	/// </summary>
	static void SecondLevel(string strLevel, EntryPoint.IdName eEntry, float x, System.Action extras = null)
	{
		TestLevel.Register(strLevel, () =>
		{
			GameObject entry = new GameObject("EntryPoint " + eEntry);
			entry.AddComponent<EntryPoint>().Id = eEntry;
			entry.transform.position = new Vector3(x, 0f, 0f);
			// The entry faces along negative x.
			entry.transform.rotation = Quaternion.LookRotation(-Vector3.right);
			if (extras != null)
			{
				extras();
			}
		});
	}

	[Fact]
	public void AVolumeSwitchesToTheAskedEntryAndTheLevelLeftIsFoundAsItWasLeft()
	{
		Abe abe = TestLevel.StartNewGame(() =>
		{
			ScriptedObject crate = TestLevel.Prop("Crate", 50, 4f);
			ScriptedEvent exit = TestLevel.Volume("Exit", 1.5f, ScriptedEvent.ScriptedEventMask.Abe);
			TestLevel.Output(exit, ScriptedEvent.ScriptedEventMethod.Deactivate, crate);
			TestLevel.Output(exit, ScriptedEvent.ScriptedEventMethod.TransitionFade);
			// The level and entry are passed as bytes of their enums, the form a ScriptedEvent
			// output takes.
			TestLevel.Output(exit, ScriptedEvent.ScriptedEventMethod.SwitchLevel, null, (byte)LevelList.ScriptedEventLevels.Zulag1_p2_1, (byte)EntryPoint.IdName.B);
		});
		SecondLevel("Zulag1_p2_1", EntryPoint.IdName.B, 5f);
		System.Collections.Generic.List<App.eState> lstStates = new System.Collections.Generic.List<App.eState>();
		// Abe is placed inside the exit volume at x 1.5, and the wait ends as soon as the app
		// leaves Playing, showing that the volume fired.
		Assert.True(TestLevel.PlaceAbeUntil(1.5f, () => Scenes.AppState != App.eState.Playing, 30));
		Assert.True(Scenes.RunUntil(() =>
		{
			// A state is recorded only when it differs from the last one, so the list holds the
			// sequence of states rather than one entry per frame.
			if (lstStates.Count == 0 || lstStates[lstStates.Count - 1] != Scenes.AppState)
			{
				lstStates.Add(Scenes.AppState);
			}
			return Application.loadedLevelName == "Zulag1_p2_1" && Scenes.AppState == App.eState.Playing;
		}, 600));
		Assert.Equal(new App.eState[] { App.eState.Close, App.eState.LoadingFadeOut, App.eState.Loading, App.eState.FinaliseLoading, App.eState.FadeIn, App.eState.Playing }, lstStates.ToArray());
		Assert.Equal("Zulag1_p2_1", App.getInstance().GetCurrentLevelName());
		// Abe arrives at entry B, which SecondLevel put at x 5.
		Assert.Equal(5f, App.abe.transform.position.x, 1);
		// The crate belonged to the first level, which is no longer loaded.
		Assert.Null(TestLevel.Find("Crate"));

		// Back by the menu's way (no scene save of this one): the first level comes back with the crate
		// as the volume left it, and Abe at entry A.
		App.getInstance().SwitchLevel(LevelList.ScriptedEventLevels.Zulag1_p1, EntryPoint.IdName.A, false);
		// The same pair of calls the exit volume's outputs make, a level switch and a fade.
		App.getInstance().TransitionFade();
		Assert.True(TestLevel.PlayingIn(Scenes.FirstLevel, 600));
		FrameLoop.Step();
		// The crate is present but inactive, because the volume's Deactivate output ran before the
		// switch.
		Assert.False(TestLevel.Find("Crate").activeSelf);
		Assert.Equal(0f, App.abe.transform.position.x, 1);
	}

	[Fact]
	public void StreamManagerLoadsASubSceneInsideItsVolumeAndDropsItInAnother()
	{
		// The scene builder makes an object named after the scene, so GameObject.Find tells
		// whether the scene is loaded.
		FrameLoop.RegisterScene("Stream", () => new GameObject("Stream").AddComponent<MeshRenderer>());
		TestLevel.StartNewGame(() =>
		{
			StreamManager manager = new GameObject("Streaming").AddComponent<StreamManager>();
			manager.m_sceneNames = new System.Collections.Generic.List<string> { "Stream" };
			StreamVolume near = new GameObject("Near").AddComponent<StreamVolume>();
			near.m_sceneIndices = new System.Collections.Generic.List<int> { 0 };
			near.transform.position = new Vector3(0f, 1f, 0f);
			// Near is centred at x 0 and Far at x 2.5, both scaled 2 wide in x, so Far's centre
			// lies outside Near and only Far's empty index list applies there.
			near.transform.localScale = new Vector3(2f, 4f, 4f);
			StreamVolume far = new GameObject("Far").AddComponent<StreamVolume>();
			far.m_sceneIndices = new System.Collections.Generic.List<int>();
			far.transform.position = new Vector3(2.5f, 1f, 0f);
			far.transform.localScale = new Vector3(2f, 4f, 4f);
		});
		Assert.True(Scenes.RunUntil(() => GameObject.Find("Stream") != null, 30));
		Assert.True(TestLevel.PlaceAbeUntil(2.5f, () => GameObject.Find("Stream") == null, 30));
		// Confirms Abe really stood beyond x 1.5 when the scene was dropped, and not somewhere
		// between the two volumes.
		Assert.True(App.abe.transform.position.x > 1.5f);
	}

	[Fact]
	public void StreamManagerDropsTwoLightmappedSubScenesInTheOrderTheyWereLoaded()
	{
		// Starting from an empty array makes the first scene loaded take indices 0 and 1.
		LightmapSettings.lightmaps = new LightmapData[0];
		foreach (string strName in new string[] { "StreamA", "StreamB" })
		{
			FrameLoop.RegisterScene(strName, () =>
			{
				// Each scene points its renderer at the current end of the array and then appends
				// two entries. A loaded first gets index 0, and B loaded next gets index 2, for
				// four in all.
				new GameObject(strName).AddComponent<MeshRenderer>().lightmapIndex = LightmapSettings.lightmaps.Length;
				LightmapSettings.lightmaps = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(LightmapSettings.lightmaps, new LightmapData[] { new LightmapData(), new LightmapData() }));
			});
		}
		TestLevel.StartNewGame(() =>
		{
			new GameObject("Streaming").AddComponent<StreamManager>().m_sceneNames = new System.Collections.Generic.List<string> { "StreamA", "StreamB" };
			for (int i = 0; i < 3; i++)
			{
				StreamVolume volume = new GameObject("Volume" + i).AddComponent<StreamVolume>();
				volume.m_sceneIndices = i < 2 ? new System.Collections.Generic.List<int> { i } : new System.Collections.Generic.List<int>();
				// Volumes sit at x 0, 1 and 3. At 0.5 Abe is inside the first two, loading A and
				// B; at 1.5 only the second, keeping B; at 2.5 only the third, whose list is
				// empty.
				volume.transform.position = new Vector3(i == 2 ? 3f : i, 1f, 0f);
				volume.transform.localScale = new Vector3(2f, 4f, 4f);
			}
		});
		Assert.True(Scenes.RunUntil(() => GameObject.Find("StreamA") != null, 30));
		Assert.True(TestLevel.PlaceAbeUntil(0.5f, () => GameObject.Find("StreamB") != null, 30));
		Assert.Equal(4, LightmapSettings.lightmaps.Length);
		// Leaving A's volume drops A's two lightmaps; B's shift down to 0 and 1.
		Assert.True(TestLevel.PlaceAbeUntil(1.5f, () => GameObject.Find("StreamA") == null, 30));
		Assert.Equal(2, LightmapSettings.lightmaps.Length);
		Assert.Equal(0, GameObject.Find("StreamB").GetComponent<MeshRenderer>().lightmapIndex);
		// Leaving B's volume then drops B's own lightmaps, not past the end of the array.
		Assert.True(TestLevel.PlaceAbeUntil(2.5f, () => GameObject.Find("StreamB") == null, 30));
		// One more frame is stepped before the array is checked after B's object has gone.
		FrameLoop.Step();
		Assert.Empty(LightmapSettings.lightmaps);
	}

	[Fact]
	public void SubLevelManagerLoadsTheSectionsOfTheEntryPoint()
	{
		TestLevel.StartNewGame();
		// Each section scene builds an object with its own name, so Find shows exactly which
		// sections were loaded.
		foreach (string strPart in new string[] { "_p1", "_p1_2", "_p2", "_p2_3", "_p3", "_p3_4", "_p4" })
		{
			string strName = "Paramonia" + strPart;
			FrameLoop.RegisterScene(strName, () => new GameObject(strName));
		}
		// The destination holds entry B at x 3 and a SubLevelManager that picks the sections to
		// load.
		SecondLevel("Paramonia", EntryPoint.IdName.B, 3f, () => new GameObject("SubLevels").AddComponent<SubLevelManager>());
		// Without the third argument, so the switch uses that parameter's default.
		App.getInstance().SwitchLevel(LevelList.ScriptedEventLevels.Paramonia, EntryPoint.IdName.B);
		App.getInstance().TransitionFade();
		Assert.True(TestLevel.PlayingIn("Paramonia", 600));
		// Entry B is the third section: its part and the shared parts on either side.
		Assert.NotNull(GameObject.Find("Paramonia_p2_3"));
		Assert.NotNull(GameObject.Find("Paramonia_p3"));
		Assert.NotNull(GameObject.Find("Paramonia_p3_4"));
		Assert.Null(GameObject.Find("Paramonia_p1"));
		Assert.Null(GameObject.Find("Paramonia_p4"));
	}
}
