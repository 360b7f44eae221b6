/*
 * Enter, Execute and Exit handlers for Abe's states: mounting, being knocked back by a cornered
 * Paramite, returning from possession, roll boost, teetering at a platform edge, tripping,
 * turning, being zapped, crouching, crouch-hopping, standing up, hitting walls, idling and
 * starting to move. Enter records m_eState, picks the animation through an animator flag or a
 * direct CrossFade, and sets per-state flags such as gravity, m_bCrouching or m_bCanDropPickUp.
 * Execute runs each frame, reads the current layer-0 clip hash and input, and calls SetState or
 * NextState to move on. Many Execute handlers return while layer 0 is mid-transition, so their
 * checks only see a settled clip. Exit undoes what Enter changed.
 */
using UnityEngine;
using System;


/// <summary>
/// Main player-controlled character, Abe.
/// </summary>
public partial class Abe: ControllableCharacter, AIMessageDamage
{
	/// <summary>
	/// Once the mount clip has played through once (normalizedTime reaches 1), MountElum is called.
	/// The root is still pulled toward MatchTargetRootPosition in that same frame.
	/// </summary>
	private void MountExecute()
	{
		if (m_cAnimator.IsInTransition(0))
		{
			return;
		}
		if (m_cCurrentStateInfo.normalizedTime >= 1.0f)
		{
			MountElum();
		}

		// The weight mask matches all three position axes and gives rotation a weight of 0. The
		// match runs between 15% and 87% of the clip.
		Animator.MatchTarget(MatchTargetRootPosition, Quaternion.identity, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 0.0f), 0.15f, 0.87f);
	}

	private void MountExit()
	{
		// Passing false stops the match without snapping Abe onto the target, so he keeps whatever
		// position the clip reached.
		Animator.InterruptMatchTarget(false);
	}

	private void ParamiteCorneredHitBackEnter()
	{
		m_eState = States.SlingShotHit;
		ClearAnimatorFlags();
		// Crossfades straight to the fall clip over 0.05, starting it from its beginning. Flags
		// are cleared first, so no flag-driven transition competes with it.
		m_cAnimator.CrossFade(m_nSlingShotFallFrontState, 0.05f, 0, 0.0f);
		if (FacingRight)
		{
			// The landing point is 4 units along the spline, with the sign set by facing. The
			// front-hit handler below uses the opposite signs for the same facing.
			m_vecMatchTargetRootPosition = SmartSplineController.CalculatePointAlongSpline(4f);
		}
		else
		{
			m_vecMatchTargetRootPosition = SmartSplineController.CalculatePointAlongSpline(-4f);
		}
		ClearProjectile();
		HidePickupAmmoCounter();
	}

	private void ParamiteCorneredHitBackExecute()
	{
		if (m_cAnimator.IsInTransition(0))
		{
			return;
		}
		if (m_cCurrentStateInfo.nameHash == m_nIdleState)
		{
			SetState(JAWStateMachine.SMStates.AbeIdle, false, false);
		}
		else if (m_cCurrentStateInfo.nameHash == m_nSlingShotFallFrontState)
		{
			// The mask (1,0,1) matches only X and Z, leaving height to the clip. The slide reaches
			// the target within the first 30% of the fall clip.
			Animator.MatchTarget(MatchTargetRootPosition, Quaternion.identity, AvatarTarget.Root, new MatchTargetWeightMask(new Vector3(1.0f, 0.0f, 1.0f), 0.0f), 0.0f, 0.3f);
		}
	}

	private void ParamiteCorneredHitBackExit()
	{
	}

	private void ParamiteCorneredHitFrontEnter()
	{
		m_eState = States.SlingShotHit;
		ClearAnimatorFlags();
		m_cAnimator.CrossFade(m_nSlingShotFallState, 0.05f, 0, 0.0f);
		if (FacingRight)
		{
			// Mirror of the back hit: facing right gives -4, so the fall carries Abe the opposite
			// way along the spline.
			m_vecMatchTargetRootPosition = SmartSplineController.CalculatePointAlongSpline(-4f);
		}
		else
		{
			m_vecMatchTargetRootPosition = SmartSplineController.CalculatePointAlongSpline(4f);
		}
		ClearProjectile();
		HidePickupAmmoCounter();
	}

	private void ParamiteCorneredHitFrontExecute()
	{
		if (m_cAnimator.IsInTransition(0))
		{
			return;
		}
		if (m_cCurrentStateInfo.nameHash == m_nIdleState)
		{
			SetState(JAWStateMachine.SMStates.AbeIdle, false, false);
		}
		else if (m_cCurrentStateInfo.nameHash == m_nSlingShotFallState)
		{
			Animator.MatchTarget(MatchTargetRootPosition, Quaternion.identity, AvatarTarget.Root, new MatchTargetWeightMask(new Vector3(1.0f, 0.0f, 1.0f), 0.0f), 0.0f, 0.3f);
		}
	}

	private void ParamiteCorneredHitFrontExit()
	{
	}

	private void PostPossessionEnter()
	{
		m_eState = States.Possession;
		SetAnimatorFlag(Abe.AnimatorFlag.None, true);
		m_cPostPossessionTimer.Stop(true);
		// The timer is stopped before it is started, so a timer still running from an earlier
		// possession does not carry its time into this one.
		m_cPostPossessionTimer.Start(m_fPostPossessionWaitTime);
		m_bIsChanting = true;
	}

	private void PostPossessionExecute()
	{
		// This handler has two phases. After the wait expires, control passes back to Abe with
		// either a camera pan or a cut. While the timer is still running, reaching the camera
		// target ends the chant and moves to the laugh state.
		if (m_cPostPossessionTimer.State == Timer.TimerState.Expired)
		{
			// Viewport X is 0 to 1 across the visible view. The test below accepts Abe up to one
			// view width off either side; for example, x = 1.5 pans and x = 2.5 cuts.
			Vector3 vector = App.getInstance().m_AbeCam.cCamera.WorldToViewportPoint(transform.position);

			// Panning also needs the possessed target within m_fPostPossessionCutRange of Abe;
			// otherwise the camera cuts even when Abe is near the view.
			if (vector.x > -1.0f && vector.x < 2.0f && Vector3.Distance(transform.position, m_cPossessedTarget.position) <= m_fPostPossessionCutRange)
			{
				App.getInstance().m_AbeCam.StartPan(App.getInstance().m_Abe.transform.position, 1f);
			}
			else
			{
				App.getInstance().m_AbeCam.StartCut(App.getInstance().m_Abe.transform.position, 1f);
			}
			// The timer is stopped after the handover.
			App.getInstance().SetPlayer(this, true);
			m_cPostPossessionTimer.Stop(true);
		}
		else if (m_cPostPossessionTimer.State == Timer.TimerState.Started && App.getInstance().m_AbeCam.IsAtTarget())
		{
		    // These are Wwise events posted on Abe's game object; they stop the chant loop sound
		    // and reset the chant voice volume.
		    AkSoundEngine.PostEvent("Stop_Abe_Chant_Loop", this.gameObject);
            AkSoundEngine.PostEvent("Reset_Voice_Volume_abe_chant", this.gameObject);
			DestroyChantParticles();
			EventEar.GetInstance().PostEvent(EventEar.Event.SligPossessionEnded, transform);
			SetState(JAWStateMachine.SMStates.AbeGamespeakLaugh, false, false);
		}
	}

	private void PostPossessionExit()
	{
		// Clears the possessed target reference here.
		m_cPossessedTarget = null;
		m_bIsChanting = false;
	}

	/// <summary>
	/// Same timer setup as PostPossessionEnter, but animator flags are left untouched.
	/// </summary>
	private void PostPossessionChimeBellEnter()
	{
		m_eState = States.Possession;
		m_cPostPossessionTimer.Stop(true);
		m_cPostPossessionTimer.Start(m_fPostPossessionWaitTime);
		m_bIsChanting = true;
	}

	private void PostPossessionChimeBellExecute()
	{
		if (m_cPostPossessionTimer.State == Timer.TimerState.Expired)
		{
			Vector3 vector = App.getInstance().m_AbeCam.cCamera.WorldToViewportPoint(transform.position);

			// Unlike PostPossessionExecute, the choice between pan and cut uses only Abe's
			// viewport position, with no distance check. The running-timer phase goes to
			// AbeChantStop instead of the laugh state.
			if (vector.x > -1.0f && vector.x < 2.0f)
			{
				App.getInstance().m_AbeCam.StartPan(App.getInstance().m_Abe.transform.position, 1f);
			}
			else
			{
				App.getInstance().m_AbeCam.StartCut(App.getInstance().m_Abe.transform.position, 1f);
			}
			App.getInstance().SetPlayer(this, true);
			m_cPostPossessionTimer.Stop(true);
		}
		else if (m_cPostPossessionTimer.State == Timer.TimerState.Started && App.getInstance().m_AbeCam.IsAtTarget())
		{
			SetState(JAWStateMachine.SMStates.AbeChantStop, false, false);
		}
	}

	private void PostPossessionChimeBellExit()
	{
		// m_cPossessedTarget is not cleared on this path.
		m_bIsChanting = false;
	}

	private void RollBoostEnter()
	{
		m_eState = States.RollBoost;
		SetAnimatorFlag(Abe.AnimatorFlag.tRollBoost, true);
		// MovementInit reads this lock. When the lock is set and Abe is below run speed, it skips
		// setting the stick-based speed once and then clears the lock.
		m_bMovementLocked = true;
		m_bCanDropPickUp = true;
		GravityEnabled = true;
	}

	private void RollBoostExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nRollState && !m_cAnimator.IsInTransition(0))
		{
			// Once the roll clip is playing and settled, movement and speed are forced to 1 before
			// handing over to AbeRoll.
			SetAnimatorMovementAndSpeed(1f, 1f);
			SetState(JAWStateMachine.SMStates.AbeRoll, false, false);
		}
	}

	private void RollBoostExit()
	{
		m_bCanDropPickUp = false;
	}

	private void TeeterEnter()
	{
		m_eState = States.Teeter;
		SetAnimatorFlag(Abe.AnimatorFlag.tTeeter, true);
		// Gravity is off while teetering so the match-target slide toward the edge is not pulled
		// down; TeeterExit turns it back on.
		GravityEnabled = false;

		RaycastHit raycastHit;

		Vector3 origin = Vector3.zero;
		if (FacingRight)
		{
			// The ray origin is taken one controller radius along the spline, with the sign set by
			// facing. The height is then replaced with mid-controller height.
			origin = SmartSplineController.CalculatePointAlongSpline(-m_cCharacterController.radius);
		}
		else
		{
			origin = SmartSplineController.CalculatePointAlongSpline(m_cCharacterController.radius);
		}
		origin.y = transform.position.y + m_cCharacterController.height * 0.5f;

		// Casts straight down from mid-height of the controller, offset one radius back along the
		// spline from where Abe faces, so the ray lands on the platform he is standing on rather
		// than past its edge. The next lines read the hit collider as a BoxCollider; a miss or
		// a non-box floor keeps the target at Abe's current position.
		bool hitFloor = Physics.Raycast(origin, -Vector3.up, out raycastHit, m_cCharacterController.height, PhysicsMasks.FloorLayerMask);
        BoxCollider collider = hitFloor ? raycastHit.collider.GetComponent<BoxCollider>() : null;
		if (collider == null)
		{
			m_vecMatchTargetRootPosition = transform.position;
			fSpeedAnimator = 0.0f;
			return;
		}

		// The platform width comes from the box size times the collider transform's local scale,
		// along the platform's right axis. The two edges sit half that width either side of its
		// centre.
		Vector3 platformSize = Vector3.Scale(raycastHit.collider.transform.localScale, collider.size);
		Vector3 platformScaledRight = raycastHit.collider.transform.right;
		Vector3 platformPos = raycastHit.collider.transform.position;

		Vector3 leftSide = (platformSize.x * 0.5f) * -platformScaledRight + platformPos;
		Vector3 rightSide = (platformSize.x * 0.5f) * platformScaledRight + platformPos;

		float edgeDist;
		// The sign of forward·right picks the edge Abe faces. edgeDist projects the offset from
		// Abe to that edge onto the right axis. Example: centre x=0, width 4, right=+X, Abe at
		// x=1.5 facing +X gives rightSide x=2 and edgeDist 0.5.
		if (Vector3.Dot(transform.forward, platformScaledRight) >= 0)
		{
			edgeDist = Vector3.Dot(rightSide - transform.position, platformScaledRight);
		}
		else
		{
			edgeDist = Vector3.Dot(leftSide - transform.position, platformScaledRight);
		}

		// The target is Abe moved along the platform axis onto the edge, then 0.25 back along his
		// forward. In the example the target is x = 2 − 0.25 = 1.75.
		m_vecMatchTargetRootPosition = transform.position + edgeDist * platformScaledRight;
		m_vecMatchTargetRootPosition -= (transform.forward * 0.25f);

		fSpeedAnimator = 0.0f;
	}

	private void TeeterExecute()
	{
		if (m_cAnimator.IsInTransition(0))
		{
			return;
		}
		if (m_cCurrentStateInfo.nameHash == m_nIdleState)
		{
			SetState(JAWStateMachine.SMStates.AbeIdle, false, false);
		}
		else
		{
			// Only X and Z are matched, over the first half of the teeter clip; the input checks
			// below run in the same frames, in priority order.
			Animator.MatchTarget(MatchTargetRootPosition, Quaternion.identity, AvatarTarget.Root, new MatchTargetWeightMask(new Vector3(1.0f, 0.0f, 1.0f), 0.0f), 0.0f, 0.5f);

			if (InputManager.AbeGamespeak().HasValue)
			{
				SetState(JAWStateMachine.SMStates.AbeGamespeak, false, false);
			}
			else if (InputManager.Chant())
			{
				SetState(JAWStateMachine.SMStates.AbeChant, false, false);
			}
			else if (InputManager.Crouch())
			{
				SetState(JAWStateMachine.SMStates.AbeToCrouched, false, false);
			}
			else if (InputManager.AnalogDown())
			{
				// When CanHang returns true, nothing else is done here this frame; otherwise Abe
				// crouches.
				if (CanHang())
				{
					return;
				}
				SetState(JAWStateMachine.SMStates.AbeToCrouched, false, false);
			}
			else if (InputManager.AnalogUp() && InputManager.Jump())
			{
				DoJump(false);
			}
			else if (InputManager.Jump())
			{
				DoHop();
			}
			else
			{
				// A run-strength stick toward the facing direction leaves the teeter for movement;
				// sneaking or walking input keeps him teetering.
				if (InputInFacingDirection && !IsSneaking)
				{
					InputManager.HorizontalStickState horizontalStickState = InputManager.CurrentHorizontalStickState;
					if (horizontalStickState.Action == InputManager.HorizontalStickAction.Run)
					{
						SetState(JAWStateMachine.SMStates.AbeMovement, false, false);
					}
				}
				if (InputInOppositeFacingDirection)
				{
					GoToTurn();
				}
			}
		}
	}

	private void TeeterExit()
	{
		GravityEnabled = true;
		// The match is interrupted without completing, so leaving early does not snap Abe to the
		// edge target.
		Animator.InterruptMatchTarget(false);
	}

	private void TripEnter()
	{
		m_eState = States.Trip;
		SetAnimatorFlag(Abe.AnimatorFlag.tTrip, true);

		// A carried directory stone is reset when Abe trips, before the projectile is cleared and
		// the ammo counter is hidden.
		if (DirectoryStone != null)
		{
			ResetDirectory();
		}
		ClearProjectile();
		HidePickupAmmoCounter();
	}

	private void TripExecute()
	{
		if (m_cAnimator.IsInTransition(0))
		{
			return;
		}
		if (m_cCurrentStateInfo.nameHash == m_nIdleState)
		{
			SetState(JAWStateMachine.SMStates.AbeIdle, false, false);
		}
	}

	private void TripExit()
	{
	}

	private void TurnToActionEnter()
	{
		m_eState = States.Turn;
		SetAnimatorFlag(Abe.AnimatorFlag.tTurn, true);
		// While RotatingOffSpline is set the spline controller lets Abe rotate off the spline
		// direction; TurnToActionExit clears it.
		SmartSplineController.RotatingOffSpline = true;
	}

	private void TurnToActionExecute()
	{
		// Waits until the animator no longer reports tTurn as set and layer 0 is settled. It then
		// requests idle, and on reaching the idle clip either runs the next queued state or
		// re-initialises the machine to AbeIdle.
		if (!m_cAnimator.GetBool(Abe.AnimatorFlag.tTurn.ToString()))
		{
			if (m_cAnimator.IsInTransition(0))
			{
				return;
			}
			SetAnimatorFlag(Abe.AnimatorFlag.tIdle, true);
			if (m_cCurrentStateInfo.nameHash == m_nIdleState)
			{
				if (StatesAreQueued)
				{
					NextState();
					return;
				}
				ReInitStateMachine(JAWStateMachine.SMStates.AbeIdle);
				ProcessExitState();
			}
		}
	}

	private void TurnToActionExit()
	{
		SmartSplineController.RotatingOffSpline = false;
	}

	private void ZapEnter()
	{
		m_eState = States.Zap;
		SetAnimatorFlag(Abe.AnimatorFlag.tZap, true);
		AkSoundEngine.PostEvent("Stop_Abe_Chant_Loop", this.gameObject);
		AkSoundEngine.PostEvent("Reset_Voice_Volume_abe_chant", this.gameObject);
		AkSoundEngine.PostEvent("Play_abe_electrocute", this.gameObject);
		DestroyChantParticles();
		// Being zapped ends the chant completely: the loop sound, voice volume, particles and bird
		// ring are all stopped here.
		m_birdRingControl.EndRing();
		GravityEnabled = false;
	}

	private void ZapExecute()
	{
		if (m_cAnimator.IsInTransition(0))
		{
			return;
		}
		if (!Animator.GetBool(Abe.AnimatorFlag.tZap.ToString()))
		{
			// Once the tZap parameter is off and the idle clip is reached, a grounded Abe goes to
			// the angry gamespeak; otherwise he goes straight to idle. Gravity stays off until
			// ZapExit.
			if (m_bOnGround)
			{
				if (m_cCurrentStateInfo.nameHash == m_nIdleState)
				{
					SetState(JAWStateMachine.SMStates.AbeGamespeakAngry, false, false);
				}
			}
			else if (m_cCurrentStateInfo.nameHash == m_nIdleState)
			{
				SetState(JAWStateMachine.SMStates.AbeIdle, false, false);
			}
		}
	}

	private void ZapExit()
	{
		GravityEnabled = true;
	}

	private void CrouchHopEnter()
	{
		m_eState = States.CrouchHop;
		SetAnimatorFlag(Abe.AnimatorFlag.tCrouchHop, true);
		m_bCrouching = true;
		m_bCanDropPickUp = true;
	}

	private void CrouchHopExecute()
	{
		if (m_cAnimator.IsInTransition(0))
		{
			return;
		}
		if (HitWall())
		{
			SetState(JAWStateMachine.SMStates.AbeCrouchHopStop, false, false);
		}
		else if (CheckInteractables(1918, false, false))
		{
		}
		else if (InputManager.Jump())
		{
			DoLeap();
		}
		else if ((InputManager.Stand() || InputManager.IsGamepadConnected() &&InputManager.Crouch()) && CanFit(m_fCapsuleHeightStanding))
		{
			SetState(JAWStateMachine.SMStates.AbeFromCrouched, false, false);
		}
		else if (InputInFacingDirection && InputManager.CurrentHorizontalStickAction == InputManager.HorizontalStickAction.Run && !InputManager.SneakHold())
		{
			SetState(JAWStateMachine.SMStates.AbeRoll, false, false);
		}
		else if (InputInOppositeFacingDirection)
		{
			SetState(JAWStateMachine.SMStates.AbeCrouchedTurn, false, false);
		}
		else if (m_cCurrentStateInfo.normalizedTime > 0.5f && InputManager.CurrentHorizontalStickAction == InputManager.HorizontalStickAction.Idle)
		{
			SetState(JAWStateMachine.SMStates.AbeCrouchHopStop, false, false);
		}
		else
		{
			CheckRollingOverPickup();
		}
	}

	private void CrouchHopExit()
	{
		m_bCrouching = false;
		m_bCanDropPickUp = false;
	}

	private void CrouchHopStopEnter()
	{
		// m_eState stays CrouchHop for the stopping phase; only the animator flag differs.
		m_eState = States.CrouchHop;
		SetAnimatorFlag(Abe.AnimatorFlag.tCrouchHopStop, true);
		m_bCrouching = true;
		m_bCanDropPickUp = true;
	}

	private void CrouchHopStopExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nCrouchedState && !m_cAnimator.IsInTransition(0))
		{
			SetState(JAWStateMachine.SMStates.AbeCrouched, false, false);
		}
	}

	private void CrouchHopStopExit()
	{
		m_bCrouching = false;
		m_bCanDropPickUp = false;
	}

	private void CrouchShuffleMineEnter()
	{
		m_eState = States.CrouchHop;
		SetAnimatorFlag(Abe.AnimatorFlag.tCrouchHopReverse, true);
		m_bCrouching = true;
	}

	private void CrouchShuffleMineExecute()
	{
		// The reverse hop keeps playing until IsTooCloseToMine is false and layer 0 is settled;
		// then the queued state is run.
		if (!IsTooCloseToMine() && !m_cAnimator.IsInTransition(0))
		{
			NextState();
		}
	}

	private void CrouchShuffleMineExit()
	{
		m_bCrouching = false;
	}

	private void CrouchedEnter()
	{
		SetAnimatorFlag(Abe.AnimatorFlag.tIdle, true);
		fMovementAnimator = 0.0f;
		m_eState = States.Crouched;
		m_bCrouching = true;
		m_bCanDropPickUp = true;
		// Resets the stick-change tracking so that CrouchedExecute's HorizontalAxisStateChanged
		// test starts fresh in this state.
		InputManager.ResetHorizontalAxisStateChanged();
	}

	private void CrouchedExecute()
	{
		if (InputManager.AnalogDown() && CanHang())
		{
			return;
		}
		// Any stand-up input leaves the crouch only if CanFit reports room at standing height.
		// With no room, the frame continues to the other checks below.
		if (InputManager.AnalogUp() || InputManager.Stand() || InputManager.Jump() || InputManager.IsGamepadConnected() && InputManager.Crouch())
		{
			if (CanFit(m_fCapsuleHeightStanding))
			{
				SetState(JAWStateMachine.SMStates.AbeFromCrouched, false, false);
				return;
			}
		}
		m_eGamespeakAction = InputManager.AbeGamespeak();
		Character.States? gameSpeakAction = m_eGamespeakAction;

		if (gameSpeakAction.HasValue)
		{
			SetState(JAWStateMachine.SMStates.AbeGamespeakCrouch, false, false);
		}
		else if (CheckInteractables(1919, false, false))
		{
		}
		else if (InputManager.Aiming())
		{
			// Aiming with the right stick pointed away from the facing direction turns first;
			// otherwise it enters the crouched aim idle.
			if (InputManager.RightStickHorizontalAxis() > 0.0f && !FacingRight || InputManager.RightStickHorizontalAxis() < 0.0f && FacingRight)
			{
				SetState(JAWStateMachine.SMStates.AbeCrouchedTurn, false, false);
			}
			else
			{
				SetState(JAWStateMachine.SMStates.AbeCrouchAimIdle, false, false);
			}
		}
		else if (InputManager.HorizontalAxisStateChanged())
		{
			if (InputInFacingDirection)
			{
				if (InputManager.SneakHold() && InputManager.CurrentHorizontalStickAction != InputManager.HorizontalStickAction.Idle)
				{
					if (!CheckForWall((m_cCharacterController.radius + 0.1f), 1f, false))
					{
						SetState(JAWStateMachine.SMStates.AbeCrouchHop, false, false);
					}
				}
				else if (InputManager.CurrentHorizontalStickAction == InputManager.HorizontalStickAction.Walk)
				{
					if (!CheckForWall((m_cCharacterController.radius + 0.1f), 1f, false))
					{
						SetState(JAWStateMachine.SMStates.AbeCrouchHop, false, false);
					}
				}
				else if (InputManager.CurrentHorizontalStickAction == InputManager.HorizontalStickAction.Run)
				{
					SetState(JAWStateMachine.SMStates.AbeRoll, false, false);
				}
			}
		}
		else if (InputInOppositeFacingDirection)
		{
			SetState(JAWStateMachine.SMStates.AbeCrouchedTurn, false, false);
		}
	}

	private void CrouchedExit()
	{
		m_bCrouching = false;
		m_bCanDropPickUp = false;
	}

	private void CrouchedTurnEnter()
	{
		m_eState = States.CrouchedTurn;
		SmartSplineController.RotatingOffSpline = true;
		SetAnimatorFlag(Abe.AnimatorFlag.tCrouchedTurn, true);
		// Any earlier match is dropped before the turn's target rotation is set to the spline
		// controller's opposite rotation.
		m_cAnimator.InterruptMatchTarget(false);
		m_quatMatchTargetRotation = m_cSmartSplineController.RotationOpposite;
		m_bCrouching = true;
		m_bCanDropPickUp = true;
	}

	private void CrouchedTurnExecute()
	{
		// When EvaluateLogic returns true for the turn clip, queued states are discarded and
		// nothing else runs this frame.
		if (EvaluateLogic(new int[]
		{
			m_nCrouchedTurnState
		}))
		{
			ClearStateQueue();
			return;
		}
		if (m_cAnimator.IsInTransition(0))
		{
			return;
		}

		if (m_cCurrentStateInfo.nameHash == m_nCrouchedTurnState)
		{
			// Input during the first 81% of the turn chooses the follow-up animator flag: roll for
			// running without sneak, crouch hop for other forward input that is not a throw, idle
			// otherwise. Queued states are cleared for both forward choices.
			if (m_cCurrentStateInfo.normalizedTime < 0.81f)
			{
				if (InputInFacingDirection && !InputManager.Throw())
				{
					if (InputManager.CurrentHorizontalStickAction == InputManager.HorizontalStickAction.Run && !InputManager.SneakHold())
					{
						ClearStateQueue();
						SetAnimatorFlag(Abe.AnimatorFlag.tToRoll, true);
					}
					else
					{
						ClearStateQueue();
						SetAnimatorFlag(Abe.AnimatorFlag.tCrouchHop, true);
					}
				}
				else
				{
					SetAnimatorFlag(Abe.AnimatorFlag.tIdle, true);
				}
			}
			// A rotation-only mask is used (position 0, rotation 1), matched between 14% and 81%,
			// the same point where input stops being read.
			m_cAnimator.MatchTarget(transform.position, m_quatMatchTargetRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.zero, 1f), 0.14f, 0.81f);
		}
	}

	private void CrouchedTurnExit()
	{
		SmartSplineController.RotatingOffSpline = false;
		// Passing true completes the match, so leaving the turn early still leaves Abe at the
		// exact opposite rotation.
		m_cAnimator.InterruptMatchTarget(true);
		m_bCrouching = false;
		m_bCanDropPickUp = false;
	}

	private void FromCrouchedEnter()
	{
		m_eState = States.FromCrouched;
		// tFromCrouch is raised only when neither the current nor the next animator state is
		// already the stand-up clip; otherwise flags are cleared, so a stand-up in progress is not
		// restarted.
		if (m_cCurrentStateInfo.nameHash != m_nFromCrouchState && m_cNextStateInfo.nameHash != m_nFromCrouchState)
		{
			SetAnimatorFlag(Abe.AnimatorFlag.tFromCrouch, true);
		}
		else
		{
			SetAnimatorFlag(Abe.AnimatorFlag.None, true);
		}
		m_bCanDropPickUp = true;
	}

	private void FromCrouchedExecute()
	{
		if (EvaluateLogic(new int[]
		{
			m_nFromCrouchState
		}))
		{
			return;
		}
		if (m_cAnimator.IsInTransition(0))
		{
			return;
		}
		if (InputManager.Crouch())
		{
			// The crouch clip starts at 1 − progress of the stand-up; for example, 0.3 of the way
			// up starts the crouch at 0.7.
			Animator.CrossFade(m_nToCrouchState, 0.03f, 0, 1f - m_cCurrentStateInfo.normalizedTime);
			SetState(JAWStateMachine.SMStates.AbeToCrouched, false, false);
		}
		else if (InputInFacingDirection)
		{
			MovementInit(true);
		}
		else if (InputInOppositeFacingDirection)
		{
			SetAnimatorFlag(Abe.AnimatorFlag.tTurn, true);
		}
		else
		{
			SetAnimatorFlag(Abe.AnimatorFlag.tIdle, true);
		}
	}

	private void FromCrouchedExit()
	{
		m_bCanDropPickUp = false;
	}

	private void HitWallEnter()
	{
		GravityEnabled = true;
		m_eState = States.HitWall;
		SetAnimatorFlag(Abe.AnimatorFlag.tHitWall, true);
		EventEar.GetInstance().PostEvent(EventEar.Event.AbeHitWall, transform);
		// Automatic bound search on the spline stays off for the whole wall hit and is restored in
		// HitWallExit.
		SmartSplineController.m_bAutomaticBoundSearchEnabled = false;
		DoWallCollisionVibration();
	}

	private void HitWallExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
		{
			SetState(JAWStateMachine.SMStates.AbeIdle, false, false);
		}
	}

	private void HitWallExit()
	{
		SmartSplineController.m_bAutomaticBoundSearchEnabled = true;
	}

	private void HitWallFallEnter()
	{
		ClearAnimatorFlags();
		// SetFallVelocity gets the state being left, so it must run before m_eState is
		// overwritten.
		SetFallVelocity(m_eState);
		m_eState = States.HitWallFall;
		// Root motion from the animator is ignored during the fall and restored in
		// HitWallFallExit.
		ApplyAnimatorDelta = false;
		m_fAirResistanceTime = 0f;
		GravityEnabled = true;
	}

	private void HitWallFallExecute()
	{
		if (m_cAnimator.IsInTransition(0))
		{
			return;
		}
		if (m_bOnGround)
		{
			SetState(JAWStateMachine.SMStates.AbeHitWallLand, false, false);
		}
	}

	private void HitWallFallExit()
	{
		ApplyAnimatorDelta = true;
	}

	private void HitWallLandEnter()
	{
		m_eState = States.HitWall;
		ClearAnimatorFlags();
		Animator.CrossFade(m_nHitWallLandState, 0.1f, 0, 0.0f);
		GravityEnabled = true;
	}

	private void HitWallLandExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
		{
			SetState(JAWStateMachine.SMStates.AbeIdle, false, false);
		}
	}

	private void HitWallLandExit()
	{
	}

	private void HitWallStartEnter()
	{
		m_eState = States.HitWall;
		ClearAnimatorFlags();
		Animator.CrossFade(m_nHitWallStartState, 0.1f, 0, 0.0f);
		// Air resistance and bound search are disabled only for this start phase and are restored
		// in HitWallStartExit. Execute checks for the fall-air clip without waiting for the
		// transition to end.
		m_bApplyAirResistance = false;
		SmartSplineController.m_bAutomaticBoundSearchEnabled = false;
		GravityEnabled = true;
	}

	private void HitWallStartExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nHitWallFallAirState)
		{
			SetState(JAWStateMachine.SMStates.AbeHitWallFall, false, false);
		}
	}

	private void HitWallStartExit()
	{
		m_bApplyAirResistance = true;
		SmartSplineController.m_bAutomaticBoundSearchEnabled = true;
	}

	private void IdleEnter()
	{
		m_eState = States.Idle;
		// When sneaking, tIdleSneak is set only if the sneak idle clip is not already playing.
		if (m_bSneaking)
		{
			if (m_cCurrentStateInfo.nameHash != m_nIdleSneakState)
			{
				SetAnimatorFlag(Abe.AnimatorFlag.tIdleSneak, true);
			}
		}
		else
		{
			SetAnimatorFlag(Abe.AnimatorFlag.tIdle, true);
		}
		m_bCanDropPickUp = true;
	}

	private void IdleExecute()
	{
		// Runs every idle frame before any input is read.
		CheckRollingOverPickup();
		if (InputManager.Crouch())
		{
			SetState(JAWStateMachine.SMStates.AbeToCrouched, false, false);
		}
		else if (GlobalSettings.IsSimpleHopHack() && InputManager.Jump())
		{
			DoHop();
		}
		else
		{
			var inputAnalogUp = InputManager.AnalogUp();
            // Without the simple-hop setting, Jump and AnalogUp both try interactables first (with
            // this mask) and then jump. DoJump is told whether up was the trigger.
            if (inputAnalogUp || (InputManager.Jump() && !GlobalSettings.IsSimpleHopHack()))
			{
				if (CheckInteractables(128, false, true))
				{
					return;
				}
				DoJump(inputAnalogUp);
			}
			else if (!m_cAnimator.IsInTransition(0))
			{
				// These two checks bring the playing idle clip in line with m_bSneaking before any
				// other input is handled.
				if (m_bSneaking && m_cCurrentStateInfo.nameHash == m_nIdleState)
				{
					SetAnimatorFlag(Abe.AnimatorFlag.tIdleSneak, true);
					m_bSneaking = true;
					return;
				}
				if (!m_bSneaking && m_cCurrentStateInfo.nameHash == m_nIdleSneakState)
				{
					SetAnimatorFlag(Abe.AnimatorFlag.tIdle, true);
					m_bSneaking = false;
					return;
				}
				// Gamespeak, chant, hang, interact, aim, turn and move are handled only while an
				// idle clip is playing.
				if (m_cCurrentStateInfo.nameHash == m_nIdleState || m_cCurrentStateInfo.nameHash == m_nIdleSneakState)
				{
					m_eGamespeakAction = InputManager.AbeGamespeak();
					Character.States? gameSpeakAction = m_eGamespeakAction;
					if (gameSpeakAction.HasValue)
					{
						SetState(JAWStateMachine.SMStates.AbeGamespeak, false, false);
					}
					else
					{
						if (InputManager.Chant())
						{
							SetState(JAWStateMachine.SMStates.AbeChant, false, false);
							return;
						}
						if (InputManager.Chant())
						{
							m_birdRingControl.CreateRing();
						}
						else
						{
							m_birdRingControl.EndRing();
						}
						if (InputManager.AnalogDown())
						{
							if (CanHang())
							{
								return;
							}
							SetState(JAWStateMachine.SMStates.AbeToCrouched, false, false);
						}
						else if (CheckInteractables(4095, true, false))
						{
							return;
						}
						else if (InputManager.Aiming())
						{
							if ((InputManager.RightStickHorizontalAxis() > 0.0f && !FacingRight) || (InputManager.RightStickHorizontalAxis() < 0.0f && FacingRight))
							{
								SetState(JAWStateMachine.SMStates.AbeTurn, false, false);
							}
							else
							{
								SetState(JAWStateMachine.SMStates.AbeStoodAimIdle, false, false);
							}
						}
						else if (InputInOppositeFacingDirection)
						{
							GoToTurn();
						}
						else if (InputInFacingDirection)
						{
							// When HitWall is true and CheckForWall with these arguments also
							// finds a wall, Abe pushes the wall; otherwise he crouches.
							if (HitWall())
							{
								if (CheckForWall(1f, 0.25f, false))
								{
									SetState(JAWStateMachine.SMStates.AbePushWall, false, false);
								}
								else
								{
									SetState(JAWStateMachine.SMStates.AbeToCrouched, false, false);
								}
							}
							else
							{
								SetState(JAWStateMachine.SMStates.AbeMovement, false, false);
							}
						}
					}
				}
			}
		}
	}

	private void IdleExit()
	{
		SetAnimatorMovementAndSpeed(0f, 0f);
		fSneakModifierAnimator = 1.0f;

		// The bird ring is kept alive only when the next state is AbeChant.
		if (m_eNextState != JAWStateMachine.SMStates.AbeChant)
		{
			m_birdRingControl.EndRing();
		}

		m_bCanDropPickUp = false;
	}

	private void MovementInit(bool m_bClearAnimatorFlags = true)
	{
		SetAnimatorFlag(Abe.AnimatorFlag.tMovement, m_bClearAnimatorFlags);
		// At run speed only the movement flag is set. Otherwise, unless movement is locked, the
		// speed comes from the stick: sneaking uses walk speed with sneak modifier 0, Run uses 1,
		// and anything else uses walk speed. The lock is then cleared.
		if (!AtRunSpeed(1f))
		{
			if (!m_bMovementLocked)
			{
				InputManager.HorizontalStickState horizontalStickState = InputManager.CurrentHorizontalStickState;
				if (m_bSneaking)
				{
					fSneakModifierAnimator = 0.0f;
					SetAnimatorMovementAndSpeed(0f, InputManager.WalkSpeed());
				}
				else if (horizontalStickState.Action == InputManager.HorizontalStickAction.Run)
				{
					fSneakModifierAnimator = 1.0f;
					SetAnimatorMovementAndSpeed(0f, 1f);
				}
				else
				{
					fSneakModifierAnimator = 1.0f;
					SetAnimatorMovementAndSpeed(0f, InputManager.WalkSpeed());
				}
			}
			m_bMovementLocked = false;
		}
	}

	private void MovementEnter()
	{
		m_eState = States.Movement;
		if (!AtRunSpeed(1f))
		{
			// m_bRunning is reset only when Abe is not already at run speed, so entering Movement
			// while running keeps it set.
			m_bRunning = false;
		}
		MovementInit(true);
		m_bCanDropPickUp = true;
		m_bJumpPressedDuringTransition = false;
	}
}
