/*
 * Plays the slig back to idle after a cancelled depossession. Entry raises the idle trigger while
 * m_eState stays Depossessed, and execute hands over to player idle once the animator is in idle
 * and not transitioning.
 */
using UnityEngine;

// States and sub-states concept based on: http://wiki.unity3d.com/index.php?title=Finite_State_Machine

public partial class Slig
{
	private void PlayerDepossessedToIdleEnter()
	{
		m_eBrain = SligBrain.Player;
		m_eState = States.Depossessed;
		
		SetAnimatorFlag(AnimatorFlag.tIdle);
	}
	
	private void PlayerDepossessedToIdleExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
		{
			SetState(JAWStateMachine.SMStates.SligPlayerIdle);
		}
	}
	
	private void PlayerDepossessedToIdleExit()
	{
	}
}
