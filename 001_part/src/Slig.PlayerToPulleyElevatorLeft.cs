/*
 * Moves the slig onto a pulley lift from the left. Entry records the elevator's left match point,
 * frees position and rotation from the spline and crossfades into the to-pulley-left clip. Execute
 * matches the root to that point while the clip plays, and once another clip is current and
 * settled it hands over to the pulley ride.
 */
using UnityEngine;

// States and sub-states concept based on: http://wiki.unity3d.com/index.php?title=Finite_State_Machine

public partial class Slig
{
	private void PlayerToPulleyElevatorLeftEnter()
	{
		m_eState = States.Lift;
		
		Elevator cElevator = m_cElevator.GetComponent<Elevator>();
		m_vecMatchTargetRootPosition = cElevator.m_cSligMatchTargetPositionLeft.position;
		this.SmartSplineController.PositioningOffSpline = true;
		this.SmartSplineController.RotatingOffSpline = true;
		Animator.CrossFade(m_nToPulleyLeftState, 0.05f);
	}
	
	private void PlayerToPulleyElevatorLeftExecute()
	{
		if (m_cAnimator.IsInTransition(0))
			return;
		
		if (m_cCurrentStateInfo.nameHash == m_nToPulleyLeftState)
		{
			// Vector3.one with rotation weight 0 matches the full root position but not rotation,
			// from 0% to 75% of the clip.
			m_cAnimator.MatchTarget(MatchTargetRootPosition, Quaternion.identity, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 0f), 0f, 0.75f);
		}
		else
		{
			// player is now in idle state - go to SligPlayerPulleyElevator state
			SetState(JAWStateMachine.SMStates.SligPlayerPulleyElevator);
		}
	}
	
	private void PlayerToPulleyElevatorLeftExit()
	{
		// Only rotation returns to the spline here; positioning stays off, and the pulley ride
		// sets it again on entry.
		Animator.InterruptMatchTarget(true);
		this.SmartSplineController.RotatingOffSpline = false;
	}
}
