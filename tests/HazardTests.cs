/*
 * Builds hazards by hand next to Abe in CreatureLevel's level and steps the frame loop to check
 * the states they reach: a Glukkon killed by the Shrykull's zap and the boardroom gas countdown,
 * bee hives broken by thrown rocks, chant flies reacting to Abe's chant, and bats. Each hazard is
 * wired on inactive GameObjects and switched on only once every field is set. The Hive, Thrown and
 * Bat helpers build the shared parts, and the tests then read states, Dead flags and spawned gib
 * clones.
 */
using UnityEngine;
using Xunit;

// The boardroom's Glukkons and gas, and bee hives, beside Abe in the first level, run by the frame loop.
public class HazardTests
{
	public HazardTests()
	{
		FrameLoop.Reset();
	}

	[Fact]
	public void AShrykullZappedGlukkonGibsAndTheGasCountdownKillsAbe()
	{
		Abe abe = CreatureLevel.Level();
		GameObject glukkon = new GameObject("Glukkon");
		// Components added to an inactive object do their start-up on SetActive(true), after the
		// fields below have been set.
		glukkon.SetActive(false);
		glukkon.AddComponent<Animator>();
		glukkon.AddComponent<Savable>();
		glukkon.AddComponent<Zappable>();
		Glukkon cGlukkon = glukkon.AddComponent<Glukkon>();
		cGlukkon.m_cGibs = FrameLoop.NewPrefab("GlukkonGibs").transform;
		GameObject room = new GameObject("BoardroomGas");
		room.SetActive(false);
		BoardroomGasController gas = room.AddComponent<BoardroomGasController>();
		// The 3 is the countdown's length in seconds, which the later gas step depends on.
		gas.m_cGasCountdownDuration = CreatureLevel.Int(3);
		gas.m_pulseTime = 0.5f;
		gas.m_gasDelay = 0.5f;
		gas.m_abeDeathTime = 1f;
		gas.m_maxGasDensity = 1f;
		GameObject timer = CreatureLevel.Kid("GasTimer", room);
		timer.AddComponent<BoardroomGas>();
		CreatureLevel.Kid("Gas_Timer_Screen", timer).AddComponent<MeshRenderer>().material = new Material((Shader)null);
		CreatureLevel.Kid("GasParticles", timer).AddComponent<ParticleSystem>();
		GameObject vapor = CreatureLevel.Kid("Vapor", room);
		vapor.AddComponent<MeshRenderer>();
		VaporVolume cVapor = vapor.AddComponent<VaporVolume>();
		cVapor.density = 0f;
		glukkon.SetActive(true);
		room.SetActive(true);
		// Two steps give the activated Glukkon and gas room their first frames before any message
		// is sent.
		CreatureLevel.Step(2);

		// A shot means nothing to a Glukkon; the Shrykull's zap kills it, and it bursts into gibs.
		glukkon.SendMessage("TakeDamageInterface", new TakeDamageMessage(TakeDamageMessage.Types.Shot, 100, 0f, abe.transform));
		CreatureLevel.Step(1);
		Assert.Equal(JAWStateMachine.SMStates.GlukkonIdle, cGlukkon.m_eCurrentState);
		glukkon.SendMessage("TakeDamageInterface", new TakeDamageMessage(TakeDamageMessage.Types.Shrykull, 100, 0f, abe.transform));
		CreatureLevel.Step(1);
		Assert.Equal(JAWStateMachine.SMStates.GlukkonDeathZap, cGlukkon.m_eCurrentState);
		Assert.True(glukkon.GetComponent<Zappable>().m_cHasBeenZapped);
		// The gibs are checked by the "(Clone)" suffix Unity gives instantiated prefabs.
		Assert.True(Scenes.RunUntil(() => !glukkon.activeSelf, 60));
		Assert.NotNull(GameObject.Find("GlukkonGibs(Clone)"));

		// The level's ScriptedEvent output starts the 3 second countdown; then the gas comes in and kills Abe.
		room.SendMessage("startGasTimer");
		// Abe must still be alive after 90 frames; the vapor density has to rise above 0 before he
		// dies of gas.
		CreatureLevel.Step(90);
		Assert.False(abe.Dead);
		Assert.True(Scenes.RunUntil(() => cVapor.density > 0f, 30));
		Assert.True(Scenes.RunUntil(() => abe.Dead, 60));
		Assert.Equal(JAWStateMachine.SMStates.AbeDeathGas, abe.m_eCurrentState);
	}

	/// <summary>
	/// Builds a hive at (x, 2) with a trigger sphere and a child Bees object holding a 10-drone
	/// Swarm; the lifetime and dropoff times of 20 seconds are much longer than any wait in these
	/// tests.
	/// </summary>
	static Bees Hive(float x, bool breakable)
	{
		GameObject hive = new GameObject("Hive");
		hive.SetActive(false);
		hive.transform.position = new Vector3(x, 2f, 0f);
		hive.AddComponent<SphereCollider>().isTrigger = true;
		Hive cHive = hive.AddComponent<Hive>();
		cHive.Breakable = breakable;
		cHive.m_cHoneyDrip = CreatureLevel.Kid("HoneyDrip", hive).transform;
		GameObject drone = FrameLoop.NewPrefab("Bee");
		drone.AddComponent<ParticleSystem>();
		GameObject bees = CreatureLevel.Kid("Bees", hive);
		Swarm swarm = bees.AddComponent<Swarm>();
		swarm.dronePrefab = drone.transform;
		swarm.droneCount = 10;
		Bees cBees = bees.AddComponent<Bees>();
		cBees.AttackCharacters = Character.Types.Abe;
		cBees.m_cDamageRateMudokon = CreatureLevel.Int(50);
		cBees.m_cTimeBetweenStings = CreatureLevel.Float(0.5f);
		cBees.m_swarmLifetime = 20f;
		cBees.m_dropoffTime = 20f;
		hive.SetActive(true);
		return cBees;
	}

	// A pickup in flight as Abe's throw leaves it.
	static T Thrown<T>(Vector3 position) where T : PickUp
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		go.transform.position = position;
		go.AddComponent<Rigidbody>();
		SphereCollider sphere = go.AddComponent<SphereCollider>();
		sphere.radius = 0.1f;
		go.AddComponent<SmartSplineController>();
		go.AddComponent<TrailRenderer>();
		T pickUp = go.AddComponent<T>();
		pickUp.m_cPickupRange = CreatureLevel.Kid("PickupRange", go).AddComponent<Sphere>();
		pickUp.m_cThrowParticle = CreatureLevel.Kid("ThrowFx", go).AddComponent<ParticleSystem>();
		pickUp.m_cSparkleParticle = CreatureLevel.Kid("SparkleFx", go).AddComponent<ParticleSystem>();
		// Only a Coin gets its sphere and an extra box collider assigned; other pickup types skip
		// this.
		Coin coin = pickUp as Coin;
		if (coin != null)
		{
			coin.m_cCoinSphereCollider = sphere;
			coin.m_cCoinBoxCollider = go.AddComponent<BoxCollider>();
		}
		go.SetActive(true);
		return pickUp;
	}

	[Fact]
	public void BeesOfAHiveChaseAndStingAbeAndAThrownRockBreaksABreakableHive()
	{
		Abe abe = CreatureLevel.Level();
		// The open hive is at x 3 and the breakable one at x -3, both within Abe's range per the
		// assertions below.
		Bees bees = Hive(3f, false);
		Bees sealedIn = Hive(-3f, true);
		CreatureLevel.Step(2);
		// Abe is within range of both: the open hive's bees come out, the breakable hive's stay in.
		Assert.Equal(Bees.State.OutsideHive, bees.state);
		Assert.Equal(Bees.State.InHive, sealedIn.state);

		// A coin thrown into the breakable hive does nothing; a rock breaks it and lets its bees out.
		Thrown<Coin>(sealedIn.transform.position);
		CreatureLevel.Step(2);
		// Bees sits on a child of the hive, so the Hive component is found on its parent.
		Assert.False(sealedIn.transform.parent.GetComponent<Hive>().Broken);
		Thrown<Rock>(sealedIn.transform.position);
		CreatureLevel.Step(2);
		Assert.True(sealedIn.transform.parent.GetComponent<Hive>().Broken);
		Assert.NotEqual(Bees.State.InHive, sealedIn.state);

		// The bees fly to Abe and sting him to death, then leave.
		Assert.True(Scenes.RunUntil(() => bees.state == Bees.State.Chase, 30));
		Assert.True(Scenes.RunUntil(() => abe.Dead, 90));
		Assert.Equal(JAWStateMachine.SMStates.AbeDeathBees, abe.m_eCurrentState);
		// One step after Abe dies, the bees go from chasing to leaving.
		CreatureLevel.Step(1);
		Assert.Equal(Bees.State.Exit, bees.state);
	}

	[Fact]
	public void AThrownRockBreaksABreakableHiveWithNoHoneyDrip()
	{
		CreatureLevel.Level();
		Bees sealedIn = Hive(-3f, true);
		Hive hive = sealedIn.transform.parent.GetComponent<Hive>();
		// The honey drip is optional (the hive's restore checks for it); breaking must not need it.
		hive.m_cHoneyDrip = null;
		CreatureLevel.Step(2);
		Thrown<Rock>(sealedIn.transform.position);
		CreatureLevel.Step(2);
		Assert.True(hive.Broken);
		Assert.NotEqual(Bees.State.InHive, sealedIn.state);
	}

	[Fact]
	public void ChantFliesFormWordsWhileAbeChantsNearThem()
	{
		Abe abe = CreatureLevel.Level();
		Texture2D font = new Texture2D(256, 256);
		for (int x = 0; x < 256; x++)
		{
			for (int y = 0; y < 256; y++)
			{
				font.SetPixel(x, y, Color.red);
			}
		}
		GameObject go = new GameObject("ChantFlies");
		go.SetActive(false);
		go.transform.position = new Vector3(3f, 2f, 0f);
		GameObject drone = FrameLoop.NewPrefab("Fly");
		drone.AddComponent<ParticleSystem>();
		Swarm swarm = go.AddComponent<Swarm>();
		swarm.dronePrefab = drone.transform;
		// A large drone count is given so there are plenty of flies to form the words.
		swarm.droneCount = 4000;
		ChantFlies flies = go.AddComponent<ChantFlies>();
		flies.m_fontTexture = font;
		go.SetActive(true);
		CreatureLevel.Step(3);
		// True here means the flies are resting in their swarm; they report false while they spell
		// out words.
		Assert.True(flies.IsOkayToTemporarilyDeactivate());

		// Abe chants with the flies inside his range: they leave their swarm to spell out the words.
		Input.SetKey(KeyCode.Q, true);
		Assert.True(Scenes.RunUntil(() => !flies.IsOkayToTemporarilyDeactivate(), 30));
		Input.SetKey(KeyCode.Q, false);
		Assert.True(Scenes.RunUntil(() => flies.IsOkayToTemporarilyDeactivate(), 30));
	}

	/// <summary>
	/// Each bat hangs under the shared Bats parent and follows the first BezierSplineGO the scene
	/// search returns.
	/// </summary>
	static Bat Bat(GameObject bats, float x, bool bStartActive)
	{
		GameObject go = CreatureLevel.Kid("Bat", bats);
		go.transform.position = new Vector3(x, 1f, 0f);
		go.AddComponent<Savable>();
		go.AddComponent<Animator>();
		SphereCollider sphere = go.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		sphere.radius = 0.3f;
		go.AddComponent<RepeatController>().BezierSplineGO = (BezierSplineGO)Object.FindObjectOfType(typeof(BezierSplineGO));
		Bat bat = go.AddComponent<Bat>();
		bat.m_cSpeed = CreatureLevel.Float(5f);
		bat.m_cDamage = CreatureLevel.Int(100);
		bat.m_startActive = bStartActive;
		bat.m_cBatGib = FrameLoop.NewPrefab("BatGib");
		return bat;
	}

	[Fact]
	public void ABatFliesAlongItsSplineIntoAbeAndAThrownRockBlowsAnotherUp()
	{
		Abe abe = CreatureLevel.Level();
		GameObject bats = new GameObject("Bats");
		bats.SetActive(false);
		bats.AddComponent<Bats>();
		// The flyer starts active at x -10 and flies toward Abe; the sleeper at x 8 waits idle.
		Bat flyer = Bat(bats, -10f, true);
		Bat sleeper = Bat(bats, 8f, false);
		bats.SetActive(true);
		CreatureLevel.Step(2);
		Assert.Equal(JAWStateMachine.SMStates.BoombatFly, flyer.m_eCurrentState);
		Assert.Equal(JAWStateMachine.SMStates.BoombatIdle, sleeper.m_eCurrentState);

		Thrown<Rock>(sleeper.transform.position);
		CreatureLevel.Step(2);
		Assert.True(sleeper.Dead);
		Assert.NotNull(GameObject.Find("BatGib(Clone)"));

		Assert.True(Scenes.RunUntil(() => abe.Dead, 90));
		// The flyer has to be within a unit of x 0 when Abe dies, so the kill came from it
		// reaching him.
		Assert.InRange(flyer.transform.position.x, -1f, 1f);
		// The bat's kill ends in the same death state as the bees' sting kill.
		Assert.Equal(JAWStateMachine.SMStates.AbeDeathBees, abe.m_eCurrentState);
	}
}
