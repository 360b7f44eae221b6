/*
 * Leaves a wall push. Entry crossfades to the idle clip over 0.05, and execute switches to player
 * idle once the animator is in idle with no transition running.
 */
using UnityEngine;

// States and sub-states concept based on: http://wiki.unity3d.com/index.php?title=Finite_State_Machine

public partial class Slig
{
	private void PlayerPushWallStopEnter()
	{
		m_eBrain = SligBrain.Player;
		m_eState = States.PushWall;
		
		Animator.CrossFade(m_nIdleState, 0.05f);
	}
	
	private void PlayerPushWallStopExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
		{
			SetState(JAWStateMachine.SMStates.SligPlayerIdle);
		}
	}
	
	private void PlayerPushWallStopExit()
	{
	}
}
