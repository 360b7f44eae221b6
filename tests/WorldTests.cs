/*
 * Each test builds one kind of world object beside Abe in the first level out of plain GameObjects
 * and components, then drives it with held or pressed keys, ScriptedEvents and frame steps, and
 * checks states, animator parameters and posted sound events. Make, Box and Zone build the
 * objects, Set writes inspector fields the classes keep private, and Wire and Send connect a
 * ScriptedEvent input to an output on a target. MakePad gives the tests a probe: its "PadDown"
 * shows whether a wired event fired. Most objects are built inactive and switched on last, so
 * their fields are set before the components' Awake and OnEnable run.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// World objects beside Abe in the first level, worked through Abe's input, triggers and ScriptedEvents.
// The clips are art and not here: where Abe's code waits for a clip's state (a door, a button, a well), the test
// moves his animator there once, standing in for that clip, and a clip's animation event is sent as the engine
// sends it: as a message to the animated object.
public class WorldTests
{
	/// <summary>
	/// Every test starts here: statics reset, sound log cleared, a fresh data folder, then boot and
	/// a new game through the menu, so each test body begins with App.abe playing in the first
	/// level. A failed start fails the assert here, before the test body runs.
	/// </summary>
	public WorldTests()
	{
		FrameLoop.Reset();
		// Cleared before the boot, so the list later holds only what this test's boot and play
		// posted; the Contains and FindAll checks on it can't match an earlier test's sounds.
		AkSoundEngine.StandInPostedEvents.Clear();
		// A new temporary folder per test, so settings or saves written by one test are never read
		// by the next.
		Application.persistentDataPath = System.IO.Directory.CreateTempSubdirectory("world-").FullName;
		Scenes.BuildBoot();
		Assert.True(Scenes.StartNewGameFromMenu(() => true, 600));
	}

	/// <summary>
	/// The parent is set before the position, so position is always in world space whatever the
	/// parent is; callers pass world points such as position + Vector3.forward.
	/// </summary>
	static GameObject Make(string name, Vector3 position, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = position;
		return go;
	}

	/// <summary>
	/// Always a trigger, so it only reports overlaps; the lift's deck, which must carry Abe, is
	/// made with a plain BoxCollider instead.
	/// </summary>
	static BoxCollider Box(GameObject go, Vector3 size)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = true;
		return box;
	}

	/// <summary>
	/// The zone is sized only through its uniform localScale: size 6 gives a scale of (6, 6, 6)
	/// under the given parent.
	/// </summary>
	static OOBB Zone(string name, Vector3 position, float size, Transform parent)
	{
		GameObject go = Make(name, position, parent);
		go.transform.localScale = Vector3.one * size;
		return go.AddComponent<OOBB>();
	}

	// An inspector field the class keeps private.
	static void Set(object target, string field, object value)
	{
		// GetField with NonPublic finds no private field declared on a base class, so the loop
		// climbs BaseType until a class in the chain declares the name. A name no class declares
		// runs type to null past System.Object, and the next GetField call throws.
		System.Type type = target.GetType();
		while (type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public) == null)
		{
			type = type.BaseType;
		}
		type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
	}

	// A ScriptedEvent on go whose input sends output to target (App when null), with bytes when given.
	static ScriptedEvent Wire(GameObject go, ScriptedEvent.ScriptedEventMethod input, ScriptedEvent.ScriptedEventMethod output, Component target, params byte[] bytes)
	{
		// Reuses the object's ScriptedEvent so several Wire calls on one object share it. The last
		// input is filled in only while its input event and first output event are both still 0,
		// as on a newly added component; otherwise a new input is appended. It relies on
		// ScriptedInputs having at least one input and on each input having an output at index 0.
		ScriptedEvent cEvent = go.GetComponent<ScriptedEvent>() ?? go.AddComponent<ScriptedEvent>();
		ScriptedEvent.ScriptedInput cInput = cEvent.ScriptedInputs[cEvent.ScriptedInputs.Count - 1];
		if (cInput.ScriptedOutputs[0].OutputEvent != 0 || cInput.InputEvent != 0)
		{
			cInput = new ScriptedEvent.ScriptedInput();
			cEvent.ScriptedInputs.Add(cInput);
		}
		cInput.InputEvent = input;
		cInput.ScriptedOutputs[0].OutputEvent = output;
		cInput.ScriptedOutputs[0].OutputTransform = target == null ? null : target.transform;
		// Parameters the output carries, for example the level and entry point for SwitchLevel, or
		// the station index for ElevatorMoveToStation.
		cInput.ScriptedOutputs[0].Bytes.AddRange(bytes);
		return cEvent;
	}

	// A level trigger that Abe set off: its TriggerEnter sends output to target.
	static void Send(ScriptedEvent.ScriptedEventMethod output, Component target, params byte[] bytes)
	{
		// A new trigger object on every call, named after the output; the Input call plays the
		// part of Abe entering it. The one frame after it lets the target act on the message, so
		// callers assert straight after Send, as with the door's bOpen. These trigger objects stay
		// in the scene for the rest of the test.
		Wire(new GameObject("Trigger " + output), ScriptedEvent.ScriptedEventMethod.TriggerEnter, output, target, bytes).Input(ScriptedEvent.ScriptedEventMethod.TriggerEnter, ScriptedEvent.ScriptedEventMask.Abe);
		FrameLoop.Step();
	}

	/// <summary>
	/// Runs frames + 1 steps in all: the key is seen down for frames steps, and the final step lets
	/// the game see it released. Hold(KeyCode.E, 1) is two frames.
	/// </summary>
	static void Hold(KeyCode key, int frames)
	{
		Input.SetKey(key, true);
		for (int i = 0; i < frames; i++)
		{
			FrameLoop.Step();
		}
		Input.SetKey(key, false);
		FrameLoop.Step();
	}

	// Down for one frame, then up again (no frame run after).
	static void Press(KeyCode key)
	{
		// Asserts right after Press read the game as it stands after the frame in which the key
		// went down; the release is only seen by the next step.
		Input.SetKey(key, true);
		FrameLoop.Step();
		Input.SetKey(key, false);
	}

	static void Steps(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			FrameLoop.Step();
		}
	}

	/// <summary>
	/// Compares by the state enum's name, so asserts can read as state names such as "AbeIdle".
	/// </summary>
	static string AbeState()
	{
		return App.abe.m_eCurrentState.ToString();
	}

	// A pressure pad: what a wired event presses shows in its animator's "PadDown".
	static Animator MakePad()
	{
		// Placed at x = 5, away from Abe at the origin, so nothing but a wired StartEvent or
		// StopEvent changes its "PadDown".
		GameObject pad = Make("Pad", new Vector3(5f, 0f, 0f));
		Animator animator = pad.AddComponent<Animator>();
		pad.AddComponent<PressurePad>();
		return animator;
	}

	/// <summary>
	/// The door's trigger child is 1 by 2 by 2 and centred on the door, so a door at the origin
	/// already holds Abe; its To marker stands one unit along +z from the door, its From marker on
	/// it.
	/// </summary>
	static Door MakeDoor(string name, Vector3 position)
	{
		GameObject go = Make(name, position);
		go.AddComponent<Animator>();
		Door door = go.AddComponent<Door>();
		door.ToDoorMatchTargetPosition = Make("To", position + Vector3.forward, go.transform).transform;
		door.FromDoorPosition = Make("From", position, go.transform).transform;
		Box(Make("Trigger", position, go.transform), new Vector3(1f, 2f, 2f)).gameObject.AddComponent<DoorTrigger>();
		return door;
	}

	[Fact]
	public void AbeGoesThroughAnOpenDoorIntoTheNextLevelAndOutOfItsEntryDoor()
	{
		// The next level holds its own Door B at x = 6, marked as entry point B; the two bytes
		// wired onto Door A below pick this level and that entry point.
		FrameLoop.RegisterScene("Zulag1_p2_1", () =>
		{
			Scenes.BuildFirstLevel();
			Door entry = MakeDoor("Door B", new Vector3(6f, 0f, 0f));
			entry.gameObject.AddComponent<EntryPoint>().Id = EntryPoint.IdName.B;
		});
		Door door = MakeDoor("Door A", Vector3.zero);
		// Open, so pressing E takes Abe into it rather than leaving him standing.
		door.Open = true;
		Wire(door.gameObject, ScriptedEvent.ScriptedEventMethod.DoorEnter, ScriptedEvent.ScriptedEventMethod.SwitchLevel, null, (byte)LevelList.ScriptedEventLevels.Zulag1_p2_1, (byte)EntryPoint.IdName.B);
		// A frame first, so the door trigger has registered Abe before E goes down.
		FrameLoop.Step();
		Hold(KeyCode.E, 1);
		Assert.Equal("AbeToDoorRight", AbeState());
		Assert.Equal(Character.States.EnterDoor, App.abe.State);
		Assert.Same(door, App.abe.CurDoor);
		// The clip of walking in has played to its end.
		App.abe.Animator.CrossFade("Door.To Door Right", 0f, 0, 1f);
		// Up to 300 frames for the level to load and the game to reach its Playing state.
		Assert.True(Scenes.RunUntil(() => Application.loadedLevelName == "Zulag1_p2_1" && Scenes.AppState == App.eState.Playing, 300));
		Assert.True(Scenes.RunUntil(() => AbeState() == "AbeIdle", 60));
		// He comes out at Door B, within 0.2 of x = 6; the failure message reports Abe's state.
		Assert.True(Vector3.Distance(new Vector3(6f, 0f, 0f), App.abe.transform.position) < 0.2f, Scenes.AbeState());
	}

	[Fact]
	public void LockedDoorsStayShutWhileHatchesAndSidewaysDoorsTakeAbeThrough()
	{
		// Locked and shut from the start: the DoorOpen sent below is ignored, and E gives the
		// state Abe takes when he has nothing he can use.
		Door door = MakeDoor("Locked", Vector3.zero);
		door.InitialState = Door.DoorState.Closed;
		door.Locked = true;
		FrameLoop.Step();
		Send(ScriptedEvent.ScriptedEventMethod.DoorOpen, door);
		Press(KeyCode.E);
		Assert.False(door.Animator.GetBool("bOpen"));
		Assert.Equal("AbeStoodNoAmmo", AbeState());
		// Unlocked first, then opened: the same DoorOpen now sets bOpen.
		Send(ScriptedEvent.ScriptedEventMethod.DoorUnlock, door);
		Send(ScriptedEvent.ScriptedEventMethod.DoorOpen, door);
		Assert.True(door.Animator.GetBool("bOpen"));

		// Abe is in the trigger of a sideways door the frame it appears: he comes out at its exit door, whose
		// own trigger doesn't send him back.
		SidewaysDoor exit = Make("Sideways B", new Vector3(8f, 0f, 0f)).AddComponent<SidewaysDoor>();
		Box(exit.gameObject, new Vector3(1f, 2f, 2f));
		exit.ToDoorPosition = Make("To", new Vector3(8f, 0f, 0f), exit.transform).transform;
		exit.ToDoorPosition.rotation = Quaternion.LookRotation(Vector3.right);
		SidewaysDoor sideways = Make("Sideways A", Vector3.zero).AddComponent<SidewaysDoor>();
		Box(sideways.gameObject, new Vector3(1f, 2f, 2f));
		sideways.ExitDoor = exit;
		// One frame is enough for the trigger of the entrance at x = 0 to take Abe.
		FrameLoop.Step();
		Assert.Equal(Character.States.ExitSidewaysDoor, App.abe.State);
		Assert.True(Scenes.RunUntil(() => AbeState() == "AbeIdle", 200));
		Assert.False(App.abe.hidden);
		// Checked to one decimal place against the exit at x = 8.
		Assert.Equal(8f, App.abe.transform.position.x, 1);

		// The hatch stands at x = 8.3 with a 2 by 2 by 2 box, so Abe, now at x = 8, is inside it;
		// all four of its markers point at its own transform.
		Animator pad = MakePad();
		GameObject go = Make("Hatch", new Vector3(8.3f, 0f, 0f));
		go.AddComponent<Animator>();
		Box(go, new Vector3(2f, 2f, 2f));
		Hatch hatch = go.AddComponent<Hatch>();
		hatch.m_cHatchTarget = hatch.m_cHatchIK = hatch.m_cLeftMarker = hatch.m_cRightMarker = go.transform;
		Wire(go, ScriptedEvent.ScriptedEventMethod.HatchEntered, ScriptedEvent.ScriptedEventMethod.StartEvent, pad);
		// Two frames let the hatch's box register Abe before E is pressed.
		Steps(2);
		Press(KeyCode.E);
		Assert.Equal("AbeHatchRight", AbeState());
		Assert.True(hatch.Animator.GetBool("tOpen"));
		// Abe's clip of climbing in has played to its end.
		App.abe.Animator.CrossFade("Hatch.Hatch Right", 0f, 0, 1f);
		// After the climbing clip ends, three frames carry its HatchEntered output to the pad.
		Steps(3);
		Assert.True(pad.GetBool("PadDown"));
	}

	static ElectricGate MakeGate(Vector3 position, bool on)
	{
		// Built inactive so the zap child's private damage type and amount (100) are set before
		// the gate and its trigger come alive.
		GameObject go = Make("Gate", position);
		go.SetActive(false);
		ElectricGate gate = go.AddComponent<ElectricGate>();
		gate.Enabled = on;
		DamageTrigger zap = Make("Zap", position, go.transform).AddComponent<DamageTrigger>();
		Box(zap.gameObject, new Vector3(1f, 2f, 2f));
		Set(zap, "m_eDamageType", TakeDamageMessage.Types.Zap);
		Set(zap, "m_nDamageAmount", 100);
		go.SetActive(true);
		return gate;
	}

	[Fact]
	public void PullingALeverSendsItsEventOnlyWhileItIsEnabled()
	{
		// An enabled gate at x = 10, well away from Abe, so only the lever's event can change it.
		ElectricGate gate = MakeGate(new Vector3(10f, 0f, 0f), true);
		GameObject go = Make("Lever", new Vector3(0.5f, 0f, 0f));
		go.AddComponent<Animator>();
		Lever lever = go.AddComponent<Lever>();
		// Both IK markers point at the lever itself, and its trigger child at the origin is 2
		// wide, so Abe stands in it.
		lever.m_cAbeLeftIK = lever.m_cAbeRightIK = go.transform;
		Wire(go, ScriptedEvent.ScriptedEventMethod.LeverPulled, ScriptedEvent.ScriptedEventMethod.ElectricGateDisable, gate);
		Box(Make("Trigger", Vector3.zero, go.transform), new Vector3(2f, 2f, 2f)).gameObject.AddComponent<LeverTrigger>().m_cLever = lever;
		FrameLoop.Step();
		Press(KeyCode.E);
		Assert.Equal("AbeLeverRight", AbeState());
		Assert.Equal(JAWStateMachine.SMStates.LeverPullLeftAbe, lever.m_eCurrentState);
		// The pull is also recorded with the EventEar.
		Assert.True(EventEar.GetInstance().CheckEvent(EventEar.Event.LeverPulled));
		// The lever's clip reaches its event; a lever not enabled in the level sends nothing.
		lever.SendMessage("LeverPulled");
		Steps(2);
		// The clip's event came while the lever was not yet enabled, so the gate is still on.
		Assert.True(gate.Enabled);
		// After LeverEnable, the same clip event sends ElectricGateDisable; the gate and its
		// damage trigger both switch off.
		Send(ScriptedEvent.ScriptedEventMethod.LeverEnable, lever);
		lever.SendMessage("LeverPulled");
		Steps(2);
		Assert.False(gate.Enabled);
		Assert.False(gate.m_cDamageTrigger.Enabled);
	}

	[Fact]
	public void ARingPullPressesThePadItIsWiredTo()
	{
		Animator pad = MakePad();
		// Enabled and placed at x = 0.3 with a trigger child 2 wide at the origin, so UpArrow
		// reaches it.
		GameObject go = Make("Ring", new Vector3(0.3f, 0f, 0f));
		go.AddComponent<Animator>();
		RingPull ring = go.AddComponent<RingPull>();
		ring.Enabled = true;
		ring.TargetMatchLocation = go.transform;
		Wire(go, ScriptedEvent.ScriptedEventMethod.LeverPulled, ScriptedEvent.ScriptedEventMethod.StartEvent, pad);
		Box(Make("Trigger", Vector3.zero, go.transform), new Vector3(2f, 2f, 2f)).gameObject.AddComponent<RingPullTrigger>().m_cRingPull = ring;
		FrameLoop.Step();
		Press(KeyCode.UpArrow);
		Assert.Equal("AbeRingPull", AbeState());
		// Abe's clip pulls the ring, then the ring's clip reaches its event.
		App.abe.SendMessage("PullRingPull");
		// One frame for the ring to answer the pull before its own clip event is sent.
		FrameLoop.Step();
		Assert.Equal(JAWStateMachine.SMStates.RingPullPulled, ring.m_eCurrentState);
		ring.SendMessage("RingPullEvent");
		Steps(2);
		Assert.True(pad.GetBool("PadDown"));
		// StopEvent on the same pad lifts it again within Send's frame.
		Send(ScriptedEvent.ScriptedEventMethod.StopEvent, pad);
		Assert.False(pad.GetBool("PadDown"));
	}

	[Fact]
	public void FlintLocksCountTheirTrialAndTheHubOpensOnceAllAreLit()
	{
		GameObject torch = Make("Flint", new Vector3(4f, 0f, 0f));
		torch.AddComponent<Animator>();
		// Trial paraTrial1 is marked in the App's first Paramonia hub slot, m_lstParaHubTrials[0],
		// once activated.
		FlintLock flint = torch.AddComponent<FlintLock>();
		flint.TrialValue = FlintLock.Trial.paraTrial1;
		Make("Fire", flint.transform.position, flint.transform).AddComponent<Light>();
		flint.m_embersParticle = Make("Embers", flint.transform.position, flint.transform).AddComponent<ParticleSystem>();
		flint.m_torchParticle = Make("Torch", flint.transform.position, flint.transform).AddComponent<ParticleSystem>();
		// A frame first so the flint lock is set up before the activation reaches it.
		FrameLoop.Step();
		Send(ScriptedEvent.ScriptedEventMethod.FlintLockActivated, flint);
		FrameLoop.Step();
		Assert.True(App.getInstance().m_lstParaHubTrials[0]);
		// One of six trials: rating 1*4/6+1.
		Assert.Equal(1, App.getInstance().m_nTrialSuccess);

		// Two locked, shut doors, one for each hub built below.
		Door main = MakeDoor("Main", new Vector3(-5f, 0f, 0f));
		main.InitialState = Door.DoorState.Closed;
		main.Locked = true;
		Door other = MakeDoor("Other", new Vector3(-8f, 0f, 0f));
		other.InitialState = Door.DoorState.Closed;
		other.Locked = true;
		// Hub1 asks for one trial and owns the main door; Hub2 asks for two and owns the other
		// door; each gets one trial effect child per trial.
		foreach (int trials in new int[] { 1, 2 })
		{
			FlintLockHub hub = Make("Hub" + trials, Vector3.zero).AddComponent<FlintLockHub>();
			hub.NumTrials = trials;
			hub.isParamonia = true;
			hub.MainDoorTransform = (trials == 1 ? main : other).transform;
			for (int i = 1; i <= trials; i++)
			{
				FlintLockTrialEffect effect = Make("Trial" + i, Vector3.zero, hub.transform).AddComponent<FlintLockTrialEffect>();
				effect.m_cParticle1 = effect.m_cParticle2 = effect.gameObject.AddComponent<ParticleSystem>();
			}
		}
		// Seventy frames give the hubs time to play their effects and act on their doors.
		Steps(70);
		Assert.False(main.Locked);
		Assert.True(main.Animator.GetBool("bOpen"));
		// The second hub's other trial isn't lit.
		Assert.True(other.Locked);
		Assert.Equal(0, App.getInstance().m_nTrialSuccess);
	}

	[Fact]
	public void ALiftSentToAStationRidesThereAndReportsItsArrival()
	{
		Animator pad = MakePad();
		// Built inactive until the spline, markers, lift and deck are all in place.
		GameObject root = Make("Lift Shaft", Vector3.zero);
		root.SetActive(false);
		GameObject shaft = Make("Lift Spline", Vector3.zero, root.transform);
		BezierSplineGO spline = shaft.AddComponent<BezierSplineGO>();
		spline.Type = BezierSplineGO.BezierSplineGOTypes.lift;
		BezierSplineGO.BezierCurveGO curve = new BezierSplineGO.BezierCurveGO();
		// Four control points evenly up x = 0.5 at y = 0, 3.33, 6.67 and 10, a straight vertical
		// cubic.
		for (int i = 0; i < 4; i++)
		{
			curve.OldControlPoints.Add(Make("Point" + i, new Vector3(0.5f, i * 10f / 3f, 0f), shaft.transform));
		}
		// The spline's private curve list is replaced through reflection.
		Set(spline, "m_lstBezierCurveGOs", new List<BezierSplineGO.BezierCurveGO> { curve });
		SplineMarkerSet markers = shaft.AddComponent<SplineMarkerSet>();
		GameObject lift = Make("Lift", new Vector3(0.5f, 0f, 0f), root.transform);
		lift.AddComponent<Rigidbody>().isKinematic = true;
		lift.AddComponent<Animator>();
		LiftController controller = lift.AddComponent<LiftController>();
		controller.Spline = spline;
		// Travel and summon speed are both capped at 4, and the lift snaps to a station once
		// within 0.5 of it.
		controller.MaxSpeed = 4f;
		controller.m_fMaxSummonSpeed = 4f;
		controller.SnapDistance = 0.5f;
		Elevator elevator = lift.AddComponent<Elevator>();
		elevator.MatchTargetPositionRight = elevator.MatchTargetPositionLeft = lift.transform;
		Wire(lift, ScriptedEvent.ScriptedEventMethod.ElevatorEnterStation, ScriptedEvent.ScriptedEventMethod.StartEvent, pad);
		Box(lift, new Vector3(2f, 2f, 2f));
		lift.AddComponent<ElevatorTrigger>();
		// Its deck, a step above the floor, carries whoever stands on it.
		GameObject deck = Make("Deck", new Vector3(0.5f, -0.2f, 0f), lift.transform);
		deck.tag = "Elevator";
		deck.layer = PhysicsMasks.FloorLayer;
		BoxCollider cDeck = deck.AddComponent<BoxCollider>();
		cDeck.size = new Vector3(2f, 0.5f, 2f);
		root.SetActive(true);
		// Both markers go in at index 0, so the later one comes first: station 0 at 0 and station
		// 1 at 5, the top terminal checked below.
		markers.InsertMarker(SplineMarkerSet.Name.LiftPositions, 0, 5f);
		markers.InsertMarker(SplineMarkerSet.Name.LiftPositions, 0, 0f);
		// The deck's top is at -0.2 + 0.25 = 0.05, so Abe starts just above it.
		App.abe.Teleport(new Vector3(0f, 0.1f, 0f), App.abe.transform.rotation);
		Steps(2);
		Press(KeyCode.E);
		Assert.Equal("AbeToElectricElevatorRight", AbeState());
		Assert.Equal(Character.States.Lift, App.abe.State);
		// Sent to the station it stands at, it stays.
		Send(ScriptedEvent.ScriptedEventMethod.ElevatorMoveToStation, elevator, 0);
		Assert.False(elevator.IsMoving());
		// Station 1, at 5, sets it moving.
		Send(ScriptedEvent.ScriptedEventMethod.ElevatorMoveToStation, elevator, 1);
		Assert.True(elevator.IsMoving());
		Assert.True(Scenes.RunUntil(() => elevator.IsInStation(), 200));
		Assert.True(elevator.IsInTopTerminal());
		Assert.Equal(5f, lift.transform.position.y, 1);
		// One more frame for the ElevatorEnterStation output to reach the pad.
		FrameLoop.Step();
		Assert.True(pad.GetBool("PadDown"));
		// Abe rode up with it, standing on its deck.
		Assert.Equal(cDeck.bounds.max.y, App.abe.collider.bounds.min.y, 2);
		// Held down for a while and let go, it stops where it is, between the stations.
		for (int i = 0; i < 40; i++)
		{
			// GoDown is called on every frame of the 40, as a held control would be.
			elevator.GoDown();
			FrameLoop.Step();
		}
		elevator.Stop(false);
		FrameLoop.Step();
		Assert.False(elevator.IsMoving());
		Assert.False(elevator.IsInStation());
	}

	static ProximityMine MakeMine(string name, Vector3 position, GameObject explosion)
	{
		GameObject go = Make(name, position);
		go.SetActive(false);
		Box(go, new Vector3(0.5f, 0.5f, 0.5f));
		go.AddComponent<Animator>();
		go.AddComponent<SoundPlayer>();
		ProximityMine mine = go.AddComponent<ProximityMine>();
		// The blast zone has scale 6 and the knock-over zone scale 8, both centred on the mine.
		mine.m_cBlastZone = Zone("Blast", position, 6f, go.transform).transform;
		mine.m_cKnockOverZone = Zone("KnockOver", position, 8f, go.transform);
		mine.m_cExplosionEffect = explosion;
		mine.m_damage = 10;
		// A mine set off by another goes off between 0.1 and 0.2 seconds later.
		mine.m_minChainDelay = 0.1f;
		mine.m_maxChainDelay = 0.2f;
		go.SetActive(true);
		return mine;
	}

	[Fact]
	public void AMineAbeTouchesKillsHimAndSetsOffTheMinesInItsBlast()
	{
		GameObject explosion = FrameLoop.NewPrefab("Explosion");
		explosion.AddComponent<Explosion>();
		// Near at x = 2 lies in the touched mine's blast and far at x = 12 outside it, as the
		// asserts check.
		ProximityMine far = MakeMine("Far", new Vector3(12f, 0f, 0f), explosion);
		ProximityMine near = MakeMine("Near", new Vector3(2f, 0f, 0f), explosion);
		// Five frames for both mines to become active before the third is placed on Abe.
		Steps(5);
		Assert.True(near.Active);
		MakeMine("Touched", Vector3.zero, explosion);
		Steps(2);
		Assert.True(App.abe.Dead);
		Assert.True(Scenes.RunUntil(() => !near.Active, 15));
		Assert.True(far.Active);
		// One explosion for the touched mine and one for near; far's never comes.
		Assert.Equal(2, Object.FindObjectsOfType<Explosion>().Length);
		Assert.Equal(Character.States.DeathExplosion, App.abe.State);
	}

	[Fact]
	public void ATimedMineAbeArmsGoesOffWhenItsFuseRunsOut()
	{
		GameObject explosion = FrameLoop.NewPrefab("Explosion");
		explosion.AddComponent<Explosion>();
		// The mine's body holds four TimeLights children, each with its own material, and its
		// button renderer.
		GameObject go = Make("Timed", new Vector3(1f, 0f, 0f));
		go.SetActive(false);
		go.AddComponent<Animator>();
		Transform body = Make("timed_mine", go.transform.position, go.transform).transform;
		for (int i = 1; i <= 4; i++)
		{
			Make("TimeLights0" + i, body.position, body).AddComponent<MeshRenderer>().material = new Material((Shader)null);
		}
		TimedMine mine = go.AddComponent<TimedMine>();
		mine.m_cButtonRenderer = body.gameObject.AddComponent<MeshRenderer>();
		mine.m_cButtonRenderer.material = new Material((Shader)null);
		// A one-second fuse; the 25 and then 10 frames below fall before and after it runs out.
		mine.FuseTime = 1f;
		mine.m_cBlastZone = Zone("Blast", new Vector3(1f, 0f, 0f), 1f, go.transform).transform;
		mine.m_cKnockOverZone = Zone("KnockOver", go.transform.position, 1f, go.transform);
		mine.m_cExplosionEffect = explosion;
		// Its trigger child, 2 wide at the origin, lets E reach the mine from where Abe stands.
		Box(Make("Trigger", Vector3.zero, go.transform), new Vector3(2f, 2f, 2f)).gameObject.AddComponent<MineTrigger>();
		go.SetActive(true);
		FrameLoop.Step();
		Press(KeyCode.E);
		Assert.Equal("AbeToCrouched", AbeState());
		Assert.Same(go.transform, App.abe.m_cMine);
		// The mine interaction clip presses the button.
		App.abe.SendMessage("MinePressed");
		Steps(25);
		Assert.True(mine.Active);
		Assert.Equal(JAWStateMachine.SMStates.TimedMineActivated, mine.m_eCurrentState);
		Steps(10);
		Assert.False(mine.Active);
		Assert.Single(Object.FindObjectsOfType<Explosion>());
	}

	[Fact]
	public void AnElectricGateZapsAbeOnlyWhileItIsOn()
	{
		ElectricGate gate = MakeGate(Vector3.zero, false);
		// Ten frames standing in the zap zone of a gate that is off leave Abe alive.
		Steps(10);
		Assert.False(App.abe.Dead);
		Send(ScriptedEvent.ScriptedEventMethod.ElectricGateEnable, gate);
		Steps(2);
		Assert.True(App.abe.Dead);
		Assert.Equal(Character.States.DeathZap, App.abe.State);
	}

	[Fact]
	public void AnOpenTrapdoorDropsWhoStepsInButAClosedOneDoesNot()
	{
		GameObject go = Make("Trapdoor", new Vector3(6f, 0f, 0f));
		go.SetActive(false);
		go.AddComponent<Animator>();
		Box(go, new Vector3(2f, 2f, 2f));
		Trapdoor trapdoor = go.AddComponent<Trapdoor>();
		// Shut from the start and given an empty collider list.
		trapdoor.InitialState = Trapdoor.InitialStates.Closed;
		trapdoor.m_colliders = new List<Collider>();
		go.SetActive(true);
		// Forty frames let it settle shut before Abe is put on it.
		Steps(40);
		App.abe.Teleport(go.transform.position, App.abe.transform.rotation);
		Steps(2);
		Assert.False(App.abe.m_bFellThroughTrapdoor);
		// Moved off first, so the open trapdoor is only met when he is put back.
		App.abe.Teleport(Vector3.zero, App.abe.transform.rotation);
		Send(ScriptedEvent.ScriptedEventMethod.TrapdoorOpen, trapdoor);
		// Forty frames for it to open.
		Steps(40);
		App.abe.Teleport(go.transform.position, App.abe.transform.rotation);
		Steps(2);
		Assert.True(App.abe.m_bFellThroughTrapdoor);
	}

	static Portal MakePortal(Vector3 position, bool birds = false)
	{
		GameObject go = Make("Portal", position);
		// Built inactive; the "Geo" and "Portal Burst Left" children are found by name below, so
		// those names must match.
		go.SetActive(false);
		Make("Geo", position, go.transform).AddComponent<Animator>();
		Make("Portal Burst Left", position, go.transform).AddComponent<ParticleSystem>();
		Make("Portal Burst Right", position, go.transform).AddComponent<ParticleSystem>();
		Make("Light", position, go.transform).AddComponent<Light>();
		Portal portal = go.AddComponent<Portal>();
		portal.type = Portal.Type.AbeEntrance;
		// The entrance zone has scale 1 at the portal's position.
		portal.m_cOOBB = Zone("Entrance", position, 1f, go.transform);
		portal.m_cPortalGeo = go.transform.FindChild("Geo");
		portal.m_cShockwaveParticleSystem = go.transform.FindChild("Portal Burst Left").particleSystem;
		portal.m_cPortalOpenParticlePrefab = FrameLoop.NewPrefab("Portal Open");
		portal.m_cPortalOpenParticleSpawnPoint = go.transform;
		// With birds, a flock of two birds, each with its own animator, sits under the portal.
		if (birds)
		{
			GameObject flock = Make("Birds", position, go.transform);
			flock.AddComponent<PortalBirds>();
			Make("Bird1", position, flock.transform).AddComponent<Animator>().gameObject.AddComponent<PortalBird>();
			Make("Bird2", position, flock.transform).AddComponent<Animator>().gameObject.AddComponent<PortalBird>();
		}
		go.SetActive(true);
		return portal;
	}

	[Fact]
	public void ChantingOpensAPortalOnScreenButNotOneOffIt()
	{
		// One portal at x = 3 near Abe and one at x = 60.
		Portal portal = MakePortal(new Vector3(3f, 1f, 0f));
		Portal away = MakePortal(new Vector3(60f, 1f, 0f));
		FrameLoop.Step();
		// Chanting is Q held for 60 frames, 61 steps with the release.
		Hold(KeyCode.Q, 60);
		Assert.True(portal.IsOpen);
		Assert.False(away.IsOpen);
	}

	static Well MakeWell(string name, Vector3 position, Vector3 landing)
	{
		// Built inactive; the on and off landings are the same child, and its trigger child is 1
		// wide.
		GameObject go = Make(name, position);
		go.SetActive(false);
		Well well = go.AddComponent<Well>();
		well.On = true;
		well.OnLandingLocation = well.OffLandingLocation = Make("Landing", landing, go.transform).transform;
		Box(Make("Trigger", position, go.transform), new Vector3(1f, 2f, 2f)).gameObject.AddComponent<WellTrigger>();
		go.SetActive(true);
		return well;
	}

	[Fact]
	public void AWellThatIsOnCarriesAbeToItsExitWell()
	{
		Animator pad = MakePad();
		// The exit well at x = 12 lands at 13, the entry well at 0.5 lands at 1.
		Well exit = MakeWell("Exit", new Vector3(12f, 0f, 0f), new Vector3(13f, 0f, 0f));
		Well well = MakeWell("Well", new Vector3(0.5f, 0f, 0f), new Vector3(1f, 0f, 0f));
		well.exitWell = exit;
		Wire(well.gameObject, ScriptedEvent.ScriptedEventMethod.EnterWell, ScriptedEvent.ScriptedEventMethod.StartEvent, pad);
		FrameLoop.Step();
		// One frame for the entry well's trigger to make it Abe's focus.
		Assert.Same(well, App.abe.WellFocus);
		Press(KeyCode.E);
		Assert.Equal("AbeEnterWell", AbeState());
		// The clip of stepping in has played to its end.
		App.abe.Animator.CrossFade("Well.Enter Right", 0f, 0, 1f);
		Steps(3);
		Assert.True(pad.GetBool("PadDown"));
		Assert.Equal("AbeExitWell", AbeState());
		// Abe comes out at the exit well's x of 12, not at its landing point at 13.
		Assert.Equal(12f, App.abe.transform.position.x, 1);
	}

	[Fact]
	public void ReadingAPasswordStonePlaysTheBellsTuneAndUnlocksThem()
	{
		GameObject go = Make("Bells", new Vector3(8f, 2f, 0f));
		go.SetActive(false);
		// The "Clapper" child exists before ChimeBells is added and woken.
		Make("Clapper", go.transform.position, go.transform);
		ChimeBells bells = go.AddComponent<ChimeBells>();
		bells.tuneSequence = "312";
		go.SetActive(true);
		GameObject stoneGo = Make("Stone", new Vector3(0.5f, 0f, 0f));
		stoneGo.SetActive(false);
		stoneGo.AddComponent<Shockwave>();
		// The stone's trigger child is an OOBB of scale 3 at the origin, holding Abe.
		DirectoryStoryStone stone = stoneGo.AddComponent<DirectoryStoryStone>();
		stone.DirectoryTypeValue = DirectoryStoryStone.DirectoryType.Password_ChimeBells;
		stone.ChimeBell = bells;
		stone.FadeTime = 0.5f;
		Wire(stoneGo, ScriptedEvent.ScriptedEventMethod.PasswordDirectoryActivated, ScriptedEvent.ScriptedEventMethod.ChimeBellsUnlock, bells);
		GameObject trigger = Make("Trigger", Vector3.zero, stoneGo.transform);
		trigger.transform.localScale = new Vector3(3f, 3f, 3f);
		trigger.AddComponent<OOBB>();
		trigger.AddComponent<DirectoryStoryStoneTrigger>();
		// Switched on only after its Shockwave, bells link, fade time and wiring are set.
		stoneGo.SetActive(true);
		FrameLoop.Step();
		Press(KeyCode.E);
		// Two more frames for Abe to begin the approach.
		Steps(2);
		Assert.Equal("AbeToStoryStoneRight", AbeState());
		Assert.Equal(Character.States.Directory, App.abe.State);
		// Abe's clip of stepping up to the stone has reached its idle.
		App.abe.Animator.CrossFade("Button.Button Idle", 0f, 0, 0f);
		// Reading done, the stone lets Abe go.
		Assert.True(Scenes.RunUntil(() => bells.unlocked && !stone.InUse, 200));
		// The tune "312" on bells low, high, medium.
		List<string> struck = AkSoundEngine.StandInPostedEvents.FindAll(e => ("" + e.Key).StartsWith("Play_chimelock_")).ConvertAll(e => e.Key);
		// FindAll keeps the order the events were posted in; the concatenation turns a null key
		// into "", so StartsWith never runs on null.
		Assert.Equal(new List<string> { "Play_chimelock_low", "Play_chimelock_hi", "Play_chimelock_med" }, struck);
	}

	[Fact]
	public void ATutorialPopupShowsOnceAndOnlyWithoutAGamepad()
	{
		TutorialPopup popup = Make("Tutorial", Vector3.zero).AddComponent<TutorialPopup>();
		// A single line of text, taken by its key.
		popup.String_IDs = new List<string> { "fend_quit" };
		FrameLoop.Step();
		Send(ScriptedEvent.ScriptedEventMethod.TriggerTutorialPopup, popup);
		// Input still reports the joystick names it starts with, so the popup is held back.
		Assert.False(popup.wasTriggered);
		Input.SetJoystickNames(new string[0]);
		// An empty name list counts as no gamepad, and the same event now shows the popup.
		Send(ScriptedEvent.ScriptedEventMethod.TriggerTutorialPopup, popup);
		Assert.True(popup.wasTriggered);
	}

	// Pressing the button of a cargo elevator lifts its flaps, shuts it and carries it to its target.
	[Fact]
	public void ACargoElevatorAbeSetsOffCarriesItselfToItsTargetAndReportsIt()
	{
		Animator pad = MakePad();
		// Built inactive; its move, button offset and floor collision all point at its own
		// transform, and its target lies six units straight below.
		GameObject go = Make("Cargo Elevator", new Vector3(1f, 0f, 0f));
		go.SetActive(false);
		Animator animator = go.AddComponent<Animator>();
		go.AddComponent<Rigidbody>().isKinematic = true;
		CargoElevator cargo = go.AddComponent<CargoElevator>();
		cargo.MatchTargetPositionLeft = cargo.MatchTargetPositionRight = go.transform;
		cargo.m_cMovePosition = cargo.m_cMoveButtonOffsetPosition = cargo.m_floorCollision = go.transform;
		cargo.m_targetLocation = Make("Target", new Vector3(1f, -6f, 0f)).transform;
		cargo.m_travelTime = 1f;
		// The slave check and the button trigger are both zones of scale 3 around it.
		cargo.m_slaveCheck = Zone("Slaves", go.transform.position, 3f, go.transform);
		cargo.m_cButtonTrigger = Zone("Button", go.transform.position, 3f, go.transform).gameObject.AddComponent<CargoElevatorButtonTrigger>();
		Wire(go, ScriptedEvent.ScriptedEventMethod.CargoElevatorReachedTarget, ScriptedEvent.ScriptedEventMethod.StartEvent, pad);
		go.SetActive(true);
		FrameLoop.Step();
		// One frame after activation it stands Open.
		Assert.Equal(CargoElevator.States.Open, cargo.m_eState);
		// One not usable is no interaction.
		cargo.m_bUsable = false;
		Press(KeyCode.E);
		// Not usable, E leads to the same state as a locked door.
		Assert.Equal("AbeStoodNoAmmo", AbeState());
		cargo.m_bUsable = true;
		// Abe must be back to idle before E can start the real interaction.
		Assert.True(Scenes.RunUntil(() => AbeState() == "AbeIdle", 30));
		Press(KeyCode.E);
		Assert.Equal("AbeToCargoElevatorRight", AbeState());
		// Abe's clip reaches the button idle: he presses it; the elevator's flaps go up (its clip ends in "Idle Up").
		App.abe.Animator.CrossFade("Button.Button Idle", 0f, 0, 0f);
		// Three frames for the press to reach the elevator.
		Steps(3);
		Assert.Equal("AbeCargoElevatorExit", AbeState());
		Assert.Equal(CargoElevator.States.LiftFlaps, cargo.m_eState);
		animator.CrossFade("Idle Up", 0f);
		Steps(3);
		Assert.Equal(CargoElevator.States.MoveOut, cargo.m_eState);
		// Still moving, so the arrival output has not fired yet.
		Assert.False(pad.GetBool("PadDown"));
		// Within 60 frames of its one-second trip it reports its arrival to the pad and stands at
		// y = -6.
		Assert.True(Scenes.RunUntil(() => pad.GetBool("PadDown"), 60));
		Assert.Equal(-6f, go.transform.position.y, 1);
	}

	static DifficultyValuesFloat Value(float f)
	{
		// The same value at all three difficulties, so whichever one is set reads f.
		return new DifficultyValuesFloat(new DifficultyValuesFloat.DifficultyDataFloat(App.DifficultyLevel.Easy, f), new DifficultyValuesFloat.DifficultyDataFloat(App.DifficultyLevel.Normal, f), new DifficultyValuesFloat.DifficultyDataFloat(App.DifficultyLevel.Hard, f));
	}

	static GameObject ExplosionPrefab()
	{
		// A new prefab on each call, so each explosive spawns its own explosion.
		GameObject explosion = FrameLoop.NewPrefab("Explosion");
		explosion.AddComponent<Explosion>();
		return explosion;
	}

	static void Arm(Explosive explosive, float blast)
	{
		// Blast and knock-over zones of the same scale, centred on the explosive and parented to
		// it; damage 100.
		explosive.m_cBlastZone = Zone("Blast", explosive.transform.position, blast, explosive.transform).transform;
		explosive.m_cKnockOverZone = Zone("KnockOver", explosive.transform.position, blast, explosive.transform);
		explosive.m_cExplosionEffect = ExplosionPrefab();
		explosive.m_damage = 100;
	}

	// A toggle mine blinks red and green: pressed on green it disarms, pressed on red it goes off.
	[Fact]
	public void AToggleMineDisarmsOnGreenAndGoesOffOnRed()
	{
		GameObject go = Make("Toggle Mine", new Vector3(1.2f, 0f, 0f));
		go.SetActive(false);
		Box(go, new Vector3(0.3f, 0.3f, 0.3f));
		Animator animator = go.AddComponent<Animator>();
		// The button renderer sits two levels down, under "polySurface22" as "togglemine_button".
		Make("togglemine_button", go.transform.position, Make("polySurface22", go.transform.position, go.transform).transform).AddComponent<SkinnedMeshRenderer>();
		ToggleMine mine = go.AddComponent<ToggleMine>();
		mine.IsEnabled = true;
		List<float> pattern = new List<float> { 0.5f, 2f };
		// The same pattern of 0.5 and 2 at every difficulty.
		mine.m_cPattern = new DifficultyValuesListFloat(new DifficultyValuesListFloat.DifficultyDataListFloat(App.DifficultyLevel.Easy, pattern), new DifficultyValuesListFloat.DifficultyDataListFloat(App.DifficultyLevel.Normal, pattern), new DifficultyValuesListFloat.DifficultyDataListFloat(App.DifficultyLevel.Hard, pattern));
		Arm(mine, 4f);
		Box(Make("Trigger", Vector3.zero, go.transform), new Vector3(2f, 2f, 2f)).gameObject.AddComponent<MineTrigger>();
		go.SetActive(true);
		FrameLoop.Step();
		Assert.Equal(JAWStateMachine.SMStates.ToggleMineActivated, mine.m_eCurrentState);
		// The shared material, whose colour the mine switches between red and green.
		Material button = go.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial;
		Assert.Equal(Color.red, button.color);
		// It starts red and turns green within 30 frames.
		Assert.True(Scenes.RunUntil(() => button.color == Color.green, 30));
		// The mine is in its armed clip; Abe's clip presses the button while it is green.
		animator.CrossFade("Armed", 0f);
		Press(KeyCode.E);
		Assert.Same(go.transform, App.abe.m_cMine);
		App.abe.SendMessage("MinePressed");
		Steps(2);
		Assert.Equal(JAWStateMachine.SMStates.ToggleMineDeactivated, mine.m_eCurrentState);
		// Disarmed: it is switched off and its animator's bArmed is cleared.
		Assert.False(mine.IsEnabled);
		Assert.False(animator.GetBool("bArmed"));
		Assert.False(App.abe.Dead);
		// Pressed again once disarmed, it arms (the clip ends in "Armed") and starts on red: pressed at once, it goes off.
		animator.CrossFade("Disarmed", 0f);
		App.abe.SendMessage("MinePressed");
		Steps(2);
		// Activating again, with bArmed set; its clip is moved to "Armed" just below.
		Assert.Equal(JAWStateMachine.SMStates.ToggleMineActivating, mine.m_eCurrentState);
		Assert.True(animator.GetBool("bArmed"));
		animator.CrossFade("Armed", 0f);
		Steps(2);
		// After arming it starts on red.
		Assert.Equal(Color.red, button.color);
		App.abe.SendMessage("MinePressed");
		Steps(2);
		Assert.False(mine.Active);
		// Pressed on red, it goes off and kills Abe.
		Assert.True(App.abe.Dead);
	}

	static BezierSplineGO Line(string name, Vector3 from, Vector3 to)
	{
		// Built inactive until its curve and marker set are in place.
		GameObject go = Make(name, from);
		go.SetActive(false);
		BezierSplineGO spline = go.AddComponent<BezierSplineGO>();
		BezierSplineGO.BezierCurveGO curve = new BezierSplineGO.BezierCurveGO();
		for (int i = 0; i < 4; i++)
		{
			// Four control points evenly from from to to, a straight cubic: from x = 6 to x = -2
			// they lie at 6, 3.33, 0.67 and -2.
			curve.OldControlPoints.Add(Make("Point" + i, Vector3.Lerp(from, to, i / 3f), go.transform));
		}
		Set(spline, "m_lstBezierCurveGOs", new List<BezierSplineGO.BezierCurveGO> { curve });
		go.AddComponent<SplineMarkerSet>();
		go.SetActive(true);
		return spline;
	}

	// A coin lying there, as a throw leaves it.
	static Coin MakeCoin(Vector3 position)
	{
		GameObject go = Make("Coin", position);
		go.SetActive(false);
		go.AddComponent<Rigidbody>();
		SphereCollider sphere = go.AddComponent<SphereCollider>();
		sphere.radius = 0.1f;
		go.AddComponent<SmartSplineController>();
		go.AddComponent<TrailRenderer>();
		Coin coin = go.AddComponent<Coin>();
		coin.m_cPickupRange = Make("PickupRange", position, go.transform).AddComponent<Sphere>();
		coin.m_cThrowParticle = Make("ThrowParticle", position, go.transform).AddComponent<ParticleSystem>();
		coin.m_cCoinSphereCollider = sphere;
		coin.m_cCoinBoxCollider = go.AddComponent<BoxCollider>();
		go.SetActive(true);
		return coin;
	}

	// A flying mine waits on its spline until its event sends it; it goes off on who it flies into, not on a coin.
	[Fact]
	public void AFlyingMineSentAlongItsSplineBlowsUpAbe()
	{
		// A straight path at height 0.5 from x = 6 through Abe's x = 0 to x = -2.
		BezierSplineGO spline = Line("Mine Path", new Vector3(6f, 0.5f, 0f), new Vector3(-2f, 0.5f, 0f));
		GameObject go = Make("Flying Mine", new Vector3(6f, 0.5f, 0f));
		go.SetActive(false);
		Box(go, new Vector3(0.5f, 0.5f, 0.5f));
		go.AddComponent<Animator>();
		RepeatController repeat = go.AddComponent<RepeatController>();
		repeat.BezierSplineGO = spline;
		// LoopTriggered mode and attach-to-start, both private, set by reflection before the mine
		// wakes.
		Set(repeat, "m_eMode", RepeatController.RepeatMode.LoopTriggered);
		Set(repeat, "m_AttachToStart", true);
		FlyingMine mine = go.AddComponent<FlyingMine>();
		mine.m_cSpeed = Value(4f);
		Arm(mine, 2f);
		go.SetActive(true);
		// Ten frames with no activation leave it at the start of its path.
		Steps(10);
		Assert.Equal(6f, go.transform.position.x, 1);
		// A coin laid on the mine doesn't set it off.
		Coin coin = MakeCoin(go.transform.position);
		Steps(2);
		Assert.True(mine.Active);
		// The coin is removed so it can't be in the way once the mine flies.
		Object.Destroy(coin.gameObject);
		Send(ScriptedEvent.ScriptedEventMethod.FlyingMineActivate, mine);
		Assert.True(repeat.LoopTriggered);
		Assert.True(Scenes.RunUntil(() => !mine.Active, 60));
		Assert.True(App.abe.Dead);
		// It goes off where it meets Abe, near x = 0.
		Assert.InRange(go.transform.position.x, -0.5f, 1f);
	}

	// A grenade cooks in Abe's hand while he aims: let go in time it stops; held past its fuse it blows up in his
	// hand, and the blast scatters the birds of a portal on screen.
	[Fact]
	public void AGrenadeHeldPastItsFuseBlowsUpAbeAndScattersPortalBirds()
	{
		// A portal on screen with its birds, to see the blast scatter them.
		Portal portal = MakePortal(new Vector3(3f, 1f, 0f), true);
		PortalBirds birds = portal.GetComponentInChildren<PortalBirds>();
		GameObject prefab = FrameLoop.NewPrefab("Grenade");
		prefab.AddComponent<Rigidbody>();
		prefab.AddComponent<SphereCollider>().radius = 0.1f;
		prefab.AddComponent<SmartSplineController>();
		prefab.AddComponent<Savable>();
		prefab.AddComponent<TrailRenderer>();
		prefab.AddComponent<Animator>();
		Explosive explosive = prefab.AddComponent<Explosive>();
		// The grenade prefab carries its own explosive, armed with a blast of scale 3.
		Arm(explosive, 3f);
		Grenade grenade = prefab.AddComponent<Grenade>();
		grenade.m_cFuseTime = Value(1f);
		grenade.m_cThrowParticle = Make("ThrowParticle", Vector3.zero, prefab.transform).AddComponent<ParticleSystem>();
		grenade.m_cPickupRange = Make("PickupRange", Vector3.zero, prefab.transform).AddComponent<Sphere>();
		grenade.m_cAutomaticPickupRange = Make("AutomaticPickupRange", Vector3.zero, prefab.transform).AddComponent<Sphere>();
		// The game spawns grenades from this prefab, and the level's pick-up type is grenades.
		GameSettings.getInstance().m_GrenadePrefab = prefab.transform;
		LevelSettings.getInstance().PickUpType = ePickUpType.Grenade;
		// Two grenades: the first is let go in time, the second is held until it blows.
		App.abe.NumPickUps = 2;
		Steps(2);
		Assert.False(birds.flownAway);

		// R held for ten frames puts a live grenade in Abe's right hand.
		Input.SetKey(KeyCode.R, true);
		Steps(10);
		Grenade held = App.abe.m_RightHand.GetComponentInChildren<Grenade>();
		Assert.Equal(JAWStateMachine.SMStates.GrenadeLive, held.m_eCurrentState);
		Input.SetKey(KeyCode.R, false);
		// Thirty frames after letting go, no explosion and Abe alive.
		Steps(30);
		Assert.False(App.abe.Dead);
		Assert.Empty(Object.FindObjectsOfType<Explosion>());

		Input.SetKey(KeyCode.R, true);
		// Held again, it goes off in his hand within 60 frames.
		Assert.True(Scenes.RunUntil(() => App.abe.Dead, 60));
		Input.SetKey(KeyCode.R, false);
		Assert.Single(Object.FindObjectsOfType<Explosion>());
		Steps(2);
		Assert.True(birds.flownAway);
		Assert.Contains(AkSoundEngine.StandInPostedEvents, e => e.Key == "Play_Birds_Fly_Off");
	}

	static Grinder MakeGrinder(Grinder.GrinderState state)
	{
		// Built inactive; the arm child named "grinder_arm" carries the animator the asserts read.
		GameObject go = Make("Grinder " + state, new Vector3(8f, 0f, 0f));
		go.SetActive(false);
		Grinder grinder = go.AddComponent<Grinder>();
		Make("grinder_arm", go.transform.position, go.transform).AddComponent<Animator>();
		grinder.State = state;
		// Slow speed 1 and fast speed 3, which show up as the arm's fSpeed; both waits are 0.5.
		grinder.m_cSlowSpeed = Value(1f);
		grinder.m_cFastSpeed = Value(3f);
		grinder.m_cSlowWait = grinder.m_cFastWait = Value(0.5f);
		go.SetActive(true);
		return grinder;
	}

	// Grinders switch by their events: a pulse grinder sweeps once per GrinderActivate, a looping one changes speed.
	[Fact]
	public void GrindersSweepAndChangeSpeedByTheirEvents()
	{
		Grinder pulse = MakeGrinder(Grinder.GrinderState.Pulse);
		Grinder loop = MakeGrinder(Grinder.GrinderState.Slow);
		Animator pulseArm = pulse.GetComponentInChildren<Animator>();
		Animator loopArm = loop.GetComponentInChildren<Animator>();
		FrameLoop.Step();
		Assert.Equal(JAWStateMachine.SMStates.GrinderPulseSlow, pulse.m_eCurrentState);
		// A pulse grinder ignores a speed toggle.
		Send(ScriptedEvent.ScriptedEventMethod.GrinderToggleSpeed, pulse);
		Assert.Equal(JAWStateMachine.SMStates.GrinderPulseSlow, pulse.m_eCurrentState);
		// The activation switches it to PulseFast; an extra frame lets it set the arm's
		// parameters.
		Send(ScriptedEvent.ScriptedEventMethod.GrinderActivate, pulse);
		FrameLoop.Step();
		Assert.Equal(JAWStateMachine.SMStates.GrinderPulseFast, pulse.m_eCurrentState);
		Assert.Equal(1f, pulseArm.GetFloat("fGrinding"));
		Assert.Equal(3f, pulseArm.GetFloat("fSpeed"));
		// Its sweep clip ends back in Idle: it stops until the next activation.
		pulseArm.CrossFade("Base Layer.Idle", 0f);
		Steps(2);
		Assert.Equal(JAWStateMachine.SMStates.GrinderPulseSlow, pulse.m_eCurrentState);
		Assert.Equal(0f, pulseArm.GetFloat("fGrinding"));

		// The looping grinder, at rest in Idle, waits its pause, sweeps slow; toggled, it sweeps fast.
		loopArm.CrossFade("Base Layer.Idle", 0f);
		Assert.True(Scenes.RunUntil(() => loopArm.GetFloat("fGrinding") == 1f, 30));
		Assert.Equal(1f, loopArm.GetFloat("fSpeed"));
		// The toggle switches it to Fast and stops the sweep at once; it starts again, now at
		// speed 3.
		Send(ScriptedEvent.ScriptedEventMethod.GrinderToggleSpeed, loop);
		Assert.Equal(Grinder.GrinderState.Fast, loop.State);
		Assert.Equal(0f, loopArm.GetFloat("fGrinding"));
		Assert.True(Scenes.RunUntil(() => loopArm.GetFloat("fGrinding") == 1f, 30));
		Assert.Equal(3f, loopArm.GetFloat("fSpeed"));
	}

	// The poles of an impender slope come down on its event and set the impender rolling; it crushes who it meets.
	[Fact]
	public void AnImpenderSlopesEventSetsItsBoulderRollingAndItCrushesAbe()
	{
		// Built inactive with a kinematic body, so it stays put until set rolling.
		GameObject boulder = Make("Impender", new Vector3(10f, 1f, 0f));
		boulder.SetActive(false);
		boulder.AddComponent<SphereCollider>().radius = 1f;
		Rigidbody body = boulder.AddComponent<Rigidbody>();
		body.isKinematic = true;
		Impender impender = boulder.AddComponent<Impender>();
		boulder.SetActive(true);
		GameObject slopeGo = Make("Impender Slope", new Vector3(10f, 0f, 0f));
		Animator poles = slopeGo.AddComponent<Animator>();
		ImpenderSlope slope = slopeGo.AddComponent<ImpenderSlope>();
		slope.mImpender = impender;
		FrameLoop.Step();
		// The slope's event lowers its poles, while the impender stays idle until they are down.
		Send(ScriptedEvent.ScriptedEventMethod.StartEvent, slope);
		Assert.True(poles.GetBool("bDescend"));
		Assert.Equal(JAWStateMachine.SMStates.ImpenderIdle, impender.m_eCurrentState);
		// The poles' clip ends down.
		poles.CrossFade("Base Layer.Poles_Down", 0f);
		Steps(3);
		Assert.Equal(JAWStateMachine.SMStates.ImpenderRolling, impender.m_eCurrentState);
		// Rolling, its body is no longer kinematic.
		Assert.False(body.isKinematic);
		// A second event once the puzzle is done does nothing.
		Send(ScriptedEvent.ScriptedEventMethod.StartEvent, slope);
		Assert.Equal(JAWStateMachine.SMStates.ImpenderSlopePolesDown, slope.m_eCurrentState);
		Assert.False(App.abe.Dead);
		// Moved onto Abe at x = 0 instead of waiting for the roll.
		boulder.transform.position = new Vector3(0f, 1f, 0f);
		Steps(2);
		Assert.True(App.abe.Dead);
	}

	static MeatFall Meat(Vector3 position, GameObject gibs)
	{
		// Built inactive with a trigger sphere and no gravity, so it only moves where the test
		// places it.
		GameObject go = Make("Meat", position);
		go.SetActive(false);
		SphereCollider sphere = go.AddComponent<SphereCollider>();
		sphere.radius = 0.3f;
		sphere.isTrigger = true;
		go.AddComponent<Rigidbody>().useGravity = false;
		MeatFall meat = go.AddComponent<MeatFall>();
		meat.m_cMeatExplosion = gibs;
		go.SetActive(true);
		return meat;
	}

	// Falling meat bursts on the floor it hits, and kills a character it falls on.
	[Fact]
	public void FallingMeatBurstsOnTheFloorAndKillsAbeWhenItLandsOnHim()
	{
		GameObject gibs = FrameLoop.NewPrefab("Meat Gibs");
		// One just above the floor at x = 4, one high over Abe at y = 3.
		MeatFall onFloor = Meat(new Vector3(4f, 0.1f, 0f), gibs);
		MeatFall onAbe = Meat(new Vector3(0f, 3f, 0f), gibs);
		Steps(2);
		// Unity's overloaded == reads a destroyed object as null: the floor meat has burst and
		// gone.
		Assert.True(onFloor == null);
		Assert.Contains(AkSoundEngine.StandInPostedEvents, e => e.Key == "Play_falling_object_impact_meat");
		// Without gravity the meat over Abe stays up until it is moved onto him.
		Assert.False(App.abe.Dead);
		onAbe.transform.position = new Vector3(0f, 1f, 0f);
		Steps(2);
		Assert.True(onAbe == null);
		Assert.True(App.abe.Dead);
		Assert.Contains(AkSoundEngine.StandInPostedEvents, e => e.Key == "Play_Impact_Meat_1");
	}

	// A scanner laser sweeping over a standing Abe sends its ScannerDetection; a coin through it doesn't.
	[Fact]
	public void AScannerLaserSweepingOverAbeSetsOffItsEvent()
	{
		Animator pad = MakePad();
		// Built inactive; its box is 0.2 wide and 3 high.
		GameObject go = Make("Scanner", new Vector3(6f, 0f, 0f));
		go.SetActive(false);
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>();
		Box(go, new Vector3(0.2f, 3f, 2f));
		ScannerLaser laser = go.AddComponent<ScannerLaser>();
		// The sweep runs from x = 6 to x = -2 over two seconds, set by reflection before it wakes.
		laser.bDontDraw = true;
		Set(laser, "m_sweepStart", Make("Start", new Vector3(6f, 0f, 0f)).transform);
		Set(laser, "m_sweepReturn", Make("Return", new Vector3(-2f, 0f, 0f)).transform);
		Set(laser, "m_sweepDuration", 2f);
		Wire(go, ScriptedEvent.ScriptedEventMethod.ScannerDetection, ScriptedEvent.ScriptedEventMethod.StartEvent, pad);
		go.SetActive(true);
		// A coin in its path at x = 4, height 0.5.
		MakeCoin(new Vector3(4f, 0.5f, 0f));
		Steps(25);
		// The laser has passed the coin without firing.
		Assert.True(go.transform.position.x < 4f);
		Assert.False(pad.GetBool("PadDown"));
		Assert.True(Scenes.RunUntil(() => pad.GetBool("PadDown"), 40));
		// It fires when it reaches Abe, near x = 0.
		Assert.InRange(go.transform.position.x, -1f, 1f);
		Assert.Contains(AkSoundEngine.StandInPostedEvents, e => e.Key == "Play_security_laser_contact");
	}

	// An LED screen renders its localised text and beeps as the characters scroll by; without a gamepad it looks
	// for a touch version of its text and, finding none, keeps the text.
	[Fact]
	public void AnLEDScreenShowsItsTextAndScrollsIt()
	{
		// Built inactive; the "Quad" child is found by name below and shows the rendered text.
		GameObject go = Make("LED", new Vector3(3f, 2f, 0f));
		go.SetActive(false);
		Make("Quad", go.transform.position, go.transform).AddComponent<MeshRenderer>();
		LEDScreen screen = go.AddComponent<LEDScreen>();
		screen.m_lstStringIDs = new List<string> { "fend_quit" };
		screen.font = new Font();
		screen.fontsize = 16;
		screen.Speed = 1f;
		// An empty joystick list, so the screen looks for a touch version of its text.
		Input.SetJoystickNames(new string[0]);
		go.SetActive(true);
		FrameLoop.Step();
		Texture texture = go.transform.FindChild("Quad").renderer.material.mainTexture;
		string text = LanguageManager.GetText("fend_quit");
		// The text shown matches the language's text for the key.
		Assert.Equal(text, App.getInstance().GetComponentInChildren<GUIText>().text);
		Assert.NotNull(texture);
		// The scroll posts a beep within 120 frames.
		Assert.True(Scenes.RunUntil(() => AkSoundEngine.StandInPostedEvents.Exists(e => e.Key == "Play_Tutorial_Sign_Beep"), 120));
	}

	static Transform Hoist(string name, Vector3 position, Transform parent)
	{
		GameObject go = Make(name, position, parent);
		// On the climb layer, with a trigger box 1 by 0.5 by 1.
		go.layer = PhysicsMasks.ClimbLayer;
		Box(go, new Vector3(1f, 0.5f, 1f));
		return go.transform;
	}

	// A jump pad is the ledge Abe's jump looks for: jumping under its hoist edge is a jump to hang from it.
	[Fact]
	public void JumpingUnderAJumpPadsEdgeJumpsToHangFromIt()
	{
		// Built inactive; its solid box is 2 by 0.5 by 2 at height 3.
		GameObject go = Make("Jump Pad", new Vector3(0.5f, 3f, 0f));
		go.SetActive(false);
		go.AddComponent<BoxCollider>().size = new Vector3(2f, 0.5f, 2f);
		JumpPad pad = go.AddComponent<JumpPad>();
		pad.LeftHoistTrigger = Hoist("Left Hoist", new Vector3(0f, 2.5f, 0f), go.transform);
		pad.RightHoistTrigger = Hoist("Right Hoist", new Vector3(3f, 2.5f, 0f), go.transform);
		pad.LeftEdge = pad.RightEdge = go.transform;
		pad.LeftHoistTarget = pad.RightHoistTarget = go.transform;
		go.SetActive(true);
		// Asserted before any frame step, so the pad works this point out when switched on.
		Assert.Equal(new Vector3(-1f, 2.5f, 0f), pad.m_vecLeftHoistTriggerDoubleEdge);
		FrameLoop.Step();
		// UpArrow, a frame after the pad is up, makes Abe's jump find the pad.
		Press(KeyCode.UpArrow);
		Assert.Same(pad, App.abe.JumpPad);
		Assert.Equal("AbeJumpHang", AbeState());
	}
}
