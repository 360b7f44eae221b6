using UnityEngine;

// States and sub-states concept based on: http://wiki.unity3d.com/index.php?title=Finite_State_Machine

public partial class Slig
{
	/// <summary>
	/// Runs each frame until the button idle pose is reached. The right hand is matched to the
	/// button target over the first half of the clip, on X and Z only.
	/// </summary>
	private void PlayerToElectricElevatorLeftExecute()
	{
		if (m_cAnimator.IsInTransition(0))
			return;

		if (m_cCurrentStateInfo.nameHash == m_nButtonIdleLeftState)
		{
			// player is now in idle state - go to SligPlayerElectricElevator state
			SetState(JAWStateMachine.SMStates.SligPlayerElectricElevator);
		}
		else
		{
			m_cAnimator.MatchTarget(MatchTargetHandPosition, Quaternion.identity, AvatarTarget.RightHand, new MatchTargetWeightMask(new Vector3(1, 0, 1), 0), 0, 0.5f);
		}
	}
	
	/// <summary>
	/// Cancels any hand match still in progress. Positioning off the spline is left on for the
	/// elevator state that follows.
	/// </summary>
	private void PlayerToElectricElevatorLeftExit()
	{
		Animator.InterruptMatchTarget(true);
		this.SmartSplineController.RotatingOffSpline = false;
	}
}
