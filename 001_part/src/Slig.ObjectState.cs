/*
 * Holds the Slig's save-game snapshot class, the enums and struct its AI and animator code use,
 * and the Enter/Execute/Exit handlers for the player-controlled skid turn, step back, turn and
 * turn-to-action states. SligObjectState copies itself through a private constructor, and IO
 * streams each field in a fixed order before handing off to the base class. The state handlers
 * read the shared m_cCurrentStateInfo and m_cAnimator for layer 0. They wait until a given
 * animator state hash is current and no transition is running, then move the state machine on with
 * SetState or NextState. The turn handlers turn off-spline rotation and target matching on when
 * they enter, and switch both off when they exit.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Slig : ControllableCharacter, AIMessageDamage
{
	#region Types

	/// <summary>
	/// Snapshot of a Slig's runtime fields, kept alongside the ControllableCharacter state that the
	/// base class streams.
	/// </summary>
	public class SligObjectState : ControllableCharacter.ControllableCharacterObjectState
	{
		private const int nVersion = 0;

		public Slig.SligBrain m_savedBrain;

		/// <summary>
		/// Starts as an empty list, while m_savedBeatenMudokonsReferences has no initializer and
		/// starts null. The copy constructor assigns list references, so a clone and its source
		/// share the same list objects.
		/// </summary>
		public List<int> m_lstSavedSligsKilledByPlayer = new List<int>();

		public Slig.ExitState m_savedExitState;

		public BoundsState m_savedSoftHearingBounds;

		public BoundsState m_savedHardHearingBounds;

		public DisturbedEventState m_savedDisturbedEvent;

		public TimerState m_savedPatrolWaitTimer;

		public bool m_savedPatrolHasDroppedDown;

		public bool m_savedShootZAccurate;

		public bool m_savedIsShootZ;

		public TimerState m_savedShootZTimeout;

		public TimerState m_savedSearchIdleTimer;

		public int m_savedSearchLookAroundLoopsExecuted;

		public TimerState m_savedDepossessionTimer;

		public int m_savedFollowingSlogReference;

		public bool m_savedBeatReady;

		public TimerState m_savedSleepDisturbedTimer;

		public TimerState m_savedSleepDisturbedBufferTimer;

		public TimerState m_savedSleepReturnTimer;

		public bool m_savedVisorScannerActive;

		public GameObjectState m_savedVisorScanTarget;

		public GameObjectState m_savedVisorScanStart;

		public GameObjectState m_savedVisorScanReturn;

		public JAWStateMachine.SMStates m_savedPreFallState;

		public bool m_savedAbeDeadLaughing;

		public bool m_savedDoBeatOutcome;

		public List<int> m_savedBeatenMudokonsReferences;

		public int m_savedBulletCounter;

		public int m_nSavedBulletCounterBackground;

		public bool m_savedShootZNormalisedTimeSet;

		public TimerState m_savedPanicTimer;

		public TimerState m_savedPostGamespeakTimer;

		public ParticleSystemState m_savedSleepyZsState;

		public bool m_bSavedSleepyZIsStopping;

		public bool m_bSavedReachedInitialPosition;

		public float m_savedAnimatorMovement;

		public bool m_savedPollingForChantRelease;

		public bool m_savedCanDepossess;

		public bool m_savedFacingTarget;

		public bool m_bSavedChaseOffEdges;

		public bool m_bSavedElevatorStartedMoving;

		public int m_nSavedRunningToShadowZone;

		public bool m_bSavedZappableHasBeenZapped;

		public bool m_bSavedFreezeSingleShot;

		public bool m_bSavedDying;

		public bool m_bSavedGunshotsOn;

		public bool m_bSavedFreezeCommandGiven;

		public TimerState m_cSavedAimIdleTimerState;

		public bool m_bSavedBeingShot;

		public bool m_bSavedSligPossessedNearby;

		public bool m_bSavedIKOn;

		public bool m_bSavedPartingShots;

		public List<GamespeakEventHeardDataState> m_lstSavedSligGamespeakEventHeardData = new List<GamespeakEventHeardDataState>();

		public bool m_bSavedChaseRunToMarkerReached;

		public bool m_bSavedEnteredPossession;

		public int m_nSavedControllableCharacterPossessing;

		public bool m_bSavedDisturbedBySligBeingShot;

		public bool m_bSavedDoingTargetDeadOutcome;

		public bool m_bSavedDisturbedBySound;

		public bool m_bSavedWhatGamespeakAllowed;

		public bool m_bSavedGamespeakWaitingOnElevator;

		public SligObjectState()
		{
		}

		/// <summary>
		/// Copies field by field for Clone. Lists are shared by reference rather than duplicated.
		/// Any field added to the class must be copied here and streamed in IO, or clones and saves
		/// will lose it.
		/// </summary>
		private SligObjectState(Slig.SligObjectState state) : base(state)
		{
			this.m_savedBrain = state.m_savedBrain;
			this.m_savedExitState = state.m_savedExitState;
			this.m_savedSoftHearingBounds = state.m_savedSoftHearingBounds;
			this.m_savedHardHearingBounds = state.m_savedHardHearingBounds;
			this.m_savedDisturbedEvent = state.m_savedDisturbedEvent;
			this.m_savedPatrolWaitTimer = state.m_savedPatrolWaitTimer;
			this.m_savedPatrolHasDroppedDown = state.m_savedPatrolHasDroppedDown;
			this.m_savedShootZAccurate = state.m_savedShootZAccurate;
			this.m_savedIsShootZ = state.m_savedIsShootZ;
			this.m_savedShootZTimeout = state.m_savedShootZTimeout;
			this.m_savedSearchIdleTimer = state.m_savedSearchIdleTimer;
			this.m_savedSearchLookAroundLoopsExecuted = state.m_savedSearchLookAroundLoopsExecuted;
			this.m_savedDepossessionTimer = state.m_savedDepossessionTimer;
			this.m_savedFollowingSlogReference = state.m_savedFollowingSlogReference;
			this.m_savedBeatReady = state.m_savedBeatReady;
			this.m_savedSleepDisturbedTimer = state.m_savedSleepDisturbedTimer;
			this.m_savedSleepDisturbedBufferTimer = state.m_savedSleepDisturbedBufferTimer;
			this.m_savedSleepReturnTimer = state.m_savedSleepReturnTimer;
			this.m_savedVisorScannerActive = state.m_savedVisorScannerActive;
			this.m_savedVisorScanTarget = state.m_savedVisorScanTarget;
			this.m_savedVisorScanStart = state.m_savedVisorScanStart;
			this.m_savedVisorScanReturn = state.m_savedVisorScanReturn;
			this.m_savedPreFallState = state.m_savedPreFallState;
			this.m_savedAbeDeadLaughing = state.m_savedAbeDeadLaughing;
			this.m_savedDoBeatOutcome = state.m_savedDoBeatOutcome;
			this.m_savedBeatenMudokonsReferences = state.m_savedBeatenMudokonsReferences;
			this.m_savedBulletCounter = state.m_savedBulletCounter;
			this.m_savedShootZNormalisedTimeSet = state.m_savedShootZNormalisedTimeSet;
			this.m_savedPanicTimer = state.m_savedPanicTimer;
			this.m_savedPostGamespeakTimer = state.m_savedPostGamespeakTimer;
			this.m_savedSleepyZsState = state.m_savedSleepyZsState;
			this.m_bSavedSleepyZIsStopping = state.m_bSavedSleepyZIsStopping;
			this.m_bSavedReachedInitialPosition = state.m_bSavedReachedInitialPosition;
			this.m_savedAnimatorMovement = state.m_savedAnimatorMovement;
			this.m_savedPollingForChantRelease = state.m_savedPollingForChantRelease;
			this.m_savedCanDepossess = state.m_savedCanDepossess;
			this.m_savedFacingTarget = state.m_savedFacingTarget;
			this.m_bSavedChaseOffEdges = state.m_bSavedChaseOffEdges;
			this.m_bSavedElevatorStartedMoving = state.m_bSavedElevatorStartedMoving;
			this.m_nSavedRunningToShadowZone = state.m_nSavedRunningToShadowZone;
			this.m_bSavedZappableHasBeenZapped = state.m_bSavedZappableHasBeenZapped;
			this.m_bSavedFreezeSingleShot = state.m_bSavedFreezeSingleShot;
			this.m_bSavedDying = state.m_bSavedDying;
			this.m_cSavedAimIdleTimerState = state.m_cSavedAimIdleTimerState;
			this.m_lstSavedSligsKilledByPlayer = state.m_lstSavedSligsKilledByPlayer;
			this.m_nSavedBulletCounterBackground = state.m_nSavedBulletCounterBackground;
			this.m_bSavedGunshotsOn = state.m_bSavedGunshotsOn;
			this.m_bSavedFreezeCommandGiven = state.m_bSavedFreezeCommandGiven;
			this.m_bSavedBeingShot = state.m_bSavedBeingShot;
			this.m_bSavedSligPossessedNearby = state.m_bSavedSligPossessedNearby;
			this.m_bSavedIKOn = state.m_bSavedIKOn;
			this.m_bSavedPartingShots = state.m_bSavedPartingShots;
			this.m_lstSavedSligGamespeakEventHeardData = state.m_lstSavedSligGamespeakEventHeardData;
			this.m_bSavedChaseRunToMarkerReached = state.m_bSavedChaseRunToMarkerReached;
			this.m_bSavedEnteredPossession = state.m_bSavedEnteredPossession;
			this.m_nSavedControllableCharacterPossessing = state.m_nSavedControllableCharacterPossessing;
			this.m_bSavedDisturbedBySligBeingShot = state.m_bSavedDisturbedBySligBeingShot;
			this.m_bSavedDoingTargetDeadOutcome = state.m_bSavedDoingTargetDeadOutcome;
			this.m_bSavedDisturbedBySound = state.m_bSavedDisturbedBySound;
			this.m_bSavedWhatGamespeakAllowed = state.m_bSavedWhatGamespeakAllowed;
			this.m_bSavedGamespeakWaitingOnElevator = state.m_bSavedGamespeakWaitingOnElevator;
		}

		/// <summary>
		/// Returns a new snapshot built by the private copy constructor, typed as the base
		/// ScriptedObjectState.
		/// </summary>
		public override ScriptedObjectState Clone()
		{
			return new Slig.SligObjectState(this);
		}

		/// <summary>
		/// Serves both saving and loading, because every call takes its field by ref. The call
		/// order is the stream layout, so moving or inserting a call makes every later field read
		/// from the wrong position in existing data.
		/// </summary>
		public override void IO()
		{
			// The version slot is streamed first as 0. On a read, the value lands only in this
			// local, so the layout of the fields below does not depend on it.
			int num = 0;
			IOStream.IO(ref num);
			// Enums go through IOEnum, while the composite states (bounds, timers, game objects,
			// particles, the gamespeak list) go through App.SaveLoadSystem helpers.
			IOStream.IOEnum<Slig.SligBrain>(ref this.m_savedBrain);
			IOStream.IOEnum<Slig.ExitState>(ref this.m_savedExitState);
			App.SaveLoadSystem.IOBoundsState(ref this.m_savedSoftHearingBounds);
			App.SaveLoadSystem.IOBoundsState(ref this.m_savedHardHearingBounds);
			App.SaveLoadSystem.IODisturbedEventState(ref this.m_savedDisturbedEvent);
			App.SaveLoadSystem.IOTimerState(ref this.m_savedPatrolWaitTimer);
			IOStream.IO(ref this.m_savedPatrolHasDroppedDown);
			IOStream.IO(ref this.m_savedShootZAccurate);
			IOStream.IO(ref this.m_savedIsShootZ);
			App.SaveLoadSystem.IOTimerState(ref this.m_savedShootZTimeout);
			App.SaveLoadSystem.IOTimerState(ref this.m_savedSearchIdleTimer);
			IOStream.IO(ref this.m_savedSearchLookAroundLoopsExecuted);
			App.SaveLoadSystem.IOTimerState(ref this.m_savedDepossessionTimer);
			IOStream.IO(ref this.m_savedFollowingSlogReference);
			IOStream.IO(ref this.m_savedBeatReady);
			App.SaveLoadSystem.IOTimerState(ref this.m_savedSleepDisturbedTimer);
			App.SaveLoadSystem.IOTimerState(ref this.m_savedSleepDisturbedBufferTimer);
			App.SaveLoadSystem.IOTimerState(ref this.m_savedSleepReturnTimer);
			IOStream.IO(ref this.m_savedVisorScannerActive);
			App.SaveLoadSystem.IOGameObjectState(ref this.m_savedVisorScanTarget);
			App.SaveLoadSystem.IOGameObjectState(ref this.m_savedVisorScanStart);
			App.SaveLoadSystem.IOGameObjectState(ref this.m_savedVisorScanReturn);
			IOStream.IOEnum<JAWStateMachine.SMStates>(ref this.m_savedPreFallState);
			IOStream.IO(ref this.m_savedAbeDeadLaughing);
			IOStream.IO(ref this.m_savedDoBeatOutcome);
			IOStream.IO(ref this.m_savedBeatenMudokonsReferences);
			IOStream.IO(ref this.m_savedBulletCounter);
			IOStream.IO(ref this.m_nSavedBulletCounterBackground);
			IOStream.IO(ref this.m_savedShootZNormalisedTimeSet);
			App.SaveLoadSystem.IOTimerState(ref this.m_savedPanicTimer);
			App.SaveLoadSystem.IOTimerState(ref this.m_savedPostGamespeakTimer);
			App.SaveLoadSystem.IOParticleSystemState(ref this.m_savedSleepyZsState);
			IOStream.IO(ref this.m_bSavedSleepyZIsStopping);
			IOStream.IO(ref this.m_bSavedReachedInitialPosition);
			IOStream.IO(ref this.m_savedAnimatorMovement);
			IOStream.IO(ref this.m_savedPollingForChantRelease);
			IOStream.IO(ref this.m_savedCanDepossess);
			IOStream.IO(ref this.m_savedFacingTarget);
			IOStream.IO(ref this.m_bSavedChaseOffEdges);
			IOStream.IO(ref this.m_bSavedElevatorStartedMoving);
			IOStream.IO(ref this.m_nSavedRunningToShadowZone);
			IOStream.IO(ref this.m_bSavedZappableHasBeenZapped);
			IOStream.IO(ref this.m_bSavedFreezeSingleShot);
			IOStream.IO(ref this.m_bSavedDying);
			IOStream.IO(ref this.m_bSavedGunshotsOn);
			IOStream.IO(ref this.m_bSavedFreezeCommandGiven);
			App.SaveLoadSystem.IOTimerState(ref this.m_cSavedAimIdleTimerState);
			// The stream order differs from the declaration order here. This list is declared near
			// the top but is streamed after the aim idle timer, and the stream order is the one
			// that counts.
			IOStream.IO(ref this.m_lstSavedSligsKilledByPlayer);
			IOStream.IO(ref this.m_bSavedBeingShot);
			IOStream.IO(ref this.m_bSavedSligPossessedNearby);
			IOStream.IO(ref this.m_bSavedIKOn);
			IOStream.IO(ref this.m_bSavedPartingShots);
			App.SaveLoadSystem.IOGamespeakEventHeardDataStateList(ref this.m_lstSavedSligGamespeakEventHeardData);
			IOStream.IO(ref this.m_bSavedChaseRunToMarkerReached);
			IOStream.IO(ref this.m_bSavedEnteredPossession);
			IOStream.IO(ref this.m_nSavedControllableCharacterPossessing);
			IOStream.IO(ref this.m_bSavedDisturbedBySligBeingShot);
			IOStream.IO(ref this.m_bSavedDoingTargetDeadOutcome);
			IOStream.IO(ref this.m_bSavedDisturbedBySound);
			IOStream.IO(ref this.m_bSavedWhatGamespeakAllowed);
			IOStream.IO(ref this.m_bSavedGamespeakWaitingOnElevator);
			// Base fields are streamed last, so every Slig field comes before the
			// ControllableCharacter data in the stream.
			base.IO();
		}

		public override SaveLoad.ClassID GetClassID()
		{
			return SaveLoad.ClassID.SligObjectState;
		}
	}

	/// <summary>
	/// Names the triggers passed to SetAnimatorFlag. NumItems comes after the last real flag, so
	/// its value equals the number of entries before it.
	/// </summary>
	public enum AnimatorFlag
	{
		None,
		tIdle,
		tMovement,
		tTurn,
		tHitWall,
		tFall,
		tLand,
		tShotFront,
		tShotBack,
		tToSleep,
		tDisturbed,
		tDisturbed2,
		tDisturbed3,
		tWakeUp,
		tGamespeakWhat,
		tGamespeakLaugh,
		tGamespeakHi,
		tGamespeakFreeze,
		tGamespeakGitIm,
		tGamespeakHereBoy,
		tGamespeakBS,
		tGamespeakSmoBS,
		tGamespeakLookOut,
		tGamespeakBleugh,
		tGamespeakHelp,
		tShootStart,
		tShootStop,
		tShootStepBack,
		tShootZAimLeft,
		tShootZAimRight,
		tShootZFireStart,
		tShootZFireStop,
		tShootZCease,
		tShootZReload,
		tSkidStart,
		tSkidStop,
		tSkidTurn,
		tPossessed,
		tDepossessed,
		tLeverLeft,
		tLeverRight,
		tToButtonLeft,
		tToButtonRight,
		tFromButtonLeft,
		tFromButtonRight,
		tToPulleyLeft,
		tToPulleyRight,
		tFromPulleyLeft,
		tFromPulleyRight,
		tBeat,
		tDeathZap,
		tDeathShrykullZap,
		tBonk,
		tWiggle,
		tPlayerShootStart,
		tAim,
		NumItems
	}

	/// <summary>
	/// Bundles what disturbed the Slig: the target transform, how strongly it was heard, the ear
	/// event and the spoken word.
	/// </summary>
	public struct DisturbedEventData
	{
		public Transform cTarget;

		public Slig.EventHeardRange eEventHeardRange;

		public EventEar.Event eEvent;

		public Ear2.Word eWord;
	}

	public enum EventHeardRange
	{
		None,
		Soft,
		Hard,
		Possession
	}

	/// <summary>
	/// The value saved in m_savedExitState.
	/// </summary>
	public enum ExitState
	{
		DoDisturbedOutcome,
		DoGamespeakOutcome,
		SearchLookAroundInit,
		TargetLost,
		StopPanic,
		GoToPanicFromHitWall,
		GoToPatrol,
		GoToPanic,
		GoToBeat,
		GoToSleep,
		GoToBoardroom,
		AbeDead
	}

	public enum InitialStates
	{
		Patrol,
		Sleep,
		Run,
		Sentry,
		Falling,
		ElevatorPatrol,
		ElevatorRun,
		Boardroom
	}

	/// <summary>
	/// Each value is its own bit, so Lever | Elevator combines to 3.
	/// </summary>
	private enum InteractMask
	{
		Lever = 1,
		Elevator = 2
	}

	private enum MovementSpeedPreset
	{
		WalkMin,
		WalkMax,
		Run
	}

	/// <summary>
	/// Stored in m_eBrain. Each player-state Enter handler below that sets a brain sets it to
	/// Player.
	/// </summary>
	public enum SligBrain
	{
		None,
		Beat,
		Patrol,
		Panic,
		Chase,
		Shoot,
		ShootZ,
		Sleep,
		Search,
		Death,
		Sentry,
		Elevator,
		Boardroom,
		Player
	}

	#endregion

	/// <summary>
	/// Runs every frame during the player skid turn and hands control to player movement once the
	/// animator has settled in the movement state.
	/// </summary>
	private void PlayerSkidTurnExecute()
	{
		// The IsInTransition(0) check stops the switch while layer 0 is still blending into the
		// movement state.
		if (this.m_cCurrentStateInfo.nameHash == Slig.m_nMovementState && !this.m_cAnimator.IsInTransition(0))
		{
			base.SetState(JAWStateMachine.SMStates.SligPlayerMovement, false, false);
		}
		// The current animator state is read once per frame, so this check can still run in the
		// same frame as the SetState above. The && short-circuits, so CheckInteractables is called
		// only after normalized time passes 0.6 (for example at 0.65, but not at 0.5).
		if (this.m_cCurrentStateInfo.normalizedTime > 0.6f && this.CheckInteractables(3, false))
		{
			return;
		}
	}

	/// <summary>
	/// Ends the off-spline rotation that the skid turn relied on.
	/// </summary>
	private void PlayerSkidTurnExit()
	{
		this.SmartSplineController.RotatingOffSpline = false;
	}

	/// <summary>
	/// Turns gunshots on for the step-back. PlayerStepBackExit turns them off again, so the flag is
	/// true only while this state is active.
	/// </summary>
	private void PlayerStepBackEnter()
	{
		this.m_eBrain = Slig.SligBrain.Player;
		this.m_eState = Character.States.StepBack;
		this.SetAnimatorFlag(Slig.AnimatorFlag.tShootStepBack);
		this.m_bGunshotsOn = true;
	}

	/// <summary>
	/// Hands over to player fire only when the shoot animator state is current and layer 0 is not
	/// blending, so firing doesn't begin mid-step.
	/// </summary>
	private void PlayerStepBackExecute()
	{
		if (this.m_cCurrentStateInfo.nameHash == Slig.m_nShootState && !this.m_cAnimator.IsInTransition(0))
		{
			base.SetState(JAWStateMachine.SMStates.SligPlayerFire, false, false);
		}
	}

	private void PlayerStepBackExit()
	{
		this.m_bGunshotsOn = false;
	}

	/// <summary>
	/// Captures the opposite spline rotation once, at entry, so every Execute frame matches toward
	/// the same fixed target. InterruptMatchTarget(false) drops any earlier match without snapping
	/// to it.
	/// </summary>
	private void PlayerTurnEnter()
	{
		this.m_eState = Character.States.Turn;
		this.m_eBrain = Slig.SligBrain.Player;
		this.SetAnimatorFlag(Slig.AnimatorFlag.tTurn);
		this.SmartSplineController.RotatingOffSpline = true;
		this.m_quatMatchTargetRotation = this.SmartSplineController.RotationOpposite;
		this.Animator.InterruptMatchTarget(false);
	}

	/// <summary>
	/// Does nothing while layer 0 is in a transition, so matching and interrupts apply only once
	/// the turn or idle state is fully active.
	/// </summary>
	private void PlayerTurnExecute()
	{
		if (this.m_cAnimator.IsInTransition(0))
		{
			return;
		}
		if (this.m_cCurrentStateInfo.nameHash == Slig.m_nTurnState)
		{
			// Keeps the current position with a zero position weight and drives rotation alone at
			// weight 1. The match runs from 12% to 74% of the turn clip's normalized time.
			this.Animator.MatchTarget(base.transform.position, this.m_quatMatchTargetRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.zero, 1f), 0.12f, 0.74f);
			// Input is honoured only when the turn is interruptable. Shoot is checked first, so
			// pressing shoot and a direction together fires rather than moves.
			if (this.IsInterruptable)
			{
				if (InputManager.Shoot())
				{
					base.SetState(JAWStateMachine.SMStates.SligPlayerFire, false, false);
					return;
				}
				if (this.InputInFacingDirection)
				{
					base.SetState(JAWStateMachine.SMStates.SligPlayerMovement, false, false);
					return;
				}
			}
		}
		else if (this.m_cCurrentStateInfo.nameHash == Slig.m_nIdleState)
		{
			// The turn animation has already finished back into idle without being interrupted, so
			// the state machine follows it to player idle.
			base.SetState(JAWStateMachine.SMStates.SligPlayerIdle, false, false);
		}
	}

	/// <summary>
	/// InterruptMatchTarget(true) completes any match still pending, so a turn that is cut short
	/// still ends at the captured target rotation before off-spline rotation is switched off.
	/// </summary>
	private void PlayerTurnExit()
	{
		this.m_cAnimator.InterruptMatchTarget(true);
		this.SmartSplineController.RotatingOffSpline = false;
	}

	/// <summary>
	/// Unlike PlayerTurnEnter, no animator flag is set. It cross-fades straight to the turn state
	/// on layer 0 over a 0.05 normalized duration, starting at clip time 0.
	/// </summary>
	private void PlayerTurnToActionEnter()
	{
		this.m_eState = Character.States.Turn;
		this.m_eBrain = Slig.SligBrain.Player;
		this.Animator.CrossFade(Slig.m_nTurnState, 0.05f, 0, 0f);
		this.SmartSplineController.RotatingOffSpline = true;
		this.m_quatMatchTargetRotation = this.SmartSplineController.RotationOpposite;
		this.Animator.InterruptMatchTarget(false);
	}

	/// <summary>
	/// Accepts no input. It only matches the rotation, and it leaves the state only when the turn
	/// has returned to idle and another state is queued.
	/// </summary>
	private void PlayerTurnToActionExecute()
	{
		if (this.m_cAnimator.IsInTransition(0))
		{
			return;
		}
		if (this.m_cCurrentStateInfo.nameHash == Slig.m_nTurnState)
		{
			this.Animator.MatchTarget(base.transform.position, this.m_quatMatchTargetRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.zero, 1f), 0.12f, 0.74f);
		}
		else if (this.m_cCurrentStateInfo.nameHash == Slig.m_nIdleState && this.StatesAreQueued)
		{
			// If nothing is queued, the handler keeps running in this state with the animator idle
			// until something is queued.
			base.NextState();
		}
	}

	/// <summary>
	/// Completes any pending rotation match and ends off-spline rotation, as PlayerTurnExit does.
	/// </summary>
	private void PlayerTurnToActionExit()
	{
		this.m_cAnimator.InterruptMatchTarget(true);
		this.SmartSplineController.RotatingOffSpline = false;
	}
}
