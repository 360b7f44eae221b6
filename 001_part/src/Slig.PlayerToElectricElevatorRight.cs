/*
 * Walks the slig to an electric elevator's button on the right. Entry records the button's IK
 * position as the hand target, frees position and rotation from the spline and raises the
 * to-button-right trigger. Execute pulls the left hand toward the target until the button idle
 * clip is reached, then hands over to the electric elevator state.
 */
using UnityEngine;

// States and sub-states concept based on: http://wiki.unity3d.com/index.php?title=Finite_State_Machine

public partial class Slig
{
	private void PlayerToElectricElevatorRightEnter()
	{
		m_eState = States.Lift;
		
		Elevator cElevator = m_cElevator.GetComponent<Elevator>();
		m_vecMatchTargetHandPosition = cElevator.m_cSligButtonIK.position;
		this.SmartSplineController.PositioningOffSpline = true;
		this.SmartSplineController.RotatingOffSpline = true;

		SetAnimatorFlag(AnimatorFlag.tToButtonRight);
	}
	
	private void PlayerToElectricElevatorRightExecute()
	{
		if (m_cAnimator.IsInTransition(0))
			return;
		
		if (m_cCurrentStateInfo.nameHash == m_nButtonIdleRightState)
		{
			// player is now in idle state - go to SligPlayerElectricElevator state
			SetState(JAWStateMachine.SMStates.SligPlayerElectricElevator);
		}
		else
		{
			// A mask of (1,0,1) with rotation weight 0 matches only the hand's X and Z, over the
			// first half of the clip.
			m_cAnimator.MatchTarget(MatchTargetHandPosition, Quaternion.identity, AvatarTarget.LeftHand, new MatchTargetWeightMask(new Vector3(1, 0, 1), 0), 0, 0.5f);
		}
	}
	
	private void PlayerToElectricElevatorRightExit()
	{
		// Exit restores rotation to the spline but leaves positioning off it.
		Animator.InterruptMatchTarget(true);
		this.SmartSplineController.RotatingOffSpline = false;
	}
}
