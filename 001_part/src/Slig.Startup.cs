/*
 * Sets up a Slig when it starts, then hands off to the base class. It first gathers the data the
 * state machine and its states will read: Slogs whose damage is ignored, the soft and hard hearing
 * bounds with their starting extents, a reusable gunshot damage message, two animation randomisers
 * and a map from animator state hashes to states. It then builds the table that ties every state
 * to its enter, execute and exit callbacks. The configured initial state picks which state that
 * table starts in, and whether the Slig is grounded, given a patrol zone or shown a pose at once.
 * Sleep particle lifetimes and the Zappable component are set up last, and base.Start runs after
 * all of this.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Slig : ControllableCharacter, AIMessageDamage
{
	/// <summary>
	/// Everything here runs before base.Start, so the base class sees the state table already
	/// passed to Init and every field below already filled in.
	/// </summary>
	public override void Start()
	{
		// Reads the static Slog list as it stands at this moment, so only Slogs already in it have
		// their transforms added to the ignore list; the loop adds nothing if the list is empty.
		foreach (Slog slog in Slog.m_lstSlogs)
			m_lstIgnoreDamageFrom.Add(slog.transform);

		// Runs before any Init call, so the scanner starts disabled whichever initial state is
		// chosen below.
		DisableVisorScanner();

		// The configured extents are copied before any bounds are built or resized, so the
		// starting sizes stay on hand as a fixed reference for the resize call below.
		m_vecInitialSoftHearingExtents = m_vecSoftHearingExtents;
		m_vecInitialHardHearingExtents = m_vecHardHearingExtents;

		// Bounds takes a centre and a full size, so doubling the extents makes the box reach
		// exactly one extent each way from the Slig; extents of (3, 1, 0) give a size of (6, 2,
		// 0), spanning x - 3 to x + 3 around the current position.
		m_cSoftHearingRange = new Bounds(transform.position, m_vecSoftHearingExtents * 2.0f);
		m_cHardHearingRange = new Bounds(transform.position, m_vecHardHearingExtents * 2.0f);
		// Both bounds must exist before this call, because it takes them by reference together
		// with the saved starting extents.
		Resize2HearingBounds(ref m_cSoftHearingRange, m_vecInitialSoftHearingExtents, ref m_cHardHearingRange, m_vecInitialHardHearingExtents);
		
		// Built once and kept in a field, with this Slig's transform passed in as the last
		// argument, so later shots can reuse one message instead of creating a new one for each.
		m_cGunshotDamage = new TakeDamageMessage(TakeDamageMessage.Types.Shot, 0, 0.0f, transform);

		// The three states this randomiser can choose between; the first one, SligBrainlessBeat,
		// is also a key in the state table below.
		List<JAWStateMachine.SMStates> animRand = new List<JAWStateMachine.SMStates>(new JAWStateMachine.SMStates[] {
			SMStates.SligBrainlessBeat,
			SMStates.SligBrainlessGamespeakSmoBS,
			SMStates.SligBrainlessGamespeakBS
		});

		// The integer 2 is passed through as given, and the same value is used for the second
		// randomiser.
		m_cBeatingRandomiser = new AnimationRandomiser(animRand, 2);

		// The variable now points at a new list, so the list already handed to the beating
		// randomiser is not changed by this assignment.
		animRand = new List<JAWStateMachine.SMStates>(new JAWStateMachine.SMStates[] {
			SMStates.SligBrainlessGamespeakLaugh,
			SMStates.SligBrainlessGamespeakSmoBS,
			SMStates.SligBrainlessGamespeakBS
		});

		m_cAbeDeadRandomiser = new AnimationRandomiser(animRand, 2);


		// Maps animator state hashes to the four player states they stand for. The collection
		// initializer calls Add, so if two of these hash fields held the same value, Start would
		// throw an ArgumentException here.
		m_dictStateHashes = new Dictionary<int, SMStates>()
		{
			{m_nSkidTurnState,			SMStates.SligPlayerSkidTurn},
			{m_nSkidStopState,			SMStates.SligPlayerSkidStop},
			{m_nIdleState,				SMStates.SligPlayerIdle},
			{m_nMovementState,			SMStates.SligPlayerMovement},
		};

		// The core state table. Each state gets an enter, execute and exit callback wrapped in a
		// JAWState, and keys are compared with MyStateMachineComparer.Instance rather than the
		// default comparer. As with the hash map, a repeated key would make Add throw, so each
		// state can appear only once.
		Dictionary<SMStates, JAWState> states = new Dictionary<SMStates, JAWState>(MyStateMachineComparer.Instance)
		{
			{SMStates.SligPatrolIdle,						new JAWState(PatrolIdleEnter,						PatrolIdleExecute,							PatrolIdleExit)},
			{SMStates.SligPatrolWalk,						new JAWState(PatrolWalkEnter,						PatrolWalkExecute,							PatrolWalkExit)},
			{SMStates.SligPatrolReturning,					new JAWState(PatrolReturningEnter,					PatrolReturningExecute,						PatrolReturningExit)},
			{SMStates.SligPatrolDropDown,					new JAWState(PatrolDropDownEnter,					PatrolDropDownExecute,						PatrolDropDownExit)},
			{SMStates.SligPatrolPostGamespeak,				new JAWState(PatrolPostGamespeakEnter,				PatrolPostGamespeakExecute,					PatrolPostGamespeakExit)},

			{SMStates.SligSleepIdle,						new JAWState(SleepIdleEnter,						SleepIdleExecute,							SleepIdleExit)},
			{SMStates.SligSleepToSleep,						new JAWState(SleepToSleepEnter,						SleepToSleepExecute,						SleepToSleepExit)},
			{SMStates.SligSleepDisturbed,					new JAWState(SleepDisturbedEnter,					SleepDisturbedExecute,						SleepDisturbedExit)},
			{SMStates.SligSleepReturning,					new JAWState(SleepReturningEnter,					SleepReturningExecute,						SleepReturningExit)},

			{SMStates.SligPanicRun,							new JAWState(PanicRunEnter,							PanicRunExecute,							PanicRunExit)},

			{SMStates.SligSearchIdle,						new JAWState(SearchIdleEnter,						SearchIdleExecute,							SearchIdleExit)},
			{SMStates.SligSearchLookAround,					new JAWState(SearchLookAroundEnter,					SearchLookAroundExecute,					SearchLookAroundExit)},

			{SMStates.SligChaseRun,							new JAWState(ChaseRunEnter,							ChaseRunExecute,							ChaseRunExit)},
			{SMStates.SligChaseRunToMarker,					new JAWState(ChaseRunToMarkerEnter,					ChaseRunToMarkerExecute,					ChaseRunToMarkerExit)},
			{SMStates.SligChaseRunToShadowZone,				new JAWState(ChaseRunToShadowZoneEnter,				ChaseRunToShadowZoneExecute,				ChaseRunToShadowZoneExit)},

			{SMStates.SligShootAim,							new JAWState(ShootAimEnter,							ShootAimExecute,							ShootAimExit)},
			{SMStates.SligShootAimIdle,						new JAWState(ShootAimIdleEnter,						ShootAimIdleExecute,						ShootAimIdleExit)},
			{SMStates.SligShootFire,						new JAWState(ShootFireEnter,						ShootFireExecute,							ShootFireExit)},
			{SMStates.SligShootCease,						new JAWState(ShootCeaseEnter,						ShootCeaseExecute,							ShootCeaseExit)},

			{SMStates.SligShootZAimLeft,					new JAWState(ShootZAimLeftEnter,					ShootZAimLeftExecute,						ShootZAimLeftExit)},
			{SMStates.SligShootZAimRight,					new JAWState(ShootZAimRightEnter,					ShootZAimRightExecute,						ShootZAimRightExit)},
			{SMStates.SligShootZFire,						new JAWState(ShootZFireEnter,						ShootZFireExecute,							ShootZFireExit)},
			{SMStates.SligShootZFireStop,					new JAWState(ShootZFireStopEnter,					ShootZFireStopExecute,						ShootZFireStopExit)},
			{SMStates.SligShootZCease,						new JAWState(ShootZCeaseEnter,						ShootZCeaseExecute,							ShootZCeaseExit)},
			{SMStates.SligShootZIdle,						new JAWState(ShootZIdleEnter,						ShootZIdleExecute,							ShootZIdleExit)},
			{SMStates.SligShootZFirePartingShots,			new JAWState(ShootZFirePartingShotsEnter,			ShootZFirePartingShotsExecute,				ShootZFirePartingShotsExit)},
			{SMStates.SligShootZReload,						new JAWState(ShootZReloadEnter,						ShootZReloadExecute,						ShootZReloadExit)},

			{SMStates.SligBrainlessTurn,					new JAWState(BrainlessTurnEnter,					BrainlessTurnExecute,						BrainlessTurnExit)},
			{SMStates.SligBrainlessWakeUp,					new JAWState(BrainlessWakeUpEnter,					BrainlessWakeUpExecute,						BrainlessWakeUpExit)},
			{SMStates.SligBrainlessSkidStop,				new JAWState(BrainlessSkidStopEnter,				BrainlessSkidStopExecute,					BrainlessSkidStopExit)},
			{SMStates.SligBrainlessSkidTurn,				new JAWState(BrainlessSkidTurnEnter,				BrainlessSkidTurnExecute,					BrainlessSkidTurnExit)},
			{SMStates.SligBrainlessHitWall,					new JAWState(BrainlessHitWallEnter,					BrainlessHitWallExecute,					BrainlessHitWallExit)},
			{SMStates.SligBrainlessFall,					new JAWState(BrainlessFallEnter,					BrainlessFallExecute,						BrainlessFallExit)},
			{SMStates.SligBrainlessLand,					new JAWState(BrainlessLandEnter,					BrainlessLandExecute,						BrainlessLandExit)},
			{SMStates.SligBrainlessBeat,					new JAWState(BrainlessBeatEnter,					BrainlessBeatExecute,						BrainlessBeatExit)},
			{SMStates.SligBrainlessGamespeakWhat,			new JAWState(BrainlessGamespeakWhatEnter,			BrainlessGamespeakWhatExecute,				BrainlessGamespeakWhatExit)},
			{SMStates.SligBrainlessGamespeakHi,				new JAWState(BrainlessGamespeakHiEnter,				BrainlessGamespeakHiExecute,				BrainlessGamespeakHiExit)},
			{SMStates.SligBrainlessGamespeakLaugh,			new JAWState(BrainlessGamespeakLaughEnter,			BrainlessGamespeakLaughExecute,				BrainlessGamespeakLaughExit)},
			{SMStates.SligBrainlessGamespeakFreeze,			new JAWState(BrainlessGamespeakFreezeEnter,			BrainlessGamespeakFreezeExecute,			BrainlessGamespeakFreezeExit)},
			{SMStates.SligBrainlessGamespeakGitIm,			new JAWState(BrainlessGamespeakGitImEnter,			BrainlessGamespeakGitImExecute,				BrainlessGamespeakGitImExit)},
			{SMStates.SligBrainlessGamespeakHereBoy,		new JAWState(BrainlessGamespeakHereBoyEnter,		BrainlessGamespeakHereBoyExecute,			BrainlessGamespeakHereBoyExit)},
			{SMStates.SligBrainlessGamespeakBS,				new JAWState(BrainlessGamespeakBSEnter,				BrainlessGamespeakBSExecute,				BrainlessGamespeakBSExit)},
			{SMStates.SligBrainlessGamespeakSmoBS,			new JAWState(BrainlessGamespeakSmoBSEnter,			BrainlessGamespeakSmoBSExecute,				BrainlessGamespeakSmoBSExit)},
			{SMStates.SligBrainlessGamespeakLookOut,		new JAWState(BrainlessGamespeakLookOutEnter,		BrainlessGamespeakLookOutExecute,			BrainlessGamespeakLookOutExit)},
			{SMStates.SligBrainlessGamespeakHelp,			new JAWState(BrainlessGamespeakHelpEnter,			BrainlessGamespeakHelpExecute,				BrainlessGamespeakHelpExit)},
			{SMStates.SligBrainlessGamespeakBleugh,			new JAWState(BrainlessGamespeakBleughEnter,			BrainlessGamespeakBleughExecute,			BrainlessGamespeakBleughExit)},		
			{SMStates.SligBrainlessBonk,					new JAWState(BrainlessBonkEnter,					BrainlessBonkExecute,						BrainlessBonkExit)},

			{SMStates.SligPlayerPossessed,					new JAWState(PlayerPossessedEnter,					PlayerPossessedExecute,						PlayerPossessedExit)},
			{SMStates.SligPlayerDepossessed,				new JAWState(PlayerDepossessedEnter,				PlayerDepossessedExecute,					PlayerDepossessedExit)},
			{SMStates.SligPlayerDepossessedToIdle,			new JAWState(PlayerDepossessedToIdleEnter,			PlayerDepossessedToIdleExecute,				PlayerDepossessedToIdleExit)},
			{SMStates.SligPlayerIdle,						new JAWState(PlayerIdleEnter,						PlayerIdleExecute,							PlayerIdleExit)},
			{SMStates.SligPlayerMovement,					new JAWState(PlayerMovementEnter,					PlayerMovementExecute,						PlayerMovementExit)},
			{SMStates.SligPlayerSkidStart,					new JAWState(PlayerSkidStartEnter,					PlayerSkidStartExecute,						PlayerSkidStartExit)},
			{SMStates.SligPlayerSkidStop,					new JAWState(PlayerSkidStopEnter,					PlayerSkidStopExecute,						PlayerSkidStopExit)},
			{SMStates.SligPlayerSkidTurn,					new JAWState(PlayerSkidTurnEnter,					PlayerSkidTurnExecute,						PlayerSkidTurnExit)},
			{SMStates.SligPlayerGamespeak,					new JAWState(PlayerGamespeakEnter,					PlayerGamespeakExecute,						PlayerGamespeakExit)},
			{SMStates.SligPlayerLeverLeft,					new JAWState(PlayerLeverLeftEnter,					PlayerLeverLeftExecute,						PlayerLeverLeftExit)},
			{SMStates.SligPlayerLeverRight,					new JAWState(PlayerLeverRightEnter,					PlayerLeverRightExecute,					PlayerLeverRightExit)},
			{SMStates.SligPlayerAim,						new JAWState(PlayerAimEnter,						PlayerAimExecute,							PlayerAimExit)},
			{SMStates.SligPlayerFire,						new JAWState(PlayerFireEnter,						PlayerFireExecute,							PlayerFireExit)},
			{SMStates.SligPlayerCease,						new JAWState(PlayerCeaseEnter,						PlayerCeaseExecute,							PlayerCeaseExit)},
			{SMStates.SligPlayerStepBack,					new JAWState(PlayerStepBackEnter,					PlayerStepBackExecute,						PlayerStepBackExit)},
			{SMStates.SligPlayerTurn,						new JAWState(PlayerTurnEnter,						PlayerTurnExecute,							PlayerTurnExit)},
			{SMStates.SligPlayerTurnToAction,				new JAWState(PlayerTurnToActionEnter,				PlayerTurnToActionExecute,					PlayerTurnToActionExit)},
			{SMStates.SligPlayerToElectricElevatorLeft,		new JAWState(PlayerToElectricElevatorLeftEnter,		PlayerToElectricElevatorLeftExecute,		PlayerToElectricElevatorLeftExit)},
			{SMStates.SligPlayerToElectricElevatorRight,	new JAWState(PlayerToElectricElevatorRightEnter,	PlayerToElectricElevatorRightExecute,		PlayerToElectricElevatorRightExit)},
			{SMStates.SligPlayerElectricElevator,			new JAWState(PlayerElectricElevatorEnter,			PlayerElectricElevatorExecute,				PlayerElectricElevatorExit)},
			{SMStates.SligPlayerFromElectricElevatorLeft,	new JAWState(PlayerFromElectricElevatorLeftEnter,	PlayerFromElectricElevatorLeftExecute,		PlayerFromElectricElevatorLeftExit)},
			{SMStates.SligPlayerFromElectricElevatorRight,	new JAWState(PlayerFromElectricElevatorRightEnter,	PlayerFromElectricElevatorRightExecute,		PlayerFromElectricElevatorRightExit)},
			{SMStates.SligPlayerToPulleyElevatorLeft,		new JAWState(PlayerToPulleyElevatorLeftEnter,		PlayerToPulleyElevatorLeftExecute,			PlayerToPulleyElevatorLeftExit)},
			{SMStates.SligPlayerToPulleyElevatorRight,		new JAWState(PlayerToPulleyElevatorRightEnter,		PlayerToPulleyElevatorRightExecute,			PlayerToPulleyElevatorRightExit)},
			{SMStates.SligPlayerPulleyElevator,				new JAWState(PlayerPulleyElevatorEnter,				PlayerPulleyElevatorExecute,				PlayerPulleyElevatorExit)},
			{SMStates.SligPlayerFromPulleyElevatorLeft,		new JAWState(PlayerFromPulleyElevatorLeftEnter,		PlayerFromPulleyElevatorLeftExecute,		PlayerFromPulleyElevatorLeftExit)},
			{SMStates.SligPlayerFromPulleyElevatorRight,	new JAWState(PlayerFromPulleyElevatorRightEnter,	PlayerFromPulleyElevatorRightExecute,		PlayerFromPulleyElevatorRightExit)},
			{SMStates.SligPlayerPushWall,					new JAWState(PlayerPushWallEnter,					PlayerPushWallExecute,						PlayerPushWallExit)},
			{SMStates.SligPlayerPushWallStop,				new JAWState(PlayerPushWallStopEnter,				PlayerPushWallStopExecute,					PlayerPushWallStopExit)},
			{SMStates.SligPlayerDeathDepossessed,			new JAWState(DeathDepossessedEnter,					DeathDepossessedExecute,					DeathDepossessedExit)},

			{SMStates.SligDeathShotBack,					new JAWState(DeathShotBackEnter,					DeathShotBackExecute,						DeathShotBackExit)},
			{SMStates.SligDeathShotFront,					new JAWState(DeathShotFrontEnter,					DeathShotFrontExecute,						DeathShotFrontExit)},
			{SMStates.SligDeathShotWiggle,					new JAWState(DeathShotWiggleEnter,					DeathShotWiggleExecute,						DeathShotWiggleExit)},
			{SMStates.SligDeathGrinder,						new JAWState(DeathGrinderEnter,						DeathGrinderExecute,						DeathGrinderExit)},
			{SMStates.SligDeathZap,							new JAWState(DeathZapEnter,							DeathZapExecute,							DeathZapExit)},
			{SMStates.SligDeathZapGib,						new JAWState(DeathZapGibEnter,						DeathZapGibExecute,							DeathZapGibExit)},
			{SMStates.SligDeathShrykull,					new JAWState(DeathShrykullEnter,					DeathShrykullExecute,						DeathShrykullExit)},
			{SMStates.SligDeathShrykullGib,					new JAWState(DeathShrykullGibEnter,					DeathShrykullGibExecute,					DeathShrykullGibExit)},	
			{SMStates.SligDeathGib,							new JAWState(DeathGibEnter,							DeathGibExecute,							DeathGibExit)},		
			{SMStates.SligDeathBees,						new JAWState(DeathBeesEnter,						DeathBeesExecute,							DeathBeesExit)},	

			{SMStates.SligElevatorWait,						new JAWState(ElevatorWaitEnter,						ElevatorWaitExecute,						ElevatorWaitExit)},

			{SMStates.SligBoardroomRun,						new JAWState(BoardroomRunEnter,						BoardroomRunExecute,						BoardroomRunExit)},
			{SMStates.SligBoardroomIdle,					new JAWState(BoardroomIdleEnter,					BoardroomIdleExecute,						BoardroomIdleExit)},
		};


		// Every case below passes the same table, the Slig character type, 0.06f and true to Init;
		// only the starting state and the steps after Init differ. A value with no matching case
		// skips Init and every step in the switch, and falls through to the code below it.
		switch (m_eInitialState)
		{
			case InitialStates.Patrol:
				// The Slig starts walking its patrol, and Ground runs before FindPatrolZone.
				Init(states, SMStates.SligPatrolWalk, Character.Types.Slig, 0.06f, true);
				Ground();
				FindPatrolZone();
				break;
			// Uses the same grounding and patrol zone lookup as Patrol, but starts in the sleep
			// idle state instead of walking.
			case InitialStates.Sleep:
				Init(states, SMStates.SligSleepIdle, Character.Types.Slig, 0.06f, true);
				Ground();
				FindPatrolZone();
				// Crossfades on layer 0 with a duration of 0 and a normalized time of 0, so the
				// sleep animation shows from its first frame right away rather than blending in
				// from whatever pose the animator held.
				m_cAnimator.CrossFade(m_nSleepState, 0.0f, 0, 0.0f);
				break;
			// Matches the Sleep case in its start state and forced animation, but skips
			// FindPatrolZone, so no patrol zone is looked up at start.
			case InitialStates.Sentry:
				Init(states, SMStates.SligSleepIdle, Character.Types.Slig, 0.06f, true);
				Ground();
				m_cAnimator.CrossFade(m_nSleepState, 0.0f, 0, 0.0f);
				break;
			// Starts by running to a marker; it is grounded, but no animation is forced and no
			// patrol zone is looked up.
			case InitialStates.Run:
				Init(states, SMStates.SligChaseRunToMarker, Character.Types.Slig, 0.06f, true);
				Ground();
				break;
			// Ground is not called, so the Slig starts wherever it was placed and begins in the
			// fall state.
			case InitialStates.Falling:
				Init(states, SMStates.SligBrainlessFall, Character.Types.Slig, 0.06f, true);
				break;
			// Starts waiting for an elevator with the idle animation forced at once. Here the
			// crossfade comes before Ground, the reverse of the Sleep and Sentry order.
			case InitialStates.ElevatorPatrol:
				Init(states, SMStates.SligElevatorWait, Character.Types.Slig, 0.06f, true);
				m_cAnimator.CrossFade(m_nIdleState, 0f, 0, 0f);
				Ground();
				break;
			// Same start as ElevatorPatrol, plus the chase-off-edges flag.
			case InitialStates.ElevatorRun:
				Init(states, SMStates.SligElevatorWait, Character.Types.Slig, 0.06f, true);
				m_cAnimator.CrossFade(m_nIdleState, 0f, 0, 0f);
				Ground();
				// This is the only place in the method that sets this flag; no other initial state
				// touches it here.
				m_bChaseOffEdges = true;
				break;
			// In this method Boardroom does exactly what Falling does, with the same start state
			// and no Ground call.
			case InitialStates.Boardroom:
				Init(states, SMStates.SligBrainlessFall, Character.Types.Slig, 0.06f, true);
				break;
		}

		// The sleep particle lifetimes are copied from this Slig's own min and max fields,
		// whatever initial state was chosen above.
		m_sleepZs.m_minLifetime = m_minSLeepZLifetime;
		m_sleepZs.m_maxLifetime = m_maxSLeepZLifetime;

		// Unity returns null when no Zappable is attached to this GameObject, so m_cZappable can
		// be null afterwards.
		m_cZappable = GetComponent<Zappable>();
		
		// Called last, after Init has run in the switch above and every field is set.
		base.Start();
	}
}
