using UnityEngine;
using Xunit;

// J13: a trigger volume entered by the right actor runs its outputs on their receivers; one whose mask
// leaves that actor out does nothing.
public class JB_ScriptedEventTests
{
	public JB_ScriptedEventTests()
	{
		FrameLoop.Reset();
		JB_Level.NewDataPath();
	}

	[Fact]
	public void AbeEnteringAVolumeRunsItsOutputsAndAVolumeForSligsStaysQuiet()
	{
		string strPath = Application.persistentDataPath;
		Abe abe = JB_Level.StartNewGame(() =>
		{
			MusicSystem music = GameObject.Find("LevelSettings").GetComponent<MusicSystem>();
			ScriptedObject crate = JB_Level.Prop("Crate", 50, 4f);
			ScriptedObject lamp = JB_Level.Prop("Lamp", 51, 4f);
			ScriptedEvent sligs = JB_Level.Volume("SligsOnly", 1f, ScriptedEvent.ScriptedEventMask.Sligs);
			JB_Level.Output(sligs, ScriptedEvent.ScriptedEventMethod.Deactivate, lamp);
			JB_Level.Output(sligs, ScriptedEvent.ScriptedEventMethod.ChangeLevelMusic, music).Strings.AddRange(new string[] { "slig", "", "" });
			ScriptedEvent abes = JB_Level.Volume("AbeOnly", 1.5f, ScriptedEvent.ScriptedEventMask.Abe | ScriptedEvent.ScriptedEventMask.Elum);
			JB_Level.Output(abes, ScriptedEvent.ScriptedEventMethod.ChangeLevelMusic, music).Strings.AddRange(new string[] { "calm", "", "chase" });
			JB_Level.Output(abes, ScriptedEvent.ScriptedEventMethod.Deactivate, crate);
			JB_Level.Output(abes, ScriptedEvent.ScriptedEventMethod.CheckPoint);
			// Inputs other than the trigger ones come with no mask and run all the same.
			ScriptedObject sign = JB_Level.Prop("Sign", 52, 4f);
			ScriptedEvent entry = JB_Level.Volume("OnEntry", 9f, ScriptedEvent.ScriptedEventMask.Sligs);
			entry.ScriptedInputs[0].InputEvent = ScriptedEvent.ScriptedEventMethod.LevelLoaded;
			JB_Level.Output(entry, ScriptedEvent.ScriptedEventMethod.Deactivate, sign);
		});
		Assert.False(JB_Level.Find("Sign").activeSelf);
		MusicSystem cMusic = App.musicsystem;
		string strTense = cMusic.m_MusicGamePlayState[1];
		Assert.True(JB_Level.Find("Crate").activeSelf);

		Assert.True(JB_Level.PlaceAbeUntil(1.5f, () => cMusic.m_MusicGamePlayState[0] == "calm", 30));
		// An empty string keeps that music level's state.
		Assert.Equal(strTense, cMusic.m_MusicGamePlayState[1]);
		Assert.Equal("chase", cMusic.m_MusicGamePlayState[2]);
		Assert.False(JB_Level.Find("Crate").activeSelf);
		Assert.True(JB_Level.Find("Lamp").activeSelf);
		// The checkpoint is committed a second later, into the slot's file.
		Assert.True(Scenes.RunUntil(() => System.IO.File.Exists(System.IO.Path.Combine(strPath, "SaveSlot1.NnT")), 90));
		Assert.True(App.SaveLoadSystem.CanLoadCheckpoint());
	}
}
