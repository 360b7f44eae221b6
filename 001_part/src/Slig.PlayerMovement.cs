/*
 * Player walk and run state. Entry raises the movement trigger and may start at full run from the
 * stick. Once the movement clip is current, each frame handles shooting, run toggling and
 * interactables, then takes one of two branches. The run branch handles wall crashes, skid or stop
 * on reversal, and blending up to run; the walk branch handles wall push, turn, stop and walk
 * speed. Distance moved while running is cleared whenever walking or leaving.
 */
using UnityEngine;

// States and sub-states concept based on: http://wiki.unity3d.com/index.php?title=Finite_State_Machine

public partial class Slig
{
	/// <summary>
	/// Without ButtonToRunHack, a run-deflected stick alone starts at full run; with it, the run
	/// modifier must also be held.
	/// </summary>
	private void PlayerMovementInit()
	{
		InputManager.HorizontalStickState eState = InputManager.CurrentHorizontalStickState;

		if (!GlobalSettings.ButtonToRunHack())
		{
			if (eState.Action == InputManager.HorizontalStickAction.Run)
			{
				SetAnimatorMovementAndSpeed(1, 1);
			}
		}
		else if (eState.Action == InputManager.HorizontalStickAction.Run && InputManager.RunModifier())
		{
			SetAnimatorMovementAndSpeed(1, 1);
		}
	}
	
	private void PlayerMovementEnter()
	{
		m_eState = States.Movement;

		SetAnimatorFlag(AnimatorFlag.tMovement);

		// m_bRunning is left as it was only when the animator is already at run speed, so a run
		// can continue across re-entry.
		if (!AtRunSpeed(1))
		{
			m_bRunning = false;
		}

		PlayerMovementInit();
	}
	
	private void PlayerMovementExecute()
	{
		// This is posted on every frame, even before the movement clip is current.
		EventEar.GetInstance().PostEvent(EventEar.Event.SuspiciousNoise, this.transform);

		// Wait until in LocomotionWalk state.
		if (m_cCurrentStateInfo.nameHash == m_nMovementState)
		{
			if (InputManager.Shoot())
			{
				SetState(JAWStateMachine.SMStates.SligPlayerFire);
				return;
			}

			// with ButtonToRunHack flag, run by default and button modifies to walk
			// otherwise, walk by default and run modifier turns it on
			if (!GlobalSettings.ButtonToRunHack())
			{
				// This block only turns running on; turning it off is handled inside the run
				// branch.
				if (InputManager.CurrentHorizontalStickAction == InputManager.HorizontalStickAction.Run && !m_bRunning)
				{
					m_bRunning = true;
				}
			}
			else
			{
				if (InputManager.RunModifier())
				{
					m_bRunning = true;
				}
			}

			if (CheckInteractables(3, false))
			{
				return;
			}

			// Run
			if (m_bRunning)
			{
				// Taking the absolute value counts distance moved in either direction along the
				// spline.
				m_fDistanceMovedWhileRunning += Mathf.Abs(SmartSplineController.m_fDeltaDistance);

				// Below run speed, a wall is not treated as a crash here.
				if (HitWall() && AtRunSpeed(1))
				{
					SetState(JAWStateMachine.SMStates.SligBrainlessHitWall);
					EnqueueState(JAWStateMachine.SMStates.SligPlayerIdle);
					return;
				}

				if (GlobalSettings.ButtonToRunHack() && !InputManager.RunModifier())
				{
					m_bRunning = false;
				}
				// Reversing the stick while running leads to a skid when skidding is enabled,
				// otherwise straight to idle. Easing back to walk or centre only drops m_bRunning,
				// so later frames take the walk branch.
				if (InputManager.HorizontalAxisStateChanged())
				{
					if (InputNotInFacingDirection)
					{
						if (SkiddingIsEnabled())
						{
							SetState(JAWStateMachine.SMStates.SligPlayerSkidStart);
							return;
						}
						else
						{
							SetState(JAWStateMachine.SMStates.SligPlayerIdle);
							return;
						}
					}
					else if (InputInFacingDirection)
					{
						// Must have got off the run stick - use walk on the way to stop
						if (InputManager.CurrentHorizontalStickAction == InputManager.HorizontalStickAction.Walk || InputManager.CurrentHorizontalStickAction == InputManager.HorizontalStickAction.Idle)
						{
							m_bRunning = false;
						}
					}
				}

				BlendToRun(1, false);
			}
			// Walk
			else
			{
				// reset distance walked after run
				if(m_fDistanceMovedWhileRunning != 0)
				{
					m_fDistanceMovedWhileRunning = 0;
				}

				if (HitWall())
				{
					SetState(JAWStateMachine.SMStates.SligPlayerPushWall);
					return;
				}

				if (GlobalSettings.ButtonToRunHack() && InputManager.RunModifier())
				{
					m_bRunning = true;
				}
				// Reverse in the direction
				if (InputInOppositeFacingDirection)
				{
					SetState(JAWStateMachine.SMStates.SligPlayerTurn);
					return;
				}
				// Stop
				else if (InputManager.CurrentHorizontalStickPosition == InputManager.HorizontalStickPosition.Centre)
				{
					SetState(JAWStateMachine.SMStates.SligPlayerIdle);
					return;
				}

				BlendFromRun(0, false);

				if (!IsRunning)
				{
					// SmoothStep eases the animator speed toward the stick's walk speed; at 60 fps
					// the t value is about 0.167 per frame.
					fSpeedAnimator = Mathf.SmoothStep(fSpeedAnimator, InputManager.WalkSpeed(), Time.deltaTime * 10);
				}
				else
				{
					// While IsRunning is set, the walk branch holds the animator at full speed.
					fSpeedAnimator = 1.0f;
				}
			}
		}
	}
	
	private void PlayerMovementExit()
	{
		m_bRunning = false;
		m_fDistanceMovedWhileRunning = 0f;
	}
}
