/*
 * Boots the game scenes into a fresh temporary persistent data path and starts a new game from the
 * menu before each test, so no earlier save is read. Tests then drive App by frames: RunFor
 * advances the frame loop across a span of game seconds, and Scenes.RunUntil polls a condition
 * within a frame budget. They cover switching levels to an entry point, the chapter timer across a
 * pause, how long a spoken word stays heard, and a checkpoint saved, restored and refused after
 * its bytes change.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Timers, entry points, words and checkpoints in the first level, reached as a player does from the front end.
public class Rules_LevelTests
{
	public Rules_LevelTests()
	{
		FrameLoop.Reset();
		InputManager.IgnorePlayerInput = false;
		Application.persistentDataPath = System.IO.Directory.CreateTempSubdirectory("rules").FullName;
		Scenes.BuildBoot();
		// The predicate is always true, so this only waits, up to 600 frames, for the game to
		// start.
		Assert.True(Scenes.StartNewGameFromMenu(() => true, 600));
	}

	static bool Playing()
	{
		return Scenes.AppState == App.eState.Playing;
	}

	static void RunFor(float fSeconds)
	{
		// The 0.001 margin keeps accumulated rounding in DeltaTime from adding one frame past the
		// span.
		for (float f = 0f; f < fSeconds - 0.001f; f += FrameLoop.DeltaTime)
		{
			FrameLoop.Step();
		}
	}

	[Fact]
	public void SwitchingLevelPlacesAbeAtTheEntryPointWithTheAskedId()
	{
		// An entry point kept across the load stands beside the level's own A.
		GameObject b = new GameObject("EntryPoint B");
		b.transform.position = new Vector3(6f, 0f, 0f);
		b.AddComponent<EntryPoint>().Id = EntryPoint.IdName.B;
		// Kept through the load, this B at x = 6 stands beside the level's own entry point A.
		UnityEngine.Object.DontDestroyOnLoad(b);

		App.getInstance().SwitchLevel(LevelList.ScriptedEventLevels.Zulag1_p1, EntryPoint.IdName.B, false, true);
		// Waiting for Loading first makes the later Playing check mean the reload finished, not
		// the state before the switch began.
		Assert.True(Scenes.RunUntil(() => Scenes.AppState == App.eState.Loading, 100));
		Assert.True(Scenes.RunUntil(Playing, 600));
		Assert.Equal(6f, App.abe.transform.position.x, 2);

		// An id no entry point has still loads the level, and places Abe at no other entry point.
		App.getInstance().SwitchLevel(LevelList.ScriptedEventLevels.Zulag1_p1, EntryPoint.IdName.C, false, true);
		Assert.True(Scenes.RunUntil(() => Scenes.AppState == App.eState.Loading, 100));
		Assert.True(Scenes.RunUntil(Playing, 600));
		Assert.NotEqual(6f, App.abe.transform.position.x, 2);
	}

	static float SavedChapterTime()
	{
		// StoreState copies the live App into its ObjectState, from which the RuptureFarms chapter
		// timer's duration is read.
		App.getInstance().StoreState();
		return ((App.AppObjectState)App.getInstance().ObjectState).m_cSavedChapterTimerRuptureFarms.m_savedCountDownDuration;
	}

	[Fact]
	public void TheChapterTimerLeavesOutTimePaused()
	{
		float fStart = SavedChapterTime();
		RunFor(1f);
		Scenes.Press(KeyCode.P);
		Assert.True(Scenes.RunUntil(() => Scenes.AppState == App.eState.Paused, 10));
		RunFor(2f);
		App.getInstance().unPauseGame();
		RunFor(1f);
		// 1 s running, 2 s paused, 1 s running: the saved duration grows by 2 s, checked to one
		// decimal place.
		Assert.Equal(2f, SavedChapterTime() - fStart, 1);
	}

	[Fact]
	public void AbesWordIsHeardForAQuarterSecondAfterHeSaysIt()
	{
		Scenes.Press(KeyCode.Alpha1);
		Assert.True(Scenes.RunUntil(() => Ear2.GetInstance().CheckWordFromTarget(Ear2.Word.AbeHello, App.abe.transform), 100));
		Assert.Contains(App.abe.transform, EventEar.GetInstance().GetEventSenders(EventEar.Event.AbeHello));
		// After 0.2 s the word is still heard; 0.1 s later, 0.3 s in all, it is gone and the event
		// ear lists no sender.
		RunFor(0.2f);
		Assert.True(Ear2.GetInstance().CheckWordFromTarget(Ear2.Word.AbeHello, App.abe.transform));
		RunFor(0.1f);
		Assert.False(Ear2.GetInstance().CheckWordFromTarget(Ear2.Word.AbeHello, App.abe.transform));
		Assert.Empty(EventEar.GetInstance().GetEventSenders(EventEar.Event.AbeHello));
	}

	static T MakeSaved<T>(string strName, int nID, Vector3 vecPos) where T : ScriptedObject
	{
		GameObject go = new GameObject(strName);
		// The object is built inactive and activated only once the Savable has its object and ID,
		// so code run on activation already sees both.
		go.SetActive(false);
		go.transform.position = vecPos;
		Savable cSavable = go.AddComponent<Savable>();
		T cObject = go.AddComponent<T>();
		cSavable.ObjectToSave = cObject;
		cSavable.ID = nID;
		go.SetActive(true);
		return cObject;
	}

	[Fact]
	public void ACheckpointLoadedFromItsFileRestoresObjectsAndRunningTimersUnlessItsBytesChanged()
	{
		RFCheckPoint cCheckPoint = MakeSaved<RFCheckPoint>("rf", 601, new Vector3(3f, 0f, 0f));
		FlashingAlarm cAlarm = MakeSaved<FlashingAlarm>("alarm", 602, new Vector3(4f, 0f, 0f));
		cAlarm.m_AlarmSoundStart = cAlarm.m_AlarmSoundStop = "";
		cAlarm.m_fAlarmDuration = 2f;
		FrameLoop.Step();
		cAlarm.AlarmActivate();
		// The save is taken 0.5 s into the 2 s alarm; the checkpoint is written, then committed a
		// frame later.
		RunFor(0.5f);
		SaveLoad cSaveLoad = App.SaveLoadSystem;
		cSaveLoad.SaveCheckpoint(App.abe.transform.position);
		FrameLoop.Step();
		cSaveLoad.CommitCheckpoint(true);

		// Past the 2 s the alarm is off and the checkpoint is moved, so the restart has both to
		// undo.
		RunFor(2f);
		Assert.False(cAlarm.m_on);
		cCheckPoint.transform.position = new Vector3(9f, 9f, 9f);
		cSaveLoad.LoadFile(false);
		cSaveLoad.restartCheckpoint();
		Assert.Equal(new Vector3(3f, 0f, 0f), cCheckPoint.transform.position);
		Assert.True(cAlarm.m_on);
		// The restored alarm runs out its remaining 1.5 s: still on after 1.3 s, off 0.3 s later.
		RunFor(1.3f);
		Assert.True(cAlarm.m_on);
		RunFor(0.3f);
		Assert.False(cAlarm.m_on);

		// A changed byte in the data, not in its CRC, fails the check too: here the x of the RF
		// checkpoint's position (3.0f), so the file still reads; nothing loads and the file goes.
		string strFile = System.IO.Path.Combine(Application.persistentDataPath, App.getInstance().m_strSaveFilePath);
		byte[] abFile = System.IO.File.ReadAllBytes(strFile);
		byte[] abPosition = new byte[] { 0, 0, 0x40, 0x40, 0, 0, 0, 0, 0, 0, 0, 0 };
		// First throws when the bytes are nowhere in the file, failing the test rather than
		// changing some other spot.
		int nAt = Enumerable.Range(0, abFile.Length - 12).First(i => abFile.AsSpan(i, 12).SequenceEqual(abPosition));
		abFile[nAt + 3] ^= 0x01;
		System.IO.File.WriteAllBytes(strFile, abFile);
		cSaveLoad.LoadFile(false);
		Assert.False(cSaveLoad.CanLoadCheckpoint());
		Assert.False(System.IO.File.Exists(strFile));
	}
}
