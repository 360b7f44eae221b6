using System.Collections.Generic;
using UnityEngine;
using Xunit;

// In the first level the music system follows the level's scripted music events, creatures
// near Abe and the nest chase; sound triggers and volume modifiers reach the sound engine.
public class AudioTests
{
	public AudioTests()
	{
		AkSoundEngine.StandInPostedEvents.Clear();
		CreatureLevel.Level();
	}

	static List<string> Posted(GameObject on)
	{
		List<string> lst = new List<string>();
		foreach (KeyValuePair<string, GameObject> posted in AkSoundEngine.StandInPostedEvents)
		{
			if (posted.Value == on)
			{
				lst.Add(posted.Key);
			}
		}
		AkSoundEngine.StandInPostedEvents.Clear();
		return lst;
	}

	static ScriptedEvent.ScriptedInput.ScriptedOutput Output(ScriptedEvent.ScriptedEventMethod method, Transform to, params string[] strings)
	{
		ScriptedEvent.ScriptedInput.ScriptedOutput output = new ScriptedEvent.ScriptedInput.ScriptedOutput();
		output.OutputEvent = method;
		output.OutputTransform = to;
		output.Strings.AddRange(strings);
		return output;
	}

	static void SetEvent(MusicSystem music, MusicSystem.eMusicEvent e, string state, float distance, float priority)
	{
		music.m_MusicEventStates[(int)e] = state;
		music.m_MusicEventDistance[(int)e] = distance;
		music.m_MusicEventPriorities[(int)e] = priority;
	}

	[Fact]
	public void MusicFollowsTheLevelsEventsAndCreaturesNearAbe()
	{
		MusicSystem music = App.musicsystem;
		GameObject on = music.gameObject;
		music.m_MusicGamePlayDuration = new float[] { 60f, 60f, 60f };
		SetEvent(music, MusicSystem.eMusicEvent.SligPatrol, "Set_state_slig", 20f, 50f);

		AkSoundEngine.StandInPostedEvents.Clear();
		// Abe stands in a trigger that changes the level's music and sounds the alarm once.
		GameObject trigger = new GameObject("MusicTrigger");
		trigger.transform.position = App.abe.transform.position;
		trigger.AddComponent<BoxCollider>().isTrigger = true;
		ScriptedEvent scripted = trigger.AddComponent<ScriptedEvent>();
		ScriptedEvent.ScriptedInput input = scripted.ScriptedInputs[0];
		input.InputEvent = ScriptedEvent.ScriptedEventMethod.TriggerEnter;
		input.ScriptedOutputs.Clear();
		input.ScriptedOutputs.Add(Output(ScriptedEvent.ScriptedEventMethod.ChangeLevelMusic, music.transform, "Set_state_calm", "Set_state_tense", "Set_state_action"));
		input.ScriptedOutputs.Add(Output(ScriptedEvent.ScriptedEventMethod.TriggerSoundEventOneShot, music.transform, "Play_alarm"));
		CreatureLevel.Step(3);
		Assert.Equal(new string[] { null, "Play_music_zulag1", "Set_state_calm", "Play_alarm" }, Posted(on));
		scripted.Input(ScriptedEvent.ScriptedEventMethod.TriggerEnter, (ScriptedEvent.ScriptedEventMask)int.MaxValue);
		CreatureLevel.Step(1);
		Assert.DoesNotContain("Play_alarm", Posted(on));

		// A Slig patrolling beyond its distance is not heard; one near Abe takes over the music,
		// which goes back to the top gameplay level once it is no longer heard.
		Transform slig = new GameObject("Slig").transform;
		slig.position = App.abe.transform.position + new Vector3(30f, 0f, 0f);
		music.PostMusicEvent(MusicSystem.eMusicEvent.SligPatrol, slig);
		Assert.Empty(Posted(on));
		slig.position = App.abe.transform.position + new Vector3(8f, 0f, 0f);
		music.PostMusicEvent(MusicSystem.eMusicEvent.SligPatrol, slig);
		Assert.Equal(new string[] { "Set_state_slig" }, Posted(on));
		CreatureLevel.Step((int)(music.mMinimumEventTime / FrameLoop.DeltaTime) + 2);
		Assert.Equal(new string[] { "Set_state_action" }, Posted(on));
	}

	[Fact]
	public void InTheNestChaseOnlyCreatureAttacksAndIdlesMoveTheMusic()
	{
		FrameLoop.RegisterScene("ParaNest_Chase", Scenes.BuildFirstLevel);
		App.getInstance().SwitchLevel(LevelList.ScriptedEventLevels.ParaNest_Chase, EntryPoint.IdName.A);
		App.getInstance().TransitionFade();
		Assert.True(Scenes.RunUntil(() => Application.loadedLevelName == "ParaNest_Chase" && Scenes.AppState == App.eState.Playing, 600));
		MusicSystem music = App.musicsystem;
		GameObject on = music.gameObject;
		SetEvent(music, MusicSystem.eMusicEvent.SligPatrol, "Set_state_slig", 20f, 50f);
		SetEvent(music, MusicSystem.eMusicEvent.CreatureAttack, "Set_state_attack", 20f, 60f);
		Posted(on);
		// The gameplay levels neither run down with time nor rise when asked; a Slig near Abe is not heard.
		CreatureLevel.Step(5);
		music.GamePlayLevelUp();
		Transform creature = new GameObject("Paramite").transform;
		creature.position = App.abe.transform.position + new Vector3(3f, 0f, 0f);
		music.PostMusicEvent(MusicSystem.eMusicEvent.SligPatrol, creature);
		Assert.Empty(Posted(on));
		music.PostMusicEvent(MusicSystem.eMusicEvent.CreatureAttack, creature);
		Assert.Equal(new string[] { "Set_state_attack" }, Posted(on));
	}

	[Fact]
	public void SoundTriggersAndVolumeModifiersReachTheSoundEngine()
	{
		Transform abe = App.abe.transform;
		GameObject go = new GameObject("SoundTrigger");
		go.SetActive(false);
		go.transform.position = abe.position;
		go.AddComponent<BoxCollider>().isTrigger = true;
		SoundTrigger trigger = go.AddComponent<SoundTrigger>();
		trigger.characterMask = Character.Types.Abe;
		trigger.onceOnly = true;
		trigger.leftSoundEvent = "Play_wind_left";
		trigger.rightSoundEvent = "Play_wind_right";
		go.AddComponent<SoundVolumeModifier>().m_fVolumeModifer = 0.5f;
		go.SetActive(true);
		CreatureLevel.Step(2);
		Assert.Equal(0.5f, AkSoundEngine.StandInAttenuationScalingFactors[go]);

		// Abe leaves it facing right, comes back and leaves again: the right sound plays once.
		for (int i = 0; i < 2; i++)
		{
			App.abe.Teleport(abe.position + new Vector3(5f, 0f, 0f), abe.rotation);
			CreatureLevel.Step(2);
			App.abe.Teleport(go.transform.position, abe.rotation);
			CreatureLevel.Step(2);
		}
		Assert.Equal(new string[] { "Play_wind_right" }, Posted(go));
	}
}
