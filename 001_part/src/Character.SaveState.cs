/*
 * Keeps a character's collision bookkeeping, surface foley switch, blood splatters, vibration
 * events and per-species sound pausing, and saves and restores its runtime state.
 * OnControllerColliderHit records the last contact normal, floor transform, wall point and
 * elevator, and HitWall later reads the wall point. StoreState copies fields into the
 * CharacterObjectState held in ObjectState. It turns scene objects into references through Savable
 * and calls the base last. RestoreState calls the base first, reads the fields back and rebuilds
 * or destroys the ragdoll. UpdateState simply stores again, and OnDestroy detaches splatters,
 * stops sounds and unregisters the character.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Character.cs
/// Holds attributes related to all characters in the game.
/// </summary>
public partial class Character : JAWStateDriven
{

    // ------------------
    // Events
    // ------------------
    /// <summary>
    /// True if the Character hits a wall.
    /// </summary>
    public bool HitWall()
    {
        // Both conditions must hold. m_vecColliderHitWallPoint is the last wall-layer contact
        // point recorded in OnControllerColliderHit, and IsFacing filters out a wall behind the
        // character. The point is never cleared here, so it keeps the most recent wall contact
        // until another wall-layer hit replaces it.
        if (m_bHitSides && IsFacing(m_vecColliderHitWallPoint))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// So collision events on the SonyVita platform will work with CharacterControllers.
    /// </summary>
    void OnControllerColliderHit(ControllerColliderHit cControllerColliderHit)
    {
        // This runs for every contact the CharacterController reports during a move, on any layer.
        // After a move the normal belongs to whichever contact was reported last.
        ColliderHitNormal = cControllerColliderHit.normal;

		// The floor and wall layers are handled exclusively. A contact on any other layer updates
		// neither the floor transform nor the wall point, so both keep their previous values.
		if(cControllerColliderHit.gameObject.layer  == PhysicsMasks.FloorLayer)
		{
		    m_cFloorTransform = cControllerColliderHit.transform;	
		}
		else if(cControllerColliderHit.gameObject.layer  == PhysicsMasks.WallLayer)
		{
		    m_vecColliderHitWallPoint = cControllerColliderHit.point;	
		}
		
		// Any contact not tagged Elevator clears the lift transform. Because contacts arrive one
		// after another, the last contact of a move decides: touching a lift and then a wall in
		// the same move leaves m_cLiftHitTransform null.
		if (cControllerColliderHit.transform.CompareTag("Elevator"))
		{
            // Only record the lift's last position if it's on a new lift since we last checked.
            if (m_cLiftHitTransform != cControllerColliderHit.transform)
            {
                // The position is captured only when the lift differs from the one seen last.
                // Example: a first hit on lift A at (0,5,0) stores (0,5,0), and later hits on A
                // leave it alone. If a non-elevator contact nulls the transform in between, the
                // next hit on A records A's position again.
                mLastLiftPosition = cControllerColliderHit.transform.position;
            }
            
		    // This must come after the comparison above, which needs the previous lift to detect a
		    // change.
		    m_cLiftHitTransform = cControllerColliderHit.transform;
		}
		else
		{
		    m_cLiftHitTransform = null;
		}
	}

	/// <summary>
	/// Sets the foley sounds for feet and head.
	/// </summary>
	protected void setFloorSound(CollisionMaterial.eMaterialType floorMaterial)
	{
		// The material is stored even when no case below matches. For a material without a case,
		// the Wwise "Surfaces" switch keeps whatever value was set before.
		m_currentFloorMaterial = floorMaterial;
		
		switch(floorMaterial)
		{
		case CollisionMaterial.eMaterialType.Concrete:
			// The switch is set on this character's own game object, so it selects footstep
			// variants for this character only.
			AkSoundEngine.SetSwitch("Surfaces", "concrete", gameObject);
			break;
		case CollisionMaterial.eMaterialType.Metal_grill:
			AkSoundEngine.SetSwitch("Surfaces", "metal_grill", gameObject);
			break;
		case CollisionMaterial.eMaterialType.Metal:
			AkSoundEngine.SetSwitch("Surfaces", "metal", gameObject);
			break;
		case CollisionMaterial.eMaterialType.Rock_cave:
			AkSoundEngine.SetSwitch("Surfaces", "rock_cave", gameObject);
			break;
		case CollisionMaterial.eMaterialType.Rock_desert:
			AkSoundEngine.SetSwitch("Surfaces", "rock_desert", gameObject);
			break;
		case CollisionMaterial.eMaterialType.Rock_forest:
			AkSoundEngine.SetSwitch("Surfaces", "rock_forest", gameObject);
			break;
		case CollisionMaterial.eMaterialType.Sand:
			AkSoundEngine.SetSwitch("Surfaces", "sand", gameObject);
			break;
		case CollisionMaterial.eMaterialType.Wood:
			AkSoundEngine.SetSwitch("Surfaces", "wood", gameObject);
			break;
		}
	}
		
	/// <summary>
	/// Change a character to the ERROR material, disabling its animations.
	/// </summary>
	protected void characterError()
	{
		// Each renderer gets the "Material/ERROR" resource and the animator is disabled inside the
		// loop. With an empty m_acRenderers array, nothing changes and the animator stays enabled.
		foreach (Renderer r in m_acRenderers)
		{
			r.material = Resources.Load("Material/ERROR") as Material;
			m_cAnimator.enabled = false;
		}
	}
	/// <summary>
	/// Tinted variant: it applies the same resource material and then sets its colour. Unlike the
	/// overload above, it leaves the animator running.
	/// </summary>
	protected void characterError(Color col)
	{
		foreach (Renderer r in m_acRenderers)
		{
			r.material = Resources.Load("Material/ERROR") as Material;
            // Renderer.material hands back this renderer's own material instance, so the tint
            // affects only this renderer.
            r.material.color = col;
		}
	}

    /// <summary>
    /// Teardown detaches splatters, stops Wwise sounds, unregisters the character and destroys its
    /// ragdoll, then lets the base class finish.
    /// </summary>
    public override void OnDestroy()
    {
        // No memory leaks!
        for (int i = 0; i < m_lstBloodSplatters.Count; i++)
        {
            // Splatters were parented to a bone in GenerateBloodSplatterWithRotation. Unparenting
            // them keeps them from being destroyed along with this object. Entries that Unity has
            // already destroyed compare equal to null and are skipped.
            if (m_lstBloodSplatters[i] != null)
            {
                m_lstBloodSplatters[i].transform.parent = null;
            }
        }

        // The list is emptied only after every entry has been detached.
        m_lstBloodSplatters.Clear();

        // StopAll is only posted when the object carries an AkGameObject component.
        if (GetComponent<AkGameObject>() != null)
        {
            AkSoundEngine.StopAll(gameObject);
        }

        // Removes this character from the shared m_lstCharacter collection. If the character is
        // not in it, List.Remove does nothing.
        m_lstCharacter.Remove(this);

        // The ragdoll is a separately instantiated object (see RestoreState), so it is not a child
        // of this object and must be destroyed explicitly.
        if (m_cCharacterRagdoll != null)
        {
            Object.Destroy(m_cCharacterRagdoll.gameObject);
        }

        base.OnDestroy();
    }

    /// <summary>
    /// Instantiate a blood splatter on the character.
    /// </summary>
    protected void GenerateBloodSplatter(Transform sender)
    {
		// Only a sender carrying a Slig component produces blood. Any other sender, including one
		// with no Slig, leaves the character untouched.
		Character Slig2 = sender.GetComponent<Slig>();
		
		if (Slig2 != null)
		{
			Quaternion quatRotation = Quaternion.identity;
			
			// Example: the victim faces right and the Slig faces left, so ShotInFront is true and
			// the splatter keeps the victim's rotation. If both face right, the splatter is turned
			// 180 degrees about the victim's up axis so it sprays out of the other side.
			if (ShotInFront(Slig2) == true)
			{
				quatRotation = transform.rotation;
			}
			else
			{
				quatRotation = transform.rotation * Quaternion.AngleAxis(180, transform.up);
			}
				
	        GenerateBloodSplatterWithRotation(quatRotation);
		}
    }

    /// <summary>
    /// Where the splatter goes depends on whether a ragdoll exists. Without one it spawns at
    /// m_Chest and is tracked in m_lstBloodSplatters. With one it spawns at the ragdoll's
    /// m_cSpine02 and is tracked in the ragdoll's own list. The rotation is used exactly as passed
    /// in.
    /// </summary>
    protected void GenerateBloodSplatterWithRotation(Quaternion quatRotation)
    {
        if (m_cCharacterRagdoll == null)
        {
            // If there is no chest bone and no ragdoll, no splatter is created.
            if (m_Chest == null)
            {
                return;
            }

            GameObject splat = ParticlePools.CreateParticles(m_cGunshotBlood, m_Chest.position, quatRotation);

            // CreateParticles can return null, in which case nothing is parented or recorded.
            if (splat != null)
            {
                // Parenting makes the splatter follow the chest as it animates. Adding it to the
                // list lets OnDestroy detach it later.
                splat.transform.parent = m_Chest;
                m_lstBloodSplatters.Add(splat);
            }
        }
        else
        {
			GameObject splat = ParticlePools.CreateParticles(m_cGunshotBlood, m_cCharacterRagdoll.m_cSpine02.position, quatRotation);

            if (splat != null)
            {
                // Ragdoll splatters go into the ragdoll's list, not this character's, so
                // OnDestroy's loop does not see them.
                splat.transform.parent = m_cCharacterRagdoll.m_cSpine02;
                m_cCharacterRagdoll.m_lstBloodSplattersRagdoll.Add(splat);
            }
        }
    }

    /// <summary>
    /// True if the gunman will hit me in the front.
    /// </summary>
    protected bool ShotInFront(Character gunMan)
    {
		// Only the two facing flags are compared, not positions. Opposite facings count as face to
		// face, and equal facings mean the shot comes from behind.
		if (FacingRight == gunMan.FacingRight)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Character is taking damage with the the given type, should we start damage vibration?
    /// </summary>
    protected virtual void DoDamageVibration(TakeDamageMessage.Types eDamageType)
    {
        // The player is excluded. For other characters only SwingingRock and FallingMeat damage
        // start a vibration, and every other damage type does nothing here. Subclasses may
        // override this to add cases.
        if (App.Player != this)
        {
            switch (eDamageType)
            {
                case TakeDamageMessage.Types.SwingingRock:
                case TakeDamageMessage.Types.FallingMeat:
                    DoNPCFallingSwingingObjectDamageVibration();
                    break;
            }
        }
    }

	/// <summary>
    /// Start the a damage vibration event when an NPC gets hit by the given type of damage.
	/// </summary>
    protected void DoNPCFallingSwingingObjectDamageVibration()
	{
		App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.NPCHitByFallingRock);
	}

	/// <summary>
	/// Start a vibration event since the character just fell to their death.
	/// </summary>
	public void DoCharacterFallDeathVibration()
	{
		// The player and NPCs each get their own fall-death vibration event, chosen by comparing
		// with App.Player.
		if (App.Player == this)
		{
			App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.PlayerFallsToDeath);
		}
		else
		{
			App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.NPCFallsToDeath);
		}
	}
	#region Wwise
    /// <summary>
	/// Pauses the character sounds.
	/// Needs to be public because this functionality is accessed when player is hacking.
    /// </summary>
    public void PauseCharacterSounds()
    {
		// The flag is set for every character type. A pause event is posted only for the five
		// species tested below. The first matching type test wins, so at most one event is posted.
		m_bPauseCharacterSounds = true;
		
		if (this is Paramite)
		{
        	AkSoundEngine.PostEvent("Pause_paramite", gameObject);
		}
		else if (this is Scrab)
		{
        	AkSoundEngine.PostEvent("Pause_scrab", gameObject);
		}
		else if (this is Slog)
		{
        	AkSoundEngine.PostEvent("Pause_slog", gameObject);
		}
		else if (this is MudokonSlave)
		{
        	AkSoundEngine.PostEvent("Pause_mud_slaves", gameObject);
		}
		else if (this is MudokonNative)
		{
        	AkSoundEngine.PostEvent("Pause_mud_natives", gameObject);
		}
		
    }

	/// <summary>
	/// Resumes the character sounds.
	/// Needs to be public because this functionality is accessed when player is hacking.
	/// </summary>
	public void ResumeCharacterSounds()
	{
		// This mirrors PauseCharacterSounds: it clears the same flag and posts the matching resume
		// event for the same species, in the same order.
		m_bPauseCharacterSounds = false;
		
		if (this is Paramite)
		{
        	AkSoundEngine.PostEvent("Resume_paramite", gameObject);
		}
		else if (this is Scrab)
		{
        	AkSoundEngine.PostEvent("Resume_scrab", gameObject);
		}
		else if (this is Slog)
		{
        	AkSoundEngine.PostEvent("Resume_slog", gameObject);
		}
		else if (this is MudokonSlave)
		{
        	AkSoundEngine.PostEvent("Resume_mud_slaves", gameObject);
		}
		else if (this is MudokonNative)
		{
        	AkSoundEngine.PostEvent("Resume_mud_natives", gameObject);
		}
	}
	#region JAWStateDriven Member Functions
    //----------------
    /// <summary>
    /// Stores the character's state.
    /// </summary>
    /// <returns>True if the state is stored.</returns>
    public override bool StoreState()
    {
        // The state object is created on the first store and reused on later stores, so any field
        // not written below keeps its previously stored value.
        if (ObjectState == null)
        {
            ObjectState = new CharacterObjectState();
        }

        CharacterObjectState pCharacterObjectState = ObjectState as CharacterObjectState;

        pCharacterObjectState.m_savedState = m_eState;
        // Scene objects are saved as references through Savable helpers. RestoreState resolves
        // them with the matching Get counterparts, so each save and restore pair must stay in
        // step.
        pCharacterObjectState.m_savedFollowTarget = Savable.GetTransformReference(m_cFollowTarget);
        pCharacterObjectState.m_savedLookAtTarget = Savable.GetTransformReference(m_cLookAtTarget);
        pCharacterObjectState.m_savedDistanceMovedWhileRunning = m_fDistanceMovedWhileRunning;
        pCharacterObjectState.m_savedFreefallTime = m_fFreefallTime;
        pCharacterObjectState.m_savedAirResistanceTime = m_fAirResistanceTime;
        pCharacterObjectState.m_savedInitialVelocity = m_fInitialVelocity;
        pCharacterObjectState.m_savedFreefallPosition = m_vecFreefallPosition;
        pCharacterObjectState.m_savedAirResistancePosition = m_vecAirResistancePosition;
        pCharacterObjectState.m_savedFreefallDistance = m_fFreefallDistance;
        pCharacterObjectState.m_savedFreefallDistanceTotal = m_fFreefallDistanceTotal;
        pCharacterObjectState.m_savedFreefallDistanceTotalLastFall = m_fFreefallDistanceTotalLastFall;
        pCharacterObjectState.m_savedFallForwardVelocity = m_vecFallForwardVelocity;
        pCharacterObjectState.m_savedMotionSpeed = m_fMotionSpeed;
        pCharacterObjectState.m_savedMotionVelocity = m_motionVelocity;
        pCharacterObjectState.m_savedLastShadowLuminance = fLastShadowLuminance;
        pCharacterObjectState.m_savedShadowLuminance = fShadowLuminance;
        pCharacterObjectState.m_savedHealth = m_nHealth;
        pCharacterObjectState.m_savedIgnoreDamageFrom = Savable.GetTransformListReference(m_lstIgnoreDamageFrom);
        pCharacterObjectState.m_savedFootDown = m_eFootDown;
        pCharacterObjectState.m_savedHandUp = m_eHandUp;
        pCharacterObjectState.m_savedFalling = m_bFalling;
        pCharacterObjectState.m_savedHitSides = m_bHitSides;
        pCharacterObjectState.m_savedHitAbove = m_bHitAbove;
        pCharacterObjectState.m_savedHitBelow = m_bHitBelow;
        pCharacterObjectState.m_savedCurrentFloorMaterial = m_currentFloorMaterial;
        pCharacterObjectState.m_savedBeesAttacking = m_beesAttacking;
        pCharacterObjectState.m_savedPatrolZoneSpline = Savable.GetBezierSplineGOReference(m_cPatrolZoneSpline);
        pCharacterObjectState.m_savedInitialSpline = Savable.GetBezierSplineGOReference(m_cInitialSpline);
        pCharacterObjectState.m_savedInitialSplinePosition = Savable.SaveSplinePositionState(m_cInitialSplinePosition);
        pCharacterObjectState.m_savedInitialFacingRight = m_bInitialFacingRight;
        pCharacterObjectState.m_savedStartPositionCharacter = m_vecStartPosition;
        pCharacterObjectState.m_savedJumpPad = Savable.GetJumpPadReference(m_cJumpPad);
        pCharacterObjectState.m_savedJumpPadEdge = m_eJumpPadEdge;
        pCharacterObjectState.m_savedCurDoorReference = Savable.GetDoorReference(m_cCurDoor);
        pCharacterObjectState.m_savedFollowers = Savable.GetTransformListReference(m_lstFollowers);
        pCharacterObjectState.m_savedLowerPatrolZoneMarkerIndex = m_nLowerPatrolZoneMarkerIndex;
        pCharacterObjectState.m_savedHigherPatrolZoneMarkerIndex = m_nHigherPatrolZoneMarkerIndex;
        pCharacterObjectState.m_savedHidden = m_hidden;
        pCharacterObjectState.m_savedPauseAnimator = m_bPausedAnimator;
        pCharacterObjectState.m_savedRunning = m_bRunning;
        pCharacterObjectState.m_savedSneaking = m_bSneaking;
        pCharacterObjectState.m_savedCrouching = m_bCrouching;
        // ToArray takes a snapshot, so later changes to the live collection do not alter the saved
        // copy.
        pCharacterObjectState.m_savedCharacterControllerVelocities = m_qCharacterControllerVelocities.ToArray();
        pCharacterObjectState.m_savedOnGround = m_bOnGround;
        // Facing is read from SmartSplineController's own flag rather than the character's
        // FacingRight.
        pCharacterObjectState.m_bSavedFacingRight = SmartSplineController.m_bFacingRight;
        pCharacterObjectState.m_savedPositioningOffSpline = SmartSplineController.m_bPositioningOffSpline;
        pCharacterObjectState.m_savedRotatingOffSpline = SmartSplineController.m_bRotatingOffSpline;
        pCharacterObjectState.m_savedGravityEnabled = m_bGravityEnabled;
        pCharacterObjectState.m_savedElevatorReference = Savable.GetTransformReference(m_cElevator);
        pCharacterObjectState.m_savedCargoElevatorReference = Savable.GetTransformReference(CargoElevatorTransform);
        pCharacterObjectState.m_savedIKEnabled = m_bIKEnabled;
        pCharacterObjectState.m_savedIKPositionLeftHandEnabled = m_bIKPositionLeftHandEnabled;
        pCharacterObjectState.m_savedIKPositionRightHandEnabled = m_bIKPositionRightHandEnabled;
        pCharacterObjectState.m_savedIKPositionLeftFootEnabled = m_bIKPositionLeftFootEnabled;
        pCharacterObjectState.m_savedIKPositionRightFootEnabled = m_bIKPositionRightFootEnabled;
        pCharacterObjectState.m_savedIKRotationLeftHandEnabled = m_bIKRotationLeftHandEnabled;
        pCharacterObjectState.m_savedIKRotationRightHandEnabled = m_bIKRotationRightHandEnabled;
        pCharacterObjectState.m_savedIKRotationLeftFootEnabled = m_bIKRotationLeftFootEnabled;
        pCharacterObjectState.m_savedIKRotationRightFootEnabled = m_bIKRotationRightFootEnabled;
        pCharacterObjectState.m_savedIKPositionWeightLeftHand = m_fIKPositionWeightLeftHand;
        pCharacterObjectState.m_savedIKPositionWeightRightHand = m_fIKPositionWeightRightHand;
        pCharacterObjectState.m_savedIKPositionWeightLeftFoot = m_fIKPositionWeightLeftFoot;
        pCharacterObjectState.m_savedIKPositionWeightRightFoot = m_fIKPositionWeightRightFoot;
        pCharacterObjectState.m_savedIKRotationWeightLeftHand = m_fIKRotationWeightLeftHand;
        pCharacterObjectState.m_savedIKRotationWeightRightHand = m_fIKRotationWeightRightHand;
        pCharacterObjectState.m_savedIKRotationWeightLeftFoot = m_fIKRotationWeightLeftFoot;
        pCharacterObjectState.m_savedIKRotationWeightRightFoot = m_fIKRotationWeightRightFoot;
        pCharacterObjectState.m_savedIKGoalLeftHandRefernce = Savable.GetIKTransformReference(m_cIKGoalLeftHand);
        pCharacterObjectState.m_savedIKGoalRightHandRefernce = Savable.GetIKTransformReference(m_cIKGoalRightHand);
        pCharacterObjectState.m_savedIKGoalLeftFootRefernce = Savable.GetIKTransformReference(m_cIKGoalLeftFoot);
        pCharacterObjectState.m_savedIKGoalRightFootRefernce = Savable.GetIKTransformReference(m_cIKGoalRightFoot);
        pCharacterObjectState.m_savedSplineReference = Savable.GetBezierSplineGOReference(m_cSmartSplineController.BezierSplineGO);
        pCharacterObjectState.m_savedSplinePositionState = Savable.SaveSplinePositionState(m_cSmartSplineController.m_position);
        pCharacterObjectState.m_savedIKOnWeightIncrement = m_fIKOnWeightIncrement;
        pCharacterObjectState.m_savedIKOffWeightIncrement = m_fIKOffWeightIncrement;
        pCharacterObjectState.m_savedIKWeight = m_fIKWeight;
        pCharacterObjectState.m_savedIKOnNormalisedTime = m_fIKOnNormalisedTime;
        pCharacterObjectState.m_savedIKOffNormalisedTime = m_fIKOffNormalisedTime;
        pCharacterObjectState.m_savedIKOnBlendStartNormalisedTime = m_fIKOnBlendStartNormalisedTime;
        pCharacterObjectState.m_savedIKOffBlendFinishNormalisedTime = m_fIKOffBlendFinishNormalisedTime;
        pCharacterObjectState.m_savedIKNormalisedTime = m_fIKNormalisedTime;
        pCharacterObjectState.m_savedIKTargetState = m_nIKTargetState;
        pCharacterObjectState.m_savedInCover = m_bInCover;
        pCharacterObjectState.m_savedInShadow = m_bInShadow;
		pCharacterObjectState.m_savedCanKill = CanKill;
        pCharacterObjectState.m_savedResizeCharacterControllerSizeFromCurve = m_bResizeCharacterControllerSizeFromCurve;
        pCharacterObjectState.m_savedConnectingDoorReference = Savable.GetDoorReference(ConnectingDoor);
        pCharacterObjectState.m_savedAverageVelocity = m_vecAverageVelocity;
        pCharacterObjectState.m_savedPositionInfoLastFrameState = Savable.SaveCharacterPositionInfoState(m_sPositionInfoLastFrame);
        pCharacterObjectState.m_savedPortalEnterPosition = m_portalEnterPosition;
        pCharacterObjectState.m_savedAnimatorSpeed = fSpeedAnimator;
        pCharacterObjectState.m_savedCharacterControllerState = Savable.SaveCharacterControllerState(m_cCharacterController);
        pCharacterObjectState.m_savedPositionInFollowerList = m_ePositionInFollowerList;
        pCharacterObjectState.m_savedDeactivateWhenOffScreen = m_bDeactivateWhenOffScreen;
        pCharacterObjectState.m_savedAtInitialPosition = m_bAtInitialPosition;
        pCharacterObjectState.m_nSavedShadowZoneReference = Savable.GetShadowZoneReference(m_cShadowZone);
        pCharacterObjectState.m_vecSavedColliderHitWallPoint = m_vecColliderHitWallPoint;

        // A null saved state marks "no death plane effect". RestoreState then skips restoring the
        // effect.
        if (m_cDeathPlaneEffect != null)
        {
            pCharacterObjectState.m_savedDeathPlaneEffectState = Savable.SaveDeathPlaneEventState(m_cDeathPlaneEffect);
        }
        else
        {
            pCharacterObjectState.m_savedDeathPlaneEffectState = null;
        }

        pCharacterObjectState.m_savedJAWMatchActive = m_bJAWMatchActive;
        pCharacterObjectState.m_savedJAWMatchTarget = m_eJAWMatchTarget;
        pCharacterObjectState.m_savedTargetPosition = m_vecTargetPosition;
        pCharacterObjectState.m_bSavedJAWTMActive = m_bJAWTMActive;
        pCharacterObjectState.m_fSavedJAWTMScale = m_fJAWTMScale;
        pCharacterObjectState.m_bSavedWillFall = m_bWillFall;
        pCharacterObjectState.m_quatSavedGenerateBloodSplatterWithRoation = m_quatGenerateBloodSplatterWithRoation;
        pCharacterObjectState.m_vecSavedImpusleToApplyToRagdoll = m_vecImpusleToApplyToRagdoll;

        // When a ragdoll is instantiated, its pose is saved, plus the ragdoll component's state if
        // the component is present. Otherwise neutral values and a null component state are
        // stored, with the flag set to false.
        if (m_instantiatedRagdoll != null)
        {
            pCharacterObjectState.m_bSavedCharacterIsRagdoll = true;
            pCharacterObjectState.m_vecSavedRagdollPosition = m_instantiatedRagdoll.position;
            pCharacterObjectState.m_quatSavedRagdollRotation = m_instantiatedRagdoll.rotation;

            if (m_cCharacterRagdoll != null)
            {
                pCharacterObjectState.m_cSavedCharacterRagdollState = Savable.SaveCharacterRagdollState(m_cCharacterRagdoll);
            }
        }
        else
        {
            pCharacterObjectState.m_bSavedCharacterIsRagdoll = false;
            pCharacterObjectState.m_vecSavedRagdollPosition = Vector3.zero;
            pCharacterObjectState.m_quatSavedRagdollRotation = Quaternion.identity;
            pCharacterObjectState.m_cSavedCharacterRagdollState = null;
        }

        pCharacterObjectState.m_bSavedCanBeShotBySlig = m_bCanBeShotBySlig;
        pCharacterObjectState.m_bSavedFellThroughTrapdoor = m_bFellThroughTrapdoor;
        pCharacterObjectState.m_bSavedDiedFromDeathPlane = m_bDiedFromDeathPlane;
        pCharacterObjectState.m_bSavedRagdollZapped = m_bRagdollZapped;
        pCharacterObjectState.m_nSavedLiftHitTransform = Savable.GetTransformReference(m_cLiftHitTransform);
        pCharacterObjectState.m_bSavedMustBeDeadToRagdoll = m_bMustBeDeadToRagdoll;
        pCharacterObjectState.m_bSavedJumpFallCheck = m_bJumpFallCheck;
        pCharacterObjectState.m_vecSavedLastLiftPosition = mLastLiftPosition;
        pCharacterObjectState.m_bSavedSplineBoundSearchEnabled = this.SmartSplineController.m_bAutomaticBoundSearchEnabled;

        // The gate reference is written only when a gate is set.
        if (m_cDeathZapElectricGate != null)
        {
            pCharacterObjectState.m_nSavedDeathZapElectricGateTransform = Savable.GetTransformReference(m_cDeathZapElectricGate.transform);
        }


        // Call this last because the object state may get overwritten and this might not be the correct version.
        base.StoreState();

        // The method returns true on every path.
        return true;
    }

    //--------------------
	/// <summary>
	/// Restores the character state.
	/// </summary>
    public override void RestoreState(bool bForceRestore = false)
    {
        // The cast result is used below without a check, so ObjectState must already hold a
        // CharacterObjectState.
        CharacterObjectState pCharacterObjectState = ObjectState as CharacterObjectState;

        // The upper-body control is reset before the early-out check, so it happens even when
        // nothing else is restored.
        if (m_cUpperBodyControl != null)
        {
            m_cUpperBodyControl.Reset();
        }

        // A restore that is not forced is skipped for a character that resets on level load and
        // was alive when saved. Example: a saved health of 0 fails the last test, so that
        // character is still restored.
        if (bForceRestore == false && WillResetOnLevelLoad() && pCharacterObjectState.m_savedHealth > 0)
        {
            return;
        }

        // Call this first in case the call overwrites the state values.
        base.RestoreState(bForceRestore);

        // These few values are read right after the base call, ahead of the ragdoll rebuild below.
        m_cLiftHitTransform = Savable.GetTransform(pCharacterObjectState.m_nSavedLiftHitTransform);
        m_quatGenerateBloodSplatterWithRoation = pCharacterObjectState.m_quatSavedGenerateBloodSplatterWithRoation;
        m_vecImpusleToApplyToRagdoll = pCharacterObjectState.m_vecSavedImpusleToApplyToRagdoll;

        // A saved ragdoll either moves the existing instance or instantiates the m_ragdoll prefab
        // at the saved pose. ReInitAfterRestore runs before the saved component state is applied.
        if (pCharacterObjectState.m_bSavedCharacterIsRagdoll == true)
        {
            if (m_instantiatedRagdoll == null)
            {
                m_instantiatedRagdoll = (Transform)Instantiate(m_ragdoll, pCharacterObjectState.m_vecSavedRagdollPosition, pCharacterObjectState.m_quatSavedRagdollRotation);
            }
            else
            {
                m_instantiatedRagdoll.position = pCharacterObjectState.m_vecSavedRagdollPosition;
                m_instantiatedRagdoll.rotation = pCharacterObjectState.m_quatSavedRagdollRotation;
            }

            m_cCharacterRagdoll = m_instantiatedRagdoll.GetComponent<CharacterRagdoll>();

            if (m_cCharacterRagdoll != null)
            {
                m_cCharacterRagdoll.ReInitAfterRestore();

                Savable.RestoreCharacterRagdollState(pCharacterObjectState.m_cSavedCharacterRagdollState, ref m_cCharacterRagdoll);
            }
        }
        else
        {
            // With no saved ragdoll, any live one is destroyed and the component reference
            // dropped, so blood splatters go back to the chest bone.
            if (m_instantiatedRagdoll != null)
            {
                Destroy(m_instantiatedRagdoll.gameObject);
                m_cCharacterRagdoll = null;
            }
        }

        // The speed is always stored in the field, but it is pushed to the Animator's "fSpeed"
        // parameter only while the character is Active.
        m_fSpeedAnimator = pCharacterObjectState.m_savedAnimatorSpeed;

        if (Active == true)
        {
            m_cAnimator.SetFloat("fSpeed", m_fSpeedAnimator);
        }

        m_eState = pCharacterObjectState.m_savedState;
        m_cFollowTarget = Savable.GetTransform(pCharacterObjectState.m_savedFollowTarget);
        m_cLookAtTarget = Savable.GetTransform(pCharacterObjectState.m_savedLookAtTarget);
        m_fDistanceMovedWhileRunning = pCharacterObjectState.m_savedDistanceMovedWhileRunning;
        m_fFreefallTime = pCharacterObjectState.m_savedFreefallTime;
        m_fAirResistanceTime = pCharacterObjectState.m_savedAirResistanceTime;
        m_fInitialVelocity = pCharacterObjectState.m_savedInitialVelocity;
        m_vecFreefallPosition = pCharacterObjectState.m_savedFreefallPosition;
        m_vecAirResistancePosition = pCharacterObjectState.m_savedAirResistancePosition;
        m_fFreefallDistance = pCharacterObjectState.m_savedFreefallDistance;
        m_fFreefallDistanceTotal = pCharacterObjectState.m_savedFreefallDistanceTotal;
        m_fFreefallDistanceTotalLastFall = pCharacterObjectState.m_savedFreefallDistanceTotalLastFall;
        m_vecFallForwardVelocity = pCharacterObjectState.m_savedFallForwardVelocity;
        m_fMotionSpeed = pCharacterObjectState.m_savedMotionSpeed;
        m_motionVelocity = pCharacterObjectState.m_savedMotionVelocity;
        fLastShadowLuminance = pCharacterObjectState.m_savedLastShadowLuminance;
        fShadowLuminance = pCharacterObjectState.m_savedShadowLuminance;
        m_nHealth = pCharacterObjectState.m_savedHealth;
        m_lstIgnoreDamageFrom = Savable.GetTransformList(pCharacterObjectState.m_savedIgnoreDamageFrom);
        m_eFootDown = pCharacterObjectState.m_savedFootDown;

        // The saved foot enum is mapped back to the matching foot object. Any value other than
        // Left or Right leaves m_currentFootDown unchanged.
        switch (m_eFootDown)
        {
            case Foot.Left:
                m_currentFootDown = m_leftFoot;
                break;

            case Foot.Right:
                m_currentFootDown = m_rightFoot;
                break;
        }

        m_eHandUp = pCharacterObjectState.m_savedHandUp;
        m_bFalling = pCharacterObjectState.m_savedFalling;
        m_bHitSides = pCharacterObjectState.m_savedHitSides;
        m_bHitAbove = pCharacterObjectState.m_savedHitAbove;
        m_bHitBelow = pCharacterObjectState.m_savedHitBelow;
        m_currentFloorMaterial = pCharacterObjectState.m_savedCurrentFloorMaterial;
        m_beesAttacking = pCharacterObjectState.m_savedBeesAttacking;
        m_cPatrolZoneSpline = Savable.GetBezierSplineGO(pCharacterObjectState.m_savedPatrolZoneSpline);
        m_cInitialSpline = Savable.GetBezierSplineGO(pCharacterObjectState.m_savedInitialSpline);
        Savable.RestoreSplinePositionState(pCharacterObjectState.m_savedInitialSplinePosition, ref m_cInitialSplinePosition);
        m_bInitialFacingRight = pCharacterObjectState.m_savedInitialFacingRight;
        m_vecStartPosition = pCharacterObjectState.m_savedStartPositionCharacter;
        m_cJumpPad = Savable.GetJumpPad(pCharacterObjectState.m_savedJumpPad);
        m_eJumpPadEdge = pCharacterObjectState.m_savedJumpPadEdge;
        m_cCurDoor = Savable.GetDoor(pCharacterObjectState.m_savedCurDoorReference);
        m_lstFollowers = Savable.GetTransformList(pCharacterObjectState.m_savedFollowers);
        m_nLowerPatrolZoneMarkerIndex = pCharacterObjectState.m_savedLowerPatrolZoneMarkerIndex;
        m_nHigherPatrolZoneMarkerIndex = pCharacterObjectState.m_savedHigherPatrolZoneMarkerIndex;
        // These two values are assigned through properties rather than the backing fields used in
        // StoreState.
        hidden = pCharacterObjectState.m_savedHidden;
        PauseAnimator = pCharacterObjectState.m_savedPauseAnimator;
        m_bRunning = pCharacterObjectState.m_savedRunning;
        m_bSneaking = pCharacterObjectState.m_savedSneaking;
        m_bCrouching = pCharacterObjectState.m_savedCrouching;

        // The collection is rebuilt in the saved order rather than merged with its current
        // contents.
        m_qCharacterControllerVelocities.Clear();

        foreach (Vector3 vel in pCharacterObjectState.m_savedCharacterControllerVelocities)
        {
            m_qCharacterControllerVelocities.Add(vel);
        }

        m_bOnGround = pCharacterObjectState.m_savedOnGround;

        // While off the patrol zone spline we also need to restore the y direction since off-spline the character doesn't rotate to face forward along the spline.
        SmartSplineController.m_bFacingRight = pCharacterObjectState.m_bSavedFacingRight;
        SmartSplineController.m_bPositioningOffSpline = pCharacterObjectState.m_savedPositioningOffSpline;
        SmartSplineController.m_bRotatingOffSpline = pCharacterObjectState.m_savedRotatingOffSpline;

        m_bGravityEnabled = pCharacterObjectState.m_savedGravityEnabled;
        m_cElevator = Savable.GetTransform(pCharacterObjectState.m_savedElevatorReference);
        CargoElevatorTransform = Savable.GetTransform(pCharacterObjectState.m_savedCargoElevatorReference);

        m_bIKEnabled = pCharacterObjectState.m_savedIKEnabled;
        m_bIKPositionLeftHandEnabled = pCharacterObjectState.m_savedIKPositionLeftHandEnabled;
        m_bIKPositionRightHandEnabled = pCharacterObjectState.m_savedIKPositionRightHandEnabled;
        m_bIKPositionLeftFootEnabled = pCharacterObjectState.m_savedIKPositionLeftFootEnabled;
        m_bIKPositionRightFootEnabled = pCharacterObjectState.m_savedIKPositionRightFootEnabled;
        m_bIKRotationLeftHandEnabled = pCharacterObjectState.m_savedIKRotationLeftHandEnabled;
        m_bIKRotationRightHandEnabled = pCharacterObjectState.m_savedIKRotationRightHandEnabled;
        m_bIKRotationLeftFootEnabled = pCharacterObjectState.m_savedIKRotationLeftFootEnabled;
        m_bIKRotationRightFootEnabled = pCharacterObjectState.m_savedIKRotationRightFootEnabled;
        m_fIKPositionWeightLeftHand = pCharacterObjectState.m_savedIKPositionWeightLeftHand;
        m_fIKPositionWeightRightHand = pCharacterObjectState.m_savedIKPositionWeightRightHand;
        m_fIKPositionWeightLeftFoot = pCharacterObjectState.m_savedIKPositionWeightLeftFoot;
        m_fIKPositionWeightRightFoot = pCharacterObjectState.m_savedIKPositionWeightRightFoot;
        m_fIKRotationWeightLeftHand = pCharacterObjectState.m_savedIKRotationWeightLeftHand;
        m_fIKRotationWeightRightHand = pCharacterObjectState.m_savedIKRotationWeightRightHand;
        m_fIKRotationWeightLeftFoot = pCharacterObjectState.m_savedIKRotationWeightLeftFoot;
        m_fIKRotationWeightRightFoot = pCharacterObjectState.m_savedIKRotationWeightRightFoot;
        m_cIKGoalLeftHand = Savable.GetIKTransform(pCharacterObjectState.m_savedIKGoalLeftHandRefernce);
        m_cIKGoalRightHand = Savable.GetIKTransform(pCharacterObjectState.m_savedIKGoalRightHandRefernce);
        m_cIKGoalLeftFoot = Savable.GetIKTransform(pCharacterObjectState.m_savedIKGoalLeftFootRefernce);
        m_cIKGoalRightFoot = Savable.GetIKTransform(pCharacterObjectState.m_savedIKGoalRightFootRefernce);
        // The spline must be assigned before its position is restored, and the bounds are
        // recalculated only after both are set.
        m_cSmartSplineController.BezierSplineGO = Savable.GetBezierSplineGO(pCharacterObjectState.m_savedSplineReference);
        Savable.RestoreSplinePositionState(pCharacterObjectState.m_savedSplinePositionState, ref m_cSmartSplineController.m_position);
        // At this point, we've got a new spline, so some of the cached values (such as bounds) may be invalid. Recalculate.
        UpdateSmartSplineControllerAABB();
        m_fIKOnWeightIncrement = pCharacterObjectState.m_savedIKOnWeightIncrement;
        m_fIKOffWeightIncrement = pCharacterObjectState.m_savedIKOffWeightIncrement;
        m_fIKWeight = pCharacterObjectState.m_savedIKWeight;
        m_fIKOnNormalisedTime = pCharacterObjectState.m_savedIKOnNormalisedTime;
        m_fIKOffNormalisedTime = pCharacterObjectState.m_savedIKOffNormalisedTime;
        m_fIKOnBlendStartNormalisedTime = pCharacterObjectState.m_savedIKOnBlendStartNormalisedTime;
        m_fIKOffBlendFinishNormalisedTime = pCharacterObjectState.m_savedIKOffBlendFinishNormalisedTime;
        m_fIKNormalisedTime = pCharacterObjectState.m_savedIKNormalisedTime;
        m_nIKTargetState = pCharacterObjectState.m_savedIKTargetState;

        m_ePositionInFollowerList = pCharacterObjectState.m_savedPositionInFollowerList;
        m_bInCover = pCharacterObjectState.m_savedInCover;
        m_bInShadow = pCharacterObjectState.m_savedInShadow;
		CanKill = pCharacterObjectState.m_savedCanKill;
        m_bResizeCharacterControllerSizeFromCurve = pCharacterObjectState.m_savedResizeCharacterControllerSizeFromCurve;
        ConnectingDoor = Savable.GetDoor(pCharacterObjectState.m_savedConnectingDoorReference);
        m_vecAverageVelocity = pCharacterObjectState.m_savedAverageVelocity;
        Savable.RestoreCharacterPositionInfoState(pCharacterObjectState.m_savedPositionInfoLastFrameState, ref m_sPositionInfoLastFrame);
        m_portalEnterPosition = pCharacterObjectState.m_savedPortalEnterPosition;
        Savable.RestoreCharacterControllerState(pCharacterObjectState.m_savedCharacterControllerState, ref m_cCharacterController);
        // The shrivel flag is not part of the saved state and always comes back false.
        m_bShrivel = false;
        m_bDeactivateWhenOffScreen = pCharacterObjectState.m_savedDeactivateWhenOffScreen;
        m_bAtInitialPosition = pCharacterObjectState.m_savedAtInitialPosition;

        // When no death plane state was saved, m_cDeathPlaneEffect keeps its current value.
        if (pCharacterObjectState.m_savedDeathPlaneEffectState != null)
        {
            Savable.RestoreDeathPlaneEventState(pCharacterObjectState.m_savedDeathPlaneEffectState, ref m_cDeathPlaneEffect);
        }

        m_bJAWMatchActive = pCharacterObjectState.m_savedJAWMatchActive;
        m_eJAWMatchTarget = pCharacterObjectState.m_savedJAWMatchTarget;
        m_vecTargetPosition = pCharacterObjectState.m_savedTargetPosition;
        m_bJAWTMActive = pCharacterObjectState.m_bSavedJAWTMActive;
        m_fJAWTMScale = pCharacterObjectState.m_fSavedJAWTMScale;
        m_bWillFall = pCharacterObjectState.m_bSavedWillFall;
        m_cShadowZone = Savable.GetShadowZone(pCharacterObjectState.m_nSavedShadowZoneReference);
        m_bCanBeShotBySlig = pCharacterObjectState.m_bSavedCanBeShotBySlig;
        m_bFellThroughTrapdoor = pCharacterObjectState.m_bSavedFellThroughTrapdoor;
        m_bDiedFromDeathPlane = pCharacterObjectState.m_bSavedDiedFromDeathPlane;
        m_bRagdollZapped = pCharacterObjectState.m_bSavedRagdollZapped;
        m_vecColliderHitWallPoint = pCharacterObjectState.m_vecSavedColliderHitWallPoint;
        m_bMustBeDeadToRagdoll = pCharacterObjectState.m_bSavedMustBeDeadToRagdoll;
        m_bJumpFallCheck = pCharacterObjectState.m_bSavedJumpFallCheck;
        mLastLiftPosition = pCharacterObjectState.m_vecSavedLastLiftPosition;
        this.SmartSplineController.m_bAutomaticBoundSearchEnabled = pCharacterObjectState.m_bSavedSplineBoundSearchEnabled;

        // If the saved reference resolves to no transform, m_cDeathZapElectricGate keeps its
        // current value.
        Transform cElectricGateTransform = Savable.GetTransform(pCharacterObjectState.m_nSavedDeathZapElectricGateTransform);

        if (cElectricGateTransform != null)
        {
            m_cDeathZapElectricGate = cElectricGateTransform.GetComponent<ElectricGate>();
        }

        // Stops the character remaining upside down in ragdoll after restoring state.
        Animator.feetPivotActive = 0.0f;

        // These two flags are not saved and are always cleared, whether or not a ragdoll was
        // rebuilt above.
        m_bRagdoll = false;
        m_bSpawningGibs = false;
    }

	//----------------
	/// <summary>
	/// Updates the character state.
	/// </summary>
	/// <returns>True if the state is updated.</returns>
	public override bool UpdateState()
	{
		// Updating is the same as storing afresh, so it carries StoreState's result, which is
		// always true.
		return StoreState();}
	#endregion JAWStateDriven Member Functions
	#endregion Wwise

    public bool CheckForObstacle()
    {
        // This convenience overload discards the distance that the out-parameter version reports.
        float fObstacleDistance;
        return CheckForObstacle(out fObstacleDistance);
    }
}
