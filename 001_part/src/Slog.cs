/*
 * Drives one slog character as a state machine. Start registers an enter, execute and exit triple
 * for each JAWStateMachine state, and a brain value (Chained, Attack, Follow, Eat, Return, Death)
 * records which family of behaviour is running. Each Update recomputes the slog's group and tests
 * for falling. The chained and attack brains then raise anger from sounds, pickups, lifts,
 * explosions and Abe's nearness, and let it decay, and thresholds on that anger pick the sleep,
 * idle, angry and attack states. Short animation states raise one animator trigger, wait for a
 * named animator state, then run the next queued state or the stored m_eExitState through
 * ProcessExitState. A calling slig can claim the slog, which then follows it, rides elevators and
 * attacks on command; dead targets are eaten, damage messages pick a death state, and
 * SlogObjectState carries what StoreState saves and RestoreState puts back.
 */
using AnimationOrTween;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Implements AIMessageDamage through TakeDamageInterface; every instance adds itself to the static
/// m_lstSlogs in Awake and removes itself in OnDestroy.
/// </summary>
public class Slog : Character
	, AIMessageDamage
{


	#region Public Enums

	/// <summary>
	/// The coarse mode read by Update, Beaten, StopEat and the music switch. Most state Enter
	/// methods set it, and GoToAttack and GoToEat also set it directly, so it changes as states are
	/// entered rather than every frame.
	/// </summary>
	public enum SlogBrain
	{
		None = 0,
		Chained,
		Attack,
		Follow,
		Death,
		Eat,
		Return
	}

	/// <summary>
	/// Each name except None and NumItems is also the name of an animator parameter:
	/// SetAnimatorFlag fires it with SetTrigger via ToString, and Awake copies the same names into
	/// m_astrAnimatorFlags for ClearAnimatorFlags, so renaming a member renames the parameter it
	/// drives.
	/// </summary>
	public enum AnimatorFlag
	{
		None = 0,
		tIdle,
		tMovement,
		tSleep,
		tWake,
		tAngry,
		tTurn,
		tSkidTurn,
		tSkidStop,
		tLeapAttack,
		tJumpUp,
		tJumpUpFast,
		tFall,
		tLand,
		tBark,
		tSpecialBark,
		tGrowl,
		tScratch,
		tCloseMouth,
		tEat,
		tRipApart,
		tShred,
		tEatSkid,
		tSwapSplineLeft,
		tSwapSplineRight,
		tDeathShotBack,
		tDeathShotFront,
		tDeathZap,
		tDeathShrykullZap,
		tBeaten,
		NumItems
	}

	/// <summary>
	/// Continuation run by ProcessExitState when a short animation state ends with nothing queued.
	/// The value is never cleared after use, so a state that ends without setting it reuses
	/// whatever continuation was stored last.
	/// </summary>
	public enum ExitState
	{
		GoToAttack = 0,
		GoToAttackInit,
		GoToAttackPause,
		GoToEat,
		GoToEatRandom,
		GoToFollow,
		GoToSligAttack,
		GoToInitialPosition,
		GoToChained,
		GoToElevator,
		DoRandomisedEat
	}

	/// <summary>
	/// Read only by Start when m_bSpawnedFromKennel is set. FrontFacing starts in
	/// SlogExitFrontFacingKennel, LeftFacing and RightFacing share SlogExitSidewaysKennel, and None
	/// matches no case, so that branch calls no Init.
	/// </summary>
	public enum KennelSpawnType
	{
		None = 0,
		FrontFacing,
		LeftFacing,
		RightFacing
	}

	/// <summary>
	/// Tags how a disturbance reached the slog. ProcessDisturbedBySoundEvent accepts only Hearing,
	/// the proximity and instant-range checks record Proximity, and pickup hits, kennel spawns and
	/// the slig's death record None.
	/// </summary>
	public enum EventHeardRange
	{
		None = 0,
		Hearing,
		Possession,
		Proximity
	}

	/// <summary>
	/// Snapshot of this slog's behaviour state on top of the base character snapshot; StoreState
	/// fills it, RestoreState copies it back, and IO passes every field to the save-load helpers.
	/// </summary>
	public class SlogObjectState : Character.CharacterObjectState
	{
		private const int nVersion = 0;

		public Slog.SlogBrain m_savedBrain;
		public TimerState m_savedChainedIdleRandomTimerState;
		public int m_savedAnger;
		public bool m_savedCanDecay;
		public TimerState m_savedCloseMouthTimerState;
		public TimerState m_savedScratchTimerState;
		public TimerState m_savedWaitTimerState;
		public ExitState m_savedExitState;
		public BoundsState m_savedHearingRangeState;
		public SlogDisturbedEventDataState m_savedDisturbedEventDataState;
		public int m_savedFollowSligReference;
		public SlogAttackTargetDataState m_savedAttackTargetState;
		public float m_savedStopDistance;
		public bool m_bSavedDoDropDownDelay;
		public TimerState m_cSavedDropDownTimerState;
		public bool m_bSavedDisturbedByPickUp;
		public TimerState m_cSavedAttackPauseTimerState;
		public bool m_bSavedHitByPickUp;
		public bool m_bSavedZappableHasBeenZapped;
		public TimerState m_cSavedAngerDecayTimerState;
		public TimerState m_cSavedProximityAngerIncreaseTimerState;
		public TimerState m_cSavedNoiseAngerIncreaseTimerState;
		public TimerState m_cSavedChantAngerIncreaseTimer;
		public ParticleSystemState m_savedSleepyZsState;
		public bool m_bSavedReachedInitialPosition;
		public SlogBrain m_eSavedPreviousBrain;
		public bool m_bSavedCalledBySlig;
		public TimerState m_cSavedEatTimerState;
		public TimerState m_cSavedLostTargetTimer;

		public SlogObjectState()
		{
		}

		/// <summary>
		/// Copy constructor called by Clone; it copies each field one by one, so a newly saved
		/// field needs a line here as well as in IO, StoreState and RestoreState.
		/// </summary>
		private SlogObjectState(Slog.SlogObjectState state)
			: base(state)
		{
			this.m_savedBrain = state.m_savedBrain;
			this.m_savedChainedIdleRandomTimerState = state.m_savedChainedIdleRandomTimerState;
			this.m_savedAnger = state.m_savedAnger;
			this.m_savedCanDecay = state.m_savedCanDecay;
			this.m_savedCloseMouthTimerState = state.m_savedCloseMouthTimerState;
			this.m_savedScratchTimerState = state.m_savedScratchTimerState;
			this.m_savedWaitTimerState = state.m_savedWaitTimerState;
			this.m_savedExitState = state.m_savedExitState;
			this.m_savedHearingRangeState = state.m_savedHearingRangeState;
			this.m_savedDisturbedEventDataState = state.m_savedDisturbedEventDataState;
			this.m_savedFollowSligReference = state.m_savedFollowSligReference;
			this.m_savedAttackTargetState = state.m_savedAttackTargetState;
			this.m_savedStopDistance = state.m_savedStopDistance;
			this.m_bSavedHitByPickUp = state.m_bSavedHitByPickUp;
			this.m_bSavedZappableHasBeenZapped = state.m_bSavedZappableHasBeenZapped;
			this.m_bSavedDoDropDownDelay = state.m_bSavedDoDropDownDelay;
			this.m_cSavedDropDownTimerState = state.m_cSavedDropDownTimerState;
			this.m_bSavedDisturbedByPickUp = state.m_bSavedDisturbedByPickUp;
			this.m_cSavedAttackPauseTimerState = state.m_cSavedAttackPauseTimerState;
			this.m_cSavedAngerDecayTimerState = state.m_cSavedAngerDecayTimerState;
			this.m_cSavedProximityAngerIncreaseTimerState = state.m_cSavedProximityAngerIncreaseTimerState;
			this.m_cSavedNoiseAngerIncreaseTimerState = state.m_cSavedNoiseAngerIncreaseTimerState;
			this.m_cSavedChantAngerIncreaseTimer = state.m_cSavedChantAngerIncreaseTimer;
			this.m_bSavedReachedInitialPosition = state.m_bSavedReachedInitialPosition;
			this.m_savedSleepyZsState = state.m_savedSleepyZsState;
			this.m_eSavedPreviousBrain = state.m_eSavedPreviousBrain;
			this.m_bSavedCalledBySlig = state.m_bSavedCalledBySlig;
			this.m_cSavedEatTimerState = state.m_cSavedEatTimerState;
			this.m_cSavedLostTargetTimer = state.m_cSavedLostTargetTimer;
		}

		public override ScriptedObjectState Clone()
		{
			return new Slog.SlogObjectState(this);
		}

		/// <summary>
		/// Fields go by ref to the helpers in one fixed sequence, starting with a local version int
		/// and ending with base.IO(); inserting, removing or reordering a call changes where every
		/// later field sits in that sequence. The local version value is not kept after the call.
		/// </summary>
		public override void IO()
		{
			int version = 0;
			IOStream.IO(ref version);
			IOStream.IOEnum<SlogBrain>(ref this.m_savedBrain);
			App.SaveLoadSystem.IOTimerState(ref this.m_savedChainedIdleRandomTimerState);
			IOStream.IO(ref this.m_savedAnger);
			IOStream.IO(ref this.m_savedCanDecay);
			App.SaveLoadSystem.IOTimerState(ref this.m_savedCloseMouthTimerState);
			App.SaveLoadSystem.IOTimerState(ref this.m_savedScratchTimerState);
			App.SaveLoadSystem.IOTimerState(ref this.m_savedWaitTimerState);
			IOStream.IOEnum<ExitState>(ref this.m_savedExitState);
			App.SaveLoadSystem.IOBoundsState(ref this.m_savedHearingRangeState);
			App.SaveLoadSystem.IOSlogDisturbedEventDataState(ref this.m_savedDisturbedEventDataState);
			IOStream.IO(ref this.m_savedFollowSligReference);
			App.SaveLoadSystem.IOSlogAttackTargetDataState(ref this.m_savedAttackTargetState);
			IOStream.IO(ref this.m_savedStopDistance);
			IOStream.IO(ref this.m_bSavedDoDropDownDelay);
			App.SaveLoadSystem.IOTimerState(ref this.m_cSavedDropDownTimerState);
			IOStream.IO(ref this.m_bSavedDisturbedByPickUp);
			App.SaveLoadSystem.IOTimerState(ref this.m_cSavedAttackPauseTimerState);
			IOStream.IO(ref this.m_bSavedHitByPickUp);
			IOStream.IO(ref this.m_bSavedZappableHasBeenZapped);
			App.SaveLoadSystem.IOTimerState(ref this.m_cSavedAngerDecayTimerState);
			App.SaveLoadSystem.IOTimerState(ref this.m_cSavedProximityAngerIncreaseTimerState);
			App.SaveLoadSystem.IOTimerState(ref this.m_cSavedNoiseAngerIncreaseTimerState);
			App.SaveLoadSystem.IOTimerState(ref this.m_cSavedChantAngerIncreaseTimer);
			App.SaveLoadSystem.IOParticleSystemState(ref this.m_savedSleepyZsState);
			IOStream.IO(ref this.m_bSavedReachedInitialPosition);
			IOStream.IOEnum<SlogBrain>(ref this.m_eSavedPreviousBrain);
			IOStream.IO(ref this.m_bSavedCalledBySlig);
			App.SaveLoadSystem.IOTimerState(ref this.m_cSavedEatTimerState);
			App.SaveLoadSystem.IOTimerState(ref this.m_cSavedLostTargetTimer);
			base.IO();
		}

		public override SaveLoad.ClassID GetClassID()
		{
			return SaveLoad.ClassID.SlogObjectState;
		}
	}

	#endregion


	#region Public Structures

	/// <summary>
	/// Who disturbed the slog and how; m_sDisturbedEventData holds the current one, and its cTarget
	/// is what the angry turn, attack and eat logic aim at. Pickup noise and explosions record Abe
	/// as cTarget, not the object that made the noise.
	/// </summary>
	public struct DisturbedEventData
	{
		public Transform cTarget;
		public EventHeardRange eEventHeardRange;
		public EventEar.Event eEvent;
	}

	/// <summary>
	/// Target of an attack ordered by the followed slig, kept apart from the disturbed target; it
	/// is handed over to m_sDisturbedEventData only when it dies during a leap, so that GoToEat can
	/// use it.
	/// </summary>
	public struct AttackTargetData
	{
		public Transform cTarget;
	}

	#endregion


	#region Public Variables

	/// <summary>
	/// Distance a skid turn carries the slog; AttackTurn, GoToSligAttack and GoToFollow need this
	/// much floor ahead free of walls and edges before they choose a skid turn over a plain turn.
	/// </summary>
	private const float m_fSkidTurnDisplacement = 2.352f;
	/// <summary>
	/// Room needed to skid to a stop. It is also the range within which GoToAttack treats a target
	/// above as reached, and the upper bound of the random get-under stop distance.
	/// </summary>
	private const float m_fSkidStopDisplacement = 2.4f;
	/// <summary>
	/// The leap trigger range used later, 2.683, is this value plus m_fHalfLeapOffset.
	/// </summary>
	private const float m_fHalfLeapAttackRange = 1.683f;
	private const float m_fHalfLeapOffset = 1f;
	private const float m_fMovementMin = 0f;
	private const float m_fMovementMax = 1f;
	/// <summary>
	/// Passed to every Init call in Start as the capsule offset.
	/// </summary>
	private const float m_fCapsuleOffset = 0.1f;

	public SlogBrain m_eBrain = SlogBrain.Chained;

	public Timer m_cAttackPauseTimer = TimerManager.GetTimer(false);
	public DifficultyValuesFloat m_cAttackPauseDuration;

	/// <summary>
	/// When set, BrainlessFallEnter drops the slog with no forward drift instead of keeping its
	/// fall direction at magnitude 3.
	/// </summary>
	public bool m_bFallStraightDown = false;

	/// <summary>
	/// Follow distances to the slig, tested with TransformInRange by GoToFollow: within
	/// m_fFollowIdleRange (1) the slog idles, within m_fFollowWalkRange (2) it walks, otherwise it
	/// runs. m_fFollowStopRange is rerolled on every entry to FollowRun.
	/// </summary>
	public float m_fFollowIdleRange = 1f;
	public float m_fFollowWalkRange = 2f;
	public float m_fFollowStopRange = 0f;
	/// <summary>
	/// Also how far the slig may drop behind during FollowAttackRun before the slog gives up, and
	/// the wall or edge look-ahead in GoToSligAttack when there is no target.
	/// </summary>
	public float m_fFollowRunRange = 3f;
	/// <summary>
	/// Added to the skid turn distance as the look-ahead in FollowAttackRun (2.352 + 1 = 3.352 by
	/// default); also the wall check ahead before GoToAttack goes under a target on the floor
	/// above.
	/// </summary>
	public float m_fFollowAttackRunWallEdgeEndRange = 1f;

	/// <summary>
	/// Along-spline distance to Abe within which UpdateAnger maxes anger and attacks at once, when
	/// both share a spline and the slog is not asleep.
	/// </summary>
	public float m_fInstantAttackRange = 1f;

	/// <summary>
	/// Each expiry of this timer removes one anger point; see RemoveAnger.
	/// </summary>
	private Timer m_cAngerDecayTimer = TimerManager.GetTimer(false);
	public float m_fAngerDecayDuration = 1f;

	/// <summary>
	/// These timers limit how often anger is gained: a source adds anger only when its timer is Off
	/// or Expired and then restarts it, so at 0.1 s a steady noise adds at most about ten times a
	/// second.
	/// </summary>
	private Timer m_cProximityAngerIncreaseTimer = TimerManager.GetTimer(false);
	public float m_fProximityAngerIncreaseDuration = 0.1f;

	private Timer m_cNoiseAngerIncreaseTimer = TimerManager.GetTimer(false);
	public float m_fNoiseAngerIncreaseDuration = 0.1f;

	/// <summary>
	/// Sets how often an attacking slog in a group pushes m_cSlogGroupAnger onto its group mates,
	/// once a second by default.
	/// </summary>
	private Timer m_cSlogGroupAngerIncreaseTimer = TimerManager.GetTimer(false);
	public float m_fSlogGroupAngerIncreaseDuration = 1f;

	private Timer m_cChantAngerIncreaseTimer = TimerManager.GetTimer(false);
	public float m_fChantAngerIncreaseDuration = 0.1f;

	/// <summary>
	/// Anger, kept within 0..100 by AddAnger and by the clamp at the end of Update. It is compared
	/// with m_nWakeThreshold, m_nBarkThreshold and m_nAttackThreshold to choose sleep, idle, angry
	/// and attack, and RemoveAnger lowers it one point per decay period.
	/// </summary>
	private int m_nAnger;

	/// <summary>
	/// Anger added per source at the current difficulty: noise and suspicious noise, speaking,
	/// chanting, proximity, pickup noise in range, a pickup hitting the slog, a slig beating it, an
	/// on-screen explosion, an attacking group mate and a lift arriving in range.
	/// </summary>
	public DifficultyValuesInt m_cNoiseAnger;
	public DifficultyValuesInt m_cSpeakAnger;
	public DifficultyValuesInt m_cChantAnger;
	public DifficultyValuesInt m_cProximityAnger;
	public DifficultyValuesInt m_cPickupAnger;
	public DifficultyValuesInt m_cPickUpCollisionAnger;
	public DifficultyValuesInt m_cBeatAnger;
	public DifficultyValuesInt m_cExplosionAnger;
	public DifficultyValuesInt m_cSlogGroupAnger;
	public DifficultyValuesInt m_cLiftAnger;

	/// <summary>
	/// Along-spline distance to Abe within which proximity anger is added.
	/// </summary>
	public float m_fProximityRange;
	/// <summary>
	/// Below m_nWakeThreshold GoToChained sleeps, below m_nBarkThreshold it idles, and otherwise
	/// the slog is angry. Anger strictly above m_nAttackThreshold lets ExecuteAngryLogic and
	/// GoToAttack commit to an attack.
	/// </summary>
	public int m_nWakeThreshold;
	public int m_nBarkThreshold;
	public int m_nAttackThreshold;
	/// <summary>
	/// When true, Start sets anger to match the starting state: 0 for a sleeping start,
	/// m_nWakeThreshold for an idle start. When false, anger keeps its current value.
	/// </summary>
	private bool m_bCanDecay = true;
	/// <summary>
	/// Visited mark for the group flood fill; GetCharactersInGroup clears it on every slog before
	/// filling.
	/// </summary>
	private bool m_bInGroup = false;
	/// <summary>
	/// This slog's group, including itself. More than m_nSlogsForGroupBehaviour entries switches on
	/// the group variants of eating and waiting under a target, and the group anger push.
	/// </summary>
	private List<Character> m_lstSlogsInGroup = new List<Character>();
	/// <summary>
	/// Slig being followed. CalledBySlig sets it and tells the slig, and FollowSligDead clears it;
	/// the follow and slig-attack code reads it without null checks while the brain is Follow.
	/// </summary>
	public Slig m_cFollowSlig = null;

	private Timer m_cWaitTimer = TimerManager.GetTimer(false);

	private ExitState m_eExitState;

	/// <summary>
	/// Chooses a sleeping or idle start, and sets the floor that decay stops at: 0 when true,
	/// m_nWakeThreshold when false. FollowSligDead clears it.
	/// </summary>
	public bool m_bCanSleep = false;
	public SleepController m_sleepZs;
	/// <summary>
	/// Lifetimes that Start copies into m_sleepZs.
	/// </summary>
	public float m_minSLeepZLifetime;
	public float m_maxSLeepZLifetime;

	/// <summary>
	/// Registry shared by all slogs, filled in Awake and emptied in OnDestroy; grouping and the
	/// choice of which slog a slig beats both scan it.
	/// </summary>
	public static List<Slog> m_lstSlogs = new List<Slog>(32);

	/// <summary>
	/// One message reused for every bite; Kill overwrites DamageAmount for the target before
	/// sending.
	/// </summary>
	private TakeDamageMessage m_cSlogDamageMessage;
	private CharacterStateRandomiser m_characterStateRandomiser;
	/// <summary>
	/// Full-path hashes (layer, dot, state name) compared with m_cCurrentStateInfo.nameHash to tell
	/// when an animation has reached a state. If a state or layer is renamed in the animator, the
	/// comparison never matches and states waiting on it never end.
	/// </summary>
	private static int m_nIdleState = Animator.StringToHash("Base Layer.Idle");
	private static int m_nMovementState = Animator.StringToHash("Base Layer.Movement");
	private static int m_nBarkState = Animator.StringToHash("Base Layer.Bark");
	private static int m_nScratchState = Animator.StringToHash("Base Layer.Scratch");
	private static int m_nCloseMouthState = Animator.StringToHash("Base Layer.Close Mouth");
	private static int m_nTurnState = Animator.StringToHash("Base Layer.Turn");
	private static int m_nTearUpBodyState = Animator.StringToHash("Base Layer.Tear Up Body");
	private static int m_nLeapAttackState = Animator.StringToHash("Airborne.Leap Attack");
	private static int m_nJumpUpState = Animator.StringToHash("Airborne.Jump Up");
	private static int m_nFallState = Animator.StringToHash("Airborne.Fall");
	private static int m_nToFallState = Animator.StringToHash("Airborne.To Fall");
	private static int m_nLandState = Animator.StringToHash("Airborne.Land");
	private static int m_nSleepIdleState = Animator.StringToHash("Sleep.Sleep Idle");
	private static int m_nToAngryState = Animator.StringToHash("Angry.To Angry");
	private static int m_nAngryIdleState = Animator.StringToHash("Angry.Angry Idle");
	private static int m_nSkidTurnState = Animator.StringToHash("Skid.Skid Turn");
	private static int m_nSkidStopState = Animator.StringToHash("Skid.Skid Stop");
	private static int m_nDeathShotFront = Animator.StringToHash("Shot.Shot Front");
	private static int m_nDeathShotBack = Animator.StringToHash("Shot.Shot Back");
	private static int m_nDeathZapState = Animator.StringToHash("Death.Zap");
	private static int m_nDeathShrykullZapState = Animator.StringToHash("Death.Shrykull Zap");

	/// <summary>
	/// Start reads these to choose the kennel exit state and the point to teleport to.
	/// </summary>
	public bool m_bSpawnedFromKennel = false;
	public SlogKennel m_cSpawningKennel = null;
	public Vector3 m_vecSpawnPosition = Vector3.zero;
	public KennelSpawnType m_eKennelSpawnType = KennelSpawnType.None;
	private Zappable m_cZappable;

	/// <summary>
	/// When false, the next Update skips recomputing the group and sets this back to true;
	/// AddedToGroup clears it, so a slog already grouped by a mate this frame does not redo the
	/// work.
	/// </summary>
	private bool m_bRecalculateGroup = true;
	/// <summary>
	/// 29 slots, one for each AnimatorFlag name other than None and NumItems; adding a member to
	/// AnimatorFlag needs this size raised, or Awake writes past the end.
	/// </summary>
	private string[] m_astrAnimatorFlags = new string[29];
	/// <summary>
	/// World-space box for hearing: sounds, pickups, lifts and a calling slig count only when their
	/// position lies inside it. Start centres it on the spawn point.
	/// </summary>
	private Bounds m_cHearingRange;
	public Vector3 m_vecHearingExtents;
	/// <summary>
	/// Copy of the inspector extents taken in Start and passed to ResizeHearingBounds during
	/// Update.
	/// </summary>
	public Vector3 m_vecInitialHearingExtents;
	private DisturbedEventData m_sDisturbedEventData = new DisturbedEventData();
	/// <summary>
	/// Largest distance from the followed slig, not from the slog, at which TargetIsSuitable
	/// accepts a target.
	/// </summary>
	public float m_fGitImAttackTargetRange = 10f;
	public AttackTargetData m_sAttackTarget = new AttackTargetData();
	/// <summary>
	/// Set once GoToInitialPosition has snapped the slog home. It survives the turn that follows,
	/// so the next call still treats the slog as arrived.
	/// </summary>
	private bool m_bReachedInitialPosition;
	/// <summary>
	/// Gives a kennel-spawned slog a random pause of 0 to 1 s before the wall check on its way
	/// home.
	/// </summary>
	private Timer m_cKennelInitialPositionStopTimer = TimerManager.GetTimer(false);

	#endregion


	#region Private Functions

	/// <summary>
	/// Compares and hashes the state enum by its integer value, so the state dictionary does not go
	/// through the default generic comparer on each lookup.
	/// </summary>
	private class MySlogStateComparer : IEqualityComparer<JAWStateMachine.SMStates>
	{
		public static readonly MySlogStateComparer Instance = new MySlogStateComparer();

		public bool Equals(JAWStateMachine.SMStates x, JAWStateMachine.SMStates y)
		{
			return x == y;
		}

		public int GetHashCode(JAWStateMachine.SMStates obj)
		{
			return (int)obj;
		}
	}

	#endregion

	#region Initialisation

	/// <summary>
	/// Builds the eat randomisers, the hearing box, the bite message and the state table, then
	/// picks the entry state: kennel spawns exit the kennel, other slogs start chained, asleep or
	/// idle. base.Start runs last, after Init, the teleport and grounding.
	/// </summary>
	public override void Start()
	{
		bool bStart = true;
		// Eating picks among three eat animations; the group randomiser below adds the eat skid
		// turn as a fourth outcome.
		m_cEatRandomiser = new AnimationRandomiser(new List<JAWStateMachine.SMStates>()
		{
			JAWStateMachine.SMStates.SlogBrainlessEat,
			JAWStateMachine.SMStates.SlogBrainlessRipApart,
			JAWStateMachine.SMStates.SlogBrainlessShred
		},
		m_nDuplicateOutcomesAllowed);

		m_cEatSkidTurnRandomiser = new AnimationRandomiser(new List<JAWStateMachine.SMStates>()
		{
			JAWStateMachine.SMStates.SlogBrainlessEat,
			JAWStateMachine.SMStates.SlogBrainlessRipApart,
			JAWStateMachine.SMStates.SlogBrainlessShred,
			JAWStateMachine.SMStates.SlogEatSkidTurn
		},
		m_nDuplicateOutcomesAllowed);

		m_vecInitialHearingExtents = m_vecHearingExtents;
		// Bounds takes a size, so doubling the extents gives a box reaching m_vecHearingExtents in
		// each direction from the spawn point.
		m_cHearingRange = new Bounds(transform.position, m_vecHearingExtents * 2f);
		m_cSlogDamageMessage = new TakeDamageMessage(TakeDamageMessage.Types.Slog, m_cDamagePerHit.GetDifficultyValue(), 0f, transform);
		// Maps each state this slog can enter to its enter, execute and exit methods, which follow
		// in the regions below.
		Dictionary<JAWStateMachine.SMStates, JAWState> states = new Dictionary<JAWStateMachine.SMStates, JAWState>(MySlogStateComparer.Instance)
		{
			{
				JAWStateMachine.SMStates.SlogChainedSleep,
				new JAWState(new System.Action(ChainedSleepEnter), new System.Action(ChainedSleepExecute), new System.Action(ChainedSleepExit))
			},
			{
				JAWStateMachine.SMStates.SlogChainedIdle,
				new JAWState(new System.Action(ChainedIdleEnter), new System.Action(ChainedIdleExecute), new System.Action(ChainedIdleExit))
			},
			{
				JAWStateMachine.SMStates.SlogChainedAngry,
				new JAWState(new System.Action(ChainedAngryEnter), new System.Action(ChainedAngryExecute), new System.Action(ChainedAngryExit))
			},
			{
				JAWStateMachine.SMStates.SlogChainedAngryIdle,
				new JAWState(new System.Action(ChainedAngryIdleEnter), new System.Action(ChainedAngryIdleExecute), new System.Action(ChainedAngryIdleExit))
			},
			{
				JAWStateMachine.SMStates.SlogAttackRun,
				new JAWState(new System.Action(AttackRunEnter), new System.Action(AttackRunExecute), new System.Action(AttackRunExit))
			},
			{
				JAWStateMachine.SMStates.SlogAttackGetUnderTarget,
				new JAWState(new System.Action(AttackGetUnderTargetEnter), new System.Action(AttackGetUnderTargetExecute), new System.Action(AttackGetUnderTargetExit))
			},
			{
				JAWStateMachine.SMStates.SlogAttackUnderTarget,
				new JAWState(new System.Action(AttackUnderTargetEnter), new System.Action(AttackUnderTargetExecute), new System.Action(AttackUnderTargetExit))
			},
			{
				JAWStateMachine.SMStates.SlogAttackUnderTargetGroup,
				new JAWState(new System.Action(AttackUnderTargetGroupEnter), new System.Action(AttackUnderTargetGroupExecute), new System.Action(AttackUnderTargetGroupExit))
			},
			{
				JAWStateMachine.SMStates.SlogAttackLostTarget,
				new JAWState(new System.Action(AttackLostTargetEnter), new System.Action(AttackLostTargetExecute), new System.Action(AttackLostTargetExit))
			},
			{
				JAWStateMachine.SMStates.SlogExitFrontFacingKennel,
				new JAWState(new System.Action(ExitFrontFacingKennelEnter), new System.Action(ExitFrontFacingKennelExecute), new System.Action(ExitFrontFacingKennelExit))
			},
			{
				JAWStateMachine.SMStates.SlogExitSidewaysKennel,
				new JAWState(new System.Action(ExitSidewaysKennelEnter), new System.Action(ExitSidewaysKennelExecute), new System.Action(ExitSidewaysKennelExit))
			},
			{
				JAWStateMachine.SMStates.SlogAttackTargetDropDownDelay,
				new JAWState(new System.Action(AttackTargetDropDownDelayEnter), new System.Action(AttackTargetDropDownDelayExecute), new System.Action(AttackTargetDropDownDelayExit))
			},
			{
				JAWStateMachine.SMStates.SlogAttackPause,
				new JAWState(new System.Action(AttackPauseEnter), new System.Action(AttackPauseExecute), new System.Action(AttackPauseExit))
			},
			{
				JAWStateMachine.SMStates.SlogEatMoveToTarget,
				new JAWState(new System.Action(EatMoveToTargetEnter), new System.Action(EatMoveToTargetExecute), new System.Action(EatMoveToTargetExit))
			},
			{
				JAWStateMachine.SMStates.SlogEatSkidTurn,
				new JAWState(new System.Action(EatSkidTurnEnter), new System.Action(EatSkidTurnExecute), new System.Action(EatSkidTurnExit))
			},
			{
				JAWStateMachine.SMStates.SlogFollowIdle,
				new JAWState(new System.Action(FollowIdleEnter), new System.Action(FollowIdleExecute), new System.Action(FollowIdleExit))
			},
			{
				JAWStateMachine.SMStates.SlogFollowWalk,
				new JAWState(new System.Action(FollowWalkEnter), new System.Action(FollowWalkExecute), new System.Action(FollowWalkExit))
			},
			{
				JAWStateMachine.SMStates.SlogFollowRun,
				new JAWState(new System.Action(FollowRunEnter), new System.Action(FollowRunExecute), new System.Action(FollowRunExit))
			},
			{
				JAWStateMachine.SMStates.SlogFollowAttackRun,
				new JAWState(new System.Action(FollowAttackRunEnter), new System.Action(FollowAttackRunExecute), new System.Action(FollowAttackRunExit))
			},
			{
				JAWStateMachine.SMStates.SlogFollowCentreOnElevator,
				new JAWState(new System.Action(FollowCentreOnElevatorEnter), new System.Action(FollowCentreOnElevatorExecute), new System.Action(FollowCentreOnElevatorExit))
			},
			{
				JAWStateMachine.SMStates.SlogFollowRideElevator,
				new JAWState(new System.Action(FollowRideElevatorEnter), new System.Action(FollowRideElevatorExecute), new System.Action(FollowRideElevatorExit))
			},
			{
				JAWStateMachine.SMStates.SlogFollowWait,
				new JAWState(new System.Action(FollowWaitEnter), new System.Action(FollowWaitExecute), new System.Action(FollowWaitExit))
			},
			{
				JAWStateMachine.SMStates.SlogBrainlessLeap,
				new JAWState(new System.Action(BrainlessLeapEnter), new System.Action(BrainlessLeapExecute), new System.Action(BrainlessLeapExit))
			},
			{
				JAWStateMachine.SMStates.SlogBrainlessTurn,
				new JAWState(new System.Action(BrainlessTurnEnter), new System.Action(BrainlessTurnExecute), new System.Action(BrainlessTurnExit))
			},
			{
				JAWStateMachine.SMStates.SlogBrainlessWake,
				new JAWState(new System.Action(BrainlessWakeEnter), new System.Action(BrainlessWakeExecute), new System.Action(BrainlessWakeExit))
			},
			{
				JAWStateMachine.SMStates.SlogBrainlessSkidTurn,
				new JAWState(new System.Action(BrainlessSkidTurnEnter), new System.Action(BrainlessSkidTurnExecute), new System.Action(BrainlessSkidTurnExit))
			},
			{
				JAWStateMachine.SMStates.SlogBrainlessSkidStop,
				new JAWState(new System.Action(BrainlessSkidStopEnter), new System.Action(BrainlessSkidStopExecute), new System.Action(BrainlessSkidStopExit))
			},
			{
				JAWStateMachine.SMStates.SlogBrainlessBark,
				new JAWState(new System.Action(BrainlessBarkEnter), new System.Action(BrainlessBarkExecute), new System.Action(BrainlessBarkExit))
			},
			{
				JAWStateMachine.SMStates.SlogBrainlessSpecialBark,
				new JAWState(new System.Action(BrainlessSpecialBarkEnter), new System.Action(BrainlessSpecialBarkExecute), new System.Action(BrainlessSpecialBarkExit))
			},
			{
				JAWStateMachine.SMStates.SlogBrainlessGrowl,
				new JAWState(new System.Action(BrainlessGrowlEnter), new System.Action(BrainlessGrowlExecute), new System.Action(BrainlessGrowlExit))
			},
			{
				JAWStateMachine.SMStates.SlogBrainlessJumpUp,
				new JAWState(new System.Action(BrainlessJumpUpEnter), new System.Action(BrainlessJumpUpExecute), new System.Action(BrainlessJumpUpExit))
			},
			{
				JAWStateMachine.SMStates.SlogBrainlessScratch,
				new JAWState(new System.Action(BrainlessScratchEnter), new System.Action(BrainlessScratchExecute), new System.Action(BrainlessScratchExit))
			},
			{
				JAWStateMachine.SMStates.SlogBrainlessCloseMouth,
				new JAWState(new System.Action(BrainlessCloseMouthEnter), new System.Action(BrainlessCloseMouthExecute), new System.Action(BrainlessCloseMouthExit))
			},
			{
				JAWStateMachine.SMStates.SlogBrainlessEat,
				new JAWState(new System.Action(BrainlessEatEnter), new System.Action(BrainlessEatExecute), new System.Action(BrainlessEatExit))
			},
			{
				JAWStateMachine.SMStates.SlogBrainlessRipApart,
				new JAWState(new System.Action(BrainlessRipApartEnter), new System.Action(BrainlessRipApartExecute), new System.Action(BrainlessRipApartExit))
			},
			{
				JAWStateMachine.SMStates.SlogBrainlessShred,
				new JAWState(new System.Action(BrainlessShredEnter), new System.Action(BrainlessShredExecute), new System.Action(BrainlessShredExit))
			},
			{
				JAWStateMachine.SMStates.SlogBrainlessFall,
				new JAWState(new System.Action(BrainlessFallEnter), new System.Action(BrainlessFallExecute), new System.Action(BrainlessFallExit))
			},
			{
				JAWStateMachine.SMStates.SlogBrainlessLand,
				new JAWState(new System.Action(BrainlessLandEnter), new System.Action(BrainlessLandExecute), new System.Action(BrainlessLandExit))
			},
			{
				JAWStateMachine.SMStates.SlogBrainlessBeaten,
				new JAWState(new System.Action(BrainlessBeatenEnter), new System.Action(BrainlessBeatenExecute), new System.Action(BrainlessBeatenExit))
			},
			{
				JAWStateMachine.SMStates.SlogBrainlessJumpUpNoAttack,
				new JAWState(new System.Action(BrainlessJumpUpNoAttackEnter), new System.Action(BrainlessJumpUpNoAttackExecute), new System.Action(BrainlessJumpUpNoAttackExit))
			},
			{
				JAWStateMachine.SMStates.SlogBrainlessSwapSpline,
				new JAWState(new System.Action(BrainlessSwapSplineEnter), new System.Action(BrainlessSwapSplineExecute), new System.Action(BrainlessSwapSplineExit))
			},
			{
				JAWStateMachine.SMStates.SlogReturnToInitialPosition,
				new JAWState(new System.Action(ReturnToInitialPositionEnter), new System.Action(ReturnToInitialPositionExecute), new System.Action(ReturnToInitialPositionExit))
			},
			{
				JAWStateMachine.SMStates.SlogDeathShotBack,
				new JAWState(new System.Action(DeathShotBackEnter), new System.Action(DeathShotBackExecute), new System.Action(DeathShotBackExit))
			},
			{
				JAWStateMachine.SMStates.SlogDeathShotFront,
				new JAWState(new System.Action(DeathShotFrontEnter), new System.Action(DeathShotFrontExecute), new System.Action(DeathShotFrontExit))
			},
			{
				JAWStateMachine.SMStates.SlogDeathExplosion,
				new JAWState(new System.Action(DeathExplosionEnter), new System.Action(DeathExplosionExecute), new System.Action(DeathExplosionExit))
			},
			{
				JAWStateMachine.SMStates.SlogDeathZap,
				new JAWState(new System.Action(DeathZapEnter), new System.Action(DeathZapExecute), new System.Action(DeathZapExit))
			},
			{
				JAWStateMachine.SMStates.SlogDeathZapGib,
				new JAWState(new System.Action(DeathZapGibEnter), new System.Action(DeathZapGibExecute), new System.Action(DeathZapGibExit))
			},
			{
				JAWStateMachine.SMStates.SlogDeathShrykull,
				new JAWState(new System.Action(DeathShrykullEnter), new System.Action(DeathShrykullExecute), new System.Action(DeathShrykullExit))
			},
			{
				JAWStateMachine.SMStates.SlogDeathShrykullGib,
				new JAWState(new System.Action(DeathShrykullGibEnter), new System.Action(DeathShrykullGibExecute), new System.Action(DeathShrykullGibExit))
			}
		};
		if (m_bSpawnedFromKennel)
		{
			switch (m_eKennelSpawnType)
			{
				case KennelSpawnType.FrontFacing:
				{
					Init(states, JAWStateMachine.SMStates.SlogExitFrontFacingKennel, Character.Types.Slog, m_fCapsuleOffset, bStart);
					// With Abe as player the slog appears at the kennel itself; with any other
					// player it appears at the kennel's back-spline spawn point, keeping the
					// kennel's rotation.
					if (App.Player != null && App.Player is Abe)
					{
						Teleport(m_cSpawningKennel.transform, true, true, true);
					}
					else
					{
						Teleport(m_cSpawningKennel.m_vecBackSplineSpawnPosition, m_cSpawningKennel.transform.rotation, true, true, true);
					}
					Ground();
					break;
				}
				case KennelSpawnType.LeftFacing:
				case KennelSpawnType.RightFacing:
				{
					Init(states, JAWStateMachine.SMStates.SlogExitSidewaysKennel, Character.Types.Slog, m_fCapsuleOffset, bStart);
					Teleport(m_cSpawningKennel.transform, true, true, true);
					Ground();
					break;
				}
			}
		}
		else
		{
			// For an idle start, anger is set to m_nWakeThreshold. When the bark threshold lies
			// above that value, GoToChained maps it back to idle.
			bool bSleep = m_bCanSleep;
			if (!bSleep)
			{
				if (m_bCanDecay)
				{
					m_nAnger = m_nWakeThreshold;
				}
				Init(states, JAWStateMachine.SMStates.SlogChainedIdle, Character.Types.Slog, m_fCapsuleOffset, bStart);
				Ground();
			}
			else if (bSleep == true)
			{
				if (m_bCanDecay)
				{
					m_nAnger = 0;
				}
				Init(states, JAWStateMachine.SMStates.SlogChainedSleep, Character.Types.Slog, m_fCapsuleOffset, bStart);
				// Crossfade with zero blend time, so a sleeping slog shows the sleep pose from its
				// first frame.
				Animator.CrossFade(m_nSleepIdleState, 0f);
				Ground();
			}
		}
		m_sleepZs.m_minLifetime = m_minSLeepZLifetime;
		m_sleepZs.m_maxLifetime = m_maxSLeepZLifetime;

		m_cZappable = GetComponent<Zappable>();

		base.Start();
	}
	/// <summary>
	/// Registers the slog and fills m_astrAnimatorFlags in enum order, skipping None and NumItems,
	/// so index 0 holds tIdle and index 28 holds tBeaten.
	/// </summary>
	public override void Awake()
	{
		m_lstSlogs.Add(this);
		int i = 0;
		foreach (string text in System.Enum.GetNames(typeof(AnimatorFlag)))
		{
			if (text != AnimatorFlag.None.ToString() && text != AnimatorFlag.NumItems.ToString())
			{
				m_astrAnimatorFlags[i] = text;
				i++;
			}
		}
		m_characterStateRandomiser = GetComponent<CharacterStateRandomiser>();
		base.Awake();
	}

	#endregion


	#region Public Functions

	/// <summary>
	/// Unparents the child named Shrykull External Target before the slog goes, so that object
	/// stays in the scene instead of being destroyed with its parent.
	/// </summary>
	public override void OnDestroy()
	{
		m_lstSlogs.Remove(this);
		Transform findExternalTarget = transform.FindChild("Shrykull External Target");
		if (findExternalTarget)
		{
			findExternalTarget.parent = null;
		}
		base.OnDestroy();
	}

	/// <summary>
	/// Two seconds plus one hundredth of the RNG.Generate result, freshly drawn on every read.
	/// </summary>
	private float CloseMouthTimeout
	{
		get
		{
			return ((float)RNG.Generate() / 100f) + 2f;
		}
	}

	/// <summary>
	/// Four seconds plus one hundredth of the RNG.Generate result, freshly drawn on every read.
	/// </summary>
	private float ScratchTimeout
	{
		get
		{
			return ((float)RNG.Generate() / 100f) + 4f;
		}
	}

	/// <summary>
	/// Sets the bite's damage from the target's type, then sends it. Abe gets the per-hit value
	/// when WillSurviveHit is true and 100 otherwise, unless he is roll-boosting or hoisting or
	/// m_bWillHangAbove is set. In those cases, and for any target other than Abe, a mudokon slave
	/// or a slig, the amount from the previous bite is sent unchanged. Mudokon slaves and sligs get
	/// 100.
	/// </summary>
	public void Kill(Transform cKillTarget)
	{
		if (cKillTarget.GetComponent<Abe>() != null)
		{
			if (App.abe.m_eCurrentState != JAWStateMachine.SMStates.AbeRollBoost &&
				App.abe.m_eCurrentState != JAWStateMachine.SMStates.AbeHoist &&
				!App.abe.m_bWillHangAbove)
			{
				if (App.abe.WillSurviveHit(transform))
				{
					m_cSlogDamageMessage.DamageAmount = m_cDamagePerHit.GetDifficultyValue();
				}
				else
				{
					m_cSlogDamageMessage.DamageAmount = 100;
				}
			}
		}
		else if (cKillTarget.GetComponent<MudokonSlave>() != null ||
			cKillTarget.GetComponent<Slig>() != null)
		{
			m_cSlogDamageMessage.DamageAmount = 100;
		}
		Messenger.SendMessage(m_cSlogDamageMessage, cKillTarget);
	}

	/// <summary>
	/// When this slog is on Abe's spline, whatever cTarget is, the target must be approaching and
	/// the along-spline gap must be under fRange: positions 12.0 and 10.0 give 2.0 &lt; 2.683, so
	/// true. Off Abe's spline it uses the straight-line distance with heights levelled, checked
	/// with &lt;=, and does not check approach.
	/// </summary>
	private bool ApproachingAndWithinRangeOfAbe(Transform cTarget, float fRange)
	{
		if (SmartSplineController.BezierSplineGO == App.abe.SmartSplineController.BezierSplineGO)
		{
			if (IsApproaching(cTarget))
			{
				Character cTargetCharacter = cTarget.GetComponent<Character>();
				float fDistance = Mathf.Abs(SmartSplineController.m_position.DistanceFromStart - cTargetCharacter.SmartSplineController.m_position.DistanceFromStart);
				if (fDistance < fRange)
				{
					return true;
				}
			}
		}
		else
		{
			Vector3 vecTarget = cTarget.transform.position;
			vecTarget.y = transform.position.y;
			if (Vector3.Distance(transform.position, vecTarget) <= fRange)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Ignored once dead. Health drops by the message amount; at 0 or below the trophy check runs
	/// and the slog can no longer kill. Any hit while alive unlinks the slig's m_cFollowingSlog,
	/// though m_cFollowSlig itself is kept. The damage type then picks the death state; sling shots
	/// and depossession change no state.
	/// </summary>
	public void TakeDamageInterface(TakeDamageMessage cTakeDamageMessage)
	{
		if (!Dead)
		{
			m_nHealth -= cTakeDamageMessage.DamageAmount;
			if (m_nHealth <= 0)
			{
				App.getInstance().CheckALongHardSlogTrophy();
				CanKill = false;
			}
			if (m_cFollowSlig != null)
			{
				m_cFollowSlig.m_cFollowingSlog = null;
			}
			switch (cTakeDamageMessage.Type)
			{
				case TakeDamageMessage.Types.SlingShot:
				{
					break;
				}
				case TakeDamageMessage.Types.Depossession:
				{
					break;
				}
				case TakeDamageMessage.Types.Shot:
				{
					// Facing the shooter plays the front death, otherwise the back one; blood
					// splatters from the sender either way.
					if (IsFacing(cTakeDamageMessage.Sender))
					{
						ReInitStateMachine(JAWStateMachine.SMStates.SlogDeathShotFront);
					}
					else
					{
						ReInitStateMachine(JAWStateMachine.SMStates.SlogDeathShotBack);
					}
					GenerateBloodSplatter(cTakeDamageMessage.Sender);
					break;
				}
				case TakeDamageMessage.Types.SwingingRock:
				{
					ToRagdoll();
					break;
				}
				case TakeDamageMessage.Types.Explosion:
				case TakeDamageMessage.Types.Grinder:
				case TakeDamageMessage.Types.UnderfloorMeatGrinder:
				{
					ReInitStateMachine(JAWStateMachine.SMStates.SlogDeathExplosion);
					break;
				}
				case TakeDamageMessage.Types.Zap:
				{
					// The zap position is set from the sender before the state machine restarts,
					// so it is already in place when the zap state begins.
					SetDeathZapPosition(cTakeDamageMessage.Sender, false);
					ReInitStateMachine(JAWStateMachine.SMStates.SlogDeathZap);
					break;
				}
				case TakeDamageMessage.Types.Shrykull:
				{
					ReInitStateMachine(JAWStateMachine.SMStates.SlogDeathShrykull);
					break;
				}
				// No death state is entered here; the slog is only flagged to deactivate once it
				// is off screen.
				case TakeDamageMessage.Types.DeathPlane:
				{
					m_bDeactivateWhenOffScreen = true;
					m_bDiedFromDeathPlane = true;
					break;
				}
				case TakeDamageMessage.Types.FallingMeat:
				{
					ToRagdoll();
					break;
				}
			}
		}
	}

	/// <summary>
	/// Spawns the ragdoll at most once, only while dead and only when none exists yet; after a
	/// successful spawn the slog itself is set inactive.
	/// </summary>
	protected override void SpawnRagdoll()
	{
		if (Dead && m_instantiatedRagdoll == null)
		{
			base.SpawnRagdoll();
			if (m_instantiatedRagdoll != null)
			{
				Active = false;
			}
		}
	}

	/// <summary>
	/// A zap on the ragdoll reactivates the slog and restarts it in SlogDeathZap before the base
	/// handling runs.
	/// </summary>
	public override void RagdollZapped(Transform cZapPosition)
	{
		Active = true;
		ReInitStateMachine(JAWStateMachine.SMStates.SlogDeathZap);
		base.RagdollZapped(cZapPosition);
	}

	/// <summary>
	/// Picks, among slogs the slig is facing (including this one), the one nearest the slig. Of two
	/// at an equal distance, the first in the list counts as nearer. If the slig faces no slog at
	/// all, Values[0] throws.
	/// </summary>
	private bool ClosestToBeatingSlig(Slig cSlig)
	{
		List<Slog> lstThrobbableSlogs = new List<Slog>();
		for (int i = 0; i < m_lstSlogs.Count; i++)
		{
			if (cSlig.IsFacing(m_lstSlogs[i].transform))
			{
				lstThrobbableSlogs.Add(m_lstSlogs[i]);
			}
		}
		SortedList<float, Slog> lstOrdered = new SortedList<float, Slog>();
		for (int i = 0; i < lstThrobbableSlogs.Count; i++)
		{
			float fDistance = Vector3.Distance(lstThrobbableSlogs[i].transform.position, cSlig.transform.position);
			// SortedList.Add throws on a duplicate key, so an equal distance is nudged up until it is free.
			while (lstOrdered.ContainsKey(fDistance))
			{
				// Example: two slogs both 3.0 from the slig; the first keeps key 3.0, the second
				// becomes 3.00001 and sorts just after it.
				fDistance += 0.00001f;
			}
			lstOrdered.Add(fDistance, lstThrobbableSlogs[i]);
		}
		if (lstOrdered.Values[0] == this)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only the slog nearest the beating slig reacts. A following slog plays the beaten state and
	/// goes back to following. A chained one plays it, gains beat anger and returns through
	/// GoToChained, where the extra anger may wake it or make it angry. Slogs with any other brain
	/// ignore the beating.
	/// </summary>
	public void Beaten(Slig cBeatenSlig)
	{
		if (ClosestToBeatingSlig(cBeatenSlig))
		{
			if (m_eBrain == SlogBrain.Follow)
			{
				m_eExitState = ExitState.GoToFollow;
			}
			switch (m_eBrain)
			{
				case SlogBrain.Follow:
				{
					ReInitStateMachine(JAWStateMachine.SMStates.SlogBrainlessBeaten);
					m_eExitState = ExitState.GoToFollow;
					break;
				}
				case SlogBrain.Chained:
				{
					ReInitStateMachine(JAWStateMachine.SMStates.SlogBrainlessBeaten);
					AddAnger(m_cBeatAnger.GetDifficultyValue());
					m_eExitState = ExitState.GoToChained;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Writes false to every flag name, so a flag raised by an earlier state is lowered before the
	/// next one is raised.
	/// </summary>
	private void ClearAnimatorFlags()
	{
		for (int i = 0; i < m_astrAnimatorFlags.Length; i++)
		{
			m_cAnimator.SetBool(m_astrAnimatorFlags[i], false);
		}
	}

	/// <summary>
	/// Every flag change goes through here: all flags are cleared first, then only the named
	/// trigger is raised; None just clears.
	/// </summary>
	private void SetAnimatorFlag(AnimatorFlag eAnimatorFlag)
	{
		ClearAnimatorFlags();
		if (eAnimatorFlag != AnimatorFlag.None)
		{
			m_cAnimator.SetTrigger(eAnimatorFlag.ToString());
		}
	}

	/// <summary>
	/// Returns an empty struct (null target, range None) unless the event is active and one of its
	/// senders is Abe standing inside the hearing box; all other senders are ignored.
	/// </summary>
	private DisturbedEventData EventHeard(EventEar.Event eEventEarEvent)
	{
		DisturbedEventData sDisturbedEventData = new DisturbedEventData();
		EventEar cEventEar = EventEar.GetInstance();
		if (cEventEar.CheckEvent(eEventEarEvent))
		{
			List<Transform> lstEventTransforms = cEventEar.GetEventSenders(eEventEarEvent);
			Abe cAbe = App.getInstance().m_Abe;
			foreach (Transform cEventTransform in lstEventTransforms)
			{
				if (cEventTransform == cAbe.transform)
				{
					if (m_cHearingRange.Contains(cAbe.transform.position))
					{
						sDisturbedEventData.cTarget = cAbe.transform;
						sDisturbedEventData.eEvent = eEventEarEvent;
						sDisturbedEventData.eEventHeardRange = EventHeardRange.Hearing;
					}
				}
			}
		}
		return sDisturbedEventData;
	}

	/// <summary>
	/// Counts any noise whose sender has a PickUp component and lies inside the hearing box. The
	/// disturbance is recorded against Abe, not the pickup, so the slog turns toward him and chases
	/// him.
	/// </summary>
	private bool DisturbedByPickUp()
	{
		EventEar cEventEar = EventEar.GetInstance();
		if (cEventEar.CheckEvent(EventEar.Event.Noise))
		{
			List<Transform> lstEventTransforms = cEventEar.GetEventSenders(EventEar.Event.Noise);
			foreach (Transform cEventTransform in lstEventTransforms)
			{
				if (cEventTransform != null && cEventTransform.GetComponent<PickUp>() != null)
				{
					if (m_cHearingRange.Contains(cEventTransform.position))
					{
						m_sDisturbedEventData.cTarget = App.abe.transform;
						m_sDisturbedEventData.eEvent = EventEar.Event.Noise;
						m_sDisturbedEventData.eEventHeardRange = EventHeardRange.Hearing;
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Set by HitByPickUp and consumed by the next UpdateAnger, which then skips the pickup-noise
	/// check for that frame.
	/// </summary>
	private bool m_bHitByPickUp;
	/// <summary>
	/// Only records the hit and aims the slog at Abe. The anger itself is added later in
	/// UpdateAnger, which Update runs only while the brain is Chained, or Attack with a target set.
	/// </summary>
	public void HitByPickUp()
	{
		m_bHitByPickUp = true;
		m_sDisturbedEventData.cTarget = App.abe.transform;
		m_sDisturbedEventData.eEvent = EventEar.Event.None;
		m_sDisturbedEventData.eEventHeardRange = EventHeardRange.None;
	}

	/// <summary>
	/// Same test as the overload above, but also returns the pickup that was heard so the caller
	/// can check whether the slog faces it. The out value is null when no pickup lies in range,
	/// even if one was heard outside the box.
	/// </summary>
	private bool DisturbedByPickUp(out Transform cPickUpTransform)
	{
		EventEar cEventEar = EventEar.GetInstance();
		if (cEventEar.CheckEvent(EventEar.Event.Noise))
		{
			List<Transform> lstEventTransforms = cEventEar.GetEventSenders(EventEar.Event.Noise);
			foreach (Transform cEventTransform in lstEventTransforms)
			{
				if (cEventTransform != null && cEventTransform.GetComponent<PickUp>() != null)
				{
					cPickUpTransform = cEventTransform;
					if (m_cHearingRange.Contains(cEventTransform.position))
					{
						m_sDisturbedEventData.cTarget = App.abe.transform;
						m_sDisturbedEventData.eEvent = EventEar.Event.Noise;
						m_sDisturbedEventData.eEventHeardRange = EventHeardRange.Hearing;
						return true;
					}
				}
			}
		}
		cPickUpTransform = null;
		return false;
	}

	/// <summary>
	/// True when an elevator has entered a station inside the hearing box; m_sDisturbedEventData is
	/// left untouched.
	/// </summary>
	private bool DisturbedByLift()
	{
		EventEar cEventEar = EventEar.GetInstance();
		if (cEventEar.CheckEvent(EventEar.Event.ElevatorEnteredStation))
		{
			List<Transform> lstEventTransforms = cEventEar.GetEventSenders(EventEar.Event.ElevatorEnteredStation);
			for (int i = 0; i < lstEventTransforms.Count; i++)
			{
				if (m_cHearingRange.Contains(lstEventTransforms[i].position))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Checks speaking, lever, chanting, noise and suspicious noise in that order and stops at the
	/// first one heard, so a frame raises anger for at most one of them. Nothing counts while Abe
	/// is respawning.
	/// </summary>
	private bool DisturbedBySound()
	{
		Abe cAbe = App.getInstance().m_Abe;
		if (!cAbe.m_bRespawning)
		{
			DisturbedEventData sDisturbedSpeakingEvent = EventHeard(EventEar.Event.Speaking);
			if (ProcessDisturbedBySoundEvent(sDisturbedSpeakingEvent))
			{
				return true;
			}

			DisturbedEventData sDisturbedLeverPulledEvent = EventHeard(EventEar.Event.LeverPulled);
			if (ProcessDisturbedBySoundEvent(sDisturbedLeverPulledEvent))
			{
				return true;
			}

			DisturbedEventData sDisturbedAbeChantingEvent = EventHeard(EventEar.Event.AbeChanting);
			if (ProcessDisturbedBySoundEvent(sDisturbedAbeChantingEvent))
			{
				return true;
			}

			DisturbedEventData sDisturbedNoiseEvent = EventHeard(EventEar.Event.Noise);
			if (ProcessDisturbedBySoundEvent(sDisturbedNoiseEvent))
			{
				return true;
			}

			DisturbedEventData sDisturbedSuspiciousNoiseEvent = EventHeard(EventEar.Event.SuspiciousNoise);
			if (ProcessDisturbedBySoundEvent(sDisturbedSuspiciousNoiseEvent))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Keeps the event as the current disturbance only when it has a target and was heard within
	/// hearing range.
	/// </summary>
	private bool ProcessDisturbedBySoundEvent(DisturbedEventData sDisturbedBySoundEvent)
	{
		if (sDisturbedBySoundEvent.cTarget != null && sDisturbedBySoundEvent.eEventHeardRange == EventHeardRange.Hearing)
		{
			m_sDisturbedEventData = sDisturbedBySoundEvent;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Binds this slog to a slig that spoke the here-boy word, provided that slig has no slog yet
	/// and stands inside the hearing box. The slig is told through SlogFollowing, so a second slog
	/// hearing the same word afterwards finds the slig taken.
	/// </summary>
	private bool CalledBySlig()
	{
		Ear2.WordSpokenData sCalledBySlig = Ear2.GetInstance().CheckWord(Ear2.Word.SligHereBoy);
		if (sCalledBySlig.cSender != null && sCalledBySlig.cSender.GetComponent<Slig>().m_cFollowingSlog == null)
		{
			if (m_cHearingRange.Contains(sCalledBySlig.cSender.transform.position))
			{
				m_cFollowSlig = sCalledBySlig.cSender.GetComponent<Slig>();
				m_cFollowSlig.SlogFollowing(this);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when the followed slig speaks the here-boy word again; FollowAttackRun uses this to
	/// break off an ordered attack.
	/// </summary>
	private bool CalledBackBySlig()
	{
		if (Ear2.GetInstance().CheckWordFromTarget(Ear2.Word.SligHereBoy, m_cFollowSlig.transform))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Called when the followed slig dies. The slog forgets it, can no longer fall asleep,
	/// re-searches its spline, takes Abe as its target and restarts in its chained states at once
	/// through ReInitStateMachine.
	/// </summary>
	public void FollowSligDead()
	{
		if (!Dead)
		{
			m_cFollowSlig = null;
			if (m_bCanSleep)
			{
				m_bCanSleep = false;
			}
			SmartSplineController.Search(false, true, true);
			m_sDisturbedEventData.cTarget = App.abe.transform;
			m_sDisturbedEventData.eEvent = EventEar.Event.None;
			m_sDisturbedEventData.eEventHeardRange = EventHeardRange.None;
			GoToChained(true);
		}
	}

	private bool FollowSligRidingElevator()
	{
		if (m_cFollowSlig.RidingElevator())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True only when the word came from the slig this slog follows, so another slig's order is
	/// ignored.
	/// </summary>
	private bool AttackCallBySlig()
	{
		Ear2.WordSpokenData sCalledBySlig = Ear2.GetInstance().CheckWord(Ear2.Word.SligGitIm);
		if (sCalledBySlig.cSender != null && sCalledBySlig.cSender == m_cFollowSlig.transform)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sligs on screen come first, in the order returned, skipping the slog's own slig. After that,
	/// mudokons are tried nearest first; of two at an equal distance, the first found goes first. When
	/// a slig is chosen, this slog is removed from its ignore-damage list so that the bite can hurt
	/// it.
	/// </summary>
	private bool FindAttackTarget()
	{
		List<Transform> listForSlig = TransformUtilities.TransformsOfTypeOnScreen(typeof(Slig), App.getInstance().m_AbeCam.cCamera);
		foreach (Transform cTargetTransform in listForSlig)
		{
			if (cTargetTransform != m_cFollowSlig.transform && TargetIsSuitable(cTargetTransform))
			{
				cTargetTransform.GetComponent<Slig>().m_lstIgnoreDamageFrom.Remove(transform);
				m_sAttackTarget.cTarget = cTargetTransform;
				return true;
			}
		}
		List<Transform> listForMudokons = TransformUtilities.TransformsOfTypeOnScreen(typeof(MudokonSlave), App.getInstance().m_AbeCam.cCamera);
		// Ordered by squared distance, which keeps the nearest-first order of the distance itself.
		SortedList<float, Transform> lstOrdered = TransformUtilities.SortBySqrMagnitude(transform, listForMudokons);
		foreach (KeyValuePair<float, Transform> sKeyValuePair in lstOrdered)
		{
			if (TargetIsSuitable(sKeyValuePair.Value))
			{
				m_sAttackTarget.cTarget = sKeyValuePair.Value;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A target must be alive, on this slog's layer and floor, with no wall reported by
	/// CheckForWall, and within m_fGitImAttackTargetRange of the followed slig.
	/// </summary>
	private bool TargetIsSuitable(Transform cTarget)
	{
		if (!cTarget.GetComponent<Character>().Dead &&
			OnSameLayer(cTarget) &&
			TargetOnSameFloor(cTarget.GetComponent<Character>()) &&
			!CheckForWall(cTarget, 1f) &&
			Vector3.Distance(m_cFollowSlig.transform.position, cTarget.position) <= m_fGitImAttackTargetRange)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Turns the recorded sound into anger. Noise and chanting add their values at most once per
	/// timer period, and speaking adds every time it is heard. A lever pull sets anger straight to
	/// the attack threshold plus the noise value, e.g. 60 + 10 = 70, which is above the threshold
	/// whenever the noise value is positive.
	/// </summary>
	private void ProcessSoundAngerEvent()
	{
		switch (m_sDisturbedEventData.eEvent)
		{
			case EventEar.Event.Noise:
			case EventEar.Event.SuspiciousNoise:
			{
				if (m_cNoiseAngerIncreaseTimer.State == Timer.TimerState.Off ||
					m_cNoiseAngerIncreaseTimer.State == Timer.TimerState.Expired)
				{
					AddAnger(m_cNoiseAnger.GetDifficultyValue());
					m_cNoiseAngerIncreaseTimer.Stop();
					m_cNoiseAngerIncreaseTimer.Start(m_fNoiseAngerIncreaseDuration);
				}
				break;
			}
			case EventEar.Event.AbeChanting:
			{
				if (m_cChantAngerIncreaseTimer.State == Timer.TimerState.Off ||
					m_cChantAngerIncreaseTimer.State == Timer.TimerState.Expired)
				{
					AddAnger(m_cChantAnger.GetDifficultyValue());
					m_cChantAngerIncreaseTimer.Stop();
					m_cChantAngerIncreaseTimer.Start(m_fChantAngerIncreaseDuration);
				}
				break;
			}
			case EventEar.Event.Speaking:
			{
				AddAnger(m_cSpeakAnger.GetDifficultyValue());
				break;
			}
			case EventEar.Event.LeverPulled:
			{
				m_nAnger = m_nAttackThreshold + m_cNoiseAnger.GetDifficultyValue();
				break;
			}
		}
	}

	/// <summary>
	/// Decays anger by one point per m_fAngerDecayDuration. The first call only starts the timer;
	/// each call after an expiry restarts it and removes a point. Slogs that can sleep stop at 0,
	/// others at m_nWakeThreshold. With threshold 20, anger 23 and a 1 s period, anger reaches 20
	/// about three seconds after the timer first starts, then stays there.
	/// </summary>
	private void RemoveAnger()
	{
		if (m_cAngerDecayTimer.State == Timer.TimerState.Off)
		{
			m_cAngerDecayTimer.Start(m_fAngerDecayDuration);
		}
		else if (m_cAngerDecayTimer.State == Timer.TimerState.Expired)
		{
			m_cAngerDecayTimer.Stop();
			m_cAngerDecayTimer.Start(m_fAngerDecayDuration);
			m_nAnger--;
			if (m_bCanSleep)
			{
				if (m_nAnger < 0)
				{
					m_nAnger = 0;
				}
			}
			else if (m_nAnger < m_nWakeThreshold)
			{
				m_nAnger = m_nWakeThreshold;
			}
		}
	}

	/// <summary>
	/// Any explosion event counts while the slog is on screen, with no distance check; the
	/// disturbance is recorded against Abe.
	/// </summary>
	private bool DisturbedByExplosion()
	{
		if (IsCharacterControllerOnScreen)
		{
			if (EventEar.GetInstance().CheckEvent(EventEar.Event.Explosion))
			{
				m_sDisturbedEventData.cTarget = App.abe.transform;
				m_sDisturbedEventData.eEvent = EventEar.Event.None;
				m_sDisturbedEventData.eEventHeardRange = EventHeardRange.Hearing;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Measures the along-spline gap to Abe; a sleeping slog ignores an Abe who is sneaking. Within
	/// m_fProximityRange, Abe counts when on the same floor or hanging from the floor above. The
	/// out value is Infinity whenever false is returned.
	/// </summary>
	private bool DisturbedByProximity(out float fProximityDistance)
	{
		Abe cAbe = App.getInstance().m_Abe;
		if (!cAbe.m_bRespawning)
		{
			if (m_eState != States.Sleep ||
				!App.abe.IsSneaking)
			{
				fProximityDistance = Mathf.Abs(SmartSplineController.m_position.DistanceFromStart - cAbe.SmartSplineController.m_position.DistanceFromStart);
				if (fProximityDistance <= m_fProximityRange)
				{
					TargetFloor eTargetFloor = TargetFloorDifference(App.abe);
					if (eTargetFloor == TargetFloor.TARGET_FLOOR_SAME ||
						(eTargetFloor == TargetFloor.TARGET_FLOOR_ABOVE &&
						App.abe.State == States.Hang))
					{
						m_sDisturbedEventData.cTarget = cAbe.transform;
						m_sDisturbedEventData.eEvent = EventEar.Event.None;
						m_sDisturbedEventData.eEventHeardRange = EventHeardRange.Proximity;
						return true;
					}
				}
			}
		}
		fProximityDistance = Mathf.Infinity;
		return false;
	}

	/// <summary>
	/// A kennel slog starts at full anger, aimed at the player whoever that is, and re-searches its
	/// spline from the spawn point.
	/// </summary>
	public void SetAttackFromKennel()
	{
		m_nAnger = 100;
		m_bCanDecay = false;
		m_sDisturbedEventData.cTarget = App.Player.transform;
		m_sDisturbedEventData.eEvent = EventEar.Event.None;
		m_sDisturbedEventData.eEventHeardRange = EventHeardRange.None;
		SmartSplineController.Search();
	}

	/// <summary>
	/// Raises anger from every source in one pass. An awake slog on Abe's spline within
	/// m_fInstantAttackRange jumps to 100, attacks at once and skips the rest. Otherwise sound,
	/// explosion, lift and pickup each add their amount, and proximity adds at its timer's pace
	/// while awake. An attacking slog in a group also pushes group anger to its mates.
	/// </summary>
	private void UpdateAnger()
	{
		if (IsActiveInGameplay())
		{
			if (SmartSplineController.BezierSplineGO == App.abe.SmartSplineController.BezierSplineGO)
			{
				if (m_eState != States.Sleep &&
					Mathf.Abs(SmartSplineController.m_position.DistanceFromStart - App.abe.SmartSplineController.m_position.DistanceFromStart) <= m_fInstantAttackRange)
				{
					AddAnger(100);
					m_sDisturbedEventData.cTarget = App.abe.transform;
					m_sDisturbedEventData.eEvent = EventEar.Event.None;
					m_sDisturbedEventData.eEventHeardRange = EventHeardRange.Proximity;
					if (m_eBrain != SlogBrain.Attack)
					{
						GoToAttack();
					}
					return;
				}
			}

			if (DisturbedBySound())
			{
				ProcessSoundAngerEvent();
			}

			if (DisturbedByExplosion())
			{
				AddAnger(m_cExplosionAnger.GetDifficultyValue());
			}

			if (DisturbedByLift())
			{
				AddAnger(m_cLiftAnger.GetDifficultyValue());
			}
			// A direct hit takes precedence over heard pickup noise: the hit adds collision anger,
			// and the noise check is skipped this frame.
			if (m_bHitByPickUp)
			{
				m_bHitByPickUp = false;
				AddAnger(m_cPickUpCollisionAnger.GetDifficultyValue());
			}
			else if (DisturbedByPickUp())
			{
				AddAnger(m_cPickupAnger.GetDifficultyValue());
			}

			if (m_eState != States.Sleep)
			{
				if (m_cProximityAngerIncreaseTimer.State == Timer.TimerState.Off ||
					m_cProximityAngerIncreaseTimer.State == Timer.TimerState.Expired)
				{
					float fDistance = 0f;
					if (DisturbedByProximity(out fDistance))
					{
						AddAnger(m_cProximityAnger.GetDifficultyValue());
						m_cProximityAngerIncreaseTimer.Start(m_fProximityAngerIncreaseDuration);
					}
				}
			}

			if (m_eBrain == SlogBrain.Attack)
			{
				if (m_lstSlogsInGroup.Count > m_nSlogsForGroupBehaviour)
				{
					if (m_cSlogGroupAngerIncreaseTimer.State == Timer.TimerState.Off ||
						m_cSlogGroupAngerIncreaseTimer.State == Timer.TimerState.Expired)
					{
						for (int i = 0; i < m_lstSlogsInGroup.Count; i++)
						{
							if (m_lstSlogsInGroup[i] != this)
							{
								// AddSlogGroupAnger adds only while the receiving slog is
								// attacking too, so chained mates are not stirred this way.
								m_lstSlogsInGroup[i].GetComponent<Slog>().AddSlogGroupAnger(m_cSlogGroupAnger.GetDifficultyValue());
							}
						}
						m_cSlogGroupAngerIncreaseTimer.Stop();
						m_cSlogGroupAngerIncreaseTimer.Start(m_fSlogGroupAngerIncreaseDuration);
					}
				}
			}
		}
	}

	private void AddSlogGroupAnger(int nAngerToAdd)
	{
		if (m_eBrain == SlogBrain.Attack)
		{
			AddAnger(nAngerToAdd);
		}
	}

	private void AddAnger(int nAngerToAdd)
	{
		m_nAnger += nAngerToAdd;
		if (m_nAnger > 100)
		{
			m_nAnger = 100;
		}
	}

	/// <summary>
	/// Sends an attacker that gave up back home and settles it there. A kennel slog first waits a
	/// random 0 to 1 s; if a wall then lies toward its initial spline point, it settles where it
	/// stands. Otherwise a slog that is home, or arrived earlier, snaps to the exact spot and turns
	/// to its initial direction, then sleeps with anger 0 or idles at the wake threshold. A slog
	/// still away turns toward home or walks there.
	/// </summary>
	private void GoToInitialPosition()
	{
		if (m_bSpawnedFromKennel)
		{
			if (m_cKennelInitialPositionStopTimer.State == Timer.TimerState.Off)
			{
				// While this timer is Off or running, the code falls through to the normal homing
				// below; only an expiry runs the wall test.
				m_cKennelInitialPositionStopTimer.Start(Random.Range(0f, 1f));
			}
			else if (m_cKennelInitialPositionStopTimer.State == Timer.TimerState.Expired)
			{
				m_cKennelInitialPositionStopTimer.Stop();
				Vector3 vecSpawningSplineInitialPosition = m_cInitialSpline.CalculatePoint(m_cInitialSplinePosition.T);
				if (CheckForWall(vecSpawningSplineInitialPosition, 1f))
				{
					if (m_bCanSleep)
					{
						SetState(JAWStateMachine.SMStates.SlogChainedSleep);
						m_nAnger = 0;
					}
					else
					{
						SetState(JAWStateMachine.SMStates.SlogChainedIdle);
						m_nAnger = m_nWakeThreshold;
					}
					return;
				}
			}
		}

		// While the brain is Return this test is skipped, and arrival then depends on
		// m_bAtInitialPosition alone.
		if (m_eBrain != SlogBrain.Return && RemainedAtInitialPosition())
		{
			m_bAtInitialPosition = true;
		}

		if (m_bAtInitialPosition || m_bReachedInitialPosition)
		{
			ForceToInitialPosition();
			m_bReachedInitialPosition = true;
			if (FacingInitialDirection())
			{
				m_bReachedInitialPosition = false;
				if (m_bCanSleep)
				{
					SetState(JAWStateMachine.SMStates.SlogChainedSleep);
					m_nAnger = 0;
				}
				else
				{
					SetState(JAWStateMachine.SMStates.SlogChainedIdle);
					m_nAnger = m_nWakeThreshold;
				}
			}
			else
			{
				SetState(JAWStateMachine.SMStates.SlogBrainlessTurn);
				m_eExitState = ExitState.GoToInitialPosition;
			}
		}
		else
		{
			if (IsFacing(InitialPosition))
			{
				SetState(JAWStateMachine.SMStates.SlogReturnToInitialPosition);
			}
			else
			{
				SetState(JAWStateMachine.SMStates.SlogBrainlessTurn);
				m_eExitState = ExitState.GoToInitialPosition;
			}
		}
	}

	/// <summary>
	/// Maps anger to a chained state: below wake it sleeps, below bark it idles, otherwise it is
	/// angry, or angry-idle while that timer runs. With wake 20 and bark 50, anger 10 sleeps, 30
	/// idles and 70 is angry. bReinit restarts the machine through ReInitStateMachine instead of
	/// using SetState.
	/// </summary>
	private void GoToChained(bool bReinit = false)
	{
		if (m_nAnger < m_nWakeThreshold)
		{
			if (!bReinit)
			{
				SetState(JAWStateMachine.SMStates.SlogChainedSleep, false, false);
			}
			else
			{
				ReInitStateMachine(JAWStateMachine.SMStates.SlogChainedSleep);
			}
		}
		else if (m_nAnger < m_nBarkThreshold)
		{
			// A sleeper never jumps straight to idle or angry: it goes through SlogBrainlessWake
			// with GoToChained as its exit, so this choice is made again after the wake animation.
			if (m_eState == States.Sleep)
			{
				WakeFromChainedSleep();
				return;
			}
			if (!bReinit)
			{
				SetState(JAWStateMachine.SMStates.SlogChainedIdle, false, false);
			}
			else
			{
				ReInitStateMachine(JAWStateMachine.SMStates.SlogChainedIdle);
			}
		}
		else
		{
			if (m_eState == States.Sleep)
			{
				WakeFromChainedSleep(bReinit);
				return;
			}
			// Angry and angry idle alternate: angry idle starts a random 0.5 to 1.5 s timer, and
			// once that expires the slog barks again in SlogChainedAngry.
			if (m_cAngryIdleTimer.State == Timer.TimerState.Off ||
				m_cAngryIdleTimer.State == Timer.TimerState.Expired)
			{
				if (!bReinit)
				{
					SetState(JAWStateMachine.SMStates.SlogChainedAngry, false, false);
				}
				else
				{
					ReInitStateMachine(JAWStateMachine.SMStates.SlogChainedAngry);
				}
			}
			else
			{
				if (!bReinit)
				{
					SetState(JAWStateMachine.SMStates.SlogChainedAngryIdle, false, false);
				}
				else
				{
					ReInitStateMachine(JAWStateMachine.SMStates.SlogChainedAngryIdle);
				}
			}
		}
	}

	/// <summary>
	/// Shared by both angry states; returns true once it has chosen the next state. Turning to face
	/// the disturbance comes first, then a slig's call, then attacking when anger is above the
	/// attack threshold.
	/// </summary>
	private bool ExecuteAngryLogic()
	{
		if (!IsFacing(m_sDisturbedEventData.cTarget))
		{
			SetState(JAWStateMachine.SMStates.SlogBrainlessTurn);
			m_eExitState = ExitState.GoToChained;
			return true;
		}
		if (CalledBySlig())
		{
			SetState(JAWStateMachine.SMStates.SlogBrainlessSwapSpline);
			m_eExitState = ExitState.GoToFollow;
			return true;
		}
		if (m_nAnger > m_nAttackThreshold)
		{
			GoToAttackInit();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Both under-target states try a slig's call first, then a pickup heard behind the slog; true
	/// means a reaction was taken or put off for later.
	/// </summary>
	private bool ExecuteUnderTargetLogic()
	{
		if (CheckForCalledBySlig())
		{
			return true;
		}
		if (CheckForPickUp())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Plays the wake animation, then decides the chained state again through GoToChained.
	/// </summary>
	private void WakeFromChainedSleep(bool bReinit = false)
	{
		if (!bReinit)
		{
			SetState(JAWStateMachine.SMStates.SlogBrainlessWake);
		}
		else
		{
			ReInitStateMachine(JAWStateMachine.SMStates.SlogBrainlessWake);
		}
		m_eExitState = ExitState.GoToChained;
	}

	/// <summary>
	/// Faces the elevator first, turning with GoToElevator as the exit, then centres on it, then
	/// rides it; FollowCentreOnElevator calls this every frame until the slog is centred.
	/// </summary>
	private void GoToElevator()
	{
		if (IsFacingElevator(true))
		{
			if (IsCentredOnElevator(true))
			{
				SetState(JAWStateMachine.SMStates.SlogFollowRideElevator);
			}
			else
			{
				SetState(JAWStateMachine.SMStates.SlogFollowCentreOnElevator);
			}
		}
		else
		{
			SetState(JAWStateMachine.SMStates.SlogBrainlessTurn);
			m_eExitState = ExitState.GoToElevator;
		}
	}

	/// <summary>
	/// An attack opens with a special bark while facing the target, followed by a pause before the
	/// chase; when not facing the target, the slog turns and comes back here.
	/// </summary>
	private void GoToAttackInit()
	{
		if (IsFacing(m_sDisturbedEventData.cTarget))
		{
			SetState(JAWStateMachine.SMStates.SlogBrainlessSpecialBark);
			m_eExitState = ExitState.GoToAttackPause;
		}
		else
		{
			SetState(JAWStateMachine.SMStates.SlogBrainlessTurn);
			m_eExitState = ExitState.GoToAttackInit;
		}
	}

	private void GoToAttackPause()
	{
		SetState(JAWStateMachine.SMStates.SlogAttackPause);
	}

	/// <summary>
	/// Re-run every frame by the attack states. It needs anger above the attack threshold and a
	/// target; otherwise, or when the target is on another layer, a lower floor, behind a wall, or
	/// above with a wall ahead, the slog goes to SlogAttackLostTarget. Queued states are dropped, a
	/// target on another spline type is reached by swapping splines first, and the other cases pick
	/// a run, leap, turn, drop-down wait or wait under the target.
	/// </summary>
	private void GoToAttack()
	{
		if (m_nAnger > m_nAttackThreshold && m_sDisturbedEventData.cTarget != null)
		{
			m_eBrain = SlogBrain.Attack;
			Character cTargetCharacter = m_sDisturbedEventData.cTarget.GetComponent<Character>();
			if (StatesAreQueued)
			{
				ClearStateQueue();
			}
			if (!TargetOnSameSplineType(cTargetCharacter))
			{
				SetState(JAWStateMachine.SMStates.SlogBrainlessSwapSpline);
				m_eExitState = ExitState.GoToAttack;
				return;
			}
			if (OnSameLayer(m_sDisturbedEventData.cTarget))
			{
				TargetFloor eTargetFloor = TargetFloorDifference(cTargetCharacter);
				// The same floor counts as reachable by running and leaping, and so does an Abe
				// hanging from the floor above.
				if (eTargetFloor == TargetFloor.TARGET_FLOOR_SAME ||
					eTargetFloor == TargetFloor.TARGET_FLOOR_ABOVE && m_sDisturbedEventData.cTarget.GetComponent<Abe>() != null && m_sDisturbedEventData.cTarget.GetComponent<Abe>().IsHanging())
				{
					m_bComeWithinRange = false;
					m_fDistanceFromTargetLast = Mathf.Infinity;
					if (!CheckForWall(m_sDisturbedEventData.cTarget, 1f))
					{
						// m_bDoDropDownDelay is true only while an under-target state is current,
						// meaning the target has just come down while the slog waited beneath it;
						// the slog pauses once before the chase.
						if (m_bDoDropDownDelay)
						{
							m_bDoDropDownDelay = false;
							SetState(JAWStateMachine.SMStates.SlogAttackTargetDropDownDelay);
						}
						else
						{
							if (IsFacing(m_sDisturbedEventData.cTarget))
							{
								// 2.683 is m_fHalfLeapAttackRange plus m_fHalfLeapOffset; inside
								// it, and closing, the slog leaps instead of running.
								if (ApproachingAndWithinRangeOfAbe(m_sDisturbedEventData.cTarget, 2.683f))
								{
									SetState(JAWStateMachine.SMStates.SlogBrainlessLeap, true, false);
								}
								else
								{
									SetState(JAWStateMachine.SMStates.SlogAttackRun);
								}
							}
							else
							{
								AttackTurn();
							}
						}
						return;
					}
				}
				else if (eTargetFloor == TargetFloor.TARGET_FLOOR_ABOVE && !CheckForWallAhead(m_fFollowAttackRunWallEdgeEndRange))
				{
					// Reached when the target is above and the floor ahead is open. The slog waits
					// under it once within the skid stop distance, using the group variant when it
					// has mates; otherwise it runs under the target or turns toward it.
					m_bComeWithinRange = false;
					m_fDistanceFromTargetLast = Mathf.Infinity;
					if (m_bComeWithinRange || TransformUtilities.TransformInRange(transform, m_sDisturbedEventData.cTarget, m_fSkidStopDisplacement, false, true, false))
					{
						if (m_lstSlogsInGroup.Count > m_nSlogsForGroupBehaviour)
						{
							SetState(JAWStateMachine.SMStates.SlogAttackUnderTargetGroup);
						}
						else
						{
							SetState(JAWStateMachine.SMStates.SlogAttackUnderTarget);
						}
					}
					else if (IsFacing(m_sDisturbedEventData.cTarget))
					{
						SetState(JAWStateMachine.SMStates.SlogAttackGetUnderTarget);
					}
					else
					{
						AttackTurn();
					}
					return;
				}
			}
		}
		SetState(JAWStateMachine.SMStates.SlogAttackLostTarget);
	}

	/// <summary>
	/// Uses a skid turn when 2.352 of floor ahead is free of walls and edges, otherwise turns on
	/// the spot; either way GoToAttack runs when the turn ends.
	/// </summary>
	private void AttackTurn()
	{
		if (!CheckForWall(m_fSkidTurnDisplacement, 1f) && !CheckForEdge(m_fSkidTurnDisplacement))
		{
			SetState(JAWStateMachine.SMStates.SlogBrainlessSkidTurn, true, false);
		}
		else
		{
			SetState(JAWStateMachine.SMStates.SlogBrainlessTurn, true, false);
		}
		m_eExitState = ExitState.GoToAttack;
	}

	/// <summary>
	/// Carries out a slig's attack order. With a target on the same floor the slog leaps within
	/// 2.683, runs when 2.4 ahead is clear, stays put when blocked, or turns to face the target; a
	/// target on another floor leaves the current state unchanged. With no target, the slog matches
	/// the slig's facing and runs ahead, or barks and then idles when a wall or edge lies within
	/// m_fFollowRunRange.
	/// </summary>
	private void GoToSligAttack()
	{
		if (m_sAttackTarget.cTarget == null)
		{
			FindAttackTarget();
		}
		if (m_sAttackTarget.cTarget != null)
		{
			if (TargetOnSameFloor(m_sAttackTarget.cTarget.GetComponent<Character>()))
			{
				if (IsFacing(m_sAttackTarget.cTarget))
				{
					if (TransformUtilities.TransformInRange(transform, m_sAttackTarget.cTarget, 2.683f))
					{
						MudokonSlaveAttackGetUp();
						SetState(JAWStateMachine.SMStates.SlogBrainlessLeap);
					}
					else
					{
						if (!CheckForWall(m_fSkidStopDisplacement, 1f) &&
							!CheckForEdge(m_fSkidStopDisplacement))
						{
							SetState(JAWStateMachine.SMStates.SlogFollowAttackRun);
							return;
						}
					}
				}
				else
				{
					m_eExitState = ExitState.GoToSligAttack;
					if (!CheckForWall(m_fSkidTurnDisplacement, 1f) &&
						!CheckForEdge(m_fSkidTurnDisplacement))
					{
						SetState(JAWStateMachine.SMStates.SlogBrainlessSkidTurn);
					}
					else
					{
						SetState(JAWStateMachine.SMStates.SlogBrainlessTurn);
					}
				}
			}
		}
		else
		{
			if ((m_cFollowSlig.FacingRight && !FacingRight) ||
				(!m_cFollowSlig.FacingRight && FacingRight))
			{
				SetState(JAWStateMachine.SMStates.SlogBrainlessTurn);
				m_eExitState = ExitState.GoToSligAttack;
			}
			else
			{
				if (!CheckForWallOrEdge(m_fFollowRunRange))
				{
					SetState(JAWStateMachine.SMStates.SlogFollowAttackRun);
				}
				else
				{
					SetState(JAWStateMachine.SMStates.SlogBrainlessBark);
					EnqueueState(JAWStateMachine.SMStates.SlogFollowIdle);
				}
			}
		}
	}

	/// <summary>
	/// Picks the follow state from where the slig is, after clearing any pending slig call. It goes
	/// to the elevator if the slig waits on one, and turns when not facing the slig. It waits when
	/// TargetFloorDifference is neither SAME nor TARGET_FLOOR_LOWER; otherwise it idles, walks or
	/// runs by distance, so 1.5 away with ranges 1 and 2 gives a walk. Without a slig it falls back
	/// to GoToChained.
	/// </summary>
	private void GoToFollow()
	{
		m_bCalledBySlig = false;
		if (m_cFollowSlig != null)
		{
			if (m_cFollowSlig.WaitingOnElevator())
			{
				GoToElevator();
			}
			else
			{
				if (IsFacing(m_cFollowSlig.transform))
				{
					TargetFloor eTargetFloor = TargetFloorDifference(m_cFollowSlig);
					if (eTargetFloor == TargetFloor.TARGET_FLOOR_SAME ||
						eTargetFloor == TargetFloor.TARGET_FLOOR_LOWER)
					{
						if (TransformUtilities.TransformInRange(transform, m_cFollowSlig.transform, m_fFollowIdleRange, false, true, false))
						{
							SetState(JAWStateMachine.SMStates.SlogFollowIdle);
						}
						else if (TransformUtilities.TransformInRange(transform, m_cFollowSlig.transform, m_fFollowWalkRange, false, true, false))
						{
							SetState(JAWStateMachine.SMStates.SlogFollowWalk);
						}
						else
						{
							SetState(JAWStateMachine.SMStates.SlogFollowRun);
						}
					}
					else
					{
						SetState(JAWStateMachine.SMStates.SlogFollowWait);
					}
				}
				else
				{
					m_eExitState = ExitState.GoToFollow;
					if (!CheckForWall(m_fSkidTurnDisplacement, 1f) &&
						!CheckForEdge(m_fSkidTurnDisplacement))
					{
						SetState(JAWStateMachine.SMStates.SlogBrainlessSkidTurn);
					}
					else
					{
						SetState(JAWStateMachine.SMStates.SlogBrainlessTurn, true, false);
					}
				}
			}
		}
		else
		{
			GoToChained();
		}
	}

	/// <summary>
	/// Casts down from Abe's position over one floor height against the floor mask, places the slog
	/// at the hit point and re-searches the spline there; when no floor is hit it logs an error and
	/// leaves the slog where it is.
	/// </summary>
	private void SnapBelowHangingCharacter()
	{
		Vector3 vecAboveAbe = App.getInstance().m_Abe.transform.position;
		RaycastHit rcRayCast;
		if (Physics.Raycast(vecAboveAbe, -Vector3.up, out rcRayCast, GameSettings.DistanceBetweenFloors, PhysicsMasks.FloorLayerMask))
		{
			transform.position = rcRayCast.point;
			SmartSplineController.Search(false, true, true, false);
		}
		else
		{
			Debug.LogError("Blocked below hanging character");
		}
	}

	/// <summary>
	/// Casts upward by one floor height from the slog's centre and from one capsule radius either
	/// way along the spline, levelled to its height; the first ray to hit the player layer snaps
	/// the slog under that character.
	/// </summary>
	private bool BelowHangingCharacter()
	{
		Vector3 vecMiddlePoint;
		Vector3 vecLeftPoint;
		Vector3 vecRightPoint;
		vecMiddlePoint = transform.position;
		vecLeftPoint = SmartSplineController.CalculatePointAlongSpline(-m_cCharacterController.radius);
		vecRightPoint = SmartSplineController.CalculatePointAlongSpline(m_cCharacterController.radius);
		vecLeftPoint.y = transform.position.y;
		vecRightPoint.y = transform.position.y;
		if (Physics.Raycast(vecMiddlePoint, Vector3.up, GameSettings.DistanceBetweenFloors, PhysicsMasks.PlayerLayerMask))
		{
			SnapBelowHangingCharacter();
			return true;
		}
		if (Physics.Raycast(vecLeftPoint, Vector3.up, GameSettings.DistanceBetweenFloors, PhysicsMasks.PlayerLayerMask))
		{
			SnapBelowHangingCharacter();
			return true;
		}
		if (Physics.Raycast(vecRightPoint, Vector3.up, GameSettings.DistanceBetweenFloors, PhysicsMasks.PlayerLayerMask))
		{
			SnapBelowHangingCharacter();
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Copies the group computed by another slog this frame and suppresses this slog's own
	/// recalculation on its next Update.
	/// </summary>
	public void AddedToGroup(ref List<Character> lstGroup)
	{
		m_lstSlogsInGroup.Clear();
		for (int i = 0; i < lstGroup.Count; i++)
		{
			m_lstSlogsInGroup.Add(lstGroup[i]);
		}
		m_bRecalculateGroup = false;
	}

	/// <summary>
	/// Builds a fresh SlogObjectState on each call and fills it from the live fields. Timers,
	/// bounds and both target structs go through Savable helpers, and the followed slig is stored
	/// as the int from Savable.GetSligReference. base.StoreState runs last.
	/// </summary>
	public override bool StoreState()
	{
		ObjectState = new SlogObjectState();
		SlogObjectState objectState = ObjectState as SlogObjectState;
		objectState.m_savedBrain = m_eBrain;
		objectState.m_savedAnger = m_nAnger;
		objectState.m_savedCanDecay = m_bCanDecay;
		objectState.m_savedCloseMouthTimerState = Savable.SaveTimerState(m_cCloseMouthTimer);
		objectState.m_savedScratchTimerState = Savable.SaveTimerState(m_cScratchTimer);
		objectState.m_savedWaitTimerState = Savable.SaveTimerState(m_cWaitTimer);
		objectState.m_savedExitState = m_eExitState;
		objectState.m_savedHearingRangeState = Savable.SaveBoundsState(m_cHearingRange);
		objectState.m_savedDisturbedEventDataState = Savable.SaveSlogDisturbedEventDataState(m_sDisturbedEventData);
		objectState.m_savedFollowSligReference = Savable.GetSligReference(m_cFollowSlig);
		objectState.m_savedAttackTargetState = Savable.SaveSlogAttackTargetDataState(m_sAttackTarget);
		objectState.m_savedStopDistance = m_fGetUnderTargetStopDistance;
		objectState.m_cSavedDropDownTimerState = Savable.SaveTimerState(m_cTargetDropDelayTimer);
		objectState.m_bSavedDoDropDownDelay = m_bDoDropDownDelay;
		objectState.m_bSavedDisturbedByPickUp = m_bDisturbedByPickUp;
		objectState.m_bSavedHitByPickUp = m_bHitByPickUp;
		objectState.m_cSavedAttackPauseTimerState = Savable.SaveTimerState(m_cAttackPauseTimer);
		objectState.m_cSavedAngerDecayTimerState = Savable.SaveTimerState(m_cAngerDecayTimer);
		objectState.m_cSavedProximityAngerIncreaseTimerState = Savable.SaveTimerState(m_cProximityAngerIncreaseTimer);
		objectState.m_cSavedNoiseAngerIncreaseTimerState = Savable.SaveTimerState(m_cNoiseAngerIncreaseTimer);
		objectState.m_cSavedChantAngerIncreaseTimer = Savable.SaveTimerState(m_cChantAngerIncreaseTimer);
		objectState.m_bSavedReachedInitialPosition = m_bReachedInitialPosition;
		objectState.m_savedSleepyZsState = Savable.SaveParticleSystemState(m_sleepZs.m_Zs);
		objectState.m_eSavedPreviousBrain = m_ePreviousBrain;
		objectState.m_bSavedCalledBySlig = m_bCalledBySlig;
		objectState.m_cSavedEatTimerState = Savable.SaveTimerState(m_cEatTimer);
		objectState.m_cSavedLostTargetTimer = Savable.SaveTimerState(m_cLostTargetTimer);
		if (m_cZappable != null)
		{
			objectState.m_bSavedZappableHasBeenZapped = m_cZappable.m_cHasBeenZapped;
		}
		base.StoreState();
		return true;
	}

	/// <summary>
	/// Unless forced, a slog that resets on level load and was saved alive keeps its fresh state. A
	/// full restore, starting with base.RestoreState(true), happens for any save type other than
	/// level entry, or on level entry when the slog was saved dead. Otherwise only activation is
	/// restored, for a slog saved active that did not start active.
	/// </summary>
	public override void RestoreState(bool bForceRestore = false)
	{
		SlogObjectState objectState = ObjectState as SlogObjectState;
		if (!bForceRestore)
		{
			if (WillResetOnLevelLoad())
			{
				if (objectState.m_savedHealth > 0)
				{
					return;
				}
			}
		}
		if (App.getInstance().m_saveload.SaveGameType != SaveLoad.eSaveGameType.eEnterLevel ||
			((App.getInstance().m_saveload.SaveGameType == SaveLoad.eSaveGameType.eEnterLevel) && (objectState.m_savedHealth <= 0)))
		{
			base.RestoreState(true);
			m_eBrain = objectState.m_savedBrain;
			m_nAnger = objectState.m_savedAnger;
			m_bCanDecay = objectState.m_savedCanDecay;
			Savable.RestoreTimerState(objectState.m_savedCloseMouthTimerState, ref m_cCloseMouthTimer);
			Savable.RestoreTimerState(objectState.m_savedScratchTimerState, ref m_cScratchTimer);
			Savable.RestoreTimerState(objectState.m_savedWaitTimerState, ref m_cWaitTimer);
			m_eExitState = objectState.m_savedExitState;
			Savable.RestoreBoundsState(objectState.m_savedHearingRangeState, ref m_cHearingRange);
			Savable.RestoreSlogDisturbedEventDataState(objectState.m_savedDisturbedEventDataState, ref m_sDisturbedEventData);
			m_cFollowSlig = Savable.GetSlig(objectState.m_savedFollowSligReference);
			Savable.RestoreSlogAttackTargetDataState(objectState.m_savedAttackTargetState, ref m_sAttackTarget);
			m_fGetUnderTargetStopDistance = objectState.m_savedStopDistance;
			Savable.RestoreTimerState(objectState.m_cSavedDropDownTimerState, ref m_cTargetDropDelayTimer);
			m_bDoDropDownDelay = objectState.m_bSavedDoDropDownDelay;
			m_bDisturbedByPickUp = objectState.m_bSavedDisturbedByPickUp;
			m_bHitByPickUp = objectState.m_bSavedHitByPickUp;
			Savable.RestoreTimerState(objectState.m_cSavedAttackPauseTimerState, ref m_cAttackPauseTimer);
			Savable.RestoreTimerState(objectState.m_cSavedAngerDecayTimerState, ref m_cAngerDecayTimer);
			Savable.RestoreTimerState(objectState.m_cSavedProximityAngerIncreaseTimerState, ref m_cProximityAngerIncreaseTimer);
			Savable.RestoreTimerState(objectState.m_cSavedNoiseAngerIncreaseTimerState, ref m_cNoiseAngerIncreaseTimer);
			Savable.RestoreTimerState(objectState.m_cSavedChantAngerIncreaseTimer, ref m_cChantAngerIncreaseTimer);
			m_bReachedInitialPosition = objectState.m_bSavedReachedInitialPosition;
			Savable.RestoreParticleSystemState(objectState.m_savedSleepyZsState, ref m_sleepZs.m_Zs);
			m_ePreviousBrain = objectState.m_eSavedPreviousBrain;
			m_bCalledBySlig = objectState.m_bSavedCalledBySlig;
			Savable.RestoreTimerState(objectState.m_cSavedEatTimerState, ref m_cEatTimer);
			Savable.RestoreTimerState(objectState.m_cSavedLostTargetTimer, ref m_cLostTargetTimer);
			if (m_cZappable != null)
			{
				m_cZappable.m_cHasBeenZapped = objectState.m_bSavedZappableHasBeenZapped;
			}
		}
		else
		{
			if (objectState.active)
			{
				if (!objectState.m_bSavedInitialActive)
				{
					Activate();
				}
			}
		}
	}

	/// <summary>
	/// Refreshing the saved state is done by storing it again from scratch.
	/// </summary>
	public override bool UpdateState()
	{
		return StoreState();
	}

	/// <summary>
	/// Clears the visited mark on every registered slog, then flood-fills from this one.
	/// </summary>
	protected void GetCharactersInGroup(ref List<Character> lstCharacters)
	{
		for (int i = 0; i < m_lstSlogs.Count; i++)
		{
			m_lstSlogs[i].m_bInGroup = false;
		}
		GetSlogInGroup(ref lstCharacters);
	}

	/// <summary>
	/// Adds and marks this slog, then recurses into each live, active slog on the same spline
	/// within m_fGroupRadius of it. Groups chain through neighbours, so slogs at 0, 3 and 6 with a
	/// radius of 4 form one group even though the ends are 6 apart.
	/// </summary>
	protected void GetSlogInGroup(ref List<Character> lstCharacters)
	{
		lstCharacters.Add(this);
		m_bInGroup = true;
		for (int i = 0; i < m_lstSlogs.Count; i++)
		{
			Slog cSlog = m_lstSlogs[i];
			if (cSlog.IsActiveInGameplay() &&
				!cSlog.Dead &&
				cSlog != this &&
				!cSlog.m_bInGroup &&
				cSlog.SmartSplineController != null &&
				cSlog.SmartSplineController.BezierSplineGO == SmartSplineController.BezierSplineGO &&
				Mathf.Abs(cSlog.SmartSplineController.m_position.DistanceFromStart - SmartSplineController.m_position.DistanceFromStart) <= m_fGroupRadius)
			{
				cSlog.GetSlogInGroup(ref lstCharacters);
			}
		}
	}

	#endregion


	#region Update

	/// <summary>
	/// Per frame, in order: group, hearing box, fall detection, base update, screen time slicing,
	/// then anger and eating for chained and attacking brains, the anger clamp and the music cue.
	/// Fall detection restarts the machine in SlogBrainlessFall whenever a live slog is off the
	/// ground outside the fall and leap states.
	/// </summary>
	public override void Update()
	{
		// The recalculating slog hands the list to every mate through AddedToGroup, so each mate
		// skips its own next recalculation; the recalculating slog keeps its flag set and computes
		// again next frame.
		if (m_bRecalculateGroup)
		{
			m_lstSlogsInGroup.Clear();
			GetCharactersInGroup(ref m_lstSlogsInGroup);
			for (int i = 0; i < m_lstSlogsInGroup.Count; i++)
			{
				Slog cSlog = m_lstSlogsInGroup[i] as Slog;
				if (cSlog != this)
				{
					cSlog.AddedToGroup(ref m_lstSlogsInGroup);
				}
			}
		}
		else
		{
			m_bRecalculateGroup = true;
		}

		if (!m_bTimeSliceResizeHearingBoundsOffScreenEnable &&
			!m_bTimeSliceResizeHearingBoundsOffScreenEnable)
		{
			ResizeHearingBounds(ref m_cHearingRange, m_vecInitialHearingExtents);
		}
		else if (m_bTimeSliceResizeHearingBoundsOffScreenEnable &&
			!m_bTimeSliceOffscreenFlag)
		{
			ResizeHearingBounds(ref m_cHearingRange, m_vecInitialHearingExtents);
		}
		else if (m_bTimeSliceResizeHearingBoundsOnScreenEnable &&
			!m_bTimeSliceOnScreenNoMovementFlag)
		{
			ResizeHearingBounds(ref m_cHearingRange, m_vecInitialHearingExtents);
		}
		if (!Dead)
		{
			if (!m_bOnGround &&
				m_eState != States.Fall &&
				m_eState != States.Leap)
			{
				ReInitStateMachine(JAWStateMachine.SMStates.SlogBrainlessFall);
			}
		}
		base.Update();
		UpdateScreenBehaviorTimeSlice(Time.deltaTime);
		if (!Dead)
		{
			if (m_eBrain == SlogBrain.Chained)
			{
				UpdateAnger();
				RemoveAnger();
			}
			else if (m_eBrain == SlogBrain.Attack)
			{
				if (m_sDisturbedEventData.cTarget != null)
				{
					UpdateAnger();
				}
				RemoveAnger();
				// An attacking slog whose target has died switches to eating, unless it is
				// mid-leap or mid-jump, where those states make the choice, or
				// m_bCantEatDeadTarget is set.
				if (!m_bCantEatDeadTarget &&
					m_sDisturbedEventData.cTarget != null &&
					m_sDisturbedEventData.cTarget.GetComponent<Character>().Dead &&
					m_eState != States.Leap &&
					m_eState != States.Jump)
				{
					GoToEat();
				}
			}
		}
		// A lever pull sets anger without going through AddAnger's cap, so the cap is applied
		// again here.
		if (m_nAnger > 100)
		{
			m_nAnger = 100;
		}
		if (!m_bPauseCharacterSounds)
		{
			if (App.musicsystem != null)
			{
				// Return has no case, so a slog walking home posts no music event.
				switch (m_eBrain)
				{
					case SlogBrain.Attack:
					{
						App.musicsystem.PostMusicEvent(MusicSystem.eMusicEvent.CreatureAttack, transform);
						break;
					}
					case SlogBrain.None:
					case SlogBrain.Chained:
					case SlogBrain.Follow:
					case SlogBrain.Death:
					case SlogBrain.Eat:
					{
						App.musicsystem.PostMusicEvent(MusicSystem.eMusicEvent.CreatureIdle, transform);
						break;
					}
				}
			}
			else if (m_bMusicEventDebugLogEnable)
			{
				Debug.Log("Slog: " + GetInstanceID() + " could not start Music Event because, instance of MusicSystem DSP component is null.");
			}
		}
	}

	/// <summary>
	/// Runs the stored continuation when a short animation state ends with nothing queued;
	/// m_eExitState is not cleared afterwards.
	/// </summary>
	private void ProcessExitState()
	{
		switch (m_eExitState)
		{
			case ExitState.GoToAttack:
			{
				GoToAttack();
				break;
			}
			case ExitState.GoToAttackInit:
			{
				GoToAttackInit();
				break;
			}
			case ExitState.GoToAttackPause:
			{
				GoToAttackPause();
				break;
			}
			case ExitState.GoToEat:
			{
				GoToEat();
				break;
			}
			case ExitState.GoToEatRandom:
			{
				GoToEatRandom();
				break;
			}
			case ExitState.GoToFollow:
			{
				GoToFollow();
				break;
			}
			case ExitState.GoToSligAttack:
			{
				GoToSligAttack();
				break;
			}
			case ExitState.GoToInitialPosition:
			{
				GoToInitialPosition();
				break;
			}
			case ExitState.GoToChained:
			{
				GoToChained();
				break;
			}
			case ExitState.DoRandomisedEat:
			{
				DoRandomisedEat();
				break;
			}
			case ExitState.GoToElevator:
			{
				GoToElevator();
				break;
			}
			default:
			{
				break;
			}
		}
	}

	#endregion


	#region Eat

	private AnimationRandomiser m_cEatRandomiser;
	private AnimationRandomiser m_cEatSkidTurnRandomiser;
	/// <summary>
	/// Passed to both eat randomisers when Start builds them.
	/// </summary>
	private int m_nDuplicateOutcomesAllowed = 2;
	/// <summary>
	/// Along-spline distance from the target at which eating starts; see GoToEat.
	/// </summary>
	private float m_fEatRange = 0.3f;
	/// <summary>
	/// The brain in force before eating began; StopEat returns to following when it was Follow and
	/// to the chained states otherwise.
	/// </summary>
	private SlogBrain m_ePreviousBrain;
	/// <summary>
	/// The group must have more entries than this for group behaviour; the group includes the slog
	/// itself, so the default 1 means at least one mate.
	/// </summary>
	public int m_nSlogsForGroupBehaviour = 1;
	private Timer m_cEatTimer = TimerManager.GetTimer(false);
	/// <summary>
	/// Total time DoRandomisedEat keeps picking eat animations before it calls StopEat.
	/// </summary>
	private float m_fEatTimeout = 2.5f;

	/// <summary>
	/// Switches to eating the dead disturbed target. The brain it came from is stored only when not
	/// already eating, so repeated calls keep the original, and the target's ragdoll is marked as
	/// eaten. On the same spline, layer and floor, a slog facing the target eats within
	/// m_fEatRange, runs to it when 2.4 ahead is clear, or gives up when blocked; one not facing it
	/// turns and comes back here. In the other cases no state changes.
	/// </summary>
	private void GoToEat()
	{
		if (m_eBrain != SlogBrain.Eat)
		{
			m_ePreviousBrain = m_eBrain;
		}
		m_eBrain = SlogBrain.Eat;
		Character cTargetCharacter = m_sDisturbedEventData.cTarget.GetComponent<Character>();
		if (cTargetCharacter != null)
		{
			cTargetCharacter.SetEatenOnRagdoll(true);
		}
		if (cTargetCharacter.SmartSplineController.BezierSplineGO == SmartSplineController.BezierSplineGO)
		{
			if (OnSameLayer(m_sDisturbedEventData.cTarget))
			{
				if (TargetOnSameFloor(m_sDisturbedEventData.cTarget.GetComponent<Character>()))
				{
					if (IsFacing(m_sDisturbedEventData.cTarget))
					{
						if (!CheckForWall(m_fSkidStopDisplacement, 1f, false) &&
							!CheckForEdge(m_fSkidStopDisplacement, false))
						{
							// Facing right at 10.0 with the target at 10.2: 10.0 >= 10.2 - 0.3 =
							// 9.9, so the slog eats; at 9.8 it runs on. Facing left mirrors this
							// with + m_fEatRange.
							if (FacingRight)
							{
								if (SmartSplineController.m_position.DistanceFromStart >= cTargetCharacter.SmartSplineController.m_position.DistanceFromStart - m_fEatRange)
								{
									DoRandomisedEat();
									return;
								}
							}
							else
							{
								if (SmartSplineController.m_position.DistanceFromStart <= cTargetCharacter.SmartSplineController.m_position.DistanceFromStart + m_fEatRange)
								{
									DoRandomisedEat();
									return;
								}
							}
							SetState(JAWStateMachine.SMStates.SlogEatMoveToTarget);
						}
						else
						{
							// Blocked from the target, the slog gives up: the flag stops Update
							// sending it back to eat, and makes StopEat bark instead of returning
							// to the chained states.
							m_bCantEatDeadTarget = true;
							StopEat();
						}
					}
					else
					{
						SetState(JAWStateMachine.SMStates.SlogBrainlessTurn, true, false);
						m_eExitState = ExitState.GoToEat;
					}
				}
			}
		}
	}

	/// <summary>
	/// The first call starts the eat timer. Each call while it runs plays another random eat
	/// animation, which comes back here when done, and the first call after expiry stops the timer
	/// and ends eating.
	/// </summary>
	private void DoRandomisedEat()
	{
		if (m_cEatTimer.State == Timer.TimerState.Off)
		{
			m_cEatTimer.Stop();
			m_cEatTimer.Start(m_fEatTimeout);
		}
		else if (m_cEatTimer.State == Timer.TimerState.Expired)
		{
			m_cEatTimer.Stop();
			StopEat();
			return;
		}
		if (m_lstSlogsInGroup.Count > m_nSlogsForGroupBehaviour)
		{
			GoToEatSkidTurnRandom();
		}
		else
		{
			GoToEatRandom();
		}
	}

	private bool m_bCantEatDeadTarget = false;

	/// <summary>
	/// Unmarks the ragdoll, then resumes following if that was the brain before eating. Otherwise
	/// the slog barks when the target could not be reached, or falls back to GoToChained. The brain
	/// stays Eat until a state that sets it is entered.
	/// </summary>
	private void StopEat()
	{
		Character cTargetCharacter = m_sDisturbedEventData.cTarget.GetComponent<Character>();
		if (cTargetCharacter != null)
		{
			cTargetCharacter.SetEatenOnRagdoll(false);
		}
		SlogBrain eTrackedBrain = m_ePreviousBrain;
		switch (eTrackedBrain)
		{
			case SlogBrain.Follow:
			{
				GoToFollow();
				break;
			}
			default:
			{
				if (m_bCantEatDeadTarget)
				{
					SetState(JAWStateMachine.SMStates.SlogBrainlessBark);
				}
				else
				{
					GoToChained();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Both eat pickers set DoRandomisedEat as the exit, so each eat animation loops back for the
	/// timer check.
	/// </summary>
	private void GoToEatRandom()
	{
		m_eExitState = ExitState.DoRandomisedEat;
		SetState(m_cEatRandomiser.Randomise());
	}

	private void GoToEatSkidTurnRandom()
	{
		m_eExitState = ExitState.DoRandomisedEat;
		SetState(m_cEatSkidTurnRandomiser.Randomise());
	}

	#endregion


	#region Attack

	private bool m_bComeWithinRange = false;
	private float m_fDistanceFromTargetLast = Mathf.Infinity;

	/// <summary>
	/// Reports true once the distance to the target grows while the slog no longer faces it, i.e.
	/// it has run past; otherwise stores the distance for the next call.
	/// </summary>
	private bool ComeWithinRange(Transform cTarget)
	{
		float fDistance = Vector3.Distance(transform.position, cTarget.position);
		if (fDistance > m_fDistanceFromTargetLast &&
			!IsFacing(cTarget))
		{
			m_bComeWithinRange = true;
			return true;
		}
		m_fDistanceFromTargetLast = fDistance;
		return false;
	}

	/// <summary>
	/// Reacts to a pickup heard behind the slog by turning, with GoToAttack to follow. When the
	/// state randomiser does not yet allow leaving, m_bDisturbedByPickUp remembers the reaction and
	/// a later call takes it once leaving is allowed. Returns true when a reaction is taken or
	/// newly put off.
	/// </summary>
	private bool CheckForPickUp()
	{
		Transform cPickUpTransform;
		if (!m_bDisturbedByPickUp)
		{
			if (DisturbedByPickUp(out cPickUpTransform))
			{
				if (!IsFacing(cPickUpTransform))
				{
					if (m_characterStateRandomiser.LogicCanExit())
					{
						SetState(JAWStateMachine.SMStates.SlogBrainlessTurn);
						m_eExitState = ExitState.GoToAttack;
					}
					else
					{
						m_bDisturbedByPickUp = true;
					}
					return true;
				}
			}
		}
		if (m_bDisturbedByPickUp)
		{
			if (m_characterStateRandomiser.LogicCanExit())
			{
				m_bDisturbedByPickUp = false;
				SetState(JAWStateMachine.SMStates.SlogBrainlessTurn);
				m_eExitState = ExitState.GoToAttack;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Same deferral pattern for a slig's call: the switch to following waits for LogicCanExit,
	/// with m_bCalledBySlig remembering the call meanwhile. CalledBySlig has already bound the
	/// slig, so the slog belongs to it before its state changes.
	/// </summary>
	private bool CheckForCalledBySlig()
	{
		if (CalledBySlig())
		{
			if (m_characterStateRandomiser.LogicCanExit())
			{
				SetState(JAWStateMachine.SMStates.SlogBrainlessSwapSpline);
				m_eExitState = ExitState.GoToFollow;
				return true;
			}
			else
			{
				m_bCalledBySlig = true;
				return true;
			}
		}
		if (m_bCalledBySlig)
		{
			if (m_characterStateRandomiser.LogicCanExit())
			{
				SetState(JAWStateMachine.SMStates.SlogBrainlessSwapSpline);
				m_eExitState = ExitState.GoToFollow;
				return true;
			}
		}
		return false;
	}

	private bool m_bDisturbedByPickUp;
	private Timer m_cLostTargetTimer = TimerManager.GetTimer(false);
	/// <summary>
	/// Seconds spent in SlogAttackLostTarget before a slog on its initial spline heads home.
	/// </summary>
	public float m_fLostTargetTimeout = 3f;
	private bool m_bCalledBySlig;

	#endregion


	#region Brainless States

	#region Brainless Skid Stop

	/// <summary>
	/// The brainless states share one pattern: Enter raises one animator flag; Execute waits until
	/// the animator reaches the named state with no transition running, then takes the next queued
	/// state or runs the stored exit state.
	/// </summary>
	private void BrainlessSkidStopEnter()
	{
		m_eState = States.SkidStop;
		SetAnimatorFlag(AnimatorFlag.tSkidStop);
	}

	private void BrainlessSkidStopExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState &&
			!m_cAnimator.IsInTransition(0))
		{
			if (StatesAreQueued)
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
	}

	#endregion


	#region Brainless Skid Turn

	/// <summary>
	/// A skid turn ends with the animator back in Movement, since the slog keeps running after it
	/// turns.
	/// </summary>
	private void BrainlessSkidTurnEnter()
	{
		m_eState = States.SkidTurn;
		SetAnimatorFlag(AnimatorFlag.tSkidTurn);
		// Exit clears RotatingOffSpline, so it is reset whichever way the state is left.
		SmartSplineController.RotatingOffSpline = true;
	}

	private void BrainlessSkidTurnExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nMovementState &&
			!m_cAnimator.IsInTransition(0))
		{
			if (StatesAreQueued)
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

	#endregion


	#region Brainless Turn

	private void BrainlessTurnEnter()
	{
		m_eState = States.Turn;
		SetAnimatorFlag(AnimatorFlag.tTurn);
		SmartSplineController.RotatingOffSpline = true;
	}

	private void BrainlessTurnExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState &&
			!m_cAnimator.IsInTransition(0))
		{
			if (StatesAreQueued)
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
		SmartSplineController.RotatingOffSpline = false;
	}

	#endregion


	#region Brainless Beaten

	private void BrainlessBeatenEnter()
	{
		m_eState = States.Beat;
		SetAnimatorFlag(AnimatorFlag.tBeaten);
		AkSoundEngine.PostEvent("Play_slig_punch_impact", gameObject);
	}

	private void BrainlessBeatenExecute()
	{
		// Also waits for tBeaten to read false, so the state does not end before the animator has
		// taken the flag.
		if (!m_cAnimator.GetBool("tBeaten") &&
			m_cCurrentStateInfo.nameHash == m_nIdleState &&
			!m_cAnimator.IsInTransition(0))
		{
			if (StatesAreQueued)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
			}
		}
	}

	private void BrainlessBeatenExit()
	{
	}

	#endregion


	#region Brainless Bark

	private void BrainlessBarkEnter()
	{
		m_eState = States.Bark;
		SetAnimatorFlag(AnimatorFlag.tBark);
	}

	private void BrainlessBarkExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState &&
			!m_cAnimator.IsInTransition(0))
		{
			if (StatesAreQueued)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
			}
		}
	}

	private void BrainlessBarkExit()
	{
	}

	#endregion


	#region Brainless Special Bark

	private void BrainlessSpecialBarkEnter()
	{
		m_eState = States.SpecialBark;
		SetAnimatorFlag(AnimatorFlag.tSpecialBark);
	}

	private void BrainlessSpecialBarkExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState &&
			!m_cAnimator.IsInTransition(0))
		{
			if (StatesAreQueued)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
			}
		}
	}

	private void BrainlessSpecialBarkExit()
	{
	}

	#endregion


	#region Brainless Growl

	private void BrainlessGrowlEnter()
	{
		m_eState = States.Growl;
		SetAnimatorFlag(AnimatorFlag.tGrowl);
		AkSoundEngine.PostEvent("Play_slog_growl_loop", gameObject);
	}

	/// <summary>
	/// Growl leaves only for a queued state; with nothing queued it stays, looping its sound until
	/// another state replaces it.
	/// </summary>
	private void BrainlessGrowlExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState &&
			!m_cAnimator.IsInTransition(0) &&
			StatesAreQueued)
		{
			NextState();
		}
	}

	private void BrainlessGrowlExit()
	{
		AkSoundEngine.PostEvent("Stop_slog_growl_loop", gameObject);
	}

	#endregion


	#region Brainless Scratch

	private Timer m_cScratchTimer = TimerManager.GetTimer(false);

	private void BrainlessScratchEnter()
	{
		m_eState = States.Scratch;
		SetAnimatorFlag(AnimatorFlag.tScratch);
	}

	private void BrainlessScratchExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState &&
			!m_cAnimator.IsInTransition(0))
		{
			if (StatesAreQueued)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
			}
		}
	}

	private void BrainlessScratchExit()
	{
	}

	#endregion


	#region Brainless Close Mouth

	private Timer m_cCloseMouthTimer = TimerManager.GetTimer(false);

	private void BrainlessCloseMouthEnter()
	{
		m_eState = States.CloseMouth;
		SetAnimatorFlag(AnimatorFlag.tCloseMouth);
	}

	/// <summary>
	/// Like growl, close mouth leaves only for a queued state and never uses the exit state.
	/// </summary>
	private void BrainlessCloseMouthExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState &&
			!m_cAnimator.IsInTransition(0))
		{
			if (StatesAreQueued)
			{
				NextState();
			}
		}
	}

	private void BrainlessCloseMouthExit()
	{
	}

	#endregion


	#region Brainless Leap

	/// <summary>
	/// Gravity is off and the slog can kill for the whole leap; Exit restores both whichever way
	/// the state ends.
	/// </summary>
	private void BrainlessLeapEnter()
	{
		m_eState = States.Leap;
		SetAnimatorFlag(AnimatorFlag.tLeapAttack);
		m_bJumpFallCheck = false;
		GravityEnabled = false;
		CanKill = true;
	}

	/// <summary>
	/// Decides when the animator is back in Movement. An attacker eats a dead target or re-runs
	/// GoToAttack. A follower eats its ordered target if that target died, making it the disturbed
	/// target first; otherwise it stays in this state.
	/// </summary>
	private void BrainlessLeapExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nMovementState &&
			!m_cAnimator.IsInTransition(0))
		{
			switch (m_eBrain)
			{
				case SlogBrain.Attack:
				{
					if (m_sDisturbedEventData.cTarget.GetComponent<Character>().Dead)
					{
						GoToEat();
					}
					else
					{
						GoToAttack();
					}
					break;
				}
				case SlogBrain.Follow:
				{
					if (m_sAttackTarget.cTarget.GetComponent<Character>().Dead)
					{
						m_sDisturbedEventData.cTarget = m_sAttackTarget.cTarget;
						m_sDisturbedEventData.eEvent = EventEar.Event.None;
						m_sDisturbedEventData.eEventHeardRange = EventHeardRange.None;
						m_sAttackTarget.cTarget = null;
						GoToEat();
					}
					break;
				}
			}
		}
	}

	private void BrainlessLeapExit()
	{
		GravityEnabled = true;
		CanKill = false;
	}

	#endregion


	#region Brainless Land

	private void BrainlessLandEnter()
	{
		m_eState = States.Land;
		SetAnimatorFlag(AnimatorFlag.tLand);
	}

	/// <summary>
	/// After landing, a queued state comes first, then following, then attacking a remembered
	/// target, and otherwise the chained states.
	/// </summary>
	private void BrainlessLandExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState &&
			!m_cAnimator.IsInTransition(0))
		{
			if (StatesAreQueued)
			{
				NextState();
			}
			else if (m_eBrain == SlogBrain.Follow)
			{
				GoToFollow();
			}
			else if (m_sDisturbedEventData.cTarget != null)
			{
				GoToAttack();
			}
			else
			{
				GoToChained();
			}
		}
	}

	private void BrainlessLandExit()
	{
	}

	#endregion


	#region Brainless Jump Up

	/// <summary>
	/// Random.Range over ints excludes its maximum, so tJumpUp and tJumpUpFast are equally likely.
	/// </summary>
	private void BrainlessJumpUpEnter()
	{
		m_eState = States.Jump;
		int nFlag = Random.Range(0, 2);
		switch (nFlag)
		{
			case 0:
			{
				SetAnimatorFlag(AnimatorFlag.tJumpUp);
				break;
			}
			case 1:
			{
				SetAnimatorFlag(AnimatorFlag.tJumpUpFast);
				break;
			}
		}
		GravityEnabled = false;
		CanKill = true;
	}

	/// <summary>
	/// An attacker eats a dead target or goes back to waiting under it; other brains stay in this
	/// state.
	/// </summary>
	private void BrainlessJumpUpExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState &&
			!m_cAnimator.IsInTransition(0))
		{
			switch (m_eBrain)
			{
				case SlogBrain.Attack:
				{
					if (m_sDisturbedEventData.cTarget.GetComponent<Character>().Dead)
					{
						GoToEat();
					}
					else
					{
						SetState(JAWStateMachine.SMStates.SlogAttackUnderTarget);
					}
					break;
				}
				default:
				{
					break;
				}
			}
		}
	}

	private void BrainlessJumpUpExit()
	{
		GravityEnabled = true;
		CanKill = false;
	}

	#endregion


	#region Brainless Jump Up No Attack

	/// <summary>
	/// Jump without killing; the follower's bark-and-jump sequence queues it. Automatic bound
	/// search is off during the jump and turned back on in Exit.
	/// </summary>
	private void BrainlessJumpUpNoAttackEnter()
	{
		m_eState = States.Jump;
		int nFlag = Random.Range(0, 2);
		switch (nFlag)
		{
			case 0:
			{
				SetAnimatorFlag(AnimatorFlag.tJumpUp);
				break;
			}
			case 1:
			{
				SetAnimatorFlag(AnimatorFlag.tJumpUpFast);
				break;
			}
		}
		GravityEnabled = false;
		SmartSplineController.m_bAutomaticBoundSearchEnabled = false;
	}

	private void BrainlessJumpUpNoAttackExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState &&
			!m_cAnimator.IsInTransition(0))
		{
			if (StatesAreQueued)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
			}
		}
	}

	private void BrainlessJumpUpNoAttackExit()
	{
		SmartSplineController.m_bAutomaticBoundSearchEnabled = true;
		GravityEnabled = true;
	}

	#endregion


	#region Brainless Fall

	/// <summary>
	/// The forward drift keeps the fall direction with magnitude 3, unless m_bFallStraightDown is
	/// set.
	/// </summary>
	private void BrainlessFallEnter()
	{
		m_eState = States.Fall;
		m_cAnimator.CrossFade(m_nFallState, 0.05f, 0);
		if (!m_bFallStraightDown)
		{
			Vector3 vecVelocity = FallVelocity;
			vecVelocity.Normalize();
			m_vecFallForwardVelocity = vecVelocity * 3f;
		}
		else
		{
			m_vecFallForwardVelocity = Vector3.zero;
		}
	}

	/// <summary>
	/// Landing is detected from m_bOnGround, not from the animator.
	/// </summary>
	private void BrainlessFallExecute()
	{
		if (m_bOnGround)
		{
			SetState(JAWStateMachine.SMStates.SlogBrainlessLand);
		}
	}

	private void BrainlessFallExit()
	{
	}

	#endregion


	#region Brainless Shred

	private void BrainlessShredEnter()
	{
		m_eState = States.Shred;
		SetAnimatorFlag(AnimatorFlag.tShred);
	}

	private void BrainlessShredExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState &&
			!m_cAnimator.IsInTransition(0))
		{
			if (StatesAreQueued)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
			}
		}
	}

	private void BrainlessShredExit()
	{
	}

	#endregion


	#region Brainless Rip Apart

	private void BrainlessRipApartEnter()
	{
		m_eState = States.RipApart;
		SetAnimatorFlag(AnimatorFlag.tRipApart);
		AkSoundEngine.PostEvent("Play_slog_eat_rip", gameObject);
	}

	private void BrainlessRipApartExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState &&
			!m_cAnimator.IsInTransition(0))
		{
			if (StatesAreQueued)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
			}
		}
	}

	private void BrainlessRipApartExit()
	{
		AkSoundEngine.PostEvent("Stop_slog_eat_rip", gameObject);
	}

	#endregion


	#region Brainless Eat

	private void BrainlessEatEnter()
	{
		m_eState = States.Eat;
		SetAnimatorFlag(AnimatorFlag.tEat);
	}

	private void BrainlessEatExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState &&
			!m_cAnimator.IsInTransition(0))
		{
			if (StatesAreQueued)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
			}
		}
	}

	private void BrainlessEatExit()
	{
	}

	#endregion


	#region Brainless Swap Spline

	/// <summary>
	/// On a spline whose type has the character bit set, the left and right animations are used the
	/// other way round, so facing right plays tSwapSplineLeft there.
	/// </summary>
	private void BrainlessSwapSplineEnter()
	{
		m_eState = States.SwapSpline;
		SmartSplineController.PositioningOffSpline = true;
		SmartSplineController.RotatingOffSpline = true;
		if ((SmartSplineController.BezierSplineGO.Type & BezierSplineGO.BezierSplineGOTypes.character) != 0)
		{
			if (FacingRight)
			{
				SetAnimatorFlag(AnimatorFlag.tSwapSplineLeft);
			}
			else
			{
				SetAnimatorFlag(AnimatorFlag.tSwapSplineRight);
			}
		}
		else
		{
			if (FacingRight)
			{
				SetAnimatorFlag(AnimatorFlag.tSwapSplineRight);
			}
			else
			{
				SetAnimatorFlag(AnimatorFlag.tSwapSplineLeft);
			}
		}
		fMovementAnimator = 1f;
	}

	/// <summary>
	/// Once the animator reaches Movement, the spline is searched again at the slog's new position
	/// before the state moves on.
	/// </summary>
	private void BrainlessSwapSplineExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nMovementState &&
			!m_cAnimator.IsInTransition(0))
		{
			SmartSplineController.Search(false, true, true, true);
			if (StatesAreQueued)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
			}
		}
	}

	private void BrainlessSwapSplineExit()
	{
		SmartSplineController.RotatingOffSpline = false;
		SmartSplineController.PositioningOffSpline = false;
	}

	#endregion


	#region Brainless Wake

	/// <summary>
	/// m_bWakeImmediate skips the random 0.25 to 1 s delay once; Enter clears it.
	/// </summary>
	public bool m_bWakeImmediate = false;
	public float m_fWakeMin = 0.25f;
	public float m_fWakeMax = 1f;

	private Timer m_cWakeUpTimer = TimerManager.GetTimer(false);

	private void BrainlessWakeEnter()
	{
		m_eState = States.WakeUp;
		if (m_bWakeImmediate)
		{
			SetAnimatorFlag(AnimatorFlag.tWake);
			m_cWakeUpTimer.Stop();
		}
		else
		{
			m_cWakeUpTimer.Stop();
			m_cWakeUpTimer.Start(Random.Range(m_fWakeMin, m_fWakeMax));
		}
		m_bWakeImmediate = false;
	}

	/// <summary>
	/// The wake flag is raised when the delay expires; the state ends once the animator is back at
	/// Idle.
	/// </summary>
	private void BrainlessWakeExecute()
	{
		if (m_cWakeUpTimer.State == Timer.TimerState.Expired)
		{
			SetAnimatorFlag(AnimatorFlag.tWake);
			m_cWakeUpTimer.Stop();
		}
		if (m_cCurrentStateInfo.nameHash == m_nIdleState &&
			!m_cAnimator.IsInTransition(0))
		{
			if (StatesAreQueued)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
			}
		}
	}

	private void BrainlessWakeExit()
	{
	}

	#endregion


	#endregion


	#region Chained States

	#region Chained Sleep

	/// <summary>
	/// Plays the sleep Zs unless the off-screen optimisation is on; in that case they play only
	/// when the slog is on screen, could get on screen, or the far-off-screen effects flag is set.
	/// </summary>
	private void ChainedSleepEnter()
	{
		m_eBrain = SlogBrain.Chained;
		m_eState = States.Sleep;
		SetAnimatorFlag(AnimatorFlag.tSleep);

		if (!m_bOffscreenSleepZsOptimization)
		{
			m_sleepZs.Play();
		}
		else if (m_bOnScreenFlag || m_bCanGetOnScreenFlag || m_bTimeSliceEffectsFarOffScreenFlag)
		{
			if (m_bTimeSliceDebugLogEnable)
			{
				Debug.Log("Slog playing sleep Zs, on/off screen = " + m_bOnScreenFlag + ", active/inactive = " + m_bActive + ", Abe: active/inactive = " + App.abe.Active +
				", Is in bounds: " + App.activeBehavioursArea.m_activeBehaviourBounds.Contains(App.abe.transform.position) + ", distance from start: " + SmartSplineController.m_position.DistanceFromStart);
			}
			m_sleepZs.Play();
		}
	}

	/// <summary>
	/// Under the optimisation, each frame turns the Zs on or off with visibility. Outside animator
	/// transitions, the slog then either answers a slig's call or re-runs GoToChained, which keeps
	/// it asleep until anger reaches the wake threshold.
	/// </summary>
	private void ChainedSleepExecute()
	{
		if (m_bOffscreenSleepZsOptimization)
		{
			if (m_bOnScreenFlag || m_bCanGetOnScreenFlag || m_bTimeSliceEffectsFarOffScreenFlag)
			{
				if (m_sleepZs.m_bIsStopping)
				{
					if (m_bTimeSliceDebugLogEnable)
					{
						Debug.Log("Slog playing sleep Zs again, on screen = " + m_bOnScreenFlag + ", active = " + m_bActive + ", Abe: active/inactive = " + App.abe.Active +
						", Is in bounds: " + App.activeBehavioursArea.m_activeBehaviourBounds.Contains(App.abe.transform.position) + ", distance from start: " + SmartSplineController.m_position.DistanceFromStart);
					}
					m_sleepZs.Play();
				}
			}
			else
			{
				if (!m_sleepZs.m_bIsStopping)
				{
					m_sleepZs.Stop();
					if (m_bTimeSliceDebugLogEnable)
					{
						Debug.Log("Slog stopping sleep Zs, off screen = " + m_bOnScreenFlag + ", active = " + m_bActive + ", Abe: active/inactive = " + App.abe.Active +
						", Is in bounds: " + App.activeBehavioursArea.m_activeBehaviourBounds.Contains(App.abe.transform.position) + ", distance from start: " + SmartSplineController.m_position.DistanceFromStart);
					}
				}
			}
		}
		if (!m_cAnimator.IsInTransition(0))
		{
			if (CalledBySlig())
			{
				SetState(JAWStateMachine.SMStates.SlogBrainlessSwapSpline);
				m_eExitState = ExitState.GoToFollow;
			}
			else
			{
				GoToChained();
			}
		}
	}

	/// <summary>
	/// Pop ends the Zs whenever sleep is left.
	/// </summary>
	private void ChainedSleepExit()
	{
		m_sleepZs.Pop();
	}

	#endregion


	#region Chained Idle

	private void ChainedIdleEnter()
	{
		m_eBrain = SlogBrain.Chained;
		m_eState = States.Idle;
		SetAnimatorFlag(AnimatorFlag.tIdle);
	}

	/// <summary>
	/// Idle has no animation to wait for: each frame the slog either follows a calling slig or
	/// re-runs GoToChained.
	/// </summary>
	private void ChainedIdleExecute()
	{
		if (CalledBySlig())
		{
			SetState(JAWStateMachine.SMStates.SlogBrainlessSwapSpline);
			m_eExitState = ExitState.GoToFollow;
		}
		else
		{
			GoToChained();
		}
	}

	private void ChainedIdleExit()
	{
	}

	#endregion


	#region Chained Angry

	/// <summary>
	/// Number of angry loops played before a pause; 1, 3 or 5 with equal chance on each entry.
	/// </summary>
	private int m_nRandomBarks = 1;

	private void ChainedAngryEnter()
	{
		m_eBrain = SlogBrain.Chained;
		m_eState = States.Angry;
		SetAnimatorFlag(AnimatorFlag.tAngry);
		switch (Random.Range(0, 3))
		{
			case 0:
			{
				m_nRandomBarks = 1;
				break;
			}
			case 1:
			{
				m_nRandomBarks = 3;
				break;
			}
			case 2:
			{
				m_nRandomBarks = 5;
				break;
			}
		}
	}

	private void ChainedAngryExecute()
	{
		if (ExecuteAngryLogic())
		{
			return;
		}
		// normalizedTime counts completed loops in its integer part, so a value of 3 means the
		// angry idle animation has played three times.
		if (m_cCurrentStateInfo.nameHash == m_nAngryIdleState && m_cCurrentStateInfo.normalizedTime >= m_nRandomBarks)
		{
			SetState(JAWStateMachine.SMStates.SlogChainedAngryIdle);
			return;
		}
		GoToChained();
	}

	private void ChainedAngryExit()
	{
	}

	#endregion


	#region Chained Angry Idle

	private float m_fAngryIdleTimeMin = 0.5f;
	private float m_fAngryIdleTimeMax = 1.5f;
	private Timer m_cAngryIdleTimer = TimerManager.GetTimer(false);

	/// <summary>
	/// Sets the brain to Attack, so while it pauses between bark bouts Update runs the attack
	/// branch: anger rises only while a target is set, and a dead target sends the slog to eat.
	/// </summary>
	private void ChainedAngryIdleEnter()
	{
		m_eBrain = SlogBrain.Attack;
		m_eState = States.Angry;
		SetAnimatorFlag(AnimatorFlag.tIdle);
		m_cAngryIdleTimer.Stop();
		m_cAngryIdleTimer.Start(UnityEngine.Random.Range(m_fAngryIdleTimeMin, m_fAngryIdleTimeMax));
	}

	private void ChainedAngryIdleExecute()
	{
		if (ExecuteAngryLogic())
		{
			return;
		}
		GoToChained();
	}

	private void ChainedAngryIdleExit()
	{
	}

	#endregion

	#endregion


	#region Death States

	#region Death Shot Back

	/// <summary>
	/// Both shot deaths set the Death brain and then only play their animation; nothing leaves
	/// these states.
	/// </summary>
	private void DeathShotBackEnter()
	{
		m_eBrain = SlogBrain.Death;
		m_eState = States.DeathShotBack;
		SetAnimatorFlag(AnimatorFlag.tDeathShotBack);
	}

	private void DeathShotBackExecute()
	{
	}

	private void DeathShotBackExit()
	{
		m_cAnimator.SetBool("bDeathShotBack", false);
	}

	#endregion


	#region Death Shot Front

	private void DeathShotFrontEnter()
	{
		m_eBrain = SlogBrain.Death;
		m_eState = States.DeathShotFront;
		SetAnimatorFlag(AnimatorFlag.tDeathShotFront);
	}

	private void DeathShotFrontExecute()
	{
	}

	private void DeathShotFrontExit()
	{
		m_cAnimator.SetBool("bDeathShotFront", false);
	}

	#endregion


	#region Death Explosion

	/// <summary>
	/// Gibs at once; the brain is left as it was.
	/// </summary>
	private void DeathExplosionEnter()
	{
		m_eState = States.DeathExplosion;
		SpawnGibs();
	}

	private void DeathExplosionExecute()
	{
	}

	private void DeathExplosionExit()
	{
	}

	#endregion


	#region Death Shrykull

	/// <summary>
	/// Marks the zappable as zapped and holds the slog without gravity or spline rotation; at 90 %
	/// of the zap animation the gib state takes over.
	/// </summary>
	private void DeathShrykullEnter()
	{
		m_eState = States.DeathZap;
		SetAnimatorFlag(AnimatorFlag.tDeathShrykullZap);
		SmartSplineController.RotatingOffSpline = true;
		GravityEnabled = false;
		m_cZappable.m_cHasBeenZapped = true;
	}

	private void DeathShrykullExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nDeathShrykullZapState &&
			m_cCurrentStateInfo.normalizedTime >= 0.9f)
		{
			SetState(JAWStateMachine.SMStates.SlogDeathShrykullGib);
		}
	}

	private void DeathShrykullExit()
	{
		GravityEnabled = true;
		SmartSplineController.RotatingOffSpline = false;
	}

	private void DeathShrykullGibEnter()
	{
		m_eState = States.DeathShrykull;
		SpawnGibs();
	}

	private void DeathShrykullGibExecute()
	{
	}

	private void DeathShrykullGibExit()
	{
	}

	#endregion


	#region Death Zap

	/// <summary>
	/// Starts a camera exposure effect on layer 2, which Exit stops; at 90 % of the zap animation
	/// the gib state takes over.
	/// </summary>
	private void DeathZapEnter()
	{
		m_eState = States.DeathZap;
		SetAnimatorFlag(AnimatorFlag.tDeathZap);
		SmartSplineController.RotatingOffSpline = true;
		GravityEnabled = false;
		App.camera.TriggerExposureEffect(2, "Exposure Layer 2.Electric_exposre", false);
	}

	private void DeathZapExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nDeathZapState &&
			m_cCurrentStateInfo.normalizedTime >= 0.9f)
		{
			SetState(JAWStateMachine.SMStates.SlogDeathZapGib);
		}
	}

	private void DeathZapExit()
	{
		App.camera.StopExposureEffect(2, "Exposure Layer 2.Electric_exposre");
		GravityEnabled = true;
		SmartSplineController.RotatingOffSpline = false;
	}

	private void DeathZapGibEnter()
	{
		m_eState = States.DeathZap;
		SpawnGibs();
	}

	private void DeathZapGibExecute()
	{
	}

	private void DeathZapGibExit()
	{
	}

	#endregion

	#endregion


	#region Eat States

	#region Eat Move To Target

	/// <summary>
	/// Runs toward the dead target and re-checks every frame.
	/// </summary>
	private void EatMoveToTargetEnter()
	{
		m_eBrain = SlogBrain.Eat;
		m_eState = States.Movement;
		ClearAnimatorFlags();
		SetAnimatorFlag(AnimatorFlag.tMovement);
		fMovementAnimator = 1f;
	}

	/// <summary>
	/// A slog no longer facing the target has passed it and eats, as does one within m_fEatRange. A
	/// change of spline, layer or floor, or a wall or edge within 2.4, sends it back to GoToEat to
	/// decide again.
	/// </summary>
	private void EatMoveToTargetExecute()
	{
		Character cTargetCharacter = m_sDisturbedEventData.cTarget.GetComponent<Character>();
		Transform cTarget = cTargetCharacter.GetTransform();

		if (cTargetCharacter.SmartSplineController.BezierSplineGO == SmartSplineController.BezierSplineGO)
		{
			if (OnSameLayer(cTarget))
			{
				if (OnSameFloor(cTarget))
				{
					if (!CheckForWall(m_fSkidStopDisplacement, 1f, false) &&
						!CheckForEdge(m_fSkidStopDisplacement, false))
					{
						if (!IsFacing(cTarget))
						{
							DoRandomisedEat();
						}
						else
						{
							if (FacingRight)
							{
								if (SmartSplineController.m_position.DistanceFromStart >= cTargetCharacter.SmartSplineController.m_position.DistanceFromStart - m_fEatRange)
								{
									DoRandomisedEat();
								}
							}
							else
							{
								if (SmartSplineController.m_position.DistanceFromStart <= cTargetCharacter.SmartSplineController.m_position.DistanceFromStart + m_fEatRange)
								{
									DoRandomisedEat();
								}
							}
						}
						return;
					}
				}
			}
		}
		GoToEat();
	}

	private void EatMoveToTargetExit()
	{
	}

	#endregion


	#region Eat Skid Turn

	private void EatSkidTurnEnter()
	{
		m_eBrain = SlogBrain.Eat;
		m_eState = States.SkidTurn;
		SetAnimatorFlag(AnimatorFlag.tEatSkid);
		SmartSplineController.RotatingOffSpline = true;
	}

	/// <summary>
	/// Waits for Movement after the eat skid turn, then decides again through GoToEat.
	/// </summary>
	private void EatSkidTurnExecute()
	{
		if (m_cAnimator.IsInTransition(0))
		{
			return;
		}
		if (m_cCurrentStateInfo.nameHash == m_nMovementState)
		{
			GoToEat();
		}
	}

	private void EatSkidTurnExit()
	{
		SmartSplineController.RotatingOffSpline = false;
	}

	#endregion


	#endregion


	#region Follow States

	private Timer m_cTargetDropDelayTimer = TimerManager.GetTimer(false);
	public DifficultyValuesFloat m_cAttackDropDownDelay;
	/// <summary>
	/// Half-width of the random spread around the drop-down delay; it defaults to the inherited
	/// m_fFloorTolerance.
	/// </summary>
	public float m_fAttackDropDownRandomisation = m_fFloorTolerance;

	#region Attack States

	#region Attack Run

	/// <summary>
	/// Keeps a Movement animation that is already playing; otherwise crossfades into it at a random
	/// time. Execute re-runs GoToAttack every frame, which turns, leaps or gives up as the target
	/// moves.
	/// </summary>
	private void AttackRunEnter()
	{
		m_eBrain = SlogBrain.Attack;
		m_eState = States.Movement;
		if (m_cCurrentStateInfo.nameHash != m_nMovementState)
		{
			ClearAnimatorFlags();
			CrossfadeToState2RandomTime(m_nMovementState);
		}
		fMovementAnimator = 1f;
	}

	private void AttackRunExecute()
	{
		GoToAttack();
	}

	private void AttackRunExit()
	{
	}

	#endregion


	#region Attack Target Drop Down Delay

	/// <summary>
	/// Idles for a random time in [delay - spread, delay + spread], so 1 ± 0.25 gives 0.75 to 1.25
	/// s. Then it re-runs GoToAttack once the state randomiser allows leaving; m_bDoDropDownDelay
	/// is already false, so that call goes straight to the chase.
	/// </summary>
	private void AttackTargetDropDownDelayEnter()
	{
		m_eBrain = SlogBrain.Attack;
		m_eState = States.Idle;
		SetAnimatorFlag(AnimatorFlag.None);
		m_cAnimator.CrossFade(m_nIdleState, 0.1f, 0, Random.Range(0f, 1f));
		m_cTargetDropDelayTimer.Stop();
		m_cTargetDropDelayTimer.Start(Random.Range(m_cAttackDropDownDelay.GetDifficultyValue() - m_fAttackDropDownRandomisation,
													m_cAttackDropDownDelay.GetDifficultyValue() + m_fAttackDropDownRandomisation));
	}

	private void AttackTargetDropDownDelayExecute()
	{
		if (m_cTargetDropDelayTimer.State == Timer.TimerState.Expired &&
			m_characterStateRandomiser.LogicCanExit())
		{
			GoToAttack();
		}
	}

	private void AttackTargetDropDownDelayExit()
	{
	}

	#endregion


	#region Attack Get Under Target

	/// <summary>
	/// Random stop distance between 1 and 2.4, rolled on each entry to AttackGetUnderTarget and
	/// saved with the slog.
	/// </summary>
	private float m_fGetUnderTargetStopDistance = 1f;

	private void AttackGetUnderTargetEnter()
	{
		m_eBrain = SlogBrain.Attack;
		m_eState = States.Movement;
		SetAnimatorFlag(AnimatorFlag.tMovement);
		fMovementAnimator = 1f;
		m_fGetUnderTargetStopDistance = Random.Range(1f, m_fSkidStopDisplacement);
		m_bDoDropDownDelay = false;
	}

	/// <summary>
	/// A slig's call takes priority; otherwise GoToAttack decides again each frame and switches to
	/// waiting under the target once within 2.4 of it.
	/// </summary>
	private void AttackGetUnderTargetExecute()
	{
		if (CheckForCalledBySlig())
		{
			return;
		}
		GoToAttack();
	}

	private void AttackGetUnderTargetExit()
	{
	}

	#endregion

	private void AttackLostTargetEnter()
	{
		m_eBrain = SlogBrain.Attack;
		m_eState = States.Idle;
		SetAnimatorFlag(AnimatorFlag.tIdle);
		m_cLostTargetTimer.Stop();
		m_cLostTargetTimer.Start(m_fLostTargetTimeout);
	}

	/// <summary>
	/// After the timeout, a slog on its initial spline heads home. Until then, or on any other
	/// spline, it keeps listening for pickups and retrying GoToAttack, which resumes the chase as
	/// soon as the target is reachable again.
	/// </summary>
	private void AttackLostTargetExecute()
	{
		if (m_cLostTargetTimer.State == Timer.TimerState.Expired &&
			SmartSplineController.BezierSplineGO == m_cInitialSpline)
		{
			GoToInitialPosition();
		}
		else
		{
			if (CheckForPickUp())
			{
				return;
			}
			GoToAttack();
		}
	}

	private void AttackLostTargetExit()
	{
	}

	#region Attack Pause

	/// <summary>
	/// Pause between the special bark and the chase, lasting the difficulty's
	/// m_cAttackPauseDuration.
	/// </summary>
	private void AttackPauseEnter()
	{
		m_eState = States.Idle;
		SetAnimatorFlag(AnimatorFlag.None);
		m_cAttackPauseTimer.Stop();
		m_cAttackPauseTimer.Start(m_cAttackPauseDuration.GetDifficultyValue());
	}

	private void AttackPauseExecute()
	{
		if (m_cAttackPauseTimer.State == Timer.TimerState.Expired)
		{
			GoToAttack();
		}
	}

	private void AttackPauseExit()
	{
	}

	#endregion


	#region Attack Under Target

	/// <summary>
	/// True only while an under-target state is current: set on Enter, cleared on Exit and also
	/// cleared by AttackGetUnderTargetEnter and by GoToAttack.
	/// </summary>
	bool m_bDoDropDownDelay;

	private void AttackUnderTargetEnter()
	{
		m_eBrain = SlogBrain.Attack;
		m_eState = States.Idle;
		SetAnimatorFlag(AnimatorFlag.tIdle);
		m_bDoDropDownDelay = true;
	}

	/// <summary>
	/// Waits under the target, reacting first to a slig's call or a pickup; GoToAttack runs only
	/// when the state randomiser allows the current animation to be left.
	/// </summary>
	private void AttackUnderTargetExecute()
	{
		if (ExecuteUnderTargetLogic())
		{
			return;
		}
		if (m_characterStateRandomiser.LogicCanExit())
		{
			GoToAttack();
		}
	}

	private void AttackUnderTargetExit()
	{
		m_bDoDropDownDelay = false;
	}

	#endregion


	#region Attack Under Target Group

	/// <summary>
	/// Same logic as AttackUnderTarget, chosen by GoToAttack when the slog has group mates.
	/// </summary>
	private void AttackUnderTargetGroupEnter()
	{
		m_eBrain = SlogBrain.Attack;
		m_eState = States.Idle;
		SetAnimatorFlag(AnimatorFlag.tIdle);
		m_bDoDropDownDelay = true;
	}

	private void AttackUnderTargetGroupExecute()
	{
		if (ExecuteUnderTargetLogic())
		{
			return;
		}
		if (m_characterStateRandomiser.LogicCanExit())
		{
			GoToAttack();
		}
	}

	private void AttackUnderTargetGroupExit()
	{
		m_bDoDropDownDelay = false;
	}

	#endregion

	#endregion


	#region Exit Front Facing Kennel

	/// <summary>
	/// The slog runs out of the kennel detached from its spline, without gravity and unable to be
	/// shot by sligs. It crossfades into a right turn when the player faces right and faces the
	/// slog, or faces left and does not; the left turn covers the other two cases.
	/// </summary>
	private void ExitFrontFacingKennelEnter()
	{
		m_eBrain = SlogBrain.Attack;
		m_eState = States.Movement;
		SmartSplineController.PositioningOffSpline = true;
		SmartSplineController.RotatingOffSpline = true;
		GravityEnabled = false;
		ClearAnimatorFlags();
		if (App.Player.FacingRight)
		{
			if (App.Player.IsFacing(transform.position))
			{
				m_cAnimator.CrossFade("Run -> Turn Right", 0f, 0);
			}
			else
			{
				m_cAnimator.CrossFade("Run -> Turn Left", 0f, 0);
			}
		}
		else
		{
			if (App.Player.IsFacing(transform.position))
			{
				m_cAnimator.CrossFade("Run -> Turn Left", 0f, 0);
			}
			else
			{
				m_cAnimator.CrossFade("Run -> Turn Right", 0f, 0);
			}
		}
		m_bCanBeShotBySlig = false;
	}

	/// <summary>
	/// At Idle the run-out is over: the slog aims at the player at full anger and attacks.
	/// </summary>
	private void ExitFrontFacingKennelExecute()
	{
		if (m_cAnimator.IsInTransition(0))
		{
			return;
		}
		if (m_cAnimator.GetCurrentAnimatorStateInfo(0).nameHash == m_nIdleState)
		{
			SetAttackFromKennel();
			GoToAttack();
		}
	}

	private void ExitFrontFacingKennelExit()
	{
		SmartSplineController.PositioningOffSpline = false;
		SmartSplineController.RotatingOffSpline = false;
		GravityEnabled = true;
		m_bCanBeShotBySlig = true;
	}

	#endregion


	#region Exit Sideways Kennel

	/// <summary>
	/// Aims at the player at once. When the player is not Abe, GoToAttack is called before this
	/// method goes on to set the brain, the state and the Skid Stop animation itself.
	/// </summary>
	private void ExitSidewaysKennelEnter()
	{
		SetAttackFromKennel();
		if (!(App.Player is Abe))
		{
			GoToAttack();
		}
		m_eBrain = SlogBrain.Attack;
		m_eState = States.Movement;
		ClearAnimatorFlags();
		m_cAnimator.CrossFade("Skid Stop", 0f, 0);
		m_bCanBeShotBySlig = false;
	}

	/// <summary>
	/// With Abe as player the slog swaps splines before attacking; otherwise it attacks from where
	/// it stopped.
	/// </summary>
	private void ExitSidewaysKennelExecute()
	{
		if (m_cAnimator.IsInTransition(0))
		{
			return;
		}
		if (m_cAnimator.GetCurrentAnimatorStateInfo(0).nameHash == m_nIdleState)
		{
			SetAttackFromKennel();
			if (App.Player is Abe)
			{
				SetState(JAWStateMachine.SMStates.SlogBrainlessSwapSpline);
				m_eExitState = ExitState.GoToAttack;
			}
			else
			{
				GoToAttack();
			}
		}
	}

	private void ExitSidewaysKennelExit()
	{
		m_bCanBeShotBySlig = true;
	}

	#endregion


	#endregion




	#region Initial Position States

	#region Return To Initial Position

	/// <summary>
	/// Sets the Return brain; Execute re-runs GoToInitialPosition every frame until the slog is
	/// settled.
	/// </summary>
	private void ReturnToInitialPositionEnter()
	{
		m_eState = States.Movement;
		m_eBrain = SlogBrain.Return;
		SetAnimatorFlag(AnimatorFlag.tMovement);
		fMovementAnimator = 1f;
	}

	private void ReturnToInitialPositionExecute()
	{
		GoToInitialPosition();
	}

	private void ReturnToInitialPositionExit()
	{
	}

	#endregion

	#endregion



	#region Follow Slig States

	#region Follow Attack Run

	private void FollowAttackRunEnter()
	{
		m_eBrain = SlogBrain.Follow;
		m_eState = States.Movement;
		if (m_cCurrentStateInfo.nameHash != m_nMovementState)
		{
			ClearAnimatorFlags();
			CrossfadeToState2RandomTime(m_nMovementState);
		}
		fMovementAnimator = 1f;
	}

	/// <summary>
	/// A mudokon slave target has KilledBySlog called on it just before the leap.
	/// </summary>
	void MudokonSlaveAttackGetUp()
	{
		MudokonSlave cMudokonSlave = m_sAttackTarget.cTarget.GetComponent<MudokonSlave>();
		if (cMudokonSlave != null)
		{
			cMudokonSlave.KilledBySlog();
		}
	}

	/// <summary>
	/// A repeated here-boy call aborts the order. With a target on this layer and floor and in
	/// front, the slog leaps once approaching within 2.683; other targets go back to
	/// GoToSligAttack. With no target, the run ends when a wall or edge lies within 3.352 (2.352 +
	/// 1) or the slig is no longer within m_fFollowRunRange.
	/// </summary>
	private void FollowAttackRunExecute()
	{
		if (CalledBackBySlig())
		{
			GoToFollow();
		}
		else
		{
			if (m_sAttackTarget.cTarget != null)
			{
				if (OnSameLayer(m_sAttackTarget.cTarget) && 
					OnSameFloor(m_sAttackTarget.cTarget) &&
					IsFacing(m_sAttackTarget.cTarget))
				{
					if (IsApproachingAndWithinRange(m_sAttackTarget.cTarget, 2.683f))
					{
						MudokonSlaveAttackGetUp();
						SetState(JAWStateMachine.SMStates.SlogBrainlessLeap);
					}
					return;
				}
			}
			else
			{
				if (CheckForWallOrEdge(m_fSkidTurnDisplacement + m_fFollowAttackRunWallEdgeEndRange, false) ||
					!TransformUtilities.TransformInRange(transform, m_cFollowSlig.transform, m_fFollowRunRange, false, true, false))
				{
					// Bark, two jumps without attack, bark, then GoToFollow: the queued states
					// play in order and the exit state runs after the last one.
					SetState(JAWStateMachine.SMStates.SlogBrainlessBark);
					EnqueueState(JAWStateMachine.SMStates.SlogBrainlessJumpUpNoAttack);
					EnqueueState(JAWStateMachine.SMStates.SlogBrainlessJumpUpNoAttack);
					EnqueueState(JAWStateMachine.SMStates.SlogBrainlessBark);
					m_eExitState = ExitState.GoToFollow;
				}
				return;
			}
			GoToSligAttack();
		}
	}

	private void FollowAttackRunExit()
	{
	}

	#endregion


	#region Follow Centre On Elevator

	private void FollowCentreOnElevatorEnter()
	{
		m_eBrain = SlogBrain.Follow;
		m_eState = States.Movement;
		SetAnimatorFlag(AnimatorFlag.tMovement);
		fMovementAnimator = 1f;
	}

	/// <summary>
	/// Re-runs GoToElevator each frame until the slog is centred, or rejoins the slig if it has
	/// moved off the elevator.
	/// </summary>
	private void FollowCentreOnElevatorExecute()
	{
		if (m_cFollowSlig.MovedOffOnElevator())
		{
			GoToFollow();
		}
		else
		{
			GoToElevator();
		}
	}

	private void FollowCentreOnElevatorExit()
	{
	}

	#endregion


	#region Follow Idle

	/// <summary>
	/// Crossfades to Idle at a random time only when the animator is not already there, so
	/// re-entering does not restart the animation.
	/// </summary>
	private void FollowIdleEnter()
	{
		m_eBrain = SlogBrain.Follow;
		m_eState = States.Idle;
		if (m_cCurrentStateInfo.nameHash != m_nIdleState)
		{
			ClearAnimatorFlags();
			CrossfadeToState2RandomTime(m_nIdleState);
		}
	}

	/// <summary>
	/// An attack order comes first, then facing the slig, then its elevator, and last a distance
	/// check that starts walking or running once the slig is beyond m_fFollowIdleRange.
	/// </summary>
	private void FollowIdleExecute()
	{
		if (AttackCallBySlig())
		{
			GoToSligAttack();
		}
		else
		{
			if (!IsFacing(m_cFollowSlig.transform))
			{
				SetState(JAWStateMachine.SMStates.SlogBrainlessTurn);
				m_eExitState = ExitState.GoToFollow;
			}
			else
			{
				if (m_cFollowSlig.WaitingOnElevator())
				{
					GoToElevator();
				}
				else
				{
					if (!TransformUtilities.TransformInRange(transform, m_cFollowSlig.transform, m_fFollowIdleRange, false, true, false))
					{
						GoToFollow();
					}
				}
			}
		}
	}

	private void FollowIdleExit()
	{
	}

	#endregion


	#region Follow Ride Elevator

	/// <summary>
	/// On entry the animator crossfades to Idle and the spline is searched once; following resumes
	/// when the slig leaves the elevator.
	/// </summary>
	private void FollowRideElevatorEnter()
	{
		m_eBrain = SlogBrain.Follow;
		m_eState = States.Lift;
		ClearAnimatorFlags();
		m_cAnimator.CrossFade(m_nIdleState, 0.05f, 0);
		SmartSplineController.Search(false, true, false, false);
	}

	private void FollowRideElevatorExecute()
	{
		if (m_cFollowSlig.LeftElevator())
		{
			GoToFollow();
		}
	}

	private void FollowRideElevatorExit()
	{
	}

	#endregion


	#region Follow Run

	private void FollowRunEnter()
	{
		m_eBrain = SlogBrain.Follow;
		m_eState = States.Run;
		if (m_cCurrentStateInfo.nameHash != m_nMovementState)
		{
			ClearAnimatorFlags();
			CrossfadeToState2RandomTime(m_nMovementState);
		}
		// Stop distance rolled on each entry from the span between m_fFollowIdleRange and
		// m_fFollowWalkRange, 1 to 2 by default.
		m_fFollowStopRange = UnityEngine.Random.Range(m_fFollowWalkRange, m_fFollowIdleRange);
	}

	/// <summary>
	/// Runs until within the rolled stop distance, turning or heading for the elevator when needed;
	/// BlendToRun is called on every frame spent running.
	/// </summary>
	private void FollowRunExecute()
	{
		if (!IsFacing(m_cFollowSlig.transform))
		{
			SetState(JAWStateMachine.SMStates.SlogBrainlessTurn);
			m_eExitState = ExitState.GoToFollow;
		}
		else if (m_cFollowSlig.WaitingOnElevator())
		{
			GoToElevator();
		}
		else if (TransformUtilities.TransformInRange(transform, m_cFollowSlig.transform, m_fFollowStopRange, false, true, false))
		{
			GoToFollow();
		}
		else
		{
			BlendToRun();
		}
	}

	private void FollowRunExit()
	{
	}

	#endregion


	#region Follow Wait

	/// <summary>
	/// Idles while the slig is on a floor the slog does not follow onto; Execute re-runs GoToFollow
	/// every frame to check whether that still holds.
	/// </summary>
	private void FollowWaitEnter()
	{
		m_eBrain = SlogBrain.Follow;
		m_eState = States.Idle;
		m_cAnimator.CrossFade(m_nIdleState, 0.1f, 0);
	}

	private void FollowWaitExecute()
	{
		GoToFollow();
	}

	private void FollowWaitExit()
	{
	}

	#endregion


	#region Follow Walk

	private void FollowWalkEnter()
	{
		m_eBrain = SlogBrain.Follow;
		m_eState = States.Walk;
		if (m_cCurrentStateInfo.nameHash != m_nMovementState)
		{
			ClearAnimatorFlags();
			CrossfadeToState2RandomTime(m_nMovementState);
		}
	}

	/// <summary>
	/// Walks while the slig lies between the idle and walk ranges; crossing either bound makes
	/// GoToFollow pick again. BlendFromRun runs on every call, including the frame a new state is
	/// chosen.
	/// </summary>
	private void FollowWalkExecute()
	{
		if (!IsFacing(m_cFollowSlig.transform))
		{
			SetState(JAWStateMachine.SMStates.SlogBrainlessTurn);
			m_eExitState = ExitState.GoToFollow;
		}
		else if (m_cFollowSlig.WaitingOnElevator())
		{
			GoToElevator();
		}
		else if ((!TransformUtilities.TransformInRange(transform, m_cFollowSlig.transform, m_fFollowWalkRange, false, true, false)) ||
			TransformUtilities.TransformInRange(transform, m_cFollowSlig.transform, m_fFollowIdleRange, false, true, false))
		{
			GoToFollow();
		}
		BlendFromRun();
	}

	private void FollowWalkExit()
	{
	}

	#endregion


	#endregion
}
