/*
 * Turns the current gamespeak input into the matching brainless gamespeak state and sets player
 * idle to follow it. With no recognised input it goes straight to player idle.
 */
using UnityEngine;

// States and sub-states concept based on: http://wiki.unity3d.com/index.php?title=Finite_State_Machine

public partial class Slig
{
	private void PlayerGamespeakEnter()
	{
		m_bVisorScannerVisible = false;

		// SligGamespeak yields a States value or null, as the null test in player idle shows; each
		// gamespeak value maps to its brainless counterpart.
		switch (InputManager.SligGamespeak())
		{
		case States.GamespeakHi:
			SetState(JAWStateMachine.SMStates.SligBrainlessGamespeakHi);
			break;
		case States.GamespeakFreeze:
			SetState(JAWStateMachine.SMStates.SligBrainlessGamespeakFreeze);
			break;
		case States.GamespeakGitIm:
			SetState(JAWStateMachine.SMStates.SligBrainlessGamespeakGitIm);
			break;
		case States.GamespeakHereBoy:
			SetState(JAWStateMachine.SMStates.SligBrainlessGamespeakHereBoy);
			break;
		case States.GamespeakBS:
			SetState(JAWStateMachine.SMStates.SligBrainlessGamespeakBS);
			break;
		case States.GamespeakLookOut:
			SetState(JAWStateMachine.SMStates.SligBrainlessGamespeakLookOut);
			break;
		case States.GamespeakSmoBS:
			SetState(JAWStateMachine.SMStates.SligBrainlessGamespeakSmoBS);
			break;
		case States.GamespeakLaugh:
			SetState(JAWStateMachine.SMStates.SligBrainlessGamespeakLaugh);
			break;
		// Null or any other value lands here. The return skips EnqueueState below, so only the
		// direct switch to idle happens.
		default:
			SetState(JAWStateMachine.SMStates.SligPlayerIdle);
			return;
		}

		// This is reached only after a gamespeak state was set, so player idle follows the spoken
		// line.
		EnqueueState(JAWStateMachine.SMStates.SligPlayerIdle);
	}
	
	private void PlayerGamespeakExecute()
	{
	}
	
	private void PlayerGamespeakExit()
	{
	}
}
