/*
 * Pushes against a wall. Entry crossfades into the push clip over 0.05, and any input not toward
 * the facing side moves on to push-wall stop.
 */
using UnityEngine;

// States and sub-states concept based on: http://wiki.unity3d.com/index.php?title=Finite_State_Machine

public partial class Slig
{
	private void PlayerPushWallEnter()
	{
		m_eBrain = SligBrain.Player;
		m_eState = States.PushWall;

		Animator.CrossFade(m_nPushWallState, 0.05f);
	}
	
	private void PlayerPushWallExecute()
	{
		if (InputNotInFacingDirection)
		{
			SetState(JAWStateMachine.SMStates.SligPlayerPushWallStop);
			return;
		}
	}
	
	private void PlayerPushWallExit()
	{
	}
}
