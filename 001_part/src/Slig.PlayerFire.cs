/*
 * Player firing state. Entry starts the shoot animation with gunshots on, and exit turns them off
 * and destroys the gunshot particles.
 */
using UnityEngine;

// States and sub-states concept based on: http://wiki.unity3d.com/index.php?title=Finite_State_Machine

public partial class Slig
{
	private void PlayerFireEnter()
	{
		m_eBrain = SligBrain.Player;
		m_eState = States.Fire;

		SetAnimatorFlag(AnimatorFlag.tPlayerShootStart);
		m_bGunshotsOn = true;
	}
	
	private void PlayerFireExecute()
	{
		if (!InputManager.Shoot())
		{
			// With shoot released, firing only ceases once the shoot clip has completed at least
			// one full pass (normalized time 1 or more).
			if (m_cCurrentStateInfo.nameHash == m_nShootState && m_cCurrentStateInfo.normalizedTime >= 1)
			{
				SetState(JAWStateMachine.SMStates.SligPlayerCease);
			}
		}
		else
		{
			if (m_cCurrentStateInfo.nameHash == m_nShootState && !m_cAnimator.IsInTransition(0))
			{
				if (!m_bGunshotsOn)
				{
					m_bGunshotsOn = true;
				}
				
				// The floor of normalized time counts completed passes of the shoot clip. For
				// example, with m_nGunshotsBeforeStepBack at 3, a time of 3.2 floors to 3 and
				// triggers the step back.
				if (Mathf.FloorToInt(m_cCurrentStateInfo.normalizedTime) >= m_nGunshotsBeforeStepBack )
				{
					// after x number of gun shots go to step back
					SetState(JAWStateMachine.SMStates.SligPlayerStepBack);
				}
			}
		}
	}
	
	private void PlayerFireExit()
	{
		m_bGunshotsOn = false;
		DestroyGunshotParticles();
	}
}
