/*
 * Drives a pulley lift while the slig rides it. Up and down input move the Elevator and switch the
 * pulling animation, sideways or interact input steps off at a station, and no input stops the
 * lift. PulleyStop and AutoExitPulleyLift are shared by these branches. The auto-exit only fires
 * after the lift has been pulled away from a terminal, which m_bCanAutoExitPulleyLift tracks.
 */
using UnityEngine;

// States and sub-states concept based on: http://wiki.unity3d.com/index.php?title=Finite_State_Machine

public partial class Slig
{
	private void PlayerPulleyElevatorEnter()
	{
		SetAnimatorFlag(AnimatorFlag.None);
		this.SmartSplineController.PositioningOffSpline = true;
		State = States.Lift;
		// Cleared on entry, so standing at the boarding station does not step off again straight
		// away.
		m_bCanAutoExitPulleyLift = false;
	}
	
	private void PlayerPulleyElevatorExecute()
	{
		// The Elevator is looked up from m_cElevator's children on every frame.
		Elevator cElevator = m_cElevator.GetComponentInChildren<Elevator>();
		
		if (InputManager.AnalogUp())
		{
			cElevator.GoUp();
			
			// At the top terminal the pull animation stops, and the slig steps off if this ride
			// had moved the lift.
			if (!cElevator.IsInTopTerminal())
			{
				m_bCanAutoExitPulleyLift = true;
				
				// m_ePulleyAction guards the crossfade so it starts once per direction change, not
				// on every frame.
				if (m_ePulleyAction != PulleyAction.Up)
				{
					m_ePulleyAction = PulleyAction.Up;
					Animator.CrossFade(m_nPulleyUpState, 0.1f);
				}
			}
			else
			{
				PulleyStop();
				AutoExitPulleyLift(cElevator);
			}
		}
		else if (InputManager.AnalogDownPulley())
		{			
			cElevator.GoDown();
			
			if (!cElevator.IsInBottomTerminal())
			{
				m_bCanAutoExitPulleyLift = true;
				
				if (m_ePulleyAction != PulleyAction.Down)
				{
					m_ePulleyAction = PulleyAction.Down;
					Animator.CrossFade(m_nPulleyDownState, 0.1f);
				}
			}
			else
			{
				PulleyStop();
				AutoExitPulleyLift(cElevator);
			}
		}
		else if (InputManager.Left() || InputManager.Right() || InputManager.InteractPressed())
		{
			// Sideways or interact input only has an effect while the lift sits in a station.
			if (cElevator.IsInStation())
			{
				if (this.FacingRight)
				{
					SetState(JAWStateMachine.SMStates.SligPlayerFromPulleyElevatorRight);
					return;
				}
				else
				{
					SetState(JAWStateMachine.SMStates.SligPlayerFromPulleyElevatorLeft);
					return;
				}
			}
		}
		else
		{
			cElevator.Stop();
			
			// The idle pull animation waits until the lift has finished snapping and has stopped
			// moving.
			if (!cElevator.IsSnappingToStation() && !cElevator.IsMoving())
			{
				PulleyStop();
			}
			
			AutoExitPulleyLift(cElevator);
		}
	}
	
	private void PlayerPulleyElevatorExit()
	{
		// Only a dead rider force-stops the lift and the pull animation on exit.
		if (this.Dead)
		{
			Elevator cElevator = m_cElevator.GetComponentInChildren<Elevator>();
			
			cElevator.Stop(true);
			PulleyStop();
		}
	}
	
	private void PulleyStop()
	{
		if (m_ePulleyAction != PulleyAction.Idle)
		{
			m_ePulleyAction = PulleyAction.Idle;
			m_cAnimator.CrossFade(m_nPulleyIdleState, 0.3f);
		}
	}
	
	private void AutoExitPulleyLift(Elevator cElevator)
	{
		if (cElevator.IsInStation() && m_bCanAutoExitPulleyLift)
		{
			// This uses the spline controller's facing, while the manual step-off above uses
			// this.FacingRight.
			if (m_cSmartSplineController.FacingRight)
			{
				SetState(JAWStateMachine.SMStates.SligPlayerFromPulleyElevatorRight);
				return;
			}
			else
			{
				SetState(JAWStateMachine.SMStates.SligPlayerFromPulleyElevatorLeft);
				return;
			}			
		}
	}
}
