/*
 * Decides how a slig reacts once something disturbs it, and also holds its player lever and
 * elevator input, its animation-event sound and vibration hooks, its save and restore logic and
 * its death state entries. Detection such as DisturbedByIntoScreenVision fills the shared
 * m_sDisturbedEvent, and DoDisturbedOutcome later reads it to pick the next state machine state.
 * Gamespeak replies work from m_lstSligGamespeakEvents in the same way. When the slig must turn
 * first, both outcome methods set m_eExitState to their own ExitState value before entering
 * SligBrainlessTurn. StoreState and RestoreState copy almost every field of this behaviour to and
 * from a SligObjectState so a saved game can bring the slig back mid-reaction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Slig : ControllableCharacter, AIMessageDamage
{
    /// <summary>
    /// Returns true when Abe, or failing that his elum, is seen on a foreground spline within
    /// m_fBackgroundVisionRange. On success it records the seen transform as the disturbed target.
    /// The event and heard range are set to None, which marks the disturbance as seen rather than
    /// heard. Nothing is checked while Abe is respawning.
    /// </summary>
    bool DisturbedByIntoScreenVision()
    {
        Abe Abe = App.getInstance().m_Abe;

        // Check for Abe entering scene in background
        if (!Abe.m_bRespawning)
        {
            // The double-sided check counts a target on either side of the slig, not only in front
            // of it.
            if (TargetInVisionForeground(Abe.transform, m_fBackgroundVisionRange, true))
            {
                m_sDisturbedEvent.cTarget = Abe.transform;
                m_sDisturbedEvent.eEventHeardRange = EventHeardRange.None;
                m_sDisturbedEvent.eEvent = EventEar.Event.None;
                return true;
            }
            else if ((Abe.m_cAbeElum != null) && TargetInVisionForeground(Abe.m_cAbeElum.transform, m_fBackgroundVisionRange, true))
            {
                m_sDisturbedEvent.cTarget = Abe.m_cAbeElum.transform;
                m_sDisturbedEvent.eEventHeardRange = EventHeardRange.None;
                m_sDisturbedEvent.eEvent = EventEar.Event.None;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Reacts to the oldest heard slig gamespeak, so m_lstSligGamespeakEvents must hold at least
    /// one entry. If the sender is not in front, the slig turns and the list is kept, so the same
    /// entry is still first the next time this runs. Once facing, the reply animation is chosen
    /// from the event.
    /// </summary>
    void DoGamespeakOutcome()
    {
        m_sDisturbedEvent.cTarget = m_lstSligGamespeakEvents[0].m_cSender;
        m_sDisturbedEvent.eEvent = m_lstSligGamespeakEvents[0].m_eEvent;

        if (!IsFacing(m_lstSligGamespeakEvents[0].m_cSender))
        {
            // Recording the exit state alongside the turn ties the turn to this outcome.
            SetState(SMStates.SligBrainlessTurn, true);
            m_eExitState = ExitState.DoGamespeakOutcome;
        }
        else
        {
            // Events not listed here leave the current state unchanged, but the list is still
            // cleared and a follow-up state still queued below.
            switch (m_lstSligGamespeakEvents[0].m_eEvent)
            {
                case EventEar.Event.SligHi:
                    SetState(SMStates.SligBrainlessGamespeakHi);
                    break;
                case EventEar.Event.SligHereBoy:
                    SetState(SMStates.SligBrainlessGamespeakWhat);
                    break;
                case EventEar.Event.SligGitIm:
                    SetState(SMStates.SligBrainlessGamespeakBleugh);
                    break;
                case EventEar.Event.SligFreeze:
                    SetState(SMStates.SligBrainlessGamespeakLaugh); 
                    break;
                case EventEar.Event.SligLaugh:
                    SetState(SMStates.SligBrainlessGamespeakBleugh);
                    break;
                case EventEar.Event.SligBS:
                    SetState(SMStates.SligBrainlessGamespeakBS);
                    break;
                case EventEar.Event.SligSmoBS:
                    SetState(SMStates.SligBrainlessGamespeakSmoBS);
                    break;
                case EventEar.Event.SligLookOut:
                    SetState(SMStates.SligBrainlessGamespeakHelp);
                    break;
            }

            // All heard events are dropped, not only the one answered, so a burst of gamespeak
            // gets a single reply.
            m_lstSligGamespeakEvents.Clear();
            // The queue is cleared before the follow-up is added, so the reply is followed by
            // exactly one queued state.
            ClearStateQueue();

            // A slig that was waiting on an elevator goes back to waiting after replying; any
            // other slig resumes patrol. The flag is reset either way, so it only applies to this
            // one reply.
            if (m_bGamespeakWaitingOnElevator)
            {
                EnqueueState(SMStates.SligElevatorWait);
            }
            else
            {
                EnqueueState(SMStates.SligPatrolPostGamespeak);
            }

            m_bGamespeakWaitingOnElevator = false;
        }
    }

    /// <summary>
    /// Caches whether the disturbed target is in front of the slig. DoDisturbedOutcome reads this
    /// cached flag to let a target standing in shadow still be seen.
    /// </summary>
    void EvaluateTargetInfo()
    {
        if (IsFacing(m_sDisturbedEvent.cTarget))
        {
            m_bFacingTarget = true;
        }
        else
        {
            m_bFacingTarget = false;
        }
    }
    
    /// <summary>
    /// Chooses the slig's next state from the stored disturbed event. When bForceReinit is true,
    /// each choice restarts the state machine with ReInitStateMachine instead of calling SetState.
    /// Chanting always ends in shooting, turning or panic. Any other event ends in shooting,
    /// freezing, chasing, turning, searching or a "What" reply, depending on whether the target can
    /// actually be seen.
    /// </summary>
    void DoDisturbedOutcome(bool bForceReinit = false)
    {
        switch (m_sDisturbedEvent.eEvent)
        {
            // A chant leads to a shot only when every test passes: same layer, same floor, no wall
            // between, facing and within m_fVisionRange. For example, a chanting Abe on the floor
            // above fails OnSameFloor and drops through to GoToPanic.
            case EventEar.Event.AbeChanting:
                if (OnSameLayer(m_sDisturbedEvent.cTarget))
                {
                    if(OnSameFloor(m_sDisturbedEvent.cTarget))
                    {
                        if (!CheckForWall(m_sDisturbedEvent.cTarget, 1.0f))
                        {
                            if (IsFacing(m_sDisturbedEvent.cTarget))
                            {
                                if(TransformUtilities.TransformInRange(transform, m_sDisturbedEvent.cTarget, m_fVisionRange))                        
                                {
                                    if (m_sDisturbedEvent.cTarget == App.abe.transform)
                                    {
                                        App.getInstance().UpdateEscapeFartistTrophy();
                                    }
                            
                                    if(!bForceReinit)
                                    {
                                        SetState(SMStates.SligShootFire);                                
                                    }
                                    else
                                    {
                                        ReInitStateMachine(SMStates.SligShootFire);                                
                                    }
                                    // This break leaves the whole switch, so GoToPanic below only
                                    // runs when a test failed.
                                    break;
                                }
                            }
                            else
                            {
                                // Not facing a chanter who is otherwise reachable: turn first. The
                                // chanter is still beyond a wall check here but range has not yet
                                // been tested.
                                m_eExitState = ExitState.DoDisturbedOutcome;
                                if(!bForceReinit)
                                {
                                    SetState(SMStates.SligBrainlessTurn, true);                                    
                                }
                                else
                                {
                                    ReInitStateMachine(SMStates.SligBrainlessTurn);                                
                                }
                                break;
                            }
                        }
                    }
                }

                // Reached when the chanter is on another layer or floor, behind a wall, or in
                // front but out of range.
                GoToPanic();
                break;

            default:
                // With no target to look at, the slig just asks "What" and searches.
                if((m_sDisturbedEvent.cTarget == null))
                {
                    DoWhatResponse(bForceReinit);
                }
                else
                {
                    if (IsFacing(m_sDisturbedEvent.cTarget))
                    {
                        // A target without a Character component skips the sighting tests and goes
                        // straight to the search or "What" handling below.
                        Character c = m_sDisturbedEvent.cTarget.GetComponent<Character>();
                    
                        if (c != null)
                        {                        
                            // A target can count as seen by normal vision or, only when the
                            // disturbance was a sound, by the steam-zone test.
                            if (TargetInVision(m_sDisturbedEvent.cTarget, m_fVisionRange, true) || (m_bDisturbedBySound && TargetInVisionSteamZone(m_sDisturbedEvent.cTarget, m_fVisionRange)))
                            {
                                // The sound flag is consumed as soon as the sighting succeeds, and
                                // it is also cleared below on every other path, so it never
                                // carries over to a later outcome.
                                m_bDisturbedBySound = false;
                                if (!CheckForWall(m_sDisturbedEvent.cTarget, 1.0f))
                                {
                                    // A target in shadow is still seen if the slig was already
                                    // facing it when EvaluateTargetInfo last ran.
                                    if (c != null && !c.InShadow || (c != null && m_bFacingTarget))
                                    {
                                        if (m_sDisturbedEvent.cTarget == App.abe.transform)
                                        {
                                            App.getInstance().UpdateEscapeFartistTrophy();
                                        }

                                        if (TransformUtilities.TransformInRange(transform, m_sDisturbedEvent.cTarget, m_fVisionRange))
                                        {
                                            // A freeze command, or a one-off freeze, makes the
                                            // slig shout "Freeze" before aiming. The one-off flag
                                            // is used up here, while m_bFreezeCommand is left for
                                            // later outcomes.
                                            if (m_bFreezeCommand || m_bFreezeSingleShot)
                                            {
                                                if(m_bFreezeSingleShot)
                                                {
                                                    m_bFreezeSingleShot = false;
                                                }

                                                // The visor scanner is shown only for Abe or for a
                                                // possessed-slig event; any other freeze target
                                                // hides it.
                                                if (m_sDisturbedEvent.cTarget.GetComponent<Abe>() != null || m_sDisturbedEvent.eEvent == EventEar.Event.SligPossessed)
                                                {
                                                    m_bVisorScannerVisible = true;
                                                }
                                                else
                                                {
                                                    m_bVisorScannerVisible = false;
                                                }

                                                if (!bForceReinit)
                                                {
                                                    SetState(SMStates.SligBrainlessGamespeakFreeze);
                                                }
                                                else
                                                {
                                                    ReInitStateMachine(SMStates.SligBrainlessGamespeakFreeze);
                                                }

                                                // Aiming is queued to follow the freeze shout rather
                                                // than replacing it.
                                                EnqueueState(SMStates.SligShootAim);
                                            }
                                            else
                                            {
                                                if (!bForceReinit)
                                                {
                                                    SetState(SMStates.SligShootAim);
                                                }
                                                else
                                                {
                                                    ReInitStateMachine(SMStates.SligShootAim);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A target that passed the sighting tests but fails
                                            // TransformInRange is chased instead of shot.
                                            if (!bForceReinit)
                                            {
                                                SetState(SMStates.SligChaseRun);
                                            }
                                            else
                                            {
                                                ReInitStateMachine(SMStates.SligChaseRun);
                                            }
                                        }
                                        // Leaves the switch after a successful sighting so the
                                        // search handling below is skipped.
                                        break;
                                    }
                                }
                            }
                        }

                        m_bDisturbedBySound = false;

                        // A suspicious noise starts a search, with a "What" first unless that
                        // reply has been suppressed. Any other unseen event gets the plain "What"
                        // response.
                        if (m_sDisturbedEvent.eEvent == EventEar.Event.SuspiciousNoise)
                        {
                            if (m_bWhatGamespeakAllowed)
                            {
                                // Speaking restarts the idle voice cooldown from its full length.
                                m_fIdleVoxCooldown = m_fIdleVoxCooldownTime;

                                if (!bForceReinit)
                                {
                                    SetState(SMStates.SligBrainlessGamespeakWhat);
                                }
                                else
                                {
                                    ReInitStateMachine(SMStates.SligBrainlessGamespeakWhat);
                                }

                                EnqueueState(SMStates.SligSearchIdle);
                            }
                            else
                            {
                                if (!bForceReinit)
                                {
                                    SetState(SMStates.SligSearchIdle);
                                }
                                else
                                {
                                    ReInitStateMachine(SMStates.SligSearchIdle);
                                }
                            }
                        }
                        else
                        {
                            DoWhatResponse(bForceReinit);
                        }

                        // Suppression of "What" only lasts for a single outcome, since the flag is
                        // turned back on after every unseen target.
                        m_bWhatGamespeakAllowed = true;
                        break;
                    }

                    m_bDisturbedBySound = false;
                    // The target is behind the slig, so it turns first and records that this
                    // outcome should be re-run.
                    m_eExitState = ExitState.DoDisturbedOutcome;
                    if (!bForceReinit)
                    {
                        SetState(SMStates.SligBrainlessTurn, true);
                    }
                    else
                    {
                        ReInitStateMachine(SMStates.SligBrainlessTurn);
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Plays the "What" gamespeak then queues a search. The bForceReinit flag picks between a fresh
    /// state machine and a normal state change.
    /// </summary>
    void DoWhatResponse(bool bForceReinit)
    {
        if (!bForceReinit)
        {
            SetState(SMStates.SligBrainlessGamespeakWhat);
        }
        else
        {
            ReInitStateMachine(SMStates.SligBrainlessGamespeakWhat);
        }

        EnqueueState(SMStates.SligSearchIdle);
    }

    /// <summary>
    /// Line-of-sight test used when the slig was disturbed by sound. It only passes for an active
    /// character on the same layer that the slig is facing. The target must be within fRange of the
    /// slig's position and have no wall along a horizontal ray at the slig's eye height. The
    /// target's floor decides which extra conditions apply.
    /// </summary>
    public bool TargetInVisionSteamZone(Transform cTarget, float fRange)
    {
        Character c = cTarget.GetComponent<Character>();
        // GetComponent is used without a null check, so cTarget must carry a Character.
        if (c.IsActiveInGameplay())
        {
            if (OnSameLayer(cTarget))
            {
                if (IsFacing(cTarget))
                {
                    Character.TargetFloor eTargetFloor = TargetFloorDifference(c);
                    // Same floor: the target must not be hidden on the same spline. If it is Abe
                    // about to hang above, his hang start spline must lie on the slig's floor.
                    if (eTargetFloor == TargetFloor.TARGET_FLOOR_SAME && HiddenOnSameSpline(c) == false && (!(c is Abe) || (c is Abe && (c.GetComponent<Abe>().m_bWillHangAbove == false || (c.GetComponent<Abe>().m_bWillHangAbove == true && SplineOnSameFloor(c.GetComponent<Abe>().m_cWillHangAboveStartSpline))))))
                    {
                        // Range uses the full 3D distance between the two positions, and the same
                        // value becomes the ray length below.
                        float fDistanceBetweenPoints = Vector3.Distance(transform.position, cTarget.position);
                        if (fDistanceBetweenPoints <= fRange && IsFacing(cTarget))
                        {
                            // The eye point is the slig's position raised by its character
                            // controller height.
                            Vector3 v3EyesPosition = transform.position;
                            v3EyesPosition.y += m_cCharacterController.height;

                            Vector3 v3DirectionToTarget = cTarget.position;
                            // Flattening the target to eye height makes the wall ray horizontal.
                            // For example, eyes at y=2 and a target at (5,0,0) give the direction
                            // (5,-2,0)+(0,2,0) minus eyes, which is purely horizontal.
                            v3DirectionToTarget.y = v3EyesPosition.y;

                            v3DirectionToTarget -= v3EyesPosition;                            

                            // Any hit on the wall mask within the distance blocks sight.
                            if (!Physics.Raycast(v3EyesPosition, v3DirectionToTarget, fDistanceBetweenPoints, PhysicsMasks.WallLayerMask))
                            {
                                return true;
                            }
                        }
                    }
                    else if (eTargetFloor == TargetFloor.TARGET_FLOOR_ABOVE && (c.State == States.Hang || (c.State == States.Fall && HalfCharacterControllerVisible(c)) || (c is Abe && c.GetComponent<Abe>().m_bWillHangAbove == true && SplineOnSameFloor(c.GetComponent<Abe>().m_cWillHangAboveStartSpline)) || c.RidingElevator()))
                    {
                        float fDistanceBetweenPoints = Vector3.Distance(transform.position, cTarget.position);
                        if (fDistanceBetweenPoints <= fRange && IsFacing(cTarget))
                        {
                            Vector3 v3EyesPosition = transform.position;
                            v3EyesPosition.y += m_cCharacterController.height;

                            Vector3 v3DirectionToTarget = cTarget.position;
                            v3DirectionToTarget.y = v3EyesPosition.y;

                            v3DirectionToTarget -= v3EyesPosition;

                            if (!Physics.Raycast(v3EyesPosition, v3DirectionToTarget, fDistanceBetweenPoints, PhysicsMasks.WallLayerMask))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Detects a target on a foreground spline by comparing screen positions rather than world
    /// distances. The target must not be in cover, must be on another layer, and its spline must
    /// appear in the slig's spline foreground list. The slig, the end of its view and the target
    /// are projected to viewport space. The target passes when its x lies between the first two in
    /// either order.
    /// </summary>
    public bool TargetInVisionForeground(Transform cTarget, float fRange, bool bDoubleSided = false)
    {
        Character c = cTarget.GetComponent<Character>();
        if (!c.InCover && !OnSameLayer(cTarget))
        {
            bool bHasForegroundSpline = false;
            // Holds the spline the target moves along, compared by reference against the
            // foreground list.
            BezierSplineGO cTargetSpline = c.SmartSplineController.BezierSplineGO;
            for (int i = 0; i < SmartSplineController.BezierSplineGO.m_lstForegroundSplines.Count; ++i)
            {
                BezierSplineGO cForegroundSpline = SmartSplineController.BezierSplineGO.m_lstForegroundSplines[i];
                if (cForegroundSpline == cTargetSpline)
                {
                    bHasForegroundSpline = true;
                    break;
                }
            }

            if (bHasForegroundSpline)
            {
                Camera cCamera = App.camera.camera;

                Vector3 v3MyViewportPosition;
                // Double-sided starts the band fRange behind the slig instead of at the slig. The
                // band then runs from the spline point at -fRange to the point at +fRange,
                // relative to the facing direction.
                if (bDoubleSided)
                {
                    if (FacingRight)
                    {
                        v3MyViewportPosition = cCamera.WorldToViewportPoint(SmartSplineController.CalculatePointAlongSpline(-fRange));
                    }
                    else
                    {
                        v3MyViewportPosition = cCamera.WorldToViewportPoint(SmartSplineController.CalculatePointAlongSpline(fRange));
                    }
                }
                else
                {
                    v3MyViewportPosition = cCamera.WorldToViewportPoint(transform.position);
                }

                Vector3 v3VisionPoint;
                // The far end of the band is fRange along the spline in the facing direction.
                if (FacingRight)
                {
                    v3VisionPoint = SmartSplineController.CalculatePointAlongSpline(fRange);
                }
                else
                {
                    v3VisionPoint = SmartSplineController.CalculatePointAlongSpline(-fRange);
                }
                v3VisionPoint = cCamera.WorldToViewportPoint(v3VisionPoint);

                Vector3 v3TargetViewportPosition = cCamera.WorldToViewportPoint(cTarget.position);
                // A negative viewport z means the point is behind the camera, so all three points
                // must be in front of it.
                if (v3MyViewportPosition.z >= 0 && v3VisionPoint.z >= 0 && v3TargetViewportPosition.z >= 0)
                {
                    // Both orderings are accepted because the end of the view may be left or right
                    // of the start on screen. For example, start x=0.6, end x=0.3 and target
                    // x=0.45 passes the first test.
                    if ((v3TargetViewportPosition.x <= v3MyViewportPosition.x && v3TargetViewportPosition.x >= v3VisionPoint.x) || (v3TargetViewportPosition.x >= v3MyViewportPosition.x && v3TargetViewportPosition.x <= v3VisionPoint.x))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Resets every bool parameter named in m_astrAnimatorFlags to false.
    /// </summary>
    void ClearAnimatorFlags()
    {
        for (int i = 0; i < m_astrAnimatorFlags.Length; ++i)
        {
            m_cAnimator.SetBool(m_astrAnimatorFlags[i], false);
        }
    }

    /// <summary>
    /// Clears all bool flags then fires a trigger named exactly as the enum value. The Animator
    /// must therefore have a trigger for each AnimatorFlag name except None, which only clears.
    /// </summary>
    void SetAnimatorFlag(AnimatorFlag eAnimatorFlag)
    {
        ClearAnimatorFlags();

        if (eAnimatorFlag != AnimatorFlag.None)
        {
            m_cAnimator.SetTrigger(eAnimatorFlag.ToString());
        }
    }

    /// <summary>
    /// True when a pullable lever or any elevator is currently assigned.
    /// </summary>
    public bool CanInteract()
    {
        bool bActive = false;

        if (m_cLever != null && m_cLever.CanBePulled)
        {
            bActive = true;
        }
        if (m_cElevator != null)
        {
            bActive = true;
        }
        return bActive;
    }
 
    /// <summary>
    /// Handles the player's interact button for a possessed slig. In nMask, bit 1 enables levers
    /// and bit 2 enables elevators. A lever is checked first, so with nMask 3 a pullable lever wins
    /// over an elevator. Returns true only when an action was started.
    /// </summary>
    bool CheckInteractables(int nMask, bool bPressedOnly = false)
    {
        if (InputManager.Interact())
        {
            if ((nMask & 1) == 1)   // Pull lever
            {
                if (m_cLever != null && m_cLever.CanBePulled)
                {
                    // Any queued states are dropped so the lever pull is the next thing the slig
                    // does.
                    ClearStateQueue();
                    m_bUsingLever = true;

                    if (IsFacing(m_cLever.transform))
                    {
                        if (FacingRight)
                        {
                            SetState(SMStates.SligPlayerLeverRight);
                        }
                        else
                        {
                            SetState(SMStates.SligPlayerLeverLeft);
                        }
                    }
                    else
                    {
                        // After the turn the slig faces the other way, so the lever animation for
                        // the opposite side is queued. A slig facing right now will pull with
                        // SligPlayerLeverLeft.
                        SetState(SMStates.SligPlayerTurnToAction);
                        if (FacingRight)
                        {
                            EnqueueState(SMStates.SligPlayerLeverLeft);
                        }
                        else
                        {
                            EnqueueState(SMStates.SligPlayerLeverRight);
                        }
                    }
                    return true;
                }
            }
            if ((nMask & 2) == 2)   // Ride elevator
            {
                if (m_cElevator != null)
                {
                    Elevator cElevator = m_cElevator.GetComponent<Elevator>();

                    // Only electric and pulley elevators start a ride; any other type falls
                    // through.
                    switch (cElevator.Type)
                    {
                        case Elevator.Types.Electric:
                            if (FacingRight)
                            {
                                SetState(SMStates.SligPlayerToElectricElevatorRight);
                            }
                            else
                            {
                                SetState(SMStates.SligPlayerToElectricElevatorLeft);
                            }
                            return true;
                        case Elevator.Types.Pulley:
                            if (FacingRight)
                            {
                                SetState(SMStates.SligPlayerToPulleyElevatorRight);
                            }
                            else
                            {
                                SetState(SMStates.SligPlayerToPulleyElevatorLeft);
                            }
                            return true;
                    }
                }
            }

            // Pressing interact with nothing to use makes an idle slig say "What" and then return
            // to player idle, but still returns false.
            if (m_eState == States.Idle)
            {
                SetState(SMStates.SligBrainlessGamespeakWhat);
                EnqueueState(SMStates.SligPlayerIdle);
            }
        }

        return false;
    }

    #region AnimationEventCallbacks
    
    public void PauseSligSounds()
    {
        // Posted through the Wwise sound engine on this slig's own game object.
        AkSoundEngine.PostEvent("Pause_slig", gameObject);
    }

    public void ResumeSligSounds()
    {
        AkSoundEngine.PostEvent("Resume_slig", gameObject);
    }
  
    /// <summary>
    /// Only the first string of the event's list is used, so the list must not be empty.
    /// </summary>
    public void SligSoundEvent(List<string> lstStrings)
    {
        AkSoundEngine.PostEvent(lstStrings[0], gameObject);
    }
    
        /// <summary>
        /// Fires regardless of who is controlling the slig, unlike the player-only vibrations
        /// below.
        /// </summary>
        protected void DoSligPossessedVibration()
    {
        App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.SligPossessed);
    }

    /// <summary>
    /// Vibrates only while this slig is the current player character.
    /// </summary>
    protected void DoSligPlayerGunshotVibration()
    {
        if (App.Player == this)
        {
            App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.PlayerSligShoot);
        }
    }

    protected void DoSligPlayerBeatVibration()
    {
        if (App.Player == this)
        {
            App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.PlayerSligBeat);
        }
    }

    protected void DoSligPlayerDepossessedVibration()
    {
        if (App.Player == this)
        {
            App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.SligDepossessed);
        }
    }
    #endregion AnimationEventCallbacks

    /// <summary>
    /// Writes a fresh SligObjectState snapshot of this slig's AI, timers, visor, sleep effects,
    /// references and flags. Object references are turned into saved references through Savable.
    /// base.StoreState runs after the slig fields are written.
    /// </summary>
    public override bool StoreState()
    {
        ObjectState = new SligObjectState();
        SligObjectState thisObjectState = ObjectState as SligObjectState;
                
        thisObjectState.m_savedBrain = m_eBrain;
        thisObjectState.m_savedExitState = m_eExitState;

        thisObjectState.m_savedSoftHearingBounds = Savable.SaveBoundsState(m_cSoftHearingRange);
        thisObjectState.m_savedHardHearingBounds = Savable.SaveBoundsState(m_cHardHearingRange);
        thisObjectState.m_savedDisturbedEvent = Savable.SaveDisturbedEventState(m_sDisturbedEvent);
        
        thisObjectState.m_savedPatrolWaitTimer = Savable.SaveTimerState(m_cPatrolWaitTimer);
        thisObjectState.m_savedPatrolHasDroppedDown = m_bInitialFallHappened;
        thisObjectState.m_savedShootZAccurate = m_bShootZAccurate;
        thisObjectState.m_savedIsShootZ = m_bIsShootZ;
        thisObjectState.m_savedShootZTimeout = Savable.SaveTimerState(m_cShootZTimeout);
        thisObjectState.m_savedSearchIdleTimer = Savable.SaveTimerState(m_cSearchIdleTimer);
        thisObjectState.m_savedSearchLookAroundLoopsExecuted = m_nSearchLookAroundLoopsExecuted;
        thisObjectState.m_savedDepossessionTimer = Savable.SaveTimerState(m_cDepossessionTimer);
        thisObjectState.m_savedFollowingSlogReference = Savable.GetSlogReference(m_cFollowingSlog);
        thisObjectState.m_savedBeatReady = m_bBeatReady;
        thisObjectState.m_savedSleepDisturbedTimer = Savable.SaveTimerState(m_cSleepDisturbedTimer);
        thisObjectState.m_savedSleepDisturbedBufferTimer = Savable.SaveTimerState(m_cSleepDisturbedBufferTimer);
        thisObjectState.m_savedSleepReturnTimer = Savable.SaveTimerState(m_cSleepReturnTimer);
        // The visor's active flag is stored so RestoreState can reactivate and reinitialise it.
        thisObjectState.m_savedVisorScannerActive = m_cVisorScanner.gameObject.activeSelf;
        thisObjectState.m_savedVisorScanTarget = Savable.SaveGameObjectState(m_cVisorScanTarget);
        thisObjectState.m_savedVisorScanStart = Savable.SaveGameObjectState(m_cVisorScanStart);
        thisObjectState.m_savedVisorScanReturn = Savable.SaveGameObjectState(m_cVisorScanReturn);
        thisObjectState.m_savedPreFallState = m_ePreFallState;
        thisObjectState.m_savedAbeDeadLaughing = m_bAbeDeadLaughing;
        thisObjectState.m_savedDoBeatOutcome = m_bDoBeatOutcome;
        thisObjectState.m_savedBeatenMudokonsReferences = Savable.GetTransformListReference(m_lstBeatenMudokons);
        thisObjectState.m_savedBulletCounter = m_nBulletCounter;
        thisObjectState.m_savedShootZNormalisedTimeSet = m_bShootZNormalisedTimeSet;
        thisObjectState.m_savedPanicTimer = Savable.SaveTimerState(m_cPanicTimer);
        thisObjectState.m_savedPostGamespeakTimer = Savable.SaveTimerState(m_cPostGamespeakTimer);
        thisObjectState.m_savedSleepyZsState = Savable.SaveParticleSystemState(m_sleepZs.m_Zs);
        thisObjectState.m_bSavedSleepyZIsStopping = m_sleepZs.m_bIsStopping;
        thisObjectState.m_bSavedReachedInitialPosition = m_bReachedInitialPosition;
        thisObjectState.m_savedAnimatorMovement = m_fMovementAnimator;
        thisObjectState.m_savedPollingForChantRelease = m_bPollingForChantRelease;
        thisObjectState.m_savedCanDepossess = m_bCanDepossess;
        thisObjectState.m_savedFacingTarget = m_bFacingTarget;
        thisObjectState.m_bSavedChaseOffEdges = m_bChaseOffEdges;
        thisObjectState.m_bSavedElevatorStartedMoving = m_bElevatorStartedMoving;
        thisObjectState.m_nSavedRunningToShadowZone = Savable.GetShadowZoneReference(m_cRunningToShadowZone);
        thisObjectState.m_bSavedFreezeSingleShot = m_bFreezeSingleShot;
        thisObjectState.m_bSavedDying = m_bDying;
        thisObjectState.m_cSavedAimIdleTimerState = Savable.SaveTimerState(m_cShootAimIdleTimer);
        thisObjectState.m_nSavedBulletCounterBackground = m_nBulletCounterBackground;
        thisObjectState.m_bSavedGunshotsOn = m_bGunshotsOn;
        thisObjectState.m_bSavedFreezeCommandGiven = m_bFreezeCommandGiven;
        thisObjectState.m_bSavedIKOn = m_bIKOn;
        thisObjectState.m_bSavedPartingShots = m_bPartingShots;

        // The zapped flag is saved only when the slig has a zappable component.
        if (m_cZappable != null)
        {
            thisObjectState.m_bSavedZappableHasBeenZapped = m_cZappable.m_cHasBeenZapped;
        }

        thisObjectState.m_lstSavedSligsKilledByPlayer = Savable.GetCharacterListReference(m_lstSligsKilledByPlayer);

        thisObjectState.m_bSavedBeingShot = m_bBeingShot;
        thisObjectState.m_bSavedSligPossessedNearby = m_bSligPossessedNearby;

        // Each pending gamespeak event is copied into its saved form so an unanswered reply
        // survives a reload.
        foreach(Character.GamespeakEventHeardData gamespeakEvent in m_lstSligGamespeakEvents)
        {            
            thisObjectState.m_lstSavedSligGamespeakEventHeardData.Add(new GamespeakEventHeardDataState(gamespeakEvent));
        }

        thisObjectState.m_bSavedChaseRunToMarkerReached = m_bChaseRunToMarkerReached;
        thisObjectState.m_bSavedEnteredPossession = m_bEnteredPossession;

        // With no possessing character the saved reference is simply not set.
        if (m_cControllableCharacterPossessing != null)
        {
            thisObjectState.m_nSavedControllableCharacterPossessing = Savable.GetTransformReference(m_cControllableCharacterPossessing.transform);
        }
        thisObjectState.m_bSavedDisturbedBySligBeingShot = m_bDisturbedBySligBeingShot;
        thisObjectState.m_bSavedDoingTargetDeadOutcome = m_bDoingTargetDeadOutcome;
        thisObjectState.m_bSavedDisturbedBySound = m_bDisturbedBySound;
        thisObjectState.m_bSavedWhatGamespeakAllowed = m_bWhatGamespeakAllowed;
        thisObjectState.m_bSavedGamespeakWaitingOnElevator = m_bGamespeakWaitingOnElevator;

        base.StoreState();        
        return true;
    }
    
    /// <summary>
    /// Restores a snapshot from StoreState, with three outcomes. A living slig that resets on level
    /// load is left untouched unless bForceRestore is true. A full restore happens for any save
    /// type other than entering a level, or when entering a level with the slig dead. Otherwise, a
    /// slig that was active but started inactive is only activated.
    /// </summary>
    public override void RestoreState(bool bForceRestore = false)
    {
        SligObjectState thisObjectState = ObjectState as SligObjectState;

        // Example: entering a level with a saved health of 50, on a slig that resets on load and
        // with no force, returns here.
        if (bForceRestore == false && WillResetOnLevelLoad() && thisObjectState.m_savedHealth > 0)
        {
            return;
        }
        else if (App.getInstance().m_saveload.SaveGameType != SaveLoad.eSaveGameType.eEnterLevel || (App.getInstance().m_saveload.SaveGameType == SaveLoad.eSaveGameType.eEnterLevel && thisObjectState.m_savedHealth <= 0))
        {
            // The base character state is restored first, forced, before the slig-specific fields.
            base.RestoreState(true);

            m_eBrain = thisObjectState.m_savedBrain;
            m_eExitState = thisObjectState.m_savedExitState;

            Savable.RestoreBoundsState(thisObjectState.m_savedSoftHearingBounds, ref m_cSoftHearingRange);
            Savable.RestoreBoundsState(thisObjectState.m_savedHardHearingBounds, ref m_cHardHearingRange);
            Savable.RestoreDisturbedEventState(thisObjectState.m_savedDisturbedEvent, ref m_sDisturbedEvent);

            Savable.RestoreTimerState(thisObjectState.m_savedPatrolWaitTimer, ref m_cPatrolWaitTimer);
            m_bInitialFallHappened = thisObjectState.m_savedPatrolHasDroppedDown;
            m_bShootZAccurate = thisObjectState.m_savedShootZAccurate;
            m_bIsShootZ = thisObjectState.m_savedIsShootZ;
            Savable.RestoreTimerState(thisObjectState.m_savedShootZTimeout, ref m_cShootZTimeout);
            Savable.RestoreTimerState(thisObjectState.m_savedSearchIdleTimer, ref m_cSearchIdleTimer);
            m_nSearchLookAroundLoopsExecuted = thisObjectState.m_savedSearchLookAroundLoopsExecuted;
            Savable.RestoreTimerState(thisObjectState.m_savedDepossessionTimer, ref m_cDepossessionTimer);
            m_cFollowingSlog = Savable.GetSlog(thisObjectState.m_savedFollowingSlogReference);

            m_bBeatReady = thisObjectState.m_savedBeatReady;
            Savable.RestoreTimerState(thisObjectState.m_savedSleepDisturbedTimer, ref m_cSleepDisturbedTimer);
            Savable.RestoreTimerState(thisObjectState.m_savedSleepDisturbedBufferTimer, ref m_cSleepDisturbedBufferTimer);
            Savable.RestoreTimerState(thisObjectState.m_savedSleepReturnTimer, ref m_cSleepReturnTimer);
            m_cVisorScanner.gameObject.SetActive(thisObjectState.m_savedVisorScannerActive);
            Savable.RestoreGameObjectState(thisObjectState.m_savedVisorScanTarget, ref m_cVisorScanTarget);
            Savable.RestoreGameObjectState(thisObjectState.m_savedVisorScanStart, ref m_cVisorScanStart);
            Savable.RestoreGameObjectState(thisObjectState.m_savedVisorScanReturn, ref m_cVisorScanReturn);

            // The scanner is reinitialised only after its target, start and return objects are
            // restored above, since it depends on them.
            if (m_cVisorScanner.gameObject.activeSelf)
            {
                InitVisorScanner();
            }

            m_ePreFallState = thisObjectState.m_savedPreFallState;
            m_bAbeDeadLaughing = thisObjectState.m_savedAbeDeadLaughing;
            m_bDoBeatOutcome = thisObjectState.m_savedDoBeatOutcome;
            m_lstBeatenMudokons = Savable.GetTransformList(thisObjectState.m_savedBeatenMudokonsReferences);
            m_nBulletCounter = thisObjectState.m_savedBulletCounter;
            m_bShootZNormalisedTimeSet = thisObjectState.m_savedShootZNormalisedTimeSet;
            Savable.RestoreTimerState(thisObjectState.m_savedPanicTimer, ref m_cPanicTimer);
            Savable.RestoreTimerState(thisObjectState.m_savedPostGamespeakTimer, ref m_cPostGamespeakTimer);
            Savable.RestoreParticleSystemState(thisObjectState.m_savedSleepyZsState, ref m_sleepZs.m_Zs);
            m_sleepZs.RestoreSleepyZs(thisObjectState.m_bSavedSleepyZIsStopping);
            m_bReachedInitialPosition = thisObjectState.m_bSavedReachedInitialPosition;
            m_fMovementAnimator = thisObjectState.m_savedAnimatorMovement;
            m_bPollingForChantRelease = thisObjectState.m_savedPollingForChantRelease;
            m_bCanDepossess = thisObjectState.m_savedCanDepossess;
            m_bFacingTarget = thisObjectState.m_savedFacingTarget;
            m_bChaseOffEdges = thisObjectState.m_bSavedChaseOffEdges;
            m_bElevatorStartedMoving = thisObjectState.m_bSavedElevatorStartedMoving;
            m_cRunningToShadowZone = Savable.GetShadowZone(thisObjectState.m_nSavedRunningToShadowZone);
            m_bFreezeSingleShot = thisObjectState.m_bSavedFreezeSingleShot;
            m_bDying = thisObjectState.m_bSavedDying;
            Savable.RestoreTimerState(thisObjectState.m_cSavedAimIdleTimerState, ref m_cShootAimIdleTimer);
            m_lstSligsKilledByPlayer = Savable.GetCharacterList(thisObjectState.m_lstSavedSligsKilledByPlayer);
            m_nBulletCounterBackground = thisObjectState.m_nSavedBulletCounterBackground;
            m_bGunshotsOn = thisObjectState.m_bSavedGunshotsOn;
            m_bFreezeCommandGiven = thisObjectState.m_bSavedFreezeCommandGiven;
            m_bBeingShot = thisObjectState.m_bSavedBeingShot;
            m_bSligPossessedNearby = thisObjectState.m_bSavedSligPossessedNearby;
            m_bIKOn = thisObjectState.m_bSavedIKOn;
            m_bPartingShots = thisObjectState.m_bSavedPartingShots;
            // The pending gamespeak list is rebuilt from scratch. Each entry starts as an empty
            // placeholder that RestoreGamespeakEventHeardData then fills in.
            m_lstSligGamespeakEvents.Clear();
            foreach(GamespeakEventHeardDataState savedGamespeakEventHeardData in thisObjectState.m_lstSavedSligGamespeakEventHeardData)
            {
                Character.GamespeakEventHeardData gamespeakEvent = new Character.GamespeakEventHeardData(null, EventEar.Event.None);
                Savable.RestoreGamespeakEventHeardData(savedGamespeakEventHeardData, ref gamespeakEvent);
                m_lstSligGamespeakEvents.Add(gamespeakEvent);
            }
            m_bChaseRunToMarkerReached = thisObjectState.m_bSavedChaseRunToMarkerReached;
            m_bEnteredPossession = thisObjectState.m_bSavedEnteredPossession;

            if (m_cZappable != null)
            {
                m_cZappable.m_cHasBeenZapped = thisObjectState.m_bSavedZappableHasBeenZapped;
            }

            // The animator movement value is pushed only to a slig active in gameplay.
            if (IsActiveInGameplay())
            {
                m_cAnimator.SetFloat("fMovement", m_fMovementAnimator);
            }

            m_bDisturbedBySligBeingShot = thisObjectState.m_bSavedDisturbedBySligBeingShot;
            m_bDoingTargetDeadOutcome = thisObjectState.m_bSavedDoingTargetDeadOutcome;
            m_bDisturbedBySound = thisObjectState.m_bSavedDisturbedBySound;
            m_bWhatGamespeakAllowed = thisObjectState.m_bSavedWhatGamespeakAllowed;
            m_bGamespeakWaitingOnElevator = thisObjectState.m_bSavedGamespeakWaitingOnElevator;

            Transform cControllableCharacterTransform = Savable.GetTransform(thisObjectState.m_nSavedControllableCharacterPossessing);
            // If the saved reference no longer resolves, the current possessing character is kept.
            if (cControllableCharacterTransform != null)
            {
                m_cControllableCharacterPossessing = cControllableCharacterTransform.GetComponent<ControllableCharacter>();
            }
        }
        else if (thisObjectState.active && thisObjectState.m_bSavedInitialActive == false)
        {
            Activate();
        }
    }

    /// <summary>
    /// Refreshing the saved state simply takes a new snapshot.
    /// </summary>
    public override bool UpdateState()
    {
        return StoreState();
    }

    #region Death
    /// <summary>
    /// Death by bees: switches to the death brain, drops to ragdoll, plays the death cry and stops
    /// the bee attack sound.
    /// </summary>
    void DeathBeesEnter()
    {
        m_eBrain = SligBrain.Death;
        m_eState = States.RagDoll;
        SetAnimatorFlag(AnimatorFlag.None);        
        ToRagdoll();
        AkSoundEngine.PostEvent("Play_vox_slig_die", gameObject);
        StopBeeSound("Stop_vox_slig_bee_attack");
    }

    /// <summary>
    /// Death states do no per-frame or exit work; the slig stays in its final state.
    /// </summary>
    void DeathBeesExecute()
    {
    }

    void DeathBeesExit()
    {
    }

    /// <summary>
    /// Death after depossession: gibs spawn at half the controller height above the slig's
    /// position. Any slog following this slig loses its master, and the slig is deactivated.
    /// </summary>
    void DeathDepossessedEnter()
    {
        m_eBrain = SligBrain.Death;
        m_eState = States.Depossessed;
        Vector3 v3Position = transform.position;
        v3Position.y += m_cCharacterController.height * 0.5f;
        GameObject.Instantiate(m_cGibs, v3Position, Quaternion.identity);
        FollowingSlogLostMaster();
        Active = false;
        AkSoundEngine.PostEvent("Play_Body_Death_Splatter_1", gameObject);
    }

    void DeathDepossessedExecute()
    {
    }

    void DeathDepossessedExit()
    {
    }

    /// <summary>
    /// Death by zapping spawns gibs and sets the DeathZap state.
    /// </summary>
    void DeathGibEnter()
    {
        m_eBrain = SligBrain.Death;
        m_eState = States.DeathZap;        
        SpawnGibs();
    }

    void DeathGibExecute()
    {
    }

    void DeathGibExit()
    {
    }

    /// <summary>
    /// Death in a grinder spawns gibs and sets the DeathGrinder state.
    /// </summary>
    void DeathGrinderEnter()
    {
        m_eBrain = SligBrain.Death;
        m_eState = States.DeathGrinder;
        SpawnGibs();
    }

    void DeathGrinderExecute()
    {
    }

    void DeathGrinderExit()
    {
    }
    #endregion Death
}
