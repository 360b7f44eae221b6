using UnityEngine;
using Xunit;

// A chained Slog and a Slog kennel beside Abe in the first level, run by the frame loop.
public class SlogTests
{
	public SlogTests()
	{
		FrameLoop.Reset();
	}

	static Transform Light(SlogKennel kennel, string name, Material off)
	{
		GameObject light = CreatureLevel.Kid(name, kennel.gameObject);
		light.AddComponent<MeshRenderer>().materials = new Material[] { off, off };
		return light.transform;
	}

	static SlogKennel Kennel(int nSlogs)
	{
		GameObject go = new GameObject("SlogKennel");
		go.SetActive(false);
		go.AddComponent<Animator>();
		go.AddComponent<Savable>();
		SlogKennel kennel = go.AddComponent<SlogKennel>();
		kennel.m_cSlogKennelGeo = CreatureLevel.Kid("Geo", go).transform;
		kennel.m_cSlogKennelGeo.gameObject.AddComponent<Animator>();
		CreatureLevel.Kid("Light", go).AddComponent<Light>();
		kennel.m_cSplineMarker = CreatureLevel.Kid("SplineMarker", go).AddComponent<BezierSplineGOController>();
		kennel.m_matOffMaterial = new Material((Shader)null) { name = "Off" };
		kennel.m_matAmberMaterial = new Material((Shader)null) { name = "Amber" };
		kennel.m_matRedMaterial = new Material((Shader)null) { name = "Red" };
		kennel.m_cClosedLight = Light(kennel, "Closed", kennel.m_matOffMaterial);
		kennel.m_cWarningLightLeft = Light(kennel, "WarningLeft", kennel.m_matOffMaterial);
		kennel.m_cWarningLightRight = Light(kennel, "WarningRight", kennel.m_matOffMaterial);
		kennel.m_cOpenLightLeft = Light(kennel, "OpenLeft", kennel.m_matOffMaterial);
		kennel.m_cOpenLightRight = Light(kennel, "OpenRight", kennel.m_matOffMaterial);
		kennel.m_cNumSlogsToSpawn = CreatureLevel.Int(nSlogs);
		go.SetActive(true);
		return kennel;
	}

	[Fact]
	public void ChainedSlogAngersAtAbeAndAKennelWarnsThenOpens()
	{
		CreatureLevel.Level();
		Slog slog = CreatureLevel.Creature<Slog>(4f, -90f, 1f);
		slog.m_sleepZs = CreatureLevel.SleepZs(slog.gameObject);
		slog.m_nWakeThreshold = 1;
		slog.m_nBarkThreshold = 2;
		slog.m_nAttackThreshold = 3;
		slog.m_cProximityAnger = CreatureLevel.Int(1);
		slog.m_fProximityRange = 6f;
		slog.gameObject.SetActive(true);
		SlogKennel kennel = Kennel(1);
		SlogKennel empty = Kennel(0);
		CreatureLevel.Step(1);
		Assert.Equal(JAWStateMachine.SMStates.SlogChainedIdle, slog.m_eCurrentState);
		// Abe standing near makes it angrier each tenth of a second: it barks, then goes for him.
		Assert.True(Scenes.RunUntil(() => slog.m_eCurrentState == JAWStateMachine.SMStates.SlogChainedAngry, 30));
		Assert.True(Scenes.RunUntil(() => slog.m_eCurrentState == JAWStateMachine.SMStates.SlogBrainlessSpecialBark, 30));

		// The level's ScriptedEvent output: the kennel lights its warnings one by one, then opens.
		kennel.SendMessage("SlogKennelActivate");
		empty.SendMessage("SlogKennelActivate");
		CreatureLevel.Step(2);
		Assert.Equal(JAWStateMachine.SMStates.SlogKennelWarning, kennel.m_eCurrentState);
		Assert.StartsWith("Amber", kennel.m_cClosedLight.renderer.materials[1].name);
		// A kennel with no Slogs left to release stays shut.
		Assert.Equal(JAWStateMachine.SMStates.SlogKennelIdle, empty.m_eCurrentState);
		Assert.True(Scenes.RunUntil(() => kennel.m_eCurrentState == JAWStateMachine.SMStates.SlogKennelOpening, 60));
		Assert.StartsWith("Red", kennel.m_cOpenLightLeft.renderer.materials[1].name);
		// The door opens by the kennel's animation (art, not here): the Slog comes out once it reaches its open state.
		Assert.True(kennel.m_cSlogKennelGeo.GetComponent<Animator>().GetBool("tOpen"));
	}
}
