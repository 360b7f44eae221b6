/*
 * Player idle hub. Entry raises the idle trigger and, on the first idle after a possession, posts
 * a SligPossessed event. Each frame it blends out of running, waits out animator transitions and
 * then picks the next player state from input.
 */
using UnityEngine;

// States and sub-states concept based on: http://wiki.unity3d.com/index.php?title=Finite_State_Machine

public partial class Slig
{
	private void PlayerIdleEnter()
	{
		m_eBrain = SligBrain.Player;
		m_eState = States.Idle;
		
		SetAnimatorFlag(AnimatorFlag.tIdle);

		// m_bEnteredPossession is cleared after posting, so the event fires once per possession.
		if (m_bEnteredPossession)
		{
            EventEar.GetInstance().PostEvent(EventEar.Event.SligPossessed, this.transform);
			m_bEnteredPossession = false;
		}
	}
	
	private void PlayerIdleExecute()
	{
		BlendFromRun(0, false);

		if (this.m_cAnimator.IsInTransition(0))
			return;

		// Wait until in Idle state.
		if (m_cCurrentStateInfo.nameHash == m_nIdleState)
		{
			// Priority inside the idle clip is: depossess (only if m_bCanDepossess), shoot, beat,
			// interactables, gamespeak, then turn. The first match ends the frame.
			if (InputManager.Chant() && m_bCanDepossess)
			{
				SetState(JAWStateMachine.SMStates.SligPlayerDepossessed);
				return;
			}
			
			if (InputManager.Shoot())
			{
				SetState(JAWStateMachine.SMStates.SligPlayerFire);
				return;
			}
			
			if (InputManager.Beat())
			{
				SetState(JAWStateMachine.SMStates.SligBrainlessBeat);
				// At the end of this beat turn to idle
				EnqueueState(JAWStateMachine.SMStates.SligPlayerIdle);
				return;
			}

			if (CheckInteractables(3, true))
				return;
			
			if (InputManager.SligGamespeak() != null)
			{
				SetState(JAWStateMachine.SMStates.SligPlayerGamespeak);
				return;
			}
			
			if (InputInOppositeFacingDirection)
			{
				SetState(JAWStateMachine.SMStates.SligPlayerTurn);
				return;
			}
		}
		
		// Movement toward the facing side is tested outside the idle-clip check. Walking can
		// therefore start before the idle clip is current, as long as no transition is running.
		if (InputInFacingDirection)
		{
			SetState(JAWStateMachine.SMStates.SligPlayerMovement);
			return;
		}
	}
	
	private void PlayerIdleExit()
	{
	}
}
