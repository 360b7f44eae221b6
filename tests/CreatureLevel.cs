using System.IO;
using UnityEngine;
using Xunit;

// The start's first level with Abe, and the creatures built beside him as a scene holds them (plain
// objects with the components and inspector fields their code reads).
public static class CreatureLevel
{
	// A new game played into the first level, as from the front end.
	public static Abe Level()
	{
		FrameLoop.Reset();
		Application.persistentDataPath = Directory.CreateTempSubdirectory("creatures").FullName;
		Scenes.BuildBoot();
		Assert.True(Scenes.RunUntil(Scenes.FrontEndShows, 600));
		App.getInstance().StartNewGame();
		Assert.True(Scenes.RunUntil(() => Scenes.AppState == App.eState.Playing, 600));
		return App.abe;
	}

	public static void Step(int nFrames)
	{
		for (int i = 0; i < nFrames; i++)
		{
			FrameLoop.Step();
		}
	}

	// A key held for one frame.
	public static void Press(KeyCode key)
	{
		Input.SetKey(key, true);
		FrameLoop.Step();
		Input.SetKey(key, false);
	}

	public static GameObject Kid(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	public static DifficultyValuesInt Int(int n)
	{
		return new DifficultyValuesInt(new DifficultyValuesInt.DifficultyDataInt(App.getInstance().m_eDifficultyLevel, n));
	}

	public static DifficultyValuesFloat Float(float f)
	{
		return new DifficultyValuesFloat(new DifficultyValuesFloat.DifficultyDataFloat(App.getInstance().m_eDifficultyLevel, f));
	}

	// Inactive until the caller has set its inspector fields; yaw -90 faces Abe from his right.
	public static T Creature<T>(float x, float yaw, float height = 1.8f) where T : Character
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		go.transform.position = new Vector3(x, 0f, 0f);
		go.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
		Animator animator = go.AddComponent<Animator>();
		animator.SetFloat("fHeight", height);
		animator.SetFloat("fRadius", 0.4f);
		go.AddComponent<CharacterController>();
		go.AddComponent<SmartSplineController>();
		go.AddComponent<Savable>();
		go.AddComponent<UpperBodyControl>();
		go.AddComponent<DeathPlaneEvent>();
		Kid("Blob Shadow", go);
		return go.AddComponent<T>();
	}

	public static SleepController SleepZs(GameObject go)
	{
		SleepController zs = Kid("Zs", go).AddComponent<SleepController>();
		zs.m_Zs = zs.gameObject.AddComponent<ParticleSystem>();
		return zs;
	}

	public static Slig Slig(float x, float yaw, Slig.InitialStates eInitial)
	{
		Slig s = Creature<Slig>(x, yaw);
		GameObject go = s.gameObject;
		s.InitialState = eInitial;
		s.m_vecSoftHearingExtents = new Vector3(6f, 3f, 3f);
		s.m_vecHardHearingExtents = new Vector3(4f, 3f, 3f);
		s.m_cPossessionParticles = Kid("Possession", go).AddComponent<ParticleSystem>();
		s.m_cGunMuzzle = Kid("Muzzle", go).transform;
		s.m_Chest = Kid("Chest", go).transform;
		s.m_cMask = Kid("Mask", go).transform;
		s.m_cVisorScanner = Kid("Visor", go).AddComponent<ScannerLaser>();
		s.m_cVisorScanTarget = Kid("ScanTarget", go);
		s.m_cVisorScanStart = Kid("ScanStart", go);
		s.m_cVisorScanReturn = Kid("ScanReturn", go);
		s.m_sleepZs = SleepZs(go);
		s.m_fPossessionTimerDuration = 0.5f;
		return s;
	}
}
