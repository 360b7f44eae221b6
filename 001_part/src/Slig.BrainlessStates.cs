/*
 * Enter, execute and exit handlers for the Slig's states: the into-screen shooting cycle, sleeping
 * and waking, one-shot reactions such as turns, skids, falls, landings and gamespeak, and riding
 * an elevator. Most Enter handlers record m_eBrain and m_eState and raise an animator flag.
 * Execute handlers run each tick, mostly wait while animator layer 0 is in a transition, and move
 * on only once m_cCurrentStateInfo.nameHash matches the animator state the step is waiting for. A
 * step moves on through SetState, through NextState when states are queued, or through
 * ProcessExitState otherwise, while Exit handlers undo side effects such as spline-offset flags,
 * match targets, timers and sleep particles. Flags such as m_bShouldWake, InStateTransition and
 * m_eExitState carry a decision from one tick or state into the next.
 */
using UnityEngine;
using System;


public partial class Slig : ControllableCharacter, AIMessageDamage
{
	///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	//
	// Sub-States
	//
	///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	
	//
	// Shoot Step Back
	// **********************************************************************
	//
	private void ShootStepBackExecute()
	{
		// Two phases split by InStateTransition: first wait for the step-back animation and clear
		// its bool, then wait for the fire animation to settle.
		if (InStateTransition)
		{
			if (m_cCurrentStateInfo.nameHash == m_nFireState && (m_cAnimator.IsInTransition(0) == false))
			{
				// Only the Shoot brain continues into firing here; any other brain stays in this
				// state until something else changes it.
				switch(m_eBrain)
				{
				case(SligBrain.Shoot):
					SetState(new System.Action(ShootFireEnter), new System.Action(ShootFireExecute), new System.Action(ShootFireExit));
					break;
				default:
					break;
				}
			}
		}
		else
		{
			if (m_cCurrentStateInfo.nameHash == m_nStepBackState && (m_cAnimator.IsInTransition(0) == false))
			{
				// Clearing the bool once the step-back state is reached keeps the animator from
				// replaying it, and InStateTransition switches the next ticks over to waiting for
				// the fire state.
				m_cAnimator.SetBool("bStepBack", false);
				InStateTransition = true;
			}
		}
	}
	
	private void ShootStepBackExit()
	{
		// Cleared again here so the bool is not left set if the state is left before the first
		// phase finished.
		m_cAnimator.SetBool("bStepBack", false);
	}
	
	//
	// ShootZReload
	// **********************************************************************
	//
	private void ShootZReloadEnter()
	{
		m_eBrain = SligBrain.ShootZ;
		m_eState = States.Reload;
		SetAnimatorFlag(AnimatorFlag.tShootZReload);
		
		// Any gunshot particles left over from the last burst are removed while the reload plays.
		DestroyGunshotParticles();
	}
	
	private void ShootZReloadExecute()
	{
		if (m_cAnimator.IsInTransition(0) == true)
		{
			return;
		}
		
		// Either facing of the into-screen idle counts as the reload having finished.
		if (m_cCurrentStateInfo.nameHash == m_nShootZIdleLeftState || m_cCurrentStateInfo.nameHash == m_nShootZIdleRightState)
		{
			SetState(JAWStateMachine.SMStates.SligShootZIdle, false, false);
		}
	}
	
	private void ShootZReloadExit()
	{
	}
	
	//
	// ShootZAimLeft
	// **********************************************************************
	//
	private void ShootZAimLeftEnter()
	{
		m_eBrain = SligBrain.ShootZ;
		m_eState = States.Aim;
		SetAnimatorFlag(AnimatorFlag.tShootZAimLeft);
	}
	
	private void ShootZAimLeftExecute()
	{
		if (m_cAnimator.IsInTransition(0) == true)
		{
			return;
		}
		
		// Wait for the animatior to get into the correct state
		if (m_cCurrentStateInfo.nameHash == m_nShootZIdleLeftState)
		{
			// The left aim only counts as done when the animator reaches the left idle, so a right
			// idle cannot start the fire state from here.
			SetState(JAWStateMachine.SMStates.SligShootZFire, false, false);
		}
	}
	
	private void ShootZAimLeftExit()
	{
		
	}
	
	//
	// ShootZAimRight
	// **********************************************************************
	//
	private void ShootZAimRightEnter()
	{
		m_eBrain = SligBrain.ShootZ;
		m_eState = States.Aim;
		SetAnimatorFlag(AnimatorFlag.tShootZAimRight);
	}
	
	private void ShootZAimRightExecute()
	{
		if (m_cAnimator.IsInTransition(0) == true)
		{
			return;
		}

		// Wait for the animatior to get into the correct state
		if (m_cCurrentStateInfo.nameHash == m_nShootZIdleRightState)
		{
			// Mirror of the left aim: waits for the right idle before firing.
			SetState(JAWStateMachine.SMStates.SligShootZFire, false, false);
		}
	}
	
	private void ShootZAimRightExit()
	{
		
	}
	
	//
	// ShootZCease
	// **********************************************************************
	//
	private void ShootZCeaseEnter()
	{
		m_eBrain	= SligBrain.ShootZ;
		m_eState	= States.Idle;
		SetAnimatorFlag(AnimatorFlag.tShootZCease);
	}
	
	private void ShootZCeaseExecute()
	{
		if (m_cAnimator.IsInTransition(0) == true)
		{
			return;
		}
		
		// Wait for the animatior to get into the correct state
		if (m_cCurrentStateInfo.nameHash == m_nMovementState)
		{
			// The cease animation blends back into the movement state, which is the signal to
			// resume patrolling.
			GoToPatrol();
		}
	}
	
	private void ShootZCeaseExit()
	{
		// Leaving the cease ends the into-screen mode and resets the background bullet count, so
		// the next ShootZFire starts from a count of 0.
		m_bIsShootZ = false;
		m_nBulletCounterBackground = 0;
	}
	
	//
	// ShootZFire
	// **********************************************************************
	//
	private void ShootZFireEnter()
	{
		m_eBrain = SligBrain.ShootZ;
		m_eState = States.Fire;
		SetAnimatorFlag(AnimatorFlag.tShootZFireStart);
	}
	
	private void ShootZFireExecute()
	{
		if (m_cAnimator.IsInTransition(0) == false)
		{
			// Reloads whenever the count is an exact multiple of m_nNumShotsZForReload; with 6,
			// counts 0, 6 and 12 go to reload and 7 keeps firing. A count of 0, as left by
			// ShootZCease, therefore reloads at once.
			if (m_nBulletCounterBackground % m_nNumShotsZForReload == 0)
			{
				SetState(JAWStateMachine.SMStates.SligShootZReload, false, false);
			}
			else
			{
				// Called each tick before the state check; ShootZFireExit clears
				// m_bShootZNormalisedTimeSet so the next fire state starts unset.
				SetShootZNormalisedTime();

				// Wait for the animatior to get into the correct state
				if (m_cCurrentStateInfo.nameHash == m_nShootZFireLeftState || m_cCurrentStateInfo.nameHash == m_nShootZFireRightState)
				{
					// Once the fire animation is playing and the into-screen target is no longer
					// seen, the Slig switches to a short run of parting shots instead of stopping
					// at once.
					if (DisturbedByIntoScreenVision() == false)
					{
						SetState(JAWStateMachine.SMStates.SligShootZFirePartingShots, false, false);
					}
				}
			}
		}
	}
	
	private void ShootZFireExit()
	{
		m_bShootZNormalisedTimeSet = false;
	}
	
	//
	// ShootZFirePartingShots
	// **********************************************************************
	//
	private void ShootZFirePartingShotsEnter()
	{
		m_eBrain = SligBrain.ShootZ;
		m_eState = States.Fire;
		SetAnimatorFlag(AnimatorFlag.tShootZFireStart);
		// Number of whole animation loops to keep firing after the target is lost; read in
		// ShootZFirePartingShotsExecute.
		m_nShootZPartingShots = 3;
		
		m_bPartingShots = true;
	}
	
	private void ShootZFirePartingShotsExecute()
	{
		if (m_cAnimator.IsInTransition(0) == false)
		{
			SetShootZNormalisedTime();

			// Seeing something in the foreground again cancels the parting shots and returns to
			// normal firing, where the reload count still applies.
			if (DisturbedByForegroundVision() == true)
			{
				SetState(JAWStateMachine.SMStates.SligShootZFire, false, false);
			}
			// Wait for the animatior to get into the correct state
			else if (m_cCurrentStateInfo.nameHash == m_nShootZFireLeftState || m_cCurrentStateInfo.nameHash == m_nShootZFireRightState)
			{
				// The integer part of normalizedTime counts completed loops of the fire state.
				// With an entry value of 4 and normalizedTime 7.3, 7 - 4 = 3 meets the 3 parting
				// shots and stops; at 6.9 it gives 2 and firing goes on.
				if ((Mathf.FloorToInt(m_cCurrentStateInfo.normalizedTime) - m_nShootZNormalisedTimeOnEntry) >= m_nShootZPartingShots)
				{
					SetState(JAWStateMachine.SMStates.SligShootZFireStop, false, false);
				}
			}
		}
	}
	
	private void ShootZFirePartingShotsExit()
	{
		// Both flags reset so a later fire or parting-shot state takes a fresh entry time.
		m_bShootZNormalisedTimeSet = false;
		m_bPartingShots = false;
	}
	
	//
	// ShootZFireStop
	// **********************************************************************
	//
	private void ShootZFireStopEnter()
	{
		m_eBrain = SligBrain.ShootZ;
		m_eState = States.Idle;
		SetAnimatorFlag(AnimatorFlag.tShootZFireStop);
	}
	
	private void ShootZFireStopExecute()
	{
		if (m_cAnimator.IsInTransition(0) == true)
		{
			return;
		}

		// Wait for the animatior to get into the correct state
		if (m_cCurrentStateInfo.nameHash == m_nShootZIdleLeftState || m_cCurrentStateInfo.nameHash == m_nShootZIdleRightState)
		{
			// After the stop animation reaches an idle on either side, the Slig waits in
			// ShootZIdle for a new target or for the timeout.
			SetState(JAWStateMachine.SMStates.SligShootZIdle, false, false);
		}
	}
	
	private void ShootZFireStopExit()
	{
	}
	
	//
	// ShootZIdle
	// **********************************************************************
	//
	private void ShootZIdleEnter()
	{
		m_eBrain	= SligBrain.ShootZ;
		m_eState	= States.Idle;
		
		// Stopping first restarts the timeout from its full length on each entry instead of
		// carrying over a countdown from an earlier idle.
		m_cShootZTimeout.Stop(true);
		m_cShootZTimeout.Start(m_fShootZTimeout);
	}
	
	private void ShootZIdleExecute()
	{
		if (m_cAnimator.IsInTransition(0) == true)
		{
			return;
		}
		
		// A new into-screen sighting takes priority over the timeout; only when nothing is seen
		// does an expired timer end the mode through ShootZCease.
		if (DisturbedByIntoScreenVision() == true)
		{
			SetState(JAWStateMachine.SMStates.SligShootZFire, false, false);
		}
		else if (m_cShootZTimeout.State == Timer.TimerState.Expired)
		{
			SetState(JAWStateMachine.SMStates.SligShootZCease, false, false);
		}
	}
	
	private void ShootZIdleExit()
	{
	}
	
	//
	// SleepDisturbed
	// **********************************************************************
	//
	private void SleepDisturbedEnter()
	{
		m_eBrain	= SligBrain.Sleep;
		m_eState	= States.Disturbed;
		
		// The integer overload excludes the upper bound, so values are 0 to 2 and each case of the
		// switch below can be picked.
		int nRandom = UnityEngine.Random.Range(0, 3);
		switch (nRandom)
		{
		case (0):
			SetAnimatorFlag(AnimatorFlag.tDisturbed);
			break;
		case (1):
			SetAnimatorFlag(AnimatorFlag.tDisturbed2);
			break;
		case (2):
			SetAnimatorFlag(AnimatorFlag.tDisturbed3);
			break;
		}
		
		// The disturbed timer decides when the Slig dozes off again; the buffer timer, whose
		// length depends on difficulty, decides how long soft noises must go on before he wakes.
		m_cSleepDisturbedTimer.Start(m_fSleepDisturbedTimeout);
		m_cSleepDisturbedBufferTimer.Start(m_cSleepDisturbedBufferTimeout.GetDifficultyValue());
		
		AkSoundEngine.PostEvent("Play_vox_slig_waking", gameObject);
	}
	
	private void SleepDisturbedExecute()
	{
		if (m_cAnimator.IsInTransition(0) == false)
		{
			// The wake and re-sleep checks only run while one of the three disturbed animations is
			// playing.
			if (m_cCurrentStateInfo.nameHash == m_nDisturbedState || m_cCurrentStateInfo.nameHash == m_nDisturbed2State || m_cCurrentStateInfo.nameHash == m_nDisturbed3State)
			{
				// If disturbed by a hard noise or a soft noise has been heard for longer than the buffer time
				if (DisturbedBySound() == true && ((m_sDisturbedEvent.eEventHeardRange == EventHeardRange.Hard || ((m_cSleepDisturbedBufferTimer.CountdownExpired == true && m_sDisturbedEvent.eEventHeardRange == EventHeardRange.Soft) || m_sDisturbedEvent.eEvent == EventEar.Event.AbeChanting))))
				{
					// Wake up
					SetState(JAWStateMachine.SMStates.SligBrainlessWakeUp, false, false);
				}
				// Criteria fulfilled to fall asleep
				else if (m_cSleepDisturbedTimer.CountdownExpired == true)
				{
					// Only the animator is told to go back to sleep here; the state switch to
					// SleepIdle happens on a later tick when the sleep animation is reached.
					SetAnimatorFlag(AnimatorFlag.tToSleep);
				}
			}
			else if (m_cCurrentStateInfo.nameHash == m_nSleepState)
			{
				// Wait for the animatior to get into the correct state
				SetState(JAWStateMachine.SMStates.SligSleepIdle, false, false);
			}
		}
	}
	
	private void SleepDisturbedExit()
	{
		// Both timers are stopped only if still counting, since a wake-up can leave before either
		// expires.
		if (m_cSleepDisturbedTimer.CountingDown == true)
		{
			m_cSleepDisturbedTimer.Stop(true);
		}
		if (m_cSleepDisturbedBufferTimer.CountingDown == true)
		{
			m_cSleepDisturbedBufferTimer.Stop(true);
		}
	}

	//
	// SleepIdle
	// **********************************************************************
	//
	private void SleepIdleEnter()
	{
		m_eBrain	= SligBrain.Sleep;
		m_eState	= States.Idle;
		SetAnimatorFlag(AnimatorFlag.None);
		
		// With the off-screen optimisation off the sleep particles always play; with it on they
		// play only when on screen, about to be, or when far off-screen time slicing of effects is
		// off.
		if (m_bOffscreenSleepZsOptimization == false)
		{
			m_sleepZs.Play();
		}
		else
		{
			// If Slig is on screen or is about to get on screen, or if the time slicing effects is switched off for offscreen
			if ((m_bOnScreenFlag == true || m_bCanGetOnScreenFlag == true) || m_bTimeSliceEffectsFarOffScreenFlag == true)
			{
				// Play
				m_sleepZs.Play();
			}
		}
	}
	
	private void SleepIdleExecute()
	{
		// m_bShouldWake is set by SleepToSleepExecute when a noise arrives during the fall-asleep
		// animation; it is cleared before use so the wake-up runs once.
		if (m_bShouldWake == true)
		{
			m_bShouldWake = false;
			
			SetState(JAWStateMachine.SMStates.SligBrainlessWakeUp, false, false);
		}
		else
		{
			// If "Offscreen SleepZs" is set to on
			if (m_bOffscreenSleepZsOptimization == true)
			{
				// If Slig is on screen, or is about to come on screen
				if ((m_bOnScreenFlag == true || m_bCanGetOnScreenFlag == true) || m_bTimeSliceEffectsFarOffScreenFlag == true)
				{
					// But sleepZs are not playing
					if (m_sleepZs.m_bIsStopping == true)
					{
						// Play
						m_sleepZs.Play();
					}
				}
				// Slig is not on screen or about to get onscreen
				else
				{
					// But sleepZs are playing
					if (!m_sleepZs.m_bIsStopping)
					{
						// Stop
						m_sleepZs.Stop();
					}
				}
			}
			
			// Is Slig disturbed by sound
			if (DisturbedBySound() == true)
			{
				switch (m_sDisturbedEvent.eEvent)
				{
				// A suspicious noise only stirs a sleeping Slig when soft and wakes him when hard;
				// other ranges of it are ignored.
				case (EventEar.Event.SuspiciousNoise):
					{
						switch (m_sDisturbedEvent.eEventHeardRange)
						{
						case (EventHeardRange.Soft):
							// Play Disturbed Animation
							SetState(JAWStateMachine.SMStates.SligSleepDisturbed, false, false);
							break;
						case (EventHeardRange.Hard):
							// Wake up
							SetState(JAWStateMachine.SMStates.SligBrainlessWakeUp, false, false);
							break;
						}
					}
					break;
				// Speech, plain noise and chanting wake the Slig whatever range they were heard
				// at.
				case EventEar.Event.Speaking:
				case EventEar.Event.Noise:
				case (EventEar.Event.AbeChanting):
					{
						// Wake Up
						SetState(JAWStateMachine.SMStates.SligBrainlessWakeUp, false, false);
					}
					break;
				default:
					break;
				}
			}
		}
	}
	
	private void SleepIdleExit()
	{
		// Stop playing the floaties up animation
		m_sleepZs.Stop();
	}
	
	//
	// SleepReturning
	// **********************************************************************
	//
	private void SleepReturningEnter()
	{
		m_eState = States.Movement;
		// SleepReturning keeps the current m_eBrain and only clears the animator flags.
		ClearAnimatorFlags();
		
		// If Slig is not already in movement then play the playeround animation
		if (m_cCurrentStateInfo.nameHash != m_nMovementState)
		{
			// Starts the movement animation at a random point only when the Slig is not already in
			// it, so a walking Slig does not restart its cycle.
			CrossfadeToState2RandomTime(m_nMovementState);
		}
		
		SetMovementSpeed(MovementSpeedPreset.WalkMax);
	}
	
	private void SleepReturningExecute()
	{
		// Is Slig disturbed by sound
		if (DisturbedBySound() == true || DisturbedByVision(true, true) == true)
		{
			EvaluateTargetInfo();
			DoDisturbedOutcome(false);
		}
		// Slig returned to his starting location
		else if (m_bAtInitialPosition == true)
		{
			GoToSleep();
		}
		// Slig is no longer facing his starting location
		else if (IsFacing(InitialPosition) == false)
		{
			// If the Slig no longer faces his starting point he has passed it or turned away, and
			// sleeps where he is instead of walking on.
			GoToSleep();
		}
	}
	
	private void SleepReturningExit()
	{
		// Stop the timer
		m_cSleepReturnTimer.Stop(true);
	}
	
	//
	// SleepToSleep
	// **********************************************************************
	//
	private void SleepToSleepEnter()
	{
		m_eBrain	= SligBrain.Sleep;
		m_eState	= States.Sleep;
		SetAnimatorFlag(AnimatorFlag.tToSleep);
	}
	
	private void SleepToSleepExecute()
	{
		// The fall-asleep animation is not interrupted; a wake-worthy noise only sets
		// m_bShouldWake, which SleepIdleExecute acts on once the Slig is asleep.
		if (m_bShouldWake == false)
		{
			// Is Slig disturbed by sound
			if (DisturbedBySound() == true)
			{
				switch (m_sDisturbedEvent.eEvent)
				{
				case (EventEar.Event.SuspiciousNoise):
					{
						// Unlike SleepIdle, a soft suspicious noise is ignored here and only a
						// hard one marks the Slig to wake.
						switch (m_sDisturbedEvent.eEventHeardRange)
						{
						case (EventHeardRange.Hard):
							if (m_bShouldWake == false)
							{
								m_bShouldWake = true;
							}
							break;
						}
					}
					break;
				case EventEar.Event.Speaking:
				case EventEar.Event.Noise:
				case (EventEar.Event.AbeChanting):
					if (m_bShouldWake == false)
					{
						m_bShouldWake = true;
					}
					break;
				}
			}
		}
		
		// This check runs even when m_bShouldWake is set, so the Slig always passes through
		// SleepIdle before waking.
		if (m_cCurrentStateInfo.nameHash == m_nSleepState && m_cAnimator.IsInTransition(0) == false)
		{
			// Wait for the animatior to get into the correct state
			SetState(JAWStateMachine.SMStates.SligSleepIdle, false, false);
		}
	}
	
	private void SleepToSleepExit()
	{
	}

	//
	// BrainlessBeat
	// **********************************************************************
	//
	private void BrainlessBeatEnter()
	{
		m_eState = States.Beat;
		SetAnimatorFlag(AnimatorFlag.tBeat);
	}
	
	private void BrainlessBeatExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && m_cAnimator.IsInTransition(0) == false)
		{
			// Shared pattern of the one-shot reactions: after the animation returns to idle, run
			// the next queued state, else fall back to the stored exit behaviour.
			if (StatesAreQueued == true)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
			}
		}
	}
	
	private void BrainlessBeatExit()
	{
	}
	
	//
	// BrainlessBonk
	// **********************************************************************
	//
	private void BrainlessBonkEnter()
	{
		m_eState = States.Bonk;
		SetAnimatorFlag(AnimatorFlag.tBonk);
	}
	
	private void BrainlessBonkExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && m_cAnimator.IsInTransition(0) == false)
		{
			if (StatesAreQueued == true)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
			}
		}
	}
	
	private void BrainlessBonkExit()
	{
	}

	//
	// BrainlessFall
	// **********************************************************************
	//
	private void BrainlessFallEnter()
	{
		m_eState					= States.Fall;
		SetAnimatorFlag(AnimatorFlag.tFall);
		
		// FallVelocity is captured once at the start of the fall and root motion is switched off,
		// so the animation does not move the Slig while airborne.
		m_vecFallForwardVelocity	= FallVelocity;
		ApplyAnimatorDelta			= false;
	}
	
	private void BrainlessFallExecute()
	{
		if (m_bOnGround == true)
		{
			// Landing is decided only by m_bOnGround, not by the animator state.
			SetState(JAWStateMachine.SMStates.SligBrainlessLand, false, false);
		}
	}
	
	private void BrainlessFallExit()
	{
		// Root motion is restored and the trapdoor flag cleared, so the next fall starts from
		// default values.
		ApplyAnimatorDelta		= true;
		m_bFellThroughTrapdoor	= false;
	}
	
	//
	// BrainlessGamespeakBS
	// **********************************************************************
	//
	private void BrainlessGamespeakBSEnter()
	{
		m_eState = States.GamespeakBS;
		SetAnimatorFlag(AnimatorFlag.tGamespeakBS);

	}
	
	private void BrainlessGamespeakBSExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && m_cAnimator.IsInTransition(0) == false)
		{
			if (StatesAreQueued == true)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
				
			}
		}
	}
	
	private void BrainlessGamespeakBSExit()
	{
		// The word is spoken in the exit handler, so it is heard when the Slig leaves the state,
		// whether the animation finished or another state took over.
		Speak(Ear2.Word.SligBS);
	}
	
	//
	// BrainlessGamespeakBleugh
	// **********************************************************************
	//
	private void BrainlessGamespeakBleughEnter()
	{
		m_eState = States.GamespeakBleugh;
		SetAnimatorFlag(AnimatorFlag.tGamespeakBleugh);

	}
	
	private void BrainlessGamespeakBleughExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && m_cAnimator.IsInTransition(0) == false)
		{
			if (StatesAreQueued == true)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
				
			}
		}
	}
	
	private void BrainlessGamespeakBleughExit()
	{
	}

	//
	// BrainlessGamespeakFreeze
	// **********************************************************************
	//
	private void BrainlessGamespeakFreezeEnter()
	{
		m_eState = States.GamespeakFreeze;
		SetAnimatorFlag(AnimatorFlag.tGamespeakFreeze);
		
		// The visor scanner is set up only when it is meant to be visible; the exit handler
		// disables it in either case.
		if (m_bVisorScannerVisible == true)
		{
			InitVisorScanner();
		}
	}
	
	private void BrainlessGamespeakFreezeExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && m_cAnimator.IsInTransition(0) == false)
		{
			if (StatesAreQueued == true)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
				
			}
		}
	}
	
	private void BrainlessGamespeakFreezeExit()
	{
		// The freeze word is spoken and the scanner disabled together when the state ends.
		Speak(Ear2.Word.SligFreeze);
		DisableVisorScanner();
	}
	
	//
	// BrainlessGamespeakGitIm
	// **********************************************************************
	//
	private void BrainlessGamespeakGitImEnter()
	{
		m_eState = States.GamespeakGitIm;
		SetAnimatorFlag(AnimatorFlag.tGamespeakGitIm);

	}
	
	private void BrainlessGamespeakGitImExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && m_cAnimator.IsInTransition(0) == false)
		{
			// Unlike most gamespeak states this one never uses ProcessExitState; it always calls
			// NextState once idle is reached.
			NextState();		// interrupt
		}
	}
	
	private void BrainlessGamespeakGitImExit()
	{
		Speak(Ear2.Word.SligGitIm);
	}
	
	//
	// BrainlessGamespeakHelp
	// **********************************************************************
	//
	private void BrainlessGamespeakHelpEnter()
	{
		m_eState = States.GamespeakHelp;
		SetAnimatorFlag(AnimatorFlag.tGamespeakHelp);

	}
	
	private void BrainlessGamespeakHelpExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && m_cAnimator.IsInTransition(0) == false)
		{
			if (StatesAreQueued == true)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
				
			}
		}
	}
	
	private void BrainlessGamespeakHelpExit()
	{
	}
	
	//
	// BrainlessGamespeakHereBoy
	// **********************************************************************
	//
	private void BrainlessGamespeakHereBoyEnter()
	{
		m_eState = States.GamespeakHereBoy;
		SetAnimatorFlag(AnimatorFlag.tGamespeakHereBoy);
	}
	
	private void BrainlessGamespeakHereBoyExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && m_cAnimator.IsInTransition(0) == false)
		{
			NextState();
		}
	}
	
	private void BrainlessGamespeakHereBoyExit()
	{
		Speak(Ear2.Word.SligHereBoy);
	}
	
	//
	// BrainlessGamespeakHi
	// **********************************************************************
	//
	private void BrainlessGamespeakHiEnter()
	{
		m_eState = States.GamespeakHi;
		SetAnimatorFlag(AnimatorFlag.tGamespeakHi);
	}
	
	private void BrainlessGamespeakHiExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && m_cAnimator.IsInTransition(0) == false)
		{
			NextState();
		}
	}
	
	private void BrainlessGamespeakHiExit()
	{
		Speak(Ear2.Word.SligHi);
	}
	
	//
	// BrainlessGamespeakLaugh
	// **********************************************************************
	//
	private void BrainlessGamespeakLaughEnter()
	{
		m_eState = States.GamespeakLaugh;
		SetAnimatorFlag(AnimatorFlag.tGamespeakLaugh);
	}
	
	private void BrainlessGamespeakLaughExecute()
	{
		// Also waits for the animator parameter named after tGamespeakLaugh to read false, so idle
		// frames seen before the laugh has started cannot end the state.
		if (Animator.GetBool(AnimatorFlag.tGamespeakLaugh.ToString()) == false && m_cCurrentStateInfo.nameHash == m_nIdleState && m_cAnimator.IsInTransition(0) == false)
		{
			if (StatesAreQueued == true)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
				
			}
		}
	}
	
	private void BrainlessGamespeakLaughExit()
	{
		Speak(Ear2.Word.SligLaugh);
	}
	
	//
	// BrainlessGamespeakLookOut
	// **********************************************************************
	//
	private void BrainlessGamespeakLookOutEnter()
	{
		m_eState = States.GamespeakLookOut;
		SetAnimatorFlag(AnimatorFlag.tGamespeakLookOut);
	}
	
	private void BrainlessGamespeakLookOutExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && m_cAnimator.IsInTransition(0) == false)
		{
			NextState();		// interrupt
		}
	}
	
	private void BrainlessGamespeakLookOutExit()
	{
		Speak(Ear2.Word.SligLookOut);
	}
	
	//
	// BrainlessGamespeakSmoBS
	// **********************************************************************
	//
	private void BrainlessGamespeakSmoBSEnter()
	{
		m_eState = States.GamespeakSmoBS;
		SetAnimatorFlag(AnimatorFlag.tGamespeakSmoBS);

	}
	
	private void BrainlessGamespeakSmoBSExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && m_cAnimator.IsInTransition(0) == false)
		{
			if (StatesAreQueued == true)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
				
			}
		}
	}
	
	private void BrainlessGamespeakSmoBSExit()
	{
		Speak(Ear2.Word.SligSmoBS);
	}
	
	//
	// BrainlessGamespeakWhat
	// **********************************************************************
	//
	private void BrainlessGamespeakWhatEnter()
	{
		m_eState = States.GamespeakWhat;
		SetAnimatorFlag(AnimatorFlag.tGamespeakWhat);
	}
	
	private void BrainlessGamespeakWhatExecute()
	{
		if (m_cAnimator.IsInTransition(0) == true)
		{
			return;
		}
		
		// Wait for the animatior to get into the correct state
		if (m_cCurrentStateInfo.nameHash == m_nIdleState)
		{
			// Returns early during transitions and then calls NextState unconditionally, with no
			// ProcessExitState fallback.
			NextState();		// interrupt
		}
	}
	
	private void BrainlessGamespeakWhatExit()
	{
	}
	
	//
	// BrainlessHitWall
	// **********************************************************************
	//
	private void BrainlessHitWallEnter()
	{
		m_eState = States.HitWall;
		SetAnimatorFlag(AnimatorFlag.tHitWall);
		
		DoWallCollisionVibration();
	}
	
	private void BrainlessHitWallExecute()
	{
		// Moves on only when a queued state exists and does not wait for the transition to end;
		// with an empty queue the Slig stays here until another call to SetState.
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && StatesAreQueued == true)
		{
			NextState();
		}
	}
	
	private void BrainlessHitWallExit()
	{
	}

	//
	// BrainlessLand
	// **********************************************************************
	//
	private void BrainlessLandEnter()
	{
		m_eState = States.Land;
		SetAnimatorFlag(AnimatorFlag.tLand);

		if (m_bChaseOffEdges == true)
		{
			// A landing always ends chasing off edges, so the flag does not carry into later
			// movement.
			m_bChaseOffEdges = false;
		}
		
		// Remembers the total freefall distance of this fall for code that reads
		// m_fFreefallDistanceTotalLastFall later.
		m_fFreefallDistanceTotalLastFall = m_fFreefallDistanceTotal;
	}
	
	private void BrainlessLandExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && m_cAnimator.IsInTransition(0) == false)
		{
			switch (m_eBrain)
			{
			// A player-controlled Slig returns to player idle; an AI Slig picks its next step from
			// how it started in the level.
			case (SligBrain.Player):
				SetState(JAWStateMachine.SMStates.SligPlayerIdle, false, false);
				break;
			default:
				switch (m_eInitialState)
				{
				case (InitialStates.Sentry):
				case (InitialStates.Falling):
				{
					// The first landing of a Sentry or Falling Slig finds a patrol zone and starts
					// patrolling; later landings resume whatever state preceded the fall.
					if (m_bInitialFallHappened == false)
					{
						FindPatrolZone();
						GoToPatrol();
						
						m_bInitialFallHappened = true;
					}
					else
					{
						GoToPreFallState();
					}
					break;
				}
				case (InitialStates.Boardroom):
				{
					// With the queue cleared, the freeze state ends through ProcessExitState, and
					// m_eExitState is set to GoToBoardroom ahead of that.
					ClearStateQueue();
					SetState(JAWStateMachine.SMStates.SligBrainlessGamespeakFreeze, false, false);
					
					m_eExitState = ExitState.GoToBoardroom;
					break;
				}
				case (InitialStates.Run):
				{
					// A running Slig keeps running to its marker until it has been reached once;
					// after that landings return to the pre-fall state.
					if (m_bChaseRunToMarkerReached == false)
					{
						SetState(JAWStateMachine.SMStates.SligChaseRunToMarker, false, false);
					}
					else
					{
						GoToPreFallState();
					}
					break;
				}
				default:
						GoToPreFallState();
						break;
				}
				break;
			}
		}
	}
	
	private void BrainlessLandExit()
	{
	}
	
	//
	// BrainlessSkidStop
	// **********************************************************************
	//
	private void BrainlessSkidStopEnter()
	{
		m_eState						= States.SkidStop;
		SetAnimatorFlag(AnimatorFlag.tSkidStart);
		
		// The spline rotation at the moment the skid starts is kept as the target for matching in
		// the stop animation.
		m_quatMatchTargetRotation		= m_cSmartSplineController.Rotation;
	}
	
	private void BrainlessSkidStopExecute()
	{
		if (m_cAnimator.IsInTransition(0) == true)
		{
			return;
		}
		
		if (m_cCurrentStateInfo.nameHash == m_nSkidStartState)
		{
			// A two-step skid: once the start animation is reached, a second flag chooses the stop
			// ending.
			SetAnimatorFlag(AnimatorFlag.tSkidStop);
		}
		
		if (m_cCurrentStateInfo.nameHash == m_nSkidStopState)
		{
			// The weight mask ignores position and fully matches rotation across the whole clip,
			// from 0 to 1 normalised time, so the Slig ends aligned with the spline.
			m_cAnimator.MatchTarget(Vector3.zero, m_quatMatchTargetRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.zero, 1.0f), 0.0f, 1.0f);
		}
		
		if (m_cCurrentStateInfo.nameHash == m_nIdleState)
		{
			if (StatesAreQueued == true)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
			}
		}
	}
	
	private void BrainlessSkidStopExit()
	{
		// Passing true completes the match on the way out, so leaving early still snaps the Slig
		// to the target rotation.
		m_cAnimator.InterruptMatchTarget(true);
	}

	//
	// BrainlessSkidTurn
	// **********************************************************************
	//
	private void BrainlessSkidTurnEnter()
	{
		// Rotation is taken off the spline for the duration of the skid-turn so the animation can
		// turn the Slig; the exit handler hands it back.
		SmartSplineController.RotatingOffSpline = true;
		
		m_eState = States.SkidTurn;
		SetAnimatorFlag(AnimatorFlag.tSkidStart);
	}
	
	private void BrainlessSkidTurnExecute()
	{
		if (m_cAnimator.IsInTransition(0) == true)
		{
			return;
		}
		
		if (m_cCurrentStateInfo.nameHash == m_nSkidStartState)
		{
			SetAnimatorFlag(AnimatorFlag.tSkidTurn);
		}
		
		// The skid-turn ends by blending into movement rather than idle, since the Slig keeps
		// walking the other way.
		if (m_cCurrentStateInfo.nameHash == m_nMovementState)
		{
			if (StatesAreQueued == true)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
			}
		}
	}
	
	private void BrainlessSkidTurnExit()
	{
		SmartSplineController.RotatingOffSpline = false;
	}
	
	//
	// BrainlessTurn
	// **********************************************************************
	//
	private void BrainlessTurnEnter()
	{
		m_eState = States.Turn;
		SetAnimatorFlag(AnimatorFlag.tTurn);
		SmartSplineController.RotatingOffSpline = true;
		
		// The target is the spline rotation facing the opposite way, which the turn animation is
		// matched towards.
		m_quatMatchTargetRotation = SmartSplineController.RotationOpposite;

		// Passing false cancels any leftover match from an earlier state without snapping to its
		// target.
		Animator.InterruptMatchTarget(false);
	}
	
	private void BrainlessTurnExecute()
	{
		// If the slig is going to turn around anyway then listen for sounds
		if (m_eBrain == SligBrain.Patrol || m_eBrain == SligBrain.Search || m_eBrain == SligBrain.Sleep)
		{
			// Checked only while no disturbed outcome is pending, so one disturbance clears the
			// queue once and is not raised again on later ticks of the turn.
			if (m_eExitState != ExitState.DoDisturbedOutcome)
			{
				// If Slig is disturbed by his vision
				if (DisturbedByVision(true, true) == true || DisturbedBySound() == true)
				{
					// Clear the state queue
					ClearStateQueue();
					
					// Stop patrolling
					m_eExitState = ExitState.DoDisturbedOutcome;
				}
			}
		}

		// The senses above are checked before this early return, so disturbances during the blend
		// are still noticed.
		if (m_cAnimator.IsInTransition(0) == true)
		{
			return;
		}

		if (m_cCurrentStateInfo.nameHash == m_nTurnState)
		{
			// Rotation is matched between 12% and 74% of the turn clip, keeping the current
			// position since the position weight is zero.
			Animator.MatchTarget(transform.position, m_quatMatchTargetRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.zero, 1.0f), 0.12f, 0.74f);
		}

		// Leaving the turn state ends the turn; with the queue cleared by a disturbance,
		// ProcessExitState handles the DoDisturbedOutcome exit state.
		if (m_cCurrentStateInfo.nameHash != m_nTurnState)
		{
			if (StatesAreQueued == true)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
			}
		}
	}
	
	private void BrainlessTurnExit()
	{
		m_cAnimator.InterruptMatchTarget(true);
		SmartSplineController.RotatingOffSpline = false;
	}
	
	//
	// BrainlessWakeUp
	// **********************************************************************
	//
	private void BrainlessWakeUpEnter()
	{
		// Clearing the brain means the sleep checks in BrainlessTurnExecute no longer apply while
		// waking.
		m_eBrain = SligBrain.None;
		
		m_eState = States.WakeUp;
		SetAnimatorFlag(AnimatorFlag.tWakeUp);
		
		// Wake Up
		m_sleepZs.Pop();
	}
	
	private void BrainlessWakeUpExecute()
	{
		if (m_cAnimator.IsInTransition(0) == true)
		{
			return;
		}
		
		if (m_cCurrentStateInfo.nameHash == m_nIdleState)
		{
			switch (m_eInitialState)
			{
			// A Sentry that wakes always drops off his ledge to patrol below, whatever he senses;
			// other Sligs react to a disturbance first and patrol otherwise.
			case (InitialStates.Sentry):
				{
					// Fall off the edge and land on a lower plat form where he can start patrolling
					SetState(JAWStateMachine.SMStates.SligPatrolDropDown, false, false);
					break;
				}
			default:
					// Is Slig disturbed by sound
				if (DisturbedBySound() == true || DisturbedByVision(true, true) == true)
				{
					DoDisturbedOutcome(false);
				}
				else
				{
					GoToPatrol();
				}
					break;
			}
		}
	}
	
	private void BrainlessWakeUpExit()
	{
	}

	//
	// PlayerElectricElevator
	// **********************************************************************
	//
	private void PlayerElectricElevatorEnter()
	{
		SetAnimatorFlag(AnimatorFlag.None);
		// Both position and rotation are taken off the spline while riding, so the Slig can move
		// with the elevator.
		SmartSplineController.PositioningOffSpline	= true;
		SmartSplineController.RotatingOffSpline		= true;

		m_eState									= States.Lift;

		AkSoundEngine.PostEvent("Play_elevator_button_press_activate", gameObject);
		
		// Activate this particular elevator's BellySlap button
		Elevator	cElevator						= m_cElevator.GetComponentInChildren<Elevator>();
		cElevator.MoveToOtherStation();
	}
	
	private void PlayerElectricElevatorExecute()
	{
		// The component is looked up again each tick, since only m_cElevator is kept between
		// ticks.
		Elevator	cElevator						= m_cElevator.GetComponentInChildren<Elevator>();
		
		// If the elevator reached the top terminal
		if (cElevator.IsInTopTerminal() == true)
		{
			// Both terminals lead to the same exit states; only the facing decides between the
			// left and right step-off animations.
			if (FacingRight == true)
			{
				SetState(JAWStateMachine.SMStates.SligPlayerFromElectricElevatorRight, false, false);
			}
			else
			{
				SetState(JAWStateMachine.SMStates.SligPlayerFromElectricElevatorLeft, false, false);
			}
		}
		// If the elevator reached the bottom terminal
		else if (cElevator.IsInBottomTerminal() == true)
		{
			if (FacingRight == true)
			{
				SetState(JAWStateMachine.SMStates.SligPlayerFromElectricElevatorRight, false, false);
			}
			else
			{
				SetState(JAWStateMachine.SMStates.SligPlayerFromElectricElevatorLeft, false, false);
			}
		}
	}
	
	private void PlayerElectricElevatorExit()
	{
		// Turn off spline controller rotation
		SmartSplineController.RotatingOffSpline		= true;
		
		AkSoundEngine.PostEvent("Play_elevator_button_press_deactivate", gameObject);
	}
	
	//
	// PlayerFromElectricElevatorLeft
	// **********************************************************************
	//
	private void PlayerFromElectricElevatorLeftEnter()
	{
		m_eState	= States.Lift;
		SmartSplineController.PositioningOffSpline = true;
		SmartSplineController.RotatingOffSpline = true;
		SetAnimatorFlag(AnimatorFlag.tFromButtonLeft);

		// Clearing the spline reference and searching again attaches the Slig to a spline at the
		// arrival level, whose position becomes the root match target for stepping off.
		m_cSmartSplineController.BezierSplineGO = null;
		m_cSmartSplineController.Search(false, false, false, false);
		m_vecMatchTargetRootPosition = m_cSmartSplineController.Position;
	}
	
	private void PlayerFromElectricElevatorLeftExecute()
	{
		if (m_cAnimator.IsInTransition(0) == true)
		{
			return;
		}
		
		if (m_cCurrentStateInfo.nameHash == m_nIdleState)
		{
			SetState(JAWStateMachine.SMStates.SligPlayerIdle, false, false);
		}
	}
	
	private void PlayerFromElectricElevatorLeftExit()
	{
		// Completing the match on exit snaps the Slig to the target before spline positioning and
		// rotation are handed back.
		m_cAnimator.InterruptMatchTarget(true);
		SmartSplineController.PositioningOffSpline = false;
		SmartSplineController.RotatingOffSpline = false;
	}
	
	//
	// PlayerFromElectricElevatorRight
	// **********************************************************************
	//
	private void PlayerFromElectricElevatorRightEnter()
	{
		m_eState = States.Lift;
		SmartSplineController.PositioningOffSpline = true;
		SmartSplineController.RotatingOffSpline = true;
		SetAnimatorFlag(AnimatorFlag.tFromButtonRight);

		m_cSmartSplineController.BezierSplineGO = null;
		m_cSmartSplineController.Search(false, false, false, false);
		m_vecMatchTargetRootPosition = m_cSmartSplineController.Position;
	}
	
	private void PlayerFromElectricElevatorRightExecute()
	{
		if (m_cAnimator.IsInTransition(0) == true)
		{
			return;
		}
		
		if (m_cCurrentStateInfo.nameHash == m_nIdleState)
		{
			SetState(JAWStateMachine.SMStates.SligPlayerIdle, false, false);
		}
	}
	
	private void PlayerFromElectricElevatorRightExit()
	{
		m_cAnimator.InterruptMatchTarget(true);
		SmartSplineController.PositioningOffSpline = false;
		SmartSplineController.RotatingOffSpline = false;
	}

	//
	// PlayerToElectricElevatorLeft
	// **********************************************************************
	//
	private void PlayerToElectricElevatorLeftEnter()
	{
		m_eState = States.Lift;
		// Unlike the ride states, this reads the Elevator on m_cElevator itself, and its Slig
		// button IK position becomes the hand target for the reach-to-button animation.
		Elevator	cElevator = m_cElevator.GetComponent<Elevator>();
		m_vecMatchTargetHandPosition = cElevator.m_cSligButtonIK.position;
		SmartSplineController.PositioningOffSpline = true;
		SmartSplineController.RotatingOffSpline = true;
		SetAnimatorFlag(AnimatorFlag.tToButtonLeft);
	}
}
