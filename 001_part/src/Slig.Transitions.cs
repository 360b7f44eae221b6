/*
 * Chooses the slig's next state-machine state after panic, sleep, background shooting, beating,
 * chasing and losing a target, and also drives the visor laser and gunshot effects. Most
 * transitions read the shared m_sDisturbedEvent, whose cTarget is the character being reacted to.
 * When a brainless turn, skid or beat state is entered, m_eExitState is set right after SetState
 * to the matching ExitState value, such as GoToPanic or TargetLost. Gunshot methods add pooled
 * particle systems to m_lstGunshotParticles, and DestroyGunshotParticles later returns them all to
 * the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Slig : ControllableCharacter, AIMessageDamage
{
	/// <summary>
	/// Tests run in two rings. First, 0.5 units ahead: an edge, an obstacle or leaving the
	/// possession range (or the patrol zone when m_bPanicPastPatrolZone is false) forces a plain
	/// turn. Next, at the skid-turn displacement: a hit there gives a skid turn if the slig is in
	/// Movement and the hit is more than 1 unit away. Otherwise it gives a turn if within 1 unit,
	/// or else a panic run. With no hit at all, it runs in panic.
	/// </summary>
	void GoToPanic()
	{
		float fDistance = float.PositiveInfinity;
		float fSkidTurnDisplacement = m_fSkidTurnDisplacement;
		
		// Only the edge check below takes this signed value; CheckForObstacle and
		// WillLeavePossessionRange get the unsigned displacement.
		if(!FacingRight) { fSkidTurnDisplacement *= -1.0f; }
		
		if(m_bPanicPastPatrolZone)
		{
			if(CheckForEdge(0.5f, false)
			|| CheckForObstacle(out fDistance, 0.5f)
			|| WillLeavePossessionRange(0.5f))
			{ 
				SetState(JAWStateMachine.SMStates.SligBrainlessTurn, true);
				m_eExitState = ExitState.GoToPanic; 
			}
			else if(CheckForEdgeBetweenPlayerControllerAndDisplacement(fSkidTurnDisplacement, 0.5f, out fDistance)
			     || CheckForObstacle(out fDistance, m_fSkidTurnDisplacement)
			     || WillLeavePossessionRange(m_fSkidTurnDisplacement)
			     || IsCharacterControllerLeavingScreen) 
			{ 
				// fDistance holds whatever the last evaluated out call wrote. Example: Movement
				// with a hit 2.0 units away gives a skid turn; a hit 0.8 away gives a turn; a
				// non-Movement state with a hit 2.0 away gives SligPanicRun, still tagged
				// GoToPanic.
				if(m_eState == Character.States.Movement && fDistance > 1.0f)
				{
					SetState(JAWStateMachine.SMStates.SligBrainlessSkidTurn, true);
					m_eExitState = ExitState.GoToPanic;
				}
				else
				{
					if(fDistance <= 1.0f) { SetState(JAWStateMachine.SMStates.SligBrainlessTurn, true); }
					else { SetState(JAWStateMachine.SMStates.SligPanicRun); }
					m_eExitState = ExitState.GoToPanic;
				}
			}
			else { SetState(JAWStateMachine.SMStates.SligPanicRun); }
		}
		else
		{
			// Same logic as the branch above, plus the patrol-zone limit, tested at zero
			// displacement in the first ring.
			if(CheckForEdge(0.5f, false)
			|| CheckForObstacle(out fDistance, 0.5f)
			|| WillLeavePossessionRange(0.5f) 
			|| WillLeavePatrolZone(0.0f, out fDistance))
			{ 
				SetState(JAWStateMachine.SMStates.SligBrainlessTurn, true);
				m_eExitState = ExitState.GoToPanic; 
			}
			else if(CheckForEdgeBetweenPlayerControllerAndDisplacement(fSkidTurnDisplacement, 0.5f, out fDistance)
			     || CheckForObstacle(out fDistance, m_fSkidTurnDisplacement)
			     || WillLeavePossessionRange(m_fSkidTurnDisplacement)
			     || WillLeavePatrolZone(m_fSkidTurnDisplacement, out fDistance)
			     || IsCharacterControllerLeavingScreen) 
			{ 
				if(m_eState == Character.States.Movement && fDistance > 1.0f)
				{
					SetState(JAWStateMachine.SMStates.SligBrainlessSkidTurn, true);
					m_eExitState = ExitState.GoToPanic;
				}
				else
				{
					if(fDistance <= 1.0f) { SetState(JAWStateMachine.SMStates.SligBrainlessTurn, true); }
					else { SetState(JAWStateMachine.SMStates.SligPanicRun); }
					m_eExitState = ExitState.GoToPanic;
				}
			}
			else { SetState(JAWStateMachine.SMStates.SligPanicRun); }
		}
	}
	
	/// <summary>
	/// Samples a spline point fRange + 0.5 units ahead in the facing direction; e.g. fRange 0.5
	/// facing left samples at -1.0. The result is true only when the player is Abe or AbeElum and
	/// that point lies outside the matching possession range; any other player type gives false.
	/// </summary>
	bool WillLeavePossessionRange(float fRange)
	{ 
		Vector3 cPos = Vector3.zero;
		
		if(FacingRight) { cPos = SmartSplineController.CalculatePointAlongSpline(fRange + 0.5f); }
		else { cPos = SmartSplineController.CalculatePointAlongSpline((-fRange) - 0.5f); }
		
		// The test uses the slig's mid-body height (transform y plus half the controller height),
		// not the spline point's height.
		cPos.y = transform.position.y + (CharacterController.height * 0.5f);
		
		ControllableCharacter cControllableCharacter = App.Player.GetComponent<ControllableCharacter>();
		
		if(cControllableCharacter is Abe) 
		{
			if(!App.abe.m_cPossessionRange.Contains(cPos)) { return true; }
		}
		else if(cControllableCharacter is AbeElum) 
		{
			if(!App.abe.m_cAbeElum.m_cPossessionRange.Contains(cPos)) { return true; }
		}
		
		return false;
	}
	
	/// <summary>
	/// Resumes panic only while the heard disturbance is still Abe chanting; otherwise the slig
	/// searches.
	/// </summary>
	void GoToPanicFromHitWall()
	{
		if(DisturbedBySound() && m_sDisturbedEvent.eEvent == EventEar.Event.AbeChanting)
		{
			GoToPanic();
		}
		else { SetState(JAWStateMachine.SMStates.SligSearchIdle); }
	}
	
	/// <summary>
	/// m_bReachedInitialPosition latches once the slig is home, so the call repeated after a turn
	/// still takes this branch. It is cleared only when the sleep state is entered. Away from home,
	/// the slig turns toward InitialPosition if needed and then returns.
	/// </summary>
	void GoToSleep()
	{
		if(m_bAtInitialPosition || m_bReachedInitialPosition)
		{
			m_bReachedInitialPosition = true;
			
			if(!FacingInitialDirection()) 
			{ 
				SetState(JAWStateMachine.SMStates.SligBrainlessTurn, true);
				m_eExitState = ExitState.GoToSleep;
			}
			else
			{ 
				SetState(JAWStateMachine.SMStates.SligSleepToSleep);
				m_bReachedInitialPosition = false;
			}
		}
		else if(!IsFacing(InitialPosition))
		{ 
			SetState(JAWStateMachine.SMStates.SligBrainlessTurn, true);
			m_eExitState = ExitState.GoToSleep;
		}
		else { SetState(JAWStateMachine.SMStates.SligSleepReturning); }
	}
	
	/// <summary>
	/// This slig aims at the background at full accuracy, then recruits other on-screen sligs. A
	/// recruit must not already be in shoot-Z, must not be on the target's layer, and must stand on
	/// a background spline listed in this slig's spline's m_lstBackgroundSplines.
	/// </summary>
	void GoToShootZ()
	{
		m_bIsShootZ = true;
		
		if(FacingRight) { SetState(JAWStateMachine.SMStates.SligShootZAimRight); }
		else { SetState(JAWStateMachine.SMStates.SligShootZAimLeft); }
		
		m_bShootZAccurate = true;
				
		List<Transform> cTransforms = TransformUtilities.TransformsOfTypeOnScreen(typeof(Slig), App.getInstance().m_AbeCam.cCamera);
		for(int i = 0; i < cTransforms.Count; i++)
		{
			Transform cTransform = cTransforms[i];
			
			if(cTransform != transform)
			{
				Slig cOtherSlig = cTransform.GetComponent<Slig>();
				
				// Skipping sligs already flagged keeps their existing aim and accuracy from being
				// reset.
				if(!cOtherSlig.m_bIsShootZ)
				{
					if(!cOtherSlig.OnSameLayer(m_sDisturbedEvent.cTarget))
					{
						if(cOtherSlig.SmartSplineController.BezierSplineGO.BackgroundLayer)
						{
							bool bOnSameSpline = false;
							foreach(BezierSplineGO cBackgroundSpline in SmartSplineController.BezierSplineGO.m_lstBackgroundSplines)
							{
								if(cBackgroundSpline == cOtherSlig.SmartSplineController.BezierSplineGO)
								{ 
									bOnSameSpline = true;
									break;
								}
							}
							
							if(bOnSameSpline)
							{
								// The recruit copies the disturbed event, so it targets the same
								// character. Its accuracy depends on whether it can see the target
								// within m_fBackgroundVisionRange.
								cOtherSlig.m_sDisturbedEvent = m_sDisturbedEvent;
								
								if(cOtherSlig.TargetInVisionForeground(m_sDisturbedEvent.cTarget, m_fBackgroundVisionRange))
								{ 
									cOtherSlig.m_bShootZAccurate = true;
								}
								else { cOtherSlig.m_bShootZAccurate = false; }
								
								if(cOtherSlig.FacingRight) { cOtherSlig.SetState(JAWStateMachine.SMStates.SligShootZAimRight); }
								else { cOtherSlig.SetState(JAWStateMachine.SMStates.SligShootZAimLeft); }
								
								cOtherSlig.m_bIsShootZ = true;
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Stores the whole number of completed loops of the current animator state on the first call
	/// only; e.g. normalizedTime 2.37 stores 2. Later calls do nothing until
	/// m_bShootZNormalisedTimeSet is false again.
	/// </summary>
	void SetShootZNormalisedTime()
	{
		if(!m_bShootZNormalisedTimeSet)
		{
			m_nShootZNormalisedTimeOnEntry = Mathf.FloorToInt(m_cCurrentStateInfo.normalizedTime);
			m_bShootZNormalisedTimeSet = true;
		}
	}
	
	/// <summary>
	/// A fresh sight or sound takes priority over beating. Without one, nothing happens unless
	/// EnableBeatOutcome has set m_bDoBeatOutcome.
	/// </summary>
	void GoToBeat()
	{
		if(DisturbedByVision(true, true) || DisturbedBySound())
		{ 
			DoDisturbedOutcome();
		}
		else if(m_bDoBeatOutcome)
		{
			// The integer Range excludes its maximum, so this yields 0 to 100. A chance of 30
			// succeeds on 31 of the 101 values.
			int nRandom = UnityEngine.Random.Range(0,101);
			
			if(nRandom <= m_nBeatActionChance)
			{ 
				MudokonSlave cMudokon = m_sDisturbedEvent.cTarget.GetComponent<MudokonSlave>();
				cMudokon.m_bBeingBeaten = true;
				
				SetState(m_cBeatingRandomiser.Randomise(), true);
				
				m_eExitState = ExitState.GoToBeat;
				
				// m_eNextState reflects the state just chosen by the randomiser. Only the
				// SligBrainlessBeat pick disarms the flag, so other picks can roll again on the
				// next call.
				if(m_eNextState == JAWStateMachine.SMStates.SligBrainlessBeat)
				{
					m_bDoBeatOutcome = false; 
				}
			}
			else 
			{
				// On a failed roll, the mudokon is recorded as beaten, released from being beaten,
				// and the slig resumes patrolling.
				m_lstBeatenMudokons.Add(m_sDisturbedEvent.cTarget);
				
				MudokonSlave cMudokon = m_sDisturbedEvent.cTarget.GetComponent<MudokonSlave>();
				cMudokon.m_bBeingBeaten = false;
				
				GoToPatrol();
			}
		}
	}
	
	/// <summary>
	/// An AI slig hits only its disturbed target, if that target has a MudokonSlave. A player slig
	/// sweeps every living, active mudokon, other slig and slog it faces on the same spline within
	/// m_fPlayerBeatRange along the spline. It then pushes nearby ragdolls and vibrates once if
	/// anything was hit.
	/// </summary>
	void MudokonBeaten()
	{
		if(m_eBrain != SligBrain.Player)
		{
			if(m_sDisturbedEvent.cTarget != null)
			{
				MudokonSlave cMudokonSlave = m_sDisturbedEvent.cTarget.GetComponent<MudokonSlave>();
				
				if(cMudokonSlave)
				{ 
					cMudokonSlave.Beaten(this);
				}
			}
		}
		else
		{
			bool bVibration = false;
			
			for(int i = 0; i < MudokonSlave.m_lstMudokonSlaves.Count; i++)
			{
				if(IsFacing(MudokonSlave.m_lstMudokonSlaves[i].transform))
				{
					if(!MudokonSlave.m_lstMudokonSlaves[i].Dead)
					{
						if(MudokonSlave.m_lstMudokonSlaves[i].IsActiveInGameplay())
						{
							if(MudokonSlave.m_lstMudokonSlaves[i].SmartSplineController.BezierSplineGO == SmartSplineController.BezierSplineGO)
							{
								if(Mathf.Abs(SmartSplineController.m_position.DistanceFromStart - MudokonSlave.m_lstMudokonSlaves[i].SmartSplineController.m_position.DistanceFromStart) <= m_fPlayerBeatRange)
								{
									MudokonSlave.m_lstMudokonSlaves[i].Beaten(this);
									bVibration = true;
								}
							}
						}
					}
				}
			}
			
			for(int i = 0; i < m_sligs.Count; i++)
			{
				if(m_sligs[i].transform != transform)
				{
					if(IsFacing(m_sligs[i].transform))
					{
						if(!m_sligs[i].Dead)
						{
							if(m_sligs[i].IsActiveInGameplay())
							{
								if(m_sligs[i].SmartSplineController.BezierSplineGO == SmartSplineController.BezierSplineGO)
								{
									if(Mathf.Abs(SmartSplineController.m_position.DistanceFromStart - m_sligs[i].SmartSplineController.m_position.DistanceFromStart) <= m_fPlayerBeatRange)
									{
										m_sligs[i].Beaten(this);
										bVibration = true;
									}
								}
							}
						}
					}
				}
			}
			
			for(int i = 0; i < Slog.m_lstSlogs.Count; i++)
			{
				if(!Slog.m_lstSlogs[i].Dead)
				{
					if(Slog.m_lstSlogs[i].IsActiveInGameplay())
					{
						if(IsFacing(Slog.m_lstSlogs[i].transform))
						{
							if(Slog.m_lstSlogs[i].SmartSplineController.BezierSplineGO == SmartSplineController.BezierSplineGO)
							{
								if(Mathf.Abs(SmartSplineController.m_position.DistanceFromStart - Slog.m_lstSlogs[i].SmartSplineController.m_position.DistanceFromStart) <= m_fPlayerBeatRange)
								{
									Slog.m_lstSlogs[i].Beaten(this);
									bVibration = true;
								}
							}
							else if(TargetOnSameFloor(Slog.m_lstSlogs[i]))
							{
								// A slog on another spline but the same floor is measured in a
								// straight line, allowing one unit of depth offset. E.g. a beat
								// range of 2 gives sqrt(5) ≈ 2.24.
								float fRange = Mathf.Sqrt(1.0f + (m_fPlayerBeatRange * m_fPlayerBeatRange));
								
								if(Vector3.Distance(Slog.m_lstSlogs[i].transform.position, transform.position) <= fRange)
								{
									Slog.m_lstSlogs[i].Beaten(this);
									bVibration = true;
								}
							}
						}
					}
				}
			}
			
			for(int i = 0; i < CharacterRagdoll.m_lstCharacterRagdolls.Count; i++)
			{
				// Ragdolls use plain straight-line distance and must be faced, with no wall within
				// 1 unit.
				Vector3 cDistance = CharacterRagdoll.m_lstCharacterRagdolls[i].Position - Position; 
				
				if(cDistance.magnitude <= m_fPlayerBeatRange)
				{	
					if(IsFacing(CharacterRagdoll.m_lstCharacterRagdolls[i].RootTransform))
					{
						if(!CheckForWall(CharacterRagdoll.m_lstCharacterRagdolls[i].RootTransform, 1.0f))
						{
							// The impulse is the slig's forward direction tilted upward by
							// m_fRagdollBeatAngle degrees about its right axis, scaled by
							// m_fRagdollBeatForce.
							Vector3 cImpulse = Quaternion.AngleAxis(-m_fRagdollBeatAngle, transform.right) * transform.forward;
							CharacterRagdoll.m_lstCharacterRagdolls[i].ApplyImpulse(cImpulse * m_fRagdollBeatForce);
					
							AkSoundEngine.PostEvent("Play_slig_punch_impact", gameObject);
							
							bVibration = true;
						}
					}
				}
			}
			
			if(bVibration) { DoSligPlayerBeatVibration(); }
		}
	}
	
	/// <summary>
	/// Only patrol-brain sligs react. The state machine restarts in a bonk with m_eExitState
	/// DoDisturbedOutcome. The disturbed event is retargeted at the beater with its event, heard
	/// range and word cleared, so the outcome reacts to the beater alone.
	/// </summary>
	void Beaten(Slig cSligBeatingMe)
	{
		if(m_eBrain == SligBrain.Patrol)
		{
			ReInitStateMachine(JAWStateMachine.SMStates.SligBrainlessBonk);
			
			m_bFreezeSingleShot = true;
			
			m_eExitState = ExitState.DoDisturbedOutcome;
			
			m_sDisturbedEvent.cTarget = cSligBeatingMe.transform;
			m_sDisturbedEvent.eEvent = EventEar.Event.None;
			m_sDisturbedEvent.eEventHeardRange = EventHeardRange.None;
			m_sDisturbedEvent.eWord = Ear2.Word.None;
		}
	}
	
	/// <summary>
	/// Arms GoToBeat's random beat roll; GoToBeat disarms it when SligBrainlessBeat is chosen.
	/// </summary>
	public void EnableBeatOutcome()
	{
		m_bDoBeatOutcome = true;
	}
	
	/// <summary>
	/// Queues a "what" gamespeak and then search idle, with a turn first if the disturbance source
	/// is behind.
	/// </summary>
	void StopPanic()
	{
		if(IsFacing(m_sDisturbedEvent.cTarget))
		{
			SetState(JAWStateMachine.SMStates.SligBrainlessGamespeakWhat);
			EnqueueState(JAWStateMachine.SMStates.SligSearchIdle);
		}
		else
		{
			SetState(JAWStateMachine.SMStates.SligBrainlessTurn);
			EnqueueState(JAWStateMachine.SMStates.SligBrainlessGamespeakWhat);
			EnqueueState(JAWStateMachine.SMStates.SligSearchIdle);
		}
	}
	
	/// <summary>
	/// Does nothing when the slig has no spline. Otherwise the sweep runs from 1 unit ahead to
	/// m_fVisionRange ahead in the facing direction, with the laser ending at m_cVisorScanTarget.
	/// </summary>
	void InitVisorScanner()
	{
		if(SmartSplineController.BezierSplineGO != null)
		{
			m_cVisorScanner.gameObject.SetActive(true);
			m_cVisorScanTarget.SetActive(true);
			m_cVisorScanStart.SetActive(true);
			m_cVisorScanReturn.SetActive(true);
			
			m_cVisorScanner.ResetScanner();
			
			if(FacingRight)
			{
				m_cVisorScanReturn.transform.position = SmartSplineController.CalculatePointAlongSpline(m_fVisionRange);
				m_cVisorScanStart.transform.position = SmartSplineController.CalculatePointAlongSpline(1.0f);
			}
			else
			{
				m_cVisorScanReturn.transform.position = SmartSplineController.CalculatePointAlongSpline((-m_fVisionRange));
				m_cVisorScanStart.transform.position = SmartSplineController.CalculatePointAlongSpline(-1.0f);
			}
			
			m_cVisorScanner.laserEnd = m_cVisorScanTarget.transform;
			m_cVisorScanner.sweepStart = m_cVisorScanStart.transform;
			m_cVisorScanner.sweepReturn = m_cVisorScanReturn.transform;
			
			AkSoundEngine.PostEvent("Play_Slig_eye_laser", gameObject);
		}
	}
	
	/// <summary>
	/// Stops the laser sound and hides the scanner and its three marker objects.
	/// </summary>
	void DisableVisorScanner()
	{
		AkSoundEngine.PostEvent("Stop_slig_eye_laser", gameObject);
		
		m_cVisorScanner.gameObject.SetActive(false);
		m_cVisorScanTarget.SetActive(false);
		m_cVisorScanStart.SetActive(false);
		m_cVisorScanReturn.SetActive(false);
	}

	
    /// <summary>
    /// Runs only for an inactive, living slig. It snaps the animator into the pose for
    /// m_eInitialState, since a zero-length cross-fade jumps straight to the state. Run and Patrol
    /// differ only in the first animator argument (1 versus 0), and Falling and Boardroom share the
    /// fall state.
    /// </summary>
    public override void Activate()
    {
		if(!IsActiveInGameplay() && !Dead)
		{
			base.Activate();
			
			switch(m_eInitialState)
			{
				case InitialStates.Run:
				{
					SetAnimatorMovementAndSpeed(1f, 1f);
					Animator.CrossFade(m_nMovementState, 0f, 0, 0f);
					break;
				}
				case InitialStates.Patrol:
				{
					SetAnimatorMovementAndSpeed(0f, 1f);
					Animator.CrossFade(m_nMovementState, 0f, 0, 0f);
					break;
				}
				case InitialStates.Falling:
				case InitialStates.Boardroom:
				{
					Animator.CrossFade(m_nFallState, 0f, 0, 0f);
					break;
				}
				default:
					break;
			}
		}	
	}

	/// <summary>
	/// A turn comes first and is tagged TargetLost. Unless m_bChaseOffEdges is set, the slig gives
	/// up and searches when the target is on another floor or is Abe hidden on the same spline. It
	/// also searches when an obstacle is at zero displacement, an edge lies within the chase-end
	/// range, or the target rides an elevator; otherwise it chases.
	/// </summary>
	void TargetLost()
	{
		if(!IsFacing(m_sDisturbedEvent.cTarget))
		{
			SetState(JAWStateMachine.SMStates.SligBrainlessTurn, true);
			m_eExitState = ExitState.TargetLost;
		}
		else
		{
			Character cCharacter = m_sDisturbedEvent.cTarget.GetComponent<Character>();
			
			if(!m_bChaseOffEdges)
			{
				if(!TargetOnSameFloor(cCharacter))
				{
					SearchLookAroundInit();
					return;
				}
				
				if(cCharacter is Abe)
				{
					if(HiddenOnSameSpline(cCharacter))
					{
						SearchLookAroundInit();
						return;
					}
				}
			}
			
			float fDistance = 0;
			float fRange = m_fChaseEndWallEdgeRange;
			
			if(!FacingRight) { fRange *= -1.0f; }
			
			if(CheckForObstacle(out fDistance, 0.0f) || CheckForEdgeBetweenPlayerControllerAndDisplacement(fRange, 0.5f, out fDistance) || cCharacter.RidingElevator())
			{
				SearchLookAroundInit();
			}
			else { GoToChase(); }
		}
	}
	
	/// <summary>
	/// Checks run in priority order. A target in shadow beyond m_fChaseEndVisionRange sends the
	/// slig running to the shadow zone. A visible target is fired at unless an overlapping slig
	/// already has the Shoot brain. If that slig exists, control falls through to the stopping and
	/// turning checks below.
	/// </summary>
	void GoToChase()
	{
		if(m_sDisturbedEvent.cTarget.GetComponent<Character>().InShadow && Vector3.Distance(transform.position, m_sDisturbedEvent.cTarget.position) > m_fChaseEndVisionRange)
		{
			SetState(JAWStateMachine.SMStates.SligChaseRunToShadowZone);
			return;
		}
		
		if(TargetInVision(m_sDisturbedEvent.cTarget, m_fChaseEndVisionRange, false))
		{
			if(SmartSplineController.IsOverlapping)
			{
				bool bOtherSligAlreadyFacingAbe = false;
				
				for(int i = 0; i < SmartSplineController.m_lstOverlappingPlayerControllers.Count; i++)
				{
					if(SmartSplineController.m_lstOverlappingPlayerControllers[i].GetComponent<Slig>().m_eBrain == SligBrain.Shoot)
					{ 
						bOtherSligAlreadyFacingAbe = true;
						break;
					}
				}
				
				if(!bOtherSligAlreadyFacingAbe)
				{
					SetState(JAWStateMachine.SMStates.SligShootFire);
					return;
				}
			}
			else
			{
				SetState(JAWStateMachine.SMStates.SligShootFire);
				return;
			}
		}
		
		float fDistance = float.PositiveInfinity;
		// The edge check covers the chase-end range plus the skid-stop distance, negated when
		// facing left.
		float fRange = (m_fChaseEndWallEdgeRange + m_fSkidStopDisplacement);
		
		if(!FacingRight) { fRange *= -1.0f; }
		
		if(CheckForObstacle(out fDistance, m_fSkidStopDisplacement) 
		|| CheckForWall(m_fChaseEndWallEdgeRange + m_fSkidStopDisplacement, 1.0f, false) 
		|| (!m_bChaseOffEdges && CheckForEdgeBetweenPlayerControllerAndDisplacement(fRange, 0.5f, out fDistance)))
		{
			// fDistance comes from the obstacle or edge out calls, since the wall check does not
			// write it. E.g. 5.0 gives a skid stop before searching; 2.0 starts searching at once.
			if(fDistance >= 3.5f) 
			{ 
				SetState(JAWStateMachine.SMStates.SligBrainlessSkidStop);
				m_eExitState = ExitState.SearchLookAroundInit;
			}
			else { SearchLookAroundInit(); }
		}
		else if(!IsFacing(m_sDisturbedEvent.cTarget)) 
		{
			SetState(JAWStateMachine.SMStates.SligBrainlessTurn);
			m_eExitState = ExitState.TargetLost;
		}
		else { SetState(JAWStateMachine.SMStates.SligChaseRun); }
	}
	
	/// <summary>
	/// Every background shot bumps m_nBulletCounterBackground and emits a camera-facing muzzle
	/// flash parented to the gun and tracked for cleanup. A target in cover, or any target during
	/// parting shots, gets a ricochet. A running AbeElum always gets a miss squib. Otherwise a hit
	/// is possible only after the forced-miss count is exceeded; e.g. with a count of 2, shots 1
	/// and 2 always miss.
	/// </summary>
	void GunshotBack()
	{
		m_nBulletCounterBackground++;
		
		AkSoundEngine.PostEvent("Play_Slig_Gunshot", gameObject);
		
		GameObject cMuzzleParticles = ParticlePools.CreateParticles(m_cGunshotMuzzleParticle, m_cGunMuzzle.position, Quaternion.LookRotation(-App.camera.transform.forward, Vector3.up));
	
		if(cMuzzleParticles != null) 
		{ 
			m_lstGunshotParticles.Add(cMuzzleParticles.GetComponent<ParticleSystem>());
			cMuzzleParticles.transform.parent = m_cGunMuzzle;
		}
		
		if(m_sDisturbedEvent.cTarget != null)
		{
			Character cTargetCharacter = m_sDisturbedEvent.cTarget.GetComponent<Character>();
			
			if(cTargetCharacter != null)
			{
				if(cTargetCharacter.InCover || m_bPartingShots)
				{
					// Without a cover zone the shot produces no impact effect at all; non-box
					// cover colliders are likewise skipped.
					if(cTargetCharacter.m_cCoverZone == null) { return; }
					
					Collider cCollider = cTargetCharacter.m_cCoverZone.m_cCoverCollider;
					
					if(cCollider is BoxCollider)
					{
						BoxCollider cBoxCollider = cCollider as BoxCollider;
						
						Camera cCamera = App.getInstance().m_AbeCam.cCamera;
						
						Vector3 cArbViewMuzzle = cCamera.WorldToViewportPoint(m_cGunMuzzle.position);
						
						Vector3 cArbViewStart = cBoxCollider.transform.position + cBoxCollider.center;
						cArbViewStart.x -= cBoxCollider.size.x;
						cArbViewStart = cCamera.WorldToViewportPoint(cArbViewStart);
						
						Vector3 cArbViewEnd = cBoxCollider.transform.position + cBoxCollider.center;
						cArbViewEnd.x += cBoxCollider.size.x;
						cArbViewEnd = cCamera.WorldToViewportPoint(cArbViewEnd);
						
						Vector3 cPosition;
						
						// Viewport distances pick whichever side of the cover box, offset by its
						// full x size from the centre, appears nearer the muzzle on screen.
						if((cArbViewStart - cArbViewMuzzle).sqrMagnitude <= (cArbViewEnd - cArbViewMuzzle).sqrMagnitude)
						{
							cPosition = cBoxCollider.transform.position + cBoxCollider.center - new Vector3(cBoxCollider.size.x, 0, 0);
						}
						else
						{
							cPosition = cBoxCollider.transform.position + cBoxCollider.center + new Vector3(cBoxCollider.size.x, 0, 0);
						}
						
						// The ricochet height is random between the target's y and y plus twice
						// the box height.
						cPosition.y = m_sDisturbedEvent.cTarget.position.y + UnityEngine.Random.Range(0, cBoxCollider.size.y * 2);
						
						GameObject cGunshotEndParticles = ParticlePools.CreateParticles(m_cGunshotMissParticle, cPosition, Quaternion.identity);
						
						if(cGunshotEndParticles != null) { AkSoundEngine.PostEvent("Play_Bullet_Ricochet", cGunshotEndParticles); }
					}
				}
				else if(cTargetCharacter is AbeElum && cTargetCharacter.IsRunning)
				{
					BackgroundSquib();
				}
				else if(m_bShootZAccurate)
				{
					if(m_nBulletCounterBackground > m_cForcedBackgroundShotMissCount.GetDifficultyValue() && GunshotHit(m_cShootZAccuracyMax.GetDifficultyValue()))
					{
						// Damage is the difficulty value rounded up, e.g. 12.2 deals 13;
						// inaccurate shooters use the min accuracy and damage values instead.
						m_cGunshotDamage.DamageAmount = Mathf.CeilToInt(m_cShootZDamageMax.GetDifficultyValue());
						Messenger.SendMessage(m_cGunshotDamage, m_sDisturbedEvent.cTarget);
					}
					else { BackgroundSquib(); }
				}
				else
				{
					if(m_nBulletCounterBackground > m_cForcedBackgroundShotMissCount.GetDifficultyValue() && GunshotHit(m_cShootZAccuracyMin.GetDifficultyValue()))
					{
						m_cGunshotDamage.DamageAmount = Mathf.CeilToInt(m_cShootZDamageMin.GetDifficultyValue());
						Messenger.SendMessage(m_cGunshotDamage, m_sDisturbedEvent.cTarget);
					}
					else { BackgroundSquib(); }
				}
			}
		}
	}
	
	/// <summary>
	/// Spawns an upward-facing miss effect within ±1 unit in x and z of the target, but only when
	/// the target is grounded with gravity enabled.
	/// </summary>
	void BackgroundSquib()
	{
		Character cCharacter = m_sDisturbedEvent.cTarget.GetComponent<Character>();
		
		if(cCharacter != null)
		{
			if(cCharacter.m_bOnGround && cCharacter.GravityEnabled) 
			{ 	
				ParticlePools.CreateParticles(m_cGunshotMissParticle, m_sDisturbedEvent.cTarget.position + new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 0, UnityEngine.Random.Range(-1.0f, 1.0f)), Quaternion.LookRotation(Vector3.up)); 
			}
		}
	}
	
	/// <summary>
	/// Entries whose objects were destroyed are skipped. The list is cleared in either case, so
	/// each pooled system is reset at most once per call.
	/// </summary>
	void DestroyGunshotParticles()
	{
		for(int i = 0; i < m_lstGunshotParticles.Count; i++)
		{
			if(m_lstGunshotParticles[i] != null)
			{
				ParticlePools.ResetParticleSystem(m_lstGunshotParticles[i].gameObject);
			}
		}
		
		m_lstGunshotParticles.Clear();
	}
	
	/// <summary>
	/// A tracer spawns only when no wall lies within m_fTracerWallRange. The muzzle flash is
	/// parented to the gun and given a ShootDownSpline pointing back at this character. Both are
	/// tracked for DestroyGunshotParticles. The return value is the tracer, or null when a wall is
	/// close or the pool returns none.
	/// </summary>
	GameObject CreateGunshotParticlesAndSound()
	{
		AkSoundEngine.PostEvent("Play_Slig_Gunshot", gameObject);
		
		GameObject cMuzzleParticles = null;
		GameObject cTracerParticles = null;
		
		if(!CheckForWallAhead(m_fTracerWallRange))
		{
			cTracerParticles = ParticlePools.CreateParticles(m_cGunshotTracerParticle, m_cGunMuzzle.position, SmartSplineController.Rotation); 
		}

		cMuzzleParticles = ParticlePools.CreateParticles(m_cGunshotMuzzleParticle, m_cGunMuzzle.position, SmartSplineController.Rotation); 
	
		if(cMuzzleParticles != null) 
		{ 
			cMuzzleParticles.transform.parent = m_cGunMuzzle;
			m_lstGunshotParticles.Add(cMuzzleParticles.GetComponent<ParticleSystem>());
			
			ShootDownSpline cShootDownSpline = cMuzzleParticles.AddComponent<ShootDownSpline>();
			cShootDownSpline.m_cCharacter = this;
		}
		
		if(cTracerParticles != null)
		{
			m_lstGunshotParticles.Add(cTracerParticles.GetComponent<ParticleSystem>());
		}
		
		return cTracerParticles;
	}	
}
