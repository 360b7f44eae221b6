/*
 * Runs the character's hop, jump, leap, landing, ledge-hang, button-press and death states, each
 * as an Enter/Execute/Exit trio that the state machine calls when SetState switches states. Enter
 * methods set m_eState, start an animation through an animator flag or a direct CrossFade, and
 * turn off gravity, the character controller or spline positioning as the move needs. Exit methods
 * undo those changes and cancel any target match still running. Execute methods run on each update
 * and read the cached base-layer state info (m_cCurrentStateInfo, m_cNextStateInfo). They pull a
 * body part toward a match target during a fixed slice of the clip, then call SetState once input
 * or the animator's own transition ends the move. Many Execute methods act only when layer 0 is
 * not mid-transition, so a state hash is trusted only after the blend into it has finished.
 */
using UnityEngine;

public partial class Abe : ControllableCharacter, AIMessageDamage
{
	/// <summary>
	/// Checks run in priority order. A wall hit ends the hop at once, and reaching the idle clip
	/// hands control to AbeIdle. Only while the hop clip plays unblended is the root pulled to its
	/// target, over normalized time 0.24 to 0.74, with full position weight and zero rotation
	/// weight.
	/// </summary>
	private void HopExecute()
	{
		if ( HitWall() )
		{
			SetState(JAWStateMachine.SMStates.AbeHitWallStart);
		}
		else if ( m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0) )
		{
			SetState(JAWStateMachine.SMStates.AbeIdle);
		}
		else if ( m_cCurrentStateInfo.nameHash == m_nHopState && !m_cAnimator.IsInTransition(0) )
		{
			if ( m_vecMatchTargetRootPosition.HasValue )
			{
				m_cAnimator.MatchTarget(MatchTargetRootPosition, Quaternion.identity, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 0.0f), 0.24f, 0.74f );
			}
		}
	}
	private void HopExit()
	{
		// Leaving the hop posts a noise event and stops any match in progress, so the match cannot
		// keep dragging the next state. It also turns gravity and the spline controller's
		// automatic bound search back on.
		EventEar.GetInstance().PostEvent( EventEar.Event.Noise, transform );
		m_cAnimator.InterruptMatchTarget(false);
		GravityEventAnim = 0;
		GravityEnabled = true;
		SmartSplineController.m_bAutomaticBoundSearchEnabled = true;
		m_bCanDropPickUp = false;
	}

	private void HopFallEnter()
	{
		SetJumpToModifer( m_nHopFallState, AnimatorFlag.tHopFall );
				
		m_eState = States.HopFall;
		
		// GravityEventAnim holds this state's hash until HopFallExit sets it back to 0;
		// m_bWillFall stays true for the same span.
		GravityEventAnim = m_nHopFallState;
		
		m_bWillFall = true;
		
		m_bCanDropPickUp = true;
	}
	private void HopFallExecute()
	{
		if ( m_bSneaking )
		{
			m_bSneaking = false;
		}
		
		// Hands over to free fall as soon as the animator is blending from the hop-fall clip into
		// the fall clip, or is already in it. The fall carries m_fFallVelocityHop along the facing
		// direction.
		if ( (m_cCurrentStateInfo.nameHash == m_nHopFallState && 
			  m_cNextStateInfo.nameHash == m_nFallState ) ||
			  m_cCurrentStateInfo.nameHash == m_nFallState )
		{
			FallInit( transform.forward * m_fFallVelocityHop );
		}
		else if ( !m_cAnimator.IsInTransition(0) )
		{
			if ( m_cCurrentStateInfo.nameHash == m_nHopFallState )
			{
				// The root is matched only over the back half of the clip, normalized 0.47 to 1.0.
				m_cAnimator.MatchTarget(MatchTargetRootPosition, Quaternion.identity, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 0.0f), 0.47f, 1.0f );
			}
		}
	}
	private void HopFallExit()
	{
		m_cAnimator.InterruptMatchTarget(false);
		
		// If gravity is still off when the state ends, the fall starts from the fixed vertical
		// velocity m_fVerticleFallVelocityHop. Otherwise SetFallVelocity derives it as it does for
		// the Movement state.
		if ( !GravityEnabled )
		{
			m_fInitialVelocity = m_fVerticleFallVelocityHop;
		}
		else
		{
			SetFallVelocity( States.Movement );
		}
		
		GravityEventAnim = 0;
		
		GravityEnabled = true;
		
		m_bWillFall = false;
		
		m_bCanDropPickUp = false;
	}
	
	private void HopHangEnter()
	{
		SetJumpToModifer( m_nHopHangState, AnimatorFlag.tHopHang );
		
		m_eState = States.HopHang;
				
		// Gravity and the character controller stay off until HopHangExit turns them back on.
		GravityEnabled = false;
		
		DisableCharacterController( );
		
		SetTargetMatchJumpPad();
	}
	private void HopHangExecute()
	{
		// While the hop-hang clip plays and IsInterruptable allows it, up or jump hoists and down
		// or crouch drops away with FallInwardVelocity. Once the animator itself reaches the hang
		// clip, the state becomes AbeHang. Each branch returns, so at most one switch happens per
		// update.
		if ( m_cCurrentStateInfo.nameHash == m_nHopHangState && IsInterruptable )
		{
			if ( InputManager.AnalogUp() || InputManager.Jump() )
			{
				SetState(JAWStateMachine.SMStates.AbeHoist);
				
				return;
			}
			else if ( InputManager.AnalogDown() || InputManager.Crouch() )
			{
				FallInit(FallInwardVelocity);
				
				return;
			}
		}	
		else if ( m_cCurrentStateInfo.nameHash == m_nHangState )
		{
			SetState(JAWStateMachine.SMStates.AbeHang);

			return;
		}
		
		// Reached only when no switch happened. The left hand is pulled to its target between
		// normalized 0.24 and 0.5, and only if m_vecMatchTargetHandPosition has a value.
		if ( m_cCurrentStateInfo.nameHash == m_nHopHangState && !m_cAnimator.IsInTransition(0) )
		{
			if ( m_vecMatchTargetHandPosition.HasValue )
			{
				m_cAnimator.MatchTarget(MatchTargetHandPosition, Quaternion.identity, AvatarTarget.LeftHand, new MatchTargetWeightMask(Vector3.one, 0.0f), 0.24f, 0.5f);
			}
		}
	}
	private void HopHangExit()
	{
		GravityEnabled = true;
		
		m_cAnimator.InterruptMatchTarget(false);
		
		EnableCharacterController();
		
		// Zeroing the animator's movement and speed parameters keeps the next state from starting
		// with leftover motion values.
		SetAnimatorMovementAndSpeed(0.0f, 0.0f);
	}
	
	private void HopHangLowerEnter()
	{
		// Follows the hop-hang flow, but also sets the tHopHangLower flag directly and calls no
		// SetTargetMatchJumpPad. Its execute uses an earlier hand window, 0.16 to 0.52.
		SetJumpToModifer( m_nHopHangLowerState, AnimatorFlag.tHopHangLower );
		
		m_eState = States.HopHangLower;
				
		GravityEnabled = false;
		
		DisableCharacterController( );
		
		SetAnimatorFlag( AnimatorFlag.tHopHangLower, true );
	}
	private void HopHangLowerExecute()
	{	
		if ( m_cCurrentStateInfo.nameHash == m_nHopHangLowerState && IsInterruptable )
		{
			if ( InputManager.AnalogUp() || InputManager.Jump() )
			{
				SetState(JAWStateMachine.SMStates.AbeHoist);
				
				return;
			}
			else if ( InputManager.AnalogDown() || InputManager.Crouch() )
			{
				FallInit(FallInwardVelocity);
				
				return;
			}
		}	
		else if ( m_cCurrentStateInfo.nameHash == m_nHangState )
		{
			SetState(JAWStateMachine.SMStates.AbeHang);

			return;
		}
		
		if ( m_cCurrentStateInfo.nameHash == m_nHopHangLowerState && !m_cAnimator.IsInTransition(0) )
		{
			if ( m_vecMatchTargetHandPosition.HasValue )
			{
				m_cAnimator.MatchTarget(MatchTargetHandPosition, Quaternion.identity, AvatarTarget.LeftHand, new MatchTargetWeightMask(Vector3.one, 0.0f), 0.16f, 0.52f);
			}
		}
	}
	private void HopHangLowerExit()
	{
		m_cAnimator.InterruptMatchTarget(false);

		EnableCharacterController();
				
		GravityEnabled = true;
		
		SetAnimatorMovementAndSpeed(0.0f, 0.0f);
	}

	private void JumpEnter()
	{
		m_eState = States.Jump;
				
		// The jump is started with a 0.05 crossfade on layer 0 from the clip start rather than
		// through a flag. All flags are cleared first. PositioningOffSpline stays true until
		// JumpExit.
		ClearAnimatorFlags();
		
		m_cAnimator.CrossFade(m_nJumpState, 0.05f, 0, 0.0f);
		
		GravityEventAnim = m_nJumpState;
		
		SmartSplineController.PositioningOffSpline = true;
		
		m_bCanDropPickUp = true;
	}
	private void JumpExecute()
	{
		// Unless the global simple-hop setting is on, CheckJumpToHopModifier gets the first chance
		// to take over. When it returns true, nothing more happens this update.
		if(!GlobalSettings.IsSimpleHopHack())
		{
			if(CheckJumpToHopModifier())
			{
				return;
			}
		}
		
		// Idle follows once the animator has left the jump clip and finished blending.
		if( m_cCurrentStateInfo.nameHash != m_nJumpState &&
			!m_cAnimator.IsInTransition(0) )
		{
			SetState(JAWStateMachine.SMStates.AbeIdle);
		}
	}
	private void JumpExit()
	{
		GravityEventAnim = 0;
		
		GravityEnabled = true;

		SmartSplineController.PositioningOffSpline = false;

		m_bCanDropPickUp = false;
		
		// m_bJumpUninterruptable is cleared here and also in JumpHangEnter.
		m_bJumpUninterruptable = false;
	}

	private void JumpHangEnter()
	{
		// Queued state requests are dropped before the hang begins.
		ClearStateQueue();
		
		m_eState = States.JumpHang;
		
		GravityEnabled = false;
		
		DisableCharacterController();
		
		ClearAnimatorFlags();
		
		m_cAnimator.CrossFade(m_nJumpHangState, 0.05f, 0, 0.0f);
		
		SetTargetMatchJumpPad();
		
		// WillHangAbove pairs with ClearHangAbove in JumpHangExit; LeapHangUpper uses the same
		// pair.
		WillHangAbove();
		
		m_bJumpUninterruptable = false;
	}
	private void JumpHangExecute()
	{	
		if(!GlobalSettings.IsSimpleHopHack())
		{
			if(CheckJumpToHopModifier())
			{
				return;
			}
		}
		
		// Same input handling as the hop hangs: up or jump hoists, down or crouch drops with
		// FallInwardVelocity, and reaching the hang clip moves to AbeHang.
		if ( m_cCurrentStateInfo.nameHash == m_nJumpHangState && IsInterruptable )
		{
			if ( InputManager.AnalogUp() || InputManager.Jump() )
			{
				SetState(JAWStateMachine.SMStates.AbeHoist);
				
				return;
			}
			else if ( InputManager.AnalogDown() || InputManager.Crouch() )
			{
				FallInit(FallInwardVelocity);
				
				return;
			}
		}	
		else if ( m_cCurrentStateInfo.nameHash == m_nHangState )
		{
			SetState(JAWStateMachine.SMStates.AbeHang);

			return;
		}
		
		if ( m_cCurrentStateInfo.nameHash == m_nJumpHangState && !m_cAnimator.IsInTransition(0) )
		{	
			// Matches the left hand from normalized 0.44 to 0.7. Because the mask's rotation
			// weight is 0, MatchTargetHandRotation has no effect on the result.
			m_cAnimator.MatchTarget(MatchTargetHandPosition, MatchTargetHandRotation, AvatarTarget.LeftHand, new MatchTargetWeightMask(Vector3.one, 0.0f), 0.44f, 0.7f);
		}
	}
	private void JumpHangExit()
	{
		GravityEnabled = true;
					
		ClearHangAbove();

		EnableCharacterController();
		
		m_cAnimator.InterruptMatchTarget(false);
				
		SetAnimatorMovementAndSpeed(0.0f, 0.0f);
	}
	
	private void LandEnter()
	{
		SetAnimatorFlag( AnimatorFlag.tLand, true );
		
		m_eState = States.Land;
	
		GravityEnabled = true;
		
		m_bCanDropPickUp = true;
	}
	private void LandExecute()
	{
		// Once the landing clip is interruptable, pushing toward the facing side resumes movement
		// and pushing the other way turns. Otherwise the state waits for the animator to leave the
		// landing clip, then goes idle.
		if ( m_cCurrentStateInfo.nameHash == m_nLandState && IsInterruptable )
		{
			if ( InputInFacingDirection )
			{
				SetState(JAWStateMachine.SMStates.AbeMovement);
				
				return;
			}
			else if ( InputInOppositeFacingDirection )
			{
				SetState(JAWStateMachine.SMStates.AbeTurn);
				
				return;
			}
		}
		
		if ( !m_cAnimator.IsInTransition(0) && m_cCurrentStateInfo.nameHash != m_nLandState )
		{
			SetState(JAWStateMachine.SMStates.AbeIdle);
				
			return;
		}	
	}
	private void LandExit()
	{
		SetAnimatorMovementAndSpeed(0.0f, 0.0f);
		
		m_bCanDropPickUp = false;
	}
	
	private void LandDamageEnter()
	{
		// Shares the Land value of m_eState, so anything reading m_eState sees a damaging landing
		// the same as a normal one.
		m_eState = States.Land;
		
		SetAnimatorFlag( AnimatorFlag.tLandDamage, true );
		
		AkSoundEngine.PostEvent( "Play_abe_big_fall_land", this.gameObject );
	}
	private void LandDamageExecute()
	{
		// A noise event is posted on every update of this state, not once, until the animator
		// reaches idle.
		EventEar.GetInstance().PostEvent( EventEar.Event.Noise, transform );
		
		if ( m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition( 0 ) )
		{
			SetState(JAWStateMachine.SMStates.AbeIdle);
				
			return;
		}	
	}
	private void LandDamageExit()
	{
				
	}
	
	private void LandRunEnter()
	{
		m_eState = States.LandRun;
		
		SetAnimatorFlag( AnimatorFlag.tLandRun, true );
						
		m_bCanDropPickUp = true;
	}
	private void LandRunExecute()
	{
		// Priority order: a jump leaps straight out of the landing, a held crouch rolls, and
		// otherwise the state lasts until the animator settles in the movement clip.
		if ( InputManager.Jump() )
		{
			DoLeap();
		}
		else if ( InputManager.CrouchHeld() )
		{
			SetState(JAWStateMachine.SMStates.AbeRunRoll);
		}
		else if ( m_cCurrentStateInfo.nameHash == m_nMovementState && !m_cAnimator.IsInTransition(0) )
		{
			SetState(JAWStateMachine.SMStates.AbeMovement);
		}
	}
	private void LandRunExit()
	{	
		m_bCanDropPickUp = false;
	}
	
	private void LandStartEnter()
	{
		GravityEnabled = true;
		
		m_eState = States.Land;
		
		SetAnimatorFlag( AnimatorFlag.tLandStart, true );
		
		RaycastHit floorHit;
		
		// Casts down from the planted foot, raised by the collider's half-height, for 2 units
		// against the floor layers to pick the footstep surface. For example, with a half-height
		// of 0.9 the ray starts 0.9 above the foot and reaches 1.1 below it. No hit, or no
		// CollisionMaterial, leaves the floor sound unchanged.
		if( Physics.Raycast( m_currentFootDown.position + new Vector3( 0.0f, this.collider.bounds.extents.y, 0.0f ), 
							 -Vector3.up, out floorHit, 2.0f, PhysicsMasks.FloorLayerMask ) )
		{
			CollisionMaterial cm = floorHit.transform.gameObject.GetComponent< CollisionMaterial >();
			
			if( cm != null )
			{
				this.setFloorSound(cm.MaterialType);
			}
		}
		
		m_bCanDropPickUp = true;
		
		// During a respawn, automatic bound search stays off until LandStartExit, which also ends
		// the respawn.
		if ( m_bRespawning )
		{
			SmartSplineController.m_bAutomaticBoundSearchEnabled = false;
		}
		
		// Stores the total free-fall distance of the fall that just ended.
		m_fFreefallDistanceTotalLastFall	= m_fFreefallDistanceTotal;
	}
	private void LandStartExecute()
	{
		// Landings during a respawn make no noise.
		if( !m_bRespawning )
		{
			EventEar.GetInstance().PostEvent( EventEar.Event.Noise, transform );
		}
		
		if( m_cAnimator.IsInTransition( 0 ) )
		{
			return;
		}
		
		// EvaluateLogic gets the first chance to take over; the flag choice below runs only when
		// it returns false.
		if( EvaluateLogic( new int[] { m_nLandStartState } ) )
		{
			return;
		}
						
		// Chooses the landing follow-up and sets the flag again on each update while the clip
		// plays. Before 70% of the clip and at run speed, a held crouch gives tToRoll, and input
		// toward the facing side with the stick at Walk gives tLandRun; anything else gives tLand.
		// Below run speed or later in the clip, the result is always tLand. For example, at
		// normalized time 0.5, running, with the stick at Walk toward the facing side, tLandRun is
		// set.
		if( m_cCurrentStateInfo.nameHash == m_nLandStartState )
		{
			if( m_cCurrentStateInfo.normalizedTime < 0.7f )
			{
				if( AtRunSpeed( 1.0f ) )
				{
					if( InputManager.CrouchHeld() )
					{
						SetAnimatorFlag( AnimatorFlag.tToRoll, true );
					}
					else if( InputInFacingDirection )
					{
						if( InputManager.CurrentHorizontalStickAction == InputManager.HorizontalStickAction.Walk )
						{
							SetAnimatorFlag( AnimatorFlag.tLandRun, true );
						}
						else
						{
							SetAnimatorFlag( AnimatorFlag.tLand, true );
						}
					}
					else 
					{
						SetAnimatorFlag( AnimatorFlag.tLand, true );
					}
				}
				else
				{
					SetAnimatorFlag( AnimatorFlag.tLand, true );
				}
			}
			else
			{
				SetAnimatorFlag( AnimatorFlag.tLand, true );
			}
		}
	}
	private void LandStartExit()
	{
		if ( m_bRespawning )
		{
			m_bRespawning = false;
			
			SmartSplineController.m_bAutomaticBoundSearchEnabled = true;
		}
		
		m_bCanDropPickUp = false;
	}
	
	private void LeapEnter()
	{
		m_eState = States.Leap;
		
		GravityEnabled = false;
		
		SetAnimatorFlag( AnimatorFlag.None, true );
		
		// Normally the clip follows the planted foot. When a leap chains from another leap,
		// m_bCrossfadeOppositeFoot is set, and the clip swaps to the other side of the one now
		// playing, so repeated leaps alternate feet. If neither leap clip is current, no crossfade
		// starts.
		if ( !m_bCrossfadeOppositeFoot )
		{
			switch ( m_eFootDown )
			{
				case Foot.Left:
				{
					m_cAnimator.CrossFade(m_nLeapLeftState, 0.1f, 0, 0.0f);
					
					break;
				}
				case Foot.Right:
				{	
					m_cAnimator.CrossFade(m_nLeapRightState, 0.1f, 0, 0.0f);
					
					break;
				}
			}
		}
		else
		{
			if ( m_cCurrentStateInfo.nameHash == m_nLeapLeftState )
			{
				m_cAnimator.CrossFade(m_nLeapRightState, 0.1f, 0, 0.0f);
			}
			else if ( m_cCurrentStateInfo.nameHash == m_nLeapRightState )
			{
				m_cAnimator.CrossFade(m_nLeapLeftState, 0.1f, 0, 0.0f);
			}
		}
		
		// The flag is used up here, so only the entry that follows right after DoLeap swaps feet.
		m_bCrossfadeOppositeFoot = false;
		
		// Automatic bound search stays off until LeapExit.
		SmartSplineController.m_bAutomaticBoundSearchEnabled = false;
		
		m_bCanDropPickUp = true;
	}
	private void LeapExecute()
	{
		if ( HitWall() )
		{
			SetState(JAWStateMachine.SMStates.AbeHitWallStart);
			return;
		}
		
		if ( m_cCurrentStateInfo.nameHash == m_nLeapRightState || m_cCurrentStateInfo.nameHash == m_nLeapLeftState )
		{
			// From 71% of a leap clip onward, another leap starts on a buffered repeat
			// (m_bRepeatLeap), or on a fresh jump press when the animator is not already heading
			// into a leap clip. DoLeap's result is stored, so the next LeapEnter picks the
			// opposite foot. A buffered roll is checked next.
			if ( !m_cAnimator.IsInTransition(0) && 
				  m_cCurrentStateInfo.normalizedTime >= 0.71f )
			{
				if ( m_bRepeatLeap || ( InputManager.JumpPressed() && m_cNextStateInfo.nameHash != m_nLeapRightState && m_cNextStateInfo.nameHash != m_nLeapLeftState ) )
				{
					m_bCrossfadeOppositeFoot = DoLeap();
					return;
				}
				else if ( m_bRollAfterLeap )
				{
					SetState(JAWStateMachine.SMStates.AbeRoll);
					return;
				}
			}
		}
		
		// Everything below waits until the layer 0 blend is over.
		if ( m_cAnimator.IsInTransition(0) )
		{
			return;
		}

		// The animator picks the outcome through its own transitions; these branches only bring
		// the state machine in line with it.
		if ( m_cCurrentStateInfo.nameHash == m_nMovementState )
		{
			SetState(JAWStateMachine.SMStates.AbeMovement);
		}
		else if ( m_cCurrentStateInfo.nameHash == m_nSkidStopLeapState || 
				  m_cCurrentStateInfo.nameHash == m_nSkidStopLeapLeftState )
		{
			SetState(JAWStateMachine.SMStates.AbeSkidStopLeap);
		}
		else if ( m_cCurrentStateInfo.nameHash == m_nLeapRightState || m_cCurrentStateInfo.nameHash == m_nLeapLeftState )
		{
			// While a leap clip plays, the movement parameters and the sneak modifier are forced
			// to 1.
			SetAnimatorMovementAndSpeed(1.0f, 1.0f);
			fSneakModifierAnimator = 1.0f;
			
			// Before 71% of the clip, input is sampled into m_bRepeatLeap and m_bRollAfterLeap for
			// the check above. The stick then chooses between continuing into movement and setting
			// the skid-stop flag. Both flags are sampled again on each update, so releasing crouch
			// before 71% clears the roll unless crouch counts as pressed recently.
			if ( m_cCurrentStateInfo.normalizedTime < 0.71f )
			{
				if ( InputManager.JumpPressedRecently() )
				{
					m_bRepeatLeap = true;
				}
				else
				{
					m_bRepeatLeap = false;
				}
			
				if ( InputManager.CrouchHeld() || InputManager.CrouchPressedRecently() )
				{
					m_bRollAfterLeap = true;
				}
				else
				{
					m_bRollAfterLeap = false;
				}
				
				if ( InputInFacingDirection )
				{
					MovementInit(true);
				}
				else
				{ 	
					SetAnimatorFlag(AnimatorFlag.tSkidStopLeap, true);
				}
			}
			
			// The root is matched from 0 to 0.71, the same point from which chaining is allowed.
			if ( m_vecMatchTargetRootPosition.HasValue )
			{
				m_cAnimator.MatchTarget(MatchTargetRootPosition, Quaternion.identity, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 0.0f), 0.0f, 0.71f);
			}
		}
	}
	private void LeapExit()
	{
		EventEar.GetInstance().PostEvent( EventEar.Event.Noise, transform );
		
		m_cAnimator.InterruptMatchTarget(false);

		GravityEnabled = true;
		
		m_bRepeatLeap = false;
		
		m_bRollAfterLeap = false;
		
		SmartSplineController.m_bAutomaticBoundSearchEnabled = true;
		
		m_bCanDropPickUp = false;
	}
	
	private void LeapFallEnter()
	{
		m_eState = States.LeapFall;

		GravityEnabled = false;
		
		SmartSplineController.PositioningOffSpline = true;
		
		// The fall clip follows the planted foot, the way LeapEnter picks its clip.
		switch ( m_eFootDown )
		{
			case Foot.Left:
			{
				m_cAnimator.CrossFade(m_nLeapFallLeftState, 0.1f, 0, 0.0f);
					
				break;
			}
			case Foot.Right:
			{	
				m_cAnimator.CrossFade(m_nLeapFallRightState, 0.1f, 0, 0.0f);
					
				break;
			}
		}

		m_bWillFall = true;
		
		m_bCanDropPickUp = true;
	}
	private void LeapFallExecute()
	{
		// Same handover as HopFallExecute, using m_fFallVelocityLeap. Either foot's fall clip
		// blending into the fall clip counts.
		if ( (m_cCurrentStateInfo.nameHash == m_nLeapFallLeftState && 
			  m_cNextStateInfo.nameHash == m_nFallState) ||
			 (m_cCurrentStateInfo.nameHash == m_nLeapFallRightState && 
			  m_cNextStateInfo.nameHash == m_nFallState) ||
			  m_cCurrentStateInfo.nameHash == m_nFallState )
		{
			FallInit( transform.forward * m_fFallVelocityLeap );
		}
		else if ( !m_cAnimator.IsInTransition(0) )
		{
			if ( m_cCurrentStateInfo.nameHash == m_nLeapFallLeftState || m_cCurrentStateInfo.nameHash == m_nLeapFallRightState )
			{
				// The root is matched over almost the whole clip, 0 to 0.99.
				m_cAnimator.MatchTarget(MatchTargetRootPosition, Quaternion.identity, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 0.0f), 0.0f, 0.99f );
			}
		}
	}
	private void LeapFallExit()
	{
		m_cAnimator.InterruptMatchTarget(false);
		
		// Same fall-speed choice as HopFallExit, using m_fVerticleFallVelocityLeap.
		if ( !GravityEnabled )
		{
			m_fInitialVelocity = m_fVerticleFallVelocityLeap;
		}
		else
		{
			SetFallVelocity( States.Movement );
		}
		
		GravityEventAnim = 0;
		
		GravityEnabled = true;
	
		SmartSplineController.PositioningOffSpline = false;
		
		m_bWillFall = false;
		
		m_bCanDropPickUp = false;
	}
	
	private void LeapHangEnter()
	{
		m_eState = States.LeapHang;
				
		GravityEnabled = false;
		
		DisableCharacterController();
		
		switch ( m_eFootDown )
		{
			case Foot.Left:
			{
				m_cAnimator.CrossFade(m_nLeapHangLeftState, 0.1f, 0, 0.0f);
						
				break;
			}
			case Foot.Right:
			{	
				m_cAnimator.CrossFade(m_nLeapHangRightState, 0.1f, 0, 0.0f);
				
				break;
			}
		}
	}
	private void LeapHangExecute()
	{	
		if ( m_cCurrentStateInfo.nameHash == m_nLeapHangLeftState || m_cCurrentStateInfo.nameHash == m_nLeapHangRightState )
		{
			if ( IsInterruptable )
			{
				// On leap hangs, pushing the stick toward the side the character faces also
				// hoists, besides up and jump.
				if ( InputManager.AnalogUp() || InputManager.Jump() ||
					 ( ( FacingRight && InputManager.CurrentHorizontalStickPosition == InputManager.HorizontalStickPosition.Right ) || 
					   ( !FacingRight && InputManager.CurrentHorizontalStickPosition == InputManager.HorizontalStickPosition.Left )  ) )
				{
					SetState(JAWStateMachine.SMStates.AbeHoist);
					
					return;
				}
				else if ( InputManager.AnalogDown() || InputManager.Crouch() )
				{
					FallInit(FallInwardVelocity);
					
					return;
				}
			}
			
			// Hand matching runs in either leap-hang clip whenever IsInterruptable did not cause a
			// switch, over 0.02 to 0.38.
			if ( !m_cAnimator.IsInTransition(0) )
			{
				if ( m_vecMatchTargetHandPosition.HasValue )
				{
					m_cAnimator.MatchTarget(MatchTargetHandPosition, Quaternion.identity, AvatarTarget.LeftHand, new MatchTargetWeightMask(Vector3.one, 0.0f), 0.02f, 0.38f);
				}
			}
		}	
		else if ( m_cCurrentStateInfo.nameHash == m_nHangState )
		{
			SetState(JAWStateMachine.SMStates.AbeHang);

			return;
		}
	}
	private void LeapHangExit()
	{
		GravityEnabled = true;

		EnableCharacterController();
				
		m_cAnimator.InterruptMatchTarget(false);
		
		SetAnimatorMovementAndSpeed(0.0f, 0.0f);
	}
	
	private void LeapHangLowerEnter()
	{
		GravityEnabled = false;
				
		DisableCharacterController();
		
		m_eState = States.LeapHangLower;
		
		switch ( m_eFootDown )
		{
			case Foot.Left:
			{
				m_cAnimator.CrossFade(m_nLeapHangLowerLeftState, 0.1f, 0, 0.0f);	
					
				break;
			}
			case Foot.Right:
			{	
				m_cAnimator.CrossFade(m_nLeapHangLowerRightState, 0.1f, 0, 0.0f);
					
				break;
			}
		}
		
		// This jump-pad target call is made by the lower and upper leap hangs but not by
		// LeapHangEnter.
		SetTargetMatchJumpPad();
	}
	private void LeapHangLowerExecute()
	{	
		if ( m_cCurrentStateInfo.nameHash == m_nLeapHangLowerLeftState || m_cCurrentStateInfo.nameHash == m_nLeapHangLowerRightState )
		{
			if ( IsInterruptable )
			{
				if ( InputManager.AnalogUp() || InputManager.Jump() ||
					 ( ( FacingRight && InputManager.CurrentHorizontalStickPosition == InputManager.HorizontalStickPosition.Right ) || 
				       ( !FacingRight && InputManager.CurrentHorizontalStickPosition == InputManager.HorizontalStickPosition.Left )  ) ) 
				{
					SetState(JAWStateMachine.SMStates.AbeHoist);
					
					return;
				}
				else if ( InputManager.AnalogDown() || InputManager.Crouch() )
				{
					FallInit(FallInwardVelocity);
					
					return;
				}
			}
			
			if ( !m_cAnimator.IsInTransition(0) )
			{
				// The left hand is matched over the first 31% of the clip.
				m_cAnimator.MatchTarget(MatchTargetHandPosition, MatchTargetHandRotation, AvatarTarget.LeftHand, new MatchTargetWeightMask(Vector3.one, 0.0f), 0.00f, 0.31f);
			}
		}
		else if ( m_cCurrentStateInfo.nameHash == m_nHangState )
		{
			SetState(JAWStateMachine.SMStates.AbeHang);

			return;
		}
	}
	private void LeapHangLowerExit()
	{
		GravityEnabled = true;
		
		EnableCharacterController();
						
		m_cAnimator.InterruptMatchTarget(false);
		
		SetAnimatorMovementAndSpeed(0.0f, 0.0f);
	}
	
	private void LeapHangUpperEnter()
	{
		m_eState = States.LeapHangUpper;
		
		// Animator speed comes from m_fAnimatorSpeed for this move; LeapHangUpperExit puts it back
		// to 1.
		m_cAnimator.speed = m_fAnimatorSpeed;

		GravityEnabled = false;
		
		DisableCharacterController();
		
		switch ( m_eFootDown )
		{
			case Foot.Left:
			{
				m_cAnimator.CrossFade(m_nLeapHangUpperLeftState, 0.1f, 0, 0.0f);
					
				break;
			}
			case Foot.Right:
			{	
				m_cAnimator.CrossFade(m_nLeapHangUpperRightState, 0.1f, 0, 0.0f);
					
				break;
			}
		}
		
		SetTargetMatchJumpPad();
		
		WillHangAbove();
	}
	private void LeapHangUpperExecute()
	{	
		// Unlike the other hang states, this one does nothing during a blend, including the check
		// for the hang clip.
		if ( m_cAnimator.IsInTransition(0) )
		{
			return;
		}
		
		if ( m_cCurrentStateInfo.nameHash == m_nLeapHangUpperLeftState || m_cCurrentStateInfo.nameHash == m_nLeapHangUpperRightState )
		{
			if ( IsInterruptable )
			{
				if ( InputManager.AnalogUp() || InputManager.Jump() ||
					 ( ( FacingRight && InputManager.CurrentHorizontalStickPosition == InputManager.HorizontalStickPosition.Right ) || 
					   ( !FacingRight && InputManager.CurrentHorizontalStickPosition == InputManager.HorizontalStickPosition.Left )  ) )
				{
					SetState(JAWStateMachine.SMStates.AbeHoist);
					
					return;
				}
				else if ( InputManager.AnalogDown() || InputManager.Crouch() )
				{
					FallInit(FallInwardVelocity);
					
					return;
				}
			}
			
			// The hand match window is short, 0.06 to 0.21.
			m_cAnimator.MatchTarget(MatchTargetHandPosition, MatchTargetHandRotation, AvatarTarget.LeftHand, new MatchTargetWeightMask(Vector3.one, 0.0f), 0.06f, 0.21f);
		}
		else if ( m_cCurrentStateInfo.nameHash == m_nHangState )
		{
			SetState(JAWStateMachine.SMStates.AbeHang);

			return;
		}
	}
	private void LeapHangUpperExit()
	{
		m_cAnimator.speed = 1.0f;
		
		ClearHangAbove();
		
		GravityEnabled = true;
		
		EnableCharacterController();

		m_cAnimator.InterruptMatchTarget(false);
		
		SetAnimatorMovementAndSpeed(0.0f, 0.0f);
	}
	
	private void ButtonFromEnter()
	{
		m_eState = States.Button;
		
		if ( m_bButtonRight )
		{
			SetAnimatorFlag( AnimatorFlag.tFromButtonRight, true );
			
			// The final facing is the spline tangent at the current spline parameter T, with true
			// passed for the left side. Together with the root target taken from the spline
			// controller's position, the match in ButtonFromExecute returns the character to the
			// spline.
			m_quatMatchTargetRotation = SmartSplineController.BezierSplineGO.CalculateTangentRotation( 
										SmartSplineController.m_position.T, false );
		}
		else
		{
			SetAnimatorFlag( AnimatorFlag.tFromButtonLeft, true );
			
			m_quatMatchTargetRotation = SmartSplineController.BezierSplineGO.CalculateTangentRotation( 
										SmartSplineController.m_position.T, true );
		}
		
		SmartSplineController.PositioningOffSpline = true;
		
		SmartSplineController.m_bRotatingOffSpline = true; //For the IDLE rotation.
	
		m_vecMatchTargetRootPosition = m_cSmartSplineController.Position;
	}
	private void ButtonFromExecute()
	{
		if ( m_cAnimator.IsInTransition(0) )
		{
			return;
		}
		
		// Reaching the idle clip ends the return.
		if ( m_cCurrentStateInfo.nameHash == m_nIdleState )
		{
			SetState(JAWStateMachine.SMStates.AbeIdle);
				
			return;
		}
		
		// Root X and Z and full rotation are matched across the whole clip; Y follows the
		// animation.
		m_cAnimator.MatchTarget(MatchTargetRootPosition, m_quatMatchTargetRotation, AvatarTarget.Root, new MatchTargetWeightMask(new Vector3(1.0f, 0.0f, 1.0f), 1.0f), 0.0f, 1.0f);
	}
	private void ButtonFromExit()
	{
		SmartSplineController.PositioningOffSpline = false;
		
		SmartSplineController.m_bRotatingOffSpline = false;
	}
	
	private void ButtonToEnter()
	{
		m_eState = States.Button;
		
		// The side follows facing and is saved in m_bButtonRight for ButtonFromEnter.
		if( FacingRight )
		{
			SetAnimatorFlag( AnimatorFlag.tToButtonRight, true );
			m_bButtonRight = true;
		}
		else
		{
			SetAnimatorFlag( AnimatorFlag.tToButtonLeft, true );
			m_bButtonRight = false;
		}
		
		// When the dispenser object carries a GrenadeDispenser, the right side is forced and the
		// hand target becomes that dispenser's button target.
		GrenadeDispenser dispenser = m_cDispenser.GetComponent<GrenadeDispenser>();
		
		if( dispenser != null)
		{
			m_bButtonRight = true;
			m_vecMatchTargetHandPosition = dispenser.m_cButtonTargetMatch.position;
		}
		
		SmartSplineController.PositioningOffSpline = true;
		SmartSplineController.m_bRotatingOffSpline = true; //For the IDLE rotation.
	}
	private void ButtonToExecute()
	{
		if ( m_cAnimator.IsInTransition(0) )
		{
			return;
		}
		
		// Reaching the button idle clip starts the return move.
		if ( m_cCurrentStateInfo.nameHash == m_nButtonIdleState )
		{
			SetState(JAWStateMachine.SMStates.AbeButtonFrom);
			return;
		}
		
		// The right hand is matched on X and Z over the whole clip; Y follows the animation and
		// rotation weight is 0.
		m_cAnimator.MatchTarget(MatchTargetHandPosition, Quaternion.identity, AvatarTarget.RightHand, new MatchTargetWeightMask(new Vector3(1.0f, 0.0f, 1.0f), 0.0f), 0.0f, 1f);
	}
	private void ButtonToExit()
	{
		SmartSplineController.PositioningOffSpline = false;
		
		SmartSplineController.m_bRotatingOffSpline = false;
	}
	
	private void DeathIdleEnter()
	{
		SetAnimatorFlag( AnimatorFlag.None, true );
		
		// Sends the death message and spawns the orbs, and resets m_bRespawnTriggered so the
		// execute step can request a respawn once.
		Messenger.SendMessage( m_cDeathMessage );
		
		CreateDeathOrbs();
		
		AkSoundEngine.PostEvent( "Play_Abe_Death", this.gameObject);
		
		m_eState = States.Death;
		
		m_bRespawnTriggered = false;
	}
	private void DeathIdleExecute()
	{
		// Polled on each update. The first update after the orbs report m_bHasChangedToBirds
		// requests a respawn with 3.0 and plays the bird sound; m_bRespawnTriggered keeps this
		// from repeating.
		if ( !m_bRespawnTriggered && m_cDeathOrbsToBirds.m_bHasChangedToBirds )
		{
			App.getInstance().Respawn( 3.0f );
	                    
			AkSoundEngine.PostEvent( "Play_abe_death_birds", this.gameObject);
			
			m_bRespawnTriggered = true;
		}
	}
	private void DeathIdleExit()
	{
		
	}

	private void CreateDeathOrbs()
	{
		// Without a ragdoll, the orbs appear at the character's position. With one, they appear at
		// the ragdoll's position and are parented to its spine bone, so they move with the body.
		if( m_instantiatedRagdoll == null )
		{
			m_cDeathOrbs = (GameObject)Instantiate( m_cDeathOrbsPrefab, transform.position, Quaternion.identity );
		}
		else
		{
			CharacterRagdoll cr = m_instantiatedRagdoll.GetComponent< CharacterRagdoll >();
			
			m_cDeathOrbs = (GameObject)Instantiate( m_cDeathOrbsPrefab, cr.Position, Quaternion.identity );
			m_cDeathOrbs.transform.parent = cr.m_cSpine01;
		}
		
		// Cached so the death execute methods can poll it for the change to birds.
		m_cDeathOrbsToBirds = m_cDeathOrbs.GetComponent< DeathOrbsToBirds >();
	}
	
	private void DeathRagdollEnter()
	{
		SetAnimatorFlag( AnimatorFlag.None, true );
		
		// Snaps the animator to the idle clip with no blend.
		Animator.CrossFade( m_nIdleState, 0.0f, 0, 0.0f );
		
		// Gravity stays off until DeathRagdollExit, and the character is marked hidden.
		GravityEnabled = false;
		
		Messenger.SendMessage( m_cDeathMessage );

		hidden = true;
		
		CreateDeathOrbs();
		
		AkSoundEngine.PostEvent( "Play_Abe_Death", this.gameObject);
		
		m_eState = States.RagDoll;
		
		m_bRespawnTriggered = false;
	}
	private void DeathRagdollExecute()
	{
		// Same one-time respawn request as DeathIdleExecute.
		if ( !m_bRespawnTriggered && m_cDeathOrbsToBirds.m_bHasChangedToBirds )
		{
			App.getInstance().Respawn( 3.0f );
	                    
			AkSoundEngine.PostEvent( "Play_abe_death_birds", this.gameObject);
			
			m_bRespawnTriggered = true;
		}
	}
	private void DeathRagdollExit()
	{	
		GravityEnabled = true;
	}
	
	private void DeathBeesEnter()
	{
		SetAnimatorFlag( AnimatorFlag.None, true );
		
		m_eState = States.DeathBees;

		// The death message goes out only if the shot-front idle clip is already playing without a
		// blend.
		if( m_cCurrentStateInfo.nameHash == m_nShotFrontIdleState && !m_cAnimator.IsInTransition(0) )
		{
			Messenger.SendMessage( m_cDeathMessage );
		}
		
		// The bee attack sound is stopped before the switch to a ragdoll.
		StopBeeSound("Stop_vox_abe_bee_attack");
		
		ToRagdoll();
	}
	private void DeathBeesExecute()
	{
		
	}
	private void DeathBeesExit()
	{
		
	} 
}
