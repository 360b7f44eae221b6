/*
 * Extends Character with the helpers its state logic relies on: animation-timed IK blending,
 * teleporting and re-attaching to a spline, line-of-sight tests, freefall and air-resistance
 * steps, the birds released on damage, patrol-zone tracking, and wall and edge probes. Most of
 * these methods compare the spline controller's DistanceFromStart against marker positions from a
 * SplineMarkerSet. The patrol indices set by FindPatrolZone or FindClosestPatrolZone are read
 * later by LeavingPatrolZone, WillLeavePatrolZone, InsidePatrolZone, PatrolZoneBounds and
 * FacingPatrolZone, so one of the two finders has to run first. IK follows a three-step protocol:
 * EnableIK arms a time window, UpdateIK runs each frame to blend the weight, and ResetIK tears
 * everything down.
 */
using UnityEngine;

public partial class Character : JAWStateDriven
{
    protected float DistanceFromFollowTarget()
    {
        // The target's height is replaced with our own, so only horizontal separation counts; a
        // target directly above us reports zero distance.
        Vector3 vecFollowPositionOnFloor = new Vector3(m_cFollowTarget.position.x, transform.position.y, m_cFollowTarget.position.z);
        return Vector3.Distance(transform.position, vecFollowPositionOnFloor);
    }

    /// <summary>
    /// The health receive sound posts on every call, even at full health. The cap is applied after
    /// adding, e.g. 90 healed by 25 becomes 115 and is then cut back to 100.
    /// </summary>
    public virtual void Heal(int nHealAmount)
    {
        m_nHealth += nHealAmount;
        AkSoundEngine.PostEvent("Play_abe_health_receive", this.gameObject);

        if (m_nHealth > 100)
        {
            m_nHealth = 100;
        }
    }

    protected void EnableIK(float fIKOnNormalisedTime, float fIKOffNormalisedTime, int nIKTargetState, float fIKOnBlendStartNormalisedTime = 0.0f, float fIKOffBlendFinishNormalisedTime = 1.0f)
    {
        // A window whose off time is not after its on time is ignored. The previous IK settings,
        // including m_bIKEnabled, are left exactly as they were.
        if (fIKOffNormalisedTime <= fIKOnNormalisedTime)
        {
            return;
        }

        m_fIKOnNormalisedTime = fIKOnNormalisedTime;
        m_fIKOffNormalisedTime = fIKOffNormalisedTime;
        m_fIKOnBlendStartNormalisedTime = fIKOnBlendStartNormalisedTime;
        m_fIKOffBlendFinishNormalisedTime = fIKOffBlendFinishNormalisedTime;

        // Weight starts at zero so the blend-in ramps up from nothing. Only limbs whose per-limb
        // enable flags are set will receive this weight in ApplyIKWeight.
        m_fIKWeight = 0.0f;
        m_bIKEnabled = true;
        m_nIKTargetState = nIKTargetState;
    }

    protected void UpdateIK()
    {
        if (m_bIKEnabled == true)
        {
            // Normalised time is taken from the current state when it matches. Otherwise it comes
            // from the next state, so IK keeps tracking while the animator is transitioning into
            // the target state.
            float fTime = 0.0f;

            if (m_cCurrentStateInfo.nameHash == m_nIKTargetState)
            {
                fTime = m_cCurrentStateInfo.normalizedTime;
            }
            else if (m_cNextStateInfo.nameHash == m_nIKTargetState)
            {
                fTime = m_cNextStateInfo.normalizedTime;
            }

            // When the target state is neither current nor next, nothing is written and every limb
            // weight keeps its last value.
            if ((m_cCurrentStateInfo.nameHash == m_nIKTargetState) || (m_cNextStateInfo.nameHash == m_nIKTargetState))
            {
                // Example with blendStart 0.1, on 0.3, off 0.7, finish 0.9. At t=0.2 the weight is
                // (0.2-0.1)/(0.3-0.1) = 0.5. At t=0.5 it is 1. At t=0.8 it is (0.9-0.8)/(0.9-0.7)
                // = 0.5. At t=0.95 it is 0. If on equals blendStart, this branch can never be
                // entered, so its division never sees a zero span; the same holds for off and
                // finish.
                if ((fTime < m_fIKOnNormalisedTime) && (fTime >= m_fIKOnBlendStartNormalisedTime))
                {
                    m_fIKWeight = (fTime - m_fIKOnBlendStartNormalisedTime) / (m_fIKOnNormalisedTime - m_fIKOnBlendStartNormalisedTime);
                }
                else if ((fTime > m_fIKOffNormalisedTime) && (fTime <= m_fIKOffBlendFinishNormalisedTime))
                {
                    m_fIKWeight = (m_fIKOffBlendFinishNormalisedTime - fTime) / (m_fIKOffBlendFinishNormalisedTime - m_fIKOffNormalisedTime);
                }
                else if ((fTime >= m_fIKOnNormalisedTime) && (fTime <= m_fIKOffNormalisedTime))
                {
                    m_fIKWeight = 1.0f;
                }
                else
                {
                    m_fIKWeight = 0.0f;
                }

                ApplyIKWeight();
            }
        }
    }

    private void ApplyIKWeight()
    {
        // One shared weight drives every channel. A channel whose flag is off is skipped, so it
        // keeps whatever weight it already had.
        if (m_bIKPositionLeftHandEnabled == true)
        {
            m_fIKPositionWeightLeftHand = m_fIKWeight;
        }

        if (m_bIKPositionRightHandEnabled == true)
        {
            m_fIKPositionWeightRightHand = m_fIKWeight;
        }

        if (m_bIKPositionLeftFootEnabled == true)
        {
            m_fIKPositionWeightLeftFoot = m_fIKWeight;
        }

        if (m_bIKPositionRightFootEnabled == true)
        {
            m_fIKPositionWeightRightFoot = m_fIKWeight;
        }

        if (m_bIKRotationLeftHandEnabled == true)
        {
            m_fIKRotationWeightLeftHand = m_fIKWeight;
        }

        if (m_bIKRotationRightHandEnabled == true)
        {
            m_fIKRotationWeightRightHand = m_fIKWeight;
        }

        if (m_bIKRotationLeftFootEnabled == true)
        {
            m_fIKRotationWeightLeftFoot = m_fIKWeight;
        }

        if (m_bIKRotationRightFootEnabled == true)
        {
            m_fIKRotationWeightRightFoot = m_fIKWeight;
        }
    }

    protected void ResetIK()
    {
        // After this reset, a later EnableIK still moves no limb until the per-limb enable flags
        // are set again. The goal transforms are also cleared, so they must be reassigned too.
        m_bIKEnabled = false;

        m_bIKPositionLeftHandEnabled = false;
        m_bIKPositionRightHandEnabled = false;
        m_bIKPositionLeftFootEnabled = false;
        m_bIKPositionRightFootEnabled = false;

        m_bIKRotationLeftHandEnabled = false;
        m_bIKRotationRightHandEnabled = false;
        m_bIKRotationLeftFootEnabled = false;
        m_bIKRotationRightFootEnabled = false;

        m_fIKPositionWeightLeftHand = 0.0f;
        m_fIKPositionWeightRightHand = 0.0f;
        m_fIKPositionWeightLeftFoot = 0.0f;
        m_fIKPositionWeightRightFoot = 0.0f;

        m_fIKRotationWeightLeftHand = 0.0f;
        m_fIKRotationWeightRightHand = 0.0f;
        m_fIKRotationWeightLeftFoot = 0.0f;
        m_fIKRotationWeightRightFoot = 0.0f;

        m_cIKGoalLeftHand = null;
        m_cIKGoalRightHand = null;
        m_cIKGoalLeftFoot = null;
        m_cIKGoalRightFoot = null;
    }

    public void Teleport(Transform cTeleportTo, bool bSetPosition = true, bool bSetRotation = true, bool bAttach = true)
    {
        // cTeleportTo is dereferenced without a check and must not be null.
        Teleport(cTeleportTo.position, cTeleportTo.rotation, bSetPosition, bSetRotation, bAttach);
    }

    public void Teleport(Vector3 position, Quaternion rotation, bool bSetPosition = true, bool bSetRotation = true, bool bAttach = true)
    {
        // Order matters here. The position is applied first so the AABB update and the spline
        // search both see the new location. The rotation comes last, so EvaluateDirection runs
        // against whichever spline the search attached.
        if (bSetPosition)
        {
            transform.position = position;
        }

        UpdateSmartSplineControllerAABB();

        if (bAttach && m_cSmartSplineController != null)
        {
            // The current spline is cleared before Search runs, so the controller is not left on
            // the spline it had before the teleport.
            m_cSmartSplineController.BezierSplineGO = null;
            m_cSmartSplineController.Search(true, false, false, false);
        }

        if (bSetRotation)
        {
            transform.rotation = rotation;

            if (m_cSmartSplineController != null)
            {
                m_cSmartSplineController.EvaluateDirection();
            }
        }
    }

    /// <summary>
    /// These only store the values; anything that feeds them to the animator reads them elsewhere.
    /// </summary>
    public void SetAnimatorMovementAndSpeed(float fMovement, float fSpeed)
    {
        fMovementAnimator = fMovement;
        fSpeedAnimator = fSpeed;
    }

    #region Lift Related
    public void ElevatorInRange(Transform cElevator)
    {
        // The elevator reference lives only while in range. ElevatorOutRange clears it without
        // checking which elevator is leaving.
        m_cElevator = cElevator;
    }

    public void ElevatorOutRange()
    {
        m_cElevator = null;
    }

    public void CargoElevatorInRange(Transform CargoElevator)
    {
        CargoElevatorTransform = CargoElevator;
    }

    public void CargoElevatorOutRange()
    {
        CargoElevatorTransform = null;
    }
    #endregion

    #region Line of sight

    public bool HiddenOnSameSpline(Character cTargetCharacter)
    {
        // A target counts as hidden only in one of these hanging or falling states, and only when
        // HalfCharacterControllerVisible reports too little of it in view. A target in any other
        // state, such as standing, is never hidden by this test.
        if (cTargetCharacter.m_eState == States.Hang ||
            cTargetCharacter.m_eState == States.Fall ||
            cTargetCharacter.m_eState == States.HopFall ||
            cTargetCharacter.m_eState == States.LeapFall ||
            cTargetCharacter.m_eState == States.FallHang ||
            cTargetCharacter.m_eState == States.LeapHangLower ||
            cTargetCharacter.m_eState == States.HopHangLower ||
            cTargetCharacter.m_eState == States.HopHang ||
            cTargetCharacter.m_eState == States.LeapHang)
        {
            if (!HalfCharacterControllerVisible(cTargetCharacter))
            {
                return true;
            }
        }

        return false;
    }

    public bool TargetInVision(Transform cTarget, float fRange, bool bCanHideInShadow = true, bool bIgnoreFacing = false)
    {
        // The target must carry a Character component, because the result is used without a null
        // check.
        Character cTargetCharacter = cTarget.GetComponent<Character>();

        if (cTargetCharacter.IsActiveInGameplay() == true)
        {
            // Shadow only hides the target when bCanHideInShadow is true. Passing false makes
            // shadowed targets visible.
            if (bCanHideInShadow == false || cTargetCharacter.InShadow == false)
            {
                float fDistance = Vector3.Distance(transform.position, cTarget.position);

                if (OnSameLayer(cTarget) && fDistance <= fRange)
                {
                    TargetFloor eTargetFloor = TargetFloorDifference(cTargetCharacter);

                    // A target on the same floor is seen unless it is hidden by its hang or fall
                    // state. If the target is Abe about to hang above, it is seen only when the
                    // spline where that hang starts is on our floor. A target on the floor above
                    // is seen while hanging, while falling and half visible, or as Abe about to
                    // hang from a spline on our floor. A target riding an elevator and half
                    // visible passes regardless of floor difference.
                    if ((eTargetFloor == TargetFloor.TARGET_FLOOR_SAME && HiddenOnSameSpline(cTargetCharacter) == false && ((cTargetCharacter is Abe) == false || ((cTargetCharacter is Abe) == true && cTargetCharacter.GetComponent<Abe>().m_bWillHangAbove == false || (cTargetCharacter.GetComponent<Abe>().m_bWillHangAbove == true && SplineOnSameFloor(cTargetCharacter.GetComponent<Abe>().m_cWillHangAboveStartSpline)))))
                        || (eTargetFloor == TargetFloor.TARGET_FLOOR_ABOVE && (cTargetCharacter.State == States.Hang || cTargetCharacter.State == States.Fall && HalfCharacterControllerVisible(cTargetCharacter) || ((cTargetCharacter is Abe) == true && cTargetCharacter.GetComponent<Abe>().m_bWillHangAbove == true && SplineOnSameFloor(cTargetCharacter.GetComponent<Abe>().m_cWillHangAboveStartSpline))) || (cTargetCharacter.RidingElevator() && HalfCharacterControllerVisible(cTargetCharacter))))
                    {
                        // A non-Slig observer sees an elevator rider only when both share the same
                        // lift hit transform. A Slig is blocked only when the target is Abe and
                        // App.abe's cargo elevator has its doors shut.
                        if (!(this is Slig) && (!cTargetCharacter.RidingElevator() || m_cLiftHitTransform == cTargetCharacter.m_cLiftHitTransform)
                            ||
                            this is Slig && (cTargetCharacter.GetComponent<Abe>() == null || App.abe.CargoElevatorTransform == null || App.abe.CargoElevatorComponent.AreDoorsOpen()))
                        {
                            if (IsFacing(cTarget) || bIgnoreFacing)
                            {
                                // The wall ray runs level at our capsule-top height toward a point
                                // above the target. Its length is the 3D distance computed
                                // earlier, which can be slightly longer than the level span when
                                // the two stand at different heights.
                                Vector3 vecOrigin = transform.position;
                                vecOrigin.y += m_cCharacterController.height;

                                Vector3 vecEnd = cTarget.position;
                                vecEnd.y = vecOrigin.y;

                                Vector3 vecRay = vecEnd - vecOrigin;

                                if (!Physics.Raycast(vecOrigin, vecRay, fDistance, PhysicsMasks.WallLayerMask))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
        }

        return false;
    }
    #endregion

    #region Freefall
    private Vector3 CalculateGravityDelta()
    {
        // The 0.1 downward offset is added to every sample, so it cancels out of deltas between
        // two samples. It only affects the delta measured against the stored starting position.
        Vector3 vecGravity = PhysicsUtilities.CalculateGravityPosition(m_fInitialVelocity, m_fFreefallTime, CharacterGravity) + new Vector3(0.0f, -0.1f, 0.0f);

        // The delta is taken against the previous sample, so each call advances the fall by one
        // step. For example, a y of -1.0 last time and -1.5 now gives a delta of -0.5 and adds 0.5
        // to m_fFreefallDistance.
        Vector3 vecGravityDelta = vecGravity - m_vecFreefallPosition;
        m_fFreefallDistance -= vecGravityDelta.y;

        m_vecFreefallPosition = vecGravity;

        return vecGravityDelta;
    }

    private Vector3 CalculateAirResistance(Vector3 vecForwardVelocity)
    {
        Vector3 vecAirResistance = Vector3.zero;
        // Motion opposite transform.forward is mirrored so the formula always works on
        // forward-going velocity. The sign is restored before returning.
        bool bGoingBackwards = Vector3.Dot(vecForwardVelocity, transform.forward) < 0.0f;

        if (bGoingBackwards)
        {
            vecForwardVelocity = -vecForwardVelocity;
        }

        if (FacingRight)
        {
            // Example facing right with velocity x=2, curve 1, time 0.5 and resistance 4: 2*1*0.5
            // + 0.5*(-4*0.25) = 1 - 0.5 = 0.5. Facing left flips the sign of the resistance term
            // instead.
            vecAirResistance.x = vecForwardVelocity.x * m_fAirResistanceCurve * m_fAirResistanceTime + 0.5f * (-m_fAirResistance * (m_fAirResistanceTime * m_fAirResistanceTime));
            vecAirResistance.z = vecForwardVelocity.z * m_fAirResistanceCurve * m_fAirResistanceTime + 0.5f * (-m_fAirResistance * (m_fAirResistanceTime * m_fAirResistanceTime));
        }
        else
        {
            vecAirResistance.x = vecForwardVelocity.x * m_fAirResistanceCurve * m_fAirResistanceTime + 0.5f * (m_fAirResistance * (m_fAirResistanceTime * m_fAirResistanceTime));
            vecAirResistance.z = vecForwardVelocity.z * m_fAirResistanceCurve * m_fAirResistanceTime + 0.5f * (m_fAirResistance * (m_fAirResistanceTime * m_fAirResistanceTime));
        }
        
        Vector3 vecAirResistanceDelta = vecAirResistance - m_vecAirResistancePosition;

        // The clamp keeps each step's delta on the facing side. It is zero or positive when facing
        // right and zero or negative when facing left, so resistance can stall horizontal motion
        // but never reverse it.
        if (FacingRight)
        {
            if (vecAirResistanceDelta.x < 0)
            {
                vecAirResistanceDelta.x = 0;
            }

            if (vecAirResistanceDelta.z < 0)
            {
                vecAirResistanceDelta.z = 0;
            }
        }
        else
        {
            if (vecAirResistanceDelta.x > 0)
            {
                vecAirResistanceDelta.x = 0;
            }
            if (vecAirResistanceDelta.z > 0)
            {
                vecAirResistanceDelta.z = 0;
            }
        }

        // The unclamped position is stored, so the next delta is measured from the true curve
        // value rather than the clamped one.
        m_vecAirResistancePosition = vecAirResistance;

        if (bGoingBackwards)
        {
            vecAirResistanceDelta = -vecAirResistanceDelta;
        }

        return vecAirResistanceDelta;
    }
    #endregion

    #region Health
    protected void ProcessSpawningBirds(int damage)
    {
        int newHealth = 0;
        // Damage larger than current health is floored at zero. This method works out the birds to
        // release but does not itself change m_nHealth.
        if (m_nHealth < damage)
        {
            newHealth = 0;
        }
        else
        {
            newHealth = m_nHealth - damage;
        }

        // Health is grouped into bands of ten, and one bird flies per band lost. For example, 35
        // health taking 12 damage leaves 23: (34)/10=3 and (22)/10=2, so one bird. 100 taking 100
        // gives 9 - 0 plus the zero bonus, which is 10 birds. Integer division truncates toward
        // zero, so (-1)/10 is 0.
        int health = (m_nHealth - 1) / 10;
        int newhealth = (newHealth - 1) / 10;
        int birdsToSpawn = health - newhealth;

        //if health now 0 also spawn a bird
        if (newHealth == 0)
        {
            // Even at 0 health with 0 damage, this still releases one bird.
            birdsToSpawn++;
        }

        SpawnChantBirds(birdsToSpawn);
    }

    private void SpawnChantBirds(int numToSpawn)
    {
        // A count of zero or below spawns nothing.
        for (int i = 0; i < numToSpawn; i++)
        {
            GameObject newBird = Instantiate(GameSettings.savableChantBirdPrefab, CentrePoint, Quaternion.identity) as GameObject;
            var birdScript = newBird.GetComponentInChildren<ChantBird>();
            // Each bird gets a fresh save ID, so spawned birds do not share an identity in the
            // save system.
            birdScript.m_savable.ID = Savable.generateNewSaveID();
            AkSoundEngine.PostEvent("Play_abe_health_birds_fly_away", this.gameObject);
            // Birds skip any idle behaviour and go straight into the state that flies away without
            // returning.
            birdScript.GoToState(JAWStateMachine.SMStates.ChantBirdFlyAwayNoReturn);
        }
    }
    #endregion


    #region Patrol State
    protected int GetFallDamage()
    {
        // Fall distance past a difficulty-dependent start is expressed as a fraction of the damage
        // zone. With a total of 12, a start of 4, a zone of 8 and a range of 100, the fraction is
        // 1 and the damage is 100. A total of 5 gives 0.125, which rounds up to 13.
        float fFallDamageDistance = m_fFreefallDistanceTotal - m_cFallDamageStartRange.GetDifficultyValue();
        float fFallDamagePigment = fFallDamageDistance / m_fFallDamageZone;

        // The clamp means any call returns at least 1, even for a fall shorter than the start
        // range. Callers must decide elsewhere whether a fall hurts at all.
        return Mathf.Clamp(Mathf.CeilToInt(m_fFallHealthRange * fFallDamagePigment), 1, 100);
    }

    protected void FindPatrolZone()
    {
        if (m_cSmartSplineController != null && m_cSmartSplineController.BezierSplineGO != null)
        {
            SplineMarkerSet cSplineMarkerSet = m_cSmartSplineController.BezierSplineGO.GetComponent<SplineMarkerSet>();

            if (cSplineMarkerSet != null)
            {
                // The indices act as a cache: the search only runs while either is negative.
                // Setting one below zero forces a fresh search on the next call.
                if (m_nLowerPatrolZoneMarkerIndex < 0 || m_nHigherPatrolZoneMarkerIndex < 0)
                {
                    float fClosestDistance = 0.0f;

                    bool bLowerFound = cSplineMarkerSet.GetNearestLowerMarkerIndex(SplineMarkerSet.Name.PatrolZonePositions, m_cSmartSplineController.m_position.DistanceFromStart, out m_nLowerPatrolZoneMarkerIndex, out fClosestDistance);
                    bool bHigherFound = cSplineMarkerSet.GetNearestHigherMarkerIndex(SplineMarkerSet.Name.PatrolZonePositions, m_cSmartSplineController.m_position.DistanceFromStart, out m_nHigherPatrolZoneMarkerIndex, out fClosestDistance);

                    // Error cases are reported through characterError, but this method does not
                    // return there. It goes on to use the indices as they stand.
                    if (m_nLowerPatrolZoneMarkerIndex < 0 || m_nHigherPatrolZoneMarkerIndex < 0 || bLowerFound == false || bHigherFound == false)
                    {
                       characterError();
                    }
                    else if (m_nLowerPatrolZoneMarkerIndex == m_nHigherPatrolZoneMarkerIndex)
                    {
                        characterError();
                    }

                    // The lower marker is pushed back and the higher one forward by the capsule
                    // radius, so the zone's ends include the character's body width. This matches
                    // the endpoints used by PatrolZoneBounds.
                    Vector3 vecLowerPosition = m_cSmartSplineController.BezierSplineGO.CalculatePoint(m_cSmartSplineController.BezierSplineGO.AddDistance(cSplineMarkerSet.GetMarkerPosition(SplineMarkerSet.Name.PatrolZonePositions, m_nLowerPatrolZoneMarkerIndex), -m_cCharacterController.radius).T);
                    Vector3 vecHigherPosition = m_cSmartSplineController.BezierSplineGO.CalculatePoint(m_cSmartSplineController.BezierSplineGO.AddDistance(cSplineMarkerSet.GetMarkerPosition(SplineMarkerSet.Name.PatrolZonePositions, m_nHigherPatrolZoneMarkerIndex), m_cCharacterController.radius).T);

                    m_cPatrolZoneSpline = m_cSmartSplineController.BezierSplineGO;

                    // The wall test runs both ways between the two ends at capsule-top height. Any
                    // wall splitting the zone is reported as an error.
                    if (CheckForWall(vecLowerPosition, vecHigherPosition, 1.0f))
                    {
                       characterError();
                    }
                }
            }
            else
            {
                characterError();
            }
        }
    }

    protected void FindClosestPatrolZone()
    {
        // Unlike FindPatrolZone, this always recomputes and never reports errors. A missing
        // controller, spline or marker set leaves the indices and m_cPatrolZoneSpline untouched.
        if (m_cSmartSplineController != null && m_cSmartSplineController.BezierSplineGO != null)
        {
            SplineMarkerSet cSplineMarkerSet = m_cSmartSplineController.BezierSplineGO.GetComponent<SplineMarkerSet>();

            if (cSplineMarkerSet != null)
            {
                m_cPatrolZoneSpline = m_cSmartSplineController.BezierSplineGO;

                cSplineMarkerSet.GetNearestMarkerPair(SplineMarkerSet.Name.PatrolZonePositions, m_cSmartSplineController.m_position.DistanceFromStart, out m_nLowerPatrolZoneMarkerIndex, out m_nHigherPatrolZoneMarkerIndex);

                // The pair is reordered so the lower index never exceeds the higher one. The other
                // patrol methods rely on that order for which marker bounds which direction.
                if (m_nLowerPatrolZoneMarkerIndex > m_nHigherPatrolZoneMarkerIndex)
                {
                    int nOldLower = m_nLowerPatrolZoneMarkerIndex;
                    m_nLowerPatrolZoneMarkerIndex = m_nHigherPatrolZoneMarkerIndex;
                    m_nHigherPatrolZoneMarkerIndex = nOldLower;
                }
            }
        }
    }

    protected bool LeavingPatrolZone()
    {
        // Returns false whenever the character is on a different spline from the patrol zone.
        if (m_cSmartSplineController.BezierSplineGO == m_cPatrolZoneSpline)
        {
            if (FacingRight)
            {
                // Only the marker ahead in the facing direction is checked, with a margin of
                // radius plus 0.1. For example, a higher marker at 20 with radius 0.5 triggers
                // once DistanceFromStart passes 19.4.
                if (m_cSmartSplineController.m_position.DistanceFromStart > m_cPatrolZoneSpline.GetComponent<SplineMarkerSet>().GetMarkerPosition(SplineMarkerSet.Name.PatrolZonePositions, m_nHigherPatrolZoneMarkerIndex).DistanceFromStart - (m_cCharacterController.radius + 0.1f))
                {
                    return true;
                }
            }
            else
            {
                if (m_cSmartSplineController.m_position.DistanceFromStart < m_cPatrolZoneSpline.GetComponent<SplineMarkerSet>().GetMarkerPosition(SplineMarkerSet.Name.PatrolZonePositions, m_nLowerPatrolZoneMarkerIndex).DistanceFromStart + (m_cCharacterController.radius + 0.1f))
                {
                    return true;
                }
            }

        }

        return false;
    }

    protected bool WillLeavePatrolZone(float m_fMoveDistance, out float fDistance)
    {
        if (m_cSmartSplineController.BezierSplineGO == m_cPatrolZoneSpline)
        {
            if (FacingRight)
            {
                // This is the same boundary test as LeavingPatrolZone, but looking ahead by
                // m_fMoveDistance. For example, at 18 moving 2 toward a marker at 20 with radius
                // 0.5, 20 > 19.4 holds and fDistance is 2.
                if (m_cSmartSplineController.m_position.DistanceFromStart + m_fMoveDistance > m_cPatrolZoneSpline.GetComponent<SplineMarkerSet>().GetMarkerPosition(SplineMarkerSet.Name.PatrolZonePositions, m_nHigherPatrolZoneMarkerIndex).DistanceFromStart - (m_cCharacterController.radius + 0.1f))
                {
                    // fDistance is measured to the marker itself, not to the margin-reduced
                    // boundary used by the test.
                    fDistance = Mathf.Abs(m_cSmartSplineController.m_position.DistanceFromStart - m_cPatrolZoneSpline.GetComponent<SplineMarkerSet>().GetMarkerPosition(SplineMarkerSet.Name.PatrolZonePositions, m_nHigherPatrolZoneMarkerIndex).DistanceFromStart);
                    return true;
                }
            }
            else
            {
                if (m_cSmartSplineController.m_position.DistanceFromStart - m_fMoveDistance < m_cPatrolZoneSpline.GetComponent<SplineMarkerSet>().GetMarkerPosition(SplineMarkerSet.Name.PatrolZonePositions, m_nLowerPatrolZoneMarkerIndex).DistanceFromStart + (m_cCharacterController.radius + 0.1f))
                {
                    fDistance = Mathf.Abs(m_cSmartSplineController.m_position.DistanceFromStart - m_cPatrolZoneSpline.GetComponent<SplineMarkerSet>().GetMarkerPosition(SplineMarkerSet.Name.PatrolZonePositions, m_nLowerPatrolZoneMarkerIndex).DistanceFromStart);
                    return true;
                }
            }
        }

        // Infinity signals that no boundary lies within the move, whether or not the character is
        // on the patrol spline.
        fDistance = Mathf.Infinity;

        return false;
    }

    protected bool InsidePatrolZone()
    {
        // Both bounds are inclusive, carry no radius margin and ignore facing; standing exactly on
        // a marker counts as inside.
        if (m_cSmartSplineController.BezierSplineGO == m_cPatrolZoneSpline)
        {
            if (m_cSmartSplineController.m_position.DistanceFromStart <= m_cPatrolZoneSpline.GetComponent<SplineMarkerSet>().GetMarkerPosition(SplineMarkerSet.Name.PatrolZonePositions, m_nHigherPatrolZoneMarkerIndex).DistanceFromStart)
            {
                if (m_cSmartSplineController.m_position.DistanceFromStart >= m_cPatrolZoneSpline.GetComponent<SplineMarkerSet>().GetMarkerPosition(SplineMarkerSet.Name.PatrolZonePositions, m_nLowerPatrolZoneMarkerIndex).DistanceFromStart)
                {
                    return true;
                }
            }
        }

        return false;
    }

    protected bool PatrolZoneBounds(out Bounds b)
    {
        // On a different spline, b remains a default Bounds and false is returned.
        b = new Bounds();

        if (m_cSmartSplineController.BezierSplineGO == m_cPatrolZoneSpline)
        {
            // Both ends use the same radius extension as FindPatrolZone. They are passed to
            // SetMinMax as the box's min and max points.
            Vector3 vecLowerPosition = m_cSmartSplineController.BezierSplineGO.CalculatePoint(m_cSmartSplineController.BezierSplineGO.AddDistance(m_cPatrolZoneSpline.GetComponent<SplineMarkerSet>().GetMarkerPosition(SplineMarkerSet.Name.PatrolZonePositions, m_nLowerPatrolZoneMarkerIndex), -m_cCharacterController.radius).T);
            Vector3 vecHigherPosition = m_cSmartSplineController.BezierSplineGO.CalculatePoint(m_cSmartSplineController.BezierSplineGO.AddDistance(m_cPatrolZoneSpline.GetComponent<SplineMarkerSet>().GetMarkerPosition(SplineMarkerSet.Name.PatrolZonePositions, m_nHigherPatrolZoneMarkerIndex), +m_cCharacterController.radius).T);

            b.SetMinMax(vecLowerPosition, vecHigherPosition);
            return true;
        }

        return false;
    }
    #endregion

    #region Return/Remain State

    // Checks if the Character has returned to his initial position in terms of distance on his spline.
    // This way we can ignore whether we're facing the same way or got to our Initial Position from the front, or behind, wherever, it will remain accurate.
    public bool RemainedAtInitialPosition()
    {
        // The tolerance is ±0.1 along the spline, e.g. an initial distance of 10 accepts 9.9 to
        // 10.1. The current spline is not compared with the initial one.
        if (m_cSmartSplineController.m_position.DistanceFromStart <= m_cInitialSplinePosition.DistanceFromStart + 0.1f && m_cSmartSplineController.m_position.DistanceFromStart >= m_cInitialSplinePosition.DistanceFromStart - 0.1f)
        {
            return true;
        }

        return false;
    }

    public bool AtInitialPosition()
    {
        // This detects a crossing rather than a resting position. It is true only on the frame
        // when the position passes the initial point in the facing direction, so starting exactly
        // on the point without moving returns false.
        if (m_cSmartSplineController.BezierSplineGO == m_cInitialSpline)
        {
            if (FacingRight)
            {
                if ((m_cSmartSplineController.m_sPositionLastFrame.DistanceFromStart < m_cInitialSplinePosition.DistanceFromStart) && (m_cSmartSplineController.m_position.DistanceFromStart >= m_cInitialSplinePosition.DistanceFromStart))
                {
                    return true;
                }
            }
            else
            {
                if ((m_cSmartSplineController.m_sPositionLastFrame.DistanceFromStart > m_cInitialSplinePosition.DistanceFromStart) && (m_cSmartSplineController.m_position.DistanceFromStart <= m_cInitialSplinePosition.DistanceFromStart))
                {
                    return true;
                }
            }
        }

        return false;
    }
    #endregion

    #region Marker Position

    protected bool AtStageEnterMarkerPosition()
    {
        // Returns false whenever the character is on a spline other than the stage-enter spline.
        if (m_cSmartSplineController.BezierSplineGO == m_cStageEnterMarkerSpline)
        {
            if (FacingRight)
            {
                // The radius is subtracted in both branches. For a marker at 10 and radius 0.5,
                // facing right fires above 9.5, and facing left also fires only below 9.5.
                if (m_cSmartSplineController.m_position.DistanceFromStart > m_cStageEnterMarkerSpline.GetComponent<SplineMarkerSet>().GetMarkerPosition(SplineMarkerSet.Name.StageEnterPosition, m_nStageEnterMarkerIndex).DistanceFromStart - m_cCharacterController.radius)
                {
                    return true;
                }
            }
            else
            {
                if (m_cSmartSplineController.m_position.DistanceFromStart < m_cStageEnterMarkerSpline.GetComponent<SplineMarkerSet>().GetMarkerPosition(SplineMarkerSet.Name.StageEnterPosition, m_nStageEnterMarkerIndex).DistanceFromStart - m_cCharacterController.radius)
                {
                    return true;
                }
            }
        }

        return false;
    }
    #endregion

    public Vector3 InitialPosition
    {
        get
        {
            // This gives the world point on the initial spline at the stored parameter T.
            return m_cInitialSpline.CalculatePoint(m_cInitialSplinePosition.T);
        }
    }

    #region State Decision functions
    protected bool FacingPatrolZone(BezierSplineGO cBezierSplineGO)
    {
        // Only the higher patrol marker on the given spline is used as the reference point. The
        // index comes from the current patrol zone even when a different spline is passed in.
        Vector3 vecPatrolPosition = cBezierSplineGO.CalculatePoint(cBezierSplineGO.GetComponent<SplineMarkerSet>().GetMarkerPosition(SplineMarkerSet.Name.PatrolZonePositions, m_nHigherPatrolZoneMarkerIndex).T);

        // If the target is to our left or right, based off what way we're facing, on the same spline.
        if (IsFacing(vecPatrolPosition))
        {
            return true;
        }

        return false;
    }

    protected bool CheckForWall(float fRange, float fNormalisedHeightOnCapsule = 1.0f, bool bBehind = false)
    {
        // Without a spline controller the result is always false. When one is present, its
        // BezierSplineGO must be non-null for the tangent lookup.
        if (m_cSmartSplineController != null)
        {
            RaycastHit cRayHit;

            Vector3 vecOrigin = transform.position;
            if (m_cCharacterController != null)
            {
                // The origin is raised by a fraction of the capsule height: 1 is the top and 0.5
                // is mid-height. Without a character controller the ray starts at the feet.
                vecOrigin.y += m_cCharacterController.height * fNormalisedHeightOnCapsule;
            }

            Vector3 vecTangent = m_cSmartSplineController.BezierSplineGO.CalculateTangent(m_cSmartSplineController.m_position.T);

            // This condition amounts to FacingRight equal to bBehind. Facing right and looking
            // ahead uses the tangent as is; facing left ahead, or facing right behind, reverses
            // it.
            if ((m_cSmartSplineController.FacingRight == false && bBehind == false) || (m_cSmartSplineController.FacingRight == true && bBehind == true))
            {
                vecTangent *= -1.0f;
            }

            if (Physics.Raycast(vecOrigin, vecTangent, out cRayHit, fRange, PhysicsMasks.WallLayerMask))
            {
                return true;
            }
        }

        return false;
    }

    protected bool CheckForWallAhead(float fRange)
    {
        // This probes ahead at capsule-top height.
        return CheckForWall(fRange, 1.0f, false);
    }

    /// <summary>
    /// This overload works like the one above but also returns the hit. cRayHit is a default value
    /// when nothing is hit or there is no controller.
    /// </summary>
    protected bool CheckForWall(float fRange, float fNormalisedHeightOnCapsule, bool bBehind, out RaycastHit cRayHit)
    {
        if (m_cSmartSplineController != null)
        {
            Vector3 vecOrigin = transform.position;
            if (m_cCharacterController != null)
            {
                vecOrigin.y += m_cCharacterController.height * fNormalisedHeightOnCapsule;
            }

            Vector3 vecTangent = m_cSmartSplineController.BezierSplineGO.CalculateTangent(m_cSmartSplineController.m_position.T);

            if ((m_cSmartSplineController.FacingRight == false && bBehind == false) || (m_cSmartSplineController.FacingRight == true && bBehind == true))
            {
                vecTangent *= -1.0f;
            }

            if (Physics.Raycast(vecOrigin, vecTangent, out cRayHit, fRange, PhysicsMasks.WallLayerMask))
            {
                return true;
            }
        }

        cRayHit = new RaycastHit();
        return false;
    }

    protected bool CheckForWall(Transform cTarget, float fNormalisedHeightOnCapsule = 1.0f)
    {
        if (m_cSmartSplineController != null)
        {
            RaycastHit cRayHit;

            Vector3 vecOrigin = transform.position;
            if (m_cCharacterController != null)
            {
                vecOrigin.y += m_cCharacterController.height * fNormalisedHeightOnCapsule;
            }

            // The direction runs from our feet to the target's origin while the ray starts raised,
            // so it tilts downward toward the target. Its length is the feet-to-target distance.
            Vector3 vecRay = cTarget.position - transform.position;

            if (Physics.Raycast(vecOrigin, vecRay, out cRayHit, Vector3.Distance(cTarget.position, transform.position), PhysicsMasks.WallLayerMask))
            {
                return true;
            }
        }

        return false;
    }

    protected bool CheckForWall(Vector3 vecPosition, float fNormalisedHeightOnCapsule)
    {
        if (m_cSmartSplineController != null)
        {
            RaycastHit cRayHit;

            Vector3 vecOrigin = transform.position;
            if (m_cCharacterController != null)
            {
                vecOrigin.y += m_cCharacterController.height * fNormalisedHeightOnCapsule;
            }

            // The direction is taken from the feet, but the length is measured from the raised
            // origin, so the ray stops about where it reaches vecPosition.
            Vector3 vecRay = vecPosition - transform.position;

            if (Physics.Raycast(vecOrigin, vecRay.normalized, out cRayHit, Vector3.Distance(vecOrigin, vecPosition), PhysicsMasks.WallLayerMask))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// This overload works like the one above but returns the hit, defaulting it when there is
    /// none.
    /// </summary>
    protected bool CheckForWall(Vector3 vecPosition, float fNormalisedHeightOnCapsule, out RaycastHit cRayHit)
    {
        if (m_cSmartSplineController != null)
        {
            Vector3 vecOrigin = transform.position;
            if (m_cCharacterController != null)
            {
                vecOrigin.y += m_cCharacterController.height * fNormalisedHeightOnCapsule;
            }

            Vector3 vecRay = vecPosition - transform.position;

            if (Physics.Raycast(vecOrigin, vecRay.normalized, out cRayHit, Vector3.Distance(vecOrigin, vecPosition), PhysicsMasks.WallLayerMask))
            {
                return true;
            }
        }

        cRayHit = new RaycastHit();
        return false;
    }

    protected bool CheckForWallOrEdge(float fRange, bool bBehind = false)
    {
        // This probes for a wall at capsule-top height and an edge at the same range, both ahead
        // or both behind.
        if (CheckForWall(fRange, 1.0f, bBehind) || CheckForEdge(fRange, bBehind))
        {
            return true;
        }

        return false;
    }

    private bool CheckForWall(Vector3 vecOrigin, Vector3 vecTarget, float fNormalisedHeightOnCapsule)
    {
        RaycastHit cRayHit;

        // Direction and length are taken before the endpoints are levelled. Any height difference
        // between the inputs still tilts the ray and lengthens it.
        Vector3 vecRay = vecTarget - vecOrigin;
        float fDistance = Vector3.Distance(vecTarget, vecOrigin);

        // Both ends are moved to this character's height plus the capsule fraction, regardless of
        // the inputs' own heights.
        vecOrigin.y = transform.position.y;
        vecOrigin.y += m_cCharacterController.height * fNormalisedHeightOnCapsule;

        vecTarget.y = transform.position.y;
        vecTarget.y += m_cCharacterController.height * fNormalisedHeightOnCapsule;

        // Casting from each end toward the other catches a wall whichever face the ray meets.
        // m_cCharacterController must be non-null here.
        if (Physics.Raycast(vecOrigin, vecRay, out cRayHit, fDistance, PhysicsMasks.WallLayerMask) || Physics.Raycast(vecTarget, -vecRay, out cRayHit, fDistance, PhysicsMasks.WallLayerMask))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Checks we're active within the game world, not some tween state.
    /// </summary>
    /// <returns>Whether active in the gameplay</returns>
    public bool IsActiveInGameplay()
    {
        if (!Active || hidden)
        {
            return false;
        }

        return true;
    }

    protected bool CheckForFloor()
    {
        // No raycast happens here; this returns the below-hit flag stored elsewhere.
        return m_bHitBelow;
    }

    // Use this for when you expect a fDistance of zero when using the SmartSplineController
    protected bool CheckForEdge(float fRange, bool bBehind = false)
    {
        // The sign flips for facing left or looking behind, which is the same rule CheckForWall
        // uses for its tangent.
        if ((!FacingRight && !bBehind) || (FacingRight && bBehind))
        {
            fRange *= -1.0f;
        }

        Vector3 vecEdge = m_cSmartSplineController.CalculatePointAlongSpline(fRange);
        // The probe starts at mid-capsule height and reaches down one full height. For a height of
        // 2, it spans from 1 above the feet to 1 below them.
        vecEdge.y = transform.position.y + m_cCharacterController.height * 0.5f;

        RaycastHit cRayHit;

        if (Physics.Raycast(vecEdge, -Vector3.up, out cRayHit, m_cCharacterController.height, PhysicsMasks.FloorLayerMask))
        {
            // An Elevator-tagged floor is assumed to have a parent; a LiftController on that
            // parent decides the result.
            if (cRayHit.transform.gameObject.CompareTag("Elevator"))
            {
                LiftController lift = cRayHit.transform.parent.GetComponent<LiftController>();
                if (lift)
                {
                    // If we're on a moving lift let's return edge==true so we can trigger the fall/endfall state.
                    if (lift.Moving || !(lift.InStation))
                    {
                        return true;
                    }
                }
            }

            // Solid floor, including a lift at rest in its station, means no edge. A miss falls
            // through to report an edge.
            return false;
        }
        
        return true;
    }
    #endregion

    // Use this for when you expect a fDistance of zero when using the SmartSplineController
    protected bool CheckForEdgeFromPlayerController(SmartSplineController cPlayerController, float fDisplacement)
    {
        // The displacement is used as given, with no facing flip. The point comes from the other
        // controller's spline, but the height comes from this character's transform and capsule.
        Vector3 vecEdge = cPlayerController.CalculatePointAlongSpline(fDisplacement);
        vecEdge.y = transform.position.y + m_cCharacterController.height * 0.5f;

        // The downward reach is one floor spacing rather than capsule height, so a drop shallower
        // than a floor is not reported as an edge.
        if (Physics.Raycast(vecEdge, -Vector3.up, GameSettings.DistanceBetweenFloors, PhysicsMasks.FloorLayerMask))
        {
            return false;
        }

        return true;
    }
}
