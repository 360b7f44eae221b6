/*
 * Drives a Slig's behaviour through paired Enter, Execute and Exit handlers for its death,
 * boardroom, chase, elevator, panic, patrol, search and shoot states. Each Enter records the brain
 * and state enums and starts an animation, either with an animator flag or with a crossfade into
 * the shared movement state. Each Execute checks animator progress, timers and disturbance tests,
 * then hands off through SetState, EnqueueState or one of the GoTo and Do*Outcome helpers. When a
 * brainless state such as a turn or skid stop is chosen, m_eExitState is assigned next to name the
 * follow-up choice. The handlers share m_sDisturbedEvent.cTarget, several Timer fields, and the
 * shooter's m_bGunshotsOn and m_nBulletCounter, which a wiggling victim reads from the Slig
 * shooting it.
 */
using System;
using UnityEngine;

/******************************************************************************
Slig_DeathStates / Slig_BoardroomStates
******************************************************************************/
public partial class Slig : ControllableCharacter, AIMessageDamage
{


    // DEATH STATES

    private void DeathShotBackEnter()
    {
        m_eBrain = SligBrain.Death;
        m_eState = States.DeathShotBack;
        SetAnimatorFlag(AnimatorFlag.tShotBack);
        AkSoundEngine.PostEvent("Play_vox_slig_pain", gameObject);
    }

    private void DeathShotBackExecute()
    {
        // Nothing is tested while animator layer 0 is blending between states, so the state-hash
        // comparison below only runs once a transition has finished.
        if (m_cAnimator.IsInTransition(0))
            return;

        if (m_cCurrentStateInfo.nameHash == m_nShotBackIdleState)
        {
        }
    }

    private void DeathShotBackExit()
    {
    }

    private void DeathShotFrontEnter()
    {
        m_eBrain = SligBrain.Death;
        m_eState = States.DeathShotFront;
        SetAnimatorFlag(AnimatorFlag.tShotFront);
        AkSoundEngine.PostEvent("Play_vox_slig_pain", gameObject);
    }

    private void DeathShotFrontExecute()
    {
        if (m_cAnimator.IsInTransition(0))
            return;

        if (m_cCurrentStateInfo.nameHash == m_nShotBackIdleState)
        {
        }
    }

    private void DeathShotFrontExit()
    {
    }

    
    private void DeathShotWiggleEnter()
    {
        m_eBrain = SligBrain.Death;
        m_eState = States.Wiggle;
        // m_bDying and m_bBeingShot stay set for the whole wiggle and are cleared together in
        // DeathShotWiggleExit, whichever way the state is left.
        m_bDying = true;
        SetAnimatorFlag(AnimatorFlag.tWiggle);
        m_bBeingShot = true;
        // m_cShotBySlig must already be assigned before this state is entered, because it is
        // dereferenced here. Its counter is saved as a baseline so later checks count only the
        // bullets fired since the wiggle began.
        m_nBulletCounterAtStart = m_cShotBySlig.m_nBulletCounter;
        m_nBulletCounterCurrent = m_nBulletCounterAtStart;
        AkSoundEngine.PostEvent("Play_vox_slig_pain", gameObject);
    }

    private void DeathShotWiggleExecute()
    {
        if (m_cAnimator.IsInTransition(0))
            return;

        if (m_cCurrentStateInfo.nameHash == m_nShotWiggleState)
        {
            // Gibbing is tested before the gunfire-stopped test, so a burst that reaches the
            // threshold gibs even on the step where firing ends. For example, with a baseline of
            // 12 and m_nGunshotsForExplode of 5, the gib happens once the shooter's counter reads
            // 17.
            if (m_cShotBySlig.m_nBulletCounter - m_nBulletCounterAtStart >= m_nGunshotsForExplode)
            {
                SetState(JAWStateMachine.SMStates.SligDeathGib);
                return;
            }

            // When the shooter stops firing before the threshold is reached, the Slig dies as a
            // ragdoll instead of gibbing. m_bDying is cleared first.
            if (!m_cShotBySlig.m_bGunshotsOn)
            {
                m_bDying = false;

                AkSoundEngine.PostEvent("Play_vox_slig_die", gameObject);
                ToRagdoll();
                return;
            }

            // m_nBulletCounterCurrent tracks the last counter value seen, so one pain vox plays
            // per step in which the counter rose. A jump from 12 to 14 between two steps gives a
            // single vox, not two.
            if (m_cShotBySlig.m_nBulletCounter > m_nBulletCounterCurrent)
            {
                m_nBulletCounterCurrent = m_cShotBySlig.m_nBulletCounter;
                AkSoundEngine.PostEvent("Play_vox_slig_pain", gameObject);
            }
        }
    }

    private void DeathShotWiggleExit()
    {
        m_bDying = false;
        m_bBeingShot = false;
    }

    private void DeathShrykullEnter()
    {
        m_eBrain = SligBrain.Death;
        m_eState = States.DeathShrykull;
        SetAnimatorFlag(AnimatorFlag.tDeathShrykullZap);
        // Marks the zappable component as zapped as soon as the zap death begins.
        m_cZappable.m_cHasBeenZapped = true;
    }

    private void DeathShrykullExecute()
    {
        // The gib only starts once the zap clip is past 90% of its normalized time and no
        // transition is running. A reading of 0.95 passes the test and 0.85 does not.
        if (m_cCurrentStateInfo.nameHash == m_nDeathShrykullZapState && !m_cAnimator.IsInTransition(0) && m_cCurrentStateInfo.normalizedTime > 0.9f)
        {
            SetState(JAWStateMachine.SMStates.SligDeathShrykullGib);
        }
    }

    private void DeathShrykullExit()
    {
    }

    /// <summary>
    /// The gib states only spawn gibs on entry. Their Execute and Exit handlers are empty, so no
    /// further state change is made from here.
    /// </summary>
    private void DeathShrykullGibEnter()
    {
        m_eBrain = SligBrain.Death;
        m_eState = States.DeathShrykull;
        SpawnGibs();
    }

    private void DeathShrykullGibExecute()
    {
    }

    private void DeathShrykullGibExit()
    {
    }

    private void DeathZapEnter()
    {
        m_eBrain = SligBrain.Death;
        m_eState = States.DeathZap;
        SetAnimatorFlag(AnimatorFlag.tDeathZap);        
        if (m_bRagdollZapped == false)
		{
        	AkSoundEngine.PostEvent("Play_slig_electrocute", gameObject);    
        	m_bRagdollZapped = false;
		}
		
		// The electric exposure effect is started with layer 2 and this effect name. DeathZapExit
		// stops it with the same layer and name, so the two calls must stay matched.
		App.camera.TriggerExposureEffect (2,"Exposure Layer 2.Electric_exposre");
    }

    private void DeathZapExecute()
    {
        // Either condition gibs the Slig: the zap animation is nearly finished, or the electric
        // gate that killed it has been disabled. A null gate skips the second test.
        if ((m_cCurrentStateInfo.nameHash == m_nDeathZapState && !m_cAnimator.IsInTransition(0) && m_cCurrentStateInfo.normalizedTime > 0.9f) ||
            (m_cDeathZapElectricGate != null && !m_cDeathZapElectricGate.Enabled))
        {
            SetState(JAWStateMachine.SMStates.SligDeathZapGib);
        }
    }

    private void DeathZapExit()
    {
		App.camera.StopExposureEffect (2,"Exposure Layer 2.Electric_exposre",0.0f);
    }

    private void DeathZapGibEnter()
    {
        m_eBrain = SligBrain.Death;
        m_eState = States.DeathZap;
        SpawnGibs();
    }

    private void DeathZapGibExecute()
    {
    }

    private void DeathZapGibExit()
    {
    }


    // BOARDROOM STATES

    private void BoardroomIdleEnter()
    {
        m_eBrain = SligBrain.Boardroom;
        m_eState = States.Idle;
        // A crossfade with zero duration snaps straight to the idle animator state without
        // blending.
        Animator.CrossFade(m_nIdleState, 0.0f);
    }

    private void BoardroomIdleExecute()
    {
    }

    private void BoardroomIdleExit()
    {
    }

    private void BoardroomRunEnter()
    {
        m_eBrain = SligBrain.Boardroom;
        m_eState = States.Movement;
        SetAnimatorFlag(AnimatorFlag.tMovement);
        SetAnimatorMovementAndSpeed(1, 1);
    }

    private void BoardroomRunExecute()
    {
        // A dead Abe is handled first, so the end-of-game distance test below never runs in that
        // case.
        if (App.abe.Dead == true)
        {
            AbeDead();
            return;
        }

        CheckForAbeForEndGame();

        GoToBoardroom();
    }

    void CheckForAbeForEndGame()
    {
        // The end of the game is triggered whenever Abe is alive and closer than 2 units. Abe at
        // 1.5 units triggers it; Abe at 2.0 units does not.
        if(Vector3.Distance(gameObject.transform.position, App.abe.transform.position) < 2.0f && App.abe.Dead == false)
         {
            App.getInstance().TriggerEndOfGame();
        } 
    }
    
    private void BoardroomRunExit()
    {
    }


    // CHASE STATES

    private void ChaseRunEnter()
    {
        m_eBrain = SligBrain.Chase;
        m_eState = States.Run;
        SetMovementSpeed(MovementSpeedPreset.Run);
        ClearAnimatorFlags();
        // The crossfade is skipped when the movement state is already playing, so a Slig that is
        // already running is not restarted. The same guard appears in the other movement Enter
        // handlers.
        if (m_cCurrentStateInfo.nameHash != m_nMovementState)
            CrossfadeToState2RandomTime(m_nMovementState);
    }

    private void ChaseRunExecute()
    {
        // Chasing needs a live target. Once the target reference is null, control passes to
        // TargetLost.
        if (m_sDisturbedEvent.cTarget == null)
        {
            TargetLost();
            return;
        }
            
        GoToChase();
    }

    private void ChaseRunExit()
    {
    }


    // CHASE RUN TO MARKER STATES

    private void ChaseRunToMarkerEnter()
    {
        m_eBrain = SligBrain.Chase;
        m_eState = States.Run;
        SetMovementSpeed(MovementSpeedPreset.Run);
        ClearAnimatorFlags();
        if (m_cCurrentStateInfo.nameHash != m_nMovementState)
            CrossfadeToState2RandomTime(m_nMovementState);
    }

    private void ChaseRunToMarkerExecute()
    {
        // Seeing something takes priority over reaching the marker.
        if (DisturbedByVision(true, true))
        {
            EvaluateTargetInfo();
            DoDisturbedOutcome();
            return;
        }

        if (AtStageEnterMarkerPosition())
        {
            // The reached flag is set before FindPatrolZone and the switch to patrol idle.
            m_bChaseRunToMarkerReached = true;
            FindPatrolZone();
            SetState(JAWStateMachine.SMStates.SligPatrolIdle);
            return;
        }
    }

    private void ChaseRunToMarkerExit()
    {
    }


    // CHASE RUN TO SHADOW ZONE STATES

    private void ChaseRunToShadowZoneEnter()
    {
        m_eBrain = SligBrain.Chase;
        m_eState = States.Movement;
        SetMovementSpeed(MovementSpeedPreset.Run);
        ClearAnimatorFlags();
        if (m_cCurrentStateInfo.nameHash != m_nMovementState)
            CrossfadeToState2RandomTime(m_nMovementState);

        // The shadow zone is read once on entry from the target's Character component. This
        // requires m_sDisturbedEvent.cTarget to be non-null and to carry a Character when the
        // state starts.
        m_cRunningToShadowZone = m_sDisturbedEvent.cTarget.GetComponent<Character>().m_cShadowZone;
    }

    private void ChaseRunToShadowZoneExecute()
    {
        // Disturbance and arrival checks wait until the crossfade into the run has finished.
        if (m_cAnimator.IsInTransition(0))
            return;

        if (DisturbedByVision(true, true) || DisturbedBySound())
        {
            DoDisturbedOutcome();
            return;
        }

        Vector3 vShadowZonePos;

        // The stop point lies on the near side of the zone, half the collider width plus the skid
        // distance from its centre, so that the skid ends at the zone edge. For example, with
        // extents.x of 3 and m_fSkidStopDisplacement of 1.5, a right-facing Slig targets spline
        // offset -4.5 and a left-facing one targets +4.5.
        if (FacingRight)
            vShadowZonePos = m_cRunningToShadowZone.m_cShadowZoneController.CalculatePointAlongSpline(-m_cRunningToShadowZone.GetComponent<BoxCollider>().bounds.extents.x - m_fSkidStopDisplacement);
        else
            vShadowZonePos = m_cRunningToShadowZone.m_cShadowZoneController.CalculatePointAlongSpline(m_cRunningToShadowZone.GetComponent<BoxCollider>().bounds.extents.x + m_fSkidStopDisplacement);

        // Check if Slig has reached Shadow Zone
        if (Vector3.Distance(transform.position, vShadowZonePos) <= 1.0f || IsFacing(vShadowZonePos) == false)
        {
            // Arrival, or having already passed the stop point (no longer facing it), starts a
            // skid stop. m_eExitState then selects SearchLookAroundInit as the follow-up.
            SetState(JAWStateMachine.SMStates.SligBrainlessSkidStop);
            m_eExitState = ExitState.SearchLookAroundInit;
            return;
        }
    }

    private void ChaseRunToShadowZoneExit()
    {

    }


    // ELEVATOR STATES

    private void ElevatorWaitEnter()
    {
        m_eBrain = SligBrain.Elevator;
        m_eState = States.Idle;
        SetAnimatorFlag(AnimatorFlag.tIdle);
    }

    private void ElevatorWaitExecute()
    {
        // Without an assigned elevator the Slig just keeps waiting.
        if (m_cElevator == null)
            return;

        LiftController cLiftController = m_cElevator.GetComponent<LiftController>();

        // Slig gamespeak is handled even when the elevator has no LiftController. The flag set
        // here records that the gamespeak came while waiting on the elevator.
        if (DisturbedBySligGamespeak())
        {
            m_bGamespeakWaitingOnElevator = true;
            DoGamespeakOutcome();
            return;
        }

        if (cLiftController == null)
            return;

        // Waiting runs in three phases. The first time the lift is seen moving,
        // m_bElevatorStartedMoving is latched. Before that, while the lift is still, vision and
        // sound can interrupt. After the lift has moved and then stopped in a station, the Slig
        // leaves according to its initial state. While the lift is moving, no disturbance is
        // checked.
        if (!m_bElevatorStartedMoving && cLiftController.Moving)
        {
            m_bElevatorStartedMoving = true;
        }   
        else if (!m_bElevatorStartedMoving && !cLiftController.Moving)
        {
            if (DisturbedByVision(true, true) || DisturbedBySound())
            {
                DoDisturbedOutcome();
                return;
            }
        }
        else if (m_bElevatorStartedMoving && cLiftController.InStation && !cLiftController.Moving)
        {
            // Initial states other than ElevatorPatrol and ElevatorRun leave the Slig waiting
            // here.
            switch (m_eInitialState)
            {
                case InitialStates.ElevatorPatrol:
                    FindClosestPatrolZone();
                    GoToPatrol();
                    break;

                case InitialStates.ElevatorRun:
                    SetState(JAWStateMachine.SMStates.SligChaseRunToMarker);
                    break;
            }
        }
    }

    private void ElevatorWaitExit()
    {
    }

    /// <summary>
    /// This callback runs when the help event posted with AK_EndOfEvent ends. It clears the flag so
    /// RandomiseHelpSFX may post the sound again.
    /// </summary>
    private void HelpSFXEventEnd(object cGameObject, AkCallbackType eCallbackType, object cOtherObject)
    {
        m_bHelpSFXPlaying = false;
    }

    void RandomiseHelpSFX()
    {
        if (m_bHelpSFXPlaying == false)
        {
            // Integer Random.Range excludes its upper bound, so rand lies in 0..100. A chance of
            // 10 passes on 11 of 101 values, and even a chance of 0 passes on a roll of 0.
            int rand = UnityEngine.Random.Range(0, 101);
            if (rand <= m_nPanicSFXRandomChance)
            {
                AkSoundEngine.PostEvent("Play_vox_slig_help", gameObject, (uint)AkCallbackType.AK_EndOfEvent, HelpSFXEventEnd, gameObject);
                // The flag blocks new help sounds until HelpSFXEventEnd clears it, so at most one
                // posted help event runs at a time.
                m_bHelpSFXPlaying = true;
            }
        }
    }

    // PANIC STATES

    private void PanicRunEnter()
    {
        m_eBrain = SligBrain.Panic;
        m_eState = States.Movement;
        ClearAnimatorFlags();
        // The run is also restarted when the animator is mid-transition toward some other state (a
        // non-zero next hash), so panic does not finish blending into that state.
        if (m_cCurrentStateInfo.nameHash != m_nMovementState || (m_cNextStateInfo.nameHash != 0 && m_cAnimator.IsInTransition(0)))
            CrossfadeToState2RandomTime(m_nMovementState);
        SetMovementSpeed(MovementSpeedPreset.Run);
    }

    private void PanicRunExecute()
    {  
        RandomiseHelpSFX();

        // React to Slig Posession
        if (m_bSligPossessedNearby == true)
        {
            // The panic timeout is stopped before handing over to the disturbed outcome.
            m_cPanicTimer.Stop(true);
            EvaluateTargetInfo();
            DoDisturbedOutcome();
            return;
        }

        float fEdgeDisplacement;
        Abe cAbe = App.getInstance().m_Abe;

        // PanicTimer handling
        if (m_cPanicTimer.State == Timer.TimerState.Expired)
        {
            // On timeout the Slig probes one skid distance ahead, negated when it faces left. Only
            // with no edge and no obstacle in that span does it skid to a stop and then StopPanic;
            // otherwise it calls StopPanic straight away.
            m_cPanicTimer.Stop(true);
            float fTestDisplacementRange = m_fSkidStopDisplacement;
            if (FacingRight == false)
                fTestDisplacementRange = -fTestDisplacementRange;

            if (!CheckForEdgeBetweenPlayerControllerAndDisplacement(fTestDisplacementRange, 0.5f, out fEdgeDisplacement) && !CheckForObstacle(out fEdgeDisplacement, m_fSkidStopDisplacement))
            {
                // No obstacles here
                SetState(JAWStateMachine.SMStates.SligBrainlessSkidStop);
                m_eExitState = ExitState.StopPanic;
            }
            else
            {
                StopPanic();
            }
            return;
        }

        // The timeout only counts down while Abe is not chanting, and chanting stops it. Starting
        // only from the Off state keeps a running countdown from restarting on every step, so
        // panic lasts for the chanting plus one random interval between m_fPanicTimeoutMin and
        // m_fPanicTimeoutMax.
        if (!EventEar.GetInstance().CheckEvent(EventEar.Event.AbeChanting) )
        {
            if (m_cPanicTimer.State == Timer.TimerState.Off)
                m_cPanicTimer.Start(UnityEngine.Random.Range(m_fPanicTimeoutMin, m_fPanicTimeoutMax));
        }
        else
            m_cPanicTimer.Stop(true);
        
        // React to wall
        if (HitWall())
        {
            // After hitting a wall, a turn is queued behind the hit-wall state, and m_eExitState
            // sends the Slig back into panic afterwards.
            SetState(JAWStateMachine.SMStates.SligBrainlessHitWall);
            EnqueueState(JAWStateMachine.SMStates.SligBrainlessTurn);
            m_eExitState = ExitState.GoToPanic;
            return;
        }

        if (DisturbedByVision(false, false))
        {
            EvaluateTargetInfo();
            DoDisturbedOutcome();
            return;
        }

        GoToPanic();
    }

    private void PanicRunExit()
    {        
    }

    // PATROL STATES
    private void PatrolDropDownEnter()
    {
        m_eBrain = SligBrain.Patrol;
        m_eState = States.Walk;
        SetMovementSpeed(MovementSpeedPreset.WalkMax);
        ClearAnimatorFlags();
        if (m_cCurrentStateInfo.nameHash != m_nMovementState)
            CrossfadeToState2RandomTime(m_nMovementState);
    }

    private void PatrolDropDownExecute()
    {
    }

    private void PatrolDropDownExit()
    {
    }

    private void PatrolIdleEnter()
    {
        m_eBrain = SligBrain.Patrol;
        m_eState = States.Idle;

        // Stopping before starting gives every entry into idle a fresh wait. The wait range
        // depends on which way the spline controller faces.
        m_cPatrolWaitTimer.Stop(true);
        SetAnimatorFlag(AnimatorFlag.tIdle);

        if (m_cSmartSplineController.FacingRight)
            m_cPatrolWaitTimer.Start(UnityEngine.Random.Range(m_fPatrolWaitRightMin, m_fPatrolWaitRightMax));
        else
            m_cPatrolWaitTimer.Start(UnityEngine.Random.Range(m_fPatrolWaitLeftMin, m_fPatrolWaitLeftMax));

        //start visor scan if not optimizing off screen scan
        if (!m_bOffscreenVisorScannerOptimization)
        {
            InitVisorScanner();
        }
        //if optimizing off screen scan, if on screen or about to be on screen then start visor scan
        else if (m_bOnScreenFlag || m_bCanGetOnScreenFlag)
        {
            InitVisorScanner();
        }

        // In boardroom levels the roll runs 0..200, so the same chance fires about half as often
        // and plays the freeze vox instead. With a chance of 20 that is 21 of 201 values against
        // 21 of 101. In both cases the cooldown must be at or below zero.
        if (App.getInstance().GetCurrentLevelName().Contains("Boardroom"))
        {
            int rand = UnityEngine.Random.Range(0, 201);
            if (rand <= m_nIdleSFXRandomChance && m_fIdleVoxCooldown <= 0)
            {
                m_fIdleVoxCooldown = m_fIdleVoxCooldownTime;
                AkSoundEngine.PostEvent("Play_vox_slig_freeze", gameObject);
            }
        }
        else
        {
            int rand = UnityEngine.Random.Range(0, 101);
            if (rand <= m_nIdleSFXRandomChance && m_fIdleVoxCooldown <= 0)
            {
                m_fIdleVoxCooldown = m_fIdleVoxCooldownTime;
                AkSoundEngine.PostEvent("Play_vox_slig_idle", gameObject);
            }
        }
    }

    private void PatrolIdleExecute()
    {
        //if on screen and scanner not initialized, initialize scanner
        if (m_bOffscreenVisorScannerOptimization)
        {
            // The scanner can also start after entry, once the Slig comes on screen. It needs a
            // spline object and an inactive scanner, so it is not initialised again while it is
            // already running.
            if (m_bOnScreenFlag || m_bCanGetOnScreenFlag)
            {
                if (m_cSmartSplineController.BezierSplineGO != null && m_cVisorScanner.gameObject.activeSelf == false)
                {
                    InitVisorScanner();
                }
            }
        }

        // If "m_bTimeSliceStateNonPreciseDecisionEnable" is true then do the less accurate Visor and other checks less often
        // if "m_bTimeSliceNonPreciseDecisionFlag" is set true from the "Mudokon Manager" for this instance of evdavan.
        // Doing the inaccurate checks less often will have a positive impact on performance
        if (!m_bTimeSliceStateNonPreciseDecisionEnable || !m_bTimeSliceNonPreciseDecisionFlag)
        {
            // Check for Disturbances
            if (DisturbedByVision(true, true) || DisturbedBySound())
            {
                EvaluateTargetInfo();
                DoDisturbedOutcome();
                return;
            }
            if (DisturbedByForegroundVision())
            {
                GoToShootZ();
                return;
            }
        }

        // Gamespeak, sleep and the wait timer are checked even on steps where the time-sliced
        // vision and sound checks are skipped.
        if (DisturbedBySligGamespeak())
        {
            DoGamespeakOutcome();
            return;
        }

        if (GoToSleepFromPatrol())
        {
            GoToSleep();
            return;
        }

        // The two branches below are complementary. A Slig with no overlap on the side behind it
        // turns at once. Otherwise it turns only if no overlapping controller is an idle Slig on
        // patrol; if one is, it stays idle and repeats this test on later steps because the
        // countdown stays expired.
        if (m_cPatrolWaitTimer.CountdownExpired)
        {
            if ((FacingRight && !m_cSmartSplineController.m_bOverlappingLeft) || (!FacingRight && !m_cSmartSplineController.m_bOverlappingRight))
            {
                SetState(JAWStateMachine.SMStates.SligBrainlessTurn);
                m_eExitState = ExitState.GoToPatrol;
            }
            else if ((FacingRight && m_cSmartSplineController.m_bOverlappingLeft) || (!FacingRight && m_cSmartSplineController.m_bOverlappingRight))
            {
                bool bShouldTurn = false;
                Slig cOverlappingSlig;
                // The loop has no break and scans every overlapping controller, not only those
                // behind the Slig. Its only result is whether any one of them matched.
                for (int i = 0; i < m_cSmartSplineController.m_lstOverlappingPlayerControllers.Count; i++)
                {
                    Character cCharacter = m_cSmartSplineController.m_lstOverlappingPlayerControllers[i].GetComponent<Character>();
                    if (cCharacter.GetComponent<Character>().State == States.Idle && cCharacter is Slig)
                    {
                        cOverlappingSlig = cCharacter.GetComponent<Slig>();
                        if (cOverlappingSlig.Brain == SligBrain.Patrol)
                        {
                            bShouldTurn = true;
                        }
                    }
                }

                if (!bShouldTurn)
                {
                    SetState(JAWStateMachine.SMStates.SligBrainlessTurn);
                    m_eExitState = ExitState.GoToPatrol;
                }
            }
        }
    }

    private void PatrolIdleExit()
    {
        // The visor scanner is disabled on every exit from patrol idle. Search idle and
        // look-around do the same.
        DisableVisorScanner();
    }

    private void PatrolPostGamespeakEnter()
    {
        m_eBrain = SligBrain.Patrol;
        m_eState = States.Idle;
        SetAnimatorFlag(AnimatorFlag.tIdle);

        m_cPostGamespeakTimer.Stop(true);
        // The post-gamespeak pause reuses the search idle timeout as its length.
        m_cPostGamespeakTimer.Start(m_fSearchIdleTimeout);
    }

    private void PatrolPostGamespeakExecute()
    {
        if (DisturbedByVision(true, true) || DisturbedBySound())
        {
            EvaluateTargetInfo();
            DoDisturbedOutcome();
            return;
        }
        if (DisturbedBySligGamespeak())
        {
            DoGamespeakOutcome();
            return;
        }
        if (m_cPostGamespeakTimer.State == Timer.TimerState.Expired)
        {
            GoToPatrol();
            return;
        }
    }

    private void PatrolPostGamespeakExit()
    {
    }

    private void PatrolReturningEnter()
    {
        m_eBrain = SligBrain.Patrol;
        m_eState = States.Walk;
        SetMovementSpeed(MovementSpeedPreset.WalkMax);
        ClearAnimatorFlags();
        if (m_cCurrentStateInfo.nameHash != m_nMovementState)
            CrossfadeToState2RandomTime(m_nMovementState);
    }

    private void PatrolReturningExecute()
    {
        if (DisturbedBySound() || DisturbedByVision(true, true))
        {
            EvaluateTargetInfo();
            DoDisturbedOutcome();
            return;
        }
        // The Slig returns to patrol once it is inside its zone, or when the zone is no longer
        // ahead of it.
        if (InsidePatrolZone() || (FacingPatrolZone(m_cPatrolZoneSpline) == false))
        {
            GoToPatrol();
            return;
        }
    }

    private void PatrolReturningExit()
    {
    }

    private void PatrolWalkEnter()
    {
        m_eBrain = SligBrain.Patrol;
        m_eState = States.Walk;
        SetMovementSpeed(MovementSpeedPreset.WalkMax);
        ClearAnimatorFlags();
        if (m_cCurrentStateInfo.nameHash != m_nMovementState)
            CrossfadeToState2RandomTime(m_nMovementState);
    }

    private void PatrolWalkExecute()
    {
        // This transition does not return, so the checks below still run during the same call.
        if (m_bTimeSliceFarOffScreenFreezeFlag)
        {
            SetState(JAWStateMachine.SMStates.SligPatrolIdle);
        }

        // If "m_bTimeSliceStateNonPreciseDecisionEnable" is true then do the less accurate Visor and other checks less often
        // if "m_bTimeSliceNonPreciseDecisionFlag" is set true from the "Mudokon Manager" for this instance of evdavan.
        // Doing the inaccurate checks less often will have a positive impact on performance
        if (!m_bTimeSliceStateNonPreciseDecisionEnable || !m_bTimeSliceNonPreciseDecisionFlag)
        {
            // Check for Disturbances
            if (DisturbedByVision(true, true) || DisturbedBySound())
            {
                EvaluateTargetInfo();
                DoDisturbedOutcome();
                return;
            }
            if ( DisturbedByForegroundVision() )
            {
                GoToShootZ();
                return;
            }

        }

        if (DisturbedBySligGamespeak())
        {
            DoGamespeakOutcome();
            return;
        }

        if (DisturbedByMudokonSlave())
        {
            GoToBeat();
            return;
        }

        if (GoToSleepFromPatrol())
        {
            GoToSleep();
            return;
        }
        
        // Walking stops at the patrol zone edge, at a wall within the controller radius plus 0.1,
        // or at an obstacle.
        if (LeavingPatrolZone() ||
            (CheckForWall(m_cCharacterController.radius + 0.1f)) ||
            CheckForObstacle())
        {
            SetState(JAWStateMachine.SMStates.SligPatrolIdle);
            return;
        }
		else
		{

	        // Check for other sligs overlapping (that belong to patrolzone too), if so, do what they do
	        if (m_cSmartSplineController.IsOverlapping)
	        {
	            for (int i = 0; i < m_cSmartSplineController.m_lstOverlappingPlayerControllers.Count; i++)
	            {
	                // Only overlapping controllers facing the same way count. If one of them is an
	                // idle Slig on patrol, this Slig stops too and joins its idle.
	                if ((FacingRight && m_cSmartSplineController.m_lstOverlappingPlayerControllers[i].FacingRight) ||
	                    (!FacingRight && !m_cSmartSplineController.m_lstOverlappingPlayerControllers[i].FacingRight))
	                {
	                    Character cCharacter = m_cSmartSplineController.m_lstOverlappingPlayerControllers[i].GetComponent<Character>();
	                    if (cCharacter.GetComponent<Character>().State == States.Idle && cCharacter is Slig)
	                    {					
	                        Slig cOverlappingSlig = cCharacter.GetComponent<Slig>();
	                        if (cOverlappingSlig.Brain == SligBrain.Patrol)
	                        {
					
	                            SetState(JAWStateMachine.SMStates.SligPatrolIdle);
					
	                            return;
	                        }
	                    }
	                }
	            }
	        }
		}

    }

    private void PatrolWalkExit()
    {
        // The list of beaten Mudokons is cleared whenever a patrol walk ends.
        m_lstBeatenMudokons.Clear();
    }

    private void SearchIdleEnter()
    {
        m_eBrain = SligBrain.Search;
        m_eState = States.Idle;

        SetAnimatorFlag(AnimatorFlag.tIdle);
        m_cSearchIdleTimer.Stop(true);
        // The search idle timeout restarts on every entry, including the re-entry queued after a
        // turn below.
        m_cSearchIdleTimer.Start(m_fSearchIdleTimeout);

        //start visor scan if not optimizing off screen scan
        if (!m_bOffscreenVisorScannerOptimization)
        {
            InitVisorScanner();
        }
        //if optimizing off screen scan, if on screen or about to be on screen then start visor scan
        else if (m_bOnScreenFlag || m_bCanGetOnScreenFlag)
        {
            InitVisorScanner();
        }
    }

    private void SearchIdleExecute()
    {
        //if on screen and scanner not initialized, initialize scanner
        if (m_bOffscreenVisorScannerOptimization)
        {
            if (m_bOnScreenFlag || m_bCanGetOnScreenFlag)
            {
                if (m_cSmartSplineController.BezierSplineGO != null && m_cVisorScanner.gameObject.activeSelf == false)
                {
                    InitVisorScanner();
                }
            }
        }
        // When the disturbance source is behind the Slig, three states are chained: turn, then the
        // "What" gamespeak, then search idle again.
        if ( m_sDisturbedEvent.cTarget != null && IsFacing(m_sDisturbedEvent.cTarget) == false )
        {
            SetState(JAWStateMachine.SMStates.SligBrainlessTurn);
            EnqueueState(JAWStateMachine.SMStates.SligBrainlessGamespeakWhat);
            EnqueueState(JAWStateMachine.SMStates.SligSearchIdle);
            return;
        }

        // If "m_bTimeSliceStateNonPreciseDecisionEnable" is true then do the less accurate Visor and other checks less often
        // if "m_bTimeSliceNonPreciseDecisionFlag" is set true from the "Mudokon Manager" for this instance of evdavan.
        // Doing the inaccurate checks less often will have a positive impact on performance
        if (!m_bTimeSliceStateNonPreciseDecisionEnable || !m_bTimeSliceNonPreciseDecisionFlag)
        {
            if (DisturbedByVision(true, true))
            {
                EvaluateTargetInfo();
                DoDisturbedOutcome();
                return;
            }
            if (DisturbedByForegroundVision())
            {
                GoToShootZ();
                return;
            }
            if (DisturbedBySound())
            {
                // A sound heard while idling in search turns off the "What" gamespeak before the
                // outcome is chosen.
                m_bWhatGamespeakAllowed = false;
                EvaluateTargetInfo();
                DoDisturbedOutcome();
                return;
            }
        }
        if (m_cSearchIdleTimer.CountdownExpired)
        {
            // When the timeout expires, one last sound check runs, even on time-sliced steps,
            // before the Slig returns to patrol.
            if (DisturbedBySound())
            {
                EvaluateTargetInfo();
                DoDisturbedOutcome();
                return;
            }
            GoToPatrol();
            return;
        }
    }

    private void SearchIdleExit()
    {
        DisableVisorScanner();
    }

    private void SearchLookAroundInit()
    {
        // The loop counter and timer must be reset here before the first look-around. The turn
        // loop below re-enters SligSearchLookAround directly, so the count carries across turns.
        m_nSearchLookAroundLoopsExecuted = 0;
        m_cSearchIdleTimer.Stop(true);
        SetState(JAWStateMachine.SMStates.SligSearchLookAround);
    }

    private void SearchLookAroundEnter()
    {
        m_eBrain = SligBrain.Search;
        m_eState = States.Idle;
        SetAnimatorFlag(AnimatorFlag.tIdle);

        //start visor scan if not optimizing off scsreen scan
        if (!m_bOffscreenVisorScannerOptimization)
        {
            InitVisorScanner();
        }
        //if optimizing off screen scan, if on screen or about to be on screen then start visor scan
        else if (m_bOnScreenFlag || m_bCanGetOnScreenFlag)
        {
            InitVisorScanner();
        }
    }

    private void SearchLookAroundExecute()
    {
        if (m_cAnimator.IsInTransition(0))
            return;

        //if on screen and scanner not initialized, initialize scanner
        if (m_bOffscreenVisorScannerOptimization)
        {
            if (m_bOnScreenFlag || m_bCanGetOnScreenFlag)
            {
                if (m_cSmartSplineController.BezierSplineGO != null && m_cVisorScanner.gameObject.activeSelf == false)
                {
                    InitVisorScanner();
                }
            }
        }
        // Decisions are made only once the animator has settled in the idle state, for example
        // after a queued turn has finished.
        if (m_cCurrentStateInfo.nameHash == m_nIdleState)
        {
            // If "m_bTimeSliceStateNonPreciseDecisionEnable" is true then do the less accurate Visor and other checks less often
            // if "m_bTimeSliceNonPreciseDecisionFlag" is set true from the "Mudokon Manager" for this instance of evdavan.
            // Doing the inaccurate checks less often will have a positive impact on performance
            if (!m_bTimeSliceStateNonPreciseDecisionEnable || !m_bTimeSliceNonPreciseDecisionFlag)
            {
                if (DisturbedByVision(true, true))
                {
                    EvaluateTargetInfo();
                    DoDisturbedOutcome();
                    return;
                }
                if (DisturbedByForegroundVision())
                {
                    GoToShootZ();
                    return;
                }
                
				if (DisturbedBySound())
                {
						// During look-around a sound only interrupts if it is chanting or comes
						// from behind; other sounds are ignored here.
						if (m_sDisturbedEvent.eEvent == EventEar.Event.AbeChanting || IsFacing(m_sDisturbedEvent.cTarget) == false)
                    {
                        EvaluateTargetInfo();
                        DoDisturbedOutcome();
                        return;
                    }
                }
            }

            // With m_nSearchLookAroundTurnLoops set to 2, turns happen when the counter reads 0
            // and 1, and the third expired wait sends the Slig back to patrol. Each wait lasts a
            // random time between the min and max values.
            if (m_cSearchIdleTimer.State == Timer.TimerState.Off)
            {
                m_cSearchIdleTimer.Start(UnityEngine.Random.Range(m_fSearchLookAroundTurnLoopWaitMin, m_fSearchLookAroundTurnLoopWaitMax));
            }
            else if (m_cSearchIdleTimer.State == Timer.TimerState.Expired)
            {
                m_cSearchIdleTimer.Reset();
                if (m_nSearchLookAroundLoopsExecuted < m_nSearchLookAroundTurnLoops)
                {
                    SetState(JAWStateMachine.SMStates.SligBrainlessTurn);
                    EnqueueState(JAWStateMachine.SMStates.SligSearchLookAround);
                    m_nSearchLookAroundLoopsExecuted++;
                }
                else
                {
                    GoToPatrol();
                }
                return;
            }
        }
    }

    private void SearchLookAroundExit()
    {
        DisableVisorScanner();
    }

    private void ShootAimEnter()
    {
        m_eBrain = SligBrain.Shoot;
        m_eState = States.Aim;

        SetAnimatorFlag(AnimatorFlag.tAim);
    }

    private void ShootAimExecute()
    {
        // Aiming moves on to aim idle only once the aim idle animation is playing with no
        // transition running.
        if (m_cCurrentStateInfo.nameHash == m_nAimIdleState && !m_cAnimator.IsInTransition(0))
            SetState(JAWStateMachine.SMStates.SligShootAimIdle);
    }

    private void ShootAimExit()
    {

    }

    private void ShootAimIdleEnter()
    {
        m_eBrain = SligBrain.Shoot;
        m_eState = States.Aim;

        SetAnimatorFlag(AnimatorFlag.None);
        m_cShootAimIdleTimer.Stop(true);
        // The delay before firing comes from the difficulty-dependent shot delay value.
        m_cShootAimIdleTimer.Start(m_cShotDelay.GetDifficultyValue());
    }

    private void ShootAimIdleExecute()
    {

        // Expiry is tested first, so the Slig fires even if the target left its vision on that
        // same step.
        if (m_cShootAimIdleTimer.State == Timer.TimerState.Expired)
            SetState(JAWStateMachine.SMStates.SligShootFire);
        else if (!TargetInVision(m_sDisturbedEvent.cTarget, m_fVisionRange, false, false))
            SetState(JAWStateMachine.SMStates.SligShootCease);
    }

    private void ShootAimIdleExit()
    {

    }

    private void ShootCeaseEnter()
    {
        m_eBrain = SligBrain.Shoot;
        m_eState = States.Cease;

        SetAnimatorFlag(AnimatorFlag.tShootStop);

        // The bullet count is reset to 0 each time shooting ceases. This is the counter a shot
        // Slig's wiggle state compares against its baseline.
        m_nBulletCounter = 0;
    }

    private void ShootCeaseExecute()
    {
        if (m_sDisturbedEvent.cTarget == null)
        {
            GoToPatrol();
            return;
        }

        // The handoff waits for the idle animation. A Mudokon slave target sends the Slig back to
        // patrol, and any other target goes through TargetLost.
        if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
        {
            Character cCharacter = m_sDisturbedEvent.cTarget.GetComponent<Character>();
            if (cCharacter is MudokonSlave)
                GoToPatrol();
            else
                TargetLost();
        }

    }

    private void ShootCeaseExit()
    {

    }

    private void ShootFireEnter()
    {
        m_eBrain = SligBrain.Shoot;
        m_eState = States.Fire;

        SetAnimatorFlag(AnimatorFlag.tShootStart);
       
        // m_bGunshotsOn stays true for the whole fire state and is cleared in ShootFireExit. A
        // Slig wiggling from these shots dies as a ragdoll once it reads false.
        m_bGunshotsOn = true;
    }

    private void ShootFireExecute()
    {
        if (m_sDisturbedEvent.cTarget == null)
        {
            SetState(JAWStateMachine.SMStates.SligShootCease);
            return;
        }

        if (m_cCurrentStateInfo.nameHash == m_nFireState && !m_cAnimator.IsInTransition(0))
        {
            if (!TargetInVision(m_sDisturbedEvent.cTarget, m_fVisionRange, false, false))
            {
                // An unseen target stops the firing if the Slig is not facing it, or if it is
                // facing it and has fired at least m_nMinShots. With m_nMinShots of 3, a Slig
                // still facing the target keeps firing at counts 0 to 2.
                if ((IsFacing(m_sDisturbedEvent.cTarget) && m_nBulletCounter >= m_nMinShots)
                    || !IsFacing(m_sDisturbedEvent.cTarget))
                {
                    SetState(JAWStateMachine.SMStates.SligShootCease);
                    return;
                }
            }

            Character cTargetCharacter = m_sDisturbedEvent.cTarget.GetComponent<Character>();
            // A dead target ends shooting only after the minimum shot count has been reached, and
            // only if vision reports no fresh disturbance.
            if (cTargetCharacter.Dead == true &&
                (m_nBulletCounter >= m_nMinShots &&
                !DisturbedByVision(true, true)))
            {
                DoTargetDeadOutcome();
                return;
            }
        }

    }

    private void ShootFireExit()
    {
        m_bGunshotsOn = false;

        // Leaving the fire state always turns gunfire off and destroys the gunshot particles,
        // whichever state comes next.
        DestroyGunshotParticles();
    }

    private void ShootStepBackEnter()
    {
        m_eBrain = SligBrain.Shoot;
        m_eState = States.StepBack;
        // Stepping back sets the animator's bStepBack bool directly instead of going through
        // SetAnimatorFlag.
        m_cAnimator.SetBool("bStepBack", true);
    }
}
