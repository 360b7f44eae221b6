/*
 * Player-driven aim state. Entry clears the animator flag. Each frame then checks input in
 * priority order: a shoot press fires, input toward the facing side walks, input away from it
 * turns, and otherwise the state drops to player idle once the animator settles in idle.
 */
using UnityEngine;

// States and sub-states concept based on: http://wiki.unity3d.com/index.php?title=Finite_State_Machine

public partial class Slig
{
	private void PlayerAimEnter()
	{
		m_eBrain = SligBrain.Player;
		m_eState = States.Aim;

		SetAnimatorFlag(AnimatorFlag.None);
	}
	
	private void PlayerAimExecute()
	{
		if (InputManager.ShootPressed())
		{
			SetState(JAWStateMachine.SMStates.SligPlayerFire);
			return;
		}
		
		if (this.InputInFacingDirection)
		{
			SetState(JAWStateMachine.SMStates.SligPlayerMovement);
			return;
		}
		else if (InputInOppositeFacingDirection)
		{
			SetState(JAWStateMachine.SMStates.SligPlayerTurn);
			return;
		}
		else if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
		{
			SetState(JAWStateMachine.SMStates.SligPlayerIdle);
			return;
		}
	}
	
	private void PlayerAimExit()
	{
	}
}
