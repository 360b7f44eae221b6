using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// For the level tests: a new game into Zulag1_p1 as from the front end, the level built by the host with the
// extra level objects a job needs, and those objects as a scene holds them (trigger volumes with their
// ScriptedEvent inputs and outputs, savable objects).
static class TestLevel
{
	public static string NewDataPath()
	{
		string strPath = Path.Combine(Path.GetTempPath(), "level-" + Guid.NewGuid().ToString("N"));
		Application.persistentDataPath = strPath;
		return strPath;
	}

	// The host's level with Abe, and the job's objects beside him.
	public static void Register(string strLevel, Action extras)
	{
		FrameLoop.RegisterScene(strLevel, () =>
		{
			Scenes.BuildFirstLevel();
			if (extras != null)
			{
				extras();
			}
		});
	}

	// Boots, starts a new game from the front end and plays until Abe stands in Zulag1_p1.
	public static Abe StartNewGame(Action extras = null)
	{
		Scenes.BuildBoot();
		Register(Scenes.FirstLevel, extras);
		Assert.True(Scenes.RunUntil(Scenes.FrontEndShows, 600));
		App.getInstance().StartNewGame();
		App.getInstance().TransitionFade();
		Assert.True(PlayingIn(Scenes.FirstLevel, 600));
		return App.abe;
	}

	public static bool PlayingIn(string strLevel, int nFrames)
	{
		return Scenes.RunUntil(() => Application.loadedLevelName == strLevel && Scenes.AppState == App.eState.Playing, nFrames);
	}

	// Puts Abe at x on his spline, as the game places him (entry points, respawns), and plays until the goal holds.
	public static bool PlaceAbeUntil(float x, Func<bool> goal, int nFrames)
	{
		App.abe.Teleport(new Vector3(x, 0f, 0f), App.abe.transform.rotation);
		return Scenes.RunUntil(goal, nFrames);
	}

	// Also finds an inactive object.
	public static GameObject Find(string strName)
	{
		return FrameLoop.AllGameObjects.FirstOrDefault(go => go.name == strName);
	}

	// A trigger box across the floor at x; its ScriptedEvent answers TriggerEnter by actors of the mask.
	public static ScriptedEvent Volume(string strName, float x, ScriptedEvent.ScriptedEventMask eMask)
	{
		GameObject go = new GameObject(strName);
		go.layer = PhysicsMasks.TriggerLayer;
		BoxCollider cBox = go.AddComponent<BoxCollider>();
		cBox.isTrigger = true;
		cBox.size = new Vector3(1f, 4f, 4f);
		go.transform.position = new Vector3(x, 1f, 0f);
		ScriptedEvent cEvent = go.AddComponent<ScriptedEvent>();
		cEvent.ScriptedInputs[0].InputEvent = ScriptedEvent.ScriptedEventMethod.TriggerEnter;
		cEvent.ScriptedInputs[0].InputMask = eMask;
		cEvent.ScriptedInputs[0].ScriptedOutputs.Clear();
		return cEvent;
	}

	// An output of the event's first input: the method sent to target (App when null) with its parameters.
	public static ScriptedEvent.ScriptedInput.ScriptedOutput Output(ScriptedEvent cEvent, ScriptedEvent.ScriptedEventMethod eMethod, Component target = null, params byte[] abBytes)
	{
		ScriptedEvent.ScriptedInput.ScriptedOutput cOutput = new ScriptedEvent.ScriptedInput.ScriptedOutput();
		cOutput.OutputEvent = eMethod;
		cOutput.OutputTransform = target == null ? null : target.transform;
		cOutput.Bytes.AddRange(abBytes);
		cEvent.ScriptedInputs[0].ScriptedOutputs.Add(cOutput);
		return cOutput;
	}

	// A plain savable scripted object, as a level's crates and props are.
	public static ScriptedObject Prop(string strName, int nID, float x)
	{
		GameObject go = new GameObject(strName);
		go.transform.position = new Vector3(x, 0.5f, 1f);
		global::Savable cSavable = go.AddComponent<global::Savable>();
		ScriptedObject cObject = go.AddComponent<ScriptedObject>();
		cSavable.ObjectToSave = cObject;
		cSavable.ID = nID;
		return cObject;
	}
}
