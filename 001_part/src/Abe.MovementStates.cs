/*
 * Holds the Enter, Execute and Exit callbacks for Abe's movement, roll, skid, turn, crouch,
 * portal, respawn, ring-pull and post-Shrykull states. Enter sets m_eState and usually raises an
 * Animator trigger. Execute runs each frame, reads input and the Animator's current state (name
 * hash, normalized time, whether a transition is running), and calls SetState to hand off. Exit
 * undoes what Enter set: many states raise m_bCanDropPickUp on entry and lower it on exit, and
 * turns pair RotatingOffSpline with MatchTarget. m_fDistanceMovedWhileRunning grows in Movement
 * and Roll and is zeroed by exits unless the state set m_bClearDistanceMovedWhileRunning to false
 * just before SetState, so the distance carries into the next state.
 */
using UnityEngine;

#region CLASS: Abe
public partial class Abe :
	ControllableCharacter, // Class - can be controlled by direct player input
	AIMessageDamage // Interface - can receive damage
{
	#region Methods
	#region Movement
	/// <summary>
	/// Runs every frame in the Movement state. Input is acted on only once the Animator's current
	/// state is the movement state; until then only a jump press is buffered, and the next
	/// movement-state frame uses it.
	/// </summary>
	void MovementExecute()
	{

        CheckRollingOverPickup();

		// Any non-sneaking frame posts a suspicious noise, even while the Animator is still in a
		// transition.
		if (m_bSneaking == false)
		{
			EventEar.GetInstance().PostEvent(EventEar.Event.SuspiciousNoise, transform);
		}

        // Runs before the animator-state check, so releasing the stick during a transition still
        // ends the run.
        if(InputManager.StickNeutral())
        {
			m_bRunning = false;
        }

		if (m_cCurrentStateInfo.nameHash == m_nMovementState)
		{
            // Crouch while running goes to the run-roll and keeps the run distance: the clear flag
            // is set to false, so MovementExit leaves the distance alone. Crouch while walking
            // goes to the crouch.
            if (InputManager.Crouch())
			{
				if (m_bRunning)
				{
					m_bClearDistanceMovedWhileRunning = false;
					SetState(JAWStateMachine.SMStates.AbeRunRoll);
				}
				else
				{
					SetState(JAWStateMachine.SMStates.AbeToCrouched);
				}
			}
			else
			{
				// There are two ways to start running. In stick mode the stick's Run action sets
				// running. In button mode the run modifier sets it. Either way it only happens
				// when Abe is not sneaking.
				if (GlobalSettings.ButtonToRunHack() == false)
				{
					if ((InputManager.CurrentHorizontalStickAction == InputManager.HorizontalStickAction.Run) &&
					    (m_bSneaking == false) &&
					    (m_bRunning == false))
					{
					    m_bRunning = true;
					}
				}
				else if ((m_bSneaking == false) &&
					     (InputManager.RunModifier() == true))
				{
					m_bRunning = true;
				}
				
				if (m_bRunning == true)
				{
					// The absolute value of the spline delta is used, so moving back along the
					// spline also adds to the run distance.
					m_fDistanceMovedWhileRunning += Mathf.Abs(SmartSplineController.m_fDeltaDistance);
					
					// Running into a wall gives one of three results. With hit-wall enabled it
					// enters AbeHitWall. Otherwise CheckForWall(1.0f, 0.25f, false) picks the
					// state: false leads to the crouch and true leads to the wall push.
					if (HitWall() == true)
					{
						if (HitWallIsEnabled() == true)
						{
							SetState(JAWStateMachine.SMStates.AbeHitWall);
						}
						else if (CheckForWall(1.0f, 0.25f /* player capsule radius */, false) == false)
						{
							SetState(JAWStateMachine.SMStates.AbeToCrouched);
						}
						else
						{
							SetState(JAWStateMachine.SMStates.AbePushWall);
						}
					}
					else
					{
						// Running is only started when not sneaking, so this catches m_bSneaking
						// being set while already running.
						if (m_bSneaking)
						{
							m_bRunning = false;
						}

						if (GlobalSettings.ButtonToRunHack() == true)
						{
							if (InputManager.RunModifier() == false)
							{
								m_bRunning = false;
							}
						}

						// Holding sneak turns the run into a sneak unless m_bMustReleaseSneakHold
						// demands that sneak be released first.
						if (InputManager.SneakHold() && !m_bMustReleaseSneakHold)
						{
							m_bRunning = false;
							m_bSneaking = true;
						}
				
						// A jump here may be a fresh press or one buffered during a transition.
						// With fMovementAnimator at 0.3 it hops; at 0.8 it leaps. With the
						// simple-hop setting on, a running jump always leaps.
						if (InputManager.Jump() || m_bJumpPressedDuringTransition)
						{
							m_bJumpPressedDuringTransition = false;

                            if (fMovementAnimator < 0.5f && !GlobalSettings.IsSimpleHopHack())
                            {
								DoHop();
							}
                            else
                            {
								DoLeap();
							}
						}
						else if (InputManager.Crouch())
						{
							m_bClearDistanceMovedWhileRunning = false;
							SetState(JAWStateMachine.SMStates.AbeRunRoll);
						}
						else
						{
							// When this returns true the frame ends, so no blend or other state
							// change is applied on top of it.
							if (CheckInteractables(2044, false, false))
							{
								return;
							}

							// When the horizontal axis state changes against the facing, Abe skids
							// (keeping the run distance) or goes idle. A change to a Walk action
							// in the facing direction only drops m_bRunning, and the walking
							// branch picks that up next frame.
							if (InputManager.HorizontalAxisStateChanged() == true)
							{
                                if (InputNotInFacingDirection == true)
								{
                                    if (SkiddingIsEnabled() == true)
                                    {
                                        SetState(JAWStateMachine.SMStates.AbeSkidStart);
                                        m_bClearDistanceMovedWhileRunning = false;
                                    }
                                    else
                                    {
                                        GoToIdle();
                                    }
									return;
								}
                                else if (InputInFacingDirection &&
									InputManager.CurrentHorizontalStickAction == InputManager.HorizontalStickAction.Walk)
								{
									m_bRunning = false;
								}
							}

							// Below 1 the movement blend is driven toward the run value 1. From 1
							// upward it is driven toward overdrive at 2.
							if (fMovementAnimator < 1f)
							{
								BlendToRun(1f);
							}
							else
							{
								BlendToOverdrive(2f);
							}
						}
					}
				}
				else
				{
					// Walking zeroes the run distance every frame. The comparison only skips
					// writing a value that is already zero.
					if (m_fDistanceMovedWhileRunning != 0f)
					{
						m_fDistanceMovedWhileRunning = 0f;
					}

					if (HitWall() == true)
					{
						// The walking wall case has no hit-wall state. It only chooses between
						// pushing and crouching.
						if (CheckForWall(1.0f, 0.25f /* player capsule radius */, false) == true)
						{
							SetState(JAWStateMachine.SMStates.AbePushWall);
						}
						else
						{
							SetState(JAWStateMachine.SMStates.AbeToCrouched);
						}	
					}
					else if (CanTeeter())
					{
						// Teetering takes priority over interactables and input when not at a
						// wall.
						SetState(JAWStateMachine.SMStates.AbeTeeter);
					}
					else
					{
						if (CheckInteractables(2044, false, false))
						{
							return;
						}

						// In button mode, holding the run modifier without sneak starts a run from
						// walking. The running branch takes over on the next movement frame.
						if (GlobalSettings.ButtonToRunHack() == true)
						{
							if ((InputManager.RunModifier() == true) &&
							    (InputManager.SneakHold() == false))
							{
								m_bRunning = true;
							}
						}

						// A jump from walking is always a hop, whatever fMovementAnimator is.
						if (InputManager.Jump() || m_bJumpPressedDuringTransition)
						{
							m_bJumpPressedDuringTransition = false;
							DoHop();
						}
						else if (InputInOppositeFacingDirection)
						{
							GoToTurn();
						}
						else if (InputManager.CurrentHorizontalStickPosition == InputManager.HorizontalStickPosition.Centre)
						{
                            GoToIdle();
						}
						else
						{
							// Sets the sneak blend and zeroes the run blend for walking.
							if (m_bSneaking == true)
							{
								BlendToSneak(0f);
							}
							else
							{
								BlendFromSneak(1f);
							}
					
							BlendFromRun(0f);

							// SmoothStep eases fSpeedAnimator toward the stick's walk speed. At 60
							// fps t is about 0.167, which eases to about 0.074, so from 0 toward 1
							// the value moves to about 0.074 this frame. IsRunning true pins the
							// speed at 1.
							if (IsRunning == false)
							{
							    fSpeedAnimator = Mathf.SmoothStep(fSpeedAnimator, InputManager.WalkSpeed(), Time.deltaTime * 10f);
							}
							else
							{
								fSpeedAnimator = 1f;
							}
						}
					}
				}
			}
		}
		else
		{
            // Remembers a jump pressed mid-transition so that the first movement-state frame acts
            // on it.
            if(InputManager.Jump())
            {
                m_bJumpPressedDuringTransition = true;
            }
        }
	}
	/// <summary>
	/// Zeroes the run distance unless the leaving branch asked to keep it, then resets the flag to
	/// true so the next exit clears by default. The buffered jump is also dropped so it cannot fire
	/// on a later Movement entry.
	/// </summary>
	void MovementExit()
	{
		m_bRunning = false;

		if (m_bClearDistanceMovedWhileRunning == true)
		{
			m_fDistanceMovedWhileRunning = 0f;
		}

		m_bClearDistanceMovedWhileRunning = true;
        m_bCanDropPickUp = false;
        m_bJumpPressedDuringTransition = false;
	}
	#endregion

	// Hoist up from jump pad edge
	bool CheckForHangFromRunOrRoll()
	{
		// Only at run speed. The probe starts 2 units along the spline in the facing direction,
		// raised 2 above Abe's position, and is cast 4 units down against the jump pad layer. It
		// therefore finds pads from 2 above to 2 below Abe's feet.
		if (AtRunSpeed())
		{
			Vector3 vecJumpPadCheckStart;
			
			if (FacingRight)
			{
				vecJumpPadCheckStart = m_cSmartSplineController.CalculatePointAlongSpline(2f);
			}
			else
			{
				vecJumpPadCheckStart = m_cSmartSplineController.CalculatePointAlongSpline(-2f);
			}
			
			vecJumpPadCheckStart.y = transform.position.y + 2f;
			RaycastHit cJumpPadRaycastHit;
			
			if (Physics.Raycast(
                    vecJumpPadCheckStart,
				    -Vector3.up,
				    out cJumpPadRaycastHit,
				    4f,
				    PhysicsMasks.JumpPadLayerMask))
			{
				JumpPad = cJumpPadRaycastHit.transform.GetComponent<JumpPad>();
				
				// Facing right needs the pad's left edge to allow a hang-hoist, and facing left
				// needs its right edge. Either match stores the edge, starts the fall-hang and
				// returns true. Every other case falls through to false.
				if ((FacingRight == true)  && (JumpPad.CanHangHoistLeft == true))
				{
					m_eJumpPadEdge = JumpPadEdge.Left;
					InitFallHang();
					
					return true;
				}
				else if ((FacingRight == false) && (JumpPad.CanHangHoistRight == true))
				{
					m_eJumpPadEdge = JumpPadEdge.Right;
					InitFallHang();
					
					return true;
				}
			}
		}
		
		return false;
	}
	
	#region PushWall
	void PushWallEnter()
	{
		m_eState = States.PushWall;
		
		SetAnimatorFlag(AnimatorFlag.tPushWall, true);
	}
	/// <summary>
	/// EvaluateLogic runs first and ends the frame when it returns true. The stop trigger is only
	/// raised outside Animator transitions, once the input no longer points toward the wall.
	/// </summary>
	void PushWallExecute()
	{
		if (EvaluateLogic(new int[] { m_nPushWallState }))
		{
			return;
		}
		
		if (m_cAnimator.IsInTransition(0))
		{
			return;
		}
		
        if(InputNotInFacingDirection)
		{
			SetAnimatorFlag(AnimatorFlag.tPushWallStop, true);
		}
	}
	void PushWallExit()
	{
	}
	#endregion
	#region Roll
	/// <summary>
	/// Setting fMovementAnimator to 1 means a roll that comes back into running resumes at the full
	/// run blend. The roll sound started here is stopped in RollExit.
	/// </summary>
	void RollEnter()
	{
		m_eState = States.Roll;
		
		SetAnimatorFlag(AnimatorFlag.tToRoll, true);

		fMovementAnimator = 1f;

		AkSoundEngine.PostEvent("Play_Abe_Roll", gameObject);
		m_bCanDropPickUp = true;
        m_bCrouching = true;

        GravityEnabled = true;
	}
    /// <summary>
    /// Adds to the run distance like Movement does, so a roll that returns to running can keep the
    /// distance built up before it.
    /// </summary>
    void RollExecute()
    {
        m_fDistanceMovedWhileRunning += Mathf.Abs(SmartSplineController.m_fDeltaDistance);
        
        // Interactables are checked before the transition guard, so they can take over even
        // mid-transition.
        if (CheckInteractables(1916, false, false))
        {
            return;
        }
        
        if (m_cAnimator.IsInTransition(0))
        {
            return;
        }
        
        if (m_bSneaking == true)
        {
            m_bSneaking = false;
        }
        
        EventEar.GetInstance().PostEvent(EventEar.Event.SuspiciousNoise, transform);
        
        // After a wall hit, the order matters. Crouch with room (standing height over
        // m_fRunRollDistance) rolls back into a run and keeps the distance. Jump with room leaps,
        // but does not return, so the checks below still run in the same frame.
        if (HitWall() == true)
        {
            SetState(JAWStateMachine.SMStates.AbeHitWall);
            return;
        }
        else if (
            (InputManager.Crouch() == true) &&
            (CanFit(m_fCapsuleHeightStanding, m_fRunRollDistance) == true))
        {
            m_bClearDistanceMovedWhileRunning = false;
            SetState(JAWStateMachine.SMStates.AbeRollRun);
            return;
        }
        else if (
            (InputManager.Jump() == true) &&
            (CanFit(m_fCapsuleHeightStanding, m_fRunRollDistance) == true))
        {
            DoLeap();
        }

        // An idle stick or a held sneak ends the roll.
        if (InputManager.CurrentHorizontalStickState.Action == InputManager.HorizontalStickAction.Idle ||
            InputManager.SneakHold())
        {
            SetState(JAWStateMachine.SMStates.AbeRollStop);
            return;
        }

        // Reversing the stick turns in a crouch. Any other change of direction away from the
        // facing ends the roll.
        if (InputManager.HorizontalAxisStateChanged() == true)
        {
            if (InputInOppositeFacingDirection == true)
            {
                SetState(JAWStateMachine.SMStates.AbeCrouchedTurn);
                return;
            }
            else if (InputNotInFacingDirection == true)
            {
                SetState(JAWStateMachine.SMStates.AbeRollStop);
                return;
            }
        }

        // Runs only when no earlier branch returned.
        CheckRollingOverPickup();
    }
	/// <summary>
	/// Same distance-keeping rule as MovementExit. When the state machine is about to fall, a hang
	/// from a jump pad edge is tried first.
	/// </summary>
	void RollExit()
	{
		if (m_bClearDistanceMovedWhileRunning == true)
		{
			m_fDistanceMovedWhileRunning = 0f;
		}

		m_bClearDistanceMovedWhileRunning = true;
		
		if (m_eNextState == JAWStateMachine.SMStates.AbeFall)
		{
			CheckForHangFromRunOrRoll();
		}
		
		AkSoundEngine.PostEvent("Stop_Abe_Roll", gameObject);
        m_bCanDropPickUp = false;
        m_bCrouching = false;
	}
	#endregion
	#region RollLeap
	void RollLeapEnter()
	{
		m_eState = States.RollLeap;
		
		SetAnimatorFlag(AnimatorFlag.tRollLeap, true);

        m_bCanDropPickUp = true;
    }
	/// <summary>
	/// Leaps once the roll-leap clip is 90% played. Before that, and in any other Animator state,
	/// nothing happens.
	/// </summary>
	void RollLeapExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nRollLeapState)
		{
			if (m_cCurrentStateInfo.normalizedTime >= 0.9f)
			{
				DoLeap();
			}
		}
	}
	void RollLeapExit()
	{
        m_bCanDropPickUp = false;
    }
	#endregion
	#region RollRun
	void RollRunEnter()
	{
		m_eState = States.RollToRun;
		
		SetAnimatorFlag(AnimatorFlag.tRollToRun, true);
		fMovementAnimator = 1f;

        m_bCanDropPickUp = true;
	}
	/// <summary>
	/// The wall check comes first. Movement is entered only once the Animator has fully settled in
	/// the movement state, not while it is still blending into it.
	/// </summary>
	void RollRunExecute()
	{
		if (HitWall() == true)
		{
			SetState(JAWStateMachine.SMStates.AbeHitWall);
		}
		else if (m_cCurrentStateInfo.nameHash == m_nMovementState &&
		         m_cAnimator.IsInTransition(0) == false)
		{
			SetState(JAWStateMachine.SMStates.AbeMovement);
		}
	}
	void RollRunExit()
	{
        m_bCanDropPickUp = false;
    }
	#endregion
	#region RollStop
	void RollStopEnter()
	{
		m_eState = States.FromRoll;
		
		SetAnimatorFlag(AnimatorFlag.tFromRoll, true);

        m_bCanDropPickUp = true;
        m_bCrouching = true;
    }
	/// <summary>
	/// Hands over to the crouched state once the Animator reaches the crouched pose.
	/// </summary>
	void RollStopExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nCrouchedState)
		{
			SetState(JAWStateMachine.SMStates.AbeCrouched);
		}
	}
	void RollStopExit()
	{
        m_bCanDropPickUp = false;
        m_bCrouching = false;
    }
	#endregion
	#region RunRoll
	void RunRollEnter()
	{
		m_eState = States.RunToRoll;
		
		SetAnimatorFlag(AnimatorFlag.tRunToRoll, true);

		m_bCanDropPickUp = true;
	}
	/// <summary>
	/// A wall hit here only raises the tHitWall Animator trigger instead of changing state.
	/// </summary>
	void RunRollExecute()
	{
		if (m_cAnimator.IsInTransition(0))
		{
			return;
		}
		
		if (EvaluateLogic(new int[] { m_nMovementState }))
		{
			return;
		}
		
		if (HitWall() == true)
		{
			SetAnimatorFlag(AnimatorFlag.tHitWall, true);
		}
	}
	void RunRollExit()
	{
        m_bCanDropPickUp = false;
    }
	#endregion
	#region SkidStart
	/// <summary>
	/// Clears all triggers and cross-fades in 0.05 s to the skid clip for the foot that is down:
	/// left foot takes the left variant, right foot takes the other. The fade is skipped if either
	/// variant is already playing or next, so a re-entry does not restart the clip. Any other foot
	/// value gets no fade.
	/// </summary>
	void SkidStartEnter()
	{
		m_eState = States.SkidStart;
		
		ClearAnimatorFlags();
		
        if ((m_cCurrentStateInfo.nameHash != m_nSkidStartState) &&
            (m_cNextStateInfo.nameHash != m_nSkidStartState) &&
            (m_cCurrentStateInfo.nameHash != m_nSkidStartLeftState) &&
            (m_cNextStateInfo.nameHash != m_nSkidStartLeftState))
		{
            switch(m_eFootDown)
            {
                case Foot.Left:
			        m_cAnimator.CrossFade(m_nSkidStartLeftState, 0.05f, 0, 0f);
                    break;
                case Foot.Right:
			        m_cAnimator.CrossFade(m_nSkidStartState, 0.05f, 0, 0f);
                    break;
            }
		}
        m_bCanDropPickUp = true;
    }
	void SkidStartExecute()
	{
		if (CheckInteractables(1918, false, false))
		{
			return;
		}
		
		// Both skid-start variants are passed. If EvaluateLogic is heading into a skid turn, the
		// run distance is kept for it.
		if (EvaluateLogic(new int[] { m_nSkidStartState, m_nSkidStartLeftState, }))
		{
			if (m_eNextState == JAWStateMachine.SMStates.AbeSkidTurn)
			{
				m_bClearDistanceMovedWhileRunning = false;
			}
			
			return;
		}
		
		if (m_cAnimator.IsInTransition(0))
		{
			return;
		}
		
        // Reversed input keeps tSkidTurn and non-reversed input keeps tSkidStop, clearing the
        // other one. This is re-done every frame, so the choice follows the stick until
        // EvaluateLogic acts.
        if(InputInOppositeFacingDirection)
        {
			ClearAnimatorFlags(new AnimatorFlag[] { AnimatorFlag.tSkidStop });
			SetAnimatorFlag(AnimatorFlag.tSkidTurn, false);
		}
		else
		{
			ClearAnimatorFlags(new AnimatorFlag[] { AnimatorFlag.tSkidTurn });
			SetAnimatorFlag(AnimatorFlag.tSkidStop, false);
		}
	}
	void SkidStartExit()
	{
		if (m_bClearDistanceMovedWhileRunning == true)
		{
			m_fDistanceMovedWhileRunning = 0f;
		}
		
		m_bClearDistanceMovedWhileRunning = true;
        m_bCanDropPickUp = false;
    }
	#endregion
	#region SkidStop
	void SkidStopEnter()
	{
		m_eState = States.SkidStop;
		
		SetAnimatorFlag(AnimatorFlag.tSkidStop, true);

		m_bCanDropPickUp = true;
    }
	/// <summary>
	/// Teetering is checked even during a transition. Otherwise Abe waits for the Animator to reach
	/// idle.
	/// </summary>
	void SkidStopExecute()
	{
		if (CheckInteractables(1918, false, false))
		{
			return;
		}

		if (CanTeeter())
		{
			SetState(JAWStateMachine.SMStates.AbeTeeter);
		}
		else if (m_cAnimator.IsInTransition(0))
		{
			return;
		}
		else if (m_cCurrentStateInfo.nameHash == m_nIdleState)
		{
			SetState(JAWStateMachine.SMStates.AbeIdle);
		}
	}
	/// <summary>
	/// Zeroes the movement and speed blend values so the next state starts from rest.
	/// </summary>
	void SkidStopExit()
	{
		SetAnimatorMovementAndSpeed(0f, 0f);

		m_bCanDropPickUp = false;
	}
	#endregion
	#region SkidStopLeap
	void SkidStopLeapEnter()
	{
		m_eState = States.SkidStopLeap;
		
		SetAnimatorFlag(AnimatorFlag.tSkidStopLeap, true);

		m_bCanDropPickUp = true;
    }
	void SkidStopLeapExecute()
	{
		if (CheckInteractables(1918, false, false))
		{
			return;
		}
		
		if (m_cAnimator.IsInTransition(0))
		{
			return;
		}
		
        // Applies in either skid-stop-leap variant. Forward input plus jump leaps, and reversed
        // input turns. Reaching the idle clip hands over to the idle state.
        if (m_cCurrentStateInfo.nameHash == m_nSkidStopLeapLeftState ||
            m_cCurrentStateInfo.nameHash == m_nSkidStopLeapState)
		{
			if (InputInFacingDirection && InputManager.Jump())
			{
				DoLeap();
			}
			else if (InputInOppositeFacingDirection)
			{
				SetState(JAWStateMachine.SMStates.AbeTurn);
			}
		}
		else if (m_cCurrentStateInfo.nameHash == m_nIdleState)
		{
			SetState(JAWStateMachine.SMStates.AbeIdle);
		}
	}
	void SkidStopLeapExit()
	{
        m_bCanDropPickUp = false;
    }
    #endregion
	#region SkidTurn
	/// <summary>
	/// The opposite spline rotation is stored here. SkidTurnExecute matches the root toward it
	/// while Abe is allowed to rotate off the spline.
	/// </summary>
	void SkidTurnEnter()
	{
		m_eState = States.SkidTurn;
		
		SetAnimatorFlag(AnimatorFlag.tSkidTurn, true);
		
		SmartSplineController.RotatingOffSpline = true;
		m_quatMatchTargetRotation = m_cSmartSplineController.RotationOpposite;

		m_bCanDropPickUp = true;
    }
	void SkidTurnExecute()
	{
        // Interactables are only checked after 40% of the current clip, so the early part of the
        // turn cannot be cut off.
        if (m_cCurrentStateInfo.normalizedTime > 0.4f && CheckInteractables(1918, false, false))
        {
            return;
        }


        if (EvaluateLogic(new int[] { m_nSkidTurnLeftState, m_nSkidTurnState }))
        {
            return;
        }

        if (m_cAnimator.IsInTransition(0))
        {
            return;
        }

        if (m_cCurrentStateInfo.nameHash == m_nSkidTurnState ||
            m_cCurrentStateInfo.nameHash == m_nSkidTurnLeftState)
        {
            // A jump while interruptable clears every trigger and leaps. Otherwise, before 84% of
            // the clip, forward input re-enters movement and any other input requests another skid
            // start.
            if (IsInterruptable && InputManager.Jump())
            {
                ClearAnimatorFlags();
                DoLeap();
            }
            else
            {
                if (m_cCurrentStateInfo.normalizedTime < 0.84f)
                {
                    if (InputInFacingDirection)
                    {
                        MovementInit(true);
                    }
                    else
                    {
                        SetAnimatorFlag(AnimatorFlag.tSkidStart, true);
                    }
                }

                // The mask gives position weight 0 and rotation weight 1, so only the rotation is
                // matched, between 21% and 54% of the clip.
                m_cAnimator.MatchTarget(Vector3.zero, m_quatMatchTargetRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.zero, 1f), 0.21f, 0.54f);
            }
        }
    }
	/// <summary>
	/// Passing true makes the Animator finish the match at once, so leaving early still ends on the
	/// target rotation. Rotating off the spline is then turned off again.
	/// </summary>
	void SkidTurnExit()
	{
		m_cAnimator.InterruptMatchTarget(true);
		SmartSplineController.RotatingOffSpline = false;

        m_bCanDropPickUp = false;
    }
	#endregion
	#region SneakTurn
	void SneakTurnEnter()
	{
		m_eState = States.Turn;
		
		SmartSplineController.RotatingOffSpline = true;
		
		SetAnimatorFlag(AnimatorFlag.tSneakTurn, true);
		m_quatMatchTargetRotation = SmartSplineController.RotationOpposite;

		m_bCanDropPickUp = true;
    }
	void SneakTurnExecute()
	{
		// Nothing is done while the tSneakTurn parameter still reads true, which is until the
		// Animator has used the trigger.
		if (!Animator.GetBool(AnimatorFlag.tSneakTurn.ToString()))
		{
			if (EvaluateLogic(new int[] { m_nSneakTurnState }) == true)
			{
				return;
			}
			
			// An interruptable turn with queued states gives way to idle so the queue can run.
			if (IsInterruptable == true && StatesAreQueued == true)
			{
				SetState(JAWStateMachine.SMStates.AbeIdle);
			}
			else if (m_cAnimator.IsInTransition(0) == true)
			{
				return;
			}
			else if (m_cCurrentStateInfo.nameHash == m_nSneakTurnState)
			{
				// The choice between moving on and going idle is only made up to 57% of the clip.
				// The rotation is matched between 12% and 60%.
				if (m_cCurrentStateInfo.normalizedTime <= 0.57f)
				{
					if (InputInFacingDirection && !InputManager.Throw())
					{
						ClearAnimatorFlags(new AnimatorFlag[] { AnimatorFlag.tIdle });
						MovementInit(false);
					}
					else
					{
						ClearAnimatorFlags(new AnimatorFlag[] { AnimatorFlag.tMovement });
						SetAnimatorFlag(AnimatorFlag.tIdle, false);
					}
				}
				
				m_cAnimator.MatchTarget(transform.position, m_quatMatchTargetRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.zero, 1f), 0.12f, 0.6f);
			}
		}
	}
	/// <summary>
	/// Leaves fSneakModifierAnimator at 0, where TurnExit sets it to 1.
	/// </summary>
	void SneakTurnExit()
	{
		m_cAnimator.InterruptMatchTarget(true);
		SmartSplineController.RotatingOffSpline = false;
		
		SetAnimatorMovementAndSpeed(0f, 0f);
		fSneakModifierAnimator = 0f;

        m_bCanDropPickUp = false;
    }
	#endregion
	#region ToCrouched
	void ToCrouchedEnter()
	{
		m_eState = States.ToCrouched;
		
        // The crouch trigger is only raised if the crouch clip is not already playing or next, to
        // avoid restarting it.
        if ((m_cCurrentStateInfo.nameHash != m_nToCrouchState) &&
            (m_cNextStateInfo.nameHash != m_nToCrouchState))
        {
			SetAnimatorFlag(AnimatorFlag.tToCrouch, true);
		}
		else
		{
			SetAnimatorFlag(AnimatorFlag.None, true);
		}
		
		// Any automatic pickup found on entering the crouch is handed to RollOverPickUp.
		PickUp cPickUp = CheckForAutomaticPickUps();
		
		if (cPickUp != null)
		{
			RollOverPickUp(cPickUp);
		}

		m_bCanDropPickUp = true;
    }
	void ToCrouchedExecute()
	{
		if (EvaluateLogic(new int[] { m_nToCrouchState }))
		{
			return;
		}
		
		if (m_cAnimator.IsInTransition(0))
		{
			return;
		}
		
		if (InputManager.Stand())
		{
			// Standing reverses the crouch part-way. At 0.3 through the crouch clip, the stand
			// clip starts at 0.7.
			Animator.CrossFade(m_nFromCrouchState, 0.03f, 0, 1f - m_cCurrentStateInfo.normalizedTime);
			
			SetState(JAWStateMachine.SMStates.AbeFromCrouched);
		}
		else if (InputInFacingDirection && !InputManager.SneakHold())
		{
			SetAnimatorFlag(AnimatorFlag.tToRoll, true);
		}
		else if (InputInOppositeFacingDirection)
		{
			SetAnimatorFlag(AnimatorFlag.tCrouchedTurn, true);
		}
		else
		{
			SetAnimatorFlag(AnimatorFlag.tIdle, true);
		}
	}
	void ToCrouchedExit()
	{
		m_bCanDropPickUp = false;
    }
	#endregion
	#region Turn
	void TurnEnter()
	{
		m_eState = States.Turn;
		SmartSplineController.RotatingOffSpline = true;
		
		
		SetAnimatorFlag(AnimatorFlag.tTurn, true);
        m_quatMatchTargetRotation = SmartSplineController.RotationOpposite;

        m_bCanDropPickUp = true; 
    }
    /// <summary>
    /// Works like SneakTurnExecute, but the move-or-idle choice is not limited by clip time, and
    /// the rotation is matched between 0% and 75%.
    /// </summary>
    void TurnExecute()
    {
        if (!Animator.GetBool(AnimatorFlag.tTurn.ToString()))
        {
            if (EvaluateLogic(new int[] { m_nTurnState }) == true)
            {
                return;
            }

            if (IsInterruptable == true && StatesAreQueued == true)
            {
                SetState(JAWStateMachine.SMStates.AbeIdle);
            }
            else if (m_cAnimator.IsInTransition(0) == true)
            {
                return;
            }
            else if (m_cCurrentStateInfo.nameHash == m_nTurnState)
            {
                if (InputInFacingDirection && !InputManager.Throw())
                {
                    ClearAnimatorFlags(new AnimatorFlag[] { AnimatorFlag.tIdle });
                    MovementInit(false);
                }
                else
                {
                    ClearAnimatorFlags(new AnimatorFlag[] { AnimatorFlag.tMovement });
                    SetAnimatorFlag(AnimatorFlag.tIdle, false);
                }

                m_cAnimator.MatchTarget(transform.position, m_quatMatchTargetRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.zero, 1f), 0f, 0.75f);
            }
        }
    }
	void TurnExit()
	{
        m_cAnimator.InterruptMatchTarget(true);
        SmartSplineController.RotatingOffSpline = false;

        SetAnimatorMovementAndSpeed(0f, 0f);
        fSneakModifierAnimator = 1f;

        m_bCanDropPickUp = false;
    }
	#endregion
	#region FromPortal
	/// <summary>
	/// Places Abe so his middle sits on the portal's particle spawn point, turns gravity off and
	/// jumps the Animator into the hop clip at its halfway point. A downward ray from 1.5 units
	/// ahead on the spline, at half controller height, finds the landing point on the floor layer.
	/// If it hits nothing, the earlier match position is kept.
	/// </summary>
	void FromPortalEnter()
	{
		m_bEnteringPortal = false;
		
		Teleport(m_cPortal.m_cPortalOpenParticleSpawnPoint.position - Vector3.up * Height * 0.5f, transform.rotation, true, true, true);
		GravityEnabled = false;
		
		Animator.CrossFade(m_nHopState, 0f, 0, 0.5f);
		
		Vector3 vec;
		
		if (FacingRight)
		{
			vec = m_cSmartSplineController.CalculatePointAlongSpline(1.5f);
		}
		else
		{
			vec = m_cSmartSplineController.CalculatePointAlongSpline(-1.5f);
		}
		
		vec.y = transform.position.y + m_cCharacterController.height * 0.5f;
		RaycastHit hitInfo;
		
		if (Physics.Raycast(vec, -Vector3.up, out hitInfo, Mathf.Infinity, PhysicsMasks.FloorLayerMask))
		{
			m_vecMatchTargetRootPosition = hitInfo.point;
		}
		
		m_bRespawning = true;
	}
	void FromPortalExecute()
	{
		if (m_cAnimator.IsInTransition(0))
		{
			return;
		}
		
		if (m_cCurrentStateInfo.nameHash == m_nHopState)
		{
			// Position weight 1 and rotation weight 0 carry the root onto the landing point
			// between 50% and 99% of the hop.
			m_cAnimator.MatchTarget(MatchTargetRootPosition, Quaternion.identity, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 0f), 0.5f, 0.99f);
		}
		
		if (m_cCurrentStateInfo.nameHash == m_nIdleState)
		{
			SetState(JAWStateMachine.SMStates.AbeIdle);
		}
	}
	/// <summary>
	/// Restores gravity. The checkpoint save, when asked for, uses the landing position.
	/// </summary>
	void FromPortalExit()
	{
		GravityEnabled = true;
		m_bRespawning = false;
		
		if (m_bSaveCheckpointWhenExitingPortal == true)
		{
			App.getInstance().SaveCheckpoint(transform.position);
		}
	}
	#endregion
	#region RespawnStart
	/// <summary>
	/// Registers Abe as the player and teleports him in place. If m_cAbeElum exists, the camera is
	/// reset, its rotation is copied, the spline direction is re-read, m_cElum is respawned and the
	/// combined object is destroyed.
	/// </summary>
	void RespawnStartEnter()
	{
		m_eState = States.Respawn;

		App app = App.getInstance();
		app.SetPlayer(this, true);

		Vector3 vec = transform.position;

		Teleport(vec, transform.rotation, true, false, true);
		
		if (m_cAbeElum != null)
		{
            App.camera.Reset(this.transform.position);
			transform.rotation = m_cAbeElum.transform.rotation;
            this.SmartSplineController.EvaluateDirection();
            m_cElum.Respawn();

            Destroy(m_cAbeElum.gameObject);
		}
		
		// Abe is then raised 1.5 units with a 0.5 by 0.5 controller, curve-driven resizing off,
		// gravity off and free positioning off the spline. Abe stays hidden with a paused Animator
		// until RespawnStartExit undoes all of this.
		vec.y += 1.5f;
		
		m_bResizeCharacterControllerSizeFromCurve = false;
		
		ResizeCharacterController(0.5f, 0.5f, new Vector3(0f, 0.25f+m_fHeightOffset, 0f));

		this.SmartSplineController.PositioningOffSpline = true;
		GravityEnabled = false;
		
		Teleport(vec, transform.rotation, true, false, false);
		
		// Spawn the chant birds.
		m_acRespawnChantBirds = new ChantBird[m_nRespawnBirds];

		// Each of the m_nRespawnBirds birds starts in the fly-back respawn state. The array is
		// read by Execute and Exit.
		for (int i = 0; i < m_nRespawnBirds; i++)
		{
            GameObject cChantBird = Instantiate(GameSettings.chantBirdPrefab, transform.position, transform.rotation) as GameObject;
		
			m_acRespawnChantBirds[i] = cChantBird.GetComponentInChildren<ChantBird>();
			m_acRespawnChantBirds[i].ReInitStateMachine(JAWStateMachine.SMStates.ChantBirdFlyBackRespawn);
		}

		m_cRespawnAccumulate = (GameObject)Instantiate(m_cRespawnAccumulatePrefab, transform.position, Quaternion.identity);
		m_cRespawnAccumulateParticleSystem = m_cRespawnAccumulate.GetComponent<ParticleSystem>();
		
		hidden = true;
		PauseAnimator = true;
		m_bRespawning = true;

		HideSpiritRing();
		ClearThrowArc();
    }
	/// <summary>
	/// Stays in this state until every bird reports m_bAtAbe, then starts falling. With zero birds
	/// the fall starts on the first frame.
	/// </summary>
	void RespawnStartExecute()
	{
		// Keep running the state until chant birds reach Abe.
		for (int i = 0; i < m_nRespawnBirds; i++)
		{
			if (m_acRespawnChantBirds[i].m_bAtAbe == false)
			{
				return;
			}
		}

		FallInit(FallVelocity);
	}
	void RespawnStartExit()
	{
		Destroy(m_cRespawnAccumulate);
		Instantiate(m_cRespawnGlowPrefab, transform.position, Quaternion.LookRotation(Vector3.up));

		AkSoundEngine.PostEvent("Play_Abe_Spawn", gameObject);

		for(int i = 0; i < m_nRespawnBirds; i++)
		{
			// Destroys the parent of each bird's object, since the ChantBird component was found
			// on a child of the spawned prefab.
			Destroy(m_acRespawnChantBirds[i].transform.parent.gameObject);
		}
		
		hidden = false;
		PauseAnimator = false;
		GravityEnabled = true;
		
		this.SmartSplineController.PositioningOffSpline = false;
		
		m_bResizeCharacterControllerSizeFromCurve = true;
		// Restores the full controller, centred at Height / 2 plus m_fHeightOffset. For example, a
		// Height of 1.8 with no offset gives a centre of 0.9.
		ResizeCharacterController(Height, Radius, new Vector3(0f, Height / 2f + m_fHeightOffset, 0f));
		
		ShowSpiritRing();
	}
    #endregion
    #region Global events
    /// <summary>
    /// Only acts while a ring pull is active. RingPullExit sets it to null, so calls after the
    /// state ends do nothing.
    /// </summary>
    public void PullRingPull()
    {
        if (m_cCurrentRingPull)
            m_cCurrentRingPull.RingPullPulled();
    }
    #endregion
    #region Global Transtitions
    /// <summary>
    /// Copies m_cRingPull into m_cCurrentRingPull for this state and stores the hand target.
    /// </summary>
    void RingPullEnter()
    {
        m_eState = States.RingPull;

        SetAnimatorFlag(AnimatorFlag.tRingPull, true);

        GravityEnabled = false;

        m_cCurrentRingPull = m_cRingPull;
        m_vecMatchTargetHandPosition = m_cRingPull.TargetMatchLocation.position;
    }

    void RingPullExecute()
    {
        // Once settled in idle, Abe returns to the idle state. Before that, on non-transition
        // frames, the left hand is matched to the ring between 26% and 50% of the clip, and the
        // root is matched back onto the spline between 68% and 75%.
        if (m_cCurrentStateInfo.nameHash == m_nIdleState && m_cAnimator.IsInTransition(0) == false)
        {
            this.SetState(JAWStateMachine.SMStates.AbeIdle);
        }
        else if (m_cAnimator.IsInTransition(0) == false)
        {
            m_cAnimator.MatchTarget(MatchTargetHandPosition, Quaternion.identity, AvatarTarget.LeftHand, new MatchTargetWeightMask(Vector3.one, 0f), 0.26f, 0.5f); ;
            m_cAnimator.MatchTarget(SmartSplineController.Position, Quaternion.identity, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 0f), 0.68f, 0.75f); ;
        }
    }

    void RingPullExit()
    {
        m_cCurrentRingPull = null;
        GravityEnabled = true;
    }
    #endregion

    #region AbeFinishShrykullChant

    /// <summary>
    /// Teleports to the stored Shrykull position and rotation, makes App.abe the player, and starts
    /// the right or left return clip at 40%.
    /// </summary>
    void AbeFinishShrykullChantEnter()
    {
        AkSoundEngine.PostEvent("Play_shrykrull_transform_out", gameObject);

        m_eState = States.FinishShrykullChant;
        
        Teleport(shrykullPos, shrykullRot, true);

        App app = App.getInstance();
        app.SetPlayer(App.abe, true);

        if (FacingRight)
        {
            m_cAnimator.CrossFade(m_nFromShrykullRightState, 0f, 0, 0.4f);
        }
        else
        {
            m_cAnimator.CrossFade(m_nFromShrykullLeftState, 0f, 0, 0.4f);
        }

        // Spends one charge. At zero or below, the pulse object is destroyed.
        m_nShrykullCharges--;

        if (m_nShrykullCharges <= 0 && m_shrykullPulse != null) // Last transform in use.
        {
            Destroy(m_shrykullPulse.gameObject);
        }

        m_bIsShrykull = true;
    }

    /// <summary>
    /// The chant word and event are posted every frame, even during transitions.
    /// </summary>
    void AbeFinishShrykullChantExecute()
    {
        Ear2.GetInstance().PostWord(Ear2.Word.AbeChant, transform);
        EventEar.GetInstance().PostEvent(EventEar.Event.AbeChanting, transform);

        if (m_cAnimator.IsInTransition(0))
            return;

        // During a return clip, forward input moves and reversed input turns. Otherwise Abe waits
        // for idle.
        if (CurrentStateInfo.nameHash == m_nFromShrykullRightState || CurrentStateInfo.nameHash == m_nFromShrykullLeftState)
        {
            if (InputInFacingDirection)
            {
                SetState(JAWStateMachine.SMStates.AbeMovement);
            }
            else if (InputInOppositeFacingDirection)
            {
                SetState(JAWStateMachine.SMStates.AbeTurn);
            }
        }
        else if (m_cCurrentStateInfo.nameHash == m_nIdleState)
        {
            SetState(JAWStateMachine.SMStates.AbeIdle);
        }
    }

    /// <summary>
    /// Ends invulnerability and the Shrykull flag together, shows the ammo counter again and stops
    /// the transformation loop sound.
    /// </summary>
    void AbeFinishShrykullChantExit()
    {        
        m_invulnerable = false;
        m_bIsShrykull = false;

        ShowShrykullAmmoCounter();

        AkSoundEngine.PostEvent("Stop_shrykrull_transformation_loop", gameObject);
    }
    #endregion
    #endregion
}
#endregion
