using UnityEngine;
using Xunit;

// Scrabs and Paramites beside Abe in the first level, run by the frame loop.
public class ScrabParamiteTests
{
	public ScrabParamiteTests()
	{
		FrameLoop.Reset();
	}

	static Scrab Scrab(float x, float yaw, Scrab.InitialState eInitial)
	{
		Scrab scrab = CreatureLevel.Creature<Scrab>(x, yaw, 1.5f);
		scrab.m_cFightParticleSystem = CreatureLevel.Kid("FightTrail", scrab.gameObject).transform;
		scrab.m_eInitialState = eInitial;
		scrab.gameObject.SetActive(true);
		return scrab;
	}

	[Fact]
	public void AScrabChargesAbeTwoScrabsFightAndASentryGivesChaseWhenTold()
	{
		CreatureLevel.Level();
		Scrab charger = Scrab(4f, -90f, global::Scrab.InitialState.Patrol);
		Scrab left = Scrab(-9f, 90f, global::Scrab.InitialState.Patrol);
		Scrab right = Scrab(-6f, -90f, global::Scrab.InitialState.Patrol);
		Scrab sentry = Scrab(-15f, 90f, global::Scrab.InitialState.Sentry);
		CreatureLevel.Step(2);
		Assert.Equal(JAWStateMachine.SMStates.ScrabSentryIdle, sentry.m_eCurrentState);
		// Two Scrabs within fighting range of each other square up, then roar at each other (the roar, then the
		// charge, wait for their animations: art, not here); the lone one that sees Abe pauses, then charges.
		Assert.True(Scenes.RunUntil(() => left.m_eCurrentState == JAWStateMachine.SMStates.ScrabBrainlessRoar
			&& right.m_eCurrentState == JAWStateMachine.SMStates.ScrabBrainlessRoar, 10));
		Assert.True(Scenes.RunUntil(() => charger.m_eCurrentState == JAWStateMachine.SMStates.ScrabAttackRun, 30));
		Assert.True(charger.Animator.GetBool("tMovement"));

		// The level's ScriptedEvent output sets the sentry on Abe, with or without a roar first.
		sentry.SendMessage("ScrabSentryGiveChase");
		CreatureLevel.Step(1);
		Assert.NotEqual(JAWStateMachine.SMStates.ScrabSentryIdle, sentry.m_eCurrentState);
	}

	static Paramite Paramite(float x, float yaw)
	{
		Paramite paramite = CreatureLevel.Creature<Paramite>(x, yaw, 1f);
		return paramite;
	}

	[Fact]
	public void ParamitesFollowAbeWaitForHimAndDropFromWebs()
	{
		CreatureLevel.Level();
		Paramite near = Paramite(4f, 90f);
		Paramite far = Paramite(-18f, 90f);
		Paramite dropper = Paramite(8f, -90f);
		dropper.m_bDropsDown = true;
		GameObject web = FrameLoop.NewPrefab("Web");
		web.AddComponent<MeshFilter>();
		web.AddComponent<MeshRenderer>();
		web.AddComponent<ParamiteWeb>().m_cWebMaterial = new Material((Shader)null);
		dropper.m_cWebPrefab = web;
		dropper.m_cWebAnchor = CreatureLevel.Kid("WebAnchor", dropper.gameObject).transform;
		near.gameObject.SetActive(true);
		far.gameObject.SetActive(true);
		dropper.gameObject.SetActive(true);
		CreatureLevel.Step(3);
		// Within its start range the Paramite follows Abe, keeping its distance; out of range it waits for him.
		Assert.Equal(JAWStateMachine.SMStates.ParamiteFollowFlee, near.m_eCurrentState);
		Assert.Equal(JAWStateMachine.SMStates.ParamiteFollowWaitForAbe, far.m_eCurrentState);
		// The dropper, its web spun, has floor below it at once and lands, letting go of the web.
		Assert.Equal(JAWStateMachine.SMStates.ParamiteDropDownLandLeft, dropper.m_eCurrentState);
		Assert.True(GameObject.Find("Web(Clone)").GetComponent<ParamiteWeb>().m_bDetached);
	}
}
