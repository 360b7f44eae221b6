/*
 * Finishes a skid. Entry frees rotation from the spline, execute switches to player idle once the
 * animator settles in idle while still checking interactables each frame, and exit returns
 * rotation to spline control.
 */
using UnityEngine;

// States and sub-states concept based on: http://wiki.unity3d.com/index.php?title=Finite_State_Machine

public partial class Slig
{
	private void PlayerSkidStopEnter()
	{
		m_eBrain = SligBrain.Player;
		m_eState = States.SkidStop;

		this.SmartSplineController.RotatingOffSpline = true;
	}
	
	private void PlayerSkidStopExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
		{
			SetState(JAWStateMachine.SMStates.SligPlayerIdle);
		}

		if (CheckInteractables(3, false))
		{
			return;
		}
	}
	
	private void PlayerSkidStopExit()
	{
		this.SmartSplineController.RotatingOffSpline = false;
	}
}
