/*
 * Gives the player character Abe its helper routines. These cover possession queries, turning off
 * collision with one floor collider for a while, and choosing the next state-machine state for
 * idle, turn, elevator, post-possession and knockback cases. They also stop chanting, build the
 * object held in the right hand, map AnimatorFlag values onto Animator parameters, decide whether
 * a hit is survived, and switch invulnerability. Shared state ties the methods together.
 * m_cIgnoredCollider is written by the two floor-ignore methods and read back by
 * RestoreIgnoredCollider. m_cPossessedTarget backs both possession properties. SetAnimatorFlag
 * clears every named bool parameter before it sets a new one, unless the caller asks it not to.
 */
using UnityEngine;

public partial class Abe : ControllableCharacter, AIMessageDamage
{
    /// <summary>
    /// Posts a Speaking event to the EventEar singleton and passes Abe's transform along with it.
    /// </summary>
    private void Speak()
    {
        EventEar.GetInstance().PostEvent(EventEar.Event.Speaking, this.transform);
    }

    /// <summary>
    /// Returns the Slig on the possessed target only while that target has a Character component
    /// that is not dead, and null otherwise. It is also null when the target is a living Character
    /// with no Slig component.
    /// </summary>
    public Slig PossessedSlig
    {
        get
        {
            // With no possessed target, the property falls straight through to null.
            if (m_cPossessedTarget != null)
            {
                Character possessedSlig = m_cPossessedTarget.GetComponent<Character>();
                if (possessedSlig != null && !possessedSlig.Dead)
                {
                    return possessedSlig.GetComponent<Slig>();
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Runs the same living-Character test as PossessedSlig but does not require a Slig component,
    /// so it can be true while PossessedSlig is null.
    /// </summary>
    public bool IsPossessing
    {
        get
        {
            if (m_cPossessedTarget != null)
            {
                Character possessedSlig = m_cPossessedTarget.GetComponent<Character>();
                if (possessedSlig != null && !possessedSlig.Dead)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Casts a ray straight down from half the controller height above JumpPad, over one full
    /// controller height, so it probes from half a height above to half a height below JumpPad's
    /// position. With height 2 the ray spans y+1 to y-1 around JumpPad. The first floor-layer
    /// collider it hits stops colliding with Abe's controller.
    /// </summary>
    private void IgnoreHangFloorCollision()
    {
        RaycastHit hitInfo;

        // CHECK BOVE
        Vector3 vPos = JumpPad.transform.position;
        vPos.y += m_cCharacterController.height * 0.5f;

        if (Physics.Raycast(vPos, -Vector3.up, out hitInfo, (float)m_cCharacterController.height, PhysicsMasks.FloorLayerMask))
        {
            // Only one ignored collider is remembered, so a later call replaces this one in
            // m_cIgnoredCollider, and RestoreIgnoredCollider re-enables only the last one stored.
            m_cIgnoredCollider = hitInfo.collider;
            Physics.IgnoreCollision(m_cCharacterController, m_cIgnoredCollider, true);
        }
    }

    /// <summary>
    /// Does the same half-height-up, full-height-down floor probe as IgnoreHangFloorCollision, but
    /// it starts from Abe's own position instead of JumpPad's. When the ray hits nothing, the
    /// stored collider is left as it was.
    /// </summary>
    public void IgnoreHatchFloorCollider()
    {
        RaycastHit hitInfo;

        // CHECK BOVE
        Vector3 vPos = this.transform.position;
        vPos.y += m_cCharacterController.height * 0.5f;

        if (Physics.Raycast(vPos, -Vector3.up, out hitInfo, (float)m_cCharacterController.height, PhysicsMasks.FloorLayerMask))
        {
            m_cIgnoredCollider = hitInfo.collider;
            Physics.IgnoreCollision(m_cCharacterController, m_cIgnoredCollider, true);
        }
    }

    /// <summary>
    /// Turns collision back on between the controller and the collider stored by either ignore
    /// method, then forgets that collider.
    /// </summary>
    private void RestoreIgnoredCollider()
    {
        Physics.IgnoreCollision(m_cCharacterController, m_cIgnoredCollider, false);
        m_cIgnoredCollider = null;
    }

    /// <summary>
    /// Checks in priority order. Teetering wins over crouching, so a crouching Abe still goes to
    /// AbeTeeter when CanTeeter is true. Otherwise a crouching Abe goes to AbeCrouched, and any
    /// other case goes to AbeIdle.
    /// </summary>
    private void GoToIdle()
    {
        if (CanTeeter())
        {
            SetState(JAWStateMachine.SMStates.AbeTeeter);
        }
        else if (m_bCrouching)
        {
            SetState(JAWStateMachine.SMStates.AbeCrouched);
        }
        else
        {
            SetState(JAWStateMachine.SMStates.AbeIdle);
        }
    }

    /// <summary>
    /// Picks the turn state for the current stance. Sneaking is checked before crouching, so when
    /// both flags are set the sneak turn is used.
    /// </summary>
    private void GoToTurn()
    {
        if (m_bSneaking)
        {
            SetState(JAWStateMachine.SMStates.AbeSneakTurn);
        }
        else if (m_bCrouching)
        {
            SetState(JAWStateMachine.SMStates.AbeCrouchedTurn);
        }
        else
        {
            SetState(JAWStateMachine.SMStates.AbeTurn);
        }
    }

    public void GoToTrip()
    {
        SetState(JAWStateMachine.SMStates.AbeTrip);
    }

    /// <summary>
    /// Reads the type from m_cElevator's Elevator component and picks the left or right entry state
    /// from the spline controller's facing. Passing bReinit as true routes the same state through
    /// ReInitStateMachine instead of SetState. A type that is neither Electric nor Pulley matches
    /// no case and leaves the state unchanged.
    /// </summary>
    public void GoToElevator(bool bReinit = false)
    {
        Elevator cElevator = m_cElevator.GetComponent<Elevator>();

        Elevator.Types eType = cElevator.Type;

        switch (eType)
        {
            // For Electrical
            case Elevator.Types.Electric:

                // For example, Electric facing left with bReinit false gives
                // SetState(AbeToElectricElevatorLeft).
                if (bReinit == false)
                {
                    if (m_cSmartSplineController.FacingRight == true)
                    {
                        SetState(JAWStateMachine.SMStates.AbeToElectricElevatorRight);
                    }
                    else
                    {
                        SetState(JAWStateMachine.SMStates.AbeToElectricElevatorLeft);
                    }
                }
                else
                {
                    if (m_cSmartSplineController.FacingRight == true)
                    {
                        ReInitStateMachine(JAWStateMachine.SMStates.AbeToElectricElevatorRight);
                    }
                    else
                    {
                        ReInitStateMachine(JAWStateMachine.SMStates.AbeToElectricElevatorLeft);
                    }
                }

                break;

            // For Pulley
            case Elevator.Types.Pulley:

                // The Pulley branch mirrors the Electric branch exactly, using the pulley entry
                // states.
                if (bReinit == false)
                {
                    if (m_cSmartSplineController.FacingRight == true)
                    {
                        SetState(JAWStateMachine.SMStates.AbeToPulleyElevatorRight);
                    }
                    else
                    {
                        SetState(JAWStateMachine.SMStates.AbeToPulleyElevatorLeft);
                    }
                }
                else
                {
                    if (m_cSmartSplineController.FacingRight == true)
                    {
                        ReInitStateMachine(JAWStateMachine.SMStates.AbeToPulleyElevatorRight);
                    }
                    else
                    {
                        ReInitStateMachine(JAWStateMachine.SMStates.AbeToPulleyElevatorLeft);
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Lets the chant particle object fade out if it carries a ParticleSystemFadeAndDestroy
    /// component, unparents it, and drops Abe's reference to it. The garbage-collect request at the
    /// end runs on every call, even when there were no particles.
    /// </summary>
    private void DestroyChantParticles()
    {
        if (m_cChantParticles != null)
        {
            ParticleSystemFadeAndDestroy cParticle = m_cChantParticles.GetComponent<ParticleSystemFadeAndDestroy>();
            if (cParticle != null)
            {
                cParticle.FadeOut();
            }

            // Setting parent to null moves the particles to the scene root, so they stop following
            // Abe while they fade.
            m_cChantParticles.transform.parent = null;
            m_cChantParticles = null;
        }

        App.getInstance().GarbageCollect();
    }

    /// <summary>
    /// Prepares the object Abe holds in his right hand. With pickups left, the level's PickUpType
    /// picks the prefab (grenade, meat or rock); with none left, the coin prefab is used. A new
    /// instance is made only when mPickUp is empty, and it then gets a fresh save ID.
    /// </summary>
    private void InitProjectile()
    {
        Transform cPickupPrefab = null;

        // NumPickUps of 0 skips the switch and falls to the coin prefab; any positive count uses
        // the level's pickup type.
        if (NumPickUps > 0)
        {
            switch (LevelSettings.getInstance().PickUpType)
            {
                case ePickUpType.Grenade:
                    cPickupPrefab = GameSettings.getInstance().m_GrenadePrefab;
                    break;

                case ePickUpType.Meat:
                    cPickupPrefab = GameSettings.getInstance().m_MeatPrefab;
                    break;

                case ePickUpType.Rock:
                    cPickupPrefab = GameSettings.getInstance().m_RockPrefab;
                    break;
            }
        }
        else
        {
            cPickupPrefab = GameSettings.getInstance().m_CoinPrefab;
        }
        // When a pickup is already held, the prefab chosen above is not used and the existing
        // object is simply re-initialised below.
        if (mPickUp == null)
        {
            Transform newPickup = (Transform)Object.Instantiate(cPickupPrefab, this.transform.position, Quaternion.identity);
            mPickUp = newPickup.GetComponent<PickUp>();
            newPickup.GetComponent<Savable>().ID = Savable.generateNewSaveID();
        }
        // Re-checked because GetComponent can return null when the instantiated prefab has no
        // PickUp component.
        if (mPickUp != null)
        {
            mPickUp.Init(false, 1, Vector3.zero);
            // Parents the pickup to the right hand and zeroes its local position so it sits
            // exactly at the hand's origin.
            mPickUp.transform.parent = m_RightHand;
            mPickUp.transform.localPosition = Vector3.zero;
            // Gravity is switched off so the physics simulation does not pull the held object out
            // of the hand while it is parented.
            mPickUp.rigidbody.useGravity = false;
        }
    }

    /// <summary>
    /// Remembers the ring pull Abe is currently in range of, replacing any earlier one.
    /// </summary>
    public void RingPullInRange(RingPull cRingPull)
    {
        m_cRingPull = cRingPull;
    }

    /// <summary>
    /// Clears the stored ring pull no matter which ring pull went out of range.
    /// </summary>
    public void RingPullOutRange()
    {
        m_cRingPull = null;
    }

    /// <summary>
    /// Ignored entirely once Abe is dead. Otherwise it stores the post-possession wait time and
    /// then enters the post-possession state for a Slig or a chime bell. Any other target type
    /// stores the wait time but leaves the state unchanged.
    /// </summary>
    public void PossessionEnded(float fWaitTime, PossessionTargetType eType)
    {
        if (Dead == true)
            return;

        m_fPostPossessionWaitTime = fWaitTime;

        switch (eType)
        {
            case ControllableCharacter.PossessionTargetType.Slig:
                SetState(JAWStateMachine.SMStates.AbePostPossession);
                break;

            case ControllableCharacter.PossessionTargetType.ChimeBell:
                SetState(JAWStateMachine.SMStates.AbePostPossessionChimeBell);
                break;
        }
    }

    /// <summary>
    /// Cancels chanting as soon as Abe is dead, knocked over or off the ground. It stops the chant
    /// loop sound, resets the chant voice volume, fades the particles and ends the bird ring.
    /// Nothing records that chanting has already stopped, so each call made while the condition
    /// holds repeats all four steps.
    /// </summary>
    private void CheckIfChantingEnded()
    {
        if (Dead || m_bKnockedOver || !m_bOnGround)
        {
            AkSoundEngine.PostEvent("Stop_Abe_Chant_Loop", this.gameObject);
            AkSoundEngine.PostEvent("Reset_Voice_Volume_abe_chant", this.gameObject);
            DestroyChantParticles();
            m_birdRingControl.EndRing();
        }
    }

    /// <summary>
    /// Has no effect on a dead Abe. Otherwise it sets the knocked-over flag and restarts the state
    /// machine in a fall. Abe falls backward when he is facing the scrab and forward when the scrab
    /// is behind him.
    /// </summary>
    public void KnockedBackByScrab(Transform cScrab)
    {
        if (Dead == false)
        {
            // m_bKnockedOver is set before the state change, and CheckIfChantingEnded treats this
            // flag as a reason to stop chanting.
            m_bKnockedOver = true;

            if (IsFacing(cScrab))
            {
                ReInitStateMachine(JAWStateMachine.SMStates.AbeExplosionFallBackward);
            }
            else
            {
                ReInitStateMachine(JAWStateMachine.SMStates.AbeExplosionFallForward);
            }
        }
    }

    /// <summary>
    /// Builds the spline tangent at Abe's current spline parameter T, normalised to length 1 and
    /// scaled by FallInwardsMultiplier. It follows the tangent when Abe faces right and the
    /// opposite direction when he faces left. With a multiplier of 3 and Abe facing left, the
    /// result has length 3 and points against the tangent.
    /// </summary>
    private Vector3 FallInwardVelocity
    {
        get
        {

            if (FacingRight)
                return m_cSmartSplineController.BezierSplineGO.CalculateTangent(m_cSmartSplineController.m_position.T).normalized * FallInwardsMultiplier;
            else
                return m_cSmartSplineController.BezierSplineGO.CalculateTangent(m_cSmartSplineController.m_position.T).normalized * -1.0f * FallInwardsMultiplier;
        }
    }

    // SET ABE'S ANIMATOR FLAGS
    private void SetAnimatorFlag(AnimatorFlag eAnimatorFlag, bool m_bClearAnimatorFlags = true)
    {
        // By default, every bool named in m_astrAnimatorFlags is reset to false first, so only the
        // new flag is active. Pass false to keep earlier bools set.
        if (m_bClearAnimatorFlags == true)
        {
            ClearAnimatorFlags();
        }

        // Each case passes the enum member's own name as the Animator parameter, so every
        // AnimatorFlag name has to match a parameter in the Animator controller exactly. Most
        // cases fire a trigger; bAim and bAimIdle set a bool instead.
        switch (eAnimatorFlag)
        {
            /////////////////////////////////////////////
            #region SWITCH ANIMATOR FLAGS

            case AnimatorFlag.tFromSidewaysDoor:
                m_cAnimator.SetTrigger(AnimatorFlag.tFromSidewaysDoor.ToString());
                break;

            case AnimatorFlag.tSneakTurn:
                m_cAnimator.SetTrigger(AnimatorFlag.tSneakTurn.ToString());
                break;

            case AnimatorFlag.tTeeter:
                m_cAnimator.SetTrigger(AnimatorFlag.tTeeter.ToString());
                break;

            case AnimatorFlag.tHatchLeft:
                m_cAnimator.SetTrigger(AnimatorFlag.tHatchLeft.ToString());
                break;

            case AnimatorFlag.tHatchRight:
                m_cAnimator.SetTrigger(AnimatorFlag.tHatchRight.ToString());
                break;

            #endregion
            /////////////////////////////////////////////
            #region MOVEMENT ANIMATOR FLAGS

            case AnimatorFlag.tIdle:
                m_cAnimator.SetTrigger(AnimatorFlag.tIdle.ToString());
                break;

            case AnimatorFlag.tIdleSneak:
                m_cAnimator.SetTrigger(AnimatorFlag.tIdleSneak.ToString());
                break;

            case AnimatorFlag.tMovement:
                m_cAnimator.SetTrigger(AnimatorFlag.tMovement.ToString());
                break;

            case AnimatorFlag.tTurn:
                m_cAnimator.SetTrigger(AnimatorFlag.tTurn.ToString());
                break;

            case AnimatorFlag.tToCrouch:
                m_cAnimator.SetTrigger(AnimatorFlag.tToCrouch.ToString());
                break;

            case AnimatorFlag.tCrouchedTurn:
                m_cAnimator.SetTrigger(AnimatorFlag.tCrouchedTurn.ToString());
                break;

            case AnimatorFlag.tFromCrouch:
                m_cAnimator.SetTrigger(AnimatorFlag.tFromCrouch.ToString());
                break;

            case AnimatorFlag.tHitWall:
                m_cAnimator.SetTrigger(AnimatorFlag.tHitWall.ToString());
                break;

            case AnimatorFlag.tPushWall:
                m_cAnimator.SetTrigger(AnimatorFlag.tPushWall.ToString());
                break;

            case AnimatorFlag.tPushWallStop:
                m_cAnimator.SetTrigger(AnimatorFlag.tPushWallStop.ToString());
                break;

            case AnimatorFlag.tToRoll:
                m_cAnimator.SetTrigger(AnimatorFlag.tToRoll.ToString());
                break;

            case AnimatorFlag.tRollBoost:
                m_cAnimator.SetTrigger(AnimatorFlag.tRollBoost.ToString());
                break;

            case AnimatorFlag.tFromRoll:
                m_cAnimator.SetTrigger(AnimatorFlag.tFromRoll.ToString());
                break;

            case AnimatorFlag.tRollToRun:
                m_cAnimator.SetTrigger(AnimatorFlag.tRollToRun.ToString());
                break;

            case AnimatorFlag.tRunToRoll:
                m_cAnimator.SetTrigger(AnimatorFlag.tRunToRoll.ToString());
                break;

            case AnimatorFlag.tRollLeap:
                m_cAnimator.SetTrigger(AnimatorFlag.tRollLeap.ToString());
                break;

            case AnimatorFlag.tSkidStart:
                m_cAnimator.SetTrigger(AnimatorFlag.tSkidStart.ToString());
                break;

            case AnimatorFlag.tSkidStopLeap:
                m_cAnimator.SetTrigger(AnimatorFlag.tSkidStopLeap.ToString());
                break;

            case AnimatorFlag.tSkidStop:
                m_cAnimator.SetTrigger(AnimatorFlag.tSkidStop.ToString());
                break;

            case AnimatorFlag.tSkidTurn:
                m_cAnimator.SetTrigger(AnimatorFlag.tSkidTurn.ToString());
                break;

            case AnimatorFlag.tClimbDown:
                m_cAnimator.SetTrigger(AnimatorFlag.tClimbDown.ToString());
                break;

            case AnimatorFlag.tFall:
                m_cAnimator.SetTrigger(AnimatorFlag.tFall.ToString());
                break;

            case AnimatorFlag.tFallHang:
                m_cAnimator.SetTrigger(AnimatorFlag.tFallHang.ToString());
                break;

            case AnimatorFlag.tHoist:
                m_cAnimator.SetTrigger(AnimatorFlag.tHoist.ToString());
                break;

            case AnimatorFlag.tHop:
                m_cAnimator.SetTrigger(AnimatorFlag.tHop.ToString());
                break;

            case AnimatorFlag.tHopFall:
                m_cAnimator.SetTrigger(AnimatorFlag.tHopFall.ToString());
                break;

            case AnimatorFlag.tHopHang:
                m_cAnimator.SetTrigger(AnimatorFlag.tHopHang.ToString());
                break;

            case AnimatorFlag.tHopHangLower:
                m_cAnimator.SetTrigger(AnimatorFlag.tHopHangLower.ToString());
                break;

            case AnimatorFlag.tJump:
                m_cAnimator.SetTrigger(AnimatorFlag.tJump.ToString());
                break;

            case AnimatorFlag.tJumpHang:
                m_cAnimator.SetTrigger(AnimatorFlag.tJumpHang.ToString());
                break;

            case AnimatorFlag.tLand:
                m_cAnimator.SetTrigger(AnimatorFlag.tLand.ToString());
                break;

            case AnimatorFlag.tLandRun:
                m_cAnimator.SetTrigger(AnimatorFlag.tLandRun.ToString());
                break;

            case AnimatorFlag.tLandStart:
                m_cAnimator.SetTrigger(AnimatorFlag.tLandStart.ToString());
                break;

            case AnimatorFlag.tLandDamage:
                m_cAnimator.SetTrigger(AnimatorFlag.tLandDamage.ToString());
                break;
            #endregion
            /////////////////////////////////////////////////
            #region DEATH ANIMATOR FLAGS
            case AnimatorFlag.tDeathFallFloor:
                m_cAnimator.SetTrigger(AnimatorFlag.tDeathFallFloor.ToString());
                break;

            case AnimatorFlag.tDeathScrabBack:
                m_cAnimator.SetTrigger(AnimatorFlag.tDeathScrabBack.ToString());
                break;

            case AnimatorFlag.tDeathScrabFront:
                m_cAnimator.SetTrigger(AnimatorFlag.tDeathScrabFront.ToString());
                break;

            case AnimatorFlag.tDeathShotBack:
                m_cAnimator.SetTrigger(AnimatorFlag.tDeathShotBack.ToString());
                break;

            case AnimatorFlag.tDeathShotFront:
                m_cAnimator.SetTrigger(AnimatorFlag.tDeathShotFront.ToString());
                break;

            case AnimatorFlag.tDeathChoke:
                m_cAnimator.SetTrigger(AnimatorFlag.tDeathChoke.ToString());
                break;
            case AnimatorFlag.tDeathZap:
                m_cAnimator.SetTrigger(AnimatorFlag.tDeathZap.ToString());
                break;
            #endregion
            /////////////////////////////////////////////////
            #region LEVER ANIMATOR FLAGS

            case AnimatorFlag.tFromDoorLeft:
                m_cAnimator.SetTrigger(AnimatorFlag.tFromDoorLeft.ToString());
                break;

            case AnimatorFlag.tFromDoorRight:
                m_cAnimator.SetTrigger(AnimatorFlag.tFromDoorRight.ToString());
                break;

            case AnimatorFlag.tToDoorLeft:
                m_cAnimator.SetTrigger(AnimatorFlag.tToDoorLeft.ToString());
                break;

            case AnimatorFlag.tToDoorRight:
                m_cAnimator.SetTrigger(AnimatorFlag.tToDoorRight.ToString());
                break;

            case AnimatorFlag.tFromButtonLeft:
                m_cAnimator.SetTrigger(AnimatorFlag.tFromButtonLeft.ToString());
                break;

            case AnimatorFlag.tFromButtonRight:
                m_cAnimator.SetTrigger(AnimatorFlag.tFromButtonRight.ToString());
                break;

            case AnimatorFlag.tToButtonLeft:
                m_cAnimator.SetTrigger(AnimatorFlag.tToButtonLeft.ToString());
                break;

            case AnimatorFlag.tToButtonRight:
                m_cAnimator.SetTrigger(AnimatorFlag.tToButtonRight.ToString());
                break;

            case AnimatorFlag.tFromPulleyLeft:
                m_cAnimator.SetTrigger(AnimatorFlag.tFromPulleyLeft.ToString());
                break;

            case AnimatorFlag.tFromPulleyRight:
                m_cAnimator.SetTrigger(AnimatorFlag.tFromPulleyRight.ToString());
                break;

            case AnimatorFlag.tToPulleyLeft:
                m_cAnimator.SetTrigger(AnimatorFlag.tToPulleyLeft.ToString());
                break;

            case AnimatorFlag.tToPulleyRight:
                m_cAnimator.SetTrigger(AnimatorFlag.tToPulleyRight.ToString());
                break;

            #endregion
            /////////////////////////////////////////////////
            #region POSSESSION ANIMATOR FLAGS

            case AnimatorFlag.tChant:
                m_cAnimator.SetTrigger(AnimatorFlag.tChant.ToString());
                break;

            case AnimatorFlag.tChantStop:
                m_cAnimator.SetTrigger(AnimatorFlag.tChantStop.ToString());
                break;

            case AnimatorFlag.tDepossession:
                m_cAnimator.SetTrigger(AnimatorFlag.tDepossession.ToString());
                break;

            #endregion
            /////////////////////////////////////////////////
            #region TALK ANIMATOR FLAGS

            case AnimatorFlag.tHello:
                m_cAnimator.SetTrigger(AnimatorFlag.tHello.ToString());
                break;

            case AnimatorFlag.tAllOYa:
                m_cAnimator.SetTrigger(AnimatorFlag.tAllOYa.ToString());
                break;

            case AnimatorFlag.tAngry:
                m_cAnimator.SetTrigger(AnimatorFlag.tAngry.ToString());
                break;

            case AnimatorFlag.tFart:
                m_cAnimator.SetTrigger(AnimatorFlag.tFart.ToString());
                break;

            case AnimatorFlag.tFartPuzzle:
                m_cAnimator.SetTrigger(AnimatorFlag.tFartPuzzle.ToString());
                break;

            case AnimatorFlag.tFollowMe:
                m_cAnimator.SetTrigger(AnimatorFlag.tFollowMe.ToString());
                break;

            case AnimatorFlag.tLaugh:
                m_cAnimator.SetTrigger(AnimatorFlag.tLaugh.ToString());
                break;

            case AnimatorFlag.tWait:
                m_cAnimator.SetTrigger(AnimatorFlag.tWait.ToString());
                break;

            case AnimatorFlag.tWhistle1:
                m_cAnimator.SetTrigger(AnimatorFlag.tWhistle1.ToString());
                break;

            case AnimatorFlag.tWhistle2:
                m_cAnimator.SetTrigger(AnimatorFlag.tWhistle2.ToString());
                break;

            // Crouched versions
            case AnimatorFlag.tHelloCrouch:
                m_cAnimator.SetTrigger(AnimatorFlag.tHelloCrouch.ToString());
                break;

            case AnimatorFlag.tAllOYaCrouch:
                m_cAnimator.SetTrigger(AnimatorFlag.tAllOYaCrouch.ToString());
                break;

            case AnimatorFlag.tAngryCrouch:
                m_cAnimator.SetTrigger(AnimatorFlag.tAngryCrouch.ToString());
                break;

            case AnimatorFlag.tFartCrouch:
                m_cAnimator.SetTrigger(AnimatorFlag.tFartCrouch.ToString());
                break;

            case AnimatorFlag.tFollowMeCrouch:
                m_cAnimator.SetTrigger(AnimatorFlag.tFollowMeCrouch.ToString());
                break;

            case AnimatorFlag.tLaughCrouch:
                m_cAnimator.SetTrigger(AnimatorFlag.tLaughCrouch.ToString());
                break;

            case AnimatorFlag.tWaitCrouch:
                m_cAnimator.SetTrigger(AnimatorFlag.tWaitCrouch.ToString());
                break;

            case AnimatorFlag.tWhistle1Crouch:
                m_cAnimator.SetTrigger(AnimatorFlag.tWhistle1Crouch.ToString());
                break;

            case AnimatorFlag.tWhistle2Crouch:
                m_cAnimator.SetTrigger(AnimatorFlag.tWhistle2Crouch.ToString());
                break;

            #endregion
            /////////////////////////////////////////////////
            #region LEVER ANIMATOR FLAGS

            case AnimatorFlag.tLeverLeft:
                m_cAnimator.SetTrigger(AnimatorFlag.tLeverLeft.ToString());
                break;

            case AnimatorFlag.tLeverRight:
                m_cAnimator.SetTrigger(AnimatorFlag.tLeverRight.ToString());
                break;

            #endregion

            /////////////////////////////////////////////
            #region SECRET ANIMATOR FLAGS

            case AnimatorFlag.tZap:
                m_cAnimator.SetTrigger(AnimatorFlag.tZap.ToString());
                break;

            case AnimatorFlag.tWellEnterLeft:
                m_cAnimator.SetTrigger(AnimatorFlag.tWellEnterLeft.ToString());
                break;

            case AnimatorFlag.tWellEnterRight:
                m_cAnimator.SetTrigger(AnimatorFlag.tWellEnterRight.ToString());
                break;

            case AnimatorFlag.tWellExitLeft:
                m_cAnimator.SetTrigger(AnimatorFlag.tWellExitLeft.ToString());
                break;

            case AnimatorFlag.tWellExitRight:
                m_cAnimator.SetTrigger(AnimatorFlag.tWellExitRight.ToString());
                break;

            #endregion
            ////////////////////////////////////////////////
            #region MINE ANIMATOR FLAGS

            case AnimatorFlag.tWellBallistic:
                m_cAnimator.SetTrigger(AnimatorFlag.tWellBallistic.ToString());
                break;

            case AnimatorFlag.tWellBallisticRoll:
                m_cAnimator.SetTrigger(AnimatorFlag.tWellBallisticRoll.ToString());
                break;

            #endregion
            ////////////////////////////////////////////////
            #region GRENADE ANIMATOR FLAGS

            case AnimatorFlag.tCrouchThrow:
                m_cAnimator.SetTrigger(AnimatorFlag.tCrouchThrow.ToString());
                break;

            case AnimatorFlag.tMineInteraction:
                m_cAnimator.SetTrigger(AnimatorFlag.tMineInteraction.ToString());
                break;

            case AnimatorFlag.tPickUp:
                m_cAnimator.SetTrigger(AnimatorFlag.tPickUp.ToString());
                break;

            // Unlike the triggers, this bool stays true until it is cleared, either by the default
            // clearing step of a later SetAnimatorFlag call or by ClearAnimatorFlags.
            case AnimatorFlag.bAim:
                m_cAnimator.SetBool(AnimatorFlag.bAim.ToString(), true);
                break;

            case AnimatorFlag.bAimIdle:
                m_cAnimator.SetBool(AnimatorFlag.bAimIdle.ToString(), true);
                break;

            case AnimatorFlag.tThrow:
                m_cAnimator.SetTrigger(AnimatorFlag.tThrow.ToString());
                break;

            /////////////////////////////////////////////////
            #endregion
            #region ELUM ANIMATOR FLAGS

            case AnimatorFlag.tDismountLeft:
                m_cAnimator.SetTrigger(AnimatorFlag.tDismountLeft.ToString());
                break;

            case AnimatorFlag.tDismountRight:
                m_cAnimator.SetTrigger(AnimatorFlag.tDismountRight.ToString());
                break;

            case AnimatorFlag.tMountLeft:
                m_cAnimator.SetTrigger(AnimatorFlag.tMountLeft.ToString());
                break;

            case AnimatorFlag.tMountRight:
                m_cAnimator.SetTrigger(AnimatorFlag.tMountRight.ToString());
                break;

            case AnimatorFlag.tRingPull:
                m_cAnimator.SetTrigger(AnimatorFlag.tRingPull.ToString());
                break;

            // tAim is a trigger separate from the bAim bool, so setting one does not affect the
            // other.
            case AnimatorFlag.tAim:
                m_cAnimator.SetTrigger(AnimatorFlag.tAim.ToString());
                break;

            case AnimatorFlag.tAimStop:
                m_cAnimator.SetTrigger(AnimatorFlag.tAimStop.ToString());
                break;

            case AnimatorFlag.tStartShrykullRight:
                m_cAnimator.SetTrigger(AnimatorFlag.tStartShrykullRight.ToString());
                break;

            case AnimatorFlag.tEndShrykullRight:
                m_cAnimator.SetTrigger(AnimatorFlag.tEndShrykullRight.ToString());
                break;

            case AnimatorFlag.tStartShrykullLeft:
                m_cAnimator.SetTrigger(AnimatorFlag.tStartShrykullLeft.ToString());
                break;

            case AnimatorFlag.tEndShrykullLeft:
                m_cAnimator.SetTrigger(AnimatorFlag.tEndShrykullLeft.ToString());
                break;

            case AnimatorFlag.tSlingShotHit:
                m_cAnimator.SetTrigger(AnimatorFlag.tSlingShotHit.ToString());
                break;

            case AnimatorFlag.tSlingShotHitBack:
                m_cAnimator.SetTrigger(AnimatorFlag.tSlingShotHitBack.ToString());
                break;

            #endregion
            ////////////////////////////////////////////////
            #region OTHER

            case AnimatorFlag.tStoodDunoRight:
                m_cAnimator.SetTrigger(AnimatorFlag.tStoodDunoRight.ToString());
                break;

            case AnimatorFlag.tStoodDunoLeft:
                m_cAnimator.SetTrigger(AnimatorFlag.tStoodDunoLeft.ToString());
                break;

            case AnimatorFlag.tCrouchDunoRight:
                m_cAnimator.SetTrigger(AnimatorFlag.tCrouchDunoRight.ToString());
                break;

            case AnimatorFlag.tCrouchDunoLeft:
                m_cAnimator.SetTrigger(AnimatorFlag.tCrouchDunoLeft.ToString());
                break;

            case AnimatorFlag.tExplosionForward:
                m_cAnimator.SetTrigger(AnimatorFlag.tExplosionForward.ToString());
                break;

            case AnimatorFlag.tExplosionBackward:
                m_cAnimator.SetTrigger(AnimatorFlag.tExplosionBackward.ToString());
                break;

            case AnimatorFlag.tCrouchHop:
                m_cAnimator.SetTrigger(AnimatorFlag.tCrouchHop.ToString());
                break;

            case AnimatorFlag.tCrouchHopReverse:
                m_cAnimator.SetTrigger(AnimatorFlag.tCrouchHopReverse.ToString());
                break;

            case AnimatorFlag.tCrouchHopStop:
                m_cAnimator.SetTrigger(AnimatorFlag.tCrouchHopStop.ToString());
                break;

            case AnimatorFlag.tTrip:
                m_cAnimator.SetTrigger(AnimatorFlag.tTrip.ToString());
                break;

            // An enum value with no case sets nothing, although the clearing step above has still
            // run when it was requested.
            default:
                break;
                #endregion
        }
    }

    /// <summary>
    /// Sets every bool named in m_astrAnimatorFlags to false. Triggers are never reset here,
    /// because only SetBool is used. An empty array makes this a no-op.
    /// </summary>
    private void ClearAnimatorFlags()
    {
        for (int i = 0; i < m_astrAnimatorFlags.Length; i++)
        {
            m_cAnimator.SetBool(m_astrAnimatorFlags[i], false);
        }
    }

    /// <summary>
    /// Resets just the listed flags, using their enum names as bool parameter names. A call with no
    /// arguments binds to the parameterless overload above rather than to this one, because C#
    /// prefers the non-params form.
    /// </summary>
    private void ClearAnimatorFlags(params AnimatorFlag[] eAnimatorFlag)
    {
        for (int i = 0; i < eAnimatorFlag.Length; i++)
        {
            m_cAnimator.SetBool(eAnimatorFlag[i].ToString(), false);
        }
    }

    /// <summary>
    /// Delegates the distance test against m_fMountElumRange to TransformUtilities.TransformInRange
    /// and passes its answer through unchanged.
    /// </summary>
    public bool WithinRangeOfElum()
    {
        if (TransformUtilities.TransformInRange(this.transform, m_cElum.transform, m_fMountElumRange) == true)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Treats Abe as hanging when a hang above is already pending through m_bWillHangAbove, as well
    /// as when the state is Hang or FallHang.
    /// </summary>
    public bool IsHanging()
    {
        if (m_bWillHangAbove || m_eState == States.Hang || m_eState == States.FallHang)
        {
            return true;
        }

        return false;
    }

    #region ControllableCharacter
    /// <summary>
    /// After the base heal, AddBird receives m_nHealth as it stands after base.Heal, not
    /// nHealAmount, so the bird ring is given the new health total.
    /// </summary>
    public override void Heal(int nHealAmount)
    {
        base.Heal(nHealAmount);
        m_birdRingControl.AddBird(m_nHealth);
    }

    public override void Activate()
    {
        base.Activate();
        // A zero-length cross-fade on layer 0 at normalised time 0 jumps straight to the start of
        // the state chosen by EvaluateAnimation, with no blending.
        Animator.CrossFade(EvaluateAnimation(), 0.0f, 0, 0.0f);
    }
    #endregion

    /// <summary>
    /// Returns false while Abe rides a cargo elevator in the Lift state. Otherwise it returns true
    /// only when Abe and the damage dealer face the same way and Abe's current animator state is
    /// none of the idle, hang, talk or chant states listed. For example, both facing right while
    /// Abe runs gives true, both facing right while Abe is idle gives false, and opposite facings
    /// give false.
    /// </summary>
    public bool WillSurviveHit(Transform cDamageDealer)
    {
        Character CharacterScript = cDamageDealer.GetComponent<Character>();

        if (CargoElevatorTransform != null && (State == Character.States.Lift))
        {
            return false;
        }

        // This condition is the same as FacingRight == CharacterScript.FacingRight.
        if ((FacingRight && CharacterScript.FacingRight) || (!FacingRight && !CharacterScript.FacingRight))
        {
            //////////////////////////////////
            // CHECK VALID STATES
            if ((m_cCurrentStateInfo.nameHash == m_nIdleState) || (m_cCurrentStateInfo.nameHash == m_nIdleSneakState))
            {
                return false;
            }
            else if ((m_cCurrentStateInfo.nameHash == m_nHangState))
            {
                return false;
            }
            else if (m_cCurrentStateInfo.nameHash == m_nDunoLeftState || m_cCurrentStateInfo.nameHash == m_nDunoRightState || m_cCurrentStateInfo.nameHash == m_nHelloState || m_cCurrentStateInfo.nameHash == m_nFollowMeState || m_cCurrentStateInfo.nameHash == m_nWaitState || m_cCurrentStateInfo.nameHash == m_nAngryState || m_cCurrentStateInfo.nameHash == m_nWhistle1State || m_cCurrentStateInfo.nameHash == m_nWhistle2State || m_cCurrentStateInfo.nameHash == m_nAllOYaState || m_cCurrentStateInfo.nameHash == m_nFartState || m_cCurrentStateInfo.nameHash == m_nFartPuzzleState || m_cCurrentStateInfo.nameHash == m_nLaughState || m_cCurrentStateInfo.nameHash == m_nChantState)
            {
                return false;
            }

            return true;
        }

        return false;
    }


    /// <summary>
    /// Sets only m_invulnerable and leaves m_invulnerableExceptForDeathPlane as it was, unlike the
    /// DebugInvulnerable setter.
    /// </summary>
    public void MakeInvulnerable()
    {
        m_invulnerable = true;
    }

    /// <summary>
    /// Reading returns m_invulnerable. Writing true also sets m_invulnerableExceptForDeathPlane,
    /// while writing false clears only m_invulnerable, so the death-plane flag stays true after a
    /// true-then-false sequence.
    /// </summary>
    public bool DebugInvulnerable
    {
        get
        {
            return m_invulnerable;
        }

        set
        {
            m_invulnerable = value;

            // Normaly we don't want them to fall off
            // the side of the level.
            if (value == true)
            {
                m_invulnerableExceptForDeathPlane = true;
            }
        }
    }

    /// <summary>
    /// Turns Abe 90 degrees about the Y axis, positive if m_startedRight is set and negative
    /// otherwise. Rotate adds to the current rotation, so each call turns him again. It then
    /// re-evaluates the spline direction, ends the camera zoom, and asks the directory story stone
    /// to reset.
    /// </summary>
    private void ResetDirectory()
    {
        if (m_startedRight == true)
        {
            this.transform.Rotate(0.0f, 90.0f, 0.0f);
        }
        else
        {
            this.transform.Rotate(0.0f, -90.0f, 0.0f);
        }

        // This runs after the rotation, so the direction evaluation sees the turned transform.
        SmartSplineController.EvaluateDirection();
        App.camera.EndZoom(false);

        DirectoryStone.GetComponent<DirectoryStoryStone>().ResetDirectory();
    }
}
