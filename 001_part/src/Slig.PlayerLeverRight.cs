/*
 * Pulls a lever with the right hand. Entry jumps into the lever-right clip, tells the lever it was
 * pulled and records the lever's hand target. Execute reaches for that target by match target over
 * the first 40% of the clip, then holds it with IK until idle returns. Exit posts a suspicious
 * noise and clears the IK and lever flags.
 */
using UnityEngine;

// States and sub-states concept based on: http://wiki.unity3d.com/index.php?title=Finite_State_Machine

public partial class Slig
{
	private void PlayerLeverRightEnter()
	{
		m_eState = States.Lever;
		
		// A crossfade time of 0 switches to the clip at once.
		m_cAnimator.CrossFade(m_nLeverRightState, 0);
		
		m_cLever.GetComponent<Lever>().PulledRightSlig();
		
		m_vecMatchTargetHandPosition = m_cLever.GetComponent<Lever>().m_cHandIK.position;
	}
	
	private void PlayerLeverRightExecute()
	{
		if (m_cAnimator.IsInTransition(0))
			return;
		
		if (m_cCurrentStateInfo.nameHash == m_nIdleState)
		{
			SetState(JAWStateMachine.SMStates.SligPlayerIdle);
		}
		else if (m_cCurrentStateInfo.nameHash == m_nLeverRightState)
		{
			if (m_cCurrentStateInfo.normalizedTime <= 0.4f)
			{
				// Get the Slig's RightHand to the same world position as the lever's hand IK target via an animation curve
				Animator.MatchTarget(MatchTargetHandPosition, Quaternion.identity, AvatarTarget.RightHand, new MatchTargetWeightMask(new Vector3(1, 0, 1), 0), 0, 0.4f);
			}
			else
			{
				// m_bIKOn makes the IK goal setup and EnableIK run once per pull, while UpdateIK
				// runs on every later frame. Exit resets the flag for the next pull.
				if (!m_bIKOn)
				{
					m_cIKGoalRightHand = m_cLever.GetComponent<Lever>().m_cHandIK;
					IKPositionRightHandEnabled = true;
					EnableIK(0.41f, 0.6f, m_nLeverRightState, 0.4f, 0.70f);
					m_bIKOn = true;
				}
				
				UpdateIK();
			}
		}
	}
	
	private void PlayerLeverRightExit()
	{
		EventEar.GetInstance().PostEvent(EventEar.Event.SuspiciousNoise, this.transform);

		Animator.InterruptMatchTarget(false);
		ResetIK();
		m_bIKOn = false;
		m_bUsingLever = false;
	}
}
