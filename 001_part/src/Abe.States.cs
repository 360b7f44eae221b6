/*
 * Runs the enter, execute and exit handlers for a group of Abe's states: the Shrykull
 * transformation chant, crouched and standing aiming and throwing, the "no ammo" shrug, and travel
 * through wells (walking in, falling in, popping out, hopping between wells and flying to a
 * platform). Each Enter handler sets m_eState, raises an animator flag and sets shared flags such
 * as m_bCanDropPickUp, m_bCrouching, m_invulnerable and m_bUsingTransport. Each Execute handler
 * polls input and the animator's current state info every tick and calls SetState to move on. The
 * matching Exit handler undoes what Enter set. The aim states share fThrowAngle, mPickUp and
 * m_bThrowCanceled, and the well states share m_wellInteract, which is reassigned as Abe passes
 * from one linked well to the next.
 */
using UnityEngine;

public partial class Abe : ControllableCharacter, AIMessageDamage
{
    /// <summary>
    /// Spawns the Shrykull only when m_shrykull is null, so re-entering this state reuses an
    /// existing instance. Control is handed to the Shrykull while Abe stays in place, hidden and
    /// frozen.
    /// </summary>
    private void AbeShrykullEnter()
    {
        m_eState = States.Shrykull;

        if (m_shrykull == null)
        {
            // The Shrykull is created at Abe's current position and rotation, and its Savable gets
            // a newly generated save ID.
            m_shrykull = (Transform)GameObject.Instantiate(GameSettings.shrykullPrefab, this.transform.position, this.transform.rotation);
            m_shrykull.GetComponent<Savable>().ID = Savable.generateNewSaveID();
            // Passing true to SetPlayer makes the Shrykull's controller the active player.
            App.getInstance().SetPlayer(m_shrykull.GetComponent<ShyrkullController>(), true);
        }

        AkSoundEngine.PostEvent("Play_shrykrull_transformation_loop", gameObject);

        // Abe is hidden and his animator paused for as long as the Shrykull exists.
        // AbeShrykullExit clears all three of these flags again.
        hidden        = true;
        PauseAnimator = true;
        m_bIsShrykull = true;
    }

    /// <summary>
    /// Abe keeps posting the chant word and event on every tick, so Ear2 and EventEar listeners
    /// hear him chanting throughout. Once m_shrykull is null, the state moves on to the
    /// finish-chant state.
    /// </summary>
    private void AbeShrykullExecute()
    {
        Ear2.GetInstance().PostWord(Ear2.Word.AbeChant, this.transform);
        EventEar.GetInstance().PostEvent(EventEar.Event.AbeChanting, this.transform);

        if (m_shrykull == null)
        {
            SetState(JAWStateMachine.SMStates.AbeFinishShrykullChant);
        }
        else
        {
            // The Shrykull's pose is cached every tick, so shrykullPos and shrykullRot hold its
            // last position after it is gone.
            shrykullPos = m_shrykull.transform.position;
            shrykullRot = m_shrykull.transform.rotation;
        }
    }

    private void AbeShrykullExit()
    {
        hidden        = false;
        PauseAnimator = false;
        m_bIsShrykull = false;
    }

    /// <summary>
    /// The ordinary chant loop and the "ready" sound are stopped, and the chant voice volume is
    /// reset, before the transformation sounds start.
    /// </summary>
    private void AbeStartShrykullChantEnter()
    {
        AkSoundEngine.PostEvent("Stop_Abe_Chant_Loop", gameObject);
        AkSoundEngine.PostEvent("Reset_Voice_Volume_abe_chant", gameObject);
        AkSoundEngine.PostEvent("Stop_shrykrull_ready", gameObject);

        AkSoundEngine.PostEvent("Play_shrykrull_transform_in", gameObject);
        AkSoundEngine.PostEvent("Play_vox_abe_shrykrull", gameObject);

        // The extra voice line plays only when the current level's name contains "Boardroom" and
        // m_bBoardroomGlukkonsActive is set.
        if (App.getInstance().GetCurrentLevelName().Contains("Boardroom") && App.getInstance().m_bBoardroomGlukkonsActive)
            App.musicsystem.PlayOneShotEvent("Play_vo_br_glukkons_shrykrull");

        DestroyChantParticles();

        m_eState = States.StartShrykullChant;

        // The left or right wind-up animation is chosen from the direction Abe faces.
        if (FacingRight)
        {
            SetAnimatorFlag(AnimatorFlag.tStartShrykullRight, true);
        }
        else
        {
            SetAnimatorFlag(AnimatorFlag.tStartShrykullLeft, true);
        }
        m_invulnerable = true;

        // The pulse timer restarts from zero at each transformation.
        m_cShrykullCountPulseTimer.Reset();

        // The flag is raised during the wind-up as well. StartShrykullChantExit clears it and
        // AbeShrykullEnter sets it again.
        m_bIsShrykull = true;

        DoAbePlayerShrykullStartVibration();
    }

    private void AbeStartShrykullChantExecute()
    {
        Ear2.GetInstance().PostWord(Ear2.Word.AbeChant, this.transform);
        EventEar.GetInstance().PostEvent(EventEar.Event.AbeChanting, this.transform);

        // The state waits until the current animator state is 45% through and not blending. For
        // example, a normalizedTime of 0.44 keeps waiting, while 0.45 moves on to AbeShrykull.
        if (m_cCurrentStateInfo.normalizedTime >= 0.45f &&
            !m_cAnimator.IsInTransition(0))
        {
            SetState(JAWStateMachine.SMStates.AbeShrykull);
        }
    }

    private void AbeStartShrykullChantExit()
    {
        m_bIsShrykull = false;
    }

    // CrouchAim ************************************************************************************
    private void CrouchAimEnter()
    {
        // Crouching state
        m_bCrouching = true;
        m_eState = States.CrouchedAim;

        // If the held pickup is a grenade, its cook timer starts as soon as aiming begins.
        // CancelThrow stops it again if no throw happens.
        Grenade cGrenade = mPickUp.GetComponent<Grenade>();
        if (cGrenade)
        {
            cGrenade.StartCook();
        }

        // The crouch throw uses a fixed angle: the inspector value is converted from degrees to
        // radians and negated. For example, a value of 30 gives about -0.524.
        fThrowAngle = -(Mathf.Deg2Rad * m_throwAngleCrouch);

        ShowPickupAmmoCounter(false);

        // Dropping the pickup is blocked while aiming. m_bThrowCanceled starts as true, so leaving
        // this state without throwing runs CancelThrow in CrouchAimExit.
        m_bCanDropPickUp = false;
        m_bThrowCanceled = true;
    }

    /// <summary>
    /// The checks run in this order: EvaluateLogic (which ends the tick if it returns true), then
    /// movement input, then a flick of the right stick, then the throw and aim buttons.
    /// </summary>
    private void CrouchAimExecute()
    {
        if (EvaluateLogic(m_nCrouchAimState))
        {
            return;
        }

        // Pressing away from the facing direction turns Abe while crouched and discards the
        // projectile. Pressing toward it simply stops aiming.
        if (InputInOppositeFacingDirection == true)
        {
            SetState(JAWStateMachine.SMStates.AbeCrouchedTurn);
            ClearProjectile();
            return;
        }
        else if (InputInFacingDirection == true)
        {
            SetState(JAWStateMachine.SMStates.AbeCrouchAimStop);
            return;
        }
        else
        {
            //Let go of aim
            float aimX = InputManager.RightStickHorizontalAxis();

            // A hard flick of the right stick against the facing direction (beyond 0.7) ends the
            // aim. For example, when facing right, an aimX of -0.8 stops aiming, while -0.5 does
            // not.
            if (FacingRight == true)
            {
                if (aimX < -0.7f)
                    SetState(JAWStateMachine.SMStates.AbeCrouchAimStop);
            }
            else
            {
                if (aimX > 0.7f)
                    SetState(JAWStateMachine.SMStates.AbeCrouchAimStop);
            }
        }

        if (InputManager.Throw())
        {
            // The cancel flag is cleared before the state changes, so CrouchAimExit keeps the
            // grenade cooking and the projectile in hand for the throw.
            m_bThrowCanceled = false;
            SetState(JAWStateMachine.SMStates.AbeCrouchThrow);
        }
        else if (!InputManager.Aiming())
        {
            SetState(JAWStateMachine.SMStates.AbeCrouchAimStop);
        }
    }

    private void CrouchAimExit()
    {
        // CancelThrow runs only when this state is left by any route other than the throw button.
        if (m_bThrowCanceled == true)
        {
            CancelThrow();
        }

        m_bCanDropPickUp = true;
        m_bCrouching = false;
    }

    // Idle Crouch Aim ******************************************************************************
    private void CrouchAimIdleEnter()
    {
        // Crouching state
        m_bCrouching = true;
        m_eState = States.CrouchedAim;

        // The crouch aim flag is raised every time, even when a projectile already exists.
        SetAnimatorFlag(AnimatorFlag.tAim, true);

        // A projectile is created only if Abe holds nothing, so that CrouchAim, which reads
        // mPickUp, has one to use.
        if (mPickUp == null)
        {
            InitProjectile();
        }

        m_bCanDropPickUp = false;
    }

    private void CrouchAimIdleExecute()
    {
        // Input is ignored until the animator finishes blending into the aim pose.
        if (Animator.IsInTransition(0))
        {
            return;
        }

        if (InputManager.Aiming())
        {
            SetState(JAWStateMachine.SMStates.AbeCrouchAim);
        }
        else
        {
            SetState(JAWStateMachine.SMStates.AbeCrouchAimStop);
        }
    }

    private void CrouchAimIdleExit()
    {
        m_bCanDropPickUp = true;
        m_bCrouching = false;
    }

    // Crouch No Ammo *******************************************************************************
    private void CrouchNoAmmoEnter()
    {
        // Crouching state
        m_bCrouching = true;
        // The crouched shrug animation is chosen from the facing direction. The state then just
        // waits for the animator to return to the crouch.
        m_eState = States.CrouchedDunno;

        if (FacingRight == true)
        {
            SetAnimatorFlag(AnimatorFlag.tCrouchDunoRight, true);
        }
        else
        {
            SetAnimatorFlag(AnimatorFlag.tCrouchDunoLeft, true);
        }

        m_bCanDropPickUp = false;
    }

    private void CrouchNoAmmoExecute()
    {
        // The state returns to AbeCrouched only when the animator has settled, outside any
        // transition, in the crouched state.
        if (!Animator.IsInTransition(0) && m_cCurrentStateInfo.nameHash == m_nCrouchedState)
        {
            SetState(JAWStateMachine.SMStates.AbeCrouched);
        }
    }

    private void CrouchNoAmmoExit()
    {
        m_bCanDropPickUp = true;
        m_bCrouching = false;
    }

    // Crouch Aim Stop ******************************************************************************
    private void CrouchAimStopEnter()
    {
        // Crouching state
        m_bCrouching = true;
        m_eState = States.CrouchedAim;

        SetAnimatorFlag(AnimatorFlag.tAimStop, true);

        // Stopping the aim destroys the held pickup's whole GameObject.
        if (mPickUp != null)
        {
            Destroy(mPickUp.gameObject);
        }

        m_bCanDropPickUp = false;
    }

    private void CrouchAimStopExecute()
    {
        // Same exit rule as the no-ammo shrug: the state leaves once the animator has settled back
        // in the crouched state.
        if (!Animator.IsInTransition(0) && m_cCurrentStateInfo.nameHash == m_nCrouchedState)
        {
            SetState(JAWStateMachine.SMStates.AbeCrouched);
        }
    }

    private void CrouchAimStopExit()
    {
        m_bCanDropPickUp = true;
        m_bCrouching = false;
    }

    // Crouch Throw *********************************************************************************
    private void CrouchThrowEnter()
    {
        // Crouching state
        m_bCrouching = true;
        m_eState = States.CrouchedThrow;

        SetAnimatorFlag(AnimatorFlag.tThrow, true);

        m_bCanDropPickUp = false;
    }

    private void CrouchThrowExecute()
    {
        // The state leaves as soon as the animator is out of the crouch-throw state and not
        // blending.
        if (m_cCurrentStateInfo.nameHash != m_nCrouchThrowState &&
            !m_cAnimator.IsInTransition(0))
        {
            SetState(JAWStateMachine.SMStates.AbeCrouched);
        }
    }

    /// <summary>
    /// m_bCanDropPickUp is not restored here. CrouchThrowPickUpEvent sets it back when the pickup
    /// is released.
    /// </summary>
    private void CrouchThrowExit()
    {
        m_bCrouching = false;
    }

    /// <summary>
    /// Releases the pickup along the direction computed from the crouch throw power, and allows
    /// dropping again before the throw happens.
    /// </summary>
    private void CrouchThrowPickUpEvent()
    {
        m_bCanDropPickUp = true;
        ThrowPickUpEvent(GetThrowDirection(m_crouchThrowPower),true);
    }

    // Aim ******************************************************************************************
    private void AimEnter()
    {
        m_eState = States.Aim;

        // Maps the inverted vertical axis of the right stick from -1..1 to 0..1. Full down (-1)
        // gives 1, centred (0) gives 0.5 and full up (+1) gives 0.
        fThrowAngle = Mathf.Clamp((-InputManager.RightStickVerticalAxis() + 1.0f) / 2.0f, 0.0f, 1.0f);

        SetAnimatorThrowAngle(fThrowAngle);
        SetAnimatorFlag(AnimatorFlag.bAim, true);

        // Abe may rotate away from the spline while aiming. AimExit turns this back off.
        this.SmartSplineController.RotatingOffSpline = true;

        // A grenade starts cooking when standing aim begins, the same as in the crouched aim.
        Grenade cGrenade = mPickUp.GetComponent<Grenade>();
        if (cGrenade)
        {
            cGrenade.StartCook();
        }

        ShowPickupAmmoCounter(false);

        // Dropping is blocked and a throw is assumed cancelled until the throw button clears the
        // flag.
        m_bCanDropPickUp = false;
        m_bThrowCanceled = true;
    }

    private void AimExecute()
    {
        // No input is read while the animator is blending, and no arc is drawn during that time
        // either.
        if (Animator.IsInTransition(0))
        {
            return;
        }

        if (InputInOppositeFacingDirection == true)
        {
            SetState(JAWStateMachine.SMStates.AbeTurn);
            ClearProjectile();
            return;
        }
        else if (InputInFacingDirection == true)
        {
            // Moving forward leaves aim and crossfades the animator straight into the movement
            // state over m_fFloorTolerance. The projectile is then removed.
            SetState(JAWStateMachine.SMStates.AbeMovement);
            //This is to trick the state machine into allowing us to start moving again
            Animator.CrossFade(m_nMovementState, m_fFloorTolerance, 0, 0);
            ClearProjectile();
            return;
        }
        else
        {
            //Let go of aim
            float aimX = InputManager.RightStickHorizontalAxis();
            // Negated in the same way as in AimEnter, so that up and down map onto the same 0..1
            // scale.
            float aimY = -InputManager.RightStickVerticalAxis();

            if (FacingRight == true)
            {
                // A hard flick of the right stick against the facing direction drops back to idle,
                // the same as in the crouched aim.
                if (aimX < -0.7f)
                {
                    SetState(JAWStateMachine.SMStates.AbeIdle);
                    return;
                }
            }
            else
            {
                if (aimX > 0.7f)
                {
                    SetState(JAWStateMachine.SMStates.AbeIdle);
                    return;
                }
            }

            
            if (InputManager.Throw())
            {
                // The cancel flag is cleared and the left-hand position is recorded.
                // StoodThrowExecute later moves the pickup to this point before throwing it.
                m_bThrowCanceled = false;
                SetState(JAWStateMachine.SMStates.AbeStoodThrow);
                m_vecThrowPosition = this.m_LeftHand.position;
            }
            else if (InputManager.Aiming())
            {
                // When the stick points behind Abe, the vertical value is snapped to ±1, so aiming
                // backward picks the highest or lowest angle. For example, facing right with aimX
                // -0.3 and aimY 0.2 gives aimY 1, so newT is 1.
                if (FacingRight && aimX < 0)
                {
                    if (aimY > 0)
                    {
                        aimY = 1;
                    }
                    else
                    {
                        aimY = -1;
                    }
                }
                else if(!FacingRight && aimX > 0)
                {
                    if (aimY > 0)
                    {
                        aimY = 1;
                    }
                    else
                    {
                        aimY = -1;
                    }
                }
                // Converts -1..1 into the 0..1 blend value that SetAnimatorThrowAngle expects. For
                // example, an aimY of 0 gives 0.5.
                float newT = Mathf.Clamp((aimY + 1.0f) / 2.0f, 0.0f, 1.0f);

                //If the angle is changed too much, lag behind it a little
                if (Mathf.Abs(newT - fThrowAngle) > 0.05f)
                {
                    // For large changes the angle eases toward the target at a rate of 4 per
                    // second. At a deltaTime of 0.016, moving from 0.5 toward a target of 1 gives
                    // 0.5 + 0.5 × 0.064 = 0.532. Small changes use a rate of 1 per second, which
                    // gives 0.508 here.
                    fThrowAngle = Mathf.Lerp(fThrowAngle, newT, Time.deltaTime * 4.0f);
                }
                else //Otherwise, keep up with it, buttons could be being pressed constantly
                {
                    fThrowAngle = Mathf.Lerp(fThrowAngle, newT, Time.deltaTime * 1.0f);
                }
                
                SetAnimatorThrowAngle(fThrowAngle);
            }
            else
            {
                SetState(JAWStateMachine.SMStates.AbeIdle);
            }
        }

        // The arc is redrawn from the left hand with standing throw power on every tick that
        // reaches this line, including the tick a throw starts. AimExit clears it.
        DrawThrowArc(m_nThrowArcResolution, GetThrowDirection(m_stoodThrowPower), this.m_LeftHand.position);
    }

    private void AimExit()
    {
        if (m_bThrowCanceled == true)
        {
            CancelThrow();
        }

        m_bCanDropPickUp = true;
        // The aim bool is reset by its string name rather than through SetAnimatorFlag.
        m_cAnimator.SetBool("bAim", false);

        // Undoes AimEnter's permission to rotate off the spline, and removes the drawn arc.
        this.SmartSplineController.RotatingOffSpline = false;

        ClearThrowArc();
    }

    /// <summary>
    /// Stops a cooking grenade if one is held, then removes the projectile and hides the ammo
    /// counter. The aim exits call this when a throw was never started.
    /// </summary>
    private void CancelThrow()
    {
        if (mPickUp != null)
        {
            Grenade cGrenade = mPickUp.GetComponent<Grenade>();
            if (cGrenade)
            {
                cGrenade.StopCook();
            }
        }
        ClearProjectile();

        HidePickupAmmoCounter();
    }

    // Aim Idle State ****************************************************************
    private void AimIdleEnter()
    {
        m_eState = States.Aim;
        SetAnimatorFlag(AnimatorFlag.bAimIdle, true);
        // The idle aim also lets Abe rotate off the spline. AimIdleExit resets this.
        this.SmartSplineController.RotatingOffSpline = true;

        // A projectile is created only when Abe holds nothing, so that AbeStoodAim finds mPickUp
        // already set.
        if (mPickUp == null)
        {
            InitProjectile();
        }

        m_bCanDropPickUp = false;
    }

    private void AimIdleExecute()
    {
        if (Animator.IsInTransition(0))
        {
            return;
        }

        // Holding aim moves on to the active aim state. Releasing it returns to idle and removes
        // the projectile created on entry.
        if (InputManager.Aiming())
        {
            SetState(JAWStateMachine.SMStates.AbeStoodAim);
        }
        else
        {
            SetState(JAWStateMachine.SMStates.AbeIdle);
            ClearProjectile();
        }
        
    }

    private void AimIdleExit()
    {
        m_bCanDropPickUp = true;
        // The bool is cleared by its string name, mirroring how AimExit clears "bAim".
        m_cAnimator.SetBool("bAimIdle", false);

        this.SmartSplineController.RotatingOffSpline = false;
    }

    /// <summary>
    /// Sets the throw angle and the animator blend directly, then enters the standing aim state.
    /// </summary>
    private void SetAngleAndAimState(float angle)
    {
        fThrowAngle = angle;
        SetAnimatorThrowAngle(fThrowAngle);
        SetState(JAWStateMachine.SMStates.AbeStoodAim);
    }

    // Stood No Ammo State **********************************************
    private void StoodNoAmmoEnter()
    {
        // The standing shrug animation is chosen from the facing direction.
        m_eState = States.Dunno;

        if (FacingRight == true)
        {
            SetAnimatorFlag(AnimatorFlag.tStoodDunoRight, true);
        }
        else
        {
            SetAnimatorFlag(AnimatorFlag.tStoodDunoLeft, true);
        }

        m_bCanDropPickUp = false;
    }

    private void StoodNoAmmoExecute()
    {
        // The state returns to AbeIdle once the animator has settled, outside any transition, in
        // the idle state.
        if (!Animator.IsInTransition(0) && m_cCurrentStateInfo.nameHash == m_nIdleState)
        {
            SetState(JAWStateMachine.SMStates.AbeIdle);
        }
    }

    private void StoodNoAmmoExit()
    {
        m_bCanDropPickUp = true;
    }

    // Stood Throw State ***********************************************
    private void StoodThrowEnter()
    {
        m_eState = States.Throw;

        // Uses the same tThrow trigger as the crouched throw. Dropping stays blocked until
        // StoodThrowExit.
        SetAnimatorFlag(AnimatorFlag.tThrow, true);

        m_bCanDropPickUp = false;
    }

    private void StoodThrowExecute()
    {
        if (Animator.IsInTransition(0))
        {
            return;
        }
        else
        {
            // While a pickup is still held and the throw animation is more than 35% through, the
            // pickup is moved to the hand position recorded in AimExecute and thrown.
            if (mPickUp != null)
            {
                if (this.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.35f)
                {
                   RePositionPickUpAtThrowArc();
                   ThrowPickUpEvent(GetThrowDirection(m_stoodThrowPower), true);
                }
            }

            // When the animator reaches idle, the state goes back to aim-idle if aim is still
            // held, or to plain idle if it is not.
            if (this.Animator.GetCurrentAnimatorStateInfo(0).nameHash == m_nIdleState)
            {
                if (InputManager.Aiming())
                {
                    SetState(JAWStateMachine.SMStates.AbeStoodAimIdle);
                }
                else
                {
                    SetState(JAWStateMachine.SMStates.AbeIdle);
                }
            }
        }
    }

    private void StoodThrowExit()
    {
        m_bCanDropPickUp = true;
    }

    /// <summary>
    /// Moves the held pickup to m_vecThrowPosition. Does nothing when no pickup is held.
    /// </summary>
    private void RePositionPickUpAtThrowArc()
    {
        if (mPickUp != null)
        {
            mPickUp.transform.position = m_vecThrowPosition;
        }
    }
    // *******************************************************************************************
    // Enter Well
    private void EnterWellEnter()
    {
        // Garbage is collected as the well trip begins. ExitWellExit collects again when the trip
        // ends.
        App.getInstance().GarbageCollect();
      
        m_eState = States.EnterWell;

        // Gravity and spline positioning and rotation are released so that the animation and
        // MatchTarget can move Abe into the well.
        GravityEnabled = false;
        this.SmartSplineController.PositioningOffSpline = true;
        this.SmartSplineController.RotatingOffSpline = true;

        // The starting position is kept as the return location. ExitWellEnter replaces it with the
        // landing location when one exists.
        m_wellReturnLocation = this.transform.position;

        // The facing direction at entry is remembered, and ExitWellExecute uses it to pick the
        // left or right exit animation.
        if (this.m_cSmartSplineController.FacingRight)
        {
            SetAnimatorFlag(AnimatorFlag.tWellEnterRight, true);
            m_intialWellFacingRight = true;
        }
        else
        {
            SetAnimatorFlag(AnimatorFlag.tWellEnterLeft, true);
            m_intialWellFacingRight = false;
        }

        Vector3 dir = m_wellInteract.GetTargetPosition();
        // The target is flattened to Abe's height so that the rotation turns him only around the
        // vertical axis. For example, Abe at (0,0,0) with a target at (2,5,0) gives a look
        // direction of (2,0,0).
        dir.y = this.transform.position.y;
        this.MatchTargetRotation = Quaternion.LookRotation(dir - this.transform.position, Vector3.up);


        // Floor, wall and trigger collisions are turned off for the whole trip. ExitWellExit turns
        // them back on.
        m_bIgnoreFloorCollisions = true;
        m_bIgnoreWallCollisions = true;
        m_bIgnoreTriggerCollisions = true;
        SetPhysicsCollisions();

        m_invulnerable = true;
        m_bUsingTransport = true;

        // The ammo counter, spirit ring and shadow are hidden. ExitWellExit shows the ring and
        // shadow again, and WellBallisticExit re-enables the shadow.
        HidePickupAmmoCounterInstant();
        HideSpiritRing();
        DisableShadow();
    }

    private void EnterWellExecute()
    {
        if (this.m_cAnimator.IsInTransition(0))
        {
            return;
        }

        // Only the two enter animations are handled. Any other animator state leaves this tick
        // idle.
        if (m_cCurrentStateInfo.nameHash == m_nWellEnterRightState ||
            m_cCurrentStateInfo.nameHash == m_nWellEnterLeftState)
        {
            // While the animation is still running, the first match turns Abe toward
            // MatchTargetRotation between 27% and 44% of the clip, without moving him (position
            // weight zero). The second match pulls his root to the well's target position from 44%
            // to 99%, without rotating him.
            if (!this.m_cAnimator.IsInTransition(0) && m_cCurrentStateInfo.normalizedTime < 1.0f)
            {
                //Positioning details
                m_cAnimator.MatchTarget(this.transform.position,
                                        MatchTargetRotation,
                                        AvatarTarget.Root,
                                        new MatchTargetWeightMask(Vector3.zero, 1.0f),
                                        0.27f,
                                        0.44f);

                //Positioning details
                m_cAnimator.MatchTarget(m_wellInteract.GetTargetPosition(),
                                        Quaternion.identity,
                                        AvatarTarget.Root,
                                        new MatchTargetWeightMask(Vector3.one, 0.0f),
                                        0.44f,
                                        0.99f);
            }
            else
            {
                // Once the enter animation has finished, the well blows and the destination is
                // chosen.
                m_wellInteract.Blow();
                Transform landingLocation = m_wellInteract.LandingLocation;

                // A landing counts as far when its squared distance from the well is more than 3,
                // that is, more than about 1.73 units. For example, 2 units apart gives 4, which
                // is far.
                bool teleportBallistically = ((landingLocation.position - m_wellInteract.transform.position).sqrMagnitude > 3) ? true : false;


                // The scripted event on the well receives the EnterWell input only while the well
                // is on.
                if (m_wellInteract.On == true)
                {
                    ScriptedEvent cScriptedEvent = m_wellInteract.GetComponent<ScriptedEvent>();
                    if (cScriptedEvent != null)
                    {
                        cScriptedEvent.Input(ScriptedEvent.ScriptedEventMethod.EnterWell, ScriptedEvent.ScriptedEventMask.Abe);
                    }
                }

                // The route is chosen in this order: an active well with a linked exit well
                // teleports Abe there; a landing location that is itself a Well starts a hop to
                // it; a far landing location flies Abe to the platform; otherwise Abe climbs out
                // of the same well.
                if (m_wellInteract.On == true &&
                    m_wellInteract.exitWell != null)
                {
                    m_wellInteract.StartCameraTransition(m_wellInteract.exitWell.transform.position, m_wellInteract.TeleportDuration);
                    // m_wellInteract is switched to the exit well before the teleport, so the exit
                    // states and EnterWellExit act on the destination well.
                    m_wellInteract = m_wellInteract.exitWell;
                    Teleport(m_wellInteract.GetTargetPosition(), transform.rotation, true, false, false);
                    SetState(JAWStateMachine.SMStates.AbeExitWell);
                }
                else if (landingLocation != null && landingLocation.gameObject.GetComponent<Well>() != null)
                {
                    m_wellInteract = landingLocation.gameObject.GetComponent<Well>();
                    SetState(JAWStateMachine.SMStates.AbeWellBallistic);
                }
                else if (landingLocation != null && teleportBallistically)
                {
                    SetState(JAWStateMachine.SMStates.AbeWellBallisticToPlatform);
                }
                else
                {
                    SetState(JAWStateMachine.SMStates.AbeExitWell);
                }
            }
        }
    }

    /// <summary>
    /// Calls EnterWell on whichever well m_wellInteract holds at this point. In the teleport and
    /// hop branches, this is the newly assigned well.
    /// </summary>
    private void EnterWellExit()
    {
        m_invulnerable = false;

        m_wellInteract.EnterWell();

        m_bUsingTransport = false;
    }

    // Exit Well
    private void ExitWellEnter()
    {
        m_eState = States.ExitWell;

        GravityEnabled = false;
        this.SmartSplineController.PositioningOffSpline = true;
        this.SmartSplineController.RotatingOffSpline = true;

        // The return location becomes the landing location when the current well has one.
        if (m_wellInteract != null && m_wellInteract.LandingLocation != null)
        {
            m_wellReturnLocation = m_wellInteract.LandingLocation.position;
        }

        // The spline reference is cleared first, then Abe is attached to the spline owned by the
        // landing location's BezierSplineGOController.
        this.m_cSmartSplineController.BezierSplineGO = null;
        this.SmartSplineController.Attach(m_wellInteract.LandingLocation.GetComponent<BezierSplineGOController>().BezierSplineGO, false, false);
        // Phase 0 means the exit animation is waiting for the camera to arrive.
        this.m_phase = 0;
        m_invulnerable = true;

        // Abe's rotation is snapped to the well's rotation before he climbs out.
        this.transform.rotation = m_wellInteract.transform.rotation;

        m_bUsingTransport = true;
    }

    private void ExitWellExecute()
    {
        if (this.m_cAnimator.IsInTransition(0))
        {
            return;
        }

        // In phase 0, the state waits for App.camera to reach its target. It then triggers the
        // exit animation for the facing direction recorded at entry, and advances the phase so
        // this happens once.
        if (m_phase == 0)
        {
            if (App.camera.IsAtTarget() == true)
            {
                if (this.m_intialWellFacingRight)
                {
                    SetAnimatorFlag(AnimatorFlag.tWellExitRight, true);
                }
                else
                {
                    SetAnimatorFlag(AnimatorFlag.tWellExitLeft, true);
                }

                m_phase++;
            }
        }
        else if (m_cCurrentStateInfo.nameHash == m_nWellExitLeftState ||
            m_cCurrentStateInfo.nameHash == m_nWellExitRightState)
        {
            // Once the exit animation is interruptible, directional input cuts it short: pressing
            // forward starts moving, and pressing backward turns.
            if (IsInterruptable == true)
            {
                if (InputInFacingDirection == true)
                {
                    SetState(JAWStateMachine.SMStates.AbeMovement);
                    return;
                }
                else if (InputInOppositeFacingDirection == true)
                {
                    SetState(JAWStateMachine.SMStates.AbeTurn);
                    return;
                }
            }

            if (m_wellInteract != null)
            {
                // Pulls the root to the landing location and the spline's rotation between 28% and
                // 60% of the exit clip.
                m_cAnimator.MatchTarget(m_wellInteract.LandingLocation.position,
                this.SmartSplineController.Rotation,
                AvatarTarget.Root,
                new MatchTargetWeightMask(Vector3.one, 1.0f),
                0.28f,
                0.6f);
            }
        }
        else if (m_cCurrentStateInfo.nameHash == m_nIdleState &&
            !this.m_cAnimator.IsInTransition(0))
        {
            // When the animator settles in idle, the state machine follows it into AbeIdle.
            SetState(JAWStateMachine.SMStates.AbeIdle);
            return;
        }
    }

    private void ExitWellExit()
    {
        if (m_wellInteract != null)
        {
            // The well's scripted event receives the ExitWell input, whether or not the well is
            // on.
            ScriptedEvent cScriptedEvent = m_wellInteract.GetComponent<ScriptedEvent>();
            if (cScriptedEvent != null)
            {
                cScriptedEvent.Input(ScriptedEvent.ScriptedEventMethod.ExitWell, ScriptedEvent.ScriptedEventMask.Abe);
            }
        }

        // Restores the collisions, gravity and spline control that were turned off when the well
        // trip began.
        m_bIgnoreFloorCollisions = false;
        m_bIgnoreWallCollisions = false;
        m_bIgnoreTriggerCollisions = false;
        SetPhysicsCollisions();

        GravityEnabled = true;
        this.SmartSplineController.PositioningOffSpline = false;
        this.SmartSplineController.RotatingOffSpline = false;

        m_invulnerable = false;
        // After a fall-in, the well's on/off state saved in FallEnterWellEnter is restored. It
        // goes to the saved well if there is one, or to the current well otherwise.
        if (m_fallenIntoWell == true)
        {
            (m_savedWell != null ? m_savedWell : m_wellInteract).On = m_savedWellState;
        }
        // The fall bookkeeping is cleared so the next normal well entry does not restore a stale
        // state.
        m_fallenIntoWell = false;
        m_savedWell = null;

        m_bUsingTransport = false;

        // The spirit ring and shadow come back and garbage is collected again, to match
        // EnterWellEnter.
        ShowSpiritRing();
        EnableShadow();

        App.getInstance().GarbageCollect();
    }

    // Fall Enter Well
    private void FallEnterWellEnter()
    {
        m_eState = States.FallEnterWell;

        // Like EnterWellEnter, this releases gravity and the spline, but it drives Abe itself from
        // a timer instead of with MatchTarget.
        GravityEnabled = false;
        this.SmartSplineController.PositioningOffSpline = true;
        this.SmartSplineController.RotatingOffSpline = true;

        SetAnimatorFlag(AnimatorFlag.tWellBallistic, true);

        // The target is flattened to Abe's height so that the fall turns him only around the
        // vertical axis.
        Vector3 dir = m_wellInteract.GetTargetPosition();
        dir.y = this.transform.position.y;
        this.MatchTargetRotation = Quaternion.LookRotation(dir - this.transform.position, Vector3.up);

        // The facing direction is stored so ExitWellExecute can pick the matching exit animation.
        if (this.m_cSmartSplineController.FacingRight)
        {
            m_intialWellFacingRight = true;
        }
        else
        {
            m_intialWellFacingRight = false;
        }

        m_bIgnoreFloorCollisions = true;
        m_bIgnoreWallCollisions = true;
        m_bIgnoreTriggerCollisions = true;
        SetPhysicsCollisions();

        m_invulnerable = true;

        // fall into well values
        m_fallTimer = 0f;
        // The starting rotation and position are the fixed starting points for the interpolation
        // in FallEnterWellExecute.
        m_startRotation = this.transform.rotation;
        m_startPosition = this.transform.position;
        // The well's on state and the well itself are saved, then On is forced to
        // UseOnPositionWhenFalling for the fall. ExitWellExit restores the saved value because
        // m_fallenIntoWell is set.
        m_savedWellState = m_wellInteract.On;
        m_savedWell = m_wellInteract;
        m_wellInteract.On = m_wellInteract.UseOnPositionWhenFalling;
        m_fallenIntoWell = true;

        m_bUsingTransport = true;
    }

    private void FallEnterWellExecute()
    {
        if (this.m_cAnimator.IsInTransition(0))
        {
            return;
        }

        // The fall timer only advances while the animator is not blending.
        m_fallTimer += Time.deltaTime;
        if (m_fallTimer > m_fallTime)
        {
            Transform landingLocation;
            // The landing location is chosen from UseOnPositionWhenFalling rather than from
            // LandingLocation.
            if (m_wellInteract.UseOnPositionWhenFalling)
            {
                landingLocation = m_wellInteract.OnLandingLocation;
            }
            else
            {
                landingLocation = m_wellInteract.OffLandingLocation;
            }

            bool teleportBallistically = ((landingLocation.position - m_wellInteract.transform.position).sqrMagnitude > 3) ? true : false;


            // The route order is the same as in EnterWellExecute, but this path does not blow the
            // well or notify a scripted event.
            if (m_wellInteract.On == true &&
                m_wellInteract.exitWell != null)
            {
                m_wellInteract.StartCameraTransition(m_wellInteract.exitWell.transform.position, m_wellInteract.TeleportDuration);
                m_wellInteract = m_wellInteract.exitWell;
                Teleport(m_wellInteract.GetTargetPosition(), transform.rotation, true, false, false);
                SetState(JAWStateMachine.SMStates.AbeExitWell);
            }
            else if (landingLocation != null && landingLocation.gameObject.GetComponent<Well>() != null)
            {
                m_wellInteract = landingLocation.gameObject.GetComponent<Well>();
                SetState(JAWStateMachine.SMStates.AbeWellBallistic);
            }
            else if (landingLocation != null && teleportBallistically)
            {
                SetState(JAWStateMachine.SMStates.AbeWellBallisticToPlatform);
            }
            else
            {
                SetState(JAWStateMachine.SMStates.AbeExitWell);
            }
        }
        else
        {
            // The fall progresses linearly over m_fallTime. For example, with m_fallTime 1 and a
            // timer of 0.25, Abe is a quarter of the way in rotation and position. The end
            // position is the well's target position lowered by the standing capsule height.
            float percent = m_fallTimer / m_fallTime;
            transform.rotation = Quaternion.Lerp(m_startRotation, MatchTargetRotation, percent);
            transform.position = Vector3.Lerp(m_startPosition, WellInteract.GetTargetPosition() - new Vector3(0.0f, m_fCapsuleHeightStanding, 0.0f), percent);
        }
    }

    private void FallEnterWellExit()
    {
        // Calls EnterWell on the well m_wellInteract holds at this point, which matches what a
        // walked-in entry does.
        m_invulnerable = false;

        // Simulate Enter well
        m_wellInteract.EnterWell();

        m_bUsingTransport = false;
    }

    // Well Ballistic
    private void WellBallisticEnter()
    {
        m_eState = States.WellBallistic;

        // Gravity and the spline are released for the flight. WellBallisticExit restores them.
        GravityEnabled = false;
        this.SmartSplineController.PositioningOffSpline = true;
        this.SmartSplineController.RotatingOffSpline = true;

        // The roll is triggered only if the animator is not already rolling, so repeated hops from
        // well to well do not restart it.
        if (m_cCurrentStateInfo.nameHash != m_nWellBallisticRollState)
        {
            SetAnimatorFlag(AnimatorFlag.tWellBallisticRoll, true);
        }

        // A Ballistic component is added for each launch. WellBallisticExecute treats its absence
        // as the end of the flight.
        m_cBallistic = gameObject.AddComponent<Ballistic>();
        // Aims 3 units above the target well's position, using that well's ExitSpeed and
        // JumpHeight.
        m_cBallistic.Launch_SpeedAndHeight(this.transform.position, m_wellInteract.GetTargetPosition() + new Vector3(0.0f,3.0f,0.0f), m_wellInteract.ExitSpeed, m_wellInteract.JumpHeight);

        this.transform.LookAt(m_wellInteract.transform.position);

        // The camera moves to the flight's finish position over the same duration as the flight.
        m_wellInteract.StartCameraTransition(m_cBallistic.FinishPosition, m_cBallistic.Duration);

        m_invulnerable = true;

        // The exit-delay timer is reset here, and WellBallisticExecute starts it once Abe has
        // landed.
        m_cBalisticWellExitTimer.Reset();

        AkSoundEngine.PostEvent("Play_wells_pop_out_multi", gameObject);

        this.m_bUsingTransport = true;
    }

    private void WellBallisticExecute()
    {
        if (this.m_cAnimator.IsInTransition(0))
        {
            return;
        }

        // Nothing happens while the Ballistic component is present, that is, while Abe is still in
        // flight.
        if (GetComponent<Ballistic>() == null)
        {
            this.transform.position = m_wellInteract.GetTargetPosition(); //Use the minecart target position to avoid skewing when using the enter animation for exiting wells.
            Transform landingLocation = m_wellInteract.LandingLocation;

            // Uses the same squared-distance test as the other well routes: more than 3 (about
            // 1.73 units) counts as far.
            bool teleportBallistically = ((landingLocation.position - m_wellInteract.transform.position).sqrMagnitude > 3) ? true : false;


            // An active well with a linked exit well blows, becomes the exit well, and teleports
            // Abe there to climb out.
            if (m_wellInteract.On == true && m_wellInteract.exitWell != null)
            {
                m_wellInteract.Blow();
                m_wellInteract = m_wellInteract.exitWell;
                Teleport(m_wellInteract.GetTargetPosition(), transform.rotation, true, false, false);
                SetState(JAWStateMachine.SMStates.AbeExitWell);
            }
            else if (landingLocation != null && landingLocation.gameObject.GetComponent<Well>() != null)
            {
                // Abe is held at the well's enter/exit point until the delay timer expires. Only
                // then does the well blow and Abe hop to the next well.
                transform.position = m_wellInteract.m_cWellEnterExitPosition.position;

                //if the timer is expired, transport to the next cart
                if (m_cBalisticWellExitTimer.State == Timer.TimerState.Expired)
                {
                    m_wellInteract.Blow();
                    m_wellInteract = landingLocation.gameObject.GetComponent<Well>();
                    SetState(JAWStateMachine.SMStates.AbeWellBallistic);
                }
            }
            else if (landingLocation != null && teleportBallistically)
            {
                // Abe is held in the same way before the flight to a distant platform.
                transform.position = m_wellInteract.m_cWellEnterExitPosition.position;

                //if the timer is expired, we need to ballistic to the target loction
                if (m_cBalisticWellExitTimer.State == Timer.TimerState.Expired)
                {
                    m_wellInteract.Blow();
                    SetState(JAWStateMachine.SMStates.AbeWellBallisticToPlatform);
                }
            }
            else
            {
                SetState(JAWStateMachine.SMStates.AbeExitWell);
            }

            // Whenever the timer is not counting down, it is started with
            // m_fBalisticWellExitDelay, so the hold branches above wait for that delay before
            // acting.
            if (m_cBalisticWellExitTimer.State != Timer.TimerState.CountingDown)
                m_cBalisticWellExitTimer.Start(m_fBalisticWellExitDelay);
        }
    }

    private void WellBallisticExit()
    {
        // Restores gravity, spline control and the shadow. Collisions are not restored here.
        GravityEnabled = true;
        this.SmartSplineController.PositioningOffSpline = false;
        this.SmartSplineController.RotatingOffSpline = false;

        m_invulnerable = false;
        m_bUsingTransport = false;

        EnableShadow();
    }

    // Well Ballistic To Platform
    private void WellBallisticToPlatformEnter()
    {
        // Shares m_eState with the well-to-well hop.
        m_eState = States.WellBallistic;

        GravityEnabled = false;
        this.SmartSplineController.PositioningOffSpline = true;
        this.SmartSplineController.RotatingOffSpline = true;

        // The flight animation is triggered only if the animator is not already in it.
        if (m_cCurrentStateInfo.nameHash != m_nWellBallisticState)
        {
            SetAnimatorFlag(AnimatorFlag.tWellBallistic, true);
        }

        m_cBallistic = gameObject.AddComponent<Ballistic>();
        // The flight aims directly at the landing location, with no offset added.
        m_cBallistic.Launch_SpeedAndHeight(this.transform.position, m_wellInteract.LandingLocation.position, m_wellInteract.ExitSpeed, m_wellInteract.JumpHeight);

        this.transform.forward = m_wellInteract.transform.forward;

        // The spline tangent is taken at the on-controller's current T. endYAngle is the unsigned
        // angle from Abe's forward direction to that tangent, in the range 0 to 180 degrees; for
        // example, a perpendicular tangent gives 90.
        splineTangent = m_wellInteract.m_cOnController.BezierSplineGO.CalculateTangent(m_wellInteract.m_cOnController.m_position.T);
        endYAngle = Vector3.Angle(this.transform.forward, splineTangent);
        startYAngle = this.transform.eulerAngles.y;

        // m_length is set to the flight duration and m_time restarts at 0, ready for timing over
        // the flight.
        m_length = m_cBallistic.Duration;
        m_time = 0f;

        // The Euler angles are saved after Abe's forward is set to the well's forward, and before
        // his rotation is snapped to the well's rotation.
        startRotation = this.transform.eulerAngles;
        this.transform.rotation = m_wellInteract.transform.rotation;

        // The camera moves to the flight's end point over the flight's duration, and Abe stays
        // invulnerable and marked as using transport until WellBallisticExit.
        m_wellInteract.StartCameraTransition(m_cBallistic.FinishPosition, m_cBallistic.Duration);

        m_invulnerable = true;

        AkSoundEngine.PostEvent("Play_wells_pop_out_multi", gameObject);

        this.m_bUsingTransport = true;
    }
}
