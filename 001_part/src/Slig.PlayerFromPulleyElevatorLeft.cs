/*
 * Steps the slig off a pulley lift to the left. Entry frees position and rotation from the spline,
 * triggers the animation and re-searches a spline whose pose becomes the match target. Execute
 * eases the root onto that target until idle is reached, and exit finishes the match and returns
 * control to the spline.
 */
using UnityEngine;

// States and sub-states concept based on: http://wiki.unity3d.com/index.php?title=Finite_State_Machine

public partial class Slig
{
	private void PlayerFromPulleyElevatorLeftEnter()
	{
		m_eState = States.Lift;

		this.SmartSplineController.PositioningOffSpline = true;
		this.SmartSplineController.RotatingOffSpline = true;

		SetAnimatorFlag(AnimatorFlag.tFromPulleyLeft);
		
		// Clearing BezierSplineGO before Search lets the controller pick up a spline again; its
		// resulting Position is the landing point.
		m_cSmartSplineController.BezierSplineGO = null;
		m_cSmartSplineController.Search(false,false,false,false);
		
		m_vecMatchTargetRootPosition = m_cSmartSplineController.Position;
		
		// Facing left takes the spline's Rotation and facing right its RotationOpposite; the
		// right-hand variant uses the reverse pairing.
		if (!this.FacingRight)
		{
			m_quatMatchTargetRotation = m_cSmartSplineController.Rotation;
		}
		else
		{
			m_quatMatchTargetRotation = m_cSmartSplineController.RotationOpposite;
		}
	}
	
	private void PlayerFromPulleyElevatorLeftExecute()
	{
		if (m_cAnimator.IsInTransition(0))
			return;

		if (m_cCurrentStateInfo.nameHash == m_nIdleState)
		{
			SetState(JAWStateMachine.SMStates.SligPlayerIdle);
		}
		else if (m_cCurrentStateInfo.nameHash == m_nFromPulleyLeftState)
		{
			// A mask of (1,0,1) with rotation weight 1 matches X, Z and rotation but not height,
			// from 0% to 75% of the clip.
			m_cAnimator.MatchTarget(MatchTargetRootPosition, m_quatMatchTargetRotation, AvatarTarget.Root, new MatchTargetWeightMask(new Vector3(1, 0, 1), 1f), 0f, 0.75f);
		}
	}
	
	private void PlayerFromPulleyElevatorLeftExit()
	{
		Animator.InterruptMatchTarget(true);
		this.SmartSplineController.PositioningOffSpline = false;
		this.SmartSplineController.RotatingOffSpline = false;
	}
}
