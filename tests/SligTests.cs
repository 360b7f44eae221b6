using UnityEngine;
using Xunit;

// Sligs beside Abe in the first level, run by the frame loop.
public class SligTests
{
	public SligTests()
	{
		FrameLoop.Reset();
	}

	[Fact]
	public void SligsSeeAbeAndWakeAtHisHelloWhenInHearing()
	{
		CreatureLevel.Level();
		Slig guard = CreatureLevel.Slig(5f, -90f, Slig.InitialStates.Patrol);
		Slig near = CreatureLevel.Slig(-3f, 90f, Slig.InitialStates.Sleep);
		Slig far = CreatureLevel.Slig(-20f, 90f, Slig.InitialStates.Sleep);
		guard.gameObject.SetActive(true);
		near.gameObject.SetActive(true);
		far.gameObject.SetActive(true);
		CreatureLevel.Step(5);
		// The guard sees Abe and takes aim; the sleepers sleep.
		Assert.Equal(JAWStateMachine.SMStates.SligShootAim, guard.m_eCurrentState);
		Assert.True(guard.Animator.GetBool("tAim"));
		Assert.Equal(JAWStateMachine.SMStates.SligSleepIdle, near.m_eCurrentState);

		// While input is ignored Abe says nothing and nobody wakes.
		InputManager.IgnorePlayerInput = true;
		CreatureLevel.Press(KeyCode.Alpha1);
		CreatureLevel.Step(3);
		InputManager.IgnorePlayerInput = false;
		Assert.Equal(JAWStateMachine.SMStates.SligSleepIdle, near.m_eCurrentState);

		// Hello (gamespeak slot 1): the Slig within hearing wakes; the far one sleeps on.
		CreatureLevel.Press(KeyCode.Alpha1);
		CreatureLevel.Step(3);
		Assert.Equal(JAWStateMachine.SMStates.SligBrainlessWakeUp, near.m_eCurrentState);
		Assert.Equal(JAWStateMachine.SMStates.SligSleepIdle, far.m_eCurrentState);
	}

	[Fact]
	public void ChantingPossessesASligThatBecomesThePlayer()
	{
		Abe abe = CreatureLevel.Level();
		Slig slig = CreatureLevel.Slig(-5f, -90f, Slig.InitialStates.Patrol);
		slig.gameObject.SetActive(true);
		CreatureLevel.Step(5);

		Input.SetKey(KeyCode.Q, true);
		Assert.True(Scenes.RunUntil(() => slig.m_eCurrentState == JAWStateMachine.SMStates.SligPlayerPossessed, 60));
		Input.SetKey(KeyCode.Q, false);
		Assert.Equal(JAWStateMachine.SMStates.AbePossession, abe.m_eCurrentState);
		Assert.Same(slig, App.Player);
		Assert.Equal(global::Slig.SligBrain.Player, slig.Brain);

		// Once the possession effect has played out the Slig greets in its own voice; that one-shot waits for the
		// animator controller (art, not here) to bring it back to idle.
		Assert.True(Scenes.RunUntil(() => slig.m_eCurrentState != JAWStateMachine.SMStates.SligPlayerPossessed, 400));
		Assert.Contains(slig.m_eCurrentState, new[] { JAWStateMachine.SMStates.SligBrainlessGamespeakHi, JAWStateMachine.SMStates.SligBrainlessGamespeakLaugh });
		Assert.Same(slig, App.Player);
	}
}
