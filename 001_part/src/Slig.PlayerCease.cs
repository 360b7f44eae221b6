/*
 * Ends a burst of fire. Entry raises the shoot-stop trigger, execute waits until the animator
 * rests in idle with no transition running before switching to player idle, and exit clears the
 * bullet counter.
 */
using UnityEngine;

// States and sub-states concept based on: http://wiki.unity3d.com/index.php?title=Finite_State_Machine

public partial class Slig
{
	private void PlayerCeaseEnter()
	{
		m_eBrain = SligBrain.Player;
		m_eState = States.Cease;
		
		SetAnimatorFlag(AnimatorFlag.tShootStop);
	}
	
	private void PlayerCeaseExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
		{
			SetState(JAWStateMachine.SMStates.SligPlayerIdle);
			return;
		}
	}
	
	private void PlayerCeaseExit()
	{
		m_nBulletCounter = 0;
	}	
}
