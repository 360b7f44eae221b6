/*
 * Runs a Slig's per-frame upkeep and its reactions to death, damage, possession and speech. Update
 * keeps the pieces in a fixed order each frame: timers and chant polling, hearing bounds,
 * reactions to disturbing events and dead targets, the base update, off-screen animation pausing,
 * then the fall guard, sound and music. Methods that start a state machine state often store a
 * follow-up in m_eExitState, which ProcessExitState later dispatches, so TargetDead, AbeDead,
 * GoToBoardroom and GoToPatrol chain through it. m_sDisturbedEvent is the shared record of what
 * the Slig is reacting to: Update reads its target, DoTargetDeadOutcome clears it, and
 * SetAbeAsTarget and SetAbeElumAsTarget swap it. Damage flows from TakeDamageInterface into Kill,
 * which ends possession, records trophies, picks a death state and finally tells Abe.
 */
using UnityEngine;

public partial class Slig : ControllableCharacter, AIMessageDamage
{
    public override void Update()
    {
        // Snapshots the brain only on the first frame after a state change, so m_eLastBrain holds
        // the brain that was active when the new state began; afterwards m_eLastState equals
        // m_eState until the next change.
        if ( m_eLastState != m_eState )
        {
            m_eLastBrain = m_eBrain;
            m_eLastState = m_eState;
        }

		// Counts down by frame time and stops once the value reaches zero or below, so it can end
		// up to one frame's delta under zero.
		if (m_fIdleVoxCooldown > 0.0f)
		{
			m_fIdleVoxCooldown -= Time.deltaTime;
		}
		
        //Wait for chant to be released before setting possession back to true
        if (m_bPollingForChantRelease && !InputManager.Chant())
        {
            // Set only once chant input is released after Possessed turned polling on, so a chant
            // that is still held from the possession itself does not count as a depossess request.
            m_bCanDepossess = true;
            m_bPollingForChantRelease = false;
        }

        if ( !Dead )
        {
            if ( m_eBrain != SligBrain.Sleep && m_eBrain != SligBrain.Player )
            {
                // Hearing bounds are reset to their initial extents when no time-slicing is
                // enabled, when off-screen slicing is on but the Slig is not flagged off screen,
                // or when on-screen slicing is on but the Slig is not flagged as on screen without
                // movement. If both modes are on and the off-screen flag is set, the third test
                // decides.
                if ( !m_bTimeSliceResizeHearingBoundsOffScreenEnable && !m_bTimeSliceResizeHearingBoundsOnScreenEnable )
                {
                    Resize2HearingBounds( ref m_cSoftHearingRange, m_vecInitialSoftHearingExtents, ref m_cHardHearingRange, m_vecInitialHardHearingExtents );
                }
                else if ( m_bTimeSliceResizeHearingBoundsOffScreenEnable && !m_bTimeSliceOffscreenFlag )
                {
                    Resize2HearingBounds( ref m_cSoftHearingRange, m_vecInitialSoftHearingExtents, ref m_cHardHearingRange, m_vecInitialHardHearingExtents );
                }
                else if ( m_bTimeSliceResizeHearingBoundsOnScreenEnable && !m_bTimeSliceOnScreenNoMovementFlag )
                {
                    Resize2HearingBounds( ref m_cSoftHearingRange, m_vecInitialSoftHearingExtents, ref m_cHardHearingRange, m_vecInitialHardHearingExtents );
                }
            }

            // Only Patrol, Sentry and Search brains check for a nearby Slig being shot. Once
            // flagged, the flag stays set until the disturbing target is gone or is a dead Slig,
            // so the reaction fires once per incident.
            if ( !m_bDisturbedBySligBeingShot ) 
            {
                if ( m_eBrain == SligBrain.Patrol || m_eBrain == SligBrain.Sentry || m_eBrain == SligBrain.Search )
                {
                    if ( DisturbedBySligBeingShot() )
                    {
                        DoDisturbedOutcome( true );
                    }
                }
            }
            else
            {
                if (m_sDisturbedEvent.cTarget == null || (m_sDisturbedEvent.cTarget.GetComponent<Slig>() != null && m_sDisturbedEvent.cTarget.GetComponent<Slig>().Dead))
                {
                    m_bDisturbedBySligBeingShot = false;
                }
            }

        }

        if ( !Dead )
        {
            // m_bDoingTargetDeadOutcome blocks this from re-firing every frame; GoToPatrol clears
            // it again. Only dead Abe, AbeElum or Slig targets count.
            if ( !m_bDoingTargetDeadOutcome && m_sDisturbedEvent.cTarget != null )
            {
                Character cCharacter = m_sDisturbedEvent.cTarget.GetComponent<Character>();

                if ( cCharacter != null && cCharacter.Dead )
                {
                    if ( cCharacter is Abe || cCharacter is AbeElum || cCharacter is Slig )
                    {
                        // Skips the outcome only when the Slig is both in the Shoot brain and in
                        // the Fire state, so a firing Slig finishes its shot first; any other
                        // combination reacts at once.
                        if ( m_eBrain != SligBrain.Shoot || m_eState != States.Fire )
                        {
                            DoTargetDeadOutcome();
                        }
                    }
                }
            } 

            if ( m_eBrain == SligBrain.Panic )
            {
                DisturbedBySligPossession();
            }

            // Possession particles run exactly while the brain is Player; the isPlaying checks
            // stop Play and Stop being restarted every frame.
            if ( m_eBrain == SligBrain.Player )
            {
                if ( !m_cPossessionParticles.isPlaying )
                {
                    m_cPossessionParticles.Play();
                }
            }
            else
            {
                if ( m_cPossessionParticles.isPlaying )
                {
                    m_cPossessionParticles.Stop();
                }
            }
        }

        base.Update();
        if (m_eBrain != Slig.SligBrain.Player)
        {
            // The rest of this block drives off-screen animation pausing. For a sleeping Slig that
            // goes off screen: frame 1 moves WaitForOffscreen to OffScreenWaitForNextSMState with
            // both counters at -1. Frame 2 sees a count of -1, records the current state (say 5),
            // sets the count to 0 and, because the brain is Sleep, pauses the animation in
            // OffscreenFreezeRangeGoodMatch. Later frames count 1, 2 and so on until the Slig
            // comes on screen or the state leaves 5, which unpauses and returns to
            // WaitForOffscreen.
            UpdateScreenBehaviorTimeSlice(Time.deltaTime);

            if (m_bTimeSliceOffscreenAnimationEnable)
            {
                // The state is compared as an int so it can be stored in
                // m_nTimeSliceAnimationLastAnimationSMStateInt, where -1 means nothing recorded
                // yet.
                int nCurrState = (int)m_eState;

                switch ( m_eTimeSliceOffscreenAnimationPauseState )
                {
                    case TimeSliceAnimationPauseState.WaitForOffscreen:
                        // Pausing starts only when the Slig is neither on screen nor able to get
                        // on screen.
                        if ( !m_bOnScreenFlag && !m_bCanGetOnScreenFlag )
                        {
                            m_eTimeSliceOffscreenAnimationPauseState = TimeSliceAnimationPauseState.OffScreenWaitForNextSMState;
                            m_nTimeSliceAnimationLastAnimationSMStateInt = -1;
                            m_nTimeSliceAnimationPauseCount = -1;
                        }
                    break;

                    case TimeSliceAnimationPauseState.OffScreenWaitForNextSMState:
                        if (m_bOnScreenFlag || m_bCanGetOnScreenFlag)
                        {
                            m_eTimeSliceOffscreenAnimationPauseState = TimeSliceAnimationPauseState.WaitForOffscreen;
                            UnPauseAnimationSpeed();
                        }
                        else if (m_nTimeSliceAnimationPauseCount == -1 || m_nTimeSliceAnimationLastAnimationSMStateInt != nCurrState)
                        {
                            m_nTimeSliceAnimationPauseCount = 0;
                            m_nTimeSliceAnimationLastAnimationSMStateInt = nCurrState;

                            if ( m_eBrain == SligBrain.Sleep )
                            {
                                m_eTimeSliceOffscreenAnimationPauseState = TimeSliceAnimationPauseState.OffscreenFreezeRangeGoodMatch;
                                PauseAnimationSpeed();
                            }

                        }
                    break;

                    case TimeSliceAnimationPauseState.OffscreenGoodMatch:
                        if (m_bOnScreenFlag || m_bCanGetOnScreenFlag)
                        {
                            // finished running animation in the correct paused state, unpause
                            UnPauseAnimationSpeed();
                            m_eTimeSliceOffscreenAnimationPauseState = TimeSliceAnimationPauseState.WaitForOffscreen;
                            m_nTimeSliceAnimationPauseCount = -1;
                        }
                        else if (m_nTimeSliceAnimationLastAnimationSMStateInt != nCurrState)
                        {
                            m_eTimeSliceOffscreenAnimationPauseState = TimeSliceAnimationPauseState.OffScreenWaitForNextSMState;
                            m_nTimeSliceAnimationPauseCount = -1;
                            UnPauseAnimationSpeed();
                        }
                        else // still delaying in the good match state
                        {
                            m_nTimeSliceAnimationPauseCount++;
                        }
                    break;

                    case TimeSliceAnimationPauseState.OffscreenFreezeRangeGoodMatch:
                        if (m_bOnScreenFlag || m_bCanGetOnScreenFlag)
                        {
                            // finished running animation in the correct paused state, unpause
                            m_eTimeSliceOffscreenAnimationPauseState = TimeSliceAnimationPauseState.WaitForOffscreen;
                            m_nTimeSliceAnimationPauseCount = -1;

                            UnPauseAnimationSpeed();
                        }
                        else if (m_nTimeSliceAnimationLastAnimationSMStateInt != nCurrState)
                        {
                            m_eTimeSliceOffscreenAnimationPauseState = TimeSliceAnimationPauseState.WaitForOffscreen;
                            m_nTimeSliceAnimationPauseCount = -1;
                            UnPauseAnimationSpeed();
                        }
                        else // still delaying in the good match state
                        {
                            m_nTimeSliceAnimationPauseCount++;
                        }
                    break;
                }
            }
        } // if not player
        else
        {
            // A possessed Slig is never treated as off screen, and any pause cycle is reset so it
            // starts fresh once possession ends.
            m_bTimeSliceOffscreenFlag = false;
            m_eTimeSliceOffscreenAnimationPauseState = TimeSliceAnimationPauseState.WaitForOffscreen;
        }

        //hack for corner case when temporarily swaping between slig and dead slig
        if (!Dead && !m_bOnGround && m_eState != States.Fall && m_eState != States.HitWall)
        {
            // The state in use before falling is kept so GoToPreFallState can return to it after
            // the brainless fall. Fall and HitWall are excluded so a fall already in progress is
            // not restarted.
            m_ePreFallState = m_eCurrentState;
            SetState(JAWStateMachine.SMStates.SligBrainlessFall, false, false);
        }

        DoBeeAndBatControl("Bee Attack", "Play_vox_slig_bee_attack", "Stop_vox_slig_bee_attack");

        if (m_eState != States.Possession) // keeps the music from carrying on while possessing
        {
		    CheckForSligGamespeakEvents();
        }		

		// Only Chase, Shoot and ShootZ post the attack music event, and only Player posts the
		// possession event. Every other brain posts nothing, and nothing is posted when no music
		// system exists.
		if(null != App.musicsystem)
        {
			switch (m_eBrain)
            {
				case SligBrain.Chase:
				case SligBrain.Shoot:
				case SligBrain.ShootZ:
					App.musicsystem.PostMusicEvent( MusicSystem.eMusicEvent.SligAttack, transform );
					break;
				case SligBrain.Beat:
				case SligBrain.Patrol:
				case SligBrain.Panic:
				case SligBrain.Sleep:
				case SligBrain.Search:
				case SligBrain.Death:
				break;
				case SligBrain.Player:
				    App.musicsystem.PostMusicEvent( MusicSystem.eMusicEvent.SligPosses, transform );
				    break;
			}
		}
    }

    /// <summary>
    /// Runs the follow-up stored in m_eExitState by the methods that started the current state.
    /// Values with no case do nothing, and m_eExitState is not cleared here, so it keeps its value
    /// until something sets it again.
    /// </summary>
    private void ProcessExitState()
    {
        switch (m_eExitState)
        {
            case ExitState.DoDisturbedOutcome:
                DoDisturbedOutcome(false);
                break;
            case ExitState.DoGamespeakOutcome:
                DoGamespeakOutcome();
                break;  
            case ExitState.SearchLookAroundInit:
                SearchLookAroundInit();
                break;
            case ExitState.TargetLost:
                TargetLost();
                break;
            case ExitState.StopPanic:
                StopPanic();
                break;                
            case ExitState.GoToPanicFromHitWall:
                GoToPanicFromHitWall();
				break;
            case ExitState.GoToPatrol:
                GoToPatrol();
                break;            
            case ExitState.GoToPanic:
                GoToPanic();
                break;
            case ExitState.GoToBeat:
                GoToBeat();
                break;
            case ExitState.GoToSleep:
                GoToSleep();
                break;
        	case ExitState.AbeDead:
				AbeDead();
				break;
            case ExitState.GoToBoardroom:
                GoToBoardroom();
                break;
            default:
                break;  
        }
    }
    /// <summary>
    /// Runs only once per death: the ragdoll must not exist yet, and after the base call creates it
    /// the Slig is deactivated. A possessed Slig then ends possession with a 2 second wait.
    /// </summary>
    protected override void SpawnRagdoll()
    {
        if (Dead && m_instantiatedRagdoll == null)
        {
            base.SpawnRagdoll();
            if (m_instantiatedRagdoll != null)
            {
                Active = false;
                if (GetComponent<Slig>().Brain == SligBrain.Player)
                {
                    GetComponent<Slig>().PossessionEnded(2f);
                }
            }
        }
    }

    /// <summary>
    /// The zap death state machine is set up before the base call so the Slig is active and in its
    /// zap death when the base handling runs.
    /// </summary>
    public override void RagdollZapped(Transform cZapPosition)
    {
        Active = true;
        m_bRagdollZapped = true;
        ReInitStateMachine(JAWStateMachine.SMStates.SligDeathZap);
        base.RagdollZapped(cZapPosition);
    }

    /// <summary>
    /// The flag is set first so Update does not start this outcome again on later frames. A target
    /// that is Abe, or Abe's AbeElum when it exists, gets the Abe-dead reaction; any other dead
    /// target gets the laugh-then-patrol reaction. Pending gamespeak, the possession-nearby flag
    /// and the whole disturbed event are then cleared, so the dead target stops driving behaviour.
    /// </summary>
    private void DoTargetDeadOutcome()
    {
        m_bDoingTargetDeadOutcome = true;
        m_nBulletCounter = 0;

        if (m_sDisturbedEvent.cTarget == App.abe.transform || (App.abe.m_cAbeElum != null && m_sDisturbedEvent.cTarget == App.abe.m_cAbeElum.transform) )
        {
            AbeDead();
        }
        else
        {
            TargetDead();
        }

        m_lstSligGamespeakEvents.Clear();
        m_bSligPossessedNearby = false;
        
        m_sDisturbedEvent.cTarget      = null;
        m_sDisturbedEvent.eEvent       = EventEar.Event.None;
        m_sDisturbedEvent.eEventHeardRange = EventHeardRange.None;
        m_sDisturbedEvent.eWord        = Ear2.Word.None;
    }

    private void TargetDead()
    {
        // A dead Slig or one in the Elevator brain does not react. Otherwise it laughs, and
        // GoToPatrol runs when that state exits.
        if ( !Dead && m_eBrain != SligBrain.Elevator )
        {
            ReInitStateMachine( JAWStateMachine.SMStates.SligBrainlessGamespeakLaugh );
            m_eExitState = ExitState.GoToPatrol;
        }
    }  

    private void AbeDead()
    {
        if ( !Dead )
        {
			// The exit state is AbeDead itself, so each time the chosen reaction finishes,
			// ProcessExitState calls this again and a new random reaction is picked. This repeats
			// for as long as the Slig lives.
			m_sleepZs.Pop();
            ReInitStateMachine( m_cAbeDeadRandomiser.Randomise() );
            DestroyGunshotParticles();
            m_eExitState     = ExitState.AbeDead;
            m_bAbeDeadLaughing   = true;    
        }
    }  

    private void FollowingSlogLostMaster()
    {
        // The Slog is told only once: the reference is cleared after the call.
        if (m_cFollowingSlog != null)
        {
            m_cFollowingSlog.FollowSligDead();
            m_cFollowingSlog = null;
        }
    }

    public void PossessionEnded( float fGibTime )
    {
        // The possessor stored by Possessed decides who is told: Abe if it is an Abe, otherwise
        // AbeElum.
        if ( m_cControllableCharacterPossessing is Abe )
        {
            App.getInstance().m_Abe.PossessionEnded( fGibTime, ControllableCharacter.PossessionTargetType.Slig );
        }
        else
        {
            App.getInstance().m_Abe.m_cAbeElum.PossessionEnded( fGibTime, ControllableCharacter.PossessionTargetType.Slig );
        }    

        FollowingSlogLostMaster();
        // Health is forced to 0 after the hand-back.
        m_nHealth = 0;
    }

    private void GoToBoardroom()
    {
        // Within 2.0 of an edge the Slig stops and idles after the end-game check for Abe. Away
        // from an edge, it idles if it overlaps another live Slig, runs if it faces Abe, and
        // otherwise turns and re-enters this method when the turn exits.
        if (CheckForEdge(2.0f, false))
        {
            CheckForAbeForEndGame();
            SetState(JAWStateMachine.SMStates.SligBoardroomIdle);
        }
        else
        {
            if (IsOverlappingWithLiveSlig())
            {
                SetState(JAWStateMachine.SMStates.SligBoardroomIdle);
            }
            else if (IsFacing(App.abe.transform))
            {
                SetState(JAWStateMachine.SMStates.SligBoardroomRun);
            }
            else
            {
                SetState(JAWStateMachine.SMStates.SligBrainlessTurn);
                m_eExitState = ExitState.GoToBoardroom;
            }
        }
    }

    private bool IsOverlappingWithLiveSlig()
    {
        // Returns true at the first overlapping controller whose Character is a live Slig. It
        // returns false when nothing overlaps or no live Slig is found.
        if (SmartSplineController.IsOverlapping)
        {
            for (int i = 0; i < SmartSplineController.m_lstOverlappingPlayerControllers.Count; i++)
            {
                Character cCharacter = SmartSplineController.m_lstOverlappingPlayerControllers[i].gameObject.GetComponent<Character>();
                if (cCharacter is Slig && !cCharacter.Dead)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Ending possession and picking the death state are two separate passes over the damage type.
    /// The first pass runs only for a possessed Slig and picks how long to wait before control
    /// returns; the second runs for every Slig and records the trophy and death state. Abe is
    /// always notified last, whatever the type.
    /// </summary>
    private void Kill(TakeDamageMessage cTakeDamageMessage)
    {
        // remove this slig from the abe's list of things you can possess
        App.abe.RemovePossessionTarget(transform);

        m_sleepZs.Pop();
        AkSoundEngine.PostEvent("Stop_vo_slig", gameObject);

        if ( m_eBrain == SligBrain.Player )
        {
            switch (cTakeDamageMessage.Type)
            {
                case TakeDamageMessage.Types.Depossession:
                    PossessionEnded( m_fDeathDepossessedWait );
                    break;

                case TakeDamageMessage.Types.Grinder:
                case TakeDamageMessage.Types.UnderfloorMeatGrinder:
                    PossessionEnded( m_fDeathGrinderWait );
                    break;

                case TakeDamageMessage.Types.Zap:
                    PossessionEnded( m_fDeathZapWait );
                    break;

                case TakeDamageMessage.Types.Explosion:
                    PossessionEnded( m_fDeathExplosionWait );
                    break;

                case TakeDamageMessage.Types.DeathPlane:
                    PossessionEnded( m_fDeathDeathPlaneWait );
                    break;

                case TakeDamageMessage.Types.Shot:
                    PossessionEnded( m_fDeathShotWait );
                    break;

                case TakeDamageMessage.Types.FallingMeat:
                    // The alternate flag chooses between going straight to ragdoll and ending
                    // possession with the shot wait. The second switch below sends FallingMeat to
                    // ragdoll in either case.
                    if ( !m_bBandaidAltRagdollDeath )
                    {
                        ToRagdoll();
                    }
                    else
                    {
                        PossessionEnded( m_fDeathShotWait );
                    }
                    
                    break;

                case TakeDamageMessage.Types.Bees:
                    PossessionEnded( m_fDeathBeeWait );
                    break;

                default:
                    // A damage type with no case of its own ends possession after 1 second.
                    PossessionEnded( 1f ); // not specified, default civilized death
                    break;
            }
        }

        switch (cTakeDamageMessage.Type)
        {
            case TakeDamageMessage.Types.Depossession:
                App.getInstance().CheckRuptureFarmsNowHiringTrophy( App.SligDeathTypes.Depossess );
                // Types with no case in this switch, for example any not listed here, get neither
                // a trophy check nor a death state, though Abe is still told.
                ReInitStateMachine( JAWStateMachine.SMStates.SligPlayerDeathDepossessed );
                break;
            case TakeDamageMessage.Types.UnderfloorMeatGrinder:
                App.getInstance().CheckRuptureFarmsNowHiringTrophy( App.SligDeathTypes.UnderfloorMeatGrinder );
                ReInitStateMachine( JAWStateMachine.SMStates.SligDeathGrinder );
                break;
            case TakeDamageMessage.Types.Grinder:
                App.getInstance().CheckRuptureFarmsNowHiringTrophy( App.SligDeathTypes.Grinder );
                ReInitStateMachine( JAWStateMachine.SMStates.SligDeathGrinder );
                break;
            case TakeDamageMessage.Types.Zap:
                App.getInstance().CheckRuptureFarmsNowHiringTrophy( App.SligDeathTypes.ElectricGate );
                SetDeathZapPosition(cTakeDamageMessage.Sender, false);
                ReInitStateMachine( JAWStateMachine.SMStates.SligDeathZap );
                break;
            case TakeDamageMessage.Types.Shrykull:
                App.getInstance().CheckRuptureFarmsNowHiringTrophy( App.SligDeathTypes.Shrykull );
                ReInitStateMachine( JAWStateMachine.SMStates.SligDeathShrykull );
                break;
            case TakeDamageMessage.Types.Bees:
                App.getInstance().CheckRuptureFarmsNowHiringTrophy( App.SligDeathTypes.Bees );
                ReInitStateMachine( JAWStateMachine.SMStates.SligDeathBees );
                break;
			case TakeDamageMessage.Types.Explosion:
                // The sender must carry an Explosion component. Mine sources also run the second
                // trophy check, while a grenade runs only the death-type check. Every explosion
                // ends in the gib death.
                Explosion cExplosion = cTakeDamageMessage.Sender.GetComponent<Explosion>();
                switch (cExplosion.m_eExplosionSource)
                {
                    case Explosion.ExplosionSource.FlyingMine:
                        App.getInstance().CheckCloseEncountersOfTheSligKindTrophy();
                        App.getInstance().CheckRuptureFarmsNowHiringTrophy(App.SligDeathTypes.FlyingMine);
                        break;
                    case Explosion.ExplosionSource.ProximityMine:
                        App.getInstance().CheckCloseEncountersOfTheSligKindTrophy();
                        App.getInstance().CheckRuptureFarmsNowHiringTrophy(App.SligDeathTypes.ProximityMine);
                        break;
                    case Explosion.ExplosionSource.ToggleMine:
                        App.getInstance().CheckCloseEncountersOfTheSligKindTrophy();
                        App.getInstance().CheckRuptureFarmsNowHiringTrophy(App.SligDeathTypes.ToggleMine);
                        break;
                    case Explosion.ExplosionSource.TimedMine:
                        App.getInstance().CheckCloseEncountersOfTheSligKindTrophy();
                        App.getInstance().CheckRuptureFarmsNowHiringTrophy(App.SligDeathTypes.TimedMine);
                        break;
                    case Explosion.ExplosionSource.Grenade:
                        App.getInstance().CheckRuptureFarmsNowHiringTrophy(App.SligDeathTypes.Grenade);
                        break;
                }
				ReInitStateMachine( JAWStateMachine.SMStates.SligDeathGib );
				break;
            case TakeDamageMessage.Types.Shot:
                App.getInstance().CheckRuptureFarmsNowHiringTrophy( App.SligDeathTypes.Shot );
                // The sender must be a Slig. A shot from an unpossessed Slig picks a front or back
                // death from facing. A shot from a possessed Slig skips the state when this Slig
                // is already in the Death brain; otherwise a falling Slig ragdolls and a grounded
                // one plays the wiggle death.
                m_cShotBySlig = cTakeDamageMessage.Sender.GetComponent<Slig>();                
                if (m_cShotBySlig.Brain != SligBrain.Player)
                {
                    if ( IsFacing( cTakeDamageMessage.Sender ) )
                    {
                        ReInitStateMachine( JAWStateMachine.SMStates.SligDeathShotFront );                    
                    }
                    else
                    {
                        ReInitStateMachine( JAWStateMachine.SMStates.SligDeathShotBack );
                    }    
                }
                else
                {   
                    if ( m_eBrain != SligBrain.Death )
                    {
                        if ( m_bFalling )
                        {
                            ToRagdoll();
                        }
                        else
                        {
                            ReInitStateMachine( JAWStateMachine.SMStates.SligDeathShotWiggle );
                        }
                    }
                }
				break;
            case TakeDamageMessage.Types.Slog:
                App.getInstance().CheckRuptureFarmsNowHiringTrophy( App.SligDeathTypes.Slog );
                if ( IsFacing( cTakeDamageMessage.Sender ) )
                {
                    ReInitStateMachine( JAWStateMachine.SMStates.SligDeathShotFront );                    
                }
                else
                {
                    ReInitStateMachine( JAWStateMachine.SMStates.SligDeathShotBack );
                }

                AkSoundEngine.PostEvent( "Play_vox_slig_die", gameObject );
                break;
            case TakeDamageMessage.Types.DeathPlane:
                if ( m_bFellThroughTrapdoor )
                {
                    App.getInstance().CheckRuptureFarmsNowHiringTrophy( App.SligDeathTypes.Trapdoor );
                }
                else
                {
                    App.getInstance().CheckRuptureFarmsNowHiringTrophy( App.SligDeathTypes.DeathPit );
                }

                // The falling scream plays, and off-screen deactivation is turned on, only once,
                // and only when deactivation is not already set and the Slig is not hidden.
                m_bDiedFromDeathPlane = true;

                if (!m_bDeactivateWhenOffScreen && !hidden)
                {
                    AkSoundEngine.PostEvent( "Play_vox_slig_die_falling", gameObject );
                    m_bDeactivateWhenOffScreen = true;
                }
                break;
            case TakeDamageMessage.Types.FallingMeat:
                // The sender must carry a MeatFall component; its type picks the meat or rock
                // trophy.
                MeatFall cMeatFall = cTakeDamageMessage.Sender.GetComponent<MeatFall>();
                if ( cMeatFall.m_type == MeatFall.type.meat )
                {
                    App.getInstance().CheckRuptureFarmsNowHiringTrophy( App.SligDeathTypes.FallingMeat );
                }
                else
                {
                    App.getInstance().CheckRuptureFarmsNowHiringTrophy( App.SligDeathTypes.FallingRock );
                }

                AkSoundEngine.PostEvent( "Play_vox_slig_pain", gameObject );

                ToRagdoll();
                break;
        } // switch
        
        Abe cAbe = App.getInstance().m_Abe;
        cAbe.SligDeath( this );
    }

    /// <summary>
    /// Turning on chant polling means m_bCanDepossess is set again only after Update sees the chant
    /// input released.
    /// </summary>
    public void Possessed( ControllableCharacter cControllableCharacterPossessing )
    {
        m_cControllableCharacterPossessing = cControllableCharacterPossessing;

        m_bPollingForChantRelease = true;
        ReInitStateMachine( JAWStateMachine.SMStates.SligPlayerPossessed );
    }

    public void TakeDamageInterface(TakeDamageMessage cTakeDamageMessage)
    {
        // Damage from any sender in the ignore list is dropped before anything else.
        for (int i = 0; i < m_lstIgnoreDamageFrom.Count; i++)
        {
            Transform cIgnoreFromTransform = m_lstIgnoreDamageFrom[i];

            if (cTakeDamageMessage.Sender == cIgnoreFromTransform)
            {
                return;
            }
        }

        // Only a living Slig takes damage, and a zero amount changes nothing. Once Dead reads true
        // after the subtraction, Kill runs, and a killing shot still leaves blood because the
        // splatter follows Kill. A second hit after death is ignored, so Kill runs once.
        if ( !Dead )
        {
            if ( cTakeDamageMessage.DamageAmount != 0 )
            {
                m_nHealth -= cTakeDamageMessage.DamageAmount;
                DoDamageVibration( cTakeDamageMessage.Type );

                if ( Dead )
                {
                    Kill( cTakeDamageMessage );
                }

                // bullet hits leave a blood splatter
                if ( cTakeDamageMessage.Type == TakeDamageMessage.Types.Shot )
                {
                    GenerateBloodSplatter( cTakeDamageMessage.Sender );
                }
            }
        }
    }

    public void SetAbeElumAsTarget()
    {
        // The target is swapped only when it is currently Abe; any other target stays as it is.
        if ( m_sDisturbedEvent.cTarget == App.abe.transform )
        {
            m_sDisturbedEvent.cTarget = App.abe.m_cAbeElum.transform;
        }
    }

    public void SetAbeAsTarget()
    {
        // Mirror of SetAbeElumAsTarget: the target moves back to Abe only when it is currently
        // AbeElum.
        if ( m_sDisturbedEvent.cTarget == App.abe.m_cAbeElum.transform )
        {
            m_sDisturbedEvent.cTarget = App.abe.transform;
        }
    }
    
    void SligGamespeak()
    {
        // Plays the voice that matches the current state. States with no case stay silent.
        switch( m_eState )
        {
            case States.GamespeakHereBoy:
                AkSoundEngine.PostEvent( "Play_vox_slig_beckon", gameObject );
                break;
            case States.GamespeakHi:
                AkSoundEngine.PostEvent( "Play_vox_slig_greet", gameObject );
                break;
            case States.GamespeakLaugh:
                AkSoundEngine.PostEvent( "Play_vox_slig_chuckle", gameObject );
                break;
            case States.GamespeakLookOut:
                AkSoundEngine.PostEvent( "Play_vox_slig_look_out", gameObject );
                break;
            case States.GamespeakBS:
                AkSoundEngine.PostEvent( "Play_Slig_Chirp", gameObject );
                break;
            case States.GamespeakSmoBS:
                AkSoundEngine.PostEvent( "Play_Slig_Croak", gameObject );
                break;
            case States.GamespeakGitIm:
                AkSoundEngine.PostEvent( "Play_vox_slig_sick_em", gameObject );
                break;
            case States.GamespeakFreeze:
                AkSoundEngine.PostEvent( "Play_vox_slig_freeze", gameObject );
                break;
            case States.GamespeakWhat:
                // Speaking gets the confused reply; every other event, including AbeChanting, gets
                // the question voice.
                if ( m_sDisturbedEvent.eEvent == EventEar.Event.SuspiciousNoise )
                {
                    AkSoundEngine.PostEvent( "Play_vox_slig_question", gameObject );
                }
				else if (m_sDisturbedEvent.eEvent == EventEar.Event.Speaking)
				{
					AkSoundEngine.PostEvent("Play_vox_slig_reply_confused", gameObject);
				}
				else if (m_sDisturbedEvent.eEvent == EventEar.Event.AbeChanting)
				{
					AkSoundEngine.PostEvent("Play_vox_slig_question", gameObject );
				}
                else
                {
                    AkSoundEngine.PostEvent( "Play_vox_slig_question", gameObject );
                }
                break;
            case States.GamespeakBleugh:
                AkSoundEngine.PostEvent( "Play_vox_slig_bleurgh", gameObject );
                break;
            case States.GamespeakHelp:
                AkSoundEngine.PostEvent( "Play_vox_slig_help", gameObject );
				break;
			case States.Bonk:
				// Random.Range with int bounds excludes the upper bound, so the result is 0 or 1,
				// giving an even pick between croak and chirp.
				int nBonkSound = Random.Range(0, 2);
				switch(nBonkSound)
				{
					case 0:
                        AkSoundEngine.PostEvent( "Play_Slig_Croak", gameObject );
					    break;
					case 1:
                        AkSoundEngine.PostEvent( "Play_Slig_Chirp", gameObject );
					    break;
				}
				break;
        }        
    }

    void Speak(Ear2.Word eWord)
    {    
        // Only a possessed Slig's speech is heard by other listeners. A generic Speaking event is
        // always posted, then a word-specific event for the eight mapped Slig words; any other
        // word adds no second event but is still posted as a word.
        if (m_eBrain == SligBrain.Player)
        {
            EventEar.GetInstance().PostEvent( EventEar.Event.Speaking, transform );
            EventEar.Event eEvent = EventEar.Event.None;
            switch ( eWord )
            {
                case Ear2.Word.SligHi:        eEvent = EventEar.Event.SligHi;        break;
                case Ear2.Word.SligFreeze:    eEvent = EventEar.Event.SligFreeze;    break;
                case Ear2.Word.SligGitIm:     eEvent = EventEar.Event.SligGitIm;     break;
                case Ear2.Word.SligHereBoy:   eEvent = EventEar.Event.SligHereBoy;   break;
                case Ear2.Word.SligBS:        eEvent = EventEar.Event.SligBS;        break;
                case Ear2.Word.SligLookOut:   eEvent = EventEar.Event.SligLookOut;   break;
                case Ear2.Word.SligSmoBS:     eEvent = EventEar.Event.SligSmoBS;     break;
                case Ear2.Word.SligLaugh:     eEvent = EventEar.Event.SligLaugh;     break;
            }
            if ( eEvent != EventEar.Event.None )
            {
                EventEar.GetInstance().PostEvent( eEvent, transform );
            }
            Ear2.GetInstance().PostWord( eWord, transform );
        }        
    }

    // Slig needs a way to set the animation speed manually. Should be the speeds used for Slog animation controller.
    void SetMovementSpeed( MovementSpeedPreset eMovementSpeedPreset )
    {
        // The presets map to the animator's two parameters as WalkMin (0, 0), WalkMax (0, 1) and
        // Run (1, 1). Any other preset leaves the animator untouched.
        switch ( eMovementSpeedPreset )
        {
            case MovementSpeedPreset.WalkMin:
                SetAnimatorMovementAndSpeed( 0, 0 );
                break;

            case MovementSpeedPreset.WalkMax:
                SetAnimatorMovementAndSpeed( 0, 1 );
                break;

            case MovementSpeedPreset.Run:
                SetAnimatorMovementAndSpeed( 1, 1 );
                break;
        }
    }

    void GoToPreFallState()
    {
        // An unpossessed Slig reacts to anything it sees or hears on landing instead of resuming.
        // The || means sound is not checked when vision already disturbs it. A possessed Slig
        // always returns to the stored pre-fall state.
        if ( m_eBrain != SligBrain.Player )
        {
	        if ( DisturbedByVision( true, true ) || DisturbedBySound() )
	        {
	            DoDisturbedOutcome( false );
	            return;
	        }
        }
        SetState( m_ePreFallState, false, false );
    }

    void GoToPatrol()
    {
        // Clearing this lets Update react to a dead target again.
        m_bDoingTargetDeadOutcome = false;
        
        if ( m_cPatrolZoneSpline == null )
        {
            FindClosestPatrolZone();
        }
        
        // With no patrol zone found, the method returns without setting any state, so the current
        // state is left running.
        if ( m_cPatrolZoneSpline == null )
        {
            return;
        }

        // A Slig that started asleep starts its return-to-sleep timer only while the timer is
        // stopped, so a running or expired timer is not restarted. GoToSleepFromPatrol later reads
        // its expiry.
        if ( m_eInitialState == InitialStates.Sleep && m_cSleepReturnTimer.State == Timer.TimerState.Stopped )
        {
            m_cSleepReturnTimer.Start( m_fSleepReturnTimeout );
        }

        // A target seen in the foreground takes priority over patrolling.
        if ( DisturbedByForegroundVision() )
        {
            GoToShootZ();
            return;
        }

        // Inside the zone the Slig walks unless it is leaving the zone or blocked, in which case
        // it idles. Outside the zone it turns and re-enters this method when the turn exits, or
        // walks back if it already faces the zone.
        if ( InsidePatrolZone() )
        {
            if ( !LeavingPatrolZone() && !CheckForObstacle() )
            {
                SetState( JAWStateMachine.SMStates.SligPatrolWalk );
            }
            else
            {
                SetState( JAWStateMachine.SMStates.SligPatrolIdle );
            }
        }
        else if ( !FacingPatrolZone( m_cPatrolZoneSpline ) )
        {
            SetState( JAWStateMachine.SMStates.SligBrainlessTurn );
            m_eExitState = ExitState.GoToPatrol;
        }
        else
        {
            SetState( JAWStateMachine.SMStates.SligPatrolReturning );
        }
    }


    //returns true if just returned to sleep, false otherwise.
    bool GoToSleepFromPatrol()
    {
        // Only reports that the Slig should sleep again and stops the timer; this method does not
        // change state itself.
        if ( m_eInitialState == InitialStates.Sleep && m_cSleepReturnTimer.State == Timer.TimerState.Expired )
        {
            m_cSleepReturnTimer.Stop(true);
            return true;
        }

        return false;
    }
}
