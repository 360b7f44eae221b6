/*
 * Restores Abe's runtime state from a saved AbeObjectState snapshot and implements the enter,
 * execute and exit handlers that the character state machine calls for mine interaction, picking
 * up, sling shot hits, climbing down, falling, hanging, hoisting and hopping. Restoring rebuilds
 * references from saved ids through Savable lookups, then re-creates or destroys effects, physics
 * flags and looping sounds so they match the restored values. The state handlers share m_eState,
 * animator flags, gravity and the character controller: an Enter that disables gravity or the
 * controller has an Exit that turns them back on. Most Execute handlers wait until layer 0 is out
 * of transition, then read the current animator state hash to decide the next SetState call.
 */
using System;
using UnityEngine;

public partial class Abe : ControllableCharacter, AIMessageDamage
{
	///Restores all the attributes that are required for Abe to run.
	///This includes splines and game objects
	///that save state purely by their name. Serialised references
	///are restored in dedicated methods.
	public override void RestoreState(bool bForceRestore = false)
	{
		// Unless forced, the restore is skipped for an object that will be reset by the level load
		// anyway.
		if (!bForceRestore && WillResetOnLevelLoad())
			return;

		//Need to early out here, as the electrocute event is blocking the restore state with the animator having a different state. 
		if (App.getInstance().m_saveload.SaveGameType == SaveLoad.eSaveGameType.eEnterLevel)
			return;

		// ObjectState must be an AbeObjectState here; otherwise the cast yields null and the first
		// field read below throws a NullReferenceException.
		Abe.AbeObjectState myState = ObjectState as AbeObjectState;

		// Posted before any state is restored, so the Shrykull ready sound stops whatever the
		// restored Shrykull state is; the pulse effect is rebuilt further down.
		AkSoundEngine.PostEvent("Stop_shrykrull_ready", this.gameObject);

		// Passes true because the skip checks for this object have already run above.
		base.RestoreState(true);

		//Restore Controllable state.
		m_NumPickUps = myState.m_savedNumPickUps;
		m_bWillHangAbove = myState.m_savedWillHang;
		// Object references are saved as ids and resolved back through Savable lookups; the plain
		// values around them are copied straight from the snapshot.
		m_cWillHangAboveStartSpline = Savable.GetBezierSplineGO(myState.m_nSavedWillHangStartSpline);
		m_cHatch = Savable.GetHatch(myState.m_savedHatch);
		m_bUsingHatch = myState.m_bSavedUsingHatch;
		m_cMine = Savable.GetTransform(myState.m_savedMine);
		m_cDoor = Savable.GetTransform(myState.m_savedDoor);
		newDoor = Savable.GetDoor(myState.m_savedNewDoorReference);
		m_cRingPull = Savable.GetRingPull(myState.m_savedRingPull);
		m_cCurrentRingPull = Savable.GetRingPull(myState.m_savedCurrentRingPull);
		m_cDispenser = Savable.GetTransform(myState.m_savedDispenser);
		m_PickUpThis = Savable.GetPickUp(myState.m_savedPickUp);
		m_sidewaysDoor = Savable.GetSidewaysDoor(myState.m_savedSidewaysDoorReference);
		m_bAnimSidewaysDoor = myState.m_savedAnimSidewaysDoor;
		// The collider is assigned only when the saved transform is found; otherwise
		// m_cIgnoredCollider keeps whatever it held before the restore.
		Transform ignoredColliderTransform = Savable.GetTransform(myState.m_nSavedIgnoredCollider);
		if (ignoredColliderTransform)
			m_cIgnoredCollider = ignoredColliderTransform.collider;
		m_bEnteringPortal = myState.m_savedEnteringPortal;
		m_wellFocus = Savable.GetWell(myState.m_savedWellFocus);
		m_wellFallFocus = Savable.GetWell(myState.m_savedWellFallFocus);
		m_wellInteract = Savable.GetWell(myState.m_savedWellInteract);
		m_wellReturnLocation = myState.m_savedWellReturnLocation;
		m_intialWellFacingRight = myState.m_savedIntialWellFacingRight;
		// Timers are restored through a ref parameter so the helper can assign the field itself.
		Savable.RestoreTimerState(myState.m_cSavedBalisticWellExitTimer, ref m_cBalisticWellExitTimer);
		m_invulnerable = myState.m_savedInvulnerable;

		m_bButtonRight = myState.m_savedButtonRight;
		m_startedRight = myState.m_savedStartedRight;
		m_bFartMessageSent = myState.m_savedFartMessageSent; 
		m_bMovementLocked = myState.m_savedMovementLocked;
		m_phase = myState.m_savedPhase;
		m_time = myState.m_savedTime;
		m_length = myState.m_savedLength;
		splineTangent = myState.savedSplineTangent;
		startYAngle = myState.savedStartYAngle;
		endYAngle = myState.savedEndYAngle;
		startRotation = myState.savedStartRotation;
		m_fallTimer = myState.m_savedFallTimer;
		m_fallTime = myState.m_savedFallTime;
		m_startRotation = myState.m_savedStartRotation;
		m_startPosition = myState.m_savedStartPosition;
		m_savedWellState = myState.m_savedSavedWellState;
		m_fallenIntoWell = myState.m_savedFallenIntoWell;
		m_bThrowCanceled = myState.m_savedThrowCanceled;
		m_vecThrowPosition = myState.m_savedThrowPosition;
		m_bCanDropPickUp = myState.m_bSavedCanDropPickUp;
		m_bFallImmune = myState.m_savedInitialFall;
		m_bRespawning = myState.m_savedRespawning;
		m_shrykull = Savable.GetTransform(myState.m_savedShrykull);
		m_nShrykullCharges = myState.m_savedShrykullCharges;
		m_cAbeElum = Savable.GetAbeElum(myState.m_savedAbeElumReference);
		m_vecSlingShotTargetMatchPos = myState.m_savedSlingShotTargetMatchPos;
		mPickUp = Savable.GetPickUp(myState.m_savedPickupReference);
		// The bird ring state is restored first, then its birds are re-parented to the controller.
		Savable.RestoreAbeChantBirdRingState(myState.m_savedChantBirdRing, ref m_birdRingControl);
		m_birdRingControl.SetBirdParentToController();
		m_bRepeatLeap = myState.m_savedRepeatLeap;
		m_bCrossfadeOppositeFoot = myState.m_savedCrossfadeOppositeFoot;
		m_bRollAfterLeap = myState.m_savedRollAfterLeap;
		m_fMovementAnimator = myState.m_savedAnimatorMovement;
		m_fSneakModifierAnimator = myState.m_savedAnimatorSneakModifier;
		m_fThrowAngleAnimator = myState.m_savedAnimatorThrowAngle;
		m_bSneakToggled = myState.m_savedSneakToggled;
		m_fMountBlend = myState.m_savedMountBlend;
		m_bSaveCheckpointWhenExitingPortal = myState.m_bSavedSaveCheckpointWhenExitingPortal;
		Savable.RestoreTimerState(myState.m_cSavedShrykullCountPulseTimer, ref m_cShrykullCountPulseTimer);
		m_bUsingTransport = myState.m_bSavedUsingTransport;
		m_bKnockedOver = myState.m_bSavedKnockedBackByScrab;
		m_bIsShrykull = myState.m_bSavedIsShrykull;
		m_bIsChanting = myState.m_bSavedIsChanting;
		m_cPortal = Savable.GetPortal(myState.m_cSavedPortal);
		m_bMustReleaseSneakHold = myState.m_bSavedMustReleaseSneakHold;
		m_bRespawnTriggered = myState.m_bSavedRespawnTriggered;
		// With saved respawn particles, the particle system and its accumulate object are
		// restored; without them, any live accumulate object is destroyed so no respawn effect is
		// left over from before the load.
		if (myState.m_cSavedRespawnParticleSystemState != null)
		{
			Savable.RestoreParticleSystemState(myState.m_cSavedRespawnParticleSystemState, ref m_cRespawnAccumulateParticleSystem);
			Transform respawnAccumulateTransform = Savable.GetTransform(myState.m_nSavedRespawnAccumulate);
			if (respawnAccumulateTransform != null)
				m_cRespawnAccumulate = respawnAccumulateTransform.gameObject;
		}
		else if (m_cRespawnAccumulate != null)
			Destroy(m_cRespawnAccumulate.gameObject);

		#region Animators

		// The animator floats are only pushed while Abe is active in gameplay; the restored fields
		// keep their values either way.
		if (IsActiveInGameplay())
		{
			m_cAnimator.SetFloat("fMovement", m_fMovementAnimator);
			m_cAnimator.SetFloat("fSneakModifier", m_fSneakModifierAnimator);
			m_cAnimator.SetFloat("fThrowAngle", m_fThrowAngleAnimator);
		}

		#endregion

		#region Effects
		// A pulse is created when the save had one and none exists now; whenever one exists now,
		// including when the save also had one, it is destroyed.
		if(myState.m_savedHasShrykull && !this.hasShrykull)
			CreateShrykullPulse();
		else if(this.hasShrykull)
			Destroy(m_shrykullPulse.gameObject);

		// Death orbs are always cleared on restore, with their birds destroyed before the orb
		// object itself.
		if(m_cDeathOrbs != null)
		{
			m_cDeathOrbs.GetComponent<DeathOrbsToBirds>().DestroyBirds();
			Destroy(m_cDeathOrbs.gameObject);
		}
		if (myState.m_savedHasChantParticles)
		{
			// Chant particles are only instantiated when none exist, so restoring twice does not
			// duplicate them; they spawn at Abe's position plus m_vecChantEffectPosition.
			if (m_cChantParticles == null)
			{
				m_cChantParticles = (GameObject)Instantiate(m_cChantParticlePrefab, this.transform.position + m_vecChantEffectPosition, Quaternion.identity);
			}
		}
		else if (m_cChantParticles != null)
			Destroy(m_cChantParticles.gameObject);

		// Any live Ballistic component is removed; it is added back at the end of this region only
		// when the save held ballistic state.
		if (m_cBallistic != null)
			Destroy(m_cBallistic);
		// Existing respawn birds are destroyed for indices up to m_nRespawnBirds, then the array
		// is replaced with a fresh array of empty slots of that length.
		if (m_acRespawnChantBirds != null && m_acRespawnChantBirds.Length > 0)
		{
			for (int i = 0; i < m_nRespawnBirds; i++)
			{
				if (m_acRespawnChantBirds[i] != null)
					Destroy(m_acRespawnChantBirds[i].gameObject);
			}
		}
		m_acRespawnChantBirds = new ChantBird[m_nRespawnBirds];
		if (myState.m_savedBallistic != null)
		{
			m_cBallistic = gameObject.AddComponent<Ballistic>();
			Savable.RestoreBallisticState(myState.m_savedBallistic, ref m_cBallistic);
		}
		#endregion

		// All three ignore flags must be assigned before SetPhysicsCollisions, which applies them.
		m_bIgnoreFloorCollisions = myState.m_savedIgnoreFloorCollisions;
		m_bIgnoreWallCollisions = myState.m_savedIgnoreWallCollisions;
		m_bIgnoreTriggerCollisions = myState.m_savedIgnoreTriggerCollisions;
		SetPhysicsCollisions();

		ChangeScarTexture(null, true);
		
		InitialiseAmmoCounters();
		
		// The chant loop sound is started or stopped to match the restored chanting flag, since
		// sounds are not part of the snapshot.
		if (m_bIsChanting)
		{
			AkSoundEngine.PostEvent("Play_Abe_Chant_Loop", this.gameObject);
		}
		else
		{
			AkSoundEngine.PostEvent("Stop_Abe_Chant_Loop", this.gameObject);
		}	
		// Likewise, the roll sound follows whether the restored state machine state is AbeRoll.
		if (m_eCurrentState == JAWStateMachine.SMStates.AbeRoll)
		{
			AkSoundEngine.PostEvent("Play_abe_roll", this.gameObject);
		}
		else
		{
			AkSoundEngine.PostEvent("Stop_abe_roll", this.gameObject);
		}
	}

	public override bool UpdateState()
	{
		// Saving and updating are the same operation here; the result of StoreState is passed
		// straight back.
		return StoreState();
	}
	/// <summary>
	/// Clears the current spline and searches for a new one, snaps the animator to idle with no
	/// crossfade, and reinitialises the state machine to AbeIdle.
	/// </summary>
	public void ForceReset()
	{
		m_cSmartSplineController.BezierSplineGO = null;
		m_cSmartSplineController.Search(true);
		m_cAnimator.CrossFade(m_nIdleState, 0.0f, 0, 0.0f);
		ReInitStateMachine(JAWStateMachine.SMStates.AbeIdle);
	}
	public override void StreamVolumeActive(bool active) { }

	/// <summary>
	/// Plays an upper-body additive hit only when the current State has an entry in
	/// m_dictUpperBodyStateMask. Random.Range with int bounds excludes the upper bound, so for
	/// these two-element arrays the index is 0 or 1.
	/// </summary>
	private void DoBulletImpact(Transform sender)
	{
		string[] LeftFacingParts = { "Body Additive.Upper Body Shot Front Left", "Body Additive.Upper Body Shot Front Right" };
		string[] RightFacingParts = { "Body Additive.Upper Body Shot Front Left", "Body Additive.Upper Body Shot Front Right" };

		if (m_dictUpperBodyStateMask.ContainsKey(State))
		{
			string name;
			if (IsFacing(sender))
			{
				name = LeftFacingParts[UnityEngine.Random.Range(0, LeftFacingParts.Length)];
			}
			else
			{
				name = RightFacingParts[UnityEngine.Random.Range(0, LeftFacingParts.Length)];
			}

			m_cUpperBodyControl.BodyAdditive(name, true);
		}
	}

	#region AnimationEvents

	private void GravityOffEvent()
	{
		// Gravity is turned off when the event's animation GravityEventAnim is current with no
		// next state, or is the state being crossfaded into. An event fired by some other outgoing
		// animation during a crossfade leaves gravity on.
		if (m_cCurrentStateInfo.nameHash == GravityEventAnim && m_cNextStateInfo.nameHash == 0)
			GravityEnabled = false;
		if (m_cNextStateInfo.nameHash == GravityEventAnim)
			GravityEnabled = false;
	}
	private void GravityOnEvent()
	{
		GravityEnabled = true;
	}
	private void JumpUninterruptable()
	{
		//This is because of a bug where if the phase of the animation hits 1, it calls SMEnds before the jump uninterruptable event.
		m_bJumpUninterruptable = true;
	}
	#endregion

	#region Jump State

	//I can't call the jump states Jump and JumpHang because it would overwrite the effect of actually jumping.
	private bool CheckJumpToHopModifier()
	{
		// Starts a hop only while the jump is still interruptible. Input away from the facing
		// direction first turns Abe to the opposite spline rotation and re-evaluates direction; it
		// returns true when a hop started.
		if (!m_bJumpUninterruptable)
		{
			m_bJumpUninterruptable = false;
			if (InputInOppositeFacingDirection)
			{
				transform.rotation = SmartSplineController.RotationOpposite;
				SmartSplineController.EvaluateDirection();
				DoHop();
				return true;
			}
			else if (InputInFacingDirection)
			{
				DoHop();
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Returns only the fractional part of the normalized time, checking the current state before
	/// the next one; for example a normalizedTime of 2.3 gives 0.3. It returns 0 when neither
	/// matches.
	/// </summary>
	private float GetAnimationStateTime(int State)
	{
		float time;
		if (m_cCurrentStateInfo.nameHash == State)
			time = m_cCurrentStateInfo.normalizedTime - Mathf.Floor(m_cCurrentStateInfo.normalizedTime);
		else if (m_cNextStateInfo.nameHash == State)
			time = m_cNextStateInfo.normalizedTime - Mathf.Floor(m_cNextStateInfo.normalizedTime);
		else
			time = 0.0f;
		return time;
	}
	private void SetJumpToModifer(int state, Abe.AnimatorFlag flag)
	{
		//Fucking messy but we want to set the fist state to transition in octain scenarios.
		if (m_eState == Character.States.Jump)
		{
			ClearAnimatorFlags();
			m_cAnimator.CrossFade(state, 0.05f, 0, GetAnimationStateTime(m_nJumpState));
		}
		else if (m_eState == Character.States.JumpHang)
		{
			ClearAnimatorFlags();
			m_cAnimator.CrossFade(state, 0.05f, 0, GetAnimationStateTime(m_nJumpHangState));
		}
		//This is for when the jump is set at the same time as the state. If for instance, the state just changed to idle, idle would start to transition.
		//By clearing all its affects here, and crossfading, it skips any transition time.
		else if (m_eState == Character.States.Idle)
		{
			ClearAnimatorFlags();
			m_cAnimator.CrossFade(state, 0.05f, 0, 0.0f);
		}
		else
		{
			SetAnimatorFlag(flag, true);
		}
	}
	#endregion

	#region MIMECloak
	private bool IsTooCloseToMine()
	{
		if (m_cMine == null) return false;
		// With no mine it returns false; otherwise true when Abe is within 0.75 units of it.
		return (transform.position - m_cMine.transform.position).magnitude < 0.75f;
	}

	/// <summary>
	/// Splits a state-dependent launch vector into horizontal m_vecFallForwardVelocity and vertical
	/// m_fInitialVelocity. For Movement with fMovementAnimator 0.5, speed is 1.5 and the forward
	/// component is 3.0, with y at -0.1. A non-positive fMovementAnimator uses fSpeedAnimator
	/// instead. Unlisted states give zero for both.
	/// </summary>
	private void SetFallVelocity(Character.States state)
	{
		Vector3 current = Vector3.zero;
		switch (state)
		{
			case Character.States.Movement:
				float speed;
				if (fMovementAnimator > 0.0f)
					speed = fMovementAnimator + 1.0f;
				else
					speed = fSpeedAnimator;
				current = transform.forward * speed * 2.0f;
				//Uneven ground means that the player is floating for too long.
				current.y = -0.1f;
				break;
			case Character.States.HopFall:
			case Character.States.LeapFall:
				current = transform.forward * 8.0f;
				current.y = -0.5f;
				break;
			case Character.States.HitWall:
				current = -transform.forward * 4.0f;
				current.y = -2.0f;
				break;
			case Character.States.Roll:
				current = transform.forward * 6.0f;
				current.y = -0.5f;
				break;
			case Character.States.HopHang:
			case Character.States.LeapHang:
			case Character.States.LeapHangUpper:
			case Character.States.JumpHang:
			case Character.States.Hang:
			case Character.States.ClimbDown:
				current = transform.forward * 4.0f;
				break;
			default:
				break;
		}
		//We want any forward momentum to be at the same velocity as they would if in fall run.


		m_vecFallForwardVelocity = new Vector3(current.x, 0.0f, current.z);
		m_fInitialVelocity = current.y;
	}
	#endregion
	#region Reset
	public void ResetAbeAfterDirectory()
	{
		// Returns Abe to idle, ends any camera zoom and triggers a garbage collect.
		ReInitStateMachine(JAWStateMachine.SMStates.AbeIdle);
		Animator.CrossFade(m_nIdleState, 0.1f, 0, 0.0f);
		App.camera.EndZoom(true);
		App.getInstance().GarbageCollect();
	}
	#endregion

	#region Autofade Doors
	public void FindClosestMudokonSlaves()
	{
		// Squared distances are compared, which keeps the same ordering without a square root.
		// Starting at Infinity lets the first candidate win; either result stays null when no
		// slave on that side qualifies.
		float closestFacingSlave = Mathf.Infinity;
		float closestNotFacingSlave = Mathf.Infinity;
		m_ClosestFacingMudokonSlave = null;
		m_ClosestNoneFacingMudokonSlave = null;

		for (int i = 0; i < MudokonSlave.m_lstMudokonSlaves.Count; i++)
		{
			// Only slaves that are on screen, alive and active in gameplay are considered, split
			// by whether Abe faces them.
			if ((MudokonSlave.m_lstMudokonSlaves[i].IsCharacterControllerOnScreen == true) && (MudokonSlave.m_lstMudokonSlaves[i].Dead == false) && MudokonSlave.m_lstMudokonSlaves[i].IsActiveInGameplay())
			{
				float nextDist = Vector3.SqrMagnitude(MudokonSlave.m_lstMudokonSlaves[i].transform.position - transform.position);

				if (IsFacing(MudokonSlave.m_lstMudokonSlaves[i].transform))
				{
					if (nextDist < closestFacingSlave)
					{
						m_ClosestFacingMudokonSlave = MudokonSlave.m_lstMudokonSlaves[i];
						closestFacingSlave = nextDist;
					}
				}
				else if (nextDist < closestNotFacingSlave)
				{
					m_ClosestNoneFacingMudokonSlave = MudokonSlave.m_lstMudokonSlaves[i];
					closestNotFacingSlave = nextDist;
				}
			}
		}
	}
	#endregion

	#region Mine
	void MineInteractionEnter()
	{
		m_eState = Character.States.MineInteraction;

		//Implicit IK set up.
		Explosive cExplosive = m_cMine.GetComponent<Explosive>();
		Transform cIKTransform = null;
		if (cExplosive is TimedMine)
		{
			TimedMine mine = cExplosive.GetComponent<TimedMine>();
			cIKTransform = mine.m_cHandIK;
		}
		else if (cExplosive is ToggleMine)
		{
			ToggleMine mine = cExplosive.GetComponent<ToggleMine>();
			if (FacingRight)
				cIKTransform = mine.m_cHandIKRight;
			else
				cIKTransform = mine.m_cHandIKLeft;
		}

		if (cIKTransform != null)
		{
			m_cIKGoalRightHand = cIKTransform;
			IKPositionRightHandEnabled = true;
			EnableIK(0.44f, 0.45f, m_nMineInteractionState, 0.0f, 0.94f);
		}

		// The trigger is only set when the mine animation is neither playing nor being entered, so
		// it is not fired twice.
		if (m_cCurrentStateInfo.nameHash != m_nMineInteractionState
			&& m_cNextStateInfo.nameHash != m_nMineInteractionState)
		{
			SetAnimatorFlag(Abe.AnimatorFlag.tMineInteraction, true);
		}

		//Need to call movement restriction here because of the ordering of this SM and crouched Sm
		// The crouched state sets movement restriction false during the SMEnter
		m_bCrouching = true;
	}
	//This is an animation event that is used to call the vis mine ot explode whilst overriding
	// the current ik.
	public void MinePressed()
	{
		// m_cMine must be non-null when this animation event fires; only the Explosive component's
		// fields are checked.
		Explosive cExplosive = m_cMine.GetComponent<Explosive>();
		if (cExplosive != null)
		{
			cExplosive.Activated = true;
			cExplosive.ActivatedBy = this.transform;
		}
	}
	void MineInteractionExecute()
	{
		// Waits out transitions so the state hash checked below belongs to the settled animation.
		if (m_cAnimator.IsInTransition(0))
			return;
		
		//redundent check, just to make sure she is taken out of mine state if needed.
		if (CurrentStateInfo.nameHash != m_nMineInteractionState)
		{
			ClearStateQueue();
			SetState(JAWStateMachine.SMStates.AbeCrouched, false, false);
		}
		
		UpdateIK();
	}
	void MineInteractionExit()
	{
		// Clears queued states and IK, and drops the crouch flag that Enter set.
		ClearStateQueue();
			ResetIK();
		m_bCrouching = false;
	}
	#endregion

	#region Pick Up
	void PickUpEnter()
	{
		m_eState = Character.States.PickUp;

		//Implicit IK.
		//As this is the prime emission point, this is where it's accessed.
		m_cIKGoalRightHand = PickUpThis.transform;
		IKPositionRightHandEnabled = true;
		EnableIK(0.44f, 0.45f, m_nPickUpState, 0.0f, 1.0f);

		if (m_cCurrentStateInfo.nameHash != m_nPickUpState && m_cNextStateInfo.nameHash != m_nPickUpState)
			SetAnimatorFlag(Abe.AnimatorFlag.tPickUp, true);
	}
	void PickUpExecute()
	{
		// Once the pick-up animation is no longer current and no transition is running, Abe
		// returns to crouched.
		if (m_cCurrentStateInfo.nameHash != m_nPickUpState && !m_cAnimator.IsInTransition(0))
			SetState(JAWStateMachine.SMStates.AbeCrouched, false, false);
		
		UpdateIK();
	}

	public void GrabPickUpEvent()
	{
		// Animation event that performs the actual grab at the moment the hand reaches the object.
		GrabPickUp(PickUpThis);
	}

	void PickUpExit()
	{
		ResetIK();
	}
	#endregion

	#region SlingShot
	void SlingShotDeathEnter()
	{
		m_eState = Character.States.SlingShotDeath;
		// Execute moves on to AbeDeathIdle once the shot animator state has settled.
		SetAnimatorFlag(AnimatorFlag.tDeathShotFront, true);
	}
	void SlingShotDeathExecute()
	{
		//Call set state next frame as this doesnt register on the first frame
		if (m_cCurrentStateInfo.nameHash == m_nShotFrontIdleState && !m_cAnimator.IsInTransition(0))
			SetState(JAWStateMachine.SMStates.AbeDeathIdle, false, false);
	}
	void SlingShotDeathExit() { }
	void SlingShotHitEnter()
	{
		// The landing point comes from m_cNative. When Abe and m_cNative face the same way the
		// back-hit flag is set; when they face opposite ways the front-hit flag is set.
		m_eState = Character.States.SlingShotHit;
		m_vecSlingShotTargetMatchPos = m_cNative.m_vecAbeLandAfterShotPosition;
		if (m_cNative.FacingRight)
		{
			if (FacingRight)
				SetAnimatorFlag(AnimatorFlag.tSlingShotHitBack, true);
			else
				SetAnimatorFlag(AnimatorFlag.tSlingShotHit, true);
		}
		else
		{
			if (FacingRight)
				SetAnimatorFlag(AnimatorFlag.tSlingShotHit, true);
			else
				SetAnimatorFlag(AnimatorFlag.tSlingShotHitBack, true);
		}
	}
	void SlingShotHitExecute()
	{
		if (m_cAnimator.IsInTransition(0))
			return;
		// Reaching idle hands control back to the idle state; until then the body is matched to
		// the landing point.
		if (m_cCurrentStateInfo.nameHash == m_nIdleState)
		{
			SetState(JAWStateMachine.SMStates.AbeIdle, false, false);
			return;
		}
		// The mask weights X and Z only, with rotation weight 0, and the match runs from 6% to 25%
		// of the animation.
		m_cAnimator.MatchTarget(m_vecSlingShotTargetMatchPos, Quaternion.identity
			, AvatarTarget.Body, new MatchTargetWeightMask(new Vector3(1, 0, 1), 0.0f), 0.06f, 0.25f);
	}
	void SlingShotHitExit() {
		// Passes true to complete the pending match, unlike the other exits in this file, which
		// pass false.
		m_cAnimator.InterruptMatchTarget(true);
	}
	#endregion
	#region Climbing

	void ClimbDownEnter()
	{
		// Queued states are cleared first; gravity and the controller stay off until ClimbDownExit
		// restores them.
		ClearStateQueue();
		m_eState = Character.States.ClimbDown;
		SetAnimatorFlag(AnimatorFlag.tClimbDown, true);
		GravityEnabled = false;
		DisableCharacterController();
		SetTargetMatchJumpPad();
		WillHangAbove();
	}

	void ClimbDownExecute()
	{
		// Once the hang animation has settled, control passes to AbeHang.
		if (m_cCurrentStateInfo.nameHash == m_nHangState && !m_cAnimator.IsInTransition(0))
		{
			SetState(JAWStateMachine.SMStates.AbeHang, false, false);
			return;
		}
		// The left hand is matched to the hand target in X and Z during both standing and crouched
		// climb-down animations.
		if (m_cCurrentStateInfo.nameHash == m_nClimbDownState || m_cCurrentStateInfo.nameHash == m_nCrouchedClimbDownState)
		{
			if (!m_cAnimator.IsInTransition(0))
				m_cAnimator.MatchTarget(MatchTargetHandPosition, MatchTargetHandRotation
				, AvatarTarget.LeftHand, new MatchTargetWeightMask(new Vector3(1, 0, 1), 0), 0.0f);
		}
	}

	void ClimbDownExit()
	{
		ClearHangAbove();
		EnableCharacterController();
		GravityEnabled = true;
		m_cAnimator.InterruptMatchTarget(false);
	}
	#endregion

	#region Falls

	/// <summary>
	/// SetFallVelocity reads m_eState before it is overwritten with Fall, so the launch velocity
	/// comes from the state Abe is falling out of.
	/// </summary>
	private void FallInit(Vector3 vecFallForwardVelocity)
	{
		SetFallVelocity(m_eState);
		m_eState = Character.States.Fall;
		ReInitStateMachine(JAWStateMachine.SMStates.AbeFall);
	}

	void FallEnter()
	{
		ClearAnimatorFlags();

		m_eState = Character.States.Fall;
		// Coming out of a roll uses a 0.5 crossfade instead of 0.05.
		if (m_cCurrentStateInfo.nameHash == m_nRollState)
			m_cAnimator.CrossFade(m_nFallState, 0.5f, 0, 0.0f);
		else
			m_cAnimator.CrossFade(m_nFallState, 0.05f, 0, 0.0f);

		ApplyAnimatorDelta = false;
		GravityEnabled = true;
		m_bCanDropPickUp = true;
		// Automatic spline bound search is paused while falling during a respawn; FallExit turns
		// it back on.
		if (m_bRespawning)
			this.SmartSplineController.m_bAutomaticBoundSearchEnabled = false;
	}
	void FallExecute()
	{
		if (m_cAnimator.IsInTransition(0))
			return;
		// A well found ahead takes priority over landing.
		if(m_wellFallFocus != null)
		{
			m_wellInteract = m_wellFallFocus;
			SetState(JAWStateMachine.SMStates.AbeFallEnterWell, false, false);
		}
		else if (m_bOnGround)
		{
			// God mode or fall immunity skips fall damage, and immunity is used up by one landing.
			// Otherwise the total freefall distance is compared with the difficulty ranges. With a
			// start range of 5 and a death range of 10, a 7 unit fall deals damage and a 12 unit
			// fall kills; a 3 unit fall just lands.
			if(!GameSettings.getInstance().GodMode && !m_bFallImmune)
			{
				if (m_fFreefallDistanceTotal > m_cFallDamageDeathRange.GetDifficultyValue() ) {
					ProcessSpawningBirds(m_nHealth);
					SetState(JAWStateMachine.SMStates.AbeDeathFallFloor, false, false);
					return;
				}
				else if (m_fFreefallDistanceTotal > m_cFallDamageStartRange.GetDifficultyValue())
				{
					TakeDamageInterface(new TakeDamageMessage(TakeDamageMessage.Types.Fall, GetFallDamage(), 0.0f, transform));
					return;
				}
			}
			else if(m_bFallImmune)
			{
				m_bFallImmune = false;
			}
			SetState(JAWStateMachine.SMStates.AbeLandStart, false, false);
		}
	}
	void FallExit()
	{
		// The collider ignored during the fall is restored before normal movement resumes.
		if (m_cIgnoredCollider != null)
			RestoreIgnoredCollider();

		ApplyAnimatorDelta = true;
		m_bCanDropPickUp = false;
		m_bFellThroughTrapdoor = false;
		if (m_bRespawning)
			this.SmartSplineController.m_bAutomaticBoundSearchEnabled = true;
	}
	void CheckForWellBelow()
	{
		// The result is cleared first, so it stays null unless a matching trigger is found this
		// call.
		m_wellFallFocus = null;
		float distanceToGround = -1f;
		RaycastHit floorHitInfo, hitInfo;
		float attemptWellFallTrigger = m_cSmartSplineController.m_position.T;
		Vector3 attemptWellFallTriggerPosition = m_cSmartSplineController.BezierSplineGO.CalculatePoint(attemptWellFallTrigger);
		
		// The first ray measures the floor height below Abe's current spline point; without a
		// floor hit nothing further is checked.
		bool bHitWorld = Physics.Raycast(attemptWellFallTriggerPosition,
				-Vector3.up,
				out floorHitInfo,
				Mathf.Infinity,
				PhysicsMasks.FloorLayerMask);
		
		if (bHitWorld)
		{
			distanceToGround = floorHitInfo.distance;

			//Increase the raycast distance if the current spline doesnt hit the ground.
			//the further away you are
			//the further away we must check for our trigger if the current spline doesn't intersect ground
			//Doing this aids in the 'player oriented' feel whilst conserving the look of the level.
			//For example, if the spline doesnt hit the ground
			//and we check 5 metres forward, there's a good chance its onto a new spline. because of this
			//the fall to wells becomes unresponsive.
			if (distanceToGround < 4.0f)
			{
				m_wellCheckDistance = 0.19f * m_vecFallForwardVelocity.magnitude;
				m_fallTime = 0.4f;
			}
			else if (distanceToGround < 7.5f)
			{
				m_wellCheckDistance = m_fFloorTolerance * m_vecFallForwardVelocity.magnitude;
				m_fallTime = 0.6f;
			}
			else
			{
				m_wellCheckDistance = m_fFloorTolerance * m_vecFallForwardVelocity.magnitude;
				m_fallTime = 0.8f;
			}

			float attemptFloorPosition;
			// The look-ahead point moves along the spline in the facing direction.
			if(m_cSmartSplineController.FacingRight)
				attemptFloorPosition = m_cSmartSplineController.BezierSplineGO.AddDistance(m_cSmartSplineController.m_position, m_wellCheckDistance).T;
			else
				attemptFloorPosition = m_cSmartSplineController.BezierSplineGO.SubtractDistance(m_cSmartSplineController.m_position, m_wellCheckDistance).T;
			
			Vector3 attemptFloorVector = m_cSmartSplineController.BezierSplineGO.CalculatePoint(attemptFloorPosition);

			// Floor and well-trigger layers are cast together, so the nearest hit wins and a floor
			// above a trigger hides it.
			bool wellCheck = Physics.Raycast(attemptFloorVector,
					-Vector3.up,
					out hitInfo,
					Mathf.Infinity,
					PhysicsMasks.CombinePhysicsMasks(PhysicsMasks.WellFallTriggerMask, PhysicsMasks.FloorLayerMask));

			if (wellCheck)
			{
				WellFallTrigger well = hitInfo.collider.GetComponent<WellFallTrigger>();
				if (well)
				{
					// A trigger only counts when its m_isRight side is opposite to Abe's facing.
					if (m_cSmartSplineController.FacingRight && !well.m_isRight)
					{
						m_wellFallFocus = well.m_well;
					}
					else if (!m_cSmartSplineController.FacingRight && well.m_isRight)
					{
						m_wellFallFocus = well.m_well;
					}
				}
			}
		}
	}
	#endregion
	#region Hanging

	void InitFallHang()
	{
		// Sets the flag, then enters AbeFallHang, whose Enter sets the same flag again.
		SetAnimatorFlag(AnimatorFlag.tFallHang, true);
		SetState(JAWStateMachine.SMStates.AbeFallHang, false, false);
	}

	void FallHangEnter()
	{
		// Gravity and the controller stay off until FallHangExit.
		GravityEnabled = false;
		m_eState = Character.States.FallHang;

		SetAnimatorFlag(AnimatorFlag.tFallHang, true);

		DisableCharacterController();
		SetTargetMatchJumpPad();
		
	}

	void FallHangExecute()
	{
		//Instead of doing a ReInitStateMachine(Abe.States.Fall), i basically re-implemented its logic here.
		if (m_cCurrentStateInfo.nameHash == m_nFallHangState && IsInterruptable)
		{
			if (InputManager.AnalogUp() || InputManager.Jump())
			{
				SetState(JAWStateMachine.SMStates.AbeHoist, false, false);
				return;
			}
			else if (InputManager.AnalogDown() || InputManager.Crouch())
			{
				FallInit(FallVelocity);
				return;
			}
		}
		else if (m_cCurrentStateInfo.nameHash == m_nHangState)
		{
			SetState(JAWStateMachine.SMStates.AbeHang, false, false);
			return;
		}
		//Don't match to a hand point when climb down or jump is being used.
		if (m_cCurrentStateInfo.nameHash == m_nFallHangState && !m_cAnimator.IsInTransition(0))
		{
			// The left hand is matched to the hand target in all three axes over the first 19% of
			// the animation.
			m_cAnimator.MatchTarget(MatchTargetHandPosition, MatchTargetHandRotation
				, AvatarTarget.LeftHand, new MatchTargetWeightMask(Vector3.one, 0.0f), 0.0f, 0.19f);
		}
	}

	void FallHangExit()
	{
		GravityEnabled = true;

		EnableCharacterController();
		m_cAnimator.InterruptMatchTarget(false);
		SetAnimatorMovementAndSpeed(0.0f, 0.0f);
	}
	void HangEnter()
	{
		// SetAnimatorFlag with None is called to clear any pending trigger before hanging.
		DisableCharacterController();
		SetAnimatorFlag(AnimatorFlag.None, true);
		m_eState = Character.States.Hang;
		GravityEnabled = false;
		SetTargetMatchJumpPad();
	}

	void HangExecute()
	{
		if (m_cAnimator.IsInTransition(0))
			return;
		// Input is read only once the hang animation is current; otherwise the general state logic
		// decides.
		if (m_cCurrentStateInfo.nameHash == m_nHangState)
		{
			//Don't match to a hand point when climb down or jump is being used.
			
			if (InputManager.AnalogUp() || InputManager.Jump())
			{
				SetState(JAWStateMachine.SMStates.AbeHoist, false, false);
			}
			else if (InputManager.AnalogDown() || InputManager.Crouch())
			{
				// Dropping from a hang uses the same FallInit path as falling from the fall-hang
				// state.
				FallInit(FallInwardVelocity);
			}
			else if (!m_cAnimator.IsInTransition(0))
				m_cAnimator.MatchTarget(MatchTargetHandPosition, MatchTargetHandRotation
				, AvatarTarget.LeftHand, new MatchTargetWeightMask(new Vector3(1, 0, 1), 1.0f), 0.0f);
		}
		else
		{
			EvaluateLogic();
		}
	}

	void HangExit()
	{
		// Also zeroes the movement and speed parameters so Abe does not resume moving with values
		// left from before the hang.
		m_cAnimator.InterruptMatchTarget(false);
		EnableCharacterController();
		GravityEnabled = true;
		SetAnimatorMovementAndSpeed(0.0f, 0.0f);
	}

#endregion
	#region Hoist
	void HoistEnter()
	{
		SetAnimatorFlag(AnimatorFlag.tHoist, true);
		// m_fFloorTolerance is also used here as the crossfade duration.
		m_cAnimator.CrossFade(m_nHoistState, m_fFloorTolerance, 0, 0.0f);
		DisableCharacterController();
		GravityEnabled = false;
		State = Character.States.Hoist;

		SetTargetMatchJumpPad();
	}

	void HoistExecute()
	{
		// Movement or a turn can cut the hoist short once it is interruptible; otherwise reaching
		// idle ends it.
		if (m_cCurrentStateInfo.nameHash == m_nHoistState && !m_cAnimator.IsInTransition(0) && IsInterruptable)
		{
			if (InputInFacingDirection)
			{
				SetState(JAWStateMachine.SMStates.AbeMovement, false, false);
				return;
			}
			else if (InputInOppositeFacingDirection)
			{
				SetState(JAWStateMachine.SMStates.AbeTurn, false, false);
				return;
			}
		}
		else if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
		{
			SetState(JAWStateMachine.SMStates.AbeIdle, false, false);
			return;
		}
		
		// Match the root position while the hoist animation plays.
		if (m_cCurrentStateInfo.nameHash == m_nHoistState && !m_cAnimator.IsInTransition(0))
		{
			// The root is matched to the foot target over the last 38% of the hoist, from 0.62 to
			// 1.0.
			m_cAnimator.MatchTarget(MatchTargetFootPosition, Quaternion.identity
				, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 0.0f), 0.62f, 1.0f);
		}

		// We want to match hand position in JAW in the first half of the animation, and changeover to matching animation hand
		// position in the second half
		if (((m_cCurrentStateInfo.nameHash == m_nHoistState) && (m_cCurrentStateInfo.normalizedTime <= 0.5f))
		 || (m_cCurrentStateInfo.nameHash != m_nHoistState)) 
		{
			if (JAWMatchActive == false)
			{
				EnableJAWMatch(JAWMatchTarget.InterpolatedHands, MatchTargetHandPosition);
			}
		}
		else {
			if (JAWMatchActive == true)
			{
				ResetJAWMatch();
			}
		}
	}

	void HoistExit()
	{
		// Undoes HoistEnter, re-enabling the controller and gravity, and zeroes movement
		// parameters.
		EnableCharacterController();
		GravityEnabled = true;

		m_cAnimator.InterruptMatchTarget(false);
		SetAnimatorMovementAndSpeed(0.0f, 0.0f);
	}
	#endregion
#region Hops
	void HopEnter()
	{
		// Switches the animation first, then records Hop as the state and GravityEventAnim as the
		// hop animation, so GravityOffEvent only reacts to the hop.
		SetJumpToModifer(m_nHopState, AnimatorFlag.tHop);
		m_eState = Character.States.Hop;
		GravityEventAnim = m_nHopState;
		SmartSplineController.m_bAutomaticBoundSearchEnabled = false;
		m_bCanDropPickUp = true;
	}
#endregion
}
