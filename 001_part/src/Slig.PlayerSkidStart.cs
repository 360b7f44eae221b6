/*
 * Starts a running skid with rotation freed from the spline. Execute returns early while
 * EvaluateLogic holds for the skid-start clip, during transitions, or when an interactable takes
 * over. Otherwise it triggers a skid turn if input points away from the facing side, or a skid
 * stop if not.
 */
using UnityEngine;

// States and sub-states concept based on: http://wiki.unity3d.com/index.php?title=Finite_State_Machine

public partial class Slig
{
	private void PlayerSkidStartEnter()
	{
		m_eBrain = SligBrain.Player;
		m_eState = States.SkidStart;

		this.SmartSplineController.RotatingOffSpline = true;

		SetAnimatorFlag(AnimatorFlag.tSkidStart);
	}
	
	private void PlayerSkidStartExecute()
	{
		if (EvaluateLogic(new int[] { m_nSkidStartState }))
			return;
		
		if (m_cAnimator.IsInTransition(0))
			return;

		if (CheckInteractables(3, false))
			return;

		// Reverse in the opposite direction
		if (InputInOppositeFacingDirection)
		{
			SetAnimatorFlag(AnimatorFlag.tSkidTurn);
		}
		else // Stop
		{
			SetAnimatorFlag(AnimatorFlag.tSkidStop);
		}
	}
	
	private void PlayerSkidStartExit()
	{
		this.SmartSplineController.RotatingOffSpline = false;
	}
}
