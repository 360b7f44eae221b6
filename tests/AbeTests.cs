using UnityEngine;
using Xunit;
using SM = JAWStateMachine.SMStates;

// Abe in Zulag1_p1 as the start builds him, driven by keys through InputManager. The
// stand-in Animator moves only where the code cross-fades (Abe starts in "Base Layer.Idle"); triggers
// move nothing, so each job goes as far as the code gets without the art's state graph. Extra
// objects are built here the way a scene holds them: inspector fields set before Awake.
public class AbeTests
{
	public AbeTests()
	{
		FrameLoop.Reset();
		Application.persistentDataPath = System.IO.Directory.CreateTempSubdirectory("abe").FullName;
	}

	static Abe Playing()
	{
		Scenes.BuildBoot();
		Assert.True(Scenes.StartNewGameFromMenu(() => true, 600));
		Step(10);
		return App.abe;
	}

	static void Step(int frames)
	{
		Scenes.RunUntil(() => false, frames);
	}

	static bool Until(System.Func<bool> goal, int frames = 90)
	{
		return Scenes.RunUntil(goal, frames);
	}

	// Down for the given frames (it reads as pressed in the first), then up.
	static void Hold(KeyCode key, int frames = 1)
	{
		Input.SetKey(key, true);
		Step(frames);
		Input.SetKey(key, false);
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return typeof(T) == typeof(Transform) ? go.transform as T : go.AddComponent<T>();
	}

	// Built inactive, so the caller sets the inspector fields before Awake.
	static GameObject Creature(string name, float x)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.layer = PhysicsMasks.CharacterLayer;
		go.transform.position = new Vector3(x, 0f, 0f);
		go.transform.rotation = Quaternion.LookRotation(-Vector3.right);
		Animator animator = go.AddComponent<Animator>();
		animator.SetFloat("fHeight", 1.6f);
		animator.SetFloat("fRadius", 0.4f);
		go.AddComponent<CharacterController>();
		go.AddComponent<SmartSplineController>();
		go.AddComponent<Savable>();
		go.AddComponent<UpperBodyControl>();
		Child<Transform>(go, "Blob Shadow");
		return go;
	}

	static Slig SleepingSlig(float x)
	{
		GameObject go = Creature("Slig", x);
		Slig slig = go.AddComponent<Slig>();
		slig.InitialState = Slig.InitialStates.Sleep;
		slig.m_fPossessionTimerDuration = 0.5f;
		slig.m_Chest = Child<Transform>(go, "Chest");
		slig.m_cVisorScanner = Child<ScannerLaser>(go, "Visor");
		slig.m_cVisorScanTarget = Child<Transform>(go, "ScanTarget").gameObject;
		slig.m_cVisorScanStart = Child<Transform>(go, "ScanStart").gameObject;
		slig.m_cVisorScanReturn = Child<Transform>(go, "ScanReturn").gameObject;
		slig.m_cPossessionParticles = Child<ParticleSystem>(go, "PossessionParticles");
		slig.m_sleepZs = Child<SleepController>(go, "SleepZs");
		slig.m_sleepZs.m_Zs = Child<ParticleSystem>(go, "Zs");
		go.SetActive(true);
		return slig;
	}

	static Elum Elum(float x)
	{
		GameObject go = Creature("Elum", x);
		Elum elum = go.AddComponent<Elum>();
		elum.m_cMountPoint = Child<BezierSplineGOController>(go, "MountPoint").transform;
		elum.m_bMountable = true;
		go.SetActive(true);
		return elum;
	}

	[Fact]
	public void KeysMoveAbeIntoTheStatesHisCodeNames()
	{
		Abe abe = Playing();
		Assert.Equal(SM.AbeIdle, abe.m_eCurrentState);

		// Sneak is held with Alt and ends when it is let go.
		Input.SetKey(KeyCode.LeftAlt, true);
		Step(2);
		Assert.True(abe.IsSneaking);
		Input.SetKey(KeyCode.LeftAlt, false);
		Step(2);
		Assert.False(abe.IsSneaking);

		// Crouch starts, and as the animator stays in Idle the crouch's own check sends him back.
		Hold(KeyCode.C);
		Assert.Equal(SM.AbeToCrouched, abe.m_eCurrentState);
		Step(1);
		Assert.Equal(SM.AbeIdle, abe.m_eCurrentState);

		// Back against his facing he turns; the turn waits for its clip, and nothing moves him.
		Hold(KeyCode.LeftArrow, 10);
		Assert.Equal(SM.AbeTurn, abe.m_eCurrentState);
		Assert.True(abe.FacingRight);
		Assert.Equal(0f, abe.transform.position.x, 2);
	}

	[Theory]
	[InlineData(KeyCode.RightArrow, SM.AbeMovement)]
	[InlineData(KeyCode.UpArrow, SM.AbeJump)]
	[InlineData(KeyCode.Space, SM.AbeHop)]
	public void MovesThatWaitForTheirClipHoldTheirState(KeyCode key, SM eState)
	{
		Abe abe = Playing();
		Hold(key, 30);
		Assert.Equal(eState, abe.m_eCurrentState);
		Assert.Equal(0f, abe.transform.position.x, 2);
	}

	[Fact]
	public void JumpUnderALedgeHangsFromIt()
	{
		Abe abe = Playing();
		GameObject ledge = new GameObject("Ledge");
		ledge.SetActive(false);
		ledge.layer = PhysicsMasks.FloorLayer;
		ledge.transform.position = new Vector3(1.5f, 2.5f, 0f);
		ledge.AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 4f);
		JumpPad pad = ledge.AddComponent<JumpPad>();
		BoxCollider hoist = Child<BoxCollider>(ledge, "LeftHoist");
		hoist.gameObject.layer = PhysicsMasks.ClimbLayer;
		hoist.isTrigger = true;
		hoist.transform.position = new Vector3(0f, 3f, 0f);
		pad.LeftHoistTrigger = hoist.transform;
		pad.LeftEdge = Child<Transform>(ledge, "LeftEdge");
		pad.LeftHoistTarget = Child<Transform>(ledge, "LeftHoistTarget");
		pad.RightEdge = Child<Transform>(ledge, "RightEdge");
		pad.CanHangHoistRight = false;
		pad.Width = 4;
		ledge.SetActive(true);
		Hold(KeyCode.UpArrow);
		Assert.Equal(SM.AbeJumpHang, abe.m_eCurrentState);
		Assert.Same(pad, abe.JumpPad);
	}

	// Gravity is the code's own motion: he falls, and the fall's length decides landing or death.
	[Theory]
	[InlineData(1.5f, SM.AbeLandStart)]
	[InlineData(10f, SM.AbeDeathFallFloor)]
	public void AFallLandsOrKillsByItsHeight(float fHeight, SM eState)
	{
		Abe abe = Playing();
		abe.transform.position = new Vector3(0f, fHeight, 0f);
		Step(2);
		Assert.Equal(SM.AbeFall, abe.m_eCurrentState);
		// The landing finds the floor under the foot that the last FootDown animation event named.
		abe.SendMessage("FootDown", "Left");
		Assert.True(Until(() => abe.m_eCurrentState != SM.AbeFall));
		Assert.Equal(eState, abe.m_eCurrentState);
		Assert.Equal(-0.09f, abe.transform.position.y, 1);
	}

	[Fact]
	public void ChantPossessesASligAndItsDeathHandsBackToAbe()
	{
		Abe abe = Playing();
		Slig slig = SleepingSlig(3f);
		Step(5);
		Assert.Equal(SM.SligSleepIdle, slig.m_eCurrentState);

		// Let go before the possession timer runs out: the chant stops and nothing is possessed.
		Hold(KeyCode.Q, 5);
		Step(1);
		Assert.Equal(SM.AbeChantStop, abe.m_eCurrentState);
		Assert.True(Until(() => abe.m_eCurrentState == SM.AbeIdle));
		Assert.Same(abe, App.Player);

		// Held, the chant wakes the Slig, and once its timer runs out Abe possesses it.
		Input.SetKey(KeyCode.Q, true);
		Assert.True(Until(() => abe.m_eCurrentState == SM.AbePossession));
		Input.SetKey(KeyCode.Q, false);
		Assert.Same(slig, App.Player);
		Assert.Equal(Slig.SligBrain.Player, slig.Brain);

		// The possessed Slig's death sends control back to Abe after its wait.
		slig.TakeDamageInterface(new TakeDamageMessage(TakeDamageMessage.Types.Bees, 100, 0f, abe.transform));
		Step(1);
		Assert.Equal(SM.AbePostPossession, abe.m_eCurrentState);
		Assert.True(Until(() => App.Player == abe));
		Assert.Equal(SM.SligDeathBees, slig.m_eCurrentState);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)] // no eye renderer: the light transition must not throw and stall the state machine
	public void AChantSuppressorInRangeTurnsOnTheChantingAbe(bool withEye)
	{
		Abe abe = Playing();
		GameObject go = new GameObject("ChantSuppressor");
		go.SetActive(false);
		go.transform.position = new Vector3(3f, 0f, 0f);
		go.AddComponent<Animator>();
		go.AddComponent<Savable>();
		ChantSuppressor suppressor = go.AddComponent<ChantSuppressor>();
		suppressor.m_cEffectRange = Child<OOBB>(go, "EffectRange");
		suppressor.m_cEffectRange.transform.localScale = new Vector3(4f, 4f, 4f);
		if (withEye)
		{
			suppressor.m_cEyeRenderer = Child<MeshRenderer>(go, "Eye");
			suppressor.m_cEyeRenderer.material = new Material((Shader)null);
		}
		go.SetActive(true);
		Step(2);
		Hold(KeyCode.Q, 3);
		Assert.Equal(SM.ChantSuppressorIdle, suppressor.m_eCurrentState);

		suppressor.transform.position = new Vector3(1f, 0f, 0f);
		Hold(KeyCode.Q, 3);
		Assert.Equal(SM.ChantSuppressorAlterted, suppressor.m_eCurrentState);
		Assert.Equal(ChantSuppressor.State.Zap, suppressor.m_eState);
	}

	[Fact]
	public void TheShrykullIsGainedUsedAndSpent()
	{
		Abe abe = Playing();

		abe.AddShrykullCharges(1);
		Step(2);
		Assert.True(abe.hasShrykull);
		Input.SetKey(KeyCode.Q, true);
		Assert.True(Until(() => App.Player is ShyrkullController));
		Assert.Equal(SM.AbeShrykull, abe.m_eCurrentState);
		Assert.True(abe.hidden);

		// Letting go of the chant ends the attack; the Shrykull goes and the charge is spent.
		Input.SetKey(KeyCode.Q, false);
		Assert.True(Until(() => App.Player == abe));
		Step(2);
		Assert.False(abe.hasShrykull);
		Assert.False(abe.hidden);
	}

	[Fact]
	public void AbesWordsAreHeardAndElumAnswers()
	{
		Abe abe = Playing();
		Elum elum = Elum(0.8f);
		Assert.True(Until(() => elum.m_eCurrentState == SM.ElumUnmountedFollowIdle));

		Hold(KeyCode.Alpha3);
		Assert.Equal(SM.AbeGamespeakWait, abe.m_eCurrentState);
		Step(1);
		Assert.Equal(SM.AbeIdle, abe.m_eCurrentState);
		Assert.True(Ear2.GetInstance().CheckWordFromTarget(Ear2.Word.AbeWait, abe.transform));
		Assert.True(EventEar.GetInstance().CheckEvent(EventEar.Event.AbeWait));
		Assert.True(Until(() => elum.m_eCurrentState == SM.ElumBrainlessSpeak, 5));

		Hold(KeyCode.Alpha1);
		Assert.Equal(SM.AbeGamespeakHello, abe.m_eCurrentState);
		Step(1);
		Assert.True(Ear2.GetInstance().CheckWordFromTarget(Ear2.Word.AbeHello, abe.transform));

		// A word pressed while he turns isn't spoken: speech starts only from the idle clip.
		Hold(KeyCode.LeftArrow);
		Hold(KeyCode.Alpha2);
		Step(1);
		Assert.Equal(SM.AbeTurn, abe.m_eCurrentState);
		Assert.False(Ear2.GetInstance().CheckWordFromTarget(Ear2.Word.AbeFollowMe, abe.transform));
	}

	[Fact]
	public void AbeAimsAndThrowsWhatHeHolds()
	{
		Abe abe = Playing();
		Assert.Equal(ePickUpType.Rock, LevelSettings.getInstance().PickUpType);

		// Interact with nothing in reach: the no-ammo shrug.
		Hold(KeyCode.E);
		Assert.Equal(SM.AbeStoodNoAmmo, abe.m_eCurrentState);
		Step(1);
		Assert.Equal(SM.AbeIdle, abe.m_eCurrentState);

		// With no ammo the aim puts a coin in his hand, and the throw lets it go.
		Input.SetKey(KeyCode.R, true);
		Step(2);
		Assert.Equal(SM.AbeStoodAim, abe.m_eCurrentState);
		PickUp coin = abe.m_RightHand.GetComponentInChildren<Coin>();
		Assert.NotNull(coin);
		Hold(KeyCode.F);
		Assert.True(Until(() => coin.transform.parent == null, 30));
		Assert.Equal(0, abe.NumPickUps);
		Input.SetKey(KeyCode.R, false);
		Assert.True(Until(() => abe.m_eCurrentState == SM.AbeIdle));

		// A proximity mine on the floor about 4 m ahead, where a level throw at 10 m/s from hand height lands.
		GameObject explosion = FrameLoop.NewPrefab("Explosion");
		explosion.AddComponent<Explosion>();
		GameObject go = new GameObject("Mine");
		go.transform.position = new Vector3(4f, 0f, 0f);
		go.SetActive(false);
		go.AddComponent<Animator>();
		go.AddComponent<SoundPlayer>();
		BoxCollider trigger = go.AddComponent<BoxCollider>();
		trigger.isTrigger = true;
		trigger.size = new Vector3(1f, 0.2f, 1f);
		ProximityMine mine = go.AddComponent<ProximityMine>();
		mine.m_cBlastZone = Child<OOBB>(go, "Blast").transform;
		mine.m_cKnockOverZone = Child<OOBB>(go, "KnockOver");
		mine.m_cExplosionEffect = explosion;
		go.SetActive(true);

		// Two rocks (as a checkpoint gives them back): one is aimed level and thrown at the stood throw power.
		abe.NumPickUps = 2;
		Input.SetKey(KeyCode.R, true);
		Step(2);
		PickUp held = abe.m_RightHand.GetComponentInChildren<Rock>();
		Assert.NotNull(held);
		Hold(KeyCode.F);
		Assert.True(Until(() => held.transform.parent == null, 30));
		Assert.Equal(1, abe.NumPickUps);
		Assert.Equal(10f, held.rigidbody.velocity.x, 3);
		Assert.Equal(0f, held.rigidbody.velocity.y, 3);
		Input.SetKey(KeyCode.R, false);
		// It lands on the mine, which goes off and takes the rock.
		Assert.True(Until(() => !mine.Active, 60));
		Assert.True(held == null);
	}

	// The dispenser's trigger tells Abe it is in reach; interact presses its button and starts it.
	[Fact]
	public void InteractAtADispenserPressesItsButton()
	{
		Abe abe = Playing();
		GameObject go = new GameObject("GrenadeDispenser");
		go.SetActive(false);
		go.transform.position = new Vector3(1f, 0f, 0f);
		go.AddComponent<Animator>();
		go.AddComponent<Savable>();
		go.AddComponent<Spawner>();
		GrenadeDispenser dispenser = go.AddComponent<GrenadeDispenser>();
		dispenser.m_cButtonTargetMatch = Child<Transform>(go, "ButtonTarget");
		BoxCollider reach = Child<BoxCollider>(go, "Reach");
		reach.gameObject.layer = PhysicsMasks.TriggerLayer;
		reach.isTrigger = true;
		reach.size = new Vector3(3f, 2f, 2f);
		reach.transform.position = new Vector3(0f, 1f, 0f);
		reach.gameObject.AddComponent<GrenadeDispenserTrigger>();
		go.SetActive(true);
		Step(2);

		Hold(KeyCode.E);
		Assert.Equal(SM.AbeButtonTo, abe.m_eCurrentState);
		Step(1);
		Assert.Equal(SM.GrenadeDispenserDispense, dispenser.m_eCurrentState);
	}

	[Fact]
	public void InteractNearARockCrouchesToPickItUp()
	{
		Abe abe = Playing();
		Transform rock = (Transform)Object.Instantiate(GameSettings.rockPrefab, new Vector3(0.5f, 0.1f, 0f), Quaternion.identity);
		Step(2);
		Hold(KeyCode.E);
		Assert.Equal(SM.AbeToCrouched, abe.m_eCurrentState);
		Assert.NotNull(abe.CheckForAutomaticPickUps());
	}

	[Fact]
	public void AbeMountsElumAndRidesAsAbeElum()
	{
		Abe abe = Playing();
		Elum elum = Elum(0.8f);
		Assert.True(Until(() => elum.m_eCurrentState == SM.ElumUnmountedFollowIdle));
		Assert.Same(elum, abe.m_cElum);

		// Elum won't take a rider now: interact finds nothing and Abe shrugs.
		elum.m_bMountable = false;
		Hold(KeyCode.E);
		Assert.Equal(SM.AbeStoodNoAmmo, abe.m_eCurrentState);
		Assert.True(Until(() => abe.m_eCurrentState == SM.AbeIdle));

		elum.m_bMountable = true;
		Hold(KeyCode.E);
		Assert.Equal(SM.AbeMount, abe.m_eCurrentState);
		Assert.Equal(SM.ElumMounted, elum.m_eCurrentState);
		Assert.True(Until(() => App.Player is AbeElum));
		Assert.Same(App.Player, abe.m_cAbeElum);
		Assert.Equal(SM.AbeEmpty, abe.m_eCurrentState);
		Assert.True(abe.hidden);
		Step(2);
		Assert.Equal(SM.ElumEmpty, elum.m_eCurrentState);
	}

	[Fact]
	public void HoneyOnElumsSplineDrawsHimAway()
	{
		Playing();
		Elum elum = Elum(0.8f);
		Assert.True(Until(() => elum.m_eCurrentState == SM.ElumUnmountedFollowIdle));
		GameObject go = new GameObject("Honey");
		go.SetActive(false);
		go.transform.position = new Vector3(-6f, 0f, 0f);
		Honey honey = go.AddComponent<Honey>();
		honey.m_cFrontSpline = GameObject.Find("Floor Spline").GetComponent<BezierSplineGO>();
		honey.m_bEnabled = false;
		go.SetActive(true);

		// Honey that is switched off draws him not; switched on, he walks to it.
		Step(10);
		Assert.Equal(SM.ElumUnmountedFollowIdle, elum.m_eCurrentState);
		honey.m_bEnabled = true;
		Assert.True(Until(() => elum.m_eCurrentState == SM.ElumUnmountedHoneyWalk, 10));
	}

	[Fact]
	public void ElumKilledAfterAbeDiesGoesToTheAbeDeadState()
	{
		Abe abe = Playing();
		Elum elum = Elum(0.8f);
		Assert.True(Until(() => elum.m_eCurrentState == SM.ElumUnmountedFollowIdle));
		Messenger.SendMessage(new TakeDamageMessage(TakeDamageMessage.Types.Grinder, 100, 0f, App.getInstance().transform), abe.transform);
		Assert.True(abe.Dead);
		Step(1);
		Assert.Equal(SM.ElumBrainlessHowlLoop, elum.m_eCurrentState);

		// Lethal damage after Abe's death plays the sad speak, then the queued AbeDead state.
		elum.TakeDamageInterface(new TakeDamageMessage(TakeDamageMessage.Types.Shot, 100, 0f, abe.transform));
		Assert.Equal(SM.ElumBrainlessSpeak, elum.m_eCurrentState);
		Assert.True(Until(() => elum.m_eCurrentState == SM.ElumUnmountedAbeDead, 30));
	}

	// Elum walking into a manual bell rings it; the level's scripted event answers by striking the Elum bell.
	[Fact]
	public void ElumRingsAManualBellThatStrikesTheElumBell()
	{
		Playing();
		GameObject bellGO = new GameObject("ElumBell");
		bellGO.SetActive(false);
		bellGO.AddComponent<Animator>();
		bellGO.AddComponent<Savable>();
		ElumBell bell = bellGO.AddComponent<ElumBell>();
		bell.m_cShockwave = bellGO.AddComponent<Shockwave>();
		bellGO.SetActive(true);
		GameObject manual = new GameObject("ManualElumBell");
		manual.layer = PhysicsMasks.TriggerLayer;
		manual.transform.position = new Vector3(3f, 1.5f, 0f);
		BoxCollider box = manual.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(1f, 2f, 4f);
		manual.AddComponent<Savable>();
		manual.AddComponent<ManualElumBell>();
		ScriptedEvent scripted = manual.AddComponent<ScriptedEvent>();
		scripted.ScriptedInputs[0].InputEvent = ScriptedEvent.ScriptedEventMethod.RingBell;
		scripted.ScriptedInputs[0].InputMask = ScriptedEvent.ScriptedEventMask.Elum;
		scripted.ScriptedInputs[0].ScriptedOutputs[0].OutputEvent = ScriptedEvent.ScriptedEventMethod.ElumBellActivate;
		scripted.ScriptedInputs[0].ScriptedOutputs[0].OutputTransform = bellGO.transform;
		Step(2);
		Assert.Equal(SM.ElumBellIdle, bell.m_eCurrentState);

		Elum(3f);
		Assert.True(Until(() => bell.m_eCurrentState == SM.ElumBellStrike, 10));
	}
}
