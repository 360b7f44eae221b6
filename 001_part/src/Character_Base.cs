/*
 * Runs a character's per-frame work: Update handles going off screen, averages the controller
 * velocity over about a quarter second, corrects edge overhangs, resizes the collider from
 * animation curves, fades shadow luminance, resolves cover, and decides whether the base state
 * update runs this frame. OnAnimatorMove turns root motion, gravity, air resistance and hand or
 * foot match error into a spline-constrained CharacterController move, then sphere-casts for
 * ground to set the falling, grounded and hit flags and re-syncs the spline controller. Bee and
 * bat distances are reported by other code through BeesInRange(float) and BatInRange(float), and
 * DoBeeAndBatControl consumes them and resets them to infinity. The time-slice methods keep the
 * on-screen, off-screen and no-movement flags that throttle work. Ragdoll requests store a pending
 * impulse and splatter rotation that SpawnRagdoll applies once and then clears.
 */
using System;
using UnityEngine;

/// <summary>
/// Base class for moving, animated objects in game.
/// </summary>
public partial class Character : JAWStateDriven
{
    /// <summary>
    /// Custom implementation of Update;
    /// all the stuff that needs to be done in an Update phase should be placed here.
    /// </summary>
    public override void Update()
    {
        // Jump-driven animations (ie, jumping) no longer offset character on-screen.
        if (Animator.feetPivotActive != 0f)
        {
            // A feetPivotActive of 0 puts the animator pivot at the body centre of mass instead of
            // the feet; forcing it back every frame undoes any other code that raised it.
            Animator.feetPivotActive = 0f;
        }

        // One-shot: the flag is cleared on the first off-screen frame, so hiding, pausing and the
        // death plane effect happen only once.
        if (m_bDeactivateWhenOffScreen)
        {
            // Disable as soon as we're offscreen
            if (!IsCharacterControllerOnScreen)
            {
                m_bDeactivateWhenOffScreen = false;
                hidden = true;
                PauseAnimator = true;

                // Collison will stop us going any further, so find the
                // viewport position on our current X/Z and set to bottom of viewport
                Vector3 position = transform.position;
                // Viewport y of 0 is the bottom edge of the screen, while x and depth are kept, so
                // converting back gives the world point at the bottom of the view in line with the
                // character.
                Vector3 viewportPosition = App.camera.cCamera.WorldToViewportPoint(transform.position);
                viewportPosition.y = 0.0f;

                // Pass our final screen position to the death effect.
                m_cDeathPlaneEffect.StartDeathPlaneEffect(App.camera.cCamera.ViewportToWorldPoint(viewportPosition));
            }
        }

        Vector3 movementVelocity = Vector3.zero;
        // The averaging window spans about 0.26 s of frames at the current frame time: at 60 fps
        // (0.0167 s) that is 15 samples; at 10 fps (0.1 s) it computes 2 and is raised to the
        // minimum of 4.
        m_nAverageVelocityFrames = (int)(0.26f / Time.deltaTime);

        if (m_nAverageVelocityFrames < 4)
        {
            m_nAverageVelocityFrames = 4;
        }

        // Drops the oldest samples until there is room for one more, so after the add the list
        // holds at most the window size; a loop is used because the window can shrink by several
        // samples when the frame rate rises.
        while (m_qCharacterControllerVelocities.Count >= m_nAverageVelocityFrames)
        {
            m_qCharacterControllerVelocities.RemoveAt(0);
        }

        // A sample is recorded even while the controller is disabled, so the window stays full and
        // ready when it is re-enabled.
        m_qCharacterControllerVelocities.Add(m_cCharacterController.velocity);

        // With the controller disabled the sum stays zero, which makes the average zero for that
        // frame.
        if (m_cCharacterController.enabled)
        {
            foreach (Vector3 velocity in m_qCharacterControllerVelocities)
            {
                movementVelocity += velocity;
            }
        }

        // The count is at least 1 after the add, so this never divides by zero. Example: samples
        // (2,0,0), (2,0,0), (0,0,0), (0,0,0) average to (1,0,0).
        m_vecAverageVelocity = movementVelocity * (1.0f / (float)m_qCharacterControllerVelocities.Count);

        // Everything in this block is skipped for characters that cannot get on screen, which
        // include edge correction, resizing, shadow fading and cover.
        if (m_bCanGetOnScreenFlag)
        {
            // Add edge detect correction
            if (m_vecAverageVelocity.magnitude < 2.0f && m_bOnGround && GravityEnabled)
            {
                // Probes sit one collider radius either side along the spline. Each ray starts at
                // half height above the transform and is one height long, so it checks down to
                // half a height below the transform.
                Vector3 leftEdgePosition = m_cSmartSplineController.CalculatePointAlongSpline(-m_cCharacterController.radius);
                Vector3 rightEdgePosition = m_cSmartSplineController.CalculatePointAlongSpline(m_cCharacterController.radius);
                leftEdgePosition.y = transform.position.y + m_cCharacterController.height * 0.5f;
                rightEdgePosition.y = transform.position.y + m_cCharacterController.height * 0.5f;
                bool isLeftColliderFloored = Physics.Raycast(leftEdgePosition, -Vector3.up, m_cCharacterController.height, PhysicsMasks.FloorLayerMask);
                bool isRightColliderFloored = Physics.Raycast(rightEdgePosition, -Vector3.up, m_cCharacterController.height, PhysicsMasks.FloorLayerMask);

                // Correction applies only when exactly one edge has floor beneath it, meaning the
                // capsule hangs over a ledge.
                if ((isLeftColliderFloored && !isRightColliderFloored) ||
                    (!isLeftColliderFloored && isRightColliderFloored))
                {
                    Vector3 raycastTestPosition = Vector3.zero;

                    if (isLeftColliderFloored && !isRightColliderFloored)
                    {
                        // A second probe is placed on the floored side at
                        // m_fEdgeCheckCapsulePercentage of a radius. Example: radius 0.5 and a
                        // percentage of 0.6 give a probe 0.3 along that side.
                        raycastTestPosition = m_cSmartSplineController.CalculatePointAlongSpline(-m_cCharacterController.radius * m_fEdgeCheckCapsulePercentage);
                    }
                    else if (!isLeftColliderFloored && isRightColliderFloored)
                    {
                        raycastTestPosition = m_cSmartSplineController.CalculatePointAlongSpline(m_cCharacterController.radius * m_fEdgeCheckCapsulePercentage);
                    }

                    raycastTestPosition.y = transform.position.y + m_cCharacterController.height * 0.5f;

                    if (!Physics.Raycast(raycastTestPosition, -Vector3.up, m_cCharacterController.height, PhysicsMasks.FloorLayerMask))
                    {
                        if (isLeftColliderFloored)
                        {
                            // The target point minus the current position becomes a delta, which
                            // the spline controller constrains before CharacterController.Move
                            // applies collision. Continuing the example, the shift is 0.5 × (1 −
                            // 0.6) = 0.2 toward the side with no floor, with the gravity delta
                            // added.
                            m_cCharacterController.Move(m_cSmartSplineController.Move(m_cSmartSplineController.CalculatePointAlongSpline(m_cCharacterController.radius * (1.0f - m_fEdgeCheckCapsulePercentage)) - transform.position + CalculateGravityDelta(), !SmartSplineController.m_bRotatingOffSpline));
                        }
                        else
                        {
                            m_cCharacterController.Move(m_cSmartSplineController.Move(m_cSmartSplineController.CalculatePointAlongSpline(-m_cCharacterController.radius * (1.0f - m_fEdgeCheckCapsulePercentage)) - transform.position + CalculateGravityDelta(), !SmartSplineController.m_bRotatingOffSpline));
                        }
                    }
                }
            }

            // The collider follows the animator's height and radius curve parameters, but only
            // changes when a value moves more than 0.1 from the last applied one. Example: a
            // stored height of 1.8 ignores 1.85 and resizes at 1.6.
            if (m_bResizeCharacterControllerSizeFromCurve)
            {
                float curveHeight = m_cAnimator.GetFloat("fHeight");
                float curveRadius = m_cAnimator.GetFloat("fRadius");
                if ((curveHeight != m_fHeight && Mathf.Abs(curveHeight - m_fHeight) > 0.1f)
                    || (curveRadius != m_fRadius && Mathf.Abs(curveRadius - m_fRadius) > 0.1f))
                {
                    // The centre sits at half the new height plus m_fHeightOffset, so the
                    // capsule's bottom stays at the offset above the transform.
                    ResizeCharacterController(curveHeight, curveRadius, new Vector3(0, curveHeight / 2 + m_fHeightOffset, 0));

                    m_fHeight = curveHeight;
                    m_fRadius = curveRadius;
                }
            }

            if (Type != Types.AbeElum)
            {
                // Targets 0 while in shadow and the initial luminance otherwise. Lerping by
                // deltaTime × 4 closes about 6.7% of the remaining gap per frame at 60 fps, giving
                // a gradual fade.
                float fCornerLuminance = InShadow ? 0.0f : m_fInitialShadowLuminance;
                fShadowLuminance = Mathf.Lerp(fShadowLuminance, fCornerLuminance, Time.deltaTime * 4);

                // Material writes happen only on frames where the faded value changed since the
                // last write.
                if (fShadowLuminance != fLastShadowLuminance)
                {
                    for (int i = 0; i < m_acSkinnedMeshRenderer.Length; i++)
                    {
                        SkinnedMeshRenderer r = m_acSkinnedMeshRenderer[i];

                        // Renderer.materials returns per-renderer material instances, so the
                        // luminance change affects this character only.
                        for (int j = 0; j < r.materials.Length; j++)
                        {
                            Material m = r.materials[j];
                            // Only materials using this shader receive the shadow luminance
                            // property.
                            if (m.shader.name == "BumpSpecProbed")
                            {
                                m.SetFloat("_fShadowLuminance", fShadowLuminance);
                            }
                        }
                    }

                    fLastShadowLuminance = fShadowLuminance;
                }
            }

            // Cover resolution
            m_bInCover = false;
            // Cover state is cleared every frame and rebuilt by the zones; the first zone in list
            // order whose ProcessCover returns true ends the search.
            m_cCoverZone = null;

            for (int i = 0; i < CoverZone.m_lstCoverZones.Count; i++)
            {
                if (CoverZone.m_lstCoverZones[i].ProcessCover(this))
                {
                    break;
                }
            }
        }

        if (m_bBlobShadowToggleEnable)
        {
            // The blob shadow child is looked up lazily; on the frame it is found, no toggling
            // happens yet.
            if (m_oBlobShadowGO == null)
            {
                m_oBlobShadowGO = transform.FindChild("Blob Shadow").gameObject;
            }
            else
            {
                // The shadow is hidden while airborne or with gravity off and shown only when
                // grounded with gravity. SetActive is called only when the state actually changes.
                if (!GravityEnabled || !m_bOnGround)
                {
                    if (m_oBlobShadowGO.activeSelf)
                    {
                        m_oBlobShadowGO.SetActive(false);
                    }
                }
                else if (!m_oBlobShadowGO.activeSelf)
                {
                    m_oBlobShadowGO.SetActive(true);
                }
            }
        }

        // With time slicing on, the base state update runs when on screen, or when bounds
        // detection is on and the character can get on screen, or otherwise when it is close to
        // the screen. In the bounds detection case the close flag is never consulted.
        if (m_bTimeSliceDisableJAWOnInactiveSpline)
        {
            if (m_bOnScreenFlag)
            {
                base.Update();            
            }
            else if(m_bTimeSliceDetectActiveBounds)
            {
                if(m_bCanGetOnScreenFlag)
                {
                    base.Update();
                }
            }
            else if (m_bCloseToOnScreenFlag)
            {
                base.Update();
            }
         }
        else
        {
            // Without time slicing the base state update runs every frame.
            base.Update();
        }      
                    
        // Handling optimization per custom levels
        if(m_bTimeSliceCustomLevelAtUpdateEnable && m_bTimeSliceCustomLevelAtUpdateFlag)
        {
            // Clearing the request flag first makes the per-level setup run once, until something
            // sets the flag again.
            m_bTimeSliceCustomLevelAtUpdateFlag = false;
            
            // Levels are matched by comparing the current level name with the enum member's name.
            if(App.getInstance().GetCurrentLevelName() == LevelList.ScriptedEventLevels.FreeFireZone.ToString())
            {
                // These per-level flags are only ever turned on here and never off.
                if(!m_bOffscreenVisorScannerOptimization)
                {
                    m_bOffscreenVisorScannerOptimization = true;
                }
                if(!m_bTimeSliceFarOffScreenFreezeEnable)
                {
                    m_bTimeSliceFarOffScreenFreezeEnable = true;
                }
                if(!m_bTimeSliceOffscreenAnimationEnable)
                {
                    m_bTimeSliceOffscreenAnimationEnable = true;
                }
                if(!m_bTimeSliceResizeHearingBoundsOffScreenEnable)
                {
                    m_bTimeSliceResizeHearingBoundsOffScreenEnable = true;
                }
                if(!m_bTimeSliceStateNonPreciseDecisionEnable)
                {
                    m_bTimeSliceStateNonPreciseDecisionEnable = true;
                }
            }
            else if(App.getInstance().GetCurrentLevelName() == LevelList.ScriptedEventLevels.ParaNest_Chase.ToString())
            {
                // Offscreen animation flag turns on the generic base optimization for this level's process
                if(!m_bTimeSliceOffscreenAnimationEnable)
                {
                    m_bTimeSliceOffscreenAnimationEnable = true;
                }                
            }
            else if(App.getInstance().GetCurrentLevelName() == LevelList.ScriptedEventLevels.Zulag1_p2_1_Return.ToString())
            {
                if(!m_bTimeSliceOffscreenAnimationEnable)
                {
                    m_bTimeSliceOffscreenAnimationEnable = true;
                }
            }
        }
        
        // These run after the base update, so the on-screen flags read at the top of the next
        // Update reflect this frame's final position.
        SortFollowers();
        UpdateOnScreenFlags();

        // Recorded after all of this frame's Update moves.
        m_lastPosition = transform.position;

        if (m_lstBloodSplatters.Count > 0)
        {
            // Walks backwards so that RemoveAt does not shift unvisited entries. A splatter is
            // dropped once it is destroyed (a Unity null) or is no longer parented to m_Chest.
            for (int i = m_lstBloodSplatters.Count - 1; i >= 0; i--)
            {
                if (m_lstBloodSplatters[i] == null || m_lstBloodSplatters[i].transform.parent != m_Chest)
                {
                    m_lstBloodSplatters.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Drives the upper body reaction and sound when bees or bats are close.
    /// </summary>
    protected void DoBeeAndBatControl(string strUpperBodyName, string strSFXEnableEvent, string strSFXDisableEvent)
    {
        // The reaction applies only in states listed in the upper-body mask; in any other state
        // the override is cancelled and the sound stopped.
        if (m_dictUpperBodyStateMask.ContainsKey(State))
        {
            // Bee control
            if (BeesInRange() || BatsInRange())
            {
                // AbeElum uses the third override channel. Other characters cancel the override
                // while running and apply it otherwise.
                if (this is AbeElum)
                {
                    m_cUpperBodyControl.OverRide3(strUpperBodyName);
                }
                else
                {
                    if (m_bRunning)
                    {
                        m_cUpperBodyControl.CancelOveride(strUpperBodyName);
                    }
                    else
                    {
                        m_cUpperBodyControl.Overide(strUpperBodyName);
                    }
                }

                // If we're in range, the bees went from out to in.
                if (m_bPlayingBeeAttackSound == false)
                {
                    AkSoundEngine.PostEvent(strSFXEnableEvent, gameObject);
                    m_bPlayingBeeAttackSound = true;
                }
            }
            else if (BeesOutRange() || BatsOutRange())
            {
                if (this is AbeElum)
                {
                    m_cUpperBodyControl.CancelOverRide3(strUpperBodyName);
                }
                else
                {
                    m_cUpperBodyControl.CancelOveride(strUpperBodyName);
                }

                StopBeeSound(strSFXDisableEvent);
            }
        }
        else
        {
            if (this is AbeElum)
            {
                m_cUpperBodyControl.CancelOverRide3(strUpperBodyName);
            }
            else
            {
                m_cUpperBodyControl.CancelOveride(strUpperBodyName);
            }

            StopBeeSound(strSFXDisableEvent);
        }

        // Resetting to infinity means callers must report distances again before the next call. If
        // nothing reports, the distance exceeds any finite out threshold and the override is
        // cancelled.
        m_fBeeRange = float.PositiveInfinity;
        m_fBatRange = float.PositiveInfinity;
    }

    protected void StopBeeSound(string strSFXDisableEvent)
    {
        // Guarded so the disable event is posted only once per enable event.
        if (m_bPlayingBeeAttackSound)
        {
            AkSoundEngine.PostEvent(strSFXDisableEvent, gameObject);
            m_bPlayingBeeAttackSound = false;
        }
    }

    /// <summary>
    /// Keeps the smallest distance reported since the last reset. Example: reports of 5, 3 and 7
    /// leave 3.
    /// </summary>
    public void BeesInRange(float fRange)
    {
        if (fRange < m_fBeeRange)
        {
            m_fBeeRange = fRange;
        }
    }

    public void BatInRange(float fRange)
    {
        if (fRange < m_fBatRange)
        {
            m_fBatRange = fRange;
        }
    }

    /// <summary>
    /// Strictly less than the threshold; a distance equal to it does not count as in range.
    /// </summary>
    private bool BeesInRange()
    {
        if (m_fBeeRange < m_fBeeInRange)
        {
            return true;
        }
        return false;
    }

    private bool BeesOutRange()
    {
        if (m_fBeeRange > m_fBatOutRange)
        {
            return true;
        }
        return false;
    }


    private bool BatsInRange()
    {
        if (m_fBatRange < m_fBatInRange)
        {
            return true;
        }
        return false;
    }

    private bool BatsOutRange()
    {
        if (m_fBatRange > m_fBatOutRange)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the spline point ahead in the facing direction: distance plus offset when facing
    /// right, negated otherwise. Example: a jump of 2 with offset 0.5 facing left samples −2.5.
    /// </summary>
    protected Vector3 GetJumpPosition(float fJumpDistance, float fOffset = 0.0f)
    {
        Vector3 v = Vector3.zero;

        if (FacingRight)
        {
            v = SmartSplineController.CalculatePointAlongSpline(fJumpDistance + fOffset);
        }
        else
        {
            v = SmartSplineController.CalculatePointAlongSpline(-fJumpDistance - fOffset);
        }

        // Raised to mid-height, the same height the edge probes use, so the point suits a downward
        // raycast.
        v.y = transform.position.y + m_cCharacterController.height * 0.5f;

        return v;
    }

    /// <summary>
    /// Used when time slice needs to start over and take fresh readings on the screen state
    /// </summary>
    public void ResetTimeSlice()
    {
        // Clears the decision and off-screen state so the next UpdateScreenBehaviorTimeSlice calls
        // start from fresh readings.
        m_bTimeSliceNonPreciseDecisionFlag = false;
        m_fTimeSliceNonPreciseDecisionAccumTime = 0.0f;
        m_nTimeSliceNonPreciseDecisionCount = 0;
        m_bTimeSliceOffscreenFlag = false;
        
        // Unless the pause state is still INITIALIZED, animation goes back to waiting for
        // off-screen and its speed is restored.
        if(m_bTimeSliceOffscreenAnimationEnable && 
           m_eTimeSliceOffscreenAnimationPauseState != TimeSliceAnimationPauseState.INITIALIZED)
        {
            m_eTimeSliceOffscreenAnimationPauseState = TimeSliceAnimationPauseState.WaitForOffscreen;
            UnPauseAnimationSpeed();
        }
        
        if(m_bTimeSliceStateNonPreciseDecisionEnable)
        {
            m_bTimeSliceNonPreciseDecisionFlag = false;
        }
        
        // The no-movement flag is cleared here.
        m_bTimeSliceOnScreenNoMovementFlag = false;
    }
    
    /// <summary>
    /// Sets up processing of on / off screen behavior for the time slice logic
    /// </summary>
    public void UpdateScreenBehaviorTimeSlice(float deltaTime)
    {
        // Base logic - turn on edge detect then leave it on        
        if(m_bTimeSliceLastScreenOnOffEdgeDetectEnable)
        {
            // Rising-edge detection: ResetTimeSlice runs once when the character becomes visible
            // or reachable. The flag is cleared while off screen so the next return triggers it
            // again.
            if(m_bOnScreenFlag || m_bCanGetOnScreenFlag)
            {
                if(!m_bTimeSliceLastScreenOnOffEdgeDetect)
                {
                    ResetTimeSlice();
                    m_bTimeSliceLastScreenOnOffEdgeDetect = true;
                }
            }
            else
            {
                m_bTimeSliceLastScreenOnOffEdgeDetect = false;
            }
        }
        
        // Setting up the non-precise on/off screen flag for the process     
        if(m_bTimeSliceStateNonPreciseDecisionEnable)
        {
            // Turn this off when seeing the character
            if(m_bOnScreenFlag || m_bCanGetOnScreenFlag)
            {
                // While visible, the decision flag and both its counters are held at zero.
                m_bTimeSliceNonPreciseDecisionFlag = false;
                m_fTimeSliceNonPreciseDecisionAccumTime = 0.0f;
                m_nTimeSliceNonPreciseDecisionCount = 0;
            }
            else
            {
                // Off screen, the flag turns on and accumulates time. After more than 0.6 s it
                // drops for one frame, then turns on again, so it cycles. The count keeps growing
                // across cycles.
                if(!m_bTimeSliceNonPreciseDecisionFlag)
                {
                    m_bTimeSliceNonPreciseDecisionFlag = true;
                    m_fTimeSliceNonPreciseDecisionAccumTime = 0.0f;
                }
                else
                {
                    m_fTimeSliceNonPreciseDecisionAccumTime += deltaTime;
                    if(m_fTimeSliceNonPreciseDecisionAccumTime > 0.6f) // Use delta time.
                    {
                        m_bTimeSliceNonPreciseDecisionFlag = false;
                        m_fTimeSliceNonPreciseDecisionAccumTime = 0.0f;
                    }
                }                
                m_nTimeSliceNonPreciseDecisionCount++;
            }
        }
        
        // Setting up the offscreen flag (non-precise check version) for the process
        if(m_bTimeSliceResizeHearingBoundsOffScreenEnable)
        {
            // Off screen, the flag is set on the first frame and its timer restarts. It is cleared
            // after more than 0.8 s if the character can get on screen, or after
            // TIME_SLICE_OFFSCREEN_WAIT otherwise. On the next off-screen frame it is set again,
            // so it also cycles.
            if(!m_bOnScreenFlag)
            {
                if(!m_bTimeSliceOffscreenFlag)
                {
                    m_bTimeSliceOffscreenFlag = true;
                    m_nTimeSliceOffscreenAccumDeltaTime = 0.0f;
                    m_nTmeSliceOffscreenCount = 0;
                }
                m_nTimeSliceOffscreenAccumDeltaTime += deltaTime;
                m_nTmeSliceOffscreenCount++;
                if(m_bCanGetOnScreenFlag)
                {
                    if(m_nTimeSliceOffscreenAccumDeltaTime > 0.8f)  // Use delta time.
                    {
                        m_bTimeSliceOffscreenFlag = false;
                    }
                }
                else if(m_nTimeSliceOffscreenAccumDeltaTime > TIME_SLICE_OFFSCREEN_WAIT)  // Use delta time.
                {
                    m_bTimeSliceOffscreenFlag = false;
                }
            }
            else
            {
                // Back on screen, the flag and both counters are cleared.
                m_bTimeSliceOffscreenFlag = false;
                m_nTmeSliceOffscreenCount = 0;
                m_nTimeSliceOffscreenAccumDeltaTime = 0.0f;
            }
        }
        
        // "On screen no movement" check
        if(!m_bTimeSliceResizeHearingBoundsOnScreenEnable)
        {
            // With on-screen resizing disabled the flag is forced off.
            m_bTimeSliceOnScreenNoMovementFlag = false;
        }
        else
        {
            if(m_bOnScreenFlag || m_bCanGetOnScreenFlag)
            {
                // Unity's Vector3 inequality uses an approximate comparison, so tiny drift still
                // counts as no movement.
                if(m_vecTimeSliceOnScreenNoMovementLastPosition != transform.position)
                {
                    m_bTimeSliceOnScreenNoMovementTracking = false;
                    m_bTimeSliceOnScreenNoMovementFlag = false;
                }
                else
                {
                    // The first still frame only starts tracking, with the flag still false. Later
                    // still frames raise the flag until more than 0.6 s or
                    // TIME_COUNT_FOR_ON_SCREEN_NO_MOVEMENT frames pass; tracking then ends and
                    // restarts on the next still frame.
                    if(!m_bTimeSliceOnScreenNoMovementTracking)
                    {
                        // Start a new tracking period
                        m_bTimeSliceOnScreenNoMovementTracking = true;
                        m_bTimeSliceOnScreenNoMovementFlag = false;
                        m_nTimeSliceOnScreenNoMovementAccumTime = 0.0f;
                        m_nTimeSliceOnScreenNoMovementAccumCount = 0;
                    }
                    else
                    {
                        // Accumulated means time and count during there is no movement
                        m_bTimeSliceOnScreenNoMovementFlag = true;
                        m_nTimeSliceOnScreenNoMovementAccumTime += deltaTime;
                        m_nTimeSliceOnScreenNoMovementAccumCount++;
                        if(m_nTimeSliceOnScreenNoMovementAccumTime > 0.6f || 
                           m_nTimeSliceOnScreenNoMovementAccumCount > TIME_COUNT_FOR_ON_SCREEN_NO_MOVEMENT)
                        {
                            m_bTimeSliceOnScreenNoMovementTracking = false;
                            m_bTimeSliceOnScreenNoMovementFlag = false;
                        }
                    }
                }
                // The last position is stored only while on screen, so after returning, movement
                // is judged against the position from when it was last visible.
                m_vecTimeSliceOnScreenNoMovementLastPosition = transform.position;
            }    
            else
            {
                m_bTimeSliceOnScreenNoMovementTracking = false;
                m_bTimeSliceOnScreenNoMovementFlag = false;
            }
        }
    }
    
    public bool JAWMatchActive
    {
        get { return m_bJAWMatchActive; }
    }
    
    /// <summary>
    /// While active, every OnAnimatorMove adds the gap between the target and the chosen bones to
    /// the motion delta, until ResetJAWMatch is called.
    /// </summary>
    protected void EnableJAWMatch(JAWMatchTarget eJAWMatchTarget, Vector3 vecTargetPosition)
    {
        m_bJAWMatchActive = true;
        m_eJAWMatchTarget = eJAWMatchTarget;
        m_vecTargetPosition = vecTargetPosition;
    }

    protected void ResetJAWMatch()
    {
        m_bJAWMatchActive = false;
        m_eJAWMatchTarget = JAWMatchTarget.None;
        m_vecTargetPosition = Vector3.zero;
    }
    
    private void UpdateJAWMatch(ref Vector3 vecCharacterControllerDelta)
    {
        if(m_bJAWMatchActive)
        {
            // For a target not handled below, such as None, the error stays zero and the delta is
            // unchanged.
            Vector3 vecError = Vector3.zero;

            switch(m_eJAWMatchTarget)
            {
                case JAWMatchTarget.LeftHand:
                    vecError = m_vecTargetPosition - Animator.GetBoneTransform(HumanBodyBones.LeftHand).position;
                    break;
                    
                case JAWMatchTarget.RightHand:
                    vecError = m_vecTargetPosition - Animator.GetBoneTransform(HumanBodyBones.RightHand).position;
                    break;
                    
                case JAWMatchTarget.InterpolatedHands:
                    // The interpolated cases aim the midpoint of both bones (a Lerp of 0.5) at the
                    // target.
                    vecError = m_vecTargetPosition - Vector3.Lerp(Animator.GetBoneTransform(HumanBodyBones.LeftHand).position, Animator.GetBoneTransform(HumanBodyBones.RightHand).position, 0.5f);
                    break;
                    
                case JAWMatchTarget.LeftFoot:
                    vecError = m_vecTargetPosition - Animator.GetBoneTransform(HumanBodyBones.LeftFoot).position;
                    break;
                    
                case JAWMatchTarget.RightFoot:
                    vecError = m_vecTargetPosition - Animator.GetBoneTransform(HumanBodyBones.RightFoot).position;
                    break;

                case JAWMatchTarget.InterpolatedFeet:
                    vecError = m_vecTargetPosition - Vector3.Lerp(Animator.GetBoneTransform(HumanBodyBones.LeftFoot).position, Animator.GetBoneTransform(HumanBodyBones.RightFoot).position, 0.5f);
                    break;
            }
            
            // The whole error is added in one frame, before spline and collision limits. Example:
            // target (2,0,0) with the hand at (1.5,0,0) adds 0.5 on x.
            vecCharacterControllerDelta = vecCharacterControllerDelta + vecError;
        }
    }
    
    /// <summary>
    /// Unity calls this in place of applying root motion itself, so all of the character's animated
    /// movement goes through here.
    /// </summary>
    private void OnAnimatorMove()
    {
        CollisionFlags collisionFlags = CollisionFlags.None;

        //NOTE: This should probably be moved to a more centralized place
        if (!App.ShouldUpdateMotion)
        {
            // Returning early also skips the motion velocity update at the end.
            return;
        }
        
        // Characters that cannot get on screen get no animation, gravity or lift movement at all.
        if (!m_bCanGetOnScreenFlag)
        {
            return;
        }

        // Store this for rollback
        m_sPositionInfoLastFrame.cBezierSplineGO = SmartSplineController.BezierSplineGO;
        m_sPositionInfoLastFrame.sPosition = SmartSplineController.m_position;

        if(SmartSplineController.m_bRotatingOffSpline)
        {
            // The animator's rotation is applied only while rotating off the spline.
            transform.rotation = transform.rotation * m_cAnimator.deltaRotation;
        }
        
        if (m_cSmartSplineController != null && m_cCharacterController != null)
        {
            Vector3 positionDelta = Vector3.zero;

            if (ApplyAnimatorDelta)
            {
                if (m_bJAWTMActive)
                {
                    // Scales only the horizontal root motion. Example: a scale of 0.5 turns (0.2,
                    // 0.1, 0.4) into (0.1, 0.1, 0.2).
                    positionDelta = new Vector3(m_cAnimator.deltaPosition.x * m_fJAWTMScale, m_cAnimator.deltaPosition.y, m_cAnimator.deltaPosition.z * m_fJAWTMScale);
                }
                else
                {
                    positionDelta = m_cAnimator.deltaPosition;
                }
            }
            
            if (GravityEnabled)
            {
                // Animation, gravity, air resistance and match error are summed before the spline
                // constraint, so all of them are limited together.
                positionDelta += CalculateGravityDelta();
            }

            if (m_bFalling && m_bApplyAirResistance)
            {
                positionDelta += CalculateAirResistance(m_vecFallForwardVelocity);
            }
            else
            {
                // Air resistance offset is cleared whenever the character is not falling or
                // resistance is off.
                m_vecAirResistancePosition = Vector3.zero;
            }

            UpdateJAWMatch(ref positionDelta);

            if(HasValidSplineController)
            {
                // The spline controller returns the constrained delta. It replaces the raw delta
                // except while positioning off the spline, when the raw delta is used.
                Vector3 position = m_cSmartSplineController.Move(positionDelta, !SmartSplineController.m_bRotatingOffSpline);
                if(!SmartSplineController.PositioningOffSpline)
                {
                    positionDelta = position;
                }            
            }

            // The tracked lift's displacement since the last frame is applied first, so a
            // character standing on it is carried along with it.
            if (m_cLiftHitTransform != null)
            {
                Vector3 basePosition = m_cLiftHitTransform.position;

                m_cCharacterController.Move(basePosition - mLastLiftPosition);
                mLastLiftPosition = basePosition;
            }

            if (m_cCharacterController.enabled)
            {
                // Move returns collision flags. When the controller is disabled the transform
                // moves without collision and the flags stay None.
                collisionFlags = m_cCharacterController.Move(positionDelta);
            }
            else
            {
                transform.position += positionDelta;
            }

            //NOTE: This needs to be done to fix an error that seems to be present
            //in our custom character controller
            collisionFlags &= ~(CollisionFlags.Below);

            //If the ground is really close, we want to glue the character to it, as otherwise it may not register
            float radius = m_cCharacterController.radius;
            Vector3 beginPosition = transform.position;
            // The cast starts at the top sphere centre, height minus radius. Example: height 2 and
            // radius 0.5 start at y+1.5 with distance 1.1, so the sphere's bottom reaches 0.1
            // below the transform.
            beginPosition.y += m_cCharacterController.height - radius;
            // Max keeps the distance non-negative for capsules shorter than two radii.
            float distance = Mathf.Max(m_cCharacterController.height - radius * 2.0f, 0.0f) + 0.1f; // 0.1f small delta
            RaycastHit raycastHit;
            if (Physics.SphereCast(beginPosition, m_cCharacterController.radius, -Vector3.up, out raycastHit, distance, PhysicsMasksFloorPickUp))
            {
               // A hit counts as ground whatever the controller itself reported.
               collisionFlags |= CollisionFlags.Below;

               //The elevator, for instance, has a parent - check for that.
               if (raycastHit.transform.CompareTag("Elevator"))
               {
                  // Stored so the next frame can carry the character by the lift's movement.
                  m_cLiftHitTransform = raycastHit.collider.transform;
                  mLastLiftPosition = raycastHit.collider.transform.position;
               }
            }

            if ((collisionFlags & CollisionFlags.Below) != 0 || GravityEnabled == false)
            {
                // On landing, or with gravity off, timers restart at one frame's delta rather than
                // zero. The fall just finished is kept in m_fFreefallDistanceTotal before the
                // distance is cleared.
                m_fFreefallTime = Time.deltaTime;
                m_fAirResistanceTime = Time.deltaTime;

                // reset intial vel when landing
                m_fInitialVelocity = 0;
                m_fFreefallDistanceTotal = m_fFreefallDistance;

                m_fFreefallDistance = 0.0f;
                m_vecFreefallPosition = Vector3.zero;
                m_vecFallForwardVelocity = Vector3.zero;
                m_bFalling = false;
            }
            else
            {
                // Airborne characters drop the lift reference and keep accumulating fall and
                // air-resistance time.
                m_cLiftHitTransform = null;

                m_fFreefallTime += Time.deltaTime;
                m_fAirResistanceTime += Time.deltaTime;

                m_bFalling = true;
            }

            if((collisionFlags & CollisionFlags.Sides) != 0)
            {
                // Hitting a wall removes the forward fall velocity and air-resistance offset.
                m_vecFallForwardVelocity = Vector3.zero;
                m_vecAirResistancePosition = Vector3.zero;
                m_bHitSides = true;
            }
            else
            {
                m_bHitSides = false;
            }

            if ((collisionFlags & CollisionFlags.Above) != 0)
            {
                m_bHitAbove = true;
            }
            else
            {
                m_bHitAbove = false;
            }

            if ((collisionFlags & CollisionFlags.Below) != 0)
            {
                m_bHitBelow = true;
            }
            else
            {
                m_bHitBelow = false;
            }

            // With gravity off the character always counts as on the ground.
            if (GravityEnabled == true)
            {
                if ((collisionFlags & CollisionFlags.Below) == 0)
                {
                    m_bOnGround = false;
                }
                else
                {
                    m_bOnGround = true;
                }
            }
            else
            {
                m_bOnGround = true;
            }

            // After collision may have moved the character off the spline's x/z, the spline
            // controller is dragged back next to it, keeping its height.
            if(HasValidSplineController)
            {
                Vector3 splineControllerPosition = m_cSmartSplineController.Position;

                // only change if x and z don't match
                if(transform.position.x != splineControllerPosition.x || transform.position.z != splineControllerPosition.z)
                {
                    // preserve y
                    splineControllerPosition.y = transform.position.y;

                    // force splineController to position up next to the character
                    m_cSmartSplineController.Move(transform.position - splineControllerPosition, !SmartSplineController.m_bRotatingOffSpline);
                }
            }
        }

        // Speed comes from the frame's position difference; the guard avoids dividing by a zero
        // frame time.
        if (Time.deltaTime > float.Epsilon)
        {
            m_motionVelocity = (transform.position - m_vecPositionLastFrame) / Time.deltaTime;
            m_fMotionSpeed = m_motionVelocity.magnitude;
        }
    }

    /// <summary>
    /// Callback for setting up animation IK (inverse kinematics).
    /// </summary>
    /// <param name="nLayer">The parameter is not used.</param>
    public override void OnAnimatorIK(int nLayer)
    {
        // Weights are set for all four goals every call. Positions and rotations are set only for
        // goals whose transforms are assigned.
        if (m_bIKEnabled)
        {
            m_cAnimator.SetIKPositionWeight(AvatarIKGoal.LeftHand, IKPositionWeightLeftHand);
            m_cAnimator.SetIKPositionWeight(AvatarIKGoal.RightHand, IKPositionWeightRightHand);
            m_cAnimator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, IKPositionWeightLeftFoot);
            m_cAnimator.SetIKPositionWeight(AvatarIKGoal.RightFoot, IKPositionWeightRightFoot);
            m_cAnimator.SetIKRotationWeight(AvatarIKGoal.LeftHand, IKRotationWeightLeftHand);
            m_cAnimator.SetIKRotationWeight(AvatarIKGoal.RightHand, IKRotationWeightRightHand);
            m_cAnimator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, IKRotationWeightLeftFoot);
            m_cAnimator.SetIKRotationWeight(AvatarIKGoal.RightFoot, IKRotationWeightRightFoot);

            if (m_cIKGoalLeftHand != null)
            {
                m_cAnimator.SetIKPosition(AvatarIKGoal.LeftHand, m_cIKGoalLeftHand.position);
                m_cAnimator.SetIKRotation(AvatarIKGoal.LeftHand, m_cIKGoalLeftHand.rotation);
            }

            if (m_cIKGoalRightHand != null)
            {
                m_cAnimator.SetIKPosition(AvatarIKGoal.RightHand, m_cIKGoalRightHand.position);
                m_cAnimator.SetIKRotation(AvatarIKGoal.RightHand, m_cIKGoalRightHand.rotation);
            }

            if (m_cIKGoalLeftFoot != null)
            {
                m_cAnimator.SetIKPosition(AvatarIKGoal.LeftFoot, m_cIKGoalLeftFoot.position);
                m_cAnimator.SetIKRotation(AvatarIKGoal.LeftFoot, m_cIKGoalLeftFoot.rotation);
            }

            if (m_cIKGoalRightFoot != null)
            {
                m_cAnimator.SetIKPosition(AvatarIKGoal.RightFoot, m_cIKGoalRightFoot.position);
                m_cAnimator.SetIKRotation(AvatarIKGoal.RightFoot, m_cIKGoalRightFoot.rotation);
            }
        }
    }
    
    public bool ToRagdoll()
    {
        // Only dead characters with no ragdoll yet are flagged. The return value is the current
        // IsRagdoll, so it is also true if the ragdoll was requested earlier.
        if (Dead && m_instantiatedRagdoll == null)
        {
            IsRagdoll = true;
        }

        return IsRagdoll;
    }

    public void ForceToRagdoll()
    {
        // Lifts the must-be-dead requirement and requests the ragdoll without checking Dead.
        m_bMustBeDeadToRagdoll = false;
        if (m_instantiatedRagdoll == null)
        {
            IsRagdoll = true;
        }
    }

    public void ToRagdoll(Vector3? vecImpulse, Quaternion? quatGenerateBloodSplatterWithRoation = null)
    {
        // The impulse and rotation are stored for SpawnRagdoll only when the request is accepted;
        // otherwise they are ignored.
        if (Dead && m_instantiatedRagdoll == null)
        {
            ToRagdoll();

           
            m_quatGenerateBloodSplatterWithRoation = quatGenerateBloodSplatterWithRoation;
            m_vecImpusleToApplyToRagdoll = vecImpulse;
        }
    }

    /// <summary>
    /// Spawns a ragdoll, if there's one set in inspector.
    /// </summary>
    protected virtual void SpawnRagdoll()
    {
        // The request is consumed up front, so spawning is attempted once even if the prefab or
        // mask is missing.
        IsRagdoll = false;

        // Unity's bool conversion treats a destroyed prefab reference like null.
        if (!m_ragdoll || m_cGenericRagdollMask == null)
        {
            characterError();
        }
        else
        {
            m_instantiatedRagdoll = (Transform)Instantiate(m_ragdoll, transform.position, transform.rotation);
            m_cCharacterRagdoll = m_instantiatedRagdoll.GetComponent<CharacterRagdoll>();
            // Back reference from the spawned ragdoll to the character it came from.
            m_cCharacterRagdoll.m_cCharacterRagdollSpawnedFrom = this;

            m_cCharacterRagdoll.setBoneTransforms(m_cGenericRagdollMask);
            m_cCharacterRagdoll.attachToCollider();
            // The ragdoll inherits the averaged velocity from Update's window, and any pending
            // impulse is then added on top.
            m_cCharacterRagdoll.ApplyVelocity(m_vecAverageVelocity);

            if (m_vecImpusleToApplyToRagdoll != null)
            {
                ApplyImpulseToRagdoll((Vector3)m_vecImpusleToApplyToRagdoll);
            }

            // Cleared so a later spawn does not reapply it.
            m_vecImpusleToApplyToRagdoll = null;

            if (m_quatGenerateBloodSplatterWithRoation != null)
            {
                GenerateBloodSplatterWithRotation((Quaternion)m_quatGenerateBloodSplatterWithRoation);
            }

            m_quatGenerateBloodSplatterWithRoation = null;
        }
    }

    /// <summary>
    /// Callback for when a ragdoll is zapped.
    /// </summary>
    /// <param name="cZapPosition">The transform of the point where ragdoll will contain its zap position.</param>
    public virtual void RagdollZapped(Transform cZapPosition)
    {
        // Drops the lift reference so the zapped character is no longer carried by a platform.
        m_cLiftHitTransform = null;
        SetDeathZapPosition(cZapPosition, true);
    }
    
    /// <summary>
    /// Applies an impulse to ragdoll (eg. that happens when something explodes nearby).
    /// </summary>
    /// <param name="vecImpulse">The desired impulse vector.</param>
    public void ApplyImpulseToRagdoll(Vector3 vecImpulse)
    {
        if (m_cCharacterRagdoll != null)
        {
            m_cCharacterRagdoll.ApplyImpulse(vecImpulse);
        }
    }

    /// <summary>
    /// Sets boolean value indicating whether ragdoll is eaten.
    /// </summary>
    /// <param name="bEaten">Boolean value to set eaten flag to.</param>
    public void SetEatenOnRagdoll(bool bEaten)
    {
        if (m_cCharacterRagdoll != null)
        {
            m_cCharacterRagdoll.m_bBeingEaten = bEaten;
        }
    }

    /// <summary>
    /// Spawns gibs, basically, starts the process of spawning gibs.
    /// </summary>
    protected virtual void SpawnGibs()
    {
        // Only raises the flag; SpawnGibsNow does the instantiation when it is called.
        m_bSpawningGibs = true;
    }
    
    /// <summary>
    /// The actual method to instantiate gibs.
    /// </summary>
    protected virtual void SpawnGibsNow()
    {
        // Clears the pending flag, spawns gibs at CentrePoint, plays the splatter sound event and
        // deactivates the character.
        m_bSpawningGibs = false;
        Instantiate(m_cGibs, CentrePoint, Quaternion.identity);
        AkSoundEngine.PostEvent("Play_Body_Death_Splatter_1", gameObject);
        Active = false;
    }
}
