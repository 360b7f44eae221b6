using UnityEngine;
using Xunit;

// Mudokon slaves and natives beside Abe in the first level, and a native map, run by the frame loop.
public class MudokonTests
{
	public MudokonTests()
	{
		FrameLoop.Reset();
	}

	static MudokonSlave Slave(float x, float yaw, int nID)
	{
		MudokonSlave slave = CreatureLevel.Creature<MudokonSlave>(x, yaw);
		slave.ID = nID;
		slave.gameObject.SetActive(true);
		return slave;
	}

	[Fact]
	public void WorkingSlavesAnswerAbesHelloAndAKilledOneIsCounted()
	{
		CreatureLevel.Level();
		MudokonSlave worker = Slave(4f, -90f, 1);
		MudokonSlave victim = Slave(-4f, 90f, 2);
		Slig slig = CreatureLevel.Slig(-12f, 90f, Slig.InitialStates.Sleep);
		slig.gameObject.SetActive(true);
		CreatureLevel.Step(3);
		Assert.Equal(JAWStateMachine.SMStates.MudokonSlaveCleanFloor, worker.m_eCurrentState);

		// Hello (gamespeak slot 1): the workers stop scrubbing and stand to answer and follow; standing up is their
		// animation (art, not here), after which the answer and the following come.
		CreatureLevel.Press(KeyCode.Alpha1);
		CreatureLevel.Step(3);
		Assert.Equal(JAWStateMachine.SMStates.MudokonSlaveBrainlessUncrouch, worker.m_eCurrentState);

		// A Slig's shot kills the other; the level's tally counts it once, however often the body is hit.
		int nKilled = App.getInstance().MudokonsKilled;
		Messenger.SendMessage(new TakeDamageMessage(TakeDamageMessage.Types.Shot, 100, 0f, slig.transform), victim.transform);
		CreatureLevel.Step(1);
		Messenger.SendMessage(new TakeDamageMessage(TakeDamageMessage.Types.Shot, 100, 0f, slig.transform), victim.transform);
		CreatureLevel.Step(1);
		Assert.True(victim.Dead);
		Assert.Equal(App.MudokonState.Killed, App.getInstance().GetMudokonState(2));
		Assert.Equal(nKilled + 1, App.getInstance().MudokonsKilled);
		Assert.Equal(App.MudokonState.Present, App.getInstance().GetMudokonState(1));
	}

	static MudokonNative Native(float x, float fTriggerWidth)
	{
		GameObject group = new GameObject("Natives");
		group.SetActive(false);
		MudokonNative native = CreatureLevel.Creature<MudokonNative>(x, -90f);
		native.transform.parent = group.transform;
		native.m_cSlingShot = CreatureLevel.Kid("SlingShot", native.gameObject).transform;
		native.trigger = MudokonNative.TriggerType.SimonSays;
		native.gameObject.SetActive(true);
		GameObject area = CreatureLevel.Kid("InteractionTrigger", group);
		area.transform.position = new Vector3(x, 1f, 0f);
		area.layer = PhysicsMasks.TriggerLayer;
		BoxCollider box = area.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(fTriggerWidth, 2f, 2f);
		area.AddComponent<MudokonNativeInteractionTrigger>();
		group.SetActive(true);
		return native;
	}

	[Fact]
	public void ANativeGreetsAbeWhenHeComesNear()
	{
		CreatureLevel.Level();
		MudokonNative near = Native(3f, 8f);
		MudokonNative away = Native(12f, 2f);
		CreatureLevel.Step(5);
		// Abe stands inside the first native's area: it greets him and waits, through its greeting animation (art,
		// not here), for his answer; the other, with Abe outside its area, stays idle.
		Assert.True(near.m_abeNearby);
		Assert.Equal(JAWStateMachine.SMStates.MudokonNativeGamespeakHello, near.m_eCurrentState);
		Assert.True(near.Animator.GetBool("tHello"));
		Assert.Equal(JAWStateMachine.SMStates.MudokonNativeIdle, away.m_eCurrentState);
	}

	static NativeMapMarble Marble(NativeMapController map, int nTrial)
	{
		GameObject go = CreatureLevel.Kid("Marble" + nTrial, map.gameObject);
		go.transform.position = new Vector3(nTrial * 2f, 0f, 20f);
		NativeMapMarble marble = go.AddComponent<NativeMapMarble>();
		marble.m_cNativeMapController = map;
		marble.m_iTrialNumber = nTrial;
		marble.m_cMarble = CreatureLevel.Kid("Marble", go).transform;
		marble.m_cSelector = CreatureLevel.Kid("Selector", go).transform;
		marble.m_cLookAtTransform = CreatureLevel.Kid("LookAt", go).transform;
		marble.m_cLookAtTransform.localPosition = new Vector3(0f, 5f, 0f);
		marble.m_cMapSectionAnimator = go.AddComponent<Animator>();
		App.getInstance().m_lstParaHubTrials[nTrial - 1] = true;
		return marble;
	}

	[Fact]
	public void TheNativeMapMovesBetweenMarblesAndOpensTheChosenTrial()
	{
		CreatureLevel.Level();
		Input.SetJoystickNames(new string[] { "Gamepad" });
		GameObject go = new GameObject("NativeMap");
		go.SetActive(false);
		NativeMapController map = go.AddComponent<NativeMapController>();
		map.m_eLocation = NativeMapController.location.Paramonia;
		map.m_cCamera = CreatureLevel.Kid("MapCamera", go).AddComponent<Camera>();
		map.m_cAnimator = go.AddComponent<Animator>();
		map.m_cLookAtTransformHub = CreatureLevel.Kid("HubLookAt", go).transform;
		map.m_cLookAtTransformHub.position = new Vector3(4f, 8f, 20f);
		NativeMapMarble first = Marble(map, 1);
		NativeMapMarble second = Marble(map, 2);
		first.m_cRightInputMarble = second;
		second.m_cLeftInputMarble = first;
		map.m_cStartSelected = first;
		go.SetActive(true);
		CreatureLevel.Step(1);

		// The level's ScriptedEvent output opens the map; input is taken once the entry animation has played.
		go.SendMessage("EnterMapScreen");
		Assert.True(Scenes.RunUntil(() => map.CanLeaveMap() && !map.m_cAnimator.enabled, 60));
		Assert.True(first.m_cSelector.gameObject.activeSelf);
		// Up leads nowhere from the first marble; right moves the selection to the second.
		Input.SetKey(KeyCode.UpArrow, true);
		CreatureLevel.Step(1);
		Input.SetKey(KeyCode.UpArrow, false);
		Assert.True(first.m_cSelector.gameObject.activeSelf);
		Input.SetKey(KeyCode.RightArrow, true);
		CreatureLevel.Step(1);
		Input.SetKey(KeyCode.RightArrow, false);
		Assert.False(first.m_cSelector.gameObject.activeSelf);
		Assert.True(second.m_cSelector.gameObject.activeSelf);

		// Accept flies the camera to that marble's trial, back returns to the hub.
		CreatureLevel.Press(KeyCode.Return);
		Assert.Equal(Animator.StringToHash("ParaTemple Forward.TM_PT_Trial2"), map.m_cAnimator.GetCurrentAnimatorStateInfo(0).nameHash);
		Assert.Equal(Animator.StringToHash("Base Layer.Native_Map_Moving_Up"), second.m_cMapSectionAnimator.GetCurrentAnimatorStateInfo(0).nameHash);
		Assert.False(map.CanLeaveMap());
		Assert.True(Scenes.RunUntil(() => !map.m_cAnimator.enabled, 60));
		CreatureLevel.Press(KeyCode.Escape);
		Assert.Equal(Animator.StringToHash("ParaTemple Backward.TM_PT_Trial2Back"), map.m_cAnimator.GetCurrentAnimatorStateInfo(0).nameHash);
		Assert.True(Scenes.RunUntil(() => map.CanLeaveMap(), 60));
	}
}
