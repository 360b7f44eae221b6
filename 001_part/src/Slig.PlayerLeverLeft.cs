/*
 * Pulls a lever with the left hand. Entry jumps into the lever-left clip, tells the lever it was
 * pulled and records the lever's hand target. Execute reaches for that target by match target over
 * the first 40% of the clip, then holds it with IK until idle returns. Exit posts a suspicious
 * noise and clears the IK and lever flags.
 */
using UnityEngine;

// States and sub-states concept based on: http://wiki.unity3d.com/index.php?title=Finite_State_Machine

public partial class Slig
{
	private void PlayerLeverLeftEnter()
	{
		m_eState = States.Lever;

		// A crossfade time of 0 switches to the clip at once.
		m_cAnimator.CrossFade(m_nLeverLeftState, 0);

		m_cLever.GetComponent<Lever>().PulledLeftSlig();

		m_vecMatchTargetHandPosition = m_cLever.GetComponent<Lever>().m_cHandIK.position;
	}
	
	private void PlayerLeverLeftExecute()
	{
		if (m_cAnimator.IsInTransition(0))
			return;
		
		if (m_cCurrentStateInfo.nameHash == m_nIdleState)
		{
			SetState(JAWStateMachine.SMStates.SligPlayerIdle);
		}
		else if (m_cCurrentStateInfo.nameHash == m_nLeverLeftState)
		{
			if (m_cCurrentStateInfo.normalizedTime <= 0.4f)
			{
				// Get the Slig's LeftHand to the same world position as the lever's hand IK target via an animation curve
				Animator.MatchTarget(MatchTargetHandPosition, Quaternion.identity, AvatarTarget.LeftHand, new MatchTargetWeightMask(new Vector3(1, 0, 1), 0), 0, 0.4f);
			}
			else
			{
				// m_bIKOn makes the IK goal setup and EnableIK run once per pull, while UpdateIK
				// runs on every later frame. Exit resets the flag for the next pull.
				if (!m_bIKOn)
				{
					m_cIKGoalLeftHand = m_cLever.GetComponent<Lever>().m_cHandIK;
					IKPositionLeftHandEnabled = true;
					EnableIK(0.41f, 0.6f, m_nLeverLeftState, 0.4f, 0.75f);
					m_bIKOn = true;
				}
				
				UpdateIK();
			}
		}
	}
	
	private void PlayerLeverLeftExit()
	{
		EventEar.GetInstance().PostEvent(EventEar.Event.SuspiciousNoise, this.transform);

		Animator.InterruptMatchTarget(false);
		ResetIK();
		m_bIKOn = false;
		m_bUsingLever = false;
	}
}
