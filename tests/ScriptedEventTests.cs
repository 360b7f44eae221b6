using UnityEngine;
using Xunit;

// A trigger volume entered by the right actor runs its outputs on their receivers; one whose mask
// leaves that actor out does nothing.
public class ScriptedEventTests
{
	public ScriptedEventTests()
	{
		FrameLoop.Reset();
		TestLevel.NewDataPath();
	}

	[Fact]
	public void AbeEnteringAVolumeRunsItsOutputsAndAVolumeForSligsStaysQuiet()
	{
		string strPath = Application.persistentDataPath;
		Abe abe = TestLevel.StartNewGame(() =>
		{
			MusicSystem music = GameObject.Find("LevelSettings").GetComponent<MusicSystem>();
			ScriptedObject crate = TestLevel.Prop("Crate", 50, 4f);
			ScriptedObject lamp = TestLevel.Prop("Lamp", 51, 4f);
			ScriptedEvent sligs = TestLevel.Volume("SligsOnly", 1f, ScriptedEvent.ScriptedEventMask.Sligs);
			TestLevel.Output(sligs, ScriptedEvent.ScriptedEventMethod.Deactivate, lamp);
			TestLevel.Output(sligs, ScriptedEvent.ScriptedEventMethod.ChangeLevelMusic, music).Strings.AddRange(new string[] { "slig", "", "" });
			ScriptedEvent abes = TestLevel.Volume("AbeOnly", 1.5f, ScriptedEvent.ScriptedEventMask.Abe | ScriptedEvent.ScriptedEventMask.Elum);
			TestLevel.Output(abes, ScriptedEvent.ScriptedEventMethod.ChangeLevelMusic, music).Strings.AddRange(new string[] { "calm", "", "chase" });
			TestLevel.Output(abes, ScriptedEvent.ScriptedEventMethod.Deactivate, crate);
			TestLevel.Output(abes, ScriptedEvent.ScriptedEventMethod.CheckPoint);
			// Inputs other than the trigger ones come with no mask and run all the same.
			ScriptedObject sign = TestLevel.Prop("Sign", 52, 4f);
			ScriptedEvent entry = TestLevel.Volume("OnEntry", 9f, ScriptedEvent.ScriptedEventMask.Sligs);
			entry.ScriptedInputs[0].InputEvent = ScriptedEvent.ScriptedEventMethod.LevelLoaded;
			TestLevel.Output(entry, ScriptedEvent.ScriptedEventMethod.Deactivate, sign);
		});
		Assert.False(TestLevel.Find("Sign").activeSelf);
		MusicSystem cMusic = App.musicsystem;
		string strTense = cMusic.m_MusicGamePlayState[1];
		Assert.True(TestLevel.Find("Crate").activeSelf);

		Assert.True(TestLevel.PlaceAbeUntil(1.5f, () => cMusic.m_MusicGamePlayState[0] == "calm", 30));
		// An empty string keeps that music level's state.
		Assert.Equal(strTense, cMusic.m_MusicGamePlayState[1]);
		Assert.Equal("chase", cMusic.m_MusicGamePlayState[2]);
		Assert.False(TestLevel.Find("Crate").activeSelf);
		Assert.True(TestLevel.Find("Lamp").activeSelf);
		// The checkpoint is committed a second later, into the slot's file.
		Assert.True(Scenes.RunUntil(() => System.IO.File.Exists(System.IO.Path.Combine(strPath, "SaveSlot1.NnT")), 90));
		Assert.True(App.SaveLoadSystem.CanLoadCheckpoint());
	}
}
